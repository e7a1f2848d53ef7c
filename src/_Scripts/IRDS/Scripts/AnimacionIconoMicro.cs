/*
 * Pulses the parent's scale from its starting size to 0.3 larger and back, once every pi seconds,
 * and restores the starting size when disabled.
 */
using UnityEngine;

public class AnimacionIconoMicro : MonoBehaviour
{
	private Vector3 tInicial;

	private float timeCounter;

	private float sum;

	private void Start()
	{
		this.tInicial = base.transform.parent.localScale;
	}

	private void OnDisable()
	{
		this.sum = 0f;
		base.transform.parent.localScale = this.tInicial;
	}

	private void Update()
	{
		this.timeCounter += Time.deltaTime;
		this.sum = Mathf.Abs(Mathf.Sin(this.timeCounter * 1f) * 0.3f);
		base.transform.parent.localScale = new Vector3(this.tInicial.x + this.sum, this.tInicial.y + this.sum, this.tInicial.z + this.sum);
	}
}
