// Stand-in for Unity's Resources, ResourceRequest and TextAsset: shipped data files load as TextAssets, missing art as blank placeholders of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] content;

        public TextAsset() : this("") { }
        public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { content = bytes; this.name = name; }

        public string text
        {
            get
            {
                using var reader = new StreamReader(new MemoryStream(content), Encoding.UTF8, true);
                return reader.ReadToEnd();
            }
        }
        public byte[] bytes => (byte[])content.Clone();
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; }
        public Object asset { get; }
    }

    public static class Resources
    {
        static readonly string[] dataExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            Type type = systemTypeInstance ?? typeof(Object);
            string file = type.IsAssignableFrom(typeof(TextAsset)) ? DataFile(path) : null;
            var key = (path, file != null ? typeof(TextAsset) : type);
            if (cache.TryGetValue(key, out Object found) && found != null) return found;
            if (type == typeof(Object)) foreach (var kv in cache) if (kv.Key.Item1 == path && kv.Value != null && !(kv.Value is Component)) return kv.Value; // the asset already at the path, whatever its type
            Object asset = file != null ? new TextAsset(File.ReadAllBytes(file), LastSegment(path))
                : AssetPlaceholder.Create(type, LastSegment(path), () => Prefab(path));
            if (asset != null) cache[key] = asset;
            return asset;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (!type.IsAssignableFrom(typeof(TextAsset))) return new Object[0];
            var paths = new List<string>();
            if (DataFile(path) != null) paths.Add(path);
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                paths.AddRange(Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                    .Where(f => dataExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
                    .OrderBy(p => p, StringComparer.Ordinal));
            return paths.Distinct().Select(p => Load(p, typeof(TextAsset))).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest(Load(path, type));
            StandIn.Engine.FinishAtEndOfFrame(request);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) cache.Remove(key);
        }

        static string DataFile(string path)
        {
            foreach (string ext in dataExtensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject go) && go != null) return go;
            return prefabs[path] = GameObject.CreateAsset(LastSegment(path));
        }

        internal static string LastSegment(string path) => path.Replace('\\', '/').TrimEnd('/').Split('/').Last();

        internal static void ResetState() { cache.Clear(); prefabs.Clear(); }

        // An asset the project holds at path (art is not shipped, so the host hands it in): loaded untyped or by its type.
        internal static void Add(string path, Object asset) { cache[(path, typeof(Object))] = asset; cache[(path, asset.GetType())] = asset; }
    }

    // Blank stand-ins for assets whose art is not shipped.
    static class AssetPlaceholder
    {
        internal static Object Create(Type type, string name, Func<GameObject> prefab)
        {
            if (type == typeof(Object) || type == typeof(GameObject)) return prefab();
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = prefab();
                Component c = go.GetComponent(type);
                if (c == null && !type.IsAbstract) c = go.AddComponent(type);
                return c;
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            try
            {
                Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            catch (MissingMethodException) { return null; }
        }
    }
}
