/*
 * Publishes a static Lua library named Voice that forwards recording, clearing and download calls
 * to the Voice class. It also exposes its upload and download address strings as readable and
 * writable variables. Each callback checks the argument count first, converts exceptions into Lua
 * errors and returns the number of values it pushed.
 */
using System;
using UnityEngine;
using LuaInterface;

public class VoiceWrap 
{
	public static void Register(LuaState L)
	{
		// A static library has no instances, so each call is made without a receiver and its
		// arguments start at slot 1.
		L.BeginStaticLibs("Voice");
        L.RegFunction("BeginRecord", BeginRecord);
        L.RegFunction("EndRecord", EndRecord);
        L.RegFunction("CrealRecord", CrealRecord);
        L.RegFunction("DownLoad", DownLoad);
        // The constant 8000 is fixed here at registration. It is not read from Voice, so changing
        // the recorder's rate does not change what Lua sees.
        L.RegConstant("SamplingRate", 8000);
        L.RegVar("VoiceUpload", get_VoiceUpload, set_VoiceUpload);
        L.RegVar("VoiceDownload", get_VoiceDownload, set_VoiceDownload);
		L.EndStaticLibs();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int BeginRecord(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 0);
            Voice.BeginRecord();
            return 0;
        }
        catch(Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int EndRecord(IntPtr L)
    {
        try
        {
            // Exactly three arguments are needed: two strings and then a function. The boolean
            // result of Voice.EndRecord is handed back to Lua.
            ToLua.CheckArgsCount(L, 3);
            string arg0 = ToLua.CheckString(L, 1);
            string arg1 = ToLua.CheckString(L, 2);
            // CheckLuaFunction raises an error if slot 3 is not a function, so Voice.EndRecord
            // always receives a callback.
            LuaFunction arg2 = ToLua.CheckLuaFunction(L, 3);
            bool o = Voice.EndRecord(arg0, arg1, arg2);
            LuaDLL.lua_pushboolean(L, o);
            return 1;
        }
        catch(Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int CrealRecord(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 0);
            Voice.CrealRecord();
            return 0;
        }
        catch(Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int DownLoad(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            string arg0 = ToLua.CheckString(L, 1);
            LuaFunction arg1 = ToLua.CheckLuaFunction(L, 2);
            Voice.DownLoad(arg0, arg1);
            return 0;
        }
        catch(Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_VoiceUpload(IntPtr L)
    {
        try
        {
            LuaDLL.lua_pushstring(L, Voice.VoiceUpload);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_VoiceDownload(IntPtr L)
    {
        try
        {
            LuaDLL.lua_pushstring(L, Voice.VoiceDownload);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_VoiceUpload(IntPtr L)
    {
        try
        {
            // The new value is read from slot 2, and a non-string value raises a Lua error.
            Voice.VoiceUpload = ToLua.CheckString(L, 2);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_VoiceDownload(IntPtr L)
    {
        try
        {
            Voice.VoiceDownload = ToLua.CheckString(L, 2);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}
