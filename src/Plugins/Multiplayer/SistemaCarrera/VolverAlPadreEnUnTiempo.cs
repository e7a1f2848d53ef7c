/*
 * Detaches the object into world space and plays its particles, then after `tiempo` seconds
 * reattaches it to the parent it had at Start and centres it there.
 */
using System.Collections;
using UnityEngine;

public class VolverAlPadreEnUnTiempo : MonoBehaviour
{
	private Transform padre;
	[SerializeField]
	private float tiempo;
	[SerializeField]
	private ParticleSystem particulas;

	void Awake()
	{
		particulas.Stop();
	}

	void Start () {
		padre = transform.parent;
	}

	IEnumerator Volver()
	{
		yield return WaitsForCorutines.dameEspera(tiempo);
		transform.SetParent(padre);
		transform.localPosition = Vector3.zero;
	}

	public void Activar()
	{
		transform.SetParent(null);
		particulas.Play();
		StartCoroutine(Volver());
	}
}
