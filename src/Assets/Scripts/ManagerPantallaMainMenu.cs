/*
 * Drives the main menu screen. Each public method is a button handler. Unless botonClickado is
 * already set, it records the target screen in managerUI.mano, hides the screens through managerUI
 * and activates the chosen one. On enable, a coroutine waits 0.1 seconds, clears the flag and
 * fills the three progress labels from managerUI and localized text. The offline button can send
 * the player to the end-of-game screen instead, when stored mission flags and XP say so.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class ManagerPantallaMainMenu : ManagerPantallaBase {
	public TextMeshProUGUI porcentajeTallerUI;
	public TextMeshProUGUI porcentajeTrofeosUI;
	public TextMeshProUGUI porcentajeMultiplayerUI;

    public Image imagenCromoDificil;
    public Image imagenCromoFacil;
    public Image imagenDificilCompletado;
    public Image imagenFacilCompletado;
    public Sprite cromoCompletado;
    public Sprite cromoNoCompletado;
    public Sprite tipoCromoAccesorio;
    public Sprite tipoCromoCircuito;
    public Sprite tipoCromoCoche;
    public Sprite tipoCromoClaxon;
    public Sprite tipoCromoDerrape;
    public Sprite tipoCromoRango;
    public Sprite tipoCromoMonedas;


    /// <summary>
    /// At scene start, makes the main menu the only active screen and calls
    /// ApagarObjetosBarraSuperior with true, as the other routes back to this menu do.
    /// </summary>
    void Start () {
        managerUI.ApagarTodasLasPantallas();
        managerUI.pantallaMainMenu.gameObject.SetActive(true);
        managerUI.ApagarObjetosBarraSuperior(true);
	}
	
    void OnEnable()
    {
        StartCoroutine(CorotinaOnEnable());
    }

    IEnumerator CorotinaOnEnable() {

        // The labels are written 0.1 seconds after enabling, so for that moment they still show
        // their previous text.
        yield return new WaitForSeconds(0.1f);
        botonClickado = false;

        porcentajeTallerUI.text = managerUI.DimePorcentajeTaller() + "% " + LanguageManager.instance.DameTexto("#TextoCompletado", porcentajeTallerUI);
        porcentajeTrofeosUI.text = managerUI.DimePorcentajeTrofeos() + "% " + LanguageManager.instance.DameTexto("#TrofeosConseguidos", porcentajeMultiplayerUI);
        porcentajeMultiplayerUI.text = LanguageManager.instance.DameTexto("#RangoObtenido", porcentajeMultiplayerUI);
        // The localized rank text is a template: Replace swaps every "N" in it for the player's
        // rank, so "Rank N" with rank 4 reads "Rank 4".
        porcentajeMultiplayerUI.text = porcentajeMultiplayerUI.text.Replace("N", managerUI.playerProgreso.GetRango().ToString());
    }


    public void IrProgresoOffLine() {
        if (!botonClickado)
        {
			// Diverts only when both stored AntiguoEstadoMision values equal 1 (missing keys read
			// as 0) and XP reaches the easy mission's requirement; 500 XP against 500 qualifies,
			// 499 does not.
			if(PersistentDataManager.GetInt("AntiguoEstadoMision1", 0) == 1 && PersistentDataManager.GetInt("AntiguoEstadoMision2", 0) == 1 && managerUI.playerProgreso.puntosXp >= managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual()){
				managerUI.ApagarTodasLasPantallas();
				managerUI.mano.managerPantallaActual = managerUI.pantallaFinPartida;
				managerUI.pantallaFinPartida.gameObject.SetActive(true);
				managerUI.pantallaProgresoOffline.gameObject.SetActive(false);
				managerUI.ApagarObjetosBarraSuperior(false);
			} else {
				managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOffline;
				// botonClickado is still false here, so AbrirPantallaOffline passes its own guard
				// and then sets the flag.
				AbrirPantallaOffline();
			}
        }

    }


    public void IrProgresoOnLine() {
        if (!botonClickado)
        {
            managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOnline;
            managerUI.ApagarTodasLasPantallas();
            managerUI.pantallaProgresoOnline.gameObject.SetActive(true);
			botonClickado = true;
            managerUI.ApagarObjetosBarraSuperior(false);
        }
    }

    public void IrCarreraRapida() {
        if (!botonClickado)
        {
            managerUI.mano.managerPantallaActual = managerUI.pantallaCarreraRapida;
            managerUI.ApagarTodasLasPantallas();
            managerUI.pantallaCarreraRapida.gameObject.SetActive(true);
        }
    }



    public void IrOpciones() {
        if (!botonClickado)
        {
            managerUI.mano.managerPantallaActual = managerUI.pantallaConfig;
            managerUI.ApagarTodasLasPantallas();
            managerUI.pantallaOpciones.gameObject.SetActive(true);
            botonClickado = true;
        }
    }

    public void IrTaller() {
        if (!botonClickado)
        {
            managerUI.ApagarTodasLasPantallas();
            managerUI.pantallaTaller.gameObject.SetActive(true);
            managerUI.mano.managerPantallaActual = managerUI.pantallaTaller;
            botonClickado = true;

            //para que no se vea oscuridad por detras del taller, pues es SubDisabled
            managerUI.fondoTK.SetActive(false);

        }
    }

    void AbrirPantallaOffline() {
        if (!botonClickado)
        {
            managerUI.ApagarTodasLasPantallas();
            managerUI.pantallaProgresoOffline.gameObject.SetActive(true);
            managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOffline;
            botonClickado = true;
        }
    }

	/// <summary>
	/// Clearing the flag on disable lets the buttons respond on the next visit even before the
	/// delayed coroutine runs.
	/// </summary>
	void OnDisable() {
		botonClickado = false;
	}
}
