using UnityEngine;

/// <summary>
/// 旋转靶逻辑
/// </summary>
public class TargetRotate : MonoBehaviour
{
    private Transform myTransform;      //自身Transform
    private float speed = 60f;          //移动速度
    private bool canMove = true;        //是否能移动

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
            myTransform.Rotate(Vector3.up, speed * Time.deltaTime, Space.Self);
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
