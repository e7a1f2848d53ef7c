/*
 * Runs the end-of-race podium. AñadirJugador and SetearPilotoIA fill the slots in pilotosEnPodio,
 * give trophies to the top three and pick celebration animations through DarRandom, which shares
 * randomsQueHanSalido so that an id is not handed out twice until its range is spent. Start
 * reports rematch and tournament results to the session and, outside VR, parks the race camera at
 * the podium. Update re-seats the VR player, applies a timeout and, depending on mode and input,
 * starts VolverAlMenu once; that coroutine saves progress and moves on to the tutorial, the next
 * race or the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using Progreso;
using Rewired;

public class PodioFinalCarrera : MonoBehaviour
{
    public Transform[] pilotosEnPodio;
    /// <summary>
    /// One flag per animation id, with id n at index n-1. True means the id is still free;
    /// DarRandom clears the flag when it hands the id out, so podium pilots don't share an
    /// animation.
    /// </summary>
    private bool[] randomsQueHanSalido = new bool[40];

    GameObject posiciones;
    public RuntimeAnimatorController newAnimator;
    public Transform targetCamera;


    public Material materialGallus;
    public Material materialCamel;
    public Material materialMcAlien;
    public Material materialGerman;
    public Material materialGrandToro;
    public Material materialMiniToro;
    public Material materialCaballino;
    public Material materialSnake;
    public Material materialOlive;
    public Material materialEagle;
    /// <summary>
    /// Trophies for positions 1 to 3, indexed like pilotosEnPodio; later positions get none.
    /// </summary>
    public Transform[] copas;
    const int numMaxAnim = 40;
    /// <summary>
    /// Seconds after which Update leaves the podium on its own. The online master waits an extra
    /// 0.5 s.
    /// </summary>
    public float tiempoMusica;
    private float tiempo;
    /// <summary>
    /// Hard timeout in seconds. Update raises it to 45 for online events and the AI tournament.
    /// </summary>
    private float tiempoMaximoEnPodio = 25;
    /// <summary>
    /// Latch so that the offline button exit starts the leave sequence only once.
    /// </summary>
    private bool cargandoEscena;
    bool votaRevancha;
    EventosEspeciales eventoEspecial;

    /// <summary>
    /// Returns the team material for a car. The type is read from coche's CochePhoton or, when
    /// coche is null and tipoCoche is given, from that enum value. Three car types share each
    /// material; for example, Mustang, Kart and F1_Eagle all give materialEagle. Any type not
    /// listed keeps the starting value, materialMcAlien.
    /// </summary>
    private Material DimeMaterialEnFuncionDelCoche(GameObject coche, int tipoCoche = -1)
    {
        Material materialGallusRed = materialMcAlien;
        Coches tipoCocheEnElPodio;
        if (!coche && tipoCoche != -1)
        {
            tipoCocheEnElPodio = (Coches)tipoCoche;
        }
        else
        {
            tipoCocheEnElPodio = coche.GetComponent<CochePhoton>().miTipoDeCoche;
        }
        switch (tipoCocheEnElPodio)
        {

            //otros
            case Coches.Bmw:
            case Coches.AlfaRomeo:
            case Coches.F1_Snake:
                materialGallusRed = materialSnake;
                break;

            case Coches.Ferrari:
            case Coches.TestaRossa:
            case Coches.F1_Caballino:
                materialGallusRed = materialCaballino;
                break;

            case Coches.Mini:
            case Coches.Citroen2Caballos:
            case Coches.F1_Camel:
                materialGallusRed = materialCamel;
                break;

            case Coches.MercedesAMG:
            case Coches.Gullwing:
            case Coches.F1_German:
                materialGallusRed = materialGerman;
                break;

            case Coches.Bugatti:
            case Coches.JaguarCoupe:
            case Coches.F1_Olive:
                materialGallusRed = materialOlive;
                break;

            case Coches.Competicion:
            case Coches.RenaultCopaTurbo:
            case Coches.F1_Gallus:
                materialGallusRed = materialGallus;
                break;
            case Coches.Delorean:
            case Coches.McLaren:
            case Coches.F1_McAlien:
                materialGallusRed = materialMcAlien;
                break;
            case Coches.Furgo:
            case Coches.Escarabajo:
            case Coches.F1_MiniToro:
                materialGallusRed = materialMiniToro;
                break;
            case Coches.Kart:
            case Coches.Mustang:
            case Coches.F1_Eagle:
                materialGallusRed = materialEagle;
                break;
            case Coches.Lambito:
            case Coches.KITT:
            case Coches.F1_GrandToro:
                materialGallusRed = materialGrandToro;
                break;

        }

        return materialGallusRed;
    }

    /// <summary>
    /// Marks every animation id as free again each time the podium is enabled.
    /// </summary>
    void OnEnable()
    {
        for(int i=0;i< numMaxAnim; i++)
        {
            randomsQueHanSalido[i]=true;
        }
    }

    void Start()
    {
        for (int i = 0; i < numMaxAnim; i++)
        {
            randomsQueHanSalido[i] = true;
        }

        // Start repeats the reset, then tells the session sync that losing the master is
        // acceptable from here on.
        PartidaSync.instance.daIgualQueMasterSeDesconecte = true;
        // Only the master publishes the rematch id and the AI event points. The id is the master's
        // nick plus a random suffix from 0 to 99, and it is also stored in player progress.
        if (PhotonNetwork.isMasterClient)
        {
            //Miramos que tengamos revancha
            string nick = GameManager.instance.miCochePhoton.datosPiloto.nick + Random.Range(0, 100); ;
            PartidaSync.instance.InformarDeRevancha(nick);
            PartidaSync.instance.InformarDePuntosIaEvento();
            Progreso.PlayerProgreso.instance.nombreIDDeCarreraRevanchaOnline = nick;
        }

        // Counts the leading non-empty circuit names, at most four; two named circuits followed by
        // an empty one give 2. When the current race number has reached that count, this was the
        // last race, so the final tournament points are reported. AI-driven or ghost-AI cars also
        // send their team from gestorMejoras.
        int numVueltas = 0;
        for (int i = 0; i < 4; i++)
        {
            if (Config.circuito[i] != "")
            {
                numVueltas++;
            }
            else
            {
                break;
            }
        }

        if (Config.numeroActualDeCarrera >= numVueltas)
        {
            string nombreSecundarioDefault = GameManager.instance.miCochePhoton.datosPiloto.nombre;
            if (GameManager.instance.miCochePhoton.esDeIA || GameManager.instance.miCochePhoton.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.fantasmaIA)
            {
                PartidaSync.instance.InformarDePuntosFinalesTorneo(nombreSecundarioDefault, Progreso.PlayerProgreso.instance.numeroDePuntosEnElTorneo, GameManager.instance.miCochePhoton.datosPiloto.rango, GameManager.instance.miCochePhoton.datosPiloto.pais, (int)GameManager.instance.gestorMejoras.DimeMiEquipo(GameManager.instance.miCochePhoton.miTipoDeCoche));
            }
            else
            {
                PartidaSync.instance.InformarDePuntosFinalesTorneo(nombreSecundarioDefault, Progreso.PlayerProgreso.instance.numeroDePuntosEnElTorneo, GameManager.instance.miCochePhoton.datosPiloto.rango, GameManager.instance.miCochePhoton.datosPiloto.pais);
            }
        }

        //SI NO ES JUEGO DE VR, HACEMOS UN PODIO AGRADECIDO  
        if (Config.juegoSinVR)
        {
            // Without VR, the race camera loses its car-follow script and is parented to the
            // podium at a fixed local offset, aimed at targetCamera. The enPodio flag keeps this
            // from being applied twice.
            if (!GameManager.instance.camaraiRDS.GetComponent<CamaraSeguidoraCocheFinCarrera>().enPodio)//si no es juego VR no acercamos la camara al podio, lo miramos desde lejos
            {
                GameManager.instance.camaraiRDS.GetComponent<IRDS.Camara.IRDSCarCamera>().enabled = false;
                GameManager.instance.camaraiRDS.transform.SetParent(this.transform);
                GameManager.instance.camaraiRDS.transform.localPosition = new Vector3(4.5f, -7.5f, 3.3f);
                GameManager.instance.camaraiRDS.transform.localEulerAngles = new Vector3(-90, 0, 180);
                GameManager.instance.camaraiRDS.GetComponent<CamaraSeguidoraCocheFinCarrera>().enPodio = true;
                GameManager.instance.camaraiRDS.GetComponent<CamaraSeguidoraCocheFinCarrera>().acercarse = false;
                GameManager.instance.camaraiRDS.GetComponent<CamaraSeguidoraCocheFinCarrera>().target = targetCamera;
            }
        }
    }

    Transform posicionCabeza;
    Touch dedo;
    /// <summary>
    /// Moves the VR play area so the headset ends up at posicionCabeza. It scales the area to 1.5,
    /// takes the anchor's rotation, cancels the head's own local yaw and keeps only the yaw, then
    /// shifts by the gap between the head and the anchor. posicionCabeza must already have been
    /// created by waiit.
    /// </summary>
    void ColocarJugadorEnSuSitio()
    {
        Transform tJugador = GameManager.instance.tZonaDeJuego;

        // Clearing this flag stops Update from re-seating through it on later frames.
        AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas = false;
        tJugador.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        tJugador.rotation = posicionCabeza.rotation;
        tJugador.Rotate(Vector3.up, -GameManager.instance.tCabeza.localRotation.eulerAngles.y);
        tJugador.eulerAngles = new Vector3(0, tJugador.eulerAngles.y, 0);
        tJugador.position = posicionCabeza.position;
        Vector3 v = GameManager.instance.tCabeza.transform.position - posicionCabeza.position;
        tJugador.position -= v;
    }

    float tiempoEnPodio;
    bool jugadorColocado;

    Coroutine volviendoAMenu;
    /// <summary>
    /// Leaves the podium: fades to black, saves progress, then branches by mode. A first-ever
    /// finish goes to the tutorial scene. Online friends races go to the rematch, online events to
    /// the next tournament race and the AI tournament to its next race. Anything else returns to
    /// the sofa scene or the main menu.
    /// </summary>
    IEnumerator VolverAlMenu()
    {
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1);

        DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();

        // The flag is set before loading, so this branch is taken only while the stored value is
        // still 0.
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            if (GameManager.instance)
            {
                Destroy(GameManager.instance.gameObject);
            }
            LoadingCamera.instance.CargarEscena("EscenaTutorial", false);
            yield break;
        }


        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
            {
                RevanchaCarreraConAmigos();
                yield break;
            }
            else if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline)
            {
                //ESperamos un poco para que las mierdas se vayan todas a la vez, la idea es que el Master espere sabiendo cuantos jugadores quedan
                int numIntento = 0;
                // The master polls every 0.5 s, at most six times (about 3 s), while other players
                // are still in the room, then waits 2 s more before leaving.
                if (PhotonNetwork.isMasterClient)
                {
                    while (PhotonNetwork.playerList.Length > 1 && numIntento < 6)
                    {
                        yield return WaitsForCorutines.dameEspera(0.5f);

                        numIntento++;
                    }
                    yield return WaitsForCorutines.dameEspera(2);
                }

                SeguirConTorneo();
                yield break;
            }
        }else if(Config.modoDeJuego == Config.ModosDeJuego.torneoIA)
        {
            SeguirTorneoOffline();
            yield break;
        }




        // Stored before the GameManager is destroyed and the menu scene loads.
        Progreso.PlayerProgreso.instance.tiempoFinalCarrera = Time.time;
        if (GameManager.instance)
        { 
            Destroy(GameManager.instance.gameObject);
        }
        // Launches from the arcade menu return to the sofa scene; all others return to the main
        // menu.
        if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
        {
            LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
        }
        else
        {
            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
        }
    }


    /// <summary>
    /// Advances to the next event race. The counter is incremented first, so circuito is read at
    /// the new number minus one: after race 2 the counter becomes 3 and circuito[2] is checked. An
    /// empty name ends the tournament; any other name reloads the race scene "Inicio". The session
    /// is dropped and the GameManager and sound manager are destroyed before loading.
    /// </summary>
    void SeguirConTorneo()
    {
        // Waiting limit for the next online race; the friends rematch uses 20.
        Config.tiempoMaxEsperaOnline = 60;
        Config.numeroActualDeCarrera++;
        PartidaSync.instance.daIgualQueMasterSeDesconecte = true;
        PhotonNetwork.Desconectarse();
        if (GameManager.instance)
        {
            Destroy(GameManager.instance.gameObject);
        }
        if (ManagerSonidos.instance)
        {
            Destroy(ManagerSonidos.instance.gameObject);
        }
        if (Config.circuito[Config.numeroActualDeCarrera - 1] == "")
        {
            Progreso.PlayerProgreso.instance.heAcabadoTorneo = true;
            if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
            {
                LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
            }
            else
            {
                LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
            }
        }else
        { 
              LoadingCamera.instance.CargarEscena("Inicio", false);
        }
        
    }

    /// <summary>
    /// Same flow as SeguirConTorneo with a shorter online wait, plus a bounds check so that running
    /// past the end of circuito also counts as the tournament being finished.
    /// </summary>
    void RevanchaCarreraConAmigos()
    {
        Config.tiempoMaxEsperaOnline = 20;      
        Config.numeroActualDeCarrera++;
        PartidaSync.instance.daIgualQueMasterSeDesconecte = true;
        PhotonNetwork.Desconectarse();
        if (GameManager.instance)
        {
            Destroy(GameManager.instance.gameObject);
        }
        if (ManagerSonidos.instance)
        {
            Destroy(ManagerSonidos.instance.gameObject);
        }
        if (Config.circuito.Length <= Config.numeroActualDeCarrera - 1 || Config.circuito[Config.numeroActualDeCarrera - 1] == "")
        {
            Progreso.PlayerProgreso.instance.heAcabadoTorneo = true;
            if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
            {
                LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
            }
            else
            {
                LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
            }
        }
        else
        {
            LoadingCamera.instance.CargarEscena("Inicio", false);
        }

    }

    /// <summary>
    /// Offline tournament variant. No wait limit is set, and more than four races or an empty next
    /// circuit name ends the tournament.
    /// </summary>
    void SeguirTorneoOffline()
    {
        Config.numeroActualDeCarrera++;
        PhotonNetwork.Desconectarse();
        if (GameManager.instance)
        {
            Destroy(GameManager.instance.gameObject);
        }
        if (ManagerSonidos.instance)
        {
            Destroy(ManagerSonidos.instance.gameObject);
        }
        // The race-count test comes first, so the short-circuit stops circuito from being read
        // past its fourth entry.
        if (Config.numeroActualDeCarrera > 4 || Config.circuito[Config.numeroActualDeCarrera - 1] == "")
        {
            Progreso.PlayerProgreso.instance.heAcabadoTorneo = true;
            if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
            {
                LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
            }
            else
            {
                LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
            }
        }
        else
        {
            LoadingCamera.instance.CargarEscena("Inicio", false);
        }
    }

    void Update()
    {
  
        // Re-seats the player whenever the headset is put on or a recenter is requested.
        if (AccionesJugador.instance.recolocarCamaraUp || AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas)
        {
            ColocarJugadorEnSuSitio();
        }


        //Queremos que pasado un cierto tiempo nos vayamos al menú por si acaso
        tiempoEnPodio += Time.deltaTime;

 

            // Online events and the AI tournament get 45 seconds instead of the default 25.
            if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline || Config.modoDeJuego == Config.ModosDeJuego.torneoIA)
            {
                tiempoMaximoEnPodio = 45;
            }

        // Timeout path: resets the counter, destroys the GameManager instance and loads the main
        // menu scene directly, without VolverAlMenu's fade or save.
        if (tiempoEnPodio > tiempoMaximoEnPodio)
        {
            tiempoEnPodio = 0;
            if (GameManager.instance)
            {
                Destroy(GameManager.instance);
            }
            SceneManager.LoadScene("Menu_TouringKarts 1");
            
        }

        if (Input.touchCount > 0)
        {
            dedo = Input.GetTouch(0);
        }


        bool volver = false;

            // Exit rules. The online master leaves 0.5 s later than other online clients, which
            // leave at tiempoMusica. Offline, the player may leave by the menu or accept button or
            // after tiempoMusica, but only once seated (jugadorColocado) and past 3 s.
            // volviendoAMenu keeps the coroutine from being started twice.
            if (PhotonNetwork.isMasterClient && Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
            {
                //en modo online revancha, el jugador Master tiene que salir
                if (tiempo > tiempoMusica + 0.5f && volviendoAMenu == null)
                {
                    volviendoAMenu = StartCoroutine(VolverAlMenu());
                }
            }
            else if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
            {
                if (tiempo > tiempoMusica && volviendoAMenu == null)
                {
                    volviendoAMenu = StartCoroutine(VolverAlMenu());
                }
            }else{
                if (AccionesJugador.instance.menu || AccionesJugador.instance.aceptar || tiempo > tiempoMusica)
                {

                     if (!cargandoEscena && jugadorColocado && tiempo>3)//Cuando el jugador se haya colocado en el podio es que ya tiene las gafas puestas, en ese momento puede presionar el botón
                     {
                       cargandoEscena = true;
                            if (volviendoAMenu == null)
                            {
                                volviendoAMenu = StartCoroutine(VolverAlMenu());
                            }
                     }

                }

                if (volver && volviendoAMenu == null)
                {
                    volviendoAMenu = StartCoroutine(VolverAlMenu());
                }
            }

        // Incremented after the checks, so each frame compares against the time up to the previous
        // frame.
        tiempo += Time.deltaTime;
    }

    /// <summary>
    /// Puts the pilot who finished at posicion (1-based) onto the podium. A normal pilot takes the
    /// slot's transform. If the index falls outside pilotosEnPodio, the error is caught and logged,
    /// and the method returns having only reparented the pilot. With fantasma the pilot keeps its
    /// own pose.
    /// </summary>
    public void AñadirJugador(GameObject pilotoGO,int posicion, bool fantasma = false)
    {
        pilotoGO.transform.SetParent(this.transform);
        if (!fantasma)
        {
            try
            {
                pilotoGO.transform.position = pilotosEnPodio[posicion - 1].transform.position;
                pilotoGO.transform.rotation = pilotosEnPodio[posicion - 1].transform.rotation;
            }
            catch
            {

                Debug.Log("ERROR al añadir jugador");
                return;
            }
        }

        Piloto llamaDeEquipo= pilotoGO.GetComponentInChildren<Piloto>();

        if (fantasma)
        {
            // For a ghost, the first grandchild of the hand model's right hand gets a 0.1 sphere
            // collider and a fixed local pose. The body's LOD1, LOD2 and optional shadow children
            // are removed.
            Transform manoUsadaConCopa = pilotoGO.GetComponentInChildren<Piloto>().manoNegraParaRivalOnlineDcha.transform.GetChild(0).GetChild(0);
            manoUsadaConCopa.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
            pilotoGO.GetComponentInChildren<Piloto>().manoNegraParaRivalOnlineDcha.transform.GetChild(0).GetChild(0).gameObject.AddComponent<SphereCollider>().radius = 0.1f;
          
            manoUsadaConCopa.localPosition = new Vector3(0, 0.025f, 0.016f);
            manoUsadaConCopa.localEulerAngles = new Vector3(-162, -88, 128);

            Transform meshPiloto = pilotoGO.transform.Find("MeshCuerpo");
            Destroy(meshPiloto.Find("LOD1").gameObject);
            Destroy(meshPiloto.Find("LOD2").gameObject);
            if (meshPiloto.Find("SombraPiloto")) { Destroy(meshPiloto.Find("SombraPiloto").gameObject); }
        }

        //Si estamos en VR, le damos la copa, la dejamos si soy Alienígena!
        if (!fantasma && !Config.juegoSinVR && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza || (fantasma && llamaDeEquipo.deboActivarLimbsCabezaSegunRed))
        {
            // Reached when the condition above holds. Since && binds before ||, it reads as
            // (non-ghost, VR, controls not head-only) or (ghost with
            // deboActivarLimbsCabezaSegunRed). The trophy then stands on the podium at the pilot's
            // x, not held (cogida false), and both hand bones get 0.1 sphere colliders.
            if (posicion <= 3)
            {
                copas[posicion - 1].SetParent(this.transform);
                copas[posicion - 1].localPosition = new Vector3(pilotoGO.transform.localPosition.x, -0.9f, 1.81f);
                copas[posicion - 1].localEulerAngles = new Vector3(90, -180, -180);
                copas[posicion - 1].GetComponent<Copas>().piloto = pilotoGO.GetComponentInChildren<Piloto>();
                copas[posicion - 1].GetComponent<Copas>().SetFinal();
                copas[posicion - 1].GetComponent<Copas>().cogida = false;
            }
            pilotoGO.GetComponentInChildren<Piloto>().tHuesoManoDcha.gameObject.AddComponent<SphereCollider>().radius=0.1f;
            pilotoGO.GetComponentInChildren<Piloto>().tHuesoManoIzda.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
        }
        else//Si no estamos en VR le ponemossss la copa en la mano!
        {
            // Otherwise the trophy is parented into a hand with a fixed pose per position: the
            // right hand for 1st and 2nd, the left for 3rd. It is marked as held.
            if (posicion <= 3)
            {
                Vector3 posCopa = Vector3.zero;
                Vector3 rotCopa = Vector3.zero;

                if (posicion == 1)
                {
                    posCopa = new Vector3(0.006f, -0.291f, -0.315f);
                    rotCopa = new Vector3(6.219f, -94.13f, -117.012f);
                }
                else if (posicion == 2)
                {
                    posCopa = new Vector3(-0.044f, -0.29f, -0.222f);
                    rotCopa = new Vector3(3.42f, -85.33f, -106.71f);
                }
                else
                {
                    posCopa = new Vector3(-0.264f, -0.018f, 0.077f);
                    rotCopa = new Vector3(262.14f, 79.86f, -71.59f);
                }

                Transform manoUsada;
                if (posicion != 3)
                {
                    manoUsada = llamaDeEquipo.tHuesoManoDcha;
                }
                else
                {
                    manoUsada = llamaDeEquipo.tHuesoManoIzda;
                }

                copas[posicion - 1].SetParent(manoUsada);
                copas[posicion - 1].localPosition = posCopa;
                copas[posicion - 1].localEulerAngles = rotCopa;
                copas[posicion - 1].GetComponent<Copas>().piloto = pilotoGO.GetComponentInChildren<Piloto>();
                copas[posicion - 1].GetComponent<Copas>().cogida = true;
            }
        }

        Destroy(pilotosEnPodio[posicion - 1].gameObject);//quitamos el maniqui
        pilotosEnPodio[posicion - 1] = pilotoGO.transform;//seteamos el nuevo piloto como oficial

        int animHalloween = -1;
        int cascoEspecial = 1;

        // Halloween swaps in helmet variant 3 and forces animation 20. Navidad and Ninguno keep
        // the defaults: helmet 1 and no forced animation.
        switch (eventoEspecial)
        {
            case EventosEspeciales.Halloween:
                cascoEspecial = 3;
                animHalloween = 20;
                break;
            case EventosEspeciales.Navidad:
               
                break;

        }

        if (!fantasma)
        {
            //Reproducimos animacion aleatoria
            int animacion =1;//en 0 solo estan los maniquis
            // The finishing fraction chooses the animation band. 1st always plays 1, 2nd and 3rd
            // get 2 or 3, up to 75% of the field gets 10–17 and the rest get 30–32, since
            // Random.Range excludes its upper bound. With 8 cars, 6th gives 0.75 and the middle
            // band, while 7th gives 0.875 and the last band.
            float progresoFueraDeUno = (float)posicion / (float)PartidaSync.instance.datosCoches.Count;
            if (posicion == 1)
            {
                animacion = 1;
            }
            else if (posicion <= 3)
            {
                animacion = DarRandom(2, 4);
            }
            else if (progresoFueraDeUno <= 0.75f)//entre el 3 y el 75% del grid
            {
                if (animHalloween == -1)
                {
                    animacion = DarRandom(10, 18);
                }
                else
                {
                    animacion = animHalloween;
                }
            }
            else//último cuarto/cuarta parte del grid
            {
                if (animHalloween == -1)
                {
                        animacion = DarRandom(30, 33);
                }
                else
                {
                    animacion = animHalloween;
                }
            }

            // The Animator sits on the first child of the slot's pilot, and its "Animacion"
            // integer selects the clip.
            pilotosEnPodio[posicion - 1].GetChild(0).GetComponent<Animator>().SetInteger("Animacion", animacion);

            // Only the local player's own pilot triggers seating the VR play area onto the podium.
            if (pilotoGO.transform.GetChild(0).GetComponent<Piloto>().miConfigKart.soyJugador)
            {
                StartCoroutine(waiit());
            }
            
            
        }
        else
        {
            // Ghost: layer 1 of its Animator is switched off. For positions 1–3 the trophy is
            // moved again into the hand model's right hand, whichever branch placed it above, with
            // a fixed pose per position. From 4th down, a special helmet is applied when the event
            // sets one.
            pilotoGO.GetComponent<Animator>().SetLayerWeight(1, 0);

            //Si es posicion 1 2 o 3 le pongo la copa
            if (posicion <= 3)
            {
                Transform manoUsada = pilotoGO.GetComponentInChildren<Piloto>().manoNegraParaRivalOnlineDcha.transform;

                Vector3 posCopa = Vector3.zero;
                Vector3 rotCopa = Vector3.zero;

                if (posicion == 1)
                {
                    posCopa = new Vector3(0.327f, 0.326f, -0.077f);
                    rotCopa = new Vector3(184.553f, 18.786f, -34.065f);
                }
                else if (posicion == 2)
                {
                    posCopa = new Vector3(0.359f, 0.228f, 0.026f);
                    rotCopa = new Vector3(26.459f, 5.003f, -160.196f);
                }
                else
                {
                    posCopa = new Vector3(0.304f, 0.197f, 0);
                    rotCopa = new Vector3(11.94f, 3.141f, 208.641f);
                }

             

                copas[posicion - 1].SetParent(manoUsada);
                copas[posicion - 1].localPosition = posCopa;
                copas[posicion - 1].localEulerAngles = rotCopa;

                copas[posicion - 1].GetComponent<Copas>().cogida = true;
            }
            else if (cascoEspecial != 1)
            {
                CambiarCabeza(llamaDeEquipo, cascoEspecial);
            }
            

            if (animHalloween != -1)
            {
                pilotosEnPodio[posicion - 1].GetChild(0).GetComponent<Animator>().SetInteger("Animacion", animHalloween);
            }
        }
    }

    /// <summary>
    /// Builds a head anchor 2.2 units above the player's pilot, turned -90° about the vertical from
    /// the pilot's facing. After 0.2 s it seats the play area there and sets jugadorColocado, which
    /// unlocks the button exit in Update.
    /// </summary>
    IEnumerator waiit()
    {
        //metemos la camara en la posicion del cuerpo y en unos instantes ajustamos
        Vector3 posicion = GameManager.instance.configKartJugador.piloto.transform.position;
        posicion += new Vector3(0, 2.2f, 0);
        Quaternion rotacion = GameManager.instance.configKartJugador.piloto.transform.rotation * Quaternion.Euler(Vector3.up * -90);
        GameObject f = new GameObject();
        posicionCabeza = f.transform;
        f.transform.position = posicion;
        f.transform.rotation = rotacion;
        yield return WaitsForCorutines.dameEspera(0.2f);

        ColocarJugadorEnSuSitio();
        jugadorColocado = true;

    }

    /// <summary>
    /// Replaces the pilot's special head. Any previous one is destroyed, and gestorMejoras supplies
    /// a helmet for the car's team with variant 1 and the given casco. Assigning transform.parent
    /// keeps the world position, so the helmet is then snapped to the head bone with zero local
    /// rotation and unit scale.
    /// </summary>
    void CambiarCabeza(Piloto piloto, int casco)
    {
        if (piloto.cabezaRara)
        {
            Destroy(piloto.cabezaRara);
        }
        piloto.cabezaRara = GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(piloto.cochePhotonAsociado.miTipoDeCoche), 1, casco);
        piloto.cabezaRara.transform.parent = piloto.huesoCabeza;

        piloto.cabezaRara.transform.position = piloto.huesoCabeza.position;
        piloto.cabezaRara.transform.localEulerAngles = Vector3.zero;
        piloto.cabezaRara.transform.localScale = new Vector3(1, 1, 1);
    }

    enum EventosEspeciales
    {
        Ninguno,
        Halloween,
        Navidad
    }

    /// <summary>
    /// Dresses an existing podium figure instead of replacing it; the Animator is read from the
    /// slot itself rather than its first child. The animation bands match AñadirJugador. A live
    /// coche takes its team material from its CochePhoton; with coche null, the cocheTipo argument
    /// decides.
    /// </summary>
    public void SetearPilotoIA(int pos,CochePhoton coche,Coches cocheTipo= Coches.F1_Caballino) {
        //1. ponerle animación
        int animacion = 1;//en 0 solo estan los maniquis
        float progresoFueraDeUno = (float)pos / (float)PartidaSync.instance.datosCoches.Count;

        int animHalloween = -1;
        int cascoEspecial = 1;
        switch (eventoEspecial)
        {
            case EventosEspeciales.Halloween:
                cascoEspecial = 3;
                animHalloween = 20;
                break;
            case EventosEspeciales.Navidad:

                break;

        }

        if (pos == 1)
        {
            animacion = 1;
        }
        else if (pos <= 3)
        {
            animacion = DarRandom(2, 4);
        }
        else if (progresoFueraDeUno <= 0.75f)//entre el 4 y el 75% del grid
        {
            if (animHalloween == -1)
            {
                animacion = DarRandom(10, 18);
            }
            else
            {
                animacion = animHalloween;
            }
        }
        else//último cuarto/cuarta parte del grid
        {
            if (animHalloween == -1)
            {
                animacion = DarRandom(30, 33);
            }
            else
            {
                animacion = animHalloween;
            }

        }

        pilotosEnPodio[pos - 1].GetComponent<Animator>().SetInteger("Animacion", animacion);


        //este método se usa para ponerle los atributos de los pilotos de red que tienen más de 20 puntos aleatorios
        if (coche)
        {

            Material equipoMaterial = DimeMaterialEnFuncionDelCoche(coche.gameObject);
            pilotosEnPodio[pos-1].GetComponent<PilotoEnPodio>().CambiarTexturaAEquipo(equipoMaterial, coche.GetComponent<CochePhoton>().miTipoDeCoche, cascoEspecial);
            
        }
        else//este método se usa para cuando en el torneo hay más de 4 karts online y recibimos el torneo de los pilotos IA ordenado
        {
            Material equipoMaterial = DimeMaterialEnFuncionDelCoche(null, (int)cocheTipo);
            pilotosEnPodio[pos - 1].GetComponent<PilotoEnPodio>().CambiarTexturaAEquipo(equipoMaterial, cocheTipo, cascoEspecial);
        }

        // A non-default event helmet is applied on top of the team texture.
        if (cascoEspecial != 1)
        {
            pilotosEnPodio[pos - 1].GetComponent<PilotoEnPodio>().CambiarElCascoAEspecial(cascoEspecial);
        }
    }

    /// <summary>
    /// Returns a free animation id in [valor1, valor2) and marks it used; ids index the array at
    /// id-1, so valid ids run from 1 to 40. A taken id sends the search upward, wrapping once to
    /// valor1. A second wrap means every id in the range is taken, so valor1 is reused and an error
    /// is logged. For (2, 4) with 2 and 3 taken, starting at 3: 3 goes to 4 and wraps to 2, 2 goes
    /// to 3, then 3 goes to 4 and wraps again, returning 2.
    /// </summary>
    int DarRandom(int valor1, int valor2)
    {
        bool comprobadoValorDeEmergenciaParaNoMolestarMicromanosos=false;
        int retornado=Random.Range(valor1, valor2);

        do
        {
            if (!randomsQueHanSalido[retornado-1])
            {
                retornado++;
                if (retornado >= valor2)
                {
                    retornado = valor1;
                    if (!comprobadoValorDeEmergenciaParaNoMolestarMicromanosos)
                    {
                        comprobadoValorDeEmergenciaParaNoMolestarMicromanosos = true;
                    }
                    else
                    {
                        //Hemos dado una vuelta entera y el valor que buscamos es el que encontramos sin haber encontrado un false al que estar fijo
                        randomsQueHanSalido[retornado - 1] = false;
                        Debug.LogError("FALTAN ANIMACIONES");
                        return retornado;
                    }
                }
            }
        } while (!randomsQueHanSalido[retornado -1]);

        randomsQueHanSalido[retornado-1] = false;

        return retornado;
    }
}
