/*
 * Static helpers for finding a child by name, normalizing angles, measuring distance along one
 * axis and formatting seconds as a clock string.
 */
using System;
using UnityEngine;

public static class GameUtil
{
    public static GameObject FindChild(GameObject parent, string childName)
    {
        Transform transform = GameUtil.FindChild(parent.transform, childName);
        if (transform != null)
            return transform.gameObject;
        return null;
    }

    /// <summary>
    /// A depth-first search that checks the node itself before its children, in child order. It
    /// returns the first match or null.
    /// </summary>
    public static Transform FindChild(Transform parent, string childName)
    {
        if (childName == parent.name)
        {
            return parent;
        }
        Transform transform = null;
        for (int i = 0; i < parent.childCount; i++)
        {
            transform = GameUtil.FindChild(parent.GetChild(i), childName);
            if (transform != null)
            {
                break;
            }
        }
        return transform;
    }

    /// <summary>
    /// Brings an angle into the range -180 to 180 by whole turns. For 190, (int)10/360+1 = 1 turn,
    /// giving -170. For -540, (int)360/360+1 = 2 turns, giving 180.
    /// </summary>
    public static float GetNormalizedAngle(float angle)
    {
        if (angle < -180.0f)
        {
            angle += ((int)(Mathf.Abs(angle) - 180.0f) / 360 + 1) * 360;
        }
        else if (angle > 180.0f)
        {
            angle -= ((int)(angle - 180.0f) / 360 + 1) * 360;
        }
        return angle;
    }

    /// <summary>
    /// Absolute length of the projection of v1 - v2 onto direction. Direction is normalized, so its
    /// length does not matter.
    /// </summary>
    public static float GetDirectionDistance(Vector3 v1, Vector3 v2, Vector3 direction)
    {
        Vector3 dir = v1 - v2;
        float distance = Vector3.Dot(dir, direction.normalized);
        return Mathf.Abs(distance);
    }

    /// <summary>
    /// 3725 seconds gives 01:02:05. D2 sets a minimum of two digits, so 100 or more hours prints in
    /// full.
    /// </summary>
    public static string ConvertToTimeStr(int s)
    {
        int hour = s / 3600;
        int min = (s % 3600) / 60;
        int sec = (s % 3600) % 60;
        return String.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
    }

}
