/*
 * Drives a walker that starts hidden 80 units down, with its children inactive and its Animator
 * off. Activar restores the parent's position and shows the children, and Update then moves the
 * parent along its local -z at 0.1 × speed units per second. After Activado, a one-time Mear
 * coroutine stops the walk after 16 s to run Animacion, which turns generadorTuercas on for 2.5 s.
 * Within 50 units of final, Desactivar sinks it for 5 s, clears activador and destroys the
 * grandparent; Romperse ends it early by showing perroRoto.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtAt : MonoBehaviour
{
    bool _mear = false;

    Animator anim;
    bool ordenarMear = false;
    Coroutine mear;

    public bool activo;
    Vector3 posInicial;

    public float speed = 1;
    public Transform final;
    bool haMeado = false;

    GeneradorTuercasATAT generadorTuercas;

    public GameObject perroRoto;
    public GameObject perroRotoLow;

    public BoxCollider[] patas;

    public AudioSource aSPisadas;
    public AudioSource aSMeada;

    [HideInInspector]
    public TrampasPistas activador;


    public ParticleSystem[] particulasPatas1;
    public ParticleSystem[] particulasPatas2;

    public void ReproduciarParticulasPatas(int i)
    {
        // Random.Range(1, 4) on ints gives 1 to 3, so one of three footstep sounds is picked.
        string sonido = "PerroStarWarsPisada0" + Random.Range(1, 4);

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(aSPisadas, sonido, 1, 0, false, false);

        // i selects the leg set: 0 plays particulasPatas1 and 1 plays particulasPatas2, each with
        // a shake of nearby cars, while any other value only plays the sound.
        if (i == 0)
        {
            GameManager.EfectoTemblorEnLosCochesQueTengoCerca(particulasPatas1[0].transform.position, 150);

            particulasPatas1[0].Play();
            particulasPatas1[1].Play();
        }
        else if (i == 1)
        {
            GameManager.EfectoTemblorEnLosCochesQueTengoCerca(particulasPatas2[0].transform.position, 150);

            particulasPatas2[0].Play();
            particulasPatas2[1].Play();
        }
    }

    void Start()
    {
        if (!aSPisadas)
        {
            aSPisadas = GetComponent<AudioSource>();
        }

        aSPisadas.loop = false;

        anim = GetComponent<Animator>();

        estado = EstadoATAT.desactivado;
        anim.speed = 1.5f;

        posInicial = transform.parent.localPosition;

        // Parked at y = -80 until Activar puts it back at posInicial.
        transform.parent.localPosition = new Vector3(posInicial.x, -80, posInicial.z);

        anim.SetBool("Activado", true);

        //Hijos.
        generadorTuercas = transform.Find("GeneradorTuercas").GetComponent<GeneradorTuercasATAT>();
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        anim.enabled = false;
    }

    EstadoATAT estado;

    public void Activar()
    {
        anim.enabled = true;
        estado = EstadoATAT.activando;
        activo = true;

        transform.parent.localPosition = posInicial;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        anim.SetBool("Activado", false);
    }

    public void Activado()
    {
        estado = EstadoATAT.activado;
        anim.SetBool("Activado", true);
    }

    private enum EstadoATAT
    {
        desactivado,
        activando,
        desactivando,
        activado,
    }

    void Update()
    {
        switch (estado)
        {
            case EstadoATAT.desactivado:
                transform.parent.localPosition = new Vector3(posInicial.x, -80, posInicial.z);
                break;

            case EstadoATAT.desactivando:
                // Sinks and moves back at the same rate, e.g. 0.1 units per second on each axis
                // with speed 1.
                transform.parent.transform.Translate(new Vector3(0, -0.1f, -0.1f) * speed * Time.deltaTime);
                break;

            case EstadoATAT.activando:
                transform.parent.transform.Translate(new Vector3(0, 0f, -0.1f) * speed * Time.deltaTime);
                break;

            case EstadoATAT.activado:
                // While _mear is set, which happens during Animacion, the walker stops and no
                // checks run.
                if (_mear == false)
                {
                    transform.parent.transform.Translate(new Vector3(0, 0f, -0.1f) * speed * Time.deltaTime);

                    // haMeado lets Mear start only once per activation, and both Desactivar and
                    // Romperse clear it.
                    if (!ordenarMear && !haMeado)
                    {
                        ordenarMear = true;
                        haMeado = true;
                        mear = StartCoroutine(Mear());
                    }

                    // Desactivar sets the state to desactivando before its first wait, so this
                    // branch starts it only once.
                    if (Vector3.Distance(transform.position, final.position) < 50)
                    {
                        StartCoroutine(Desactivar());
                    }
                }
                break;
        }
    }

    public IEnumerator Desactivar()
    {
        if (estado == EstadoATAT.activado)
        {
            estado = EstadoATAT.desactivando;

            yield return WaitsForCorutines.dameEspera(5.0f);

            estado = EstadoATAT.desactivado;

            anim.enabled = false;

            activo = false;
            haMeado = false;

            // Clears hayUnoActivo and enemigoASalir on the activador before the grandparent object
            // is destroyed.
            activador.hayUnoActivo = false;
            activador.enemigoASalir = TrampasPistas.Especiales.ninguno;

            Destroy(transform.parent.parent.gameObject);
        }
        yield return null;
    }

    IEnumerator Mear()
    {
        yield return WaitsForCorutines.dameEspera(16);

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(aSMeada, "PerroStarWarsMeandoTuercas", 1, 0, false, false);

        _mear = true;
        StartCoroutine(Animacion());
    }

    IEnumerator Animacion()
    {
        // The stop lasts 7 s in total: 2.5 s before generadorTuercas starts, 2.5 s with it on and
        // 2 s after. The Animator runs at speed 1 during the stop and returns to 1.5 afterwards.
        anim.speed = 1;
        anim.SetBool("Meando", true);
        yield return WaitsForCorutines.dameEspera(2.5f);
        generadorTuercas.Activar();
        yield return WaitsForCorutines.dameEspera(2.5f);
        generadorTuercas.Desactivar();
        yield return WaitsForCorutines.dameEspera(2f);
        anim.SetBool("Meando", false);
        _mear = false;
        anim.speed = 1.5f;
        ordenarMear = false;

        aSPisadas.Play();
    }

    public void Romperse()
    {
        GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.MonoPerroRoto);

        // Detached from its parent before this object is deactivated.
        perroRoto.transform.parent = null;
        aSPisadas.dopplerLevel = 0;
        aSPisadas.spread = 200;
        aSPisadas.rolloffMode = AudioRolloffMode.Linear;

        Vector3 pos = transform.position;
        // The death sound plays 40 units below this transform's position.
        pos.y -= 40;
        ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource("PerroStarWarsMuriendo", pos, 1, 0, false, false);


        perroRoto.SetActive(true);

        estado = EstadoATAT.desactivado;
        activo = false;
        haMeado = false;
        // Deactivating the object also stops its running coroutines, so Mear, Animacion and
        // Desactivar do not resume.
        gameObject.SetActive(false);
        anim.enabled = false;
    }
}
