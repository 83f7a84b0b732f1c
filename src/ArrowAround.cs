using UnityEngine;

public class ArrowAround : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Turns 3 degrees around local Z every frame, so spin speed follows frame rate.
        transform.Rotate(new Vector3(0f, 0f, 3), Space.Self);
    }
}
