/*
 * Shows the end-of-level win screen with stars, earned coins and either task results or a
 * native-ad layout, chosen by the Native field. Start reports the star count to the SDK, fills the
 * layout and pushes the panel on LayerOderManager. It also shows the full-screen ad, handles the
 * banner and native ad for the native layout, and sends Msg_EnableBuff false. Retry, next and menu
 * move the game on through MSGCenter messages. The video button asks the SDK for a video tagged
 * "windouble", and OnVideoSuccess pays the bonus. OnDestroy removes the listener, resets the music
 * volume, stops effects and takes the panel off LayerOderManager.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinPanel : MonoBehaviour, LayerOderInterface
{

    public Text level;
    public Text task1;
    public Text task2;
    public Text task3;
    public GameObject gou1;
    public GameObject gou2;
    public GameObject gou3;
    public GameObject cha1;
    public GameObject cha2;
    public GameObject cha3;

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public Text Coin;
    public RectTransform bg;
    public GameObject Next;
    public Button Video;

    public bool Native;

    // Use this for initialization
    void Start()
    {
        SDKManager.LevelStar(GameConfig.config.levelId, GameConfig.GetInstance().CurData.Star);
        if (!Native)
        {
            Init();
            // Only the animated layout starts 1700 units above and drops in. The native layout
            // stays in place, which is why OutToAct skips the slide for it.
            bg.anchoredPosition += new Vector2(0, 1700);
            StartCoroutine(IntoAct());
        }
        else
        {
            InitNative();
        }
        LayerOderManager.GetInstance().Push(this);
        SDKManager.ShowFullScreenAdWin();
        if (Native)
        {
            if (SDKManager.GetNativeWithBanner())
            {
                SDKManager.ShowBanner();
            }
            else
            {
                SDKManager.HideBanner();
            }
            SDKManager.ShowWinNative();
        }

        // The false value makes ViewGame.EnableBuff hide its ColorSwitch while this panel is
        // shown.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_EnableBuff", false);

    }

    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
    }
    private void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
        SoundManager.GetInstance().SetBGMVolume(1);
        SoundManager.GetInstance().StopEffect();
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {
        OnClickMenu();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void InitNative()
    {
        Coin.text = GameConfig.GetInstance().Coin.ToString();

        // Stars fill up to CurData.Star, so a value of 2 shows star1 and star2 and hides star3.
        if (GameConfig.GetInstance().CurData.Star >= 1)
        {
            star1.SetActive(true);
        }
        else
        {
            star1.SetActive(false);
        }
        if (GameConfig.GetInstance().CurData.Star >= 2)
        {
            star2.SetActive(true);
        }
        else
        {
            star2.SetActive(false);
        }
        if (GameConfig.GetInstance().CurData.Star >= 3)
        {
            star3.SetActive(true);
        }
        else
        {
            star3.SetActive(false);
        }
        // The video button's state is set here only for the native layout and only once on open;
        // Init leaves it as it was placed.
        if (SDKManager.IsVedioAble())
        {
            Video.interactable = true;
        }
        else
        {
            Video.interactable = false;
        }
    }

    void Init()
    {
        Coin.text = GameConfig.GetInstance().Coin.ToString();
        // Each task shows either its gou or its cha object, following the matching CurData flag,
        // never both.
        if (GameConfig.GetInstance().CurData.OneComplete)
        {
            gou1.SetActive(true);
            cha1.SetActive(false);
        }
        else
        {
            gou1.SetActive(false);
            cha1.SetActive(true);
        }
        if (GameConfig.GetInstance().CurData.TwoComplete)
        {
            gou2.SetActive(true);
            cha2.SetActive(false);
        }
        else
        {
            gou2.SetActive(false);
            cha2.SetActive(true);
        }
        if (GameConfig.GetInstance().CurData.ThreeComplete)
        {
            gou3.SetActive(true);
            cha3.SetActive(false);
        }
        else
        {
            gou3.SetActive(false);
            cha3.SetActive(true);
        }

        if (GameConfig.GetInstance().CurData.Star >= 1)
        {
            star1.SetActive(true);
        }
        else
        {
            star1.SetActive(false);
        }
        if (GameConfig.GetInstance().CurData.Star >= 2)
        {
            star2.SetActive(true);
        }
        else
        {
            star2.SetActive(false);
        }
        if (GameConfig.GetInstance().CurData.Star >= 3)
        {
            star3.SetActive(true);
        }
        else
        {
            star3.SetActive(false);
        }

        // Next is hidden when the following level would pass the unlocked maximum. Super level ids
        // start above 1000, so levelId 1005 with SuperLevelMax 5 gives 1005 - 1000 + 1 = 6 > 5 and
        // hides it. OnClickNext checks the same bounds.
        if (GameShare.CurMode == 1)
        {
            if (GameConfig.config.levelId + 1 > GameShare.LevelMax)
            {
                Next.SetActive(false);
            }
            else
            {
                Next.SetActive(true);
            }
        }
        else
        {
            if (GameConfig.config.levelId - 1000 + 1 > GameShare.SuperLevelMax)
            {
                Next.SetActive(false);
            }
            else
            {
                Next.SetActive(true);
            }
        }


        task1.text = GameData.GetInstance().GetTaskDesc(1, GameConfig.config.taskOneScore);
        task2.text = GameData.GetInstance().GetTaskDesc(GameConfig.config.taskTwoType, GameConfig.config.taskTwoNum);
        task3.text = GameData.GetInstance().GetTaskDesc(GameConfig.config.taskThreeType, GameConfig.config.taskThreeNum);
    }

    public IEnumerator IntoAct()
    {
        yield return new WaitForSeconds(0.3f);
        bg.DOAnchorPos(new Vector2(0, 100), 0.3f).SetEase(Ease.OutBack);
    }

    public void OutToAct()
    {
        // For the native layout the sequence holds only the callback, so the panel goes without
        // moving. The callback hides the native ad, brings the banner back, raises Msg_StartAnim
        // and destroys the panel.
        Sequence seq = DOTween.Sequence();
        if (!Native)
        {
            seq.Append(bg.DOAnchorPos(new Vector2(0, 1800), 0.3f).SetEase(Ease.InBack));
        }
        seq.AppendCallback(() =>
        {
            SDKManager.HideNative();
            SDKManager.ShowBanner();
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_StartAnim");
            Destroy(gameObject);
        });
        seq.SetAutoKill();
        seq.Play();
    }

    public void OnClickRetry()
    {
        // OutToAct only schedules the destroy, so Msg_Retry is raised while the panel still
        // exists. In the animated layout it comes 0.3 s before Msg_StartAnim.
        OutToAct();
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_Retry");
    }

    //下一关
    public void OnClickNext()
    {
        // Past the last unlocked level the button acts as menu. Otherwise LevelId, the saved level
        // data and the LevelInfo asset all switch to the next level, for example from level 7 to
        // "levels/level_8", and the map opens with popStageInfo set to 1.
        int lId = GameConfig.config.levelId + 1;
        if (GameShare.CurMode == 1)
        {
            if (lId > GameShare.LevelMax)
            {
                OnClickMenu();
                return;
            }
        }
        else
        {
            if (lId > GameShare.SuperLevelMax + 1000)
            {
                OnClickMenu();
                return;
            }
        }
        GameConfig.GetInstance().LevelId = lId;
        //正常模式
        if (GameShare.CurMode == 1)
        {
            GameConfig.GetInstance().data = UserData.GetInstance().GetLevelInfo(GameConfig.GetInstance().LevelId);
            // If no asset of that type exists at the path, the as cast leaves GameConfig.config
            // null.
            GameConfig.config = Resources.Load("levels/level_" + lId) as LevelInfo;
            ViewBigMap.popStageInfo = 1;
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo", "map");
        }
        else
        {
            //极限挑战模式
            GameConfig.GetInstance().data = UserData.GetInstance().GetSuperLevelInfo(GameConfig.GetInstance().LevelId);
            GameConfig.config = Resources.Load("superlevels/level_" + lId) as LevelInfo;
            ViewSuperMap.popStageInfo = 1;
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo", "supermap");
        }

    }

    public void OnClickMenu()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo", "start");
    }

    public void OnClickVideo()
    {
        if (SDKManager.IsVedioAble())
        {
            // videoPos tags the request, so among the Msg_VideoSuccess listeners only WinPanel
            // acts on this video, while ViewGame acts only on "revive".
            SDKManager.videoPos = "windouble";
            SDKManager.PlayVedio();
        }
        else
        {
            GameObject tipPanelOb = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            tipPanelOb.transform.SetParent(transform.parent, false);
            tipPanelOb.GetComponent<TipsPanel>().txt = "Video is not ready yet!";
        }
    }

    public void OnVideoSuccess(object data)
    {
        if (SDKManager.videoPos == "windouble")
        {
            // The level coin is credited once more and the label shows double, so 40 becomes 80.
            // Disabling Video stops this panel from requesting a second bonus.
            UserData.GetInstance().AddCoin(GameConfig.GetInstance().Coin);
            Coin.text = (GameConfig.GetInstance().Coin * 2).ToString();
            Video.interactable = false;
        }
    }
}
