/*
 * One wheel slot that shows the reward set for its index and highlights itself when a spin ends.
 * Awake caches the Image and subscribes to "Msg_SpinOver", and Start fills the sprite and text
 * from GameData's LuckyData[index]. Each spin-over message carries the winning index. The matching
 * slot blinks on a looping fade, and every other slot goes back to the normal material.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// 大转盘
public class LuckyItem:MonoBehaviour
{
    public Sprite Coin;
    public Sprite Equip;
    public Text txt; public Material normal; public Material selected;

    //动画
    Sequence seq;
    Image img;


    public int index=1;

    void Awake()
    {
        img = GetComponent<Image>();
        // Registering here is paired with removal in OnDestroy, so a destroyed slot is not left
        // subscribed.
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_SpinOver", OnSpinOver);
    }
	
    void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_SpinOver", OnSpinOver);
    }
	
    // Use this for initialization
	void Start () {
        Init();
    }
	
    // Update is called once per frame
	void Update () {
		
	}

    void Init()
    { 
        //设置材质 设置数值
        img.material = normal;
        img.color = Color.white; 
        //根据端号显示数值等信息
        var data = GameData.GetInstance().LuckyData[index];
        // Type 1 shows rewardNum as a coin amount, while types 2, 3 and 4 show the Name of
        // rewardId in the bow, arrow or miaozhunqi table. Any other type leaves the sprite and
        // text unchanged.
        if (data.rewardType == 1)
        {
            img.sprite = Coin;
            txt.text = data.rewardNum.ToString();
        }
        else if (data.rewardType == 2)
        {
            img.sprite = Equip;
            txt.text = GameData.GetInstance().bowData[data.rewardId].Name; 
        }
        else if (data.rewardType == 3)
        {
            img.sprite = Equip;
            txt.text = GameData.GetInstance().arrowData[data.rewardId].Name;
        }else if (data.rewardType==4)
        {
            img.sprite = Equip;
            txt.text = GameData.GetInstance().miaozhunqiData[data.rewardId].Name;
        }
    }
    
    //消息处理函数 奖励的id，就是当前选择的idx
    public void OnSpinOver(object data)
    {
        // The payload must be a boxed int, or the cast throws InvalidCastException.
        var id = (int)data;
        if (id == index)
        {
            //选中 设置物体动画
            Select();
        }
        else
        {
            Normal();
        }
    }

    void Select()
    {
        //选中上材质
        img.material = selected;
        img.color = Color.white;
        
        // Killing the running sequence first stops two blink loops from overlapping when the same
        // slot wins twice.
        if (seq != null)
        {
            seq.Kill();
            seq = null;
        }

        seq = DOTween.Sequence();
        seq.Append(img.DOFade(0f, 0.5f).SetEase(Ease.Linear));
        seq.Append(img.DOFade(1f, 0.5f).SetEase(Ease.Linear));
        // -1 loops forever: it fades out over 0.5s and back in over 0.5s, a one-second blink,
        // until Normal kills it.
        seq.SetLoops(-1);
        seq.SetAutoKill(true);
        seq.Play();
    }

    //变回normal
    void Normal()
    {
        //杀死动效
        if (seq != null)
        {
            seq.Kill();
            seq = null;
        }
        img.material = normal;
        // Restores full alpha in case the fade was killed partway through.
        img.color = Color.white; 
    }

   


}
