using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A UI screen whose input is turned off while its enter and exit animations play.
/// </summary>
public class UIView : Interactable, LayerOderInterface
{
    /// <summary>
    /// Unique enter the 'view' one within a stack collection.
    /// Pop enter the 'View' choice that is on the top of the stack collection.
    /// </summary>
    public enum EViewMode
    {
        /// <summary>
        /// Each time to enter, will from the pool finds view, don't find will new create view by WindowCreater
        /// </summary>
        Unique,
        /// <summary>
        /// Push to the top
        /// </summary>
        Pop,
    }
    /// <summary>
    /// Get the window on the stack management mode
    /// </summary>
    public EViewMode WindowMode;

    //一个界面启用后调用的生命周期函数
    public void Init()
    {
        // Sets up the data before the object is turned on, so the first frame shown already has
        // it.
        InitUI();
        SetViewActive(true);
        PlayEnterAnim();
    }

    //当使用回退键时
    public virtual void OnBack()
    {
    }

    //界面进入动画
    protected void PlayEnterAnim()
    {

    }
    //界面退出动画
    protected void PlayExitAnim()
    {

    }

    //设置该界面的启用
    protected void SetViewActive(bool b)
    {
        gameObject.SetActive(b);
    }

    //界面初始化
    protected virtual void OnAwake() { }

    //界面的初始化数据 (当一个界面启用到后调用这个函数)
    protected virtual void InitUI()
    {

    }

    /// <summary>
    /// Input is turned on only after the enter animation finishes.
    /// </summary>
    protected IEnumerator EnterProcess()
    {
        yield return StartCoroutine(EnterAnimation());
        interactable = true;
    }

    /// <summary>
    /// Input is turned off before the exit animation so the view cannot be clicked while it leaves.
    /// </summary>
    protected IEnumerator ExitProcess()
    {
        interactable = false;
        yield return StartCoroutine(ExitAnimation());
        SetViewActive(false);
    }

    //界面启用动画
    protected virtual IEnumerator EnterAnimation()
    {
        yield return null;
    }

    //界面退出动画
    protected virtual IEnumerator ExitAnimation()
    {
        yield return null;
    }

    /// <summary>
    /// Sent to the UI after the interface's renderer is enabled.
    /// </summary>
    protected virtual void OnViewDidlaunch() { }

    /// <summary>
    /// Sent to the UI as interface exits.
    /// </summary>
    protected virtual void OnViewWillExit()
    {
    }

    /// <summary>
    /// Sent to the UI as interface exits.
    /// </summary>
    protected virtual void OnViewDidExit()
    {
    }
}
