/*
 * Sets up the super-mode map scene. Awake sets GameShare.CurMode to 2, which StageButton and the
 * map views read to pick super levels. It also caps the frame rate and subscribes to the
 * coin-shortage message until OnDestroy. Start records the scene and requests the menu music.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneSuperMap : SceneBase {

	private GameObject cj;
	
	void Awake()
	{
		GameShare.CurMode = 2;

		if (Application.platform == RuntimePlatform.Android) {
			Application.targetFrameRate = 30;
		} else {
			Application.targetFrameRate = 40;
		}

		BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_PopCoinNotEnough",OnPopCoinNotEnough );
	}
	
	void OnDestroy()
	{
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_PopCoinNotEnough",OnPopCoinNotEnough );
	}
	
	// Use this for initialization
	void Start () {
		ManagerScene.CurScene = transform;
		
		MicData mic = new MicData ("BGmenu",true);
		BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_BGM",mic);
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// A new buy-coin panel is created under UIRoot for every coin-shortage message.
	/// </summary>
	private void OnPopCoinNotEnough(object data)
	{
		string path = "prefab/ui/" + "buyCoinPanel";
		GameObject panel = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject (path)as GameObject);
		panel.transform.SetParent (UIRoot, false);
	}
	
}
