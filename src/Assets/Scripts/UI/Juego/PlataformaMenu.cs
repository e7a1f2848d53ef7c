using System.Collections;
using UnityEngine;

// Plataforma de un coche en el garaje del menu (etiqueta "PlataformaMenu"): instancia su coche, sube y gira cuando
// la camara se para delante, baja cuando se aleja y se orienta para enseñar un accesorio.
public class PlataformaMenu : MonoBehaviour
{
    public Coches tipoDeCoche;
    // Prefab del coche (se llama como el coche)
    public GameObject cocheAInstanciar;
    [HideInInspector]
    public GameObject cocheInstanciado;
    // Posicion de la plataforma en el garaje, de 0 a 19
    public int indexPlataforma;
    // Punto al que se mueve la camara para ver este coche
    public Transform puntoCamara;
    public ScriptAnimacionesPersonajes animacionesPersonaje;
    // Parte que sube, baja y gira (por defecto el hijo "ObjetosPlataforma" o la propia plataforma)
    public Transform plataforma;

    public float alturaAbajo = 0f;
    public float alturaArriba = 0.3f;
    public float velocidadSubida = 4f;
    public float velocidadGiro = 50f;

    [HideInInspector]
    public bool arriba;
    bool girando;
    Coroutine corMovimiento;

    void Awake()
    {
        if (!plataforma) plataforma = transform.Find("ObjetosPlataforma");
        if (!plataforma) plataforma = transform;
        if (!puntoCamara) puntoCamara = transform.Find("PuntoCamara");
        if (!puntoCamara) puntoCamara = transform;
        if (!animacionesPersonaje) animacionesPersonaje = GetComponentInChildren<ScriptAnimacionesPersonajes>();
        if (!cocheAInstanciar) cocheAInstanciar = Resources.Load<GameObject>(tipoDeCoche.ToString());
    }

    void Start()
    {
        InstanciarCoche();
    }

    void InstanciarCoche()
    {
        if (cocheInstanciado || !cocheAInstanciar) return;

        Transform puntoSpawn = transform.Find("PuntoSpawn");
        if (!puntoSpawn) puntoSpawn = plataforma;

        cocheInstanciado = Instantiate(cocheAInstanciar, puntoSpawn.position, puntoSpawn.rotation);
        cocheInstanciado.transform.SetParent(plataforma);

        // En el menu el coche va quieto encima de la plataforma
        Rigidbody rigid = cocheInstanciado.GetComponent<Rigidbody>();
        if (rigid) rigid.isKinematic = true;
    }

    void Update()
    {
        if (arriba && girando)
        {
            plataforma.Rotate(Vector3.up, velocidadGiro * Time.deltaTime, Space.Self);
        }
    }

    public void SubirPlataforma()
    {
        if (arriba) return;
        arriba = true;
        girando = true;
        MoverA(alturaArriba, false);
        if (animacionesPersonaje) animacionesPersonaje.SoyEscogido();
    }

    public void BajarPlataforma()
    {
        if (!arriba) return;
        arriba = false;
        girando = false;
        MoverA(alturaAbajo, true);
        if (animacionesPersonaje) animacionesPersonaje.SoyDesEscogido();
    }

    void MoverA(float altura, bool enderezar)
    {
        if (corMovimiento != null) StopCoroutine(corMovimiento);
        corMovimiento = StartCoroutine(AnimacionSubirBajar(altura, enderezar));
    }

    IEnumerator AnimacionSubirBajar(float altura, bool enderezar)
    {
        Vector3 posInicial = plataforma.localPosition;
        Vector3 posFinal = new Vector3(posInicial.x, altura, posInicial.z);
        Quaternion rotInicial = plataforma.localRotation;
        float t = 0;

        while (t < 1)
        {
            t += Time.deltaTime * velocidadSubida;
            if (t > 1) t = 1;

            plataforma.localPosition = Vector3.Lerp(posInicial, posFinal, Mathf.SmoothStep(0, 1, t));
            if (enderezar) plataforma.localRotation = Quaternion.Lerp(rotInicial, Quaternion.identity, t);
            yield return null;
        }
        corMovimiento = null;
    }

    /// <summary>
    /// Para el giro y orienta la plataforma a los grados que enseñan el accesorio; el giro sigue al volver a subirla.
    /// </summary>
    public IEnumerator RotarPlataformaParaAccesorio(float grados)
    {
        girando = false;

        Quaternion rotInicial = plataforma.localRotation;
        Quaternion rotFinal = Quaternion.Euler(0, grados, 0);
        float t = 0;

        while (t < 1)
        {
            t += Time.deltaTime * velocidadSubida;
            if (t > 1) t = 1;

            plataforma.localRotation = Quaternion.Lerp(rotInicial, rotFinal, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
    }
}
