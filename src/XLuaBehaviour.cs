/*
 * Hosts a Lua script as a component. Awake expects a message handler to fill scriptEnv, injects
 * objects into it, caches the lifecycle functions and calls awake. OnDestroy calls ondestroy,
 * unregisters and disposes the environment.
 */
using System;
using UnityEngine;
using XLua;
using QUAROVEL;

/// <summary>
/// Runs a Lua script as a component: XluaHotfixCtrl gives it its environment on
/// CUSTOM_XLUA_REGISTER; the script's awake/start/update/ondestroy are called like Unity's.
/// </summary>
public class XLuaBehaviour : MonoBehaviour
{
    public TextAsset luaScript;
    // objects the script sees as globals of its environment
    public InjectionParam[] injections;
    public LuaTable scriptEnv;

    private Action luaStart;
    private Action luaUpdate;
    private Action luaOnDestroy;

    void Awake()
    {
        MessageCenter.Instance.SendMsg(new ObjectMessage(MsgIDs.CUSTOM_XLUA_REGISTER, this));
        // scriptEnv must be set during the SendMsg call above. If it is not, Awake logs and
        // returns, and no Lua function ever runs, because the cached delegates stay null.
        if (scriptEnv == null)
        {
            Debug.LogError("XLuaBehaviour " + name + " has no script environment");
            return;
        }
        if (injections != null)
        {
            for (int i = 0; i < injections.Length; i++)
            {
                scriptEnv.Set(injections[i].name, injections[i].value);
            }
        }
        // awake is not kept because it is called only once, here.
        Action luaAwake = scriptEnv.Get<Action>("awake");
        luaStart = scriptEnv.Get<Action>("start");
        luaUpdate = scriptEnv.Get<Action>("update");
        luaOnDestroy = scriptEnv.Get<Action>("ondestroy");
        if (luaAwake != null)
        {
            luaAwake();
        }
    }

    void Start()
    {
        if (luaStart != null)
        {
            luaStart();
        }
    }

    void Update()
    {
        if (luaUpdate != null)
        {
            luaUpdate();
        }
    }

    void OnDestroy()
    {
        if (luaOnDestroy != null)
        {
            luaOnDestroy();
        }
        // The delegates are dropped before the environment is disposed, so none of them outlives
        // it.
        luaStart = null;
        luaUpdate = null;
        luaOnDestroy = null;
        MessageCenter.Instance.SendMsg(new ObjectMessage(MsgIDs.Custom_XLUA_UNREGIST, this));
        if (scriptEnv != null)
        {
            scriptEnv.Dispose();
            scriptEnv = null;
        }
    }
}
