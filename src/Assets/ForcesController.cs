/*
 * Turns race events and pedal input into force-feedback effects on a Logitech wheel, motion for a
 * ForceSeatMI platform, and telemetry strings for SimTools. The public event methods (surfaces,
 * drift, turbo, hits, pause, finish) update the surface state `estadoC` and the effect flags. When
 * a wheel is connected and the input config is `Volante` or `VolanteSensor`, they also play wheel
 * effects, then set Roll/Pitch/Yaw/Vibration and push them through `SendDataToPlatform`. Each
 * frame, `Update` reads race state and the player's gas and brake and picks between
 * `AcelerarFrenar`, `Parado` and `ResetForces`. Coroutines play timed motion sequences and clear
 * their flags (turbo, golpe, golpeFuerte, chafado) at the end; while those flags are set, `Update`
 * and `Giro` hold off so the sequence is not overwritten. `DisplayInputState` decodes raw pad data
 * into the button fields and writes them into `AccionesJugador`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using System.Runtime.InteropServices;


public class ForcesController : MonoBehaviour
{
    /// <summary>
    /// Set to true at the end of Start; Update only starts the wheel-polling coroutine while this
    /// is true.
    /// </summary>
    public bool estoyEnSofa;

    /// <summary>
    /// True while the polling coroutine is checking for a force-feedback wheel;
    /// ComprobarSiEsVolanteFFB sets it back to false once a device index has been found.
    /// </summary>
    public bool casoDeVolanteSinFFB;
    private Player player;
    public ControladorSofaPc m_controladorSofa;

    //bools botones
    [HideInInspector]
    public bool cuadrado, circulo, triangulo, cruz, l1, l2, r1, r2, opciones;

    //bool de botones del ciclo anterior
    [HideInInspector]
    public bool oldCcuadrado, oldCirculo, oldTriangulo, oldCruz;

    /// <summary>
    /// -1 means no Logitech device has been found yet; SacarIndexVolante replaces it with a
    /// connected index, and every wheel effect call passes this value.
    /// </summary>
    public int indiceVolante = -1;

    //direcciones de la cruceta
    [HideInInspector]
    public int darriba, dabajo, dderecha, dizquierda;

    //tipos de asfalto por donde pasa el coche
    public enum EstadosSuelo { Neutral, Cesped, Agua, HieloPlatanoAire, AireTurbo }

    /// <summary>
    /// estadoC is the surface currently applied. Each surface method also copies it into
    /// estadoAnterior, so Pausa(0) can restore it even after Update or Parado has forced estadoC
    /// back to Neutral.
    /// </summary>
    public EstadosSuelo estadoC, estadoAnterior;

    //variables para saber si los dispositivos ya estan inicializados
    public bool[] bDevFFBStarted;

    public int tmInitRes;

    private int[] g_arranque_Play = new int[4];


    //estos cuatro parametros son los que se le pasan a los sistemas motion

    //este se usa para los volantes y para motionsystem
    public float Roll;
    /// <summary>
    /// Pitch values range roughly from -10 (turbo) to 11 (crushed); AcelerarFrenar alone produces
    /// -2 to 4. SendDataToPlatform scales it by fuerzaMotionSystem.
    /// </summary>
    public float Pitch;
    /// <summary>
    /// Yaw goes only into the SimTools telemetry; SendDataToPlatform does not write it to the
    /// ForceSeat structure.
    /// </summary>
    public float Yaw;

    //este se usa para lupa y motionsystem
    public float Vibration;

    //Estos dos parametros se usan para multiplicar las fuerzas del FFB de logitech y del motionsystem
    public float fuerzaFFB;
    /// <summary>
    /// Kept in the 0.3–1 range for settings between 0 and 1 by SetFuerzaMotionSystem, and
    /// multiplied into every value sent to the motion outputs.
    /// </summary>
    public float fuerzaMotionSystem;

    //Todas estas variables controlan que cada efecto hay que hacerlo una vez, para que no se lie a hacerlo todo el rato.
    public bool vibracionActivada;

    /// <summary>
    /// The flags guard effects that run as coroutines. While turbo or golpe is true, Update skips
    /// pedal handling. While derrape or golpeFuerte is true, Giro returns early. vibracion stops
    /// the Vibracion coroutine loop once it is cleared.
    /// </summary>
    public bool vibracion, turbo, chafado, parado, 
        golpe, golpeFuerte, pausa, 
        finalDeCarrera, derrape, variante, cuentaPrincipio;

    /// <summary>
    /// Written by Giro on every call and read by Update: a magnitude below 1 with no pedal pressed
    /// counts as stopped. SendDataToPlatform rounds it in place to four decimals.
    /// </summary>
    public float velocidad;
    /// <summary>
    /// incremental grows by deltaTime while Arrancar gets a nonzero value and drops back to 0.5
    /// when it gets zero. ibase holds the Roll value captured when a drift starts.
    /// </summary>
    public float incremental, ibase;

    int cont;
    /// <summary>
    /// The first nonzero Arrancar call only sets this flag, so the start-line vibration begins on
    /// the second consecutive call.
    /// </summary>
    public bool arrancar;
    /// <summary>
    /// Update increments it each frame up to a cap of 90.
    /// </summary>
    int ticksGolpeFlojo;
    int ticksPararVibracionDerrape;

    /// <summary>
    /// Rewired player id looked up in Start.
    /// </summary>
    int playerId;

    /// <summary>
    /// Handle to the wheel-polling coroutine. Nothing in this class sets it back to null, so Update
    /// starts the polling at most once per component.
    /// </summary>
    Coroutine PreguntandoSiEsVolante;


    /// <summary>
    /// m_fsmi is created in Awake, so Start and every later SendDataToPlatform can query IsLoaded.
    /// m_platformPosition is a single struct reused for each send.
    /// </summary>
    MotionSystems.ForceSeatMI m_fsmi;
    MotionSystems.FSMI_TopTablePositionPhysical m_platformPosition;

    private void Awake()
    {
        m_fsmi = new MotionSystems.ForceSeatMI();

    }

    // Use this for initialization
    void Start()
    {
        // Player 0 by default, as playerId is not assigned in this class.
        player = ReInput.players.GetPlayer(playerId);


        // Must run before the LogiUpdate and IsDeviceConnected calls further down in Start.
        LogitechGSDK.LogiSteeringInitialize(false);
        float t = 0;
        // The saved setting is an int that defaults to 1, which SetFuerzaFFB maps to 1.0; a stored
        // 0 becomes 0.3.
        t = PersistentDataManager.GetInt("FuerzaFFB", 1);

        SetFuerzaFFB(t);

        t = PersistentDataManager.GetInt("FuerzaMotionSystem", 1);
        
        SetFuerzaMotionSystem(t);

        // Start neutral and stopped, so the first gas or brake input in Update goes through
        // SalirDeParado and ResetForces.
        estadoC = EstadosSuelo.Neutral;
        estadoAnterior = EstadosSuelo.Neutral;

        parado = true;
        turbo = false;
        golpe = false;
        derrape = false;
        golpeFuerte = false;
        finalDeCarrera = false;

        // Stops any wheel effect and controller vibration and leaves parado true.
        Parado();

        //MSI connection
        if (m_fsmi.IsLoaded())
        {
            m_platformPosition.mask = 0;
            // structSize is filled from the marshaled size of the struct itself, cast to a byte.
            m_platformPosition.structSize = (byte)Marshal.SizeOf(m_platformPosition);
            m_platformPosition.state = 0;//0 = run(generate motion), 1 = standby(no motion), 2 = stop right away
            m_platformPosition.mask = 2 | 4;// tell the FS DLL that you are controlling the gearbox data: user mode
            m_fsmi.SetAppID("YOUR_FORCESEAT_APP_ID");

            //Put the motor in motion
            m_fsmi.BeginMotionControl();

            //Send the control variables to the DLL
            SendDataToPlatform();
        }

        // The operating range is only set when the chosen index reports a connected device; while
        // it stays -1, the range call is skipped.
        SacarIndexVolante();

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsDeviceConnected(indiceVolante, 0))
        {
            int opRange = 180; // or any value between 40 and 900 (old models may only accept 180-900)
            LogitechGSDK.LogiSetOperatingRange(indiceVolante, opRange);
        }

        // Enables the polling check in Update, which runs only when no wheel index has been found
        // and the sofa controller reports a wheel.
        estoyEnSofa = true;
     
    }

    /// <summary>
    /// Scans indices 0 to 9 and keeps the last connected one, so devices at 0 and 2 give 2. If none
    /// is connected, the previous value stays, -1 at startup.
    /// </summary>
    private void SacarIndexVolante()
    {
        for (int i = 0; i < 10; i++)
        {
            if(LogitechGSDK.LogiIsDeviceConnected(i,0))
            {
                indiceVolante = i;
            }
        }
    }

    /// <summary>
    /// Runs four checks two seconds apart, about eight seconds in total. It does not stop early
    /// once a wheel is found; ComprobarSiEsVolanteFFB clears casoDeVolanteSinFFB.
    /// </summary>
    IEnumerator SeguirPreguntandoSiEsVolante()
    {
        casoDeVolanteSinFFB = true;

        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForSeconds(2f);
            ComprobarSiEsVolanteFFB();
        }
    }


    /// <summary>
    /// Re-initialises the SDK before rescanning, so a wheel plugged in after Start can still be
    /// picked up, then sets its operating range as Start does.
    /// </summary>
    public void ComprobarSiEsVolanteFFB()
    {
        LogitechGSDK.LogiSteeringInitialize(false);

        SacarIndexVolante();
        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsDeviceConnected(indiceVolante, 0))
        {
            int opRange = 180; // or any value between 40 and 900 (old models may only accept 180-900)
            LogitechGSDK.LogiSetOperatingRange(indiceVolante, opRange);
        }                

        if (indiceVolante != -1)
        {
            casoDeVolanteSinFFB = false;
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Starts polling only for the sofa case where a wheel exists but no Logitech index has
        // been found, and only if polling has not started already.
        if (estoyEnSofa && indiceVolante == -1 && m_controladorSofa.volante.existe && PreguntandoSiEsVolante == null)
        {
            PreguntandoSiEsVolante = StartCoroutine(SeguirPreguntandoSiEsVolante());
        }


        // After the finish, or with no GameManager, this block is skipped and the surface is
        // simply reset to Neutral.
        if (!finalDeCarrera && GameManager.instance)
        {
            if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera ||
            GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
            {
                if (pausa == false)
                {
                    cuentaPrincipio = false;
                    // While a turbo or light-hit coroutine is running, pedal handling is skipped
                    // so its Pitch sequence is not overwritten every frame.
                    if (turbo == false && golpe == false)
                    {
                        if (AccionesJugador.instance.gas > 0)
                        {
                            // Coming out of the stopped state, ResetForces re-applies the current
                            // surface before AcelerarFrenar; AcelerarFrenar then also runs
                            // SalirDeParado.
                            if (parado == true)
                            {
                                ResetForces();
                            }
                            // Gas goes in as a negative value, which AcelerarFrenar doubles: gas
                            // 0.5 gives Pitch -1. Brake stays positive and is multiplied by 4:
                            // brake 0.5 gives Pitch 2.
                            AcelerarFrenar(AccionesJugador.instance.gas * -1.0f);
                        }
                        else if (AccionesJugador.instance.freno > 0)
                        {
                            if (parado == true)
                            {
                                ResetForces();
                            }
                            AcelerarFrenar(AccionesJugador.instance.freno);
                        }
                        else if (Mathf.Abs(velocidad) < 1.0f)
                        {
                            Parado();
                        }
                        else
                        {
                            // Coasting with no pedal: clears parado and re-applies the surface
                            // forces and resting motion values.
                            parado = false;
                            ResetForces();
                        }
                    }
                }
            }
            else
            {
                estadoC = EstadosSuelo.Neutral;
            }
        }
        else
        {
            estadoC = EstadosSuelo.Neutral;
        }

        // The empty catch absorbs the exception thrown when GameManager.instance or its
        // playerGenerico is missing.
        try
        {
            GameManager.instance.playerGenerico.vibracionPermitida = vibracionActivada;

        }
        catch (System.Exception)
        {

        }


        if (ticksGolpeFlojo < 90)
        {
            ticksGolpeFlojo++;
        }
    }

    /// <summary>
    /// Decodes Thrustmaster pad data. For device class 6, three 16-bit values are built from byte
    /// pairs, low byte first: wheel, then two pedals. The wheel maps to -1..1 and the pedals are
    /// inverted to 0..1, so a raw 0 reads as fully pressed. Example: wheel 65535 gives (1 - 0.5) *
    /// 2 = 1; wheel 32768 gives about 0.00002, which the dead zone then sets to 0.
    /// </summary>
    private void DisplayInputState(Thrustmaster_FFB_SDK.ScePadData padData, Thrustmaster_FFB_SDK.tm_vendor_extra_input_data vendorExData, int devClass)
    {
        int i, deviceUniqueDataLen;

        int wheel = 0;
        int pedal = 0, pedalB = 0;

        //check for volantes Raw
        {
            deviceUniqueDataLen = padData.deviceUniqueDataLen;
            if (deviceUniqueDataLen > 0)
            {
                for (i = 0; i < deviceUniqueDataLen; i++)
                {
                    int b = padData.deviceUniqueData[i];
                }

                // For any other device class, wheel and pedals stay 0, which gives giro -1 and gas
                // and brake 1 after the mapping below.
                if (devClass == 6)
                {
                    wheel = (padData.deviceUniqueData[1] << 8) + padData.deviceUniqueData[0];
                    pedal = (padData.deviceUniqueData[3] << 8) + padData.deviceUniqueData[2];
                    pedalB = (padData.deviceUniqueData[5] << 8) + padData.deviceUniqueData[4];

                }
            }
        }


        float giro = (wheel / 65535f - 0.5f) * 2f;
        float gas = 1 - pedal / 65535f;
        float freno = 1 - pedalB / 65535f;

        // Dead zones: steering within ±0.1 becomes 0, and pedals under 0.2 become 0.
        if (giro < 0.1 && giro > -0.1)
            giro = 0;
        if (gas < 0.2)
            gas = 0;
        if (freno < 0.2)
            freno = 0;

        // All buttons are cleared first, so a released button reads false on the next call.
        cuadrado = circulo = triangulo = cruz = l1 = l2 = r1 = r2 = opciones = false;
        darriba = dabajo = dderecha = dizquierda = 0;

        if ((padData.buttons & 32768u) == 32768u)
        {
            cuadrado = true;
        }

        if ((padData.buttons & 8192u) == 8192u)
        {
            circulo = true;
        }

        if ((padData.buttons & 4096u) == 4096u)
        {
            triangulo = true;
        }

        if ((padData.buttons & 16384u) == 16384u)
        {
            cruz = true;
        }

        if ((padData.buttons & 1024u) == 1024u)
        {
            l1 = true;
        }

        if ((padData.buttons & 256u) == 256u)
        {
            l2 = true;
        }

        if ((padData.buttons & 2048u) == 2048u)
        {
            r1 = true;
        }

        if ((padData.buttons & 512u) == 512u)
        {
            r2 = true;
        }

        if ((padData.buttons & 16u) == 16u)
        {
            darriba = 1;
        }

        if ((padData.buttons & 32u) == 32u)
        {
            dderecha = 1;
        }

        if ((padData.buttons & 64u) == 64u)
        {
            // Down and left use -1 and up and right use +1, so the D-pad fields can be copied
            // directly as axis values below.
            dabajo = -1;
        }

        if ((padData.buttons & 128u) == 128u)
        {
            dizquierda = -1;
        }

        if ((padData.buttons & 8u) == 8u)
        {
            opciones = true;
        }
        //hacemos el cambio de los inputs


        if (AccionesJugador.instance == null) return;
        // Player input is written only when the configured input is one of the wheel modes;
        // otherwise only the button fields above are updated.
        if (Config.configInput != Config.ConfigsInput.Volante && Config.configInput != Config.ConfigsInput.VolanteSensor) return;
        AccionesJugador.instance.gas = 0;
        AccionesJugador.instance.frenoDeMano = false;
        AccionesJugador.instance.freno = 0;
        AccionesJugador.instance.lanzarPowerup = false;
        AccionesJugador.instance.dispararPowerup = false;
        AccionesJugador.instance.triggerDcho = 0;
        AccionesJugador.instance.giroHorizontal = 0;
        AccionesJugador.instance.movimientoEnUI.x = 0;
        AccionesJugador.instance.movimientoEnUI.y = 0;
        AccionesJugador.instance.giroHorizontal = 0;
        AccionesJugador.instance.inputVertical = 0;
        AccionesJugador.instance.giroHorizontal = giro;
        AccionesJugador.instance.gas = gas;
        // Both pedals above 0.5 count as the handbrake, and brake then stays at 0. Example: gas
        // 0.8 and brake 0.7 give frenoDeMano true and freno 0.
        AccionesJugador.instance.frenoDeMano = freno > 0.5f && AccionesJugador.instance.gas > 0.5f;
        if (!AccionesJugador.instance.frenoDeMano)
        {
            AccionesJugador.instance.freno = freno;// todo esto lo tenemos que poner, para evitar el caso en que le das con todo a freno y gas. Pq al redes, nos aparece esa mezcla de freno y gas.
        }
        AccionesJugador.instance.aceptar = cruz;
        AccionesJugador.instance.atras = circulo;
        AccionesJugador.instance.menu = (opciones);

        // The vertical D-pad direction goes into x and the horizontal direction into y of this
        // vector, which becomes the launch-button stick direction.
        Vector2 ayudaParaBotonLanzamiento = new Vector2(0, 0);

        if (dderecha != 0)
        {
            AccionesJugador.instance.movimientoEnUI.x = dderecha;
            AccionesJugador.instance.inputHorizontal = dderecha;
            ayudaParaBotonLanzamiento.y = dderecha;
        }
        else if (dizquierda != 0)
        {
            AccionesJugador.instance.movimientoEnUI.x = dizquierda;
            AccionesJugador.instance.inputHorizontal = dizquierda;
            ayudaParaBotonLanzamiento.y = dizquierda;
        }
        else
        {
            AccionesJugador.instance.movimientoEnUI.x = 0;
            AccionesJugador.instance.inputHorizontal = 0;

        }

        if (darriba != 0)
        {
            AccionesJugador.instance.movimientoEnUI.y = darriba;
            AccionesJugador.instance.inputVertical = darriba;
            ayudaParaBotonLanzamiento.x = darriba;
        }
        else if (dabajo != 0)
        {
            AccionesJugador.instance.movimientoEnUI.y = dabajo;
            AccionesJugador.instance.inputVertical = dabajo;
            ayudaParaBotonLanzamiento.x = dabajo;
        }
        else
        {
            AccionesJugador.instance.movimientoEnUI.y = 0;
            AccionesJugador.instance.inputVertical = 0;
        }
        AccionesJugador.instance.botonesLanzamiento.direccionStick = ayudaParaBotonLanzamiento;


        //Esto es para los volantes
        if (ayudaParaBotonLanzamiento != Vector2.zero)
        {
            AccionesJugador.instance.lanzarPowerup = true;
        }

    }


    /// <summary>
    /// Marks the car as stopped, ends the Vibracion loop, and releases the wheel. Airborne and
    /// dirt-road effects and the damper are stopped, and the spring is set to zero.
    /// </summary>
    public void Parado()
    {
        parado = true;
        vibracion = false;

        // Every wheel effect in this class follows the same pattern: LogiUpdate must succeed and
        // the index must be connected, and the effect only plays for wheel input configs.
        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                LogitechGSDK.LogiStopCarAirborne(indiceVolante);
                LogitechGSDK.LogiStopDirtRoadEffect(indiceVolante);
                LogitechGSDK.LogiStopDamperForce(indiceVolante);
                LogitechGSDK.LogiPlaySpringForce(indiceVolante, 0, 0, 0);
            }

        }

        try
        {
            if (GameManager.instance)
            {
                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
            }

        }
        catch (System.Exception)
        {

        }
    }


    /// <summary>
    /// Gas -1.0(endavant) 1.0(endarrere) 
    /// Frena 0.0(Res) a 1.0(Endarrere)
    /// </summary>
    /// <param name="parametro"></param>
    public void AcelerarFrenar(float parametro)
    {
        // The first call after a stop re-applies the surface wheel effects through SalirDeParado
        // before clearing parado.
        if (parado == true)
        {
            SalirDeParado();
            parado = false;
        }

        parametro = Mathf.Clamp(parametro, -1, 1);

        // Positive values are multiplied by 4 and negative ones by 2, so after the clamp Pitch
        // ranges from -2 to 4.
        if (parametro > 0)
        {
            //es gas
            parametro = parametro * 4;
        }
        else
        {
            //es freno
            parametro = parametro * 2;
        }

        Pitch = parametro;

        SendDataToPlatform();

    }
    /// <summary>
    /// Arrancada -1(endavant) 1(Endarrere) valor entre aquestes dos
    /// </summary>
    /// <param name="parametro"></param>
    public void Arrancar(float parametro)
    {
        // Start-line revving: puts the car into the stopped state if it is not already, then rocks
        // the platform while parametro is nonzero.
        if (parado == false)
        {
            Parado();
        }
        parametro = Mathf.Clamp(parametro, -1, 1);


        if (InputManager.instance.forceController == null) return; // el forcecontroller no esta instanciado


        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                // Integer division truncates toward zero. parametro 1 gives 100/3 = 33, plus 15 =
                // 48, times fuerzaFFB. parametro -1 gives -33 + 15 = -18. parametro 0 gives 15.
                float arrancada = ((((Mathf.RoundToInt(parametro * 100)) / 3) + 15)) * fuerzaFFB;

                LogitechGSDK.LogiPlayDirtRoadEffect(indiceVolante, (int)arrancada);
            }
        }


        // The first nonzero call starts CuentaAtras, which flips variante every 0.1 s. incremental
        // grows each call, so the swing widens the longer the input is held.
        if (parametro != 0)
        {
            if (cuentaPrincipio == false)
            {
                cuentaPrincipio = true;
                StartCoroutine(CuentaAtras());
            }

            incremental += Time.deltaTime;
        }
        else
        {
            cuentaPrincipio = false;
            // Releasing resets the swing amplitude to 0.5 and snaps Roll to 0. The CuentaAtras
            // loop ends at its next check.
            incremental = 0.5f;
            Roll = 0;
        }

        // variante chooses the sign of the Roll target. Example: parametro 1 with incremental 0.8
        // targets +0.8 or -0.8 depending on the current toggle.
        if (variante)
        {
            parametro = parametro * incremental;
        }
        else
        {
            parametro = parametro * -incremental;
        }
        float old = Roll;
        // Eases Roll toward the target; at 60 fps the factor is 15/60 = 0.25 per call.
        Roll = Mathf.Lerp(old, parametro, Time.deltaTime * 15);



        if (parametro != 0)
        {
            if (arrancar == false)
            {
                arrancar = true;

            }
            else
            {
                if (GameManager.instance)
                {
                    GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.arranque);
                }
            }
        }
        else
        {
            arrancar = false;

            if (GameManager.instance)
            {
                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
            }            
        }

        SendDataToPlatform();
    }

    /// <summary>
    /// Alternates variante every 0.1 s for as long as cuentaPrincipio stays true.
    /// </summary>
    IEnumerator CuentaAtras()
    {

        while (cuentaPrincipio)
        {
            variante = !variante;
            yield return new WaitForSeconds(0.1f);
        }
    }



    /// <summary>
    /// Giro -1 (Izq) 1(Dreta) entre aquestos dos
    /// </summary>
    /// <param name="parametro"></param>
    public void Giro(float parametro, float vel)
    {
        // Speed is stored before the early returns, so Update's stopped check still sees it during
        // the starting grid, drifts and heavy hits.
        velocidad = vel;

        //ESTO PERMITE QUE ESTE EL COCHE ESTATICO EN LA PARRILLA DE SALIDA
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera)
        {
            return;
        }

        if(derrape == true)
        {
            return;
        }

        if(golpeFuerte == true)
        {
            return;
        }
        float old = Roll;


        parametro = Mathf.Clamp(parametro, -1, 1);

        // The target is ±12. The Roll factor deltaTime*3 is 0.05 per call at 60 fps, and Yaw eases
        // back to 0 at the same rate.
        parametro = parametro * 12;

        Roll = Mathf.Lerp(old, parametro, Time.deltaTime * 3);
        Yaw = Mathf.Lerp(Yaw, 0, Time.deltaTime * 3);


        SendDataToPlatform();


    }
    /// <summary>
    /// Derrape 1(Dreta) -1(Esquerra)
    /// </summary>
    /// <param name="incremento"></param>
    public void Derrape(float incremento)
    {
        // A zero value ends a drift only if one is active: it clears the flags, stops the
        // vibration loop and dirt effect, then fires Turbo(10). Nonzero values start or continue
        // the drift.
        if (incremento == 0)
        {
            if (derrape == true)
            {
                derrape = false;
                vibracion = false;

                if (GameManager.instance)
                {
                    if (GameManager.instance)
                    {
                        GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
                    }
                }

                if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
                {
                    if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
                    {
                        LogitechGSDK.LogiStopDirtRoadEffect(indiceVolante);
                    }
                }
                
                // Turbo(10) plays a frontal collision force of 200 * fuerzaFFB and starts the
                // EfTurbo pitch sequence.
                Turbo(10f);
            }
        }
        else
        {
            if (derrape == false)
            {
                // Captured only on the first drift call, so Roll is offset from the roll the car
                // had when the drift began.
                ibase = Roll;
                if (GameManager.instance)
                {
                    if (GameManager.instance)
                    {
                        GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.derrape);
                    }
                }
            }

            derrape = true;
            incremento = Mathf.Clamp(incremento, -1, 1);

            if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
            {
                if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
                {
                    // Same dirt-road formula as Arrancar: incremento 1 gives 48 * fuerzaFFB.
                    float drifting = ((((Mathf.RoundToInt(incremento * 100)) / 3) + 15)) * fuerzaFFB;

                    LogitechGSDK.LogiPlayDirtRoadEffect(indiceVolante, (int)drifting);
                }
            }

            // The sign follows the player's steering direction. Example: ibase 2, incremento 0.5,
            // steering left gives Roll 2 - 7.5 = -5.5 and Yaw -5.
            if (AccionesJugador.instance.giroHorizontal < 0)
            {
                incremento = incremento * -1;
            }
            Roll = ibase + incremento * 15;
            Yaw = incremento * 10;
            //Esto es para los volantes
            if (!vibracion)
            {
                vibracion = true;
                StartCoroutine(Vibracion());
            }

            SendDataToPlatform();
        }
        
    }

    /// <summary>
    /// Turbo 0(0000000000)  / 1 (1111111111)
    /// </summary>
    /// <param name="incremento"></param>
    public void Turbo(float incremento)
    {

        // turbo stays true until EfTurbo finishes, about 0.7 s, and Update skips pedal handling
        // for that time. Each call starts another EfTurbo.
        turbo = true;

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                // Rounded to whole steps of incremento*20 before the strength scale; 10 gives 200.
                float choqueTurbo = ((Mathf.RoundToInt(incremento * 20)) * fuerzaFFB);

                LogitechGSDK.LogiPlayFrontalCollisionForce(indiceVolante, (int)choqueTurbo);
            }
        }

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.turboDerrape);
        }
       
            StartCoroutine(EfTurbo());
        
    }

    /// <summary>
    /// Grass: records the surface, plays a dirt-road effect at 20 * fuerzaFFB, clears the airborne,
    /// damper and spring effects, and starts the pitch-wobble loop if none is running.
    /// </summary>
    public void Cesped()
    {
        estadoC = EstadosSuelo.Cesped;
        estadoAnterior = estadoC;

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                LogitechGSDK.LogiStopCarAirborne(indiceVolante);
                LogitechGSDK.LogiPlayDirtRoadEffect(indiceVolante, (int)(20f * fuerzaFFB));
                LogitechGSDK.LogiStopDamperForce(indiceVolante);
                LogitechGSDK.LogiPlaySpringForce(indiceVolante, 0, 0, 0);

            }
        }

        if (!vibracion)
        {
            vibracion = true;
            StartCoroutine(Vibracion());
            if (GameManager.instance)
            {
                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.cesped);
            }
            if (GameManager.instance)
            {
                // Sets a low controller vibration strength while on grass; Suelo, Respawn and
                // Chafado set it back to 1.
                GameManager.instance.playerGenerico.fuerzaVibracion = 0.07f;
            }          
        }
        

        SendDataToPlatform();
    }

    /// <summary>
    /// Water: records the surface and plays a damper force of 80 * fuerzaFFB, which makes the wheel
    /// heavy.
    /// </summary>
    public void Agua()
    {
        estadoC = EstadosSuelo.Agua;
        estadoAnterior = estadoC;

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                LogitechGSDK.LogiPlayDamperForce(indiceVolante, (int)(80 * fuerzaFFB));
            }
            
        }

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.caerAlAgua);
        }

        SendDataToPlatform();
    }

    /// <summary>
    /// Ice, banana or air: plays the airborne effect, sets the damper to 0 and stops controller
    /// vibration.
    /// </summary>
    public void HieloPlatanoAire()
    {
        estadoC = EstadosSuelo.HieloPlatanoAire;
        estadoAnterior = estadoC;

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                LogitechGSDK.LogiPlayCarAirborne(indiceVolante);
                LogitechGSDK.LogiPlayDamperForce(indiceVolante, 0);
            }
        }

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
        }

        SendDataToPlatform();
    }

    /// <summary>
    /// Airborne with turbo: records the surface, plays a dirt-road effect at 26 * fuerzaFFB with
    /// damper and spring at zero, and starts the pitch-wobble loop. It does not call
    /// SendDataToPlatform itself.
    /// </summary>
    public void AireConTurbo()
    {
        estadoC = EstadosSuelo.AireTurbo;
        estadoAnterior = estadoC;

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                LogitechGSDK.LogiPlayDirtRoadEffect(indiceVolante, (int)(26f * fuerzaFFB));
                LogitechGSDK.LogiPlayDamperForce(indiceVolante, 0);
                LogitechGSDK.LogiPlaySpringForce(indiceVolante, 0, 0, 0);
            }
        }

        if (!vibracion)
        {
            vibracion = true;
            StartCoroutine(Vibracion());
        }
    }

    /// <summary>
    /// Crushed: cancels the turbo flag and plays full frontal-collision and damper forces.
    /// ChafadoForce then runs a 0.4 s pitch jolt, and the surface resets to Neutral right away.
    /// </summary>
    public void Chafado()
    {
        chafado = true;
        turbo = false;

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.fuerzaVibracion = 1;
        }

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                LogitechGSDK.LogiPlayFrontalCollisionForce(indiceVolante, (int)(100 * fuerzaFFB));
                LogitechGSDK.LogiPlayDamperForce(indiceVolante, (int)(100 * fuerzaFFB));
            }          
        }
     
        StartCoroutine(ChafadoForce());

        estadoC = EstadosSuelo.Neutral;

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.chafado);
        }
    }

    /// <summary>
    /// The pitch bump and the golpe flag only start when no turbo is running. The wheel jolt and
    /// controller vibration happen either way.
    /// </summary>
    public void GolpeFlojo()
    {
        if (turbo == false)
        {
            golpe = true;
            StartCoroutine(GolpeArribaAbajo());
        }

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                LogitechGSDK.LogiPlayFrontalCollisionForce(indiceVolante, (int)(30 * fuerzaFFB));
            }            
        }

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.choqueFuerte);
        }
    }

    /// <summary>
    /// Heavy hit: cancels the turbo flag and runs GolpeLateral. golpeFuerte blocks Giro until it
    /// ends. On a connected wheel, GolpeFuerteVolante shakes the wheel at the same time.
    /// </summary>
    public void GolpeFuerte()
    {
        golpeFuerte = true;
        turbo = false;

        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                StartCoroutine(GolpeFuerteVolante());
            }            
        }
        StartCoroutine(GolpeLateral());                

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.choqueFuerte);
        }
    }


    /// <summary>
    /// Pitch goes 11, -9, then 1 in steps of 0.2 s. The final 1 matches the resting pitch that
    /// ResetForces uses in Neutral during a race.
    /// </summary>
    IEnumerator ChafadoForce()
    {
        Pitch = 11;
        Vibration = 1;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);
        Pitch = -9;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);
        Pitch = 1;
        SendDataToPlatform();
        chafado = false;

        Vibration = 0;
    }

    /// <summary>
    /// Pitch bounces 3, -1, 3, 1 over 0.6 s, then golpe is cleared so Update resumes pedal
    /// handling.
    /// </summary>
    IEnumerator GolpeArribaAbajo()
    {
        Pitch = 3;
        Vibration = 0.5f;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);
        Pitch = -1;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);
        Pitch = 3;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);
        Pitch = 1;
        SendDataToPlatform();
        Vibration = 0;

        golpe = false;
    }

    /// <summary>
    /// Roll goes 7, -7, 7 over 0.6 s and is left at 7. Giro eases it back once golpeFuerte is
    /// cleared.
    /// </summary>
    IEnumerator GolpeLateral()
    {
        Roll = 7;
        Vibration = 1;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);
        Roll = -7;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);
        Roll = 7;
        SendDataToPlatform();
        yield return new WaitForSeconds(0.2f);

        SendDataToPlatform();
        Vibration = 0;

        golpeFuerte = false;
    }

    /// <summary>
    /// Moves the spring offset to ±100 * fuerzaFFB every 0.1 s for five steps, then centres it with
    /// a coefficient of 50 * fuerzaFFB.
    /// </summary>
    IEnumerator GolpeFuerteVolante()
    {
        LogitechGSDK.LogiPlaySpringForce(indiceVolante, (int)(100 * fuerzaFFB), (int)(300 * fuerzaFFB), (int)(100 * fuerzaFFB));
        yield return new WaitForSeconds(0.1f);
        LogitechGSDK.LogiPlaySpringForce(indiceVolante, (int)(-100 * fuerzaFFB), (int)(300 * fuerzaFFB), (int)(100 * fuerzaFFB));
        yield return new WaitForSeconds(0.1f);
        LogitechGSDK.LogiPlaySpringForce(indiceVolante, (int)(100 * fuerzaFFB), (int)(300 * fuerzaFFB), (int)(100 * fuerzaFFB));
        yield return new WaitForSeconds(0.1f);
        LogitechGSDK.LogiPlaySpringForce(indiceVolante, (int)(-100 * fuerzaFFB), (int)(300 * fuerzaFFB), (int)(100 * fuerzaFFB));
        yield return new WaitForSeconds(0.1f);
        LogitechGSDK.LogiPlaySpringForce(indiceVolante, (int)(100 * fuerzaFFB), (int)(300 * fuerzaFFB), (int)(100 * fuerzaFFB));
        yield return new WaitForSeconds(0.1f);
        LogitechGSDK.LogiPlaySpringForce(indiceVolante, (int)(0), (int)(0 * fuerzaFFB), (int)(50 * fuerzaFFB));
    }

    /// <summary>
    /// Returns to neutral ground with full vibration strength and re-applies neutral forces before
    /// the respawn vibration.
    /// </summary>
    public void Respawn()
    {
        estadoC = EstadosSuelo.Neutral;
        estadoAnterior = estadoC;

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.fuerzaVibracion = 1;
        }            

        ResetForces();

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.respawn);
        }
    }

    /// <summary>
    /// The first switch re-applies the wheel effect of the current surface, but only for a
    /// connected wheel in a wheel config. The second always sets motion values, and only for
    /// Neutral and Cesped. On grass with a wheel, Cesped therefore runs twice; other surfaces keep
    /// their current Roll, Pitch and Yaw.
    /// </summary>
    public void ResetForces()
    {
        if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
        {
            if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
            {
                switch (estadoC)
                {
                    case EstadosSuelo.Neutral:
                        {
                            LogitechGSDK.LogiStopDirtRoadEffect(indiceVolante);
                            LogitechGSDK.LogiStopCarAirborne(indiceVolante);
                            LogitechGSDK.LogiPlayDamperForce(indiceVolante, (int)(50 * fuerzaFFB));
                            LogitechGSDK.LogiPlaySpringForce(indiceVolante, 0, 0, (int)(50 * fuerzaFFB));
                        }
                        break;
                    case EstadosSuelo.Cesped:
                        {
                            Cesped();
                        }
                        break;
                    case EstadosSuelo.Agua:
                        {
                            Agua();
                        }
                        break;
                    case EstadosSuelo.HieloPlatanoAire:
                        {
                            HieloPlatanoAire();

                        }
                        break;
                    case EstadosSuelo.AireTurbo:
                        {
                            AireConTurbo();
                        }
                        break;
                }
            }
        }

        switch (estadoC)
        {
            case EstadosSuelo.Neutral:
                {
                    Roll = 0;
                    Yaw = 0;

                    // The resting pitch is 1 during a race and 0 after the finish.
                    if (finalDeCarrera)
                    {
                        Pitch = 0;
                    }
                    else
                    {
                        Pitch = 1;
                    }

                    vibracion = false;

                    try
                    {
                        if (GameManager.instance)
                        {
                            GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
                        }
                    }
                    catch (System.Exception)
                    {

                    }

                }
                break;
            case EstadosSuelo.Cesped:
                {
                    Cesped();
                }
                break;
        }
        SendDataToPlatform();
    }

    /// <summary>
    /// Re-applies the current surface on leaving the stopped state. Neutral only clears the
    /// airborne effect and restores the damper at 50 * fuerzaFFB.
    /// </summary>
    private void SalirDeParado()
    {
        switch (estadoC)
        {
            case EstadosSuelo.Neutral:
                {
                    if (LogitechGSDK.LogiUpdate() && LogitechGSDK.LogiIsConnected(indiceVolante))
                    {
                        if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
                        {
                            LogitechGSDK.LogiStopCarAirborne(indiceVolante);
                            LogitechGSDK.LogiPlayDamperForce(indiceVolante, (int)(50 * fuerzaFFB));
                        }
                    }
                }
                break;
            case EstadosSuelo.Cesped:
                {
                    Cesped();
                }
                break;
            case EstadosSuelo.Agua:
                {
                    Agua();
                }
                break;
            case EstadosSuelo.HieloPlatanoAire:
                {
                    HieloPlatanoAire();

                }
                break;
            case EstadosSuelo.AireTurbo:
                {
                    AireConTurbo();
                }
                break;
        }
    }

    /// <summary>
    /// Landing: coming down from an airborne-turbo state triggers a light hit. It then returns to
    /// neutral ground with full vibration strength, without sending new motion values.
    /// </summary>
    public void Suelo()
    {

        if (estadoC == EstadosSuelo.AireTurbo)
        {
            GolpeFlojo();
        }

        estadoC = EstadosSuelo.Neutral;
        estadoAnterior = estadoC;

        if (GameManager.instance)
        {
            GameManager.instance.playerGenerico.fuerzaVibracion = 1;
        }
    }

    /// <summary>
    /// 0 resumes: the surface is restored from estadoAnterior and its forces re-applied. Any other
    /// value pauses: pausa is set and Parado runs. A value of 1 also calls ResetForces before
    /// pausing.
    /// </summary>
    public void Pausa(int estado)
    {
        if (estado == 1)
        {
            ResetForces();
        }

        if (estado == 0)
        {
            pausa = false;
            estadoC = estadoAnterior;
            ResetForces();
        }
        else
        {
            pausa = true;
            Parado();
        }

        try
        {
            if (GameManager.instance)
            {
                GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.ninguno);
            }
        }
        catch (System.Exception)
        {

        }


    }

    /// <summary>
    /// Any nonzero value marks the finish and zeroes all motion and speed, so ResetForces sends a
    /// flat platform with Pitch 0. A value of 0 clears the finish flag, and the resting Pitch goes
    /// back to 1.
    /// </summary>
    public void FinalizarCarrera(int estado)
    {
        estadoC = EstadosSuelo.Neutral;
        if (estado == 0)
        {
            finalDeCarrera = false;
        }
        else
        {
            finalDeCarrera = true;

            Roll = 0;
            Pitch = 0;
            Yaw = 0;
            velocidad = 0;
        }
        ResetForces();
    }

    /// <summary>
    /// Shuts down the Logitech steering SDK.
    /// </summary>
    void Stop()
    {
        LogitechGSDK.LogiSteeringShutdown();
    }

    /// <summary>
    /// Feeds both motion outputs from the same fields. ForceSeat gets Roll and Pitch as fractions
    /// of the platform's maximum angle, converted from degrees to radians. SimTools gets strings
    /// for roll, negated pitch, yaw, vibration and speed.
    /// </summary>
    private void SendDataToPlatform()
    {
        //MSI send data
        //state: 0 = run(generate motion), 1 = standby(no motion), 2 = stop right away
        if (m_fsmi.IsLoaded())
        {
            m_platformPosition.state = 0;
            // 0.0174533 is pi/180. With Roll 1 and strength 1 the platform goes to its full
            // maximum roll, so values such as 12 in Giro exceed that maximum before the DLL sees
            // them.
            m_platformPosition.roll = (m_fsmi.maxRollDegrees * 0.0174533f) * Roll * fuerzaMotionSystem;
            m_platformPosition.pitch = (m_fsmi.maxPitchDegrees * 0.0174533f) * Pitch * fuerzaMotionSystem;

            m_fsmi.SendTopTablePosPhy(ref m_platformPosition);
        }

        // Rounded to two decimals before scaling. Example: Roll 3.14159 with strength 1 gives
        // 3.14.
        float roll = (Mathf.Round(Roll * 100f)) / 100f * fuerzaMotionSystem;
        float yaw = (Mathf.Round(Yaw * 100f)) / 100f * fuerzaMotionSystem;
        float vibration = Vibration * fuerzaMotionSystem; 
        float pitch = (Mathf.Round(Pitch * 100f)) / 100f * fuerzaMotionSystem;

        velocidad = (Mathf.Round(velocidad * 10000f)) / 10000f;
        float aux = pitch * -1f;

        string Data1 = "0";
        string Data2 = "0";
        string Data3 = "0";
        string Data4 = "0";

        //Estos 4 son los importantes, que son los que cambian
        string Data5 = roll.ToString().Replace(',', '.');
        Data1 = aux.ToString().Replace(',', '.');
        Data2 = yaw.ToString().Replace(',', '.');
        Data3 = vibration.ToString().Replace(',', '.');
        Data4 = velocidad.ToString().Replace(',', '.');


        //Este palo del string au, es porque segun tu valor sea positivo o negativo, lo interpreta bien.
        //cuando lo tiraba directamente pitch, lo interpretaba en parte bien, pero otra mal.
        QuPlaySimtools.QuSimtools_SendTelemetry(Data5, Data1, Data2, "0", "0", "0", "0", Data3, Data4);
    }

   

    /// <summary>
    /// While vibracion is true, Pitch steps +1.5 and -1.5 around its current value every 0.1 s with
    /// Vibration at 0.3. Vibration returns to 0 once the loop ends.
    /// </summary>
    IEnumerator Vibracion()
    {
        bool direccion = true;
        Vibration = 0.3f;
        while (vibracion)
        {
            if (direccion)
            {
                Pitch += 1.5f;
                direccion = !direccion;
            }
            else
            {
                Pitch -= 1.5f;
                direccion = !direccion;
            }
            SendDataToPlatform();
            yield return new WaitForSeconds(0.1f);
        }
        Vibration = 0;
    }

    /// <summary>
    /// Pitch is set to -9, then steps -10, -9, ... -4, seven steps of 0.1 s. turbo is then cleared
    /// so Update takes back control of Pitch.
    /// </summary>
    IEnumerator EfTurbo()
    {
        Pitch = -9;
        StartCoroutine(EfTurboVibration());

        SendDataToPlatform();
        for (int i = 10; i > 3; i--)
        {
            Pitch = i * -1;
            SendDataToPlatform();
            yield return new WaitForSeconds(0.1f);
        }

        turbo = false;

    }

    /// <summary>
    /// Holds the vibration channel at 0.5 for half a second, in parallel with the EfTurbo pitch
    /// ramp.
    /// </summary>
    IEnumerator EfTurboVibration()
    {
        Vibration = 0.5f;
        yield return new WaitForSeconds(0.5f);
        Vibration = 0;
    }

    /// <summary>
    /// Maps a 0–1 setting to 0.3–1, so even 0 keeps 30% force. Values above 1 extend the line: 2
    /// gives 1.7.
    /// </summary>
    public void SetFuerzaFFB(float valor)
    {
        valor = (valor * 0.7f) + 0.3f;
        fuerzaFFB = valor;
    }

    /// <summary>
    /// Same mapping as SetFuerzaFFB, applied to the motion outputs.
    /// </summary>
    public void SetFuerzaMotionSystem(float valor)
    {
        valor = (valor * 0.7f) + 0.3f;
        fuerzaMotionSystem = valor;
    }

    #region thrustmaster
    void DefinirFuerzasThrusmaster()
    {
    }

    void PararVibraciones()
    {
    }


    void CespedTH()
    {
    }

    void ArranqueTH(float magnitude)
    {
    }

    void AireConTurboTH()
    {
    }

    void SueloTH()
    {
    }

    void Asfalto()
    {
    }

    void AguaTH()
    {
    }

    void TurboTH(float incremento)
    {
    }

    void GolpeFlojoTH()
    {
    }

    void GolpeFuerteTH()
    {
    }

    #endregion
}
