/*
 * Releases the hanging lamps one at a time. The counter starts at 200, so the first trigger entry
 * fires, and after that every ninth entry after a release does. Each firing makes the first
 * still-kinematic lamp found under Gradas/Lamparas physical and spins it with an impulse torque.
 */
using UnityEngine;

public class LanzadorFarolasChinas : MonoBehaviour {

    Rigidbody[] misLamparas;

    int numeroDeCochesSinTirar = 200;

	void Start () {
        misLamparas = transform.parent.Find("Gradas/Lamparas").GetComponentsInChildren<Rigidbody>();
	}

    private void OnTriggerEnter(Collider other)
    {       
            int fuerza = 22;
            numeroDeCochesSinTirar++;
            if (numeroDeCochesSinTirar > 8)
            {
            numeroDeCochesSinTirar =0;
                foreach (Rigidbody l in misLamparas)
                {
                    // Torque grows by 2 for each slot passed, null slots included, so index 0 gets
                    // 24 and index 2 gets 22 + 6 = 28.
                    fuerza += 2;
                    if(l != null) { 
                        if (l.isKinematic)
                        {
                            l.isKinematic = false;
                            l.AddTorque(Vector3.left * fuerza, ForceMode.Impulse);
                            break;
                        }
                    }
                }
            }
        
    }
}
