/*
 * Handles the kart-race manager's in-race feedback and finish-line flow: it places the
 * steering-wheel model, presets the follow camera, finds cars by race position, and drives the
 * force-feedback controller through a small set of state flags. When a car finishes, Ranking (or
 * LlenarInfoEnTablaEnCocheOnline, when the master reports the finish) fixes its position and
 * starts LlenarTablaConRetraso. That coroutine fills the results row, awards coins, XP and
 * tournament points, plays a voice clip, and may start the podium countdown. Shared state includes
 * posicionRanking, the voces flags, the force-feedback flags and podioCor. OnDestroy sends a final
 * force-feedback event and leaves the Photon room and lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IRDS.AI;
using Progreso;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Copies the pose stored in tOffsetVolanteDiosHijoDeHelperPosicionCabeza onto tVolante,
    /// measured in the head helper's space. It then hands tVolante back to tZonaDeJuego.
    /// </summary>
    public void RecolocarVolanteDiosEnCielo()
    {
        Vector3 direction = tHelperPosicionCabeza.transform.forward.normalized;

        // Parenting under the head helper first means the local values set below are read in that
        // helper's space.
        tVolante.SetParent(tHelperPosicionCabeza);
        direction = tOffsetVolanteDiosHijoDeHelperPosicionCabeza.localScale;
        // Scale and position are multiplied by the same factor. For example, an offset scale of
        // (0.3, 0.3, 0.3) becomes about (1, 1, 1).
        tVolante.localScale = direction * 3.3333333f;
        tVolante.localPosition = (tOffsetVolanteDiosHijoDeHelperPosicionCabeza.localPosition) * 3.3333333f; 
        tVolante.localRotation = tOffsetVolanteDiosHijoDeHelperPosicionCabeza.localRotation;
        // SetParent keeps world position by default, so the pose just computed relative to the
        // head survives the move to tZonaDeJuego.
        tVolante.SetParent(tZonaDeJuego);

    }

    /// <summary>
    /// Applies one of two follow-camera presets: arcade (recreativa) or every other camera type.
    /// The other camera types use a higher, farther view, force overrideLookAt and slow the
    /// rotation damping from 5 to 2.
    /// </summary>
    public void ConfigurarParametrosCamaraiRDS()
    {

        if (tipoCamara == TipoCamara.recreativa)
        {

            // The target is replaced only when the player's kart has a camera point, so the camera
            // otherwise keeps whatever target it already had.
            if (configKartJugador.tPuntoCamaraiRDS != null)
            {
                scriptCamaraiRDS.target = configKartJugador.tPuntoCamaraiRDS;
            }

            scriptCamaraiRDS.distance = 8.73f;
            scriptCamaraiRDS.height = 2.6f;

            instance.scriptCamaraiRDS.overrideLookAt = false;

            scriptCamaraiRDS.heightDamping = 3.2f;
            scriptCamaraiRDS.rotationDamping = 5f;
        }
        else
        {

            if (configKartJugador.tPuntoCamaraiRDS != null)
            {
                scriptCamaraiRDS.target = configKartJugador.tPuntoCamaraiRDS;
            }

            scriptCamaraiRDS.overrideLookAt = true;
            scriptCamaraiRDS.height = 4;
            scriptCamaraiRDS.distance = 10;
            scriptCamaraiRDS.rotationDamping = 2f;
            scriptCamaraiRDS.heightDamping = 3.2f;
        }

    }

    /// <summary>
    /// Returns the transform of the first car, in key order, whose position equals pos, or null if
    /// none matches. Cars whose PhotonView lookup gives null are skipped in both modes.
    /// </summary>
    public Transform EncontrarCocheEnPosicion(int pos, bool finalDeCarrera = false)
    {
        GameObject[] listaCoches = new GameObject[PartidaSync.instance.datosCoches.Keys.Count];

        foreach (var key in PartidaSync.instance.datosCoches.Keys)
        {
            PhotonView piv = PartidaSync.instance.DameCochePhotonView(key);

            // At the end of a race, the position is read from the live CochePhoton component
            // instead of the synced datosCoches entry, and that entry is not checked.
            if (finalDeCarrera && piv != null)
            {
                var cochePhotonRaw = piv.GetComponent<CochePhoton>();
                if (cochePhotonRaw.posicion == pos)
                {
                    return cochePhotonRaw.transform;
                }
                continue;
            }

            if (PartidaSync.instance.datosCoches[key].posicion == pos && piv != null)
                return piv.transform;



        }
        return null;
    }

    /// <summary>
    /// Returns the datosCoches key of the AI car (esDeIA == 1) with the highest position number,
    /// meaning the last-placed AI car. For example, AI cars in positions 3, 7 and 5 give the key of
    /// the one in 7th.
    /// </summary>
    public int EncontrarUltimoCocheIA()
    {
        GameObject[] listaCoches = new GameObject[PartidaSync.instance.datosCoches.Keys.Count];
        int maxPos = 0;
        // Stays -1 when there are no AI cars or none has a position above 0. Because the
        // comparison is strict, the first car found wins a tie.
        int fID = -1;

        foreach (var key in PartidaSync.instance.datosCoches.Keys)
        {
            if (PartidaSync.instance.datosCoches[key].esDeIA == 1)
            {
                if (PartidaSync.instance.datosCoches[key].posicion > maxPos)
                {
                    maxPos = PartidaSync.instance.datosCoches[key].posicion;
                    fID = key;
                }
            }
        }
        return fID;
    }

    /// <summary>
    /// Marks levels 2, 9, 11 and 19 as rainy. Other levels leave circuitoLluvioso unchanged;
    /// nothing here sets it back to false.
    /// </summary>
    private void DefinirSiCircuitoEsLluvioso()
    {
        int nivelActual = DimeElNumerDelNivel();
        switch (nivelActual)
        {
            case 2:
            case 9:
            case 11:
            case 19:
                circuitoLluvioso = true;
                break;
            default:
                break;
        }
    }

    private void ColorcarLluviaEnJugadorSegunNivel()
    {
        if (circuitoLluvioso)
        {
            PonerLluviaSegunCamara();
        }
    }

    public void PonerLluviaSegunCamara(bool finalDeCarrera = false)
    {
    }

    /// <summary>
    /// Each value selects one branch of ForceFeedback. pausa and finalizarCarrera are the only
    /// cases that get through while enPausa is set.
    /// </summary>
    public enum ForceFeedbackCase { angularVelocity, Acelerar, Derrape, Turbo, Cesped, Agua, EfectoPowerup, GolpeFuerte, GolpeLeve, AireTurbo, AireSinTurbo, Chafado, Respawn, Reset, pausa, finalizarCarrera }

    /// <summary>
    /// valor is a plain intensity for most cases. For Cesped, EfectoPowerup, AireTurbo,
    /// AireSinTurbo and pausa it acts as a switch, where 1 means on.
    /// </summary>
    public void ForceFeedback(ForceFeedbackCase caso, float valor = 1f, float valor2 = -1f)
    {


        // PAUSA
        if (enPausa && (caso != ForceFeedbackCase.pausa && caso != ForceFeedbackCase.finalizarCarrera))
            return;
        // The pause flag is recorded before the game-state and controller checks below, so it
        // stays current even when no force controller is connected. Any valor other than 1 clears
        // it.
        if (caso == ForceFeedbackCase.pausa)
        {
            if (valor == 1)
                enPausa = true;
            else
                enPausa = false;
        }

        // Stops here if the game state is EnPause (except for finalizarCarrera) or if InputManager
        // has no force controller.
        if ((estadoActualDelJuego == GameManager.estadosDelJuego.EnPause && caso != ForceFeedbackCase.finalizarCarrera)
            || ((bool)!InputManager.instance.forceController))
        {
            return;
        }

        // Once the end-of-race event has been sent, every later call is dropped, including pause
        // changes and the call made from OnDestroy.
        if (heHechoUltimoReset)
        {
            return;
        }

        // After the race ends, whatever case was requested is replaced by finalizarCarrera with
        // valor 1. The flag set here makes later calls stop at the check above.
        if (estadoActualDelJuego == GameManager.estadosDelJuego.FinDeCarrera)
        {
            heHechoUltimoReset = true;
            caso = ForceFeedbackCase.finalizarCarrera;
            valor = 1f;
        }

        switch (caso)
        {
            case ForceFeedbackCase.angularVelocity:
                InputManager.instance.forceController.Giro(valor,valor2);
                break;

            case ForceFeedbackCase.Acelerar:
                InputManager.instance.forceController.Arrancar(valor);
                break;

            case ForceFeedbackCase.Derrape:
                InputManager.instance.forceController.Derrape(valor);
                break;

            case ForceFeedbackCase.Turbo:
                // Turbo pulses are ignored while the airborne-turbo effect is active, so they
                // don't override it.
                if (aireTurbo)
                    return;
                InputManager.instance.forceController.Turbo(valor);
                break;

            case ForceFeedbackCase.Cesped:
                // Acts only when the requested grass state differs from the stored one. For
                // example, valor 0 while cesped is already false does nothing, so repeated ground
                // updates don't resend forces.
                if ((valor == 1f)!=cesped)
                {
                    if (valor == 1f)
                    {
                        InputManager.instance.forceController.Cesped();
                         cesped = true;
                    }
                    else
                    {
                        InputManager.instance.forceController.Suelo();
                        InputManager.instance.forceController.ResetForces();
                        cesped = false;
                    }
                }
                break;

            case ForceFeedbackCase.Agua:
                InputManager.instance.forceController.Agua();
                break;

            case ForceFeedbackCase.EfectoPowerup:
                if (valor == 1f)
                {
                    InputManager.instance.forceController.HieloPlatanoAire();
                }
                else
                {
                    InputManager.instance.forceController.Suelo();
                    InputManager.instance.forceController.ResetForces();
                }
                break;

            case ForceFeedbackCase.GolpeFuerte:
                InputManager.instance.forceController.GolpeFuerte();
                camaraManager.AplicarEfectoTemblorACamaraNoVR(CamaraManager.EfectosTemblorPredefinidos.GolpeFuerte);
                break;

            case ForceFeedbackCase.GolpeLeve:
                InputManager.instance.forceController.GolpeFlojo();
                camaraManager.AplicarEfectoTemblorACamaraNoVR(CamaraManager.EfectosTemblorPredefinidos.GolpeFlojo);
                break;

            case ForceFeedbackCase.AireTurbo:

                // The two airborne effects exclude each other. Starting this one resets forces and
                // clears aireSinTurbo first. A valor other than 1 or 0 changes nothing.
                if (valor == 1f && !aireTurbo)
                {
                    if (aireSinTurbo)
                    {
                        InputManager.instance.forceController.ResetForces();
                        aireSinTurbo = false;
                    }
                    aireTurbo = true;
                    InputManager.instance.forceController.AireConTurbo();
                }
                else if (valor == 0f && aireTurbo)
                {
                    InputManager.instance.forceController.Suelo();
                    InputManager.instance.forceController.ResetForces();
                    aireTurbo = false;
                }
                break;

            case ForceFeedbackCase.AireSinTurbo:

                // Mirrors AireTurbo with the roles swapped. It reuses the HieloPlatanoAire effect,
                // the same one EfectoPowerup uses.
                if (valor == 1f && !aireSinTurbo)
                {

                    if (aireTurbo)
                    {
                        InputManager.instance.forceController.ResetForces();
                        aireTurbo = false;
                    }
                    aireSinTurbo = true;
                    InputManager.instance.forceController.HieloPlatanoAire();
                }
                else if (valor == 0f && aireSinTurbo)
                {
                    InputManager.instance.forceController.Suelo();
                    InputManager.instance.forceController.ResetForces();
                    aireSinTurbo = false;
                }
                break;

            case ForceFeedbackCase.Chafado:
                InputManager.instance.forceController.Chafado();
                break;

            case ForceFeedbackCase.Respawn:
                InputManager.instance.forceController.ResetForces();
                InputManager.instance.forceController.Respawn();
                break;

            case ForceFeedbackCase.Reset:
                InputManager.instance.forceController.ResetForces();
                break;

            case ForceFeedbackCase.pausa:
                // The cast truncates valor, so 1.9 would be sent as 1.
                InputManager.instance.forceController.Pausa((int)valor);
                break;

            case ForceFeedbackCase.finalizarCarrera:
                // Exceptions from the vibration reset are swallowed so that FinalizarCarrera below
                // still reaches the controller.
                try
                {
                    playerGenerico.fuerzaVibracion = 1f;
                    playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
                }
                catch (System.Exception) { }

                InputManager.instance.forceController.FinalizarCarrera((int)valor);
                break;
        }
    }

    /// <summary>
    /// Reads the level number from the first two characters of escenaCircuito. For example,
    /// "09Bosque" gives 9. If those characters are not an integer, it logs an error and returns 0.
    /// </summary>
    public int DimeElNumerDelNivel()
    {
        int valor = 0;

        if (!int.TryParse(escenaCircuito.Substring(0, 2), out valor))
        {
            Debug.LogError("No se transformo bien en int");
            return 0;
        }

        return valor;
    }

    /// <summary>
    /// Returns the scale factor for the play area under the current camera type. Types not listed
    /// return 1.
    /// </summary>
    public float FactorDeEscalaZonaDeJuegoActual()
    {

        switch (tipoCamara)
        {
            case TipoCamara.recreativa: //est√° propuesto para cabina, pero como es un volante hay que escalarlo
                return 5f;

            case TipoCamara.detrasConExpansionSinVR:
                return 1f;

            case TipoCamara.camara3d:
                return 5f;

            case TipoCamara.detrasSinVR:
                return 1.5f;

        }

        return 1f;
    }

    /// <summary>
    /// Resets the first-place streak only when the device has no internet and the mode is not a
    /// friends race.
    /// </summary>
    public void DisconnectedOnline(string cause)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            PersistentDataManager.SetInt("rachaDePrimerosPuestos", 0);
        }

        // Unity cannot start a coroutine on an inactive or destroyed object, so the return to the
        // menu is attempted only while this object is active.
        if (gameObject && gameObject.activeInHierarchy)
        {
            StartCoroutine(VolverAlMenu(cause));
        }

    }

    /// <summary>
    /// Waits for the black screen and then loads the disconnection scene. Before loading, it stores
    /// the cause in infoDesconexion, with the value "unknown" in any letter case replaced by
    /// "#MASTERDISCONNECTED".
    /// </summary>
    IEnumerator VolverAlMenu(string cause)
    {
        yield return LoadingCamera.instance.ActivarPantallaNegraSync();

        if (cause.ToLower() == "unknown")
            cause = "#MASTERDISCONNECTED";

        infoDesconexion = cause;

        LoadingCamera.instance.CargarEscena(
            "EscenaDesconexionDelOnline");
    }

    /// <summary>
    /// Tears down race-only state. It stops vibration, sends the final force-feedback event, leaves
    /// the Photon room and lobby, destroys the special-events manager and the "LevelLoad" object,
    /// and stops the waypoint coroutine.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            playerGenerico.fuerzaVibracion = 1f;
            playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
        }
        catch (System.Exception) { }


        // If the end-of-race event was already sent during the race, this call returns early
        // because of heHechoUltimoReset.
        ForceFeedback(ForceFeedbackCase.finalizarCarrera, 1f);

        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        if (PhotonNetwork.insideLobby)
            PhotonNetwork.LeaveLobby();
        if (EventosEspecialesManager.instance)
        {
            Destroy(EventosEspecialesManager.instance.gameObject);
        }

        var objLoadLevel = GameObject.Find("LevelLoad");
        if (objLoadLevel)
        {
            Destroy(objLoadLevel.gameObject);
        }

        if (corBuscarWaypoints != null)
            this.StopCoroutine(corBuscarWaypoints);

        corBuscarWaypoints = null;

    }

    /// <summary>
    /// Assigns a finishing car its position and starts filling its results row. For example, with
    /// posicionRanking 3 the car gets position 3 and table row 2, and the counter becomes 4.
    /// </summary>
    public void Ranking(IRDSCarControllerAI coche)
    {
        CochePhoton cp = coche.cochePhoton;

        // A car that finishes after the remaining-time countdown reaches zero is disqualified.
        cp.descalificado = tiempoRestanteParaFinalizarCarrera <= 0;

        int aux = 0;

        var posTable = posicionRanking - 1;
        int posAux = posicionRanking;

        // When time has run out, the car keeps its own posicionRanking instead of the next
        // finishing slot. Otherwise the countdown is reset for the cars still racing.
        if (tiempoRestanteParaFinalizarCarrera <= 0)
        {
            posAux = cp.posicionRanking;
            posTable = posAux - 1;
        }
        else
        {
            ResetearTiempoRestanteParaPasarPorMeta();
        }

        coche.racePosition = posAux;
        cp.posicion = posAux;
        cp.finCarrera = true;

        // aux is never changed above, so the shared counter advances for every call, including
        // late finishers.
        if (aux == 0)
        {
            posicionRanking++;
        }

        StartCoroutine(LlenarTablaConRetraso(coche, cp, posTable));
    }

    /// <summary>
    /// Returns true when the current race uses the standard setup. That means a powerup entry of
    /// length 9, fusions enabled, and a lap count equal to the one SeleccionArcade gives for this
    /// circuit. It also returns true whenever the online event mode is on. Config arrays are
    /// indexed by the 1-based race number minus one.
    /// </summary>
    private bool EsCarreraClacificatoria()
    {
        if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length == 9 &&
    Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] == true &&
    Config.numeroVueltas[Config.numeroActualDeCarrera - 1] == SeleccionArcade.DameNumeroDeVueltasSegunCircuito(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) - 1))

        {
            return true;
        }
        else if (Config.modoEventoOnline)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills the row at index posJugador for one finished car and applies its rewards. All the work
    /// runs before the single yield at the end.
    /// </summary>
    private IEnumerator LlenarTablaConRetraso(IRDSCarControllerAI coche, CochePhoton cochePhoton, int posJugador)
    {
        pantallaPausa.infoJugadores[posJugador].nombre.text = cochePhoton.datosPiloto.nombre;
        // Stores the time of this arrival.
        blindarOnlinetiempoEntreLlegadas = Time.time;

        if (cochePhoton.soyJugador)
        {
            if (EsCarreraClacificatoria() && !cochePhoton.descalificado)
            {
                // Records are saved only once haHechoTutorial has reached 2.
                if (PersistentDataManager.GetInt("haHechoTutorial", 0) >= 2)
                {
                    string nom =  Config.circuito[Config.numeroActualDeCarrera - 1];


                    if (Config.modoEventoOnline)
                    {
                        nom = Config.nombreEventoOnline[Config.numeroActualDeCarrera - 1];
                    }

                    if (LogrosRecords.instance != null)
                    {
                        // The time is sent in whole milliseconds. For example, 83.5 s becomes
                        // 83500.
                        LogrosRecords.instance.SubirRecord(nom, (int)(tiempoCarrera * 1000f));
                    }

                    // 999 is the default when no record is stored, so the first valid finish
                    // always sets a record. The indicator child is shown only when a real earlier
                    // record was beaten.
                    float recordTiempo = PersistentDataManager.GetFloat("T_" + nom, 999.0f);


                    if (tiempoCarrera < recordTiempo)
                    {
                        Config.nuevoRecordConseguido = true;
                        PersistentDataManager.SetFloat("T_" + nom, tiempoCarrera);
                        pantallaPausa.posIndicadorJugador.GetChild(0).gameObject.SetActive(recordTiempo < 999.0f);
                    }
                }
            }

            // Podium coin rewards: 300, 200 or 100 for 1st to 3rd. They are not given in the Demo
            // and Pro monetization modes.
            if (Config.monetizacion != Config.Monetizacion.Demo && Config.monetizacion != Config.Monetizacion.Pro)
            {
                switch (cochePhoton.posicion)
                {
                    case 1:
                        PlayerProgreso.instance.monedas += 300;
                        break;
                    case 2:
                        PlayerProgreso.instance.monedas += 200;
                        break;
                    case 3:
                        PlayerProgreso.instance.monedas += 100;
                        break;
                }
            }

            pantallaPausa.infoJugadores[posJugador].nombre.color = Color.yellow;
            pantallaPausa.infoJugadores[posJugador].tiempo.color = Color.yellow;
            pantallaPausa.infoJugadores[posJugador].pos.color = Color.yellow;
            pantallaPausa.infoJugadores[posJugador].xp.color = Color.yellow;




            // Moves the player indicator into the player's row and places it at a fixed offset.
            pantallaPausa.posIndicadorJugador.transform.SetParent(pantallaPausa.infoJugadores[posJugador].nombre.transform.parent);

            pantallaPausa.posIndicadorJugador.transform.localPosition = new Vector3(-152f, -3f, 0f);

            LlenarInfoEnTablaAbandonados(cochePhoton);

            // Only in VR, the animated figure reacts to the player's position: applause for 1st to
            // 3rd, idle for 4th to 6th, crying otherwise.
            if (!Config.juegoSinVR)
            {
                if (cochePhoton.posicion <= 3)
                {
                    scriptVolanteDiosParaReferenciasRecreativa.chica.GetComponent<ManagerAnimacionesChica>().AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Aplaudiendo);
                }
                else if (cochePhoton.posicion <= 6)
                {
                    scriptVolanteDiosParaReferenciasRecreativa.chica.GetComponent<ManagerAnimacionesChica>().AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
                }
                else
                {
                    scriptVolanteDiosParaReferenciasRecreativa.chica.GetComponent<ManagerAnimacionesChica>().AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.LLorando);
                }
            }
        }

        if (cochePhoton.descalificado)
        {
            pantallaPausa.infoJugadores[posJugador].nombre.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].tiempo.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].pos.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].xp.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].tiempo.text = "Not in time";
        }
        else
        {
            // TimeSpan.Minutes ranges 0 to 59, so hours are not shown. For example, 83.5 s becomes
            // "01:23:500s".
            TimeSpan t = TimeSpan.FromSeconds(tiempoCarrera);

            string answer = string.Format("{0:D2}:{1:D2}:{2:D3}s",
                            t.Minutes,
                            t.Seconds,
                            t.Milliseconds);

            pantallaPausa.infoJugadores[posJugador].tiempo.text = answer;
        }

        // When tiempoAlDarleAEnter is set, it replaces the race time in this row. Random.Range
        // with integers excludes the maximum, so 0 to 9 seconds are added. The field keeps the
        // sum, so each later row builds on the previous one.
        if (tiempoAlDarleAEnter != -1f)
        {
            tiempoAlDarleAEnter = tiempoAlDarleAEnter + UnityEngine.Random.Range(0, 10); //Random para hacer como que no son de golpe todos los jugadores
            TimeSpan t = TimeSpan.FromSeconds(tiempoAlDarleAEnter);

            string answer = string.Format("{0:D2}:{1:D2}:{2:D3}s",
                            t.Minutes,
                            t.Seconds,
                            t.Milliseconds);

            pantallaPausa.infoJugadores[posJugador].tiempo.text = answer;


        }

        int miTipoDeCoche = (int)cochePhoton.miTipoDeCoche;
        int iconUi = (int)gestorMejoras.DimeMiEquipo(cochePhoton.miTipoDeCoche); //En la IU vamos a mostrar la escuder√≠a a la que pertenecen

        // Human drivers get a rank-tier icon (10, 11 or 12 for below 100, from 100, and from 200)
        // instead of the team icon.
        if (!cochePhoton.esDeIA)
        {
            int rangoVisible = cochePhoton.datosPiloto.rango;



            if (rangoVisible >= 200)
            {
                iconUi = 12;
            }
            else if (rangoVisible >= 100)
            {
                iconUi = 11;
            }
            else
            {
                iconUi = 10;
            }

            // For ranks with three or more digits, the leading digit times 100 is subtracted. For
            // example, 245 becomes 45.
            if (rangoVisible.ToString().Length > 2)
            {
                int aux01;
                int.TryParse(rangoVisible.ToString().Substring(0, 1), out aux01);
                rangoVisible = rangoVisible - (aux01 * 100);
            }

            // Pads to two digits. For example, 7 becomes "07".
            if (rangoVisible < 10)
            {
                pantallaPausa.infoJugadores[posJugador].rango.text = ("0" + rangoVisible.ToString());
            }
            else
            {
                pantallaPausa.infoJugadores[posJugador].rango.text = (rangoVisible.ToString());
            }

            pantallaPausa.infoJugadores[posJugador].icono.transform.localScale = new Vector3(1.12f, 0.87f, 1.12f);
        }
        else
        {
            pantallaPausa.infoJugadores[posJugador].rango.text = "";
        }

        pantallaPausa.infoJugadores[posJugador].icono.sprite = pantallaPausa.Iconos[iconUi];

        pantallaPausa.infoJugadores[posJugador].nombre.transform.parent.gameObject.SetActive(true);

        string paisVisible = cochePhoton.datosPiloto.pais;

        // The flag sprite is looked up by country code under Resources/Flags320. Resources.Load
        // returns null when it is missing, which leaves the row without a flag.
        Sprite banderaj = Resources.Load<Sprite>("Flags320/" + paisVisible);

        pantallaPausa.infoJugadores[posJugador].bandera.sprite = banderaj;

        // Ghost player cars send an extra event in addition to the general finish event below.
        if (cochePhoton.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.fantasmaJugador)
        {
            cochePhoton.EventoComunicarQueJugadorOnlinePasaPorMeta(cochePhoton.photonView.viewID);
        }

        // The position is sent as a 1-based number, so receivers call
        // LlenarInfoEnTablaEnCocheOnline with it and subtract one for the row.
        cochePhoton.EventoComunicarQueCochePasaPorMeta(cochePhoton.photonView.viewID, cochePhoton.descalificado, posJugador + 1);

        AlguienHaPasadoPorMeta = true;

        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline)
        {
            //ocultar imagen de las cubitas 
            pantallaPausa.infoJugadores[posJugador].iconoMoneda.SetActive(false);

            //Campeonato Offline
            int xpUPs = 0;

            if (!cochePhoton.descalificado)
            {
                int dificultadact = 300;

                // With difficulty 300 this becomes 40 × (8 − position) + 20. That gives 300 XP for
                // 1st place down to 20 for 8th.
                xpUPs = Mathf.RoundToInt(((float)((dificultadact) - (float)20) / (float)7) * ((float)8 - (float)(posJugador + 1)) + ((float)20));


                // Rounds to the nearest 0, 5 or 10 using the tenths digit: 8 or 9 round up to the
                // next ten, 3 to 7 become 5, and 0 to 2 drop. For example, 89 becomes 90 and 77
                // becomes 75.
                float t = (float)xpUPs / 10;
                t = t - (int)((float)xpUPs / 10);
                if (t >= 0.8f)
                {
                    t = 10f;
                }
                else if (t >= 0.3f)
                {
                    t = 5f;
                }
                else
                {
                    t = 0f;
                }
                xpUPs = (int)((int)(xpUPs / 10) * 10 + t);
            }



            pantallaPausa.infoJugadores[posJugador].xp.text = "+" + xpUPs.ToString();
            if (cochePhoton.soyJugador)
            {
                // Tournament points are added even when disqualified, in which case xpUPs is 0.
                Progreso.PlayerProgreso.instance.numeroDePuntosEnElTorneo += xpUPs;
                if (!cochePhoton.descalificado)
                {


                    PlayerProgreso.instance.puntosXp += xpUPs;
                    // XP is capped at the amount needed for the current hard mission, so any
                    // surplus is lost.
                    PlayerProgreso.instance.puntosXp = Mathf.Min(PlayerProgreso.instance.misionDificilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual(), PlayerProgreso.instance.puntosXp);

                    jugadorHaPasadoPorMeta = true;
                }




            }
            else if (cochePhoton.esDeIA)
            {
                // An AI driver is matched by name in the tournament list. Its entry is rebuilt
                // with the points added, or a new entry is appended when the name is not found.
                bool aBuscarNombreEnLista = false;
                for (int i = 0; i < PlayerProgreso.instance.participantesTorneoIA.Count; i++)
                {
                    if (PlayerProgreso.instance.participantesTorneoIA[i].nombre.Equals(cochePhoton.datosPiloto.nombre))
                    {
                        int pts = PlayerProgreso.instance.participantesTorneoIA[i].puntuacion + xpUPs;
                        PlayerProgreso.ParticipantesTorneo pt = new PlayerProgreso.ParticipantesTorneo(PlayerProgreso.instance.participantesTorneoIA[i].nombre,
                        pts,
                        PlayerProgreso.instance.participantesTorneoIA[i].rango,
                        PlayerProgreso.instance.participantesTorneoIA[i].bandera,
                        PlayerProgreso.instance.participantesTorneoIA[i].escuderia, true);
                        PlayerProgreso.instance.participantesTorneoIA[i] = pt;
                        aBuscarNombreEnLista = true;
                        break;
                    }
                }

                if (!aBuscarNombreEnLista)
                {
                    PlayerProgreso.instance.participantesTorneoIA.Add(new PlayerProgreso.ParticipantesTorneo(cochePhoton.datosPiloto.nombre,
                    xpUPs,
                     cochePhoton.datosPiloto.rango,
                     cochePhoton.datosPiloto.pais,
                    (int)cochePhoton.miTipoDeCoche, true));
                }
            }
        }
        else
        {
            //Campeonato Online - En este modo de juego calculo las experiencias de forma diferente
            int xpUPs = 0;

            if (!cochePhoton.descalificado)
            {
                int dificultadact = 100;

                // Difficulty 0 maps to 100, 1 to 200, and anything else to 400. Online races then
                // force 400. For example, at 100, 2nd place gives 88.57, which rounds to 89 and
                // then to 90.
                switch (Config.dificultadCircuito)
                {
                    case 0:
                        dificultadact = 100;
                        break;
                    case 1:
                        dificultadact = 200;
                        break;
                    case 2:
                        dificultadact = 400;
                        break;
                    default:
                        dificultadact = 400;
                        break;
                }

                if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
                    dificultadact = 400;

                xpUPs = Mathf.RoundToInt(((float)((dificultadact) - (float)20) / (float)7) * ((float)8 - (float)(posJugador + 1)) + ((float)20));

                float t = (float)xpUPs / 10;
                t = t - (int)((float)xpUPs / 10);
                if (t >= 0.8f)
                {
                    t = 10f;
                }
                else if (t >= 0.3f)
                {
                    t = 5f;
                }
                else
                {
                    t = 0f;
                }
                xpUPs = (int)((int)(xpUPs / 10) * 10 + t);
            }


            pantallaPausa.infoJugadores[posJugador].xp.text = "+" + xpUPs.ToString();

            if (cochePhoton.soyJugador)
            {
                Progreso.PlayerProgreso.instance.numeroDePuntosEnElTorneo += xpUPs;

                if (!cochePhoton.descalificado)
                {
                        PlayerProgreso.instance.puntosXp += xpUPs;
                        PlayerProgreso.instance.puntosXp = Mathf.Min(PlayerProgreso.instance.misionDificilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual(), PlayerProgreso.instance.puntosXp);

                        jugadorHaPasadoPorMeta = true;

                    bool hardcoreServidores = false;



                    // Rank experience increases only in online races that are not friends races.
                    if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline && !hardcoreServidores)
                    {
                        PlayerProgreso.instance.SetExperienciaRango((PlayerProgreso.instance.GetExperienciaRango()) + xpUPs);
                    }
                }




            }
            else if (cochePhoton.esDeIA)
            {
                if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline || Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline) || (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline))
                {
                    bool aBuscarNombreEnLista = false;
                    for (int i = 0; i < PlayerProgreso.instance.participantesTorneoIA.Count; i++)
                    {
                        if (PlayerProgreso.instance.participantesTorneoIA[i].nombre.Equals(cochePhoton.datosPiloto.nombre))
                        {
                            int pts = PlayerProgreso.instance.participantesTorneoIA[i].puntuacion + xpUPs;
                            PlayerProgreso.ParticipantesTorneo pt = new PlayerProgreso.ParticipantesTorneo(PlayerProgreso.instance.participantesTorneoIA[i].nombre,
                            pts,
                            PlayerProgreso.instance.participantesTorneoIA[i].rango,
                            PlayerProgreso.instance.participantesTorneoIA[i].bandera,
                            PlayerProgreso.instance.participantesTorneoIA[i].escuderia, true);
                            PlayerProgreso.instance.participantesTorneoIA[i] = pt;
                            aBuscarNombreEnLista = true;
                            break;
                        }
                    }

                    if (!aBuscarNombreEnLista)
                    {
                        PlayerProgreso.instance.participantesTorneoIA.Add(new PlayerProgreso.ParticipantesTorneo(cochePhoton.datosPiloto.nombre,
                        xpUPs,
                         cochePhoton.datosPiloto.rango,
                         cochePhoton.datosPiloto.pais,
                        (int)cochePhoton.miTipoDeCoche, true));
                    }
                }
            }
        }

        // jugadorHaPasadoPorMeta is a field, so once the player has finished, the finish sound
        // plays for each later arrival as well.
        if (jugadorHaPasadoPorMeta)
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoBringMeta", 1f);

        //HABLA LA CHICA
        if (posJugador + 1 <= 2)
        {
            int n = UnityEngine.Random.Range(1, 3);
            if (voces[n] == true)
            {
                if (n == 1) n = 2;
                else n = 1;
            }
            voces[n] = true;
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhoton.canalDefault, "VoiceWin" + n);
        }
        else if (posJugador + 1 <= 6)
        {
            // Picks a normal line from 1 to 4 and moves forward past used ones, wrapping from 4 to
            // 1 at most twice. If all are used, it reuses the last one tried.
            int n = UnityEngine.Random.Range(1, 5);
            int cont = 0;
            do
            {
                if (voces[n + 2] == true)
                {

                    n++;
                    if (n > 4)
                    {
                        n = 1;
                        cont++;
                    }
                }
            }
            while (voces[n + 2] == true && cont < 2);
            voces[n + 2] = true;
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhoton.canalDefault, "VoiceNormal" + n);
        }
        else
        {
            int n = UnityEngine.Random.Range(1, 3);
            if (voces[n + 6] == true)
            {
                if (n == 1) n = 2;
                else n = 1;
            }
            voces[n + 6] = true;
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhoton.canalDefault, "VoiceFail" + UnityEngine.Random.Range(1, 3));
        }

        // The master starts the podium once the row index reaches the number of AI cars minus
        // abandons. For example, with 7 AI cars and 1 abandon, the 7th finisher (row 6) triggers
        // it, and podioCor prevents a second start.
        if (PhotonNetwork.isMasterClient && posJugador >= Config.cantidadDeIAs - PartidaSync.instance.Abandonos.Count && podioCor == null)
        {
            if (corBlindajeIrAPodioOnline != null)
                StopCoroutine(corBlindajeIrAPodioOnline);

            podioCor = StartCoroutine(IrAPodio());
        }
        else if (PhotonNetwork.isMasterClient && Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            if (corBlindajeIrAPodioOnline != null)
                StopCoroutine(corBlindajeIrAPodioOnline);

            StartCoroutine(BlindajeIrAPodio());
        }

        if (cochePhoton.soyJugador)
        {
            if (Config.synthesisvr)
            {
                GenerarJsonArcade(posJugador, cochePhoton.datosPiloto.nombre, tiempoCarrera);
            }
        }


        contRanking++;
        yield return null;
    }

    /// <summary>
    /// Starts the podium after 20 seconds unless it has already been started.
    /// </summary>
    IEnumerator BlindajeIrAPodio()
    {
        yield return WaitsForCorutines.dameEspera(20.0f);

        if (podioCor == null)
        {
            podioCor = StartCoroutine(IrAPodio());
        }
    }

    /// <summary>
    /// Waits 3 seconds so the last result is visible, then asks PartidaSync to send everyone to the
    /// podium.
    /// </summary>
    IEnumerator IrAPodio()
    {
        yield return WaitsForCorutines.dameEspera(3.0f);

        PartidaSync.instance.EnviarIrAPodio();
    }

    // el master avisa de que un coche ha pasado por meta: se rellena su fila de la tabla como en el master
    public void LlenarInfoEnTablaEnCocheOnline(CochePhoton cochePhoton, bool descalificado, int posicion)
    {
        // A car already marked as finished is ignored, so a repeated notice cannot fill a second
        // row or award rewards twice.
        if (cochePhoton.finCarrera)
            return;

        cochePhoton.descalificado = descalificado;
        cochePhoton.posicion = posicion;
        cochePhoton.finCarrera = true;

        IRDSCarControllerAI coche = cochePhoton.GetComponent<IRDSCarControllerAI>();
        if (coche)
            coche.racePosition = posicion;

        StartCoroutine(LlenarTablaConRetraso(coche, cochePhoton, posicion - 1));
    }

    /// <summary>
    /// Shows the race canvases after one second, and in non-VR mode the non-VR ranking view as
    /// well.
    /// </summary>
    public void EsperarMostrarCarrera()
    {
        StartCoroutine(CorEsperarMostrarCarrera());
    }

    IEnumerator CorEsperarMostrarCarrera()
    {
        yield return WaitsForCorutines.dameEspera(1.0f);

        pantallaRanking.canvasPrincipal.SetActive(true);
        pantallaRanking.canvasFinDeCarrera.SetActive(true);
        if (Config.juegoSinVR)
        {
            pantallaRanking.ActivarRankingNoVR(true);
        }
    }

    // resultado de la carrera para el lanzador de recreativas de SynthesisVR
    void GenerarJsonArcade(int posJugador, string nombre, float tiempo)
    {
        // The JSON is built by hand, with quotes in the name escaped. The time uses invariant
        // culture so the decimal separator is a dot, for example
        // {"posicion":1,"nombre":"Piloto","tiempo":83.5,"inicioCarrera":...}. Each call overwrites
        // the file.
        string json = "{\"posicion\":" + (posJugador + 1) + ",\"nombre\":\"" + nombre.Replace("\"", "\\\"") + "\",\"tiempo\":" + tiempo.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"inicioCarrera\":" + TiempoEpochInicioCarrera + "}";
        System.IO.File.WriteAllText(Application.persistentDataPath + "/ResultadoArcade.json", json);
    }

    /// <summary>
    /// Fills the rows after the last entry in datosCoches with drivers who abandoned. For example,
    /// 6 cars and 2 abandons use rows 6 and 7. Nothing is written when there are more than 7 cars.
    /// </summary>
    private void LlenarInfoEnTablaAbandonados(CochePhoton cochePhoton)
    {
        for (int i = 0; i < PartidaSync.instance.Abandonos.Count; i++)
        {
            int posJugador = i + PartidaSync.instance.datosCoches.Count;

            if (PartidaSync.instance.datosCoches.Count > 7)
            {
                return;
            }

            pantallaPausa.infoJugadores[posJugador].nombre.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].tiempo.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].pos.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].xp.color = Color.red;
            pantallaPausa.infoJugadores[posJugador].tiempo.text = "ABANDONED";

            pantallaPausa.infoJugadores[posJugador].xp.text = "+0";

            pantallaPausa.infoJugadores[posJugador].nombre.text = PartidaSync.instance.Abandonos[i].nombre;
            int miTipoDeCoche = (int)instance.gestorMejoras.DimeMiEquipo(PartidaSync.instance.Abandonos[i].tipoDeCoche);

            // Any exception from clearing the rank text is swallowed, so the rest of the row is
            // still filled.
            try
            {
                pantallaPausa.infoJugadores[posJugador].rango.text = "";
            }
            catch
            {

            }
            pantallaPausa.infoJugadores[posJugador].icono.sprite = pantallaPausa.Iconos[miTipoDeCoche];

            pantallaPausa.infoJugadores[posJugador].nombre.transform.parent.gameObject.SetActive(true);

            Sprite banderaj = Resources.Load<Sprite>("Flags320/" + PartidaSync.instance.Abandonos[i].bandera);

            pantallaPausa.infoJugadores[posJugador].bandera.sprite = banderaj;

            // In offline races, the XP and coin icon are hidden, and the name and time are shifted
            // 130 and 100 units right to fill the gap.
            if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline)
            {
                pantallaPausa.infoJugadores[posJugador].xp.gameObject.SetActive(false);

                pantallaPausa.infoJugadores[posJugador].iconoMoneda.SetActive(false);

                RectTransform x = pantallaPausa.infoJugadores[posJugador].nombre.rectTransform;
                RectTransform x2 = pantallaPausa.infoJugadores[posJugador].tiempo.rectTransform;


                x.localPosition = x.localPosition + new Vector3(130f, 0f, 0f);
                x2.localPosition = x2.localPosition + new Vector3(100f, 0f, 0f);
            }
        }
    }

}
