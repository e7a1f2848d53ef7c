/*
 * Shows the controls help panel that matches the current input setup each time this object is
 * enabled. OnEnable first switches the language-dependent hint elements. It then reads
 * Config.configInput and, for setups that can involve a headset or pad,
 * InputManager.instance.dispositivo.tipoDeSensor, and activates one panel. Finally it calls
 * ReactivarPantallaBotones, which makes the same choice again to find that panel's PantallaBotones
 * component and restart it. For pad, keyboard-only and wheel-only setups, it also swaps the camera
 * button through CambiarRecolocarCamaraPorMirarAtrasNoVR.
 */
using UnityEngine;
using UnityEngine.UI;
using Progreso;
public class ControladorPanelControles : MonoBehaviour
{
    /// <summary>
    /// Used for the Volante setup, which activates this panel without checking the sensor type.
    /// </summary>
    public GameObject panelVolante;

    public GameObject panelMandoNormalPs4;

    public GameObject panelMandoMovimientoPs4;

    public GameObject panelMoveVolante;

    public GameObject paneldobleMovePS4;

    public GameObject panelRudderMove;

    /// <summary>
    /// The Index, Oculus, Vive, WMR and Cosmos groups below each hold one panel per setup (sensors
    /// only, rudder, wheel, keyboard). The sensor type picks the group and Config.configInput picks
    /// the panel within it.
    /// </summary>
    public GameObject panelIndex_only;
    public GameObject panleIndex_teclado;
    public GameObject panelIndex_Rudder;
    public GameObject PanelIndex_Volante;

    /// <summary>
    /// Pad panels chosen in the Mando case: Steam, Switch (panelMando_Switch) or Xbox for any other
    /// sensor type.
    /// </summary>
    public GameObject panelMando_steam;
    public GameObject panelMando_Xbox;

    public GameObject panelOculus_only;
    public GameObject panelOculus_rudder;
    public GameObject PanelOculus_Volante;
    public GameObject panelOculus_teclado;

    public GameObject panelVive_Only;
    public GameObject panelVive_rudder;
    public GameObject panelVive_volante;
    public GameObject panelVive_teclado;

    public GameObject panelWMR_only;
    public GameObject panelWMR_rudder;
    public GameObject panelWMR_volante;
    public GameObject panelWMR_Teclado;

    public GameObject panelMando_Switch;
    /// <summary>
    /// Used for the teclado setup, which activates this panel without checking the sensor type.
    /// </summary>
    public GameObject panelTeclado;

    //Esto es de lod ddos tracker que además de estar activo el Tracker, también se tiene que tener un volante fisico para tenerlo puesto sobre las piernas
    public GameObject panelTracker_volante;

    public GameObject panelCosmos_only;
    public GameObject panelCosmos_rudder;
    public GameObject PanelCosmos_Volante;
    public GameObject panelCosmos_teclado;

    GameObject ultimoPanel;

    /// <summary>
    /// How many entries of imagenFondo, texto and texto2 ModificarDrift walks through. It must not
    /// exceed the length of any of the three arrays, or the indexing throws
    /// IndexOutOfRangeException.
    /// </summary>
    public int cantidad;
    /// <summary>
    /// Entries with the same index belong together: the background image and texto are shown for
    /// English or Spanish, and texto2 is shown for every other language.
    /// </summary>
    public Image[] imagenFondo;
    public GameObject[] texto;
    public GameObject[] texto2;
    /// <summary>
    /// Runs every time the object becomes active. The chosen panel is activated before
    /// ReactivarPantallaBotones runs, because toggling a component's enabled flag only fires its
    /// OnEnable while its GameObject is active.
    /// </summary>
    private void OnEnable()
    {
        ModificarDrift();
        // Each case activates one panel. In sensor cases, a sensor type not matched by an earlier
        // check falls through to the Oculus panel of that setup. For example, Rudder with a Vive
        // activates panelVive_rudder, while Rudder with a tracker activates panelOculus_rudder.
        switch (Config.configInput)
        {

            case Config.ConfigsInput.Mando:

                // Any sensor type other than mandoSteam or mandoSwitch, including headset types,
                // shows the Xbox pad panel.
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSteam)
                {
                    panelMando_steam.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSwitch)
                {
                    panelMando_Switch.SetActive(true);
                }

                else
                {
                    panelMando_Xbox.SetActive(true);
                }


                break;

            case Config.ConfigsInput.Sensores:

                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    panelIndex_only.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_only.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_Only.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {

                    panelCosmos_only.SetActive(true);
                }
                else
                {
                    panelOculus_only.SetActive(true);
                }

                break;


            // Sensors combined with keyboard: same sensor chain as Sensores, but it picks each
            // group's keyboard panel.
            case Config.ConfigsInput.SensorTeclado:

                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    panleIndex_teclado.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_Teclado.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_teclado.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    panelCosmos_teclado.SetActive(true);
                }

                else
                {
                    panelOculus_teclado.SetActive(true);
                }
                break;
            // Keyboard-only and wheel-only setups ignore the sensor type entirely.
            case Config.ConfigsInput.teclado:

                panelTeclado.SetActive(true);
                break;
            case Config.ConfigsInput.Volante:

                panelVolante.SetActive(true);
                break;
            // Only this case checks for the tracker sensor, which has a single wheel panel and no
            // other variants.
            case Config.ConfigsInput.VolanteSensor:

                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    PanelIndex_Volante.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_volante.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_volante.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
                {
                    panelTracker_volante.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    PanelCosmos_Volante.SetActive(true);
                }
                else
                {
                    PanelOculus_Volante.SetActive(true);
                }

                break;


            // Rudder follows the same chain as Sensores, with no tracker branch.
            case Config.ConfigsInput.Rudder:


                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    panelIndex_Rudder.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_rudder.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_rudder.SetActive(true);
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    panelCosmos_rudder.SetActive(true);
                }

                else
                {
                    panelOculus_rudder.SetActive(true);
                }


                break;
        }


        // Called last so that the restart acts on the panel activated above.
        ReactivarPantallaBotones();
    }

    /// <summary>
    /// Repeats the panel choice made in OnEnable and turns that panel's PantallaBotones off and on
    /// again. Unity then calls its OnDisable and OnEnable, so its setup runs again even if the
    /// panel was already active. The Sensores and Rudder cases do nothing here.
    /// </summary>
    public void ReactivarPantallaBotones()
    {
        // Every case that uses botones_panel first replaces this value with the component fetched
        // from the chosen panel.
        PantallaBotones botones_panel = new PantallaBotones();
        switch (Config.configInput)
        {
            case Config.ConfigsInput.Mando:

                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSteam)
                {
                    // If the panel has no PantallaBotones, GetComponent returns null and the next
                    // line throws. Every panel reached here therefore needs that component.
                    botones_panel = panelMando_steam.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.mandoSwitch)
                {
                    botones_panel = panelMando_Switch.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else
                {
                    botones_panel = panelMando_Xbox.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;

                }

                // The camera button swap runs only for the pad, teclado and Volante setups.
                CambiarRecolocarCamaraPorMirarAtrasNoVR(botones_panel.transform);

                break;

            // Sensor-only setups get no component restart and no camera button swap.
            case Config.ConfigsInput.Sensores:


                break;

            case Config.ConfigsInput.SensorTeclado:

                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    botones_panel = panleIndex_teclado.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    botones_panel = panelWMR_Teclado.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    botones_panel = panelVive_teclado.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else
                {
                    botones_panel = panelOculus_teclado.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }
                break;
            case Config.ConfigsInput.teclado:

                botones_panel = panelTeclado.GetComponent<PantallaBotones>();

                botones_panel.enabled = false;
                botones_panel.enabled = true;

                CambiarRecolocarCamaraPorMirarAtrasNoVR(botones_panel.transform);
                break;
            case Config.ConfigsInput.Volante:

                // In the Volante case the camera button swap runs before the restart, while the
                // pad and keyboard cases swap after it.
                botones_panel = panelVolante.GetComponent<PantallaBotones>();

                CambiarRecolocarCamaraPorMirarAtrasNoVR(botones_panel.transform);

                botones_panel.enabled = false;
                botones_panel.enabled = true;
                break;
            case Config.ConfigsInput.VolanteSensor:

                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    botones_panel = PanelIndex_Volante.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    botones_panel = panelWMR_volante.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    botones_panel = panelVive_volante.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker)
                {
                    botones_panel = panelTracker_volante.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                else
                {
                    botones_panel = PanelOculus_Volante.GetComponent<PantallaBotones>();

                    botones_panel.enabled = false;
                    botones_panel.enabled = true;
                }

                break;


            case Config.ConfigsInput.Rudder:

                break;
        }
    }

    /// <summary>
    /// Chooses which camera button the given panel shows. In a game without VR (Config.juegoSinVR
    /// true), ResetCamera is hidden and MirarAtras shown; with VR it is the reverse. Transform.Find
    /// without a slash looks only at direct children, so both must be direct children with these
    /// exact names, or Find returns null and the call throws.
    /// </summary>
    public void CambiarRecolocarCamaraPorMirarAtrasNoVR(Transform panel)
    {
        if (Config.juegoSinVR)
        {
            panel.Find("ResetCamera").gameObject.SetActive(false);
            panel.Find("MirarAtras").gameObject.SetActive(true);

        }
        else
        {
            panel.Find("ResetCamera").gameObject.SetActive(true);
            panel.Find("MirarAtras").gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// Runs over the first cantidad entries and chooses between two sets of hint elements by the
    /// exact, case-sensitive language name. For example, with cantidad 2 and idiomaActual "French",
    /// both backgrounds are disabled, both texto objects hidden and both texto2 objects shown.
    /// </summary>
    public void ModificarDrift()
    {
        for (int i = 0; i < cantidad; i++)
        {
            if (LanguageManager.instance.idiomaActual == "English" || LanguageManager.instance.idiomaActual == "Spanish")
            {
                imagenFondo[i].enabled = true;
                texto[i].SetActive(true);
                texto2[i].SetActive(false);
            }
            else
            {
                imagenFondo[i].enabled = false;
                texto[i].SetActive(false);
                texto2[i].SetActive(true);
            }
        }
    }
}
