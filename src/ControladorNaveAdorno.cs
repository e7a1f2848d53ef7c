/*
 * Spawns decorative ships that fly across a box-shaped area. Each ship waits hidden for a random
 * time, then travels from one edge of the box to the opposite edge, and on arrival it is reset
 * with a new random route. Start plans every ship's first route through CalcularSiguienteDestino,
 * and Update then switches each ship between waiting and flying. When variarDireccionDeMovimiento
 * is set, routes alternate between crossing along X and along Z, because the axis flag is flipped
 * after each route is planned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControladorNaveAdorno : MonoBehaviour
{
    /// <summary>
    /// Full size of the flight box, drawn as a wire cube around this object; routes use half of
    /// each component as the edge distance.
    /// </summary>
    [SerializeField]
    Vector3 areaSize;
    [SerializeField]
    Nave[] naves;
    Vector3 direccionObjetivo;
    /// <summary>
    /// Axis of the next route: 1 crosses along X and -1 along Z; any other value leaves both
    /// positions unset in CalcularSiguienteDestino.
    /// </summary>
    int direccionMovimiento = 0;
    /// <summary>
    /// Counts the frames in which Update has lifted a destination. One counter serves all ships,
    /// and it is reset whenever any ship gets a new route.
    /// </summary>
    int ticksSubiendoArtificialmente = 0;

    [System.Serializable]
    public struct Nave
    {
        public Transform tNave;
        public Transform posicionDestino;
        public float velocidadNave;
        public int frecuenciaDeSalida;
        public float esperaParaSalir;
        public float ultimaVezQueSali;
        public bool activo;
    }
    [SerializeField]
    float velocidadRotacion = 1;
    public bool variarDireccionDeMovimiento = true;
    /// <summary>
    /// Shrinks the ship from its current X scale to 0.01 over two seconds, since t grows by half of
    /// each frame's delta. The struct arrives as a copy, but tNave is a reference, so the real ship
    /// is scaled.
    /// </summary>
    public IEnumerator CorotinaAnimacionDesaparicion(Nave nave)
    {
        float t = 0;
        float escalaBase = nave.tNave.localScale.x;
        while(t < 1)
        {
            t += Time.deltaTime / 2;
            if(t > 1)
            {
                t = 1;
            }
            float escalaActual = Mathf.Lerp(escalaBase, 0.01f, t);
            nave.tNave.localScale = Vector3.one * escalaActual;
            yield return null;
        }
    }
    private void Start()
    {
        direccionMovimiento = 1;
        for(int i = 0; i < naves.Length; i++)
        {
            CalcularSiguienteDestino(i);
        }
    }

    /// <summary>
    /// Puts a ship back into its hidden waiting state and plans its next route. The wait is an
    /// integer draw: with frecuenciaDeSalida 10 it is Random.Range(5, 10), so 5 to 9 seconds, and
    /// with 1 it is always 0. Start and end share one random height. The destination gets a random
    /// edge on the route's axis, and the start is placed on the opposite edge.
    /// </summary>
    void CalcularSiguienteDestino(int indexNave)
    {
        Vector3 posicionNuevaNave = new Vector3();
        naves[indexNave].tNave.localScale = Vector3.one;
        naves[indexNave].ultimaVezQueSali = Time.time;
        naves[indexNave].esperaParaSalir = Random.Range(naves[indexNave].frecuenciaDeSalida/2,naves[indexNave].frecuenciaDeSalida);
        naves[indexNave].activo = false;
        posicionNuevaNave.y = Random.Range(-areaSize.y / 2, areaSize.y / 2);
        // Raises the height by an eighth of the area, but only when it exactly equals the previous
        // ship's height.
        if(indexNave > 0)
        {
            if(posicionNuevaNave.y == naves[indexNave - 1].tNave.position.y)
            {
                posicionNuevaNave.y += areaSize.y/8;
            }
        }
        naves[indexNave].tNave.gameObject.SetActive(false);
        switch (direccionMovimiento)
        {
            case -1:
                {
                    posicionNuevaNave.x = Random.Range(-areaSize.x / 2 + areaSize.x / 4, areaSize.x / 2 - areaSize.x / 4);
                    // A coin flip picks the destination's edge; the start then takes the opposite
                    // sign.
                    posicionNuevaNave.z = (Random.Range(0f,1f) > 0.5f ? 1 : -1) * (areaSize.z / 2) ;
                    naves[indexNave].posicionDestino.localPosition = posicionNuevaNave;
                    posicionNuevaNave.x = Random.Range(-areaSize.x / 2 + areaSize.x / 4, areaSize.x / 2 - areaSize.x / 4);
                    posicionNuevaNave.z = (posicionNuevaNave.z > 0 ? - 1 : 1 )* (areaSize.z / 2);
                    naves[indexNave].tNave.localPosition = posicionNuevaNave;
                    break;
                }
            case 1:
                {
                    posicionNuevaNave.z = Random.Range(-areaSize.z / 2 + areaSize.z / 4, areaSize.z / 2 - areaSize.z/4) ;
                    posicionNuevaNave.x = (Random.Range(0f, 1f) > 0.5f ? 1 : -1) * (areaSize.x / 2);
                    naves[indexNave].posicionDestino.localPosition = posicionNuevaNave;
                    posicionNuevaNave.z = Random.Range(-areaSize.z / 2 +areaSize.z/ 4, areaSize.z / 2 - areaSize.z / 4);
                    posicionNuevaNave.x = (posicionNuevaNave.x > 0 ? -1 : 1 )* (areaSize.x / 2);
                    naves[indexNave].tNave.localPosition = posicionNuevaNave;
                    break;
                }
        }

        naves[indexNave].tNave.rotation = Quaternion.LookRotation((naves[indexNave].posicionDestino.position - naves[indexNave].tNave.position).normalized);
        if (variarDireccionDeMovimiento)
        {
            direccionMovimiento *= -1;
        }

        ticksSubiendoArtificialmente = 0;
    }

    public IEnumerator CorotinaSiguientedestino(int i)
    {
        yield return new WaitForSeconds(3);
        CalcularSiguienteDestino(i);
    }

    private void Update()
    {
        for(int i = 0; i < naves.Length; i++)
        {
            if (naves[i].activo)
            {
                float distanciaDelDestino = Vector3.Distance(naves[i].tNave.position, naves[i].posicionDestino.position);
                // 0.8 is the arrival radius, and reaching it re-plans the route.
                if (Vector3.Distance(naves[i].tNave.position, naves[i].posicionDestino.position) >= 0.8f)
                {
                    // Within 200 units the destination is raised 20 units per frame, for at most
                    // 50 frames counted across all ships. The ship also shrinks linearly: at
                    // distance 100 Lerp gets 0.5, so the scale is 0.5.
                    if(distanciaDelDestino < 200)
                    {
                        if(ticksSubiendoArtificialmente < 50)
                        {
                            naves[i].posicionDestino.position += Vector3.up * 20;
                            naves[i].tNave.LookAt(naves[i].posicionDestino.position);
                            ticksSubiendoArtificialmente++;
                        }
                        naves[i].tNave.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, 1 - (distanciaDelDestino / 200));
                    }
                    naves[i].tNave.gameObject.SetActive(true);
                    direccionObjetivo = (naves[i].posicionDestino.position - naves[i].tNave.position).normalized;
                    // Moves in local coordinates at velocidadNave units per second.
                    naves[i].tNave.localPosition = Vector3.MoveTowards(naves[i].tNave.localPosition, naves[i].posicionDestino.localPosition, Time.deltaTime * naves[i].velocidadNave);
                }
                else
                {
                    CalcularSiguienteDestino(i);
                }
            }
            else
            {
                // The ship turns active only after its random wait since the last reset, and it
                // becomes visible on the next Update.
                if (Time.time - naves[i].ultimaVezQueSali > naves[i].esperaParaSalir)
                {
                    naves[i].activo = true;
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, areaSize);
    }
}
