using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Oculus Touch variant. It polls OVRInput every frame, builds one controller model per hand on
/// connection, and samples both lasers in a coroutine.
/// </summary>
public class ControlJugadorSofaOculus : ControlesJugadorSofa
{
    // Nombres de los controles Oculus originales
    const string kNombreMandoDerecho = "Controller (right)";
    const string kNombreMandoIzdo = "Controller (left)";
    // Posición del mando
    GameObject modeloMandoDer, modeloMandoIzq;
    bool exit;
    // Transforms de las manos
    Transform manoDerecha, manoIzquierda;
    // Script del player
    PlayerOpenVR playerOp;
    // Script controlador del sofa
    ControladorSofaPc controladorSofa;
    // Oculus Touch controllers
    OVRInput.Controller controlesConectados;
    // Indica si los mandos están conectados
    bool controllerDerConectado, controllerIzqConectado;

    /// <summary>
    /// Needs PlayerOpenVR on goPlayer and ControladorSofaPc on this object. If either is missing,
    /// later accesses throw.
    /// </summary>
    void Start()
    {
        // Guardamos el script controlador del sofa
        controladorSofa = GetComponent<ControladorSofaPc>();
        // Indicamos que no están cogidos
        triggerSensorDer = false; triggerSensorIzq = false;
        // Guardamos el script playerOp
        playerOp = goPlayer.GetComponent<PlayerOpenVR>();
        // Iniciamos la corutina de chequeo de los laser
        StartCoroutine(CheckRaycasts());
    }

    void Update()
    {
        // Refreshes OVRInput state so the connection and trigger reads below see this frame's
        // values.
        OVRInput.Update();

        // The else-if order matters. The combined Touch flag is tested first so both hands connect
        // in the same frame. The connected flags are never cleared, so each hand is built at most
        // once.
        controlesConectados = OVRInput.GetConnectedControllers();
        // Comprobamos los nuevos controles conectados
        // Dos controles Touch
        if(controlesConectados.HasFlag(OVRInput.Controller.Touch))
        {
            if(!controllerDerConectado)
            {
                ConectarControl(true);
            }
            if(!controllerIzqConectado)
            {
                ConectarControl(false);
            }
        }
        // Control derecho
        else if(controlesConectados.HasFlag(OVRInput.Controller.RTouch))
        {
            if(!controllerDerConectado)
            {
                ConectarControl(true);
            }
        }
        // Control izquierdo
        else if(controlesConectados.HasFlag(OVRInput.Controller.LTouch))
        {
            if(!controllerIzqConectado)
            {
                ConectarControl(false);
            }
        }
        // Control remoto oculus
        else if(controlesConectados.HasFlag(OVRInput.Controller.RTouch))
        {
            // Lo asignamos como derecho
            if(!controllerDerConectado)
            {
                ConectarControl(true);
            }
        }

        // Actualizamos posiciones de los mandos si están conectados
        // Control derecho
        if(controllerDerConectado)
        {
            manoDerecha.localPosition = OVRInput.GetLocalControllerPosition(OVRInput.Controller.RTouch);
            manoDerecha.localRotation = OVRInput.GetLocalControllerRotation(OVRInput.Controller.RTouch);

            // Indicamos cuando el gatillo se ha pulsado en 2.5D
            if(OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger, OVRInput.Controller.Active) > .1f)
            {
                // The right trigger is the secondary axis, and above 0.1 counts as pressed. The
                // two flags are exclusive, and the left hand is checked later, so holding both
                // leaves only triggerSensorIzq true.
                triggerSensorIzq = false;
                triggerSensorDer = true;
            }
        }
        // Control izquierdo
        if(controllerIzqConectado)
        {
            manoIzquierda.localPosition = OVRInput.GetLocalControllerPosition(OVRInput.Controller.LTouch);
            manoIzquierda.localRotation = OVRInput.GetLocalControllerRotation(OVRInput.Controller.LTouch);

            // Indicamos cuando el gatillo se ha pulsado en 2.5D
            if(OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.Active) > .1f)
            {
                triggerSensorDer = false;
                triggerSensorIzq = true;
            }

            // cambioCamara is only ever set true in this class.
            if(OVRInput.Get(OVRInput.Button.Three, OVRInput.Controller.Active))
            {
                cambioCamara = true;
            }
        }
    } 

    /// <summary>
    /// Conectar el mando
    /// </summary>
    /// <param name="derecho">Si - derecho, no - izquierdo</param>
    void ConectarControl(bool derecho)
    {
        // OVRInput pose is written to the sensor's parent each frame, so the sensor and model keep
        // their local offsets beneath it.
        Transform sensor;
        // Configuramos el control derecho conectado
        if(derecho)
        {
            // Only the right sensor gets its local pose reset.
            sensor = playerOp.tSensorDerechoCorregido;

            // Reiniciamos la posición del tracker
            sensor.localPosition = new Vector3(-.0099f, -.0171f, -.0617f);
            sensor.localEulerAngles = Vector3.zero;

            manoDerecha = sensor.parent;

            // Instanciamos un prefab del mando derecho y lo guardamos
            modeloMandoDer = Instantiate(controladorSofa.prefabsMandos[3]);

            // Guardamos los puntos del laser
            puntoLaserDerecho = modeloMandoDer.transform.Find("Model/Laser");

            // Ajustamos la posición del mando
            Transform t = sensor;
            // Both hands use prefabsMandos[3]. The prefab must contain Model/Laser, otherwise the
            // laser point is null and the raycast throws.
            modeloMandoDer.transform.SetParent(t);
            modeloMandoDer.transform.localPosition = Vector3.zero;
            // The right model's scale below has a negative X, which mirrors it. The left one stays
            // at uniform 135.
            modeloMandoDer.transform.localEulerAngles = Vector3.zero;

            // Ajustamos la escala del modelo
            modeloMandoDer.transform.localScale = new Vector3(-135f, 135f, 135f);

            // Ajustamos la posición del laser
            modeloMandoDer.transform.GetChild(0).localPosition = new Vector3(0.000154f, 0f, 0.000427f);
            // GetChild(0) depends on the child order in the prefab.
            modeloMandoDer.transform.GetChild(0).localEulerAngles = new Vector3(11.427f, -7.82f, -15.998f);

            // Sensor detectado en el controlador
            controladorSofa.sensorDerechoDetectado = true;

            // Control conectado
            controllerDerConectado = true;
        }
        // Control izquierdo conectado
        else
        {
            sensor = playerOp.tSensorIzquierdoCorregido;
            manoIzquierda = sensor.parent;

            // Instanciamos un prefab del mando izquierdo y lo guardamos
            modeloMandoIzq = Instantiate(controladorSofa.prefabsMandos[3]);

            // Guardamos los puntos del laser
            puntoLaserIzquierdo = modeloMandoIzq.transform.Find("Model/Laser");

            // Ajustamos la posición del mando
            Transform t = sensor;
            modeloMandoIzq.transform.SetParent(t);
            modeloMandoIzq.transform.localPosition = Vector3.zero;
            modeloMandoIzq.transform.localEulerAngles = Vector3.zero;

            // Ajustamos la escala del modelo
            modeloMandoIzq.transform.localScale = Vector3.one * 135f;

            // Ajustamos la posición del laser
            modeloMandoIzq.transform.GetChild(0).localPosition = new Vector3(0.000154f, 0f, 0.000427f);
            modeloMandoIzq.transform.GetChild(0).localEulerAngles = new Vector3(11.427f, -7.82f, -15.998f);

            // Sensor detectado en el controlador
            controladorSofa.sensorIzquierdoDetectado = true;

            // Control conectado
            controllerIzqConectado = true;
        }
    }

    // Control de los laser y los objetos seleccionados
    IEnumerator CheckRaycasts()
    {
        // exit is set in OnDisable and never cleared. Start runs once, so the laser loop does not
        // resume after a disable.
        while(!exit)
        {
            // Cleared every pass so a cancel from an earlier pass does not carry over.
            volver = false;

            // Si el control derecho está activo
            if(modeloMandoDer)
            {
                RaycastHit hit;
                // No max distance is given and the return value is ignored. A miss leaves
                // hit.transform null.
                Physics.Raycast(puntoLaserDerecho.position, puntoLaserDerecho.forward, out hit);
                
                // Si ha tocado un collider
                if(hit.transform)
                {
                    // C0 to C6 select that index. M and J also mark rotacionSeleccionada and
                    // select 5. A and B select 23 and 24 without marking it.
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
                        case "C3":
                            tipoDeControlDer = 3;
                            break;
                        case "C4":
                            tipoDeControlDer = 4;
                            break;
                        case "C5":
                            tipoDeControlDer = 5;
                            break;
                        case "C6":
                            tipoDeControlDer = 6;
                            break;
                        // RotacionDer
                        case "M":
						   rotacionSeleccionada = true;
						   tipoDeRotacion = 2;
						   tipoDeControlDer = 5;
						   break;
						case "J":
							rotacionSeleccionada = true;
						   	tipoDeRotacion = 1;
						   	tipoDeControlDer = 5;
						   break;
						   case "A":
						   tipoDeRotacion = 1;
						   tipoDeControlDer = 23;
							break;

							case "B":
							tipoDeRotacion = 2;
						   tipoDeControlDer = 24;
							break;
							// Botón cancelar
							case "Btn_Atras":
								// The control index keeps its previous value while pointing at
								// cancel.
								volver = true;
								break;

						default:
							tipoDeControlDer = -1;
                            volver = false;
                            break;
                    }
                }
				else
				{
                    // Only the right laser clears tipoDeRotacion on a miss.
                    volver = false;
                    tipoDeControlDer = -1;
                    tipoDeRotacion = 0;
				}
			}


			// Guardamos si el laser derecho apunta al botón cancelar
			bool volverDer = modeloMandoDer && volver;

			// Si el control izquierdo está activo
			if(modeloMandoIzq)
            {
                // The right laser's cancel result is captured in volverDer before this block
                // overwrites volver. The two are OR-ed afterwards. With no left model, volver
                // still holds the right result.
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
                        case "C3":
                            tipoDeControlIzq = 3;
                            break;
                        case "C4":
                            tipoDeControlIzq = 4;
                            break;
                        case "C5":
                            tipoDeControlIzq = 5;
                            break;
                        case "C6":
                            tipoDeControlIzq = 6;
                            break;
                        // RotacionDer
                        case "M":
						rotacionSeleccionada = true;
						   tipoDeRotacion = 2;
						   tipoDeControlIzq = 5;
						   break;
						case "J":
							rotacionSeleccionada = true;
						   	tipoDeRotacion = 1;
						   	tipoDeControlIzq = 5;
						   break;
						   case "A":
						   tipoDeRotacion = 1;
						   tipoDeControlIzq = 23;
							break;

							case "B":
							tipoDeRotacion = 2;
						   tipoDeControlIzq = 24;
							break;

							// Botón cancelar
							case "Btn_Atras":
								volver = true;
								break;
						default:
                            volver = false;
                            tipoDeControlIzq = -1;
							break;
                    }
                }
                else
                {
                    volver = false;
                    tipoDeControlIzq = -1;
                }
            }

            // Cancelar si cualquiera de los dos laser apunta al botón
            volver = volver || volverDer;

            // Reseteamos trigger de coger objeto
            triggerSensorDer = false; triggerSensorIzq = false; 
            // Lasers are sampled once per pass of this wait, not every frame. Update sets the
            // trigger flags again each frame while held, so a held trigger can briefly read false
            // after a pass.
            yield return WaitsForCorutines.dameEspera(0.1f);
        }
    }

    void OnDisable()
    {
        exit = true;
    }
}
