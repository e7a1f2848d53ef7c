/*
 * Runs a giant that rises from below, throws three road-breaking barrels and sinks away. Activar
 * shows the mesh and starts Empezar, which raises the giant to local y 0 and then starts Salir;
 * Salir taunts for 2.3 s and sets the Lanzar animator bool. The end of each throw reaches
 * AplicarLanzamiento, which sends the next BombaRompeCarreteras toward its road point. Through the
 * Lanzar coroutine it then either asks for another throw or, after the third, starts Recoger,
 * which sinks the giant, frees its activador slot and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestrozarCarretera : MonoBehaviour
{
    public float tiempoReponerse = 10;
    public Transform[] rotos;
    public BombaRompeCarreteras[] bombas;
    public bool activo;

    /// <summary>
    /// Cached waits: 1.2 s before sinking and 0.8 s between throws.
    /// </summary>
    WaitForSeconds espera = WaitsForCorutines.dameEspera(1.2f);
    WaitForSeconds espera2 = WaitsForCorutines.dameEspera(0.8f);

    public float speed = 20;

    [HideInInspector]
    public TrampasPistas activador;

    Vector3 target;

    Animator anim;

    bool empezado;

    int currentBarrel;

    private GameObject m_mesh;

    bool monoHaChillado;

    void Start()
    {
        m_mesh = transform.GetChild(0).gameObject;
        m_mesh.SetActive(false);
    }

    public void Activar()
    {
        activo = true;
        m_mesh.SetActive(true);
        // The Animator is looked up only here, so AplicarLanzamiento and the coroutines need
        // Activar to have run first.
        anim = transform.GetComponentInChildren<Animator>();
        StartCoroutine(Empezar());
    }

    IEnumerator Empezar()
    {
        if (!monoHaChillado) {
            monoHaChillado = true;
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMonoGiganteSaleALaSuperficie" + UnityEngine.Random.Range(1, 5), 1, 0, true);

            // Only the first activation starts 130 units down; the rise runs at 50 units/s, so it
            // takes 2.6 s, under the loop's 4 s cap.
            transform.localPosition = Vector3.up * -130;
        }

        float tiempoTimeOut = 0;
        while (transform.localPosition.y < 0 && tiempoTimeOut < 4)
        {
            transform.localPosition += Vector3.up * Time.deltaTime * 50;
            tiempoTimeOut += Time.deltaTime;
            yield return null;
        }
        yield return null;
        StartCoroutine(Salir());
        empezado = true;
    }

    public void AplicarLanzamiento()
    {
        bombas[currentBarrel].gameObject.SetActive(true);
        bombas[currentBarrel].dC = this;
        // Aims the barrel 4 units above the matching entry of rotos; rotos and bombas each need at
        // least three entries.
        Vector3 pos = rotos[currentBarrel].position;
        pos.y += 4;
        bombas[currentBarrel].Empezar(pos, currentBarrel);
        currentBarrel++;
        anim.SetBool("Lanzar", false);
        StartCoroutine(Lanzar());
    }

    IEnumerator Salir()
    {
        anim.SetBool("Burla", true);
        yield return WaitsForCorutines.dameEspera(2.3f);
        anim.SetBool("Burla", false);
        anim.SetBool("Lanzar", true);
    }

    IEnumerator Lanzar()
    {
        // currentBarrel has already been incremented, so this is true after the third throw.
        if (currentBarrel > 2)
        {
            yield return espera;
            StartCoroutine(Recoger());
            anim.SetBool("Burla", true);

            yield return null;
        }
        else
        {
            yield return espera2;
            anim.SetBool("Lanzar", true);
        }
    }

    IEnumerator Recoger()
    {
        while (transform.localPosition.y > -130)
        {
            transform.localPosition -= Vector3.up * Time.deltaTime * 50;
            yield return null;
        }
        // Clears the activador's flags so that another special can appear.
        activador.hayUnoActivo = false;
        activador.enemigoASalir = TrampasPistas.Especiales.ninguno;
        m_mesh.SetActive(false);
        if (this.gameObject)
        {
            Destroy(this.gameObject);
        }

       
    }
}
