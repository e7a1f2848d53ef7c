/*
 * Fixes the startup configuration for a non-VR build with pointer menus and keyboard input, and
 * scales the window from the screen resolution. After two seconds it loads either the tutorial
 * scene or the main menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Progreso;

public class PantallaStart : MonoBehaviour {
    // Use this for initialization
    void Start () {

		Config.plataforma = GameManager.PlataformaJuego.Ios;
		Config.inputMenu = Config.InputEnMenu.Puntero;
		Config.juegoSinVR = true;
		Config.modoAR = false;
		Debugs.contadorFPS = false;
		Config.configInput = Config.ConfigsInput.teclado;
		Debugs.kCongelarIAAlEmpezar = false;
		Debugs.kDebugDeshabilitarRespawnIAPorQuieto = false;
		Debugs.kDebugDeshabilitarRespawnJugadorPorQuieto = false;
		Config.cantidadDeIAs = 7;
		PersistentDataManager.SetInt("haHechoTutorial", 2);
		// The base size is 75% of the screen, then divided by 1, 2, 4 or 8 according to the stored
		// Resolucion level; for example, 1920x1080 gives 1440x810, and level 2 gives 360x202 after
		// truncation.
		int anchoActual = Mathf.RoundToInt( Screen.currentResolution.width * 0.75f );
		int altoActual = Mathf.RoundToInt( Screen.currentResolution.height * 0.75f );
		PlayerProgreso.instance.resolucionPantalla = new Vector2(anchoActual, altoActual);
		int nivelResolucion = PersistentDataManager.GetInt("Resolucion", 0);
		float divisor = 1f;
		if(nivelResolucion == 1) divisor = 2f;
		else if(nivelResolucion == 2) divisor = 4f;
		else if(nivelResolucion == 3) divisor = 8f;

		divisor = 1f/divisor;
		anchoActual = (int) (anchoActual * divisor);
		altoActual = (int) (altoActual * divisor);

		Screen.SetResolution(anchoActual, altoActual, FullScreenMode.FullScreenWindow);
        StartCoroutine(Arrancar());
    }

    IEnumerator Arrancar()
    {
        yield return WaitsForCorutines.dameEspera(2f);
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            LoadingCamera.instance.CargarEscena("EscenaTutorial", false);
        }
        else
        {
				LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
        }
    }
}
