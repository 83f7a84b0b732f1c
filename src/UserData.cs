/*
 * Keeps one lazily created UserData whose DataDefine2 holds coins, chosen equipment, owned items,
 * level records, sign-in days and heroes, while the sign-in time, current mission and mission
 * start time sit in separate fields. Bows, arrows and sights share one generic helper working on
 * data's own dictionaries through accessors for id and lastTime. Most changes call SaveData at
 * once, which writes a DataNetJson under one key and the super levels, sign time, mission and
 * mission time under four others. LoadData reads them back on the first GetInstance call, or sets
 * up a new player.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The player's progress: coins, equipment, levels, aim assist, sign-in and mission, kept in PlayerPrefs.
public class UserData
{
    const string DataKey = "user_data";
    const string SuperKey = "user_superlevels";
    const string SignKey = "user_signtime";
    const string MissionKey = "user_mission";
    const string MissionTimeKey = "user_missiontime";

    // Owned items of one kind: id -> record whose lastTime is -1 forever or seconds left.
    class Owned<T> where T : new()
    {
        /// <summary>
        /// Points at one of data's dictionaries, so changes made here are what SaveData writes.
        /// </summary>
        public Dictionary<int, T> own;
        public Func<T, float> time;
        public Action<T, int, float> set; // sets id and lastTime

        // A blank record (lastTime 0) when not owned.
        public T Get(int id)
        {
            T r;
            // The record made for an unowned id is not added to own, so Get never grants
            // ownership.
            return own.TryGetValue(id, out r) ? r : New(id, 0);
        }

        // t: -1 forever, >0 seconds added to what is left; a forever item stays forever.
        public void Unlock(int id, float t)
        {
            float left = own.ContainsKey(id) ? time(own[id]) : 0;
            // Example: 100 s left plus t 60 gives 160; with either side -1 the result is -1. A t
            // of 0 on a new id still adds it with 0 s left, and the next Deal removes it.
            own[id] = New(id, left < 0 || t < 0 ? -1 : left + t);
        }

        // Counts timed items down and removes the expired ones; returns their ids.
        public List<int> Deal(int sec)
        {
            List<int> gone = new List<int>();
            foreach (KeyValuePair<int, T> p in own)
            {
                // Example with sec 30: 50 s left becomes 20 and stays; 20 s left is set to 0 and
                // removed. Items with -1 are skipped.
                float left = time(p.Value);
                if (left < 0)
                    continue;
                set(p.Value, p.Key, Math.Max(0, left - sec));
                if (left <= sec)
                    gone.Add(p.Key);
            }
            // Ids are gathered first and removed after the loop, since removing from a dictionary
            // inside its foreach would throw.
            foreach (int id in gone)
                own.Remove(id);
            return gone;
        }

        // DataNetJson packing: id, seconds left (-1 forever), id, seconds left, ...
        public int[] Pack()
        {
            // Seconds are cut to int, so 12.7 s saves as 12.
            return own.SelectMany(p => new int[] { p.Key, (int)time(p.Value) }).ToArray();
        }

        public void Unpack(int[] a)
        {
            // Reads pairs from the start; an odd trailing element is ignored, and pairs overwrite
            // any entry already present.
            for (int i = 0; i + 1 < a.Length; i += 2)
                own[a[i]] = New(a[i], a[i + 1]);
        }

        T New(int id, float t)
        {
            T r = new T();
            set(r, id, t);
            return r;
        }
    }

    [Serializable]
    class LevelList
    {
        public LevelData[] levels;
    }

    static UserData _instance;
    DataDefine2 data = new DataDefine2();
    Owned<BowConfig1> bows;
    Owned<ArrowConfig1> arrows;
    Owned<MiaozhunConfig> sights;
    string signTime = string.Empty;
    int mission;
    string missionTime = string.Empty;

    public static UserData GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UserData();
            // The first call loads from PlayerPrefs; every later call returns the same object.
            _instance.LoadData();
        }
        return _instance;
    }

    UserData()
    {
        // Each set lambda writes id and lastTime onto the record, the only fields Owned touches.
        bows = new Owned<BowConfig1> { own = data.OwnGong, time = r => r.lastTime, set = (r, id, t) => { r.id = id; r.lastTime = t; } };
        arrows = new Owned<ArrowConfig1> { own = data.OwnArrow, time = r => r.lastTime, set = (r, id, t) => { r.id = id; r.lastTime = t; } };
        sights = new Owned<MiaozhunConfig> { own = data.OwnSight, time = r => r.lastTime, set = (r, id, t) => { r.id = id; r.lastTime = t; } };
    }

    // coins
    public int GetCoin()
    {
        return data.Coin;
    }

    public void AddCoin(int n)
    {
        data.Coin += n;
        SaveData();
    }

    // bows
    public bool HaveOwnBow(int id)
    {
        return data.OwnGong.ContainsKey(id);
    }

    public BowConfig1 GetBowData(int id)
    {
        return bows.Get(id);
    }

    public void UnlockBow(int id, int time)
    {
        bows.Unlock(id, time);
        SaveData();
    }

    public void DealBowTime(int sec)
    {
        List<int> gone = bows.Deal(sec);
        // An expired equipped bow falls back to id 1, which a new player owns forever; arrows and
        // sights below do the same.
        data.EquipBow = gone.Contains(data.EquipBow) ? 1 : data.EquipBow;
        Expired(gone);
    }

    public bool HaveEquipBow(int id)
    {
        return data.EquipBow == id;
    }

    public void EquipBow(int id)
    {
        data.EquipBow = id;
        SaveData();
    }

    public int GetEquipBow()
    {
        return data.EquipBow;
    }

    // arrows
    public bool HaveOwnArrow(int id)
    {
        return data.OwnArrow.ContainsKey(id);
    }

    public ArrowConfig1 GetArrowData(int id)
    {
        return arrows.Get(id);
    }

    public void UnlockArrow(int id, int time)
    {
        arrows.Unlock(id, time);
        SaveData();
    }

    public void DealArrowTime(int sec)
    {
        List<int> gone = arrows.Deal(sec);
        data.EquipArrow = gone.Contains(data.EquipArrow) ? 1 : data.EquipArrow;
        Expired(gone);
    }

    public bool HaveEquipArrow(int id)
    {
        return data.EquipArrow == id;
    }

    public void EquipArrow(int id)
    {
        data.EquipArrow = id;
        SaveData();
    }

    public int GetEquipArrow()
    {
        return data.EquipArrow;
    }

    // sights
    public bool HaveOwnSight(int id)
    {
        return data.OwnSight.ContainsKey(id);
    }

    public MiaozhunConfig GetSightData(int id)
    {
        return sights.Get(id);
    }

    public void UnlockSight(int id, int time)
    {
        sights.Unlock(id, time);
        SaveData();
    }

    public void DealSightTime(int sec)
    {
        List<int> gone = sights.Deal(sec);
        data.EquipSight = gone.Contains(data.EquipSight) ? 1 : data.EquipSight;
        Expired(gone);
    }

    public bool HaveEquipSight(int id)
    {
        return data.EquipSight == id;
    }

    public void EquipSight(int id)
    {
        data.EquipSight = id;
        SaveData();
    }

    public int GetEquipSight()
    {
        return data.EquipSight;
    }

    // Timer ticks are saved with the next save (TimeManager saves on pause); an expiry saves at once.
    void Expired(List<int> gone)
    {
        if (gone.Count > 0)
            SaveData();
    }

    // heroes, owned forever
    public bool HavaOwnHero(int id)
    {
        return data.HeroData.ContainsKey(id);
    }

    public void UnlockHero(int id)
    {
        data.HeroData[id] = new HeroConfig { id = id };
        SaveData();
    }

    public bool HaveEquipHero(int id)
    {
        return data.EquipHero == id;
    }

    public void EquipHero(int id)
    {
        data.EquipHero = id;
        SaveData();
    }

    public int GetEquipHero()
    {
        return data.EquipHero;
    }

    // levels: ids >= 1000 are super levels, kept in UnlockSuperLevels
    Dictionary<int, LevelData> Levels(int id)
    {
        // Example: 1003 goes to UnlockSuperLevels and 5 to UnlockLevels, which is why the Super
        // methods below just forward.
        return id >= 1000 ? data.UnlockSuperLevels : data.UnlockLevels;
    }

    public void UnlockLevel(int id)
    {
        // Unlocking an already unlocked level keeps its record and skips the save.
        if (!IsLevelUnlock(id))
        {
            Levels(id)[id] = new LevelData(id, id, 0, 0, false);
            SaveData();
        }
    }

    public void UnlockSuperLevel(int id)
    {
        UnlockLevel(id);
    }

    public bool IsLevelUnlock(int id)
    {
        return Levels(id).ContainsKey(id);
    }

    public bool IsSuperLevelUnlock(int id)
    {
        return IsLevelUnlock(id);
    }

    public LevelData GetLevelInfo(int id)
    {
        LevelData d;
        // As with Owned.Get, a missing level yields a record that is not stored.
        return Levels(id).TryGetValue(id, out d) ? d : new LevelData(id, id, 0, 0, false);
    }

    public LevelData GetSuperLevelInfo(int id)
    {
        return GetLevelInfo(id);
    }

    // highest unlocked normal level
    public int GetUnlockLevelNum()
    {
        // DefaultIfEmpty makes an empty dictionary give 0 instead of Max throwing.
        return data.UnlockLevels.Keys.DefaultIfEmpty().Max();
    }

    public int GetUnlockSuperLevelNum()
    {
        // A count, not the highest id: with 1000 and 1001 unlocked this returns 2.
        return data.UnlockSuperLevels.Count;
    }

    // id is the highest unlocked level of its campaign
    public bool IsCurentLevel(int id)
    {
        return id == Levels(id).Keys.DefaultIfEmpty().Max();
    }

    public bool IsCurentLevelNext(int id)
    {
        // Example: normal levels 1 to 4 unlocked gives true for 5.
        return id == Levels(id).Keys.DefaultIfEmpty().Max() + 1;
    }

    // Keeps the best stars and score, ORs the flags, and unlocks the next level when passed.
    public void SaveLevelResult(LevelData d)
    {
        // For a first result this is a new record, which the write below stores.
        LevelData old = GetLevelInfo(d.id);
        old.Star = Math.Max(old.Star, d.Star);
        old.Score = Math.Max(old.Score, d.Score);
        old.Metal |= d.Metal;
        old.OneComplete |= d.OneComplete;
        old.TwoComplete |= d.TwoComplete;
        old.ThreeComplete |= d.ThreeComplete;
        Levels(d.id)[d.id] = old;
        // last is the final id of the campaign. Example: d.id 7 with Star 2 below last adds level
        // 8, keeping its record if it already exists. The check uses this run's stars, so a 0-star
        // replay unlocks nothing.
        int last = d.id >= 1000 ? 1000 + GameShare.SuperLevelMax : GameShare.LevelMax;
        if (d.Star > 0 && d.id < last)
            Levels(d.id)[d.id + 1] = GetLevelInfo(d.id + 1);
        SaveData();
    }

    // aim-assist charge
    public bool HaveMiaozhun()
    {
        return data.Miaozhun;
    }

    public void AddMiaozhun()
    {
        data.Miaozhun = true;
        SaveData();
    }

    public void UseMiaozhun()
    {
        data.Miaozhun = false;
        SaveData();
    }

    // daily sign-in: SignData holds the days signed in the current 7-day cycle
    public bool IsSignToday()
    {
        // Compares local calendar dates, so a new sign-in is allowed after local midnight rather
        // than 24 h later.
        return signTime != string.Empty && GetTime(signTime).Date == DateTime.Now.Date;
    }

    public int GetSignDays()
    {
        // Example: once day 7 is signed, this returns 7 for the rest of that day and 0 from the
        // next, before Sign clears the cycle.
        return data.SignData.Count == 7 && !IsSignToday() ? 0 : data.SignData.Count;
    }

    public int Sign()
    {
        if (IsSignToday())
            return 0;
        if (data.SignData.Count >= 7)
            data.SignData.Clear();
        int day = data.SignData.Count + 1;
        data.SignData[day] = new SignConfig1 { day = day };
        // signTime is set before AddCoin because AddCoin's save is what writes it out.
        signTime = ConvertDateTimeString(DateTime.Now);
        // day runs 1 to 7 and picks the reward from GameData.SignData.
        int reward = GameData.GetInstance().SignData[day].reward;
        AddCoin(reward);
        return reward;
    }

    // missions: the start time is kept, so a mission runs while offline
    public int RandMission()
    {
        // Leaves out the current mission so the roll gives a different one.
        int[] ids = GameData.GetInstance().MissionData.Keys.Where(id => id != mission).ToArray();
        return ids[UnityEngine.Random.Range(0, ids.Length)];
    }

    public void GetMission(int id)
    {
        mission = id;
        missionTime = ConvertDateTimeString(DateTime.Now);
        SaveData();
        MSGCenter.GetInstance().RunListener("Msg_GetMission", id);
    }

    public int GetCurMission()
    {
        return mission;
    }

    public int GetMissionRemainTime()
    {
        if (mission == 0)
            return 0;
        int total = GameData.GetInstance().MissionData[mission].time;
        int passed = (int)(DateTime.Now - GetTime(missionTime)).TotalSeconds;
        // Example: total 600 started 100 s ago gives 500, and after 700 s gives 0; Min keeps the
        // result at most total if the clock has moved back.
        return Math.Max(0, Math.Min(total, total - passed));
    }

    public void CompleteMission(int id)
    {
        // Pays only for the current mission after its time has run out; mission is cleared before
        // AddCoin so that its save records 0.
        if (id != mission || GetMissionRemainTime() > 0)
            return;
        mission = 0;
        AddCoin(GameData.GetInstance().MissionData[id].reward);
        MSGCenter.GetInstance().RunListener("Msg_CompleteMission", id);
    }

    // persistence
    public DataNetJson UserDataToJsonData()
    {
        DataNetJson j = new DataNetJson();
        j.Coin = data.Coin;
        j.EquipBow = data.EquipBow;
        j.EquipArrow = data.EquipArrow;
        j.EquipSight = data.EquipSight;
        j.Miaozhun = data.Miaozhun;
        j.EquipHero = data.EquipHero;
        j.OwnGong = bows.Pack();
        j.OwnArrow = arrows.Pack();
        j.OwnSight = sights.Pack();
        j.UnlockLevels = data.UnlockLevels.Values.ToArray();
        // Sign days and heroes are saved as keys only, and LoadData rebuilds their records from
        // them; super levels are not part of this object.
        j.SignData = data.SignData.Keys.ToArray();
        j.HeroData = data.HeroData.Keys.ToArray();
        return j;
    }

    public void SaveData()
    {
        PlayerPrefs.SetString(DataKey, JsonUtility.ToJson(UserDataToJsonData()));
        // Super levels go under their own key wrapped in LevelList, since JsonUtility cannot
        // serialise a bare array.
        LevelList supers = new LevelList();
        supers.levels = data.UnlockSuperLevels.Values.ToArray();
        PlayerPrefs.SetString(SuperKey, JsonUtility.ToJson(supers));
        PlayerPrefs.SetString(SignKey, signTime);
        PlayerPrefs.SetInt(MissionKey, mission);
        PlayerPrefs.SetString(MissionTimeKey, missionTime);
    }

    void LoadData()
    {
        string s = PlayerPrefs.GetString(DataKey, string.Empty);
        // No saved DataKey means a new player: 500 coins, item 1 of each kind owned forever and
        // equipped, hero 1 and level 1. The keys read after this block are loaded either way.
        if (s == string.Empty)
        {
            // a new player
            data.Coin = 500;
            data.EquipBow = data.EquipArrow = data.EquipSight = data.EquipHero = 1;
            bows.Unlock(1, -1);
            arrows.Unlock(1, -1);
            sights.Unlock(1, -1);
            data.HeroData[1] = new HeroConfig { id = 1 };
            data.UnlockLevels[1] = new LevelData(1, 1, 0, 0, false);
        }
        else
        {
            DataNetJson j = JsonUtility.FromJson<DataNetJson>(s);
            data.Coin = j.Coin;
            data.EquipBow = j.EquipBow;
            data.EquipArrow = j.EquipArrow;
            data.EquipSight = j.EquipSight;
            data.Miaozhun = j.Miaozhun;
            data.EquipHero = j.EquipHero;
            bows.Unpack(j.OwnGong);
            arrows.Unpack(j.OwnArrow);
            sights.Unpack(j.OwnSight);
            foreach (LevelData l in j.UnlockLevels)
                data.UnlockLevels[l.id] = l;
            foreach (int d in j.SignData)
                data.SignData[d] = new SignConfig1 { day = d };
            foreach (int h in j.HeroData)
                data.HeroData[h] = new HeroConfig { id = h };
        }
        s = PlayerPrefs.GetString(SuperKey, string.Empty);
        if (s != string.Empty)
            foreach (LevelData l in JsonUtility.FromJson<LevelList>(s).levels)
                data.UnlockSuperLevels[l.id] = l;
        signTime = PlayerPrefs.GetString(SignKey, string.Empty);
        mission = PlayerPrefs.GetInt(MissionKey, 0);
        missionTime = PlayerPrefs.GetString(MissionTimeKey, string.Empty);
    }

    // round-tripping, culture-invariant time strings
    public static string ConvertDateTimeString(DateTime t)
    {
        return t.ToString("o", CultureInfo.InvariantCulture);
    }

    public static DateTime GetTime(string s)
    {
        // Throws on an empty string, which is why IsSignToday checks signTime before calling it.
        return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }
}
