using UnityEngine;

// The rules of the level being played: its settings, this run's tallies, the three tasks and the stars.
public class GameConfig
{
    public static LevelInfo config;
    // How far behind the origin the hero body stands.
    public static float PreLen = 2f;
    static GameConfig _instance;

    public int LevelId;
    public LevelData data;      // the saved record of the level
    public LevelData CurData;   // this run: Star, Score, Complete flags
    public int ArrowNum;        // arrows left
    public int HitNum;          // arrows that hit
    public int TotalBull;       // score toward taskOneScore (special levels: the box score)
    public int Coin;            // coins won: the level's coin per star
    public float Wind;
    public int WindDir;
    public float ColorTime = 3f;
    public float breathLimite = 40f;
    public int red, yellow, blue;
    int bull, perfect;

    public static GameConfig GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GameConfig();
        }
        return _instance;
    }

    // The equipped arrow; its Defend takes that share off the wind.
    public ArrowConfig1 DefWind
    {
        get { return GameData.GetInstance().arrowData[UserData.GetInstance().GetEquipArrow()]; }
    }

    public bool BowRangeEnough
    {
        get { return GameData.GetInstance().bowData[UserData.GetInstance().GetEquipBow()].Power >= config.TargetDistance; }
    }

    public string SelectCJ
    {
        get { return config.scene; }
    }

    public string JianBa
    {
        get { return config.target; }
    }

    // A fresh run of config: full quiver, nothing scored, first wind.
    public void Reset()
    {
        CurData = new LevelData(config.levelId, config.levelId, 0, 0, false);
        ArrowNum = config.arrowNum;
        HitNum = TotalBull = Coin = red = yellow = blue = bull = perfect = 0;
        GameShare.moveSpeed = config.moveSpeed;
        NewWind();
    }

    public bool CanShoot()
    {
        return ArrowNum > 0;
    }

    public bool IsSpLevel()
    {
        return config.special;
    }

    // Uses an arrow; the next shot gets a new wind.
    public void Shoot()
    {
        ArrowNum--;
        NewWind();
        MSGCenter.GetInstance().RunListener("Msg_ArrowNum");
        MSGCenter.GetInstance().RunListener("Msg_DecreaseArrowNum");
    }

    // A normal hit of grade 0..11: 10 and up is a bullseye, 11 a perfect.
    public void OneShootResult(int grade)
    {
        if (grade > 0)
        {
            TotalBull += grade;
            HitNum++;
        }
        if (grade >= 10)
        {
            bull++;
        }
        if (grade >= 11)
        {
            perfect++;
        }
        Scored();
    }

    // A box hit on a special level: 10 when its colour was showing, else 5.
    public void OneShootResultSp(int grade)
    {
        TotalBull += grade;
        HitNum++;
        Scored();
    }

    public string GetShowArrow()
    {
        return "prefab/arrow/jian_" + UserData.GetInstance().GetEquipArrow();
    }

    void Scored()
    {
        CurData.Score = TotalBull;
        MSGCenter.GetInstance().RunListener("Msg_HitNum");
        MSGCenter.GetInstance().RunListener("Msg_BullNum");
        Task(1, ref CurData.OneComplete, TotalBull >= config.taskOneScore);
        Task(2, ref CurData.TwoComplete, Count(config.taskTwoType) >= config.taskTwoNum);
        Task(3, ref CurData.ThreeComplete, Count(config.taskThreeType) >= config.taskThreeNum);
    }

    // Task types: 1 score, 2 bullseyes, 3 perfects, 4/5/6 red/yellow/blue boxes.
    int Count(int type)
    {
        int[] n = { 0, TotalBull, bull, perfect, red, yellow, blue };
        return n[type];
    }

    void Task(int task, ref bool done, bool now)
    {
        if (done || !now)
        {
            return;
        }
        done = true;
        CurData.Star++;
        Coin += config.coin;
        MSGCenter.GetInstance().RunListener("Msg_TaskComplte", task);
    }

    void NewWind()
    {
        Wind = Mathf.Round(Random.Range(0f, config.WindMax) * 10f) / 10f;
        WindDir = Random.Range(0, 2);
    }
}
