// Library calls that the game never reaches or that are public calls: Spine timelines, FullSerializer
// converters, the iOS ad callback, SDKManager on the Android stand-in, UIView/Interactable, MyToggle, GameUtil,
// the JSON messages, DataTable/DataRow, ResourcesManager counting and LoadingManager's game-view slots.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using FullSerializer;
using FullSerializer.Internal.DirectConverters;
using Spine;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests call library code and public helpers directly, with Game.Start on a temporary directory
/// wherever game singletons are needed.
/// </summary>
public class LibraryTests
{
    [Fact]
    public void SpineTimelinesPoseBone()
    {
        var sk = new Skeleton();
        // Bone 0 is filler so that the timelines target index 1.
        sk.bones.Add(new Bone(new BoneData()));
        var bone = new Bone(new BoneData { scaleX = 2, scaleY = 3, shearX = 10, shearY = -5 });
        sk.bones.Add(bone);
        var scale = new ScaleTimeline(3) { boneIndex = 1 };
        var shear = new ShearTimeline(3) { boneIndex = 1 };
        scale.SetFrame(0, 1, 0.5f, 2);
        scale.SetFrame(1, 2, 2, 4);
        scale.SetFrame(2, 4, 3, 0);
        shear.SetFrame(0, 1, 4, 2);
        shear.SetFrame(1, 2, 20, 10);
        shear.SetFrame(2, 4, 40, 30);

        scale.Apply(sk, 0, 0.5f, null, 1); // before the first frame: untouched
        shear.Apply(sk, 0, 0.5f, null, 1);
        Assert.Equal((2f, 3f, 10f, -5f), (bone.scaleX, bone.scaleY, bone.shearX, bone.shearY));
        // At time 3, halfway between the frames at 2 and 4, scale interpolates to (2.5, 2) and
        // multiplies the setup (2, 3); shear interpolates to (30, 20) and adds to the setup (10,
        // -5).
        scale.Apply(sk, 0, 3, null, 1);    // halfway from frame 1 to 2: scale multiplies, shear adds
        shear.Apply(sk, 0, 3, null, 1);
        Assert.Equal((2 * 2.5f, 3 * 2f, 10 + 30f, -5 + 20f), (bone.scaleX, bone.scaleY, bone.shearX, bone.shearY));
        // Past the last frame the targets are scale (3, 0) times (2, 3) = (6, 0) and shear (40,
        // 30) + (10, -5) = (50, 25); alpha 0.5 moves each value halfway from the current pose (5,
        // 6, 40, 15).
        scale.Apply(sk, 0, 9, null, 0.5f); // after the last frame, mixed halfway toward it
        shear.Apply(sk, 0, 9, null, 0.5f);
        Assert.Equal((5 + (6 - 5) * 0.5f, 6 + (0 - 6) * 0.5f, 40 + (50 - 40) * 0.5f, 15 + (25 - 15) * 0.5f),
            (bone.scaleX, bone.scaleY, bone.shearX, bone.shearY));
    }

    [Fact]
    public void FullSerializerConvertersRoundTrip()
    {
        // Nonzero tangents and non-default wrap modes make sure each part survives the round trip.
        var curve = new AnimationCurve(new Keyframe(0, 1, 0.5f, -0.5f), new Keyframe(2, 3)) { preWrapMode = WrapMode.Loop, postWrapMode = WrapMode.PingPong };
        var cc = new AnimationCurve_DirectConverter();
        Assert.True(cc.TrySerialize(curve, out fsData data, typeof(AnimationCurve)).Succeeded);
        // CreateInstance makes the object that TryDeserialize then fills by ref.
        object back = cc.CreateInstance(data, typeof(AnimationCurve));
        Assert.True(cc.TryDeserialize(data, ref back, typeof(AnimationCurve)).Succeeded);
        var c = (AnimationCurve)back;
        Assert.Equal(curve.keys, c.keys);
        Assert.Equal((WrapMode.Loop, WrapMode.PingPong), (c.preWrapMode, c.postWrapMode));

        var bounds = new Bounds(new Vector3(1, 2, 3), new Vector3(4, 6, 8));
        var bc = new Bounds_DirectConverter();
        Assert.True(bc.TrySerialize(bounds, out fsData bdata, typeof(Bounds)).Succeeded);
        object b = bc.CreateInstance(bdata, typeof(Bounds));
        Assert.True(bc.TryDeserialize(bdata, ref b, typeof(Bounds)).Succeeded);
        Assert.Equal((bounds.center, bounds.size), (((Bounds)b).center, ((Bounds)b).size));
        bdata.AsDictionary.Remove("size");
        // With size gone, Bounds deserialization fails.
        Assert.True(bc.TryDeserialize(bdata, ref b, typeof(Bounds)).Failed);

        // A missing member fails, and the members after it are still read.
        data.AsDictionary.Remove("keys");
        // The curve's data is reused here, with its keys member removed.
        back = cc.CreateInstance(data, typeof(AnimationCurve));
        fsResult r = cc.TryDeserialize(data, ref back, typeof(AnimationCurve));
        Assert.True(r.Failed);
        // The failure message names the missing member.
        Assert.Contains(r.Messages, m => m.Contains("keys"));
        Assert.Equal(WrapMode.PingPong, ((AnimationCurve)back).postWrapMode);
    }

    [Fact]
    public void IOSAdCallbackSetsVideoAndRewards()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        int rewards = 0;
        MSGCenter.GetInstance().Register("Msg_VideoSuccess", o => rewards++);
        var ad = IOSAdManager.GetInstance();
        // Callbacks are "code,flag" strings: code 2097153 sets hasVideo from the flag, and 2097154
        // sends Msg_VideoSuccess only when the flag is true.
        ad.invokeCallback("2097153,true");
        Assert.True(ad.hasVideo);
        ad.invokeCallback("2097153,false");
        Assert.False(ad.hasVideo);
        ad.invokeCallback("2097154,false");
        Assert.Equal(0, rewards);
        ad.invokeCallback("2097154,true");
        Assert.Equal(1, rewards);
        // A string without the flag part throws an ArgumentException or a subtype of it.
        Assert.ThrowsAny<ArgumentException>(() => ad.invokeCallback("2097154"));
    }

    [Fact]
    public void SdkLevelAndPurchaseCallsReachAndroid()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        SDKManager.GetInstance();
        var pay = new List<string>();
        MSGCenter.GetInstance().Register("Msg_PayFaild", o => pay.Add("failed " + o));
        MSGCenter.GetInstance().Register("Msg_PaySuccess", o => pay.Add("paid " + o));
        const string id = "com.archer.championshoot.coin1";
        var log = DataTests.Logs(() =>
        {
            SDKManager.StartLevel(7);
            SDKManager.FinishLevel(1003);
            SDKManager.FailLevel(12);
            SDKManager.LevelStar(7, 3);
            SDKManager.Buy(id);
        });
        // Level numbers are padded to at least three digits (7 gives Level_007, 1003 stays
        // Level_1003); Substring(10) drops the "[android] " prefix, and currentActivity lookups
        // are filtered out.
        Assert.Equal(new[] { "UmengStartLevel(Level_007)", "UmengFinishLevel(Level_1003)", "UmengFailLevel(Level_012)", "LevelStar(Level_007, 3)", "pay(" + id + ")" },
            log.Where(l => l.StartsWith("[android]") && !l.Contains("currentActivity")).Select(l => l.Substring(10)));
        Assert.Equal(new[] { "failed " + id }, pay);
    }

    [Fact]
    public void UIViewInteractableDrivesRaycasts()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var go = new GameObject("view");
        var v = go.AddComponent<UIView>();
        var cg = go.GetComponent<CanvasGroup>();
        // The view's canvasGroup is the CanvasGroup on its own object.
        Assert.Same(cg, v.canvasGroup);
        v.interactable = false;
        // interactable maps directly onto blocksRaycasts.
        Assert.False(cg.blocksRaycasts);
        v.interactable = true;
        Assert.True(cg.blocksRaycasts);
        go.SetActive(false);
        // Init reactivates a view whose object is inactive.
        v.Init();
        Assert.True(go.activeSelf);
    }

    [Fact]
    public void MyToggleFlipsAndShowsState()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var t = new GameObject("toggle").AddComponent<MyToggle>();
        t.onGo = new GameObject("on");
        t.offGo = new GameObject("off");
        var seen = new List<bool>();
        t.OnChange = seen.Add;
        Host.Step(); // Start shows the initial state (on)
        Assert.True(t.onGo.activeSelf && !t.offGo.activeSelf);
        // A click flips the state, shows the off object and reports false to OnChange.
        t.OnClick();
        Assert.Equal(new[] { false }, seen);
        Assert.True(!t.isOn && !t.onGo.activeSelf && t.offGo.activeSelf);
        // Init sets the state and the display without calling OnChange.
        t.Init(true);
        Assert.True(t.isOn && t.onGo.activeSelf && !t.offGo.activeSelf);
        Assert.Single(seen);
    }

    [Fact]
    public void FindChildSearchesDepthFirst()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        var root = new GameObject("root");
        var a = new GameObject("a");
        var deep = new GameObject("x");
        var near = new GameObject("x");
        a.transform.SetParent(root.transform);
        deep.transform.SetParent(a.transform);
        near.transform.SetParent(root.transform);
        // The deep x under a is found before near, its later sibling under root, so the search is
        // depth first.
        Assert.Same(deep, GameUtil.FindChild(root, "x"));
        // The start object itself is matched by name.
        Assert.Same(root, GameUtil.FindChild(root, "root"));
        // Called with a Transform it returns a Transform, here the start object's own.
        Assert.Same(near.transform, GameUtil.FindChild(near.transform, "x"));
        Assert.Null(GameUtil.FindChild(root, "y"));
    }

    [Theory]
    [InlineData(180f)]
    [InlineData(-180f)]
    [InlineData(190f)]
    [InlineData(-190f)]
    [InlineData(540f)]
    [InlineData(-541f)]
    [InlineData(10000.5f)]
    public void NormalizedAngleStaysInHalfTurn(float angle)
    {
        float n = GameUtil.GetNormalizedAngle(angle);
        // The result must lie within a half turn; for example 190 can only map to -170, the one
        // value in range a whole turn away.
        Assert.InRange(n, -180f, 180f);
        // Adding 360 and taking the remainder again folds C#'s negative remainder into [0, 360),
        // so any whole number of turns gives 0.
        Assert.Equal(0, ((angle - n) % 360 + 360) % 360, 3);
        if (Math.Abs(angle) <= 180) Assert.Equal(angle, n);
    }

    [Theory]
    [InlineData(3725, "01:02:05")]
    [InlineData(59, "00:00:59")]
    [InlineData(360000, "100:00:00")]
    public void TimeStrIsHoursMinutesSeconds(int s, string text)
    {
        // 3725 s is 1 h 2 min 5 s; hours are not capped at two digits, so 360000 s prints as 100
        // hours.
        Assert.Equal(text, GameUtil.ConvertToTimeStr(s));
    }

    [Fact]
    public void NetJsonCarriesFieldNamesAndNestedArrays()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        // A timed bow is unlocked so that OwnGong holds two id pairs.
        UserData.GetInstance().UnlockBow(3, 3600);
        JsonNode p = JsonNode.Parse(new PlayerData { facebookId = "fb" }.ToJson()), u = p["userdata"];
        Assert.Equal(("123456", "fb", UserData.GetInstance().GetCoin()), ((string)p["userId"], (string)p["facebookId"], (int)u["Coin"]));
        // OwnGong flattens owned bows into id, lastTime pairs: bow 1 forever (-1) and bow 3 with
        // 3600 s.
        Assert.Equal(new[] { 1, -1, 3, 3600 }, u["OwnGong"].AsArray().Select(e => (int)e));
        Assert.Equal(1, (int)u["UnlockLevels"][0]["id"]);
        var battle = new NetBattleJson { userId = "u", results = new[] { new OneShotJson { result = 10, beginPullTime = 1.5f, releaseTime = 2.25f } } };
        JsonNode shot = JsonNode.Parse(battle.ToJson())["results"][0];
        Assert.Equal((10, 1.5, 2.25), ((int)shot["result"], (double)shot["beginPullTime"], (double)shot["releaseTime"]));
        JsonObject buy = JsonNode.Parse(new NetPurchaseJson { userId = "u", equipType = 2, equipId = 3 }.ToJson()).AsObject();
        // Keys come out in declaration order, and the unset coin and remainTime still appear,
        // remainTime as 0.
        Assert.Equal(new[] { "userId", "equipType", "equipId", "coin", "remainTime" }, buy.Select(x => x.Key));
        Assert.Equal((2, 3, 0), ((int)buy["equipType"], (int)buy["equipId"], (int)buy["remainTime"]));
    }

    [Fact]
    public void QueryRowsReadMissingColumnsAsNullAndDuplicatesOverwrite()
    {
        // Column a appears twice; rows are read by name, so the later a overwrites the earlier:
        // row 0 reads 2 and row 1 reads 5.
        DataTable t = new SqliteDatabase(":memory:").ExecuteQuery("SELECT 1 AS a, 'x' AS b, NULL AS c, 2 AS a UNION ALL SELECT 3, 'y', 4, 5");
        Assert.Equal(new[] { "a", "b", "c", "a" }, t.Columns);
        Assert.Equal(2, t.Rows.Count);
        // SQLite integers come back as long, and NULL as null.
        Assert.Equal((2L, "x", null), (t[0]["a"], t[0]["b"], t[0]["c"]));
        Assert.Equal((5L, 4L), (t[1]["a"], t[1]["c"]));
        // An unknown column name reads as null rather than throwing.
        Assert.Null(t[0]["missing"]);
    }

    [Fact]
    public void ResourcesAreReferenceCounted()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        const string path = "prefab/ui/tip";
        // Each sync load of the same path adds one reference to a single cached entry.
        ResourcesManager.LoadSync(path);
        ResourcesManager.LoadSync(path);
        var r = ResourcesManager.GetObject(path);
        Assert.NotNull(r.res);
        Assert.Equal(2, r.reference);
        Assert.False(ResourcesManager.LoadAsync(path).MoveNext()); // cached: counted at once
        Assert.Equal(3, r.reference);
        r.Release();
        r.Release();
        // After two of the three releases the entry is still cached.
        Assert.Same(r, ResourcesManager.GetObject(path));
        r.Release();
        // The last release drops the entry, and a further release leaves the count at 0 rather
        // than below it.
        Assert.Null(ResourcesManager.GetObject(path));
        r.Release();
        Assert.Equal(0, r.reference);
        // Two loads of a new path at once: the second to end counts on the first's entry.
        var a = ResourcesManager.LoadAsync(path);
        var b = ResourcesManager.LoadAsync(path);
        // The non-short-circuit | steps both enumerators every round, so the two loads overlap.
        while (a.MoveNext() | b.MoveNext())
            Host.Step();
        Assert.Equal(2, ResourcesManager.GetObject(path).reference);
    }

    [Fact]
    public void GameViewLoadsListThenDynamicSlotsInOrder()
    {
        using var d = new TempDir();
        Game.Start(d.Path);
        // level_3 supplies the scene and the target that the dynamic slots load.
        GameConfig.config = Resources.Load("levels/level_3") as LevelInfo;
        UserData.GetInstance().UnlockBow(2, -1);
        UserData.GetInstance().EquipBow(2);
        var lm = LoadingManager.GetInstance();
        // The five dynamic slots follow the fixed list: scene, the equipped arrow, bow 2 as just
        // equipped, the equipped sight, then the target.
        var slots = new[] { GameConfig.config.scene, "prefab/arrow/arrow_1", "prefab/bow/gong_2", "prefab/miaozhun/maozhun_1", GameConfig.config.target };
        var expected = LoadingManager.loadData["game"].Concat(slots).ToList();
        Assert.Equal(23, lm.GetLoadresNum("game"));
        bool done = false;
        MSGCenter.GetInstance().Register("Msg_LoadDone", o => done = true);
        LoadingManager.nextView = "game";
        lm.StartLoad();
        var order = new List<string>();
        // Up to 200 frames; each frame may add at most one resource, and order records when each
        // first appears in the cache.
        for (int i = 0; i < 200 && !done; i++)
        {
            Host.Step();
            var added = expected.Where(p => ResourcesManager.GetObject(p) != null && !order.Contains(p)).ToList();
            Assert.True(added.Count <= 1, "several loads in one frame");
            order.AddRange(added);
        }
        Assert.True(done);
        Assert.Equal(expected, order);
        Assert.All(slots, p => Assert.NotNull(ResourcesManager.GetObject(p).res));
        // After loading, the game view becomes current and nextView is cleared.
        Assert.Equal(("game", ""), (LoadingManager.curView, LoadingManager.nextView));
    }
}
