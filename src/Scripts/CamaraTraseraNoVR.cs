/*
 * Sets up a rear-view camera taken from the child named "CamaraVistaAtrasNoVR". It adds fog
 * components to that camera, has the fog controller configure them for the current circuit,
 * registers itself with the CamaraManager and leaves the camera hidden. Each frame it follows
 * AccionesJugador's vistaTraseraNoVr flag and calls the manager's activate or deactivate method
 * only when that flag changes.
 */
using UnityEngine;
using VolumetricFogAndMist;

public class CamaraTraseraNoVR : MonoBehaviour
{
	public Camera camara;
	/// <summary>
	/// Holds the last state passed to the manager, so each method is called once per switch and not
	/// every frame.
	/// </summary>
	public bool activado;
    public CamaraManager camaraManager;

    VolumetricFog volFog;
    VolumetricFogPosT volFogPosT;

    // Use this for initialization
    void Start ()
	{
		camara = transform.Find ("CamaraVistaAtrasNoVR").GetComponent<Camera>();
        volFog = camara.gameObject.AddComponent<VolumetricFog>();
        volFogPosT = camara.gameObject.AddComponent<VolumetricFogPosT>();

        try
        {
            // numeroActualDeCarrera counts from 1, so race 1 reads circuito[0]. Any exception is
            // only logged, and the rest of Start still runs.
            GameManager.instance.controladorNiebla.PonerNieblaSegunNivel(Config.circuito[Config.numeroActualDeCarrera-1], volFog, volFogPosT);
        }
        catch (System.Exception)
        {
            Debug.Log("ALGO NO HA FUNCIONADO AL PONER LA NIEBLA EN LA CAMARA TRASERA ");
        }

        camaraManager.camaraTraseraNoVR = this;

		camara.enabled = false;
		camara.gameObject.SetActive (false);
	}

	void Update(){
		if (AccionesJugador.instance.vistaTraseraNoVr) {
			if(!activado){
				camaraManager.ActivarCamaraTraseraNoVr ();
                if(volFog) volFog.enabled = true;
				activado = true;
			}
		}else{
			if (activado) {
				activado = false;
                camaraManager.DesactivarCamaraTraseraNoVr ();
			}
		}
	}


}
