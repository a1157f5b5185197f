/*
 * Hosts one xLua environment and a name-keyed cache of Lua script assets. Scripts arrive as
 * TextAsset arrays, directly or from the xlua bundle info of a finished load order. Each is stored
 * under its name without the last extension. A registering XLuaBehaviour gets its own environment
 * table, falling back to the Lua globals, and runs the cached script of the same name if there is
 * one, otherwise its own. Update ticks the environment at most about once per interval.
 */
using UnityEngine;
using System.Collections.Generic;
using XLua;
using QUAROVEL;
public class XluaHotfixCtrl : HotfixControllerBase
{
    /// <summary>
    /// Static, so every instance of this controller shares the same interval timestamp.
    /// </summary>
    internal static float lastGCTime = 0;
    internal const float GCInterval = 1;
    public Dictionary<string, TextAsset> luaScripts = new Dictionary<string, TextAsset>();
    internal LuaEnv luaEnv;
    void Awake()
    {
        luaEnv = new LuaEnv();
        // Logs the Lua module search path at startup.
        luaEnv.DoString("print(package.path)");

        msgids = new ushort[]{MsgIDs.CUSTOM_LUA_LOAD_ASSIGN_ORDER,
                                MsgIDs.CUSTOM_LUA_CLEAR_ORDER,
                                MsgIDs.CUSTOM_LUA_LOAD_HANDLE_ORDER,
                                MsgIDs.CUSTOM_XLUA_REGISTER,
                                MsgIDs.Custom_XLUA_UNREGIST,
                                MsgIDs.XLUA_HANDLE_ORDER
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgIDs.CUSTOM_LUA_LOAD_ASSIGN_ORDER:
                break;
            case MsgIDs.CUSTOM_LUA_CLEAR_ORDER:
                Dispose();
                break;
            case MsgIDs.CUSTOM_LUA_LOAD_HANDLE_ORDER:
                ObjectMessage objmsg = msg as ObjectMessage;
                TextAsset[] scripts = objmsg.value as TextAsset[];
                Require(scripts);
                break;
            // The finish id (30003) of the "<appid>&xlua" load order.
            case MsgIDs.XLUA_HANDLE_ORDER:
                ObjectMessage handleOrdermsg = msg as ObjectMessage;
                OrderBase order = handleOrdermsg.value as OrderBase;
                // The first info naming the xlua bundle as an asset-bundle info supplies the
                // scripts; each info must be an XluaLoadInfo.
                List<InfoBase> infos = order.needhandleRes;
                TextAsset[] loadscripts = null;
                for (int i = 0; i < infos.Count; i++)
                {
                    XluaLoadInfo xluaInfo = infos[i] as XluaLoadInfo;
                    if(xluaInfo.resname == ResPathConfig.XLUA_BUNDLE&&xluaInfo.type == InfoType.ABInfo)
                    {
                        loadscripts = xluaInfo.load();
                        break;
                    }
                }
                Require(loadscripts);
                break;
            case MsgIDs.CUSTOM_XLUA_REGISTER:
                ObjectMessage regmsg = msg as ObjectMessage;
                RegisterScript(regmsg.value as XLuaBehaviour);
                break;
            case MsgIDs.Custom_XLUA_UNREGIST:
                ObjectMessage unregmsg = msg as ObjectMessage;
                UnRegisterScript(unregmsg.value as XLuaBehaviour);
                break;
            default:
                break;
        }

        return true;
    }
    public void Require(TextAsset[] scripts)
    {
        for (int i = 0; i < scripts.Length; i++)
        {
            // Drops only the last extension, e.g. "main.lua" becomes "main" and "a.b.lua" becomes
            // "a.b".
            string name = scripts[i].name.Substring(0, scripts[i].name.LastIndexOf('.'));
            // A script loaded again, or one a behaviour registered first, is replaced by the loaded one.
            luaScripts[name] = scripts[i];
        }
    }
    public void UnRegisterScript(XLuaBehaviour behaviour)
    {
        // Removes only the cache entry; the behaviour keeps its scriptEnv.
        string name = behaviour.luaScript.name.Substring(0, behaviour.luaScript.name.LastIndexOf('.'));
        if (luaScripts.ContainsKey(name))
        {
            luaScripts.Remove(name);
        }
    }

    public void RegisterScript(XLuaBehaviour behaviour)
    {
        if (behaviour.luaScript == null)
        {
            Debug.LogError("luaScript is null ,invaild xluaBehaviour");
            return;
        }
        // With __index set to the globals, reads fall back to the global table while assignments
        // stay in the behaviour's own table.
        LuaTable scriptEnv = luaEnv.NewTable();
        LuaTable meta = luaEnv.NewTable();
        meta.Set<string, LuaTable>("__index", luaEnv.Global);
        scriptEnv.SetMetaTable(meta);
        // Only the C# handle is released; the table remains set as scriptEnv's metatable.
        meta.Dispose();
        scriptEnv.Set("self", behaviour);
        scriptEnv.Set("_Global", this);
        behaviour.scriptEnv = scriptEnv;
        string name = behaviour.luaScript.name.Substring(0, behaviour.luaScript.name.LastIndexOf('.'));
        if (luaScripts.ContainsKey(name))
        {
            // A script already cached under this name, such as one loaded from the xlua bundle,
            // replaces the behaviour's own asset before it runs.
            behaviour.luaScript = luaScripts[name];
        }
        else
        {
            luaScripts[name] = behaviour.luaScript;
        }
        // Runs with chunk name "LuaBehaviour" in scriptEnv, so top-level definitions land in the
        // behaviour's table.
        luaEnv.DoString(behaviour.luaScript.text, "LuaBehaviour", scriptEnv);
    }
    /// <summary>
    /// Empties the cache; behaviours that are already registered keep their environments.
    /// </summary>
    public void Dispose()
    {
        List<TextAsset> alllScripts = new List<TextAsset>();
        foreach (var item in luaScripts)
        {
            alllScripts.Add(item.Value);
        }
        luaScripts.Clear();

        for (int i = 0; i < alllScripts.Count; i++)
        {
            alllScripts[i] = null;
        }
        alllScripts = null;

    }
    void Update()
    {
        // E.g. with GCInterval 1, a tick at 10.0 s allows the next one once Time.time passes 11.0
        // s.
        if (Time.time - lastGCTime > GCInterval)
        {
            luaEnv.Tick();
            lastGCTime = Time.time;
        }
    }
}
