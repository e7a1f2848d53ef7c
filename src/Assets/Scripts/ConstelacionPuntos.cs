/*
 * Builds a ring of reference points around tCentro when the scene starts, one every
 * gradosPuntoVolante degrees. It does this by rotating tNorte around the centre step by step and
 * dropping an empty object, facing the centre, at each position it reaches.
 */
using UnityEngine;


public class ConstelacionPuntos : MonoBehaviour
{
	public Transform tNorte;
	public Transform tCentro;
	public Transform[] constelacionPuntosVolante;
	public Transform tPuntosReferenciaVolante;
    public float gradosPuntoVolante = 10f;

    void Start()
    {
        // The cast truncates. With 10 degrees this gives 36 points. With 7 degrees it gives 51
        // points, which cover 357 degrees.
        int numeroPuntos = (int)(360 / gradosPuntoVolante);
        constelacionPuntosVolante = new Transform[numeroPuntos];
        for (int i = 0; i < numeroPuntos; i++)
        {
            // tNorte is really moved here and stays where the last step leaves it. The first point
            // therefore sits one step past tNorte's starting position.
            tNorte.RotateAround(tCentro.position, -tCentro.forward, gradosPuntoVolante);
            Vector3 posPunto = tNorte.position;
            
            GameObject puntoRef = new GameObject();
            puntoRef.name = "p" + i;
            puntoRef.transform.position = posPunto;
            puntoRef.transform.SetParent(tPuntosReferenciaVolante);
            puntoRef.transform.LookAt(tCentro);
            constelacionPuntosVolante[i] = puntoRef.transform;

            // The container is attached to this object's parent, not to this object.
            tPuntosReferenciaVolante.SetParent(transform.parent);
        }
    }
}
