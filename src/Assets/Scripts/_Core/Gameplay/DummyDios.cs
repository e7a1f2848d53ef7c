/*
 * Setting MiCasco swaps the current helmet: it picks a helmet name from a fixed table by index,
 * loads that prefab from the dynamic asset bundle, resets its local pose at scale 15, makes it the
 * head transform and paints every mesh with the ghost material.
 */
using UnityEngine;
using TMPro;

public class DummyDios : MonoBehaviour
{
    [SerializeField]
    public Material mFantasmal;
    
	[SerializeField]	
	public GameObject[] prefabsCascos;

	[SerializeField]
	public GameObject cascoActual;

	private int miCasco = 0;

	public Transform tManoDcha;
    public Transform tManoIzda;
	public Transform tCabeza;

	public int MiCasco
	{
		set
		{
			miCasco = value;

			if (cascoActual != null)
				DestroyImmediate(cascoActual);

			DestroyImmediate (cascoActual);
			
			// The index must be 0 to 11; any other value throws when the name is looked up.
			string[] corderillosdeabad =
			{
				"Casco Trump",	
				"Casco-Caballo",
				"Casco-Gas",
				"Casco-Motosierra",
				"Casco-Panda",
				"Casco-Payaso",
				"Casco-Pollo",
				"Casco-Saco",
				"Casco-Soldador",
				"Casco-Tigre",
				"Casco-Zorro",
				"Casco_Alien"
			};
			
			cascoActual = AssetsBundlesManager.instance.ObtenerPrefab (AssetsBundlesManager.kNombreBundleDinamicas, corderillosdeabad [miCasco]);

			cascoActual.transform.localPosition = Vector3.zero;
			cascoActual.transform.localRotation = Quaternion.identity;
			cascoActual.transform.localScale  = Vector3.one * 15;

			// tCabeza now points at the helmet itself.
			tCabeza = cascoActual.transform;

            MeshRenderer[] meshes = cascoActual.transform.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer mr in meshes)
            {
                // The new array keeps each renderer's slot count, so every submesh gets
                // mFantasmal.
                Material[] materiales = new Material[mr.materials.Length];

                for (int i=0;i<materiales.Length;i++)
                {
                    materiales[i] = mFantasmal;
                }

                // The whole array has to be assigned back, because editing the array that
                // materials returns does not change the renderer.
                mr.materials = materiales;
            }


        }
	}
	// Use this for initialization
	void Start () {
		

		
	}
}
