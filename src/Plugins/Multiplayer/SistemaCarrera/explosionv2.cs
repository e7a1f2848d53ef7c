/*
 * Plays a missile or nuke explosion. Start shows bomb or nuclear particles, plays a 3D explosion
 * sound and grows the explosion mesh along a curve. It then enables the trigger collider for 0.1 s
 * so OnTriggerEnter can hit karts, break destructible track and react to ghost colliders. The
 * object destroys itself 2 s later, or 5 s later for a nuke. A kart hit applies the bomb to that
 * kart and updates the launcher's aim buff.
 */
using System.Collections;
using UnityEngine;

public class explosionv2 : MonoBehaviour
{
	public Transform explosion;

	public float speed;

	public AnimationCurve anim1;

	public AnimationCurve anim2;

	public GameObject particulasBomba;

	public GameObject particulasNucleares;

	public Collider m_collider;

	public bool efectoRadio;

	public Transform cocheLanzador;

	public bool nuke;

	public bool esPorNaveXwing;

	private WaitForSeconds espera = WaitsForCorutines.dameEspera(0.1f);

	private WaitForSeconds espera2 = WaitsForCorutines.dameEspera(2f);

	private WaitForSeconds espera3 = WaitsForCorutines.dameEspera(5f);

	private void Start()
	{
		StartCoroutine(explosionCorrutina());
		if (nuke)
		{
			// Nukes also shake karts within 200 units of the blast.
			GameManager.EfectoTemblorEnLosCochesQueTengoCerca(base.transform.position, 200f, 2);
		}
	}

	private IEnumerator explosionCorrutina()
	{
		WaitForSeconds esp = espera2;
		if (nuke)
		{
			particulasNucleares.SetActive(value: true);
			esp = espera3;
		}
		else
		{
			particulasBomba.SetActive(value: true);
		}
		// A set `randomSonido` is used as is; otherwise the integer Random.Range(1, 4) returns 1
		// to 3, giving ExplosionMisil01 to ExplosionMisil03.
		string soniditoRandom = (ManagerSonidos.instance.randomSonido != -1) ? ("ExplosionMisil0" + ManagerSonidos.instance.randomSonido) : ("ExplosionMisil0" + Random.Range(1, 4));
		AudioSource _audio = ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(soniditoRandom, base.transform.position, 1f, 0f, puedeSobreEscribir: false, es2D: false);
		if ((bool)_audio)
		{
			_audio.dopplerLevel = 0f;
			_audio.spread = 180f;
			_audio.rolloffMode = AudioRolloffMode.Linear;
			// X-wing explosions carry farther, with linear rolloff from 70 to 500 instead of 50 to
			// 150.
			if (esPorNaveXwing)
			{
				_audio.minDistance = 70f;
				_audio.maxDistance = 500f;
			}
			else
			{
				_audio.minDistance = 50f;
				_audio.maxDistance = 150f;
			}
		}
		float t = 0f;
		if ((bool)explosion)
		{
			// `t` is clamped so the curve is last evaluated at 1. At speed 2 the growth takes
			// about 0.5 s, with the scale lerping from 1/15 to 8 by the curve value; afterwards
			// the scale is reset to one.
			while (t < 1f)
			{
				t += Time.deltaTime * speed;
				if (t > 1f)
				{
					t = 1f;
				}
				explosion.localScale = Vector3.Lerp(Vector3.one / 15f, Vector3.one * 8f, anim1.Evaluate(t));
				yield return null;
			}
			explosion.localScale = Vector3.one;
		}
		m_collider.enabled = true;
		// Unity reports trigger contacts only when a Rigidbody is involved, so one is ensured here
		// with gravity turned off.
		Rigidbody rg1 = base.gameObject.GetComponent<Rigidbody>();
		if (!rg1)
		{
			rg1 = base.gameObject.AddComponent<Rigidbody>();
		}
		if ((bool)rg1)
		{
			rg1.useGravity = false;
		}
		// The collider is active only during this 0.1 s window.
		yield return espera;
		m_collider.enabled = false;
		yield return esp;
		Object.Destroy(base.gameObject);
	}

	private void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.layer == GameManager.instance.numLayerCoche)
		{
			// The launcher's own kart is never hit.
			if ((bool)cocheLanzador && cocheLanzador == collision.transform.root)
			{
				return;
			}
			ColisionesCoche cc = collision.transform.root.GetComponent<ColisionesCoche>();
			if (cc != null)
			{
				cc.AplicarBomba(efectoRadio);
				// Ignoring this collider pair keeps one kart from being hit twice within the
				// window.
				Physics.IgnoreCollision(m_collider, collision, ignore: true);
				PonerParticulasVueltasAlAfectar(collision.transform);
			}
			cc = null;
			// The launcher is credited whenever it exists, even if the victim had no
			// ColisionesCoche. The victim's nick is looked up by its photon view id.
			if ((bool)cocheLanzador)
			{
				cc = cocheLanzador.root.GetComponent<ColisionesCoche>();
			}
			if ((bool)cc)
			{
				cc.ActualizarBuffPorPunteria(collision.transform.position, bomba: true, RadioManager.EventoRadio.Ninguno, cc.configKart.soyJugador, PartidaSync.instance.DameNickPiloto(collision.transform.root.GetComponent<CochePhoton>().photonView.viewID));
				if (cc.configKart.soyJugador)
				{
					GameManager.instance.misionContadorMisilesAlcanzados++;
				}
			}
		}
		else if (collision.gameObject.layer == GameManager.instance.numLayerSuelo)
		{
			if ((bool)collision.transform.GetComponent<DetrozarPista>())
			{
				collision.transform.GetComponent<DetrozarPista>().DestruirObjeto();
			}
		}
		else if (collision.gameObject.layer == GameManager.instance.numLayerColliderFantasmaOnline)
		{
			PonerParticulasVueltasAlAfectar(collision.transform);
		}
	}

	private void PonerParticulasVueltasAlAfectar(Transform objetivo)
	{
		// Attaches the effect to the target's root, one unit behind and flipped 180° around x.
		GameObject parts = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "EfectoVueltas");
		parts.transform.SetParent(objetivo.root);
		parts.transform.localPosition = Vector3.back;
		parts.transform.localEulerAngles = Vector3.right * 180f;
	}
}
