/*
 * Exposes UnityEngine.WaitForSeconds to Lua, with no instance members and a constructor that takes
 * one Lua number.
 */
using System;
using UnityEngine;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
namespace XLua.CSObjectWrap
{
    public class UnityEngineWaitForSecondsWrap 
    {
        public UnityEngineWaitForSecondsWrap()
        {
        }     
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UnityEngine.WaitForSeconds), L, translator, 0, 0, 0, 0, -1);
			Utils.EndObjectRegister(typeof(UnityEngine.WaitForSeconds), L, translator, null, null, null, null, null);
            // The count of 1 reserves room for the single class field, UnderlyingSystemType,
            // registered next.
            Utils.BeginClassRegister(typeof(UnityEngine.WaitForSeconds), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.WaitForSeconds));

			
			Utils.EndClassRegister(typeof(UnityEngine.WaitForSeconds), L, translator);
        }
		
		
        [MonoPInvokeCallbackAttribute(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int __CreateInstance(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            try {
                // When Lua calls the class table, index 1 holds that table, so WaitForSeconds(0.5)
                // gives a top of 2 with the number at index 2.
                if(LuaAPI.lua_gettop(L) == 2 && (LuaAPI.lua_type(L, 2) == LuaTypes.LUA_TNUMBER))
                {
                    // lua_tonumber yields a double, which is narrowed to float here.
                    float _seconds = (float)LuaAPI.lua_tonumber(L, 2);
                    				
					var gen_ret = new UnityEngine.WaitForSeconds(_seconds);
					translator.Push(L, gen_ret);
					
                    return 1;
                }
            }
            catch(System.Exception gen_e) {
                // Construction or push failures surface as Lua errors carrying the exception text.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            // Reached for a wrong argument count or a non-number argument.
            return LuaAPI.luaL_error(L, "invalid arguments to UnityEngine.WaitForSeconds constructor!");
            
        }

	}
}
