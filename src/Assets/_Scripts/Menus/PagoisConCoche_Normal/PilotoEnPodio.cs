/*
 * Sets up one podium pilot. Start shows the hand meshes matching the current quality level and
 * fires the celebration animation for this pilot's finishing position. CambiarTexturaAEquipo
 * paints the pilot in the team material and attaches a helmet under the casco transform.
 */
using UnityEngine;

public class PilotoEnPodio : MonoBehaviour {
    public int posicionDeEstePiloto;
    public Transform casco;
    public GameObject[] meshesParaCambiarLaTextura;
    private Animator _anim;
    public GameObject[] manosLow;
    public GameObject[] manosHigh;

    public void CambiarTexturaAEquipo(Material materialEquipo, Coches coche, int numCasco)
    {
        // Overwrites the first two mesh entries with the hands for the active quality, so the
        // array and both hand arrays need at least two entries.
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            meshesParaCambiarLaTextura[0] = manosLow[0];
            meshesParaCambiarLaTextura[1] = manosLow[1];

        }
        else
        {
            meshesParaCambiarLaTextura[0] = manosHigh[0];
            meshesParaCambiarLaTextura[1] = manosHigh[1];
        }
        for (int i = 0; i < meshesParaCambiarLaTextura.Length; i++)
        {
            // A SkinnedMeshRenderer anywhere under the object takes priority; otherwise only a
            // MeshRenderer on the object itself is painted, and an object with neither is left as
            // is.
            if (meshesParaCambiarLaTextura[i].GetComponentInChildren<SkinnedMeshRenderer>() != null)
            {
                meshesParaCambiarLaTextura[i].GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial = materialEquipo;
            }
            else if (meshesParaCambiarLaTextura[i].GetComponent<MeshRenderer>() != null)
            {
                meshesParaCambiarLaTextura[i].GetComponent<MeshRenderer>().sharedMaterial = materialEquipo;
            }

        }
        GameObject casc = GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(coche), 1, numCasco);
        // The helmet's local position, rotation and scale are reset so it sits exactly on the
        // casco anchor.
        casc.transform.SetParent(casco.transform);
        casc.transform.localPosition = Vector3.zero;
        casc.transform.localEulerAngles = Vector3.zero;
        casc.transform.localScale = Vector3.one;
    }

    public void CambiarElCascoAEspecial(int numCasco)
    {
        // Helmet numbers 0 and 1 keep the current helmet; higher numbers take a CaballinoTeam
        // helmet.
        if (numCasco <= 1)
        {
            return;
        }
        GameObject casc = GameManager.instance.gestorMejoras.DameMiCasco(Equipos.CaballinoTeam, 1, numCasco);
        casc.transform.SetParent(casco.transform);
        casc.transform.localPosition = Vector3.zero;
        casc.transform.localEulerAngles = Vector3.zero;
        casc.transform.localScale = Vector3.one;
    }

    void PonerACelebrarAlPilotoEnFuncionDeSuPosicion()
    {
        switch (posicionDeEstePiloto)
        {
            case 1:
                _anim.SetTrigger("Ganador"); //Ganador. Sí vale.
                break;
            case 2:
                _anim.SetTrigger("Segundo");
                break;
            case 3:
                _anim.SetTrigger("Tercero");
                break;
            // Positions 4 to 8 pick one of ten extra triggers, e1 to e10, because the int
            // Random.Range excludes its maximum; any other position plays nothing.
            case 4: case 5: case 6: case 7: case 8:
                int numeroDeAnimTrigger = Random.Range(1, 11);
                _anim.SetTrigger("1");
                _anim.SetTrigger("e" + numeroDeAnimTrigger.ToString());
                _anim.SetTrigger("SoyEscogido");
                break;
            default:
                break;
        }
    }

    private void Start()
    {
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            foreach (GameObject go in manosLow)
            {
                go.SetActive(true);
            }
            foreach (GameObject go in manosHigh)
            {
                go.SetActive(false);
            }
        }
        else
        {
            foreach (GameObject go in manosHigh)
            {
                go.SetActive(true);
            }
            foreach (GameObject go in manosLow)
            {
                go.SetActive(false);
            }
        }
        // The Animator must be fetched before the celebration trigger is set.
        _anim = GetComponent<Animator>();
        PonerACelebrarAlPilotoEnFuncionDeSuPosicion();
    }
}
