/*
 * Builds the folder paths where Lua sources and packed Lua files are found, plus two flags that
 * turn off socket and debugger support.
 */
using UnityEngine;

public static class LuaConst
{
    public static string luaDir = Application.dataPath + "/../../lua_probject";
    public static string toluaDir = Application.dataPath + "/../../lua_probject/tolua";
    public static string osDir = "Android";
    /// <summary>
    /// Static initializers run once in textual order, so this path and zbsDir keep the osDir value
    /// they saw at load, even if osDir is changed later.
    /// </summary>
    public static string luaResDir = string.Format("{0}/{1}/Pack/lua", Application.persistentDataPath, osDir);
    public static string zbsDir = luaResDir + "/mobdebug/";
    public static bool openLuaSocket = false;
    public static bool openLuaDebugger = false;
}
