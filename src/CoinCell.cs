/*
 * Shows one coin pack in the store and carries out its purchase. The pack's config comes from
 * GameData.CoinData at this cell's Index. Buy disables the cell and calls the store for the
 * platform. The shared pay messages are filtered by product id, so only the cell that matches
 * credits coins or reports failure, and either outcome re-enables input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CoinCell : MonoBehaviour
{
    /// <summary>
    /// Position in GameData.CoinData, read once in Start.
    /// </summary>
    public int Index;
    public Text Price;
    public Text OriginNum;
    public Text RealNum;
    public CanvasGroup canvas;
    public RectTransform line;
    private CoinConfig config;

    void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_PaySuccess", OnPaySuccess);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_PayFaild", OnPayFail);
    }

    void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_PaySuccess", OnPaySuccess);
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_PayFaild", OnPayFail);
    }


    // Use this for initialization
    void Start()
    {
        config = GameData.GetInstance().CoinData[Index];
        Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Init()
    {
        // Price uses two decimals after a dollar sign, so 0.99 shows as "$0.99". The counts are
        // grouped, so 12000 shows as 12,000 under a comma-grouping culture.
        Price.text = "$" + string.Format("{0:F2}", config.price);
        OriginNum.text = string.Format("{0:N0}", config.originNum);
        RealNum.text = string.Format("{0:N0}", config.realNum);
        StartCoroutine(SetLineWidth());
    }

    IEnumerator SetLineWidth()
    {
        // Waits until the end of the frame so the text's RectTransform has its laid-out size
        // before that width is read.
        yield return new WaitForEndOfFrame();
        // The line spans the original-count label's width plus 40 units and is 4 units tall.
        line.sizeDelta = new Vector2(40f + OriginNum.GetComponent<RectTransform>().sizeDelta.x, 4f);
    }

    public void Buy()
    {
        // Input stays off until a success or failure message for this pack's id arrives.
        canvas.interactable = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            SDKManager.Buy(config.androidId);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SDKManager.Buy(config.iosId);
        }
        else
        {
            // Off Android and iOS no store is called; success is sent at once with the Android id,
            // so OnPaySuccess credits the coins directly.
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("Msg_PaySuccess", config.androidId);
        }
    }
    public void OnPaySuccess(object data)
    {
        // The message payload must be the product id string. Every CoinCell receives it, and only
        // the one whose Android or iOS id matches reacts.
        string productName = (string)data;
        if (productName == config.androidId || productName == config.iosId)
        {
            canvas.interactable = true;
            // Grants realNum, the same figure shown in the RealNum label.
            UserData.GetInstance().AddCoin(config.realNum);
            GameObject child = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            child.transform.SetParent(ManagerScene.CurScene.GetComponent<SceneBase>().UIRoot, false);
            child.GetComponent<TipsPanel>().txt = "You got " + RealNum.text + " coins!";
        }
    }

    public void OnPayFail(object data)
    {
        string productName = (string)data;
        // Failure is matched by product id just like success, and it re-enables only the matching
        // cell.
        if (productName == config.androidId || productName == config.iosId)
        {
            canvas.interactable = true;
            GameObject child = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
            child.transform.SetParent(ManagerScene.CurScene.GetComponent<SceneBase>().UIRoot, false);
            child.GetComponent<TipsPanel>().txt = "Sorry,Purchase failed!";
        }
    }

}
