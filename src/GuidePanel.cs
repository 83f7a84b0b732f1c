using UnityEngine;

// The level-6 guide: a mask over the game view until the aim assist is taken.
public class GuidePanel : MonoBehaviour
{
    public int mode;

    void Awake()
    {
        MSGCenter.GetInstance().Register("Msg_RemoveGuide", OnRemove);
    }

    void OnDestroy()
    {
        MSGCenter.GetInstance().Remove("Msg_RemoveGuide", OnRemove);
    }

    void OnRemove(object data)
    {
        Destroy(gameObject);
    }
}
