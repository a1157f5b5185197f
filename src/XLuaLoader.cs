/*
 * Hosts one xLua environment, feeds it Lua scripts from an in-memory table or a file path, and
 * keeps a keyed data store. The Instance getter finds or creates the loader object and gives it a
 * new LuaEnv. require then installs the script loader, exposes this object to Lua as the global
 * "loader" and requires the entry script. loadfinish fires initSuccess, and initFailed fires when
 * there is no environment or a LuaException occurs. Update ticks the environment every frame, and
 * OnDestroy disposes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using XLua;

public class XLuaLoader : MonoBehaviour
{
    private static XLuaLoader instance = null;
    private static readonly object instanceLock = new object();

    public static XLuaLoader Instance
    {
        get
        {
            // A scene object named "XLuaLoader" is used first, and the prefab from Resources is
            // instantiated only when that object is absent or lacks the component.
            if (null == instance)
            {
                lock (instanceLock)
                {
                    GameObject obj = GameObject.Find("XLuaLoader");
                    if (obj)
                    {
                        instance = obj.GetComponent<XLuaLoader>();
                    }
                    if (!instance)
                    {
                        instance = Instantiate<XLuaLoader>(Resources.Load<XLuaLoader>("Prefabs/controllers/hotfix/XluaLoader"));
                    }
                    // A new LuaEnv is created each time the instance is resolved here, including
                    // when an existing scene object is reused.
                    instance.luaEnv = new LuaEnv();
                }
            }
            return instance;
        }
    }

    protected enum RootPath
    {
        DataPath = 0,
        StreamingAssetsPath,
        PersistentDataPath,
        TemporaryCachePath,
        Custom
    }

    public UnityEvent initSuccess;
    public UnityEvent initFailed;
    [UnityEngine.SerializeField]
    protected RootPath rootPath = RootPath.Custom;

    /// <summary>
    /// Joins the chosen Unity root folder and the path field with '/'. For example,
    /// PersistentDataPath with "lua/main.lua" gives persistentDataPath + "/lua/main.lua", while
    /// Custom returns the field unchanged. Setting the property always switches to Custom.
    /// </summary>
    public string Path
    {
        get
        {
            string path = string.Empty;
            switch (rootPath)
            {
                case RootPath.DataPath:
                    path = Application.dataPath + "/" + this.path;
                    break;
                case RootPath.StreamingAssetsPath:
                    path = Application.streamingAssetsPath + "/" + this.path;
                    break;
                case RootPath.PersistentDataPath:
                    path = Application.persistentDataPath + "/" + this.path;
                    break;
                case RootPath.TemporaryCachePath:
                    path = Application.temporaryCachePath + "/" + this.path;
                    break;
                case RootPath.Custom:
                    path = this.path;
                    break;
                default:
                    break;
            }
            return path;
        }
        set
        {
            rootPath = RootPath.Custom;
            path = value;
        }
    }
    [SerializeField]
    protected string path = ".xml";
    internal LuaEnv luaEnv;
    public Dictionary<string, TextAsset> luaScripts = new Dictionary<string, TextAsset>();

    private Dictionary<string, object> GlobalDatas = new Dictionary<string, object>();

    private void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Registered as an xLua custom loader: a name found in luaScripts returns that asset's bytes,
    /// and null lets xLua try its other loaders, including package.path.
    /// </summary>
    private byte[] LoadLuaScript(ref string filename)
    {
        if (luaScripts.ContainsKey(filename))
        {
            return luaScripts[filename].bytes;
        }
        return null;
    }

    public bool initialized = false;

    public void require()
    {
        // With no environment, initFailed fires and nothing is loaded.
        if (luaEnv == null)
        {
            Debug.LogWarning("Xlua库未被释放，不能重新加载");
            initFailed.Invoke();
            return;
        }
        try
        {
            luaEnv.AddLoader(LoadLuaScript);
            // Appends the folder of Path to package.path and then requires the file name without
            // its extension. For example, "a/b/main.lua" adds "a/b/?.lua" and requires 'main'.
            // Path must contain a '/' for this Substring to work.
            luaEnv.DoString("package.path=package.path ..';" + Path.Substring(0, Path.LastIndexOf('/')) + "/?.lua'");
            // The global "loader" makes this object's public members, such as loadfinish and
            // SetData, callable from Lua.
            luaEnv.Global.Set("loader", this);
            luaEnv.DoString("require '" + System.IO.Path.GetFileNameWithoutExtension(Path) + "'");
        }
        catch (LuaException e)
        {
            // Only a LuaException is caught, and it fires initFailed instead of initSuccess.
            Debug.LogWarning(e.StackTrace);
            Debug.LogWarning("Xlua库初始化失败");
            initFailed.Invoke();
        }
    }

    public void loadfinish()
    {
        initSuccess.Invoke();
    }

    public void Dispose()
    {
        List<TextAsset> assetlist = new List<TextAsset>();

        foreach (var item in luaScripts)
        {
            assetlist.Add(item.Value);
        }
        luaScripts = null;
        for (int i = 0; i < assetlist.Count; i++)
        {
            assetlist[i] = null;
        }
        assetlist = null;
    }

    /// <summary>
    /// This adds or overwrites, so setting an existing id replaces its value.
    /// </summary>
    public void SetData(string id, object value)
    {
        if (GlobalDatas.ContainsKey(id))
        {
            GlobalDatas[id] = value;
        }
        else
        {
            GlobalDatas.Add(id, value);
        }
    }

    /// <summary>
    /// A missing id logs an error and returns null, which is the same result as an id stored with a
    /// null value.
    /// </summary>
    public object GetData(string id)
    {
        if (GlobalDatas.ContainsKey(id))
        {
            return GlobalDatas[id];
        }
        else
        {
            Debug.LogError("GlobalDatas not have this id   " + id);
            return null;
        }
    }


    /// <summary>
    /// The entry is removed, and a missing id only logs an error.
    /// </summary>
    public void ReleseData(string id)
    {
        if (GlobalDatas.ContainsKey(id))
        {
            GlobalDatas[id] = null;
            GlobalDatas.Remove(id);
        }
        else
        {
            Debug.LogError("GlobalDatas not have this id   " + id);
        }
    }

    public void Back()
    {
        // Returns to the built-in scene "BrowserSceneugui" with forced screen orientation, by
        // sending the scene-switch message through ApplicationManager.
        SceneBean msg = new SceneBean("BrowserSceneugui", SceneType.inbulid);
        msg.forceScreenOrientation = true;
        Singleton<ApplicationManager>.Instance.SendMsg(new ObjectMessage(MessageConst.CMD_SWITCH_SCENE_BEGIN, msg));
    }

    // Update is called once per frame
    void Update()
    {
        if (luaEnv != null)
        {
            luaEnv.Tick();
        }

    }

    void OnDestroy()
    {
        Dispose();
        // The environment Instance created goes with the loader.
        if (luaEnv != null)
        {
            luaEnv.Dispose();
            luaEnv = null;
        }
    }

}
