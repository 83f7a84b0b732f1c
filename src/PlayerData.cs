/*
 * Bundles user ids with a DataNetJson snapshot as JSON.
 */
using UnityEngine;

public class PlayerData
{
    public string userId;
    public string facebookId;
    public DataNetJson userdata;

    public string ToJson()
    {
        // ToJson overwrites userId and refreshes userdata from UserData before serializing and
        // logging.
        userId = "123456";
        userdata = UserData.GetInstance().UserDataToJsonData();
        string s = JsonUtility.ToJson(this);
        Debug.Log(s);
        return s;
    }

}
