/*
 * Drives a powerup missile. Start reads the missile's type and sets its speed, turn rate, look and
 * self-destruct timer. Update moves it forward every frame and, when it has a target, steers it
 * toward a point just above that target. Explotar releases the explosion object (and, for the
 * banana type, the banana pickups), then DestruirMisil plays a sound and destroys the missile.
 * m_colliderAtaquePowerup must be assigned before Start runs, because the launching car is looked
 * up from its id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AimMisiles : MonoBehaviour
{
	private void Start()
	{
		this.m_collider = base.GetComponent<Collider>();
		// Find the launcher's chassis collider so the missile does not collide with the car that
		// fired it.
		this.cocheLanzador = PartidaSync.instance.DameCochePhotonView(this.m_colliderAtaquePowerup.idPhotonLanzador).GetComponent<CochePhoton>().colliderDelChasis;
		if (this.cocheLanzador)
		{
			Physics.IgnoreCollision(this.m_collider, this.cocheLanzador, true);
		}
		// These four types skip all configuration and get no self-destruct timer, so they fly with
		// the field defaults (speed 5, turn 15).
		if (this.miTipoActual != Powerup.TipoPowerup.platanoEscudo && this.miTipoActual != Powerup.TipoPowerup.platanoMartillo && this.miTipoActual != Powerup.TipoPowerup.platanoHielo && this.miTipoActual != Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
		{
			base.GetComponent<ColliderAtaquePowerup>().tipo = this.miTipoActual;
			base.StartCoroutine(this.Destruir());
			// Targeted missiles start at speed 80 and turn 5. The type branches below may then
			// override these values; bazokaBrirero and bazokaPocionmaxi also change the speed.
			if (this.target != null)
			{
				this.velocidad = 80f;
				this.giro = 5f;
			}
			if (this.miTipoActual == Powerup.TipoPowerup.bazoka)
			{
				// After the 0.3 s wait, the starting rotation is recorded. Update sets giro to
				// zero once the missile has turned more than 80 degrees from it, so the missile
				// stops homing and flies straight.
				base.StartCoroutine(this.EsperarCambiarGiro());
			}
			if (this.miTipoActual == Powerup.TipoPowerup.bazokaPlatano)
			{
				base.transform.GetChild(0).gameObject.SetActive(false);
				base.transform.GetChild(1).gameObject.SetActive(true);
				this.giro = 50f;
				return;
			}
			if (this.miTipoActual == Powerup.TipoPowerup.bazokaHielo)
			{
				// Both material slots of the first child get the same replacement material. The
				// previous shared material is kept in materialInicial.
				Material[] materials = new Material[]
				{
					this.materialHielo,
					this.materialHielo
				};
				Material sharedMaterial = base.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
				this.materialInicial = sharedMaterial;
				base.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterials = materials;
				base.transform.Find("Smoke").gameObject.SetActive(false);
				this.trail.SetActive(true);
				this.giro = 40f;
				return;
			}
			if (this.miTipoActual == Powerup.TipoPowerup.bazokaEscudo)
			{
				this.giro = 40f;
				Material[] materials2 = new Material[]
				{
					this.materialFantasmal,
					this.materialFantasmal
				};
				Material sharedMaterial2 = base.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
				this.materialInicial = sharedMaterial2;
				base.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterials = materials2;
				base.transform.Find("Smoke").gameObject.SetActive(false);
				this.trail.SetActive(true);
				return;
			}
			if (this.miTipoActual == Powerup.TipoPowerup.bazokaBrirero)
			{
				this.giro = 360f;
				this.velocidad = 90f;
				return;
			}
			if (this.miTipoActual == Powerup.TipoPowerup.bazokaPocionmaxi)
			{
				this.giro = 30f;
				this.velocidad = 95f;
			}
		}
	}

	private IEnumerator EsperarCambiarGiro()
	{
		yield return this.espera;
		this.anguloIni = base.transform.rotation;
		this.comprobarCambioGiro = true;
		yield break;
	}

	private void Update()
	{
		// For the first 0.025 s, bazoka types move straight ahead without steering. At 60 fps this
		// is about two frames.
		if (Powerup.PowerupDelTipoBazoka(this.miTipoActual) && this.tiempo < 0.025f)
		{
			base.transform.position += base.transform.forward * Time.deltaTime * this.velocidad;
			this.tiempo += Time.deltaTime;
			return;
		}
		// haEntrado makes this run once. It starts the growth coroutine and multiplies speed, so
		// the 95 set in Start becomes 142.5.
		if (this.miTipoActual == Powerup.TipoPowerup.bazokaPocionmaxi && !this.haEntrado)
		{
			this.haEntrado = true;
			base.StartCoroutine(this.LerpEscala());
			this.velocidad *= 1.5f;
		}
		// comprobarCambioGiro is only set by EsperarCambiarGiro, so this check applies only to the
		// bazoka type.
		if (this.comprobarCambioGiro && Quaternion.Angle(this.anguloIni, base.transform.rotation) > 80f)
		{
			this.giro = 0f;
		}
		if (this.target != null)
		{
			Vector3 vector = this.target.position;
			vector.y += 1.5f;
			// A bazokaBrirero more than 30 units from its target aims 7 units higher, arcing over
			// obstacles. Closer than that, it aims straight at the point 1.5 units above the
			// target.
			if (this.miTipoActual == Powerup.TipoPowerup.bazokaBrirero && Vector3.Distance(base.transform.position, this.target.position) > 30f)
			{
				this.direccionObjetivo = (vector + Vector3.up * 7f - base.transform.position).normalized;
			}
			else
			{
				this.direccionObjetivo = (vector - base.transform.position).normalized;
			}
			// The interpolation factor is deltaTime times giro. With giro 5 at 60 fps it is about
			// 0.08 per frame. With giro 360 it exceeds 1, which Quaternion.Lerp clamps, so the
			// missile snaps to face the target.
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(this.direccionObjetivo), Time.deltaTime * this.giro);
			base.transform.position += base.transform.forward * Time.deltaTime * this.velocidad;
			return;
		}
		if (this.haciaAdelanteIA)
		{
			// With no target and haciaAdelanteIA set, pitch is zeroed so the missile stays level.
			base.transform.eulerAngles = new Vector3(0f, base.transform.eulerAngles.y, base.transform.eulerAngles.z);
		}
		base.transform.position += base.transform.forward * Time.deltaTime * this.velocidad;
	}

	private IEnumerator LerpEscala()
	{
		float t = 0f;
		Vector3 escalaInicial = base.transform.localScale;
		Vector3 escalaFinal = Vector3.one * 5f;
		while (t < 1f)
		{
			// t grows by 0.5 per second, so reaching scale 5 takes two seconds. The clamp makes
			// the final frame land exactly on the target scale.
			t += Time.deltaTime * 0.5f;
			if (t > 1f)
			{
				t = 1f;
			}
			base.transform.localScale = Vector3.Lerp(escalaInicial, escalaFinal, t);
			yield return null;
		}
		yield break;
	}

	private IEnumerator Destruir()
	{
		// bazokaBrirero lives 10 s and other configured types 5 s, then the missile explodes with
		// no contact object.
		if (this.miTipoActual == Powerup.TipoPowerup.bazokaBrirero)
		{
			yield return this.destruirEnSegundosMisilQueVaAlPrimero;
		}
		else
		{
			yield return this.destruirEnSegundos;
		}
		this.Explotar(null, true);
		yield break;
	}

	public bool Explotar(GameObject objetivo = null, bool explotar = true)
	{
		// A bazokaBrirero with a target ignores contacts with anything outside its target's
		// hierarchy: it returns false and keeps flying. A null objetivo (the timer) always passes.
		if (this.miTipoActual == Powerup.TipoPowerup.bazokaBrirero)
		{
			if (this.target != null && objetivo != null && objetivo.transform.root != this.target.root)
			{
				return false;
			}
		}
		else if (this.miTipoActual == Powerup.TipoPowerup.bazokaPlatano)
		{
			this.ExplotarPlatanos();
		}
		// The explosion is unparented so it outlives the missile's Destroy. When explotar is false
		// it is still configured but not shown. Without a launcher collider this whole step is
		// skipped.
		if (this.explosion && this.cocheLanzador)
		{
			this.explosion.transform.SetParent(null);
			explosionv2 component = this.explosion.GetComponent<explosionv2>();
			component.cocheLanzador = this.cocheLanzador.transform.root;
			component.nuke = (this.miTipoActual == Powerup.TipoPowerup.bazokaPocionmaxi);
			if (explotar)
			{
				this.explosion.SetActive(true);
			}
		}
		this.DestruirMisil();
		return true;
	}

	private void ExplotarPlatanos()
	{
		this.anim.Play("explosionPlatanos");
		// The grandparent of the first banana collider is taken as the container for all bananas.
		// It is shown and detached so it stays after the missile is destroyed.
		this.colliderAtaquePlatanos[0].transform.parent.parent.gameObject.SetActive(true);
		this.colliderAtaquePlatanos[0].transform.parent.parent.SetParent(null);
		foreach (ColliderAtaquePowerup colliderAtaquePowerup in this.colliderAtaquePlatanos)
		{
			// Each banana's pickup waits 1 s, inherits the launcher's id and collisions, and has
			// its attack collider turned off.
			colliderAtaquePowerup.transform.parent.Find("Recoger").GetComponent<AgarrarPowerupSuelo>().HacerEspera(1f);
			colliderAtaquePowerup.idPhotonLanzador = this.m_colliderAtaquePowerup.idPhotonLanzador;
			colliderAtaquePowerup.colisionesCocheDelLanzador = this.m_colliderAtaquePowerup.colisionesCocheDelLanzador;
			colliderAtaquePowerup.gameObject.SetActive(false);
		}
	}

	public void DestruirMisil()
	{
		string nombre;
		// A randomSonido of -1 picks sound 1, 2 or 3, since the integer Random.Range excludes its
		// upper bound. Any other value selects a fixed sound.
		if (ManagerSonidos.instance.randomSonido == -1)
		{
			nombre = "ExplosionMisil0" + UnityEngine.Random.Range(1, 4);
		}
		else
		{
			nombre = "ExplosionMisil0" + ManagerSonidos.instance.randomSonido;
		}
		AudioSource audioSource = ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(nombre, base.transform.position, 1f, 0f, false, false, -1f, -1f);
		if (audioSource)
		{
			audioSource.dopplerLevel = 0f;
			audioSource.spread = 180f;
			// Linear rolloff between 50 and 150 units keeps the explosion audible across a wide
			// area.
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.minDistance = 50f;
			audioSource.maxDistance = 150f;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnDestroy()
	{
		// OnDestroy runs however the missile is removed, so the player's missile alert is cleared
		// even without an explosion.
		if (this.target != null)
		{
			CochePhoton component = this.target.root.GetComponent<CochePhoton>();
			if (component && component.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.jugador)
			{
				GameManager.instance.indicadores.MostrarAlertaMisiles(false);
			}
		}
	}

	public Powerup.TipoPowerup miTipoActual;

	public Transform target;

	public float velocidad = 5f;

	public float giro = 15f;

	public GameObject explosion;

	private Vector3 direccionObjetivo;

	public Material materialHielo;

	public Material materialFantasmal;

	private Material materialInicial;

	[HideInInspector]
	private bool haEntrado;

	private Collider m_collider;

	public ColliderAtaquePowerup[] colliderAtaquePlatanos;

	public GameObject trail;

	private Collider cocheLanzador;

	public ColliderAtaquePowerup m_colliderAtaquePowerup;

	private WaitForSeconds destruirEnSegundos = new WaitForSeconds(5f);

	private WaitForSeconds destruirEnSegundosMisilQueVaAlPrimero = new WaitForSeconds(10f);

	private Quaternion anguloIni;

	private bool comprobarCambioGiro;

	[HideInInspector]
	public bool haciaAdelanteIA;

	/// <summary>
	/// Seconds of flight accumulated during the initial straight-flight phase in Update.
	/// </summary>
	private float tiempo;

	private WaitForSeconds espera = WaitsForCorutines.dameEspera(0.3f);

	public Animation anim;

	[HideInInspector]
	public GameObject instanciador;
}
