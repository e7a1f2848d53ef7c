/*
 * Holds the input axis and button names for the gamepad as static strings, so callers can read
 * them from one place. Every value starts with "Mando_". The fields are not readonly, so any code
 * can reassign them at runtime.
 */
using UnityEngine;

public class InputsNames {

	public static string stickIzquierdoHorizontal = "Mando_StickIzquierdoHorizontal";
	public static string stickIzquierdoVertical = "Mando_StickIzquierdoVertical";

	public static string stickDerechoHorizontal = "Mando_StickDerechoHorizontal";
	public static string stickDerechoVertical = "Mando_StickDerechoVertical";

	public static string dpadHorizontal = "Mando_DpadHorizontal";
	public static string dpadVertical = "Mando_DpadVertical";

	public static string triggerIzquierdo = "Mando_TriggerIzquierdo";
	public static string triggerDerecho = "Mando_TriggerDerecho";

	public static string botonA = "Mando_A";
	public static string botonB = "Mando_B";
	public static string botonX = "Mando_X";
	public static string botonY = "Mando_Y";

	public static string bumperIzquierdo = "Mando_BumperIzquierdo";
	public static string bumperDerecho = "Mando_BumperDerecho";

	public static string botonStart = "Mando_Start";
}
