/*
 * Scene script for the shop. It marks its transform as the current scene and, on
 * Msg_PopCoinNotEnough, places a buy-coin panel under UIRoot.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneShop : SceneBase
{
	
	private void Awake()
	{
		ManagerScene.CurScene = this.transform;
        // Registered in Awake and removed in OnDestroy, so the popup is only available while this
        // scene object exists.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_PopCoinNotEnough", OnPopCoinNotEnough);
    }
    private void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_PopCoinNotEnough", OnPopCoinNotEnough);

    }

    void Start () 
	{

	}

	void Update () 
	{

	}

    

    void OnPopCoinNotEnough(object data)
    {
        string path = "prefab/ui/" + "buyCoinPanel";
        GameObject go = Instantiate(LoadingManager.GetInstance().GetObject(path)) as GameObject;
        // Passing false makes the panel take its layout from UIRoot instead of keeping its world
        // position.
        go.transform.SetParent(UIRoot, false);
    }

}
