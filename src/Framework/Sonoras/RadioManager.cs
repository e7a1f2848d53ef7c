/*
 * Plays race-commentary voice clips on the shared radio AudioSource held by GameManager.instance,
 * choosing one clip per event type in rotation. Callers report events through radioPrioritaria,
 * which plays at once when the source is silent and otherwise queues the event, or through
 * radioNoPrioritaria, which only queues it when the player kart is near and the spot is in front.
 * A coroutine started in Start checks the single-slot queue every half second during a race. It
 * plays what is waiting once the source has stayed silent, and fills long silences with a generic
 * clip. Start loads the per-event rotation index from PersistentDataManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RadioManager : MonoBehaviour
{
	/// <summary>
	/// Enum values double as indices into ultimaRadios, so InicioCarrera through RepasoParrilla
	/// must stay numbered 0 to 23 in this order. Ninguno (24) marks an empty queue and has neither
	/// a slot nor a clip array.
	/// </summary>
	public enum EventoRadio { InicioCarrera=0, FinalCarrera, CubitoCongela, GallinaAplasta, MartilloAplasta, BebidaArea, BazokaImpacta, 
		MonoNubeAtaca, MonoZepelingAtaca, MonoTetrisSale, MonoNaveSale, MonoPerroSale, MonoPerroRoto, MonoRompedorSale, MonoBarrilesSale,
		Meteoritos, CaeAgua, TripleAdelantamiento, CambioLider, UltimaVuelta, JugadorPrimeroMuchoRato, JugadorUltimoMuchoRato, Genericas,
		RepasoParrilla, Ninguno}

	/// <summary>
	/// One clip array per event. reproduceYaMismoElEvento picks the array whose name matches the
	/// event and steps through its clips in order.
	/// </summary>
	public AudioClip[] inicioCarrera;
	public AudioClip[] finalCarrera;
	public AudioClip[] cubitoCongela;
	public AudioClip[] gallinaAplasta;
	public AudioClip[] martilloAplasta;
	public AudioClip[] bebidaArea;
	public AudioClip[] bazokaImpacta;
    public AudioClip[] monoNubeAtaca;
    public AudioClip[] monoZepelingAtaca;
    public AudioClip[] monoTetrisSale;
    public AudioClip[] monoNaveSale;
    public AudioClip[] monoPerroSale;
    public AudioClip[] monoPerroRoto;
    public AudioClip[] monoRompedorSale;
    public AudioClip[] monoBarrilesSale;
    public AudioClip[] meteoritos;
    public AudioClip[] caeAgua;
    public AudioClip[] tripleAdelantamiento;
	public AudioClip[] cambioLider;
	public AudioClip[] ultimaVuelta;
	public AudioClip[] jugadorPrimeroMuchoRato;
	public AudioClip[] jugadorUltimoMuchoRato;
	public AudioClip[] genericas;
	public AudioClip[] repasoParrilla;

	/// <summary>
	/// Seconds between queue checks in the coroutine, and also the amount added to tiempoSinHablar
	/// on each silent check. esperaRadio reads this value once, when the component is created, so
	/// later changes only affect the silence counter.
	/// </summary>
	static public float PausaEntreLocuciones = 0.5f;
	/// <summary>
	/// Seconds of continuous silence during a race before a generic clip plays. After each filler
	/// clip it is reset to a random whole number from 10 to 14.
	/// </summary>
	private float tiempoSinHablarMaximo = 10;

	private float tiempoDeUltimoAudioLanzado;
	/// <summary>
	/// Accumulated silence in seconds. The coroutine counts it in steps of PausaEntreLocuciones,
	/// and it is reset to 0 whenever the source is playing or a clip is started.
	/// </summary>
	private float tiempoSinHablar;
	/// <summary>
	/// Handle of the polling coroutine, kept so OnDisable can stop it and so Start does not launch
	/// a second one.
	/// </summary>
	private Coroutine startCor;

	/// <summary>
	/// Single-slot queue. A new priority event replaces whatever waits here, while a non-priority
	/// event only fills it when it is empty.
	/// </summary>
	private EventoRadio eventoEnColaEsperando = EventoRadio.Ninguno;
	private EventoRadio ultimoEventoReproducido = EventoRadio.Ninguno;

	/// <summary>
	/// Cached wait objects, so the polling loop does not allocate a new WaitForSeconds every half
	/// second.
	/// </summary>
	private WaitForSeconds esperaRadio = new WaitForSeconds (PausaEntreLocuciones);
	private WaitForSeconds esperaRadio2 = new WaitForSeconds (0.5f);

	/// <summary>
	/// Last clip index played for each event, indexed by (int)EventoRadio, with 24 entries: one per
	/// event before Ninguno.
	/// </summary>
	private int[] ultimaRadios;

	/// <summary>
	/// The rotation indices are loaded and the polling coroutine started only when radio volume
	/// exceeds 0.05. Otherwise the coroutine never plays queued events.
	/// </summary>
	void Start ()
	{
		if (Config.volumenRadio > 0.05f) {
			

			InicializarUltimasRadios ();


			if (startCor == null) {
				startCor = StartCoroutine (mirarSiTengoRadioPendiente ());
			}
		}
	}

	/// <summary>
	/// Returns without effect when volume is under 0.1 or when GameManager or its radio source is
	/// missing. If a clip is already sounding, the event overwrites the queue slot, dropping any
	/// event waiting there, and the coroutine plays it later. Otherwise it plays immediately.
	/// </summary>
	public void radioPrioritaria (EventoRadio miEvento)
	{
		if (Config.volumenRadio < 0.1f) {
			return;
		}
		if (GameManager.instance == null) {
			return;
		}
		if (GameManager.instance.audioSourceRadio == null) {
			return;
		}

		if (GameManager.instance.audioSourceRadio.isPlaying == true) {

			eventoEnColaEsperando = miEvento;

		} else {
			reproduceYaMismoElEvento (miEvento);

		}
	}

	/// <summary>
	/// Stops the polling loop started in Start.
	/// </summary>
	void OnDisable ()
	{
		if (startCor != null) {
			StopCoroutine (startCor);
		}
	}

	/// <summary>
	/// True only when the player kart is closer than 20 units to the position and the position's
	/// local z, relative to this object's transform, is above -1, meaning not more than one unit
	/// behind it. Example: a point 15 units away at local z 3 returns true; at local z -2 it
	/// returns false.
	/// </summary>
	bool usuarioEstaCercaYMirandoEstaPosicion (Vector3 posicion)
	{
		if (Vector3.Distance (GameManager.instance.configKartJugador.transform.position, posicion) < 20) {
			if (transform.InverseTransformPoint (posicion).z > -1) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// Position-filtered queueing. The event is dropped unless usuarioEstaCercaYMirandoEstaPosicion
	/// passes, and it never replaces an event already waiting, so priority events keep their slot.
	/// It is never played immediately; the coroutine decides when.
	/// </summary>
	public void radioNoPrioritaria (EventoRadio miEvento, Vector3 posicion)
	{
		if (Config.volumenRadio < 0.1f) {
			return;
		}

		if (usuarioEstaCercaYMirandoEstaPosicion (posicion)) {
			if (eventoEnColaEsperando == EventoRadio.Ninguno) {
				eventoEnColaEsperando = miEvento;
			}

		}

	}

	/// <summary>
	/// Reads the stored index for each event under a key made of "ultimaRadio" plus the enum name,
	/// such as "ultimaRadioCambioLider", defaulting to 0.
	/// </summary>
	void InicializarUltimasRadios ()
	{
		ultimaRadios=new int[24];

		for (int i = 0; i < 24; i++) {
			ultimaRadios [i] = PersistentDataManager.GetInt ("ultimaRadio" + (EventoRadio)i, 0);				
		}
			
	}

	/// <summary>
	/// Writes the indices back under the same keys that InicializarUltimasRadios reads.
	/// </summary>
	void GuardarUltimasRadios ()
	{
		for (int i = 0; i < 24; i++) {
			PersistentDataManager.SetInt ("ultimaRadio" + (EventoRadio)i, ultimaRadios [i]);				
		}

	}

	/// <summary>
	/// Plays the next clip for the event and records which one it was. Outside the race state, only
	/// InicioCarrera, FinalCarrera and RepasoParrilla get through.
	/// </summary>
	void reproduceYaMismoElEvento (EventoRadio miEvento)
	{
		if (Config.volumenRadio < 0.05f) {
			return;
		}

		if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera
			&& miEvento != EventoRadio.FinalCarrera &&
			miEvento != EventoRadio.InicioCarrera && miEvento != EventoRadio.RepasoParrilla) {
			return;
		}
		if (ultimoEventoReproducido == miEvento) {
			return;
		}
		// Rotation: the stored index is advanced by one and wrapped to 0 once it reaches the array
		// length. Example: stored 2 with 3 clips gives 3, which wraps to 0. With the default of 0,
		// the first clip played is index 1, unless the array holds a single clip.
		int conseguirUltimaRadio = ultimaRadios [(int)miEvento];
		conseguirUltimaRadio++;

		if (miEvento == RadioManager.EventoRadio.InicioCarrera) {
			if (conseguirUltimaRadio >= inicioCarrera.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (inicioCarrera [conseguirUltimaRadio]);


		}
		if (miEvento == RadioManager.EventoRadio.FinalCarrera) {
			if (conseguirUltimaRadio >= finalCarrera.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (finalCarrera [conseguirUltimaRadio]);


		}
		if (miEvento == RadioManager.EventoRadio.CubitoCongela) {
			if (conseguirUltimaRadio >= cubitoCongela.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (cubitoCongela [conseguirUltimaRadio]);


		}
		if (miEvento == RadioManager.EventoRadio.GallinaAplasta) {
			if (conseguirUltimaRadio >= gallinaAplasta.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (gallinaAplasta [conseguirUltimaRadio]);


		}
		if (miEvento == RadioManager.EventoRadio.MartilloAplasta) {
			if (conseguirUltimaRadio >= martilloAplasta.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (martilloAplasta [conseguirUltimaRadio]);


		}
		if (miEvento == RadioManager.EventoRadio.BebidaArea) {
			if (conseguirUltimaRadio >= bebidaArea.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (bebidaArea [conseguirUltimaRadio]);

		}
		if (miEvento == RadioManager.EventoRadio.BazokaImpacta) {
			if (conseguirUltimaRadio >= bazokaImpacta.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (bazokaImpacta [conseguirUltimaRadio]);
		}

		if (miEvento == RadioManager.EventoRadio.MonoNubeAtaca) {
			if (conseguirUltimaRadio >= monoNubeAtaca.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoNubeAtaca [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.MonoZepelingAtaca) {
			if (conseguirUltimaRadio >= monoZepelingAtaca.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoZepelingAtaca [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.MonoTetrisSale) {
			if (conseguirUltimaRadio >= monoTetrisSale.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoTetrisSale [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.MonoNaveSale) {
			if (conseguirUltimaRadio >= monoNaveSale.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoNaveSale [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.MonoPerroSale) {
			if (conseguirUltimaRadio >= monoPerroSale.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoPerroSale [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.MonoPerroRoto) {
			if (conseguirUltimaRadio >= monoPerroRoto.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoPerroRoto [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.MonoRompedorSale) {
			if (conseguirUltimaRadio >= monoRompedorSale.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoRompedorSale [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.MonoBarrilesSale) {
			if (conseguirUltimaRadio >= monoBarrilesSale.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (monoBarrilesSale [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.Meteoritos) {
			if (conseguirUltimaRadio >= meteoritos.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (meteoritos [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.CaeAgua) {
			if (conseguirUltimaRadio >= caeAgua.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (caeAgua [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.TripleAdelantamiento) {
			if (conseguirUltimaRadio >= tripleAdelantamiento.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (tripleAdelantamiento [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.CambioLider) {
			if (conseguirUltimaRadio >= cambioLider.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (cambioLider [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.UltimaVuelta) {
			if (conseguirUltimaRadio >= ultimaVuelta.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (ultimaVuelta [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.JugadorPrimeroMuchoRato) {
			if (conseguirUltimaRadio >= jugadorPrimeroMuchoRato.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (jugadorPrimeroMuchoRato [conseguirUltimaRadio]);
		}
		if (miEvento == RadioManager.EventoRadio.JugadorUltimoMuchoRato) {
			if (conseguirUltimaRadio >= jugadorUltimoMuchoRato.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (jugadorUltimoMuchoRato [conseguirUltimaRadio]);
		}
	
		if (miEvento == RadioManager.EventoRadio.Genericas) {
			if (conseguirUltimaRadio >= genericas.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (genericas [conseguirUltimaRadio]);
		}

		if (miEvento == RadioManager.EventoRadio.RepasoParrilla) {
			if (conseguirUltimaRadio >= repasoParrilla.Length) {
				conseguirUltimaRadio = 0;
			}
			GameManager.instance.audioSourceRadio.PlayOneShot (repasoParrilla [conseguirUltimaRadio]);
		}

		// Reached only after passing the early returns above, so a rejected event leaves the
		// silence counter running.
		tiempoDeUltimoAudioLanzado = Time.realtimeSinceStartup;
		tiempoSinHablar = 0;
		// Storing the wrapped index keeps the next call's increment within the array.
		ultimaRadios [(int)miEvento] = conseguirUltimaRadio;
	}



	/// <summary>
	/// Polling loop that wakes every PausaEntreLocuciones seconds but does nothing unless the game
	/// is in the race state.
	/// </summary>
	IEnumerator mirarSiTengoRadioPendiente ()
	{
		while (true) {

			yield return esperaRadio;
			if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera) {
				if (GameManager.instance.audioSourceRadio.isPlaying == true) {
					tiempoSinHablar = 0;
				} else {
					tiempoSinHablar = tiempoSinHablar + PausaEntreLocuciones;
				}
				// A queued event plays only after the source has been silent on two checks half a
				// second apart. Once the first check finds silence, the slot is cleared whether or
				// not the second check passes, so an event that finds the source busy again is
				// discarded.
				if (eventoEnColaEsperando != EventoRadio.Ninguno) {
					if (GameManager.instance.audioSourceRadio.isPlaying == false) {
						yield return esperaRadio2;
						if (GameManager.instance.audioSourceRadio.isPlaying == false) {
							reproduceYaMismoElEvento (eventoEnColaEsperando);

						}

						eventoEnColaEsperando = EventoRadio.Ninguno;
					}

				}
				// Filler clips play only when nothing is queued. Because reproduceYaMismoElEvento
				// resets tiempoSinHablar, the next filler comes after the new random maximum.
				if (tiempoSinHablar > tiempoSinHablarMaximo) {

					if (eventoEnColaEsperando == EventoRadio.Ninguno) {
						reproduceYaMismoElEvento (EventoRadio.Genericas);
						// Random.Range with int arguments excludes the upper bound, so the new
						// limit is 10 to 14 seconds.
						tiempoSinHablarMaximo = Random.Range (10, 15);
					}

				}


			}

		}
	}

}
