/*
 * Turns this object every frame to face GameManager's player transform, fetched lazily.
 */
using UnityEngine;

public class CosacoTetrisLook : MonoBehaviour {
    Transform player;
    void Start () {
    }
	
	void Update () {
        if (player == null) player = GameManager.instance.tJugador;
        transform.LookAt(player);
	}
}
