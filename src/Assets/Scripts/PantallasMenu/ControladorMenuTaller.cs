/*
 * Drives the workshop menu screen, where the player browses cars on platforms, buys or equips a
 * car, levels it up, and buys or equips accessories, horns, drift effects and helmets. Inicializar
 * caches the UI references by hierarchy path and subscribes SetInfoCocheActual to the car
 * selector's focus event, so whenever a car comes into focus the locked or unlocked panel is
 * rebuilt from the current platform. Purchases take two steps: an AccionBotonSeleccionarComprar...
 * method checks state and money, stores the chosen id in a field and shows a confirmation popup,
 * and the matching ConfirmacionDeCompra... method later reads that stored id to finish the
 * purchase. Opening a sub-panel rebinds the top bar close button to that panel's closing method,
 * and closing it rebinds the button back to leaving the workshop. Progress is held in the
 * PlayerProgreso and DataController singletons, and the chosen car is kept under the
 * "CochePersonal" key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Progreso;


/// <summary>
/// Expects Inicializar to have run before AbrirPantalla, OnEnable or any button action, since they
/// all use the references it caches.
/// </summary>
public class ControladorMenuTaller : ControladorPantallaMenuBase
{
    public ControladorMenu m_ControladorMenu;

    /// <summary>
    /// Played when a car is bought on this screen or received as a gift.
    /// </summary>
    private ParticleSystem particulasComprarCoche;


    #region Variables plataforma de comprar coche
    /// <summary>
    /// Shown for cars not yet bought; textoPrecioCoche shows that car's price with a "$" suffix.
    /// </summary>
    private GameObject panelCocheBloqueado;
    private TextMeshProUGUI textoPrecioCoche;

    /// <summary>
    /// Shown for bought cars; holds the main upgrade panel and the drift, horn and helmet
    /// sub-panels listed below.
    /// </summary>
    private GameObject panelCocheDesbloqueado;
    #endregion

    #region Referencias del panel de editar accesorios
    private GameObject panelPrincipalMejorasDecoches;
    private GameObject panelDerrapes;
    private GameObject panelClaxons;
    private GameObject panelCascos;
    #endregion

    #region Referencias panelCocheDesbloqueado
    private Image imagenCoche;
    private Image imagenNombreEquipo;
    /// <summary>
    /// Five accessory cards, index 0 to 4, matching slots 1 to 5 of the current platform's
    /// infoAccesorios.
    /// </summary>
    private BotonCartaAccesorio[] botonesCartaAccesorio;
    private TextMeshProUGUI textoPrecioSubirNivel;
    private TextMeshProUGUI textoBarraNivel;
    private Image fillBarraNivel;
    /// <summary>
    /// These card arrays are indexed by id minus one, so the card for horn, drift or helmet id n
    /// has to come at position n-1 in the order GetComponentsInChildren returns.
    /// </summary>
    private BotonCartaClaxonDerrape[] botonesDerrape;
    private BotonCartaClaxonDerrape[] botonesClaxons;
    private BotonCartaClaxonDerrape[] botonesCascos;
    #endregion

    /// <summary>
    /// Label of the buy/equip button, set to the localised "#EquiparCoche", "#BuyThisCar" or
    /// "#loading" text.
    /// </summary>
    TextMeshProUGUI textoBotonComprarElegir;

    GameObject Btn_SeleccionarComprarCoche;

    /// <summary>
    /// Hidden while a sub-panel is open, together with the buy button, so the car cannot be changed
    /// then.
    /// </summary>
    GameObject flechasSeleccionCoches;

    public ControladorSeleccionCoches selectorDeCoches;//esto se queda asi

    public Image spriteFlechaCocheDer;//esto tb
    public Image spriteFlechaCocheIzq;


    /// <summary>
    /// Swapped onto the arrow images by AnimacionFlechaCoche to flash the direction just pressed.
    /// </summary>
    public Sprite flechaOn;
    public Sprite flechaOff;

    /// <summary>
    /// OnEnable sets its planeDistance to -100 while the workshop is shown.
    /// </summary>
    public Canvas canvasFondoMenuPrincipal;

    /// <summary>
    /// Set once the Achilles condition is met or the key combination in Update is pressed; while
    /// true, helmet 4 can be chosen without the Achilles popup.
    /// </summary>
    public bool achillersActivado = false;

    /// <summary>
    /// Set after the helmet cards are set up in Inicializar; ActivarAchilles does nothing until
    /// then, because it touches botonesCascos[3].
    /// </summary>
    bool cascosCargados = false;

    private Coroutine corutinaCambioCircuito = null;

    /// <summary>
    /// When true, the next AbrirPantalla moves button focus with SiguienteBoton(0) and clears it,
    /// so it takes effect once.
    /// </summary>
    public bool subirAlUpdate = false;

    public ControladorMenuConBotones m_ControladorBotones;
    public GameObject fondoComun;

    /// <summary>
    /// Cleared when the horn panel opens and set again 0.5 s later by
    /// tiempoDeEsperaParaReproducirSonidoClaxon.
    /// </summary>
    public bool poderReproducirClaxon = false;

    /// <summary>
    /// Every reference is found by child name or path, so renaming or moving a child named here
    /// makes Find return null and the following GetComponent call throw. In ArcadeVR it also
    /// unlocks every drift, horn and helmet that has a card.
    /// </summary>
    public override void Inicializar()
    {
        //referencias
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();
        selectorDeCoches = GameObject.Find("Plataformas").GetComponent<ControladorSeleccionCoches>();

        //particulas
        particulasComprarCoche = transform.Find("ParticulasComprarCoche").GetComponent<ParticleSystem>();

        //paneles principales
        panelCocheBloqueado = transform.Find("CocheBloqueado").gameObject;
        textoPrecioCoche = panelCocheBloqueado.transform.Find("Txt_PrecioCoche").GetComponent<TextMeshProUGUI>();

        panelCocheDesbloqueado = transform.Find("CocheDesbloqueado").gameObject;
        panelPrincipalMejorasDecoches = transform.Find("CocheDesbloqueado/PanelPrincipal").gameObject;
        panelDerrapes = transform.Find("CocheDesbloqueado/PanelDerrapes").gameObject;
        panelClaxons = transform.Find("CocheDesbloqueado/PanelClaxons").gameObject;
        panelCascos = transform.Find("CocheDesbloqueado/PanelCascos").gameObject;

        //referencias en CocheDesbloqueado
        imagenCoche = panelCocheDesbloqueado.transform.Find("PanelPrincipal/PanelCustomCoche/CromoDeCoche").GetComponent<Image>();
        imagenNombreEquipo = panelCocheDesbloqueado.transform.Find("PanelPrincipal/PanelCustomCoche/ImagenEquipo").GetComponent<Image>();

        // Slot cards are named Btn_Accesorio1 to Btn_Accesorio5; i counts from zero, hence i + 1.
        botonesCartaAccesorio = new BotonCartaAccesorio[5];
        for (int i = 0; i < 5; i++)
        {
            botonesCartaAccesorio[i] = panelCocheDesbloqueado.transform.Find("PanelPrincipal/PanelCustomCoche/Btn_Accesorio" + (i + 1)).GetComponent<BotonCartaAccesorio>();
            botonesCartaAccesorio[i].BuscarReferencias();
        }

        textoPrecioSubirNivel = panelCocheDesbloqueado.transform.Find("PanelPrincipal/PanelUpgradeCoches/Btn_MejorarCoche/Txt_PrecioMejora").GetComponent<TextMeshProUGUI>();
        textoBarraNivel = panelCocheDesbloqueado.transform.Find("PanelPrincipal/PanelUpgradeCoches/BarraDeExperienciaBase/Txt_NivelBarraProgreso").GetComponent<TextMeshProUGUI>();
        fillBarraNivel = panelCocheDesbloqueado.transform.Find("PanelPrincipal/PanelUpgradeCoches/BarraDeExperienciaBase/BarraDeExperiencia").GetComponent<Image>();
        botonesDerrape = panelDerrapes.GetComponentsInChildren<BotonCartaClaxonDerrape>();
        foreach (BotonCartaClaxonDerrape botonDerrapes in botonesDerrape)
        {
            // ArcadeVR unlocks each drift card's id; the Contains check keeps the saved list free
            // of duplicates when Inicializar runs again.
            if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
            {
                if (!PlayerProgreso.instance.particulasDerrapesDesbloqueados.Contains(botonDerrapes.idClaxonDerrape))
                {
                    PlayerProgreso.instance.particulasDerrapesDesbloqueados.Add(botonDerrapes.idClaxonDerrape);
                }
            }
            // References must be found before ActualizarEstadoCarta updates the card from
            // progress.
            botonDerrapes.BuscarReferencias();
            botonDerrapes.ActualizarEstadoCarta();
            // Demo and Pro builds write the price of drift 1 into two labels reached by fixed
            // child indices; if the card's children differ, the exception is caught and the labels
            // keep their text.
            try
            {
                if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
                {
                    botonDerrapes.transform.GetChild(0).GetChild(1).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = PlayerProgreso.instance.PrecioDelDerrape(1) + "$";
                    botonDerrapes.transform.GetChild(1).GetChild(0).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = PlayerProgreso.instance.PrecioDelDerrape(1) + "$";
                }
            }
            catch (System.Exception) { }
        }
        // Horn cards get the same ArcadeVR unlock, reference setup and Demo/Pro price labels as
        // drift cards.
        botonesClaxons = panelClaxons.GetComponentsInChildren<BotonCartaClaxonDerrape>();
        foreach (BotonCartaClaxonDerrape botonClaxon in botonesClaxons)
        {
            if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
            {
                if (!PlayerProgreso.instance.claxonsDesbloqueados.Contains(botonClaxon.idClaxonDerrape))
                {
                    PlayerProgreso.instance.claxonsDesbloqueados.Add(botonClaxon.idClaxonDerrape);
                }
            }
            botonClaxon.BuscarReferencias();
            botonClaxon.ActualizarEstadoCarta();
            try
            {
                if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
                {
                    botonClaxon.transform.GetChild(0).GetChild(1).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = PlayerProgreso.instance.PrecioDelClaxon(1) + "$";
                    botonClaxon.transform.GetChild(1).GetChild(0).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = PlayerProgreso.instance.PrecioDelClaxon(1) + "$";
                }
            }
            catch (System.Exception) { }
        }
        // A player with no helmets gets helmet 1, saved at once and set as mounted, so the helmet
        // list is not empty once this runs.
        if (PlayerProgreso.instance.cascosDesbloqueados.Count == 0)
        {
            PlayerProgreso.instance.cascosDesbloqueados.Add(1);
            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
            DataController.instance.SetUltimoCascoMontado(1);

        }
        // Helmet 4 is granted when offline trophies reach 100 percent and it has not been done
        // yet, or when the current rank is 99 or more.
        if (((ManagerMenu.instance.DimePorcentajeTrofeosOfline() == 100) && (!achillersActivado)) || m_ControladorMenu.infoParaMenu.rangoActual >= 99)
        {
            ActivarAchilles(true);
            achillersActivado = true;
        }
        // Helmet cards get the same unlock, reference and price steps as drift and horn cards.
        botonesCascos = panelCascos.GetComponentsInChildren<BotonCartaClaxonDerrape>();
        foreach (BotonCartaClaxonDerrape botonCasco in botonesCascos)
        {
            if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
            {
                if (!PlayerProgreso.instance.cascosDesbloqueados.Contains(botonCasco.idClaxonDerrape))
                {
                    PlayerProgreso.instance.cascosDesbloqueados.Add(botonCasco.idClaxonDerrape);
                }
            }
            botonCasco.BuscarReferencias();
            botonCasco.ActualizarEstadoCarta();
            try
            {
                if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
                {
                    botonCasco.transform.GetChild(0).GetChild(1).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = PlayerProgreso.instance.PrecioDelCasco(1) + "$";
                    botonCasco.transform.GetChild(1).GetChild(0).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = PlayerProgreso.instance.PrecioDelCasco(1) + "$";
                }
            }
            catch (System.Exception) { }
        }
        if (botonesCascos != null)
        {
            cascosCargados = true;
        }
        //otras referencias
        textoBotonComprarElegir = transform.Find("Btn_ComprarSeleccionar/Textos/Txt_ComprarSeleccionar").GetComponent<TextMeshProUGUI>();
        Btn_SeleccionarComprarCoche = transform.Find("Btn_ComprarSeleccionar").gameObject;

        flechasSeleccionCoches = transform.Find("FlechasSeleccion").gameObject;

        //suscripciones
        selectorDeCoches.EventoFocusOnCoche.AddListener(SetInfoCocheActual);

        // In ArcadeVR the second child of the main panel is hidden, and the buttons at child
        // positions 5 and 10 get the top bar close button as their botonDerecha, so moving right
        // from them reaches close.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            panelPrincipalMejorasDecoches.transform.GetChild(1).gameObject.SetActive(false);
            panelPrincipalMejorasDecoches.transform.GetChild(0).GetChild(5).GetComponent<BotonBase>().botonDerecha = m_ControladorMenu.barraSuperior.btn_Cerrar.GetComponent<BotonBase>();
            panelPrincipalMejorasDecoches.transform.GetChild(0).GetChild(10).GetComponent<BotonBase>().botonDerecha = m_ControladorMenu.barraSuperior.btn_Cerrar.GetComponent<BotonBase>();
        }

    }
    private void Update()
    {
        // When O and C both register as pressed in the same frame, ActivarAchilles runs with its
        // default first-time flag, granting, saving and mounting helmet 4 if it is not yet owned.
        if (Input.GetKeyDown(KeyCode.O) && Input.GetKeyDown(KeyCode.C))
        {
            achillersActivado = true;
            ActivarAchilles();
        }
    }
    /// <summary>
    /// Moves the selector one step, then clears corutinaCambioCircuito after 0.3 s.
    /// </summary>
    IEnumerator CambioCircuito(bool tipo)
    {
        AccionBotonSiguienteAnteriorCoche(tipo);
        yield return WaitsForCorutines.dameEspera(0.3f);
        this.corutinaCambioCircuito = null;
    }

    /// <summary>
    /// Turns the selector on, binds the close button to leaving the workshop and clears the
    /// level-up lock, so a cooldown cut short by leaving does not block the next press.
    /// </summary>
    public override void AbrirPantalla()
    {
        selectorDeCoches.ActivarDesactivarSelector(true);

        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarMenuTaller);

        this.subirNivelBloqueado = false;

        if (this.subirAlUpdate)
        {
            this.m_ControladorBotones.SiguienteBoton(0);
            this.subirAlUpdate = false;
        }
    }

    /// <summary>
    /// Hides the shared menu background, pushes the main canvas back with planeDistance -100 and
    /// enables the car camera, then shows the saved "CochePersonal" car (enum value 0 if unset) and
    /// refreshes the panels. It also re-marks the Achilles helmet and puts the last mounted helmet
    /// on the current platform.
    /// </summary>
    void OnEnable()
    {
        fondoComun.SetActive(false);
        canvasFondoMenuPrincipal.planeDistance = -100;
        ManagerMenu.instance.camaraMenuCoches.enabled = true;
        selectorDeCoches.ActualizarEstadoCoches();
        selectorDeCoches.PonerCoche((Coches)PersistentDataManager.GetInt("CochePersonal", 0), true);
        SetInfoCocheActual();


        if (((ManagerMenu.instance.DimePorcentajeTrofeosOfline() == 100) && (!achillersActivado)) || m_ControladorMenu.infoParaMenu.rangoActual >= 99)
        {
            ActivarAchilles(true);
            achillersActivado = true;
        }
        // Runs on every enable once Achilles is active, marking card 4 bought without saving
        // again.
        if (achillersActivado)
        {
            ActivarAchilles(false);
        }
        selectorDeCoches.plataformaActual.CambiarCasco(Progreso.DataController.instance.GetUltimoCascoMontado());
    }
    /// <summary>
    /// Restores the shared background: with video allowed and no saved "errorEnVideo" flag, child 0
    /// of the background's parent is shown and its video started; otherwise that child is hidden
    /// and only fondoComun is shown.
    /// </summary>
    void OnDisable()
    {
        ManagerMenu.instance.camaraMenuCoches.enabled = false;

        if (!Config.videoPermitido)
        {
            fondoComun.SetActive(true);
            fondoComun.transform.parent.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            if (PersistentDataManager.GetInt("errorEnVideo", 0) == 0)
            {
                fondoComun.transform.parent.GetChild(0).gameObject.SetActive(true);
                fondoComun.transform.parent.GetChild(0).GetChild(0).GetComponent<FondoMenuTouringKarts>().IniciarVideo();
                fondoComun.SetActive(true);
            }
            else
            {
                fondoComun.SetActive(true);
                fondoComun.transform.parent.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unless Config.juegoSinVR is set, the arcade wheel switches to the saved car, falling back to
    /// the first unlocked car's value when the key is missing.
    /// </summary>
    public override void CerrarPantalla()
    {
        selectorDeCoches.ActivarDesactivarSelector(false);
        if (!Config.juegoSinVR)
            ManagerMenu.instance.volanteDios.PonerCambiarCocheRecreativa((Coches)PersistentDataManager.GetInt("CochePersonal", PlayerProgreso.instance.cochesDesbloqueados[0]));
    }

    #region Acciones Botones

    /// <summary>
    /// Locks the selector, swaps the main panel for the drift panel, hides the buy button and
    /// arrows, and binds close to AccionBotonCerrarPanelDerrapes; every card except id 1 loses
    /// focus.
    /// </summary>
    public void AccionBotonAbrirPanelDerrapes()
    {
        selectorDeCoches.activo = false;
        panelPrincipalMejorasDecoches.SetActive(false);
        panelDerrapes.SetActive(true);
        Btn_SeleccionarComprarCoche.SetActive(false);
        flechasSeleccionCoches.SetActive(false);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPanelDerrapes);

        foreach (BotonCartaClaxonDerrape cartaClaxon in botonesDerrape)
        {
            if (cartaClaxon.idClaxonDerrape != 1)
            {
                cartaClaxon.SetFocus(false, true);
            }
        }

    }
    /// <summary>
    /// Undoes each step of AccionBotonAbrirPanelDerrapes and binds close back to leaving the
    /// workshop.
    /// </summary>
    public void AccionBotonCerrarPanelDerrapes()
    {
        selectorDeCoches.activo = true;
        panelPrincipalMejorasDecoches.SetActive(true);
        panelDerrapes.SetActive(false);
        Btn_SeleccionarComprarCoche.SetActive(true);
        flechasSeleccionCoches.SetActive(true);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarMenuTaller);


    }

    /// <summary>
    /// Same steps as the drift panel, plus a 0.5 s window in which poderReproducirClaxon stays
    /// false.
    /// </summary>
    public void AccionBotonAbrirPanelClaxons()
    {
        selectorDeCoches.activo = false;
        panelPrincipalMejorasDecoches.SetActive(false);
        panelClaxons.SetActive(true);
        Btn_SeleccionarComprarCoche.SetActive(false);
        flechasSeleccionCoches.SetActive(false);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPanelClaxons);

        foreach (BotonCartaClaxonDerrape cartaClaxon in botonesClaxons)
        {
            if (cartaClaxon.idClaxonDerrape != 1)
            {
                cartaClaxon.SetFocus(false, true);
            }

        }
        poderReproducirClaxon = false;
        base.StopCoroutine(tiempoDeEsperaParaReproducirSonidoClaxon());
        base.StartCoroutine(tiempoDeEsperaParaReproducirSonidoClaxon());
    }

    /// <summary>
    /// Sets poderReproducirClaxon after a 0.5 s wait from WaitsForCorutines.
    /// </summary>
    private IEnumerator tiempoDeEsperaParaReproducirSonidoClaxon()
    {
        yield return WaitsForCorutines.dameEspera(0.5f);
        poderReproducirClaxon = true;
    }

    public void AccionBotonCerrarPanelClaxons()
    {
        selectorDeCoches.activo = true;
        panelPrincipalMejorasDecoches.SetActive(true);
        panelClaxons.SetActive(false);
        Btn_SeleccionarComprarCoche.SetActive(true);
        flechasSeleccionCoches.SetActive(true);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarMenuTaller);
    }

    /// <summary>
    /// Same steps as the drift panel, for helmets.
    /// </summary>
    public void AccionBotonAbrirPanelCascos()
    {
        selectorDeCoches.activo = false;
        panelPrincipalMejorasDecoches.SetActive(false);
        panelCascos.SetActive(true);
        Btn_SeleccionarComprarCoche.SetActive(false);
        flechasSeleccionCoches.SetActive(false);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPanelCascos);

        foreach (BotonCartaClaxonDerrape cartaClaxon in botonesCascos)
        {
            if (cartaClaxon.idClaxonDerrape != 1)
            {
                cartaClaxon.SetFocus(false, true);
            }

        }
    }

    /// <summary>
    /// Also puts the last mounted helmet on the platform, because choosing a helmet card only saves
    /// the choice and updates the cards.
    /// </summary>
    public void AccionBotonCerrarPanelCascos()
    {
        selectorDeCoches.activo = true;
        panelPrincipalMejorasDecoches.SetActive(true);
        panelCascos.SetActive(false);
        Btn_SeleccionarComprarCoche.SetActive(true);
        flechasSeleccionCoches.SetActive(true);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarMenuTaller);
        selectorDeCoches.plataformaActual.CambiarCasco(Progreso.DataController.instance.GetUltimoCascoMontado());
    }

    /// <summary>
    /// Sets direccionMovimiento to +1 or -1 for one frame and plays the move sound; with keyboard
    /// menu input only, it also flashes the arrow for that direction. The same direction again
    /// resets tiempo, so the running flash lasts longer; a change of direction stops it, turns both
    /// arrows off and flashes the other one.
    /// </summary>
    public void AccionBotonSiguienteAnteriorCoche(bool siguiente)
    {
        selectorDeCoches.direccionMovimiento = siguiente == true ? 1 : -1;
        StartCoroutine(EsperaParaUnSoloMovimiento());
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1f, 0, true);
        if (Config.inputMenu != Config.InputEnMenu.Teclas) return;
        if (antiguaFlecha == siguiente)
        {
            tiempo = 0;
            if (animacioncor == null)
            {
                animacioncor = StartCoroutine(AnimacionFlechaCoche(siguiente == true ? spriteFlechaCocheDer : spriteFlechaCocheIzq));
            }
        }
        else
        {
            tiempo = 0;
            if (animacioncor != null)
            {
                StopCoroutine(animacioncor);
                spriteFlechaCocheDer.sprite = flechaOff;
                spriteFlechaCocheIzq.sprite = flechaOff;
            }
            animacioncor = StartCoroutine(AnimacionFlechaCoche(siguiente == true ? spriteFlechaCocheDer : spriteFlechaCocheIzq));
        }
        antiguaFlecha = siguiente;
    }
    private bool antiguaFlecha = false;
    private float tiempo;
    private Coroutine animacioncor;
    /// <summary>
    /// Example: tiempo starts at 0 and each pass adds deltaTime + 0.3, so after one pass it is past
    /// 0.2 and the arrow turns off after one 0.3 s wait; a same-direction press during that wait
    /// sets tiempo back to 0 and adds one more pass.
    /// </summary>
    IEnumerator AnimacionFlechaCoche(Image flecha)
    {
        flecha.sprite = flechaOn;

        while (tiempo < 0.2f)
        {
            tiempo += Time.deltaTime + 0.3f;
            yield return WaitsForCorutines.dameEspera(0.3f);
        }
        flecha.sprite = flechaOff;
        tiempo = 0;
        animacioncor = null;
    }

    /// <summary>
    /// Waits one frame, so the selector sees the non-zero direction for a single frame per press.
    /// </summary>
    IEnumerator EsperaParaUnSoloMovimiento()
    {
        yield return null;
        selectorDeCoches.direccionMovimiento = 0;
    }

    /// <summary>
    /// Slot number 1 to 5, stored by AccionBotonSeleccionarComprarAccesorio before the confirmation
    /// popup; ConfirmacionDeCompraAccesorio depends on it being set.
    /// </summary>
    private int ultimoAccesorioComprado;
    /// <summary>
    /// Buys by accessory id, marks the card chosen, fits it on the platform, saves it as mounted
    /// and refreshes the arcade wheel's car when volanteDios exists.
    /// </summary>
    public void ConfirmacionDeCompraAccesorio()
    {
        // Slots are 1-based, hence minus one for both the platform list and the card array.
        ControladorPlataformaSeleccionCoche.InfoAccesorios accesorioAComprar = selectorDeCoches.plataformaActual.infoAccesorios[ultimoAccesorioComprado - 1];
        PlayerProgreso.instance.ComprarAccesorio(accesorioAComprar.idAccesorio);
        botonesCartaAccesorio[ultimoAccesorioComprado - 1].SetEstadoCarta(ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.escogida, accesorioAComprar.spriteCartaAccesorio, accesorioAComprar.idAccesorio);
        selectorDeCoches.plataformaActual.ColocarAccesorio(ultimoAccesorioComprado - 1, true);
        DataController.instance.HeMontadoEsteAccesorioPorDefecto(accesorioAComprar.idAccesorio, true);
        if (ManagerMenu.instance.volanteDios)
        {
            ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(ManagerMenu.instance.volanteDios.cocheEnMenuActual);
        }
    }

    /// <summary>
    /// numeroAccesorio is 1-based; presses are ignored while the platform is fitting an accessory.
    /// Locked: the demo message in Demo, else a confirmation with price and kind 1 if affordable,
    /// else the no-money popup. Chosen: removed and saved as not mounted. Not chosen: fitted and
    /// saved as mounted.
    /// </summary>
    public void AccionBotonSeleccionarComprarAccesorio(int numeroAccesorio)
    {

        if (selectorDeCoches.plataformaActual.estadoActualPlataforma == ControladorPlataformaSeleccionCoche.EstadosPlataforma.colocandoAccesorio)
        {
            return;
        }


        ControladorPlataformaSeleccionCoche.InfoAccesorios accesorio = selectorDeCoches.plataformaActual.infoAccesorios[numeroAccesorio - 1];

        switch (accesorio.estadoDelAccesorio)
        {
            case ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.bloqueada:
                if (Config.monetizacion == Config.Monetizacion.Demo)
                {
                    m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#mensajeDemoTaller");
                }
                else if (PlayerProgreso.instance.PuedoComprarAccesorio(accesorio.idAccesorio))
                {
                    ultimoAccesorioComprado = numeroAccesorio;
                    m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmacionDeCompra, PlayerProgreso.instance.PrecioDelAccesorio(accesorio.idAccesorio).ToString(), 1);
                }
                else
                {
                    m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero,"",-1);
                }

                break;
            case ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.escogida:

                botonesCartaAccesorio[numeroAccesorio - 1].SetEstadoCarta(ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.sinEscoger, accesorio.spriteCartaAccesorio, accesorio.idAccesorio);
                selectorDeCoches.plataformaActual.ColocarAccesorio(numeroAccesorio - 1, false);
                DataController.instance.HeMontadoEsteAccesorioPorDefecto(accesorio.idAccesorio, false);
                if (ManagerMenu.instance.volanteDios)
                {
                    ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(ManagerMenu.instance.volanteDios.cocheEnMenuActual);
                }

                break;
            case ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.sinEscoger:

                botonesCartaAccesorio[numeroAccesorio - 1].SetEstadoCarta(ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.escogida, accesorio.spriteCartaAccesorio, accesorio.idAccesorio);
                selectorDeCoches.plataformaActual.ColocarAccesorio(numeroAccesorio - 1, true);
                DataController.instance.HeMontadoEsteAccesorioPorDefecto(accesorio.idAccesorio, true);
                if (ManagerMenu.instance.volanteDios)
                {
                    ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(ManagerMenu.instance.volanteDios.cocheEnMenuActual);
                }

                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Horn id stored before the kind 2 confirmation popup; ConfirmacionDeCompraClaxon indexes
    /// botonesClaxons with it minus one.
    /// </summary>
    private int ultimoClaxonAComprar;
    /// <summary>
    /// Buys the horn, unequips every horn card so the bought one is the only one equipped, plays
    /// its sound and saves it as the mounted horn.
    /// </summary>
    public void ConfirmacionDeCompraClaxon()
    {
        BotonCartaClaxonDerrape claxonComprar = botonesClaxons[ultimoClaxonAComprar - 1];
        PlayerProgreso.instance.ComprarClaxon(ultimoClaxonAComprar);
        for (int i = 0; i < botonesClaxons.Length; i++)
        {
            botonesClaxons[i].SetEquipado(false);

        }
        claxonComprar.SetComprado(true);
        claxonComprar.SetEquipado(true);
        m_ControladorMenu.ReproducemeEste(claxonComprar.sonidoClaxonDerrape);
        DataController.instance.SetUltimoClaxonMontado(ultimoClaxonAComprar);
    }

    /// <summary>
    /// Not bought: the demo message, a confirmation or the no-money popup, as for accessories.
    /// Bought but not equipped: equip it alone, play it and save it. Already equipped: only plays
    /// its sound.
    /// </summary>
    public void AccionBotonSeleccionarComprarClaxon(int idClaxon)
    {
        BotonCartaClaxonDerrape clax = botonesClaxons[idClaxon - 1];
        if (!clax.comprado)
        {
            if(Config.monetizacion == Config.Monetizacion.Demo)
            {
                this.m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#mensajeDemoTaller");
            }
            else if (PlayerProgreso.instance.PuedoComprarClaxon(idClaxon))
            {
                this.ultimoClaxonAComprar = idClaxon;
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmacionDeCompra, PlayerProgreso.instance.PrecioDelClaxon(idClaxon).ToString(), 2);
            }
            else
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero,"",-1);
            }
        }
        else
        {
            if (!clax.equipado)
            {
                for (int i = 0; i < botonesClaxons.Length; i++)
                {
                    botonesClaxons[i].SetEquipado(false);
                }
                clax.SetEquipado(true);
                m_ControladorMenu.ReproducemeEste(clax.sonidoClaxonDerrape);
                DataController.instance.SetUltimoClaxonMontado(idClaxon);
            }
            else
            {
                m_ControladorMenu.ReproducemeEste(clax.sonidoClaxonDerrape);
            }

        }


    }

    /// <summary>
    /// Drift id kept for ConfirmacionDeCompraDerrape, set before the kind 3 confirmation popup.
    /// </summary>
    int ultimoDerrapeAComprar;
    /// <summary>
    /// Follows the horn purchase steps and also puts the drift on the current platform.
    /// </summary>
    public void ConfirmacionDeCompraDerrape()
    {
        BotonCartaClaxonDerrape derrapeComprar = botonesDerrape[ultimoDerrapeAComprar - 1];
        PlayerProgreso.instance.ComprarDerrape(ultimoDerrapeAComprar);

        for (int i = 0; i < botonesDerrape.Length; i++)
        {
            botonesDerrape[i].SetEquipado(false);

        }
        derrapeComprar.SetComprado(true);
        derrapeComprar.SetEquipado(true);
        m_ControladorMenu.ReproducemeEste(derrapeComprar.sonidoClaxonDerrape);
        DataController.instance.SetUltimoDerrapeMontado(ultimoDerrapeAComprar);
        selectorDeCoches.plataformaActual.ColocarDerrape(ultimoDerrapeAComprar);
    }

    /// <summary>
    /// Follows the horn logic, but an equipped drift calls ColocarDerrape again instead of playing
    /// a sound.
    /// </summary>
    public void AccionBotonSeleccionarComprarDerrape(int idDerrape)
    {
        BotonCartaClaxonDerrape der = botonesDerrape[idDerrape - 1];
        if (!der.comprado)
        {
            if (Config.monetizacion == Config.Monetizacion.Demo)
            {
                this.m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#mensajeDemoTaller");
            }
            else if (PlayerProgreso.instance.PuedoComprarDerrape(idDerrape))
            {
                this.ultimoDerrapeAComprar = idDerrape;
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmacionDeCompra, PlayerProgreso.instance.PrecioDelDerrape(idDerrape).ToString(), 3);
            }
            else
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero,"",-1);
            }
        }
        else
        {
            if (!der.equipado)
            {
                for (int i = 0; i < botonesDerrape.Length; i++)
                {
                    botonesDerrape[i].SetEquipado(false);
                }
                der.SetEquipado(true);
                m_ControladorMenu.ReproducemeEste(der.sonidoClaxonDerrape);
                DataController.instance.SetUltimoDerrapeMontado(idDerrape);
                selectorDeCoches.plataformaActual.ColocarDerrape(idDerrape);
            }
            else
            {
                selectorDeCoches.plataformaActual.ColocarDerrape(idDerrape);
            }

        }
    }

    /// <summary>
    /// Helmet id kept for ConfirmacionDeCompraCasco, set before the kind 4 confirmation popup.
    /// </summary>
    int ultimoCascoAComprar;
    /// <summary>
    /// Buys, equips and saves the helmet as mounted; the platform model only changes when the
    /// helmet panel closes.
    /// </summary>
    public void ConfirmacionDeCompraCasco()
    {

        BotonCartaClaxonDerrape cascoComprar = botonesCascos[ultimoCascoAComprar - 1];
        PlayerProgreso.instance.ComprarCasco(ultimoCascoAComprar);

        for (int i = 0; i < botonesCascos.Length; i++)
        {
            botonesCascos[i].SetEquipado(false);

        }
        cascoComprar.SetComprado(true);
        cascoComprar.SetEquipado(true);
        DataController.instance.SetUltimoCascoMontado(ultimoCascoAComprar);
    }

    /// <summary>
    /// Checks run in order: -1 shows the coming-soon popup; helmet 4, not bought and without
    /// Achilles, shows the Achilles popup; outside ArcadeVR, a rank-restricted card above the
    /// player's rank shows the rank needed, e.g. numeroRango 10 with rank 7 stops here. Only then
    /// does the buy or equip logic run, and an already equipped helmet does nothing.
    /// </summary>
    public void AccionBotonSeleccionarComprarCasco(int idCasco)
    {
        if (idCasco == -1)
        {
            this.m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ProximamenteCascos);
            return;
        }
        // Id minus one gives the card: helmet 4 is botonesCascos[3].
        BotonCartaClaxonDerrape cas = botonesCascos[idCasco - 1];
        if (idCasco == 4 && !cas.comprado && !achillersActivado)
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeAchilles);
            return;
        }
        if (Config.monetizacion != Config.Monetizacion.ArcadeVR && botonesCascos[idCasco - 1].restriccionDeRango && botonesCascos[idCasco - 1].numeroRango > PlayerProgreso.instance.GetRango())
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.RangoNecesarioCascos,"",botonesCascos[idCasco - 1].numeroRango); return;
        }
        if (!cas.comprado)
        {
            if (Config.monetizacion == Config.Monetizacion.Demo)
            {
                this.m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#mensajeDemoTaller");
            }
            else if (PlayerProgreso.instance.PuedoComprarCasco(idCasco))
            {
                this.ultimoCascoAComprar = idCasco;
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmacionDeCompra, PlayerProgreso.instance.PrecioDelCasco(idCasco).ToString(), 4);
            }
            else
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero,"",-1);
            }
        }
        else
        {
            if (!cas.equipado)
            {
                for (int i = 0; i < botonesCascos.Length; i++)
                {
                    botonesCascos[i].SetEquipado(false);
                }
                cas.SetEquipado(true);
                DataController.instance.SetUltimoCascoMontado(idCasco);
            }

        }

    }
    #endregion

    /// <summary>
    /// Goes back to the main menu, or to mission rewards while a gift is still waiting.
    /// </summary>
    public void AccionBotonCerrarMenuTaller()
    {
        if (!m_ControladorMenu.meQuedaRegaloPorRecoger)
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MenuPrincipal);
        else
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MisionesRewards);
    }

    /// <summary>
    /// A bought car is saved as "CochePersonal" and the workshop closes. For a car not yet bought,
    /// an enum value above 19 shows the demo message in Demo; otherwise ComprarCoche decides, and
    /// on success the car is saved, marked bought, the unlocked panel shown and the particles
    /// played.
    /// </summary>
    public void AccionBotonSeleccionarComprarCocheActual()
    {
        if (selectorDeCoches.plataformaActual.cocheComprado)
        {
            PersistentDataManager.SetInt("CochePersonal", (int)selectorDeCoches.plataformaActual.m_tipoCoche);

            AccionBotonCerrarMenuTaller();
        }
        else
        {            
            if ((int)selectorDeCoches.plataformaActual.m_tipoCoche > 19 && Config.monetizacion == Config.Monetizacion.Demo)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#mensajeDemoTaller");
            }
            else
            {
                if (PlayerProgreso.instance.ComprarCoche(selectorDeCoches.plataformaActual.idCoche))
                {
                    PersistentDataManager.SetInt("CochePersonal", (int)selectorDeCoches.plataformaActual.m_tipoCoche);
                    selectorDeCoches.ComprarCocheActual();
                    SetInfoCocheActual();
                    panelCocheBloqueado.SetActive(false);
                    panelCocheDesbloqueado.SetActive(true);
                    particulasComprarCoche.Play();
                }
                else
                {
                    m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero,"",-1);
                }
            }
        }

    }

    /// <summary>
    /// Set for 0.5 s after each press by CooldDownSubirNivel, so quick repeated presses give one
    /// upgrade.
    /// </summary>
    private bool subirNivelBloqueado = false;
    /// <summary>
    /// MejorarCoche returns -1 for the no-money popup and 1 to raise the level by one and refresh
    /// the bar; any other value leaves the UI unchanged. Example: level 6 to 7 shows "7/20" and
    /// fill 0.35; reaching 20 shows MAX instead of the next price.
    /// </summary>
    public void AccionBotonSubirNivelCocheActual()
    {
        if (subirNivelBloqueado)
        {
            return;
        }
        subirNivelBloqueado = true;

        int comprobacionPuedoMejorar = PlayerProgreso.instance.MejorarCoche(selectorDeCoches.plataformaActual.idCoche);
        if (comprobacionPuedoMejorar != -1)
        {
            if (comprobacionPuedoMejorar == 1)
            {
                selectorDeCoches.plataformaActual.nivelCoche++;
                textoBarraNivel.text = selectorDeCoches.plataformaActual.nivelCoche.ToString() + "/20";
                fillBarraNivel.fillAmount = selectorDeCoches.plataformaActual.nivelCoche / 20f;
                if (selectorDeCoches.plataformaActual.nivelCoche >= 20)
                {
                    textoPrecioSubirNivel.text = "MAX";
                }
                else
                {
                    textoPrecioSubirNivel.text = PlayerProgreso.instance.PrecioMejoraCoche(selectorDeCoches.plataformaActual.idCoche) + "$";
                }
                selectorDeCoches.plataformaActual.SubirNivelCoche();
            }

        }
        else
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero,"",-1);
        }

        StartCoroutine(CooldDownSubirNivel());
    }
    IEnumerator CooldDownSubirNivel()
    {
        yield return new WaitForSeconds(0.5f);
        subirNivelBloqueado = false;
    }

    /// <summary>
    /// Shows the locked panel with "#loading" while cars move; SetInfoCocheActual replaces it once
    /// a car gets focus.
    /// </summary>
    public void ApagarPanelesPorMovimientoDeCoche()
    {
        panelCocheBloqueado.SetActive(true);
        panelCocheDesbloqueado.SetActive(false);
        panelDerrapes.SetActive(false);
        panelClaxons.SetActive(false);

        textoBotonComprarElegir.text = LanguageManager.instance.DameTexto("#loading", textoBotonComprarElegir);
    }
    /// <summary>
    /// Runs on each selector focus event and after purchases and gifts. A bought car gets its card,
    /// team sprite, five accessory cards, level bar with price or MAX, and "#EquiparCoche"; one not
    /// bought gets its price and "#BuyThisCar".
    /// </summary>
    void SetInfoCocheActual()
    {
        if (selectorDeCoches.plataformaActual.cocheComprado)//si está comprado
        {
            panelCocheBloqueado.SetActive(false);
            panelCocheDesbloqueado.SetActive(true);
            panelDerrapes.SetActive(false);
            panelClaxons.SetActive(false);

            imagenCoche.sprite = selectorDeCoches.plataformaActual.spriteCartaCoche;
            imagenNombreEquipo.sprite = selectorDeCoches.DameSpriteDeMiEquipo();
            for (int i = 0; i < 5; i++)//panel gestionar accesorios
            {
                ControladorPlataformaSeleccionCoche.InfoAccesorios infoAccesorio = selectorDeCoches.plataformaActual.infoAccesorios[i];
                botonesCartaAccesorio[i].SetEstadoCarta(infoAccesorio.estadoDelAccesorio, infoAccesorio.spriteCartaAccesorio, infoAccesorio.idAccesorio);
            }

            // The level is cast to int for the label and the bar, on a scale where 20 is full.
            int nivelActualDelCoche = (int)selectorDeCoches.plataformaActual.nivelCoche;//panel mejorar coche
            textoBarraNivel.text = nivelActualDelCoche.ToString() + "/20";
            fillBarraNivel.fillAmount = nivelActualDelCoche / 20f;
            if (selectorDeCoches.plataformaActual.nivelCoche >= 20)
            {
                textoPrecioSubirNivel.text = "MAX";
            }
            else
            {
                textoPrecioSubirNivel.text = PlayerProgreso.instance.PrecioMejoraCoche(selectorDeCoches.plataformaActual.idCoche) + "$";
            }
            textoBotonComprarElegir.text = LanguageManager.instance.DameTexto("#EquiparCoche", textoBotonComprarElegir);

        }
        else//si no está comprado
        {
            panelCocheBloqueado.SetActive(true);
            panelCocheDesbloqueado.SetActive(false);
            panelDerrapes.SetActive(false);
            panelClaxons.SetActive(false);


            textoPrecioCoche.text = PlayerProgreso.instance.PrecioDelCoche(selectorDeCoches.plataformaActual.idCoche) + "$";
            textoBotonComprarElegir.text = LanguageManager.instance.DameTexto("#BuyThisCar", textoBotonComprarElegir);
        }

    }

    /// <summary>
    /// Marks each platform of the gifted car type as bought, focuses that car and refreshes the
    /// panels.
    /// </summary>
    public void AbrirPantallaYRecibirCoche(int idCoche)
    {
        Coches tipoCoche = PlayerProgreso.instance.TipoDeCocheConEsteCodigo(idCoche);
        selectorDeCoches.ActivarDesactivarSelector(true);
        foreach (ControladorPlataformaSeleccionCoche plataforma in selectorDeCoches.plataformasCoches)
        {
            if (plataforma.m_tipoCoche == tipoCoche) plataforma.cocheComprado = true;
        }
        selectorDeCoches.PonerCoche(tipoCoche, true);
        SetInfoCocheActual();
        particulasComprarCoche.Play();
    }
    /// <summary>
    /// Splits the gift id: integer division by 100 gives the car code and the last digit gives the
    /// slot, e.g. 1203 gives car 12 and slot 3 (index 2). The card is marked chosen and saved as
    /// mounted at once, while the platform fits it 0.3 s later.
    /// </summary>
    public void AbrirPantallaYRecibirAccesorio(int idAccesorio)
    {
        int cocheDelAccesorio = idAccesorio / 100;
        int numeroAccesorio = idAccesorio % 10;
        Coches tipoCoche = PlayerProgreso.instance.TipoDeCocheConEsteCodigo(cocheDelAccesorio);
        selectorDeCoches.ActivarDesactivarSelector(true);
        selectorDeCoches.PonerCoche(tipoCoche, true);
        SetInfoCocheActual();
        selectorDeCoches.plataformaActual.ActualizarEstadoCoche();

        ControladorPlataformaSeleccionCoche.InfoAccesorios accesorio = selectorDeCoches.plataformaActual.infoAccesorios[numeroAccesorio - 1];
        botonesCartaAccesorio[numeroAccesorio - 1].SetEstadoCarta(ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.escogida, accesorio.spriteCartaAccesorio, accesorio.idAccesorio);
        StartCoroutine(EsperaParaColocarAccesorioRegaloQueSeEstaAbriendoLaPantalla(numeroAccesorio));
        DataController.instance.HeMontadoEsteAccesorioPorDefecto(accesorio.idAccesorio, true);
        ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(ManagerMenu.instance.volanteDios.cocheEnMenuActual);
    }
    IEnumerator EsperaParaColocarAccesorioRegaloQueSeEstaAbriendoLaPantalla(int numeroAccesorio)
    {
        yield return new WaitForSeconds(0.3f);
        selectorDeCoches.plataformaActual.ColocarAccesorio(numeroAccesorio - 1, true);
    }
    /// <summary>
    /// Opens the horn panel and marks the card bought, so the normal selection call takes its
    /// bought branch and equips, plays and saves the horn; with keyboard input the card becomes the
    /// active button.
    /// </summary>
    public void AbrirPantallaYRecibirClaxon(int idClaxon)
    {
        AbrirPantalla();
        AccionBotonAbrirPanelClaxons();

        botonesClaxons[idClaxon - 1].SetComprado(true);
        AccionBotonSeleccionarComprarClaxon(idClaxon);
        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            this.transform.parent.GetComponent<ControladorMenuConBotones>().SetBotonActivo(botonesClaxons[idClaxon - 1]);
        }
    }
    /// <summary>
    /// Same as horns, but the selection, which places the drift on the platform, runs 0.5 s later
    /// through EsperaQueSubaLaPlataforma.
    /// </summary>
    public void AbrirPantallaYRecibirDerrape(int idDerrape)
    {
        AbrirPantalla();
        AccionBotonAbrirPanelDerrapes();

        botonesDerrape[idDerrape - 1].SetComprado(true);
        StartCoroutine(EsperaQueSubaLaPlataforma(idDerrape));
        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            this.transform.parent.GetComponent<ControladorMenuConBotones>().SetBotonActivo(botonesDerrape[idDerrape - 1]);
        }

    }

    /// <summary>
    /// With primeraVez true and helmet 4 not yet unlocked, adds it, saves progress and mounts it;
    /// in both cases marks card index 3 (helmet 4) bought. Does nothing before cascosCargados is
    /// set.
    /// </summary>
    public void ActivarAchilles(bool primeraVez = true)
    {
        if (cascosCargados)
        {
            if (primeraVez && !PlayerProgreso.instance.cascosDesbloqueados.Contains(4))
            {
                PlayerProgreso.instance.cascosDesbloqueados.Add(4);
                DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
                DataController.instance.SetUltimoCascoMontado(4);
            }
            botonesCascos[3].SetComprado(true);
        }
    }

    IEnumerator EsperaQueSubaLaPlataforma(int idDerrape)
    {
        yield return new WaitForSeconds(0.5f);
        AccionBotonSeleccionarComprarDerrape(idDerrape);
    }

}
