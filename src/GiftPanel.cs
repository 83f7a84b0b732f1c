/*
 * Shows a gift popup that drops in from above, offers a random coin amount and, once claimed,
 * plays the Spine open animation, requests a gift ad and credits the coins at the end of a tween
 * sequence. Start fixes the amount, starts the breathing loop and pushes the panel on
 * LayerOderManager, and OnDestroy removes it. Back, close and start all lead to OutToAct, which
 * finishes any claim sequence held in getSeq, slides the panel away, raises Msg_StartGame and
 * destroys the object.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftPanel : MonoBehaviour, LayerOderInterface
{
    public RectTransform bg;
    public RectTransform Coin;
    public Text CoinNum;
    public Button Get;
    public Button Play;
    int nCoin;
    Sequence getSeq;
    bool outing;

    public SkeletonGraphic skeletonAnimation;

    [SpineAnimation]
    public string breathAnimation;

    [SpineAnimation]
    public string openAnimation;

    // Use this for initialization
    void Start()
    {
        // Places bg 1700 units above its layout position, so that IntoAct can drop it to (0, 100)
        // after a 0.3 s delay.
        bg.anchoredPosition += new Vector2(0, 1700);
        StartCoroutine(IntoAct());
        skeletonAnimation.AnimationState.SetAnimation(0, breathAnimation, true);
        // The integer Random.Range excludes its upper bound, so the reward is 20 to 49 coins and
        // stays fixed for the panel's lifetime.
        nCoin = UnityEngine.Random.Range(20, 50);
        CoinNum.text = nCoin.ToString();
        LayerOderManager.GetInstance().Push(this);
    }

    private void OnDestroy()
    {
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {
        OnClickClose();
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void OnClickGet()
    {
        // Hiding Get keeps the button from starting a second claim sequence.
        Get.gameObject.SetActive(false);
        Play.gameObject.SetActive(true);
        SDKManager.ShowGiftAd();
        skeletonAnimation.AnimationState.SetAnimation(0, openAnimation, false);
        // getSeq holds this sequence for OutToAct; it stays null until Get is tapped, and then
        // OutToAct has nothing to finish.
        Sequence seq = getSeq = DOTween.Sequence();
        seq.AppendInterval(0.8f);
        seq.AppendCallback(() =>
        {
            Coin.gameObject.SetActive(true);
        });
        seq.AppendCallback(() =>
        {
            Coin.DOAnchorPos(new Vector2(-90, 11), 0.2f);
            Coin.DOScale(1.1f, 0.2f).SetEase(Ease.OutBack);
            skeletonAnimation.gameObject.SetActive(false);

        });
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() =>
        {
            // The coins are credited only after the 0.8 s wait and the 0.2 s fly-in, 1 s after the
            // tap, or at once when the panel is left before that.
            UserData.GetInstance().AddCoin(nCoin);
        });
        seq.SetAutoKill();
        seq.Play();
    }

    public void OnClickStart()
    {
        OutToAct();
    }

    public void OnClickClose()
    {
        OutToAct();

    }

    public IEnumerator IntoAct()
    {
        yield return new WaitForSeconds(0.3f);
        bg.DOAnchorPos(new Vector2(0, 100), 0.3f).SetEase(Ease.OutBack);
    }

    public void OutToAct()
    {
        // One exit only, and a reward still on its way is given before the panel goes.
        if (outing)
        {
            return;
        }
        outing = true;
        if (getSeq != null)
        {
            getSeq.Complete(true);
        }
        Sequence seq = DOTween.Sequence();
        seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.InBack));
        seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.InBack));
        // Msg_StartGame is raised after the slide-out tweens finish and before the panel object is
        // destroyed.
        seq.AppendCallback(() =>
        {
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_StartGame");
        });
        seq.AppendCallback(() =>
        {
            Destroy(gameObject);
        });
        seq.SetAutoKill();
        seq.Play();
    }
}
