using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Start class of scene loading: preloads the next view's resources, then releases the last
/// view's and opens the new view's scene.
/// </summary>
public class SceneLoading : SceneBase
{
    void Awake()
    {
        MSGCenter.GetInstance().Register("Msg_LoadDone", OnLoadDone);
    }

    void Start()
    {
        LoadingManager.GetInstance().StartLoad();
    }

    void OnDestroy()
    {
        MSGCenter.GetInstance().Remove("Msg_LoadDone", OnLoadDone);
    }

    void OnLoadDone(object data)
    {
        LoadingManager.GetInstance().UnLoadLastViewRes();
        SceneManager.LoadScene(LoadingManager.curView);
    }
}
