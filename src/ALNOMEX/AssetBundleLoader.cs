/*
 * Finds assets by name across three sources in a fixed order: asset bundles downloaded at runtime,
 * the inline list of ABManagerInline, then Resources. RefreshAssets is a coroutine that fetches a
 * JSON list of bundle descriptors, downloads each bundle in turn and adds every one that loads to
 * a shared static list. TryLoadAsset searches that list first, so bundles take precedence once a
 * refresh has run. UnloadAll unloads every stored bundle and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using ALNOMEX;
using UnityEngine;


namespace ALNOMEX
{
    /// <summary>
    /// Хранит ассетбандл и его дескриптор
    /// </summary>
    public class LoadedAsset
    {
        AssetBundleDescriptor mDescriptor;
        AssetBundle mBundle;

        public LoadedAsset(AssetBundleDescriptor descriptor, AssetBundle bundle)
        {
            mDescriptor = descriptor;
            mBundle = bundle;
        }

        /// <summary>
        /// The descriptor's name is the key that TryLoadAsset compares against a lowercased asset
        /// name.
        /// </summary>
        public string name { get { return mDescriptor.name; } }

        public bool Contains(string name)
        {
            return mBundle.Contains(name);
        }

        public UnityEngine.Object Load(string name, Type type)
        {
            return mBundle.LoadAsset(name, type);
        }

        public AssetBundle bundle { get { return mBundle; } }

    }
    /// <summary>
    /// Статический класс, отвечающий за загрузку ассетов (одиночных и ассетбандлов) из разных источников: из ресурсов проекта и стриминговых ассетов
    /// </summary>
    public static class AssetBundleLoader
    {
        static readonly List<LoadedAsset> mLoadedAssets = new List<LoadedAsset>();

        /// <summary>
        /// Путь, где лежат уже встаренные в игру ассетбандл(-ы)
        /// </summary>
        public static string builtinAssetsPath { get { return Application.streamingAssetsPath; } }

        static string MakeURL(string fileName)
        {
            if (fileName.IsNullOrEmpty()) throw new ArgumentNullException();
            if (fileName.StartsWith("http") || fileName.StartsWith("file"))
                return fileName;
            var dataPath = Path.Combine(Application.streamingAssetsPath, fileName);
            if (Application.platform == RuntimePlatform.Android)
                return dataPath;
            return "file://" + dataPath;
        }

        public static void UnloadAll()
        {
            foreach (var loadedAsset in mLoadedAssets)
            {
                // Passing true also destroys objects already loaded from the bundle, so existing
                // references to them become invalid.
                loadedAsset.bundle.Unload(true);
            }
            mLoadedAssets.Clear();
        }

        public static IEnumerator RefreshAssets(Action<string> onStatus, Action<double, double> onData, int version)
        {
            onStatus.Fire(LocalizationStore.Get("Key_0920")); // Checking updates...
            Log.Trace("downloading from: {0}", BundlesDescriptionSource.BundlesDescUrl);
            WWW www = new WWW(BundlesDescriptionSource.BundlesDescUrl);
            yield return www;
            List<AssetBundleDescriptor> descriptors = AssetBundleDescriptor.LoadFromJson(www.text);
            www.Dispose();
            // Total bytes across all descriptors, used as the denominator for progress.
            var sum = descriptors.Sum(x => x.size);

            long totalLoadedSize = 0;
            Log.Trace("Need load: {0} bytes", sum);

            foreach (var desc in descriptors)
            {
                onStatus.Fire(string.Format(LocalizationStore.Get("Key_0289"), desc.url)); //Loading bundle info from {0}
                www = new WWW(desc.url);
                Log.Trace("downloading from: {0}", desc.url);
                yield return www;
                // Progress is cumulative and counts a bundle even when it failed to load: with
                // sizes 100 and 300, onData gets (100, 400) then (400, 400).
                long curSize = totalLoadedSize += desc.size;
                Log.Trace("Bundle {0} downloaded", desc.name);

                if (onData != null)
                    onData.Fire(curSize, sum);

                // A bundle that failed to download is left out, so lookups go on to the other sources.
                var bundle = www.assetBundle;
                if (bundle != null)
                    mLoadedAssets.Add(new LoadedAsset(desc, bundle));
                www.Dispose();
            }
            onStatus.Fire(LocalizationStore.Get("Key_0922")); //Ready!
        }

        public static bool ContainsAsset(string name)
        {
            try
            {
                // Loads the asset in full to test for it; only the ArgumentException from
                // LoadAsset means absent, and any other exception propagates.
                LoadAsset<UnityEngine.Object>(name);
                return true;
            }
            catch (ArgumentException)
            {

            }
            return false;
        }


        public static T TryLoadAsset<T>(string name) where T : UnityEngine.Object
        {
            var nameL = name.ToLowerInvariant();
            // Only a bundle whose descriptor name equals the lowercased asset name is searched.
            // Each asset is therefore expected to live in a bundle of its own name, and Find
            // returns the first such bundle.
            LoadedAsset loadedAsset = mLoadedAssets.Find(x => x.name == nameL);
            if (loadedAsset != null && loadedAsset.Contains(nameL))
            {
                return (T)loadedAsset.Load(nameL, typeof(T));
            }
            else
            {
                // The fallbacks use the name as given, not lowercased, so these lookups stay
                // case-sensitive.
                var res = ABManagerInline.GetAsset(name);
                if (res != null)
                    return (T)res;
                else
                {
                    var asset = (T)Resources.Load(name);
                    if (asset != null)
                        return asset;
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// Throws ArgumentException when no source yields the asset, whereas TryLoadAsset returns
        /// null.
        /// </summary>
        public static T LoadAsset<T>(string name) where T : UnityEngine.Object
        {
            var res = TryLoadAsset<T>(name);
            if (res != null) return res;
            throw new ArgumentException("Cant load resource: " + name);
        }

        public static TextAsset LoadTextAsset(string name)
        {
            return LoadAsset<TextAsset>(name);
        }


        public static int GetContentVersion(int currentVersion)
        {
            return currentVersion;
        }
    }


}
