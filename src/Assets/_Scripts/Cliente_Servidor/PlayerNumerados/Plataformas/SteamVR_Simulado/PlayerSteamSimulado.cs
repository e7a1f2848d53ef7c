/*
 * Turns keyboard input into the shared AccionesJugador.instance state for a player without VR
 * controllers, and separately wraps per-frame reading of one SteamVR controller. Each frame,
 * PlayerSteamSimulado's Update smooths the arrow-key steering, gas and brake. It then sets the
 * power-up flags from keypad Enter, followed by the throw, camera, horn and view keys. MandoVive
 * keeps one device index, and each LeerBotones call copies that device's button, touchpad and
 * velocity readings into its public fields.
 */
using UnityEngine;
using Valve.VR;
using Rewired;
using TMPro;

public class PlayerSteamSimulado : PlayerGenerico
{
    bool is_vive;


    WaitForSeconds esperaEsperarMandos = WaitsForCorutines.dameEspera(0.1f);

    WaitForSeconds esperaCamara = WaitsForCorutines.dameEspera(0.2f);
    /// <summary>
    /// Both speeds are multiplied by Time.deltaTime to give the Lerp factor, so larger values make
    /// the smoothed steering, gas and brake reach their targets in fewer frames.
    /// </summary>
    public float velocidadRespuestaGiroConFlechas = 10f, velocidadRespuestaGasFrenoConFlechas = 10f;

    private int indexDerecha = 0, indexIzquierda = 0;
    private bool mandoDerechoCargado = false, mandoIzquierdoCargado = false;
    /// <summary>
    /// These hold the previous frame's smoothed outputs, and each new Lerp starts from them.
    /// </summary>
    private float ultimoValorGiroHorizontal, ultimoValorGas, ultimoValorFreno;
    void Start()
    {
        tipoControlesVR = tipoControlesVR = Config.tipoControl;
    

    }

    /// <summary>
    /// Builds a target value for steering, gas and brake, then moves each output part of the way
    /// toward its target. A held key therefore ramps the value up over several frames instead of
    /// jumping to it.
    /// </summary>
    void GasYDireccionConCursores()
    {
        float valor = 0;

        // The axis is halved, so steering targets stay within -0.5 to 0.5, the same range the
        // arrow keys produce.
        valor = Input.GetAxis("Horizontal") * 0.5f;

        if (Input.GetKey(KeyCode.RightArrow))
        {
            valor = 0.5f;
        }

        // This check comes after the right-arrow check, so with both arrows held, steering targets
        // -0.5.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            valor = -0.5f;
        }
       

        float vertical = 0, freno = 0;



        vertical = Input.GetAxis("Vertical");

        if (Input.GetKey(KeyCode.UpArrow))
        {
            vertical = 1;
            freno = 0;
        }

        // This check comes after the up-arrow check, so holding both arrows gives a gas target of
        // 0 and a brake target of 1. With neither arrow held, gas follows the Vertical axis and
        // brake targets 0.
        if (Input.GetKey(KeyCode.DownArrow))
        {
            vertical = 0;
            freno = 1;
        }
     

        // Mathf.Lerp clamps its factor to 0..1. For example, at deltaTime 0.016 and speed 10 the
        // factor is 0.16, so steering from 0 toward 0.5 becomes 0.08 on the first frame and 0.1472
        // on the second.
        AccionesJugador.instance.giroHorizontal = Mathf.Lerp(ultimoValorGiroHorizontal, valor, Time.deltaTime * velocidadRespuestaGiroConFlechas );
        AccionesJugador.instance.gas = Mathf.Lerp(ultimoValorGas, vertical, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);
        AccionesJugador.instance.freno = Mathf.Lerp(ultimoValorFreno, freno, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);

        ultimoValorGas = AccionesJugador.instance.gas;
        ultimoValorFreno = AccionesJugador.instance.freno;
        ultimoValorGiroHorizontal = AccionesJugador.instance.giroHorizontal;


    }

    void UpdateBotonesLanzar()
    {
        AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonUp = Input.GetKeyUp(KeyCode.W);
        AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonDown = Input.GetKeyDown(KeyCode.W);
        AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonHold = Input.GetKey(KeyCode.W);

        AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonUp = Input.GetKeyUp(KeyCode.D);
        AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonDown = Input.GetKeyDown(KeyCode.D);
        AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonHold = Input.GetKey(KeyCode.D);



        AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonUp = Input.GetKeyUp(KeyCode.A);
        AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonDown = Input.GetKeyDown(KeyCode.A);
        AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonHold = Input.GetKey(KeyCode.A);

        AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonUp = Input.GetKeyUp(KeyCode.S);
        AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonDown = Input.GetKeyDown(KeyCode.S);
        AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonHold = Input.GetKey(KeyCode.S);
        AccionesJugador.instance.recolocarCamaraUp = Input.GetKeyUp(KeyCode.Q);
        AccionesJugador.instance.claxon = Input.GetKeyUp(KeyCode.C);

        AccionesJugador.instance.cambiarVistaUp = Input.GetKeyUp(KeyCode.V);


    }


    private void Update()
    {
        GasYDireccionConCursores();

     
        // One key drives three flags: held means grab with the right hand, the press frame means
        // fire, and the release frame means throw.
        AccionesJugador.instance.agarrarPwUpConManoDcha = Input.GetKey(KeyCode.KeypadEnter);
        AccionesJugador.instance.lanzarPowerup = Input.GetKeyUp(KeyCode.KeypadEnter);
        AccionesJugador.instance.dispararPowerup = Input.GetKeyDown(KeyCode.KeypadEnter);
        // Throwing is cancelled when no hand is holding a power-up, so releasing Enter then has no
        // effect.
        if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
        {
            AccionesJugador.instance.lanzarPowerup = false;
        }

        // This sets respawn to true but does not clear it here, so it stays true until other code
        // resets it.
        if (Input.GetButtonDown("Respawn"))
        {
            AccionesJugador.instance.respawn = true;
        }

        UpdateBotonesLanzar();
    }


    /// <summary>
    /// Empty, so vibration requests do nothing with this player.
    /// </summary>
    public override void Vibra(TipoVibracion tipoVibracion)
    {
    }
}


/// <summary>
/// Holds the latest readings for one SteamVR device. The Up and Down fields are only true on the
/// frame of the change, so LeerBotones must run every frame to catch them.
/// </summary>
public class MandoVive
{

    public bool soyTracker;
    public int index;

    public float trigger;

    public bool triggerPress, triggerUp, triggerDown;
    public bool gripPress, gripPressDown, gripPressUp;
    public bool botonAplicationPress, botonAplicationPressDown, botonAplicationPressUp;
    public bool touchPress, touchPressUp, touchPressDown;
    public Vector2 posicionTouchTocado;
    public bool botonAXOculusPress, botonAXOculusPressUp, botonAXOculusPressDown;
    public bool botonBYOculusPress, botonBYOculusPressUp, botonBYOculusPressDown;
    public bool botonAXIndexPress, botonAXIndexPressUp, botonAXIndexPressDown;

    public bool botonMenu;
    public Vector3 velocidadMando;

    public bool algunBotonTocado;

    public MandoVive(bool soyTracker, int index)
    {
        this.soyTracker = soyTracker;
        this.index = index;
    }



    public void LeerBotones()
    {

        // Axis1 is the trigger, and only the x component of its axis carries the pull amount.
        trigger = SteamVR_Controller.Input(index).GetAxis(EVRButtonId.k_EButton_Axis1).x;
        triggerUp = SteamVR_Controller.Input(index).GetPressUp(EVRButtonId.k_EButton_Axis1);
        triggerDown = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_Axis1);
        triggerPress = SteamVR_Controller.Input(index).GetPress(EVRButtonId.k_EButton_Axis1);

        botonAplicationPress = SteamVR_Controller.Input(index).GetPress(EVRButtonId.k_EButton_ApplicationMenu);
        botonAplicationPressDown = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_ApplicationMenu);
        botonAplicationPressUp = SteamVR_Controller.Input(index).GetPressUp(EVRButtonId.k_EButton_ApplicationMenu);

       

        gripPress = SteamVR_Controller.Input(index).GetPress(EVRButtonId.k_EButton_Grip);
        gripPressDown = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_Grip);
        gripPressUp = SteamVR_Controller.Input(index).GetPressUp(EVRButtonId.k_EButton_Grip);

        touchPress = SteamVR_Controller.Input(index).GetPress(EVRButtonId.k_EButton_Axis0);
        touchPressUp = SteamVR_Controller.Input(index).GetPressUp(EVRButtonId.k_EButton_Axis0);
        touchPressDown = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_Axis0);
        // Axis0 is the touchpad, and this reads where it is being touched.
        posicionTouchTocado = SteamVR_Controller.Input(index).GetAxis(EVRButtonId.k_EButton_Axis0);


        velocidadMando = SteamVR_Controller.Input(index).velocity;


        botonAXOculusPress = SteamVR_Controller.Input(index).GetPress(EVRButtonId.k_EButton_A);
        botonAXOculusPressUp = SteamVR_Controller.Input(index).GetPressUp(EVRButtonId.k_EButton_A);
        botonAXOculusPressDown = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_A);

        // The B/Y fields read the application menu button, and the A/X Index fields read the grip.
        // They therefore repeat the botonAplication and grip readings.
        botonBYOculusPress = SteamVR_Controller.Input(index).GetPress(EVRButtonId.k_EButton_ApplicationMenu);
        botonBYOculusPressUp = SteamVR_Controller.Input(index).GetPressUp(EVRButtonId.k_EButton_ApplicationMenu);
        botonBYOculusPressDown = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_ApplicationMenu);

        botonAXIndexPress = SteamVR_Controller.Input(index).GetPress(EVRButtonId.k_EButton_Grip);
        botonAXIndexPressUp = SteamVR_Controller.Input(index).GetPressUp(EVRButtonId.k_EButton_Grip);
        botonAXIndexPressDown = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_Grip);


       
        // Set only on the frame the touchpad is first pressed, so it matches touchPressDown.
        botonMenu = SteamVR_Controller.Input(index).GetPressDown(EVRButtonId.k_EButton_Axis0);
    }
}
