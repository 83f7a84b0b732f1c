/*
 * Shows the wind from GameConfig. The arrow is rotated 180 degrees about z when WindDir is 0 and
 * left unrotated otherwise, and the strength is shown with one decimal. This happens in Start and
 * whenever FreshWind is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wind : MonoBehaviour
{
    public GameObject wind;
    public Text num;

    // Use this for initialization
    void Start()
    {
        FreshWind();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
    }


    public void FreshWind()
    {
        // When num is unassigned, neither the text nor the arrow is updated.
        if (num != null)
        {
            if (GameConfig.GetInstance().WindDir == 0)
            {
                wind.transform.localEulerAngles = new Vector3(0, 0, 180);
            }
            else
            {
                wind.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            num.text = string.Format("{0:N1}", GameConfig.GetInstance().Wind);
        }

    }
}
