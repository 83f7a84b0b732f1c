/*
 * Runs a battle. Start resets GameConfig, spawns the scene, target, hero body and aiming bones,
 * then opens the HUD and begins the first round. Each round spawns an arrow and readies the hero.
 * Msg_Ready starts another round while arrows remain; otherwise EndLevel picks win, revive or
 * lose. Listeners are registered in Awake, so messages sent from Start already reach this scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The battle scene: builds the level of GameConfig.config and runs its rounds, its end and the retry.
public class SceneGame : SceneBase
{
    ViewGame view;
    HeroContrl hero;
    List<GameObject> arrows = new List<GameObject>();
    /// <summary>
    /// One revive per run; OnRetry clears it.
    /// </summary>
    bool revived;

    void Awake()
    {
        MSGCenter.GetInstance().Register("Msg_Ready", OnReady);
        MSGCenter.GetInstance().Register("Msg_Retry", OnRetry);
        MSGCenter.GetInstance().Register("Msg_StartAnim", OnStartAnim);
    }

    void OnDestroy()
    {
        MSGCenter.GetInstance().Remove("Msg_Ready", OnReady);
        MSGCenter.GetInstance().Remove("Msg_Retry", OnRetry);
        MSGCenter.GetInstance().Remove("Msg_StartAnim", OnStartAnim);
        Time.timeScale = 1;
    }

    void Start()
    {
        ManagerScene.CurScene = transform;
        GameConfig gc = GameConfig.GetInstance();
        // Reset must come first: it refills the quiver and rolls the wind that the first round
        // announces.
        gc.Reset();
        Load(gc.SelectCJ);
        // The target (or the gift shelf) stands TargetDistance ahead of the camera.
        GameObject target = Load(gc.JianBa);
        target.transform.position = new Vector3(0, 0, GameConfig.config.TargetDistance);
        GameShare.CurTarget = target.GetComponent<Target>();
        Load("prefab/hero/hero_" + UserData.GetInstance().GetEquipHero());
        // Shared through GameShare so PausePanel can reach the hero's HeroContrl.
        GameShare.Hand = Load("prefab/hero/bones");
        GameShare.HandBreath = GameShare.Hand.GetComponentInChildren<Breath>();
        hero = GameShare.Hand.GetComponent<HeroContrl>();
        // view must exist before OnStartAnim below, which calls ShowStartLabel on it.
        view = Panel("prefab/ui/gamePanel").GetComponent<ViewGame>();
        MSGCenter.GetInstance().RunListener("PLAY_BGM", new MicData("BGgame", true));
        MSGCenter.GetInstance().RunListener("Msg_DetecGuide");
        OnStartAnim(null);
        // For example, a bow Power of 40 against a TargetDistance of 50 opens the range panel and
        // locks the HUD.
        if (!gc.BowRangeEnough)
        {
            // The panel's close button unlocks the HUD again.
            Panel("prefab/ui/bowRangePanel");
            MSGCenter.GetInstance().RunListener("Msg_EnableBlank", false);
            MSGCenter.GetInstance().RunListener("Msg_EnableBuff", false);
        }
    }

    GameObject Load(string path)
    {
        return Instantiate(LoadingManager.GetInstance().GetObject(path)) as GameObject;
    }

    GameObject Panel(string path)
    {
        GameObject go = Load(path);
        go.transform.SetParent(UIRoot, false);
        return go;
    }

    public void InitPauseView()
    {
        Panel("prefab/ui/pausePanel");
    }

    void OnStartAnim(object data)
    {
        view.ShowStartLabel();
        NewRound();
    }

    // A fresh arrow, the new wind and the HUD unlocked; the hero may aim.
    void NewRound()
    {
        // Every spawned arrow is kept so OnRetry can destroy them all.
        arrows.Add(Load("prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow()));
        MSGCenter.GetInstance().RunListener("Msg_ChangeWind");
        MSGCenter.GetInstance().RunListener("Msg_GameUIRefresh");
        MSGCenter.GetInstance().RunListener("Msg_EnableBlank", true);
        MSGCenter.GetInstance().RunListener("Msg_EnableBuff", true);
        hero.Ready();
    }

    void OnReady(object data)
    {
        // When the last arrow was shot, ArrowNum is 0 and the level ends instead.
        if (GameConfig.GetInstance().ArrowNum > 0)
        {
            NewRound();
        }
        else
        {
            StartCoroutine(EndLevel());
        }
    }

    IEnumerator EndLevel()
    {
        GameConfig gc = GameConfig.GetInstance();
        MSGCenter.GetInstance().RunListener("Msg_EnableBuff", false);
        view.ShowFinishLabel();
        // WaitForSeconds uses scaled time, so this pause stretches while timeScale is below 1.
        yield return new WaitForSeconds(1.5f);
        // Winning needs only task one (the score). Stars and coins come from whatever tasks the
        // run completed.
        if (gc.CurData.OneComplete)
        {
            UserData.GetInstance().SaveLevelResult(gc.CurData);
            UserData.GetInstance().AddCoin(gc.Coin);
            SDKManager.FinishLevel(GameConfig.config.levelId);
            // WinPanel puts the music back to full volume when it goes.
            SoundManager.GetInstance().SetBGMVolume(0.3f);
            MSGCenter.GetInstance().RunListener("PLAY_EFFECT", new MicData("battleWin", false));
            Panel("prefab/ui/winPanel");
        }
        else if (!revived)
        {
            // The first failure offers the revive video. If the arrows from EarnPanel run out too,
            // revived is still true and the lose panel opens.
            revived = true;
            Panel("prefab/ui/revivePanel");
        }
        else
        {
            Panel("prefab/ui/losePanel");
        }
    }

    // The level again from its start, in place; Msg_StartAnim follows to begin the round.
    void OnRetry(object data)
    {
        // Needed when retrying from the pause panel: its Destroy, and the timeScale reset in its
        // OnDestroy, only happen at the end of the frame.
        Time.timeScale = 1;
        revived = false;
        GameConfig.GetInstance().Reset();
        foreach (GameObject a in arrows)
        {
            Destroy(a);
        }
        arrows.Clear();
        Camera.main.GetComponent<FollowTarget>().ResetPos();
        hero.ResetPos();
        MSGCenter.GetInstance().RunListener("Msg_HeroPos");
        if (GameConfig.GetInstance().IsSpLevel())
        {
            // Special levels rebuild their gift boxes for the new run.
            MSGCenter.GetInstance().RunListener("Msg_GiftBoxRefresh");
        }
        MSGCenter.GetInstance().RunListener("Msg_ArrowNum");
        MSGCenter.GetInstance().RunListener("Msg_BullNum");
    }
}
