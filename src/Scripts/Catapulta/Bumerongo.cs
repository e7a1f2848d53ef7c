/*
 * Forwards every collision to lentejaAgujero.Colision as a push direction from the other object
 * toward this one.
 */
using UnityEngine;

public class Bumerongo : MonoBehaviour
{
    [SerializeField]
    LentejaAgujero lentejaAgujero;
    void OnCollisionEnter(Collision collision)
    {
        if(collision != null)
        {
            Romperme(collision.transform);
        }
    }

    public void Romperme(Transform transformOtro)
    {
        Vector3 diff = transform.position - transformOtro.position;
        diff.Normalize();
        // The y is replaced by 0.02 without renormalizing, e.g. (0.6,0.8,0) becomes (0.6,0.02,0).
        diff = new Vector3(diff.x, 0.02f, diff.z);

        lentejaAgujero.Colision(diff);
    }
}
