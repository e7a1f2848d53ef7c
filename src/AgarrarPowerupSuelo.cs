/*
 * Lets a powerup lying on the track be picked up by the player's hand or taken by an AI car. The
 * trigger SphereCollider is switched off in Start and is only switched on, together with
 * haSidoLanzado, when the Esperar coroutine ends; SetHaSidoLanzado or HacerEspera starts that
 * coroutine, and OnEnable restarts it. On each physics step, OnTriggerStay first rejects the
 * pickup if the root Rigidbody moves too fast. It then either hands the powerup to the player
 * through DarPowerupDelSueloAJugador or runs AnimacionYCogerlo for an AI car. Both paths destroy
 * the root object, so a powerup is taken at most once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AgarrarPowerupSuelo : MonoBehaviour
{
    /// <summary>
    /// Stays false until the wait in Esperar ends, and OnTriggerStay ignores hands and cars while
    /// it is false.
    /// </summary>
    public bool haSidoLanzado;
    public Powerup.TipoPowerup tipoPowerup = Powerup.TipoPowerup.ninguno;

    /// <summary>
    /// -2 means HacerEspera was never called, and any other value tells OnEnable to start the wait
    /// again.
    /// </summary>
    private float haciendoEspera = -2;
    public float esperarMasTiempoParaPoderRecoger = 0;

    /// <summary>
    /// Holds the car transforms that reached the grab check and failed the difficulty roll; entries
    /// are added but never removed.
    /// </summary>
    List<Transform> cochesBlackList = new List<Transform>();

    private SphereCollider sphereCollider;

    private Rigidbody rb;

    private string stPlatano = "Platano"; //solo para evitar hacer un tostring del gameobject casi todos los frames

    /// <summary>
    /// Unlike HacerEspera it stores nothing, so OnEnable will not restart this wait.
    /// </summary>
    public void SetHaSidoLanzado()
    {
        StartCoroutine(Esperar());
    }

    private IEnumerator Esperar(float esperar = -1)
    {
        // The delay is 0.5 s plus esperarMasTiempoParaPoderRecoger, e.g. 0.5 + 1 = 1.5 s, and only
        // after it can the trigger react.
        WaitForSeconds espera = WaitsForCorutines.dameEspera(0.5f + esperarMasTiempoParaPoderRecoger);
        yield return espera;
        sphereCollider.enabled = true;
        haSidoLanzado = true;
    }

    public void HacerEspera(float esperar = -1)
    {
        // Storing the value lets OnEnable restart the wait, because Unity stops a behaviour's
        // coroutines when its object is disabled.
        haciendoEspera = esperar;
        StartCoroutine(Esperar(esperar));
    }

    private void OnEnable()
    {
        if (haciendoEspera != -2)
        {
            StartCoroutine(Esperar(haciendoEspera));
        }
    }

    private void Start()
    {
        sphereCollider = GetComponent<SphereCollider>();
        // Stays off until Esperar finishes, so nothing can grab the powerup right after it
        // appears.
        sphereCollider.enabled = false;
        // The speed check in OnTriggerStay uses the Rigidbody on the hierarchy root, and the check
        // is skipped if the root has none.
        rb = transform.root.GetComponent<Rigidbody>();
    }

    bool playermanoLevantada;

    /// <summary>
    /// Esta funcion se llama cuando acerca tu mano al powerup del suelo.
    /// </summary>
    /// <param name="ladoDer"></param>
    /// <param name="fuerzaElPwup"></param>
    private void DarPowerupDelSueloAJugador(MovimientoManos.ManoQueAgarraPowerup mano, bool ladoDer, bool fuerzaElPwup = false)
    {
        // A Mutacion on the parent overrides the stored type with its own.
        Mutacion mut = transform.parent.GetComponent<Mutacion>();
        if (mut)
        {
            tipoPowerup = mut.tipo;
        }

        // This type is never handed over here, because the method returns before anything is given
        // or destroyed.
        if (tipoPowerup == Powerup.TipoPowerup.hieloPocionmaxi) return;

        // numeroActualDeCarrera is 1-based, and in races without fusions the powerup is reduced to
        // its base type.
        if ((Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] == false))
        {
            tipoPowerup = Powerup.TipoBasePowerup(tipoPowerup);
        }

        // Under head-only control the method also sets pilotoLanzadoConBotones, resets the pilot's
        // powerup animations, turns on the lift-up animation and marks the pilot
        // recienCogidoDelSuelo.
        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            GameManager.instance.movimientoManos.pilotoLanzadoConBotones = true;
            GameManager.instance.movimientoManos.JugadorCogePowerupEnManoDirectamente(tipoPowerup, mano, true, fuerzaElPwup);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.ResetearAnimacionesPowerups(false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnOffAnimacionCogerarriba(true);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.PonerPilotoAutomaticoParaLanzarConBoton();

            GameManager.instance.configKartJugador.piloto.recienCogidoDelSuelo = true;
        }
        else
        {
            GameManager.instance.movimientoManos.JugadorCogePowerupEnManoDirectamente(tipoPowerup, mano, false, fuerzaElPwup);
        }

        GameManager.instance.movimientoManos.llevoPowerupRecogidoDelSuelo = true;

        // The level comes from the ColliderAtaquePowerup on the sibling named collider-trigger,
        // not from tipoPowerup. Enum values of 11 and up set tienePowerUpNivel2, while lower
        // values refresh each powerup's fusion display in fusion races.
        Powerup.TipoPowerup tp = transform.parent.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>().tipo;
        if (((int)tp) >= 11)
        {
            GameManager.instance.miCochePhoton.tienePowerUpNivel2 = true;
        }
        else
        {
            if (Config.carreraConFusiones[Config.numeroActualDeCarrera - 1])
            {
                foreach (Powerup p in GameManager.instance.powerUps)
                {
                    p.ponerFusionCorrecta.MirarQuePowerupMostrar(p);
                }
            }
        }
        
        Destroy(transform.root.gameObject);
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag(stPlatano)) return;

        //Si va muy rapido no dejo que se coja el powerup; ya que si se suelta muy rapido se caeria y no se daria la animacion de coger. 
        float velMag = 20;

        // Sets the speed limit for the root Rigidbody: 20 by default, 60 for pocionmini and 30 for
        // ice types. For example, a pocionmini moving at 40 can still be grabbed.
        if (tipoPowerup == Powerup.TipoPowerup.pocionmini)
        {
            velMag *= 3;
        }
        else if (Powerup.PowerupDelTipoHielo(tipoPowerup))
        {
            velMag *= 1.5f; ;
        }

        if (rb)
        {
            if (rb.velocity.magnitude > velMag)
            {
                return;
            }
        }

        // The player branch needs the pickup delay to be over, the race not to be at its end, an
        // empty hand and a collider tagged Mano.
        if (haSidoLanzado && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
        {
            if (GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.ninguno && other.CompareTag("Mano"))
            {
                if (GameManager.instance.miCochePhoton.piloto.animacionesPiloto.CogerArribaBool) return;

                // With hand controls, a hand more than 1.15 units above the powerup is ignored.
                // Head-only control instead needs either VolanteBool or CogerSueloBool to be set.
                if(
        Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza &&
        other.transform.position.y - transform.position.y > 1.15f)
                { return; }
                
                if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza && !GameManager.instance.configKartJugador.piloto.animacionesPiloto.VolanteBool &&
                    !GameManager.instance.configKartJugador.piloto.animacionesPiloto.CogerSueloBool)
                { return; }

                // The angle between the player's forward and the direction to the powerup must lie
                // strictly between 60 and 120 degrees (70 and 110 for ice), so only powerups
                // beside the player count. An angle of 90 passes, while 30, straight ahead, does
                // not.
                var angle = Vector3.Angle(GameManager.instance.tJugador.transform.forward, transform.position - GameManager.instance.tJugador.transform.position);

                bool ladoDer = GameManager.instance.tJugador.transform.InverseTransformPoint(transform.position).x > 0 ? true : false;
                int compensadorAnguloMin = 60;
                int compensadorAnguloMax = 120;

                if (Powerup.PowerupDelTipoHielo(tipoPowerup))
                {
                    compensadorAnguloMin = 70;
                    compensadorAnguloMax = 110;
                }

                if (angle > compensadorAnguloMin && angle < compensadorAnguloMax)
                {
                    float dis = (transform.position - GameManager.instance.tJugador.transform.position).magnitude;
                    // The powerup must be more than 1.4 units from the player's transform, and the
                    // hand must be within 4.5 units of it.
                    if (dis > 1.4f)
                    {
                        float distanc = Vector3.Distance(other.transform.position, transform.position);
                        if (distanc < 4.5f && GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.ninguno)
                        {
                            //Solo si el coche esta en el suelo puedo coger un objeto
                            if (GameManager.instance.configKartJugador.m_VehicelCtl.onGround &&
                                Time.time > GameManager.instance.tiempoDesdeQueCogiDelSueloAlgo + 1)
                            {
                                // The shared timestamp is set before the handover, which gives a
                                // one-second cooldown across all instances of this component.
                                GameManager.instance.tiempoDesdeQueCogiDelSueloAlgo = Time.time;
                                DarPowerupDelSueloAJugador(MovimientoManos.ManoQueAgarraPowerup.derecha, ladoDer, true);
                            }
                        }
                    }
                }
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("coche")) //Pilotos IA, que rompan los powerups nuestros
            {
                // A car qualifies when the angle from its root's forward is between 85 and 130
                // degrees (85 and 110 for ice) and it is under 2.5 units away.
                var angle = Vector3.Angle(other.transform.root.forward, transform.position - other.transform.position);
                float dis = Vector3.Distance(other.transform.position, transform.position);

                int compensadorAnguloMin = 85;
                int compensadorAnguloMax = 130;

                if (Powerup.PowerupDelTipoHielo(tipoPowerup))
                {
                    compensadorAnguloMin = 85;
                    compensadorAnguloMax = 110;
                }


                if (angle > compensadorAnguloMin && angle < compensadorAnguloMax && dis < 2.5f)
                {
                    // Random.Range(0, 10) returns 0 to 9, so the roll passes 3 times in 10 on
                    // DIFICULTAD_DIFICIL and 8 times in 10 on DIFICULTAD_PROFESIONAL. Normal or
                    // any other difficulty never passes, and the roll is repeated on every physics
                    // step the car stays inside.
                    bool puedoAgarraroRomperlo = Config.dificultadIA != Config.DIFICULTAD_NORMAl &&
                    ((Config.dificultadIA == Config.DIFICULTAD_DIFICIL && Random.Range(0, 10) <= 2) ||
                    (Config.dificultadIA == Config.DIFICULTAD_PROFESIONAL && Random.Range(0, 10) <= 7));

                    if (!puedoAgarraroRomperlo && !cochesBlackList.Contains(other.transform))
                    {
                        cochesBlackList.Add(other.transform);
                        return;
                    }
                    else if (!puedoAgarraroRomperlo)
                    {
                        return;
                    }

                    bool ladoDer = other.transform.InverseTransformPoint(transform.position).x > 0 ? true : false;

                    // Only an AI car with nothing in its hand gets the pickup animation.
                    ColisionesCoche col = other.transform.parent.GetComponentInParent<ColisionesCoche>();
                    if (col != null && col.bEsUnCocheDeLaIA == true && col.powerupIAActualMano == Powerup.TipoPowerup.ninguno)
                    {
                        StartCoroutine(AnimacionYCogerlo(col, ladoDer, false));
                    }
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(stPlatano)) return;

        ColisionesCoche col = null;
        if (other.transform.parent)
        {
            col = other.transform.parent.GetComponentInParent<ColisionesCoche>();
        }

        if (col && col.configKart.soyJugador)
        {
            playermanoLevantada = false;
        }
        
        // Under head-only control, leaving while the floor-grab animation runs ends that animation
        // on both sides, with derecha false and then true.
        if(col && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza && col.configKart.piloto.animacionesPiloto.CogerSueloBool)
        {
            col.configKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(false, false, false);
            col.configKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(true, false, false);
        }
    }

    private void OnDisable()
    {
        // Clears the floor-grab animation on both sides if playermanoLevantada is still set when
        // the powerup goes away.
        if (playermanoLevantada)
        {
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnAnimacionCogerSuelo(false, false, false);
            GameManager.instance.configKartJugador.piloto.animacionesPiloto.OnAnimacionCogerSuelo(true, false, false);
        }
    }

    /// <summary>
    /// Plays the AI car's grab animation on the given side for 0.3 s, hands the powerup over unless
    /// player is true, lowers the hand with SubirBajarMano(0) and destroys the root; the caller
    /// shown passes player as false.
    /// </summary>
    private IEnumerator AnimacionYCogerlo(ColisionesCoche col, bool derecha, bool player)
    {
        col.configKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(derecha, true, false);

        yield return WaitsForCorutines.dameEspera(0.3f);

        col.configKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(derecha, false, false);

        if (!player)
        {
            col.cogerPowerupArriba(tipoPowerup);
        }

        col.SubirBajarMano(0);

        Destroy(transform.root.gameObject);
    }
}
