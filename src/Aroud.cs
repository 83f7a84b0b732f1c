using UnityEngine;

public class Aroud : MonoBehaviour
{
    Transform myTransform;
    // Start is called before the first frame update

    bool around = true;
    void Start()
    {
        myTransform = transform;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (around) {
            // Turns 5 degrees per second at any frame rate, keeping the tilt and forcing roll to
            // zero.
            myTransform.localEulerAngles = new Vector3(myTransform.localEulerAngles.x,
                                                       myTransform.localEulerAngles.y + 5 * Time.deltaTime, 0);
        }
    }

    public void EnableAround(bool b) {
        around = b;
    }
}
