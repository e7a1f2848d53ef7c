/*
 * Drives the menu scene's screen navigation. Each navigation method hides every screen through
 * ApagarTodasLasPantallas, activates one ManagerPantallaBase and records it in
 * mano.managerPantallaActual. Update sends every back press to SalirDeMenuActual, which branches
 * on that recorded screen and on flags set here (vengoDeCarera, heDeVolverAPantallaCarrera,
 * estoyEnTallerPorqueMeHanRegaladoAlgo, estoyMisionesComenzarPartida) to choose where to return,
 * using ultimaPantalla to restore the screen left for the missions screen. After its delays, Start
 * reads PlayerProgreso to open the achievements, trophies or end-of-race screen when the scene is
 * entered after a race. The top bar is repainted from PlayerProgreso whenever all screens are
 * hidden, and helper methods turn unlocked content, stars, rank and fusions into whole
 * percentages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Progreso;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.SocialPlatforms;
using Random = UnityEngine.Random;

/// <summary>
/// Needs a ControladorUICursores on the same GameObject, because Awake fetches it with GetComponent
/// and almost every navigation path moves its cursor.
/// </summary>
public class UIManager : MonoBehaviour {

    /// <summary>
    /// Button the cursor jumps to when Start opens the achievements screen after a race. The cursor
    /// is placed on the top bar at that point.
    /// </summary>
    public BotonUICursores botonX;
    public GameObject popUpNotienesDinero;
    public GameObject popUpComingSoon;
    public ManagerAnimacionesChica animacionesChica;
    public TMP_FontAsset riffic;
    public TMP_FontAsset fuenteAlternativa;
    public TMP_FontAsset rifficNegra;
    public TMP_FontAsset fuenteAlternativaNegra;
    public bool estoyEscogiendoCocheCarreraRapida;
    public GameObject barraSuperior;
    public GameObject objetosApagarBarraSuperior;
    public Transform transformCamaraTaller;
    public Transform transformCamaraCarreraRapida;
    public GestorMejorasTaller mejorasTaller;
    public PlayerProgreso playerProgreso;
    public JugadorEscogerCoche selectorCoche;
    public VolanteDios volanteDios;

    /// <summary>
    /// Found by name in Start, according to the platform value, and only used there to locate the
    /// eye camera.
    /// </summary>
    GameObject goPlayer;
    public ManagerPantallaBase pantallaMainMenu;
    public ManagerPantallaBase pantallaConfig;
    public ManagerPantallaBase pantallaProgresoOffline;
    public ManagerPantallaBase pantallaProgresoOnline;
    public ManagerPantallaBase pantallaCarreraRapida;
    public ManagerPantallaBase pantallaTaller;
    public ManagerPantallaBase pantallaOpciones;
    public ManagerPantallaBase pantallaMisiones;
    public ManagerPantallaBase pantallaFinPartida;
    public ManagerPantallaBase pantallaRango;
    public ManagerPantallaBase pantallaMisionesAlEmpezar;
    public ManagerPantallaBase pantallaAchievements;
    private GameManager gameManager;

    public AudioSource sonidoAtras;
    public AudioSource sonidoAdelante;

    public EjemploManoRayo mano;
    public Transform posicionCabeza;
    public Transform posicionCabezaNoVR;
    public Transform cabeza;
    public GameObject cocheActual;

    public GameObject fondoTK;

    /// <summary>
    /// Filled in Awake from this same GameObject, so it is hidden in the inspector.
    /// </summary>
    [HideInInspector]
    public ControladorUICursores controladorCursores;

    /// <summary>
    /// Replaced with a new list, never appended to, each time RellenarListaPWUPS runs.
    /// </summary>
    public List<Powerup.TipoPowerup> listaPowerUpsRecienUsados = new List<Powerup.TipoPowerup>();

    /// <summary>
    /// When true, backing out of the missions screen returns to the circuit selection of the
    /// start-missions screen. It is cleared on that path and when leaving the offline progress
    /// screen.
    /// </summary>
    public bool estoyMisionesComenzarPartida;
    /// <summary>
    /// Code written by IrMisiones for the screen left: 1 main menu, 2 offline progress, 3 online
    /// progress, 4 quick race, 5 workshop. Any other screen is stored as 1.
    /// </summary>
    public int ultimaPantallaVisitada;

    /// <summary>
    /// Set by Start when the scene is entered after a race. It makes SalirDeMenuActual pick the
    /// return screen from Config.modoDeJuego instead of from ultimaPantalla.
    /// </summary>
    public bool heDeVolverAPantallaCarrera;

    /// <summary>
    /// Adds 10000 coins directly to the progress singleton, then repaints the top bar so the money
    /// text shows the new total at once.
    /// </summary>
    public void DameDinero() {
        PlayerProgreso.instance.monedas = PlayerProgreso.instance.monedas + 10000;
        ActualizarBarraSuperior();
    }

    /// <summary>
    /// Selection saved when a popup opens, so closing it can put the cursor back where it was. It
    /// stays null until the matching Activar method has run once.
    /// </summary>
    BotonUICursores botonAntesDeAbrirNoMoney;
    BotonUICursores botonAntesDeAbrirComingSoon;

    public BotonUICursores botonCerrarNoMoney;
    public BotonUICursores botonCerrarComingSoon;

    /// <summary>
    /// Resets the player's accept and back flags first, so a flag still set is not acted on by the
    /// restored selection. It then hides the popup and moves the cursor back to the button saved by
    /// ActivarPanelSinDinero.
    /// </summary>
    public void CerrarPopUpNoTienesDinero() {
        AccionesJugador.instance.aceptar = false;
        AccionesJugador.instance.atras = false;
        popUpNotienesDinero.SetActive(false);
        controladorCursores.CambiarBotonActual(botonAntesDeAbrirNoMoney, ControladorUICursores.Direcciones.ninguna, true);
    }

    /// <summary>
    /// Same steps as CerrarPopUpNoTienesDinero, for the coming-soon popup and the button saved by
    /// ActivarPanelComingSoon.
    /// </summary>
    public void CerrarPopUpComingSoon() {
        AccionesJugador.instance.aceptar = false;
        AccionesJugador.instance.atras = false;
        popUpComingSoon.SetActive(false);
        controladorCursores.CambiarBotonActual(botonAntesDeAbrirComingSoon, ControladorUICursores.Direcciones.ninguna, true);
    }


    /// <summary>
    /// Copies PlayerProgreso's comparison of fusions done in the race into the list. It returns
    /// true only when at least one entry came back; for example, an empty result gives false. Start
    /// uses this to decide whether the achievements screen opens first.
    /// </summary>
    public bool RellenarListaPWUPS()
    {
        bool falso = false;
        listaPowerUpsRecienUsados = new List<Powerup.TipoPowerup>(playerProgreso.CompararFusionesRealizadasEnCarrera());
     
        if (listaPowerUpsRecienUsados.Count > 0)
        {
            falso = true;
        }

        return falso;
    }

    /// <summary>
    /// Saves the current cursor button before moving the cursor to the popup's close button, so
    /// CerrarPopUpNoTienesDinero can restore it.
    /// </summary>
    public void ActivarPanelSinDinero() {
        popUpNotienesDinero.SetActive(true);
        botonAntesDeAbrirNoMoney = controladorCursores.botonAcual;
        controladorCursores.CambiarBotonActual(botonCerrarNoMoney, ControladorUICursores.Direcciones.ninguna, true);
    }

    public void ActivarPanelComingSoon() {
        popUpComingSoon.SetActive(true);
        botonAntesDeAbrirComingSoon = controladorCursores.botonAcual;
        controladorCursores.CambiarBotonActual(botonCerrarComingSoon, ControladorUICursores.Direcciones.ninguna, true);
    }

    public void ReproduceSonidoAdelante() {
    }

    public void ReproduceSonidoAtras() {
    }

    /// <summary>
    /// Runs as a coroutine. Awake has already cached gameManager and the cursor controller, so they
    /// are ready for this code.
    /// </summary>
    IEnumerator Start() {
        
        gameManager.tipoCamara = GameManager.TipoCamara.camara3d;
        // The player lookup below runs only after this delay, so the platform's player clone must
        // exist 0.1 s into the scene rather than on the first frame.
        yield return new WaitForSeconds(0.1f);
        switch (GameManager.instance.plataforma) {
            case GameManager.PlataformaJuego.SteamVR:
                goPlayer = GameObject.Find("PlayerSteam(Clone)");
                break;
            case GameManager.PlataformaJuego.Oculus:
                goPlayer = GameObject.Find("PlayerOpenVR(Clone)");
                break;
            case GameManager.PlataformaJuego.PS4:
                goPlayer = GameObject.Find("PlayerPS4(Clone)");
                break;

        }

        // The eye camera is searched directly under the player first. If it is not there, the
        // search tries one level down under "Camera (head)", so both rig layouts fill cabeza.
        cabeza = goPlayer.transform.Find("Camera (eye)");
        if (!cabeza)
            cabeza = goPlayer.transform.Find("Camera (head)/Camera (eye)");

        // Only entered when the progress flag says the scene follows a race. The checks then open
        // the first screen that applies, in this order: achievements if any fusions were recorded,
        // trophies if the new-trophy key is 1, otherwise the end-of-race screen.
        if (Progreso.PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera) {
            yield return new WaitForSeconds(0.1f);
            heDeVolverAPantallaCarrera = true;

            if (RellenarListaPWUPS())
            {
                // vengoDeCarera stays true so that backing out of achievements, and then out of
                // trophies, walks on toward the end-of-race screen instead of the main menu.
                vengoDeCarera = true;
                ApagarTodasLasPantallas();
                mano.managerPantallaActual = pantallaAchievements;
                pantallaAchievements.gameObject.SetActive(true);
                ApagarObjetosBarraSuperior(false);
                // The cursor starts on the top bar. botonAntesDeSubirABarraSuperior is set to the
                // achievements screen's first button, so leaving the bar lands there.
                controladorCursores.CambiarBotonActual(botonX, ControladorUICursores.Direcciones.ninguna, true);
                controladorCursores.enBarraSuperior = true;
                controladorCursores.botonAntesDeSubirABarraSuperior = pantallaAchievements.GetComponent<PantallaUICursores>().botonAlAbrirPantalla;
            }
            else
            if (PersistentDataManager.GetInt("HeConseguidoNuevoTrofeo", 0) == 1)
            {
                vengoDeCarera = true;
                ApagarTodasLasPantallas();
                mano.managerPantallaActual = pantallaRango;
                pantallaRango.gameObject.SetActive(true);
                pantallaRango.GetComponent<ManagerPantallaRango>().AbrirPantallaTrofeos();
            }
            else
            {
                ApagarTodasLasPantallas();
                mano.managerPantallaActual = pantallaFinPartida;
                pantallaFinPartida.gameObject.SetActive(true);
                // Only this final path clears mostrarProgresoPorqueVengoDeCarrera. The
                // achievements and trophies paths leave it set until SalirDeMenuActual reaches the
                // end-of-race screen.
                PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera = false;
                ApagarObjetosBarraSuperior(false);
                vengoDeCarera = false;
            }
        }
    }

    /// <summary>
    /// Shows the top-bar objects every time this component is enabled. Screens opened later may
    /// hide them again.
    /// </summary>
    private void OnEnable() {
        ApagarObjetosBarraSuperior(true);
    }

    /// <summary>
    /// True while the screens opened after a race are still being stepped through.
    /// SalirDeMenuActual resets it when it reaches the end-of-race screen.
    /// </summary>
    public bool vengoDeCarera;

    /// <summary>
    /// Remembers which screen was open, both as a code and as a reference, so backing out of
    /// missions can return to it. The current screen must be recorded before
    /// ApagarTodasLasPantallas and the reassignment of mano.managerPantallaActual below.
    /// </summary>
    public void IrMisiones() {
        controladorCursores.enBarraSuperior = false;        
        

        if (mano.managerPantallaActual == pantallaMainMenu) {
            ultimaPantallaVisitada = 1;
            ultimaPantalla = pantallaMainMenu;            
        } else
        if (mano.managerPantallaActual == pantallaProgresoOffline) {
            ultimaPantallaVisitada = 2;
            ultimaPantalla = pantallaProgresoOffline;            
        } else
        if (mano.managerPantallaActual == pantallaProgresoOnline) {
            ultimaPantallaVisitada = 3;
            ultimaPantalla = pantallaProgresoOnline;            
        } else
        if (mano.managerPantallaActual == pantallaCarreraRapida) {
            ultimaPantallaVisitada = 4;
            ultimaPantalla = pantallaCarreraRapida;            
        }
        else
        if (mano.managerPantallaActual == pantallaTaller) {
            ultimaPantallaVisitada = 5;
            ultimaPantalla = pantallaTaller;            
        }    
        
        else {
            ultimaPantallaVisitada = 1;
            ultimaPantalla = pantallaMainMenu;            
        }

        ApagarObjetosBarraSuperior(false);
        ApagarTodasLasPantallas();
        mano.managerPantallaActual = pantallaMisiones;
        pantallaMisiones.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every screen, then shows config with the background and without the top-bar objects.
    /// The cursor is taken off the top bar so navigation stays inside the screen.
    /// </summary>
    public void IrConfig() {        
        ApagarTodasLasPantallas();
        pantallaConfig.gameObject.SetActive(true);
        mano.managerPantallaActual = pantallaConfig;
        fondoTK.SetActive(true);
        ApagarObjetosBarraSuperior(false);
        controladorCursores.enBarraSuperior = false;
    }

    /// <summary>
    /// Same steps as IrConfig, for the rank screen.
    /// </summary>
    public void IrRango() {
        ApagarTodasLasPantallas();
        pantallaRango.gameObject.SetActive(true);
        mano.managerPantallaActual = pantallaRango;
        fondoTK.SetActive(true);
        ApagarObjetosBarraSuperior(false);
        controladorCursores.enBarraSuperior = false;
    }

    /// <summary>
    /// Deactivates every screen GameObject and then repaints the top bar. Callers activate the
    /// screen they want afterwards, and each call pays for a full top-bar refresh.
    /// </summary>
    public void ApagarTodasLasPantallas() {
        pantallaMainMenu.gameObject.SetActive(false);
        pantallaConfig.gameObject.SetActive(false);
        pantallaProgresoOffline.gameObject.SetActive(false);
        pantallaTaller.gameObject.SetActive(false);
        pantallaCarreraRapida.gameObject.SetActive(false);
        pantallaProgresoOnline.gameObject.SetActive(false);
        pantallaMisiones.gameObject.SetActive(false);
        pantallaFinPartida.gameObject.SetActive(false);
        pantallaCarreraRapida.gameObject.SetActive(false);
        pantallaRango.gameObject.SetActive(false);
        pantallaMisionesAlEmpezar.gameObject.SetActive(false);
        pantallaAchievements.gameObject.SetActive(false);
        ActualizarBarraSuperior();

    }


    /// <summary>
    /// tipoCoche and numAccesorio default to -1 and are passed unchanged to VerRegalo. The flag set
    /// here makes backing out of the workshop return to the missions screen instead of the main
    /// menu.
    /// </summary>
    public void IrATallerParaVerRegalo(ManagerPantallaFinalCarrera.EstadoBotonCarta tipoRegalo, int tipoCoche = -1, int numAccesorio = -1) {
        if (tipoRegalo != ManagerPantallaFinalCarrera.EstadoBotonCarta.Coche) {
            // For every gift except a car, the car selector is locked in place while the gift is
            // shown.
            selectorCoche.noPuedoMovermePorqueVengoDeRecibirRegalo = true;
        }

        
        mano.managerPantallaActual = pantallaTaller;
        estoyEnTallerPorqueMeHanRegaladoAlgo = true;
        ApagarTodasLasPantallas();
        fondoTK.SetActive(false);
        // noHacerEnable must be set before SetActive(true), because the workshop's enable logic
        // runs during that call. The gift is shown only after the screen is active.
        pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>().noHacerEnable = true;
        pantallaTaller.gameObject.SetActive(true);
        pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>().VerRegalo(tipoRegalo, tipoCoche, numAccesorio);
    }

    public TextMeshProUGUI numeroRango;
    public TextMeshProUGUI textoPorcentajeMision;
    public TextMeshProUGUI textoDinero;

    public Image imagenCromoDificil;
    public Image imagenCromoFacil;
    public Sprite cromoCompletado;
    public Sprite cromoNoCompletado;
    public Image imagenFacilCompletado;
    public Image imagenDificilCompletado;

    public Sprite tipoCromoAccesorio;
    public Sprite tipoCromoCircuito;
    public Sprite tipoCromoClaxon;
    public Sprite tipoCromoCoche;
    public Sprite tipoCromoMonedas;
    public Sprite tipoCromoRango;

    /// <summary>
    /// XP ratio of the hard mission's requirement; it is written to the top bar's fill image.
    /// </summary>
    float porcentajeDeBarraDeExperiencia;
    public Image barraDeExperienciaSuperior;

    public Sprite regaloACoger;
    public Sprite noPuedoRecogerRegalo;

    public Sprite[] imgCircuitos;

    /// <summary>
    /// Set by IrATallerParaVerRegalo and cleared when SalirDeMenuActual leaves the workshop back to
    /// missions.
    /// </summary>
    public bool estoyEnTallerPorqueMeHanRegaladoAlgo;


    /// <summary>
    /// Rebuilds every top-bar value from PlayerProgreso: rank, XP against the hard mission's
    /// requirement, coins, mission stickers and the XP fill. It runs on each
    /// ApagarTodasLasPantallas call.
    /// </summary>
    public void ActualizarBarraSuperior() {
        // Ranks below 10 get a leading zero, so rank 7 reads "RANK 07" and rank 12 reads "RANK
        // 12".
        if (playerProgreso.GetRango() < 10) {
            numeroRango.text = "RANK 0" + playerProgreso.GetRango().ToString();
        }
        else {
            numeroRango.text = "RANK " + playerProgreso.GetRango().ToString();
        }

        // With 150 XP and a requirement of 300 the text reads "150/300XP".
        textoPorcentajeMision.text = playerProgreso.puntosXp + "/" + playerProgreso.misionDificilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual()+"XP";
        textoDinero.text = playerProgreso.monedas.ToString() + "$";
        ActualizarImagenesMisiones();
        // Both values are cast to float so the division is not truncated: 150 / 300 gives 0.5.
        // Image.fillAmount clamps the value to 0..1, so XP above the requirement shows a full bar.
        porcentajeDeBarraDeExperiencia = (float)playerProgreso.puntosXp / (float)playerProgreso.misionDificilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual();

        barraDeExperienciaSuperior.fillAmount = porcentajeDeBarraDeExperiencia;
    }

    /// <summary>
    /// Despite the name, true shows the top-bar objects and false hides them.
    /// </summary>
    public void ApagarObjetosBarraSuperior(bool activar)
    {
        objetosApagarBarraSuperior.SetActive(activar);
    }

    /// <summary>
    /// A mission shows the completed sticker only in the completadaSinCobrar state; every other
    /// state shows the not-completed one.
    /// </summary>
    public void ActualizarImagenesMisiones() {
        if (playerProgreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar) {
            imagenFacilCompletado.sprite = cromoCompletado;
        } else {
            imagenFacilCompletado.sprite = cromoNoCompletado;
        }
        if (playerProgreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar) {
            imagenDificilCompletado.sprite = cromoCompletado;
        } else {
            imagenDificilCompletado.sprite = cromoNoCompletado;
        }

        // Reward slot 1 sets the hard-mission icon and slot 2 the easy-mission icon. A reward type
        // outside the six listed leaves the previous sprite in place.
        if (playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Accesorio)
            imagenCromoDificil.sprite = tipoCromoAccesorio;
        else if (playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Circuito)
            imagenCromoDificil.sprite = tipoCromoCircuito;
        else if (playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Claxon)
            imagenCromoDificil.sprite = tipoCromoClaxon;
        else if (playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Coche)
            imagenCromoDificil.sprite = tipoCromoCoche;
        else if (playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Monedas)
            imagenCromoDificil.sprite = tipoCromoMonedas;
        else if (playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Rango)
            imagenCromoDificil.sprite = tipoCromoRango;

        if (playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Accesorio)
            imagenCromoFacil.sprite = tipoCromoAccesorio;
        else if (playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Circuito)
            imagenCromoFacil.sprite = tipoCromoCircuito;
        else if (playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Claxon)
            imagenCromoFacil.sprite = tipoCromoClaxon;
        else if (playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Coche)
            imagenCromoFacil.sprite = tipoCromoCoche;
        else if (playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Monedas)
            imagenCromoFacil.sprite = tipoCromoMonedas;
        else if (playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Rango)
            imagenCromoFacil.sprite = tipoCromoRango;
    }



    /// <summary>
    /// Screen to return to from missions, set by IrMisiones. SalirDeMenuActual overwrites it on
    /// exit, except on the paths that return early.
    /// </summary>
    ManagerPantallaBase ultimaPantalla;
    /// <summary>
    /// While true, Update ignores back presses entirely.
    /// </summary>
    [HideInInspector]
    public bool noPermitirEsc;

    /// <summary>
    /// Handles one back press, driven by mano.managerPantallaActual. _ultimaPantalla starts as the
    /// main menu and is copied into ultimaPantalla at the end, so every branch that does not set it
    /// leaves the main menu as the remembered screen. The two early returns in the workshop branch
    /// skip that copy.
    /// </summary>
    public void SalirDeMenuActual() {
        ManagerPantallaBase _ultimaPantalla = pantallaMainMenu;
        ManagerNuevaPantallaTaller mpt = pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>();

        // Screens are hidden first, except on the missions screen while gifts are being collected,
        // or while the workshop's horn or drift submenu is open. In those cases the current screen
        // must stay visible for the branches below.
        if (!(mano.managerPantallaActual == pantallaMisiones && PlayerProgreso.instance.RecogiendoRegalos))
        {
            if (!mpt.enMenuClaxons && !mpt.enMenuDerrapes)
            {
                ApagarTodasLasPantallas();
            }
        }

        controladorCursores.enBarraSuperior = false;

        // Backing out of the main menu re-shows it with its first button selected, then asks the
        // application to quit. Unity ignores Application.Quit inside the editor, so there the menu
        // simply stays.
        if (mano.managerPantallaActual == pantallaMainMenu) {
            //Salgo del juego
            pantallaMainMenu.gameObject.SetActive(true);
            controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
            ApagarObjetosBarraSuperior(true);

            _ultimaPantalla = pantallaMainMenu;

            Application.Quit();
        } else if (mano.managerPantallaActual == pantallaProgresoOffline) {
            estoyMisionesComenzarPartida = false;
            pantallaMainMenu.gameObject.SetActive(true);
            controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);            
            _ultimaPantalla = pantallaMainMenu;
            mano.managerPantallaActual = pantallaMainMenu;
            fondoTK.SetActive(true);
            ApagarObjetosBarraSuperior(true);

        }
        else if (mano.managerPantallaActual == pantallaTaller) {
            
            // An open horn or drift submenu is only closed. The screen is still visible because of
            // the earlier guard, and the method returns before ultimaPantalla is touched.
            if (mpt.enMenuClaxons || mpt.enMenuDerrapes)
            {
                mpt.CerrarMenus();
                return;
            }

            // After viewing a gift, back returns to missions. noHacerEnable is set before
            // activation so that screen's enable logic is skipped, and the early return leaves
            // ultimaPantalla unchanged.
            if (estoyEnTallerPorqueMeHanRegaladoAlgo) {
                estoyEnTallerPorqueMeHanRegaladoAlgo = false;                
                pantallaMisiones.GetComponent<ManagerPantallaFinalCarrera>().noHacerEnable = true;
                mano.managerPantallaActual = pantallaMisiones;
                fondoTK.SetActive(true);
                _ultimaPantalla = pantallaTaller;
                pantallaMisiones.gameObject.SetActive(true);
                return;
            }
            else {
                pantallaMainMenu.gameObject.SetActive(true);
                controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                _ultimaPantalla = pantallaMainMenu;
                mano.managerPantallaActual = pantallaMainMenu;
                fondoTK.SetActive(true);
                ApagarObjetosBarraSuperior(true);
                // The personal car is read from persisted data (default 0), so the selector shows
                // it again after browsing other cars in the workshop.
                selectorCoche.ForzarCoche((Coches)PersistentDataManager.GetInt("CochePersonal", 0));
            }
        } else if (mano.managerPantallaActual == pantallaMisiones || mano.managerPantallaActual == pantallaMisionesAlEmpezar) {
            // While gifts are being collected, back only closes the cards. On the missions screen
            // that screen was not hidden earlier; on the start-missions screen the earlier guard
            // did not apply.
            if (PlayerProgreso.instance.RecogiendoRegalos)
            {
                mano.managerPantallaActual.GetComponent<ManagerPantallaFinalCarrera>().CerrarCartas();
            }
            else { 

                // Background flag applied once at the end of this branch. Sub-paths switch it off
                // when they return to a screen that shows its own scene, such as the main menu or
                // the workshop.
                bool _fondoTK = true;



                // After a race, the return screen follows the game mode. Only the three listed
                // modes are handled; any other mode shows nothing new here.
                if (heDeVolverAPantallaCarrera) {

                    if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline) {
                        // The condition needs three things: the current screen is missions, both
                        // saved old mission states equal 1, and XP reaches the easy mission's
                        // requirement. When it holds, the main menu is shown, and ultimaPantalla
                        // is activated and recorded as the current screen.
                        if (mano.managerPantallaActual == pantallaMisiones && PersistentDataManager.GetInt("AntiguoEstadoMision1", 0) == 1 && PersistentDataManager.GetInt("AntiguoEstadoMision2", 0) == 1 && playerProgreso.puntosXp >= playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual()) {

                            ApagarTodasLasPantallas();
                            pantallaMainMenu.gameObject.SetActive(true);
                            controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                            
                            if (ultimaPantalla == pantallaMainMenu) {
                                _fondoTK = false;
                            }
                            mano.managerPantallaActual = ultimaPantalla;
                            ultimaPantalla.gameObject.SetActive(true);
                            ApagarObjetosBarraSuperior(true);
                        }
                        // These steps run whatever the condition gave. The current screen is
                        // finally recorded as offline progress, and both ultimaPantalla and the
                        // main menu end up active.
                        _ultimaPantalla = pantallaMainMenu;
                        controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                        mano.managerPantallaActual = pantallaProgresoOffline;
                        ApagarObjetosBarraSuperior(true);
                        ultimaPantalla.gameObject.SetActive(true);
                        pantallaMainMenu.gameObject.SetActive(true);
                    }
                    else if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline) {
                        pantallaProgresoOnline.gameObject.SetActive(true);
                        controladorCursores.CambiarBotonActual(pantallaProgresoOnline.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);

                        _ultimaPantalla = pantallaProgresoOnline;
                        mano.managerPantallaActual = pantallaProgresoOnline;
                        ApagarObjetosBarraSuperior(false);
                    }
                    else if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida) {
                        pantallaCarreraRapida.gameObject.SetActive(true);
                        controladorCursores.CambiarBotonActual(pantallaCarreraRapida.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                        _ultimaPantalla = pantallaCarreraRapida;
                        mano.managerPantallaActual = pantallaCarreraRapida;
                        ApagarObjetosBarraSuperior(false);
                    }
                }
                else {
                    // When missions were opened on the way into a race, the start-missions screen
                    // goes back to circuit selection. Offline progress is recorded as the current
                    // screen.
                    if (estoyMisionesComenzarPartida) {
                        pantallaMisionesAlEmpezar.GetComponent<ManagerPantallaMisionesAlEmpezar>().VolverSeleccionCircuito();
                        _ultimaPantalla = pantallaMisionesAlEmpezar;
                        mano.managerPantallaActual = pantallaProgresoOffline;
                        estoyMisionesComenzarPartida = false;
                        ApagarObjetosBarraSuperior(true);

                    } else {
                        // Same three-part condition as in the race branch. Here it leads straight
                        // to the main menu; otherwise control returns to the screen IrMisiones
                        // remembered.
                        if (mano.managerPantallaActual == pantallaMisiones && PersistentDataManager.GetInt("AntiguoEstadoMision1", 0) == 1 && PersistentDataManager.GetInt("AntiguoEstadoMision2", 0) == 1 && playerProgreso.puntosXp >= playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual()) {
                            pantallaMainMenu.gameObject.SetActive(true);
                            mano.managerPantallaActual = pantallaMainMenu;
                            ApagarObjetosBarraSuperior(true);
                            controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                            ultimaPantalla = pantallaMainMenu;

                        } else {
                            // ultimaPantalla must already be set, normally by IrMisiones, because
                            // its PantallaUICursores is read here. Returning to the workshop turns
                            // the background off.
                            ultimaPantalla.gameObject.SetActive(true);
                            controladorCursores.CambiarBotonActual(ultimaPantalla.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                            if (ultimaPantalla == pantallaTaller) {
                                _fondoTK = false;
                            }
                            mano.managerPantallaActual = ultimaPantalla;
                            ApagarObjetosBarraSuperior(true);
                        }

                    }
                }
                fondoTK.SetActive(_fondoTK);
            }
        }
        else if (mano.managerPantallaActual == pantallaCarreraRapida) {
            if (pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().estoyPanelCoche) {
                pantallaCarreraRapida.gameObject.SetActive(true);
                controladorCursores.CambiarBotonActual(pantallaCarreraRapida.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                _ultimaPantalla = pantallaCarreraRapida;
                pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().VolverEscogerCircuito();
            } else if (pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().estoyPanelOpciones) {
                _ultimaPantalla = pantallaCarreraRapida;
                selectorCoche.EncenderApagarCamara(true);
                pantallaCarreraRapida.gameObject.SetActive(true);
                selectorCoche.ForzarCoche((Coches)PersistentDataManager.GetInt("CochePersonal", 0));
                pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().panelOpciones.SetActive(false);
                pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().panelEscogerCoche.SetActive(true);
                selectorCoche.SubirUnaPlataforma();
                selectorCoche.estoyCarreraRapida = true;
                controladorCursores.CambiarBotonActual(pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().botonOpciones, ControladorUICursores.Direcciones.ninguna, true);
                pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().VolverEscogerCoche();
                ApagarObjetosBarraSuperior(false);
                fondoTK.SetActive(false);
                pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().estoyPanelCoche = true;
                selectorCoche.ForzarCoche((Coches)PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28), true);
                selectorCoche.enPantallaDeSeleccionDeCoche = true;
                selectorCoche.platafomaArriba = true;
            } else {
                pantallaMainMenu.gameObject.SetActive(true);
                controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                _ultimaPantalla = pantallaMainMenu;
                mano.managerPantallaActual = pantallaMainMenu;
                fondoTK.SetActive(true);
                pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().panelEscogerCircuito.SetActive(true);
                pantallaCarreraRapida.GetComponent<ManagerPantallaCarreraRapida>().panelEscogerCoche.SetActive(false);
                ApagarObjetosBarraSuperior(true);
                selectorCoche.ForzarCoche((Coches)PersistentDataManager.GetInt("CochePersonal", 0));
            }

        }
        else if (mano.managerPantallaActual == pantallaRango) {
            if (pantallaRango.GetComponent<ManagerPantallaRango>().estoyTeclado) {

                pantallaRango.gameObject.SetActive(true);
                pantallaRango.GetComponent<ManagerPantallaRango>().VolverSinGuardar();
                pantallaRango.GetComponent<ManagerPantallaRango>().ActualizarEstadisticas();
            } else if (pantallaRango.GetComponent<ManagerPantallaRango>().estoyBanderas) {
                pantallaRango.GetComponent<ManagerPantallaRango>().CerrarPanelBanderas();
                pantallaRango.gameObject.SetActive(true);
                controladorCursores.CambiarBotonActual(pantallaRango.GetComponent<ManagerPantallaRango>().botonNombre, ControladorUICursores.Direcciones.ninguna, true);
                pantallaRango.GetComponent<ManagerPantallaRango>().ActualizarEstadisticas();
            }else if (pantallaRango.GetComponent<ManagerPantallaRango>().estoyTrofeos)
            {
                // After a race, leaving trophies ends the post-race chain on the end-of-race
                // screen and clears both post-race flags. Outside a race it only closes the
                // trophies panel.
                if (vengoDeCarera)
                {
                    pantallaRango.GetComponent<ManagerPantallaRango>().SalirTrofeos();
                    ApagarTodasLasPantallas();
                    mano.managerPantallaActual = pantallaFinPartida;
                    pantallaFinPartida.gameObject.SetActive(true);
                    PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera = false;
                    ApagarObjetosBarraSuperior(false);
                    vengoDeCarera = false;
                }
                else
                {
                    pantallaRango.GetComponent<ManagerPantallaRango>().SalirTrofeos();
                    pantallaRango.gameObject.SetActive(true);
                }
            }
            else {
                pantallaMainMenu.gameObject.SetActive(true);
                controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                _ultimaPantalla = pantallaMainMenu;
                mano.managerPantallaActual = pantallaMainMenu;
                fondoTK.SetActive(true);
                ApagarObjetosBarraSuperior(true);
                pantallaRango.GetComponent<ManagerPantallaRango>().ActualizarEstadisticas();
            }
        }
        else if (mano.managerPantallaActual == pantallaAchievements)
        {
            // From the achievements screen after a race, a saved new-trophy value of 1 sends the
            // player to trophies next. Otherwise the end-of-race screen opens and the post-race
            // flags are cleared.
            if (vengoDeCarera)
            {
                if (PersistentDataManager.GetInt("HeConseguidoNuevoTrofeo", 0) == 1)
                {
                    ApagarTodasLasPantallas();
                    mano.managerPantallaActual = pantallaRango;
                    pantallaRango.gameObject.SetActive(true);
                    pantallaRango.GetComponent<ManagerPantallaRango>().AbrirPantallaTrofeos();
                    ApagarObjetosBarraSuperior(false);
                }
                else
                {
                    ApagarTodasLasPantallas();
                    mano.managerPantallaActual = pantallaFinPartida;
                    pantallaFinPartida.gameObject.SetActive(true);
                    PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera = false;
                    ApagarObjetosBarraSuperior(false);
                    vengoDeCarera = false;
                }
                

            }
            else
            {
                ApagarTodasLasPantallas();
                mano.managerPantallaActual = pantallaRango;
                pantallaRango.gameObject.SetActive(true);
                ApagarObjetosBarraSuperior(false);
            }
        }
        else {
            pantallaMainMenu.gameObject.SetActive(true);
            controladorCursores.CambiarBotonActual(pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
            _ultimaPantalla = pantallaMainMenu;
            mano.managerPantallaActual = pantallaMainMenu;
            fondoTK.SetActive(true);
            ApagarObjetosBarraSuperior(true);
        }
        ultimaPantalla = _ultimaPantalla;
    }

    private Coches DameMiCocheEnFuncionDelNombre(string nombreCoche) {
        switch (nombreCoche) {
            case "AlfaRomeo":
                return Coches.AlfaRomeo;
            case "Bmw":
                return Coches.Bmw;
            case "Bugatti":
                return Coches.Bugatti;
            case "Citroen2Caballos":
                return Coches.Citroen2Caballos;
            case "Competicion":
                return Coches.Competicion;
            case "Delorean":
                return Coches.Delorean;
            case "Escarabajo":
                return Coches.Escarabajo;
            case "Ferrari":
                return Coches.Ferrari;
            case "Furgo":
                return Coches.Furgo;
            case "Gullwing":
                return Coches.Gullwing;
            case "JaguarCoupe":
                return Coches.JaguarCoupe;
            case "Kart":
                return Coches.Kart;
            case "KITT":
                return Coches.KITT;
            case "Lambito":
                return Coches.Lambito;
            case "McLaren":
                return Coches.McLaren;
            case "MercedesAMG":
                return Coches.MercedesAMG;
            case "Mini":
                return Coches.Mini;
            case "Mustang":
                return Coches.Mustang;
            case "RenaultCopaTurbo":
                return Coches.RenaultCopaTurbo;
            case "TestaRossa":
                return Coches.TestaRossa;
            case "F1_Caballino":
                return Coches.F1_Caballino;
            case "F1_Camel":
                return Coches.F1_Camel;
            case "F1_Eagle":
                return Coches.F1_Eagle;
            case "F1_Gallus":
                return Coches.F1_Gallus;
            case "F1_German":
                return Coches.F1_German;
            case "F1_GrandToro":
                return Coches.F1_GrandToro;
            case "F1_McAlien":
                return Coches.F1_McAlien;
            case "F1_MiniToro":
                return Coches.F1_MiniToro;
            case "F1_Olive":
                return Coches.F1_Olive;
            case "F1_Snake":
                return Coches.F1_Snake;
            default:
                return Coches.AlfaRomeo;
        }
    }

    /// <summary>
    /// Weighted count of unlocked items, scaled against 820. For example, 5 cars, 3 horns, 2 drifts
    /// and 10 accessories give 50+30+20+20 = 120, then 120*100/820 = 14.6, which is truncated to
    /// 14.
    /// </summary>
    public int DimePorcentajeTaller() {
        int cochesPorcentaje = playerProgreso.cochesDesbloqueados.Count * 10;
        int claxonsPorcentaje = playerProgreso.claxonsDesbloqueados.Count * 10;
        int derrapesPorcentaje = playerProgreso.particulasDerrapesDesbloqueados.Count * 10;
        int accesoriosPorcentaje = playerProgreso.accesoriosDesbloqueados.Count * 2;
        // The sum is stored in a float so the scaling below keeps its fraction until the final
        // cast to int.
        float porcentajeTaller = (cochesPorcentaje + claxonsPorcentaje + derrapesPorcentaje + accesoriosPorcentaje);
        porcentajeTaller = porcentajeTaller * 100 / 820;
        return (int)porcentajeTaller;
    }

    /// <summary>
    /// Adds up the stars earned on circuits 1 to 22 for each of the three levels 1 to 3. Only
    /// results of 1, 2 or 3 add to the total, so the maximum is 22*3*3 = 198.
    /// </summary>
    public int DimeCuantosTrofeosTengo() {
        int victorias = 0;

        for (int i = 1; i < 23; i++) {
            if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 1) == 3) {
                victorias += 3;
            } else if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 1) == 2) {
                victorias += 2;
            } else if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 1) == 1) {
                victorias += 1;
            }

            if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 2) == 3) {
                victorias += 3;
            } else if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 2) == 2) {
                victorias += 2;
            } else if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 2) == 1) {
                victorias += 1;
            }

            if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 3) == 3) {
                victorias += 3;
            } else if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 3) == 2) {
                victorias += 2;
            } else if (playerProgreso.DimeEstrellasGanadasEnCircuito(i, 3) == 1) {
                victorias += 1;
            }
        }
        return victorias;
    }


    /// <summary>
    /// Stars as a whole percentage of 198; 99 stars give 50.
    /// </summary>
    public int DimePorcentajeTrofeos() {
        int victorias = DimeCuantosTrofeosTengo();
        return (int)((float)victorias * 100f / 198f);
    }

    /// <summary>
    /// Rank scaled against 99 and truncated; rank 45 gives 4500/99 = 45.45, returned as 45.
    /// </summary>
    public int DimePorcentajeMultiplayer() {
        int rango = playerProgreso.GetRango();

        return (int)((float)rango * 100f / 99f);
    }

    /// <summary>
    /// Counts entries of fusionesHechas above zero and returns them as an integer percentage,
    /// truncated. For example, 3 of 8 entries give 300/8 = 37.
    /// </summary>
    public int DimePorcentajeAchievements() {
        int hechos = 0;
        for (int i = 0; i < playerProgreso.fusionesHechas.Length; i++) {
            if (playerProgreso.fusionesHechas[i] > 0) {
                hechos += 1;
            }
        }
        return (hechos * 100 / playerProgreso.fusionesHechas.Length);
    }

    /// <summary>
    /// Caches the singletons before Start reads them, and hands the four font assets to the
    /// LanguageManager singleton.
    /// </summary>
    void Awake() {
        gameManager = GameManager.instance;
        playerProgreso = PlayerProgreso.instance;
        LanguageManager.instance.fuenteOccidental = riffic;
        LanguageManager.instance.fuenteJaponesa = fuenteAlternativa;
        LanguageManager.instance.fuenteOccidentalNegra = rifficNegra;
        LanguageManager.instance.fuenteJaponesaNegra = fuenteAlternativaNegra;
        controladorCursores = GetComponent<ControladorUICursores>();

        // Runs as a separate coroutine so the workshop's car is linked 0.2 s later, after the car
        // selector's current platform holds an instantiated car.
        StartCoroutine(CorotinaStart());
    }

    IEnumerator CorotinaStart() {
        yield return new WaitForSeconds(0.2f);
        pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>().miCoche = selectorCoche.plataformaActual.cocheInstanciado;
    }

    /// <summary>
    /// Runs every frame and reacts to the back flag unless noPermitirEsc is set.
    /// </summary>
    private void Update() {
        if (AccionesJugador.instance.atras && !noPermitirEsc) {
            // On a button marked botonNoMoney, back is turned into an accept, so the press acts as
            // if that button had been chosen. Any other button leaves the current menu and plays
            // the back sound.
            if (controladorCursores.botonAcual.botonNoMoney) {
                AccionesJugador.instance.aceptar = true;
            } else {
                SalirDeMenuActual();
                ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonAtras", 1f, 0, true);
            }
        }
    }

    
}
