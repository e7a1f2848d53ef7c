using UnityEngine;

// Animaciones de la chica que guia al jugador (tutorial, taller, pausa, final de carrera y recreativa).
public class ManagerAnimacionesChica : MonoBehaviour
{
    public enum EstadoAnimacionChica
    {
        Idle,
        Idle2,
        Bienvenida,
        Señalando,
        Aplaudiendo,
        LLorando
    }

    public Animator animator;

    [HideInInspector]
    public EstadoAnimacionChica estadoActual = EstadoAnimacionChica.Idle;

    // Parametro entero del animator con el estado que toca
    const string kParametroEstado = "Estado";

    void Awake()
    {
        if (!animator) animator = GetComponentInChildren<Animator>();
    }

    public void AnimarChica(EstadoAnimacionChica estado)
    {
        estadoActual = estado;

        if (!animator) animator = GetComponentInChildren<Animator>();
        if (animator) animator.SetInteger(kParametroEstado, (int)estado);
    }
}
