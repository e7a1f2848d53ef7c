using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DetrozarPista : MonoBehaviour
{
	float tiempoReponerse = 5f;

	public DetrozarPista trozoHomonimo;
	[HideInInspector]
	public bool estatico = true;

	[HideInInspector]
	public float speed = 1f;

	WaitForSeconds espera;

	[HideInInspector]void Start()
	{
		espera = WaitsForCorutines.dameEspera(tiempoReponerse);

		if(estatico){		
			trozoHomonimo.estatico = false;
			trozoHomonimo.transform.parent.gameObject.SetActive(true);
			trozoHomonimo.transform.parent.parent.gameObject.SetActive(true);
			trozoHomonimo.gameObject.SetActive(false);
		}
		
		if(ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
		{
			Material[] mats = GetComponent<MeshRenderer>().sharedMaterials;
			if(mats[0].name.Contains("Mojado"))
			{
				mats[0] = GameManager.instance.circuitoMojadoMatLow;
			}else{
				mats[0] = GameManager.instance.circuitoMatLow;
			}
			GetComponent<MeshRenderer>().sharedMaterials = mats;
		}
	}

	public void DestruirObjeto()
	{
		if(estatico)
		{
			// el comportamiento de disparo inicial es; si soy el estatico entonces activo al otro puente que cae y me desactivo
			GameObject objeto = trozoHomonimo.gameObject;
			objeto.SetActive(true);
			trozoHomonimo.estatico = false; // le marcro al otro puente de que no es estatico
			trozoHomonimo.trozoHomonimo = this; // le markeo que soy su objeto homonimo
			trozoHomonimo.DestruirObjeto(); // le chivo el primer estado, que va a caer puesto que no es el estatico
			this.gameObject.SetActive(false);
		}else{
			this.gameObject.SetActive(true);
			string sonidoRandom = "";
			if(ManagerSonidos.instance.randomSonido==-1)
			{
				sonidoRandom = "trozoPistaRompiedose0"+Random.Range(1,4); 
			}else{
				sonidoRandom = "trozoPistaRompiedose0"+ManagerSonidos.instance.randomSonido; 
			}
			ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(sonidoRandom,transform.position,1,0);
			StartCoroutine(Destrozar());
			trozoHomonimo.gameObject.SetActive(false);
		}
	}

	IEnumerator Destrozar()
	{
		Vector3 oldPos = transform.position;
		while(transform.position.y>oldPos.y-2.5f)
		{
			transform.position = new Vector3(transform.position.x,transform.position.y-Time.deltaTime*speed,transform.position.z);
			yield return null;
		}

		yield return espera;

		while(transform.position.y<oldPos.y)
		{
			 transform.position = new Vector3(transform.position.x,transform.position.y+Time.deltaTime*speed,transform.position.z);
			yield return null;
		}

		transform.position = oldPos;
		trozoHomonimo.gameObject.SetActive(true);
		this.gameObject.SetActive(false);
	}
}
