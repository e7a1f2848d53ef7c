/*
 * Shows the mission screen. It displays an experience bar and the current easy and hard missions
 * with completion checks. It also shows sprites for each mission's reward type and completed
 * state, all read from managerUI.playerProgreso. ActualizarMisionesYExperienciaEnPantalla rebuilds
 * the whole display from Start, from OnEnable and after RecogerPremios, so the screen follows the
 * progress data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Progreso;

public class ManagerPantallaMisiones : ManagerPantallaBase {
	public Image barraDeExperiencia;
	public TextMeshProUGUI textoExperienciaDentroDeBarra;
	public TextMeshProUGUI textoExperienciaNecesariaParaSubirDeNivel;
	public TextMeshProUGUI textoMisionDificil;
    public TextMeshProUGUI textoMisionFacil;
    public Image checkMisionDificil;
    public Image checkMisionFacil;
    public Sprite checkMisionNoCompletada;
    public Sprite checkMisionCompletada;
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
    float porcentajeDeBarraDeExperiencia;
	/// <summary>
	/// Kept as a float so dividing the int experienciaActual by it is done in floating point rather
	/// than as integer division.
	/// </summary>
	float totalDeExperienciaParaSubirDeNivel;
    int experienciaActual;

	public void VolverALMenuPrincipal() {
        if (!botonClickado)
        {
            managerUI.mano.managerPantallaActual = managerUI.pantallaMainMenu;
            managerUI.ApagarTodasLasPantallas();
            managerUI.pantallaMainMenu.gameObject.SetActive(true);
            managerUI.ApagarObjetosBarraSuperior(true);
            botonClickado = true;
        }
    }

    public void RecogerPremios() {
        int cochesEncontrados;
        int monedasEncontradas;
        managerUI.playerProgreso.RecogerRegalos(out cochesEncontrados, out monedasEncontradas);

        // Refreshing only after RecogerRegalos lets the checks, reward sprites and XP bar show the
        // state left by the collection, and the top bar is then updated to match.
        ActualizarMisionesYExperienciaEnPantalla();
        managerUI.ActualizarBarraSuperior();
    }

    void Start () {
		ActualizarMisionesYExperienciaEnPantalla();
	}

	void ActualizarMisionesYExperienciaEnPantalla() {
		//---------BARRA EXPERIENCIA------------//
		experienciaActual = managerUI.playerProgreso.puntosXp;
		totalDeExperienciaParaSubirDeNivel = managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual();
		textoExperienciaNecesariaParaSubirDeNivel.text = experienciaActual + " / " + totalDeExperienciaParaSubirDeNivel;
		// Float division gives the fill fraction: 150 XP against 200 required gives 0.75. Unity's
		// Image clamps fillAmount to 0..1, so XP beyond the requirement shows a full bar.
		barraDeExperiencia.fillAmount = experienciaActual/totalDeExperienciaParaSubirDeNivel;
		//-------------------------------------//

		//---------CHECKS AL LADO DE LAS MISIONES------------//
		textoMisionDificil.text = managerUI.playerProgreso.misionDificilQueMeTocaHacer.descripcionLegible();
		textoMisionFacil.text = managerUI.playerProgreso.misionFacilQueMeTocaHacer.descripcionLegible();

        // Only the not-completed and completed-but-uncollected states change a check sprite; any
        // other state keeps the sprite set by an earlier refresh.
        switch (managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision)
        {
            case MisionActual.EstadoMision.sinCompletar:
                checkMisionDificil.sprite = checkMisionNoCompletada;
                break;
            case MisionActual.EstadoMision.completadaSinCobrar:
                checkMisionDificil.sprite = checkMisionCompletada;
                break;
        }

        switch (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision)
        {
            case MisionActual.EstadoMision.sinCompletar:
                checkMisionFacil.sprite = checkMisionNoCompletada;
                break;
            case MisionActual.EstadoMision.completadaSinCobrar:
                checkMisionFacil.sprite = checkMisionCompletada;
                break;
        }
        //-------------------------------------//

        if (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
        {
            // The easy mission counts as completed here only while its reward waits to be
            // collected; every other state gets the not-completed sprite.
            imagenFacilCompletado.sprite = cromoCompletado;
        }
        else
        {
            imagenFacilCompletado.sprite = cromoNoCompletado;
        }

        // Same rule for the hard mission's completion sprite.
        if (managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
        {
            imagenDificilCompletado.sprite = cromoCompletado;
        }
        else
        {
            imagenDificilCompletado.sprite = cromoNoCompletado;
        }

        // Reward 1 belongs to the hard mission and reward 2 to the easy one. TipoRegaloMision is
        // called again for each comparison. A type outside these six leaves the previous sprite in
        // place.
        if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Accesorio)
        {
            imagenCromoDificil.sprite = tipoCromoAccesorio;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Circuito)
        {
            imagenCromoDificil.sprite = tipoCromoCircuito;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Claxon)
        {
            imagenCromoDificil.sprite = tipoCromoClaxon;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Coche)
        {
            imagenCromoDificil.sprite = tipoCromoCoche;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Monedas)
        {
            imagenCromoDificil.sprite = tipoCromoMonedas;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Rango)
        {
            imagenCromoDificil.sprite = tipoCromoRango;
        }

        // Logs the hard mission's reward type to the Unity console on every refresh.
        Debug.Log(managerUI.playerProgreso.TipoRegaloMision(1));

        if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Accesorio)
        {
            imagenCromoFacil.sprite = tipoCromoAccesorio;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Circuito)
        {
            imagenCromoFacil.sprite = tipoCromoCircuito;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Claxon)
        {
            imagenCromoFacil.sprite = tipoCromoClaxon;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Coche)
        {
            imagenCromoFacil.sprite = tipoCromoCoche;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Monedas)
        {
            imagenCromoFacil.sprite = tipoCromoMonedas;
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Rango)
        {
            imagenCromoFacil.sprite = tipoCromoRango;
        }


        Debug.Log(managerUI.playerProgreso.TipoRegaloMision(2));
    }

    /// <summary>
    /// Each time the screen is shown, the click guard is cleared and the display is rebuilt, so
    /// changes made while it was hidden appear.
    /// </summary>
    void OnEnable () {
        botonClickado = false;
        ActualizarMisionesYExperienciaEnPantalla();
    }
}
