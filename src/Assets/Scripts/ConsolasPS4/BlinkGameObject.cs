/*
 * From Start, toggles target's active state forever with a wait of blinkSpeed seconds after each
 * flip, so one full on-off cycle takes twice blinkSpeed; disabling the component stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkGameObject : MonoBehaviour
{
    public GameObject target;
    public float blinkSpeed = 0.5f;
    bool isOn;
    Coroutine loopCor;
    void Start()
    {
        loopCor = StartCoroutine(BlinkLoop());
    }

    void OnDisable()
    {
        if (loopCor != null)
        {
            StopCoroutine(loopCor);
        }
    }

    IEnumerator BlinkLoop()
    {
        while (true)
        {
            isOn = !isOn;
            target.SetActive(isOn);
            yield return WaitsForCorutines.dameEspera(blinkSpeed);
        }
    }
}
