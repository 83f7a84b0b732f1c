/*
 * Moves the shop camera for each tab using DOTween. Reset snaps the camera to originPos and starts
 * an endless push-in and pull-back loop, and Msg_ChangeBowTab calls Reset as well. The other tabs
 * stop that loop and snap the camera to a fixed position.
 */
using DG.Tweening;
using UnityEngine;

public class ShopCamera : MonoBehaviour
{
    /// <summary>
    /// The running camera loop, or null; each method kills it before placing the camera.
    /// </summary>
    private Sequence seq;
    private Transform myTransform;

    private Vector3 originPos = new Vector3(0, -0.1f, -1.8f);
    private Vector3 closePos = new Vector3(0, -0.2f, -0.8f);
    private Vector3 originHeroPos = new Vector3(0, 0.8f, -2f);
    private Vector3 originArrowPos = new Vector3(0, -0.1f, -1.4f);
    private Vector3 originSightPos = new Vector3(0, -0.1f, -0.6f);

    private void Awake()
    {
        myTransform = transform;
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ChangeBowTab", Reset);
    }

    private void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ChangeBowTab", Reset);

    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Sets up one cycle of 12.8 seconds: wait 1, move in 0.8 with OutSine, hold 6, move back 2
    /// linearly, wait 3; SetLoops(-1) repeats it without end.
    /// </summary>
    public void Reset(object data = null)
    {
        if (seq != null)
        {
            // Killing the old loop first keeps it from moving the camera away from the new
            // position.
            seq.Kill();
            seq = null;
        }

        // Snapping to originPos makes each cycle start from the same point as its return tween
        // ends.
        myTransform.position = originPos;
        seq = DOTween.Sequence();
        seq.AppendInterval(1f);
        seq.Append(myTransform.DOMove(closePos, 0.8f).SetEase(Ease.OutSine));
        seq.AppendInterval(6f);
        seq.Append(myTransform.DOMove(originPos, 2f).SetEase(Ease.Linear));
        seq.AppendInterval(3f);
        seq.SetLoops(-1);
        seq.Play();
    }

    public void ChangeToHero()
    {
        if (seq != null)
        {
            seq.Kill();
            seq = null;
        }
        myTransform.position = originHeroPos;
    }

    public void ChangeToBow()
    {
        Reset();
    }

    public void ChangeToArrow()
    {
        if (seq != null)
        {
            seq.Kill();
            seq = null;
        }
        myTransform.position = originArrowPos;
    }

    public void ChangeToSight()
    {
        if (seq != null)
        {
            seq.Kill();
            seq = null;
        }
        myTransform.position = originSightPos;
    }
}
