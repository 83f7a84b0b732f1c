/*
 * Shows a shop carousel of sight models. A coroutine loads the prefabs one at a time into sights
 * and adds ArrowAround to each one. The arrow buttons step index through the list, show one model,
 * and fill name, price, zoom and button states from GameData and UserData. Buying and a finished
 * video each unlock the sight with a different value, and Update shows the remaining time of an
 * owned sight every frame. Clear destroys the models when the panel is torn down.
 */
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class SightPanel : MonoBehaviour
{
    public CanvasGroup canvas;
	public Text Name;
	public Text Price;
    public Text RemainTime;
    public Text Desc;
	public GameObject Buy;
	public GameObject Equip;
	public GameObject Using;
    public GameObject Video;
	public Transform root;


	/// <summary>
	/// Non-null once LoadSights has started; OnEnable uses this to resume a load that was cut
	/// short.
	/// </summary>
	ResourceRequest req = null;
    List<GameObject> sights = new List<GameObject>();
	/// <summary>
	/// Runs from 1 to limite and keys miaozhunqiData. The model for it sits at sights[index - 1].
	/// </summary>
	int index = 1;
	/// <summary>
	/// Read once from GameShare.SightMax when the component is created.
	/// </summary>
	int limite = GameShare.SightMax;

    public void Awake()
    {
        // Stays subscribed while disabled; OnVideoSuccess acts only when videoPos is
        // "unlocksight".
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
    }
    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
        Clear();
    }

	void Start()
	{
        // Buttons stay off until every sight is loaded, so no click reaches RefreshSight or
        // RefreshUI too early.
        canvas.interactable = false;
        StartCoroutine(LoadSights());
    }

    IEnumerator LoadSights(){
		// Resumes from sights.Count, so a restart after OnEnable loads only the prefabs not yet
		// added.
		for (int i = sights.Count; i < limite; i++) {
            string path = "prefab/miaozhun/"+"maozhun_" + (i + 1);
            req = Resources.LoadAsync<Object>(path);
            yield return req;
            while (!req.isDone)
                yield return null;
            GameObject go = Instantiate(req.asset) as GameObject;
            // Each model gets an ArrowAround component when it is instantiated.
            go.AddComponent<ArrowAround>();
            go.transform.SetParent (root,true);
			// Every model starts hidden until RefreshSight picks one.
			go.SetActive (false);
			sights.Add(go);
		}


		Init ();
        canvas.interactable = true;

    }

    void Update()
    {
        // Runs every frame for the shown sight: unowned shows nothing; a positive lastTime is
        // formatted by GameUtil; zero shows nothing; a negative value shows "Forever".
        if (!UserData.GetInstance().HaveOwnSight(index))
        {
            RemainTime.text = string.Empty;

        }else
        {
            int time = (int)UserData.GetInstance().GetSightData(index).lastTime;
            if(time>0)
            {
                RemainTime.text = GameUtil.ConvertToTimeStr(time);

            }else if(time == 0)
            {
                RemainTime.text = string.Empty;
            }else
            {
                RemainTime.text = "Forever";
            }
        }

    }



    public void Init()
	{

		// Skipped until LoadSights has filled the list, and LoadSights then calls Init itself.
		if (sights.Count == 0) {
			return;
		}
		RefreshSight ();
		RefreshUI ();
	}

	public void OnClickLeft()
	{
		index--;
		// Wraps from 1 down to limite: with limite 4, index 1 becomes 0 and then 4.
		if (index == 0) {
			index = limite;
		}
		RefreshSight ();
		RefreshUI ();
	}

	public void OnClickRight()
	{
		index++;
		// Wraps past the end: with limite 4, index 4 becomes 5 and then 1.
		if (index == limite + 1) {
			index = 1;
		}
		RefreshSight ();
		RefreshUI ();

	}

	//判断属于哪一个
	public void RefreshSight()
	{
		// Turns on only sights[index - 1]: with index 2, sights[1] shows and every other model is
		// hidden.
		for (int i = 0; i < sights.Count; i++) {
			if (i + 1 == index) {
				sights [i].SetActive (true);
			} else {
				sights [i].SetActive (false);
			}
		}
	}

	public void RefreshUI()
	{
		// index keys miaozhunqiData directly, not as index - 1.
		Name.text = GameData.GetInstance ().miaozhunqiData [index].Name;
		Price.text = GameData.GetInstance ().miaozhunqiData [index].Price.ToString();
        Desc.text = "Zoom:  " + GameData.GetInstance().miaozhunqiData[index].zoom;

        // Not owned shows Buy and Video, owned but not equipped shows Equip, and equipped shows
        // Using.
        if (UserData.GetInstance().HaveOwnSight(index))
        {
            Video.SetActive(false);
            if (UserData.GetInstance().HaveEquipSight(index))
            {
                Equip.SetActive(false);
                Buy.SetActive(false);
                Using.SetActive(true);
            }
            else
            {
                Equip.SetActive(true);
                Buy.SetActive(false);
                Using.SetActive(false);
            }
        }
        else
        {
            Equip.SetActive(false);
            Buy.SetActive(true);
            Video.SetActive(true);
            Using.SetActive(false);
        }

	}

	public void Clear()
	{
		if (sights.Count == 0) {
			return;
		}
		// Destroys each instantiated model and empties the list, so Init and the refresh checks
		// then see zero models.
		for(int i = 0;i<sights.Count;i++){
			Destroy (sights [i]);
		}
		sights.Clear ();
	}

	public void HideSights()
	{
		if (sights.Count == 0)
			return;
		for(int i = 0;i<sights.Count;i++){
			// Unity's object check skips entries that have already been destroyed.
			if (sights [i]) {
				sights[i].SetActive(false);
			}
		}
	}

	public void OnDisable()
	{
		// Hides every model while the panel is off; OnEnable shows the current one again.
		if (sights != null && sights.Count != 0) {
			HideSights ();
		}
	}

	public void OnEnable()
	{
		if (sights != null && sights.Count != 0) {
			RefreshSight ();
		}
		// A load that stopped when the panel was hidden goes on from where it left off.
		if (req != null && sights.Count < limite) {
			StartCoroutine (LoadSights ());
		}
	}

	public void OnEquipClick()
	{
		UserData.GetInstance ().EquipSight (index);
		RefreshUI ();
		MicData data = new MicData ("equip", false);
		BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener("PLAY_EFFECT", data);
	}

	public void OnBuyClick()
	{
		// Nothing changes unless coins cover the price; on success the sight is unlocked, paid for
		// and equipped.
		if(UserData.GetInstance().GetCoin()>=GameData.GetInstance().miaozhunqiData[index].Price)
		{
			// The purchase passes -1 to UnlockSight, while the video path passes 3600.
			UserData.GetInstance ().UnlockSight (index,-1);
			UserData.GetInstance ().AddCoin (-GameData.GetInstance ().miaozhunqiData [index].Price);
			UserData.GetInstance ().EquipSight (index);
			RefreshUI ();
			MicData data = new MicData ("equip", false);
			BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener("PLAY_EFFECT", data);
		}else
		{
			// Too few coins sends layer 1, which switches the shop to its coin tab.
			BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener("Msg_ShopChangeLayer", 1);
		}
	}

    public void OnClickVideo()
    {
        if (SDKManager.IsVedioAble())
        {
            // Tags the video so that only this panel's OnVideoSuccess acts on the shared success
            // message.
            SDKManager.videoPos = "unlocksight";
            SDKManager.PlayVedio();
        }
        else
        {
            GameObject go = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            go.transform.SetParent(transform.parent, false);
            go.GetComponent<TipsPanel>().txt= "Video is not ready yet!";
        }
    }

    public void OnVideoSuccess(object data)
    {
        if (SDKManager.videoPos == "unlocksight")
        {
            // Unlocks the sight shown when the message arrives, passing 3600 instead of the -1
            // used by a purchase.
            UserData.GetInstance().UnlockSight(index, 3600);
            UserData.GetInstance().EquipSight(index);
            RefreshUI();
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", new MicData("equip", false));
        }
    }

}
