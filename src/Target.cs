/*
 * Builds one target at Awake from its SelfType, moves its sub-targets, and scores hit points by
 * their distance to the nearest centre. The order of the Awake steps matters. It sets the
 * sub-target count and movement kind, then instantiates surface prefabs onto "mount_i" children,
 * wires arrival callbacks and collects waypoints, and finally starts movement, which needs both
 * surfaces and waypoints. For waypoint movement, each TargetSurface calls back on arrival and
 * Target picks the next index, looping or bouncing. Swinging, rotating and sliding kinds are
 * handled by a component on the "rotate" child. A bool "Msg_EnableJianbaMove" message pauses or
 * resumes whichever movement is active.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Target : MonoBehaviour
{
    //运动形式
    public enum TargetMoveType
    {
        Fix = 0,        //固定
        RepeatMove,     //往复运动
        PingpongMove,   //横向往复运动
        Rotate,         //旋转
        FBYeg,          //前后摇
        LRYeg,          //左右摇
        LRMove          //左右移动
    }
    //靶盘类型
    public enum TargetSurfaceType
    {
        Normal = 1,
        Grass = 2,
        Sixteen = 3,
    }
    public enum FrameType
    {
        Basic = 0,  //圆心
        Sheep,      //羊
        Deer,       //鹿
        Elephant,   //象
        Giraffe,    //长颈鹿
        Bear,       //熊
        Pig,        //猪
        Wolf,       //狼
        Rabbit,     //兔
        Flower,     //花
        ChineseKnot,//Chinese结
        Star,       //星
        Circle,     //圆环
        SixPointStar,//六角星
        S,          //S
        Curve1,     //CurveH1
        Curve2,     //CurveH2
        Curve3,     //CurveH3
        Vertical,   //随机框
        VerticalCover,  //带盖竖条
        CubeLRCover,    //带盖横条
        BarYeg,         //前后摇摆靶
        TriangleYeg,    //三角左右摇摆靶
        Windmill,       //旋转标靶
        BarMove         //左右移动靶
    }
    private static string centerName = "center";    //靶心
    private static string rotateName = "rotate";    //旋转层名字
    /// <summary>
    /// Mount children are looked up as "mount_0", "mount_1", and so on, one for each sub-target.
    /// </summary>
    private static string mountName = "mount_";     //标靶挂载点名字
    private static string wayRootName = "waypoint"; //路点根物体名字

    private Transform wayRoot;      //路点根节点

    private TargetRotate rotate;    //旋转靶
    private TargetYeg yeg;          //摇摆靶
    private TargetLRMove move;      //左右移动靶

    /// <summary>
    /// Set only by ConfirmMoveType; any FrameType the switch does not list keeps the default Fix.
    /// </summary>
    private TargetMoveType MoveType;    //运动形式
    /// <summary>
    /// Read in Awake, so it must be set before the object wakes up.
    /// </summary>
    public Target.FrameType SelfType;   //靶盘类型

    /// <summary>
    /// The surfaces, TargetSurfaceTrans, TargetMountTrans and TargetCenterTrans lists each get one
    /// entry per sub-target, so index i means the same sub-target in all of them.
    /// </summary>
    private int mountNum = 1;     //子靶个数
    /// <summary>
    /// Either +1 or -1. It is a single field used for every surface's ping-pong step.
    /// </summary>
    private int wayDirection = 1;         //路点方向标记
    //子靶挂载点集合
    private List<Transform> TargetMountTrans = new List<Transform>();
    //子靶集合
    private List<Transform> TargetSurfaceTrans = new List<Transform>();
    //靶心集合
    private List<Transform> TargetCenterTrans = new List<Transform>();
    //路点集合
    private List<Transform> WayPoints = new List<Transform>();
    //子靶脚本集合
    private List<TargetSurface> surfaces = new List<TargetSurface>();
    /// <summary>
    /// Set as a side effect of scoring to the surface whose centre was nearest the hit point.
    /// </summary>
    public Transform HitSurface { get; private set; }   // hit 到的那个挡板
    public int index { get; private set; }

    void Awake()
    {
        ConfirmMountNum();  //确定子靶个数
        ConfirmMoveType();  //确定运动类型
        CombineTarget();    //生成靶盘
        BindCallback();     //绑定路点完成回调
        CollectWayPoints(); //收集路点
        StartMove();        //开始运动

        //订阅游戏开始监听消息
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_EnableJianbaMove", OnEnableTargetMove);

    }

    void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_EnableJianbaMove", OnEnableTargetMove);

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    //确定子靶个数
    void ConfirmMountNum()
    {
        // Only Windmill gets four sub-targets; every other type, including those only reached
        // through default, gets one.
        switch (SelfType)
        {
            case FrameType.Basic:
            case FrameType.Sheep:
            case FrameType.Deer:
            case FrameType.Elephant:
            case FrameType.Giraffe:
            case FrameType.Bear:
            case FrameType.Pig:
            case FrameType.Wolf:
            case FrameType.Rabbit:
            case FrameType.Flower:
            case FrameType.ChineseKnot:
            case FrameType.Star:
            case FrameType.Circle:
            case FrameType.S:
            case FrameType.BarYeg:
            case FrameType.TriangleYeg:
                mountNum = 1;
                break;
            case FrameType.Windmill:
                mountNum = 4;
                break;
            default:
                mountNum = 1;
                break;
        }
    }

    //确定运动形式
    void ConfirmMoveType()
    {
        // The swinging, rotating and sliding kinds dereference the "rotate" child's component
        // directly. Such a prefab therefore needs a child named "rotate" carrying the matching
        // component.
        switch (SelfType)
        {

            case FrameType.Basic:
            case FrameType.Sheep:
            case FrameType.Deer:
            case FrameType.Elephant:
            case FrameType.Giraffe:
            case FrameType.Bear:
            case FrameType.Pig:
            case FrameType.Wolf:
            case FrameType.Rabbit:
                MoveType = TargetMoveType.Fix;
                break;
            case FrameType.Flower:
            case FrameType.ChineseKnot:
            case FrameType.Star:
            case FrameType.Circle:
            case FrameType.SixPointStar:
                MoveType = TargetMoveType.RepeatMove;
                break;
            case FrameType.S:
            case FrameType.Curve1:
            case FrameType.Curve2:
            case FrameType.Curve3:
            case FrameType.Vertical:
            case FrameType.VerticalCover:
            case FrameType.CubeLRCover:
                MoveType = TargetMoveType.PingpongMove;
                break;
            case FrameType.BarYeg:
                MoveType = TargetMoveType.FBYeg;
                yeg = transform.Find(rotateName).GetComponent<TargetYeg>();
                break;
            case FrameType.TriangleYeg:
                MoveType = TargetMoveType.LRYeg;
                yeg = transform.Find(rotateName).GetComponent<TargetYeg>();
                break;
            case FrameType.Windmill:
                MoveType = TargetMoveType.Rotate;
                rotate = transform.Find(rotateName).GetComponent<TargetRotate>();
                break;
            case FrameType.BarMove:
                MoveType = TargetMoveType.LRMove;
                move = transform.Find(rotateName).GetComponent<TargetLRMove>();
                break;

        }
    }

    //生成靶盘
    void CombineTarget()
    {
        // The surface type is fixed here, so the path is always "prefab/Target/Surface_1".
        int surfaceType = 1;
        string path = "prefab/Target/Surface_" + surfaceType;
        //从Resources下读取body
        GameObject surfacePrefab = Resources.Load(path) as GameObject;

        for (int i = 0; i < mountNum; i++)
        {
            GameObject surface = Instantiate(surfacePrefab);

            TargetSurfaceTrans.Add(surface.transform);

            Transform mount = GameUtil.FindChild(transform, mountName + i);
            TargetMountTrans.Add(mount);

            // The local scale, rotation and position are reset after parenting so that each
            // surface sits exactly on its mount, whatever its world transform was.
            surface.transform.SetParent(mount);

            surface.transform.localScale = Vector3.one;
            if (SelfType == FrameType.Circle)
            {
                // Only Circle targets have their surface flipped 180 degrees about z.
                surface.transform.localEulerAngles = new Vector3(0, 0, 180);
            }
            else
            {
                surface.transform.localEulerAngles = Vector3.zero;
            }

            surface.transform.localPosition = Vector3.zero;

            // Each surface prefab is expected to carry a TargetSurface component and a child named
            // "center"; both are stored for movement and scoring.
            surfaces.Add(surface.GetComponent<TargetSurface>());

            Transform center = surface.transform.Find(centerName);
            TargetCenterTrans.Add(center);

        }
    }

    //绑定路点完成回调
    void BindCallback()
    {
        // Only the waypoint kinds get callbacks. The assignment replaces any delegate already on
        // the surface.
        if (MoveType == TargetMoveType.RepeatMove || MoveType == TargetMoveType.PingpongMove)
        {
            for (int i = 0; i < mountNum; i++)
            {
                if (MoveType == TargetMoveType.RepeatMove)
                {
                    surfaces[i].OnReached = OnRepeatMoveReached;
                }

                if (MoveType == TargetMoveType.PingpongMove)
                {
                    surfaces[i].OnReached = OnPingpongMoveReached;
                }
            }
        }
    }

    //收集路点
    void CollectWayPoints()
    {
        if (MoveType == TargetMoveType.RepeatMove || MoveType == TargetMoveType.PingpongMove)
        {
            // Waypoints are looked up as wp0 to wpN-1, where N is the waypoint root's child count.
            // A name that is not found gives a null entry, because Transform.Find returns null.
            wayRoot = GameUtil.FindChild(transform, wayRootName);
            int childCount = wayRoot.childCount;
            for (int i = 0; i < childCount; i++)
            {
                WayPoints.Add(wayRoot.Find("wp" + i));
            }

        }
    }

    //开始运动
    void StartMove()
    {
        // This local shadows the public index property.
        int index = 0;
        switch (MoveType)
        {
            case TargetMoveType.Fix:
                break;
            case TargetMoveType.RepeatMove:
            case TargetMoveType.PingpongMove:
                for (int i = 0; i < mountNum; i++)
                {
                    // A surface's close index is 0 unless it has been set, so for both waypoint
                    // kinds the first leg usually heads for waypoint 1. The next index is stored
                    // so the arrival callback knows which point was reached.
                    index = GetNextClosePoint(surfaces[i].GetCloseWayPoint());
                    surfaces[i].MoveTo(WayPoints[index]);
                    surfaces[i].SetNextWayPoint(index);
                }
                break;
            case TargetMoveType.LRMove:
                break;
        }
    }

    //停止运动
    public void PauseMove()
    {
        // Dispatches on MoveType; Fix has nothing to pause.
        if (MoveType == TargetMoveType.RepeatMove || MoveType == TargetMoveType.PingpongMove)
        {
            for (int i = 0; i < mountNum; i++)
            {
                surfaces[i].PauseMove();
            }
        }
        else if (MoveType == TargetMoveType.FBYeg || MoveType == TargetMoveType.LRYeg)
        {
            yeg.PauseMove();
        }
        else if (MoveType == TargetMoveType.Rotate)
        {
            rotate.PauseMove();
        }
        else if (MoveType == TargetMoveType.LRMove)
        {
            move.PauseMove();
        }
    }

    //恢复运动
    public void ResumeMove()
    {
        if (MoveType == TargetMoveType.RepeatMove || MoveType == TargetMoveType.PingpongMove)
        {
            for (int i = 0; i < mountNum; i++)
            {
                surfaces[i].ResumeMove();
            }
        }
        else if (MoveType == TargetMoveType.FBYeg || MoveType == TargetMoveType.LRYeg)
        {
            yeg.ResumeMove();
        }
        else if (MoveType == TargetMoveType.Rotate)
        {
            rotate.ResumeMove();
        }
        else if (MoveType == TargetMoveType.LRMove)
        {
            move.ResumeMove();
        }
    }

    //回调->往复路线完成
    void OnRepeatMoveReached(TargetSurface surface)
    {
        // The point just reached becomes the close point, and the next one is computed from it.
        // For example, in RepeatMove with 4 waypoints (max 3), reaching 3 sends the surface back
        // toward 0.
        int index = surface.GetNextWayPoint();
        surface.SetCloseWayPoint(index);

        index = GetNextClosePoint(index);

        surface.SetNextWayPoint(index);
        surface.MoveTo(WayPoints[index]);
    }

    //回调->栏往复完成
    void OnPingpongMoveReached(TargetSurface surface)
    {
        // The steps are identical to the repeat callback; the bouncing comes from
        // GetNextClosePoint branching on MoveType.
        int index = surface.GetNextWayPoint();
        surface.SetCloseWayPoint(index);

        index = GetNextClosePoint(index);

        surface.SetNextWayPoint(index);
        surface.MoveTo(WayPoints[index]);
    }

    //寻找开始点
    void SetStartPoint()
    {
        // Only the waypoint kinds have waypoints to measure against.
        if (MoveType != TargetMoveType.PingpongMove && MoveType != TargetMoveType.RepeatMove)
        {
            return;
        }

        // Linear scan by world distance. The strict comparison means a tie keeps the earlier
        // waypoint.
        float distance = 0;
        float temp = 0;
        int index = 0;
        int wayCount = WayPoints.Count;
        for (int j = 0; j < mountNum; j++)
        {
            distance = Vector3.Distance(TargetSurfaceTrans[j].position, WayPoints[0].position);
            for (int i = 1; i < wayCount; i++)
            {
                temp = Vector3.Distance(TargetSurfaceTrans[j].position, WayPoints[i].position);
                if (distance > temp)
                {
                    distance = temp;
                    index = i;
                }
            }
            surfaces[j].SetCloseWayPoint(index);
        }

    }

    //获取下一个路点
    int GetNextClosePoint(int index)
    {
        // max is the last valid waypoint index.
        int max = WayPoints.Count - 1;

        if (MoveType == TargetMoveType.RepeatMove)
        {
            // RepeatMove wraps from the last index back to 0.
            if (index < max)
            {
                return index + 1;
            }
            else
            {
                return 0;
            }
        }
        else if (MoveType == TargetMoveType.PingpongMove)
        {
            // Steps in the current direction and reverses at either end. For example, with 3
            // waypoints (max 2), index 2 with direction +1 gives 3, so the direction flips to -1
            // and the result is 1. Because wayDirection is shared, a flip made for one surface
            // carries over to the next call from any surface.
            int temp = index + wayDirection;
            if (temp > max)
            {
                wayDirection *= -1;
                temp = index + wayDirection;
            }

            if (temp < 0)
            {
                wayDirection *= -1;
                temp = index + wayDirection;
            }

            return temp;
        }

        // The other move kinds have no waypoints, so they get 0.
        return 0;
    }

    //根据弹孔位置获取距离高分靶心的距离
    float GetDistanceByHitpos(Vector3 point)
    {
        // Picks the nearest centre among the sub-targets; the strict comparison keeps the lower
        // index on ties.
        float distance = Vector3.Distance(TargetCenterTrans[0].position, point);
        float temp;
        int index = 0;
        for (int i = 1; i < mountNum; i++)
        {
            temp = Vector3.Distance(TargetCenterTrans[i].position, point);
            if (distance > temp)
            {
                distance = temp;
                index = i;
            }
        }
        // Records the surface that scored, so callers can read HitSurface after scoring.
        HitSurface = TargetSurfaceTrans[index];
        return distance;
    }

    //根据距离获取玩家得分
    int GetGradeByDistance(float distance)
    {
        // The rings have inclusive upper bounds in world distance, and 11 is the best score. For
        // example, a distance of 0.1 fails the 0.09 test but passes 0.155, so it scores 9. Past
        // 0.814, the result is 0 only for a Basic target when GameShare.HitCollider is true;
        // otherwise it is -1.
        if (distance <= 0.058f)
        {
            return 11;
        }
        else if (distance <= 0.09f)
        {
            return 10;
        }
        else if (distance <= 0.155f)
        {
            return 9;
        }
        else if (distance <= 0.229f)
        {
            return 8;
        }
        else if (distance <= 0.318f)
        {
            return 7;
        }
        else if (distance <= 0.399f)
        {
            return 6;
        }
        else if (distance <= 0.491f)
        {
            return 5;
        }
        else if (distance <= 0.566f)
        {
            return 4;
        }
        else if (distance <= 0.654f)
        {
            return 3;
        }
        else if (distance <= 0.732f)
        {
            return 2;
        }
        else if (distance <= 0.814f)
        {
            return 1;
        }
        else if (SelfType == FrameType.Basic && GameShare.HitCollider)
        {
            return 0;
        }
        else
        {
            return -1;
        }
    }

    //根据弹孔位置获取得分
    public int GetGradeByHitPos(Vector3 point)
    {
        // Computes the distance first, which also updates HitSurface, then maps that distance to a
        // score.
        return GetGradeByDistance(GetDistanceByHitpos(point));
    }

    public Transform GetTargetCenter(int index)
    {
        // index must be below mountNum, since the list holds one centre per sub-target.
        return TargetCenterTrans[index];
    }

    //订阅游戏开始监听消息回调
    public void OnEnableTargetMove(System.Object data)
    {

        // The payload must be a boxed bool: true resumes movement and false pauses it.
        bool isOpen = (bool)data;
        if (isOpen)
        {
            ResumeMove();
        }
        else
        {
            PauseMove();
        }

    }


}
