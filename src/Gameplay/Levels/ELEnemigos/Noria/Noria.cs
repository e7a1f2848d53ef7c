/*
 * Waits, checking once per frame, until the television countdown ends, then enables the wheel's
 * Animator and plays its AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Noria : MonoBehaviour
{
    Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
        StartCoroutine(RotarMatrioska());
    }
    IEnumerator RotarMatrioska()
    {
        do
        {
            yield return null;
        }
        while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        anim.enabled = true;
        GetComponent<AudioSource>().Play();
    }
}
