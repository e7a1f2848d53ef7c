// Stand-in for Unity's AssetBundle and its requests: bundles load by name (their art is not shipped) and hand out blank placeholder assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();
        readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path) => Open(Path.GetFileName(path ?? ""));
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => Later(new AssetBundleCreateRequest(LoadFromFile(path)));
        public static AssetBundle LoadFromMemory(byte[] binary) => Open("");
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => Later(new AssetBundleCreateRequest(LoadFromMemory(binary)));

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loaded.ToArray()) b.Unload(unloadAllObjects);
        }

        static AssetBundle Open(string name)
        {
            var bundle = new AssetBundle { name = name };
            loaded.Add(bundle);
            return bundle;
        }

        static T Later<T>(T op) where T : AsyncOperation
        {
            StandIn.Engine.FinishAtEndOfFrame(op);
            return op;
        }

        public bool Contains(string name) => true;
        public string[] GetAllAssetNames() => new string[0];

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            type ??= typeof(Object);
            if (assets.TryGetValue((name, type), out Object found) && found != null) return found;
            Object asset = AssetPlaceholder.Create(type, Resources.LastSegment(name), () => Prefab(name));
            if (asset != null) assets[(name, type)] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return Later(new AssetBundleRequest(asset, asset == null ? new Object[0] : new[] { asset }));
        }

        public Object[] LoadAssetWithSubAssets(string name) => LoadAssetWithSubAssets(name, typeof(Object));
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return asset == null ? new Object[0] : new[] { asset };
        }

        public Object[] LoadAllAssets() => new Object[0];
        public T[] LoadAllAssets<T>() where T : Object => new T[0];
        public Object[] LoadAllAssets(Type type) => new Object[0];

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in assets.Values) if (o != null) DestroyImmediate(o is Component c ? c.gameObject : o, true);
                foreach (GameObject go in prefabs.Values) if (go != null) DestroyImmediate(go, true);
            }
            assets.Clear();
            prefabs.Clear();
            loaded.Remove(this);
        }

        GameObject Prefab(string name)
        {
            if (prefabs.TryGetValue(name, out GameObject go) && go != null) return go;
            return prefabs[name] = GameObject.CreateAsset(Resources.LastSegment(name));
        }

        internal static void ResetState() => loaded.Clear();
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }
        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset, Object[] all) { this.asset = asset; allAssets = all; }
        public Object asset { get; }
        public Object[] allAssets { get; }
    }
}
