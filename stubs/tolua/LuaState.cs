// Replacement for tolua's runtime (LuaInterface), rebuilt on MoonSharp: a native Lua's error jump
// across .NET frames aborts the process on Linux, and MoonSharp is managed code. Only what the
// project's files call. Not tolua's code.
//
// A registered class is a global table, and its instances reach Lua as userdata whose members are the
// class's functions and variables (then its registered base class's). A LuaCSFunction gets an IntPtr
// that names the stack of its one call: the arguments from index 1, then what it pushes.
using System;
using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    public class LuaException : ScriptRuntimeException
    {
        public LuaException(string message) : base(message) { }
    }

    public class LuaState : IDisposable
    {
        internal Script script;
        private readonly Dictionary<Type, LuaClass> classes = new Dictionary<Type, LuaClass>();
        private readonly LuaClass plain;
        internal readonly ArrayDescriptor arrays;
        private LuaClass current;

        // MoonSharp takes the engine stand-in for Unity, and the Unity loader it then makes prints an
        // error; that loader is never used (each state sets its own), so its output is dropped.
        static LuaState()
        {
            TextWriter console = Console.Out;
            Console.SetOut(TextWriter.Null);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle);
            Console.SetOut(console);
        }

        /// <summary>Modules are found in LuaConst.luaResDir: require "a.b" reads a/b.lua there.</summary>
        public LuaState()
        {
            script = new Script(CoreModules.Preset_Complete);
            script.Options.DebugPrint = Console.WriteLine;
            script.Options.ScriptLoader = new FileSystemScriptLoader { ModulePaths = new[] { LuaConst.luaResDir + "/?.lua" } };
            plain = new LuaClass(this, "object", typeof(object), null);
            arrays = new ArrayDescriptor(this);
        }

        /// <summary>
        /// No module tables are made here, so every class and static library becomes a global under
        /// its own name, where tolua nests them in module tables such as UnityEngine.
        /// </summary>
        public void BeginModule(string name) { }

        public void EndModule() { }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            current = classes[t] = new LuaClass(this, name ?? t.Name, t, baseType);
            script.Globals[current.name] = current.table;
        }

        public void EndClass() => current = null;

        public void BeginStaticLibs(string name)
        {
            current = new LuaClass(this, name, null, null);
            script.Globals[name] = current.table;
        }

        public void EndStaticLibs() => current = null;

        public void RegFunction(string name, LuaCSFunction func) => current.functions[name] = DynValue.NewCallback((c, args) => Invoke(func, args.GetArray()), name);

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set) => current.variables[name] = (get, set);

        public void RegConstant(string name, double d) => current.table.Set(name, DynValue.NewNumber(d));

        /// <summary>
        /// The file is read from LuaConst.luaResDir alone, not through tolua's search paths and
        /// file loader.
        /// </summary>
        public void DoFile(string fileName) => script.DoFile(Path.Combine(LuaConst.luaResDir, fileName));

        public void DoString(string chunk) => script.DoString(chunk);

        public LuaFunction GetFunction(string name, bool beLogMiss = true)
        {
            DynValue f = script.Globals.Get(name);
            if (f.Type == DataType.Function || f.Type == DataType.ClrFunction)
                return new LuaFunction(this, f);
            if (beLogMiss)
                Debugger.LogError("Lua function " + name + " not exists");
            return null;
        }

        public LuaTable GetTable(string fullPath)
        {
            DynValue v = DynValue.NewTable(script.Globals);
            foreach (string part in fullPath.Split('.'))
                v = v.Type == DataType.Table ? v.Table.Get(part) : DynValue.Nil;
            return v.Type == DataType.Table ? new LuaTable(this, v.Table) : null;
        }

        public void Dispose() => script = null;

        /// <summary>The registered class of a type, or of its nearest registered base type.</summary>
        internal LuaClass ClassOf(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (classes.TryGetValue(t, out LuaClass c))
                    return c;
            return plain;
        }

        internal DynValue Invoke(LuaCSFunction func, IList<DynValue> args)
        {
            LuaFrame frame = new LuaFrame(this, args);
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(frame);
            try
            {
                int n = func(System.Runtime.InteropServices.GCHandle.ToIntPtr(handle));
                if (n == 0)
                    return DynValue.Void;
                return n == 1 ? frame.stack[frame.stack.Count - 1] : DynValue.NewTuple(frame.stack.GetRange(frame.stack.Count - n, n).ToArray());
            }
            finally
            {
                handle.Free();
            }
        }

        internal DynValue ToLua(object o)
        {
            switch (o)
            {
                case null: return DynValue.Nil;
                case UnityEngine.Object u when u == null: return DynValue.Nil;
                case DynValue d: return d;
                case string s: return DynValue.NewString(s);
                case bool b: return DynValue.NewBoolean(b);
                case LuaFunction f: return f.func;
                case LuaTable t: return DynValue.NewTable(t.table);
                case Array a: return UserData.Create(a, arrays);
                case Enum e: return DynValue.NewNumber(Convert.ToDouble(e));
                case IConvertible c when !(o is char): return DynValue.NewNumber(c.ToDouble(null));
                default: return UserData.Create(o, ClassOf(o.GetType()));
            }
        }

        internal object ToObject(DynValue v)
        {
            switch (v.Type)
            {
                case DataType.Boolean: return v.Boolean;
                case DataType.Number: return v.Number;
                case DataType.String: return v.String;
                case DataType.Table: return new LuaTable(this, v.Table);
                case DataType.Function:
                case DataType.ClrFunction: return new LuaFunction(this, v);
                case DataType.UserData: return v.UserData.Object;
                default: return null;
            }
        }
    }

    /// <summary>One call of a LuaCSFunction: the arguments, then what it pushes.</summary>
    internal sealed class LuaFrame
    {
        internal readonly LuaState state;
        internal readonly List<DynValue> stack;

        internal LuaFrame(LuaState state, IList<DynValue> args)
        {
            this.state = state;
            stack = new List<DynValue>(args);
        }

        internal static LuaFrame Of(IntPtr L) => (LuaFrame)System.Runtime.InteropServices.GCHandle.FromIntPtr(L).Target;

        internal DynValue this[int index]
        {
            get
            {
                int i = index > 0 ? index - 1 : stack.Count + index;
                return i >= 0 && i < stack.Count ? stack[i] : DynValue.Nil;
            }
        }
    }

    /// <summary>A registered class or static library: its global table and its instances' members.</summary>
    internal sealed class LuaClass : IUserDataDescriptor
    {
        private readonly LuaState state;
        internal readonly string name;
        private readonly Type type;
        private readonly Type baseType;
        internal readonly Table table;
        internal readonly Dictionary<string, DynValue> functions = new Dictionary<string, DynValue>();
        internal readonly Dictionary<string, (LuaCSFunction get, LuaCSFunction set)> variables = new Dictionary<string, (LuaCSFunction, LuaCSFunction)>();

        internal LuaClass(LuaState state, string name, Type type, Type baseType)
        {
            this.state = state;
            this.name = name;
            this.type = type;
            this.baseType = baseType;
            table = new Table(state.script);
            Table meta = new Table(state.script);
            meta["__index"] = DynValue.NewCallback((c, a) => Get(a[0], a[1].CastToString()));
            meta["__newindex"] = DynValue.NewCallback((c, a) => Set(a[0], a[1].CastToString(), a[2]) ? DynValue.Void : throw new LuaException("field or property " + a[1].CastToString() + " does not exist"));
            table.MetaTable = meta;
        }

        public string Name => name;
        public Type Type => type ?? typeof(object);

        private LuaClass Base => baseType == null ? null : state.ClassOf(baseType);

        private DynValue Get(DynValue self, string key)
        {
            for (LuaClass c = this; c != null; c = c.Base)
            {
                if (key != null && c.functions.TryGetValue(key, out DynValue f))
                    return f;
                if (key != null && c.variables.TryGetValue(key, out var v))
                    return v.get == null ? DynValue.Nil : state.Invoke(v.get, new[] { self });
            }
            return DynValue.Nil;
        }

        private bool Set(DynValue self, string key, DynValue value)
        {
            for (LuaClass c = this; c != null; c = c.Base)
                if (key != null && c.variables.TryGetValue(key, out var v))
                {
                    if (v.set == null)
                        throw new LuaException("field or property " + key + " is read-only");
                    state.Invoke(v.set, new[] { self, value });
                    return true;
                }
            return false;
        }

        public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing) => Get(UserData.Create(obj, this), index.CastToString());

        public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing) => Set(UserData.Create(obj, this), index.CastToString(), value);

        public string AsString(object obj) => obj?.ToString();

        public DynValue MetaIndex(Script script, object obj, string metaname)
        {
            for (LuaClass c = this; c != null; c = c.Base)
                if (c.functions.TryGetValue(metaname, out DynValue f))
                    return f;
            return null;
        }

        public bool IsTypeCompatible(Type type, object obj) => type.IsInstanceOfType(obj);
    }

    /// <summary>An array reaches Lua indexed from 0, with Length.</summary>
    internal sealed class ArrayDescriptor : IUserDataDescriptor
    {
        private readonly LuaState state;

        internal ArrayDescriptor(LuaState state) { this.state = state; }

        public string Name => "System.Array";
        public Type Type => typeof(Array);

        public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
        {
            Array a = (Array)obj;
            if (index.Type == DataType.Number)
                return state.ToLua(a.GetValue((int)index.Number));
            return index.CastToString() == "Length" ? DynValue.NewNumber(a.Length) : DynValue.Nil;
        }

        public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing) => false;

        public string AsString(object obj) => obj.ToString();

        public DynValue MetaIndex(Script script, object obj, string metaname) => null;

        public bool IsTypeCompatible(Type type, object obj) => type.IsInstanceOfType(obj);
    }
}
