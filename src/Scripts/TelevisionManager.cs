/*
 * Runs the race start shown on a screen inside the circuit. Awake collects the circuit's sun light
 * and its lens flares, sets the singleton and, for the master in a waiting race, moves the game to
 * IniciandoCarrera. IniciarCarrera starts EmpezarCarrera, which decides whether a video may play,
 * completes driver data on non-master clients, plays the radio, countdown and ramp setup, and ends
 * in EnCarrera or EnCarreraDeEspera. If video is allowed, CambiarVideo then fades through black
 * from the countdown screen to a looping clip. A playback error turns video off and stores a flag
 * that later races read.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Video;

public class TelevisionManager : MonoBehaviour
{
    [HideInInspector]
    public GameObject luzSol;
    [HideInInspector]
    public LensFlare[] lensFlaresSky;

    /// <summary>
    /// Set in Awake, so the most recent instance to wake replaces any earlier one.
    /// </summary>
    public static TelevisionManager instance;
    public Transform CuentaAtras; //Se buscará esta ref dentro de la escena Circuito!
    public Transform camaraInicial; //Se buscará esta ref dentro de la escena Circuito!
    public Transform logoTK; //Se buscará esta ref dentro de la escena Circuito!
    public GameObject pantallaCuentaAtras;
    public GameObject videoPlayer_GO;
    public GameObject videoPlayerPS4_GO;
    VideoPlayer videoPlayer;
    ReproductorPS4 videoPlayerPS4;
    public VideoClip[] videos;
    public Sprite spr1;
    public Sprite spr2;
    public Sprite spr3;
    public Sprite sprGo;
    /// <summary>
    /// Captured in EmpezarCarrera before the countdown, then restored after it and by QuitarVideo.
    /// </summary>
    Vector3 posLogoinicial;
    public SpriteRenderer fadeNegro;

    public Animation cuentaAtrasAnim;
    /// <summary>
    /// Set once the countdown stage ends, including when that stage is skipped. Nothing in this
    /// class resets it.
    /// </summary>
    public bool cuentaAtrasFinalizada;

    Coroutine cambiarVideoCr = null;

    private void Awake()
    {
        instance = this;
        // The search runs only when no light is assigned. The sun light must be the first child of
        // "LucesCircuito". The flares are then read from that parent object and all its
        // descendants, so the light itself is included.
        if (luzSol == null)
        {
            luzSol = GameObject.Find("LucesCircuito").transform.GetChild(0).gameObject;
            if (luzSol.GetComponent<Light>())
            {
                luzSol.GetComponent<Light>().cullingMask = GameManager.instance.layersLuzCircuito;
            }

            //con padre de luz sol
            lensFlaresSky = luzSol.transform.parent.GetComponentsInChildren<LensFlare>();
        }

        // EmpezarCarrera records the state before its own switch to IniciandoCarrera. If the state
        // set here is still IniciandoCarrera at that point, the master skips the radio, the
        // countdown and the circuit-2 activation, and the race ends in EnCarreraDeEspera.
        if (PhotonNetwork.isMasterClient && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            GameManager.instance.carreraDeEspera = true;
            GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.IniciandoCarrera);
        }

        // Detaches the object from its parent and moves it 500 units below the world origin.
        transform.SetParent(null);
        transform.position = Vector3.up * -500f;
    }

    public void SetActiveLensFlares(bool encender)
    {
        foreach (var item in lensFlaresSky)
        {
            item.enabled = encender;
        }
    }

    private void OnDestroy()
    {
        // videoPlayer is set only by PonerVideo, so the handler is removed only when a video was
        // actually started.
        if (videoPlayer != null) videoPlayer.errorReceived -= EventoErrorVideo;
    }

    public void IniciarCarrera()
    {        
        StartCoroutine(EmpezarCarrera());
    }

    IEnumerator EmpezarCarrera()
    {
        // Video starts allowed when it is forced on or the build is not Demo. Low quality, a
        // disallowed config or a stored error each veto it. For example, a Demo build without the
        // force flag gets no video whatever the other checks say.
        bool ponerVideo = Progreso.PlayerProgreso.instance.ForzarAnzuTelesOff || Config.monetizacion != Config.Monetizacion.Demo;
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            ponerVideo = false;
        }
        if (!Config.videoPermitido)
        {
            ponerVideo = false;
        }
        if (PersistentDataManager.GetInt("errorEnVideo") == 1)
        {
            ponerVideo = false;
        }        
        
        Progreso.PlayerProgreso.instance.nombreIDDeCarreraRevanchaOnline = "";

        // This runs before the first yield, so the pool exists within the same frame as the
        // IniciarCarrera call.
        GameManager.instance.controladorIndicadorFusiones.CrearPoolIndicadoresFusion();
        
        if (ponerVideo)
        {
            PonerVideo();
        }
        else
        {
            // Without video, CambiarVideo never runs and the countdown screen stays up.
            videoPlayer_GO.SetActive(false);
        }

        /////////////////////////Preparamos los datos de las referencias con fotón///////////////
        if (!PhotonNetwork.isMasterClient) // Si no soy el master accedo a la info y preparo todo
        {
            // Only non-master clients fill in the car data here. One car key with no photon view
            // counts as a disconnection, and the coroutine ends before any state change.
            foreach (var item in PartidaSync.instance.datosCoches.Keys)
            {
                if (PartidaSync.instance.DameCochePhotonView(item) == null)
                {
                    GameManager.instance.DisconnectedOnline("#TryingToConnect");
                    yield break;
                }
                CochePhoton miCoche = PartidaSync.instance.DameCochePhotonView(item).GetComponent<CochePhoton>();

                Coches tipoCoche = miCoche.miTipoDeCoche;

                // An empty name or country is taken first from the synced dictionaries, then from
                // GameManager's per-car default. An empty nick falls back to the car's
                // registration.
                if (miCoche.datosPiloto.nombre == null || miCoche.datosPiloto.nombre == "")
                {
                    if (PartidaSync.instance.nombresPilotos.ContainsKey(item))
                        miCoche.datosPiloto.nombre = PartidaSync.instance.nombresPilotos[item];
                    else
                        miCoche.datosPiloto.nombre = GameManager.instance.pilotoDelCoche(tipoCoche);
                }

                if (miCoche.datosPiloto.pais == null || miCoche.datosPiloto.pais == "")
                {
                    if (PartidaSync.instance.banderasPilotos.ContainsKey(item))
                        miCoche.datosPiloto.pais = PartidaSync.instance.banderasPilotos[item];
                    else
                        miCoche.datosPiloto.pais = GameManager.instance.paisDelCoche(tipoCoche);
                }


                // The first car marked soyJugador becomes the local car.
                if (GameManager.instance.miCochePhoton == null && miCoche.soyJugador) GameManager.instance.miCochePhoton = miCoche;

                if (miCoche.datosPiloto.nick == null || miCoche.datosPiloto.nick == "")
                {
                    miCoche.datosPiloto.nick = GameManager.instance.matriculaDelCoche(tipoCoche);
                }

                try
                {
                    // Any exception while adding a car's pit sign is ignored, and the loop goes on
                    // to the next car.
                    GameManager.instance.eleccionCartelEnBoxes.AñadirCartel(PartidaSync.instance.datosCoches[item].posicion, miCoche.transform);
                }
                catch
                {

                }
            }
        }
        /////////////////////////Preparamos los datos de las referencias con fotón///////////////

        GameManager.estadosDelJuego estadoAnterior = GameManager.instance.estadoActualDelJuego;
        // estadoAnterior holds the state from before this call. The later checks use it to tell a
        // real start apart from a master whose Awake already set IniciandoCarrera.
        GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.IniciandoCarrera);

        // This path covers the master, and any client where no car had soyJugador set.
        if (GameManager.instance.miCochePhoton == null && GameManager.instance.tJugador != null)
        {
            GameManager.instance.miCochePhoton = GameManager.instance.tJugador.GetComponent<CochePhoton>();
        }

        if (GameManager.instance.miCochePhoton == null)
        {
            GameManager.instance.DisconnectedOnline("#TryingToConnect");
            yield break;
        }

        GameManager.instance.miCochePhoton.posSalida = GameManager.instance.miCochePhoton.posicion;

        GameManager.instance.empezarAGenerarCochesOnline = true;

        // Rain or cloud music starts here, before the countdown. The later music call checks
        // isPlaying, so this song is not restarted.
        if(ManagerSonidos.instance.DimeCancionEnFuncionDelCircuito() == "MusicaLluviaONublado")
        {
            ManagerSonidos.instance.reproduceMusica(GameManager.instance.audioSourceMusica, "MusicaLluviaONublado", 1);
        }

        posLogoinicial = logoTK.localPosition;
        // The radio and countdown sound are skipped only for a master whose previous state was
        // already IniciandoCarrera. Timeline: radio after 0.5 s, the "321Salida" sound 3.5 s
        // later.
        if (!PhotonNetwork.isMasterClient || estadoAnterior != GameManager.estadosDelJuego.IniciandoCarrera)
        {
            yield return WaitsForCorutines.dameEspera(0.5f);
            GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.RepasoParrilla);

            yield return WaitsForCorutines.dameEspera(3.5f);
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("321Salida", 1f);
        }
        
        if (PhotonNetwork.isMasterClient)
        {
            IRDS.Game.IRDSStatistics.Instance.StartTheRace();

            // Only on circuit 2, on a real start, and when ramps are not always off, does the
            // master ask PartidaSync to activate the circuit.
            if (Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(2) && estadoAnterior != GameManager.estadosDelJuego.IniciandoCarrera && Progreso.PlayerProgreso.instance.rampaDinamicas != Progreso.PlayerProgreso.EstadoRampasDinamicas.ApagadasSiempre)
            {
                PartidaSync.instance.ActivarCircuito(1);
            }
        }

        // Same condition as the radio block above, so the same starts skip the countdown.
        if (!PhotonNetwork.isMasterClient || estadoAnterior != GameManager.estadosDelJuego.IniciandoCarrera)
        {
            // Clearing the flag here sends the race to EnCarrera below, unless another path sets
            // it again.
            GameManager.instance.carreraDeEspera = false;

            if (CuentaAtras != null)
            {
                CuentaAtras.gameObject.SetActive(true);
                logoTK.gameObject.SetActive(false);

                SpriteRenderer sprCuentaAtras = CuentaAtras.GetComponent<SpriteRenderer>();

                cuentaAtrasAnim.Play();

                if (Config.juegoSinVR)
                {
                    GameManager.instance.indicadores.IniciarAnimacionCuentaAtrasNoVR();
                }

                // The ramp setup runs only when the current circuit's name matches circuit number
                // 3 to 8, 10, 12, 13, 14, 20 or 22.
                if ((Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(3)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(4)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(5)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(6)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(7)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(8)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(10)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(12)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(13) 
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(14)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(20)
                    || Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(22)))
                {
                    var circuitoModificado = GameObject.Find("CIRCUITO_mod");
                    ActivadorObjetosEspecialesCircuito activadorObjetosEspecialesCircuito = null;

                    if (circuitoModificado) activadorObjetosEspecialesCircuito = circuitoModificado.GetComponent<ActivadorObjetosEspecialesCircuito>();

                    if (activadorObjetosEspecialesCircuito)
                    {
                        // With the ramps always off, the "CIRCUITO_mod" object is hidden. Both
                        // always-on and moving modes call Activar.
                        activadorObjetosEspecialesCircuito.ActivadaSiempre = Progreso.PlayerProgreso.instance.rampaDinamicas;

                        switch (Progreso.PlayerProgreso.instance.rampaDinamicas)
                        {
                            case Progreso.PlayerProgreso.EstadoRampasDinamicas.ApagadasSiempre:
                                var go = GameObject.Find("CIRCUITO_mod");
                                if (go != null) go.SetActive(false);
                                break;
                            case Progreso.PlayerProgreso.EstadoRampasDinamicas.EncendidasSiempre:
                                activadorObjetosEspecialesCircuito.Activar();
                                break;
                            case Progreso.PlayerProgreso.EstadoRampasDinamicas.Moviendose:
                                activadorObjetosEspecialesCircuito.Activar();
                                break;
                            default:
                                break;
                        }
                    }
                }

                // With a countdown object the stage totals 0.5 + 3.5 + 4 = 8 s; without one it
                // totals 0.5 + 3.5 + 3 = 7 s.
                yield return WaitsForCorutines.dameEspera(4f);
            }
            else
            {
                yield return WaitsForCorutines.dameEspera(3f);
            }            
        }

        // GameObject.Find returns only active objects, so the null check also covers a
        // "CIRCUITO_mod" that the ramp switch has already hidden.
        if(GameManager.instance.carreraDeEspera || (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades && Progreso.PlayerProgreso.instance.rampaDinamicas == Progreso.PlayerProgreso.EstadoRampasDinamicas.ApagadasSiempre))
        {
            var go = GameObject.Find("CIRCUITO_mod");
            if (go != null) go.SetActive(false);
        }

        cuentaAtrasFinalizada = true;

        //Poner música        
        if (Config.volumenMusica > 0f && !GameManager.instance.audioSourceMusica.isPlaying)
        {
            ManagerSonidos.instance.reproduceMusica(GameManager.instance.audioSourceMusica, ManagerSonidos.instance.DimeCancionEnFuncionDelCircuito(), 1);
        }

        Progreso.PlayerProgreso.instance.GuardarTiempoDeJuego();
        GameManager.instance.tiempoAlDarleAEnter = -1f;

        // carreraDeEspera chooses the final state. It stays true only for the master start that
        // skipped the countdown.
        if (GameManager.instance.carreraDeEspera)
            GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.EnCarreraDeEspera);
        else
        {
            GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
        }

        GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.InicioCarrera);
        
        GameManager.instance.indicadores.EmpezarCarrera();

        logoTK.gameObject.SetActive(true);
        logoTK.localPosition = posLogoinicial;

        if (CuentaAtras != null) CuentaAtras.gameObject.SetActive(false);

        // The video swap begins only after the countdown and the state change.
        if (ponerVideo)
        {
            cambiarVideoCr = StartCoroutine(CambiarVideo());
        }

        // A master in a friends-only online race with no bots and fewer than 2 players records
        // that it played with nobody.
        if (PhotonNetwork.isMasterClient && estadoAnterior != GameManager.estadosDelJuego.IniciandoCarrera && Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            if(PhotonNetwork.playerList.Length < 2 && Progreso.PlayerProgreso.instance.partidaConAmigosSinBots)
            {
                GameManager.instance.heJugadoConAlguien = false;
            }
        }
    }    

    void PonerVideo()
    {
        // The value is 0 during setup and 1 at the end, so a 0 is left stored if any step in
        // between throws.
        PersistentDataManager.SetInt("ejecucionDeVideo", 0);

        VideoClip v;
        
        // Random.Range with integers excludes its maximum, so any clip from 0 to Length-1 can be
        // picked. videos must not be empty.
        v = videos[Random.Range(0, videos.Length)];        

        videoPlayer = videoPlayer_GO.GetComponent<VideoPlayer>();
        // Subscribed once per started video and removed in OnDestroy.
        videoPlayer.errorReceived += EventoErrorVideo;

        videoPlayer.clip = v;
        videoPlayer.gameObject.SetActive(true);
        videoPlayer.Play();
        videoPlayer.isLooping = true;

        PersistentDataManager.SetInt("ejecucionDeVideo", 1);
    }

    /// <summary>
    /// Waits 2 s, fades the black sprite in, hides the countdown screen, shows the video object,
    /// then fades back out.
    /// </summary>
    IEnumerator CambiarVideo()
    {
        //Espera
        yield return WaitsForCorutines.dameEspera(2);

        //Fade in
        float t = 0;
        var colorFade = fadeNegro.color;
        fadeNegro.gameObject.SetActive(true);
        // t adds up real frame time, so each fade takes about one second at any frame rate. Lerp
        // clamps t above 1, so alpha ends at exactly 1; at t = 0.5 it is 0.5.
        while (t < 1)
        {
            t += Time.deltaTime;

            colorFade.a = Mathf.Lerp(0, 1, t);
            fadeNegro.color = colorFade;

            yield return null;
        }
        
        pantallaCuentaAtras.SetActive(false);

        //Video ON
        videoPlayer_GO.SetActive(true);

        //Fade Out
        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime;

            colorFade.a = Mathf.Lerp(1, 0, t);
            fadeNegro.color = colorFade;

            yield return null;
        }
        fadeNegro.gameObject.SetActive(false);
    }

    public void QuitarVideo()
    {
        logoTK.gameObject.SetActive(true);
        pantallaCuentaAtras.SetActive(true);
        logoTK.localPosition = posLogoinicial;
    }

    void EventoErrorVideo(VideoPlayer source, string msg)
    {
        // This flag goes from 0 to 1 only once and is never cleared here.
        if (PersistentDataManager.GetInt("HanVueltoAPetarLosVideos") == 0) PersistentDataManager.SetInt("HanVueltoAPetarLosVideos", 1);

        Debug.LogError("Error en video: " + msg);
        // The stored flag makes EmpezarCarrera skip video in later races. Clearing videoPermitido
        // blocks video through the config check as well.
        PersistentDataManager.SetInt("errorEnVideo", 1);
        Config.videoPermitido = false;
        source.Stop();
    }
}
