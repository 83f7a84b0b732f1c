/*
 * Runs the shop page where the player browses, buys, equips or rents arrows. A coroutine loads one
 * arrow prefab per slot from Resources, up to GameShare.ArrowMax. Each copy is hidden until it is
 * selected, and the panel's buttons stay disabled until every copy exists. Left and right clicks
 * move a 1-based index around the slots. RefreshArrow then shows the matching model and RefreshUI
 * reads that slot's config and ownership to pick which of Buy, Video, Equip and Using to show.
 * Coins are spent through UserData, and a rewarded video grants a timed unlock once the shared
 * Msg_VideoSuccess message comes back tagged for arrows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ArrowPanel : MonoBehaviour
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
    /// Loaded arrow instances; list position i holds slot i + 1.
    /// </summary>
    private List<GameObject> arrows = new List<GameObject>();
    /// <summary>
    /// 1-based selection shared by every method here; it runs from 1 to limite.
    /// </summary>
    private int index = 1;
    private int limite = GameShare.ArrowMax;
    /// <summary>
    /// Stays null until the first load starts, which tells OnEnable whether a load has ever begun.
    /// </summary>
    ResourceRequest req;
    public void Awake()
    {
        // Registered in Awake so a video result is received even while the panel is inactive; it
        // is removed again in OnDestroy.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
    }
    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
        Clear();
    }

    // Use this for initialization
    void Start()
    {
        // Keeps clicks off until LoadArrows has built every arrow and called Init.
        canvas.interactable = false;
        StartCoroutine(LoadArrows());
    }

    IEnumerator LoadArrows()
    {
        // Starting at arrows.Count lets a restarted coroutine skip arrows already built, so a
        // resumed load continues from the first missing slot.
        for (int i = arrows.Count; i < limite; i++)
        {
            // The file name is 1-based, so slot i = 0 loads jian_1.
            string path = "prefab/arrow/jian_" + (i + 1);
            req = Resources.LoadAsync(path);
            yield return req;
            while (!req.isDone)
            {
                yield return null;
            }
            // ArrowAround spins the copy 3 degrees per frame around its own z axis.
            GameObject go = Instantiate(req.asset) as GameObject;
            go.layer = LayerMask.NameToLayer("shop");
            go.AddComponent<ArrowAround>();
            // Passing true keeps the prefab's world position when it is parented under root.
            go.transform.SetParent(root, true);
            go.SetActive(false);
            arrows.Add(go);
        }
        // Init and the re-enabled canvas run only after all limite arrows exist.
        Init();
        canvas.interactable = true;
    }
    // Update is called once per frame
    void Update()
    {
        // Each frame the remaining time is shown for the selected arrow only.
        if (!UserData.GetInstance().HaveOwnArrow(index))
        {
            RemainTime.text = string.Empty;
        }
        else
        {
            // lastTime is cast to int. A positive value is formatted as a time, zero clears the
            // text, and a negative value reads "Forever".
            int remain = (int)UserData.GetInstance().GetArrowData(index).lastTime;
            if (remain > 0)
            {
                RemainTime.text = GameUtil.ConvertToTimeStr(remain);
            }
            else if (remain == 0)
            {
                RemainTime.text = string.Empty;
            }
            else
            {
                RemainTime.text = "Forever";
            }
        }
    }

    /// <summary>
    /// Does nothing until at least one arrow is loaded.
    /// </summary>
    public void Init()
    {
        if (arrows.Count == 0)
        {
            return;
        }
        RefreshArrow();
        RefreshUI();
    }

    public void OnClickLeft()
    {
        index--;
        // Wraps below the first slot. With limite = 5, index 1 becomes 0 and then 5.
        if (index == 0)
        {
            index = limite;
        }
        RefreshArrow();
        RefreshUI();
    }

    public void OnClickRight()
    {
        index++;
        // Wraps past the last slot. With limite = 5, index 5 becomes 6 and then 1.
        if (index == limite + 1)
        {
            index = 1;
        }
        RefreshArrow();
        RefreshUI();
    }

    public void RefreshArrow()
    {
        for (int i = 0; i < arrows.Count; i++)
        {
            // Only the model at list position index - 1 is shown. If the list is still shorter
            // than index, no model is shown.
            if (i + 1 == index)
            {
                arrows[i].SetActive(true);
            }
            else
            {
                arrows[i].SetActive(false);
            }
        }
    }

    public void RefreshUI()
    {
        // Config is looked up by the 1-based index itself, not by list position.
        Name.text = GameData.GetInstance().arrowData[index].Name;
        Price.text = GameData.GetInstance().arrowData[index].Price.ToString();
        // P1 shows Defend as a percentage with one decimal, so 0.25 becomes 25.0 followed by a
        // percent sign.
        Desc.text = "Anti-wind:  " + string.Format("{0:P1}", GameData.GetInstance().arrowData[index].Defend);

        if (UserData.GetInstance().HaveOwnArrow(index))
        {
            // An owned arrow never shows Video. It shows Using if it is equipped and Equip if it
            // is not.
            Video.SetActive(false);
            if (UserData.GetInstance().HaveEquipArrow(index))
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
        if (arrows.Count == 0)
        {
            return;
        }
        for (int i = 0; i < arrows.Count; i++)
        {
            Destroy(arrows[i]);
        }
        arrows.Clear();
    }

    public void HideArrows()
    {
        if (arrows.Count == 0)
        {
            return;
        }
        for (int i = 0; i < arrows.Count; i++)
        {
            // Unity's object truth test skips entries that were already destroyed.
            if (arrows[i])
            {
                arrows[i].SetActive(false);
            }
        }
    }

    public void OnDisable()
    {
        // Hides the models while the panel is disabled; OnEnable shows the selected one again.
        if (arrows != null && arrows.Count != 0)
        {
            HideArrows();
        }
    }

    public void OnEnable()
    {
        if (arrows != null && arrows.Count != 0)
        {
            RefreshArrow();
        }
        // A load that stopped when the panel was hidden goes on from where it left off.
        if (req != null && arrows.Count < limite)
        {
            StartCoroutine(LoadArrows());
        }
    }

    public void OnEquipClick()
    {
        UserData.GetInstance().EquipArrow(index);
        RefreshUI();
        MicData data = new MicData("equip", false);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
    }

    public void OnBuyClick()
    {
        if (UserData.GetInstance().GetCoin() >= GameData.GetInstance().arrowData[index].Price)
        {
            // A purchase passes -1 as the second argument, while a video unlock passes 3600.
            // Update shows "Forever" when lastTime is negative.
            UserData.GetInstance().UnlockArrow(index, -1);
            // Coins are taken by adding the negated price.
            UserData.GetInstance().AddCoin(-GameData.GetInstance().arrowData[index].Price);
            UserData.GetInstance().EquipArrow(index);
            RefreshUI();
            MicData data = new MicData("equip", false);
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
        }
        else
        {
            // When the player is short of coins, Msg_ShopChangeLayer is sent with argument 1
            // instead.
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_ShopChangeLayer", 1);
        }
    }

    public void OnClickVideo()
    {
        if (SDKManager.IsVedioAble())
        {
            // Tags the video so that only this handler acts on the shared success message; other
            // listeners check for their own tag.
            SDKManager.videoPos = "unlockarrow";
            SDKManager.PlayVedio();
        }
        else
        {
            GameObject child = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            child.transform.SetParent(transform.parent, false);
            child.GetComponent<TipsPanel>().txt = "Video is not ready yet!";
        }
    }

    public void OnVideoSuccess(object data)
    {
        // Every listener of Msg_VideoSuccess is called, and this check limits the reward to videos
        // started here. The arrow unlocked is the one selected when the message arrives.
        if (SDKManager.videoPos == "unlockarrow")
        {
            UserData.GetInstance().UnlockArrow(index, 3600);
            UserData.GetInstance().EquipArrow(index);
            RefreshUI();
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", new MicData("equip", false));
        }
    }
}
