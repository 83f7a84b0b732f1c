/*
 * Ticks about once per second of unscaled time to count down the equipment timers and LuckyTime,
 * and carries both across pauses. QuitCase saves user data, the current time and LuckyTime to
 * PlayerPrefs. Init restores the daily spin state, works out the seconds spent away and applies
 * them to the same timers.
 */
using UnityEngine;
using System;

public class TimeManager : MonoBehaviour
{
    public static int LuckyRest = 3;
    public const int LuckyTimeLimite = 3600 * 20;
    public static int LuckyTime;
    public static DateTime LuckyStartTime;
    public static int time2Last = 0;
    public static DateTime OnlineTime;
    public static DateTime OfflineTime;

    float limite = 1;
    float count = 0;
    // The saved offline time whose span the equipment timers already got.
    string appliedOffline = string.Empty;
    // Use this for initialization
	void Start ()
	{
	    Init();
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // The tick fires on the first frame after count passes limite, and count resets to 0,
	    // dropping the overshoot; at 60 frames per second that is about 62 frames, a little over a
	    // second.
	    if (count <= limite)
	    {
            count += Time.unscaledDeltaTime;
	    }
        else
	    {
	        count = 0;
            UserData.GetInstance().DealArrowTime(1);
            UserData.GetInstance().DealBowTime(1);
            UserData.GetInstance().DealSightTime(1);
	        if (LuckyTime > 0)
	        {
	            LuckyTime--;
	        }
	        else
	        {
	            LuckyTime = 0;
	        }
	    }
	}

    /// <summary>
    /// Pausing saves the same way SDKManager.Exit does, so the offline time is written before the
    /// app leaves the foreground.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause == true)
        {
            QuitCase();
        }
    }
    public void QuitCase()
    {
        UserData.GetInstance().SaveData();
        string str = UserData.ConvertDateTimeString(DateTime.Now);
        PlayerPrefs.SetString("offline_time", str);
        PlayerPrefs.SetInt("lucky_time", LuckyTime);
    }

    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Init();
        }
    }

    public static void SpinVideo()
    {
        // The count is saved at once so that Init's same-day branch reads the lowered value back.
        LuckyRest--;
        PlayerPrefs.SetInt("lucky_rest", LuckyRest);
    }

    /// <summary>
    /// Runs on Start and every time focus returns; the equipment timers get each saved offline
    /// span once, and LuckyTime is counted again from its saved value.
    /// </summary>
    void Init()
    {
        OfflineTime = DateTime.Now;
        OnlineTime = DateTime.Now;
        time2Last = 0;
        string lstr = PlayerPrefs.GetString("luckystart_time", string.Empty);
        if (lstr == string.Empty)
        {
            LuckyStartTime = DateTime.Now;
            LuckyRest = 3;
            PlayerPrefs.SetInt("lucky_rest", 3);
            PlayerPrefs.SetString("luckystart_time", UserData.ConvertDateTimeString(LuckyStartTime));
        }
        else
        {
            // Only the stored day is compared: a start saved at 23:59 resets the spins a minute
            // later.
            DateTime last = UserData.GetTime(lstr);
            DateTime now = DateTime.Now;
            // A new calendar day resets the spins.
            if (last.Date != now.Date)
            {
                LuckyStartTime = DateTime.Now;
                LuckyRest = 3;
                PlayerPrefs.SetInt("lucky_rest", 3);
                PlayerPrefs.SetString("luckystart_time", UserData.ConvertDateTimeString(LuckyStartTime));
            }
            else
            {
                LuckyRest = PlayerPrefs.GetInt("lucky_rest", 3);
                LuckyStartTime = UserData.GetTime(lstr);
            }
        }
        string str = PlayerPrefs.GetString("offline_time", string.Empty);
        // Reloading the saved value on each Init makes the subtraction below start from what
        // QuitCase stored, so a saved 600 with 330 s gone gives 270 on the first focus or any
        // later one.
        LuckyTime = PlayerPrefs.GetInt("lucky_time", 0);
        if (str != string.Empty)
        {
            OfflineTime = UserData.GetTime(str);
            // A clock set back below the saved time counts as no time away.
            if (OnlineTime < OfflineTime)
            {
                time2Last = 0;
            }
            else
            {
                // Example: saved 10:00:00 and now 10:05:30 give 330 seconds; the int cast drops
                // any fraction.
                time2Last = (int)(OnlineTime - OfflineTime).TotalSeconds;
                // A focus with no pause before it saved no new time: that span was given already.
                if (str != appliedOffline)
                {
                    appliedOffline = str;
                    UserData.GetInstance().DealArrowTime(time2Last);
                    UserData.GetInstance().DealBowTime(time2Last);
                    UserData.GetInstance().DealSightTime(time2Last);
                }
                LuckyTime -= time2Last;
                if (LuckyTime <0)
                {
                    LuckyTime = 0;
                }
            }
        }
    }

}
