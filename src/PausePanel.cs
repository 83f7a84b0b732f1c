/*
 * Freezes play while open by setting timeScale to 0 and taking the hero out of the ready state.
 * OnDestroy always puts timeScale back to 1, whichever way the panel closes. Resume readies the
 * hero before closing, and back acts as resume.
 */
using UnityEngine;

// Stops the game while open: resume, retry or back to the menu.
public class PausePanel : MonoBehaviour, LayerOderInterface
{
    void Start()
    {
        Time.timeScale = 0;
        // GameShare.Hand is set by SceneGame.Start, so this panel only works inside a battle.
        GameShare.Hand.GetComponent<HeroContrl>().UnReady();
        LayerOderManager.GetInstance().Push(this);
    }

    void OnDestroy()
    {
        Time.timeScale = 1;
        LayerOderManager.GetInstance().Remove(this);
    }

    public void OnBack()
    {
        OnClickResume();
    }

    public void OnClickResume()
    {
        GameShare.Hand.GetComponent<HeroContrl>().Ready();
        Destroy(gameObject);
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
