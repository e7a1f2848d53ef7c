/*
 * Shows fusion progress through particles. Update starts particulasMientrasFusiona while progreso
 * is above 0; at 1 or more it stops it and plays particulasAlFusionar once, guarded by fusionado.
 * Restablecer returns the effect to its start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EfectoFusion : MonoBehaviour
{
    public float progreso;

    public ParticleSystem particulasMientrasFusiona;
    public ParticleSystem particulasAlFusionar;
    public bool fusionado;

    // Use this for initialization
    void Start()
    {
    }

    private IEnumerator Fusion()
    {
        float tiempo = 0;
        while (tiempo < 1)
        {
            // Rises by 0.5 per second, so progreso reaches 1 after about 2 s.
            tiempo += Time.deltaTime * 0.5f;
            progreso = tiempo;
            yield return null;
        }
    }

    public void Restablecer()
    {
        if (particulasMientrasFusiona.isEmitting == true)
        {
            particulasMientrasFusiona.Stop();
        }
        fusionado = false;
        progreso = 0;
    }

    private void Update()
    {
        if (progreso >= 1)
        {
            if (!fusionado)
            {
                fusionado = true;
                particulasAlFusionar.Play();
                particulasMientrasFusiona.Stop();
            }
            return;
        }

        if (progreso > 0)
        {
            if (!particulasMientrasFusiona.isEmitting)
            {
                particulasMientrasFusiona.Play();
            }

            var main = particulasMientrasFusiona.emission;
            // The emission rate scales from 8 to 30 with progreso, e.g. a progreso of 0.5 gives
            // 19.
            main.rateOverTimeMultiplier = Mathf.Lerp(8, 30, progreso);
        }
    }
}
