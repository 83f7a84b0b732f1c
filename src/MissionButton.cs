/*
 * Shows the mission button in one of three states, no mission, running or finished, and opens the
 * mission panel for it. Start reads the current mission, the two message listeners replace it, and
 * Refresh derives the state from the remaining time in UserData.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MissionButton : MonoBehaviour
{
	public GameObject CangetMission;
	public GameObject CangetReward;
	public GameObject Doing;
	public Text time;
	public GameObject progressObj;
	public Image progressImage;
	public Button self;

	/// <summary>
	/// Once true, Update stops refreshing until a message changes the mission.
	/// </summary>
	private bool complete;
	private int missionType;
	private int timeOffset;
	private DateTime lastTime;
	/// <summary>
	/// Counts unscaled time, so the refresh keeps going when Time.timeScale is 0.
	/// </summary>
	private float counter;

	void Awake()
	{
		MSGCenter.GetInstance().Register("Msg_GetMission", OnGetMission);
		MSGCenter.GetInstance().Register("Msg_CompleteMission", OnComplete);
	}

	void OnDestroy()
	{
		MSGCenter.GetInstance().Remove("Msg_GetMission", OnGetMission);
		MSGCenter.GetInstance().Remove("Msg_CompleteMission", OnComplete);
	}

	// Use this for initialization
	void Start()
	{
		missionType = UserData.GetInstance().GetCurMission();
		Refresh();
	}

	// Update is called once per frame
	void Update()
	{
		// A running mission's time is read again once a second.
		counter += Time.unscaledDeltaTime;
		if (missionType != 0 && !complete && counter >= 1)
		{
			counter = 0;
			Refresh();
		}
	}

	// No mission: take one. Running: time left and progress. Time up: get the reward.
	void Refresh()
	{
		timeOffset = UserData.GetInstance().GetMissionRemainTime();
		complete = missionType != 0 && timeOffset == 0;
		CangetMission.SetActive(missionType == 0);
		CangetReward.SetActive(complete);
		Doing.SetActive(missionType != 0 && !complete);
		if (Doing.activeSelf)
		{
			time.text = GameUtil.ConvertToTimeStr(timeOffset);
			// Example: a mission time of 600 with 150 left fills the bar to 1 - 150/600 = 0.75.
			progressImage.fillAmount = 1 - (float)timeOffset / GameData.GetInstance().MissionData[missionType].time;
		}
	}

	public void OnClickMission()
	{
		if (missionType == 0)
		{
			// With no mission a random one is offered in mode 1; a running or finished one is
			// shown in mode 2.
			int rand = UserData.GetInstance().RandMission();
			int mode = 1;
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/missionPanel")) as GameObject;
			obj.transform.SetParent(this.transform.parent.parent, false);
			obj.GetComponent<MissionPanel>().mode = mode;
			obj.GetComponent<MissionPanel>().curIndex = rand;
		}
		else
		{
			int index = missionType;
			int mode = 2;
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/missionPanel")) as GameObject;
			obj.transform.SetParent(this.transform.parent.parent, false);
			obj.GetComponent<MissionPanel>().mode = mode;
			obj.GetComponent<MissionPanel>().curIndex = index;
		}
	}

	public void OnComplete(object data)
	{
		missionType = 0;
		Refresh();
	}

	public void OnGetMission(object data)
	{
		// The message data must be a boxed int mission key; any other type throws here.
		missionType = (int)data;
		Refresh();
	}
}
