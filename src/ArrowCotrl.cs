/*
 * Drives one arrow through a shot in response to two message-center messages. "Msg_HitPos" comes
 * first: between shots it records the aim point, works out a grade (result) and a camera mode,
 * places the arrow at the hand's arrow position facing the aim point, and hides it. "Msg_Shoot"
 * then attaches a trail effect, shows the arrow, sets shoot and sets up the follow camera. Each
 * frame Update moves the arrow in a straight line until it reaches the target plane, where it
 * either sticks (StayOnJianBa, StayOnCover, StayOnLiwu) or starts falling through StopAndDrop. The
 * shoot, stay, drop and shake flags carry the state between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ArrowCotrl : MonoBehaviour
{

    private Transform myTransform;
    private Transform followCamera;
    private FollowTarget followCameraScript;

    float speed = 13;
    private Vector3 hitPos;
    private Vector3 originPos;
    private float downSpeed;
    /// <summary>
    /// Added to downSpeed every frame scaled by deltaTime; downSpeed itself is applied in Update as
    /// a per-frame displacement, so the sink per frame keeps growing during a drop.
    /// </summary>
    private float downAcer = -0.13f;
    private Vector3 dir;
    private bool shoot;
    private bool stay;
    private bool drop;
    private bool shake;
    private float bowRange;
    private GameObject eff;

    /// <summary>
    /// Grade of the current shot: -1 means the aim missed the collider. NormalFly treats any value
    /// of 0 or more as a hit, while SpecialFly needs a value above 0.
    /// </summary>
    int result = -1;
    /// <summary>
    /// Camera mode handed to FollowTarget in Shoot: 1 follows Head, and 2, chosen for grades of 11
    /// or more, places the camera ahead of the arrow and resumes Time.timeScale after the hit.
    /// </summary>
    int mode = 1;

    private Vector3 nextPos;

    /// <summary>
    /// Pivot-to-tip length, added along forward or z to test the tip against the target plane and
    /// subtracted from y to test against the ground.
    /// </summary>
    private float arrowLengh = 0.663f;

    public Transform Head;
    /// <summary>
    /// Measured once in Start; while shaking, Update keeps the arrow this far behind Head along
    /// Head.forward so it moves with the shaken Head.
    /// </summary>
    private float relativeDis;

    private void Awake()
    {
        myTransform = transform;
        followCamera = Camera.main.transform;
        followCameraScript = followCamera.GetComponent<FollowTarget>();
        bowRange = GameData.GetInstance().bowData[UserData.GetInstance().GetEquipBow()].Power;
        // Registered here and removed in OnDestroy with the same delegates, so the message center
        // keeps no handler for a destroyed arrow.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_HitPos", GetHitPos);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_Shoot", Shoot);
    }

    private void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_HitPos", GetHitPos);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_Shoot", Shoot);
    }

    void Start()
    {
        relativeDis = Vector3.Distance(Head.position, myTransform.position);
    }
    void Update()
    {
        // Spins 1200 degrees per second about local z while flying; every stop path sets stay, so
        // the spin ends with the flight.
        if (shoot && !stay)
        {
            myTransform.Rotate(new Vector3(0, 0, 1200 * Time.deltaTime), Space.Self);
        }
        // Flight and drop exclude each other: StopAndDrop clears shoot and sets drop, so the next
        // frame takes the drop branch.
        if (shoot && !stay && !drop)
        {
            if (!GameConfig.GetInstance().IsSpLevel())
            {
                NormalFly();
            }
            else
            { 
                SpecialFly();
            }
        }
        else if (drop)
        {
            // With deltaTime 0.02 each frame lowers downSpeed by 0.0026, starting from the
            // vertical part of the old direction set in StopAndDrop.
            downSpeed += downAcer * Time.deltaTime;

            Vector3 delta = dir * speed * Time.deltaTime + Vector3.up * downSpeed;
            nextPos = myTransform.position + delta;
            // When the tip would go below y = 0 the drop ends: drop is cleared, the trail is
            // destroyed and the camera released, but this last step is still applied below.
            if (nextPos.y - arrowLengh < 0)
            {
                followCameraScript.StopAndMove();
                drop = false;
                if (eff != null)
                {
                    Destroy(eff);
                    eff = null;
                }
            }
            // Facing the step direction tilts the arrow downward as the fall speeds up.
            myTransform.forward = (nextPos - myTransform.position).normalized;
            myTransform.position = nextPos;
        }

        if (shake)
        {
            myTransform.position = Head.position - Head.forward * relativeDis;
            myTransform.rotation = Head.rotation;
        }
    }
    void LateUpdate()
    {

    }



    /// <summary>
    /// Advances one frame of a normal-level shot. A graded hit stops once the tip passes the z of
    /// the current target centre; a miss with enough bow range stops at the cover or drops at the
    /// target plane depending on GameShare.HitCover, and without range it drops at once.
    /// </summary>
    void NormalFly()
    {
        if (result >= 0)
        {
            nextPos = myTransform.position + dir * speed * Time.deltaTime;
            // The tip here is measured along the arrow's own forward, while the miss branches
            // below add arrowLengh straight to z.
            Vector3 arrowTopPos = myTransform.forward * arrowLengh + nextPos;
            if (arrowTopPos.z >= GameShare.CurTarget.GetTargetCenter(GameShare.CurTarget.index).position.z)
            {
                // OneShootResult runs before StayOnJianBa, and StayOnJianBa moves the arrow onto
                // the target plane itself, so nextPos is never applied here.
                StopFly();
                GameConfig.GetInstance().OneShootResult(result);
                StayOnJianBa();
                followCameraScript.StopAndMove();
                followCameraScript.StopLook();
                // A perfect shot's slow motion ends with the hit: normal speed is back after the shake.
                if (mode == 2)
                {
                    StartCoroutine(DelayToResume(0.5f));
                }
            }
            else
            {
                myTransform.position = nextPos;
            }

        }
        else
        {
            if (GameConfig.GetInstance().BowRangeEnough)
            {
                nextPos = myTransform.position + dir * speed * Time.deltaTime;
                if (GameShare.HitCover)
                {
                    // The cover is tested 0.2 units in front of the target centre, so it is
                    // reached before the target plane.
                    if (nextPos.z + arrowLengh >= GameShare.CurTarget.GetTargetCenter(GameShare.CurTarget.index).position.z - 0.2f)
                    {
                        StayOnCover();
                        followCameraScript.StopAndMove();
                    }
                }
                else
                {
                    if (nextPos.z + arrowLengh >= GameShare.CurTarget.GetTargetCenter(GameShare.CurTarget.index).position.z)
                    {
                        StopAndDrop();
                        followCameraScript.StopAndMove();
                    }
                }
                // This step is applied even on the frame that calls StayOnCover or StopAndDrop.
                myTransform.position = nextPos;
            }
            else
            {
                StopAndDrop();
            }
        }
    }

    /// <summary>
    /// Same flow for the special level, but the stop plane is GameConfig.config.TargetDistance, a
    /// hit needs result above 0, and the camera is released through StopAndMoveSp.
    /// </summary>
    void SpecialFly()
    {
        if (result > 0)
        {
 
            nextPos = myTransform.position + dir * speed * Time.deltaTime;

            if (nextPos.z + arrowLengh >= GameConfig.config.TargetDistance)
            {
                StopFly();
                GameConfig.GetInstance().OneShootResultSp(result);
                StayOnLiwu();
                followCameraScript.StopAndMoveSp();
                followCameraScript.StopLook();
            }
            else
            {
                myTransform.position = nextPos;
            }
        }
        else
        {
            if (GameConfig.GetInstance().BowRangeEnough)
            {
                nextPos = myTransform.position + dir * speed * Time.deltaTime;
                if (nextPos.z + arrowLengh >= GameConfig.config.TargetDistance)
                {
                    StopAndDrop();
                    followCameraScript.StopAndMoveSp();
                }
                myTransform.position = nextPos;
            }
            else
            {
                StopAndDrop();
            }
        }
    }

    /// <summary>
    /// Ignored while a shot is flying or stuck, so repeated messages start only one flight. The
    /// trail prefab is picked by equipped arrow id divided by four with integer division, e.g.
    /// arrow 6 loads tuowei1.
    /// </summary>
    public void Shoot(object data)
    {
        if (stay || shoot)
        {
            return;
        }
        int curArrow = UserData.GetInstance().GetEquipArrow();
        int arrowStep = curArrow / 4;
        string arrowEff = "prefab/arrow/tuowei" + arrowStep;
        eff = Instantiate(LoadingManager.GetInstance().GetObject(arrowEff)) as GameObject;
        eff.transform.SetParent(myTransform);
        eff.transform.localPosition = Vector3.zero;
        eff.transform.localEulerAngles = new Vector3(-90, 0, 0);

        gameObject.SetActive(true);
        shoot = true;
        followCameraScript.Mode = mode;
        if (mode == 1)
        {
            followCameraScript.Target = Head;
            followCameraScript.ConfirmTrackMode();
            followCameraScript.smoothing = 14;
            followCameraScript.StartFollow();
            // With too little bow range the camera trails the head from a fixed close offset.
            if (!GameConfig.GetInstance().BowRangeEnough)
            {
                followCameraScript.offset = new Vector3(0, 0.21f, -0.34f);
            }
        }
        else
        {
            // Mode 2 places the camera 0.6 above Head and 2.5 units ahead of the arrow on z,
            // looking back at Head.
            followCamera.position = new Vector3(Head.position.x, Head.position.y + 0.6f, myTransform.position.z + 2.5f);
            followCameraScript.Look(Head);
            followCameraScript.smoothing = 6;

        }
    }

    public IEnumerator DelayToResume(float t)
    {
        // A real-time wait, so the delay is not scaled by Time.timeScale before it is set back to
        // 1.
        yield return new WaitForSecondsRealtime(t);
        Time.timeScale = 1;
    }


    /// <summary>
    /// Pins the arrow to the target. length is the z gap from Head to the target centre; dividing
    /// by forward.z turns it into a distance along the arrow, e.g. a gap of 0.5 with forward.z 0.8
    /// moves it 0.625 along forward. Parenting keeps the world position so the arrow then moves
    /// with HitSurface.
    /// </summary>
    public void StayOnJianBa()
    {
        shoot = false;
        stay = true;
        float length = GameShare.CurTarget.GetTargetCenter(GameShare.CurTarget.index).position.z - Head.position.z;
        float multi = length / myTransform.forward.z;
        myTransform.SetParent(GameShare.CurTarget.HitSurface, true);
        myTransform.position = myTransform.forward * multi + myTransform.position;
        // Uses up one miaozhun for each normal-level hit, matching GetHitPos, where holding one
        // snaps the aim to the target centre.
        if (UserData.GetInstance().HaveMiaozhun() && !GameConfig.GetInstance().IsSpLevel())
        {
            UserData.GetInstance().UseMiaozhun();
        }

        MicData data = new MicData("target_success", false);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
        if (eff)
        {
            Destroy(eff);
        }
        // While shake is set, Update pins the arrow to Head until the Shake tween completes.
        shake = true;
        StartCoroutine(Shake());

    }

    public void StayOnCover()
    {
        shoot = false;
        stay = true;

        MicData data = new MicData("target_success", false);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
        if (eff)
        {
            Destroy(eff);
        }
        shake = true;
        StartCoroutine(Shake());
    }

    IEnumerator Shake()
    {
        // Shakes Head's rotation for 0.5 s (strength 5 on x and y, vibrato 20, randomness 5), and
        // only after the tween completes is shake cleared.
        yield return Head.DOShakeRotation(0.5f, new Vector3(5, 5, 0), 20, 5f).WaitForCompletion();
        shake = false;
    }

    public void StayOnLiwu()
    {
        shoot = false;
        stay = true;
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_ShowBoxEff", myTransform.position);
        // Only the renderer is disabled; the object stays active.
        GetComponent<MeshRenderer>().enabled = false;
        GameShare.CurGift.ShowBoom();

        MicData data = new MicData("boom", false);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
        if (eff)
        {
            Destroy(eff);
        }
        
    }



    int CalResult()
    {
        return GameShare.CurTarget.GetGradeByHitPos(hitPos);
    }


    IEnumerator StopAndMoveSp()
    {
        yield return new WaitForSeconds(0.5f);
        followCameraScript.StopAndMoveSp();
    }

    /// <summary>
    /// Accepted only between shots. On a normal level with enough range it grades the aim (-1
    /// without a collider hit) and picks mode 2 for grades of 11 or more; with too little range
    /// only CurGrade is set to 0 and result keeps its last value. On the special level result comes
    /// from GameShare.CurGrade.
    /// </summary>
    public void GetHitPos(object data)
    {
        if (!stay && !shoot)
        {
            bool isSp = GameConfig.GetInstance().IsSpLevel();

            hitPos = (Vector3)data;

            if (UserData.GetInstance().HaveMiaozhun() && !isSp)
            {
                // Holding miaozhun forces the aim to the centre of target 0 and counts it as a
                // collider hit.
                hitPos = GameShare.CurTarget.GetTargetCenter(0).position;
                GameShare.HitCollider = true;
            }

            if (!isSp)
            {
                if (GameConfig.GetInstance().BowRangeEnough)
                {
                    if (!GameShare.HitCollider)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = CalResult();
                    }
                    GameShare.CurGrade = result;
                    if (result >= 11)
                    {
                        mode = 2;
                    }
                    else
                    {
                        mode = 1;
                    }
                }
                else
                {
                    GameShare.CurGrade = 0;
                }
            }
            else
            {
                mode = 1;
                result = GameShare.CurGrade;
            }

			originPos = GameShare.HandBreath.GetHandArrowPos();
            dir = hitPos - originPos;
            dir.Normalize();
            myTransform.position = originPos;
            myTransform.forward = dir;

            // Stays hidden until Shoot activates it.
            gameObject.SetActive(false);
        }
    }

    public void StopFly()
    {
        stay = true;
        shoot = false;
    }

    /// <summary>
    /// Starts the fall: the vertical part of dir becomes the initial downSpeed and dir is flattened
    /// to the horizontal plane, e.g. dir (0, 0.6, 0.8) gives downSpeed 0.6 and dir (0, 0, 1).
    /// </summary>
    public void StopAndDrop()
    {
        stay = true;
        shoot = false;
        drop = true;
        downSpeed = dir.y;
        dir = new Vector3(dir.x, 0, dir.z);
        dir.Normalize();
    }
}
