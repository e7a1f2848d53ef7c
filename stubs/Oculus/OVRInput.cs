// Stand-in for Oculus Utilities' OVRInput: no controller is connected, so buttons read false, axes zero and poses zero/identity.
using System;
using UnityEngine;

public static class OVRInput
{
    [Flags]
    public enum Button { None = 0, One = 0x00000001, Two = 0x00000002, Three = 0x00000004, Four = 0x00000008 }

    [Flags]
    public enum RawButton { None = 0, Start = 0x00100000 }

    [Flags]
    public enum Axis1D { None = 0, PrimaryIndexTrigger = 0x01, SecondaryIndexTrigger = 0x02, PrimaryHandTrigger = 0x04, SecondaryHandTrigger = 0x08 }

    [Flags]
    public enum Controller { None = 0, LTouch = 0x00000001, RTouch = 0x00000002, Touch = LTouch | RTouch, Active = unchecked((int)0x80000000), All = ~None }

    // Polls the devices: none is found.
    public static void Update() { }

    public static Controller GetConnectedControllers() => Controller.None;

    public static bool Get(Button virtualMask, Controller controllerMask = Controller.Active) => false;
    public static bool Get(RawButton rawMask, Controller controllerMask = Controller.Active) => false;
    public static float Get(Axis1D virtualMask, Controller controllerMask = Controller.Active) => 0f;

    public static Vector3 GetLocalControllerPosition(Controller controllerType) => Vector3.zero;
    public static Quaternion GetLocalControllerRotation(Controller controllerType) => Quaternion.identity;
    public static Vector3 GetLocalControllerVelocity(Controller controllerType) => Vector3.zero;
}
