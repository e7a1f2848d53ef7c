/*
 * Lets the player pick one of two buttons, Btn_Wheel or Btn_Joystick, with a horizontal UI axis
 * and confirm it with the Aceptar or Atras buttons. Start wraps each button in a focus helper and
 * focuses the wheel. Update moves the focus once per axis push and, once the CoolDown coroutine
 * has run, reports whether the wheel was chosen to the serialized ControladorSofaPc.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ControladorSeleccionarJoy : MonoBehaviour {

    // Estructura propia para guardar el estado del botón
    private struct BotonSelect {
        private GameObject conFoco;
        private GameObject sinFoco;

        private bool enFoco;

        /// <summary>
        /// Finds the children Fondos/ConFocus and Fondos/SinFocus; setFoco keeps exactly one of
        /// them active.
        /// </summary>
        public BotonSelect(Transform tBoton) {
            this.conFoco = tBoton.Find("Fondos/ConFocus").gameObject;
            this.sinFoco = tBoton.Find("Fondos/SinFocus").gameObject;
            this.enFoco = false;
        }
        public void setFoco(bool foco) {
            this.enFoco = foco;
            this.conFoco.SetActive(foco);
            this.sinFoco.SetActive(!foco);
        }
    }

    private BotonSelect botonWheel;
    private BotonSelect botonJoystick;

    /// <summary>
    /// 0 means the wheel has focus, 1 the joystick; its default of 0 matches the wheel being
    /// focused in Start.
    /// </summary>
    private int botonActivo;
    private bool puedoCambiar;

    [SerializeField]
	private ControladorSofaPc m_controlador;

	private bool cooldown;

	// Use this for initialization
	void Start () {
        this.botonWheel = new BotonSelect(transform.Find("Btn_Wheel"));
        this.botonJoystick = new BotonSelect(transform.Find("Btn_Joystick"));

        this.botonWheel.setFoco(true);
        this.puedoCambiar = true;

        StartCoroutine(CoolDown());
    }
	
	// Update is called once per frame
	void Update () {
        // Control del eje para seleccionar un botón en concreto
        if (Mathf.Abs(m_controlador.player.GetAxis("MovimientoEnUI_X"))>0.1f) {
            // The flag returns to true only when the axis falls to 0.1 or below, so holding the
            // stick toggles once rather than every frame.
            if (puedoCambiar) {
                this.puedoCambiar = false;
                if (this.botonActivo == 0) {
                    this.botonActivo = 1;
                    this.botonWheel.setFoco(false);
                    this.botonJoystick.setFoco(true);
                } else {
                    this.botonActivo = 0;
                    this.botonWheel.setFoco(true);
                    this.botonJoystick.setFoco(false);
                }
            }
        } else {
            this.puedoCambiar = true;
        }

        // Control de selección del botón actualmente activo
        if (m_controlador.player.GetButtonDown("Aceptar") || m_controlador.player.GetButtonDown("Atras")) {
            // Stays false for the first 0.5 seconds after Start, so presses in that window are
            // ignored.
            if (cooldown) {
                // Passes true when the wheel is active; Aceptar and Atras both confirm the current
                // choice.
                m_controlador.SeleccionarConMenuJoystick(this.botonActivo == 0);
            }
        }
    }

	private IEnumerator CoolDown()
	{
		yield return new WaitForSeconds(0.5f);
		cooldown = true;
	}
}
