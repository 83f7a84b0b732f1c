/*
 * Gives each MonoBehaviour subclass T one persistent instance: the first Awake claims the static
 * slot and survives scene loads, later copies destroy their own GameObject, and GetInstance builds
 * a hidden GameObject when none exists.
 */
using UnityEngine;


/// <summary>
/// 单例基类
/// </summary> 
public class BaseAllSceneSingleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    /// <summary>
    /// 实例化
    /// </summary>
    public virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 单例模式的核心，通过get完成对其唯一实例的访问
    /// </summary>
    /// <returns></returns>
    public static T GetInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject();
            // AddComponent runs Awake on the new component, which claims the slot itself.
            _instance = obj.AddComponent<T>();

            obj.name = _instance.GetType().Name;
            obj.hideFlags = HideFlags.DontSave;
            obj.hideFlags = HideFlags.HideInHierarchy;
        }
        return _instance;
    }
}
