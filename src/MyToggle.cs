/*
 * Switches between two GameObjects to show an on or off state. Start shows the inspector value of
 * isOn, Init sets it from code, and OnClick flips it, reports the new value to OnChange, then
 * updates which object is active.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyToggle: MonoBehaviour
{
    public bool isOn = true;

    public GameObject onGo;
    public GameObject offGo;
    public Action<bool> OnChange;

    // Use this for initialization
    void Start()
    {
        SelfInit();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(bool b)
    {
        isOn = b;
        if (onGo == null)
            return;
        if (isOn)
        {
            onGo.SetActive(true);
            offGo.SetActive(false);
        }
        else
        {
            onGo.SetActive(false);
            offGo.SetActive(true);
        }
    }

    void SelfInit()
    {
        if (isOn)
        {
            onGo.SetActive(true);
            offGo.SetActive(false);
        }
        else
        {
            onGo.SetActive(false);
            offGo.SetActive(true);
        }
    }

    public void OnClick()
    {
        isOn = !isOn;
        // Listeners get the new value before the objects are swapped.
        OnChange?.Invoke(isOn);
        Init(isOn);
    }
}
