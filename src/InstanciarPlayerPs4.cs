/*
 * Runs the PS4 control-selection scene. Awake sets the platform. Start fades to black and either
 * spawns the VR player from the "dinamicas" bundle or sets up the flat-screen sprites. It then
 * recentres the camera and starts SaberDispositivos, and after three seconds fades back in and
 * sets cargaTerminada. SaberDispositivos polls the devices once a second while "Escenasofa" is
 * active. It passes the results to ElegirTipoDeControl, which toggles each device's connected,
 * selected and unavailable icons. It also swaps each pilot model's material when that state
 * changes. Update accepts keys only while cargaTerminada is true and cargando is null, and Return
 * starts ConfigurarYCargar.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using VolumetricFogAndMist;

public class InstanciarPlayerPs4 : MonoBehaviour
{
    private bool cargaTerminada;

    private bool headsetEncontrado;

    private bool algunMandoElegido;

    public GameObject imgMandoCON;

    public GameObject imgMandoDES;

    public GameObject imgMandoSixasisCON;

    public GameObject imgMandoSixasisDES;

    public GameObject imgMoveVolanteCON;

    public GameObject imgMoveVolanteSel;

    public GameObject imgMoveVolanteDES;

    public GameObject imgVolanteCON;

    public GameObject imgVolanteDES;

    public GameObject imgMovesCON;

    public GameObject imgMovesSel;

    public GameObject imgMovesDES;

    public GameObject imgMoveRudderCON;

    public GameObject imgMoveRudderSel;

    public GameObject imgMoveRudderDES;

    public GameObject selecControl;

    public ScriptSofa pilotoController;

    public ScriptSofa pilotoControllerSixasis;

    public ScriptSofa pilotoWheel;

    public ScriptSofa pilotoWheelSensor;

    public ScriptSofa pilotoMoves;

    public ScriptSofa pilotoRudder;

    /// <summary>
    /// The b_piloto* flags record the material state last applied to each ScriptSofa, so
    /// CambiarMaterial is called only when the state flips.
    /// </summary>
    private bool b_pilotoController;

    private bool b_pilotoControllerSixasis;

    private bool b_pilotoWheel;

    private bool b_pilotoWheelSensor;

    private bool b_pilotoMoves;

    private bool b_pilotoRudder;

    private static double c;

    private static double a = 2.0;

    private static double b = 3.0;

    private int[] handles;

    private Coroutine saberDispC;

    private Coroutine corPN;

    [SerializeField]
    private DetectorRudder detectorRudder;

    public GameObject[] vrReq;

    public GameObject[] imgRecom;

    public GameObject prefabMandoVive;

    public Transform posPlayerVR;

    private Transform camera;

    public ControlesJugadorSofa controlesJugadorSofa;

    public GameObject spriteXMandoNoVR;

    public GameObject spriteCuadradoMandoNoVR;

    public Text version;

    private Coroutine cargando;

    public Transform posCabeza;

    public Transform posCabezaNoVR;

    private DispositivosPosiblesPS4 miDispositivo;

    private bool mando;

    private bool move;

    private bool twoMove;

    private bool wheel;

    private bool rudder;

    /// <summary>
    /// Stays false until the first poll in SaberDispositivos, so the X sprite cannot show before
    /// devices have been checked.
    /// </summary>
    private bool wheelCheck;

    public Text panelManoSeleccionada;

    private int maxControllers = 4;

    [DllImport("forceFeedbackVolantePs4", EntryPoint = "add_numbers")]
    private static extern double add_numbers(double a, double b);

    private void Awake()
    {
        // Set in Awake so the platform is known before any Start method reads Config.
        Config.plataforma = GameManager.PlataformaJuego.PS4;
    }

    private System.Collections.IEnumerator Start()
    {
        Config.modoZurdo = false;
        this.cargaTerminada = false;
        XRSettings.eyeTextureResolutionScale = 1.8f;
        // Keeps the screen black while the player and camera are set up.
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(989f);
        if (!Config.juegoSinVR)
        {

            string nombrePrefab = "PlayerPS4";
            // Uses the "dinamicas" bundle that Inicio caches, and places the player at
            // posPlayerVR's position, rotation and scale.
            GameObject goPlayer = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombrePrefab);
            goPlayer.transform.position = this.posPlayerVR.position;
            goPlayer.transform.eulerAngles = this.posPlayerVR.eulerAngles;
            goPlayer.transform.localScale = this.posPlayerVR.localScale;
            // The scene camera is turned off so the spawned player's head camera takes over.
            // Camera.main must exist at this point.
            Camera.main.gameObject.SetActive(value: false);
            ControladorPlayerPS4 controladorPlayer = goPlayer.GetComponent<ControladorPlayerPS4>();
            this.camera = controladorPlayer.tCabeza;
            // Adds ControlJugadorSofaPs4 at runtime and gives it the spawned player.
            // ElegirTipoDeControl reads its tipoDeControl values from this component.
            this.controlesJugadorSofa = (base.gameObject.AddComponent(typeof(ControlJugadorSofaPs4)) as ControlesJugadorSofa);
            this.controlesJugadorSofa.goPlayer = goPlayer;
            // Volumetric fog components on the head are disabled when present. The null checks
            // allow heads without them.
            VolumetricFog nieblaVolumetrica = controladorPlayer.tCabeza.GetComponent<VolumetricFog>();
            if (nieblaVolumetrica)
            {
                nieblaVolumetrica.enabled = false;
            }
            VolumetricFogPosT nieblaVolumetricaPosT = controladorPlayer.tCabeza.GetComponent<VolumetricFogPosT>();
            if (nieblaVolumetricaPosT)
            {
                nieblaVolumetricaPosT.enabled = false;
            }
        }
        else
        {
            // On the first run wheelCheck is still false, so the square sprite is shown. Update
            // applies the same rule again after polling starts.
            if (!this.wheel && Config.juegoSinVR && this.wheelCheck)
            {
                this.spriteCuadradoMandoNoVR.SetActive(value: false);
                this.spriteXMandoNoVR.SetActive(value: true);
            }
            else
            {
                this.spriteCuadradoMandoNoVR.SetActive(value: true);
                this.spriteXMandoNoVR.SetActive(value: false);
            }
            this.selecControl.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            this.version.text = "P" + 95;
        }
        this.RecolocarCamara();
        // Starts polling only if it is not already running. The handle is cleared when the loop
        // ends or in OnDisable.
        if (this.saberDispC == null)
        {
            this.saberDispC = base.StartCoroutine(this.SaberDispositivos());
        }
        Progreso.PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera = false;
        yield return null;
        this.corPN = null;
        // Holds the black screen for three more seconds before fading in. Input is accepted only
        // after cargaTerminada is set.
        yield return new WaitForSeconds(3f);
        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(0.2f);
        this.cargaTerminada = true;

    }

    private bool HeadSetCheck()
    {
        return XRSettings.enabled;
    }

    private void Update()
    {
        // Runs every frame, before the input gate below, so the sprites follow the latest poll
        // even while loading.
        if (!this.wheel && Config.juegoSinVR && this.wheelCheck)
        {
            this.spriteCuadradoMandoNoVR.SetActive(value: false);
            this.spriteXMandoNoVR.SetActive(value: true);
        }
        else
        {
            this.spriteCuadradoMandoNoVR.SetActive(value: true);
            this.spriteXMandoNoVR.SetActive(value: false);
        }
        if (!this.cargaTerminada || this.cargando != null)
            return;

        if (Input.GetKeyDown(KeyCode.A))
        {
            RecolocarCamara();
        }

        // Stops all coroutines, including device polling, and marks mando, move and wheel as
        // present before loading. The null check keeps a single ConfigurarYCargar running.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            base.StopAllCoroutines();
            mando = true;
            move = true;
            wheel = true;
            if (cargando == null)
            {
                cargando = StartCoroutine(ConfigurarYCargar(1));
            }
        }
    }

    /// <summary>
    /// Moves the camera's parent rig so that the camera ends up on the reference point. For
    /// example, a camera at (1,2,0) with a target at (0,1,0) gives an offset of (1,1,0), and the
    /// parent moves by -(1,1,0). In VR the parent also copies posCabeza's rotation and is turned
    /// back by the head's local yaw, so the head faces posCabeza's direction. The parent's pitch
    /// and roll are then cleared.
    /// </summary>
    public void RecolocarCamara()
    {
        if (Config.juegoSinVR)
        {
            Vector3 desfaseCamara = Camera.main.transform.position - this.posCabezaNoVR.position;
            // Requires Camera.main to have a parent, because only the parent is moved.
            Camera.main.transform.parent.position -= desfaseCamara;
        }
        else
        {
            Vector3 position = this.posCabeza.position;
            Vector3 desfaseCamara = this.camera.position - position;
            this.camera.parent.position -= desfaseCamara;
            float y = -this.camera.localRotation.eulerAngles.y;
            this.camera.parent.rotation = this.posCabeza.rotation;
            this.camera.parent.Rotate(Vector3.up, y);
            this.camera.parent.transform.eulerAngles = new Vector3(0f, this.camera.parent.transform.eulerAngles.y, 0f);
        }
    }

    private System.Collections.IEnumerator ConfigurarYCargar(int botonPulsado)
    {
        // Clearing cargaTerminada blocks key input in Update for the rest of the transition.
        this.cargaTerminada = false;
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(0.5f);
        // Destroys the object named "DestruirAlIrmeDeLaEscena" when it exists, after the screen is
        // fully black.
        GameObject destruirAlIrmeDeLaEscena = GameObject.Find("DestruirAlIrmeDeLaEscena");
        if (destruirAlIrmeDeLaEscena)
        {
            UnityEngine.Object.Destroy(destruirAlIrmeDeLaEscena);
        }
        yield return null;
    }

    private System.Collections.IEnumerator SaberDispositivos()
    {
        WaitForSeconds espera = WaitsForCorutines.dameEspera(1f);
        // Loops while "Escenasofa" is the active scene and re-polls once a second. The handle is
        // cleared when the loop exits.
        while (SceneManager.GetActiveScene() == SceneManager.GetSceneByName("Escenasofa"))
        {
            this.mando = this.DualShock4Check();
            // Move controllers and the rudder count only in VR. twoMove needs at least two move
            // controllers.
            this.move = (this.MoveCheck() > 0 && !Config.juegoSinVR);
            this.twoMove = (this.MoveCheck() > 1 && !Config.juegoSinVR);
            this.wheel = this.WheelCheck();
            this.rudder = (this.rudderCheck() && !Config.juegoSinVR);
            this.wheelCheck = true;
            ElegirTipoDeControl(this.mando, this.move, this.wheel, this.rudder);
            yield return espera;
        }
        this.saberDispC = null;
    }

    /// <summary>
    /// The control types read as 0 for move plus wheel, 1 for two moves and 2 for rudder. Both
    /// sides are -1 when no ControlesJugadorSofa exists, so nothing shows as selected. Each device
    /// shows CON when it is available and not chosen, Sel when it is chosen, and DES when it is
    /// unavailable. For example, with VR, move, a wheel and tipoControlDer 0, imgMoveVolanteSel is
    /// on and imgMoveVolanteCON is off. twoMove is read from the field, not from a parameter.
    /// </summary>
    private void ElegirTipoDeControl(bool mando, bool move, bool volante, bool rudder)
    {
        int tipoControlDer = -1;
        int tipoControlIzq = -1;
        if (this.controlesJugadorSofa != null)
        {
            tipoControlDer = this.controlesJugadorSofa.tipoDeControlDer;
            tipoControlIzq = this.controlesJugadorSofa.tipoDeControlIzq;
        }
        this.imgMandoCON.SetActive(mando);
        this.imgMandoSixasisCON.SetActive(mando && !Config.juegoSinVR);
        this.imgMoveVolanteCON.SetActive(move && tipoControlDer != 0 && tipoControlIzq != 0 && volante && !Config.juegoSinVR);
        this.imgVolanteCON.SetActive(volante);
        this.imgMovesCON.SetActive(twoMove && tipoControlDer != 1 && tipoControlIzq != 1 && !Config.juegoSinVR);
        this.imgMoveRudderCON.SetActive(move && rudder && tipoControlDer != 2 && tipoControlIzq != 2 && !Config.juegoSinVR);
        this.imgMoveVolanteSel.SetActive(move && (tipoControlDer == 0 || tipoControlIzq == 0) && volante && !Config.juegoSinVR);
        this.imgMovesSel.SetActive(twoMove && (tipoControlDer == 1 || tipoControlIzq == 1) && !Config.juegoSinVR);
        this.imgMoveRudderSel.SetActive(move && rudder && (tipoControlDer == 2 || tipoControlIzq == 2) && !Config.juegoSinVR);
        this.imgMandoDES.SetActive(!mando);
        this.imgMandoSixasisDES.SetActive(!mando || Config.juegoSinVR);
        this.imgMoveVolanteDES.SetActive(!move || !volante || Config.juegoSinVR);
        this.imgVolanteDES.SetActive(!volante);
        this.imgMovesDES.SetActive(!twoMove || Config.juegoSinVR);
        this.imgMoveRudderDES.SetActive(!move || !rudder || Config.juegoSinVR);
        // Fires only when the stored flag disagrees with the DES icon. The pilot gets the active
        // material when DES is hidden, and the flag is updated to match. activeInHierarchy is
        // false when a parent is inactive, so in that case the device is treated as available.
        if ((!this.b_pilotoController && !this.imgMandoDES.activeInHierarchy) || (this.b_pilotoController && this.imgMandoDES.activeInHierarchy))
        {
            this.pilotoController.CambiarMaterial(!this.imgMandoDES.activeInHierarchy);
            this.b_pilotoController = !this.imgMandoDES.activeInHierarchy;
        }
        if ((!this.b_pilotoControllerSixasis && !this.imgMandoSixasisDES.activeInHierarchy) || (this.b_pilotoControllerSixasis && this.imgMandoSixasisDES.activeInHierarchy))
        {
            this.pilotoControllerSixasis.CambiarMaterial(!this.imgMandoSixasisDES.activeInHierarchy);
            this.b_pilotoControllerSixasis = !this.imgMandoSixasisDES.activeInHierarchy;
        }
        if ((!this.b_pilotoWheel && !this.imgVolanteDES.activeInHierarchy) || (this.b_pilotoWheel && this.imgVolanteDES.activeInHierarchy))
        {
            this.pilotoWheel.CambiarMaterial(!this.imgVolanteDES.activeInHierarchy);
            this.b_pilotoWheel = !this.imgVolanteDES.activeInHierarchy;
        }
        if ((!this.b_pilotoWheelSensor && !this.imgMoveVolanteDES.activeInHierarchy) || (this.b_pilotoWheelSensor && this.imgMoveVolanteDES.activeInHierarchy))
        {
            this.pilotoWheelSensor.CambiarMaterial(!this.imgMoveVolanteDES.activeInHierarchy);
            this.b_pilotoWheelSensor = !this.imgMoveVolanteDES.activeInHierarchy;
        }
        if ((!this.b_pilotoMoves && !this.imgMovesDES.activeInHierarchy) || (this.b_pilotoMoves && this.imgMovesDES.activeInHierarchy))
        {
            this.pilotoMoves.CambiarMaterial(!this.imgMovesDES.activeInHierarchy);
            this.b_pilotoMoves = !this.imgMovesDES.activeInHierarchy;
        }
        if ((!this.b_pilotoRudder && !this.imgMoveRudderDES.activeInHierarchy) || (this.b_pilotoRudder && this.imgMoveRudderDES.activeInHierarchy))
        {
            this.pilotoRudder.CambiarMaterial(!this.imgMoveRudderDES.activeInHierarchy);
            this.b_pilotoRudder = !this.imgMoveRudderDES.activeInHierarchy;
        }
    }

    private bool DualShock4Check()
    {
        return false;
    }

    private int MoveCheck()
    {
        return 0;
    }

    private bool WheelCheck()
    {
        return false;
    }

    private bool rudderCheck()
    {
        return this.detectorRudder.isRudderConnected();
    }

    /// <summary>
    /// Stops both tracked coroutines and any others, and clears the handles so null checks read
    /// them as not running.
    /// </summary>
    private void OnDisable()
    {
        if (this.saberDispC != null)
        {
            base.StopCoroutine(this.saberDispC);
        }
        if (this.cargando != null)
        {
            base.StopCoroutine(this.cargando);
        }
        base.StopAllCoroutines();
        this.saberDispC = null;
        this.cargando = null;
    }

    public void EnviarMailProblemaControles()
    {
    }

    /// <summary>
    /// Hides the device selection UI and the laser points, then shows the left- or right-handed
    /// message from LanguageManager. After two seconds it starts ConfigurarYCargar and stores it in
    /// cargando.
    /// </summary>
    private System.Collections.IEnumerator ApagarTodoYDejarPanelDeManoSeleccionada()
    {
        this.imgMandoCON.transform.root.gameObject.SetActive(false);
        this.selecControl.transform.gameObject.SetActive(false);
        this.panelManoSeleccionada.transform.parent.gameObject.SetActive(true);
        if (this.controlesJugadorSofa.puntoLaserIzquierdo != null)
        {
            this.controlesJugadorSofa.puntoLaserIzquierdo.gameObject.SetActive(false);
        }
        if (this.controlesJugadorSofa.puntoLaserDerecho != null)
        {
            this.controlesJugadorSofa.puntoLaserDerecho.gameObject.SetActive(false);
        }
        if (Config.modoZurdo)
        {
            this.panelManoSeleccionada.text = LanguageManager.instance.DameTexto("#ModoZurdoActivado");
        }
        else
        {
            this.panelManoSeleccionada.text = LanguageManager.instance.DameTexto("#ModoDiestroActivado");
        }
        yield return WaitsForCorutines.dameEspera(2f);
        this.cargando = StartCoroutine(this.ConfigurarYCargar(4));
    }

    private enum DispositivosPosiblesPS4
    {
        Mando, MandoSixasis, moveVolante, volante, move3Drudder
    }
}
