/*
 * Runs the main menu scene: a static instance sets volume levels, cameras and the player rig for
 * the current platform, and exposes progress percentages read from PlayerProgreso. Start applies
 * the saved volumes through ActualizarAudioMixer, sends the menu cameras to the screen or to a
 * render texture, and starts a coroutine that spawns the platform's player, attaches or destroys
 * the pointer laser and places the head through RecolocarCamara. The first placement stores the
 * head rotation as a string under RotacionInicialMenu and later placements read it back, while
 * Update re-places the head whenever VR recentring is asked for.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Progreso;
using UnityEngine.SceneManagement;

public class ManagerMenu : MonoBehaviour
{

    public bool esPantallaTutorial;
    public Transform tCabeza;
    public VolanteDios volanteDios;
    public GameObject[] meshesManos;
    public Transform posicionCabeza;
    public Transform posicionCabezaNoVR;
    public bool haciendoAnimacion;
    public Camera camaraMenuUI;
    public Camera camaraMenuCoches;
    public GameObject botonReset;
    public GameObject botonStandar;
    public float alphaFondo;
    [HideInInspector] public GestorMejorasTaller gestorMejorasTaller;
    public GameObject laser;
    public Transform fpsCounter;
    public RenderTexture texturaCamara;


    /// <summary>
    /// Assigned in Awake, so any Start in the scene can use it; a second ManagerMenu would replace
    /// it.
    /// </summary>
    public static ManagerMenu instance;
    public UnityEngine.Audio.AudioMixer audioMixer;
    public PlayerGenerico m_playerGenerico;
    public int idOnlineConAmigos = -1;
    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// StartCoroutine runs the player coroutine up to its first yield at once, so its platform and
    /// input checks read Config before CargarSettings runs on the next line; the volume calls come
    /// after it.
    /// </summary>
    void Start()
    {
        camaraMenuCoches.enabled = false;
        gestorMejorasTaller = GetComponent<GestorMejorasTaller>();
        StartCoroutine(InstanciarPlayerSegunPlataforma());
        PlayerProgreso.instance.CargarSettings();
        ActualizarAudioMixer("Musica_Volumen", (float)Config.volumenMusica);
        ActualizarAudioMixer("FX_Volumen", (float)Config.volumenSFX);
        ActualizarAudioMixer("Locucion_Volumen", (float)Config.volumenRadio);

        if (botonReset)
        {
            botonReset.SetActive(false);
        }
        if (botonStandar)
        {
            botonStandar.SetActive(false);
        }

        // Without VR both cameras draw straight to the screen and the steering wheel rig is
        // removed; in VR they draw into texturaCamara.
        if (Config.juegoSinVR)
        {
            camaraMenuUI.targetTexture = null;
            camaraMenuCoches.targetTexture = null;
            Destroy(volanteDios.transform.parent.gameObject);
        }
        else
        {
            camaraMenuUI.targetTexture = texturaCamara;
            camaraMenuCoches.targetTexture = texturaCamara;
        }
        
    }
    
    /// <summary>
    /// Funcion para invocar este metodo en otras clases.
    /// </summary>
    public void RepintarElNumero()
    {
        StartCoroutine(RepintarElNumeroCor());
    }

    /// <summary>
    /// Turns off the platforms' distance checks for one frame, then activates each platform's car,
    /// waits a frame for it to be ready and repaints it with the player's rank.
    /// </summary>
    IEnumerator RepintarElNumeroCor()
    {
        ControladorPlataformaSeleccionCoche[] controladorPlataformas = GameObject.Find("Plataformas").transform.GetComponentsInChildren<ControladorPlataformaSeleccionCoche>();

        foreach (ControladorPlataformaSeleccionCoche plataforma in controladorPlataformas)
        {
            plataforma.puedoComprobarDistancia = false;
        }

        yield return null;

        foreach (ControladorPlataformaSeleccionCoche plataforma in controladorPlataformas)
        {
            plataforma.cocheEnPlataforma.SetActive(true);
            plataforma.cocheEnPlataforma.transform.parent.gameObject.SetActive(true);
            yield return null;

            PintorDeCoche pintor = plataforma.cocheEnPlataforma.GetComponent<PintorDeCoche>();

            bool[] materialesEnable = new bool[5];

            int idCoche = PlayerProgreso.instance.NumeroDeCocheConEsteNombre(pintor.miTipoDeCoche.ToString());

            for (int i = 0; i < 5; i++)
            {
                // Accessory ids are the car id times 100 plus the slot from 1 to 5: car 3 checks
                // 301 to 305, and each slot is enabled only if that accessory is mounted by
                // default.
                int idPieza = (idCoche * 100) + (i + 1);
                if (DataController.instance.AccesorioMontadoPorDefecto(idPieza))
                {
                    materialesEnable[i] = true;
                }
                else
                {
                    materialesEnable[i] = false;
                }
            }

            pintor.PonerMaterialConNumeroPeroDespacio(materialesEnable, PlayerProgreso.instance.GetRango(), plataforma);

        }

        yield return null;

    }

    /// <summary>
    /// Turns a 0 to 1 volume into decibels through a fixed table in steps of 0.1: 0.46 becomes 5
    /// and sets -3 dB, while 0 sets -80 dB.
    /// </summary>
    public void ActualizarAudioMixer(string grupo, float valor)
    {
        // A value whose rounded tenth falls outside 0 to 10 matches no case and is passed to the
        // mixer unchanged.
        switch (Mathf.RoundToInt(valor *10))
        {
            case 0:
                valor = -80;
                break;
            case 1:
                valor = -50;
                break;
            case 2:
                valor = -20;
                break;
            case 3:
                valor = -10;
                break;
            case 4:
                valor = -6;
                break;
            case 5:
                valor = -3;
                break;
            case 6:
                valor = -1.5f;
                break;
            case 7:
                valor = 0;
                break;
            case 8:
                valor = 2;
                break;
            case 9:
                valor = 5;
                break;
            case 10:
                valor = 10;
                break;
        }
        audioMixer.SetFloat(grupo, valor);

    }


    IEnumerator InstanciarPlayerSegunPlataforma()
    {

        // Without VR it only fetches the non-VR player and drops the laser; none of the head or
        // hand setup below runs.
        if (Config.juegoSinVR)
        {
            AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerMenuNoVR");
            Destroy(laser);
            yield break;
        }

        GameObject playerInstantiate = null;
        GameManager.PlataformaJuego plataforma = Config.plataforma;

        if (Config.juegoSinVR && esPantallaTutorial)
        {
            posicionCabeza = posicionCabezaNoVR;
            RecolocarCamara(false);
        }

        // Only SteamVR, Oculus and PS4 assign playerInstantiate; the lines after the switch use it
        // without a null check.
        switch (plataforma)
        {
            case GameManager.PlataformaJuego.SteamVR:
                string nombrePrefab = "PlayerSteam" ;
                playerInstantiate = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombrePrefab);

                break;
            case GameManager.PlataformaJuego.Oculus:
                playerInstantiate = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas","PlayerOpenVR");
                break;
            case GameManager.PlataformaJuego.PS4:
                playerInstantiate = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas","PlayerPS4");
                break;
        }

        playerInstantiate.transform.localScale = Vector3.one;
        tCabeza = playerInstantiate.transform.Find("Camera (eye)");

        if (!tCabeza)
        {//a veces el prefab por alguna extraña razon se guarda con otra jerarquia, hacemos esto para que si le pasa no pete 
            tCabeza = playerInstantiate.transform.Find("Camera (head)/Camera (eye)");
        }

        // On PS4 the volumetric fog on the eye camera is turned off.
        if (plataforma == GameManager.PlataformaJuego.PS4)
        {
            tCabeza.GetComponent<VolumetricFogAndMist.VolumetricFog>().enabled = false;
        }

        // The driver is the first child of the steering wheel; its PlayerGenerico is taken from
        // the new player only if it has none yet.
        PilotoEnRecreativa piloto = volanteDios.transform.GetChild(0).GetComponent<PilotoEnRecreativa>();
        if (!piloto.m_playerGenerico) { piloto.m_playerGenerico = playerInstantiate.GetComponent<PlayerGenerico>(); }
        m_playerGenerico = piloto.m_playerGenerico;

        // The laser is kept only when there is no tracker sensor, the screen is not the tutorial
        // and input is one of the four sensor modes; it then goes on the left hand in left-handed
        // mode and the right hand otherwise, with a fixed offset for each.
        if (!InputManager.instance || InputManager.instance.dispositivo.tipoDeSensor != InputManager.TipoSensores.tracker)
        {
            //si es del tutorial, es no vr por lo que no hay que hacer nada aqui
            if (!esPantallaTutorial && (Config.configInput == Config.ConfigsInput.Sensores ||
                Config.configInput == Config.ConfigsInput.VolanteSensor ||
                Config.configInput == Config.ConfigsInput.SensorTeclado ||
                Config.configInput == Config.ConfigsInput.Rudder))
            {
                if (Config.modoZurdo)
                {
                    piloto.animManoIzquierda.SetBool("ApretarBoton", true);
                    laser.transform.SetParent(piloto.manoIzquierda);
                    laser.transform.localPosition = new Vector3(0.066f, 0.275f, 0.0188f);
                    laser.transform.localEulerAngles = new Vector3(-104f, -134.8f, 116.36f);
                }
                else
                {
                    piloto.animManoDerecha.SetBool("ApretarBoton", true);
                    laser.transform.SetParent(piloto.manoDerecha);
                    laser.transform.localPosition = new Vector3(0.062f, 0.259f, -0.006f);
                    laser.transform.localEulerAngles = new Vector3(-104f, -46.3f, 45.3f);
                }
            }
            else
            {
                Destroy(laser);
            }
        }
        else
        {
            Destroy(laser);
        }


        piloto.player = playerInstantiate.transform;
        // Waits one frame after creating the player before placing the head.
        yield return null;

        // With no stored rotation the head is placed and its rotation saved; once stored, the
        // saved rotation is reused.
        if (PersistentDataManager.GetString("RotacionInicialMenu", "") == "")
        {
            RecolocarCamara(true);
        }
        else
        {
            RecolocarCamara(false);
        }

        // After the wait, in the same four sensor modes, the hand animators get Agarrar when a
        // tracker is used and ApretarBoton otherwise; index 1 is the left hand and 0 the right.
        yield return WaitsForCorutines.dameEspera(1);

        if (!esPantallaTutorial)
        {
            if (Config.configInput == Config.ConfigsInput.Sensores ||
                Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado ||
                Config.configInput == Config.ConfigsInput.Rudder)
            {
                if (Config.hayTracker)
                {
                    if (Config.modoZurdo)
                    {
                        meshesManos[1].transform.parent.GetComponent<Animator>().SetBool("Agarrar", true);
                    }
                    else
                    {
                        meshesManos[0].transform.parent.GetComponent<Animator>().SetBool("Agarrar", true);
                    }
                }
                else
                {
                    if (Config.modoZurdo)
                    {
                        meshesManos[1].transform.parent.GetComponent<Animator>().SetBool("ApretarBoton", true);
                    }
                    else
                    {
                        meshesManos[0].transform.parent.GetComponent<Animator>().SetBool("ApretarBoton", true);
                    }

                }
            }

        }
    }

    /// <summary>
    /// Metodo para colocar la camara en la posicion de pantalla de seleccion coche,
    ///con la rotacion de y la altura que tenga en ese momento(antes o despues de la opcion recalibrar) 
    /// </summary>
    public void RecolocarCamara(bool rotar)
    {
        // Does nothing until the player coroutine has found the head; clearing the flag makes a
        // headset-on recentre happen once.
        if (!tCabeza) return;
        AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas = false;

        // In the non-VR tutorial the rig's parent is parented to the anchor, zeroed and parented
        // back, which snaps it onto the anchor while keeping its place in the hierarchy.
        if (esPantallaTutorial && Config.juegoSinVR)
        {
            Transform padre = tCabeza.parent.parent;

            tCabeza.parent.SetParent(posicionCabeza);
            tCabeza.parent.localEulerAngles = Vector3.zero;
            tCabeza.parent.localPosition = Vector3.zero;
            tCabeza.parent.SetParent(padre);
            return;
        }

        // The head's local yaw, negated, so turning the rig by it makes the head face the anchor's
        // forward.
        float ang = -tCabeza.transform.localRotation.eulerAngles.y;


        if (rotar)
        {
            tCabeza.parent.rotation = posicionCabeza.rotation;
            tCabeza.parent.Rotate(Vector3.up, ang);
            // Clears pitch and roll so only the yaw is kept, then stores the quaternion as x/y/z/w
            // separated by slashes.
            tCabeza.parent.transform.eulerAngles = new Vector3(0, tCabeza.parent.transform.eulerAngles.y, 0);
            string datosJuntos = tCabeza.parent.rotation.x + "/" + tCabeza.parent.rotation.y + "/" + tCabeza.parent.rotation.z + "/" + tCabeza.parent.rotation.w;
            PersistentDataManager.SetString("RotacionInicialMenu", datosJuntos);
        }
        else
        {
            string datosJuntos = PersistentDataManager.GetString("RotacionInicialMenu", "");
            if (datosJuntos != "")
            {
                // Rebuilds the quaternion from the four stored parts and again keeps only its yaw.
                tCabeza.parent.rotation = new Quaternion(float.Parse(datosJuntos.Split('/')[0]), float.Parse(datosJuntos.Split('/')[1]), float.Parse(datosJuntos.Split('/')[2]), float.Parse(datosJuntos.Split('/')[3]));
                tCabeza.parent.transform.eulerAngles = new Vector3(0, tCabeza.parent.transform.eulerAngles.y, 0);
            }
        }


        // Puts the rig on the anchor, then moves it back by the head's offset from the rig, so the
        // head itself ends on the anchor.
        tCabeza.parent.position = posicionCabeza.position;
        Vector3 nuevaAltura = tCabeza.transform.position - posicionCabeza.position;
        tCabeza.parent.position -= nuevaAltura;



        if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
        {
            // Wheel modes add a calibration offset: cabezaPosExtraX drives the height and
            // cabezaPosExtraZ the depth, each 0.3 per unit away from 0.5, so X at 1 lowers the
            // head by 0.15.
            tCabeza.parent.position += new Vector3(0, (Progreso.PlayerProgreso.instance.cabezaPosExtraX - 0.5f) * -1 * 0.3f, (Progreso.PlayerProgreso.instance.cabezaPosExtraZ - 0.5f) * 0.3f);
        }

    }


    /// <summary>
    /// In VR, recentres each frame the recentre input fires or the headset-on flag is set;
    /// RecolocarCamara clears that flag.
    /// </summary>
    void Update()
    {
        if (!Config.juegoSinVR && AccionesJugador.instance)
        {
            if (AccionesJugador.instance.recolocarCamaraUp || AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas)
            {
                RecolocarCamara(true);
            }
        }
    }

    public int DimePorcentajeTaller()
    {
        // Cars, horns and drift particles weigh 10 each and accessories 2, scaled by 100 and
        // divided by 820 with truncation: 5, 3, 2 and 20 give 14000 / 820 = 17.
        return (((PlayerProgreso.instance.cochesDesbloqueados.Count * 10) + (PlayerProgreso.instance.claxonsDesbloqueados.Count * 10) + (PlayerProgreso.instance.particulasDerrapesDesbloqueados.Count * 10) +
            (PlayerProgreso.instance.accesoriosDesbloqueados.Count * 2)) * 100) / 820;
    }

    /// <summary>
    /// Adds the 1 to 3 stars won in circuits 1 to 22 across modes 1 to 4; any other star value adds
    /// nothing.
    /// </summary>
    public int DimeCuantosTrofeosTengo()
    {
        int trofeos = 0;
        for (int i = 1; i < 23; i++)
        {
            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 1) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 1) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 1) == 1)
            {
                trofeos++;
            }

            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 2) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 2) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 2) == 1)
            {
                trofeos++;
            }

            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 3) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 3) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 3) == 1)
            {
                trofeos++;
            }

            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 4) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 4) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(i, 4) == 1)
            {
                trofeos++;
            }
        }
        return trofeos;
    }

    public int DimeCuantosTrofeosTengoOnline()
    {
        int trofeos = 0;
        // The counter is raised at the top of the loop, so circuits 1 to 22 are read across modes
        // 0 to 3.
        for (int i = 0; i < 22; )
        {
            i++;


            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 0) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 0) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 0) == 1)
            {
                trofeos++;
            }

            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 1) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 1) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 1) == 1)
            {
                trofeos++;
            }

            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 2) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 2) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 2) == 1)
            {
                trofeos++;
            }

            if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 3) == 3)
            {
                trofeos += 3;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 3) == 2)
            {
                trofeos += 2;
            }
            else if (PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(i, 3) == 1)
            {
                trofeos++;
            }
        }
        return trofeos;
    }
    /// <summary>
    /// Offline trophies over 198, truncated: 99 stars give 50.
    /// </summary>
    public int DimePorcentajeTrofeosOfline()
    {
        return ((DimeCuantosTrofeosTengo()*100 )/198);
    }   
    /// <summary>
    /// Online trophies over 264, the 22 circuits by 4 modes by 3 stars.
    /// </summary>
    public int DimePorcentajeTrofeosOnline()
    {
        return ((DimeCuantosTrofeosTengoOnline()*100 )/264);
    }
    /// <summary>
    /// Rank over 99, truncated: rank 33 gives 33.
    /// </summary>
    public int DimePorcentajeMultiplayer()
    {
        return ((PlayerProgreso.instance.GetRango()*100 )/99);
    }

    /// <summary>
    /// Counts powerups fused at least once, leaving out indices 9, 10 and 11, which it also sets to
    /// zero in the player's progress; with 20 entries and 8 counted it returns 8 * 100 / 17 = 47.
    /// </summary>
    public int DimePorcentajeAchievements()
    {
        int numeroDePowerupsSeguidosConseguidos = 0;
        for (int i = 0; i < PlayerProgreso.instance.fusionesHechas.Length; i++)
        {
            if (i != 10 && i != 11 && i !=9)
            {
                if(PlayerProgreso.instance.fusionesHechas[i] > 0)
                {
                    numeroDePowerupsSeguidosConseguidos ++;
                }
            }
            else
            {
                PlayerProgreso.instance.fusionesHechas[i] = 0;
            }
        }

        return ((numeroDePowerupsSeguidosConseguidos * 100) / (PlayerProgreso.instance.fusionesHechas.Length-3));
    }
}
