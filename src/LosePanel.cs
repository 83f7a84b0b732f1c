/*
 * Shown when a level is lost. Start reports the failed level id and joins the back-key stack.
 * Retry sends Msg_Retry, then Msg_StartAnim, so the reset happens before the new round. Back acts
 * as the menu button.
 */
using UnityEngine;

// The level is lost: retry or back to the menu.
public class LosePanel : MonoBehaviour, LayerOderInterface
{
    void Start()
    {
        SDKManager.FailLevel(GameConfig.config.levelId);
        LayerOderManager.GetInstance().Push(this);
    }

    void OnDestroy()
    {
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {
        OnClickMenu();
    }

    public void OnClickRetry()
    {
        Destroy(gameObject);
        MSGCenter.GetInstance().RunListener("Msg_Retry");
        MSGCenter.GetInstance().RunListener("Msg_StartAnim");
    }

    public void OnClickMenu()
    {
        MSGCenter.GetInstance().RunListener("Msg_GoTo", "start");
    }
}
