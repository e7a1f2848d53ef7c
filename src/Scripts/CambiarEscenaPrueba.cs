/*
 * Clears the black loading screen at start. Pressing Space fades to black over one second, waits
 * for that fade, then loads the scene named in escena.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CambiarEscenaPrueba : MonoBehaviour
{
    public string escena;

    // Use this for initialization
    void Start()
    {
        LoadingCamera.instance.DesactivarCamaraNegraAsync();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            StartCoroutine(Espera());
        }
    }

    IEnumerator Espera()
    {
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1f);
        LoadingCamera.instance.CargarEscena(escena);
    }
}
