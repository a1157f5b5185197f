// Stands in for xLua's native binding layer (LuaDLL.Lua, ObjectTranslator(Pool), Utils) used only by src/XLua/CSObjectWrap; nothing registers those wrappers, so every member throws.
using System;

namespace XLua.LuaDLL
{
    /// <summary>
    /// Imitates xLua's native binding API only so generated wrapper code compiles: every public
    /// method of Lua, ObjectTranslator, ObjectTranslatorPool and Utils throws NotSupportedException
    /// instead of touching a Lua state, and only the enum and index constants carry values.
    /// </summary>
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        static NotSupportedException NoState() => new NotSupportedException("xLua's native state is not available in the stand-in (the generated wrappers are never registered)");
        public static int luaL_error(IntPtr L, string message) => throw NoState();
        public static int lua_gettop(IntPtr L) => throw NoState();
        public static XLua.LuaTypes lua_type(IntPtr L, int index) => throw NoState();
        public static double lua_tonumber(IntPtr L, int index) => throw NoState();
    }
}

namespace XLua
{
    public enum LuaTypes { LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN, LUA_TLIGHTUSERDATA, LUA_TNUMBER, LUA_TSTRING, LUA_TTABLE, LUA_TFUNCTION, LUA_TUSERDATA, LUA_TTHREAD }

    public class ObjectTranslator
    {
        static NotSupportedException NoState() => new NotSupportedException("xLua's object translator is not available in the stand-in");
        public object FastGetCSObj(IntPtr L, int index) => throw NoState();
        public object GetObject(IntPtr L, int index, Type type) => throw NoState();
        public void Push(IntPtr L, object o) => throw NoState();
    }

    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        public ObjectTranslator Find(IntPtr L) => throw new NotSupportedException("no xLua state is registered in the stand-in");
    }

    public static class Utils
    {
        public const int OBJ_META_IDX = -4, METHOD_IDX = -3, GETTER_IDX = -2, SETTER_IDX = -1;
        public const int CLS_IDX = -4, CLS_META_IDX = -3, CLS_GETTER_IDX = -2, CLS_SETTER_IDX = -1;
        static NotSupportedException NoState() => new NotSupportedException("xLua's registration is not available in the stand-in");
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int metaCount, int methodCount, int getterCount, int setterCount, int typeId = -1) => throw NoState();
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer, LuaDLL.lua_CSFunction csNewIndexer, Type baseType, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer) => throw NoState();
        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int classFieldCount, int staticGetterCount, int staticSetterCount) => throw NoState();
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator) => throw NoState();
        public static void RegisterFunc(IntPtr L, int idx, string name, LuaDLL.lua_CSFunction func) => throw NoState();
        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string name, object obj) => throw NoState();
    }
}
