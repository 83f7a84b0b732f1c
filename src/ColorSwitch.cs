/*
 * Cycles a UI colour indicator through three states (1, 2, 3, then back to 1) on a timer, so that
 * exactly one of the three Images is fully opaque at a time. Update counts time, and each time the
 * period passes ChangeColor animates the switch. The old image grows and then fades out while the
 * new one waits 0.3 s and then fades in. After each switch a "PLAY_EFFECT" message is sent. A bool
 * "Msg_EnableJianbaMove" message turns the timer on or off, and curColor is static, so every
 * instance and other code share it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ColorSwitch : MonoBehaviour
{
    //颜色块：1-红 2-黄 3-蓝
    public static int curColor = 1;
    /// <summary>
    /// The colour being faded out by the current switch, saved before curColor advances.
    /// </summary>
    private static int lastColor = 1;
    public Image Red;
    public Image Yellow;
    public Image Blue;
    /// <summary>
    /// Seconds since the last switch; Update compares it against ColorTime + 0.6.
    /// </summary>
    float counter = 0;
    /// <summary>
    /// Gates the timer only; it is set from the message payload in EnableChange.
    /// </summary>
    bool change = true;

    void Awake()
    {
        //订阅游戏开始监听消息
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_EnableJianbaMove", EnableChange);
    }

    void OnDestroy()
    {
        // Unregisters the same callback so the message center stops invoking this component once
        // it is destroyed.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_EnableJianbaMove", EnableChange);

    }

    void Start()
    {
        // Starting the counter at the threshold makes the first Update switch colours at once
        // instead of waiting a full period.
        counter = GameConfig.GetInstance().ColorTime + 0.6f;
        RefreshColor();
    }

    void Update()
    {
        if (change)
        {
            // The extra 0.6 s equals the length of each tween sequence in ChangeColor, so the
            // colour stays visible for about ColorTime. For example, a ColorTime of 2 switches
            // roughly every 2.6 s. On the frame that reaches the threshold, the counter resets
            // instead of adding deltaTime.
            if (counter >= GameConfig.GetInstance().ColorTime + 0.6f)
            {
                counter = 0;
                ChangeColor();
            }
            else
            {
                counter += Time.deltaTime;
            }
        }

    }

    public void RefreshColor()
    {
        // Scales are reset because ChangeColor leaves a faded-out image at 1.2.
        Red.transform.localScale = Vector3.one;
        Yellow.transform.localScale = Vector3.one;
        Blue.transform.localScale = Vector3.one;
        // Any value other than 1 or 2 falls through to showing Blue.
        if (curColor == 1)
        {
            Red.color = new Color(1f, 1f, 1f, 1f);
            Yellow.color = new Color(1f, 1f, 1f, 0f);
            Blue.color = new Color(1f, 1f, 1f, 0f);
        }
        else if (curColor == 2)
        {
            Red.color = new Color(1f, 1f, 1f, 0f);
            Yellow.color = new Color(1f, 1f, 1f, 1f);
            Blue.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            Red.color = new Color(1f, 1f, 1f, 0f);
            Yellow.color = new Color(1f, 1f, 1f, 0f);
            Blue.color = new Color(1f, 1f, 1f, 1f);
        }

    }

    public void ChangeColor()
    {
        lastColor = curColor;
        // The value wraps around; for example, 3 becomes 4, which is reset to 1 below.
        curColor = curColor + 1;
        if (curColor == 4)
        {
            curColor = 1;
        }
        Sequence mySequenceDown = DOTween.Sequence();
        Sequence mySequenceUp = DOTween.Sequence();

        //先有上个色块消失
        if (lastColor == 1)
        {
            // Append returns the Sequence, so SetEase sets OutBack on the whole fade-out sequence,
            // not only on the scale tween. The sequence is a 0.3 s grow to 1.2 followed by a 0.3 s
            // fade to alpha 0.
            mySequenceDown.Append(Red.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f)).SetEase(Ease.OutBack);
            mySequenceDown.Append(Red.DOColor(new Color(1f, 1f, 1f, 0f), 0.3f));
            mySequenceDown.SetAutoKill(true);
        }
        else if (lastColor == 2)
        {
            mySequenceDown.Append(Yellow.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f)).SetEase(Ease.OutBack);
            mySequenceDown.Append(Yellow.DOColor(new Color(1f, 1f, 1f, 0f), 0.3f));
            mySequenceDown.SetAutoKill(true);
        }
        else
        {
            mySequenceDown.Append(Blue.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f)).SetEase(Ease.OutBack);
            mySequenceDown.Append(Blue.DOColor(new Color(1f, 1f, 1f, 0f), 0.3f));
            mySequenceDown.SetAutoKill(true);
        }

        //下个颜色出现
        if (curColor == 1)
        {
            // The incoming image may still be at scale 1.2 from when it last faded out, so it is
            // reset before it appears.
            Red.transform.localScale = Vector3.one;
            // The 0.3 s wait lets the old image finish growing before this one starts fading in,
            // so the two fades run at the same time.
            mySequenceUp.AppendInterval(0.3f);
            mySequenceUp.Append(Red.DOColor(new Color(1f, 1f, 1f, 1f), 0.3f));
            mySequenceUp.SetAutoKill(true);

        }
        else if (curColor == 2)
        {
            Yellow.transform.localScale = Vector3.one;
            mySequenceUp.AppendInterval(0.3f);
            mySequenceUp.Append(Yellow.DOColor(new Color(1f, 1f, 1f, 1f), 0.3f));
            mySequenceUp.SetAutoKill(true);
        }
        else
        {
            Blue.transform.localScale = Vector3.one;
            mySequenceUp.AppendInterval(0.3f);
            mySequenceUp.Append(Blue.DOColor(new Color(1f, 1f, 1f, 1f), 0.3f));
            mySequenceUp.SetAutoKill(true);
        }

        mySequenceDown.Play();
        mySequenceUp.Play();

        // The sound request goes through the message center rather than being played here; loop is
        // off, so the "switch" effect plays once.
        MicData musicdata = new MicData();
        musicdata.loop = false;
        musicdata.path = "switch";
        BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", musicdata);
    }
    public void EnableChange(System.Object data)
    {
        // The payload must be a boxed bool; anything else makes the unboxing cast throw.
        bool isOpen = (bool)data;
        change = isOpen;
    }
}
