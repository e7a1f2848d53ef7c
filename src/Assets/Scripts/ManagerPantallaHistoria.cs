/*
 * Handles the story screen's only button: the first click, guarded by the shared botonClickado
 * flag, switches the UI back to the main menu and its top bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ManagerPantallaHistoria : ManagerPantallaBase {

	public void IrMenuPrincipal() {
		if (!botonClickado) {
			managerUI.mano.managerPantallaActual = managerUI.pantallaMainMenu;
			managerUI.ApagarTodasLasPantallas();
			managerUI.pantallaMainMenu.gameObject.SetActive(true);
			managerUI.ApagarObjetosBarraSuperior(true);

			botonClickado = true;
		}
			
	}
	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
