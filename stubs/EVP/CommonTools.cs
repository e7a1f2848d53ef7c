// Stand-in for EVP's CommonTools: the constant tau and the biased lerp (Perlin's bias curve x^(ln b / ln 0.5)) with its cached exponent.
using UnityEngine;

namespace EVP
{
    public static class CommonTools
    {
        public const float tau = 2.0f * Mathf.PI;

        // Caches the exponent of the bias curve for the last bias asked.
        public class BiasLerpContext
        {
            public float lastBias = -1.0f;
            public float lastExponent = 1.0f;
        }

        // Bias curve through (0,0), (0.5,bias), (1,1): bias 0.5 is linear, lower bends it down, higher bends it up.
        public static float BiasedLerp(float x, float bias, BiasLerpContext context)
        {
            if (x <= 0.0f) return 0.0f;
            if (x >= 1.0f) return 1.0f;
            if (bias <= 0.0f) return 0.0f;
            if (bias >= 1.0f) return 1.0f;
            if (context == null) return Mathf.Pow(x, Mathf.Log(bias) / Mathf.Log(0.5f));
            if (bias != context.lastBias)
            {
                context.lastExponent = Mathf.Log(bias) / Mathf.Log(0.5f);
                context.lastBias = bias;
            }
            return Mathf.Pow(x, context.lastExponent);
        }
    }
}
