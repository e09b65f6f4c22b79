/*
 * Exposes LuaUIHelperText to Lua as a class deriving from MonoBehaviour, with GetText, equality,
 * tostring and a read/write texts property. Each callback reads its arguments from the Lua stack
 * by position, with the instance at index 1, calls the C# object, pushes any result and returns
 * how many values it pushed. The catch blocks turn exceptions into Lua errors.
 */
using LuaInterface;

public class LuaUIHelperTextWrap {
    public static void Register(LuaState L) {
        // Every RegFunction and RegVar call must sit between BeginClass and EndClass so that it
        // attaches to this class.
        L.BeginClass(typeof(LuaUIHelperText), typeof(UnityEngine.MonoBehaviour), null);
        L.RegFunction("GetText", GetText);
        // Lua's == on two wrapped objects is routed to op_Equality.
        L.RegFunction("__eq", op_Equality);
        L.RegFunction("__tostring", ToLua.op_ToString);
        L.RegVar("texts", get_texts, set_texts);
        L.EndClass();
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    private static int GetText(System.IntPtr L) {
        try {
            // Exactly three stack values are required: the instance, then two strings, as Lua's
            // obj:GetText(a, b) passes them.
            ToLua.CheckArgsCount(L, 3);
            LuaUIHelperText obj = (LuaUIHelperText)ToLua.CheckObject<LuaUIHelperText>(L, 1);
            string arg0 = ToLua.CheckString(L, 2);
            string arg1 = ToLua.CheckString(L, 3);
            string[] o = obj.GetText(arg0, arg1);
            ToLua.Push(L, o);
            return 1;
        }
        catch (System.Exception e) {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    private static int op_Equality(System.IntPtr L) {
        try {
            ToLua.CheckArgsCount(L, 2);
            UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
            UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
            // Uses UnityEngine.Object's overloaded ==, so a destroyed object compares equal to
            // null; a non-Object argument fails the cast and is reported through the catch.
            bool o = arg0 == arg1;
            LuaDLL.lua_pushboolean(L, o);
            return 1;
        }
        catch (System.Exception e) {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    private static int get_texts(System.IntPtr L) {
        // o is declared outside the try so that the catch can pass it, together with the nil-index
        // message, to the exception helper.
        object o = null;
        try {
            o = ToLua.ToObject(L, 1);
            UnityEngine.TextAsset[] ret = ((LuaUIHelperText)o).texts;
            ToLua.Push(L, ret);
            return 1;
        }
        catch (System.Exception e) {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index texts on a nil value");
        }
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    private static int set_texts(System.IntPtr L) {
        object o = null;
        try {
            o = ToLua.ToObject(L, 1);
            LuaUIHelperText obj = (LuaUIHelperText)o;
            // Index 2 must convert to a TextAsset array; the assignment replaces the field's array
            // reference.
            UnityEngine.TextAsset[] arg0 = ToLua.CheckObjectArray<UnityEngine.TextAsset>(L, 2);
            obj.texts = arg0;
            // Setters push nothing, so they return 0 results.
            return 0;
        }
        catch (System.Exception e) {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index texts on a nil value");
        }
    }
}
