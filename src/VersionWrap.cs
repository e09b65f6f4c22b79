/*
 * Exposes the Version class to Lua through tolua. Register binds each Lua name to a static
 * callback. Every callback reads its arguments from the Lua stack, calls the matching Version
 * member, pushes any result and returns how many values it pushed. Any C# exception is turned into
 * a Lua error by toluaL_exception, so a failure never escapes across the native boundary.
 * Properties are reached through paired get_ and set_ callbacks, which take the object from stack
 * slot 1 and a new value from slot 2.
 */
using System;
using UnityEngine;
using LuaInterface;

public class VersionWrap 
{
	public static void Register(LuaState L)
	{
		// Names inside this BeginClass/EndClass pair become members of the Lua-side Version class.
		// DEFUALT is read-only because its setter is null.
		L.BeginClass(typeof(Version), typeof(System.Object));
        L.RegFunction("FillData", FillData);
        L.RegFunction("ContainAll", ContainAll);
        L.RegFunction("ToString", ToString);
        L.RegFunction("ReadVersion", ReadVersion);
        L.RegFunction("ReadVersionArray", ReadVersionArray);
        L.RegFunction("New", _CreateVersion);
        L.RegFunction("__tostring", ToLua.op_ToString);
        L.RegVar("DEFUALT", get_DEFUALT, null);
        L.RegVar("max_version", get_max_version, set_max_version);
        L.RegVar("min_version", get_min_version, set_min_version);
        L.RegVar("pack_version", get_pack_version, set_pack_version);
		L.EndClass();
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateVersion(IntPtr L)
    {
        try
        {
            int count = LuaDLL.lua_gettop(L);

            // Only a single string argument is accepted. Any other count raises a Lua error
            // instead of returning nil.
            if (count == 1)
            {
                string str = ToLua.CheckString(L, 1);
                Version obj = new Version(str);
                ToLua.PushObject(L, obj);
                return 1;
            }
            else 
            {
                return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Version.New");
            }
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int FillData(IntPtr L)
    {
        try
        {
            // Both the receiver and the argument must be Version objects. CheckObject raises an
            // error for anything else, which the catch turns into a Lua error.
            ToLua.CheckArgsCount(L, 2);
            Version obj = (Version)ToLua.CheckObject<Version>(L, 1);
            Version arg0 = (Version)ToLua.CheckObject<Version>(L, 2);
            obj.FillData(arg0);
            return 0;
        }
        catch(Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int ContainAll(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            Version obj = (Version)ToLua.CheckObject<Version>(L, 1);
            Version arg0 = (Version)ToLua.CheckObject<Version>(L, 2);
            bool o = obj.ContainAll(arg0);
            LuaDLL.lua_pushboolean(L, o);
            return 1;
        }
        catch(Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int ToString(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            Version obj = (Version)ToLua.CheckObject<Version>(L, 1);
            string o = obj.ToString();
            LuaDLL.lua_pushstring(L, o);
            return 1;
        }
        catch(Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReadVersion(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// With one argument, the second parameter defaults to 2, so ReadVersion(s) from Lua is
			// the same as ReadVersion(s, 2).
			if (count == 1)
			{
				string arg0 = ToLua.CheckString(L, 1);
				int o = Version.ReadVersion(arg0, 2);
				LuaDLL.lua_pushinteger(L, o);
				return 1;
			}
			else if (count == 2)
			{
				string arg0 = ToLua.CheckString(L, 1);
				// The Lua number is cast to int, which truncates toward zero, so 3.7 becomes 3.
				int arg1 = (int)LuaDLL.luaL_checknumber(L, 2);
				int o = Version.ReadVersion(arg0, arg1);
				LuaDLL.lua_pushinteger(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Version.ReadVersion");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int ReadVersionArray(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            string arg0 = ToLua.CheckString(L, 1);
            int[] o = Version.ReadVersionArray(arg0);
            // The int array is pushed as one value, so the function returns 1.
            ToLua.Push(L, o);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_DEFUALT(IntPtr L)
	{
		try
		{
			// This is a static field, so it needs no object on the stack.
			ToLua.PushObject(L, Version.DEFUALT);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_max_version(IntPtr L)
    {
		// o is declared outside the try block so the catch can pass it on. When it is null, the
		// error reports the "attempt to index … on a nil value" message.
		object o = null;
        try
        {
			// ToObject does not check the type. A non-Version value fails at the cast, and that
			// failure lands in the catch.
			o = ToLua.ToObject(L, 1);
            Version obj = (Version)o;
			int ret = obj.max_version;
            LuaDLL.lua_pushinteger(L, ret);
			return 1;
        }
        catch (Exception e)
        {
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index max_version on a nil value");
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_min_version(IntPtr L)
    {
		object o = null;
        try
        {
			o = ToLua.ToObject(L, 1);
            Version obj = (Version)o;
			int ret = obj.min_version;
            LuaDLL.lua_pushinteger(L, ret);
			return 1;
        }
        catch (Exception e)
        {
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index min_version on a nil value");
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_pack_version(IntPtr L)
    {
		object o = null;
        try
        {
			o = ToLua.ToObject(L, 1);
            Version obj = (Version)o;
			int ret = obj.pack_version;
            LuaDLL.lua_pushinteger(L, ret);
			return 1;
        }
        catch (Exception e)
        {
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index pack_version on a nil value");
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_max_version(IntPtr L)
    {
		object o = null;
        try
        {
			o = ToLua.ToObject(L, 1);
            Version obj = (Version)o;
			// The value is taken from slot 2 and truncated to int, the same way as in ReadVersion.
			// The function returns 0 because an assignment pushes nothing.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
            obj.max_version = arg0;
            return 0;
        }
        catch(Exception e)
        {
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index max_version on a nil value");
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_min_version(IntPtr L)
    {
		object o = null;
        try
        {
			o = ToLua.ToObject(L, 1);
            Version obj = (Version)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
            obj.min_version = arg0;
            return 0;
        }
        catch(Exception e)
        {
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index min_version on a nil value");
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_pack_version(IntPtr L)
    {
		object o = null;
        try
        {
			o = ToLua.ToObject(L, 1);
            Version obj = (Version)o;
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
            obj.pack_version = arg0;
            return 0;
        }
        catch(Exception e)
        {
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index pack_version on a nil value");
        }
    }
}
