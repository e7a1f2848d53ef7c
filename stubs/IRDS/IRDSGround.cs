// Stand-in helper for the iRDS stand-ins: casts a ray to the ground, skipping the car's own colliders and triggers.
using UnityEngine;

internal static class IRDSGround
{
    public static bool Cast(Transform self, Vector3 origin, Vector3 direction, float distance, out RaycastHit hit)
    {
        Transform root = self.root;
        foreach (var h in Physics.SphereCastAll(origin, 0f, direction, distance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
        {
            if (h.collider == null || h.collider.transform.root == root) continue;
            hit = h;
            return true;
        }
        hit = default;
        return false;
    }

    // The car's shape in its own axes (world units, from its position), from its colliders, else its renderers (a unit box when it has neither).
    public static Bounds LocalBounds(Transform car)
    {
        bool any = false;
        var b = new Bounds();
        foreach (var c in car.GetComponentsInChildren<Collider>())
            if (!c.isTrigger && !(c is WheelCollider)) Add(car, c.bounds, ref b, ref any);
        if (!any)
            foreach (var r in car.GetComponentsInChildren<Renderer>()) Add(car, r.bounds, ref b, ref any);
        return any ? b : new Bounds(Vector3.zero, Vector3.one);
    }

    static void Add(Transform car, Bounds world, ref Bounds b, ref bool any)
    {
        Vector3 min = world.min, max = world.max;
        for (int i = 0; i < 8; i++)
        {
            var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
            Vector3 local = Quaternion.Inverse(car.rotation) * (corner - car.position);
            if (!any) { b = new Bounds(local, Vector3.zero); any = true; }
            else b.Encapsulate(local);
        }
    }
}
