using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BattleScratch
{
    [Fact]
    public void Scratch()
    {
        using var d = new TempDir();
        var log = new System.Text.StringBuilder();
        Host.Log += l => log.AppendLine(l);
        UpdateConfig.URL = "http://127.0.0.1:1/request.php";
        Game.Start(d.Path);
        Host.LoadScene("init");
        Host.Step(40);
        int lv = int.Parse(Environment.GetEnvironmentVariable("LV") ?? "1");
        GameConfig.GetInstance().LevelId = lv;
        GameConfig.config = Resources.Load(lv >= 1000 ? "superlevels/level_" + lv : "levels/level_" + lv) as LevelInfo;
        MSGCenter.GetInstance().RunListener("Msg_GoTo", "game");
        Host.Step(60);
        log.AppendLine(Host.Dump());
        Host.TouchDown(500, 500);
        Host.Wait(1);
        Host.TouchUp();
        for (int i = 0; i < 10; i++)
        {
            Host.Step(30);
            var a = GameObject.Find("arrow_1(Clone)");
            log.AppendLine("t" + i + " arrow " + (a != null ? a.transform.position.ToString() : "none") + " cam " + Camera.main.transform.position + " ts " + Time.timeScale);
        }
        Host.Step(100);
        log.AppendLine(Host.Dump());
        File.WriteAllText("/tmp/bt/scratch.txt", log.ToString());
    }
}
