/*
 * Runs the local player's camera modes (primeraPersona, recreativa and camara3d) for VR and non-VR
 * play, and places the play-area transform tZonaDeJuego so the head camera lands on a per-mode
 * target. Start waits for GameManager to finish circuit setup and find the player, registers this
 * manager, then applies the saved mode through CambiarCamara. CambiarCamara sets
 * GameManager.tipoCamara, runs the mode's setup (PonerCamaraDios or PonerCamaraPrimeraPersona,
 * culling, layers, hands, glow) and recenters one frame later through RecolocarCamara. LateUpdate
 * reads the recenter and change-view inputs, levels first-person pitch and roll through
 * helperParaAntimareo, and in non-VR play drives turbo field of view, drift tilt and the shake
 * coroutine. Fields such as cambiandoCamara, enPrimeraPersonaNoVR, estabaEnBomba and the saved
 * zone pose carry state between these calls.
 */
using Progreso;
using System.Xml.Schema;
using UnityEngine;
using MK.Glow.Legacy;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// MonoBehaviour that Start stores in GameManager.instance.camaraManager once setup is done; most
/// members read and write shared state through GameManager.instance.
/// </summary>
public class CamaraManager : MonoBehaviour
{
    /// <summary>
    /// Filled in Start with every child of the RacingLine transform, in child order.
    /// </summary>
    [HideInInspector]
    public List<Transform> puntosCircuitoParaRespawnClient = new List<Transform>();
    /// <summary>
    /// Copied from GameManager.instance.tJugador in Start, after Start has polled until that value
    /// is non-null.
    /// </summary>
    public Transform tJugador;
    /// <summary>
    /// Child of tJugador at zero local pose, created in Start or PonerCamaraPrimeraPersona,
    /// whichever runs first. In first person tZonaDeJuego hangs under it, and LateUpdate keeps its
    /// world rotation at yaw only while easing it forward and up with the kart's pitch.
    /// </summary>
    [HideInInspector]
    public Transform helperParaAntimareo;
    bool initOk;
    /// <summary>
    /// GameManager.instance.tCabeza; in non-VR play Start takes the Camera from this transform, and
    /// RecolocarCamara reparents it in first person.
    /// </summary>
    [HideInInspector]
    public Transform cabeza;
    /// <summary>
    /// A 0.2 second wait, reused while Start polls for the player transform.
    /// </summary>
    WaitForSeconds espera2Milis = WaitsForCorutines.dameEspera(0.2f);
    /// <summary>
    /// Picks how camara3d is laid out (coche, fija or saltos). RecolocarCamara and PonerCamaraDios
    /// branch on it; no code here assigns it, so it holds the enum default coche.
    /// </summary>
    TipoCamara3d tipoCamara3d;
    float tiempoInicio;
    /// <summary>
    /// The player's "tHelperCamaraNoVr1raPersona" child; in non-VR first person RecolocarCamara
    /// copies its local position and angles onto cabeza.
    /// </summary>
    Transform helperNoVRPrimeraPersona;
    /// <summary>
    /// Start overwrites the default 50 with DatosCamaraNoVr1raPersona.fieldOfView. Turbo eases cam
    /// toward this value plus 10.
    /// </summary>
    float fieldOfView1raPersonaNoVr = 50;
    /// <summary>
    /// Base field of view of the iRDS camera in non-VR third person; turbo eases it toward 55 + 20
    /// = 75.
    /// </summary>
    float fieldOfView3raPersonaNoVr = 55;
    /// <summary>
    /// Set only in non-VR Start, so the first-person field-of-view code paths rely on non-VR play.
    /// </summary>
    Camera cam;
    /// <summary>
    /// Flipped on each RenderCamIRDS call, so manual rendering happens on every other call.
    /// </summary>
    bool saltarFrame = false;
    /// <summary>
    /// Seconds since drift last stopped: zero while drifting, growing otherwise. RecolocarCamara
    /// sets it to 100. Below 0.2 LateUpdate still treats the kart as drifting, and below 1
    /// AplicarEfectoTemblorACamaraNoVR refuses to shake.
    /// </summary>
    float tiempoDesdeQueDejoDeHacerDDerrape;
    /// <summary>
    /// Half-second period of the ComprobarPosicionesErroneas loop.
    /// </summary>
    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.5f);
    /// <summary>
    /// Latches a bomb explosion seen in non-VR first person, so the head is detached only once and
    /// RecolocarCamara runs once when the explosion ends.
    /// </summary>
    bool estabaEnBomba = false;
    /// <summary>
    /// Keeps LateUpdate easing the field of view back after a turbo ends, until it is within 0.1
    /// degrees of the base.
    /// </summary>
    bool estabaEnTurbo;
    bool haciendoDerrape;
    /// <summary>
    /// Root that RecolocarCamara, PonerCamaraDios and PonerCamaraPrimeraPersona move, rotate, scale
    /// and reparent. Their shift by the head's offset puts the head on the target only while cabeza
    /// moves with this transform.
    /// </summary>
    public Transform tZonaDeJuego;
    /// <summary>
    /// Negated local yaw of the head, captured when RecolocarCamara gets nuevaDireccionCabeza.
    /// Rotating the zone by it cancels the head's own turn: head local yaw 30 stores -30, and
    /// target yaw -30 plus head 30 leaves the head facing the target's forward. Static, so every
    /// instance shares it.
    /// </summary>
    public static float eulerAnglesCabezaEnEjeYAntesDeRecolocar;
    /// <summary>
    /// Default target of RecolocarCamara. Start turns it to face the player on yaw only; non-VR
    /// recreativa moves it to (3000, 3000, 3000).
    /// </summary>
    public Transform helperPosicionCabeza;
    /// <summary>
    /// False until the first forced CambiarCamara, so that first call applies the full setup even
    /// when tipoCamara already equals the destination.
    /// </summary>
    bool noPrimeraVezCambiandoCamara;
    /// <summary>
    /// Time of the last applied change; CambiarCamara drops non-forced calls that come within 0.5 s
    /// of it.
    /// </summary>
    float tiempoCooldown;
    /// <summary>
    /// Sub-mode of camara3d. In RecolocarCamara, coche follows the iRDS camera at zone scale 5,
    /// fija stays unparented at scale 25 and 25 units above the target, and saltos takes the
    /// target's position.
    /// </summary>
    public enum TipoCamara3d
    {
        coche, fija, saltos
    }
    /// <summary>
    /// Set at the start of CambiarCamara and cleared either by the same-mode early return or a
    /// frame later by RecolocarAlCambiar.
    /// </summary>
    [HideInInspector]
    public bool cambiandoCamara = false;
    /// <summary>
    /// MKGlow on the head camera, fetched on first need in CambiarCamara; on in every mode but
    /// recreativa.
    /// </summary>
    private MKGlow glowCamaraOjos;
    /// <summary>
    /// Cached "RotadorParaAnimacionesCarroceria/helper-conduccion" under the player, found on the
    /// first first-person RecolocarCamara.
    /// </summary>
    Transform referenciaParaPonerCamaraEnPrimeraPersona;
    ConfiguracionKart configuracionKart;
    /// <summary>
    /// Body renderer "MeshCuerpo/LOD0" under the pilot, fetched on first non-VR recenter and hidden
    /// in first person.
    /// </summary>
    SkinnedMeshRenderer meshCuerpo;
    /// <summary>
    /// This field and the next two hold the zone's local pose from the last full RecolocarCamara; a
    /// call with SoloColocarPosicionAreaDeJuego restores them and nothing else.
    /// </summary>
    Vector3 oldPosAreaJuego;
    Vector3 oldRotAreaJuego;
    Vector3 oldScaleAreaJuego;
    /// <summary>
    /// Same helper as referenciaParaPonerCamaraEnPrimeraPersona, cached apart for
    /// PonerCamaraPrimeraPersona.
    /// </summary>
    Transform helperConduccion;
    /// <summary>
    /// Set by PonerCamaraPrimeraPersona and cleared by PonerCamaraDios in non-VR play; picks
    /// whether effects act on cabeza or on the iRDS camera.
    /// </summary>
    bool enPrimeraPersonaNoVR;
    /// <summary>
    /// On PS4, destroys the first LightProbeGroup component found in the scene before any Start
    /// runs.
    /// </summary>
    void Awake()
    {
        //Eliminar luces del PS4
        if (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4)
        {
            Destroy(FindObjectOfType<LightProbeGroup>());
        }
    }
    // Use this for initialization
    IEnumerator Start()
    {
        //Este script tiene que ir después de la colocacion del target en el script circuitoManager circuitOk
        while (!GameManager.instance.inicializacionCircuitoOK)
        {
            // Polls every 0.1 s until GameManager reports the circuit set up; the rest of Start
            // reads objects that setup provides.
            yield return WaitsForCorutines.dameEspera(0.1f);
        }
        // Shows or hides the recreativa objects for the saved mode before the player exists.
        ActualizarEstadoRecreativa();
        while (GameManager.instance.tJugador == null)
        {
            yield return espera2Milis;
        }
        tJugador = GameManager.instance.tJugador;
        configuracionKart = tJugador.GetComponent<ConfiguracionKart>();
        cabeza = GameManager.instance.tCabeza;
        tZonaDeJuego = GameManager.instance.tZonaDeJuego;
        // Non-VR only: the head camera gets a 0.01 to 5000 clip range and the first-person field
        // of view from the helper's DatosCamaraNoVr1raPersona.
        if (Config.juegoSinVR)
        {
            Transform helperCamara1raPersonaNoVr = GameManager.instance.tJugador.Find("tHelperCamaraNoVr1raPersona");
            DatosCamaraNoVr1raPersona datosCamaraNoVr1raPersona = helperCamara1raPersonaNoVr.GetComponent<DatosCamaraNoVr1raPersona>();
            helperNoVRPrimeraPersona = helperCamara1raPersonaNoVr;
            cam = cabeza.GetComponent<Camera>();
            cam.nearClipPlane = 0.01f;
            cam.farClipPlane = 5000;
            fieldOfView1raPersonaNoVr = datosCamaraNoVr1raPersona.fieldOfView;
            cam.fieldOfView = fieldOfView1raPersonaNoVr;
        }
        // Walks "iRDS" then "IRDSManager" then "RacingLine" by name; each step needs that object
        // to exist.
        Transform circuito = GameObject.Find("iRDS").transform.Find("IRDSManager").gameObject.transform.Find("RacingLine");
        for (int i = 0; i < circuito.childCount; i++)
        {
            puntosCircuitoParaRespawnClient.Add(circuito.GetChild(i));
        }
        // Waits one more 0.1 s step before reading the head helper.
        yield return WaitsForCorutines.dameEspera(0.1f);

        helperPosicionCabeza = GameManager.instance.tHelperPosicionCabeza;
        // LookAt may pitch the helper; the next line keeps only its yaw, so it faces the player
        // horizontally.
        helperPosicionCabeza.LookAt(tJugador);
        helperPosicionCabeza.rotation = Quaternion.Euler(0, helperPosicionCabeza.transform.rotation.eulerAngles.y, 0);

        tiempoInicio = Time.time;
        GameManager.instance.tHelperPosicionAlternativaCamara.forward = helperPosicionCabeza.forward;
        // From here LateUpdate handles the recenter and change-view inputs.
        initOk = true;
        GameManager.instance.camaraManager = this;
        // Non-VR play draws the scene from the iRDS camera; this has to happen before
        // CambiarCamara, which then sets culling per mode.
        if (Config.juegoSinVR)
            UsarCamaraiRDSComoPrincipal();

        // Recenter, forced change to the saved mode, recenter again. The forced change turns a
        // saved camara3d into recreativa for non-VR play, and the second call recaptures the head
        // yaw after the new layout.
        RecolocarCamara(true, false);
        CambiarCamara(GameManager.instance.tipoCamara, true);
        RecolocarCamara(true, false);

        // PonerCamaraPrimeraPersona may already have created the helper during the change above,
        // so it is created only if still missing.
        if(helperParaAntimareo==  null)
        {
            helperParaAntimareo = new GameObject().transform;
            helperParaAntimareo.SetParent(tJugador);
            helperParaAntimareo.localPosition = Vector3.zero;
            helperParaAntimareo.localEulerAngles = Vector3.zero;
            helperParaAntimareo.name = "El_Player_Esta_Aqui";
        }
        // Only VR play runs the periodic check for a head drifting away from the wheel.
        if(!Config.juegoSinVR)
            StartCoroutine(ComprobarPosicionesErroneas());
    }

    /// <summary>
    /// Headset-placed events recenter the camera only while this component is enabled; OnDisable
    /// removes the handler.
    /// </summary>
    private void OnEnable()
    {
        AccionesJugador.OnCascoColocado += RecolocarAlPonerseGafas;
    }

    private void OnDisable()
    {
        AccionesJugador.OnCascoColocado -= RecolocarAlPonerseGafas;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // First person only: keeps the zone level while easing it along with the kart's pitch.
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
        {
            if (helperParaAntimareo == null)
                return;
            // Skipped while the race is starting or waiting for players; after that only EnCarrera
            // and EnCarreraDeEspera apply.
            if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.IniciandoCarrera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera)
            {
                if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera ||
                    GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
                {
                    // Left alone during a bomb explosion or a hit-triggered reposition.
                    if (!GameManager.instance.miCochePhoton.sufriendoExplosionBomba &&
                        !GameManager.instance.miCochePhoton.sufriendoRecolocarPorGolpe)
                    {
                        // World rotation = parent rotation × inverse(parent rotation) × yaw =
                        // Euler(0, parent local yaw, 0), so the helper keeps the kart's heading
                        // but none of its pitch or roll.
                        helperParaAntimareo.localRotation = Quaternion.Inverse(helperParaAntimareo.parent.rotation) * Quaternion.Euler(Vector3.up * helperParaAntimareo.parent.localEulerAngles.y);
                        float angulo2 = helperParaAntimareo.parent.localEulerAngles.x;
                        Vector3 desplazamientoAMeter = Vector3.zero;
                        // Pitch within 4 degrees of level, either side, gives no offset, so small
                        // bumps leave the view still.
                        float minimonounos = 4;
                        if (angulo2 < 0)
                        {
                            angulo2 = 360 + angulo2;
                        }
                        // Pitch 20: y = 0.1 × 20 / 10 = 0.2 and z = 0.2 × 20 / 6 ≈ 0.67.
                        if (angulo2 > minimonounos && angulo2 < 180)
                        {
                            desplazamientoAMeter.y = 0.1f * angulo2 / 10;
                            desplazamientoAMeter.z += 0.2f * angulo2 / 6;
                        }
                        else if (angulo2 < (360 - minimonounos) && angulo2 > 180)
                        {
                            desplazamientoAMeter.y = -0.1f * (360 - angulo2) / 10;
                            desplazamientoAMeter.z += 0.1f * (360 - angulo2) / 12;
                        }
                        // Eases toward the offset at Time.deltaTime × 8 per frame, about 13% of
                        // the gap per frame at 60 fps, so the zone moves smoothly.
                        helperParaAntimareo.localPosition = Vector3.Lerp(helperParaAntimareo.localPosition, desplazamientoAMeter, Time.deltaTime * 8);
                    }
                }
            }
        }

        if (initOk)
        {
            // A recenter request is served only in the normal vehicle state, but the rest of
            // LateUpdate is skipped either way. A pending headset flag stays set, since only
            // RecolocarCamara clears it, and is retried every frame.
            if (AccionesJugador.instance.recolocarCamaraUp || AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas)
            {
                if (GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo ==
                    ColisionesCoche.EstadoVehiculo.normal)
                {
                    RecolocarCamara(true);
                }
                return;
            }

            // A view change is ignored while a respawn coroutine runs, and happens only in the
            // four race states with the vehicle in its normal state. In other states the frame
            // goes on to the non-VR effects.
            if (AccionesJugador.instance.cambiarVistaUp)
            {
                if (GameManager.instance.configKartJugador.miColisionesCoche.respawnCor != null)
                {
                    return;
                }
                if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera ||
                    GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera ||
                    GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera ||
                    GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
                {
                    if (GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo ==
                        ColisionesCoche.EstadoVehiculo.normal)
                    {
                        CambiarCamara();
                    }
                    return;
                }
            }
        }


        //Jugador sin sensores y sin VR
        if (Config.juegoSinVR)
        {
            // Stops the frame until GameManager and the kart's collision component exist.
            if (!GameManager.instance || !GameManager.instance.configKartJugador ||
                !GameManager.instance.configKartJugador.miColisionesCoche)
            {
                return;
            }
            //Explosion
            if (GameManager.instance.miCochePhoton.sufriendoExplosionBomba)
            {
                if (enPrimeraPersonaNoVR)
                {
                    if (!estabaEnBomba)
                    {
                        cabeza.SetParent(null);
                        if (configuracionKart.piloto.cabezaRara)
                            configuracionKart.piloto.cabezaRara.SetActive(false);
                        estabaEnBomba = true;
                    }
                }

            }
            else
            {
                if (estabaEnBomba)
                {
                    RecolocarCamara(false);
                    estabaEnBomba = false;
                }
            }

            //Turbo
            if (GameManager.instance.configKartJugador.miColisionesCoche.estoyEnTurbo)
            {
                if (enPrimeraPersonaNoVR)
                {
                    cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fieldOfView1raPersonaNoVr + 10, Time.deltaTime * 3);
                }
                else
                {
                    GameManager.instance.camaraiRDS.fieldOfView = Mathf.Lerp(GameManager.instance.camaraiRDS.fieldOfView, fieldOfView3raPersonaNoVr + 20, Time.deltaTime * 3);
                }
                estabaEnTurbo = true;
            }
            else
            {
                // After turbo, eases back and snaps both cameras to their bases once within 0.1.
                // From 75 at 60 fps each frame closes 5%, so about 100 frames (1.7 s) to reach
                // 55.1.
                if (!GameManager.instance.configKartJugador.miColisionesCoche.estoyEnTurbo && estabaEnTurbo)
                {
                    Camera camara;
                    float fov;
                    if (enPrimeraPersonaNoVR)
                    {
                        camara = cam;
                        fov = fieldOfView1raPersonaNoVr;
                    }
                    else
                    {
                        camara = GameManager.instance.camaraiRDS;
                        fov = fieldOfView3raPersonaNoVr;
                    }
                    camara.fieldOfView = Mathf.Lerp(camara.fieldOfView, fov, Time.deltaTime * 3);
                    if (Mathf.Abs(camara.fieldOfView - fov) < 0.1f)
                    {
                        cam.fieldOfView = fieldOfView1raPersonaNoVr;
                        GameManager.instance.camaraiRDS.fieldOfView = fieldOfView3raPersonaNoVr;
                        estabaEnTurbo = false;
                    }
                }
            }

            //Derrape
            bool YaEstoyConMareoMucho = false;
            // Drift tilt runs only when the player setting rotacionCamaraConDriftActivado is on.
            if (PlayerProgreso.instance.rotacionCamaraConDriftActivado && !YaEstoyConMareoMucho)
            {
                float maxGradosRotacionCamaraPlana = 35;
                float velocidadNormalizador = 0.85f;
                float velocidadAlcanzarInicio = 3;
                float maxGradosRotacionCamaraIRdsX = 30;
                float maxGradosRotacionCamaraIRdsZ = 15;
                float velocidadAlcanzarRealX = 6;
                float velocidadAlcanzarRealZ = 6;

                // The 0.2 s hold keeps a brief drop in derrapeActivado from snapping the tilt
                // back.
                haciendoDerrape = GameManager.instance.configKartJugador.miColisionesCoche.derrapeActivado;
                if (!haciendoDerrape)
                {
                    tiempoDesdeQueDejoDeHacerDDerrape += Time.deltaTime;
                }
                else
                    tiempoDesdeQueDejoDeHacerDDerrape = 0;

                if (tiempoDesdeQueDejoDeHacerDDerrape < 0.2f)
                {
                    haciendoDerrape = true;
                }

                // Skipped while a shake coroutine or a bomb owns the camera angles.
                if (enPrimeraPersonaNoVR && !haciendoEfectoEnCamaraNoVR && !estabaEnBomba)
                {
                    Vector3 rotacionCabezaArray = cabeza.localEulerAngles;
                    Vector3 locRot = GameManager.instance.miCochePhoton.transform.eulerAngles;
                    // Maps angles from the 0..360 range to about ±180: 350 becomes -10. This lets
                    // the lerps move through zero and not wrap.
                    float lrotX = locRot.x > 180 ? -(360 - locRot.x) : locRot.x;
                    float lrotZ = locRot.z > 180 ? -(360 - locRot.z) : locRot.z;
                    float rotCabY = rotacionCabezaArray.y > 180 ? -(360 - rotacionCabezaArray.y) : rotacionCabezaArray.y;

                    float valorRotacionCamaraQueQueremos;
                    if (haciendoDerrape)
                    {
                        // Target yaw is drift torque over its maximum times 35 degrees: ratio 0.5
                        // gives 17.5.
                        valorRotacionCamaraQueQueremos = GameManager.instance.configKartJugador.miColisionesCoche.torqueDerrapeQueAplicamos /
                                              GameManager.instance.configKartJugador
                                                  .miColisionesCoche.torqueDerrapeQueAplicamosMaximo;
                        valorRotacionCamaraQueQueremos *= maxGradosRotacionCamaraPlana;
                    }
                    else
                        valorRotacionCamaraQueQueremos = 0;
                    // Head pitch and roll are set to minus 0.85 of the kart's world pitch and
                    // roll; kart roll 10 gives head local roll -8.5.
                    rotacionCabezaArray.z = -(lrotZ * velocidadNormalizador);
                    rotacionCabezaArray.y =
                        Mathf.Lerp(rotCabY, valorRotacionCamaraQueQueremos, Time.deltaTime * velocidadAlcanzarInicio);
                    rotacionCabezaArray.x = -(lrotX * velocidadNormalizador);
                    cabeza.localEulerAngles = rotacionCabezaArray;
                }
                else if (!enPrimeraPersonaNoVR && !haciendoEfectoEnCamaraNoVR && !estabaEnBomba)
                {
                    float rotY = GameManager.instance.scriptCamaraiRDS.anguloExternoY;
                    float rotZ = GameManager.instance.scriptCamaraiRDS.anguloExternoZ;

                    float lrotY = rotY > 180 ? -(360 - rotY) : rotY;
                    float lrotZ = rotZ > 180 ? -(360 - rotZ) : rotZ;


                    float valorMaxRotacionQueQuereos;
                    float valorMaxRotacionQueQuereosZ;
                    if (haciendoDerrape)
                    {
                        valorMaxRotacionQueQuereos = GameManager.instance.configKartJugador.miColisionesCoche.torqueDerrapeQueAplicamos /
                                           GameManager.instance.configKartJugador
                                               .miColisionesCoche.torqueDerrapeQueAplicamosMaximo;
                        valorMaxRotacionQueQuereosZ = valorMaxRotacionQueQuereos;
                        valorMaxRotacionQueQuereos *= maxGradosRotacionCamaraIRdsX;
                        valorMaxRotacionQueQuereosZ *= maxGradosRotacionCamaraIRdsZ;
                    }
                    else { valorMaxRotacionQueQuereos = 0; valorMaxRotacionQueQuereosZ = 0; }


                    GameManager.instance.scriptCamaraiRDS.anguloExternoY = Mathf.LerpUnclamped(lrotY, valorMaxRotacionQueQuereos, Time.deltaTime * velocidadAlcanzarRealX);

                    GameManager.instance.scriptCamaraiRDS.anguloExternoZ = Mathf.LerpUnclamped(lrotZ, valorMaxRotacionQueQuereosZ, Time.deltaTime * velocidadAlcanzarRealZ);
                }
            }
        }

    }

    /// <summary>
    /// While RevisarEncendidoCamaraiRDSYcullings has disabled the iRDS camera and set
    /// renderAutomatico, this renders it by hand on every other call: 72 calls give 36 renders.
    /// </summary>
    public void RenderCamIRDS()
    {
        if (renderAutomatico)
        {
            if(!saltarFrame)
                GameManager.instance.camaraiRDS.Render();
            saltarFrame = !saltarFrame;
        }
    }

    private void FixedUpdate()
    {

    }


    /// <summary>
    /// Changes mode. fuerzoCamaraNueva goes to destino; without it the mode cycles.
    /// yaHaTerminadoCarrera skips the cooldown and the save, forzarRecolocar is passed to the
    /// delayed recenter, and forzarPorMirarAtrasNoVR re-applies a mode even when it is already
    /// current.
    /// </summary>
    public void CambiarCamara(GameManager.TipoCamara destino =  GameManager.TipoCamara.camara3d, bool fuerzoCamaraNueva = false, bool
    yaHaTerminadoCarrera = false, bool forzarRecolocar = false,
    bool forzarPorMirarAtrasNoVR = false)
    {
        // Nothing changes while the rear-view camera reports activado.
        if (camaraTraseraNoVR && camaraTraseraNoVR.activado)
        {
            return;
        }
        // Example: a cycle at 10.3 s after one at 10.0 s is dropped, since 10.0 + 0.5 > 10.3.
        if(!fuerzoCamaraNueva && !yaHaTerminadoCarrera && tiempoCooldown + 0.5f > Time.time)
            return;
        cambiandoCamara = true;
        tiempoCooldown = Time.time;
        if (fuerzoCamaraNueva)
        {
            // A forced change turns off verticalMobile on the player progress.
            PlayerProgreso.instance.verticalMobile = false;
            // Non-VR play never uses camara3d; a request for it becomes recreativa.
            if(Config.juegoSinVR && destino == GameManager.TipoCamara.camara3d)
                destino = GameManager.TipoCamara.recreativa;
            // Asking for the current mode after the first change only recenters and returns; the
            // cooldown time has already been updated.
            if (GameManager.instance.tipoCamara == destino && noPrimeraVezCambiandoCamara && !forzarPorMirarAtrasNoVR)
            {
                RecolocarCamara(false,true );
                cambiandoCamara = false;
                return;
            }
            GameManager.instance.tipoCamara = destino;
            noPrimeraVezCambiandoCamara = true;
            // The helmet goes on layer "cabezaPiloto" in first person and "coche" in other modes.
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
            {
                if (GameManager.instance.configKartJugador.piloto.cabezaRara)
                {
                    Utils.SetLayerRecursively(GameManager.instance.configKartJugador.piloto.cabezaRara,
                        LayerMask.NameToLayer("cabezaPiloto"));
                }
            }
            else
            {
                if(GameManager.instance.configKartJugador.piloto.cabezaRara)
                    Utils.SetLayerRecursively(GameManager.instance.configKartJugador.piloto.cabezaRara, LayerMask.NameToLayer("coche"));
            }
        }
        else
        {
            // Cycling steps the enum up by one, skips camara3d in non-VR play, and wraps any value
            // above 2 back to primeraPersona.
            GameManager.instance.tipoCamara++;
            if (Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
            {
                GameManager.instance.tipoCamara++;
            }
            if ((int)GameManager.instance.tipoCamara > 2)
            {
                GameManager.instance.tipoCamara = GameManager.TipoCamara.primeraPersona;
            }
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
            {
                Utils.SetLayerRecursively(GameManager.instance.configKartJugador.piloto.cabezaRara, LayerMask.NameToLayer("cabezaPiloto"));
            }
            else
            {
                Utils.SetLayerRecursively(GameManager.instance.configKartJugador.piloto.cabezaRara, LayerMask.NameToLayer("coche"));
            }
        }
        switch (GameManager.instance.tipoCamara)
        {
            // Hands drop their powerup objects; the powerup in hand is given back to the hand that
            // held it. A hammer swaps the player hammer for the marionette one.
            case GameManager.TipoCamara.recreativa:
                PonerCamaraDios();
                if(!Config.juegoSinVR)
                    StartCoroutine(GameManager.instance.pilotoRecreativa.ActualizarAnimator());
                GameManager.instance.controladorNiebla.CambiarNieblaSegunCamara(true);

                GameManager.instance.movimientoManos.manoRaymanDcha.ApagarObjetitosPowerups();
                GameManager.instance.movimientoManos.manoRaymanIzda.ApagarObjetitosPowerups();
                if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                {
                    if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        GameManager.instance.manoRaymanDcha.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano,
                         MovimientoManos.ManoQueAgarraPowerup.derecha, true);
                    }
                    else
                    {
                        GameManager.instance.manoRaymanIzda.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano,
                            MovimientoManos.ManoQueAgarraPowerup.izda, true);
                    }

                    if(Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                    {
                        if(GameManager.instance.movimientoManos.martilloJugador !=  null)
                            GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                        if(GameManager.instance.movimientoManos.martilloMarioneta !=  null)
                            GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                    }
                }
                break;
            // In soloCabeza control a right-hand powerup goes to the pilot's remote right hand. A
            // hammer is shown, or instantiated if missing, only outside soloCabeza.
            case GameManager.TipoCamara.primeraPersona:
                PonerCamaraPrimeraPersona();
                GameManager.instance.controladorNiebla.CambiarNieblaSegunCamara(false);

                GameManager.instance.movimientoManos.manoRaymanDcha.ApagarObjetitosPowerups();
                GameManager.instance.movimientoManos.manoRaymanIzda.ApagarObjetitosPowerups();
                if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno && !Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
                {
                    if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
                    {
                        if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
                        {
                            GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano,
                             MovimientoManos.ManoQueAgarraPowerup.derecha, true);
                        }
                        else
                        {
                            GameManager.instance.manoRaymanIzda.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano,
                             MovimientoManos.ManoQueAgarraPowerup.izda, true);
                        }
                    }
                    else if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        GameManager.instance.manoRaymanDcha.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano,
                         MovimientoManos.ManoQueAgarraPowerup.derecha, true);
                    }
                    else
                    {
                        GameManager.instance.manoRaymanIzda.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano,
                         MovimientoManos.ManoQueAgarraPowerup.izda, true);
                    }
                }else if((GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno) && Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano) && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
                {
                    if (GameManager.instance.movimientoManos.martilloJugador)
                    {
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(true);
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.InstanciarMartilloAlCambiarDECamara();
                    }
                }

                break;
            // A bazooka stays lit on the right hand, or the left in modoZurdo; any other powerup
            // is turned off on both hands.
            case GameManager.TipoCamara.camara3d:
                PonerCamaraDios();
                GameManager.instance.controladorNiebla.CambiarNieblaSegunCamara(false);
                if (!Powerup.PowerupDelTipoBazoka(GameManager.instance.movimientoManos.PowerupActualEnMano))
                {
                    GameManager.instance.movimientoManos.manoRaymanDcha.ApagarObjetitosPowerups();
                    GameManager.instance.movimientoManos.manoRaymanIzda.ApagarObjetitosPowerups();

                }
                else
                {
                    if (!Config.modoZurdo)
                        GameManager.instance.movimientoManos.manoRaymanDcha.EncenderApagarPowerupQueToca(
                            GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                    else
                        GameManager.instance.movimientoManos.manoRaymanIzda.EncenderApagarPowerupQueToca(
                            GameManager.instance.movimientoManos.PowerupActualEnMano, true);
                }
                break;
        }
        // Rain, recreativa objects, layers and camera enabling/culling follow the new mode.
        GameManager.instance.PonerLluviaSegunCamara(false);
        ActualizarEstadoRecreativa();
        ActualizarLayersManosYVolanteDios();
        RevisarEncendidoCamaraiRDSYcullings();
        // Reparents and rescales the hands per mode: 0.66 under tVolanteDios in recreativa, 1
        // under the player in first person, 3.33 under the iRDS camera in camara3d.
        switch (GameManager.instance.tipoCamara)
        {
            case GameManager.TipoCamara.recreativa:
                GameManager.instance.movimientoManos.transform.SetParent(GameManager.instance.tVolanteDios);
                GameManager.instance.movimientoManos.transform.localScale = Vector3.one * 0.66f;
                GameManager.instance.movimientoManos.manoRaymanDcha.transform.localScale = Vector3.one;
                GameManager.instance.movimientoManos.manoRaymanIzda.transform.localScale = Vector3.one;
                // In recreativa the playerGenerico transform is moved to (0, -100, 0).
                GameManager.instance.playerGenerico.transform.position = Vector3.up * -100;
                if(PlayerProgreso.instance.tengoLIVActivado)
                {
                    GameManager.instance.miCochePhoton.piloto.puedoCambiarLayerPiloto = false;

                    // If either pilot has been changed before, the recreativa pilot gets the
                    // negation of the kart pilot's pilotoMostradoLIV; otherwise it gets (false,
                    // true).
                    if(GameManager.instance.pilotoRecreativa.cambiadoPorPrimeraVez ||
                        GameManager.instance.miCochePhoton.piloto.cambiadoPorPrimeraVez)
                    {
                        GameManager.instance.pilotoRecreativa.OcultarMostrarDeLaCamaraAlPiloto(!GameManager.instance.miCochePhoton.piloto.pilotoMostradoLIV);
                    }
                    else{
                        GameManager.instance.pilotoRecreativa.OcultarMostrarDeLaCamaraAlPiloto(false,true);
                    }

                    GameManager.instance.miCochePhoton.piloto.OcultarMostrarDeLaCamaraAlPiloto(false);
                    // In recreativa the liv spectator mask keeps only layer 13; the other modes
                    // use every layer except 13.
                    PlayerProgreso.instance.liv.SpectatorLayerMask = 1<<13; 
                }
                break;
            case GameManager.TipoCamara.primeraPersona:
                GameManager.instance.movimientoManos.transform.SetParent(GameManager.instance.tJugador);
                GameManager.instance.movimientoManos.transform.localScale = Vector3.one * 1;
                if(PlayerProgreso.instance.tengoLIVActivado)
                {
                    GameManager.instance.miCochePhoton.piloto.puedoCambiarLayerPiloto = true;

                    if(GameManager.instance.miCochePhoton.piloto.cambiadoPorPrimeraVez ||
                        GameManager.instance.pilotoRecreativa.cambiadoPorPrimeraVez)
                    {
                        GameManager.instance.miCochePhoton.piloto.OcultarMostrarDeLaCamaraAlPiloto(!GameManager.instance.pilotoRecreativa.pilotoMostradoLIV);
                    }

                    GameManager.instance.pilotoRecreativa.OcultarMostrarDeLaCamaraAlPiloto(false);
                    PlayerProgreso.instance.liv.SpectatorLayerMask = ~(1<<13); 
                }
                break;
            case GameManager.TipoCamara.camara3d:
                GameManager.instance.movimientoManos.transform.SetParent(GameManager.instance.camaraiRDS.transform);
                GameManager.instance.movimientoManos.transform.localScale = Vector3.one * 3.33f;
                GameManager.instance.movimientoManos.manoRaymanDcha.transform.localScale = Vector3.one;
                GameManager.instance.movimientoManos.manoRaymanIzda.transform.localScale = Vector3.one;
                GameManager.instance.scriptCamaraiRDS.SetTargetPosition();

                if(PlayerProgreso.instance.tengoLIVActivado)
                {
                    // The flag is saved before the two calls and restored after them, so
                    // pilotoMostradoLIV ends up as it was whatever those calls write to it.
                    bool pilotoObjetitoEstabaMostradoLIV = GameManager.instance.miCochePhoton.piloto.pilotoMostradoLIV;
                    GameManager.instance.miCochePhoton.piloto.puedoCambiarLayerPiloto = false;

                    if(GameManager.instance.miCochePhoton.piloto.cambiadoPorPrimeraVez ||
                        GameManager.instance.pilotoRecreativa.cambiadoPorPrimeraVez)
                    {
                        GameManager.instance.miCochePhoton.piloto.OcultarMostrarDeLaCamaraAlPiloto(false);
                        GameManager.instance.miCochePhoton.piloto.OcultarMostrarDeLaCamaraAlPiloto(true);
                    }
                    GameManager.instance.miCochePhoton.piloto.pilotoMostradoLIV = pilotoObjetitoEstabaMostradoLIV;
                    PlayerProgreso.instance.liv.SpectatorLayerMask = ~(1<<13); 
                }


                break;
        }
        GameManager.instance.eventoCambioCamara.Invoke();
        // A change after the race ends is not saved to "tipoCamara".
        if (!yaHaTerminadoCarrera)
            PersistentDataManager.SetInt("tipoCamara", (int)GameManager.instance.tipoCamara);
        GameManager.instance.configKartJugador.piloto.ActivarLimbsIK();
        // Glow moves with the view: recreativa enables the iRDS glow and disables the head glow,
        // the other modes do the reverse.
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
        {
            if (GameManager.instance.glowCamaraIRDS)
                GameManager.instance.glowCamaraIRDS.enabled = true;
            if (!glowCamaraOjos)
                glowCamaraOjos = GameManager.instance.tCabeza.GetComponent<MKGlow>();
            if (glowCamaraOjos)
                glowCamaraOjos.enabled = false;
        }
        else
        {
            if (GameManager.instance.glowCamaraIRDS)
                GameManager.instance.glowCamaraIRDS.enabled = false;
            if (!glowCamaraOjos)
                glowCamaraOjos = GameManager.instance.tCabeza.GetComponent<MKGlow>();
            if (glowCamaraOjos)
                glowCamaraOjos.enabled = true;
        }
        // An intensidadGlowEye of -1 leaves bloomIntensity as it is.
        if (glowCamaraOjos && PlayerProgreso.instance.intensidadGlowEye != -1)
            glowCamaraOjos.bloomIntensity = PlayerProgreso.instance.intensidadGlowEye;
        CambiarRenderScaleSegunCamara();
        // The recenter waits a frame in RecolocarAlCambiar, and cambiandoCamara stays true until
        // then.
        StartCoroutine(RecolocarAlCambiar(forzarRecolocar));
    }

    /// <summary>
    /// Waits one frame, recenters with saltarseLerp true and the caller's forzar, then clears
    /// cambiandoCamara.
    /// </summary>
    IEnumerator RecolocarAlCambiar(bool forzar)
    {

        yield return null;
        RecolocarCamara( false,true,forzar);
        cambiandoCamara = false;
    }

    void CambiarRenderScaleSegunCamara()
    {
    }

    /// <summary>
    /// Recenters for the current mode. nuevaDireccionCabeza recaptures the head yaw, rotacion
    /// applies the target's yaw, and SoloColocarPosicionAreaDeJuego restores only the saved zone
    /// pose. Non-VR play returns after the head and body setup, so the zone is never moved there.
    /// </summary>
    public void RecolocarCamara(bool nuevaDireccionCabeza = false, bool saltarseLerp = true,
    bool forzar = false,
    bool rotacion = true,
    bool SoloColocarPosicionAreaDeJuego = false)
    {
        // On the podium nothing is moved.
        if(GameManager.instance.enPodio)
            return;
        Transform targetARecolocarCamara = helperPosicionCabeza;
        // Clearing the headset flag ends the retry loop in LateUpdate.
        AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas = false;
        if (Config.juegoSinVR)
        {
                // 100 s since drift lets shakes through until LateUpdate sees drifting again.
                tiempoDesdeQueDejoDeHacerDDerrape = 100;
            if (meshCuerpo == null)
            {
                meshCuerpo = GameManager.instance.configKartJugador.piloto.transform.Find("MeshCuerpo/LOD0")
                    .GetComponent<SkinnedMeshRenderer>();
            }

            // Non-VR first person: the head camera sits at the helper's local pose under the
            // player, the wheel is shown and placed, and the body and helmet are hidden. The
            // helmet is created from gestorMejoras on the head bone first if missing.
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
            {
                cabeza.gameObject.SetActive(true);
                Transform helperCamara1raPersonaNoVr = GameManager.instance.tJugador.Find("tHelperCamaraNoVr1raPersona");
                helperNoVRPrimeraPersona = helperCamara1raPersonaNoVr;
                cabeza.SetParent(GameManager.instance.tJugador);
                cabeza.localPosition = helperNoVRPrimeraPersona.localPosition;
                cabeza.localEulerAngles = helperNoVRPrimeraPersona.localEulerAngles;
                GameManager.instance.tVolante.gameObject.SetActive(true);
                configuracionKart.ColocarmeVolanteDios();
                meshCuerpo.enabled = false;
                if (configuracionKart.piloto.cabezaRara == null)
                {
                    configuracionKart.piloto.cabezaRara =
                        GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(configuracionKart.piloto.cochePhotonAsociado.miTipoDeCoche),
                            1, GameManager.instance.miCochePhoton.cascoPiloto);
                    configuracionKart.piloto.cabezaRara.transform.parent = configuracionKart.piloto.huesoCabeza;
                    configuracionKart.piloto.cabezaRara.transform.position = configuracionKart.piloto.huesoCabeza.position;
                    configuracionKart.piloto.cabezaRara.transform.localEulerAngles = Vector3.zero;
                    configuracionKart.piloto.cabezaRara.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                configuracionKart.piloto.cabezaRara.SetActive(false);
            }
            else
            {
                // Other non-VR modes hide the head camera and wheel and show the body and helmet,
                // creating the helmet the same way if needed.
                cabeza.gameObject.SetActive(false);
                GameManager.instance.tVolante.gameObject.SetActive(false);
                meshCuerpo.enabled = true;
                if (configuracionKart.piloto.cabezaRara != null)
                {
                    configuracionKart.piloto.cabezaRara.SetActive(true);
                }
                else
                {
                    configuracionKart.piloto.cabezaRara =
                        GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(configuracionKart.piloto.cochePhotonAsociado.miTipoDeCoche),
                            1, GameManager.instance.miCochePhoton.cascoPiloto);
                    configuracionKart.piloto.cabezaRara.transform.parent =
                        configuracionKart.piloto.huesoCabeza;
                    configuracionKart.piloto.cabezaRara.transform.position =
                        configuracionKart.piloto.huesoCabeza.position;
                    configuracionKart.piloto.cabezaRara.transform.localEulerAngles =
                        Vector3.zero;
                    configuracionKart.piloto.cabezaRara.transform.localScale =
                        new Vector3(1f, 1f, 1f);
                    configuracionKart.piloto.cabezaRara.SetActive(true);
                }
            }

            // The right hand animator's "Agarrar" follows its state: true when driving, false with
            // grab animations stopped when free. The left hand only gets true when driving.
            if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.conduce)
                GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", true);
            else if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.libre)
            {
                GameManager.instance.manoRaymanDcha.ApagarAnimacionesAgarrePwups();
                GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", false);
            }
            if (GameManager.instance.movimientoManos.manoRaymanIzda.estadoMano == ManoRayman.EstadoMano.conduce)
                GameManager.instance.manoRaymanIzda.miAnimator.SetBool("Agarrar", true);
            return;
        }
        // Restores the pose saved at the end of the last full recenter;
        // ComprobarPosicionesErroneas uses this path.
        if (SoloColocarPosicionAreaDeJuego)
        {
            tZonaDeJuego.localPosition = oldPosAreaJuego;
            tZonaDeJuego.localEulerAngles = oldRotAreaJuego;
            tZonaDeJuego.localScale = oldScaleAreaJuego;
            return;
        }
        switch (GameManager.instance.tipoCamara)
        {
            // Example: player scale 2 gives zone scale 1.5 × 2 = 3.
            case GameManager.TipoCamara.primeraPersona:
                if(referenciaParaPonerCamaraEnPrimeraPersona == null)
                {
                    referenciaParaPonerCamaraEnPrimeraPersona = tJugador.Find("RotadorParaAnimacionesCarroceria/helper-conduccion");
                }
                tZonaDeJuego.localScale = Vector3.one * 1.5f * tJugador.localScale.x;
                targetARecolocarCamara = referenciaParaPonerCamaraEnPrimeraPersona;
                break;
            // VR recreativa moves helperPosicionCabeza to the posicionCabeza pose under
            // tVolanteDios, and the zone is parented to tVolanteDios. Non-VR moves the helper to
            // (3000, 3000, 3000) with identity rotation.
            case GameManager.TipoCamara.recreativa:
                tZonaDeJuego.localScale = Vector3.one * 1f;
                GameManager.instance.tVolante.SetParent(null);
                if (!Config.juegoSinVR)
                {
                    targetARecolocarCamara.position = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.posicionCabeza.position;
                }
                else
                {
                    targetARecolocarCamara.position = Vector3.one * 3000;
                }

                tZonaDeJuego.SetParent(GameManager.instance.tVolanteDios);
                if (!Config.juegoSinVR)
                {

                    targetARecolocarCamara.rotation = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.posicionCabeza.rotation;
                }
                else
                {
                    targetARecolocarCamara.rotation = Quaternion.identity;
                }
                break;
            case GameManager.TipoCamara.camara3d:
                // Zone goes under the iRDS camera 1.5 above it with the head offset removed, the
                // iRDS follow settings are fixed (height 4, distance 10, dampings 2 and 3.2), and
                // the zone is flattened to yaw.
                if (tipoCamara3d == TipoCamara3d.coche)
                {
                    tZonaDeJuego.localScale = Vector3.one * 5f;
                    targetARecolocarCamara = GameManager.instance.camaraiRDS.transform;
                    tZonaDeJuego.rotation = targetARecolocarCamara.rotation;
                    tZonaDeJuego.SetParent(GameManager.instance.camaraiRDS.transform);
                    tZonaDeJuego.position = targetARecolocarCamara.position + Vector3.up *1.5f;
                    Vector3 desplazamientoCabeza = cabeza.transform.position - tZonaDeJuego.position;
                    tZonaDeJuego.position -= desplazamientoCabeza;


                    GameManager.instance.scriptCamaraiRDS.overrideLookAt = true;
                    GameManager.instance.scriptCamaraiRDS.height = 4;
                    GameManager.instance.scriptCamaraiRDS.distance = 10;
                    GameManager.instance.scriptCamaraiRDS.rotationDamping = 2;
                    GameManager.instance.scriptCamaraiRDS.heightDamping = 3.2f;
                    GameManager.instance.scriptCamaraiRDS.SetTargetPosition();

                    GameManager.instance.RecolocarVolanteEnRecreativa();
                    tZonaDeJuego.eulerAngles = Vector3.up * tZonaDeJuego.eulerAngles.y;
                }

                // Fixed sub-mode: zone unparented at scale 25 and aimed at the iRDS camera.
                if (tipoCamara3d == TipoCamara3d.fija)
                {
                    tZonaDeJuego.localScale = Vector3.one * 5f*5;
                    targetARecolocarCamara = GameManager.instance.camaraiRDS.transform;
                    tZonaDeJuego.SetParent(null);

                    GameManager.instance.RecolocarVolanteEnRecreativa();
                }

                break;
        }
        if (nuevaDireccionCabeza)
        {
            eulerAnglesCabezaEnEjeYAntesDeRecolocar = -cabeza.transform.localRotation.eulerAngles.y;
        }
        // Copy the target rotation, turn by the saved head yaw, then drop pitch and roll.
        if (rotacion)
        {
            tZonaDeJuego.rotation = targetARecolocarCamara.rotation;
            tZonaDeJuego.Rotate(Vector3.up, eulerAnglesCabezaEnEjeYAntesDeRecolocar);
            tZonaDeJuego.transform.eulerAngles = new Vector3(0, tZonaDeJuego.transform.eulerAngles.y, 0);
        }

        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d && tipoCamara3d == TipoCamara3d.fija)
        {
            tZonaDeJuego.position = targetARecolocarCamara.position + Vector3.up * 25;
        }
        else
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d && tipoCamara3d == TipoCamara3d.saltos)
        {
            var posicion = targetARecolocarCamara.position;
            tZonaDeJuego.position = posicion;
        }
        else
        {
            tZonaDeJuego.position = targetARecolocarCamara.position;
        }

        // Wheel setups add a user head offset: cabezaPosExtraX 1 adds (1 - 0.5) × 0.3 = 0.15 up,
        // and cabezaPosExtraZ 0 adds 0.15 on local z.
        if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
        {
            cabeza.transform.localPosition += new Vector3(0, (PlayerProgreso.instance.cabezaPosExtraX - 0.5f) * 0.3f, (PlayerProgreso.instance.cabezaPosExtraZ - 0.5f) * -1 * 0.3f);
        }
        // Shifts the zone by the head's offset from it, so the head, rather than the zone origin,
        // lands on the target.
        Vector3 desplazamientoDeCabeza = cabeza.transform.position - tZonaDeJuego.position;
        tZonaDeJuego.position -= desplazamientoDeCabeza;
        // The wheel is placed for the new layout after the zone has moved.
        switch (GameManager.instance.tipoCamara)
        {
            case GameManager.TipoCamara.primeraPersona:
                configuracionKart.ColocarmeVolanteDios();
                break;
            case GameManager.TipoCamara.recreativa:
                GameManager.instance.RecolocarVolanteEnRecreativa();
                break;
            case GameManager.TipoCamara.camara3d:
                GameManager.instance.RecolocarVolanteEnRecreativa();
                break;
        }
        // Saves the pose that a later SoloColocarPosicionAreaDeJuego call restores.
        oldPosAreaJuego = tZonaDeJuego.localPosition;
        oldRotAreaJuego = tZonaDeJuego.localEulerAngles;
        oldScaleAreaJuego = tZonaDeJuego.localScale;
        if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.conduce)
            GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", true);
        else if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.libre)
        {
            GameManager.instance.manoRaymanDcha.ApagarAnimacionesAgarrePwups();
            GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", false);
        }
        if (GameManager.instance.movimientoManos.manoRaymanIzda.estadoMano == ManoRayman.EstadoMano.conduce)
            GameManager.instance.manoRaymanIzda.miAnimator.SetBool("Agarrar", true);
        // When steering comes from controller rotation, the hand anchor point is refreshed after
        // the move.
        if (Config.giroDetectadoPorRotacionDelMando)
        {
            GameManager.instance.movimientoManos.ActualizarPuntoReferenciaParaAnclarMano();
        }
    }



    /// <summary>
    /// In a race, recenters unless the vehicle is amartillado; outside a race it always recenters.
    /// </summary>
    void RecolocarAlPonerseGafas()
    {
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera &&
            GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo != ColisionesCoche.EstadoVehiculo.amartillado)
        {
            RecolocarCamara(false, true);
        }
        else if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera)
        {

            RecolocarCamara(false, true);
        }
    }

    /// <summary>
    /// Non-VR play coming from first person gets its head back under the player at zero local pose.
    /// The coche sub-mode sets hands to 10/3 and the zone to 1 (recreativa already under
    /// tVolanteDios) or 5, then recenters. Fixed camara3d uses scale 25.
    /// </summary>
    void PonerCamaraDios()
    {
        if (Config.juegoSinVR)
        {
            if (enPrimeraPersonaNoVR)
            {
                enPrimeraPersonaNoVR = false;
                GameManager.instance.tCabeza.SetParent(GameManager.instance.tJugador);

                GameManager.instance.tCabeza.localPosition = new Vector3(0, 0, 0);
                GameManager.instance.tCabeza.localEulerAngles = new Vector3(0, 0, 0);
                GameManager.instance.tCabeza.GetComponent<Camera>().nearClipPlane = 0.01f;
            }
        }

        if (tipoCamara3d == TipoCamara3d.coche)
        {
            GameManager.instance.movimientoManos.transform.localScale = Vector3.one * (10f / 3f);
            GameManager.instance.movimientoManos.manoRaymanDcha.transform.localScale = Vector3.one;
            GameManager.instance.movimientoManos.manoRaymanIzda.transform.localScale = Vector3.one;
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && tZonaDeJuego.parent == GameManager.instance.tVolanteDios)
            {
                tZonaDeJuego.localScale = Vector3.one;
            }
            else
            {
                tZonaDeJuego.localScale = Vector3.one * 5;
            }
            GameManager.instance.movimientoManos.ActualizarDistanciasAnclaje();
            RecolocarCamara(false, true);
        }
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d && tipoCamara3d == TipoCamara3d.fija)
        {
            tZonaDeJuego.localScale = Vector3.one * 5f * 5;
            RecolocarCamara(false, true);
        }
    }

    /// <summary>
    /// Places the zone at helper-conduccion turned by the saved head yaw and shifts it so the head
    /// lands there. It then parents the zone to helperParaAntimareo, keeping the world pose, and
    /// scales zone and hands by the player's x scale. RecolocarCamara runs before
    /// enPrimeraPersonaNoVR is set, and non-VR play then moves the head under the kart.
    /// </summary>
    void PonerCamaraPrimeraPersona()
    {
        if(helperConduccion ==  null)
        {
            helperConduccion = tJugador.Find("RotadorParaAnimacionesCarroceria/helper-conduccion");
        }
        tZonaDeJuego.rotation = helperConduccion.rotation;
        tZonaDeJuego.Rotate(Vector3.up, CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar);
        tZonaDeJuego.position = helperConduccion.position;

        Vector3 desplazamientoCabeza = cabeza.transform.position - tZonaDeJuego.position;
        tZonaDeJuego.position -= desplazamientoCabeza;

        if(helperParaAntimareo==  null)
        {
            helperParaAntimareo = new GameObject().transform;
            helperParaAntimareo.SetParent(tJugador);
            helperParaAntimareo.localPosition = Vector3.zero;
            helperParaAntimareo.localEulerAngles = Vector3.zero;
            helperParaAntimareo.name = "El_Player_Esta_Aqui";
        }
        tZonaDeJuego.SetParent(helperParaAntimareo);
        tZonaDeJuego.localScale = Vector3.one * 1.5f * tJugador.localScale.x;
        RecolocarCamara(false, true);
        GameManager.instance.movimientoManos.transform.localScale = Vector3.one * 1f * tJugador.localScale.x;
        GameManager.instance.movimientoManos.ActualizarDistanciasAnclaje();
        GameManager.instance.configKartJugador.ActivarIKPiloto();

        if (Config.juegoSinVR)
        {
            enPrimeraPersonaNoVR = true;
            GameManager.instance.tCabeza.SetParent(GameManager.instance.configKartJugador.transform);

            GameManager.instance.manoRaymanDcha.gameObject.SetActive(true);
            GameManager.instance.manoRaymanIzda.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Recreativa turns sky lens flares off, when present, and every object in objetosRecreativa
    /// on; other modes do the reverse.
    /// </summary>
    void ActualizarEstadoRecreativa()
    {
        if (GameManager.instance.tipoCamara == (GameManager.TipoCamara.recreativa))
        {
            if (TelevisionManager.instance.lensFlaresSky != null)
            {
                TelevisionManager.instance.SetActiveLensFlares(false);
            }
            foreach (GameObject objetosRecreativa in GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.objetosRecreativa)
            {
                objetosRecreativa.SetActive(true);
            }
        }
        else
        {
            if (TelevisionManager.instance.lensFlaresSky != null)
            {
                TelevisionManager.instance.SetActiveLensFlares(true);
            }
            foreach (GameObject objetosRecreativa in GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.objetosRecreativa)
            {
                objetosRecreativa.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Recreativa moves hands, right hand, wheel and FPS counter to layer "sala". Other modes use
    /// "Default", with the FPS counter and indicadores on "TransparentFX".
    /// </summary>
    void ActualizarLayersManosYVolanteDios()
    {
        if (GameManager.instance.tipoCamara == (GameManager.TipoCamara.recreativa))
        {
            int layerRecreativa = LayerMask.NameToLayer("sala");
            Utils.SetLayerRecursively(GameManager.instance.movimientoManos.gameObject, layerRecreativa);
            Utils.SetLayerRecursively(GameManager.instance.manoRaymanDcha.gameObject, layerRecreativa);
            Utils.SetLayerRecursively(GameManager.instance.tVolante.gameObject, layerRecreativa);
            if (GameManager.instance && GameManager.instance.fpsCounter)
                Utils.SetLayerRecursively(GameManager.instance.fpsCounter.gameObject, layerRecreativa);
        }
        else
        {
            int layerNormal = LayerMask.NameToLayer("Default");
            Utils.SetLayerRecursively(GameManager.instance.movimientoManos.gameObject, layerNormal);
            Utils.SetLayerRecursively(GameManager.instance.manoRaymanDcha.gameObject, layerNormal);
            Utils.SetLayerRecursively(GameManager.instance.tVolante.gameObject, layerNormal);
            if (GameManager.instance.fpsCounter)
                Utils.SetLayerRecursively(GameManager.instance.fpsCounter.gameObject, LayerMask.NameToLayer("TransparentFX"));
            Utils.SetLayerRecursively(GameManager.instance.indicadores.gameObject, LayerMask.NameToLayer("TransparentFX"));
        }
    }

    /// <summary>
    /// Over two frames, puts the wheel on "sala" and then sets the PantallaRecreativa object under
    /// tVolanteDios to layer 2.
    /// </summary>
    IEnumerator CambiarLayertVolante()
    {
        yield return null;
        Utils.SetLayerRecursively(GameManager.instance.tVolante.gameObject, LayerMask.NameToLayer("sala"));
        yield return null;
        GameManager.instance.tVolanteDios.Find("Pantalla/PantallaRecreativa").gameObject.layer = 2;
    }

    /// <summary>
    /// Non-VR setup: the iRDS camera renders to the screen, and the head camera gets a mask built
    /// from the name "Nothing", a black clear and no flares. A rear-view prefab is linked to this
    /// manager and attached to the car at (0, 3.2, 5.7), turned 180 in yaw and 13 in pitch.
    /// </summary>
    void UsarCamaraiRDSComoPrincipal()
    {
        Camera camaraPrincipal = GameManager.instance.tCabeza.GetComponent<Camera>();
        FlareLayer flareCamaraPrincipal = GameManager.instance.tCabeza.GetComponent<FlareLayer>();

        GameManager.instance.camaraiRDS.enabled = true;
        GameManager.instance.camaraiRDS.targetTexture = null;
        GameManager.instance.ConfigurarParametrosCamaraiRDS();
        camaraPrincipal.cullingMask = LayerMask.GetMask(new string[] { "Nothing" });
        camaraPrincipal.clearFlags = CameraClearFlags.SolidColor;
        camaraPrincipal.backgroundColor = Color.black;
        flareCamaraPrincipal.enabled = false;
        GameObject copiaCamaraIrds = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "CamaraVistaAtrasNoVRContenedor");
        copiaCamaraIrds.GetComponent<CamaraTraseraNoVR>().camaraManager = this;
        copiaCamaraIrds.transform.transform.SetParent(GameManager.instance.miCochePhoton.transform);
        copiaCamaraIrds.transform.transform.localPosition = new Vector3(0, 3.2f, 5.7f);
        copiaCamaraIrds.transform.transform.localEulerAngles = new Vector3(13, 180, 0);
    }

    /// <summary>
    /// Resets renderAutomatico, then sets per mode which camera draws and the head camera's culling
    /// and clear flags. Only VR recreativa at low quality disables the iRDS camera and hands its
    /// rendering to RenderCamIRDS.
    /// </summary>
    void RevisarEncendidoCamaraiRDSYcullings()
    {
        //Camara principal y sus flares   
        Camera camaraPrincipal = GameManager.instance.tCabeza.GetComponent<Camera>();
        FlareLayer flareCamaraPrincipal = GameManager.instance.tCabeza.GetComponent<FlareLayer>();
        renderAutomatico = false;
        switch (GameManager.instance.tipoCamara)
        {
            case GameManager.TipoCamara.recreativa:
                if (!Config.juegoSinVR && ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
                {
                    GameManager.instance.camaraiRDS.enabled = false;
                    renderAutomatico = true;
                }
                else
                {
                    GameManager.instance.camaraiRDS.enabled = true;
                }
                GameManager.instance.ConfigurarParametrosCamaraiRDS();
                camaraPrincipal.cullingMask = (int)GameManager.instance.cullingParaCamaraEyeEnRecreativa;
                camaraPrincipal.clearFlags = CameraClearFlags.SolidColor;
                camaraPrincipal.backgroundColor = Color.black;
                break;
            case GameManager.TipoCamara.primeraPersona:
                GameManager.instance.camaraiRDS.enabled = false;
                GameManager.instance.tCabeza.GetComponent<Camera>().cullingMask = (int)GameManager.instance.cullingParaCamaraEyePrimeraPersona;
                camaraPrincipal.clearFlags = CameraClearFlags.Skybox;
                break;
            case GameManager.TipoCamara.camara3d:
                GameManager.instance.camaraiRDS.enabled = false;
                GameManager.instance.tCabeza.GetComponent<Camera>().cullingMask = (int)GameManager.instance.cullingParaCamaraEyeEnDios;
                camaraPrincipal.clearFlags = CameraClearFlags.Skybox;
                break;
        }

    }

    /// <summary>
    /// VR only, every 0.5 s until the podium: restores the saved zone pose when the head strays too
    /// far from the wheel.
    /// </summary>
    IEnumerator ComprobarPosicionesErroneas()
    {
        while (true)
        {
            if (GameManager.instance.movimientoManos.enPodio)
                yield break;
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
            {
                // Head height minus wheel height must stay within -0.95 to 2.5 unless the vehicle
                // is amartillado.
                var distanciaHeadVolante = GameManager.instance.tCabeza.position.y - GameManager.instance.configKartJugador.tVolante.position.y;
                var distanciaCabezaVolante = Vector3.Distance(GameManager.instance.tCabeza.position,
                    GameManager.instance.configKartJugador.tVolante.position);
                if ((distanciaHeadVolante < -0.95f ||
                     distanciaHeadVolante > 2.5f) && GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo != ColisionesCoche.EstadoVehiculo.amartillado)
                {
                    // Angles come as 0..360, so any tilt past 20 degrees from level becomes 180
                    // and blocks the reset. Example: x 350 gives 0 and allows it, x 90 gives 180
                    // and skips it.
                    float rotEnXar = GameManager.instance.configKartJugador.transform.eulerAngles.x;
                    if (Mathf.Abs(rotEnXar) > 20 && Mathf.Abs(rotEnXar) < 340)
                        rotEnXar = 180;
                    else
                        rotEnXar = 0;

                    float rotEnZar = GameManager.instance.configKartJugador.transform.eulerAngles.z;
                    if (Mathf.Abs(rotEnZar) > 20 && Mathf.Abs(rotEnZar) < 340)
                        rotEnZar = 180;
                    else
                        rotEnZar = 0;
                    if(rotEnXar <30 && rotEnZar <30 )
                        RecolocarCamara(true, true,false,true, true);
                }
            }
            else if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
            {
                var distanciaCabezaVolante = GameManager.instance.tCabeza.position.y - GameManager.instance.tVolanteDios.position.y;
                var distanciaCabezaVolanteDist = Vector3.Distance(GameManager.instance.tCabeza.position,
                    GameManager.instance.tVolanteDios.position);
                // Recreativa resets when the head is more than 3 below or 8 above tVolanteDios.
                if (distanciaCabezaVolante < -3 ||
                    distanciaCabezaVolante > 8)
                {
                    RecolocarCamara(true, true, false, true, true);
                }

                // Leaves the car past 4.5 and re-enters under 4; the 0.5 gap keeps a head near one
                // threshold from toggling on every check.
                if (!GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.estoyFueraDelCoche)
                {
                    if (distanciaCabezaVolanteDist > 4.5f)
                        GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.SalirDelCoche();
                }
                else
                {
                    if (distanciaCabezaVolanteDist < 4)
                        GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.EntrarEnCoche();
                }
            }

            yield return espera;
        }
    }
    /// <summary>
    /// Shows the rear camera and disables the iRDS camera, remembering the mode. From first person
    /// it forces recreativa with forzarRecolocar and forzarPorMirarAtrasNoVR set.
    /// </summary>
    public void ActivarCamaraTraseraNoVr()
    {
        camaraTraseraNoVR.camara.enabled = true;
        camaraTraseraNoVR.camara.gameObject.SetActive(true);

        GameManager.instance.camaraiRDS.enabled = false;
        anteriorCamaraAlMirarAtras = GameManager.instance.tipoCamara;
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
        {
            CambiarCamara(GameManager.TipoCamara.recreativa, true, false, true, true);
        }

    }

    /// <summary>
    /// Undoes ActivarCamaraTraseraNoVr and forces first person back when that was the remembered
    /// mode.
    /// </summary>
    public void DesactivarCamaraTraseraNoVr()
    {
        camaraTraseraNoVR.camara.enabled = false;
        camaraTraseraNoVR.camara.gameObject.SetActive(false);
        GameManager.instance.camaraiRDS.enabled = true;

        if (anteriorCamaraAlMirarAtras == GameManager.TipoCamara.primeraPersona)
        {
            CambiarCamara(GameManager.TipoCamara.primeraPersona, true, false, true, true);
        }
    }

    bool renderAutomatico;

    /// <summary>
    /// GolpeFuerte and GolpeFlojo replace the shake arguments; ninguno keeps the ones passed in.
    /// </summary>
    public enum EfectosTemblorPredefinidos
    {
        GolpeFuerte, GolpeFlojo, ninguno
    }

    /// <summary>
    /// Read by the CambiarCamara guard and by both rear-view methods.
    /// </summary>
    [HideInInspector]
    public CamaraTraseraNoVR camaraTraseraNoVR;
    GameManager.TipoCamara anteriorCamaraAlMirarAtras;
    float tiempoDeUltimoEfecto;
    /// <summary>
    /// Non-VR only, at most one shake per second, none during a bomb and none within 1 s of a drift
    /// ending. A running shake is stopped and the angles reset before the new one starts.
    /// </summary>
    public void AplicarEfectoTemblorACamaraNoVR(EfectosTemblorPredefinidos efectoPredefinido = EfectosTemblorPredefinidos.ninguno,
    float velocidad = 80, float desplazamiento = 3, float tiempo = 0.1f, int eje = 3)
    {
        if(!Config.juegoSinVR || tiempoDeUltimoEfecto + 1 > Time.time || GameManager.instance.miCochePhoton.sufriendoExplosionBomba || tiempoDesdeQueDejoDeHacerDDerrape < 1)
            return;
        tiempoDeUltimoEfecto = Time.time;


        if(corEfectoCamara != null)
        {
            StopCoroutine(corEfectoCamara);
            ColocarBienDeNuevoLasCamaras();
        }
        corEfectoCamara = StartCoroutine(EfectoCamaraNoVR(efectoPredefinido, velocidad, desplazamiento, tiempo, eje)); 
    }
    bool haciendoEfectoEnCamaraNoVR;
    Coroutine corEfectoCamara;
    /// <summary>
    /// enPrimeraPersonaNoVR is read once for the 0.75 third-person scale. Strong in third person
    /// gives speed 60, amplitude 2.25 and 0.075 s. The flag it sets keeps LateUpdate's drift tilt
    /// off the angles.
    /// </summary>
    IEnumerator EfectoCamaraNoVR(EfectosTemblorPredefinidos efectoPredefinido = EfectosTemblorPredefinidos.ninguno,
        float velocidad = 80, float desplazamiento = 3, float tiempo = 0.1f, int eje = 3)
    {
        haciendoEfectoEnCamaraNoVR = true;
        float multiplicadorSegunCamara = enPrimeraPersonaNoVR ? 1 : 0.75f;
        switch (efectoPredefinido)
        {
            case EfectosTemblorPredefinidos.GolpeFuerte:
                velocidad = 80 * multiplicadorSegunCamara;
                desplazamiento = 3 * multiplicadorSegunCamara;
                tiempo = 0.1f * multiplicadorSegunCamara;
                eje = 3;
                break;
            case EfectosTemblorPredefinidos.GolpeFlojo:
                velocidad = 40 * multiplicadorSegunCamara;
                desplazamiento = 1.5f * multiplicadorSegunCamara;
                tiempo = 0.1f * multiplicadorSegunCamara;
                eje = 3;
                break;
        }
        float timeCounter = 0;
        while (timeCounter < tiempo)
        {
            // Each frame picks cabeza or the iRDS camera and stops the iRDS script's rotation.
            Transform referenciaQueRotamos;
            if (enPrimeraPersonaNoVR)
                referenciaQueRotamos = cabeza;
            else
                referenciaQueRotamos = GameManager.instance.camaraiRDS.transform;
            GameManager.instance.scriptCamaraiRDS.desactivarRotacion = true;
            Vector3 unPoquito = referenciaQueRotamos.localEulerAngles;
            timeCounter += Time.deltaTime;
            // eje 3 is z, 2 is y, 1 is x, anything else changes nothing. At t 0.02 with speed 80,
            // sin(1.6) × 3 ≈ 3 degrees.
            if (eje == 3)
            {
                unPoquito.z = Mathf.Sin(timeCounter * velocidad) * desplazamiento;
            }
            else if (eje == 2)
            {
                unPoquito.y = Mathf.Sin(timeCounter * velocidad) * desplazamiento;
            }
            else if (eje == 1)
            {
                unPoquito.x = Mathf.Sin(timeCounter * velocidad) * desplazamiento;
            }
            referenciaQueRotamos.localEulerAngles = unPoquito;
            yield return null;
        }
        ColocarBienDeNuevoLasCamaras();
        corEfectoCamara = null;
    }

    /// <summary>
    /// Clears the shake flag, zeroes the head's local rotation and re-enables the iRDS script's
    /// rotation; the iRDS camera's angles are not set here.
    /// </summary>
    void ColocarBienDeNuevoLasCamaras()
    {
        haciendoEfectoEnCamaraNoVR = false;
        GameManager.instance.tCabeza.localEulerAngles = Vector3.zero;
        GameManager.instance.scriptCamaraiRDS.desactivarRotacion = false;
    }
}
