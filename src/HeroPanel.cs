/*
 * Shows a shop carousel of hero models. A coroutine loads the prefabs one at a time into the
 * heroes list. The left and right buttons step index through the list, show one model, and set the
 * name, price and button states from GameData and UserData. Buying, equipping and a finished video
 * each update UserData and then redraw the buttons. Init, RefreshHero and RefreshUI need the list
 * to be filled first, and Clear destroys the models when the panel is torn down.
 */
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class HeroPanel : MonoBehaviour
{
    public CanvasGroup canvas;
	public Text Name;
	public Text Price;
	public GameObject Buy;
	public GameObject Equip;
	public GameObject Using;
    public GameObject Video;
	public Transform root;


    /// <summary>
    /// Holds the most recent load request. It becomes non-null once LoadHeroes has started, and
    /// OnEnable uses that to tell a started load from one that never began.
    /// </summary>
    ResourceRequest req = null;
	List<GameObject> heroes = new List<GameObject>();
	/// <summary>
	/// Runs from 1 to limite and is used directly as the HeroData key. The model for it sits at
	/// heroes[index - 1], which is the prefab hero_(index).
	/// </summary>
	int index = 1;
	/// <summary>
	/// Read once from GameShare.HeroMax when the component is created.
	/// </summary>
	int limite = GameShare.HeroMax;

    public void Awake()
    {
        // Registered in Awake and removed in OnDestroy, so the handler stays subscribed while the
        // panel is disabled; OnVideoSuccess filters by SDKManager.videoPos.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
    }
    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
        Clear();
    }

	void Start()
	{
        // Buttons stay inert until every model is loaded, so no click reaches RefreshHero or
        // RefreshUI before heroes is full.
        canvas.interactable = false;
        StartCoroutine(LoadHeroes());
    }
	IEnumerator LoadHeroes(){
		// Starts at heroes.Count, so a resumed run fetches only the prefabs still missing; with
		// limite 5 and two models loaded, it loads hero_3 to hero_5.
		for (int i = heroes.Count; i < limite; i++) {
            string path = "prefab/hero/hero_" + (i + 1);

            req = Resources.LoadAsync<Object>(path);
            yield return req;
            // Yielding the request already waits for it; this loop is an extra check before
            // req.asset is read.
            while (!req.isDone)
                yield return null;
            GameObject go = Instantiate(req.asset) as GameObject;
			// Passing true keeps the model's world position while it moves under root.
			go.transform.SetParent (root,true);
			go.transform.localEulerAngles = new Vector3 (0f, 180f, 0f);
			// Every model starts hidden, and RefreshHero turns on the one to show.
			go.SetActive (false);
			heroes.Add(go);
		}


		Init ();
        canvas.interactable = true;
    }
	void Update()
	{
	}

	public void Init()
	{
		// shopPanel may call Init before loading ends. With no models yet it does nothing, and
		// LoadHeroes calls it again once all models are in.
		if (heroes.Count == 0)
			return;
		RefreshHero ();
		RefreshUI ();
	}

	public void OnClickLeft()
	{
		// Wraps from 1 down to limite: with limite 5, index 1 becomes 0 and then 5.
		index--;
		if (index == 0) {
			index = limite;
		}
		RefreshHero ();
		RefreshUI ();
	}

	public void OnClickRight()
	{
		index++;
		// Wraps past the end: with limite 5, index 5 becomes 6 and then 1.
		if (index == limite + 1) {
			index = 1;
		}
		RefreshHero ();
		RefreshUI ();
		
	}

	//判断属于哪一个
	public void RefreshHero()
	{
		// Turns on only heroes[index - 1]: with index 3, heroes[2] shows and every other model is
		// hidden.
		for (int i = 0; i < heroes.Count; i++) {
			if (i + 1 == index) {
				heroes [i].SetActive (true);
			} else {
				heroes [i].SetActive (false);
			}
		}
	}

	public void RefreshUI()
	{
		// index is used as the HeroData key unchanged, not as index - 1.
		Name.text = GameData.GetInstance ().HeroData [index].name;
		Price.text = GameData.GetInstance ().HeroData [index].price.ToString();
        // Three button states: not owned shows Buy and Video, owned but not equipped shows Equip,
        // and equipped shows Using.
        if (UserData.GetInstance().HavaOwnHero(index))
        {
            Video.SetActive(false);
            if (UserData.GetInstance().HaveEquipHero(index))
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
        }else
        {
            Equip.SetActive(false);
            Buy.SetActive(true);
            Video.SetActive(true);
            Using.SetActive(false);
        }
    }

	public void Clear()
	{
		if (heroes.Count == 0) {
			return;
		}
		for(int i = 0;i<heroes.Count;i++){
			// Destroys each model that LoadHeroes instantiated, then empties the list so later
			// calls find zero models.
			Destroy (heroes [i]);
		}
		heroes.Clear ();
	}

	public void HideHeroes()
	{
		if (heroes.Count == 0)
			return;
		for(int i = 0;i<heroes.Count;i++){
			// Unity's object check skips entries that have already been destroyed.
			if (heroes [i]) {
				heroes[i].SetActive(false);
			}
		}
	}

	public void OnDisable()
	{
		// Hides the models while the panel is off, and OnEnable turns the current one back on.
		if (heroes != null && heroes.Count != 0) {
			HideHeroes ();
		}
	}

	public void OnEnable()
	{
		if (heroes != null && heroes.Count != 0) {
			RefreshHero ();
		}
		// A load that stopped when the panel was hidden goes on from where it left off.
		if (req != null && heroes.Count < limite) {
			StartCoroutine (LoadHeroes ());
		}
	}

    public void OnClickVideo()
    {
        if(SDKManager.IsVedioAble())
        {
            // Tags the request so that OnVideoSuccess, listening to the shared Msg_VideoSuccess
            // message, unlocks a hero only for this video.
            SDKManager.videoPos = "unlockhero";
            SDKManager.PlayVedio();
        }else
        {
            // When no video is ready, a tips panel with a message is placed under this panel's
            // parent.
            GameObject go = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            go.transform.SetParent(transform.parent, false);
            go.GetComponent<TipsPanel>().txt = "Video is not ready yet!";
        }
    }

    public void OnVideoSuccess(object data)
    {
        if(SDKManager.videoPos=="unlockhero")
        {
            // Acts on whatever hero index points to when the message arrives; the hero is unlocked
            // and equipped for free.
            UserData.GetInstance().UnlockHero(index);
            UserData.GetInstance().EquipHero(index);
            RefreshUI();
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", new MicData("equip", false));
        }
    }

    public void OnEquipClick()
	{
		UserData.GetInstance ().EquipHero (index);
		RefreshUI ();
		MicData data = new MicData ("equip", false);
		BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener("PLAY_EFFECT", data);
	}

	public void OnBuyClick()
	{
		// Checks coins against the price before changing anything; on success the hero is
		// unlocked, its price is deducted and it is equipped, in that order.
		if(UserData.GetInstance().GetCoin()>=GameData.GetInstance().HeroData[index].price)
		{
			UserData.GetInstance ().UnlockHero (index);
			UserData.GetInstance ().AddCoin (-GameData.GetInstance ().HeroData [index].price);
			UserData.GetInstance ().EquipHero (index);
			RefreshUI ();
			MicData data = new MicData ("equip", false);
			BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener("PLAY_EFFECT", data);
		}else
		{
			// With too few coins, sends layer 1, which shopPanel.OnLayerChange turns into the coin
			// tab.
			BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener("Msg_ShopChangeLayer", 1);
		}
	}

}
