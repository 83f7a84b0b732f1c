// The menu side: the player on a fresh data folder, driven by its commands, checked on what it
// prints and saves; a few runs in-process where the state is not printed. Then the rules the menus rest on.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test either drives the player as a separate process through a text script and reads its
/// printed output and saved files, or starts the engine inside the test process and calls Host and
/// the game's singletons directly. Support.cs turns off test parallelization because the in-process
/// tests share static engine state.
/// </summary>
public class MenuTests
{
    // Booted to the start view, the daily panel (open when not signed) closed.
    const string Menu = "wait 1\nclick Canvas/dailyPanel(Clone)/Close\n";
    /// <summary>
    /// The bow page of the equipment layer; tests dump it after each buy, equip or unlock to read
    /// its name, price, remaining time and buttons.
    /// </summary>
    const string Bow = "Canvas/shopPanel(Clone)/bg/EquipLayer/BowPanel";
    /// <summary>
    /// Ends with a slash so that a level node name such as "L2" or "L3/LockLevel" can be appended
    /// directly.
    /// </summary>
    const string Levels = "Canvas/ViewBigMap/rect/LevelRoot/";

    /// <summary>
    /// The appended quit ends the script, so PlayerRun.Run's wait for a zero exit code can pass.
    /// Each call is a new process on the same folder, so state carries from one run to the next
    /// only through the saved files.
    /// </summary>
    static string Run(TempDir d, string script) => PlayerRun.Run(d.Path, script + "\nquit\n");

    /// <summary>
    /// Reads the saved preferences. Tests use its "strings" and "ints" sections.
    /// </summary>
    static JsonNode Prefs(TempDir d) => JsonNode.Parse(File.ReadAllText(d.File("PlayerPrefs.json")));
    /// <summary>
    /// The user record is saved as a JSON string inside the strings section, so it is parsed a
    /// second time.
    /// </summary>
    static JsonNode User(TempDir d) => JsonNode.Parse((string)Prefs(d)["strings"]["user_data"]);
    /// <summary>
    /// The coin checks take a fresh save to hold 500 coins; for example, signing day one for 50
    /// gives 550.
    /// </summary>
    static int Coins(TempDir d) => (int)User(d)["Coin"];
    /// <summary>
    /// Formats a moment that many seconds in the past the way UserData writes its timestamps, so
    /// saving it tells the next run that this much time has passed.
    /// </summary>
    static string Ago(int seconds) => UserData.ConvertDateTimeString(DateTime.Now.AddSeconds(-seconds));

    // Changes a saved string between two runs, as time spent offline would.
    static void SetPref(TempDir d, string key, string value)
    {
        // Rewrites the whole file with one key changed. It is used only between player runs, so
        // the next run loads the changed value.
        var p = Prefs(d);
        p["strings"][key] = value;
        File.WriteAllText(d.File("PlayerPrefs.json"), p.ToJsonString());
    }

    // What the output holds after the last line equal to marker.
    static string Last(string o, string marker) => o.Substring(o.LastIndexOf("\n" + marker + "\n"));

    /// <summary>
    /// Game.Start clears the game's static singletons and points the servers at unused ports. The
    /// init scene then loads, and one second lets the start view come up before the test clicks
    /// anything.
    /// </summary>
    static void InProcess(TempDir d)
    {
        Game.Start(d.Path);
        Host.LoadScene("init");
        Host.Wait(1);
    }

    /// <summary>
    /// Boots against a stub update server and checks that the new config data version is stored and
    /// that the start view opens.
    /// </summary>
    [Fact]
    public void Boot_UpdatesConfigDataAndOpensStart()
    {
        using var d = new TempDir();
        using var s = new Server("update", "--version", "101", "--db", Path.Combine(Repo.Assets, "StreamingAssets", "Archery_config.db"));
        // Overrides the default update URL that PlayerRun.Run points at an unused port, so this
        // run reaches the stub.
        string o = PlayerRun.Run(d.Path, "wait 1\ndump Canvas/ViewStart\nquit\n", ("ARCHERY_UPDATE_URL", s.Url("/request.php")));
        Assert.Contains("[audio] play BGmenu on BGMPlayer loop", o);
        Assert.Contains("ViewStart\n  Start\n  SuperBtn (interactable=false)\n  Cover\n", o);
        // The version the stub served is recorded in the data folder's manifest.
        Assert.Matches("\"dataversion\": *101", File.ReadAllText(d.File("manifest.json")));
        Assert.True(new FileInfo(d.File("Archery_config.sqlite")).Length > 0);
    }

    [Fact]
    public void ViewChange_GoesThroughLoadingAndSwapsPreloadedResources()
    {
        using var d = new TempDir();
        InProcess(d);
        // The start view preloads the daily panel and holds one reference to it.
        Assert.Equal(1, ResourcesManager.GetObject("prefab/ui/dailyPanel").reference);
        Assert.True(Host.Click("Canvas/ViewStart/Start"));
        // Two frames after the click, the loading scene is showing and the map is not up yet.
        Host.Step(2);
        Assert.NotNull(Host.Find("SceneLoading"));
        Host.Wait(1);
        Assert.NotNull(Host.Find("Canvas/ViewBigMap"));
        // Leaving the start view releases its only reference, so the daily panel is dropped from
        // the cache entirely.
        Assert.Null(ResourcesManager.GetObject("prefab/ui/dailyPanel"));
        Assert.Equal(1, ResourcesManager.GetObject("prefab/ui/stageinfoPanel").reference);
        // Both views preload the settings panel: the map's reference stays after the start view's is released.
        Assert.Equal(1, ResourcesManager.GetObject("prefab/ui/settingPanel").reference);
        // The map left, its coin-shortage listener goes with it.
        Host.Click("Canvas/ViewBigMap/Back");
        Host.Wait(1);
        // With the map gone, firing its message by hand must open nothing.
        MSGCenter.GetInstance().RunListener("Msg_PopCoinNotEnough");
        Assert.Null(Host.Find("buyCoinPanel(Clone)"));
    }

    [Fact]
    public void StartMenu_SuperUnlocksByVideoAndLuckyCountdownRunsOffline()
    {
        using var d = new TempDir();
        // The first click on SuperBtn is refused. Cover unlocks it, and the lucky wheel is then
        // spun once to start its countdown.
        string o = Run(d, Menu + "click SuperBtn\nclick Cover\nframes 1\ndump Canvas/ViewStart\nclick Lucky\nwait 1\nclick Spin\n"
            + "wait 8\nclick Get\nwait 3\ndump Canvas/ViewStart/Lucky\nclick BtnBack\nwait 1\nclick SuperBtn\nwait 1\ndump Canvas/ViewSuperMap/rect/LevelRoot");
        Assert.Contains("[host] click SuperBtn: not interactable", o);
        Assert.Contains("ViewStart\n  Start\n  SuperBtn\n  CoinShop\n", o);
        // The countdown starts at 20:00:00, and the few seconds after Get leave it at 19:59:5x.
        Assert.Matches("LuckyTime \"19:59:5\\d\"", o);
        // A fresh save on the super map: level 1 is current and level 2 is locked.
        Assert.Contains("LevelRoot\n  L1\n    Current\n    LevelTxt \"1\"\n    Shadow\n  L2\n    LockLevel\n", o);
        SetPref(d, "offline_time", Ago(3600));
        // An hour marked offline is taken off the countdown, so 19:59:5x becomes 18:59:xx.
        Assert.Matches("LuckyTime \"18:59:\\d\\d\"", Run(d, "wait 1\ndump Canvas/ViewStart/Lucky"));
    }

    [Fact]
    public void Daily_OpensByItselfAndSignsOnce()
    {
        using var d = new TempDir();
        // D1 is dumped before and after signing, and a second BtnSign click follows the first.
        string o = Run(d, "wait 1\ndump Canvas/dailyPanel(Clone)/Days/D1\nclick BtnSign\nframes 1\ndump Canvas/dailyPanel(Clone)/Days/D1\ndump Canvas/tipsPanel(Clone)\nclick BtnSign");
        // Signing adds a Signed child under the day-one cell.
        Assert.Contains("D1 \"50\"\nD1 \"50\"\n  Signed\n", o);
        Assert.Contains("TipTxt \"You got 50 coins!\"", o);
        Assert.Contains("[host] click BtnSign: not interactable", o);
        // Already signed today, the next run does not open the daily panel by itself.
        Assert.DoesNotContain("dailyPanel", Run(d, "wait 1\ndump Canvas"));
        Assert.Equal(550, Coins(d));
    }

    [Fact]
    public void Lucky_SpinsToARewardThenCoolsDownWithThreeVideoSpins()
    {
        using var d = new TempDir();
        // The wheel is given eight seconds to stop before its reward is collected.
        const string spin = "wait 8\nclick Get\nframes 1\n";
        // One free spin, then three paid for by video.
        string o = Run(d, Menu + "click Lucky\nwait 1\nclick Spin\n" + spin + "dump Canvas\nclick Video\n" + spin + "click Video\n" + spin
            + "click Video\n" + spin + "dump Canvas/luckyPanel(Clone)/bg/Spin\ndump Canvas/luckyPanel(Clone)/bg/Video");
        Assert.Contains("[audio] oneshot spin on SoundManager volume 1\n[audio] oneshot roll on SoundManager volume 1\n"
            + "[audio] oneshot rollover on SoundManager volume 1\n[audio] oneshot zhuanpan", o);
        // One rollover sound for each of the four spins.
        Assert.Equal(4, Regex.Matches(o, "oneshot rollover").Count);
        // A reward is either coins, shown as a tip, or an item, shown in the equipment panel.
        Assert.Matches("TipTxt \"You got \\d+ coins!\"|equipPanel\\(Clone\\)\n    name \"", o);
        // The cooldown starts at 20 hours as soon as the first spin is collected.
        Assert.Matches("LuckyTime \"(20:00:00|19:59:59)\"", o);
        Assert.Contains("\nSpin (interactable=false)\n", o);
        // Only one dumped line is a bare, interactable Video button; by the last dump the video
        // spins are used up.
        Assert.Single(Regex.Matches(o, "^ *Video$", RegexOptions.Multiline));
        // The saved count of video spins left reaches zero after three.
        Assert.Equal(0, (int)Prefs(d)["ints"]["lucky_rest"]);
    }

    [Fact]
    public void ShopCoins_PackGoesToBillingUnpaid_VideoGivesCoins()
    {
        using var d = new TempDir();
        // Cell2 is a paid pack. In the test run the billing call fails, and the video button still
        // credits coins.
        string o = Run(d, Menu + "click CoinShop\nwait 1\ndump Canvas/shopPanel(Clone)/bg/CoinLayer/Cell2\nclick Cell2\nframes 1\nclick BtnVideo\nframes 1\ndump Canvas");
        Assert.Contains("Cell2\n  Price \"$1.99\"\n  OriginNum \"2,000\"\n  RealNum \"2,500\"\n", o);
        Assert.Contains("[android] pay(com.archer.championshoot.coin2)", o);
        Assert.Contains("TipTxt \"Sorry,Purchase failed!\"", o);
        Assert.Contains("TipTxt \"You got 100 coins!\"", o);
        // The failed purchase adds nothing: 500 + 100 from the video.
        Assert.Equal(600, Coins(d));
    }

    [Fact]
    public void ShopEquipment_PagesBuysEquipsAndVideoUnlocksForAnHour()
    {
        using var d = new TempDir();
        // Buys the Hunter Bow for all 500 coins, then tries to buy the next bow with none left. It
        // returns to the equipment tab, unlocks the Recurve Bow by video, and finally equips the
        // Hunter Bow again.
        string o = Run(d, Menu + "click EquipShop\nwait 1\nclick Right\nclick Buy\nframes 1\ndump " + Bow + "\nclick Right\nclick Buy\nframes 1\n"
            + "dump Canvas/shopPanel(Clone)/bg\ntoggle EquiTab\nframes 1\nclick Video\nwait 3\ndump " + Bow + "\nclick Left\nclick Equip\nframes 1\ndump " + Bow);
        // A bought bow is kept forever and is equipped at once.
        Assert.Contains("BowPanel\n  Name \"Hunter Bow\"\n  Price \"500\"\n  RemainTime \"Forever\"\n  Desc \"Range:  40 m\"\n  Left\n  Right\n  Using\n", o);
        Assert.Contains("[audio] oneshot equip", o);
        // Buying without enough coins switches the shop to its coin tab.
        Assert.Contains("  CoinTab (on)\n  EquiTab (off)\n  Back\n  CoinLayer\n", o);
        // The video unlock lasts an hour, so the bow shows 00:59:5x a few seconds later.
        Assert.Matches("Name \"Recurve Bow\"\n.*\n  RemainTime \"00:59:5\\d\"\n.*\n  Left\n  Right\n  Using\n", o);
        // Only the last bow dump is checked: equipping moves Using back to the Hunter Bow.
        Assert.Contains("Name \"Hunter Bow\"\n  Price \"500\"\n  RemainTime \"Forever\"\n  Desc \"Range:  40 m\"\n  Left\n  Right\n  Using\n", Last(o, "BowPanel"));
        Assert.Equal(0, Coins(d));
        // 1000 s offline turns about 3595 s left into about 2595 s, or 00:43:15; the next check
        // also allows 00:42.
        SetPref(d, "offline_time", Ago(1000));
        // The bow tab is left while its models load and taken again: the load goes on and the panel wakes.
        Assert.Matches("RemainTime \"00:4[23]:\\d\\d\"", Run(d, Menu + "click EquipShop\nframes 2\ntoggle ArrowTab\nframes 1\ntoggle BowTab\nwait 1\nclick Right\nclick Right\ndump " + Bow));
    }

    [Fact]
    public void ShopEquipment_TimersGetAnOfflineSpanOnceThoughFocusComesBackAgain()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        // The unlock of 3600 s is made before the scene loads, together with an offline mark 1000
        // s old.
        UserData.GetInstance().UnlockBow(2, 3600);
        PlayerPrefs.SetString("offline_time", Ago(1000));
        Host.LoadScene("init");
        Host.Wait(1);
        // A second focus return must not take the offline span off again: 3600 − 1000 = 2600, and
        // the range leaves a few seconds for the run itself.
        Host.Find("sdkmanager").GetComponent<TimeManager>().OnApplicationFocus(true);
        Assert.InRange(UserData.GetInstance().GetBowData(2).lastTime, 2597, 2600);
    }

    [Fact]
    public void Map_LockedLevelsOfferVideoOrTip_VideoUnlocksNext_StageInfoStarts()
    {
        using var d = new TempDir();
        // Clicks the lock on level 3, then on level 2. It unlocks level 2 by video, opens its
        // stage info and confirms it.
        string o = Run(d, Menu + "click Start\nwait 1\ndump " + Levels + "L1\ndump " + Levels + "L2\nclick " + Levels + "L3/LockLevel\nclick " + Levels
            + "L2/LockLevel\nframes 1\ndump Canvas\nclick Canvas/videoPanel(Clone)/BtnVideo\nframes 1\ndump " + Levels + "L2\nclick " + Levels
            + "L2/Current\nwait 1\ndump Canvas/stageinfoPanel(Clone)\nclick BtnOK\nframes 15\ndump");
        Assert.Contains("L1\n  Current\n  LevelTxt \"1\"\n  Shadow\nL2\n  LockLevel\n  Lock\n", o);
        // Level 3 is two steps past the last pass, so only a tip is shown.
        Assert.Contains("TipTxt \"You must pass last level first!\"", o);
        // The level right after the last pass offers a video.
        Assert.Contains("TipTxt \"You must pass last level first or watch a video!\"", o);
        Assert.Contains("\nL2\n  Current\n  LevelTxt \"2\"\n", o);
        Assert.Contains("level \"LEVEL 2\"\n    task1 \"Score 25 points\"\n    task2 \"Hit 1 bullseyes\"\n    task3 \"Make 1 perfect shots\"", o);
        // Fifteen frames after confirming, the last full dump shows the loading scene.
        Assert.Contains("\nSceneLoading\n", Last(o, "loadingManager"));
    }

    [Fact]
    public void Map_VideoOnTheLastLockUnlocksItAndCloses()
    {
        using var d = new TempDir();
        InProcess(d);
        // Passing 14 makes level 15 the next lock, with no level after it to unlock.
        UserData.GetInstance().UnlockLevel(14);
        Host.Click("Canvas/ViewStart/Start");
        Host.Wait(1);
        Host.Click(Levels + "L15/LockLevel");
        Host.Step();
        Host.Click("Canvas/videoPanel(Clone)/BtnVideo");
        Host.Step();
        Assert.Null(Host.Find("videoPanel(Clone)"));
        // Level 15 is a fifth level and keeps the special look once unlocked.
        Assert.Equal("L15\n  Special\n  LevelTxt \"15\"\n", Host.Dump(Levels + "L15"));
    }

    [Fact]
    public void Map_GiftLeftBeforeItsCoinLandsCreditsItAndStartsOnce()
    {
        using var d = new TempDir();
        InProcess(d);
        Host.Click("Canvas/ViewStart/Start");
        Host.Wait(1);
        // Counts game starts through the message centre to check that only one is sent.
        int starts = 0, coins = UserData.GetInstance().GetCoin();
        MSGCenter.GetInstance().Register("Msg_StartGame", o => starts++);
        var gift = (GameObject)UnityEngine.Object.Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/giftPanel"));
        gift.transform.SetParent(Host.Find("Canvas").transform, false);
        Host.Wait(1);
        // The gain is read from the panel's own label, whatever amount it rolled.
        int gain = int.Parse(gift.GetComponent<GiftPanel>().CoinNum.text);
        Host.Click("Canvas/giftPanel(Clone)/bg/Get");
        Host.Step();
        Host.Click("Canvas/giftPanel(Clone)/bg/Play");
        Host.Step();
        Host.Click("Canvas/giftPanel(Clone)/bg/Close");
        // Bounded to 60 frames, so a panel that never closes fails the assertion instead of
        // hanging the test.
        for (int i = 0; i < 60 && Host.Find("giftPanel(Clone)") != null; i++)
            Host.Step();
        int atExit = UserData.GetInstance().GetCoin();
        Host.Wait(1);
        // The coin is already credited when the panel closes, is not credited again a second
        // later, and only one start is sent.
        Assert.Equal((coins + gain, coins + gain, 1), (atExit, UserData.GetInstance().GetCoin(), starts));
    }

    [Fact]
    public void ShownModelsTurnAndTheCurrentStageIconBobs()
    {
        using var d = new TempDir();
        InProcess(d);
        Host.Click("Canvas/ViewStart/Start");
        // The extra tenth of a second lets the map's entry settle before sampling.
        Host.Wait(2.1f);
        Transform icon = Host.Find(Levels + "L1/Current").transform, shadow = Host.Find(Levels + "L1/Shadow").transform;
        // Over one 1.4 s swing the icon moves 50 and its shadow scales between 0.96 and 1.06.
        float lo = 1e9f, hi = -1e9f, small = 9, big = 0;
        // Forty-two steps cover one 1.4 s swing, which makes each step 1/30 s.
        for (int i = 0; i < 42; i++)
        {
            Host.Step();
            lo = Math.Min(lo, icon.localPosition.y);
            hi = Math.Max(hi, icon.localPosition.y);
            small = Math.Min(small, shadow.localScale.x);
            big = Math.Max(big, shadow.localScale.x);
        }
        // Compared to whole units: the icon moves exactly 50 from its lowest point to its highest.
        Assert.Equal(50f, hi - lo, 0);
        // 1.06 − 0.96 = 0.1, compared to two decimals.
        Assert.Equal(0.1f, big - small, 2);
        Host.Click("Canvas/ViewBigMap/Back");
        Host.Wait(1);
        Host.Click("Canvas/ViewStart/EquipShop");
        Host.Wait(1);
        const string equip = "Canvas/shopPanel(Clone)/bg/EquipLayer/";
        Transform bows = Host.Find(equip + "BowPanel/rotate").transform;
        float y = bows.localEulerAngles.y;
        Host.Step();
        // Adding 360 before the modulo keeps the turn positive when the angle wraps past 360; the
        // bows turn 3 degrees a step.
        Assert.Equal(3f, (bows.localEulerAngles.y - y + 360) % 360, 2);
        Host.Toggle(equip + "HeroTab");
        Transform heroes = Host.Find(equip + "HeroPanel/root").transform;
        y = heroes.localEulerAngles.y;
        Host.Wait(2);
        // The heroes turn 10 degrees over two seconds.
        Assert.Equal(10f, (heroes.localEulerAngles.y - y + 360) % 360, 0);
    }

    [Fact]
    public void Missions_TakeOneSeeItRunAndCompleteItForTheReward()
    {
        using var d = new TempDir();
        // Takes a mission, dumps its running state, then opens it again while it runs and taps the
        // middle button.
        string o = Run(d, Menu + "click Mission\nwait 1\ndump Canvas/missionPanel(Clone)\nclick BtnMid\nwait 1\ndump Canvas/ViewStart/Mission\n"
            + "click Mission\nwait 1\nclick BtnMid\nwait 1\ndump Canvas");
        // The reward is read from the panel, so the final coin check does not depend on which
        // mission was drawn.
        int reward = int.Parse(Regex.Match(o, "MissionReward \"(\\d+)\"").Groups[1].Value);
        Assert.Matches("Mission\n  Doing\n    time \"\\d\\d:\\d\\d:\\d\\d\"\n", o);
        // Tapped while running it opens to get the reward, which does not complete it yet.
        Assert.DoesNotContain("missionPanel", Last(o, "Canvas"));
        // The taken mission is still saved while it runs.
        Assert.NotEqual(0, (int)Prefs(d)["ints"]["user_mission"]);
        // Moves the mission start back 4000 s so that it has finished by the next run.
        SetPref(d, "user_missiontime", Ago(4000));
        o = Run(d, Menu + "dump Canvas/ViewStart/Mission\nclick Mission\nwait 1\ndump Canvas/missionPanel(Clone)/bg/BtnMid\nclick BtnMid\nwait 1\ndump Canvas");
        Assert.Contains("Mission\n  CangetReward\n", o);
        Assert.Contains("BtnMid\n  ButtonTxt \"Get\"\n", o);
        // Completed: the button offers a new mission and the panel comes back with one.
        Assert.Contains("    Mission\n      CangetMission\n", Last(o, "Canvas"));
        // The button shows a countdown in hh:mm:00 form.
        Assert.Matches("ButtonTxt \"\\d\\d:\\d\\d:00\"", Last(o, "Canvas"));
        Assert.Equal(500 + reward, Coins(d));
        // Completing the mission clears the saved one.
        Assert.Equal(0, (int)Prefs(d)["ints"]["user_mission"]);
    }

    [Fact]
    public void BackKey_ClosesTheTopPanelThenLeavesToTheQuitPrompt()
    {
        using var d = new TempDir();
        // Each escape is given a second either side to open or close panels.
        const string back = "wait 1\nkey escape\nwait 1\n";
        // The first escape closes the daily panel. Each panel opened after it is closed the same
        // way, and then two more escapes leave the start view and open the quit prompt.
        string o = Run(d, back + "click Setting\n" + back + "click Lucky\n" + back + "click CoinShop\n" + back + "click Mission\n" + back
            + "dump Canvas\n" + back + "dump Canvas\n" + back);
        Assert.Contains("\nCanvas\n  cj\n  ViewStart\n", o);
        // No panel clone is left in either Canvas dump.
        Assert.DoesNotContain("(Clone)", o);
        Assert.Contains("\nCanvas\n  Play\n", o);
        Assert.Contains("[android] currentActivity()\n[android] openQuitAlert()\n", o);
        // Leaving saves the offline mark that later runs measure from.
        Assert.NotEmpty((string)Prefs(d)["strings"]["offline_time"]);
    }

    [Fact]
    public void Sound_MusicAndEffectsFollowTheSettings()
    {
        using var d = new TempDir();
        // Music and sound are switched off before the spin and before entering the map.
        string o = Run(d, Menu + "click Setting\nwait 1\nclick Music\nclick Sound\nframes 1\ndump Canvas/settingPanel(Clone)/bg\nclick Lucky\nwait 1\nclick Spin\nwait 8\nclick Start\nwait 1");
        Assert.Contains("[audio] stop BGmenu on BGMPlayer", o);
        Assert.Contains("bg\n  Music\n    offGo\n  Sound\n    offGo\n", o);
        Assert.DoesNotContain("oneshot", o);
        // The menu music is played once, at boot, and the map does not start it again.
        Assert.Single(Regex.Matches(o, "play BGmenu"));
        o = Run(d, Menu + "click Setting\nwait 1\nclick Music\nclick Sound\nclick Lucky\nwait 1\nclick Spin");
        // The run's first output is the menu music starting.
        Assert.StartsWith("[audio] play BGmenu on BGMPlayer loop", o);
        Assert.Contains("[audio] oneshot spin", o);
    }

    [Fact]
    public void Rules_LuckyWheelDrawsByWeight_DuplicateEquipmentPaysAQuarterOfItsPrice()
    {
        using var d = new TempDir();
        InProcess(d);
        Host.Click("Canvas/ViewStart/Lucky");
        Host.Step();
        var panel = Host.Find("luckyPanel(Clone)").GetComponent<LuckPanel>();
        // RandomRes is private, so it is called through reflection on the live panel.
        var draw = typeof(LuckPanel).GetMethod("RandomRes", BindingFlags.NonPublic | BindingFlags.Instance);
        // Indexed by slot id 1 to 12 directly; index 0 stays unused.
        var hits = new int[13];
        for (int i = 0; i < 10900; i++)
            hits[(int)draw.Invoke(panel, null)]++;
        var lucky = GameData.GetInstance().LuckyData;
        for (int k = 1; k <= 12; k++)
            Assert.InRange(hits[k], lucky[k].rewardWeight * 80 - 30, lucky[k].rewardWeight * 120 + 30);
        panel.OnClickBack();
        Host.Wait(1);
        // Only slot 2 (a bow) can win; the player owns that bow already.
        foreach (var c in lucky.Values)
            c.rewardWeight = c.id == 2 ? 1 : 0;
        // -1 marks the bow as owned for good before the wheel can only land on it.
        UserData.GetInstance().UnlockBow(lucky[2].rewardId, -1);
        Host.Click("Canvas/ViewStart/Lucky");
        Host.Step();
        Host.Click("Spin");
        Host.Wait(8);
        Host.Click("Get");
        // A duplicate pays a quarter of the item's price in place of the item.
        Assert.Equal(500 + GameData.GetInstance().bowData[lucky[2].rewardId].Price / 4, UserData.GetInstance().GetCoin());
        // The owned bow stays permanent.
        Assert.Equal(-1, UserData.GetInstance().GetBowData(lucky[2].rewardId).lastTime);
    }

    [Fact]
    public void Rules_SignInContinuesNextDayAndAFullWeekStartsOver()
    {
        using var d = new TempDir();
        // Signs day one, as in the daily test.
        Run(d, "wait 1\nclick BtnSign");
        // One day later the next sign continues the streak.
        SetPref(d, "user_signtime", Ago(86400));
        string o = Run(d, "wait 1\nclick BtnSign\nframes 1\ndump Canvas/dailyPanel(Clone)/Days\ndump Canvas/tipsPanel(Clone)");
        Assert.Contains("TipTxt \"You got 100 coins!\"", o);
        Assert.Contains("D1 \"50\"\n    Signed\n  D2 \"100\"\n    Signed\n  D3 \"150\"\n", o);
        // 500 + 50 + 100.
        Assert.Equal(650, Coins(d));
        var u = User(d);
        // Marks all seven days signed.
        u["SignData"] = new JsonArray(1, 2, 3, 4, 5, 6, 7);
        SetPref(d, "user_data", u.ToJsonString());
        SetPref(d, "user_signtime", Ago(86400));
        o = Run(d, "wait 1\ndump Canvas/dailyPanel(Clone)/Days/D7\nclick BtnSign\nframes 1\ndump Canvas/tipsPanel(Clone)");
        Assert.Contains("D7 \"800\"\n", o);
        // After a full week nothing is signed and the reward is day one's 50 again.
        Assert.DoesNotContain("Signed", o);
        Assert.Contains("TipTxt \"You got 50 coins!\"", o);
    }

    [Fact]
    public void Rules_TimedEquipmentExpiresOfflineAndTheStarterIsEquippedAgain()
    {
        using var d = new TempDir();
        // Unlocking the Hunter Bow by video equips it for its hour.
        Run(d, Menu + "click EquipShop\nwait 1\nclick Right\nclick Video\nframes 1");
        Assert.Equal(2, (int)User(d)["EquipBow"]);
        // 3700 s is past the hour, so the unlock has run out by the next run.
        SetPref(d, "offline_time", Ago(3700));
        string o = Run(d, Menu + "click EquipShop\nwait 1\ndump " + Bow + "\nclick Right\ndump " + Bow);
        Assert.Contains("Name \"Wooden Bow\"\n  Price \"0\"\n  RemainTime \"Forever\"\n  Desc \"Range:  30 m\"\n  Left\n  Right\n  Using\n", o);
        // The expired bow offers Buy and Video again and shows no time.
        Assert.Contains("Name \"Hunter Bow\"\n  Price \"500\"\n  RemainTime \"\"\n  Desc \"Range:  40 m\"\n  Buy\n  Video\n", o);
        Assert.Equal(1, (int)User(d)["EquipBow"]);
    }

    [Fact]
    public void Rules_PassedLevelsShowStarsUnlockTheNextAndTheMapScrollsToIt()
    {
        using var d = new TempDir();
        InProcess(d);
        for (int i = 1; i <= 4; i++)
            UserData.GetInstance().SaveLevelResult(new LevelData(i, i, i == 4 ? 1 : 3, 100, false));
        Host.Click("Canvas/ViewStart/Start");
        Host.Wait(1);
        Assert.Equal("L3\n  Passed\n  star1\n  star2\n  star3\n  LevelTxt \"3\"\n", Host.Dump(Levels + "L3"));
        Assert.Equal("L4\n  Passed\n  star1\n  LevelTxt \"4\"\n", Host.Dump(Levels + "L4"));
        // Every fifth level has the special look, current or not.
        Assert.Equal("L5\n  Special\n  LevelTxt \"5\"\n", Host.Dump(Levels + "L5"));
        Assert.Equal("L6\n  LockLevel\n  Lock\n", Host.Dump(Levels + "L6"));
        Assert.Equal((5700 - 500) / 19200f, Host.Find("Canvas/ViewBigMap/rect").GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
    }

    [Fact]
    public void Rules_ShopToggleGroupsSwitchLayersTabsAndCamera()
    {
        using var d = new TempDir();
        InProcess(d);
        Host.Click("Canvas/ViewStart/EquipShop");
        Host.Wait(1);
        const string shop = "Canvas/shopPanel(Clone)/";
        // activeInHierarchy also checks parents, so a hidden layer counts as hiding its panels.
        bool On(string p) => Host.Find(shop + p).activeInHierarchy;
        Assert.True(On("bg/EquipLayer/BowPanel") && !On("bg/CoinLayer"));
        Host.Toggle(shop + "bg/EquipLayer/HeroTab");
        Host.Wait(1);
        Assert.True(On("bg/EquipLayer/HeroPanel") && !On("bg/EquipLayer/BowPanel"));
        Assert.False(Host.Find(shop + "bg/EquipLayer/BowTab").GetComponent<Toggle>().isOn);
        // The hero tab moves the shop camera to this fixed position.
        Assert.Equal(new Vector3(0, 0.8f, -2), Host.Find(shop + "shopCam").transform.position);
        Host.Toggle(shop + "bg/CoinTab");
        Host.Step();
        Assert.True(On("bg/CoinLayer") && !On("bg/EquipLayer"));
        // Tapping the tab that is on keeps it on; the equipment layer comes back on its last tab.
        Host.Toggle(shop + "bg/CoinTab");
        // The tab group keeps one tab on, so tapping the active tab does not turn it off.
        Assert.True(Host.Find(shop + "bg/CoinTab").GetComponent<Toggle>().isOn);
        Host.Toggle(shop + "bg/EquiTab");
        Host.Step();
        // The equipment layer returns with the hero tab it last showed.
        Assert.True(On("bg/EquipLayer/HeroPanel") && !On("bg/CoinLayer"));
    }
}
