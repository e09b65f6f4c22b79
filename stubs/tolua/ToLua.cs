// Replacement for tolua's runtime (LuaInterface), rebuilt on MoonSharp: the stack calls that the wraps
// make (LuaDLL, ToLua), LuaFunction, LuaTable, LuaClient and Debugger. Only what the project's files
// call. Not tolua's code.
using System;
using System.Linq;
using MoonSharp.Interpreter;
using UnityEngine;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) => LuaFrame.Of(L).stack.Count;

        /// <summary>Raises a Lua error that pcall catches; it never returns.</summary>
        public static int luaL_throw(IntPtr L, string message) => throw new LuaException(message);

        public static int toluaL_exception(IntPtr L, Exception e) =>
            throw (e as ScriptRuntimeException ?? new LuaException(e.Message));

        /// <summary>A nil self (o) gives msg; any other failure keeps its own message.</summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o, string msg) =>
            o == null && msg != null ? throw new LuaException(msg) : toluaL_exception(L, e);

        public static void lua_pushboolean(IntPtr L, bool value) => LuaFrame.Of(L).stack.Add(DynValue.NewBoolean(value));

        public static void lua_pushinteger(IntPtr L, long n) => LuaFrame.Of(L).stack.Add(DynValue.NewNumber(n));

        public static void lua_pushstring(IntPtr L, string str) => LuaFrame.Of(L).stack.Add(str == null ? DynValue.Nil : DynValue.NewString(str));

        public static double luaL_checknumber(IntPtr L, int stackPos)
        {
            double? d = LuaFrame.Of(L)[stackPos].CastToNumber();
            return d ?? throw ToLua.ArgError(L, stackPos, "number");
        }

        public static bool luaL_checkboolean(IntPtr L, int stackPos)
        {
            DynValue v = LuaFrame.Of(L)[stackPos];
            return v.Type == DataType.Boolean ? v.Boolean : throw ToLua.ArgError(L, stackPos, "boolean");
        }
    }

    public static class ToLua
    {
        internal static LuaException ArgError(IntPtr L, int stackPos, string expected) =>
            new LuaException($"bad argument #{stackPos} ({expected} expected, got {LuaFrame.Of(L)[stackPos].Type.ToLuaTypeString()})");

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count)
                throw new LuaException($"no overload for method takes '{n}' arguments");
        }

        public static object ToObject(IntPtr L, int stackPos)
        {
            DynValue v = LuaFrame.Of(L)[stackPos];
            return v.Type == DataType.UserData ? v.UserData.Object : null;
        }

        public static object CheckObject<T>(IntPtr L, int stackPos) => CheckObject(L, stackPos, typeof(T));

        public static object CheckObject(IntPtr L, int stackPos, Type type)
        {
            DynValue v = LuaFrame.Of(L)[stackPos];
            if (v.IsNil())
                return null;
            if (v.Type == DataType.UserData && type.IsInstanceOfType(v.UserData.Object))
                return v.UserData.Object;
            throw ArgError(L, stackPos, type.FullName);
        }

        public static T[] CheckObjectArray<T>(IntPtr L, int stackPos)
        {
            DynValue v = LuaFrame.Of(L)[stackPos];
            if (v.IsNil())
                return null;
            if (v.Type == DataType.UserData && v.UserData.Object is T[] array)
                return array;
            if (v.Type == DataType.Table && v.Table.Values.All(e => e.Type == DataType.UserData && e.UserData.Object is T))
                return v.Table.Values.Select(e => (T)e.UserData.Object).ToArray();
            throw ArgError(L, stackPos, typeof(T[]).FullName);
        }

        public static string CheckString(IntPtr L, int stackPos)
        {
            DynValue v = LuaFrame.Of(L)[stackPos];
            if (v.IsNil())
                return null;
            return v.Type == DataType.String || v.Type == DataType.Number ? v.CastToString() : throw ArgError(L, stackPos, "string");
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int stackPos)
        {
            LuaFrame frame = LuaFrame.Of(L);
            DynValue v = frame[stackPos];
            if (v.IsNil())
                return null;
            return v.Type == DataType.Function || v.Type == DataType.ClrFunction ? new LuaFunction(frame.state, v) : throw ArgError(L, stackPos, "function");
        }

        public static LuaTable CheckLuaTable(IntPtr L, int stackPos)
        {
            LuaFrame frame = LuaFrame.Of(L);
            DynValue v = frame[stackPos];
            if (v.IsNil())
                return null;
            return v.Type == DataType.Table ? new LuaTable(frame.state, v.Table) : throw ArgError(L, stackPos, "table");
        }

        /// <summary>Pushes an object as its registered class (or nearest registered base); an array indexed from 0.</summary>
        public static void Push(IntPtr L, object obj)
        {
            LuaFrame frame = LuaFrame.Of(L);
            frame.stack.Add(frame.state.ToLua(obj));
        }

        public static void PushObject(IntPtr L, object obj) => Push(L, obj);

        public static void PushSealed<T>(IntPtr L, T obj) => Push(L, obj);

        public static int op_ToString(IntPtr L)
        {
            object obj = ToObject(L, 1);
            LuaDLL.lua_pushstring(L, obj != null ? obj.ToString() : "null");
            return 1;
        }
    }

    public class LuaFunction : IDisposable
    {
        private LuaState state;
        internal readonly DynValue func;

        internal LuaFunction(LuaState state, DynValue func)
        {
            this.state = state;
            this.func = func;
        }

        public void Call() => Invoke();

        public void Call(params object[] args) => Invoke(args);

        public void Call<T1>(T1 arg1) => Invoke(arg1);

        public void Call<T1, T2>(T1 arg1, T2 arg2) => Invoke(arg1, arg2);

        private void Invoke(params object[] args)
        {
            if (state?.script == null)
                throw new LuaException("LuaFunction has been disposed");
            state.script.Call(func, args.Select(state.ToLua).ToArray());
        }

        public void Dispose() => state = null;
    }

    public class LuaTable
    {
        private readonly LuaState state;
        internal readonly Table table;

        internal LuaTable(LuaState state, Table table)
        {
            this.state = state;
            this.table = table;
        }

        public object this[string key]
        {
            get => state.ToObject(table.Get(key));
            set => table.Set(key, state.ToLua(value));
        }
    }

    /// <summary>Makes the state, binds through LuaBinder, runs Main.lua from LuaConst.luaResDir and calls its Main.</summary>
    public class LuaClient : MonoBehaviour
    {
        public static LuaClient Instance { get; private set; }
        protected LuaState luaState;

        protected virtual void Awake()
        {
            // No looper is added, so Lua gets no per-frame update calls, unlike tolua's LuaClient.
            Instance = this;
            luaState = new LuaState();
            LuaBinder.Bind(luaState);
            luaState.DoFile("Main.lua");
            LuaFunction main = luaState.GetFunction("Main");
            main.Call();
            main.Dispose();
        }

        protected virtual void OnDestroy()
        {
            luaState?.Dispose();
            luaState = null;
            if (Instance == this)
                Instance = null;
        }
    }
}

/// <summary>tolua's log helper, reachable from the global namespace as the files call it.</summary>
public static class Debugger
{
    /// <summary>
    /// Messages go to the console, where tolua's Debugger writes to Unity's log.
    /// </summary>
    public static void Log(string message) => Console.WriteLine(message);

    public static void LogError(string message) => Console.WriteLine("Error: " + message);
}
