using UnityEngine;

public class MartilloGallina : MonoBehaviour {
	public ColliderAtaquePowerup colliderAtaquePowerup;
	// Use this for initialization
	void Start () {
		if(colliderAtaquePowerup){
			// Stops the attack capsule and this box collider from colliding with each other.
			Physics.IgnoreCollision(colliderAtaquePowerup.transform.GetComponent<CapsuleCollider>(), this.GetComponent<BoxCollider>());
		}
	}

	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider other){
		// Trigger contacts on this box are passed to the attack collider for handling.
		if(colliderAtaquePowerup){
			colliderAtaquePowerup.EventoTriggerDelPadre(other);
		}
	}
}
