using UnityEngine;

public class PantallaUICursores : MonoBehaviour {

	ControladorUICursores m_controlador;

	/// <summary>
	/// Opcional. Al abrir esta pantalla se cambia automáticamente al boton seleccionado.
	/// </summary>
	[SerializeField] public BotonUICursores botonAlAbrirPantalla;

	void OnEnable() {

		// The controller must be on the parent. Without it the screen changes nothing.
		if(m_controlador == null) m_controlador = transform.parent.GetComponent<ControladorUICursores>();
		if(m_controlador == null) return;
	
		// Sensor-based inputs keep the current focus.
		if( Config.configInput == Config.ConfigsInput.Sensores ||
			Config.configInput == Config.ConfigsInput.VolanteSensor ||
			Config.configInput == Config.ConfigsInput.SensorTeclado ) return;
		// The old button loses focus before the new one takes over. The new button must have a
		// DummyAnimacionBoton.
		if(botonAlAbrirPantalla != null) {
		m_controlador.botonAcual.Cambiarfoco(false,0);
		m_controlador.botonAcual = botonAlAbrirPantalla;
		if(botonAlAbrirPantalla.GetComponent<DummyAnimacionBoton>().caso !=6 ) //no lo pillo pero es asi si no empieza a petar
			botonAlAbrirPantalla.Cambiarfoco(false,0);
		}

		if(m_controlador.managerUi) m_controlador.managerUi.selectorCoche.estoyCarreraRapida = false;
	}
}
