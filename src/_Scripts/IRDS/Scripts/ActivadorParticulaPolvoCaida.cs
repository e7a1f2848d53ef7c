/*
 * Plays a dust particle effect when this trigger starts touching colliders on the "suelo" layer.
 * It counts overlaps so that several ground pieces touched together start the effect once.
 */
using UnityEngine;

public class ActivadorParticulaPolvoCaida : MonoBehaviour
{
	private ParticleSystem particulaPolvo;

	private Rigidbody rigidDelCoche;

	private int layerSuelo;

	private int numObjetosQueToco;

	private void Start()
	{
		this.layerSuelo = LayerMask.NameToLayer("suelo");
		this.particulaPolvo = base.GetComponent<ParticleSystem>();
		this.rigidDelCoche = base.transform.root.GetComponent<Rigidbody>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == this.layerSuelo)
		{
			// Plays only on the step from no ground contact to one, for example on landing;
			// further overlaps just raise the count.
			if (this.numObjetosQueToco == 0)
			{
				this.particulaPolvo.Play();
			}
			this.numObjetosQueToco++;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == this.layerSuelo)
		{
			this.numObjetosQueToco--;
		}
	}
}
