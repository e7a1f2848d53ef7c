// Stand-in for Unity's LODGroup and LOD: the levels of detail with their renderers, and the group's size from their bounds.
using System;

namespace UnityEngine
{
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        LOD[] lods = new LOD[0];

        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1f;

        public LOD[] GetLODs()
        {
            var copy = (LOD[])lods.Clone();
            for (int i = 0; i < copy.Length; i++) copy[i].renderers = (Renderer[])copy[i].renderers?.Clone();
            return copy;
        }

        public void SetLODs(LOD[] scripts)
        {
            if (scripts == null) throw new ArgumentNullException(nameof(scripts));
            lods = new LOD[scripts.Length];
            for (int i = 0; i < scripts.Length; i++) { lods[i] = scripts[i]; lods[i].renderers = (Renderer[])scripts[i].renderers?.Clone() ?? new Renderer[0]; }
        }

        public void RecalculateBounds()
        {
            bool any = false;
            var b = new Bounds();
            foreach (LOD lod in lods)
                foreach (Renderer r in lod.renderers)
                {
                    if (r == null) continue;
                    if (any) b.Encapsulate(r.bounds); else { b = r.bounds; any = true; }
                }
            if (!any) return;
            localReferencePoint = transform.InverseTransformPoint(b.center);
            size = Mathf.Max(b.size.x, Mathf.Max(b.size.y, b.size.z));
        }
    }
}
