using UnityEngine;

/// <summary>
/// Animation events reach only components on the Animator's own GameObject. This forwards them to
/// the KingKong, CosacoTetris or MonoLanzadorPlatanos that owns the logic.
/// </summary>
public class LanzadorBarril : MonoBehaviour {

    public KingKong king;
    public CosacoTetris ruso;
    public MonoLanzadorPlatanos mono;
    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void AccionLanzar() {
        king.AccionLanzar();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void AccionLanzarRuso() {
        ruso.AccionLanzar();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void ComprobarBarriles() {
        // The animator name still says barrels, but this also checks every other object type.
        king.ComprobarObjetos();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void LanzarPlatanoDer() {
        mono.LanzarPlatanoDer();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void LanzarPlatanoIzq() {
        mono.LanzarPlatanoIzq();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void HacerSaltar() {
        mono.HacerSaltar();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void Terminar() {
        mono.Terminar();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void IniciaLanzar() {
        king.IniciaLanzar();
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void ModeloEncendido() {
        king.ModeloEncendido();
    }
}
