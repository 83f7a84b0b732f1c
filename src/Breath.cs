/*
 * Builds the hand model and mounts the equipped arrow and sight on it. Start gathers skinned
 * meshes from the hand prefab and the equipped bow's prefab, merges them into one
 * SkinnedMeshRenderer on this object whose bones are matched by name, then places arrow and sight
 * instances under child transforms found by name. Other code reads the arrow and sight positions
 * through GetHandArrowPos and GetZhunxingPos and drives the animator through Idle, LaKai and
 * Shoot, which set three bools and play sounds via the message center. A "Msg_ChangeArrow" message
 * rebuilds the arrow and sight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Breath : MonoBehaviour
{
    Transform myTransform;
    bool isCtrl = false;
    float speed = 0.5f;
    float counter = 0;
    float shootCounter = 0;
    float limite = 0.5f;
    Vector3 dir;

    Vector3 originAngle;

    Transform arrowParent;
    Transform miaozhunParent;
    GameObject arrow;
    GameObject miaozhun;

    Animator handAnim;
    public Transform zhunxingTrans;
    /// <summary>
    /// What is needed to rebuild one skinned part: its shared mesh, its own material copies and its
    /// bone names, so the bones can be matched to transforms under another root.
    /// </summary>
    public struct SkinMeshInfo
    {
        public Mesh mesh;
        public List<Material> materials;
        public List<string> bonesName;
    }
    public struct AvtarInfo
    {
        /// <summary>
        /// Keyed by the SkinnedMeshRenderer's object name, so two parts with the same name make
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, SkinMeshInfo> skmr;
    }
    public struct AvtarInstanceInfo
    {
        public GameObject go;
        public AvtarInfo info;
    }

    /// <summary>
    /// Names of the child transforms that receive the arrow and sight instances.
    /// </summary>
    string arrowParentName = "J";
    string miaozhunParentName = "miaozhun";

    public void Awake()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Register("Msg_ChangeArrow", ChangeArrow);
    }

    public void OnDestroy()
    {
        BaseAllSceneSingleton<MSGCenter>.GetInstance().Remove("Msg_ChangeArrow", ChangeArrow);
    }

    /// <summary>
    /// Reads the mounted arrow instance, so Start must have run and a child named by
    /// arrowParentName must exist.
    /// </summary>
    public Vector3 GetHandArrowPos()
    {
        return arrow.transform.position;
    }

    void Start()
    {
        myTransform = transform;
        // Restored by ResetAngle.
        originAngle = myTransform.localEulerAngles;
        handAnim = myTransform.GetComponent<Animator>();
        _CreateAvtar();
        Idle();
    }

    void Update()
    {
    }

    /// <summary>
    /// Switches between two parameter sets: with control, limite 1 and speed equal to breathLimite
    /// as a percent (50 gives 0.5); without, limite 0.5 and speed 0.3.
    /// </summary>
    public void Ctrl(bool b)
    {
        isCtrl = b;
        if (isCtrl)
        {
            limite = 1f;
            speed = GameConfig.GetInstance().breathLimite * 0.01f;
        }
        else
        {
            limite = 0.5f;
            speed = 0.3f;
        }
    }

    /// <summary>
    /// The bow part's path comes from GetHeroResPath with the bow id as a string. The
    /// SkinnedMeshRenderer is added before Generate, which fetches it with GetComponent, and
    /// equipment is mounted only after the skin is built.
    /// </summary>
    void _CreateAvtar()
    {
        string handPath = string.Empty;
        string bowPath = string.Empty;

        if (UserData.GetInstance().GetEquipHero() == 1)
        {
            handPath = "prefab/hero/Hand";
        }
        else
        {
            handPath = "prefab/hero/Hand";
        }

        int bowID = UserData.GetInstance().GetEquipBow();
        bowPath = bowID.ToString();

        AvtarInstanceInfo avtarInstanceinfo = new AvtarInstanceInfo();
        AvtarInfo avtarinfo = new AvtarInfo();
        avtarInstanceinfo.info = avtarinfo;
        avtarInstanceinfo.info.skmr = new Dictionary<string, SkinMeshInfo>();

        gameObject.AddComponent<SkinnedMeshRenderer>();
        //hand
        _GetSkinMeshInfo(LoadingManager.GetInstance().GetObject(handPath) as GameObject, avtarInstanceinfo.info);
        //body
        string bodyStr = LoadingManager.INSTANCE.GetHeroResPath(bowPath);
        _GetSkinMeshInfo(LoadingManager.GetInstance().GetObject(bodyStr) as GameObject, avtarInstanceinfo.info);

        avtarInstanceinfo.go = Generate(this.gameObject, avtarInstanceinfo.info.skmr);
        avtarInstanceinfo.go.name = avtarInstanceinfo.go.name + "_";


        EquipBowArrow();
    }

    /// <summary>
    /// Includes inactive children. AvtarInfo is a struct passed by value, but its dictionary is a
    /// reference, so entries added here reach the caller. Materials are instantiated copies, so the
    /// shader change in Generate leaves the prefab's shared materials alone.
    /// </summary>
    void _GetSkinMeshInfo(GameObject prefab, AvtarInfo avtarinfo)
    {
        SkinnedMeshRenderer[] skmrs = prefab.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (SkinnedMeshRenderer skmr in skmrs)
        {
            List<string> bonesName = new List<string>();
            for (int i = 0; i < skmr.bones.Length; i++)
            {
                bonesName.Add(skmr.bones[i].name);
            }
            SkinMeshInfo skInfo = new SkinMeshInfo();
            skInfo.mesh = skmr.sharedMesh;
            skInfo.materials = new List<Material>();
            skInfo.bonesName = bonesName;
            for (int i = 0; i < skmr.sharedMaterials.Length; i++)
            {
                skInfo.materials.Add(Instantiate(skmr.sharedMaterials[i]) as Material);
            }
            avtarinfo.skmr.Add(skmr.name, skInfo);
        }
    }

    /// <summary>
    /// 换成新内容;
    /// </summary>
    public GameObject Generate(GameObject root, Dictionary<string, SkinMeshInfo> _skmr)
    {
        float time = Time.realtimeSinceStartup;

        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<Material> materials = new List<Material>();
        List<Transform> bones = new List<Transform>();
        Transform[] transforms = root.GetComponentsInChildren<Transform>();

        //　不同部件的SkinInfo
        foreach (KeyValuePair<string, SkinMeshInfo> skinInfo in _skmr)
        {
            // CombineInstance is a struct, so each Add stores a copy with the current submesh
            // index, giving one entry per submesh of every part.
            CombineInstance ci = new CombineInstance();
            // 合并子网格
            for (int submeshI = 0; submeshI < skinInfo.Value.mesh.subMeshCount; submeshI++)
            {
                ci.mesh = skinInfo.Value.mesh;
                ci.subMeshIndex = submeshI;
                combineInstances.Add(ci);
            }
            // 获取骨骼信息
            foreach (string boneName in skinInfo.Value.bonesName)
            {
                // Bones are matched by name against root's active transforms only, taking the
                // first match; names with no match are skipped.
                foreach (Transform skinBoneTrans in transforms)
                {
                    if (skinBoneTrans.name == boneName)
                    {
                        bones.Add(skinBoneTrans);
                        break;
                    }
                }
            }
            // 贴图信息
            materials.AddRange(skinInfo.Value.materials);
            // 设置贴图使用的shader
            foreach (Material mat in materials)
            {
                // Applied to every material gathered so far, so earlier parts' materials are set
                // again on each later part.
                mat.shader = Shader.Find("自定义/贴图+颜色");
            }
        }
        // 为实例化的物体附加SkinnedMeshRenderder组件
        SkinnedMeshRenderer skr = root.GetComponent<SkinnedMeshRenderer>();
        // 创建蒙皮网格
        skr.sharedMesh = new Mesh();
        // mergeSubMeshes false keeps one submesh per entry, so each lines up with the material at
        // the same index; useMatrices false combines the meshes without applying transforms.
        skr.sharedMesh.CombineMeshes(combineInstances.ToArray(), false, false);
        // 添加骨骼
        skr.bones = bones.ToArray();
        // 添加贴图
        skr.materials = materials.ToArray();
        return root;
    }

    public void EquipBowArrow()
    {
        string s = GameConfig.GetInstance().GetShowArrow();
        MountEquip(this.gameObject, arrowParentName, s);

        s = string.Concat("prefab/miaozhun/maozhun_", UserData.GetInstance().GetEquipSight());
        MountMiaozhun(this.gameObject, miaozhunParentName, s);
    }

    /// <summary>
    /// Instantiates the prefab at path s under the first transform named arrowName, searching
    /// inactive ones too, with an identity local pose; if none matches, nothing is created and
    /// arrow keeps its old value.
    /// </summary>
    public void MountEquip(GameObject root, string arrowName, string s)
    {
        Transform[] transforms = root.GetComponentsInChildren<Transform>(true);
        bool find = false;
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].name == arrowName)
            {
                arrowParent = transforms[i];
                arrow = Instantiate(LoadingManager.GetInstance().GetObject(s)) as GameObject;
                arrow.transform.parent = arrowParent;
                arrow.transform.localPosition = Vector3.zero;
                arrow.transform.localRotation = Quaternion.identity;
                arrow.transform.localScale = Vector3.one;
                find = true;
            }
            if (find)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same search for the sight; zhunxingTrans becomes the new instance's child named
    /// zhongxindian, which GetZhunxingPos reads.
    /// </summary>
    public void MountMiaozhun(GameObject root, string parentName, string s)
    {
        Transform[] transforms = root.GetComponentsInChildren<Transform>(true);
        bool find = false;
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].name == parentName)
            {
                miaozhunParent = transforms[i];
                miaozhun = Instantiate(LoadingManager.GetInstance().GetObject(s)) as GameObject;
                miaozhun.transform.parent = miaozhunParent;
                miaozhun.transform.localPosition = Vector3.zero;
                miaozhun.transform.localEulerAngles = Vector3.zero;
                miaozhun.transform.localScale = Vector3.one;
                zhunxingTrans = miaozhun.transform.Find("zhongxindian");
                find = true;
            }
            if (find)
            {
                break;
            }
        }
    }

    /// <summary>
    /// After a 0.02 s wait it shows the arrow again, puts it back under arrowParent with an
    /// identity local pose, then deactivates this object.
    /// </summary>
    public IEnumerator ReMountEquip()
    {
        yield return new WaitForSeconds(0.02f);
        arrow.SetActive(true);
        arrow.transform.parent = arrowParent;
        arrow.transform.localPosition = Vector3.zero;
        arrow.transform.localRotation = Quaternion.identity;
        arrow.transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only once an arrow is mounted, so a message arriving before Start is ignored; both
    /// arrow and sight are destroyed and rebuilt from the current equipment.
    /// </summary>
    public void ChangeArrow(object data)
    {
        if (arrow != null)
        {
            Destroy(arrow);
            Destroy(miaozhun);
            arrow = null;
            EquipBowArrow();
        }
    }

    public Vector3 GetZhunxingPos()
    {
        return zhunxingTrans.position;
    }

    /// <summary>
    /// Leaves only idle true and jumps straight to the stand state.
    /// </summary>
    public void Idle()
    {
        if (handAnim)
        {
            handAnim.SetBool("idle", true);
            handAnim.SetBool("lakai", false);
            handAnim.SetBool("she", false);
        }

        handAnim.Play("stand");
    }

    /// <summary>
    /// Leaves only she true and plays the fly sound, both only when an animator is present.
    /// </summary>
    public void Shoot()
    {
        if (handAnim)
        {
            handAnim.SetBool("she", true);
            handAnim.SetBool("idle", false);
            handAnim.SetBool("lakai", false);
            MicData data = new MicData("fly", false);
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
        }
    }

    /// <summary>
    /// Leaves only lakai true and plays the pull sound.
    /// </summary>
    public void LaKai()
    {
        if (handAnim)
        {
            handAnim.SetBool("idle", false);
            handAnim.SetBool("she", false);
            handAnim.SetBool("lakai", true);
            MicData data = new MicData("pull", false);
            BaseAllSceneSingleton<MSGCenter>.GetInstance().RunListener("PLAY_EFFECT", data);
        }
    }

    /// <summary>
    /// Does nothing before Start has cached myTransform.
    /// </summary>
    public void ResetAngle()
    {
        if (myTransform)
        {
            myTransform.localEulerAngles = originAngle;
            Idle();
        }
    }

    public void HideHero()
    {
        gameObject.SetActive(false);
    }

    public void ShowHero()
    {
        gameObject.SetActive(true);
    }
}
