/*
 * Once a second, for as long as the coroutine runs, passes this position, areaDeEfecto and 1 to
 * GameManager's shake effect for nearby cars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bumper : MonoBehaviour
{
	public float areaDeEfecto = 20f;

	private WaitForSeconds espera = WaitsForCorutines.dameEspera(1f);

	private IEnumerator Start()
	{
		for (;;)
		{
			GameManager.EfectoTemblorEnLosCochesQueTengoCerca(base.transform.position, this.areaDeEfecto, 1);
			yield return this.espera;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.black;
		Gizmos.DrawWireSphere(base.transform.position, this.areaDeEfecto);
		Gizmos.color = Color.green;
		// Editor rings at the full, three-quarter and quarter radius; with the default 20 they are
		// 20, 15 and 5.
		Gizmos.DrawWireSphere(base.transform.position, this.areaDeEfecto / 4f * 3f);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(base.transform.position, this.areaDeEfecto / 4f);
	}
}
