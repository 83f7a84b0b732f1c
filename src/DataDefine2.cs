/*
 * Extends DataDefine1 with a second LevelData dictionary, UnlockSuperLevels, created empty.
 */
using System.Collections.Generic;
using UnityEngine;


public class DataDefine2 : DataDefine1
{
    public Dictionary<int, LevelData> UnlockSuperLevels = new Dictionary<int, LevelData>();
}
