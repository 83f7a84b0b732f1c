// Stands in for MetaUnity, the iOS ad bridge's base class: the native call is only logged.
using UnityEngine;

public class MetaUnity : MonoBehaviour
{
    public static void invokeMeta(int code, string data)
    {
        Debug.Log("[iOS] invokeMeta(" + code + ", " + data + ")");
    }
}
