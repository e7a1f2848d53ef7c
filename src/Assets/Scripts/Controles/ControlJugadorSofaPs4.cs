using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

// Controles del programa cuando se usa ps4
public class ControlJugadorSofaPs4 : ControlesJugadorSofa
{
    // Nombres de los controles Steam originales
    const string kNombreMandoDerecho = "Controller (right)";
    const string kNombreMandoIzdo = "Controller (left)";
    // Posición del mando
    GameObject modeloMandoDer, modeloMandoIzq;
    InstanciarPlayerPs4 controladorSofa;
    bool exit;
    bool startFinalizado;
    // Indica si el pedestal de inicio ya se ha inicializado
	bool pedestalInicializado;
    // Indica si ha terminado la calibración
    bool calibracionCompletada;
	// Pedestales de reset
	public Transform pedestalDerecho;
	Transform referenciaPedestalDerecho;
    // Transform de las manos del menu y de los juegos
    Transform modeloMenuManoDerecha, modeloJuegoManoDerecha;
    // Materiales de las posiciones de destino del mando
    Material placeHandDerecha;
    // Barras de detección de la mano
   	Transform barraDerecha;
   	// Derecho izquierdo del mando de steam
    Transform mandoDerSteam, mandoIzqSteam;
    public Transform pedestalIzquierdo;
    Transform referenciaPedestalIzquierdo;
    // Transform de las manos del menu y de los juegos
    Transform modeloMenuManoIzquierda, modeloJuegoManoIzquierda;
    // Materiales de las posiciones de destino del mando
    Material placeHandIzquierda;
    Transform barraIzquierda;
    // Tiempo de sujección del mando en el pedestal
    public float tiempoConLaManoEnScannerDerecho, tiempoConLaManoEnScannerIzquierdo;
    const float maxTimeEscaneando = 3f;
    bool sensorDerechoDetectado, sensorIzquierdoDetectado;

    /// <summary>
    /// Unity runs this Start as a coroutine. Lasers are only checked after the 1.3 s scaled-time
    /// wait, when startFinalizado becomes true.
    /// </summary>
    IEnumerator Start()
    {
		// Indicamos que no están cogidos
		triggerSensorDer = false; triggerSensorIzq = false;

        controladorSofa = GetComponent<InstanciarPlayerPs4>();
        // Guardamos los mandos de steam para actualizar su posición
        mandoDerSteam = goPlayer.transform.Find(kNombreMandoDerecho);
        // Transform.Find with no slash searches only the direct children of goPlayer. A missing
        // name leaves the field null.
        mandoIzqSteam = goPlayer.transform.Find(kNombreMandoIzdo);
		
        yield return new WaitForSeconds(1.3f);
        startFinalizado = true;

		// Iniciamos la corutina de chequeo de los laser
		StartCoroutine(CheckRaycasts());  
    }

    /// <summary>
    /// Construimos el modelo del mando en la posición determinada
    /// dependiendo del padre pasado en el argumento
    /// y si es derecha o izquierda
    /// </summary>
    /// <param name="padre">Padre</param>
    /// <param name="derecha">Si - derecha, no - izda</param>
    GameObject InstanciarMando(Transform padre, bool derecha)
    {
        // Needs controladorSofa, which Start assigns from InstanciarPlayerPs4 on the same object.
        GameObject modeloMando = Instantiate(controladorSofa.prefabMandoVive);
        modeloMando.transform.SetParent(padre);
        modeloMando.transform.localPosition = Vector3.zero;
        modeloMando.transform.localEulerAngles = Vector3.zero;

        // Ajustamos la escala de los modelos
        if(derecha)
        {
            // Guardamos los puntos del laser
            puntoLaserDerecho = modeloMando.transform.Find("Model/Laser");

            
            // Ajustamos la escala de los modelos
            modeloMando.transform.localScale = Vector3.one * 100f;
            
            // Raycast del mando del sofa
            Vector3 tempEuler = modeloMando.transform.GetChild(0).localEulerAngles;
            // Only Z is replaced, which keeps the prefab's X and Y on the first child.
            tempEuler.z = 25f;
            modeloMando.transform.GetChild(0).localEulerAngles = tempEuler;
        }
        else
        {
            // Guardamos los puntos del laser
            puntoLaserIzquierdo = modeloMando.transform.Find("Model/Laser");

            // Raycast del mando del sofa
            modeloMando.transform.GetChild(0).localEulerAngles = new Vector3(3.012f, -7.121f, -52.301f);

            // The negative X mirrors the left model. The right one stays at uniform 100.
            modeloMando.transform.localScale = new Vector3(-100, 100, 100);
            
            // Posicionamos el laser del mando del sofa
            modeloMando.transform.GetChild(0).localPosition = new Vector3(0.000000f, 0.000132f, 0.000849f);
            // 533.012 degrees equals 173.012 after subtracting 360, and Unity stores the
            // equivalent angle.
            modeloMando.transform.GetChild(0).localEulerAngles = new Vector3(-3.375f, 533.012f, 53.712f);
        }

        // Instances copy the prefab's active state, so this shows the model even if the prefab is
        // saved inactive.
        modeloMando.SetActive(true);
        return modeloMando;
    }

	/// <summary>
	/// Every child path must exist under both pedestals. A missing DetectorVisual/PlaceHand makes
	/// GetComponent throw. Renderer.material gives each renderer its own material copy, so tinting
	/// one does not affect the other.
	/// </summary>
	void InicializarPedestales()
	{
		// Transform con la posición del modeloMando
		referenciaPedestalDerecho = pedestalDerecho.Find("PuntoReferencia");

		// Cargamos la posición de las manos
		modeloMenuManoDerecha = pedestalDerecho.Find("OffsetManoMenu");
		modeloJuegoManoDerecha = pedestalDerecho.Find("OffsetManoJuego");

		// Cargamos el material para la mano
		placeHandDerecha = pedestalDerecho.Find("DetectorVisual/PlaceHand").GetComponent<MeshRenderer>().material;

		// Cargamos la barra de detección
		barraDerecha = pedestalDerecho.Find("DetectorVisual/Barra");

		// Ajuste del mando izquierdo
		// Transform con la posición del modeloMando
		referenciaPedestalIzquierdo = pedestalIzquierdo.Find("PuntoReferencia");

		// Cargamos la posición de las manos
		modeloMenuManoIzquierda = pedestalIzquierdo.Find("OffsetManoMenu");
		modeloJuegoManoIzquierda = pedestalIzquierdo.Find("OffsetManoJuego");

		// Cargamos el material para la mano
		placeHandIzquierda = pedestalIzquierdo.Find("DetectorVisual/PlaceHand").GetComponent<MeshRenderer>().material;

		// Cargamos la barra de detección
		barraIzquierda = pedestalIzquierdo.Find("DetectorVisual/Barra");
	}

	/// <summary>
	/// Guardamos el offset para la mano del tracker
	/// </summary>
	void SetManoOffset(bool derecha)
	{
		// Guardamos los offset
		calibracionCompletada = true;

    	// These PlayerSteamVR offsets are static and shared, so the last hand calibrated wins.
    	if(derecha)
    	{
    		// SetParent keeps the world pose by default. The local values read next are therefore
    		// the hand offsets relative to the new parent.
    		modeloMenuManoDerecha.SetParent(modeloMandoDer.transform.parent.parent);
    		modeloJuegoManoDerecha.SetParent(modeloMandoDer.transform.parent.parent);

			PlayerSteamVR.posicionOffsetMenuTracker = modeloMenuManoDerecha.localPosition;
            PlayerSteamVR.rotacionOffsetMenuTracker = modeloMenuManoDerecha.localEulerAngles;

            PlayerSteamVR.posicionOffsetJuegoTracker = modeloJuegoManoDerecha.localPosition;
            PlayerSteamVR.rotacionOffsetJuegoTracker = modeloJuegoManoDerecha.localEulerAngles;
        }
        else
        {
    		modeloMenuManoIzquierda.SetParent(modeloMandoDer.transform.parent.parent);
    		modeloJuegoManoIzquierda.SetParent(modeloMandoDer.transform.parent.parent);

			PlayerSteamVR.posicionOffsetMenuTracker = modeloMenuManoIzquierda.localPosition;
            PlayerSteamVR.rotacionOffsetMenuTracker = modeloMenuManoIzquierda.localEulerAngles;

            PlayerSteamVR.posicionOffsetJuegoTracker = modeloJuegoManoIzquierda.localPosition;
            PlayerSteamVR.rotacionOffsetJuegoTracker = modeloJuegoManoIzquierda.localEulerAngles;
        }

        // Set whichever hand was calibrated.
        triggerSensorDer = true;

        // Calibrating the left hand switches to left-handed mode.
        Config.modoZurdo = !derecha;
	}

    void Update()
    {
    }

    // Control de los laser y los objetos seleccionados
    IEnumerator CheckRaycasts()
    {
		// Checked once. With a tracker, the laser loop never starts.
		if(Config.hayTracker)
			yield break;
		while(!exit)
		{
			// Only C0 to C2 are recognised below. volver is only cleared in this class, never set.
			volver = false;
            // Si el control derecho está activo
            if(modeloMandoDer)
            {
                RaycastHit hit;
                Physics.Raycast(puntoLaserDerecho.position, puntoLaserDerecho.forward, out hit);
                
                // Si ha tocado un collider
                if(hit.transform)
                {
                    switch(hit.transform.name)
                    {
                        case "C0":
                            tipoDeControlDer = 0;
                            break;
                        case "C1":
                            tipoDeControlDer = 1;
                            break;
                        case "C2":
                            tipoDeControlDer = 2;
                        	break;

						default:
							tipoDeControlDer = -1;
							break;
					}
				}
                else
                {
                    tipoDeControlDer = -1;
                    tipoDeRotacion = 0;
                }
			}

			// Si el control izquierdo está activo
			if(modeloMandoIzq)
            {
                RaycastHit hit;
                Physics.Raycast(puntoLaserIzquierdo.position, puntoLaserIzquierdo.forward, out hit);

                // Si ha tocado un collider
                if(hit.transform)
                {
                    switch(hit.transform.name)
                    {
                        case "C0":
                            tipoDeControlIzq = 0;
                            break;
                        case "C1":
                            tipoDeControlIzq = 1;
                            break;
                        case "C2":
                            tipoDeControlIzq = 2;
                            break;

						default:
							tipoDeControlIzq = -1;
							break;
					}
				}
				else
				{
                    tipoDeControlIzq = -1;
				}
			}

            // Reseteamos trigger de coger objeto
            triggerSensorDer = false; triggerSensorIzq = false; 
            // Both trigger flags are cleared on every pass, once per wait.
            yield return WaitsForCorutines.dameEspera(0.1f);
        }		
    }

    void OnDisable()
    {
        exit = true;
    }
}
