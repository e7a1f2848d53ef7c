/*
 * Puts the player's chosen special head on the menu pilot. Start calls ActualizarCabeza, which
 * destroys any previous head and loads the prefab selected by the saved CascoJugador index
 * (default 1) from the dinamicas bundle. It then attaches that head to the head bone.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PilotoMenu : MonoBehaviour {


	[HideInInspector]
	public GameObject cabezaRara;
	public Transform huesoCabeza;
	public GameObject[] prefabsCabezasEspeciales;


	public void ActualizarCabeza()
	{
		if(cabezaRara != null)
		{
			Destroy(cabezaRara.gameObject);
		}
		// The saved index must fall within prefabsCabezasEspeciales; only the prefab's name is
		// used, as the key for the bundle lookup.
		cabezaRara =AssetsBundlesManager.instance.ObtenerPrefab("dinamicas",prefabsCabezasEspeciales[PersistentDataManager.GetInt("CascoJugador", 1)].name);
		cabezaRara.transform.parent = huesoCabeza;

		cabezaRara.transform.position = huesoCabeza.position;
		cabezaRara.transform.localEulerAngles = Vector3.zero;
		cabezaRara.transform.localScale = new Vector3(0.04967464f,0.04967464f,0.04967464f);
	}

	// Use this for initialization
	void Start () {

		ActualizarCabeza();



	}




	// Update is called once per frame
	void Update () {

	}
}
