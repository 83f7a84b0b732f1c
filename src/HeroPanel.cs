using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one hero model at a time, picked by a 1-based index, and switches the buy, equip, in-use
/// and video buttons to match that hero.
/// </summary>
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


    ResourceRequest req = null;
	List<GameObject> bows = new List<GameObject>();
	/// <summary>
	/// Runs from 1 to limite and is used directly as the HeroData key. The model for it sits at
	/// bows[index - 1], which is the prefab hero_(index).
	/// </summary>
	int index = 1;
	int limite = GameShare.HeroMax;

    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
    }
    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
        Clear();
    }

	void Start()
	{
        // Buttons stay inert until every model is loaded, so no click reaches RefreshBow or
        // RefreshUI before bows is full.
        canvas.interactable = false;
        StartCoroutine(LoadBows());
    }
	IEnumerator LoadBows(){
		for (int i = bows.Count; i < limite; i++) {
            string path = "prefab/hero/hero_" + (i + 1);

            // Prefabs load one after another, so list slot i always holds hero_(i + 1).
            req = Resources.LoadAsync<Object>(path);
            yield return req;
            while (!req.isDone)
                yield return null;
            GameObject go = Instantiate(req.asset) as GameObject;
			go.transform.SetParent (root,true);
			go.transform.localEulerAngles = new Vector3 (0f, 180f, 0f);
			go.SetActive (false);
			bows.Add(go);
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
		// LoadBows calls it again once all models are in.
		if (bows.Count == 0)
			return;
		RefreshBow ();
		RefreshUI ();
	}

	public void OnClickLeft()
	{
		// Wraps at the ends. With limite 5, Left from 1 goes to 5 and Right from 5 goes to 1.
		index--;
		if (index == 0) {
			index = limite;
		}
		RefreshBow ();
		RefreshUI ();
	}

	public void OnClickRight()
	{
		index++;
		if (index == limite + 1) {
			index = 1;
		}
		RefreshBow ();
		RefreshUI ();
		
	}

	//判断属于哪一个
	public void RefreshBow()
	{
		for (int i = 0; i < bows.Count; i++) {
			if (i + 1 == index) {
				bows [i].SetActive (true);
			} else {
				bows [i].SetActive (false);
			}
		}
	}

	public void RefreshUI()
	{
		Name.text = GameData.GetInstance ().HeroData [index].name;
		Price.text = GameData.GetInstance ().HeroData [index].price.ToString();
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
		if (bows.Count == 0) {
			return;
		}
		for(int i = 0;i<bows.Count;i++){
			Destroy (bows [i]);
		}
		bows.Clear ();
	}

	public void HideBows()
	{
		if (bows.Count == 0)
			return;
		for(int i = 0;i<bows.Count;i++){
			if (bows [i]) {
				bows[i].SetActive(false);
			}
		}
	}

	public void OnDisable()
	{
		if (bows != null && bows.Count != 0) {
			HideBows ();
		}
	}

	public void OnEnable()
	{
		if (bows != null && bows.Count != 0) {
			RefreshBow ();
		}
		// A load that stopped when the panel was hidden goes on from where it left off.
		if (req != null && bows.Count < limite) {
			StartCoroutine (LoadBows ());
		}
	}

    public void OnClickVideo()
    {
        if(SDKManager.IsVedioAble())
        {
            SDKManager.videoPos = "unlockhero";
            SDKManager.PlayVedio();
        }else
        {
            GameObject go = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            go.transform.SetParent(transform.parent, false);
            go.GetComponent<TipsPanel>().txt = "Video is not ready yet!";
        }
    }

    public void OnVideoSuccess(object data)
    {
        // Every panel registered for Msg_VideoSuccess receives it. videoPos marks which panel
        // asked for the video, so only a hero request unlocks a hero.
        if(SDKManager.videoPos=="unlockhero")
        {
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
		// Short of coins, the player is sent to layer 1, which shopPanel treats as the coin layer.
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
			BaseAllSceneSingleton<MSGCenter>.GetInstance ().RunListener("Msg_ShopChangeLayer", 1);
		}
	}

}
