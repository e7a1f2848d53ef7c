/*
 * Runs the end-of-race podium sequence and prepares the local player's car and the AI difficulty
 * for a race. Podio starts the TransicionPodio coroutine, which fades to black, resets kart and
 * camera state, records play counters, win streak and trophies, moves the player's pilot under a
 * new root and fills the podium with the local player, remote humans, AI cars and filler slots up
 * to eight, then fades back in. The podium is placed from the per-circuit table in
 * GetPosicionYPodioSegunCircuito, or from a downward raycast when that table has no entry.
 * InstanciarCocheJugador spawns the player's networked car at a grid slot, fills in its pilot
 * data, registers it in PartidaSync's per-view tables and applies upgrade stats. The podium
 * coroutine reads miCochePhoton and configKartJugador, which InstanciarCocheJugador assigns, so
 * the car must be spawned first. AplicarDificultadIA turns the starting grid index and the
 * difficulty setting into an AI car's displayed rank and stat index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVP;
using IRDS.AI;
using IRDS.Game;
using Progreso;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class GameManager : MonoBehaviour
{
    #region Podium

    /// <summary>
    /// Coroutine that turns the finished race into the podium scene; a second start returns at once
    /// because of yaHeInstanciadoPodio, so only the first call does the work.
    /// </summary>
    IEnumerator TransicionPodio()
    {
        if (yaHeInstanciadoPodio)
        {
            yield break;
        }

        // Set before the first yield, so a start made while the screen is still fading already
        // finds the flag raised.
        yaHeInstanciadoPodio = true;

        // Waits until the black screen is fully up, so every rig, camera and scene change below
        // happens out of view; the next flag tells other code that the screen is black for the
        // podium.
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1);
        enPodioYHechoCamaraNegra = true;

        //Reset movemento manos y cámara
        yield return WaitsForCorutines.dameEspera(1.5f);
        // In VR the camera goes back to first person; without VR the camera is parented to the
        // podium further down.
        if (!Config.juegoSinVR)
        {
            movimientoManos.camaraManager.CambiarCamara(GameManager.TipoCamara.primeraPersona, false, true, false, false);
        }
        configKartJugador.miColisionesCoche.ResetearEstadisticasVehiculoYContadores(false);
        movimientoManos.camaraManager.RecolocarCamara(false, true, true, true);

        // Play time is saved first, then one in-memory counter for the current mode; only the
        // three race modes below are counted.
        Progreso.PlayerProgreso.instance.GuardarTiempoDeJuego();
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            Progreso.PlayerProgreso.instance.carrerasOnlineTotales++;
            PersistentDataManager.SetInt("carrerasOnlineTotales", PersistentDataManager.GetInt("carrerasOnlineTotales", 0));
        }

        else if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline)
        {
            Progreso.PlayerProgreso.instance.carrerasOfflineTotales++;
            PersistentDataManager.SetInt("carrerasOfflineTotales", PersistentDataManager.GetInt("carrerasOfflineTotales", 0));
        }
        else if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
        {
            Progreso.PlayerProgreso.instance.partidasRapidasTotales++;
            PersistentDataManager.SetInt("partidasRapidasTotales", PersistentDataManager.GetInt("partidasRapidasTotales", 0));
        }
        // Tells the progress code that the player is returning from a race.
        Progreso.PlayerProgreso.instance.vuelvoDeCarrera = true;

        PonerLluviaSegunCamara(true);

        // Music only plays when the music volume is above zero; the same check guards the score
        // music at the end.
        if (Config.volumenMusica > 0)
        {
            ManagerSonidos.instance.reproduceMusica(audioSourceMusica, "MusicaTrofeo", 1, 0);
        }

        // Persisted per-mode game counters, read, incremented and written back; a missing key
        // reads as 0, so the first race stores 1.
        switch (Config.modoDeJuego)
        {
            case Config.ModosDeJuego.carreraOffline:
                PersistentDataManager.SetInt("PartidasOfflineJugadas", PersistentDataManager.GetInt("PartidasOfflineJugadas", 0) + 1);
                break;
            case Config.ModosDeJuego.carreraOnline:
                PersistentDataManager.SetInt("PartidasOnlineJugadas", PersistentDataManager.GetInt("PartidasOnlineJugadas", 0) + 1);
                break;
            case Config.ModosDeJuego.carreraRapida:
                PersistentDataManager.SetInt("PartidasRapidasJugadas", PersistentDataManager.GetInt("PartidasRapidasJugadas", 0) + 1);
                break;

        }

        //Instanciamos el podio en la parte de atrás de la sala
        GameObject pilotoPodioPlayer = new GameObject();
        // New empty root at the pilot's current position; the pilot, the play zone and the ears
        // transform are moved under it so the podium can place them as one unit.
        pilotoPodioPlayer.name = "pilotoPodioPlayer";
        pilotoPodioPlayer.transform.position = configKartJugador.piloto.transform.position;
        configKartJugador.piloto.transform.SetParent(pilotoPodioPlayer.transform);
        tZonaDeJuego.SetParent(pilotoPodioPlayer.transform);
        // Zeroing the local rotation makes the pilot face along the root's forward axis.
        configKartJugador.piloto.transform.localEulerAngles = Vector3.zero;



        playerGenerico.tOrejas.SetParent(pilotoPodioPlayer.transform);
        // The ears transform sits 2 units above the root.
        playerGenerico.tOrejas.localPosition = Vector3.zero + Vector3.up * 2;

        // With any control type other than head-only, the tracked hands follow the root and the
        // remote hands are hidden; head-only control instead shows the remote hands posed on the
        // pilot's hand bones.
        if (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            configKartJugador.piloto.tManoRemotaDcha.gameObject.SetActive(false);
            movimientoManos.transform.SetParent(pilotoPodioPlayer.transform);

            configKartJugador.piloto.tManoRemotaIzda.gameObject.SetActive(false);
            configKartJugador.piloto.miAnimator.enabled = false;

            // The left hand is attached to child index 1 of the hand rig and its local pose is
            // reset to the origin.
            manoRaymanIzda.transform.SetParent(movimientoManos.transform.GetChild(1));
            manoRaymanIzda.transform.localPosition = new Vector3(0f, 0f, 0f);
            manoRaymanIzda.transform.localEulerAngles = new Vector3(0f, 0f, 0f);


            // Releases any grab, with the state set to free, the power-up grab animations off and
            // the Agarrar bool false, so the hand does not stay closed on an item during the
            // podium.
            manoRaymanIzda.estadoMano = ManoRayman.EstadoMano.libre;
            manoRaymanIzda.ApagarAnimacionesAgarrePwups();
            manoRaymanIzda.miAnimator.SetBool("Agarrar", false);
            manoRaymanIzda.estadoMano = ManoRayman.EstadoMano.libre;
            manoRaymanIzda.transform.localScale = Vector3.one;

            manoRaymanIzda.transform.localScale = Vector3.one;
        }
        else
        {
            // Every child of both hand bones is hidden before the remote hands are attached to
            // those bones.
            for (int i = 0; i < configKartJugador.piloto.tHuesoManoDcha.childCount; i++)
            {
                configKartJugador.piloto.tHuesoManoDcha.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < configKartJugador.piloto.tHuesoManoIzda.childCount; i++)
            {
                configKartJugador.piloto.tHuesoManoIzda.GetChild(i).gameObject.SetActive(false);
            }

            configKartJugador.piloto.tManoRemotaDcha.gameObject.SetActive(true);
            configKartJugador.piloto.tManoRemotaIzda.gameObject.SetActive(true);
            configKartJugador.piloto.tManoRemotaDcha.SetParent(configKartJugador.piloto.tHuesoManoDcha);
            configKartJugador.piloto.tManoRemotaIzda.SetParent(configKartJugador.piloto.tHuesoManoIzda);

            // Fixed local offsets and rotations that seat each remote hand on its hand bone.
            configKartJugador.piloto.tManoRemotaDcha.localPosition = new Vector3(-0.006f, -0.08f, -0.033f);
            configKartJugador.piloto.tManoRemotaDcha.localEulerAngles = new Vector3(99.5f, -74.3f, 263.1f);
            configKartJugador.piloto.tManoRemotaIzda.localPosition = new Vector3(-0.099f, -0.02f, 0.047f);
            configKartJugador.piloto.tManoRemotaIzda.localEulerAngles = new Vector3(7.85f, -92.21f, 39.26f);

            configKartJugador.piloto.raymanManoRemotaDcha.miRenderer.enabled = true;
            configKartJugador.piloto.raymanManoRemotaIzda.miRenderer.enabled = true;
        }

        // The podium prefab comes from the "dinamicas" bundle; it copies the rotation of the pit
        // sign's grandparent and then turns 180 degrees about z.
        GameObject podioGO = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "Podio");
        podioGO.transform.eulerAngles = eleccionCartelEnBoxes.transform.parent.parent.eulerAngles;
        podioGO.transform.localEulerAngles += new Vector3(0, 0, 180);
        // Pit index 4 is the reference point; the ray starts 20 units above it along its up axis
        // and is cast straight down for up to 50 units.
        Transform testigo = eleccionCartelEnBoxes.pits[4].transform;
        Vector3 pos = testigo.position;
        pos += testigo.up * 20;
        RaycastHit hit;
        Physics.Raycast(pos, -Vector3.up, out hit, 50);
        // If the ray hits something that is not on the "suelo" layer, that object keeps its height
        // but is moved to 100 units past the podium's x and z.
        if (hit.transform && hit.transform.gameObject.layer != LayerMask.NameToLayer("suelo"))
        {
            hit.transform.position = new Vector3(podioGO.transform.position.x + 100, hit.transform.position.y, podioGO.transform.position.z + 100);
        }
        // A zero vector means the circuit has no table entry, so the height comes from the object
        // the second ray hits; otherwise the table position replaces the whole point, e.g. circuit
        // 1 gives (-60, -16.3, -76.4).
        if(GetPosicionYPodioSegunCircuito() == Vector3.zero)
        {
            Physics.Raycast(pos, -Vector3.up, out hit, 50);
            pos.y = hit.transform.position.y;
        }
        else
        {
            pos = GetPosicionYPodioSegunCircuito();
        }
        podioGO.transform.position = pos;

        // Waits one frame after placing the podium before the ranking and car changes.
        yield return null;
        pantallaRanking.ActivarRankingNoVR(false);
        // A pending respawn coroutine is stopped and cleared before the car and power-ups are
        // reset.
        if (configKartJugador.miColisionesCoche.respawnCor != null)
        {
            StopCoroutine(configKartJugador.miColisionesCoche.respawnCor);
            configKartJugador.miColisionesCoche.respawnCor = null;
        }
        configKartJugador.miColisionesCoche.ResetearCocheYPowerups(false);

        PodioFinalCarrera podio = podioGO.GetComponent<PodioFinalCarrera>();

        // Without VR, the camera is parented to the podium at a fixed local pose and its follow
        // script is switched to podium mode, aimed at the podium's camera target.
        if (Config.juegoSinVR)
        {
            camaraiRDS.transform.SetParent(podioGO.transform);
            camaraiRDS.transform.localPosition = new Vector3(4.5f, -7.5f, 3.3f);
            camaraiRDS.transform.localEulerAngles = new Vector3(-90, 0, 180);
            camaraiRDS.GetComponent<CamaraSeguidoraCocheFinCarrera>().enPodio = true;
            camaraiRDS.GetComponent<CamaraSeguidoraCocheFinCarrera>().acercarse = false;
            camaraiRDS.GetComponent<CamaraSeguidoraCocheFinCarrera>().target = podio.targetCamera;
        }

        // The pilot takes the podium's animator controller, and both pedals are hidden.
        RuntimeAnimatorController AnimatorDelPlayer = podio.newAnimator;

        configKartJugador.piloto.miAnimator.runtimeAnimatorController = AnimatorDelPlayer;
        configKartJugador.piloto.pedalDerecho.SetActive(false);
        configKartJugador.piloto.pedalIzquierdo.SetActive(false);
        // When this condition holds, the local position is read from PartidaSync's synced data for
        // this car's view ID.
        if (miCochePhoton.posicion < 1 || miCochePhoton.posicion < 8)
        {
            miCochePhoton.posicion = PartidaSync.instance.datosCoches[miCochePhoton.photonView.viewID].posicion;
        }
        // Win streak for ranked online races only, not races with friends: a first place without
        // disqualification adds one, any other result resets it, e.g. streak 2 then 1st gives 3,
        // then 2nd gives 0.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            int listaPrimeros = PersistentDataManager.GetInt("rachaDePrimerosPuestos", 0);
            if (miCochePhoton.posicion == 1 && !miCochePhoton.descalificado)
            {
                listaPrimeros++;
            }
            else
            {
                listaPrimeros = 0;
            }
            PersistentDataManager.SetInt("rachaDePrimerosPuestos", listaPrimeros);
        }
        // The local player is added with false as the last argument; remote human pilots are added
        // below with true.
        podio.AñadirJugador(pilotoPodioPlayer, miCochePhoton.posicion, false);

        podio.tiempoMusica = 12f;
        tVolanteDios.gameObject.SetActive(false);

        //Altero los resultados dependiendo del multijugador (si guardo las estrellas ganadas, separar entre multijugador y arcade)
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            // The progress screen flag is raised only outside friend mode.
            if (!Config.modoAmigoOnline)
                Progreso.PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera = true;
            //Si es multijugador, me cargo a todos los jugadores salvo el que tenga la posición que le corresponde en el podio.
            foreach (int m in PartidaSync.instance.datosCoches.Keys)
            {
                // Each human entry other than the local car is added to the podium at its own
                // position, then marked as finished, and its car is hidden.
                if (PartidaSync.instance.datosCoches[m].esDeIA == 0 && PartidaSync.instance.datosCoches[m].idPhoton != miCochePhoton.photonView.viewID)
                {

                    configKartJugador.piloto.transform.SetParent(pilotoPodioPlayer.transform);
                    tZonaDeJuego.SetParent(pilotoPodioPlayer.transform);
                    configKartJugador.piloto.transform.localEulerAngles = Vector3.zero;

                    CochePhoton c = PartidaSync.instance.DameCochePhotonView(PartidaSync.instance.datosCoches[m].idPhoton).GetComponent<CochePhoton>();
                    //Le digo el nombre y la posición y que no tiene que venir de API nada
                    podio.AñadirJugador(c.piloto.gameObject, c.posicion, true);

                    c.piloto.finalCarrera = true;
                    c.gameObject.SetActive(false);
                }
            }
        }
        //Guardo las estrellas en el multijugador y en el arcade, no guardo en los campeonatos porque mi estadística de trofeos no tiene que estar
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline)
        {
            // Offline stars are 4 minus the position, so 1st gives 3, 2nd gives 2, 3rd gives 1,
            // and 4th or worse gives 0 or less, which the check rejects. The circuit comes from
            // the 1-based current race index, and the result is saved only if it beats the stored
            // stars for this circuit and difficulty and the car is not disqualified.
            int numeroDeTrofeosActuales = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), Progreso.PlayerProgreso.instance.dificultadActual);
            int trofeoConseguido = 4 - miCochePhoton.posicion;
            if (trofeoConseguido > numeroDeTrofeosActuales && trofeoConseguido > 0 && !miCochePhoton.descalificado)
            {
                Progreso.PlayerProgreso.instance.GuardarEstrellasGanadasEnCircuito(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), trofeoConseguido, Progreso.PlayerProgreso.instance.dificultadActual);
            }
            else
            {
                // Clears the new-trophy flag when nothing better was won.
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);
            }
            Progreso.PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera = true;
        }
        else if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            // Ranked online races look for the first of difficulty slots 0 to 3 whose stored stars
            // are below this result, e.g. stored 3,2,0,0 with a 2nd place (2 stars) picks slot 2.
            int dificultadValida = -1;
            int numeroDeTrofeosActuales = -1;
            int trofeoConseguido = 4 - miCochePhoton.posicion;
            for (int i = 0; i < 4; i++)
            {
                numeroDeTrofeosActuales = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), i);
                if (numeroDeTrofeosActuales < trofeoConseguido)
                {
                    dificultadValida = i;
                    break;
                }
            }
            // When a slot was found, its stored stars are already below the result; the save still
            // needs at least one star and no disqualification. If no slot was found, the
            // new-trophy flag is cleared.
            if (dificultadValida != -1)
            {
                if (trofeoConseguido > numeroDeTrofeosActuales && trofeoConseguido > 0 && !miCochePhoton.descalificado)
                {
                    Progreso.PlayerProgreso.instance.GuardarEstrellasGanadasEnCircuitoOnline(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), trofeoConseguido, dificultadValida);
                }
            }
            else
            {
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);
            }
        }
        else
        {
            // Every other mode, including quick races and friend races, clears the new-trophy
            // flag.
            PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);
        }

        // AI entries (esDeIA not zero) take their podium position with a fixed car type, and their
        // cars are hidden; on clients that are not the master, the AI pilot is hidden too.
        foreach (int i in PartidaSync.instance.datosCoches.Keys)
        {
            if (i != miCochePhoton.photonView.viewID && PartidaSync.instance.datosCoches[i].esDeIA != 0)
            {
                CochePhoton o = PartidaSync.instance.DameCochePhotonView(i).GetComponent<CochePhoton>();
                podio.SetearPilotoIA(o.GetComponent<CochePhoton>().posicion, o, Coches.F1_Caballino);
                o.gameObject.SetActive(false);
                if (!PhotonNetwork.isMasterClient)
                {
                    o.piloto.gameObject.SetActive(false);
                }
            }
        }

        // Filler slots run from the number of car entries up to 8, so 5 entries fill positions 6,
        // 7 and 8. While any dropouts are recorded, each slot takes the car type at index
        // huecosAbandonosParaAñadir in Abandonos; otherwise, or if that lookup throws, it gets the
        // default car type.
        int huecosAbandonosParaAñadir = 0;
        for (int o = PartidaSync.instance.datosCoches.Count; o < 8; o++)
        {
            try
            {
                if (PartidaSync.instance.Abandonos.Count > huecosAbandonosParaAñadir)
                {
                    podio.SetearPilotoIA(o + 1, null, PartidaSync.instance.Abandonos[huecosAbandonosParaAñadir].tipoDeCoche);
                    continue;
                }
                podio.SetearPilotoIA(o + 1, null, Coches.F1_Caballino);
            }
            catch
            {
                podio.SetearPilotoIA(o + 1, null, Coches.F1_Caballino);
            }
        }

        // The local pilot is marked as finished and its car is hidden, leaving only the podium
        // copy.
        configKartJugador.piloto.finalCarrera = true;
        configKartJugador.piloto.cochePhotonAsociado.gameObject.SetActive(false);

        //Empezamos la musiquita
        if (Config.volumenMusica > 0)
        {
            // The score music plays once at full volume, without looping.
            ManagerSonidos.instance.reproduceMusica(audioSourceMusica, "MusicaPuntuaciones", 1, 0);
            audioSourceMusica.loop = false;
            audioSourceMusica.volume = 1;
        }

        // After two seconds on the black screen, it fades back in to show the podium.
        yield return WaitsForCorutines.dameEspera(2);
        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1);
    }

    /// <summary>
    /// Returns a fixed podium position for circuit numbers 1 to 22. Circuits 2 to 22 return a
    /// second, larger position when escalaCircuito is not exactly 1, e.g. circuit 3 gives (-17.13,
    /// -0.01, -23.976) at scale 1 and (-34.267, 0.02, -47.95) otherwise. Circuit 1 has a single
    /// entry, and any other number returns Vector3.zero, which TransicionPodio reads as no entry.
    /// </summary>
    Vector3 GetPosicionYPodioSegunCircuito()
    {
        float escalaCircuito = PlayerProgreso.instance.escalaCircuito;
        switch (PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]))
        {
            case 1:
                return new Vector3(-60, -16.3f, -76.4f);
            case 2:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-42f, 0.746f, -94.41f);
                }
                else
                {
                    return new Vector3(-83.82f, 1.483f, -189.76f);
                }
            case 3:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-17.13f, -0.01f, -23.976f);
                }
                else
                {
                    return new Vector3(-34.267f, 0.02f, -47.95f);
                }
            case 4:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-34.22f, 0, 71.98f);
                }
                else
                {
                    return new Vector3(-68.44757f, 0, 143.9646f);
                }
            case 5:
                if (escalaCircuito == 1)
                {
                    return new Vector3(88, -0.021f, -18.67f);
                }
                else
                {
                    return new Vector3(176.0046f, 0.05f, -37.252f);
                }
            case 6:
                if (escalaCircuito == 1)
                {
                    return new Vector3(124.26f, 0, 101.41f);
                }
                else
                {
                    return new Vector3(247.11f, 0.02f, 203.48f);
                }
            case 7:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-13.27f, -0.0445f, -30.91f);
                }
                else
                {
                    return new Vector3(-26.54f, 0.08f, -61.65244f);
                }
            case 8:
                if (escalaCircuito == 1)
                {
                    return new Vector3(52.63f, 0, 3.95f);
                }
                else
                {
                    return new Vector3(105.26f, 0.054f, 7.908093f);
                }
            case 9:
                if (escalaCircuito == 1)
                {
                    return new Vector3(130.29f, 4.97f, 55.46f);
                }
                else
                {
                    return new Vector3(260.577f, 9.767f, 112.567f);
                }
            case 10:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-93.21f, -0.02f, 6.53f);
                }
                else
                {
                    return new Vector3(-186.42f, -0.04f, 13.06f);
                }
            case 11:
                if (escalaCircuito == 1)
                {
                    return new Vector3(112.07f, 0.13f, 91.57f);
                }
                else
                {
                    return new Vector3(224.1446f, 0.35f, 183.1476f);
                }
            case 12:
                if (escalaCircuito == 1)
                {
                    return new Vector3(9.83f, 0.094f, 91.77f);
                }
                else
                {
                    return new Vector3(19.66f, 0.188f, 183.547f);
                }
            case 13:
                if (escalaCircuito == 1)
                {
                    return new Vector3(168.44f, -0.021f, 4.61f);
                }
                else
                {
                    return new Vector3(336.88f, 0.004f, 9.213326f);
                }
            case 14:
                if (escalaCircuito == 1)
                {
                    return new Vector3(119.43f, -0.019f, 51.19f);
                }
                else
                {
                    return new Vector3(238.86f, 0.028f, 102.3824f);
                }
            case 15:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-26.63f, 9.929f, -112.47f);
                }
                else
                {
                    return new Vector3(-53.26002f, 19.9f, -224.9476f);
                }
            case 16:
                if (escalaCircuito == 1)
                {
                    return new Vector3(61, 0, 41.27f);
                }
                else
                {
                    return new Vector3(121.9846f, 0.025f, 82.54758f);
                }
            case 17:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-165.37f, 0, -1.23f);
                }
                else
                {
                    return new Vector3(-330.74f, 0.05f, -2.452465f);
                }
            case 18:
                if (escalaCircuito == 1)
                {
                    return new Vector3(78.13f, 0, -73.78f);
                }
                else
                {
                    return new Vector3(155.9323f, 0.097f, -147.5525f);
                }
            case 19:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-175.83f, -0.05f, 72.82f);
                }
                else
                {
                    return new Vector3(-351.67f, 0.02f, 145.49f);
                }
            case 20:
                if (escalaCircuito == 1)
                {
                    return new Vector3(96.93f, -0.04f, 14.77f);
                }
                else
                {
                    return new Vector3(193.86f, -0.08f, 29.547f);
                }
            case 21:
                if (escalaCircuito == 1)
                {
                    return new Vector3(-89.77f, 0, -62.65f);
                }
                else
                {
                    return new Vector3(-179.54f, 0, -125.3f);
                }
            case 22:
                if (escalaCircuito == 1)
                {
                    return new Vector3(50.57f, 0, -69.21f);
                }
                else
                {
                    return new Vector3(101.14f, 0.061f, -138.4276f);
                }
            default:
                return new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Starts the podium coroutine, which runs up to its first yield before the checks below. Race
    /// missions are checked only outside quick races, outside the ArcadeVR monetization, and when
    /// heJugadoConAlguien is set. enPodio is raised at once, before the transition finishes.
    /// </summary>
    public void Podio()
    {
        StartCoroutine(TransicionPodio());
        if(Config.modoDeJuego != Config.ModosDeJuego.carreraRapida && Config.monetizacion != Config.Monetizacion.ArcadeVR && heJugadoConAlguien)
        {
            PlayerProgreso.instance.ComprobarMisionesCarreraAlFinalizar(true);
        }
        enPodio = true;
    }

    #endregion
    #region Particulas

    /// <summary>
    /// Does nothing unless the buff-particle quality option is on. Otherwise it spawns the prefabs
    /// named after particulasPowerUps entries 1 and 2 under the car at fixed local poses and gives
    /// their systems to the car's ColisionesCoche as the no-buff and buff effects, so tJugador
    /// needs that component.
    /// </summary>
    public void InstanciarParticulasAlJugador(Transform tJugador)
    {
        if (!ManagerCalidad.Instance.particulasBuff)
            return;

        GameObject particulas = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", particulasPowerUps[1].name);
        particulas.transform.parent = tJugador;
        particulas.transform.localPosition = new Vector3(0.08f, 2.71f, 5.71f);
        particulas.transform.localEulerAngles = Vector3.right * -90;
        tJugador.GetComponent<ColisionesCoche>().particulasSinBuff = particulas.GetComponent<ParticleSystem>();

        GameObject particulas2 = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", particulasPowerUps[2].name);
        particulas2.transform.parent = tJugador;
        particulas2.transform.localPosition = new Vector3(0f, 1.74f, 3.26f);
        particulas2.transform.localEulerAngles = Vector3.right * -180;
        tJugador.GetComponent<ColisionesCoche>().particulasConBuff = particulas2.GetComponent<ParticleSystem>();
    }

    #endregion
    #region Virtualización

    /// <summary>
    /// Spawns the player's car as a network scene object at grid slot posicion and stores its
    /// CochePhoton and ConfiguracionKart in the fields that the podium coroutine later reads.
    /// </summary>
    GameObject InstanciarCocheJugador(IRDSPlaceCars cochecitos, string nombreCoche, int posicion)
    {


        GameObject CochePlayer = PhotonNetwork.InstantiateSceneObject(nombreCoche, cochecitos.gridPositions[posicion].position, cochecitos.gridPositions[posicion].rotation, 0, null);
        CochePlayer.name = nombreCoche + "_Player";
        miCochePhoton = CochePlayer.GetComponent<CochePhoton>();
        IRDSCarControllerAI miIrdsCC = CochePlayer.GetComponent<IRDSCarControllerAI>();
        ConfiguracionKart miCK = CochePlayer.GetComponent<ConfiguracionKart>();
        VehicleController miVC = CochePlayer.GetComponent<VehicleController>();
        miCK.soyJugador = true;
        configKartJugador = miCK;
        miCK.m_VehicelCtl = miVC;

        IRDSStatistics.SetCurrentCar(miIrdsCC);

        // nombreCoche must match a Coches member name exactly, or Enum.Parse throws.
        Coches _cocheData = (Coches)Enum.Parse(typeof(Coches), nombreCoche);

        CochePhoton cochePhotonJugador = miIrdsCC.transform.GetComponent<CochePhoton>();

        MINOMBRE = Progreso.PlayerProgreso.instance.GetNombreDelJugador();
        NICK = Progreso.PlayerProgreso.instance.GetMatriculaDelJugador();
        // The default flag name is built from the team of the first unlocked car and is used only
        // when no "MiPais" value is stored.
        string banderaNueva = "flag_" + instance.gestorMejoras.DimeMiEquipo(Progreso.PlayerProgreso.instance.TipoDeCocheConEsteCodigo(Progreso.PlayerProgreso.instance.cochesDesbloqueados[0])).ToString();
        MIPAIS = PersistentDataManager.GetString("MiPais", banderaNueva);

        cochePhotonJugador.datosPiloto.nombre = MINOMBRE;
        cochePhotonJugador.datosPiloto.nick = NICK;
        cochePhotonJugador.datosPiloto.pais = MIPAIS;
        cochePhotonJugador.datosPiloto.rango = Progreso.PlayerProgreso.instance.GetRango();
        cochePhotonJugador.datosPiloto.rangoCoche = PlayerProgreso.instance.GetRangoCoche();

        // The pilot's nick, name, ranks and flag are registered under the car's view ID, so other
        // code can look them up by view ID.
        PartidaSync.instance.nicksPilotos.Add(cochePhotonJugador.photonView.viewID, cochePhotonJugador.datosPiloto.nick);
        PartidaSync.instance.nombresPilotos.Add(cochePhotonJugador.photonView.viewID, cochePhotonJugador.datosPiloto.nombre);
        PartidaSync.instance.rangosPilotos.Add(cochePhotonJugador.photonView.viewID, cochePhotonJugador.datosPiloto.rango);
        PartidaSync.instance.rangosCoche.Add(cochePhotonJugador.photonView.viewID, cochePhotonJugador.datosPiloto.rangoCoche);
        PartidaSync.instance.banderasPilotos.Add(cochePhotonJugador.photonView.viewID, cochePhotonJugador.datosPiloto.pais);

        // The stored drift value is one higher than the enum value, so a stored 1 maps to enum
        // value 0.
        cochePhotonJugador.particulaDerrape = (ControladorParticulasDerrape.TipoParticula)(Progreso.DataController.instance.GetUltimoDerrapeMontado() - 1);

        cochePhotonJugador.cascoPiloto = Progreso.DataController.instance.GetUltimoCascoMontado();

        PartidaSync.instance.particulasDerrapePilotos.Add(cochePhotonJugador.photonView.viewID, (int)cochePhotonJugador.particulaDerrape);

        PartidaSync.instance.cascosPilotos.Add(cochePhotonJugador.photonView.viewID, cochePhotonJugador.cascoPiloto);

        if (pantallaPausa)
            pantallaPausa.ActualizarJugadorPs4Online(-1);

        // Adds the car to the AI race setup with the first-player settings and links its race-end
        // event to FinDeCarrera.
        cochecitos.AddNewPlayerCar(miIrdsCC, IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.firstPlayerSettings, cochePhotonJugador.datosPiloto.nombre);
        cochesEnCircuito.Add(cochePhotonJugador.photonView.viewID, miIrdsCC);
        miIrdsCC.onRaceEnd += FinDeCarrera;
        // Outside the Kinect arcade build, the upgrades for this car are computed first, then
        // their totals are copied into the vehicle controller's top speed, drive force, brake
        // force and tire friction, and into the rigidbody mass.
        if (!versionRecreativaConKinect)
        {
            gestorMejoras.ActualizarIndiceMejorasParaEstaDificultad(_cocheData, Config.porcentajeMejoraDeCochePlayer, miCK);
            miVC.maxSpeedForward = miCK.m_VehicelCtl.velocidadTotal;
            miVC.maxDriveForce = miCK.m_VehicelCtl.motorTotal;
            miVC.maxBrakeForce = miCK.m_VehicelCtl.frenosTotal;
            miVC.tireFriction = miCK.m_VehicelCtl.neumaticosTotal;
            miVC.GetComponent<Rigidbody>().mass = miCK.m_VehicelCtl.pesoTotal;
        }

        InstanciarParticulasAlJugador(CochePlayer.transform);

        return CochePlayer;
    }

    #endregion
    public void EsperarAControladorMobile()
    {
    }

    /// <summary>
    /// Polls once per second until controladorMobile exists, then updates it and clears the stored
    /// coroutine handle.
    /// </summary>
    IEnumerator CorEsperarAControladorMobile()
    {
        while(!controladorMobile)
        {
            yield return WaitsForCorutines.dameEspera(1);
        }

        controladorMobile.ActualizarJugadorOnline(-1);
        esperarAControladorMobile = null;
    }

    /// <summary>
    /// The base index comes from the posicionSalida field, not from any argument.
    /// </summary>
    public void AplicarDificultadIA(CochePhoton cochePhoton, Coches miCoche, ConfiguracionKart configKart)
    {
        int indiceBaseDificultad = CalcularDificultadIAPorCoche(posicionSalida);
        // In ranked online races, while waiting for players in the race, Config.dificultadIA is
        // overwritten for everyone using the average rank of the local player and every client.
        // For example, ranks 4, 5 and 6 average 5, which gives hard; an average of 5.5 gives
        // professional.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline && estadoActualDelJuego == estadosDelJuego.EsperandoJugadoresEnCarrera)
        {
            float rangoMedio = Progreso.PlayerProgreso.instance.GetRango();
            foreach (DatosCochesClientes c in datosCochesClientes.Values)
            {
                rangoMedio += c._rango;
            }
            rangoMedio /= datosCochesClientes.Count + 1;

            if (rangoMedio <= 5)
            {
                Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
            }
            else
            {
                Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            }
        }

        // Rank offsets are 0 for normal, 15 for hard and 30 for anything else. The shown rank is
        // base plus offset plus 4, with a floor of 0, e.g. base -2 on hard gives 17, and base -20
        // on normal gives 0.
        int indiceDificultad = 0;
        if (Config.dificultadIA == Config.DIFICULTAD_NORMAl)
        {
            indiceDificultad = 0;
        }
        else if (Config.dificultadIA == Config.DIFICULTAD_DIFICIL)
        {
            indiceDificultad = 15;
        }
        else
        {
            indiceDificultad = 30;
        }
        int rango = indiceBaseDificultad + indiceDificultad + 4;
        if (rango < 0)
        {
            rango = 0;
        }
        cochePhoton.datosPiloto.rango = rango;

        // The stat index adds the raw difficulty value and the circuit difficulty to the base
        // index. It is stored as statsInicio and passed to the upgrade manager to set this car's
        // stats.
        int dificultadTotal = indiceBaseDificultad + Config.dificultadIA;
        dificultadTotal += PlayerProgreso.instance.GetDificultadCircuito();
        configKart.statsInicio = dificultadTotal;

        gestorMejoras.ActualizarIndiceMejorasParaEstaDificultad(miCoche, dificultadTotal, configKart);
    }
}
