/*
 * Runs a ship through a fixed sequence of states in Update. After Activar it rushes in, drops to
 * cruise speed at set offsets from puntoIni, dives by rolling about z, fires pooled shots, climbs,
 * levels out and leaves. Disparar both fires and drives the later states. It then releases the
 * activador so another ship may appear, quadruples speed and destroys the ship. Start must run
 * before Activar, since it fills the projectile pool and finds the model that Activar shows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NaveXwing : MonoBehaviour
{
    private enum EstadoNave
    {
        Desactivado,
        Llegando,      
        Amortiguando, 
        Preparado,     
        Atacando,
        Esperando,     
        Subir,
        Saliendo 
    }

    //Velocidad de llegada
    public float speedLlegada = 400;
    //Velocidad de vuelo
    public float speed = 20;
    //Velocidad de rotación
    public float speedRotation = 1;
    //Velocidad de subida
    public float speedSubida = 30;
    //Ángulo de bajada
    public float anguloBajada = 340;

    public Transform[] puntosDisparo;
    public Transform puntoIni;
    public Transform proyectiles;

    /// <summary>
    /// Left at its default, Desactivado, until Activar, so Update moves nothing before then.
    /// </summary>
    private EstadoNave estadoNave;
    private float currentRotX;
    public bool activo;
    private float xAtaque;
    /// <summary>
    /// Must be assigned before the shot sequence ends, because Disparar writes to it.
    /// </summary>
    [HideInInspector]
    public TrampasPistas activador;

    private GameObject[] proyectil;
    private GameObject mono;

    private WaitForSeconds espera = WaitsForCorutines.dameEspera(0.1f);
    private WaitForSeconds espera0 = WaitsForCorutines.dameEspera(0.3f);
    private WaitForSeconds espera2 = WaitsForCorutines.dameEspera(2f);
    private WaitForSeconds espera10 = WaitsForCorutines.dameEspera(10f);

    // Start is called before the first frame update
    void Start()
    {
        xAtaque = -125;
        transform.GetChild(0).gameObject.SetActive(false);

        // Every child of proyectiles becomes a pooled shot; Disparar indexes entries 0 to 5, so at
        // least six are needed.
        proyectil = new GameObject[proyectiles.childCount];
        for (int i = 0; i < proyectiles.childCount; i++)
        {
            proyectil[i] = proyectiles.GetChild(i).gameObject;
        }

        mono = transform.Find("MonoModel").gameObject;
        mono.SetActive(false);
    }

    public void Activar()
    {
        mono.SetActive(true);
        AudioSource audio = GetComponent<AudioSource>();
        //Si reproduce el sonido con el método llevado a GameManager, se escucha amplificado el sonido
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audio,
            "VueloNaveEspacial", 1f, 0f, false, false);

        //Para que se escuche desde mas lejos
        audio = GetComponent<AudioSource>();
        audio.dopplerLevel = 0;
        audio.spread = 120;
        audio.rolloffMode = AudioRolloffMode.Linear;
        audio.minDistance = 50;
        audio.maxDistance = 300;

        activo = true;
        transform.GetChild(0).gameObject.SetActive(true);

        estadoNave = EstadoNave.Llegando;
    }

    // Update is called once per frame
    void Update()
    {
        switch (estadoNave)
        {
            case EstadoNave.Llegando:
                transform.position += transform.right * Time.deltaTime * speedLlegada;

                // Thresholds compare local x, so the ship must travel toward increasing local x.
                // With puntoIni at x 0 it slows at -220, after passing -450, and attacks from
                // -125.
                if (transform.localPosition.x > puntoIni.localPosition.x - 450f)
                {
                    estadoNave = EstadoNave.Amortiguando;
                }

                break;

            case EstadoNave.Amortiguando:
                transform.position += transform.right * Time.deltaTime * speedLlegada;

                if (transform.localPosition.x > puntoIni.localPosition.x - 220f)
                {
                    estadoNave = EstadoNave.Preparado;
                }
                break;

            case EstadoNave.Preparado:
                transform.position += transform.right * Time.deltaTime * speed;

                if (transform.localPosition.x > puntoIni.localPosition.x + xAtaque)
                {
                    estadoNave = EstadoNave.Atacando;
                }

                break;

            case EstadoNave.Atacando:
                transform.position += transform.right * Time.deltaTime * speed;
                // A negative z roll lowers the nose. From z 0, eulerAngles.z wraps to just under
                // 360, and the shots start once it drops below anguloBajada, after a 20-degree
                // dive with the default 340.
                transform.Rotate(0, 0, -Time.deltaTime * speedRotation);

                if( transform.eulerAngles.z < anguloBajada)
                {
                    // Disparar sets Esperando before its first yield, inside this call, so the
                    // coroutine is started only once.
                    StartCoroutine(Disparar());
                }

                break;

            case EstadoNave.Esperando:
                transform.position += transform.right * Time.deltaTime * speed;

                break;

            case EstadoNave.Subir:
                transform.position += transform.right * Time.deltaTime * speed;
                // The climb rolls at about a fifth of the dive rate, switching to Saliendo once z
                // passes 30.
                transform.Rotate(0, 0, Time.deltaTime * speedRotation/4.75f);

                if( transform.eulerAngles.z > 30 && transform.eulerAngles.z < 180)
                {
                    estadoNave = EstadoNave.Saliendo;
                }

                break;

            case EstadoNave.Saliendo:
                transform.position += transform.right * Time.deltaTime * speed;
                // Only nose-up angles between 0 and 180 are rolled back, so the ship levels out
                // near 0 and then flies straight.
                if (transform.eulerAngles.z > 0 && transform.eulerAngles.z < 180)
                {
                    transform.Rotate(0, 0, -Time.deltaTime * speedSubida);
                }
                break;
        }
    }

    IEnumerator Disparar()
    {
        estadoNave = EstadoNave.Esperando;
        yield return espera0;

        // Each pass fires from point 0 and then point 2, 0.1 s apart. Three passes use pool
        // entries 0 to 5, so the pass count ends the loop at disparo 6.
        int numDisparos = 3;
        int cont = 0;
        int disparo = 0;
        // The climb starts while the shots are still being fired.
        estadoNave = EstadoNave.Subir;

        while (cont < numDisparos && disparo < 8)
        {
            proyectil[disparo].transform.position = puntosDisparo[0].position;
            // Detached so the shot no longer moves with the ship.
            proyectil[disparo].transform.parent = null;
            proyectil[disparo].SetActive(true);
            proyectil[disparo].transform.eulerAngles = puntosDisparo[0].eulerAngles;
            disparo++;
            yield return espera;
            
            proyectil[disparo].transform.position = puntosDisparo[2].position;
            proyectil[disparo].transform.parent = null;
            proyectil[disparo].SetActive(true);
            proyectil[disparo].transform.eulerAngles = puntosDisparo[2].eulerAngles;
            disparo++;
            cont++;

            yield return espera;
        }

        yield return espera2;
        activador.hayUnoActivo = false; //permite volver a mostrar una nave, si las condiciones son adecuadas
        activador.enemigoASalir = TrampasPistas.Especiales.ninguno;
        yield return espera2;
        // The speed-up comes about 4.9 s after the dive triggers the shots, and the ship is
        // destroyed 10 s later.
        speed = speed * 4;

        yield return espera10;
        Destroy(gameObject);
    }
}
