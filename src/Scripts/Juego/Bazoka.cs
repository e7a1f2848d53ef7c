/*
 * Drives a rocket-launcher powerup: it picks up to three target cars, shows markers on them, and
 * sends missile events through the car's CochePhoton when fired. OnEnable resets the per-use flags
 * and runs Enable, which after one second lets player launchers fire and copies the powerup type
 * from the parent's Mutacion. Update re-aims every half second by type. When the pilot throws with
 * buttons it ranks cars inside a forward cone; otherwise it runs the ComprobarBlanco coroutine,
 * whose sphere casts feed ApuntarConRaycast. The zeppelin may take over slot 0. Firing goes
 * through DispararAlEnemigoElegido, which calls Disparar once per locked round (on the puppet
 * launcher in the arcade) and then QuitarBazoka. cocheTarget and indicadorCoche are parallel
 * three-slot arrays, and another Bazoka may share them by reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Expects transform.parent to hold a Mutacion, and expects colisionesCoche, misilPos,
/// efectoDisparo, indicador, indicadorCuentaAtras and indicadores to be assigned, since several
/// paths use them without a null check.
/// </summary>
public class Bazoka : MonoBehaviour
{

    /// <summary>
    /// Pairs a candidate car with its angle from the car's forward axis. A default instance has a
    /// null transform and angle 0, which is why the ranking loop places the first in-cone car
    /// through its last fallback branch.
    /// </summary>
    struct infoTarget
    {
        public Transform tTransform;
        public float angulo;
    }
    /// <summary>
    /// Up to three selected target cars, where slot i pairs with indicadorCoche[i]. Non-multi types
    /// mostly use slot 0.
    /// </summary>
    public GameObject[] cocheTarget;
    /// <summary>
    /// Missile spawn point; Disparar adds a velocity lead to it, CorrutinaDispararIA does not.
    /// </summary>
    public Transform misilPos;
    /// <summary>
    /// Single aiming sprite: red while nothing is locked and green once ApuntarConRaycast locks a
    /// car. It is hidden during a countdown and in the three-round mode.
    /// </summary>
    public SpriteRenderer indicador;
    /// <summary>
    /// Countdown text, fed from indiceIndicadorCuentaAtras.
    /// </summary>
    public TextMesh indicadorCuentaAtras;
    /// <summary>
    /// Per-round sprites for the bazokaPocionmini type, indexed 0..2, so at least three are needed.
    /// Each turns green as its round is locked.
    /// </summary>
    public SpriteRenderer[] indicadores;
    /// <summary>
    /// Marker transforms found as the "MarcadorBazoka(Clone)" child of each target car, or the
    /// shared zeppelin marker.
    /// </summary>
    public Transform[] indicadorCoche;
    /// <summary>
    /// Layers that the aiming sphere casts may hit.
    /// </summary>
    public LayerMask mascara;
    /// <summary>
    /// Pause between ComprobarBlanco passes, giving about ten aiming passes a second.
    /// </summary>
    WaitForSeconds tiempoRefresco = WaitsForCorutines.dameEspera(0.1f);
    /// <summary>
    /// Becomes true one second after a player launcher is enabled and false again after firing or
    /// disabling. While it is false, DispararAlEnemigoElegido does nothing unless forced.
    /// </summary>
    public bool puedeLanzar = false;
    /// <summary>
    /// Handle of the running ComprobarBlanco; Update starts a new one only while this is null.
    /// </summary>
    Coroutine corrutinaApuntar = null;

    [HideInInspector]
    public int numBalas = 1; //El numero de cohetes seleccionados
    [HideInInspector]
    public int currentIndexIndicadorCoche = 0; //Indice en la tabla de cocheTarget[] e indicadorCoche[]
    /// <summary>
    /// Makes the switch to three indicators happen once per enable; OnDisable sets it back.
    /// </summary>
    bool primeraVezMultiple = true;
    /// <summary>
    /// Countdown value, starting at 3 and reset to 3 by OnDisable.
    /// </summary>
    float indiceIndicadorCuentaAtras = 3;
    [HideInInspector]
    public Powerup.TipoPowerup tipo = Powerup.TipoPowerup.bazoka;
    /// <summary>
    /// Makes the leader-seeking type choose its target only once per enable.
    /// </summary>
    bool haEntradoEnPrimero = false;

    public ParticleSystem efectoDisparo;
    /// <summary>
    /// Timestamp shared by the leader countdown, the automatic-launch timer and
    /// BlancoEncontradoPorLoQueDispara.
    /// </summary>
    float tiempoLanzamientoAlPrimero = 0;

    public bool deRecreativa = false; //Si es de un jugador en la recreativa
    public bool deJugador = false; //Si es el bazoka de un jugador
    public bool enLaMano = false; //Si estoy en la mano (para hacer una agarrada especial)

    /// <summary>
    /// Backing field for the property below; it stays null until the first read.
    /// </summary>
    Bazoka bazokaMarionetaCuandoNoEstoyEnPrimeraPersona;

    public AnimacionesPiloto animPiloto;
    /// <summary>
    /// The own car's collision component. It supplies the car transform for angle tests, the
    /// CochePhoton that sends missiles, the rigidbody velocity and the AI flag.
    /// </summary>
    public ColisionesCoche colisionesCoche;

    /// <summary>
    /// Lazy accessor for the puppet launcher under movimientoManos.BazokaMarioneta, through which
    /// the arcade player fires. If the lookup finds nothing, the field stays null and the search
    /// repeats on the next read.
    /// </summary>
    Bazoka BazokaMarionetaCuandoNoEstoyEnPrimeraPersona
    {
        get
        {
            if (bazokaMarionetaCuandoNoEstoyEnPrimeraPersona == null)
            {
                bazokaMarionetaCuandoNoEstoyEnPrimeraPersona = GameManager.instance.movimientoManos.BazokaMarioneta.transform.GetComponentInChildren<Bazoka>();
            }
            return bazokaMarionetaCuandoNoEstoyEnPrimeraPersona;
        }
    }

    /// <summary>
    /// Gives the target and marker arrays three slots when the inspector leaves them empty.
    /// OnEnable repeats the check because Unity calls OnEnable before Start on the first
    /// activation.
    /// </summary>
    void Start()
    {
        if (indicadorCoche.Length == 0)
        {
            indicadorCoche = new Transform[3];
        }
        if (cocheTarget.Length == 0)
        {
            cocheTarget = new GameObject[3];
        }
    }
    /// <summary>
    /// One-second wait used by Enable.
    /// </summary>
    WaitForSeconds espera = WaitsForCorutines.dameEspera(1);
    /// <summary>
    /// Seconds between the first target being set and the automatic launch on Kinect or sensor
    /// input. It is 2 by default, becomes 5 when the three-round mode switches its indicators, and
    /// goes back to 2 in OnDisable.
    /// </summary>
    int tiempoLanzamientoAutomaticoSegunTipo = 2;
    /// <summary>
    /// Called from OnEnable; the coroutine only starts while the object is active.
    /// </summary>
    public void Activar()
    {
        StartCoroutine(Enable());
    }
    /// <summary>
    /// Player launchers clear the round count and slot index, turn the indicator red and allow
    /// launching only after one second. A press right after enabling therefore does nothing unless
    /// forced. Both kinds then copy the type from the parent's Mutacion, so during that first
    /// second tipo keeps its previous value.
    /// </summary>
    IEnumerator Enable()
    {
        if (deJugador)
        {
            if (cocheTarget.Length != 0)
            {
                currentIndexIndicadorCoche = 0;
                numBalas = 0;
            }
            indicador.color = Color.red;
            yield return espera;
            puedeLanzar = true;
        }
        else
        {
            yield return espera;
        }
        tipo = transform.parent.GetComponent<Mutacion>().tipo;
    }
    /// <summary>
    /// Copies aiming state from another launcher. The copy is skipped only when the source has no
    /// locked rounds and this launcher is the three-round type. Otherwise the arrays are taken by
    /// reference, so both launchers write into the same cocheTarget and indicadorCoche afterwards.
    /// </summary>
    public void TranspasarIndicadorEntreBazokas(Bazoka bazoka)
    {
        if (bazoka.numBalas > 0 || tipo != Powerup.TipoPowerup.bazokaPocionmini)
        {
            cocheTarget = bazoka.cocheTarget;
            numBalas = bazoka.numBalas;
            currentIndexIndicadorCoche = bazoka.currentIndexIndicadorCoche;
            indicadorCoche = bazoka.indicadorCoche;
            tipo = bazoka.tipo;
        }
    }
    /// <summary>
    /// Touches only slot 0: the candidate goes there when that slot is empty and is ignored
    /// otherwise.
    /// </summary>
    void DameLosTresCochesMasCercanos(Transform[] actuales, Transform cocheAComparar)
    {
        if (actuales[0] == null)
        {
            actuales[0] = cocheAComparar;
        }
    }
    /// <summary>
    /// Button-throw targeting ranks every networked car inside a 25-degree, 150-unit cone in front
    /// of the own car. It keeps the three smallest angles in ascending order in punterosCoches,
    /// then writes them to cocheTarget and shows their markers. With no car in the cone nothing
    /// changes, so the previous target and marker stay.
    /// </summary>
    void ApuntarTargetCuandoDisparoConBotones()
    {
        //Cogemos los coches más cercanos
        List<Transform> cochesDeJugadores = new List<Transform>();
        // Angles and distances are measured from the car body, not from the launcher.
        Transform m_transform = colisionesCoche.transform;
        // datosCoches is keyed by photon view id. Each key is resolved to a car, so the list also
        // holds the own car, which the loop skips.
        foreach (int photonView in PartidaSync.instance.datosCoches.Keys)
        {
            cochesDeJugadores.Add(PartidaSync.instance.DameCochePhotonView(photonView).transform);
        }


        // Distance only sets the order in which cars are offered to the ranking. The Vector3
        // positions are converted to Vector2 here, so the sort compares x and y only.
        cochesDeJugadores = cochesDeJugadores.OrderBy(x => Vector2.Distance(m_transform.position, x.transform.position)).ToList();

        // Three ranked slots; a slot not yet filled keeps a null transform and angle 0.
        infoTarget[] punterosCoches = new infoTarget[3];


        // Counts the in-cone cars seen so far. It keeps rising past 3 and decides which ranking
        // branch applies.
        int numEnemigosVistosPorElPlayer = 0;
        for (int i = 0; i < cochesDeJugadores.Count; i++)
        {
            if (cochesDeJugadores[i] == m_transform) continue; //Nos saltamos al propio coche
            float angulo = (Vector3.Angle(m_transform.forward, cochesDeJugadores[i].position - m_transform.position));
            // Vector3.Angle gives the full 3D angle from the forward axis. A car 20 degrees off
            // and 100 units away passes; one 30 degrees off, or 160 units away, is ignored.
            if (angulo < 25 && Vector3.Distance(m_transform.position, cochesDeJugadores[i].position) < 150)
            {
                // Slot 0 starts with angle 0 and Vector3.Angle is never negative, so this branch
                // cannot match the first in-cone car, which the final fallback stores instead.
                if (numEnemigosVistosPorElPlayer == 0 && angulo < punterosCoches[0].angulo)
                {
                    if (punterosCoches[0].tTransform != cochesDeJugadores[i])
                    {
                        punterosCoches[0].tTransform = cochesDeJugadores[i];
                        punterosCoches[0].angulo = angulo;
                    }
                    numEnemigosVistosPorElPlayer++;
                }
                else if (angulo < punterosCoches[0].angulo)
                {
                    // A car with a smaller angle than slot 0 becomes the new best and the others
                    // shift down one slot; with three stored, the old slot 2 drops out. Example:
                    // angles 20, then 10, then 15 give [20], then [10,20], then [10,15,20].
                    if (cochesDeJugadores[i] != punterosCoches[0].tTransform)
                    {
                        // With two or more stored, both lower slots shift; with one stored, only
                        // slot 0 moves to slot 1.
                        if (numEnemigosVistosPorElPlayer > 1)
                        {
                            punterosCoches[2].tTransform = punterosCoches[1].tTransform;
                            punterosCoches[2].angulo = punterosCoches[1].angulo;
                            punterosCoches[1].tTransform = punterosCoches[0].tTransform;
                            punterosCoches[1].angulo = punterosCoches[0].angulo;
                            punterosCoches[0].tTransform = cochesDeJugadores[i];
                            punterosCoches[0].angulo = angulo;
                        }
                        else
                        {
                            punterosCoches[1].tTransform = punterosCoches[0].tTransform;
                            punterosCoches[1].angulo = punterosCoches[0].angulo;
                            punterosCoches[0].tTransform = cochesDeJugadores[i];
                            punterosCoches[0].angulo = angulo;
                        }
                    }
                    numEnemigosVistosPorElPlayer++;
                }
                else if (numEnemigosVistosPorElPlayer > 1 && angulo < punterosCoches[1].angulo)
                {
                    // A car that beats slot 1 but not slot 0 takes slot 1, and the old slot 1
                    // moves to slot 2; both inner branches do the same.
                    if (cochesDeJugadores[i] != punterosCoches[1].tTransform)
                    {
                        if (numEnemigosVistosPorElPlayer > 1)
                        {
                            punterosCoches[2].tTransform = punterosCoches[1].tTransform;
                            punterosCoches[2].angulo = punterosCoches[1].angulo;
                            punterosCoches[1].tTransform = cochesDeJugadores[i];
                            punterosCoches[1].angulo = angulo;
                        }
                        else
                        {
                            punterosCoches[2].tTransform = punterosCoches[1].tTransform;
                            punterosCoches[2].angulo = punterosCoches[1].angulo;
                            punterosCoches[1].tTransform = cochesDeJugadores[i];
                            punterosCoches[1].angulo = angulo;
                        }
                    }
                    numEnemigosVistosPorElPlayer++;
                }
                else if (numEnemigosVistosPorElPlayer > 2 && angulo < punterosCoches[2].angulo)
                {
                    // Reached only with three stored: a car that beats just slot 2 replaces it.
                    if (cochesDeJugadores[i] != punterosCoches[2].tTransform)
                    {
                        punterosCoches[2].tTransform = cochesDeJugadores[i];
                        punterosCoches[2].angulo = angulo;
                    }
                    numEnemigosVistosPorElPlayer++;
                }
                else if (numEnemigosVistosPorElPlayer < 3)
                {
                    // While fewer than three are stored, the car is appended at the next free slot
                    // whatever its angle.
                    if (punterosCoches[numEnemigosVistosPorElPlayer].tTransform != cochesDeJugadores[i])
                    {
                        punterosCoches[numEnemigosVistosPorElPlayer].tTransform = cochesDeJugadores[i];
                        punterosCoches[numEnemigosVistosPorElPlayer].angulo = angulo;
                    }
                    numEnemigosVistosPorElPlayer++;
                }
            }
        }

        //Segun el tipo de powerup que tengamos, elegimos los coches a los que apuntar
        if (tipo == Powerup.TipoPowerup.bazokaPocionmini)
        {
            // Three-round type: each ranked slot updates the matching target slot, so slot 0 gets
            // the smallest angle.
            for (int indexTargetFinal = 0; indexTargetFinal < 3; indexTargetFinal++)
            {
                if (punterosCoches[indexTargetFinal].tTransform != null)
                {
                    if (cocheTarget[indexTargetFinal] != null)
                    {
                        // If a slot already holds the same car, the whole method returns, so later
                        // slots are not refreshed and numBalas is not set on this pass.
                        if (cocheTarget[indexTargetFinal] == punterosCoches[indexTargetFinal].tTransform.gameObject)
                        {
                            //El coche ya lo teniamos marcado entonces paramos los pies
                            return;
                        }

                        // A missing marker reference is looked up again on the old target so the
                        // old marker can be hidden before the slot is reused.
                        if (!indicadorCoche[indexTargetFinal])
                        {
                            indicadorCoche[indexTargetFinal] = cocheTarget[indexTargetFinal].transform.Find("MarcadorBazoka(Clone)");
                        }
                        indicadorCoche[indexTargetFinal].gameObject.SetActive(false);
                    }

                    //Seteamos el nuevo coche
                    if (deJugador)
                    {
                        //Sonido nuevo coche objetivo
                        ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "BeepMarcadoLanzacohetes", 1, 0, false, deJugador);
                    }
                    // Reached for each filled slot. After the loop, and only without an early
                    // return, numBalas becomes 3 even with fewer candidates; Disparar then returns
                    // before sending for empty slots above 0.
                    cocheTarget[indexTargetFinal] = punterosCoches[indexTargetFinal].tTransform.gameObject;
                    //Seteamos el nuevo indicador
                    indicadorCoche[indexTargetFinal] = cocheTarget[indexTargetFinal].transform.Find("MarcadorBazoka(Clone)");
                    indicadorCoche[indexTargetFinal].gameObject.SetActive(true);
                    indicadorCoche[indexTargetFinal].gameObject.GetComponent<IndicadorCocheMisil>().dueño = GameManager.instance.tJugador;

                }
            }
            //Activamos el numero de cohetes maximos
            numBalas = 3;
        }
        else
        {
            //Segun el tipo de Powerup, lo que dejaremos de target es la posición 0 con el coche mas cercano
            if (punterosCoches[0].tTransform != null)
            {
                // Other types keep a single target in slot 0.
                if (cocheTarget[0] != null)
                {
                    //Si ya esta marcado este coche nos saltamos este frame
                    if (cocheTarget[0] == punterosCoches[0].tTransform.gameObject)
                    {
                        // The same car is still the best, so nothing changes and the beep does not
                        // replay.
                        return;
                    }

                    //Apagamos el indicador anterior
                    if (!indicadorCoche[currentIndexIndicadorCoche])
                    {
                        // The previous marker is found through currentIndexIndicadorCoche, which
                        // Enable and OnDisable reset to 0 for player launchers. It is hidden and
                        // forgotten together with slot 0.
                        indicadorCoche[currentIndexIndicadorCoche] = cocheTarget[0].transform.Find("MarcadorBazoka(Clone)");
                    }
                    indicadorCoche[currentIndexIndicadorCoche].gameObject.SetActive(false);
                    cocheTarget[0] = null;
                    indicadorCoche[currentIndexIndicadorCoche] = null;
                }

                //Seteamos el nuevo coche
                if (deJugador)
                {
                    //Sonido nuevo coche objetivo
                    ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "BeepMarcadoLanzacohetes", 1, 0, false, deJugador);
                }

                // The new target's marker child is then found, shown, and given the local player
                // as owner.
                cocheTarget[0] = punterosCoches[0].tTransform.gameObject;
                //Seteamos el nuevo indicador
                indicadorCoche[currentIndexIndicadorCoche] = cocheTarget[currentIndexIndicadorCoche].transform.Find("MarcadorBazoka(Clone)");
                indicadorCoche[currentIndexIndicadorCoche].gameObject.SetActive(true);
                indicadorCoche[currentIndexIndicadorCoche].gameObject.GetComponent<IndicadorCocheMisil>().dueño = GameManager.instance.tJugador;
            }
        }
    }

    /// <summary>
    /// Runs the type-specific aiming at most once every half second. Every frame it also handles
    /// the Kinect/sensor automatic-launch timer and the player's fire input.
    /// </summary>
    void Update()
    {
        // Adds up frame time and resets to 0 once it passes 0.5, so at 60 fps the switch runs
        // about every 31st frame.
        tiempoSaltoUpdate += Time.deltaTime;
        if (tiempoSaltoUpdate > 0.5f)
        {
            tiempoSaltoUpdate = 0;
            // Only tipo picks the branch. After each use it is reset to bazoka, so until Enable
            // reads Mutacion the plain case usually runs.
            switch (tipo)
            {
                // The plain launcher and the next three types share this flow. Nothing happens
                // unless enLaMano. Player launchers with button throws rank cars now; other player
                // launchers rely on ComprobarBlanco; non-player launchers only start that
                // coroutine.
                case Powerup.TipoPowerup.bazoka:
                    {
                        if (enLaMano)
                        {
                            if (deJugador)
                            {
                                // Button throw: rank cars directly, then let the zeppelin override
                                // if one exists.
                                if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                                {
                                    //Me puedo acercar un huevazo a los coches por si el player un hijo de puta
                                    ApuntarTargetCuandoDisparoConBotones();

                                    //Zepelin
                                    if (GameManager.instance.zepelin)
                                    {
                                        ComprobarDeApuntarAlZepelin();
                                    }
                                }
                                else
                                {
                                    //Activamos la corrutina de apuntar cuando el player nos la activa
                                    if (corrutinaApuntar == null)
                                    {
                                        corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                    }


                                    // On the coroutine path the zeppelin is checked only once slot
                                    // 0 already holds a target.
                                    if (GameManager.instance.zepelin && cocheTarget[0] != null)
                                    {
                                        ComprobarDeApuntarAlZepelin();

                                    }
                                }
                            }
                            else
                            {
                                if (corrutinaApuntar == null)
                                {
                                    corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                }
                            }
                        }
                        break;
                    }
                // Same flow as the plain bazoka case.
                case Powerup.TipoPowerup.bazokaEscudo:
                    {
                        if (enLaMano)
                        {
                            if (deJugador)
                            {
                                if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                                {
                                    //Me puedo acercar un huevazo a los coches por si el player un hijo de puta
                                    ApuntarTargetCuandoDisparoConBotones();


                                    //Zepelin
                                    if (GameManager.instance.zepelin)
                                    {
                                        ComprobarDeApuntarAlZepelin();
                                    }
                                }
                                else
                                {
                                    //Activamos la corrutina de apuntar cuando el player nos la activa
                                    if (corrutinaApuntar == null)
                                    {
                                        corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                    }


                                    if (GameManager.instance.zepelin && cocheTarget[0] != null)
                                    {
                                        ComprobarDeApuntarAlZepelin();
                                    }
                                }
                            }
                            else
                            {
                                if (corrutinaApuntar == null)
                                {
                                    corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                }

                            }
                        }
                        break;
                    }
                // Same flow as the plain bazoka case.
                case Powerup.TipoPowerup.bazokaPocionmaxi:
                    {
                        if (enLaMano)
                        {
                            if (deJugador)
                            {
                                if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                                {
                                    //Me puedo acercar un huevazo a los coches por si el player un hijo de puta
                                    ApuntarTargetCuandoDisparoConBotones();


                                    //Zepelin
                                    if (GameManager.instance.zepelin)
                                    {
                                        ComprobarDeApuntarAlZepelin();
                                    }
                                }
                                else
                                {
                                    //Activamos la corrutina de apuntar cuando el player nos la activa
                                    if (corrutinaApuntar == null)
                                    {
                                        corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                    }


                                    if (GameManager.instance.zepelin && cocheTarget[0] != null)
                                    {
                                        ComprobarDeApuntarAlZepelin();
                                    }
                                }
                            }
                            else
                            {
                                if (corrutinaApuntar == null)
                                {
                                    corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                }

                            }
                        }
                        break;
                    }
                // Same flow as the plain bazoka case.
                case Powerup.TipoPowerup.bazokaHielo:
                    {
                        if (enLaMano)
                        {
                            if (deJugador)
                            {
                                if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                                {
                                    //Me puedo acercar un huevazo a los coches por si el player un hijo de puta
                                    ApuntarTargetCuandoDisparoConBotones();


                                    //Zepelin
                                    if (GameManager.instance.zepelin)
                                    {
                                        ComprobarDeApuntarAlZepelin();
                                    }
                                }
                                else
                                {
                                    //Activamos la corrutina de apuntar cuando el player nos la activa
                                    if (corrutinaApuntar == null)
                                    {
                                        corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                    }


                                    if (GameManager.instance.zepelin && cocheTarget[0] != null)
                                    {
                                        ComprobarDeApuntarAlZepelin();
                                    }
                                }
                            }
                            else
                            {
                                if (corrutinaApuntar == null)
                                {
                                    corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                }

                            }
                        }
                        break;
                    }
                // Three-round type. The button-throw path leaves through its break, so the
                // one-time indicator switch below runs only when that condition is false. Here the
                // coroutine starts only while enLaMano.
                case Powerup.TipoPowerup.bazokaPocionmini:
                    {
                        if (enLaMano && deJugador && GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                        {
                            //Me puedo acercar un huevazo a los coches por si el player un hijo de puta
                            ApuntarTargetCuandoDisparoConBotones();
                            break;
                        }
                        else
                        {
                            //Activamos la corrutina de apuntar cuando el player nos la activa
                            if (corrutinaApuntar == null && enLaMano)
                            {
                                corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                            }

                        }

                        //Solo en la primera vez que se activa cambiamos los indicadores (mas chupis)
                        if (primeraVezMultiple)
                        {
                            // On the first pass in this mode, the automatic-launch delay becomes 5
                            // seconds, the single indicator is hidden, and the three per-round
                            // sprites are shown red until locks turn them green.
                            tiempoLanzamientoAutomaticoSegunTipo = 5;
                            primeraVezMultiple = false;
                            indicador.gameObject.SetActive(false);
                            for (int i = 0; i < 3; i++)
                            {
                                indicadores[i].gameObject.SetActive(true);
                                indicadores[i].color = Color.red;
                            }
                        }
                        break;
                    }
                // Same flow, except that non-player launchers in hand also reach the coroutine and
                // zeppelin checks through the else branch.
                case Powerup.TipoPowerup.bazokaPlatano:
                    {
                        if (enLaMano)
                        {
                            if (deJugador && GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                            {
                                //Me puedo acercar un huevazo a los coches por si el player un hijo de puta
                                ApuntarTargetCuandoDisparoConBotones();


                                //Zepelin
                                if (GameManager.instance.zepelin)
                                {
                                    ComprobarDeApuntarAlZepelin();
                                }
                            }
                            else
                            {

                                //Activamos la corrutina de apuntar cuando el player nos la activa
                                if (corrutinaApuntar == null)
                                {
                                    corrutinaApuntar = StartCoroutine(ComprobarBlanco());
                                }


                                if (GameManager.instance.zepelin && cocheTarget[0] != null)
                                {
                                    ComprobarDeApuntarAlZepelin();
                                }
                            }
                        }
                        break;
                    }
                // Aims at the race leader. Every pass stops any aiming coroutine; human cars pick
                // a target once per enable, then count down on indicadorCuentaAtras and fire at 0.
                case Powerup.TipoPowerup.bazokaBrirero:
                    {
                        if (corrutinaApuntar != null)
                        {
                            StopCoroutine(corrutinaApuntar);
                            corrutinaApuntar = null;
                        }
                        //Apuntamos al 1º Jugador en el circuito
                        if (!haEntradoEnPrimero && !colisionesCoche.bEsUnCocheDeLaIA)
                        {
                            // Walks race positions from 1 upward and keeps the first car that has
                            // not finished and is not this car. A position with no car ends the
                            // walk with slot 0 empty.
                            haEntradoEnPrimero = true;
                            //COnseguimos el primero que no sea el propio coche
                            for (int i = 0; i < PartidaSync.instance.datosCoches.Count; i++)
                            {
                                //Dame la posicion actual de los participantes y asignale al TARGET
                                Transform _first = GameManager.instance.EncontrarCocheEnPosicion(i + 1);
                                if (_first)
                                {
                                    cocheTarget[0] = _first.gameObject;
                                }
                                else
                                {
                                    cocheTarget[0] = null;
                                }
                                if (cocheTarget[0] && (cocheTarget[0].GetComponent<CochePhoton>().finCarrera || cocheTarget[0] == colisionesCoche.gameObject))
                                {
                                    cocheTarget[0] = null;
                                }
                                else break;

                            }

                            // With no target found, no marker is shown, but the countdown still
                            // runs and fires with slot 0 empty.
                            if (cocheTarget[0] != null)
                            {
                                indicadorCoche[0] = cocheTarget[0].transform.Find("MarcadorBazoka(Clone)");
                                indicadorCoche[0].GetComponent<IndicadorCocheMisil>().dueño = GameManager.instance.tJugador;
                                indicadorCoche[0].gameObject.SetActive(true);
                            }
                            numBalas = 1;//Solo se dispara una vez
                            indicadorCuentaAtras.gameObject.SetActive(true);
                            indicador.gameObject.SetActive(false);
                            // Start of the countdown; the one-second gaps below are measured from
                            // here.
                            tiempoLanzamientoAlPrimero = Time.time;
                        }

                        // Human cars only. One step per half-second tick that falls more than a
                        // second after the previous step: 3 becomes 2, then 1, then 0, which
                        // fires.
                        if (!colisionesCoche.bEsUnCocheDeLaIA && Time.time > tiempoLanzamientoAlPrimero + 1 && indiceIndicadorCuentaAtras > 0 && !yaHaDisparadoAlPrimero)
                        {
                            indiceIndicadorCuentaAtras--;
                            indicadorCuentaAtras.text = indiceIndicadorCuentaAtras.ToString();

                            if (indiceIndicadorCuentaAtras == 0)
                            {
                                yaHaDisparadoAlPrimero = true;

                                //Si estamos en la recreativa y el Jugador no quiere apuntar no lo dispara
                                if (!deRecreativa || Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
                                {
                                    // Fires unless the launcher is in the arcade with head-only
                                    // control; there, reaching 0 only sets the already-fired flag.
                                    DispararAlEnemigoElegido();
                                }
                            }
                            // Restarts the one-second gap from this step.
                            tiempoLanzamientoAlPrimero = Time.time;
                        }
                        break;
                    }
            }
        }


        // Kinect arcade builds and sensor input configs launch on their own. The timer starts on
        // the first frame slot 0 holds a target and fires after
        // tiempoLanzamientoAutomaticoSegunTipo seconds, pressed or not. This runs every frame,
        // outside the half-second gate.
        if (GameManager.instance.versionRecreativaConKinect || Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado)
        {
            //Si estoy en el InGame disparo al Primero de la Cursa Regressiva, que lo hayais cogido o no
            if (cocheTarget[0] && !tiempoSeteado)
            {
                // tiempoSeteado keeps the start time from moving; OnDisable clears it.
                tiempoLanzamientoAlPrimero = Time.time;
                tiempoSeteado = true;
            }

            // After the first firing, yaHeDisparado makes later calls here do nothing until the
            // launcher is re-enabled.
            if (Time.time > tiempoLanzamientoAlPrimero + tiempoLanzamientoAutomaticoSegunTipo && tiempoSeteado)
            {
                DispararAlEnemigoElegido();
            }
        }
        // Player fire input is ignored while the player's car is fusing, for the leader-seeking
        // type (which fires itself), and while paused.
        if (AccionesJugador.instance.dispararPowerup)
        {
            if (GameManager.instance.configKartJugador.miColisionesCoche.fusionando || tipo == Powerup.TipoPowerup.bazokaBrirero) return;

            if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause)
                return;

            DispararAlEnemigoElegido();
        }
    }

    /// <summary>
    /// Time since the last aiming pass in Update.
    /// </summary>
    float tiempoSaltoUpdate;

    /// <summary>
    /// Fires once per enable: it needs puedeLanzar unless forced, and yaHeDisparado blocks repeats
    /// until OnEnable or OnDisable clears it. It calls Disparar for indices 0..numBalas-1, either
    /// here or, for an arcade player, on the puppet launcher, then starts QuitarBazoka.
    /// </summary>
    public void DispararAlEnemigoElegido(bool forzarLanzarParaDispararConBotones = false)
    {
        if (!yaHeDisparado && (puedeLanzar || forzarLanzarParaDispararConBotones))
        {
            // A non-default camera type blocks firing unless the launcher is an arcade one or
            // control is head-only. This return comes before yaHeDisparado is set, so a later call
            // can still fire.
            if (GameManager.instance.tipoCamara != default(GameManager.TipoCamara) && !deRecreativa && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza) return;


            // With no round counted, one shot still goes to slot 0; if slot 0 is empty, Disparar
            // sends it with target id -1.
            if (numBalas == 0)
                numBalas = 1;

            // AI launchers fire directly from here.
            if (!deJugador)
            {
                //Esto se ejecuta cuando el bazoka es de la IA
                for (int z = 0; z < numBalas; z++)
                {
                    Disparar(z);
                }
            }
            else
            {
                //Esto se ejecuta cuando el bazoka es del player
                if (deRecreativa)
                {
                    //Copiamos los coches y los indicadores entre bazokas
                    BazokaMarionetaCuandoNoEstoyEnPrimeraPersona.cocheTarget = cocheTarget;
                    // The puppet gets these same array objects, so its Disparar reads and hides
                    // the markers selected here.
                    BazokaMarionetaCuandoNoEstoyEnPrimeraPersona.indicadorCoche = indicadorCoche;
                    for (int i = 0; i < numBalas; i++)
                    {
                        BazokaMarionetaCuandoNoEstoyEnPrimeraPersona.Disparar(i);
                    }

                    // The mission counter adds one per firing call, not per round.
                    GameManager.instance.misionContadorPowerupsUsados++;
                }
                else
                {
                    // Non-arcade players fire only with the launcher in hand. If it is not,
                    // nothing is sent, but yaHeDisparado and QuitarBazoka still run below.
                    if (enLaMano)
                    {
                        for (int q = 0; q < numBalas; q++)
                        {
                            Disparar(q);
                        }
                        GameManager.instance.misionContadorPowerupsUsados++;
                    }
                }
            }
            // Unity will not start a coroutine on an inactive object, so the parent is reactivated
            // before QuitarBazoka starts.
            if (!gameObject.activeInHierarchy)
            {
                transform.parent.gameObject.SetActive(true);
            }
            yaHeDisparado = true;
            StartCoroutine(QuitarBazoka());
        }
    }

    /// <summary>
    /// Lets the zeppelin replace slot 0, or in non-head-only control clears slot 0, depending on
    /// where the player is looking. It returns at once if the zeppelin is already the target, and
    /// writes only slot 0 and its marker.
    /// </summary>
    void ComprobarDeApuntarAlZepelin()
    {
        if (cocheTarget[0] && cocheTarget[0] == GameManager.instance.zepelin.gameObject) return;

        //Si estamos en primera persona en la recreativa
        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            // Head-only control without VR, or with the arcade camera: aims from the car's facing.
            // This branch always returns, so the head-based test below is skipped.
            if (Config.juegoSinVR || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
            {
                //Calculamos la distancia que hay entre nosotros y el zepelin
                Vector3 directorZepelinDesdeNoso = GameManager.instance.zepelin.position - colisionesCoche.transform.position;

                Vector3 posicionZepelin = GameManager.instance.zepelin.position;

                //Calculo la distancia al objetivo igualando la visión del player con el de nosotros y sin coger en cuenta si estamos a la misma altura
                directorZepelinDesdeNoso.y = colisionesCoche.transform.position.y;
                // The zeppelin position is brought down to the car's height, so the distance is
                // measured horizontally.
                posicionZepelin.y = colisionesCoche.transform.position.y;

                float distZepelinAntesDebugPruebaM1 = Vector3.Distance(posicionZepelin, colisionesCoche.transform.position);

                //Y sacamos la distancia que hay con el coche target que hemos seleccionado y si estamos mirando al zepelin
                float distanciaConTargetAnterior = cocheTarget[0] ? Vector3.Distance(cocheTarget[0].transform.position, colisionesCoche.transform.position) : 99999999;

                // Angle between the car's forward axis and the vector toward the zeppelin.
                float anguloEntreMiVistaYZepelin = Vector3.Angle(directorZepelinDesdeNoso, colisionesCoche.transform.forward);

                //Calculamos que estamos mirando en la misma dirección y que el target anterior estubiera muy cerca o no este en nuestro campo de visión
                bool estaElZepelinMasMirado = (distanciaConTargetAnterior > 85) && anguloEntreMiVistaYZepelin < 30d / (3d + distZepelinAntesDebugPruebaM1 / 80d) && distanciaConTargetAnterior > 85;


                // Retargets when within 30 degrees and more than 60 units away, and either the
                // zeppelin is nearer than the current target or the stricter look test passes:
                // current target beyond 85 units and angle below 30/(3 + distance/80). At 240
                // units that limit is 30/6 = 5 degrees. With no target, the previous distance is
                // 99999999, so the nearer-than test passes.
                if (anguloEntreMiVistaYZepelin < 30 && distZepelinAntesDebugPruebaM1 > 60 && (distanciaConTargetAnterior > distZepelinAntesDebugPruebaM1 || estaElZepelinMasMirado))
                {
                    // Hides the car marker previously in slot 0 and switches slot 0 to the shared
                    // zeppelin marker, owned by the player's kart.
                    cocheTarget[0] = GameManager.instance.zepelin.gameObject;
                    if (indicadorCoche[0])
                    {
                        indicadorCoche[0].gameObject.SetActive(false);
                    }
                    indicadorCoche[0] = GameManager.instance.indicadorBazokaZepelin.transform;
                    indicadorCoche[0].gameObject.SetActive(true);
                    GameManager.instance.indicadorBazokaZepelin.dueño = GameManager.instance.configKartJugador.transform;
                }
                return;
            }
        }

        //Si? estamos en primera persona en la recreativa
        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            // Head-only control in VR uses the real head direction, with a narrower 15-degree cone
            // and the same 60-unit minimum, measured from the car.
            Vector3 directorZepelinDesdeCabeza = GameManager.instance.zepelin.position - GameManager.instance.tCabeza.position;


            Vector3 posicionZepelin = GameManager.instance.zepelin.position;
            float distZepelin = Vector3.Distance(posicionZepelin, colisionesCoche.transform.position);

            if (Vector3.Angle(directorZepelinDesdeCabeza, GameManager.instance.tCabeza.forward) < 15 && distZepelin > 60)
            {
                cocheTarget[0] = GameManager.instance.zepelin.gameObject;
                if (indicadorCoche[0])
                {
                    indicadorCoche[0].gameObject.SetActive(false);
                }
                indicadorCoche[0] = GameManager.instance.indicadorBazokaZepelin.transform;
                indicadorCoche[0].gameObject.SetActive(true);
                GameManager.instance.indicadorBazokaZepelin.dueño = GameManager.instance.configKartJugador.transform;
            }
        }

        //Sino estamos en primera persona en la recreativa y tenemos visión de 360 grados con focusCar
        else if (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            // Other control modes: when the launcher points within 8 degrees of the zeppelin, slot
            // 0 and its marker are cleared rather than retargeted.
            Vector3 directorZepelinDesdeCabeza = GameManager.instance.zepelin.position - transform.position;
            Vector3 posicionZepelin = GameManager.instance.zepelin.position;

            if (Vector3.Angle(directorZepelinDesdeCabeza, transform.forward) < 8)
            {
                cocheTarget[0] = null;
                if (indicadorCoche[0])
                {
                    indicadorCoche[0].gameObject.SetActive(false);
                }
                indicadorCoche[0] = null;
            }

        }
    }

    /// <summary>
    /// Sends one networked missile for slot numIndicadorCoche. The target id is the target's photon
    /// view id, or -1 with no target or no PhotonView. Slots above 0 with no target return after
    /// the sound and effect, without sending.
    /// </summary>
    public void Disparar(int numIndicadorCoche)
    {
        //Mandamos el sonido de la IA
        ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource("SonidoJugadorDisparaLanzacohetes", this.transform.position, 1, 0, false, deJugador);
        efectoDisparo.Play();

        if (deJugador)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.dispararLanzar);
        }

        int targetPid = -1;
        // Slot 0 with a target but no marker keeps id -1, so that missile goes out with no target.
        if ((cocheTarget[numIndicadorCoche] != null && indicadorCoche[numIndicadorCoche] != null) || numIndicadorCoche > 0)
        {
            GameObject targetGo = cocheTarget[numIndicadorCoche];
            if (targetGo == null)
            {
                return;
            }
            PhotonView targetView = targetGo.GetComponent<PhotonView>();
            if (targetView == null)
            {
                targetPid = -1;
            }
            else
            {
                targetPid = targetView.viewID;
            }
        }
        // Default heading is the parent's forward axis.
        Quaternion parentTransformRotationFix = Quaternion.LookRotation(transform.parent.forward);

        //Lanzamiento de goma para todos los lados
        if (deJugador && GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
        {
            // Checks slot 0 whatever index is being fired; -10 is the id used when that slot
            // carries the Zepelin tag.
            if (cocheTarget[0] && cocheTarget[0].CompareTag("Zepelin"))
            {
                targetPid = -10;
            }

            //Saco la rotación en Y
            parentTransformRotationFix = Quaternion.Euler(Vector3.up * colisionesCoche.transform.eulerAngles.y);
            // Button throws ignore the launcher's pitch and use the car's yaw turned by the
            // pilot's throw direction: left -90, right +90, back 180. Any other value keeps the
            // car's heading.
            switch (GameManager.instance.configKartJugador.piloto.direccionLanzamiento)
            {
                case AnimacionesPiloto.DireccionLanzamientoPwUp.izda:
                    parentTransformRotationFix *= Quaternion.Euler(Vector3.up * -90);
                    break;
                case AnimacionesPiloto.DireccionLanzamientoPwUp.dcha:
                    parentTransformRotationFix *= Quaternion.Euler(Vector3.up * 90);
                    break;
                case AnimacionesPiloto.DireccionLanzamientoPwUp.atras:
                    parentTransformRotationFix *= Quaternion.Euler(Vector3.up * 180);
                    break;

            }
        }


        // The spawn point leads the car by 0.1 s of velocity: at 40 units/s forward, the missile
        // starts 4 units ahead of misilPos.
        colisionesCoche.m_cochePhoton.EnviarEventoMisil(targetPid, tipo, misilPos.position + colisionesCoche.configKart.miRigidBody.velocity * 0.1f, parentTransformRotationFix);

        // Hides the used marker. The reference stays in the array until QuitarBazoka or OnDisable
        // clears it.
        if (indicadorCoche[numIndicadorCoche] != null)
        {
            indicadorCoche[numIndicadorCoche].gameObject.SetActive(false);
        }
    }
    WaitForSeconds unSegundo = WaitsForCorutines.dameEspera(1);

    /// <summary>
    /// Kinect auto-fire after a lock. With conTiempo it shows the countdown and steps it twice, a
    /// second apart (3 to 2 to 1 from a fresh enable), then fires after one more second, 3 s in
    /// all. Without it, it fires after 1 s.
    /// </summary>
    IEnumerator BlancoEncontradoPorLoQueDispara(bool conTiempo = false)
    {
        if (conTiempo)
        {
            tiempoLanzamientoAlPrimero = Time.time;
            indicadorCuentaAtras.gameObject.SetActive(true);
            indicador.gameObject.SetActive(false);
            yield return unSegundo;
            indiceIndicadorCuentaAtras--;
            indicadorCuentaAtras.text = indiceIndicadorCuentaAtras.ToString();

            yield return unSegundo;
            indiceIndicadorCuentaAtras--;
            indicadorCuentaAtras.text = indiceIndicadorCuentaAtras.ToString();
        }

        yield return unSegundo;
        DispararAlEnemigoElegido();
    }
    /// <summary>
    /// Clears all three target slots and hides and forgets their markers, resetting the slot index
    /// and round count. Both arrays are indexed 0..2, so a non-empty marker array needs three slots
    /// in each.
    /// </summary>
    public void ReiniciarBazoka()
    {
        if (cocheTarget.Length != 0)
        {
            currentIndexIndicadorCoche = 0;
            numBalas = 0;
        }

        if (indicadorCoche.Length != 0)
        {
            for (int i = 0; i < 3; i++)
            {
                if (indicadorCoche[i] != null)
                {
                    indicadorCoche[i].gameObject.SetActive(false);
                    indicadorCoche[i] = null;
                }
                if (cocheTarget[i] != null)
                {
                    cocheTarget[i] = null;
                }
            }
        }
    }



    /// <summary>
    /// Locks a car hit by an aiming cast, ignoring this launcher's own root. A car already in any
    /// slot only turns the indicator green. A new car goes into slot currentIndexIndicadorCoche and
    /// replaces the marker that slot showed.
    /// </summary>
    private void ApuntarConRaycast(GameObject cocheQueEstaApuntando)
    {
        if (cocheQueEstaApuntando != transform.root.gameObject)
        {
            // The beep plays on every accepted hit, including one on a car that is already locked.
            if (deJugador)
            {
                //Mandamos el sonido de la IA
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.miCochePhoton.canalDefault, "BeepMarcadoLanzacohetes", 1, 0, false, deJugador);
            }

            if (cocheQueEstaApuntando == cocheTarget[0] || cocheQueEstaApuntando == cocheTarget[1] || cocheQueEstaApuntando == cocheTarget[2])
            {
                indicador.color = Color.green;
                return;
            }

            cocheTarget[currentIndexIndicadorCoche] = cocheQueEstaApuntando;
            indicador.color = Color.green;

            if (indicadorCoche[currentIndexIndicadorCoche] && indicadorCoche[currentIndexIndicadorCoche].gameObject.activeSelf)
            {
                indicadorCoche[currentIndexIndicadorCoche].gameObject.SetActive(false);
            }
            // The hit object needs a MarcadorBazoka(Clone) child; the marker found is shown and
            // given the local player as owner.
            indicadorCoche[currentIndexIndicadorCoche] = cocheTarget[currentIndexIndicadorCoche].transform.Find("MarcadorBazoka(Clone)");
            indicadorCoche[currentIndexIndicadorCoche].gameObject.SetActive(true);
            indicadorCoche[currentIndexIndicadorCoche].gameObject.GetComponent<IndicadorCocheMisil>().dueño = GameManager.instance.tJugador;
            // Example: three new cars in a row fill slots 0, 1 and 2, turn indicadores 0, 1 and 2
            // green and raise numBalas to 1, 2, 3. The index then wraps to 0, so a fourth new car
            // replaces slot 0 while numBalas stays 3.
            if (tipo == Powerup.TipoPowerup.bazokaPocionmini)
            {
                currentIndexIndicadorCoche++;
                if (tipo == Powerup.TipoPowerup.bazokaPocionmini && numBalas < 3)
                {
                    indicadores[numBalas].color = Color.green;
                }
                if (numBalas < 3)
                {
                    numBalas++;

                }
                if (currentIndexIndicadorCoche > 2)
                {
                    currentIndexIndicadorCoche = 0;
                }

                //En la recreativa despues de apuntar a todos dispara automático segun la config
                if (GameManager.instance.versionRecreativaConKinect)
                {
                    // Only one auto-fire coroutine runs per enable, because the handle is cleared
                    // in OnDisable rather than when the coroutine ends.
                    if (blancoEncontradoPorLoQueDispara == null)
                    {
                        blancoEncontradoPorLoQueDispara = StartCoroutine(BlancoEncontradoPorLoQueDispara(true));
                    }
                }
            }
            //En la recreativa despues de apuntar dispara automático segun la config
            else if (GameManager.instance.versionRecreativaConKinect)
            {
                if (blancoEncontradoPorLoQueDispara == null)
                {
                    blancoEncontradoPorLoQueDispara = StartCoroutine(BlancoEncontradoPorLoQueDispara());
                }
            }
        }

    }
    /// <summary>
    /// Handle of BlancoEncontradoPorLoQueDispara; only OnDisable resets it.
    /// </summary>
    Coroutine blancoEncontradoPorLoQueDispara = null;


    /// <summary>
    /// Arcade screen aiming. A 50-unit ray from the launcher, skipping layers 0 and 1, hits a
    /// surface whose texture coordinate becomes a viewport point of camaraiRDS. A radius-6 sphere
    /// cast along that camera ray, starting 8 units further along the launcher's forward, then
    /// picks the car. textureCoord is only meaningful on a MeshCollider.
    /// </summary>
    void ApuntarDesdePantalla(RaycastHit hit)
    {
        //Realizamos Raycast en la posicion y rotacion del bazoka del player y guardamos en hit la posicion donde colisiona
        if (enLaMano && Physics.Raycast(transform.position, transform.forward, out hit, 50, ~(1 << 0 | 1 << 1)))
        {
            //Creamos un rayo con la posición guardada en hit
            Ray rayo = GameManager.instance.camaraiRDS.ViewportPointToRay(hit.textureCoord);

            // Hits on the player's own car or on a finished car are dropped. The hit object needs
            // a CochePhoton for the finish check.
            if (Physics.SphereCast(rayo.origin + transform.forward * 8, 6, rayo.direction, out hit, 1000, mascara))
            {//Realiza otro raycast que en vez de en la posición del bazoka se realiza en la posición de la pantalla. Si colisiona
                //Si colisiona con el propio coche enseguida sale de la función, cuidado con el if, te puedes cargar esto facilmente
                if (hit.transform.root == GameManager.instance.tJugador
                    || hit.transform.GetComponent<CochePhoton>().finCarrera) return;
                //Aqui cuando ya tienes un coche/objetivo seleccionado por el raycast puedes ejecutar lo que quieras sobre él

                ApuntarConRaycast(hit.transform.gameObject);
            }
        }
        //Si no se ha realizado el rayo correctamente (no tenemos el bazoka en la mano) dejamos el indicador del bazoka a rojo
        else if (indicador)
        {
            indicador.color = Color.red;
        }

        //Si estamos apuntando al zepelin, no vamos a apuntar a nadie más
        if (enLaMano && deJugador && GameManager.instance.zepelin)
        {
            // Runs whether or not the cast hit, so the zeppelin can take slot 0 over a car that
            // was just locked.
            ComprobarDeApuntarAlZepelin();
        }
    }
    /// <summary>
    /// Launcher-direction aiming: a sphere cast of radius 8 along the launcher's forward, up to
    /// 10000 units on mascara. During button throws it returns before anything, so even the
    /// indicator colour is left unchanged.
    /// </summary>
    void ApuntarDesdeBazoka(RaycastHit hit)
    {
        int aumentoZonaApuntar = 4;
        aumentoZonaApuntar *= 2;
        if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones) return;

        if (enLaMano && Physics.SphereCast(transform.position, aumentoZonaApuntar, transform.forward, out hit, 10000, mascara))
        {
            //Si colisiona con el propio coche enseguida sale de la función, cuidado con el if, te puedes cargar esto facilmente
            if (hit.transform.root == GameManager.instance.tJugador
                || hit.transform.GetComponent<CochePhoton>().finCarrera) return;

            ApuntarConRaycast(hit.transform.gameObject);

            //Si estamos apuntando al zepelin, no vamos a apuntar a nadie más
            if (deJugador && GameManager.instance.zepelin)
            {
                ComprobarDeApuntarAlZepelin();
            }
        }
        //Si no se ha realizado el rayo correctamente (no tenemos el bazoka en la mano) dejamos el indicador del bazoka a rojo
        else if (indicador)
        {
            indicador.color = Color.red;
        }
    }

    /// <summary>
    /// Aiming loop started by Update and stopped by the leader-seeking case, QuitarBazoka,
    /// QuitarBazokaIA or OnDisable. Arcade launchers aim from the launcher in the 3D camera and
    /// from the screen otherwise; other launchers aim only with the default camera.
    /// </summary>
    IEnumerator ComprobarBlanco()
    {
        //Realizamos Raycast en la posicion y rotacion del bazoka del player y guardamos en hit la posición donde colisiona
        RaycastHit hit = new RaycastHit();

        while (true)
        {
            //Si Estamos lanzando con los botones no ejecutamos esta corrutina
            if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
            {
                // During button throws this only delays to the end of the frame, and the pass then
                // continues. ApuntarDesdeBazoka returns early in that state, while
                // ApuntarDesdePantalla still casts.
                yield return esperaAlFinalDelFrame;
            }
            //Personaje de la recreativa
            if (deRecreativa)
            {
                //En camara3d, cuando el player cambia de camara nos apuntamos con la camara en relacion al zepelin
                if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
                {
                    ApuntarDesdeBazoka(hit);
                }
                else
                {
                    ApuntarDesdePantalla(hit);
                }
            }
            else //Si no estamos en la recreativa nos apuntamos siempre en referencia a la Flecha
            {
                // Outside the arcade, a non-default camera skips aiming and checks again next
                // frame instead of after 0.1 s.
                if (GameManager.instance.tipoCamara != default(GameManager.TipoCamara))
                {
                    yield return null;
                    continue;
                }
                ApuntarDesdeBazoka(hit);
            }
            yield return tiempoRefresco;
        }
    }
    WaitForEndOfFrame esperaAlFinalDelFrame = new WaitForEndOfFrame();
    /// <summary>
    /// Duration of the recoil nudge in QuitarBazoka.
    /// </summary>
    WaitForSeconds espera1 = WaitsForCorutines.dameEspera(0.05f);
    /// <summary>
    /// Delay after the recoil before the hand powerup is reset.
    /// </summary>
    WaitForSeconds espera2 = WaitsForCorutines.dameEspera(0.5f);
    /// <summary>
    /// Handle of CorrutinaDispararIA; null when no AI volley is running.
    /// </summary>
    Coroutine corDispararIA = null;
    /// <summary>
    /// Post-fire teardown. It blocks further launches, returns tipo to bazoka at once and stops
    /// aiming. It nudges the parent 0.01 units along its negative right axis for 0.05 s, then after
    /// 0.5 s more resets the hand powerup and, for player launchers, forgets all three targets and
    /// markers.
    /// </summary>
    IEnumerator QuitarBazoka()
    {
        puedeLanzar = false;
        tipo = Powerup.TipoPowerup.bazoka;
        if (corrutinaApuntar != null)
        {
            // The stopped handle stays non-null until OnEnable or OnDisable clears it, so Update
            // does not restart aiming in the meantime.
            StopCoroutine(corrutinaApuntar);
        }
        transform.parent.localPosition -= transform.parent.right.normalized * 0.01f;
        yield return espera1;
        transform.parent.localPosition += transform.parent.right.normalized * 0.01f;
        yield return espera2;

        if (colisionesCoche)
        {
            colisionesCoche.ResetearPowerupEnMano();
        }
        //desactivamos dependiendo que tipo de Bazoka
        if (deJugador)
        {
            for (int i = 0; i < 3; i++)
            {
                cocheTarget[i] = null;
                indicadorCoche[i] = null;
            }
        }
    }
    /// <summary>
    /// Starts one AI volley at a time. The this != null check uses Unity's overloaded equality,
    /// which treats a destroyed component as null.
    /// </summary>
    public void DispararIA()
    {
        if (this != null && corDispararIA == null)
        {
            corDispararIA = StartCoroutine(CorrutinaDispararIA());
        }
    }

    WaitForSeconds esperaParaInstanciarMisiles = WaitsForCorutines.dameEspera(0.1f);
    /// <summary>
    /// AI volley: one missile for slot 0, or for the three-round type one per slot, 0.1 s apart,
    /// clearing each slot after sending. Three slots give three events and 0.3 s of waits before
    /// the handle is cleared.
    /// </summary>
    IEnumerator CorrutinaDispararIA()
    {
        for (int inicio_ia = 0; inicio_ia < cocheTarget.Length; inicio_ia++)
        {
            // -11 is the id sent for an empty slot; a slot that is set needs a PhotonView.
            int id_ia = -11;
            if (cocheTarget[inicio_ia])
            {
                id_ia = cocheTarget[inicio_ia].GetComponent<PhotonView>().viewID;
            }

            // This heading is replaced on the next line; the launch uses the car's yaw turned by
            // the pilot's throw direction.
            Quaternion parentTransformIARotationFix = Quaternion.LookRotation(this.transform.parent.forward);

            //Saco la rotación en Y
            parentTransformIARotationFix = Quaternion.Euler(Vector3.up * colisionesCoche.transform.eulerAngles.y);
            switch (colisionesCoche.configKart.piloto.direccionLanzamiento)
            {
                case AnimacionesPiloto.DireccionLanzamientoPwUp.izda:
                    parentTransformIARotationFix *= Quaternion.Euler(Vector3.up * -90);
                    break;
                case AnimacionesPiloto.DireccionLanzamientoPwUp.dcha:
                    parentTransformIARotationFix *= Quaternion.Euler(Vector3.up * 90);
                    break;
                case AnimacionesPiloto.DireccionLanzamientoPwUp.atras:
                    parentTransformIARotationFix *= Quaternion.Euler(Vector3.up * 180);
                    break;
            }
            // Unlike Disparar, the spawn point here has no velocity lead.
            colisionesCoche.m_cochePhoton.EnviarEventoMisil(id_ia, tipo, misilPos.position, parentTransformIARotationFix);

            efectoDisparo.Play();
            // Other types stop after the first missile and leave slot 0 set.
            if (tipo != Powerup.TipoPowerup.bazokaPocionmini)
            {
                break;
            }
            cocheTarget[inicio_ia] = null;
            yield return esperaParaInstanciarMisiles;
        }
        corDispararIA = null;
    }

    /// <summary>
    /// AI teardown: checks every 0.1 s until the volley has finished so no missile is cut off, then
    /// does QuitarBazoka's reset without the recoil or the clearing of targets.
    /// </summary>
    public IEnumerator QuitarBazokaIA()
    {

        while (corDispararIA != null)
        {
            yield return esperaParaInstanciarMisiles;
        }
        puedeLanzar = false;
        tipo = Powerup.TipoPowerup.bazoka;
        if (corrutinaApuntar != null)
        {
            StopCoroutine(corrutinaApuntar);
        }

        //desactivamos dependiendo que tipo de Powerup
        if (colisionesCoche)
        {
            colisionesCoche.ResetearPowerupEnMano();
        }

    }

    /// <summary>
    /// Starts a fresh use: clears both fired flags and the aiming handle so Update can start aiming
    /// again, makes sure the arrays have three slots, shows the current countdown value and runs
    /// Activar.
    /// </summary>
    private void OnEnable()
    {
        yaHaDisparadoAlPrimero = false;
        yaHeDisparado = false;

        // A handle left by QuitarBazoka, or by an early OnDisable return, would otherwise stop
        // Update from starting aiming.
        corrutinaApuntar = null;

        if (indicadorCoche.Length == 0)
        {
            indicadorCoche = new Transform[3];
        }
        if (cocheTarget.Length == 0)
        {
            cocheTarget = new GameObject[3];
        }
        // Shows 3 after a normal OnDisable reset.
        indicadorCuentaAtras.text = indiceIndicadorCuentaAtras.ToString();
        Activar();
    }

    /// <summary>
    /// Whether the automatic-launch timer in Update has started.
    /// </summary>
    bool tiempoSeteado = false;

    /// <summary>
    /// Resets the launcher for its next use. When this is not an AI car and the player's car is
    /// fusing, only yaHeDisparado is cleared and everything else, targets and markers included, is
    /// kept.
    /// </summary>
    private void OnDisable()
    {
        yaHeDisparado = false;

        if (colisionesCoche != null)
        {
            if (!colisionesCoche.bEsUnCocheDeLaIA && GameManager.instance.configKartJugador.miColisionesCoche.fusionando)
            {
                return;
            }
        }

        tipo = Powerup.TipoPowerup.bazoka;
        indiceIndicadorCuentaAtras = 3;
        indicadorCuentaAtras.gameObject.SetActive(false);
        indicador.gameObject.SetActive(true);
        tiempoSeteado = false;
        tiempoLanzamientoAutomaticoSegunTipo = 2;
        // Player launchers also drop the hand and launch flags, stop aiming, reset the round count
        // and slot index, and hide and forget their markers. The cars stay in cocheTarget.
        if (deJugador)
        {
            enLaMano = false;
            puedeLanzar = false;
            if (corrutinaApuntar != null)
            {
                StopCoroutine(corrutinaApuntar);
            }
            corrutinaApuntar = null;
            if (cocheTarget.Length != 0)
            {
                currentIndexIndicadorCoche = 0;
                numBalas = 0;
            }

            for (int i = 0; i < 3; i++)
            {
                if (indicadorCoche[i] != null)
                {
                    indicadorCoche[i].gameObject.SetActive(false);
                    indicadorCoche[i] = null;
                }
            }
        }
        // Shared reset: the one-time flags, indicator colours and auto-fire handle, so the next
        // enable can pick a leader, switch to three indicators and start auto-fire again.
        haEntradoEnPrimero = false;
        primeraVezMultiple = true;
        indicador.gameObject.SetActive(true);
        indicador.color = Color.red;
        for (int i = 0; i < 3; i++)
        {
            indicadores[i].gameObject.SetActive(false);
            indicadores[i].color = Color.red;
        }
        tiempoLanzamientoAlPrimero = 0;
        blancoEncontradoPorLoQueDispara = null;
    }
    /// <summary>
    /// Set when the leader countdown reaches 0; stops further countdown steps until OnEnable.
    /// </summary>
    bool yaHaDisparadoAlPrimero = false;
    /// <summary>
    /// Set after a firing call; DispararAlEnemigoElegido does nothing while it is true.
    /// </summary>
    bool yaHeDisparado = false;
}
