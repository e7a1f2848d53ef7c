/*
 * Raises and lowers an inclined copy of a track section through three animators, disabling chosen
 * colliders while it is up and playing a sound on each change. ActivarPista starts AnimarPista,
 * which sets GameManager.instance.yaHeActivadoPista, raises the track and, when given a positive
 * time, lowers it again after a wait. The cor field keeps a new activation from starting while a
 * timed one is still running. A component flagged esPistaQueRota ignores both Start and
 * ActivarPista. The waypoint methods pass the inclined circuit's own InclinarPista data to
 * GameManager.instance.MoverWaypoints, either to move waypoints and powerups onto it or to reset
 * them.
 */
using System.Collections;
using UnityEngine;

public class InclinarPista : MonoBehaviour
{
    [SerializeField]
    private GameObject circuitoInclinado;
    [SerializeField]
    private GameObject powerUps;
    private Animator animPista;
    private Animator animModelos;
    private Animator animPowerUps;
    [SerializeField]
    private float activarEnVueltaNum = 2f;
    public Powerup[] powerups;
    public bool esPistaQueRota;

    /// <summary>
    /// -1 marks an unset range; both values go unchanged to MoverWaypoints.
    /// </summary>
    public int waypointInicial = -1, waypointFinal = -1;

    /// <summary>
    /// These colliders are disabled while the track is raised and enabled again when it is lowered.
    /// </summary>
    public Collider[] collidersPistaAApagar;

    public AudioSource audioSource;

    private Coroutine cor;
	/// <summary>
	/// Skips fetching animators when esPistaQueRota is set; ActivarPista returns early under the
	/// same flag, so the animators are never used on such a component.
	/// </summary>
	void Start()
	{
        if(esPistaQueRota)
        {
            return;
        }

        animPista = circuitoInclinado.GetComponent<Animator>();
        animModelos = GetComponent<Animator>();
        if(powerUps)
        {
            animPowerUps = powerUps.GetComponent<Animator>();
        }

    }

    public void ActivarPista(float tiempo = -1)
    {
        if(esPistaQueRota)
        {
            return;
        }

        if(cor == null)
        {
            cor = StartCoroutine(AnimarPista(tiempo));
            // With no positive time the coroutine never yields, so it finishes and clears cor
            // before StartCoroutine returns; the returned handle would then stay in cor and block
            // every later activation, hence the reset.
            if(tiempo <= 0)
            {
                cor = null;
            }
        }
    }


    IEnumerator AnimarPista(float tiempo = -1)
    {
        GameManager.instance.yaHeActivadoPista = true;
        SubirPista();
        // sube la pista 
        // cuando pasa el tiempo la baja otra vez
        if(tiempo>0)
        {
            // The delay before lowering comes from dameEspera(25); tiempo only decides whether the
            // track is lowered at all.
            yield return WaitsForCorutines.dameEspera(25);
            BajarPista();
        }

        cor = null;
    }

    public void SetPosInicialGloboRotado()
    {
        foreach (Powerup powerup in powerups)
        {
            // Stores each powerup's grandparent world position as its starting point on the
            // inclined globe.
            powerup.posicionInicialGloboInclinado = powerup.transform.parent.parent.position;
        }
    }

    void SubirPista()
    {
        circuitoInclinado.SetActive(true);
        animPista.SetBool("InclinarPista", true);
        animModelos.SetBool("InclinarModelos", true);
        if(animPowerUps)
        {
            animPowerUps.SetBool("SubirPowerUps", true);
        }
            

        foreach(Collider col in collidersPistaAApagar)
        {
            col.enabled = false;
        }

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "subir_colinas", 1, 0, false, false);
    }

    void BajarPista()
    {
        animPista.SetBool("InclinarPista", false);
        animModelos.SetBool("InclinarModelos", false);
        if (animPowerUps)
        {
            animPowerUps.SetBool("SubirPowerUps", false);
        }
            

        foreach (Collider col in collidersPistaAApagar)
        {
            col.enabled = true;
        }

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "bajar_colinas", 1, 0, false, false);
    }

    public void DesactivarCircuitoInclinado()
    {
        GameManager.instance.yaHeActivadoPista = false;
        circuitoInclinado.SetActive(false);
    }

    public void ResetearWaypointsAlDesactivar()
    {
        // Passes false, a null transform and -1 indices to MoverWaypoints, together with the
        // powerups listed on the inclined circuit's own InclinarPista rather than this one's.
        InclinarPista circuitoMovil = circuitoInclinado.GetComponent<InclinarPista>();       
        GameManager.instance.MoverWaypoints(false,null, -1, -1, circuitoMovil.powerups);
    }


    // Luego de ser rotado el circuito 
    public void AnimMoverPuntosCModelo() 
    {
       GameManager.instance.MoverWaypoints( true, circuitoInclinado.transform, waypointInicial, waypointFinal, powerups );
    }

    public void AnimMoverPuntosCInclinado()
    {
        // Delegates to the InclinarPista on the inclined circuit, so its waypointInicial,
        // waypointFinal and powerups are the ones moved.
        InclinarPista circuitoMovil = circuitoInclinado.GetComponent<InclinarPista>();
        circuitoMovil.AnimMoverPuntosCModelo();
    }

}
