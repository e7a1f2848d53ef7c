/*
 * Handles a thrown Tetris piece's landing. Its first collision of any kind zeroes its vertical
 * velocity, turns on gravity, raises mass to 100, plays an impact sound and triggers GameManager's
 * shake effect at this position. Once the thrower sets activo, Update marks the piece as stopped
 * when its speed falls below 1. After that, hits on the coche layer no longer play their extra
 * sound.
 */
using UnityEngine;

public class PiezasTetris : MonoBehaviour {

    Rigidbody m_rigid;
    bool heTocadoAlgo;
    public bool activo = false;
    AudioSource aS; 

    public bool heFrenado;

	void Start () {
        m_rigid = GetComponent<Rigidbody>();
        aS = GetComponent<AudioSource>();
	}
	
	void Update () {
        if (!activo)
            return;
        if (!heFrenado) {
            if (m_rigid.velocity.magnitude < 1) {
                heFrenado = true;
            }
        }
	}
    
	void OnCollisionEnter (Collision collision) {

        if (!heFrenado) {
            if (collision.gameObject.layer == LayerMask.NameToLayer("coche")) {
                string randomSonido;
                if (ManagerSonidos.instance.randomSonido == -1) {
                    randomSonido = "SonidoPiezaTetrisTocaSuelo" + Random.Range(1,4);
                } else {
                    randomSonido = "SonidoPiezaTetrisTocaSuelo" + ManagerSonidos.instance.randomSonido;
                }
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(aS, randomSonido, 1, 0, false, false);
            }
        }
        
        // A first hit on a car before stopping therefore plays two impact sounds.
        if (!heTocadoAlgo) {
            heTocadoAlgo = true;
            m_rigid.velocity = new Vector3(m_rigid.velocity.x, 0, m_rigid.velocity.z);
            m_rigid.useGravity = true;
            m_rigid.mass = 100;
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(aS, "SonidoPiezaTetrisTocaSuelo" + Random.Range(1,4), 1, 0, false, false);
            GameManager.EfectoTemblorEnLosCochesQueTengoCerca(transform.position, 40, 1);
        }
    }
}
