using System.Collections.Generic;
using UnityEngine;

// Shows queued tips one at a time through Msg_Tips, each after the previous one's banner time.
public class TipsManager : BaseAllSceneSingleton<TipsManager>
{
    // CompleteTip stays up about 3.9 s.
    const float ShowTime = 3.9f;
    private Queue<TipInfo> tips = new Queue<TipInfo>();
    private float wait;

    public void PushTip(TipInfo info)
    {
        tips.Enqueue(info);
    }

    void Update()
    {
        // Unscaled, so tips keep coming while the game is paused.
        if (wait > 0)
        {
            wait -= Time.unscaledDeltaTime;
        }
        else if (tips.Count > 0)
        {
            wait = ShowTime;
            MSGCenter.GetInstance().RunListener("Msg_Tips", tips.Dequeue());
        }
    }
}
