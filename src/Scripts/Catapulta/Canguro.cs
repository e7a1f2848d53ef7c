/*
 * Drives a kangaroo that, once the TelevisionManager countdown ends, loops forever through
 * angulosRotacion. In each cycle it turns by the listed amount, plays the Hit animation and, 0.7 s
 * later, spawns a crush effect with sound and car shake at the right punch. Each cycle takes the
 * turn time plus 1.2 s and one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Canguro : MonoBehaviour
{
    [SerializeField]
    private Transform punchDerecho;
    [SerializeField]
    private GameObject cuerpoCanguro;
    [SerializeField]
    private GameObject efectoAplastar;
    [SerializeField]
    private float[] angulosRotacion;
    [SerializeField]
    private AudioSource audioColision;
    [SerializeField]
    private float velocidadRotacion = 1;
    Animator anim;
    private int numeroRotacion;
    private float rotacion;
    public bool kanguroTestDrive;
    void Start()
    {
        anim = cuerpoCanguro.GetComponent<Animator>();
        StartCoroutine(RotarCanguro());
    }

    IEnumerator RotarCanguro()
    {
        do { yield return null; } while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        float t = 0;

        do
        {
            // An entry counts frames, each turning velocidadRotacion degrees: 90 with speed 1
            // turns 90 degrees over 90 frames, and -45 with speed 2 turns 90 degrees the other way
            // over 45 frames. A fractional entry rounds the frame count up, and an empty array
            // throws here.
            rotacion = angulosRotacion[numeroRotacion];

            if (rotacion > 0)
            {
                do
                {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + velocidadRotacion, transform.eulerAngles.z);
                    rotacion -= 1;
                    yield return null;
                }
                while (rotacion > 0);
            }

            if (rotacion < 0)
            {
                do
                {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y - velocidadRotacion, transform.eulerAngles.z);
                    rotacion += 1;
                    yield return null;
                }
                while (rotacion < 0);
            }

            anim.SetTrigger("Hit");
            yield return new WaitForSeconds(0.7f);
            EfectoAplastar();
            yield return new WaitForSeconds(0.5f);
            numeroRotacion ++;
            if(numeroRotacion > angulosRotacion.Length - 1)
            {
                numeroRotacion = 0;
            }
            yield return null;
        } while (t < 1);
    }



    private void EfectoAplastar()
    {
        GameObject g = Instantiate(efectoAplastar);
        g.transform.position = punchDerecho.position;

        if (kanguroTestDrive)
        {
            // The test-drive variant drops the effect 4 units below the fist.
            g.transform.position += new Vector3(0, -4, 0);
        }

        // Picks one of three footstep clip suffixes, 1 to 3.
        string s = "PerroStarWarsPisada0" + UnityEngine.Random.Range(1, 4); 
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioColision, s, 1, 0, false, false);

        // Shakes nearby cars around the fist, passing 80 and 2.
        GameManager.EfectoTemblorEnLosCochesQueTengoCerca(punchDerecho.position, 80f, 2);
    }
}
