// Data and core: the boot's config data update, LZMA, MyJson, SqliteDatabase, UserData, MSGCenter,
// SoundManager, TipsManager and HttpNetWork.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// A loopback address on port 1, used as the update or HTTP URL so that requests fail, as in
    /// the server-down boot and the offline HTTP calls.
    /// </summary>
    const string Offline = "http://127.0.0.1:1/request.php";
    /// <summary>
    /// Path of a file shipped in the repository's StreamingAssets folder; the boot test compares
    /// its decoded database and manifest with these files.
    /// </summary>
    static string Streaming(string f) => Path.Combine(Repo.Assets, "StreamingAssets", f);

    // The boot's data part as SceneInit runs it: update, game data at once, then frames for the coroutines.
    static void Boot(string data, string url = Offline)
    {
        // Starts the game on the given data directory; a second Boot on the same directory stands
        // for a restart, which the persistence tests rely on.
        Game.Start(data);
        // Set before the update begins so that the update request goes to this URL.
        UpdateConfig.URL = url;
        DataUpdater.GetInstance().BeginUpdateData();
        // GameData is built right after the update begins, before any frame runs, so it reads the
        // database as it stands then; a downloaded database only shows in a later boot.
        GameData.GetInstance();
        // Five frames give the update's coroutines time to finish before the test reads any
        // results.
        Host.Step(5);
    }

    /// <summary>
    /// Collects every line that Host.Log emits while the action runs; the handler is removed in
    /// finally so a failing action doesn't leave it attached for later tests.
    /// </summary>
    public static List<string> Logs(Action a)
    {
        var lines = new List<string>();
        Action<string> add = lines.Add;
        Host.Log += add;
        try { a(); }
        finally { Host.Log -= add; }
        return lines;
    }

    /// <summary>
    /// Runs a Python snippet with python3 -c, so args arrive as sys.argv[1:]; a nonzero exit fails
    /// the test with Python's stderr as the message.
    /// </summary>
    static void Py(string code, params string[] args)
    {
        var psi = new ProcessStartInfo("python3") { RedirectStandardError = true };
        foreach (var a in new[] { "-c", code }.Concat(args)) psi.ArgumentList.Add(a);
        using var p = Process.Start(psi);
        // Stderr is read to the end before WaitForExit so a full pipe can't stall the child
        // process.
        string err = p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, err);
    }

    static void Decompress(string inFile, string outFile)
    {
        // DecompressFileLZMA is private and static, so it is called by reflection; the
        // TargetInvocationException wrapper is stripped so tests see the decoder's own exception
        // type.
        try { typeof(DataUpdater).GetMethod("DecompressFileLZMA", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { inFile, outFile }); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    // Each config row as GameData holds it: every SQL column equals the row object's field of that name.
    static void SameRows(JsonElement rows, System.Collections.IEnumerable objects)
    {
        // Rows come from Python in ORDER BY 1 order, so the objects must enumerate in that same
        // order and be equal in count.
        var list = objects.Cast<object>().ToList();
        Assert.Equal(rows.GetArrayLength(), list.Count);
        foreach (var (row, o) in rows.EnumerateArray().Zip(list))
            foreach (var col in row.EnumerateObject())
            {
                // Each column name must be a public field of the row object, otherwise GetField
                // returns null and the test fails here.
                object v = o.GetType().GetField(col.Name).GetValue(o);
                // Numbers are compared as doubles to four decimal places, so integer and real
                // columns match int or float fields alike; anything else is compared as a string.
                if (col.Value.ValueKind == JsonValueKind.Number) Assert.Equal(col.Value.GetDouble(), Convert.ToDouble(v), 4);
                else Assert.Equal(col.Value.GetString(), v);
            }
    }

    [Fact]
    public void BootDecodesBundledDatabaseAndKeepsVersionWhenServerIsDown()
    {
        using var d = new TempDir();
        // Python decodes the bundled .db into expected.sqlite and dumps each named table, sorted
        // by its first column, to rows.json as lists of column-to-value objects.
        Py("import lzma,sqlite3,json,sys; open(sys.argv[2],'wb').write(lzma.decompress(open(sys.argv[1],'rb').read()))\n"
            + "c=sqlite3.connect(sys.argv[2]); c.row_factory=sqlite3.Row\n"
            + "json.dump({t:[dict(r) for r in c.execute('SELECT * FROM '+t+' ORDER BY 1')] for t in sys.argv[4:]}, open(sys.argv[3],'w'))",
            Streaming("Archery_config.db"), d.File("expected.sqlite"), d.File("rows.json"), "bow", "arrow", "sight", "hero", "lucky", "coin", "sign", "mission", "task");
        string data = d.File("data");
        Boot(data);
        // The boot's decoded database must be byte for byte what Python's decoder produced, and
        // the manifest is copied over unchanged.
        Assert.Equal(File.ReadAllBytes(d.File("expected.sqlite")), File.ReadAllBytes(Path.Combine(data, "Archery_config.sqlite")));
        Assert.Equal(File.ReadAllText(Streaming("manifest.json")), File.ReadAllText(Path.Combine(data, "manifest.json")));
        // With the server down the local data version stays at 100.
        Assert.Equal(100, DataUpdater.GetInstance().GetLocalVersion());
        var g = GameData.GetInstance();
        using var rows = JsonDocument.Parse(File.ReadAllText(d.File("rows.json")));
        JsonElement Rows(string t) => rows.RootElement.GetProperty(t);
        SameRows(Rows("bow"), g.bowData.Values);
        SameRows(Rows("arrow"), g.arrowData.Values);
        SameRows(Rows("sight"), g.miaozhunqiData.Values);
        SameRows(Rows("hero"), g.HeroData.Values);
        SameRows(Rows("lucky"), g.LuckyData.Values);
        SameRows(Rows("coin"), g.CoinData);
        SameRows(Rows("sign"), g.SignData.Values);
        SameRows(Rows("mission"), g.MissionData.Values);
        // Each task description gets its {0} placeholder filled with the count passed in, here 7;
        // a type with no row gives an empty string.
        foreach (var t in Rows("task").EnumerateArray())
            Assert.Equal(t.GetProperty("desc").GetString().Replace("{0}", "7"), g.GetTaskDesc(t.GetProperty("type").GetInt32(), 7));
        Assert.Equal("", g.GetTaskDesc(99, 7));
        // Table sizes equal the GameShare limits, and the lucky table holds 12 rows.
        Assert.Equal((GameShare.BowMax, GameShare.ArrowMax, GameShare.SightMax, GameShare.HeroMax, 12), (g.bowData.Count, g.arrowData.Count, g.miaozhunqiData.Count, g.HeroData.Count, g.LuckyData.Count));
        // Config bows start with lastTime -1, the value that keeps an unlock forever in the
        // timed-unlock test.
        Assert.All(g.bowData.Values, b => Assert.Equal(-1, b.lastTime));
    }

    [Fact]
    public void UpdateDownloadsNewerDatabaseFromServer()
    {
        using var d = new TempDir();
        // The server's database is the bundled SQL script with one bow renamed, so downloaded data
        // can be told apart by that name.
        File.WriteAllText(d.File("new.sql"), File.ReadAllText(Streaming("Archery_config.sql")).Replace("'Hunter Bow'", "'Updated Bow'"));
        // Python builds the database in memory and packs it as an LZMA alone stream, the same form
        // as the bundled .db.
        Py("import sqlite3,lzma,sys; c=sqlite3.connect(':memory:'); c.executescript(open(sys.argv[1]).read()); open(sys.argv[2],'wb').write(lzma.compress(c.serialize(), format=lzma.FORMAT_ALONE))", d.File("new.sql"), d.File("new.db"));
        // The test server answers update requests with version 101 and this database.
        using var server = new Server("update", "--version", "101", "--db", d.File("new.db"));
        string data = d.File("data");
        var log = Logs(() =>
        {
            // The first boot starts the download after GameData has already read the old data; the
            // second boot reads version 101 and the new name; the third repeats the update with
            // nothing newer on the server.
            Boot(data, server.Url("/request.php"));
            Assert.Equal("Hunter Bow", GameData.GetInstance().bowData[2].Name); // read before the download
            Boot(data, server.Url("/request.php"));
            Assert.Equal(101, DataUpdater.GetInstance().GetLocalVersion());
            Assert.Equal("Updated Bow", GameData.GetInstance().bowData[2].Name);
            Boot(data, server.Url("/request.php"));
        });
        // Reset to the offline URL once the boots are done, so later tests don't call this server.
        UpdateConfig.URL = Offline;
        Assert.Equal(101, DataUpdater.GetInstance().GetLocalVersion());
        Assert.Equal("Updated Bow", GameData.GetInstance().bowData[2].Name);
        Assert.Equal(GameShare.BowMax, GameData.GetInstance().bowData.Count);
        // No boot logged an exception, the repeat update included.
        Assert.DoesNotContain(log, l => l.Contains("Exception"));
    }

    // End marker with an unknown size (what Python writes), and a known size with a small, wrapping window
    // and other lc/lp/pb; the data mixes text, repeats far apart, random bytes and a long run.
    [Theory]
    [InlineData("", false)]
    [InlineData(", filters=[{'id':lzma.FILTER_LZMA1,'dict_size':4096,'lc':1,'lp':2,'pb':1}]", true)]
    public void LzmaDecodesAloneStreams(string filters, bool knownSize)
    {
        using var d = new TempDir();
        // When knownSize is set, the header's 8-byte size field (bytes 5 to 12) is overwritten
        // with the real length; otherwise it keeps the value Python writes for an unknown size
        // with an end marker.
        Py("import lzma,random,sys\nr=random.Random(1); t=open(sys.argv[1],'rb').read()\n"
            + "data=t*3+bytes(r.randrange(256) for _ in range(20000))+b'\\0'*5000+t[:999]\n"
            + "c=bytearray(lzma.compress(data, format=lzma.FORMAT_ALONE" + filters + "))\n"
            + (knownSize ? "c[5:13]=len(data).to_bytes(8,'little')\n" : "")
            + "open(sys.argv[2],'wb').write(data); open(sys.argv[3],'wb').write(c)",
            Streaming("Archery_config.sql"), d.File("plain"), d.File("packed"));
        // Read as a signed Int64 that field is -1 for an unknown size and the data length
        // otherwise, which checks that the header took the intended form.
        Assert.Equal(knownSize, BitConverter.ToInt64(File.ReadAllBytes(d.File("packed")), 5) > 0);
        Decompress(d.File("packed"), d.File("out"));
        Assert.Equal(File.ReadAllBytes(d.File("plain")), File.ReadAllBytes(d.File("out")));
    }

    [Theory]
    [InlineData(13, 1, "DataErrorException")]     // the range coder's first byte must be 0
    [InlineData(-1, 0, "DataErrorException")]     // truncated stream
    [InlineData(0, 225, "InvalidParamException")] // lc/lp/pb byte out of range
    public void LzmaRejectsBadStreams(int at, byte value, string error)
    {
        using var d = new TempDir();
        // The bundled .db is a valid stream to corrupt: byte 0 holds the lc/lp/pb properties and
        // byte 13 is the first byte after the 13-byte header (1 property byte, 4 dictionary bytes,
        // 8 size bytes).
        byte[] packed = File.ReadAllBytes(Streaming("Archery_config.db"));
        if (at < 0)
        {
            // Halving keeps the header but cuts the compressed data in the middle.
            Array.Resize(ref packed, packed.Length / 2);
            BitConverter.GetBytes(1L << 20).CopyTo(packed, 5); // a size to decode toward past the cut
        }
        else packed[at] = value;
        File.WriteAllBytes(d.File("bad"), packed);
        var e = Assert.ThrowsAny<ApplicationException>(() => Decompress(d.File("bad"), d.File("out")));
        // The exact SevenZip exception class is checked, since ThrowsAny accepts any
        // ApplicationException subtype; 225 is the first invalid property byte, because
        // (pb*5+lp)*9+lc peaks at 224 with lc 8, lp 4, pb 4.
        Assert.Equal("SevenZip." + error, e.GetType().FullName);
    }

    [Fact]
    public void MyJsonReadsManifestVersion()
    {
        // Whitespace around the tokens and after the object is accepted; a missing key and a reply
        // that is not JSON both throw.
        Assert.Equal(101, MyJson.Parse(" { \"name\": \"x\", \"dataversion\" : 101 }\n").GetDictItem("dataversion").AsInt());
        Assert.ThrowsAny<Exception>(() => MyJson.Parse("{\"version\":1}").GetDictItem("dataversion"));
        Assert.ThrowsAny<Exception>(() => MyJson.Parse("<html>"));
    }

    [Fact]
    public void SqliteErrorsThrowAndRowsMustMatchColumns()
    {
        using var d = new TempDir();
        // Opening a file that doesn't exist fails rather than creating it, as the next assertion
        // confirms.
        Assert.Throws<global::SqliteException>(() => new SqliteDatabase(d.File("missing.sqlite")).ExecuteQuery("SELECT 1"));
        Assert.False(File.Exists(d.File("missing.sqlite")));
        Assert.Throws<global::SqliteException>(() => new SqliteDatabase(":memory:").ExecuteQuery("SELECT * FROM nowhere"));
        var t = new DataTable();
        t.Columns.Add("a");
        // A row with more values than there are columns throws and leaves the table empty.
        Assert.Throws<IndexOutOfRangeException>(() => t.AddRow(new object[] { 1, 2 }));
        Assert.Empty(t.Rows);
    }

    [Fact]
    public void UserDataSurvivesRestart()
    {
        using var d = new TempDir();
        Boot(d.Path);
        var u = UserData.GetInstance();
        // The expected balance tracks every change: 200 spent here, plus whatever Sign pays below.
        int coins = u.GetCoin() - 200;
        u.AddCoin(-200);
        u.UnlockBow(3, -1);
        u.EquipBow(3);
        u.UnlockArrow(2, 3600);
        u.EquipArrow(2);
        u.UnlockSight(4, -1);
        u.EquipSight(4);
        u.UnlockHero(2);
        u.EquipHero(2);
        u.AddMiaozhun();
        u.UnlockLevel(2);
        u.UnlockSuperLevel(1001);
        coins += u.Sign();
        u.GetMission(3);
        // Saved before the restart; the second Boot reloads everything from the same directory.
        u.SaveData();

        Boot(d.Path);
        u = UserData.GetInstance();
        Assert.True(coins > 300);
        Assert.Equal(coins, u.GetCoin());
        Assert.True(u.HaveOwnBow(3) && u.HaveEquipBow(3) && u.GetBowData(3).lastTime == -1);
        Assert.True(u.HaveOwnArrow(2) && u.HaveEquipArrow(2) && u.GetArrowData(2).lastTime == 3600);
        Assert.True(u.HaveOwnSight(4) && u.HaveEquipSight(4) && u.HavaOwnHero(2) && u.HaveEquipHero(2) && u.HaveMiaozhun());
        // Bow 1 is owned from the start, and bow 2 was never unlocked.
        Assert.True(u.HaveOwnBow(1) && !u.HaveOwnBow(2));
        Assert.Equal(2, u.GetUnlockLevelNum());
        Assert.True(u.IsSuperLevelUnlock(1001) && !u.IsSuperLevelUnlock(1002));
        Assert.True(u.IsSignToday());
        Assert.Equal(1, u.GetSignDays());
        // Signing again on the same day pays 0 and keeps the sign count at 1.
        Assert.Equal(0, u.Sign());
        Assert.Equal(coins, u.GetCoin());
        Assert.Equal(3, u.GetCurMission());
    }

    [Fact]
    public void TimedUnlockExpiresWhileForeverOneStays()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var u = UserData.GetInstance();
        // Two 5-second unlocks add up to 10 seconds, so after 9 seconds pass 1 second remains.
        u.UnlockBow(2, 5);
        u.UnlockBow(2, 5);   // time adds up
        u.UnlockBow(3, -1);
        u.UnlockBow(3, 100); // forever stays forever
        u.EquipBow(2);
        u.DealBowTime(9);
        Assert.True(u.HaveOwnBow(2));
        Assert.Equal(1, u.GetBowData(2).lastTime);
        u.DealBowTime(1);
        // Once its time runs out the bow is lost and the equipped bow falls back to bow 1.
        Assert.False(u.HaveOwnBow(2));
        Assert.Equal(1, u.GetEquipBow());
        Assert.Equal(-1, u.GetBowData(3).lastTime);
        // The expiry and the fallback still hold after a restart, with no SaveData call.
        Game.Start(d.Path);
        Assert.False(UserData.GetInstance().HaveOwnBow(2));
        Assert.Equal(1, UserData.GetInstance().GetEquipBow());
    }

    [Fact]
    public void LevelResultKeepsBestAndUnlocksNext()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var u = UserData.GetInstance();
        // Third argument is the star count and fourth the score, as the reloaded level shows; zero
        // stars unlocks nothing.
        u.SaveLevelResult(new LevelData(1, 1, 0, 10, false));
        Assert.False(u.IsLevelUnlock(2)); // no star, no next level
        // Results keep the best star count (3) and the best score (60), and completion flags stay
        // set once earned.
        u.SaveLevelResult(new LevelData(1, 1, 3, 40, false) { OneComplete = true });
        u.SaveLevelResult(new LevelData(1, 1, 1, 60, false) { TwoComplete = true });
        Assert.True(u.IsLevelUnlock(2) && u.IsCurentLevel(2));
        // Super levels are numbered from 1001 and unlock their own next level without changing
        // GetUnlockLevelNum.
        u.SaveLevelResult(new LevelData(1001, 1001, 2, 5, false));
        Assert.True(u.IsSuperLevelUnlock(1002));
        Assert.Equal(2, u.GetUnlockLevelNum());
        // Finishing the last normal level and the last super level unlocks nothing past either
        // range.
        u.SaveLevelResult(new LevelData(GameShare.LevelMax, GameShare.LevelMax, 1, 1, false));
        u.SaveLevelResult(new LevelData(1000 + GameShare.SuperLevelMax, 1000 + GameShare.SuperLevelMax, 1, 1, false));
        Assert.False(u.IsLevelUnlock(GameShare.LevelMax + 1) || u.IsLevelUnlock(1001 + GameShare.SuperLevelMax));
        Game.Start(d.Path);
        var l = UserData.GetInstance().GetLevelInfo(1);
        Assert.Equal((3, 60, true, true, false), (l.Star, l.Score, l.OneComplete, l.TwoComplete, l.ThreeComplete));
        Assert.Equal(2, UserData.GetInstance().GetSuperLevelInfo(1001).Star);
    }

    [Fact]
    public void MissionCompletesOnlyAfterItsTime()
    {
        using var d = new TempDir();
        Boot(d.Path);
        var u = UserData.GetInstance();
        var msgs = new List<string>();
        MSGCenter.GetInstance().Register("Msg_GetMission", o => msgs.Add("get " + o));
        MissionConfig m = GameData.GetInstance().MissionData[2];
        int coins = u.GetCoin();
        u.GetMission(2);
        // Right after starting, the remaining time is the mission's full time.
        Assert.Equal(m.time, u.GetMissionRemainTime());
        // Completing too early changes nothing: the mission stays current and no coins are paid.
        u.CompleteMission(2);
        Assert.Equal((2, coins), (u.GetCurMission(), u.GetCoin()));
        // Started a mission's time ago, as if the player had been away.
        PlayerPrefs.SetString("user_missiontime", UserData.ConvertDateTimeString(DateTime.Now.AddSeconds(-m.time)));
        // Reboot so that the shifted start time is read back.
        Boot(d.Path);
        u = UserData.GetInstance();
        MSGCenter.GetInstance().Register("Msg_CompleteMission", o => msgs.Add("done " + o));
        Assert.Equal(0, u.GetMissionRemainTime());
        // Completing an id other than the current mission is ignored.
        u.CompleteMission(1);
        Assert.Equal(2, u.GetCurMission());
        u.CompleteMission(2);
        // Completion pays m.reward once and clears the current mission to 0.
        Assert.Equal((0, coins + m.reward), (u.GetCurMission(), u.GetCoin()));
        // The wrong-id completion sent no Msg_CompleteMission message.
        Assert.Equal(new[] { "get 2", "done 2" }, msgs);
    }

    [Fact]
    public void ListenerRemovedDuringRunIsSkipped()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var m = MSGCenter.GetInstance();
        var calls = new List<string>();
        Action<object> b = o => calls.Add("b");
        Action<object> c = o => calls.Add("c");
        // The first listener removes b and adds c while the run is still in progress.
        m.Register("x", o => { calls.Add("a" + o); m.Remove("x", b); m.Register("x", c); });
        m.Register("x", b);
        m.RunListener("x", 1);
        // b, removed during the run, is skipped, and c, added during the run, only joins the next
        // run.
        Assert.Equal(new[] { "a1" }, calls);
        m.RunListener("x");
        // Without an argument the listener gets null, which "a" + o turns into plain "a".
        Assert.Equal(new[] { "a1", "a", "c" }, calls);
        // Running a name with no listeners must not throw.
        m.RunListener("nobody");
    }

    [Fact]
    public void SoundSwitchesPersistAndClosedSwitchPlaysNothing()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var msg = MSGCenter.GetInstance();
        var s = SoundManager.GetInstance();
        var log = Logs(() =>
        {
            msg.RunListener("PLAY_BGM", new MicData("BGmenu", true));
            msg.RunListener("PLAY_EFFECT", new MicData("switch", false));
            s.CloseBGM();
            s.CloseEffect();
        });
        // The volume part and the component name are cut from each audio line before comparing;
        // closing BGM stops the current track, while closing effects logs nothing.
        Assert.Equal(new[] { "[audio] play BGmenu on BGMPlayer loop", "[audio] oneshot switch", "[audio] stop BGmenu on BGMPlayer" },
            log.Where(l => l.StartsWith("[audio]")).Select(l => Regex.Replace(l, " volume.*| on SoundManager", "")));

        // The closed switches persist across a restart, and while they are closed neither message
        // plays anything.
        Game.Start(d.Path);
        msg = MSGCenter.GetInstance();
        s = SoundManager.GetInstance();
        Assert.False(s.isBGMOpen() || s.isEffectOpen());
        log = Logs(() =>
        {
            msg.RunListener("PLAY_BGM", new MicData("BGgame", true));
            msg.RunListener("PLAY_EFFECT", new MicData("switch", false));
        });
        Assert.DoesNotContain(log, l => l.StartsWith("[audio]"));
        s.OpenBGM();
        s.OpenEffect();
        log = Logs(() =>
        {
            // PlayBGM plays BGgame, the track requested while BGM was closed.
            s.PlayBGM(true);
            msg.RunListener("PLAY_EFFECT", new MicData("switch", false));
        });
        Assert.Contains(log, l => l.StartsWith("[audio] play BGgame on BGMPlayer loop"));
        Assert.Contains(log, l => l.StartsWith("[audio] oneshot switch"));
    }

    [Fact]
    public void TipsShowOneAtATime()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var shown = new List<string>();
        MSGCenter.GetInstance().Register("Msg_Tips", o => shown.Add(((TipInfo)o).txt));
        TipsManager.GetInstance().PushTip(new TipInfo { txt = "one" });
        TipsManager.GetInstance().PushTip(new TipInfo { txt = "two", mode = 2 });
        Time.timeScale = 0; // paused: tips still come
        // One frame shows only the first tip.
        Host.Step();
        Assert.Equal(new[] { "one" }, shown);
        // The second tip waits 4 seconds after the first: it is still pending at 3.5 s and shown
        // by 4 s.
        Host.Wait(3.5f);
        Assert.Single(shown);
        Host.Wait(0.5f);
        Assert.Equal(new[] { "one", "two" }, shown);
    }

    [Fact]
    public void HttpGetAndPostReachLoginServer()
    {
        using var d = new TempDir();
        using var server = new Server("login");
        Game.Start(d.Path);
        var replies = new List<string>();
        var http = HttpNetWork.GetInstance();
        // httpIP holds the whole request URL, query included, and both Get and Post go to it.
        HttpNetWork.httpIP = server.Url("/Archery/login?facebook_id=14411");
        http.Get(replies.Add);
        http.Post(replies.Add);
        // Two frames let both requests complete.
        Host.Step(2);
        HttpNetWork.httpIP = Offline;
        http.Get(replies.Add);
        http.Post(replies.Add);
        Host.Step(2);
        Assert.Equal(4, replies.Count);
        Assert.All(replies.Take(2), r => Assert.NotEqual("", r));
        JsonNode get = JsonNode.Parse(replies[0]), post = JsonNode.Parse(replies[1]);
        // The login server echoes the method, query and form back as JSON; the POST form carries
        // userId ABC.
        Assert.Equal(("GET", "14411"), ((string)get["method"], (string)get["query"]["facebook_id"]));
        Assert.Equal(("POST", "ABC"), ((string)post["method"], (string)post["form"]["userId"]));
        // Against the offline URL each call still replies once, with an empty string.
        Assert.Equal(new[] { "", "" }, replies.Skip(2));
    }
}
