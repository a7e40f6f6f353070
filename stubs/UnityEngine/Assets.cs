// Stands in for the Unity engine: AssetBundle (its bytes are a zip whose entries are its assets) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, TextAsset> assets = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Each zip entry is a TextAsset, found by its full name and by its file name without extension.</summary>
        internal AssetBundle(byte[] zip)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                foreach (var entry in archive.Entries)
                {
                    if (entry.Name.Length == 0) continue;
                    var data = new MemoryStream();
                    using (var s = entry.Open()) s.CopyTo(data);
                    var asset = new TextAsset(data.ToArray()) { name = Path.GetFileNameWithoutExtension(entry.Name) };
                    assets[entry.FullName] = asset;
                    assets[asset.name] = asset;
                }
            loaded.Add(this);
        }

        public bool Contains(string name) { return assets.ContainsKey(name); }

        /// <summary>
        /// Only TextAssets are held, so a type that a TextAsset cannot be assigned to gives null in
        /// this stub, unlike Unity, whose bundles hold assets of any type.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            TextAsset asset;
            return assets.TryGetValue(name, out asset) && type.IsAssignableFrom(typeof(TextAsset)) ? asset : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var asset in assets.Values) Destroy(asset);
            assets.Clear();
            loaded.Remove(this);
            Destroy(this);
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var bundle in loaded.ToArray()) bundle.Unload(unloadAllObjects);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { mBytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(mBytes); } }
        public byte[] bytes { get { return mBytes; } }
    }
}
