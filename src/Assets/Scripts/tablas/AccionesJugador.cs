/*
 * Holds the player's current input as public fields on a singleton that other scripts read and
 * write. Update is empty, so nothing here reads a device. The class also raises the static
 * headset-placed event. Through GameManager's state-change event, it enables respawn two seconds
 * after a race state is entered. The nested BotonesLanzamiento turns a stick direction into one of
 * four throw directions, plus a one-shot release signal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class AccionesJugador : MonoBehaviour {
    /// <summary>
    /// This is assigned in Awake, so the last instance to wake wins. The nested BotonesLanzamiento
    /// writes through it.
    /// </summary>
    public static AccionesJugador instance;
    public static event CascoColocado OnCascoColocado;
    public delegate void CascoColocado();
    public bool recolocarCamaraUp;
    public bool vistaTraseraNoVr;
    public bool cambiarVistaUp;
    public float giroHorizontal;
    public float inputHorizontal;
    public float inputVertical;
    public float gas;
    public bool frenoDeMano;
    public float freno;
    public bool claxon;
    public bool lanzarPowerup;
    public bool dispararPowerup;
    public bool agarrarPwUpConManoDcha;
    public bool agarrarPwUpConManoIzda;
    public float triggerIzdo;
    public float triggerDcho;
    public bool menu;
    public bool pausaPorQuitarseLasGafas;
    public bool recolocarCabezaAlPonerseLasGafas;
    public bool aceptar;
    public bool atras;
    public bool clickEnUIUp;
    public bool PressEnUIUp;
    public bool respawn;
    public bool cheat;
    public Vector2 movimientoEnUI;
    public Vector3 velocidadActualManoDerecha = Vector3.zero;
    public Vector3 velocidadActualManoIzquierda = Vector3.zero;
    public BotonesLanzamiento botonesLanzamiento;


    private void Update()
    {
        
    }

    private void Awake()
    {
        instance = this;
        botonesLanzamiento = new BotonesLanzamiento();
        // The handler is subscribed only if GameManager.instance already exists during this Awake.
        // Otherwise this path never enables respawn.
        if (GameManager.instance) GameManager.OnCambioDeEstado += LanzarTimerRespawn;
    }
    private void OnDestroy()
    {
        // Unsubscribing from the static event stops the destroyed component from being called on
        // later state changes.
        if (GameManager.instance) GameManager.OnCambioDeEstado -= LanzarTimerRespawn;
    }
    public void LanzarEventoHeadsetPuesto()
    {
        // Invoking an event with no subscribers would throw a NullReferenceException, so it is
        // checked first.
        if (OnCascoColocado != null)
        {
            OnCascoColocado();
        }
    }

    /// <summary>
    /// The flag starts false and is set true by the delayed coroutine. Nothing in this class sets
    /// it back to false.
    /// </summary>
    public bool puedoHacerRespawn = false;
    public void LanzarTimerRespawn(GameManager.estadosDelJuego estadoNuevo)
    {
        // Once the flag is true, no more timers start. If two race states arrive within the two
        // seconds, two coroutines run, and each only sets the flag to true.
        if (!puedoHacerRespawn)
        {
            if (estadoNuevo == GameManager.estadosDelJuego.EnCarrera || estadoNuevo == GameManager.estadosDelJuego.EnCarreraDeEspera)
            {
                StartCoroutine(EsperaParaDejarRespawn());
            }
        }
    }
    IEnumerator EsperaParaDejarRespawn() {
        // The wait object from WaitsForCorutines for 2f is yielded before respawn is allowed.
        yield return WaitsForCorutines.dameEspera(2f);
        puedoHacerRespawn = true;
    }


    /// <summary>
    /// These are per-direction flags. In this file only botonHold is written, by
    /// UltimoBotonSoltado.
    /// </summary>
    public class BotonLanzamiento
    {
        public bool botonUp;
        public bool botonDown;
        public bool botonHold;
    }
    public class BotonesLanzamiento
    {
        public BotonLanzamiento lanzarDelante;
        public BotonLanzamiento lanzarDerecha;
        public BotonLanzamiento lanzarIzquierda;
        public BotonLanzamiento lanzarAtras;
        public Vector2 direccionStick;
        public Vector2 direccionLanzamiento;
        bool preparadoButtonUp = false;
        bool preparadoParaLanzar = false;

        public BotonesLanzamiento()
        {
            lanzarDelante = new BotonLanzamiento();
            lanzarDerecha = new BotonLanzamiento();
            lanzarIzquierda = new BotonLanzamiento();
            lanzarAtras = new BotonLanzamiento();
        }

        /// <summary>
        /// The getter has side effects and detects a release edge. For example, a read with
        /// magnitude 0.8 sets the flag and returns false; a later read at 0.2 returns true and
        /// clears it; the next read returns false. So it reports true once per push past 0.6 and
        /// release, and reading it twice gives true then false.
        /// </summary>
        public bool anyButtonUp
        {
            get
            {
                if (direccionStick.magnitude > 0.6f)
                {
                    preparadoButtonUp = true;
                    return false;
                }
                if (preparadoButtonUp)
                {
                    preparadoButtonUp = false;
                    return true;
                }
                return false;
            }
        }
        bool HayAlgunBotonEnHold
        {
            get 
            {
                if (lanzarDelante.botonHold || lanzarDerecha.botonHold || lanzarIzquierda.botonHold || lanzarAtras.botonHold)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        AnimacionesPiloto.DireccionLanzamientoPwUp direccionAux;
        /// <summary>
        /// The getter first clears all four hold flags through the singleton, which is this object
        /// when accessed as instance.botonesLanzamiento. Below magnitude 0.6 it returns ninguna.
        /// Otherwise it picks a direction by the dominant axis: x&gt;0 gives adelante, x&lt;0 gives
        /// atras, y&gt;0 gives dcha, y&lt;0 gives izda, and the other component must lie strictly
        /// within ±0.5. Example: (0.8, 0.3) has magnitude about 0.85, so it returns adelante and
        /// sets lanzarDelante.botonHold.
        /// </summary>
        public AnimacionesPiloto.DireccionLanzamientoPwUp UltimoBotonSoltado
        {
            get 
            {
                AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonHold = false;
                AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonHold = false;
                AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonHold = false;
                AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonHold = false;
                if (direccionStick.magnitude > 0.6f)
                {
                    preparadoParaLanzar = true;
                    if (direccionStick.x > 0 && (direccionStick.y > -0.5f && direccionStick.y < 0.5f))
                    {
                        direccionAux = AnimacionesPiloto.DireccionLanzamientoPwUp.adelante;
                        // The stick vector is kept here before it may be cleared on the next line.
                        direccionLanzamiento = direccionStick;

                        // The stick is zeroed unless the power-up in hand is a hammer type, or
                        // when there is no GameManager. After zeroing, the next read returns
                        // ninguna, and anyButtonUp can fire. With a hammer, the same direction
                        // keeps being reported.
                        if (GameManager.instance && !Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano)) {
                            direccionStick = Vector3.zero;
                        }

                        AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonHold = true;
                        return direccionAux;
                    }
                    else if (direccionStick.x < 0 && (direccionStick.y > -0.5f && direccionStick.y < 0.5f))
                    {
                        direccionAux = AnimacionesPiloto.DireccionLanzamientoPwUp.atras;
                        direccionLanzamiento = direccionStick;

                        if (GameManager.instance && !Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano)) {
                            direccionStick = Vector3.zero;
                        }

                        AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonHold = true;
                        return direccionAux;
                    }
                    else if (direccionStick.y > 0 && (direccionStick.x > -0.5f && direccionStick.x < 0.5f))
                    {
                        direccionAux = AnimacionesPiloto.DireccionLanzamientoPwUp.dcha;
                        direccionLanzamiento = direccionStick;

                        if (GameManager.instance && !Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano)) {
                            direccionStick = Vector3.zero;
                        }

                        AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonHold = true;
                        return direccionAux;
                    }
                    else if (direccionStick.y < 0 && (direccionStick.x > -0.5f && direccionStick.x < 0.5f))
                    {
                        direccionAux = AnimacionesPiloto.DireccionLanzamientoPwUp.izda;
                        direccionLanzamiento = direccionStick;

                        if (GameManager.instance && !Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano)) {
                            direccionStick = Vector3.zero;
                        }

                        AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonHold = true;
                        return direccionAux;
                    }                                        
                    // The stick is past the threshold but diagonal, for example (0.5, 0.5) with
                    // magnitude 0.71, so neither axis range matches.
                    return AnimacionesPiloto.DireccionLanzamientoPwUp.ninguna;
                }
                else
                {
                    // Below the threshold all four hold flags stay cleared, so HayAlgunBotonEnHold
                    // becomes false.
                    return AnimacionesPiloto.DireccionLanzamientoPwUp.ninguna;
                }
            }
        }
    }
}
