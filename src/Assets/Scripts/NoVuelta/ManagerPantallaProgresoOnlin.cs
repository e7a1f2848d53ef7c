/*
 * Runs the online menu screen. A quick online race fills Config with all nine powerup types, a
 * random circuit taken from the quick-race screen, seven AIs, eight players to start and random
 * laps. It sets the AI difficulty from the player's rank. A coroutine then turns off the menu
 * cameras, disconnects from Photon, saves the last mode and circuit, and fades to black. It
 * destroys the GameManager and ManagerSonidos objects before loading "Inicio". The friends option
 * only opens the coming-soon panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ManagerPantallaProgresoOnlin : ManagerPantallaBase
{
    enum TipoPartidaOnline
    {
        Random,
        Especial,
        conAmigos
    }



    public GameObject panelComingSoon;

    /// <summary>
    /// Selects the PUN version in IrCarreraRapidaOnline. As an enum field it starts as Random, the
    /// first member.
    /// </summary>
    TipoPartidaOnline tipoPartidaOnline;

    [SerializeField] BotonUICursores botonComingSoon, botonCarreraConAmigos;

    public ManagerPantallaCarreraRapida pantallaCarreraRapida;


    int indexCircuito;

    /// <summary>
    /// Closes the coming-soon panel, moves cursor focus from the current button to the friends
    /// button, and clears that button's botonNoMoney flag.
    /// </summary>
    public void CerrarPanelComingSoon()
    {
        panelComingSoon.SetActive(false);

        managerUI.controladorCursores.botonAcual.Cambiarfoco(false);
        managerUI.controladorCursores.CambiarBotonActual(botonCarreraConAmigos, ControladorUICursores.Direcciones.ninguna, true, false);
        managerUI.controladorCursores.botonAcual.botonNoMoney = false;
    }

    public void IrCarreraConAmigos()
    {
        managerUI.ActivarPanelComingSoon();
    }

    public void IrCarreraRapidaOnline()
    {
        List<Powerup.TipoPowerup> powerups = new List<Powerup.TipoPowerup>();
        for (int i = 0; i < 9; i++)
        {
            powerups.Add((Powerup.TipoPowerup)i);
        }
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[powerups.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = powerups.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;

        switch (tipoPartidaOnline)
        {
            case TipoPartidaOnline.Random:
                // Random and Especial use fixed versions 1 and 2; conAmigos uses a newly generated
                // version.
                PhotonNetwork.AplicarVersionPUN(1);
                break;
            case TipoPartidaOnline.Especial:
                PhotonNetwork.AplicarVersionPUN(2);
                break;
            case TipoPartidaOnline.conAmigos:
                PhotonNetwork.AplicarVersionPUN(PhotonNetwork.GenerarVersionPUN());
                break;
        }

        Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
        // Random.Range with int arguments excludes the upper bound, so any circuit index from 0 to
        // Length - 1 can be chosen.
        indexCircuito = UnityEngine.Random.Range(0, pantallaCarreraRapida.circuitos.Length);
        Config.circuito[Config.numeroActualDeCarrera - 1] = pantallaCarreraRapida.circuitos[indexCircuito].nombreDeMiEscena;
        Config.cantidadDeIAs = 7;
        Config.kJugadoresParaComenzarPartida = 8;
        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;
        for (int i = 0; i < 4; i++)
        {
            Config.numeroVueltas[i] = -1; // -1 es aleatorio en el LoadingScreener
        }


        // Rank sets the difficulty: rank 10 gives Normal, 15 Hard and 21 Professional, using the
        // quick-race screen's AI levels.
        if (Progreso.PlayerProgreso.instance.GetRango() <= 10)
        {
            Config.dificultadIA = pantallaCarreraRapida.nivelIANormal;
            Progreso.PlayerProgreso.instance.dificultadActual = 1;
        }
        else if (Progreso.PlayerProgreso.instance.GetRango() <= 20)
        {
            Config.dificultadIA = pantallaCarreraRapida.nivelIADificil;
            Progreso.PlayerProgreso.instance.dificultadActual = 2;
        }
        else
        {
            Config.dificultadIA = pantallaCarreraRapida.nivelIAProfesional;
            Progreso.PlayerProgreso.instance.dificultadActual = 3;
        }
        PersistentDataManager.SetFloat("valorInicialDificultad", Config.dificultadIA);

        GameManager.instance.tiempoEsperaOnline = Config.tiempoMaxEsperaOnline;

        StartCoroutine(DestruirGameManagerYCargarInicio());
    }

    /// <summary>
    /// Turns off the menu scene, saves progress keys and starts a one-second black fade. After that
    /// second it destroys the persistent managers, and after one more second it loads "Inicio".
    /// </summary>
    IEnumerator DestruirGameManagerYCargarInicio()
    {
        ManagerMenu.instance.camaraMenuUI.enabled = false;
        ManagerMenu.instance.camaraMenuCoches.enabled = false;
        ManagerMenu.instance.camaraMenuUI.gameObject.SetActive(false);
        ManagerMenu.instance.camaraMenuCoches.gameObject.SetActive(false);
        PhotonNetwork.Desconectarse();
        // Upgrade percentage comes from the car prefab on the selected menu platform, looked up by
        // its name.
        Config.porcentajeMejoraDeCochePlayer = managerUI.playerProgreso.NivelDelCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name));

        PersistentDataManager.SetInt("UltimoModoJugado", 2);
        // Saves the index into pantallaCarreraRapida.circuitos under the same key the offline
        // screen uses for its own list.
        PersistentDataManager.SetInt("UltimoCircuitoJugado", indexCircuito);
        LoadingCamera.instance.ActivarCamaraNegraAsync(1f);

        yield return WaitsForCorutines.dameEspera(1f);

        // Each destroy is guarded by a check, so a missing instance is skipped.
        if (GameManager.instance) Destroy(GameManager.instance.gameObject);
        if (ManagerSonidos.instance) Destroy(ManagerSonidos.instance.gameObject);
        yield return WaitsForCorutines.dameEspera(1f);
        LoadingCamera.instance.CargarEscena("Inicio", false);
    }
    
    /// <summary>
    /// Same return to the main menu as the offline screen, guarded by botonClickado.
    /// </summary>
    void IrMenuPrincipal()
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
    /// <summary>
    /// Makes sure the coming-soon panel starts hidden.
    /// </summary>
    void Start()
    {
        panelComingSoon.SetActive(false);
    }
}
