using UnityEngine;

// State shared across the battle and the campaign maps, and the content maxima of the config data.
public class GameShare
{
    public static int CurMode = 1; // 1 normal campaign, 2 super campaign
    public static int CurGrade;
    public static Target CurTarget;
    public static Gift CurGift;
    public static GameObject Hand;
    public static Breath HandBreath;
    public static bool HitCollider;
    public static bool HitCover;
    public static float moveSpeed = 1;

    public const int BowMax = 5;
    public const int ArrowMax = 5;
    public const int SightMax = 4;
    public const int HeroMax = 2;
    public const int LevelMax = 15;
    public const int SuperLevelMax = 5;
}
