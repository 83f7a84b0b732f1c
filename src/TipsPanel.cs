using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message: shows txt (set right after Instantiate), closes by itself or on a tap.
/// </summary>
public class TipsPanel : MonoBehaviour, LayerOderInterface
{
    public string txt;
    public Text TipTxt;

    void Start()
    {
        TipTxt.text = txt;
        LayerOderManager.GetInstance().Push(this);
        Destroy(gameObject, 2f);
    }

    void OnDestroy()
    {
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {
        OnClickClose();
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
