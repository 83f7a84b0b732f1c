/*
 * Drives view changes. A "Msg_GoTo" message or ToStartLoad switches to the loading scene and
 * records the target view. StartLoad arms the loop, and Update then loads that view's listed
 * prefab paths through ResourcesManager one at a time, each waiting for the previous one. The game
 * view adds five paths picked from settings and equipment. When the count is reached, AllLoaded
 * shifts the view names and posts "Msg_LoadDone", and UnLoadLastViewRes drops the references the
 * previous view took.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    static LoadingManager _instance = null;
    public static LoadingManager GetInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject();
            _instance = obj.AddComponent<LoadingManager>();
            obj.name = "loadingManager";
            DontDestroyOnLoad(obj);
            _instance.Init();
        }
        return _instance;
    }
    public static LoadingManager INSTANCE { get { return GetInstance(); } }

    /// <summary>
    /// AllLoaded moves curView into lastView and nextView into curView; an empty nextView stops
    /// Update from loading.
    /// </summary>
    public static string lastView { get; set; }
    public static string curView { get; set; }
    public static string nextView { get; set; }
    /// <summary>
    /// Maps each view key to the prefab paths loaded for it. A path may sit under several views,
    /// such as shopPanel under game and start, and each load retains it once more.
    /// </summary>
    public static Dictionary<string, List<string>> loadData = new Dictionary<string, List<string>>();
    // The game view's five picked paths of each load, oldest first.
    List<string> gameRes = new List<string>();

    public bool CurResLoaded { get; private set; }

    /// <summary>
    /// resNum is the total to load for nextView, and loadIndex is the last slot started, -1 before
    /// the first.
    /// </summary>
    int resNum = 0;
    bool startLoad;
    int loadIndex = -1;
    string loadName = string.Empty;
    
    public void Awake()
    {
        // AddComponent in GetInstance runs Awake at once, so this listener exists from the first
        // access.
        MSGCenter.GetInstance().Register("Msg_GoTo", OnGotoMsg);
    }


    public void Init()
    {
        lastView = string.Empty;
        curView = string.Empty;
        nextView = string.Empty;

        InitGameView();
        InitStartView();
        InitMapView();
        InitInitView();
        InitSuperMapView();
    }

    void InitGameView()
    {
        List<string> list = new List<string>();
        list.Add("prefab/hero/bones");
        list.Add("prefab/hero/Hand");
        list.Add("prefab/hero/hero_1");
        list.Add("prefab/hero/hero_2");
        list.Add("prefab/ui/shopPanel");
        list.Add("prefab/ui/buySurePanel");
        list.Add("prefab/ui/winPanel");
        list.Add("prefab/ui/losePanel");
        list.Add("prefab/ui/winPanel1");
        list.Add("prefab/ui/losePanel1");
        list.Add("prefab/ui/gamePanel");
        list.Add("prefab/ui/pausePanel");
        list.Add("prefab/ui/pausePanel1");
        list.Add("prefab/ui/revivePanel");
        list.Add("prefab/ui/earnPanel");
        list.Add("prefab/ui/bowRangePanel");
        list.Add("prefab/ui/ratePanel");
        list.Add("prefab/ui/guide");
        loadData["game"] = list;
    }

    void InitInitView()
    {
        List<string> list = new List<string>();
        loadData["init"] = list;
    }

    void InitStartView()
    {
        List<string> list = new List<string>();
        list.Add("prefab/ui/equipPanel");
        list.Add("prefab/ui/settingPanel");
        list.Add("prefab/ui/shopPanel");
        list.Add("prefab/ui/dailyPanel");
        list.Add("prefab/ui/buySurePanel");
        list.Add("prefab/ui/luckyPanel");
        loadData["start"] = list;
    }



    void InitMapView()
    {
        List<string> list = new List<string>();
        list.Add("prefab/ui/stageinfoPanel");
        list.Add("prefab/ui/settingPanel");
        list.Add("prefab/ui/giftPanel");
        loadData["map"] = list;
    }

    void InitSuperMapView()
    {
        List<string> list = new List<string>();
        list.Add("prefab/ui/stageinfoPanel");
        list.Add("prefab/ui/settingPanel");
        list.Add("prefab/ui/giftPanel");
        loadData["supermap"] = list;
    }

    /// <summary>
    /// Throws for a view key with no list. Example: game has 18 paths plus 5 picked ones, giving
    /// 23; start gives 6; init gives 0.
    /// </summary>
    public int GetLoadresNum(string view)
    {
        int resNum = 0;
        resNum += loadData[view].Count;
        if(view == "game"){ resNum += 5; }
        return resNum;
    }

    // The avatar "body" is the bow prefab loaded in the game view's bow slot.
    public string GetHeroResPath(string bow)
    {
        return "prefab/bow/gong_" + bow;
    }

    /// <summary>
    /// Returns the registered asset when the path is held; otherwise it falls back to a synchronous
    /// Resources.Load that is neither registered nor counted.
    /// </summary>
    public Object GetObject(string s)
    {
        ResourcesManager.ResReference r = ResourcesManager.GetObject(s);
        if (r != null)
            return r.res;
        return Resources.Load(s);
    }

    /// <summary>
    /// LoadScene completes on a later frame, so nextView is already set by the time the loading
    /// scene starts.
    /// </summary>
    public static void ToStartLoad(string nextViewName)
    {
        SceneManager.LoadScene("loading");
        nextView = nextViewName;
    }

    /// <summary>
    /// Setting CurResLoaded to true with loadIndex at -1 lets the next Update start slot 0 at once.
    /// </summary>
    public void StartLoad()
    {
        startLoad = true;
        CurResLoaded = true;
        loadIndex = -1;
        resNum = GetLoadresNum(nextView);
    }

    public void OnGotoMsg(object data)
    {
        string nextSceneName = (string)data;
        ToStartLoad(nextSceneName);
    }

    /// <summary>
    /// Resetting loadIndex to -1 here also stops LoadGameSceneRes from adding this call's loadName
    /// to gameRes.
    /// </summary>
    public void AllLoaded()
    {
        startLoad = false;
        lastView = curView;
        curView = nextView;
        nextView = string.Empty;
        CurResLoaded = true;
        loadIndex = -1;
        StartCoroutine(LoadComplete());
    }

    public IEnumerator LoadComplete()
    {
        yield return new WaitForEndOfFrame();
        MSGCenter.GetInstance().RunListener("Msg_LoadDone", null);
    }

    /// <summary>
    /// Releases one reference per path of the previous view, the game view's five picked ones
    /// included; paths the new view also loaded stay held through their extra count. Throws if a
    /// listed path is no longer registered.
    /// </summary>
    public void UnLoadLastViewRes()
    {
        // Keys off lastView, so it acts only after AllLoaded has moved the names; an empty or
        // unknown lastView does nothing.
        if (loadData.ContainsKey(lastView))
        {
            List<string> resSet = loadData[lastView];
            for (int i = 0; i < resSet.Count; i++)
            {
                ResourcesManager.GetObject(resSet[i]).Release();
            }
            if (lastView == "game")
            {
                for (int i = 0; i < 5; i++)
                {
                    ResourcesManager.GetObject(gameRes[i]).Release();
                }
                gameRes.RemoveRange(0, 5);
            }
            Resources.UnloadUnusedAssets();
        }
    }

    IEnumerator LoadSingle(string res)
    {
        CurResLoaded = false;
        // An empty path finishes at once without touching ResourcesManager, so nothing is retained
        // for it.
        if (res == string.Empty)
        {
            CurResLoaded = true;
            yield break;
        }
        yield return StartCoroutine(ResourcesManager.LoadAsync(res));
        CurResLoaded = true;
    }

    /// <summary>
    /// Slots past the view's list are filled in a fixed order. With 23 slots, 0 to 17 come from the
    /// list, 18 is SelectCJ, 19 the arrow, 20 the bow, 21 the sight and 22 JianBa; the call after
    /// slot 22 runs AllLoaded.
    /// </summary>
    void LoadGameSceneRes()
    {
        if (loadIndex + 1 == resNum)
        {
            AllLoaded();
        }
        else if (loadIndex + 1 == resNum - 5)
        {
            loadIndex++;
            loadName = GameConfig.GetInstance().SelectCJ;
            StartCoroutine(LoadSingle(loadName));
        }
        else if (loadIndex + 1 == resNum - 4)
        {
            loadIndex++;
            // The equipped id becomes the path suffix, so an id of 3 gives prefab/arrow/arrow_3.
            loadName = "prefab/arrow/arrow_" + UserData.GetInstance().GetEquipArrow().ToString();
            StartCoroutine(LoadSingle(loadName));
        }
        else if (loadIndex + 1 == resNum - 3)
        {
            loadIndex++;
            loadName = "prefab/bow/gong_" + UserData.GetInstance().GetEquipBow().ToString();
            StartCoroutine(LoadSingle(loadName));
        }
        else if (loadIndex + 1 == resNum - 2)
        {
            loadIndex++;
            loadName = "prefab/miaozhun/maozhun_" + UserData.GetInstance().GetEquipSight().ToString();
            StartCoroutine(LoadSingle(loadName));
        }
        else if (loadIndex + 1 == resNum - 1)
        {
            loadIndex++;
            loadName = GameConfig.GetInstance().JianBa;
            StartCoroutine(LoadSingle(loadName));
        }
        else
        {
            loadIndex++;
            loadName = loadData[nextView][loadIndex];
            StartCoroutine(LoadSingle(loadName));
        }
        // Only the five picked slots reach gameRes, in slot order, so UnLoadLastViewRes can
        // release them without working the picks out again from current settings.
        if (loadIndex >= resNum - 5)
        {
            gameRes.Add(loadName);
        }
    }

    /// <summary>
    /// For views other than game, every slot is a list entry; init's empty list sends the first
    /// call straight to AllLoaded.
    /// </summary>
    void LoadNormalSceneRes()
    {
        if (loadIndex + 1 == resNum)
        {
            AllLoaded();
        }
        else
        {
            loadIndex++;
            loadName = loadData[nextView][loadIndex];
            StartCoroutine(LoadSingle(loadName));
        }
    }

    public void Update()
    {
        // Runs at most one step per frame.
        if (startLoad == true && nextView != string.Empty && CurResLoaded == true)
        {
            if(nextView == "game")
            {
                LoadGameSceneRes();
                return;
            }
            LoadNormalSceneRes();
        }
    }

}
