/*
 * Draws one level button on the map and routes its clicks. SetLevel loads the level's config from
 * Resources and, when the level is unlocked, its saved progress, then Init shows either the locked
 * look or the current, passed or special look with up to three stars. Init does nothing until
 * config is set, and Start calls it again after wiring the buttons. Clicks on an open level
 * broadcast the level id, and clicks on a lock show a video or tips panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageButton : MonoBehaviour {

	private LevelData data;
	private LevelInfo config;

	public Text LevelTxt;
	public GameObject Current;
	public GameObject Passed;
	public GameObject Special;
	public GameObject LockLevel;
	public GameObject Lock;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	
	public Sprite videoSprite;

	/// <summary>
	/// Starts false and SetLevel only sets it true, so a button whose level isn't unlocked takes
	/// the locked branch.
	/// </summary>
	private bool unlock = false;


	// Use this for initialization
	void Start () {
		Current.GetComponent<Button> ().onClick.AddListener (OnClickLevel);
		Passed.GetComponent<Button> ().onClick.AddListener (OnClickLevel);
		Special.GetComponent<Button> ().onClick.AddListener (OnClickLevel);
		LockLevel.GetComponent<Button> ().onClick.AddListener (OnClickLock);

		Init ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init()
	{
		// Covers Start running before SetLevel has supplied a config.
		if (Current == null || config == null) {
			return ;
		}

		if (unlock) {
			Lock.SetActive(false);
			LockLevel.SetActive(false);
			LevelTxt.gameObject.SetActive(true);

			if(GameShare.CurMode == 1)
			{
				LevelTxt.text = config.levelId.ToString ();
				
				// In normal mode every fifth level (5, 10, 15) uses the Special look even when it
				// is the current level.
				if(config.levelId % 5 == 0)
				{
					Current.SetActive(false);
					Passed.SetActive(false);
					Special.SetActive(true);
				}
				else if ( UserData.GetInstance().IsCurentLevel ( config.levelId ) )
				{
					Current.SetActive(true);
					Passed.SetActive(false);
					Special.SetActive(false);
				}else{
					Current.SetActive(false);
					Passed.SetActive(true);
					Special.SetActive(false);
				}
			}else{
				// Super levels carry ids from 1001 up, so id 1007 is labelled 7.
				LevelTxt.text = (config.levelId-1000).ToString ();
				
				if ( UserData.GetInstance().IsCurentLevel ( config.levelId ) )
				{
					Current.SetActive(true);
					Passed.SetActive(false);
					Special.SetActive(false);
				}else{
					Current.SetActive(false);
					Passed.SetActive(true);
					Special.SetActive(false);
				}
			}

			// Lights as many stars as data.Star: a value of 2 shows star1 and star2 and hides
			// star3.
			if(data.Star >= 1)
			{
				star1.SetActive(true);
			}else{
				star1.SetActive(false);
			}
			
			if(data.Star >= 2)
			{
				star2.SetActive(true);
			}else{
				star2.SetActive(false);
			}
			
			if(data.Star >= 3)
			{
				star3.SetActive(true);
			}else{
				star3.SetActive(false);
			}

		} else {
			Current.SetActive(false);
			Passed.SetActive(false);
			Special.SetActive(false);

			Lock.SetActive(true);
			LockLevel.SetActive(true);

			star1.SetActive(false);
			star2.SetActive(false);
			star3.SetActive(false);

			LevelTxt.gameObject.SetActive(false);

			// When IsCurentLevelNext holds for this level, the lock shows videoSprite at its
			// native size.
			if(UserData.GetInstance().IsCurentLevelNext(config.levelId))
			{
				Image img = Lock.GetComponent<Image>();
				img.sprite = videoSprite;
				img.SetNativeSize();
			}
		}
	}


	public void OnClickLevel()
	{
		// Listeners get the raw level id, including the 1000 offset for super levels.
		BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_ClickStageButton",config.levelId);
	}
	
	public void OnClickLock()
	{
		if(GameShare.CurMode == 1)
		{
			// If the previous level is open, a video is offered. With stars on that level, the
			// text asks for config.unlockStar stars; otherwise it asks to pass that level first.
			// Example: level 8 is locked and level 7 is open with 0 stars, so the pass-first text
			// is shown.
			if ( UserData.GetInstance().IsLevelUnlock( config.levelId -1 )  )
			{
				GameObject vp = GameObject.Instantiate (LoadingManager.GetInstance().GetObject("prefab/ui/videoPanel")as GameObject);
				vp.transform.SetParent (ManagerScene.CurScene.GetComponent<SceneBase> ().UIRoot, false);
				LevelData lastLevel = UserData.GetInstance().GetLevelInfo(config.levelId-1);
				if(lastLevel.Star > 0)
				{
					vp.GetComponent<VideoPanel>().txt = "You need " + config.unlockStar +" stars or watch a video to unlock this level!";
				}else{
					vp.GetComponent<VideoPanel>().txt = "You must pass last level first or watch a video!";
				}
			
			} else {
				// The previous level is still locked, so only a tips panel appears, with no video
				// option.
				GameObject tp = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui/tipsPanel")as GameObject);
				tp.transform.SetParent (ManagerScene.CurScene.GetComponent<SceneBase> ().UIRoot, false);
				tp.GetComponent<TipsPanel>().txt = "You must pass last level first!";
			}
		}else{
			// Same flow for super levels, where levelId-1, such as 1007, is the previous super
			// level.
			if ( UserData.GetInstance().IsSuperLevelUnlock( config.levelId -1 )  )
			{
				GameObject vp = GameObject.Instantiate (LoadingManager.GetInstance().GetObject("prefab/ui/videoPanel")as GameObject);
				vp.transform.SetParent (ManagerScene.CurScene.GetComponent<SceneBase> ().UIRoot, false);

				if(UserData.GetInstance().GetSuperLevelInfo(config.levelId-1).Star > 0)
				{
					vp.GetComponent<VideoPanel>().txt = "You need " + config.unlockStar +" stars or watch a video to unlock this level!";
				}else{
					vp.GetComponent<VideoPanel>().txt = "You must pass last level first or watch a video!";
				}
				
			} else {
				GameObject tp = GameObject.Instantiate (LoadingManager.GetInstance ().GetObject ("prefab/ui/tipsPanel")as GameObject);
				tp.transform.SetParent (ManagerScene.CurScene.GetComponent<SceneBase> ().UIRoot, false);
				tp.GetComponent<TipsPanel>().txt = "You must pass last level first!";
			}
		}
	}
	
	public void SetData(LevelData d)
	{
		data = d;
	}
	
	public void SetConfig(LevelInfo d)
	{
		config = d;
	}
	
	public void SetLevel(int level)
	{
		if (GameShare.CurMode == 1) {
						// Mode 1 reads levels/level_N, and any other mode reads
						// superlevels/level_N; in super mode the level arrives with its 1000
						// offset.
						config = Resources.Load ("levels/level_" + level) as LevelInfo;
			
				if (UserData.GetInstance ().IsLevelUnlock (level)) {
						unlock = true;
						data = UserData.GetInstance ().GetLevelInfo (level);
				}
		
		} else {
			config = Resources.Load ("superlevels/level_" + level) as LevelInfo;
			
			if (UserData.GetInstance ().IsSuperLevelUnlock (level)) {
				unlock = true;
				data = UserData.GetInstance ().GetSuperLevelInfo (level);
			}
		}

		Init ();
	}
}
