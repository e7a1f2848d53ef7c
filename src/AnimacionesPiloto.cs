/*
 * Drives the pilot's arm and hand animations for power-ups: drinking, grabbing, throwing, hammer
 * swings and bazooka shots. Each OnOff method caches its Animator bool in a public field and skips
 * a call that would not change it. It then writes the parameter, mirrors it onto
 * miAnimatorRecreativa when the recreativa camera is used with VR for the local player, and
 * recomputes VolanteBool. Animation events call the Iniciar*, Fin* and MomentoDeLanzamiento
 * methods. For the local player (soyJugador), PonerPilotoAutomaticoParaLanzarConBoton moves the
 * remote right hand onto the hand bone, and RestablecerPilotoAlLanzaConBoton must run later to put
 * it back. For AI pilots the same events report to the kart's ColisionesCoche instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// As a Photon.PunBehaviour it has a photonView, and several event handlers use photonView.isMine
/// so that only the owning client acts.
/// </summary>
public class AnimacionesPiloto : Photon.PunBehaviour
{
    /// <summary>
    /// Every method reads this reference without a null check. It provides both Animators, the IK
    /// limbs, the hand transforms and cochePhotonAsociado.soyJugador, which splits local-player
    /// behaviour from AI behaviour.
    /// </summary>
    public Piloto miPiloto;

    /// <summary>
    /// Each flag holds the last value written to the matching Animator bool. The OnOff methods
    /// compare against these flags and return early when nothing would change, so setting the
    /// Animator directly from elsewhere would leave a flag stale and block the next real change.
    /// EnVolante reads all of them.
    /// </summary>
    [HideInInspector]
    public bool beberBool = false, cogerBool = false, CogerArribaBool = false,
        CogerSueloBool = false, CogerSueloBoolDer = false, CogerSueloBoolIzq = false,
        LanzarAdelanteBool = false, LanzarDchaBool = false, LanzarIzdaBool = false,
        LanzarAtrasBool = false, MartilloAdelanteBool = false, MartilloFijoBool = false,
        MartilloDchaBool = false, MartilloIzdaBool = false, MartilloArribaBool = false,
        MartilloAtrasBool = false,
        PoseLanzamisilesBool = false, DispararArribaBool = false, PoseMartilloBool = false,
        DisparaDelanteBool = false, DisparaAtrasBool = false, DisparaDerechaBool = false, DisparaIzquierdaBool = false;

    /// <summary>
    /// Hashes are computed once per instance with Animator.StringToHash. The same hash is written
    /// to both miAnimator and miAnimatorRecreativa, so both controllers must expose parameters with
    /// these exact names.
    /// </summary>
    private int resetHash = Animator.StringToHash("Reset"),
        beberHash = Animator.StringToHash("Beber"), CogerHash = Animator.StringToHash("Coger"),
        CogerArribaHash = Animator.StringToHash("CogerArriba"), CogerSueloIzq = Animator.StringToHash("CogerSueloIzq"),
        CogerSueloDer = Animator.StringToHash("CogerSueloDer"),
        LanzarAdelanteHash = Animator.StringToHash("LanzarAdelante"), LanzarDchaHash = Animator.StringToHash("LanzarDcha"),
        LanzarIzdaHash = Animator.StringToHash("LanzarIzda"), LanzarAtrasHash = Animator.StringToHash("LanzarAtras"),
        MartilloAdelanteHash = Animator.StringToHash("MartilloAdelante"), MartilloFijoHash = Animator.StringToHash("MartilloFijo"), 
        MartilloDirreccionXHash = Animator.StringToHash("DireccionMartilloX"), MartilloDirreccionYHash = Animator.StringToHash("DireccionMartilloY"),
        MartilloDchaHash = Animator.StringToHash("MartilloDcha"), MartilloIzdaHash = Animator.StringToHash("MartilloIzda"),
        MartilloArribaHash = Animator.StringToHash("MartilloArriba"), MartilloAtrasHash = Animator.StringToHash("MartilloAtras"),
        PoseLanzamisilesHash = Animator.StringToHash("PoseLanzamisiles"), DispararArribaHash = Animator.StringToHash("DispararArriba"), 
        PoseMartilloHash = Animator.StringToHash("PoseMartillo"),
        DisparaDelantehash = Animator.StringToHash("DisparaDelante"), DisparaAtrasHash = Animator.StringToHash("DisparaAtras"), 
        DisparaDerechaHash = Animator.StringToHash("DisparaDerecha"), DisparaIzquierdaHash = Animator.StringToHash("DisparaIzquierda");

    /// <summary>
    /// Clears every power-up pose so the pilot returns to the wheel; forzar skips the guard below
    /// and always fires Reset. Example: with forzar false, a local player launching with buttons
    /// and holding a hammer returns here untouched. The same case with no power-up in hand passes
    /// the guard, fires Reset only if tieneLaManoLevantada is false, and then clears all bools.
    /// </summary>
    public void ResetearAnimacionesPowerups(bool forzar = false)
    {
        // While a local player launches with buttons and still holds a power-up, the current pose
        // must survive, so nothing is cleared.
        if(!forzar && GameManager.instance.movimientoManos.pilotoLanzadoConBotones && miPiloto.cochePhotonAsociado.soyJugador && GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
        {
            return;
        }
        // The Reset trigger fires unless a local player in button mode still has the hand raised.
        // For the local player, OnOffAnimacionReset fires it again and also fires it on the
        // recreativa Animator when that applies.
        if(forzar || !GameManager.instance.movimientoManos.pilotoLanzadoConBotones || !miPiloto.cochePhotonAsociado.soyJugador || !miPiloto.tieneLaManoLevantada)
        {
            miPiloto.miAnimator.SetTrigger(resetHash);
            if (miPiloto.cochePhotonAsociado.soyJugador)
            {
                OnOffAnimacionReset(true);
            }
        }
        OnOffAnimacionBeber(false);
        OnOffAnimacionCoger(false);
        OnOffAnimacionCogerarriba(false);
        OnOffAnimacionLanzarAdelante(false);
        OnOffAnimacionLanzarDcha(false);
        OnOffAnimacionLanzarIzda(false);
        OnOffAnimacionLanzarAtras(false);
        OnOffAnimacionMartilloAdelante(false);
        OnOffAnimacionMartilloFijo(false);
        OnOffAnimacionMartilloDcha(false);
        OnOffAnimacionMartilloIzda(false);
        OnOffAnimacionMartilloAtras(false);
        OnOffAnimacionPoseLanzamisiles(false);
        OnOffAnimacionPoseMartillo(false);
        // Both ground-grab hands are switched off. For the left hand under soloCabeza control,
        // this call also puts the right-hand IK weight back, as handled inside
        // OnAnimacionCogerSuelo.
        OnAnimacionCogerSuelo(true, false);
        OnAnimacionCogerSuelo(false, false);
        // MartilloArriba is cleared only for the player and DispararArriba only for AI, matching
        // which side sets each one: IniciarAnimacionGolpear clears arriba for the player, and
        // DispararBazokaIA sets DispararArriba.
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            OnOffAnimacionMartilloArriba(false);
            // A second Reset is fired when the hand is now empty, even if one was already fired
            // above.
            if (GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.ninguno)
            {
                OnOffAnimacionReset(true);
            }
        }
        else
        {
            OnOffAnimacionDispararArriba(false);
        }
        // disparando is the flag IniciarAnimacionDisparar sets for the local player.
        disparando = false;
        miPiloto.tieneLaManoLevantada = false;
        // These writes bypass the cached flags and always send false. The OnOff calls above skip
        // parameters whose flag was already false, so this is the only thing that clears such a
        // parameter on the recreativa Animator if it was left on.
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(this.beberHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.CogerHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.CogerArribaHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.LanzarAdelanteHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.LanzarDchaHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.LanzarIzdaHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.LanzarAtrasHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.MartilloAdelanteHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.MartilloFijoHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.MartilloDchaHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.MartilloIzdaHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.MartilloArribaHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.MartilloAtrasHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.PoseLanzamisilesHash, false);
            miPiloto.miAnimatorRecreativa.SetBool(this.PoseMartilloHash, false);
        }
        // The flags can all stay unchanged when every OnOff call returns early, so VolanteBool is
        // recomputed here explicitly.
        EnVolante();
    }

    /// <summary>
    /// LLamado por el evento de animation
    /// </summary>
    public void IniciarAnimacionBeber()
    {
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            // Flags the player's hand logic that the held power-up is being released.
            GameManager.instance.movimientoManos.soltandoPowerup = true;
        }
        OnOffAnimacionCoger(false);
        OnOffAnimacionCogerarriba(false);
        OnOffAnimacionBeber(true);
    }

    /// <summary>
    /// Copies a local position and rotation from a reference transform held by GameManager onto the
    /// remote right hand. Hammer-type power-ups get the hammer reference and every other type gets
    /// the generic one. Only the local player is affected, and nothing happens unless both the
    /// hammer reference and the remote hand exist.
    /// </summary>
    private void ColocarOffsetDeLaManoSegunTipoParaLanzarConBotones(Powerup.TipoPowerup tipo)
    {
        if(!miPiloto.cochePhotonAsociado.soyJugador)
            return;
        if (GameManager.instance.tOffsetMartilloLanzarConBotones && miPiloto.tManoRemotaDcha)
        {
            if (Powerup.PowerupDelTipoMartillo(tipo))
            {
                miPiloto.tManoRemotaDcha.localPosition = GameManager.instance.tOffsetMartilloLanzarConBotones.localPosition;
                miPiloto.tManoRemotaDcha.localEulerAngles = GameManager.instance.tOffsetMartilloLanzarConBotones.localEulerAngles;
            }
            else
            {
                miPiloto.tManoRemotaDcha.localPosition = GameManager.instance.tOffsetGenericoLanzarConBotones.localPosition;
                miPiloto.tManoRemotaDcha.localEulerAngles = GameManager.instance.tOffsetGenericoLanzarConBotones.localEulerAngles;
            }
        }
    }

    /// <summary>
    /// Switches the local player's right hand from the wheel to the animated hand bone for a
    /// button-driven launch. The first call creates helperPosicionAnteriorMano as a sibling of the
    /// hand under its original parent. RestablecerPilotoAlLanzaConBoton reads only that helper's
    /// parent to know where to put the hand back.
    /// </summary>
    public void PonerPilotoAutomaticoParaLanzarConBoton()
    {
        if(helperPosicionAnteriorMano == null)
        {
            // The helper is created once and reused on later calls. Its scale is zero, and
            // parenting it first to the hand and then to the hand's parent keeps the world pose,
            // so it ends up at the hand's pose.
            helperPosicionAnteriorMano = new GameObject();
            helperPosicionAnteriorMano.name = "helperPosicionAnteriorMano";
            helperPosicionAnteriorMano.transform.SetParent(miPiloto.tManoRemotaDcha);
            helperPosicionAnteriorMano.transform.localPosition = Vector3.zero;
            helperPosicionAnteriorMano.transform.localEulerAngles = Vector3.zero;
            helperPosicionAnteriorMano.transform.localScale = Vector3.zero;
            helperPosicionAnteriorMano.transform.SetParent(miPiloto.tManoRemotaDcha.parent);
        }
        // SetParent keeps the world pose here, but the offset call right after overwrites the
        // local pose when the offset references exist.
        miPiloto.tManoRemotaDcha.SetParent(miPiloto.tHuesoManoDcha);
        ColocarOffsetDeLaManoSegunTipoParaLanzarConBotones(GameManager.instance.movimientoManos.PowerupActualEnMano);
        miPiloto.tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = true;

        // With the 3D camera, the scene hand is hidden, head IK is halved and Animator layer 2 is
        // weighted to 0, so the bone animation drives the arm. With other cameras, the hand mesh
        // that grips the wheel is hidden and head IK is switched off.
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
        {
            GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
            miPiloto.limbCabeza.solver.IKPositionWeight = 0.5f;
            miPiloto.miAnimator.SetLayerWeight(2, 0);
        }
        else
        {
            miPiloto.RendererDeManoQueAgarraVolanteDerecha.SetActive(false);
            miPiloto.limbCabeza.solver.IKPositionWeight = 0;
        }
        miPiloto.CambiarPesosIK(0, -1);

        // For soloCabeza control, the scene right hand is reparented so it follows the body
        // instead of the wheel. The recreativa camera uses the helperManoCuerpo reference of the
        // wheel script, or tHelperManoDcha when playing without VR.
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            //Arreglo de HTC y IK
            GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.IKPositionWeight = 0;
            // The right-hand limb weight is zeroed first, and then the pilot's IK is toggled
            // through ApagarYEncenderIKDebidoABug.
            StartCoroutine(miPiloto.ApagarYEncenderIKDebidoABug(true));

            //HTC de moverse y animación
            Transform padre = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.helperManoCuerpo;
            if (Config.juegoSinVR)
                padre = GameManager.instance.movimientoManos.tHelperManoDcha;
            GameManager.instance.manoRaymanDcha.transform.SetParent(padre);
            GameManager.instance.manoRaymanDcha.transform.localPosition = new Vector3(0, 0, 0);
            GameManager.instance.manoRaymanDcha.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if(miPiloto.cochePhotonAsociado.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            GameManager.instance.manoRaymanDcha.transform.SetParent(GameManager.instance.movimientoManos.tHelperManoDcha);
            GameManager.instance.manoRaymanDcha.transform.localPosition = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localPosition;
            GameManager.instance.manoRaymanDcha.transform.localRotation = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localRotation;
            GameManager.instance.manoRaymanDcha.transform.localScale = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localScale;
        }
    }

    /// <summary>
    /// Undoes PonerPilotoAutomaticoParaLanzarConBoton, and returns at once when that method has
    /// never run, because the helper is still null. The hand goes back under the helper's parent at
    /// zero local position and rotation. IK and Animator layer 2 go back to full weight, and for
    /// soloCabeza control the scene hand is put back on the wheel with Agarrar set.
    /// </summary>
    public void RestablecerPilotoAlLanzaConBoton(bool resetearPWupEnMano = true)
    {
        if (helperPosicionAnteriorMano == null)
            return;
        miPiloto.tManoRemotaDcha.SetParent(helperPosicionAnteriorMano.transform.parent);
        miPiloto.tManoRemotaDcha.localPosition = Vector3.zero;
        miPiloto.tManoRemotaDcha.localEulerAngles = Vector3.zero;

        // Mirrors the hiding in PonerPilotoAutomaticoParaLanzarConBoton: with the 3D camera the
        // remote hand is hidden again, and with other cameras the wheel-gripping hand mesh is
        // shown again.
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
        {
            miPiloto.raymanManoRemotaDcha.miRenderer.enabled = false;
        }
        else
        {
            miPiloto.RendererDeManoQueAgarraVolanteDerecha.SetActive(true);
        }
        if (miPiloto.gameObject.activeSelf)//lo llaman los eventos del propio animator también
            miPiloto.raymanManoRemotaDcha.ApagarAnimacionesAgarrePwups();
        if (GameManager.instance.tipoCamara != GameManager.TipoCamara.camara3d)
            GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;

        miPiloto.limbCabeza.solver.IKPositionWeight = 1;
        miPiloto.limbCabeza.solver.IKRotationWeight = 1;
        miPiloto.CambiarPesosIK(1, -1);
        miPiloto.miAnimator.SetLayerWeight(2, 1);

        // Restores the IK weight that PonerPilotoAutomaticoParaLanzarConBoton zeroed, toggles IK
        // the same way, and parents the scene hand to the turning wheel with the wheel offset.
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            //Arreglo de HTC y IK
            GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.IKPositionWeight = 1;
            StartCoroutine(miPiloto.ApagarYEncenderIKDebidoABug(true));

            //HTC de moverse y animación
            GameManager.instance.manoRaymanDcha.transform.SetParent(GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.tVolanteQueGira);
            GameManager.instance.manoRaymanDcha.transform.localPosition = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localPosition;
            GameManager.instance.manoRaymanDcha.transform.localRotation = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localRotation;
            GameManager.instance.manoRaymanDcha.transform.localScale = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localScale;

            //avisar de que estoy agarrando
            GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", true);
        }
        else if (miPiloto.cochePhotonAsociado.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            GameManager.instance.manoRaymanDcha.transform.SetParent(GameManager.instance.movimientoManos.tHelperManoDcha);
            GameManager.instance.manoRaymanDcha.transform.localPosition = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localPosition;
            GameManager.instance.manoRaymanDcha.transform.localRotation = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localRotation;
            GameManager.instance.manoRaymanDcha.transform.localScale = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localScale;

            //avisar de que estoy agarrando
            GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", true);
        }
        
        // This flag is cleared before ResetearAnimacionesPowerups runs below; otherwise that
        // method's first guard would return with the pose still in place.
        GameManager.instance.movimientoManos.pilotoLanzadoConBotones = false;
        // Passing false keeps both the held power-up and the animation flags, so the caller must
        // clear them itself.
        if (resetearPWupEnMano)
        {
            GameManager.instance.configKartJugador.miColisionesCoche.ResetearPowerupEnMano();
        }
        // The hand counts as ready to launch only between FinCoger and this restore.
        miPiloto.manoPreparadaParaLanzar = false;
        if(resetearPWupEnMano)
            ResetearAnimacionesPowerups();
    }

    /// <summary>
    /// For the local player the hand is moved onto the bone before Coger starts, so the grab
    /// animation drives it.
    /// </summary>
    public void IniciarAnimacionCoger()
    {
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            PonerPilotoAutomaticoParaLanzarConBoton();
        }
        OnOffAnimacionCoger(true);
    }

    /// <summary>
    /// Clears every hammer-direction pose, then turns on the one for direccion; ninguna matches no
    /// case and leaves all of them off. Clearing MartilloFijo resumes audioLoopMartillo if that
    /// pose was on. AI pilots also start a coroutine that keeps adjusting the swing direction.
    /// </summary>
    public void IniciarAnimacionGolpear(DireccionLanzamientoPwUp direccion)
    {
        ColocarOffsetDeLaManoSegunTipoParaLanzarConBotones(GameManager.instance.movimientoManos.PowerupActualEnMano);
        OnOffAnimacionMartilloAdelante(false);
        OnOffAnimacionMartilloFijo(false);
        OnOffAnimacionMartilloAtras(false);
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            // MartilloArriba is only cleared for the player here, but the arriba case below sets
            // it for anyone.
            OnOffAnimacionMartilloArriba(false);
        }
        OnOffAnimacionMartilloDcha(false);
        OnOffAnimacionMartilloIzda(false);
        switch (direccion)
        {
            case DireccionLanzamientoPwUp.adelante: OnOffAnimacionMartilloAdelante(true);  break;
            case DireccionLanzamientoPwUp.atras:    OnOffAnimacionMartilloAtras(true);   break;
            case DireccionLanzamientoPwUp.arriba:   OnOffAnimacionMartilloArriba(true);  break;
            case DireccionLanzamientoPwUp.dcha:     OnOffAnimacionMartilloDcha(true);    break;
            case DireccionLanzamientoPwUp.izda:     OnOffAnimacionMartilloIzda(true);    break;
            default: break;
        }
        // Stored for comparison by RecalcularDireccionMartilloIA.
        ultimaDireccion = direccion;

        if (!miPiloto.cochePhotonAsociado.soyJugador)
        {
            StartCoroutine(RecalcularDireccionMartilloIA());
        }
    }

    /// <summary>
    /// A single one-second wait object, shared by every iteration of RecalcularDireccionMartilloIA.
    /// </summary>
    WaitForSeconds espera = WaitsForCorutines.dameEspera(1);
    DireccionLanzamientoPwUp ultimaDireccion = DireccionLanzamientoPwUp.ninguna;

    /// <summary>
    /// Runs while ColisionesCoche.martillicoIA stays true. After a one-second delay, it asks once
    /// per second for a new hammer direction and redraws the pose whenever the result differs from
    /// ultimaDireccion. MartilloArriba is not cleared here, and the arriba case sets nothing for
    /// AI.
    /// </summary>
    IEnumerator RecalcularDireccionMartilloIA()
    {
        yield return espera;
        while (miPiloto.miConfigKart.miColisionesCoche.martillicoIA)
        {
            DireccionLanzamientoPwUp dir = miPiloto.miConfigKart.miColisionesCoche.RecalcularDireccionMartillo();
            if (ultimaDireccion != dir)
            {
                OnOffAnimacionMartilloAdelante(false);
                OnOffAnimacionMartilloFijo(false);
                OnOffAnimacionMartilloAtras(false);
                OnOffAnimacionMartilloDcha(false);
                OnOffAnimacionMartilloIzda(false);
                switch (dir)
                {
                    case DireccionLanzamientoPwUp.adelante: OnOffAnimacionMartilloAdelante(true); break;
                    case DireccionLanzamientoPwUp.atras: OnOffAnimacionMartilloAtras(true); break;
                    case DireccionLanzamientoPwUp.arriba:
                        if (!miPiloto.cochePhotonAsociado.soyJugador) break;
                        OnOffAnimacionMartilloArriba(true); break;
                    case DireccionLanzamientoPwUp.dcha: OnOffAnimacionMartilloDcha(true); break;
                    case DireccionLanzamientoPwUp.izda: OnOffAnimacionMartilloIzda(true); break;
                    default: break;
                }
            }
            yield return espera;
        }
    }

    /// <summary>
    /// CogerArriba stays on during the throw and is cleared later by the reset. Both arriba and
    /// ninguna match no case, so no throw direction is set for them.
    /// </summary>
    public void IniciarAnimacionLanzar(DireccionLanzamientoPwUp direccion)
    {
        OnOffAnimacionCoger(false);
        OnOffAnimacionCogerarriba(true);
        switch (direccion)
        {
            case DireccionLanzamientoPwUp.adelante:OnOffAnimacionLanzarAdelante(true); break;
            case DireccionLanzamientoPwUp.atras:OnOffAnimacionLanzarAtras(true); break;
            case DireccionLanzamientoPwUp.dcha:OnOffAnimacionLanzarDcha(true); break;
            case DireccionLanzamientoPwUp.izda:OnOffAnimacionLanzarIzda(true); break;
        }

    }

    /// <summary>
    /// For the local player, arriba and ninguna fall into the default case and fire the forward
    /// trigger; every case sets disparando. For AI, no trigger is fired and only the kart's
    /// power-up state is set, and only when miConfigKart exists.
    /// </summary>
    public void IniciarAnimacionDisparar(DireccionLanzamientoPwUp direccion)
    {
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            switch (direccion)
            {
                case DireccionLanzamientoPwUp.adelante:
                default: OnOffAnimacionDisparaDelante(); disparando = true; break;
                case DireccionLanzamientoPwUp.atras: OnOffAnimacionDisparaAtras(); disparando = true;  break;
                case DireccionLanzamientoPwUp.dcha: OnOffAnimacionDisparaDerecha(); disparando = true;  break;
                case DireccionLanzamientoPwUp.izda: OnOffAnimacionDisparaIzquierda(); disparando = true;  break;
            }

            OnOffAnimacionCogerarriba(false);
        }
        else
        {
            if (miPiloto.miConfigKart)
            {
                miPiloto.miConfigKart.miColisionesCoche.estadoGestionPowerup = ColisionesCoche.GestionPowerup.powerupEnMano;
            }
        }
    }

    /// <summary>
    /// For AI pilots, the grab poses are turned off before DispararArriba starts, so the shot comes
    /// from a clean pose.
    /// </summary>
    public void DispararBazokaIA()
    {
        OnOffAnimacionCoger(false);
        OnOffAnimacionCogerarriba(false);
        OnOffAnimacionDispararArriba(true);
    }

    /// <summary>
    /// Animation-event handler that does nothing on clients that do not own this photonView. AI
    /// pilots hide their power-up objects and notify ColisionesCoche at once, while the local
    /// player waits for the end of the frame first.
    /// </summary>
    public void MomentoDeLanzamiento()
    {
        if (photonView.isMine)
        {
            if (miPiloto.cochePhotonAsociado.soyJugador)
            {
                StartCoroutine(EsperaParaLanzar());
            }
            else
            {
                miPiloto.miConfigKart.ApagarObjetitosPowerups();
                miPiloto.miConfigKart.miColisionesCoche.MomentoDeLanzamiento();
            }
        }
    }

    /// <summary>
    /// WaitForEndOfFrame resumes after the frame has been rendered, so miPiloto.MomentoDeLanzar
    /// runs after this frame's animation and IK passes.
    /// </summary>
    IEnumerator EsperaParaLanzar()
    {
        yield return espeeeraAlFinalDelFrame;
        miPiloto.MomentoDeLanzar();
    }

    /// <summary>
    /// A shared WaitForEndOfFrame instance, used by both deferred coroutines.
    /// </summary>
    WaitForEndOfFrame espeeeraAlFinalDelFrame = new WaitForEndOfFrame();
    /// <summary>
    /// AI pilots use this bazooka; it is null-checked before use, so it can be left unassigned.
    /// </summary>
    public Bazoka bazokaIA;
    public void DispararBazoka()
    {
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            GameManager.instance.movimientoManos.soltandoPowerup = true;
        }

        StartCoroutine(EsperaParaDisparar());
    }

    /// <summary>
    /// Fires one frame late, like EsperaParaLanzar. The player path finds the child named Mirilla
    /// under the remote hand's bazooka transform and needs it to have a Bazoka component. The AI
    /// path fires only when bazokaIA is assigned and active in the hierarchy.
    /// </summary>
    IEnumerator EsperaParaDisparar()
    {
        yield return espeeeraAlFinalDelFrame;
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().tBazoka.Find("Mirilla").GetComponent<Bazoka>().DispararAlEnemigoElegido();
        }
        else
        {
            if (bazokaIA)
            {
                if(bazokaIA.gameObject.activeInHierarchy)
                    bazokaIA.DispararIA();
            }
        }
    }

    /// <summary>
    /// Unlike the other Fin handlers, this one has no photonView.isMine check. The player gets the
    /// hand and IK restored; AI removes its bazooka and goes back to sinPowerup only when bazokaIA
    /// is set. The hand is marked lowered in every case.
    /// </summary>
    public void FinDisparar()
    {
        if (miPiloto.cochePhotonAsociado.soyJugador)
        {
            RestablecerPilotoAlLanzaConBoton();
            miPiloto.ActivarLimbsIK();
        }
        else
        {
            if(bazokaIA)
            {
                StartCoroutine(bazokaIA.QuitarBazokaIA());
                miPiloto.miConfigKart.miColisionesCoche.estadoGestionPowerup = ColisionesCoche.GestionPowerup.sinPowerup;
            }
        }
        miPiloto.tieneLaManoLevantada = false;
    }

    public void FinBeber()
    {
        if (photonView.isMine)
        {
            if (miPiloto.cochePhotonAsociado.soyJugador)
            {
                // The power-up is consumed before the restore, because
                // RestablecerPilotoAlLanzaConBoton resets the power-up in hand and this call must
                // still find it there.
                GameManager.instance.movimientoManos.ConsumirPowerupActual();
                RestablecerPilotoAlLanzaConBoton();
                miPiloto.ActivarLimbsIK();
            }
            else
            {
                // AI pilots have no hand to restore, so they clear the three poses directly, hide
                // the power-up objects and drop the power-up state.
                miPiloto.miConfigKart.miColisionesCoche.FinAnimacionIABeberPwUp();

                OnOffAnimacionBeber(false);
                OnOffAnimacionCoger(false);
                OnOffAnimacionCogerarriba(false);
                miPiloto.miConfigKart.ApagarObjetitosPowerups();
                miPiloto.miConfigKart.miColisionesCoche.estadoGestionPowerup = ColisionesCoche.GestionPowerup.sinPowerup;
            }
            miPiloto.tieneLaManoLevantada = false;
        }
    }

    /// <summary>
    /// On the owning client, ends the grab. The local player's hand becomes ready to launch and
    /// then takes a pose by power-up type. A hammer gets the hammer pose and starts a swing, and a
    /// bazooka gets the launcher pose. Any other type keeps the current pose. AI pilots holding a
    /// hammer hide their objects and drop the power-up state before FinAnimacionIACogerPwUp is
    /// called.
    /// </summary>
    public void FinCoger()
    {
        if (photonView.isMine)
        {
            if (miPiloto.cochePhotonAsociado.soyJugador)
            {
                miPiloto.haciendoAnimacionCoger = false;
                miPiloto.manoPreparadaParaLanzar = true;
                // With no direction chosen yet, the swing defaults to forward. martilloBrirero
                // always swings upward, whatever direccionLanzamiento says.
                if(Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                {
                    OnOffAnimacionCoger(false);
                    OnOffAnimacionCogerarriba(false);
                    OnOffAnimacionPoseMartillo(true);
                    if (miPiloto.direccionLanzamiento == DireccionLanzamientoPwUp.ninguna)
                        miPiloto.direccionLanzamiento = DireccionLanzamientoPwUp.adelante;
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.martilloBrirero)
                        IniciarAnimacionGolpear(miPiloto.direccionLanzamiento);
                    else
                        IniciarAnimacionGolpear(DireccionLanzamientoPwUp.arriba);
                }
                if (Powerup.PowerupDelTipoBazoka(GameManager.instance.movimientoManos.PowerupActualEnMano))
                {
                    OnOffAnimacionCoger(false);
                    OnOffAnimacionCogerarriba(false);
                    OnOffAnimacionPoseLanzamisiles(true);
                }
                // ActivarLimbsIK runs for every power-up type, after the pose is chosen.
                miPiloto.ActivarLimbsIK();
            }
            else
            {
                if (Powerup.PowerupDelTipoMartillo(miPiloto.miConfigKart.miColisionesCoche.powerupIAActualMano))
                {
                    OnOffAnimacionCoger(false);
                    OnOffAnimacionCogerarriba(false);
                    OnOffAnimacionPoseMartillo(true);
                    miPiloto.miConfigKart.ApagarObjetitosPowerups();
                    miPiloto.miConfigKart.miColisionesCoche.estadoGestionPowerup = ColisionesCoche.GestionPowerup.sinPowerup;
                }
                miPiloto.miConfigKart.miColisionesCoche.FinAnimacionIACogerPwUp();
            }
        }
    }

    /// <summary>
    /// On the owning client, ends a throw. For the player, the restore normally clears these bools
    /// already through ResetearAnimacionesPowerups, so the calls below then return early. For AI,
    /// the calls below are the only clearing.
    /// </summary>
    public void FinLanzar()
    {
        if (photonView.isMine)
        {
            if (miPiloto.cochePhotonAsociado.soyJugador)
            {
                RestablecerPilotoAlLanzaConBoton();
                miPiloto.ActivarLimbsIK();
            }
            OnOffAnimacionLanzarAdelante(false);
            OnOffAnimacionLanzarAtras(false);
            OnOffAnimacionLanzarDcha(false);
            OnOffAnimacionLanzarIzda(false);

            miPiloto.tieneLaManoLevantada = false;
        }
    }

    /// <summary>
    /// Owner only; ColisionesCoche.FinAnimacionIAGolpear is called for both players and AI.
    /// </summary>
    public void FinGolpear()
    {
        if (photonView.isMine)
        {
            miPiloto.miConfigKart.miColisionesCoche.FinAnimacionIAGolpear();
        }
    }

    /// <summary>
    /// Returns progress, not a duration: normalizedTime of the current state on layer 0. For
    /// example, 0.5 means halfway through the clip, and 2.25 on a looping state means two full
    /// loops plus a quarter.
    /// </summary>
    public float GetAnimationLength()
    {
        return miPiloto.miAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    /// <summary>
    /// There is no cached flag here, so every call writes to the Animator. On fires the Reset
    /// trigger, and also on the recreativa Animator for a VR local player; Off writes false through
    /// SetBool instead.
    /// </summary>
    public void OnOffAnimacionReset(bool On)
    {
        if (On)
        {
            miPiloto.miAnimator.SetTrigger(resetHash);
            if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
            {
                miPiloto.miAnimatorRecreativa.SetTrigger(resetHash);
            }
        }
        else
        {
            miPiloto.miAnimator.SetBool(resetHash, false);
        }
        EnVolante();
    }

    /// <summary>
    /// Unlike the pose methods that follow, Beber is not mirrored onto the recreativa Animator
    /// here; only ResetearAnimacionesPowerups clears it there.
    /// </summary>
    public void OnOffAnimacionBeber(bool On)
    {
        if (beberBool == On)
            return;
        miPiloto.miAnimator.SetBool(beberHash, On);
        beberBool = On;
        EnVolante();
    }

    /// <summary>
    /// Pattern shared by the pose methods below: return when the cached flag already equals On,
    /// write the Animator bool, and mirror it when VR is on, the camera is recreativa and the pilot
    /// is the local player. Then store On and recompute VolanteBool.
    /// </summary>
    public void OnOffAnimacionCoger(bool On)
    {
        if (cogerBool == On)
            return;
        miPiloto.miAnimator.SetBool(CogerHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(CogerHash, On);
        }
        cogerBool = On;
        EnVolante();
    }

    public void OnOffAnimacionCogerarriba(bool On)
    {
        if (CogerArribaBool == On)
            return;
        miPiloto.miAnimator.SetBool(CogerArribaHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(CogerArribaHash, On);
        }
        CogerArribaBool = On;
        EnVolante();
    }

    /// <summary>
    /// Ground grab for one hand, despite the name: on picks the state. &amp;&amp; binds tighter
    /// than ||, so the method returns when the chosen hand's flag already equals on. Example:
    /// Derecha true, on false and CogerSueloBoolDer false means it returns. autoApagar turns the
    /// pose back off after 0.1 s.
    /// </summary>
    public void OnAnimacionCogerSuelo(bool Derecha, bool on = false, bool autoApagar = false)
    {
        if (CogerSueloBoolDer == on && Derecha || CogerSueloBoolIzq == on && !Derecha)
            return;
        int cogerSueloHash;
        if (Derecha)
        {
            cogerSueloHash = CogerSueloDer;
            CogerSueloBoolDer = on;
        }
        else//Es la mano Izquierda
        {
            cogerSueloHash = CogerSueloIzq;
            CogerSueloBoolIzq = on;

            if (miPiloto.cochePhotonAsociado.soyJugador && on && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)//Hago esto porque el IK de esta mano no está teniendo peso
            {
                miPiloto.limbManoDcha.solver.SetIKPositionWeight(1);
            }
            else if(miPiloto.cochePhotonAsociado.soyJugador && !on && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
            {
                // When grabbing from the air, the right hand is moved onto the wheel's IK target
                // with weight 0. Otherwise right-hand IK is back at full weight and the pilot's
                // limb IK is turned on again.
                if(CogerArribaBool)//para el momento que hay que cogerlo con esta mano (desde el aire)
                {
                    miPiloto.limbManoDcha.solver.SetIKPositionWeight(0);
                    miPiloto.limbManoDcha.solver.target = miPiloto.targetIKParaManoVolanteDcha;
                }
                else
                {
                    miPiloto.limbManoDcha.solver.SetIKPositionWeight(1);
                    miPiloto.ActivarLimbsIK();
                }
            }
        }
        miPiloto.miAnimator.SetBool(cogerSueloHash, on);
        // Unlike the other pose methods, ground grabs are not mirrored under soloCabeza control.
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(cogerSueloHash, on);
        }
        // CogerSueloBool is true while either hand is grabbing from the ground.
        CogerSueloBool = CogerSueloBoolDer || CogerSueloBoolIzq;
        if (autoApagar)
        {
            StartCoroutine(Autoapagar(Derecha));
        }
        EnVolante();
    }

    /// <summary>
    /// Waits 0.1 s and then turns that hand's ground grab off; this is scheduled when autoApagar is
    /// passed.
    /// </summary>
    IEnumerator Autoapagar(bool derecha)
    {
        yield return WaitsForCorutines.dameEspera(0.100f);
        OnAnimacionCogerSuelo(derecha, false);
        EnVolante();
    }

    /// <summary>
    /// The throw poses are set by IniciarAnimacionLanzar and cleared by FinLanzar or the reset.
    /// </summary>
    public void OnOffAnimacionLanzarAdelante(bool On)
    {
        if (LanzarAdelanteBool == On)
            return;
        miPiloto.miAnimator.SetBool(LanzarAdelanteHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(LanzarAdelanteHash, On);
        }
        LanzarAdelanteBool = On;
        EnVolante();
    }

    public void OnOffAnimacionLanzarDcha(bool On)
    {
        if (LanzarDchaBool == On)
            return;
        miPiloto.miAnimator.SetBool(LanzarDchaHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(LanzarDchaHash, On);
        }
        LanzarDchaBool = On;
        EnVolante();
    }

    public void OnOffAnimacionLanzarIzda(bool On)
    {
        if (LanzarIzdaBool == On)
            return;
        miPiloto.miAnimator.SetBool(LanzarIzdaHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(LanzarIzdaHash, On);
        }
        LanzarIzdaBool = On;
        EnVolante();
    }

    public void OnOffAnimacionLanzarAtras(bool On)
    {
        if (LanzarAtrasBool == On)
            return;
        miPiloto.miAnimator.SetBool(LanzarAtrasHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(LanzarAtrasHash, On);
        }
        LanzarAtrasBool = On;
        EnVolante();
    }

    public void OnOffAnimacionMartilloAdelante(bool On)
    {
        if (MartilloAdelanteBool == On)
            return;
        miPiloto.miAnimator.SetBool(MartilloAdelanteHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(MartilloAdelanteHash, On);
        }
        MartilloAdelanteBool = On;
        EnVolante();
    }

    /// <summary>
    /// Also drives audioLoopMartillo when it exists: the loop stops while the fixed hammer pose is
    /// on and plays again when it turns off. Because of the early return, the sound changes only on
    /// a real change of state.
    /// </summary>
    public void OnOffAnimacionMartilloFijo(bool On)
    {
        if (MartilloFijoBool == On)
            return;
        miPiloto.miAnimator.SetBool(MartilloFijoHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(MartilloFijoHash, On);
        }
        if (miPiloto.audioLoopMartillo)
        {
            if (On)
                miPiloto.audioLoopMartillo.Stop();
            else
                miPiloto.audioLoopMartillo.Play();
        }
        MartilloFijoBool = On;
        EnVolante();
    }

    /// <summary>
    /// Writes both blend floats on every call. They have no cached flag, are not mirrored and do
    /// not affect VolanteBool.
    /// </summary>
    public void OnOffAnimacionMartilloDireccion(Vector2 valor)
    {
        miPiloto.miAnimator.SetFloat(MartilloDirreccionXHash, valor.x);
        miPiloto.miAnimator.SetFloat(MartilloDirreccionYHash, valor.y);
    }

    public void OnOffAnimacionMartilloDcha(bool On)
    {
        if (MartilloDchaBool == On)
            return;
        miPiloto.miAnimator.SetBool(MartilloDchaHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(MartilloDchaHash, On);
        }
        MartilloDchaBool = On;
        EnVolante();
    }

    public void OnOffAnimacionMartilloIzda(bool On)
    {
        if (MartilloIzdaBool == On)
            return;
        miPiloto.miAnimator.SetBool(MartilloIzdaHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(MartilloIzdaHash, On);
        }
        MartilloIzdaBool = On;
        EnVolante();
    }

    /// <summary>
    /// ResetearAnimacionesPowerups clears this pose only for the local player.
    /// </summary>
    public void OnOffAnimacionMartilloArriba(bool On)
    {
        if (MartilloArribaBool == On)
            return;
        miPiloto.miAnimator.SetBool(MartilloArribaHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(MartilloArribaHash, On);
        }
        MartilloArribaBool = On;
        EnVolante();
    }

    public void OnOffAnimacionMartilloAtras(bool On)
    {
        if (MartilloAtrasBool == On)
            return;
        miPiloto.miAnimator.SetBool(MartilloAtrasHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(MartilloAtrasHash, On);
        }
        MartilloAtrasBool = On;
        EnVolante();
    }

    /// <summary>
    /// Set by FinCoger when a bazooka-type power-up is in the local player's hand.
    /// </summary>
    public void OnOffAnimacionPoseLanzamisiles(bool On)
    {
        if (PoseLanzamisilesBool == On)
            return;
        miPiloto.miAnimator.SetBool(PoseLanzamisilesHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(PoseLanzamisilesHash, On);
        }
        PoseLanzamisilesBool = On;
        EnVolante();
    }

    /// <summary>
    /// AI bazooka pose, set by DispararBazokaIA and cleared by the AI branch of the reset.
    /// </summary>
    public void OnOffAnimacionDispararArriba(bool On)
    {
        if (DispararArribaBool == On)
            return;
        miPiloto.miAnimator.SetBool(DispararArribaHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(DispararArribaHash, On);
        }
        DispararArribaBool = On;
        EnVolante();
    }

    /// <summary>
    /// Held after a hammer grab until a reset; while it is on, VolanteBool is false.
    /// </summary>
    public void OnOffAnimacionPoseMartillo(bool On)
    {
        if (PoseMartilloBool == On)
            return;
        miPiloto.miAnimator.SetBool(PoseMartilloHash, On);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetBool(PoseMartilloHash, On);
        }
        PoseMartilloBool = On;
        EnVolante();
    }

    /// <summary>
    /// Triggers have no cached flag, so every call fires again. These four methods do not touch the
    /// Dispara*Bool fields or VolanteBool.
    /// </summary>
    public void OnOffAnimacionDisparaDelante()
    {
        miPiloto.miAnimator.SetTrigger(DisparaDelantehash);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetTrigger(DisparaDelantehash);
        }
    }

    public void OnOffAnimacionDisparaAtras()
    {
        miPiloto.miAnimator.SetTrigger(DisparaAtrasHash);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetTrigger(DisparaAtrasHash);
        }
    }

    public void OnOffAnimacionDisparaDerecha()
    {
        miPiloto.miAnimator.SetTrigger(DisparaDerechaHash);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetTrigger(DisparaDerechaHash);
        }
    }

    public void OnOffAnimacionDisparaIzquierda()
    {
        miPiloto.miAnimator.SetTrigger(DisparaIzquierdaHash);
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miPiloto.cochePhotonAsociado.soyJugador)//Arreglo para la Animación de la Mano en la recre
        {
            miPiloto.miAnimatorRecreativa.SetTrigger(DisparaIzquierdaHash);
        }
    }

    /// <summary>
    /// VolanteBool starts true, meaning no tracked pose is active. disparando marks a player shot
    /// fired through IniciarAnimacionDisparar.
    /// </summary>
    [HideInInspector]
    public bool VolanteBool = true, disparando;

    /// <summary>
    /// VolanteBool is true only when every tracked pose flag is false. Example: after FinCoger
    /// turns on PoseMartillo, it stays false until a reset clears that pose.
    /// </summary>
    void EnVolante()
    {
        VolanteBool = !DisparaIzquierdaBool && !DisparaDerechaBool && !DisparaAtrasBool && !DisparaDelanteBool
            && !PoseMartilloBool && !DispararArribaBool && !PoseLanzamisilesBool && !MartilloAtrasBool && !MartilloArribaBool &&
            !MartilloIzdaBool && !MartilloDchaBool && !MartilloAdelanteBool && !LanzarAtrasBool && !LanzarIzdaBool && !LanzarDchaBool &&
            !LanzarAdelanteBool && !CogerSueloBoolIzq && !CogerSueloBoolDer && !CogerSueloBool && !CogerArribaBool && !cogerBool && !beberBool;
    }
    /// <summary>
    /// ninguna means no direction. Switches with no case for it leave every direction pose off,
    /// except IniciarAnimacionDisparar, which treats it as forward.
    /// </summary>
    public enum DireccionLanzamientoPwUp { adelante, atras, dcha, izda, arriba, ninguna }
    /// <summary>
    /// Null until the first PonerPilotoAutomaticoParaLanzarConBoton;
    /// RestablecerPilotoAlLanzaConBoton does nothing while it is null.
    /// </summary>
    private GameObject helperPosicionAnteriorMano;
}
