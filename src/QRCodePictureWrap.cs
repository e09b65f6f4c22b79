/*
 * Exposes the static QRCodePicture methods to Lua as a library table named QRCodePicture, with no
 * instance argument. Each callback checks its arguments on the Lua stack by position, casts Lua
 * numbers to int, calls the matching static method and returns the number of values it pushed.
 * Take accepts an optional fifth boolean, GenerateQRcode returns a Texture2D and CombanitePicture
 * returns nothing. The catch blocks turn any C# exception into a Lua error.
 */
using LuaInterface;

public class QRCodePictureWrap {
    public static void Register(LuaState L) {
        // The three functions are registered between BeginStaticLibs and EndStaticLibs, so Lua
        // calls them with dot syntax, as in QRCodePicture.Take(...).
        L.BeginStaticLibs("QRCodePicture");
        L.RegFunction("Take", Take);
        L.RegFunction("GenerateQRcode", GenerateQRcode);
        L.RegFunction("CombanitePicture", CombanitePicture);
        L.EndStaticLibs();
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    private static int Take(System.IntPtr L) {
        try {
            // The overload is chosen by stack count: with 4 values the final flag is false, with 5
            // it is read from Lua, and any other count falls through to the error below.
            int count = LuaDLL.lua_gettop(L);
            if (count == 4) {
                string arg0 = ToLua.CheckString(L, 1);
                string arg1 = ToLua.CheckString(L, 2);
                string arg2 = ToLua.CheckString(L, 3);
                LuaFunction arg3 = ToLua.CheckLuaFunction(L, 4);
                QRCodePicture.Take(arg0, arg1, arg2, arg3, false);
                return 0;
            }
            else if (count == 5) {
                string arg0 = ToLua.CheckString(L, 1);
                string arg1 = ToLua.CheckString(L, 2);
                string arg2 = ToLua.CheckString(L, 3);
                LuaFunction arg3 = ToLua.CheckLuaFunction(L, 4);
                bool arg4 = LuaDLL.luaL_checkboolean(L, 5);
                QRCodePicture.Take(arg0, arg1, arg2, arg3, arg4);
                return 0;
            }
            return LuaDLL.luaL_throw(L, "invalid arguments to method: QRCodePicture.Take");
        }
        catch (System.Exception e) {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    private static int GenerateQRcode(System.IntPtr L) {
        try {
            ToLua.CheckArgsCount(L, 3);
            string arg0 = ToLua.CheckString(L, 1);
            // The cast truncates toward zero, so a Lua value of 256.9 becomes 256; the same
            // applies to the third argument.
            int arg1 = (int)LuaDLL.luaL_checknumber(L, 2);
            int arg2 = (int)LuaDLL.luaL_checknumber(L, 3);
            UnityEngine.Texture2D o = QRCodePicture.GenerateQRcode(arg0, arg1, arg2);
            // The generated texture is the single value returned to Lua.
            ToLua.PushSealed(L, o);
            return 1;
        }
        catch (System.Exception e) {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    private static int CombanitePicture(System.IntPtr L) {
        try {
            ToLua.CheckArgsCount(L, 5);
            // Indexes 1 and 2 must both hold Texture2D objects for the checks to pass.
            UnityEngine.Texture2D arg0 = (UnityEngine.Texture2D)ToLua.CheckObject(L, 1, typeof(UnityEngine.Texture2D));
            UnityEngine.Texture2D arg1 = (UnityEngine.Texture2D)ToLua.CheckObject(L, 2, typeof(UnityEngine.Texture2D));
            int arg2 = (int)LuaDLL.luaL_checknumber(L, 3);
            int arg3 = (int)LuaDLL.luaL_checknumber(L, 4);
            string arg4 = ToLua.CheckString(L, 5);
            QRCodePicture.CombanitePicture(arg0, arg1, arg2, arg3, arg4);
            // Nothing is pushed, so Lua receives no return values.
            return 0;
        }
        catch (System.Exception e) {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}
