/*
 * Runs a rain effect with random lightning. Start detaches the lightning particles, reads the sun
 * intensity and skybox exposure as baselines (with peaks of 4x and 2x), and starts a random rain
 * loop. Update waits a random interval and plays a thunder sound at a random spot. It flickers
 * light and exposure near their peaks, then lerps them back. OnDestroy restores the baselines,
 * since RenderSettings.skybox is edited directly.
 */
using UnityEngine;

public class ControladorLluvia : MonoBehaviour
{
    ParticleSystem particulasRayo;
    public Light luzEscena;
    float intensidadInicialLuz;
    float intensidadMaximaLuz;
    public Material materialSkybox;
    float exposureInicialSkybox;
    float exposureMaximoSkybox;

    const string exposure = "_Exposure";

    const string truenoSonido = "TruenoSonido";
    public AudioClip[] clipsLuvia;


    // Start is called before the first frame update
    void Start()
    {
        if (ManagerCalidad.Instance.calidadActual==ManagerCalidad.Calidades.baja)
        {
            // On low quality the rain particle count is capped at 1000.
            GetComponent<ParticleSystem>().maxParticles = 1000;
        }
        particulasRayo = transform.GetChild(0).GetComponent<ParticleSystem>();
        // Detached so the bolt stays where it is placed instead of following this object.
        particulasRayo.transform.SetParent(null);

        materialSkybox = RenderSettings.skybox;
        exposureInicialSkybox = materialSkybox.GetFloat(exposure);
        exposureMaximoSkybox = exposureInicialSkybox * 2.0f;


        luzEscena = RenderSettings.sun;
        intensidadInicialLuz = luzEscena.intensity;
        intensidadMaximaLuz = intensidadInicialLuz * 4.0f;

        AudioSource auS;
        auS = GetComponent<AudioSource>();
        auS.clip = clipsLuvia[Random.Range(0,clipsLuvia.Length)];
        auS.Play();
    }
    private void ReproduceTruenoRandom()
    {
        int numTruenoRandom = 4;
        // Integer Random.Range excludes its upper bound, giving 1 to 4; ManagerSonidos can force a
        // value, e.g. 3 plays "TruenoSonido3".
        numTruenoRandom = Random.Range(1, 5);
        if(ManagerSonidos.instance.randomSonido != -1)
            numTruenoRandom = ManagerSonidos.instance.randomSonido;

        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource(truenoSonido + numTruenoRandom, 1.0f, 0.0f, true);
    }


    public float probabilidadDeRayoEnCadaTick = 0.5f;
    float tiempoDelUltimoRayo;
    float tiempoRandomEntreRayos;
    bool haciendoRayo = false;
    bool rayoIda = false; //fade in true / fade out false 
    public float tFadeRayo;

    float intensidadAcutalLuz;
    float exposureActualSkybox;
    // Update is called once per frame
    void Update()
    {
        // After the race ends, no new bolt starts, but a flash already running is allowed to
        // finish.
        if(GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.FinDeCarrera && !haciendoRayo)
        {
            return;
        }

        // Both timers start at zero, so the first bolt fires on the first frame once Time.time is
        // above zero.
        if(Time.time-tiempoDelUltimoRayo > tiempoRandomEntreRayos && !haciendoRayo)
        {
            ReproduceTruenoRandom();
            PonerRayoEnPosicionAleatoria();
            particulasRayo.Play();

            // Integer overload: the next gap is 1 to 9 whole seconds, counted from the end of this
            // flash.
            tiempoRandomEntreRayos = Random.Range(1, 10);
            tFadeRayo = 0.0f;
            haciendoRayo = true;
            rayoIda = true;
        }

        if(haciendoRayo)
        {
            if(rayoIda)
            {
                if(tFadeRayo < 1.0f)
                {
                    // At 5 per second, each phase lasts about 0.2 s, roughly 12 frames at 60 fps.
                    tFadeRayo += Time.deltaTime * 5.0f;
                    if(tFadeRayo>1.0f)
                        tFadeRayo = 1.0f;

                    // Each fade-in frame picks a new 50 to 100 percent of the peak, producing a
                    // flicker rather than a ramp.
                    float aleatoriozo = Random.Range(0.5f, 1.0f);
                    luzEscena.intensity = intensidadMaximaLuz * aleatoriozo;
                    materialSkybox.SetFloat(exposure, exposureMaximoSkybox * aleatoriozo);
                }
                else
                {
                    // The last flicker values become the starting point of the fade-out lerp.
                    intensidadAcutalLuz = luzEscena.intensity;
                    exposureActualSkybox = materialSkybox.GetFloat(exposure);
                    tFadeRayo = 0.0f;
                    rayoIda = false;
                }
            }
            else
            {
                if(tFadeRayo < 1.0f)
                {
                    tFadeRayo += Time.deltaTime * 5.0f;
                    if(tFadeRayo > 1.0f)
                        tFadeRayo = 1.0f;

                    luzEscena.intensity = Mathf.Lerp(intensidadAcutalLuz, intensidadInicialLuz, tFadeRayo);
                    materialSkybox.SetFloat(exposure, Mathf.Lerp(exposureActualSkybox, exposureInicialSkybox, tFadeRayo));
                }
                else
                {
                    haciendoRayo = false;
                    tiempoDelUltimoRayo = Time.time;
                }
            }
        }
    }


    void PonerRayoEnPosicionAleatoria()
    {
        Vector3 posicionParaElRayo = transform.position;
        posicionParaElRayo.y = particulasRayo.transform.position.y;
        // Integer range, so offsets run from -80 to 79 units around this object while the bolt
        // keeps its current height.
        posicionParaElRayo.x = transform.position.x + Random.Range(-80, 80);
        posicionParaElRayo.z = transform.position.z + Random.Range(-80, 80);

        particulasRayo.transform.position = posicionParaElRayo;
    }

    void OnDestroy()
    {
        if(luzEscena != null)
        {
            luzEscena.intensity = intensidadInicialLuz;
        }
        materialSkybox.SetFloat(exposure, exposureInicialSkybox);
    }

}
