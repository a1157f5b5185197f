// Stands in for xLua's LuaEnv, LuaTable, LuaFunction, LuaException and attributes, running Lua on MoonSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;
using MoonSharp.Interpreter.Loaders;

namespace XLua
{
    /// <summary>
    /// Runs Lua on MoonSharp in place of xLua's native Lua state. Each LuaEnv owns one Script, kept
    /// in a weak table so that a function converted to a delegate can find its env, and LuaTable
    /// and LuaFunction wrap MoonSharp values, converting arguments and results through the env's
    /// ToLua and ToClr. The CS global comes from a Lua chunk that resolves dotted names lazily
    /// through TypeNamed and caches each step, and require goes through the env's Loader. Lua
    /// errors come out as LuaException carrying MoonSharp's decorated message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class LuaCallCSharpAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Property | AttributeTargets.Field)]
    public class CSharpCallLuaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field)]
    public class HotfixAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class BlackListAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
        public LuaException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>One Lua state (a MoonSharp Script). C# objects handed to Lua, and the types scripts reach through CS, are exposed by MoonSharp's automatic UserData registration.</summary>
    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        static LuaEnv()
        {
            // MoonSharp takes the UnityEngine stand-in's types for a real Unity player and then prints an error about its
            // Unity asset loader on stdout (the program's screen). Mark its platform detection done (not Unity) before Script
            // is first touched; the scripts get a plain .NET platform and this stand-in's own loader.
            typeof(MoonSharp.Interpreter.Platforms.PlatformAutoDetector).GetField("m_AutoDetectionsDone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, true);
            Script.GlobalOptions.Platform = new MoonSharp.Interpreter.Platforms.DotNetCorePlatformAccessor();
            UserData.RegistrationPolicy = new DelegateArguments(InteropRegistrationPolicy.Automatic);
        }

        /// <summary>
        /// Automatic registration that, as xLua does, lets a Lua function stand where a registered type's
        /// method takes a delegate: MoonSharp converts a function to a delegate type only through a custom
        /// converter, so one is set for each delegate parameter type when the type is registered.
        /// </summary>
        sealed class DelegateArguments : IRegistrationPolicy
        {
            readonly IRegistrationPolicy inner;
            public DelegateArguments(IRegistrationPolicy inner) { this.inner = inner; }
            public bool AllowTypeAutoRegistration(Type type) => inner.AllowTypeAutoRegistration(type);
            public IUserDataDescriptor HandleRegistration(IUserDataDescriptor newDescriptor, IUserDataDescriptor oldDescriptor)
            {
                var delegates = newDescriptor?.Type.GetMethods().SelectMany(m => m.GetParameters()).Select(p => p.ParameterType)
                    .Where(t => t.IsSubclassOf(typeof(MulticastDelegate))) ?? Enumerable.Empty<Type>();
                foreach (Type t in delegates.Distinct())
                    Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, t,
                        v => envs.TryGetValue(v.Function.OwnerScript, out LuaEnv env) ? new LuaFunction(env, v).Cast(t) : null);
                return inner.HandleRegistration(newDescriptor, oldDescriptor);
            }
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Script, LuaEnv> envs = new System.Runtime.CompilerServices.ConditionalWeakTable<Script, LuaEnv>();

        internal readonly Script script;
        readonly List<CustomLoader> loaders = new List<CustomLoader>();
        bool disposed;

        public LuaEnv()
        {
            script = new Script(CoreModules.Preset_Complete);
            envs.Add(script, this);
            script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
            script.Options.ScriptLoader = new Loader(this);
            var package = new Table(script);
            package["path"] = "./?.lua;./?/init.lua";
            package["loaded"] = new Table(script);
            script.Globals["package"] = package;
            script.Call(script.LoadString(CS, null, "CS"), (Func<string, DynValue>)TypeNamed);
            Global = new LuaTable(this, script.Globals);
        }

        // xLua's CS table: CS.Namespace.Type is the type's static userdata (static members; calling it
        // constructs, through MoonSharp's __new); any other name is a namespace to go on with.
        const string CS = @"local typeNamed = ...
local function namespace(path)
    return setmetatable({}, { __index = function(t, name)
        local full = path and path .. '.' .. name or name
        local static = typeNamed(full)
        local v = static and setmetatable({}, { __index = static, __newindex = static,
            __call = function(_, ...) return static.__new(...) end }) or namespace(full)
        rawset(t, name, v)
        return v
    end })
end
CS = namespace(nil)";

        static DynValue TypeNamed(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name);
                if (t != null) return UserData.CreateStatic(t);
            }
            return DynValue.Nil;
        }

        public LuaTable Global { get; }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            Check();
            try { return ToObjects(script.DoString(chunk, env?.table, chunkName)); }
            catch (InterpreterException e) { throw new LuaException(e.DecoratedMessage ?? e.Message, e); }
        }

        public object[] DoString(byte[] chunk, string chunkName = "chunk", LuaTable env = null) => DoString(Encoding.UTF8.GetString(chunk), chunkName, env);

        public LuaTable NewTable() { Check(); return new LuaTable(this, new Table(script)); }
        public void AddLoader(CustomLoader loader) { Check(); loaders.Add(loader); }
        /// <summary>
        /// Does nothing here, while xLua's Tick frees Lua references queued for release.
        /// </summary>
        public void Tick() { }
        /// <summary>
        /// Only sets a flag, so later DoString, NewTable and AddLoader calls throw; the MoonSharp
        /// script stays usable and LuaFunction calls still run, whereas xLua's Dispose closes the
        /// native Lua state.
        /// </summary>
        public void Dispose() { disposed = true; }
        void Check() { if (disposed) throw new InvalidOperationException("LuaEnv has been disposed"); }

        internal object[] ToObjects(DynValue v)
        {
            if (v == null || v.IsVoid()) return null;
            if (v.Type == DataType.Tuple) return v.Tuple.Select(x => ToClr(x, typeof(object))).ToArray();
            return new[] { ToClr(v, typeof(object)) };
        }

        internal DynValue ToLua(object o)
        {
            switch (o)
            {
                case null: return DynValue.Nil;
                case DynValue d: return d;
                case LuaTable t: return DynValue.NewTable(t.table);
                case LuaFunction f: return f.fn;
                case Type ty: return UserData.CreateStatic(ty);
                default: return DynValue.FromObject(script, o);
            }
        }

        internal object ToClr(DynValue v, Type type)
        {
            if (v == null || v.IsNil()) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type == typeof(DynValue)) return v;
            if (v.Type == DataType.Table && (type == typeof(LuaTable) || type == typeof(object))) return new LuaTable(this, v.Table);
            if (v.Type == DataType.Function || v.Type == DataType.ClrFunction)
            {
                var f = new LuaFunction(this, v);
                if (type == typeof(LuaFunction) || type == typeof(object)) return f;
                if (typeof(Delegate).IsAssignableFrom(type)) return f.Cast(type);
            }
            if (v.Type == DataType.UserData && v.UserData.Object != null && type.IsInstanceOfType(v.UserData.Object)) return v.UserData.Object;
            if (type == typeof(object)) return v.ToObject();
            if (type.IsEnum) return Enum.ToObject(type, (long)v.Number);
            return v.ToObject(type);
        }

        /// <summary>`require` goes through the custom loaders first (xLua order), then package.path on disk.</summary>
        sealed class Loader : ScriptLoaderBase
        {
            readonly LuaEnv env;
            readonly Dictionary<string, byte[]> found = new Dictionary<string, byte[]>();
            public Loader(LuaEnv env) { this.env = env; }
            public override bool ScriptFileExists(string name) => found.ContainsKey(name) || File.Exists(name);
            public override object LoadFile(string file, Table globalContext)
                => found.TryGetValue(file, out var b) ? Encoding.UTF8.GetString(b) : File.ReadAllText(file);
            public override string ResolveModuleName(string modname, Table globalContext)
            {
                foreach (var l in env.loaders)
                {
                    string path = modname;
                    byte[] bytes = l(ref path);
                    if (bytes != null) { string key = "@" + path; found[key] = bytes; return key; }
                }
                string pattern = env.script.Globals.Get("package").Table?.Get("path").CastToString() ?? "";
                foreach (var p in pattern.Split(';'))
                {
                    string file = p.Replace("?", modname.Replace('.', '/'));
                    if (file.Length > 0 && File.Exists(file)) return file;
                }
                return null;
            }
        }
    }

    public class LuaBase : IDisposable
    {
        internal readonly LuaEnv env;
        internal LuaBase(LuaEnv env) { this.env = env; }
        /// <summary>
        /// Does nothing here, while xLua's Dispose releases the registry reference that keeps the
        /// Lua value alive.
        /// </summary>
        public virtual void Dispose() { }
    }

    public class LuaTable : LuaBase
    {
        internal readonly Table table;
        internal LuaTable(LuaEnv env, Table table) : base(env) { this.table = table; }

        public void Set<TKey, TValue>(TKey key, TValue value) => table.Set(env.ToLua(key), env.ToLua(value));
        public TValue Get<TValue>(string key) => (TValue)env.ToClr(table.Get(key), typeof(TValue));
        public TValue Get<TKey, TValue>(TKey key) => (TValue)env.ToClr(table.Get(env.ToLua(key)), typeof(TValue));
        public void Get<TKey, TValue>(TKey key, out TValue value) => value = Get<TKey, TValue>(key);
        public bool ContainsKey<TKey>(TKey key) => !table.Get(env.ToLua(key)).IsNil();

        public void SetMetaTable(LuaTable metaTable) => table.MetaTable = metaTable?.table;
        public int Length => table.Length;
        public override string ToString() => "table :" + table.GetHashCode();
    }

    public class LuaFunction : LuaBase
    {
        internal readonly DynValue fn;
        internal LuaFunction(LuaEnv env, DynValue fn) : base(env) { this.fn = fn; }

        public object[] Call(params object[] args)
        {
            try { return env.ToObjects(env.script.Call(fn, (args ?? Array.Empty<object>()).Select(env.ToLua).ToArray())); }
            catch (InterpreterException e) { throw new LuaException(e.DecoratedMessage ?? e.Message, e); }
        }

        public T Cast<T>() where T : class => (T)(object)Cast(typeof(T));

        /// <summary>Builds a delegate of the given type that calls this function and converts the first result.</summary>
        internal Delegate Cast(Type delegateType)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression call = Expression.Call(Expression.Constant(this), typeof(LuaFunction).GetMethod(nameof(CallFor), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))), Expression.Constant(invoke.ReturnType, typeof(Type)));
            Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda(delegateType, body, ps).Compile();
        }

        internal object CallFor(object[] args, Type ret)
        {
            DynValue r;
            try { r = env.script.Call(fn, args.Select(env.ToLua).ToArray()); }
            catch (InterpreterException e) { throw new LuaException(e.DecoratedMessage ?? e.Message, e); }
            if (ret == typeof(void)) return null;
            if (r.Type == DataType.Tuple) r = r.Tuple.Length > 0 ? r.Tuple[0] : DynValue.Nil;
            return env.ToClr(r, ret);
        }
    }
}
