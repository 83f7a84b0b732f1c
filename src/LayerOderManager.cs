/*
 * Keeps panels in push order and routes the Msg_KeyBack broadcast to the most recently pushed one.
 * When none are left, a back press calls SDKManager.Exit. The lazily created instance registers
 * for the message once, in Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayerOderManager
{
    private static LayerOderManager _instance;
    private List<LayerOderInterface> panels = new List<LayerOderInterface> ();


    public static LayerOderManager GetInstance ()
    {
        if (_instance == null) {
            _instance = new LayerOderManager ();
            _instance.Init ();
        }
        return _instance;
    }

    private void Init ()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance ().Register ("Msg_KeyBack", OnKeyBack);
    }


    /// <summary>
    /// A panel pushed twice still has one entry after a single Remove.
    /// </summary>
    public void Push (LayerOderInterface panel)
    {
        panels.Add (panel);
    }

    public void Remove (LayerOderInterface panel)
    {
        panels.Remove (panel);
    }

    public void OnKeyBack (object data)
    {
        var count = panels.Count;
        if (count > 0) {
            panels [count - 1].OnBack ();
        } else {
            SDKManager.Exit();
        }
    }




}
