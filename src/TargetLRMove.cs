/*
 * Slides this object along its local x axis at GameShare.moveSpeed units per second, bouncing
 * between -4.10 and 4.10. PauseMove and ResumeMove only toggle the flag checked in Update.
 */
using UnityEngine;

/// <summary>
/// 左右移动靶移动
/// </summary>
public class TargetLRMove : MonoBehaviour
{

    private Transform myTransform;      //自身Transform
    private float speed = 1.0f;         //移动速度
    private bool canMove = true;        //是否能移动
    private Vector3 moveDir = new Vector3(1, 0, 0);

    private Vector3 tempVec;            //临时计算使用的容器
    private float dirSign = 1;

    void Awake()
    {
        speed = GameShare.moveSpeed;
        myTransform = transform;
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
            // The next position is computed first, then clamped to the bound with the direction
            // reversed. For example, at x = 4.05 with speed 1 and deltaTime 0.1, the next x would
            // be 4.15, so the object is placed at 4.10 and turns back.
            tempVec = myTransform.localPosition + dirSign * speed * moveDir * Time.deltaTime;
            if (tempVec.x >= 4.10f)
            {
                myTransform.localPosition = new Vector3(4.10f,tempVec.y,tempVec.z);
                dirSign *= -1;
            }else if(tempVec.x <= -4.10f)
            {
                myTransform.localPosition = new Vector3(-4.10f, tempVec.y, tempVec.z);
                dirSign *= -1;
            }
            else
            {
                myTransform.localPosition = tempVec;
            }
            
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
