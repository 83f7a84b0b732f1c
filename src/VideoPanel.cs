using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers the "unlocklevel" video for a locked level; shows txt (set right after Instantiate).
/// </summary>
public class VideoPanel : MonoBehaviour, LayerOderInterface
{
    public string txt;
    public Text TipTxt;

    void Start()
    {
        TipTxt.text = txt;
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

    public void OnClickVideo()
    {
        // The map view listening for Msg_VideoSuccess unlocks the next level.
        SDKManager.videoPos = "unlocklevel";
        SDKManager.PlayVedio();
        OnClickClose();
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
