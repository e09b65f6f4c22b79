/*
 * Static helpers for game code and Lua scripts: they instantiate prefabs, format Unix timestamps,
 * keep per-key text files under a UserData folder, resize textures and save them as JPG, and
 * download files through BestHTTP with a Lua callback. The three file methods share _fileDir, so a
 * name written by SaveLocalFile is the same one LoadLocalFile reads and ClearLocalFile deletes.
 * GPS calls are passed straight on to GPSAddress.
 */
using System;
using UnityEngine;
using System.IO;
using System.Net.NetworkInformation;
using LuaInterface;
using BestHTTP;

namespace Game
{
    public static class Utils
    {
        /// <summary>
        /// Evaluated once when the class loads. Every file helper appends a key to it, so a key
        /// must be a bare file name.
        /// </summary>
        private static readonly string _fileDir = Application.persistentDataPath + "/UserData/";

        public static GameObject CopyPrefab(GameObject prefab)
        {
            GameObject obj = UnityEngine.Object.Instantiate(prefab);

            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            // Position and rotation are reset, but scale is forced to 100 on each axis rather than
            // taken from the prefab.
            obj.transform.localScale = new Vector3(100, 100, 100);
            return obj;
        }

        public static string GetTime(long time)
        {
            // time is seconds since the Unix epoch. For example, 86400 gives 1970-01-02 00:00:00
            // before the next step shifts it to the device's time zone.
            DateTime startTime = new DateTime(1970, 1, 1);
            startTime = startTime.AddSeconds(time);
            startTime = TimeZone.CurrentTimeZone.ToLocalTime(startTime);
            return startTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        //存数据
        public static void SaveLocalFile(string key, string data)
        {
            if (!Directory.Exists(_fileDir))
            {
                Directory.CreateDirectory(_fileDir);
            }
            File.WriteAllText(_fileDir + key, data);
        }
        //读数据
        public static string LoadLocalFile(string key)
        {
            string path = _fileDir + key;
            if (!File.Exists(path))
            {
                // A missing file gives null rather than an empty string, so a caller can tell an
                // unsaved key from one saved as empty.
                return null;
            }
            return File.ReadAllText(path);
        }

        //删除数据
        public static void ClearLocalFile(long uid)
        {
            // The file name is the uid's decimal text, so this removes what SaveLocalFile stored
            // under that same key.
            string key = uid.ToString();
            string path = _fileDir + key;
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static Texture2D SaveScaledPicture(string path, Texture2D texture, int heigth, int width)
        {
            Texture2D texNew = new Texture2D(width, heigth, texture.format, false);
            for (int i = 0; i < texNew.height; ++i)
            {
                for (int j = 0; j < texNew.width; ++j)
                {
                    // Each target pixel samples the source at u = j/width and v = i/height. For a
                    // target width of 2, the samples fall at u = 0 and u = 0.5.
                    Color newColor = texture.GetPixelBilinear((float)j / (float)texNew.width, (float)i / (float)texNew.height);
                    texNew.SetPixel(j, i, newColor);
                }
            }
            texNew.Apply();
            // Apply must run before encoding. The JPG at quality 60 overwrites path, and the
            // scaled texture is still returned to the caller.
            byte[] dataJpg = texNew.EncodeToJPG(60);
            File.WriteAllBytes(path, dataJpg);
            return texNew;
        }

        public static void LocalAddress(LuaFunction callback)
        {
            GPSAddress.LocalAddress(callback);
        }

        public static bool IsGPSEnable()
        {
            return GPSAddress.IsGPSEnable();
        }

        public static void DownloadFile(string url, string path, LuaFunction callback)
        {
            HTTPManager.SendRequest(url, (request, response) =>
            {
                // The callback gets true once the file is written, false when the download failed.
                bool done = false;
                // Only a finished request with a successful response writes the file. Every other
                // outcome reports false.
                if (request.State == HTTPRequestStates.Finished)
                {
                    if (request.Response.IsSuccess)
                    {
                        byte[] data = request.Response.Data;
                        File.WriteAllBytes(path, data);
                        done = true;
                    }
                }
                callback.Call(done);
                // The callback is disposed after its single call, so it must not be reused by the
                // caller.
                callback.Dispose();
            });
        }
    }
}
