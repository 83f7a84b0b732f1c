/*
 * Loads every config table from the SQLite file the first time the instance is requested, and
 * serves them from memory afterwards. The constructor queries each table in id (or day) order and
 * keys most rows by that column. A repeated key therefore keeps the row read last, while coin
 * packs stay a list in query order. Task descriptions are format strings keyed by task type that
 * GetTaskDesc fills in. Changes to the file after the first GetInstance are not reread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Config data, read once from persistentDataPath/Archery_config.sqlite (DataUpdater puts it there).
/// </summary>
public class GameData
{
    public static bool test = false;
    public static bool quickUnlock = false;

    static GameData instance;

    public Dictionary<int, BowConfig1> bowData = new Dictionary<int, BowConfig1>();
    public Dictionary<int, ArrowConfig1> arrowData = new Dictionary<int, ArrowConfig1>();
    public Dictionary<int, MiaozhunConfig> miaozhunqiData = new Dictionary<int, MiaozhunConfig>();
    public Dictionary<int, HeroConfig> HeroData = new Dictionary<int, HeroConfig>();
    public Dictionary<int, LuckyConfig> LuckyData = new Dictionary<int, LuckyConfig>();
    public List<CoinConfig> CoinData = new List<CoinConfig>();
    public Dictionary<int, SignConfig1> SignData = new Dictionary<int, SignConfig1>();
    public Dictionary<int, MissionConfig> MissionData = new Dictionary<int, MissionConfig>();
    Dictionary<int, string> taskDesc = new Dictionary<int, string>();

    /// <summary>
    /// Creates the instance, and reads the whole database, on the first call only.
    /// </summary>
    public static GameData GetInstance()
    {
        if (instance == null)
            instance = new GameData();
        return instance;
    }

    GameData()
    {
        // The file name is UpdateConfig.DBFile plus ".sqlite" under persistentDataPath.
        SqliteDatabase db = new SqliteDatabase(Path.Combine(Application.persistentDataPath, UpdateConfig.DBFile + ".sqlite"));
        // Equipment rows are never timed: lastTime -1.
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM bow ORDER BY id").Rows)
            bowData[Int(r["id"])] = new BowConfig1 { id = Int(r["id"]), Name = (string)r["Name"], Price = Int(r["Price"]), Power = Float(r["Power"]), lastTime = -1 };
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM arrow ORDER BY id").Rows)
            arrowData[Int(r["id"])] = new ArrowConfig1 { id = Int(r["id"]), Name = (string)r["Name"], Price = Int(r["Price"]), Defend = Float(r["Defend"]), lastTime = -1 };
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM sight ORDER BY id").Rows)
            miaozhunqiData[Int(r["id"])] = new MiaozhunConfig { id = Int(r["id"]), Name = (string)r["Name"], Price = Int(r["Price"]), zoom = Float(r["zoom"]), lastTime = -1 };
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM hero ORDER BY id").Rows)
            HeroData[Int(r["id"])] = new HeroConfig { id = Int(r["id"]), name = (string)r["name"], price = Int(r["price"]) };
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM lucky ORDER BY id").Rows)
            LuckyData[Int(r["id"])] = new LuckyConfig { id = Int(r["id"]), rewardType = Int(r["rewardType"]), rewardId = Int(r["rewardId"]), rewardNum = Int(r["rewardNum"]), rewardTime = Int(r["rewardTime"]), rewardWeight = Int(r["rewardWeight"]) };
        // CoinData is a list, so an index is a position in id order, not an id.
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM coin ORDER BY id").Rows)
            CoinData.Add(new CoinConfig { id = Int(r["id"]), price = Float(r["price"]), originNum = Int(r["originNum"]), realNum = Int(r["realNum"]), androidId = (string)r["androidId"], iosId = (string)r["iosId"] });
        // Keyed by day number: DailyPanel reads SignData[i + 1], so days must start at 1 with no
        // gaps up to its child count.
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM sign ORDER BY day").Rows)
            SignData[Int(r["day"])] = new SignConfig1 { day = Int(r["day"]), reward = Int(r["reward"]) };
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM mission ORDER BY id").Rows)
            MissionData[Int(r["id"])] = new MissionConfig { id = Int(r["id"]), title = (string)r["title"], desc = (string)r["desc"], reward = Int(r["reward"]), time = Int(r["time"]) };
        // This query has no ORDER BY, so if types repeat, which description wins depends on the
        // order the rows come back in.
        foreach (DataRow r in db.ExecuteQuery("SELECT * FROM task").Rows)
            taskDesc[Int(r["type"])] = (string)r["desc"];
    }

    static int Int(object v)
    {
        // Converts boxed cell values such as long or double; a double is rounded to the nearest
        // integer.
        return Convert.ToInt32(v);
    }

    static float Float(object v)
    {
        return Convert.ToSingle(v);
    }

    // type: 1 score total, 2 bullseyes, 3 perfects, 4 red, 5 yellow, 6 blue boxes; an unknown type reads empty.
    public string GetTaskDesc(int type, int num)
    {
        string format;
        // The {0} in the stored format is replaced by num; an unknown type yields an empty string.
        return taskDesc.TryGetValue(type, out format) ? string.Format(format, num) : string.Empty;
    }
}

public class BowConfig1
{
    public int id;
    public string Name;
    public int Price;
    /// <summary>
    /// Compared with LevelInfo.TargetDistance by GameConfig.BowRangeEnough.
    /// </summary>
    public float Power;
    // -1 forever, > 0 seconds left (owned copies).
    public float lastTime;
}

public class ArrowConfig1
{
    public int id;
    public string Name;
    public int Price;
    public float Defend;
    public float lastTime;
}

public class MiaozhunConfig
{
    public int id;
    public string Name;
    public int Price;
    public float zoom;
    public float lastTime;
}

public class HeroConfig
{
    public int id;
    public string name;
    public int price;
}

// rewardType 1 coins (rewardNum), 2 bow, 3 arrow, 4 sight (rewardId for rewardTime seconds, -1 forever).
public class LuckyConfig
{
    public int id;
    public int rewardType;
    public int rewardId;
    public int rewardNum;
    public int rewardTime;
    public int rewardWeight;
}

public class CoinConfig
{
    public int id;
    public float price;
    public int originNum;
    public int realNum;
    public string androidId;
    public string iosId;
}

public class SignConfig1
{
    public int day;
    public int reward;
}

public class MissionConfig
{
    public int id;
    public string title;
    public string desc;
    public int reward;
    // Seconds the mission runs.
    public int time;
}

// Named only by the unused DataDefine.
public class BowConfig { }
public class ArrowConfig { }
public class ComConfig { }
public class SignConfig { }
