/*
 * Shows a popup that drops in from above and offers two exits, both animated. Closing slides it
 * back up, re-enables other screen elements through Msg_EnableBlank and Msg_EnableBuff, and
 * destroys it. Confirming slides it up, sets a pop-up flag on the next map view and sends a scene
 * change by mode. The popup registers with LayerOderManager, whose back handling calls OnBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BowRangePanel : MonoBehaviour, LayerOderInterface
{
    public RectTransform bg;
    public Text text;
    // Use this for initialization
    void Start()
    {
        // Starts the card 1700 units above its placed position so IntoAct can slide it in.
        bg.anchoredPosition += new Vector2(0, 1700f);
        StartCoroutine(IntoAct());
        // Pushed here and removed in OnDestroy, so the manager's stack drops the panel however it
        // is destroyed.
        LayerOderManager.GetInstance().Push(this);
    }

    void OnDestroy()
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

    public void OnClickClose()
    {
        OutToAct();
    }

    public void OnClickOk()
    {
        OutToActShop();
    }

    public IEnumerator IntoAct()
    {
        // Waits 0.3 s, then slides in over 0.3 s to y = 100 with an overshooting ease.
        yield return new WaitForSeconds(0.3f);
        bg.DOAnchorPos(new Vector2(0, 100f), 0.3f).SetEase(Ease.OutBack);
    }

    public void OutToAct()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(bg.DOAnchorPos(new Vector2(0, 1800f), 0.3f).SetEase(Ease.OutSine));
        seq.AppendCallback(() =>
        {
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_EnableBlank", true);
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_EnableBuff", true);
            // The enable messages are sent only after the slide-out finishes, just before the
            // panel is destroyed.
            Destroy(gameObject);
        });
        seq.SetAutoKill(true);
        seq.Play();
    }

    public void OutToActShop()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(bg.DOAnchorPos(new Vector2(0, 1800f), 0.3f).SetEase(Ease.OutSine));
        seq.AppendCallback(() =>
        {
            // Mode 1 targets the "map" scene and ViewBigMap. Any other mode targets "supermap" and
            // ViewSuperMap.
            if (GameShare.CurMode == 1)
            {
                ViewBigMap.popShopEquip = 1;
                BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo", "map");
            }
            else
            {
                ViewSuperMap.popShopEquip = 1;
                BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo", "supermap");
            }
            Destroy(gameObject);
        });
        seq.SetAutoKill(true);
        seq.Play();
    }
}
