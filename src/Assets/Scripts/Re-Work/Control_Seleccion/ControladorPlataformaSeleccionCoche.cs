/*
 * Runs one car-selection platform: it spawns a car prefab on a platform, raises and lowers the
 * platform, and animates fitting or removing accessories, wheels, drift particles and helmets.
 * InicializarPlataforma must run first; it reads player progress into infoAccesorios, which
 * InstanciarCoche and every animation then use. Public calls like ColocarAccesorio, ColocarDerrape
 * and SubirNivelCoche only start their coroutine when estadoActualPlataforma is arriba. Each
 * coroutine sets the state to a busy value while it runs and back to arriba at the end, so only
 * one runs at a time. Update spins the raised platform and hides the platform subtree when the
 * camera is far away along x.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of this object's hierarchy has to carry a ControladorSeleccionCoches, because
/// initialization reads it from transform.root and later steps reach gestorMejoras, the helmet
/// list, the camera and the menu data through it.
/// </summary>
public class ControladorPlataformaSeleccionCoche : MonoBehaviour
{
    /// <summary>
    /// Slot i holds accessory number i + 1. The loops below are fixed at 5 iterations and build
    /// bool[5] arrays, so this array must keep exactly five entries.
    /// </summary>
    public InfoAccesorios[] infoAccesorios = new InfoAccesorios[5];

    // ESTADO DE LOS ACCESORIOS
    public enum EstadosCartasAccesorios
    {
        /// <summary>
        /// No member has the value 0, so a default struct holds no named state until
        /// InicializarPlataforma or ActualizarEstadoCoche assigns one.
        /// </summary>
        bloqueada = 1,
        sinEscoger = 2,
        escogida = 3,
    }

    [System.Serializable]
    public struct InfoAccesorios
    {
        /// <summary>
        /// Filled in as idCoche * 100 + slot number. For example, car 7 gives 701 to 705, and that
        /// id is what the progress lists and gestorMejoras look up.
        /// </summary>
        public int idAccesorio;
        /// <summary>
        /// Found by BuscarReferenciasDeAccesorios for non-wheel slots. The non-wheel animations use
        /// it without a null check, so it must resolve for any slot that is animated and is not a
        /// wheel.
        /// </summary>
        public Transform tAccesorio;
        /// <summary>
        /// Optional part that is shown while the accessory is off and hidden while it is on. It may
        /// stay null, and every use checks for that.
        /// </summary>
        public Transform tAccesorioBase;
        public EstadosCartasAccesorios estadoDelAccesorio;

        /// <summary>
        /// Angle in degrees about the platform's local Z axis. The platform turns to it before this
        /// accessory is animated, and it comes from DameRotacionDeLaPlataformaParaEsteAccesorio
        /// during InstanciarCoche.
        /// </summary>
        public float rotacionParaColocarAccesorio;
        /// <summary>
        /// Wheel slots skip the transform lookup and are handled by destroying and rebuilding the
        /// four wheel meshes instead of moving a transform.
        /// </summary>
        public bool esRueda;
        public Sprite spriteCartaAccesorio;
    }

    // Lo guardamos para poder hacer el return y que se coloque bien el accesorio aunque paremos la coro y el tween a la mitad
    // Solo podemos mover un accesorio a la vez, el state machine controla que no se puedan mover varios a la vez, por eso solo guardamos un Vector3 de cada uno
    private Vector3 posicionInicialDelUltimoAccesorioBaseMovido = Vector3.zero;
    private Vector3 escalaInicialDelUltimoAccesorioBaseMovido = Vector3.zero;
    /// <summary>
    /// This pair is written only when the accessory transform exists; otherwise it keeps the values
    /// from an earlier accessory.
    /// </summary>
    private Vector3 posicionInicialDelUltimoAccesorioAMoverMovido = Vector3.zero;
    private Vector3 escalaInicialDelUltimoAccesorioAMoverMovido = Vector3.zero;

    #region VariablesDeClase
    [Header("Info Coche")]
    public Coches m_tipoCoche;
    /// <summary>
    /// Read from progress at initialization and forced to 15 when monetization is ArcadeVR.
    /// </summary>
    public int nivelCoche;
    public int idCoche;
    public bool cocheComprado;
    public Sprite spriteCartaCoche;

    /// <summary>
    /// Stays false for the first 5 seconds (see Start), so Update does no camera-distance culling
    /// while the menu settles.
    /// </summary>
    [HideInInspector] public bool puedoComprobarDistancia = false;
    #endregion

    #region Enums

    /// <summary>
    /// Only arriba allows the accessory, drift and level-up actions to start. enTransicion marks a
    /// running raise or lower that SubirBajarPlataforma may interrupt, and colocandoAccesorio marks
    /// any other running animation.
    /// </summary>
    public enum EstadosPlataforma
    {
        arriba,
        abajo,
        enTransicion,
        colocandoAccesorio
    }

    #endregion
    /// <summary>
    /// Also gates the idle spin in Update, which only turns the platform while this equals arriba.
    /// </summary>
    public EstadosPlataforma estadoActualPlataforma;

    #region AccesoComponentes
    public GameObject cocheEnPlataforma;
    /// <summary>
    /// Head bone of the character model, found by a fixed child-index path; helmets are swapped as
    /// children of it.
    /// </summary>
    private Transform posicionCabeza;
    #endregion

    #region Colorols
    // Consts movimientos y duracion 
    private const float zPlataformaArriba = -0.07f;
    /// <summary>
    /// Local z offsets of the platform objects in the raised and lowered positions.
    /// AnimacionSubirBajar lerps between them, and initialization starts the platform at the
    /// lowered one.
    /// </summary>
    private const float zPlataformaAbajo = -0.155f;
    /// <summary>
    /// Used both as a size factor (accessories fly out at 4x scale) and as a time rate: t grows by
    /// deltaTime * 4, so platform moves, turns and the level-up pulse each take about 0.25 s.
    /// </summary>
    private const float multEscala = 4f;
    /// <summary>
    /// Distance, in local units, that an accessory or its base travels upward while flying in or
    /// out.
    /// </summary>
    private const float multPosicion = 40f;
    /// <summary>
    /// Time rate for accessory flights: t grows by deltaTime * 1.5, so each flight lasts about 0.67
    /// s, and a swap with a base takes about 1.33 s.
    /// </summary>
    private const float velocidad = 1.5f;
    #endregion

    #region Acceso
    private Rigidbody rigid_Coche;
    /// <summary>
    /// Set in InicializarPlataforma from transform.root. Update and most methods use it without a
    /// null check, so initialization must come first.
    /// </summary>
    private ControladorSeleccionCoches m_controlador; // Referencia a Controlador Coches
    private Quaternion rotacionInicialDelCoche;
    #endregion

    private Transform tPlataforma;
    private AnimationCurve curvaAnimacion;
    /// <summary>
    /// Current drift particle object. Each new drift destroys the previous one before placing the
    /// next.
    /// </summary>
    private GameObject instanciaDeLasParticulas;
    private Transform carroceriaCoche;

    /// <summary>
    /// Assigned in the Inspector. Its value at t = 1 sets the body scale the level-up animation
    /// ends on.
    /// </summary>
    [SerializeField]
    AnimationCurve curvaAnimacionSubirNivel;

    private ScriptAnimacionesPersonajes personajeAnim;

    #region Matricula
    private TextMesh textMatricula;
    #endregion

    #region Corrutinas de Plataformas
    /// <summary>
    /// Handle to the running raise/lower coroutine, kept so a new call during enTransicion can stop
    /// it.
    /// </summary>
    Coroutine corr;
    #endregion

    #region Corrutinas Accesorios
    /// <summary>
    /// Non-null only while AnimacionColocarAccesorio is running. The coroutine clears it when it
    /// finishes, and ColocarAccesorioInstantaneamente uses it to detect an animation in progress.
    /// </summary>
    Coroutine corColocarAccesorio;
    /// <summary>
    /// Slot index of the most recent ColocarAccesorio request. It identifies whose saved transforms
    /// to restore when that animation is cut short.
    /// </summary>
    int ultimoAccesorio;
    #endregion

    #region Funciones

    #region Cositas

    /// <summary>
    /// Referencias plataformas y posiciones iniciales.
    /// </summary>
    public void InicializarPlataforma()
    {
        // Must come before the accessory loop, which calls gestorMejoras through this reference.
        m_controlador = transform.root.GetComponent<ControladorSeleccionCoches>();
        // The platform child has to be found before InstanciarCoche, which parents the spawned car
        // to it.
        tPlataforma = transform.Find("ObjetosPlataforma");
        // Starts lowered to match the abajo state set below, so the first raise animates from the
        // right place.
        tPlataforma.localPosition = Vector3.forward * zPlataformaAbajo;
        curvaAnimacion = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);


        // Info coche
        idCoche = Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(m_tipoCoche.ToString());
        cocheComprado = Progreso.PlayerProgreso.instance.cochesDesbloqueados.Contains(idCoche);
        nivelCoche = Progreso.PlayerProgreso.instance.NivelDelCoche(idCoche);
        // In ArcadeVR mode the car is added to the unlocked list if missing and is treated as
        // bought. The accessory loop below does the same for each accessory.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            // Desbloqueamos coches y accesorios todos
            if (!cocheComprado)
                Progreso.PlayerProgreso.instance.cochesDesbloqueados.Add(idCoche);
            cocheComprado = true;

            nivelCoche = 15;
        }

        // Starts the character in its not-chosen animation, matching the lowered platform.
        personajeAnim = transform.Find("ObjetosPlataforma/Idle").GetComponent<ScriptAnimacionesPersonajes>();
        personajeAnim.SoyDesEscogido();

        // Accesorios
        for (int i = 0; i < 5; i++)
        {
            // For example, idCoche 3 gives ids 301 to 305 for slots 0 to 4.
            infoAccesorios[i].idAccesorio = idCoche * 100 + (i + 1);
            infoAccesorios[i].esRueda = m_controlador.gestorMejoras.DimeSiEsteAccesorioEsUnaRueda(infoAccesorios[i].idAccesorio);

            // Unlocked accessories become escogida when the data controller marks them as mounted
            // by default, and sinEscoger otherwise. Locked ones are bloqueada, except in ArcadeVR
            // mode, where they are unlocked on the spot and set to sinEscoger.
            if (Progreso.PlayerProgreso.instance.accesoriosDesbloqueados.Contains(infoAccesorios[i].idAccesorio))
            {
                infoAccesorios[i].estadoDelAccesorio = Progreso.DataController.instance.AccesorioMontadoPorDefecto(infoAccesorios[i].idAccesorio) ? EstadosCartasAccesorios.escogida : EstadosCartasAccesorios.sinEscoger;
            }
            else
            {
                infoAccesorios[i].estadoDelAccesorio = EstadosCartasAccesorios.bloqueada;
                if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
                {
                    Progreso.PlayerProgreso.instance.accesoriosDesbloqueados.Add(infoAccesorios[i].idAccesorio);
                    infoAccesorios[i].estadoDelAccesorio = EstadosCartasAccesorios.sinEscoger;
                }
            }
        }

        // Matches the platform position set above. SubirBajarPlataforma later moves it to arriba.
        estadoActualPlataforma = EstadosPlataforma.abajo;

        // Has to run after the accessory states are filled, because it reads estadoDelAccesorio to
        // decide which accessories to mount on the spawned car.
        InstanciarCoche();

        // Resolved purely by child indices after the car has been parented under the platform, so
        // any change to the order of children in this hierarchy changes which transform is taken
        // as the head.
        posicionCabeza = transform.GetChild(0).GetChild(1).GetChild(0).GetChild(1).GetChild(2).GetChild(0).GetChild(0).GetChild(0);
    }

    /// <summary>
    /// Corrutina que, tras una espera, pone el vehículo en modo menú.
    /// </summary>
    /// <returns></returns>
    IEnumerator EsperaParaQuitarFixed(EVP.VehicleController controller)
    {
        // Sets menu on the vehicle controller half a second after spawning instead of in the same
        // frame. Nothing else in this class depends on that timing.
        yield return WaitsForCorutines.dameEspera(0.5f);
        controller.menu = true;
    }

    /// <summary>
    /// Instanciamos el coche y lo preparamos para el menú.
    /// </summary>
    private void InstanciarCoche()
    {
        // Spawn point child whose position and rotation the new car copies before it is
        // re-parented.
        Transform puntoDeSpawn_tr = transform.Find("PuntoSpawn");

        // Parte del coche
        cocheEnPlataforma = Instantiate(Resources.Load<GameObject>(m_tipoCoche.ToString()), puntoDeSpawn_tr.position, puntoDeSpawn_tr.rotation);
        cocheEnPlataforma.transform.SetParent(tPlataforma);

        rigid_Coche = cocheEnPlataforma.GetComponent<Rigidbody>();
        // Constraints start cleared. The raise animation later sets FreezeRotation on this same
        // body.
        rigid_Coche.constraints = RigidbodyConstraints.None;

        // Random.Range with ints excludes the upper bound, so the factor is -1, 0 or 1 and the
        // steer input is -20, 0 or 20.
        int nivelAleatorio = Random.Range(-1, 2) * 20;

        EVP.VehicleController controlavehiculo = cocheEnPlataforma.GetComponent<EVP.VehicleController>();
        controlavehiculo.steerInput = nivelAleatorio;
        controlavehiculo.wheelUpdateRate = EVP.VehicleController.UpdateRate.OnUpdate;
        controlavehiculo.disallowRuntimeChanges = true;
        controlavehiculo.disableSteerAngleCorrection = true;
        StartCoroutine(EsperaParaQuitarFixed(controlavehiculo));

        // Copies the player's rank and car rank onto the spawned car's pilot data, then triggers
        // the menu vibration animation on its Animator.
        cocheEnPlataforma.GetComponent<CochePhoton>().datosPiloto.rango = Progreso.PlayerProgreso.instance.GetRango();
        cocheEnPlataforma.GetComponent<CochePhoton>().datosPiloto.rangoCoche = Progreso.PlayerProgreso.instance.GetRangoCoche();
        cocheEnPlataforma.GetComponent<Animator>().SetTrigger("VibracionMenu");
        rotacionInicialDelCoche = cocheEnPlataforma.transform.localRotation;

        // Flags of which slots are mounted, built from the states set during initialization. The
        // same array feeds the wheel setup, the accessory customization and the painter below.
        bool[] accesoriosMontados = new bool[5];
        for (int i = 0; i < 5; i++)
        {
            accesoriosMontados[i] = infoAccesorios[i].estadoDelAccesorio == EstadosCartasAccesorios.escogida;

            // A mounted wheel accessory switches the upgrade manager's wheel set for this car type
            // and rebuilds the wheel types, before the accessories are applied further down.
            if (accesoriosMontados[i] && m_controlador.gestorMejoras.DimeSiEsteAccesorioEsUnaRueda(infoAccesorios[i].idAccesorio))
            {
                m_controlador.gestorMejoras.CambiarRuedasDeAccesorios(m_tipoCoche, accesoriosMontados[i]);
                m_controlador.gestorMejoras.CrearTiposDeRueda();
            }

            // The table is keyed by 1-based accessory number, hence i + 1.
            infoAccesorios[i].rotacionParaColocarAccesorio = DameRotacionDeLaPlataformaParaEsteAccesorio(m_tipoCoche.ToString(), i + 1);
            // Wheel slots have no transforms to find, because their animation replaces the wheel
            // meshes instead.
            if (!infoAccesorios[i].esRueda)
                BuscarReferenciasDeAccesorios(i);
        }

        // Strips the objects the menu does not need before the accessories are customized and the
        // material is applied.
        cocheEnPlataforma.GetComponent<ConfiguracionKart>().DestruirObjetosNoNecesariosParaMenu();
        m_controlador.gestorMejoras.personalizarAccesoriosCoche(cocheEnPlataforma, accesoriosMontados[0], accesoriosMontados[1], accesoriosMontados[2], accesoriosMontados[3], accesoriosMontados[4], false);

        cocheEnPlataforma.GetComponent<PintorDeCoche>().PonerMaterialConNumero(accesoriosMontados, Progreso.PlayerProgreso.instance.GetRango());

        carroceriaCoche = cocheEnPlataforma.transform.Find("RotadorParaAnimacionesCarroceria");

        // The plate text sits at a fixed path under the body. It shows the player's plate now and
        // is rewritten through the listener added below whenever the menu raises its plate-change
        // event.
        textMatricula = carroceriaCoche.Find("LODsCarroceria/LOD0/Matricula/Texto").GetComponent<TextMesh>();
        textMatricula.text = m_controlador.controladorMenuTaller.m_ControladorMenu.infoParaMenu.matriculaJugador;
        m_controlador.controladorMenuTaller.m_ControladorMenu.infoParaMenu.eventoCambioMatricula.AddListener(ActualizarMatricula);
    }

    /// <summary>
    /// Funcion de delegado del menu para actualizar la matricula.
    /// </summary>
    private void ActualizarMatricula()
    {
        textMatricula.text = m_controlador.controladorMenuTaller.m_ControladorMenu.infoParaMenu.matriculaJugador;
    }

    /// <summary>
    /// Le damos una rotación cuando va a montar el accesorio
    /// </summary>
    private float DameRotacionDeLaPlataformaParaEsteAccesorio(string nombreCoche, int numeroAccesorio)
    {
        // Stays 0 for any car name or accessory number the switch does not list, so unknown cars
        // turn the platform to 0 degrees.
        float rot = 0;

        // Compares against enum names via ToString, so a case label has to match its enum member's
        // spelling exactly. The values are angles in degrees about the platform's local Z axis.
        switch (nombreCoche)
        {
            case "Lambito":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 288f;
                        break;
                    case 2:
                        rot = 277.3f;
                        break;
                    case 3:
                        rot = 280.46f;
                        break;
                    case 4:
                        rot = 106.82f;
                        break;
                    case 5:
                        rot = 106.82f;
                        break;
                }
                break;
            case "Bugatti":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 217.6f;
                        break;
                    case 2:
                        rot = 180f;
                        break;
                    case 3:
                        rot = 58.5f;
                        break;
                    case 4:
                        rot = 72.6f;
                        break;
                    case 5:
                        rot = 117f;
                        break;
                }
                break;
            case "Competicion":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 357f;
                        break;
                    case 2:
                        rot = 65.5f;
                        break;
                    case 3:
                        rot = 96.3f;
                        break;
                    case 4:
                        rot = 182.2f;
                        break;
                    case 5:
                        rot = 97.1f;
                        break;
                }
                break;
            case "Delorean":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 291.1f;
                        break;
                    case 2:
                        rot = 156.6f;
                        break;
                    case 3:
                        rot = 75.29f;
                        break;
                    case 4:
                        rot = 258f;
                        break;
                    case 5:
                        rot = 349.09f;
                        break;
                }
                break;
            case "Ferrari":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 345.7f;
                        break;
                    case 2:
                        rot = 289.5f;
                        break;
                    case 3:
                        rot = 253.9f;
                        break;
                    case 4:
                        rot = 116.7f;
                        break;
                    case 5:
                        rot = 295.9f;
                        break;
                }
                break;
            case "Furgo":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 12.8f;
                        break;
                    case 2:
                        rot = 95.7f;
                        break;
                    case 3:
                        rot = 154.1f;
                        break;
                    case 4:
                        rot = 190.4f;
                        break;
                    case 5:
                        rot = 134.83f;
                        break;
                }
                break;
            case "Kart":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 67.7f;
                        break;
                    case 2:
                        rot = 117.2f;
                        break;
                    case 3:
                        rot = 13.2f;
                        break;
                    case 4:
                        rot = 103.86f;
                        break;
                    case 5:
                        rot = 84.63f;
                        break;
                }
                break;
            case "Mini":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 13.3f;
                        break;
                    case 2:
                        rot = 5;
                        break;
                    case 3:
                        rot = 183.1f;
                        break;
                    case 4:
                        rot = 81f;
                        break;
                    case 5:
                        rot = 116.4f;
                        break;
                }
                break;
            case "Mustang":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 339.8f;
                        break;
                    case 2:
                        rot = 277.3f;
                        break;
                    case 3:
                        rot = 246.2f;
                        break;
                    case 4:
                        rot = 279.3f;
                        break;
                    case 5:
                        rot = 97.6f;
                        break;
                }
                break;
            case "Bmw":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 180.8f;
                        break;
                    case 2:
                        rot = 72.4f;
                        break;
                    case 3:
                        rot = 355.3f;
                        break;
                    case 4:
                        rot = 188.3f;
                        break;
                    case 5:
                        rot = 100.95f;
                        break;

                }
                break;
            case "Escarabajo":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 11.6f;
                        break;
                    case 2:
                        rot = 184.4f;
                        break;
                    case 3:
                        rot = 287.8f;
                        break;
                    case 4:
                        rot = 212.6f;
                        break;
                    case 5:
                        rot = 190.7f;
                        break;

                }
                break;
            case "JaguarCoupe":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 100.3f;
                        break;
                    case 2:
                        rot = 278.9f;
                        break;
                    case 3:
                        rot = 199.9f;
                        break;
                    case 4:
                        rot = 90.9f;
                        break;
                    case 5:
                        rot = 214f;
                        break;

                }
                break;
            case "TestaRossa":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 189.5f;
                        break;
                    case 2:
                        rot = 63.4f;
                        break;
                    case 3:
                        rot = 161.2f;
                        break;
                    case 4:
                        rot = 192.7f;
                        break;
                    case 5:
                        rot = 10.4f;
                        break;

                }
                break;
            case "MercedesAMG":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 300f;
                        break;
                    case 2:
                        rot = 290.4f;
                        break;
                    case 3:
                        rot = 264.7f;
                        break;
                    case 4:
                        rot = 157.5f;
                        break;
                    case 5:
                        rot = 201.06f;
                        break;

                }
                break;
            case "Citroen2Caballos":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 179.6f;
                        break;
                    case 2:
                        rot = 271.1f;
                        break;
                    case 3:
                        rot = 88.8f;
                        break;
                    case 4:
                        rot = 235.9f;
                        break;
                    case 5:
                        rot = 293.2f;
                        break;

                }
                break;
            case "KITT":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 69.21f;
                        break;
                    case 2:
                        rot = 76.2f;
                        break;
                    case 3:
                        rot = 2.8f;
                        break;
                    case 4:
                        rot = 75.5f;
                        break;
                    case 5:
                        rot = 177.6f;
                        break;

                }
                break;
            case "RenaultCopaTurbo":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 272.1f;
                        break;
                    case 2:
                        rot = 298f;
                        break;
                    case 3:
                        rot = 283.6f;
                        break;
                    case 4:
                        rot = 103.2f;
                        break;
                    case 5:
                        rot = 107.59f;
                        break;

                }
                break;
            case "McLaren":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 179f;
                        break;
                    case 2:
                        rot = 110.3f;
                        break;
                    case 3:
                        rot = 98f;
                        break;
                    case 4:
                        rot = 239.9f;
                        break;
                    case 5:
                        rot = 14.7f;
                        break;

                }
                break;
            case "Gullwing":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 18.5f;
                        break;
                    case 2:
                        rot = 13.3f;
                        break;
                    case 3:
                        rot = 83.6f;
                        break;
                    case 4:
                        rot = 194.5f;
                        break;
                    case 5:
                        rot = 125.8f;
                        break;

                }
                break;
            case "AlfaRomeo":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 261.6f;
                        break;
                    case 2:
                        rot = 169.5f;
                        break;
                    case 3:
                        rot = 154.1f;
                        break;
                    case 4:
                        rot = 279.1f;
                        break;
                    case 5:
                        rot = 244.7f;
                        break;

                }
                break;
            case "F1_Camel":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 25.43f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_Eagle":
                switch (numeroAccesorio)
                {
                    // Several of these later car types share the same angles for accessories 2 to
                    // 5 and differ only in accessory 1.
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_Gallus":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_McAlien":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_MiniToro":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_Olive":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 84.3f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_Snake":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_GrandToro":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_Caballino":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;
            case "F1_German":
                switch (numeroAccesorio)
                {
                    case 1:
                        rot = 0f;
                        break;
                    case 2:
                        rot = 102.9f;
                        break;
                    case 3:
                        rot = 351.82f;
                        break;
                    case 4:
                        rot = 193f;
                        break;
                    case 5:
                        rot = 100.3f;
                        break;

                }
                break;

        }

        return rot;
    }

    /// <summary>
    /// Busca el accesorio en función del número del accesorio del coche.
    /// </summary>
    /// <param name="indexAccesorio">Indice del accesorios [0-4].</param>
    private void BuscarReferenciasDeAccesorios(int indexAccesorio)
    {
        // All lookups are relative to the spawned car root and end under its Accesorios folder.
        // Transform.Find returns null when a path is missing, which leaves the slot's field null.
        string objeto = "RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/";
        string accesorio = objeto + "Accesorio";
        string alero = objeto + "AleronBase";
        string aleroDelanteroBase = objeto + "AleronDelanteroBase";
        string aleroDelanteroAlter = objeto + "AleronDelanteroAlternativo";
        string aleroTraseroBase = objeto + "AleronTraseroBase";
        string aleroTraseroAlter = objeto + "AleronTraseroAlternativo";

        // Branches on the enum's integer value. CrearRuedasNuevas passes the same comparison to
        // the upgrade manager.
        if ((int)m_tipoCoche > 19)
        {
            //Son los que solo tienen el spoiler trasero y delantero de serie
            if (indexAccesorio == 0 || indexAccesorio == 3)//Son los de rueda o los escapes (son 2 cilindros nada mas)
            {
                // Slot 0 resolves to Accesorio1 and slot 3 to Accesorio4. Neither gets a base in
                // this branch.
                infoAccesorios[indexAccesorio].tAccesorio = cocheEnPlataforma.transform.Find(accesorio + (indexAccesorio + 1));
                return;
            }
            if (indexAccesorio == 1)//El trasero
            {
                // Here the alternative spoiler is the part that gets mounted, and the stock
                // spoiler is the base it replaces.
                infoAccesorios[indexAccesorio].tAccesorio = cocheEnPlataforma.transform.Find(aleroTraseroAlter);
                infoAccesorios[indexAccesorio].tAccesorioBase = cocheEnPlataforma.transform.Find(aleroTraseroBase);
                return;
            }
            if (indexAccesorio == 2)//El delantero
            {
                infoAccesorios[indexAccesorio].tAccesorio = cocheEnPlataforma.transform.Find(aleroDelanteroAlter);
                infoAccesorios[indexAccesorio].tAccesorioBase = cocheEnPlataforma.transform.Find(aleroDelanteroBase);
                return;
            }
        }
        else
        {
            // In this branch every slot gets AccesorioN by number; only the car types listed below
            // also get the shared AleronBase as a base.
            infoAccesorios[indexAccesorio].tAccesorio = cocheEnPlataforma.transform.Find(accesorio + (indexAccesorio + 1));

            // Slot 0 gets the shared AleronBase as its base only for two specific car types.
            if (indexAccesorio == 0)//Luces y alerón para Bmw y Citroen2Caballos
            {
                if (m_tipoCoche == Coches.Bmw || m_tipoCoche == Coches.Citroen2Caballos)
                    infoAccesorios[indexAccesorio].tAccesorioBase = cocheEnPlataforma.transform.Find(alero);
            }

            if (indexAccesorio == 2)//Luces del Mini
            {
                if (m_tipoCoche == Coches.Mini)
                    infoAccesorios[indexAccesorio].tAccesorioBase = cocheEnPlataforma.transform.Find(alero);
            }

            if (indexAccesorio == 3)//Alerones de McLaren, Ferrari, Furgo, Jaguar Y Mercedes 
            {
                if (m_tipoCoche == Coches.McLaren || m_tipoCoche == Coches.Ferrari || m_tipoCoche == Coches.Furgo || m_tipoCoche == Coches.JaguarCoupe || m_tipoCoche == Coches.MercedesAMG)
                    infoAccesorios[indexAccesorio].tAccesorioBase = cocheEnPlataforma.transform.Find(alero);
            }

            // Slot 4 gets no assignment in the other branch, because none of its conditions match
            // 4 there.
            if (indexAccesorio == 4)//Alerones de KITT,Lambito,Mustang
            {
                if (m_tipoCoche == Coches.KITT || m_tipoCoche == Coches.Lambito || m_tipoCoche == Coches.Mustang)
                    infoAccesorios[indexAccesorio].tAccesorioBase = cocheEnPlataforma.transform.Find(alero);
            }
        }
    }



    #endregion

    #region FuncionamientoPlataformas

    /// <summary>
    /// Lanza la animacion de subir o bajar la plataforma y la animacion del personaje.
    /// </summary>
    /// <param name="subir">Indica si queremos subir la plataforma, ya que es la misma corrutina para subir/bajar.</param>
    public void SubirBajarPlataforma(bool subir)
    {
        // Only a running raise or lower is stopped, so a new request takes over from it at once.
        // The new coroutine starts from the fixed end position, not from where the old one
        // stopped.
        if (estadoActualPlataforma == EstadosPlataforma.enTransicion) StopCoroutine(corr);
        // The coroutine sets enTransicion before its first yield, so the state has changed by the
        // time this method returns.
        corr = StartCoroutine(AnimacionSubirBajar(subir));

        if (subir)
        {
            personajeAnim.SoyEscogido();
        }
        else
        {
            personajeAnim.SoyDesEscogido();
        }
    }

    #endregion

    #region FuncionamientoAccesorios

    /// <summary>
    /// Con esta función activamos o desactivamos un accesorio en el coche.
    /// </summary>
    /// <param name="numeroAccesorio">Este es el nº de accesorio, sirve para decirle que accesorio queremos montar o no.</param>
    /// <param name="poner">Bool que representa si queremos quitar o poner el accesorio.</param>
    public void ColocarAccesorio(int numeroAccesorio, bool poner, bool sinEscogerlo = false)// por defecto a false para caso de rueda solo
    {
        // Ignored while the platform is down, moving, or busy with another animation. That keeps
        // to one accessory animation at a time, which the single set of saved positions relies on.
        if (estadoActualPlataforma != EstadosPlataforma.arriba) return;

        // StartCoroutine runs the coroutine up to its first yield, so by this line it has already
        // saved the transforms and switched the state to colocandoAccesorio.
        corColocarAccesorio = StartCoroutine(AnimacionColocarAccesorio(numeroAccesorio, poner, sinEscogerlo));

        // Recorded for ColocarAccesorioInstantaneamente, which restores this slot's saved
        // transforms if it interrupts the animation.
        ultimoAccesorio = numeroAccesorio;
    }

    /// <summary>
    /// Con esta función activamos un derrape en el coche.
    /// </summary>
    /// <param name="numeroDerrape">Este es el nº de derrape, sirve para decirle que derrape queremos ver.</param>
    public void ColocarDerrape(int numeroDerrape)
    {
        if (estadoActualPlataforma == EstadosPlataforma.arriba)
            StartCoroutine(AnimacionColocarDerrape(numeroDerrape));
    }

    /// <summary>
    /// Sube al coche de nivel
    /// </summary>
    public void SubirNivelCoche()
    {
        if (estadoActualPlataforma == EstadosPlataforma.arriba)
            StartCoroutine(AnimacionSubirDeNivelCoche());
    }

    /// <summary>
    /// Actualizamos los estados de los coches y accesorios para cuando el panel de despues de la carrera / NoHayPerdon recibe el foco para que se actuailicen facilmente
    /// </summary>
    public void ActualizarEstadoCoche()
    {
        // Refreshes ownership and accessory states from progress using the same rules as
        // initialization. It does not change nivelCoche, apply the ArcadeVR unlocks, or update the
        // car model.
        cocheComprado = Progreso.PlayerProgreso.instance.cochesDesbloqueados.Contains(idCoche);
        // Accesorios
        for (int i = 0; i < 5; i++)
        {
            // Same ids as in initialization, for example idCoche 3 gives 301 to 305.
            infoAccesorios[i].idAccesorio = idCoche * 100 + (i + 1);
            infoAccesorios[i].esRueda = m_controlador.gestorMejoras.DimeSiEsteAccesorioEsUnaRueda(infoAccesorios[i].idAccesorio);

            if (Progreso.PlayerProgreso.instance.accesoriosDesbloqueados.Contains(infoAccesorios[i].idAccesorio))
            {
                // A previously chosen but not default-mounted accessory goes back to sinEscoger
                // here.
                infoAccesorios[i].estadoDelAccesorio = Progreso.DataController.instance.AccesorioMontadoPorDefecto(infoAccesorios[i].idAccesorio) ? EstadosCartasAccesorios.escogida : EstadosCartasAccesorios.sinEscoger;
            }
            else
            {
                infoAccesorios[i].estadoDelAccesorio = EstadosCartasAccesorios.bloqueada;
            }
        }
    }

    /// <summary>
    /// Child 0 of the head is the original helmet. Child 1, if present, is a special helmet; it is
    /// detached to the scene root and deactivated, so the head goes back to having only the
    /// original.
    /// </summary>
    public void PonerCascoOriginal()
    {
        posicionCabeza.GetChild(0).gameObject.SetActive(true);
        if (posicionCabeza.childCount > 1)
        {
            GameObject go = posicionCabeza.GetChild(1).gameObject;
            go.transform.parent = null;
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Number 1 or anything above 12 means the original helmet. For 2 to 12, CascosEspeciales[casco
    /// - 2] is used, so 2 maps to index 0 and 12 to index 10.
    /// </summary>
    public void CambiarCasco(int casco)
    {
        if (casco == 1 || casco > 12)
        {
            PonerCascoOriginal();
            return;
        }

        GameObject cas = m_controlador.CascosEspeciales[casco - 2];
        ColocarMaterialACascoMenu matMenu = cas.GetComponent<ColocarMaterialACascoMenu>();
        // The material step runs only when the helmet carries that component.
        if (matMenu)
            matMenu.ColocarMaterial();

        cas.SetActive(true);
        // Clears any special helmet already on the head first. If the same helmet was picked again
        // it was child 1, so this call deactivates it, which is why it is reactivated right after.
        PonerCascoOriginal();

        posicionCabeza.GetChild(0).gameObject.SetActive(false);
        cas.SetActive(true);
        // Parenting after the cleanup makes this helmet the head's second child, which is the one
        // PonerCascoOriginal removes next time.
        cas.transform.parent = posicionCabeza;
        cas.transform.position = posicionCabeza.position;
        cas.transform.localEulerAngles = Vector3.zero;
        cas.transform.localScale = new Vector3(1f, 1f, 1f);
    }
    #endregion

    #endregion

    #region Corrutinas

    /// <summary>
    /// Corutina que maneja la animación de subir y bajar la plataforma.
    /// <para>Primero debemos especificar la posición inicial de la plataforma. </para>
    /// <para>Después guardamos la rotación inicial de la plataforma. </para>
    /// <para>Indicamos al estado de la plataforma el estado de transición. </para>
    /// <para>El bucle se repite hasta que t == 1 (100% del camino). </para>
    /// <para>Movemos la plataforma con lerp del eje z. </para>
    /// <para>Al bajar, devolvemos la rotacion de la plataforma a la normal; al subir, la giramos e impulsamos el coche. </para>
    /// <para>Una vez acabada la corrutinas indicamos a la plataforma que está subida o está bajada.</para>
    /// </summary>
    /// <returns>Nos retorna un 1 frame a la vez.</returns>
    /// <param name="subir">Este bool nos indica si queremos subir o bajar el coche.</param>
    IEnumerator AnimacionSubirBajar(bool subir)
    {
        estadoActualPlataforma = EstadosPlataforma.enTransicion;

        float t = 0;
        // Start and end come from the constants, not the current position, so a raise that
        // interrupts a half-done lower begins from the fully lowered spot.
        Vector3 posInicial = Vector3.forward * (subir ? zPlataformaAbajo : zPlataformaArriba);
        Vector3 posFinal = Vector3.forward * (!subir ? zPlataformaAbajo : zPlataformaArriba);
        // Only the lowering branch uses this, to turn the platform back to identity from wherever
        // it was spun to.
        Quaternion rotacionInicial = tPlataforma.localRotation;
        bool unaVez = false;

        while (t < 1)
        {
            // With multEscala 4 the loop finishes in about 0.25 s. Clamping to 1 makes the last
            // frame land exactly on posFinal.
            t += Time.deltaTime * multEscala;
            if (t > 1f) t = 1f;

            tPlataforma.localPosition = Vector3.Lerp(posInicial, posFinal, curvaAnimacion.Evaluate(t));

            if (!subir)
            {
                tPlataforma.localRotation = Quaternion.Lerp(rotacionInicial, Quaternion.identity, curvaAnimacion.Evaluate(t));
            }
            else
            {
                // While raising, the platform also keeps spinning at 50 degrees per second, the
                // same rate Update uses once it is up.
                tPlataforma.localEulerAngles += Vector3.forward * Time.deltaTime * 50f;
                // The impulses are applied on the first frame only, and unaVez stops them from
                // repeating on later frames.
                if (!unaVez)
                {
                    // One upward impulse goes to the rigidbody at child 0/1 of this object. The
                    // car then gets rotation frozen and a mass of 800, and an extra upward impulse
                    // only if its local z is below 0.18.
                    transform.GetChild(0).GetChild(1).GetComponent<Rigidbody>().AddForce(Vector3.up * 800, ForceMode.Impulse);
                    rigid_Coche.constraints = RigidbodyConstraints.FreezeRotation;
                    rigid_Coche.mass = 800;
                    if (rigid_Coche.transform.localPosition.z < 0.18f)
                    {
                        rigid_Coche.AddForce(Vector3.up * 2700, ForceMode.Impulse);
                    }
                    unaVez = true;
                }
            }

            yield return null;
        }

        unaVez = false;

        // The final state depends only on the direction, so the arriba gate opens only after a
        // raise finishes completely.
        if (subir)
        {
            estadoActualPlataforma = EstadosPlataforma.arriba;
        }
        else
        {
            estadoActualPlataforma = EstadosPlataforma.abajo;
        }
    }

    // Lo propio, hc un acceso directo
    public void ColocarAccesorioInstantaneamente(int numeroAccesorio, bool ponerAcc)
    {
        // Esto es para el caso de que estubieramos haciendo una transicion
        if (corColocarAccesorio is object)
        {
            // Interrumpimos la corrutina anterior
            StopCoroutine(corColocarAccesorio);
            corColocarAccesorio = null;

            // Volvemos a dejar todos los objetos a su estado inicial de la corrutina anterior, SIEMPRE QUE EXISTA
            if (infoAccesorios[ultimoAccesorio].tAccesorioBase)
            {
                // Restores the values AnimacionColocarAccesorio saved before it started moving
                // anything, so a flight cut halfway does not leave the part stuck offset or
                // enlarged.
                infoAccesorios[ultimoAccesorio].tAccesorioBase.localPosition = posicionInicialDelUltimoAccesorioBaseMovido;
            }

            if (infoAccesorios[ultimoAccesorio].tAccesorioBase)
            {
                infoAccesorios[ultimoAccesorio].tAccesorioBase.localScale = escalaInicialDelUltimoAccesorioBaseMovido;
            }

            if (infoAccesorios[ultimoAccesorio].tAccesorio)
            {
                infoAccesorios[ultimoAccesorio].tAccesorio.localPosition = posicionInicialDelUltimoAccesorioAMoverMovido;
            }

            if (infoAccesorios[ultimoAccesorio].tAccesorio)
            {
                infoAccesorios[ultimoAccesorio].tAccesorio.localScale = escalaInicialDelUltimoAccesorioAMoverMovido;
            }
            // Y los eliminammos por pura seguridad
            if (infoAccesorios[numeroAccesorio].esRueda) EliminarRuedas();
            else ColocarAccesorioInstantaneamente(ultimoAccesorio, false);
        }

        // No yields occur between this line and the reset to arriba at the end, so other scripts
        // never see the intermediate state.
        estadoActualPlataforma = EstadosPlataforma.colocandoAccesorio;

        bool[] accesoriosMontados = new bool[5];
        for (int i = 0; i < 5; i++)
        {
            // Starts from the stored states and overrides only the requested slot.
            // estadoDelAccesorio itself is not changed by this method.
            accesoriosMontados[i] = infoAccesorios[i].estadoDelAccesorio == EstadosCartasAccesorios.escogida;
        }
        accesoriosMontados[numeroAccesorio] = ponerAcc;

        cocheEnPlataforma.GetComponent<PintorDeCoche>().PonerMaterialConNumero(accesoriosMontados, Progreso.PlayerProgreso.instance.GetRango());

        if (infoAccesorios[numeroAccesorio].esRueda)
        {
            // Wheel slots switch the upgrade manager's wheel set, then rebuild the four wheel
            // meshes at once.
            m_controlador.gestorMejoras.CambiarRuedasDeAccesorios(m_tipoCoche, ponerAcc);
            m_controlador.gestorMejoras.CrearTiposDeRueda();

            EliminarRuedas();
            CrearRuedasNuevas(m_tipoCoche.ToString());
        }
        else
        {
            Vector3 posFinal = Vector3.zero;
            Vector3 posInicial = Vector3.zero;

            Vector3 escalaFinal = Vector3.zero;
            Vector3 escalaInicial = Vector3.zero;

            // The net result for non-wheel slots: fitting hides the base, resets it to its
            // original position and scale, and shows the accessory; removing does the reverse. No
            // frames pass in between.
            if (ponerAcc)
            {
                // Parte del objeto base, si está moviendo el objeto base, simplemente lo oculta, si el segundo objeto lo mueve y lo hace siempre, porque el objeto base nunca se oculta
                if (infoAccesorios[numeroAccesorio].tAccesorioBase != null)
                {
                    Transform t = infoAccesorios[numeroAccesorio].tAccesorioBase;

                    posInicial = t.localPosition;
                    posFinal = posInicial + Vector3.up * multPosicion;

                    escalaInicial = t.localScale;
                    escalaFinal = escalaInicial * multEscala;

                    t.gameObject.SetActive(false);
                    t.localPosition = posInicial;
                    t.localScale = escalaInicial;
                }

                // Parte del objeto a mover, haciendo el proceso inverso al anterior
                Transform tAcc = infoAccesorios[numeroAccesorio].tAccesorio;

                posInicial = tAcc.localPosition + Vector3.up * multPosicion;
                posFinal = tAcc.localPosition;

                escalaInicial = tAcc.localScale * multEscala;
                escalaFinal = tAcc.localScale;

                tAcc.gameObject.SetActive(true);
                tAcc.localPosition = posFinal;
                tAcc.localScale = escalaFinal;
            }
            else
            {
                // Parte del objeto a mover
                Transform tAcc = infoAccesorios[numeroAccesorio].tAccesorio;

                posInicial = tAcc.localPosition;
                posFinal = tAcc.localPosition + Vector3.up * multPosicion;

                escalaInicial = tAcc.localScale;
                escalaFinal = tAcc.localScale * multEscala;

                // When removing, the accessory is hidden and returned to its resting position and
                // scale, and the base, if any, is shown in place.
                tAcc.gameObject.SetActive(false);
                tAcc.localPosition = posInicial;
                tAcc.localScale = escalaInicial;

                if (infoAccesorios[numeroAccesorio].tAccesorioBase != null)
                {
                    Transform t = infoAccesorios[numeroAccesorio].tAccesorioBase;

                    posInicial = t.localPosition + Vector3.up * multPosicion;
                    posFinal = t.localPosition;

                    escalaInicial = t.localScale * multEscala;
                    escalaFinal = t.localScale;

                    t.gameObject.SetActive(true);
                    t.localPosition = posFinal;
                    t.localScale = escalaFinal;
                }

            }
        }
        // Hands control back immediately, which re-enables the idle spin and the other actions.
        estadoActualPlataforma = EstadosPlataforma.arriba;
    }

    IEnumerator AnimacionColocarAccesorio(int numeroAccesorio, bool ponerAcc, bool sinEscogerlo = false)
    {
        // estoy en una corrutina
        estadoActualPlataforma = EstadosPlataforma.colocandoAccesorio;

        // Guardamos el estado inicial de los objetos antes de girar el coche, por si hay que interrumpir la animacion
        {
            // Saved before any motion so that ColocarAccesorioInstantaneamente can undo a flight
            // interrupted at any point. Only one set is kept, since only one placement can run at
            // a time.
            if (infoAccesorios[numeroAccesorio].tAccesorioBase != null)
            {
                posicionInicialDelUltimoAccesorioBaseMovido = infoAccesorios[numeroAccesorio].tAccesorioBase.localPosition;
                escalaInicialDelUltimoAccesorioBaseMovido = infoAccesorios[numeroAccesorio].tAccesorioBase.localScale;
            }

            if (infoAccesorios[numeroAccesorio].tAccesorio)
            {
                posicionInicialDelUltimoAccesorioAMoverMovido = infoAccesorios[numeroAccesorio].tAccesorio.localPosition;
            }

            if (infoAccesorios[numeroAccesorio].tAccesorio)
            {
                escalaInicialDelUltimoAccesorioAMoverMovido = infoAccesorios[numeroAccesorio].tAccesorio.localScale;
            }
        }

        // A normal call records the choice in the slot state. With sinEscogerlo the state is left
        // alone and only this preview's material flags use ponerAcc, as the line after the loop
        // shows.
        if (!sinEscogerlo) infoAccesorios[numeroAccesorio].estadoDelAccesorio = ponerAcc ? EstadosCartasAccesorios.escogida : EstadosCartasAccesorios.sinEscoger;

        bool[] accesoriosMontados = new bool[5];
        for (int i = 0; i < 5; i++)
        {
            accesoriosMontados[i] = infoAccesorios[i].estadoDelAccesorio == EstadosCartasAccesorios.escogida;
        }

        if (sinEscogerlo) accesoriosMontados[numeroAccesorio] = ponerAcc;

        // The painter gets the mounted flags right away, so the material changes before the
        // platform has finished turning.
        cocheEnPlataforma.GetComponent<PintorDeCoche>().PonerMaterialConNumero(accesoriosMontados, Progreso.PlayerProgreso.instance.GetRango());

        // Parte de rotar el coche
        Quaternion rotacionInicial = tPlataforma.localRotation;
        // Absolute target angle about Z taken from the per-car table. The platform turns there
        // from whatever angle the idle spin had reached.
        Quaternion rotacionFinal = Quaternion.Euler(Vector3.forward * infoAccesorios[numeroAccesorio].rotacionParaColocarAccesorio);

        float t = 0;

        // Esto lo hacemos siempre
        while (t < 1)
        {
            // With multEscala 4 the turn lasts about 0.25 s. The idle spin in Update is paused
            // because the state is not arriba.
            t += Time.deltaTime * multEscala;
            if (t > 1f) t = 1f;
            tPlataforma.localRotation = Quaternion.Lerp(rotacionInicial, rotacionFinal, curvaAnimacion.Evaluate(t));

            yield return null;
        }

        if (infoAccesorios[numeroAccesorio].esRueda)
        {
            // The half-second pause comes after the turn and before the wheels are replaced.
            yield return WaitsForCorutines.dameEspera(0.5f);

            m_controlador.gestorMejoras.CambiarRuedasDeAccesorios(m_tipoCoche, ponerAcc);
            m_controlador.gestorMejoras.CrearTiposDeRueda();

            // Old wheel meshes are destroyed and new ones built for every anchor in the same
            // frame.
            EliminarRuedas();
            CrearRuedasNuevas(m_tipoCoche.ToString());
        }
        else
        {
            Vector3 posFinal = Vector3.zero;
            Vector3 posInicial = Vector3.zero;

            Vector3 escalaFinal = Vector3.zero;
            Vector3 escalaInicial = Vector3.zero;

            // Fitting first flies the base up 40 units while it grows to 4x scale, then hides it
            // and resets it. The accessory then appears 40 units up at 4x scale and descends to
            // its resting transform. Each flight lasts about 0.67 s at velocidad 1.5.
            if (ponerAcc)
            {
                // Parte del objeto base: se aleja y se oculta antes de traer el objeto a mover
                if (infoAccesorios[numeroAccesorio].tAccesorioBase != null)
                {
                    Transform tBase = infoAccesorios[numeroAccesorio].tAccesorioBase;

                    posInicial = tBase.localPosition;
                    posFinal = posInicial + Vector3.up * multPosicion;

                    escalaInicial = tBase.localScale;
                    escalaFinal = escalaInicial * multEscala;

                    t = 0f;
                    while (t < 1)
                    {
                        t += Time.deltaTime * velocidad;
                        if (t > 1f) t = 1f;
                        tBase.localPosition = Vector3.Lerp(posInicial, posFinal, curvaAnimacion.Evaluate(t));
                        tBase.localScale = Vector3.Lerp(escalaInicial, escalaFinal, curvaAnimacion.Evaluate(t));

                        yield return null;
                    }

                    // The base is hidden only once it is fully out, and is reset to its resting
                    // transform, so the next removal can bring it back from there.
                    tBase.gameObject.SetActive(false);
                    tBase.localPosition = posInicial;
                    tBase.localScale = escalaInicial;

                    posInicial = Vector3.zero;
                    posFinal = Vector3.zero;
                    escalaFinal = Vector3.zero;
                    escalaInicial = Vector3.zero;
                }

                // Parte del objeto a mover, haciendo el proceso inverso al anterior
                Transform tAcc = infoAccesorios[numeroAccesorio].tAccesorio;

                // Resting values are read from the accessory's current transform, so it must
                // already be at rest. An interrupted earlier flight leaves it offset unless it has
                // been restored first.
                posInicial = tAcc.localPosition + Vector3.up * multPosicion;
                posFinal = tAcc.localPosition;

                escalaInicial = tAcc.localScale * multEscala;
                escalaFinal = tAcc.localScale;

                tAcc.gameObject.SetActive(true);

                t = 0f;
                // Esto lo hacemos siempre
                while (t < 1)
                {
                    t += Time.deltaTime * velocidad;
                    if (t > 1f) t = 1f;
                    tAcc.localPosition = Vector3.Lerp(posInicial, posFinal, curvaAnimacion.Evaluate(t));
                    tAcc.localScale = Vector3.Lerp(escalaInicial, escalaFinal, curvaAnimacion.Evaluate(t));

                    yield return null;
                }

                // Set explicitly after the loop so the accessory ends exactly at rest.
                tAcc.localPosition = posFinal;
                tAcc.localScale = escalaFinal;
            }
            else
            {
                // Parte del objeto a mover
                Transform tAcc = infoAccesorios[numeroAccesorio].tAccesorio;

                // Removal mirrors fitting: the accessory flies up and grows, is hidden and reset,
                // and then the base, if any, descends back into place.
                posInicial = tAcc.localPosition;
                posFinal = tAcc.localPosition + Vector3.up * multPosicion;

                escalaInicial = tAcc.localScale;
                escalaFinal = tAcc.localScale * multEscala;

                t = 0f;
                // Esto lo hacemos siempre
                while (t < 1)
                {
                    t += Time.deltaTime * velocidad;
                    if (t > 1f) t = 1f;
                    tAcc.localPosition = Vector3.Lerp(posInicial, posFinal, curvaAnimacion.Evaluate(t));
                    tAcc.localScale = Vector3.Lerp(escalaInicial, escalaFinal, curvaAnimacion.Evaluate(t));

                    yield return null;
                }


                // Hidden before it is reset, so the jump back to the resting transform is never
                // visible.
                tAcc.gameObject.SetActive(false);
                tAcc.localPosition = posInicial;
                tAcc.localScale = escalaInicial;

                tAcc = null;
                posInicial = Vector3.zero;
                posFinal = Vector3.zero;
                escalaFinal = Vector3.zero;
                escalaInicial = Vector3.zero;

                if (infoAccesorios[numeroAccesorio].tAccesorioBase != null)
                {
                    Transform t2 = infoAccesorios[numeroAccesorio].tAccesorioBase;

                    // The base starts 40 units above and 4x larger than its resting values, then
                    // settles back to them over about 0.67 s.
                    posInicial = t2.localPosition + Vector3.up * multPosicion;
                    posFinal = t2.localPosition;

                    escalaInicial = t2.localScale * multEscala;
                    escalaFinal = t2.localScale;

                    t2.gameObject.SetActive(true);

                    t = 0f;
                    // Esto lo hacemos siempre
                    while (t < 1)
                    {
                        t += Time.deltaTime * velocidad;
                        if (t > 1f) t = 1f;
                        t2.localPosition = Vector3.Lerp(posInicial, posFinal, curvaAnimacion.Evaluate(t));
                        t2.localScale = Vector3.Lerp(escalaInicial, escalaFinal, curvaAnimacion.Evaluate(t));

                        yield return null;
                    }

                    t2.localPosition = posFinal;
                    t2.localScale = escalaFinal;
                }

            }
        }
        // Clearing the handle tells ColocarAccesorioInstantaneamente that nothing needs undoing.
        // The state returns to arriba, so the idle spin resumes.
        estadoActualPlataforma = EstadosPlataforma.arriba;
        corColocarAccesorio = null;
    }

    IEnumerator AnimacionSubirDeNivelCoche()
    {
        // Reuses the busy state so that other actions wait for the pulse to finish.
        estadoActualPlataforma = EstadosPlataforma.colocandoAccesorio;

        float t = 0;
        Vector3 escalaInicial = Vector3.one;
        // Vector3.Lerp clamps its factor to 0..1, so the body stays between 1x and 1.1x scale
        // whatever values the Inspector curve returns. It ends at the scale given by the curve's
        // value at t = 1.
        Vector3 escalaFinal = Vector3.one * 1.1f;

        while (t < 1)
        {
            t += Time.deltaTime * multEscala;
            if (t > 1f) t = 1f;

            carroceriaCoche.localScale = Vector3.Lerp(escalaInicial, escalaFinal, curvaAnimacionSubirNivel.Evaluate(t));
            yield return null;
        }

        estadoActualPlataforma = EstadosPlataforma.arriba;
    }

    /// <summary>
    /// Función que coloca el derrape.
    /// </summary>
    IEnumerator AnimacionColocarDerrape(int numeroDerrape)
    {
        estadoActualPlataforma = EstadosPlataforma.colocandoAccesorio;

        //Movemos el coche para ver bien el derrape
        Quaternion rotacionInicial = tPlataforma.localRotation;
        // Every drift preview turns the platform to 90 degrees about Z, whatever the car.
        Quaternion rotacionFinal = Quaternion.Euler(Vector3.forward * 90f);

        float t = 0;

        // Esto lo hacemos siempre
        while (t < 1)
        {
            // With multEscala 4 the turn takes about 0.25 s before the particles are placed.
            t += Time.deltaTime * multEscala;
            if (t > 1f) t = 1f;
            tPlataforma.localRotation = Quaternion.Lerp(rotacionInicial, rotacionFinal, curvaAnimacion.Evaluate(t));

            yield return null;
        }

        //Colocamos derrape
        string nombreBundle = "Municion";
        switch (numeroDerrape)
        {
            case 1:
                nombreBundle = "standard";
                break;
            case 2:
                nombreBundle = "money";
                break;
            case 3:
                nombreBundle = "bullets";
                break;
            case 4:
                nombreBundle = "confeti";
                break;
            case 5:
                nombreBundle = "burbujas";
                break;
            case 6:
                nombreBundle = "estrellas";
                break;
            case 7:
                nombreBundle = "flores";
                break;
        }

        // The previous drift's particles are removed before the new ones are placed, so only one
        // set is on the car.
        Destroy(instanciaDeLasParticulas);

        // The prefab comes from the asset bundle manager's dinamicas bundle. It is attached to the
        // car root with a zero local offset and rotation before its controller positions it.
        instanciaDeLasParticulas = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombreBundle);
        instanciaDeLasParticulas.transform.parent = cocheEnPlataforma.transform;
        instanciaDeLasParticulas.transform.localPosition = Vector3.zero;
        instanciaDeLasParticulas.transform.localEulerAngles = Vector3.zero;

        ControladorParticulasDerrape controlador = instanciaDeLasParticulas.GetComponent<ControladorParticulasDerrape>();
        // Tells the particle controller it is in the menu, and turns on its separate menu mode
        // only for the Delorean enum value.
        controlador.estoyEnMenu = true;
        if (m_tipoCoche == Coches.Delorean)
        {
            controlador.soyDeloreanMenu = true;
        }
        else controlador.soyDeloreanMenu = false;

        controlador.ColocarParticulasEnSuSitio(cocheEnPlataforma);
        controlador.InicioDerrape(true);
        // Stopping is scheduled separately, so the particles run for about 2 s while this
        // coroutine returns control after 0.5 s.
        StartCoroutine(EsperaParaPararParticulasDerrape(controlador));

        // Other actions are unlocked after half a second, even though the particles keep playing
        // until the separate stop fires.
        yield return new WaitForSeconds(0.5f);

        estadoActualPlataforma = EstadosPlataforma.arriba;
    }

    /// <summary>
    /// A single cached wait object, reused by every stop request.
    /// </summary>
    WaitForSeconds esperaDerrape = new WaitForSeconds(2f);
    IEnumerator EsperaParaPararParticulasDerrape(ControladorParticulasDerrape controlador)
    {
        yield return esperaDerrape;
        // The null check covers particles that were destroyed in the meantime, for example by a
        // newer drift preview that replaced them.
        if (controlador != null)
            controlador.FinDerrape(true, false);
    }

    #endregion

    #region GestionDeRuedas

    /// <summary>
    /// Each of the four tire anchors is checked for a child named RuedaPrefab(Clone), which is the
    /// name Unity gives instances of that prefab, and the child is destroyed only if present.
    /// </summary>
    void EliminarRuedas()
    {
        if (cocheEnPlataforma.transform.Find("Ruedas/SCTire_FL/RuedaPrefab(Clone)"))
            Destroy(cocheEnPlataforma.transform.Find("Ruedas/SCTire_FL/RuedaPrefab(Clone)").gameObject);
        if (cocheEnPlataforma.transform.Find("Ruedas/SCTire_FR/RuedaPrefab(Clone)"))
            Destroy(cocheEnPlataforma.transform.Find("Ruedas/SCTire_FR/RuedaPrefab(Clone)").gameObject);
        if (cocheEnPlataforma.transform.Find("Ruedas/SCTire_RL/RuedaPrefab(Clone)"))
            Destroy(cocheEnPlataforma.transform.Find("Ruedas/SCTire_RL/RuedaPrefab(Clone)").gameObject);
        if (cocheEnPlataforma.transform.Find("Ruedas/SCTire_RR/RuedaPrefab(Clone)"))
            Destroy(cocheEnPlataforma.transform.Find("Ruedas/SCTire_RR/RuedaPrefab(Clone)").gameObject);
    }

    /// <summary>
    /// Rebuilds one wheel at each of the four anchors. The second argument is true for both
    /// right-side anchors and false for both left-side ones, and the last flag repeats the
    /// enum-value check used in BuscarReferenciasDeAccesorios.
    /// </summary>
    void CrearRuedasNuevas(string nombreRueda)
    {
        m_controlador.gestorMejoras.PonmeMiRueda(nombreRueda, true, cocheEnPlataforma.transform.Find("Ruedas/SCTire_RR"), true, ((int)m_tipoCoche > 19));
        m_controlador.gestorMejoras.PonmeMiRueda(nombreRueda, false, cocheEnPlataforma.transform.Find("Ruedas/SCTire_RL"), true, ((int)m_tipoCoche > 19));
        m_controlador.gestorMejoras.PonmeMiRueda(nombreRueda, false, cocheEnPlataforma.transform.Find("Ruedas/SCTire_FL"), true, ((int)m_tipoCoche > 19));
        m_controlador.gestorMejoras.PonmeMiRueda(nombreRueda, true, cocheEnPlataforma.transform.Find("Ruedas/SCTire_FR"), true, ((int)m_tipoCoche > 19));
    }

    #endregion

    /// <summary>
    /// Start runs as a coroutine here. Its 5-second delay also means InicializarPlataforma has to
    /// have run by then, since Update starts using m_controlador and tPlataforma once the flag is
    /// set.
    /// </summary>
    IEnumerator Start()
    {
        yield return WaitsForCorutines.dameEspera(5f);
        puedoComprobarDistancia = true;
    }

    /// <summary>
    /// Ponemos la plataforma a girar para que se vea bonita. Desactivamos la plataforma si está lejos de la cámara y la activamos si está cerca.
    /// </summary>
    private void Update()
    {
        // Spins only when raised and idle, at 50 degrees per second, so a full turn takes 7.2 s.
        // The busy states stop it so it does not fight the turn animations.
        if (tPlataforma && estadoActualPlataforma == EstadosPlataforma.arriba)
        {
            tPlataforma.localEulerAngles += Vector3.forward * Time.deltaTime * 50f;
        }

        if (!puedoComprobarDistancia) return;

        // Only the x distance to the camera counts. Beyond 20 units the platform subtree,
        // including the car, is deactivated; once it is back within 20 it is reactivated.
        // Coroutines keep running because they belong to this component, not to that subtree.
        if (Mathf.Abs(transform.position.x - m_controlador.tCamara.position.x) > 20f)
        {
            // The activeSelf checks avoid calling SetActive every frame when nothing changes.
            if (tPlataforma.gameObject.activeSelf)
            {
                tPlataforma.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!tPlataforma.gameObject.activeSelf)
            {
                tPlataforma.gameObject.SetActive(true);
            }
        }
    }
}
