/*
 * Confirms buying the aim assist described by data. Start shows the price and joins the back-key
 * stack. OnClickOk either shows a tip that coins are short, or spends data.price, calls
 * AddMiaozhun and asks the game UI to refresh. Both branches then close the panel.
 */
using UnityEngine;
using UnityEngine.UI;

// Asks to buy data (the aim assist) with coins.
public class BuySurePanel : MonoBehaviour, LayerOderInterface
{
    /// <summary>
    /// Must be assigned before Start, which reads data.price.
    /// </summary>
    public BuyData data;
    public Text txt;

    void Start()
    {
        txt.text = "Buy the aim assist for " + data.price + " coins?";
        LayerOderManager.GetInstance().Push(this);
    }

    void OnDestroy()
    {
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {
        OnClickClose();
    }

    public void OnClickOk()
    {
        if (UserData.GetInstance().GetCoin() < data.price)
        {
            TipInfo info = new TipInfo();
            info.txt = "Not enough coins!";
            TipsManager.GetInstance().PushTip(info);
        }
        else
        {
            UserData.GetInstance().AddCoin(-data.price);
            UserData.GetInstance().AddMiaozhun();
            MSGCenter.GetInstance().RunListener("Msg_GameUIRefresh");
        }
        OnClickClose();
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
