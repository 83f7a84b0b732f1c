/*
 * Holds one level's tuning as a ScriptableObject asset. GameConfig.config points at it, Reset
 * copies arrowNum and moveSpeed into the run, and each task pairs a type with a target count.
 */
using UnityEngine;

// One level's settings: levels/level_N and superlevels/level_100N assets.
public class LevelInfo : ScriptableObject
{
    public int levelId;
    public float TargetDistance;
    public float WindMax;
    public float handSpeed;
    public float shakeSpeed;
    public int taskOneScore;
    public int taskTwoType;
    public int taskTwoNum;
    public int taskThreeType;
    public int taskThreeNum;
    public int unlockStar;
    public int arrowNum;
    public string scene;
    public string target;
    public bool special;
    public float moveSpeed;
    public int coin;
}
