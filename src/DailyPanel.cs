using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily sign-in: the rewards of the 7 days, the days signed, and a sign button usable once a day.
/// </summary>
public class DailyPanel : MonoBehaviour, LayerOderInterface
{
    // Child i is day i+1: its Text shows the reward, its first child marks it signed.
    public Transform Days;
    public Button BtnSign;

    void Start()
    {
        Init();
        LayerOderManager.GetInstance().Push(this);
    }

    void OnDestroy()
    {
        LayerOderManager.GetInstance().Remove(this);
    }

    void Init()
    {
        int signed = UserData.GetInstance().GetSignDays();
        for (int i = 0; i < Days.childCount; i++)
        {
            Transform day = Days.GetChild(i);
            day.GetComponent<Text>().text = GameData.GetInstance().SignData[i + 1].reward.ToString();
            day.GetChild(0).gameObject.SetActive(i < signed);
        }
        BtnSign.interactable = !UserData.GetInstance().IsSignToday();
    }

    public void OnClickSign()
    {
        int reward = UserData.GetInstance().Sign();
        Init();
        GameObject obj = Instantiate(LoadingManager.GetInstance().GetObject("prefab/ui/tipsPanel")) as GameObject;
        obj.transform.SetParent(transform.parent, false);
        obj.GetComponent<TipsPanel>().txt = "You got " + reward + " coins!";
    }

    public void OnBack()
    {
        OnClickClose();
    }

    public void OnClickClose()
    {
        Destroy(gameObject);
    }
}
