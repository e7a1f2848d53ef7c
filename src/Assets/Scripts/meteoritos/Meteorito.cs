/*
 * Flies a meteor from where it spawns to posicionFinal by linear interpolation. On arrival it
 * breaks the assigned track piece, plays an explosion sound, shows the explosion, then hides and
 * destroys itself. Cars it hits get AplicarMartillo(false).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Meteorito : MonoBehaviour
{
    public float speed = 40f;
    public float tiempoDesaparecer = 5f;
    WaitForSeconds espera = WaitsForCorutines.dameEspera(.5f);
    WaitForSeconds espera2 = WaitsForCorutines.dameEspera(1);

    bool enSuelo;

    public Vector3 posicionInicio;
    public Vector3 posicionFinal;
    float t;
    public DetrozarPista trozoARomper;
    AudioSource m_audioSource;

    public GameObject explosion;

    // Start is called before the first frame update
    void Start()
    {
        // Overrides any inspector value, so t reaches 1 after about 1/0.7 = 1.43 seconds.
        speed = 0.7f;
        // Hard cap: the object is destroyed 6 seconds after Start whatever else happens.
        Destroy(gameObject,6);
        posicionInicio = transform.position;

        m_audioSource = GetComponent<AudioSource>();
        string sonidoAlAzar = "MeteoritoCayendo"+Random.Range(1,4);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_audioSource, sonidoAlAzar);

        m_audioSource.dopplerLevel = 0;
        m_audioSource.spread = 120;
        m_audioSource.rolloffMode = AudioRolloffMode.Linear;
        m_audioSource.minDistance = 50;
        m_audioSource.maxDistance = 300;
    }

    void Update()
    {
        if (enSuelo) return;
        if (t < 1)
        {
            t += Time.deltaTime * speed;
            // Clamped so the last step lands exactly on posicionFinal, and the else branch runs on
            // the next frame.
            if (t > 1)
                t = 1;
            transform.position = Vector3.Lerp(posicionInicio, posicionFinal, t);

        }
        else
        {
            // Unparented so the rock particles outlive this object's destruction.
            explosion.transform.Find("ParticulasRocas").SetParent(null);
            enSuelo = true;
            trozoARomper.gameObject.SetActive(true);
            trozoARomper.DestruirObjeto();
            
            //Sonido de explosion
            string sonidoAlAzar = "MeteoritoExplota" + Random.Range(1, 4).ToString();
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_audioSource, sonidoAlAzar);

            //Aumentar alcance sonido
            m_audioSource.minDistance = 900;
            m_audioSource.maxDistance = 1000;
            // The source is this object's own component, so these two lines detach the meteor
            // itself and schedule its destruction in 3 seconds.
            m_audioSource.transform.SetParent(null);
            Object.Destroy(m_audioSource.gameObject, 3);


            explosion.SetActive(true);
            // Stops further car hits once the meteor has landed.
            GetComponent<SphereCollider>().enabled = false;
            StartCoroutine(Desapsarecer());
            enSuelo = true;
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            ColisionesCoche aux = col.transform.GetComponent<ColisionesCoche>();
            if (aux)
                aux.AplicarMartillo(false);
        }
    }

    IEnumerator Desapsarecer()
    {
        // The rock is hidden 0.5 s after impact, and the object is destroyed 1 s later.
        yield return espera;
        transform.Find("Roca").gameObject.SetActive(false);
        yield return espera2;
        
        Destroy(gameObject);
    }

}
