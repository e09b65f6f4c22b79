/*
 * Checks asset loading, audio, UI helper components and Utils on the engine emulation driven by
 * World and Engine. Asset tests write bundles with World.Bundle, register them through
 * ReadAssetConfig, then rewrite bundle files between loads to see whether a result came from a
 * still-open bundle, a cache or a fresh read of the file. Audio and UI tests start the scene and
 * step frames with Engine.RunFrame, then read component state or the World log. Ring builds a
 * started four-point SmoothTrajectorySystem that the trajectory and CopyPrefab tests share, and
 * private members are reached by reflection through World.SetField and World.Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Game;
using LuaInterface;
using SkiaSharp;
using taurus.unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Assets, audio, UI components and utils, on the engine stand-in.</summary>
public class ComponentTests : IDisposable
{
    public ComponentTests() => World.Fresh();

    public void Dispose() => Engine.Reset();

    /// <summary>
    /// Bundle contents are raw bytes, so text assets are written as UTF-8.
    /// </summary>
    private static byte[] Text(string s) => Encoding.UTF8.GetBytes(s);

    /// <summary>base/ui: logo and tip in a.bundle, click (a sound) in b.bundle.</summary>
    private static void UiAssets()
    {
        World.Bundle("base/ui/a.bundle", new Dictionary<string, byte[]> { ["logo"] = Text("L"), ["tip"] = Text("T") });
        World.Bundle("base/ui/b.bundle", new Dictionary<string, byte[]> { ["click"] = Voice.EncodeWav(new float[800]) });
        // Each tuple is (name inside the bundle, load path, bundle path); logo and tip share
        // a.bundle, which the load and unload tests depend on.
        ReadConfig("base/ui", ("logo", "ui/logo.txt", "base/ui/a.bundle"), ("tip", "ui/tip.txt", "base/ui/a.bundle"), ("click", "ui/click.wav", "base/ui/b.bundle"));
    }

    private static void ReadConfig(string basePath, params (string, string, string)[] assets)
    {
        // The config must be written under PACK_PATH before ReadAssetConfig, which reads it from
        // that folder.
        File.WriteAllBytes(ResourcesManager.PACK_PATH + basePath + "/asset_config.bytes", GameServer.AssetConfig(assets));
        ResourcesManager.ReadAssetConfig(basePath);
    }

    [Fact]
    public void ResourcesManagerKeepsABundleOpenUntilAllItsAssetsLoadedAndUnloadsWholePackages()
    {
        UiAssets();
        // An unregistered path gives null rather than throwing.
        Assert.Null(ResourcesManager.LoadObject<TextAsset>("ui/none.txt"));
        TextAsset logo = ResourcesManager.LoadObject<TextAsset>("ui/logo.txt");
        Assert.Equal("L", logo.text);
        // The non-generic overload returns the same cached object as the generic one.
        Assert.Same(logo, ResourcesManager.LoadObject("ui/logo.txt", typeof(TextAsset)));

        // Still open: tip comes from the bundle that was opened for logo.
        World.Bundle("base/ui/a.bundle", new Dictionary<string, byte[]> { ["logo"] = Text("L2"), ["tip"] = Text("T2") });
        Assert.Equal("T", ResourcesManager.LoadObject<TextAsset>("ui/tip.txt").text);

        // Unloading logo drops tip too; both come from the file again.
        ResourcesManager.UnLoad("ui/logo.txt");
        Assert.Equal("T2", ResourcesManager.LoadObject<TextAsset>("ui/tip.txt").text);

        AudioClip click = ResourcesManager.LoadObject<AudioClip>("ui/click.wav");
        // The clip is the same object before and after UnLoad, so its loadState shows the unload
        // directly.
        Assert.Equal(AudioDataLoadState.Loaded, click.loadState);
        ResourcesManager.UnLoad("ui/click.wav");
        Assert.Equal(AudioDataLoadState.Unloaded, click.loadState);

        // A bundle still open at DestroyAll takes its loaded objects with it.
        ResourcesManager.UnLoad("ui/tip.txt");
        TextAsset open = ResourcesManager.LoadObject<TextAsset>("ui/logo.txt");
        ResourcesManager.DestroyAll();
        // DestroyAll destroys the logo loaded from the still-open bundle, so it compares equal to
        // null.
        Assert.True(open == null);
        // Registrations go too: after DestroyAll a path that was registered loads as null.
        Assert.Null(ResourcesManager.LoadObject<TextAsset>("ui/tip.txt"));
    }

    [Fact]
    public void ResourcesManagerGroupsFollowTheLatestRequest()
    {
        UiAssets();
        TextAsset logo = ResourcesManager.LoadObjectByGroup<TextAsset>("ui/logo.txt", "menu");
        // Asking again under another group returns the cached object and moves it to battle.
        Assert.Same(logo, ResourcesManager.LoadObjectByGroup<TextAsset>("ui/logo.txt", "battle"));
        ResourcesManager.UnLoadGroup("menu");
        // Unloading menu leaves the asset alone, since its latest group is battle.
        Assert.Same(logo, ResourcesManager.LoadObject<TextAsset>("ui/logo.txt"));
        ResourcesManager.LoadObjectByGroup<TextAsset>("ui/logo.txt", "battle");
        ResourcesManager.UnLoadGroup("battle");
        TextAsset ungrouped = ResourcesManager.LoadObject<TextAsset>("ui/logo.txt");
        // Unloading battle removed it, so a plain load reads it anew.
        Assert.NotSame(logo, ungrouped);
        // An unloaded group is gone: unloading its name again leaves the ungrouped asset cached.
        ResourcesManager.UnLoadGroup("battle");
        Assert.Same(ungrouped, ResourcesManager.LoadObject<TextAsset>("ui/logo.txt"));
    }

    [Fact]
    public void ReadAssetConfigStopsAtAPathAlreadyRegistered()
    {
        UiAssets();
        World.Bundle("base/more/c.bundle", new Dictionary<string, byte[]> { ["star"] = Text("S"), ["moon"] = Text("M") });
        // ui/logo.txt is already registered from a.bundle; reading stops at that entry, so star
        // before it is registered, moon after it is not, and logo still comes from a.bundle.
        ReadConfig("base/more", ("star", "more/star.txt", "base/more/c.bundle"), ("logo", "ui/logo.txt", "base/more/c.bundle"), ("moon", "more/moon.txt", "base/more/c.bundle"));
        Assert.Equal("S", ResourcesManager.LoadObject<TextAsset>("more/star.txt").text);
        Assert.Null(ResourcesManager.LoadObject<TextAsset>("more/moon.txt"));
        Assert.Equal("L", ResourcesManager.LoadObject<TextAsset>("ui/logo.txt").text);
    }

    [Fact]
    public void MusicPlaysAtItsSavedValuePausesForStopMusicAndStopsBelowFive()
    {
        // The saved value is a percentage: 40 becomes a volume of 0.4.
        PlayerPrefs.SetInt("music", 40);
        GameApplication game = World.Scene();
        Assert.Equal(0.4f, game.musicSource.volume);
        UiAssets();

        game.PlayMuisc("menu", "ui/click.wav");
        Engine.RunFrame();
        Assert.True(game.musicSource.isPlaying);
        Assert.Equal("click", game.musicSource.clip.name);
        // StopMusic pauses on the next frame, and setting it back to 0 resumes the same clip.
        game.StopMusic = 1;
        Engine.RunFrame();
        Assert.False(game.musicSource.isPlaying);
        Assert.Contains("musicSource pauses", World.Log);
        game.StopMusic = 0;
        Engine.RunFrame();
        Assert.True(game.musicSource.isPlaying);

        // Another track while one plays: the new one is heard.
        World.Bundle("base/music/m.bundle", new Dictionary<string, byte[]> { ["bgm"] = Voice.EncodeWav(new float[1600]) });
        ReadConfig("base/music", ("bgm", "music/bgm.wav", "base/music/m.bundle"));
        game.PlayMuisc("music/bgm.wav");
        Engine.RunFrame();
        Assert.True(game.musicSource.isPlaying);
        Assert.Contains("musicSource plays bgm", World.Log);

        // A music value below five stops the source rather than playing very quietly.
        game.MusicValue = 4;
        Engine.RunFrame();
        Assert.False(game.musicSource.isPlaying);
        Assert.Contains("musicSource stops", World.Log);
        // Dropping the in-memory values makes GetInt read back what was saved, so 4 must have been
        // persisted.
        PlayerPrefs.values = null;
        Assert.Equal(4, PlayerPrefs.GetInt("music", 50));
    }

    [Fact]
    public void SavedSoundValueReachesTheOneShotSourceAtStart()
    {
        PlayerPrefs.SetInt("sound", 30);
        PlayerPrefs.Save();
        World.Scene();
        // Compared to four decimal places: 30 is turned into 0.3 by float arithmetic.
        Assert.Equal(0.3f, ViewLoading.inst.au.volume, 4);
    }

    [Fact]
    public void PlaySoundPlaysOneShotsAtTheSoundValueAndNothingBelowFive()
    {
        GameApplication game = World.Scene();
        UiAssets();
        game.SoundValue = 60;
        game.PlaySound("ui/click.wav");
        // The one-shot uses the 800-sample click at 60/100 = 0.6.
        Assert.Contains("ViewLoading plays one shot click (800 samples) at volume 0.6", World.Log);
        Assert.Equal(0.6f, ViewLoading.inst.au.volume);

        game.SoundValue = 4;
        // The clip is cleared first, so a still-null clip shows nothing was played below five.
        ViewLoading.inst.au.clip = null;
        game.PlaySound("fx", "ui/click.wav");
        Assert.Null(ViewLoading.inst.au.clip);
        // The low value is still saved even though nothing plays.
        Assert.Equal(4, PlayerPrefs.GetInt("sound", 50));
    }

    [Fact]
    public void LuaUIHelperSpriteFindsTheFirstSpriteOfAName()
    {
        GameObject go = new GameObject("sprites");
        // The object stays inactive until the private array is set, so the component's start-up
        // sees the array.
        go.SetActive(false);
        LuaUIHelperSprite helper = go.AddComponent<LuaUIHelperSprite>();
        Sprite first = new Sprite { name = "gold" };
        World.SetField(helper, "sprites", new[] { first, new Sprite { name = "gem" }, new Sprite { name = "gold" } });
        go.SetActive(true);
        // With two sprites named gold, the first in array order is returned.
        Assert.Same(first, helper.GetSprite("gold"));
        Assert.Null(helper.GetSprite("none"));
    }

    [Fact]
    public void LuaUIBtnScalePlaysEitherWayAndCallsBackOnce()
    {
        LuaState L = World.Lua();
        L.DoString("finished = 0 function Done() finished = finished + 1 end");
        LuaUIBtnScale button = new GameObject("btn").AddComponent<LuaUIBtnScale>();

        // Scales from 1 to 2 over 0.2 seconds, and the scale is 1 as soon as the call returns.
        button.PlayScale(1f, 2f, 0.2f, L.GetFunction("Done"));
        Assert.Equal(1f, button.transform.localScale.x);
        World.RunUntil(() => button.transform.localScale.x == 2f);
        // One more frame after reaching 2 must not call Done a second time.
        Engine.RunFrame();
        L.DoString("assert(finished == 1)");

        // A negative distance makes AddPlay run the same scale backwards, from 2 to 1, with its
        // own callback.
        button.distance = -1;
        button.AddPlay(L.GetFunction("Done"));
        Assert.Equal(2f, button.transform.localScale.x);
        World.RunUntil(() => button.transform.localScale.x == 1f);
        L.DoString("assert(finished == 2)");
    }

    [Fact]
    public void SmoothTrajectorySystemTurnsTheRingToTheClickedPoint()
    {
        SmoothTrajectorySystem system = Ring();
        RectTransform[] points = Points(system.gameObject);

        // Clicking point 2 starts a turn; the click on point 3 lands mid-movement and is ignored.
        points[2].GetComponent<Button>().onClick.Invoke();
        points[3].GetComponent<Button>().onClick.Invoke();
        World.RunUntil(() => World.Log.Contains("Sequential movement completed"));
        // The clicked point moves to slot 0 and the others keep their order around the ring: p2 at
        // 200 goes to 0, p3 to 100, p0 to 200, p1 to 300.
        Assert.Equal(new[] { 200f, 300f, 0f, 100f }, Array.ConvertAll(points, p => p.anchoredPosition.x));
        Assert.Contains("Movement in progress, ignoring click", World.Log);

        points[2].GetComponent<Button>().onClick.Invoke();
        // Point 2 is now at 0, so clicking it starts no movement.
        Assert.Contains("Clicked point is already at target position", World.Log);
        World.Invoke(system, "ResetToInitialPositions");
        Assert.Equal(new[] { 0f, 100f, 200f, 300f }, Array.ConvertAll(points, p => p.anchoredPosition.x));

        // An empty slot in the inspector's array leaves each button its own point.
        World.SetField(system, "points", new[] { points[0], null, points[1], points[2], points[3] });
        World.Invoke(system, "InitializePoints");
        points[3].GetComponent<Button>().onClick.Invoke();
        // Three parts after the split means the completion message now appears a second time.
        World.RunUntil(() => World.Log.Split("Sequential movement completed").Length == 3);
        // Clicking p3 at 300 turns the ring by one slot: p3 to 0 and the others up by 100.
        Assert.Equal(new[] { 100f, 200f, 300f, 0f }, Array.ConvertAll(points, p => p.anchoredPosition.x));
    }

    /// <summary>A started ring of four points 100 apart, each with a Button, taken by RefreshPoints.</summary>
    private static SmoothTrajectorySystem Ring()
    {
        GameObject ring = new GameObject("ring", typeof(RectTransform));
        for (int i = 0; i < 4; i++)
        {
            GameObject point = new GameObject("p" + i, typeof(RectTransform), typeof(Button));
            point.transform.parent = ring.transform;
            ((RectTransform)point.transform).anchoredPosition = new Vector2(i * 100, 0);
        }
        SmoothTrajectorySystem system = ring.AddComponent<SmoothTrajectorySystem>();
        // A short duration keeps RunUntil loops brief; it is set before the first frame so
        // start-up uses it.
        World.SetField(system, "movementDuration", 0.2f);
        // The first frame runs the component's start-up before RefreshPoints collects the four
        // children.
        Engine.RunFrame();
        World.Invoke(system, "RefreshPoints");
        return system;
    }

    /// <summary>
    /// Enumerating a transform yields its children in order, so index i is point pi.
    /// </summary>
    private static RectTransform[] Points(GameObject ring) => ring.transform.Cast<RectTransform>().ToArray();

    [Fact]
    public void CopyPrefabCopiesTheTreeAtOriginWithScale100AndItsOwnParts()
    {
        SmoothTrajectorySystem ring = Ring();
        ring.transform.localPosition = new Vector3(5, 6, 7);

        // Two copies of the same ring check that each copy is wired to its own points.
        GameObject first = Utils.CopyPrefab(ring.gameObject);
        GameObject second = Utils.CopyPrefab(ring.gameObject);
        Engine.RunFrame();
        // The copy sits at local position 0 with scale 100, while the source keeps (5, 6, 7) and
        // scale 1.
        Assert.Equal((0f, 100f), (first.transform.localPosition.x, first.transform.localScale.y));
        Assert.Equal((5f, 1f), (ring.transform.localPosition.x, ring.transform.localScale.y));
        bool secondClicked = false;
        Points(second)[1].GetComponent<Button>().onClick.AddListener(() => secondClicked = true);

        Points(first)[1].GetComponent<Button>().onClick.Invoke();
        World.RunUntil(() => World.Log.Contains("Sequential movement completed"));
        // Clicking point 1 of the first copy turns only that copy: p1 to 0, p2 to 100, p3 to 200,
        // p0 to 300.
        Assert.Equal(new[] { 300f, 0f, 100f, 200f }, Array.ConvertAll(Points(first), p => p.anchoredPosition.x));
        Assert.Equal(new[] { 0f, 100f, 200f, 300f }, Array.ConvertAll(Points(ring.gameObject), p => p.anchoredPosition.x));
        Assert.False(secondClicked);
    }

    [Fact]
    public void GetTimeShowsUnixSecondsInLocalTime()
    {
        // The expected text uses the same local-time conversion, so the test does not depend on
        // the machine's time zone.
        string expected = DateTimeOffset.FromUnixTimeSeconds(86400).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        Assert.Equal(expected, Utils.GetTime(86400));
    }

    [Fact]
    public void LocalFilesAreSavedLoadedAndClearedByKey()
    {
        Utils.SaveLocalFile("42", "first");
        // A second save under the same key replaces the first.
        Utils.SaveLocalFile("42", "{\"gold\":3}");
        Assert.Equal("{\"gold\":3}", Utils.LoadLocalFile("42"));
        Assert.Null(Utils.LoadLocalFile("7"));
        // ClearLocalFile takes the key as an int, and 42 clears what was saved under "42".
        Utils.ClearLocalFile(42);
        Assert.Null(Utils.LoadLocalFile("42"));
    }

    [Fact]
    public void SaveScaledPictureWritesAJpgOfTheAskedSize()
    {
        // A 4 by 2 texture, red in its left half and blue in its right half.
        Texture2D texture = new Texture2D(4, 2, TextureFormat.RGB24, false);
        for (int x = 0; x < 4; x++)
            for (int y = 0; y < 2; y++)
                texture.SetPixel(x, y, x < 2 ? new Color(1, 0, 0) : new Color(0, 0, 1));
        string path = World.Data + "/small.jpg";

        // The size arguments are height then width, so 10 and 40 give a 40-wide, 10-high image.
        Texture2D scaled = Utils.SaveScaledPicture(path, texture, 10, 40);
        using SKBitmap jpg = SKBitmap.Decode(path);
        Assert.Equal((40, 10), (jpg.Width, jpg.Height));
        Assert.Equal((40, 10), (scaled.width, scaled.height));
        // JPEG is lossy, so the halves are checked with a margin: red near the left edge, blue
        // near the right.
        Assert.True(jpg.GetPixel(2, 5).Red > 200 && jpg.GetPixel(37, 5).Blue > 200);
    }

    [Fact]
    public void GpsAnswersFromTheLocationDevice()
    {
        // The location device reads these variables, and the callback runs before LocalAddress
        // returns.
        Environment.SetEnvironmentVariable("GPS_ENABLED", "true");
        Environment.SetEnvironmentVariable("GPS_ADDRESS", "Chengdu");
        LuaState L = World.Lua();
        L.DoString("function OnAddress(a) address = a end");
        Utils.LocalAddress(L.GetFunction("OnAddress"));
        L.DoString("assert(address == 'Chengdu')");
        Assert.True(Utils.IsGPSEnable());
    }
}
