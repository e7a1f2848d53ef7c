/*
 * A UI button that, while flagged as selected, reads the player's UI press every frame and turns
 * it into a horizontal steering value: +1 or -1 depending on esFlechaDerecha, or 0 when not
 * pressed. Focus changes play the focus or unfocus animation from an AnimacionBoton found on this
 * object or its parent. The pause-menu hook forwards this button's indice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BotonUI : MonoBehaviour {
    
	public UnityEvent EnClick;
	public Image miImagen;
	public Color colorACambiar = Color.cyan;
	public Color colorBaseACambiar = Color.white;
	public string parametro = "";

	public int indice = 0;

    public ManagerPantallaPause pantallaPause;

    public ControladorUICursores controladorBotones;

	AnimacionBoton m_animacion;

	bool enFoco = false;
    

    public bool esFlechaDerecha;


	private void Awake()
	{
		miImagen = GetComponent<Image>();
	}

    void Start () {

		miImagen = GetComponent<Image>();
    }

    private bool seleccionado;

    /// <summary>
    /// Update does nothing until this is called with true; once it is called with false,
    /// giroHorizontal is no longer written and keeps its last value.
    /// </summary>
    public void Seleccionado(bool _seleccionado) {
        seleccionado = _seleccionado;
    }

    public bool botonEspecialDeSeleccionado = false;

    void Update () {
        if (seleccionado) {
            if (AccionesJugador.instance.PressEnUIUp) {
                if (controladorBotones) {
                    controladorBotones.pantallaTaller.CerrarMenus();
                    controladorBotones.jugEscoger.PuedoMoverme();
                    // With the sensor-based input configurations, focus is not moved back to the
                    // buy button.
                    if(Config.configInput != Config.ConfigsInput.Sensores && Config.configInput != Config.ConfigsInput.VolanteSensor && Config.configInput != Config.ConfigsInput.SensorTeclado) {
                        controladorBotones.CambiarBotonActual(controladorBotones.botonComprar, ControladorUICursores.Direcciones.ninguna);
                    }
                }
                if (esFlechaDerecha)
                    AccionesJugador.instance.giroHorizontal = 1;
                else
                    AccionesJugador.instance.giroHorizontal = -1;
            }
            else {
                AccionesJugador.instance.giroHorizontal = 0;
            }
        }
    }

    public void EnCambioDeFoco(bool focus)
	{
		if(focus)
		{
			// The enFoco guard turns repeated focus or unfocus calls into no-ops, so each
			// animation plays only on an actual change.
			if(enFoco == false)
			{
				enFoco = true;
				if(!m_animacion)
				{
					m_animacion = GetComponent<AnimacionBoton>();
					if(!m_animacion)//lo busco en los padres
					{
						m_animacion = transform.parent.GetComponent<AnimacionBoton>();
					}
				}
				m_animacion.AnimacionFocus(true, esFlechaDerecha);
			}
		}
		else
		{
			if(enFoco == true)
			{
				enFoco = false;
				if(!m_animacion)
				{
					m_animacion = GetComponent<AnimacionBoton>();
					if(!m_animacion)//lo busco en los padres
					{
						m_animacion = transform.parent.GetComponent<AnimacionBoton>();
					}
				}
				m_animacion.AnimacionUnfocus();
			}
		}
	}

    public void CambiarSeleccionadoMenuPausa() {
        if (pantallaPause) {
            pantallaPause.CambiarSeleccionado(indice);
        }
    }
}
