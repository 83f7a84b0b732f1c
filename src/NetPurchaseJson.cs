/*
 * Serializes a purchase record of user, equipment type and id, coin and remaining time to JSON.
 */
using UnityEngine;

[System.Serializable]
public class NetPurchaseJson
{
    public string userId;
    public int equipType;
    public int equipId;
    public int coin ;
    public int  remainTime; 

    public string ToJson()
    {
        string s = JsonUtility.ToJson(this);
        return s;
    }
}
