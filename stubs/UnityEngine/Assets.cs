// Stand-in for UnityEngine (Unity engine): Resources, AssetBundle (zip archives), TextAsset, textures, Material and Animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        // Above 0 while a factory runs: GameObjects made then are assets (in no scene, never awake).
        internal static int creatingAsset;

        // The factory makes the asset the first time the path is loaded (a prefab, a material...).
        public static void Register(string path, Func<Object> factory)
        {
            factories[path] = factory;
            loaded.Remove(path);
        }

        // The same asset on each load while it lives; null for a path nothing registered.
        public static Object Load(string path)
        {
            if (path == null) return null;
            if (loaded.TryGetValue(path, out var asset) && asset != null) return asset;
            if (!factories.TryGetValue(path, out var factory)) return null;
            creatingAsset++;
            try { asset = factory(); }
            finally { creatingAsset--; }
            loaded[path] = asset;
            return asset;
        }

        // A component type takes that component from a prefab.
        public static T Load<T>(string path) where T : Object
        {
            var asset = Load(path);
            if (asset is T t) return t;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };

        internal static void ClearCache() => loaded.Clear();
    }

    // The bundle's bytes are a zip archive: each entry is an asset named after the file (without its
    // last extension); an entry named <scene>.unity is a scene of the bundle, its text the scene's
    // spec lines (SceneSpec.Build), built when a scene of that name loads.
    public class AssetBundle : Object
    {
        // Every asset a bundle has loaded, kept while it lives (Unload(false) keeps them).
        static readonly List<Object> loadedAssets = new List<Object>();
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var bundle = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(binary ?? new byte[0]), ZipArchiveMode.Read))
                {
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/")) continue;
                        byte[] content;
                        using (var s = entry.Open())
                        using (var m = new MemoryStream())
                        {
                            s.CopyTo(m);
                            content = m.ToArray();
                        }
                        if (entry.FullName.EndsWith(".unity", StringComparison.OrdinalIgnoreCase))
                        {
                            string spec = new TextAsset(content).text;
                            SceneManagement.SceneManager.RegisterBuilder(Path.GetFileNameWithoutExtension(entry.Name), () => SceneManagement.SceneSpec.Build(spec));
                            continue;
                        }
                        string ext = Path.GetExtension(entry.Name).ToLowerInvariant();
                        Object asset;
                        if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
                        {
                            var tex = new Texture2D(2, 2);
                            tex.LoadImage(content);
                            asset = tex;
                        }
                        else asset = new TextAsset(content);
                        asset.name = Path.GetFileNameWithoutExtension(entry.Name);
                        bundle.assets.Add(asset);
                        lock (loadedAssets) loadedAssets.Add(asset);
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var a in assets)
                if (a is T t) list.Add(t);
            return list.ToArray();
        }

        // The latest loaded asset of that name and type still alive (a scene file's asset reference).
        internal static Object LoadedAsset(string name, Type type)
        {
            lock (loadedAssets)
            {
                loadedAssets.RemoveAll(a => a == null);
                return loadedAssets.FindLast(a => type.IsInstanceOfType(a) && a.name == name);
            }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var a in assets) DestroyImmediate(a);
            DestroyImmediate(this);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] content;

        public TextAsset() : this("") { }
        public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { content = bytes ?? new byte[0]; }

        public string text => Encoding.UTF8.GetString(content).TrimStart('\uFEFF');
        public byte[] bytes => content;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] image;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // Like the engine: true for PNG or JPEG data (the size is read from its header), false otherwise.
        public bool LoadImage(byte[] data)
        {
            if (data == null || !ReadSize(data, out int w, out int h)) return false;
            width = w;
            height = h;
            image = data;
            return true;
        }

        static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // PNG: signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            // JPEG: walk the segments up to a start-of-frame marker.
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    if (marker == 0xFF || marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i++; continue; }
                    i += 2 + ((d[i + 2] << 8) | d[i + 3]);
                }
                return true;
            }
            return false;
        }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source?.name; }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state != null && state == name;
    }

    // No animation runs: Play just makes the named state current.
    public class Animator : Behaviour
    {
        string state;
        public void Play(string stateName) { state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }
}
