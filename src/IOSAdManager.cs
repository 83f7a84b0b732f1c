/*
 * Receives ad status callbacks as text and keeps three availability flags. GetInstance lazily
 * creates a GameObject named MetaUnity, kept across scene loads, to host the single instance. Both
 * callback methods parse the same "tag,data" format and apply the same switch, and invokeCallback
 * also returns "iOS".
 */
using UnityEngine;
using System;

public class IOSAdManager : MetaUnity
{
    private static IOSAdManager _instance;
    public bool hasGiftAd = false;
    public bool hasVideo = false;
    public bool hasNative = false;

    public static IOSAdManager GetInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject();
            _instance = obj.AddComponent<IOSAdManager>();
            obj.name = "MetaUnity";
            GameObject.DontDestroyOnLoad(obj);
        }
        return _instance;
    }

  
    public string invokeCallback(string msg)
    {
        // A message without a comma gives IndexOf -1, and Substring then throws; Int32.Parse
        // throws on a non-numeric tag.
        int comma = msg.IndexOf(',');

        var tag = Int32.Parse(msg.Substring(0, comma));
        // data keeps the comma and everything after it. Each case only checks whether it contains
        // "true", so any other text clears the flag.
        var data = msg.Substring(comma);
        switch (tag)
        {
            case 2097153:
                hasVideo = data.Contains("true");                
                break;
            case 2097154:
                {
                    // For this tag, a "true" result calls SDKManager's video callback; otherwise
                    // nothing happens.
                    if (data.Contains("true"))
                    {
                        SDKManager.GetInstance().PlayVedioCallBack(string.Empty);
                    }
                }
                break;
            case 3145729:
                hasNative = data.Contains("true");
                break;
            case 1048580:
                hasGiftAd = data.Contains("true");
                break;            
        }
        return "iOS";
    }

    public void invokeMetaCallback(string msg)
    {
        int comma = msg.IndexOf(',');

        var tag = Int32.Parse(msg.Substring(0, comma));
        var data = msg.Substring(comma);
        switch (tag)
        {
            case 2097153:
                hasVideo = data.Contains("true");
                break;
            case 2097154:
                {
                    if (data.Contains("true"))
                    {
                        SDKManager.GetInstance().PlayVedioCallBack(string.Empty);
                    }
                }
                break;
            case 3145729:
                hasNative = data.Contains("true");
                break;
            case 1048580:
                hasGiftAd = data.Contains("true");
                break;
        }
    }
}
