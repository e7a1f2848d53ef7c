/*
 * Plays the menu background video and, on top of it, cycles a moving-background overlay. Persisted
 * integer flags decide in Awake whether video is allowed this session. `ejecucionDeVideo` is set
 * to 0 just before playback starts and back to 1 once Play has been called, so a run that stops in
 * between leaves 0 behind. Error events from the player also turn video off and store a flag.
 * After PlayVideo starts playback, CorotinaCambioDeFondo loops by restarting itself, and its
 * handle is kept so it can be stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class FondoMenuTouringKarts : MonoBehaviour
{
    public VideoClip clipVideo;

    public VideoPlayer _videoPlayer;

    public float segundosEsperaFondo = 3f;

    /// <summary>
    /// Sets how long the overlay stays visible in each cycle; it is rebuilt at 5 s in OnEnable and
    /// IniciarVideo.
    /// </summary>
    private WaitForSeconds esperaFondoMovimiento = new WaitForSeconds(5f);

    /// <summary>
    /// Sets how long the overlay stays hidden in each cycle; it is assigned the clip length in
    /// Start and IniciarVideo.
    /// </summary>
    private WaitForSeconds esperaVideoPWUP;

    private WaitForSeconds espera = WaitsForCorutines.dameEspera(0.3f);

    public GameObject fondoMovimiento;

    public RawImage rawImageVideo;

    public GameObject menuPrincipal;

    public GameObject popup;

    /// <summary>
    /// Holds only the current cycle coroutine so OnDisable and IniciarVideo can stop it; PlayVideo
    /// itself is not tracked.
    /// </summary>
    private Coroutine corrutina;

    private enum EstadoFondo
    {
        MovimientoTK = 1,
        VideoPWUP = 2,
        VideoFusion = 3
    }

    private void Awake()
    {
        _videoPlayer.errorReceived += EventoErrorVideo;
        // Until EventoErrorVideo has marked `HanVueltoAPetarLosVideos`, `errorEnVideo` is cleared
        // on each launch, so an error flag only survives launches after that mark exists.
        if (PersistentDataManager.GetInt("HanVueltoAPetarLosVideos", 0) == 0)
        {
            PersistentDataManager.SetInt("errorEnVideo", 0);
        }
        int videoError = PersistentDataManager.GetInt("errorEnVideo", 0);
        // The default of 1 makes a first launch count as a completed start.
        int ejecucionDeVideoAnteroirGuardado = PersistentDataManager.GetInt("ejecucionDeVideo", 1);
        if (Debugs.logs)
        {
            Debug.Log("Error Video: errorEnVideo - " + videoError + ", ejecucionDeVideo - " + ejecucionDeVideoAnteroirGuardado);
        }
        // `ejecucionDeVideo` reads 0 only when an earlier PlayVideo set it but never reached the
        // line that restores it. Any one of the three conditions turns video off for the session.
        if (videoError == 1 || ejecucionDeVideoAnteroirGuardado == 0 || ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            Config.videoPermitido = false;
            if (videoError == 1 && Debugs.logs)
            {
                Debug.LogError("Error en video menu");
            }
            if (ejecucionDeVideoAnteroirGuardado == 0 && Debugs.logs)
            {
                Debug.LogError("Error en ejecucion de Video menu");
            }
            // Stores the failure for the next launch, subject to the reset in the first check.
            PersistentDataManager.SetInt("errorEnVideo", 1);
        }
        else
        {
            Config.videoPermitido = true;
            PersistentDataManager.SetInt("ejecucionDeVideo", 1);
        }
    }

    private void OnEnable()
    {
        if ((bool)clipVideo && Config.videoPermitido)
        {
            esperaFondoMovimiento = new WaitForSeconds(5f);
            StartCoroutine(PlayVideo());
        }
    }

    private void Start()
    {
        if ((bool)clipVideo && Config.videoPermitido)
        {
            // The clip length is in seconds, so a 12.5 s clip keeps the overlay hidden for 12.5 s.
            esperaVideoPWUP = WaitsForCorutines.dameEspera((float)clipVideo.length);
            _videoPlayer.clip = clipVideo;
        }
    }

    private void OnDestroy()
    {
        _videoPlayer.errorReceived -= EventoErrorVideo;
    }

    private IEnumerator PlayVideo()
    {
        // If execution ends before the flag is restored below, the next Awake reads 0 and disables
        // video.
        PersistentDataManager.SetInt("ejecucionDeVideo", 0);
        _videoPlayer.Prepare();
        // Waits 1 s for Prepare, and at most one extra 0.1 s if it is still not ready; Play is
        // then called either way.
        yield return WaitsForCorutines.dameEspera(1f);
        if (!_videoPlayer.isPrepared)
        {
            yield return WaitsForCorutines.dameEspera(0.1f);
        }
        _videoPlayer.Play();
        rawImageVideo.texture = _videoPlayer.texture;
        corrutina = StartCoroutine(CorotinaCambioDeFondo());
        PersistentDataManager.SetInt("ejecucionDeVideo", 1);
    }

    private void OnDisable()
    {
        if (corrutina != null)
        {
            StopCoroutine(corrutina);
        }
    }

    private IEnumerator CorotinaCambioDeFondo()
    {
        // The overlay appears only over a visible main menu with no popup and once the video
        // texture exists.
        if (menuPrincipal.activeInHierarchy && !popup.activeInHierarchy && (Object)rawImageVideo.texture != (Object)null)
        {
            fondoMovimiento.SetActive(true);
        }
        // One cycle is 5 s with the overlay shown, then the clip length hidden, then a fresh copy
        // of this coroutine whose handle replaces `corrutina`.
        yield return esperaFondoMovimiento;
        if (menuPrincipal.activeInHierarchy && !popup.activeInHierarchy)
        {
            fondoMovimiento.SetActive(false);
        }
        yield return esperaVideoPWUP;
        corrutina = null;
        corrutina = StartCoroutine(CorotinaCambioDeFondo());
    }

    private void EventoErrorVideo(VideoPlayer source, string msg)
    {
        // This mark stops Awake from clearing `errorEnVideo` on later launches.
        if (PersistentDataManager.GetInt("HanVueltoAPetarLosVideos", 0) == 0)
        {
            PersistentDataManager.SetInt("HanVueltoAPetarLosVideos", 1);
        }
        Debug.LogError("Error en video: " + msg);
        PersistentDataManager.SetInt("errorEnVideo", 1);
        Config.videoPermitido = false;
        source.Stop();
    }

    public void IniciarVideo()
    {
        // Stops the running cycle; PlayVideo starts a new one after preparing the video.
        if (corrutina != null)
        {
            StopCoroutine(corrutina);
        }
        corrutina = null;
        esperaVideoPWUP = WaitsForCorutines.dameEspera((float)clipVideo.length);
        esperaFondoMovimiento = new WaitForSeconds(5f);
        StartCoroutine(PlayVideo());
    }
}
