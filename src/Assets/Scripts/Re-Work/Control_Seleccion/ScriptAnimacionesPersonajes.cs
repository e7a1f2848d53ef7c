using UnityEngine;

// Animaciones del personaje que espera junto al coche en la plataforma del garaje: celebra cuando su coche es el escogido.
public class ScriptAnimacionesPersonajes : MonoBehaviour
{
    public Animator animator;

    [HideInInspector]
    public bool escogido;

    const string kParametroEscogido = "Escogido";

    void Awake()
    {
        BuscarAnimator();
    }

    void BuscarAnimator()
    {
        if (!animator) animator = GetComponent<Animator>();
        if (!animator) animator = GetComponentInChildren<Animator>();
    }

    public void SoyEscogido()
    {
        CambiarEstado(true);
    }

    public void SoyDesEscogido()
    {
        CambiarEstado(false);
    }

    void CambiarEstado(bool escogidoNuevo)
    {
        escogido = escogidoNuevo;
        BuscarAnimator();
        if (animator) animator.SetBool(kParametroEscogido, escogido);
    }
}
