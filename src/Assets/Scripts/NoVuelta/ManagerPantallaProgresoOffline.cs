/*
 * Runs the offline circuit-selection screen. It moves an index through the circuits array and
 * shows the chosen circuit's image, localized name and one trophy for each difficulty. It also
 * writes the choice into the static Config and into persistent keys. Start and OnEnable restore
 * the index from "UltimoCircuitoJugado" and then refresh the display, lock state and trophies.
 * Harder difficulties unlock from the stars stored in playerProgreso, and the cursor links between
 * buttons are rewired to skip locked ones. A play button stores the difficulty settings, sets
 * botonClickado so later clicks are ignored, and opens the missions screen after half a second.
 */
using Progreso;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ManagerPantallaProgresoOffline : ManagerPantallaBase
{
    public Image imagenTrofeoNormal, imagenTrofeoDificil, imagenTrofeoProfesional;
    public GameObject bloqueoDificultadDificil, bloqueoDificultadProfesional;
    /// <summary>
    /// Trophy sprites chosen by ActualizarEstrellas from a star count: 0 Nulo, 1 Bronce, 2 Plata, 3
    /// Oro.
    /// </summary>
    public Sprite TrofeoBronce, TrofeoNulo, TrofeoPlata, TrofeoOro;


    public Image[] estrellasFacil, estrellasDificil, estrellasProfesional;
    public Sprite estrellaOn, estrellaOff;

    /// <summary>
    /// AI levels copied into Config.dificultadIA and stored as the float "valorInicialDificultad"
    /// by the matching play method.
    /// </summary>
    int nivelIANormal = -10;
    int nivelIADificil = 10;
    int nivelIAProfesional = 30;


    /// <summary>
    /// Zero-based index into circuitos, while every playerProgreso star query passes indexCircuito
    /// + 1.
    /// </summary>
    public int indexCircuito;
    public FichaCircuito[] circuitos;

    public Image imagenCircuito;
    public TextMeshProUGUI nombreCircuito;

    public GameObject panelRankingMundial, panelEscogerCircuito;

    public GameObject bloqueoDeCircuito;
    public GameObject botonesDificultad;

    public ParticleSystem confeti;

    public void PlayConfeti()
    {
        confeti.Play();
    }

    /// <summary>
    /// Buttons whose siguienteBotonAbajo/siguienteBotonArriba links are rebuilt so cursor
    /// navigation skips locked difficulties.
    /// </summary>
    public BotonUICursores botonFlechas, botonComprarCircuito, botonDificultadNormal, botonDificultadDificil, botonDificultadPro, botonPosicionMundial;

    /// <summary>
    /// Unlocks step by step: Hard needs at least one Normal star, and Pro also needs at least one
    /// Hard star. For example, Normal 2 and Hard 0 shows Hard, locks Pro and chains Normal → Hard →
    /// world position.
    /// </summary>
    void ActualizarBloqueosDificultades()
    {
        //prepara flechas
        botonFlechas.siguienteBotonAbajo = botonDificultadNormal;

        //Felchas bloqueo dificultades
        if (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 1) == 0)
        {//dificil y pro bloqueados
            bloqueoDificultadDificil.SetActive(true);
            bloqueoDificultadProfesional.SetActive(true);
            botonDificultadNormal.siguienteBotonAbajo = botonPosicionMundial;
            botonPosicionMundial.siguienteBotonArriba = botonDificultadNormal;
            return;
        }
        else
        {
            bloqueoDificultadDificil.SetActive(false);

            if (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 2) == 0)
            {//pro bloqueado
                bloqueoDificultadProfesional.SetActive(true);
                botonDificultadNormal.siguienteBotonAbajo = botonDificultadDificil;
                botonDificultadDificil.siguienteBotonAbajo = botonPosicionMundial;
                botonPosicionMundial.siguienteBotonArriba = botonDificultadDificil;
                return;
            }
            else
            {//todos disponibles
                bloqueoDificultadProfesional.SetActive(false);
                botonDificultadNormal.siguienteBotonAbajo = botonDificultadDificil;
                botonDificultadDificil.siguienteBotonAbajo = botonDificultadPro;
                botonDificultadPro.siguienteBotonAbajo = botonPosicionMundial;
                botonPosicionMundial.siguienteBotonArriba = botonDificultadPro;
            }
        }
    }

    /// <summary>
    /// Sets each difficulty's trophy from its star count. Any value outside 0–3 matches no case and
    /// leaves the previous sprite in place.
    /// </summary>
    void ActualizarEstrellas()
    {
        switch (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 1))
        {
            case 0:
                imagenTrofeoNormal.sprite = TrofeoNulo;
                break;
            case 1:
                imagenTrofeoNormal.sprite = TrofeoBronce;
                break;
            case 2:
                imagenTrofeoNormal.sprite = TrofeoPlata;
                break;
            case 3:
                imagenTrofeoNormal.sprite = TrofeoOro;
                break;

        }
        switch (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 2))
        {
            case 0:
                imagenTrofeoDificil.sprite = TrofeoNulo;
                break;
            case 1:
                imagenTrofeoDificil.sprite = TrofeoBronce;
                break;
            case 2:
                imagenTrofeoDificil.sprite = TrofeoPlata;
                break;
            case 3:
                imagenTrofeoDificil.sprite = TrofeoOro;
                break;

        }
        switch (managerUI.playerProgreso.DimeEstrellasGanadasEnCircuito(indexCircuito + 1, 3))
        {
            case 0:
                imagenTrofeoProfesional.sprite = TrofeoNulo;
                break;
            case 1:
                imagenTrofeoProfesional.sprite = TrofeoBronce;
                break;
            case 2:
                imagenTrofeoProfesional.sprite = TrofeoPlata;
                break;
            case 3:
                imagenTrofeoProfesional.sprite = TrofeoOro;
                break;

        }
    }

    /// <summary>
    /// Central refresh used after every index change or purchase: display first, then Config and
    /// persistence, then lock state and trophies.
    /// </summary>
    void ActualizarCircuitoEnFuncionDelIndiceDeCircuito()
    {
        imagenCircuito.sprite = circuitos[indexCircuito].imagenCircuito;
        nombreCircuito.text = LanguageManager.instance.DameTexto(circuitos[indexCircuito].nombreCircuito, nombreCircuito);
        // The race slot is one-based numeroActualDeCarrera minus one, so race 1 writes
        // circuito[0].
        Config.circuito[Config.numeroActualDeCarrera - 1] = circuitos[indexCircuito].nombreDeMiEscena;

        // Stores the circuit's scene build number minus one, so build number 4 is saved as 3.
        PersistentDataManager.SetInt("valorInicialCircuitos", circuitos[indexCircuito].numeroDeEscenaEnProyecto - 1);
        Config.cantidadDeIAs = 7;
        PersistentDataManager.SetInt("valorInicialIAs", 7);

        CompruebaSiElCircuitoEstaBloqueado();
        ActualizarEstrellas();

    }

    public void ComprarCircuito()
    {
        // Price and ownership are looked up by progress circuit number, found from the scene name
        // rather than from indexCircuito.
        int numeroCircuito = managerUI.playerProgreso.NumeroDeCircuitoConEsteNombre(circuitos[indexCircuito].nombreDeMiEscena);
        // When coins are short, the no-money panel opens and the method returns early, so nothing
        // on screen is refreshed.
        if (managerUI.playerProgreso.monedas >= managerUI.playerProgreso.PrecioDelCircuito(numeroCircuito))
        {
            managerUI.playerProgreso.ComprarCircuito(numeroCircuito);
            confeti.Play();
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMenu", 1f, 0);
            // Moves the cursor onto the Normal difficulty button, which the following refresh
            // makes visible by hiding the lock overlay.
            managerUI.controladorCursores.CambiarBotonActual(botonDificultadNormal, ControladorUICursores.Direcciones.ninguna);


        }

        else
        {  //abrimos panel compraCoins
            managerUI.ActivarPanelSinDinero();

            return;
        }
        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
        // Updates the top bar so the coin count reflects the spent price.
        managerUI.ActualizarBarraSuperior();


        ActualizarBloqueosDificultades();
        ActualizarEstrellas();

    }

    /// <summary>
    /// botonClickado blocks repeated clicks until OnEnable clears it the next time the screen
    /// opens.
    /// </summary>
    public void IrMenuPrincipal()
    {
        if (!botonClickado)
        {
            managerUI.mano.managerPantallaActual = managerUI.pantallaMainMenu;
            managerUI.ApagarTodasLasPantallas();
            managerUI.pantallaMainMenu.gameObject.SetActive(true);

            managerUI.ApagarObjetosBarraSuperior(true);

            botonClickado = true;
        }
    }

    public void CompruebaSiElCircuitoEstaBloqueado()
    {
        //CHEQUEAR SI EL CIRCUITO ESTÁ BLOQUEADO O NO Y ENSEÑAR BOTONES COMPRAR POR CASH

        int numeroCircuito = managerUI.playerProgreso.NumeroDeCircuitoConEsteNombre(circuitos[indexCircuito].nombreDeMiEscena);

        // Locked means the circuit number is absent from circuitosDesbloqueados. Difficulty
        // buttons and lock overlay are shown as opposites.
        bool circuitoEstaBloqueado = !managerUI.playerProgreso.circuitosDesbloqueados.Contains(numeroCircuito);
        botonesDificultad.SetActive(!circuitoEstaBloqueado);
        bloqueoDeCircuito.SetActive(circuitoEstaBloqueado);
        if (circuitoEstaBloqueado)//prepara flechas
            botonFlechas.siguienteBotonAbajo = botonComprarCircuito;
        
    }

    /// <summary>
    /// Wraps around: with 5 circuits, index 4 goes to 0.
    /// </summary>
    public void SiguienteCircuito()
    {

        if (indexCircuito + 1 >= circuitos.Length)
        {
            indexCircuito = 0;
        }
        else
        {
            indexCircuito++;
        }
        // Runs before the circuit refresh, so on a locked circuit the refresh's redirect of the
        // arrows to the buy button is the one that stays.
        ActualizarBloqueosDificultades();
        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");

    }

    /// <summary>
    /// Wraps backwards: index 0 goes to circuitos.Length - 1.
    /// </summary>
    public void AnteriorCircuito()
    {
        if (indexCircuito == 0)
        {
            indexCircuito = circuitos.Length-1;
        }
        else
        {
            indexCircuito--;
        }
        ActualizarBloqueosDificultades();
        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");

    }

    /// <summary>
    /// Config.dificultadCircuito is zero-based (0 here), but PlayerProgreso.dificultadActual is
    /// one-based (1 here), matching the difficulty argument of the star queries. Every difficulty
    /// sets 3 laps for race slot 0.
    /// </summary>
    public void JugarDificultadNormal()
    {
        if (!botonClickado)
        {
            Config.dificultadCircuito = 0;
            Config.dificultadIA = nivelIANormal;
            Progreso.PlayerProgreso.instance.dificultadActual = 1;
            PersistentDataManager.SetFloat("valorInicialDificultad", nivelIANormal);
            Config.numeroVueltas[0] = 3;
            PersistentDataManager.SetInt("UltimoModoJugado", 0);
            Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;
            // Start and OnEnable read this key, so the screen reopens on the circuit just played.
            PersistentDataManager.SetInt("UltimoCircuitoJugado", indexCircuito);

            EnseñarMisiones();

            botonClickado = true;
        }
    }

    /// <summary>
    /// Same flow as Normal, with circuit difficulty 1, progress difficulty 2 and nivelIADificil.
    /// </summary>
    public void JugarDificultadDificil()
    {
        if (!botonClickado)
        {
            Config.dificultadCircuito = 1;
            Config.dificultadIA = nivelIADificil;
            Progreso.PlayerProgreso.instance.dificultadActual = 2;
            Config.numeroVueltas[0] = 3;
            PersistentDataManager.SetFloat("valorInicialDificultad", nivelIADificil);
            PersistentDataManager.SetInt("UltimoModoJugado", 0);
            Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;
            PersistentDataManager.SetInt("UltimoCircuitoJugado", indexCircuito);

            EnseñarMisiones();

            botonClickado = true;
        }
    }

    /// <summary>
    /// Same flow as Normal, with circuit difficulty 2, progress difficulty 3 and
    /// nivelIAProfesional.
    /// </summary>
    public void JugarDificultadProfesional()
    {
        if (!botonClickado)
        {
            Config.dificultadCircuito = 2;
            Config.dificultadIA = nivelIAProfesional;
            Progreso.PlayerProgreso.instance.dificultadActual = 3;
            PersistentDataManager.SetFloat("valorInicialDificultad", nivelIAProfesional);
            PersistentDataManager.SetInt("UltimoModoJugado", 0);
            Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;
            PersistentDataManager.SetInt("UltimoCircuitoJugado", indexCircuito);
            Config.numeroVueltas[0] = 3;

            EnseñarMisiones();

            botonClickado = true;
        }
    }

    /// <summary>
    /// The world ranking panel is not opened; the coming-soon panel is shown instead.
    /// </summary>
    public void AbrirRankingMundial()
    {
        managerUI.ActivarPanelComingSoon();
    }

    public void CerrarRankingMundial()
    {
    }


    private void Start()
    {
        indexCircuito = PersistentDataManager.GetInt("UltimoCircuitoJugado", 0);

        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
    }

    /// <summary>
    /// Runs on every reopening. It restores the last circuit, clears the click guard and returns to
    /// the circuit-choice panel.
    /// </summary>
    private void OnEnable()
    {
        indexCircuito = PersistentDataManager.GetInt("UltimoCircuitoJugado", 0);
        ActualizarCircuitoEnFuncionDelIndiceDeCircuito();
        botonClickado = false;

        panelEscogerCircuito.SetActive(true);
        panelRankingMundial.SetActive(false);


        ActualizarEstrellas();
        ActualizarBloqueosDificultades();


        // Tells managerUI that the missions screen is being reached on the way to starting a race.
        managerUI.estoyMisionesComenzarPartida = true;

        // Allows powerup types 0 through 8, cast from int to the enum, and turns on fusions for
        // the current race slot.
        List<Powerup.TipoPowerup> powerups = new List<Powerup.TipoPowerup>();
        for (int i = 0; i < 9; i++)
        {
            powerups.Add((Powerup.TipoPowerup)i);
        }
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[powerups.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = powerups.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;
        


    }

    /// <summary>
    /// Hands the cursor to the missions screen at once, while the screen itself appears 0.5 s
    /// later. Invoke finds the method by its name string, so renaming AbrirPantallaInfoMisiones
    /// breaks the call silently.
    /// </summary>
    void EnseñarMisiones()
    {
        Debugs.kCongelarIAAlEmpezar = false;
        managerUI.mano.managerPantallaActual = managerUI.pantallaMisionesAlEmpezar;
        Invoke("AbrirPantallaInfoMisiones", 0.5f);
    }

    /// <summary>
    /// Hides every screen and the top bar objects, then shows the missions screen and makes it the
    /// current screen for the cursor.
    /// </summary>
    void AbrirPantallaInfoMisiones()
    {
        managerUI.ApagarTodasLasPantallas();
        managerUI.pantallaMisionesAlEmpezar.gameObject.SetActive(true);
        managerUI.objetosApagarBarraSuperior.SetActive(false);
        managerUI.mano.managerPantallaActual = managerUI.pantallaMisionesAlEmpezar;




    }

}
