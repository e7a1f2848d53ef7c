/*
 * A Tetris-piece thrower that rises out of the ground, throws a batch of pieces at points around a
 * collider, then sinks and destroys itself. Start preloads five inactive pieces from an asset
 * bundle, and Salir raises the thrower. After a pause, EmpezarAnimacion readies the next piece at
 * the spawn point and EmpezarLanzarAnimacion picks its target. AccionLanzar then runs
 * LanzarAnimacion, which flies the piece to the target, hands it to physics and calls
 * FinalAnimacion to queue the next piece or start hiding. siguiente, temp and piezaUnica carry
 * state between these steps, so EmpezarLanzarAnimacion must run before LanzarAnimacion.
 */
using UnityEngine;
using System.Collections;

public class CosacoTetris : MonoBehaviour {
    public int piezasLanzadas;

    private int piezasQueLanzoCadaVezQueSalgo = 5;

    public bool activo;
    public Transform posicionInstanciaPieza;
    public GameObject[] piezaTetrisPrefab;
    [HeaderAttribute("Sonidos: 0 al salir, 1 al esconderse, 2 al lanzar")]
    public AudioClip sonidoSalir;
    [HideInInspector]
    public TrampasPistas activador;
    [SpaceAttribute(1)]
    private AudioSource m_audioSource;
    private GameObject piezaTetris;
    private Rigidbody body;
    private Animation anim;
    public BoxCollider m_collider;
    public Renderer[] meshes;
    private const float alturaEscondido = -3;
    private const float alturaFuera = 0;
    private int currentPrefab = 0;
    private int ciclicoLanzar = 0;

    void ApagarEncenderMesh(bool encender) {
        foreach(Renderer re in meshes) {
            re.enabled = encender;
        }
    }

    GameObject[] piezas;
    int numPieza = 0;
    public bool MonoEnTestDrive = false;

    WaitForSeconds timeLanzaAnim = WaitsForCorutines.dameEspera(1f);
    WaitForSeconds timeFinAnim = WaitsForCorutines.dameEspera(3.6f);
    WaitForSeconds timeInicioAnim = WaitsForCorutines.dameEspera(1.0f);
	void Start () {
        piezasQueLanzoCadaVezQueSalgo = 5;
        m_audioSource = GetComponent<AudioSource>();
        // Linear rolloff keeps the exit sound at full volume within 50 units and fades it to
        // silence at 200.
        m_audioSource.dopplerLevel = 1f;//IMPORTANTE
        m_audioSource.spread = 90f;//IMPORTANTE
        m_audioSource.rolloffMode = AudioRolloffMode.Linear;//IMPORTANTE
        m_audioSource.minDistance = 50f;//IMPORTANTE
        m_audioSource.maxDistance = 200f;//IMPORTANTE
        anim = transform.GetChild(0).GetComponent<Animation>();
        // Replaces the 1-second field value, so each piece is readied 0.5 seconds after
        // EmpezarAnimacion starts.
        timeInicioAnim = WaitsForCorutines.dameEspera(0.5f);
        piezasLanzadas = 0;
        transform.localPosition = Vector3.up * alturaEscondido;
        string[] PiezasTetrisCodigo = { "TetrisPieza_I", "TetrisPieza_J", "TetrisPieza_L", "TetrisPieza_O", "TetrisPieza_S", "TetrisPieza_T", "TetrisPieza_Z" };
        piezas = new GameObject[piezasQueLanzoCadaVezQueSalgo];
        // Names are picked round-robin over the first piezaTetrisPrefab.Length of the seven names;
        // the prefab array is read only for its length. Example: with 3 prefabs, the five pieces
        // are I, J, L, I, J.
        for (int dd = 0; dd < piezasQueLanzoCadaVezQueSalgo; dd++) {
            int tipoPieza = currentPrefab;
            currentPrefab++;
            if (currentPrefab >= piezaTetrisPrefab.Length) {
                currentPrefab = 0;
            }

            piezas[dd] = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", PiezasTetrisCodigo[tipoPieza]);
            piezas[dd].transform.position = posicionInstanciaPieza.position;
            piezas[dd].transform.rotation = Quaternion.Euler(-90, 0, 0);

            // LanzarAnimacion re-enables this first child when the piece is thrown.
            piezas[dd].transform.GetChild(0).gameObject.SetActive(false);
            piezas[dd].SetActive(false);
        }
        currentPrefab = 0;

        ApagarEncenderMesh(false);
        posicionInstanciaPieza.transform.parent.localPosition = new Vector3(-0.744f, 0.113f, -0.192f);
        posicionInstanciaPieza.transform.parent.localEulerAngles = new Vector3(11.785f, 18.307f, -12.824f);

        if (MonoEnTestDrive) {
            posicionInstanciaPieza.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    [ContextMenu("salir")]
    public void Salir() {
        // Unity's overloaded null check fails on a destroyed component, so calling Salir after the
        // thrower has destroyed itself starts nothing.
        if (this != null) {
            StartCoroutine(SalirEsconderse(true));
        }
    }

    public void AccionLanzar() {
        StartCoroutine(LanzarAnimacion());
    }

    bool siguiente = true;
    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.1f);
    Coroutine final;
    IEnumerator EmpezarAnimacion() {
        yield return timeInicioAnim;
        float qq = 1f;
        anim["MonoLanzaPiezaTetris"].speed = qq;
        anim.Play();
        int qqway = currentPrefab;
        currentPrefab++;
        if (currentPrefab >= piezaTetrisPrefab.Length) {
            currentPrefab = 0;
        }

        piezas[numPieza].SetActive(true);
        piezas[numPieza].transform.position = posicionInstanciaPieza.position;

        // Parented and kinematic, the piece follows the spawn point until LanzarAnimacion detaches
        // it.
        piezas[numPieza].transform.SetParent(posicionInstanciaPieza);

        piezaTetris = piezas[numPieza];
        body = piezas[numPieza].GetComponent<Rigidbody>();
        body.isKinematic = true;
        body.mass = 50;
        // Polls every 0.1 seconds until the previous throw has set siguiente back to true and
        // final is null; only then is the target chosen and numPieza advanced.
        while (final != null || !siguiente) {
            yield return espera;
        }
            EmpezarLanzarAnimacion();
        numPieza++;
    }

    void EmpezarLanzarAnimacion() {
        string randomSonido;
        // A randomSonido of -1 picks variant 1 to 3 at random, because Random.Range's integer
        // upper bound is exclusive; any other value forces that variant.
        if(ManagerSonidos.instance.randomSonido == -1) {
            randomSonido = "SonidoMonoLanzaBarril0" + Random.Range(1,4);
        } else {
            randomSonido = "SonidoMonoLanzaBarril0" + ManagerSonidos.instance.randomSonido;
        }
        ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(randomSonido, transform.position + Vector3.up * 20, 1, 0, false, false);

        piezaUnica = piezaTetris.transform;

        // Targets cycle through three offsets from the collider's centre, all scaled by its width.
        // Example: with size.x 6, throws land at z 2, then z -3, then x -1.5 and z 3, and the
        // fourth repeats the first.
        if (ciclicoLanzar == 0) {
            
            temp.x = 0;
            temp.y = 0f;
            temp.z = m_collider.size.x / 3;
            ciclicoLanzar++;
        } else if (ciclicoLanzar == 1) {
            temp.z = -m_collider.size.x / 2;
            temp.y = 0;
            temp.x = 0f;
            ciclicoLanzar++;
        } else {
            temp.z = m_collider.size.x / 2;
            temp.y = 0;
            temp.x = -m_collider.size.x / 4;
            ciclicoLanzar = 0;
        }
        posInicial = piezaUnica.transform.position;
        posFinal = m_collider.transform.position + temp;
        direccionMovimiento = posFinal - posInicial;
        Vector3 aa = transform.parent.right.normalized;
        direccionMovimiento = direccionMovimiento.normalized;
    }

    Vector3 posInicial;
    Vector3 posFinal;
    Vector3 direccionMovimiento;
    Transform piezaUnica;
    IEnumerator LanzarAnimacion() {
        // If there is no piece, the throw is skipped but the batch still advances through
        // FinalAnimacion.
        if (!piezaUnica) {
            siguiente = true;
            FinalAnimacion();
            yield break;
        }
        siguiente = false;
        posInicial = piezaUnica.transform.position;
        posFinal = m_collider.transform.position + temp;
        direccionMovimiento = posFinal - posInicial;
        direccionMovimiento = direccionMovimiento.normalized;
        // Counted when the flight starts, so a piece destroyed mid-flight still uses up one slot
        // of the batch.
        piezasLanzadas++;
        piezaUnica.transform.SetParent(null);
        Rigidbody body = piezaUnica.GetComponent<Rigidbody>();
        piezaUnica.transform.GetChild(0).gameObject.SetActive(true);
        float vuelta = 0.0f;
        // vuelta grows by 2 per second, so the piece reaches the target in about 0.5 seconds while
        // shrinking from 50 to 5 times unit scale.
        while (vuelta < 1.0f) {
            vuelta += Time.deltaTime * 2;
            if (vuelta > 1)
                vuelta = 1;
            if (!piezaUnica) {
                siguiente = true;
                FinalAnimacion();
                yield break;
            }
            piezaUnica.transform.position = Vector3.Lerp(posInicial, posFinal, vuelta);
            piezaUnica.transform.localScale = Vector3.Lerp(Vector3.one * 50, Vector3.one * 5, vuelta);
            yield return null;
        }
        siguiente = true;
        body.isKinematic = false;
        body.AddForce(direccionMovimiento * 5000, ForceMode.Impulse);

        // PiezasTetris is switched on one frame after the impulse, so its speed check starts once
        // the piece is already moving.
        yield return null;

        if (!piezaUnica) {
            FinalAnimacion();
            yield break;
        }
        piezaUnica.GetComponent<PiezasTetris>().activo = true;

        vuelta = 0;

        FinalAnimacion();
    }
    Vector3 temp;
    Quaternion rotacionInicial;
    Quaternion rotacionFinal;
    void FinalAnimacion() {
        anim.Stop();
        // Another piece is readied while fewer than five have been thrown and preloaded pieces
        // remain; otherwise the thrower hides.
        if (piezasLanzadas < piezasQueLanzoCadaVezQueSalgo && numPieza < piezas.Length) {
            StartCoroutine(EmpezarAnimacion());
        } else {
            StartCoroutine(SalirEsconderse(false));
        }
        final = null;
    }

    IEnumerator SalirEsconderse(bool salgo) {
        Vector3 posInicial = new Vector3();
        Vector3 posFinal = new Vector3();
        if (salgo) {
            activo = true;
            ApagarEncenderMesh(true);
            posInicial = Vector3.up * alturaEscondido;
            posFinal = Vector3.zero;
            m_audioSource.clip = sonidoSalir;
            m_audioSource.Play();
        } else {
            posInicial = Vector3.zero;
            posFinal = Vector3.up * alturaEscondido;
        }
        float vuelta = 0.0f;
        while (vuelta < 1.0f) {
            // Rising or sinking takes about 2 seconds, since vuelta grows by 0.5 per second.
            vuelta += Time.deltaTime * 0.5f;
            if (vuelta > 1)
                vuelta = 1;
            transform.localPosition = Vector3.Lerp(posInicial, posFinal, vuelta);
            yield return null;
        }
        if (salgo) {
            yield return WaitsForCorutines.dameEspera(2.0f);
            StartCoroutine(EmpezarAnimacion());
        } else {
            activo = false;
            // Clearing the activador's flags lets TrampasPistas release its next enemy before this
            // object is destroyed.
            activador.hayUnoActivo = false;
            activador.enemigoASalir = TrampasPistas.Especiales.ninguno;
            Destroy(this.gameObject);
        }

    }
}
