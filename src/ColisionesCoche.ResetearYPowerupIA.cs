/*
 * Resets a kart's driving state after hits, power-up effects or a respawn, clears whatever
 * power-up the driver holds, watches the wheels for water, and runs the computer-driven driver's
 * power-up and recovery steps. The reset methods work through coroutine handles kept in fields:
 * each running effect is stopped and its handle set to null, and the changes that effect made are
 * undone by hand. The computer-driven power-up flow uses two fields, powerupIAActualMano and
 * estadoGestionPowerup. CogerIAPowerupEnMano stores the type and shows the object in the hand,
 * FinAnimacionIACogerPwUp marks it as held, and MomentoDeLanzamiento or FinAnimacionIAGolpear act
 * on the stored type, so CogerIAPowerupEnMano has to run first. The water check and the two AI
 * tick methods keep counters and flags across calls, so their results depend on being called
 * repeatedly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IRDS.AI;
using EVP;
using Random = UnityEngine.Random;

public partial class ColisionesCoche : MonoBehaviour
{
    /// <summary>
    /// Puts physics, effects, power-up scaling and hand visuals back to their base values. With
    /// estoyHaciendoRespawn true it also forces the initial stats, drops bomb, monkey and
    /// nearby-power-up state, and freezes rotation until EsperarCaidaDelCocheAlResetear releases
    /// it.
    /// </summary>
    public void ResetearEstadisticasVehiculoYContadores(bool estoyHaciendoRespawn = false)
    {
        // Does nothing while respawnCor still holds a running coroutine, so a reset cannot overlap
        // a respawn already in progress.
        if (respawnCor != null) return;

        // Only a human driver in first-person view has on-screen hands. They are shown again
        // unless the pilot was launched with buttons, and their holder's scale goes back to 1.
        if (!bEsUnCocheDeLaIA && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
        {
            if (!GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
            {
                GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
                GameManager.instance.manoRaymanIzda.miRenderer.enabled = true;
            }

            GameManager.instance.movimientoManos.transform.localScale = Vector3.one * 1;
        }

        turboNegativo = false;

        // The pending turbo-end coroutine is stopped before the turbo is removed, so it cannot
        // fire later and act on the car after the reset.
        if (corrutinaFinTurbo != null)
        {
            StopCoroutine(corrutinaFinTurbo);
            corrutinaFinTurbo = null;
        }
        QuitarTurboInmediatamente();
        
        modificadorTurbo = 0;

        m_carControllerAI.GetCarInputs().targetGearExtarnelPhysics = 2;//OJO: Lo reseteo con Nosequé y queda resuelto el problema

        bonusRebufoNormalizado = 0;

        m_VehicelCtl.tireFriction = friccionInicial;

        m_cochePhoton.soyAtacadoPorMonoNube = false;

        configKart.piloto.ApagarEncenderPlatanosCabeza(false);

        miRigidBody.mass = pesoBase;

        configKart.miRigidBody.useGravity = true;

        ticksSinAumentarWapPoint = 0;
        ticksCastigadoSinAdelantar = 0;

        // Any running hypnosis coroutine is stopped. The handle is only tested for null here, so
        // the field keeps its old value.
        if(hipnosisCorrutina != null) StopCoroutine(hipnosisCorrutina);        

        // Anti-gravity is only undone when it is active, which avoids calling
        // AplicarAntiGravedad(false) on a car that already has gravity.
        if (sinGravedad)
        {
            AplicarAntiGravedad(false);
        }

        // Stopping the potion coroutine skips its own ending, so the matching end case is applied
        // here based on the current state. A maxi or maxiInvencible car gets finMaxi, a mini car
        // gets finMini, and any other state gets neither.
        if (corutinaPocion != null)
        {
            StopCoroutine(corutinaPocion);
            corutinaPocion = null;            

            //Aqui me tengo que asegurar de que vuelve al punto en el que antes era mini o maxi
            if (estadoActualVehiculo == EstadoVehiculo.maxi || estadoActualVehiculo == EstadoVehiculo.maxiInvencible)
            {
                GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.finMaxi);
            }
            if(estadoActualVehiculo == EstadoVehiculo.mini)
            {
                GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.finMini);
            }
        }

        m_cochePhoton.yendoPowerup = false;

        // Respawn-only cleanup. The initial-stats case runs first, and then nearby power-ups,
        // power-up animations, the stuck flag and the gear are reset. doingRespawn stays true
        // until EsperarCaidaDelCocheAlResetear clears it.
        if (estoyHaciendoRespawn)
        {         
            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.forzarEstadoInicial);

            listaPowerupsCercanos.Clear();
            configKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups(true);
            if (configKart.soyJugador) GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Respawn);
            m_carControllerAI.SetTargetGearExtarnelPhysics(2);//OJO: FORZADO APARENTEMENTE HACE QUE VAYA BIEN

            m_carControllerAI.SetStucked(false);
            m_carControllerAI.doingRespawn = true;

            // The bomb timer and its object are removed so a respawned car no longer carries the
            // bomb.
            if (corutinaSoyLaBomba != null)
            {
                StopCoroutine(corutinaSoyLaBomba);
                corutinaSoyLaBomba = null;
            }

            soyLaBomba = false;
            if (GOSoyLaBomba) Destroy(GOSoyLaBomba);

            // The attached monkey object, if any, is destroyed along with its GameObject.
            if(m_cochePhoton.mono) Destroy(m_cochePhoton.mono.gameObject);

        }

        // On a respawn, estadoActualVehiculo is not set to normal here. The car keeps whatever
        // state it had before this method, plus any change the forzarEstadoInicial call made.
        if (!estoyHaciendoRespawn)
        {
            estadoActualVehiculo = EstadoVehiculo.normal;
        }

        m_Animator.SetBool("GolpeDer", false);

        m_cochePhoton.forwardAPuntoRecolocarTrasGolpe = Vector3.zero;

        // The explosion flag is cleared here because the stopped coroutine will not reach the end
        // where it would clear it itself.
        if (corutinaAplicarEfectoBomba != null)
        {
            StopCoroutine(corutinaAplicarEfectoBomba);
            m_cochePhoton.sufriendoExplosionBomba = false;
            corutinaAplicarEfectoBomba = null;
        }

        //Aqui estamos EN REALIDAD haciendo un final del efecto
        if (recolocarDespuesDelGolpeCorutina != null)
        {
            // These steps undo what the repositioning coroutine leaves set while it runs: the
            // kinematic body, the hit flag and the hit particles. For the local player the camera
            // is also put back.
            StopCoroutine(recolocarDespuesDelGolpeCorutina);
            recolocarDespuesDelGolpeCorutina = null;
            configKart.miRigidBody.isKinematic = false;
            m_cochePhoton.sufriendoRecolocarPorGolpe = false;
            DesactivarParticulasGolpe();
            if(configKart.soyJugador) GameManager.instance.movimientoManos.camaraManager.RecolocarCamara(false, true, false, true, true);
        }

        if (corutinaRestaurarPlatano != null)
        {
            StopCoroutine(corutinaRestaurarPlatano);
            corutinaRestaurarPlatano = null;
        }

        m_VehicelCtl.tireFriction = friccionInicial;

        // The ice coroutine is stopped and the ice block destroyed. The mass assignment that
        // follows comes after the pesoBase one above, so the body ends with masaInicial.
        if (corutinaRestaurarHielo != null) StopCoroutine(corutinaRestaurarHielo);        

        if (m_cochePhoton.bloqueDeHielo) Destroy(m_cochePhoton.bloqueDeHielo);
        miRigidBody.mass = masaInicial;
        m_VehicelCtl.congelado = false;

        // Wheel physics go back to updating every frame, and the frozen and squashed flags are
        // cleared.
        m_VehicelCtl.wheelUpdateRate = VehicleController.UpdateRate.OnUpdate;

        m_VehicelCtl.chafado = false;

        //Pocion
        #region
        transform.localScale = Vector3.one;

        // i only advances while the car is still small. For four colliders it reads entries 0 to 3
        // of the saved suspension, mass, damping and spring arrays, so each array needs at least
        // as many entries as collidersRuedas. Every radius is first set to the default and may be
        // overridden just below.
        int i = 0;
        foreach (WheelCollider j in configKart.collidersRuedas)
        {
            j.radius = kRadioColliderRuedasDefault;
            if (sigueSiendoPequeño)
            {
                j.suspensionDistance = oldSuspensionDistance[i];
                j.mass = oldMassWheels[i];
                j.wheelDampingRate = oldWheelDampingRate[i];
                JointSpring aux = j.suspensionSpring;
                aux.spring = oldSpring[i];
                j.suspensionSpring = aux;
                i++;
            }
        }

        // The overrides below index colliders 0 to 3 directly, so they assume exactly four wheel
        // colliders. A Formula 1 car gets 0.5, a Kart gets kRadioColliderRuedasMaxi, and any other
        // car type keeps kRadioColliderRuedasDefault.
        if (soyFormula1)
        {
            configKart.collidersRuedas[0].radius = .5f;
            configKart.collidersRuedas[1].radius = .5f;
            configKart.collidersRuedas[2].radius = .5f;
            configKart.collidersRuedas[3].radius = .5f;
        }
        else
        {
            if(m_cochePhoton.miTipoDeCoche == Coches.Kart)
            {
                configKart.collidersRuedas[0].radius = kRadioColliderRuedasMaxi;
                configKart.collidersRuedas[1].radius = kRadioColliderRuedasMaxi;
                configKart.collidersRuedas[2].radius = kRadioColliderRuedasMaxi;
                configKart.collidersRuedas[3].radius = kRadioColliderRuedasMaxi;
            }           
        }

        // Cleared only after the loop above, because the loop reads this flag to decide whether to
        // restore the saved wheel values.
        sigueSiendoPequeño = false;

        // The camera anchor is moved back to the normal offset only when this kart has one
        // assigned.
        if(configKart.tPuntoCamaraiRDS) configKart.tPuntoCamaraiRDS.localPosition = GameManager.instance.tOffsetPuntoiRDSNormal.localPosition;

        // The visibility argument is the opposite of deboGestionarVisibilidadRuedas, so wheels
        // that are managed elsewhere stay hidden here.
        ConfiguracionKart.ApagarEncenderRenderersRuedasCoche(configKart.lineRenderersKart, configKart.renderersRuedas, !configKart.deboGestionarVisibilidadRuedas, configKart.soyKart, true);
        #endregion

        #region PwUp
        configKart.piloto.grupoLodPiloto.SetActive(true);//Siempre debe estar a true despues de hacer estas cosas
        
        configKart.piloto.estadoPilotoParaOwner = Piloto.EstadoPiloto.normal;

        // On respawn the car is leveled, keeping only its yaw, and its rotation is frozen so it
        // falls upright. The coroutine started here removes every constraint after espera3 plus
        // espera4.
        if (estoyHaciendoRespawn)
        {
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
            configKart.miRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
            tengoRotacionesEnRigidCongeladas = true;
            StartCoroutine(EsperarCaidaDelCocheAlResetear());
            cogiendoArriba = false;
            if (!bEsUnCocheDeLaIA)
            {                
                GameManager.instance.movimientoManos.camaraManager.RecolocarCamara(false, true, false, false, true);
            }
        }

        // A human driver's hands drop any power-up grab animation. A hand still in the driving
        // state is put back into its grip pose.
        if (!bEsUnCocheDeLaIA)
        {
            GameManager.instance.manoRaymanDcha.ApagarAnimacionesAgarrePwups();
            if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.conduce) GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", true);
            GameManager.instance.manoRaymanIzda.ApagarAnimacionesAgarrePwups();
            if (GameManager.instance.movimientoManos.manoRaymanIzda.estadoMano == ManoRayman.EstadoMano.conduce) GameManager.instance.manoRaymanIzda.miAnimator.SetBool("Agarrar", true);
        }
        #endregion
        // The body is made dynamic at the end whichever branches ran above.
        miRigidBody.isKinematic = false;

        respawnCor = null;
    }

    /// <summary>
    /// Runs after a respawn: waits espera3, turns the human pilot's limb IK back on, and then waits
    /// espera4. Setting RigidbodyConstraints.None then clears every constraint, not only the
    /// rotation freeze, and doingRespawn is cleared for the AI controller.
    /// </summary>
    IEnumerator EsperarCaidaDelCocheAlResetear()
    {
        yield return espera3;

        if(!bEsUnCocheDeLaIA) configKart.piloto.ActivarLimbsIK(true);
        yield return espera4;
        configKart.miRigidBody.constraints = RigidbodyConstraints.None;
        tengoRotacionesEnRigidCongeladas = false;
        m_carControllerAI.doingRespawn = false;               
    }

    /// <summary>
    /// Drops the power-up held by either kind of driver. It clears hammer state, hand objects,
    /// animations and fusion, and stamps the throw time at both the start and the end.
    /// </summary>
    public void ResetearPowerupEnMano()
    {        
        m_cochePhoton.tiempoUltimoLanzamiento = Time.time;

        estadoMartilloIA = EstadoMartilloIA.sinMartillo;

        estadoGestionPowerup = GestionPowerup.sinPowerup;

        // This has to come before powerupIAActualMano is cleared below. An AI driver is checked
        // through its own field and a human through the hands manager, and a martilloBrirero in
        // hand resets the animations with true.
        if ((bEsUnCocheDeLaIA && powerupIAActualMano == Powerup.TipoPowerup.martilloBrirero) || (!bEsUnCocheDeLaIA && GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.martilloBrirero))
        {
            configKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups(true);
        }
        else
        {
            configKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups(false);
        }

        // Ghost cars keep their stored power-up and hand objects. Only regular AI cars have them
        // cleared here.
        if (bEsUnCocheDeLaIA && !m_cochePhoton.esDeFantasma)
        {
            powerupIAActualMano = Powerup.TipoPowerup.ninguno;
            configKart.ApagarObjetitosPowerups();

            haLanzado = false;
        }


        // The AI hammer object and its timer are removed even when the car is human-driven,
        // provided they exist.
        if(martillicoIA != null)
        {
            Destroy(martillicoIA);
            martillicoIA = null;
        }

        if (corutinaMartilloIA != null)
        {
            StopCoroutine(corutinaMartilloIA);
            corutinaMartilloIA = null;
        }

        configKart.piloto.animacionesPiloto.disparando = false;
        configKart.piloto.tieneLaManoLevantada = false;

        puedoFusionar = true;     

        if (!bEsUnCocheDeLaIA)
        {
            GameManager.instance.movimientoManos.JugadorPierdePwUp();

            // StartCoroutine fails on an inactive GameObject, so the delayed release only starts
            // while the object is active in the hierarchy.
            if (gameObject && gameObject.activeInHierarchy)
                StartCoroutine(EsperarSoltarPowerup());
        }

        // AI cars repeat the animation reset with false and hide the hand objects. Human cars
        // instead reset the fusion display on every power-up and restore the hand poses.
        if (bEsUnCocheDeLaIA)
        {            
            configKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups(false);
            estadoGestionPowerup = GestionPowerup.sinPowerup;
            configKart.ApagarObjetitosPowerups();
        }
        else
        {
            foreach (Powerup i in GameManager.instance.powerUps)
            {
                i.ponerFusionCorrecta.MirarQuePowerupMostrar(null);
            }

            GameManager.instance.movimientoManos.llevoPowerupRecogidoDelSuelo = false;

            // The right hand grips again if it is driving and drops the grab pose if it is free.
            // The left hand is only handled in the driving case.
            if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.conduce)
            {
                GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", true);
            }
            else if (GameManager.instance.movimientoManos.manoRaymanDcha.estadoMano == ManoRayman.EstadoMano.libre)
            {
                GameManager.instance.manoRaymanDcha.ApagarAnimacionesAgarrePwups();
                GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", false);
            }


            if (GameManager.instance.movimientoManos.manoRaymanIzda.estadoMano == ManoRayman.EstadoMano.conduce)
            {
                GameManager.instance.manoRaymanIzda.miAnimator.SetBool("Agarrar", true);
            }
        }        

        m_cochePhoton.tienePowerUpNivel2 = false;

        m_cochePhoton.tiempoUltimoLanzamiento = Time.time;

        // Only the local player's HUD shows the empty power-up slot.
        if (configKart.soyJugador)
        {
            GameManager.instance.indicadores.ActualizarPowerup(Powerup.TipoPowerup.ninguno);
        }
    }

    #region RECOLOCAR NUBES PWUP AL APAGARSE

    /// <summary>
    /// Reparents the cloud under padre after the espera5 delay instead of right away.
    /// </summary>
    public void RecolocarNubePowerupALApagarse(Transform nube, Transform padre)
    {
        StartCoroutine(EsperarRecolocarNube(nube, padre));
    }

    IEnumerator EsperarRecolocarNube(Transform nube, Transform padre)
    {
        yield return espera5;
        nube.SetParent(padre);
    }
    #endregion

    /// <summary>
    /// After 0.2 seconds the pilot's limb IK is restored and the hands manager's soltandoPowerup
    /// flag is cleared.
    /// </summary>
    IEnumerator EsperarSoltarPowerup()
    {
        yield return WaitsForCorutines.dameEspera(.2f);
        configKart.piloto.ActivarLimbsIK(true);
        GameManager.instance.movimientoManos.soltandoPowerup = false;
    }

    /// <summary>
    /// Checks each wheel's ground hit for a collider tagged "agua". The splash, sound, radio event,
    /// mission counter and haptic feedback fire once per entry into water. reproducirParticulasAgua
    /// stays false until a call finds no wheel in water.
    /// </summary>
    void VerSiRuedasTocanAgua()
    {
        bool cocheTocandoAgua = false;

        // The loop breaks only after a splash has fired. When the splash is not armed, later
        // wheels are still checked, but cocheTocandoAgua is already true.
        foreach (WheelCollider i in cRuedas)
        {
            WheelHit wheelHit;
            if (i.GetGroundHit(out wheelHit))
            {
                if (wheelHit.collider.CompareTag("agua"))
                {
                    cocheTocandoAgua = true;

                    if (reproducirParticulasAgua)
                    {
                        reproducirParticulasAgua = false;

                        if (m_cochePhoton.canalDefault.isPlaying) m_cochePhoton.canalDefault.Stop();
                        // Random.Range with integers excludes the maximum, so the sound suffix is
                        // 1, 2 or 3.
                        ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "SonidoCocheHaCaidoAlAgua" + Random.Range(1, 4), 1f, 0f, false, m_cochePhoton.soyJugador);
                        particulasSplashAgua.transform.eulerAngles = Vector3.right * -90.0f;

                        particulasSplashAgua.Play();

                        // In online races the splash is also sent to the other clients using this
                        // car's view id.
                        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
                        {
                            m_cochePhoton.EnviarParticulasAgua(m_cochePhoton.photonView.viewID);
                        }

                        AplicarRadio(RadioManager.EventoRadio.CaeAgua);

                        GameManager.instance.misionHaCaidoAlAgua++;

                        // Haptic feedback is skipped while the car is already in the respawn state
                        // and is only given to the local player.
                        if (EstadoActualVehiculo != EstadoVehiculo.respawn && configKart.soyJugador) GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Agua, 1, -1);

                        // Only one water timer runs at a time. It checks again after 2 seconds.
                        if (corRudeaEnAgua == null) corRudeaEnAgua = StartCoroutine(RuedaEnAgua(2));

                        break;
                    }
                }
            }
        }

        // This flag is rewritten on every call. RuedaEnAgua reads it when its wait ends to decide
        // whether the car is still in the water.
        sigoTocandoAguaEnRueda = cocheTocandoAgua;

        if (!cocheTocandoAgua) reproducirParticulasAgua = true;
    }

    /// <summary>
    /// Once tiempo seconds have passed, a car still touching water is respawned with no further
    /// delay. Otherwise the splash is re-armed. The flag and the handle are then cleared so a later
    /// entry into water can start a new timer.
    /// </summary>
    IEnumerator RuedaEnAgua(float tiempo)
    {
        yield return WaitsForCorutines.dameEspera(tiempo);

        if (sigoTocandoAguaEnRueda)
        {
            HacerRespawnEnNSegundosSiEsNecesario(0);
        }
        else
        {
            reproducirParticulasAgua = true;
        }

        sigoTocandoAguaEnRueda = false;

        corRudeaEnAgua = null;
    }

    #region IA
    /// <summary>
    /// Counts consecutive calls in which an AI car's current waypoint has not changed and respawns
    /// it once the count passes 15. For example, if the waypoint stays at 7, the first call stores
    /// 7 and sets the count to 0, and the 16th unchanged call after that reaches 16 and triggers
    /// the respawn.
    /// </summary>
    void ForzarRespawnIASiLlevaMuchoRatoQuieta()
    {
        if (bEsUnCocheDeLaIA)
        {
            // Hammered, frozen or respawning cars are skipped, so the counter does not advance
            // while they are held in place by those states.
            if (estadoActualVehiculo == EstadoVehiculo.amartillado || estadoActualVehiculo == EstadoVehiculo.congelado || estadoActualVehiculo == EstadoVehiculo.respawn) return;

            int aux = m_carControllerAI.NavigateTWaypoints.currentWaypoint;
            // While wayPointUltimo is 999, an unchanged waypoint is not counted.
            if (aux == wayPointUltimo && wayPointUltimo != 999)
            {
                ticksSinAumentarWapPoint++;
                if (ticksSinAumentarWapPoint > 15)
                {
                    HacerRespawnEnNSegundosSiEsNecesario(0);
                }
            }
            else
            {
                wayPointUltimo = aux;
                ticksSinAumentarWapPoint = 0;
            }
        }
    }

    /// <summary>
    /// Counts ticksCastigadoSinAdelantar down by one per call until it reaches zero. For example,
    /// starting at 200, the steering is forced fully to one side from the 11th call (the count is
    /// 189), and the overtake factor of 2 and zero human error apply on the last five calls (counts
    /// 4 to 0).
    /// </summary>
    void RevisarCastigoIAAdelantamiento()
    {
        if (ticksCastigadoSinAdelantar > 0)
        {
            ticksCastigadoSinAdelantar--;
            if (ticksCastigadoSinAdelantar < 190)
            {
                m_VehicelCtl.steerInput = 1;
            }
            if (ticksCastigadoSinAdelantar < 5)
            {
                // The opponent is only changed when one is assigned, but this car's own overtake
                // factor is always set.
                if (oponente != null)
                {
                    oponente.SetOvertakeFactor(2f);
                    oponente.SetHumanError(0);
                }
                m_carControllerAI.SetOvertakeFactor(2f);
            }
        }
    }
    #endregion

    /// <summary>
    /// Called when the AI strike animation ends. Hammer types other than martilloBrirero attack in
    /// the computed direction, martilloBrirero restarts the upward strike animation, and any
    /// non-hammer type does nothing.
    /// </summary>
    public void FinAnimacionIAGolpear()
    {
        if (Powerup.PowerupDelTipoMartillo(powerupIAActualMano))
        {
            if (powerupIAActualMano != Powerup.TipoPowerup.martilloBrirero)
            {
                AtacarConMartilloEnDireccionCorrecta();
            }
            else
            {
                configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.arriba);
            }
        }
    }

    /// <summary>
    /// Throws the AI's held power-up at objetivo. Chickens use the chicken launcher and the other
    /// listed types use the general launcher. Any type not listed, hammers included, returns
    /// without updating the level-2 flag or the throw time.
    /// </summary>
    public void MomentoDeLanzamiento()
    {
        switch (powerupIAActualMano)
        {
            default:
                {
                    return;
                }
            case Powerup.TipoPowerup.gallina:
            case Powerup.TipoPowerup.gallinaBrirero:
            case Powerup.TipoPowerup.gallinaPlatano:
            case Powerup.TipoPowerup.gallinaPocionmini:
            case Powerup.TipoPowerup.gallinaPocionmaxi:
            case Powerup.TipoPowerup.gallinaMartillo:
            case Powerup.TipoPowerup.gallinaBazoka:
            case Powerup.TipoPowerup.gallinaHielo:
            case Powerup.TipoPowerup.gallinaEscudo:
                {
                    LanzarGallinaIAAObjetivo(objetivo);
                    m_cochePhoton.tienePowerUpNivel2 = false;
                    m_cochePhoton.tiempoUltimoLanzamiento = Time.time;
                    break;
                }
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.pocionmini:
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.tocho:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                {
                    LanzarPwUpIAAObjetivo(objetivo, powerupIAActualMano);
                    m_cochePhoton.tienePowerUpNivel2 = false;
                    m_cochePhoton.tiempoUltimoLanzamiento = Time.time;
                    break;
                }
        }
    }

    /// <summary>
    /// Hides every hand object first so that at most one shows. It then stores the new type and
    /// shows the matching object. Hammer types show nothing here and instead send a hammer event
    /// with the pilot's PhotonView id for the right hand. A type not listed leaves
    /// powerupIAActualMano unchanged.
    /// </summary>
    public void CogerIAPowerupEnMano(Powerup.TipoPowerup tipoNuevo)
    {
        configKart.ApagarObjetitosPowerups();
        
        switch (tipoNuevo)
        {
            case Powerup.TipoPowerup.martillo:
                {
                    powerupIAActualMano = tipoNuevo;
                    m_cochePhoton.EnviarEventoMartillo(configKart.piloto.GetComponent<PhotonView>().viewID, tipoNuevo, MovimientoManos.ManoQueAgarraPowerup.derecha, CochePhoton.TipoEventoMartillo.IA);
                    break;
                }
            case Powerup.TipoPowerup.martilloBrirero:
                {
                    powerupIAActualMano = tipoNuevo;
                    m_cochePhoton.EnviarEventoMartillo(configKart.piloto.GetComponent<PhotonView>().viewID, tipoNuevo, MovimientoManos.ManoQueAgarraPowerup.derecha, CochePhoton.TipoEventoMartillo.IA);
                    break;
                }
            case Powerup.TipoPowerup.martilloPocionmaxi:
                {
                    powerupIAActualMano = tipoNuevo;
                    m_cochePhoton.EnviarEventoMartillo(configKart.piloto.GetComponent<PhotonView>().viewID, tipoNuevo, MovimientoManos.ManoQueAgarraPowerup.derecha, CochePhoton.TipoEventoMartillo.IA);
                    break;
                }
            case Powerup.TipoPowerup.martilloHielo:
                {
                    powerupIAActualMano = tipoNuevo;
                    m_cochePhoton.EnviarEventoMartillo(configKart.piloto.GetComponent<PhotonView>().viewID, tipoNuevo, MovimientoManos.ManoQueAgarraPowerup.derecha, CochePhoton.TipoEventoMartillo.IA);
                    break;
                }
            case Powerup.TipoPowerup.martilloEscudo:
                {
                    powerupIAActualMano = tipoNuevo;
                    m_cochePhoton.EnviarEventoMartillo(configKart.piloto.GetComponent<PhotonView>().viewID, tipoNuevo, MovimientoManos.ManoQueAgarraPowerup.derecha, CochePhoton.TipoEventoMartillo.IA);
                    break;
                }
            case Powerup.TipoPowerup.martilloBazoka:
                {
                    powerupIAActualMano = tipoNuevo;
                    m_cochePhoton.EnviarEventoMartillo(configKart.piloto.GetComponent<PhotonView>().viewID, tipoNuevo, MovimientoManos.ManoQueAgarraPowerup.derecha, CochePhoton.TipoEventoMartillo.IA);
                    break;
                }
            case Powerup.TipoPowerup.gallina:
            case Powerup.TipoPowerup.gallinaBrirero:
            case Powerup.TipoPowerup.gallinaPlatano:
            case Powerup.TipoPowerup.gallinaPocionmini:
            case Powerup.TipoPowerup.gallinaPocionmaxi:
            case Powerup.TipoPowerup.gallinaMartillo:
            case Powerup.TipoPowerup.gallinaBazoka:
            case Powerup.TipoPowerup.gallinaHielo:
            case Powerup.TipoPowerup.gallinaEscudo:
                {                    
                    configKart.tGallinaMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
            case Powerup.TipoPowerup.platanoEscudo:
            case Powerup.TipoPowerup.platanoMartillo:
            case Powerup.TipoPowerup.platanoHielo:
                {
                    // The banana's variant is set before the object is activated, so it is already
                    // in place when the object turns on.
                    configKart.tPlatanoMano.GetComponent<MutacionPlatano>().tipo = tipoNuevo;
                    configKart.tPlatanoMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.pocionmaxi:
                {
                    configKart.tPocimaMaxiMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.pocionmini:
                {
                    configKart.tPocimaMiniMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:
                {
                    configKart.tLataMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                {
                    configKart.tEscudoMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:
                {
                    configKart.tBazokaMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.tocho:
                {
                    configKart.tTochoMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                {
                    configKart.tHieloMano.gameObject.SetActive(true);
                    powerupIAActualMano = tipoNuevo;
                    break;
                }
        }


    }

    /// <summary>
    /// Called when the pick-up animation ends. The sound plays between the two state writes, and
    /// every type ends in powerupEnMano. Hammer types also enter the attacking state and restart
    /// TimerMartilloIA, stopping any earlier timer so only one runs.
    /// </summary>
    public void FinAnimacionIACogerPwUp()
    {
        estadoGestionPowerup = GestionPowerup.sinPowerup;
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoAgarrarGenerico");
        estadoGestionPowerup = GestionPowerup.powerupEnMano;

        switch (powerupIAActualMano)
        {
            default:
                {
                    break;
                }
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
            case Powerup.TipoPowerup.martilloBazoka:
                {
                    estadoMartilloIA = EstadoMartilloIA.atacando;
                    if (corutinaMartilloIA != null) StopCoroutine(corutinaMartilloIA);
                    corutinaMartilloIA = StartCoroutine(TimerMartilloIA());

                    AtacarConMartilloEnDireccionCorrecta();
                    break;
                }
                // For martilloBrirero the MartilloThor component and the upward strike only start
                // when the hammer object exists. The shield is switched off whether it exists or
                // not.
                case Powerup.TipoPowerup.martilloBrirero:
                {
                    estadoMartilloIA = EstadoMartilloIA.atacando;
                    if (corutinaMartilloIA != null) StopCoroutine(corutinaMartilloIA);
                    corutinaMartilloIA = StartCoroutine(TimerMartilloIA());
                    if (martillicoIA)
                    {
                        martillicoIA.GetComponent<MartilloThor>().enabled = true;
                        configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.arriba);
                    }
                    AplicarEscudo(false, Powerup.TipoPowerup.escudo);
                    break;
                }
            case Powerup.TipoPowerup.gallina:
            case Powerup.TipoPowerup.gallinaBrirero:
            case Powerup.TipoPowerup.gallinaPlatano:
            case Powerup.TipoPowerup.gallinaPocionmini:
            case Powerup.TipoPowerup.gallinaPocionmaxi:
            case Powerup.TipoPowerup.gallinaMartillo:
            case Powerup.TipoPowerup.gallinaBazoka:
            case Powerup.TipoPowerup.gallinaHielo:
            case Powerup.TipoPowerup.gallinaEscudo:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
            case Powerup.TipoPowerup.platanoEscudo:
            case Powerup.TipoPowerup.platanoMartillo:
            case Powerup.TipoPowerup.platanoHielo:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.pocionmaxi:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.pocionmini:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.tocho:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                {
                    estadoGestionPowerup = GestionPowerup.powerupEnMano;

                    break;
                }
        }
    }

    /// <summary>
    /// Puts the car back on the "coche" layer after tiempo seconds. Because it is public and
    /// returns IEnumerator, the caller has to start it with StartCoroutine.
    /// </summary>
    public IEnumerator RestaurarLayer(float tiempo)
    {
        yield return WaitsForCorutines.dameEspera(tiempo);
        gameObject.layer = LayerMask.NameToLayer("coche");
    }
}
