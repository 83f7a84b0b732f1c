/*
 * Runs the super-mode level map, mirroring the normal map but with level ids offset by 1000 and
 * super-level save data. Awake subscribes to stage-click, start-game and video-success messages;
 * OnDestroy removes them, its LayerOderManager entry and the SDK scene mark. Start may open a
 * delayed stage or shop panel, labels each LevelRoot child with its super level, scrolls to the
 * furthest unlocked one and registers itself. Clicks on open levels load superlevels config into
 * GameConfig and open the stage panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ViewSuperMap : MonoBehaviour, LayerOderInterface{
	/// <summary>
	/// Static flags that open the stage panel or equip shop on the next map visit. Start clears the one
	/// it uses; if both are 1, the stage panel wins.
	/// </summary>
	public static int popStageInfo = 0;
	public static int popShopEquip = 0;
	
	public Transform LevelRoot;
	
	public CanvasGroup canvas;
	
	public ScrollRect rect;
	// Use this for initialization
	public void Awake () {
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ClickStageButton",OnStageButtonClick);
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_StartGame",OnStartGame);
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess",OnVideoSuccess);
	}
	
	public void OnDestroy()
	{
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ClickStageButton",OnStageButtonClick);
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_StartGame",OnStartGame);
		BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess",OnVideoSuccess);
		LayerOderManager.GetInstance ().Remove (this);
		
		// ExitScene pairs with the EnterScene call at the end of Start.
		SDKManager.ExitScene("MapLayer");
	}
	
	// Use this for initialization
	void Start () {
		
		if(popStageInfo == 1){
			popStageInfo = 0;
			// Both flags are statics and outlive scene loads; clearing here makes each request
			// fire once.
			canvas.interactable = false;
			StartCoroutine(DelayStageInfo());
		}else if(popShopEquip == 1){
			popShopEquip = 0;
			canvas.interactable = false;
			StartCoroutine(DelayShopEquip());
		}
		
		Init ();
		
		LayerOderManager.GetInstance ().Push (this);
		SDKManager.EnterScene("MapLayer");
	}
	
	private void Init()
	{
		int childs = LevelRoot.childCount;
		Transform child = null;
		
		float pos = 0;
		int unlockLevelNum = UserData.GetInstance().GetUnlockSuperLevelNum();
		for (int i=0; i<childs; i++) {
			child = LevelRoot.GetChild(i);
			StageButton sb = child.GetComponent<StageButton> ();
			// Child i holds super level 1000+i+1, so child 0 is 1001.
			sb.SetLevel (1000 + i+1);

			//归位
			if(i+1==unlockLevelNum){
				
				// The divisor here is 5800: world x 1080 gives (1080-500)/5800 = 0.1. Values below
				// 0 clamp to 0, and pos stays 0 when no child matches.
				pos = (child.position.x - 500)/5800;
				
				pos = pos <0 ? 0 : pos;
			}
		}
		
		rect.horizontalNormalizedPosition = pos;
	}
	
	public void OnVideoSuccess(object data)
	{
		if(SDKManager.videoPos == "unlocklevel")
		{
			// The count excludes the offset, so with 3 unlocked, level 1004 is unlocked now.
			int unlockLevelNum = UserData.GetInstance().GetUnlockSuperLevelNum();
			UserData.GetInstance().UnlockSuperLevel(1000 + unlockLevelNum + 1);
			
			// Child unlockLevelNum is the newly unlocked level. The child after it is redrawn so
			// it picks up the video lock, when there is one.
			Transform child = LevelRoot.GetChild(unlockLevelNum);
			StageButton sb = child.GetComponent<StageButton> ();
			// With 3 unlocked, child 3 becomes 1004 and child 4, if present, becomes 1005, which
			// may now show the video lock.
			sb.SetLevel (1000 + unlockLevelNum + 1);
			
			if(unlockLevelNum + 1 < LevelRoot.childCount)
			{
				Transform child2 = LevelRoot.GetChild(unlockLevelNum + 1);
				StageButton sb2 = child2.GetComponent<StageButton> ();
				sb2.SetLevel (1000 + unlockLevelNum + 2);
			}
		}
	}
	
	public void OnBack()
	{
		// Back goes to the start screen through Msg_GoTo.
		OnClickBack ();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void OnClickBack()
	{
		BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo","start");
	}
	
	public void OnClickCoinShop()
	{
		GameObject panel = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui/" + "shopPanel")as GameObject);
		panel.transform.SetParent (transform.parent, false);
		panel.transform.SetAsLastSibling ();
	}
	
	public void OnClickEquipShop()
	{
		GameObject panel = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui/" + "shopPanel")as GameObject);
		panel.transform.SetParent (transform.parent, false);
		panel.transform.SetAsLastSibling ();
		
		// The equip shop is the coin shop prefab with LayerIndex 2.
		panel.GetComponent<shopPanel>().LayerIndex = 2;
	}
	
	public void OnClickSetting()
	{
		GameObject panel = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui/" + "settingPanel")as GameObject);
		panel.transform.SetParent (transform.parent, false);
		panel.transform.SetAsLastSibling ();
	}
	
	public void OnStageButtonClick(object data)
	{
		int lid = (int)data;
		
		// The unlock check uses the full id, such as 1004; GameData.test lets locked levels
		// through.
		if ( ! UserData.GetInstance().IsSuperLevelUnlock(lid) && !GameData.test)
		{
			return ;
		}
		
		
		GameConfig.GetInstance().LevelId = lid;
		GameConfig.GetInstance().data = UserData.GetInstance().GetSuperLevelInfo(GameConfig.GetInstance().LevelId);
		// Config comes from superlevels/, and GameConfig is filled before the panel so StageInfo
		// shows this level's tasks.
		GameConfig.config = Resources.Load("superlevels/level_" + lid) as LevelInfo;
		GameObject panel = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui/" + "stageinfoPanel")as GameObject);
		panel.transform.SetParent (transform.parent, false);
		// Added last among siblings so it covers the map.
		panel.transform.SetAsLastSibling ();
	}
	
	public void OnStartGame(object data)
	{
		BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_GoTo","game");
	}
	
	public IEnumerator DelayStageInfo() {
		
		yield return new WaitForSeconds(0.26f);
		
		// The concatenation yields prefab/ui/stageinfoPanel, the same prefab a click opens.
		GameObject panel = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui" + "/stageinfoPanel")as GameObject);
		panel.transform.SetParent (transform.parent, false);
		panel.transform.SetAsLastSibling ();
		
		// Restores the interaction Start turned off.
		canvas.interactable = true;
	}
	
	public IEnumerator DelayShopEquip() {
		
		yield return new WaitForSeconds(0.26f);
		
		GameObject spanel = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui/" + "shopPanel")as GameObject);
		spanel.transform.SetParent (transform.parent, false);
		spanel.transform.SetAsLastSibling ();
		
		spanel.GetComponent<shopPanel>().LayerIndex = 2;
		
		if(GameConfig.config.levelId == 14)
		{
			BowPanel.scroll2Next = true;
		}
		
		canvas.interactable = true;
	}
}
