/*
 * Polls one Oculus Touch controller through OVRInput, picked by the XRNode given at construction.
 * LeerBotones is meant to run once per frame. It refreshes pose, analog trigger and grip, velocity
 * and the face buttons. It derives press, down and up flags by comparing each reading with private
 * held flags kept from the previous call. The menu button is read only on the left hand and
 * reports only its press edge.
 */
using UnityEngine;
using UnityEngine.XR;

public class MandoOculus
{
    public Vector3 localPos = Vector3.zero;
    public Quaternion rot = Quaternion.identity;

    /// <summary>
    /// RightHand selects the secondary axes, RTouch and buttons One and Two; any other node selects
    /// the primary axes, LTouch and buttons Three and Four.
    /// </summary>
    public XRNode index;

    public float trigger;
    public bool triggerPress, triggerUp, triggerDown;
    public float grip;
    public bool gripPress, gripPressDown, gripPressUp;
    public bool botonAplicationPress;
    public bool botonAplicationPressDown;
    public bool botonAplicationPressUp;
    public bool touchPress;
    public bool touchPressUp;
    public bool touchPressDown;
    public Vector2 posicionTouchTocado;
    public bool botonAXOculusPress;
    public bool botonAXOculusPressUp;
    public bool botonAXOculusPressDown;
    public bool botonBYOculusPress;
    public bool botonBYOculusPressUp;
    public bool botonBYOculusPressDown;
    public bool botonMenu;
    public Vector3 velocidadMando;

    public bool algunBotonTocado = false;

    /// <summary>
    /// Held state from the previous LeerBotones call; the Down and Up flags compare each new
    /// reading against these, so each edge appears on a single call.
    /// </summary>
    private bool pulsandoTrigger, pulsandoGrip, pulsandoAX, pulsandoBY, pulsandoMenu;
    public MandoOculus(XRNode index)
    {
        this.index = index;
    }

    public void LeerBotones()
    {
        localPos = (index == XRNode.RightHand) ? OVRInput.GetLocalControllerPosition(OVRInput.Controller.RTouch) : OVRInput.GetLocalControllerPosition(OVRInput.Controller.LTouch);
        rot = (index == XRNode.RightHand) ? OVRInput.GetLocalControllerRotation(OVRInput.Controller.RTouch) : OVRInput.GetLocalControllerRotation(OVRInput.Controller.LTouch);


        #region Trigger
        trigger = (index == XRNode.RightHand) ? OVRInput.Get(OVRInput.Axis1D.SecondaryIndexTrigger, OVRInput.Controller.Active) : OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.Active);

        // With threshold 0.1, a pull from 0 to 0.5 sets triggerDown and triggerPress on that call
        // and only triggerPress on the next, and dropping to 0.05 sets triggerUp. A reading of
        // exactly 0.1 counts for triggerDown but not for triggerPress.
        triggerUp = (trigger <= 0.1f && pulsandoTrigger == true) ? true : false;
        triggerDown = (pulsandoTrigger == false && trigger >= 0.1f) ? true : false;
        pulsandoTrigger = (trigger > 0.1f) ? true : false;
        triggerPress = (trigger > 0.1f) ? true : false;
        #endregion

        #region Grip
        grip = (index == XRNode.RightHand) ? OVRInput.Get(OVRInput.Axis1D.SecondaryHandTrigger, OVRInput.Controller.Active) : OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.Active);

        // Both edges are computed before pulsandoGrip is overwritten, since they need the previous
        // call's state.
        gripPressDown = (pulsandoGrip == false && grip >= 0.1f) ? true : false;
        gripPressUp = (grip <= 0.1f && pulsandoGrip == true) ? true : false;
        gripPress = (grip > 0.1f) ? true : false;
        pulsandoGrip = (grip > 0.1f) ? true : false;
        #endregion

        #region Velocidad Mando
        velocidadMando = (index == XRNode.RightHand) ? OVRInput.GetLocalControllerVelocity(OVRInput.Controller.RTouch) / 1 : OVRInput.GetLocalControllerVelocity(OVRInput.Controller.LTouch) / 1;
        #endregion



        #region AX
        botonAXOculusPress = (index == XRNode.RightHand) ? OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.Active) : OVRInput.Get(OVRInput.Button.Three, OVRInput.Controller.Active);

        botonAXOculusPressUp = (botonAXOculusPress == false && pulsandoAX == true) ? true : false;
        botonAXOculusPressDown = (botonAXOculusPress == true && pulsandoAX == false) ? true : false;
        pulsandoAX = (botonAXOculusPress == true) ? true : false;
        #endregion

        #region BY
        botonBYOculusPress = (index == XRNode.RightHand) ? OVRInput.Get(OVRInput.Button.Two, OVRInput.Controller.Active) : OVRInput.Get(OVRInput.Button.Four, OVRInput.Controller.Active);
        botonBYOculusPressUp = (botonBYOculusPress == false && pulsandoBY == true) ? true : false;
        botonBYOculusPressDown = (botonBYOculusPress == true && pulsandoBY == false) ? true : false;
        pulsandoBY = (botonBYOculusPress == true) ? true : false;
        #endregion

        #region Menu
        // Only the left controller reads Start, and botonMenu is true only on the call where Start
        // goes from released to held.
        bool circuitoMenu = (index != XRNode.RightHand && OVRInput.Get(OVRInput.RawButton.Start, OVRInput.Controller.Active)) ? true : false;
        botonMenu = (circuitoMenu == true && pulsandoMenu == false) ? true : false;
        pulsandoMenu = circuitoMenu;
        #endregion
    }


}
