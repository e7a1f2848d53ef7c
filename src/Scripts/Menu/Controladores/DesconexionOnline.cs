/*
 * Shows the reason for an online disconnection and returns to a menu after five seconds. The
 * translated message is taken from the GameManager, whose object is then destroyed. In VR mode the
 * canvas is moved into world space at a fixed pose. A timed call then loads the arcade sofa scene
 * or the main menu, depending on how the game was launched.
 */
using UnityEngine;
using UnityEngine.UI;

public class DesconexionOnline : MonoBehaviour {

    public Text info;
    public Canvas canvas;

    void Start() {
        if (GameManager.instance) {
            info.text = LanguageManager.instance.DameTexto(GameManager.instance.infoDesconexion);
            // The message must be read before this Destroy call, because infoDesconexion lives on
            // the destroyed object.
            Destroy(GameManager.instance.gameObject);
        }

        if (Config.juegoSinVR == false) {
            LoadingCamera.instance.DesactivarCamaraNegraAsync();
            canvas.renderMode = RenderMode.WorldSpace;
            RectTransform trans = canvas.GetComponent<RectTransform>();
            trans.position = new Vector3(1.07f, 25.12f, -99.09f);

            trans.eulerAngles = Vector3.zero;

            trans.localScale = Vector3.one * 0.01f;
        }
        
        // Invoke finds the method by its name string, so renaming VolverAlMenu would silently stop
        // the return.
        Invoke("VolverAlMenu", 5);

    }

    void VolverAlMenu() {
        if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades) {
            LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
        }
        else {
            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
        }        
    }
}
