// Stand-in for Unity's ParticleSystem: play/stop/pause state, a particle count that really emits and ages, and modules that write through to their system; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { mode = ParticleSystemCurveMode.TwoCurves; curveMultiplier = multiplier; curveMin = min; curveMax = max; }

            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.Constant: return constantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : 0f;
                    default:
                        float a = curveMin != null ? curveMin.Evaluate(time) : 0f, b = curveMax != null ? curveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(a, b, lerpFactor) * curveMultiplier;
                }
            }

            // The multiplier is the constant in constant modes and the curve multiplier in curve modes, as in Unity.
            internal float Multiplier
            {
                get => mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants ? constantMax : curveMultiplier;
                set
                {
                    if (mode == ParticleSystemCurveMode.Constant) constantMax = value;
                    else if (mode == ParticleSystemCurveMode.TwoConstants) { constantMin = constantMax != 0f ? constantMin * value / constantMax : 0f; constantMax = value; }
                    else curveMultiplier = value;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }

            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.Color: return colorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.TwoGradients:
                        return Color.Lerp(gradientMin != null ? gradientMin.Evaluate(time) : Color.white, gradientMax != null ? gradientMax.Evaluate(time) : Color.white, lerpFactor);
                    default: return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            Settings D => m_PS.D;
            public float duration { get => D.duration; set => D.duration = Mathf.Max(0.05f, value); }
            public bool loop { get => D.loop; set => D.loop = value; }
            public bool playOnAwake { get => D.playOnAwake; set => D.playOnAwake = value; }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = Mathf.Max(0, value); }
            public float simulationSpeed { get => D.simulationSpeed; set => D.simulationSpeed = value; }
            public bool useUnscaledTime { get => D.useUnscaledTime; set => D.useUnscaledTime = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public float startLifetimeMultiplier { get => D.startLifetime.Multiplier; set { var c = D.startLifetime; c.Multiplier = value; D.startLifetime = c; } }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public float startSpeedMultiplier { get => D.startSpeed.Multiplier; set { var c = D.startSpeed; c.Multiplier = value; D.startSpeed = c; } }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public float startSizeMultiplier { get => D.startSize.Multiplier; set { var c = D.startSize; c.Multiplier = value; D.startSize = c; } }
            public MinMaxCurve startDelay { get => D.startDelay; set => D.startDelay = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public MinMaxCurve gravityModifier { get => D.gravityModifier; set => D.gravityModifier = value; }
            public float gravityModifierMultiplier { get => D.gravityModifier.Multiplier; set { var c = D.gravityModifier; c.Multiplier = value; D.gravityModifier = c; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.D.emissionEnabled; set => m_PS.D.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => m_PS.D.rateOverTime; set => m_PS.D.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => m_PS.D.rateOverTime.Multiplier; set { var c = m_PS.D.rateOverTime; c.Multiplier = value; m_PS.D.rateOverTime = c; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_PS;
            internal ShapeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.D.shapeEnabled; set => m_PS.D.shapeEnabled = value; }
            public float radius { get => m_PS.D.shapeRadius; set => m_PS.D.shapeRadius = value; }
            public float angle { get => m_PS.D.shapeAngle; set => m_PS.D.shapeAngle = value; }
        }

        public struct TrailModule
        {
            readonly ParticleSystem m_PS;
            internal TrailModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.D.trailsEnabled; set => m_PS.D.trailsEnabled = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.D.colorEnabled; set => m_PS.D.colorEnabled = value; }
            public MinMaxGradient color { get => m_PS.D.colorOverLifetime; set => m_PS.D.colorOverLifetime = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.D.velocityEnabled; set => m_PS.D.velocityEnabled = value; }
            public MinMaxCurve x { get => m_PS.D.velX; set => m_PS.D.velX = value; }
            public MinMaxCurve y { get => m_PS.D.velY; set => m_PS.D.velY = value; }
            public MinMaxCurve z { get => m_PS.D.velZ; set => m_PS.D.velZ = value; }
        }

        // Settings and live state in one block tagged with its owner, so a copied system gets its own block on first use; Instantiate copies it with the system.
        [System.Serializable]
        sealed class Settings
        {
            public ParticleSystem owner;
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true, useUnscaledTime;
            public int maxParticles = 1000;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startDelay = 0f, gravityModifier = 0f;
            public MinMaxGradient startColor = Color.white;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public bool shapeEnabled = true;
            public float shapeRadius = 1f, shapeAngle = 25f;
            public bool trailsEnabled, colorEnabled, velocityEnabled;
            public MinMaxGradient colorOverLifetime = Color.white;
            public MinMaxCurve velX = 0f, velY = 0f, velZ = 0f;
            public bool playing, emitting, paused;
            public float time, emitDebt;
            public List<Vector2> particles = new List<Vector2>(); // x = age, y = lifetime
            public Settings CopyFor(ParticleSystem o)
            {
                var c = (Settings)MemberwiseClone();
                c.owner = o; c.particles = new List<Vector2>();
                c.playing = c.emitting = c.paused = false; c.time = c.emitDebt = 0f;
                return c;
            }
        }

        Settings m_D;
        Settings D
        {
            get
            {
                if (m_D == null) m_D = new Settings { owner = this };
                else if (!ReferenceEquals(m_D.owner, this)) m_D = m_D.CopyFor(this);
                return m_D;
            }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public TrailModule trails => new TrailModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        public bool enableEmission { get => D.emissionEnabled; set => D.emissionEnabled = value; }
        public float startSize { get => D.startSize.constant; set => D.startSize = value; }
        public float startLifetime { get => D.startLifetime.constant; set => D.startLifetime = value; }
        public float startSpeed { get => D.startSpeed.constant; set => D.startSpeed = value; }
        public Color startColor { get => D.startColor.color; set => D.startColor = value; }
        public int maxParticles { get => D.maxParticles; set => D.maxParticles = Mathf.Max(0, value); }
        public bool loop { get => D.loop; set => D.loop = value; }

        public bool isPlaying => D.playing && !D.paused;
        public bool isEmitting => D.playing && D.emitting && !D.paused;
        public bool isStopped => !D.playing && !D.paused;
        public bool isPaused => D.paused;
        public int particleCount => D.particles.Count;
        public float time { get => D.time; set => D.time = Mathf.Max(0f, value); }

        IEnumerable<ParticleSystem> Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Targets(withChildren))
            {
                var d = ps.D;
                if (!d.playing) { d.time = 0f; d.emitDebt = 0f; }
                d.playing = d.emitting = true; d.paused = false;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Targets(withChildren))
            {
                var d = ps.D;
                d.emitting = false; d.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) d.particles.Clear();
                if (d.particles.Count == 0) { d.playing = false; d.time = 0f; }
            }
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var ps in Targets(withChildren)) if (ps.D.playing || ps.D.particles.Count > 0) ps.D.paused = true; }

        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var ps in Targets(withChildren)) ps.D.particles.Clear(); }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Targets(withChildren)) if (ps.D.playing || ps.D.particles.Count > 0) return true;
            return false;
        }

        public void Emit(int count)
        {
            var d = D;
            float life = d.startLifetime.Evaluate(d.duration > 0f ? d.time / d.duration : 0f, 0.5f);
            for (int i = 0; i < count && d.particles.Count < d.maxParticles; i++) d.particles.Add(new Vector2(0f, life));
        }

        public void Simulate(float t) => Simulate(t, true, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var ps in Targets(withChildren))
            {
                var d = ps.D;
                if (restart) { d.particles.Clear(); d.time = 0f; d.emitDebt = 0f; d.playing = d.emitting = true; }
                d.paused = false;
                ps.Advance(t);
                d.paused = true;
            }
        }

        internal override void StandInAwake() { if (D.playOnAwake) Play(false); }

        internal override void StandInUpdate()
        {
            var d = D;
            if (d.paused) return;
            Advance((d.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * d.simulationSpeed);
        }

        // Ages and retires particles, emits at rateOverTime while emitting, and ends a non-looping system after its duration.
        void Advance(float dt)
        {
            var d = D;
            if (dt <= 0f) return;
            var alive = new List<Vector2>(d.particles.Count);
            foreach (var p in d.particles) if (p.x + dt < p.y) alive.Add(new Vector2(p.x + dt, p.y));
            d.particles = alive;
            if (!d.playing) return;
            if (d.emitting)
            {
                float t0 = d.time;
                d.time += dt;
                float emitTime = dt;
                if (d.time >= d.duration)
                {
                    if (d.loop) d.time %= d.duration;
                    else { emitTime = Mathf.Max(0f, d.duration - t0); d.time = d.duration; d.emitting = false; }
                }
                if (d.emissionEnabled)
                {
                    d.emitDebt += d.rateOverTime.Evaluate(t0 / d.duration, 0.5f) * emitTime;
                    int n = Mathf.FloorToInt(d.emitDebt);
                    d.emitDebt -= n;
                    Emit(n);
                }
            }
            if (!d.emitting && d.particles.Count == 0) { d.playing = false; d.time = 0f; }
        }
    }
}
