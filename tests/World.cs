using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using LuaInterface;
using taurus.unity;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One app process: its data folder, scene, frames, Lua and console.</summary>
static class World
{
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    private static StringWriter log = new StringWriter();
    private static TextWriter console = log;

    // ResourcesManager and LuaConst take their folders from persistentDataPath once, as the app does.
    [ModuleInitializer]
    internal static void SetDataFolder() => Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Data);

    /// <summary>As a new install starts: empty data folder, no scene, app version 1.0.0.</summary>
    public static void Fresh()
    {
        Engine.Reset();
        ResourcesManager.DestroyAll();
        if (Directory.Exists(Data))
            Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
        PlayerPrefs.values = null;
        ((IDictionary)typeof(Hotupdate).GetField("localVersionMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        GameApplication.AppVersion.FillData(new Version("1.0.0"));
        GameApplication.HideSdk = false;
        log = new StringWriter();
        console = TextWriter.Synchronized(log);
        Console.SetOut(console);
    }

    /// <summary>Read under the console's own lock, as the server's thread may be writing.</summary>
    public static string Log
    {
        get
        {
            lock (console)
                return log.ToString();
        }
    }

    /// <summary>The boot scene, loaded as the start loads it, and its first frame.</summary>
    public static GameApplication Scene(string initUrl = "http://127.0.0.1:1/NewFK/config/init.json")
    {
        Boot.LoadScene(initUrl);
        Engine.RunFrame();
        return GameApplication.Instance;
    }

    public static void RunUntil(Func<bool> done, double seconds = 30)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out; log:\n" + Log);
            Engine.RunFrame();
        }
    }

    /// <summary>A Lua state bound as LuaClient binds it.</summary>
    public static LuaState Lua(params (string name, object value)[] globals)
    {
        LuaState L = new LuaState();
        LuaBinder.Bind(L);
        LuaTable g = L.GetTable("_G");
        foreach ((string name, object value) in globals)
            g[name] = value;
        return L;
    }

    public static void WriteLua(string file, string code)
    {
        string path = Path.Combine(LuaConst.luaResDir, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, code);
    }

    /// <summary>A bundle file in the pack folder, made anew so that an open one keeps its old content.</summary>
    public static void Bundle(string packPath, Dictionary<string, byte[]> assets)
    {
        string path = ResourcesManager.PACK_PATH + packPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.Delete(path);
        File.WriteAllBytes(path, GameServer.Zip(assets));
    }

    public static void Invoke(object target, string method) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    public static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
