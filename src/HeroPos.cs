/*
 * Places this object at a fixed x and y and at z = -GameConfig.PreLen. This happens once at Start
 * and again whenever Msg_HeroPos is broadcast; the message payload is ignored.
 */
using UnityEngine;
using System.Collections.Generic;
//主角位置控制
public class HeroPos : MonoBehaviour {
    private Transform StartCamera;
    public int sex = 1;
    void Awake ()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_HeroPos",SetHeroAndStartPos);
    }
    void OnDestroy ()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_HeroPos",SetHeroAndStartPos);
    }
    //启动时获取初始位置信息
    void Start()
    {
        SetHeroAndStartPos(null);
    }
    // Update is called once per frame
    void Update()
    {
    }
    //为主角和初始视角点装载位置
    public void SetHeroAndStartPos (object data)
    {
        transform.position = new Vector3(0.66f,0.1f,-GameConfig.PreLen);
    }
}
