/*
 * Fills the tournament screen on each enable from two persisted indices, "DificultadActual" and
 * "TorneoActual". It writes a difficulty key, a tournament key and a fixed list of circuit names
 * into the Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManagerPantallaTorneo : ManagerPantallaBase
{
    public Text[] puestoParrilla;
    public Text nombreTorneo;
    public Text nombresCircuitos;
    private string nombreDificultad;
    public Text textoDificultad;

    private void OnEnable()
    {
        CambiarNombresTorneosYCircuitos();
    }
    void CambiarNombresTorneosYCircuitos()
    {
        // Only 0, 1 and 2 are mapped. Any other value leaves nombreDificultad at its previous
        // value, which is null on the first enable.
        switch (PersistentDataManager.GetInt("DificultadActual", 0))
        {
            case 0:
                nombreDificultad = "#easy";
                break;
            case 1:
                nombreDificultad = "#Hard";
                break;
            case 2:
                nombreDificultad = "#Extra";
                break;
        }
        textoDificultad.text = nombreDificultad;
        // Only indices 0 to 5 are mapped; other values leave both texts as they were. The "#" keys
        // are written as-is, with no lookup here.
        switch (PersistentDataManager.GetInt("TorneoActual",0))
        {
            case 0:
                nombreTorneo.text = "#FirstTour";
                nombresCircuitos.text = "Sochi - Suzuka - Melbourne";

                break;
            case 1:
                nombreTorneo.text = "#ArabTour";
                nombresCircuitos.text = "Montmelo - Monza - Silverstone - Monaco";

                break;
            case 2:
                nombreTorneo.text = "#AsiaTour";
                nombresCircuitos.text = "Sakhir - YasMarina - Baku";
                break;
            case 3:
                nombreTorneo.text = "#AustraliaTour";
                nombresCircuitos.text = "Shanghai - Sepang - Singapore";
                break;
            case 4:
                nombreTorneo.text = "#Eur1Tour";
                nombresCircuitos.text = "Gillesvilleneuve - Austin - Mexico - SaoPaulo";
                break;
            case 5:
                nombreTorneo.text = "#Eur2Tour";
                nombresCircuitos.text = "Hockenheim - Budapest - Spa - Spielberg";
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
