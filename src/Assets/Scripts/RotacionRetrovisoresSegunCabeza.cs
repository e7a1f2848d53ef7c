/*
 * Sets up the low-quality mirror camera at "low/Camera". Start disables it, sets its far clip
 * plane to 40 on PS4 and 60 elsewhere, waits 0.1 s, reads both mirror renderers from the root's
 * ConfiguracionKart and then enables the camera. OnEnable repeats the lookup while the right
 * mirror is still unset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotacionRetrovisoresSegunCabeza : MonoBehaviour
{
    Camera camaraLow;
    MeshRenderer espejoDerecho;
    MeshRenderer espejoIzquierdo;

    IEnumerator Start()
    {
        camaraLow = transform.Find("low/Camera").gameObject.GetComponent<Camera>();
        camaraLow.enabled = false;
        if (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4)
        {
            camaraLow.farClipPlane = 40;
        }
        else
        {
            camaraLow.farClipPlane = 60;
        }
        // The camera stays disabled during this wait, and the kart configuration is read only
        // afterwards.
        yield return WaitsForCorutines.dameEspera(0.1f);

        ConfiguracionKart configKart = transform.root.GetComponent<ConfiguracionKart>();
        if (configKart)
        {
            espejoDerecho = configKart.rendererRetrovisorDerecho;
            espejoIzquierdo = configKart.rendererRetrovisorIzquierdo;

        }

        // Enabled even if the root has no ConfiguracionKart.
        camaraLow.enabled = true;
    }

    private void OnEnable()
    {
        if (!espejoDerecho)
        {
            ConfiguracionKart configKart = transform.root.GetComponent<ConfiguracionKart>();
            if (configKart)
            {

                espejoDerecho = configKart.rendererRetrovisorDerecho;
                espejoIzquierdo = configKart.rendererRetrovisorIzquierdo;
                // OnEnable runs before Start on the first activation, when camaraLow is still
                // unassigned, hence the null check.
                if (camaraLow && !camaraLow.enabled)
                {
                    camaraLow.enabled = true;
                }
            }
        }
    }

}
