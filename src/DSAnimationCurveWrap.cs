/*
 * Exposes DSAnimationCurve to Lua through tolua. Register builds the class table, and each
 * callback reads its arguments from the Lua stack, forwards them to the C# object, and returns how
 * many results it pushed.
 */
using System;
using LuaInterface;

public class DSAnimationCurveWrap
{
	public static void Register(LuaState L)
	{
		// Giving ScriptableObject as the base type lets Lua fall back to that type's registered
		// members.
		L.BeginClass(typeof(DSAnimationCurve), typeof(UnityEngine.ScriptableObject), null);
		L.RegFunction("New", _CreateDSAnimationCurve);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("animationCurve", get_animationCurve, set_animationCurve);
		L.EndClass();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateDSAnimationCurve(System.IntPtr L)
	{
		try
		{
			// Only a call with no arguments builds an object; any argument raises a Lua error.
			if(LuaDLL.lua_gettop(L) == 0)
			{
				DSAnimationCurve obj = new DSAnimationCurve();
				ToLua.Push(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: DSAnimationCurve.New");
			}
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
			// Both operands are cast to UnityEngine.Object and compared with Unity's overloaded
			// ==, so a non-Unity operand fails the cast and is reported as a Lua error.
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
	static int get_animationCurve(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			DSAnimationCurve obj = (DSAnimationCurve)o;
			UnityEngine.AnimationCurve ret = obj.animationCurve;
			ToLua.PushObject(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			// o is declared outside the try so the handler receives whatever index 1 held, letting
			// a nil receiver be reported with this nil-index message.
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index animationCurve on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_animationCurve(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			DSAnimationCurve obj = (DSAnimationCurve)o;
			// The new curve at index 2 is type-checked before assignment, so a wrong type leaves
			// the field unchanged.
			UnityEngine.AnimationCurve arg0 = (UnityEngine.AnimationCurve)ToLua.CheckObject<UnityEngine.AnimationCurve>(L, 2);
			obj.animationCurve = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index animationCurve on a nil value");
		}
	}
}
