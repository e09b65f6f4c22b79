/*
 * Loads Unity assets by path from asset bundle files under persistent storage, using an index read
 * by ReadAssetConfig, which must run for a base directory before its assets can be found.
 * LoadObjectByGroup returns an asset from the cache or hands off to __LoadObject, which opens and
 * caches the bundle, records the asset under its path and optional group, and counts loads per
 * pack. UnLoad, UnLoadGroup and DestroyAll release assets, the group index and open bundles in
 * turn. The second namespace declares the attribute types and Lua index constants used for Lua
 * binding.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;

namespace taurus.unity {
    public static class ResourcesManager 
    {
        /// <summary>
        /// Filled only by ReadAssetConfig; a path missing here cannot be loaded and yields null.
        /// </summary>
        private static Dictionary<string, AssetConfig> _assetConfigMapByPath = new Dictionary<string, AssetConfig>();
        /// <summary>
        /// Keyed by pack path; each pack lists its configs and counts loads in AlreadyNum, which
        /// decides when its bundle is closed.
        /// </summary>
        private static Dictionary<string, AssetPack> _packMap = new Dictionary<string, AssetPack>();

        /// <summary>
        /// Loaded assets by path; a hit here skips all bundle work.
        /// </summary>
        private static Dictionary<string , AssetEntity > _resMap  = new Dictionary<string , AssetEntity >();
        /// <summary>
        /// Currently open bundles by pack path, dropped as soon as a bundle is unloaded.
        /// </summary>
        private static Dictionary< string , AssetBundle > _bundleMap = new Dictionary<string , AssetBundle>();
        /// <summary>
        /// Base directories whose config was fully read, so each is parsed only once.
        /// </summary>
        private static Dictionary<string, bool> _config_load_map = new Dictionary<string, bool>();

        //分组资源
        private static Dictionary< string , List<AssetEntity>> _groupMap = new Dictionary<string, List<AssetEntity>>();

        public static string OS_Dir = "Android";
        /// <summary>
        /// Built during static initialization, so assigning OS_Dir later changes neither RES_PATH
        /// nor PACK_PATH; with persistentDataPath "/data" they are "/data/Android/" and
        /// "/data/Android/Pack/".
        /// </summary>
        [NoToLuaAttribute]
        public static string RES_PATH = string.Format("{0}/{1}/", Application.persistentDataPath,OS_Dir);
        [NoToLuaAttribute]
        public static string PACK_PATH =  string.Format("{0}Pack/",RES_PATH );


        /// <summary>
        /// Loads with no group, so UnLoadGroup never releases the asset; only UnLoad or DestroyAll
        /// do.
        /// </summary>
        public static UnityEngine.Object LoadObject(string path, System.Type type)
        {
            return LoadObjectByGroup(path, type, null);
        }


        public static T LoadObject<T>(string path) where T : UnityEngine.Object
        {
            return (T)LoadObjectByGroup(path, typeof(T), null);
        }

        public static T LoadObjectByGroup<T>(string path,string groupName) where T : UnityEngine.Object
        {
            return (T)LoadObjectByGroup(path, typeof(T), groupName);
        }

        /// <summary>
        /// A cached asset is returned regardless of the type argument, after moving it to the
        /// requested group; a null group detaches it from any group.
        /// </summary>
        public static UnityEngine.Object LoadObjectByGroup(string path, System.Type type , string groupName)
        {
            //加载过了

            if (_resMap.ContainsKey(path))
            {
                AssetEntity assetEntity = _resMap[path];
                if (assetEntity.GroupName != groupName)
                {
                    __RemoveByGroup(assetEntity);

                    assetEntity.GroupName = groupName;
                    __AddByGroup(assetEntity);
                }
                return assetEntity.Obj;
            }
            UnityEngine.Object obj = null;

            AssetConfig config;
            // TryGetValue leaves config null for an unknown path, which makes the method return
            // null.
            _assetConfigMapByPath.TryGetValue(path, out config);

            if(config != null)
            {
                obj = __LoadObject(groupName, config, type);
            }


            return obj;
        }

        /// <summary>
        /// Relies on the config's pack being in _packMap, which ReadAssetConfig guarantees for
        /// every config it registers.
        /// </summary>
        private static UnityEngine.Object __LoadObject(string groupName, AssetConfig config, System.Type type)
        {
            UnityEngine.Object obj = null;
            AssetBundle bundle = null;
            string packFile = config.PackPath;
            if (_bundleMap.ContainsKey(packFile))
            {
                bundle = _bundleMap[packFile];
            }
            else
            {
                // Opens PACK_PATH plus the pack path and throws if the file gives no bundle.
                bundle = AssetBundle.LoadFromFile(PACK_PATH + packFile);
                if (bundle == null)
                {
                    throw new Exception(packFile+" Not Find! ");
                }
                _bundleMap.Add(packFile, bundle);
            }
            obj = bundle.LoadAsset(config.Name, type);
            //强制preload 音频
            if (obj != null && obj is AudioClip && !((AudioClip)obj).preloadAudioData)
            {
                ((AudioClip)obj).LoadAudioData();
            }

            // The entity is recorded even when LoadAsset returned null; PackPath is kept so
            // UnLoadGroup can close the bundle.
            AssetEntity entity = new AssetEntity();
            entity.Obj = obj;
            entity.Path = config.Path;
            entity.GroupName = groupName;
            entity.PackPath = config.PackPath;

            __AddByGroup(entity);

            AssetPack pack = GetAssetPack(config);
            // For a pack of 3 assets, the third load makes AlreadyNum 3, so the bundle is closed
            // with Unload(false), which keeps the loaded assets; a later load from that pack
            // reopens the file.
            pack.AlreadyNum++;

            if (pack.AlreadyNum >= pack.AssetList.Count)
            {
                UnLoadBundle(config.PackPath);
            }

            // No duplicate here because LoadObjectByGroup returns early for cached paths.
            _resMap.Add(config.Path, entity);
            return obj;
        }

        /// <summary>
        /// Assets with a null or empty group are not tracked in _groupMap.
        /// </summary>
        private static void __AddByGroup(AssetEntity entity)
        {
            if (!string.IsNullOrEmpty(entity.GroupName))
            {
                List<AssetEntity> list = null;
                _groupMap.TryGetValue(entity.GroupName, out list);
                if (list == null)
                {
                    list = new List<AssetEntity>();
                    _groupMap[entity.GroupName] = list;
                }
                list.Add(entity);
            } 
        }

        /// <summary>
        /// Matches by Path and removes only the first match.
        /// </summary>
        private static void __RemoveByGroup(AssetEntity entity)
        {
            if (!string.IsNullOrEmpty(entity.GroupName))
            {
                List<AssetEntity> list = null;
                if (_groupMap.TryGetValue(entity.GroupName, out list))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].Path == entity.Path)
                        {
                            list.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }



        private static AssetPack GetAssetPack(AssetConfig config)
        {
            // The indexer throws KeyNotFoundException for a pack never read from a config.
            return _packMap[config.PackPath];
        }

        /// <summary>
        /// Releases the asset and every other loaded asset of the same pack, then closes the
        /// bundle; does nothing for a path not in the cache.
        /// </summary>
        public static void UnLoad(string path)
        {
            AssetEntity entity = null;
            if (!_resMap.TryGetValue(path, out entity))
            {
                return;
            }
            if (entity.Obj is AudioClip)
            {
                AudioClip clip = (AudioClip)entity.Obj;
                // Audio data is unloaded only for clips that do not preload and whose data is
                // loaded.
                if (!clip.preloadAudioData && clip.loadState == AudioDataLoadState.Loaded)
                {
                    clip.UnloadAudioData();
                }
            }


            Resources.UnloadAsset(entity.Obj);
            _resMap.Remove(path);
            __RemoveByGroup(entity);



            AssetConfig config = GetAssetConfig(path);
            AssetPack assetPack = GetAssetPack(config);
            // Reset because every loaded asset of this pack leaves the cache below, so counting
            // restarts with the next load.
            assetPack.AlreadyNum = 0;

            foreach (AssetConfig curr in assetPack.AssetList)
            {
                if (curr.Path != path)
                {
                    AssetEntity tmp = null;
                    if (_resMap.TryGetValue(curr.Path, out tmp))
                    {
                        Resources.UnloadAsset(tmp.Obj);
                        __RemoveByGroup(tmp);
                        _resMap.Remove(curr.Path);
                    }
                }
            }
            UnLoadBundle(config.PackPath);
           
        }

        /// <summary>
        /// Unload(false) frees the bundle but keeps assets already loaded from it; an unopened pack
        /// path is ignored.
        /// </summary>
        private static void UnLoadBundle(string packPath)
        {
            if (_bundleMap.ContainsKey(packPath))
            {
                _bundleMap[packPath].Unload(false);
                _bundleMap.Remove(packPath);
            }
        }

        /// <summary>
        /// Releases each asset of the group, removes it from the cache and closes its bundle, then
        /// forgets the group; a null or empty name returns at once.
        /// </summary>
        public static void UnLoadGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return;
            }
            List<AssetEntity> list = null;
            if (_groupMap.TryGetValue(groupName, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    AssetEntity entity = list[i];

                    if (entity.Obj != null)
                    {
                        if (entity.Obj is AudioClip)
                        {
                            AudioClip clip = (AudioClip)entity.Obj;
                            if (clip.loadState == AudioDataLoadState.Loaded &&!clip.preloadAudioData)
                            {
                                clip.UnloadAudioData();
                            }
                        }
                    }
                    Resources.UnloadAsset(entity.Obj);
                    _resMap.Remove(entity.Path);

                    // Closing is harmless when several entities share a pack, since an already
                    // closed bundle is ignored.
                    if (!string.IsNullOrEmpty(entity.PackPath))
                    {
                        UnLoadBundle(entity.PackPath);
                    }
                }
                _groupMap.Remove(groupName);
            }

        }


        /// <summary>
        /// Unload(true) also destroys objects loaded from the bundles, and the config maps are
        /// cleared, so ReadAssetConfig must run again before any load.
        /// </summary>
        public static void DestroyAll()
        {
            foreach (KeyValuePair<string, AssetEntity> kv in _resMap)
            {
                Resources.UnloadAsset( kv.Value.Obj);
            }

            foreach (KeyValuePair<string, AssetBundle> kv in _bundleMap)
            {
                kv.Value.Unload(true);
            }
            _assetConfigMapByPath.Clear();
            _packMap.Clear();
            _config_load_map.Clear();

            _bundleMap.Clear();
            _resMap.Clear();
            _groupMap.Clear();
            Resources.UnloadUnusedAssets();
        }



        /// <summary>
        /// Returns null for a path no config lists.
        /// </summary>
        private static AssetConfig GetAssetConfig(string assetPath)
        {
            AssetConfig config = null;
            _assetConfigMapByPath.TryGetValue(assetPath, out config);
            return config;
        }

        /// <summary>
        /// The file holds an int count, then per asset three strings read through client.ByteArray:
        /// name, path, pack path. A missing file returns without marking the directory, so a later
        /// call tries again.
        /// </summary>
        public static void ReadAssetConfig(string base_path)
        {
            if (_config_load_map.ContainsKey(base_path))
            {
                return;
            }

            string configFile = PACK_PATH + base_path + "/asset_config.bytes";
            if (!File.Exists(configFile))
            {
                return;
            }

            client.ByteArray packBA = new client.ByteArray(File.ReadAllBytes(configFile));
            int assetCount = packBA.readInt();
            AssetConfig config;
            for (int i = 0; i < assetCount; i++)
            {
                config = new AssetConfig();
                config.Name = packBA.readString();
                config.Path = packBA.readString();
                config.PackPath = packBA.readString();
                // A repeated path is logged and stops parsing; earlier entries stay registered,
                // but the directory is not marked as read.
                if (_assetConfigMapByPath.ContainsKey(config.Path)){
                    Debugger.LogError(config.Path);
                    return;
                }
                _assetConfigMapByPath .Add(config.Path, config);

                // The pack is created with the first config that names it and collects later ones.
                if (_packMap.ContainsKey(config.PackPath))
                {
                    _packMap[config.PackPath].AssetList.Add(config);
                }
                else
                {
                    AssetPack pack = new AssetPack();
                    pack.AssetList = new List<AssetConfig>();
                    pack.AssetList.Add(config);
                    _packMap.Add(config.PackPath, pack);
                }
            }

            _config_load_map.Add(base_path, true);
        }

    }

}

namespace LuaInterface
{

    /// <summary>
    /// Allowed on methods only; the constructor ignores its type argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        /// <summary>
        /// Type with callback method
        /// </summary>
        /// <param name="type"></param>
        public MonoPInvokeCallbackAttribute(Type type)
        {

        }
    }

    /// <summary>
    /// RES_PATH and PACK_PATH above carry this attribute; it has no members.
    /// </summary>
    public class NoToLuaAttribute : System.Attribute
    {

    }

    /// <summary>
    /// Like the two types after it, a marker attribute with no members or logic.
    /// </summary>
    public class UseDefinedAttribute : System.Attribute
    {

    }

    public class OverrideDefinedAttribute : System.Attribute
    {

    }

    public sealed class LuaByteBufferAttribute : System.Attribute
    {
        public LuaByteBufferAttribute()
        {

        }
    }

    /// <summary>
    /// Name is set through the named-argument syntax when the attribute is applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LuaRenameAttribute : System.Attribute
    {
        //
        // 摘要:
        //     Attribute that renames a function to a custom name.
        //
        // 参数:
        //   Name:
        //     The target name
        public string Name;
    }

    /// <summary>
    /// Consecutive pseudo-indices -10000, -10001 and -10002, held as mutable static fields rather
    /// than constants.
    /// </summary>
    public class LuaIndexes
    {
        /*
         * Lua index for LuaRegistry
         */
        public static int LUA_REGISTRYINDEX = -10000;

        /*
         * Lua index for environment table of running C function.
         */
        public static int LUA_ENVIRONINDEX = -10001;

        /*
         * Lua index for _G of open Lua state.
         */
        public static int LUA_GLOBALSINDEX = -10002;
    }

    /// <summary>
    /// Instance fields, so reading them needs an instance of the class.
    /// </summary>
    public class LuaRIDX
    {
        public int LUA_RIDX_MAINTHREAD = 1;
        public int LUA_RIDX_GLOBALS = 2;
        public int LUA_RIDX_PRELOAD = 25;
        public int LUA_RIDX_LOADED = 26;
    }
}
