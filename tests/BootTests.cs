/*
 * Drives the game's boot and resource update end to end against a local game server that serves
 * init.json, asset configs, packs and an app package from a directory tree under server.Root. Each
 * test starts the scene with the init URL, then steps engine frames through World.RunUntil until a
 * condition holds, such as the Lua client existing or a tip text appearing. Failure paths are
 * reached by deleting, editing or corrupting the server's files before or between boots. Dispose
 * resets the engine first and only then stops the server.
 */
using System;
using System.IO;
using LuaInterface;
using taurus.unity;
using UnityEngine;
using Xunit;

/// <summary>Boot and resource update against the server stand-in.</summary>
public class BootTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own server and its own
    /// file tree to break.
    /// </summary>
    private readonly GameServer server = GameServer.Start();

    /// <summary>
    /// Field initializers run before the constructor body, so the server is already up when the
    /// world is made fresh.
    /// </summary>
    public BootTests() => World.Fresh();

    public void Dispose()
    {
        Engine.Reset();
        server.Dispose();
    }

    private string InitUrl => server.BaseUrl + "/config/init.json";
    private string Pack => server.Root + "/Android/base/embed/asset_pack1.0.1.bytes";

    /// <summary>
    /// A plain text replace: if from does not match init.json exactly, including quotes and
    /// spacing, the file is rewritten unchanged and the test boots with the old settings.
    /// </summary>
    private void EditInit(string from, string to)
    {
        string init = server.Root + "/config/init.json";
        File.WriteAllText(init, File.ReadAllText(init).Replace(from, to));
    }

    [Fact]
    public void FirstStartUpdatesResourcesAndStartsLua_NextStartDownloadsNothing()
    {
        GameApplication game = World.Scene(InitUrl);
        World.RunUntil(() => LuaClient.Instance != null);

        Assert.Contains("Main.lua: Main reached", World.Log);
        Assert.Equal(File.ReadAllText(server.Root + "/config/init.json"), game.GameInfo);
        Assert.Equal(server.BaseUrl + "/voice/upload", Voice.VoiceUpload);
        Assert.Equal(server.BaseUrl + "/voice/", Voice.VoiceDownload);
        // Both the top-level and the embed version files must record the downloaded pack version.
        Assert.Equal("1.0.1", File.ReadAllText(ResourcesManager.PACK_PATH + "version.txt"));
        Assert.Equal("1.0.1", File.ReadAllText(ResourcesManager.PACK_PATH + "base/embed/version.txt"));
        Assert.True(File.Exists(ResourcesManager.PACK_PATH + "asset_config1.0.1.json"));
        Assert.True(File.Exists(LuaConst.luaResDir + "/Main.lua"));
        Assert.NotNull(ResourcesManager.LoadObject<TextAsset>("embed/blank.txt"));

        // Without its pack on the server, the next start can only go on from the local config.
        File.Delete(Pack);
        // The reset and DestroyAll make the second boot start from what the first one left on
        // disk; with the pack deleted, a successful boot shows nothing had to be downloaded.
        Engine.Reset();
        ResourcesManager.DestroyAll();
        World.Scene(InitUrl);
        World.RunUntil(() => LuaClient.Instance != null);
        Assert.NotNull(ResourcesManager.LoadObject<TextAsset>("embed/blank.txt"));
    }

    [Fact]
    public void NewerAppVersionShowsTipAndItsButtonStreamsThePackageToThePlatform()
    {
        // Raising the app version in init.json above the installed one is expected to ask for a
        // new package instead of a resource update.
        EditInit("\"1.0.1\"", "\"1.1.0\"");
        World.Scene(InitUrl);
        World.RunUntil(() => ViewLoading.inst.textUpdate.text == "您版本需要更新!");

        ViewLoading.inst.btnUpdate.onClick.Invoke();
        // The package file name is built from the new version, here update1.1.0.apk.
        string apk = Application.persistentDataPath + "/update1.1.0.apk";
        World.RunUntil(() => PlatformAndroid.Instance.InstalledApp == apk);
        Assert.Equal(File.ReadAllBytes(server.Root + "/Android/game.apk"), File.ReadAllBytes(apk));
        // The progress line must reach the full size, 300KB of 300KB, before the package goes to
        // the platform.
        Assert.Contains("正在下载新的安装包(300KB/300KB)", World.Log);
        Assert.Null(LuaClient.Instance);
    }

    [Fact]
    public void FailedDownloadsShowTheirTipsAndAClickRetriesOnlyTheLatest()
    {
        // Both the asset config and the pack are removed, so the config download fails first and
        // shows its own tip.
        string config = server.Root + "/config/asset_config1.0.1.json";
        string configText = File.ReadAllText(config);
        byte[] pack = File.ReadAllBytes(Pack);
        File.Delete(config);
        File.Delete(Pack);
        World.Scene(InitUrl);
        World.RunUntil(() => ViewLoading.inst.textUpdate.text == "游戏资源下载失败，请检查您的网络设置!");

        // Only the config comes back, so the retry gets past the config and now stops at the pack
        // with a different tip.
        File.WriteAllText(config, configText);
        ViewLoading.inst.btnUpdate.onClick.Invoke();
        World.RunUntil(() => ViewLoading.inst.textUpdate.text == "资源包下载失败,请检查您的网络设置!");
        Assert.Null(LuaClient.Instance);

        File.WriteAllBytes(Pack, pack);
        ViewLoading.inst.btnUpdate.onClick.Invoke();
        World.RunUntil(() => LuaClient.Instance != null);
        // Extra frames give any earlier failed attempt time to fire again; splitting on the marker
        // gives 2 parts only if Main ran exactly once.
        for (int frame = 0; frame < 60; frame++)
            Engine.RunFrame();
        Assert.Equal(2, World.Log.Split("Main.lua: Main reached").Length);
        Assert.Equal(100f, ViewLoading.inst.bar.size);
        Assert.Equal("正在加载资源请稍后。。", ViewLoading.inst.textUpdate.text);
    }

    [Fact]
    public void BadPackShowsItsTipAndItsButtonDropsThePackAndQuits()
    {
        // A file that is not a pack makes unpacking fail after the download.
        File.WriteAllText(Pack, "not a pack");
        World.Scene(InitUrl);
        World.RunUntil(() => World.Log.Contains("textUpdate: 解压资源包时出问题，请重新下载客户端!"));

        ViewLoading.inst.btnUpdate.onClick.Invoke();
        // Checked right after the click with no frames run, so the button quits and removes the
        // embed folder at once.
        Assert.True(Application.quitting);
        Assert.False(Directory.Exists(ResourcesManager.PACK_PATH + "base/embed/"));
    }

    [Fact]
    public void ReviewModeUnpacksThePackFromStreamingAssets()
    {
        // Turning on the review flag for this app version makes the boot take the pack from
        // streaming assets rather than from the server.
        EditInit("\"check1.0.0\": false", "\"check1.0.0\": true");
        string streaming = World.Data + "/streaming";
        Directory.CreateDirectory(streaming + "/Android/base/embed");
        File.Move(Pack, streaming + "/Android/base/embed/asset_pack1.0.1.bytes");
        Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", streaming);
        try
        {
            World.Scene(InitUrl);
            World.RunUntil(() => LuaClient.Instance != null);
        }
        finally
        {
            // Cleared in finally so a failed boot cannot leak the streaming path into later tests.
            Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", null);
        }
        Assert.True(GameApplication.HideSdk);
        Assert.NotNull(ResourcesManager.LoadObject<TextAsset>("embed/blank.txt"));
    }

    [Fact]
    public void RestartGameDropsTheLuaClientAndBootsAgain()
    {
        GameApplication game = World.Scene(InitUrl);
        World.RunUntil(() => LuaClient.Instance != null);
        LuaClient first = LuaClient.Instance;

        game.RestartGame();
        World.RunUntil(() => LuaClient.Instance != null && LuaClient.Instance != first);
        // Unity-style equality reports a destroyed component as null while the reference still
        // exists, which Assert.Null would not see.
        Assert.True(first == null);
        // The new client must be the DSLuaClient component on the game object itself.
        Assert.Same(LuaClient.Instance, game.GetComponent<DSLuaClient>());
    }

    [Fact]
    public void DownloadFileWritesTheFileAndCallsBack_EvenAfterADownloadThatFailedToWrite_AFailedOneCallsBackFalse()
    {
        LuaState L = World.Lua();
        L.DoString("function OnDone(ok) print('downloaded: ' .. tostring(ok)) end");
        string path = World.Data + "/app.bin";
        // none.apk is not on the server, so the callback gets false and no file is created.
        Game.Utils.DownloadFile(server.BaseUrl + "/Android/none.apk", path, L.GetFunction("OnDone"));
        World.RunUntil(() => World.Log.Contains("downloaded: false"));
        Assert.False(File.Exists(path));

        // The target folder does not exist, so writing fails and the exception reaches the log.
        Game.Utils.DownloadFile(server.BaseUrl + "/Android/game.apk", World.Data + "/missing/app.bin", L.GetFunction("OnDone"));
        World.RunUntil(() => World.Log.Contains("DirectoryNotFoundException"));

        // A later download to a valid path must still work and report true, so the earlier write
        // failure left nothing stuck.
        Game.Utils.DownloadFile(server.BaseUrl + "/Android/game.apk", path, L.GetFunction("OnDone"));
        World.RunUntil(() => World.Log.Contains("downloaded: true"));
        Assert.Equal(File.ReadAllBytes(server.Root + "/Android/game.apk"), File.ReadAllBytes(path));
    }
}
