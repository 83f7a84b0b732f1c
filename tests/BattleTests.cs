// Battle: the player runs through the map into a level, then the level rules in-process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// There are two kinds of test here. Player runs feed a scripted session to PlayerRun.Run and
/// search the text it prints (dumps and logged lines). In-process tests boot with Game.Start and
/// drive game objects and Host directly.
/// </summary>
public class BattleTests
{
    // ---- player runs: into a level through the map, then shots as touches ----

    const string Hud = "dump SceneGame/UIRoot\n";
    /// <summary>
    /// This presses and releases at the same screen point with no drag, then waits 6 so the shot
    /// resolves before the next step.
    /// </summary>
    const string Shot = "touch down 500 500\nwait 1\ntouch up\nwait 6\n";
    // A drag to the right swings the bow far off the target.
    const string Miss = "touch down 500 500\ntouch move 900 500\nwait 1\ntouch up\nwait 6\n";

    // Runs the player on a fresh folder (level unlocked through the game's own save) and enters the level from the map.
    static string Play(int level, string script)
    {
        using var d = new TempDir();
        // Levels above 1 need a save with them unlocked, so the game is booted once on the folder
        // and the unlock is written before the run. Level 1 uses the fresh save.
        if (level > 1)
        {
            Game.Start(d.Path);
            UserData.GetInstance().UnlockLevel(level);
        }
        // The route goes from the start screen to the map, clicks the stage's Current and Special
        // buttons, then OK in the stage info. The caller's script follows, and quit ends the run.
        string stage = "Canvas/ViewBigMap/rect/LevelRoot/L" + level;
        return PlayerRun.Run(d.Path, "frames 40\nclick Canvas/ViewStart/Start\nframes 40\nclick " + stage
            + "/Current\nclick " + stage + "/Special\nframes 30\nclick BtnOK\nframes 60\n" + script + "quit\n");
    }

    static string After(string output, string mark)
    {
        // LastIndexOf picks the latest dump when a mark appears several times, and the failure
        // message carries the whole output.
        int i = output.LastIndexOf(mark);
        Assert.True(i >= 0, "missing " + mark + " in:\n" + output);
        return output.Substring(i);
    }

    static string[] Boxes(string dump)
    {
        // This matches lines that hold only indentation plus a colour and one digit, so "
        // red3" gives red3.
        return Regex.Matches(dump, @"^ +((red|yellow|blue)\d)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    }

    static string Grade(string output)
    {
        // The first oneshot line on SoundManager gives a number, perfect or miss. With no such
        // line the result is empty, so a caller's int.Parse fails.
        return Regex.Match(output, @"oneshot (\d+|perfect|miss) on SoundManager").Groups[1].Value;
    }

    [Fact]
    public void NormalHitScoresAndSticks()
    {
        string o = Play(1, Hud + Shot + "dump target_basic(Clone)\n" + Hud);
        // "5/0" comes from the HUD dump before the shot and "4/1" from the one after it.
        Assert.Contains("ArrowTxt \"5/0\"", o);
        int grade = int.Parse(Grade(o));
        Assert.InRange(grade, 7, 11);
        Assert.Contains("ArrowTxt \"4/1\"", o);
        Assert.Contains("BullTxt \"" + grade + "/20\"", o);
        // In the target dump, the arrow is nested under the hit surface, right after its center.
        Assert.Contains("    Surface_1(Clone)\n      center\n      arrow_1(Clone)\n", After(o, "target_basic(Clone)\n"));
    }

    [Fact]
    public void ShortBowDrops()
    {
        string o = Play(14, Hud + "click RangeClose\nwait 1\n" + Shot + "dump target_basic(Clone)\n" + Hud);
        Assert.Contains("bowRangePanel(Clone)", o);
        Assert.Contains("warn \"Your bow is too weak for this distance\"", o);
        Assert.Equal("miss", Grade(o));
        // Only the target dump is searched, because the split drops the HUD dump that follows from
        // gamePanel on.
        Assert.DoesNotContain("arrow_1", After(o, "target_basic(Clone)\n").Split("gamePanel")[0]);
        Assert.Contains("ArrowTxt \"7/0\"", o);
        Assert.Contains("BullTxt \"0/55\"", o);
    }

    [Fact]
    public void GiftBoxScoresByColour()
    {
        string o = Play(5, "dump jiazi(Clone)\n" + Shot + "dump jiazi(Clone)\n" + Hud);
        Assert.Contains("[audio] oneshot boom", o);
        // The last jiazi(Clone) mark divides the dump taken before the shot from the one taken
        // after.
        int mid = o.LastIndexOf("jiazi(Clone)");
        string[] before = Boxes(o.Substring(0, mid)), after = Boxes(o.Substring(mid));
        Assert.Equal(9, before.Length);
        // Exactly one box vanishes, and its colour decides the score.
        string gone = Assert.Single(before.Except(after));
        // The colour switch shows yellow for the first ColorTime + 0.6 s, when this shot flies.
        Assert.Contains("BullTxt \"" + (gone.StartsWith("yellow") ? 10 : 5) + "\"", o);
        Assert.Contains("ArrowTxt \"5/1\"", o);
    }

    [Fact]
    public void LastArrowWinsStarsAndUnlocksTheNextLevel()
    {
        string shots = string.Concat(Enumerable.Repeat(Shot, 5));
        string o = Play(1, shots + "wait 2\ndump winPanel(Clone)\nclick Next\nframes 90\ndump Canvas/ViewBigMap/rect/LevelRoot/L2\ndump stageinfoPanel(Clone)\n"
            + "click Close\nclick Canvas/ViewBigMap/Back\nwait 1\nclick Canvas/ViewStart/Start\nwait 1\ndump Canvas\n");
        // The win panel's stars count as lines indented four spaces, and the coin reward must be
        // 50 per star, e.g. 2 stars give "Coin \"100\"".
        string win = After(o, "winPanel(Clone)\n");
        int stars = new[] { "star1", "star2", "star3" }.Count(x => win.Contains("    " + x + "\n"));
        Assert.InRange(stars, 1, 3);
        Assert.Contains("gou1", win);
        Assert.Contains("Coin \"" + 50 * stars + "\"", win);
        Assert.Contains("UmengFinishLevel(Level_001)", o);
        // Level 2 is open on the map and its stage info pops up.
        Assert.Contains("L2\n  Current\n", o);
        Assert.Contains("level \"LEVEL 2\"", o);
        // Only the visit right after Next.
        Assert.DoesNotContain("stageinfoPanel", After(o, "\nCanvas\n"));
    }

    [Fact]
    public void ReviveByVideoThenLoseAndRetry()
    {
        string misses = string.Concat(Enumerable.Repeat(Miss, 5));
        // Five misses bring the revive panel. After the rewarded video, the HUD shows 3/0. Three
        // more misses lose, and LoseRetry restarts the level.
        string o = Play(1, misses + "wait 2\n" + Hud + "click Revive\nframes 5\nclick EarnOk\nframes 5\n" + Hud
            + Miss + Miss + Miss + "wait 2\n" + Hud + "click LoseRetry\nwait 1\n" + Hud);
        Assert.DoesNotContain("target_success", o);
        Assert.Contains("revivePanel(Clone)", o);
        Assert.Contains("[Ads] rewarded video", o);
        Assert.Contains("ArrowTxt \"3/0\"", o);
        Assert.Contains("losePanel(Clone)", o);
        Assert.Contains("UmengFailLevel(Level_001)", o);
        // The last HUD dump is the one taken after LoseRetry.
        string retried = After(o, "UIRoot\n");
        Assert.Contains("ArrowTxt \"5/0\"", retried);
        Assert.DoesNotContain("losePanel", retried);
    }

    [Fact]
    public void PauseStopsTheGameAndRetryRestarts()
    {
        // The back key pauses; a touch while paused shoots nothing.
        string o = Play(1, "key escape\nframes 2\n" + Shot + Hud + "click Resume\nframes 2\n" + Shot + Hud
            + "click pause\nframes 2\nclick PauseRetry\nwait 1\n" + Hud + "dump target_basic(Clone)\n");
        // This keeps everything before the first pull sound. The shot made while paused played
        // none, so this span covers the whole pause.
        string paused = o.Substring(0, o.IndexOf("[audio] oneshot pull"));
        Assert.Contains("pausePanel(Clone)", paused);
        Assert.Contains("ArrowTxt \"5/0\"", paused);
        Assert.Contains("ArrowTxt \"4/1\"", o);
        string retried = After(o, "UIRoot\n");
        Assert.Contains("ArrowTxt \"5/0\"", retried);
        Assert.Contains("BullTxt \"0/20\"", retried);
        Assert.DoesNotContain("pausePanel", retried);
        // After the retry, the target holds no arrow from the earlier shot.
        Assert.DoesNotContain("arrow_1", After(o, "target_basic(Clone)"));
    }

    [Fact]
    public void AimAssistBoughtWithCoinsHitsTheCentre()
    {
        // The script buys the assist and shoots. It then tries a second purchase, followed by four
        // HUD dumps spaced by wait 2.
        string o = Play(1, "click Scope\nframes 2\n" + Hud + "click BuyOk\nframes 2\n" + Hud + Shot + "wait 4\n" + Hud
            + "click Scope\nframes 2\nclick BuyOk\n" + string.Concat(Enumerable.Repeat("wait 2\n" + Hud, 4)));
        Assert.Contains("txt \"Buy the aim assist for 350 coins?\"", o);
        Assert.Contains("Scope (interactable=false)", o);
        Assert.Equal("perfect", Grade(o));
        Assert.Contains("BullTxt \"11/20\"", o);
        Assert.Contains("showTxt \"Not enough coins!\"", o);
    }

    [Fact]
    public void LevelSixGuideGivesTheAimAssist()
    {
        string o = Play(6, Hud + "click Scope\nframes 2\n" + Hud + "click Scope\n" + Shot + "wait 4\n" + Hud);
        Assert.Contains("guide(Clone)\n    Item2\n      Scope\n", o);
        // Searching from one character past the first guide(Clone) finds no other, so the guide is
        // dumped only once.
        Assert.DoesNotContain("guide(Clone)", o.Substring(o.IndexOf("guide(Clone)") + 1));
        Assert.Equal("perfect", Grade(o));
        // This is 11 points over level 6's total of 40.
        Assert.Contains("BullTxt \"11/40\"", o);
        // The assist is held: no second sale.
        Assert.Contains("[host] click Scope: not interactable", o);
    }

    // ---- in-process rules ----

    static GameConfig Level(string path)
    {
        // The static config is set first, then Reset clears the running counts, e.g. 5 arrows and
        // 0 stars for level 1.
        GameConfig.config = Resources.Load(path) as LevelInfo;
        GameConfig gc = GameConfig.GetInstance();
        gc.Reset();
        return gc;
    }

    [Fact]
    public void GradeFallsWithDistanceFromTheNearestCentre()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var basic = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefab/Target/target_basic"));
        basic.transform.position = new Vector3(0, 0, 20);
        Target t = basic.GetComponent<Target>();
        Vector3 c = t.GetTargetCenter(0).position;
        Assert.Equal(new Vector3(0.04f, 1.6917f, 20), c);
        GameShare.HitCollider = true;
        // Each offset is r times (0.6, 0.8), a vector of length r, so r is the distance from the
        // centre. For example, 0.35 gives grade 6 and 1 gives 0.
        var grades = new[] { 0f, 0.07f, 0.1f, 0.2f, 0.3f, 0.35f, 0.45f, 0.55f, 0.6f, 0.7f, 0.8f, 1f }
            .Select(r => t.GetGradeByHitPos(c + new Vector3(r * 0.6f, r * 0.8f, 0))).ToArray();
        Assert.Equal(new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }, grades);
        GameShare.HitCollider = false;
        // With HitCollider off, a point 1 above the centre counts as off the target and gives -1.
        Assert.Equal(-1, t.GetGradeByHitPos(c + Vector3.up));
        // A windmill scores against the nearest of its four spinning faces and sticks the arrow there.
        GameShare.moveSpeed = 90;
        var mill = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefab/Target/target_windmill"));
        mill.transform.position = new Vector3(0, 0, 20);
        // Thirty steps at moveSpeed 90 turn the windmill so that face 0 sits to the right and up,
        // at about y 2.89.
        Host.Step(30);
        Target m = mill.GetComponent<Target>();
        Vector3 right = m.GetTargetCenter(0).position;
        Assert.Equal(2.89f, right.y, 1);
        Assert.True(right.x > 1.1f);
        Assert.Equal(11, m.GetGradeByHitPos(right + new Vector3(0, 0.03f, 0)));
        // Scoring on face 0 made that face's parent the HitSurface, where the arrow sticks.
        Assert.Equal(m.GetTargetCenter(0).parent, m.HitSurface);
        // A point 0.2 off face 2 gives 8, the same as in the single-target table.
        Assert.Equal(8, m.GetGradeByHitPos(m.GetTargetCenter(2).position + new Vector3(0.2f, 0, 0)));
    }

    [Fact]
    public void TasksGiveStarsAndCoinsOnce()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        GameConfig gc = Level("levels/level_1");
        var done = new List<int>();
        // This records each task id sent, in order.
        Action<object> task = t => done.Add((int)t);
        MSGCenter.GetInstance().Register("Msg_TaskComplte", task);
        gc.Shoot();
        // A grade of 11 after one Shoot completes tasks 2 and 3 together.
        gc.OneShootResult(11);
        Assert.Equal(new[] { 2, 3 }, done);
        gc.OneShootResult(10);
        gc.OneShootResult(-1);
        gc.OneShootResult(0);
        // Tasks 2 and 3 are not sent again, and only task 1 follows from the later results.
        Assert.Equal(new[] { 2, 3, 1 }, done);
        // TotalBull is 21 = 11 + 10 + 0, with -1 adding nothing, and only 11 and 10 count as hits.
        // ArrowNum fell from 5 to 4 through the single Shoot, and Coin 150 is 3 stars at 50 each.
        Assert.Equal(21, gc.TotalBull);
        Assert.Equal(2, gc.HitNum);
        Assert.Equal(4, gc.ArrowNum);
        Assert.Equal(3, gc.CurData.Star);
        Assert.True(gc.CurData.OneComplete && gc.CurData.TwoComplete && gc.CurData.ThreeComplete);
        Assert.Equal(150, gc.Coin);
        gc.Reset();
        Assert.Equal(0, gc.CurData.Star);
        Assert.Equal(5, gc.ArrowNum);
        // Special level 5: 40 points, 2 red boxes, 2 blue boxes.
        gc = Level("levels/level_5");
        done.Clear();
        // red and blue are set by hand as the counts of boxes hit so far.
        gc.red = 2;
        gc.OneShootResultSp(10);
        gc.blue = 1;
        gc.OneShootResultSp(5);
        // With 15 points, 2 red and 1 blue, only task 2 is done.
        Assert.Equal(new[] { 2 }, done);
        gc.blue = 2;
        gc.OneShootResultSp(10);
        gc.OneShootResultSp(10);
        gc.OneShootResultSp(5);
        Assert.Equal(new[] { 2, 3, 1 }, done);
        // The total is 10 + 5 + 10 + 10 + 5 = 40.
        Assert.Equal(40, gc.TotalBull);
        Assert.Equal(3, gc.CurData.Star);
        MSGCenter.GetInstance().Remove("Msg_TaskComplte", task);
    }

    // Boots in-process and enters the level as the stage info's OK does.
    static void EnterLevel(TempDir d, int level)
    {
        Game.Start(d.Path);
        Host.LoadScene("init");
        Host.Step(40);
        // LevelId and config are both set before the go-to message, then 60 steps let the game
        // scene build.
        GameConfig.GetInstance().LevelId = level;
        GameConfig.config = Resources.Load("levels/level_" + level) as LevelInfo;
        MSGCenter.GetInstance().RunListener("Msg_GoTo", "game");
        Host.Step(60);
    }

    static void Shoot()
    {
        Host.TouchDown(500, 500);
        Host.Wait(1);
        Host.TouchUp();
        Host.Wait(6);
    }

    [Fact]
    public void PerfectShotsSlowMotionEndsBeforeTheNextRound()
    {
        using var d = new TempDir();
        EnterLevel(d, 1);
        // AddMiaozhun before the shot makes it a perfect 11. Any slow motion it starts must be
        // over within the shot's waits, leaving timeScale at 1.
        UserData.GetInstance().AddMiaozhun();
        Shoot();
        Assert.Equal(11, GameShare.CurGrade);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void WindShiftsTheShotLessWithAStrongerArrow()
    {
        using var d = new TempDir();
        EnterLevel(d, 3);
        // How far the hit lies beside the line from the camera through the sight.
        var drift = new List<float>();
        // This projects the camera-to-sight line to the hit's depth and records how far the hit's
        // x lies off that line.
        Action<object> aim = p =>
        {
            Vector3 hit = (Vector3)p, cam = Camera.main.transform.position, dir = GameShare.HandBreath.GetZhunxingPos() - cam;
            drift.Add(hit.x - (cam.x + dir.x * (hit.z - cam.z) / dir.z));
        };
        MSGCenter.GetInstance().Register("Msg_HitPos", aim);
        GameConfig gc = GameConfig.GetInstance();
        // The first shot uses arrow 1 with wind direction 1, and the second uses arrow 5 with
        // direction 0, both at wind 5.
        foreach (var (arrow, windDir) in new[] { (1, 1), (5, 0) })
        {
            UserData.GetInstance().EquipArrow(arrow);
            gc.Wind = 5;
            gc.WindDir = windDir;
            Shoot();
        }
        MSGCenter.GetInstance().Remove("Msg_HitPos", aim);
        // Arrow 5 drifts half as far (0.15 against 0.3) and to the other side under the other wind
        // direction.
        Assert.Equal(0.3f, drift[0], 3);
        Assert.Equal(-0.15f, drift[1], 3);
        // The second shot fired arrow 5's prefab, whose clone is still in the scene.
        Assert.NotNull(GameObject.Find("arrow_5(Clone)"));
    }
}
