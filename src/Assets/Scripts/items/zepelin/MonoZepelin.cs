/*
 * Drives a zeppelin that repeatedly turns, picks a car and drops a bomb toward it. After an
 * 8-second delay, start() reads the car list and calls calcularPosicion. Rotar then waits 3.5 s
 * and turns to a new heading. Lanzar waits 1.3 s, orders the cars by race position, picks the
 * first one comprobarSiPuedeLanzar accepts, turns toward it and sets Estado 2. After 1.5 s it
 * calls calcularPosicion again. Bombs come from a pool of bombaPadre's children and are released
 * by FinAnimLanzar, which MonoZepelinLanzarAnim.Lanzado calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonoZepelin : MonoBehaviour
{
    /// <summary>
    /// Target yaw in degrees. It grows by gradoAnterior each cycle and is brought back under 360
    /// inside Rotar.
    /// </summary>
    float grado = 0;
    float gradoAnterior = 0;
    public float speed;
    GameObject[] coches;
    GameObject cocheSeleccionado;
    /// <summary>
    /// The waits are built once and reused by the coroutines.
    /// </summary>
    WaitForSeconds espera2 = WaitsForCorutines.dameEspera(3.5F);
    WaitForSeconds espera = WaitsForCorutines.dameEspera(1.3F);
    WaitForSeconds espera1 = WaitsForCorutines.dameEspera(1.5F);

    public float distanciaMinimaLanzamiento = 10;
    public float distanciaMaximaLanzamiento = 200f;
    public float fuerza = 1500f;
    public float multForward = 50f;

    Animator anim;
    public GameObject platano;
    public Transform puntoLanzamiento;
    GameManager GM;
    float distanciaCoche;
    public Transform bombaPadre;
    GameObject[] bombas;
    /// <summary>
    /// Pool index of the next bomb to release.
    /// </summary>
    int currentBomb = 0;
    PartidaSync pS;
    Vector3 targetPos;

	void Start() {       
        anim = GetComponentInChildren<Animator>();
        anim.SetInteger("Estado", 0);

        pS = GameObject.Find("partida-sync").GetComponent<PartidaSync>();

        bombas = new GameObject[bombaPadre.childCount];
        for (int i = 0; i < bombaPadre.childCount; i++)
            bombas[i] = bombaPadre.GetChild(i).gameObject;

		StartCoroutine(start());
    }

    void Update()
    {
    }

    void calcularPosicion()
    {
        


        // The step grows by 100 and wraps past 360. From zero the steps are 100, 200, 300 and 40,
        // so grado goes 100, 300, 600, 640. Rotar later takes 360 off values above 360.
        gradoAnterior += 100;
        if (gradoAnterior > 360)
        {
            gradoAnterior -= 360;
        }
        grado += gradoAnterior;
        StartCoroutine (Rotar());
    }
    IEnumerator Rotar ()
    {
        float lado = 1;
        // Turns in the negative direction only when the current yaw exceeds the target by more
        // than 180 degrees; otherwise it turns positively.
        if (transform.localEulerAngles.y - grado > 180)
        {
            lado = -1;
        }
        yield return espera2;


        anim.SetInteger("Estado",1);
        // Keeps turning until the yaw is within 5 degrees of grado. Estado is 1 during the turn
        // and 0 after it.
        while (Mathf.Abs (transform.localEulerAngles.y - grado) >5 )
        {
            if (grado > 360)
            grado -= 360;
                    
            transform.Rotate(new Vector3(0,speed*Time.deltaTime*lado,0));
            yield return null;
        }
        anim.SetInteger("Estado", 0);
        yield return null;
        
        StartCoroutine(Lanzar());
        
    }
    bool comprobarSiPuedeLanzar (Vector3 posCoche, Vector3 forwardCoche)
    {

        // The distance is also stored in distanciaCoche as a side effect.
        distanciaCoche = Vector3.Distance(transform.position, posCoche);
        if (distanciaCoche < distanciaMinimaLanzamiento || distanciaCoche > distanciaMaximaLanzamiento)
        {
            return false;
        }
        else
        {
            Vector3 PuntoDestino = posCoche - transform.position;
            //si está en la parte contraria no se le tira
            if (Vector3.Dot(PuntoDestino,transform.right) < 0)
            {
                return false;
            }
            //si está mirando al helicopero no se le tira
            else if (Vector3.Dot(transform.position-posCoche, forwardCoche) < 0)
            {
                return false;
            }

            RaycastHit raycastHit;
            // The ray starts at puntoLanzamiento but follows the direction from the zeppelin's own
            // position. A first hit on any layer other than coche or suelo blocks the throw; no
            // hit at all allows it.
            Physics.Raycast(puntoLanzamiento.position, PuntoDestino, out raycastHit);
            if (raycastHit.collider != null)
            {
                if (raycastHit.collider.gameObject.layer != LayerMask.NameToLayer("coche") && raycastHit.collider.gameObject.layer != LayerMask.NameToLayer("suelo"))
                {
                    return false;
                }
            }
            
            return true;
        }
    }

    IEnumerator start() {

        yield return WaitsForCorutines.dameEspera(8);
        GM = GameManager.instance;
        coches = GM.ArrayCochesCircuitoParaNonMasterClients;
        calcularPosicion();
    }

    GameObject Tirar ()
    {
        int vecesBuscado = 0;

        // coches has just been ordered by bubble, and indices below cochesEnMeta are skipped. Only
        // failed eligibility checks count toward the limit of three, so null and skipped entries
        // don't use up attempts.
        for (int i = 0; i < coches.Length; i++)
        {
			if (coches[i] == null)
				continue;
            if (i < GameManager.instance.cochesEnMeta)
                continue;
            if (comprobarSiPuedeLanzar(coches[i].transform.position, coches[i].transform.forward))
            {
                return (coches[i]);
            }
            vecesBuscado++;
            if (vecesBuscado >= 3)
                return null;
            
        }

        
        return null;
    }

    Vector3 WaypointCercano (GameObject coche)
    {
        // Finds the car by matching PhotonView objects among the synced car entries, and returns
        // Vector3.zero when none match.
        foreach (var item in PartidaSync.instance.datosCoches.Keys)
        {
            PhotonView pv = PartidaSync.instance.DameCochePhotonView(item);
            if (pv && pv.gameObject == coche)
            {
                int AuxWp = PartidaSync.instance.datosCoches[coche.GetComponent<PhotonView>().viewID].waypointActual;
                // Aims 150 waypoints ahead, wrapping once: with 500 waypoints and a current
                // waypoint of 420, 570 becomes 70.
                AuxWp += 150;
                if (AuxWp >= GameManager.instance.waypointsTotales.Length)
                {
                    AuxWp = AuxWp - GameManager.instance.waypointsTotales.Length;
                }
                return (GameManager.instance.waypointsTotales[AuxWp].position);
            }
        }
        return Vector3.zero;
    }

    IEnumerator Lanzar()
    {
        yield return espera;
        
        // Orders coches in place by race position before choosing.
        bubble(coches);
        cocheSeleccionado = null;
        cocheSeleccionado = Tirar();
        if (cocheSeleccionado != null)
        {
            targetPos = cocheSeleccionado.transform.position;
            Vector3 targetDir = targetPos - transform.position;

            anim.SetInteger("Estado", 1);

            float angle;
            // Each frame yaws by an amount taken from the right axis rotated toward the target. It
            // stops once the angle between the target direction and the right axis, with the
            // rotated Y, is 15 degrees or less.
            do
            {
                float rotationAmount = speed * 5 * Time.deltaTime;
                Vector3 rotatedVec = Vector3.RotateTowards(transform.right, targetDir, rotationAmount, 0);

                transform.Rotate(new Vector3(0, rotatedVec.x * speed * 2 * Time.deltaTime, 0));

                Vector3 auxVec = new Vector3(transform.right.x, rotatedVec.y, transform.right.z);

                angle = Vector3.Angle(targetDir, auxVec);
                yield return null;
            } while (angle > 15);
            // Estado 2 is set only when a car was chosen. With no car, the zeppelin just waits and
            // starts a new turn.
            anim.SetInteger("Estado", 2);

        }

        yield return espera1;
        
        calcularPosicion();
    }

    public void FinAnimLanzar()
    {
        anim.SetInteger("Estado", 0);
        Rigidbody rb = bombas[currentBomb].GetComponent<Rigidbody>();
        Bomba bomba = bombas[currentBomb].GetComponent<Bomba>();
        bomba.lanzadoPorZepelin = true;
        bombas[currentBomb].SetActive(true);

        //Colocar Bomba
        bombas[currentBomb].transform.position = puntoLanzamiento.position;
        bombas[currentBomb].transform.eulerAngles = new Vector3(0, 0, 0);
        // Unparented so the bomb no longer follows the zeppelin's transform.
        bombas[currentBomb].transform.parent = null;

        bomba.Activar();
        bomba.mono = bombaPadre;

        float forward = fuerza;
        // The force aims at the waypoint 150 ahead of cocheSeleccionado, not at the car itself,
        // and has magnitude fuerza from the launch point.
        targetPos = WaypointCercano(cocheSeleccionado);
        Vector3 dist = targetPos;
        rb.isKinematic = false;
        rb.AddForce((dist-puntoLanzamiento.position).normalized * forward);

        // Cycles from 0 to 4, so bombaPadre needs at least five children.
        currentBomb++;
        if (currentBomb >= 5)
            currentBomb = 0;
    }


    void bubble(GameObject[] a)
    {
        int n = 0;
        n = a.Length;
        // Exceptions, such as a viewID missing from datosCoches, are swallowed and leave the order
        // as far as it got.
        try
        {
            // Ascending bubble sort by datosCoches posicion, so the lowest posicion value ends up
            // first.
            for (int i = 1; i <= n - 1; ++i)
            {
                for (int j = 0; j <= n - i - 1; ++j)
                {
                    GameObject aux;
					// Any null car or missing PhotonView in a compared pair stops the whole sort,
					// leaving the array partly ordered.
					if (a[j] == null || a[j].GetComponent<PhotonView>() == null || a[j+1] == null || a[j+1].GetComponent<PhotonView>() == null)
					{
						aux = null;
						return;
					}

					if (pS.datosCoches[a[j].GetComponent<PhotonView>().viewID].posicion > pS.datosCoches[a[j + 1].GetComponent<PhotonView>().viewID].posicion)
                    {
                        aux = a[j + 1];
                        a[j + 1] = a[j];
                        a[j] = aux;
                    }
                }
            }
        }
        catch
        {
        }
    }
}
