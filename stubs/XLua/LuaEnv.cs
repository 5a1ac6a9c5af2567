// Stand-in for XLua (not XLua's code): LuaEnv, LuaTable and ObjectTranslator over MoonSharp, as far
// as the app's scripts call them. C# types reach Lua as MoonSharp userdata and through the global CS
// table (CS.UnityEngine.Debug.Log("x"), CS.UnityEngine.Vector3(1, 2, 3)); Lua functions convert to
// any C# delegate type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace XLua
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { }
    }

    public class LuaException : Exception
    {
        public LuaException(string message, Exception inner) : base(message, inner) { }
    }

    public class LuaEnv : IDisposable
    {
        static readonly List<Action<LuaEnv, ObjectTranslator>> initers = new List<Action<LuaEnv, ObjectTranslator>>();
        internal readonly Script script;
        public readonly ObjectTranslator translator;
        public LuaTable Global { get; }

        static LuaEnv()
        {
            // Types without a wrapper are still reachable, as xLua reaches them by reflection.
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            var cc = Script.GlobalOptions.CustomConverters;
            cc.SetScriptToClrCustomConversion(DataType.UserData, typeof(Type), v => v.UserData.Object ?? v.UserData.Descriptor.Type);
            foreach (Type t in new[] { typeof(Action), typeof(UnityEngine.Events.UnityAction) })
                cc.SetScriptToClrCustomConversion(DataType.Function, t, v => MakeDelegate(v.Function.OwnerScript, v, t));
        }

        public static void AddIniter(Action<LuaEnv, ObjectTranslator> initer) => initers.Add(initer);

        public LuaEnv()
        {
            script = new Script();
            script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
            translator = new ObjectTranslator(this);
            Global = new LuaTable(script.Globals);
            RuntimeHelpers.RunClassConstructor(typeof(CSObjectWrap.XLua_Gen_Initer_Register__).TypeHandle);
            foreach (var init in initers) init(this, translator);
            script.Globals["CS"] = translator.Namespace("");
            script.DoString("function typeof(t) return t end");
        }

        public LuaTable NewTable() => new LuaTable(new Table(script));

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            DynValue r = Run(() => script.DoString(chunk, env?.table, chunkName));
            DynValue[] values = r.Type == DataType.Tuple ? r.Tuple : r.IsVoid() ? new DynValue[0] : new[] { r };
            return values.Select(v => FromLua(script, v, typeof(object))).ToArray();
        }

        // MoonSharp collects garbage with the CLR, so there is nothing to step.
        public void Tick() { }

        public void Dispose() { }

        internal static DynValue Run(Func<DynValue> f)
        {
            try { return f(); }
            catch (InterpreterException e) { throw new LuaException(e.DecoratedMessage ?? e.Message, e); }
        }

        internal static DynValue ToLua(Script s, object o) => o is LuaTable t ? DynValue.NewTable(t.table) : DynValue.FromObject(s, o);

        internal static object FromLua(Script s, DynValue v, Type type)
        {
            if (v == null || v.IsNil()) return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            if (v.Type == DataType.Table && type.IsAssignableFrom(typeof(LuaTable))) return new LuaTable(v.Table);
            if (v.Type == DataType.Function && typeof(Delegate).IsAssignableFrom(type)) return MakeDelegate(s, v, type);
            return v.ToObject(type);
        }

        // Builds a delegate of the given type whose arguments go to the Lua function and whose
        // result (the first value returned) comes back converted to the return type.
        internal static Delegate MakeDelegate(Script s, DynValue f, Type type)
        {
            var invoke = type.GetMethod("Invoke");
            Type ret = invoke.ReturnType;
            Func<object[], object> call = args =>
            {
                DynValue r = Run(() => s.Call(f, args.Select(a => ToLua(s, a)).ToArray()));
                return ret == typeof(void) ? null : FromLua(s, r.ToScalar(), ret);
            };
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression body = Expression.Invoke(Expression.Constant(call),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            if (ret != typeof(void)) body = Expression.Convert(body, ret);
            return Expression.Lambda(type, body, ps).Compile();
        }
    }

    public class LuaTable : IDisposable
    {
        internal readonly Table table;
        internal LuaTable(Table table) { this.table = table; }
        Script S => table.OwnerScript;

        public void Set<TKey, TValue>(TKey key, TValue value) => table.Set(LuaEnv.ToLua(S, key), LuaEnv.ToLua(S, value));

        public TValue Get<TValue>(string key) => Get<string, TValue>(key);

        public TValue Get<TKey, TValue>(TKey key)
        {
            Get(key, out TValue value);
            return value;
        }

        public void Get<TKey, TValue>(TKey key, out TValue value) =>
            value = (TValue)LuaEnv.FromLua(S, Lookup(table, LuaEnv.ToLua(S, key)), typeof(TValue));

        public void SetMetaTable(LuaTable metaTable) => table.MetaTable = metaTable?.table;

        public void Dispose() { }

        // A Lua read: the raw field, else whatever the metatable's __index gives.
        DynValue Lookup(Table t, DynValue key)
        {
            DynValue v = t.Get(key), index = t.MetaTable?.RawGet("__index");
            if (!v.IsNil() || index == null || index.IsNil()) return v;
            return index.Type == DataType.Table ? Lookup(index.Table, key) : LuaEnv.Run(() => S.Call(index, t, key)).ToScalar();
        }
    }

    public class ObjectTranslator
    {
        readonly LuaEnv env;
        internal ObjectTranslator(LuaEnv env) { this.env = env; }

        // Runs the loader at once: registering a type with MoonSharp is cheap.
        public void DelayWrapLoader(Type type, Action<LuaEnv> loader) => loader(env);

        // Lets a Lua table be passed where the interface is expected.
        public void AddInterfaceBridgeCreator(Type type, Func<LuaTable, object> creator) =>
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Table, type, v => creator(new LuaTable(v.Table)));

        public void Register(Type type) => UserData.RegisterType(type);

        // A table standing for a namespace: reading a name gives the type of that full name (as
        // static userdata) or else the nested namespace, and caches it.
        internal Table Namespace(string path)
        {
            var t = new Table(env.script) { MetaTable = new Table(env.script) };
            t.MetaTable["__index"] = DynValue.NewCallback((c, a) =>
            {
                string name = path + (path == "" ? "" : ".") + a[1].CastToString();
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(asm => asm.GetType(name)).FirstOrDefault(x => x != null);
                if (type != null) Register(type);
                DynValue v = type == null ? DynValue.NewTable(Namespace(name))
                    : UserData.CreateStatic(type.IsEnum ? UserData.GetDescriptorForType(type, false) : new TypeDescriptor(type));
                t.Set(a[1], v);
                return v;
            });
            return t;
        }

        // Describes a type reached through CS: calling it constructs an instance, as in xLua.
        class TypeDescriptor : StandardUserDataDescriptor
        {
            public TypeDescriptor(Type type) : base(type, InteropAccessMode.Default, null) { }

            public override DynValue MetaIndex(Script script, object obj, string name) =>
                obj == null && name == "__call"
                    ? DynValue.NewCallback((c, a) => c.GetScript().Call(Index(script, null, DynValue.NewString("__new"), true), a.GetArray(1)))
                    : base.MetaIndex(script, obj, name);
        }
    }
}
