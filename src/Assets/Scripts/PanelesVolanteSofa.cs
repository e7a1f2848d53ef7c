/*
 * Runs a three-step series of wheel setup panels on the sofa screen, then starts the game through
 * ControladorSofaPc. Each frame, Update first sets which button on the current panel looks
 * focused, based on the wheel's rotation type or on horizontal input. After a one-second cooldown
 * it then treats Aceptar, Atras or a triggered sensor value as a press. A press on panel1 moves to
 * panel2, a press on panel2 runs AccionBoton for the focused button, and a press on panel3 saves
 * tutorial flags and starts the game. Each showing is counted in persistent data, and later
 * showings skip the unrecognised-wheel panel.
 */
using Rewired;
using UnityEngine;

public class PanelesVolanteSofa : MonoBehaviour
{
    /// <summary>
    /// Pairs the focused and unfocused backgrounds under one button so that only one of them is
    /// visible at a time.
    /// </summary>
    private struct BotonSelect
    {
        private GameObject conFoco;
        private GameObject sinFoco;
        private bool enFoco;

        public BotonSelect(Transform tBoton)
        {
            // Both children must exist under Fondos; otherwise Find returns null and reading
            // gameObject throws.
            conFoco = tBoton.Find("Fondos/ConFocus").gameObject;
            sinFoco = tBoton.Find("Fondos/SinFocus").gameObject;
            enFoco = false;
        }

        public void setFoco(bool foco)
        {
            enFoco = foco;
            conFoco.SetActive(foco);
            sinFoco.SetActive(!foco);
        }
    }

    /// <summary>
    /// The current step, which advances only through CambioDePanel, in the order panel1, panel2,
    /// panel3.
    /// </summary>
    private PanelesVolanteSofa.Paneles panelActual;
    public GameObject panel180;
    public GameObject panelFFB;
    public GameObject panelUnk;
    private ControladorSofaPc controladorSofa;
    private PanelesVolanteSofa.BotonSelect botonAceptar1;
    private PanelesVolanteSofa.BotonSelect botonAceptar;
    private PanelesVolanteSofa.BotonSelect botonCerrar;
    private PanelesVolanteSofa.BotonSelect botonCerrar3;
    /// <summary>
    /// The focused button on panel2: 0 is accept, 1 is close and -1 is none, in which case a press
    /// does nothing.
    /// </summary>
    private int botonActivo;
    /// <summary>
    /// Lets the horizontal axis toggle focus only once per deflection; it becomes true again only
    /// when the stick returns inside the 0.1 dead zone. It starts false, so a neutral frame must
    /// come first.
    /// </summary>
    private bool puedoCambiar;
    private int numero;
    /// <summary>
    /// Seconds since the last accepted press; input is ignored until it reaches 1. It starts at 0,
    /// so input is also ignored for the first second after the component is created.
    /// </summary>
    private float tiempoParaVolver;
    private int cargarControl;

    private void Start()
    {
        this.panelActual = PanelesVolanteSofa.Paneles.panel1;
        this.controladorSofa = base.transform.Find("/ControladorSofa").GetComponent<ControladorSofaPc>();
        this.botonAceptar = new PanelesVolanteSofa.BotonSelect(base.transform.Find("PanelFFB/A"));
        this.botonCerrar = new PanelesVolanteSofa.BotonSelect(base.transform.Find("PanelFFB/B"));
        this.botonAceptar1 = new PanelesVolanteSofa.BotonSelect(base.transform.Find("Panel180/A"));
        this.botonCerrar3 = new PanelesVolanteSofa.BotonSelect(base.transform.Find("PanelUnk/A"));
        // The accept buttons start focused, which matches botonActivo's default of 0.
        this.botonAceptar.setFoco(true);
        this.botonAceptar1.setFoco(true);
        this.botonCerrar3.setFoco(true);
        this.puedoCambiar = false;
        // When VR is in use, the parent of the panels is moved to a fixed local pose.
        if (!Config.juegoSinVR)
        {
            this.panel180.transform.parent.localEulerAngles = new Vector3(0f, 0f, 0f);
            this.panel180.transform.parent.localPosition = new Vector3(0.1f, -17f, -5.8f);
        }
        // Counts how many times these panels have been shown across sessions; AccionBoton treats a
        // value above 1 as a later showing.
        this.numero = PersistentDataManager.GetInt("VecesMostradosPanelesVolante", 0);
        this.numero++;
        PersistentDataManager.SetInt("VecesMostradosPanelesVolante", this.numero);
    }

    private void OnEnable()
    {
        // Shows panel180 again each time the component is enabled; on the first enable this runs
        // before Start.
        this.panel180.SetActive(true);
    }

    private void Update()
    {
        if (this.panelActual == PanelesVolanteSofa.Paneles.panel1)
        {
            Debug.Log("panel 1");
            Debug.Log(this.controladorSofa.volanteSolo);
            // With the wheel alone, the accept button is always focused; otherwise it is focused
            // only while the rotation type is 1.
            if (!this.controladorSofa.volanteSolo)
            {
                Debug.Log(this.controladorSofa.controlesJugadorSofa.tipoDeRotacion);
                if (this.controladorSofa.controlesJugadorSofa.tipoDeRotacion == 1)
                {
                    this.botonAceptar1.setFoco(true);
                }
                else
                {
                    this.botonAceptar1.setFoco(false);
                }
            }
            else
            {
                this.botonAceptar1.setFoco(true);
            }
        }
        if (this.panelActual == PanelesVolanteSofa.Paneles.panel2)
        {
            // Example: with the wheel alone, pushing the stick past 0.1 toggles focus from 0 to 1,
            // and holding it keeps 1; once the axis falls back inside the dead zone, the next push
            // toggles back to 0.
            if (this.controladorSofa.volanteSolo)
            {
                if (Mathf.Abs(this.controladorSofa.player.GetAxis("MovimientoEnUI_X")) > 0.1f)
                {
                    if (this.puedoCambiar)
                    {
                        this.puedoCambiar = false;
                        if (this.botonActivo == 0)
                        {
                            this.botonActivo = 1;
                            this.botonAceptar.setFoco(false);
                            this.botonCerrar.setFoco(true);
                        }
                        else
                        {
                            this.botonActivo = 0;
                            this.botonAceptar.setFoco(true);
                            this.botonCerrar.setFoco(false);
                        }
                    }
                }
                else
                {
                    this.puedoCambiar = true;
                }
            }
            else if (this.controladorSofa.controlesJugadorSofa.tipoDeRotacion == 1)
            {
                this.botonActivo = 0;
                this.botonAceptar.setFoco(true);
                this.botonCerrar.setFoco(false);
            }
            else if (this.controladorSofa.controlesJugadorSofa.tipoDeRotacion == 2)
            {
                this.botonActivo = 1;
                this.botonAceptar.setFoco(false);
                this.botonCerrar.setFoco(true);
            }
            else
            {
                this.botonActivo = -1;
                this.botonAceptar.setFoco(false);
                this.botonCerrar.setFoco(false);
            }
        }
        if (this.panelActual == PanelesVolanteSofa.Paneles.panel3 && !this.controladorSofa.volanteSolo)
        {
            if (this.controladorSofa.controlesJugadorSofa.tipoDeRotacion == 1)
            {
                this.botonCerrar3.setFoco(true);
            }
            else
            {
                this.botonCerrar3.setFoco(false);
            }
        }
        // The cooldown: a press resets tiempoParaVolver to 0, so the next press is accepted only
        // about one second later.
        if (this.tiempoParaVolver < 1f)
        {
            this.tiempoParaVolver += Time.deltaTime;
            this.puedoPasar = false;
        }
        else
        {
            this.puedoPasar = true;
        }
        if (!this.puedoPasar)
        {
            return;
        }
        // Reset every frame so that a sensor value from an earlier frame cannot count as a press.
        this.cargarControl = 0;
        if (!Config.juegoSinVR)
        {
            // In VR, the right sensor takes priority over the left when both are triggered.
            if (this.controladorSofa.controlesJugadorSofa.triggerSensorDer)
            {
                this.cargarControl = this.controladorSofa.controlesJugadorSofa.tipoDeControlDer;
            }
            else if (this.controladorSofa.controlesJugadorSofa.triggerSensorIzq)
            {
                this.cargarControl = this.controladorSofa.controlesJugadorSofa.tipoDeControlIzq;
            }
        }
        // Aceptar and Atras act the same here; a control type of 23 or 24 from a triggered sensor
        // also counts as a press.
        if (this.controladorSofa.player.GetButtonDown("Aceptar") || this.controladorSofa.player.GetButtonDown("Atras") || this.cargarControl == 23 || this.cargarControl == 24)
        {
            this.tiempoParaVolver = 0f;
            switch (this.panelActual)
            {
                case PanelesVolanteSofa.Paneles.panel1:
                    this.CambioDePanel();
                    PersistentDataManager.SetInt("mensajesVolanteMostrados", 1);
                    return;
                case PanelesVolanteSofa.Paneles.panel2:
                    if (this.botonActivo == -1)
                    {
                        return;
                    }
                    this.AccionBoton(this.botonActivo);
                    PersistentDataManager.SetInt("mensajesVolanteMostrados", 5);
                    return;
                case PanelesVolanteSofa.Paneles.panel3:
                    // Both branches set the tutorial flag to 2; the message counter becomes 1 if
                    // the flag was already non-zero, and 2 otherwise.
                    if (PersistentDataManager.GetInt("haHechoTutorial", 0) != 0)
                    {
                        PersistentDataManager.SetInt("haHechoTutorial", 2);
                        PersistentDataManager.SetInt("mensajesVolanteMostrados", 1);
                    }
                    else
                    {
                        PersistentDataManager.SetInt("haHechoTutorial", 2);
                        PersistentDataManager.SetInt("mensajesVolanteMostrados", 2);
                    }
                    this.controladorSofa.IniciarJuego();
                    return;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Hides the current panel and shows the next one; from panel3 it starts the game instead.
    /// </summary>
    private void CambioDePanel()
    {
        switch (this.panelActual)
        {
            case PanelesVolanteSofa.Paneles.panel1:
                this.panel180.SetActive(false);
                this.panelFFB.SetActive(true);
                this.panelActual = PanelesVolanteSofa.Paneles.panel2;
                return;
            case PanelesVolanteSofa.Paneles.panel2:
                this.panelFFB.SetActive(false);
                this.panelUnk.SetActive(true);
                this.panelActual = PanelesVolanteSofa.Paneles.panel3;
                // The localized text holds a '|' marking where the wheel name is inserted; the
                // label is the third child of panelUnk.
                string[] array = LanguageManager.instance.DameTexto("#DetectadoVolanteUn").Split(new char[]
                {
                '|'
                });
                this.panelUnk.transform.GetChild(2).GetComponent<UnityEngine.UI.Text>().text = array[0] + this.controladorSofa.nombreVolante + array[1];
                return;
            case PanelesVolanteSofa.Paneles.panel3:
                this.controladorSofa.IniciarJuego();
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// An accion of 1 accepts; any other value opens an external web page and quits the
    /// application.
    /// </summary>
    public void AccionBoton(int accion)
    {
        if (accion == 1)
        {
            // On any showing after the first, the unrecognised-wheel flag is cleared, so the game
            // starts directly with counter 5. On the first showing, an unrecognised wheel leads to
            // panel3, and a recognised one starts the game with counter 2.
            if (this.numero > 1)
            {
                this.controladorSofa.volanteNoReconocido = false;
            }
            if (this.controladorSofa.volanteNoReconocido)
            {
                this.CambioDePanel();
                return;
            }
            if (this.numero > 1)
            {
                PersistentDataManager.SetInt("mensajesVolanteMostrados", 5);
            }
            else
            {
                PersistentDataManager.SetInt("mensajesVolanteMostrados", 2);
            }
            this.controladorSofa.IniciarJuego();
            return;
        }
        Application.OpenURL("https://support.logi.com/hc/en-gb/articles/360024850133--Downloads-G29-Driving-Force-Racing-");
        Application.Quit();
    }

    /// <summary>
    /// Update sets this every frame from the cooldown, so this initial value is overwritten before
    /// it is read.
    /// </summary>
    private bool puedoPasar = true;

    public enum Paneles
    {
        panel1,
        panel2,
        panel3
    }
}
