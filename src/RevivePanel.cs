using UnityEngine;

// Out of arrows short of the target score: a "revive" video for more arrows, or give up.
public class RevivePanel : MonoBehaviour, LayerOderInterface
{
    void Start()
    {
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

    // ViewGame opens the earn panel when the video pays.
    public void OnClickRevive()
    {
        Destroy(gameObject);
        SDKManager.videoPos = "revive";
        SDKManager.PlayVedio();
    }

    public void OnClickClose()
    {
        GameObject lose = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/losePanel")) as GameObject;
        lose.transform.SetParent(transform.parent, false);
        Destroy(gameObject);
    }
}
