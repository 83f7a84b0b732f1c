/*
 * Runs the settings popup. It starts the sound and music toggles from SoundManager's state, slides
 * in from above, and sends toggle and button actions to SoundManager or the SDK. All closing paths
 * run one slide-up animation that destroys the panel, and the panel also closes on any
 * Msg_PaySuccess. It registers with LayerOderManager for back handling and is removed again on
 * destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingPanel : MonoBehaviour, LayerOderInterface
{
    public RectTransform bg;
    public MyToggle Sound;
    public MyToggle Music;
    /// <summary>
    /// True while the closing animation runs; OnBack checks it so repeated back presses do not
    /// start another close.
    /// </summary>
    private bool act = false;
    // Use this for initialization

    void Awake()
    {
        // Any payment success closes this panel, whatever the product id.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_PaySuccess", OnPurchaseSuccess);
    }

    void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_PaySuccess", OnPurchaseSuccess);
        LayerOderManager.GetInstance().Remove(this);
    }
    void Start()
    {
        // The callbacks are assigned before Init so toggle changes reach SoundManager.
        Music.OnChange = OnMusicChange;
        Sound.OnChange = OnSoundChange;

        if (SoundManager.GetInstance().isBGMOpen())
        {
            Music.Init(true);
        }
        else
        {
            Music.Init(false);
        }
        if (SoundManager.GetInstance().isEffectOpen())
        {
            Sound.Init(true);
        }
        else
        {
            Sound.Init(false);
        }

        Init();
        // Starts 1700 units above its placed position so IntoAct can slide it down.
        bg.anchoredPosition += new Vector2(0, 1700f);
        StartCoroutine(IntoAct());
        LayerOderManager.GetInstance().Push(this);
    }

    public void OnPurchaseSuccess(object data)
    {
        OutToAct();
    }

    public void OnBack()
    {
        // Only OnBack checks act; OnClickClose and OnPurchaseSuccess call OutToAct directly.
        if (act)
        {
            return;
        }
        OutToAct();
    }

    // Update is called once per frame
    void Update()
    {

    }
    void Init()
    {


    }
    public IEnumerator IntoAct()
    {
        // Waits 0.3 s, then eases in to y = 100 over 0.3 s with overshoot.
        yield return new WaitForSeconds(0.3f);
        bg.DOAnchorPos(new Vector2(0, 100f), 0.3f).SetEase(Ease.OutBack);
    }

    public void OutToAct()
    {
        act = true;
        Sequence seq = DOTween.Sequence();
        seq.Append(bg.DOAnchorPos(new Vector2(0, 1800f), 0.3f).SetEase(Ease.OutSine));
        seq.AppendCallback(() =>
        {
            // Cleared just before the panel is destroyed at the end of the slide-out.
            act = false;
            Destroy(gameObject);
        });
        seq.SetAutoKill(true);
        seq.Play();
    }

    public void OnClickClose()
    {
        OutToAct();
    }

    public void OnClickRestore()
    {
        // Restoring is delegated to SDKManager; a restored purchase that sends Msg_PaySuccess
        // would close this panel.
        SDKManager.RestoreProduct();
    }

    public void OnSoundClick()
    {
        if (SoundManager.GetInstance().isEffectOpen())
        {
            SoundManager.GetInstance().CloseEffect();
        }
        else
        {
            SoundManager.GetInstance().OpenEffect();
        }

    }

    public void OnMusicClick()
    {
        if (SoundManager.GetInstance().isBGMOpen())
        {
            SoundManager.GetInstance().CloseBGM();
        }
        else
        {
            // Turning music on also starts playback, while turning it off only closes BGM.
            SoundManager.GetInstance().OpenBGM();
            SoundManager.GetInstance().PlayBGM(true);
        }

    }

    /// <summary>
    /// Driven by the Music toggle's new value rather than by reading SoundManager's state as
    /// OnMusicClick does.
    /// </summary>
    public void OnMusicChange(bool b)
    {
        if (b)
        {
            SoundManager.GetInstance().OpenBGM();
            SoundManager.GetInstance().PlayBGM(true);
        }
        else
        {
            SoundManager.GetInstance().CloseBGM();
        }
    }

    /// <summary>
    /// Same as OnSoundClick, but it follows the Sound toggle's value instead of flipping
    /// SoundManager's current state.
    /// </summary>
    public void OnSoundChange(bool b)
    {
        if (b)
        {
            SoundManager.GetInstance().OpenEffect();
        }
        else
        {
            SoundManager.GetInstance().CloseEffect();
        }
    }
}
