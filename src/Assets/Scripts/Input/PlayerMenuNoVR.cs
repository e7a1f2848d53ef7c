/*
 * Reads player input through Rewired each frame and writes it into the shared AccionesJugador
 * instance. Start finds ControladorMenu and classifies connected joysticks by their Unity names.
 * It then builds the dispositivo axis mapping for Config.configInput and fetches the Rewired
 * player. Update runs UpdateVolante when an InputManager exists and its device is set to Volante,
 * otherwise UpdatePC. UpdateVolante feeds pedals, one-shot buttons and throw directions. UpdatePC
 * feeds steering, menu navigation and confirm/back, and adds right-stick navigation when the
 * locally built mapping is Volante.
 */
using UnityEngine;

public class PlayerMenuNoVR : MonoBehaviour
{
    /// <summary>
    /// Never assigned in this class, so it stays 0 and both Start and UpdateVolante fetch Rewired
    /// player 0.
    /// </summary>
    int playerId;
    Rewired.Player player;
    public enum DispositivosPosibles { volante, SensorDerecho, SensorIzquierdo, mando };
    public static int idDispositivoEspecial = -1;
    private ControladorMenu m_ControladorMenu;
    bool oldCi, oldX;
    int ticks;
    bool wrongUser = false;
    int[] handles = new int[4];
    public int idPlayerQueInicioElJuego;
    public string nombreUsuarioInicial;
    bool oldXV, oldT, oldCu, oldCiV, oldStart;
    bool XVolante, XMove, XMoveI;
    bool TVolante, TMove, TMoveI;
    bool CuVolante, CuMove, CuMoveI;
    bool CiVolante, CiMove, CiMoveI;
    bool StVolante, StMove, StMoveI;

    private void Start()
    {
        // Start depends on a GameObject named ControladorMenu already being in the scene.
        m_ControladorMenu = GameObject.Find("ControladorMenu").GetComponent<ControladorMenu>();
        SaberDispositivosPSV();
        player = Rewired.ReInput.players.GetPlayer(playerId);
    }

    private void Update()
    {

        // Se comprueba si lo que necesitamos es un volante o si usamos ruedas
        if (InputManager.instance && InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Volante)
        {
            UpdateVolante();
        }
        else
        {
            UpdatePC();
        }
    }

    /// <summary>
    /// One detected joystick: joyNumber is the one-based position in Input.GetJoystickNames, or -1
    /// with name NONE when no joystick of that kind was found.
    /// </summary>
    public struct JoyInput
    {
        public string name;
        public int joyNumber;
        public DispositivosPosibles soyTipo;

        public JoyInput(string nombre, int num, DispositivosPosibles tipo)
        { name = nombre; joyNumber = num; soyTipo = tipo; }
    }

    /// <summary>
    /// Input mapping built once at Start: which joystick numbers feed each stick, and the axis
    /// names to read for sticks, gas and brake.
    /// </summary>
    public struct Dispositivo
    {
        public Config.ConfigsInput jugandoConInput;
        public JoyInput dis1;
        public JoyInput dis2;
        public int indexMovHorizontal;
        public int indexMovVertical;
        public int indexJoyDerHorizontal;
        public int indexJoyDerVertical;

        public string inputHorIzqStr, inputVerIzqStr;
        public string inputGasStr, inputFrenoStr;
        public string inputHorDerStr, inputVerDerStr;


        public Dispositivo(Config.ConfigsInput jugandoConInput_ ,int indexMovHorizontal_, int indexMovVertical_, int indexJoyDerHorizontal_, int indexJoyDerVertical_, JoyInput dis1_, JoyInput dis2_, string hor, string ver, string gas, string freno, string horDer, string verIzq)
        {
            jugandoConInput = jugandoConInput_;
            indexMovHorizontal = indexMovHorizontal_;
            indexMovVertical = indexMovVertical_;
            indexJoyDerHorizontal = indexJoyDerHorizontal_;
            indexJoyDerVertical = indexJoyDerVertical_;
            dis2 = dis2_;
            dis1 = dis1_;
            inputHorIzqStr = hor;
            inputVerIzqStr = ver;
            inputGasStr = gas;
            inputFrenoStr = freno;

            inputHorDerStr = horDer;
            inputVerDerStr = verIzq;
        }
    }

    public Dispositivo dispositivo;

    /// <summary>
    /// Counted during detection; each matching joystick name adds one.
    /// </summary>
    int numVolante = 0, numMandos = 0;

    private void UpdateVolante()
    {

        // The Rewired player is fetched again on every call rather than reusing the one from
        // Start.
        player = Rewired.ReInput.players.GetPlayer(playerId);

        float g = 0;
        g = player.GetAxis("Acelerar");
        var f = player.GetAxis("Frenar");




        // Raw navigation axes go both to inputHorizontal/inputVertical and to movimientoEnUI.
        AccionesJugador.instance.inputHorizontal = player.GetAxisRaw("MovimientoEnUI_X");
        AccionesJugador.instance.inputVertical = player.GetAxisRaw("MovimientoEnUI_Y");
        AccionesJugador.instance.movimientoEnUI = new Vector2(AccionesJugador.instance.inputHorizontal, AccionesJugador.instance.inputVertical);
        float gas = g;
        float freno = f;
        AccionesJugador.instance.gas = gas;
        AccionesJugador.instance.freno = freno;
        // These actions fire on button release; among them only the camera change reads the press.
        AccionesJugador.instance.claxon = player.GetButtonUp("Claxon");
        AccionesJugador.instance.respawn = player.GetButtonUp("Respawn");
        AccionesJugador.instance.atras = player.GetButtonUp("Atras");
        AccionesJugador.instance.aceptar = player.GetButtonUp("Aceptar");
        AccionesJugador.instance.cambiarVistaUp = player.GetButtonDown("Cambiar Camara");
        AccionesJugador.instance.recolocarCamaraUp = player.GetButtonUp("Recolocar Camara");
        AccionesJugador.instance.menu = player.GetButtonUp("Pause");
        // Both pedals past 0.5 act as the handbrake and brake is then zeroed, e.g. gas 0.8 and
        // brake 0.7 give frenoDeMano true and freno 0.
        AccionesJugador.instance.frenoDeMano = AccionesJugador.instance.gas > 0.5f && AccionesJugador.instance.freno > 0.5f;
        if (AccionesJugador.instance.frenoDeMano) AccionesJugador.instance.freno = 0;

        // The cheat flag needs both camera buttons held in the same frame.
        AccionesJugador.instance.cheat = player.GetButton("Cambiar Camara") && player.GetButton("Recolocar Camara");


        float x = 0;
        x = player.GetAxisRaw("DireccionLanzamiento_X");
        float y = 0;
        y = player.GetAxisRaw("DireccionLanzamiento_Y");
       
        // A directional throw fires only when one axis passes ±0.8 and is larger than the other,
        // e.g. x 0.5, y 0.9 throws forward, while (0.85, 0.85) fires nothing; Down, Up and Hold
        // are all set together in that frame.
        float absX = Mathf.Abs(x);
        float absY = Mathf.Abs(y);

        
        //Lanzamiento delante

        if (y > 0.8f && absY > absX)
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonHold = true;
        }
        else if (y < -0.8f && absY > absX)//Detras
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonHold = true;
        }
        else if (x < -0.8f && absX > absY) //Izquierda
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonHold = true;
        }
        else if (x > 0.8f && absX > absY)//Derecha
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonHold = true;
        }

        // The stick direction is stored with axes swapped: vertical input goes to x and horizontal
        // input to y.
        AccionesJugador.instance.botonesLanzamiento.direccionStick.x = y;
        AccionesJugador.instance.botonesLanzamiento.direccionStick.y = x;
        // Either component past 0.4 requests a powerup throw, a lower bar than the 0.8 used for
        // the directional throws.
        if (Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.x) > 0.4f || Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.y) > 0.4f)
            AccionesJugador.instance.lanzarPowerup = true;

    }

    private void UpdatePC()
    {

        bool click;
        if (Input.GetKey(KeyCode.LeftShift))
            click = true;
        else if (Input.GetKey(KeyCode.DownArrow))
            click = true;
        else
            click = false;


        AccionesJugador.instance.inputHorizontal = player.GetAxis("Giro Volante");
        // The vertical axis name comes from InputManager's device when one exists, otherwise from
        // the mapping built in SaberDispositivosPSV.
        AccionesJugador.instance.inputVertical = player.GetAxis(InputManager.instance ? InputManager.instance.dispositivo.inputVerIzqStr : dispositivo.inputVerIzqStr);

        // UI movement is the raw axis times 3, so full deflection reads 3.
        AccionesJugador.instance.movimientoEnUI.x = player.GetAxisRaw("MovimientoEnUI_X") * 3f;
        AccionesJugador.instance.movimientoEnUI.y = player.GetAxisRaw("MovimientoEnUI_Y") * 3f;
        AccionesJugador.instance.aceptar = player.GetButtonUp("Aceptar");
        AccionesJugador.instance.atras = player.GetButtonUp("Atras");

        AccionesJugador.instance.cheat = player.GetButton("Cambiar Camara") && player.GetButton("Recolocar Camara");

        // This tests the locally detected dispositivo, not InputManager's, so the wheel extras can
        // run even though Update chose this method.
        if (dispositivo.jugandoConInput == Config.ConfigsInput.Volante)
        {
            // The Unity Input button only fills in aceptar when Rewired did not already report it.
            if(AccionesJugador.instance.aceptar == false)
                AccionesJugador.instance.aceptar = Input.GetButtonDown("Thrust_Equis");
            float inputHorDer, inputVerDer, absDer_x, absDer_y;
            inputHorDer = Input.GetAxis(dispositivo.inputHorDerStr);
            inputVerDer = Input.GetAxis(dispositivo.inputVerDerStr);
            absDer_y = Mathf.Abs(inputVerDer);
            absDer_x = Mathf.Abs(inputHorDer);

            // On the right stick, the larger axis past ±0.8 overrides one UI component with
            // exactly ±1, replacing the scaled value set above.
            if (inputVerDer > 0.8f && absDer_y > absDer_x)
                AccionesJugador.instance.movimientoEnUI.y = 1;
            else if (inputVerDer < -0.8f && absDer_y > absDer_x)
                AccionesJugador.instance.movimientoEnUI.y = -1;
            else if (inputHorDer < -0.8f && absDer_x > absDer_y)
                AccionesJugador.instance.movimientoEnUI.x = -1;
            else if (inputHorDer > 0.8f && absDer_x > absDer_y)
                AccionesJugador.instance.movimientoEnUI.x = 1;

        }

    }

    private void UpdateDualshock()
    {
        

    }

    private void UpdateVolantePs4()
    {
       


    }

    private void UpdateIOS()
    {

        player = Rewired.ReInput.players.GetPlayer(playerId);
        var joysticks = Rewired.ReInput.controllers.GetJoysticks();

        if (joysticks != null && joysticks.Length > 0)
        {
            if (Progreso.PlayerProgreso.instance.mandoConectado == false)
            {
                Debug.Log("Tenemos un Mando Conectado");
                Progreso.PlayerProgreso.instance.mandoConectado = true;
                Config.inputMenu = Config.InputEnMenu.Teclas;
                m_ControladorMenu.RecargarMenu();
            }
        }
        else
        {
            if (Progreso.PlayerProgreso.instance.mandoConectado)
            {
                Config.inputMenu = Config.InputEnMenu.Puntero;
                m_ControladorMenu.RecargarMenu();
                Progreso.PlayerProgreso.instance.mandoConectado = false;
            }

        }

        AccionesJugador.instance.inputHorizontal = player.GetAxisRaw("MovimientoEnUI_X");
        AccionesJugador.instance.inputVertical = player.GetAxisRaw("MovimientoEnUI_Y");
        AccionesJugador.instance.movimientoEnUI.x = player.GetAxisRaw("MovimientoEnUI_X");
        AccionesJugador.instance.movimientoEnUI.y = player.GetAxisRaw("MovimientoEnUI_Y");
        AccionesJugador.instance.atras = player.GetButtonUp("Atras");
        AccionesJugador.instance.aceptar = player.GetButtonUp("Aceptar");
    }

    /// <summary>
    /// Joystick names are compared in lowercase. Names containing controller are sorted into right
    /// sensor, left sensor or gamepad by further keywords, tested in that order. Any other
    /// non-empty name is taken as a wheel. A later joystick of the same kind replaces an earlier
    /// one.
    /// </summary>
    void SaberDispositivosPSV()
    {
        var joystickNames = Input.GetJoystickNames();

        JoyInput volante = new JoyInput("NONE", -1, DispositivosPosibles.volante);
        JoyInput sensorD = new JoyInput("NONE", -1, DispositivosPosibles.SensorDerecho);
        JoyInput sensorI = new JoyInput("NONE", -1, DispositivosPosibles.SensorIzquierdo);
        JoyInput mando = new JoyInput("NONE", -1, DispositivosPosibles.mando);

        // E.g. names ["Wireless Controller", "Wheel"] give mando joyNumber 1 and volante joyNumber
        // 2, and each counter ends at 1.
        for (int i = 0; i < joystickNames.Length; i++)
        {

            if (joystickNames[i].ToLower().Contains("controller") && joystickNames[i].ToLower().Contains("right"))
            {
                DispositivosPosibles dp = DispositivosPosibles.SensorDerecho;
                // Dispositivo es mano derecha
                sensorD = new JoyInput(joystickNames[0], i + 1, dp);

            }
            else if (joystickNames[i].ToLower().Contains("controller") && joystickNames[i].ToLower().Contains("left"))
            {
                DispositivosPosibles dp = DispositivosPosibles.SensorIzquierdo;
                // Dispositivo es mano izquierda
                sensorI = new JoyInput(joystickNames[0], i + 1, dp);
            }
            else if (joystickNames[i].ToLower().Contains("controller") && (joystickNames[i].ToLower().Contains("xbox") || joystickNames[i].ToLower().Contains("wireless")))
            {
                DispositivosPosibles dp = DispositivosPosibles.mando;
                // Dispositivo es mando
                mando = new JoyInput(joystickNames[0], i + 1, dp);
                numMandos++;
            }
            else
            {
                // Empty names are skipped, so they count as no device.
                if (joystickNames[i] != "")
                {
                    DispositivosPosibles dp = DispositivosPosibles.volante;
                    // Dispositivo es volante
                    volante = new JoyInput(joystickNames[0], i + 1, dp);
                    numVolante++;
                }
            }

        }

        // The joystick numbers found above become the _J suffix of Input Manager axis names. E.g.
        // a wheel at joyNumber 2 reads Thrust_Horizontal_J2, and a missing device yields the
        // suffix -1. The keyboard setup uses fixed _Teclado axis names, and any other setting
        // leaves dispositivo at its default.
        switch (Config.configInput)
        {
            case Config.ConfigsInput.teclado:

                string HIStr = "Mando_StickIzquierdoHorizontal_Teclado";
                string VIStr = "Mando_StickIzquierdoVertical_Teclado";
                string GasStr = "Mando_TriggerDerecho_Teclado";
                string FrenoStr = "Mando_TriggerIzquierdo_Teclado";

                string HDStr = "Mando_StickDerechoHorizontal_Teclado";
                string VDStr = "Mando_StickDerechoVertical_Teclado";
                dispositivo = new Dispositivo(Config.ConfigsInput.teclado, sensorI.joyNumber, sensorI.joyNumber, sensorD.joyNumber, sensorD.joyNumber, sensorD, sensorI, HIStr, VIStr, GasStr, FrenoStr, HDStr, VDStr);
                break;
            case Config.ConfigsInput.Volante:

                string HorStr = "Thrust_Horizontal_J" + volante.joyNumber;
                string VerStr = "";
                string GStr = "Thrust_Gas_J" + volante.joyNumber;
                string FStr = "Thrust_Freno_J" + volante.joyNumber;

                string HDerStr = volante.joyNumber.ToString();
                string VDerStr = volante.joyNumber.ToString();

                dispositivo = new Dispositivo(Config.ConfigsInput.Volante, volante.joyNumber, volante.joyNumber, volante.joyNumber, volante.joyNumber , volante, volante, HorStr, VerStr, GStr, FStr, HDerStr, VDerStr);
                break;

            case Config.ConfigsInput.Mando:

                string HIStr2 = "Mando_StickIzquierdoHorizontal_J" + mando.joyNumber;
                string VIStr2 = "Mando_StickIzquierdoVertical_J" + mando.joyNumber;
                string GasStr2 = "Mando_TriggerDerecho_J" + mando.joyNumber;
                string FrenoStr2 = "Mando_TriggerIzquierdo_J" + mando.joyNumber;

                string HDStr2 = "Mando_StickDerechoHorizontal_J" + mando.joyNumber;
                string VDStr2 = "Mando_StickDerechoVertical_J" + mando.joyNumber;
                dispositivo = new Dispositivo(Config.ConfigsInput.Mando, mando.joyNumber, mando.joyNumber, mando.joyNumber, mando.joyNumber, mando, mando, HIStr2, VIStr2, GasStr2, FrenoStr2, HDStr2, VDStr2);
                break;

            default:
                break;
        }

    }

}
