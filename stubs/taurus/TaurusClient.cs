// Replacement for the taurus client library (taurus.client): ByteArray, the pack reader (IFilePack,
// FilePack20, PackMode) and the plain NetManager and TaurusUnity that GameApplication sets and drives.
// Only what the project's files call. Not the library's code. A pack is a zip archive.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

namespace taurus.client
{
    /// <summary>readInt: big-endian 32-bit; readString: big-endian unsigned 16-bit byte count, then UTF-8.</summary>
    public class ByteArray
    {
        private readonly byte[] data;
        private int position;

        public ByteArray(byte[] data) { this.data = data; }

        public int readInt()
        {
            int v = data[position] << 24 | data[position + 1] << 16 | data[position + 2] << 8 | data[position + 3];
            position += 4;
            return v;
        }

        public string readString()
        {
            int length = data[position] << 8 | data[position + 1];
            string s = Encoding.UTF8.GetString(data, position + 2, length);
            position += 2 + length;
            return s;
        }
    }

    public enum PackMode { PACK, UNPACK }

    public interface IFilePack
    {
        float Progress { get; }
        bool Complete { get; }
        string Error { get; }
        void UnPackFileSyn(string dir);
        void UnPackFile(string dir);
    }

    /// <summary>Extracts a zip pack into a folder; a bad pack sets Error instead of throwing.</summary>
    public class FilePack20 : IFilePack
    {
        private readonly string path;
        private volatile bool complete;
        private float progress;

        public FilePack20(string path, PackMode mode) { this.path = path; }

        public float Progress => progress;
        public bool Complete => complete;
        public string Error { get; private set; }

        /// <summary>On a background thread: Progress runs 0 to 1, then Complete is set.</summary>
        public void UnPackFileSyn(string dir) => Task.Run(() => UnPackFile(dir));

        public void UnPackFile(string dir)
        {
            try
            {
                using ZipArchive zip = ZipFile.OpenRead(path);
                string root = Path.GetFullPath(dir);
                for (int i = 0; i < zip.Entries.Count; i++)
                {
                    ZipArchiveEntry entry = zip.Entries[i];
                    string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    if (!target.StartsWith(root))
                        throw new InvalidDataException("entry outside the folder: " + entry.FullName);
                    if (entry.Name.Length > 0)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                    progress = (i + 1f) / zip.Entries.Count;
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
            progress = 1f;
            complete = true;
        }
    }

    /// <summary>Plain stand-in: holds the settings GameApplication makes.</summary>
    public static class NetManager
    {
        public static int TIMEOUT_TIME;
        public static bool debug_print;
    }

    /// <summary>Plain stand-in: the network runtime that GameApplication starts, drives and ends.</summary>
    public static class TaurusUnity
    {
        public static void init() { }
        public static void update() { }
        public static void destroy() { }
    }
}
