/*
 * Drives the scene camera: it follows a target with a fixed offset, can switch to looking at a
 * second target under slow motion, and plays scripted moves back to a ready position. The public
 * calls set the state flags: StartFollow and StopFollow set follow, Look and StopLook set look and
 * LookTarget, and ConfirmTrackMode picks the offset. LateUpdate reads those flags each frame to
 * move or aim the camera. In Mode 2, Update eases Time.timeScale down and back up, then hands over
 * from look to follow. StopAndMove and StopAndMoveSp run DOTween sequences that fire game messages
 * through MSGCenter at set times.
 */
using System;
using DG.Tweening;
using UnityEngine;
public class FollowTarget : MonoBehaviour
{
    /// <summary>
    /// Cached in Start, so methods that use it need Start to have run first.
    /// </summary>
    private Transform myTransform;

    /// <summary>
    /// Lerp factor per second. With 5 and a 0.02 s frame, the camera closes 10% of the remaining
    /// gap that frame.
    /// </summary>
    public float smoothing = 5f;

    public Transform Target
    {
        get;
        set;
    }

    public Transform LookTarget
    {
        get;
        set;
    }

    public int Mode
    {
        get;
        set;
    }

    private Vector3 StartPos;

    private Vector3 SightPos;

    private Vector3 ReadyPos;

    /// <summary>
    /// Added to the followed target's position to get the camera's goal before clamping.
    /// </summary>
    public Vector3 offset;

    public Vector3 min;

    public Vector3 max;

    private bool follow;

    private bool look;

    /// <summary>
    /// Sign of the timeScale ramp in Update: -1 slows time down, +1 speeds it back up.
    /// </summary>
    private float rampDirection = -1f;

    /// <summary>
    /// Awake runs before any other method, so ReadyPos is set before ResetPos or the move sequences
    /// read it.
    /// </summary>
    public void Awake()
    {
        this.RecordCameraPos();
    }

    public void OnDestroy()
    {
    }

    private void Start()
    {
        // Start always sets Mode 1, so Mode 2 is only reached if other code sets the property.
        this.Mode = 1;
        this.myTransform = base.transform;
    }

    private void OnEnable()
    {
    }

    private void Update()
    {
        // The ramp runs only while looking in slow motion. Look starts it at 0.4, it falls at 3
        // units per scaled second down to 0.005, then rises until it reaches 0.9.
        if (this.Mode == 2 && this.look && Time.timeScale < 1f)
        {
            Time.timeScale += this.rampDirection * Time.deltaTime * 3f;
            if (Time.timeScale <= 0.005f)
            {
                Time.timeScale = 0.005f;
                this.rampDirection = 1f;
            }

            if (Time.timeScale >= 0.9f)
            {
                Time.timeScale = 0.9f;
                base.GetComponent<Camera>().fieldOfView = 60f;
                this.follow = true;
                this.look = false;
                // The follow height comes from the camera's height above the look target. A camera
                // at y 2 over a target at y 1 gives an offset y of 0.2.
                this.offset = new Vector3(0f, (this.myTransform.position.y - this.LookTarget.position.y) * 0.2f, -0.54f);
            }
        }
    }

    private void LateUpdate()
    {
        if (this.Mode == 1)
        {
            if (this.follow && this.Target)
            {
                Vector3 to = this.Target.position + this.offset;
                // Clamping keeps the camera inside a fixed box, and the far z limit stops one unit
                // short of the configured target distance.
                to.y = Mathf.Clamp(to.y, 0.5f, 6f);
                to.x = Mathf.Clamp(to.x, -9f, 9f);
                to.z = Mathf.Clamp(to.z, -10f, GameConfig.config.TargetDistance - 1f);
                this.myTransform.position = Vector3.Lerp(this.myTransform.position, to, this.smoothing * Time.deltaTime);
                if (Time.timeScale < 1f)
                {
                    // Slow motion ends once the camera passes PreLen minus 8 along z and
                    // BowRangeEnough holds, and the field of view eases back to 60 over 1.3 s.
                    if (this.myTransform.position.z >= -GameConfig.PreLen + 8f && GameConfig.GetInstance().BowRangeEnough)
                    {
                        Time.timeScale = 1f;
                        base.GetComponent<Camera>().DOFieldOfView(60f, 1.3f);
                    }
                }
            }
        }
        else if (this.look && this.LookTarget != null)
        {
            Vector3 forward = this.LookTarget.position - this.myTransform.position;
            forward.Normalize();
            this.myTransform.forward = forward;
        }
        else if (this.follow && this.LookTarget)
        {
            Vector3 to = this.LookTarget.position + this.offset;
            to.y = Mathf.Clamp(to.y, 0.5f, 6f);
            to.x = Mathf.Clamp(to.x, -9f, 9f);
            to.z = Mathf.Clamp(to.z, -10f, GameConfig.config.TargetDistance - 1f);
            this.myTransform.position = Vector3.Lerp(this.myTransform.position, to, this.smoothing * Time.deltaTime);
            Vector3 forward = this.LookTarget.position - this.myTransform.position;
            forward.Normalize();
            this.myTransform.forward = forward;
        }
    }

    public void StopFollow()
    {
        this.follow = false;
    }

    public void StartFollow()
    {
        this.follow = true;
        if (!GameConfig.GetInstance().BowRangeEnough)
        {
            Time.timeScale = 1f;
        }
        else
        {
            Time.timeScale = 1f;
        }

        // Restores the 60-degree view linearly over 0.3 s, undoing the 44 degrees set by Look.
        base.GetComponent<Camera>().DOFieldOfView(60f, 0.3f).SetEase(Ease.Linear);
    }

    public void ConfirmTrackMode()
    {
        // With no hit, the camera stays centred and level.
        if (!GameShare.HitCollider)
        {
            this.offset = new Vector3(0f, 0.1f, -0.54f);
            this.myTransform.localEulerAngles = Vector3.zero;
        }
        else
        {
            // The int overload of Random.Range excludes the upper bound, so roll is 1 to 9. That
            // gives each of the three framings a one-in-three chance.
            int roll = UnityEngine.Random.Range(1, 10);
            if (roll <= 3)
            {
                this.offset = new Vector3(-0.15f, 0.1f, -0.54f);
                this.myTransform.localEulerAngles = new Vector3(15f, 0f, 0f);
            }
            else if (roll <= 6)
            {
                this.offset = new Vector3(0f, 0.1f, -0.54f);
                this.myTransform.localEulerAngles = Vector3.zero;
            }
            else
            {
                this.offset = new Vector3(0.15f, 0.1f, -0.54f);
                this.myTransform.localEulerAngles = new Vector3(-15f, 0f, 0f);
            }
        }
    }

    public void ResetPos()
    {
        this.myTransform.position = this.ReadyPos;
        this.myTransform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Makes Update's Mode 2 ramp start from 0.4 going down, and narrows the view to 44 degrees.
    /// </summary>
    public void Look(Transform t)
    {
        this.LookTarget = t;
        this.look = true;
        this.rampDirection = -1f;
        Time.timeScale = 0.4f;
        base.GetComponent<Camera>().fieldOfView = 44f;
    }

    public void StopLook()
    {
        this.LookTarget = null;
        this.look = false;
        // Clearing both flags leaves LateUpdate with nothing to do outside Mode 1.
        this.follow = false;
    }

    public void StopAndMove()
    {
        // Only acts while following, so a repeated call does not start a second sequence.
        if (!this.follow)
            return;

        this.StopFollow();
        float y = 0f;
        float z = -2.5f;
        float x = 0.4f;

        // Special levels frame the shot from farther back and higher.
        if (GameConfig.GetInstance().IsSpLevel() == true)
        {
            y = 1.5f;
            z = -5.5f;
            x = 0.8f;
        }

        Vector3 to;
        // Uses the hit surface if there is one, otherwise the target's first centre point.
        if (GameShare.CurTarget.HitSurface != null)
        {
            to = GameShare.CurTarget.HitSurface.position + new Vector3(x, y, z);
        }
        else
        {
            to = GameShare.CurTarget.GetTargetCenter(0).position + new Vector3(x, y, z);
        }
        this.myTransform.DOMove(to, 1.5f, false).SetEase(Ease.InOutQuad);
        this.myTransform.DORotate(new Vector3(-1.5f, -8f, 2f), 1.6f);
        // The sequence runs alongside the 1.5 s move and 1.6 s turn, so its 1.8 s wait lets both
        // finish before the result message.
        Sequence s = DOTween.Sequence();
        s.AppendInterval(1.8f);
        s.AppendCallback(delegate ()
        {
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_HitResult", GameShare.CurGrade);
        });
        s.AppendInterval(0.7f);
        s.AppendCallback(delegate ()
        {
            GameShare.Hand.GetComponent<HeroContrl>().ResetPos();
            this.myTransform.DORotate(Vector3.zero, 0.4f);
            this.myTransform.GetComponent<Camera>().DOFieldOfView(60f, 0.4f);
        });
        // This move runs during the 0.4 s rotate and zoom started in the previous callback, so all
        // three end together about 2.9 s in.
        s.Append(this.myTransform.DOMove(this.ReadyPos, 0.4f, false).SetEase(Ease.InOutQuad));
        s.AppendCallback(delegate ()
        {
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_Ready");
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_EnableJianbaMove", true);
        });
        // The sequence is killed once it completes.
        s.SetAutoKill(true);
        s.Play();
    }

    /// <summary>
    /// Same timeline as StopAndMove, but the camera goes to a fixed point at the configured target
    /// distance instead of the current target.
    /// </summary>
    public void StopAndMoveSp()
    {
        if (!this.follow)
            return;

        this.StopFollow();
        float y = 0f;
        float z = -2.5f;
        float x = 0.4f;

        if (GameConfig.GetInstance().IsSpLevel() == true)
        {
            y = 1.5f;
            z = -5.5f;
            x = 0.8f;
        }

        Vector3 to = new Vector3(0, 0, GameConfig.config.TargetDistance) + new Vector3(x, y, z);
        this.myTransform.DOMove(to, 1.5f, false).SetEase(Ease.InOutQuad);
        this.myTransform.DORotate(new Vector3(-1.5f, -8f, 2f), 1.6f);
        Sequence s = DOTween.Sequence();
        s.AppendInterval(1.8f);
        s.AppendCallback(delegate ()
        {
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_HitResult", GameShare.CurGrade);
        });
        s.AppendInterval(0.7f);
        s.AppendCallback(delegate ()
        {
            GameShare.Hand.GetComponent<HeroContrl>().ResetPos();
            this.myTransform.DORotate(Vector3.zero, 0.4f);
            this.myTransform.GetComponent<Camera>().DOFieldOfView(60f, 0.4f);
        });
        s.Append(this.myTransform.DOMove(this.ReadyPos, 0.4f, false).SetEase(Ease.InOutQuad));
        s.AppendCallback(delegate ()
        {
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_Ready");
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_EnableJianbaMove", true);
        });
        s.SetAutoKill(true);
        s.Play();
    }

    /// <summary>
    /// Fixed world coordinates. ReadyPos is where ResetPos and both move sequences return the
    /// camera.
    /// </summary>
    public void RecordCameraPos()
    {
        this.StartPos = new Vector3(6.95f, 1.25f, -1.01f);
        this.SightPos = new Vector3(-0.65f, 1.49f, -3.15f);
        this.ReadyPos = new Vector3(0.04f, 1.6917f, -0.3627f);
    }

}
