/*
 * Drives the local player's hands, steering wheel and held powerup in a kart race, once per frame
 * from Update. Start is a coroutine: it waits for the circuit and the kart to finish initialising,
 * caches sensor, hand and wheel transforms from GameManager.instance, and only then sets
 * startFinalizado, which UpdateMovimientoManos checks before doing anything. Each frame the hand
 * targets are worked out (in two-hand mode by snapping sensors onto a ring of wheel points that
 * turns a reference wheel), copied to the visible hands, turned into vehicle inputs, and checked
 * for end-of-race, respawn, eating and throwing. Grabbing, fusing, throwing, consuming and losing
 * a powerup all go through PowerupActualEnMano and manoQueEstaAgarrandoPowerup, and each path ends
 * by resetting both and notifying the four ManoRayman hands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using EVP;
using RootMotion.FinalIK;
using Progreso;

public class MovimientoManos : MonoBehaviour
{
    /// <summary>
    /// Combined anchoring state of both hands. DeterminarEstadoAnclajeParaModoRecreativa rebuilds
    /// it on every two-hand steering frame, and RevisarIKsManosParaModoRecreativa reads it to
    /// choose each arm's IK target.
    /// </summary>
    public EstadoAnclajeManos estadoAnclajeManos;

    [HideInInspector]
    public CamaraManager camaraManager;
    [HideInInspector]
    public ConstelacionPuntos puntosVolante;
    [HideInInspector]
    public Transform sensorManoDcha;
    [HideInInspector]
    public Transform sensorManoIzda;
    [HideInInspector]
    public Transform manoDchaVisible;
    [HideInInspector]
    public Transform manoIzdaVisible;
    [HideInInspector]
    public Transform modeloManoDchaVisible;
    [HideInInspector]
    public Transform modeloManoIzdaVisible;
    /// <summary>
    /// Per-hand anchoring flags, set and cleared only by ProcesarMano. When both are false,
    /// DireccionVolanteSegunManosVR snaps the reference wheel back to its initial rotation, so the
    /// steering output falls to 0.
    /// </summary>
    public bool manoDchaAnclada = false;
    public bool manoIzdaAnclada = false;
    /// <summary>
    /// Anchoring hysteresis: a free hand anchors when its nearest ring point is closer than
    /// distanciaAnclar, and an anchored hand lets go only when it is farther than
    /// distanciaDesanclar. Both values are replaced in Start by ActualizarDistanciasAnclaje; in
    /// first person they scale with the player's X scale, so a scale of 2 gives 0.2 to anchor and
    /// 0.4 to release.
    /// </summary>
    private float distanciaAnclar = 0.1f;
    private float distanciaDesanclar = 0.02f;
    [HideInInspector]
    public Transform[] arrayPuntosVolante;
    /// <summary>
    /// Indices into arrayPuntosVolante, with -1 meaning no point. The previous pair holds the ring
    /// point each hand sat on last frame and is the baseline for how many points the hand slid this
    /// frame; the current pair is written only at the moment a hand anchors.
    /// </summary>
    private int indiceAnteriorAncladoManoDcha = -1;
    private int indiceAnteriorAncladoManoIzda = -1;
    private int indiceManoDchaAnclado = -1;
    private int indiceManoIzdaAnclado = -1;
    [HideInInspector]
    public Transform tVolanteReferencia;
    [HideInInspector]
    public Transform tVolanteVisualDios;
    [HideInInspector]
    public Transform tVolanteVisualKart;
    [HideInInspector]
    public Transform tPowerupActivoManoPrincipal;
    [HideInInspector]
    public bool llevoPowerupRecogidoDelSuelo;
    /// <summary>
    /// Limit in degrees on either side of the reference wheel's initial rotation. It is also the
    /// divisor that normalises the steering output, and ActualizarReferenciasVolante uses it to
    /// build the two limit rotations.
    /// </summary>
    public float rotacionMaximaVolante = 90f;
    public float velocidadLerpGiroVolante = 5f;
    public bool lerpGiroVolante = true;
    /// <summary>
    /// Both limits are built by ActualizarReferenciasVolante and are used only to choose the sign
    /// of the steering output, by whichever limit the wheel is nearer to.
    /// </summary>
    Quaternion rotacionVolanteEnLimiteDerecha; //Quaternion que representa el local rotation del volante en su rotacion maxima derecha
    Quaternion rotacionVolanteEnLimiteIzquierda; //Quaternion que representa el local rotation del volante en su rotacion maxima izquierda
    [HideInInspector]
    public float inputVolanteNormalizado;
    /// <summary>
    /// Vehicle controller of GameManager.instance.tJugador, fetched in Start. While it is null
    /// UpdateMovimientoManos returns at once and VelocidadCocheJugador returns 0.
    /// </summary>
    VehicleController m_vehicle;
    Transform tPuntosReferencia;
    [HideInInspector]
    public ManoRayman manoRaymanDcha;
    [HideInInspector]
    public ManoRayman manoRaymanIzda;
    public Transform tOffsetIKDchaLibre;
    public Transform tOffsetIKIzdaLibre;
    public Transform tOffsetIKDchaConduciendo;
    public Transform tOffsetIKIzdaConduciendo;
    public Transform tOffsetManoHijaVolanteDcha;
    public Transform tOffsetManoHijaVolanteIzda;
    public Transform tOffsetPivotAgarrarDcha;
    public Transform tOffsetPivotAgarrarIzda;
    public Transform tOffsetPivotLibreDcha;
    public Transform tOffsetPivotLibreIzda;
    public Transform tOffsetPivotLibreConKinectDcha;
    public Transform tOffsetPivotLibreConKinectIzda;
    public Transform tIndexManoDerecha;
    public Transform tIndexManoIzquierda;

    [HideInInspector]
    public ManoQueAgarraPowerup manoQueEstaAgarrandoPowerup;

    /// <summary>
    /// Backing field of PowerupActualEnMano. The property adds no logic, and code in this class
    /// writes the field both directly and through the property, so both always hold the same value.
    /// </summary>
    [SerializeField]
    Powerup.TipoPowerup powerupActualEnMano = Powerup.TipoPowerup.ninguno;
    public Powerup.TipoPowerup PowerupActualEnMano
    {
        get { return powerupActualEnMano; }
        set { powerupActualEnMano = value; }
    }
    /// <summary>
    /// Prefabs chosen by powerup family in PrefabParaTipoDePowerup and LanzarPowerupActual.
    /// InstanciarPowerup uses only each prefab's name, to fetch a matching instance from the
    /// "dinamicas" asset bundle.
    /// </summary>
    public GameObject prefabGallina;
    public GameObject prefabMartillo;
    public GameObject prefabLata;
    public GameObject prefabEscudo;
    public GameObject prefabPocionMaxi;
    public GameObject prefabPocionMini;
    public GameObject prefabPlatano;
    public GameObject prefabBazoka;
    public GameObject prefabTocho;
    public GameObject prefabHielo;

    /// <summary>
    /// Respawn cooldown gate: cleared when a respawn is requested and set again by Update once
    /// tiempoDesdeUltimoRespawn passes 4 seconds, so respawns are at least 4 seconds apart.
    /// </summary>
    bool puedeRespawnear = true;

    [HideInInspector]
    public Transform tHelperManoDcha;

    /// <summary>
    /// How the two ManoRayman hands are parented right now: both on their rig transforms, both on
    /// the wheel, or split one each way. The Poner... methods check it to skip re-parenting when
    /// the requested state is already in place.
    /// </summary>
    EstadoParentescoManos estadoParentescoManos;

    /// <summary>
    /// Which hand led the last rotation of the reference wheel; set to ninguno whenever neither
    /// hand is anchored.
    /// </summary>
    [HideInInspector]
    public EstadoConduccionVolante estadoConduccionVolanteActual;
    /// <summary>
    /// Per-frame hand targets written by ProcesarMano and read by UpdateMovimientoManos in two-hand
    /// mode; each is either snapped to a ring point facing the wheel centre or copied from the
    /// sensor.
    /// </summary>
    private Vector3 posicionTargetManoDerecha = Vector3.zero;
    private Vector3 posicionTargetManoIzquierda = Vector3.zero;
    private Quaternion rotacionTargetManoDerecha = Quaternion.identity;
    private Quaternion rotacionTargetManoIzquierda = Quaternion.identity;

    /// <summary>
    /// Visible hand offsets from the kart on the previous frame. The smoothed two-hand path lerps
    /// these towards the new target offset and then adds the kart position, so the smoothing
    /// happens in kart-relative space and the hands do not trail behind a moving kart. Seeded in
    /// Start.
    /// </summary>
    private Vector3 posicionRelativaManoDerechaRespectoAJugadorAnterior = Vector3.zero;
    private Vector3 posicionRelativaManoIzquierdaRespectoAJugadorAnterior = Vector3.zero;

    public float suma = 0.1f;

    private Vector3 posicionAnteriorSensorManoKinectDcha = Vector3.zero;
    private Vector3 posicionAnteriorSensorManoKinectIzda = Vector3.zero;

    //PowerUps
    public GameObject martilloJugador = null;
    public GameObject martilloMarioneta = null;

    [HideInInspector]
    public GameObject BazokaJugador = null;
    [HideInInspector]
    public Bazoka ScriptBazokaJugador = null;

    [HideInInspector]
    public GameObject BazokaMarioneta = null;
    [HideInInspector]
    public Bazoka ScriptBazokaMarioneta = null;
    /// <summary>
    /// Lifetime that TiempoMartillo gives a hammer before it waits for any running fusion to end
    /// and destroys the hammer models.
    /// </summary>
    WaitForSeconds duracionMartillo = WaitsForCorutines.dameEspera(8);
    /// <summary>
    /// Hand speed above which a held powerup counts as thrown; Start sets it to 1.4 with a tracker
    /// and 2 otherwise. It is also the speed a hand must stay below for the slow near-the-mouth
    /// consume rule in UpdateMovimientoManos.
    /// </summary>
    float velocidadParaLanzar;

    /// <summary>
    /// True while the pilot throws by button, which JugadorAgarraPowerup sets for a bazoka under
    /// camara3d with head-only control. It switches off the gesture powerup handling in
    /// UpdateMovimientoManos so the fire input throws instead, and makes MutarPorTrigger tolerate a
    /// remote prop without a Mutacion.
    /// </summary>
    public bool pilotoLanzadoConBotones = false;
    public bool pilotoFusionandoConBotones = false;

    /// <summary>
    /// Cached from the pilot in Start, and only when versionRecreativaConKinect is set; they stay
    /// null otherwise.
    /// </summary>
    Transform helperManoKinectDerecha;
    Transform helperManoKinectIzquierda;

    public AudioLowPassFilter efectoAudioEnOrejasParaAguaYTurbo;    //EFECTO DE AGUA EN AUDIOLISTENER

    bool startFinalizado = false;   //Flag de si he terminado el Start de este mismo script

    [HideInInspector]
    public float tiempoEnElQueAgarroElPowerup;  //tiempo handico para que al agarrar un potenciador no me auto-destruya en el rebufo i.e. auto-teledirijido...

    public Vector3 posicionDelVolanteRespectoAlAreaDeJuego;

    /// <summary>
    /// Consecutive frames where the powerup hand is near the head and slow enough. It is reset to 0
    /// when the hand goes too fast, after each consume attempt, and when a new powerup is grabbed
    /// through JugadorCogePowerupEnManoDirectamente.
    /// </summary>
    float ticksConsecutivosIntentandoComerPowerup = 0;

    /// <summary>
    /// Latch so the end-of-race coroutine Acabar starts at most once, whichever of the two end
    /// paths reaches it first; it also closes the timeout path's early return once set.
    /// </summary>
    bool Acabada = false;

    float tiempoIrAPodio;

    /// <summary>
    /// Seconds since the last respawn request; reset to 0 by that request and advanced by Update
    /// only while the cooldown is active.
    /// </summary>
    float tiempoDesdeUltimoRespawn;

    /// <summary>
    /// The "target-ik" child of the right ManoRayman, looked up on the first podium frame that
    /// needs it and reused afterwards.
    /// </summary>
    Transform targetIkDer;

    /// <summary>
    /// Whether the gripping hand is treated as holding the wheel. Update changes it only on
    /// transitions, so each re-parenting call runs once per grab or release rather than every
    /// frame.
    /// </summary>
    public bool atachadoAVolante = false;

    /// <summary>
    /// Helper children of the visual wheel, found in Start. ActualizarPuntoReferenciaParaAnclarMano
    /// stores one of them in play-area space, and the tracker branch of Update measures grip
    /// distance against the right one.
    /// </summary>
    Transform puntoAnclajeDerecha;
    Transform puntoAnclajeIzquierda;

    private const float kOffsetDelCentroParaLookAt = -0.5f;

    public float giroCorrectorCubemanEnEjeY;

    /// <summary>
    /// One-shot flag for CalcularPowerUpRandom: once either middle-position nudge fires (bazoka
    /// held gives brirero, brirero held gives bazoka), neither fires again for this component.
    /// </summary>
    bool meHaTocadoLaAyudaDePutearAlPrimero = false;

    /// <summary>
    /// Per-frame core, called first from Update. In order it places the visible hands (computing
    /// steering from them in two-hand mode), handles the two end-of-race paths, writes throttle,
    /// brake and handbrake from the game state, then handles eating or throwing the held powerup.
    /// Early returns cut the frame short before Start finishes, without a vehicle, while waiting
    /// out the end-of-race delay, and for held types not handled here or while paused.
    /// </summary>
    void UpdateMovimientoManos()
    {
        if (!startFinalizado)
        {
            return;
        }

        if(m_vehicle == null)
        {
            return;
        }

        // Two-hand mode: steering comes from how the hands have turned the reference wheel, not
        // from the input axis, and the hands are placed from the targets ProcesarMano produced
        // inside that call.
        if (GameManager.instance.playerGenerico.tipoControlesVR == PlayerGenerico.TipoControlesVR.dosManos)
        {
            m_vehicle.steerInput = DireccionVolanteSegunManosVR();

            // versionRecreativaConKinect path: positions are smoothed relative to the kart with a
            // lerp factor of deltaTime * 20, about 0.33 at 60 frames per second, so roughly a
            // third of the remaining offset is covered each frame.
            if (GameManager.instance.versionRecreativaConKinect)
            {
                Vector3 distanciaFrameAnteriorManoDcha = posicionTargetManoDerecha - GameManager.instance.tJugador.position;
                Vector3 distanciaFrameAnteriorManoIzda = posicionTargetManoIzquierda - GameManager.instance.tJugador.position;

                manoDchaVisible.rotation = rotacionTargetManoDerecha;
                manoIzdaVisible.rotation = rotacionTargetManoIzquierda;

                manoDchaVisible.position = GameManager.instance.tJugador.position + Vector3.Lerp(posicionRelativaManoDerechaRespectoAJugadorAnterior, distanciaFrameAnteriorManoDcha, Time.deltaTime * 20);
                manoIzdaVisible.position = GameManager.instance.tJugador.position + Vector3.Lerp(posicionRelativaManoIzquierdaRespectoAJugadorAnterior, distanciaFrameAnteriorManoIzda, Time.deltaTime * 20);

                // Store the smoothed offset so next frame's lerp starts from where the hand
                // actually ended up relative to the kart.
                posicionRelativaManoDerechaRespectoAJugadorAnterior = manoDchaVisible.position - GameManager.instance.tJugador.position;
                posicionRelativaManoIzquierdaRespectoAJugadorAnterior = manoIzdaVisible.position - GameManager.instance.tJugador.position;

                manoDchaVisible.rotation = Quaternion.Lerp(manoDchaVisible.rotation, rotacionTargetManoDerecha, Time.deltaTime * 20);
                manoIzdaVisible.rotation = Quaternion.Lerp(manoIzdaVisible.rotation, rotacionTargetManoIzquierda, Time.deltaTime * 20);

                //EJE Z DEL VOLANTE VISUAL EMPIEZA A NO TENER NADA QUE VER CON EL MORRO DEL COCHE EN KINECT;
                //SE GUARDA SOLO EL ANGULO DE AFECTACION DEL VOLANTE;
                Vector3 tempeulerVolante = GameManager.instance.configKartJugador.tVolante.GetChild(0).GetChild(0).GetChild(0).localEulerAngles;
                // Only Z is taken from the visual wheel, so the kart's wheel model turns with it
                // while keeping its own X and Y. The model sits three children deep under
                // tVolante, so this depends on that hierarchy.
                tempeulerVolante.z = GameManager.instance.tVolanteVisualDios.localEulerAngles.z;
                GameManager.instance.configKartJugador.tVolante.GetChild(0).GetChild(0).GetChild(0).localEulerAngles = tempeulerVolante;
            }
            else
            {
                // Rotation-steering mode: the gripping hand keeps the rotation it gets from the
                // wheel hierarchy, so its target rotation is not copied while
                // manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR is set. In modoZurdo that
                // is the left visible hand here, otherwise the right.
                if(Config.giroDetectadoPorRotacionDelMando)
                {
                    if(Config.modoZurdo)
                    {
                        manoDchaVisible.position = posicionTargetManoDerecha;
                        manoDchaVisible.rotation = rotacionTargetManoDerecha;

                        manoIzdaVisible.position = posicionTargetManoIzquierda;

                        if (!GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR)
                        {
                            manoIzdaVisible.rotation = rotacionTargetManoIzquierda;
                        }
                    }
                    else
                    {
                        manoIzdaVisible.position = posicionTargetManoIzquierda;
                        manoIzdaVisible.rotation = rotacionTargetManoIzquierda;
                        manoDchaVisible.position = posicionTargetManoDerecha;

                        if (!GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR)
                        {
                            manoDchaVisible.rotation = rotacionTargetManoDerecha;
                        }
                    }

                }
                else
                {
                    // Plain two-hand mode copies both targets straight through.
                    manoDchaVisible.position = posicionTargetManoDerecha;
                    manoIzdaVisible.position = posicionTargetManoIzquierda;
                    manoDchaVisible.rotation = rotacionTargetManoDerecha;
                    manoIzdaVisible.rotation = rotacionTargetManoIzquierda;
                }
            }
        }
        else
        {
            // One-hand mode takes the visible hands straight from the corrected sensors; steering
            // comes from the input axis at the end of this branch.
            if (GameManager.instance.playerGenerico.tipoControlesVR == PlayerGenerico.TipoControlesVR.unaMano)
            {
                if (Config.modoZurdo)
                {
                    // With a tracker in modoZurdo, the left visible hand follows the right sensor
                    // and the right visible hand is not moved here.
                    if (Config.hayTracker)
                    {
                        manoIzdaVisible.position = sensorManoDcha.position;
                        manoIzdaVisible.rotation = sensorManoDcha.rotation;
                    }
                    else if(Config.giroDetectadoPorRotacionDelMando == true)
                    {
                        manoIzdaVisible.position = sensorManoIzda.position;
                        manoIzdaVisible.rotation = sensorManoIzda.rotation;

                        manoDchaVisible.position = sensorManoDcha.position;

                        // Sensor rotation is applied to the right hand when it is not gripping the
                        // wheel, or whenever GameManager.instance.enPodio is set.
                        if (!GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR || GameManager.instance.enPodio == true)
                        {
                            manoDchaVisible.rotation = sensorManoDcha.rotation;
                        }
                    }
                    else
					{
                        manoIzdaVisible.position = sensorManoIzda.position;
                        manoIzdaVisible.rotation = sensorManoIzda.rotation;
                        manoDchaVisible.position = sensorManoDcha.position;
                        manoDchaVisible.rotation = sensorManoDcha.rotation;
                    }
                    

                    // On the podium the wheel hand is repositioned. Its horizontal offset from the
                    // pilot (heights equalised first) is mirrored across the pilot's left axis:
                    // the signed angle from that axis comes from Vector3.Angle and the sign of the
                    // cross product's Y, and the offset is rotated by minus twice that angle about
                    // world up. An offset 20° clockwise from the axis ends up 20°
                    // counter-clockwise from it.
                    if(enPodio == true)
					{
                        if (Config.configInput != Config.ConfigsInput.Sensores)
                        {
                            Vector3 posicionRelativaDelVolanteVisual = manoIzdaVisible.position;

                            Vector3 posicionDelPlayer = GameManager.instance.configKartJugador.piloto.transform.position;

                            posicionDelPlayer.y = posicionRelativaDelVolanteVisual.y;

                            posicionRelativaDelVolanteVisual -= posicionDelPlayer;

                            Vector3 vectorPasilloVolante = GameManager.instance.configKartJugador.piloto.transform.right * -1;

                            Vector3 vectorNormalizadoPasilloVolante = vectorPasilloVolante.normalized;

                            vectorPasilloVolante = posicionDelPlayer + vectorNormalizadoPasilloVolante;

                            float ParaQueLadoGiro = Vector3.Angle(vectorNormalizadoPasilloVolante, posicionRelativaDelVolanteVisual);

                            Vector3 productoVectorial = Vector3.Cross(vectorNormalizadoPasilloVolante, posicionRelativaDelVolanteVisual);

                            if (productoVectorial.y < 0) ParaQueLadoGiro = -ParaQueLadoGiro;

                            Vector3 direccionParaMirar = Quaternion.AngleAxis(-ParaQueLadoGiro * 2f, Vector3.up) * posicionRelativaDelVolanteVisual;

                            // The right ManoRayman is parented to the visible right hand at a
                            // fixed local offset, and the pilot's right-arm IK is pointed at its
                            // "target-ik" child, so the arm follows the mirrored hand.
                            manoRaymanDcha.transform.SetParent(manoDchaVisible);
                            manoRaymanDcha.transform.localPosition = new Vector3(0.019f, 0.0272f, -0.123f);
                            manoRaymanDcha.transform.localEulerAngles = Vector3.zero;
                            manoRaymanDcha.transform.localScale = Vector3.one;
                            if (!targetIkDer) targetIkDer = manoRaymanDcha.transform.Find("target-ik").transform;
                            GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target = targetIkDer;

                            Vector3 tVolanteAlineadoConEjeRotacionPJ = posicionDelPlayer + direccionParaMirar;

                            manoDchaVisible.position = tVolanteAlineadoConEjeRotacionPJ;

                            // Fixed local Euler angles replace the sensor rotation for this podium
                            // pose.
                            manoDchaVisible.localEulerAngles = new Vector3(0.117f, -86.7f, 21.63f);
                        }
                        else if(Config.configInput == Config.ConfigsInput.Sensores && manoDchaVisible.childCount == 0)
						{
                            manoRaymanDcha.transform.SetParent(manoDchaVisible);
                            manoRaymanDcha.transform.localPosition = new Vector3(0.019f, 0.0272f, -0.123f);
                            manoRaymanDcha.transform.localEulerAngles = Vector3.zero;
                            manoRaymanDcha.transform.localScale = Vector3.one;
                            if (!targetIkDer) targetIkDer = manoRaymanDcha.transform.Find("target-ik").transform;
                            GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target = targetIkDer;
                        }
                    }

                }
                else
                {
                    if (Config.giroDetectadoPorRotacionDelMando)
                    {
                        manoDchaVisible.position = sensorManoDcha.position;
                        manoDchaVisible.rotation = sensorManoDcha.rotation;

                        manoIzdaVisible.position = sensorManoIzda.position;

                        if (!GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR || GameManager.instance.enPodio == true)
                        {
                            manoIzdaVisible.rotation = sensorManoIzda.rotation;
                        }
                    }
                    else
                    {
                        manoDchaVisible.position = sensorManoDcha.position;
                        manoDchaVisible.rotation = sensorManoDcha.rotation;
                        manoIzdaVisible.position = sensorManoIzda.position;
                        manoIzdaVisible.rotation = sensorManoIzda.rotation;
                    }

                    // Same podium mirroring as the modoZurdo branch, but read from and written to
                    // the left visible hand, with a different fixed pose and no re-parenting.
                    if (enPodio == true && Config.configInput != Config.ConfigsInput.Sensores)
                    {
                        Vector3 posicionRelativaDelVolanteVisual = manoDchaVisible.position;

                        Vector3 posicionDelPlayer = GameManager.instance.configKartJugador.piloto.transform.position;

                        posicionDelPlayer.y = posicionRelativaDelVolanteVisual.y;

                        posicionRelativaDelVolanteVisual -= posicionDelPlayer;

                        Vector3 vectorPasilloVolante = GameManager.instance.configKartJugador.piloto.transform.right * -1;

                        Vector3 vectorNormalizadoPasilloVolante = vectorPasilloVolante.normalized;

                        vectorPasilloVolante = posicionDelPlayer + vectorNormalizadoPasilloVolante;

                        float ParaQueLadoGiro = Vector3.Angle(vectorNormalizadoPasilloVolante, posicionRelativaDelVolanteVisual);

                        Vector3 productoVectorial = Vector3.Cross(vectorNormalizadoPasilloVolante, posicionRelativaDelVolanteVisual);

                        if (productoVectorial.y < 0) ParaQueLadoGiro = -ParaQueLadoGiro;

                        Vector3 direccionParaMirar = Quaternion.AngleAxis(-ParaQueLadoGiro * 2f, Vector3.up) * posicionRelativaDelVolanteVisual;

                        Vector3 tVolanteAlineadoConEjeRotacionPJ = posicionDelPlayer + direccionParaMirar;

                        manoIzdaVisible.position = tVolanteAlineadoConEjeRotacionPJ;
                        manoIzdaVisible.localEulerAngles = new Vector3(-23.3f, -72.7f, -45.5f);
                    }
                }
            }

            // Outside two-hand mode steering is the horizontal input axis, and the visual wheel
            // only copies the Z angle of the kart's steering wheel effect, except once the race
            // state is FinDeCarrera.
            m_vehicle.steerInput = AccionesJugador.instance.giroHorizontal;
            if (GameManager.instance.configKartJugador.efectosVisuales != null && GameManager.instance.configKartJugador.efectosVisuales.steeringWheel != null && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
            {
                Vector3 euler = GameManager.instance.tVolanteVisualDios.localEulerAngles;
                euler.z = GameManager.instance.configKartJugador.efectosVisuales.steeringWheel.localEulerAngles.z;
                GameManager.instance.tVolanteVisualDios.localEulerAngles = euler;
            }
        }

        // Offline finish: once finCarrera is set the player can press aceptar after 3 seconds to
        // end early through Acabar(1). The timer keeps growing every frame while finCarrera holds.
        if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline && GameManager.instance.miCochePhoton.finCarrera == true)
        {
            if (AccionesJugador.instance.aceptar && tiempoDesdeQueHePasadoMeta > 3f && !enPodio && !Acabada)
            {
                Acabada = true;
                StartCoroutine(Acabar(1));
            }
            tiempoDesdeQueHePasadoMeta += Time.deltaTime;
        }

        // Race-over timeout: with the state at FinDeCarrera and the countdown past -0.5, wait a
        // further 3 seconds and start Acabar(2). The return skips driving and powerup handling on
        // every frame of this wait; once Acabada is set the condition fails and the frame carries
        // on.
        if ( (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.FinDeCarrera) && ( GameManager.instance.tiempoRestanteParaFinalizarCarrera < -0.5f) && Acabada == false)
		{
			if (tiempoDesdeFinDeCarrera > 3f && !enPodio)
			{
				Acabada = true;
                StartCoroutine(Acabar(2));
            }
			tiempoDesdeFinDeCarrera += Time.deltaTime;
			return;
		}

		// Online races skip the fade: one second after irAPodio the podium is entered directly. It
		// shares tiempoDesdeFinDeCarrera with the timeout above, which is never reset in this
		// class.
		if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && GameManager.instance.irAPodio == true && !enPodio)
		{
			if (tiempoDesdeFinDeCarrera > 1f)
			{
				enPodio = true;
				GameManager.instance.Podio();
			}
			tiempoDesdeFinDeCarrera += Time.deltaTime;
		}

        // Before the start the handbrake is held. Holding gas charges acumulacionParaTurboSalida
        // at 2 per second up to 0.7 and at 0.1 per second above it, while releasing drains it at
        // 10 per second, clamped to 0..1. So 0.35 s of gas reaches 0.7 and a further 3 s reaches
        // 1. The charge also drives force feedback.
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera)
        {
            m_vehicle.handbrakeInput = 1;
            if (AccionesJugador.instance.gas > 0.1f)
            {
                float humFactor = 0;

                if (m_cochePhoton.acumulacionParaTurboSalida < 0.7f)
                {
                    humFactor = 2;
                }
                else
                {
                    humFactor = 0.1f;
                }
                m_cochePhoton.acumulacionParaTurboSalida += Time.deltaTime * humFactor;
            }
            else
            {
                m_cochePhoton.acumulacionParaTurboSalida -= Time.deltaTime * 10;
            }
            m_cochePhoton.acumulacionParaTurboSalida = Mathf.Clamp01(m_cochePhoton.acumulacionParaTurboSalida);
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Acelerar, m_cochePhoton.acumulacionParaTurboSalida);
        }
        else if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
        {
            // Once racing, any leftover start charge drains at 10 per second until it reaches 0.
            if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
            {
                if (m_cochePhoton.acumulacionParaTurboSalida > 0)
                {
                    m_cochePhoton.acumulacionParaTurboSalida -= Time.deltaTime * 10;
                    m_cochePhoton.acumulacionParaTurboSalida = Mathf.Clamp01(m_cochePhoton.acumulacionParaTurboSalida);
                }
                // While the vehicle is in the amartillado state every input is zeroed, so the kart
                // coasts with no throttle, brake or handbrake.
                if (GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo != ColisionesCoche.EstadoVehiculo.amartillado)
                {
                    m_vehicle.handbrakeInput = 0;
                    // Above 0.1 speed the throttle is all or nothing (gas below 0.1 gives 0,
                    // otherwise 1) and brake comes from freno. When nearly stopped brake is 0 and
                    // throttle is gas minus freno, which goes negative when freno is the larger.
                    if (m_vehicle.speed > 0.1f)
                    {
                        m_vehicle.brakeInput = AccionesJugador.instance.freno;
                        if (AccionesJugador.instance.gas < 0.1f)
                        {
                            m_vehicle.throttleInput = 0;
                        }
                        else
                        {
                            m_vehicle.throttleInput = 1;
                        }
                    }
                    else
                    {
                        m_vehicle.brakeInput = 0;
                        m_vehicle.throttleInput = AccionesJugador.instance.gas - AccionesJugador.instance.freno;
                    }
                }
                else
                {
                    m_vehicle.handbrakeInput = 0;
                    m_vehicle.throttleInput = 0;
                    m_vehicle.brakeInput = 0;
                }

                // A respawn needs the input flag, the 4-second cooldown, a normal vehicle state
                // with gravity on, and no camera change in progress; the cooldown starts before
                // RespawnPlayer is called.
                if (AccionesJugador.instance.puedoHacerRespawn)
                {
                    if (AccionesJugador.instance.respawn && puedeRespawnear && GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.normal && GameManager.instance.configKartJugador.miColisionesCoche.sinGravedad == false && camaraManager.cambiandoCamara == false)
                    {
                        tiempoDesdeUltimoRespawn = 0f;
                        puedeRespawnear = false;
                        GameManager.instance.tJugador.GetComponent<ColisionesCoche>().RespawnPlayer(0, -1, false, false);
                    }
                }
            }
            else
            {
                // Any other state before FinDeCarrera holds the handbrake with no throttle; in
                // FinDeCarrera this block leaves the inputs untouched.
                m_vehicle.handbrakeInput = 1;
                m_vehicle.throttleInput = 0;
            }
        }

        // Gesture powerup handling, only while a powerup is held and the pilot is not throwing by
        // button. The three platano combinations and the pause state return here, so those types
        // are never eaten or thrown from this method.
        if (PowerupActualEnMano != Powerup.TipoPowerup.ninguno && pilotoLanzadoConBotones == false)
        {
            if (PowerupActualEnMano == Powerup.TipoPowerup.platanoEscudo || PowerupActualEnMano == Powerup.TipoPowerup.platanoMartillo || PowerupActualEnMano == Powerup.TipoPowerup.platanoHielo || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause)
            {
                return;
            }

            // Hand position for the head-distance test: the visible hand in the
            // versionRecreativaConKinect build, otherwise the corrected sensor, with the right
            // sensor used whenever a tracker is present.
            Vector3 posActualMano = Vector3.zero;

            if(GameManager.instance.versionRecreativaConKinect)
            {
                if(manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha)
                {
                    posActualMano = GameManager.instance.tManoDchaVisible.position;
                }
                else
                {
                    posActualMano = GameManager.instance.tManoIzdaVisible.position;
                }
            }
            else if ((manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) || Config.hayTracker)
            {
                posActualMano = GameManager.instance.tSensorCorregidoManoDcha.position;
            }
            else
            {
                posActualMano = GameManager.instance.tSensorCorregidoManoIzda.position;
            }

            // Eating radius around the head: 0.46 in first person and about 1.53 with other
            // cameras (0.46 * 3.33), plus 0.3 for brireropocionmaxi, which gives about 1.83 in a
            // non first-person camera.
            float distanciaCabezaMano = Vector3.Distance(GameManager.instance.tCabeza.position, posActualMano);
            float distanciaParaComer = 0.46f;
            if (GameManager.instance.tipoCamara != GameManager.TipoCamara.primeraPersona)
            {
                distanciaParaComer *= 3.3333333f;
            }
			if (PowerupActualEnMano == Powerup.TipoPowerup.brireropocionmaxi)
			{
                distanciaParaComer += 0.3f;
            }
            // Speed of the holding hand; 0 when no hand is recorded as holding.
            float velocidadActualMAno = manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha ? AccionesJugador.instance.velocidadActualManoDerecha.magnitude : manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.izda ? AccionesJugador.instance.velocidadActualManoIzquierda.magnitude : 0;

            // The near-head block is skipped for head-only control.
            if (GameManager.instance.playerGenerico.tipoControlesVR != PlayerGenerico.TipoControlesVR.soloCabeza && distanciaCabezaMano < distanciaParaComer)
            {
                bool motoMasParada = false;
                bool esPowerUpPeligroso = false;

                // Platano, pocionmini and hielo families get a stricter 0.05 speed limit, and
                // their frame counter is set to 10 before this frame's check.
                if (Powerup.PowerupDelTipoPlatano(PowerupActualEnMano) || Powerup.PowerupDelTipoPocionMini(PowerupActualEnMano) || Powerup.PowerupDelTipoHielo(PowerupActualEnMano))
                {
                    esPowerUpPeligroso = true;
                }

                // After these assignments the tick threshold is 0 and the speed limit 2, so one
                // slow frame near the head is enough to reach the consume check below.
                int ticksComidosDeVelocidad = 3;
                float maximoVelocidadDeTick = 0.1f;
                ticksComidosDeVelocidad -= 3;
                maximoVelocidadDeTick = 2f;
                if (esPowerUpPeligroso)
                {
                    maximoVelocidadDeTick = 0.05f;
                    ticksConsecutivosIntentandoComerPowerup = 10;
                }

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha)
                {
                    if (AccionesJugador.instance.velocidadActualManoDerecha.magnitude <= maximoVelocidadDeTick)
                    {
                        motoMasParada = true;
                        ticksConsecutivosIntentandoComerPowerup++;
                    }
                }
                else
                {
                    if (AccionesJugador.instance.velocidadActualManoIzquierda.magnitude <= maximoVelocidadDeTick)
                    {
                        motoMasParada = true;
                        ticksConsecutivosIntentandoComerPowerup++;
                    }
                }

                // Any frame above the speed limit restarts the count.
                if (!motoMasParada) ticksConsecutivosIntentandoComerPowerup = 0;

                // Only pocionmaxi, brirero and escudo families are eaten by holding them at the
                // mouth: consumed inside half the radius, or anywhere in the radius while slower
                // than velocidadParaLanzar. With a 0.46 radius that half is 0.23. The counter
                // resets after each attempt whether or not it consumed.
                if (motoMasParada && ticksConsecutivosIntentandoComerPowerup > ticksComidosDeVelocidad)
                {
					if (Powerup.PowerupDelTipoPocionMaxi(PowerupActualEnMano) || Powerup.PowerupDelTipoBrirero(PowerupActualEnMano) || Powerup.PowerupDelTipoEscudo(PowerupActualEnMano))
					{
						if (distanciaCabezaMano < (distanciaParaComer / 2) || (distanciaCabezaMano < distanciaParaComer && velocidadParaLanzar > velocidadActualMAno))
						{
                            GameManager.instance.movimientoManos.soltandoPowerup = true;
                            ConsumirPowerupActual();
                        }
						ticksConsecutivosIntentandoComerPowerup = 0;
					}
                }
            }

            // Throw trigger: the throw button or a hand faster than velocidadParaLanzar, never for
            // hammer or bazoka families, which have their own handling.
            if ((AccionesJugador.instance.lanzarPowerup || velocidadActualMAno > velocidadParaLanzar) && (!Powerup.PowerupDelTipoMartillo(PowerupActualEnMano) && !Powerup.PowerupDelTipoBazoka(PowerupActualEnMano)))
            {
                // Near the head, consumable families follow the same consume rule as above and
                // everything else is thrown; soltandoPowerup is set before either attempt.
                if (distanciaCabezaMano < distanciaParaComer)
                {
                    GameManager.instance.movimientoManos.soltandoPowerup = true;

                    if (Powerup.PowerupDelTipoPocionMaxi(PowerupActualEnMano) || Powerup.PowerupDelTipoBrirero(PowerupActualEnMano) || Powerup.PowerupDelTipoEscudo(PowerupActualEnMano))
                    {
                        if (distanciaCabezaMano < (distanciaParaComer / 2) || (distanciaCabezaMano < distanciaParaComer && velocidadParaLanzar > velocidadActualMAno))
                        {
                            ConsumirPowerupActual();
                        }
                    }
                    else
                    {
                        LanzarPowerupActual();
                    }
                }
                else
                {
                    // Away from the head, non-consumables are thrown while consumables are
                    // consumed only by the button, not by a fast swing.
                    if (!Powerup.PowerupDelTipoPocionMaxi(PowerupActualEnMano) && !Powerup.PowerupDelTipoBrirero(PowerupActualEnMano) && !Powerup.PowerupDelTipoEscudo(PowerupActualEnMano))
                    {
                        GameManager.instance.movimientoManos.soltandoPowerup = true;
                        LanzarPowerupActual();
                    }
                    else if(AccionesJugador.instance.lanzarPowerup)
                    {
                        ConsumirPowerupActual();
                    }
                    
                }
            }
        }
        else if (PowerupActualEnMano != Powerup.TipoPowerup.ninguno && !Powerup.PowerupDelTipoBazoka(PowerupActualEnMano) && !Powerup.PowerupDelTipoMartillo(PowerupActualEnMano) && AccionesJugador.instance.dispararPowerup)
        {
            // With a powerup held, this branch is reached only while pilotoLanzadoConBotones is
            // true; the fire input then throws anything except hammers and bazokas.
            LanzarPowerupActual();
        }
    }

    /// <summary>
    /// End-of-race coroutine. It fades to black over one second. Case 1 (the player chose to
    /// finish) stores GetTiempoCarrera in tiempoAlDarleAEnter, force-ends every AI car that has not
    /// finished, unpauses, sets FinDeCarrera and enters the podium. Any other case force-ends AI
    /// cars only on the Photon master client and enters the podium unless enPodio is already set.
    /// </summary>
    IEnumerator Acabar(int caso)
    {
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1.0f);

        if(caso == 1)
        {
            GameManager.instance.tiempoAlDarleAEnter = GameManager.instance.GetTiempoCarrera();

            int numeroPersonas = PartidaSync.instance.datosCoches.Count;

            int totalPersonasMenosLocal = 0;

            List<IRDS.AI.IRDSCarControllerAI> cars = new List<IRDS.AI.IRDSCarControllerAI>();
            // Cars are collected with a Contains check before EndRaceForced, so each controller is
            // forced once even if several view IDs lead to it.
            foreach (int viewID in PartidaSync.instance.datosCoches.Keys)
            {
                IRDS.AI.IRDSCarControllerAI controladorIA = PartidaSync.instance.DameCochePhotonView(viewID).GetComponent<IRDS.AI.IRDSCarControllerAI>();
                if (controladorIA)
                {
                    if (!controladorIA.GetEndRace())
                    {
                        if (!cars.Contains(controladorIA))
                            cars.Add(controladorIA);
                        totalPersonasMenosLocal++;
                    }
                }
            }
            for (int i = 0; i < cars.Count; i++)
            {
                cars[i].EndRaceForced();
            }
            cars.Clear();

            if (GameManager.instance.pantallaPausa.pausado)
            {
                GameManager.instance.pantallaPausa.DesactivarPause();
            }

            GameManager.instance.estadoActualDelJuego = GameManager.estadosDelJuego.FinDeCarrera;

            enPodio = true;
            GameManager.instance.Podio();
        }
        else
        {
            int numeroPersonas = PartidaSync.instance.datosCoches.Count;

            int totalPersonasMenosLocal = 0;
            
            List<IRDS.AI.IRDSCarControllerAI> cars = new List<IRDS.AI.IRDSCarControllerAI>(); 
            // Only the master client forces AI cars to finish; other clients go straight on to the
            // podium check.
            if (PhotonNetwork.isMasterClient == true)
            
            {
				foreach (int viewID in PartidaSync.instance.datosCoches.Keys)
				{
					IRDS.AI.IRDSCarControllerAI controladorIA = PartidaSync.instance.DameCochePhotonView(viewID).GetComponent<IRDS.AI.IRDSCarControllerAI>();
					if (controladorIA)
					{
						if (!controladorIA.GetEndRace())
						{
							if (!cars.Contains(controladorIA))
								cars.Add(controladorIA);
							totalPersonasMenosLocal++;
						}
					}
				}
				for (int i = 0; i < cars.Count; i++)
				{
					cars[i].EndRaceForced();
				}
				cars.Clear();

			}

                if (!enPodio)
                {
                    enPodio = true;
                    GameManager.instance.Podio();
                }
        }
    }

    /// <summary>
    /// Replaces the held type only; hands, effects and network are not touched.
    /// </summary>
    public void SetPowerupActual(Powerup.TipoPowerup newPowerup)
	{
        PowerupActualEnMano = newPowerup;
	}

    /// <summary>
    /// When the component is destroyed, a player who held a throwable (gallina, hielo, platano,
    /// pocionmini or tocho) but never made a fast-hand throw gets the throw tutorial flagged for
    /// the next return from a race.
    /// </summary>
    void OnDestroy()
    {
        if (!heLanzadoAlgunPwUpBien && noSeLanzarPwUps)
        {
            Debug.Log("Guardado");
            Config.mostrarTutorialLanzarAlVolverDeCarrera = true;
        }
    }

    /// <summary>
    /// Setup coroutine. It polls every 0.1 s until the circuit is initialised, caches sensors,
    /// visible hands, ManoRayman hands, wheel data and vehicle, then waits frame by frame for the
    /// kart's own start before setting startFinalizado. In rotation-steering mode it waits 2 more
    /// seconds before storing the anchor reference used by Update's grip test, so until then that
    /// test uses the field's earlier value.
    /// </summary>
    IEnumerator Start()
    {
        PowerupActualEnMano = Powerup.TipoPowerup.ninguno;
        // A stored value of 1 means the gallina and brirero fusion should be steered towards;
        // MutarPorTrigger writes 2 once it happens, which reads as false here next time.
        heDeForzarFusionDeGallinaBrirero = PersistentDataManager.GetInt("hayQueForzarLaFusionGallinaBrirero", 0) == 1;

        while (GameManager.instance.inicializacionCircuitoOK == false)
        {
            yield return WaitsForCorutines.dameEspera(0.1f);
        }

        efectoAudioEnOrejasParaAguaYTurbo = GameManager.instance.playerGenerico.tOrejas.GetComponent<AudioLowPassFilter>();
        if (!efectoAudioEnOrejasParaAguaYTurbo) //Si no existe el componente como hijo de las orejas, lo anadimos, y si ya esta ponido lo deshabilitamos
        {
            efectoAudioEnOrejasParaAguaYTurbo = GameManager.instance.playerGenerico.tOrejas.gameObject.AddComponent<AudioLowPassFilter>();
        }
        // The filter starts disabled whether it was found or just added.
        efectoAudioEnOrejasParaAguaYTurbo.enabled = false;
        estadoConduccionVolanteActual = EstadoConduccionVolante.ninguno;

        camaraManager = FindObjectOfType<CamaraManager>();
        sensorManoDcha = GameManager.instance.tSensorCorregidoManoDcha;
        sensorManoIzda = GameManager.instance.tSensorCorregidoManoIzda;
        manoDchaVisible = GameManager.instance.tManoDchaVisible;
        manoIzdaVisible = GameManager.instance.tManoIzdaVisible;

        manoRaymanDcha = GameManager.instance.manoRaymanDcha;
        manoRaymanIzda = GameManager.instance.manoRaymanIzda;

        // ActualizarReferenciasVolante needs tVolanteReferencia already assigned, and
        // ActualizarDistanciasAnclaje reads the player's scale and camera type, so both run only
        // after the circuit wait above.
        ActualizarReferenciasVolante();
        ActualizarDistanciasAnclaje();

        m_vehicle = GameManager.instance.tJugador.GetComponent<VehicleController>();
        m_cochePhoton = GameManager.instance.tJugador.GetComponent<CochePhoton>();

        // Seed the previous offsets so the first smoothed frame starts from the hands' real
        // positions.
        posicionRelativaManoDerechaRespectoAJugadorAnterior = GameManager.instance.tManoDchaVisible.position - GameManager.instance.tJugador.position;
        posicionRelativaManoIzquierdaRespectoAJugadorAnterior = GameManager.instance.tManoIzdaVisible.position - GameManager.instance.tJugador.position;

        // Outside two-hand control the left ManoRayman starts in the driving pose.
        if (Config.tipoControl != PlayerGenerico.TipoControlesVR.dosManos)
        {
            GameManager.instance.movimientoManos.manoRaymanIzda.estadoMano = ManoRayman.EstadoMano.conduce;
        }

        while (!GameManager.instance.configKartJugador.startTerminado)
        {
            yield return null;
        }

        if (GameManager.instance.versionRecreativaConKinect)
        {
            helperManoKinectDerecha = GameManager.instance.configKartJugador.piloto.helperManoKinectDer;
            helperManoKinectIzquierda = GameManager.instance.configKartJugador.piloto.helperManoKinectIzq;
        }

        // Hand-tracked modes give the right-arm IK a fixed bend normal.
        if(Config.tipoControl == PlayerGenerico.TipoControlesVR.unaMano || Config.tipoControl == PlayerGenerico.TipoControlesVR.dosManos)
        {
            GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.bendNormal = new Vector3(0f, -1, -1);
        }

        startFinalizado = true;
        // Throw speed threshold: 1.4 with a tracker, 2 otherwise.
        if (Config.hayTracker)
        {
            velocidadParaLanzar = 1.4f;
        }
        else
        {
            velocidadParaLanzar = 2f;
        }

        puntoAnclajeDerecha = tVolanteVisualDios.Find("helper-manoDcha");
        puntoAnclajeIzquierda = tVolanteVisualDios.Find("helper-manoIzda");

        if (Config.giroDetectadoPorRotacionDelMando)
        {
            yield return WaitsForCorutines.dameEspera(2f);

            // After the 2-second wait, in modoZurdo outside first person, the right-arm IK is
            // pointed at the pilot's remote-hand helper if it is not already.
            if(Config.modoZurdo && GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target != GameManager.instance.configKartJugador.piloto.tHelperIKManoRemotaDcha && GameManager.instance.tipoCamara != GameManager.TipoCamara.primeraPersona)  //HACK DE MANO ARQUEADA
            {
                GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target = GameManager.instance.configKartJugador.piloto.tHelperIKManoRemotaDcha;
            }

            ActualizarPuntoReferenciaParaAnclarMano();
        }
    }

    /// <summary>
    /// Stores the grip helper (the right one in modoZurdo, otherwise the left) in playerGenerico's
    /// local space. Update compares the steering sensor's parent local position against it, so it
    /// has to be called again if the wheel moves relative to the play area.
    /// </summary>
    public void ActualizarPuntoReferenciaParaAnclarMano()
    {
        if (Config.modoZurdo == true)
        {
            posicionDelVolanteRespectoAlAreaDeJuego = GameManager.instance.playerGenerico.transform.InverseTransformPoint(puntoAnclajeDerecha.position);
        }
        else
        {
            posicionDelVolanteRespectoAlAreaDeJuego = GameManager.instance.playerGenerico.transform.InverseTransformPoint(puntoAnclajeIzquierda.position);
        }
    }
    /// <summary>
    /// Eases Time.timeScale from its current value towards escalaFinal over about half a second of
    /// real time.
    /// </summary>
    IEnumerator lerpTimescale(float escalaFinal)
    {
        float t = 0;
        float escalaInicio = Time.timeScale;
        while (t < 1)
        {
            Time.timeScale = Mathf.Lerp(escalaInicio, escalaFinal, t);
            // Advancing with unscaledDeltaTime keeps the ease running even as the time scale it is
            // changing approaches 0.
            t += Time.unscaledDeltaTime * 2f;
            yield return null;
        }

        timescalecor = null;
    }

    Coroutine timescalecor;

    /// <summary>
    /// Shared timer for the FinDeCarrera timeout and the online podium delay.
    /// </summary>
    [HideInInspector]
    float tiempoDesdeFinDeCarrera = 0f;

	[HideInInspector]
	public bool enPodio = false;

	float tiempoDesdeQueHePasadoMeta = 0;

	/// <summary>
	/// Runs the hand update, then the respawn cooldown, then two grip detectors: one for tracker
	/// sensors measuring distance to the right wheel helper (0.5, or 1 in the recreativa camera),
	/// and one for rotation steering. Each detector acts only when atachadoAVolante changes,
	/// calling a single re-parenting method per grab or release.
	/// </summary>
	void Update()
    {
        UpdateMovimientoManos();
        if (puedeRespawnear == false)
        {
            if (tiempoDesdeUltimoRespawn > 4f)
            {
                puedeRespawnear = true;
            }
            else
            {
                tiempoDesdeUltimoRespawn += Time.deltaTime;
            }
        }

        if (InputManager.instance && InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
        {
            {
                if (sensorManoDcha)
                {
                    float distanciaParaAgarramiento = 0.5f;
                    if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                    {
                        distanciaParaAgarramiento = 1;
                    }
                    // Tracker grip: attach only with an empty hand, but release whenever the
                    // sensor leaves the radius, even while holding a powerup.
                    if (Vector3.Distance(sensorManoDcha.position, puntoAnclajeDerecha.position) < distanciaParaAgarramiento)
                    {
                        if (!atachadoAVolante)
                        {
                            if (PowerupActualEnMano == Powerup.TipoPowerup.ninguno)
                            {
                                atachadoAVolante = true;
                                PonerManosVisualesHijasDelVolanteDios();
                            }
                        }
                    }
                    else
                    {
                        if (atachadoAVolante == true)
                        {
                            atachadoAVolante = false;
                            PonerManoVisualDerechaHijaDelRigYManoVisualIzdaHijaDelVolante();
                        }
                    }
                }
            }
        }
        if( Config.giroDetectadoPorRotacionDelMando && sensorManoDcha && sensorManoIzda)
        {
            // On the podium the rotation-steering grip state is frozen.
            if (GameManager.instance.enPodio == true)
            {
                return;
            }
            if (Config.modoZurdo)
            {
                float distanciaParaAgarramiento = 0.5f;

                // In modoZurdo the right sensor grips. It grabs when its parent is below the
                // anchor height plus 0.40, within 0.5 of the anchor, or always under camara3d; an
                // anchor at height 1.0 means any parent below 1.40 grabs.
                if (sensorManoDcha.parent.localPosition.y < (posicionDelVolanteRespectoAlAreaDeJuego.y + 0.40f) || Vector3.Distance(sensorManoDcha.parent.localPosition, posicionDelVolanteRespectoAlAreaDeJuego) < distanciaParaAgarramiento || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
                {
                    if (atachadoAVolante == false)
                    {
                        atachadoAVolante = true;

                        GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = true;

                        // The right hand goes to the wheel, and the shared playerGenerico flag
                        // tells UpdateMovimientoManos to stop copying that hand's sensor rotation.
                        PonerManosVisualesHijasDelVolanteDios(true, true);
                    }
                }
                else 
                { 
                    if (atachadoAVolante == true)
                    {
                        atachadoAVolante = false;
                        GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = false;

                        PonerManoVisualDerechaHijaDelRigYManoVisualIzdaHijaDelVolante(true);
                    }
                }
            }
            else
            {
                float distanciaParaAgarramiento = 0.5f;

                // Same test for the left sensor, which grips outside modoZurdo and seats the left
                // hand on the wheel.
                if (sensorManoIzda.parent.localPosition.y < (posicionDelVolanteRespectoAlAreaDeJuego.y + 0.40f) || Vector3.Distance(sensorManoIzda.parent.localPosition, posicionDelVolanteRespectoAlAreaDeJuego) < distanciaParaAgarramiento || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
                {
                    if (atachadoAVolante == false)
                    {
                        atachadoAVolante = true;

                        GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = true;

                        PonerManosVisualesHijasDelVolanteDios(true);
                    }
                }
                else
                {
                    if (atachadoAVolante == true)
                    {
                        atachadoAVolante = false;
                        GameManager.instance.playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = false;

                        PonerManoVisualDerechaHijaDelRigYManoVisualIzdaHijaDelVolante(true, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns hand motion around the wheel ring into a steering value in -0.5..0.5. Both hands are
    /// processed, right first, anchoring state and IK are refreshed, then the hand that slid more
    /// points rotates tVolanteReferencia about its own forward axis, ties going to the right hand.
    /// Output is the angle from the initial rotation over rotacionMaximaVolante, halved, and
    /// negative when the wheel is nearer the left limit: 45° of 90° towards the left gives -0.25.
    /// </summary>
    private float DireccionVolanteSegunManosVR()
    {
        int distanciaDesplazamientoMano;
        int sentidoParaMano; //-1 para derecha, 1 para izquierda
        int indiceQueGanaDcha;
        ProcesarMano(out distanciaDesplazamientoMano, out sentidoParaMano, out indiceQueGanaDcha, true);

        int distanciaDesplazamientoIzda;
        int sentidoParaIzda;
        int indiceQueGanaIzda;
        ProcesarMano(out distanciaDesplazamientoIzda, out sentidoParaIzda, out indiceQueGanaIzda, false);

        DeterminarEstadoAnclajeParaModoRecreativa();

        RevisarIKsManosParaModoRecreativa();

        if (distanciaDesplazamientoMano > 0 || distanciaDesplazamientoIzda > 0)
        {
            if (distanciaDesplazamientoMano >= distanciaDesplazamientoIzda)
            {
                estadoConduccionVolanteActual = EstadoConduccionVolante.manoDerechaManda;

                if (distanciaDesplazamientoMano != 0)
                {
                    // Turn by the slid points times gradosPuntoVolante, so 3 points at 2° each
                    // turn 6°. If that passes the limit, the wheel is reset to its initial
                    // rotation and turned exactly rotacionMaximaVolante the same way.
                    tVolanteReferencia.RotateAround(tVolanteReferencia.position, tVolanteReferencia.forward * sentidoParaMano, distanciaDesplazamientoMano * puntosVolante.gradosPuntoVolante);

                    if (Quaternion.Angle(tVolanteReferencia.localRotation, RotacionInicialVolante()) > rotacionMaximaVolante)
                    {
                        tVolanteReferencia.localRotation = RotacionInicialVolante();
                        tVolanteReferencia.RotateAround(tVolanteReferencia.position, tVolanteReferencia.forward * sentidoParaMano, rotacionMaximaVolante);
                    }
                }

                // Both baselines advance to this frame's points, but only for a hand still
                // anchored this frame (index not -1), so the other hand's slide is not carried
                // over to a later frame.
                if (indiceQueGanaDcha != -1) indiceAnteriorAncladoManoDcha = indiceQueGanaDcha;
                if (indiceQueGanaIzda != -1) indiceAnteriorAncladoManoIzda = indiceQueGanaIzda;
            }
            else
            {
                estadoConduccionVolanteActual = EstadoConduccionVolante.manoIzquierdaManda;

                if (distanciaDesplazamientoIzda != 0)
                {
                    tVolanteReferencia.RotateAround(tVolanteReferencia.position, tVolanteReferencia.forward * sentidoParaIzda, distanciaDesplazamientoIzda * puntosVolante.gradosPuntoVolante);

                    if (Quaternion.Angle(tVolanteReferencia.localRotation, RotacionInicialVolante()) > rotacionMaximaVolante)
                    {
                        tVolanteReferencia.localRotation = RotacionInicialVolante();
                        tVolanteReferencia.RotateAround(tVolanteReferencia.position, tVolanteReferencia.forward * sentidoParaIzda, rotacionMaximaVolante);
                    }
                }

                if (indiceQueGanaIzda != -1) indiceAnteriorAncladoManoIzda = indiceQueGanaIzda;
                if (indiceQueGanaDcha != -1) indiceAnteriorAncladoManoDcha = indiceQueGanaDcha;
            }
        }

        // With no anchored hand the wheel snaps back to its initial rotation, so steering returns
        // to 0 at once.
        if (!manoDchaAnclada && !manoIzdaAnclada)
        {
            estadoConduccionVolanteActual = EstadoConduccionVolante.ninguno;

            tVolanteReferencia.localRotation = RotacionInicialVolante();
        }

        // Keep the visual wheel's Z in step with the kart's steering wheel effect, leaving its X
        // and Y.
        if (GameManager.instance.configKartJugador.efectosVisuales != null && GameManager.instance.configKartJugador.efectosVisuales.steeringWheel != null)
        {
            Vector3 euler = GameManager.instance.tVolanteVisualDios.localEulerAngles;
            euler.z = GameManager.instance.configKartJugador.efectosVisuales.steeringWheel.localEulerAngles.z;
            GameManager.instance.tVolanteVisualDios.localEulerAngles = euler;
        }


        float dif = Quaternion.Angle(tVolanteReferencia.localRotation, RotacionInicialVolante());
         dif /= rotacionMaximaVolante;

        float difDerecha = Quaternion.Angle(tVolanteReferencia.localRotation, rotacionVolanteEnLimiteDerecha);
        float difIzquierda = Quaternion.Angle(tVolanteReferencia.localRotation, rotacionVolanteEnLimiteIzquierda);

        float signoDif = 1f;

        if (difDerecha > difIzquierda) signoDif = -1f;


        return dif * 0.5f * signoDif;
    }

    /// <summary>
    /// Splits the hands: one ManoRayman goes free on its visible rig hand, the other drives on the
    /// wheel. A forced call only frees the chosen hand (left when forzarIzquierda, else right) and
    /// leaves the other where it is. An unforced call does nothing if a split state is already set,
    /// and otherwise picks by modoZurdo, which frees the left hand and seats the right on
    /// helper-manoDcha.
    /// </summary>
    public void PonerManoVisualDerechaHijaDelRigYManoVisualIzdaHijaDelVolante(bool forzar = false, bool forzarIzquierda = false)
    {
        if (forzar)
        {
            if (forzarIzquierda)
            {
                estadoParentescoManos = EstadoParentescoManos.izqRigDchaVolante;

                manoRaymanIzda.ManoLibre();
                manoRaymanIzda.transform.SetParent(manoIzdaVisible);
                manoRaymanIzda.transform.localPosition = Vector3.zero;
                manoRaymanIzda.transform.localRotation = Quaternion.identity;
                manoRaymanIzda.transform.localScale = Vector3.one;
            }
            else
            {
                estadoParentescoManos = EstadoParentescoManos.dchaRigIzdaVolante;

                manoRaymanDcha.ManoLibre();
                if (!manoDchaVisible && Debugs.logs) Debug.Log("aqui esta el problema de la mano 1");
                manoRaymanDcha.transform.SetParent(manoDchaVisible);
                manoRaymanDcha.transform.localPosition = Vector3.zero;
                manoRaymanDcha.transform.localRotation = Quaternion.identity;
                manoRaymanDcha.transform.localScale = Vector3.one;
            }
        }
        else
        {
            if (estadoParentescoManos != EstadoParentescoManos.dchaRigIzdaVolante && estadoParentescoManos != EstadoParentescoManos.izqRigDchaVolante)
            {
                if (Config.modoZurdo)
                {
                    estadoParentescoManos = EstadoParentescoManos.izqRigDchaVolante;

                    manoRaymanIzda.ManoLibre();
                    manoRaymanIzda.transform.SetParent(manoIzdaVisible);
                    manoRaymanIzda.transform.localPosition = Vector3.zero;
                    manoRaymanIzda.transform.localRotation = Quaternion.identity;
                    manoRaymanIzda.transform.localScale = Vector3.one;


                    // Re-read from GameManager before seating on the wheel, so the field matches
                    // the shared instance.
                    manoRaymanDcha = GameManager.instance.manoRaymanDcha;
                    manoRaymanDcha.ManoConduce();
                    Transform tHelperManoNuevo = tVolanteVisualDios.Find("helper-manoDcha");
                    manoRaymanDcha.transform.SetParent(tHelperManoNuevo);
                    if (!tHelperManoNuevo && Debugs.logs) Debug.Log("aqui esta el problema de la mano 2");
                    manoRaymanDcha.transform.localPosition = tOffsetManoHijaVolanteDcha.localPosition;
                    manoRaymanDcha.transform.localRotation = tOffsetManoHijaVolanteDcha.localRotation;
                    manoRaymanDcha.transform.localScale = tOffsetManoHijaVolanteDcha.localScale;
                }
                else
                {
                    estadoParentescoManos = EstadoParentescoManos.dchaRigIzdaVolante;

                    manoRaymanDcha.ManoLibre();
                    manoRaymanDcha.transform.SetParent(manoDchaVisible);
                    if (!manoDchaVisible && Debugs.logs) Debug.Log("aqui esta el problema de la mano 3");
                    manoRaymanDcha.transform.localPosition = Vector3.zero;
                    manoRaymanDcha.transform.localRotation = Quaternion.identity;
                    manoRaymanDcha.transform.localScale = Vector3.one;

                    manoRaymanIzda = GameManager.instance.manoRaymanIzda;
                    manoRaymanIzda.ManoConduce();
                    Transform tHelperManoNuevo = tVolanteVisualDios.Find("helper-manoIzda");
                    manoRaymanIzda.transform.SetParent(tHelperManoNuevo);
                    manoRaymanIzda.transform.localPosition = tOffsetManoHijaVolanteIzda.localPosition;
                    manoRaymanIzda.transform.localRotation = tOffsetManoHijaVolanteIzda.localRotation;
                    manoRaymanIzda.transform.localScale = tOffsetManoHijaVolanteIzda.localScale;
                }
            }
        }
    }
    /// <summary>
    /// Frees both hands onto their visible rig transforms with an identity local pose; does nothing
    /// if the rig state is already set.
    /// </summary>
    public void PonerManosVisualesHijasDelRig()
    {
        if (estadoParentescoManos == EstadoParentescoManos.rig)
        {
            return;
        }

        estadoParentescoManos = EstadoParentescoManos.rig;

        manoRaymanDcha.ManoLibre();
        manoRaymanIzda.ManoLibre();
        manoRaymanDcha.transform.SetParent(manoDchaVisible);
        manoRaymanIzda.transform.SetParent(manoIzdaVisible);
        if (!manoDchaVisible && Debugs.logs) Debug.Log("aqui esta el problema de la mano 4");
        manoRaymanIzda.transform.localPosition = Vector3.zero;
        manoRaymanIzda.transform.localRotation = Quaternion.identity;
        manoRaymanIzda.transform.localScale = Vector3.one;
        manoRaymanDcha.transform.localPosition = Vector3.zero;
        manoRaymanDcha.transform.localRotation = Quaternion.identity;
        manoRaymanDcha.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Seats hands on the wheel helpers using the offset transforms, returning at once if the state
    /// is already volante. A forced call seats only one hand, the right when derecha. Unforced, the
    /// left hand always drives on helper-manoIzda; the right gets the driving pose only for
    /// head-only or tracker input with no powerup, and in the recreativa camera with head-only
    /// control it is parked on a body helper while lifting or holding a powerup.
    /// </summary>
    public void PonerManosVisualesHijasDelVolanteDios(bool forzar = false, bool derecha = false)
    {
        if (estadoParentescoManos == EstadoParentescoManos.volante)
        {
            return;
        }

        estadoParentescoManos = EstadoParentescoManos.volante;

        Transform tHelperManoNuevo;

        if (forzar)
        {
            if (derecha)
            {
                manoRaymanDcha.ManoConduce();
                tHelperManoNuevo = tVolanteVisualDios.Find("helper-manoDcha");
                manoRaymanDcha.transform.SetParent(tHelperManoNuevo);
                if (!tHelperManoNuevo && Debugs.logs) Debug.Log("aqui esta el problema de la mano 4");
                manoRaymanDcha.transform.localPosition = tOffsetManoHijaVolanteDcha.localPosition;
                manoRaymanDcha.transform.localRotation = tOffsetManoHijaVolanteDcha.localRotation;
                manoRaymanDcha.transform.localScale = tOffsetManoHijaVolanteDcha.localScale;
            }
            else
            {
                manoRaymanIzda.ManoConduce();
                tHelperManoNuevo = tVolanteVisualDios.Find("helper-manoIzda");
                manoRaymanIzda.transform.SetParent(tHelperManoNuevo);
                manoRaymanIzda.transform.localPosition = tOffsetManoHijaVolanteIzda.localPosition;
                manoRaymanIzda.transform.localRotation = tOffsetManoHijaVolanteIzda.localRotation;
                manoRaymanIzda.transform.localScale = tOffsetManoHijaVolanteIzda.localScale;
            }
            return;
        }

        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza || InputManager.instance && InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
        {
            if (powerupActualEnMano == Powerup.TipoPowerup.ninguno)
            {
                manoRaymanDcha.ManoConduce();
            }
        }

        manoRaymanIzda.ManoConduce();
        tHelperManoNuevo = tVolanteVisualDios.Find("helper-manoIzda");
        manoRaymanIzda.transform.SetParent(tHelperManoNuevo);
        manoRaymanIzda.transform.localPosition = tOffsetManoHijaVolanteIzda.localPosition;
        manoRaymanIzda.transform.localRotation = tOffsetManoHijaVolanteIzda.localRotation;
        manoRaymanIzda.transform.localScale = tOffsetManoHijaVolanteIzda.localScale;

        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
        {
            if (GameManager.instance.configKartJugador.miColisionesCoche.cogiendoArriba == true || GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
            {
                if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
                {
                    Transform tHelperManoNuevaFixed = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.helperManoCuerpo;

                    if (Config.juegoSinVR)
                    {
                        // Without VR the park point is tHelperManoDcha, which holds whatever an
                        // earlier unforced call stored below.
                        tHelperManoNuevaFixed = GameManager.instance.movimientoManos.tHelperManoDcha;
                    }

                    GameManager.instance.manoRaymanDcha.transform.SetParent(tHelperManoNuevaFixed);
                    GameManager.instance.manoRaymanDcha.transform.localPosition = new Vector3(0f, 0f, 0f);
                    GameManager.instance.manoRaymanDcha.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    return;
                }
            }
        }

        // Cached here for the no-VR park point above.
        tHelperManoDcha = tVolanteVisualDios.Find("helper-manoDcha");

        manoRaymanDcha.transform.SetParent(tHelperManoDcha);
        if (!tHelperManoDcha && Debugs.logs) Debug.Log("aqui esta el problema de la mano 5");
        manoRaymanDcha.transform.localPosition = new Vector3(0f, 0f, 0f);
        manoRaymanDcha.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

        manoRaymanDcha.transform.localPosition = tOffsetManoHijaVolanteDcha.localPosition;
        manoRaymanDcha.transform.localRotation = tOffsetManoHijaVolanteDcha.localRotation;
        manoRaymanDcha.transform.localScale = tOffsetManoHijaVolanteDcha.localScale;
    }

    /// <summary>
    /// The reference wheel's initial local rotation is kept by GameManager; every reset and angle
    /// measurement in this class uses it.
    /// </summary>
    private Quaternion RotacionInicialVolante()
    {
        return GameManager.instance.qRotacionLocalInicialVolanteReferencia;
    }

    /// <summary>
    /// First person uses distances that scale with the player's X scale (0.1 and 0.2 per unit);
    /// other cameras use a fixed 0.5 and 1. Release is twice the anchor distance in both cases,
    /// which keeps a hand at the edge from anchoring and releasing on alternate frames.
    /// </summary>
    public void ActualizarDistanciasAnclaje()
    {
        if(GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
        {
            distanciaAnclar = 0.1f * GameManager.instance.tJugador.localScale.x;
            distanciaDesanclar = 0.2f * GameManager.instance.tJugador.localScale.x;
        }
        else
        {
            distanciaAnclar = 0.5f;
            distanciaDesanclar = 1f;
        }
    }

    /// <summary>
    /// Caches the ring of points and builds the two limit rotations by actually rotating
    /// tVolanteReferencia: the right limit is the rotation it has on entry turned
    /// -rotacionMaximaVolante about Z, the left limit is the initial rotation turned
    /// +rotacionMaximaVolante. The transform is left at the left limit, and
    /// DireccionVolanteSegunManosVR resets it to initial while no hand is anchored.
    /// </summary>
    public void ActualizarReferenciasVolante()
    {
        puntosVolante = tVolanteReferencia.GetComponent<ConstelacionPuntos>();
        tPuntosReferencia = tVolanteReferencia.GetComponent<ConstelacionPuntos>().tPuntosReferenciaVolante;
        arrayPuntosVolante = puntosVolante.constelacionPuntosVolante;
        rotacionVolanteEnLimiteDerecha = tVolanteReferencia.localRotation = tVolanteReferencia.localRotation * Quaternion.Euler(0, 0, -rotacionMaximaVolante);//Obtenemos el local rotation del volante en el limite derecho
        tVolanteReferencia.localRotation = RotacionInicialVolante();//Volvemos a poner el local rotation que tenia el volante de referencia al principio
        rotacionVolanteEnLimiteIzquierda = tVolanteReferencia.localRotation = tVolanteReferencia.localRotation * Quaternion.Euler(0, 0, rotacionMaximaVolante);//Obtenemos el local rotation del volante en el limite izquierdo
    }


    private void SetearFlagManoAnclada(bool nuevoValor, bool manoDerecha)
    {
        if (manoDerecha)
            manoDchaAnclada = nuevoValor;
        else
            manoIzdaAnclada = nuevoValor;
    }

    private void AsignarIndiceAnteriorAnclado(int nuevoValor, bool manoDerecha)
    {
        if (manoDerecha)
            indiceAnteriorAncladoManoDcha = nuevoValor;
        else
            indiceAnteriorAncladoManoIzda = nuevoValor;
    }

    private int ObtenerIndiceAnteriorAnclado(bool manoDerecha)
    {
        if (manoDerecha)
            return indiceAnteriorAncladoManoDcha;

        return indiceAnteriorAncladoManoIzda;
    }

    private void AsignarIndiceActualAnclado(int nuevoValor, bool manoDerecha)
    {
        if (manoDerecha)
            indiceManoDchaAnclado = nuevoValor;
        else
            indiceManoIzdaAnclado = nuevoValor;
    }

    /// <summary>
    /// Index distance between this frame's and last frame's ring point, corrected for the seam
    /// where the ring wraps. If the raw gap exceeds 90% of the point count, the short way round is
    /// used and modificadorSentido becomes -1. With 360 points the threshold is (int)(360 - 36) =
    /// 324; going from 358 to 2 gives a raw 356, so the distance becomes 4 with modifier -1.
    /// </summary>
    private int DistanciaCorregida(int pIndiceGanador, int pIndiceAnteriorAnclado, out int modificadorSentido)
    {
        int umbralParaCorreccion = (int)(arrayPuntosVolante.Length - (arrayPuntosVolante.Length * 0.1f));

        modificadorSentido = 1;

        int distanciaDesplazamiento = Mathf.Abs(pIndiceGanador - pIndiceAnteriorAnclado);

        if (distanciaDesplazamiento > umbralParaCorreccion)
        {
            distanciaDesplazamiento = arrayPuntosVolante.Length - distanciaDesplazamiento;
            modificadorSentido = -1;
        }

        return distanciaDesplazamiento;
    }

    private void PoseManoConducir(bool manoDerecha)
    {
        if (manoDerecha)
            manoRaymanDcha.ManoConduce();
        else
            manoRaymanIzda.ManoConduce();
    }

    private void PoseManoLibre(bool manoDerecha)
    {
        if (manoDerecha)
            manoRaymanDcha.ManoLibre();
        else
            manoRaymanIzda.ManoLibre();
    }

    /// <summary>
    /// Only in the versionRecreativaConKinect build: either shows the pilot's wheel-gripping hand
    /// and hides that ManoRayman's renderer, or the reverse, so one version of the hand is visible
    /// at a time.
    /// </summary>
    private void EncenderApagarRenderersManoVolanteRaymanQueToquen(bool manoDerecha, bool encenderManoVolante)
    {
        if (GameManager.instance.versionRecreativaConKinect == false)
        {
            return;
        }
        if (manoDerecha)
        {
            if (encenderManoVolante)
            {
                GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteDerecha.SetActive(true);
                manoRaymanDcha.miRenderer.enabled = false;
            }
            else
            {
                GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteDerecha.SetActive(false);
                manoRaymanDcha.miRenderer.enabled = true;
            }
        }
        else
        {
            if (encenderManoVolante)
            {
                GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteIzquierda.SetActive(true);
                manoRaymanIzda.miRenderer.enabled = false;
            }
            else
            {
                GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteIzquierda.SetActive(false);
                manoRaymanIzda.miRenderer.enabled = true;
            }
        }
    }
    
    /// <summary>
    /// Per-hand step of two-hand steering. A free hand anchors to its nearest ring point when close
    /// enough (in the versionRecreativaConKinect build, when at or below point 180) and takes the
    /// driving pose; an anchored hand releases when far enough. While it stays anchored it reports
    /// how many points it slid and which way, and its target is snapped to the nearest point facing
    /// the wheel centre. A free or just-anchored hand reports distance 0 and index -1.
    /// </summary>
    private void ProcesarMano(out int distanciaDesplazamientoMano, out int sentidoParaMano, out int indiceQueGana, bool manoDerecha)
    {
        distanciaDesplazamientoMano = 0;
        sentidoParaMano = -1;
        indiceQueGana = -1;

        float minDistance = float.MaxValue;
        Vector3 posicionSensor = Vector3.zero;
        Quaternion rotacionSensor = Quaternion.identity;

        bool estadoMano = false;

        Vector3 posParaManoRemota = Vector3.zero;
        Quaternion rotParaManoRemota = Quaternion.identity;

        bool versionRecreativaConKinect = GameManager.instance.versionRecreativaConKinect;

        //OBTENER LOS DATOS DEL SENSOR A PROCESAR
        if (manoDerecha)
        {
            posicionSensor = sensorManoDcha.position;
            rotacionSensor = sensorManoDcha.rotation;

            estadoMano = manoDchaAnclada;
        }
        else
        {
            posicionSensor = sensorManoIzda.position;
            rotacionSensor = sensorManoIzda.rotation;

            estadoMano = manoIzdaAnclada;
        }

        if (estadoMano == false)
        {
            int indiceDePuntoGanador = -1;
            int contadorDePuntosAuxiliar = 0;
            // Linear scan for the nearest ring point; on equal distances the lower index is kept.
            foreach (Transform tPuntoActual in arrayPuntosVolante)
            {
                float distancia = Vector3.Distance(posicionSensor, tPuntoActual.position);

                if (distancia < minDistance)
                {
                    minDistance = distancia;
                    indiceDePuntoGanador = contadorDePuntosAuxiliar;
                }

                contadorDePuntosAuxiliar++;
            }

            bool flagPoseManoConducir = minDistance < distanciaAnclar;

            if (versionRecreativaConKinect)
            {
                // That build anchors by height instead of distance; index 180 must exist, so the
                // ring needs at least 181 points.
                flagPoseManoConducir = posicionSensor.y <= arrayPuntosVolante[180].position.y;
            }

            //Poner en poseManoConducir y asignar flag true
            if (flagPoseManoConducir)
            {
                PoseManoConducir(manoDerecha);

                SetearFlagManoAnclada(true, manoDerecha);

                AsignarIndiceAnteriorAnclado(indiceDePuntoGanador, manoDerecha);
                AsignarIndiceActualAnclado(indiceDePuntoGanador, manoDerecha);

                EncenderApagarRenderersManoVolanteRaymanQueToquen(manoDerecha, true);

                // Snap to the point and face the wheel centre: LookRotation from the centre to the
                // point with the wheel's back as up, then a 180° turn about Y so the hand faces
                // inward.
                posParaManoRemota = arrayPuntosVolante[indiceDePuntoGanador].position;
                rotParaManoRemota = Quaternion.LookRotation((arrayPuntosVolante[indiceDePuntoGanador].position - puntosVolante.tCentro.position).normalized, -tVolanteReferencia.forward);
                rotParaManoRemota = rotParaManoRemota * Quaternion.Euler(0f, 180f, 0f);
            }
            else
            {
                posParaManoRemota = posicionSensor;
                rotParaManoRemota = rotacionSensor;
            }
        }
        else
        {
            int indiceDePuntoGanador = -1;
            int contadorDePuntosAuxiliar = 0;
            foreach (Transform tPuntoActual in arrayPuntosVolante)
            {
                float distancia = Vector3.Distance(posicionSensor, tPuntoActual.position);

                if (distancia < minDistance)
                {
                    minDistance = distancia;
                    indiceDePuntoGanador = contadorDePuntosAuxiliar;
                    indiceQueGana = indiceDePuntoGanador;
                }

                contadorDePuntosAuxiliar++;
            }

            bool flagPoseManoLibre = minDistance > distanciaDesanclar;

            if (versionRecreativaConKinect)
            {
                // The margin of 0.1 times the play-area scale factor above the anchor height gives
                // that build its own hysteresis.
                flagPoseManoLibre = posicionSensor.y > arrayPuntosVolante[180].position.y + 0.1f * GameManager.instance.FactorDeEscalaZonaDeJuegoActual();
            }

            if (flagPoseManoLibre)
            {
                PoseManoLibre(manoDerecha);

                SetearFlagManoAnclada(false, manoDerecha);

                EncenderApagarRenderersManoVolanteRaymanQueToquen(manoDerecha, false);

                posParaManoRemota = posicionSensor;
                rotParaManoRemota = rotacionSensor;
            }
            else
            {
                int indiceAnteriorAnclado = ObtenerIndiceAnteriorAnclado(manoDerecha);

                int modificadorSentido = 1;

                int distanciaDesplazamiento = DistanciaCorregida(indiceDePuntoGanador, indiceAnteriorAnclado, out modificadorSentido);

                distanciaDesplazamientoMano = distanciaDesplazamiento;
                // Sliding to a higher index gives -modificadorSentido and to a lower one
                // +modificadorSentido, so a wrap from 358 to 2 (modifier -1) turns the same way as
                // 1 to 5. Equal indices keep the default -1 with distance 0.
                if (indiceDePuntoGanador != indiceAnteriorAnclado)
                {
                    if (indiceDePuntoGanador > indiceAnteriorAnclado)
                    {
                        sentidoParaMano = -1 * modificadorSentido;
                    }
                    else
                    {
                        sentidoParaMano = modificadorSentido;
                    }
                }

                posParaManoRemota = arrayPuntosVolante[indiceDePuntoGanador].position;
                rotParaManoRemota = Quaternion.LookRotation((arrayPuntosVolante[indiceDePuntoGanador].position - puntosVolante.tCentro.position).normalized, -tVolanteReferencia.forward);
                rotParaManoRemota = rotParaManoRemota * Quaternion.Euler(0f, 180f, 0f);
                //Poner manos derechas en el punto calculado y hacer que miren hacia el centro del volante
            }
        }

        // The versionRecreativaConKinect build keeps the raw sensor rotation even when the
        // position is snapped.
        if (manoDerecha)
        {
            posicionTargetManoDerecha = posParaManoRemota;
            if (versionRecreativaConKinect)
            {
                rotacionTargetManoDerecha = rotacionSensor;
            }
            else
            {
                rotacionTargetManoDerecha = rotParaManoRemota;
            }
        }
        else
        {
            posicionTargetManoIzquierda = posParaManoRemota;
            if (versionRecreativaConKinect)
            {
                rotacionTargetManoIzquierda = rotacionSensor;
            }
            else
            {
                rotacionTargetManoIzquierda = rotParaManoRemota;
            }
        }
    }

    /// <summary>
    /// Maps a powerup family to the matching prop child of the local ManoRayman that holds it: the
    /// right hand when manoQueEstaAgarrandoPowerup is derecha, the left in every other case,
    /// ninguna included. Hammer types return martilloJugador whichever hand holds it. With
    /// buscarPorTipo left at ninguno the held type is used; types not listed, ninguno among them,
    /// return null.
    /// </summary>
    public Transform DimeObjetoVisualPowerupActualEnMano(Powerup.TipoPowerup buscarPorTipo = Powerup.TipoPowerup.ninguno)
    {
        Powerup.TipoPowerup tempPowerup = PowerupActualEnMano;
        if(buscarPorTipo != Powerup.TipoPowerup.ninguno)
        {
            tempPowerup = buscarPorTipo;
        }

        switch (tempPowerup)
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
                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tGallina;
                else return manoRaymanIzda.tGallina;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tLata;
                else return manoRaymanIzda.tLata;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tEscudo;
                else return manoRaymanIzda.tEscudo;
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
            case Powerup.TipoPowerup.platanoEscudo:
            case Powerup.TipoPowerup.platanoMartillo:
            case Powerup.TipoPowerup.platanoHielo:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tPlatano;
				else return manoRaymanIzda.tPlatano;
            case Powerup.TipoPowerup.pocionmini:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tPocimaMini;
                else return manoRaymanIzda.tPocimaMini;
            case Powerup.TipoPowerup.pocionmaxi:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tPocimaMaxi;
				else return manoRaymanIzda.tPocimaMaxi;
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.martilloBrirero:
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
            case Powerup.TipoPowerup.martilloBazoka:
                return martilloJugador.transform;
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tBazoka;
                else return manoRaymanIzda.tBazoka;
            case Powerup.TipoPowerup.tocho:
                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tTocho;
                else return manoRaymanIzda.tTocho;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return manoRaymanDcha.tHielo;
                else return manoRaymanIzda.tHielo;
            default:
                return null;
        }
    }

    /// <summary>
    /// Same mapping on the pilot's remote hands, always from the held type; hammer types return
    /// martilloMarioneta.
    /// </summary>
    public Transform DimeObjetoVisualPowerupActualEnManoRemota()
    {
        switch (PowerupActualEnMano)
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

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tGallina;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tGallina;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tLata;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tLata;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tEscudo;
				else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tEscudo;
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
            case Powerup.TipoPowerup.platanoEscudo:
            case Powerup.TipoPowerup.platanoMartillo:
            case Powerup.TipoPowerup.platanoHielo:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tPlatano;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tPlatano;
            case Powerup.TipoPowerup.pocionmini:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tPocimaMini;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tPocimaMini;
            case Powerup.TipoPowerup.pocionmaxi:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tPocimaMaxi;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tPocimaMaxi;
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.martilloBrirero:
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
            case Powerup.TipoPowerup.martilloBazoka:
                return martilloMarioneta.transform;
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tBazoka;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tBazoka;
            case Powerup.TipoPowerup.tocho:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tTocho;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tTocho;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:

                if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha) return GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.tHielo;
                else return GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.tHielo;
            default:
                return null;
        }
    }

    /// <summary>
    /// Fuses the held powerup with otro by calling Mutacion.MutarCon on the local prop, then the
    /// remote prop. Both receive otro by ref, so the second call sees whatever the first left in
    /// it, and the remote prop is looked up after the first call. In button-throw mode a remote
    /// prop without Mutacion is skipped. A remote prop named "Tocho" picks the
    /// "FusionErroneaDaTocho" sound instead of "FusionHaSalidoBien".
    /// </summary>
    public void MutarPorTrigger(Powerup.TipoPowerup otro)
    {
        bool elPuñoEsElTocho = false;
        if (!pilotoLanzadoConBotones)
        {
            DimeObjetoVisualPowerupActualEnMano(Powerup.TipoPowerup.ninguno).GetComponent<Mutacion>().MutarCon(ref otro, this);
            Transform tempPunhoRemoto = DimeObjetoVisualPowerupActualEnManoRemota();
            tempPunhoRemoto.GetComponent<Mutacion>().MutarCon(ref otro, this);
            if (tempPunhoRemoto.name == "Tocho")
            {
                elPuñoEsElTocho = true;
            }
        }
        else
        {
            DimeObjetoVisualPowerupActualEnMano(Powerup.TipoPowerup.ninguno).GetComponent<Mutacion>().MutarCon(ref otro, this);

            Transform tempPunhoRemoto = DimeObjetoVisualPowerupActualEnManoRemota();
            if (tempPunhoRemoto.GetComponent<Mutacion>())
            {
                tempPunhoRemoto.GetComponent<Mutacion>().MutarCon(ref otro, this);
            }
            if (tempPunhoRemoto.name == "Tocho")
            {
                elPuñoEsElTocho = true;
            }
        }

        if (elPuñoEsElTocho)
        {
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.reproductorSonidosFusiones, "FusionErroneaDaTocho", 1f);
        }
        else
        {
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.reproductorSonidosFusiones, "FusionHaSalidoBien", 1f);
        }

		// The forced gallina and brirero fusion ends once the result is gallinaBrirero; storing 2
		// keeps Start from enabling it again.
		if (heDeForzarFusionDeGallinaBrirero)
		{
            if (powerupActualEnMano == Powerup.TipoPowerup.gallinaBrirero)
            { 
                heDeForzarFusionDeGallinaBrirero = false;
                PersistentDataManager.SetInt("hayQueForzarLaFusionGallinaBrirero", 2);
            }
        }
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "SonidoFusionNueva", 1f);
    }

    /// <summary>
    /// Prefab for a family, or null for types not listed here: the bazoka family, the
    /// platanoEscudo, platanoMartillo and platanoHielo combinations, and ninguno.
    /// </summary>
    public GameObject PrefabParaTipoDePowerup(Powerup.TipoPowerup tipo)
    {
        GameObject prefabAInstanciar = null;

        switch (tipo)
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
                prefabAInstanciar = prefabGallina;
                break;
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
                prefabAInstanciar = prefabPlatano;
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                prefabAInstanciar = prefabPocionMaxi;
                break;
            case Powerup.TipoPowerup.pocionmini:
                prefabAInstanciar = prefabPocionMini;
                break;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:
                prefabAInstanciar = prefabLata;
                break;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                prefabAInstanciar = prefabEscudo;
                break;
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.martilloBrirero:
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
            case Powerup.TipoPowerup.martilloBazoka:
                prefabAInstanciar = prefabMartillo;
                break;
            case Powerup.TipoPowerup.tocho:
                prefabAInstanciar = prefabTocho;
                break;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                prefabAInstanciar = prefabHielo;
                break;
        }
        return prefabAInstanciar;
    }
    /// <summary>
    /// Spawns a launched powerup and ties it to the local kart. The instance comes from the
    /// "dinamicas" asset bundle by the prefab's name and ignores the chassis collider. Whatever
    /// fuerzaLanzamiento is passed, the impulse is 80, or 120 for hieloEscudo. A fake launch skips
    /// the impulse, the gallina attack and the network event, leaving a local-only object; either
    /// way the attack collider gets the held type and this kart's Photon view ID.
    /// </summary>
    public GameObject InstanciarPowerup(GameObject prefab, Vector3 posicionLanzamiento, Vector3 vectorLanzamiento, float fuerzaLanzamiento, bool lanzamientoFake = false)
    {
        GameObject instanciaPowerup = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", prefab.name);
        instanciaPowerup.transform.position = posicionLanzamiento;
        instanciaPowerup.transform.rotation = Quaternion.identity;
        instanciaPowerup.GetComponentInChildren<ColliderAtaquePowerup>().colisionesCocheDelLanzador = GameManager.instance.configKartJugador.miColisionesCoche;

        Collider c = instanciaPowerup.transform.Find("collider-PhysX").GetComponent<Collider>();
        if (c != null)
        {
            Physics.IgnoreCollision(c, GameManager.instance.configKartJugador.colliderDelChasis);
        }

        Rigidbody miRigidBodyRuedaFisica = instanciaPowerup.GetComponentInChildren<Rigidbody>();
        // Starting at the kart's velocity makes the impulse act relative to the moving kart.
        miRigidBodyRuedaFisica.velocity = GameManager.instance.configKartJugador.miRigidBody.velocity;

        Vector3 direccionHacia = vectorLanzamiento.normalized;

        fuerzaLanzamiento = 80;
        if (!lanzamientoFake)
        {
            if (powerupActualEnMano == Powerup.TipoPowerup.hieloEscudo)
            {
                fuerzaLanzamiento *= 1.5f;
            }
            miRigidBodyRuedaFisica.AddForce(direccionHacia * fuerzaLanzamiento, ForceMode.Impulse);
            miRigidBodyRuedaFisica.AddTorque(instanciaPowerup.transform.right * 20, ForceMode.Impulse);
        }
        
        if (Powerup.PowerupDelTipoGallina(PowerupActualEnMano))
        {
            GallinaLoca miGallinaLoca = instanciaPowerup.GetComponent<GallinaLoca>();
            miGallinaLoca.colliderDelLanzador = GameManager.instance.configKartJugador.colliderDelChasis;
            miGallinaLoca.direccionAtaque = vectorLanzamiento;
            instanciaPowerup.GetComponent<MutacionGallina>().transformCocheQueLanza = GameManager.instance.tJugador;
            if (!lanzamientoFake)
            {
                miGallinaLoca.Atacar();
            }
        }
        
        if (!lanzamientoFake)
        {       
            // Gallina sends its raw direction; other types send direction times force, so a unit
            // direction at force 80 sends a vector of length 80.
            Vector3 vectorParaEnviarPorRed = Vector3.zero;
            if (Powerup.PowerupDelTipoGallina(PowerupActualEnMano))
            {
                vectorParaEnviarPorRed = vectorLanzamiento;
            }
            else
            {
                vectorParaEnviarPorRed = direccionHacia * fuerzaLanzamiento;
            }
            GameManager.instance.miCochePhoton.EnviarEventoLanzarPowerup(PowerupActualEnMano, vectorParaEnviarPorRed, posicionLanzamiento, Quaternion.identity);
        }

        ColliderAtaquePowerup miColliderAtaquePowerup = instanciaPowerup.GetComponentInChildren<ColliderAtaquePowerup>();
        miColliderAtaquePowerup.tipo = PowerupActualEnMano;
        miColliderAtaquePowerup.idPhotonLanzador = GameManager.instance.miCochePhoton.photonView.viewID;
        return instanciaPowerup;
    }

    public bool ultimoPowerupFueAgarradoConBoton = false;
    public bool meHaCambiadoElTipoBaseAlFusionar = false;

    public bool noSeLanzarPwUps = false;
    public bool heLanzadoAlgunPwUpBien = false;

    /// <summary>
    /// Applies a grabbed powerup, or tipoFusionado when given, to the hands and to this component.
    /// Head-only control always counts as a button grab. Hammers are announced over the network and
    /// timed by TiempoMartillo, which is restarted on each hammer grab. PowerupActualEnMano is
    /// assigned only after the hands are updated, which is why they receive PowerupAAplicar
    /// explicitly.
    /// </summary>
    public void JugadorAgarraPowerup(Powerup.TipoPowerup nuevoPowerupQueAgarroParaFusionar, bool agarradoConBoton = false, Powerup.TipoPowerup tipoFusionado = Powerup.TipoPowerup.ninguno)
    {
       if(Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            agarradoConBoton = true;
        }

        ultimoPowerupFueAgarradoConBoton = agarradoConBoton;
        Powerup.TipoPowerup PowerupAAplicar = nuevoPowerupQueAgarroParaFusionar;
        tiempoEnElQueAgarroElPowerup = Time.time;

        if (tipoFusionado != Powerup.TipoPowerup.ninguno)
        {
            PowerupAAplicar = tipoFusionado;
        }

		if (!Powerup.PowerupDelTipoGallina(PowerupAAplicar))
		{
            string str_nombreSonidoAleatorio;
            // A randomSonido of -1 picks one of sonidoAgarrarGenerico01 to 04 (the int
            // Random.Range excludes 5); any other value forces that variant.
            if (ManagerSonidos.instance.randomSonido == -1)
            {
                str_nombreSonidoAleatorio = "sonidoAgarrarGenerico0" + Random.Range(1, 5);
            }
            else
            {
                str_nombreSonidoAleatorio = "sonidoAgarrarGenerico0" + ManagerSonidos.instance.randomSonido;
            }

            ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, str_nombreSonidoAleatorio, 1, 0);

        }else
		{
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "sonidoAgarrarGallina", 1, 0);
        }

        if (agarradoConBoton)
        {
            // Button grabs are recorded as the right hand, which the prop lookups and throw code
            // then follow.
            manoQueEstaAgarrandoPowerup = ManoQueAgarraPowerup.derecha;
        }

        //Gestionar codigo para PowerUps
        if (!(Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza) && Powerup.PowerupDelTipoMartillo(PowerupAAplicar))
        {
            GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);
            GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);
            GameManager.instance.manoRaymanDcha.JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);
            GameManager.instance.manoRaymanIzda.JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);

            // In this branch every hand gets the hammer; first person shows the player model and
            // hides the puppet, camara3d and recreativa do the reverse, and the null checks allow
            // either model to be missing.
            switch(GameManager.instance.tipoCamara)
            {
                case GameManager.TipoCamara.primeraPersona:
                    if (GameManager.instance.movimientoManos.martilloJugador != null)
                    {
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(true);
                    }
                    if (GameManager.instance.movimientoManos.martilloMarioneta != null)
                    {
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(false);
                    }
                    break;
                case GameManager.TipoCamara.camara3d:
                    if (GameManager.instance.movimientoManos.martilloJugador != null)
                    {
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                    }
                    if (GameManager.instance.movimientoManos.martilloMarioneta != null)
                    {
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                    }
                    break;
                case GameManager.TipoCamara.recreativa:
                    if (GameManager.instance.movimientoManos.martilloJugador != null)
                    {
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                    }
                    if (GameManager.instance.movimientoManos.martilloMarioneta != null)
                    {
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                    }
                    break;
            }
        }
        else
        {
            // Otherwise the dominant local hand (left in modoZurdo) shows the prop for gesture
            // grabs, in the recreativa camera, or for hammers, and the matching remote hand always
            // does.
            if (!agarradoConBoton || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa || Powerup.PowerupDelTipoMartillo(PowerupAAplicar))
            {
                if (Config.modoZurdo)
                {
                    GameManager.instance.manoRaymanIzda.JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);
                }
                else
                {
                    GameManager.instance.manoRaymanDcha.JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);
                }
            }

            if (Config.modoZurdo)
            {
                GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);
            }
            else
            {
                GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorAgarraPowerup(PowerupAAplicar, manoQueEstaAgarrandoPowerup);
            }

            if (Powerup.PowerupDelTipoMartillo(PowerupAAplicar))
            {
                // In this branch the puppet hammer is shown and the player hammer hidden for every
                // camera.
                switch (GameManager.instance.tipoCamara)
                {
                    case GameManager.TipoCamara.primeraPersona:
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                        break;
                    case GameManager.TipoCamara.camara3d:
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                        break;
                    case GameManager.TipoCamara.recreativa:
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                        break;
                }
            }
        }
        
        if (Powerup.PowerupDelTipoMartillo(PowerupAAplicar))
        {
            CochePhoton.TipoEventoMartillo tempTipo = CochePhoton.TipoEventoMartillo.jugadorAgarraConVR;
            if (agarradoConBoton)
            {
                tempTipo = CochePhoton.TipoEventoMartillo.jugadorUsaConBotonAuto;
            }
            // The event type tells other clients whether the hammer was taken by hand or is used
            // automatically by button.
            GameManager.instance.miCochePhoton.EnviarEventoMartillo(GameManager.instance.configKartJugador.piloto.GetComponent<PhotonView>().viewID, PowerupAAplicar, manoQueEstaAgarrandoPowerup, tempTipo);

            if (corutinaTiempoMartillo != null)
            {
                StopCoroutine(corutinaTiempoMartillo);
            }
            corutinaTiempoMartillo = StartCoroutine(TiempoMartillo());
        }

        PowerupActualEnMano = PowerupAAplicar;

        // Until one fast-hand throw succeeds, holding any throwable sets noSeLanzarPwUps, which
        // OnDestroy turns into a tutorial flag.
        if(!heLanzadoAlgunPwUpBien)
        {
            if(Powerup.PowerupDelTipoGallina(PowerupActualEnMano) || Powerup.PowerupDelTipoHielo(PowerupActualEnMano) || Powerup.PowerupDelTipoPlatano(PowerupActualEnMano) || Powerup.PowerupDelTipoPocionMini(PowerupActualEnMano) || powerupActualEnMano == Powerup.TipoPowerup.tocho)
            {
                noSeLanzarPwUps = true;
            }
        }

        if (Powerup.PowerupDelTipoBazoka(PowerupAAplicar)) //Si es VR con botones, Camara 3d Y es bazoka, la idea es que NO se pueda cambiar la orientacion del volante para disparar.
        {
            if(GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
            {
                GameManager.instance.configKartJugador.piloto.animacionesPiloto.PonerPilotoAutomaticoParaLanzarConBoton();
                GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionPoseLanzamisiles(true);
                pilotoLanzadoConBotones = true;
            }
        }

        // Lets callers tell whether a fusion replaced the base type on this grab.
        if (tipoFusionado != Powerup.TipoPowerup.ninguno)
        {
            meHaCambiadoElTipoBaseAlFusionar = true;
        }else
        {
            meHaCambiadoElTipoBaseAlFusionar = false;
        }
    }


/// <summary>
/// Shows the held hammer on the right ManoRayman again after a camera change, passing izda in
/// modoZurdo. The timer starts only if none is running, so switching camera does not extend the
/// hammer's life.
/// </summary>
public void InstanciarMartilloAlCambiarDECamara()
    {
        if (Config.modoZurdo)
        {
            GameManager.instance.manoRaymanDcha.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano, ManoQueAgarraPowerup.izda, true);
        }
        else
        {
            GameManager.instance.manoRaymanDcha.JugadorAgarraPowerup(GameManager.instance.movimientoManos.PowerupActualEnMano, ManoQueAgarraPowerup.derecha, true);
        }
        
        if (corutinaTiempoMartillo == null)
        {
            corutinaTiempoMartillo = StartCoroutine(TiempoMartillo());
        }
    }

    [HideInInspector]
    public Coroutine corutinaTiempoMartillo;

    /// <summary>
    /// Hammer lifetime: 8 seconds, then extra frames while a fusion is in progress, then both
    /// hammer models are ended through DestruirNow on their attack colliders, the button pose and
    /// IK restored, and the fire cooldown stamped. Stopping the coroutine, as JugadorPierdePwUp and
    /// each new hammer grab do, skips all of this.
    /// </summary>
    public IEnumerator TiempoMartillo()
    {
        yield return duracionMartillo;

        while (GameManager.instance.configKartJugador.miColisionesCoche.fusionando == true)
        {
            yield return null;
        }

        if (martilloJugador != null)
        {
            martilloJugador.GetComponentInChildren<ColliderAtaquePowerup>().DestruirNow();
        }
        if (martilloMarioneta != null)
        {
            martilloMarioneta.GetComponentInChildren<ColliderAtaquePowerup>().DestruirNow();
        }
        if (pilotoLanzadoConBotones == true)
        {
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.RestablecerPilotoAlLanzaConBoton();
            GameManager.instance.configKartJugador.piloto.manoPreparadaParaLanzar = false;
        }

        GameManager.instance.configKartJugador.piloto.ActivarLimbsIK();
        GameManager.instance.miCochePhoton.tienePowerUpNivel2 = false;
        GameManager.instance.miCochePhoton.tiempoUltimoLanzamiento = Time.time;
        corutinaTiempoMartillo = null;
    }

    /// <summary>
    /// Tilts a flattened launch direction to follow the track's slope and returns it as a unit
    /// vector. The slope runs from the current waypoint to one 10 ahead, or 20 on tracks with more
    /// than 550 waypoints, wrapping past the end. Throws between 60° and 120° off the track
    /// direction get no tilt, and throws at 120° or more use a waypoint as far behind. The slope is
    /// scaled by 0.85 and applied about the kart's right axis, so a 10° climb tilts a forward throw
    /// up by 8.5°.
    /// </summary>
    Vector3 CalcularLanzamientoUp(Vector3 direccionLanzamientoConBotones)
    {
        CochePhoton miCochePhoton = m_cochePhoton;

        ConfiguracionKart miConfigKartWaypointFrom = m_cochePhoton.miConfigKart;
        int miWaypointActual ;

        // The master client reads the waypoint from the AI navigator; other clients read it from
        // synced race data.
        if(PhotonNetwork.isMasterClient)
        {
            miWaypointActual = miCochePhoton.miConfigKart.miColisionesCoche.m_carControllerAI.NavigateTWaypoints.currentWaypointS;
        }
        else
        {
            miWaypointActual = PartidaSync.instance.datosCoches[miCochePhoton.photonView.viewID].waypointActual;
        }

        direccionLanzamientoConBotones = Vector3.ProjectOnPlane(direccionLanzamientoConBotones, Vector3.up);

        // Wrap the look-ahead index: with 300 waypoints and current 295, index 305 becomes 5.
        int dosWaypoints = GameManager.instance.waypointsTotales.Length > 550 ? miWaypointActual + 20 : miWaypointActual + 10 ;

        if (dosWaypoints >= GameManager.instance.waypointsTotales.Length)
        {
            dosWaypoints -= GameManager.instance.waypointsTotales.Length;
        }

        Vector3 posWaypointActual = GameManager.instance.waypointsTotales[miWaypointActual].position;
        Vector3 proyeccionEnSueloParaLanzamientoUp = GameManager.instance.waypointsTotales[dosWaypoints].position - posWaypointActual;
        Vector3 direccionAProyectarParaNoHacerUnLockdebido90Grados = proyeccionEnSueloParaLanzamientoUp;
        direccionAProyectarParaNoHacerUnLockdebido90Grados = Vector3.ProjectOnPlane(direccionAProyectarParaNoHacerUnLockdebido90Grados, Vector3.up);

        Vector3 wpFutureAProyectar = Vector3.ProjectOnPlane(direccionLanzamientoConBotones.normalized, Vector3.up).normalized;

        float anguloLanzamientoConWaypointFuturo = Vector3.Angle(direccionAProyectarParaNoHacerUnLockdebido90Grados.normalized, wpFutureAProyectar);
        if (anguloLanzamientoConWaypointFuturo > 60 && anguloLanzamientoConWaypointFuturo < 120)
        {
            // A zero vector gives an angle of 0 below, so a sideways throw is not tilted.
            proyeccionEnSueloParaLanzamientoUp = Vector3.zero;
        }
        else if (anguloLanzamientoConWaypointFuturo >= 120)
        {

            int dosWaypointsContra = GameManager.instance.waypointsTotales.Length > 550 ? miWaypointActual - 20 : miWaypointActual - 10;
            if (dosWaypointsContra < 0)
            {
                dosWaypointsContra = GameManager.instance.waypointsTotales.Length + dosWaypointsContra;
            }

            proyeccionEnSueloParaLanzamientoUp = GameManager.instance.waypointsTotales[dosWaypointsContra].position - posWaypointActual;
        }
        direccionAProyectarParaNoHacerUnLockdebido90Grados = proyeccionEnSueloParaLanzamientoUp;
        direccionAProyectarParaNoHacerUnLockdebido90Grados.y = 0;
        float angulo = Vector3.Angle(proyeccionEnSueloParaLanzamientoUp, direccionAProyectarParaNoHacerUnLockdebido90Grados);
        // Downhill (negative Y) makes the angle negative; the sign flip below then makes climbs
        // rotate negatively about the right axis, which pitches a forward vector upward.
        if (proyeccionEnSueloParaLanzamientoUp.y < 0)
        {
            angulo = -angulo;
        }

        angulo = -angulo;

        angulo *= 0.85f;

        Vector3 direccionLanzamientoUpdateada = direccionLanzamientoConBotones;
        direccionLanzamientoUpdateada = Quaternion.AngleAxis(angulo, miConfigKartWaypointFrom.transform.right) * direccionLanzamientoUpdateada.normalized;

        return direccionLanzamientoUpdateada;
    }

    /// <summary>
    /// Throws the held powerup. Turbo throws (holding hand faster than 0.5) start at the hand with
    /// its velocity taken from play-area to world space and turned by the stored head yaw in
    /// recreativa and camara3d; slower throws start at the kart's rebufo helper aimed forward at
    /// speed 3, or along the stick for controller input. Platanos are turned 180°. The result is
    /// tilted by CalcularLanzamientoUp and spawned, then the held state is cleared and all hands
    /// and the collision handler are told.
    /// </summary>
    void LanzarPowerupActual()
    {
		if (PowerupActualEnMano == Powerup.TipoPowerup.platanoEscudo || PowerupActualEnMano == Powerup.TipoPowerup.platanoMartillo || PowerupActualEnMano == Powerup.TipoPowerup.platanoHielo)
		{
			return;
		}

        if(llevoPowerupRecogidoDelSuelo == true)
        {
            GameManager.instance.misionHaLanzadoUnPowerupRecogidoDelSuelo = true;
            llevoPowerupRecogidoDelSuelo = false;
        }

        manoRaymanDcha.JugadorLanzaPowerup();
        manoRaymanIzda.JugadorLanzaPowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorLanzaPowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorLanzaPowerup();

        // Head-only control consumes consumables on the throw button instead of throwing them,
        // unless a fusion is running.
        if (GameManager.instance.playerGenerico.tipoControlesVR == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            if (Powerup.PowerupDelTipoPocionMaxi(PowerupActualEnMano) || Powerup.PowerupDelTipoBrirero(PowerupActualEnMano) || Powerup.PowerupDelTipoEscudo(PowerupActualEnMano))
            {
                if (AccionesJugador.instance.lanzarPowerup && !GameManager.instance.configKartJugador.miColisionesCoche.fusionando)
                {
                    ConsumirPowerupActual();
                    return;
                }
            }
        }

        if (Powerup.PowerupDelTipoGallina(powerupActualEnMano))
		{
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoLanzarGallina", 1, 0);
        }
        else
        {
            string str_nombreSonidoAleatorio;
            if (ManagerSonidos.instance.randomSonido == -1)
            {
                // Random.Range(1, 4) gives variants 01 to 03.
                str_nombreSonidoAleatorio = "sonidoLanzarGenerico0" + Random.Range(1, 4);
            }
            else
            {
                str_nombreSonidoAleatorio = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
            }

            ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, str_nombreSonidoAleatorio, 1, 0);
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, str_nombreSonidoAleatorio, 1, 0);


        }
        GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.dispararLanzar);

        Vector3 velocidadAlLanzar = Vector3.zero;

        Vector3 posicionLanzamiento = GameManager.instance.configKartJugador.miColisionesCoche.tHelperRebufo.position;

        bool turboJugador = true;

        Quaternion rotacionPowerupLanzado = Quaternion.identity;

        if (Powerup.PowerupDelTipoPlatano(PowerupActualEnMano))
        {
            rotacionPowerupLanzado = Quaternion.Euler(0, 180, 0);
        }

        if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha)
        {
            // A fast hand counts as a proper throw: it marks heLanzadoAlgunPwUpBien and turns off
            // the default forward aim.
            if (AccionesJugador.instance.velocidadActualManoDerecha.magnitude > 0.5f) //Turbo lanzamiento
            {
                heLanzadoAlgunPwUpBien = true;

                turboJugador = false;

                if (GameManager.instance.versionRecreativaConKinect)
                {
                    posicionLanzamiento = GameManager.instance.tManoDchaVisible.position;
                    velocidadAlLanzar = AccionesJugador.instance.velocidadActualManoDerecha;
                }
                else
                {
                    posicionLanzamiento = GameManager.instance.tSensorCorregidoManoDcha.position;
                    velocidadAlLanzar = GameManager.instance.tZonaDeJuego.TransformDirection(AccionesJugador.instance.velocidadActualManoDerecha);


                }
                if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
                {
                    velocidadAlLanzar = Quaternion.Euler(0, CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar, 0) * velocidadAlLanzar;
                }
            }
            else
            {
				// Sensor-style inputs have no stick to aim with, so they throw along the kart's
				// forward.
				if (Config.configInput == Config.ConfigsInput.Sensores || Config.configInput == Config.ConfigsInput.SensorTeclado ||  Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.Rudder ) 
                {
                    velocidadAlLanzar = GameManager.instance.tJugador.forward * 3;
                }
                else
                {
					velocidadAlLanzar = (Vector3)(AccionesJugador.instance.botonesLanzamiento.direccionStick.normalized * 3);

                    // A centred stick falls back to the kart's forward.
                    if (velocidadAlLanzar == Vector3.zero)
                    {
                        velocidadAlLanzar = GameManager.instance.tJugador.forward * 3;  //formula para AutoAim por defecto
                    }
                }


                velocidadAlLanzar = (Vector3)(rotacionPowerupLanzado * velocidadAlLanzar);
            }
        }
        else
        {
            if (Debugs.logs) Debug.Log("*** Velocity pwup izdo:" + AccionesJugador.instance.velocidadActualManoIzquierda.magnitude);

            if (AccionesJugador.instance.velocidadActualManoIzquierda.magnitude > 0.5f) //Turbo lanzamiento
            {
                heLanzadoAlgunPwUpBien = true;

                turboJugador = false;

                if (GameManager.instance.versionRecreativaConKinect)
                {
                    posicionLanzamiento = GameManager.instance.tManoIzdaVisible.position;
                    velocidadAlLanzar = AccionesJugador.instance.velocidadActualManoIzquierda;
                }
                else
                {
                    posicionLanzamiento = GameManager.instance.tSensorCorregidoManoIzda.position;
                    velocidadAlLanzar = GameManager.instance.tZonaDeJuego.TransformDirection(AccionesJugador.instance.velocidadActualManoIzquierda);
                }
                if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
                {
                    velocidadAlLanzar = Quaternion.Euler(0, CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar, 0) * velocidadAlLanzar;
                }
            }
            else
            {
                velocidadAlLanzar = GameManager.instance.tJugador.forward * 3; //formula para AutoAim por defecto
                velocidadAlLanzar = (Vector3)(rotacionPowerupLanzado * velocidadAlLanzar);
            }
        }

        GameObject prefabAInstanciar = null;
        Quaternion rotacionPowerupCuandoAgarro = Quaternion.identity;

        switch (PowerupActualEnMano)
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
                prefabAInstanciar = prefabGallina;
                break;
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
                prefabAInstanciar = prefabPlatano;
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                prefabAInstanciar = prefabPocionMaxi;
                break;
            case Powerup.TipoPowerup.pocionmini:
                prefabAInstanciar = prefabPocionMini;
                break;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:
                prefabAInstanciar = prefabLata;
                break;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                prefabAInstanciar = prefabEscudo;
                break;
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:
                prefabAInstanciar = prefabBazoka;
                break;
            case Powerup.TipoPowerup.tocho:
                prefabAInstanciar = prefabTocho;
                break;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                prefabAInstanciar = prefabHielo;
                break;
        }

        // fuerzaBlanda (15, or 12 for turbo throws) is passed on to the platano and hielo mutation
        // components; InstanciarPowerup sets its own impulse.
        float fuerzaBlanda = 15.0f;
        if (!turboJugador)
        {
            fuerzaBlanda = 12.0f;
        }

		// In the recreativa and camara3d cameras without button throwing, this first spawn is a
		// local fake, and the block further down spawns the real one.
		bool lanzamientoEnSala = (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d) && !pilotoLanzadoConBotones;

		GameManager.instance.misionContadorPowerupsUsados += 1;


        velocidadAlLanzar = CalcularLanzamientoUp(velocidadAlLanzar);     


        GameObject instanciaPowerup = InstanciarPowerup(prefabAInstanciar, posicionLanzamiento, velocidadAlLanzar, fuerzaBlanda, lanzamientoEnSala);

        if (Powerup.PowerupDelTipoPlatano(PowerupActualEnMano))
        {
            MutacionPlatano mutacionPlatano = instanciaPowerup.GetComponent<MutacionPlatano>();
            mutacionPlatano.fuerza = fuerzaBlanda;
            mutacionPlatano.vectorLanzamiento = velocidadAlLanzar;
        }
        else if(Powerup.PowerupDelTipoHielo(PowerupActualEnMano))
        {

            MutacionHielo mutacionHielo = instanciaPowerup.GetComponent<MutacionHielo>();
            mutacionHielo.fuerza = fuerzaBlanda;
            mutacionHielo.vectorLanzamiento = velocidadAlLanzar;
        }

		// Platano, pocionmini and hielo except hieloPocionmaxi are marked as thrown and given the
		// held type.
		if (Powerup.PowerupDelTipoPlatano(PowerupActualEnMano) || Powerup.PowerupDelTipoPocionMini(PowerupActualEnMano) || (Powerup.PowerupDelTipoHielo(PowerupActualEnMano) && PowerupActualEnMano != Powerup.TipoPowerup.hieloPocionmaxi))
        {
            AgarrarPowerupSuelo miAgarrarPowerup = instanciaPowerup.GetComponentInChildren<AgarrarPowerupSuelo>();
            if(miAgarrarPowerup)
            {
                miAgarrarPowerup.SetHaSidoLanzado();
                miAgarrarPowerup.tipoPowerup = PowerupActualEnMano;
            }
        }

        instanciaPowerup.transform.rotation = rotacionPowerupCuandoAgarro;
		// The root is scaled by 3 on every spawned instance, the fake included.
		instanciaPowerup.transform.root.localScale *= 3;
        
        ColliderAtaquePowerup miColliderTemp = instanciaPowerup.GetComponentInChildren<ColliderAtaquePowerup>();
        miColliderTemp.idPhotonLanzador = m_cochePhoton.photonView.viewID;
        // A view ID of 0 is logged as an error, but the throw goes on.
        if(miColliderTemp.idPhotonLanzador == 0)
        {
            Debug.LogError("NO IDPHOTON");
        }
        miColliderTemp.tLanzador = m_cochePhoton.transform;
        // Fake in-room copy: made green, stripped of every collider and its trigger, moved to the
        // "sala" layer, parented to tVolanteDios, placed at the visible hand and pushed with
        // gravity off by an impulse of 10 along the throw, so it is only a local visual.
        if (lanzamientoEnSala)
        {
            miColliderTemp.hacerEfectoVerde = true;
            miColliderTemp.efectoEnSala = true;

            instanciaPowerup.GetComponentInChildren<ColliderAtaquePowerup>().DestruirNow();


            Collider[] colliders = instanciaPowerup.GetComponentsInChildren<Collider>();
            foreach (Collider c in colliders)
            {
                Destroy(c);
            }

            if(manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha)
			{
                instanciaPowerup.transform.position = GameManager.instance.tManoDchaVisible.position;
            }else
			{
                instanciaPowerup.transform.position = GameManager.instance.tManoIzdaVisible.position;

            }
            Utils.SetLayerRecursively(instanciaPowerup, LayerMask.NameToLayer("sala"));
            Destroy(instanciaPowerup.transform.Find("collider-trigger").gameObject);
            instanciaPowerup.transform.SetParent(GameManager.instance.tVolanteDios);
            Rigidbody miRigidBodyRuedaFisica = instanciaPowerup.GetComponentInChildren<Rigidbody>();
            miRigidBodyRuedaFisica.velocity = Vector3.zero;
            miRigidBodyRuedaFisica.useGravity = false;
            miRigidBodyRuedaFisica.AddForce(velocidadAlLanzar.normalized * 10, ForceMode.Impulse);
            miRigidBodyRuedaFisica.AddTorque(instanciaPowerup.transform.right * 20, ForceMode.Impulse);

            //Repetir lanzado de nuevo desde aqui

            if (manoQueEstaAgarrandoPowerup == ManoQueAgarraPowerup.derecha)
            {
                // Real copy: a turbo throw starts at the pilot's remote hand with the hand
                // velocity taken from kart space and turned by the head yaw; a slow one starts at
                // the rebufo helper aimed forward.
                if (AccionesJugador.instance.velocidadActualManoDerecha.magnitude > 0.5f) //Turbo lanzamiento
                {
                    heLanzadoAlgunPwUpBien = true;

                    turboJugador = false;
                    posicionLanzamiento = GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.position;
                    velocidadAlLanzar = GameManager.instance.tJugador.TransformDirection(AccionesJugador.instance.velocidadActualManoDerecha);
                    velocidadAlLanzar = Quaternion.Euler(0, CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar, 0) * velocidadAlLanzar;
                }
                else
                {
                    posicionLanzamiento = GameManager.instance.configKartJugador.miColisionesCoche.tHelperRebufo.position;
                    velocidadAlLanzar = GameManager.instance.tJugador.forward * 3; //formula para AutoAim por defecto
                    velocidadAlLanzar = (Vector3)(rotacionPowerupLanzado * velocidadAlLanzar);

                }
            }
            else
            {
                if (AccionesJugador.instance.velocidadActualManoIzquierda.magnitude > 0.5f) //Turbo lanzamiento
                {
                    heLanzadoAlgunPwUpBien = true;

                    turboJugador = false;
                    posicionLanzamiento = GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.position;
                    velocidadAlLanzar = GameManager.instance.tJugador.TransformDirection(AccionesJugador.instance.velocidadActualManoIzquierda);
                    velocidadAlLanzar = Quaternion.Euler(0, CamaraManager.eulerAnglesCabezaEnEjeYAntesDeRecolocar, 0) * velocidadAlLanzar;
                }
                else
                {
                    posicionLanzamiento = GameManager.instance.configKartJugador.miColisionesCoche.tHelperRebufo.position;
                    velocidadAlLanzar = GameManager.instance.tJugador.forward * 3; //formula para AutoAim por defecto
                    velocidadAlLanzar = (Vector3)(rotacionPowerupLanzado * velocidadAlLanzar);

                }
            }



            velocidadAlLanzar = CalcularLanzamientoUp(velocidadAlLanzar);




            // The real copy is a full launch, with impulse and network event, and its attack
            // collider is tied to this kart.
            instanciaPowerup = InstanciarPowerup(prefabAInstanciar, posicionLanzamiento, velocidadAlLanzar, 15f, false);

            // This list also marks pocionmaxi, brirero, escudo and tocho copies as thrown, which
            // the first spawn does not.
            if (Powerup.PowerupDelTipoPlatano(PowerupActualEnMano) || Powerup.PowerupDelTipoPocionMaxi(PowerupActualEnMano) || Powerup.PowerupDelTipoPocionMini(PowerupActualEnMano) || Powerup.PowerupDelTipoBrirero(PowerupActualEnMano) || Powerup.PowerupDelTipoEscudo(PowerupActualEnMano) || Powerup.PowerupDelTipoTocho(PowerupActualEnMano) || (Powerup.PowerupDelTipoHielo(PowerupActualEnMano) && PowerupActualEnMano != Powerup.TipoPowerup.hieloPocionmaxi))
            {
                AgarrarPowerupSuelo miAgarrarPowerup = instanciaPowerup.GetComponentInChildren<AgarrarPowerupSuelo>();
                if (miAgarrarPowerup)
                {
                    miAgarrarPowerup.SetHaSidoLanzado();
                    miAgarrarPowerup.tipoPowerup = PowerupActualEnMano;
                }
            }

            ColliderAtaquePowerup miColliderAtaquePowerup = instanciaPowerup.GetComponentInChildren<ColliderAtaquePowerup>();
            miColliderAtaquePowerup.colisionesCocheDelLanzador = GameManager.instance.configKartJugador.miColisionesCoche;
            miColliderAtaquePowerup.idPhotonLanzador = m_cochePhoton.photonView.viewID;
			instanciaPowerup.transform.root.localScale *= 3;
        }

        // The held state is cleared before the hands and the collision handler are told.
        PowerupActualEnMano = Powerup.TipoPowerup.ninguno;
        manoQueEstaAgarrandoPowerup = ManoQueAgarraPowerup.ninguna;

        // The four hands were already told at the top; this second round runs with the held type
        // now ninguno.
        manoRaymanDcha.JugadorLanzaPowerup();
        manoRaymanIzda.JugadorLanzaPowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorLanzaPowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorLanzaPowerup();

        GameManager.instance.configKartJugador.miColisionesCoche.ResetearPowerupEnMano();
    }

    /// <summary>
    /// Ends a hammer: the hands are told it was consumed, the state is cleared, box contents
    /// refreshed, the level-2 flag cleared and the fire cooldown stamped.
    /// </summary>
    public void FinPowerupMartillo()
    {
        manoRaymanDcha.JugadorConsumePowerup();
        manoRaymanIzda.JugadorConsumePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorConsumePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorConsumePowerup();

        PowerupActualEnMano = Powerup.TipoPowerup.ninguno;
        manoQueEstaAgarrandoPowerup = ManoQueAgarraPowerup.ninguna;

        foreach (Powerup p in GameManager.instance.powerUps)
        {
            p.ponerFusionCorrecta.MirarQuePowerupMostrar();
        }
        GameManager.instance.miCochePhoton.tienePowerUpNivel2 = false;
        GameManager.instance.miCochePhoton.tiempoUltimoLanzamiento = Time.time;

    }

    /// <summary>
    /// Same as FinPowerupMartillo, without refreshing the box contents.
    /// </summary>
    public void FinPowerupBazoka()
    {
        manoRaymanDcha.JugadorConsumePowerup();
        manoRaymanIzda.JugadorConsumePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorConsumePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorConsumePowerup();

        PowerupActualEnMano = Powerup.TipoPowerup.ninguno;
        manoQueEstaAgarrandoPowerup = ManoQueAgarraPowerup.ninguna;

        GameManager.instance.miCochePhoton.tienePowerUpNivel2 = false;
        GameManager.instance.miCochePhoton.tiempoUltimoLanzamiento = Time.time;

    }

    /// <summary>
    /// Applies the held consumable to the local kart: pocionmaxi calls AplicarEfectoPocion, brirero
    /// and brireropocionmaxi apply a turbo, the escudo-pocionmini combinations act on nearby karts,
    /// brireroEscudo restarts the points turbo with 40, and escudo and escudoPocionmaxi raise a
    /// shield. Other types get no effect but are still cleared. The use counter, hand state, box
    /// contents, level-2 flag and fire cooldown are updated in every case.
    /// </summary>
    public void ConsumirPowerupActual()
    {
        if (Debugs.logs) Debug.Log("*** Jugador consume pwup:" + PowerupActualEnMano);

        switch (PowerupActualEnMano)
        {
            case Powerup.TipoPowerup.pocionmaxi:
                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.beber);
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "sonidoBeber", 1, 0);
                GameManager.instance.configKartJugador.miColisionesCoche.AplicarEfectoPocion(true);
                break;
            case Powerup.TipoPowerup.brirero:
			case Powerup.TipoPowerup.brireropocionmaxi:

                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.beber);
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "sonidoBeber", 1, 0);
                GameManager.instance.configKartJugador.miColisionesCoche.AplicarTurbo(PowerupActualEnMano);

                GameManager.instance.misionContadorDeTurbos += 1;
                break;
            case Powerup.TipoPowerup.escudoPocionmini:
                GameManager.instance.configKartJugador.miColisionesCoche.AplicarEfectoALosDelArededor(PowerupActualEnMano);
                break;
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                GameManager.instance.configKartJugador.miColisionesCoche.AplicarEfectoALosDelArededor(PowerupActualEnMano);
                break;
            case Powerup.TipoPowerup.brireroEscudo:
                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.beber);
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "sonidoBeber", 1, 0);
                if (GameManager.instance.configKartJugador.miColisionesCoche.corrutinaTurboDePuntos != null)
                {
                    StopCoroutine(GameManager.instance.configKartJugador.miColisionesCoche.corrutinaTurboDePuntos);
                }
                // Started on this component, so it runs only while this object is active; any
                // earlier run is stopped first so two never overlap.
                GameManager.instance.configKartJugador.miColisionesCoche.corrutinaTurboDePuntos = StartCoroutine(GameManager.instance.configKartJugador.miColisionesCoche.CorrutinaDeTurboDePuntos(40));
                GameManager.instance.misionContadorDeTurbos += 1;
                break;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.beber);
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "sonidoBeber", 1, 0);
                GameManager.instance.configKartJugador.miColisionesCoche.AplicarEscudo(true, PowerupActualEnMano);
                break;
        }

        GameManager.instance.misionContadorPowerupsUsados += 1;

        PowerupActualEnMano = Powerup.TipoPowerup.ninguno;
        manoQueEstaAgarrandoPowerup = ManoQueAgarraPowerup.ninguna;

        manoRaymanDcha.JugadorConsumePowerup();
        manoRaymanIzda.JugadorConsumePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorConsumePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorConsumePowerup();

        foreach (Powerup p in GameManager.instance.powerUps)
        {
            p.ponerFusionCorrecta.MirarQuePowerupMostrar();
        }
        GameManager.instance.miCochePhoton.tienePowerUpNivel2 = false;
        GameManager.instance.miCochePhoton.tiempoUltimoLanzamiento = Time.time;
        GameManager.instance.configKartJugador.miColisionesCoche.ResetearPowerupEnMano();

    }

    /// <summary>
    /// Drops the held powerup without using it: stops and destroys a hammer, clears up to three
    /// bazoka target indicators, resets the head IK weights, clears the state and the four hands,
    /// resets pilot animations and restores the button pose when needed. It ends by restarting the
    /// 3-second timer after which boxes can be smart again.
    /// </summary>
    public void JugadorPierdePwUp()
    {
        if (Powerup.PowerupDelTipoMartillo(PowerupActualEnMano))
        {
            if (corutinaTiempoMartillo != null)
            {
                StopCoroutine(corutinaTiempoMartillo);
                corutinaTiempoMartillo = null;
            }

            if (GameManager.instance.movimientoManos.martilloJugador != null)
			{
                Destroy(GameManager.instance.movimientoManos.martilloJugador);
            }
            if (GameManager.instance.movimientoManos.martilloMarioneta != null)
            {
                Destroy(GameManager.instance.movimientoManos.martilloMarioneta);
            }
        }

        if (Powerup.PowerupDelTipoBazoka(PowerupActualEnMano))
        {

            // Puppet indicators are cleared only when the player's bazoka script exists too; the
            // loop covers three indicator slots.
            for (int i = 0; i < 3; i++)
            {
                if (GameManager.instance.movimientoManos.ScriptBazokaJugador)
                {
                    if (GameManager.instance.movimientoManos.ScriptBazokaJugador.indicadorCoche[i])
                    {
                        GameManager.instance.movimientoManos.ScriptBazokaJugador.indicadorCoche[i].gameObject.SetActive(false);
                        GameManager.instance.movimientoManos.ScriptBazokaJugador.cocheTarget[i] = null;
                    }
                    if (GameManager.instance.movimientoManos.ScriptBazokaMarioneta && GameManager.instance.movimientoManos.ScriptBazokaMarioneta.indicadorCoche[i])
                    {
                        GameManager.instance.movimientoManos.ScriptBazokaMarioneta.indicadorCoche[i].gameObject.SetActive(false);
                        GameManager.instance.movimientoManos.ScriptBazokaMarioneta.cocheTarget[i] = null;
                    }
                }
            }
            GameManager.instance.movimientoManos.BazokaJugador = null;
            GameManager.instance.movimientoManos.BazokaMarioneta = null;
        }

		if (Config.juegoSinVR)
		{
            GameManager.instance.configKartJugador.piloto.limbCabeza.enabled = false;
        }
		else
		{
            // The held type is still the lost one here, since it is cleared further down, so
            // head-only control holding a powerup gets weights 0 and every other first-person case
            // gets 1.
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza && GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.ninguno || Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza))
            {
                GameManager.instance.configKartJugador.piloto.limbCabeza.solver.IKPositionWeight = 1f;
                GameManager.instance.configKartJugador.piloto.limbCabeza.solver.IKRotationWeight = 1f;
                GameManager.instance.configKartJugador.piloto.limbCabeza.enabled = false;
                GameManager.instance.configKartJugador.piloto.limbCabeza.enabled = true;
            }
            else
            {
                GameManager.instance.configKartJugador.piloto.limbCabeza.solver.IKPositionWeight = 0f;
                GameManager.instance.configKartJugador.piloto.limbCabeza.solver.IKRotationWeight = 0f;
                GameManager.instance.configKartJugador.piloto.limbCabeza.enabled = false;
                GameManager.instance.configKartJugador.piloto.limbCabeza.enabled = true;
            }
        }

        GameManager.instance.configKartJugador.piloto.CambiarPesosIK(-1, -1);

        PowerupActualEnMano = Powerup.TipoPowerup.ninguno;
        manoQueEstaAgarrandoPowerup = ManoQueAgarraPowerup.ninguna;

        manoRaymanDcha.JugadorPierdePowerup();
        manoRaymanIzda.JugadorPierdePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaDcha.GetComponent<ManoRayman>().JugadorPierdePowerup();
        GameManager.instance.configKartJugador.piloto.tManoRemotaIzda.GetComponent<ManoRayman>().JugadorPierdePowerup();

        GameManager.instance.configKartJugador.piloto.animacionesPiloto.ResetearAnimacionesPowerups();
        if (pilotoLanzadoConBotones == true && pilotoFusionandoConBotones == false)
        {
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.RestablecerPilotoAlLanzaConBoton(false);
        }else if(GameManager.instance.movimientoManos.powerupActualEnMano == Powerup.TipoPowerup.ninguno)  //SOLO SI ES NINGUNO PARA QUE CUANDO ESTE REALIZANDO UNA FUSION NO LE MUTEN CUANDO PIERDE PW
        {
            foreach (Powerup p in GameManager.instance.powerUps)
            {
                p.ponerFusionCorrecta.MirarQuePowerupMostrar();
            }
        }
        GameManager.instance.miCochePhoton.tienePowerUpNivel2 = false;
        GameManager.instance.miCochePhoton.tiempoUltimoLanzamiento = Time.time;        
        ActivarEsperarParaVolverAHacerInteligente();
    }
    /// <summary>
    /// Rolls a box powerup for a race position. Outside ArcadeVR and online, a pending easy or hard
    /// mission powerup (picked 50/50 when both exist) is returned half the time if it differs from
    /// the held one. Otherwise a 0..99 roll reads a table: position 1 favours escudo, platano and
    /// hielo at 20% each; middle positions give gallina 20% and the rest 10%; the last position,
    /// and any value of 0 or below, favours brirero at 40% and bazoka at 20%. A result equal to the
    /// held type is rolled again.
    /// </summary>
    public Powerup.TipoPowerup CalcularPowerUpRandom(int miPosicion)
    {
        Powerup.TipoPowerup newTipo;

        if (Config.monetizacion != Config.Monetizacion.ArcadeVR && Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
        {
            Powerup.TipoPowerup powerUpFacil = Powerup.TipoPowerup.ninguno;
            Powerup.TipoPowerup powerUpNoFacilniDificil = Powerup.TipoPowerup.ninguno;
            Powerup.TipoPowerup powerUpDificil = Powerup.TipoPowerup.ninguno;

            if (Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.sinCompletar && !GameManager.instance.misionfacilCompletada)
            {
                powerUpFacil = Progreso.PlayerProgreso.instance.PowerupQueTienesQueUsarLaMisionTipo(Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.tipo);
            }
            if (Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.sinCompletar && !GameManager.instance.misionDificilCompletada)
            {
                powerUpDificil = Progreso.PlayerProgreso.instance.PowerupQueTienesQueUsarLaMisionTipo(Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.tipo);
            }

            if (powerUpFacil != Powerup.TipoPowerup.ninguno && powerUpDificil == Powerup.TipoPowerup.ninguno)
            {
                powerUpNoFacilniDificil = powerUpFacil;
            }
            if (powerUpDificil != Powerup.TipoPowerup.ninguno && powerUpFacil == Powerup.TipoPowerup.ninguno)
            {
                powerUpNoFacilniDificil = powerUpDificil;
            }
            if (powerUpDificil != Powerup.TipoPowerup.ninguno && powerUpFacil != Powerup.TipoPowerup.ninguno)
            {
                // Random.Range(1, 3) returns 1 or 2, an even split.
                powerUpNoFacilniDificil = UnityEngine.Random.Range(1, 3) == 1 ? powerUpFacil : powerUpDificil;
            }
            if (powerUpNoFacilniDificil != Powerup.TipoPowerup.ninguno && powerUpNoFacilniDificil != PowerupActualEnMano)
            {
                if (UnityEngine.Random.Range(1, 3) == 1)
                {
                    return powerUpNoFacilniDificil;
                }
            }
        }

            newTipo = Powerup.TipoPowerup.gallina;
        if(miPosicion == 1)
        {
            //Todos los valores
            int valorRandom = UnityEngine.Random.Range(0, 100);
            if (valorRandom < 5)
            {
                newTipo = Powerup.TipoPowerup.gallina;
            }
            else if (valorRandom < 10)
            {
                newTipo = Powerup.TipoPowerup.pocionmaxi;
            }
            else if (valorRandom < 25)
            {
                newTipo = Powerup.TipoPowerup.pocionmini;
            }
            else if (valorRandom < 45)
            {
                newTipo = Powerup.TipoPowerup.escudo;
            }
            else if (valorRandom < 50)
            {
                newTipo = Powerup.TipoPowerup.brirero;
            }
            else if (valorRandom < 55)
            {
                newTipo = Powerup.TipoPowerup.martillo;
            }
            else if (valorRandom < 60)
            {
                newTipo = Powerup.TipoPowerup.bazoka;
            }
            else if (valorRandom < 80)
            {
                newTipo = Powerup.TipoPowerup.platano;
            }
            else
            {
                newTipo = Powerup.TipoPowerup.hielo;
            }

        }
        else if (miPosicion > 1 && miPosicion < PartidaSync.instance.datosCoches.Count)
        {
            int valorRandom = UnityEngine.Random.Range(0, 100);

            // One-time nudge for a middle position: holding bazoka, 40% of the time the roll
            // becomes 57 (brirero); holding brirero, it becomes 77 (bazoka). The first to fire
            // sets the flag, so the second check cannot fire in the same call or later.
            if (powerupActualEnMano == Powerup.TipoPowerup.bazoka && !meHaTocadoLaAyudaDePutearAlPrimero && UnityEngine.Random.Range(0, 100) < 40)
            {
                meHaTocadoLaAyudaDePutearAlPrimero = true;
                valorRandom = 57;
            }

            if (powerupActualEnMano == Powerup.TipoPowerup.brirero && !meHaTocadoLaAyudaDePutearAlPrimero && UnityEngine.Random.Range(0, 100) < 40)
            {
                meHaTocadoLaAyudaDePutearAlPrimero = true;
                valorRandom = 77;
            }

            if (valorRandom < 20)
            {
                newTipo = Powerup.TipoPowerup.gallina;
            }
            else if (valorRandom < 30)
            {
                newTipo = Powerup.TipoPowerup.pocionmaxi;
            }
            else if (valorRandom < 40)
            {
                newTipo = Powerup.TipoPowerup.pocionmini;
            }
            else if (valorRandom < 50)
            {
                newTipo = Powerup.TipoPowerup.escudo;
            }
            else if (valorRandom < 60)
            {
                newTipo = Powerup.TipoPowerup.brirero;
            }
            else if (valorRandom < 70)
            {
                newTipo = Powerup.TipoPowerup.martillo;
            }
            else if (valorRandom < 80)
            {
                newTipo = Powerup.TipoPowerup.bazoka;
            }
            else if (valorRandom < 90)
            {
                newTipo = Powerup.TipoPowerup.platano;
            }
            else
            {
                newTipo = Powerup.TipoPowerup.hielo;
            }
        }
        else
        {
            //Random sin escudo
            int valorRandom = UnityEngine.Random.Range(0, 100);

            if (valorRandom < 15)
            {
                newTipo = Powerup.TipoPowerup.gallina;
            }
            else if (valorRandom < 20)
            {
                newTipo = Powerup.TipoPowerup.pocionmaxi;
            }
            else if (valorRandom < 25)
            {
                newTipo = Powerup.TipoPowerup.pocionmini;
            }
            else if (valorRandom < 65)
            {
                newTipo = Powerup.TipoPowerup.brirero;
            }
            else if (valorRandom < 70)
            {
                newTipo = Powerup.TipoPowerup.martillo;
            }
            else if (valorRandom < 90)
            {
                newTipo = Powerup.TipoPowerup.bazoka;
            }
            else if (valorRandom < 95)
            {
                newTipo = Powerup.TipoPowerup.platano;
            }
            else
            {
                newTipo = Powerup.TipoPowerup.hielo;
            }
        }

        // The reroll is a fresh call, so it can take the mission path again.
        if (newTipo ==PowerupActualEnMano)
        {
            newTipo = CalcularPowerUpRandom(miPosicion);
        }

        return newTipo;
    }


    /// <summary>
    /// Picks a box powerup for the player's synced race position; if it would fuse with the held
    /// type into tocho, it is rerolled once half of the time.
    /// </summary>
    public Powerup.TipoPowerup PowerupInteligenteSegunPartida()
    {
        Powerup.TipoPowerup newPowerUp = Powerup.TipoPowerup.ninguno;

        int idFotonDelJugador = GameManager.instance.tJugador.GetComponent<PhotonView>().viewID;

        int miPosicion = PartidaSync.instance.datosCoches[idFotonDelJugador].posicion;

        newPowerUp = CalcularPowerUpRandom(miPosicion);

        if (Powerup.FusionDaTocho(newPowerUp, PowerupActualEnMano))
        {
            if(UnityEngine.Random.Range(1,3) == 1)
            {
                newPowerUp = CalcularPowerUpRandom(miPosicion);
            }
        }
        return newPowerUp;
    }

    private bool heDeForzarFusionDeGallinaBrirero = false;

    [HideInInspector]
    public bool jugadorHaVistoElPowerupPorLoQueLoForzamos = false;

    [HideInInspector]
    public bool soltandoPowerup = false;

    /// <summary>
    /// Entry point for taking a box powerup. Races without fusions keep the held powerup and only
    /// mark level 2. Otherwise, in order: fuerzaElPwup grabs the given type and reshuffles boxes; a
    /// held powerup, when not mid-drop, is fused through MutarPorTrigger; a type numbered after
    /// pocionmaxi is grabbed as is; anything else is grabbed, or swapped for a smart pick. Returns
    /// the argument, except for that swap, where it returns the smart pick.
    /// </summary>
    public Powerup.TipoPowerup JugadorCogePowerupEnManoDirectamente(Powerup.TipoPowerup powerup, ManoQueAgarraPowerup tempMano, bool agarradoConBoton = false, bool fuerzaElPwup = false)
    {
        // Race numbers start at 1, hence the -1 index into the per-race settings.
        if (!Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] && PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
		{
            m_cochePhoton.tienePowerUpNivel2 = true;
			return PowerupActualEnMano;
		}

		GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.cogerPw);

        if (fuerzaElPwup)
		{
            GameManager.instance.configKartJugador.piloto.manoPreparadaParaLanzar = true;
            manoQueEstaAgarrandoPowerup = tempMano;
            GameManager.instance.movimientoManos.JugadorAgarraPowerup(powerup, agarradoConBoton);
            if (hacerInteligenteCorutina != null)
			{
                StopCoroutine(hacerInteligenteCorutina);
            }
            RecalcularPowerupCajas();

            jugadorHaVistoElPowerupPorLoQueLoForzamos = true;
            if (!Config.carreraConFusiones[Config.numeroActualDeCarrera - 1])
            {
                m_cochePhoton.tienePowerUpNivel2 = true;
            }
        }
        else if (PowerupActualEnMano != Powerup.TipoPowerup.ninguno && soltandoPowerup == false)
        {
            pilotoFusionandoConBotones = true;
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionMartilloAdelante(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionMartilloFijo(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionMartilloDcha(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionMartilloIzda(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionMartilloArriba(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionMartilloAtras(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionPoseMartillo(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionPoseLanzamisiles(false);
            GameManager.instance.configKartJugador.piloto.manoPreparadaParaLanzar = true;

            MutarPorTrigger(powerup);

            GameManager.instance.misionContadorFusionesRealizadas++;

            GameManager.instance.miCochePhoton.tienePowerUpNivel2 = true;
            ActivarEsperarParaVolverAHacerInteligente();

            // The fusion indicator is placed 3.5 units along the pilot's head bone's up direction.
            GameManager.instance.controladorIndicadorFusiones.DameIndicadorDeFusion(PowerupActualEnMano, GameManager.instance.configKartJugador.piloto.huesoCabeza.position + GameManager.instance.configKartJugador.piloto.huesoCabeza.up * 3.5f, GameManager.instance.configKartJugador.transform);
            PlayerProgreso.instance.AñadirFusion(PowerupActualEnMano);
        }
        else if ((int)powerup > (int)Powerup.TipoPowerup.pocionmaxi && soltandoPowerup == false)
        {
            GameManager.instance.configKartJugador.piloto.manoPreparadaParaLanzar = true;
            ticksConsecutivosIntentandoComerPowerup = 0;
            manoQueEstaAgarrandoPowerup = tempMano;
            GameManager.instance.movimientoManos.JugadorAgarraPowerup(powerup, agarradoConBoton);
            GameManager.instance.miCochePhoton.tienePowerUpNivel2 = true;
            ActivarEsperarParaVolverAHacerInteligente();
        }
        else
        {
            GameManager.instance.configKartJugador.piloto.manoPreparadaParaLanzar = true;
            ticksConsecutivosIntentandoComerPowerup = 0;

            //En el jugador forzamos la fusion si el pwup es alguien especifico y el jugador no se ha puesto inteligente, si no, a la que se pone inteligente por el mock coger ese pwup no mola
            Powerup.TipoPowerup newPowerup;
            // Smart picking is skipped right after a forced powerup, while
            // jugadorHaVistoElPowerupPorLoQueLoForzamos is still true (cleared 3 seconds later),
            // and on races with fewer than 9 box types.
            if (jugadorHaVistoElPowerupPorLoQueLoForzamos || Config.powerupsEnCarrera[Config.numeroActualDeCarrera -1].Length < 9)
            {
                newPowerup = powerup;
            }
            else
            {
                newPowerup = PowerupInteligenteSegunPartida();
                powerup = newPowerup;       //Para que actualice y refresque el pw que elige la IA durante la carrera
            }
            manoQueEstaAgarrandoPowerup = tempMano;
            GameManager.instance.movimientoManos.JugadorAgarraPowerup(newPowerup, agarradoConBoton);
                PlayerProgreso.instance.AñadirFusion(PowerupActualEnMano);

            if (hacerInteligenteCorutina != null)
            {
                StopCoroutine(hacerInteligenteCorutina);
            }
            RecalcularPowerupCajas();

            jugadorHaVistoElPowerupPorLoQueLoForzamos = true;
            if (!Config.carreraConFusiones[Config.numeroActualDeCarrera - 1])
            {
                m_cochePhoton.tienePowerUpNivel2 = true;
            }
        }
        GameManager.instance.configKartJugador.piloto.animacionesPiloto.ResetearAnimacionesPowerups();
        GameManager.instance.configKartJugador.miColisionesCoche.SetCogerArribaAnimacion();

        if (Powerup.PowerupDelTipoBazoka(powerup) && Powerup.PowerupDelTipoMartillo(powerup))
        {
            StartCoroutine(GameManager.instance.configKartJugador.miColisionesCoche.QuitarLevantarMano());
        }

        GameManager.instance.indicadores.ActualizarPowerup(GameManager.instance.movimientoManos.powerupActualEnMano);

        return powerup;
    }

    /// <summary>
    /// Reassigns box contents after a grab. While the gallina and brirero fusion is being forced
    /// and the race list has more than one gallina or brirero entry in total, each box has a 50%
    /// chance to receive the partner of a held gallina or brirero and skip further changes.
    /// Otherwise, unless the player has just seen a forced powerup, boxes on races with 9 or more
    /// types get a random type from the list.
    /// </summary>
    private void RecalcularPowerupCajas()
    {
        int gallinaYbrirero = 0;
        if (heDeForzarFusionDeGallinaBrirero)
        {
            foreach(Powerup.TipoPowerup p in Config.powerupsEnCarrera[Config.numeroActualDeCarrera -1])
            {
                if(p == Powerup.TipoPowerup.gallina)
                {
                    gallinaYbrirero++;
                }else if(p == Powerup.TipoPowerup.brirero)
                {
                    gallinaYbrirero++;
                }
            }
        }
        foreach (Powerup p in GameManager.instance.powerUps)
        {
            if(gallinaYbrirero > 1)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    if (powerupActualEnMano == Powerup.TipoPowerup.gallina)
                    {
                        p.tipoPowerup = Powerup.TipoPowerup.brirero;
                        continue;
                    }
                    else if (powerupActualEnMano == Powerup.TipoPowerup.brirero)
                    {
                        p.tipoPowerup = Powerup.TipoPowerup.gallina;
                        continue;
                    }
                }
            }

            if(!GameManager.instance.movimientoManos.jugadorHaVistoElPowerupPorLoQueLoForzamos)
            {
                if(Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length >= 9)
                {
                    p.tipoPowerup = Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][UnityEngine.Random.Range(0, Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length)];
                }
            }
        }
    }
    
    Coroutine hacerInteligenteCorutina;

    /// <summary>
    /// Restarts the 3-second wait that clears jugadorHaVistoElPowerupPorLoQueLoForzamos; it is
    /// skipped when the object is inactive, since a coroutine cannot be started there.
    /// </summary>
    public void ActivarEsperarParaVolverAHacerInteligente()
    {
        if (hacerInteligenteCorutina != null)
        {
            StopCoroutine(hacerInteligenteCorutina);
        }
        if (gameObject && gameObject.activeInHierarchy)
        {
            hacerInteligenteCorutina = StartCoroutine(EsperarParaVolverAHacerInteligente());
        }
    }
    WaitForSeconds tEspera = WaitsForCorutines.dameEspera(3);
    IEnumerator EsperarParaVolverAHacerInteligente()
    {
        yield return tEspera;
        jugadorHaVistoElPowerupPorLoQueLoForzamos = false;
    }

    /// <summary>
    /// versionRecreativaConKinect only: an anchored hand's arm IK targets the pilot's wheel-grip
    /// target, and a free hand's arm targets its ManoRayman helper.
    /// </summary>
    void RevisarIKsManosParaModoRecreativa()
    {
        if (GameManager.instance.versionRecreativaConKinect)
        {
            switch (GameManager.instance.movimientoManos.estadoAnclajeManos)
            {
                case EstadoAnclajeManos.ninguno:
                    GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                    GameManager.instance.configKartJugador.piloto.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                    break;
                case EstadoAnclajeManos.ambasManosAncladas:
                    GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target = GameManager.instance.configKartJugador.piloto.targetIKParaManoVolanteDcha;
                    GameManager.instance.configKartJugador.piloto.limbManoIzda.solver.target = GameManager.instance.configKartJugador.piloto.targetIKParaManoVolanteIzda;
                    break;
                case EstadoAnclajeManos.manoDchaAnclada:
                    GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target = GameManager.instance.configKartJugador.piloto.targetIKParaManoVolanteDcha;
                    GameManager.instance.configKartJugador.piloto.limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
                    break;
                case EstadoAnclajeManos.manoIzdaAnclada:
                    GameManager.instance.configKartJugador.piloto.limbManoIzda.solver.target = GameManager.instance.configKartJugador.piloto.targetIKParaManoVolanteIzda;
                    GameManager.instance.configKartJugador.piloto.limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
                    break;
            }
        }

    }
    /// <summary>
    /// Collapses the two anchoring flags into estadoAnclajeManos. It reads them through
    /// GameManager.instance.movimientoManos, so it reflects this component only when that reference
    /// points here.
    /// </summary>
    void DeterminarEstadoAnclajeParaModoRecreativa()
    {
        if (GameManager.instance.movimientoManos.manoDchaAnclada == true && GameManager.instance.movimientoManos.manoIzdaAnclada == true)
        {
            estadoAnclajeManos = EstadoAnclajeManos.ambasManosAncladas;
            return;
        }
        if (GameManager.instance.movimientoManos.manoDchaAnclada == false && GameManager.instance.movimientoManos.manoIzdaAnclada == true)
        {
            estadoAnclajeManos = EstadoAnclajeManos.manoIzdaAnclada;
            return;
        }
        if (GameManager.instance.movimientoManos.manoDchaAnclada == true && GameManager.instance.movimientoManos.manoIzdaAnclada == false)
        {
            estadoAnclajeManos = EstadoAnclajeManos.manoDchaAnclada;
            return;
        }
        estadoAnclajeManos = EstadoAnclajeManos.ninguno;
    }

    public float VelocidadCocheJugador()
    {
        if (m_vehicle != null)
        {
            return m_vehicle.speed;
        }
        return 0;
    }

    /// <summary>
    /// True when some ring point is within distanciaAnclar, inclusive unlike the strict test in
    /// ProcesarMano; an empty ring gives false.
    /// </summary>
    public bool PuntoEnDistanciaCercanaAlVolante(Vector3 punto)
    {
        float minDistance = float.MaxValue;
        foreach (Transform tPuntoActual in arrayPuntosVolante)
        {
            float distancia = Vector3.Distance(punto, tPuntoActual.position);

            if (distancia < minDistance)
            {
                minDistance = distancia;
            }
        }
        return minDistance <= distanciaAnclar;
    }

    /// <summary>
    /// Combined anchoring state built from the two per-hand flags.
    /// </summary>
    public enum EstadoAnclajeManos
    {
        ninguno,
        manoIzdaAnclada,
        manoDchaAnclada,
        ambasManosAncladas
    }
    /// <summary>
    /// Parenting states checked by the Poner... methods to skip redundant re-parenting.
    /// </summary>
    private enum EstadoParentescoManos
    {
        rig,
        volante,
        dchaRigIzdaVolante,
        izqRigDchaVolante
    }
    public enum EstadoConduccionVolante
    {
        ninguno,
        manoDerechaManda,
        manoIzquierdaManda
    }

    /// <summary>
    /// ninguna makes the prop lookups fall back to the left hand.
    /// </summary>
    public enum ManoQueAgarraPowerup
    {
        ninguna,
        derecha,
        izda
    }

    /// <summary>
    /// CochePhoton of the player's kart, fetched in Start; it holds the start turbo charge and
    /// supplies the sound channel and Photon view ID used for throws.
    /// </summary>
    CochePhoton m_cochePhoton;

}
