// Stand-in for Unity's Instantiate copying: clones a GameObject hierarchy with every component's fields, remapping references inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        enum Kind { Plain, Struct, Array, List, Class, Keep }

        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, Type), FieldInfo[]> fieldCache = new Dictionary<(Type, Type), FieldInfo[]>();
        static readonly Dictionary<Type, Kind> kindCache = new Dictionary<Type, Kind>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var clone = CloneTree(sourceGo, map, pairs);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, BaseOf(from), map);
            foreach (var (_, to) in pairs) { try { to.StandInAwake(); } catch (Exception e) { Debug.LogException(e); } }

            var src = sourceGo.transform;
            var t = clone.transform;
            if (position.HasValue)
            {
                if (parent != null) t.SetParentCore(parent, false, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                if (worldPositionStays) { t.localPosition = src.position; t.localRotation = src.rotation; t.localScale = src.lossyScale; }
                t.SetParentCore(parent, worldPositionStays, false);
            }
            else { t.localPosition = src.position; t.localRotation = src.rotation; }
            Engine.RefreshTree(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = GameObject.CreateBare(src.name, src.transform.GetType());
            go.SetActiveRaw(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocalFrom(src.transform);
            pairs.Add((src.transform, go.transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                copy.hideFlags = c.hideFlags;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children)
            {
                if (child.destroyed) continue;
                var cg = CloneTree(child.gameObject, map, pairs);
                go.transform.AttachChildRaw(cg.transform);
            }
            return go;
        }

        // The engine's own base type where copying stops (its fields are engine state, copied explicitly above).
        static Type BaseOf(Object o) => o switch
        {
            Transform _ => o.GetType(),
            MonoBehaviour _ => typeof(MonoBehaviour),
            Behaviour _ => typeof(Behaviour),
            Component _ => typeof(Component),
            ScriptableObject _ => typeof(ScriptableObject),
            _ => typeof(Object)
        };

        static FieldInfo[] FieldsOf(Type type, Type stop)
        {
            if (fieldCache.TryGetValue((type, stop), out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(Fields)) if (!fi.IsLiteral) list.Add(fi);
            return fieldCache[(type, stop)] = list.ToArray();
        }

        static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
        {
            foreach (var f in FieldsOf(from.GetType(), stop))
            {
                if (f.IsNotSerialized) continue;
                var v = f.GetValue(from);
                var kind = KindOf(f.FieldType);
                if (kind == Kind.Keep)
                {
                    if (v is Object o) f.SetValue(to, Remap(o, map));
                    else if (v == null && typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(to, null);
                    continue;
                }
                f.SetValue(to, Copy(v, kind, map));
            }
        }

        // After a member-wise copy of an asset: give it its own arrays, lists and serialisable objects.
        internal static void DeepenFields(Object copy, Type stop, Dictionary<object, object> map)
        {
            foreach (var f in FieldsOf(copy.GetType(), stop))
            {
                var kind = KindOf(f.FieldType);
                if (kind == Kind.Array || kind == Kind.List || kind == Kind.Class || kind == Kind.Struct) f.SetValue(copy, Copy(f.GetValue(copy), kind, map));
            }
        }

        static object Remap(Object o, Dictionary<object, object> map) => map.TryGetValue(o, out var c) ? c : o;

        static object Copy(object v, Kind kind, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return Remap(o, map);
            var t = v.GetType();
            switch (kind)
            {
                case Kind.Plain: return v;
                case Kind.Struct:
                    foreach (var f in FieldsOf(t, typeof(ValueType)))
                    {
                        var fk = KindOf(f.FieldType);
                        var fv = f.GetValue(v);
                        if (fk == Kind.Keep) { if (fv is Object fo) f.SetValue(v, Remap(fo, map)); }
                        else if (fk != Kind.Plain) f.SetValue(v, Copy(fv, fk, map));
                    }
                    return v;
                case Kind.Array:
                {
                    var a = (Array)v;
                    var et = t.GetElementType();
                    var ek = KindOf(et);
                    var r = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), ek, map), i);
                    return r;
                }
                case Kind.List:
                {
                    var l = (IList)v;
                    var ek = KindOf(t.GetGenericArguments()[0]);
                    var r = (IList)Activator.CreateInstance(t, l.Count);
                    foreach (var e in l) r.Add(Copy(e, ek, map));
                    return r;
                }
                case Kind.Class:
                {
                    if (map.TryGetValue(v, out var done)) return done;
                    var r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                    map[v] = r;
                    CopyFields(v, r, typeof(object), map);
                    return r;
                }
                default: return v;
            }
        }

        // How Unity's serialiser would treat a field of this declared type.
        static Kind KindOf(Type t)
        {
            if (kindCache.TryGetValue(t, out var k)) return k;
            kindCache[t] = Kind.Keep; // guards recursive types
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsPointer) k = Kind.Plain;
            else if (typeof(Object).IsAssignableFrom(t)) k = Kind.Keep;
            else if (t.IsValueType) k = NeedsDeep(t) ? Kind.Struct : Kind.Plain;
            else if (t.IsArray)
            {
                var e = t.GetElementType();
                k = t.GetArrayRank() == 1 && (KindOf(e) != Kind.Keep || typeof(Object).IsAssignableFrom(e)) ? Kind.Array : Kind.Keep;
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var e = t.GetGenericArguments()[0];
                k = KindOf(e) != Kind.Keep || typeof(Object).IsAssignableFrom(e) ? Kind.List : Kind.Keep;
            }
            else if (t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !IsSystemType(t)) k = Kind.Class;
            else k = Kind.Keep;
            return kindCache[t] = k;
        }

        static bool NeedsDeep(Type t)
        {
            foreach (var f in FieldsOf(t, typeof(ValueType)))
            {
                var ft = f.FieldType;
                if (ft == t) continue;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft == typeof(decimal) || ft.IsPointer) continue;
                if (ft.IsValueType && !NeedsDeep(ft)) continue;
                return true;
            }
            return false;
        }

        static bool IsSystemType(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");
    }
}
