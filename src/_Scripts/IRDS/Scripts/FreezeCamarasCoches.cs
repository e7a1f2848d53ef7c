/*
 * Each frame restores the starting x and z rotation while leaving y free, so only the yaw can
 * change.
 */
using UnityEngine;

public class FreezeCamarasCoches : MonoBehaviour
{
	private Vector3 initialRotation;

	private void Start()
	{
		this.initialRotation = base.transform.eulerAngles;
	}

	private void Update()
	{
		base.transform.eulerAngles = new Vector3(this.initialRotation.x, base.transform.eulerAngles.y, this.initialRotation.z);
	}
}
