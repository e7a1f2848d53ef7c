/*
 * Drives a section of track that rises and falls. Activar raises it and Desactivar lowers and
 * parks it. While the track is raised or lowered, Update flips it after TIEMPO_ARRIBA or
 * TIEMPO_ABAJO seconds. Raising calls GameManager.MoverWaypoints with this object's waypoint range
 * and powerups, then a coroutine swaps the animator's clips once and sets the "Up" bool; lowering
 * clears that bool. The ActivadaSiempre mode gates all of this: only Moviendose lets the timer
 * run, ApagadasSiempre blocks Activar, and EncendidasSiempre blocks lowering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivadorObjetosEspecialesCircuito : MonoBehaviour
{
	public int waypointInicial = -1;

	public int waypointFinal = -1;

	private float tiempoActualDeCambioDeTendencia;

	public Transform objetoEspecial;

	public Powerup[] powerups;

	public AudioSource audioSource;

	public AnimationClip animacionSubidaCircuito;

	public AnimationClip animacionBajadaCircuito;

	public GameObject padre1;

	public GameObject padre2;

	[HideInInspector]
	public Progreso.PlayerProgreso.EstadoRampasDinamicas ActivadaSiempre = Progreso.PlayerProgreso.EstadoRampasDinamicas.Moviendose;

	/// <summary>
	/// Starts as Desactivado, so nothing moves and the timer stays at zero until Activar is called.
	/// </summary>
	private ActivadorObjetosEspecialesCircuito.Estados estado = ActivadorObjetosEspecialesCircuito.Estados.Desactivado;

	/// <summary>
	/// Set after the first raise so the override controller is built only once per component.
	/// </summary>
	private bool yaCambiadoElAnimator;

	private bool bajando = true;

	public int TIEMPO_ABAJO = 15;

	public int TIEMPO_ARRIBA = 25;

	public Animator animator;

	public Animator animatorPowups;

	private void Start()
	{
		GameManager.instance.LlenarListaPuntosIRDS(this.waypointInicial, this.waypointFinal);
	}

	private void Update()
	{
		// Holding the timer at zero here means a later Activar, or a switch back to Moviendose,
		// starts a full interval rather than a leftover one.
		if (this.estado == ActivadorObjetosEspecialesCircuito.Estados.Desactivado || this.ActivadaSiempre != Progreso.PlayerProgreso.EstadoRampasDinamicas.Moviendose)
		{
			this.tiempoActualDeCambioDeTendencia = 0f;
			return;
		}
		// Example with the defaults: down for just over 15 s raises the track, and up for just
		// over 25 s lowers it; the timer is reset after each flip.
		if (this.estado == ActivadorObjetosEspecialesCircuito.Estados.ActivadoAbajo && this.tiempoActualDeCambioDeTendencia > (float)this.TIEMPO_ABAJO || this.estado == ActivadorObjetosEspecialesCircuito.Estados.ActivadoArriba && this.tiempoActualDeCambioDeTendencia > (float)this.TIEMPO_ARRIBA)
		{
			if (this.estado == ActivadorObjetosEspecialesCircuito.Estados.ActivadoAbajo)
			{
				this.SubirCircuito();
			}
			else
			{
				this.BajarCircuito();
			}
			this.tiempoActualDeCambioDeTendencia = 0f;
			return;
		}
		this.tiempoActualDeCambioDeTendencia += Time.deltaTime;
	}

	public void Activar()
	{
		if (this.estado == ActivadorObjetosEspecialesCircuito.Estados.Desactivado && this.ActivadaSiempre != Progreso.PlayerProgreso.EstadoRampasDinamicas.ApagadasSiempre)
		{
			this.SubirCircuito();
		}
	}

	public void Desactivar()
	{
		if (this.ActivadaSiempre != Progreso.PlayerProgreso.EstadoRampasDinamicas.EncendidasSiempre && this.estado != ActivadorObjetosEspecialesCircuito.Estados.Desactivado)
		{
			this.BajarCircuito();
			// Overwrites the ActivadoAbajo that BajarCircuito has just set, and is also reached
			// when the track was already down, so Update stops cycling in either case.
			this.estado = ActivadorObjetosEspecialesCircuito.Estados.Desactivado;
		}
	}

	private void SubirCircuito()
	{
		// estado only becomes ActivadoArriba at the end of esperarASubir; on the first raise that
		// is at least two frames later, and on later raises the coroutine finishes at once.
		if (this.estado != ActivadorObjetosEspecialesCircuito.Estados.ActivadoArriba)
		{
			GameManager.instance.MoverWaypoints(true, this.objetoEspecial, this.waypointInicial, this.waypointFinal, this.powerups);
			base.StartCoroutine(this.esperarASubir());
		}
	}

	private IEnumerator esperarASubir()
	{
		if (!this.yaCambiadoElAnimator)
		{
			// The animator is disabled for a frame while its controller is replaced, then
			// re-enabled before the "Up" bool is set.
			this.animator.enabled = false;
			yield return null;
			Animator animatoraux = base.GetComponent<Animator>();
			AnimatorOverrideController animatorOverrideController = new AnimatorOverrideController(animatoraux.runtimeAnimatorController);
			List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();
			// Each clip whose name contains "Up" is paired with animacionSubidaCircuito and each
			// containing "Down" with animacionBajadaCircuito; a name containing both gets both
			// pairs.
			foreach (AnimationClip clip in animatorOverrideController.animationClips)
			{
				if (clip.name.Contains("Up"))
				{
					overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, this.animacionSubidaCircuito));
				}
				if (clip.name.Contains("Down"))
				{
					overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, this.animacionBajadaCircuito));
				}
			}
			animatorOverrideController.ApplyOverrides(overrides);
			animatoraux.runtimeAnimatorController = animatorOverrideController;
			this.animator.enabled = true;
			this.yaCambiadoElAnimator = true;
			yield return null;
		}
		this.animator.SetBool("Up", true);
		// animatorPowups is optional; when it is assigned, the powerup animator mirrors the
		// track's "Up" bool.
		if (this.animatorPowups)
		{
			this.animatorPowups.SetBool("Up", true);
		}
		this.estado = ActivadorObjetosEspecialesCircuito.Estados.ActivadoArriba;
		ManagerSonidos.instance.reproduceSonidoEnAudioSource(this.audioSource, "subir_colinas", 1f, 0f, false, false);
	}

	private void BajarCircuito()
	{
		// Skipped when the track is already down or when the mode keeps it raised.
		if (this.estado != ActivadorObjetosEspecialesCircuito.Estados.ActivadoAbajo && this.ActivadaSiempre != Progreso.PlayerProgreso.EstadoRampasDinamicas.EncendidasSiempre)
		{
			this.animator.SetBool("Up", false);
			if (this.animatorPowups)
			{
				this.animatorPowups.SetBool("Up", false);
			}
			this.estado = ActivadorObjetosEspecialesCircuito.Estados.ActivadoAbajo;
			ManagerSonidos.instance.reproduceSonidoEnAudioSource(this.audioSource, "bajar_colinas", 1f, 0f, false, false);
		}
	}

	public void HacerCambioPuntosIRDS()
	{
		// Calls MoverWaypoints with the raising flag false and with no object, no range and no
		// powerups.
		GameManager.instance.MoverWaypoints(false, null, -1, -1, null);
	}

	public void ApagarPadre1YEncenderOtro()
	{
		// ApagarPadre1YEncenderOtro and ApagarPadre2YEncenderOtro are mirror images; each leaves
		// exactly one of the two parents active.
		this.padre1.SetActive(false);
		this.padre2.SetActive(true);
	}

	public void ApagarPadre2YEncenderOtro()
	{
		this.padre1.SetActive(true);
		this.padre2.SetActive(false);
	}

	private enum Estados
	{
		ActivadoArriba,
		ActivadoAbajo,
		Desactivado
	}
}
