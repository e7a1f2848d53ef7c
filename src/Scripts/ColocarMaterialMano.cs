/*
 * Swaps one side's hand visuals while enabled: it hides the pilot's wheel-gripping glove renderer
 * and, in first-person VR with head-only controls, the ManoRayman glove object; OnDisable turns
 * both back on. Start caches these references from GameManager and gives this object's
 * MeshRenderer the team material of the player's car type. Unity runs OnEnable before Start, so
 * the empezado and quieroActualizar flags postpone Activar until Start has cached everything.
 * Update then keeps the ManoRayman glove in step with camera mode changes.
 */
using UnityEngine;

public class ColocarMaterialMano : MonoBehaviour
{
    Renderer meshGuanteVolanteDerecha;
    GameObject GuanteManoRaymanDerecha;

    Renderer meshGuanteVolanteIzq;
    GameObject GuanteManoRaymanIzq;
    /// <summary>
    /// empezado becomes true at the end of Start; quieroActualizar records an OnEnable that came
    /// before it.
    /// </summary>
    bool empezado = false;
    bool quieroActualizar = false;
    public bool izquierda;
    // Start is called before the first frame update
    void Start()
    {
        
        // The grip renderer is the first child of the pilot's grip object on each side.
        meshGuanteVolanteDerecha = GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteDerecha.transform.GetChild(0).GetComponent<Renderer>();
        meshGuanteVolanteIzq = GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteIzquierda.transform.GetChild(0).GetComponent<Renderer>();

        Transform trans;
        // The two hand hierarchies differ: the left glove is child 1 of child 1, the right glove
        // is child 0 of child 1; only the side given by izquierda is cached.
        if (izquierda)
        {
            trans = GameManager.instance.movimientoManos.manoRaymanIzda.transform.GetChild(1);
            GuanteManoRaymanIzq = trans.GetChild(1).gameObject;
        }
        else
        {
            trans = GameManager.instance.movimientoManos.manoRaymanDcha.transform.GetChild(1);
            GuanteManoRaymanDerecha = trans.GetChild(0).gameObject;
        }


        GetComponent<MeshRenderer>().material = GameManager.instance.gestorMejoras.DameMaterialDeMiEquipo(GameManager.instance.gestorMejoras.DimeMiEquipo(GameManager.instance.miCochePhoton.miTipoDeCoche));

        empezado = true;
        // Runs the Activar that the earlier OnEnable had to skip.
        if (quieroActualizar)
        {
            Activar();
        }

    }

    private void Update()
    {
        

        // Only in VR with head-only controls: the glove is shown in non-first-person cameras and
        // hidden in first person, the activeSelf tests make SetActive run on a change only, and
        // the return stops after one change per frame.
        if (izquierda)
        {
            if (!Config.juegoSinVR && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza
            && GameManager.instance.tipoCamara != GameManager.TipoCamara.primeraPersona && !GuanteManoRaymanIzq.activeSelf)
            {
                GuanteManoRaymanIzq.SetActive(true);
                return;
            }
            if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
          && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza && GuanteManoRaymanIzq.activeSelf)
            {
                GuanteManoRaymanIzq.SetActive(false);
                return;
            }
        }
        else
        {
            if (!Config.juegoSinVR && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza
                && GameManager.instance.tipoCamara != GameManager.TipoCamara.primeraPersona && !GuanteManoRaymanDerecha.activeSelf)
            {
                GuanteManoRaymanDerecha.SetActive(true);
                return;
            }
            if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza && GuanteManoRaymanDerecha.activeSelf)
            {
                GuanteManoRaymanDerecha.SetActive(false);
                return;
            }
        }
    }

    private void OnEnable()
    {
        // Before Start the cached references are null, so Activar is only flagged here.
        if (empezado)
        {
            Activar();
        }
        else
        {
            quieroActualizar = true;
        }
    }

    void Activar()
    {
        // The ManoRayman glove is hidden only in the same first-person, head-only VR case that
        // Update enforces.
        if (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            if (izquierda)
            {
                GuanteManoRaymanIzq.SetActive(false);
            }
            else
            {
                GuanteManoRaymanDerecha.SetActive(false);
            }
        }
        if (izquierda)
        {
            // Unity's null test is also true for a destroyed renderer, so a replaced pilot's grip
            // renderer is fetched again.
            if (!meshGuanteVolanteIzq)
            {
                meshGuanteVolanteIzq = GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteIzquierda.transform.GetChild(0).GetComponent<Renderer>();
            }

            if (meshGuanteVolanteIzq)
            {
                meshGuanteVolanteIzq.enabled = false;
            }
        }
        else
        {
            if (!meshGuanteVolanteDerecha)
            {
                meshGuanteVolanteDerecha = GameManager.instance.configKartJugador.piloto.RendererDeManoQueAgarraVolanteDerecha.transform.GetChild(0).GetComponent<Renderer>();
            }

            if (meshGuanteVolanteDerecha)
            {
                meshGuanteVolanteDerecha.enabled = false;
            }
        }
        // Clears the pending request so it doesn't run again from Start.
        quieroActualizar = false;
    }

    private void OnDisable()
    {
        if (izquierda)
        {
            // The reference is null when OnDisable runs before Start, so the glove is looked up by
            // the ManoRayman/Skin path instead.
            if (!GuanteManoRaymanIzq)
            {
                Transform target = GameManager.instance.movimientoManos.manoRaymanIzda.transform.Find("ManoRayman/Skin");

                if (target)
                {
                    GuanteManoRaymanIzq = target.gameObject;
                }
            }
            // Restoring is guarded because the path lookup may find nothing.
            if (GuanteManoRaymanIzq)
            {
                GuanteManoRaymanIzq.SetActive(true);
            }
            if (meshGuanteVolanteIzq)
            {
                meshGuanteVolanteIzq.enabled = true;
            }
        }
        else
        {
            if (!GuanteManoRaymanDerecha)
            {
                Transform target = GameManager.instance.movimientoManos.manoRaymanDcha.transform.Find("ManoRayman/Skin");

                if (target)
                {
                    GuanteManoRaymanDerecha = target.gameObject;
                }
            }
            if (GuanteManoRaymanDerecha)
            {
                GuanteManoRaymanDerecha.SetActive(true);
            }
            if (meshGuanteVolanteDerecha)
            {
                meshGuanteVolanteDerecha.enabled = true;
            }
        }
        // A disable also cancels any Activar still pending from OnEnable.
        quieroActualizar = false;
    }
}
