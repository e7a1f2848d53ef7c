/*
 * Holds the kart's drift, turbo, race-start and hand-animation logic, and the state these pieces
 * share. CorrutinaDeTurboDePuntos takes over the rigidbody. It moves the kart by hand through a
 * run of waypoints, restores physics, and then passes the new track position to the AI navigator,
 * either directly on the master client or by RPC from other clients. ActivarDerrape and
 * DesactivarDerrape are called as a pair. The first applies a torque impulse and lowers tire
 * friction. The second restores the friction and either grants a turbo or records a failed drift,
 * with ±1000 synced through PartidaSync and CochePhoton. At the race start,
 * CalcularCuandoAcerlerarParaSalirConTurbo launches espera, which sets the flag that
 * HacerEfectoAlSalir reads each time it runs to charge or drain the start-turbo meter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using IRDS.AI;
using UnityEngine.Rendering;
using EVP;
using UnityEngine.SceneManagement;
using LogroALograr = IRDSUtility.IRDSUtility.LogroALograr;
using Rewired;

public partial class ColisionesCoche : MonoBehaviour
{
    public CochePhoton m_cochePhoton;//para hacer referencia al script de fotón que me sincroniza eventos importantes
    public Material miMaterialeAntes;
    Vector3 objetivo;
    PartidaSync pS;
    float anguloGiroIA = 0;
    public GestionPowerup estadoGestionPowerup = GestionPowerup.sinPowerup;
    private AnimacionesPiloto.DireccionLanzamientoPwUp direccionLanzamientoIAActual;
    public bool estoyEnTurbo;
    private Transform blancoActualMartilloIA;



    [SerializeField]
    private EstadoVehiculo estadoActualVehiculo = EstadoVehiculo.normal;
    [HideInInspector]
    public EstadoVehiculo EstadoActualVehiculo { get => estadoActualVehiculo;
        set {
                estadoActualVehiculo = value;
            }
    }



    #region scriptsIA
    public IRDSCarControllerAI m_carControllerAI;
    private IRDSCarControllerAI oponente;
    #endregion
    #region variablesMovimientoIA
    int wayPointUltimo = 0;
    int ticksSinAumentarWapPoint = 0;
    int ticksCastigadoSinAdelantar = 0;
    int ticksSinColisiones = 0;
    #endregion



    private WheelCollider[] cRuedas;//Me gusta guardar esto para darle al escudo colliderTrigger las ruedas y que esté pendiente de ellas



    int layerCoches;
    int layerCochesFantasma;
    LayerMask layerCocheGlobal;


    [HideInInspector]
    public Transform tHelperRebufo;//utilizado para calcular si un coche está detrás de otro y por tanto obtiene un rebufo

    #region otrasVariablesImportantes

    
    private Rigidbody miRigidBody;
    public VehicleController m_VehicelCtl;

    /// <summary>
    /// Esta variable sirve para no echar el respawn a la IA la primera vez que trata de ir hacia atrás tras un choque
    /// </summary>
    /// 
    [HideInInspector]
    public bool bloquearRespawnIA;

    #region velocidades
    //velocidad máxima sin ningún potenciador activado
    public float potenciaBase;
    public float velocidadMaximaBase;
    float pesoBase;
    float friccionInicial;
    public float bonusRebufoNormalizado;
    #endregion

    #region TURBO Y PARTÍCULAS

    GameObject goTurbo;
    bool turboNegativo = false;
    #endregion
    #region indicadoresUI
    /////////////////////////////  CANVAS INDICADORES   //////////////////////////////////////
    [HideInInspector]
    public Indicadores indicadores;
    #endregion
    [HideInInspector]
    public ConfiguracionKart configKart;

    int layerDefault;



    #endregion


    [HideInInspector]
    public bool finCarrera = false;



    #region variablesPUWweirdo


    public int buffPorAcertarPWUp;
    #endregion

    float masaInicial;
    public bool fusionando = false;
    public ParticleSystem particulasSplashAgua;
    float velocidadCocheGolpe;

    public AudioSource _aSGolpeTrasero;

    const float tiempoQueTengoQueEsperarParaSalirBien = 4.4f;
    public bool puedoEmpezarAAcelerar = false;
    public float tiempoEsperando=0;
    public float auxRng;
    public Coroutine corrutinaTurboDePuntos=null;

    const string RPC_SwitchTrack = "EventoSwitchTrack";

    /// <summary>
    /// Moves the kart along the track without physics for a distance that scales with track length.
    /// The default or forced value is read as per-mille of all waypoints, not as an absolute count.
    /// When rampa is given, the run starts at the ramp's cached waypoint; otherwise it starts 20
    /// waypoints ahead of the car's current one.
    /// </summary>
    public IEnumerator CorrutinaDeTurboDePuntos(int forzarNumeroDePuntos = -1, TriggerRampa rampa = null)
    {
        if (forzarNumeroDePuntos == -1)
        {//Si no me viene impuesto el número de puntos, lo calculo
            forzarNumeroDePuntos = 150;
        }

        // Integer per-mille scaling. Example: 800 waypoints with the default 150 gives
        // 800*150/1000 = 120, and because 800 < 1000 it becomes 140. 2000 waypoints give 300 with
        // no bonus.
        forzarNumeroDePuntos = GameManager.instance.waypointsTotales.Length * forzarNumeroDePuntos / 1000;
        if (GameManager.instance.waypointsTotales.Length < 1000)
        {
            forzarNumeroDePuntos += 20;
        }


        List<WaypointInfo> puntosAAdelantar = new List<WaypointInfo>();

        int contador = 0;
        int wayPointAMover;

        m_cochePhoton.estoyEnTurboDePuntos = true;


        // A ramp's start waypoint is computed once with getNearestWayppoint and stored back on the
        // ramp, so later uses of the same ramp skip the search.
        if(rampa != null && rampa.waypointPrimero != -1)
        {//Me viene impuesto el Waypoint al que quiero ir
            wayPointAMover = rampa.waypointPrimero;
        }
        else if (rampa != null)
        {//LLamada al getNearstWaypoint y asignamos valor waypoint primero
            wayPointAMover = IRDSUtility.IRDSUtility.getNearestWayppoint(IRDS.Game.IRDSWPManager.waypoints, rampa.transform);
            rampa.waypointPrimero = wayPointAMover;
        }
        else
        {
            // Example: with 500 waypoints and the car at 490, (490+20) % 499 = 11. The modulus
            // here is Length-1, while the fill loop below wraps at Length.
            wayPointAMover = (PartidaSync.instance.datosCoches[m_PhotonView.viewID].waypointActual + 20) % (GameManager.instance.waypointsTotales.Length - 1);
        }
        // Collects consecutive waypoints, wrapping from the last index back to 0, so the list
        // always has exactly forzarNumeroDePuntos entries.
        while (contador < forzarNumeroDePuntos)
        {
            WaypointInfo nuevo = new WaypointInfo(GameManager.instance.waypointsTotales[wayPointAMover], wayPointAMover);
            puntosAAdelantar.Add(nuevo);
            wayPointAMover++;
            contador++;
            if (wayPointAMover >= GameManager.instance.waypointsTotales.Length)
            {
                wayPointAMover = 0;
            }
        }
        // The auxiliary state is set to 2 for the whole run, and the previous value is written
        // back at the end.
        int anteriorValorCampoAuxiliar = PartidaSync.instance.datosCoches[m_PhotonView.viewID].campoAuxiliar;
        PartidaSync.instance.SetEstadoAuxiliar(m_PhotonView.viewID, 2);
        AplicarEscudo(false, Powerup.TipoPowerup.escudo);
        // Velocity is captured before the body becomes kinematic. Only its magnitude is reused
        // afterwards, pointed along the kart's new forward.
        Vector3 velocidadNueva = miRigidBody.velocity;
        // A kinematic body lets the loop below write position and rotation each frame without
        // physics acting on them.
        miRigidBody.isKinematic = true;

        m_cochePhoton.SetTrailTurbo(true);
        ActivarParticulasTurbo(true);

        if (configKart.soyJugador)
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Turbo, 1);


        if (!bEsUnCocheDeLaIA)
        {//Metemos el efecto de audio en las movimiento manos
            GameManager.instance.movimientoManos.efectoAudioEnOrejasParaAguaYTurbo.enabled = true;//efecto paso bajos que poner el juego "lejano"
            GameManager.instance.movimientoManos.efectoAudioEnOrejasParaAguaYTurbo.cutoffFrequency = 6000;
        }
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoTurbo0" + Random.Range(1, 3).ToString(), 1f, 0f, false,m_cochePhoton.soyJugador);
        // The navigator's waypoint before the jump is captured here and passed on to SwitchTrack
        // or the RPC as the starting reference.
        int WaypointSInicio = m_carControllerAI.NavigateTWaypoints.currentWaypointS;
        // Visits every tenth collected point, one lerp per point. t grows by 20 per second, so
        // each step lasts about 0.05 s. Example: 140 points give 14 steps (i = 0..130), roughly
        // 0.7 s in total.
        for (int i = 0; i < forzarNumeroDePuntos; i += 10)
        {
            float t = 0;//factor lerpKok
            while (t < 1)
            {
                t += Time.deltaTime * 20;
                // Clamping t to 1 makes the final lerp of each step land exactly on the waypoint.
                if (t > 1) t = 1;


                // Eases the low-pass cutoff from the 6000 set above toward 700 while the run
                // lasts.
                if(GameManager.instance.movimientoManos.efectoAudioEnOrejasParaAguaYTurbo.cutoffFrequency != 700)
                {
                    GameManager.instance.movimientoManos.efectoAudioEnOrejasParaAguaYTurbo.cutoffFrequency = Mathf.Lerp(GameManager.instance.movimientoManos.efectoAudioEnOrejasParaAguaYTurbo.cutoffFrequency, 700, Time.deltaTime*2);

                }
                // Lerps from the current pose, not the step's starting pose, with a growing t, so
                // the approach speeds up within each step and ends on the waypoint.
                transform.rotation = Quaternion.Lerp(transform.rotation, puntosAAdelantar[i].transform.rotation, t);
                transform.position = Vector3.Lerp(transform.position, puntosAAdelantar[i].transform.position, t);
                // Ends both loops early when the run wraps past index 0 (start index greater than
                // the last target's index) and the next lap would exceed the configured lap count
                // for this race. Config.numeroActualDeCarrera is 1-based here. Setting i and t
                // past their limits is what breaks out.
                if (WaypointSInicio > puntosAAdelantar[forzarNumeroDePuntos - 1].index && m_carControllerAI.NavigateTWaypoints.Lap + 1 > Config.numeroVueltas[Config.numeroActualDeCarrera - 1])
                {
                    i = forzarNumeroDePuntos + 10;
                    t = 2;
                }
                yield return null;
            }
        }


        // Only the master client changes the navigator directly; any other client asks the master
        // through EnviarEventoSwitchTrack with the same two indices.
        if (PhotonNetwork.isMasterClient)
        {
            m_carControllerAI.NavigateTWaypoints.SwitchTrack(0, false, puntosAAdelantar[forzarNumeroDePuntos - 1].index, false, WaypointSInicio);

        }
        else
        {
            EnviarEventoSwitchTrack(puntosAAdelantar[forzarNumeroDePuntos - 1].index, WaypointSInicio);
        }

        if (!bEsUnCocheDeLaIA)
        {
            GameManager.instance.movimientoManos.efectoAudioEnOrejasParaAguaYTurbo.enabled = false;
        }

        ActivarParticulasTurbo(false);

        m_cochePhoton.SetTrailTurbo(false);
        miRigidBody.isKinematic = false;

        // The velocity is assigned one frame after the body stops being kinematic.
        yield return null;
        miRigidBody.velocity = velocidadNueva.magnitude * transform.forward.normalized;
        PartidaSync.instance.SetEstadoAuxiliar(m_PhotonView.viewID, anteriorValorCampoAuxiliar);
        // Clearing the handle and the photon flag marks that no waypoint turbo is running any
        // more.
        corrutinaTurboDePuntos = null;
        m_cochePhoton.estoyEnTurboDePuntos = false;
    }

    public void EnviarEventoSwitchTrack(int nuevoPuntoActual,int WaypointSInicio)
    {
        // Sends the target and starting waypoint indices only to the master client, under the RPC
        // name in RPC_SwitchTrack.
        m_PhotonView.RPC(RPC_SwitchTrack, PhotonTargets.MasterClient, new object[] { nuevoPuntoActual, WaypointSInicio });
    }


    #region COSAS IMPORTANTES



    /// <summary>
    /// The three force helpers scale a constant by mass against a reference of 593. At mass 593
    /// they return 4000, 1500 and 4600 unchanged; at double that mass they return double.
    /// </summary>
    float DameFuerzaDeImpulso()
    {
        return miRigidBody.mass * maximoBoost / 593f;
    }

    float DameFuerzaDeEmpuje()
    {
        return miRigidBody.mass * fuerzaEmpuje / 593f;
    }

    float DameFuerzaDeTorque()
    {
        return (miRigidBody.mass) * fuerzaGiro / 593f;
    }

    void forzarGiroParaDerrapeSiSoyIA()
    {
    }

    /// <summary>
    /// Starts a drift: resets the drift timer, applies an up-axis torque impulse, lowers tire
    /// friction, sets the animator flags and zeroes the synced drift value. DesactivarDerrape
    /// undoes the friction and animator state.
    /// </summary>
    void ActivarDerrape()
    {
        // No drift can start once the race has finished for this kart.
        if (finCarrera) return;
        derrapeActivado = true;
        tiempoDerrapado = 0;



        float divisorDerrapar= 100;
        float a = m_VehicelCtl.steerInput;//Se que el valor será entre -1 y 1 por lo que solo necesito saber el signo
        // True only for a human-driven kart moving slower than 10; AI karts always get false.
        bool coche = !bEsUnCocheDeLaIA?miRigidBody.velocity.magnitude < 10:false;

        // A slow human kart turns with the full sign of the steer, and a steer of exactly 0 counts
        // as -1, using a divisor of 7 instead of 100. Example: steer 0.5 normally gives
        // 0.5*4600/100 = 23; when slow it gives 4600/7 ≈ 657.
        if (coche)
        {
            divisorDerrapar = 7.0f;
            //me quedo con el signo de a
            if(a > 0)
            {
                a = 1;
            }else
            {
                a = -1;
            }
        }

        torqueDerrapeQueAplicamosMaximo = fuerzaGiro / divisorDerrapar;
        torqueDerrapeQueAplicamos = a * fuerzaGiro / divisorDerrapar;
        miRigidBody.AddTorque(torqueDerrapeQueAplicamos * Vector3.up, ForceMode.Impulse);

        // Friction is lowered only when not in the slow case: 1 for AI and 0.8 for players.
        // DesactivarDerrape puts friccionInicial back.
        if (bEsUnCocheDeLaIA)
        {
            if(coche==false)
                m_VehicelCtl.tireFriction = 1f;
        }
        else
        {
            if (coche == false)
                m_VehicelCtl.tireFriction = 0.8f;
        }

        acumuladorDerrapeParaParticulas = 0;
        if (m_Animator == null) m_Animator = GetComponent<Animator>();
        m_Animator.SetBool("Derrapando", true);
        m_Animator.SetBool("SalidaDeDerrapeBien", false);
        // The drift value starts at 0 both in the shared sync data and locally. The end of the
        // drift replaces it with +1000 on success or -1000 on failure.
        PartidaSync.instance.SetDerrape(m_PhotonView.viewID, 0);
        m_cochePhoton.derrape = 0;

        // Particles are resolved in order: this field, then CochePhoton's, then a new set from
        // gestorMejoras. AI karts get a random type in [standard, COUNT) and players get the type
        // from Debugs.tipoDeParticulaDerrape.
        if (particulasDerrape == null)
        {
            particulasDerrape = GetComponent<CochePhoton>().particulasDerrape;
            if (particulasDerrape == null)
            {
                particulasDerrape = GameManager.instance.gestorMejoras.PonmeLasParticulasDeDerrape(gameObject, (bEsUnCocheDeLaIA) ? (ControladorParticulasDerrape.TipoParticula)Random.Range((int)ControladorParticulasDerrape.TipoParticula.standard, (int)ControladorParticulasDerrape.TipoParticula.COUNT) : Debugs.tipoDeParticulaDerrape);
            }
        }
        if (particulasDerrape != null)
        {
            particulasDerrape.InicioDerrape(m_cochePhoton.soyJugador);
        }
        velocidadAlEmpezar = miRigidBody.velocity.magnitude;
    }
    /// <summary>
    /// finConTurbo asks for the turbo reward; fail only keeps the drift out of the player's mission
    /// statistics. Friction, animator and counters are reset on every call, rewarded or not.
    /// </summary>
    public void DesactivarDerrape(bool finConTurbo, bool fail = false)
    {
        int valorDerrape = 1000;
        // Minimum drift time for a reward: 0.3 s for players, 0.1 s for AI.
        float contadorMinimo = 0.3f;
        if (bEsUnCocheDeLaIA)
            contadorMinimo = 0.1f;
        // Mission counters change only for the local player, on a non-failed drift, before the
        // race-end state.
        if (configKart.soyJugador && fail == false  && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
        {
            GameManager.instance.misionDriftsEnCarrera++;
            if(GameManager.instance.misionContadorSegundosMaximosDerrapados < this.tiempoDerrapado)
            {
                GameManager.instance.misionContadorSegundosMaximosDerrapados = this.tiempoDerrapado;
            }
        }
        // The reward needs speed above 2, a drift longer than the minimum, and finConTurbo.
        // Otherwise the result is -1000.
        if (miRigidBody.velocity.magnitude > 2 && tiempoDerrapado > contadorMinimo && finConTurbo == true)
        {
            //Le damos al rigidbody los componentes en ForwardDir del vector velocidad y en SteerDir de la fuerza de derrape
            miRigidBody.velocity = transform.forward * miRigidBody.velocity.magnitude + miRigidBody.velocity.normalized * 5;
            // Turbo length is 0.8 × drift time, capped at 1.6 for drifts over 2 s. Example: 1.5 s
            // gives 1.2; 3 s gives 1.6. Both sides meet at 2 s.
            if (tiempoDerrapado > 2)
            {
                AplicarTurbo(Powerup.TipoPowerup.brirero, false, false, false, 1.6f);
            }
            else
            {
                AplicarTurbo(Powerup.TipoPowerup.brirero, false, false, false, tiempoDerrapado * 0.8f);
            }
            StartCoroutine(HacerAnimacionTurbo());
            if (particulasDerrape != null)
            {
                particulasDerrape.FinDerrape(true, !bEsUnCocheDeLaIA);
            }
        }
        else
        {
            m_Animator.SetBool("SalidaDeDerrapeBien", false);
            if (particulasDerrape != null)
            {
                particulasDerrape.FinDerrape(false, !bEsUnCocheDeLaIA);
            }
            valorDerrape = -valorDerrape;
        }

        if (configKart.soyJugador)
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Derrape, 0);
        PartidaSync.instance.SetDerrape(m_PhotonView.viewID, valorDerrape);
        m_cochePhoton.derrape = valorDerrape;
        // The drift result is broadcast only when heMandadoActivarTurbo is set, and the flag is
        // cleared so each drift sends at most one event.
        if (heMandadoActivarTurbo)
        {
            m_cochePhoton.EventoComunicarQueCocheHaceDerrape(m_cochePhoton.derrape);

            heMandadoActivarTurbo = false;

        }
        m_Animator.SetBool("Derrapando", false);
        m_VehicelCtl.tireFriction = friccionInicial;
        derrapeActivado = false;
        cantidadDeVecesQueSeHaCambiadoDeDireccionBruscamente = 0;
        acumuladorDerrapeParaParticulas = 0;
    }

    /// <summary>
    /// Keeps SalidaDeDerrapeBien true for three frames, then turns it back off.
    /// </summary>
    IEnumerator HacerAnimacionTurbo()
    {
        m_Animator.SetBool("SalidaDeDerrapeBien", true);
        yield return null;
        yield return null;
        yield return null;
        m_Animator.SetBool("SalidaDeDerrapeBien", false);
    }
    #endregion

    #region FUNCIONA SOBREESCRITO DE CADLIB POR MOTIVOS RAZONES
    const float fuerzaGiro = 4600f;
    const float fuerzaEmpuje = 1500;
    public bool derrapeActivado = false;
    [HideInInspector]
    public float torqueDerrapeQueAplicamos;
    float tiempoDerrapado = 0;
    

    #endregion

    /// <summary>
    /// Used by DameFuerzaDeImpulso as the turbo force at the 593 reference mass.
    /// </summary>
    const float maximoBoost = 4000f;
    const float tiempoMaximoDerrapando = 2f;
    float velocidadAlEmpezar;
    float direccionVolanteAnteriorParaDetectarSiLaIAHaceElTonto;
    int cantidadDeVecesQueSeHaCambiadoDeDireccionBruscamente = 0;



    public ControladorParticulasDerrape particulasDerrape;
    public Animator m_Animator;
    [HideInInspector]
    public float acumuladorDerrapeParaParticulas = 0;
    float gradoDeGiroAnimacionDerrapeActual;
    const string gradoDerrape = "GradoDerrape";
    bool haLlegadoAlMaximo;
    bool heMandadoActivarTurbo;
    int UpdateDerrapeContador=0;

    public float vel;

    private int waypointsEnDireccionContraria = 0;





    int oldwaypoint = 0;
    //Waypoints en los que estaba parado pero con cierta velocidad
    float tiempoEnElMismoWaypoint = 0;
    float tiempoDelUltimoChoque;
    float tiempoParadoConGas = 0f;

    bool startListo;
    bool soyFormula1 = false;
    float tiempoParaQueNoInicieRespawnBestiaAlIniciarLaCarrera;
    Coroutine recolocarDespuesDelGolpeCorutina;
    float tiempoRayitoMaxi = 0;

    int suelolayer;
    int cocheLayer;
    int cocheFantasmaLayer;
    int cocheInvencibleLayer;
    int obstacleLayer;
    int powerUpLayer;

    [HideInInspector]
    public float dañosPorChoque;
    [HideInInspector]
    public Vector3 ultimaVelocidadAlChocarConCocheOnline;
    [HideInInspector]
    public float tiempoDeChoqueConUltimoCocheOnline;



    string rampast;
    string miniturboSt;
    string pianost;


    int ticksSinSonidosDeChoque = 0;
    Coroutine corrutinaQuitarPotencia;

    CochePhoton cochePhotonQueChoco;

    IRDSNavigateTWaypoints iRDSNavigateTWaypoints;

    Coroutine grassCorrectoCor;
    bool meHaTocadoLaAyudaDePutearAlPrimero = false;

    Powerup powerupAEliminar;
    float tiempoCoolDownAlCoger =0;
    [HideInInspector]
    public bool cogiendoArriba = false;

    int posicionAMirar;
    int contD = 0;

    Coroutine agarrandoPowUp;
    Coroutine restaurar;

    const string brazoLenvantado = "BrazoLenvantado";
    Coroutine CorrutinaSubirBajarManos;


    float tiempoEntreRampasParaMision = 0;
    int layerPowerUps;

    bool AgarrandoDelSuelo;
    Coroutine corrutinaCorreccion;
    bool comprueboRotacionEnElAire = false;
    Transform rampa;

    //Jugador sin manos (soloCabeza): si hay un powerup lanzado en el suelo delante, el piloto baja la mano por ese lado para cogerlo
    void RevisarAgarrarDelSuelo()
    {
        // While a grab is under way, one second without catching anything turns off the grab
        // animation on both sides and ends the attempt.
        if (AgarrandoDelSuelo)
        {
            if (Time.time > tiempoCoolDownAlCoger + 1f) //no lo ha alcanzado, vuelve a subir la mano
            {
                configKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(true, false);
                configKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(false, false);
                AgarrandoDelSuelo = false;
            }
            return;
        }

        // A search runs only with head-only controls, an empty hand, wheels on the ground, and at
        // least one second after the last grab started.
        if (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza || GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno ||
            !m_VehicelCtl.onGround || Time.time < tiempoCoolDownAlCoger + 1f)
        {
            return;
        }

        // Sphere of radius 1.5 swept 6 units forward on the power-up layer only, with triggers
        // included. The first hit that has been thrown wins.
        foreach (RaycastHit hit in Physics.SphereCastAll(transform.position, 1.5f, transform.forward, 6f, 1 << layerPowerUps, QueryTriggerInteraction.Collide))
        {
            AgarrarPowerupSuelo powerupSuelo = hit.collider.GetComponent<AgarrarPowerupSuelo>();
            if (powerupSuelo && powerupSuelo.haSidoLanzado)
            {
                // The side is chosen by whether the power-up lies at positive local x relative to
                // the kart.
                configKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(transform.InverseTransformPoint(hit.collider.transform.position).x > 0, true);
                tiempoCoolDownAlCoger = Time.time;
                AgarrandoDelSuelo = true;
                return;
            }
        }
    }

    //Sube (1) o baja (0) poco a poco el brazo del piloto
    public void SubirBajarMano(int levantado)
    {
        if (CorrutinaSubirBajarManos != null)
        {
            StopCoroutine(CorrutinaSubirBajarManos);
        }
        CorrutinaSubirBajarManos = StartCoroutine(MoverBrazoLevantado(levantado));
    }

    IEnumerator MoverBrazoLevantado(float objetivo)
    {
        Animator animatorPiloto = configKart.piloto.miAnimator;
        float valor = animatorPiloto.GetFloat(brazoLenvantado);
        while (valor != objetivo)
        {
            // Moves at 5 units per second, so going from 0 to 1 takes 0.2 s. MoveTowards lands
            // exactly on the target, so the loop ends.
            valor = Mathf.MoveTowards(valor, objetivo, Time.deltaTime * 5f);
            animatorPiloto.SetFloat(brazoLenvantado, valor);
            yield return null;
        }
        CorrutinaSubirBajarManos = null;
    }
    #region  PARA RESPAWNEO
    bool respawneando;
    float tiempoDesdeQueTocoRampa = 0;
    float MeHanChocado;
    #endregion

    #region INTENTO MANOS DERRAPANDO



    Coroutine corutinaTurbo;
    Coroutine corutinaPocion;
    Coroutine corutinaAfectadoPorMartillo;
    bool estoyElevadoAlSerChafado=false;
    WaitForSeconds espera10;

    //cuando tengo la bomba cuenta como que soy la bomba
    bool soyLaBomba;
    Coroutine corutinaSoyLaBomba;
    GameObject GOSoyLaBomba;
    Coroutine corutinaRestaurarHielo;
    #endregion
    [HideInInspector]
    public bool sinGravedad = false;

    Coroutine gravedadCorrutina;
    Coroutine hipnosisCorrutina;
    Coroutine corutinaAplicarEfectoBomba;
    [HideInInspector]
    public Coroutine corutinaRestaurarPlatano;

    int aumentarAudioTurboParaFade = 0;

    Coroutine cambioMaterial;
    #region Modificadores de Potenciadores

    public float modificadorPocion = .8f;
    public float modificadorTurbo = 0.3333333f;
    public float modificadorAyudaInicial = 3;

    #endregion


    bool turboMaxi = false;
    Coroutine corrutinaFinTurbo;
    const float kRadioColliderRuedasMaxi = 0.43f;
    bool sigueSiendoPequeño = false;


    public GameObject martillicoIA;
    PhotonView m_PhotonView;
    public Coroutine corutinaMartilloIA;
    public Coroutine respawnCor;

    [HideInInspector]
    public bool tengoRotacionesEnRigidCongeladas=false;
    bool sigoTocandoAguaEnRueda=false;
    Coroutine corRudeaEnAgua;
    bool haLanzado;
    float tiempoAtacar;
    int intentos;
    float tiempo;
    bool puedeAtacarAlJugador;
    float tiempoDesdeUltimaComprovacionDeJugador = 0;
    [HideInInspector]
    public ParticleSystem particulasSinBuff;
    [HideInInspector]
    public ParticleSystem particulasConBuff;

    #region Hackeo olfato
    float limiteInferiorBuff = 0;
    bool inicio;

    //Por si pueden virar con una rueda o algo
    [HideInInspector]
    public float metrosRecorridosMarchaAtras = 0;

    #endregion



    float sumadorMaxSpeedRebufo;
    float sumadorMaxDriveForceRebufo;
    float contadorDeTiempoChafado;

    #region REPOSICIONAMIENTO AL TOMAR UN PWUP
    /// <summary>
    /// Acts once: on IniciandoCarrera it unsubscribes itself from GameManager.OnCambioDeEstado. The
    /// Unity null check avoids starting a coroutine on a destroyed object.
    /// </summary>
    private void CalcularCuandoAcerlerarParaSalirConTurbo(GameManager.estadosDelJuego estadoActual)
    {
        if (estadoActual == GameManager.estadosDelJuego.IniciandoCarrera)
        {
            GameManager.OnCambioDeEstado -= CalcularCuandoAcerlerarParaSalirConTurbo;
            if (this != null)
            {
                StartCoroutine(espera());
            }

        }

    }
    IEnumerator espera()
    {
        // Draws a random value whose range depends on circuit difficulty. Example: difficulty 1
        // gives a range of 0.15 to 0.95. Cars in positions below 5 subtract 0.1 from the value.
        float minData = 0.15f * (2 - Config.dificultadCircuito);
        float maxData = 1f - 0.05f * (2 - Config.dificultadCircuito);
        float auxilirant = UnityEngine.Random.Range(minData, maxData);
        if (PartidaSync.instance.datosCoches[m_PhotonView.viewID].posicion <5)
        {
            auxilirant = auxilirant - 0.1f;

        }
        float aux = 0;
        // A value below 0.7 waits 6.5 s; any other value waits 7.9 s, since the last two branches
        // are equal. After the wait, acceleration is allowed.
        if (auxilirant < 0.7f)
        {
            aux = 6.5f;
        }
        else if (auxilirant < 0.98f)
        {
            aux = 7.9f;
        }
        else
        {
            aux = 7.9f;
        }
        yield return WaitsForCorutines.dameEspera(aux);
        puedoEmpezarAAcelerar = true;
    }

    /// <summary>
    /// Updates the start-turbo meter in acumulacionParaTurboSalida, clamped to 0..1. Before the
    /// start it charges at 2 per second up to 0.7 and at 0.1 per second after that, but only once
    /// puedoEmpezarAAcelerar is set; otherwise it drains at 10 per second. Example: from 0 it takes
    /// 0.35 s to reach 0.7 and 3 s more to reach 1.
    /// </summary>
    void	HacerEfectoAlSalir()
    {

        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera)
        {
            if (puedoEmpezarAAcelerar)
            {
                float factorGanancia=0;
                if (m_cochePhoton.acumulacionParaTurboSalida < 0.7f)
                {
                    factorGanancia = 2;
                }
                else
                {
                    factorGanancia = 0.1f;
                }
                m_cochePhoton.acumulacionParaTurboSalida += Time.deltaTime * factorGanancia;
            }
            else
            {
                m_cochePhoton.acumulacionParaTurboSalida -= Time.deltaTime * 10;
            }
            m_cochePhoton.acumulacionParaTurboSalida = Mathf.Clamp01(m_cochePhoton.acumulacionParaTurboSalida);
        }
        else
        {
            // Outside the race start the meter only drains at 10 per second. CochePhoton is
            // fetched here if the reference is not set yet.
            if (m_cochePhoton == null) { m_cochePhoton = GetComponent<CochePhoton>(); }
            if (m_cochePhoton.acumulacionParaTurboSalida > 0)
            {

                m_cochePhoton.acumulacionParaTurboSalida -= Time.deltaTime * 10;
                m_cochePhoton.acumulacionParaTurboSalida = Mathf.Clamp01(m_cochePhoton.acumulacionParaTurboSalida);
            }

        }

    }




    #endregion



    float tiempoalterminarRespawn;

    Coroutine cocheVisible;
    #region Variables Particulas Form




    ParticleSystem particulasRespawn;

    #endregion
    [HideInInspector]
    public int hacerRespawnMasAdelante;
    [HideInInspector]
    public bool haciendoYaElRespawn;
}
