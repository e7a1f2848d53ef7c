// Stand-in for Unity's GameObject: components, active state, tag/layer, Find, SendMessage and BroadcastMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform tr;
        bool activeSelfField = true;
        internal int sceneHandle;   // meaningful on roots: the scene the root belongs to
        internal bool assetRoot;    // meaningful on roots: a prefab/asset that lives in no scene

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] types, Type transformType = null, bool bare = false)
        {
            this.name = name;
            assetRoot = asset;
            sceneHandle = SceneManager.ActiveHandle;
            if (transformType == null) transformType = types != null && Array.IndexOf(types, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform);
            tr = transformType == typeof(RectTransform) ? new RectTransform() : new Transform();
            tr.go = this;
            this.components.Add(tr);
            Engine.Objects.Add(this);
            if (bare) return;
            tr.StandInAwake();
            if (types != null) foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal static GameObject CreateAsset(string name) => new GameObject(name, true, null);
        internal static GameObject CreateBare(string name, Type transformType) => new GameObject(name, false, null, transformType, true);

        public Transform transform => tr;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public Scene scene => new Scene(Root.sceneHandle);

        internal GameObject Root => tr.root.gameObject;
        internal bool InScene => !Root.assetRoot;

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Engine.RefreshTree(this);
        }
        internal void SetActiveRaw(bool value) => activeSelfField = value;

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(tr is RectTransform)) return ReplaceTransform();
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            c.StandInAwake();
            if (c is MonoBehaviour mb) Engine.Refresh(mb);
            return c;
        }

        Transform ReplaceTransform()
        {
            var old = tr;
            var rt = new RectTransform { go = this };
            rt.CopyLocalFrom(old);
            rt.TakeHierarchyFrom(old);
            components[0] = rt;
            tr = rt;
            old.destroyed = true;
            rt.StandInAwake();
            return rt;
        }

        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }

        public Component[] GetComponents(Type type) => Collect<Component>(type, false, false, false).ToArray();
        public T[] GetComponents<T>() => Collect<T>(typeof(T), false, false, false).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Collect<T>(typeof(T), false, false, false)); }
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(Collect<Component>(type, false, false, false)); }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) { var l = Collect<Component>(type, true, includeInactive, true); return l.Count > 0 ? l[0] : null; }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = Collect<T>(typeof(T), true, includeInactive, true); return l.Count > 0 ? l[0] : default; }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect<Component>(type, true, includeInactive, false).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(typeof(T), true, includeInactive, false).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Collect<T>(typeof(T), true, includeInactive, false)); }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive) { var l = CollectUp<Component>(type, includeInactive, true); return l.Count > 0 ? l[0] : null; }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) { var l = CollectUp<T>(typeof(T), includeInactive, true); return l.Count > 0 ? l[0] : default; }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => CollectUp<Component>(type, includeInactive, false).ToArray();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => CollectUp<T>(typeof(T), includeInactive, false).ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(CollectUp<T>(typeof(T), includeInactive, false)); }

        List<T> Collect<T>(Type type, bool children, bool includeInactive, bool first)
        {
            var result = new List<T>();
            if (!children) { AddMatches(this, type, result, first); return result; }
            if (!includeInactive && !activeInHierarchy) return result;
            CollectDown(this, type, includeInactive, first, result);
            return result;
        }
        static bool AddMatches<T>(GameObject go, Type type, List<T> result, bool first)
        {
            foreach (var c in go.components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c is T t) { result.Add(t); if (first) return true; }
            return false;
        }
        static bool CollectDown<T>(GameObject go, Type type, bool includeInactive, bool first, List<T> result)
        {
            if (AddMatches(go, type, result, first)) return true;
            foreach (var child in go.tr.children.ToArray())
            {
                if (child.destroyed || (!includeInactive && !child.gameObject.activeSelf)) continue;
                if (CollectDown(child.gameObject, type, includeInactive, first, result)) return true;
            }
            return false;
        }
        List<T> CollectUp<T>(Type type, bool includeInactive, bool first)
        {
            var result = new List<T>();
            for (var t = tr; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                if (AddMatches(t.gameObject, type, result, first)) break;
            }
            return result;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options);

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = tr; t != null; t = t.parent) any |= Engine.SendMessageTo(t.gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = Broadcast(this, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            bool any = Engine.SendMessageTo(go, methodName, parameter);
            foreach (var child in go.tr.children.ToArray()) if (!child.destroyed) any |= Broadcast(child.gameObject, methodName, parameter);
            return any;
        }

        // ---- static finders ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in Engine.Objects) if (!go.destroyed && go.name == name && go.InScene && go.activeInHierarchy) return go;
                return null;
            }
            bool absolute = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (var go in Engine.Objects)
            {
                if (go.destroyed || go.name != parts[0] || !go.InScene || !go.activeInHierarchy) continue;
                if (absolute && go.tr.parent != null) continue;
                if (rest.Length == 0) return go;
                var t = go.tr.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.Objects) if (!go.destroyed && go.tag == tag && go.InScene && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var result = new List<GameObject>();
            foreach (var go in Engine.Objects) if (!go.destroyed && go.tag == tag && go.InScene && go.activeInHierarchy) result.Add(go);
            return result.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            string collider = type switch
            {
                PrimitiveType.Cube => "BoxCollider",
                PrimitiveType.Sphere => "SphereCollider",
                PrimitiveType.Capsule or PrimitiveType.Cylinder => "CapsuleCollider",
                _ => "MeshCollider"
            };
            foreach (var n in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                var t = typeof(GameObject).Assembly.GetType("UnityEngine." + n);
                if (t != null) go.AddComponent(t);
            }
            return go;
        }
    }
}
