/*
 * Moves a shot forward along its local right axis every frame and destroys it five seconds after
 * Start. Touching ground-layer geometry places and activates the shot's explosion object half a
 * unit below the shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProyectilNave : MonoBehaviour
{
    public float speed = 40f;
    public AudioClip explosionSound;
    public explosionv2 explosion;

    // Start is called before the first frame update
    void Start()
    {
        // The five-second timer is the only destroy path, so a shot that touches the ground keeps
        // flying until it runs out.
        StartCoroutine(Destruir());
    }

    void Update()
    {
        transform.position += transform.right * speed * Time.deltaTime;
    }
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("suelo"))
        {
            // Unparenting first keeps the explosion alive and in place when Destroy later removes
            // the projectile and its children.
            explosion.transform.SetParent(null);
            explosion.gameObject.SetActive(true);
            explosion.transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z);
            explosion.transform.rotation = Quaternion.identity;
            explosion.esPorNaveXwing = true;
        }
    }

    IEnumerator DestruirConSonido()
    {
        yield return WaitsForCorutines.dameEspera(explosionSound.length);
        Destroy(gameObject);
    }

    IEnumerator Destruir()
    {
        yield return WaitsForCorutines.dameEspera(5f);
        Destroy(gameObject);
    }
}
