/*
 * Exposes Unity's Physics2DRaycaster to Lua through xLua. __Register builds the instance metatable
 * with one method, Raycast, and a class table whose constructor call raises a Lua error and which
 * holds UnderlyingSystemType. Lua calls to Raycast arrive at _m_Raycast, which reads its arguments
 * from the Lua stack, calls the C# method and pushes no results back.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using XLua.LuaDLL;
using UnityEngine.EventSystems;

namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    public class UnityEngineEventSystemsPhysics2DRaycasterWrap 
    {

        public UnityEngineEventSystemsPhysics2DRaycasterWrap() { }
		
        public static void __Register(IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // The method count of 1 matches the single RegisterFunc call below.
            Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.Physics2DRaycaster), L, translator, 0, 1, 0, 0, -1);
            
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "Raycast", _m_Raycast);
			
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.Physics2DRaycaster), L, translator, null, null,
			    null, null, null);

            Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.Physics2DRaycaster), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.Physics2DRaycaster));
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.Physics2DRaycaster), L, translator);
        }

        [MonoPInvokeCallbackAttribute(typeof(lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            // Lua code can only work with instances it gets from elsewhere, because calling the
            // class raises this error.
            return LuaDLL.Lua.luaL_error(L, "UnityEngine.EventSystems.Physics2DRaycaster does not have a constructor!");
        }
        
        [MonoPInvokeCallbackAttribute(typeof(lua_CSFunction))]
        static int _m_Raycast(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
			// This read happens before the try block, so a failure here is not turned into the
			// exception message below.
			UnityEngine.EventSystems.Physics2DRaycaster gen_to_be_invoked = (UnityEngine.EventSystems.Physics2DRaycaster)translator.FastGetCSObj(L, 1);
			
            try {
                
                {
                    
                    UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                    // Raycast appends its hits to this list, which comes from Lua at stack slot 3.
                    System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult> resultAppendList = (System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>)translator.GetObject(L, 3, typeof(System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>));
                    
                    gen_to_be_invoked.Raycast( eventData, resultAppendList );
                    
                    
                    
                    // Zero tells Lua that nothing was pushed as a return value.
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                // Any C# exception becomes a Lua error whose text includes the exception.
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
    }
}
