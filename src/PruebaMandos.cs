/*
 * Shows live legacy Input Manager axis and button readings in UI Text fields every frame, using
 * axis names from InputsNames. It also merges the right stick and d-pad into one vector, keeping
 * whichever source has the larger magnitude on each axis, and normalizes it into a horizontal
 * direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class PruebaMandos : MonoBehaviour
{
    public Text stickDerecho;
    public Text stickIzquierdo;
    public Text dpad;
    public Text start;
    public Text botonA;
    public Text botonB;
    public Text botonX;
    public Text botonY;

    public Text triggerDerecho;
    public Text triggerIzquierdo;
    public Text bumperDerecho;
    public Text bumperIzquierdo;


    public Transform caja;

    public Vector2 auxLectorAxis;
    public Vector3 aux;
    void Start()
    {
    }

    void Update()
    {   
        // Horizontal input goes into y and vertical into x. Example: stick 0.3, d-pad -1 gives -1
        // because |-1| > 0.3; equal magnitudes pick the d-pad.
        auxLectorAxis.y=Mathf.Abs(Input.GetAxis(InputsNames.stickDerechoHorizontal))>Mathf.Abs(Input.GetAxis(InputsNames.dpadHorizontal)) ? Input.GetAxis(InputsNames.stickDerechoHorizontal) : Input.GetAxis(InputsNames.dpadHorizontal);
        auxLectorAxis.x = Mathf.Abs(Input.GetAxis(InputsNames.stickDerechoVertical)) > Mathf.Abs(Input.GetAxis(InputsNames.dpadVertical)) ? Input.GetAxis(InputsNames.stickDerechoVertical) : Input.GetAxis(InputsNames.dpadVertical) ;

        // Swapping back puts horizontal in aux.x and vertical in aux.z, so (0.5, 0.5) becomes
        // about (0.707, 0.707). A zero vector stays zero, and aux.y is never written here.
        aux.x = auxLectorAxis.normalized.y;
        aux.z = auxLectorAxis.normalized.x;

        caja.transform.TransformDirection(aux);


         stickIzquierdo.text = "Stick Izquierdo: (" + Input.GetAxis(InputsNames.stickIzquierdoHorizontal) + " , " + Input.GetAxis(InputsNames.stickIzquierdoVertical) + ")";
         dpad.text = "D pad: (" + Input.GetAxis(InputsNames.dpadHorizontal) + " , " + Input.GetAxis(InputsNames.dpadVertical) + ")";
         stickDerecho.text = "Stick derecho: (" + Input.GetAxis(InputsNames.stickDerechoHorizontal) + " , " + Input.GetAxis(InputsNames.stickDerechoVertical) + ")";

         triggerIzquierdo.text = "Trigger Izquierdo: " + Input.GetAxis(InputsNames.triggerIzquierdo);
         triggerDerecho.text = "Trigger Derecho: " + Input.GetAxis(InputsNames.triggerDerecho);
         // Bumpers are read with GetAxis, so they need axes, not buttons, in the Input Manager.
         bumperDerecho.text = "Bumper Derecho: " + Input.GetAxis(InputsNames.bumperDerecho);
         bumperIzquierdo.text = "Bumper Izquierdo: " + Input.GetAxis(InputsNames.bumperIzquierdo);

         // GetButton is true only while held, so these labels read True or False.
         botonA.text = "Boton A: " + Input.GetButton(InputsNames.botonA);
         botonB.text = "Boton B: " + Input.GetButton(InputsNames.botonB);
         botonX.text = "Boton X: " + Input.GetButton(InputsNames.botonX);
         botonY.text = "Boton Y: " + Input.GetButton(InputsNames.botonY);          
         start.text = "Boton Start: " + Input.GetButton(InputsNames.botonStart);
    }
}
