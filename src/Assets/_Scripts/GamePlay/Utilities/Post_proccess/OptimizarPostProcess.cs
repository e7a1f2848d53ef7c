using UnityEngine;

public class OptimizarPostProcess : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
}
