/*
 * Drives a settings screen: buttons step the static Config volume and steering-sensitivity values
 * by 0.1, move slider markers to match, and push volumes to the audio mixer through GameManager.
 * Quality cycles through three levels, shown as localized text and applied through ManagerCalidad.
 * On enable, the screen reloads the stored quality level and, one frame later, refreshes the
 * language and quality labels; on disable, settings are saved through PlayerProgreso. A
 * confirmation panel guards a progress reset that rewrites stored defaults, destroys the
 * GameManager object and loads the tutorial scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Progreso;

public class ManagerPantallaConfig : ManagerPantallaBase
{
	[Header ("Pantalla de Config")]
	public BotonUICursores botonResetProgress;
	public BotonUICursores botonXReset;
	public BotonUICursores botonIdiomas;
	public BotonUICursores botonMenosAQuality;
	public GameObject nivelSonidoMusica;
	public GameObject nivelSonidoFX;
	public GameObject nivelSonidoComentarista;
	public GameObject nivelSensibilidad;

	public GameObject quality;
	public TextMeshProUGUI textoCalidad;

	/// <summary>
	/// Quality shown on screen; loaded from "valorInicialCalidades" in OnEnable and advanced by
	/// CambiarCalidad.
	/// </summary>
	Calidad calidadActual;

	public GameObject seguroResetPanel;

	public TextMeshProUGUI textoIdioma;

	/// <summary>
	/// Values 0–2 are cast directly to and from stored ints and ManagerCalidad.Calidades, so their
	/// order and numbers matter.
	/// </summary>
	public enum Calidad {Low = 0, Medium = 1, High = 2 };

	/// <summary>
	/// Places each marker on local X at value × 170 and keeps Y and Z; e.g. a volume of 0.5 puts
	/// the marker at x = 85. It also moves the sensitivity marker.
	/// </summary>
	public void ActualizarNivelesDeSonido () 
	{
		nivelSonidoMusica.transform.localPosition = new Vector3(Config.volumenMusica * 170.00f, nivelSonidoMusica.transform.localPosition.y, nivelSonidoMusica.transform.localPosition.z);
		nivelSonidoFX.transform.localPosition = new Vector3(Config.volumenSFX * 170.00f, nivelSonidoFX.transform.localPosition.y, nivelSonidoFX.transform.localPosition.z);
		nivelSonidoComentarista.transform.localPosition = new Vector3(Config.volumenRadio * 170.00f, nivelSonidoComentarista.transform.localPosition.y, nivelSonidoComentarista.transform.localPosition.z);
		nivelSensibilidad.transform.localPosition = new Vector3(Config.sensibilidadVolante * 170.00f, nivelSensibilidad.transform.localPosition.y, nivelSensibilidad.transform.localPosition.z);
	}

	//Funciones de volumen
	public void SubirNivelSonidoMusica()
	{
		// The limit is checked before the 0.1 step is added.
		if (Config.volumenMusica < 1.0f)
		{
			Config.volumenMusica += 0.1f;
		}

		ActualizarNivelesDeSonido();

		// Sends the new value to the named mixer parameter after the marker has moved.
		GameManager.instance.ActualizarAudioMixer("Musica_Volumen", Config.volumenMusica); 
	}

	public void SubirNivelSonidoFX()
	{
		if (Config.volumenSFX < 1.0f)
		{
			Config.volumenSFX += 0.1f;
		}
		ActualizarNivelesDeSonido();

		GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX); 
	}

	public void SubirNivelSonidoComentarista()
	{
		if (Config.volumenRadio < 1.0f)
		{
			Config.volumenRadio += 0.1f;
		}
			
		ActualizarNivelesDeSonido();

		GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio); 
	}

	public void BajarNivelSonidoMusica()
	{
		// Steps down only while above 0.05; e.g. from 0.1 the step gives 0, and 0 then fails the
		// check.
		if(Config.volumenMusica > 0.05)
		{
			Config.volumenMusica -= 0.1f;
		}

		ActualizarNivelesDeSonido();

		GameManager.instance.ActualizarAudioMixer("Musica_Volumen", Config.volumenMusica); 
	}

	public void BajarNivelSonidoComentarista()
	{
		if (Config.volumenRadio > 0.05)
		{
			Config.volumenRadio -= 0.1f;
		}
		
		ActualizarNivelesDeSonido();

		GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio); 
	}

	public void BajarNivelSonidoFX()
	{
		if (Config.volumenSFX > 0.05)
		{
			Config.volumenSFX -= 0.1f;
		}

		ActualizarNivelesDeSonido();

		GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX); 
	}

		//Sensibilidad giro volante
	public void SubirSensibilidad()
	{
		// Sensitivity is not sent to the mixer; only its marker is refreshed.
		if (Config.sensibilidadVolante < 1.0f)
		{
			Config.sensibilidadVolante += 0.1f;
		}
		ActualizarNivelesDeSonido();
	}

	public void BajarSensibilidad()
	{
		if (Config.sensibilidadVolante > 0.0f)
		{
			Config.sensibilidadVolante -= 0.1f;
		}
		ActualizarNivelesDeSonido();

	}

	void ActualizarCalidadesUI()
	{
		// Stays empty if calidadActual matches none of the three cases, so the label is cleared.
		string calidadTexto = "";
		switch (calidadActual)
		{
		case Calidad.High:
			calidadTexto = LanguageManager.instance.DameTexto("#alto", textoCalidad);
			break;

		case Calidad.Low:
			calidadTexto = LanguageManager.instance.DameTexto("#bajo", textoCalidad);
			break;

		case Calidad.Medium:
			calidadTexto = LanguageManager.instance.DameTexto("#normal", textoCalidad);
			break;
		}

		textoCalidad.text = calidadTexto;
	}

	/// <summary>
	/// Runs on every hide, including the off/on toggle in CambiarIdioma, so settings are saved each
	/// time.
	/// </summary>
	void OnDisable()
	{
		PlayerProgreso.instance.GuardarSettings();
	}

	void OnEnable()
	{
		ActualizarNivelesDeSonido();

		// Falls back to 1 (Medium) when nothing is stored.
		int calidad = PersistentDataManager.GetInt("valorInicialCalidades", 1);
		calidadActual = (Calidad)calidad;


		StartCoroutine(CorotinaEsperar());
	}

	IEnumerator CorotinaEsperar()
	{
		// The language text is fetched now but assigned to the label only after a one-frame yield.
		string lenguaje = LanguageManager.instance.DameTexto(LanguageManager.instance.idiomaActual,textoIdioma);
		yield return null;
		textoIdioma.text = lenguaje;
		ActualizarCalidadesUI();
	}

	public void ResetearProgreso()
	{
		// Shows the confirmation panel and moves the cursor selection to botonXReset.
		seguroResetPanel.SetActive(true);
		this.managerUI.controladorCursores.CambiarBotonActual(botonXReset);
	}

	public void YesReset()
	{
			// Some stored defaults are rewritten from the current Config and ManagerCalidad
			// values, so those settings carry over the reset.
			PersistentDataManager.SetInt("valorInicialJugOnline", Config.kJugadoresParaComenzarPartida);
			PersistentDataManager.SetInt("valorInicialCalidades", (int)ManagerCalidad.Instance.calidadActual);
  

		    //Powerups
		List<Powerup.TipoPowerup> powerupsNotUnlocked = new List<Powerup.TipoPowerup>();

		// Casts 0–8 to build a list of nine powerup types.
		for (int i = 0; i < 9; i++)
		{
			Powerup.TipoPowerup power = (Powerup.TipoPowerup)i;
			powerupsNotUnlocked.Add(power);
		}

		string mask = "";
		// A nine-character mask, the same count as the list above.
		mask = "111111111";
		PersistentDataManager.SetString("valorInicialMascaraPowerUps", mask);
        // Race numbers are 1-based here, so race 1 uses index 0 of powerupsEnCarrera.
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[powerupsNotUnlocked.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = powerupsNotUnlocked.ToArray();

                PersistentDataManager.SetInt("valorInicialTipoInput", (int)Config.configInput);
				PersistentDataManager.SetInt("valorInicialMusica", (int)Config.volumenMusica);
				PersistentDataManager.SetInt("valorInicialVr", Config.juegoSinVR ? 0 : 1);
				PersistentDataManager.SetInt("valorInicialModoFormulaTK", Config.modoFormulaTK ? 1 : 0);
        PersistentDataManager.SetInt("haHechoTutorial", 0);

				// GameManager's object is destroyed before progress is reset and the tutorial
				// scene is requested.
				Destroy (GameManager.instance.gameObject);

        PlayerProgreso.instance.ResetearPlayerProgreso();
        LoadingCamera.instance.CargarEscena("EscenaTutorial", false);

        this.managerUI.controladorCursores.CambiarBotonActual(botonResetProgress);
		seguroResetPanel.SetActive(false);
	}

	public void NoReset()
	{
		seguroResetPanel.SetActive(false);
        this.managerUI.controladorCursores.CambiarBotonActual(botonResetProgress);
	}

	public void CambiarIdioma()
	{
		LanguageManager.instance.CambiarIdioma();
		textoIdioma.text = LanguageManager.instance.DameTexto (LanguageManager.instance.idiomaActual, textoIdioma);
		// Toggling the object runs OnDisable (saving settings) and then OnEnable (reloading
		// quality and relabeling in the new language).
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		this.managerUI.controladorCursores.CambiarBotonActual(botonIdiomas);
	}

	public void CambiarCalidad()
	{
		// Cycles Low → Medium → High → Low; e.g. High (2) + 1 = 3 exceeds 2 and wraps to Low.
		calidadActual = (Calidad)((int)calidadActual + 1);
		if((int)calidadActual > 2)
		{
			calidadActual = Calidad.Low;
		}

		ActualizarCalidadesUI ();

		// The cast depends on ManagerCalidad.Calidades using the same numbers as Calidad.
		ManagerCalidad.Instance.calidadActual = (ManagerCalidad.Calidades)calidadActual;
		ManagerCalidad.Instance.AplicarCalidad ();
	}


	public void Accept()
	{
		IrMainMenu ();
	}

	public void IrMainMenu()
	{
		// Hides every screen first, then shows the main menu and records it as
		// managerPantallaActual on managerUI.mano.
		managerUI.ApagarTodasLasPantallas();

		managerUI.pantallaMainMenu.gameObject.SetActive(true);
		managerUI.ApagarObjetosBarraSuperior(true);
		managerUI.mano.managerPantallaActual = managerUI.pantallaMainMenu;
	}
}
