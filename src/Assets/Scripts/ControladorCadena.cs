/*
 * Draws an animated rope between this transform and puntoFinal with the attached LineRenderer,
 * rebuilding every point in LateUpdate. Each point is a straight interpolation along the two ends
 * plus a sine wave pointing down, an optional second wave along puntoFinal.forward, and a
 * distance-dependent sag.
 */
using UnityEngine;

public class ControladorCadena : MonoBehaviour
{
    [SerializeField]
    LineRenderer m_line;
    public Transform puntoFinal;
    /// <summary>
    /// Number of segments: the loop writes CantPuntos + 1 = 102 points with loc running from 0 to 1
    /// inclusive, which is why Start sizes posicionesPuntos to CantPuntos + 1.
    /// </summary>
    public const int CantPuntos = 101;
    [SerializeField]
    public  Vector3[] posicionesPuntos;

    [SerializeField]
    float frecuencia = 1;
    [SerializeField]
    public float amplitud = 1f;
    [SerializeField]
    float velocidad = 1;
    float amplitudGravedad = 0.13f;
    const float frecuenciaGravedad = 3.2f;

   
    [SerializeField]
    bool deformacionExtra = false;
    [SerializeField]
    float frecuencia2 = 1;
    [SerializeField]
    float amplitud2 = 0.13f;

    public Vector3 vectorAlDestino;

    const float pi = Mathf.PI;

    void Start()
    {
        m_line = GetComponent<LineRenderer>();
        posicionesPuntos = new Vector3[CantPuntos + 1];
    }

    void LateUpdate()
    {
        UpdateLinea();
    }

    void UpdateLinea()
    {
        vectorAlDestino = puntoFinal.position - transform.position;
        Debug.DrawRay(transform.position, vectorAlDestino);

        for (int i = 0; i <= CantPuntos; i++)
        {
            float loc = (float)i / CantPuntos;

            Vector3 pointPosition = transform.position + vectorAlDestino * loc;

            // Unscaled time keeps the wave moving while Time.timeScale is zero.
            Vector3 deformacionBase = Vector3.down * (Mathf.Sin(loc * frecuencia + Time.unscaledTime * velocidad) * amplitud);
            Vector3 deformacionExtraOutput = Vector3.zero;
            if (deformacionExtra)
            {
                deformacionExtraOutput = puntoFinal.forward * Mathf.Sin(loc * frecuencia2 + Time.unscaledTime * velocidad) * amplitud2;
            }

            float distancia = Vector3.Distance(transform.position, puntoFinal.position);

            // The sag fades with distance: 0.13 below 0.1, zero above 1.1, and a linear ramp that
            // meets both ends in between, e.g. distance 0.6 gives 0.6 * -0.13 + 0.143 = 0.065.
            if (distancia < 0.1)
            {
                amplitudGravedad = 0.13f;
            }
            else if (distancia > 1.1)
            {
                amplitudGravedad = 0f;
            }
            else
            {
                amplitudGravedad = distancia * -0.13f + 0.143f;
            }
            Vector3 gravedadOutput = Vector3.down * (Mathf.Sin(loc * frecuenciaGravedad )* amplitudGravedad);

            // sin(pi * loc) is 0 at loc 0 and near 0 at loc 1, so the two waves leave the
            // endpoints in place; the sag term is added without this factor.
            float seno = Mathf.Sin(pi * loc);

            posicionesPuntos[i] = pointPosition + (deformacionBase + deformacionExtraOutput) * seno + (gravedadOutput);
        }

        m_line.SetPositions(posicionesPuntos);
    }
}
