/*
 * Drives the in-game HUD: arrow, hit and bull counters, target score, distance, star marks, wind,
 * hit grade labels and sounds, and the aiming-item button with its level 6 guide. Awake registers
 * message handlers on the MSGCenter singleton. OnDestroy removes each of them, takes the view off
 * LayerOderManager and reports leaving the scene to the SDK. Start draws everything once, before
 * any message has arrived. After that the view changes only through messages and button callbacks,
 * which read shared state from GameConfig, GameShare, UserData and GameData.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ViewGame : MonoBehaviour, LayerOderInterface
{

    //准星图层
    public Text TargetScore;

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    //道具图层
    public GameObject Item2; //喵狗

    public Button pause;
    public Text ArrowTxt;
    public Text BullTxt;
    public Text Distance;

    public Button miaozhun;
    public GameObject warn;
    public GameObject Grade;
    public GameObject arrowRecyle;
    public GameObject start;
    public GameObject finish;
    public GameObject WindBg;
    public GameObject InfoPanel;
    public RectTransform Decrease;
    public GameObject QuickBtn;
    public GameObject ColorSwitch;

    public AudioSource source;

    /// <summary>
    /// Each Register here is paired with a Remove in OnDestroy that uses the same message name and
    /// method, so a new handler needs both.
    /// </summary>
    private void Awake()
    {
        //解除道具锁定
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_EnableBlank", EnableItemBlank);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ArrowNum", UpdateArrowNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_DecreaseArrowNum", OnDecreaseArrowNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_HitNum", UpdateHitNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_BullNum", UpdateBullNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_Tips", ShowTips);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_TaskComplte", TaskCompleteTips);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_GameUIRefresh", RefreshUI);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_HitResultSp", OnSpecialResult);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_HitResult", OnHitResult);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ChangeWind", OnWindChange);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ArrowBack", OnArrowRecyle);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_EnableBuff", EnableBuff);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_DetecGuide", OnDetecGuide);



    }
    private void OnDestroy()
    {
        //解除道具锁定
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_EnableBlank", EnableItemBlank);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ArrowNum", UpdateArrowNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_DecreaseArrowNum", OnDecreaseArrowNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_HitNum", UpdateHitNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_BullNum", UpdateBullNum);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_Tips", ShowTips);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_TaskComplte", TaskCompleteTips);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_GameUIRefresh", RefreshUI);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_HitResultSp", OnSpecialResult);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_HitResult", OnHitResult);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ChangeWind", OnWindChange);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ArrowBack", OnArrowRecyle);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_EnableBuff", EnableBuff);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_DetecGuide", OnDetecGuide);



        LayerOderManager.GetInstance().Remove(this);
        SDKManager.ExitScene("GameLayer");

    }

    /// <summary>
    /// The handlers called here ignore their argument, so passing null is enough to draw the
    /// initial state before any game message arrives.
    /// </summary>
    void Start()
    {
        UpdateArrowNum(null);
        UpdateHitNum(null);
        UpdateBullNum(null);
        RefreshUI(null);
        LayerOderManager.GetInstance().Push(this);
        SDKManager.EnterScene("GameLayer");
        SDKManager.StartLevel(GameConfig.config.levelId);

    }

    /// <summary>
    /// OnBack goes through the same interactable check as the pause button, so back is ignored
    /// while EnableItemBlank has disabled pause.
    /// </summary>
    public void OnBack()
    {
        OnPauseClick();
    }

    public void RefreshUI(object data)
    {
        // The distance is truncated, not rounded: 37.8 shows as "Distance: 37 m".
        Distance.text = "Distance: " + ((int)GameConfig.config.TargetDistance).ToString() + " m";
        if (GameConfig.GetInstance().IsSpLevel())
        {
            Item2.SetActive(false);
            TargetScore.text = "";
        }
        else
        {
            TargetScore.text = "Target score: " + GameConfig.config.taskOneScore + " score";
        }
        // Only one case disables the button: the player already owns the aiming item and the level
        // 6 guide is not running. Every other branch enables it, so during the guide it stays
        // clickable even when the item is owned.
        if (UserData.GetInstance().HaveMiaozhun())
        {
            if (!IsGuide1())
            {
                miaozhun.interactable = false;
            }
            else
            {
                miaozhun.interactable = true;
            }
        }
        else if (UserData.GetInstance().GetCoin() < 500)
        {
            if (!IsGuide1())
            {
                miaozhun.interactable = true;
            }
            else
            {
                miaozhun.interactable = true;
            }
        }
        else
        {
            miaozhun.interactable = true;
        }
        // warn is visible exactly when BowRangeEnough is false, and EnableItemBlank applies the
        // same rule while items are unlocked.
        if (!GameConfig.GetInstance().BowRangeEnough)
        {
            warn.SetActive(true);
        }
        else
        {
            warn.SetActive(false);
        }

        // Each star follows one task flag of CurData on its own, so star3 can show while star1 is
        // off.
        if (GameConfig.GetInstance().CurData.OneComplete)
        {
            star1.SetActive(true);
        }
        else
        {
            star1.SetActive(false);
        }
        if (GameConfig.GetInstance().CurData.TwoComplete)
        {
            star2.SetActive(true);
        }
        else
        {
            star2.SetActive(false);
        }
        if (GameConfig.GetInstance().CurData.ThreeComplete)
        {
            star3.SetActive(true);
        }
        else
        {
            star3.SetActive(false);
        }
    }

    public void OnClickMiaozhun()
    {
        // During the guide the item is granted for free, and Item2, which OnDetecGuide moved into
        // the guide overlay, is put back under this view.
        if (IsGuide1())
        {
            UserData.GetInstance().AddMiaozhun();
            Item2.transform.SetParent(transform, false);
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_RemoveGuide");
            // Setting guide1 to 1 makes IsGuide1 false from now on, unless GameData.test is set. It is
            // saved before the refresh, so the refresh no longer sees the guide.
            PlayerPrefs.SetInt("guide1", 1);
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GameUIRefresh");
        }
        else
        {
            // The normal price rises by 50 per level, so level 6 costs 300 + 300 = 600. In mode 2
            // the level ids start above 1000, so level 1003 costs 300 + (int)(1000 * 3 * 0.5) =
            // 1800.
            int nPrice = 300 + 50 * (int)GameConfig.config.levelId;
            if (GameShare.CurMode == 2)
            {
                nPrice = 300 + (int)(1000 * (GameConfig.config.levelId - 1000) * 0.5f);
            }
            BuyData data = new BuyData();
            data.BuyType = 2;
            data.id = 2;
            data.price = nPrice;
            // The purchase panel is placed under this view's parent, as a sibling of the HUD, and
            // gets the price through its data field.
            GameObject buySertOb = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/buySurePanel")) as GameObject;
            buySertOb.transform.SetParent(transform.parent, false);
            var com = buySertOb.GetComponent<BuySurePanel>();
            com.data = data;

        }

    }

    public void OnTouchTopBar()
    {
        InfoPanel.SetActive(true);
    }

    public void OnReleaseTopBar()
    {
        InfoPanel.SetActive(false);
    }

    void Update()
    {

    }

    public void OnClickBack()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo", "map");
    }



    //解除道具锁定
    public void EnableItemBlank(object data)
    {
        // data must be a boxed bool, or the cast throws. false hides Item2 and warn on normal
        // levels and disables pause and QuickBtn. true restores them, but shows warn only when the
        // bow range is short and QuickBtn only when GameData.quickUnlock is set.
        bool enable = (bool)data;
        if (!GameConfig.GetInstance().IsSpLevel())
        {
            Item2.SetActive(enable);
            if (!GameConfig.GetInstance().BowRangeEnough)
            {
                warn.SetActive(enable);
            }
            else
            {
                warn.SetActive(false);
            }
        }
        pause.interactable = enable;
        if (GameData.quickUnlock)
        {
            QuickBtn.SetActive(enable);
        }
        else
        {
            QuickBtn.SetActive(false);
        }
    }

    public void EnableBuff(object data)
    {
        bool enable = (bool)data;
        // ColorSwitch appears only on special levels, and WinPanel sends false here when it opens.
        if (GameConfig.GetInstance().IsSpLevel())
        {
            ColorSwitch.SetActive(enable);
        }
        else
        {
            ColorSwitch.SetActive(false);
        }
    }

    public void OnclickQuick()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_Ready");
    }

    //玩家点击暂停操作
    public void OnPauseClick()
    {
        if (!pause.interactable) return;
        ManagerScene.CurScene.GetComponent<SceneGame>().InitPauseView();
    }

    public void UpdateArrowNum(object data)
    {
        // The arrow and hit updates write the same "ArrowNum/HitNum" text, for example "3/5", so
        // either message refreshes both numbers.
        ArrowTxt.text = GameConfig.GetInstance().ArrowNum.ToString() + "/" + GameConfig.GetInstance().HitNum.ToString();
    }

    public void UpdateHitNum(object data)
    {
        ArrowTxt.text = GameConfig.GetInstance().ArrowNum.ToString() + "/" + GameConfig.GetInstance().HitNum.ToString();
    }

    public void UpdateBullNum(object data)
    {
        // Normal levels show progress against task one, for example "12/30". Special levels show
        // only the bull total, which matches the empty target text RefreshUI sets for them.
        if (!GameConfig.GetInstance().IsSpLevel())
        {
            BullTxt.text = GameConfig.GetInstance().TotalBull.ToString() + "/" + GameConfig.config.taskOneScore;
        }
        else
        {
            BullTxt.text = GameConfig.GetInstance().TotalBull.ToString();
        }
    }

    public void ShowTips(object data)
    {
        // data must be a TipInfo. Only its txt is passed on to the spawned tip, which is parented
        // to this view.
        TipInfo info = (TipInfo)data;

        GameObject tipPanelOb = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tip")) as GameObject;
        tipPanelOb.transform.SetParent(transform, false);
        var com = tipPanelOb.GetComponent<CompleteTip>();
        com.txt = info.txt;
    }

    public void TaskCompleteTips(object data)
    {

        // The argument picks the star: 1 and 2 pick the first two tasks, and any other value falls
        // through to task three. The tip is queued through TipsManager in mode 2 rather than
        // spawned here.
        int taskCompleteType = (int)data;
        string tx = string.Empty;
        if (taskCompleteType == 1)
        {
            star1.SetActive(true);
            tx = GameData.GetInstance().GetTaskDesc(1, GameConfig.config.taskOneScore);
        }
        else if (taskCompleteType == 2)
        {
            star2.SetActive(true);
            tx = GameData.GetInstance().GetTaskDesc(GameConfig.config.taskTwoType, GameConfig.config.taskTwoNum);
        }
        else
        {
            star3.SetActive(true);
            tx = GameData.GetInstance().GetTaskDesc(GameConfig.config.taskThreeType, GameConfig.config.taskThreeNum);
        }

        TipInfo info = new TipInfo();
        info.txt = tx;
        info.mode = 2;
        BaseAllSceneSingleton<TipsManager>.GetInstance().PushTip(info);
    }

    public void OnHitResult(object data)
    {
        // The grade label shows for 1.5 s. Sounds depend on GameShare.CurGrade. On special levels,
        // below 10 plays "zhangsheng" and anything else "huanhu". On normal levels, 0 or less
        // plays "miss" and 1 to 10 plays the grade itself, so grade 7 plays "7" and then "jingya".
        // 11 or more plays "perfect" and then "huanhu".
        Grade.SetActive(true);
        StartCoroutine(DelayHide(Grade));
        if (GameConfig.GetInstance().IsSpLevel())
        {
            if (GameShare.CurGrade < 10)
            {
                PlayEff("zhangsheng");
            }
            else
            {
                PlayEff("huanhu");
            }
        }
        else
        {

            if (GameShare.CurGrade <= 0)
            {
                PlayEff("miss");
            }
            else if (GameShare.CurGrade < 11)
            {
                PlayEff(GameShare.CurGrade.ToString());
                StartCoroutine(DelayEff("jingya"));
            }
            else
            {
                PlayEff("perfect");
                StartCoroutine(DelayEff("huanhu"));
            }
        }


    }

    /// <summary>
    /// Immediate sounds go out as a PLAY_EFFECT message carrying a MicData, while the delayed ones
    /// in DelayEff play on this view's own AudioSource.
    /// </summary>
    void PlayEff(string s)
    {
        MicData data = new MicData(s, false);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
    }

    IEnumerator DelayEff(string s)
    {
        // The wait runs on real time, so the follow-up sound still plays 0.4 s later even when
        // Time.timeScale is 0. It is skipped when SoundManager has effects switched off.
        yield return new WaitForSecondsRealtime(0.4f);
        if(SoundManager.GetInstance().isEffectOpen())
        {
             source.PlayOneShot(SoundManager.GetInstance().GetAudioClip(s));
        }
        
    }

    public void ShowStartLabel()
    {
        start.SetActive(true);
        StartCoroutine(DelayHide(start));
    }

    public void ShowFinishLabel()
    {
        finish.SetActive(true);
        StartCoroutine(DelayHide(finish));
    }

    /// <summary>
    /// The wait runs on scaled time, so labels stay up while timeScale is 0. Each call hides on its
    /// own timer: if a label is triggered again 1 s after the first time, the first coroutine hides
    /// it 0.5 s into the second showing.
    /// </summary>
    IEnumerator DelayHide(GameObject go)
    {
        yield return new WaitForSeconds(1.5f);
        go.SetActive(false);
    }

    public void OnSpecialResult(object data)
    {
    }

    public void OnArrowRecyle(object data)
    {
        arrowRecyle.SetActive(true);
        StartCoroutine(DelayHide(arrowRecyle));
    }

    public void OnWindChange(object data)
    {
        // A level with WindMax of 0 or less has no wind, so the panel is hidden. Otherwise its
        // Animator is replayed and Wind.FreshWind is called.
        if (GameConfig.config.WindMax <= 0)
        {
            WindBg.SetActive(false);
        }
        else
        {
            WindBg.SetActive(true);
            WindBg.GetComponent<Animator>().Play(0);
            WindBg.GetComponent<Wind>().FreshWind();
        }
    }

    public void OnDecreaseArrowNum(object data)
    {
        // Position and colour are reset first, so a new trigger restarts the effect even if an
        // earlier fade left the image transparent. It rises 76 units in 0.3 s, fades out over 0.5
        // s and is then hidden.
        Decrease.anchoredPosition = new Vector2(-914, -230);
        Decrease.gameObject.SetActive(true);
        Decrease.GetComponent<Image>().color = Color.white;
        Sequence seq = DOTween.Sequence();
        seq.Append(Decrease.DOAnchorPos(new Vector2(-914, -154), 0.3f));
        seq.AppendCallback(() =>
        {
            Decrease.GetComponent<Image>().DOColor(new Color(1, 1, 1, 0), 0.5f);
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            Decrease.gameObject.SetActive(false);
        });
        seq.SetAutoKill();
        seq.Play();
    }

    public void OnVideoSuccess(object data)
    {
        // Only the "revive" placement is handled here, while WinPanel handles "windouble". The
        // earn panel goes under this view's parent and is moved last so it draws on top.
        if (SDKManager.videoPos == "revive")
        {
            GameObject earnPanelOb = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/earnPanel")) as GameObject;
            earnPanelOb.transform.SetParent(transform.parent, false);
            earnPanelOb.transform.SetAsLastSibling();
        }
    }

    public void OnDetecGuide(object data)
    {
        if (IsGuide1())
        {
            // The guide overlay is created above the HUD in mode 1, and OnClickMiaozhun later
            // moves Item2 back out of it.
            GameObject guideOb = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/guide")) as GameObject;
            guideOb.transform.SetParent(transform.parent, false);
            guideOb.transform.SetAsLastSibling();
            guideOb.GetComponent<GuidePanel>().mode = 1;
            //更佳瞄具在遮罩之上
            Item2.transform.SetParent(guideOb.transform, false);
            Item2.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// True only on level 6, and there only while the "guide1" pref is 0 (also the default when it
    /// was never saved) or while GameData.test is set.
    /// </summary>
    public bool IsGuide1()
    {
        if (GameConfig.config.levelId == 6)
        {
            if (PlayerPrefs.GetInt("guide1", 0) == 0)
            {
                return true;
            }
            else if (GameData.test)
            {
                return true;
            }
            return false;
        }
        return false;
    }
}
