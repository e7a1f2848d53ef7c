/*
 * Shows short-lived icons for power-up fusions, drawn from a fixed ring of eight reused instances
 * of a prefab. DameIndicadorDeFusion builds the pool on first use, takes the next slot in turn,
 * places and parents it, sets its sprite, and turns the icon toward the active camera. Update then
 * raises each active slot every frame and returns it to the pool two seconds after it was shown.
 */
using UnityEngine;
public class ControladorIndicadorDeFusiones : MonoBehaviour
{
    [SerializeField]
    private GameObject indicadorFusionPrefab;
    [SerializeField]
    public Sprite[] imgsPowerups = new Sprite[0];


    /// <summary>
    /// State for one pool slot; the activation time is what Update compares against to expire the
    /// slot.
    /// </summary>
    private struct IndicadorFusion {
        public Transform transform;
        public SpriteRenderer icono;
        public bool activo;
        public float tiempoEnQueSeActivo;
    }
    private IndicadorFusion[] poolIndicadores;
    /// <summary>
    /// Next slot to hand out; it advances on every call and wraps from 7 to 0, so a ninth request
    /// reuses slot 0 even if it is still showing.
    /// </summary>
    int indexSiguienteIndicadorASacar;
    [SerializeField]
    float velocidadSubida;

    /// <summary>
    /// Instantiates all eight slots hidden and overrides any serialized velocidadSubida with 0.04.
    /// </summary>
    public void CrearPoolIndicadoresFusion() {
        velocidadSubida = 0.04f;
        poolIndicadores = new IndicadorFusion[8];
        indexSiguienteIndicadorASacar = 0;
        for (int i=0; i<8; i++) {
            GameObject nuevoIndicador = Instantiate(indicadorFusionPrefab);
            poolIndicadores[i].transform = nuevoIndicador.transform;
            poolIndicadores[i].icono = nuevoIndicador.transform.Find("IconoFusion").GetComponent<SpriteRenderer>();
            poolIndicadores[i].transform.gameObject.SetActive(false);
            poolIndicadores[i].activo = false;
        }
    }

    /// <summary>
    /// Takes the slot at the ring index regardless of its activo flag, restarting its two-second
    /// lifetime.
    /// </summary>
    public void DameIndicadorDeFusion(Powerup.TipoPowerup tipoFusion, Vector3 posicion, Transform padre) {
        if (poolIndicadores == null) { 
            CrearPoolIndicadoresFusion();
        }
        // A Unity object destroyed elsewhere (for example together with an earlier parent)
        // compares equal to null, so the slot is rebuilt from the prefab before use.
        if (poolIndicadores[indexSiguienteIndicadorASacar].transform == null) {
            GameObject nuevoIndicador = Instantiate(indicadorFusionPrefab);
            poolIndicadores[indexSiguienteIndicadorASacar].transform = nuevoIndicador.transform;
            poolIndicadores[indexSiguienteIndicadorASacar].icono = nuevoIndicador.transform.Find("IconoFusion").GetComponent<SpriteRenderer>();
            poolIndicadores[indexSiguienteIndicadorASacar].transform.gameObject.SetActive(false);
            poolIndicadores[indexSiguienteIndicadorASacar].activo = false;
        }
        poolIndicadores[indexSiguienteIndicadorASacar].transform.position = posicion;
        poolIndicadores[indexSiguienteIndicadorASacar].transform.SetParent(padre);
        // The enum value is used directly as an index, so imgsPowerups must follow the same order
        // as TipoPowerup.
        poolIndicadores[indexSiguienteIndicadorASacar].icono.sprite = imgsPowerups[(int)tipoFusion];
        poolIndicadores[indexSiguienteIndicadorASacar].activo = true;
        poolIndicadores[indexSiguienteIndicadorASacar].transform.gameObject.SetActive(true);
        poolIndicadores[indexSiguienteIndicadorASacar].tiempoEnQueSeActivo = Time.time;

        //Apuntando hacia la camara
        if (Config.juegoSinVR || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa) {
            poolIndicadores[indexSiguienteIndicadorASacar].icono.transform.LookAt(GameManager.instance.camaraiRDS.transform);
        }
        else {
            poolIndicadores[indexSiguienteIndicadorASacar].icono.transform.LookAt(GameManager.instance.playerGenerico.tCabeza);
        }
        // Keeps only the yaw from LookAt, so the icon faces the viewer horizontally without
        // tilting.
        poolIndicadores[indexSiguienteIndicadorASacar].icono.transform.localEulerAngles = Vector3.up * poolIndicadores[indexSiguienteIndicadorASacar].icono.transform.localEulerAngles.y;


        //Index++
        indexSiguienteIndicadorASacar++;
        if (indexSiguienteIndicadorASacar > 7) {
            indexSiguienteIndicadorASacar = 0;
        }
    }

    void GuardarIndicadorEnPool(int idexAGuardar) {      
        if (poolIndicadores == null || poolIndicadores.Length <= idexAGuardar) { return; }
        poolIndicadores[idexAGuardar].activo = false; 
        // activo is cleared first so Update stops touching the slot even when its object is
        // already gone.
        if (!poolIndicadores[idexAGuardar].transform) { return; }
        poolIndicadores[idexAGuardar].transform.gameObject.SetActive(false);
        // Detaching means the hidden indicator is no longer moved or destroyed along with its last
        // parent.
        poolIndicadores[idexAGuardar].transform.SetParent(null);
    }

    void Update() {
        for (int i=0; i<8; i++) {
            if (poolIndicadores != null && poolIndicadores[i].activo) {
                if (poolIndicadores[i].transform) {
                    // The step is per frame and not scaled by deltaTime: at 60 fps, 0.04 gives 2.4
                    // units per second.
                    poolIndicadores[i].transform.Translate(Vector3.up * velocidadSubida, Space.World);
                }

                if ((Time.time - poolIndicadores[i].tiempoEnQueSeActivo) > 2) {
                    GuardarIndicadorEnPool(i);
                }
            }
        }
    }
}
