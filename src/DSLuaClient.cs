using LuaInterface;

/// <summary>
/// The game's Lua client: reloads modules and passes the app's pause and resume to Main.lua.
/// </summary>
public class DSLuaClient : LuaClient
{
    /// <summary>
    /// Drops module key from package.loaded, so the next require reads its file again.
    /// </summary>
    public void Reload(string key)
    {
        LuaTable loaded = luaState.GetTable("package.loaded");
        loaded[key] = null;
    }

    public void OnApplicationActive()
    {
        CallMain("OnApplicationActive");
    }

    public void OnApplicationPaused()
    {
        CallMain("OnApplicationPause");
    }

    // Main.lua's global functions are optional.
    void CallMain(string name)
    {
        LuaFunction func = luaState.GetFunction(name, false);
        if (func != null)
        {
            func.Call();
            func.Dispose();
        }
    }
}
