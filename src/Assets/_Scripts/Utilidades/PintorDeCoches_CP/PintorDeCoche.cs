/*
 * Paints a car's body renderers with a numbered material built by the shared CarPainter,
 * throttling work through its counters. Procesar lets up to five cars paint at once, and
 * ProcesarDespacio waits until none is painting. Both take a painter model, either from
 * CarPainter's per-car cache in the menu or freshly loaded, then build or reuse the material,
 * assign it, set the shader for the quality level, release their counts and hide the model. Each
 * coroutine's counts are mirrored locally so OnDisable can remove from the shared totals whatever
 * this component still holds.
 */
using System.Collections;
using UnityEngine;

public class PintorDeCoche : MonoBehaviour {

	[SerializeField] private MeshRenderer[] renderersCarroceria;
    public Coches miTipoDeCoche;

	private int misCochesAProcesar = 0;
	private int misCochesProcesando = 0;

	void OnDisable(){
		if (CarPainter.intance){
			// Subtracts only what this instance added, so a coroutine that never reaches its own
			// decrements does not leave CarPainter counting work that will not finish.
			CarPainter.intance.numCochesAProcesar -= misCochesAProcesar;
			CarPainter.intance.procesandoCoches -= misCochesProcesando;
		}
		misCochesAProcesar = 0;
		misCochesProcesando = 0;
	}

	/// <summary>
	/// Crea un modelo al que se le pone la textura indicada y la textura se aplica al coche. 
	/// El material del coche original se queda intacto.
	/// </summary>
	public void PonerMaterialConNumero(bool[] accesorios, int numero, bool esDeRecreativa = true, bool forzarPintado = false){
		// StartCoroutine cannot run on an inactive object, so the request is dropped when the car
		// is hidden.
		if ( gameObject && gameObject.activeInHierarchy ) StartCoroutine( Procesar(accesorios, numero,esDeRecreativa, forzarPintado));
	}

	public void PonerMaterialConNumeroPeroDespacio(bool[] accesorios, int numero, ControladorPlataformaSeleccionCoche pantalla){
		StartCoroutine(ProcesarDespacio(accesorios, numero, pantalla));
	}

	IEnumerator Procesar(bool[] accesorios, int numero, bool esDeRecreativa, bool forzarPintado = false){
		// The car is counted as waiting before it queues; while five paintings are running, a
		// sixth waits frame by frame.
		CarPainter.intance.numCochesAProcesar++;
		misCochesAProcesar++;
		while(CarPainter.intance.procesandoCoches >=5){
			yield return null;
		}

		CarPainter.intance.procesandoCoches++;
		misCochesProcesando++;

		string deDondeCojoElCoche = miTipoDeCoche.ToString()+"_CP";

		GameObject cocheAPintar;
		//chequea si ese coche ya ha sido pintado en este PainterDeCoches
		if( ManagerMenu.instance && CarPainter.intance.cochesYaPintados[ (int)miTipoDeCoche ].coche != null ){
			cocheAPintar = CarPainter.intance.cochesYaPintados[ (int)miTipoDeCoche ].coche;
		}
		else{//se instancia el coche a pintar
			cocheAPintar = Instantiate(Resources.Load("CarPainterCoches/" + deDondeCojoElCoche) as GameObject);
			Transform tCocheAPintar = cocheAPintar.transform;
			tCocheAPintar.parent = CarPainter.intance.gameObject.transform;
			tCocheAPintar.gameObject.name = (miTipoDeCoche).ToString();


            // Each new model is shifted 5 units on x for every model created before it, so the
            // third one lands 10 units from its prefab position.
            tCocheAPintar.position = new Vector3( tCocheAPintar.position.x + 5*CarPainter.intance.cochesProcesados,
                tCocheAPintar.position.y, tCocheAPintar.position.z);
            CarPainter.intance.cochesProcesados++;
		}


        cocheAPintar.SetActive(true);

        // Gives the activated model one frame before its material is built.
        yield return null;

        Material materialPintura = null;
        if (ManagerMenu.instance && CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].coche != null)
        {
            // forzarPintado starts the comparison as different, so the material is always rebuilt.
            // Otherwise any mismatch, such as cached {true,false} against {true,true}, rebuilds
            // it, and the cached accessory array must be at least as long as the new one.
            bool mismosAccesorios = !forzarPintado;
            for (int i = 0; i < accesorios.Length; i++)
            {
                if (accesorios[i] != CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].accesorios[i])
                {
                    mismosAccesorios = false;
                }
            }
            if (mismosAccesorios)
            {
                // Matching accessories reuse the material already on the cached model.
                materialPintura = cocheAPintar.GetComponent<MeshRenderer>().sharedMaterial;
            }
            else
            {
                materialPintura = CarPainter.intance.DameMiMaterialConNumero(cocheAPintar, numero, miTipoDeCoche.ToString(), accesorios);
            }
        }
        else
        {
            materialPintura = CarPainter.intance.DameMiMaterialConNumero(cocheAPintar, numero, miTipoDeCoche.ToString(), accesorios);
        }

        if (ManagerMenu.instance)
        {
            // The caller's array itself is cached, not a copy, so later changes to it change what
            // the next comparison sees.
            CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].accesorios = accesorios;
            CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].coche = cocheAPintar;
        }

        // termina el sparkle o similar y por fin le pone la textura al coche
        for (int i = 0; i < renderersCarroceria.Length; i++){
            if(renderersCarroceria[i])
				renderersCarroceria[i].sharedMaterial = materialPintura;
		}

		if (!ManagerMenu.instance) { // este if se hizo para que los coches que se usan en el menu no se borren y se vuelvan a instanciar
										//porque eso ponía muy lagoso al menú
			for (int i = 0; i < cocheAPintar.transform.childCount; i++)
			{
				Destroy(cocheAPintar.transform.GetChild(i).gameObject);
			}
		}
        // The shader is changed on the shared material, so every renderer given materialPintura
        // above gets it; renderersCarroceria needs at least one entry.
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            Shader shader = Resources.Load<Material>("MaterialesCochesLow/Material_low").shader;
            renderersCarroceria[0].sharedMaterial.shader = shader;
        }
        else
        {
            string direccionMaterialCarroceria = "MaterialesCochesLow/Material_Normal";
            renderersCarroceria[0].sharedMaterial.shader = Resources.Load<Material>(direccionMaterialCarroceria).shader;
        }
		// Releases both the shared and the local counts and hides the model, which stays parented
		// under CarPainter.
		CarPainter.intance.numCochesAProcesar--;
		CarPainter.intance.procesandoCoches--;
		misCochesAProcesar--;
		misCochesProcesando--;
        cocheAPintar.SetActive(false);
    }

    IEnumerator ProcesarDespacio( bool[] accesorios, int numero, ControladorPlataformaSeleccionCoche pantalla)
    {
        CarPainter.intance.numCochesAProcesar++;
        misCochesAProcesar++;
        // Waits until no painting is in progress before taking a slot, unlike Procesar's limit of
        // five.
        while (CarPainter.intance.procesandoCoches > 0)
        {
            yield return null;
        }

        CarPainter.intance.procesandoCoches++;
        misCochesProcesando++;

        string deDondeCojoElCoche = miTipoDeCoche.ToString() + "_CP";

        GameObject cocheAPintar;
        //chequea si ese coche ya ha sido pintado en este PainterDeCoches
        if (ManagerMenu.instance && CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].coche != null)
        {
            cocheAPintar = CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].coche;
        }
        else
        {//se instancia el coche a pintar
            cocheAPintar = Instantiate(Resources.Load("CarPainterCoches/" + deDondeCojoElCoche) as GameObject);
            Transform tCocheAPintar = cocheAPintar.transform;
            tCocheAPintar.parent = CarPainter.intance.gameObject.transform;
            tCocheAPintar.gameObject.name = (miTipoDeCoche).ToString();


            tCocheAPintar.position = new Vector3(tCocheAPintar.position.x + 5 * CarPainter.intance.cochesProcesados,
                tCocheAPintar.position.y, tCocheAPintar.position.z);
            CarPainter.intance.cochesProcesados++;
        }


        cocheAPintar.SetActive(true);

        yield return null;

        Material materialPintura = null;
        // Always builds a fresh material, with no accessory comparison against the cache.
        materialPintura = CarPainter.intance.DameMiMaterialConNumero(cocheAPintar, numero, miTipoDeCoche.ToString(), accesorios);

        if (ManagerMenu.instance)
        {
            CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].accesorios = accesorios;
            CarPainter.intance.cochesYaPintados[(int)miTipoDeCoche].coche = cocheAPintar;
        }
        // termina el sparkle o similar y por fin le pone la textura al coche
        for (int i = 0; i < renderersCarroceria.Length; i++)
        {
            if (renderersCarroceria[i])
                renderersCarroceria[i].sharedMaterial = materialPintura;
        }

        if (!ManagerMenu.instance)
        { // este if se hizo para que los coches que se usan en el menu no se borren y se vuelvan a instanciar
          //porque eso ponía muy lagoso al menú
            for (int i = 0; i < cocheAPintar.transform.childCount; i++)
            {
                Destroy(cocheAPintar.transform.GetChild(i).gameObject);
            }
        }
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            Shader shader = Resources.Load<Material>("MaterialesCochesLow/Material_low").shader;
            renderersCarroceria[0].sharedMaterial.shader = shader;
        }
        else
        {
            string direccionMaterialCarroceria = "MaterialesCochesLow/Material_Normal";
            renderersCarroceria[0].sharedMaterial.shader = Resources.Load<Material>(direccionMaterialCarroceria).shader;
        }

        // Keeps its processing slot for another 0.1 seconds before releasing it.
        yield return WaitsForCorutines.dameEspera(0.1f);

        CarPainter.intance.numCochesAProcesar--;
        CarPainter.intance.procesandoCoches--;
        misCochesAProcesar--;
        misCochesProcesando--;
        cocheAPintar.SetActive(false);
        // Lets the selection screen resume its distance checks once painting is done.
        if (pantalla)
        {
            pantalla.puedoComprobarDistancia = true;
        }
    }
}
