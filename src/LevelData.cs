/*
 * LevelData stores one level's progress and is serializable for JsonUtility; ChapterData groups
 * levels into an int-keyed dictionary under a chapter number and name.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public struct LevelData
{
    public int id, Level, Star, Score;
    public bool Metal, OneComplete, TwoComplete, ThreeComplete;
    public string lastTime;
    public LevelData(int i, int l, int s, int sc, bool m)
    {
        id = i;
        Level = l;
        Star = s;
        Score = sc;
        Metal = m;
        OneComplete = false;
        TwoComplete = false;
        ThreeComplete = false;
        lastTime = string.Empty;
    }
}

public struct ChapterData
{
    public int Chapter;
    public string Name;
    public Dictionary<int, LevelData> Levels;
    public ChapterData(int c, string name)
    {
        Chapter = c;
        Name = name;
        // default(ChapterData) skips this constructor and leaves Levels null; copies of a
        // ChapterData share one dictionary.
        Levels = new Dictionary<int, LevelData>();
    }
}
