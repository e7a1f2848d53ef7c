/*
 * Switches this object's camera between the layerPP and layerOP culling masks according to
 * GameManager's camera type. Start applies the mask once. Update applies it again only when the
 * type changes, using enPrimeraPersona to remember which mask is set.
 */
using UnityEngine;

public class CambiarCullisMAskCamaraGrabacion : MonoBehaviour {

    Camera cam;
    public LayerMask layerPP;
    public LayerMask layerOP;

    bool enPrimeraPersona;

	// Use this for initialization
	void Start () {
        cam = GetComponent<Camera>();

        // Every camera type except camara3d counts as first person and gets layerPP.
        if (GameManager.instance.tipoCamara != GameManager.TipoCamara.camara3d)
        {
            cam.cullingMask = layerPP;
            enPrimeraPersona = true;
        }
        else if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
        {
            cam.cullingMask = layerOP;
            enPrimeraPersona = false;
        }
            
	}
	
	// Update is called once per frame
	void Update () {
	    if(GameManager.instance.tipoCamara != GameManager.TipoCamara.camara3d && !enPrimeraPersona)
        {
            cam.cullingMask = layerPP;
            enPrimeraPersona = true;
        }else if(GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d && enPrimeraPersona)
        {
            cam.cullingMask = layerOP;
            enPrimeraPersona = false;
        }
    }
}
