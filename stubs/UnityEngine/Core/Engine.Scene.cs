// Stand-in engine control, part 4: what a scene file would hold. Scene files are not written, so an object is created
// with its serialized references filled as a scene gives them: live objects of that type, else blank placeholders.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        // Creates a scene object with these components, fills their empty serialized references, then activates it (Awake, OnEnable).
        public static GameObject CreateSceneObject(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var t in components) Fill(go.AddComponent(t), 0);
            go.SetActive(true);
            return go;
        }

        // Fills the component's empty serialized fields as a scene would: references with live objects or placeholders, lists, arrays, strings and serializable classes with empty values.
        public static void FillPlaceholders(Component component) => Fill(component, 0);

        const int PlaceholderDepth = 2;

        static void Fill(object owner, int depth)
        {
            var holder = owner as Component;
            for (var t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (f.GetCustomAttribute<HideInInspector>() != null && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.GetValue(owner) != null) continue; // hidden values are still serialized
                    var value = Placeholder(f.FieldType, f.Name, holder, depth);
                    if (value != null) f.SetValue(owner, value);
                }
            }
        }

        static object Placeholder(Type type, string name, Component holder, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                if (type.IsClass && !type.IsAbstract && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && depth < PlaceholderDepth)
                {
                    var plain = Activator.CreateInstance(type);
                    Fill(plain, depth + 1);
                    return plain;
                }
                return null;
            }
            if (depth >= PlaceholderDepth || type.IsAbstract && typeof(Component).IsAssignableFrom(type) && type != typeof(Transform)) return null;
            // Scripts (the game's and the outside products') versus the engine's own components.
            bool deJuego = typeof(Component).IsAssignableFrom(type) && (type.Assembly != typeof(Engine).Assembly
                || !(type.Namespace ?? "").StartsWith("UnityEngine") && !(type.Namespace ?? "").StartsWith("TMPro"));
            if (deJuego)
            {
                var live = UnityEngine.Object.FindObjectOfType(type);
                if (live != null) return live;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A script the scene doesn't hold is referenced as a prefab: a blank asset that runs no messages.
                var child = deJuego ? GameObject.CreateAsset(name) : type == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                if (holder != null && !deJuego) child.transform.SetParent(holder.transform, false);
                if (type == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
                child.SetActive(false);
                var c = child.AddComponent(type);
                Fill(c, depth + 1);
                child.SetActive(true);
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) { var so = ScriptableObject.CreateInstance(type); so.name = name; return so; }
            if (type.IsAbstract || type == typeof(UnityEngine.Object)) return null;
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
