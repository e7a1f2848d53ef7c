/*
 * Example screen whose three button handlers only write a debug log message naming their button;
 * it adds nothing else to ManagerPantallaBase.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;

public class ManagerPantallaEjemplo : ManagerPantallaBase 
{
	//===================================================
	public void ClickEnBoton1()
	{
		Debug.Log ("Click en botón 1");
	}

	//===================================================
	public void ClickEnBoton2()
	{
		Debug.Log ("Click en botón 2");
	}

	//===================================================
	public void ClickEnBoton3()
	{
		Debug.Log ("Click en botón 3");
	}




}
