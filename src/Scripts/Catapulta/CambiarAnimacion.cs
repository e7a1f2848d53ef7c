/*
 * Ends the parent's throw animation state and asks the DestrozarCarretera on the parent to launch
 * its next barrel.
 */
using UnityEngine;

public class CambiarAnimacion : MonoBehaviour
{
    Animator anim;
    void Start()
    {
        anim = GetComponentInParent<Animator>();
    }

    void FinAnimacion()
    {
        anim.SetBool("Lanzar", false);
        transform.parent.GetComponent<DestrozarCarretera>().AplicarLanzamiento();
    }
}
