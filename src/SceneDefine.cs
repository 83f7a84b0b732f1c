/*
 * Scene and view keys; all of them except Scene_Loading are keys that LoadingManager fills in
 * loadData.
 */
using UnityEngine;

public class SceneDefine
{
    //游戏初始化场景
    public const string Scene_Init = "init";
    //游戏进入场景
    public const string Scene_Start = "start";
    //地图场景
    public const string Scene_Map = "map";
    //超级地图场景
    public const string Scene_SuperMap = "supermap";
    //战斗场景
    public const string Scene_Battle = "game";

    //加载场景
    public const string Scene_Loading = "loading";
}
