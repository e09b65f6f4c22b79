/*
 * Exposes GameApplication to Lua through tolua. Register builds one class table that maps Lua
 * names to static callbacks. Each callback validates its arguments on the Lua stack, forwards them
 * to the C# member, pushes any result and returns how many values it pushed. Instance methods
 * expect the receiver at stack index 1, so Lua calls them with the colon form. Field getters read
 * the receiver at index 1, and setters also read the new value at index 2, while the static
 * members Instance and HideSdk ignore the receiver. Each callback catches every C# exception and
 * turns it into a Lua error rather than letting it escape into native code.
 */
using System;
using LuaInterface;

public class GameApplicationWrap
{
	public static void Register(LuaState L)
	{
		// Giving MonoBehaviour as the base type lets Lua fall back to that type's registered
		// members for anything not listed here.
		L.BeginClass(typeof(GameApplication), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("RestartGame", RestartGame);
		L.RegFunction("UnExtendLua", UnExtendLua);
		L.RegFunction("ShareLink", ShareLink);
		L.RegFunction("CopyToClipboard", CopyToClipboard);
		L.RegFunction("GetBatteryLevel", GetBatteryLevel);
		L.RegFunction("InitBugly", InitBugly);
		L.RegFunction("SetBuglyUserID", SetBuglyUserID);
		L.RegFunction("AddBuglyUserValue", AddBuglyUserValue);
		L.RegFunction("WXLogin", WXLogin);
		L.RegFunction("GetRoomID", GetRoomID);
		L.RegFunction("PlayMuisc", PlayMuisc);
		L.RegFunction("PlayVoice", PlayVoice);
		L.RegFunction("PlaySound", PlaySound);
		L.RegFunction("InitBaiduMap", InitBaiduMap);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// Each RegVar pairs a getter with a setter. Instance and HideSdk pair callbacks that read
		// or write a static member, while the rest act on the instance being indexed.
		L.RegVar("Instance", get_Instance, set_Instance);
		L.RegVar("buildApp", get_buildApp, set_buildApp);
		L.RegVar("printLog", get_printLog, set_printLog);
		L.RegVar("accountTest", get_accountTest, set_accountTest);
		L.RegVar("isAndroid64bit", get_isAndroid64bit, set_isAndroid64bit);
		L.RegVar("musicSource", get_musicSource, set_musicSource);
		L.RegVar("voiceSource", get_voiceSource, set_voiceSource);
		L.RegVar("HideSdk", get_HideSdk, set_HideSdk);
		L.RegVar("StopMusic", get_StopMusic, set_StopMusic);
		L.RegVar("GameInfo", get_GameInfo, set_GameInfo);
		L.RegVar("MusicValue", get_MusicValue, set_MusicValue);
		L.RegVar("SoundValue", get_SoundValue, set_SoundValue);
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback marks each callback as one invoked from native Lua code, which
	/// ahead-of-time compiled platforms need in order to generate the reverse call.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int RestartGame(System.IntPtr L)
	{
		try
		{
			// The count includes the receiver, so obj:RestartGame() passes exactly 1, and any
			// extra argument raises a Lua error.
			ToLua.CheckArgsCount(L, 1);
			// The generic CheckObject type-checks index 1 and raises a Lua argument error when it
			// is not a GameApplication, unlike the plain cast the field getters use.
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			obj.RestartGame();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int UnExtendLua(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			// Index 2 must be a Lua table; it is passed on as a LuaTable reference.
			LuaTable arg0 = ToLua.CheckLuaTable(L, 2);
			obj.UnExtendLua(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ShareLink(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			// The Lua number is truncated toward zero, so 2.9 arrives as 2 and -2.9 as -2.
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			System.String arg1 = ToLua.CheckString(L, 3);
			// Index 4 must be a Lua function, handed to the instance as a LuaFunction reference.
			LuaFunction arg2 = ToLua.CheckLuaFunction(L, 4);
			obj.ShareLink(arg0, arg1, arg2);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int CopyToClipboard(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			System.String arg0 = ToLua.CheckString(L, 2);
			obj.CopyToClipboard(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetBatteryLevel(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			System.Int32 o = obj.GetBatteryLevel();
			// One result is pushed, hence the return of 1; wrappers of void methods return 0.
			LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int InitBugly(System.IntPtr L)
	{
		try
		{
			// Three values are required: the receiver and two strings, passed in that order to the
			// C# method.
			ToLua.CheckArgsCount(L, 3);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			System.String arg0 = ToLua.CheckString(L, 2);
			System.String arg1 = ToLua.CheckString(L, 3);
			obj.InitBugly(arg0, arg1);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int SetBuglyUserID(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			System.String arg0 = ToLua.CheckString(L, 2);
			obj.SetBuglyUserID(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int AddBuglyUserValue(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			System.String arg0 = ToLua.CheckString(L, 2);
			System.String arg1 = ToLua.CheckString(L, 3);
			obj.AddBuglyUserValue(arg0, arg1);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int WXLogin(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			// Index 2 must be a Lua function; any other type raises a Lua error before the C#
			// method runs.
			LuaFunction arg0 = ToLua.CheckLuaFunction(L, 2);
			obj.WXLogin(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetRoomID(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			System.String o = obj.GetRoomID();
			// The returned string is pushed as the single result.
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PlayMuisc(System.IntPtr L)
	{
		try
		{
			// Overloads are chosen by stack size alone, receiver included. obj:PlayMuisc("a")
			// gives 2 and calls the one-string form, while obj:PlayMuisc("a", "b") gives 3 and
			// calls the two-string form.
			int count = LuaDLL.lua_gettop(L);

			if(count == 2)
			{
				GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
				System.String a1 = ToLua.CheckString(L, 2);
				obj.PlayMuisc(a1);
				return 0;
			}
			else if(count == 3)
			{
				GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
				System.String a1 = ToLua.CheckString(L, 2);
				System.String a2 = ToLua.CheckString(L, 3);
				obj.PlayMuisc(a1, a2);
				return 0;
			}
			else
			{
				// Any other count, such as a call with no name (count 1), raises a Lua error
				// naming the method.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: GameApplication.PlayMuisc");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PlayVoice(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			// The non-generic CheckObject checks index 2 against AudioClip before the cast, so a
			// wrong type raises a Lua error.
			UnityEngine.AudioClip arg0 = (UnityEngine.AudioClip)ToLua.CheckObject(L, 2, typeof(UnityEngine.AudioClip));
			obj.PlayVoice(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PlaySound(System.IntPtr L)
	{
		try
		{
			// Same count-based choice as PlayMuisc, between the one-string and two-string
			// PlaySound overloads.
			int count = LuaDLL.lua_gettop(L);

			if(count == 2)
			{
				GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
				System.String a1 = ToLua.CheckString(L, 2);
				obj.PlaySound(a1);
				return 0;
			}
			else if(count == 3)
			{
				GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
				System.String a1 = ToLua.CheckString(L, 2);
				System.String a2 = ToLua.CheckString(L, 3);
				obj.PlaySound(a1, a2);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: GameApplication.PlaySound");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int InitBaiduMap(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			GameApplication obj = (GameApplication)ToLua.CheckObject<GameApplication>(L, 1);
			System.String arg0 = ToLua.CheckString(L, 2);
			obj.InitBaiduMap(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object obj = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object obj2 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// Unity's overloaded == is used, which also counts two destroyed objects as equal. A
			// non-Unity operand fails the cast above and becomes a Lua error.
			bool o = obj == obj2;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Instance(System.IntPtr L)
	{
		try
		{
			// Instance is static, so no receiver is read; the current value is pushed as is.
			ToLua.Push(L, GameApplication.Instance);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_buildApp(System.IntPtr L)
	{
		// o lives outside the try so the catch can pass whatever index 1 held, letting a nil
		// receiver be reported with the nil-index message given below.
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			// A plain cast is used here: a receiver of another type throws InvalidCastException,
			// and a nil receiver casts to null and fails on the field read. Both cases reach the
			// catch.
			GameApplication obj = (GameApplication)o;
			System.Boolean ret = obj.buildApp;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index buildApp on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_printLog(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Boolean ret = obj.printLog;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index printLog on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_accountTest(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Boolean ret = obj.accountTest;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index accountTest on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_isAndroid64bit(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Boolean ret = obj.isAndroid64bit;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index isAndroid64bit on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_musicSource(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			UnityEngine.AudioSource ret = obj.musicSource;
			// AudioSource is sealed, so the sealed push can use the declared type without checking
			// for a more derived runtime type.
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index musicSource on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_voiceSource(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			UnityEngine.AudioSource ret = obj.voiceSource;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index voiceSource on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_HideSdk(System.IntPtr L)
	{
		try
		{
			// HideSdk is static, so the getter pushes it without reading any stack argument.
			LuaDLL.lua_pushboolean(L, GameApplication.HideSdk);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_StopMusic(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			// StopMusic is an int pushed as a Lua integer; its setter truncates fractional numbers
			// on the way back.
			System.Int32 ret = obj.StopMusic;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index StopMusic on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_GameInfo(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.String ret = obj.GameInfo;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index GameInfo on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_MusicValue(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Int32 ret = obj.MusicValue;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index MusicValue on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_SoundValue(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Int32 ret = obj.SoundValue;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index SoundValue on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_Instance(System.IntPtr L)
	{
		try
		{
			// For a static field, index 1 holds the class rather than an instance, so only the new
			// value at index 2 is read and type-checked.
			GameApplication.Instance = (GameApplication)ToLua.CheckObject<GameApplication>(L, 2);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_buildApp(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			// The value at index 2 is checked as a boolean, and a failed check raises a Lua error
			// before the field is touched.
			System.Boolean arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.buildApp = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index buildApp on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_printLog(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Boolean arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.printLog = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index printLog on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_accountTest(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Boolean arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.accountTest = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index accountTest on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_isAndroid64bit(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			System.Boolean arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.isAndroid64bit = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index isAndroid64bit on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_musicSource(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			// The value is checked against AudioSource before assignment, so a wrong type leaves
			// the field unchanged.
			UnityEngine.AudioSource arg0 = (UnityEngine.AudioSource)ToLua.CheckObject(L, 2, typeof(UnityEngine.AudioSource));
			obj.musicSource = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index musicSource on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_voiceSource(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			UnityEngine.AudioSource arg0 = (UnityEngine.AudioSource)ToLua.CheckObject(L, 2, typeof(UnityEngine.AudioSource));
			obj.voiceSource = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index voiceSource on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_HideSdk(System.IntPtr L)
	{
		try
		{
			// This is a static setter: as with Instance, index 1 is not read.
			GameApplication.HideSdk = LuaDLL.luaL_checkboolean(L, 2);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_StopMusic(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			// The value is truncated toward zero: setting 1.5 stores 1, so reading StopMusic back
			// from Lua gives 1.
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.StopMusic = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index StopMusic on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_GameInfo(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			// The field is assigned only after CheckString accepts index 2.
			System.String arg0 = ToLua.CheckString(L, 2);
			obj.GameInfo = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index GameInfo on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_MusicValue(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			// Same truncation as StopMusic: 75.8 from Lua is stored as 75.
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.MusicValue = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index MusicValue on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_SoundValue(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			GameApplication obj = (GameApplication)o;
			// SoundValue follows the same rule, so a fractional volume from Lua loses its fraction
			// here.
			System.Int32 arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.SoundValue = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index SoundValue on a nil value");
		}
	}
}
