using UnityEngine;

using taurus.unity;
using MiniJSON;
using BestHTTP;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class VerCheck : MonoBehaviour
{
    public static VerCheck Instance { get; private set; }
    public securityConnection conn;
    public bool isGFF = false;
    public bool isDXYGFF = true;
    public string initUrl = "http://203.0.113.10:19898/NewFK/config/init.json";
    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        GameApplication.Instance.isAndroid64bit = IsAndroid64bit();
        CreateVersionView();
        StartCoroutine(CheckNet());
    }

    internal void ResetGame()
    {
        CreateVersionView();
        StartCoroutine(__WaitReset());

    }
    IEnumerator __WaitReset()
    {
        GameObject.Destroy(GameApplication.Instance.GetComponent<DSLuaClient>());
        System.GC.Collect();
        ResourcesManager.DestroyAll();
        CreateVersionView();
        yield return null;
        StartCoroutine(CheckNet());
    }
        
    void CreateVersionView()
    {
        ResourcesManager.ReadAssetConfig("base/embed");
        Debug.LogError(Application.persistentDataPath);
    }

    public bool IsAndroid64bit()
    {
        if (IntPtr.Size == 8)
        {
            return true;
        }
        return false;
    }


    IEnumerator CheckNet()
    {
        string init_config_str = String.Empty;

        isDXYGFF = false;
        isGFF = false;
        string init_url = initUrl;
        if (isGFF || isDXYGFF) {
            if (isGFF)
            {
                if (AppVest.init("YOUR_APP_ID", "YOUR_APP_KEY") != 0)
                {
                    ShowTip("GF init failed!", () => { StartCoroutine(CheckNet()); });
                }
                conn.ip = "";
                conn.port = 0;
                if (AppVest.getServerIPAndPort(ref conn, "", 5021) != 0)
                {
                    ShowTip("getServerIPAndPort failed!", () => { StartCoroutine(CheckNet()); });
                    yield break;
                }
            }
            else {

                if (DxyVest.Start("YOUR_DXY_KEY") != 150)
                {
                    ShowTip("GF init failed!", () => { StartCoroutine(CheckNet()); });
                }
                conn.ip = "127.0.0.1";
                conn.port = 39898;

            }
            init_url = "http://"+conn.ip+":"+conn.port+"/NewFKNB/config/init.json";
            Debug.LogError("init_url : " + init_url);
        }

        Debug.LogError("init_url============================  " + init_url);
        float downTimeOut = 10.0f;
        using (WWW request = new WWW(init_url))
        {
            Debug.LogError("init_url============================  " + request.url);
            float timeOut = Time.time;
            float process = request.progress;
            while (request != null && !request.isDone)
            {
                if (process < request.progress)
                {
                    timeOut = Time.time;
                    process = request.progress;
                }
                if ((Time.time - timeOut) > downTimeOut)
                {
                    ShowTip("资源配置下载失败2，请检查您的网络设置!", () => { StartCoroutine(CheckNet()); });
                    yield break;
                }
                yield return null;
            }
            yield return request;
            Debug.LogError("request1.error" + request.error);

            if (String.IsNullOrEmpty(request.error))
            {
                init_config_str = request.text;
                GameApplication.Instance.GameInfo = init_config_str;
                Hashtable data = MiniJSON.Json.Deserialize(init_config_str) as Hashtable;
                if (data == null)
                {
                    ShowTip("资源配置下载失败，请检查您的网络设置!", () => { StartCoroutine(CheckNet()); });
                    yield break;
                }
                Hotupdate.PackUrl = (string)data["pack_url"];
                Hashtable _plat_data = data["Android"] as Hashtable;
                object isOk = _plat_data[string.Format("check{0}",GameApplication.AppVersion.ToString())];
                if(isOk!=null && (bool)isOk)
                {
                    GameApplication.HideSdk = true;
                    GameApplication.Instance.accountTest = false;
                }
                Version server_version = new Version((string)_plat_data["version"]);
#if !TW
                    if (!GameApplication.HideSdk)
                {
                    if (GameApplication.AppVersion.max_version < server_version.max_version || (GameApplication.AppVersion.max_version == server_version.max_version && GameApplication.AppVersion.min_version < server_version.min_version)) 
                    {
                        ShowTip("您版本需要更新!", () => { StartCoroutine(DownApp((string)_plat_data["appurl"], server_version.ToString())); });
                        yield break;
                    }
                }
#endif
                Voice.VoiceUpload = data["voice_upload_url"] as string;
                Voice.VoiceDownload = data["voice_download_url"] as string;

                if (!GameApplication.Instance.buildApp)
                {
                    GameApplication.AppVersion.FillData(server_version);
                    GameApplication.Instance.StartGame();
                }
                else {
                    StartCoroutine(CheckAssetConfig(server_version));
                }
            }
            else {
                ShowTip("资源配置下载失败，请检查您的网络设置!", () => { StartCoroutine(CheckNet()); });
            }

        }
    }
  

    IEnumerator CheckAssetConfig(Version server_version)
    {
        string asset_config_text;
        ArrayList asset_config_list = null;
        Version local_version = Hotupdate.GetLocalVersion(string.Empty);
       
        if (local_version == null || local_version.ContainAll(server_version))
        {
            string asset_url = "";
                if (!isGFF )
                {
                    asset_url = string.Format("{0}/config/asset_config{1}.json", Hotupdate.PackUrl, server_version.ToString());

                }
                
                else
                {
                     asset_url = string.Format("http://{0}/NewFKNB/config/asset_config{1}.json", conn.ip+":"+conn.port, server_version.ToString());
                }
                float downTimeOut = 5.0f;
                Debug.Log("网址："+asset_url);
                using (WWW request = new WWW(asset_url))
                {
                    float timeOut = Time.time;
                    float process = request.progress;
                    while (request != null && !request.isDone)
                    {
                        if (process < request.progress)
                        {
                            timeOut = Time.time;
                            process = request.progress;
                        }
                        if ((Time.time - timeOut) > downTimeOut)
                        {
                            ShowTip("游戏配置下载异常，请检查您的网络设置!", () => { StartCoroutine(CheckNet()); });
                            yield break;
                        }
                        yield return null;
                    }
                    yield return request;
                    if (String.IsNullOrEmpty(request.error))
                    {
                        asset_config_text = request.text;
                        asset_config_list = MiniJSON.Json.Deserialize(asset_config_text) as ArrayList;
                        if (asset_config_list == null)
                        {
                            ShowTip("游戏配置下载异常，请检查您的网络设置!", () => { StartCoroutine(CheckAssetConfig(server_version)); });
                            yield break;
                        }
                        ViewLoading.inst.textUpdate.text = "正在检查资源。。。";
                        bool ver_check = false;
                            StartCoroutine(VersionUpdateCheck(asset_config_list, (progress, finish) =>
                            {
                                ViewLoading.inst.bar.size = progress * 100f;
                                ver_check = finish;
                            }));
                        while (ver_check == false)
                        {
                            yield return null;
                        }
                        File.WriteAllText(string.Format("{0}asset_config{1}.json", ResourcesManager.PACK_PATH, server_version.ToString()), asset_config_text, System.Text.Encoding.UTF8);
                        File.WriteAllText(ResourcesManager.PACK_PATH + "version.txt", server_version.ToString(), System.Text.Encoding.UTF8);
                    }
                    else {
                        
                        ShowTip("游戏资源下载失败，请检查您的网络设置!", () => { StartCoroutine(CheckAssetConfig(server_version)); });
                        yield break;
                    }
                }
            }
            else
            {
                string config_file_path = ResourcesManager.PACK_PATH + "asset_config" + server_version.ToString()+ ".json";
                try {
                    asset_config_text = File.ReadAllText(config_file_path);
                    asset_config_list = MiniJSON.Json.Deserialize(asset_config_text) as ArrayList;
                    foreach (Hashtable subasset in asset_config_list)
                    {
                        ResourcesManager.ReadAssetConfig("base/" + subasset["name"]?.ToString());
                    }
                }
                catch(System.Exception e) {
                    Debug.LogError(e.ToString());
                    ShowTip("游戏资源损坏，请重新安装新包!", () => { StartCoroutine(CheckAssetConfig(server_version)); });
                    yield break;
                }
            }
           
        GameApplication.AppVersion.FillData(server_version);

        ViewLoading.inst.textUpdate.text = "正在加载资源请稍后。。";
        yield return null;
        GameApplication.Instance.StartGame();
    }


    IEnumerator VersionUpdateCheck(ArrayList asset_config_list, System.Action<float, bool> onback)
    {
        Version local_version = Version.DEFUALT;
        for (int i = 0; i < asset_config_list.Count; ++i)
        {
            Hashtable subasset = asset_config_list[i] as Hashtable;
            string b_path = "base/" + subasset["name"].ToString();
            Hotupdate version_update = new Hotupdate(b_path + "/", local_version, new Version((string)subasset["ver"]));
            version_update.AssetName = b_path;
            version_update.HideDetail = true;
            version_update.SetTipCallback((text, callback) =>
            {
                ShowTip(text, callback);
            });
            version_update.LoadAsset();

            while (version_update.Done == false)
            {
                onback(version_update.Progress, false);
                ViewLoading.inst.textUpdate.text = version_update.TextTip;
                yield return null;
            }

            ResourcesManager.ReadAssetConfig(b_path);
        }
        onback(1.0f, true);
    }




    IEnumerator DownApp(string appurl, string version)
    {
        ViewLoading.inst.textUpdate.text = "正在下载新的安装包(0KB/0KB)";
        var request = new HTTPRequest(new Uri(appurl));
        request.EnableTimoutForStreaming = false;
        request.UseStreaming = true;
        request.IsKeepAlive = true;
        request.Send();
        string filePath = Application.persistentDataPath + "/update" + version + ".apk";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        FileStream stream = null;
        request.OnProgress = (originalRequest, downloaded, downloadLength) => {
            ViewLoading.inst.textUpdate.text = string.Format("正在下载新的安装包({0}KB/{1}KB)", (downloaded / 1024), (downloadLength / 1024));
            ViewLoading.inst.bar.size = (float)downloaded / (float)downloadLength * 100f;
            var stfragments = originalRequest.Response.GetStreamedFragments();
            if (stfragments != null)
            {
                if (stream == null)
                {
                    stream = File.Create(filePath);
                }
                foreach (byte[] data in stfragments)
                {
                    stream.Write(data, 0, data.Length);
                }
            }
        };

        while (request.State < HTTPRequestStates.Finished)
            yield return null;

        yield return new WaitForSeconds(1f);
        if (stream != null)
            stream.Dispose();
        request.OnProgress = null;
        if (request.State == HTTPRequestStates.Finished)
        {
            if (request.Response.IsSuccess)
            {
               DeleteOldPack();
                PlatformAndroid.Instance.UpdateApp(filePath);
            }
            else
            {
                ShowTip("请检查您的网络设置!", () => { StartCoroutine(DownApp(appurl, version)); });
            }
        }
        else
        {
            ShowTip("请检查您的网络设置!", () => { StartCoroutine(DownApp(appurl, version)); });
        }

    }

    public void ShowTip(string text, Action callback)
    {
        ViewLoading.inst.textUpdate.text = text;
        ViewLoading.inst.btnUpdate.onClick.RemoveAllListeners();
        ViewLoading.inst.btnUpdate.onClick.AddListener(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }
    public static void DeleteOldPack()
    {
        string res_path = ResourcesManager.RES_PATH;
        string fileVersion = res_path + "version.txt";
        if (File.Exists(fileVersion))
        {
            File.Delete(fileVersion);
        }
        if (Directory.Exists(res_path))
        {
            Directory.Delete(res_path, true);
        }
    }
}
