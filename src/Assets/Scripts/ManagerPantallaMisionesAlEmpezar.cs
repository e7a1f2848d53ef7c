/*
 * Runs the mission screen shown before a race. It fills the XP bar and the localized easy and hard
 * mission texts, and shows spinning coins for missions completed but not yet collected. It can
 * also open a help panel that takes over the UI cursor. Inicializar refreshes all of this from
 * Start and OnEnable, and does nothing once EmpezarCarrera has stored its coroutine in empezando.
 * Starting a race sets the player car's upgrade level in Config, fades to black, destroys the
 * GameManager and ManagerSonidos singletons and loads the Inicio scene through LoadingCamera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Progreso;

public class ManagerPantallaMisionesAlEmpezar : ManagerPantallaBase {
	public RotarObjeto rotarMoneda1;
	public RotarObjeto rotarMoneda2;

	public Image imagenBarraExperiencia;
	public TextMeshProUGUI textoBarraXP;

	public AnimationCurve curva;
	public TextMeshProUGUI textoMisionFacil;
	public TextMeshProUGUI textoMisionDificil;

	public GameObject botonAyuda1;
	public GameObject botonAyuda2;

	public GameObject menuInfoMisiones;
	public TextMeshProUGUI textoAyuda;
    public TextMeshProUGUI textoReach;
	public bool esPanelAyuda;

	/// <summary>
	/// Cursor button that had focus when the help panel opened, restored by CerrarMenuInfoMisiones;
	/// it stays null until the panel is first opened.
	/// </summary>
	BotonUICursores botonAnterior;

	public BotonUICursores botonAceptarMenuInfo;

	/// <summary>
	/// Set by EmpezarCarrera and never cleared here, so once a race is starting Inicializar returns
	/// at once.
	/// </summary>
	Coroutine empezando;

	public void VolverSeleccionCircuito() {
		managerUI.ApagarTodasLasPantallas();
		managerUI.pantallaProgresoOffline.gameObject.SetActive(true);
		// Moves the cursor straight to the offline screen's opening button.
		managerUI.controladorCursores.CambiarBotonActual(managerUI.pantallaProgresoOffline.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true, false);
	}

	public void CambiarEstadoBoton(int numeroBoton) {
	}
	public void AbrirMenuInfoMisiones (int opc) {
		ActualizarTextoAyudasMisiones(opc);
		menuInfoMisiones.SetActive(true);
		// The focused button must be saved before CambiarBotonActual moves focus to the accept
		// button, or closing the panel could not return to it.
		botonAnterior = managerUI.controladorCursores.botonAcual;
		managerUI.controladorCursores.CambiarBotonActual(botonAceptarMenuInfo, ControladorUICursores.Direcciones.ninguna, true, false);
	}

	public void CerrarMenuInfoMisiones () {
		menuInfoMisiones.SetActive(false);
		managerUI.controladorCursores.CambiarBotonActual(botonAnterior, ControladorUICursores.Direcciones.ninguna, true, false);
	}

	/// <summary>
	/// opc 0 shows the general XP help, 1 the easy mission's help and 2 the hard mission's; any
	/// other value leaves the text unchanged. Mission help keys are the ayuda string with spaces
	/// removed and "#" prepended.
	/// </summary>
	public void ActualizarTextoAyudasMisiones (int opc) {
		switch (opc) {
			case 0:
                textoAyuda.text = LanguageManager.instance.DameTexto("#AyudaXP", textoAyuda);
				break;
			case 1:
                string ayuda1 = managerUI.playerProgreso.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda;
                ayuda1 = ayuda1.Replace(" ", "");
				ayuda1 = LanguageManager.instance.DameTexto("#" + ayuda1, textoAyuda);
				textoAyuda.text = ayuda1;
				break;
			case 2:
				string ayuda2 = managerUI.playerProgreso.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda;
				ayuda2 = ayuda2.Replace(" ", "");
				ayuda2 = LanguageManager.instance.DameTexto("#" + ayuda2, textoAyuda);
				textoAyuda.text = ayuda2;
				break;
		}
	}

	void EncenderBotonesAyuda() {
		if (managerUI) {

            // An empty help string hides that mission's help button; nothing in this class turns a
            // button back on.
            if (managerUI.playerProgreso.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda == "") {
				botonAyuda1.SetActive(false);
			}
			if (managerUI.playerProgreso.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda == "") {
				botonAyuda2.SetActive(false);
			}
		}
	}

	void ActualizarMisionesEnPantalla() {
		// These checks enable coin rotation for any state other than not completed; the switches
		// below then set rotation and visibility for the two states they handle.
		if (Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision != MisionActual.EstadoMision.sinCompletar) {
			rotarMoneda1.enabled = true;
		}
		if (Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.estadoMision != MisionActual.EstadoMision.sinCompletar) {
			rotarMoneda2.enabled = true;
		}

        string descripcionDificil = managerUI.playerProgreso.misionDificilQueMeTocaHacer.tipoMisionDatos.descripcion;
        // Removing spaces and prepending "#" turns a description such as "Win N races" into the
        // lookup key "#WinNraces".
        descripcionDificil = descripcionDificil.Replace(" ", "");
        descripcionDificil = LanguageManager.instance.DameTexto("#" + descripcionDificil, textoMisionDificil);
        // Each "N" in the localized text becomes the mission's parametroN, so with parametroN 3
        // "Win N races" reads "Win 3 races".
        descripcionDificil = descripcionDificil.Replace("N", managerUI.playerProgreso.misionDificilQueMeTocaHacer.parametroN.ToString());

        string descripcionFacil = managerUI.playerProgreso.misionFacilQueMeTocaHacer.tipoMisionDatos.descripcion;
        descripcionFacil = descripcionFacil.Replace(" ", "");
        descripcionFacil = LanguageManager.instance.DameTexto("#" + descripcionFacil, textoMisionFacil);
        descripcionFacil = descripcionFacil.Replace("N", managerUI.playerProgreso.misionFacilQueMeTocaHacer.parametroN.ToString());




        textoMisionDificil.text = descripcionDificil;
        textoMisionFacil.text = descripcionFacil;




        switch (managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision){
            case MisionActual.EstadoMision.sinCompletar:
                rotarMoneda2.enabled = false;
                rotarMoneda2.gameObject.SetActive(false);
                break;
            case MisionActual.EstadoMision.completadaSinCobrar:
                rotarMoneda2.enabled = true;
                rotarMoneda2.gameObject.SetActive(true);
                break;

        }

        switch (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision)
        {
            case MisionActual.EstadoMision.sinCompletar:
                rotarMoneda1.enabled = false;
                rotarMoneda1.gameObject.SetActive(false);
                break;
            case MisionActual.EstadoMision.completadaSinCobrar:
                rotarMoneda1.enabled = true;
                rotarMoneda1.gameObject.SetActive(true);
                break;

        }
    }

    public void Inicializar() {
		// Skips everything while managerUI is unassigned or once a race start is under way.
		if (!managerUI || empezando != null) {
			return;
		}

		EncenderBotonesAyuda();
		ActualizarBarraExperiencia();
		managerUI.mano.managerPantallaActual = managerUI.pantallaFinPartida;
		ActualizarMisionesEnPantalla();
	}

	void ActualizarBarraExperiencia() {
		if (!managerUI) {
			return;
		}

        // Without the reach label, the method stops before touching the bar and the XP text as
        // well.
        if(textoReach == null) {
            return;
        }

		int experienciaActual = PlayerProgreso.instance.puntosXp;
		textoBarraXP.text = experienciaActual + "/" + managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual();
		float experienciaParaCompletarMision = (float) managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual();
		// Casting to float first makes 150 of 300 give 0.5 rather than integer 0.
		imagenBarraExperiencia.fillAmount = (float)experienciaActual / experienciaParaCompletarMision;

		
        string reach = LanguageManager.instance.DameTexto("#Reach", textoReach);
        // Only an "N" with a space on each side is replaced, so "Reach N XP" with a requirement of
        // 300 becomes "Reach 300 XP".
        reach = reach.Replace(" N ", " "+managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual().ToString() + " ");
        textoReach.text = reach;
	}

	void Start () {
		Inicializar();
	}

	void Update() {
	}

	void OnEnable () {
        botonClickado = false;

        // noPermitirEsc is cleared before the refresh and estoyMisionesComenzarPartida is set
        // after it, each only when managerUI is assigned.
        if (managerUI) {
			managerUI.noPermitirEsc = false;
		}

		Inicializar();

		if (managerUI) {
			managerUI.estoyMisionesComenzarPartida = true;
		}
    }

	void OnDisable() {
		if (!managerUI) {
			return;
		}

		// Closes the help panel so it is not open the next time the screen is shown.
		ResetearPantalla();
		managerUI.noPermitirEsc = false;
	}

	public void ResetearPantalla() {
		menuInfoMisiones.SetActive(false);
	}

	public void EmpezarCarrera() {
		// Keeping the coroutine handle makes later Inicializar calls return early while the race
		// loads.
		empezando = StartCoroutine(DestruirGameManagerYCargarInicio());
	}

	IEnumerator DestruirGameManagerYCargarInicio() {
		// The upgrade level is looked up by the name of the car prefab on the selector's current
		// platform and stored in the static Config before the scene changes.
		Config.porcentajeMejoraDeCochePlayer = managerUI.playerProgreso.NivelDelCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre( managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name));
		// Waits for the fade to black before destroying anything, so the teardown and scene change
		// happen behind the black screen.
		yield return LoadingCamera.instance.ActivarPantallaNegraSync(1);
		// Each singleton is destroyed only if an instance exists.
		if (GameManager.instance) {
			Destroy(GameManager.instance.gameObject);
		}
		if (ManagerSonidos.instance) {
			Destroy(ManagerSonidos.instance.gameObject);
		}
		LoadingCamera.instance.CargarEscena("Inicio");
	}

}
