/*
 * Sets up a race kart and keeps its driver, steering wheel and mirrors in step with the player's
 * camera and VR controls. Start waits for the circuit and spawns a Photon-networked driver under
 * the wheel. It then starts a coroutine that calls DeterminarEstadoKart every 0.1 s. That method
 * maps camera type and control scheme to an EstadoKart, and the Estado setter applies the mirrors,
 * IK targets, hand renderers and held-powerup visibility. Update copies the tracked head and hands
 * onto the driver's remote targets, adjusts offline AI stats from the player's position, respawns
 * a flipped kart and drives force feedback. Separate entry points strip the kart down into an
 * online ghost or a menu display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVP;
using IRDS.AI;

/// <summary>
/// MonoBehaviour on each kart root. It relies on fixed child paths such as WheelColliders/WheelFL,
/// colider/Box02, helper-conduccion, helper-rebufo and CameraViews, which Start and the online
/// setup look up by name.
/// </summary>
public class ConfiguracionKart : MonoBehaviour
{
    /// <summary>
    /// Visual and IK modes of the kart. The "Dios" values are chosen for the camara3d camera,
    /// "EnKart" for primeraPersona and "EnRecreativa" for recreativa. Within each camera type,
    /// Manos, Mando and ManoYMando match the dosManos, soloCabeza and unaMano control schemes.
    /// Non-player karts use ConduceIA.
    /// </summary>
    public enum EstadoKart
    {
        Desconocido,
        ConduceIA,
        ConduceJugadorDiosConManos,
        ConduceJugadorDiosConMando,
        ConduceJugadorDiosConManoYMando,
        ConduceJugadorConManosEnKart,
        ConduceJugadorConMandoEnKart,
        ConduceJugadorConManoYMandoEnKart,
        Menu,
        ConduceJugadorConManosEnRecreativa,
        ConduceJugadorConMandoEnRecreativa,
        ConduceJugadorConManoYMandoEnRecreativa
    }

    /// <summary>
    /// Sets every LOD level's screen-relative transition height to 0, so the group keeps the first
    /// level in use down to zero screen height. Requires meshes to carry a LODGroup.
    /// </summary>
    void CambiarLodSiElCocheEsMio()
    {
        LOD[] lo = meshes.GetComponent<LODGroup>().GetLODs();

        for (int i=0; i < lo.Length; i++)
        {
            lo[i].screenRelativeTransitionHeight = 0;
        }
    }


    /// <summary>
    /// Backing field for Estado. Start writes it directly as Desconocido, so the setter does not
    /// run there. DeterminarEstadoKart compares against it so the setter runs only when the
    /// computed state changes.
    /// </summary>
    EstadoKart estadoKart;
    /// <summary>
    /// Write-only property, and the setter does all the reconfiguring. It applies only what the new
    /// state's branch sets and never undoes work from the previous state, so the result depends on
    /// the order of state changes. A value with no branch, such as
    /// ConduceJugadorConManosEnRecreativa, is only stored and logged.
    /// </summary>
    EstadoKart Estado
	{
        set {
            estadoKart = value;
            if(Debugs.logs)
                Debug.Log(estadoKart);
            switch (estadoKart)
            {
                // Non-player, menu and unknown states always get the cheap mirrors and only set
                // the visual wheel's rotation range.
                case EstadoKart.Desconocido:
                case EstadoKart.ConduceIA:
                case EstadoKart.Menu:
                    PonerRetrovisoresSimples();
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    break;
                case EstadoKart.ConduceJugadorDiosConMando:
                    // In the god-camera and arcade states, complex mirrors need the quality
                    // setting and a platform other than iOS. The in-kart states further down check
                    // only the quality setting.
                    if (ManagerCalidad.Instance.retrovisoresBuenos && !(Config.plataforma == GameManager.PlataformaJuego.Ios))
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();


                    efectosVisuales.steeringWheel = tVolante;
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    // IK is switched on in this state but off in DiosConManoYMando. Both states
                    // then retarget the limbs differently.
                    piloto.ActivarLimbsIK(true);
                    // When a powerup is held, both local hands are hidden and the powerup shows
                    // only on the driver's remote right hand. If only cogiendoArriba is set, the
                    // inner block does nothing and the hands keep their previous state.
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno ||
                        GameManager.instance.configKartJugador.miColisionesCoche.cogiendoArriba)
                    {
                        if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                        {
                            GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
                            GameManager.instance.manoRaymanIzda.miRenderer.enabled = false;

                            GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            // For hammer-type powerups the left hands are skipped on every call in
                            // this state, both the local one and the remote one.
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);

                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }


                    }
                    else
                    {
                        
                        // Without a powerup, the local hands are hidden and the powerup visuals
                        // are switched off on local hands. The remote hands are switched off too,
                        // but only when the remote right hand exists, which guards both remote
                        // calls.
                        GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
                        GameManager.instance.manoRaymanIzda.miRenderer.enabled = false;
                        
                        GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                            GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                        {
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                    }
                    break;
                // One-hand-plus-controller with god camera. The remote hand named by
                // manoQueEstaAgarrandoPowerup shows the powerup. The opposite remote hand, and
                // both local hands, are switched off unless the powerup is of the hammer or
                // bazooka type.
                case EstadoKart.ConduceJugadorDiosConManoYMando:
                    if (ManagerCalidad.Instance.retrovisoresBuenos && !(Config.plataforma == GameManager.PlataformaJuego.Ios))
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();

                    efectosVisuales.steeringWheel = tVolante;
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    piloto.ActivarLimbsIK(false);
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                    {
                        if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
                        {
                            GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
                            GameManager.instance.manoRaymanIzda.miRenderer.enabled = false;
                            if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                            {
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                                if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano) && !Powerup.PowerupDelTipoBazoka(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                    GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            }
                        }
                        else
                        {
                            GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
                            GameManager.instance.manoRaymanIzda.miRenderer.enabled = false;
                            if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                            {
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                                if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano) && !Powerup.PowerupDelTipoBazoka(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                    GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            }
                        }
                        // Runs after either hand branch. For hammer or bazooka types the local
                        // hands are left alone; for any other held type both are told to hide it.
                        if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano) && !Powerup.PowerupDelTipoBazoka(GameManager.instance.movimientoManos.PowerupActualEnMano))
                            GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano) && !Powerup.PowerupDelTipoBazoka(GameManager.instance.movimientoManos.PowerupActualEnMano))
                            GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                    }
                    else
                    {
                        GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
                        GameManager.instance.manoRaymanIzda.miRenderer.enabled = false;
                        GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                            GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                        {
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                    }


                    // The head always follows the remote helper. The hand on the controller side
                    // follows its remote helper and the other grips the wheel target. For example,
                    // with modoZurdo the left hand tracks the remote and the right hand holds the
                    // wheel.
                    piloto.limbCabeza.solver.target = piloto.tHelperIKCabezaRemota;
                    if (Config.modoZurdo)
                    {
                        piloto.limbManoDcha.solver.target = piloto.targetIKParaManoVolanteDcha;
                        piloto.limbManoIzda.solver.target = piloto.tHelperIKManoRemotaIzda;
                    }
                    else
                    {
                        piloto.limbManoDcha.solver.target = piloto.tHelperIKManoRemotaDcha;
                        piloto.limbManoIzda.solver.target = piloto.targetIKParaManoVolanteIzda;
                    }
                    break;
                // With two tracked hands and the god camera, both local hands are visible and all
                // three limbs follow the remote helpers that Update fills each frame.
                case EstadoKart.ConduceJugadorDiosConManos:
                    if (ManagerCalidad.Instance.retrovisoresBuenos && !(Config.plataforma == GameManager.PlataformaJuego.Ios))
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();
                    
                    efectosVisuales.steeringWheel = tVolante;
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                    GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;
                    piloto.ActivarLimbsIK(true);
                    piloto.limbCabeza.solver.target = piloto.tHelperIKCabezaRemota;
                    piloto.limbManoDcha.solver.target = piloto.tHelperIKManoRemotaDcha;
                    piloto.limbManoIzda.solver.target = piloto.tHelperIKManoRemotaIzda;
                    break;
                // Arcade camera with a controller. The arcade driver model,
                // scriptVolanteDiosParaReferenciasRecreativa, has its head and hands aimed at the
                // player's real head and hand helpers, while this kart keeps the visual wheel.
                case EstadoKart.ConduceJugadorConMandoEnRecreativa:
                    if (ManagerCalidad.Instance.retrovisoresBuenos && !(Config.plataforma == GameManager.PlataformaJuego.Ios))
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();
                    
                    efectosVisuales.steeringWheel = tVolante;
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbCabeza.solver.target = GameManager.instance.tHelperIKCabeza;
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno ||
                        GameManager.instance.configKartJugador.miColisionesCoche.cogiendoArriba)
                    {
                        // The right arm's IK weight drops to 0 so the arm stops reaching for its
                        // target while holding. The IK restart coroutine runs only when the weight
                        // actually changed, so repeated setter calls in this state do not stack
                        // coroutines.
                        if (GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.IKPositionWeight!=0)
                        {
                            GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.IKPositionWeight = 0;
                            StartCoroutine(piloto.ApagarYEncenderIKDebidoABug(true, true));
                        }

                        // The local right hand is reparented to the arcade body's hand helper, or
                        // to movimientoManos.tHelperManoDcha without VR. Its local position and
                        // rotation are then zeroed so it sits exactly on that helper.
                        Transform tPadreMano = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.helperManoCuerpo;
                        if (Config.juegoSinVR)
                            tPadreMano = GameManager.instance.movimientoManos.tHelperManoDcha;
                        GameManager.instance.manoRaymanDcha.transform.SetParent(tPadreMano);
                        GameManager.instance.manoRaymanDcha.transform.localPosition = new Vector3(0, 0, 0);
                        GameManager.instance.manoRaymanDcha.transform.localEulerAngles = new Vector3(0, 0, 0);
                        GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                        GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;

                        if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                        {
                            // Hammer and bazooka types are hidden on both local hands. Any other
                            // type shows on the local right hand only. In every case the remote
                            // right hand shows it.
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano) && !Powerup.PowerupDelTipoBazoka(GameManager.instance.movimientoManos.PowerupActualEnMano))
                            {
                                GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                                GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            }
                            else
                            {
                                GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                                GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            }
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                    }
                    else
                    {
                        // Back to driving: the right arm's IK weight returns to 1, with the same
                        // one-shot restart. Both local hands show again without any powerup.
                        if (GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.IKPositionWeight != 1)
                        {
                            GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.IKPositionWeight = 1;
                            StartCoroutine(piloto.ApagarYEncenderIKDebidoABug(true, true));
                        }
                        GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                        GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                        GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                        GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;
                        
                        GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                        {
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                    }
                    break;
                // Arcade camera with one hand plus controller. The arcade model gets the real head
                // and hand targets. The kart's own driver gets IK with its head on the remote
                // helper.
                case EstadoKart.ConduceJugadorConManoYMandoEnRecreativa:
                    if (ManagerCalidad.Instance.retrovisoresBuenos && !(Config.plataforma == GameManager.PlataformaJuego.Ios))
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();

                    efectosVisuales.steeringWheel = tVolante;
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbCabeza.solver.target = GameManager.instance.tHelperIKCabeza;
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                    piloto.ActivarLimbsIK(true);
                    piloto.limbCabeza.solver.target = piloto.tHelperIKCabezaRemota;
                    if (Config.modoZurdo)
                    {
                        // When steering comes from controller rotation, both hands follow remote
                        // helpers and the off-side remote hand is made visible. Otherwise the
                        // off-side hand holds the wheel target. Left-handed mode mirrors which
                        // side is which.
                        if (Config.giroDetectadoPorRotacionDelMando)
                        {
                            piloto.limbManoDcha.solver.target = piloto.tHelperIKManoRemotaDcha;
                            piloto.limbManoIzda.solver.target = piloto.tHelperIKManoRemotaIzda;
                            piloto.raymanManoRemotaDcha.miRenderer.enabled = true;
                        }
                        else
                        {
                            piloto.limbManoIzda.solver.target = piloto.tHelperIKManoRemotaIzda;
                            piloto.limbManoDcha.solver.target = piloto.targetIKParaManoVolanteDcha;
                        }
                    }
                    else
                    {
                        if (Config.giroDetectadoPorRotacionDelMando)
                        {
                            piloto.limbManoDcha.solver.target = piloto.tHelperIKManoRemotaDcha;
                            piloto.limbManoIzda.solver.target = piloto.tHelperIKManoRemotaIzda;
                            piloto.raymanManoRemotaIzda.miRenderer.enabled = true;
                        }
                        else
                        {
                            piloto.limbManoDcha.solver.target = piloto.tHelperIKManoRemotaDcha;
                            piloto.limbManoIzda.solver.target = piloto.targetIKParaManoVolanteIzda;
                        }
                    }
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                    GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                    GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                    GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;

                    // In left-handed mode the held powerup is shown on the left local and remote
                    // hands, otherwise on the right ones. For non-hammer types the other side is
                    // switched off. With nothing held, all four hands are switched off, the remote
                    // ones only if the remote right hand exists.
                    if (Config.modoZurdo)
                    {
                        if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                        {
                            GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                        else
                        {
                            GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                            {
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            }
                        }
                    }
                    else
                    {
                        if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                        {
                            GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                        else
                        {
                            GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                            {
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            }
                        }
                    }


                    
                    break;
    

                // First person with two tracked hands. The visual wheel is detached from the
                // effects (null and 0 degrees). The driver's head and hands aim at the player's
                // real head and hand helpers, so the body copies the tracked player. The remote
                // hand renderers of the player's kart are hidden.
                case EstadoKart.ConduceJugadorConManosEnKart:
                    if (ManagerCalidad.Instance.retrovisoresBuenos)
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();
                    efectosVisuales.steeringWheel = null;
                    efectosVisuales.degreesOfRotation = 0;
                    if (piloto != null)
                    {
                        piloto.limbCabeza.solver.target = GameManager.instance.tHelperIKCabeza;
                        piloto.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                        piloto.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                    }
                    
                    GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                    GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;
                    
                    
                    GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = false;
                    GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
                    
                break;
                // First person with a controller. The visual wheel used is GameManager's
                // tVolanteVisualDios. The driver's head follows the player only in VR; without VR
                // the head limb is disabled.
                case EstadoKart.ConduceJugadorConMandoEnKart:
                    if (ManagerCalidad.Instance.retrovisoresBuenos)
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();
                    efectosVisuales.steeringWheel = GameManager.instance.tVolanteVisualDios;
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    if (piloto != null)
                    {
                        if (!Config.juegoSinVR)
                        {
                            piloto.limbCabeza.enabled = true;
                            piloto.limbCabeza.solver.target = GameManager.instance.tHelperIKCabeza;
                        }
                        else
                        {
                            piloto.limbCabeza.enabled = false;
                        }
                        piloto.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                        piloto.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                        // piloto.apagar holds the running IK restart coroutine. It is started only
                        // while that handle is null, so re-entering this state does not start a
                        // second one.
                        if (piloto.apagar == null)
                            piloto.apagar = StartCoroutine(piloto.ApagarYEncenderIKDebidoABug(true, true));
                    }



                    // Holding a powerup, or cogiendoArriba, swaps which hands are seen: the remote
                    // right hand and the local left hand are visible, and the local right hand and
                    // the wheel-gripping hand objects are hidden. A held powerup is then shown
                    // only on the remote right hand.
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno ||
                        GameManager.instance.configKartJugador.miColisionesCoche.cogiendoArriba)
                    {
                        piloto.tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = true;
                        piloto.tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
                        if (piloto.RendererDeManoQueAgarraVolanteIzquierda != null)
                            piloto.RendererDeManoQueAgarraVolanteIzquierda.SetActive(false);
                        if (piloto.RendererDeManoQueAgarraVolanteDerecha != null)
                            piloto.RendererDeManoQueAgarraVolanteDerecha.SetActive(false);
                        
                        GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
                        GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;

                        if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                        {
                            GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);

                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                            if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                    }
                    else
                    {
                        // Driving normally: remote hands and wheel-gripping hands are hidden and
                        // the local hands are shown. The powerup switch-off block runs twice with
                        // the same arguments, so the end state is the same as running it once.
                        piloto.tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = false;
                        piloto.tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
                        if (piloto.RendererDeManoQueAgarraVolanteIzquierda != null)
                            piloto.RendererDeManoQueAgarraVolanteIzquierda.SetActive(false);
                        if (piloto.RendererDeManoQueAgarraVolanteDerecha != null)
                            piloto.RendererDeManoQueAgarraVolanteDerecha.SetActive(false);
                        
                        GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                        GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;

                        GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                        {
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                        GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                        {
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                        }
                    }
                    break;
                // First person with one hand plus controller: same wheel and IK setup as the
                // controller state, with the head limb always enabled. Only a held non-hammer
                // powerup is switched off on all hands; a hammer is left as it is.
                case EstadoKart.ConduceJugadorConManoYMandoEnKart:
                    if (ManagerCalidad.Instance.retrovisoresBuenos)
                        PonerRetrovisoresComplejos();
                    else
                        PonerRetrovisoresSimples();

                    efectosVisuales.steeringWheel = GameManager.instance.tVolanteVisualDios;
                    efectosVisuales.degreesOfRotation = giroVolanteVisual;
                    if (piloto != null)
                    {
                        piloto.limbCabeza.enabled = true;
                        piloto.limbCabeza.solver.target = GameManager.instance.tHelperIKCabeza;
                        piloto.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                        piloto.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                        if (piloto.apagar == null)
                            piloto.apagar = StartCoroutine(piloto.ApagarYEncenderIKDebidoABug(true, true));
                    }
                    piloto.tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = false;
                    piloto.tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
                    
                    GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                    GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;
                    
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                    {
                        if (!Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                        {
                            GameManager.instance.manoRaymanDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            GameManager.instance.manoRaymanIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            if (GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha)
                            {
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                                GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.EncenderApagarPowerupQueToca(GameManager.instance.movimientoManos.PowerupActualEnMano, false);
                            }
                        }
                    }
                    piloto.RendererDeManoQueAgarraVolanteIzquierda.SetActive(false);
                    piloto.RendererDeManoQueAgarraVolanteDerecha.SetActive(false);
                    break;
            }
        }
	}

    /// <summary>
    /// When true, Start replaces renderersRuedas with CochePhoton's wheel renderers two frames
    /// after setup.
    /// </summary>
    public bool deboGestionarVisibilidadRuedas = true;
    [HideInInspector]
    public int idCocheTouringKarts = -1;

    /// <summary>
    /// Wheel colliders in the order FL, FR, RL, RR. They are filled by path in Start and again in
    /// DefinirEstadoDelCocheParaPartidaOnline.
    /// </summary>
    [HideInInspector] public WheelCollider[] collidersRuedas = new WheelCollider[4];
    /// <summary>
    /// Eight slots. In ApagarEncenderRenderersRuedasCoche the first four non-null entries also
    /// toggle their child renderers.
    /// </summary>
    public MeshRenderer[] renderersRuedas = new MeshRenderer[8];

    /// <summary>
    /// Filled only when soyKart, in the order FL, FR, RL, RR, from the Lines children of the body.
    /// </summary>
    [HideInInspector]public LineRenderer[] lineRenderersKart = new LineRenderer[4];
    public bool soyKart;
    public GameObject prefabPiloto;
    /// <summary>
    /// Steering wheel transform. Its first child is the visible wheel mesh that
    /// OcultarVisualmenteVolante and MostrarVisualmenteVolante toggle. Helpers and the spawned
    /// driver are parented under it.
    /// </summary>
    public Transform tVolante;
    [HideInInspector]
    public Piloto piloto;
    [HideInInspector]
    private Transform tRefMarioneta;
    [HideInInspector]
    public bool soyJugador;
    [HideInInspector]
    public bool cocheReservadoParaJugador;
    public MeshRenderer[] renderersCarroceria;
    /// <summary>
    /// Root of the body meshes. Start records its local position, mirror renderers are found under
    /// its LOD0 and LOD1 children, and CambiarLodSiElCocheEsMio reads its LODGroup.
    /// </summary>
    public Transform meshes;

    /// <summary>
    /// When true, Start skips waiting for the circuit and spawning the driver, and only computes
    /// the state once.
    /// </summary>
    public bool estoyEnMenu;
    
    /// <summary>
    /// Base offset for the remote right hand on PS4. Update adds 0.3 times piloto.volanteActual
    /// along x, so a full right turn of 1 gives (0.5, 0.2, 0).
    /// </summary>
    Vector3 offsetDeManoRemotaParaPlay = new Vector3(0.2f, 0.2f, 0);


    public MonoBehaviour [] scripts_iRDS_EDYs;
    [HideInInspector]
    public Rigidbody miRigidBody;
    public VehicleVisualEffects efectosVisuales;

    [HideInInspector]
    public ColisionesCoche miColisionesCoche;
    public RigidbodyPause rigidbodyPause;
    public VehicleTireEffects creadorDeParticulasEnLasRuedas;

    /// <summary>
    /// Mirror camera group found in Start. The simple-mirror path disables it and the
    /// complex-mirror path enables it.
    /// </summary>
    GameObject camarasRetrovisores;
    [HideInInspector] public float modificadorStatsTurboSegunDificultad = 1f;
    /// <summary>
    /// Starts at -10, so the first AI stat adjustment comes after about 13 seconds of racing, from
    /// -10 up past 3. Later ones come every 3 seconds.
    /// </summary>
    float tiempoActualizacionDeStatsIA=-10;

    /// <summary>
    /// The FrontBumper camera view point, found by path in Start.
    /// </summary>
    [HideInInspector]
    public Transform tPuntoCamaraiRDS;
    /// <summary>
    /// Hand-held powerup visuals. DimeObjetoVisualPowerupActualEnMano returns them and
    /// ApagarObjetitosPowerups hides them.
    /// </summary>
    [HideInInspector]
    public Transform tLataMano;
    [HideInInspector]
    public Transform tEscudoMano;
    [HideInInspector]
    public Transform tPocimaMiniMano;
    [HideInInspector]
    public Transform tPocimaMaxiMano;
    [HideInInspector]
    public Transform tGallinaMano;
    [HideInInspector]
    public Transform tPlatanoMano;
    [HideInInspector]
    public Transform tMartilloMano;
    [HideInInspector]
    public Transform tBazokaMano;
    [HideInInspector]
    public Transform tTochoMano;
    [HideInInspector]
    public Transform tHieloMano;
    /// <summary>
    /// Empty helper created in Start, 2 units above the kart origin with its rotation reset.
    /// </summary>
    [HideInInspector]
    public Transform tPuntoAtaqueMartilloIA;

    /// <summary>
    /// The chassis box collider found at colider/Box02 in Start.
    /// </summary>
    [HideInInspector]
    public Collider colliderDelChasis;

    /// <summary>
    /// Set after the kart state is first set up and before Start's final two-frame wait.
    /// </summary>
    [HideInInspector]
    public bool startTerminado;

    /// <summary>
    /// Frame counter. Update returns early for the first 60 frames before doing any work.
    /// </summary>
    private int ticksDeEsperaParaQueIKSeInicializeCorrectamente = 0;
   /// <summary>
   /// Role of the kart in a network race, applied once by DefinirEstadoDelCocheParaPartidaOnline.
   /// </summary>
   public enum EstadoKartEnPartidaOnline {cocheOffline, cocheMasterClientOwned, cocheMasterClientTakeOver, cocheClientOwned, cocheClient };
    public EstadoKartEnPartidaOnline estadoCocheEnPartidaOnline = EstadoKartEnPartidaOnline.cocheOffline;

    public GameObject[] camarasIRDS;

    public bool tengoCarroceria2;
    public int indiceCarroceria1;
    public int indiceCarroceria2;
    public int indiceInterior;
    public GameObject holoDerecho;
    public GameObject holoIzquierdo;
    public GameObject holoMandatorio;
    public GameObject holoBotones;
    public GameObject luzHolograma;
    public GameObject luzBotones;
    public Material[] holoEncendido;
    public Material[] holoApagado;
    public GameObject helperPowerups;
    public Material[] hazEncendido;
    public Material[] hazApagado;

    /// <summary>
    /// Fetched lazily in Start only if still null.
    /// </summary>
    PhotonView m_PhotonView;
    /// <summary>
    /// Local position of meshes as recorded in Start. tCarroceria holds the same transform.
    /// </summary>
    Vector3 posicionInicialCarroceria;
    Transform tCarroceria;

    /// <summary>
    /// Coroutine Start. It caches components and child references, places helpers relative to the
    /// wheel, and outside the menu waits for the circuit before spawning the driver and tuning the
    /// controller. It then starts the state poll, marks startTerminado, waits two frames and copies
    /// data to CochePhoton.
    /// </summary>
    [HideInInspector]
    System.Collections.IEnumerator Start()
    {
        posicionInicialCarroceria = meshes.localPosition;
        tCarroceria = meshes;
        miRigidBody = GetComponent<Rigidbody>();
        
        camarasRetrovisores = transform.Find("RotadorParaAnimacionesCarroceria/Retrovisores").gameObject;

        //Buscamos Line renderers Solo Kart
        if (soyKart)
        {
            lineRenderersKart[0] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/FL").GetComponent<LineRenderer>();
            lineRenderersKart[1] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/FR").GetComponent<LineRenderer>();
            lineRenderersKart[2] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/RL").GetComponent<LineRenderer>();
            lineRenderersKart[3] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/RR").GetComponent<LineRenderer>();
        }
        
        //buscamos Colliders de ruedas
        collidersRuedas[0] = transform.Find("WheelColliders/WheelFL").GetComponent<WheelCollider>();
        collidersRuedas[1] = transform.Find("WheelColliders/WheelFR").GetComponent<WheelCollider>();
        collidersRuedas[2] = transform.Find("WheelColliders/WheelRL").GetComponent<WheelCollider>();
        collidersRuedas[3] = transform.Find("WheelColliders/WheelRR").GetComponent<WheelCollider>();

        miColisionesCoche = GetComponent<ColisionesCoche>();
        colliderDelChasis = transform.Find("colider/Box02").GetComponent<Collider>();
        // Each helper is first parented to the wheel so GameManager's offset is expressed in the
        // wheel's local space. It is then moved to the wheel's parent while keeping its world
        // pose. The sibling indices 0 and 1 put conducción first and rebufo second among the
        // children.
        Transform hConduccion = transform.Find("helper-conduccion");
        hConduccion.SetParent(tVolante);
        hConduccion.localPosition = GameManager.instance.offsetHelperConducionRespectoVolante;
        hConduccion.SetParent(tVolante.parent);
        hConduccion.SetSiblingIndex(0);
        Transform hRebufo = transform.Find("helper-rebufo");
        hRebufo.SetParent(tVolante);
        hRebufo.localPosition = GameManager.instance.offsetHelperRebufoRespectoVolante;
        hRebufo.SetParent(tVolante.parent);
        hRebufo.SetSiblingIndex(1);

        m_VehicelCtl = GetComponent<VehicleController>();
        // Assigned directly rather than through Estado, so no mirrors or IK are set here and the
        // first DeterminarEstadoKart call sees a change.
        estadoKart = EstadoKart.Desconocido;


        //IA
        GameObject o = new GameObject();
        tPuntoAtaqueMartilloIA = o.transform;
        tPuntoAtaqueMartilloIA.name = "helper-ataqueIAMartillo";
        tPuntoAtaqueMartilloIA.transform.SetParent(transform);
        tPuntoAtaqueMartilloIA.transform.localRotation = Quaternion.identity;
        tPuntoAtaqueMartilloIA.transform.localPosition = new Vector3(0f, 2f, 0f);
        tPuntoAtaqueMartilloIA.transform.localScale = new Vector3(1, 1, 1);
        // helper-anclar sits at the wheel's origin with no rotation and unit scale.
        // ColocarmeVolanteDios later finds it by name and hangs GameManager's wheel from it.
        GameObject hijo = new GameObject();
        hijo.name = "helper-anclar";
        hijo.transform.SetParent(tVolante);
        hijo.transform.localRotation = Quaternion.identity;
        hijo.transform.localPosition = Vector3.zero;
        hijo.transform.localScale = new Vector3(1, 1, 1);

        // ref-marioneta is placed exactly on the wheel mesh, moved to the wheel's parent with its
        // world pose kept, and has its local x rotation zeroed. Only the wheel mesh's yaw and roll
        // relative to that parent remain.
        o = new GameObject();
        o.name = "ref-marioneta";
        o.transform.SetParent(tVolante.GetChild(0));
        o.transform.localRotation = Quaternion.identity;
        o.transform.localPosition = Vector3.zero;
        o.transform.localScale = new Vector3(1, 1, 1);
        o.transform.SetParent(tVolante.parent);
        Vector3 euler = o.transform.localRotation.eulerAngles;
        euler.x = 0;
        o.transform.localEulerAngles = euler;
        tRefMarioneta = o.transform;

        tPuntoCamaraiRDS = transform.Find("CameraViews/FrontBumper");

        if (!estoyEnMenu)
        {
            // Polls every 0.1 s until GameManager reports the circuit is initialised, because the
            // driver spawn and the player checks read circuit-dependent GameManager data.
            var espera = WaitsForCorutines.dameEspera(0.1f);
            while (!GameManager.instance.inicializacionCircuitoOK)
            {
                yield return espera;
            }


            efectosVisuales = GetComponent<EVP.VehicleVisualEffects>();


            // The master client never takes this branch, so soyJugador stays at its current value
            // there.
            if (!PhotonNetwork.isMasterClient && GameManager.instance.tJugador.gameObject == gameObject)
                    soyJugador = true;
                GameObject nGO;
                if (soyJugador)
                {
                    // The player kart gets the pivotPiloto_v3 driver and other karts get
                    // pivotPiloto_IA. For non-player karts in non-VR play, the Box001 child of the
                    // wheel mesh is destroyed.
                    nGO = PhotonNetwork.Instantiate("pivotPiloto_v3", Vector3.zero, Quaternion.identity, 0);
                }
                else
                {
                    nGO = PhotonNetwork.Instantiate("pivotPiloto_IA", Vector3.zero, Quaternion.identity, 0);
                    if (Config.juegoSinVR)
                        Destroy(tVolante.GetChild(0).transform.Find("Box001").gameObject);
                }

                // The driver hangs from the wheel using Piloto's fixed scale, position and
                // rotation constants. It is then linked back to this kart's transform,
                // CochePhoton, PhotonView id and this component.
                nGO.transform.SetParent(tVolante);
                nGO.transform.localScale = Piloto.kEscalaPilotoHijoVolante;
                nGO.transform.localPosition = Piloto.kPosicionLocalPilotoHijoVolante;
                nGO.transform.localRotation = Piloto.kRotacionLocalPilotoHijoVolante;
                            
                piloto = nGO.GetComponent<Piloto>();
                piloto.tCocheAsociado = transform;
                piloto.cochePhotonAsociado = GetComponent<CochePhoton>();
                piloto.idPhotonViewCocheAsociadoQueSabeOwner = transform.GetComponent<PhotonView>().viewID;
                piloto.miConfigKart = this;

                if (m_PhotonView == null)
                    m_PhotonView = GetComponent<PhotonView>();


                if (soyJugador)
                {
                    // The components are disabled before they are destroyed, because Destroy only
                    // takes effect at the end of the frame. Disabling stops them from running for
                    // the rest of the frame.
                    GetComponent<IRDSCarControllInputEdys>().enabled = false;
                    GetComponent<EVP.VehicleStandardInput>().enabled = false;
                    Destroy(GetComponent<IRDSCarControllInputEdys>());
                    Destroy(GetComponent<EVP.VehicleStandardInput>());
                }
                

                if (soyJugador)
                {
                    
                    GetComponent<EVP.VehicleController>().brakeInput = 0;
                    GetComponent<EVP.VehicleController>().handbrakeInput = 0;
                    rigidbodyPause = GetComponent<EVP.RigidbodyPause>();
                    creadorDeParticulasEnLasRuedas = GetComponent<EVP.VehicleTireEffects>();

                    // The player's controller limits come from the velocidadTotal, motorTotal,
                    // frenosTotal and pesoTotal values, with tire friction 2.8. AI karts get 3
                    // instead and may start frozen when the debug flag is set.
                    EVP.VehicleController vv_ = GetComponent<EVP.VehicleController>();
                    vv_.maxSpeedForward = m_VehicelCtl.velocidadTotal;
                    vv_.maxDriveForce = m_VehicelCtl.motorTotal;
                    vv_.maxBrakeForce = m_VehicelCtl.frenosTotal;
                    vv_.tireFriction = 2.8f;
                    vv_.GetComponent<Rigidbody>().mass = m_VehicelCtl.pesoTotal;
                }
                else
                {
                    m_VehicelCtl.tireFriction = 3f;
                    if (Debugs.kCongelarIAAlEmpezar)
                    {
                        m_VehicelCtl.enabled = false;
                    }
                }
                // On level 2 friction is scaled by 0.9, so 2.8 becomes 2.52 for the player and 3
                // becomes 2.7 for AI.
                AjustarTireFrictionSegunNivel();
                
                // Outside the menu the state keeps being re-evaluated by the poll. The menu path
                // computes it only once.
                StartCoroutine(CorutinaDeterminarMiEstado());
            }
        else
            DeterminarEstadoKart();
        
        startTerminado = true;

        // In an online race, a non-master client still waiting for players tells the others its
        // kart is ready.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && !PhotonNetwork.isMasterClient && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera)
        {
            GetComponent<CochePhoton>().EnviarComunicarQueCocheEstaPreparado();
        }

        
        // Waits two frames before reading CochePhoton's wheel renderers and passing it soyJugador.
        yield return null;
        yield return null;
        if (deboGestionarVisibilidadRuedas)
        {
            renderersRuedas = GetComponent<CochePhoton>().renderersRuedas;
        }

        GetComponent<CochePhoton>().soyJugador = soyJugador;


        // The LightProbeProxyVolume component is removed on PS4.
        if (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4)
            Destroy(GetComponent<LightProbeProxyVolume>());
    }
	
    /// <summary>
    /// Scales the controller's current friction, so it must run after the player or AI friction has
    /// been set in Start.
    /// </summary>
    void AjustarTireFrictionSegunNivel()
    {
        if (GameManager.instance.DimeElNumerDelNivel() == 2)
            m_VehicelCtl.tireFriction = m_VehicelCtl.tireFriction * 0.9f;
    }

    [HideInInspector]
    public VehicleController m_VehicelCtl;
    /// <summary>
    /// Runs every frame after a 60-frame warm-up. Offline AI karts rebalance their stats. For the
    /// player kart only, it copies the real head and hands onto the driver's remote targets,
    /// watches for a roll-over and sends force feedback.
    /// </summary>
    private void Update()
    {
        if (ticksDeEsperaParaQueIKSeInicializeCorrectamente < 60)
        {
            ticksDeEsperaParaQueIKSeInicializeCorrectamente++;
            return;
        }
        int posicion;
         // Stat balancing runs only for non-player karts, outside online races, while the race is
         // on. Each AI kart keeps its own timer and last position.
         if (!soyJugador && Config.modoDeJuego != Config.ModosDeJuego.carreraOnline && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera)
        {

            if (tiempoActualizacionDeStatsIA > 3)
            {
                // The player's race position is shifted by difficulty (+2 on normal, +1 on hard)
                // and capped at 8. For example, the player in 1st on normal gives 3.
                posicion = GameManager.instance.miCochePhoton.posicion;
                if (Config.dificultadIA == Config.DIFICULTAD_NORMAl)
                    posicion += 2;
                if (Config.dificultadIA == Config.DIFICULTAD_DIFICIL)
                    posicion += 1;

                if (posicion > 8)
                    posicion = 8;

                // Stats are recalculated only when the shifted position changes. For positions 1
                // to 8 the result equals statsInicio + 7 × (3 − posicion): 1 gives +14, 3 gives no
                // change and 8 gives −35. A position of 0 or less leaves statsInicio unchanged.
                if (estadoJugadorPosicion != posicion)
                {
                    float nStats = statsInicio;
                    float gradoImportancia = 7;

                   
                    
                    if (posicion == 1)
                        nStats += gradoImportancia * 2;
                    if (posicion == 2)
                        nStats += gradoImportancia * 1f;
                    
                    if (posicion == 4)
                        nStats -= gradoImportancia * 1f;
                    if (posicion == 5)
                        nStats -= gradoImportancia * 2f;
                    if (posicion == 6)
                        nStats -= gradoImportancia * 3f;
                    if (posicion == 7)
                        nStats -= gradoImportancia * 4f;
                    if (posicion == 8)
                        nStats -= gradoImportancia * 5f;

                    estadoJugadorPosicion = posicion;
                    GameManager.instance.gestorMejoras.ActualizarIndiceMejorasParaEstaDificultad(miColisionesCoche.m_cochePhoton.miTipoDeCoche, nStats, this);
                    GameManager.instance.gestorMejoras.ActualizarStats(miColisionesCoche);

                }
                // The timer resets after every check, even when nothing changed, so the next check
                // comes three seconds later.
                tiempoActualizacionDeStatsIA = 0f;
            }
            tiempoActualizacionDeStatsIA += Time.deltaTime;
        }
        
        

        // Everything below applies only to the player's kart and stops once the podium black
        // screen is done.
        if (!soyJugador || GameManager.instance.enPodioYHechoCamaraNegra)
            return;

        //ponemos los referenciales del volante imaginario y sus manos y cabeza
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa ||
            GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
        {
            Transform refVolanteReal = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.tRefMarioneta;
            Transform refVolanteDios = tRefMarioneta;

            Vector3 posicionRelativa = refVolanteReal.InverseTransformPoint(GameManager.instance.tCabeza.position);
            piloto.tCabezaRemota.localPosition = refVolanteDios.localPosition + posicionRelativa * 1.5f;

            // The right hand is not copied when the driver was launched with buttons or the
            // control type is head only. The left hand below is copied in every case.
            if (!GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
            {
                if (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
                {
                    posicionRelativa = refVolanteReal.InverseTransformPoint(GameManager.instance.manoRaymanDcha.transform.position);
                    piloto.tManoRemotaDcha.localPosition = refVolanteDios.localPosition + posicionRelativa * 1.5f;
                    if (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4)
                    {
                        Vector3 nuevoOffsetDeManoRemotaParaPlay = offsetDeManoRemotaParaPlay + Vector3.right * piloto.volanteActual * 0.3f;
                        piloto.tManoRemotaDcha.localPosition += nuevoOffsetDeManoRemotaParaPlay;
                    }
                }
                
            }
            posicionRelativa = refVolanteReal.InverseTransformPoint(GameManager.instance.manoRaymanIzda.transform.position);
            piloto.tManoRemotaIzda.localPosition = refVolanteDios.localPosition + posicionRelativa * 1.5f;

            // The head rotation is copied and then yawed by CamaraManager's stored head y angle,
            // so the driver faces the same way after a recentre.
            piloto.tCabezaRemota.localRotation = GameManager.instance.tCabeza.localRotation;
            Vector3  euler = piloto.tCabezaRemota.localEulerAngles;
            euler.y += CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar;
            piloto.tCabezaRemota.localEulerAngles = euler;
            if (!GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
            {
                if (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
                {
                    // Without a tracker, the right hand takes the sensor parent's rotation plus
                    // the same yaw correction. With a tracker, it takes parent times local sensor
                    // rotation and no yaw correction.
                    if(!Config.hayTracker)
                        piloto.tManoRemotaDcha.localRotation = GameManager.instance.tSensorCorregidoManoDcha.parent.localRotation;
                    else
                        piloto.tManoRemotaDcha.localRotation = GameManager.instance.tSensorCorregidoManoDcha.parent.localRotation*GameManager.instance.tSensorCorregidoManoDcha.localRotation;

                    euler = piloto.tManoRemotaDcha.localEulerAngles;
                    if (!Config.hayTracker)
                    {
                        euler.y += CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar;
                        piloto.tManoRemotaDcha.localEulerAngles = euler;
                    }
                    
                }
                
            }
            
            piloto.tManoRemotaIzda.localRotation = GameManager.instance.tSensorCorregidoManoIzda.parent.localRotation;
            euler = piloto.tManoRemotaIzda.localEulerAngles;
            euler.y += CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar;
            piloto.tManoRemotaIzda.localEulerAngles = euler;
        }
        else
        {
           
            Transform refVolanteReal = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.tRefMarioneta;
            Transform refVolanteDios = tRefMarioneta;
            
            Vector3 posicionRelativa = refVolanteReal.InverseTransformPoint(GameManager.instance.tCabeza.position);
            piloto.tCabezaRemota.localPosition = refVolanteDios.localPosition + posicionRelativa * 1.5f; 
            
            piloto.tCabezaRemota.localRotation = GameManager.instance.tCabeza.localRotation;
            Vector3 euler = piloto.tCabezaRemota.localEulerAngles;
            euler.y += CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar;
            piloto.tCabezaRemota.localEulerAngles = euler;
        }

        //Caida de kart y respawn
        if (transform.eulerAngles.z > 120 &&
            transform.eulerAngles.z < 240 ||
            transform.eulerAngles.z < -120 &&
            transform.eulerAngles.z > -240)
        {
            segundosBocaAbajo += Time.deltaTime;

            if (segundosBocaAbajo > 1f)
            {
                segundosBocaAbajo = 0;
                miColisionesCoche.HacerRespawnEnNSegundosSiEsNecesario(0);
            }

        }
        else
        {
            segundosBocaAbajo = 0;
        }

        // Force feedback uses a fixed speed of 60 during the points turbo, otherwise the real
        // speed. The rotation term is yaw rate × 0.02 × speed, so 1 rad/s at 20 m/s sends 0.4.
        float velocidadJoystick;
        if (miColisionesCoche.m_cochePhoton.estoyEnTurboDePuntos)
        {
            velocidadJoystick = 60f;
        }
        else
        {
            velocidadJoystick = miRigidBody.velocity.magnitude;
        }
        GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.angularVelocity, miRigidBody.angularVelocity.y * 0.02f * miRigidBody.velocity.magnitude, velocidadJoystick);
        
    }
    
    /// <summary>
    /// Seconds spent upside down. It returns to 0 on recovery or after a respawn request.
    /// </summary>
    float segundosBocaAbajo;
    /// <summary>
    /// Last shifted player position used for AI stats. It starts at 0, so the first check with a
    /// position of 1 or more recalculates.
    /// </summary>
    int estadoJugadorPosicion;



    /// <summary>
    /// Toggles a car's wheel renderers unless it is the Delorean. Index i counts only non-null
    /// renderers, so the first four existing ones also toggle all their child renderers. For karts,
    /// every non-null wheel toggles all line renderers again, which gives the same result as doing
    /// it once.
    /// </summary>
    public static void ApagarEncenderRenderersRuedasCoche(
        LineRenderer[] lineRenderersKart, MeshRenderer[] renderersRuedas,
        bool soyDelorean, bool soyKart, bool encendido)
    {
        int i = 0;
        if (!soyDelorean)
        {
            foreach (MeshRenderer r in renderersRuedas)
            {
                if (r)
                {
                    r.enabled = encendido;
                    if (i < 4)
                        foreach (MeshRenderer rr in r.transform.GetComponentsInChildren<MeshRenderer>())
                            rr.enabled = encendido;
                    if (soyKart)
                    {
                        foreach (LineRenderer l in lineRenderersKart)
                        {
                            l.enabled = encendido;
                        }
                    }
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Hides the wheel's first child, the visible wheel mesh. DeterminarEstadoKart calls it on
    /// every poll in first person.
    /// </summary>
    void OcultarVisualmenteVolante()
    {
        tVolante.GetChild(0).gameObject.SetActive(false);
    }

    void MostrarVisualmenteVolante()
    {
        tVolante.GetChild(0).gameObject.SetActive(true);
    }

   
    /// <summary>
    /// Destroys every T found on this object and its children. GetComponentsInChildren skips
    /// inactive objects by default.
    /// </summary>
    void DestruirObjetosDelTipo<T>()  where T : Component
    {
        foreach (T o in transform.GetComponentsInChildren<T>())
            Destroy(o);
    }


    /// <summary>
    /// Turns a spawned car into a static display model. Non-Delorean cars get their wheels set
    /// through the menu's upgrade manager, or the game's if there is no menu. The true/false
    /// argument marks the right-side wheels, and the last flag is true for car types above 19.
    /// </summary>
    public void DestruirObjetosNoNecesariosParaMenu()
    {
        CochePhoton cp = GetComponent<CochePhoton>();

        if(cp.miTipoDeCoche != Coches.Delorean)
        {
            Transform rueda1 = transform.Find("Ruedas/SCTire_RL");
            Transform rueda2 = transform.Find("Ruedas/SCTire_RR");
            Transform rueda3 = transform.Find("Ruedas/SCTire_FL");
            Transform rueda4 = transform.Find("Ruedas/SCTire_FR");

            GestorMejorasTaller gestor = ManagerMenu.instance? ManagerMenu.instance.gestorMejorasTaller:null;
            if (gestor == null)
                gestor = GameManager.instance.gestorMejoras;
            gestor.PonmeMiRueda(cp.miTipoDeCoche.ToString(), false, rueda3, true, (int)cp.miTipoDeCoche > 19);
            gestor.PonmeMiRueda(cp.miTipoDeCoche.ToString(), true, rueda2, true, (int)cp.miTipoDeCoche > 19);
            gestor.PonmeMiRueda(cp.miTipoDeCoche.ToString(), true, rueda4, true, (int)cp.miTipoDeCoche > 19);
            gestor.PonmeMiRueda(cp.miTipoDeCoche.ToString(), false, rueda1, true, (int)cp.miTipoDeCoche > 19);
        }

        // All AI, input, effects, network and damage components are removed. The rigidbody keeps
        // only vertical movement, with rotation and x/z position frozen. Destroying this component
        // is deferred, so the Find calls after it still run.
        Destroy(GetComponent<IRDSCarControllerAI>());
        Destroy(GetComponent<IRDSNavigateTWaypoints>());
        Destroy(GetComponent<IRDSCarControllInput>());
        Destroy(GetComponent<IRDSCarControllInputEdys>());
        Destroy(GetComponent<EVP.VehicleTireEffects>());
        Destroy(GetComponent<EVP.VehicleVisualEffects>());
        Destroy(GetComponent<CochePhoton>());
        Destroy(GetComponent<PhotonView>());
        Destroy(GetComponent<EVP.VehicleViewConfig>());
        Destroy(GetComponent<CochePhoton>());
        Destroy(GetComponent<EVP.VehicleDamage>());
        Destroy(GetComponent<EVP.VehicleAudio>());
        Destroy(GetComponent<ColisionesCoche>());
        Destroy(GetComponent<EVP.RigidbodyPause>());
        Destroy(GetComponent<EVP.VehicleStandardInput>());
        Destroy(GetComponent<LightProbeProxyVolume>());
        Destroy(transform.Find("RotadorParaAnimacionesCarroceria/Retrovisores").gameObject);
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;


        Destroy(GetComponent<ConfiguracionKart>());
        Destroy(transform.Find("ParticulasAgua").gameObject);
        Destroy(transform.Find("CameraViews").gameObject);
        Destroy(transform.Find("Audio").gameObject);
        Destroy(transform.Find("TrailTurboDePuntos").gameObject);
        Destroy(transform.Find("RotadorParaAnimacionesCarroceria/Volante/VolanteHyperLowPoly/Manos").gameObject);

    }



    //retrovisores
    void BuscarReferenciasRetrovisores()
    {
        rendererRetrovisorDerecho = meshes.Find("LOD0/RetrovisorDerecho").GetComponent<MeshRenderer>();
        rendererRetrovisorIzquierdo = meshes.Find("LOD0/RetrovisorIzquierdo").GetComponent<MeshRenderer>();
        if (soyJugador)
        {
            grupoCamaraRetrovisorLow = transform.Find("RotadorParaAnimacionesCarroceria/Retrovisores/low").gameObject;
        }
        else
        {
            rendererRetrovisorDerechoLOD1 = meshes.Find("LOD1/RetrovisorDerecho").GetComponent<MeshRenderer>();
            rendererRetrovisorIzquierdoLOD1 = meshes.Find("LOD1/RetrovisorIzquierdo").GetComponent<MeshRenderer>();

   
        }
        if (GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa
            && GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.posicionCoche)
        {
            rendererRetrovisorDerechoRecreativa = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.posicionCoche.GetChild(0).Find("Offset/Carroceria/RetrovisorDerecho").GetComponent<MeshRenderer>();
            rendererRetrovisorIzquierdoRecreativa = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.posicionCoche.GetChild(0).Find("Offset/Carroceria/RetrovisorIzquierdo").GetComponent<MeshRenderer>();
        }
    }
    public MeshRenderer rendererRetrovisorDerecho, rendererRetrovisorIzquierdo;
    MeshRenderer rendererRetrovisorDerechoLOD1, rendererRetrovisorIzquierdoLOD1,
                rendererRetrovisorDerechoRecreativa, rendererRetrovisorIzquierdoRecreativa;
    GameObject grupoCamaraRetrovisorLow;

    /// <summary>
    /// Cheap mirrors: the mirror cameras are turned off. AI karts at a quality index above 0 get
    /// the low mirror materials on LOD0 and LOD1. The player, or AI at index 0, gets the single
    /// simple material on LOD0 only.
    /// </summary>
    void PonerRetrovisoresSimples()
    {
        if (rendererRetrovisorDerecho == null)
            BuscarReferenciasRetrovisores();

        if (camarasRetrovisores)
            camarasRetrovisores.SetActive(false);

        if (!soyJugador && (int)ManagerCalidad.Instance.calidadActual > 0)
        {
            rendererRetrovisorDerecho.sharedMaterial           = GameManager.instance.mRetrovisorDchoLow;
            rendererRetrovisorIzquierdo.sharedMaterial         = GameManager.instance.mRetrovisorIzdoLow;
            rendererRetrovisorDerechoLOD1.sharedMaterial      = GameManager.instance.mRetrovisorDchoLow;
            rendererRetrovisorIzquierdoLOD1.sharedMaterial    = GameManager.instance.mRetrovisorIzdoLow;
        }
        else
        {
            rendererRetrovisorDerecho.sharedMaterial   = GameManager.instance.mRetrovisorSimple;
            rendererRetrovisorIzquierdo.sharedMaterial = GameManager.instance.mRetrovisorSimple;
        }
    }

    /// <summary>
    /// Render-texture mirrors: cameras and the low camera group are enabled and filtered by
    /// GameManager's mirror mask. Only player states reach this, which matters because
    /// grupoCamaraRetrovisorLow is looked up only for the player kart. First person re-materials
    /// the kart's mirrors; other cameras in VR re-material the arcade model's mirrors instead.
    /// </summary>
    void PonerRetrovisoresComplejos()
    {
        if (rendererRetrovisorDerecho == null)
            BuscarReferenciasRetrovisores();

        camarasRetrovisores.SetActive(true);
        grupoCamaraRetrovisorLow.SetActive(true);

        grupoCamaraRetrovisorLow.GetComponentInChildren<Camera>().cullingMask = GameManager.instance.mascaraCamaraRetrovisores;
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
        {
            rendererRetrovisorDerecho.sharedMaterial = GameManager.instance.mRetrovisorDchoLow;
            rendererRetrovisorIzquierdo.sharedMaterial = GameManager.instance.mRetrovisorIzdoLow;
        }
        else
        {
            if (!Config.juegoSinVR)
            {
                rendererRetrovisorDerechoRecreativa.sharedMaterial = GameManager.instance.mRetrovisorDchoLow;
                rendererRetrovisorIzquierdoRecreativa.sharedMaterial = GameManager.instance.mRetrovisorIzdoLow;
            }
        }



    }



    /// <summary>
    /// Maps camera type and VR control type to a state and sets Estado only on change. It then
    /// reparents the visual hands to match: rig, god wheel, or split. The wheel mesh is hidden on
    /// every first-person poll and shown on every arcade poll, but in camara3d it is shown only on
    /// a change. Any non-player kart becomes ConduceIA.
    /// </summary>
    void DeterminarEstadoKart()
    {
        if (soyJugador)
        {
            switch (GameManager.instance.tipoCamara)
            {
                case GameManager.TipoCamara.primeraPersona:
                    switch (GameManager.instance.playerGenerico.tipoControlesVR)
                    {
                        case PlayerGenerico.TipoControlesVR.dosManos:
                            if (estadoKart != EstadoKart.ConduceJugadorConManosEnKart)
                            {
                                Estado = EstadoKart.ConduceJugadorConManosEnKart;
                                GameManager.instance.movimientoManos.PonerManosVisualesHijasDelRig();
                            }
                            break;
                        case PlayerGenerico.TipoControlesVR.soloCabeza:
                            if (estadoKart != EstadoKart.ConduceJugadorConMandoEnKart)
                            {
                                Estado = EstadoKart.ConduceJugadorConMandoEnKart;
                                GameManager.instance.movimientoManos.PonerManosVisualesHijasDelVolanteDios(false, false);
                            }
                            break;
                        case PlayerGenerico.TipoControlesVR.unaMano:
                            if (estadoKart != EstadoKart.ConduceJugadorConManoYMandoEnKart)
                            {
                                Estado = EstadoKart.ConduceJugadorConManoYMandoEnKart;
                                GameManager.instance.movimientoManos.PonerManoVisualDerechaHijaDelRigYManoVisualIzdaHijaDelVolante(false, false);
                            }
                            break;
                    }
                    OcultarVisualmenteVolante();
                    break;
                case GameManager.TipoCamara.camara3d:
                    switch (GameManager.instance.playerGenerico.tipoControlesVR)
                    {
                        case PlayerGenerico.TipoControlesVR.dosManos:
                            if (estadoKart != EstadoKart.ConduceJugadorDiosConManos)
                            {
                                Estado = EstadoKart.ConduceJugadorDiosConManos;
                                GameManager.instance.movimientoManos.PonerManosVisualesHijasDelRig();
                                MostrarVisualmenteVolante();
                            }
                            break;
                        case PlayerGenerico.TipoControlesVR.soloCabeza:
                            if (estadoKart != EstadoKart.ConduceJugadorDiosConMando)
                            {
                                Estado = EstadoKart.ConduceJugadorDiosConMando;
                                GameManager.instance.movimientoManos.PonerManosVisualesHijasDelRig();
                                MostrarVisualmenteVolante();
                            }
                            break;
                        case PlayerGenerico.TipoControlesVR.unaMano:
                            if (estadoKart != EstadoKart.ConduceJugadorDiosConManoYMando)
                            {
                                Estado = EstadoKart.ConduceJugadorDiosConManoYMando;
                                GameManager.instance.movimientoManos.PonerManoVisualDerechaHijaDelRigYManoVisualIzdaHijaDelVolante(false, false);
                                MostrarVisualmenteVolante();
                            }
                            break;
                    }
                    break;
                case GameManager.TipoCamara.recreativa:
                    switch (GameManager.instance.playerGenerico.tipoControlesVR)
                    {
                        case PlayerGenerico.TipoControlesVR.dosManos:
                            if (estadoKart != EstadoKart.ConduceJugadorConManosEnRecreativa)
                            {
                                Estado = EstadoKart.ConduceJugadorConManosEnRecreativa;
                                GameManager.instance.movimientoManos.PonerManosVisualesHijasDelRig();
                            }
                            break;
                        case PlayerGenerico.TipoControlesVR.soloCabeza:
                            if (estadoKart != EstadoKart.ConduceJugadorConMandoEnRecreativa)
                            {
                                Estado = EstadoKart.ConduceJugadorConMandoEnRecreativa;
                                GameManager.instance.movimientoManos.PonerManosVisualesHijasDelVolanteDios(false, false);
                            }
                            break;
                        case PlayerGenerico.TipoControlesVR.unaMano:
                            if (estadoKart != EstadoKart.ConduceJugadorConManoYMandoEnRecreativa)
                            {
                                Estado = EstadoKart.ConduceJugadorConManoYMandoEnRecreativa;
                                // With steering from controller rotation, the hands are not
                                // reparented in this state.
                                if (!Config.giroDetectadoPorRotacionDelMando)
                                    GameManager.instance.movimientoManos.PonerManoVisualDerechaHijaDelRigYManoVisualIzdaHijaDelVolante(false, false);
                            }
                            break;
                    }
                    MostrarVisualmenteVolante();
                    break;
            }
        }
        else
        {
            if (estadoKart != EstadoKart.ConduceIA)
            {
                Estado = EstadoKart.ConduceIA;
            }
        }
    }

    /// <summary>
    /// Hides the hand-held powerup visuals and marks the car as having no powerup. If tLataMano is
    /// missing, it returns before doing anything, including the state reset.
    /// </summary>
    public void ApagarObjetitosPowerups()
    {
        if (!tLataMano)
            return;
        tLataMano.gameObject.SetActive(false);
        tEscudoMano.gameObject.SetActive(false);
        tPocimaMiniMano.gameObject.SetActive(false);
        tPocimaMaxiMano.gameObject.SetActive(false);
        tGallinaMano.gameObject.SetActive(false);
        tPlatanoMano.gameObject.SetActive(false);
        tBazokaMano.gameObject.SetActive(false);
        tTochoMano.gameObject.SetActive(false);
        tHieloMano.gameObject.SetActive(false);
        miColisionesCoche.estadoGestionPowerup = ColisionesCoche.GestionPowerup.sinPowerup;
    }

    /// <summary>
    /// Shared 0.1 s wait reused by the polling loop so it is not rebuilt on every iteration.
    /// </summary>
    WaitForSeconds esperaEstado = WaitsForCorutines.dameEspera(0.1f);
	/// <summary>
	/// Endless 0.1 s poll of the kart state. Unity stops it when this component is destroyed or its
	/// object deactivated, which the online ghost setup does.
	/// </summary>
	IEnumerator CorutinaDeterminarMiEstado()
    {
        
        while (true)
        {
            yield return esperaEstado;
            DeterminarEstadoKart();
        }
        
        
    }

    /// <summary>
    /// Hangs GameManager's god wheel from this kart's helper-anclar, so Start must have created
    /// that helper first. The helper takes GameManager's offset, and the wheel sits 0.03 units
    /// below with no rotation at 1.65 scale. Its grandparent is pitched 25° about x.
    /// </summary>
    public void ColocarmeVolanteDios()
    {
        Transform tHelperAnclar = tVolante.Find("helper-anclar");
        tHelperAnclar.localPosition = GameManager.instance.tOffsetVolanteDiosEnPuntoAnclajeKart.localPosition;
     
        GameManager.instance.tVolante.SetParent(tHelperAnclar);
        GameManager.instance.tVolante.localPosition = new Vector3(0f, -0.03f, 0f);
        GameManager.instance.tVolante.localRotation = Quaternion.identity;
        GameManager.instance.tVolante.localScale = new Vector3(1f, 1f, 1f)*1.65f;
        GameManager.instance.tVolante.parent.parent.localEulerAngles = new Vector3(25f, 0f, 0f);
        Vector3 nuevaRotacion = GameManager.instance.tVolante.localEulerAngles;
        nuevaRotacion.z = 0;
        GameManager.instance.tVolante.localEulerAngles = nuevaRotacion;

    }

    /// <summary>
    /// Turns the driver's IK on and re-evaluates the state. The Estado setter runs again only if
    /// the computed state differs from the stored one.
    /// </summary>
    public void ActivarIKPiloto()
    {
        if (piloto != null)
        {
            piloto.ActivarLimbsIK(true);
        }
        DeterminarEstadoKart();
    }

      

    /// <summary>
    /// Turns the driver's IK off and re-evaluates the state, with the same change-only rule as
    /// ActivarIKPiloto.
    /// </summary>
    public void DesactivarIKPiloto()
    {
        if (piloto != null)
        {
            piloto.DesactivarLimbsIK(true, true);
        }
        DeterminarEstadoKart();
    }

    public void RestaurarLayerCabezaPiloto()
    {
        piloto.RestaurarLayerCabeza();
    }

    /// <summary>
    /// Latch so the online role is applied at most once per kart.
    /// </summary>
    bool yaHeDefinido = false;
    [HideInInspector]
    public bool heSidoEliminado;
    /// <summary>
    /// Applies the online role. Wheel colliders are looked up again here, and a hidden
    /// MarcadorBazoka child is added. Ghost roles strip physics and driving, move the chassis
    /// collider to the ColliderFantasmaOnline layer and destroy this component. For the argument, 0
    /// means player and 1 means AI, matching EsDeIA.
    /// </summary>
    public void DefinirEstadoDelCocheParaPartidaOnline(EstadoKartEnPartidaOnline nuevoEstado, int esDeIASegunDatosOnlineKart=0)
	{
        if (yaHeDefinido)
            return;
        yaHeDefinido = true;

        // Unity's overloaded == reports a destroyed component as null, so a call arriving after
        // destruction stops here.
        if (this == null)
            return;

        

        collidersRuedas[0] = transform.Find("WheelColliders/WheelFL").GetComponent<WheelCollider>();
        collidersRuedas[1] = transform.Find("WheelColliders/WheelFR").GetComponent<WheelCollider>();
        collidersRuedas[2] = transform.Find("WheelColliders/WheelRL").GetComponent<WheelCollider>();
        collidersRuedas[3] = transform.Find("WheelColliders/WheelRR").GetComponent<WheelCollider>();
		CochePhoton cP = GetComponent<CochePhoton>();
		
		cP.tVolanteQueIndicaConfigKart = tVolante;
        GameObject obj = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "MarcadorBazoka");
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.SetActive(false);

        switch (nuevoEstado)
        {
            // Locally simulated karts stay fully functional and are tagged as player or AI, with
            // the turbo state prepared for moving.
            case EstadoKartEnPartidaOnline.cocheOffline:
            case EstadoKartEnPartidaOnline.cocheMasterClientOwned:
                if ((soyJugador))
                {
                    cP.tipoDeCocheOnline = CochePhoton.TipoDeCocheOnline.jugador;
                    cP.soyJugador = true;
                }
                else
                    cP.tipoDeCocheOnline = CochePhoton.TipoDeCocheOnline.IA;

                cP.PrepararVariablesDeTurboParado(false);
                break;
            // Master-client ghost: gravity off, vehicle components removed, and the type set from
            // the flag, where any nonzero value means AI. This is the only role that calls
            // StartDeCochePhotonNoOwned and prepares the turbo state with true.
            case EstadoKartEnPartidaOnline.cocheMasterClientTakeOver:
                
                GetComponent<Rigidbody>().useGravity = false;
                Destroy(GetComponent<VehicleViewConfig>());
                Destroy(GetComponent<VehicleAudio>());
                Destroy(GetComponent<VehicleStandardInput>());
                Destroy(GetComponent<VehicleDamage>());
                Destroy(GetComponent<VehicleTireEffects>());
                Destroy(GetComponent<RigidbodyPause>());
                Destroy(GetComponent<VehicleVisualEffects>());
                Destroy(GetComponent<VehicleController>());
                Destroy(GetComponent<ColisionesCoche>());
                transform.Find("colider/Box02").gameObject.layer = LayerMask.NameToLayer("ColliderFantasmaOnline");
                if (esDeIASegunDatosOnlineKart == 0)
                {
                    cP.tipoDeCocheOnline = CochePhoton.TipoDeCocheOnline.fantasmaJugador;
                }
                else
                    cP.tipoDeCocheOnline = CochePhoton.TipoDeCocheOnline.fantasmaIA;

                heSidoEliminado = true;
                Destroy(GetComponent<ConfiguracionKart>());
                foreach (WheelCollider wheelCollider in collidersRuedas)
                {
                    Destroy(wheelCollider);
                }
                cP.StartDeCochePhotonNoOwned();
                cP.PrepararVariablesDeTurboParado(true);
                break;
            // A kart this client now drives keeps its physics but loses the AI and navigation
            // components. The turbo state is prepared only if the object is active.
            case EstadoKartEnPartidaOnline.cocheClientOwned:
                Destroy(GetComponent<IRDSCarControllerAI>());
                Destroy(GetComponent<IRDSNavigateTWaypoints>());
                Destroy(GetComponent<IRDSCarControllInput>());
                Destroy(GetComponent<IRDSCarControllInputEdys>());
                GameManager.instance.InstanciarParticulasAlJugador(transform);
                cP.cocheTakeOverEnClient = true;
                cP.tipoDeCocheOnline = CochePhoton.TipoDeCocheOnline.jugador;

                if (cP.gameObject.activeInHierarchy)
                    cP.PrepararVariablesDeTurboParado(false);
                break;
            // Plain client ghost: like the master ghost, it also removes the IRDS camera views.
            // Here only a value of exactly 1 means AI.
            case EstadoKartEnPartidaOnline.cocheClient:
                GetComponent<Rigidbody>().useGravity = false;
                Destroy(GetComponent<IRDSCarControllerAI>());
                Destroy(GetComponent<IRDSNavigateTWaypoints>());
                Destroy(GetComponent<IRDSCarControllInput>());
                Destroy(GetComponent<IRDSCarControllInputEdys>());
                foreach (IRDSCameraPosition cameras in transform.Find("CameraViews").GetComponentsInChildren<IRDSCameraPosition>())
                {
                    Destroy(cameras);
                }
                Destroy(GetComponent<VehicleViewConfig>());
                Destroy(GetComponent<VehicleAudio>());
                Destroy(GetComponent<VehicleStandardInput>());
                Destroy(GetComponent<VehicleDamage>());
                Destroy(GetComponent<VehicleTireEffects>());
                Destroy(GetComponent<RigidbodyPause>());
                Destroy(GetComponent<VehicleVisualEffects>());
                Destroy(GetComponent<VehicleController>());
                Destroy(GetComponent<ColisionesCoche>());
                
                CochePhoton.TipoDeCocheOnline nuevoTipo;
                if (esDeIASegunDatosOnlineKart == 1)
                    nuevoTipo = CochePhoton.TipoDeCocheOnline.fantasmaIA;
                else 
                    nuevoTipo = CochePhoton.TipoDeCocheOnline.fantasmaJugador;
                transform.Find("colider/Box02").gameObject.layer = LayerMask.NameToLayer("ColliderFantasmaOnline");

                cP.tipoDeCocheOnline = nuevoTipo;
                heSidoEliminado = true;
                Destroy(GetComponent<ConfiguracionKart>());
                foreach (WheelCollider wheelCollider in collidersRuedas)
                {
                    Destroy(wheelCollider);
                }

                if (cP.gameObject.activeInHierarchy)
                    cP.PrepararVariablesDeTurboParado(false);
                
                break;
        }
        
    }

    /// <summary>
    /// Polls every 0.1 s until the CochePhoton object is active in the hierarchy, then prepares its
    /// turbo state for a moving kart.
    /// </summary>
    IEnumerator PrepararVariablesCuandoSeActive(CochePhoton vCochePhoton)
    {
        var espera = WaitsForCorutines.dameEspera(0.1f);
        while (!vCochePhoton.gameObject.activeInHierarchy)
        {
            yield return espera;
        }
        vCochePhoton.PrepararVariablesDeTurboParado(false);
    }

    /// <summary>
    /// Returns 1 only when the kart is neither the player's nor reserved for one, otherwise 0. This
    /// is the same convention DefinirEstadoDelCocheParaPartidaOnline reads.
    /// </summary>
    public int EsDeIA()
    {
        int esDeIA = 0;
        if (!cocheReservadoParaJugador && !soyJugador)
            esDeIA = 1;
        return esDeIA;
    }
    /// <summary>
    /// Rotation range in degrees given to the visual effects for the steering wheel in every state
    /// that uses it, except first person with two hands, which uses 0.
    /// </summary>
    const float giroVolanteVisual = 190;
    /// <summary>
    /// Baseline for the AI stat balancing in Update. Each recalculation starts from it rather than
    /// from the last result.
    /// </summary>
    [HideInInspector]
    public float statsInicio;
    /// <summary>
    /// Maps the AI's current hand powerup to its visual, grouped as listed. For example,
    /// gallinaBazoka gives the chicken and bazokaPlatano the bazooka. Types not listed return null.
    /// </summary>
    public Transform DimeObjetoVisualPowerupActualEnMano()
    {
        switch (miColisionesCoche.powerupIAActualMano)
        {
            case Powerup.TipoPowerup.gallina:
            case Powerup.TipoPowerup.gallinaBrirero:
            case Powerup.TipoPowerup.gallinaPlatano:
            case Powerup.TipoPowerup.gallinaPocionmini:
            case Powerup.TipoPowerup.gallinaPocionmaxi:
            case Powerup.TipoPowerup.gallinaMartillo:
            case Powerup.TipoPowerup.gallinaBazoka:
            case Powerup.TipoPowerup.gallinaHielo:
            case Powerup.TipoPowerup.gallinaEscudo:
                return tGallinaMano;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:
                return tLataMano;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                return tEscudoMano;
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
            case Powerup.TipoPowerup.platanoEscudo:
            case Powerup.TipoPowerup.platanoMartillo:
            case Powerup.TipoPowerup.platanoHielo:
                return tPlatanoMano;
            case Powerup.TipoPowerup.pocionmini:
                return tPocimaMiniMano;
            case Powerup.TipoPowerup.pocionmaxi:
                return tPocimaMaxiMano;
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.martilloBrirero:
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
            case Powerup.TipoPowerup.martilloBazoka:
                // The hammer is created only once per car, on the first request while martillicoIA
                // is empty. It is attached to the driver's right powerup hand with GameManager's
                // offsets, given this car as launcher and the AI flag, and starts the hammer pose
                // and attack state.
                if (!miColisionesCoche.martillicoIA)
                {
                    miColisionesCoche.martillicoIA = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "martillo");

                    miColisionesCoche.martillicoIA.transform.parent = piloto.manoQueRepresentaPowerupAgarradoDcha.transform;
                    ColliderAtaquePowerup c = miColisionesCoche.martillicoIA.GetComponentInChildren<ColliderAtaquePowerup>();
                    c.colisionesCocheDelLanzador = miColisionesCoche;
                    c.idPhotonLanzador = idCocheTouringKarts;
                    miColisionesCoche.martillicoIA.transform.localPosition = GameManager.instance.tOffsetManoDchaIAMartilloIAMasterClient.localPosition;
                    miColisionesCoche.martillicoIA.transform.localRotation = GameManager.instance.tOffsetManoDchaIAMartilloIAMasterClient.localRotation;
                    miColisionesCoche.martillicoIA.transform.localScale = GameManager.instance.tOffsetManoDchaIAMartilloIAMasterClient.localScale;
                    miColisionesCoche.martillicoIA.GetComponent<Mutacion>().tipo = miColisionesCoche.powerupIAActualMano; 
                    c.tipo = miColisionesCoche.powerupIAActualMano;
                    miColisionesCoche.martillicoIA.GetComponentInChildren<MutacionMartillo>().esDeIA = true;
                    piloto.animacionesPiloto.OnOffAnimacionPoseMartillo(true);
                    piloto.animacionesPiloto.OnOffAnimacionCogerarriba(false);
                    miColisionesCoche.estadoMartilloIA = ColisionesCoche.EstadoMartilloIA.atacando;
                    // martilloBrirero plays an upward hit animation. Every other hammer type
                    // attacks in the computed direction.
                    if (miColisionesCoche.powerupIAActualMano != Powerup.TipoPowerup.martilloBrirero)
                        miColisionesCoche.AtacarConMartilloEnDireccionCorrecta();
                    else
                        piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.arriba);
                }
                return miColisionesCoche.martillicoIA.transform;
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:
                return tBazokaMano;
            case Powerup.TipoPowerup.tocho:
                return tTochoMano;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                return tHieloMano;
        }
        return null;
    }

    /// <summary>
    /// Plays the fusion sound on the car's default channel and asks the current hand visual to
    /// mutate with the other powerup. The visual named "Tocho" is never mutated.
    /// </summary>
    public void MutarPorTrigger(Powerup.TipoPowerup otro)
    {
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(miColisionesCoche.m_cochePhoton.canalDefault, "SonidoFusionNueva", 1f, 0f, false, miColisionesCoche.m_cochePhoton.soyJugador);
        Transform powerupQueMutara = DimeObjetoVisualPowerupActualEnMano();
        if(powerupQueMutara.name!="Tocho")
            powerupQueMutara.GetComponent<Mutacion>().MutarCon(ref otro, null, this);
    }
}
