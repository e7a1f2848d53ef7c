/*
 * Runs the main menu screen: it shows completion percentages and the version, routes the offline,
 * online, quick race and workshop buttons to other menu states, and turns the top bar close button
 * into popup close or an exit prompt. Inicializar also adapts the layout to the monetization mode
 * and records the camera aspect class in cuatroTercios or diecinueveNovenos, which
 * ControladorMenuPlayerInfo reads later. The offline, online and quick race buttons share one
 * gate: with no fusions unlocked, a press grants all fusions and, outside ArcadeVR, shows the
 * fusion tutorial instead of navigating.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;


public class ControladorMenuPrincipal : ControladorPantallaMenuBase
{
    private ControladorMenu m_ControladorMenu;

    public TextMeshProUGUI porcentajeTallerUI;
    public TextMeshProUGUI porcentajeTrofeosUI;
    public TextMeshProUGUI porcentajeMultiplayerUI;
    public TextMeshProUGUI textVersion;

    public GameObject logoTK_Normal;
    public GameObject logoTK_Arcade;

    public Canvas canvasFondoMenuPrincipal;
    public GameObject fondo;

    public GameObject botonCerrar;

    /// <summary>
    /// Set in Inicializar when the camera aspect is below 1.7; ControladorMenuPlayerInfo reads it
    /// to shrink its layout.
    /// </summary>
    public bool cuatroTercios;

    /// <summary>
    /// Set in Inicializar when the camera aspect is 2 or more.
    /// </summary>
    public bool diecinueveNovenos;

    public bool abriendoOnline;

    public GameObject fondoComun;

    public ControladorMensajePopUp pantallaPopUp;

    public override void Inicializar()
    {
        SetVersion();
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();
        // Close is bound here and again in AbrirPantalla because other screens rebind the shared
        // top bar.
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrar);
        if (Config.plataforma == GameManager.PlataformaJuego.PS4) {
            botonCerrar.SetActive(false);
        }
        SetPorcentajes();
        // ArcadeVR rewires controller navigation. The second button under child 1 becomes the
        // initial button and the target when moving down from the top bar, with options above it.
        // The first button is blocked and its two images and two texts are set to alpha 0, so it
        // keeps its place in the layout but is invisible.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            BotonOvaloGenerico opciones = m_ControladorMenu.barraSuperior.btn_Opciones.GetComponent<BotonOvaloGenerico>();
            BotonOvaloGenerico botonInicialUI = transform.GetChild(1).GetChild(1).GetComponent<BotonOvaloGenerico>();
            BotonOvaloGenerico botonAbortado = transform.GetChild(1).GetChild(0).GetComponent<BotonOvaloGenerico>();
            GetComponent<PantallaBotones>().botonBajadaDeBarraSuperior = botonInicialUI;
            GetComponent<PantallaBotones>().botonInicial = botonInicialUI;
            botonInicialUI.botonArriba = opciones;
            botonAbortado.bloqueado = true;
            botonAbortado.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 0);
            botonAbortado.transform.GetChild(0).GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 0);
            botonAbortado.transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1, 0);
            botonAbortado.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1, 0);
        }
        logoTK_Normal.SetActive(!(Config.monetizacion == Config.Monetizacion.ArcadeVR));
        logoTK_Arcade.SetActive(Config.monetizacion == Config.Monetizacion.ArcadeVR);
        // Adds 40 to x each time Inicializar runs, so two calls move the element 80.
        transform.GetChild(1).GetChild(4).GetChild(0).transform.localPosition += new Vector3(40, 0, 0);
        Camera camara = GameObject.Find("CamaraMenu").GetComponent<Camera>();
        Debug.Log(camara.aspect);
        // Aspect examples: 2.17 sets diecinueveNovenos, 1.78 only logs 16:9, and 1.33 sets
        // cuatroTercios. Both flags stay false in the 1.7 to 2 range.
        if (camara.aspect >= (2))
        {
            diecinueveNovenos = true;
        }
        else if (camara.aspect >= 1.7)
        {
            Debug.Log("16:9");
        }
        else
        {
            cuatroTercios = true;
        }
}

    public override void AbrirPantalla()
    {
        SetPorcentajes();
        // planeDistance 101 is set here and in OnEnable, so the background canvas gets the same
        // depth whether the screen is opened or re-enabled.
        canvasFondoMenuPrincipal.planeDistance = 101f;

        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrar);

        if (Config.plataforma == GameManager.PlataformaJuego.PS4)
        {
            botonCerrar.SetActive(false);
        }

        // Config.circuitoRandom is cleared every time this screen opens.
        Config.circuitoRandom = false;
    }

    void OnEnable()
    {
        fondo.SetActive(true);
        canvasFondoMenuPrincipal.planeDistance = 101f;
        // The workshop controller is fetched by indexing pantallasMenu with the Taller enum value,
        // so that array must follow EstadosMenu order.
        ControladorMenuTaller controladorTaller = m_ControladorMenu.pantallasMenu[(int)ControladorMenu.EstadosMenu.Taller].GetComponent<ControladorMenuTaller>();
        
        // Achilles is activated when offline trophies are exactly 100 and not yet active, or when
        // rangoActual is 99 or more. The rank branch repeats on every enable because it ignores
        // achillersActivado.
        if ((ManagerMenu.instance.DimePorcentajeTrofeosOfline() == 100 && controladorTaller.achillersActivado == false) || m_ControladorMenu.infoParaMenu.rangoActual >= 99)
        {
            controladorTaller.ActivarAchilles(true);
            controladorTaller.achillersActivado = true;
        }

        // The fusion tutorial path runs only when neither the update nor the news message has been
        // shown and mensajesVolanteMostrados is not 2. It sets the forced fusion flag, shows the
        // tutorial outside ArcadeVR and grants every fusion.
        if (!Config.mensajeAcualizacionMostrado && !Config.mensajeNoticiaMostrado)
        {
            if (PersistentDataManager.GetInt("mensajesVolanteMostrados", 0) != 2)
            {
                if (Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Count < 1)
                {
                    PersistentDataManager.SetInt("hayQueForzarLaFusionGallinaBrirero", 1);
                    if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
                    {
                        m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialFusiones);
                    }
                    Progreso.PlayerProgreso.instance.DarTodasLasFusiones();
                }
            }

        }
        // The platinum check is skipped when LogrosRecords has no instance.
        if (LogrosRecords.instance) LogrosRecords.instance.ComprobarYDarLogroPlatino();
    }
    public override void CerrarPantalla()
    {
        // Only this screen's close listener is removed. On PS4, the close button hidden for the
        // main menu is shown again for the other screens.
        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveListener(AccionBotonCerrar);
        if (Config.plataforma == GameManager.PlataformaJuego.PS4)
        {
            botonCerrar.SetActive(true);
        }
    }

    public void AccionBotonProgresoOffline()
    {
        if (Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Count < 1)
        {
            PersistentDataManager.SetInt("hayQueForzarLaFusionGallinaBrirero", 1);
            if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialFusiones);
            }
            Progreso.PlayerProgreso.instance.DarTodasLasFusiones();
            return;
        }
        // In ArcadeVR the offline button does nothing once fusions exist.
        if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
        {
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.ModoOffline);
        }
    }

    public void AccionBotonProgresoOnline()
    {
        if (Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Count < 1)
        {
            PersistentDataManager.SetInt("hayQueForzarLaFusionGallinaBrirero", 1);
            if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialFusiones);
            }
            Progreso.PlayerProgreso.instance.DarTodasLasFusiones();
        }
        else
        {
            // When the online state needs an update, a popup is shown instead of navigating.
            if (m_ControladorMenu.estadoOnline == ControladorMenu.EstadoOnline.ActualizacionNecesaria)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ActualizacionNecesaria);
            }
            else
            {
                m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.ModoOnline);
            }
        }
    }
    public void AccionBotonCarreraRapida()
    {
        // Cleared before any branch, so the Viveport and Demo popups reset it too.
        Config.modoAmigoOnline = false;
        if (Config.monetizacion == Config.Monetizacion.Viveport)
        {
            // Viveport and Demo show their own message directly on pantallaPopUp instead of
            // through MostrarPopUp, and this happens before the fusion gate is checked.
            pantallaPopUp.gameObject.SetActive(true);
            pantallaPopUp.SetMensajePopUp(ControladorMensajePopUp.TiposMensaje.MensajeVivePort,"#CarreraRapidaViveport");
        }
        else if (Config.monetizacion == Config.Monetizacion.Demo)
        {
            pantallaPopUp.gameObject.SetActive(true);
            pantallaPopUp.SetMensajePopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo,"#mensajeDemoCarreraRapida");
        }
        else if (Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Count < 1)
        {
            PersistentDataManager.SetInt("hayQueForzarLaFusionGallinaBrirero", 1);
            if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialFusiones);
            }
            Progreso.PlayerProgreso.instance.DarTodasLasFusiones();
        }
        else
        {
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.CarreraRapida);
        }
    }

    public void AccionBotonTaller()
    {
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.Taller);
    }

    void AccionBotonCerrar()
    {
        // Close acts as back while a popup is open; otherwise it asks to exit, except on PS4 where
        // it does nothing.
        if (pantallaPopUp.gameObject.activeInHierarchy) 
        {
            pantallaPopUp.Cerrar();
        }
        else
        {
            Debug.Log("Cerrar");
            if (Config.plataforma != GameManager.PlataformaJuego.PS4)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Salir);
            }           
        }
    }

    void SetPorcentajes()
    {
        // Each label is the percentage, a space, then localized text. The multiplayer label keeps
        // only the first word of the localized trophy and rank texts: online 40 with rank 12 gives
        // "40% X / Y 12", where X and Y are those first words.
        porcentajeTallerUI.text = ManagerMenu.instance.DimePorcentajeTaller() + "% " + LanguageManager.instance.DameTexto("#TextoCompletado", porcentajeTallerUI);
        porcentajeTrofeosUI.text = ManagerMenu.instance.DimePorcentajeTrofeosOfline() + "% " + LanguageManager.instance.DameTexto("#TrofeosConseguidos", porcentajeMultiplayerUI);
        porcentajeMultiplayerUI.text = ManagerMenu.instance.DimePorcentajeTrofeosOnline() + "% " + LanguageManager.instance.DameTexto("#Trofeos", porcentajeMultiplayerUI).Split(' ')[0] + " / ";
        porcentajeMultiplayerUI.text += LanguageManager.instance.DameTexto("#rango", porcentajeMultiplayerUI).Split(' ')[0] + " " + m_ControladorMenu.infoParaMenu.rangoActual;
    }

    void SetVersion()
    {
        // The version label is filled once, from Inicializar.
        textVersion.text = Config.versionString();
    }
}
