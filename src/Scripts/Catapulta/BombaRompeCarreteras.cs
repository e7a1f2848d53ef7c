/*
 * Flies a thrown barrel to a target point while shrinking it, then detonates the Bomba on its
 * first child. Empezar starts two movers at once: Update steps toward the target at speed units
 * per second, while LerpBarril interpolates position and scale over about half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BombaRompeCarreteras : MonoBehaviour
{
    bool empezar;

    Vector3 direccion;

    Rigidbody rb;
    public DestrozarCarretera dC;
    public float speed = 10;

    int index;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (empezar)
        {
            transform.position = Vector3.MoveTowards(transform.position, direccion, Time.deltaTime * speed);
            transform.LookAt(direccion);
            // Within 2 units of the target it stops steering, and the child's rigidbody starts
            // falling freely from rest.
            if (Vector3.Distance(transform.position, direccion) < 2)
            {

                empezar = false;
                transform.GetChild(0).GetComponent<Rigidbody>().isKinematic = false;
                transform.GetChild(0).GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
        }
    }

    public void Empezar(Vector3 dir, int i)
    {
        empezar = true;
        index = i;
        direccion = dir;
        StartCoroutine(LerpBarril());
    }

    IEnumerator LerpBarril() {
        float t = 0;

        Vector3 posInicial = this.transform.position;
        Vector3 posFinal = direccion;

        while (t < 1)
        {
            // t grows at twice the frame time, so at 60 fps it passes 1 after about 30 frames,
            // taking the scale from 37 down to 1.
            t += Time.deltaTime * 2;
            if (t > 2)
            {
                t = 1;
            }
            this.transform.localScale = Vector3.Lerp(Vector3.one * 37f, Vector3.one * 1f, t);
            this.transform.position = Vector3.Lerp(posInicial, posFinal, t);

            yield return null;
        }
        Bomba b = transform.GetChild(0).GetComponent<Bomba>();
        b.expandir = true;
        StartCoroutine(b.ActivarBomba());
    }
}
