/*
 * Runs the free-coin section of the coin store. Its label and reward both come from the realNum of
 * the first CoinData entry, and a rewarded video grants that amount. The canvas is disabled while
 * a video plays and re-enabled only when Msg_VideoSuccess returns with the "coin" tag, so
 * unrelated video rewards leave it alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinLayer : MonoBehaviour
{
    public CanvasGroup canvas;
    public Text videoNum;
    public Button BtnVideo;
    void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_VideoSuccess", OnVideoSuccess);
    }

    void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_VideoSuccess", OnVideoSuccess);
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }
    // Update is called once per frame
    void Update()
    {

    }
    void Init()
    {
        // The free reward is always CoinData[0].realNum, the same entry whose amount is credited
        // in OnVideoSuccess.
        videoNum.text = GameData.GetInstance().CoinData[0].realNum.ToString();
        BtnVideo.interactable = true;
    }
    public void OnCLickVideo()
    {
        if (SDKManager.IsVedioAble())
        {
            // Input is blocked only when a video actually starts; the unavailable path leaves it
            // on and shows a tip instead.
            canvas.interactable = false;
            SDKManager.videoPos = "coin";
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
        // Every panel hears Msg_VideoSuccess; this tag check makes only videos started here pay
        // out coins and unlock the canvas.
        if (SDKManager.videoPos == "coin")
        {
            canvas.interactable = true;
            UserData.GetInstance().AddCoin(GameData.GetInstance().CoinData[0].realNum);
            Init();
            GameObject child = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            child.transform.SetParent(ManagerScene.CurScene.GetComponent<SceneBase>().UIRoot, false);
            child.GetComponent<TipsPanel>().txt = "You got " + GameData.GetInstance().CoinData[0].realNum + " coins!";
        }
    }
}
