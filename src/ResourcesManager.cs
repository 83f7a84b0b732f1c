/*
 * Keeps one shared, reference-counted entry per resource path. Each load of a path, sync or async,
 * retains its entry once, and the first load creates the entry with the loaded asset. Each Release
 * drops one count and removes the entry when the count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourcesManager
{
    private static Dictionary<string,ResReference> loadedRes = new Dictionary<string, ResReference>();

    public static IEnumerator LoadAsync(string res)
    {
        if (!loadedRes.ContainsKey(res))
        {
            // A path Resources cannot find still gets an entry, with res left null.
            ResourceRequest req = Resources.LoadAsync(res);
            while (!req.isDone)
            {
                yield return null;
            }
            // A load of the same path that ran at the same time and ended first only gets counted.
            if (loadedRes.ContainsKey(res))
            {
                loadedRes[res].Retain();
                yield break;
            }
            ResReference refer = new ResReference(res);
            refer.res = req.asset;
            refer.Retain();
            loadedRes.Add(res, refer);
        }
        else
        {
            loadedRes[res].Retain();
            yield break;
        }
    }

    public static void LoadSync(string res)
    {
        if (!loadedRes.ContainsKey(res))
        {
            Object newRes = Resources.Load(res);
            ResReference refer = new ResReference(res);
            refer.res = newRes;
            refer.Retain();
            loadedRes.Add(res, refer);
        }
        else
        { 
            loadedRes[res].Retain();
        }
    }
    
    public static ResReference GetObject(string res)
    {
        if (loadedRes.ContainsKey(res))
        {
            return loadedRes[res];
        }
        return null;
    }

    static void RemoveFromResDic(string s)
    {
        if (loadedRes.ContainsKey(s))
        {
            loadedRes.Remove(s);
        }
    }

    public class ResReference
    {
        public ResReference(string s)
        {
            path = s;
            reference = 0;
            res = null;
        }

        public string path { get; private set; }
        public int reference { get; private set; }
        public Object res;
        /// <summary>
        /// Retain on an entry that was already removed counts up without putting it back into the
        /// registry.
        /// </summary>
        public void Retain()
        {
            reference += 1;
        }

        public void Release()
        {
            reference -= 1;
            // The clamp keeps extra Release calls from going negative. A zero count removes the
            // entry, which does nothing once it is gone, and a later load of that path creates a
            // new entry.
            reference = reference >= 0 ? reference : 0;
            if (reference == 0)
            {
                RemoveFromResDic(path);
            }
        }
    }
}
