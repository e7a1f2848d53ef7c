/*
 * Keeps this object facing its owner every frame; a zeppelin instance registers itself with
 * GameManager, then hides.
 */
using UnityEngine;

public class IndicadorCocheMisil : MonoBehaviour {
	public Transform dueño;
	public bool zepelin;

	void Start () {
		if(zepelin){
			GameManager.instance.indicadorBazokaZepelin = this;
			gameObject.SetActive(false);
		}
	}

	void Update () {
		if(dueño!=null){
			transform.LookAt(dueño);
		}
	}
}
