using UnityEngine;

public class CosacoTetrisLook : MonoBehaviour {
    Transform player;
    void Start () {
    }
	
	void Update () {
        transform.LookAt(player);
	}
}
