/*
 * After the race countdown finishes, moves the object back and forth along its own right axis,
 * `offset` units to either side of where it stood when enabled.
 */
using System.Collections;
using UnityEngine;

public class ZigZagPowerUps : MonoBehaviour
{
	[SerializeField]
	private float offset = 4;
	[SerializeField]
	private float speed = 0.5f;
	private Vector3 posicionInicial;

	private void OnEnable()
	{
		posicionInicial = transform.position;
		StartCoroutine(Mover());
	}

	IEnumerator Mover()
	{
		do
		{
			yield return null;
		}
		while (!TelevisionManager.instance.cuentaAtrasFinalizada);
		transform.position = posicionInicial;
		float t = 0;
		float t2 = 0;
		do
		{
			t = 0;
			do
			{
				t += Time.deltaTime * speed;
				// Each sweep takes about 1/speed seconds, so 2 s at speed 0.5. `t2` never changes,
				// so the sweeps repeat while the object is enabled, re-reading `transform.right`
				// every frame.
				transform.position = Vector3.Lerp(posicionInicial + transform.right * offset, posicionInicial - transform.right * offset, t);
				yield return null;
			}
			while (t < 1);
			t = 0;
			do
			{
				t += Time.deltaTime * speed;
				transform.position = Vector3.Lerp(posicionInicial - transform.right * offset, posicionInicial + transform.right * offset, t);
				yield return null;
			}
			while (t < 1);
		}
		while (t2 < 1);
	}
}
