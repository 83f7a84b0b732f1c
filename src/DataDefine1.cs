/*
 * Holds player state like DataDefine, but adds an equipped sight and owned sights, and keeps
 * levels in one flat LevelData dictionary instead of chapters.
 */
using System.Collections.Generic;
using UnityEngine;


public class DataDefine1
{
    public int Coin { set; get; }

    public int EquipBow { set; get; }
    public int EquipArrow { set; get; }

    public int EquipSight { set; get; }

    public bool Miaozhun { set; get; }

    public int EquipHero { set; get; }

    public Dictionary<int, BowConfig1> OwnGong = new Dictionary<int, BowConfig1>();

    public Dictionary<int, ArrowConfig1> OwnArrow = new Dictionary<int, ArrowConfig1>();

    public Dictionary<int, MiaozhunConfig> OwnSight = new Dictionary<int, MiaozhunConfig>();

    /// <summary>
    /// LevelData is a struct, so editing an entry means reading it, changing the copy and storing
    /// it back.
    /// </summary>
    public Dictionary<int, LevelData> UnlockLevels = new Dictionary<int, LevelData>();

    public Dictionary<int, SignConfig1> SignData = new Dictionary<int, SignConfig1>();

    public Dictionary<int, HeroConfig> HeroData = new Dictionary<int, HeroConfig>();

}
