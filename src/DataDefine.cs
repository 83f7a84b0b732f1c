/*
 * Holds a player's in-memory state: coin count, equipped item ids and flags, plus int-keyed
 * dictionaries of owned items, chapters, sign-in and hero entries.
 */
using System.Collections.Generic;
using UnityEngine;


public class DataDefine
{
    public int Coin { set; get; }

    public int EquipBow { set; get; }

    public int JianDaiNum { set; get; }
    public int EquipArrow { set; get; }

    public int EquipEffect { set; get; }

    public bool Miaozhun { set; get; }

    public int EquipHero { set; get; }

    /// <summary>
    /// Dictionaries are created inline, so a new instance starts with empty, non-null collections.
    /// </summary>
    public Dictionary<int, BowConfig> OwnGong = new Dictionary<int, BowConfig>();

    public Dictionary<int, ArrowConfig> OwnArrow = new Dictionary<int, ArrowConfig>();

    public Dictionary<int, ComConfig> OwnCom = new Dictionary<int, ComConfig>();

    public Dictionary<int, ChapterData> Chapters = new Dictionary<int, ChapterData>();

    public Dictionary<int, SignConfig> SignData = new Dictionary<int, SignConfig>();

    public Dictionary<int, HeroConfig> HeroData = new Dictionary<int, HeroConfig>();

}
