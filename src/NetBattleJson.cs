/*
 * Packs a userId and the results of each shot, with pull and release times, into JSON through
 * JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class NetBattleJson
{
    public string userId;
    public OneShotJson[] results;

    public string ToJson()
    {
        string s = JsonUtility.ToJson(this);
        return s;
    }
}

[System.Serializable]
public class OneShotJson
{
    public int result;
    public float beginPullTime;
    public float releaseTime;
}
