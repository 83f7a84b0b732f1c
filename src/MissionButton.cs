using UnityEngine;
using System;
using UnityEngine.UI;

public class MissionButton : MonoBehaviour
{
	/// <summary>
	/// Button that opens MissionPanel, either to take a new mission or to finish the current one.
	/// </summary>
	public GameObject CangetMission;
	public GameObject CangetReward;
	public GameObject Doing;
	public Text time;
	public GameObject progressObj;
	public Image progressImage;
	public Button self;

	private bool complete;
	private int missionType;
	private int timeOffset;
	private DateTime lastTime;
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
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void OnClickMission()
	{
		// missionType 0 means no mission is held. Mode 1 offers a random mission, and mode 2 shows
		// the held one.
		if (missionType == 0)
		{
			int rand = UserData.GetInstance().RandMission();
			int mode = 1;
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/missionPanel")) as GameObject;
			// Parented two levels up so the panel sits outside the button's own container.
			obj.transform.SetParent(this.transform.parent.parent, false);
			obj.GetComponent<MissionPanel>().mode = mode;
			obj.GetComponent<MissionPanel>().curIndex = rand;
		}
		else
		{
			int rand = missionType;
			int mode = 2;
			GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/missionPanel")) as GameObject;
			obj.transform.SetParent(this.transform.parent.parent, false);
			obj.GetComponent<MissionPanel>().mode = mode;
			obj.GetComponent<MissionPanel>().curIndex = rand;
		}
	}

	public void OnComplete(object data)
	{
	}

	public void OnGetMission(object data)
	{
	}
}
