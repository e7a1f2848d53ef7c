/*
 * Runs once at start. On low quality it destroys the listed ambient occlusion objects and swaps
 * the track and pitlane materials for GameManager's low versions; on any other quality it switches
 * a GameManager material to the Mobile/Diffuse shader. The component then removes itself.
 */
using System;
using UnityEngine;

public class ApagarObjetosOptimizacion : MonoBehaviour
{
	public GameObject[] ambientsOclusions;

	public GameObject pantallas;

	public bool esCircuito08;

	private void Start()
	{
		bool calidadBaja = false;
		if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
		{
			calidadBaja = true;
		}
		if (calidadBaja)
		{
			for (int i = 0; i < this.ambientsOclusions.Length; i++)
			{
				UnityEngine.Object.Destroy(this.ambientsOclusions[i]);
			}
		}
		if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
		{
			// Without a Circuito/Circuito child this returns before the Destroy at the end, so the
			// component stays attached.
			if (!base.transform.Find("Circuito/Circuito"))
			{
				return;
			}
			Material[] sharedMaterials = base.transform.Find("Circuito/Circuito").GetComponent<MeshRenderer>().sharedMaterials;
			// A track whose first material name contains "Mojado" gets the low wet material
			// instead of the plain one.
			if (sharedMaterials[0].name.Contains("Mojado"))
			{
				sharedMaterials[0] = GameManager.instance.circuitoMojadoMatLow;
			}
			else
			{
				sharedMaterials[0] = GameManager.instance.circuitoMatLow;
			}
			// sharedMaterials returns a copy of the array, so the edited array must be assigned
			// back.
			base.transform.Find("Circuito/Circuito").GetComponent<MeshRenderer>().sharedMaterials = sharedMaterials;
			Transform pitlane = base.transform.Find("Circuito/PITLANE");
			if (pitlane)
			{
				sharedMaterials = pitlane.GetComponent<MeshRenderer>().sharedMaterials;
				sharedMaterials[1] = GameManager.instance.circuitoMatLow;
				pitlane.GetComponent<MeshRenderer>().sharedMaterials = sharedMaterials;
			}
		}
		else
		{
			GameManager.instance.simpletownUnlitLigthmap.shader = Shader.Find("Mobile/Diffuse");
		}
		UnityEngine.Object.Destroy(this);
	}
}
