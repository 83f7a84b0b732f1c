/*
 * Lazily creates one hidden GameObject that survives scene loads and carries both the BGMPlayer
 * component and the AudioSource for background music; static getters hand either one out.
 */
using UnityEngine;

public class BGMPlayer : MonoBehaviour {

	private static BGMPlayer _instance;

	private static AudioSource _source;

	private string bgmName = string.Empty;
    
    public string BgmName { get { return bgmName; } set { bgmName = value; } }
    //此处为单实例，适用于背景音乐音源管理器，在场景内切换不销毁。
	public static BGMPlayer GetInstance()
	{
		//判断实例是否存在，不存在则新建一个实例，并将该实例设为不可销毁。
		if (_instance == null){
			GameObject obj = new GameObject();
			DontDestroyOnLoad(obj);
			_instance = obj.AddComponent<BGMPlayer>();
            _source = obj.AddComponent<AudioSource>();
			obj.name = _instance.GetType().Name;
            obj.hideFlags = HideFlags.HideInHierarchy;
		}

		return _instance;

	}

    public static AudioSource GetAudioSource()
    {
        // Unity's overloaded null check also treats a destroyed instance as null, so this path
        // builds a fresh object with a fresh AudioSource.
        if(_instance == null)
        {
            GetInstance();
        }
        return _source;
    }

    //对象初始化函数
    public virtual void Awake()
	{
		
	}
	//Use this for initialization
	public virtual void Start () {
	}
	// Update is called once per frame
	public virtual void Update () {
	}
	//当对象被销毁时调用
	void OnDestroy()
	{
	}

	//当对象被启用时调用
	void OnEnable()
	{
            
	}
	//当对象被禁用时调用
	void OnDisable()
	{
	}
}
