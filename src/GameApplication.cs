/*
 * Sets up the Unity side of the app and exposes it to Lua through the static Instance. Awake
 * starts the Taurus networking layer and the exception reporter, fixes screen and frame settings,
 * and restores the music and sound volumes from PlayerPrefs. Start routes SDK auth and share
 * results to private handlers. StartGame attaches the Lua client, and from then on pause and
 * resume events are forwarded to it. Update pumps TaurusUnity and re-applies the music state every
 * frame. Lua calls sharing, WX login, clipboard, battery and crash-reporter methods, passing
 * LuaFunction callbacks that are held in fields until the platform answers.
 */
using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using taurus.unity;
using taurus.client;

public class GameApplication : MonoBehaviour
{
    [NoToLua]
    public static readonly Version AppVersion = new Version("1.0.0");
    public static bool HideSdk = false;
    /// <summary>
    /// Assigned in Awake, so it is null until this component has awoken; other classes and Lua
    /// reach the app through it.
    /// </summary>
    public static GameApplication Instance;
    public bool buildApp = false;
    /// <summary>
    /// 是否打印log
    /// </summary>
    public bool printLog;
    public bool accountTest;
    [HideInInspector]
    public bool isAndroid64bit;
    public AudioSource musicSource;
    public AudioSource voiceSource;
    private DSLuaClient _luaClient;
    private int _musicValue;
    private int _soundValue;
    private ExceptionReporter _ex_reporter;
    //--分享回调
    private LuaFunction _share_callback;
    private LuaFunction _wxlogin_callback;
    public int StopMusic { get; set; }
    public string GameInfo{ get; set; }
    void Awake()
    {

        TaurusUnity.init();
        _ex_reporter = new ExceptionReporter();
		buildApp = true;
		accountTest = false;
        Instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;
        Application.runInBackground = true;
		Screen.fullScreen = true;
        Debug.developerConsoleVisible = false;
        Input.multiTouchEnabled = false;


        // The setters only act when the value differs from the field, which starts at 0. With the
        // default 50, the music volume becomes 50 / 100 = 0.5 and the value is saved back.
        MusicValue = PlayerPrefs.GetInt("music", 50);
        SoundValue = PlayerPrefs.GetInt("sound", 50);

        NetManager.TIMEOUT_TIME = 10;
        NetManager.debug_print = false;
    }

    void Start()
    {
        // Platform results come back through these handlers, which call the LuaFunction stored by
        // WXLogin or ShareLink.
        SDKCallBack.Instance.AuthCallback = __OnWXCallBack;
        SDKCallBack.Instance.ShareCallback = _OnSharecallback;
    }

    internal void StartGame()
    {
		// Until this runs, _luaClient is null and OnApplicationPause forwards nothing.
		_luaClient = gameObject.AddComponent<DSLuaClient>();
    }
    public void RestartGame()
    {
        // Clearing the reference stops pause and resume forwarding until StartGame adds a client
        // again.
        _luaClient = null;
        Voice.CrealRecord();
        VerCheck.Instance.ResetGame();
    }

    // Update is called once per frame
    void Update()
    {
        // Pumps the networking layer once per frame, then re-applies music play, pause or stop
        // from the volume and StopMusic.
        TaurusUnity.update();
        __PlayMusic();
    }

    void OnApplicationPause(bool state)
    {
        // Unity passes true when the app goes to the background and false when it returns.
        if (!state)
        {
            if (_luaClient != null)
            {
                _luaClient.OnApplicationActive();
            }
        }
        else
        {

            if (_luaClient != null)
            {
                _luaClient.OnApplicationPaused();
            }
        }
    }
    void OnApplicationQuit()
    {
        TaurusUnity.destroy();
    }

    /// <summary>
    /// 卸载掉指定扩展
    /// </summary>
    public void UnExtendLua(LuaTable game_data)
    {
        // game_data must hold a string "bundle" entry. Every .lua file under the matching folder,
        // searched recursively, is reloaded by its dotted module key.
        string bundle = (string)game_data["bundle"];
        // Example: bundle "a.b" maps to folder "a/b", and its file "c/d.lua" to key "a.b.c.d".
        string folder = bundle.Replace('.', '/');

        string folder_path = LuaConst.luaResDir + "/" + folder;

        string[] files = System.IO.Directory.GetFiles(folder_path, "*.lua", System.IO.SearchOption.AllDirectories);
        foreach (string f in files)
        {
            // ChangeExtension with null drops the ".lua" extension, and directory separators
            // become dots to form the module key.
            string key = bundle + "." + System.IO.Path.GetRelativePath(folder_path, System.IO.Path.ChangeExtension(f, null)).Replace(System.IO.Path.DirectorySeparatorChar, '.');
            ((DSLuaClient)LuaClient.Instance).Reload(key);
        }
    }
    #region 分享
    public void ShareLink(int id, string json_data, LuaFunction callback)
    {
		if (!buildApp) {
			return;
		}
        // Only one share callback is held at a time; it is called once and then disposed in
        // _OnSharecallback.
        _share_callback = callback;
        PlatformAndroid.Instance.ShareLink(id, json_data);
    }

    private void _OnSharecallback()
    {
        if (_share_callback != null)
        {
            // Lua always receives 1 here, since the share callback from the SDK carries no result
            // code.
            _share_callback.Call<int>(1);
            _share_callback.Dispose();
            _share_callback = null;
        }
    }
    #endregion

    #region 粘贴板
    public void CopyToClipboard(string input)
    {
        PlatformAndroid.Instance.CopyTextToClipboard(input);
    }
    public int GetBatteryLevel()
    {
		if (!buildApp) {
			return 100;
		}
		// Rounds the platform level down, so 57.9 becomes 57.
		return Mathf.FloorToInt(PlatformAndroid.Instance.GetBatteryLevel());
    }
    #endregion

    #region 腾讯bugly
    public void InitBugly(string androidID, string iosID)
    {
        if (null != _ex_reporter)
            _ex_reporter.init(androidID, iosID);
    }

    public void SetBuglyUserID(string userid)
    {
        if (null != _ex_reporter)
            _ex_reporter.setUserID(userid);
    }

    public void AddBuglyUserValue(string key, string value)
    {
        if (null != _ex_reporter)
            _ex_reporter.AddUserValue(key, value);
    }
    #endregion

    #region 微信

    private void __OnWXCallBack(int result, string json)
    {
        if (_wxlogin_callback != null)
        {
            _wxlogin_callback.Call<int, string>(result, json);
            // Result 10 keeps the callback registered for a further call. Any other result is
            // final: the function is disposed and the field is cleared, even when no callback was
            // set.
            if (result != 10)
            {
                _wxlogin_callback.Dispose();
            }
        }
        
        if (result != 10)
        {
            _wxlogin_callback = null;
        }
    }

    public void WXLogin(LuaFunction callback)
    {
		if (!buildApp) {
			return;
		}
        _wxlogin_callback = callback;
        PlatformAndroid.Instance.WXLogin();
    }
    #endregion

    public string GetRoomID()
    {
        return PlatformAndroid.Instance.GetRoomID();
    }

    public void PlayMuisc(string path)
    {
        AudioClip clip = ResourcesManager.LoadObject<AudioClip>(path);
        // Only assigns the clip. __PlayMusic starts it on a later Update if music is enabled and
        // nothing is playing.
        musicSource.clip = clip;
    }
    public void PlayMuisc(string groupName, string path)
    {
        AudioClip clip = ResourcesManager.LoadObjectByGroup<AudioClip>(path, groupName);
        musicSource.clip = clip;
    }
    public void PlayVoice(AudioClip clip)
    {
        voiceSource.PlayOneShot(clip, 1);
    }

    public void PlaySound(string path)
    {
        // Sound values below 5 count as muted, so no clip is loaded at all.
        if (_soundValue < 5)
        {
            return;
        }

        AudioClip clip = ResourcesManager.LoadObject<AudioClip>(path);
		ViewLoading.inst.PlayOneShotSound(clip);
    }

    public void PlaySound(string groupName, string path)
    {
        if (_soundValue < 5)
        {
            return;
        }

        AudioClip clip = ResourcesManager.LoadObjectByGroup<AudioClip>(path, groupName);
		ViewLoading.inst.PlayOneShotSound(clip);
    }

    void __PlayMusic()
    {
        // Music below 5 counts as off and stops playback. StopMusic above 0 only pauses, so
        // playback resumes from the same point once it drops back to 0.
        if (_musicValue < 5)
        {
            if (musicSource.isPlaying)
                musicSource.Stop();
            return;
        }

        if (StopMusic > 0)
        {
            if (musicSource.isPlaying)
                musicSource.Pause();
        }
        else
        {
            if (!musicSource.isPlaying)
                musicSource.Play();
        }
    }

    /// <summary>
    /// 音乐的大小
    /// </summary>
    public int MusicValue
    {
        get { return _musicValue; }
        set
        {
            if (_musicValue != value)
            {
                _musicValue = value;
                // The value is kept as 0–100 and mapped to the 0–1 volume range. Saving at once
                // keeps the choice across restarts.
                musicSource.volume = _musicValue / 100.0f;
                PlayerPrefs.SetInt("music", _musicValue);
                PlayerPrefs.Save();
            }

        }
    }

    /// <summary>
    /// 音效的大小
    /// </summary>
	public int SoundValue
    {
        get { return _soundValue; }
        set
        {
            if (_soundValue != value)
            {
                _soundValue = value;
				// Before ViewLoading has started, only the stored value changes here.
				if (ViewLoading.inst != null)
					ViewLoading.inst.au.volume = _soundValue / 100.0f;
                PlayerPrefs.SetInt("sound", _soundValue);
                PlayerPrefs.Save();
            }
        }
    }

    public void InitBaiduMap(string id)
    {
    }
}
