// Stand-in for UnityEngine.Resources, TextAsset and AssetBundle. Data (TextAssets) is read from
// <output>/Resources/<path>.(txt|json|bytes|...); missing data is null, missing art a blank placeholder.
// An AssetBundle here is a zip of named assets (entry "x.json" is asset "x" or "x.json").
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public byte[] bytes => data;
        public string text => Assets.Text(data);
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            lock (loaded)
            {
                if (loaded.TryGetValue((path, type), out var o) && o) return o;
                var file = Find(path);
                // Only text files are ever found, so any other type gets a blank of that type even
                // when an image or other asset of that name is in Resources, where Unity would
                // load the real asset.
                if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                    o = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                else
                    o = type == typeof(Object) ? null : Assets.Blank(type, Path.GetFileName(path));
                if (o != null) loaded[(path, type)] = o;
                return o;
            }
        }

        // Resources paths name no extension and ignore case, as in Unity.
        static string Find(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.EnumerateFiles(dir).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)
                && Assets.TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }
    }

    public sealed class AssetBundle : Object
    {
        ZipArchive zip;
        readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        AssetBundle(ZipArchive zip, string name) { this.zip = zip; this.name = name; }

        /// <summary>Null (with an error logged) when the file is missing or not a bundle, as in Unity.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return FromBytes(File.ReadAllBytes(path), Path.GetFileName(path));
        }
        internal static AssetBundle FromBytes(byte[] bytes, string name)
        {
            try { return new AssetBundle(new ZipArchive(new MemoryStream(bytes ?? new byte[0]), ZipArchiveMode.Read), name); }
            catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle '" + name + "'."); return null; }
        }

        ZipArchiveEntry Entry(string name)
        {
            if (zip == null || string.IsNullOrEmpty(name)) return null;
            name = Path.GetFileName(name);
            return zip.Entries.Where(e => e.Name != "").FirstOrDefault(e =>
                string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(e.Name), name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(e.Name), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name) => Entry(name) != null;
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type)
        {
            var e = Entry(name);
            if (e == null) return null;
            string stem = Path.GetFileNameWithoutExtension(e.Name);
            // An entry whose extension is not text, audio or image is taken as a prefab and gives
            // a blank GameObject.
            if (type == typeof(Object)) type = Assets.TypeFor(e.Name);
            if (loaded.TryGetValue((e.FullName, type), out var o)) return o;
            byte[] bytes;
            using (var s = e.Open()) { var m = new MemoryStream(); s.CopyTo(m); bytes = m.ToArray(); }
            if (type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(stem, bytes);
            else if (type == typeof(AudioClip)) o = Assets.Clip(stem, bytes, Path.GetExtension(e.Name));
            else o = Assets.Blank(type, stem);
            return loaded[(e.FullName, type)] = o;
        }
        public Object[] LoadAllAssets()
            => zip == null ? new Object[0] : zip.Entries.Where(e => e.Name != "").Select(e => LoadAsset(e.Name)).Where(o => o != null).ToArray();

        /// <summary>Closes the bundle; with true, the assets taken from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in loaded.Values) if (o != null) o.destroyed = true;
            loaded.Clear();
            zip?.Dispose();
            zip = null;
        }
    }

    /// <summary>Blank placeholders for missing art, and assets made from bytes.</summary>
    internal static class Assets
    {
        internal static readonly HashSet<string> TextExtensions = new HashSet<string> { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        internal static string Text(byte[] b)
        {
            if (b == null) return "";
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }

        internal static Type TypeFor(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (TextExtensions.Contains(ext)) return typeof(TextAsset);
            if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") return typeof(AudioClip);
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") return typeof(Texture2D);
            return typeof(GameObject);
        }

        /// <summary>A prefab is a blank GameObject outside the scene; its components do not wake
        /// until it is instantiated. Other art is a new blank object of the type.</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(TextAsset) || type.IsAbstract) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = GameObject.CreateBlank(name, true);
                if (type == typeof(GameObject)) return go;
                go.activeSelfField = false;
                var c = go.AddComponent(type);
                go.activeSelfField = true;
                return c;
            }
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = name;
            return o;
        }

        /// <summary>An AudioClip from WAV (samples decoded) or MP3 (silent, of the stream's length); else blank.</summary>
        internal static AudioClip Clip(string name, byte[] b, string hint)
        {
            try
            {
                if (b != null && b.Length > 44 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF") return Wav(name, b);
                if (b != null && b.Length > 4 && (hint == ".mp3" || hint == "MPEG" || Encoding.ASCII.GetString(b, 0, 3) == "ID3")) return Mp3(name, b);
            }
            catch (Exception) { } // unreadable audio: a blank clip
            return (AudioClip)Blank(typeof(AudioClip), name);
        }

        static AudioClip Wav(string name, byte[] b)
        {
            int channels = 1, rate = 16000, bits = 16, format = 1, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(b, pos + 8); channels = BitConverter.ToInt16(b, pos + 10);
                    rate = BitConverter.ToInt32(b, pos + 12); bits = BitConverter.ToInt16(b, pos + 22);
                }
                else if (id == "data")
                {
                    int bps = bits / 8, n = Math.Min(size, b.Length - pos - 8) / bps;
                    var samples = new float[n];
                    for (int i = 0, p = pos + 8; i < n; i++, p += bps)
                        samples[i] = bits == 8 ? (b[p] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(b, p) / 32768f
                            : bits == 24 ? ((b[p] << 8 | b[p + 1] << 16 | b[p + 2] << 24) >> 8) / 8388608f
                            : format == 3 ? BitConverter.ToSingle(b, p) : BitConverter.ToInt32(b, p) / 2147483648f;
                    var clip = AudioClip.Create(name, Math.Max(1, n / Math.Max(1, channels)), Math.Max(1, channels), rate, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                pos += 8 + size + (size & 1);
            }
            throw new ArgumentException("no data chunk");
        }

        // Length from the first frame header (constant bit rate assumed); no samples are decoded.
        static AudioClip Mp3(string name, byte[] b)
        {
            int p = 0;
            if (Encoding.ASCII.GetString(b, 0, 3) == "ID3")
                p = 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]);
            for (; p + 4 < b.Length; p++)
            {
                if (b[p] != 0xFF || (b[p + 1] & 0xE0) != 0xE0) continue;
                int ver = (b[p + 1] >> 3) & 3, bi = b[p + 2] >> 4, si = (b[p + 2] >> 2) & 3;
                if (bi == 0 || bi == 15 || si == 3 || ver == 1) continue;
                int[] v1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
                int[] v2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
                int kbps = ver == 3 ? v1[bi] : v2[bi];
                int rate = new[] { 44100, 48000, 32000 }[si] >> (ver == 3 ? 0 : ver == 2 ? 1 : 2);
                int channels = (b[p + 3] >> 6) == 3 ? 1 : 2;
                double seconds = (b.Length - p) * 8.0 / (kbps * 1000.0);
                return AudioClip.Create(name, Math.Max(1, (int)(seconds * rate)), channels, rate, false);
            }
            throw new ArgumentException("no MPEG frame");
        }
    }
}
