/*
 * Shows a text message in a bar that widens, stays for a while, then shrinks and destroys itself.
 * Start sets the text and starts the entry animation. A coroutine started at the same moment
 * triggers the exit animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CompleteTip : MonoBehaviour
{

    private RectTransform myTransform;


    public Text showTxt;
    /// <summary>
    /// Start copies this into showTxt once, so assign it before the first frame.
    /// </summary>
    public string txt { get; set; }

    void Start()
    {
        myTransform = transform as RectTransform;
        showTxt.text = txt;
        IntoAct();
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void IntoAct()
    {

        myTransform.sizeDelta = new Vector2(90, 176);

        var tweeen = DOTween.Sequence();
        tweeen.AppendInterval(0.2f);
        tweeen.Append(myTransform.DOSizeDelta(new Vector2(1020, 176), 0.2f).SetEase(Ease.OutBack));
        tweeen.SetAutoKill(true);
        tweeen.Play();
        // The 3.5 s delay runs alongside the 0.4 s entry, so the bar holds full width for about
        // 3.1 s.
        StartCoroutine(DelayOut());
    }

    public void OuttoAct()
    {
        var tweeen = DOTween.Sequence();
        tweeen.Append(myTransform.DOSizeDelta(new Vector2(90, 176), 0.2f).SetEase(Ease.OutSine));
        tweeen.AppendCallback(() =>
        {
            if (gameObject)
            {
                // Destruction runs only after the shrink finishes.
                Destroy(gameObject);
            }
        });
        tweeen.SetAutoKill(true);
        tweeen.Play();
    }

    public IEnumerator DelayOut()
    {
        yield return new WaitForSeconds(3.5f);
        OuttoAct();
    }
}
