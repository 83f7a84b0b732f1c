/*
 * MonoBehaviour holding one Transform reference, UIRoot, which is set in the Inspector or by code.
 */
using UnityEngine;

public class SceneBase : MonoBehaviour
{
    public Transform UIRoot;
}
