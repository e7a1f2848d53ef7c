/*
 * Each time this object is enabled, sets fondoComun active to match estado.
 */
using UnityEngine;

public class ActivarFondoMenu : MonoBehaviour
{
	public bool estado = true;

	public GameObject fondoComun;

	private void OnEnable()
	{
		this.fondoComun.SetActive(this.estado);
	}
}
