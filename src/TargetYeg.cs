/*
 * Swings this object back and forth at GameShare.moveSpeed degrees per second. It turns around
 * local y when CurrentYegType is LR, and around local x when it is FB. Each frame it rotates, then
 * clamps to a limit and reverses direction once a limit is passed. PauseMove and ResumeMove toggle
 * the flag checked in Update.
 */
using UnityEngine;

public class TargetYeg : MonoBehaviour
{
    public enum YegType
    {
        LR,         //左右摇
        FB          //前后摇
    }
    private Transform myTransform;      //自身Transform
    public YegType CurrentYegType;      //摇摆类型
    private float speed = 60f;          //移动速度
    private bool canMove = true;        //是否能移动
    /// <summary>
    /// The half-angle of the swing in degrees; with 60, LR swings between -60 and 60, and FB
    /// between 30 and 150.
    /// </summary>
    private float limite = 60f;         //左右最大角度
    private float dirSign = 1;

    void Awake()
    {
        myTransform = transform;
        speed = GameShare.moveSpeed;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (canMove)
        {
            if (CurrentYegType == YegType.FB)
            {
                FBYeg();
            }
            else
            {
                LRYeg();
            }

        }

    }

    //左右摇摆逻辑
    void LRYeg()
    {
        myTransform.Rotate(Vector3.up, dirSign * speed * Time.deltaTime, Space.Self);
        // Euler y is read back in the range 0 to 360, so -60 appears as 300, and the checks split
        // at 180 to tell the sides apart. For example, a step from 59 to 61 is clamped to 60 and
        // reversed, and a step below 300 is clamped to 300.
        if (myTransform.localEulerAngles.y > limite && myTransform.localEulerAngles.y < 180)
        {
            dirSign *= -1;
            myTransform.localEulerAngles = new Vector3(myTransform.localEulerAngles.x, limite, myTransform.localEulerAngles.z);
            return;
        }
        if (myTransform.localEulerAngles.y > 180 && myTransform.localEulerAngles.y < 300f)
        {
            dirSign *= -1;
            myTransform.localEulerAngles = new Vector3(myTransform.localEulerAngles.x, 300f, myTransform.localEulerAngles.z);
            return;
        }
    }

    //前后摇摆逻辑
    void FBYeg()
    {
        myTransform.Rotate(Vector3.right, dirSign * speed * Time.deltaTime, Space.Self);
        // FB centres the swing on x = 90 rather than 0, keeping x between 90 - limite and 90 +
        // limite.
        if (myTransform.localEulerAngles.x > 90f + limite)
        {
            dirSign *= -1;
            myTransform.localEulerAngles = new Vector3(90f + limite, myTransform.localEulerAngles.y, myTransform.localEulerAngles.z);
            return;
        }
        if (myTransform.localEulerAngles.x < 90f - limite)
        {
            dirSign *= -1;
            myTransform.localEulerAngles = new Vector3(90f - limite, myTransform.localEulerAngles.y, myTransform.localEulerAngles.z);
            return;
        }
    }

    public void PauseMove()
    {
        canMove = false;
    }

    public void ResumeMove()
    {
        canMove = true;
    }
}
