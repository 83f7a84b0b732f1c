/*
 * Serializable flat form of DataDefine1 for JsonUtility, which cannot serialize Dictionary, so
 * owned collections become arrays.
 */
using UnityEngine;

[System.Serializable]
public class DataNetJson
{
    public int Coin;

    public int EquipBow;
    public int EquipArrow;
    public int EquipSight;
    public bool Miaozhun;
    public int EquipHero;

    public int[] OwnGong;
    public int[] OwnArrow;
    public int[] OwnSight;
    public LevelData [] UnlockLevels;
    public int[] SignData;

    public int[] HeroData;

}
