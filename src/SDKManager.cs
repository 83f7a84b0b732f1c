/*
 * Routes the game's platform calls: purchases, interstitial and reward video ads, store rating,
 * quitting, and level start, finish, fail and star reports. On iPhone these go to native
 * functions, CppBridge or MetaUnity; on Android they go to static Java methods on the current
 * activity or to GalriTraUtils. On other platforms the platform-checked branches do nothing.
 * Results come back as MSGCenter messages: Msg_PaySuccess, Msg_PayFaild and Msg_VideoSuccess.
 * GetInstance builds the single persistent object, which also carries the TimeManager that
 * QuitCase saves through.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using UnityEngine.SocialPlatforms;
using ZALDATO;

public class SDKManager : MonoBehaviour
{
    static SDKManager _instance;
    static TimeManager _time;
    public static int pauseNum = 0;
    public static int overNum = 0;
    public static int winNUm = 0;
    /// <summary>
    /// Only the value 1 matters here: it makes all four interstitial methods return before reaching
    /// either platform.
    /// </summary>
    public static int RemoveAD = 0;
    /// <summary>
    /// Every platform branch compares Application.platform with these two values, so the editor and
    /// other platforms take neither branch.
    /// </summary>
    static RuntimePlatform plat = RuntimePlatform.Android;
    static RuntimePlatform platIOS = RuntimePlatform.IPhonePlayer;
    public static string videoPos = "coin";
    /// <summary>
    /// "__Internal" binds to native code linked into the iOS app, and the call sites below reach
    /// these functions only after checking for iPhone.
    /// </summary>
    [DllImport("__Internal")]
    private static extern bool IsProductAvailable();
    [DllImport("__Internal")]
    private static extern void RequstProductInfo(string s);
    [DllImport("__Internal")]
    private static extern void BuyProduct(string s);
    [DllImport("__Internal")]
    private static extern void Restore();
    [DllImport("__Internal")]
    private static extern void InitIAPManager();

    /// <summary>
    /// The TimeManager goes on the same persistent object, and _time is set only here, so QuitCase
    /// needs an instance built by this method.
    /// </summary>
    public static SDKManager GetInstance()
    {
        if (_instance == null)
        {
            GameObject gameobj = new GameObject();
            _instance = gameobj.AddComponent<SDKManager>();
            _time = gameobj.AddComponent<TimeManager>();
            gameobj.name = "sdkmanager";
            DontDestroyOnLoad(gameobj);
            _instance.Init();
        }
        return _instance;
    }

    void Update()
    {
        Debug.logger.logEnabled = true;
    }

    private void Awake()
    {
        // Makes a template holding GalriTraUtils and instantiates a copy of it, so two such
        // objects exist.
        GameObject _singletons = new GameObject("Singletons");
        _singletons.AddComponent<GalriTraUtils>();
        Instantiate(_singletons).name = "Singletons";
    }

    /// <summary>
    /// Removes the handler that OnEnable added, so the event no longer refers to this component.
    /// </summary>
    void OnDestroy()
    {
        GalriTraUtils.THIS.acVideoRewarded -= HandleVideoRewarded;
        Destroy(gameObject);
    }

    /// <summary>
    /// Turns the GalriTraUtils reward event into the same Msg_VideoSuccess message that
    /// PlayVedioCallBack posts.
    /// </summary>
    private void HandleVideoRewarded()
    {
        MSGCenter.GetInstance().RunListener("Msg_VideoSuccess", null);
    }

    /// <summary>
    /// During AddComponent, Awake runs before OnEnable, so both GalriTraUtils components from Awake
    /// exist before THIS is read here.
    /// </summary>
    void OnEnable()
    {
        GalriTraUtils.THIS.acVideoRewarded += HandleVideoRewarded;
    }

    /// <summary>
    /// Only iPhone sets up the native purchase manager; Android has no setup step here.
    /// </summary>
    public void Init()
    {
        if (Application.platform == platIOS)
        {
            InitIAPManager();
        }
    }

    /// <summary>
    /// money is passed unchanged to the platform purchase call. In GameData.test mode no store is
    /// contacted, and the success message is posted at once with that string.
    /// </summary>
    public static void Buy(string money)
    {
        if (GameData.test)
        {
            GetInstance().OnPaySuccess(money);
            return;
        }
        if (Application.platform == platIOS)//各种判断平台
        {
            BuyProduct(money);
        }
        else if (Application.platform == plat)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // CallStatic on the activity object invokes a static Java method of the
                    // activity's class, and the using blocks release both Java references
                    // afterwards.
                    playerActivity.CallStatic("pay", money);
                }
            }
        }
    }

    /// <summary>
    /// Restore is called on iPhone only; on other platforms this method does nothing.
    /// </summary>
    public static void RestoreProduct()
    {
        if (Application.platform == platIOS)
        {
            Restore();
        }
    }

    /// <summary>
    /// Both result methods forward the string unchanged as the payload, so listeners must register
    /// the exact keys, including Msg_PayFaild as spelled.
    /// </summary>
    public void OnPaySuccess(string s)
    {
        MSGCenter.GetInstance().RunListener("Msg_PaySuccess", s);
    }

    public void OnPayFailed(string s)
    {
        MSGCenter.GetInstance().RunListener("Msg_PayFaild", s);
    }

    /// <summary>
    /// 调用应用市场评论界面
    /// </summary>
    public static void Comment()
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    playerActivity.CallStatic("commentApp");
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.GoToRate();
        }
    }

    /// <summary>
    /// 显示Banner
    /// </summary>
    public static void ShowBanner()
    {
        
    }

    /// <summary>
    /// 隐藏Banner
    /// </summary>
    public static void HideBanner()
    {
        
    }

    /// <summary>
    /// 是否有空中礼包
    /// </summary>
    /// <returns></returns>
    public static bool IsGiftAvilable()
    {
        return false;
    }

    public static void ShowGiftAd()
    {
        Debug.LogError("ZALDATO--SDKManager--ShowGiftAd");
    }

    /// <summary>
    /// 点击三个游戏结束
    /// </summary>
    public static void Exit()
    {
        // Saving runs first on every platform, so user data and the offline time are written even
        // where the platform step does nothing. After that, Android only asks the activity to show
        // its quit prompt, while iPhone quits directly.
        GetInstance().QuitCase();
        if (Application.platform == plat)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    playerActivity.CallStatic("openQuitAlert");
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            Application.Quit();
        }
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitCase()
    {
        _time.QuitCase();
    }

    /// <summary>
    /// Only index+1 is sent as the position, so index=0 becomes position "1". When RemoveAD is 1, no
    /// interstitial ad is shown on either platform.
    /// </summary>
    public static void ShowFullScreenAd(int index)
    {
        Debug.LogError("ZALDATO--SDKManager--ShowFullScreenAd");
        if (RemoveAD == 1)
        {
            return;
        }
        if (Application.platform == plat)
        {
            GalriTraUtils.THIS.ShowAdsInterstitial();
        }
        else if (Application.platform == platIOS)
        {
            // Example: index 2 gives {"page":"main","position":"3","gapEnable":"false"}, with
            // every value written as a JSON string.
            string json = "{\"page\":\"main\",\"position\":\"" + (index + 1).ToString() + "\",\"gapEnable\":\"false\"}";
            MetaUnity.invokeMeta(1048579, json);
        }
    }

    /// <summary>
    /// The pause, win and fail variants differ only on iPhone, where each sends its own page name
    /// under one shared command number and with no position; Android shows the same interstitial
    /// for all four.
    /// </summary>
    public static void ShowFullScreenAdPause()
    {
        Debug.LogError("ZALDATO--SDKManager--ShowFullScreenPause");
        if (RemoveAD == 1)
        {
            return;
        }
        if (Application.platform == plat)
        {
            GalriTraUtils.THIS.ShowAdsInterstitial();
        }
        else if (Application.platform == platIOS)
        {
            string json = "{\"page\":\"pause\"}";
            MetaUnity.invokeMeta(1048578, json);
        }
    }

    public static void ShowFullScreenAdWin()
    {
        Debug.LogError("ZALDATO--SDKManager--ShowFullScreenAdWin");
        if (RemoveAD == 1)
        {
            return;
        }
        if (Application.platform == plat)
        {
            GalriTraUtils.THIS.ShowAdsInterstitial();
        }
        else if (Application.platform == platIOS)
        {
            string json = "{\"page\":\"success\"}";
            MetaUnity.invokeMeta(1048578, json);
        }
    }

    public static void ShowFullScreenAdFail()
    {
        Debug.LogError("ZALDATO--SDKManager--ShowFullScreenAdFail");
        if (RemoveAD == 1)
        {
            return;
        }
        if (Application.platform == plat)
        {
            GalriTraUtils.THIS.ShowAdsInterstitial();
        }
        else if (Application.platform == platIOS)
        {
            string json = "{\"page\":\"fail\"}";
            MetaUnity.invokeMeta(1048578, json);
        }
    }

    /// <summary>
    /// 奖励视频是否可用
    /// </summary>
    /// <returns></returns>
    public static bool IsVedioAble()
    {
        // Android reads the GalriTraUtils loaded flag. iPhone first sends a MetaUnity query and
        // then returns IOSAdManager's hasVideo as it stands right after that call. Other platforms
        // get false.
        if (Application.platform == plat)
        {
            return GalriTraUtils.THIS.isVideoLoaded;
        }
        else if (Application.platform == platIOS)
        {
            MetaUnity.invokeMeta(2097153, string.Empty);
            return IOSAdManager.GetInstance().hasVideo;
        }
        return false;
    }
    /// <summary>
    /// 播放奖励视频
    /// </summary>
    public static void PlayVedio()
    {
        Debug.LogError("ZALDATO--SDKManager-PlayVedio");
        // There is no platform check, so this calls into GalriTraUtils on every platform.
        // HandleVideoRewarded and PlayVedioCallBack both post Msg_VideoSuccess, so listeners see
        // one message kind whichever path reports the reward.
        GalriTraUtils.THIS.CallShowVideoReward(18);
    }

    /// <summary>
    /// 是否有可用native广告
    /// </summary>
    /// <returns></returns>
    public static bool IsNativeAble()
    {
        return false;
    }

    /// <summary>
    /// 播放Native广告
    /// </summary>
    /// <param name="w"></param>
    /// <param name="h"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public static void PlayNative(int w, int h, int x, int y)
    {
        Debug.LogError("ZALDATO--SDKManager-PlayNative");
    }

    /// <summary>
    /// 隐藏Native广告
    /// </summary>
    public static void HideNative()
    {
    }

    /// <summary>
    /// 获取Native广告(是否绑定有Banner)
    /// </summary>
    /// <returns></returns>
    public static bool GetNativeWithBanner()
    {
        return false;
    }

    /// <summary>
    /// 获取Native广告(是否绑定锁屏广告)
    /// </summary>
    /// <returns></returns>
    public static bool GetNativeWithNgs()
    {
        // Returns true on every platform, while IsNativeAble and GetNativeWithBanner return false.
        return true;
    }

    /// <summary>
    /// ad回调
    /// </summary>
    /// <param name="s"></param>
    public void PlayVedioCallBack(string s)
    {
        // The string s is ignored, so any callback counts as a reward.
        Debug.LogError("ZALDATO--SDKManager-PlayVedioCallBack");
        MSGCenter.GetInstance().RunListener("Msg_VideoSuccess", null);
    }

    public static void ShowLoadingAD()
    {
    }

    public static void ShowPopNative()
    {
        // Sizes and offsets are fractions of the screen, truncated to int; on a 1080 by 1920
        // screen this gives w 999, h 677, x 41 and y 760.
        PlayNative((int)(0.9259f * Screen.width), (int)(0.353f * Screen.height), (int)(0.03888f * Screen.width), (int)(0.39635f * Screen.height));
    }

    public static void ShowWinNative()
    {
        // Uses the same scheme; on a 1080 by 1920 screen w is 899, h 609 and x 91.
        PlayNative((int)(0.8333f * Screen.width), (int)(0.3177f * Screen.height), (int)(0.085f * Screen.width), (int)(0.4328125f * Screen.height));
    }
    /// <summary>
    /// 开始关卡
    /// </summary>
    /// <param name="level"></param>
    public static void StartLevel(string level)
    {
        // The string overloads pass the level name through unchanged; Android calls the activity's
        // static level method and iPhone the matching CppBridge one.
        if (Application.platform == plat)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    playerActivity.CallStatic("UmengStartLevel", level);
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.StartLevel(level);
        }
    }
    /// <summary>
    /// 关卡完成
    /// </summary>
    /// <param name="level"></param>
    public static void FinishLevel(string level)
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    playerActivity.CallStatic("UmengFinishLevel", level);
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.FinishLevel(level);
        }
    }
    /// <summary>
    /// 关卡失败
    /// </summary>
    /// <param name="level"></param>
    public static void FailLevel(string level)
    {
        if (Application.platform == plat)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    playerActivity.CallStatic("UmengFailLevel", level);
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.FailLevel(level);
        }

    }
    /// <summary>
    /// 关卡评星
    /// </summary>
    /// <param name="l"></param>
    /// <param name="s"></param>
    public static void LevelStar(int l, int s)
    {
        // D3 pads to at least three digits, so l = 7 gives Level_007 and l = 1234 gives
        // Level_1234; the star count is sent as text.
        string level = String.Format("Level_{0:D3}", l);
        string star = s.ToString();
        if (Application.platform == plat)
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    playerActivity.CallStatic("LevelStar", level, star);
                }
            }
        }
        else if (Application.platform == platIOS)
        {
            CppBridge.LevelStar(level, star);
        }
    }

    public static AndroidJavaObject dicToMap(Dictionary<string, string> dictionary)
    {
        return null;
    }

    public static void RecordEvent(string key, int count)
    {
    }

    public static void RecordEvent(string key, Dictionary<string, string> dic, int count)
    {
    }

    public static void EnterScene(string name)
    {
    }

    public static void ExitScene(string name)
    {
    }

    public static void StartLevel(int level)
    {
        string s;
        // Both branches give the same text for 1000 and above, because D3 only pads to a minimum
        // of three digits: 42 becomes Level_042 and 1234 becomes Level_1234. The int overloads
        // then go through the string ones.
        if (level >= 1000)
        {
            s = "Level_" + level;
        }
        else
        {
            s = "Level_" + string.Format("{0:D3}", level);
        }
        StartLevel(s);
    }

    public static void FinishLevel(int level)
    {
        string s;
        if (level >= 1000)
        {
            s = "Level_" + level;
        }
        else
        {
            s = "Level_" + string.Format("{0:D3}", level);
        }
        FinishLevel(s);
    }

    public static void FailLevel(int level)
    {
        string s;
        if (level >= 1000)
        {
            s = "Level_" + level;
        }
        else
        {
            s = "Level_" + string.Format("{0:D3}", level);
        }
        FailLevel(s);
    }

    public static void RecordStar(int star)
    {
    }
}
