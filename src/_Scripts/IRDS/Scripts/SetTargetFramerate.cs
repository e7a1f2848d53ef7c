/*
 * Applies m_TargetFrameRate to Application.targetFrameRate at start, and again each time the
 * targetFrameRate property is set.
 */
using UnityEngine;

public class SetTargetFramerate : MonoBehaviour
{
	[SerializeField]
	[Tooltip("Sets the application's target frame rate.")]
	private int m_TargetFrameRate = 60;

	public int targetFrameRate
	{
		get
		{
			return this.m_TargetFrameRate;
		}
		set
		{
			this.m_TargetFrameRate = value;
			this.SetFrameRate();
		}
	}

	private void SetFrameRate()
	{
		Application.targetFrameRate = this.targetFrameRate;
	}

	private void Start()
	{
		this.SetFrameRate();
	}
}
