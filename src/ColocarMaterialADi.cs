/*
 * Loads one helmet material, chosen by tipo, from Resources and assigns it to every renderer in
 * meshes, at most once per component: after the first call materialColocado makes later calls
 * return at once, even if tipo has changed since.
 */
using UnityEngine;
public class ColocarMaterialACascoMenu : MonoBehaviour {
	public enum TiposDeCasco{
		Klown, Halloween, Achilles, Cat, Snow, Pirata, Boba, Caca, Xeno, Samus, Halo
	}
	public TiposDeCasco tipo;
	bool materialColocado;
	public MeshRenderer[] meshes;
	public void ColocarMaterial () {
		if (materialColocado)
			return;
		
		// Stays null if the path holds no asset or holds one that is not a Material, because the
		// as cast yields null; the loop then assigns that null to each renderer.
		Material material = null;
		switch (tipo) {
		case TiposDeCasco.Achilles:
			material = Resources.Load ("CascosNuevos/mat/Achilles") as Material;
			break;
		case TiposDeCasco.Boba:
			material = Resources.Load ("CascosNuevos/mat/bobafett-jango") as Material;
			break;
		case TiposDeCasco.Caca:
			material = Resources.Load ("CascosNuevos/mat/caca") as Material;
			break;
		case TiposDeCasco.Cat:
			material = Resources.Load ("CascosNuevos/mat/Cat") as Material;
			break;
		case TiposDeCasco.Halloween:
			material = Resources.Load ("CascosNuevos/mat/halloween") as Material;
			break;
		case TiposDeCasco.Halo:
			material = Resources.Load ("CascosNuevos/mat/hello") as Material;
			break;
		case TiposDeCasco.Klown:
			material = Resources.Load ("CascosNuevos/mat/klown") as Material;
			break;
		case TiposDeCasco.Pirata:
			material = Resources.Load ("CascosNuevos/mat/pirate") as Material;
			break;
		case TiposDeCasco.Samus:
			material = Resources.Load ("CascosNuevos/mat/samus") as Material;
			break;
		case TiposDeCasco.Snow:
			material = Resources.Load ("CascosNuevos/mat/Snow") as Material;
			break;
		case TiposDeCasco.Xeno:
			material = Resources.Load ("CascosNuevos/mat/xeno") as Material;
			break;
		}

		// An empty meshes array still marks the material as placed.
		foreach (MeshRenderer mesh in meshes) {
			mesh.material = material;
		}
		materialColocado = true;
	}
}
