// Stand-in for the Unity engine (UnityEngine.dll): WWW, AssetBundle, Resources and the asset types
// (TextAsset, Sprite, Texture2D through SkiaSharp), only as the project's files call them. An asset
// bundle here is a zip archive with one entry for each asset, named by the asset's name. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SkiaSharp;

namespace UnityEngine
{
    /// <summary>HTTP GET, or POST when given bytes, on a background thread; a plain path is read as a file.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient http = new HttpClient();
        private volatile bool done;
        private long received, expected;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task.Run(() => Load(postData));
        }

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : expected > 0 ? (float)received / expected : 0f;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !done;

        /// <summary>
        /// All three arguments are ignored here and the bytes are always read as 16-bit PCM WAV,
        /// whereas Unity decodes by the given audio type.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => AudioClip.FromWav(Path.GetFileName(url), bytes);

        private async Task Load(byte[] postData)
        {
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    bytes = await File.ReadAllBytesAsync(url);
                    return;
                }
                using HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                    request.Content = new ByteArrayContent(postData);
                using HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                expected = response.Content.Headers.ContentLength ?? 0;
                MemoryStream body = new MemoryStream();
                using (Stream s = await response.Content.ReadAsStreamAsync())
                {
                    byte[] buffer = new byte[16384];
                    for (int n; (n = await s.ReadAsync(buffer)) > 0; received += n)
                        body.Write(buffer, 0, n);
                }
                bytes = body.ToArray();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        private ZipArchive zip;
        private readonly List<Object> loaded = new List<Object>();

        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path), zip = ZipFile.OpenRead(path) } : null;

        /// <summary>An object of the asked type made from the entry named by the asset, or null.</summary>
        public Object LoadAsset(string name, Type type)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null)
                return null;
            byte[] data;
            using (Stream s = entry.Open())
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                data = m.ToArray();
            }
            Object obj = null;
            // Asking for Object gives a TextAsset here, whatever the entry holds, whereas Unity
            // returns the asset as it was stored.
            if (type == typeof(TextAsset) || type == typeof(Object))
                obj = new TextAsset(Encoding.UTF8.GetString(data));
            else if (type == typeof(Texture2D))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(data);
                obj = tex;
            }
            else if (type == typeof(AudioClip))
            {
                AudioClip clip = AudioClip.FromWav(name, data);
                clip.preloadAudioData = false;
                clip.UnloadAudioData();
                obj = clip;
            }
            if (obj != null)
            {
                obj.name = name;
                loaded.Add(obj);
            }
            return obj;
        }

        /// <summary>Closes the bundle; true also destroys the objects loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            zip.Dispose();
            if (unloadAllLoadedObjects)
                foreach (Object obj in loaded)
                    obj.destroyed = true;
            destroyed = true;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// This does nothing here, whereas Unity frees the asset's loaded data.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static void UnloadUnusedAssets() => GC.Collect();
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class Sprite : Object { }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>Pixels kept bottom row first, as in Unity; encoding and decoding through SkiaSharp.</summary>
    public class Texture2D : Object
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public TextureFormat format { get; }

        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are dropped here, whereas Unity clamps or repeats
            // them by the texture's wrap mode.
            if (x >= 0 && y >= 0 && x < width && y < height)
                pixels[y * width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color Mix(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            return Mix(Mix(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Mix(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
        }

        /// <summary>
        /// This does nothing here because encoding reads the pixel array directly, whereas Unity
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG() => Encode(SKEncodedImageFormat.Png, 100);

        public byte[] EncodeToJPG(int quality) => Encode(SKEncodedImageFormat.Jpeg, quality);

        public bool LoadImage(byte[] data)
        {
            using SKBitmap bitmap = SKBitmap.Decode(data);
            if (bitmap == null)
                return false;
            // The size changes but format stays as constructed, so an RGB24 texture still encodes
            // as opaque, whereas Unity's LoadImage resets the format to suit the image.
            width = bitmap.Width;
            height = bitmap.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    SKColor c = bitmap.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color(c.Red / 255f, c.Green / 255f, c.Blue / 255f, c.Alpha / 255f);
                }
            return true;
        }

        private byte[] Encode(SKEncodedImageFormat imageFormat, int quality)
        {
            using SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            byte Byte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    bitmap.SetPixel(x, height - 1 - y, new SKColor(Byte(c.r), Byte(c.g), Byte(c.b), format == TextureFormat.RGB24 ? (byte)255 : Byte(c.a)));
                }
            using SKData encoded = bitmap.Encode(imageFormat, quality);
            return encoded.ToArray();
        }
    }
}
