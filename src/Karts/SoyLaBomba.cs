/*
 * Runs a bomb effect: on Start it plays an explosion sound at its position and schedules its own
 * destruction, and while alive it calls AplicarBomba(false) on cars entering its trigger. The
 * bombaVisualCabeza variant skips the short timer, bobs within 0.15 of its starting local height
 * and flashes its meshes red. Online copies also get a five-second destruction timer.
 */
using UnityEngine;



using System.Collections;


public class SoyLaBomba : MonoBehaviour {



    public bool bombaVisualCabeza = false;

    int aPos1 = 1;

    float speed = 0.2f;

    float pos1;

    float pos2;



    public Transform cocheQuePusoLaBomba;



    public bool online = false;



    bool expandir;







    void Start() {



        // A non-visual bomb that is also online starts both timers, and the 0.5 s one destroys it
        // first; a visual, non-online bomb is never destroyed here.
        if (!bombaVisualCabeza)

            StartCoroutine(Destruir(0.5f));



        if(online)

            StartCoroutine(Destruir(5f));



        // Bob limits are fixed once from the spawn height: a starting y of 1.0 gives limits 1.15
        // and 0.85.
        pos1 = transform.localPosition.y + 0.15f;

        pos2 = transform.localPosition.y - 0.15f;



        string nombreSonido;



        // -1 means pick per explosion; Random.Range with int bounds 1 and 4 returns 1, 2 or 3.
        if (ManagerSonidos.instance.randomSonido == -1) {

            nombreSonido = "ExplosionMisil0" + UnityEngine.Random.Range(1,4);

        } else {

            nombreSonido = "ExplosionMisil0" + ManagerSonidos.instance.randomSonido;

        }





        AudioSource audio = ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(nombreSonido, transform.position);



        // The manager may return no source; when it does, the sound stays at full volume within 50
        // units and fades linearly to 150.
        if (audio != null) {



            audio.dopplerLevel = 0f;

            audio.spread = 180f;

            audio.rolloffMode = AudioRolloffMode.Linear;

            audio.minDistance = 50f;

            audio.maxDistance = 150f;



        }







        if (bombaVisualCabeza) {



            StartCoroutine(Parpadeo());



        }



    }











    IEnumerator Destruir(float tiempo = 0.5f) {



        yield return WaitsForCorutines.dameEspera(tiempo);



        Destroy(gameObject);



    }



    void Update() {



        if (bombaVisualCabeza) {



            //Logica de arriba a abajo

            if (transform.localPosition.y > pos1) {

                // Direction flips only after a limit is passed, so each turn overshoots by at most
                // one frame's step of speed times deltaTime.
                aPos1 = -1;

            }

            else if(transform.localPosition.y < pos2){

                aPos1 = 1;

            }

            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + Time.deltaTime * speed *  aPos1 , transform.localPosition.z);



        }

            



    }



    void OnTriggerEnter(Collider other) {



        // Compares root objects, so any child collider of a car counts, and the car that placed
        // the bomb is skipped.
        if (other.transform.root.gameObject.layer == LayerMask.NameToLayer("coche")) {



            if (other.transform.root != cocheQuePusoLaBomba) {



                ColisionesCoche colCar = other.transform.root.GetComponent<ColisionesCoche>();



                if (colCar)

                    colCar.AplicarBomba(false);



            }



        }



    }







    IEnumerator Parpadeo() {



        //Obtenemos todos los meshRender

        MeshRenderer[] mesh = GetComponentsInChildren<MeshRenderer>();





        for (int i = 0; i < mesh.Length; i++) {

            mesh[i].material.color = Color.black;

        }



        // Every mesh was just set to black, so oldRed is 0 and the flash alternates red between 0
        // and 4, with alpha forced to 1 on the red step.
        float oldRed = mesh[0].material.color.r;

        bool Original = true;



        float tiempo = 0.75f;



        while (!expandir) {



            // The interval drops by 0.06 s per toggle from 0.75; after 13 toggles Clamp01 holds it
            // at 0 and WaitForSeconds(0) resumes next frame, so the flash becomes per-frame.
            tiempo -= 0.06f;

            tiempo = Mathf.Clamp01(tiempo);



            if (Original) {

                for (int i = 0; i < mesh.Length; i++) {

                    mesh[i].material.color = new Color(oldRed, mesh[i].material.color.g, mesh[i].material.color.b, mesh[i].material.color.a);

                }

                Original = false;

            } else {

                for (int i = 0; i < mesh.Length; i++) {

                    mesh[i].material.color = new Color(4, mesh[i].material.color.g, mesh[i].material.color.b, 1);

                }

                Original = true;

            }



            yield return new WaitForSeconds(tiempo);



        }

    }





}
