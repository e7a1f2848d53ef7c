/*
 * Handles a kart's physical contacts and the choice of power-ups for AI karts. OnCollisionEnter
 * sorts each new hit by race state, layer and tag. Kart-to-kart hits are resolved directly against
 * another ColisionesCoche or reported over the network through CochePhoton and PartidaSync, and
 * the mini and maxi states hand over aim buffs or push the other kart. Water hits start a splash,
 * a sound and a respawn, and other solid hits can start RecolocarDespuesDeGolpeConObjetos, which
 * turns the kart toward a waypoint ahead. OnCollisionStay and ChoqueOnline lead into
 * FrenarPorCoquePorDetras, which brakes and slows a kart in a rear hit; coroutine handles kept in
 * fields stop a second recovery from starting while one runs.
 */
using UnityEngine;
using EVP;
using IRDS.AI;
using Rewired;
using System.Collections;
using UnityEngine.UI;
using static GameManager;
using static dragIA;
using TMPro;

public partial class ColisionesCoche : MonoBehaviour
{
    /// <summary>
    /// Unity calls this once for each new contact. The branches are tested in order: kart layers
    /// first, then the water tag, which always returns, then a catch-all for anything that is not
    /// ground, kart, power-up, obstacle, ramp or kerb, and last, obstacle-layer hits for the
    /// player. A kart hit skips both later branches because their layer tests exclude kart layers.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        //Este if hasta el final es para que no haya choques de salida, estando en la salida.
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera )
        {
            return;
        }

        // The relative speed is stored before any branch so that RecolocarDespuesDeGolpeConObjetos
        // can read it afterwards to choose the turn speed and the strength of the feedback.
        velocidadCocheGolpe = collision.relativeVelocity.magnitude;
        // The first real collision releases every rigidbody constraint. The flag makes sure this
        // happens only once and is not repeated on each contact.
        if (tengoRotacionesEnRigidCongeladas)
        {
            miRigidBody.constraints = RigidbodyConstraints.None;
            tengoRotacionesEnRigidCongeladas = false;
        }

        //SI HAS CHOCADO CON OTRO COCHE!!!!!
        if (collision.collider.gameObject.layer == cocheLayer ||
            collision.collider.gameObject.layer == cocheFantasmaLayer)
        {
            // CochePhoton is read from the hit transform, while ColisionesCoche is read from its
            // root. The hammer check therefore returns before any push or buff exchange takes
            // place.
            CochePhoton cochePhoton = collision.transform.GetComponent<CochePhoton>();
            if (cochePhoton.estadoCocheActual == EstadoVehiculo.amartillado)//Si le están atacando con el martillo y estamos en medio, no llega la colisión y el tio no se queda tiritando
            {
                return;
            }

            // A ColisionesCoche on the other root marks a kart simulated on this machine, which is
            // handled by a direct call. When it is absent the kart is networked, and the hit is
            // sent as a message instead.
            ColisionesCoche otherColisionesCoche = collision.transform.root.GetComponent<ColisionesCoche>();
            //Si los dos son de la IA, los choques son como normal
            if (otherColisionesCoche)
            {
                if (otherColisionesCoche.estadoActualVehiculo == EstadoVehiculo.normal)
                {
                    Rigidbody otherRB = collision.transform.root.GetComponent<Rigidbody>();
                    // Both velocities and both positions are passed only while the other kart is
                    // in its normal state. A mini, maxi or other special state skips this
                    // exchange.
                    ColisionConOtro(miRigidBody.velocity, otherRB.velocity, otherColisionesCoche, otherColisionesCoche.transform.position, transform.position, configKart.soyJugador );
                }
            }
            else
            {
                if (cochePhoton.estadoCocheActual == EstadoVehiculo.normal)
                {                   
                    // The impact velocity and time are kept in fields in the same frame as the
                    // report. The report goes to the owner of the other kart, found by the ownerId
                    // of its photonView.
                    ultimaVelocidadAlChocarConCocheOnline = miRigidBody.velocity;
                    tiempoDeChoqueConUltimoCocheOnline = Time.time;
                    m_cochePhoton.EnviarInformarDeChoqueOnline(PhotonPlayer.Find(cochePhoton.photonView.ownerId), cochePhoton.photonView.viewID,miRigidBody.velocity);
                    if (configKart.soyJugador)
                    {
                        // This presses the player's kart down into the ground. With
                        // ForceMode.Impulse the change in velocity is 2000 divided by the
                        // rigidbody mass, so a mass of 200 loses 10 units of upward speed.
                        miRigidBody.AddForce(Vector3.down * 2000, ForceMode.Impulse);
                    }
                }
            }
            
            //Mini 

            if (estadoActualVehiculo == EstadoVehiculo.mini)
            {

                // A mini kart that touches another kart counts as a crash for the player's
                // missions, and the lap's no-crash flag is cleared.
                if (configKart.soyJugador)
                {
                    GameManager.instance.misionChoqueConCoche = true;
                    GameManager.instance.sinChocarEnVuelta = false;
                    metrosRecorridosMarchaAtras = 0f;
                } 

                if (otherColisionesCoche)
                {
                    // The buff goes over to the other kart: its ActualizarBuffPorPunteria receives
                    // this kart's position and true, this kart's own call receives Vector3.zero
                    // and false, and then AplicarMartillo(false, false) runs.
                    if (otherColisionesCoche.estadoActualVehiculo == EstadoVehiculo.normal || EstadoActualVehiculo == EstadoVehiculo.maxi)
                    {
                        otherColisionesCoche.ActualizarBuffPorPunteria(transform.position, true, RadioManager.EventoRadio.Ninguno, m_cochePhoton.soyJugador, PartidaSync.instance.DameNickPiloto(otherColisionesCoche.GetComponent<PhotonView>().viewID));
                        ActualizarBuffPorPunteria(Vector3.zero,false, RadioManager.EventoRadio.Ninguno, false,null);
                        AplicarMartillo(false, false);
                    }
                }
                else
                {
                    CochePhoton otherKartPhoton = collision.transform.root.GetComponent<CochePhoton>();
                    if (otherKartPhoton.estadoCocheActual == EstadoVehiculo.normal || EstadoActualVehiculo == EstadoVehiculo.maxi)
                    {
                        // For a networked kart the same exchange goes through PartidaSync with
                        // false as the last argument. The maxi branch below sends true, so the two
                        // cases can be told apart.
                        PartidaSync.instance.EnviarConocerColisiones(m_cochePhoton.photonView.viewID, otherKartPhoton.photonView.viewID, false);
                        ActualizarBuffPorPunteria(Vector3.zero, false, RadioManager.EventoRadio.Ninguno, false,null);
                        AplicarMartillo(false, false);
                    }
                }
            }

            //Maxi

            else if (estadoActualVehiculo == EstadoVehiculo.maxi)
            {

                if (otherColisionesCoche)
                {
                    if (otherColisionesCoche.estadoActualVehiculo == EstadoVehiculo.normal || otherColisionesCoche.estadoActualVehiculo == EstadoVehiculo.mini || EstadoActualVehiculo == EstadoVehiculo.maxi)
                    {
                        // The other rigidbody is pushed away along the line between the two
                        // centres. For example, another kart 3 m ahead along x gets an impulse of
                        // (20000, 0, 0).
                        collision.transform.root.GetComponent<Rigidbody>().AddForce((collision.transform.position - transform.position).normalized * 20000, ForceMode.Impulse);

                        if (configKart.soyJugador)
                        {
                            GameManager.instance.misionEmpujoPorSerGrande = true;
                            GameManager.instance.ForceFeedback(ForceFeedbackCase.GolpeLeve);
                        }

                        // This limits the buff refresh to at most once per second for local karts.
                        // With hits at 10.0 s and 10.5 s only the first refreshes, and a hit at
                        // 11.2 s refreshes again.
                        if (Time.time - tiempoRayitoMaxi > 1f)
                        {
                            ActualizarBuffPorPunteria(transform.position, true, RadioManager.EventoRadio.Ninguno, m_cochePhoton.soyJugador, PartidaSync.instance.DameNickPiloto(m_cochePhoton.photonView.viewID));
                            tiempoRayitoMaxi = Time.time;
                        }
                    }
                }
                else
                {
                    CochePhoton otherKartPhoton = collision.transform.root.GetComponent<CochePhoton>();
                    if (otherKartPhoton.estadoCocheActual == EstadoVehiculo.normal || otherKartPhoton.estadoCocheActual == EstadoVehiculo.mini || EstadoActualVehiculo == EstadoVehiculo.maxi)
                    {
                        // The networked maxi hit is only reported. No local force is applied to
                        // the other kart here.
                        PartidaSync.instance.EnviarConocerColisiones(m_cochePhoton.photonView.viewID, otherKartPhoton.photonView.viewID, true);

                        if (configKart.soyJugador)
                        {
                            GameManager.instance.misionEmpujoPorSerGrande = true;
                            GameManager.instance.ForceFeedback(ForceFeedbackCase.GolpeLeve);
                        }

                        // Networked karts use a shorter 0.7 s spacing, so a hit at 10.0 s followed
                        // by one at 10.8 s refreshes both times.
                        if (Time.time - tiempoRayitoMaxi > 0.7f)
                        {
                            ActualizarBuffPorPunteria(transform.position, true, RadioManager.EventoRadio.Ninguno, m_cochePhoton.soyJugador, PartidaSync.instance.DameNickPiloto(m_cochePhoton.photonView.viewID));
                            tiempoRayitoMaxi = Time.time;
                        }
                    }
                }
            }

            //Normal
            else
            {
                // In the normal state a kart hit only updates the player's mission and lap flags
                // and the feedback. MeHanChocado is set to 0.5.
                if (configKart.soyJugador)
                {
                    GameManager.instance.misionChoqueConCoche = true;
                    metrosRecorridosMarchaAtras = 0f;
                    GameManager.instance.sinChocarEnVuelta = false;
                    GameManager.instance.ForceFeedback(ForceFeedbackCase.GolpeLeve);
                    MeHanChocado = 0.5f;
                }
            }

            ContactPoint contact = collision.contacts[0];
            Vector3 distanciaDelContacto = contact.point;
            distanciaDelContacto.y = transform.position.y;
        }


        else if (collision.transform.tag == "agua")//Si se choca con el agua
        {
            // The flag is cleared before anything else, so later contacts with the water do not
            // replay the splash. This method never sets the flag back to true.
            if (reproducirParticulasAgua)
            {
               
                reproducirParticulasAgua = false;
                // The default channel is stopped first so that the splash clip does not overlap
                // whatever that channel was playing.
                if (m_cochePhoton.canalDefault.isPlaying)
                {
                    m_cochePhoton.canalDefault.Stop();
                }

                // Random.Range with integers excludes the upper bound, so the suffix added to the
                // clip name is 1, 2 or 3.
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "SonidoCocheHaCaidoAlAgua" + UnityEngine.Random.Range(1, 4), 1f, 0f, false, m_cochePhoton.soyJugador);
                // The splash particles are rotated -90 degrees about the world x axis before they
                // play, whatever the kart's own orientation is.
                particulasSplashAgua.transform.eulerAngles = Vector3.right * -90;
                particulasSplashAgua.Play();
                // Only in an online race is the splash sent to the other players, through the
                // kart's photonView.
                if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
                {
                    m_cochePhoton.EnviarParticulasAgua(m_cochePhoton.photonView.viewID);
                }
                AplicarRadio(RadioManager.EventoRadio.CaeAgua);

                // The water counter goes up once for each splash, because the flag above blocks
                // repeated contacts.
                GameManager.instance.misionHaCaidoAlAgua++;
                if (EstadoActualVehiculo != EstadoVehiculo.respawn && configKart.soyJugador)
                {
                    GameManager.instance.ForceFeedback(ForceFeedbackCase.Agua, 1f);
                }
                // The respawn is requested with a two-second delay. The return after this block
                // keeps water hits out of the obstacle handling below.
                HacerRespawnEnNSegundosSiEsNecesario(2f);
            }
            return;
        }
        //El resto de colisiones, que son con instanciados, lo que sea
        if (collision.collider.gameObject.layer != suelolayer && collision.collider.gameObject.layer != cocheLayer && collision.collider.gameObject.layer != cocheFantasmaLayer
            && collision.collider.gameObject.layer != powerUpLayer && collision.collider.gameObject.layer != obstacleLayer && 
            collision.collider.CompareTag(rampast) == false && collision.collider.CompareTag(pianost) == false)
        {

            // tiempoDelUltimoChoque is only updated for solid hits. Invincible karts and colliders
            // carrying any of the listed tags do not move it.
            if (collision.collider.gameObject.layer != cocheInvencibleLayer &&
            collision.collider.CompareTag("agua") == false &&
            collision.collider.CompareTag("ObstaculoLigero") == false &&
            collision.collider.CompareTag("PowerUp") == false &&
            collision.collider.CompareTag("TurboDePuntos") == false &&
            collision.collider.CompareTag("Pollo") == false &&
            collision.collider.CompareTag("obstacle") == false &&
            collision.collider.CompareTag("ObjetoDinamico") == false &&
            collision.collider.CompareTag("Boomerang") == false
            ) {
                tiempoDelUltimoChoque = Time.time;
            }

            // Any catch-all hit sets the AI modifier back to normal and cancels an active drift
            // before recovery is considered.
            if (bEsUnCocheDeLaIA)
            {
                modificadorIA = ModificadorIA.Normal;
            }
            if (derrapeActivado)
            {
                DesactivarDerrape(false);
            }

            
            // The recovery turn starts only for the player outside online races, when the kart is
            // not frozen, the race is not over, the collider has none of the listed tags, and no
            // recovery is running. The coroutine sets its own handle back to null when it ends,
            // and that is what allows the next one to start.
            if (configKart.soyJugador && Config.modoDeJuego != Config.ModosDeJuego.carreraOnline && estadoActualVehiculo != EstadoVehiculo.congelado &&
                collision.gameObject.tag != pianost &&
                collision.gameObject.tag != "TurboDePuntos" &&
                collision.gameObject.tag != "ObjetoDinamico" &&
                collision.gameObject.tag != "obstacle" &&
                collision.gameObject.tag != "PowerUp" &&
                collision.gameObject.tag != "Pollo" &&
                recolocarDespuesDelGolpeCorutina==null &&
                !finCarrera         //<-para que cuando termine la acabe quedando tirao
                
                && recolocarDespuesDelGolpeCorutina == null)
            {
                
                recolocarDespuesDelGolpeCorutina = StartCoroutine(RecolocarDespuesDeGolpeConObjetos(collision));
            }

            // The layer names are looked up by string on each hit. NameToLayer returns -1 for an
            // unknown name, and no collider layer matches -1.
            if (configKart.soyJugador && collision.collider.gameObject.layer != LayerMask.NameToLayer("powerups") && collision.collider.gameObject.layer != LayerMask.NameToLayer("gallina"))
            {
                GameManager.instance.misionChoqueConObstaculo = true;
                metrosRecorridosMarchaAtras = 0f;
                GameManager.instance.sinChocarEnVuelta = false;
                metrosRecorridosMarchaAtras = 0f;
                GameManager.instance.ForceFeedback(ForceFeedbackCase.GolpeLeve);
            }
        }

        else if (configKart.soyJugador &&  collision.collider.gameObject.layer == obstacleLayer)
        {
            // Player hits on the obstacle layer use the same tag filter for the timestamp, then
            // set the obstacle mission flag and clear the lap's no-crash flag.
            if (collision.collider.gameObject.layer != cocheInvencibleLayer &&
            collision.collider.CompareTag("agua") == false &&
            collision.collider.CompareTag("ObstaculoLigero") == false &&
            collision.collider.CompareTag("PowerUp") == false &&
            collision.collider.CompareTag("TurboDePuntos") == false &&
            collision.collider.CompareTag("Pollo") == false &&
            collision.collider.CompareTag("obstacle") == false &&
            collision.collider.CompareTag("ObjetoDinamico") == false &&
            collision.collider.CompareTag("Boomerang") == false
            )
            {
                tiempoDelUltimoChoque = Time.time;
            }

            GameManager.instance.misionChoqueConObstaculo = true;
            GameManager.instance.sinChocarEnVuelta = false;
            metrosRecorridosMarchaAtras = 0f;
            GameManager.instance.ForceFeedback(ForceFeedbackCase.GolpeLeve);
        }
    }

    //Con este coche en la red (maxi o no)
    public void ChoqueOnline(CochePhoton photonOtroCoche, bool maxi)
    {
        // The log line appears only when Debugs.logs is set.
        if (Debugs.logs)
        {
            Debug.Log("Choque Online!!");
        }
        // Without maxi, this kart gets a buff aimed from the other kart's position, named with
        // that kart's pilot. With maxi, this kart is pushed away with an impulse of 20000 and then
        // braked.
        if (!maxi)
        {
            ActualizarBuffPorPunteria(photonOtroCoche.transform.position, true, RadioManager.EventoRadio.Ninguno, m_cochePhoton.soyJugador, PartidaSync.instance.DameNickPiloto(photonOtroCoche.photonView.viewID));
        }
        else
        {
            miRigidBody.AddForce((transform.position - photonOtroCoche.transform.position).normalized * 20000, ForceMode.Impulse);
            // A null collision makes FrenarPorCoquePorDetras use the last argument instead of
            // contact angles. The value is true when the other kart's posicion is lower, for
            // example 2 against this kart's 4.
            FrenarPorCoquePorDetras(null, photonOtroCoche.esDeFantasma, photonOtroCoche.posicion < m_cochePhoton.posicion);
        }
    }

    /// <summary>
    /// Decides whether this kart struck another from behind, and if so brakes it and cuts its
    /// speed. With a collision, the contact point must lie within 40° of this kart's forward
    /// direction, the speed must exceed 5, and the other kart must lie within 45°; AI karts skip
    /// the last test by setting the angle to 0. For example, a contact 30° off forward at speed 8
    /// counts as a rear hit.
    /// </summary>
    void FrenarPorCoquePorDetras(Collision collision,bool maximoCastigo = false , bool estoyPorDetras = false)
    {
        bool choqueCocheDetras = false;
        //Choque por detras
        if (collision != null)
        {
            ContactPoint contact = collision.contacts[0];
            Vector3 distanciaDelContacto = contact.point;
            Vector3 posicionOtroCoche = collision.transform.position;

            // Both points are flattened to this kart's height, so the angles measure only the
            // horizontal direction and ignore slopes.
            distanciaDelContacto.y = transform.position.y;
            posicionOtroCoche.y = transform.position.y;

            float angleDelContacto = Vector3.Angle(distanciaDelContacto - transform.position, transform.forward);
            float angleDelOtroCoche = Vector3.Angle(posicionOtroCoche - transform.position, transform.forward);
            if (bEsUnCocheDeLaIA)
            {
                angleDelOtroCoche = 0f;
            }


            if (angleDelContacto < 40 && miRigidBody.velocity.magnitude > 5f && angleDelOtroCoche < 45)
            {
                choqueCocheDetras = true;
            }
        }
        else
        {
            choqueCocheDetras = estoyPorDetras;
        }

        if (choqueCocheDetras)
        {
            // The sound plays when the counter reaches 0, and then 60 more rear-hit calls must
            // pass before it plays again. Since OnCollisionStay runs once per physics step, that
            // is 1.2 s with Unity's default 0.02 s fixed step.
            if (ticksSinSonidosDeChoque == 0)
            {
                if (_aSGolpeTrasero)
                {
                    ManagerSonidos.instance.reproduceSonidoEnAudioSource(_aSGolpeTrasero, "SonidoGolpearCochePorDetras", 1f, 0f, false, m_cochePhoton.soyJugador);
                }
                ticksSinSonidosDeChoque = 60;//El tiempo de veces entre sonidos de choques 
            }
            else
            {
                ticksSinSonidosDeChoque--;
            }

            // Outside the mini and maxi states, any pending restore is stopped and restarted. The
            // one-second penalty of -9000 and full brake therefore always counts from the latest
            // rear hit.
            if (estadoActualVehiculo != EstadoVehiculo.mini && estadoActualVehiculo != EstadoVehiculo.maxi && estadoActualVehiculo != EstadoVehiculo.maxiInvencible)//PARA QUE NO PIERDA PUNTERÍA EN ESTOS ESTADOS
            {

                if (corrutinaQuitarPotencia != null)
                {
                    StopCoroutine(corrutinaQuitarPotencia);
                }
                modificadorPocion = -9000;
                
                //No que no pueda correr, sino que, como mucho, yendo muy rapido que se vaya de lado y reciba muchos golpes
                configKart.m_VehicelCtl.brakeInput = 1f;

                corrutinaQuitarPotencia = StartCoroutine(quitarDecrementoPotencia());
                dañosPorChoque = 1;
               
               
            }

            
            // The speed is halved when maximoCastigo is set or when the kart last cached in
            // cochePhotonQueChoco belongs to the player. Otherwise it keeps 80%. dañosPorChoque is
            // overwritten here, so a mild hit ends at 0.5 even after the 1 set above.
            if (maximoCastigo || (cochePhotonQueChoco && cochePhotonQueChoco.soyJugador))
            {
                miRigidBody.velocity *= 0.5f;
                dañosPorChoque = 1f;
            }
            else
            {
                miRigidBody.velocity *= 0.8f;
                dañosPorChoque = 0.5f;
            }
           
        }
    }

    /// <summary>
    /// Waits one second and then sets modificadorPocion back to 0, unless the kart has meanwhile
    /// become mini or maxi. The handle is cleared so that FrenarPorCoquePorDetras knows no restore
    /// is pending.
    /// </summary>
    IEnumerator quitarDecrementoPotencia()
    {
        yield return WaitsForCorutines.dameEspera(1f);
        if (estadoActualVehiculo != EstadoVehiculo.mini && estadoActualVehiculo != EstadoVehiculo.maxi && estadoActualVehiculo != EstadoVehiculo.maxiInvencible)//PARA QUE NO PIERDA PUNTERÍA EN ESTOS ESTADOS
        {
            modificadorPocion = 0;
        }

        corrutinaQuitarPotencia = null;
    }

    /// <summary>
    /// Runs on every physics step while contact lasts, except for maxi karts. It caches the other
    /// kart's CochePhoton, which FrenarPorCoquePorDetras reads, and fetches it again only when a
    /// different transform is touching.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        if (estadoActualVehiculo != EstadoVehiculo.maxi)
        {
            if (collision.collider.gameObject.layer == LayerMask.NameToLayer("coche"))
            {
                if (cochePhotonQueChoco == null || cochePhotonQueChoco.transform == null || cochePhotonQueChoco.transform != collision.transform)
                {
                    cochePhotonQueChoco = collision.transform.GetComponent<CochePhoton>();
                }
                // Only AI karts go on to the rear-hit check here. Player karts get it through
                // ChoqueOnline instead.
                if (bEsUnCocheDeLaIA)
                {

                    if (GameManager.instance.GetTiempoCarrera() < 10f)
                    {
                        // Because && binds tighter than ||, this skips a hammered AI kart, or any
                        // kart that is mini or frozen, whether or not it is AI.
                        if (cochePhotonQueChoco.esDeIA && cochePhotonQueChoco.estadoCocheActual == EstadoVehiculo.amartillado ||
                            cochePhotonQueChoco.estadoCocheActual == EstadoVehiculo.mini ||
                            cochePhotonQueChoco.estadoCocheActual == EstadoVehiculo.congelado)
                        {
                            return;
                        }

                        FrenarPorCoquePorDetras(collision);
                    }
                    else
                    {

                        if (cochePhotonQueChoco.esDeIA && cochePhotonQueChoco.estadoCocheActual == EstadoVehiculo.amartillado ||
                            cochePhotonQueChoco.estadoCocheActual == EstadoVehiculo.mini ||
                            cochePhotonQueChoco.estadoCocheActual == EstadoVehiculo.congelado)
                        {
                            return;
                        }
                        FrenarPorCoquePorDetras(collision);
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the espera7 wait, the side-hit animator flag and the shared recovery direction are
    /// cleared.
    /// </summary>
    IEnumerator FinGolpeDerAnimcion()
    {
        yield return espera7;
        m_Animator.SetBool("GolpeDer", false);
        m_cochePhoton.forwardAPuntoRecolocarTrasGolpe = Vector3.zero;
    }


    /// <summary>
    /// Turns the kart toward the track after a hit. The current waypoint comes from
    /// IRDSNavigateTWaypoints when the kart has one, or otherwise from the PartidaSync entry keyed
    /// by this photonView's viewID. A first target is taken 5 waypoints ahead, or 10 when those two
    /// are under 6 m apart, and a second target 15 ahead, or 28.
    /// </summary>
    IEnumerator RecolocarDespuesDeGolpeConObjetos(Collision col)
    {

      
        PartidaSync.DatosOnlineKart datosOnlineKart = PartidaSync.instance.datosCoches[m_PhotonView.viewID];
        int CURRENT_WAYPOINT = 0;
        if (!iRDSNavigateTWaypoints)
        {
            iRDSNavigateTWaypoints = transform.GetComponent<IRDSNavigateTWaypoints>();
        }
        if (!iRDSNavigateTWaypoints)
        {
            CURRENT_WAYPOINT = datosOnlineKart.waypointActual;
        }
        else
        {
            CURRENT_WAYPOINT = iRDSNavigateTWaypoints.currentWaypointS;
        }

        
        Transform nextWaypoint;
        Transform nextWaypoint2;
        if (GameManager.instance.waypointsTotales.Length>0)
        {
            // Indices wrap modulo Length - 1. With 100 waypoints and a current index of 97, the
            // first target is (97 + 5) % 99 = 3.
            nextWaypoint = GameManager.instance.waypointsTotales[(CURRENT_WAYPOINT + 5) % (GameManager.instance.waypointsTotales.Length - 1)];

            Transform waypointActual = GameManager.instance.waypointsTotales[(CURRENT_WAYPOINT) % (GameManager.instance.waypointsTotales.Length - 1)];

            float distAux = (nextWaypoint.position - waypointActual.position).magnitude;
            if (distAux < 6f)
            {
                nextWaypoint = GameManager.instance.waypointsTotales[(CURRENT_WAYPOINT + 10) % (GameManager.instance.waypointsTotales.Length - 1)];
            }

            int pos = 15;
            if (distAux < 6)
            {
                pos = 28;
            }
            nextWaypoint2 = GameManager.instance.waypointsTotales[(CURRENT_WAYPOINT + pos) % (GameManager.instance.waypointsTotales.Length - 1)];
        }
        else
        {
            nextWaypoint = transform;
            nextWaypoint2 = transform;
        }

        Vector3 toNextWaypoint = nextWaypoint.position - transform.position;
        Vector3 toNextWaypoint2 = nextWaypoint2.position - transform.position;

        // When both targets lie within 30° of each other as seen from the kart, it aims at the
        // farther one, which gives a steadier heading on straights.
        if (Vector3.Angle(nextWaypoint.position - transform.position, nextWaypoint2.position - transform.position) < 30)
        {
            toNextWaypoint = toNextWaypoint2;
        }
        Quaternion target = Quaternion.LookRotation(toNextWaypoint, transform.up);

        Quaternion inicioQ = transform.rotation;
        // The turn happens only when the relative speed at impact was above 1. Above 15 the player
        // also gets a sound and strong feedback and loses turbo at once; otherwise the feedback is
        // light.
        if (velocidadCocheGolpe > 1)
        {
            if (velocidadCocheGolpe > 15f)
            {
                //Tactil ->  golpeFuerte ---> Sonido
                if (m_cochePhoton.soyJugador)
                {
                    ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "SonidoGolpeRecolocar", 1f, 0f, true, m_cochePhoton.soyJugador);
                    GameManager.instance.ForceFeedback(ForceFeedbackCase.GolpeFuerte, 1f);
                    QuitarTurboInmediatamente();
                }
            }
            else
            {
                //Tactil -> golpeLeve --->Sonido
                if (configKart.soyJugador)
                {
                    GameManager.instance.ForceFeedback(ForceFeedbackCase.GolpeLeve, 1f);
                }
            }

            // Speeds under 10 are raised to 15 before the turn rate is worked out. So 3 gives
            // fuerza = 15 / 4.2 ≈ 3.57, 12 gives ≈ 2.86, and anything from 16.8 up is clamped to
            // 4.
            if (velocidadCocheGolpe < 10)
            {
                velocidadCocheGolpe = 15;
            }

            float fuerza = velocidadCocheGolpe / 4.2f;
            fuerza = Mathf.Clamp(fuerza, 0f, 4f);

            // The target direction is shared through CochePhoton for the length of the turn and
            // set back to zero once it ends.
            m_cochePhoton.forwardAPuntoRecolocarTrasGolpe = (target * transform.forward);

            Transform antimareoPadre = null;
            Quaternion rotacionInicialAntimareoPadre = Quaternion.identity;
            // For the player in first person with the teleport effect, the parent of tZonaDeJuego
            // is put back to its starting rotation every frame, so it does not turn with the kart.
            if (bEsUnCocheDeLaIA == false)
            {
                if (Config.efectoTeleport && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
                {
                    antimareoPadre = GameManager.instance.tZonaDeJuego.parent;
                    if (antimareoPadre != null)
                    {
                        rotacionInicialAntimareoPadre = antimareoPadre.rotation;
                    }
                }
            }
            m_cochePhoton.sufriendoRecolocarPorGolpe = true;
            if (grassCorrectoCor != null)
            {
                StopCoroutine(grassCorrectoCor);
            }
            // CambiarGrass is restarted so that its one-second recolocandoDeGolpe window counts
            // from this hit.
            grassCorrectoCor = StartCoroutine(CambiarGrass());
            float t = 0f;
            // The loop stops once t reaches 0.6, so the kart covers only about 60% of the turn
            // toward the target. With fuerza 3.57 that takes about 0.6 / 3.57 ≈ 0.17 s.
            while (t < 0.6f)
            {
                t += fuerza * Time.deltaTime;
                if (t > 1f)
                {
                    t = 1f;
                }
                transform.rotation = Quaternion.Lerp(inicioQ, target, t);
                if (antimareoPadre != null)
                {
                    antimareoPadre.rotation = rotacionInicialAntimareoPadre;
                }
                yield return null;
            }
            m_cochePhoton.sufriendoRecolocarPorGolpe = false;
            m_Animator.SetBool("GolpeDer", false);
            m_cochePhoton.forwardAPuntoRecolocarTrasGolpe = Vector3.zero;
            DesactivarParticulasGolpe();
           
        }

        // This yield makes sure the handle is cleared only after StartCoroutine has returned and
        // the caller has stored it. Without it, a slow hit would clear the handle first, the
        // caller would then store a finished coroutine, and the null check would block every later
        // recovery.
        if (velocidadCocheGolpe <= 1)
        {
            yield return null;
        }
        recolocarDespuesDelGolpeCorutina = null;

    }

    IEnumerator CambiarGrass()
    {

        // The controller flag recolocandoDeGolpe stays true for exactly one second and is then set
        // back to false.
        m_VehicelCtl.recolocandoDeGolpe = true;
        yield return WaitsForCorutines.dameEspera(1f);
        m_VehicelCtl.recolocandoDeGolpe = false;
    
    }

    public void ActivarParticulaGolpe()
    {
    }

    public void DesactivarParticulasGolpe()
    {
    }

    /// <summary>
    /// Returns ninguno when the current race's power-up list has 1 to 8 entries. An empty list or
    /// one with 9 or more entries goes on to a roll from 0 to 99. The leader gets gallina 5%,
    /// pocionmini 17%, escudo 26%, martillo 3%, bazoka 4%, platano 20% and hielo 25%.
    /// </summary>
    public Powerup.TipoPowerup CalcularPowerUpSegunIA(int miPosicion)
    {
        Powerup.TipoPowerup powerUpObtenido = Powerup.TipoPowerup.gallina;

        if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera-1].Length > 0 && Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length < 9)
        {            
            return Powerup.TipoPowerup.ninguno;
        }


        if (miPosicion == 1)
        {
            int tirada = UnityEngine.Random.Range(0, 100);
            if (tirada < 5)
            {
                powerUpObtenido = Powerup.TipoPowerup.gallina;
            }
            else if (tirada < 22)
            {
                powerUpObtenido = Powerup.TipoPowerup.pocionmini;
            }
            else if (tirada < 48)
            {

                powerUpObtenido = Powerup.TipoPowerup.escudo;

            }else if(tirada < 51)
            {
                powerUpObtenido = Powerup.TipoPowerup.martillo;
            }
            else if (tirada < 55)
            {
                powerUpObtenido = Powerup.TipoPowerup.bazoka;
            }

            else if (tirada < 75)
            {
                powerUpObtenido = Powerup.TipoPowerup.platano;
            }
            else
            {
                powerUpObtenido = Powerup.TipoPowerup.hielo;
            }
        }

        else if (miPosicion > 1 && miPosicion < PartidaSync.instance.datosCoches.Count)
        {

            int tirada = UnityEngine.Random.Range(0, 100);

            // This is a one-time override. Holding bazoka, there is a 40% chance of forcing 57,
            // which gives brirero; holding brirero, a 40% chance of forcing 77, which gives
            // platano. Once the flag is set, neither override fires again.
            if (powerupIAActualMano == Powerup.TipoPowerup.bazoka && meHaTocadoLaAyudaDePutearAlPrimero == false && UnityEngine.Random.Range(0,100)<40)
            {
                meHaTocadoLaAyudaDePutearAlPrimero = true;
                tirada = 57;
            }

            if (powerupIAActualMano == Powerup.TipoPowerup.brirero && meHaTocadoLaAyudaDePutearAlPrimero == false && UnityEngine.Random.Range(0, 100) < 40)
            {
                meHaTocadoLaAyudaDePutearAlPrimero = true;
                tirada = 77;
            }

            // Middle table: gallina 20%, pocionmaxi 10%, pocionmini 7%, escudo 10%, brirero 11%,
            // martillo 5%, bazoka 12%, platano 10% and hielo 15%.
            if (tirada < 20)
            {
                powerUpObtenido = Powerup.TipoPowerup.gallina;
            }
            else if (tirada < 30)
            {
                powerUpObtenido = Powerup.TipoPowerup.pocionmaxi;
            }
            else if (tirada < 37)
            {
                powerUpObtenido = Powerup.TipoPowerup.pocionmini;
            }
            else if (tirada < 47)
            {

                powerUpObtenido = Powerup.TipoPowerup.escudo;

            }
            else if (tirada < 58)
            {
                powerUpObtenido = Powerup.TipoPowerup.brirero;
            }
            else if (tirada < 63)
            {
                powerUpObtenido = Powerup.TipoPowerup.martillo;
            }
            else if (tirada < 75)
            {
                powerUpObtenido = Powerup.TipoPowerup.bazoka;
            }
            else if (tirada < 85)
            {
                powerUpObtenido = Powerup.TipoPowerup.platano;
            }
            else
            {
                powerUpObtenido = Powerup.TipoPowerup.hielo;
            }
        }
        else
        {

            // Last place, and any position outside the other ranges: gallina 15%, pocionmaxi 5%,
            // pocionmini 5%, brirero 50%, martillo 5% and bazoka 20%.
            int tirada = UnityEngine.Random.Range(0, 100);
            if (tirada < 15)
            {
                powerUpObtenido = Powerup.TipoPowerup.gallina;
            }
            else if (tirada < 20)
            {
                powerUpObtenido = Powerup.TipoPowerup.pocionmaxi;
            }
            else if (tirada < 25)
            {
                powerUpObtenido = Powerup.TipoPowerup.pocionmini;
            }
            else if (tirada < 75)
            {
                powerUpObtenido = Powerup.TipoPowerup.brirero;
            }
            else if (tirada < 80)
            {
                powerUpObtenido = Powerup.TipoPowerup.martillo;
            }
            else
            {
                powerUpObtenido = Powerup.TipoPowerup.bazoka;
            }
        }
        return powerUpObtenido;
    }

    /// <summary>
    /// Gives the picked power-up to the kart and returns what it ended up holding. AI karts may
    /// have it swapped and get animations and a hammer timer. The player goes through the hand
    /// movement system, and every path ends in FinCoger.
    /// </summary>
    public Powerup.TipoPowerup cogerPowerupArriba(Powerup.TipoPowerup powerup)
    {        
        if (bEsUnCocheDeLaIA)
        {
            int waypointActual = GameManager.instance.configKartJugador.miColisionesCoche.m_carControllerAI.NavigateTWaypoints.currentWaypointS;
            int waypointActualIA = m_carControllerAI.NavigateTWaypoints.currentWaypointS;

            int vuelta = GameManager.instance.configKartJugador.miColisionesCoche.m_carControllerAI.NavigateTWaypoints.Lap;
            int vueltaIA= m_carControllerAI.NavigateTWaypoints.Lap;

            // Because && binds tighter than ||, this is true when the player is more than 100
            // waypoints ahead on the same lap, or a lap ahead and more than 900 waypoints apart.
            // For example, 450 against 300 on the same lap gives true.
            bool alSacLaIA = (waypointActual  - waypointActualIA)>100 && vuelta == vueltaIA || vuelta > vueltaIA && Mathf.Abs(waypointActual - waypointActualIA) > 900;

            bool escudoBrirero = false;
            // The swap needs all of these: difficulty above normal, the AI lap below the race's
            // lap count, an offline race, a win streak above 0, estanEnCarrera and the condition
            // above. It then passes a coin flip, because Random.Range(0, 2) yields 0 or 1.
            if (Config.dificultadIA > Config.DIFICULTAD_NORMAl && vueltaIA < Config.numeroVueltas[Config.numeroActualDeCarrera - 1])
            {
                if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
                {
                    if (Progreso.PlayerProgreso.instance.rachaDeVictorias > 0)
                    {
                        if (estanEnCarrera)
                        {
                            if (alSacLaIA)
                            {
                                if (UnityEngine.Random.Range(0, 2) == 0)
                                {
                                    int numeroEscudos = 0;
                                    foreach (Powerup.TipoPowerup powerupEnLaCarrera in Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1])
                                    {
                                        if (powerupEnLaCarrera == Powerup.TipoPowerup.escudo)
                                        {
                                            numeroEscudos += 1;
                                        }
                                        else if (powerupEnLaCarrera == Powerup.TipoPowerup.brirero)
                                        {
                                            numeroEscudos += 1;
                                        }
                                    }

                                    // estanEnCarrera stays true only when the race list has at
                                    // least two escudo or brirero entries combined. Otherwise
                                    // later pickups skip this swap.
                                    estanEnCarrera = numeroEscudos >= 2;
                                    
                                    // The held power-up becomes brirero and the kart takes on
                                    // escudo. escudoBrirero then skips the plain pickup below, so
                                    // brirero is not given twice.
                                    powerup = Powerup.TipoPowerup.brirero;

                                    //Spliteo normal, para que me coja el brirero que teletransporte el atres y vuelva a poner el escudo
                                    configKart.miColisionesCoche.ResetearPowerupEnMano();
                                    configKart.miColisionesCoche.powerupIAActualMano = powerup;
                                    CogerIAPowerupEnMano(powerup);

                                    configKart.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                                    m_cochePhoton.tienePowerUpNivel2 = true;
                                    escudoBrirero = true;
                                }
                            }
                        }
                    }
                }
            }
           
            if (escudoBrirero == false)
            {
                CogerIAPowerupEnMano(powerup);
            }
           
            // The animations are chosen by the type of the power-up that ended up in hand,
            // including a swapped brirero.
            if (Powerup.PowerupDelTipoBazoka(powerup))
            {
                configKart.piloto.animacionesPiloto.OnOffAnimacionCogerarriba(false);
                configKart.piloto.animacionesPiloto.OnOffAnimacionPoseLanzamisiles(true);
            }
            else if (Powerup.PowerupDelTipoMartillo(powerup))
            {
                configKart.piloto.animacionesPiloto.OnOffAnimacionPoseMartillo(true);
                configKart.piloto.animacionesPiloto.OnOffAnimacionCogerarriba(false);

                estadoMartilloIA = EstadoMartilloIA.atacando;
                // Any running hammer timer is stopped first, so only one TimerMartilloIA runs and
                // it counts from this pickup.
                if (corutinaMartilloIA != null)
                {
                    StopCoroutine(corutinaMartilloIA);
                }

                corutinaMartilloIA = StartCoroutine(TimerMartilloIA());

                if (powerup == Powerup.TipoPowerup.martilloBrirero)
                {                    
                    // martilloBrirero enables MartilloThor on martillicoIA, and only when that
                    // object exists. Every other hammer attacks in the current direction instead.
                    if (martillicoIA)
                    {
                        martillicoIA.GetComponent<MartilloThor>().enabled = true;
                        configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.arriba);
                    }
                }
                else
                {
                    AtacarConMartilloEnDireccionCorrecta();
                }
                
            }
            else
            {
                // Other power-ups reset the power-up animations, raise the hand and mark the
                // power-up as held.
                configKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups(true);
                SetCogerArribaAnimacion();
                estadoGestionPowerup = GestionPowerup.powerupEnMano;
            }
        }
        else
        {
            // The player's pickup goes through the hands only when they are not releasing a
            // power-up. Otherwise the input power-up is returned unchanged.
            if (GameManager.instance.movimientoManos.soltandoPowerup == false)
            {
                GameManager.instance.movimientoManos.pilotoLanzadoConBotones = true;
                powerup = GameManager.instance.movimientoManos.JugadorCogePowerupEnManoDirectamente(powerup, MovimientoManos.ManoQueAgarraPowerup.derecha, true, false);
            }
           
        }

        configKart.piloto.animacionesPiloto.FinCoger();
        
        return powerup;
    }

    public void SetCogerArribaAnimacion()
    {
        // The raised-hand animation is used only by AI karts and by the control scheme driven by
        // the head alone.
        if (bEsUnCocheDeLaIA || Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            configKart.piloto.animacionesPiloto.OnOffAnimacionCogerarriba(true);
            configKart.piloto.tieneLaManoLevantada = true;
        }
    }
}
