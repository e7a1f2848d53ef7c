/*
 * Destroys its GameObject once it has existed for tiempo seconds, either directly or after fading
 * its material, shrinking it to nothing, or handing over to EfectoDesaparecer. Update accumulates
 * time and calls Destruir at most once; with esperarAtenerRigidBodyActivo the clock stays paused
 * while the Rigidbody is kinematic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DestruirObjeto : MonoBehaviour {

	public float tiempo;
	public GameObject humo;
	public bool tuerca,conFade,conReducirHastaDesaparecer;
	public bool esperarAtenerRigidBodyActivo;

	public float speedFade=1f;
	private Rigidbody miRigidBody;
	ParticleSystem effecto;
	float tiempoAcumulado;
	bool destruyendo;

	void Start() {
        if(esperarAtenerRigidBodyActivo){
			miRigidBody = GetComponent<Rigidbody>();
		}
		effecto = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas","ParticulasHumo").GetComponent<ParticleSystem>();
		effecto.Stop();
	}

	void Update() {
		if(esperarAtenerRigidBodyActivo){
			if(miRigidBody.isKinematic){
				return;
			}
		}
		
		tiempoAcumulado += Time.deltaTime;
		// destruyendo keeps Destruir from starting a second fade or shrink on later frames.
		if(tiempoAcumulado>tiempo && !destruyendo){
			Destruir();
			destruyendo = true;
		}
	}

	void Destruir()
	{
		// The flags are checked in the order conFade, tuerca, conReducirHastaDesaparecer, and only
		// the first one set applies.
		if(conFade)
		{
			StartCoroutine(Fade());
		}else if(tuerca)
		{
			EfectoDesaparecer desaparecer = gameObject.transform.GetComponent<EfectoDesaparecer>();
			desaparecer.hacerEfectoVerde = false;
			desaparecer.enabled = true;
		}else if(conReducirHastaDesaparecer)
		{
			StartCoroutine(ReducirHastaDesaparecer());
		}else {
			Destroy(gameObject);
		}
	}

	IEnumerator Fade()
	{
		Material mat = null;
     	if(GetComponent<MeshRenderer>()!=null){
         	 mat = GetComponent<MeshRenderer>().material;
		}else if(GetComponentInChildren<MeshRenderer>()!=null){
			 mat = GetComponentInChildren<MeshRenderer>().material;
		}

		if(mat!=null){
			var alpha = mat.color.a; 
			// t grows by deltaTime/speedFade, so the fade lasts about speedFade seconds; with
			// speedFade 2 at 60 fps, t rises about 0.0083 per frame, roughly 120 frames.
			for (float t = 0f; t < 1; t += Time.deltaTime/speedFade)
			{
				// RGB is forced to white, so only the starting alpha survives and is interpolated
				// down to 0.
				Color newColor = new Color(1, 1, 1, Mathf.Lerp(alpha, 0f, t));
				mat.color = newColor;
				yield return null;
			}
		}
		yield return null;
		Destroy(gameObject);
	}

	IEnumerator ReducirHastaDesaparecer()
	{
		Vector3 scale = transform.localScale;
		for (float t = 0f; t < 1; t += Time.deltaTime/speedFade)
		{
			Vector3 newScale = Vector3.Lerp(scale, Vector3.zero, t);
			transform.localScale = newScale;
			yield return null;
		}

		// The smoke is placed at the object's base, half its remaining height below its center,
		// which is small by now since the scale is near zero.
		effecto.transform.position = new Vector3(transform.position.x,transform.position.y-transform.localScale.y/2,transform.position.z);
		effecto.Play();

		yield return null;
		Destroy(gameObject);
	}
}
