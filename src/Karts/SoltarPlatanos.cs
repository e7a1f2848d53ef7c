using UnityEngine;





public class SoltarPlatanos : MonoBehaviour {





    public Transform[] platanos;





    /// <summary>
    /// Moves every transform in platanos to the scene root, then destroys this object. Only the
    /// released transforms survive, because they are no longer children.
    /// </summary>
    public void SoltarPlatanitos() {

     
        // Stopped before unparenting so the animation can no longer move the released transforms.
        GetComponent<Animation>().Stop();



        //Soltamos los platanitos

        foreach (Transform trans in platanos) {



            //Desasociamos los platanitos del arbol

            trans.SetParent(null);



            //Forzamos su posicion para que no sean movidos por la animacion

            trans.position = trans.position;





        }



        //Nos cargamos el GO

        Destroy(this.gameObject);



    }





}
