// Stand-in for iRDS's IRDSSkidmarks: the scene's skid marks (a ring of mark sections joined into strips) and the surfaces with their particle emitters that wheels on them emit from.
using System.Collections.Generic;
using UnityEngine;

public class IRDSSkidmarks : MonoBehaviour
{
    [System.Serializable]
    public class SurfaceEmitter
    {
        public bool useLegacy;
        public ParticleSystem shuriken, shurikenTire;
        public float emission = 20f;
    }

    [System.Serializable]
    public class SurfaceMaterial
    {
        public PhysicMaterial physicsMaterials;
        public List<SurfaceEmitter> newParticlesEmitters = new List<SurfaceEmitter>();
        public bool useTrackParticles, useGrassParticles, useSandParticles;
    }

    class MarkSection
    {
        public Vector3 pos, normal, posl, posr;
        public float intensity;
        public int lastIndex = -1;
    }

    public int maxMarks = 1024;
    public float groundOffset = 0.02f, minDistance = 0.1f;
    public SurfaceMaterial trackPhysicMaterial = new SurfaceMaterial();
    public SurfaceMaterial grassPhysicMaterial = new SurfaceMaterial();
    public SurfaceMaterial sandPhysicMaterial = new SurfaceMaterial();
    public SurfaceMaterial grassSandPhysicMaterial = new SurfaceMaterial();
    public SurfaceMaterial defaulNoPhysicMaterial = new SurfaceMaterial { useTrackParticles = true };
    public List<SurfaceMaterial> physicsMaterials = new List<SurfaceMaterial>();

    internal static IRDSSkidmarks current;
    MarkSection[] marks;
    int numMarks;

    void Awake()
    {
        current = this;
        if (marks == null) CreateMarks();
    }

    void CreateMarks()
    {
        marks = new MarkSection[Mathf.Max(maxMarks, 1)];
        for (int i = 0; i < marks.Length; i++) marks[i] = new MarkSection();
    }

    // Adds a mark at pos continuing the strip that ended at lastIndex (-1 starts a new strip); returns the new mark's index, or lastIndex when too close to it.
    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float width)
    {
        if (marks == null) CreateMarks();
        if (intensity > 1f) intensity = 1f;
        if (intensity < 0f) return -1;
        if (lastIndex >= 0 && lastIndex < numMarks && numMarks - lastIndex <= marks.Length &&
            (pos - marks[lastIndex % marks.Length].pos).sqrMagnitude < minDistance * minDistance) return lastIndex;
        var mark = marks[numMarks % marks.Length];
        mark.pos = pos + normal * groundOffset;
        mark.normal = normal;
        mark.intensity = intensity;
        mark.lastIndex = lastIndex;
        if (lastIndex >= 0 && numMarks - lastIndex <= marks.Length)
        {
            var last = marks[lastIndex % marks.Length];
            Vector3 side = Vector3.Cross(mark.pos - last.pos, normal).normalized * width * 0.5f;
            mark.posl = mark.pos + side;
            mark.posr = mark.pos - side;
            if (last.lastIndex == -1) { last.posl = last.pos + side; last.posr = last.pos - side; }
        }
        else
        {
            mark.posl = mark.posr = mark.pos;
        }
        numMarks++;
        return numMarks - 1;
    }

    public Vector3 addParticle(Vector3 pos, Vector3 normal, float slip, Vector3 velocity, IRDSWheel wheel, Vector3 lastPosition, float lastEmitTime, int materialIndex, int emitterIndex, bool shuriken)
    {
        if (materialIndex < 0 || materialIndex >= physicsMaterials.Count) return lastPosition;
        var emitters = physicsMaterials[materialIndex].newParticlesEmitters;
        if (emitterIndex < 0 || emitterIndex >= emitters.Count) return lastPosition;
        var emitter = emitters[emitterIndex];
        ParticleSystem ps = emitter.shuriken;
        if (ps == null) return lastPosition;
        float time = lastEmitTime > 0f ? Time.time - lastEmitTime : Time.deltaTime;
        int count = Mathf.RoundToInt(Mathf.Clamp01(slip) * emitter.emission * Mathf.Max(time, Time.deltaTime));
        ps.transform.position = pos + normal * groundOffset;
        if (count > 0) ps.Emit(count);
        return pos;
    }
}
