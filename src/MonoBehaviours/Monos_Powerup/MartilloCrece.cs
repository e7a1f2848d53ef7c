/*
 * Grows a hammer from scale 1 toward a final size over half a second; the target is 20 for a
 * player's hammer and 5.41 for an AI's, times multiplicador.
 */
using UnityEngine;

public class MartilloCrece : MonoBehaviour {

	Vector3 escalaInicial;
	float tiempoInicial;
	float tiempoScale = 0.5f;
	public float multiplicador = 1;
	[HideInInspector]
	public bool esIA;

	float escalaFinal;

	// Use this for initialization
	void Start () {
		escalaInicial = transform.localScale;
		tiempoInicial = Time.time;

		if(!GetComponent<MutacionMartillo>().esDeIA){
			escalaFinal = 20;
		}else{
			escalaFinal = 5.41f;
		}
	}

	// Update is called once per frame
	void Update () {
		// Lerp clamps t at 1, so after 0.25 s t is 0.5 and a player hammer is at 10.5.
		float t = (Time.time - tiempoInicial)/tiempoScale;
		float difScale = Mathf.Lerp(1,escalaFinal * multiplicador,t);
		transform.localScale = Vector3.one * difScale;
	}

	void OnEnable(){

	}
}
