/*
 * Drives one reusable pop-up panel in the menu. SetMensajePopUp takes a TiposMensaje value, hides
 * every child through ApagarTodosLosElementos, shows the face sprite, button group and localized
 * text that kind needs, and then plays the entry animation. The button handlers send the result
 * onward: to other menu controllers, to the top bar's close action, to the ControladorMenu paso
 * step, or to a scene load. AnimPantalla later hides everything and deactivates the object. Flags
 * such as esTutorialDerrape, enPromocion, enSubirRango and seguirStart are set when a message is
 * shown and decide what the shared accept button does. Awake has to resolve the child paths before
 * any message is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
/// <summary>
/// Clase que se encarga de la gestión de los mensajes POP UP
/// </summary>

public class ControladorMensajePopUp : MonoBehaviour
{
    // Variables de texto que vamos a modificar
    TextMeshProUGUI textoMensaje;
    /// <summary>
    /// Only the liv and ExperienciaRango kinds turn this title on. Every other kind leaves it
    /// hidden after ApagarTodosLosElementos.
    /// </summary>
    TextMeshProUGUI tituloMensaje;
    /// <summary>
    /// The demo title and text are used only by SetMensajePopUpDemo, which shows them in place of
    /// textoMensaje and tituloMensaje.
    /// </summary>
    TextMeshProUGUI textoMensajeDemo;
    TextMeshProUGUI tituloMensajeDemo;
    /// <summary>
    /// In this class these info texts are only ever deactivated. The MasInformacion kind shows
    /// panelInformacion instead.
    /// </summary>
    TextMeshProUGUI textoInfo;
    TextMeshProUGUI tituloInfo;
    // gameObjects que vamos a activar
    GameObject botonesResetProgress;
    /// <summary>
    /// Each button group is a child object found by name in Awake. One or more message kinds turn
    /// it on, and ApagarTodosLosElementos turns it off again.
    /// </summary>
    GameObject botonesConfirmarCompra;
    GameObject botonesRevancha;
    GameObject botonesStandard;
    GameObject botonesAceptarPromo;

    // Caras de la chica
    GameObject spriteChicaFeliz;
    GameObject spriteChicaTriste;
    GameObject spriteChicaSaludo;
    GameObject spriteChicaDrift;
    GameObject spriteChicaFusiones;

    /// <summary>
    /// Besides holding the update buttons, this group acts as a marker. If it is still active when
    /// Cerrar runs, the close is treated as cancelling the update message.
    /// </summary>
    GameObject botonesVerison;
    GameObject botonesNoticia;
    GameObject botonesSalir;
    //Compra fisica de Fusiones con dinero real
    GameObject botonesComprarFusiones;
    // botones pra leer lo que son las fusiones
    GameObject botonesAceptarInfoFusiones;
    // botones pra leer la informacion del online
    GameObject botonesAceptarInfoOnline;
    GameObject botonesRedireccionarOnline;

    GameObject botonesComprarJuego;

    GameObject botonesMasInfo;
    GameObject botonesMultiYInfo;
    GameObject botonesAceptarMicro;

    /// <summary>
    /// On iOS the rank-progress screen shows this group where other platforms show botonesStandard.
    /// </summary>
    private GameObject botonesDobleMobile;
    // Para el tuto de levantar una mano
    GameObject objetoTutorialLevantarMano;
    GameObject objetoTutorialLevantarManoNoVR;
    // tabla de informacion
    GameObject panelInformacion;




    /// <summary>
    /// Fetched lazily from the parent in OnEnable. It handles key-based focus: the current button
    /// and the current PantallaBotones screen.
    /// </summary>
    ControladorMenuConBotones m_ControladorBotones;
    /// <summary>
    /// These are assigned in the inspector. When their screens are active, the accept handlers call
    /// EmpezarDesdeTutorialDerrape on them instead of just closing.
    /// </summary>
    public ControladorMenuCarreraRapida m_CarreraRapida;
    public ControladorMenuProgresoOnline m_Multiplaller;

    /// <summary>
    /// Captured in OnEnable. When menu input is Teclas, Cerrar and AccionBotonAceptarStandard give
    /// focus back to this button and screen.
    /// </summary>
    public BotonBase botonAnteriorAEntrar;
    public PantallaBotones pantallaAnterior;

    /// <summary>
    /// The parent ControladorMenu, set in Awake. Its pantallasMenu indices are used by fixed
    /// number: 0 holds ControladorMenuPrincipal, 3 ControladorMenuMisionesRewards, 4
    /// ControladorMenuProgresoOffline, 5 ControladorMenuProgresoOnline and 7 ControladorMenuTaller.
    /// </summary>
    private ControladorMenu m_ControladorMenu;
    /// <summary>
    /// Holds the news text saved while the update message is on screen. An empty string means there
    /// is no pending news, and CancelarActualizacion checks Length &gt; 0.
    /// </summary>
    string tengoNoticiaDespuesDeActualizacion = "";
    /// <summary>
    /// The third '~'-separated field of a Noticia message. AccionBotonNoticia(true) opens it.
    /// </summary>
    string urlNoticia = "";

    /// <summary>
    /// Label of the URL button in the news group. It receives the second '~' field.
    /// </summary>
    TextMeshProUGUI textoBotonURL;

    /// <summary>
    /// Used only by AccionBotonAceptarRacha. Any exception while building or sending the report is
    /// caught and ignored there.
    /// </summary>
    public MailReporter mailReporter;

    // Uso en resetProgress
    public GameObject botonReset;
    /// <summary>
    /// These buttons are assigned in the inspector. Awake and OnDisable hide them; of the three,
    /// only botonUpgrade is turned on again, by the UpgradeCoche kind.
    /// </summary>
    public GameObject botonStandar;
    public GameObject botonUpgrade;


    // Pantalla principal
    public BotonBase botonPantallaPrincipal;
    public PantallaBotones pantallaPrincipal;

    /// <summary>
    /// The rank-progress panel. SubirXpRango fills it using the bar, icons and texts below.
    /// </summary>
    public GameObject subidaDeNivel;
    public Image barraNivel;
    public Image iconoRangoMin;
    public Image iconoRangoMax;
    public Image iconoRangoAnimacion;
    public TextMeshProUGUI tituloRango;
    public TextMeshProUGUI minXpText;
    public TextMeshProUGUI maxXpText;
    public TextMeshProUGUI actualXpText;
    public TextMeshProUGUI minRangoText;
    public TextMeshProUGUI maxRangoText;
    public TextMeshProUGUI cartaNuevoRangoText;
    /// <summary>
    /// Turned on and played by SubirXpRango only when the bar reaches full and the rank goes up.
    /// </summary>
    public Animation animSubirRango;

    /// <summary>
    /// The trial-car image. PantallaCochePrueba shows its parent object and
    /// AccionBotonAceptarProbarCoche hides it.
    /// </summary>
    Image cocheParaProbar;
    GameObject botonesProbarCoche;

    /// <summary>
    /// The SerPRO kind turns both of these on through PantallaSerPro.
    /// </summary>
    GameObject panelSerPro;
    GameObject botonSerPro;

    /// <summary>
    /// Both start as liv. Every call to SetMensajePopUp moves the current kind into
    /// mensajeAnterior, and VolverMensajeAnterior reads that value.
    /// </summary>
    private ControladorMensajePopUp.TiposMensaje mensajeActual = TiposMensaje.liv;
    private ControladorMensajePopUp.TiposMensaje mensajeAnterior = TiposMensaje.liv;

    /// <summary>
    /// A single Animation component. AnimPantalla assigns clipEntrada or clipSalida to it before
    /// each play and waits for the clip's length.
    /// </summary>
    public Animation anim;
    public AnimationClip clipEntrada;
    public AnimationClip clipSalida;

    // Imagenes de fondo
    public GameObject fondoComun;
    private int indexImagenFondo = 100;


    /// <summary>
    /// Stores which tab a purchase confirmation came from: 1 cars, 2 horns, 3 drifts, 4 helmets. It
    /// is set from aux in the ConfirmacionDeCompra case and read by AccionBotonConfirmarCompra and
    /// CerrarConfirmacion. The initial -1 matches none of the tabs.
    /// </summary>
    int valorAuxiliar = -1;

    /// <summary>
    /// When true, the accept button starts a race or an online screen instead of closing. OnEnable
    /// resets it. The TutorialDerrape, TutorialLevantarMano and liv kinds set it.
    /// </summary>
    bool esTutorialDerrape = false;
    bool esTutorialFusiones = false;

    /// <summary>
    /// Set when Proximamente is shown with the "#NoPSNPlus" key. AccionBotonAceptarStandard clears
    /// it.
    /// </summary>
    bool enNoPsPlus = false;

    /// <summary>
    /// Handle of the automatic close that Revancha starts. It is started only while the handle is
    /// null, and AccionBotonRevancha stops it when the player answers.
    /// </summary>
    Coroutine esperaCierreBotonRevancha;
    /// <summary>
    /// SubirXpRango spins on this flag after a rank-up. The accept button or CerrarSubirRango
    /// clears it, and the loop then shows the next rank's bar.
    /// </summary>
    bool enSubirRango = false;

    /// <summary>
    /// Set by ExperienciaRango. On accept it closes the popup and sets the menu step to 2.
    /// </summary>
    bool seguirStart = false;

    /// <summary>
    /// Holds 0 to 2 while indexing cochesParaPrueba. AccionBotonAceptarProbarCoche then maps it to
    /// car number 27, 28 or 29.
    /// </summary>
    int cocheRandom = -1;

    /// <summary>
    /// When true, AccionBotonAceptarStandard hides the popup, shows the top bar and sets the menu
    /// step to 3. SetMensajePopUpDemo and AccionBotonAceptarRacha set it.
    /// </summary>
    bool enPromocion = false;

    /// <summary>
    /// A non-null corRevancha makes further rematch presses do nothing. ticks counts the 0.1 waits
    /// in RevanchaCarreraRapidaOnline.
    /// </summary>
    Coroutine corRevancha;
    int ticks = 0;

    /// <summary>
    /// Serializes animations. AnimPantalla waits while an exit animation is running before it
    /// starts another animation.
    /// </summary>
    bool saliendo = false;

    /// <summary>
    /// Needs at least three sprites, because PantallaCochePrueba indexes it with Random.Range(0,
    /// 3).
    /// </summary>
    public Sprite[] cochesParaPrueba;

    /// <summary>
    /// Non-null while the iOS microphone request is running, so a second press does not start
    /// another request.
    /// </summary>
    Coroutine esperarMicro;

    //Obtenemos todos los textos referentes a los mensajes PopUP
    private void Awake()
    {
        // Every path is relative to this transform. If a child is missing, Find returns null and
        // the following GetComponent or .gameObject call throws.
        textoMensaje = transform.Find("Fondo/FondoBlanco/Txt_WarningPlayer").GetComponent<TextMeshProUGUI>();
        tituloMensaje = transform.Find("Fondo/FondoBlanco/Txt_Titulo").GetComponent<TextMeshProUGUI>();

        textoMensajeDemo = transform.Find("Fondo/FondoBlanco/Txt_Demo").GetComponent<TextMeshProUGUI>();
        tituloMensajeDemo = transform.Find("Fondo/FondoBlanco/Txt_TituloDemo").GetComponent<TextMeshProUGUI>();

        textoInfo = transform.Find("Fondo/FondoBlanco/Txt_Info").GetComponent<TextMeshProUGUI>();
        tituloInfo = transform.Find("Fondo/FondoBlanco/Txt_TituloInfo").GetComponent<TextMeshProUGUI>();

        botonesAceptarInfoOnline = transform.Find("BotonInfoOnline").gameObject;
        botonesResetProgress = transform.Find("BotonesResetProgreso").gameObject;
        botonesConfirmarCompra = transform.Find("BotonesConfirmarCompra").gameObject;
        botonesRevancha = transform.Find("BotonesRevancha").gameObject;
        botonesStandard = transform.Find("BotonesStandard").gameObject;

        botonesAceptarPromo = transform.Find("BotoneAceptarPromo").gameObject;
        botonesRedireccionarOnline = transform.Find("BotonesRedireccionarOnline").gameObject;

        botonesVerison = transform.Find("BotonesVersion").gameObject;
        botonesNoticia = transform.Find("BotonesNoticia").gameObject;
        // The URL button's label lives inside the news group, so the path is resolved from
        // botonesNoticia rather than from this transform.
        textoBotonURL = botonesNoticia.transform.Find("Btn_URL/Textos/Txt_OpenUrl").GetComponent<TextMeshProUGUI>();
        // Caras de la chica
        spriteChicaFeliz = transform.Find("SpritesChica/Feliz").gameObject;
        spriteChicaTriste = transform.Find("SpritesChica/Triste").gameObject;
        spriteChicaSaludo = transform.Find("SpritesChica/Saludo").gameObject;
        spriteChicaDrift = transform.Find("SpritesChica/Drift").gameObject;
        spriteChicaFusiones = transform.Find("SpritesChica/Fusiones").gameObject;

        objetoTutorialLevantarMano = transform.Find("Fondo/TutoLevantarMano").gameObject;
        objetoTutorialLevantarManoNoVR = transform.Find("Fondo/TutoLevantarManoNoVR").gameObject;

        botonesSalir = transform.Find("BotonesSalir").gameObject;
        botonesComprarFusiones = transform.Find("BotonesComprarFusion").gameObject;
        // Almost every handler depends on this parent ControladorMenu: for pantallasMenu,
        // barraSuperior, bloquearBotones and paso.
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();
        botonesAceptarInfoFusiones = transform.Find("BotonInfoFusion").gameObject;

        botonesComprarJuego = transform.Find("BotonesComprarJuego").gameObject;

        botonesMasInfo = transform.Find("BotonesMasInfo").gameObject;
        botonesMultiYInfo = transform.Find("BotonesMultiYInfo").gameObject;
        

        panelInformacion = transform.Find("Fondo/PantallaInformacion").gameObject;
        botonesAceptarMicro = transform.Find("BotonesAceptarMicro").gameObject;

        botonesDobleMobile = transform.Find("BotonesDobleMobile").gameObject;

        // The inspector-assigned buttons start hidden, so only the message kind that needs them
        // turns them on.
        botonReset.SetActive(false);
        botonStandar.SetActive(false);
        botonUpgrade.SetActive(false);
        botonesSalir.SetActive(false);
        objetoTutorialLevantarMano.SetActive(false);
        objetoTutorialLevantarManoNoVR.SetActive(false);


        // The image's parent object is the trial-car panel that PantallaCochePrueba shows and
        // hides.
        cocheParaProbar = transform.Find("Fondo/CochePrueba/Image").GetComponent<Image>();
        botonesProbarCoche = transform.Find("BotonesProbarCoche").gameObject;
        botonSerPro = transform.Find("BotonesSerPro").gameObject;
        panelSerPro = transform.Find("Fondo/SerPro").gameObject;

    }
    private void OnEnable()
    {
        // The button controller is looked up only the first time; later enables reuse it.
        if (!m_ControladorBotones)
        {
            m_ControladorBotones = transform.parent.GetComponent<ControladorMenuConBotones>();
        }
        // Records where focus should go back to on close. When the current screen is the one named
        // BotonesComprarJuego, the controller's previous button and screen are taken instead, so
        // focus returns to what came before that screen.
        if (m_ControladorBotones.pantallaActual)
        {
            if (m_ControladorBotones.pantallaActual.name != "BotonesComprarJuego")
            {
                botonAnteriorAEntrar = m_ControladorBotones.GetBotonActual();
                pantallaAnterior = m_ControladorBotones.pantallaActual;
            }
            else
            {
                botonAnteriorAEntrar = m_ControladorBotones.prevBoton;
                pantallaAnterior = m_ControladorBotones.pantallaAnterior;
            }
        }
        // Runs on every enable, so a tutorial flag set during an earlier showing does not make the
        // accept button start a race again.
        esTutorialDerrape = false;
    }
    /// <summary>
    /// Se encarga de mostrar correctamente el mensaje a veces
    /// </summary>
    /// <param name="mensaje"></param>
    /// <param name="msg"></param>
    /// <param name="aux"></param>
    public void SetMensajePopUp(ControladorMensajePopUp.TiposMensaje mensaje, string msg = "", int aux = -1)
    {
        // In the 4:3 layout, this child of the background is stretched to 1.275 on x. This method
        // never sets the scale back.
        if (m_ControladorMenu.pantallasMenu[0].GetComponent<ControladorMenuPrincipal>().cuatroTercios)
        {
            transform.GetChild(0).GetChild(2).GetChild(1).localScale = new Vector3(1.275f, 1f, 1f);
           
        }
        // The previous kind is recorded before the new one is stored, so VolverMensajeAnterior can
        // go back one step.
        mensajeAnterior = mensajeActual;
        mensajeActual = mensaje;
        // Everything is hidden first and the main text is then shown by default. ExperienciaRango
        // and MasInformacion turn the text off again in their own cases.
        ApagarTodosLosElementos();
        textoMensaje.gameObject.SetActive(true);
        switch (mensaje)
        {
            //Mensaje Salir del Juego
            case ControladorMensajePopUp.TiposMensaje.Salir:
                spriteChicaTriste.SetActive(true);
                botonesSalir.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto("#DeseaSalir", textoMensaje, false, true);
                break;
            //Mensaje de GemaShop en caso de que no le lleguen gemas en caso de compra
            case ControladorMensajePopUp.TiposMensaje.SinDinero:
                spriteChicaTriste.SetActive(true);
                // In the Demo build the top bar's close button is rewired to Cerrar, and the
                // multiplayer-and-info buttons replace the standard ones.
                if (Config.monetizacion == Config.Monetizacion.Demo)
                {
                    m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                    m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(Cerrar);
                    botonesMultiYInfo.SetActive(true);
                    textoMensaje.text = LanguageManager.instance.DameTexto("#NoMoneyDemo", textoMensaje, false, true);
                }
                else
                {
                    botonesStandard.SetActive(true);
                    textoMensaje.text = LanguageManager.instance.DameTexto("#NoMoney", textoMensaje, false, true);
                }
                break;
            //Mensaje de Seguro que quieres resetear el progreso
            case ControladorMensajePopUp.TiposMensaje.ResetProgress:
                spriteChicaTriste.SetActive(true);
                botonesResetProgress.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto("#SeguroResetearProgreso", textoMensaje, false, true);
                break;
            //Mensaje de Proximamente, nueva carrera, feedback o juego gratis
            case ControladorMensajePopUp.TiposMensaje.Proximamente:
                spriteChicaSaludo.SetActive(true);
                botonesStandard.SetActive(true);
                // An empty msg falls back to the "#comingsoon" key. The "#NoPSNPlus" key also
                // raises enNoPsPlus, which the accept button clears.
                if (msg == "")
                    msg = "#comingsoon";
                else if (msg == "#NoPSNPlus")
                    enNoPsPlus = true;
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                break;
            //Mensaje de confirmación 
            case ControladorMensajePopUp.TiposMensaje.ConfirmarInfoOnline:
                spriteChicaSaludo.SetActive(true);
                botonesAceptarInfoOnline.SetActive(true);
                // For this kind, msg is the localization key to show.
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                break;
            //Mensaje de experiencia
            case ControladorMensajePopUp.TiposMensaje.MasExperiencia:
                spriteChicaFeliz.SetActive(true);
                botonesStandard.SetActive(true);
                // The "#XPNecesaria" text must contain two '&' separators. The XP needed is
                // inserted after the first part and the current XP after the second. For example,
                // parts A&B&C with 500 needed and 320 current give "#AyudaXP" text + A500B320C.
                // With fewer than two '&', parteDos[2] throws.
                int expActual = m_ControladorMenu.infoParaMenu.experienciaActual;
                int expNecesariaSiguienteNivel = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
                string parteUno = LanguageManager.instance.DameTexto("#AyudaXP", textoMensaje, false, true);
                string[] parteDos = LanguageManager.instance.DameTexto("#XPNecesaria", textoMensaje, false, true).Split('&');
                string textoFinal = parteUno + parteDos[0] + expNecesariaSiguienteNivel + parteDos[1] + expActual + parteDos[2];
                textoMensaje.text = textoFinal;
                break;
            //Mensaje de ayuda
            case ControladorMensajePopUp.TiposMensaje.AyudaMision:
                spriteChicaSaludo.SetActive(true);
                botonesStandard.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                // Both drift help keys show the maximum-drift help text, with a line for the
                // current input method placed before it. The second key never shows its own text;
                // it is replaced by the first key's text.
                if (msg == "#Derrapabienduranteuntiempoparaqueteaparezcaelderrapemaximo" || msg == "#Derrapautilizandolasteclasdederrape")
                {
                    if (msg == "#Derrapautilizandolasteclasdederrape")
                    {
                        textoMensaje.text = LanguageManager.instance.DameTexto("#Derrapabienduranteuntiempoparaqueteaparezcaelderrapemaximo", textoMensaje, false, true);
                    }
                    string textoAux = "";
                    // With keyboard input, every capital X in the button text becomes "Ctrl". With
                    // Rudder, or with Sensores whose sensor type is vive, it becomes the localized
                    // left-trigger name. Any other input uses the brake text instead.
                    if (Config.configInput == Config.ConfigsInput.teclado || Config.configInput == Config.ConfigsInput.SensorTeclado)
                    {
                        textoAux = LanguageManager.instance.DameTexto("#TutorialDerrapeBoton", textoMensaje, false, true);
                        textoAux = textoAux.Replace("X", "Ctrl");
                    }
                    else
                    {
                        if (Config.configInput == Config.ConfigsInput.Rudder || (Config.configInput == Config.ConfigsInput.Sensores && InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive))
                        {
                            textoAux = LanguageManager.instance.DameTexto("#TutorialDerrapeBoton", textoMensaje, false, true);
                            textoAux = textoAux.Replace("X", LanguageManager.instance.DameTexto("#TriggerIzquierdo", textoMensaje, false, true));
                        }
                        else
                        {
                            textoAux = LanguageManager.instance.DameTexto("#TutorialDerrapeFreno", textoMensaje, false, true);
                        }
                    }
                    // The input instruction comes first, then a blank line, then the help text.
                    textoMensaje.text = textoAux + " \n\n " + textoMensaje.text;
                }
                break;
            //Mensaje que la id del amigo no es válida
            case ControladorMensajePopUp.TiposMensaje.IdAmigoOnline:
                spriteChicaTriste.SetActive(true);
                botonesStandard.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto("#IdNoValida", textoMensaje, false, true);
                break;
            //Mensaje que indica que no tienes el coche lo suficientemente mejorado para comprar el coche
            case ControladorMensajePopUp.TiposMensaje.UpgradeCoche:
                spriteChicaTriste.SetActive(true);
                botonUpgrade.SetActive(true);
                // Every capital N in the translated text is replaced by msg, and every capital M
                // by the level of the player's current car. That car is found by turning the
                // stored CochePersonal int into its Coches name, then into a car number, then
                // passing it to NivelDelCoche.
                string textoUpgrade = LanguageManager.instance.DameTexto("#UpgradeCoche", textoMensaje, false, true);
                textoUpgrade = textoUpgrade.Replace("N", msg);
                int numCoche = Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString());
                int porcentaje = Progreso.PlayerProgreso.instance.NivelDelCoche(numCoche);
                textoUpgrade = textoUpgrade.Replace("M", porcentaje.ToString());
                textoMensaje.text = textoUpgrade;
                break;
            //Mensaje que indica que no tienes la versión actualizada del juego
            case ControladorMensajePopUp.TiposMensaje.ActualizacionNecesaria:
                spriteChicaFeliz.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto("#UpdateAvailable", textoMensaje, false, true);
                botonesVerison.SetActive(true);
                // The news that comes with the update message is stored only while
                // Config.mensajeNoticiaMostrado is false. Setting the flag means a later update
                // message does not overwrite or repeat it.
                if (!Config.mensajeNoticiaMostrado)
                {
                    Config.mensajeNoticiaMostrado = true;
                    tengoNoticiaDespuesDeActualizacion = msg;
                }
                break;
            //Mensaje que indica que esta disponible mostrar las noticias
            case ControladorMensajePopUp.TiposMensaje.Noticia:
                spriteChicaSaludo.SetActive(true);
                botonesNoticia.SetActive(true);
                // msg is either plain text or "text~button label~url". With '~' present it needs
                // at least three fields, or the [2] index throws. That branch moves Cancelar aside
                // and shows the URL button.
                if (msg.Contains("~"))
                {
                    string[] mensajesParaNoticia = msg.Split('~');
                    textoMensaje.text = mensajesParaNoticia[0];
                    textoBotonURL.text = mensajesParaNoticia[1];
                    urlNoticia = mensajesParaNoticia[2];
                    botonesNoticia.transform.Find("Btn_Cancelar").transform.localPosition = new Vector3(239.0f, 3.11f, 0f);
                    botonesNoticia.transform.Find("Btn_URL").gameObject.SetActive(true);
                }
                else
                {
                    textoMensaje.text = msg;
                    // Without a URL, Cancelar is centred and its left neighbour is cleared, so key
                    // navigation cannot move onto the hidden URL button.
                    botonesNoticia.transform.Find("Btn_Cancelar").GetComponent<BotonBase>().botonIzquierda = null;
                    botonesNoticia.transform.Find("Btn_Cancelar").transform.localPosition = Vector3.up * 3.11f;
                    botonesNoticia.transform.Find("Btn_URL").gameObject.SetActive(false);
                }
                break;
            //Mensaje tutorial de Derrape
            case ControladorMensajePopUp.TiposMensaje.TutorialDerrape:
                spriteChicaDrift.SetActive(true);
                // The input check here also excludes PS4 from the trigger wording. So on PS4 the
                // Sensores plus vive case falls through to the brake text, unlike the AyudaMision
                // case.
                string textoTutorialBase = LanguageManager.instance.DameTexto("#TutorialDerrapeBase", textoMensaje, false, true) + "\n\n";
                string textoTutorialExtra = "";
                if (Config.configInput == Config.ConfigsInput.teclado || Config.configInput == Config.ConfigsInput.SensorTeclado)
                {
                    textoTutorialExtra = LanguageManager.instance.DameTexto("#TutorialDerrapeBoton", textoMensaje, false, true);
                    textoTutorialExtra = textoTutorialExtra.Replace("X", "Ctrl");
                }
                else if (Config.configInput == Config.ConfigsInput.Rudder || (Config.configInput == Config.ConfigsInput.Sensores && InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive && Config.plataforma != GameManager.PlataformaJuego.PS4))
                {
                    textoTutorialExtra = LanguageManager.instance.DameTexto("#TutorialDerrapeBoton", textoMensaje, false, true);
                    textoTutorialExtra = textoTutorialExtra.Replace("X", LanguageManager.instance.DameTexto("#TriggerIzquierdo", textoMensaje, false, true));
                }
                else
                {
                    textoTutorialExtra = LanguageManager.instance.DameTexto("#TutorialDerrapeFreno", textoMensaje, false, true);
                }
                textoMensaje.text = textoTutorialBase + textoTutorialExtra;
                // No buttons are visible at first. Focus is cleared and the standard group becomes
                // the current screen. After 3 seconds SalirBotonEnXTiempo stores that the tutorial
                // was seen and shows the buttons, so the player cannot dismiss it earlier.
                PantallaBotones botonSalir = botonesStandard.GetComponent<PantallaBotones>();
                if (!botonSalir.m_Controlador)
                {
                    botonSalir.m_Controlador = botonesStandard.transform.root.GetComponent<ControladorMenuConBotones>();
                }
                botonSalir.m_Controlador.SetBotonActual(null);
                botonSalir.m_Controlador.pantallaActual = botonSalir;
                StartCoroutine(SalirBotonEnXTiempo(3f, ControladorMensajePopUp.TiposMensaje.TutorialDerrape, botonesStandard));
                esTutorialDerrape = true;
                break;
            // Mensaje de Tutorial de primer uso de fusiones
            case ControladorMensajePopUp.TiposMensaje.TutorialFusiones:
                spriteChicaFusiones.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto("#TutorialFusiones", textoMensaje, false, true);
                PantallaBotones botonSalir1 = botonesStandard.GetComponent<PantallaBotones>();
                if (!botonSalir1.m_Controlador)
                {
                    botonSalir1.m_Controlador = botonesStandard.transform.root.GetComponent<ControladorMenuConBotones>();
                }
                botonSalir1.m_Controlador.SetBotonActual(null);
                botonSalir1.m_Controlador.pantallaActual = botonSalir1;
                StartCoroutine(SalirBotonEnXTiempo(3f, ControladorMensajePopUp.TiposMensaje.TutorialFusiones, botonesStandard));
                esTutorialFusiones = true;
                break;
            //Compra del paquete de Fusiones via dinero
            case ControladorMensajePopUp.TiposMensaje.ComprarFusiones:
                spriteChicaFusiones.SetActive(true);
                botonesComprarFusiones.SetActive(true);
                string textoMostrarFusiones = LanguageManager.instance.DameTexto("#CompraFusiones", textoMensaje, false, true);
                // Every '%' in the translated purchase text is replaced by msg.
                textoMostrarFusiones = textoMostrarFusiones.Replace("%", msg);
                textoMensaje.text = textoMostrarFusiones;
                break;
            //Para dar Información de lo que és la Fusión
            case ControladorMensajePopUp.TiposMensaje.InfoFusion:
                spriteChicaFusiones.SetActive(true);
                botonesAceptarInfoFusiones.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                break;
            // Tutorial de levantar la mano para empezar la carrera
            case ControladorMensajePopUp.TiposMensaje.TutorialLevantarMano:
                // The non-VR panel's text is its child 0. iOS, gamepad and keyboard input each get
                // their own key on that panel. Any other input shows the VR panel with its own
                // fixed content.
                TextMeshProUGUI textoTutoMano = objetoTutorialLevantarManoNoVR.transform.GetChild(0).GetComponent <TextMeshProUGUI>();
              
                if (Config.plataforma == GameManager.PlataformaJuego.Ios)
                {
                    textoTutoMano.text = LanguageManager.instance.DameTexto("#TutoLevantarManoNoVRIOS", textoTutoMano, false, true);
                    objetoTutorialLevantarManoNoVR.SetActive(true);
                }
                else
                {

                    if (Config.configInput == Config.ConfigsInput.Mando)
                    {
                        textoTutoMano.text = LanguageManager.instance.DameTexto("#TutoLevantarManoNoVRMando", textoTutoMano, false, true);
                        objetoTutorialLevantarManoNoVR.SetActive(true);
                    }
                    else if (Config.configInput == Config.ConfigsInput.teclado)
                    {
                        textoTutoMano.text = LanguageManager.instance.DameTexto("#TutoLevantarManoNoVRTeclado", textoTutoMano, false, true);
                        objetoTutorialLevantarManoNoVR.SetActive(true);
                    }
                    else
                    {
                        objetoTutorialLevantarMano.SetActive(true);
                    }
                }
                PantallaBotones botonSalir2 = botonesStandard.GetComponent<PantallaBotones>();
                if (!botonSalir2.m_Controlador)
                {
                    botonSalir2.m_Controlador = botonesStandard.transform.root.GetComponent<ControladorMenuConBotones>();
                }
                botonSalir2.m_Controlador.SetBotonActual(null);
                botonSalir2.m_Controlador.pantallaActual = botonSalir2;
                StartCoroutine(SalirBotonEnXTiempo(3f, ControladorMensajePopUp.TiposMensaje.TutorialDerrape, botonesStandard));
                esTutorialDerrape = true;
                break;
            //Mensaje Confirmación de Compra
            case ControladorMensajePopUp.TiposMensaje.ConfirmacionDeCompra:
                // aux selects both the text key and what AccionBotonConfirmarCompra will buy. Any
                // value other than 2, 3 or 4 uses the car text.
                valorAuxiliar = aux;
                spriteChicaSaludo.SetActive(true);
                botonesConfirmarCompra.SetActive(true);
                // Según de que pestaña venga la confirmación del mensaje hará una cosa u otra
                if (aux == 2) //2 para los claxons
                {
                    textoMensaje.text = LanguageManager.instance.DameTexto("#ConfirmarCompraClaxon", textoMensaje, false, true);
                }
                else if (aux == 3) //3 para los derrapes
                {
                    textoMensaje.text = LanguageManager.instance.DameTexto("#ConfirmarCompraDerrape", textoMensaje, false, true);
                }
                else if (aux == 4) //4 para los cascos
                {
                    textoMensaje.text = LanguageManager.instance.DameTexto("#ConfirmarCompraCasco", textoMensaje, false, true);
                }
                else //1 para los coches
                {
                    textoMensaje.text = LanguageManager.instance.DameTexto("#ConfirmarCompra", textoMensaje, false, true);
                }
                // Every character '1' in the translated text is replaced by msg. For example, text
                // "Buy for 1?" with msg "500" gives "Buy for 500?". The top bar's close button is
                // then set to CerrarConfirmacion.
                textoMensaje.text = textoMensaje.text.Replace("1", msg);
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(CerrarConfirmacion);
                break;
            case ControladorMensajePopUp.TiposMensaje.MensajeAchilles:
                spriteChicaSaludo.SetActive(true);
                botonesStandard.SetActive(true);
                if (msg == "")
                    msg = "#MensajeAchilles";
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                break;
            case ControladorMensajePopUp.TiposMensaje.ProximamenteCascos:
                spriteChicaSaludo.SetActive(true);
                botonesStandard.SetActive(true);
                if (msg == "")
                    msg = "#comingsoon";
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                // The helmet notice is appended straight after the coming-soon text, with no
                // separator added.
                textoMensaje.text = textoMensaje.text + LanguageManager.instance.DameTexto("#comingsoonCascos", textoMensaje, false, true);
                break;
            case ControladorMensajePopUp.TiposMensaje.RangoNecesarioCascos:
                spriteChicaSaludo.SetActive(true);
                botonesStandard.SetActive(true);
                if (msg == "")
                    msg = "#MensajeCascosPorRango";
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                // Only an N with a space on each side is replaced, so other capital N characters
                // in the text stay. For example, aux 15 turns " N " into " 15 ".
                textoMensaje.text = textoMensaje.text.Replace(" N ", " " + aux.ToString() + " ");
                break;
            case ControladorMensajePopUp.TiposMensaje.MensajeVivePort:
                spriteChicaTriste.SetActive(true);
                botonesStandard.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                break;
            case ControladorMensajePopUp.TiposMensaje.Revancha:
                // Before asking for a rematch, any live Photon connection is dropped. For event
                // races, the server info is requested ahead of time. The automatic close is
                // started only if none is pending.
                if (PhotonNetwork.connectionState == ConnectionState.Connected)
                {
                    PhotonNetwork.Desconectarse();
                }
                if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline)
                {
                    m_ControladorMenu.transform.GetComponent<ControlInfoServidor>().PedirInfoServidor();
                }
                spriteChicaFeliz.SetActive(true);
                textoMensaje.text = LanguageManager.instance.DameTexto("#PreguntaRevancha", textoMensaje, false, true);
                botonesRevancha.SetActive(true);
                if (esperaCierreBotonRevancha == null)
                {
                    esperaCierreBotonRevancha = StartCoroutine(CorrutinaEsperaCierreBotonRevancha());
                }
                break;

            case ControladorMensajePopUp.TiposMensaje.liv:
                spriteChicaFeliz.SetActive(true);
                botonesStandard.SetActive(true);
                tituloMensaje.gameObject.SetActive(true);
                tituloMensaje.text = LanguageManager.instance.DameTexto("#tituloMensajeLIV", textoMensaje, false, true);
                textoMensaje.text = LanguageManager.instance.DameTexto("#mensajeLIV", textoMensaje, false, true);
                // The flag sends the accept button down the race-start path instead of a plain
                // close.
                esTutorialDerrape = true;
                break;
            //Mensaje Normal Demo
            case ControladorMensajePopUp.TiposMensaje.MensajeDemo:
                spriteChicaTriste.SetActive(true);
                botonesMasInfo.SetActive(true);
                // The top bar's close button goes through VolverMensajeAnterior, which reopens the
                // no-money message if that came before.
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(VolverMensajeAnterior);
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);
                break;
            case ControladorMensajePopUp.TiposMensaje.ExperienciaRango:
                spriteChicaFeliz.SetActive(true);
                subidaDeNivel.SetActive(true);
                seguirStart = true;
                // Menu buttons stay locked and the top bar stays hidden until SubirXpRango
                // finishes its animation and unlocks them.
                m_ControladorMenu.bloquearBotones = true;
                m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);

                textoMensaje.gameObject.SetActive(false);
                tituloMensaje.gameObject.SetActive(true);
                tituloMensaje.text = LanguageManager.instance.DameTexto("#ProgresionRango", textoMensaje, false, true);

                StartCoroutine(SubirXpRango());
                if (m_ControladorMenu.pantallasMenu[0].GetComponent<ControladorMenuPrincipal>().cuatroTercios)
                {
                    // In the 4:3 layout, the pivot of this child is moved to its right edge.
                    // AccionBotonAceptarStandard and Cerrar later reset its localPosition.
                    transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().pivot = new Vector2(1.0f,0.5f);
                    
                }
                break;
            case ControladorMensajePopUp.TiposMensaje.MasInformacion:
                // Only the buy-game buttons and the info panel are shown; the main text is hidden.
                botonesComprarJuego.SetActive(true);
                textoInfo.gameObject.SetActive(false);
                tituloInfo.gameObject.SetActive(false);
                textoMensaje.gameObject.SetActive(false);
                panelInformacion.SetActive(true);
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(Cerrar);
                break;
            case ControladorMensajePopUp.TiposMensaje.CochePrueba:
                PantallaCochePrueba();
                break;
            case ControladorMensajePopUp.TiposMensaje.SerPRO:
                PantallaSerPro();
                break;
            case ControladorMensajePopUp.TiposMensaje.AceptarMicro:
                spriteChicaFeliz.SetActive(true);
                botonesAceptarMicro.SetActive(true);
                msg = LanguageManager.instance.DameTexto("#ActivarMicroOnline");
                textoMensaje.text = LanguageManager.instance.DameTexto(msg, textoMensaje, false, true);

                break;
            default:
                break;
        }
        // The entry animation runs for every kind, including the default case.
        AnimacionDeEntrada();
    }

    /// <summary>
    /// Once dameEspera(10) elapses, the rematch prompt closes itself. Cerrar sees botonesRevancha
    /// still active and sets the menu step to 4.
    /// </summary>
    IEnumerator CorrutinaEsperaCierreBotonRevancha()
    {
        yield return WaitsForCorutines.dameEspera(10);
        Cerrar();
    }
    /// <summary>
    /// The rank-up title gets the current rank in place of every capital N.
    /// </summary>
    IEnumerator SubirXpRango()
    {

        tituloRango.text = LanguageManager.instance.DameTexto("#RangoObtenido", tituloRango,false,false);
        tituloRango.text = tituloRango.text.Replace("N", Progreso.PlayerProgreso.instance.GetRango().ToString());

        bool end = false;
        // Each pass shows the bar for the current rank. If the bar fills, the rank goes up and the
        // loop waits on enSubirRango for the player, then shows the next rank. It ends when a bar
        // is not full or the demo cap is reached.
        while (!end)
        {
            // Waiting here one frame at a time keeps the rank-up card on screen until the accept
            // button or CerrarSubirRango clears the flag.
            if (enSubirRango)
            {
                yield return null;
                continue;
            }

            // The start of every pass locks input, hides the top bar, empties the bar, hides the
            // rank-up animation and hides the buttons.
            m_ControladorMenu.bloquearBotones = true;
            m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);
            barraNivel.fillAmount = 0.0f;
            animSubirRango.gameObject.SetActive(false);

            if (Config.plataforma == GameManager.PlataformaJuego.Ios)
            {
                botonesDobleMobile.SetActive(false);

            }
            else
            {
                botonesStandard.SetActive(false);
            }


            float minExp = Progreso.PlayerProgreso.instance.GetExperienciaMinimaDelRango();
            float maxExp = Progreso.PlayerProgreso.instance.GetExperienciaMaximaParaSiguienteRango();
            float actualExp = Progreso.PlayerProgreso.instance.GetExperienciaRango();
            int minIndex = Progreso.PlayerProgreso.instance.GetRango();
            int maxIndex = minIndex + 1;

            // Icon tier by rank: below 100 uses sprite 0, 100 to 199 uses sprite 1, and 200 or
            // more uses sprite 2. For example, rank 99 shows icon 0 as its minimum and icon 1 for
            // its next rank, 100.
            if (minIndex >= 200)
            {
                iconoRangoMin.sprite = m_ControladorMenu.imagenesRangos[2];

            }
            else if(minIndex >= 100)
            {
                iconoRangoMin.sprite = m_ControladorMenu.imagenesRangos[1];
            }
            else
            {
                iconoRangoMin.sprite = m_ControladorMenu.imagenesRangos[0];
            }

            if (maxIndex >= 200)
            {
                iconoRangoMax.sprite = m_ControladorMenu.imagenesRangos[2];

            }
            else if(maxIndex >= 100)
            {
                iconoRangoMax.sprite = m_ControladorMenu.imagenesRangos[1];
            }
            else
            {
                iconoRangoMax.sprite = m_ControladorMenu.imagenesRangos[0];
            }

            // The rank-up animation shows the icon of the rank being reached.
            iconoRangoAnimacion.sprite = iconoRangoMax.sprite;
            minXpText.text = minExp.ToString();
            maxXpText.text = maxExp.ToString();
            actualXpText.text = actualExp.ToString();
            // Three-digit ranks lose their hundreds digit, so the label fits the tier's two-digit
            // numbering. For example, 154 has first digit 1, so 154 - 100 = 54. Values below 10
            // get a leading zero, so 205 becomes 5 and shows as "05".
            if(minIndex.ToString().Length > 2)
            {
                int aux = 0;
                int.TryParse(minIndex.ToString().Substring(0, 1), out aux);
                minIndex -= (aux * 100);
            }
            if (minIndex < 10)
            {
                minRangoText.text = "0" + minIndex.ToString();
            }
            else
            {
                minRangoText.text = minIndex.ToString();
            }
            if (maxIndex.ToString().Length > 2)
            {
                int aux = 0;
                int.TryParse(maxIndex.ToString().Substring(0, 1), out aux);
                maxIndex -= (aux * 100);
            }
            if (maxIndex < 10)
            {
                maxRangoText.text = "0" + maxIndex.ToString();
            }
            else
            {
                maxRangoText.text = maxIndex.ToString();
            }
            // The new-rank card shows the same label as the next rank.
            cartaNuevoRangoText.text = maxRangoText.text;


            bool heAlcanzadoElTope = false;
            // In the Demo build, ranks above 4 skip both the bar animation and any further
            // rank-up.
            if (Config.monetizacion == Config.Monetizacion.Demo)
            {
                if (Progreso.PlayerProgreso.instance.GetRango() > 4)
                {
                    heAlcanzadoElTope = true;
                }
            }

            // media is the fraction of the rank's experience range already earned, capped at 1.
            // For example, min 1000, max 2000, current 1500 gives 0.5, while current 2300 gives
            // 1.3, which is capped to 1.
            float media = (actualExp - minExp) / (maxExp - minExp);
            if (media > 1)
            {
                media = 1;
            }

            if (!heAlcanzadoElTope)
            {
                yield return WaitsForCorutines.dameEspera(0.5f);
                float cont = 0;
                float speedAnim = 1;
                // cont grows by deltaTime at speed 1, so the bar fills from 0 to media in about
                // one second.
                while (cont < 1f)
                {
                    cont += Time.deltaTime * speedAnim;
                    float a = Mathf.Lerp(0.0f, media, cont);
                    barraNivel.fillAmount = a;
                    yield return null;
                }



            }

            yield return WaitsForCorutines.dameEspera(0.3f);
            // A rank-up happens only when the bar is full. The rank is raised and saved, and the
            // card animation plays. enSubirRango is set so the next pass waits, and the close
            // button is rewired to CerrarSubirRango. Input is then unlocked.
            if ((media == 1) && !heAlcanzadoElTope)
            {

                Progreso.PlayerProgreso.instance.SetRango(Progreso.PlayerProgreso.instance.GetRango() + 1);
                tituloRango.text = LanguageManager.instance.DameTexto("#RangoObtenido", tituloRango, false, false);
                tituloRango.text = tituloRango.text.Replace("N", Progreso.PlayerProgreso.instance.GetRango().ToString());
                animSubirRango.gameObject.SetActive(true);
                animSubirRango.Play();



                enSubirRango = true;
                yield return WaitsForCorutines.dameEspera(0.5f);

                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(CerrarSubirRango);
                if (Config.plataforma == GameManager.PlataformaJuego.Ios)
                {
                    botonesDobleMobile.SetActive(true);

                }
                else
                {
                    botonesStandard.SetActive(true);
                }

                m_ControladorMenu.bloquearBotones = false;
                m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.TodosLosBotones);
            }
            else
            {
                yield return WaitsForCorutines.dameEspera(0.5f);
                // On the final pass, the close button goes back to Cerrar, the rank button in the
                // top bar is refreshed, input is unlocked and the loop ends.
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(Cerrar);
                if (Config.plataforma == GameManager.PlataformaJuego.Ios)
                {
                    botonesDobleMobile.SetActive(true);

                }
                else
                {
                    botonesStandard.SetActive(true);
                }
                m_ControladorMenu.barraSuperior.AcualizarEstadoBotonRango();
                m_ControladorMenu.bloquearBotones = false;
                m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.TodosLosBotones);
                end = true;
            }
        }
    }
    /// <summary>
    /// Clearing the flag lets SubirXpRango move on to the next rank's bar.
    /// </summary>
    void CerrarSubirRango()
    {
        enSubirRango = false;
    }
    /// <summary>
    /// Se encarga de mostrar correctamente el mensaje demo que sale al entrar, cada 3 victorias o cuando se consigue una promocion
    /// </summary>
    /// <param name="inicio"></param>
    /// <param name="numVictorias"></param>
    /// <param name="mensajeConsegido"></param>
    /// <param name="code"></param>
    public void SetMensajePopUpDemo(bool inicio, int numVictorias = 0, bool mensajeConsegido = false, string code = null)
    {
        // Only Demo and Premium builds show this message; any other monetization mode does
        // nothing.
        if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Premium)
        {
            // Unlike SetMensajePopUp, this method does not call ApagarTodosLosElementos. It hides
            // a fixed subset, then shows the happy face and the standard buttons.
            textoMensaje.gameObject.SetActive(false);
            tituloMensaje.gameObject.SetActive(false);
            textoMensajeDemo.gameObject.SetActive(true);
            tituloMensajeDemo.gameObject.SetActive(true);


            spriteChicaFeliz.SetActive(false);
            spriteChicaTriste.SetActive(false);
            spriteChicaSaludo.SetActive(false);
            spriteChicaDrift.SetActive(false);
            spriteChicaFusiones.SetActive(false);
            botonesResetProgress.SetActive(false);
            botonesStandard.SetActive(false);
            botonUpgrade.SetActive(false);
            botonesConfirmarCompra.SetActive(false);
            botonesRevancha.SetActive(false);
            botonesVerison.SetActive(false);
            botonesNoticia.SetActive(false);
            botonesComprarFusiones.SetActive(false);
            botonesAceptarInfoFusiones.SetActive(false);
            botonesAceptarInfoOnline.SetActive(false);
            botonesAceptarPromo.SetActive(false);
            botonesComprarJuego.SetActive(false);
            objetoTutorialLevantarMano.SetActive(false);
            objetoTutorialLevantarManoNoVR.SetActive(false);

            spriteChicaFeliz.SetActive(true);
            botonesStandard.SetActive(true);
            AnimacionDeEntrada();
            // The close button goes through AccionBotonAceptarStandard. Because enPromocion is
            // set, accepting hides the popup, shows the top bar and sets the menu step to 3.
            m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
            m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(AccionBotonAceptarStandard);

            enPromocion = true;

            // In the promotion-won case, Demo swaps the standard buttons for the promo-accept
            // button after 3 seconds. Premium appends the server's promo code to the text and
            // saves it in PlayerPrefs. Both return early, so the demo title and body below are
            // never filled.
            if (mensajeConsegido)
            {
                textoMensaje.gameObject.SetActive(true);
                textoMensajeDemo.gameObject.SetActive(false);
                tituloMensajeDemo.gameObject.SetActive(false);
                if (Config.monetizacion == Config.Monetizacion.Demo)
                {
                    textoMensaje.text = LanguageManager.instance.DameTexto("#mensajeDemoEventoVersionDemoConseguido", textoMensaje, false, true);
                    botonesStandard.SetActive(false);
                    botonesAceptarPromo.SetActive(true);
                    StartCoroutine(SalirBotonEnXTiempo(3, ControladorMensajePopUp.TiposMensaje.MensajeDemo, botonesAceptarPromo));
                    return;
                }
                else
                {
                    textoMensaje.text = LanguageManager.instance.DameTexto("#mensajeDemoEventoVersoinPremiumConseguido", textoMensaje, false, true) + m_ControladorMenu.controlInfoServidor.infoPromoCode;
                    PlayerPrefs.SetString("PromoCodePromocionDemo", m_ControladorMenu.controlInfoServidor.infoPromoCode);
                    StartCoroutine(SalirBotonEnXTiempo(3, ControladorMensajePopUp.TiposMensaje.MensajeDemo, botonesStandard));
                    return;
                }
            }
            else if (inicio)
            {
                tituloMensajeDemo.text = LanguageManager.instance.DameTexto("#mensajeDemoEventoTituloEntrada", textoMensaje, false, true);
            }
            else
            {
                
                // The victory count goes between the first two '&' parts. For example, "You won &
                // races" with 3 gives "You won 3 races". The text needs at least one '&', or [1]
                // throws.
                string msg = LanguageManager.instance.DameTexto("#mensajeDemoEventoTituloNumVictorias", textoMensaje, false, true);
                tituloMensajeDemo.text = msg.Split('&')[0] + numVictorias + msg.Split('&')[1];
              
            }
            if (Config.monetizacion == Config.Monetizacion.Demo)
            {
                textoMensajeDemo.text = LanguageManager.instance.DameTexto("#mensajeDemoEventoVersionDemo", textoMensaje, false, true);
            }
            else
            {
                textoMensajeDemo.text = LanguageManager.instance.DameTexto("#mensajeDemoEventoVersoinPremium", textoMensaje, false, true);
            }

            // With key-based menu input, PonerBotonFocoCorrecto later moves focus onto the first
            // standard button.
            if (Config.inputMenu == Config.InputEnMenu.Teclas)
            {
                StartCoroutine(PonerBotonFocoCorrecto());
            }
        }
    }
    IEnumerator PonerBotonFocoCorrecto()
    {
        // After 0.5, focus goes to child 0 of the standard group, which must carry a
        // BotonOvaloGenerico.
        yield return WaitsForCorutines.dameEspera(0.5f);
        m_ControladorBotones.SetBotonActivo(botonesStandard.transform.GetChild(0).GetComponent<BotonOvaloGenerico>(), false);
    }
    IEnumerator SalirBotonEnXTiempo(float tiempo, ControladorMensajePopUp.TiposMensaje tipo, GameObject boton)
    {
        // Once the wait ends, a persistent flag is stored for the drift or fusion tutorial only.
        // Then the given button group appears. If the object is deactivated first, Unity stops the
        // coroutine, so neither step happens.
        yield return WaitsForCorutines.dameEspera(tiempo);
        if (tipo == ControladorMensajePopUp.TiposMensaje.TutorialDerrape)
        {
            PersistentDataManager.SetInt("PantallaTutorialEnMenuDerrapev2", 1);
        }
        else if (tipo == ControladorMensajePopUp.TiposMensaje.TutorialFusiones)
        {
            PersistentDataManager.SetInt("PantallaTutorialEnMenuFusiones", 1);
        }
        boton.SetActive(true);
    }
    /// <summary>
    /// Te lleva a la ventana de taller para mejorar el coche
    /// </summary>
    public void IrATallerAUpgratear()
    {
        // prevBoton is cleared before moving to the workshop. With Teclas input, the workshop is
        // told to focus its upgrade section.
        m_ControladorBotones.prevBoton = null;
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.Taller);
        if (Config.inputMenu == Config.InputEnMenu.Teclas)
            m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>().subirAlUpdate = true;
        AnimacionDeSalida();
    }
    /// <summary>
    /// Accion intermedia para cerrar, si esta en subidaDeRAngo, ponemos esta en false, si esta en promocion, lo cambiamos a false y cerramos la tranqui.
    /// Si esta en el tutorial ira al circuito correspondiente, si no cierra la pantalla y vuelve al boton anterior
    /// </summary>
    public void AccionBotonAceptarStandard()
    {
        // The checks run in a fixed order: rank-up wait, promotion, then rank screen, then
        // tutorial. Each earlier one decides the result first. During a rank-up, accept only
        // releases SubirXpRango's wait.
        if (enSubirRango)
        {
            enSubirRango = false;
            return;
        }
        if (enPromocion)
        {
            enPromocion = false;
            if (m_ControladorMenu)
            {
                m_ControladorMenu = transform.root.GetComponent<ControladorMenu>();
            }
            m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
            gameObject.SetActive(false);
            // Sets the menu step to 3 after hiding the popup and showing the top bar again.
            m_ControladorMenu.paso = 3;
            return;
        }

        if (m_ControladorMenu.pantallasMenu[0].GetComponent<ControladorMenuPrincipal>().cuatroTercios)
        {
            // Resets the 4:3 offset on the same child that ExperienciaRango re-pivots.
            transform.GetChild(1).GetChild(0).localPosition = new Vector3(0,-67,0);            
        }
        // There is no return here, so execution continues to the checks below. Because the object
        // is already inactive, AnimacionDeSalida in the final branch does nothing, but focus is
        // still restored.
        if (seguirStart)
        {
            seguirStart = false;
            if (m_ControladorMenu)
            {
                m_ControladorMenu = transform.root.GetComponent<ControladorMenu>();
            }
            m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
            subidaDeNivel.SetActive(false);
            gameObject.SetActive(false);
            m_ControladorMenu.paso = 2;
        }
        if (enNoPsPlus)
        {
            enNoPsPlus = false;
        }
        // Tutorial accept is ignored until the delayed buttons are visible. Offline races turn off
        // the menu UI camera and load the "Inicio" scene. Online and quick races start from their
        // screen if it is active; otherwise the popup closes.
        if (esTutorialDerrape)
        {
            if (!botonesStandard.activeInHierarchy)
                return;
            switch (Config.modoDeJuego)
            {
                case Config.ModosDeJuego.carreraOffline:
                    ManagerMenu.instance.camaraMenuUI.enabled = false;
                    LoadingCamera.instance.CargarEscena("Inicio", true);
                    break;
                case Config.ModosDeJuego.carreraOnline:
                    if (m_Multiplaller.gameObject.activeInHierarchy)
                    {
                        m_Multiplaller.EmpezarDesdeTutorialDerrape();
                        return;
                    }
                    else
                    {
                        Cerrar();
                        return;
                    }
                case Config.ModosDeJuego.carreraRapida:
                    if (m_CarreraRapida.gameObject.activeInHierarchy)
                    {
                        m_CarreraRapida.EmpezarDesdeTutorialDerrape();
                        return;
                    }
                    else
                    {
                        Cerrar(); //Intento forzar el cierre
                        return;
                    }
                default:
                    break;
            }

        }
        else
        {
            // For a normal close, the exit animation plays and focus is restored. The main screen
            // is then toggled off and on, so Unity runs its OnDisable and OnEnable again.
            AnimacionDeSalida();
            if (Config.inputMenu == Config.InputEnMenu.Teclas)
            {
                m_ControladorBotones.SetBotonActivo(botonAnteriorAEntrar, true);
                m_ControladorBotones.pantallaActual = pantallaAnterior;
            }
            if (m_ControladorMenu.pantallasMenu[0].activeInHierarchy)
            {
                m_ControladorMenu.pantallasMenu[0].SetActive(false);
                m_ControladorMenu.pantallasMenu[0].SetActive(true);
            }
        }
    }
    /// <summary>
    /// Seteamos todos los campos a false, por si los tenemos que volver a utilizar
    /// </summary>
    void ApagarTodosLosElementos()
    {
        textoMensaje.gameObject.SetActive(false);
        tituloMensaje.gameObject.SetActive(false);
        textoMensajeDemo.gameObject.SetActive(false);
        tituloMensajeDemo.gameObject.SetActive(false);

        textoInfo.gameObject.SetActive(false);
        tituloInfo.gameObject.SetActive(false);

        spriteChicaFeliz.SetActive(false);
        spriteChicaTriste.SetActive(false);
        spriteChicaSaludo.SetActive(false);
        spriteChicaDrift.SetActive(false);
        spriteChicaFusiones.SetActive(false);
        botonesResetProgress.SetActive(false);
        botonesStandard.SetActive(false);
        botonUpgrade.SetActive(false);
        botonesConfirmarCompra.SetActive(false);
        botonesRevancha.SetActive(false);
        botonesVerison.SetActive(false);
        botonesNoticia.SetActive(false);
        botonesComprarFusiones.SetActive(false);
        botonesAceptarInfoFusiones.SetActive(false);
        botonesAceptarInfoOnline.SetActive(false);
        botonesAceptarPromo.SetActive(false);
        botonesComprarJuego.SetActive(false);
        botonesMasInfo.SetActive(false);
        botonesMultiYInfo.SetActive(false);
        botonesRedireccionarOnline.SetActive(false);
        objetoTutorialLevantarMano.SetActive(false);
        objetoTutorialLevantarManoNoVR.SetActive(false);
        subidaDeNivel.SetActive(false);
        panelInformacion.SetActive(false);

        panelSerPro.SetActive(false);
        botonSerPro.SetActive(false);

        botonesProbarCoche.SetActive(false);
        botonesDobleMobile.SetActive(false);

        botonesAceptarMicro.SetActive(false);
    }

    /// <summary>
    /// Cerramos la pantalla de los Pop UP
    /// </summary>
    public void Cerrar()
    {
        // Undoes the 4:3 offset applied to the rank panel's child.
        if (m_ControladorMenu.pantallasMenu[0].GetComponent<ControladorMenuPrincipal>().cuatroTercios)
        {
            transform.GetChild(1).GetChild(0).localPosition = new Vector3(0, -67, 0);
        }
        // AnimPantalla hides the elements only after the clip's length, so the activeInHierarchy
        // checks below still see the buttons of the message being closed.
        AnimacionDeSalida();
        // Closing the rematch prompt sets the menu step to 4 and clears the stored rematch race
        // id.
        if (botonesRevancha.activeInHierarchy)
        {
            m_ControladorMenu.paso = 4;
            Progreso.PlayerProgreso.instance.nombreIDDeCarreraRevanchaOnline = "";
            return;
        }
        // If the update buttons are showing, closing counts as cancelling the update, which may
        // show the pending news.
        if (botonesVerison.activeInHierarchy)
        {
            AceptarCancelarActualizacion(false);
            return;
        }
        // With key input, focus returns to the button captured in OnEnable. The top bar's close
        // button is then rebound to whichever menu screen is open.
        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            m_ControladorBotones.SetBotonActivo(botonAnteriorAEntrar, true);
            m_ControladorBotones.pantallaActual = pantallaAnterior;

            // In the workshop, the first active child among 0 to 3 of its child 1 picks the
            // handler: menu, drifts, horns or helmets. If child 1 is inactive, the general
            // workshop handler is used.
            if (m_ControladorMenu.pantallasMenu[7].activeInHierarchy)
            {
                if (m_ControladorMenu.pantallasMenu[7].transform.GetChild(1).gameObject.activeInHierarchy)
                {
                    Transform aux = m_ControladorMenu.pantallasMenu[7].transform.GetChild(1);
                    if (aux.GetChild(0).gameObject.activeInHierarchy)
                    {
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>().AccionBotonCerrarMenuTaller);
                    }
                    else if (aux.GetChild(1).gameObject.activeInHierarchy)
                    {
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>().AccionBotonCerrarPanelDerrapes);
                    }
                    else if (aux.GetChild(2).gameObject.activeInHierarchy)
                    {
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>().AccionBotonCerrarPanelClaxons);
                    }
                    else if (aux.GetChild(3).gameObject.activeInHierarchy)
                    {
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                        m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>().AccionBotonCerrarPanelCascos);
                    }
                }
                else
                {
                    m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                    m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>().AccionBotonCerrarMenuTaller);
                }
            }
            // If several screens are active, each later check replaces the listener, so the last
            // active one among 7, 5, 4 and 3 wins.
            if (m_ControladorMenu.pantallasMenu[5].activeInHierarchy)
            {
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[5].GetComponent<ControladorMenuProgresoOnline>().AccionCerrarPantallaConAmigos);
            }
            if (m_ControladorMenu.pantallasMenu[4].activeInHierarchy)
            {
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[4].GetComponent<ControladorMenuProgresoOffline>().AccionCerrarSeleccionCircuitos);
            }
            if (m_ControladorMenu.pantallasMenu[3].activeInHierarchy)
            {
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[3].GetComponent<ControladorMenuMisionesRewards>().AccionBotonCerrarPantallaRewards);
            }
        }
        else
        {
            // Without key input, no focus is restored, and the workshop always gets its general
            // close handler regardless of which sub-panel is open.
            if (m_ControladorMenu.pantallasMenu[7].activeInHierarchy)
            {
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>().AccionBotonCerrarMenuTaller);
            }
            if (m_ControladorMenu.pantallasMenu[5].activeInHierarchy)
            {
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[5].GetComponent<ControladorMenuProgresoOnline>().AccionCerrarPantallaConAmigos);
            }
            if (m_ControladorMenu.pantallasMenu[4].activeInHierarchy)
            {
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[4].GetComponent<ControladorMenuProgresoOffline>().AccionCerrarSeleccionCircuitos);
            }
            if (m_ControladorMenu.pantallasMenu[3].activeInHierarchy)
            {
                m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
                m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(m_ControladorMenu.pantallasMenu[3].GetComponent<ControladorMenuMisionesRewards>().AccionBotonCerrarPantallaRewards);
            }
        }
    }

    /// <summary>
    /// En caso de que tengamos una noticia despues de actualizacion y pulsemos cancelar, nos muestra la noticia antes de mostrar la pantalla de inicio
    /// </summary>
    public void CancelarActualizacion()
    {

        // Pending news replaces the update message in the same popup and is cleared, so it shows
        // once. With no news, the popup closes and the menu step becomes 6.
        if (tengoNoticiaDespuesDeActualizacion.Length > 0)
        {
            SetMensajePopUp(ControladorMensajePopUp.TiposMensaje.Noticia, tengoNoticiaDespuesDeActualizacion);
            tengoNoticiaDespuesDeActualizacion = "";
        }
        else
        {
            AnimacionDeSalida();
            m_ControladorMenu.paso = 6;
        }
    }
    /// <summary>
    /// Aceptar o cancelar si te aseguras que no tienes la nueva actualización y quieres iniciar el juego igualmente
    /// </summary>
    /// <param name="aceptar"></param>
    public void AceptarCancelarActualizacion(bool aceptar)
    {
        // Accepting quits the application. Cancelling continues into the game through
        // CancelarActualizacion.
        if (aceptar)
        {
            Application.Quit();
        }
        else
        {
            CancelarActualizacion();
        }
    }

    /// <summary>
    /// Acepar cancelar noticia, si abrimos la URL cerramos pantalla y vamos a la principal
    /// </summary>
    /// <param name="abrirURL"></param>
    public void AccionBotonNoticia(bool abrirURL)
    {
        // The URL comes from the third field of the last '~' news message. Either way the popup
        // closes and the menu step becomes 6.
        if (abrirURL)
        {
            Application.OpenURL(urlNoticia);
        }
        AnimacionDeSalida();
        m_ControladorMenu.paso = 6;
    }
    /// <summary>
    /// Botón para cambiar a pantalla de Informacion
    /// </summary>
    public void AccionBotonMasInfo()
    {
        SetMensajePopUp(ControladorMensajePopUp.TiposMensaje.MasInformacion);
    }
    /// <summary>
    /// Volver al mensaje anterior si es el de sin dinero, si no cerramos
    /// </summary>
    public void VolverMensajeAnterior()
    {
        // Only the no-money message is reopened. For example, SinDinero followed by MensajeDemo
        // returns to SinDinero, while any other earlier kind just closes.
        if (mensajeAnterior != TiposMensaje.SinDinero)
        {
            Cerrar();
        }
        else
        {
            SetMensajePopUp(mensajeAnterior);
        }
    }

    public void AccionBotonSalir()
    {
        StartCoroutine(QuitarJuego());
    }

    /// <summary>
    /// Data is saved first and the screen goes black. The coroutine then polls the saving flag
    /// every 0.2 and quits only after saving finishes.
    /// </summary>
    IEnumerator QuitarJuego()
    {
        PersistentDataManager.SaveData(true);
        yield return LoadingCamera.instance.ActivarPantallaNegraSync();
        while (PersistentDataManager.guardando)
        {
            yield return WaitsForCorutines.dameEspera(0.2f);
        }
        Application.Quit();
    }
    /// <summary>
    /// Comprar algo del taller pero te lo confirman previamente
    /// </summary>
    /// <param name="confirmar"></param>
    public void AccionBotonConfirmarCompra(bool confirmar)
    {
        // On confirm, the workshop method for the stored tab is called; a value outside 1 to 4
        // buys nothing. Both answers close the popup.
        ControladorMenuTaller aux = m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>();
        if (confirmar)
        {
            if (valorAuxiliar == 1) // Coches
            {
                aux.ConfirmacionDeCompraAccesorio();
            }
            else if (valorAuxiliar == 2) // Claxons
            {
                aux.ConfirmacionDeCompraClaxon();
            }
            else if(valorAuxiliar == 3) // Derrapes
            {
                aux.ConfirmacionDeCompraDerrape();
            }
            else if (valorAuxiliar == 4) // Cascos
            {
                aux.ConfirmacionDeCompraCasco();
            }
            Cerrar();
        }
        else
        {
            Cerrar();
        }
        // This runs after Cerrar because Cerrar rebinds the top bar's close button. Rebinding here
        // leaves it on the handler for the tab the purchase came from.
        if (valorAuxiliar == 1) // Coches
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(aux.AccionBotonCerrarMenuTaller);
        }
        else if (valorAuxiliar == 2) // Claxons
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(aux.AccionBotonCerrarPanelClaxons);
        }
        else if (valorAuxiliar == 3) // Derrapes
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(aux.AccionBotonCerrarPanelDerrapes);
        }
        else if (valorAuxiliar == 4) //Cascos
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(aux.AccionBotonCerrarPanelCascos);
        }
    }
    /// <summary>
    /// Boton para la revancha online
    /// </summary>
    /// <param name="estado"></param>
    public void AccionBotonRevancha(bool estado)
    {
        // While a rematch coroutine is running, further presses are ignored. Answering stops the
        // automatic close.
        if (corRevancha != null)
        { return;  }
        if(esperaCierreBotonRevancha != null)
        {
            StopCoroutine(esperaCierreBotonRevancha);
        }
        if (estado)
        {
            // A yes answer starts the rematch coroutine for the current online mode. Any other
            // mode, or a no answer, just closes.
            switch (Config.modoDeCarreraOnline)
            {
                case Config.TipoDeCarreraOnline.EventoOnline:
                    corRevancha = StartCoroutine(RevanchaCarreraEventoOnline());
                    break;
                case Config.TipoDeCarreraOnline.CarreraRapidaOnline:
                    corRevancha = StartCoroutine(RevanchaCarreraRapidaOnline());
                    break;

                default:
                    Cerrar();
                    break;
            }
            
        }
        else
        {
            Cerrar();
        }
    }

    public void AccionBotonIrAlOnline()
    {
        // The popup is closed before the menu switches to the online mode.
        Cerrar();
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.ModoOnline);
    }
    /// <summary>
    /// Configura los parámetros para comenzar un evento online
    /// </summary>
    void IniciarEvento()
    {
       

        // Sets up an online event: PUN version 2, AI difficulty 15, laps -1 for all four race
        // slots, 7 AIs and 8 players to start. The current race slot is numeroActualDeCarrera - 1.
        // Its event car is a random name from cochesPermitidos, which Enum.Parse requires to be a
        // Coches member, or it throws.
        PhotonNetwork.AplicarVersionPUN(2);
        int dificultad = 15;
        Config.dificultadIA = dificultad;
        for (int i = 0; i < 4; i++)
        {
            Config.numeroVueltas[i] = -1;
        }
        Config.cantidadDeIAs = 7;
        int numRandom = UnityEngine.Random.Range(0, Config.cochesPermitidos[Config.numeroActualDeCarrera - 1].Length);
        Config.cocheEvento[Config.numeroActualDeCarrera - 1] = (int)Enum.Parse(typeof(Coches), Config.cochesPermitidos[Config.numeroActualDeCarrera - 1][numRandom]);
        Config.modoEventoOnline = true;
        Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
        Config.kJugadoresParaComenzarPartida = 8;
        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;
    }
    /// <summary>
    /// Corrutina que se encarga de dar el Revanchaazo a un evento online acabado
    /// </summary>
    /// <returns></returns>
    IEnumerator RevanchaCarreraEventoOnline()
    {
        Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.EventoOnline;
        ControlInfoServidor infoServidor = m_ControladorMenu.transform.GetComponent<ControlInfoServidor>();
        // Keeps calling Desconectarse while the state is Connected or Connecting, and polls every
        // frame until Photon reports Disconnected.
        while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            if (PhotonNetwork.connectionState == ConnectionState.Connected || PhotonNetwork.connectionState == ConnectionState.Connecting)
            {
                PhotonNetwork.Desconectarse();
            }
            yield return null;
        }
        yield return infoServidor.CorrutinaPedirInfoServidor();
        // With no events, or a first event without a name, corRevancha is cleared first. That lets
        // AccionBotonRevancha(false) run and close the popup.
        if (infoServidor.infoServidor.eventosActuales == null || infoServidor.infoServidor.eventosActuales.Length <= 0 || infoServidor.infoServidor.eventosActuales[0].nombreEvento == null)
        {
            corRevancha = null;
            AccionBotonRevancha(false);
            yield break;
        }


        infoServidor.IniciarPartidaEvento();
        infoServidor.JugadorEntrandoEnEventoDiario();
        // AI difficulty follows rank: up to 10 is normal (1), up to 20 is hard (2), and above is
        // professional (3). For example, rank 15 gives hard. The value is also saved as
        // valorInicialDificultad.
        if (Progreso.PlayerProgreso.instance.GetRango() <= 10)
        {
            Config.dificultadIA = Config.DIFICULTAD_NORMAl;
            Progreso.PlayerProgreso.instance.dificultadActual = 1;
        }
        else if (Progreso.PlayerProgreso.instance.GetRango() <= 20)
        {
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
            Progreso.PlayerProgreso.instance.dificultadActual = 2;
        }
        else
        {
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            Progreso.PlayerProgreso.instance.dificultadActual = 3;
        }
        PersistentDataManager.SetFloat("valorInicialDificultad", Config.dificultadIA);
        infoServidor.JugadorEntrandoEnEventoDiario();
        Progreso.PlayerProgreso.instance.ultimoModoJugado = ControladorMenu.EstadosMenu.ModoOnline;
        // The player's car level comes from the stored CochePersonal, turned into a car name and
        // then a car number.
        Config.porcentajeMejoraDeCochePlayer = Progreso.PlayerProgreso.instance.NivelDelCoche(Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));
        // After the screen goes black, the GameManager and ManagerSonidos instances are destroyed
        // before "Inicio" is loaded.
        LoadingCamera.instance.ActivarCamaraNegraAsync();
        if (GameManager.instance)
        {
            Destroy(GameManager.instance.gameObject);
        }
        if (ManagerSonidos.instance)
        {
            Destroy(ManagerSonidos.instance.gameObject);
        }
        LoadingCamera.instance.CargarEscena("Inicio", false);

    }
    /// <summary>
    /// Corrutina que se encarga de dar el Revanchaazo a una carrera rápida online acabada
    /// </summary>
    /// <returns></returns>
    IEnumerator RevanchaCarreraRapidaOnline()
    {
        // Polls every 0.1 for a Disconnected state. Finding Connected or Connecting, or passing
        // more than 10 polls, closes the popup and clears corRevancha instead of starting the
        // race.
        while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            if (ticks > 10 || PhotonNetwork.connectionState == ConnectionState.Connected || PhotonNetwork.connectionState == ConnectionState.Connecting)
            {
                Cerrar();
                corRevancha = null;
                yield break;
            }
            yield return WaitsForCorutines.dameEspera(0.1f);
            ticks++;
        }
        List<Powerup.TipoPowerup> aux = new List<Powerup.TipoPowerup>();
        // The race allows power-ups 0 to 8, which is nine TipoPowerup values, and enables fusions
        // for the current slot.
        for (int i = 0; i < 9; i++)
        {
            aux.Add((Powerup.TipoPowerup)i);
        }
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[aux.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = aux.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;

        PhotonNetwork.AplicarVersionPUN(1);
        Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
        Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraRapidaOnline;
        // Random.Range with ints excludes the upper bound, so the + 1 makes circuit numbers 1 to
        // numeroDeCircuitos possible.
        int numAleatorio = UnityEngine.Random.Range(1, Progreso.PlayerProgreso.instance.numeroDeCircuitos + 1);
        Config.circuito[Config.numeroActualDeCarrera - 1] = Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero(numAleatorio);
        Config.cantidadDeIAs = 7;
        Config.kJugadoresParaComenzarPartida = 8;
        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;

        for (int i = 0; i < 4; i++)
        {
            Config.numeroVueltas[i] = -1;
        }
        if (Progreso.PlayerProgreso.instance.GetRango() <= 10)
        {
            Config.dificultadIA = Config.DIFICULTAD_NORMAl;
            Progreso.PlayerProgreso.instance.dificultadActual = 1;
        }
        else if (Progreso.PlayerProgreso.instance.GetRango() <= 20)
        {
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
            Progreso.PlayerProgreso.instance.dificultadActual = 2;
        }
        else
        {
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            Progreso.PlayerProgreso.instance.dificultadActual = 3;
        }
        PersistentDataManager.SetFloat("valorInicialDificultad", Config.dificultadIA);

        m_ControladorMenu.transform.GetComponent<ControlInfoServidor>().JugadorEntrandoEnCarreraRapida();
        Progreso.PlayerProgreso.instance.ultimoModoJugado = ControladorMenu.EstadosMenu.ModoOnline;
        Config.porcentajeMejoraDeCochePlayer = Progreso.PlayerProgreso.instance.NivelDelCoche(Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));

        LoadingCamera.instance.ActivarCamaraNegraAsync();
        if (GameManager.instance)
        {
            Destroy(GameManager.instance.gameObject);
        }
        if (ManagerSonidos.instance)
        {
            Destroy(ManagerSonidos.instance.gameObject);
        }
        m_ControladorMenu.transform.GetComponent<ControlInfoServidor>().JugadorEntrandoEnCarreraRapida();
        LoadingCamera.instance.CargarEscena("Inicio", false);
    }
    /// <summary>
    /// Boton para cerrar la confirmacion del taller y nos volvemos a la tranqui
    /// </summary>
    void CerrarConfirmacion()
    {
        // Closes first, then points the close button back at the tab the confirmation came from,
        // since Cerrar may have bound another workshop handler.
        ControladorMenuTaller aux = m_ControladorMenu.pantallasMenu[7].GetComponent<ControladorMenuTaller>();
        Cerrar();
        if (valorAuxiliar == 1) // Coches
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(aux.AccionBotonCerrarMenuTaller);
        }
        else if (valorAuxiliar == 2) // Claxons
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(aux.AccionBotonCerrarPanelClaxons);
        }
        else if (valorAuxiliar == 3) // Derrapes
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(aux.AccionBotonCerrarPanelDerrapes);
        }
    }
    /// <summary>
    /// Desactivar el mensaje POP UP si nos vamos de la pantalla principal
    /// </summary>
    private void OnDisable()
    {
        // These groups are turned off whenever the object is disabled, so they are hidden again
        // next time it opens.
        botonReset.SetActive(false);
        botonStandar.SetActive(false);
        botonUpgrade.SetActive(false);
        botonesSalir.SetActive(false);
        botonesConfirmarCompra.SetActive(false);
        botonesRevancha.SetActive(false);
    }



    /// <summary>
    /// Animacion de salida de la pantalla
    /// </summary>
    void AnimacionDeSalida()
    {
        // Unity cannot start a coroutine on an inactive object, so the exit animation is skipped
        // when the popup is already hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(AnimPantalla(false));
        }
    }

    /// <summary>
    /// Animacion de entrada a la pantalla
    /// </summary>
    void AnimacionDeEntrada()
    {
        StartCoroutine(AnimPantalla(true));
    }

    /// <summary>
    /// Corrutina que se encarga de animar la entrada o la salida de la pantalla
    /// </summary>
    /// <param name="entrar"></param>
    /// <returns></returns>
    IEnumerator AnimPantalla(bool entrar)
    {
        // Input stays locked for the whole animation. An entry or exit first waits for any exit
        // still running.
        m_ControladorMenu.bloquearBotones = true;

        while (saliendo)
        {
            yield return null;
        }
        ManagerMenu.instance.haciendoAnimacion = true;
        if (!entrar)
        {
            saliendo = true;
        }

        AnimationClip clip;
        if (entrar)
            clip = clipEntrada;
        else
            clip = clipSalida;

        anim.clip = clip;
        anim.Play();

        // The wait uses the clip's length. Only an exit then hides every element and deactivates
        // the object.
        yield return new WaitForSeconds(anim.clip.length);
        ManagerMenu.instance.haciendoAnimacion = false;
        m_ControladorMenu.bloquearBotones = false;

        if (!entrar)
        {
            saliendo = false;
            ApagarTodosLosElementos();
            gameObject.SetActive(false);
            anim.Play();
            yield return null;
            anim.Stop();
        }
    }
    /// <summary>
    /// Abre la tienda para comprar el juego y cierra la pantalla
    /// </summary>
    public void AccionBotonComprarJuego()
    {
        // Outside Oculus, non-VR builds open the store page in the browser. VR builds initialise
        // Steamworks and open the page in the Steam overlay. Oculus uses ControladorMenu's link
        // method. The popup closes in every case.
        if (Config.plataforma != GameManager.PlataformaJuego.Oculus)
        {
            if (Config.juegoSinVR)
            {
                Application.OpenURL("https://store.steampowered.com/app/1088950/Touring_Karts/");
            }
            else
            {
                Steamworks.SteamAPI.Init();
                Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/1088950/Touring_Karts/");
            }
            
        }
        else
        {
            m_ControladorMenu.AbrirLinkAlQuitarteElCasco("https://www.oculus.com/experiences/rift/2343958732291362/?locale=es_ES");
        }
        Cerrar();

    }
    /// <summary>
    /// Si aceptamos la racha, mandamos un mail con la información y activamos la promoción y/o demo
    /// </summary>
    public void AccionBotonAceptarRacha()
    {
        Debug.Log("Acceptar racha");
        try
        {
            // The report combines total minutes played, the online, offline and quick race counts,
            // the version and the player's name.
            string msgGeneral = "PROMO DEMO\n" + "Min:" + PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0) + " Carreras online:"
                + PersistentDataManager.GetInt("PartidasOnlineJugadas", 0).ToString() + " Carreras offline:"
               + PersistentDataManager.GetInt("PartidasOfflineJugadas", 0).ToString() + " Carreras rápidas:"
               + PersistentDataManager.GetInt("PartidasRapidasJugadas", 0).ToString() + "\n";
            msgGeneral += Config.versionString() + "\n";
            msgGeneral += "Nombre: " + LogrosRecords.instance.DameMiNombre() + "\n";
            string msgSubject = "DEMO SUPERADA " + LogrosRecords.instance.DameMiNombre();
           mailReporter.SendReport(msgSubject, msgGeneral);
        }
        catch (Exception)
        {

        }

        // The build switches to Premium and the change is stored in PlayerPrefs. enPromocion makes
        // the accept call hide the popup and set step 3. Then the first-place streak counter is
        // reset to 0.
        Config.monetizacion = Config.Monetizacion.Premium;
        PlayerPrefs.SetString("monetizacion", "Premium");
        enPromocion = true;
        AccionBotonAceptarStandard();
        PersistentDataManager.SetInt("rachaDePrimerosPuestos", 0);
    }
    private void PantallaCochePrueba()
    {
        // Range(0, 3) gives 0, 1 or 2, which selects one of the first three trial-car sprites.
        cocheRandom = UnityEngine.Random.Range(0, 3);
        cocheParaProbar.sprite = cochesParaPrueba[cocheRandom];
        cocheParaProbar.transform.parent.gameObject.SetActive(true);
        botonesProbarCoche.SetActive(true);
    }
    public void AccionBotonAceptarProbarCoche()
    {
        // Maps the sprite index to a car number: 0 to 27, 1 to 28, 2 to 29. For example, sprite 1
        // makes car 28 the personal car.
        switch (cocheRandom)
        {
            case 0:
                cocheRandom = 27;
                break;
            case 1:
                cocheRandom = 28;
                break;
            case 2:
                cocheRandom = 29;
                break;
            default:
                break;
        }

        cocheParaProbar.transform.parent.gameObject.SetActive(false);
        botonesProbarCoche.SetActive(false);

        // The previous personal car is kept in memory and stored, and the trial car is stored.
        // Then CochePersonal is overwritten with the trial car.
        Progreso.PlayerProgreso.instance.cocheEnPruebaAntes = PersistentDataManager.GetInt("CochePersonal", 0);
        PersistentDataManager.SetInt("CocheEnPruebaAntes", Progreso.PlayerProgreso.instance.cocheEnPruebaAntes);
        Progreso.PlayerProgreso.instance.cocheEnPruebaActual = cocheRandom;
        PersistentDataManager.SetInt("cocheEnPruebaActual", cocheRandom);
        PersistentDataManager.SetInt("CochePersonal", cocheRandom);
        Cerrar();
    }

    private void PantallaSerPro()
    {
        botonSerPro.SetActive(true);
        panelSerPro.SetActive(true);
    }

    public void AceptarUsoMicro()
    {
        // On iOS the system microphone prompt decides the mute preference. Other platforms unmute
        // at once and start from the online screen if it is active, otherwise they close.
        if(Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            if (esperarMicro == null)
            {
                esperarMicro = StartCoroutine(esperarAutorizacionMicroIos());
            }
        }
        else
        {
            PlayerPrefs.SetInt("YoMuteadoEnOnline", 0);
            if (m_Multiplaller.gameObject.activeInHierarchy)
            {
                m_Multiplaller.EmpezarDesdeTutorialDerrape();
                return;
            }
            else
            {
                Cerrar();
                return;
            }
        }
    }
    public void VervideoYPorDosXP()
    {
        Debug.Log("Duplicamos XP");
    }

    IEnumerator esperarAutorizacionMicroIos()
    {
        // Yields on the authorization request, then sets YoMuteadoEnOnline to 0 if access was
        // granted and 1 if not. It continues like the non-iOS path and clears the handle at the
        // end.
        yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
        if (Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            PlayerPrefs.SetInt("YoMuteadoEnOnline", 0);
            Debug.Log("Microphone found");
        }
        else
        {
            PlayerPrefs.SetInt("YoMuteadoEnOnline", 1);
            Debug.Log("Microphone not found");
        }

        if (m_Multiplaller.gameObject.activeInHierarchy)
        {
            m_Multiplaller.EmpezarDesdeTutorialDerrape();
        }
        else
        {
            Cerrar();
        }
        esperarMicro = null;
    }


    public void RechazarUsoMicro()
    {
        // Refusing stores the muted preference, then continues the same way as accepting.
        PlayerPrefs.SetInt("YoMuteadoEnOnline", 1);
        if (m_Multiplaller.gameObject.activeInHierarchy)
        {
            m_Multiplaller.EmpezarDesdeTutorialDerrape();
        }
        else
        {
            Cerrar();
        }
    }

    /// <summary>
    /// Message kinds for SetMensajePopUp. Every member has its own case there, and liv is also the
    /// starting value of mensajeActual and mensajeAnterior.
    /// </summary>
    public enum TiposMensaje
    {
        SinDinero,
        ResetProgress,
        Proximamente,
        MasExperiencia,
        AyudaMision,
        IdAmigoOnline,
        UpgradeCoche,
        ActualizacionNecesaria,
        Noticia,
        Salir,
        TutorialDerrape,
        TutorialFusiones,
        ComprarFusiones,
        InfoFusion,
        TutorialLevantarMano,
        ConfirmacionDeCompra,
        ConfirmarInfoOnline,
        MensajeAchilles,
        ProximamenteCascos,
        RangoNecesarioCascos,
        MensajeVivePort,
        Revancha,
        liv,
        MensajeDemo,
        ExperienciaRango,
        MasInformacion,
        CochePrueba,
        SerPRO,
        AceptarMicro
    }
}
