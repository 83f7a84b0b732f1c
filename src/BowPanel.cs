/*
 * Runs the bow shop page. A coroutine loads one bow prefab per slot, up to GameShare.BowMax, under
 * a shared rotate transform. A 1-based index picks which bow is visible and which config and
 * ownership state the buttons and labels reflect. Buying spends coins through UserData, while a
 * rewarded video grants a 3600-length unlock when Msg_VideoSuccess arrives tagged for bows.
 * Msg_ChangeBowTab is sent after loading and after every navigation. A static flag set elsewhere
 * can make the page advance one bow as soon as it is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BowPanel : MonoBehaviour
{
    /// <summary>
    /// One-shot request, consumed by Init, to move one slot right once loading is done.
    /// </summary>
    public static bool scroll2Next;
    public CanvasGroup canvas;
    public Text Name;
    public Text Price;
    public Text RemainTime;
    public Text Desc;
    public GameObject Buy;
    public GameObject Equip;
    public GameObject Using;
    public GameObject Video;
    public Transform rotate;
    private List<GameObject> bows = new List<GameObject>();
    /// <summary>
    /// 1-based selection. Bow slot n sits at list position n - 1.
    /// </summary>
    private int index = 1;
    private int limite = GameShare.BowMax;
    /// <summary>
    /// Null until the first load starts; OnEnable uses it to tell whether a load has begun.
    /// </summary>
    ResourceRequest req;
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
        // Buttons stay disabled until LoadBows has built every bow.
        canvas.interactable = false;
        // Places the parent of all bows at a fixed world position before any bow is attached to
        // it.
        rotate.position = new Vector3(0, -0.08f, -0.341f);
        StartCoroutine(LoadBows());
    }
    IEnumerator LoadBows()
    {
        // Starting at bows.Count lets a restarted load continue after the bows already built.
        for (int i = bows.Count; i < limite; i++)
        {
            // File names are 1-based, so i = 0 loads gong_1.
            string path = "prefab/bow/gong_" + (i + 1);
            req = Resources.LoadAsync(path);
            yield return req;
            while (!req.isDone)
            {
                yield return null;
            }
            GameObject go = Instantiate(req.asset) as GameObject;
            // Each bow gets zero local rotation, unit scale and a 0.4 forward offset under rotate,
            // so all bows share one pose.
            go.transform.SetParent(rotate, true);
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localPosition = new Vector3(0f, 0f, 0.4f);
            go.transform.localScale = Vector3.one;
            go.SetActive(false);
            bows.Add(go);
        }
        Init();
        // Sent once loading finishes, after Init, and again on each left or right click.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_ChangeBowTab", null);
        canvas.interactable = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Only the selected bow's remaining time is shown, and it is re-read every frame.
        if (!UserData.GetInstance().HaveOwnBow(index))
        {
            RemainTime.text = string.Empty;
        }
        else
        {
            // lastTime is truncated to int. A positive value shows as a time, zero shows nothing,
            // and a negative value shows "Forever".
            int remain = (int)UserData.GetInstance().GetBowData(index).lastTime;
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

    public void Init()
    {
        // Nothing to show until at least one bow has loaded.
        if (bows.Count == 0)
        {
            return;
        }
        RefreshBow();
        RefreshUI();
        // The flag is cleared before OnClickRight runs, so the advance happens once. Starting from
        // index 1, it lands on bow 2.
        if (scroll2Next)
        {
            scroll2Next = false;
            OnClickRight();
        }
    }

    public void OnClickLeft()
    {
        index--;
        // Wraps from the first bow to the last. With limite = 4, 1 becomes 0 and then 4.
        if (index == 0)
        {
            index = limite;
        }
        RefreshBow();
        RefreshUI();
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_ChangeBowTab", null);
    }

    public void OnClickRight()
    {
        index++;
        // Wraps from the last bow to the first. With limite = 4, 4 becomes 5 and then 1.
        if (index == limite + 1)
        {
            index = 1;
        }
        RefreshBow();
        RefreshUI();
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_ChangeBowTab", null);
    }

    public void RefreshBow()
    {
        for (int i = 0; i < bows.Count; i++)
        {
            // Activates the bow at list position index - 1 and hides the rest. It shows none while
            // the list is still shorter than index.
            if (i + 1 == index)
            {
                bows[i].SetActive(true);
            }
            else
            {
                bows[i].SetActive(false);
            }
        }
    }

    public void RefreshUI()
    {
        // bowData is read with the 1-based index directly.
        Name.text = GameData.GetInstance().bowData[index].Name;
        Price.text = GameData.GetInstance().bowData[index].Price.ToString();
        // Power is shown as a range in metres, for example "Range:  30 m" when Power is 30.
        Desc.text = "Range:  " + GameData.GetInstance().bowData[index].Power + " m";

        if (UserData.GetInstance().HaveOwnBow(index))
        {
            // Owned bows hide Video and show either Using, if equipped, or Equip.
            Video.SetActive(false);
            if (UserData.GetInstance().HaveEquipBow(index))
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
        if (bows.Count == 0)
        {
            return;
        }
        for (int i = 0; i < bows.Count; i++)
        {
            Destroy(bows[i]);
        }
        bows.Clear();
    }

    public void HideBows()
    {
        if (bows.Count == 0)
        {
            return;
        }
        for (int i = 0; i < bows.Count; i++)
        {
            // Destroyed entries test false in Unity and are skipped.
            if (bows[i])
            {
                bows[i].SetActive(false);
            }
        }
    }

    public void OnDisable()
    {
        // Bow models are hidden while the panel is off; OnEnable re-shows the current one.
        if (bows != null && bows.Count != 0)
        {
            HideBows();
        }
    }

    public void OnEnable()
    {
        if (bows != null && bows.Count != 0)
        {
            RefreshBow();
        }
        // A load that stopped when the panel was hidden goes on from where it left off.
        if (req != null && bows.Count < limite)
        {
            StartCoroutine(LoadBows());
        }
    }

    public void OnEquipClick()
    {
        UserData.GetInstance().EquipBow(index);
        RefreshUI();
        MicData data = new MicData("equip", false);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
    }

    public void OnBuyClick()
    {
        if (UserData.GetInstance().GetCoin() >= GameData.GetInstance().bowData[index].Price)
        {
            // A purchase passes -1 as the duration argument, while the video path passes 3600.
            UserData.GetInstance().UnlockBow(index, -1);
            // The price is taken by adding its negative.
            UserData.GetInstance().AddCoin(-GameData.GetInstance().bowData[index].Price);
            UserData.GetInstance().EquipBow(index);
            RefreshUI();
            MicData data = new MicData("equip", false);
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
        }
        else
        {
            // When coins fall short, Msg_ShopChangeLayer is sent with 1 instead of buying.
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_ShopChangeLayer", 1);
        }

    }

    public void OnClickVideo()
    {
        if (SDKManager.IsVedioAble())
        {
            // The tag routes the shared video-success message to this panel's handler alone.
            SDKManager.videoPos = "unlockbow";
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
        // Every Msg_VideoSuccess listener runs; only the "unlockbow" tag grants a bow here, and it
        // grants whichever bow is selected at that moment.
        if (SDKManager.videoPos == "unlockbow")
        {
            UserData.GetInstance().UnlockBow(index, 3600);
            UserData.GetInstance().EquipBow(index);
            RefreshUI();
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", new MicData("equip", false));
        }
    }
}
