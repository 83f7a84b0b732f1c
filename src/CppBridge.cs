/*
 * Forwards game analytics and store-rating requests from C# to native functions linked into the
 * player binary, bound through DllImport("__Internal"). Each public static method is a one-line
 * wrapper over a matching extern, so callers never use the externs directly. The class holds no
 * state and needs no instance, although it derives from MonoBehaviour.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class CppBridge : MonoBehaviour
{
    [DllImport("__Internal")]
    private static extern string _GoToRate();
    [DllImport("__Internal")]
    private static extern void _StartLevel(string key);
    [DllImport("__Internal")]
    private static extern void _FinishLevel(string key);
    [DllImport("__Internal")]
    private static extern void _FailLevel(string key);
    [DllImport("__Internal")]
    private static extern void _LevelStar(string level, string star);

    /// <summary>
    /// The RecordEvent externs differ only in which optional values they pass along with the key
    /// and count: a map string, a sum and a duration. Each one is declared to return a string.
    /// </summary>
    [DllImport("__Internal")]
    private static extern string _RecordEvent(string key, int count);
    [DllImport("__Internal")]
    private static extern string _RecordEvent1(string key, int count,double sum);
    [DllImport("__Internal")]
    private static extern string _RecordEvent2(string key,string map,int count);
    [DllImport("__Internal")]
    private static extern string _RecordEvent3(string key, string map, int count,double sum);
    [DllImport("__Internal")]
    private static extern string _RecordEvent4(string key, string map, int count, double sum, double dur);

    /// <summary>
    /// The five overloads map one-to-one onto the externs above by argument list, and the string
    /// each extern returns is thrown away.
    /// </summary>
    public static void RecordEvent(string key, int count)
    {
        _RecordEvent(key, count);
    }
    public static void RecordEvent(string key, int count,double sum)
    {
        _RecordEvent1(key, count, sum);
    }
    public static void RecordEvent(string key, string map,int count)
    {
        _RecordEvent2(key, map, count);
    }
    public static void RecordEvent(string key, string map, int count,double sum)
    {
        _RecordEvent3(key, map, count,sum);
    }
    public static void RecordEvent(string key, string map, int count, double sum, double dur)
    {
        _RecordEvent4(key, map, count, sum, dur);
    }

    public static void GoToRate()
    {
        _GoToRate();
    }

    public static void StartLevel(string s)
    {
        _StartLevel(s);
    }
    public static void FinishLevel(string s)
    {
        _FinishLevel(s);
    }
    public static void FailLevel(string s)
    {
        _FailLevel(s);
    }
    public static void LevelStar(string l, string s)
    {
        _LevelStar(l, s);
    }
}
