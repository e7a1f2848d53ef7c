/*
 * Shows the controls tutorial panel that matches the player's input setup, and switches drift-help
 * graphics by language. Start first adjusts the drift elements. It then shows the tracker-wheel
 * panel if a tracker is present, or else at most one panel chosen from Config.configInput and, for
 * VR-based modes, the headset sensor type reported by InputManager. On iOS the mobile panel is
 * shown in addition to that choice. The gamepad, keyboard and wheel panels also go through
 * CambiarRecolocarCamaraPorMirarAtrasNoVR, which toggles a camera-reset or look-back hint
 * depending on whether the game runs without VR.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TutorialControles : MonoBehaviour
{
    /// <summary>
    /// Panel references assigned in the inspector. Start activates only the ones it chooses; the
    /// rest keep the active state they were given in the scene.
    /// </summary>
    public GameObject panelVolante;
    public GameObject panelMandoNormalPs4;
    public GameObject panelMandoMovimientoPs4;
    public GameObject panelDobleMovePS4;
    public GameObject panelMoveVolante;
    public GameObject panelRudderMove;
    public GameObject panelIndex_only;
    public GameObject panleIndex_teclado;
    public GameObject panelIndex_Rudder;
    public GameObject PanelIndex_Volante;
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
    public GameObject panelTeclado;
    public GameObject panelTrackervolante;
    public GameObject panelCosmos_only;
    public GameObject panelCosmos_rudder;
    public GameObject PanelCosmos_Volante;
    public GameObject panelCosmos_teclado;
    public GameObject panel_movil;
    //Drift
    public int cantidad;
    public Image[] imagenFondo;
    public GameObject[] texto;
    public GameObject[] texto2;


    /// <summary>
    /// The order matters here. ModificarDrift always runs, but the tracker check returns before any
    /// input-specific panel, so tracker users see only the tracker-wheel panel.
    /// </summary>
    void Start()
    {
        ModificarDrift();
        if (Config.hayTracker == true)
        {
            panelTrackervolante.SetActive(true);
            return;
        }
        // The mobile panel is activated without returning, so the input switch below can still
        // activate a second panel.
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            panel_movil.SetActive(true);
        }

        switch (Config.configInput)
        {
            // Gamepad mode: Steam and Switch controllers get their own panels, and any other
            // sensor type falls back to the Xbox layout.
            case Config.ConfigsInput.Mando:
                if ( InputManager.instance.dispositivo.tipoDeSensor  == InputManager.TipoSensores.mandoSteam)
                {
                    panelMando_steam.SetActive(true);
                    CambiarRecolocarCamaraPorMirarAtrasNoVR(panelMando_steam.transform);
                    return;
                }
              

                if ( InputManager.instance.dispositivo.tipoDeSensor  == InputManager.TipoSensores.mandoSwitch)
                {
                    panelMando_Switch.SetActive(true);
                    CambiarRecolocarCamaraPorMirarAtrasNoVR(panelMando_Switch.transform);
                    return;
                }

				panelMando_Xbox.SetActive(true);
				
				CambiarRecolocarCamaraPorMirarAtrasNoVR(panelMando_Xbox.transform);
                return;
				
            // VR sensor modes check Index, WMR, Vive and Cosmos in turn, and anything else falls
            // back to the Oculus panel. The same pattern repeats for the keyboard, wheel and
            // rudder variants below. These VR panels skip CambiarRecolocarCamaraPorMirarAtrasNoVR,
            // so their hint children are left as authored.
            case Config.ConfigsInput.Sensores:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    panelIndex_only.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_only.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_Only.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    panelCosmos_only.SetActive(true);
                    return;
                }
                panelOculus_only.SetActive(true);
                return;

            case Config.ConfigsInput.SensorTeclado:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    panleIndex_teclado.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_Teclado.SetActive(true);
                    return;
                }

                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_teclado.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    panelCosmos_teclado.SetActive(true);
                    return;
                }
                panelOculus_teclado.SetActive(true);
                return;

            case Config.ConfigsInput.teclado:
                panelTeclado.SetActive(true);
                CambiarRecolocarCamaraPorMirarAtrasNoVR(panelTeclado.transform);
                return;

            case Config.ConfigsInput.Volante:
                panelVolante.SetActive(true);
                CambiarRecolocarCamaraPorMirarAtrasNoVR(panelVolante.transform);
                return;

            case Config.ConfigsInput.VolanteSensor:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    PanelIndex_Volante.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_volante.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_volante.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    PanelCosmos_Volante.SetActive(true);
                    return;
                }
                PanelOculus_Volante.SetActive(true);
                return;

            case Config.ConfigsInput.Rudder:
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.index)
                {
                    panelIndex_Rudder.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.wmr)
                {
                    panelWMR_rudder.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.vive)
                {
                    panelVive_rudder.SetActive(true);
                    return;
                }
                if (InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.cosmos)
                {
                    panelCosmos_rudder.SetActive(true);
                    return;
                }
                panelOculus_rudder.SetActive(true);
                return;

            // No panel is shown for this mode.
            case Config.ConfigsInput.MandoSixasis:
                return;


        }
    }

    /// <summary>
    /// Expects the panel to have direct children named "ResetCamera" and "MirarAtras".
    /// Transform.Find returns null when a name is missing, and the .gameObject access then throws.
    /// Without VR, the look-back hint is shown and the camera-reset hint hidden; with VR, the
    /// reverse.
    /// </summary>
    public void CambiarRecolocarCamaraPorMirarAtrasNoVR( Transform panel)
    {
        Debug.Log ( "Entro en cambiar texto");
        if (Config.juegoSinVR)
        {
            panel.Find("ResetCamera").gameObject.SetActive(false);
            panel.Find("MirarAtras").gameObject.SetActive(true);
            return;
        }

        panel.Find("ResetCamera").gameObject.SetActive(true);
        panel.Find("MirarAtras").gameObject.SetActive(false);
    }


    /// <summary>
    /// For each of the first cantidad entries, English and Spanish show the background image and
    /// the texto object and hide texto2. Any other language hides the first two and shows texto2.
    /// idiomaActual is compared against exact strings, so any other spelling or casing falls into
    /// the else branch. With cantidad at 0, nothing changes.
    /// </summary>
    public void ModificarDrift()
    {

        for (int i = 0; i < cantidad; i++)
        {
            if ((LanguageManager.instance.idiomaActual == "English") || (LanguageManager.instance.idiomaActual == "Spanish"))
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
