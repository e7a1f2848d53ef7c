/*
 * Each car polls itself every 0.1 s to drive slipstream, respawn timing and the AI, and the player
 * car also uses that poll to refresh the HUD and mission flags. comprobarColisiones reads lap and
 * waypoint from the shared PartidaSync.instance.datosCoches table. It then updates the HUD
 * indicators and the per-lap mission flags kept in GameManager, builds a slipstream bonus from a
 * sphere cast, triggers respawns for out-of-bounds or crushed cars, and ticks the AI.
 * RespawnEnNSegundos moves the car back onto the circuit, puts its colliders on an invisible layer
 * and starts VolverAPonerElCocheVisibleEnUnRato. That coroutine runs the ghost-material effect in
 * CambiarMaterialesCocheEnRespawn and restores the layers once no cars are close. ComprobadorRadio
 * watches the player's position and lap to fire announcer events, and it depends on vueltaActual
 * being kept current by the polling loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ColisionesCoche : MonoBehaviour
{
    private dragIA.ModificadorIA modificadorIA = dragIA.ModificadorIA.Normal;

    public enum GestionPowerup
    {
        sinPowerup,
        cogiendoPowerup,
        powerupEnMano,
        conPowerupFusionado,
        atacando
    };

    public enum EstadoMartilloIA
    {
        buscandoRival,
        atacando,
        sinMartillo,
        cogiendo
    }
    /// <summary>
    /// States used in this part: respawn falls back to normal when ticksSinColisiones runs out,
    /// amartillado forces a respawn after about 3 s, maxi and mini suspend slipstream, and
    /// invencible is set when a respawn ends and cleared when the car becomes solid again.
    /// </summary>
    public enum EstadoVehiculo
    {
        normal,
        respawn,
        maxi,
        mini,
        amartillado,
        invencible,
        congelado,
        maxiInvencible
    }

    public EstadoMartilloIA estadoMartilloIA = EstadoMartilloIA.sinMartillo;
    /// <summary>
    /// Selects the AI path: AI cars run TickDeIA, send non-priority radio events, skip the HUD
    /// slipstream LED and particles, and do not get their pilot head layer restored.
    /// </summary>
    public bool bEsUnCocheDeLaIA = true;

    /// <summary>
    /// Polling period of comprobarColisiones; the crushed timer adds 0.1 per tick, so it assumes
    /// this interval.
    /// </summary>
    WaitForSeconds esperaRebufo = WaitsForCorutines.dameEspera(0.1f);

    public Powerup.TipoPowerup powerupIAActualMano = Powerup.TipoPowerup.ninguno;
    bool puedoFusionar = true;



    /// <summary>
    /// Endless loop, one pass per 0.1 s; a continue skips everything after it for that tick only,
    /// and the loop ends only through the yield break on a lost connection.
    /// </summary>
    private IEnumerator comprobarColisiones()
    {
        while (true)
        {
            yield return esperaRebufo;
            // HUD, lap sync and mission bookkeeping run only for the local player's car and only
            // when it has indicators.
            if (m_cochePhoton.soyJugador)
            {
                if (indicadores != null)
                {
                    // The master reads the row keyed by its own view ID; if that read throws, for
                    // example before the row exists, the whole tick is skipped, including
                    // slipstream and respawn checks.
                    if (PhotonNetwork.isMasterClient)
                    {
                        //Hago esto en el master para que la carrera de espera también funcione
                        try
                        {
                            vueltaActual = PartidaSync.instance.datosCoches[m_PhotonView.viewID].vueltaActual;
                        }
                        catch (System.Exception)
                        {
                            continue;
                        }

                        // currentWaypoint is copied from the sync table only until inicio is set,
                        // so after the race start reset it stays fixed here.
                        if (!inicio)
                        {
                            currentWaypoint = PartidaSync.instance.datosCoches[m_PhotonView.viewID].waypointActual;
                        }
                    }
                    else
                    {
                        // A client reads its row through miPhotonViewID; without that row the car
                        // is treated as disconnected and this coroutine stops for good.
                        if (!PartidaSync.instance.datosCoches.ContainsKey(PartidaSync.instance.miPhotonViewID))
                        {
                            //Si no lo tiene es que me he desconectado de la carrera y no me han eliminado del juego bien, sacarme de aquí
                            GameManager.instance.DisconnectedOnline("#TIMEEXPIRED-CONNECTIONLOSED");

                            yield break;
                        }

                        vueltaActual = PartidaSync.instance.datosCoches[PartidaSync.instance.miPhotonViewID].vueltaActual;
                        if (!inicio)
                        {
                            currentWaypoint = PartidaSync.instance.datosCoches[PartidaSync.instance.miPhotonViewID].waypointActual;
                        }

                        int vueltaAMostrar = vueltaActual;

                        // After finishing, the HUD shows the configured lap count of the current
                        // race instead of the synced lap; numeroVueltas is indexed by race number
                        // minus one.
                        if (m_cochePhoton.finCarrera)
                        {
                            vueltaAMostrar = Config.numeroVueltas[Config.numeroActualDeCarrera - 1];
                        }

                        indicadores.ActualizarVuelta(vueltaAMostrar);
                        indicadores.ActualizarPosicion(PartidaSync.instance.datosCoches[PartidaSync.instance.miPhotonViewID].posicion);

                    }

                    if (m_cochePhoton.posicion == 1)
                    {
                        GameManager.instance.misionHeSidoAlgunaVezPrimero = true;
                    }

                    // Runs once, the first tick in lap 1 with a waypoint from 1 to 99: per-lap
                    // trackers and the three lap missions are reset so nothing from the grid
                    // counts, then inicio is set.
                    if (!inicio && (vueltaActual == 1) && (currentWaypoint > 0) && (currentWaypoint < 100))
                    {
                        GameManager.instance.haHechoMarchaAdelante = false;
                        GameManager.instance.sinSalirmeDeCarretera = true;
                        GameManager.instance.sinChocarEnVuelta = true;

                        GameManager.instance.misionVueltaCompletadaMarchaAtras = false;
                        GameManager.instance.misionSinSalirmeNiChocarmeEnUnaVuelta = false;
                        GameManager.instance.misionSinChocarmeEnUnaVuelta = false;


                        inicio = true;
                    }

                    //Aqui se controla que se cuenten bien las cosas de metros recorridos sin chocarse y marcha atrás
                    #region gestiolas de las misiones de marcha atrás
                    //Primero miramos si he cambiado de vuelta
                    if (vueltaActual != vueltaAnterior)
                    {
                        //Hemos cambiado de vuelta, miramos lo que ha pasado en la vuelta anterior
                        if (!GameManager.instance.haHechoMarchaAdelante)
                        {
                            // Evaluated on each lap change for the lap just finished: no throttle
                            // above 0.05 during the whole lap completes the reverse-lap mission,
                            // and the clean-lap missions need their flags to have stayed true.
                            GameManager.instance.misionVueltaCompletadaMarchaAtras = true;
                        }

                        if (GameManager.instance.sinSalirmeDeCarretera && GameManager.instance.sinChocarEnVuelta)
                        {
                            GameManager.instance.misionSinSalirmeNiChocarmeEnUnaVuelta = true;
                        }

                        if (GameManager.instance.sinChocarEnVuelta)
                        {
                            GameManager.instance.misionSinChocarmeEnUnaVuelta = true;
                        }


                        //Reseteamos
                        GameManager.instance.sinSalirmeDeCarretera = true;
                        GameManager.instance.sinChocarEnVuelta = true;
                        GameManager.instance.haHechoMarchaAdelante = false;

                        // Storing the lap here makes the evaluation above happen once per change;
                        // both counters start at 1, so the first evaluation is on 1 to 2.
                        vueltaAnterior = vueltaActual;
                    }


                    //Controlamos que en la vuelta si he hecho marcha adelante
                    if (m_VehicelCtl.throttleInput > 0)
                    {
                        // Any forward throttle ends the current reverse stretch, so the next one
                        // starts with zero elapsed time instead of counting the gap.
                        ultimoTiempo = -1;
                    }

                    // A dead zone of plus or minus 0.05 keeps small stick noise from counting as
                    // forward or reverse driving.
                    if (m_VehicelCtl.throttleInput > 0.05f)
                    {
                        if (!GameManager.instance.haHechoMarchaAdelante)
                        {
                            GameManager.instance.haHechoMarchaAdelante = true;
                        }
                    }
                    else if (m_VehicelCtl.throttleInput < -0.05f)
                    {
                        //Estoy mirando marcha atrás, miro el tiempo que ha pasado y con la velocidad actual miro cuantos metros que he recorrido
                        if (ultimoTiempo == -1)
                            ultimoTiempo = Time.time;

                        // Distance is speed times time since the last tick: 5 m/s over a 0.1 s
                        // tick adds 0.5 m, and the first reverse tick adds 0 because ultimoTiempo
                        // was just set to now.
                        float velocidadMetrosSegundo = GameManager.instance.configKartJugador.miRigidBody.velocity.magnitude;
                        float tiempoPasado = (Time.time - ultimoTiempo);
                        float metrosPasados = velocidadMetrosSegundo * tiempoPasado;
                        metrosRecorridosMarchaAtras += metrosPasados;

                        // The mission stores the best accumulated reverse distance, so it only
                        // ever grows.
                        if (GameManager.instance.misionMetrosRecorridosMarchaAtrasSinChocarse < metrosRecorridosMarchaAtras)
                        {
                            GameManager.instance.misionMetrosRecorridosMarchaAtrasSinChocarse = metrosRecorridosMarchaAtras;
                        }

                        ultimoTiempo = Time.time;
                    }
                    #endregion

                    indicadores.ActualizarVelocidad(m_VehicelCtl.speed);
                    indicadores.ActualizarRebufo(bonusRebufoNormalizado);

                    // The wrong-way warning is driven only on the master, and it is forced off
                    // outside EnCarrera.
                    if (PhotonNetwork.isMasterClient)
                    {
                        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera)
                        {
                            indicadores.MostrarWrongWay(m_carControllerAI.GetWrongWay());
                        }
                        else
                        {
                            indicadores.MostrarWrongWay(false);
                        }
                    }
                }



            }

            // Everything below runs only during a normal race or the waiting race.
            if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera)
            {
                continue;
            }


            VerSiRuedasTocanAgua();



            // RespawnEnNSegundos sets this to 60, so for about 6 s after a respawn the slipstream,
            // bounds, crush and AI steps are skipped; when it hits zero a car still in respawn
            // returns to normal.
            if (ticksSinColisiones > 0)
            {
                ticksSinColisiones--;
                continue;
            }
            else
            {
                if (EstadoActualVehiculo == EstadoVehiculo.respawn)
                {
                    EstadoActualVehiculo = EstadoVehiculo.normal;
                }
            }

            // Slipstream builds only without turbo, outside maxi and mini, and above 10 speed
            // units or while buffPorAcertarPWUp is positive.
            if (!estoyEnTurbo && EstadoActualVehiculo != EstadoVehiculo.maxi && EstadoActualVehiculo != EstadoVehiculo.mini)
            {
                if (miRigidBody.velocity.magnitude > 10f || buffPorAcertarPWUp > 0)
                {


                    RaycastHit hitL;
                    // A radius-1 sphere swept 17 units ahead on the car layer detects a car to
                    // draft; each hit adds 0.02 up to 1, so an empty bonus fills in 50 ticks,
                    // about 5 s.
                    if (Physics.SphereCast(tHelperRebufo.position, 1.0f, tHelperRebufo.forward, out hitL, 17.0f, layerCocheGlobal))
                    {

                        bonusRebufoNormalizado += 0.02f;
                        bonusRebufoNormalizado = Mathf.Min(1.0f, bonusRebufoNormalizado);
                        if (!bEsUnCocheDeLaIA)
                        {
                            if (indicadores != null)
                            {
                                indicadores.ActualizarLEDRebufo(true);
                            }
                            if (particulasConBuff != null && m_VehicelCtl.speed > 8f && !particulasConBuff.isEmitting)
                            {
                                ActivarParticulasTurbo(true);
                            }
                        }
                    }
                    else
                    {

                        // Without a car ahead the bonus drains at the same 0.02 per tick but stops
                        // at limiteInferiorBuff rather than zero.
                        bonusRebufoNormalizado -= 0.02f;
                        bonusRebufoNormalizado = Mathf.Max(limiteInferiorBuff, bonusRebufoNormalizado);

                        if (!bEsUnCocheDeLaIA)
                        {
                            if (indicadores != null)
                            {
                                indicadores.ActualizarLEDRebufo(false);
                                if (particulasConBuff != null && particulasConBuff.isEmitting)
                                {
                                    ActivarParticulasTurbo(false);
                                }
                            }
                        }

                    }

                    if (bonusRebufoNormalizado > 0.01f)
                    {
                        // Closer drafting is stronger: at 6 units or nearer the ratio reaches 1
                        // (Lerp clamps above), giving multiplier 1.0; at 17 units the ratio is 1 -
                        // 11/17 = 0.35, giving 0.5 + 0.18 = 0.68.
                        float porcentajeDistancia = 1f - ((hitL.distance - 6f) / 17f);
                        float multiplicadorDeCalidadRebufeo = 0.5f + Mathf.Lerp(0f, 0.5f, porcentajeDistancia);
                        // With full bonus and multiplier 1 the car gains 20% of
                        // velocidadMaximaBase in top speed and 15% of potenciaBase in drive force.
                        sumadorMaxSpeedRebufo = multiplicadorDeCalidadRebufeo * bonusRebufoNormalizado * 0.2f * velocidadMaximaBase;
                        sumadorMaxDriveForceRebufo = bonusRebufoNormalizado * multiplicadorDeCalidadRebufeo * 0.15f * potenciaBase;
                        if (m_cochePhoton.soyJugador)
                        {
                            if (bonusRebufoNormalizado >= 1f)
                            {
                                GameManager.instance.misionRebufoAlCompleto = true;
                            }
                        }
                    }
                    else
                    {
                        sumadorMaxSpeedRebufo = 0f;
                        sumadorMaxDriveForceRebufo = 0f;
                    }

                }
            }
            // A piloted car more than 150 units above or below the origin is respawned at once.
            if (m_cochePhoton.piloto)
            {
                if (this.transform.position.y > 150 || this.transform.position.y < -150)
                {
                    HacerRespawnEnNSegundosSiEsNecesario(0f);
                }
            }
            // The crushed timer grows 0.1 per tick; after about 3 s the car goes back to normal
            // and is respawned, and RespawnEnNSegundos zeroes the counter.
            if (estadoActualVehiculo == EstadoVehiculo.amartillado)
            {
                contadorDeTiempoChafado += 0.1f;


                if (contadorDeTiempoChafado > 3f)
                {
                    estadoActualVehiculo = EstadoVehiculo.normal;
                    HacerRespawnEnNSegundosSiEsNecesario(0f);
                }
            }
            // The AI tick runs last in the pass, after slipstream values and respawn checks have
            // been updated.
            if (bEsUnCocheDeLaIA)
            {
                if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.IniciandoCarrera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
                {
                    TickDeIA();
                }
            }


        }
    }

    /// <summary>
    /// Turns a car into a pulsing ghost: it swaps body and wheel renderers to a new copy of the
    /// respawn material, animates it each frame and puts back the given materials when the loop
    /// ends. porTurboDePuntos forces tiempoInfinito, so the loop then runs until the coroutine is
    /// stopped.
    /// </summary>
    public static IEnumerator CambiarMaterialesCocheEnRespawn(MeshRenderer[] rendererCoche, MeshRenderer[] renderersRuedas, float tiempoRespawn, Material miMaterialeAntes, Material materialRuedasAntes, bool tiempoInfinito, bool porTurboDePuntos = false)
    {
        // A fresh Material instance lets SetColor and SetFloat change only this car, not the
        // shared respawn asset.
        Material MaterialInvi = new Material(GameManager.instance.materialCocheRespawn);
        Material materialCoche = rendererCoche[0].sharedMaterial;
        for (int i = 0; i < rendererCoche.Length; i++)
        {
            if (rendererCoche[i] != null)
                rendererCoche[i].sharedMaterial = MaterialInvi;
        }
        // Wheels are swapped only when the first wheel renderer is set; rendererCoche must have at
        // least one entry, since index 0 also supplies the root used for the proximity test.
        if (renderersRuedas[0] != null)
        {
            for (int i = 0; i < renderersRuedas.Length; i++)
            {
                renderersRuedas[i].sharedMaterial = MaterialInvi;
            }
        }


        float t = 0f;
        float tSin = 0f;
        if (porTurboDePuntos)
            tiempoInfinito = true;
        Color colorNormal = MaterialInvi.GetColor("_InnerColor");
        Color finalColor = new Color(0.7f, 0.7f, 0.9f);

        // Even after the time runs out, the ghost lasts while other cars are near the car's root.
        while (t < tiempoRespawn || tiempoInfinito || TengoCochesCerca(rendererCoche[0].transform.root))
        {
            t += Time.deltaTime;

            // Until the last 0.75 s the pulse phase advances in real time, a slow pulse of about
            // 6.3 s per cycle; after that it runs 50 times faster and the inner colour blends to
            // pale blue. With tiempoRespawn 3, the flicker starts at t = 2.25.
            if (tiempoRespawn - t > 0.75f)
            {
                tSin += Time.deltaTime;
            }
            else
            {
                tSin += Time.deltaTime * 50;

                Color innerColor = Color.Lerp(colorNormal, finalColor, t / tiempoRespawn);
                MaterialInvi.SetColor("_InnerColor", innerColor);
            }

            // Clamping t keeps the colour at its final blend and the effect in flicker mode while
            // it waits for nearby cars.
            if (t > tiempoRespawn)
            {
                t = tiempoRespawn;
            }

            // AlphaPower oscillates between 2 and 4.
            float alphaPower = Mathf.Sin(tSin) + 3f;
            MaterialInvi.SetFloat("_AlphaPower", alphaPower);

            yield return null;
        }

        // Body renderers are restored without a null check, unlike the swap above; wheels are
        // restored only under the same first-entry test.
        for (int i = 0; i < rendererCoche.Length; i++)
        {
            rendererCoche[i].sharedMaterial = miMaterialeAntes;
        }

        if (renderersRuedas[0] != null)
        {
            for (int i = 0; i < renderersRuedas.Length; i++)
            {
                renderersRuedas[i].sharedMaterial = materialRuedasAntes;
            }
        }




    }

    /// <summary>
    /// Runs after a respawn: it stops any earlier material coroutine so two never fight over the
    /// renderers, then starts the ghost effect for 3 s (8 s for a circuit event). When the time is
    /// up and no cars are near, it makes the car collidable again.
    /// </summary>
    private IEnumerator VolverAPonerElCocheVisibleEnUnRato(bool esPorEventoEspecialDeCircuito = false)
    {
        if (cambioMaterial != null)
        {
            StopCoroutine(cambioMaterial);
        }
        // The same duration feeds the ghost effect and the wait below, so the car stays on the
        // invisible layer at least as long as it looks ghostly.
        float t = 3f;
        if (esPorEventoEspecialDeCircuito)
        {
            t = 8f;
        }
        cambioMaterial = StartCoroutine(CambiarMaterialesCocheEnRespawn(configKart.renderersCarroceria, configKart.renderersRuedas, t, miMaterialeAntes, m_cochePhoton.materialRuedasAntes, false));
        yield return WaitsForCorutines.dameEspera(t);


        //Esperamos a que no tengamos coches cerca para que no atropellen al que haya hecho respawn

        while (TengoCochesCerca(transform))
        {
            yield return esperaPuntos;
        }

        // Collider layers go back to the normal car layer only here, undoing the invisible layer
        // set in RespawnEnNSegundos.
        for (int i = 0; i < m_cochePhoton.collidersCoche.Count; i++)
        {
            m_cochePhoton.collidersCoche[i].layer = GameManager.instance.numLayerCoche;
        }

        //Activamos el collider del detectro de colisiones para la ia
        if (bEsUnCocheDeLaIA)
        {
            //Activamos el collider
            Transform tColliderDetectorIA = transform.Find("detectorColisiones(Clone)");
            if (tColliderDetectorIA)
            {
                tColliderDetectorIA.gameObject.layer = LayerMask.NameToLayer("DetectorColisiones");
            }
        }

        if (!bEsUnCocheDeLaIA)
        {
            configKart.RestaurarLayerCabezaPiloto();
        }
        // Only respawn and invencible are cleared, so a state such as maxi or mini gained
        // meanwhile is kept.
        if (estadoActualVehiculo == EstadoVehiculo.respawn || estadoActualVehiculo == EstadoVehiculo.invencible)
        {
            estadoActualVehiculo = EstadoVehiculo.normal;
        }

        // Clearing both handles lets the next respawn know there is nothing left to stop.
        cocheVisible = null;
        cambioMaterial = null;

    }

    /// <summary>
    /// Puts a car back on the track after an optional delay. The master places it through the AI
    /// controller's waypoints, and a client places itself from its synced waypoint and the camera
    /// manager's point list. It then starts the visibility coroutine, resets the car and leaves it
    /// invincible.
    /// </summary>
    IEnumerator RespawnEnNSegundos(float segundosDeEspera, bool esPorEventoEspecialDeCircuito = false, int puntoForzado = -1)
    {
        // No respawn for AI cars while bloquearRespawnIA is set, or in the first 2 s of a race
        // other than the waiting race; the car is just set to normal and respawnCor cleared.
        if ((bloquearRespawnIA && bEsUnCocheDeLaIA) || (GameManager.instance.tiempoCarrera < 2f && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera))
        {
            estadoActualVehiculo = EstadoVehiculo.normal;
            yield return null;
            respawnCor = null;
            yield break;
        }
        haciendoYaElRespawn = false;

        // About 6 s of skipped polling ticks, see comprobarColisiones.
        ticksSinColisiones = 60;
        contadorDeTiempoChafado = 0f;

        if (segundosDeEspera > 0f)
        {
            yield return WaitsForCorutines.dameEspera(segundosDeEspera);
        }


        haciendoYaElRespawn = true;
        reproducirParticulasAgua = true;
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoRespawn", 1f, 0f, false, m_cochePhoton.soyJugador);

        // The invisible layer lets other cars pass through the returning car until
        // VolverAPonerElCocheVisibleEnUnRato restores it.
        for (int i = 0; i < m_cochePhoton.collidersCoche.Count; i++)
        {
            m_cochePhoton.collidersCoche[i].layer = GameManager.instance.numLayerCocheInvisible;
        }

        if (m_cochePhoton.piloto)
        {
            m_cochePhoton.SetParticulasAparicion(false);
        }


        if (bEsUnCocheDeLaIA)
        {
            //Activamos el collider
            Transform tColliderDetectorIA = transform.Find("detectorColisiones(Clone)");
            if (tColliderDetectorIA)
            {
                tColliderDetectorIA.gameObject.layer = LayerMask.NameToLayer("DetectorColisiones");
            }
        }


        // On the master the target comes from the AI controller: currentWaypointS in the waiting
        // race, currentWaypointLaps otherwise, fetching the controller first if the reference is
        // missing. It then moves 3 waypoints ahead.
        if (PhotonNetwork.isMasterClient)
        {
            int puntoCircuitoMasCercano;

            if (puntoForzado == -1)
            {
                if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
                {
                    puntoCircuitoMasCercano = m_carControllerAI.NavigateTWaypoints.currentWaypointS;

                }
                else
                {
                    if (!m_carControllerAI)
                    {
                        IRDS.AI.IRDSCarControllerAI aiStandard = transform.GetComponent<IRDS.AI.IRDSCarControllerAI>();
                        m_carControllerAI = aiStandard;
                    }

                    puntoCircuitoMasCercano = m_carControllerAI.NavigateTWaypoints.currentWaypointLaps;
                }
                puntoCircuitoMasCercano += 3;
            }
            else
            {
                puntoCircuitoMasCercano = puntoForzado;
            }

            // hacerRespawnMasAdelante is a one-shot extra offset that applies to forced points too
            // and is consumed here: waypoint 40 plus 3 plus 2 places the car at 45.
            puntoCircuitoMasCercano += hacerRespawnMasAdelante;
            hacerRespawnMasAdelante = 0;
            m_carControllerAI.RespawnAtWaypoint(puntoCircuitoMasCercano, false, true);
        }
        else
        {
            //Respawn del jugador llamado desde el jugador: vamos a ponerlo en el punto del circuito más cercano a el copiado del master
            if (Debugs.logs)
            {
                Debug.Log("Respawn de jugador client con photonview ID: " + PartidaSync.instance.miPhotonViewID);
            }
            // A client uses its synced waypoint plus 3, clamped to the point list: negative values
            // become 0, and an index past the end becomes count minus 5, so 201 with 200 points
            // gives 195.
            int puntoCircuitoMasCercano = PartidaSync.instance.datosCoches[PartidaSync.instance.miPhotonViewID].waypointActual;
            puntoCircuitoMasCercano += 3;
            if (Debugs.logs)
            {
                Debug.Log("--- Waypoint: " + puntoCircuitoMasCercano);
            }

            if (Debugs.logs)
            {
                Debug.Log("--- Puntos circuito count: " + GameManager.instance.movimientoManos.camaraManager.puntosCircuitoParaRespawnClient.Count);
            }


            List<Transform> puntosCircuitoParaRespawnClient = GameManager.instance.movimientoManos.camaraManager.puntosCircuitoParaRespawnClient;

            if (puntoCircuitoMasCercano < 0)
                puntoCircuitoMasCercano = 0;

            if (puntoCircuitoMasCercano >= puntosCircuitoParaRespawnClient.Count)
                puntoCircuitoMasCercano = puntosCircuitoParaRespawnClient.Count - 5;
            // The body is kinematic for a frame on each side of the teleport, so physics does not
            // act on it while it is moved 3 units above the point and turned to the point's
            // forward.
            miRigidBody.isKinematic = true;
            yield return null;
            transform.position = puntosCircuitoParaRespawnClient[puntoCircuitoMasCercano].position + Vector3.up * 3f;
            transform.rotation = Quaternion.LookRotation(puntosCircuitoParaRespawnClient[puntoCircuitoMasCercano].forward);
            yield return null;
            miRigidBody.isKinematic = false;
        }

        // The player gets the pilot head layer back, and the anti-motion-sickness helper's local
        // rotation and position are zeroed.
        if (configKart.soyJugador)
        {
            configKart.RestaurarLayerCabezaPiloto();
            if (GameManager.instance.movimientoManos.camaraManager.helperParaAntimareo)
            {
                GameManager.instance.movimientoManos.camaraManager.helperParaAntimareo.localEulerAngles = Vector3.zero;
            }

            if (GameManager.instance.movimientoManos.camaraManager.helperParaAntimareo)
            {
                GameManager.instance.movimientoManos.camaraManager.helperParaAntimareo.localPosition = Vector3.zero;
            }
        }

        // Any earlier visibility coroutine is stopped so only one controls when the car becomes
        // solid again.
        if (cocheVisible != null)
        {
            StopCoroutine(cocheVisible);
        }
        cocheVisible = StartCoroutine(VolverAPonerElCocheVisibleEnUnRato(esPorEventoEspecialDeCircuito));
        ResetearCocheYPowerups(true);
        yield return null;
        yield return null;
        yield return null;
        m_VehicelCtl.estoyHaciendoRespawn = true;
        if (!bEsUnCocheDeLaIA)
        {
            // The player's camera is repositioned and its velocities zeroed; both player and AI
            // have X and Z rotation frozen, and tengoRotacionesEnRigidCongeladas records that
            // freeze.
            GameManager.instance.movimientoManos.camaraManager.RecolocarCamara(false, true, false, true, true);
            miRigidBody.velocity = Vector3.zero;
            miRigidBody.angularVelocity = Vector3.zero;
            //congelamos las rotaciones X y Z del rigid mientras hacemos respawn
            miRigidBody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX;

            tengoRotacionesEnRigidCongeladas = true;

        }
        else
        {
            tengoRotacionesEnRigidCongeladas = true;
            miRigidBody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX;
        }

        tiempoalterminarRespawn = Time.time;
        reproducirParticulasAgua = true;
        haciendoYaElRespawn = false;

        respawnCor = null;

        ResetearEstadisticasVehiculoYContadores(true);
        // Invencible is set last; VolverAPonerElCocheVisibleEnUnRato waits at least 3 s, so it
        // finds this state and returns it to normal.
        estadoActualVehiculo = ColisionesCoche.EstadoVehiculo.invencible;
    }

    //Baja la mano que el piloto tenía levantada para coger el powerup de arriba
    public IEnumerator QuitarLevantarMano()
    {
        // Waits 0.3 s before the hand animation is turned off.
        yield return esperaQuitarLevantarMano;
        configKart.piloto.animacionesPiloto.OnOffAnimacionCogerarriba(false);
        configKart.piloto.tieneLaManoLevantada = false;
    }

    //El locutor comenta lo que le pasa a este coche: si es el jugador enseguida, si no solo si el jugador está cerca y mirando
    public void AplicarRadio(RadioManager.EventoRadio eventoRadio)
    {
        if (!bEsUnCocheDeLaIA)
        {
            GameManager.instance.radioManager.radioPrioritaria(eventoRadio);
        }
        else
        {
            GameManager.instance.radioManager.radioNoPrioritaria(eventoRadio, transform.position);
        }
    }

    //Solo para el jugador: mira su posición y su vuelta para que el locutor comente adelantamientos, liderato y última vuelta
    private IEnumerator ComprobadorRadio()
    {
        // -1 means no position has been read yet in EnCarrera; the lap baseline is whatever
        // vueltaActual holds when this starts.
        int posicionAnterior = -1;
        int vueltaAnteriorRadio = vueltaActual;
        float tiempoEnLaMismaPosicion = 0f;

        while (!finCarrera)
        {
            yield return esperaEntreComprobaciones;
            if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera)
            {
                continue;
            }

            int posicion = m_cochePhoton.posicion;
            tiempoEnLaMismaPosicion += 0.1f;
            if (posicionAnterior == -1) //primera comprobación ya en carrera
            {
                posicionAnterior = posicion;
            }
            else if (posicion != posicionAnterior)
            {
                // ultimasPosiciones works as a three-slot shift register of gains: 5 to 4 to 3 to
                // 2 fills all slots, fires the triple overtake and empties it; any lost place
                // empties it too. A jump of several places in one check counts as one gain.
                if (posicion < posicionAnterior) //he adelantado: guardo los tres últimos adelantamientos seguidos
                {
                    ultimasPosiciones[0] = ultimasPosiciones[1];
                    ultimasPosiciones[1] = ultimasPosiciones[2];
                    ultimasPosiciones[2] = posicion;
                    if (ultimasPosiciones[0] != -1)
                    {
                        AplicarRadio(RadioManager.EventoRadio.TripleAdelantamiento);
                        ultimasPosiciones[0] = ultimasPosiciones[1] = ultimasPosiciones[2] = -1;
                    }
                }
                else //me han adelantado, se corta la racha
                {
                    ultimasPosiciones[0] = ultimasPosiciones[1] = ultimasPosiciones[2] = -1;
                }

                // The leader changes whenever the player takes first place or loses it.
                if (posicion == 1 || posicionAnterior == 1)
                {
                    AplicarRadio(RadioManager.EventoRadio.CambioLider);
                }
                posicionAnterior = posicion;
                tiempoEnLaMismaPosicion = 0f;
            }
            else if (tiempoEnLaMismaPosicion > 30f)
            {
                // After more than 30 s (300 checks) in the same place, first or last, the matching
                // event fires; last means the number of rows in the sync table. The timer reset
                // lets it repeat roughly every 30 s.
                if (posicion == 1)
                {
                    AplicarRadio(RadioManager.EventoRadio.JugadorPrimeroMuchoRato);
                }
                else if (posicion == PartidaSync.instance.datosCoches.Count)
                {
                    AplicarRadio(RadioManager.EventoRadio.JugadorUltimoMuchoRato);
                }
                tiempoEnLaMismaPosicion = 0f;
            }

            // vueltaActual is updated by comprobarColisiones, so the last-lap call fires when that
            // value first equals the IRDS lap total.
            if (vueltaActual != vueltaAnteriorRadio)
            {
                vueltaAnteriorRadio = vueltaActual;
                if (vueltaActual == IRDS.Game.IRDSStatistics.totalLaps)
                {
                    AplicarRadio(RadioManager.EventoRadio.UltimaVuelta);
                }
            }
        }
    }

    /// <summary>
    /// WaitForSeconds objects are made once per car and reused by the coroutines instead of being
    /// built at each yield.
    /// </summary>
    WaitForSeconds espera7 = WaitsForCorutines.dameEspera(0.5f);
    WaitForSeconds espera12 = WaitsForCorutines.dameEspera(1f);
    private bool estanEnCarrera = true;

    WaitForSeconds esperaQuitarLevantarMano = WaitsForCorutines.dameEspera(0.3f);

    List<Powerup> listaPowerupsCercanos = new List<Powerup>();


    WaitForSeconds wait = WaitsForCorutines.dameEspera(0.07f);
    WaitForSeconds waitAnimation = WaitsForCorutines.dameEspera(0.1f);
    /// <summary>
    /// Each slot holds a position gained in the current overtaking streak; -1 means empty.
    /// </summary>
    int[] ultimasPosiciones = new int[] { -1, -1, -1 };
    private WaitForSeconds esperaEntreComprobaciones = WaitsForCorutines.dameEspera(0.1f);

    [HideInInspector]
    public float torqueDerrapeQueAplicamosMaximo = 46f;
    private float[] oldWheelDampingRate = new float[4];
    private float[] oldMassWheels = new float[4];
    private float[] oldSuspensionDistance = new float[4];
    private float[] oldSpring = new float[4];

    WaitForSeconds espera13 = WaitsForCorutines.dameEspera(2f);

    float oldMass = -1;
    WaitForSeconds espera1 = WaitsForCorutines.dameEspera(0.1f);

    Vector3 vElevacionJugadorChafao = new Vector3(0f, 3f, 0f);
    WaitForSeconds espera14 = WaitsForCorutines.dameEspera(5f);
    WaitForSeconds espera6 = WaitsForCorutines.dameEspera(0.3f);
    WaitForSeconds espera2 = WaitsForCorutines.dameEspera(0.1f);

    float tiempoRandomCoger = 0.2f;
    float tiempoRandom = 1.8f;
    float maxRandomIa = 7f;
    WaitForSeconds esperaPuntos = WaitsForCorutines.dameEspera(0.5f);
    WaitForSeconds esperaT1 = WaitsForCorutines.dameEspera(3.5f);
    WaitForSeconds esperaT2 = WaitsForCorutines.dameEspera(1.75f);
    WaitForSeconds esperaT3 = WaitsForCorutines.dameEspera(7f);

    private bool turboPorSalida = true;
    private float kRadioColliderRuedasDefault = 0.5f;
    private float kRadioColliderRuedasMini = 0.5f;

    WaitForSeconds espera11 = WaitsForCorutines.dameEspera(4f);
    WaitForSeconds esperaMatilloIA = WaitsForCorutines.dameEspera(8f);
    WaitForSeconds espera3 = WaitsForCorutines.dameEspera(0.1f);
    WaitForSeconds espera4 = WaitsForCorutines.dameEspera(1f);
    WaitForSeconds espera5 = WaitsForCorutines.dameEspera(0.1f);


    /// <summary>
    /// Both respawn paths set this back to true.
    /// </summary>
    public bool reproducirParticulasAgua = true;

    /// <summary>
    /// Both start at 1, so the first lap change comprobarColisiones sees is 1 to 2.
    /// </summary>
    int vueltaActual = 1;
    int vueltaAnterior = 1;

    int currentWaypoint = 1;

    /// <summary>
    /// -1 means no reverse stretch is being timed; the next reverse tick starts from the current
    /// time.
    /// </summary>
    float ultimoTiempo = -1f;

    /// <summary>
    /// Pairs a waypoint transform with its index in the waypoint sequence.
    /// </summary>
    class WaypointInfo
    {
        public Transform transform;
        public int index;

        public WaypointInfo(Transform t, int i)
        {
            transform = t;
            index = i;
        }
    }
}
