// Stand-in for Unity's Animator: parameters by name or hash, the current state per layer with a clock, layer weights and IK targets; no pose is computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum AvatarIKHint { LeftKnee = 0, RightKnee = 1, LeftElbow = 2, RightElbow = 3 }
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal, UpperChest, LastBone
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;
        public int fullPathHash => m_FullPath;
        public int shortNameHash => m_ShortName;
        public int nameHash => m_FullPath;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_ShortName; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
    }

    public class Animator : Behaviour
    {
        enum Kind { Float, Int, Bool, Trigger }
        struct Param { public Kind kind; public float f; public int i; public bool b; }
        struct Layer { public int shortHash, fullHash; public float time, weight; }

        // All mutable state sits in one block tagged with its owner, so a copied Animator gets its own copy on first use.
        sealed class State
        {
            public Animator owner;
            public Dictionary<int, Param> parameters = new Dictionary<int, Param>();
            public List<Layer> layers = new List<Layer> { new Layer { weight = 1f } };
            public Vector3[] ikPos = new Vector3[4];
            public Quaternion[] ikRot = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
            public float[] ikPosWeight = new float[4], ikRotWeight = new float[4];
            public Vector3 lookAtPos;
            public float lookAtWeight;
            public State Copy(Animator o) => new State
            {
                owner = o, parameters = new Dictionary<int, Param>(parameters), layers = new List<Layer>(layers),
                ikPos = (Vector3[])ikPos.Clone(), ikRot = (Quaternion[])ikRot.Clone(), ikPosWeight = (float[])ikPosWeight.Clone(),
                ikRotWeight = (float[])ikRotWeight.Clone(), lookAtPos = lookAtPos, lookAtWeight = lookAtWeight
            };
        }

        [System.NonSerialized] State m_State;
        State S
        {
            get
            {
                if (m_State == null) m_State = new State { owner = this };
                else if (!ReferenceEquals(m_State.owner, this)) m_State = m_State.Copy(this);
                return m_State;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;
        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
        public bool isInitialized => runtimeAnimatorController != null && gameObject.activeInHierarchy;
        public int layerCount => S.layers.Count;

        // CRC-32 of the UTF-8 string: stable across runs, so names and hashes address the same parameter or state.
        static uint[] s_Crc;
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        void SetParam(int id, Param p) => S.parameters[id] = p;
        bool TryParam(int id, out Param p) => S.parameters.TryGetValue(id, out p);

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => SetParam(id, new Param { kind = Kind.Float, f = value });
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            SetFloat(id, dampTime <= 0f ? value : current + (value - current) * (1f - Mathf.Exp(-deltaTime / dampTime)));
        }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => TryParam(id, out var p) && p.kind == Kind.Float ? p.f : 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => SetParam(id, new Param { kind = Kind.Int, i = value });
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => TryParam(id, out var p) && p.kind == Kind.Int ? p.i : 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => SetParam(id, new Param { kind = Kind.Bool, b = value });
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => TryParam(id, out var p) && (p.kind == Kind.Bool || p.kind == Kind.Trigger) && p.b;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => SetParam(id, new Param { kind = Kind.Trigger, b = true });
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => SetParam(id, new Param { kind = Kind.Trigger, b = false });

        Layer GetLayer(int layer)
        {
            var s = S;
            while (s.layers.Count <= layer) s.layers.Add(new Layer());
            return s.layers[layer];
        }

        public void SetLayerWeight(int layerIndex, float weight) { var l = GetLayer(layerIndex); l.weight = weight; S.layers[layerIndex] = l; }
        public float GetLayerWeight(int layerIndex) => layerIndex < S.layers.Count ? S.layers[layerIndex].weight : 0f;

        AnimationClip ClipFor(int stateHash)
        {
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            if (clips != null) foreach (var c in clips) if (c != null && StringToHash(c.name) == stateHash) return c;
            return null;
        }
        float LengthOf(int stateHash) { var c = ClipFor(stateHash); return c != null && c.length > 0f ? c.length : 1f; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Enter(StringToHash(stateName), layer, normalizedTime, stateName);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Enter(stateNameHash, layer, normalizedTime, null);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
            => Enter(StringToHash(stateName), layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / LengthOf(StringToHash(stateName)), stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Enter(StringToHash(stateName), layer, normalizedTimeOffset, stateName);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Enter(stateHashName, layer, normalizedTimeOffset, null);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(StringToHash(stateName), layer, fixedTimeOffset / LengthOf(StringToHash(stateName)), stateName);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(stateHashName, layer, fixedTimeOffset / LengthOf(stateHashName), null);

        void Enter(int hash, int layer, float normalizedTime, string name)
        {
            if (layer < 0) layer = 0;
            var l = GetLayer(layer);
            bool same = l.shortHash == hash && hash != 0;
            l.shortHash = hash;
            if (name != null || !same) l.fullHash = name != null ? StringToHash((layer == 0 ? "Base Layer" : "Layer " + layer) + "." + name) : hash;
            if (!float.IsNegativeInfinity(normalizedTime)) l.time = normalizedTime * LengthOf(hash);
            else if (!same) l.time = 0f;
            S.layers[layer] = l;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (layerIndex < 0 || layerIndex >= S.layers.Count) return default;
            var l = S.layers[layerIndex];
            if (l.shortHash == 0) return default;
            var clip = ClipFor(l.shortHash);
            float len = LengthOf(l.shortHash);
            return new AnimatorStateInfo
            {
                m_FullPath = l.fullHash, m_ShortName = l.shortHash, m_Tag = StringToHash(""), m_Length = len,
                m_NormalizedTime = l.time / len, m_Speed = 1f, m_Loop = clip != null && clip.isLooping
            };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;

        public void Update(float deltaTime)
        {
            var s = S;
            for (int i = 0; i < s.layers.Count; i++)
            {
                var l = s.layers[i];
                if (l.shortHash == 0) continue;
                l.time += deltaTime * speed;
                s.layers[i] = l;
            }
        }

        internal override void StandInUpdate()
        {
            if (runtimeAnimatorController == null) return;
            Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public void Rebind()
        {
            var s = S;
            s.parameters = new Dictionary<int, Param>();
            s.layers = new List<Layer> { new Layer { weight = 1f } };
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => S.ikPos[(int)goal] = goalPosition;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => S.ikPos[(int)goal];
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => S.ikRot[(int)goal] = goalRotation;
        public Quaternion GetIKRotation(AvatarIKGoal goal) => S.ikRot[(int)goal];
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => S.ikPosWeight[(int)goal] = Mathf.Clamp01(value);
        public float GetIKPositionWeight(AvatarIKGoal goal) => S.ikPosWeight[(int)goal];
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => S.ikRotWeight[(int)goal] = Mathf.Clamp01(value);
        public float GetIKRotationWeight(AvatarIKGoal goal) => S.ikRotWeight[(int)goal];
        public void SetLookAtPosition(Vector3 lookAtPosition) => S.lookAtPos = lookAtPosition;
        public void SetLookAtWeight(float weight) => S.lookAtWeight = Mathf.Clamp01(weight);

        // The bone is looked up by name below the animator: the shallowest transform whose name contains the bone's name.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) return null;
            string want = humanBoneId.ToString().ToLowerInvariant();
            var queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                var sb = new System.Text.StringBuilder();
                foreach (char ch in t.name) if (char.IsLetter(ch)) sb.Append(char.ToLowerInvariant(ch));
                if (t != transform && sb.ToString().Contains(want)) return t;
                for (int i = 0; i < t.childCount; i++) queue.Enqueue(t.GetChild(i));
            }
            return null;
        }
    }
}
