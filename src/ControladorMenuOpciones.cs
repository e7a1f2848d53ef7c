/*
 * Runs the options screen: it loads stored settings into working levels and labels, lets buttons
 * step sliders and cycle choices, and writes the values back when the screen closes. Inicializar
 * must run first, because it resolves every slider handle, label and indicator by hierarchy path
 * and removes controls that the platform or the VR mode does not use. AbrirPantalla and OnEnable
 * both call CargarValores to fill the screen. Every slider change goes through SetValorSlider,
 * which updates the matching level, pushes it to the audio mixer or the force controller, and
 * moves the handle. CerrarPantalla copies the levels back into Config and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;
using Progreso;
using UnityEngine.Events;

/// <summary>
/// Screen controller driven by the menu through the base class hooks Inicializar, AbrirPantalla and
/// CerrarPantalla. Between load and save, the level fields below hold the working 0..1 values, and
/// the UI only mirrors them.
/// </summary>
public class ControladorMenuOpciones : ControladorPantallaMenuBase
{

    /// <summary>
    /// Target of ActualizarAudioMixer. The exposed parameters Musica_Volumen, FX_Volumen and
    /// Locucion_Volumen must exist on this mixer, because SetFloat only has an effect on exposed
    /// parameters.
    /// </summary>
    [SerializeField]
    private AudioMixer audioMixer;

    /// <summary>
    /// Handle transforms of the music, effects, voice and sensitivity sliders. SetValorSlider shows
    /// a 0..1 level by moving each handle's local x between -180 and 180.
    /// </summary>
    RectTransform sliderMusica;
    RectTransform sliderFx;
    RectTransform sliderVoice;
    RectTransform sliderSensibilidad;

    /// <summary>
    /// Handles of the force-feedback and motion-system strength sliders, which are indices 4 and 5
    /// in SetValorSlider and BajarSubirValorSlider.
    /// </summary>
    RectTransform sliderFuerzaFFB;
    RectTransform sliderFuerzaMotionSystem;

    /// <summary>
    /// Handles of the wheel position sliders, indices 6 and 7. CargarValores walks up from these
    /// handles to reach the navigation buttons and the group object it hides.
    /// </summary>
    private RectTransform sliderPosVolanteVertical;
    private RectTransform sliderPosVolanteHorizontal;

    /// <summary>
    /// Rebuilt as "Language: &lt;current&gt;" on load and after every language change made by
    /// AccionBotonIdioma.
    /// </summary>
    TextMeshProUGUI textoIdioma;

    /// <summary>
    /// Shows the pending quality held in calidadGrafica, not the quality ManagerCalidad is
    /// currently applying.
    /// </summary>
    TextMeshProUGUI textoCalidadGrafica;

    /// <summary>
    /// Label of the respawn option. AccionBotonRespawnAutomatico rewrites it on every change.
    /// </summary>
    TextMeshProUGUI textoRespawnAuto;

    /// <summary>
    /// Camera effect label. The camera effect button is shown and filled only when
    /// Config.juegoSinVR is set.
    /// </summary>
    TextMeshProUGUI textoEfectoCamara;

    /// <summary>
    /// One vibration label per controller panel, eight in all, filled in Inicializar.
    /// AccionBotonVibracion writes the same yes or no text into every slot, so each slot must be
    /// resolved.
    /// </summary>
    private TextMeshProUGUI[] textovibracion;


    /// <summary>
    /// Both buttons are locked by AccionRecargarOpciones and unlocked again in OnEnable.
    /// </summary>
    BotonOvaloGenerico btnIdioma;
    BotonOvaloGenerico btnInfo;
    /// <summary>
    /// The active state of this panel decides whether AccionBotonCerrar only folds the controls
    /// panel or leaves the whole screen.
    /// </summary>
    private GameObject panelControles;

    /// <summary>
    /// Taken from the parent in Inicializar. All calls to the top bar, the pop-ups and menu state
    /// changes go through it.
    /// </summary>
    ControladorMenu m_ControladorMenu;

    //volumenes
    private float nivelMusica;
    /// <summary>
    /// Working copies of the audio levels in 0..1. SetValorSlider writes them,
    /// BajarSubirValorSlider reads them, and only GuardarValores copies them back into Config.
    /// </summary>
    private float nivelFx;
    private float nivelVoices;

    //sensibilidad
    private float nivelSensibilidad;

    //ffb
    private float nivelFuerzaFFB;
    /// <summary>
    /// Loaded only for wheel input configurations. Unlike the audio levels, SetValorSlider persists
    /// these right away instead of waiting for GuardarValores.
    /// </summary>
    private float nivelFuerzaMotionSystem;

    /// <summary>
    /// Wheel position levels. CargarValores reads them with 0.5 as the default and only when VR is
    /// on.
    /// </summary>
    private float posicionVerticalVolante;
    private float posicionHorizontalVolante;

    /// <summary>
    /// Language captured when the screen opens. AccionBotonCerrar compares against it to decide
    /// whether the black-screen transition is needed.
    /// </summary>
    private string idiomaAlAbrir;

    /// <summary>
    /// Tick (V) and cross (X) indicators for the teleport and vignette options. For each option,
    /// exactly one of the pair is left visible after every refresh.
    /// </summary>
    GameObject xTeleport, vTeleport, xVignette, vVignette;

    /// <summary>
    /// Pending graphics quality. It is cycled by AccionBotonCalidadGrafica and applied only in
    /// GuardarValores, and only when it differs from the active quality.
    /// </summary>
    private ManagerCalidad.Calidades calidadGrafica;

    /// <summary>
    /// On iOS, Inicializar copies these into the base class entry and exit clips.
    /// </summary>
    public AnimationClip clipEntradaMovil;
    public AnimationClip clipSalidaMovil;

    /// <summary>
    /// Holds the per-device controller panels. The first child Image of the selected panel receives
    /// the tutorial background.
    /// </summary>
    public ControladorPanelControles controladorPanelControles;
    
    /// <summary>
    /// Sprite loaded by IniciarFondoTutorial from Resources, or the plain fallback background when
    /// the device-specific asset is missing.
    /// </summary>
    Sprite fondo;
    private BotonBase botonAnterior;
    /// <summary>
    /// Shown by AbrirConfiInputs.
    /// </summary>
    public GameObject confiInputs;
    /// <summary>
    /// Button that gets focus when AccionBotonCerrar folds the controls panel.
    /// </summary>
    public BotonBase botonMenuPrincipal;
    /// <summary>
    /// Force and wheel position sub-panel. AbrirPantallaFuerzas opens it and CerrarPantallaFuerzas
    /// closes it.
    /// </summary>
    public GameObject panelFuerzas;
    /// <summary>
    /// Enabled every time this screen is enabled.
    /// </summary>
    public GameObject fondoComun;

    /// <summary>
    /// Resolves all UI references by path below this transform. If an object is renamed or moved in
    /// the hierarchy, Find returns null and the GetComponent call on that line throws, so these
    /// paths must match the prefab exactly.
    /// </summary>
    public override void Inicializar()
    {
        // The parent object must carry ControladorMenu, because every later call to the top bar or
        // menu state uses this reference.
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();
        sliderMusica = transform.Find("Botones/Slider_Musica/Slider/Slider_Level").GetComponent<RectTransform>();
        sliderFx = transform.Find("Botones/Slider_Fx/Slider/Slider_Level").GetComponent<RectTransform>();
        sliderVoice = transform.Find("Botones/Slider_VoiceFx/Slider/Slider_Level").GetComponent<RectTransform>();
        sliderSensibilidad = transform.Find("Botones/Slider_Sensibilidad/Slider/Slider_Level").GetComponent<RectTransform>();

        sliderFuerzaFFB = transform.Find("Controles/PanelesControlesTutorial/Fuerza/Sliders/Fuerzas/Slider_FFB/Slider/Slider_Level").GetComponent<RectTransform>();
        sliderFuerzaMotionSystem = transform.Find("Controles/PanelesControlesTutorial/Fuerza/Sliders/Fuerzas/Slider_MotionSystem/Slider/Slider_Level").GetComponent<RectTransform>();
        
        sliderPosVolanteVertical = transform.Find("Controles/PanelesControlesTutorial/Fuerza/Sliders/Volante/Slider_FFB/Slider/Slider_Level").GetComponent<RectTransform>();
        sliderPosVolanteHorizontal = transform.Find("Controles/PanelesControlesTutorial/Fuerza/Sliders/Volante/Slider_MotionSystem/Slider/Slider_Level").GetComponent<RectTransform>();

        btnIdioma = transform.Find("Botones/Btn_Idioma").GetComponent<BotonOvaloGenerico>();
        btnInfo = transform.Find("Botones/Btn_InfoPlayer").GetComponent<BotonOvaloGenerico>();

        textoIdioma = transform.Find("Botones/Btn_Idioma/Textos/Txt_IdiomaActual").GetComponent<TextMeshProUGUI>();
        
        textoCalidadGrafica = transform.Find("Botones/Btn_CalidadGrafica/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();


        textoRespawnAuto = transform.Find("Botones/Btn_PermitirVideos/Textos/Txt_PermitirVideos").GetComponent<TextMeshProUGUI>();

        textoEfectoCamara = transform.Find("Botones/Btn_EfectoCamara/Textos/Txt_EfectoCamara").GetComponent<TextMeshProUGUI>();


        // The array size of eight matches the eight panel paths that follow. Adding a panel needs
        // both a larger array and a new entry, because AccionBotonVibracion writes to every slot.
        textovibracion = new TextMeshProUGUI[8];
        textovibracion[0] = transform.Find("Controles/PanelesControlesTutorial/PanelMando_xbox/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();
        textovibracion[1] = transform.Find("Controles/PanelesControlesTutorial/PanelMando_Steam/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();
        textovibracion[2] = transform.Find("Controles/PanelesControlesTutorial/PanelMandoPs4_Normal/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();
        textovibracion[3] = transform.Find("Controles/PanelesControlesTutorial/PanelMandoPs4_Movimiento/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();
        textovibracion[4] = transform.Find("Controles/PanelesControlesTutorial/PanelMando_Switch/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();

        textovibracion[5] = transform.Find("Controles/PanelesControlesTutorial/PanelVolantePs4_Move/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();
        textovibracion[6] = transform.Find("Controles/PanelesControlesTutorial/PanelDobleMovePS4/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();
        textovibracion[7] = transform.Find("Controles/PanelesControlesTutorial/PanelRudderPs4_Move/Vibracion/Textos/Txt_CalidadGraficaActual").GetComponent<TextMeshProUGUI>();

        // The indicators are captured before the non-VR branch destroys their buttons. Later code
        // only touches them when VR is on, so the destroyed references are not used in non-VR
        // mode.
        xTeleport = transform.Find("Botones/Btn_TeleportGolpe/Fondos/X").gameObject;
        vTeleport = transform.Find("Botones/Btn_TeleportGolpe/Fondos/V").gameObject;
        xVignette = transform.Find("Botones/Btn_Vignette/Fondos/X").gameObject;
        vVignette = transform.Find("Botones/Btn_Vignette/Fondos/V").gameObject;

        // In non-VR mode the teleport and vignette buttons are removed, so the downward navigation
        // from the quality button is redirected to skip them.
        if (Config.juegoSinVR)
        {
            //Quitar VR:
            Destroy(transform.Find("Botones/Btn_TeleportGolpe").gameObject);
            Destroy(transform.Find("Botones/Btn_Vignette").gameObject);

            //Configurar botonUp y Down
            transform.Find("Botones/Btn_CalidadGrafica").GetComponent<BotonBase>().botonAbajo = transform.Find("Botones/Slider_Sensibilidad/Btn_Disminuir").GetComponent<BotonBase>();

            // The camera effect button is activated only here. It is then set as the quality
            // button's down neighbour, replacing the neighbour assigned just above, because both
            // lines address the same Btn_CalidadGrafica object.
            textoEfectoCamara.transform.parent.parent.gameObject.SetActive(true);
            textoCalidadGrafica.transform.parent.parent.GetComponent<BotonBase>().botonAbajo = (textoEfectoCamara.transform.parent.parent.GetComponent<BotonBase>());


        }

        // iOS drops the sensitivity slider and the controls button. For this reason CargarValores
        // skips slider index 3 on that platform.
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            Destroy(transform.Find("Botones/Slider_Sensibilidad").gameObject);
            Destroy(transform.Find("Botones/Btn_Controles").gameObject);
        }

        // Cached here and resolved again in CargarValores. AccionBotonControles shows this panel
        // and AccionBotonCerrar hides it.
        panelControles = transform.Find("Controles").gameObject;

        // Replaces the base entry and exit animations with the mobile versions.
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            clipEntrada = clipEntradaMovil;
            clipSalida = clipSalidaMovil;
        }

        // Runs last and depends on controladorPanelControles being assigned in the inspector.
        IniciarFondoTutorial();
    }

    /// <summary>
    /// Opening sequence. It registers the close action and the language listener, loads the values,
    /// then snapshots the language. CerrarPantalla removes both registrations.
    /// </summary>
    public override void AbrirPantalla()
    {
        //Configura el botón de cerrar
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrar);

        // Re-translates the quality label whenever the language changes. The matching
        // RemoveListener in CerrarPantalla keeps repeated opens from stacking subscriptions.
        LanguageManager.instance.enCambioDeIdioma.AddListener(SetTextoCalidadGrafica);


        CargarValores();

        // Taken after CargarValores, so the snapshot reflects the language in effect when the
        // screen becomes usable.
        idiomaAlAbrir = LanguageManager.instance.idiomaActual;

        // Both indicators of each pair are hidden first, then only the tick or the cross is shown
        // according to the Config flag.
        if (!Config.juegoSinVR)
        {
            vTeleport.SetActive(false);
            xTeleport.SetActive(false);
            vVignette.SetActive(false);
            xVignette.SetActive(false);
            if (Config.efectoTeleport)
            {
                vTeleport.SetActive(true);
            }
            else
            {
                xTeleport.SetActive(true);
            }

            if (Config.efectoVignette)
            {
                vVignette.SetActive(true);
            }
            else
            {
                xVignette.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Picks the background sprite from the input configuration and sensor type, then places it
    /// into the matching panel. The first switch builds the resource path and the second selects
    /// the target image. The two switches must stay in step, otherwise a sprite meant for one
    /// device lands on another panel.
    /// </summary>
    void IniciarFondoTutorial()
    {
        // Path relative to a Resources folder. For example, Sensores with a vive sensor builds
        // "FondosEscogerControl/VIVE/VIVE_only".
        string rutaTutorial = "FondosEscogerControl/";
        switch (Config.configInput)
        {
            #region CONTROLES_NORMALES || JOYSTICKS
            case Config.ConfigsInput.Mando:
                // Any sensor type other than Steam or Switch falls through to the Xbox background.
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSteam)
                {
                    rutaTutorial += "MANDOS/STEAM";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSwitch)
                {
                    rutaTutorial += "MANDOS/SWITCH";
                }
                else
                {
                    rutaTutorial += "MANDOS/XBOX";
                }
                break;
            // Sensor types not listed, including tracker, fall through to the Oculus assets.
            case Config.ConfigsInput.Sensores:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    rutaTutorial += "INDEX/INDEX_only";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    rutaTutorial += "WMR/WMR_only";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    rutaTutorial += "VIVE/VIVE_only";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    rutaTutorial += "COSMOS/COSMOS_only";
                }
                else
                {
                    rutaTutorial += "Oculus/Oculus_only";
                }
                break;
            case Config.ConfigsInput.SensorTeclado:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    rutaTutorial += "INDEX/INDEX_keyboard";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    rutaTutorial += "WMR/WMR_KEYBOARD";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    rutaTutorial += "VIVE/VIVE_KEYBOARD";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    rutaTutorial += "COSMOS/COSMOS_keyboard";
                }
                else
                {
                    rutaTutorial += "Oculus/Oculus_KEYBOARD";
                }
                break;
            case Config.ConfigsInput.teclado:
                rutaTutorial += "keyboard_only";
                break;

            #endregion


            // A plain wheel uses one asset whatever sensor is reported.
            case Config.ConfigsInput.Volante:
                rutaTutorial += "Volante_Only";
                break;

            case Config.ConfigsInput.VolanteSensor:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    rutaTutorial += "INDEX/INDEX_WHEEL";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    rutaTutorial += "WMR/WMR_WHEEL";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    rutaTutorial += "VIVE/VIVE_WHEEL";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
                {
                    // The tracker has its own asset only in the wheel-plus-sensor case. This path
                    // has no subfolder.
                    rutaTutorial += "wheel_tracker";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    rutaTutorial += "COSMOS/COSMOS_WHEEL";
                }
                else
                {
                    rutaTutorial += "Oculus/Oculus_WHEEL";
                }
                break;

            case Config.ConfigsInput.Rudder:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    rutaTutorial += "INDEX/INDEX_RUDDER";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    rutaTutorial += "WMR/WMR_RUDDER";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    rutaTutorial += "VIVE/VIVE_RUDDER";
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    rutaTutorial += "COSMOS/COSMOS_RUDDER";
                }
                else
                {
                    rutaTutorial += "Oculus/Oculus_RUDDER";
                }
                break;
        }

        // Resources.Load returns null when no sprite exists at the path, and that case is covered
        // by the fallback below.
        fondo = Resources.Load<Sprite>(rutaTutorial);

        if (fondo == null)
        {
            fondo = Resources.Load<Sprite>("FondosEscogerControl/FondoLimpio");
        }

        // Stays null when no case matches, for example for an input configuration with no panel.
        UnityEngine.UI.Image imagenDondeMeter = null;
        #region  PORCIONAR EN TODAS LAS OPCIONES DE MANDO

        // Mirrors the first switch case by case, so the sprite chosen above goes into the panel of
        // the same device.
        switch (Config.configInput)
        {
            case Config.ConfigsInput.Mando:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSteam)
                {
                    imagenDondeMeter = controladorPanelControles.panelMando_steam.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSwitch)
                {
                    imagenDondeMeter = controladorPanelControles.panelMando_Switch.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>(); ;
                }
                else
                {
                    imagenDondeMeter = controladorPanelControles.panelMando_Xbox.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>(); ;
                }
                break;
            case Config.ConfigsInput.Sensores:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    imagenDondeMeter = controladorPanelControles.panelIndex_only.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    imagenDondeMeter = controladorPanelControles.panelWMR_only.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    imagenDondeMeter = controladorPanelControles.panelVive_Only.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>(); ;
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    imagenDondeMeter = controladorPanelControles.panelCosmos_only.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else
                {
                    imagenDondeMeter = controladorPanelControles.panelOculus_only.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>(); ;
                }
                break;
            case Config.ConfigsInput.SensorTeclado:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    imagenDondeMeter = controladorPanelControles.panleIndex_teclado.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    imagenDondeMeter = controladorPanelControles.panelWMR_Teclado.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>(); ;
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    imagenDondeMeter = controladorPanelControles.panelVive_teclado.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    imagenDondeMeter = controladorPanelControles.panelCosmos_teclado.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else
                {
                    imagenDondeMeter = controladorPanelControles.panelOculus_teclado.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                break;
            case Config.ConfigsInput.teclado:
                imagenDondeMeter = controladorPanelControles.panelTeclado.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                break;
            case Config.ConfigsInput.Volante:
                imagenDondeMeter = controladorPanelControles.panelVolante.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                break;
            case Config.ConfigsInput.VolanteSensor:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    imagenDondeMeter = controladorPanelControles.PanelIndex_Volante.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    imagenDondeMeter = controladorPanelControles.panelWMR_volante.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    imagenDondeMeter = controladorPanelControles.panelVive_volante.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
                {
                    imagenDondeMeter = controladorPanelControles.panelTracker_volante.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    imagenDondeMeter = controladorPanelControles.PanelCosmos_Volante.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else
                {
                    imagenDondeMeter = controladorPanelControles.PanelOculus_Volante.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                break;
            case Config.ConfigsInput.Rudder:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    imagenDondeMeter = controladorPanelControles.panelIndex_Rudder.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    imagenDondeMeter = controladorPanelControles.panelWMR_rudder.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    imagenDondeMeter = controladorPanelControles.panelVive_rudder.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    imagenDondeMeter = controladorPanelControles.panelCosmos_rudder.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                else
                {
                    imagenDondeMeter = controladorPanelControles.panelOculus_rudder.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
                }
                break;
        }
        #endregion

        // Uses Unity's object truth test, so the assignment is skipped when no case matched or the
        // panel's first child has no Image.
        if (imagenDondeMeter)
        {
            imagenDondeMeter.sprite = fondo;
        }
    }


    /// <summary>
    /// Reverses the registrations made in AbrirPantalla, then stores and saves the values.
    /// </summary>
    public override void CerrarPantalla()
    {

        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveListener(AccionBotonCerrar);

        LanguageManager.instance.enCambioDeIdioma.RemoveListener(SetTextoCalidadGrafica);

        // Runs before SaveData, so anything GuardarValores writes into PersistentDataManager is
        // part of that save.
        GuardarValores();

        PersistentDataManager.SaveData(false);
    }

    /// <summary>
    /// Public because both AbrirPantalla and OnEnable use it. Each call reloads settings and
    /// redraws every slider and label from stored data.
    /// </summary>
    public void CargarValores()
    {
        // Runs before the Config values below are read, so the levels come from the freshly loaded
        // settings.
        PlayerProgreso.instance.CargarSettings();
        calidadGrafica = ManagerCalidad.Instance.calidadActual;

        // The stored respawn mode is cast straight to TipoRespawn. When the key is absent, non-VR
        // defaults to 1 and VR defaults to 2. AccionBotonRespawnAutomatico(true) later redraws the
        // label from this value.
        if (Config.juegoSinVR)
        {
            Config.hacerRespawnsALaMinimaQueFalle = (Config.TipoRespawn)PlayerPrefs.GetInt("respawnAutomatico", 1);//Por defecto el del medio

            // An absent key counts as 1, so the label reads yes until the option is switched off.
            textoEfectoCamara.text = LanguageManager.instance.DameTexto("#EfectoCamara", textoEfectoCamara, false, false) + ": " + (PersistentDataManager.GetInt("_rotacionCamaraConDriftActivado", 1) == 1 ? LanguageManager.instance.DameTexto("#yes", textoEfectoCamara, false, false) : LanguageManager.instance.DameTexto("#no", textoEfectoCamara, false, false));
        }
        else
        {
            Config.hacerRespawnsALaMinimaQueFalle = (Config.TipoRespawn)PlayerPrefs.GetInt("respawnAutomatico", 2);
        }
        // Sets Config.videoPermitido from the pending quality before the rest of the screen is
        // filled.
        PermitirTextosDependiendoDeLaCalidad();


        //Sliders
        nivelMusica = Config.volumenMusica;
        nivelFx = Config.volumenSFX;
        nivelVoices = Config.volumenRadio;
        nivelSensibilidad = Config.sensibilidadVolante;





        // Force and wheel position settings exist only for wheel input configurations. For other
        // inputs these levels keep whatever they held before.
        if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
        {
            //FFB
            nivelFuerzaFFB = PersistentDataManager.GetFloat("FuerzaFFB", 1.0f);
            // Stored values above 1 are replaced with 0.9, so 1.3 loads as 0.9. Values below 0 are
            // clamped to 0 when SetValorSlider applies them.
            if (nivelFuerzaFFB > 1)
            {
                nivelFuerzaFFB = 0.9f;
            }

            nivelFuerzaMotionSystem = PersistentDataManager.GetFloat("FuerzaMotionSystem", 1.0f);
            if (nivelFuerzaMotionSystem > 1)
            {
                nivelFuerzaMotionSystem = 0.9f;
                // The corrected value is written back right away. SetValorSlider(5) then stores it
                // again as part of applying it.
                PersistentDataManager.SetFloat("FuerzaMotionSystem", nivelFuerzaMotionSystem);
            }

            // Besides moving the handles, these calls send the strengths to the force controller
            // and persist them, so reopening the screen reapplies them.
            SetValorSlider(4, nivelFuerzaFFB);
            SetValorSlider(5, nivelFuerzaMotionSystem);

            // In VR the wheel position sliders are loaded. Otherwise their group is hidden and the
            // force sliders' right navigation goes to the top bar close button.
            if (!Config.juegoSinVR)
            {
                posicionHorizontalVolante = PersistentDataManager.GetFloat("PosicionHorizontalVolante", 0.5f);
                if (posicionHorizontalVolante > 1)
                {
                    posicionHorizontalVolante = 0.5f;
                }

                posicionVerticalVolante = PersistentDataManager.GetFloat("PosicionVerticalVolante", 0.5f);
                if (posicionVerticalVolante > 1)
                {
                    posicionVerticalVolante = 0.5f;
                }

                SetValorSlider(6, posicionVerticalVolante);
                SetValorSlider(7, posicionHorizontalVolante);
            }
            else
            {
                // Three parents up from the handle is the Volante group that holds both position
                // sliders, so both are hidden together.
                sliderPosVolanteVertical.parent.parent.parent.gameObject.SetActive(false);


                // Child 5 of each slider row must carry a BotonBase. Its right neighbour becomes
                // the close button because the hidden position sliders no longer sit to the right.
                sliderFuerzaFFB.parent.parent.GetChild(5).GetComponent<BotonBase>().botonDerecha = m_ControladorMenu.barraSuperior.btn_Cerrar.GetComponent<BotonBase>();
                sliderFuerzaMotionSystem.parent.parent.GetChild(5).GetComponent<BotonBase>().botonDerecha = m_ControladorMenu.barraSuperior.btn_Cerrar.GetComponent<BotonBase>();
            }



            #region  THRUSTMASTER

            // PS4-only layout. When volanteThrusmaster is not -1, the motion-system row is hidden
            // and the FFB row is moved into its place and given first focus. Otherwise the whole
            // force group is hidden and focus starts on the vertical position slider.
            if (Config.plataforma == GameManager.PlataformaJuego.PS4)
            {
                if (Config.juegoSinVR && PlayerProgreso.instance.volanteThrusmaster != -1)
                {
                    sliderFuerzaMotionSystem.parent.parent.gameObject.SetActive(false);
                    // A fixed local position inside the panel. The same value is used in both
                    // branches below, so the FFB row lands in the same place with or without VR.
                    sliderFuerzaFFB.parent.parent.transform.localPosition = new Vector3(11.34f, -11f, 0);
                    panelFuerzas.GetComponent<PantallaBotones>().botonInicial = (sliderFuerzaFFB.parent.parent.GetChild(5).GetComponent<BotonBase>());
                    panelFuerzas.GetComponent<PantallaBotones>().botonBajadaDeBarraSuperior = (sliderFuerzaFFB.parent.parent.GetChild(5).GetComponent<BotonBase>());

                }
                else if (!Config.juegoSinVR && PlayerProgreso.instance.volanteThrusmaster != -1)
                {
                    sliderFuerzaMotionSystem.parent.parent.gameObject.SetActive(false);
                    sliderFuerzaFFB.parent.parent.transform.localPosition = new Vector3(11.34f, -11f, 0);
                    panelFuerzas.GetComponent<PantallaBotones>().botonInicial = (sliderFuerzaFFB.parent.parent.GetChild(5).GetComponent<BotonBase>());
                    panelFuerzas.GetComponent<PantallaBotones>().botonBajadaDeBarraSuperior = (sliderFuerzaFFB.parent.parent.GetChild(5).GetComponent<BotonBase>());
                    // Only the VR branch keeps the position sliders, so their left navigation is
                    // pointed at the FFB row.
                    sliderPosVolanteHorizontal.parent.parent.GetChild(4).GetComponent<BotonBase>().botonIzquierda = (sliderFuerzaFFB.parent.parent.GetChild(5).GetComponent<BotonBase>());


                }
                else
                {
                    // Three parents up from the FFB handle is the Fuerzas group. Hiding it removes
                    // both force sliders, so the position sliders' left neighbours are cleared.
                    sliderFuerzaFFB.parent.parent.parent.gameObject.SetActive(false);
                    sliderPosVolanteVertical.parent.parent.GetChild(4).GetComponent<BotonBase>().botonIzquierda = null;
                    sliderPosVolanteHorizontal.parent.parent.GetChild(4).GetComponent<BotonBase>().botonIzquierda = null;

                    panelFuerzas.GetComponent<PantallaBotones>().botonInicial = (sliderPosVolanteVertical.parent.parent.GetChild(5).GetComponent<BotonBase>());
                    panelFuerzas.GetComponent<PantallaBotones>().botonBajadaDeBarraSuperior = (sliderPosVolanteVertical.parent.parent.GetChild(5).GetComponent<BotonBase>());
                }

                // On PS4, moving right from either position slider always reaches the close
                // button, whichever branch ran above.
                sliderPosVolanteVertical.parent.parent.GetChild(5).GetComponent<BotonBase>().botonDerecha = m_ControladorMenu.barraSuperior.btn_Cerrar.GetComponent<BotonBase>();
                sliderPosVolanteHorizontal.parent.parent.GetChild(5).GetComponent<BotonBase>().botonDerecha = m_ControladorMenu.barraSuperior.btn_Cerrar.GetComponent<BotonBase>();

                //SIEMPRE DESACTIVAR TEXTOS DE ARRIBA EN PS4
                panelFuerzas.transform.GetChild(2).gameObject.SetActive(false);


            }
            #endregion


        }
        //FIN INPUT volante


        //Sliders
        SetValorSlider(0, nivelMusica);
        // Applying the saved levels through SetValorSlider also pushes them into the audio mixer,
        // so opening the screen restores the volumes as well as the handle positions.
        SetValorSlider(1, nivelFx);
        SetValorSlider(2, nivelVoices);
        // Skipped on iOS because Inicializar destroyed the sensitivity slider there.
        if (Config.plataforma != GameManager.PlataformaJuego.Ios)
            SetValorSlider(3, nivelSensibilidad);

        // The same label construction as AccionBotonIdioma, drawn from the current language.
        textoIdioma.text = LanguageManager.instance.DameTexto("#Language") + ": " + LanguageManager.instance.DameTexto(LanguageManager.instance.idiomaActual, textoIdioma, false, false);

        // Passing true only redraws the respawn label and stores the mode. It does not advance to
        // the next option.
        AccionBotonRespawnAutomatico(true);


        // Resolves the same object Inicializar cached.
        panelControles = transform.Find("Controles").gameObject;

        // An absent key counts as 1, so vibration is on by default. The call after it redraws all
        // eight labels without toggling.
        InputManager.instance.forceController.vibracionActivada = (PersistentDataManager.GetInt("VibracionActivada", 1) == 1 ? true : false);
        AccionBotonVibracion(true);

        // Redraws the quality label from calidadGrafica, which was read from ManagerCalidad at the
        // top of this method.
        SetTextoCalidadGrafica();


        // Runs again now that the labels are filled, recomputing video permission from the pending
        // quality.
        PermitirTextosDependiendoDeLaCalidad();
    }

    /// <summary>
    /// Copies only the audio and sensitivity levels into Config, because the force and position
    /// levels were persisted as they changed.
    /// </summary>
    private void GuardarValores()
    {
        Config.volumenMusica = nivelMusica;
        Config.volumenSFX = nivelFx;
        Config.volumenRadio = nivelVoices;
        Config.sensibilidadVolante = nivelSensibilidad;

        // Called after the Config fields are updated, so the settings it stores include the latest
        // slider values.
        PlayerProgreso.instance.GuardarSettings();

        // Quality is applied only when the pending value differs from the active one. Closing the
        // screen without changing it does not re-apply it.
        if (calidadGrafica != ManagerCalidad.Instance.calidadActual)
        {
            ManagerCalidad.Instance.calidadActual = calidadGrafica;
            ManagerCalidad.Instance.AplicarCalidad();
        }

    }


    /// <summary>
    /// The translated title is written first and a suffix for the pending quality is appended. A
    /// value outside the four listed cases leaves just the title. This method is also the
    /// language-change listener registered in AbrirPantalla.
    /// </summary>
    void SetTextoCalidadGrafica()
    {
        textoCalidadGrafica.text = LanguageManager.instance.DameTexto("#GraphicsQuality");

        switch (calidadGrafica)
        {
            case ManagerCalidad.Calidades.muyAlta:
                textoCalidadGrafica.text += ": " + LanguageManager.instance.DameTexto("#muyAlto", textoCalidadGrafica, false, false);
                break;
            case ManagerCalidad.Calidades.alta:
                textoCalidadGrafica.text += ": " + LanguageManager.instance.DameTexto("#alto", textoCalidadGrafica, false, false);
                break;
            case ManagerCalidad.Calidades.media:
                textoCalidadGrafica.text += ": " + LanguageManager.instance.DameTexto("#normal", textoCalidadGrafica, false, false);
                break;
            case ManagerCalidad.Calidades.baja:
                textoCalidadGrafica.text += ": " + LanguageManager.instance.DameTexto("#bajo", textoCalidadGrafica, false, false);
                break;
        }


    }

    //Para los sliders
    void BajarSubirValorSlider(int indexSlider, bool subir)
    {
        // The index mapping (0 music, 1 effects, 2 voices, 3 sensitivity, 4 FFB, 5 motion system,
        // 6 vertical, 7 horizontal) must match SetValorSlider, since the value read here is
        // written back there.
        float nivelAnterior = 0;
        switch (indexSlider)
        {
            case 0:
                nivelAnterior = nivelMusica;
                break;
            case 1:
                nivelAnterior = nivelFx;
                break;
            case 2:
                nivelAnterior = nivelVoices;
                break;
            case 3:
                nivelAnterior = nivelSensibilidad;
                break;
            case 4:
                nivelAnterior = nivelFuerzaFFB;
                break;
            case 5:
                nivelAnterior = nivelFuerzaMotionSystem;
                break;
            case 6:
                nivelAnterior = posicionVerticalVolante;
                break;
            case 7:
                nivelAnterior = posicionHorizontalVolante;
                break;
        }


        // Steps are 0.1 and the result is held in 0..1. For example, 0.95 up gives 1.05, clamped
        // to 1, and 0.05 down gives -0.05, clamped to 0. Repeated float steps can drift slightly,
        // such as 0.7999999, and ActualizarAudioMixer absorbs this by rounding.
        if (subir)
        {
            nivelAnterior += 0.1f;
            if (nivelAnterior > 1)
                nivelAnterior = 1;
        }
        else
        {
            nivelAnterior -= 0.1f;
            if (nivelAnterior < 0)
                nivelAnterior = 0;
        }
        SetValorSlider(indexSlider, nivelAnterior);
    }

    /// <summary>
    /// Central setter for every slider. It stores the level, applies it where the slider has an
    /// effect, and moves the handle. Each index needs its case here, otherwise sliderActual stays
    /// null when the handle is moved.
    /// </summary>
    void SetValorSlider(int indexSlider, float valor)
    {
        RectTransform sliderActual = null;

        switch (indexSlider)
        {
            case 0:
                nivelMusica = valor;
                // Audio levels are stored as given. Their range comes from the clamping in
                // BajarSubirValorSlider, and the handle position is bounded by Lerp.
                ActualizarAudioMixer("Musica_Volumen", nivelMusica);
                sliderActual = sliderMusica;
                break;
            case 1:
                nivelFx = valor;
                ActualizarAudioMixer("FX_Volumen", nivelFx);
                sliderActual = sliderFx;
                break;
            case 2:
                nivelVoices = valor;
                ActualizarAudioMixer("Locucion_Volumen", nivelVoices);
                sliderActual = sliderVoice;
                break;
            case 3:
                nivelSensibilidad = valor;
                sliderActual = sliderSensibilidad;
                break;
            case 4:
                // Force levels are clamped, sent to the force controller and persisted
                // immediately, so they are kept even if the screen is not closed normally.
                nivelFuerzaFFB = Mathf.Clamp(valor, 0, 1);
                InputManager.instance.forceController.SetFuerzaFFB(nivelFuerzaFFB);
                PersistentDataManager.SetFloat("FuerzaFFB", nivelFuerzaFFB);
                sliderActual = sliderFuerzaFFB;
                break;
            case 5:
                nivelFuerzaMotionSystem = Mathf.Clamp(valor, 0, 1);
                InputManager.instance.forceController.SetFuerzaMotionSystem(nivelFuerzaMotionSystem);
                PersistentDataManager.SetFloat("FuerzaMotionSystem", nivelFuerzaMotionSystem);
                sliderActual = sliderFuerzaMotionSystem;
                break;
            case 6:
                posicionVerticalVolante = Mathf.Clamp(valor, 0, 1);
                // Stores the incoming value in PlayerProgreso, persists the clamped level, then
                // calls RecolocarCamara(false) after both are set.
                PlayerProgreso.instance.cabezaPosExtraX = valor;
                PersistentDataManager.SetFloat("PosicionVerticalVolante", posicionVerticalVolante);
                ManagerMenu.instance.RecolocarCamara(false);
                sliderActual = sliderPosVolanteVertical;
                break;
            case 7:
                posicionHorizontalVolante = Mathf.Clamp(valor, 0, 1);
                // Same sequence as the vertical case, using cabezaPosExtraZ and the horizontal
                // key.
                PlayerProgreso.instance.cabezaPosExtraZ = valor;
                PersistentDataManager.SetFloat("PosicionHorizontalVolante", posicionHorizontalVolante);
                ManagerMenu.instance.RecolocarCamara(false);
                sliderActual = sliderPosVolanteHorizontal;
                break;
        }

        // Maps the level onto the slider track: 0 gives x = -180, 0.5 gives 0, and 0.7 gives 72.
        // Mathf.Lerp clamps its t to 0..1, so the handle never leaves the track.
        Vector3 posicionActual = sliderActual.localPosition;
        posicionActual.x = Mathf.Lerp(-180, 180, valor);
        sliderActual.localPosition = posicionActual;

    }

    /// <summary>
    /// Quantizes the level to tenths and converts it to decibels through a fixed table. For
    /// example, 0.5 rounds to 5 and gives -3 dB, 0.7 gives 0 dB, and 0.3 gives -10 dB. A level that
    /// rounds outside 0..10 is passed on unchanged.
    /// </summary>
    private void ActualizarAudioMixer(string grupo, float valor)
    {
        switch (Mathf.RoundToInt(valor * 10))
        {
            case 0:
                // -80 dB is the bottom of a Unity mixer fader, so a level of 0 is heard as
                // silence.
                valor = -80f;
                break;
            case 1:
                valor = -50f;
                break;
            case 2:
                valor = -20f;
                break;
            case 3:
                valor = -10f;
                break;
            case 4:
                valor = -6f;
                break;
            case 5:
                valor = -3f;
                break;
            case 6:
                valor = -1.5f;
                break;
            case 7:
                valor = 0f;
                break;
            case 8:
                valor = 2f;
                break;
            case 9:
                valor = 5f;
                break;
            case 10:
                valor = 10f;
                break;
        }
        // Sets the exposed mixer parameter named by grupo to the decibel value from the table.
        audioMixer.SetFloat(grupo, valor);
    }

    /// <summary>
    /// Wipes every persistent key, then writes back the initial values the next run reads. The
    /// writes must follow DeleteAll, otherwise it would erase them. The method ends by loading the
    /// tutorial scene.
    /// </summary>
    void ResetProgreso()
    {
        PlayerProgreso.instance.ultimoModoJugado = ControladorMenu.EstadosMenu.MenuPrincipal;
        PersistentDataManager.DeleteAll();

        List<Powerup.TipoPowerup> powersT = new List<Powerup.TipoPowerup>();
        // Casts 0 through 8 to powerup types, so the current race gets nine entries in enum order.
        for (int i = 0; i < 9; i++)
        {
            Powerup.TipoPowerup pow = (Powerup.TipoPowerup)i;
            powersT.Add(pow);
        }

        // Written after DeleteAll, so this initial string survives the wipe.
        PersistentDataManager.SetString("valorInicialMascaraPowerUps", "111111111");


        // Indexes with numeroActualDeCarrera - 1, so that number must be at least 1. The array
        // allocated here is replaced on the next line by the list's copy.
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[powersT.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = powersT.ToArray();

        PersistentDataManager.SetInt("valorInicialTipoInput", (int)Config.configInput);
        // The cast truncates the float volume: 0.8 stores 0 and 1.0 stores 1.
        PersistentDataManager.SetInt("valorInicialMusica", (int)Config.volumenMusica);
        // Stores 0 when the game runs without VR and 1 when it runs with VR.
        PersistentDataManager.SetInt("valorInicialVr", (Config.juegoSinVR == true ? 0 : 1));
        PersistentDataManager.SetInt("valorInicialModoFormulaTK", (Config.modoFormulaTK ? 1 : 0));
        PersistentDataManager.SetInt("haHechoTutorial", 0);
        // PlayerPrefs is separate from PersistentDataManager, so the respawn key is removed
        // explicitly. CargarValores then falls back to its default mode.
        PlayerPrefs.DeleteKey("respawnAutomatico");
        PlayerProgreso.instance.ResetearPlayerProgreso();



        // Scene change after all data is reset. Nothing in this screen runs after it.
        LoadingCamera.instance.CargarEscena("EscenaTutorial", false);

    }


    /// <summary>
    /// Switches to the next language and redraws its label at once. It also hooks the button's
    /// down, up and right navigation, so the first move away from the button triggers
    /// AccionRecargarOpciones.
    /// </summary>
    public void AccionBotonIdioma()
    {
        LanguageManager.instance.CambiarIdioma();
        textoIdioma.text = LanguageManager.instance.DameTexto("#Language") + ": " + LanguageManager.instance.DameTexto(LanguageManager.instance.idiomaActual, textoIdioma, false, false);

        btnIdioma.accionBotonAbajo.AddListener(AccionRecargarOpciones);
        btnIdioma.accionBotonArriba.AddListener(AccionRecargarOpciones);
        btnIdioma.accionBotonDerecha.AddListener(AccionRecargarOpciones);



    }

    /// <summary>
    /// Unhooks the three listeners before reloading, so the reload runs once per navigation. It
    /// then locks both buttons until OnEnable releases them.
    /// </summary>
    void AccionRecargarOpciones()
    {
        btnIdioma.accionBotonAbajo.RemoveListener(AccionRecargarOpciones);
        btnIdioma.accionBotonArriba.RemoveListener(AccionRecargarOpciones);
        btnIdioma.accionBotonDerecha.RemoveListener(AccionRecargarOpciones);
        m_ControladorMenu.RecargarOpciones();
        btnInfo.bloqueado = true;
        btnIdioma.bloqueado = true;
    }

    /// <summary>
    /// Cycles the pending quality upward and wraps to baja once the numeric value passes 3. For
    /// example, 3 becomes 4 and then resets to baja. Passing true to the permission check below
    /// marks this as an explicit user choice.
    /// </summary>
    public void AccionBotonCalidadGrafica()
    {
        calidadGrafica += 1;
        if ((int)calidadGrafica > 3)
            calidadGrafica = ManagerCalidad.Calidades.baja;

        SetTextoCalidadGrafica();

        PermitirTextosDependiendoDeLaCalidad(true);
    }

    /// <summary>
    /// The two lowest settings (the value 0 and media) turn video off. For higher settings, an
    /// explicit press clears the stored video error and enables video. Without a press, video is
    /// enabled only if no error was recorded; otherwise the current flag is left as it was.
    /// </summary>
    void PermitirTextosDependiendoDeLaCalidad(bool pulsado = false)
    {
        //Baja || Media
        if ((int)calidadGrafica == 0 || calidadGrafica == ManagerCalidad.Calidades.media)
        {
            Config.videoPermitido = false;

        }
        else
        {
            if (pulsado)
            {
                PersistentDataManager.SetInt("errorEnVideo", 0);
                Config.videoPermitido = true;
            }

            if (PersistentDataManager.GetInt("errorEnVideo", 0) == 0)
            {
                Config.videoPermitido = true;
            }

        }
    }

    /// <summary>
    /// Toggles the camera effect and stores 1 or 0. The label is then rebuilt from the stored
    /// value, so it always shows what was persisted.
    /// </summary>
    public void AccionBotonEfectoCamara()
    {
        PlayerProgreso.instance.rotacionCamaraConDriftActivado = !PlayerProgreso.instance.rotacionCamaraConDriftActivado;
        if (PlayerProgreso.instance.rotacionCamaraConDriftActivado)
            PersistentDataManager.SetInt("_rotacionCamaraConDriftActivado", 1);
        else
            PersistentDataManager.SetInt("_rotacionCamaraConDriftActivado", 0);

        textoEfectoCamara.text = LanguageManager.instance.DameTexto("#EfectoCamara") + ": " + (PersistentDataManager.GetInt("_rotacionCamaraConDriftActivado", 1) == 1 ? LanguageManager.instance.DameTexto("#yes") : LanguageManager.instance.DameTexto("#no"));
    }


    /// <summary>
    /// Shows the controls panel. When button navigation is active, it remembers the focused button,
    /// moves focus to the top bar, clears the previous button, and redraws the vibration labels,
    /// which may now be visible.
    /// </summary>
    public void AccionBotonControles()
    {
        panelControles.SetActive(true);

        if (m_ControladorMenu.controladorMenuConBotones)
        {
            botonAnterior = m_ControladorMenu.controladorMenuConBotones.GetBotonActual();
            m_ControladorMenu.controladorMenuConBotones.SubirBarraSuperior();
            m_ControladorMenu.controladorMenuConBotones.prevBoton = null;
            AccionBotonVibracion(true);
        }
    }

    /// <summary>
    /// Assumes entry 2 of pantallasMenu holds ControladorMenuPlayerInfo. The flag set here is read
    /// by that screen after the state change.
    /// </summary>
    public void AccionBotonPlayerInfo()
    {
        m_ControladorMenu.pantallasMenu[2].GetComponent<ControladorMenuPlayerInfo>().venimosDeOpciones = true;
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.InfoJugador);
    }

    public void AbrirConfiInputs()
    {
        confiInputs.SetActive(true);
    }

    /// <summary>
    /// Destroys the long-lived managers and the Rewired input manager object before loading the
    /// sofa scene, so they do not carry over.
    /// </summary>
    public void IrAlSofa()
    {
        // Any exception from reaching the asset bundle manager, for example when its instance is
        // null, is discarded so the rest of the teardown still runs.
        try
        {
            Destroy(AssetsBundlesManager.instance.gameObject);
        }
        catch
        {
        }

        //Eliminar todas las instancias que siguen jugando para FunRacing
        Destroy(InputManager.instance.gameObject);
        Destroy(ManagerSonidos.instance.gameObject);
        Destroy(GameObject.Find("Rewired Input Manager"));

        LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
    }


    /// <summary>
    /// Button entry point. The index follows the mapping in BajarSubirValorSlider.
    /// </summary>
    public void AccionBotonSubirValorSlider(int indexSlider)
    {
        BajarSubirValorSlider(indexSlider, true);
    }

    /// <summary>
    /// Flips the flag, persists it as 1 or 0, and shows the matching tick or cross.
    /// </summary>
    public void AccionBotonEfectoTeleport()
    {
        Config.efectoTeleport = !Config.efectoTeleport;

        PersistentDataManager.SetInt("EfectoTeleport", (Config.efectoTeleport ? 1 : 0));

        vTeleport.SetActive(false);
        xTeleport.SetActive(false);
        if (Config.efectoTeleport)
        {
            vTeleport.SetActive(true);
        }
        else
        {
            xTeleport.SetActive(true);
        }
    }

    /// <summary>
    /// Same pattern as the teleport toggle, for the vignette effect.
    /// </summary>
    public void AccionBotonEfectoVignette()
    {
        Config.efectoVignette = !Config.efectoVignette;

        PersistentDataManager.SetInt("EfectoVignette", (Config.efectoVignette ? 1 : 0));

        vVignette.SetActive(false);
        xVignette.SetActive(false);
        if (Config.efectoVignette)
        {
            vVignette.SetActive(true);
        }
        else
        {
            xVignette.SetActive(true);
        }
    }



    /// <summary>
    /// Button entry point that lowers the slider at the given index by one step.
    /// </summary>
    public void AccionBotonBajarValorSlider(int indexSlider)
    {
        BajarSubirValorSlider(indexSlider, false);
    }


    /// <summary>
    /// Asks for confirmation first. The reset only runs from AccionAceptarResetProgress.
    /// </summary>
    public void AccionBotonResetProgress()
    {
        m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ResetProgress, "", -1);
    }

    /// <summary>
    /// Closes the pop-up before resetting, because the reset loads the tutorial scene.
    /// </summary>
    public void AccionAceptarResetProgress()
    {
        m_ControladorMenu.CerrarPopUp();
        ResetProgreso();
    }

    /// <summary>
    /// With inicio set, only the eight labels are redrawn from the current state. A real press
    /// flips vibration on the force controller and persists it as 1 or 0.
    /// </summary>
    public void AccionBotonVibracion(bool inicio = false)
    {
        if (!inicio)
        {
            InputManager.instance.forceController.vibracionActivada = !InputManager.instance.forceController.vibracionActivada;
            PersistentDataManager.SetInt("VibracionActivada", (InputManager.instance.forceController.vibracionActivada == true ? 1 : 0));
        }

        if (InputManager.instance.forceController.vibracionActivada)
        {
            for (int i = 0; i < textovibracion.Length; i++)
            {
                textovibracion[i].text = LanguageManager.instance.DameTexto("#Vibracion") + ": " + LanguageManager.instance.DameTexto("#yes");
            }
        }
        else
        {
            for (int i = 0; i < textovibracion.Length; i++)
            {
                textovibracion[i].text = LanguageManager.instance.DameTexto("#Vibracion") + ": " + LanguageManager.instance.DameTexto("#no");
            }
        }


    }



    /// <summary>
    /// Closing has two levels. If the controls panel is open, only that panel is folded and focus
    /// returns to this screen. Otherwise the screen is left, through a black-screen transition when
    /// the language differs from the snapshot taken on open.
    /// </summary>
    public void AccionBotonCerrar()
    {
        if (panelControles.activeInHierarchy)
        {
            panelControles.SetActive(false);
            // Returns focus to botonMenuPrincipal and makes this screen's PantallaBotones the
            // active one, so navigation continues on the options.
            m_ControladorMenu.controladorMenuConBotones.SetBotonActivo(botonMenuPrincipal, false);
            m_ControladorMenu.controladorMenuConBotones.pantallaActual = GetComponent<PantallaBotones>();
        }
        else
        {
            if (!LanguageManager.instance.idiomaActual.Equals(idiomaAlAbrir))
            {
                StartCoroutine(PantallaNegraParaAplicarIdioma());
            }
            else
            {
                // Even with an unchanged language, the change event is fired before returning, so
                // listeners refresh their texts.
                LanguageManager.instance.EventoCambioIdioma();
                m_ControladorMenu.CambiarEstadoMenu(m_ControladorMenu.estadoAnteriorMenu);
            }


        }
    }

    /// <summary>
    /// A press advances the mode and wraps past 3 back to No. For example, the value 3 becomes 4
    /// and is reset to No. Each case stores its own number, 0 to 3, in PlayerPrefs, which
    /// CargarValores reads back.
    /// </summary>
    public void AccionBotonRespawnAutomatico(bool inicio = false)
    {
        if (!inicio)
        {
            Config.hacerRespawnsALaMinimaQueFalle += 1;
            if ((int)Config.hacerRespawnsALaMinimaQueFalle > 3)
                Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.No;
        }


        switch (Config.hacerRespawnsALaMinimaQueFalle)
        {
            case Config.TipoRespawn.No:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false, false) + ": " + LanguageManager.instance.DameTexto("#no", textoRespawnAuto, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 0);
                break;
            case Config.TipoRespawn.Low:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false, false) + ": " + LanguageManager.instance.DameTexto("#bajo", textoRespawnAuto, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 1);
                break;
            case Config.TipoRespawn.High:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false, false) + ": " + LanguageManager.instance.DameTexto("#alto", textoRespawnAuto, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 2);
                break;
            case Config.TipoRespawn.Max:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false, false) + ": " + LanguageManager.instance.DameTexto("#max", textoRespawnAuto, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 3);
                break;
        }

    }

    /// <summary>
    /// Makes the force panel the active button screen and routes the close button to
    /// CerrarPantallaFuerzas. RemoveAllListeners also drops AccionBotonCerrar, which
    /// CerrarPantallaFuerzas restores. Turning the panel off and on again reruns its disable and
    /// enable callbacks even when it was already open.
    /// </summary>
    public void AbrirPantallaFuerzas()
    {
        m_ControladorMenu.controladorMenuConBotones.pantallaActual = panelFuerzas.GetComponent<PantallaBotones>();

        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
        m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(CerrarPantallaFuerzas);
        panelFuerzas.SetActive(false);
        panelFuerzas.SetActive(true);
    }

    /// <summary>
    /// Reactivates the controls panel's button screen, then hands the close button back to
    /// AccionBotonCerrar before hiding the force panel.
    /// </summary>
    public void CerrarPantallaFuerzas()
    {
        panelControles.GetComponent<ControladorPanelControles>().ReactivarPantallaBotones();
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrar);
        panelFuerzas.SetActive(false);
    }


    /// <summary>
    /// The black screen is fully shown before the language event fires, so texts switch while the
    /// view is hidden. The fade-out starts next, and the menu then returns to its previous state.
    /// </summary>
    IEnumerator PantallaNegraParaAplicarIdioma()
    {

        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1);

        LanguageManager.instance.EventoCambioIdioma();

        LoadingCamera.instance.DesactivarCamaraNegraAsync();

        m_ControladorMenu.CambiarEstadoMenu(m_ControladorMenu.estadoAnteriorMenu);


    }

    /// <summary>
    /// Releases the buttons locked by AccionRecargarOpciones, shows the shared background and
    /// reloads every value. Any reenable, including the reload after a language change, therefore
    /// starts from stored data.
    /// </summary>
    private void OnEnable()
    {
        fondoComun.SetActive(true);
        btnInfo.bloqueado = false;
        btnIdioma.bloqueado = false;
        CargarValores();
    }
}
