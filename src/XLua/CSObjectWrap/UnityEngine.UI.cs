/*
 * Exposes ten UnityEngine.EventSystems handler interfaces to Lua through XLua, with one wrapper
 * class per interface. Nine of the classes follow the same pattern: a static __Register adds one
 * callback to the object-side registration and adds a class table holding the interface's
 * System.Type. A static function for that callback then runs when Lua calls the method on a C#
 * object. IEventSystemHandler's wrap registers no method at all. No wrapper keeps state; every
 * static function looks up the ObjectTranslator for the state it is given. Interfaces have no
 * constructor, so the class-level constructor entry of every wrap raises a Lua error.
 */
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;

using System;
using XLua;
namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Wraps the base handler interface, which has no callable methods here, so its registration
    /// only opens and closes the object side and fills the class table.
    /// </summary>
    public class UnityEngineEventSystemsIEventSystemHandlerWrap 
    {
        
        
        
        /// <summary>
        /// Holds no state; everything Lua reaches is static, so creating an instance has no effect
        /// on registration.
        /// </summary>
        public UnityEngineEventSystemsIEventSystemHandlerWrap()
        {
        }
        
		/// <summary>
		/// The attribute marks the method as a native callback, which ahead-of-time compiled Unity
		/// builds need before a static method can be handed to Lua as a function pointer.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			// Lua code that calls the class table as if it were a constructor ends up here, and
			// the call becomes a Lua error that names the interface.
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IEventSystemHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			// The translator is looked up from the pool by the given state instead of being cached
			// in a field, so registration works against whichever state is passed in.
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// All counts are zero, and nothing is registered between this call and
			// EndObjectRegister below.
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IEventSystemHandler), L, translator, 0, 0, 0, 0, -1);
			
			// Closes the object-side block opened above; method entries for instances must be
			// registered between the Begin and End calls.
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IEventSystemHandler), L, translator, null, null, 
			    null, null, null);

		    // The class-level block opens only after the object side has closed; __CreateInstance
		    // is passed as the constructor, and the 1 matches the single RegisterObject call that
		    // follows.
		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IEventSystemHandler), L, __CreateInstance, 1, 0, 0);
			// Stores the interface's System.Type under the name UnderlyingSystemType in the class
			// table, so Lua can read the Type from the class itself.
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IEventSystemHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IEventSystemHandler), L, translator);
		}
    }
    
    /// <summary>
    /// Wraps IInitializePotentialDragHandler and exposes its one method to Lua under the same name.
    /// </summary>
    public class UnityEngineEventSystemsIInitializePotentialDragHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIInitializePotentialDragHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			// Because there is nothing to construct, a constructor call from Lua is turned into an
			// error and nothing is pushed.
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IInitializePotentialDragHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// The second count is 1 here, against 0 in the base handler wrap, matching the one
			// RegisterFunc call under METHOD_IDX just below.
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IInitializePotentialDragHandler), L, translator, 0, 1, 0, 0, -1);
			
			// Binds the Lua-visible name OnInitializePotentialDrag to the static function below,
			// so a Lua call obj:OnInitializePotentialDrag(data) reaches it.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnInitializePotentialDrag", _m_OnInitializePotentialDrag);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IInitializePotentialDragHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IInitializePotentialDragHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IInitializePotentialDragHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IInitializePotentialDragHandler), L, translator);
		}
		
		
		/// <summary>
		/// Lua calls this with the target object at stack index 1 and the event data at index 2,
		/// which is the layout that a colon call from Lua produces.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnInitializePotentialDrag(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                // FastGetCSObj fetches the object at index 1, and the cast assumes that it
                // implements the interface; this happens before the try, so only the later steps
                // are turned into Lua errors by the catch.
                UnityEngine.EventSystems.IInitializePotentialDragHandler gen_to_be_invoked = (UnityEngine.EventSystems.IInitializePotentialDragHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                // GetObject converts the second argument toward PointerEventData. If it yields an
                // object of some other type, the cast throws InvalidCastException, and the catch
                // reports that to Lua.
                UnityEngine.EventSystems.PointerEventData gen_param_0 = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                
                // If the target is null, this call throws NullReferenceException inside the try,
                // and it surfaces as a Lua error.
                gen_to_be_invoked.OnInitializePotentialDrag( gen_param_0 );
                
                
                
                // The return value is the number of results left for the Lua caller; the handler
                // returns void, so nothing is pushed and the count is 0.
                return 0;
            } catch(System.Exception gen_e) {
                // Any exception from the conversion or the handler becomes a Lua error whose
                // message is "c# exception:" followed by the exception's ToString text, which
                // carries its type, message and stack trace.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps IPointerClickHandler with the same layout as the drag wrap above; only the interface
    /// type and the method name differ.
    /// </summary>
    public class UnityEngineEventSystemsIPointerClickHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIPointerClickHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IPointerClickHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// One method is registered, so the method count is 1; the other counts stay 0, and -1
			// is passed last, as in every wrap in this file.
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IPointerClickHandler), L, translator, 0, 1, 0, 0, -1);
			
			// The Lua name OnPointerClick maps to _m_OnPointerClick; renaming either side without
			// the other breaks the lookup from Lua.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnPointerClick", _m_OnPointerClick);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IPointerClickHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IPointerClickHandler), L, __CreateInstance, 1, 0, 0);
			// The Type stored here is the interface itself, not the class of any object that
			// implements it.
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IPointerClickHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IPointerClickHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnPointerClick(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UnityEngine.EventSystems.IPointerClickHandler gen_to_be_invoked = (UnityEngine.EventSystems.IPointerClickHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                // With obj:OnPointerClick(e) in Lua, e sits at index 2 because obj occupies index
                // 1; a plain dot call that omits obj would shift the argument.
                UnityEngine.EventSystems.PointerEventData gen_param_0 = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                
                gen_to_be_invoked.OnPointerClick( gen_param_0 );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                // Wraps the failure as a Lua error, so a Lua caller using pcall can catch it like
                // any other Lua error.
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps IPointerDownHandler; its one callback also takes PointerEventData.
    /// </summary>
    public class UnityEngineEventSystemsIPointerDownHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIPointerDownHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IPointerDownHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			// As in the other single-method wraps, a 1 for methods and zeros elsewhere mirror the
			// one registration below.
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IPointerDownHandler), L, translator, 0, 1, 0, 0, -1);
			
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnPointerDown", _m_OnPointerDown);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IPointerDownHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IPointerDownHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IPointerDownHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IPointerDownHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnPointerDown(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                // The target is resolved before entering the try; the translator and the target
                // both come from the state passed in, not from a field.
                UnityEngine.EventSystems.IPointerDownHandler gen_to_be_invoked = (UnityEngine.EventSystems.IPointerDownHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                UnityEngine.EventSystems.PointerEventData gen_param_0 = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                
                // The handler runs synchronously, and any exception it throws is caught just
                // below.
                gen_to_be_invoked.OnPointerDown( gen_param_0 );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps IPointerEnterHandler and exposes OnPointerEnter to Lua.
    /// </summary>
    public class UnityEngineEventSystemsIPointerEnterHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIPointerEnterHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IPointerEnterHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IPointerEnterHandler), L, translator, 0, 1, 0, 0, -1);
			
			// This is the only instance-level entry for the interface; members that are not
			// registered between Begin and EndObjectRegister cannot be reached from Lua through
			// this wrap.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnPointerEnter", _m_OnPointerEnter);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IPointerEnterHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IPointerEnterHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IPointerEnterHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IPointerEnterHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnPointerEnter(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UnityEngine.EventSystems.IPointerEnterHandler gen_to_be_invoked = (UnityEngine.EventSystems.IPointerEnterHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                // A Lua argument that does not convert to PointerEventData fails at the cast
                // inside the try and is reported as a Lua error.
                UnityEngine.EventSystems.PointerEventData gen_param_0 = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                
                gen_to_be_invoked.OnPointerEnter( gen_param_0 );
                
                
                
                // Zero results are returned, so a Lua expression that reads the call's value gets
                // nothing from it.
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps IPointerExitHandler, the counterpart of the enter wrap above, with the same
    /// registration counts.
    /// </summary>
    public class UnityEngineEventSystemsIPointerExitHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIPointerExitHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IPointerExitHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IPointerExitHandler), L, translator, 0, 1, 0, 0, -1);
			
			// Registers OnPointerExit as the single method for instances of the interface.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnPointerExit", _m_OnPointerExit);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IPointerExitHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IPointerExitHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IPointerExitHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IPointerExitHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnPointerExit(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UnityEngine.EventSystems.IPointerExitHandler gen_to_be_invoked = (UnityEngine.EventSystems.IPointerExitHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                UnityEngine.EventSystems.PointerEventData gen_param_0 = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                
                // Errors thrown by the handler come back to Lua with the C# stack trace embedded
                // in the message text.
                gen_to_be_invoked.OnPointerExit( gen_param_0 );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps IPointerUpHandler in the same one-method form.
    /// </summary>
    public class UnityEngineEventSystemsIPointerUpHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIPointerUpHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IPointerUpHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IPointerUpHandler), L, translator, 0, 1, 0, 0, -1);
			
			// Registers OnPointerUp under METHOD_IDX; the count of 1 given to BeginObjectRegister
			// above covers this one entry.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnPointerUp", _m_OnPointerUp);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IPointerUpHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IPointerUpHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IPointerUpHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IPointerUpHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnPointerUp(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UnityEngine.EventSystems.IPointerUpHandler gen_to_be_invoked = (UnityEngine.EventSystems.IPointerUpHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                // The event data is read from index 2; index 1 was taken by the target lookup
                // before the try.
                UnityEngine.EventSystems.PointerEventData gen_param_0 = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                
                gen_to_be_invoked.OnPointerUp( gen_param_0 );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps IScrollHandler; its callback takes PointerEventData like the pointer wraps.
    /// </summary>
    public class UnityEngineEventSystemsIScrollHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIScrollHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IScrollHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IScrollHandler), L, translator, 0, 1, 0, 0, -1);
			
			// Registers OnScroll as the single instance method.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnScroll", _m_OnScroll);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IScrollHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IScrollHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IScrollHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IScrollHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnScroll(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UnityEngine.EventSystems.IScrollHandler gen_to_be_invoked = (UnityEngine.EventSystems.IScrollHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                UnityEngine.EventSystems.PointerEventData gen_param_0 = (UnityEngine.EventSystems.PointerEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
                
                // Runs the scroll handler on the resolved target; a null target or argument
                // failure is turned into a Lua error by the catch.
                gen_to_be_invoked.OnScroll( gen_param_0 );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps ISelectHandler, whose callback takes BaseEventData rather than PointerEventData.
    /// </summary>
    public class UnityEngineEventSystemsISelectHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsISelectHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.ISelectHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.ISelectHandler), L, translator, 0, 1, 0, 0, -1);
			
			// Registers OnSelect, keeping the same registration counts as the pointer wraps.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnSelect", _m_OnSelect);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.ISelectHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.ISelectHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.ISelectHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.ISelectHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnSelect(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UnityEngine.EventSystems.ISelectHandler gen_to_be_invoked = (UnityEngine.EventSystems.ISelectHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                // The argument is converted to BaseEventData, the parameter type OnSelect
                // declares; PointerEventData is not used here.
                UnityEngine.EventSystems.BaseEventData gen_param_0 = (UnityEngine.EventSystems.BaseEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.BaseEventData));
                
                gen_to_be_invoked.OnSelect( gen_param_0 );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    /// <summary>
    /// Wraps IUpdateSelectedHandler, which like the select wrap passes BaseEventData to its one
    /// callback.
    /// </summary>
    public class UnityEngineEventSystemsIUpdateSelectedHandlerWrap 
    {
        
        
        
        public UnityEngineEventSystemsIUpdateSelectedHandlerWrap()
        {
        }
        
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
            
			return LuaAPI.luaL_error(L, "UnityEngine.EventSystems.IUpdateSelectedHandler does not have a constructor!");
        }
        
		public static void __Register(RealStatePtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UnityEngine.EventSystems.IUpdateSelectedHandler), L, translator, 0, 1, 0, 0, -1);
			
			// Registers OnUpdateSelected as the only method reachable on instances from Lua.
			Utils.RegisterFunc(L, Utils.METHOD_IDX, "OnUpdateSelected", _m_OnUpdateSelected);
			
			Utils.EndObjectRegister(typeof(UnityEngine.EventSystems.IUpdateSelectedHandler), L, translator, null, null, 
			    null, null, null);

		    Utils.BeginClassRegister(typeof(UnityEngine.EventSystems.IUpdateSelectedHandler), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UnderlyingSystemType", typeof(UnityEngine.EventSystems.IUpdateSelectedHandler));
            
			
            Utils.EndClassRegister(typeof(UnityEngine.EventSystems.IUpdateSelectedHandler), L, translator);
		}
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _m_OnUpdateSelected(RealStatePtr L)
        {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
                UnityEngine.EventSystems.IUpdateSelectedHandler gen_to_be_invoked = (UnityEngine.EventSystems.IUpdateSelectedHandler)translator.FastGetCSObj(L, 1);
            
            try {
            
                // As in the select wrap, the second Lua argument is converted to BaseEventData
                // before the handler is called.
                UnityEngine.EventSystems.BaseEventData gen_param_0 = (UnityEngine.EventSystems.BaseEventData)translator.GetObject(L, 2, typeof(UnityEngine.EventSystems.BaseEventData));
                
                gen_to_be_invoked.OnUpdateSelected( gen_param_0 );
                
                
                
                return 0;
            } catch(System.Exception gen_e) {
                // The last wrap reports failures the same way as the others: the error message
                // starts with "c# exception:".
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		
    }
    
    
    
    
    
    
}
