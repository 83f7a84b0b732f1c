/*
 * Persistent singleton that requests the fixed httpIP address on a coroutine, by GET or by POST
 * with a userId form field. It hands the response text to a callback, or an empty string when the
 * request reports an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HttpNetWork : BaseAllSceneSingleton<HttpNetWork>
{

    public static string httpIP = "http://192.168.1.176/Archery/login?facebook_id=14411";

    IEnumerator HttpReq(System.Action<string> action)
    {
        WWW www = new WWW(httpIP);
        // Suspends the coroutine until the download finishes.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            action(www.text);
            www.Dispose();
        }
        else
        {
            action(string.Empty);
            www.Dispose();
        }
    }

    IEnumerator PostReq(System.Action<string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", "ABC");
        // Supplying a form makes WWW send a POST instead of a GET.
        WWW getData = new WWW(httpIP, form);
        yield return getData;
        // 验证是否请求成功  
        if (getData.error != null)
        {
            action(string.Empty);
        }
        else
        {
            action(getData.text);
        }
        getData.Dispose();
    }

    public void Get(System.Action<string> action)
    {
        StartCoroutine(HttpReq(action));
    }

    public void Post(System.Action<string> action)
    {
        StartCoroutine(PostReq(action));
    }
}
