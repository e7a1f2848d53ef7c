/*
 * Drives the offline race menu: the player browses circuits, sees which difficulties are unlocked
 * and which trophies were won, buys locked circuits, opens leaderboards, then picks a difficulty
 * to reach a missions/experience panel before loading the race. Inicializar must run first,
 * because it resolves every UI reference by hierarchy path and builds infoCircuitosProgresoOfflne
 * from the menu's circuit list and PlayerProgreso. ActualizarInfoCircuito refreshes one entry of
 * that array and SetCircuitoActual copies an entry into infoCircuitoActual and redraws the panel,
 * so any progress change needs both calls in that order. Choosing a difficulty writes race
 * settings into the static Config and PersistentDataManager, and AccionBotonEmpezarCarrera later
 * either detours to mission rewards or loads the scene. The two panels (0 = circuit selection, 1 =
 * missions) are swapped through the AnimPantalla coroutine, which shares the saliendo flag with
 * itself.
 */
using Progreso;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControladorMenuProgresoOffline : ControladorPantallaMenuBase
{
    /// <summary>
    /// Mobile clips; on iOS, Inicializar copies them into clipEntrada and clipSalida, which
    /// AnimPantalla plays for the circuit-selection panel.
    /// </summary>
    public AnimationClip entradaMovil;
    public AnimationClip salidaMovil;
    

    ControladorMenu m_ControladorMenu;
    ControladorMenuConBotones m_ControladorBotones;

    #region Progreso Offline
    /// <summary>
    /// Per-circuit snapshot of offline progress, rebuilt by ActualizarInfoCircuito. Each difficulty
    /// status is an index into m_ControladorMenu.spriteTrofeos, or -1 when that difficulty is still
    /// locked.
    /// </summary>
    [System.Serializable]
    public struct CircuitoProgresoOffline
    {
        /// <summary>
        /// True when PlayerProgreso.circuitosDesbloqueados holds this circuit's 1-based number
        /// (array index + 1).
        /// </summary>
        public bool desbloqueado;
        public string nombreEscena;
        public string nombreCircuito;
        public int estadoDificultadNormal;//0 = No, 1 = Oro, 2 = Plata y 3 = Bronce
        /// <summary>
        /// Set to -1 unless the Normal status is above 0. Each higher difficulty (Pro, Achilles) is
        /// chained the same way to the one below it.
        /// </summary>
        public int estadoDificultadDificil;
        public int estadoDificultadPro;
        public int estadoDificultadAchilles;
    }

    /// <summary>
    /// One entry per element of m_ControladorMenu.infoCircuitos, in the same order, allocated in
    /// Inicializar.
    /// </summary>
    public CircuitoProgresoOffline[] infoCircuitosProgresoOfflne;

    /// <summary>
    /// A struct copy of the selected entry, taken in SetCircuitoActual. Later changes to the array
    /// don't show here until SetCircuitoActual runs again.
    /// </summary>
    public CircuitoProgresoOffline infoCircuitoActual;

    //Seleccion Circuito
    int indexCircuitoActual;
    GameObject panelSeleccionCircuito;

    Image imagenCircuito;
    TextMeshProUGUI textoNombreCircuito;
    GameObject circuitoDesbloqueado;
    GameObject circuitoBloqueado;
    GameObject circuitoBlockVivePort;
    BotonBase botonDificultadNomral;
    BotonBase botonDificultadDificil;
    BotonBase botonDificultadPro;
    BotonBase botonComprarCircuito;
    /// <summary>
    /// Keyboard-navigation button that had focus just before the circuit changed. SetCircuitoActual
    /// uses it to restore focus, stepping down when that difficulty is locked on the new circuit.
    /// </summary>
    BotonBase botonAntesDeCambiarDeCircuito;
    BotonBase botonIrOnline;
    ParticleSystem particulasComprarCircuito;

    Image imagenTrofeoNormal;
    Image imagenTrofeoDificil;
    Image imagenTrofeoPro;
    /// <summary>
    /// Assigned only in the Achilles layout, so it is read only when modoAchilles is true.
    /// </summary>
    Image imagenTrofeoAchilles;

    ControladorTablaLeaderboards tablaLeaderboards;

    /// <summary>
    /// Fixed at Inicializar from the offline trophy percentage. It chooses between the three-button
    /// and the four-button difficulty layout.
    /// </summary>
    bool modoAchilles;


    //Panel Misiones
    GameObject panelMisiones;
    TextMeshProUGUI textoAlcanzaExperiencia;
    TextMeshProUGUI textoExperienciaActual;
    TextMeshProUGUI textoMision1;
    TextMeshProUGUI textoMision2;
    Image fillBarraExperiencia;
    PantallaBotones m_PantallaBotones;

    GameObject monedaMision1;
    GameObject monedaMision2;

    GameObject botonInfoMision1;
    GameObject botonInfoMision2;

    #endregion

    public Image spriteFlechaCircuitoDer;
    public Image spriteFlechaCircuitoIzq;
    public Sprite flechaOn;
    public Sprite flechaOff;

    /// <summary>
    /// True while an exit animation is playing. AnimPantalla makes any later animation wait until
    /// it clears.
    /// </summary>
    bool saliendo;
    
    public Animation animationPAmigos;
    public AnimationClip PMClipEntrar, PMClipSalir;
    /// <summary>
    /// Elapsed time shared between AccionBotonSiguienteAnteriorCircuito, which resets it to 0 on
    /// every press, and AnimacionFlechaCircuito, which counts it up to decide when the arrow
    /// switches off.
    /// </summary>
    float tiempo;
    /// <summary>
    /// Direction of the previous circuit change (true = next). Repeated presses in the same
    /// direction extend the running arrow animation instead of restarting it.
    /// </summary>
    bool antiguaFlecha;
    Coroutine animacioncorCircuito;

    public UnityEvent accionBotonAtrasAntesDeAbrirLeaderboards;
    bool leHeDadoAComenzar;//para que me se puedan volver a pulsar en el tiempo q tarda en comenzar la carrera
    [HideInInspector]
    public bool heIdoARecogerRegalos;

    public GameObject fondoComun;

    #region Inicializar
    public override void Inicializar()
    {
        // Both controllers and the leaderboard canvas sit on the parent object. Every later method
        // depends on these references.
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();
        m_ControladorBotones = transform.parent.GetComponent<ControladorMenuConBotones>();
        tablaLeaderboards = transform.parent.Find("CanvasLeaderboards").GetComponent<ControladorTablaLeaderboards>();
        
        //Seleccion Circuito
        panelSeleccionCircuito = transform.Find("SeleccionCircuito").gameObject;
        imagenCircuito = transform.Find("SeleccionCircuito/ImagenCircuito").GetComponent<Image>();
        textoNombreCircuito = transform.Find("SeleccionCircuito/CambiarCircuito/Txt_NombreCircuito").GetComponent<TextMeshProUGUI>();

        circuitoBloqueado = transform.Find("SeleccionCircuito/CircuitoBloqueado").gameObject;
        circuitoBlockVivePort = transform.Find("SeleccionCircuito/CircuitoBlockVivePort").gameObject;

        // At 100% or more of offline trophies, the Achilles layout is used. It has a fourth trophy
        // image, and all difficulty buttons and trophies are looked up under that subtree instead.
        if (ManagerMenu.instance.DimePorcentajeTrofeosOfline() >= 100)
        {
            circuitoDesbloqueado = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles").gameObject;
            botonDificultadNomral = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles/Btn_DificultadNormal").GetComponent<BotonBase>();
            botonDificultadDificil = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles/Btn_DificultadDificil").GetComponent<BotonBase>();
            botonDificultadPro = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles/Btn_DificultadProfesional").GetComponent<BotonBase>();

            imagenTrofeoNormal = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles/Btn_DificultadNormal/Trofeo").GetComponent<Image>();
            imagenTrofeoDificil = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles/Btn_DificultadDificil/Trofeo").GetComponent<Image>();
            imagenTrofeoPro = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles/Btn_DificultadProfesional/Trofeo").GetComponent<Image>();
            imagenTrofeoAchilles = transform.Find("SeleccionCircuito/CircuitoDesbloqueadoAchilles/Btn_DificultadAchilles/Trofeo").GetComponent<Image>();

            modoAchilles = true;
        }

        else
        {
            circuitoDesbloqueado = transform.Find("SeleccionCircuito/CircuitoDesbloqueado").gameObject;
            botonDificultadNomral = transform.Find("SeleccionCircuito/CircuitoDesbloqueado/Btn_DificultadNormal").GetComponent<BotonBase>();
            botonDificultadDificil = transform.Find("SeleccionCircuito/CircuitoDesbloqueado/Btn_DificultadDificil").GetComponent<BotonBase>();
            botonDificultadPro = transform.Find("SeleccionCircuito/CircuitoDesbloqueado/Btn_DificultadProfesional").GetComponent<BotonBase>();

            imagenTrofeoNormal = transform.Find("SeleccionCircuito/CircuitoDesbloqueado/Btn_DificultadNormal/Trofeo").GetComponent<Image>();
            imagenTrofeoDificil = transform.Find("SeleccionCircuito/CircuitoDesbloqueado/Btn_DificultadDificil/Trofeo").GetComponent<Image>();
            imagenTrofeoPro = transform.Find("SeleccionCircuito/CircuitoDesbloqueado/Btn_DificultadProfesional/Trofeo").GetComponent<Image>();

            modoAchilles = false;
        }

        botonComprarCircuito = transform.Find("SeleccionCircuito/CircuitoBloqueado/Btn_ComprarCircuito").GetComponent<BotonBase>();
        particulasComprarCircuito = transform.Find("SeleccionCircuito/ParticulasComprarCircuito").GetComponent<ParticleSystem>();
        botonIrOnline = transform.Find("SeleccionCircuito/CircuitoBlockVivePort/Btn_IrOnline").GetComponent<BotonBase>();
        m_PantallaBotones = transform.Find("SeleccionCircuito").GetComponent<PantallaBotones>();

        // The array must exist before ActualizarInfoCircuito writes into it. Its length follows
        // the menu's circuit list.
        infoCircuitosProgresoOfflne = new CircuitoProgresoOffline[m_ControladorMenu.infoCircuitos.Length];

        for (int i = 0; i < m_ControladorMenu.infoCircuitos.Length; i++)
        {
            // Iterating in ascending order lets an unlock made for circuit i (adding number i+2)
            // be seen when index i+1 is processed in the same pass.
            ActualizarInfoCircuito(i);
        }

        // Restores the last circuit the player raced, defaulting to index 0.
        indexCircuitoActual = PersistentDataManager.GetInt("UltimoCircuitoJugado", 0);

        //Panel Misiones
        panelMisiones = transform.Find("MisionesParaCarrera").gameObject;

        textoAlcanzaExperiencia = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoExperiencia/Paso1/Txt_AlcanzaExperiencia").GetComponent<TextMeshProUGUI>();
        textoExperienciaActual = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoExperiencia/BarraDeExperiencia/FillBarraExperiencia/Txt_ExperienciaBarra").GetComponent<TextMeshProUGUI>(); 
        textoMision1 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision1/Txt_Mision").GetComponent<TextMeshProUGUI>();
        textoMision2 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision2/Txt_Mision").GetComponent<TextMeshProUGUI>();

        fillBarraExperiencia = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoExperiencia/BarraDeExperiencia/FillBarraExperiencia").GetComponent<Image>();

        monedaMision1 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision1/Moneda").gameObject;
        monedaMision2 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision2/Moneda").gameObject;

        botonInfoMision1 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision1/Btn_AyudaMision").gameObject;
        botonInfoMision2 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision2/Btn_AyudaMision").gameObject;

        for (int i = 0; i < m_ControladorMenu.infoCircuitos.Length; i++)
        {
            ActualizarInfoCircuito(i);
        }

        // deInicilizacion = true draws the circuit but skips the keyboard-focus logic, since no
        // button was focused before a circuit change yet.
        SetCircuitoActual(indexCircuitoActual, true);
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            clipEntrada = entradaMovil;
            clipSalida = salidaMovil;
            
        }

        // The label is built from PrecioDelCircuito(1) once, here, and is not rebuilt per circuit
        // in SetCircuitoActual.
        botonComprarCircuito.GetComponentInChildren<TextMeshProUGUI>().text = Progreso.PlayerProgreso.instance.PrecioDelCircuito(1) + "$";
    }
    #endregion

    #region AbrirCerrarPantalla

    public override void AbrirPantalla()
    {
        // Returning from the rewards screen: the missions panel is shown again and the race Config
        // is rebuilt. The circuit and difficulty chosen before the detour are kept in Config.
        if (heIdoARecogerRegalos)
        {
            ActualizarPanelMisiones();
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPanelMisiones);
            m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
            panelSeleccionCircuito.SetActive(false);
            AnimacionDeEntrada(1);

            //Config
            Progreso.PlayerProgreso playerProgreso = Progreso.PlayerProgreso.instance;
            // The player car's upgrade level is read from the persisted "CochePersonal" enum
            // value, converted to its name and then to a car number.
            Config.porcentajeMejoraDeCochePlayer = playerProgreso.NivelDelCoche(playerProgreso.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));

            Config.numeroVueltas[0] = SeleccionArcade.DameNumeroDeVueltasSegunCircuito(indexCircuitoActual);

            PersistentDataManager.SetInt("UltimoModoJugado", 0);

            Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;

            List<Powerup.TipoPowerup> tiposPowerup = new List<Powerup.TipoPowerup>();

            // Enables power-up types 0 through 8, the same set used in
            // AccionBotonSeleccionarDificultad.
            for (int i = 0; i < 9; i++)
            {
                tiposPowerup.Add((Powerup.TipoPowerup)i);
            }

            Config.cantidadDeIAs = 7;
            // Config arrays are indexed by numeroActualDeCarrera - 1, so race numbers are 1-based.
            Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[tiposPowerup.Count];
            Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = tiposPowerup.ToArray();
            Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;

            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPanelMisiones);
        }

        else
        {
            panelMisiones.SetActive(false);
            //Arreglo del parpadeo del circuito viejo
            for (int i = 0; i < m_ControladorMenu.infoCircuitos.Length; i++)
            {
                // Refreshing every entry before SetCircuitoActual means progress earned in the
                // last race is drawn, instead of the values cached when the screen was last open.
                ActualizarInfoCircuito(i);
            }

            SetCircuitoActual(indexCircuitoActual);
            panelSeleccionCircuito.SetActive(true);

            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionCerrarSeleccionCircuitos);
        }
    }

    void AnimacionDeSalida(int pantalla)
    {
        StartCoroutine(AnimPantalla(pantalla, false));
    }

    void AnimacionDeEntrada(int pantalla)
    {
        StartCoroutine(AnimPantalla(pantalla, true));
    }

    IEnumerator AnimPantalla(int pantalla, bool entrar)
    {
        // An entrance started while an exit is running waits here. In
        // AccionBotonSeleccionarDificultad and AccionBotonCerrarPanelMisiones the entrance is
        // started before the exit, so its first check sees saliendo false and both panels animate
        // together.
        while(saliendo)
        {
            yield return null;
        }
        
        // Shared flag on ManagerMenu that marks a menu transition in progress. It is cleared once
        // the clip length has elapsed.
        ManagerMenu.instance.haciendoAnimacion = true;
        
        if (entrar)
        {
            // An entering panel is activated before its clip plays so the animation is visible. An
            // exiting panel stays active until the clip ends.
            if (pantalla == 0)
            {
                panelSeleccionCircuito.SetActive(true);
            }
            else
            {
                panelMisiones.SetActive(true);
            }
        }
        else
            saliendo = true;
        Animation anim;
        AnimationClip clip;
        // Panel 0 (circuit selection) animates with this object's Animation component and the
        // base-class clips. Panel 1 (missions) uses animationPAmigos with the PM clips.
        if (pantalla == 0)
        {
            anim = GetComponent<Animation>();
            if (entrar)
            {
                clip = clipEntrada;
            }
            else
            {
                clip = clipSalida;
            }
        }
        else
        {
            anim = animationPAmigos;
            if (entrar)
            {
                clip = PMClipEntrar;
            }
            else
            {
                clip = PMClipSalir;
            }
        }

        anim.clip = clip;
        anim.Play();

        // The wait uses the clip length, e.g. a 0.5 s clip holds the coroutine for 0.5 s before
        // the flag clears.
        yield return new WaitForSeconds(anim.clip.length);
        ManagerMenu.instance.haciendoAnimacion = false;
        
        if (!entrar)
        {
            if (pantalla == 0)
            {
                panelSeleccionCircuito.SetActive(false);
            }
            else
            {
                panelMisiones.SetActive(false);                
            }
            // Clearing saliendo here releases any entrance waiting at the top of another
            // AnimPantalla run.
            saliendo = false;
            anim.Play();
            yield return null;
            anim.Stop();
        }
    }

    public override void CerrarPantalla()
    {
    }



    #endregion

    #region Progreso Offline

    void ActualizarInfoCircuito(int indexCircuito)
    {
        // PlayerProgreso counts circuits from 1, so array index 0 is circuit number 1.
        infoCircuitosProgresoOfflne[indexCircuito].desbloqueado = PlayerProgreso.instance.circuitosDesbloqueados.Contains(indexCircuito + 1);
        infoCircuitosProgresoOfflne[indexCircuito].nombreEscena = m_ControladorMenu.infoCircuitos[indexCircuito].nombreDeMiEscena;
        infoCircuitosProgresoOfflne[indexCircuito].nombreCircuito = m_ControladorMenu.infoCircuitos[indexCircuito].nombreCircuito;
        // Difficulty levels passed to DimeEstrellasGanadasEnCircuito are 1 to 4, matching Normal,
        // Dificil, Pro and Achilles.
        infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadNormal = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 1);

        // A difficulty is read only when the one below it has a status above 0. For example,
        // Normal = 0 gives Dificil = -1, then Pro = -1 and Achilles = -1.
        if (infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadNormal > 0)
        {
            infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadDificil = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 2);
        }
        else
        {
            infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadDificil = -1;
        }

        if (infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadDificil > 0)
        {
            infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadPro = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 3);
        }
        else
        {
            infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadPro = -1;
        }

        if (infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadPro > 0)
        {
            infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadAchilles = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 4);
        }
        else
        {
            infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadAchilles = -1;
        }

        // Sums the three non-Achilles statuses; any -1 lowers the total. Only a sum of exactly 9
        // (such as 3 + 3 + 3) unlocks the next circuit.
        int totalEstrellasGanadas = infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadNormal + infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadDificil + infoCircuitosProgresoOfflne[indexCircuito].estadoDificultadPro;
        // Outside Demo builds, and for indexes below 21, the next circuit (number index + 2) is
        // added to PlayerProgreso's unlocked list. The Contains check keeps the number from being
        // added twice.
        if (Config.monetizacion != Config.Monetizacion.Demo && totalEstrellasGanadas == 9 && indexCircuito < 21 && !PlayerProgreso.instance.circuitosDesbloqueados.Contains(indexCircuito + 2))
        {
            PlayerProgreso.instance.circuitosDesbloqueados.Add(indexCircuito + 2);
        }
    }

    void SetCircuitoActual(int indexCircuito, bool deInicilizacion = false)
    {
        infoCircuitoActual = infoCircuitosProgresoOfflne[indexCircuito];
        imagenCircuito.sprite = m_ControladorMenu.infoCircuitos[indexCircuito].imagenCircuito;
        // The circuit name is used as a localisation key, and the label itself is passed to the
        // language manager.
        textoNombreCircuito.text = LanguageManager.instance.DameTexto(infoCircuitoActual.nombreCircuito, textoNombreCircuito);
        

        #region Circuitos de Vive

        // Viveport builds keep only indexes 0 and 1 playable offline. Every other circuit shows
        // the Viveport block panel with a go-online button, and the method returns before trophies
        // are drawn.
        if (Config.monetizacion == Config.Monetizacion.Viveport && indexCircuito != 0 && indexCircuito != 1)
        {
            circuitoBlockVivePort.SetActive(true);
            circuitoDesbloqueado.SetActive(false);
            circuitoBloqueado.SetActive(false);

            // With keyboard/controller input, focus moves to the go-online button whether or not
            // the circuit is unlocked.
            if (Config.inputMenu == Config.InputEnMenu.Teclas && !deInicilizacion)
            {
                if (infoCircuitoActual.desbloqueado)
                {
                    if (botonAntesDeCambiarDeCircuito == null || botonAntesDeCambiarDeCircuito == botonComprarCircuito)
                    {
                        botonAntesDeCambiarDeCircuito = botonDificultadNomral;
                    }
                    else if (botonAntesDeCambiarDeCircuito == botonDificultadDificil && infoCircuitoActual.estadoDificultadDificil == -1)
                    {
                        botonAntesDeCambiarDeCircuito = botonDificultadNomral;
                    }
                    else if (botonAntesDeCambiarDeCircuito == botonDificultadPro && infoCircuitoActual.estadoDificultadPro == -1)
                    {
                        botonAntesDeCambiarDeCircuito = botonDificultadDificil;
                    }

                    m_ControladorBotones.SetBotonActivo(botonIrOnline);
                    m_PantallaBotones.botonInicial = botonIrOnline;
                }
                else
                {
                    m_ControladorBotones.SetBotonActivo(botonIrOnline);
                    m_PantallaBotones.botonInicial = botonIrOnline;
                }
            }
            return;
        }
        else
        {
            circuitoBlockVivePort.SetActive(false);
        }

        #endregion

        if (infoCircuitoActual.desbloqueado)
        {
            circuitoDesbloqueado.SetActive(true);
            circuitoBloqueado.SetActive(false);

            // Trophy sprites are indexed by status. A status of -1, meaning locked, is drawn with
            // sprite 0.
            imagenTrofeoNormal.sprite = m_ControladorMenu.spriteTrofeos[infoCircuitoActual.estadoDificultadNormal];

            if (infoCircuitoActual.estadoDificultadDificil >= 0)
            {
                // A difficulty button is unlocked when its status is 0 or more. Its "Bloqueado"
                // child overlay is toggled to match the button's bloqueado flag.
                botonDificultadDificil.bloqueado = false;
                botonDificultadDificil.transform.Find("Bloqueado").gameObject.SetActive(false);
                imagenTrofeoDificil.sprite = m_ControladorMenu.spriteTrofeos[infoCircuitoActual.estadoDificultadDificil];
            }
            else
            {
                botonDificultadDificil.bloqueado = true;
                botonDificultadDificil.transform.Find("Bloqueado").gameObject.SetActive(true);
                imagenTrofeoDificil.sprite = m_ControladorMenu.spriteTrofeos[0];
            }


            if (infoCircuitoActual.estadoDificultadPro >= 0)
            {
                botonDificultadPro.bloqueado = false;
                botonDificultadPro.transform.Find("Bloqueado").gameObject.SetActive(false);
                imagenTrofeoPro.sprite = m_ControladorMenu.spriteTrofeos[infoCircuitoActual.estadoDificultadPro];
            }
            else
            {
                botonDificultadPro.bloqueado = true;
                botonDificultadPro.transform.Find("Bloqueado").gameObject.SetActive(true);
                imagenTrofeoPro.sprite = m_ControladorMenu.spriteTrofeos[0];
            }



            // The Achilles trophy has no lock handling here; only its sprite changes.
            if (modoAchilles)
            {
                if (infoCircuitoActual.estadoDificultadAchilles >= 0)
                {
                    imagenTrofeoAchilles.sprite = m_ControladorMenu.spriteTrofeos[infoCircuitoActual.estadoDificultadAchilles];
                }
                else
                {
                    imagenTrofeoAchilles.sprite = m_ControladorMenu.spriteTrofeos[0];
                }
            }
        }
        else
        {
            circuitoDesbloqueado.SetActive(false);
            circuitoBloqueado.SetActive(true);
        }


        // Keyboard focus restore after a circuit change. For example, if Pro had focus and the new
        // circuit's Pro status is -1, focus moves to Dificil; a null or buy-button focus falls
        // back to Normal.
        if (Config.inputMenu == Config.InputEnMenu.Teclas && !deInicilizacion)
        {
            if (infoCircuitoActual.desbloqueado)
            {
                if (botonAntesDeCambiarDeCircuito == null || botonAntesDeCambiarDeCircuito == botonComprarCircuito)
                {
                    botonAntesDeCambiarDeCircuito = botonDificultadNomral;
                }
                else if (botonAntesDeCambiarDeCircuito == botonDificultadDificil && infoCircuitoActual.estadoDificultadDificil == -1)
                {
                    botonAntesDeCambiarDeCircuito = botonDificultadNomral;
                }
                else if (botonAntesDeCambiarDeCircuito == botonDificultadPro && infoCircuitoActual.estadoDificultadPro == -1)
                {
                    botonAntesDeCambiarDeCircuito = botonDificultadDificil;
                }
                else if (Config.monetizacion == Config.Monetizacion.Viveport)
                {
                    botonAntesDeCambiarDeCircuito = botonDificultadNomral;
                }

                m_ControladorBotones.SetBotonActivo(botonAntesDeCambiarDeCircuito);
                m_PantallaBotones.botonInicial = botonAntesDeCambiarDeCircuito;
            }
            else
            {
                // On a locked circuit, focus goes to the buy button. The remembered button is
                // reset to Normal only on Viveport.
                if (Config.monetizacion == Config.Monetizacion.Viveport)
                {
                    botonAntesDeCambiarDeCircuito = botonDificultadNomral;
                }

                m_ControladorBotones.SetBotonActivo(botonComprarCircuito);
                m_PantallaBotones.botonInicial = botonComprarCircuito;
            }
        }
    }

    #region Panel Misiones

    void ActualizarPanelMisiones()
    {
        int xpa = m_ControladorMenu.infoParaMenu.experienciaActual;
        int xps = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;

        // The localised "#Reach" text has its " N " placeholder, with the spaces around it,
        // replaced by the XP needed for the next level.
        string textoXP = LanguageManager.instance.DameTexto("#Reach", textoAlcanzaExperiencia);
        textoXP = textoXP.Replace(" N ", " " + xps.ToString() + " ");

        textoAlcanzaExperiencia.text = textoXP;
        textoExperienciaActual.text = xpa + "/" + m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;

        // The divisor is cast to float, so 150/300 fills half the bar and integer division cannot
        // truncate it to 0.
        fillBarraExperiencia.fillAmount = xpa / (float)xps;

        string textoMisionAMostrar = m_ControladorMenu.infoParaMenu.misionFacil;
        // Mission names become localisation keys by removing spaces and prefixing '#'. Every
        // capital N in the translated text is then replaced by the mission's parametroN.
        textoMisionAMostrar = textoMisionAMostrar.Replace(" ", "");
        textoMisionAMostrar = LanguageManager.instance.DameTexto("#" + textoMisionAMostrar, textoMision1, false, true);

        textoMisionAMostrar = textoMisionAMostrar.Replace("N", Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.parametroN.ToString());
        textoMision1.text = textoMisionAMostrar;

        textoMisionAMostrar = m_ControladorMenu.infoParaMenu.misionDificil;
        textoMisionAMostrar = textoMisionAMostrar.Replace(" ", "");
        textoMisionAMostrar = LanguageManager.instance.DameTexto("#" + textoMisionAMostrar, textoMision2, false, true);

        textoMisionAMostrar = textoMisionAMostrar.Replace("N", Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.parametroN.ToString());
        textoMision2.text = textoMisionAMostrar;


        // Help buttons show only when the mission has a non-empty help key. A coin shows only for
        // a mission completed but not yet claimed.
        botonInfoMision1.SetActive(m_ControladorMenu.infoParaMenu.ayudaMisionFacil.Length > 0);
        botonInfoMision2.SetActive(m_ControladorMenu.infoParaMenu.ayudaMisionDificil.Length > 0);

        monedaMision1.SetActive(m_ControladorMenu.infoParaMenu.estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar);
        monedaMision2.SetActive(m_ControladorMenu.infoParaMenu.estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar);


        // The XP values are passed along so the deferred focus check compares the same numbers
        // that were drawn.
        StartCoroutine(PonerBotonActivoInfoMision(xpa, xps));
    }

    IEnumerator PonerBotonActivoInfoMision(int xpa, int xps)
    {
        // activeInHierarchy stays false while the missions panel is inactive, so the check is
        // delayed 0.1 s.
        yield return new WaitForSeconds(0.1f);

        // Focus moves to a help button only when the XP bar is exactly full, no coin is waiting,
        // and not both missions are already claimed. Mission 1's button wins over mission 2's.
        if (xpa == xps && !monedaMision1.activeInHierarchy && !monedaMision2.activeInHierarchy)
        {
            if (botonInfoMision1.activeInHierarchy|| botonInfoMision2.activeInHierarchy)
            {
                if (m_ControladorMenu.infoParaMenu.estadoMisionFacil != Progreso.MisionActual.EstadoMision.cobrada || m_ControladorMenu.infoParaMenu.estadoMisionDificil != Progreso.MisionActual.EstadoMision.cobrada)
                {
                    if (botonInfoMision1.activeInHierarchy)
                    {
                        m_ControladorBotones.SetBotonActivo(botonInfoMision1.GetComponent<BotonOvaloGenerico>());
                    }
                    else if (botonInfoMision2.activeInHierarchy)
                    {
                        m_ControladorBotones.SetBotonActivo(botonInfoMision2.GetComponent<BotonOvaloGenerico>());
                    }
                }
            }
        }
    }

    #endregion


    #endregion



    #region Botones del menu
    public void RecibirCircuitoRegalo(int indexCircuito)
    {
        // Selects the gifted circuit, refreshes its progress entry and redraws it, then plays the
        // same particles as a purchase.
        indexCircuitoActual = indexCircuito;
        ActualizarInfoCircuito(indexCircuito);
        SetCircuitoActual(indexCircuito);

        particulasComprarCircuito.Play();
    }

    #region Seleccion Circuito

    public void AccionBotonSiguienteAnteriorCircuito(bool siguiente)
    {
        if (siguiente)
        {            
            // With N entries, stepping forward wraps to 0 once the index reaches N - 1, and
            // stepping back from 0 goes to N - 2. For example, with 22 entries the buttons cycle
            // through indexes 0 to 20.
            indexCircuitoActual++;            
            if (indexCircuitoActual >= infoCircuitosProgresoOfflne.Length - 1)
            {
                indexCircuitoActual = 0;
            }
        }
        else
        {            
            indexCircuitoActual--;            
            if (indexCircuitoActual < 0)
            {
                indexCircuitoActual = infoCircuitosProgresoOfflne.Length - 2;
            }
        }

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            // The focused button is saved before SetCircuitoActual, which uses it to restore focus
            // on the new circuit.
            botonAntesDeCambiarDeCircuito = m_ControladorBotones.GetBotonActual();
        }

        SetCircuitoActual(indexCircuitoActual);

        if (Config.inputMenu != Config.InputEnMenu.Teclas) return;
        // Same direction as last time: tiempo is reset so a running animation keeps the arrow lit.
        // A new coroutine starts only if none is running.
        if (antiguaFlecha == siguiente)
        {
            tiempo = 0;
            if (animacioncorCircuito == null)
            {
                animacioncorCircuito = StartCoroutine(AnimacionFlechaCircuito(siguiente? spriteFlechaCircuitoDer: spriteFlechaCircuitoIzq));
            }
        }
        else
        {
            tiempo = 0;
            if(animacioncorCircuito != null)
            {
                // A direction change stops the running animation and switches both arrows off
                // before lighting the new one.
                StopCoroutine(animacioncorCircuito);
                
                spriteFlechaCircuitoDer.sprite = flechaOff;
                spriteFlechaCircuitoIzq.sprite = flechaOff;
            }
            animacioncorCircuito = StartCoroutine(AnimacionFlechaCircuito(siguiente ? spriteFlechaCircuitoDer : spriteFlechaCircuitoIzq));
        }
        antiguaFlecha = siguiente;
    }

    IEnumerator AnimacionFlechaCircuito(Image flecha)
    {
        flecha.sprite = flechaOn;
        // Each pass adds at least 0.3 to tiempo, so one 0.3 s wait normally ends the loop. A press
        // during that wait resets tiempo to 0 and buys another pass.
        while (tiempo < 0.2f)
        {
            tiempo += Time.deltaTime + 0.3f;
            yield return WaitsForCorutines.dameEspera(0.3f);
        }
        flecha.sprite = flechaOff;
        tiempo = 0;
        // Clearing the handle lets the next same-direction press start a new animation.
        animacioncorCircuito = null;
    }
    Coroutine corutinaCambioCircuito;

    /// <summary>
    /// Performs one circuit change, then clears corutinaCambioCircuito after 0.3 s so the handle is
    /// null again once the delay has passed.
    /// </summary>
    IEnumerator CambioCircuito(bool tipo)
    {
        AccionBotonSiguienteAnteriorCircuito(tipo);
        yield return WaitsForCorutines.dameEspera(0.3f);
        corutinaCambioCircuito = null;
    }


    #region Dificultades
    public void AccionBotonSeleccionarDificultad(int dificultad)
    {
        Config.circuitoRandom = false;

        // The car's upgrade level is compared against the minimum for Dificil (level 5) and Pro
        // (level 10).
        int coche = PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString());
        int nivelCoche = PlayerProgreso.instance.NivelDelCoche(coche);
        switch (dificultad)
        {
            case 1:
                if (nivelCoche < 5)
                {

                    // The counter defaults to 9, so the first under-levelled attempt reaches 10
                    // and shows the warning right away. After that it shows every 10th attempt,
                    // resets to 0, and returns before any race settings are written.
                    int avisos = PersistentDataManager.GetInt("AvisosMejoraDeCocheNormal", 9);
                    avisos++;
                    PersistentDataManager.SetInt("AvisosMejoraDeCocheNormal", avisos);

                    if (avisos >= 10)
                    {
                        avisos = 0;
                        PersistentDataManager.SetInt("AvisosMejoraDeCocheNormal", avisos);
                        // dificultad * 5 gives the level shown in the message: 5 for Dificil, 10
                        // for Pro.
                        MostrarMensajeDeUpgrade((dificultad * 5).ToString());
                        return;
                    }
                }
                break;
            case 2:
                if(nivelCoche < 10)
                {
                    int avisos = PersistentDataManager.GetInt("AvisosMejoraDeCocheDificil", 9);
                    avisos++;
                    PersistentDataManager.SetInt("AvisosMejoraDeCocheDificil", avisos);

                    if (avisos >= 10)
                    {
                        avisos = 0;
                        PersistentDataManager.SetInt("AvisosMejoraDeCocheDificil", avisos);
                        MostrarMensajeDeUpgrade((dificultad * 5).ToString());
                        return;
                    }
                }
                break;
        }

        #region Empezar con un vídeo o directamente
        bool empezarConVideo = false;
        // Demo builds with a player rank above 2 skip the missions panel and go straight to
        // AccionBotonEmpezarCarrera.
        if (Config.monetizacion == Config.Monetizacion.Demo)
        {
            if (PlayerProgreso.instance.GetRango() > 2)
            {
                empezarConVideo = true;
            }
        }

        if (!empezarConVideo)
        {
            ActualizarPanelMisiones();
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPanelMisiones);
            m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
            // The missions entrance is started before the selection exit so it is not held by the
            // saliendo wait in AnimPantalla.
            AnimacionDeEntrada(1);
            AnimacionDeSalida(0);
        }
        else
        {            
            AccionBotonEmpezarCarrera();
        }
        #endregion


        //Dificultad
        Progreso.PlayerProgreso playerProgreso = Progreso.PlayerProgreso.instance;
        Config.porcentajeMejoraDeCochePlayer = playerProgreso.NivelDelCoche(playerProgreso.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));

        Config.dificultadCircuito = dificultad;

        // Button index 0 to 2 maps to the three AI difficulty constants. Any other value (the
        // Achilles button) uses Profesional + 5.
        if (dificultad == 0)
        {
            Config.dificultadIA = Config.DIFICULTAD_NORMAl;
        }
        else if (dificultad == 1)
        {
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
        }
        else if (dificultad == 2)
        {
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
        }
        else
        {
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL + 5;
        }

        // Pro and above (index 2+) turn on modoFormulaTK.
        if (dificultad > 1)
        {
            Config.modoFormulaTK = true;
        }
        else
        {
            Config.modoFormulaTK = false;
        }


        // PlayerProgreso stores difficulty as 1 to 4, one above the button index.
        Progreso.PlayerProgreso.instance.dificultadActual = dificultad + 1;
        Config.numeroVueltas[0] = SeleccionArcade.DameNumeroDeVueltasSegunCircuito(indexCircuitoActual);

        // The chosen AI difficulty is also persisted as the starting difficulty value.
        PersistentDataManager.SetFloat("valorInicialDificultad", Config.dificultadIA);
        

        PersistentDataManager.SetInt("UltimoModoJugado", 0);

        Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;

        // The scene name for the current race slot comes from the circuit copy in
        // infoCircuitoActual. The index is saved so Inicializar reopens on this circuit.
        Config.circuito[Config.numeroActualDeCarrera - 1] = infoCircuitoActual.nombreEscena;
        PersistentDataManager.SetInt("UltimoCircuitoJugado", indexCircuitoActual);

        List<Powerup.TipoPowerup> tiposPowerup = new List<Powerup.TipoPowerup>();

        for (int i = 0; i < 9; i++)
        {
            tiposPowerup.Add((Powerup.TipoPowerup)i);
        }
        Config.cantidadDeIAs = 7;
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[tiposPowerup.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = tiposPowerup.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;
    }
    //Abrir circuito a cambio de diamantes
    public void AccionBotonComprarCircuito()
    {
        // ComprarCircuito takes the 1-based circuit number. On success the entry is rebuilt and
        // redrawn so the circuit shows as unlocked; otherwise a no-money popup opens.
        if (PlayerProgreso.instance.ComprarCircuito(indexCircuitoActual + 1))
        {
            particulasComprarCircuito.Play();
            ActualizarInfoCircuito(indexCircuitoActual);
            SetCircuitoActual(indexCircuitoActual);
        }
        else
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero, "");
        }
    }
    #endregion


    public void IrAlOnline()
    {
        // Hands control to the menu's online state; this screen does no cleanup itself.
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.ModoOnline);
    }

    #endregion


    //Leaderboards

    public void AccionBotonAbrirLeaderboard()
    {

        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarLeaderboard);
        // Listeners are cleared before adding, so repeated openings don't stack several close
        // handlers on the table.
        tablaLeaderboards.accionBotonCerrar.RemoveAllListeners();
        tablaLeaderboards.accionBotonCerrar.AddListener(AccionBotonCerrarLeaderboard);

        // The top bar is hidden while the table is open and shown again by
        // AccionBotonCerrarLeaderboard.
        m_ControladorMenu.barraSuperior.gameObject.SetActive(false);
        tablaLeaderboards.gameObject.SetActive(true);
        tablaLeaderboards.AbrirTabla(infoCircuitoActual.nombreEscena, infoCircuitoActual.nombreCircuito);
    }

    public void AccionBotonCerrarLeaderboard()
    {
        
        m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
        tablaLeaderboards.gameObject.SetActive(false);

        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionCerrarSeleccionCircuitos);

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            // With keyboard input, this screen becomes the active one again and focus goes to
            // Normal difficulty.
            m_ControladorBotones.pantallaActual = m_PantallaBotones;
            m_ControladorBotones.SetBotonActivo(botonDificultadNomral);            

            m_PantallaBotones.botonInicial = botonDificultadNomral;
        }
    }


    //Panel Misiones
    public void AccionBotonInfo(int info)
    {
        string textoParaMostrar = "";
        // 0 is the XP help; 1 and 2 are the easy and hard mission help keys built like mission
        // names. Any other value sends an empty string to the popup.
        switch (info)
        {
            case 0:
                textoParaMostrar = "#AyudaXP";
                break;
            case 1:
                textoParaMostrar = m_ControladorMenu.infoParaMenu.ayudaMisionFacil;
                textoParaMostrar = "#" + textoParaMostrar.Replace(" ", "");
                break;
            case 2:
                textoParaMostrar = m_ControladorMenu.infoParaMenu.ayudaMisionDificil;
                textoParaMostrar = "#" + textoParaMostrar.Replace(" ", "");
                break;
        }

        m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.AyudaMision, textoParaMostrar);
    }

    //Premio mision cumplida
    public void AccionBotonEmpezarCarrera()
    {
        bool empezarConVideo = false;
        if (Config.monetizacion == Config.Monetizacion.Demo)
        {
            if (PlayerProgreso.instance.GetRango() > 2)
            {
                empezarConVideo = true;
            }
        }

        // When not in the Demo video path, both missions unclaimed-complete with XP at or past the
        // next level sends the player to the rewards screen. heIdoARecogerRegalos then makes
        // AbrirPantalla reopen on the missions panel.
        if (!empezarConVideo && m_ControladorMenu.infoParaMenu.estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar && m_ControladorMenu.infoParaMenu.estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar && m_ControladorMenu.infoParaMenu.experienciaActual >= m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel)
        {
            heIdoARecogerRegalos = true;
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MisionesRewards);
            panelMisiones.SetActive(false);
            panelSeleccionCircuito.SetActive(true);
        }
        else
        {
            // leHeDadoAComenzar blocks repeated presses while the race scene is loading.
            if (leHeDadoAComenzar)
            {
                return;
            }

            leHeDadoAComenzar = true;
            Progreso.PlayerProgreso.instance.ultimoModoJugado = ControladorMenu.EstadosMenu.ModoOffline;

            // The LIV popup is shown once, and the guard is cleared so the next press can start
            // the race.
            if (!Progreso.PlayerProgreso.instance.mensajeLIVMostrado && Progreso.PlayerProgreso.instance.tengoLIVActivado)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.liv, "");
                Progreso.PlayerProgreso.instance.mensajeLIVMostrado = true;
                leHeDadoAComenzar = false;                
                return;
            }

            // The drift tutorial popup opens for any circuit other than number 1, once the base
            // tutorial counter exceeds 1, while its own flag is still 0, and not on iOS.
            if (Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) != 1 && PersistentDataManager.GetInt("haHechoTutorial", 0) > 1 && PersistentDataManager.GetInt("PantallaTutorialEnMenuDerrapev2", 0) == 0 && Config.plataforma != GameManager.PlataformaJuego.Ios)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialDerrape, "");
                return;
            }

            // The hand-raise tutorial flag is set to 1 before the popup, so it shows at most once.
            if (Config.mostrarTutorialLanzarAlVolverDeCarrera && PersistentDataManager.GetInt("haHechoTutorialLevantarMano", 0) == 0 && Config.plataforma != GameManager.PlataformaJuego.Ios)
            {
                PersistentDataManager.SetInt("haHechoTutorialLevantarMano", 1);
                Config.mostrarTutorialLanzarAlVolverDeCarrera = false;
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialLevantarMano, "");
                return;
            }
            // The menu UI camera is turned off before the loading camera loads the "Inicio" scene.
            ManagerMenu.instance.camaraMenuUI.enabled = false;
            LoadingCamera.instance.CargarEscena("Inicio", true);
        }
    }

    #region Biene del popUp
    public void AccionBotonCerrarPanelMisiones()
    {
        // Restores the top bar for circuit selection, clears the rewards detour flag, and swaps
        // panels entrance-first, the same order as AccionBotonSeleccionarDificultad.
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionCerrarSeleccionCircuitos);
        m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar);

        heIdoARecogerRegalos = false;
        AnimacionDeEntrada(0);
        AnimacionDeSalida(1);
    }

    public void AccionCerrarSeleccionCircuitos()
    {
        // Closing circuit selection returns the whole menu to the main menu state.
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MenuPrincipal);
    }

    #endregion

    void MostrarMensajeDeUpgrade(string min)
    {
        m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.UpgradeCoche, min);
    }

    #endregion
    private void OnEnable()
    {
        // The shared background is turned on every time this screen is enabled. On iOS the
        // circuit-selection entrance plays on enable too.
        fondoComun.SetActive(true);
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            AnimacionDeEntrada(0);
        }
    }

    void Update()
    {
    }
}
