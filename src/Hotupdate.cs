/*
 * Installs a versioned asset pack for one base path under ResourcesManager.PACK_PATH and records
 * the installed version in that folder's version.txt. LoadAsset starts __LoadAsset. Depending on
 * the pack mode, it copies the pack from streaming assets or downloads it over WWW, then unpacks
 * it. DownAsset and __UnPack each run as their own coroutine on VerCheck.Instance, and the caller
 * polls closure flags to wait for them. Progress is built from _stage plus each step's fraction
 * scaled by a ratio, and Done is set at the end. Errors go to the tip callback, or quit the
 * application when no callback is set.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using taurus.client;
using taurus.unity;
using taurus;
using System.Collections.Generic;
using System.Text;

public class Hotupdate{
	private const int LOCAL_PACK  = 1;
	private const int SERVER_PACK = 2;
	private string _base_path;
	private Version _server_version;
	private Version _local_version;
	private int _with_pack;
	private float _stage;
	[LuaInterface.NoToLuaAttribute]
	public static string PackUrl = string.Empty;
	/// <summary>
	/// Static cache of parsed versions, keyed by the full version.txt path and shared by all
	/// instances; __UnPack refreshes it after each successful install.
	/// </summary>
	static Dictionary<string,Version> localVersionMap = new Dictionary<string,Version>();
	public bool isBuild32lua = false;
	public Hotupdate(string base_path,string local_version,string server_version)
		:this(base_path,new Version(local_version),new Version(server_version))
	{

	}

	public Hotupdate(string base_path,Version local_version,Version server_version){
		_base_path = base_path;
		_server_version = server_version;
		_local_version = local_version;
		// Exactly one mode bit is set, so only one of the two branches in __LoadAsset can run.
		_with_pack = GameApplication.HideSdk ? LOCAL_PACK : SERVER_PACK;
		TextTip = "正在检查资源。。。";
		HideDetail = false;
	}

	private void __DeleteOldPack(){
		string path = ResourcesManager.PACK_PATH + _base_path;
		if (Directory.Exists(path)){
			Directory.Delete(path,true);
		}
	}

	/// <summary>
	/// Returns null when the file is missing or its text fails to construct a Version; such
	/// failures are not cached, so a later call reads the file again.
	/// </summary>
	public static Version GetLocalVersion(string _base_path){
		string path = ResourcesManager.PACK_PATH + _base_path+"version.txt";
		Version local_version = null;
		if(localVersionMap.ContainsKey(path)){
			local_version = localVersionMap[path];
		}else if(File.Exists(path)){
			try{
				local_version = new Version(File.ReadAllText(path));
				localVersionMap[path] = local_version;
			}catch{
				return local_version;
			}
		}

		return local_version;
	}

	public void LoadAsset(){
		GameApplication.Instance.StartCoroutine(__LoadAsset());
	}

	IEnumerator __LoadAsset(){
		// Starts true so that a missing version file always triggers the local unpack.
		bool is_unpack = true;
		string unpath = ResourcesManager.PACK_PATH + _base_path;
		if(!Directory.Exists(unpath)){
			Directory.CreateDirectory(unpath);
		}
		Version local_version = GetLocalVersion(_base_path);
		if(local_version != null){
			_local_version = local_version;
			is_unpack = _local_version.ContainAll(_server_version);
		}
		if((_with_pack & LOCAL_PACK) != 0 && is_unpack){
			string uri = Application.streamingAssetsPath + string.Format("/{0}/{1}asset_pack{2}.bytes",ResourcesManager.OS_Dir,_base_path,_server_version.ToString());
			WWW loader = new WWW(uri);
			yield return loader;

			byte[] bytes = loader.bytes;
			loader.Dispose();
			loader = null;
			// A fixed file name at the PACK_PATH root, which __UnPack and DownAsset also use; one
			// install at a time can hold it.
			File.WriteAllBytes(ResourcesManager.PACK_PATH + "asset_pack.bytes",bytes);
			bytes = null;
			GC.Collect();
			bool finsh = false;
			int tem_state = 0;

			// The callback reports 0 on success and 11 on an unpack error, and the wait loop
			// treats any value above 10 as failure.
			VerCheck.Instance.StartCoroutine(__UnPack(_server_version,(state)=>{
				tem_state = state;
				if(state == 0){
					finsh = true;
				}
			},0.3f));
			while(!finsh){
				if(tem_state > 10){
					if(!__ShowTip("解压资源包时出问题，请重新下载客户端!",()=>{
						__DeleteOldPack();
						Application.Quit();
					})){
						__DeleteOldPack();
						Application.Quit();
					}
					yield break;
				}
				yield return null;
			}
			local_version = _local_version;
			// The local unpack is given the first 0.3 of the progress range.
			_stage = 0.3f;
		}

		if((_with_pack & SERVER_PACK) != 0){
			// Download runs when no version file was found or when ContainAll reports true.
			if(local_version == null || local_version.ContainAll(_server_version)){
				if(HideDetail){
					TextTip = string.Format("正在下载资源包。","游戏公共基础");
				}else{
					TextTip = string.Format("正在下载资源包。");
				}

				bool down = false;

				float _ratio = 1-_stage;
				VerCheck.Instance.StartCoroutine(DownAsset(()=>{
					down = true;
				},_server_version,_ratio*0.6f));
				while(!down){
					yield return null;
				}
				bool finsh = false;
				int tem_state = 0;
				_stage = 0.7f;
				VerCheck.Instance.StartCoroutine(__UnPack(_server_version,(state)=>{
					tem_state = state;
					if(state == 0){
						finsh = true;
					}
				},_ratio*0.4f));
				while(!finsh){
					if(tem_state > 10){
						if(!__ShowTip("解压资源包时出问题，请重新下载客户端!",()=>{
							__DeleteOldPack();
							Application.Quit();
						})){
							__DeleteOldPack();
							Application.Quit();
						}
						yield break;
					}
					yield return null;
				}
			}

		}


		Done = true;
		Progress = 1f;
	}

	/// <summary>
	/// The archive is deleted even when unpacking failed. An inner lua_pack is unpacked into lua/
	/// synchronously, and version.txt is written and cached only after both unpacks succeed.
	/// </summary>
	IEnumerator __UnPack(Version version,Action<int> onback,float ratio){
		TextTip = "正在解压资源包不消耗流量，请耐心等待";
		string dir = ResourcesManager.PACK_PATH;
		string zip_path = dir + "asset_pack.bytes";
		if(!Directory.Exists(dir)){
			Directory.CreateDirectory(dir);
		}
		IFilePack zip = new FilePack20(zip_path,PackMode.UNPACK);
		zip.UnPackFileSyn(dir);
		while(!zip.Complete){
			Progress = (_stage+zip.Progress*ratio);
			yield return null;
		}

		File.Delete(zip_path);

		if(!string.IsNullOrEmpty(zip.Error)){
			onback(11);
			yield break;
		}else{
			string lua_path = dir + "lua_pack";
			if(File.Exists(lua_path)){
				string lua_out = dir + "lua/";
				if(!Directory.Exists(dir)){
					Directory.CreateDirectory(dir);
				}
				zip = new FilePack20( lua_path, PackMode.UNPACK);
				zip.UnPackFile(lua_out);
				File.Delete(lua_path);
				if(!string.IsNullOrEmpty(zip.Error)){
					onback(11);
					yield break;
				}
			}
		}

		string path = ResourcesManager.PACK_PATH + _base_path+"version.txt";
		File.WriteAllText(path,version.ToString(),Encoding.ASCII);
		localVersionMap[path] = version;

		// With a null onback nothing is reported, so a caller waiting for state 0 would never
		// finish.
		if(onback != null){
			Progress = (_stage+1*ratio);
			onback(0);
		}
	}

	/// <summary>
	/// For isGFF or isDXYGFF the URL is built from the VerCheck connection's ip and port instead of
	/// PackUrl; non-64-bit devices get "32" appended to the OS folder.
	/// </summary>
	IEnumerator DownAsset(Action downcall,Version version,float ratio){
		string name = String.Format("{0}asset_pack{1}.bytes",_base_path,version.ToString());
		string os_name = ResourcesManager.OS_Dir;
		bool b64Bit = GameApplication.Instance.isAndroid64bit;

		//  游戏公共基础/android32/asset_pack1.0.bytes
		if(!b64Bit){
			os_name = os_name+"32";
		}
		string url = "";
		if(!VerCheck.Instance.isGFF && !VerCheck.Instance.isDXYGFF){
	        url = string.Format("{0}/{1}/{2}",PackUrl,os_name,name);
        }else{
            url = string.Format("{0}/{1}/{2}","http://"+VerCheck.Instance.conn.ip+":"+VerCheck.Instance.conn.port+"/NewFKNB",os_name,name);
        }

		if(Application.platform == RuntimePlatform.WindowsEditor){
			Debugger.Log("url:"+url);
		}
		WWW request = new WWW(url);

		while(!request.isDone){
			Progress = (_stage+request.progress*ratio);
			yield return null;
		}

		// downcall fires only on success, so a failed download leaves the caller waiting until a
		// retry started from the tip callback succeeds.
		if(string.IsNullOrEmpty(request.error)){
			File.WriteAllBytes(ResourcesManager.PACK_PATH + "asset_pack.bytes",request.bytes);
			if(downcall != null){
				downcall();
			}
		}else{
			if(!__ShowTip("资源包下载失败,请检查您的网络设置!",()=>{
				VerCheck.Instance.StartCoroutine(DownAsset(downcall,version,ratio));
			})){
				Application.Quit();
			}

		}
		request.Dispose();
	}

	/// <summary>
	/// Returns false when no callback is registered, which lets callers fall back to quitting.
	/// </summary>
	bool __ShowTip(string text,Action callback){
		if(_tip_callback != null){
			_tip_callback(text,callback);
			return true;
		}
		return false;
	}

	public void SetTipCallback(Action<string,Action> callback){
		_tip_callback = callback;
	}
	Action<string,Action> _tip_callback;
	public string TextTip{get;set;}
	public string AssetName{get;set;}
	///是否隐藏下载细节
	public bool HideDetail{get;set;}
	public float Progress{get;set;}
	public bool Done{get;set;}


}
