/*
 * Drives the player profile screen, which shows the player's name, plate, flag, team logo, play
 * statistics and trophy and achievement percentages. It also opens three sub-panels: trophies, a
 * paged flag picker and an on-screen keyboard. Each sub-panel hides panelBase while open and moves
 * the selection through managerUI.controladorCursores, then restores both on exit. Keyboard edits
 * go into stringTemporal. Ok commits them to the name or plate, depending on estoyNombre, while
 * VolverSinGuardar discards them. Update forwards physical key presses only while estoyTeclado is
 * true. OnEnable loads the flag and logo at once, then refreshes the statistics one frame later.
 */
using System;
using System.Collections;
using Progreso;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ManagerPantallaRango : ManagerPantallaBase
{
public GameObject pantallaComprarFusion;
public GameObject pantallaTrofeos;

/// <summary>
/// True only while the trophy screen is open; set by AbrirPantallaTrofeos and cleared by
/// SalirTrofeos.
/// </summary>
public bool estoyTrofeos = false;

    /// <summary>
    /// Tracks which keyboard layout is shown; TecladoEnTeclado reads it to pick the case of each
    /// typed letter.
    /// </summary>
    bool estoyMayus;
    public GameObject tecladoMayus;
    public GameObject tecladoNormal;
    /// <summary>
    /// Entry 0 is selected after switching to upper case and entry 1 after switching to lower case.
    /// AbrirTecladoMatricula hides both and AbrirTecladoNombre shows both again.
    /// </summary>
    public GameObject[] botonMayus;
    public BotonUICursores botonMayusEnTeclado;
    public BotonUICursores botonMinusEnTeclado;


    public TextMeshProUGUI textoPagina;
    /// <summary>
    /// Index into Paginas that wraps in both directions. It is persisted under
    /// "PaginaDeBanderaGuardada" and also indexes the three botonesBanderas arrays.
    /// </summary>
    public int paginaActual = 0;
    /// <summary>
    /// Flag pages; the panel code keeps only the page at paginaActual active.
    /// </summary>
    public GameObject[] Paginas;

    public Image miBanderaEnPaginas;
    public Image miBandera;

    /// <summary>
    /// Maximum buffer length accepted by PonerLetra: 15 for the name and 5 for the plate, set when
    /// the keyboard opens.
    /// </summary>
    int totalDeLetras;
    /// <summary>
    /// Chooses whether Ok and VolverSinGuardar act on the name (true) or the plate (false).
    /// </summary>
    bool estoyNombre;
    public GameObject fondoNombre;
	public GameObject fondoMatricula;

    /// <summary>
    /// Gates the per-frame physical keyboard polling in Update.
    /// </summary>
    public bool estoyTeclado;
    public bool estoyBanderas;

    public TextMeshProUGUI textoTiempoDeJuego;
    public TextMeshProUGUI textoPartidasProgresoOfflineJugadas;
    public TextMeshProUGUI textoPartidasProgresoOnlineJugadas;
    public TextMeshProUGUI textoPartidasCarreraRapidaJugadas;

    /// <summary>
    /// Loaded from storage in Start; ActualizarEstadisticas reads its displayed values straight
    /// from storage rather than from these fields.
    /// </summary>
    public float tiempoDeJuego;

    public int partidasOfflineJugadas;
    public int partidasOnlineJugadas;
    public int partidasRapidasJugadas;
    /// <summary>
    /// Recomputed by ActualizarEstadisticas on every refresh.
    /// </summary>
    public int trofeosDoradosConseguidos;


    /// <summary>
    /// Working copy edited by the keyboard; it reaches nombreJugador or matricula only through Ok.
    /// </summary>
    public string stringTemporal;
    public TextMeshProUGUI textoTemporal;

    public Image imagenEscuderia;

    public string stringAModificar;
    
    public string matricula;
    public string nombreJugador;
    public TextMeshProUGUI textoNombreJugador;
	public TextMeshProUGUI textoMatricula;

    public GameObject panelBase;
    public GameObject panelTeclado;
    public GameObject panelBanderas;

    public BotonUICursores botonO;
    public BotonUICursores botonNombre;
	public BotonUICursores botonMatricula;
	public BotonUICursores botonBanderas;

    public BotonUICursores botonFlechaIzquierda;
    public BotonUICursores botonFlechaDerecha;
    public BotonUICursores botonAccept;

    /// <summary>
    /// One button per flag page, indexed by paginaActual; ActualizarBotonBandera wires the arrows
    /// and accept button down to these.
    /// </summary>
    public BotonUICursores[] botonesBanderasCentro;
    public BotonUICursores[] botonesBanderasDerecha;
    public BotonUICursores[] botonesBanderasIzquierda;

    public Image imagenEquipo;

    public Sprite spriteCaballino;
    public Sprite spriteMcAlien;
    public Sprite spriteGrandToro;
    public Sprite spriteMiniToro;
    public Sprite spriteCamelTeam;
    public Sprite spriteSnake;
    public Sprite spriteOlive;
    public Sprite spriteGerman;
    public Sprite spriteGallus;
    public Sprite spriteEagle;

    public TextMeshProUGUI textoPorcentajeTrofeos;

    public TextMeshProUGUI textoPorcentajeAchievements;

    /// <summary>
    /// Restored from the saved page and button name each time the flag panel opens.
    /// </summary>
    public BotonUICursores ultimaBanderaSeleccionada;

    public BotonUICursores banderaSeleccionadaTemporal;

    public Animator animatorCartaMonedas;
    /// <summary>
    /// Must be run with StartCoroutine. It waits 0.3 s, plays the coin card's "Sacar" animation,
    /// then adds 200 coins and saves before refreshing the top bar. Each run adds another 200
    /// coins.
    /// </summary>
    public IEnumerator SacarCartaMonedasTrofeos()
    {
        yield return new WaitForSeconds(.3f);
        animatorCartaMonedas.gameObject.SetActive(true);
        animatorCartaMonedas.SetTrigger("Sacar");
        managerUI.playerProgreso.monedas += 200;
        managerUI.playerProgreso.GuardarSettings();
        managerUI.ActualizarBarraSuperior();
    }

    /// <summary>
    /// Hides the base panel while trophies are shown and moves the selection to managerUI.botonX.
    /// </summary>
    public void AbrirPantallaTrofeos()
    {
        pantallaTrofeos.SetActive(true);
        panelBase.SetActive(false);
        estoyTrofeos = true;
        managerUI.controladorCursores.CambiarBotonActual(managerUI.botonX);
    }
    
    /// <summary>
    /// Shows the base panel before returning the selection to botonNombre, then hides the trophy
    /// screen.
    /// </summary>
    public void SalirTrofeos()
    {
        panelBase.SetActive(true);
        managerUI.controladorCursores.CambiarBotonActual(botonNombre);
        estoyTrofeos = false;
        pantallaTrofeos.SetActive(false);
    }

    #region Banderas

    /// <summary>
    /// The page turns first, so the new page is already active when the cursor moves onto
    /// banderaALaQueIr. Both page-turn methods also rewire the arrow navigation for the new page.
    /// </summary>
    public void CambiarABanderaSiguientePagina(BotonUICursores banderaALaQueIr, bool derecha)
    {
        if (derecha)
        {
            PasarPaginaDerecha();
        }
        else
        {
            PasarPaginaIzquierda();
        }
        
        managerUI.controladorCursores.CambiarBotonActual(banderaALaQueIr);
    }

    /// <summary>
    /// Defaults to page 0 and "Bandera1". The saved name is looked up with Transform.Find among the
    /// children of the saved page, so it must match a child of that page. The found button becomes
    /// the current selection.
    /// </summary>
    void CargarPosicionBanderaGuardada()
    {
        string posicionBanderaGuardada = PersistentDataManager.GetString("PosicionBanderaGuardada", "Bandera1");
        paginaActual = PersistentDataManager.GetInt("PaginaDeBanderaGuardada", 0);
        ultimaBanderaSeleccionada = Paginas[paginaActual].transform.Find(posicionBanderaGuardada)
            .GetComponent<BotonUICursores>();

        managerUI.controladorCursores.CambiarBotonActual(ultimaBanderaSeleccionada);
    }
    /// <summary>
    /// Stores the page and the name of the currently selected button. It is called from
    /// CambiarMiBandera, so the button being pressed, the chosen flag, is what gets saved.
    /// </summary>
    void GuardarPosicionBandera()
    {
        PersistentDataManager.SetInt("PaginaDeBanderaGuardada",paginaActual);
        PersistentDataManager.SetString("PosicionBanderaGuardada", managerUI.controladorCursores.botonAcual.name);
    }
    
    /// <summary>
    /// Reads the name of the car object held by the workshop screen. Names carry Unity's "(Clone)"
    /// suffix for instantiated objects. Ten sprites are each shared by two models; any other name
    /// leaves imagenEquipo unchanged.
    /// </summary>
    void CambiaLogoDeMiEscuderiaEnFuncionDeMiCoche()
    {
        string modelo=managerUI.pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>().miCoche.name;
        switch (modelo) {
            case "TestaRossa(Clone)":
            case "Ferrari(Clone)":
                imagenEquipo.sprite= spriteCaballino;
                break;
            case "KITT(Clone)":
            case "Lambito(Clone)":
                imagenEquipo.sprite= spriteGrandToro;
                break;
            case "Mini(Clone)":
            case "Citroen2Caballos(Clone)":
                imagenEquipo.sprite= spriteCamelTeam;
                break;
            case "McLaren(Clone)":
            case "Delorean(Clone)":
                imagenEquipo.sprite = spriteMcAlien;
                break;
            case "MercedesAMG(Clone)":
            case "Gullwing(Clone)":
                imagenEquipo.sprite = spriteGerman;
                break;
            case "JaguarCoupe(Clone)":
            case "Bugatti(Clone)":
                imagenEquipo.sprite = spriteOlive;
                break;
            case "Bmw(Clone)":
            case "AlfaRomeo(Clone)":
                imagenEquipo.sprite = spriteSnake;
                break;
            case "Competicion(Clone)":
            case "RenaultCopaTurbo(Clone)":
                imagenEquipo.sprite = spriteGallus;
                break;
            case "Furgo(Clone)":
            case "Escarabajo(Clone)":
                imagenEquipo.sprite = spriteMiniToro;
                break;
                
            case "Mustang(Clone)":
            case "Kart(Clone)":
                imagenEquipo.sprite = spriteEagle;
                break;
        }
    }
    /// <summary>
    /// Points the down navigation of the right arrow, left arrow and accept button at the right,
    /// left and centre flag of the current page. With cambiar true it also selects the centre flag.
    /// </summary>
    public void ActualizarBotonBandera(bool cambiar)
    {
        if (cambiar)
        {

            managerUI.controladorCursores.CambiarBotonActual(botonesBanderasCentro[paginaActual]);
        }
        
        botonFlechaDerecha.siguienteBotonAbajo = botonesBanderasDerecha[paginaActual];
        botonFlechaIzquierda.siguienteBotonAbajo = botonesBanderasIzquierda[paginaActual];
        botonAccept.siguienteBotonAbajo = botonesBanderasCentro[paginaActual];
    }
    /// <summary>
    /// Wraps forward: with 3 pages, index 2 goes to 0. Navigation is rewired without moving the
    /// cursor.
    /// </summary>
    public void PasarPaginaDerecha()
    {
        Paginas[paginaActual].SetActive(false);
        if (paginaActual + 1 == Paginas.Length)
        {
            paginaActual = 0;
        }
        else
        {
            paginaActual++;
        }
        Paginas[paginaActual].SetActive(true);
        ActualizarTextoNumeroDePagina();
        

        ActualizarBotonBandera(false);
    }
    /// <summary>
    /// Wraps backward: with 3 pages, index 0 goes to 2.
    /// </summary>
    public void PasarPaginaIzquierda()
    {
        Paginas[paginaActual].SetActive(false);
        if (paginaActual == 0)
        {
            paginaActual = Paginas.Length - 1;
        }
        else
        {
            paginaActual--;
        }
        Paginas[paginaActual].SetActive(true);
        ActualizarTextoNumeroDePagina();

        ActualizarBotonBandera(false);
    }
    /// <summary>
    /// The shown number is one-based: paginaActual 0 displays the localized "#Pagina" text followed
    /// by " 1".
    /// </summary>
    public void ActualizarTextoNumeroDePagina()
    {
        textoPagina.text = LanguageManager.instance.DameTexto("#Pagina", textoPagina) + " " + (paginaActual + 1);
    }
    public void ApagarTodasLasBanderas()
    {
        for (int i = 0; i < Paginas.Length; i++)
        {
            Paginas[i].SetActive(false);
        }
    }
    /// <summary>
    /// CargarPosicionBanderaGuardada runs before anything else that uses paginaActual, because it
    /// reloads that index from storage. The following text, navigation and page steps depend on it.
    /// All pages are hidden first so that only the saved page ends up active.
    /// </summary>
    public void AbrirPanelBanderas()
    {
        panelBanderas.SetActive(true);
        CargarPosicionBanderaGuardada();
        panelBase.SetActive(false);
        estoyBanderas = true;
        ActualizarTextoNumeroDePagina();
        ActualizarBotonBandera(false);
        ApagarTodasLasBanderas();
        Paginas[paginaActual].SetActive(true);
    }
    /// <summary>
    /// Returns the selection to the button that opened the panel and refreshes the statistics on
    /// the base panel.
    /// </summary>
    public void CerrarPanelBanderas()
    {
        panelBanderas.SetActive(false);
        panelBase.SetActive(true);
        estoyBanderas = false;
        managerUI.controladorCursores.CambiarBotonActual(botonBanderas);
        
        ActualizarEstadisticas();
    }
    /// <summary>
    /// Loads "Flags320/&lt;nombreBandera&gt;" from Resources into both flag images and persists the
    /// choice under "MiPais". It then saves the page and button so the picker reopens on this flag.
    /// </summary>
    public void CambiarMiBandera(string nombreBandera)
    {
        miBandera.sprite= Resources.Load<Sprite>("Flags320/"+nombreBandera);
        miBanderaEnPaginas.sprite = Resources.Load<Sprite>("Flags320/"+nombreBandera);
        PersistentDataManager.SetString("MiPais",nombreBandera);
        GuardarPosicionBandera();
    }
    /// <summary>
    /// The default flag is "flag_" plus the team of the first unlocked car, which needs
    /// cochesDesbloqueados to have at least one entry. It is used only when "MiPais" has no saved
    /// value.
    /// </summary>
    public void CargarMiBandera()
    {
        string nombreBanderaPorDefecto = "flag_" + GameManager.instance.gestorMejoras.DimeMiEquipo(PlayerProgreso.instance.TipoDeCocheConEsteCodigo(PlayerProgreso.instance.cochesDesbloqueados[0]));
        string nombreBanderaCargada=PersistentDataManager.GetString("MiPais",nombreBanderaPorDefecto);
        miBandera.sprite= Resources.Load<Sprite>("Flags320/"+ nombreBanderaCargada);
        miBanderaEnPaginas.sprite = Resources.Load<Sprite>("Flags320/" + nombreBanderaCargada);
    }
    #endregion

    #region Estadisticas y Progreso
    /// <summary>
    /// Whole hours and leftover minutes, each zero-padded to two digits, with the remaining seconds
    /// dropped. Example: 3725 gives h = 1 and m = (3725 − 3600) / 60 = 2, so "01:02". Hours of 100
    /// or more print three digits, e.g. 360000 gives "100:00".
    /// </summary>
    public string CambiaSegundosAHorasMinutosYSegundos(int segundos)
    {
        int h = segundos / 3600;
        int m = (segundos-(h*3600)) / 60;
        string horaString="00";
        string minutosString="00";
        if (h < 10)
        {
            horaString = "0" + h;
        }
        else
        {
            horaString = "" + h;

        }
        if (m < 10)
        {
            minutosString = "0" + m;
        }
        else
        {
            minutosString = "" + m;
        }
        string resultado = horaString + ":" + minutosString;
        return resultado; 
    }

    /// <summary>
    /// Checks circuits 1 to 22 at levels 1, 2 and 3 each. It counts every circuit-level pair with
    /// exactly 3 stars, so the result ranges from 0 to 66.
    /// </summary>
    public int DimeCuantosTrofeosDoradosTengo()
    {
        int trofeosDoradosTotales = 0;
        for (int i = 1; i < 23; i++)
        {
            if (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(i, 1) == 3)
            {
                trofeosDoradosTotales++;
            }

            if (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(i, 2) == 3)
            {
                trofeosDoradosTotales++;
            }

            if (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(i, 3) == 3)
            {
                trofeosDoradosTotales++;
            }
                
        }
        return trofeosDoradosTotales;
    }

    #endregion
    

    #region teclado
    public void ReproducirSonidoTeclado()
    {
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoTeclado");
    }

    /// <summary>
    /// Builds the localized "#Matricula" label followed by " : " and the current plate.
    /// </summary>
    public void ActualizarMatricula()
    {
        textoMatricula.text=LanguageManager.instance.DameTexto("#Matricula",textoMatricula)+" : " +matricula;
    }

    /// <summary>
    /// Same label-plus-value layout as the plate, using nombreJugador.
    /// </summary>
    public void ActualizarNombreJugador()
    {
        textoNombreJugador.text = LanguageManager.instance.DameTexto("#NombreJugador", textoMatricula) + " : " + nombreJugador;
    }

    public void ActualizarPorcentajesTrofeosYAchievements()
    {
        // Percentages come from managerUI; a "%" sign is appended to each.
        textoPorcentajeTrofeos.text = LanguageManager.instance.DameTexto("#Trofeos", textoPorcentajeTrofeos) + " : " + managerUI.DimePorcentajeTrofeos()+"%";
        textoPorcentajeAchievements.text = LanguageManager.instance.DameTexto("#Achievements", textoPorcentajeAchievements) + " : " + managerUI.DimePorcentajeAchievements() + "%";

    }

    public void ActualizarEstadisticas()
    {
        // Play time is saved first so that "MinutosDeJuegoTotales", read on the next line, is
        // current. The counters are read from storage on each refresh, not from the fields filled
        // in Start.
        PlayerProgreso.instance.GuardarTiempoDeJuego();
        textoTiempoDeJuego.text= LanguageManager.instance.DameTexto("#TiempoDeJuego", textoTiempoDeJuego, true, false)+": "+ PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0);
        textoPartidasProgresoOfflineJugadas.text= LanguageManager.instance.DameTexto("#PartidasOffline", textoPartidasProgresoOfflineJugadas, true, false)+ ": " + PersistentDataManager.GetInt("PartidasOfflineJugadas", 0);
        textoPartidasProgresoOnlineJugadas.text= LanguageManager.instance.DameTexto("#PartidasOnline", textoPartidasProgresoOnlineJugadas, true, false)+ ": " + PersistentDataManager.GetInt("PartidasOnlineJugadas", 0);
        textoPartidasCarreraRapidaJugadas.text= LanguageManager.instance.DameTexto("#CarrerasRapidas", textoPartidasCarreraRapidaJugadas, true, false)+ ": " + PersistentDataManager.GetInt("PartidasRapidasJugadas", 0);
        trofeosDoradosConseguidos = DimeCuantosTrofeosDoradosTengo();
        ActualizarNombreJugador();
        ActualizarMatricula();
        
        ActualizarPorcentajesTrofeosYAchievements();
    }

    /// <summary>
    /// Shows exactly one layout and selects that layout's case key, so the cursor always stays on a
    /// visible button.
    /// </summary>
    public void CambiarMayusculas(bool quieroMayus)
    {
        
        if (quieroMayus)
        {
            tecladoMayus.SetActive(true);
            tecladoNormal.SetActive(false);
            estoyMayus = true;
            managerUI.controladorCursores.CambiarBotonActual(botonMayusEnTeclado);
        }
        else
        {
            tecladoMayus.SetActive(false);
            tecladoNormal.SetActive(true);
            estoyMayus = false;
            managerUI.controladorCursores.CambiarBotonActual(botonMinusEnTeclado);
        }
    }
    /// <summary>
    /// CambiarMayusculas already moves the cursor, but the selection is then overridden. It ends on
    /// botonMayus[1] after switching to lower case and on botonMayus[0] after switching to upper
    /// case.
    /// </summary>
    public void BotonMayus()
    {
        if (estoyMayus)
        {
            CambiarMayusculas(false);
            managerUI.controladorCursores.CambiarBotonActual(botonMayus[1].GetComponent<BotonUICursores>());
        }
        else
        {
            CambiarMayusculas(true);
            managerUI.controladorCursores.CambiarBotonActual(botonMayus[0].GetComponent<BotonUICursores>());
        }

    }
    /// <summary>
    /// The name keyboard starts in lower case with both case keys visible, a 15-character limit and
    /// the buffer seeded with the current name.
    /// </summary>
    public void AbrirTecladoNombre()
    {
        CambiarMayusculas(false);
        botonMayus[1].SetActive(true);
        botonMayus[0].SetActive(true);
        
        estoyTeclado = true;
        panelTeclado.SetActive(true);
        panelBase.SetActive(false);
        totalDeLetras = 15;
        fondoNombre.SetActive(true);
        fondoMatricula.SetActive(false);
        estoyNombre = true;
        stringTemporal = nombreJugador;
        textoTemporal.text = stringTemporal;
    }
    /// <summary>
    /// The case keys are hidden first and upper case is forced, which also selects
    /// botonMayusEnTeclado. The limit is 5 characters and the buffer is seeded with the current
    /// plate.
    /// </summary>
    public void AbrirTecladoMatricula()
    {
        botonMayus[0].SetActive(false);
        botonMayus[1].SetActive(false);
        CambiarMayusculas(true);
        estoyTeclado = true;
        panelTeclado.SetActive(true);
        panelBase.SetActive(false);
        totalDeLetras = 5;
        fondoNombre.SetActive(false);
        fondoMatricula.SetActive(true);
        estoyNombre = false;
        stringTemporal = matricula;
        textoTemporal.text = stringTemporal;
    }
    /// <summary>
    /// Commits the buffer to the name or plate, stores it through PlayerProgreso and returns the
    /// selection to the button that opened the keyboard. The statistics refresh redraws both
    /// labels.
    /// </summary>
    public void Ok()
    {
        panelTeclado.SetActive(false);
        panelBase.SetActive(true);
        if (estoyNombre)
        {
            
            nombreJugador = stringTemporal;
            PlayerProgreso.instance.SetNombreDelJugador(stringTemporal);
            ActualizarNombreJugador();
            managerUI.controladorCursores.CambiarBotonActual(botonNombre);
            
        }
        else
        {
            matricula=stringTemporal;
            PlayerProgreso.instance.SetMatriculaDelJugador(stringTemporal);
            ActualizarMatricula();
            managerUI.controladorCursores.CambiarBotonActual(botonMatricula);
        }
        ActualizarEstadisticas();
        estoyTeclado = false;
    }

    /// <summary>
    /// Closes the keyboard without touching nombreJugador or matricula; the edited buffer is simply
    /// abandoned.
    /// </summary>
    public void VolverSinGuardar()
    {
        panelTeclado.SetActive(false);
        panelBase.SetActive(true);
        if (estoyNombre)
        {
            managerUI.controladorCursores.CambiarBotonActual(botonNombre);
        }
        else
        {
            managerUI.controladorCursores.CambiarBotonActual(botonMatricula);
        }
        ActualizarEstadisticas();
        estoyTeclado = false;
    }



    /// <summary>
    /// Appends only below the limit. For example, the plate "AB12C" has length 5, so further
    /// letters are ignored and no sound plays.
    /// </summary>
    public void PonerLetra(string letra)
    {
        if (stringTemporal.Length < totalDeLetras)
        {
            stringTemporal += letra;
            textoTemporal.text = stringTemporal;
            
            ReproducirSonidoTeclado();
        }

    }
    /// <summary>
    /// Drops the last character; on an empty buffer it does nothing, including no sound.
    /// </summary>
    public void Borrar()
    {
        if (stringTemporal.Length>0)
        {
            stringTemporal = stringTemporal.Substring(0, stringTemporal.Length - 1);
            textoTemporal.text = stringTemporal;

            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoBorrarTeclado");
        }
    }

    /// <summary>
    /// Called from Update once per frame. GetKeyDown is true only on the press frame, so holding a
    /// key adds one character. Letters follow estoyMayus, while digits and space are case-free.
    /// Every key is checked independently, so several keys pressed in the same frame are all
    /// appended in this check order.
    /// </summary>
    public void TecladoEnTeclado()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            if (estoyMayus)
            {
                PonerLetra("Q");
            }
            else
            {
                PonerLetra("q");
            }
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            if (estoyMayus)
            {
                PonerLetra("W");
            }
            else
            {
                PonerLetra("w");
            }
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            if (estoyMayus)
            {
                PonerLetra("E");
            }
            else
            {
                PonerLetra("e");
            }
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            if (estoyMayus)
            {
                PonerLetra("R");
            }
            else
            {
                PonerLetra("r");
            }
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            if (estoyMayus)
            {
                PonerLetra("T");
            }
            else
            {
                PonerLetra("t");
            }
        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            if (estoyMayus)
            {
                PonerLetra("Y");
            }
            else
            {
                PonerLetra("y");
            }
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            if (estoyMayus)
            {
                PonerLetra("U");
            }
            else
            {
                PonerLetra("u");
            }
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            if (estoyMayus)
            {
                PonerLetra("I");
            }
            else
            {
                PonerLetra("i");
            }
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            if (estoyMayus)
            {
                PonerLetra("O");
            }
            else
            {
                PonerLetra("o");
            }
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            if (estoyMayus)
            {
                PonerLetra("P");
            }
            else
            {
                PonerLetra("p");
            }
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            if (estoyMayus)
            {
                PonerLetra("A");
            }
            else
            {
                PonerLetra("a");
            }
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            if (estoyMayus)
            {
                PonerLetra("S");
            }
            else
            {
                PonerLetra("s");
            }
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            if (estoyMayus)
            {
                PonerLetra("D");
            }
            else
            {
                PonerLetra("d");
            }
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            if (estoyMayus)
            {
                PonerLetra("F");
            }
            else
            {
                PonerLetra("f");
            }
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            if (estoyMayus)
            {
                PonerLetra("G");
            }
            else
            {
                PonerLetra("g");
            }
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            if (estoyMayus)
            {
                PonerLetra("H");
            }
            else
            {
                PonerLetra("h");
            }
        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            if (estoyMayus)
            {
                PonerLetra("J");
            }
            else
            {
                PonerLetra("j");
            }
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            if (estoyMayus)
            {
                PonerLetra("K");
            }
            else
            {
                PonerLetra("k");
            }
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            if (estoyMayus)
            {
                PonerLetra("L");
            }
            else
            {
                PonerLetra("l");
            }
        }
        if (Input.GetKeyDown(KeyCode.Z))
        {
            if (estoyMayus)
            {
                PonerLetra("Z");
            }
            else
            {
                PonerLetra("z");
            }
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            if (estoyMayus)
            {
                PonerLetra("X");
            }
            else
            {
                PonerLetra("x");
            }
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            if (estoyMayus)
            {
                PonerLetra("C");
            }
            else
            {
                PonerLetra("c");
            }
        }
        if (Input.GetKeyDown(KeyCode.V))
        {
            if (estoyMayus)
            {
                PonerLetra("V");
            }
            else
            {
                PonerLetra("v");
            }
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            if (estoyMayus)
            {
                PonerLetra("B");
            }
            else
            {
                PonerLetra("b");
            }
        }
        if (Input.GetKeyDown(KeyCode.N))
        {
            if (estoyMayus)
            {
                PonerLetra("N");
            }
            else
            {
                PonerLetra("n");
            }
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            if (estoyMayus)
            {
                PonerLetra("M");
            }
            else
            {
                PonerLetra("m");
            }
        }

        if (Input.GetKeyDown(KeyCode.Backspace)) 
        {
            Borrar();
		}

        // Either shift key toggles the case state on each press; releasing it does not switch
        // back.
        if (Input.GetKeyDown(KeyCode.RightShift))
        {
            BotonMayus();
        }
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            BotonMayus();
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            PonerLetra("0");
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            PonerLetra("1");
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            PonerLetra("2");
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            PonerLetra("3");
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            PonerLetra("4");
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            PonerLetra("5");
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            PonerLetra("6");
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            PonerLetra("7");
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            PonerLetra("8");
        }
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            PonerLetra("9");
        }

		if (Input.GetKeyDown(KeyCode.Space))
		{
			PonerLetra(" ");
		}

    }
    #endregion

    /// <summary>
    /// Hides every screen, shows achievements and sets it as the current screen of managerUI.mano,
    /// then turns on fondoTK.
    /// </summary>
    public void IrAchievements()
    {
        managerUI.ApagarTodasLasPantallas();
        managerUI.pantallaAchievements.gameObject.SetActive(true);
        managerUI.mano.managerPantallaActual = managerUI.pantallaAchievements;
        managerUI.fondoTK.SetActive(true);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Loads the name, plate and counters before the first statistics refresh, which displays
        // them.
        matricula=PlayerProgreso.instance.GetMatriculaDelJugador();
        nombreJugador=PlayerProgreso.instance.GetNombreDelJugador();

        tiempoDeJuego=PersistentDataManager.GetFloat("MiTiempoDeJuego", 0);
       
        partidasOfflineJugadas=PersistentDataManager.GetInt("PartidasOfflineJugadas",0);
        partidasOnlineJugadas=PersistentDataManager.GetInt("PartidasOnlineJugadas",0);
        partidasRapidasJugadas=PersistentDataManager.GetInt("CarrerasRapidasJugadas",0);

        ActualizarEstadisticas();

    }

    void Update()
    {
        if (estoyTeclado)
        {
            TecladoEnTeclado();
        }
    }

    /// <summary>
    /// The flag and team logo are set immediately; the statistics refresh is deferred through the
    /// coroutine.
    /// </summary>
    void OnEnable()
    {
        CargarMiBandera();
        CambiaLogoDeMiEscuderiaEnFuncionDeMiCoche();
        StartCoroutine(CorotinaOnEnable());
    }
    IEnumerator CorotinaOnEnable()
    {
        // Resumes after the next frame's Update, so on the first activation Start has already
        // loaded the name and plate before the labels are redrawn.
        yield return null;
        ActualizarEstadisticas();
        
    }
}
