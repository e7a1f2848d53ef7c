using UnityEngine;

/// <summary>
/// Keeps this GameObject alive across scene loads by marking it DontDestroyOnLoad in Awake.
/// </summary>
public class VidaEterna : MonoBehaviour {

	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
}
