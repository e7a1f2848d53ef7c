/*
 * Loads saved settings from PersistentDataManager into a panel of dropdowns, toggles and sliders,
 * and lets the user change them. When Return is pressed or Empezar is called, the chosen values
 * are copied into the static Config and Debugs settings, written back to storage, and the scene
 * picked in dropEscenas is loaded. Awake loads the stored data before Start reads it. Start fills
 * each dropdown's options from enums or string arrays and then restores the saved index. Each
 * Elegir method reads one control, sets the matching global value and stores the control's value
 * under a key, and Empezar calls them in a fixed order before SaveData. SaberDispositivosPSV fills
 * the joystick fields that AplicarDispositivoSeleccionado then turns into the InputManager device
 * binding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.XR;
using UnityEngine.SceneManagement;
using Progreso;

/// <summary>
/// The public controls are assigned from the scene. Each private valorInicial field holds a value
/// restored from storage in Start: a dropdown index, a 0/1 toggle flag or a slider value.
/// </summary>
public class SelectorCoche : MonoBehaviour
{
    /// <summary>
    /// Holds the chosen car, read in Start from the CochePersonal key and updated by ElegirCoche.
    /// </summary>
    private Coches cocheElegido;
    public Dropdown dropCantIAs;
    private int valorInicialIAs = 0;

    public Dropdown dropCantJugOnline;
    private int valorInicialJugOnline = 0;

    public Dropdown dropTiposRespawns;
    private int valorInicialTipoRespawns = 0;

    public Dropdown dropCoches;
    private int valorInicialCoches = 0;

    public Dropdown dropParticulasDerrape;
    private int valorInicialParticulasDerrape = 0;

    public Dropdown dropCircuitos;
    private int valorInicialCircuitos = 0;

    public Dropdown dropEnemigos;
    private int valorInicialEnemigos = 0;

    public Dropdown dropEscenas;
    private int valorInicialEscenas = 0;

    public Dropdown dropCalidades;
    private int valorInicialCalidades = 0;

    public Dropdown dropTipoInput;
    private int valorInicialTipoInput = 0;

    public Dropdown dropTipoInputMenu;
    private int valorInicialTipoInputMenu = 0;

    public Toggle musica;
    /// <summary>
    /// Toggle flags are stored as ints, and Start turns a toggle on only when the stored number is
    /// exactly 1.
    /// </summary>
    private int valorInicialMusica = 0;
    
    public Toggle modoFormulaTK;
    private int valorInicialModoFormulaTK = 0;

    public Toggle vr;
    private int valorInicialVr = 0;

    public Toggle contadorFPS;
    private int valorInicialcontadorFPS = 0;

    public Toggle menuFeria;
    private int valorInicialMenuFeria = 0;

    public Toggle congelarIA;
    private int valorInicialcongelarIA = 0;

    public Toggle noRespawnJug;
    private int valorInicialnoRespawnJug = 0;

    public Toggle noRampasPuntos;
    private int valorInicialNoRampasPuntos = 0;

    public Toggle grabarGamePlay;
    private int valorInicialgrabarGamePlay = 0;

    public Toggle AR;
    private int valorInicialAR = 0;

    public Toggle fusiones;
    private int valorInicialFusiones = 0;

    public Toggle saltarMenu;
    private int valorInicialSaltarMenu = 0;

    public Toggle modoZurdo;
    private int valorInicialModoZurdo = 0;

    public Slider sliderDificultad;
    public Slider sliderDificultadPlayer;
    public Slider sliderNumeroVueltas;
    public Text textoNumeroVueltas;
    private int valorInicialNumeroVueltas = 0;
    public Text textoPorcentaje;
    public Text textoPorcentajePlayer;
    /// <summary>
    /// Slider values are kept and stored as floats, and are rounded to ints only when
    /// ElegirDificultad writes them into Config.
    /// </summary>
    private float valorInicialDificultad = 0;
    private float valorInicialDificultadPlayer = 0;

    /// <summary>
    /// Toggle i stands for the power-up type (Powerup.TipoPowerup)i, so the array order must follow
    /// the enum's values.
    /// </summary>
    public Toggle[] mascaraPowerUps;
    /// <summary>
    /// Mask of '1'/'0' characters, one per toggle in the same order. Both loops index it by toggle
    /// position, so it must be at least as long as mascaraPowerUps; the default read in Start has
    /// nine characters.
    /// </summary>
    string valorInicialMascaraPowerUps;

    /// <summary>
    /// Scene names offered in dropCircuitos. ElegirPista picks an entry by dropdown index and the
    /// index is what gets stored, so reordering this array changes which track a saved index
    /// selects.
    /// </summary>
    string[] pistas = new string[]
    {
      "01_Melbourne_MD", "02_Sepang_MD", "03_Shanghai_MD", "04_Sakhir_MD", "05_Catalunya_MD","06_Monaco_OK",
      "07_Gillesvilleneuve_MD", "08_Spielberg_MD", "09_Silverstone_MD", "10_Hockenheim_MD", "11_Budapest_MD", "12_Spa_MD",
    "13_Monza_MD", "14_Singapore_NOCHE", "15_Suzuka_MD", "16_Sochi_MD", "17_Austin_MD", "18_Mexico_MD", "19_SaoPaulo_MD",
    "20_YasMarina_NOCHE", "21_Baku_MD", "22_CircuitoPruebas_TK", "23_FirstDrive"
    };

    /// <summary>
    /// Labels for dropEscenas. Empezar branches on the index 0 to 5, so the labels must stay in
    /// this order to match the scene each branch loads.
    /// </summary>
    string[] menus = new string[]
    {
    "Menu normal", "Circuito", "Menu Feria", "Tutorial", "INICIO FINAL", "Manager Progreso"
    };

    /// <summary>
    /// Set only when Empezar takes the index 1 branch. Once it is true, later Empezar calls return
    /// at once, so repeated Return presses cannot run that start twice.
    /// </summary>
    bool empezado = false;

    /// <summary>
    /// Shows both slider values after a "Nivel " prefix, so a value of 3 reads "Nivel 3".
    /// </summary>
    public void ActualizarTextoDificultad()
    {
        textoPorcentaje.text = "Nivel " + sliderDificultad.value;
        textoPorcentajePlayer.text = "Nivel " + sliderDificultadPlayer.value;
    }

    /// <summary>
    /// Builds the lap label from the raw slider value, so a value of 5 reads "5 vueltas".
    /// </summary>
    public void ActualizarTextoNumeroDeVueltas()
    {
        textoNumeroVueltas.text = sliderNumeroVueltas.value + " vueltas";
    }

    /// <summary>
    /// Collects the enabled power-up types from the toggles and rewrites the stored mask to match
    /// them. With only the first and third toggles on, the list holds types 0 and 2 and the mask
    /// starts "101". The list goes into Config.powerupsEnCarrera at index numeroActualDeCarrera -
    /// 1, so that race number must be at least 1.
    /// </summary>
    public void ElegirPowerUps()
    {
        List<Powerup.TipoPowerup> tipos = new List<Powerup.TipoPowerup>();
        // Editing a char copy of the mask keeps any characters beyond the toggle count unchanged.
        var ary = valorInicialMascaraPowerUps.ToCharArray();
        for (int i = 0; i < mascaraPowerUps.Length; i++)
        {
            if (mascaraPowerUps[i].isOn)
            {
                // The toggle index is cast straight to the enum, so a toggle's position decides
                // which power-up it enables.
                Powerup.TipoPowerup tipo = (Powerup.TipoPowerup)i;
                tipos.Add(tipo);
            }

            ary[i] = mascaraPowerUps[i].isOn ? '1' : '0';
        }
        valorInicialMascaraPowerUps = new string(ary);
        PersistentDataManager.SetString("valorInicialMascaraPowerUps", valorInicialMascaraPowerUps);

        if (Debugs.logs)
        {
            Debug.Log("Valor guardado: " + valorInicialMascaraPowerUps);
        }

        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[tipos.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = tipos.ToArray();
    }

    /// <summary>
    /// Lets the Return key start the game the same way the UI does. Empezar's own empezado check
    /// decides whether a repeat press has any effect.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Empezar();
        }
    }

    /// <summary>
    /// Runs after Awake's LoadData and restores every control from stored values. Toggles, sliders
    /// and the dropdowns that get no options here are set first. Each dropdown filled below gets
    /// its saved index only after AddOptions, so the index points at a real option.
    /// </summary>
    private void Start()
    {
        // ElegirCoche writes both CochePersonal and valorInicialCoches with the same index. The
        // value set on dropCoches here is replaced once the car options are added below.
        cocheElegido = (Coches)PersistentDataManager.GetInt("CochePersonal",0);
        dropCoches.value = (int)cocheElegido;
        valorInicialIAs = PersistentDataManager.GetInt("valorInicialIAs",0);
        valorInicialJugOnline = PersistentDataManager.GetInt("valorInicialJugOnline",0);
        // The respawn index lives under the key respawnAutomatico, which is the key
        // ElegirTipoRespawns writes.
        valorInicialTipoRespawns = PersistentDataManager.GetInt("respawnAutomatico",0);
        valorInicialCoches = PersistentDataManager.GetInt("valorInicialCoches",0);
        valorInicialCircuitos = PersistentDataManager.GetInt("valorInicialCircuitos",0);
        valorInicialEnemigos = PersistentDataManager.GetInt("valorInicialEnemigos",6);
        valorInicialEscenas = PersistentDataManager.GetInt("valorInicialEscenas", 0);
        valorInicialMusica = PersistentDataManager.GetInt("valorInicialMusica", 1);
        valorInicialVr = PersistentDataManager.GetInt("valorInicialVr",1);
        valorInicialModoFormulaTK = PersistentDataManager.GetInt("valorInicialModoFormulaTK", 1);
        valorInicialMenuFeria = PersistentDataManager.GetInt("valorInicialMenuFeria", 1);
        valorInicialcontadorFPS = PersistentDataManager.GetInt("valorInicialcontadorFPS", 1);
        valorInicialcongelarIA = PersistentDataManager.GetInt("valorInicialcongelarIA", 0);
        valorInicialnoRespawnJug = PersistentDataManager.GetInt("valorInicialnoRespawnJug", 0);
        valorInicialNoRampasPuntos = PersistentDataManager.GetInt("valorInicialNoRampasPuntos", 0);
        valorInicialgrabarGamePlay = PersistentDataManager.GetInt("valorInicialgrabarGamePlay", 0);
        valorInicialAR = PersistentDataManager.GetInt("valorInicialAR", 0);
        valorInicialCalidades = PersistentDataManager.GetInt("valorInicialCalidades", 2);
        valorInicialTipoInput = PersistentDataManager.GetInt("valorInicialTipoInput", 0);
        valorInicialTipoInputMenu = PersistentDataManager.GetInt("valorInicialTipoInputMenu", 0);
        valorInicialSaltarMenu = PersistentDataManager.GetInt("valorInicialSaltarMenu", 0);
        valorInicialModoZurdo = PersistentDataManager.GetInt("valorInicialModoZurdo", 0);

        valorInicialDificultad = PersistentDataManager.GetFloat("valorInicialDificultad", 0);
        valorInicialDificultadPlayer = PersistentDataManager.GetFloat("valorInicialDificultadPlayer", 0);
        valorInicialNumeroVueltas = PersistentDataManager.GetInt("valorInicialNumeroVueltas", 0);
        valorInicialIAs = PersistentDataManager.GetInt("valorInicialIAs", 0);
        // The stored drift value counts from 1 while the dropdown index counts from 0. A stored 3
        // selects index 2, and ElegirParticulasDerrape adds the 1 back when saving.
        valorInicialParticulasDerrape = (PersistentDataManager.GetInt("ultimoDerrapeMontado", 1)) - 1;
        valorInicialMascaraPowerUps = PersistentDataManager.GetString("valorInicialMascaraPowerUps", "111111111");

        if (Debugs.logs)
        {
            Debug.Log("Valor cargado: " + valorInicialMascaraPowerUps);
        }


        // Character i of the mask sets toggle i, and any character other than '1' leaves it off.
        for (int i = 0; i < mascaraPowerUps.Length; i++)
        {
            mascaraPowerUps[i].isOn = (valorInicialMascaraPowerUps[i] == '1' ? true : false);
        }

        // No options are added here to dropCantIAs or dropCantJugOnline, so their option lists
        // must come from the scene. Their caption text is later parsed as a number by the Elegir
        // methods.
        dropCantIAs.value = valorInicialIAs;
        dropCantJugOnline.value = valorInicialJugOnline;
        dropTiposRespawns.value = valorInicialTipoRespawns;
        sliderDificultad.value = valorInicialDificultad;
        sliderDificultadPlayer.value = valorInicialDificultadPlayer;
        sliderNumeroVueltas.value = valorInicialNumeroVueltas;
        // Refreshes the level labels to match the restored slider values.
        ActualizarTextoDificultad();

        // A stored 1 turns a toggle on, and any other number turns it off.
        musica.isOn = (valorInicialMusica == 1 ? true : false);
        vr.isOn = (valorInicialVr == 1 ? true : false);
        modoFormulaTK.isOn = (valorInicialModoFormulaTK == 1 ? true : false);
        modoFormulaTK.isOn = (valorInicialModoFormulaTK == 1 ? true : false);
        menuFeria.isOn = (valorInicialMenuFeria == 1 ? true : false);
        contadorFPS.isOn = (valorInicialcontadorFPS == 1 ? true : false);
        congelarIA.isOn = (valorInicialcongelarIA == 1 ? true : false);
        noRespawnJug.isOn = (valorInicialnoRespawnJug == 1 ? true : false);
        noRampasPuntos.isOn = (valorInicialNoRampasPuntos == 1 ? true : false);
        grabarGamePlay.isOn = (valorInicialgrabarGamePlay == 1 ? true : false);
        AR.isOn = (valorInicialAR == 1 ? true : false);
        saltarMenu.isOn = (valorInicialSaltarMenu == 1 ? true : false);
        modoZurdo.isOn = (valorInicialModoZurdo == 1 ? true : false);



        // One list is reused for every dropdown. It is cleared before each build and handed to
        // AddOptions afterwards, so each dropdown receives only the options built for it.
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        // Option i is the name of enum value i, so ElegirCoche can map an index back by casting.
        // This holds only while the enum values run 0, 1, 2 and so on without gaps.
        for (int i = 0; i < Enum.GetNames(typeof(Coches)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((Coches)i).ToString();
            options.Add(op);
        }
        dropCoches.AddOptions(options);
        dropCoches.value = valorInicialCoches;

        options.Clear();
        for (int i = 0; i < Enum.GetNames(typeof(Powerup.TipoPowerup)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((Powerup.TipoPowerup)i).ToString();
            options.Add(op);
        }

        options.Clear();
        // The trap options follow the same index-to-enum rule, and ElegirEnemigo relies on it when
        // it casts the selected index.
        for (int i = 0; i < Enum.GetNames(typeof(TrampasPistas.Especiales)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((TrampasPistas.Especiales)i).ToString();
            options.Add(op);
        }
        // The saved index, 6 when nothing is stored, is applied only after these options exist.
        dropEnemigos.AddOptions(options);
        dropEnemigos.value = valorInicialEnemigos;

        options.Clear();
        // These options come from the menus labels rather than an enum, so their indices are the
        // values 0 to 5 that Empezar branches on.
        for (int i = 0; i < menus.Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = menus[i];
            options.Add(op);

        }
        dropEscenas.AddOptions(options);
        dropEscenas.value = valorInicialEscenas;

        options.Clear();
        // Quality options follow the ManagerCalidad.Calidades order, and ElegirCalidad casts the
        // selected index back to that enum.
        for (int i = 0; i < Enum.GetNames(typeof(ManagerCalidad.Calidades)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((ManagerCalidad.Calidades)i).ToString();
            options.Add(op);
        }
        dropCalidades.AddOptions(options);
        dropCalidades.value = valorInicialCalidades;

        options.Clear();
        // Driving-input options follow Config.ConfigsInput, the enum that ElegirTipoInput and
        // AplicarDispositivoSeleccionado switch on.
        for (int i = 0; i < Enum.GetNames(typeof(Config.ConfigsInput)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((Config.ConfigsInput)i).ToString();
            options.Add(op);
        }
        dropTipoInput.AddOptions(options);
        dropTipoInput.value = valorInicialTipoInput;



        options.Clear();
        for (int i = 0; i < Enum.GetNames(typeof(Config.InputEnMenu)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((Config.InputEnMenu)i).ToString();
            options.Add(op);
        }
        dropTipoInputMenu.AddOptions(options);
        dropTipoInputMenu.value = valorInicialTipoInputMenu;

        options.Clear();
        // Track options are the pistas strings in array order, so each index lines up with the
        // pistas entry that ElegirPista copies.
        for (int i = 0; i < pistas.Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = pistas[i];
            options.Add(op);

        }
        dropCircuitos.AddOptions(options);
        dropCircuitos.value = valorInicialCircuitos;

        options.Clear();
        // Drift particle options follow ControladorParticulasDerrape.TipoParticula, and the
        // restored index here already has the stored offset of 1 removed.
        for (int i = 0; i < Enum.GetNames(typeof(ControladorParticulasDerrape.TipoParticula)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((ControladorParticulasDerrape.TipoParticula)i).ToString();
            options.Add(op);
        }
        dropParticulasDerrape.AddOptions(options);
        dropParticulasDerrape.value = valorInicialParticulasDerrape;

        options.Clear();
        // This dropdown already had a value set above, before it had these options, so the saved
        // index is set again after AddOptions.
        for (int i = 0; i < Enum.GetNames(typeof(Config.TipoRespawn)).Length; i++)
        {
            Dropdown.OptionData op = new Dropdown.OptionData();
            op.text = ((Config.TipoRespawn)i).ToString();
            options.Add(op);
        }
        dropTiposRespawns.AddOptions(options);
        dropTiposRespawns.value = valorInicialTipoRespawns;
    }

    IEnumerator esperaParaSeguir()
    {
        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// Reads the count from the visible caption rather than the index, so every option label must
    /// be an integer or int.Parse throws. The index is what gets stored, so Start can reselect the
    /// same option.
    /// </summary>
    public void ElegirCantidadDeIAs()
    {
        Config.cantidadDeIAs = int.Parse(dropCantIAs.captionText.text);

        PersistentDataManager.SetInt("valorInicialIAs", dropCantIAs.value);
    }

    /// <summary>
    /// Parses the caption as the number of players needed to start a match and derives the game
    /// mode from it. A count above 1 selects carreraOnline, exactly 1 selects carreraRapida, and 0
    /// or less selects carreraOffline; a caption of "4" gives carreraOnline.
    /// </summary>
    public void ElegirCantidadDeJugOnline()
    {
        Config.kJugadoresParaComenzarPartida = int.Parse(dropCantJugOnline.captionText.text);

        PersistentDataManager.SetInt("valorInicialJugOnline", dropCantJugOnline.value);

        if (Config.kJugadoresParaComenzarPartida > 1)
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
        }
        else if (Config.kJugadoresParaComenzarPartida == 1)
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;
        }
        else
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;
        }
    }

    /// <summary>
    /// The selected index is cast straight to Config.TipoRespawn and stored under
    /// respawnAutomatico.
    /// </summary>
    public void ElegirTipoRespawns()
    {
        Config.hacerRespawnsALaMinimaQueFalle = (Config.TipoRespawn)dropTiposRespawns.value;

        PersistentDataManager.SetInt("respawnAutomatico", dropTiposRespawns.value);
    }

    /// <summary>
    /// Writes the same index to two keys: Start uses CochePersonal for cocheElegido and
    /// valorInicialCoches for the dropdown.
    /// </summary>
    public void ElegirCoche()
    {
        cocheElegido = (Coches)dropCoches.value;
        PersistentDataManager.SetInt("CochePersonal", dropCoches.value);
        PersistentDataManager.SetInt("valorInicialCoches", dropCoches.value);
    }

    /// <summary>
    /// Stores the index plus 1, so index 0 is saved as 1, which matches the minus 1 applied in
    /// Start.
    /// </summary>
    public void ElegirParticulasDerrape()
    {
        Debugs.tipoDeParticulaDerrape = (ControladorParticulasDerrape.TipoParticula)dropParticulasDerrape.value;

        PersistentDataManager.SetInt("ultimoDerrapeMontado", dropParticulasDerrape.value + 1);
    }

    /// <summary>
    /// Forces the trap type through Debugs.kForzarEnemigo by casting the dropdown index to
    /// TrampasPistas.Especiales.
    /// </summary>
    public void ElegirEnemigo()
    {
        Debugs.kForzarEnemigo = (TrampasPistas.Especiales)dropEnemigos.value;

        PersistentDataManager.SetInt("valorInicialEnemigos", dropEnemigos.value);
    }
    /// <summary>
    /// Only stores the index, because Empezar reads dropEscenas.value directly to choose the scene.
    /// </summary>
    public void ElegirEscena()
    {
        PersistentDataManager.SetInt("valorInicialEscenas", dropEscenas.value);
    }

    /// <summary>
    /// Sets and immediately applies the quality on the ManagerCalidad singleton, so
    /// ManagerCalidad.Instance must exist when this runs.
    /// </summary>
    public void ElegirCalidad()
    {
        ManagerCalidad.Instance.calidadActual = (ManagerCalidad.Calidades)dropCalidades.value;
        ManagerCalidad.Instance.AplicarCalidad();

        PersistentDataManager.SetInt("valorInicialCalidades", dropCalidades.value);
    }

    /// <summary>
    /// With VR off, only Sensores, Mando and Volante are kept, and any other choice, such as
    /// SensorTeclado or VolanteSensor, becomes teclado. The stored value is still the dropdown
    /// index, not the replacement. Those three inputs then get soloCabeza control and every other
    /// input gets unaMano.
    /// </summary>
    public void ElegirTipoInput()
    {
        Config.configInput = (Config.ConfigsInput)dropTipoInput.value;
        if (!vr.isOn && Config.configInput != Config.ConfigsInput.Sensores && Config.configInput != Config.ConfigsInput.Mando && Config.configInput != Config.ConfigsInput.Volante)
        {
            Config.configInput = Config.ConfigsInput.teclado;
        }
        PersistentDataManager.SetInt("valorInicialTipoInput", dropTipoInput.value);

        if (Config.configInput == Config.ConfigsInput.Sensores || Config.configInput == Config.ConfigsInput.Mando || Config.configInput == Config.ConfigsInput.Volante)
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
        }
        else
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;

        }
    }

    /// <summary>
    /// Reads Config.configInput, so it must run after ElegirTipoInput, as Empezar orders them. With
    /// VR on, the menu input becomes Teclas for Sensores, Mando or Volante and Puntero for anything
    /// else. With VR off, the dropdown choice stands, and the stored value is always the raw index.
    /// </summary>
    public void ElegirTipoInputMenu()
    {
        Config.inputMenu = (Config.InputEnMenu)dropTipoInputMenu.value;
        if (vr.isOn && Config.configInput != Config.ConfigsInput.Sensores && Config.configInput != Config.ConfigsInput.Mando && Config.configInput != Config.ConfigsInput.Volante)
        {
            Config.inputMenu = Config.InputEnMenu.Puntero;
        }
        else if (vr.isOn)
        {
            if (Config.configInput == Config.ConfigsInput.Sensores || Config.configInput == Config.ConfigsInput.Mando || Config.configInput == Config.ConfigsInput.Volante)
            {
                Config.inputMenu = Config.InputEnMenu.Teclas;
            }
        }
        PersistentDataManager.SetInt("valorInicialTipoInputMenu", dropTipoInputMenu.value);
    }

    /// <summary>
    /// Only slot 0 of Config.circuito is set, using the pistas entry at the selected index.
    /// </summary>
    public void ElegirPista()
    {
        Config.circuito[0] = pistas[dropCircuitos.value];

        PersistentDataManager.SetInt("valorInicialCircuitos", dropCircuitos.value);
    }

    /// <summary>
    /// Mathf.RoundToInt rounds halves to the even integer, so a slider value of 2.5 gives 2 and 3.5
    /// gives 4. The raw floats are stored so Start restores the exact slider positions.
    /// </summary>
    public void ElegirDificultad()
    {
        Config.dificultadIA = Mathf.RoundToInt(sliderDificultad.value);
        Config.porcentajeMejoraDeCochePlayer = Mathf.RoundToInt(sliderDificultadPlayer.value);

        PersistentDataManager.SetFloat("valorInicialDificultad", sliderDificultad.value);
        PersistentDataManager.SetFloat("valorInicialDificultadPlayer", sliderDificultadPlayer.value);
    }

    /// <summary>
    /// A rounded value of 0 laps is written to Config as -1, while a value of 3 stays 3. The stored
    /// value keeps the rounded slider number, including 0, so Start restores the slider itself.
    /// </summary>
    public void ElegirNumeroVueltas()
    {
        Config.numeroVueltas[Config.numeroActualDeCarrera - 1] = Mathf.RoundToInt(sliderNumeroVueltas.value);
        if (Config.numeroVueltas[Config.numeroActualDeCarrera - 1] == 0)
        {
            Config.numeroVueltas[Config.numeroActualDeCarrera - 1] = -1;
        }

        PersistentDataManager.SetInt("valorInicialNumeroVueltas", Mathf.RoundToInt(sliderNumeroVueltas.value));
    }

    /// <summary>
    /// Unity runs Awake before Start, so the stored data is loaded before Start reads any key.
    /// </summary>
    private void Awake()
    {
        PersistentDataManager.LoadData();
    }

    /// <summary>
    /// Applies every setting and loads the chosen scene. Order matters here: ElegirTipoInput runs
    /// before ElegirTipoInputMenu, joystick detection runs before the device binding, and every Set
    /// call comes before SaveData and the scene load.
    /// </summary>
    public void Empezar()
    {
        if (empezado)
        {
            return;
        }
        // Cleared here and set again from the congelarIA toggle further down.
        Debugs.kDebugDeshabilitarRespawnIAPorQuieto = false;

        // Only index 1 applies the race settings (AI count, car, trap, track, difficulty, drift
        // particles and laps) and marks the game as started.
        if (dropEscenas.value == 1)
        {
            empezado = true;
            ElegirCantidadDeIAs();
            ElegirCoche();
            ElegirEnemigo();
            ElegirPista();
            ElegirDificultad();
            ElegirParticulasDerrape();
            ElegirNumeroVueltas();
        }
        else
        {
            // For any other scene the stored trap index becomes 12, which Start selects on the
            // next visit.
            PersistentDataManager.SetInt("valorInicialEnemigos", 12);
        }

        // Index 0 forces modoFormulaTK off whatever the toggle shows, though the toggle state is
        // still saved below.
        if (dropEscenas.value == 0)
        {
            Config.modoFormulaTK = false;
        }
        else
        {
            Config.modoFormulaTK = modoFormulaTK.isOn;
        }


        // These settings apply to every scene choice. The two input steps keep their order because
        // the menu input depends on the driving input.
        ElegirCantidadDeJugOnline();
        ElegirTipoRespawns();
        ElegirCalidad();
        ElegirPowerUps();
        ElegirTipoInput();
        ElegirTipoInputMenu();

        // The music toggle maps to a full volume of 1 or silence of 0, and the same number is
        // stored.
        Config.volumenMusica = (musica.isOn ? 1 : 0);

        PersistentDataManager.SetInt("valorInicialMusica", (musica.isOn ? 1 : 0));

        // Detection fills the JoyInput fields that AplicarDispositivoSeleccionado reads, so it has
        // to come first.
        SaberDispositivosPSV();
        AplicarDispositivoSeleccionado();

        // XRSettings.enabled is switched to match the VR toggle, and Config.juegoSinVR records the
        // inverse.
        Config.juegoSinVR = !vr.isOn;
        if (Config.juegoSinVR)
        {
            XRSettings.enabled = false;
        }
        else
        {
            XRSettings.enabled = true;
        }

        PersistentDataManager.SetInt("valorInicialVr", (vr.isOn ? 1 : 0));
        PersistentDataManager.SetInt("valorInicialModoFormulaTK", (modoFormulaTK.isOn ? 1 : 0));

        // Debugs.menuFeria is the inverse of the toggle, while the stored value is the toggle
        // state itself.
        Debugs.menuFeria = !menuFeria.isOn;
        PersistentDataManager.SetInt("valorInicialMenuFeria", (menuFeria.isOn ? 1 : 0));


        Debugs.kCongelarIAAlEmpezar = congelarIA.isOn;

        PersistentDataManager.SetInt("valorInicialcongelarIA", (congelarIA.isOn ? 1 : 0));

        // Freezing the AI also stops still AI from respawning, replacing the false set at the
        // start of this method.
        Debugs.kDebugDeshabilitarRespawnIAPorQuieto = congelarIA.isOn;
        Debugs.kDebugDeshabilitarRespawnJugadorPorQuieto = noRespawnJug.isOn;

        PersistentDataManager.SetInt("valorInicialnoRespawnJug", (noRespawnJug.isOn ? 1 : 0));

        Debugs.kNoActivarRampas = noRampasPuntos.isOn;

        PersistentDataManager.SetInt("valorInicialNoRampasPuntos", (noRampasPuntos.isOn ? 1 : 0));

        Debugs.grabarGameplay = grabarGamePlay.isOn;

        PersistentDataManager.SetInt("valorInicialgrabarGamePlay", (grabarGamePlay.isOn ? 1 : 0));
        PersistentDataManager.SetInt("valorInicialAR", 0);
        Config.modoAR = false;
        PersistentDataManager.SetInt("valorInicialAR", (grabarGamePlay.isOn ? 1 : 0));

        Debugs.contadorFPS = contadorFPS.isOn;
        

        PersistentDataManager.SetInt("valorInicialcontadorFPS", (contadorFPS.isOn ? 1 : 0));

        Debugs.noPasarPorMenuNegro = saltarMenu.isOn;
        PersistentDataManager.SetInt("valorInicialSaltarMenu", (saltarMenu.isOn ? 1 : 0));

        Config.modoZurdo = modoZurdo.isOn;
        PersistentDataManager.SetInt("valorInicialModoZurdo", (modoZurdo.isOn ? 1 : 0));

        // Player progress is written through DataController, then SaveData(false) persists
        // everything set above. The DataController, PlayerProgreso and LoadingCamera singletons
        // must exist when this runs.
        DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();

        PersistentDataManager.SaveData(false);

        // Index 0 destroys the PlayerProgreso object before loading the menu through
        // LoadingCamera.
        if (dropEscenas.value == 0)
        {
            Destroy(PlayerProgreso.instance.gameObject);

            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);

        }
        else if (dropEscenas.value == 1)
        {
            // When Config.modoAR is set, the AR map scene loads directly and juegoSinVR is forced
            // true; otherwise the Inicio scene loads through LoadingCamera.
            if (Config.modoAR)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("EscenaMapAR");
                Config.juegoSinVR = true;
            }
            else
            {
                LoadingCamera.instance.CargarEscena("Inicio", false);
            }
        }
        else if (dropEscenas.value == 2)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("PruebaNuevaSeleccionDeCoche");
        }
        else if (dropEscenas.value == 3)
        {
            // Resets the tutorial flag before loading the tutorial scene.
            PersistentDataManager.SetInt("haHechoTutorial", 0); 
            UnityEngine.SceneManagement.SceneManager.LoadScene("EscenaTutorial");
        }
        else if (dropEscenas.value == 4)
        {
            // Index 4 goes to the tutorial while haHechoTutorial reads 0, and to the menu once it
            // is nonzero.
            if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("EscenaTutorial");
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Menu_TouringKarts 1");
            }
        }
        else if (dropEscenas.value == 5)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("ManagerStats");
        }
    }




    /// <summary>
    /// Classifies each connected joystick by its lowercase name. "controller" with "right" becomes
    /// SensorDerecho, "controller" with "left" becomes SensorIzquierdo, and "controller" with
    /// "xbox", "wireless" or "pro" becomes mando. A name containing "rudder" becomes rudder, and
    /// any other non-empty name becomes volante. Every kind starts as a placeholder with joyNumber
    /// -1. For names ["", "Xbox Wireless Controller"], slot 0 is skipped and mando gets joyNumber
    /// 2.
    /// </summary>
    void SaberDispositivosPSV()
    {
        InputManager.JoyInput volante = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.volante, InputManager.TipoSensores.ninguno);
        InputManager.JoyInput senDer = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.SensorDerecho, InputManager.TipoSensores.ninguno);
        InputManager.JoyInput senIzq = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.SensorIzquierdo, InputManager.TipoSensores.ninguno);
        InputManager.JoyInput mando = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.mando, InputManager.TipoSensores.ninguno);
        InputManager.JoyInput rudder = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.rudder, InputManager.TipoSensores.ninguno);
        string[] joystickNames = Input.GetJoystickNames();
        int dispositivosConectados = 0;
        List<int> controllersDesconectados = new List<int>();
        for (int i = 0; i < joystickNames.Length; i++)
        {
            // An empty name marks a disconnected slot. It is skipped but still counts toward the
            // slot index, so later joystick numbers stay aligned.
            if (joystickNames[i] == "")
            {
                controllersDesconectados.Add(i);
            }
            else
            {
                dispositivosConectados++;
                // On a sixth non-empty name the method returns before the fields are assigned. The
                // detections made in this call are then dropped, and the fields keep whatever they
                // held before.
                if (dispositivosConectados > 5)
                {
                    return;
                }
                InputManager.DispositivosPosibles dispTemp;
                string nombreMinus = joystickNames[i].ToLower();
                // The checks run in this order, so a name containing "controller", "right" and
                // "pro" becomes the right sensor, not mando.
                if (nombreMinus.Contains("controller") && nombreMinus.Contains("right"))
                {
                    dispTemp = InputManager.DispositivosPosibles.SensorDerecho;
                    // The joystick number is the slot index plus 1, which is what the "_J" axis
                    // names in AplicarDispositivoSeleccionado append.
                    senDer = new InputManager.JoyInput(true, joystickNames[i], i + 1, dispTemp, InputManager.TipoSensores.ninguno);
                }
                else if (nombreMinus.Contains("controller") && nombreMinus.Contains("left"))
                {
                    dispTemp = InputManager.DispositivosPosibles.SensorIzquierdo;
                    senIzq = new InputManager.JoyInput(true, joystickNames[i], i + 1, dispTemp, InputManager.TipoSensores.ninguno);
                }
                else if (nombreMinus.Contains("controller") && (nombreMinus.Contains("xbox") || nombreMinus.Contains("wireless") || nombreMinus.Contains("pro")))
                {
                    dispTemp = InputManager.DispositivosPosibles.mando;
                    mando = new InputManager.JoyInput(true, joystickNames[i], i + 1, dispTemp, InputManager.TipoSensores.ninguno);
                }
                else if (nombreMinus.Contains("rudder"))
                {
                    dispTemp = InputManager.DispositivosPosibles.rudder;
                    rudder = new InputManager.JoyInput(true, joystickNames[i], i + 1, dispTemp, InputManager.TipoSensores.ninguno);
                }
                else if (nombreMinus != "")
                {
                    dispTemp = InputManager.DispositivosPosibles.volante;
                    // A later joystick of the same kind replaces an earlier one, so the last match
                    // in the list wins.
                    volante = new InputManager.JoyInput(true, joystickNames[i], i + 1, dispTemp, InputManager.TipoSensores.ninguno);
                }
            }

        }
        // The locals are copied to the fields only here, after the whole list has been scanned.
        this.volante = volante;
        this.senDer = senDer;
        this.senIzq = senIzq;
        this.mando = mando;
        this.rudder = rudder;
    }

    InputManager.JoyInput teclado;
    /// <summary>
    /// Each field holds the detected device of its kind, or the -1 placeholder when none was found
    /// in the last complete scan.
    /// </summary>
    InputManager.JoyInput volante;
    InputManager.JoyInput senDer;
    InputManager.JoyInput senIzq;
    InputManager.JoyInput mando;
    InputManager.JoyInput rudder;
    /// <summary>
    /// Builds axis names by appending a joystick number to a base name and installs the result as
    /// InputManager.instance.dispositivo. For example, mando with joyNumber 2 gives
    /// "Mando_TriggerDerecho_J2". An undetected device's -1 gives names ending in "_J-1". Any
    /// ConfigsInput value without a case returns and leaves the current device unchanged.
    /// </summary>
    void AplicarDispositivoSeleccionado()
    {
        string moveX;
        string moveY;
        string trig;
        string brake;
        string lookH;
        string lookV;
        switch (Config.configInput)
        {
            default:
                return;
            case Config.ConfigsInput.Mando:
                moveX = "Mando_StickIzquierdoHorizontal_J" + mando.joyNumber;
                moveY = "Mando_StickIzquierdoVertical_J" + mando.joyNumber;
                trig = "Mando_TriggerDerecho_J" + mando.joyNumber;
                brake = "Mando_TriggerIzquierdo_J" + mando.joyNumber;
                lookH = "Mando_StickDerechoHorizontal_J" + mando.joyNumber;
                lookV = "Mando_StickDerechoVertical_J" + mando.joyNumber;
                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.Mando, mando.joyNumber, mando.joyNumber, mando.joyNumber, mando.joyNumber, mando, mando, moveX, moveY, trig, brake, lookH, lookV, mando.tipoSensor);
                return;
            case Config.ConfigsInput.Sensores:
                // Movement and both triggers come from the left sensor, and the look axes come
                // from the right sensor.
                moveX = "Mando_StickIzquierdoHorizontal_J" + senIzq.joyNumber;
                moveY = "Mando_StickIzquierdoVertical_J" + senIzq.joyNumber;
                trig = "Mando_TriggerDerecho_J" + senIzq.joyNumber;
                brake = "Mando_TriggerIzquierdo_J" + senIzq.joyNumber;
                lookH = "Mando_StickDerechoHorizontal_J" + senDer.joyNumber;
                lookV = "Mando_StickDerechoVertical_J" + senDer.joyNumber;
                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.Sensores, senIzq.joyNumber, senIzq.joyNumber, senDer.joyNumber, senDer.joyNumber, senDer, senIzq, moveX, moveY, trig, brake, lookH, lookV, senDer.tipoSensor);
                return;
            // Movement and triggers use the keyboard axis names, while the look axes still come
            // from the right sensor's joystick.
            case Config.ConfigsInput.SensorTeclado:
                moveX = "Mando_StickIzquierdoHorizontal_Teclado";
                moveY = "Mando_StickIzquierdoVertical_Teclado";
                trig = "Mando_TriggerDerecho_Teclado";
                brake = "Mando_TriggerIzquierdo_Teclado";
                lookH = "Mando_StickDerechoHorizontal_J" + senDer.joyNumber;
                lookV = "Mando_StickDerechoVertical_J" + senDer.joyNumber;
                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.SensorTeclado, senIzq.joyNumber, senIzq.joyNumber, senDer.joyNumber, senDer.joyNumber, senDer, senIzq, moveX, moveY, trig, brake, lookH, lookV, senDer.tipoSensor);

                return;
            case Config.ConfigsInput.teclado:
                // Every axis uses a keyboard name, yet the sensor joystick numbers and inputs are
                // still passed to the device.
                moveX = "Mando_StickIzquierdoHorizontal_Teclado";
                moveY = "Mando_StickIzquierdoVertical_Teclado";
                trig = "Mando_TriggerDerecho_Teclado";
                brake = "Mando_TriggerIzquierdo_Teclado";
                lookH = "Mando_StickDerechoHorizontal_Teclado";
                lookV = "Mando_StickDerechoVertical_Teclado";

                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.teclado, senIzq.joyNumber, senIzq.joyNumber, senDer.joyNumber, senDer.joyNumber, senDer, senIzq, moveX, moveY, trig, brake, lookH, lookV, senDer.tipoSensor);

                return;
            case Config.ConfigsInput.Volante:
                // The wheel has no vertical move axis, so moveY is empty, and the look strings
                // hold only the joystick number.
                moveX = "Thrust_Horizontal_J" + volante.joyNumber;
                moveY = "";
                trig = "Thrust_Gas_J" + volante.joyNumber;
                brake = "Thrust_Freno_J" + volante.joyNumber;
                lookH = volante.joyNumber + "";
                lookV = volante.joyNumber + "";
                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.Volante, volante.joyNumber, volante.joyNumber, volante.joyNumber, volante.joyNumber, volante, volante, moveX, moveY, trig, brake, lookH, lookV, volante.tipoSensor);
                return;
            case Config.ConfigsInput.VolanteSensor:
                // Steering, gas and brake come from the wheel, and the look axes come from the
                // right sensor.
                moveX = "Thrust_Horizontal_J" + volante.joyNumber;
                moveY = "";
                trig = "Thrust_Gas_J" + volante.joyNumber;
                brake = "Thrust_Freno_J" + volante.joyNumber;
                lookH = "Mando_StickDerechoHorizontal_J" + senDer.joyNumber;
                lookV = "Mando_StickDerechoVertical_J" + senDer.joyNumber;
                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.VolanteSensor, volante.joyNumber, volante.joyNumber, senDer.joyNumber, senDer.joyNumber, volante, senDer, moveX, moveY, trig, brake, lookH, lookV, senDer.tipoSensor);
                return;
        }
    }
}
