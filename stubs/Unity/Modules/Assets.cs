// Part of the Unity engine stand-in: assets the host registers (AssetBundle, Resources, TextAsset) and WWW on local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_Bundles = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);
        readonly List<(string name, Object asset)> m_Assets = new List<(string, Object)>();

        // for the host: the bundle that LoadFromFile returns for a path ending in that file name (any case)
        public static void Register(string fileName, AssetBundle bundle)
        {
            string key = Path.GetFileName(fileName);
            if (bundle == null) { s_Bundles.Remove(key); return; }
            if (string.IsNullOrEmpty(bundle.name)) bundle.name = key;
            s_Bundles[key] = bundle;
        }

        // for the host: an asset the bundle holds, found by that name (any case) and its type
        public void Add(string assetName, Object asset)
        {
            if (asset != null) m_Assets.Add((assetName ?? asset.name, asset));
        }

        // null when no bundle is registered under the path's file name
        public static AssetBundle LoadFromFile(string path)
        {
            // Unity reads the bundle from disk, but this stub never opens the file. It only looks
            // up the path's file name among the registered bundles.
            if (string.IsNullOrEmpty(path)) return null;
            return s_Bundles.TryGetValue(Path.GetFileName(path), out AssetBundle bundle) ? bundle : null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

        public Object LoadAsset(string name, Type type)
        {
            // A null type searches every asset here, whereas Unity throws when the type is null.
            type ??= typeof(Object);
            foreach (var (n, a) in m_Assets)
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(a)) return a;
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest(LoadAsset(name, type));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));

        // the bundle stays registered, so a later LoadFromFile finds it again
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // done at once
    public class AssetBundleRequest : AsyncOperation
    {
        public AssetBundleRequest(Object asset) { this.asset = asset; }
        public Object asset { get; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundleCreateRequest(AssetBundle assetBundle) { this.assetBundle = assetBundle; }
        public AssetBundle assetBundle { get; }
    }

    public static class Resources
    {
        static readonly List<(string folder, Object asset)> s_Assets = new List<(string, Object)>();

        static string Folder(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        // for the host: an asset under a Resources folder, e.g. Register("CombatData/Zone 1", prefab)
        public static void Register(string folder, Object asset)
        {
            if (asset != null) s_Assets.Add((Folder(folder), asset));
        }

        // the assets registered under the folder and its subfolders, in the order they were registered
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Folder(path);
            var found = new List<Object>();
            foreach (var (f, asset) in s_Assets)
                if ((folder.Length == 0 || f == folder || f.StartsWith(folder + "/", StringComparison.Ordinal))
                    && systemTypeInstance.IsInstanceOfType(asset)) found.Add(asset);
            return found.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
            => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text => m_Text;
    }

    // Reads local files only ("file://" addresses or plain paths), at once, and the addresses the host serves (Serve);
    // any other address fails with error set. Nothing reaches beyond this machine.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly Dictionary<string, byte[]> s_Served = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly byte[] m_Bytes;

        // for the host: what a content server's address answers (e.g. an announcement's image), as AssetBundle.Register
        public static void Serve(string url, byte[] content)
        {
            if (content == null) s_Served.Remove(url);
            else s_Served[url] = content;
        }

        public WWW(string url)
        {
            this.url = url;
            try
            {
                string path = LocalPath(url);
                if (url != null && s_Served.TryGetValue(url, out byte[] served)) m_Bytes = served;
                else if (path == null) error = "Only local files can be read here: " + url;
                else if (!File.Exists(path)) error = "Couldn't open file " + path;
                else m_Bytes = File.ReadAllBytes(path);
            }
            catch (Exception e) { error = e.Message; }
        }

        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
            return url.Contains("://") ? null : url;
        }

        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public byte[] bytes => m_Bytes ?? Array.Empty<byte>();
        public string text => m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : "";

        // no image decoding: a blank texture named after the address
        public Texture2D texture => new Texture2D(0, 0) { name = Path.GetFileName(url ?? "") };

        // nothing native is held here
        public void Dispose() { }
    }
}
