/*
 * Moves one sub-target in a straight line at constant speed toward a waypoint Transform given by
 * MoveTo. When it gets within one frame's step, it sets reached and invokes OnReached, which
 * Target uses to choose the next waypoint and call MoveTo again. The close and next indices are
 * only stored here, for Target to read and write.
 */
using UnityEngine;

/// <summary>
/// 靶盘移动逻辑
/// </summary>
public class TargetSurface : MonoBehaviour
{
    private Transform targetTrans;      //运动目标点
    private Transform myTransform;      //自身Transform
    private float speed = 1;            //移动速度
    private int closeWayIndex;          //当前执行路段的前一个路点
    /// <summary>
    /// Starts at 1 until Target sets it.
    /// </summary>
    private int nextWayIndex = 1;       //当前执行路段的后一个路点
    /// <summary>
    /// Starts true, so nothing moves until MoveTo is called.
    /// </summary>
    private bool reached = true;        //是否已经到达当前目标路点
    private bool canMove = true;        //是否能移动

    private Vector3 moveDir;            //移动方向
    private Vector3 tempVec;            //计算时使用的临时变量

    public delegate void ReachDelegate(TargetSurface surface);
    public ReachDelegate OnReached;     //到达路线中的一个点以后的回调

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
        if (!reached && canMove)
        {
            // Moves along the direction captured in MoveTo; if the target Transform moves later,
            // the path does not follow it.
            tempVec = myTransform.position + speed * moveDir * Time.deltaTime;
            myTransform.position = tempVec;
            // Arrival means being within one step of the target. The position is not snapped to
            // the target, so it can stop up to speed × deltaTime short; for example, 0.02 units at
            // speed 1 and 50 fps.
            if (Vector3.Distance(tempVec, targetTrans.position) <= speed * Time.deltaTime)
            {
                // reached is set before the callback so that a MoveTo inside the callback can set
                // it back to false.
                reached = true;
                if (OnReached != null)
                {
                    OnReached(this);
                }
            }
        }

    }

    /// <summary>
    /// 朝某个路点移动
    /// </summary>
    /// <param name="trans"></param>
    public void MoveTo(Transform trans)
    {
        reached = false;
        targetTrans = trans;

        moveDir = targetTrans.position - myTransform.position;
        // If the target is at the current position, Normalize leaves a zero vector, and the
        // arrival test passes on the next frame.
        moveDir.Normalize();
    }

    //设置出生位置
    public void SetBeginPos(Vector3 pos)
    {
        myTransform.position = pos;
    }

    //设置当前路点
    public void SetCloseWayPoint(int index)
    {
        closeWayIndex = index;
    }

    //获取当前路点
    public int GetCloseWayPoint()
    {
        return closeWayIndex;
    }

    //设置下一个路点
    public void SetNextWayPoint(int index)
    {
        nextWayIndex = index;
    }

    //获取下一个路点
    public int GetNextWayPoint()
    {
        return nextWayIndex;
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
