/*
 * Sets up this object's AudioSource as a 3D crowd sound at Start and asks the sound manager to
 * play one of three crowd clips chosen by the inspector enum.
 */
using UnityEngine;













public class SonidoPublico : MonoBehaviour {







    private AudioSource sonidoGradas;



    public enum tipoPublico {

        publico1,

        publico2,

        publico3

    }



    public tipoPublico tipoPublicoActual;



    void Start() {

        //Asignacion del sonido de gradas

        sonidoGradas = GetComponent<AudioSource>();

        sonidoGradas.dopplerLevel = 1f;

        sonidoGradas.spread = 90f;

        sonidoGradas.rolloffMode = AudioRolloffMode.Linear;

        sonidoGradas.minDistance = 1f;

        sonidoGradas.maxDistance = 50f;



        // Publico1 is the fallback; the switch only replaces it for publico2 and publico3.
        string nombre = "Publico1";



        switch (tipoPublicoActual) {

            case tipoPublico.publico2:

                nombre = "Publico2";

                break;

            case tipoPublico.publico3:

                nombre = "Publico3";

                break;

        }



        ManagerSonidos.instance.reproduceSonidoEnAudioSource(sonidoGradas, nombre);





    }

}
