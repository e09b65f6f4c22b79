/*
 * Runs Lua chunks against the bindings for GameApplication, Version, Voice, QRCodePicture and the
 * UI and curve helpers, and against the Lua client's Main and pause lifecycle. Each test starts
 * from a fresh world and gets a LuaState from World.Lua, sometimes with named globals, then checks
 * results with assert and pcall inside Lua or reads globals back in C#. Platform answers such as
 * battery level, room id, microphone input and the game server for voice come from environment
 * variables and a local server set up before the scene starts.
 */
using System;
using System.IO;
using LuaInterface;
using SkiaSharp;
using UnityEngine;
using Xunit;
using ZXing;

/// <summary>The Lua bindings and the Lua client, from Lua scripts.</summary>
public class LuaTests : IDisposable
{
    public LuaTests() => World.Fresh();

    public void Dispose() => Engine.Reset();

    [Fact]
    public void GameApplicationBindingReachesThePlatformAndTheSettings()
    {
        // 57.8 is expected to come back truncated to 57.
        Environment.SetEnvironmentVariable("BATTERY_LEVEL", "57.8");
        Environment.SetEnvironmentVariable("ROOM_ID", "8866");
        GameApplication game = World.Scene();
        World.Lua().DoString(@"
            local app = GameApplication.Instance
            assert(app == GameApplication.Instance and tostring(app) == 'GameApplication (GameApplication)')
            app:ShareLink(2, '{}', function(result) shared = result end)
            assert(shared == 1)
            app:CopyToClipboard('room 8866')
            assert(app:GetBatteryLevel() == 57)
            assert(app:GetRoomID() == '8866')
            app:InitBugly('android-id', 'ios-id')
            app:SetBuglyUserID('u1')
            app:AddBuglyUserValue('level', '3')
            app:InitBaiduMap('map')
            app.MusicValue = 30.7
            app.SoundValue = 40
            app.StopMusic = 1
            app.GameInfo = 'info'
            app.printLog = true
            app.accountTest = true
            app.isAndroid64bit = false
            GameApplication.HideSdk = true
            assert(app.MusicValue == 30 and app.SoundValue == 40 and app.StopMusic == 1 and app.GameInfo == 'info')
            assert(app.printLog and app.accountTest and not app.isAndroid64bit and app.buildApp and GameApplication.HideSdk)
            app.voiceSource = app.musicSource
            GameApplication.Instance = app");
        Assert.Equal("room 8866", PlatformAndroid.Instance.Clipboard);
        Assert.Contains("Bugly: init android-id ios-id", World.Log);
        Assert.Contains("Bugly: user u1", World.Log);
        Assert.Contains("Bugly: level = 3", World.Log);
        Assert.Equal(0.3f, game.musicSource.volume);
        Assert.Same(game.musicSource, game.voiceSource);
    }

    [Fact]
    public void WXLoginCallbackGetsEachAnswerAndIsKeptOnlyAfterResult10()
    {
        World.Scene();
        LuaState L = World.Lua();
        // The callback adds result and text to one string, so the order and number of calls can be
        // checked at the end.
        L.DoString("answers = '' GameApplication.Instance:WXLogin(function(r, json) answers = answers .. r .. json .. ';' end)");
        // Result 10 keeps the callback for a later answer; the following unavailable message sends
        // -4 with an empty object.
        SDKCallBack.Instance.AuthCallback(10, "wait");
        World.RunUntil(() => World.Log.Contains("WeChat sign-in is not available"));
        Engine.RunFrame();
        Engine.RunFrame();
        // After -4 the callback is gone, so this late answer adds nothing.
        SDKCallBack.Instance.AuthCallback(0, "late");
        L.DoString("assert(answers == '10wait;-4{};', answers)");
    }

    [Fact]
    public void WrongCallsRaiseTheirLuaErrors()
    {
        World.Scene();
        // find is called with plain set to true, so messages with dots and parentheses are matched
        // as literal text.
        World.Lua().DoString(@"
            local function fails(f, message)
                local ok, e = pcall(f)
                assert(not ok and tostring(e):find(message, 1, true), tostring(e))
            end
            local app = GameApplication.Instance
            fails(function() app:PlayMuisc('g', 'a', 'b') end, 'invalid arguments to method: GameApplication.PlayMuisc')
            fails(function() app:PlaySound() end, 'invalid arguments to method: GameApplication.PlaySound')
            fails(function() return GameApplication.buildApp end, 'attempt to index buildApp on a nil value')
            fails(function() app.buildApp = 1 end, 'boolean expected, got number')
            fails(function() app:GetRoomID(1) end, ""no overload for method takes '2' arguments"")
            fails(function() app:PlayVoice(app) end, 'UnityEngine.AudioClip expected')
            fails(function() app:ShareLink('x', 'y', print) end, 'number expected, got string')
            fails(function() Version.DEFUALT = Version.New('1.0.0') end, 'read-only')
            fails(function() Version.New() end, 'invalid arguments to ctor method: Version.New')
            fails(function() DSAnimationCurve.New(1) end, 'invalid arguments to ctor method: DSAnimationCurve.New')
            fails(function() QRCodePicture.Take('a', 'b') end, 'invalid arguments to method: QRCodePicture.Take')
            fails(function() Voice.DownLoad('key', 'not a function') end, 'function expected, got string')");
    }

    [Fact]
    public void VersionBindingParsesComparesAndCopies()
    {
        // A version reads as max.min.pack; ContainAll is true only when the argument is newer,
        // never for an equal one.
        World.Lua().DoString(@"
            local v = Version.New('1.2.3')
            assert(v.max_version == 1 and v.min_version == 2 and v.pack_version == 3)
            assert(tostring(v) == '1.2.3' and v:ToString() == '1.2.3')
            assert(v:ContainAll(Version.New('1.2.4')) and not v:ContainAll(v))
            local w = Version.New('0.0.0')
            w:FillData(v)
            w.pack_version = 9
            assert(tostring(w) == '1.2.9' and tostring(v) == '1.2.3')
            assert(Version.ReadVersion('4.5.6') == 6 and Version.ReadVersion('4.5.6', 0) == 4)
            local a = Version.ReadVersionArray('4.5.6')
            assert(a.Length == 3 and a[0] == 4 and a[2] == 6)
            assert(tostring(Version.DEFUALT) == '0.0.0')");
    }

    [Fact]
    public void VersionIsNewerByMaxThenMinThenPack()
    {
        // max is compared first: 2.0.0 is newer than 1.9.9 although its lower parts are smaller.
        Assert.True(new Version("1.9.9").ContainAll(new Version("2.0.0")));
        Assert.False(new Version("2.0.0").ContainAll(new Version("1.9.9")));
        Assert.True(new Version("1.2.9").ContainAll(new Version("1.3.0")));
        Assert.False(new Version("1.3.0").ContainAll(new Version("1.2.9")));
        Assert.False(new Version("1.3.1").ContainAll(new Version("1.3.1")));
    }

    [Fact]
    public void VoiceRecordsUploadsDownloadsAndPlays()
    {
        using GameServer server = GameServer.Start();
        // One second of sine at amplitude 0.6 if the rate is the 16000 samples per second implied
        // by the WAV header; the microphone plays it back from the file.
        float[] input = new float[16000];
        for (int i = 0; i < input.Length; i++)
            input[i] = (float)Math.Sin(i * 0.05) * 0.6f;
        File.WriteAllBytes(World.Data + "/input.wav", Voice.EncodeWav(input));
        Environment.SetEnvironmentVariable("MICROPHONE_WAV", World.Data + "/input.wav");
        World.Scene();
        LuaState L = World.Lua();
        L.DoString($@"
            Voice.VoiceUpload = '{server.BaseUrl}/voice/upload'
            Voice.VoiceDownload = '{server.BaseUrl}/voice/'
            assert(Voice.SamplingRate == 8000 and Voice.VoiceDownload == '{server.BaseUrl}/voice/')
            assert(not Voice.EndRecord('room', 'me', print))
            Voice.BeginRecord()
            Voice.CrealRecord()
            assert(not Voice.EndRecord('room', 'me', print))
            Voice.BeginRecord()");
        // Real time has to pass for recording; 300 ms at the 8000 Hz sampling rate is 2400
        // samples, the lower bound checked below.
        System.Threading.Thread.Sleep(300);
        L.DoString(@"
            assert(Voice.EndRecord('room', 'me', function(key)
                Voice.DownLoad(key, function(clip)
                    played = clip
                    GameApplication.Instance:PlayVoice(clip)
                end)
            end))");
        // The chain is record, upload, key callback, download, then PlayVoice, which logs the
        // one-shot.
        World.RunUntil(() => World.Log.Contains("voiceSource plays one shot"));

        AudioClip clip = (AudioClip)L.GetTable("_G")["played"];
        Assert.InRange(clip.samples, 2400, 8000);
        float[] samples = new float[clip.samples];
        clip.GetData(samples, 0);
        // The downloaded samples must match the start of the input within 0.001, so the upload and
        // download keep the samples as they were.
        for (int i = 0; i < samples.Length; i++)
            Assert.Equal(input[i], samples[i], 0.001);
    }

    [Fact]
    public void QRCodePictureTakesTheSharePictureAndKeepsItWithoutRefresh()
    {
        // A plain background with no code on it, so any code read back came from Take.
        Texture2D background = new Texture2D(300, 400);
        for (int y = 0; y < 400; y++)
            for (int x = 0; x < 300; x++)
                background.SetPixel(x, y, new Color(0.9f, 0.8f, 0.7f));
        File.WriteAllBytes(World.Data + "/bg.png", background.EncodeToPNG());
        string picture = World.Data + "/share.png";
        LuaState L = World.Lua(("bg", World.Data + "/bg.png"), ("picture", picture));

        L.DoString("QRCodePicture.Take('https://game.test/room/8866', bg, picture, function(p) taken = p end)");
        L.DoString("assert(taken == picture)");
        Assert.Equal("https://game.test/room/8866", Read(picture, 300, 400));

        // Without refresh, Take keeps the picture already on disk and still calls back with its
        // path.
        L.DoString("QRCodePicture.Take('other', bg, picture, function(p) again = p end)");
        L.DoString("assert(again == picture)");
        Assert.Equal("https://game.test/room/8866", Read(picture, 300, 400));
        // The fifth argument forces a new picture with the new text.
        L.DoString("QRCodePicture.Take('other', bg, picture, print, true)");
        Assert.Equal("other", Read(picture, 300, 400));

        L.DoString(@"
            local back = QRCodePicture.GenerateQRcode('back', 200, 200)
            QRCodePicture.CombanitePicture(back, QRCodePicture.GenerateQRcode('front', 100, 100), 0, 0, picture)");
        Texture2D combined = new Texture2D(2, 2);
        combined.LoadImage(File.ReadAllBytes(picture));
        Texture2D front = QRCodePicture.GenerateQRcode("front", 100, 100);
        // Every seventh pixel of the front code must appear unchanged at (0, 0) on the 200-wide
        // back.
        for (int y = 0; y < 100; y += 7)
            for (int x = 0; x < 100; x += 7)
                Assert.Equal(front.GetPixel(x, y).r, combined.GetPixel(x, y).r);
        Assert.Equal(200, combined.width);
    }

    private static string Read(string png, int width, int height)
    {
        using SKBitmap bitmap = SKBitmap.Decode(png);
        Assert.Equal((width, height), (bitmap.Width, bitmap.Height));
        using SKBitmap rgba = bitmap.Copy(SKColorType.Rgba8888);
        // Returns null when no code is found.
        return new BarcodeReaderGeneric().Decode(rgba.Bytes, width, height, RGBLuminanceSource.BitmapFormat.RGBA32)?.Text;
    }

    [Fact]
    public void LuaUIHelperTextBindingGetsSplitTexts()
    {
        LuaUIHelperText helper = new GameObject("texts").AddComponent<LuaUIHelperText>();
        // Splitting on '|' must also drop the line break, so the parts are a, b and c.
        helper.texts = new[] { new TextAsset("a|\r\nb|c") { name = "tips" } };
        Engine.RunFrame();
        World.Lua(("helper", helper)).DoString(@"
            local parts = helper:GetText('tips', '|')
            assert(parts.Length == 3 and parts[0] == 'a' and parts[1] == 'b' and parts[2] == 'c')
            assert(helper:GetText('none', '|') == nil)
            local texts = helper.texts
            helper.texts = { texts[0], texts[0] }
            assert(helper.texts.Length == 2 and helper == helper)");
        Assert.Same(helper.texts[0], helper.texts[1]);
    }

    [Fact]
    public void DSAnimationCurveBindingCarriesCurvesForLua()
    {
        DSAnimationCurve asset = new DSAnimationCurve { name = "curve", animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 10) };
        LuaState L = World.Lua(("curve", asset));
        L.DoString(@"
            local made = DSAnimationCurve.New()
            assert(made.animationCurve == nil and curve == curve and tostring(curve) == 'curve (DSAnimationCurve)')
            made.animationCurve = curve.animationCurve
            copy = made");
        DSAnimationCurve copy = (DSAnimationCurve)L.GetTable("_G")["copy"];
        Assert.Same(asset.animationCurve, copy.animationCurve);
        // EaseInOut from 0 to 10 is halfway at time 0.5, giving 5.
        Assert.Equal(5f, copy.animationCurve.Evaluate(0.5f));
    }

    [Fact]
    public void UnExtendLuaMakesTheBundlesModulesLoadAnew()
    {
        World.Scene();
        World.WriteLua("ext/game/rules.lua", "print('rules loaded') return {}");
        World.WriteLua("Main.lua", @"
            function Main()
                require 'ext.game.rules'
                require 'ext.game.rules'
                GameApplication.Instance:UnExtendLua({ bundle = 'ext.game' })
                require 'ext.game.rules'
            end");
        GameApplication.Instance.StartGame();
        Assert.Equal(2, World.Log.Split("rules loaded").Length - 1);
    }

    [Fact]
    public void PauseAndResumeReachLua()
    {
        World.Scene();
        World.WriteLua("Main.lua", @"
            function Main() end
            function OnApplicationPause() print('lua paused') end
            function OnApplicationActive() print('lua active') end");
        // Pausing before StartGame has no Lua to reach.
        Engine.Pause(true);
        GameApplication.Instance.StartGame();
        // Once Main is loaded, pause calls OnApplicationPause, and only unpausing calls
        // OnApplicationActive.
        Engine.Pause(true);
        Assert.Contains("lua paused", World.Log);
        Assert.DoesNotContain("lua active", World.Log);
        Engine.Pause(false);
        Assert.Contains("lua active", World.Log);
    }
}
