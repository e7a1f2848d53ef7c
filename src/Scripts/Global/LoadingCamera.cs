using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Pantalla de carga: funde a negro, carga la escena y vuelve a quitar el negro.
public class LoadingCamera : MonoBehaviour
{
    public static LoadingCamera instance;

    public enum EstadosCamaraLoading
    {
        Esperando,
        ActivandoPantallaNegra,
        pantallaNegraActivada,
        DesactivandoPantallaNegra
    }

    public EstadosCamaraLoading estadoActual = EstadosCamaraLoading.Esperando;

    public GameObject negroCamaraGO;

    [HideInInspector]
    public bool pararCorrutina;

    [HideInInspector]
    public float alphaNegro;

    Coroutine fundidoActual;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public Coroutine ActivarPantallaNegraSync(float velocidad = 1f)
    {
        return Fundir(1f, velocidad);
    }

    public Coroutine DesactivarPantallaNegraSync(float velocidad = 1f)
    {
        return Fundir(0f, velocidad);
    }

    public Coroutine ActivarCamaraNegraAsync(float velocidad = 1f)
    {
        return Fundir(1f, velocidad);
    }

    public Coroutine DesactivarCamaraNegraAsync(float velocidad = 1f)
    {
        return Fundir(0f, velocidad);
    }

    public void CargarEscena(string escena, bool quitarNegroAlCargar = false)
    {
        StartCoroutine(CorutinaCargarEscena(escena, quitarNegroAlCargar));
    }

    Coroutine Fundir(float alphaFinal, float velocidad)
    {
        if (fundidoActual != null)
        {
            StopCoroutine(fundidoActual);
        }
        fundidoActual = StartCoroutine(CorutinaFundido(alphaFinal, velocidad));
        return fundidoActual;
    }

    IEnumerator CorutinaFundido(float alphaFinal, float velocidad)
    {
        estadoActual = alphaFinal > 0 ? EstadosCamaraLoading.ActivandoPantallaNegra : EstadosCamaraLoading.DesactivandoPantallaNegra;
        if (negroCamaraGO)
        {
            negroCamaraGO.SetActive(true);
        }
        while (alphaNegro != alphaFinal)
        {
            alphaNegro = Mathf.MoveTowards(alphaNegro, alphaFinal, Time.unscaledDeltaTime * velocidad);
            yield return null;
        }
        if (alphaFinal > 0)
        {
            estadoActual = EstadosCamaraLoading.pantallaNegraActivada;
        }
        else
        {
            if (negroCamaraGO)
            {
                negroCamaraGO.SetActive(false);
            }
            estadoActual = EstadosCamaraLoading.Esperando;
        }
        fundidoActual = null;
    }

    IEnumerator CorutinaCargarEscena(string escena, bool quitarNegroAlCargar)
    {
        yield return ActivarPantallaNegraSync();
        if (pararCorrutina)
        {
            yield break;
        }
        AsyncOperation carga = SceneManager.LoadSceneAsync(escena);
        while (!carga.isDone)
        {
            yield return null;
        }
        if (quitarNegroAlCargar)
        {
            yield return DesactivarPantallaNegraSync();
        }
    }
}
