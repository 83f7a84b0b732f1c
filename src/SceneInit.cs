using UnityEngine;

/// <summary>
/// Start class of scene init: boots the singletons and the config data once, then goes to the
/// start view. Entered again later (back from the start view), it waits with a play button.
/// </summary>
public class SceneInit : SceneBase
{
    public GameObject Play;

    void Start()
    {
        // The sdkmanager object lives across scenes once booted.
        if (GameObject.Find("sdkmanager") != null)
        {
            Play.SetActive(true);
            return;
        }
        SDKManager.GetInstance();
        KeyListener.GetInstance();
        SoundManager.GetInstance();
        TipsManager.GetInstance();
        LoadingManager.GetInstance();
        DataUpdater.GetInstance().BeginUpdateData();
        GameData.GetInstance();
        MSGCenter.GetInstance().RunListener("Msg_GoTo", SceneDefine.Scene_Start);
    }

    public void OnClickPlay()
    {
        MSGCenter.GetInstance().RunListener("Msg_GoTo", SceneDefine.Scene_Start);
    }
}
