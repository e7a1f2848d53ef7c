/*
 * Abstract screen base: subclasses supply setup, opening and closing; it holds an Animation with
 * entry and exit clips.
 */
using UnityEngine;

public abstract class ControladorPantallaMenuBase : MonoBehaviour {
    public Animation animation;
    public AnimationClip clipEntrada;
    public AnimationClip clipSalida;

    public abstract void Inicializar();
    public abstract void AbrirPantalla();
    public abstract void CerrarPantalla();
}
