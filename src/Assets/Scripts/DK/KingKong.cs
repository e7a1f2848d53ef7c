/*
 * Drives a giant ape hazard that rises out of the track, sweeps its aim between two limit points
 * while its animator throws a fixed number of pooled objects, then sinks and hides again. Start
 * waits for circuit initialisation, reads which Kong variants this race uses from PartidaSync or
 * the debug override, and pre-builds a pool of inactive objects for each variant. Activar picks a
 * pool and the matching hand-held model, and Update walks the hidden, rising, throwing and sinking
 * states using the shared t phase. Animation events, forwarded by LanzadorBarril, call
 * IniciaLanzar, ModeloEncendido, AccionLanzar and ComprobarObjetos. AccionLanzar starts a
 * coroutine that flies each object from the hand to helperLanzador and then releases it with
 * physics. ComprobarObjetos ends the volley.
 */
using System.Collections;
using UnityEngine;

public class KingKong : MonoBehaviour {
    public GameObject barrilPrefab;
    /// <summary>
    /// First child of this transform; it holds the Animator and is active only while the ape is
    /// out. It is hidden again when the sink finishes or when Activar turns away a repeated type.
    /// </summary>
    GameObject objetoKong;
    /// <summary>
    /// Throws made in the current appearance. AccionLanzar increments it before starting the
    /// flight, so objetosLanzados - 1 is the pool slot being thrown. Activar and ComprobarObjetos
    /// reset it to 0.
    /// </summary>
    public int objetosLanzados;
    /// <summary>
    /// Ends of the aiming sweep; Update lerps helperLanzador from posInicio to posFinal and swaps
    /// the two ends each time t reaches 1.
    /// </summary>
    Vector3 posInicio;
    Vector3 posFinal;
    /// <summary>
    /// Shared phase from 0 to 1. It times the rise and the sink in Update; while throwing it is the
    /// sweep position, advanced only by AccionLanzar in steps of 0.5.
    /// </summary>
    float t;
    public bool activo;
    Animator m_animator;
    /// <summary>
    /// Aim target: the ape turns to face it, and each thrown object flies to its position, plus a
    /// per-type height offset, before being released.
    /// </summary>
    public Transform helperLanzador;
    /// <summary>
    /// One end of the sweep; its forward vector is also the launch direction for every thrown type.
    /// </summary>
    public Transform limiteLanzamientoDerecha;
    public Transform limiteLanzamientoIzquierda;
    /// <summary>
    /// Pose that pooled objects copy at creation, and the start point of each flight except
    /// billiard balls, which use their model's pose.
    /// </summary>
    public Transform mano;
    float ultimaVezLanzado;
    /// <summary>
    /// Its hayUnoActivo and enemigoASalir are cleared whenever the sink finishes or Activar turns
    /// away a repeated type.
    /// </summary>
    [HideInInspector]
    public TrampasPistas activador;
    /// <summary>
    /// Local y of the ape while hidden; the rise lerps from here to local zero and the sink lerps
    /// back.
    /// </summary>
    const float alturaEscondido = -100;
    const float alturaLanzando = 0;
    /// <summary>
    /// Makes the emergence cry play once per appearance; Activar clears it.
    /// </summary>
    bool monoHaChillado;
    AudioSource aS;
    //Array de objetos que puede tener o no dependiendo de la ronda..
    public GameObject[] barriles;
    /// <summary>
    /// Like barriles, each pool is allocated in Start only if its variant is active this race, with
    /// objetosLanzadosTotales + 1 slots (maxGallinas for chickens), and is then filled by
    /// InstanciarObjetos.
    /// </summary>
    public GameObject[] platanos;
    public GameObject[] ruedas;
    public GameObject[] gallinas;
    public GameObject[] hielos;
    public GameObject[] bolasBillar;
    //instancia si es o no necesario de los objetos lanzables, seran los que se lancen
    public int objetosLanzadosTotales = 5;
    /// <summary>
    /// Throw limit and pool size for chickens.
    /// </summary>
    int maxGallinas = 3;
    /// <summary>
    /// Sweep direction flag, flipped each time t completes a pass.
    /// </summary>
    bool voyALaDerecha = true;
    /// <summary>
    /// Group holding the hand-held models; AccionLanzar hides it at release and ModeloEncendido
    /// shows it again.
    /// </summary>
    public GameObject grupoObjetosALaznar;
    /// <summary>
    /// Hand-held models, one per type; Activar leaves only the one for the chosen type active.
    /// </summary>
    public GameObject modeloLanzamientoBarril;
    public GameObject modeloLanzamientoPlatano;
    public GameObject modeloLanzamientoRueda;
    public GameObject modeloLanzamientoGallina;
    public GameObject modeloLanzamientoHielo;
    public GameObject modeloLanzamientobolaBillar;

    /// <summary>
    /// Points to the pool of the type chosen in Activar; LerpObjetoALanzar takes each thrown object
    /// from it.
    /// </summary>
    GameObject[] objetoQueLanza;

    estadosKong estadoActual;

    /// <summary>
    /// Shuffled order of 0..objetosLanzadosTotales-1. Ball i keeps only mesh bolasIndex[i %
    /// objetosLanzadosTotales], and the hand-held model uses the same table, so held and thrown
    /// balls match for a throw count when the model has objetosLanzadosTotales children.
    /// </summary>
    int[] bolasIndex;
    /// <summary>
    /// Children of the billiard model reordered through bolasIndex; IniciaLanzar shows one at a
    /// time.
    /// </summary>
    Transform[] hijosModeloBolaBillar;

    /// <summary>
    /// Update walks these in order: escondido stays below ground, saliendo rises, lanzando sweeps
    /// and throws, bajando sinks, then back to escondido.
    /// </summary>
    enum estadosKong {  
        escondido,
        saliendo,
        lanzando,
        bajando
    }

    /// <summary>
    /// Which variants this race uses; set in Start and read by InstanciarObjetos to decide which
    /// pools to build.
    /// </summary>
    bool hayBarriles,hayPlatanos, hayRuedas, hayGallinas,hayHielos,hayBolasBillar;
    /// <summary>
    /// One flag per TipoDeMono value (six entries), set when that type first comes out.
    /// </summary>
    bool[] monosSalidos;

    /// <summary>
    /// Its integer value indexes monosSalidos, so the enum order and that array's size of 6 must
    /// stay in step.
    /// </summary>
    public enum TipoDeMono {
        Barriles, Ruedas, Platanos, Gallinas,Hielo,bolasBillar
    }

    /// <summary>
    /// Swaps each position with index RoundToInt(r * 10), where r is
    /// PartidaSync.instance.randomOnlineEntre0y1, using 0 when that index is past the end. With
    /// five entries, r = 0.32 swaps with index 3, and r = 0.7 gives 7, so it swaps with 0. The
    /// order comes from PartidaSync rather than UnityEngine.Random.
    /// </summary>
    void Shuffle(int[] decklist) {
        for (int obj = 0; obj < decklist.Length; obj++) {
            var newPos = Mathf.RoundToInt(PartidaSync.instance.randomOnlineEntre0y1 * 10);
            if (newPos > (decklist.Length - 1))
                newPos = 0;
            var temp = decklist[newPos];
            decklist[newPos] = decklist[obj];
            decklist[obj] = temp;
        }
    }
    /// <summary>
    /// Runs as a coroutine: it hides the ape, then polls every half second until GameManager
    /// reports the circuit initialised. Only after that does it read the race's variants and build
    /// the pools.
    /// </summary>
    IEnumerator Start() {
        monosSalidos = new bool[6];
        estadoActual = estadosKong.escondido;
        // Start below ground at the hidden height.
        transform.localPosition = Vector3.up * alturaEscondido;
        m_animator = transform.GetChild(0).GetComponent<Animator>();
        objetoKong = transform.GetChild(0).gameObject;
        objetoKong.SetActive(false);
        
        while (!GameManager.instance.inicializacionCircuitoOK) {
            yield return WaitsForCorutines.dameEspera(0.5f);
        }
        
        // Every Kong variant listed for this race turns on its pool, so several can be on at once.
        for (int i = 0; i < PartidaSync.instance.randomsBichosRarosVueltas.Length; i++) {
            if (PartidaSync.instance.randomsBichosRarosVueltas[i] == TrampasPistas.Especiales.KongBarriles) {
                hayBarriles = true;
            }else if (PartidaSync.instance.randomsBichosRarosVueltas[i] == TrampasPistas.Especiales.KongBolasBillar) {
                hayBolasBillar = true;
            } else if (PartidaSync.instance.randomsBichosRarosVueltas[i] == TrampasPistas.Especiales.KongGallinas) {
                hayGallinas = true;
            }else if (PartidaSync.instance.randomsBichosRarosVueltas[i] == TrampasPistas.Especiales.KongHielo) {
                hayHielos = true;
            } else if (PartidaSync.instance.randomsBichosRarosVueltas[i] == TrampasPistas.Especiales.KongPlatanos) {
                hayPlatanos = true;
            } else if (PartidaSync.instance.randomsBichosRarosVueltas[i] == TrampasPistas.Especiales.KongRuedas) {
                hayRuedas = true;
            }
        }
        //Esto es para cuando quieres probar en local los bichos raros, porque no se cogera el random de PartidaSync
        // Forzará a que salgan ese bicho

        if (Debugs.kForzarEnemigo != TrampasPistas.Especiales.ninguno) {
            // The debug override adds one variant on top of those from PartidaSync; it never
            // clears any.
            if (Debugs.kForzarEnemigo == TrampasPistas.Especiales.KongBarriles) {
                hayBarriles = true;
            } else if (Debugs.kForzarEnemigo == TrampasPistas.Especiales.KongBolasBillar) {
                hayBolasBillar = true;
            } else if (Debugs.kForzarEnemigo == TrampasPistas.Especiales.KongGallinas) {
                hayGallinas = true;
            } else if (Debugs.kForzarEnemigo == TrampasPistas.Especiales.KongHielo) {
                hayHielos = true;
            } else if (Debugs.kForzarEnemigo == TrampasPistas.Especiales.KongPlatanos) {
                hayPlatanos = true;
            } else if (Debugs.kForzarEnemigo == TrampasPistas.Especiales.KongRuedas) {
                hayRuedas = true;
            }
        }
        
        //Si está activo, le damos al array size correspondiente por los objetos que va a lanzar
        if (hayBarriles) {
            // One slot more than the throw limit.
            barriles = new GameObject[objetosLanzadosTotales+1];
        }
        
        if (hayPlatanos) {
            platanos = new GameObject[objetosLanzadosTotales+1];
        }

        if (hayRuedas) {
            ruedas = new GameObject[objetosLanzadosTotales+1];
            // Per wheel, color and llanta record which color and rim parts of the hand-held model
            // match that wheel.
            color = new GameObject[objetosLanzadosTotales+1];
            llanta = new GameObject[objetosLanzadosTotales+1];
        }
        if (hayGallinas) {
            gallinas = new GameObject[maxGallinas];
        }
        if (hayHielos) {
            hielos = new GameObject[objetosLanzadosTotales + 1];
        }
        if (hayBolasBillar) {
            bolasBillar = new GameObject[objetosLanzadosTotales+1];
            // Fill 0..objetosLanzadosTotales-1 in order, then shuffle.
            bolasIndex = new int[objetosLanzadosTotales];
            for (int obj = 0; obj < objetosLanzadosTotales; obj++) {
                bolasIndex[obj] = obj;
            }
            Shuffle(bolasIndex);

            hijosModeloBolaBillar = new Transform[modeloLanzamientobolaBillar.transform.childCount];
            for (int obj = 0; obj < modeloLanzamientobolaBillar.transform.childCount; obj++) {
                // The modulo wraps when the model has more children than objetosLanzadosTotales.
                hijosModeloBolaBillar[obj] = modeloLanzamientobolaBillar.transform.GetChild(bolasIndex[obj%objetosLanzadosTotales]);
            }
            
        }

        //Y luego le instanciamos los prefabs
        InstanciarObjetos();

        // Settings for the throw sounds played through aS in AccionLanzar: linear falloff between
        // 50 and 200 units.
        aS = GetComponent<AudioSource>();
        aS.dopplerLevel = 1;
        aS.spread = 90;
        aS.rolloffMode = AudioRolloffMode.Linear;
        aS.minDistance = 50;
        aS.maxDistance = 200;

    }

    /// <summary>
    /// Fills pool indices 0..objetosLanzadosTotales of every active variant with an inactive object
    /// from the asset bundle; chickens are filled only below maxGallinas. Objects with rigidbodies
    /// start kinematic with continuous dynamic collision, so they stay put until a flight releases
    /// them.
    /// </summary>
    void InstanciarObjetos() {

        for (int i = 0; i < objetosLanzadosTotales + 1; i++) {
            if (hayBarriles) {
                barriles[i] = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "BarrelGO");
                Rigidbody objRigid = barriles[i].GetComponent<Rigidbody>();
                objRigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                objRigid.isKinematic = true;
                barriles[i].SetActive(false);
                barriles[i].transform.position = Vector3.zero;
                barriles[i].transform.rotation = mano.rotation;
                barriles[i].transform.localScale = mano.localScale;
            }
            if (hayPlatanos) {

                platanos[i] = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas","PlatanoEntero");
                Rigidbody objRigid = platanos[i].GetComponent<Rigidbody>();
                objRigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                objRigid.isKinematic = true;
                platanos[i].SetActive(false);
                platanos[i].transform.position = Vector3.zero;
                platanos[i].transform.rotation = mano.rotation;
                platanos[i].transform.localScale = mano.localScale;
            }
            if (hayRuedas) {
                ruedas[i] = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas"
                    ,"RuedaMono");
                Rigidbody objRigid = ruedas[i].GetComponent<Rigidbody>();
                objRigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                objRigid.isKinematic = true;
                ruedas[i].SetActive(false);
                ruedas[i].transform.position = Vector3.zero;
                ruedas[i].transform.rotation = mano.rotation;
                ruedas[i].transform.localScale = mano.localScale;

                
                // The wheel's first child holds color variants under child 1 and rims under child
                // 2. One of each is picked with UnityEngine.Random, and the rest are destroyed.
                Transform tr = ruedas[i].transform.GetChild(0);
                llantasCol = tr.GetChild(1).GetComponentsInChildren<MeshRenderer>();
                int col = Random.Range(0, llantasCol.Length);

                for (int g = 0; g < llantasCol.Length; g++) {
                    if (col != g) {
                        Destroy(llantasCol[g].gameObject);
                    }
                }

                Transform aros = tr.GetChild(2);
                llantas = new MeshRenderer[aros.childCount];
                int aro = Random.Range(0, llantas.Length);
                for (int g = 0; g < llantas.Length; g++) {
                    llantas[g] = aros.GetChild(g).GetComponent<MeshRenderer>();
                }
                for (int g = 0; g < llantas.Length; g++) {
                    if (aro != g) {
                        Destroy(llantas[g].gameObject);
                    }
                }

                // Reads the same children on the hand-held wheel model and stores the picked ones
                // for wheel i. After the loop, llantasCol and llantas hold this model's renderers,
                // which IniciaLanzar relies on.
                tr = modeloLanzamientoRueda.transform.GetChild(0);
                llantasCol = tr.GetChild(1).GetComponentsInChildren<MeshRenderer>();
                llantas = tr.GetChild(2).GetComponentsInChildren<MeshRenderer>();
                color[i] = llantasCol[col].gameObject;
                llanta[i] = llantas[aro].gameObject;
            }
            if (hayGallinas && i < maxGallinas) {
                gallinas[i] = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas","gallina");
                gallinas[i].SetActive(false);
                gallinas[i].transform.position = Vector3.zero;
                gallinas[i].transform.rotation = mano.rotation;
                gallinas[i].transform.localScale = mano.localScale;

                ColliderAtaquePowerup col = gallinas[i].GetComponentInChildren<ColliderAtaquePowerup>();
                // Chickens and ice get idPhotonLanzador -20; chickens are also flagged with
                // soyDeEfectoEspecialDeCircuito.
                col.idPhotonLanzador = -20;
                col.soyDeEfectoEspecialDeCircuito = true;
                // Sets Coger on the pooled chicken's animator before it is ever thrown.
                gallinas[i].transform.GetChild(0).GetComponent<Animator>().SetBool("Coger", true);
            }
            if (hayHielos) {
                hielos[i] = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "prefabHielo");
                Rigidbody objRigid = hielos[i].GetComponent<Rigidbody>();
                objRigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                objRigid.isKinematic = true;
                hielos[i].SetActive(false);
                hielos[i].transform.position = Vector3.zero;
                hielos[i].transform.rotation = mano.rotation;
                hielos[i].transform.localScale = mano.localScale;
                hielos[i].GetComponentInChildren<ColliderAtaquePowerup>().idPhotonLanzador = -20;
            }
            if (hayBolasBillar) {
                bolasBillar[i] = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "BolaBillar");
                Rigidbody objRigid = bolasBillar[i].GetComponent<Rigidbody>();
                objRigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                objRigid.isKinematic = true;
                bolasBillar[i].SetActive(false);

                // Billiard balls take the pose of their hand-held model instead of the hand.
                bolasBillar[i].transform.position = modeloLanzamientobolaBillar.transform.position;
                bolasBillar[i].transform.rotation = modeloLanzamientobolaBillar.transform.rotation;
                bolasBillar[i].transform.localScale = modeloLanzamientobolaBillar.transform.localScale;

                // Keeps only the mesh at index bolasIndex[i % objetosLanzadosTotales]; with five
                // throws, ball 5 wraps back to bolasIndex[0].
                MeshRenderer[] meshes = bolasBillar[i].transform.GetComponentsInChildren<MeshRenderer>();
                for (int o = 0; o < meshes.Length; o++) {
                    if (o != bolasIndex[i%objetosLanzadosTotales]) {
                        Destroy(meshes[o].gameObject);
                    }
                }
            }
        }

    }
    /// <summary>
    /// Per pooled wheel, the hand-held model's rim (llanta) and color (color) objects that match
    /// it; IniciaLanzar shows them by throw count.
    /// </summary>
    GameObject[] llanta;
    GameObject[] color;
    /// <summary>
    /// Scratch lists reused in InstanciarObjetos; afterwards they hold the hand-held wheel model's
    /// color and rim renderers.
    /// </summary>
    MeshRenderer[] llantasCol;
    MeshRenderer[] llantas;
    /// <summary>
    /// Type chosen by the last Activar that went ahead; read by the animation callbacks and the
    /// flight coroutine.
    /// </summary>
    TipoDeMono tipo;

    /// <summary>
    /// Starts an appearance of the given type: it picks the matching hand-held model and pool,
    /// marks the type as used, shows the ape and sets it rising. Only the first call per type does
    /// this.
    /// </summary>
    [ContextMenu("Activar")]
    public void Activar(TipoDeMono _tipo) {
        // A type that has already come out does not come out again. The same cleanup as the end of
        // the sink is applied, and the method returns.
        if (monosSalidos[(int)_tipo] == true) {
            t = 0;
            objetoKong.SetActive(false);
            estadoActual = estadosKong.escondido;
            activo = false;
            activador.hayUnoActivo = false;
            activador.enemigoASalir = TrampasPistas.Especiales.ninguno;
            return;
        }
        
        m_animator.enabled = true;
        
        // contBolas restarts so the hand-held sequence begins at its first entry.
        contBolas = 0;
        estadoActual = estadosKong.saliendo;
        tipo = _tipo;
        // Exactly one hand-held model is left active.
        switch (tipo) {
            case TipoDeMono.Barriles:
                modeloLanzamientoBarril.SetActive(true);
                modeloLanzamientoPlatano.SetActive(false);
                modeloLanzamientoRueda.SetActive(false);
                modeloLanzamientoGallina.SetActive(false);
                modeloLanzamientobolaBillar.SetActive(false);
                modeloLanzamientoHielo.SetActive(false);
                objetoQueLanza = barriles;
                break;
            case TipoDeMono.Platanos:
                modeloLanzamientoBarril.SetActive(false);
                modeloLanzamientoPlatano.SetActive(true);
                modeloLanzamientoRueda.SetActive(false);
                modeloLanzamientoGallina.SetActive(false);
                modeloLanzamientoHielo.SetActive(false);
                modeloLanzamientobolaBillar.SetActive(false);
                objetoQueLanza = platanos;
                break;
            case TipoDeMono.Ruedas:
                modeloLanzamientoBarril.SetActive(false);
                modeloLanzamientoPlatano.SetActive(false);
                modeloLanzamientoRueda.SetActive(true);
                modeloLanzamientoGallina.SetActive(false);
                modeloLanzamientoHielo.SetActive(false);
                modeloLanzamientobolaBillar.SetActive(false);
                objetoQueLanza = ruedas;
                break;
            case TipoDeMono.Gallinas:
                modeloLanzamientoBarril.SetActive(false);
                modeloLanzamientoPlatano.SetActive(false);
                modeloLanzamientoRueda.SetActive(false);
                modeloLanzamientoGallina.SetActive(true);
                modeloLanzamientoHielo.SetActive(false);
                modeloLanzamientobolaBillar.SetActive(false);
                objetoQueLanza = gallinas;
                break;
            case TipoDeMono.Hielo:
                modeloLanzamientoBarril.SetActive(false);
                modeloLanzamientoPlatano.SetActive(false);
                modeloLanzamientoRueda.SetActive(false);
                modeloLanzamientoGallina.SetActive(false);
                modeloLanzamientoHielo.SetActive(true);
                modeloLanzamientobolaBillar.SetActive(false);
                objetoQueLanza = hielos;
                break;
            case TipoDeMono.bolasBillar:
                modeloLanzamientoBarril.SetActive(false);
                modeloLanzamientoPlatano.SetActive(false);
                modeloLanzamientoRueda.SetActive(false);
                modeloLanzamientoGallina.SetActive(false);
                modeloLanzamientoHielo.SetActive(false);
                modeloLanzamientobolaBillar.SetActive(true);
                objetoQueLanza = bolasBillar;
                break;
        }

        // Marked after the switch, so the early return above fires from the second call for this
        // type on.
        monosSalidos[(int)_tipo] = true;

        monoHaChillado = false;
        objetosLanzados = 0;
        objetoKong.SetActive(true);
        // Update raises the ape while the state is saliendo, alongside the animator's Salir
        // trigger.
        m_animator.SetTrigger("Salir");
        activo = true;

    }

    /// <summary>
    /// Stops the start-up wait and any flight or delay coroutines still running.
    /// </summary>
    private void OnDestroy() {
        StopAllCoroutines();
    }

    /// <summary>
    /// Handle of the current flight coroutine, cleared when it finishes; ComprobarObjetos and
    /// OnDisable stop it if it is still running.
    /// </summary>
    Coroutine lerp;
    /// <summary>
    /// Throws shown on the hand-held model in this appearance; reset in Activar.
    /// </summary>
    int contBolas = 0;
    public float tiempoEntreLanzamientos = 2;
    /// <summary>
    /// Multiplier for the wheel aim deviation; it grows with every wheel throw and is never reset.
    /// </summary>
    int iteracion = 1;
    /// <summary>
    /// Flies the pooled object for the current throw from the hand to helperLanzador over half a
    /// second, since t grows by twice deltaTime, and shrinks it on the way. It then releases the
    /// object: physics objects get an impulse and chickens are sent to attack.
    /// </summary>
    IEnumerator LerpObjetoALanzar() {
        // If the pool is too short for slot objetosLanzados - 1, the flight ends before anything
        // is shown.
        if (objetoQueLanza == null || objetoQueLanza.Length <= objetosLanzados-1) {
            yield break;
        }
        GameObject objetoInstance = objetoQueLanza[objetosLanzados - 1];
        Rigidbody objetoRigid = objetoQueLanza[objetosLanzados-1].GetComponent<Rigidbody>();
        objetoInstance.SetActive(true);
        
        if (tipo != TipoDeMono.bolasBillar) {
            objetoInstance.transform.position = mano.transform.position;
            objetoInstance.transform.rotation = mano.transform.rotation;
            // Fixed start scale, matching the start of the default scale lerp below.
            objetoInstance.transform.localScale = Vector3.one * 14.22f;
        } else {
            objetoInstance.transform.position = modeloLanzamientobolaBillar.transform.position;
            objetoInstance.transform.rotation = modeloLanzamientobolaBillar.transform.rotation;
            objetoInstance.transform.localScale = modeloLanzamientobolaBillar.transform.localScale;
        }
        // Local t, separate from the field that drives the sweep.
        float t = 0;
        Vector3 posiInicial = objetoInstance.transform.position;
        Vector3 posiFinal = helperLanzador.transform.position;

        Vector3 rotacionInicial = objetoInstance.transform.eulerAngles;
        Vector3 rotacionFinal = Vector3.zero;
        Vector3 escalaInicial = objetoInstance.transform.localScale;
        Vector3 escalaFinal = Vector3.zero;
        // Wheels and ice end 1.2 above the helper, chickens 1.2 below, and billiard balls 2 above.
        // Wheel and ice rotations start and end on their model's angles, so they do not turn in
        // flight.
        if (tipo == TipoDeMono.Ruedas) {
            posiFinal.y += 1.2f;
            rotacionInicial = modeloLanzamientoRueda.transform.eulerAngles;
            rotacionFinal = rotacionInicial;
        } else if (tipo == TipoDeMono.Gallinas) {
            posiFinal.y -= 1.2f;
            // Chickens shrink from 100 to 8.1 (18 * 0.45) and ice from 134 to 8; the other types
            // use the fixed 14.22-to-1 lerp below.
            escalaInicial = Vector3.one * 100;
            escalaFinal = Vector3.one * 18 * 0.45f;
            objetoInstance.transform.LookAt(transform.forward);
        } else if (tipo == TipoDeMono.Hielo) {
            rotacionInicial = modeloLanzamientoHielo.transform.eulerAngles;
            rotacionFinal = rotacionInicial;
            posiFinal.y += 1.2f;
            escalaInicial = Vector3.one * 134;
            escalaFinal = Vector3.one * 8;
            MutacionHielo h = objetoInstance.GetComponentInChildren<MutacionHielo>();
            // The Recoger child is removed, MutacionHielo's own lerp is turned off, and
            // MutacionHielo and the attack collider both get hieloPocionmaxi.
            Destroy(objetoInstance.transform.Find("Recoger").gameObject);
            h.tipo = Powerup.TipoPowerup.hieloPocionmaxi;
            h.hacerLerp = false;
            ColliderAtaquePowerup collider = objetoInstance.GetComponentInChildren<ColliderAtaquePowerup>();
            collider.tipo = Powerup.TipoPowerup.hieloPocionmaxi;
        }else if (tipo == TipoDeMono.bolasBillar) {
            posiFinal.y += 2;
        }


        while (t < 1) {
            t += Time.deltaTime * 2;
            if (t > 1) {
                t = 1;
            }
            objetoInstance.transform.position = Vector3.Lerp(posiInicial, posiFinal, t);
            if(tipo == TipoDeMono.Gallinas || tipo == TipoDeMono.Hielo) {
                objetoInstance.transform.localScale = Vector3.Lerp(escalaInicial, escalaFinal, t);
            } else {
                objetoInstance.transform.localScale = Vector3.Lerp(Vector3.one * 14.22f, Vector3.one*1, t);
            }
            // Wheels keep only the yaw of their model; pitch and roll are zeroed each frame.
            if (tipo == TipoDeMono.Ruedas) {
                objetoInstance.transform.eulerAngles = Vector3.Lerp(rotacionInicial, rotacionFinal, t);
                Vector3 rot = rotacionInicial;
                rot.x = 0;
                rot.z = 0;
                rot.y = objetoInstance.transform.eulerAngles.y;
                objetoInstance.transform.eulerAngles = rot;
            }
            yield return null;
        }

        // The body stays kinematic during the flight so the lerp can move it, and it becomes
        // dynamic only once the flight ends.
        if (objetoRigid) {
            objetoRigid.collisionDetectionMode = CollisionDetectionMode.Discrete;
            objetoRigid.isKinematic = false;
        }

        // The impulse is added one frame after the body stops being kinematic.
        yield return null;

        if (tipo != TipoDeMono.Gallinas) {
            // Every impulse points along limiteLanzamientoDerecha.forward, wherever the sweep is:
            // 55 for ice, 9000 for wheels and 5000 for the rest.
            if (tipo == TipoDeMono.Hielo) {
                objetoRigid.AddForce(limiteLanzamientoDerecha.forward.normalized * 55, ForceMode.Impulse);
            }else if (tipo == TipoDeMono.Ruedas) {
                var rot = limiteLanzamientoDerecha.rotation;
                // Wheel deviation in degrees is (r * 10 * iteracion) % 50 - 25, which stays
                // between -25 and 25; for example, r = 0.37 and iteracion = 3 give 11.1 - 25 =
                // -13.9. The limit is turned only for this throw, and its rotation is restored
                // right after.
                var deviation = (PartidaSync.instance.randomOnlineEntre0y1*10 * iteracion) % 50 - 25;
                limiteLanzamientoDerecha.Rotate(Vector3.up, deviation);
                iteracion++;
                objetoRigid.AddForce(limiteLanzamientoDerecha.forward.normalized * 9000, ForceMode.Impulse);
                limiteLanzamientoDerecha.rotation = rot;
            } else {
                objetoRigid.AddForce(limiteLanzamientoDerecha.forward.normalized * 5000, ForceMode.Impulse);
            }
            
        } else {
            // Chickens get no impulse. GallinaLoca receives the direction and a start scale of
            // 10.8 (45 * 0.24), and then Atacar is called.
            GallinaLoca col = objetoInstance.GetComponent<GallinaLoca>();
            col.direccionAtaque = limiteLanzamientoDerecha.forward;
            col.instanciarObjetosPorMutacion = false;
            col.escalaInicio = 45 * 0.24f;
            objetoInstance.transform.LookAt(transform.forward);
            col.Atacar();
        }
        // Cleared so the stop calls skip a finished coroutine.
        lerp = null;
        
    }

    /// <summary>
    /// Runs from an animation event after a throw. Once the per-type limit is reached, it ends
    /// throwing, resets the count, cancels any flight in progress and starts the 2.5 second wait
    /// before sinking. Until then, chickens pause the throw animation for one second between
    /// throws.
    /// </summary>
    public void ComprobarObjetos() {
        int objetosAMirar = objetosLanzadosTotales;
        
        if (tipo == TipoDeMono.Gallinas) {
            objetosAMirar = maxGallinas;
        }
        
        if (objetosLanzados >= objetosAMirar) {
            m_animator.SetBool("LanzandoBarriles", false);
            objetosLanzados = 0;
            m_animator.SetTrigger("Salir");
            if (lerp != null) {
                StopCoroutine(lerp);
            } 
            StartCoroutine(EsperaParaSalir());

        } else {
            if (tipo == TipoDeMono.Gallinas) {
                m_animator.SetBool("LanzandoBarriles", false);
                StartCoroutine(EsperaLanzarGallina());
            }
        }
    }

    /// <summary>
    /// Turns the throw animation back on after one second; only chickens use it.
    /// </summary>
    IEnumerator EsperaLanzarGallina() {
        yield return WaitsForCorutines.dameEspera(1.0f);
        m_animator.SetBool("LanzandoBarriles", true);
    }

    /// <summary>
    /// Switches to bajando after 2.5 seconds; t is reset so the sink starts from ground level.
    /// </summary>
    IEnumerator EsperaParaSalir() {
        yield return WaitsForCorutines.dameEspera(2.5f);
        estadoActual = estadosKong.bajando;
        t = 0;
    }

    ///<summary>Invocado por el animator. <b>No llamar manualmente por código</b></summary>
    public void AccionLanzar() {
        // Runs from an animation event at release. It plays one of three throw sounds, numbered 1
        // to 3, because the integer Random.Range excludes its upper bound.
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(aS, "SonidoMonoLanzaBarril0"+Random.Range(1,4), 1,0,false);
        // The held model disappears as the real object takes over; ModeloEncendido shows it again.
        grupoObjetosALaznar.SetActive(false);
        int objetosAMirar = objetosLanzadosTotales;
        if (tipo == TipoDeMono.Gallinas) {
            objetosAMirar = maxGallinas;
        }
        // Each throw moves the sweep half its length, so two throws cover it end to end. From t =
        // 0, one throw aims at the midpoint (t = 0.5), and a second reaches t = 1, so Update swaps
        // the ends.
        t += 0.5f;
        // Throws past the per-type limit still move the sweep but launch nothing.
        if (objetosLanzados < objetosAMirar) {

            objetosLanzados++;
            // StartCoroutine needs the object to be active in the hierarchy.
            if (gameObject && gameObject.activeInHierarchy) {
                lerp = StartCoroutine(LerpObjetoALanzar());
            }
        }

    }

    /// <summary>
    /// Advances the lifecycle each frame; nothing happens while escondido.
    /// </summary>
    private void Update() {
        switch (estadoActual) {
            case estadosKong.saliendo:
                if (!monoHaChillado) {
                    monoHaChillado = true;
                    // A random cry out of four, numbered 1 to 4, played once as the rise starts.
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMonoGiganteSaleALaSuperficie"+Random.Range(1,5), 1,0,true);
                }
                if (t < 1) {

                    t += Time.deltaTime * 1;
                    if (t > 1) {
                        t = 1;
                    }
                    // Rises from the hidden height to local zero over one second.
                    transform.localPosition = Vector3.Lerp(Vector3.up * alturaEscondido, Vector3.zero, t);

                } else {
                    // Once risen, the sweep starts at the right limit heading left, and the throw
                    // animation begins.
                    t = 0;
                    posInicio = limiteLanzamientoDerecha.position;
                    posFinal = limiteLanzamientoIzquierda.position;
                    helperLanzador.position = posInicio;
                    estadoActual = estadosKong.lanzando;
                    ultimaVezLanzado = Time.time;
                    m_animator.SetBool("LanzandoBarriles", true);
                }
                break;

            case estadosKong.lanzando:
                // Update never advances t here; AccionLanzar does. At t = 0 the aim sits 15% along
                // the sweep rather than at its start.
                if (t < 1) {
                    //lanzando
                    helperLanzador.position = Vector3.Lerp(posInicio, posFinal, t == 0 ? 0.15f : t); 

                    // Faces the aim point, then keeps only the yaw so the ape does not tilt.
                    transform.LookAt(helperLanzador);
                    transform.localEulerAngles = Vector3.up * transform.localEulerAngles.y;
                }else {
                    //esperando
                    if (voyALaDerecha) {
                        // Swaps the sweep ends and resets t. Since voyALaDerecha starts true, the
                        // first pass runs right to left, the next left to right, and so on.
                        posFinal = limiteLanzamientoDerecha.position;
                        posInicio = limiteLanzamientoIzquierda.position;
                    } else {
                        posInicio = limiteLanzamientoDerecha.position;
                        posFinal = limiteLanzamientoIzquierda.position;
                    }
                    voyALaDerecha = !voyALaDerecha;

                    t = 0;

                }
                
                break;

            case estadosKong.bajando:
                if (t < 1) {

                    t += Time.deltaTime * 1;
                    if (t > 1) {
                        t = 1;
                    }
                    // Sinks over one second back to the hidden height, then hides the model and
                    // frees the activator.
                    transform.localPosition = Vector3.Lerp(Vector3.zero, Vector3.up * alturaEscondido, t);

                } else {
                    t = 0;
                    objetoKong.SetActive(false);
                    estadoActual = estadosKong.escondido;
                    activo = false;
                    activador.hayUnoActivo = false;
                    activador.enemigoASalir = TrampasPistas.Especiales.ninguno;
                }
                break;
        }
    }

    ///<summary>Función llamada desde el animator. <b>No llamar manualmente por código</b></summary>
    public void IniciaLanzar() {
        // Prepares the hand-held model before a throw by showing only the billiard ball, or the
        // wheel color and rim, that match the next pooled object, then advances contBolas. Other
        // types need nothing here.
        if (tipo == TipoDeMono.bolasBillar) {
            for (int i = 0; i < hijosModeloBolaBillar.Length; i++) {
                hijosModeloBolaBillar[i].gameObject.SetActive(false);
            }
            // Wraps by the number of model children.
            hijosModeloBolaBillar[contBolas % hijosModeloBolaBillar.Length].gameObject.SetActive(true);
            contBolas++;
        }else if (tipo == TipoDeMono.Ruedas) {
            for (int i = 0; i < llantas.Length; i++) {
                llantas[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < llantasCol.Length; i++) {
                llantasCol[i].gameObject.SetActive(false);
            }
            // Indexes color and llanta with contBolas directly, so contBolas must stay below their
            // length of objetosLanzadosTotales + 1.
            llanta[contBolas].SetActive(true);
            color[contBolas].SetActive(true);
            contBolas++;
        }

    }

    /// <summary>
    /// Shows the hand-held model group again and, for chickens, sets Coger on the held chicken's
    /// animator.
    /// </summary>
    public void ModeloEncendido() {
        grupoObjetosALaznar.SetActive(true);
        if (tipo == TipoDeMono.Gallinas) {
            modeloLanzamientoGallina.transform.GetChild(0).GetComponent<Animator>().SetBool("Coger", true);
        }
    }

    [ContextMenu("activar")]
    public void ActivarDesactivar(bool activar) {
        posInicio = Vector3.right;
        posFinal = Vector3.left;
    }

    /// <summary>
    /// Stops a flight coroutine that is still running when the component is disabled.
    /// </summary>
    private void OnDisable() {
        if (lerp != null) {
            StopCoroutine(lerp);
        }
    }
}
