// Stand-in for Unity's Physics: gravity, ignore rules and ray/sphere/line queries tested against the colliders' world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly uint[] s_IgnoredLayers = new uint[32];
        static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            long key = PairKey(collider1, collider2);
            if (ignore) s_IgnoredPairs.Add(key); else s_IgnoredPairs.Remove(key);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if ((uint)layer1 >= 32 || (uint)layer2 >= 32) return;
            if (ignore) { s_IgnoredLayers[layer1] |= 1u << layer2; s_IgnoredLayers[layer2] |= 1u << layer1; }
            else { s_IgnoredLayers[layer1] &= ~(1u << layer2); s_IgnoredLayers[layer2] &= ~(1u << layer1); }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            (uint)layer1 < 32 && (uint)layer2 < 32 && (s_IgnoredLayers[layer1] & (1u << layer2)) != 0;

        internal static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) (x, y) = (y, x);
            return ((long)x << 32) | (uint)y;
        }

        internal static bool IsPairIgnored(Collider a, Collider b) => s_IgnoredPairs.Contains(PairKey(a, b));

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var d = end - start;
            return Cast(start, d, 0f, d.magnitude, layerMask, queryTriggerInteraction, null, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var all = new List<RaycastHit>();
            Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, all, out _);
            return all.ToArray();
        }

        // Sweeps a sphere (radius 0: a ray) along direction against each query collider's bounds grown by the radius;
        // colliders the sweep starts inside are not hit. Fills `all` (sorted by distance) when given; returns the nearest.
        static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q,
            List<RaycastHit> all, out RaycastHit nearest)
        {
            nearest = default;
            float length = direction.magnitude;
            if (length < 1e-12f || maxDistance < 0f) return false;
            var dir = direction / length;
            bool hitTriggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            bool found = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || c is WheelCollider || (c.isTrigger && !hitTriggers)) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!SweepBounds(c, origin, dir, radius, maxDistance, out var hit)) continue;
                all?.Add(hit);
                if (!found || hit.distance < nearest.distance) { nearest = hit; found = true; }
            }
            all?.Sort((a, b) => a.distance.CompareTo(b.distance));
            return found;
        }

        internal static bool SweepBounds(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var b = c.bounds;
            Vector3 lo = b.min - new Vector3(radius, radius, radius), hi = b.max + new Vector3(radius, radius, radius);
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tNear) { tNear = t1; axis = i; }
                tFar = Math.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0f || tNear > maxDistance) return false;
            var normal = Vector3.zero;
            normal[axis] = dir[axis] > 0f ? -1f : 1f;
            var point = origin + dir * tNear - normal * radius;
            int u = axis == 0 ? 2 : 0, v = axis == 1 ? 2 : 1;
            Vector3 bmin = b.min, bsize = b.size;
            hit.point = point;
            hit.normal = normal;
            hit.distance = tNear;
            hit.collider = c;
            hit.textureCoord = new Vector2(bsize[u] > 0f ? Mathf.Clamp01((point[u] - bmin[u]) / bsize[u]) : 0f,
                bsize[v] > 0f ? Mathf.Clamp01((point[v] - bmin[v]) / bsize[v]) : 0f);
            return true;
        }
    }
}
