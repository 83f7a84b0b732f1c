/*
 * One global, settable Transform slot; nothing in this class sets or clears it.
 */
using UnityEngine;

public class ManagerScene
{
    public static Transform CurScene { get; set; }
}
