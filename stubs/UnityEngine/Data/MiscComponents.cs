// Stand-in for small Unity components that only hold state: TextMesh, WindZone, AudioLowPassFilter, FlareLayer, LightProbeGroup, LightProbeProxyVolume.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class WindZone : Component
    {
        public float windMain { get; set; } = 1f;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float lowpassResonanceQ { get; set; } = 1f;
    }

    public class FlareLayer : Behaviour { }

    public class LightProbeGroup : Behaviour { }

    public class LightProbeProxyVolume : Behaviour { }
}
