/*
 * Drives the aiming hand and the shooting camera from one pointer, either the mouse or the first
 * touch. A press that starts off the UI, while the game allows a shot, anchors the drag, zooms the
 * camera in and starts a hold timer. Dragging rotates the hand at a speed set by the distance from
 * the anchor, inside fixed angle limits, and the camera is pulled along so it never trails the
 * hand by more than offsetLimite degrees. A release after a long enough hold casts the shot ray
 * and fires, while a short hold cancels the zoom. A random sway is added each frame, and canOp,
 * set by Ready and cleared by Shoot or UnReady, gates all of it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class HeroContrl : MonoBehaviour {
    private float ZoominField = 5f;
    /// <summary>
    /// The camera moves by this offset with the zoom tween on press, and the offset is subtracted
    /// again when a shot is cancelled.
    /// </summary>
    private Vector3 ZoominDis = new Vector3(0f,0f,0.1f);
    /// <summary>
    /// The largest gap, in degrees, allowed between camera and hand on each axis. Four times this
    /// value, 24, is also the hand's rotation limit.
    /// </summary>
    private  float offsetLimite = 6f;
    private Transform ShootCameraTrans;
    private Camera ShootCamera;
    private Transform myTransform;
    private Breath hand;
    private Tweener CameraViewTween;
    /// <summary>
    /// Gate for all per-frame input and sway. It is true only between DelayReady and the next Shoot
    /// or UnReady.
    /// </summary>
    private bool canOp = false;
    /// <summary>
    /// Tells GetCurTouchPos that its next sample is the first one of a press.
    /// </summary>
    private bool first = true;
    /// <summary>
    /// Minimum hold time in seconds. A release after less than 0.68 s cancels the shot instead of
    /// firing.
    /// </summary>
    private float errLimite = 0.68f;
    /// <summary>
    /// Seconds the current press has been held. It is reset when a press is anchored and when it is
    /// released.
    /// </summary>
    private float count = 0;
    /// <summary>
    /// (-999, -999) is the no-press sentinel. SetStartTouchPos anchors a new press only while
    /// startTouchPos still holds it.
    /// </summary>
    private Vector2 startTouchPos = new Vector2(-999f,-999f);
    private Vector2 lastTouchPos = new Vector2(-999f,-999f);
    private Vector2 curTouchPos = new Vector2(-999f,-999f);
    private bool validTouch;
    private bool isCtrl = false;
    /// <summary>
    /// Sway timer and cycle length: Breath picks a new sway direction each time counter wraps past
    /// limite.
    /// </summary>
    private float counter = 0;
    private float limite = 0.5f;
    private Vector3 breathDir = Vector3.zero;
    private float breathSpeed = 0.5f;


    void Awake()
    {
        ShootCamera = Camera.main;
        ShootCameraTrans = Camera.main.transform;
        myTransform = this.transform;
        hand = this.transform.Find("bones").GetComponent<Breath>();
    }
    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
        // While canOp is false, neither input handling nor the Breath sway runs.
        if (canOp == false)
            return;
        bool touchOnUI = IsTouchOnUI();
        // Press start. Everything in this block happens once per press, on the frame the mouse
        // button or first touch goes down.
        if (!touchOnUI && IsTouchDown () && GameConfig.GetInstance().CanShoot()) {
            first = true;
            SetStartTouchPos ();
            Ctrl (true);
            hand.LaKai ();
            // The field of view eases from 60 down by the zoom value of the equipped sight over
            // 1.3 s. The tween is stored so that a cancelled shot can kill it.
            CameraViewTween = ShootCamera.DOFieldOfView (60 - GameData.GetInstance ().miaozhunqiData [UserData.GetInstance ().GetEquipSight ()].zoom, 1.3f);
            CameraViewTween.SetAutoKill (true);
            ShootCameraTrans.DOBlendableMoveBy (ZoominDis, 1.3f);
            BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener ("Msg_EnableBlank",false);
		}
		// Drag and release handling runs only for a press that SetStartTouchPos accepted, and not
		// on a frame whose press began on the UI.
		if (touchOnUI || validTouch == false)
			return;
		if (IsPress () && validTouch) {
            count += Time.deltaTime;
            GetCurTouchPos ();
            // startTouchPos is the drag anchor, so speed grows with distance from the anchor rather
            // than with per-frame movement.
            Vector2 vDirect = curTouchPos - startTouchPos;
            // Swapping the drag components turns vertical drag into pitch and horizontal drag into
            // yaw. Because of the sign on y, dragging up lowers localEulerAngles.x.
            Vector3 dir = new Vector3(-vDirect.y, vDirect.x, 0);
            dir.Normalize();
            // Speed is the drag length times 1.5, times the configured handSpeed, times 0.0006.
            // Example: a 200-pixel drag with handSpeed 10 gives 200 × 1.5 × 10 × 0.0006 = 1.8
            // degrees per second.
            float rotSpeed = vDirect.magnitude * 1.5f;
            rotSpeed = rotSpeed * GameConfig.config.handSpeed * 0.0006f;
            Vector3 resultEuler = myTransform.localEulerAngles + dir * Time.deltaTime * rotSpeed;
            // Euler angles come back in [0, 360), so the negative limits are mapped with
            // RegularAngle. Yaw stays within -24 to 24 (336 to 24), and pitch stays within -9.6 to
            // 24 (350.4 to 24). Example: x = 345 is above 180 and below 350.4, so it is clamped to
            // 350.4. Hitting a limit re-anchors the drag, so the speed drops to zero until the
            // pointer moves again.
            float limit = offsetLimite*4;
            float regular_yMin = RegularAngle(-limit);
            float regular_xMin = RegularAngle(-limit*0.4f);
            if (resultEuler.x < regular_xMin && resultEuler.x > 180)
			{
                resultEuler.x = regular_xMin;
				ResetStartTouchPosOutRange();
            }
            if (resultEuler.x > limit && resultEuler.x < 180)
            {
                resultEuler.x = limit;
                ResetStartTouchPosOutRange();
            }
            if (resultEuler.y < regular_yMin && resultEuler.y > 180)
            {
                resultEuler.y = regular_yMin;
                ResetStartTouchPosOutRange();
            }
            if (resultEuler.y > limit && resultEuler.y < 180)
            {
                resultEuler.y = limit;
                ResetStartTouchPosOutRange();
            }
            myTransform.localEulerAngles = resultEuler;

            //上下偏移
            Vector3 vp = ShootCameraTrans.eulerAngles;
            // Camera and hand are compared in signed degrees. When the gap reaches offsetLimite,
            // the camera is set exactly offsetLimite behind the hand; otherwise it stays where it
            // is. Example: with hand x at 20 and camera x at 10, the gap of 10 is at least 6, so
            // camera x becomes 14.
            float angleX = UnRegularAngle(vp.x);
            float handAngleX = UnRegularAngle(resultEuler.x);
            float angleY = UnRegularAngle(vp.y);
            float handAngleY = UnRegularAngle(resultEuler.y);
            if (angleX < handAngleX)
            {
                if (handAngleX - angleX >= offsetLimite)
                {
                    vp.x = resultEuler.x - offsetLimite;
                }
            }
            else
            {
                if (angleX - handAngleX >= offsetLimite)
                {
                    vp.x = resultEuler.x + offsetLimite;
                }
            }
            if (angleY < handAngleY)
            {
                if (handAngleY - angleY >= offsetLimite)
                {
                    vp.y = resultEuler.y - offsetLimite;
                }
            }
            else
            {
                if (angleY - handAngleY >= offsetLimite)
                {
                    vp.y = resultEuler.y + offsetLimite;
                }
            }
            ShootCameraTrans.eulerAngles = vp;
		}

        // Release. A hold longer than errLimite fires through SendDir and Shoot. A shorter hold
        // reverses the press setup, returning the field of view to 60 and moving the camera back
        // by ZoominDis. In both cases the press state then returns to the sentinel.
        if (IsTouchUp() && validTouch)
        {
            Ctrl(false);
            first = false;
            if (count > errLimite)
            {
                SendDir();
                StartCoroutine(Shoot());
            }
            else
            {
                BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_EnableBlank",true);
                hand.Idle();
                CameraViewTween.Kill();
                ShootCamera.fieldOfView = 60;
                ShootCameraTrans.localPosition-=ZoominDis;
            }
            ResetStartTouchPos();
        }
        // Sway runs every frame while canOp is true, whether the pointer is pressed or not.
        Breath();
    }
    /// <summary>
    /// Adds a small random drift to the hand. At the start of each cycle it picks a sign for each
    /// axis and scales it by breathSpeed and that frame's deltaTime. The same step is then added
    /// every frame until counter reaches limite, when counter goes back to 0 and a new direction is
    /// picked. Example: breathSpeed 0.3 at 60 fps gives a step of about 0.005 degrees per axis.
    /// </summary>
    void Breath()
    {
        if (counter < limite)
        {
            if (counter == 0)
            {
                float x = UnityEngine.Random.Range(-1f, 1f);
                float y = UnityEngine.Random.Range(-1f, 1f);
                if (x > 0)
                    x = 1;
                else
                    x = -1;
                if (y > 0)
                    y = 1;
                else
                    y = -1;
                x = x * breathSpeed * Time.deltaTime;
                y = y * breathSpeed * Time.deltaTime;
                breathDir = new Vector3(x, y, 0);
            }
            counter += Time.deltaTime;
            if (breathDir.x != 0)
            {
                Vector3 resultEuler = myTransform.localEulerAngles + breathDir;
                float limit = offsetLimite*4;
                float regular_xMin = RegularAngle(-limit*0.4f);
                float regular_yMin = RegularAngle(-limit);
                // Same limits and camera follow as the drag in Update. Hitting a limit here also
                // re-anchors any drag that is in progress.
                if (resultEuler.x < regular_xMin && resultEuler.x > 180)
				{
                    resultEuler.x = regular_xMin;
                    ResetStartTouchPosOutRange();
                }
                if (resultEuler.x > limit && resultEuler.x < 180)
                {
                    resultEuler.x = limit;
                    ResetStartTouchPosOutRange();
                }
                if (resultEuler.y < regular_yMin && resultEuler.y > 180)
                {
                    resultEuler.y = regular_yMin;
                    ResetStartTouchPosOutRange();
                }
                if (resultEuler.y > limit && resultEuler.y < 180)
                {
                    resultEuler.y = limit;
                    ResetStartTouchPosOutRange();
                }
                myTransform.localEulerAngles = resultEuler;
                Vector3 vp = ShootCameraTrans.eulerAngles;
                float angleX = UnRegularAngle(vp.x);
                float handAngleX = UnRegularAngle(resultEuler.x);
                float angleY = UnRegularAngle(vp.y);
                float handAngleY = UnRegularAngle(resultEuler.y);
                if (angleX < handAngleX)
                {
                    if (handAngleX - angleX >= offsetLimite)
                    {
                        vp.x = resultEuler.x - offsetLimite;
                    }
                }
                else
                {
                    if (angleX - handAngleX >= offsetLimite)
                    {
                        vp.x = resultEuler.x + offsetLimite;
                    }
                }
                if (angleY < handAngleY)
                {
                    if (handAngleY - angleY >= offsetLimite)
                    {
                        vp.y = resultEuler.y - offsetLimite;
                    }
                }
                else
                {
                    if (angleY - handAngleY >= offsetLimite)
                    {
                        vp.y = resultEuler.y + offsetLimite;
                    }
                }
                ShootCameraTrans.eulerAngles = vp;
            }
            if (counter >= limite)
                counter = 0;
        }
    }
    /// <summary>
    /// Switches the sway between aiming, with one-second cycles at the configured shakeSpeed ×
    /// 0.01, and idle, with 0.5-second cycles at 0.3. Resetting counter makes the next Breath call
    /// pick a fresh direction.
    /// </summary>
    public void Ctrl(bool b)
    {
        isCtrl = b;
        counter = 0;
        if (isCtrl)
        {
            limite = 1;
            breathSpeed = GameConfig.config.shakeSpeed*0.01f;
        }
        else
        {
            limite = 0.5f;
            breathSpeed = 0.3f;
        }
        
    }
    /// <summary>
    /// Maps a negative angle above -360 into [0, 360); for example, -24 becomes 336.
    /// </summary>
    private float RegularAngle(float angle)
    {
        if (angle < 0)
        {
            return 360 + angle;
        }
        return angle;
    }
    /// <summary>
    /// The inverse of RegularAngle: values above 180 become negative, so 350.4 reads as -9.6. This
    /// puts hand and camera angles on one scale for comparison.
    /// </summary>
    private float UnRegularAngle(float angle)
    {
        if (angle > 180)
        {
            return angle - 360;
        }
        return angle;
    }
    // 判断是否已经点击了屏幕
    private bool IsTouchDown()
    {
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            return true;
        }
        return false;
    }
    // 判断手否在屏幕上移动
    private bool IsPress()
    {
        if (Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
        {
            return true;
        }
        return false;
    }
    //释放手指还是鼠标
    private bool IsTouchUp()
    {
        if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            return true;
        }
        return false;
    }
	/// <summary>
	/// Reports UI only on the frame a press begins. On Android and iOS it checks the first touch's
	/// finger; elsewhere it checks the mouse pointer. Later frames of the same press return false,
	/// so dragging over UI still aims.
	/// </summary>
	private bool IsTouchOnUI()
	{
		if (IsTouchDown ()) {
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (Input.touchCount > 0)//判断是否有触点  
				{
					if (EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId))//判断该触点是否点击在UI上  
						return true;
				}
				return false;
			} else {
				if (EventSystem.current.IsPointerOverGameObject ()) {
						return true;
				}
				return false;
			}
		}
		return false;
	}
	private void SetStartTouchPos()
	{
		// Anchors only when no press is recorded, so a second touch-down during a press does not
		// move the anchor. Accepting the press also restarts the hold timer.
		if (Input.GetMouseButtonDown (0) && startTouchPos == new Vector2 (-999f, -999f)) {
			validTouch = true;
			startTouchPos = Input.mousePosition;
			count = 0;
		}
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch (0);
			if (touch.phase == TouchPhase.Began && startTouchPos == new Vector2 (-999f, -999f))
			{
				validTouch = true;
				startTouchPos = Input.GetTouch (0).position;
				count = 0;
			}

		}
	}
	/// <summary>
	/// Moves the anchor to where the pointer is now, so the drag vector and the rotation speed
	/// start again from zero.
	/// </summary>
	private void ResetStartTouchPosOutRange()
	{
		if (Input.GetMouseButton (0)) {
			validTouch = true;
			startTouchPos = Input.mousePosition;
		}
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch (0);
			if (touch.phase == TouchPhase.Moved)
			{
				validTouch = true;
				startTouchPos = Input.GetTouch (0).position;
			}

		}
	}
	/// <summary>
	/// Returns all touch positions to the sentinel and marks no press as valid, which lets the next
	/// touch-down be anchored.
	/// </summary>
	private void ResetStartTouchPos()
	{
		validTouch = false;
		startTouchPos = new Vector2(-999f,-999f);
		lastTouchPos = new Vector2(-999f,-999f);
		curTouchPos = new Vector2(-999f,-999f);
		count = 0;
	}
    private void GetCurTouchPos()
    {
        // Keeps the previous sample in lastTouchPos; on the first sample of a press both match, so
        // there is no jump from the sentinel.
        lastTouchPos = curTouchPos;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            curTouchPos = Input.GetTouch(0).position;
        }
        else
        {
            curTouchPos = Input.mousePosition;
        }
        if (first)
        {
            lastTouchPos = curTouchPos;
            first = false;
        }

    }

    /// <summary>
    /// Casts the shot ray from the camera toward hand.GetZhunxingPos(), against the Target and
    /// Floor layers, out to TargetDistance + 3. The outcome is published through GameShare fields
    /// and the Msg_HitPos broadcast.
    /// </summary>
    void SendDir()
    {
        RaycastHit hit;
        Vector3 ShootDir = hand.GetZhunxingPos() - ShootCameraTrans.position;
        ShootDir.Normalize();
        LayerMask layer = 1 << LayerMask.NameToLayer("Target") | 1 << LayerMask.NameToLayer("Floor");
        var dis = GameConfig.config.TargetDistance + 3;
        bool isHitCollier;
        // Wind is reduced by the defence fraction and floored at 0. It then shifts the ray origin
        // sideways by wind × 0.06: toward -x when WindDir is 0, and toward +x otherwise. Example:
        // Wind 5 and Defend 0.2 give 4, a shift of 0.24.
        float wind = GameConfig.GetInstance().Wind * (1f - GameConfig.GetInstance().DefWind.Defend);
        if(wind <= 0)
        {
            wind = 0;
        }
        if (GameConfig.GetInstance().WindDir == 0)
        {
            isHitCollier = Physics.Raycast(ShootCameraTrans.position - new Vector3(wind * 0.06f, 0, 0), ShootDir, out hit, dis, layer);
        }
        else
        {
            isHitCollier = Physics.Raycast(ShootCameraTrans.position + new Vector3(wind * 0.06f, 0, 0), ShootDir, out hit, dis, layer);
        }
        if (isHitCollier)
        {
            Vector3 pos = hit.point;

			// In a special level, the hit collider is expected to carry a Gift. A dead gift counts
			// as a miss. A live gift scores 5, or 10 when its score matches ColorSwitch.curColor,
			// and adds to the blue, yellow or red tally for scores 3, 2 or 1.
			if (GameConfig.GetInstance().IsSpLevel())
            {
                Gift hitGift = hit.collider.GetComponent<Gift>();
                if (hitGift.isDie)
                {
                    GameShare.HitCollider = false;
                }
                else
                {
                    GameShare.CurGift = hitGift;
                    GameShare.HitCollider = true;
                    int grade = 5;
                    if (hitGift.score == 3)
                    {
                        GameConfig.GetInstance().blue++;
                    }
                    if (hitGift.score == 2)
                    {
                        GameConfig.GetInstance().yellow++;
                    }
                    if (hitGift.score == 1)
                    {
                        GameConfig.GetInstance().red++;
                    }
                    if (hitGift.score == ColorSwitch.curColor)
                    {
                        grade = 10;
                    }
                    GameShare.CurGrade = grade;
                }
                BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_HitPos", pos);                
            }
            else
            {
                // Outside special levels, a collider tagged Cover counts as blocked rather than as
                // a hit.
                if (hit.collider.tag == "Cover")
                {
                    GameShare.HitCollider = false;
					GameShare.HitCover = true;
                }
                else
                {
					GameShare.HitCollider = true;
					GameShare.HitCover = false;
                }
                BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_HitPos", pos);                
            }
        }
        else
        {
            // A miss reports the point at the end of the ray, and HitCover keeps its previous
            // value.
            GameShare.HitCollider = false;
			if(GameConfig.GetInstance().IsSpLevel()){
				GameShare.CurGrade = 0;
			}
            Vector3 pos = ShootCameraTrans.position + ShootDir * dis;
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_HitPos", pos);
        }
    }
    /// <summary>
    /// Turns input off at once so that no second shot can start. It hides the hero 0.08 s later and
    /// broadcasts Msg_Shoot, and input stays off until Ready is called.
    /// </summary>
    public IEnumerator Shoot()
    {
        canOp = false;
        hand.Shoot();
        GameConfig.GetInstance().Shoot();
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_EnableJianbaMove",false);
        yield return new WaitForSeconds(0.08f);
        hand.HideHero();
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_Shoot",null);
    }

    /// <summary>
    /// Resets the hand's world rotation to zero and shows it idle again; canOp is left unchanged.
    /// </summary>
    public void ResetPos()
    {
        myTransform.eulerAngles = Vector3.zero;
        hand.ShowHero();
        hand.Idle();
    }
    public void Ready()
    {
        StartCoroutine(DelayReady());
    }

    public void UnReady()
    {
        canOp = false;
    }
    /// <summary>
    /// canOp turns true only at the end of the frame, so Update handles no input in the frame Ready
    /// was called.
    /// </summary>
    IEnumerator DelayReady()
    {
        yield return new WaitForEndOfFrame();
        canOp = true;
    }
	/// <summary>
	/// On resume (b is false) the zoom is dropped: the field of view returns to 60 and the camera
	/// goes to a fixed local position, whatever state a press was in.
	/// </summary>
	public void OnApplicationPause(bool b)
	{
		if (!b) {
			ShootCamera.fieldOfView = 60;
			ShootCameraTrans.localPosition=new Vector3(0.04f, 1.6917f, -0.3627f);
		}
	}
}
