using UnityEngine;

public class BowAround : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Turns 3 degrees around local Y every frame, so spin speed follows frame rate.
        transform.Rotate(new Vector3(0, 3, 0), Space.Self);
    }
}
