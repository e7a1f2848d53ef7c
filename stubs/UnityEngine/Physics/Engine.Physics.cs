// Stand-in engine control, physics part: each fixed step runs the wheels, integrates rigidbodies and sends trigger/collision messages.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        static partial void OnFixedStep(float dt) => PhysicsWorld.Step(dt);
    }

    internal static class PhysicsWorld
    {
        sealed class Contact { public Collider a, b; public bool trigger; }

        struct Entry { public Collider c; public Bounds b; public Rigidbody rb; public int layer; }

        static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

        internal static void Step(float dt)
        {
            var colliders = UnityEngine.Object.FindObjectsOfType<Collider>();
            var bodies = UnityEngine.Object.FindObjectsOfType<Rigidbody>();
            foreach (var c in colliders)
                if (c is WheelCollider w && w.enabled) w.Simulate(dt, colliders);
            var g = Physics.gravity;
            foreach (var rb in bodies) rb.IntegrateVelocity(dt, g);
            StopAgainstStatic();
            foreach (var rb in bodies) if (rb != null) rb.IntegratePosition(dt);
            DetectAndNotify(colliders);
        }

        static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        // Overlap of two boxes: the axis of least penetration gives the normal (pointing from b to a) and the depth.
        static bool Overlap(Bounds a, Bounds b, out Vector3 normal, out float depth, out Vector3 point)
        {
            normal = Vector3.zero; depth = float.PositiveInfinity; point = Vector3.zero;
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max, ac = a.center, bc = b.center;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float lo = System.Math.Max(amin[i], bmin[i]), hi = System.Math.Min(amax[i], bmax[i]);
                if (hi < lo) return false;
                point[i] = (lo + hi) * 0.5f;
                if (hi - lo < depth) { depth = hi - lo; axis = i; }
            }
            normal[axis] = ac[axis] >= bc[axis] ? 1f : -1f;
            return true;
        }

        // A moving body touching a static (or kinematic) solid collider loses its velocity component into it.
        static void StopAgainstStatic()
        {
            foreach (var ct in s_Contacts.Values)
            {
                if (ct.trigger || ct.a == null || ct.b == null || !ct.a.enabled || !ct.b.enabled) continue;
                Rigidbody ra = ct.a.attachedRigidbody, rbb = ct.b.attachedRigidbody;
                if (Dynamic(ra) == Dynamic(rbb)) continue;
                var body = Dynamic(ra) ? ra : rbb;
                if (!Overlap(ct.a.bounds, ct.b.bounds, out var n, out _, out _)) continue;
                if (body == rbb) n = -n;
                var v = body.velocity;
                float vn = Vector3.Dot(v, n);
                if (vn < 0f) body.velocity = v - n * vn;
            }
        }

        static void DetectAndNotify(Collider[] colliders)
        {
            var list = new List<Entry>();
            foreach (var c in colliders)
                if (c != null && c.enabled && !(c is WheelCollider) && c.gameObject.activeInHierarchy)
                    list.Add(new Entry { c = c, b = c.bounds, rb = c.attachedRigidbody, layer = c.gameObject.layer });
            var current = new Dictionary<long, Contact>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    Entry A = list[i], B = list[j];
                    if (A.rb == null && B.rb == null) continue;
                    if (A.rb != null && (object)A.rb == B.rb) continue;
                    if (A.c.gameObject == B.c.gameObject) continue;
                    bool trigger = A.c.isTrigger || B.c.isTrigger;
                    if (!trigger && !Dynamic(A.rb) && !Dynamic(B.rb)) continue;
                    if (Physics.GetIgnoreLayerCollision(A.layer, B.layer) || Physics.IsPairIgnored(A.c, B.c)) continue;
                    if (!A.b.Intersects(B.b)) continue;
                    long key = Physics.PairKey(A.c, B.c);
                    current[key] = s_Contacts.TryGetValue(key, out var old) && old.trigger == trigger ? old : new Contact { a = A.c, b = B.c, trigger = trigger };
                }
            var previous = s_Contacts;
            s_Contacts = current;
            foreach (var kv in previous)
                if (!current.TryGetValue(kv.Key, out var now) || now != kv.Value) Notify(kv.Value, "Exit");
            foreach (var kv in current)
                Notify(kv.Value, previous.TryGetValue(kv.Key, out var was) && was == kv.Value ? "Stay" : "Enter");
        }

        static void Notify(Contact ct, string phase)
        {
            if (ct.trigger)
            {
                Send(ct.a, "OnTrigger" + phase, ct.b);
                Send(ct.b, "OnTrigger" + phase, ct.a);
            }
            else
            {
                bool live = phase != "Exit";
                if (ct.a != null) Send(ct.a, "OnCollision" + phase, MakeCollision(ct.a, ct.b, live));
                if (ct.b != null) Send(ct.b, "OnCollision" + phase, MakeCollision(ct.b, ct.a, live));
            }
        }

        // Messages go to the collider's object and to its rigidbody's object when that is another one.
        static void Send(Collider self, string message, object arg)
        {
            if (self == null) return;
            var go = self.gameObject;
            var rb = self.attachedRigidbody;
            if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Collision MakeCollision(Collider self, Collider other, bool withContacts)
        {
            var col = new Collision { collider = other };
            Rigidbody rs = self.attachedRigidbody, ro = other != null ? other.attachedRigidbody : null;
            Vector3 point = self.bounds.center, n = Vector3.zero;
            float depth = 0f;
            bool touching = false;
            if (other != null && Overlap(self.bounds, other.bounds, out var on, out var od, out var op)) { touching = true; n = on; depth = od; point = op; }
            var vs = rs != null ? rs.GetPointVelocity(point) : Vector3.zero;
            var vo = ro != null ? ro.GetPointVelocity(point) : Vector3.zero;
            col.relativeVelocity = vo - vs;
            if (withContacts && touching)
            {
                col.contacts = new[] { new ContactPoint { point = point, normal = n, thisCollider = self, otherCollider = other, separation = -depth } };
                float closing = -Vector3.Dot(vs - vo, n);
                float ms = Dynamic(rs) ? rs.mass : 0f, mo = Dynamic(ro) ? ro.mass : 0f;
                float reduced = ms > 0f && mo > 0f ? ms * mo / (ms + mo) : ms + mo;
                col.impulse = n * (reduced * System.Math.Max(0f, closing));
            }
            return col;
        }

        // The wheel's suspension ray: nearest solid collider below that is not part of the wheel's own body.
        internal static bool WheelCast(WheelCollider wheel, Rigidbody body, Vector3 origin, Vector3 dir, float reach, Collider[] colliders, out RaycastHit nearest)
        {
            nearest = default;
            bool found = false;
            int layer = wheel.gameObject.layer;
            foreach (var c in colliders)
            {
                if (c == null || !c.enabled || c.isTrigger || c is WheelCollider || !c.gameObject.activeInHierarchy) continue;
                if (body != null ? c.attachedRigidbody == body : c.gameObject == wheel.gameObject) continue;
                if (Physics.GetIgnoreLayerCollision(layer, c.gameObject.layer) || Physics.IsPairIgnored(wheel, c)) continue;
                if (!Physics.SweepBounds(c, origin, dir, 0f, reach, out var hit)) continue;
                if (!found || hit.distance < nearest.distance) { nearest = hit; found = true; }
            }
            return found;
        }
    }
}
