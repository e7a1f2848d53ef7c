/*
 * Applies hit and powerup effects to a kart by changing its Rigidbody, VehicleController inputs
 * and limits, collider layers and particles. These effects are jumps, anti-gravity, hypnotic
 * steering, a bomb spin, ice and banana recovery, potion size changes, turbo and shield
 * invincibility. It also recomputes the top speed and drive force from the shared modifiers. Most
 * effects keep their coroutine in a field, which guards against a second start and is cleared when
 * the coroutine ends or is stopped. Turbo and shield run in sequence: AplicarTurbo hands off to
 * FinTurbo (or is cut short by PararTurbo/QuitarTurboInmediatamente), and AplicarEscudo hands off
 * to PonerCocheEnModoInvencible and then PonerCocheVencible. Throughout, estadoActualVehiculo
 * decides which effects may start or must end early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using EVP;
using IRDS.AI;

public partial class ColisionesCoche : MonoBehaviour
{
    /// <summary>
    /// Launches the kart upward with an impulse, but only when a wheel touches a collider on the
    /// "suelo" layer. Invincible and respawning karts are skipped entirely.
    /// </summary>
    public void AplicarSaltoSiEstoyEnSuelo(float fuerzaLanzamiento)
    {

        if (EstadoActualVehiculo != EstadoVehiculo.invencible && EstadoActualVehiculo != EstadoVehiculo.respawn)
        {
            // Force feedback is played for the player even when no wheel is grounded and no
            // impulse follows.
            if (configKart.soyJugador)
            {
                GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.GolpeLeve);
            }
            foreach (WheelCollider rueda in cRuedas)
            {
                WheelHit ruedaHit;
                if (rueda.GetGroundHit(out ruedaHit))   //la rueda ha tocado suelo
                {
                    if (ruedaHit.collider.gameObject.layer == LayerMask.NameToLayer("suelo"))
                    {
                        if (configKart.soyKart)
                        {
                            // Karts get half the force. The break below means this halving happens
                            // at most once, for the first grounded wheel found.
                            fuerzaLanzamiento /= 2;
                        }
                        miRigidBody.AddForce(Vector3.up * fuerzaLanzamiento, ForceMode.Impulse);
                        break;
                    }
                }

            }
        }
    }


    #region PowerupsEfectos

    /// <summary>
    /// With activar true, the kart becomes a heavy, rotation-locked body with gravity off and gets
    /// an upward push; DevolverGravedad then keeps it floating and later undoes this. With false,
    /// the saved mass, gravity and free rotation are restored at once and the coroutine is stopped.
    /// </summary>
    public void AplicarAntiGravedad(bool activar, bool fuerte = false)
    {
        if (activar)
        {
            // A running float coroutine makes a second activation a no-op, so oldMass keeps the
            // mass from before the first activation.
            if (gravedadCorrutina != null) return;
            sinGravedad = true;
            oldMass = configKart.miRigidBody.mass;

            // The fixed 400 mass is what the impulse acts on: a 1500 impulse gives about 3.75
            // units/s of upward speed, and the strong 2500 gives about 6.25.
            int peso = 400;
            int fuerza = 1500;
            if (fuerte)
            {
                fuerza = 2500;
            }

            configKart.miRigidBody.mass = peso;
            configKart.miRigidBody.useGravity = false;
            configKart.miRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
            //fuerza y punto sobre el que ejerce
            if (fuerte)
            {
                configKart.miRigidBody.AddForce(transform.up * fuerza, ForceMode.Impulse);
            }
            else
            {
                configKart.miRigidBody.AddForce(transform.up * fuerza, ForceMode.Impulse);
            }

            if (gravedadCorrutina != null) StopCoroutine(gravedadCorrutina);

            gravedadCorrutina = StartCoroutine(DevolverGravedad(fuerte));
            if (!sinGravedad) gravedadCorrutina = null;
        }
        else
        {

            sinGravedad = false;

            // -1 is treated as "no mass saved"; in that case the current mass is kept rather than
            // overwritten with an invalid value.
            if (oldMass == -1)
            {
                oldMass = configKart.miRigidBody.mass;
            }

            configKart.miRigidBody.mass = oldMass;
            configKart.miRigidBody.useGravity = true;
            configKart.miRigidBody.constraints = RigidbodyConstraints.None;

            if (gravedadCorrutina != null) StopCoroutine(gravedadCorrutina);

            gravedadCorrutina = null;

        }

    }


    /// <summary>
    /// Keeps the kart afloat with a steady force until it ends. For the timed case that is 4
    /// seconds; for sinTiempo it runs without a time limit. It ends early if the kart rises more
    /// than 8 units above its start or enters the invincible, respawn or amartillado state. It then
    /// restores mass, gravity and free rotation and clears its own field.
    /// </summary>
    IEnumerator DevolverGravedad(bool sinTiempo = false)
    {
        float tiempo = Time.time;
        float oldY = transform.position.y;
        int fuerza = 4000;
        int tiempoExtra = 4;

        // With sinTiempo the time test is bypassed, so only the break conditions below can end the
        // loop.
        while (sinTiempo || tiempo + tiempoExtra > Time.time)
        {
            if ((transform.position.y - oldY > 8 || estadoActualVehiculo == EstadoVehiculo.invencible || estadoActualVehiculo == EstadoVehiculo.respawn || estadoActualVehiculo == EstadoVehiculo.amartillado))
            {
                break;
            }
            if (!sinTiempo)
            {
                configKart.miRigidBody.AddForce(transform.up * 70000, ForceMode.Force);
            }
            else
            {
                // Strong mode hovers around the starting height. Beyond 1.5 units of drift either
                // way it pushes down by maximoBoost; otherwise it pushes up by 4000 each step.
                if (Mathf.Abs(transform.position.y - oldY) > 1.5f)
                {
                    configKart.miRigidBody.AddForce(-transform.up * maximoBoost, ForceMode.Force);
                }
                else
                {
                    configKart.miRigidBody.AddForce(transform.up * fuerza, ForceMode.Force);
                }
            }


            yield return espera6;
        }

        if (oldMass == -1)
        {
            oldMass = configKart.miRigidBody.mass;
        }

        configKart.miRigidBody.mass = oldMass;
        configKart.miRigidBody.useGravity = true;
        configKart.miRigidBody.constraints = RigidbodyConstraints.None;
        sinGravedad = false;
        gravedadCorrutina = null;
    }

    /// <summary>
    /// Starts the steering disturbance only if none is running. Any other call, including a
    /// repeated activation, stops and clears it.
    /// </summary>
    public void AplicarHipnosis(bool activar)
    {
        if (activar && hipnosisCorrutina == null)
        {
            hipnosisCorrutina = StartCoroutine(hipnotizarUpdate());
        }
        else
        {
            if (hipnosisCorrutina != null) StopCoroutine(hipnosisCorrutina);

            hipnosisCorrutina = null;
        }
    }

    /// <summary>
    /// Scrambles steering every frame until the kart becomes invincible or maxiInvencible, or the
    /// coroutine is stopped from AplicarHipnosis.
    /// </summary>
    IEnumerator hipnotizarUpdate()
    {
        float tiempo = Time.time;
        // Picks a random 0.3–0.6 offset that is subtracted from positive steering and added to
        // negative steering. For example, steer 0.2 with 0.4 gives -0.2, and steer -0.5 with 0.4
        // gives -0.1.
        float tiempoAleatorio = UnityEngine.Random.Range(0.3f, 0.6f);
        tiempo += tiempoAleatorio;

        if (m_VehicelCtl.steerInput < 0)
        {
            tiempoAleatorio *= -1;
        }
        float steer = m_VehicelCtl.steerInput + (tiempoAleatorio * -1);

        while (true)
        {
            if (estadoActualVehiculo == EstadoVehiculo.maxiInvencible || estadoActualVehiculo == EstadoVehiculo.invencible) break;


            if (!bEsUnCocheDeLaIA)
            {
                // For a human driver the current input is simply inverted each frame.
                m_VehicelCtl.steerInput *= -1;
            }
            else
            {
                // AI cars lose 20% throttle per frame while hypnotised, compounding, and hold the
                // forced steer value. A new random offset is drawn whenever the 0.3–0.6 s window
                // expires.
                m_VehicelCtl.throttleInput *= 0.8f;
                m_VehicelCtl.steerInput = steer;
                if (tiempo < Time.time)
                {
                    tiempoAleatorio = UnityEngine.Random.Range(0.3f, 0.6f);
                    tiempo = Time.time + tiempoAleatorio;

                    if (m_VehicelCtl.steerInput < 0)
                    {
                        tiempoAleatorio *= -1;
                    }
                    steer = m_VehicelCtl.steerInput + (tiempoAleatorio * -1);
                }
            }
            yield return null;

        }
    }

    /// <summary>
    /// Starts the bomb spin unless one is already running. It locks horizontal position and tilt so
    /// the kart can only turn about its vertical axis.
    /// </summary>
    public void AplicarBomba(bool radio = false)
    {
        if (corutinaAplicarEfectoBomba != null) return;

        if (m_VehicelCtl)
        {
            if (configKart.creadorDeParticulasEnLasRuedas == null)
            {
                configKart.creadorDeParticulasEnLasRuedas = GetComponent<EVP.VehicleTireEffects>();
            }
            configKart.miRigidBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

            if (radio)
            {
                AplicarRadio(RadioManager.EventoRadio.BazokaImpacta);
            }

            corutinaAplicarEfectoBomba = StartCoroutine(EfectoBomba());

        }
    }

    /// <summary>
    /// Spins the kart through four half-turns while it is kinematic and its colliders sit on the
    /// invisible-car layer. It then restores physics, wheels, controller, constraints and layers.
    /// </summary>
    IEnumerator EfectoBomba()
    {

        m_cochePhoton.sufriendoExplosionBomba = true;
        miRigidBody.isKinematic = true;
        for (int i = 0; i < m_cochePhoton.collidersCoche.Count; i++)
        {
            m_cochePhoton.collidersCoche[i].layer = GameManager.instance.numLayerCocheInvisible;
        }
        Quaternion rotacionInicial = transform.rotation;

        // Each leg rotates 180 degrees about local up from where the previous leg ended.
        Quaternion rotacionFinal = rotacionInicial * Quaternion.Euler(Vector3.up * 180);



        if (!bEsUnCocheDeLaIA)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.explosion);
        }

        float t = 0.0f;
        float mediasVueltas = 1f;

        // In first-person view the parent of tZonaDeJuego is pinned to its starting rotation each
        // frame, so the spin is not passed on to what it holds.
        Transform antimareo = null;
        Quaternion rotacionInicialAntimareo = Quaternion.identity;

        if (configKart.soyJugador)
        {
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
            {
                if (!antimareo)
                {
                    antimareo = GameManager.instance.tZonaDeJuego.parent;
                }
                if (antimareo)
                {
                    rotacionInicialAntimareo = antimareo.rotation;
                }
            }
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.GolpeFuerte);
        }

        while (t < 1.0f)
        {
            // At 4 per second each half-turn takes about 0.25 s. mediasVueltas goes 1→2→3→4 on
            // three leg changes, and the fourth leg ends the loop. That makes 720 degrees in about
            // 1 s, leaving the heading as it began.
            t += Time.deltaTime * 4f;

            if (t >= 1)
            {
                if (mediasVueltas < 4)
                {
                    transform.rotation = rotacionFinal;
                    mediasVueltas++;

                    rotacionInicial = transform.rotation;

                    rotacionFinal = transform.rotation * Quaternion.Euler(Vector3.up * 180);

                    t = 0;

                }
                else
                {
                    t = 1;
                }

            }
            transform.rotation = Quaternion.Lerp(rotacionInicial, rotacionFinal, t);

            if (antimareo != null)
            {
                antimareo.rotation = rotacionInicialAntimareo;
            }
            yield return null;
        }

        yield return null;

        // The exact final rotation is set because Lerp at the last frame may stop short of it.
        transform.rotation = rotacionFinal;
        miRigidBody.isKinematic = false;

        if (m_VehicelCtl)
        {
            foreach (WheelCollider ruedaC in GetComponentsInChildren<WheelCollider>())
            {
                ruedaC.enabled = true;
            }

            m_VehicelCtl.enabled = true;

        }

        configKart.miRigidBody.constraints = RigidbodyConstraints.None;
        for (int i = 0; i < m_cochePhoton.collidersCoche.Count; i++)
        {
            m_cochePhoton.collidersCoche[i].layer = GameManager.instance.numLayerCoche;
        }

        m_cochePhoton.sufriendoExplosionBomba = false;
        corutinaAplicarEfectoBomba = null;

    }



    /// <summary>
    /// After the given delay, restores the tire friction saved in friccionInicial and turns off the
    /// banana heads on the driver. It then clears the field that AplicarTurbo checks to refuse
    /// turbo while a banana is active.
    /// </summary>
    IEnumerator RestaurarEfectoPlatano(float tiempo)
    {
        yield return WaitsForCorutines.dameEspera(tiempo);
        m_VehicelCtl.tireFriction = friccionInicial;

        configKart.piloto.ApagarEncenderPlatanosCabeza(false);

        if (configKart.soyJugador)
        {
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.EfectoPowerup, 0);
        }
        corutinaRestaurarPlatano = null;
    }

    /// <summary>
    /// Holds the frozen state for tiempo while the ice block's sound follows speed. It then
    /// restores mass, rotation, friction, the wheel update rate and a normal state, and lets the
    /// ice block's EfectoDesaparecer run.
    /// </summary>
    IEnumerator RestaurarEfectoHielo(float tiempo)
    {
        float tiempoDelta = 0;
        AudioSource aSource = m_cochePhoton.bloqueDeHielo.GetComponent<AudioSource>();

        if (aSource)
        {
            aSource.Play();
        }

        iceTocadorSuelo iceScript = m_cochePhoton.bloqueDeHielo.GetComponentInChildren<iceTocadorSuelo>();

        if (iceScript)
        {
            iceScript.sCollider.enabled = true;
        }
        while (tiempo > tiempoDelta)
        {
            float vel = configKart.miRigidBody.velocity.magnitude;

            if (iceScript)
            {
                if (!iceScript.tocandoSuelo || vel <= 0)
                {
                    // The volume is silent off the ground or when still, scales linearly up to 7
                    // units/s, and is capped at 1. For example, 3.5 units/s gives 0.5.
                    aSource.volume = 0f;
                }
                else if (vel > 7f)
                {
                    aSource.volume = 1f;
                }
                else
                {
                    aSource.volume = vel / 7f;
                }
            }
            // Each pass adds the frame's deltaTime plus a fixed 0.1. The counted time therefore
            // comes from those two additions, not from how long espera2 waits.
            tiempoDelta += Time.deltaTime;
            yield return espera2;

            tiempoDelta += 0.1f;
        }

        miRigidBody.mass = masaInicial;
        miRigidBody.constraints = RigidbodyConstraints.None;
        tengoRotacionesEnRigidCongeladas = false;

        if (configKart.soyJugador)
        {
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.EfectoPowerup, 0);
        }

        m_VehicelCtl.tireFriction = friccionInicial;
        m_VehicelCtl.congelado = false;
        m_VehicelCtl.wheelUpdateRate = VehicleController.UpdateRate.OnUpdate;

        if (m_cochePhoton.bloqueDeHielo != null)
        {
            m_cochePhoton.bloqueDeHielo.GetComponent<EfectoDesaparecer>().enabled = true;
        }

        estadoActualVehiculo = EstadoVehiculo.normal;

    }

    /// <summary>
    /// Resets stats and counters first, so maxi and mini replace each other rather than stack. Maxi
    /// doubles the mass from pesoBase and mini halves it. CorutinaPocion is then started to end the
    /// effect.
    /// </summary>
    public void AplicarEfectoPocion(bool maxi)
    {
        ResetearEstadisticasVehiculoYContadores(false);
        if (maxi)
        {
            // An active shield is kept when growing by moving to maxiInvencible, so the shield's
            // end later returns the kart to maxi.
            if (estadoActualVehiculo == EstadoVehiculo.invencible)
            {
                EstadoActualVehiculo = EstadoVehiculo.maxiInvencible;
            }
            else
            {
                EstadoActualVehiculo = EstadoVehiculo.maxi;
            }

            configKart.piloto.estadoPilotoParaOwner = Piloto.EstadoPiloto.maxi;


            //Gestion estadisticas base coche 

            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.inicioMaxi);

            miRigidBody.mass = 2 * pesoBase;

            if (configKart.tPuntoCamaraiRDS)
            {
                configKart.tPuntoCamaraiRDS.localPosition = GameManager.instance.tOffsetPuntoiRDSMaxi.localPosition;
            }
        }
        else
        {
            EstadoActualVehiculo = EstadoVehiculo.mini;
            configKart.piloto.estadoPilotoParaOwner = Piloto.EstadoPiloto.mini;

            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.inicioMini);

            miRigidBody.mass = pesoBase * 0.5f;

        }

        if (bEsUnCocheDeLaIA)
        {
            configKart.ApagarObjetitosPowerups();
        }
        corutinaPocion = StartCoroutine(CorutinaPocion(maxi));
    }

    /// <summary>
    /// Swaps between the idle and boosted particle systems on player cars. AI cars and setups
    /// without particulasSinBuff do nothing here.
    /// </summary>
    public void ActivarParticulasTurbo(bool activar)
    {
        if (particulasSinBuff == null) return;

        if (bEsUnCocheDeLaIA)
        {
            return;
        }

        if (activar)
        {
            // The boosted particles are placed to suit the camera mode, with a nearer, higher
            // offset in first person.
            if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
            {
                (particulasConBuff).transform.localPosition = new Vector3(0, 0.94f, 1.03f);
            }
            else
            {
                (particulasConBuff).transform.localPosition = new Vector3(0, 0.605f, 1.262f);
            }

            particulasSinBuff.Stop();
            particulasConBuff.Play();
        }
        else
        {
            particulasSinBuff.Play();
            particulasConBuff.Stop();
        }
    }

    /// <summary>
    /// Starts a turbo unless the kart is frozen, amartillado or under a banana. It plays a clip
    /// chosen by the turbo source, raises stats through GestionarEstadisticasVehiculoPorPowerUps
    /// and turns on the particles. It then restarts FinTurbo, so a new turbo extends the old one
    /// instead of stacking timers.
    /// </summary>
    public void AplicarTurbo(Powerup.TipoPowerup tipo = Powerup.TipoPowerup.brirero, bool turboNegativo = false, bool turboSalida = false, bool turboRampa = false, float tiempoPropio = -1)
    {
        if (estadoActualVehiculo == EstadoVehiculo.congelado || estadoActualVehiculo == EstadoVehiculo.amartillado || corutinaRestaurarPlatano != null)
        {
            return;
        }



        if (turboSalida)
        {
            // Random.Range with int bounds excludes the upper bound, so the suffix is 1 or 2.
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "turboDerrapeEstandard0" + UnityEngine.Random.Range(1, 3), 1f, 0f, false, m_cochePhoton.soyJugador);
        }
        else if (turboRampa)
        {
            string audioTurboClip;
            if (ManagerSonidos.instance.randomSonido == -1)
            {
                audioTurboClip = "sonidoRampaTurbo0" + UnityEngine.Random.Range(1, 3);
            }
            else
            {
                // A randomSonido of 3 is mapped to clip 2, so only clips 1 and 2 are requested.
                audioTurboClip = "sonidoRampaTurbo0" + (ManagerSonidos.instance.randomSonido == 3 ? 2 : ManagerSonidos.instance.randomSonido);
            }
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, audioTurboClip, 1f, 0f, false, m_cochePhoton.soyJugador);
        }
        else
        {
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoTurbo0" + UnityEngine.Random.Range(1, 3), 1f, 0f, false, m_cochePhoton.soyJugador);
        }


        this.turboNegativo = turboNegativo;

        estoyEnTurbo = true;

        if (turboSalida)
        {
            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.inicioTurboSalida);

            StartCoroutine(HacerAnimacionTurbo());

            if (configKart.soyJugador)
            {
                GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Turbo, 2f);

            }
        }
        else
        {
            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.inicioTurbo, tipo);

            if (configKart.soyJugador)
            {
                GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Turbo);

            }
        }

        if (tipo == Powerup.TipoPowerup.brireropocionmaxi)
        {
            StartCoroutine(HacerAnimacionTurbo());


            // The maxi-potion turbo also adds a forward impulse, flattened onto the horizontal
            // plane so it never lifts or presses the kart. Its size is twice
            // DameFuerzaDeImpulso().
            miRigidBody.AddForce(Vector3.ProjectOnPlane(transform.forward, Vector3.up) * DameFuerzaDeImpulso() * 2, ForceMode.Impulse);
        }

        ActivarParticulasTurbo(true);

        // The previous timer is stopped so its end-of-turbo cleanup cannot cut the new turbo
        // short.
        if (corutinaTurbo != null) StopCoroutine(corutinaTurbo);

        corutinaTurbo = StartCoroutine(FinTurbo(tipo, tiempoPropio));


        SetParticulasIATurbo(true); // IA TURBO
    }

    /// <summary>
    /// Ends the turbo now and returns powerup handling to sinPowerup. The stats and particle revert
    /// runs only if a turbo was active, so repeated calls revert stats once.
    /// </summary>
    private void PararTurbo()
    {
        if (corutinaTurbo != null) StopCoroutine(corutinaTurbo);

        if (estoyEnTurbo == true)
        {
            estoyEnTurbo = false;
            SetParticulasIATurbo(false);
            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.finTurbo);

            turboNegativo = false;
            ActivarParticulasTurbo(false);

        }
        corutinaTurbo = null;

        estadoGestionPowerup = ColisionesCoche.GestionPowerup.sinPowerup;
    }

    // IA TURBO
    public void SetParticulasIATurbo(bool encendidas)
    {
        if (encendidas)
        {
            goTurbo.SetActive(true);
            configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.Play();
            configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.volume = 0f;
            aumentarAudioTurboParaFade = 1;
        }
        else
        {
            goTurbo.SetActive(false);
            aumentarAudioTurboParaFade = -1;
        }
    }

    // IA TURBO
    private void ComprobarHacerfadeAudioTurbo()
    {
        if (aumentarAudioTurboParaFade > 0)
        {
            configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.volume += Time.deltaTime * 1.5f;
            if (configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.volume >= 1f)
            {
                configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.volume = 1f;
                aumentarAudioTurboParaFade = 0;
            }
        }
        else if (aumentarAudioTurboParaFade < 0)
        {
            configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.volume -= Time.deltaTime * 1.5f;
            if (configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.volume <= 0f)
            {
                configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.volume = 0f;
                aumentarAudioTurboParaFade = 0;
                configKart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource.Stop();
            }
        }
    }

    /// <summary>
    /// Activates the shield unless a respawn is in progress. Any pending return to vulnerability is
    /// cancelled, so re-shielding restarts the countdown.
    /// </summary>
    public void AplicarEscudo(bool hagoSonidoDeActivarEscudo = true, Powerup.TipoPowerup tipo = Powerup.TipoPowerup.escudo)
    {
        if (respawnCor != null)
        {
            return;
        }
        if (cocheVisible != null)
        {
            StopCoroutine(cocheVisible);
        }
        if (hagoSonidoDeActivarEscudo)
        {
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "SonidoActivarEscudo", 1f, 0f, false, m_cochePhoton.soyJugador);
        }

        StartCoroutine(PonerCocheEnModoInvencible(tipo));
    }

    /// <summary>
    /// Makes the car invincible, or maxiInvencible if it is maxi. It also drops any bomb the car
    /// carries and moves its colliders to the invisible layer. The colour change runs for 10 s with
    /// a points turbo or escudoPocionmaxi, 7 s for martilloBrirero, and 6 s otherwise. After one
    /// frame it schedules PonerCocheVencible.
    /// </summary>
    IEnumerator PonerCocheEnModoInvencible(Powerup.TipoPowerup tipo)
    {
        if (estadoActualVehiculo == EstadoVehiculo.maxi)
        {
            estadoActualVehiculo = EstadoVehiculo.maxiInvencible;
        }
        else
        {
            estadoActualVehiculo = EstadoVehiculo.invencible;
        }

        if (corutinaSoyLaBomba != null)
        {
            StopCoroutine(corutinaSoyLaBomba);
            corutinaSoyLaBomba = null;
        }
        soyLaBomba = false;
        if (GOSoyLaBomba)
        {
            Destroy(GOSoyLaBomba);
        }

        for (int i = 0; i < m_cochePhoton.collidersCoche.Count; i++)
        {
            m_cochePhoton.collidersCoche[i].layer = GameManager.instance.numLayerCocheInvisible;
        }
        if (bEsUnCocheDeLaIA)
        {
            // AI cars keep their collision detector on its own layer so it still works while the
            // body is invisible to other cars.
            transform.Find("detectorColisiones(Clone)").gameObject.layer = LayerMask.NameToLayer("DetectorColisiones");
        }

        if (cambioMaterial != null) StopCoroutine(cambioMaterial);


        float tiempo;

        if (m_cochePhoton.estoyEnTurboDePuntos)
        {
            tiempo = 10f;
        }
        else
            if (tipo == Powerup.TipoPowerup.escudoPocionmaxi)
        {
            tiempo = 10f;
        }
        else if (tipo == Powerup.TipoPowerup.martilloBrirero)
        {
            tiempo = 7f;
        }
        else
        {
            tiempo = 6f;
        }

        cambioMaterial = StartCoroutine(CambiarMaterialesCocheEnRespawn(configKart.renderersCarroceria, configKart.renderersRuedas, tiempo, miMaterialeAntes, m_cochePhoton.materialRuedasAntes, false, m_cochePhoton.estoyEnTurboDePuntos));

        if (!bEsUnCocheDeLaIA)
        {//no es la ia
            configKart.RestaurarLayerCabezaPiloto();
        }


        yield return null;



        if (cocheVisible != null) StopCoroutine(cocheVisible);
        cocheVisible = StartCoroutine(PonerCocheVencible(tipo));

    }

    /// <summary>
    /// Reports whether any other synced car is within 4 units. It returns false as soon as any
    /// entry has no PhotonView, even if a later car would be near.
    /// </summary>
    private static bool TengoCochesCerca(Transform m_Transform)
    {

        foreach (int coche in PartidaSync.instance.datosCoches.Keys)
        {
            PhotonView cocheEnemigo = PartidaSync.instance.DameCochePhotonView(coche);

            if (cocheEnemigo == null)
            {
                PhotonView p = PartidaSync.instance.DameCochePhotonView(coche);
                //no esta el pj, seguramente offline
                return false;
            }
            GameObject go = cocheEnemigo.gameObject;

            if (go != m_Transform.gameObject && Vector3.Distance(go.transform.position, m_Transform.position) < 4f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Waits until the shield may end, then restores car layers and the normal or maxi state. With
    /// a points turbo it waits for that turbo to end. Otherwise it waits 6.2 s, or 10.2 s for
    /// escudoPocionmaxi. In both cases it keeps waiting while any car is within 4 units, so the car
    /// never becomes solid overlapping another.
    /// </summary>
    IEnumerator PonerCocheVencible(Powerup.TipoPowerup tipo)
    {
        float tiempo;
        if (tipo != Powerup.TipoPowerup.escudoPocionmaxi)
        {
            tiempo = 6;
        }
        else
        {
            tiempo = 10;
        }



        if (m_cochePhoton.estoyEnTurboDePuntos)
        {
            while (m_cochePhoton.estoyEnTurboDePuntos || TengoCochesCerca(transform))
            {
                yield return esperaPuntos;
            }
            if (corrutinaTurboDePuntos != null) StopCoroutine(corrutinaTurboDePuntos);

            // A zero-length colour call puts back the saved body and wheel materials after the
            // points turbo's look was stopped.
            StartCoroutine(CambiarMaterialesCocheEnRespawn(configKart.renderersCarroceria, configKart.renderersRuedas, 0f, miMaterialeAntes, m_cochePhoton.materialRuedasAntes, false, false));
        }
        else
        {
            yield return WaitsForCorutines.dameEspera(tiempo + 0.2f);
            while (TengoCochesCerca(transform))
            {
                yield return esperaPuntos;
            }
        }



        for (int i = 0; i < m_cochePhoton.collidersCoche.Count; i++)
        {
            m_cochePhoton.collidersCoche[i].layer = GameManager.instance.numLayerCoche;
        }
        if (bEsUnCocheDeLaIA)
        {
            transform.Find("detectorColisiones(Clone)").gameObject.layer = LayerMask.NameToLayer("DetectorColisiones");
        }


        if (!bEsUnCocheDeLaIA)
        {
            configKart.RestaurarLayerCabezaPiloto();
        }
        cambioMaterial = null;
        cocheVisible = null;


        if (estadoActualVehiculo == EstadoVehiculo.maxiInvencible)
        {
            estadoActualVehiculo = EstadoVehiculo.maxi;
        }
        else
        {
            estadoActualVehiculo = EstadoVehiculo.normal;
        }
    }

    /// <summary>
    /// Waits the duration for the turbo type (esperaT2 for mini potions, esperaT3 for maxi,
    /// esperaT1 otherwise, or tiempoPropio when given). It then reverts the turbo the same way
    /// PararTurbo does.
    /// </summary>
    IEnumerator FinTurbo(Powerup.TipoPowerup tipo, float tiempoPropio = -1)
    {
        WaitForSeconds espera = esperaT1;

        if (Powerup.PowerupDelTipoPocionMini(tipo))
        {//mini
            espera = esperaT2;
        }
        else if (Powerup.PowerupDelTipoPocionMaxi(tipo))
        {//maxi
            espera = esperaT3;
        }

        // -1 is the "no custom duration" value; any other value, including 0, replaces the type's
        // wait.
        if (tiempoPropio != -1)
        {
            espera = WaitsForCorutines.dameEspera(tiempoPropio);
        }

        yield return espera;

        if (estoyEnTurbo == true)
        {
            estoyEnTurbo = false;
            SetParticulasIATurbo(false);
            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.finTurbo);
            turboNegativo = false;
            ActivarParticulasTurbo(false);

        }
        corutinaTurbo = null;

        estadoGestionPowerup = ColisionesCoche.GestionPowerup.sinPowerup;
    }



    /// <summary>
    /// Like PararTurbo, but leaves estadoGestionPowerup as it is.
    /// </summary>
    private void QuitarTurboInmediatamente()
    {
        if (corutinaTurbo != null) StopCoroutine(corutinaTurbo);

        corutinaTurbo = null;


        if (estoyEnTurbo == true)
        {
            estoyEnTurbo = false;
            SetParticulasIATurbo(false);
            GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.finTurbo);
            turboNegativo = false;
            ActivarParticulasTurbo(false);

        }
    }

    #endregion

    /// <summary>
    /// Recomputes top speed and drive force each call from the base values plus the fractional
    /// modifiers and the slipstream additions. Nothing happens before the start flag is set or
    /// without a controller.
    /// </summary>
    private void CalcularPotenciaYMaxVelocidadDelCoche()
    {
        if (m_VehicelCtl == null || !startListo) return;

        //mirar si estoy en la ayuda inicial: 
        modificadorAyudaInicial = 0;
        // Below 5 units/s a launch aid of 3 is added to the force multiplier. For example, base
        // 1000 with turbo 0.5 gives 1000 + 1000·(0.5+3) = 4500.
        if (potenciaBase > 0)
        {
            if (miRigidBody.velocity.magnitude < 5f)
            {
                modificadorAyudaInicial = 3;
            }
        }
        if (modificadorAyudaInicial == 3 && miRigidBody.velocity.magnitude >= 5f)
        {
            modificadorAyudaInicial = 0;
        }

        if (miRigidBody.velocity.magnitude > 8f && modificadorAyudaInicial == 3)
        {
            Debug.LogError("modificadorAyudaInicial no deberia estar Activo");
        }

        //modificadorTurbo//
        if ((!estoyEnTurbo && modificadorTurbo > 0) && corrutinaFinTurbo == null)
        {
            Debug.LogError("modificadorTurbo no deberia estar Activo");
        }

        float modificadorUsado = modificadorTurbo;

        // A negative potion modifier (mini) cuts the turbo share to a fifth and removes the launch
        // aid. For example, pocion -0.3 with turbo 0.5 uses 0.1, so speed becomes base·(1−0.2).
        if (modificadorPocion < 0)
        {
            modificadorUsado /= 5;
            modificadorAyudaInicial = 0;
        }


        if (bEsUnCocheDeLaIA)
        {
            m_VehicelCtl.maxSpeedForward = (velocidadMaximaBase + (velocidadMaximaBase * (modificadorPocion + modificadorUsado)) + sumadorMaxSpeedRebufo);
            m_VehicelCtl.maxDriveForce = potenciaBase + (potenciaBase * (modificadorPocion + modificadorUsado + modificadorAyudaInicial)) + sumadorMaxDriveForceRebufo;
        }
        else
        {
            // For player cars the base is taken from the controller's velocidadTotal and
            // motorTotal every call rather than from the stored base fields.
            velocidadMaximaBase = configKart.m_VehicelCtl.velocidadTotal;

            m_VehicelCtl.maxSpeedForward = configKart.m_VehicelCtl.velocidadTotal + (configKart.m_VehicelCtl.velocidadTotal * (modificadorPocion + modificadorUsado)) + sumadorMaxSpeedRebufo;
            m_VehicelCtl.maxDriveForce = configKart.m_VehicelCtl.motorTotal + (configKart.m_VehicelCtl.motorTotal * (modificadorPocion + modificadorUsado + modificadorAyudaInicial)) + sumadorMaxDriveForceRebufo;
            if (m_VehicelCtl.pisandoCespedoTierra)
            {
                // Force is multiplied tenfold on grass or dirt, applied after the modifiers, while
                // top speed is unchanged.
                m_VehicelCtl.maxDriveForce *= 10;
            }
        }

        //ajustar a la ia
        if (bEsUnCocheDeLaIA)
        {
            // AI pace is scaled by race position: the leader runs at 0.9 and cars below fifth at
            // 1.1, applied to both speed and force.
            int posicion = m_carControllerAI.racePosition;
            float ajustarAIAPosicion = 1f;

            if (posicion == 1)
            {
                ajustarAIAPosicion = 0.9f; //ritmo mas lento para no escaparse mucho
            }
            else if (posicion > 5)
            {
                ajustarAIAPosicion = 1.1f; //si es diez o cerca de diez, ritmo mas rapido
            }

            m_VehicelCtl.maxSpeedForward *= ajustarAIAPosicion;
            m_VehicelCtl.maxDriveForce *= ajustarAIAPosicion;
        }

    }
}
