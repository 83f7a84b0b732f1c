/*
 * Confirming or backing out both grant Arrows extra arrows and then announce the new count.
 * Msg_Ready follows, so SceneGame, finding arrows left, starts a new round.
 */
using UnityEngine;

// The revive video's reward: more arrows, then play on.
public class EarnPanel : MonoBehaviour, LayerOderInterface
{
    const int Arrows = 3;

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
        OnClickOk();
    }

    public void OnClickOk()
    {
        Destroy(gameObject);
        // The panel is destroyed first, but Destroy is deferred to the end of the frame, so these
        // lines still run.
        GameConfig.GetInstance().ArrowNum += Arrows;
        MSGCenter.GetInstance().RunListener("Msg_ArrowNum");
        MSGCenter.GetInstance().RunListener("Msg_Ready");
    }
}
