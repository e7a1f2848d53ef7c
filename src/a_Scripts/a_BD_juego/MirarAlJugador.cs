/*
 * Turns each direct child of this object toward a target, spreading the work over frames. Start
 * caches the children, waits 1.5 seconds, then targets the camaraiRDS camera in arcade or non-VR
 * mode when it exists, otherwise waits for GameManager's generic player.
 */
using UnityEngine;
using System.Collections;

public class MirarAlJugador : MonoBehaviour
{
	Transform[] publico;
	public Transform target;
	WaitForSeconds esperaInicial = WaitsForCorutines.dameEspera (1.5f);
	IEnumerator Start () 
	{
		publico = new Transform[transform.childCount];
		for (int i = 0; i < publico.Length; i++) 
		{
			publico[i] = transform.GetChild (i);
		}
		yield return esperaInicial;
		if(target==null)
		{
			if(GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa || Config.juegoSinVR)
			{
				if(GameManager.instance.camaraiRDS!=null)
				{
					target = GameManager.instance.camaraiRDS.transform;
					yield break;
				}
			}
			while(GameManager.instance.playerGenerico==null)
			{
				yield return WaitsForCorutines.dameEspera(0.1f);
			}
			target = GameManager.instance.playerGenerico.transform;
		}
	}
	Vector3 auxParaROta;
	int i;
	Quaternion rotacionACopiar;
	/// <summary>
	/// Turns four children per frame in a loop: with 10 children, frames turn 0-3, 4-7 and 8-9, and
	/// the next frame only resets i. LookAt followed by keeping only the local y angle leaves each
	/// child upright, turning about its vertical axis.
	/// </summary>
	void Update () 
	{
		if(target==null)
			return;

		if(i<publico.Length)
		{
		  for (int j = 0; j < 4; j++) 
		  {
			if(i<publico.Length)
			{
			  publico[i].LookAt (target);
			  publico[i].localEulerAngles = Vector3.up * publico[i].localEulerAngles.y;
			  i++;
			}
		  }
		}
		else
		{
			i=0;
		}
	}
}
