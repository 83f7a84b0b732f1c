/*
 * Home screen controller that registers with the layer order manager and SDK scene tracking. Start
 * gates the super mode button on level 1001 being unlocked, and OnDestroy undoes each
 * registration. Buttons open overlay panels or send Msg_GoTo with a target name. A rewarded video
 * tagged "unlocksuper" unlocks super mode through the Msg_VideoSuccess message registered in
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewStart : MonoBehaviour,LayerOderInterface
{


    public Button daily;
    public Button SuperBtn;
    public GameObject Cover;
    public Text LuckyTime;

    GameObject dailyPanel;
    GameObject shopPanel;
    GameObject luckyPanel;
    // Use this for initialization
    void Start ()
    {
        SDKManager.HideNative();

        LayerOderManager.GetInstance().Push(this);
        SDKManager.EnterScene("HomeLayer");
        SDKManager.ShowBanner();
        if (UserData.GetInstance().IsSuperLevelUnlock(1001))
        {
            SuperBtn.interactable = true;
            Cover.SetActive(false);
        }
        else
        {
            SuperBtn.interactable = false;
            Cover.SetActive(true);
        }
        // The daily panel opens automatically only when today's sign-in is still pending and a
        // video can be played.
        if (!UserData.GetInstance().IsSignToday()&& SDKManager.IsVedioAble())
        {
            OnClickDaily();
        }
    }
    private void Awake()
    {
        // Registered in Awake, before Start, and removed in OnDestroy so a destroyed view is not
        // called back.
        MSGCenter.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
    }

    private void OnDestroy()
    {
        SDKManager.ExitScene("HomeLayer");
        MSGCenter.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
        LayerOderManager.GetInstance().Remove(this);
    }

    // Update is called once per frame
    void Update ()
    {
        // A zero timer shows an empty label instead of a formatted time.
        if (TimeManager.LuckyTime == 0)
        {
            LuckyTime.text = string.Empty;
        }
        else
        {
            LuckyTime.text = GameUtil.ConvertToTimeStr(TimeManager.LuckyTime);
        }

    }

    public void OnClickStart()
    {
        // Disabled so the daily panel cannot be opened while the scene change is pending.
        daily.interactable = false;
        MSGCenter.GetInstance().RunListener("Msg_GoTo", "map");

    }
    public void OnClickSuperStart()
    {
        daily.interactable = false;
        MSGCenter.GetInstance().RunListener("Msg_GoTo", "supermap");

    }

    public void OnClickCoinShop()
    {
        shopPanel = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/shopPanel")) as GameObject;
        shopPanel.transform.SetParent(this.transform.parent, false);
        // Panels share this view's parent and are moved to the last sibling so they draw above the
        // home screen.
        shopPanel.transform.SetAsLastSibling();
    }
    public void OnClickEquipShop()
    {
        shopPanel = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/shopPanel")) as GameObject;
        shopPanel.transform.SetParent(this.transform.parent, false);
        shopPanel.transform.SetAsLastSibling();
        // Same shop prefab as the coin shop, but with LayerIndex set to 2.
        shopPanel.GetComponent<shopPanel>().LayerIndex = 2;
    }

    public void OnClickVideoUnlock()
    {
        if (SDKManager.IsVedioAble())
        {
            // Tags the video so OnVideoSuccess can tell this unlock from other rewarded videos
            // that raise the same message.
            SDKManager.videoPos = "unlocksuper";
            SDKManager.PlayVedio();
        }
        else
        {
            GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            obj.transform.SetParent(this.transform.parent, false);
            obj.GetComponent<TipsPanel>().txt = "Video is not ready yet!";
        }
    }

    public void OnVideoSuccess(object data)
    {
        // Messages for other video positions are ignored here.
        if (SDKManager.videoPos == "unlocksuper")
        {
            UserData.GetInstance().UnlockSuperLevel(1001);
            SuperBtn.interactable = true;
            Cover.SetActive(false);
        }
    }

    public void OnBack()
    {
        MSGCenter.GetInstance().RunListener("Msg_GoTo", "init");
    }
    public void OnClickDaily()
    {
        dailyPanel = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/dailyPanel")) as GameObject;
        dailyPanel.transform.SetParent(this.transform.parent, false);
        dailyPanel.transform.SetAsLastSibling();
    }
    public void OnClickLucky()
    {
        luckyPanel = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/luckyPanel")) as GameObject;
        luckyPanel.transform.SetParent(this.transform.parent, false);
        luckyPanel.transform.SetAsLastSibling();
    }

    public void OnClickSetting()
    {
        GameObject settingPanel = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/settingPanel")) as GameObject;
        settingPanel.transform.SetParent(this.transform.parent, false);
        settingPanel.transform.SetAsLastSibling();
    }

}
