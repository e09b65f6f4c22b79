// Plain stand-in for the game's server, on 127.0.0.1. At start it lays out its serving folder from the
// plain files in content/: config/ with {base} set to its own address, for each sub-asset of each
// asset_config<ver>.json the pack Android/base/<name>/asset_pack<ver>.bytes, and the app package
// Android/game.apk. It serves that folder under /NewFK/, and keeps each voice upload
// (POST /NewFK/voice/upload) under a key that it answers and serves back at /NewFK/voice/<key>.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class GameServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public string Root { get; private set; }
    public string BaseUrl { get; private set; }

    /// <summary>Port 0 takes a free one; the serving folder is made anew in a temporary folder.</summary>
    public static GameServer Start(int port = 0)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        GameServer server = new GameServer { BaseUrl = $"http://127.0.0.1:{port}/NewFK" };
        server.Root = Directory.CreateTempSubdirectory("game-server-").FullName;
        server.Build(Path.Combine(AppContext.BaseDirectory, "content"));
        server.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.listener.Start();
        new Thread(server.Serve) { IsBackground = true }.Start();
        return server;
    }

    public static void Main(string[] args)
    {
        using GameServer server = Start(args.Length > 0 ? int.Parse(args[0]) : 19898);
        Console.WriteLine("Game server stand-in at " + server.BaseUrl + ", serving " + server.Root);
        Thread.Sleep(Timeout.Infinite);
    }

    private void Build(string content)
    {
        Directory.CreateDirectory(Path.Combine(Root, "config"));
        foreach (string file in Directory.GetFiles(Path.Combine(content, "config")))
        {
            string text = File.ReadAllText(file).Replace("{base}", BaseUrl);
            File.WriteAllText(Path.Combine(Root, "config", Path.GetFileName(file)), text);
            if (!Path.GetFileName(file).StartsWith("asset_config"))
                continue;
            foreach (JsonElement sub in JsonDocument.Parse(text).RootElement.EnumerateArray())
                BuildPack(content, sub.GetProperty("name").GetString(), sub.GetProperty("ver").GetString());
        }
        byte[] app = new byte[300 * 1024];
        new Random(7).NextBytes(app);
        File.WriteAllBytes(Path.Combine(Root, "Android", "game.apk"), app);
        Directory.CreateDirectory(Path.Combine(Root, "voice"));
    }

    /// <summary>base/name/asset_config.bytes, base/name/name.bundle (each asset file an entry) and lua_pack.</summary>
    private void BuildPack(string content, string name, string ver)
    {
        string source = Path.Combine(content, "base", name);
        string bundlePath = $"base/{name}/{name}.bundle";
        Dictionary<string, byte[]> bundle = new Dictionary<string, byte[]>();
        List<(string, string, string)> assets = new List<(string, string, string)>();
        foreach (string file in Directory.GetFiles(Path.Combine(source, "assets")))
        {
            string assetName = Path.GetFileNameWithoutExtension(file);
            bundle[assetName] = File.ReadAllBytes(file);
            assets.Add((assetName, name + "/" + Path.GetFileName(file), bundlePath));
        }
        string lua = Path.Combine(source, "lua");
        Dictionary<string, byte[]> luaPack = new Dictionary<string, byte[]>();
        foreach (string file in Directory.GetFiles(lua, "*", SearchOption.AllDirectories))
            luaPack[Path.GetRelativePath(lua, file).Replace('\\', '/')] = File.ReadAllBytes(file);
        string packDir = Path.Combine(Root, "Android", "base", name);
        Directory.CreateDirectory(packDir);
        File.WriteAllBytes(Path.Combine(packDir, $"asset_pack{ver}.bytes"), Zip(new Dictionary<string, byte[]>
        {
            [$"base/{name}/asset_config.bytes"] = AssetConfig(assets),
            [bundlePath] = Zip(bundle),
            ["lua_pack"] = Zip(luaPack),
        }));
    }

    /// <summary>A big-endian int count, then name, path and package path of each asset as length-prefixed UTF-8.</summary>
    public static byte[] AssetConfig(IList<(string name, string path, string pack)> assets)
    {
        MemoryStream m = new MemoryStream();
        void Int(int v, int bytes) { for (int i = bytes - 1; i >= 0; i--) m.WriteByte((byte)(v >> (8 * i))); }
        void Str(string s) { byte[] b = Encoding.UTF8.GetBytes(s); Int(b.Length, 2); m.Write(b); }
        Int(assets.Count, 4);
        foreach ((string name, string path, string pack) in assets)
        {
            Str(name);
            Str(path);
            Str(pack);
        }
        return m.ToArray();
    }

    public static byte[] Zip(IDictionary<string, byte[]> entries)
    {
        MemoryStream m = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
            foreach (KeyValuePair<string, byte[]> e in entries)
                using (Stream s = zip.CreateEntry(e.Key).Open())
                    s.Write(e.Value);
        return m.ToArray();
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        using HttpListenerResponse response = context.Response;
        string path = context.Request.Url.AbsolutePath;
        Console.WriteLine($"Game server: {context.Request.HttpMethod} {path}");
        if (!path.StartsWith("/NewFK/"))
        {
            response.StatusCode = 404;
            return;
        }
        string rel = path.Substring("/NewFK/".Length);
        byte[] body;
        if (context.Request.HttpMethod == "POST" && rel == "voice/upload")
        {
            string key = Guid.NewGuid().ToString("N") + ".wav";
            using (FileStream file = File.Create(Path.Combine(Root, "voice", key)))
                context.Request.InputStream.CopyTo(file);
            body = Encoding.UTF8.GetBytes(key);
        }
        else
        {
            string file = Path.GetFullPath(Path.Combine(Root, rel));
            if (!file.StartsWith(Root + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            body = File.ReadAllBytes(file);
        }
        response.ContentLength64 = body.Length;
        try
        {
            response.OutputStream.Write(body);
        }
        catch (HttpListenerException)
        {
        }
    }

    public void Dispose()
    {
        listener.Close();
        Directory.Delete(Root, true);
    }
}
