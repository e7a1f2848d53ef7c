/*
 * Runs the hit logic of a power-up's trigger collider in a networked kart race. Start keeps the
 * launcher's chassis from colliding with the power-up, creates audio sources for martillo and
 * bazoka kinds, and picks a lifetime. Most kinds then get a timed destruction, and missiles get a
 * delayed target check. OnTriggerEnter filters repeat hits and hands each collider to
 * EventoTriggerDelPadre. That method runs per-type side effects, such as redirecting gallinas,
 * pulling power-ups to a hand, breaking scene objects and exploding missiles. For car-layer
 * colliders other than the launcher, it then calls HacerEfectoSobreColisionesCoches and reports
 * the hit to PartidaSync. The launcher references colisionesCocheDelLanzador,
 * cochePhotonDelLanzador and idPhotonLanzador are filled lazily, and a martillo hit can rewrite
 * them so later effects are credited to the martillo's owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public class ColliderAtaquePowerup : MonoBehaviour
{
    /// <summary>
    /// Selects every branch in this class: lifetime, audio setup, trigger handling, freezing and
    /// whether a hit destroys the object.
    /// </summary>
    public Powerup.TipoPowerup tipo;
    /// <summary>
    /// When true, neither the launcher's nor the target's ActualizarBuffPorPunteria is called, and
    /// SufrirImpactoPowerup receives false as its third argument.
    /// </summary>
    [HideInInspector] public bool esDeMonoLanzaplatanos;
    /// <summary>
    /// Handle of the timed DestruirObjeto coroutine started in Start; DestruirNow stops it so an
    /// early manual destruction is not followed by a second one when the timer ends.
    /// </summary>
    Coroutine corutinaDestruir;
    public ColisionesCoche colisionesCocheDelLanzador;
    [HideInInspector] public CochePhoton cochePhotonDelLanzador;
    /// <summary>
    /// View id of the launching car, resolved through PartidaSync.DameCochePhotonView. When it is
    /// -20 the launcher lookups in EventoTriggerDelPadre are skipped, and so is the mission block
    /// for normal cars in HacerEfectoSobreColisionesCoches.
    /// </summary>
    public int idPhotonLanzador;
    /// <summary>
    /// Used by Congelar for ice kinds other than martilloHielo, bazokaHielo and hieloPocionmaxi:
    /// this object is reparented onto the frozen car, and a new iceCube is spawned only when it is
    /// null.
    /// </summary>
    public GameObject bloqueDeHielo;
    float tiempoInicio;
    /// <summary>
    /// Only read for gallina kinds: the Animator on its first child becomes m_Animator.
    /// </summary>
    public Transform miRoot;
    /// <summary>
    /// In DestruirNow this only changes the order in which the two hand martillo objects are
    /// destroyed.
    /// </summary>
    [HideInInspector] public bool soyDeManoRemota;
    /// <summary>
    /// Chooses 2D audio on the AccionesJugadorFX mixer group instead of 3D FX audio. It also
    /// enables hand-speed volume for martillos in Update and hand cleanup in DestruirNow.
    /// </summary>
    [HideInInspector] public bool soyDeJugador;
    /// <summary>
    /// Copied onto EfectoDesaparecer when the object is destroyed; Start forces it false for
    /// martillo and gallina kinds.
    /// </summary>
    [HideInInspector] public bool hacerEfectoVerde;
    [HideInInspector] public bool efectoEnSala;
    /// <summary>
    /// Both audio channels are created in Start only for martillo and bazoka kinds; for other kinds
    /// they stay at whatever was assigned from outside, possibly null.
    /// </summary>
    [HideInInspector] public AudioSource canalDefault;
    [HideInInspector] public AudioSource canalLoop;
    [HideInInspector] public Transform tLanzador;
	/// <summary>
	/// For hieloPocionmaxi, both colliders are excluded from collisions with every car's mesh
	/// collider in Start and with each car collider that enters the trigger. The second collider is
	/// optional and checked before use.
	/// </summary>
	public Collider colliderColision1;
	public Collider colliderColision2;
	private AgarrarPowerupSuelo agarrarPowerUpSuelo;

    /// <summary>
    /// Once true, OnTriggerEnter drops every further trigger except for gallina and martillo kinds
    /// and hieloPocionmaxi, so most power-ups affect a single target.
    /// </summary>
    public bool yaLeDiAAlguien;
    /// <summary>
    /// Marks a platano that counts toward misionHeDañadoConBazokaPlatano, in the same way as the
    /// bazokaPlatano type, when the launcher is the player.
    /// </summary>
    public bool platanoDePlatanoBazooka;
    /// <summary>
    /// Passed straight to SufrirImpactoPowerup as its last argument.
    /// </summary>
    public bool soyDeEfectoEspecialDeCircuito;
    /// <summary>
    /// If left unassigned in the inspector, Start falls back to the Collider on this same
    /// GameObject.
    /// </summary>
    public Collider m_Collider;
    public Collider tColliderPhysX;

    /// <summary>
    /// Set only for gallina kinds; for every other kind it stays null, and the trigger code checks
    /// that before touching it.
    /// </summary>
    Animator m_Animator;
    /// <summary>
    /// The 0.2 s delay IniciarMisil waits before reading the AimMisiles target, giving that
    /// component time to pick one.
    /// </summary>
    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.2f);
    Coroutine destruir;

    /// <summary>
    /// Colliders hit recently. EsperarBuffer adds an entry and removes it after 1 s, or 8 s for
    /// martillo kinds, and both hit paths check it to stop the same collider from being counted
    /// again within that window.
    /// </summary>
    List<Collider> othersDadosYaCampana = new List<Collider>();
    
    /// <summary>
    /// Tag names compared against the other collider with CompareTag in the trigger handlers below;
    /// ObstacleSt is all lower case, unlike the rest.
    /// </summary>
    string polloSt = "Pollo";
    string powerupST = "PowerUp";
    string colliderTriggerMartilloSt = "ColliderTriggerMartillo";
    string objetoDinamicoSt = "ObjetoDinamico";
	string ObstacleSt = "obstacle";
    string obstaculoLigero = "ObstaculoLigero";
    string zepelinSt = "Zepelin";
    string stPlatano = "Platano";
    /// <summary>
    /// Colliders with this tag are ignored entirely by EventoTriggerDelPadre.
    /// </summary>
    private const string detectorColisiones = "detectorColisiones"; 

    /// <summary>
    /// Unity calls this once before the first Update. The order matters: collisions with the
    /// launcher are excluded first, then audio sources are built, then lifetime and coroutines are
    /// chosen, and finally the start sound plays on canalLoop, which must already exist.
    /// </summary>
    private void Start()
    {
	    // Starts null, so the check below always passes and the sibling named collider-PhysX is
	    // searched whenever this object has a parent.
	    Collider tColliderPhysX = null;
	    if (!m_Collider)
	    {
		    m_Collider = GetComponent<Collider>();
	    }

	    if (transform.parent != null)
	    {
		    if (!tColliderPhysX)
		    {
			    // Looks only among the direct children of this object's parent, not deeper in the
			    // hierarchy.
			    Transform tAux = transform.parent.Find("collider-PhysX");
			    if (tAux != null)
			    {
				    tColliderPhysX = tAux.GetComponent<Collider>();
			    }
		    }
	    }

        // When the launcher's ColisionesCoche is known locally, its chassis collider comes from
        // configKart; otherwise the launcher is found through PartidaSync by view id.
        if (colisionesCocheDelLanzador != null)
        {
	        if (m_Collider && colisionesCocheDelLanzador.configKart.colliderDelChasis) 
		        Physics.IgnoreCollision(m_Collider, colisionesCocheDelLanzador.configKart.colliderDelChasis);

	        if (tColliderPhysX != null)
	        {
		        Physics.IgnoreCollision(tColliderPhysX, colisionesCocheDelLanzador.configKart.colliderDelChasis);
	        }
	        cochePhotonDelLanzador = colisionesCocheDelLanzador.m_cochePhoton;
        }
        else
        {
	        // Path for objects whose launcher is only known by id. If the lookup returns null, no
	        // collisions are excluded and cochePhotonDelLanzador stays unset until the trigger
	        // code resolves it later.
	        PhotonView photonQueMeHaLanzado = PartidaSync.instance.DameCochePhotonView(idPhotonLanzador);
	        if (photonQueMeHaLanzado != null)
	        {
		        cochePhotonDelLanzador = photonQueMeHaLanzado.GetComponent<CochePhoton>();
		        if (cochePhotonDelLanzador != null && cochePhotonDelLanzador.colliderDelChasis != null)
		        {
			        if (m_Collider && cochePhotonDelLanzador.colliderDelChasis) Physics.IgnoreCollision(m_Collider, cochePhotonDelLanzador.colliderDelChasis);

			        if (tColliderPhysX != null && cochePhotonDelLanzador.colliderDelChasis)
			        {
				        Physics.IgnoreCollision(tColliderPhysX, cochePhotonDelLanzador.colliderDelChasis);
			        }
		        }
	        }
        }

		// For hieloPocionmaxi, every car in the race list has the first child of its "colider"
		// object excluded from both collision colliders, so cars pass through those colliders
		// while the trigger still fires.
		if(tipo == Powerup.TipoPowerup.hieloPocionmaxi)
		{
			foreach(GameObject g in GameManager.instance.ArrayCochesCircuitoParaNonMasterClients)
			{
				if(g)
				{
					Transform tColider = g.transform.Find("colider");
					if(tColider)
					{
						Collider miCollider = tColider.GetChild(0).GetComponent<MeshCollider>();
						
						Physics.IgnoreCollision(colliderColision1, miCollider);

						if(colliderColision2)
							Physics.IgnoreCollision(colliderColision2, miCollider);
					}
				}
			}
		}

        // Only martillo and bazoka kinds get audio channels. The player's copy plays fully 2D
        // (spatialBlend 0) on the first AccionesJugadorFX mixer group, and everyone else's plays
        // in 3D on the first FX group.
        if (Powerup.PowerupDelTipoMartillo(tipo) || Powerup.PowerupDelTipoBazoka(tipo))
        {
            canalLoop = gameObject.AddComponent<AudioSource>();
            if (soyDeJugador)
            {
                canalLoop.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("AccionesJugadorFX")[0];
                canalLoop.spatialBlend = 0;
                canalLoop.loop = true;
                canalLoop.playOnAwake = false;
                canalLoop.volume = 1f;

                canalDefault = gameObject.AddComponent<AudioSource>();
                canalDefault.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("AccionesJugadorFX")[0];
                canalDefault.spatialBlend = 0;
                canalDefault.loop = false;
                canalDefault.playOnAwake = false;
            }
            else
            {
                // 3D settings with linear rolloff: full volume up to 10 units and silent beyond
                // 100 units.
                canalLoop.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("FX")[0];
                canalLoop.spatialBlend = 1f;
                canalLoop.loop = true;
                canalLoop.playOnAwake = false;
                canalLoop.volume = 1f;
                canalLoop.rolloffMode = AudioRolloffMode.Linear;
                canalLoop.minDistance = 10f;
                canalLoop.maxDistance = 100f;
                canalLoop.spread = 40;
                canalLoop.dopplerLevel = 1f;

                canalDefault = gameObject.AddComponent<AudioSource>();
                canalDefault.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("FX")[0];
                canalDefault.spatialBlend = 1f;
                canalDefault.maxDistance = 40;
                canalDefault.loop = false;
                canalDefault.playOnAwake = false;
                canalDefault.rolloffMode = AudioRolloffMode.Linear;
                canalDefault.minDistance = 10f;
                canalDefault.maxDistance = 100f;
                canalDefault.spread = 40;
                canalDefault.dopplerLevel = 1f;
            }
        }

        // Default lifetime in seconds. The checks below run in order and each match overwrites the
        // value, so if a tipo satisfied more than one check, the last one would decide. For
        // example, a gallina kind ends at 10.
        float tiempoVidaMax = 5;

        if (Powerup.PowerupDelTipoPocionMini(tipo) )
            tiempoVidaMax = 25;
        if (Powerup.PowerupDelTipoPlatano(tipo))
            tiempoVidaMax = 25;
        if (Powerup.PowerupDelTipoTocho(tipo))
            tiempoVidaMax = 15;
        if (Powerup.PowerupDelTipoHielo(tipo))
            tiempoVidaMax = 15;
        if (Powerup.PowerupDelTipoGallina(tipo))
        {
            // The gallina's Animator is taken from the first child of miRoot and is later used to
            // fire the Aplasta trigger on contact.
            m_Animator = miRoot.transform.GetChild(0).GetComponent<Animator>();
            tiempoVidaMax = 10;
        }

        // Martillo, bazoka and the three platano variants listed get no timer; they end only
        // through DestruirNow or their own logic.
        if (!Powerup.PowerupDelTipoMartillo(tipo) &&  !Powerup.PowerupDelTipoBazoka(tipo) && tipo != Powerup.TipoPowerup.platanoEscudo && tipo != Powerup.TipoPowerup.platanoMartillo && tipo != Powerup.TipoPowerup.platanoHielo)
            corutinaDestruir = StartCoroutine(DestruirObjeto(tiempoVidaMax));

        if (Powerup.PowerupDelTipoMartillo(tipo) || Powerup.PowerupDelTipoGallina(tipo))
            hacerEfectoVerde = false;
        // Every bazoka kind except bazokaEscudo starts the missile alert check.
        if (Powerup.PowerupDelTipoBazoka(tipo) && tipo!= Powerup.TipoPowerup.bazokaEscudo)
            StartCoroutine(IniciarMisil());
        tiempoInicio = Time.time;

        // Starts the looping sound for the kinds that got an audio channel above.
        switch (tipo)
        {
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
            case Powerup.TipoPowerup.martilloBazoka:
                string miSonido;
                // A randomSonido of -1 picks a random clip: Random.Range(1, 4) on ints returns 1,
                // 2 or 3, giving names sonidoMovimientoMartillo01 to sonidoMovimientoMartillo03.
                // Any other value forces that index.
                if (ManagerSonidos.instance.randomSonido == -1)
                {
                    miSonido = "sonidoMovimientoMartillo0" + UnityEngine.Random.Range(1, 4);
                }
                else
                {
                    miSonido = "sonidoMovimientoMartillo0" + ManagerSonidos.instance.randomSonido;
                }


                if (soyDeJugador)
                {
                    // Hands the loop channel to the player's pilot as audioLoopMartillo.
                    GameManager.instance.configKartJugador.piloto.audioLoopMartillo = canalLoop;
                }
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalLoop, miSonido, 1,0,false, soyDeJugador);

                // With hand controls the player's martillo starts silent and Update raises the
                // volume with hand speed; with head-only control, and for non-player martillos, it
                // stays at 1.
                if(soyDeJugador && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
                    canalLoop.volume = 0;
                else
                    canalLoop.volume = 1;
                break;
            // This kind gets no clip started; its loop channel is only muted.
            case Powerup.TipoPowerup.martilloBrirero:
                canalLoop.volume = 0;
                break;
            // Missiles play the flying sound as non-player audio (last argument false), regardless
            // of who launched them.
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:
                ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalLoop, "SonidoMisilVolando", 1, 0, false, false);
                break;
        }
    }

    /// <summary>
    /// For the player's martillo under hand controls, volume follows the speed of the hand holding
    /// the power-up divided by 1.5. For example, a magnitude of 0.75 gives 0.5, and anything from
    /// 1.5 up is clamped by AudioSource to 1.
    /// </summary>
    private void Update()
    {
        if(Powerup.PowerupDelTipoMartillo(tipo) && soyDeJugador && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            float velocidadManoRemota = 0;

            // The right hand's velocity is used when the right hand holds the power-up; any other
            // value of manoQueEstaAgarrandoPowerup uses the left hand.
            if(GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
            {
                velocidadManoRemota = AccionesJugador.instance.velocidadActualManoDerecha.magnitude;
            }
            else
            {
                velocidadManoRemota = AccionesJugador.instance.velocidadActualManoIzquierda.magnitude;
            }

            canalLoop.volume = velocidadManoRemota / 1.5f;
        }
    }

    /// <summary>
    /// After the 0.2 s wait, reads the target chosen by AimMisiles on this object. If that target's
    /// root car is the local player's, it turns on the incoming-missile alert; with no target it
    /// ends quietly.
    /// </summary>
    IEnumerator IniciarMisil()
    {
        yield return espera;

        AimMisiles miAim = GetComponent<AimMisiles>();

        if (miAim.target == null)
            yield break;

        CochePhoton miCoche = miAim.target.root.GetComponent<CochePhoton>();
        if (miCoche && miCoche.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.jugador)
        {
            GameManager.instance.indicadores.MostrarAlertaMisiles(true);
        }
    }

    /// <summary>
    /// Started from Start with the lifetime chosen there; it waits that many seconds and then
    /// destroys through DestruirNow with the disappear effect.
    /// </summary>
    public IEnumerator DestruirObjeto(float tiempo)
    {
        yield return WaitsForCorutines.dameEspera(tiempo);

        DestruirNow();
    }

    /// <summary>
    /// Ends the power-up. It stops the timer, removes the player's hand martillo objects and, for
    /// martillos, calls FinPowerupMartillo. It then plays the disappear sound, and either hands the
    /// parent to EfectoDesaparecer or destroys the parent, or this object when there is no parent.
    /// </summary>
    public void DestruirNow(bool conEfectoDesaparecer = true)
    {
        // Prevents the timed coroutine from calling this again after an early destruction.
        if (corutinaDestruir != null)
            StopCoroutine(corutinaDestruir);

        // Estamos destruyendo el prefab del powerup... hay que destruir su mano asociada antes
        if (soyDeJugador)
        {
            if(soyDeManoRemota)
            {
                if (GameManager.instance.movimientoManos.martilloMarioneta != null)
                    Destroy(GameManager.instance.movimientoManos.martilloMarioneta);

                if (GameManager.instance.movimientoManos.martilloJugador != null)
                    Destroy(GameManager.instance.movimientoManos.martilloJugador);

            }
            else
            {
                if (GameManager.instance.movimientoManos.martilloJugador != null)
                    Destroy(GameManager.instance.movimientoManos.martilloJugador);

                if (GameManager.instance.movimientoManos.martilloMarioneta != null)
                    Destroy(GameManager.instance.movimientoManos.martilloMarioneta);
            }

            // Only martillo kinds notify movimientoManos that the hammer power-up has finished,
            // after the hand objects are gone.
            if (Powerup.PowerupDelTipoMartillo(tipo))
            {
                GameManager.instance.movimientoManos.FinPowerupMartillo();
            }
        }


        if (canalDefault != null && canalDefault.enabled) // pasa a veces que al destruir un ataque de la ia, el canalDefault no existe.
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault, "sonidoDesparecerPowerup", 1, 0, false, soyDeJugador);

        // The Unity null checks cover the case where the object or its parent is already
        // destroyed; without a parent only this GameObject is removed.
        if(transform && transform.parent)
        {
            EfectoDesaparecer miDesaparecer = transform.parent.GetComponent<EfectoDesaparecer>();

            if (miDesaparecer)
            {
                // The flags must be copied before enabling the component so the effect starts with
                // this power-up's settings.
                miDesaparecer.hacerEfectoVerde = hacerEfectoVerde;
                miDesaparecer.efectoEnSala = efectoEnSala;
                miDesaparecer.enabled = true;

				if (!conEfectoDesaparecer)
				{
					// Without the effect, the disappear speed is raised to 100000 so the fade
					// finishes almost immediately while still going through EfectoDesaparecer.
					miDesaparecer.velocidadDesaparecer = 100000f;
				}
            }
            else
            {
                Destroy(transform.parent.gameObject);
            }
        }
        else if(transform)
        {
            Destroy(transform.gameObject);
        }
    }
    
    /// <summary>
    /// Freezes a ghost car, given as the root transform of the hit collider. Any existing iceCube
    /// child and the car's previous bloqueDeHielo are removed, so a car never carries two cubes. A
    /// new iceCube from the dinamicas bundle is then attached, and the freeze sound plays on the
    /// car's channel.
    /// </summary>
    private void CongelarPlayerFantasma(Transform other)
    {
        // congelamos al jugador
        Transform iceCubeTemp = other.Find("iceCube");
        if (iceCubeTemp)
        {
            Destroy(iceCubeTemp.gameObject);
        }
            
        // The car's CochePhoton is optional for the cube bookkeeping, but its canalDefault is read
        // at the end for the sound.
        CochePhoton toI = other.GetComponent<CochePhoton>();

        if (toI && toI.bloqueDeHielo)
        {
            Destroy(toI.bloqueDeHielo);
        }

        GameObject iCube = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "iceCube");

        iCube.name = "iceCube";
        if(toI)
            toI.bloqueDeHielo = iCube;

        iCube.transform.position = other.transform.position;
        iCube.transform.rotation = other.transform.rotation;
        // The cube is placed at the car's pose before parenting, and its local pose is then reset
        // explicitly below.
        iCube.transform.SetParent(other.transform);

        // Puts the cube on the CarBodies layer, which OnTriggerEnter also treats as a car layer
        // for hieloPocionmaxi.
        iCube.layer = LayerMask.NameToLayer("CarBodies");

        if (tipo == Powerup.TipoPowerup.hieloBrirero)
        {
            MeshRenderer miMesh = iCube.GetComponent<MeshRenderer>();
            // Reading materials rather than sharedMaterials gives this renderer its own material
            // instances, so the red tint of hieloBrirero stays on this cube only.
            var color = miMesh.materials[0].color;

            color.r = 1;
            color.g = 0;
            color.b = 0;

            miMesh.materials[0].color = color;
        }
        
        iCube.transform.localEulerAngles = new Vector3(0, 0, 0);
        // Fixed local size (4, 2.145, 5.42) and a local height of 0.55 above the car's origin, the
        // same values Congelar uses.
        iCube.transform.localScale = new Vector3(4, 2.145f, 5.42f);
            
        // The car is lifted by 0.1 on world Y before the cube's local position is set.
        other.transform.position = other.transform.position + new Vector3(0, 0.1f, 0);
        iCube.transform.localPosition = new Vector3(0, 0.55f, 0f);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(toI.canalDefault, "SonidoCongelarseCochePorHielo+HieloDeslizando(2.5 segundos)", 1,0,false, false);
    }

    /// <summary>
    /// Freezes a normal car whose ColisionesCoche is given. Any previous ice block is destroyed
    /// first. For martilloHielo, bazokaHielo and hieloPocionmaxi a fresh iceCube is always spawned.
    /// Other ice kinds move this power-up's own bloqueDeHielo onto the car, or spawn a cube if
    /// there is none.
    /// </summary>
    private void Congelar(ColisionesCoche colisionesCocheDelObjetivo, Collider other)
    {
        if (colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo != null)
        {
            Destroy(colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo);
        }

        Collider miiBoxCollider;

        // Kinds that do not carry their own block always spawn one, and they get no red tint.
        if (tipo == Powerup.TipoPowerup.martilloHielo || tipo == Powerup.TipoPowerup.bazokaHielo || 
            tipo == Powerup.TipoPowerup.hieloPocionmaxi)
        {
            GameObject iCube = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "iceCube");
            iCube.name = "iceCube";
            
            colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo = iCube;

            iCube.transform.position = colisionesCocheDelObjetivo.transform.position;
            iCube.transform.rotation = colisionesCocheDelObjetivo.transform.rotation;
            iCube.transform.SetParent(colisionesCocheDelObjetivo.transform);

            iCube.layer = LayerMask.NameToLayer("CarBodies");
        }
        else
        {
            // Reuses the block this power-up carries, so the thrown ice becomes the car's cube.
            colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo = bloqueDeHielo;

            if (colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo)
            {
                colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo.transform.SetParent(colisionesCocheDelObjetivo.transform);
            }
            else
            {
                GameObject iCube = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "iceCube");
                iCube.name = "iceCube";

                iCube.transform.position = colisionesCocheDelObjetivo.transform.position;
                iCube.transform.rotation = colisionesCocheDelObjetivo.transform.rotation;
                iCube.transform.SetParent(colisionesCocheDelObjetivo.transform);

                colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo = iCube;

                iCube.layer = LayerMask.NameToLayer("CarBodies");

                // Only in the fallback spawn path does hieloBrirero tint the cube red.
                if (tipo == Powerup.TipoPowerup.hieloBrirero)
                {
                    MeshRenderer miMesh = iCube.GetComponent<MeshRenderer>();
                    var color = miMesh.materials[0].color;

                    color.r = 1;
                    color.g = 0;
                    color.b = 0;

                    miMesh.materials[0].color = color;
                }
            }
        }

        colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo.transform.localEulerAngles = new Vector3(0, 0, 0);
        colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo.transform.localScale = new Vector3(4, 2.145f, 5.42f);

        // The cube's BoxCollider is enabled and excluded from collisions with the collider that
        // entered the trigger, so the cube does not collide with that car collider.
        miiBoxCollider = colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo.GetComponent<BoxCollider>();
        miiBoxCollider.enabled = true;
        Physics.IgnoreCollision(other, miiBoxCollider);

        // Same 0.1 lift and 0.55 local height as in CongelarPlayerFantasma; the sound is 2D only
        // when the frozen car is the player's.
        colisionesCocheDelObjetivo.transform.position = colisionesCocheDelObjetivo.transform.position + new Vector3(0, 0.1f, 0);
        colisionesCocheDelObjetivo.m_cochePhoton.bloqueDeHielo.transform.localPosition = new Vector3(0, 0.55f, 0f);

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(colisionesCocheDelObjetivo.m_cochePhoton.canalDefault, "SonidoCongelarseCochePorHielo+HieloDeslizando(2.5 segundos)", 1f, 0f, false, colisionesCocheDelObjetivo.m_cochePhoton.soyJugador);
    }

    /// <summary>
    /// Maps the kind to the radio event sent with aim buffs. Checks run in the order bazoka,
    /// gallina, hielo, martillo, so a tipo accepted by more than one check takes the first; any
    /// other kind gives Ninguno.
    /// </summary>
    RadioManager.EventoRadio EncontrarEventoRadio()
    {
        if (Powerup.PowerupDelTipoBazoka(tipo))
            return RadioManager.EventoRadio.BazokaImpacta;
        else if(Powerup.PowerupDelTipoGallina(tipo))
            return RadioManager.EventoRadio.GallinaAplasta;
        else if(Powerup.PowerupDelTipoHielo(tipo))
            return RadioManager.EventoRadio.CubitoCongela;
        else if (Powerup.PowerupDelTipoMartillo(tipo))
            return RadioManager.EventoRadio.MartilloAplasta;

        return RadioManager.EventoRadio.Ninguno;
    }

    /// <summary>
    /// Keeps a collider in othersDadosYaCampana for a short window: 8 s for martillos and 1 s
    /// otherwise. Remove deletes one entry, so each call undoes only its own Add.
    /// </summary>
    IEnumerator EsperarBuffer(Collider col)
    {
        othersDadosYaCampana.Add(col);

        int time = 1;
        if (Powerup.PowerupDelTipoMartillo(tipo))
            time = 8;

        yield return WaitsForCorutines.dameEspera(time);

        othersDadosYaCampana.Remove(col);
    }

    /// <summary>
    /// Applies the effect of a hit on a car. Ghost cars (fantasmaIA, fantasmaJugador) only count
    /// missions, buff aim and may be frozen visually, then return. Normal cars go through
    /// eligibility checks, mission counters, buffs, freezing, SufrirImpactoPowerup and the final
    /// destruction rule.
    /// </summary>
    void HacerEfectoSobreColisionesCoches(CochePhoton.TipoDeCocheOnline tipoDeCocheDelObjetivo, Collider other)
    {
        // The launcher may have been known only by id; it is resolved here so mission checks can
        // read its configKart.
        if (colisionesCocheDelLanzador == null)
        {
            PhotonView photonQueMeHaLanzado = PartidaSync.instance.DameCochePhotonView(idPhotonLanzador);
            if (photonQueMeHaLanzado != null)
            {
                colisionesCocheDelLanzador = photonQueMeHaLanzado.GetComponent<ColisionesCoche>();
            }
        }

        if (tipoDeCocheDelObjetivo == CochePhoton.TipoDeCocheOnline.fantasmaIA || tipoDeCocheDelObjetivo == CochePhoton.TipoDeCocheOnline.fantasmaJugador)
        {
            if (colisionesCocheDelLanzador != null)
            {
                // A ghost hit inside the EsperarBuffer window is not counted again, but the
                // freezing and destruction below still run.
                if (!othersDadosYaCampana.Contains(other))
                {
                    // Counters only rise when the launcher is the local player, and at most one
                    // category is counted per hit because of the else-if chain.
                    if (colisionesCocheDelLanzador.configKart.soyJugador)
                    {
                        if (Powerup.PowerupDelTipoMartillo(tipo))
                        {
                            GameManager.instance.misionContadorchafadosPorMartillo += 1;
                            GameManager.instance.misionContadorPowerupsUsados += 1;
                        }
                        else if (Powerup.PowerupDelTipoGallina(tipo))
                        {
                            GameManager.instance.misionContadorChafadosPorGallina += 1;

                            if (tipo == Powerup.TipoPowerup.gallinaBrirero)
                                GameManager.instance.misionExitoConGallinaRoja = true;

                        }
                        else if (Powerup.PowerupDelTipoPlatano(tipo))
                        {
                            GameManager.instance.misionContadorPlatanosExitosos += 1;
                        }
                        else if (Powerup.PowerupDelTipoPocionMini(tipo))
                        {
                            GameManager.instance.misionContadorJugadoresEnpequeñecidos += 1;
                        }
                        else if (Powerup.PowerupDelTipoBazoka(tipo))
                        {
                            GameManager.instance.misionContadorMisilesAlcanzados += 1;
                        }
                    }

                    if (cochePhotonDelLanzador.soyJugador)
                    {
                        if (tipo == Powerup.TipoPowerup.bazokaPlatano || platanoDePlatanoBazooka)
                        {
                            GameManager.instance.misionHeDañadoConBazokaPlatano = true;
                        }
                    }

                    if (!esDeMonoLanzaplatanos)
                    {
                        // Credits the launcher's aim with the hit position, the radio event from
                        // EncontrarEventoRadio and the nick of the pilot that owns the hit
                        // collider's root PhotonView.
                        colisionesCocheDelLanzador.ActualizarBuffPorPunteria(other.transform.position, true,
                            EncontrarEventoRadio(),
                            colisionesCocheDelLanzador.m_cochePhoton.soyJugador,
                            PartidaSync.instance
                                .DameNickPiloto(other.transform.root.GetComponent<PhotonView>().viewID));
                    }
                    
                    StartCoroutine(EsperarBuffer(other));
                }
            }

            // Set whether or not the hit was counted, so non-repeating kinds ignore later
            // triggers.
            yaLeDiAAlguien = true;

            // hieloPocionmaxi freezes the ghost and counts it, but the object is not destroyed
            // here, so it can freeze more cars.
            if (tipo == Powerup.TipoPowerup.hieloPocionmaxi)
            {
                CongelarPlayerFantasma(other.transform.root);
                GameManager.instance.misionContadorCongelados += 1;
            }
            else if (Powerup.PowerupDelTipoHielo(tipo) || tipo == Powerup.TipoPowerup.martilloHielo || tipo == Powerup.TipoPowerup.bazokaHielo)
            {
                CongelarPlayerFantasma(other.transform.root);

                // The three plain ice kinds remove their parent directly, without the disappear
                // effect; the other ice kinds go through DestruirNow. In both cases the freeze
                // counter rises whoever launched it.
                if (tipo == Powerup.TipoPowerup.hielo  || tipo == Powerup.TipoPowerup.hieloBrirero || tipo == Powerup.TipoPowerup.hieloEscudo)
                {
                    Destroy(transform.parent.gameObject);
                }
                else
                {
                    DestruirNow();
                }

                GameManager.instance.misionContadorCongelados += 1;
            }

            // Kinds that are not gallina, martillo, bazoka or hielo are consumed by a ghost hit.
            if (!Powerup.PowerupDelTipoGallina(tipo) && !Powerup.PowerupDelTipoMartillo(tipo) && !Powerup.PowerupDelTipoBazoka(tipo) && !Powerup.PowerupDelTipoHielo(tipo))
                DestruirNow();

            return;
        }

        ColisionesCoche colisionesCocheDelObjetivo = other.transform.root.GetComponent<ColisionesCoche>();

        // gestionamos para evitar ping pong en el martillo
        if (Powerup.PowerupDelTipoMartillo(tipo))
        {
            if(othersDadosYaCampana.Contains(other))
                return;

            StartCoroutine(EsperarBuffer(other));
        }

        // No effect on an object without ColisionesCoche, on the launcher itself, on a car in
        // respawn, invencible, amartillado or congelado state, or when its AI controller reports
        // the race has ended. This early return also skips the destruction at the end of the
        // method.
        if (colisionesCocheDelObjetivo == null || 
            colisionesCocheDelObjetivo == colisionesCocheDelLanzador || 
            colisionesCocheDelObjetivo.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.respawn || 
            colisionesCocheDelObjetivo.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.invencible ||
            colisionesCocheDelObjetivo.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.amartillado || 
            colisionesCocheDelObjetivo.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.congelado || 
            colisionesCocheDelObjetivo.m_carControllerAI.GetEndRace())
            return;
        else
        {
            if (idPhotonLanzador != -20 && cochePhotonDelLanzador.soyJugador) // estamos autorizados a calcular las misiones y gstion de efectos del powerup sobre otros coches correspondientes a la persona que lo lanza
            {
                // Martillo hits also vibrate the local player's controller. The ice counter is
                // reached only by kinds not caught by the martillo or gallina checks before it.
                if (Powerup.PowerupDelTipoMartillo(tipo))
                {
                    GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.pegarConElMartillo); // en los powerups de hielo no hay vibracion
                    GameManager.instance.misionContadorchafadosPorMartillo += 1;
                    GameManager.instance.misionContadorPowerupsUsados += 1;
                }
                else if (Powerup.PowerupDelTipoGallina(tipo))
                {
                    GameManager.instance.misionContadorChafadosPorGallina += 1;

                    if (tipo == Powerup.TipoPowerup.gallinaBrirero)
                        GameManager.instance.misionExitoConGallinaRoja = true;

                }
                else if (Powerup.PowerupDelTipoHielo(tipo) || tipo == Powerup.TipoPowerup.martilloHielo || tipo == Powerup.TipoPowerup.bazokaHielo)
                {
                    GameManager.instance.misionContadorCongelados += 1;
                }
                else if (Powerup.PowerupDelTipoPlatano(tipo))
                {
                    GameManager.instance.misionContadorPlatanosExitosos += 1;
                }
                else if (Powerup.PowerupDelTipoPocionMini(tipo))
                {
                    GameManager.instance.misionContadorJugadoresEnpequeñecidos += 1;
                }

                // Bazoka is counted outside the chain, so it can be added together with one of the
                // categories above.
                if (Powerup.PowerupDelTipoBazoka(tipo))
                {
                    GameManager.instance.misionContadorMisilesAlcanzados += 1;
                }
            }

            if (cochePhotonDelLanzador && cochePhotonDelLanzador.soyJugador)
            {
                if (tipo == Powerup.TipoPowerup.bazokaPlatano || platanoDePlatanoBazooka)
                {
                    GameManager.instance.misionHeDañadoConBazokaPlatano = true;
                }
            }

            // Bazoka kinds never credit the launcher's aim here, whereas the ghost path does
            // credit them.
            if (colisionesCocheDelLanzador != null && !esDeMonoLanzaplatanos && 
                (!Powerup.PowerupDelTipoBazoka(tipo)))
            {
                colisionesCocheDelLanzador.ActualizarBuffPorPunteria(other.transform.position, true, 
                    EncontrarEventoRadio(), 
                    colisionesCocheDelLanzador.m_cochePhoton.soyJugador, 
                    PartidaSync.instance.DameNickPiloto(other.transform.root.GetComponent<PhotonView>().viewID));
            }

            // hieloPocionmaxi never sets this flag, so it can keep affecting further cars.
            if (tipo != Powerup.TipoPowerup.hieloPocionmaxi)
                yaLeDiAAlguien = true;

            // The target gets its own buff call with a zero position, false, Ninguno and no nick.
            if(!esDeMonoLanzaplatanos)
                colisionesCocheDelObjetivo.ActualizarBuffPorPunteria(Vector3.zero, false, 
                    RadioManager.EventoRadio.Ninguno, false, null);
            // Congelar runs before SufrirImpactoPowerup, so the ice block is already attached when
            // the target processes the impact.
            if (Powerup.PowerupDelTipoHielo(tipo) || tipo == Powerup.TipoPowerup.martilloHielo || tipo == Powerup.TipoPowerup.bazokaHielo)
                Congelar(colisionesCocheDelObjetivo, other);

            // The launcher's transform is passed when known; otherwise SufrirImpactoPowerup
            // receives null.
            Transform tLanzador = null;

            if (cochePhotonDelLanzador)
                tLanzador = cochePhotonDelLanzador.transform;

            colisionesCocheDelObjetivo.SufrirImpactoPowerup(tipo, transform,!esDeMonoLanzaplatanos,tLanzador, soyDeEfectoEspecialDeCircuito);
            // Plain ice kinds remove their parent right after the impact, without the disappear
            // effect.
            if (tipo == Powerup.TipoPowerup.hielo  || tipo == Powerup.TipoPowerup.hieloBrirero || tipo == Powerup.TipoPowerup.hieloEscudo)
            {
                Destroy(transform.parent.gameObject);
            }
        }

        // After a successful hit, every kind except gallina, martillo, bazoka, hielo and the three
        // listed platano variants is destroyed.
        if (!Powerup.PowerupDelTipoGallina(tipo) && !Powerup.PowerupDelTipoMartillo(tipo) && !Powerup.PowerupDelTipoBazoka(tipo) && !Powerup.PowerupDelTipoHielo(tipo) && tipo != Powerup.TipoPowerup.platanoEscudo && tipo != Powerup.TipoPowerup.platanoMartillo && tipo != Powerup.TipoPowerup.platanoHielo)
            DestruirNow();

    }

    /// <summary>
    /// Handles one collider entering the trigger. It ignores the hit when the launcher id cannot be
    /// resolved or the collider is a collision detector, fills in missing launcher references, and
    /// runs the per-type switch. When the switch breaks instead of returning, car-layer colliders
    /// get the shared car handling at the end.
    /// </summary>
    public void EventoTriggerDelPadre(Collider other)
    {
	    PhotonView photonQueMeHaLanzado = PartidaSync.instance.DameCochePhotonView(idPhotonLanzador);

        // The Unity bool conversion treats a missing or destroyed view as false, so the hit is
        // dropped unless the id is -20.
        if (idPhotonLanzador != -20 && photonQueMeHaLanzado == false)
            return;

        if ( other.gameObject.CompareTag(detectorColisiones) ) 
            return;

        if (colisionesCocheDelLanzador == null && idPhotonLanzador != -20 && photonQueMeHaLanzado != null)
        {
            colisionesCocheDelLanzador = photonQueMeHaLanzado.GetComponent<ColisionesCoche>();
        }

        if (cochePhotonDelLanzador == null && idPhotonLanzador != -20 && photonQueMeHaLanzado != null)
        {
            cochePhotonDelLanzador = photonQueMeHaLanzado.GetComponent<CochePhoton>();
        }

        // Each branch either returns after a non-car effect, or breaks so the car handling below
        // can run for car-layer colliders.
        switch (tipo)
        {
            case Powerup.TipoPowerup.gallina:
            case Powerup.TipoPowerup.gallinaBrirero:
            case Powerup.TipoPowerup.gallinaPlatano:
            case Powerup.TipoPowerup.gallinaPocionmini:
            case Powerup.TipoPowerup.gallinaPocionmaxi:
            case Powerup.TipoPowerup.gallinaMartillo:
            case Powerup.TipoPowerup.gallinaBazoka:
            case Powerup.TipoPowerup.gallinaHielo:
                if (m_Animator != null && tipo != Powerup.TipoPowerup.gallinaMartillo)
                {
                    // Only colliders on layer 9 whose root view is not the launcher's make the
                    // gallina play Aplasta, and not while its current state on layer 0 is tagged
                    // Derrapando.
                    if (other.gameObject.layer == 9 && other.transform.root.GetComponent<PhotonView>().viewID != idPhotonLanzador) // solo le daremos la gestión de animacion a los colisiones del coche con los que no choque el mismo (coche de origen)
                    {
                        if (!m_Animator.GetCurrentAnimatorStateInfo(0).IsTag("Derrapando"))
                        {
                            m_Animator.SetTrigger("Aplasta");
                        }
                    }
                }

                // A martillo striking a gallina takes it over: the martillo's owner becomes the
                // launcher, the gallina is turned away from the hammer, and the method always
                // returns, so this collider never gets car effects.
                if (other.CompareTag(colliderTriggerMartilloSt)) // la calcularemos igualmente en los impactos del martillo, pues la gallina reaccionara aunque no le hagas efecto al jugador
                {
                    if (cochePhotonDelLanzador != null || idPhotonLanzador == -20)
                    {
                        ColliderAtaquePowerup contraataque = other.GetComponent<ColliderAtaquePowerup>();

                        // gestiono ataques de los antiguos powerup
                        if(contraataque == null && other.tag == "ColliderTriggerMartillo")
                        {
                            // When the tagged collider has no ColliderAtaquePowerup itself, the
                            // component is looked up three parents above it.
                            contraataque = other.transform.parent.parent.parent.GetComponent<ColliderAtaquePowerup>();
                        }

                        if (contraataque == null)
                            return;

                        idPhotonLanzador = contraataque.idPhotonLanzador;

                        CochePhoton miCochePhoton = PartidaSync.instance.DameCochePhotonView(idPhotonLanzador).GetComponent<CochePhoton>();

                        // The new direction points from the hammer to the gallina. For example, a
                        // gallina at (0,0,5) hit by a hammer at (0,0,3) gets (0,0,2), pushing it
                        // along +Z. The new launcher's chassis collider is passed along with it.
                        transform.parent.GetComponent<GallinaLoca>().CambiarDireccion(transform.position - other.transform.position, miCochePhoton.colliderDelChasis);

                        ColisionesCoche miCochePlayer = miCochePhoton.GetComponent<ColisionesCoche>();

                        if (miCochePlayer && miCochePlayer.configKart.soyJugador)
                        {
                            GameManager.instance.misionExitoRebotandoGallinaConMartillo = true;
                        }

                        // From now on, hits by this gallina credit and exclude the martillo's
                        // owner instead of the original launcher.
                        cochePhotonDelLanzador = miCochePhoton;
                        colisionesCocheDelLanzador = miCochePlayer;


                    }
                    return;
                }
                break;
            case Powerup.TipoPowerup.martillo:
                // A pollo-tagged object either has PunchColisiones and is told to hide, or has an
                // at-at_caminar child whose AtAt breaks. The mission flag is set only when this
                // object's root car is the player's.
                if (other.CompareTag(polloSt)) // pollo destruible
                {
                    PunchColisiones miPollo = other.GetComponent<PunchColisiones>();
                    if (miPollo)
                    {
                        miPollo.AvisarParaEsconderse();
                    }
                    else
                    {
                        Transform tDireccion = other.transform.Find("at-at_caminar");
                        if (tDireccion)
                        {
                            tDireccion.GetComponent<AtAt>().Romperse();

                            ColisionesCoche miColisionCoche = transform.root.GetComponent<ColisionesCoche>();
                            if (miColisionCoche && miColisionCoche.configKart.soyJugador)
                            {
                                GameManager.instance.misionHeRotoATAT = true;
                            }
                        }
                    }
                    return;
                }

                // A plain martillo can grab a power-up only when the launcher has no level-2
                // power-up and the current race allows no fusions. The index is
                // numeroActualDeCarrera - 1, so race 1 reads entry 0.
                if (other.CompareTag(powerupST) && !cochePhotonDelLanzador.tienePowerUpNivel2 &&
                    !Config.carreraConFusiones[Config.numeroActualDeCarrera - 1])
                {
                    Powerup currentPowerup = other.GetComponent<Powerup>();

                    if (currentPowerup == null)
                        return;

                    // An AI launcher always sends the power-up to its right remote hand.
                    if (colisionesCocheDelLanzador.bEsUnCocheDeLaIA) // Es un coche de la IA
                    {
                        currentPowerup.cocheTarget = colisionesCocheDelLanzador.m_cochePhoton;

                        currentPowerup.IrAMano(colisionesCocheDelLanzador.m_cochePhoton, MovimientoManos.ManoQueAgarraPowerup.derecha, 
                            colisionesCocheDelLanzador.configKart.piloto.tManoRemotaDcha, true);
                    }
                    else // es un coche del jugador
                    {
                        Transform tMano;

                        // if hay fusion posible en añadirpowerup (order)...
                        if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno && 
				            !Progreso.PlayerProgreso.instance.TengoDesbloqueadaLaFusionDeEStePowerup(
					            Powerup.SaberLaFusionQueDa(GameManager.instance.movimientoManos.PowerupActualEnMano,
						            currentPowerup.tipoPowerup)))
		                {
			                return;
		                }
                            
                        // The power-up flies to the bone of whichever hand is currently holding.
                        if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
                        {
                            tMano = GameManager.instance.configKartJugador.piloto.tHuesoManoDcha;
                        }
                        else
                        {
                            tMano = GameManager.instance.configKartJugador.piloto.tHuesoManoIzda;
                        }
                        
                        currentPowerup.cocheTarget = GameManager.instance.miCochePhoton;

                        currentPowerup.IrAMano(GameManager.instance.configKartJugador.miColisionesCoche.m_cochePhoton, GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup, tMano, true);
                    }
                }
                else if (other.CompareTag(objetoDinamicoSt))
                {
                    // Pushes the object with an impulse of 5000 along the unit direction from the
                    // hammer to the object. For example, a hammer at (0,0,0) and an object at
                    // (3,0,4) give (0.6,0,0.8), which becomes a force of (3000,0,4000). The
                    // Rigidbody is searched on the object and its children first, then on its
                    // parent.
                    Rigidbody rb = other.GetComponentInChildren<Rigidbody>();
                    if (rb)
                        rb.AddForce((other.transform.position - transform.position).normalized * 5000f, ForceMode.Impulse);
                    else
                    {
                        rb = other.transform.parent.GetComponent<Rigidbody>();
                        if (rb)
                            rb.AddForce((other.transform.position - transform.position).normalized * 5000f, ForceMode.Impulse);
                    }
                }
                else if(other.CompareTag(ObstacleSt))
                {
                    // A ChocolateMano obstacle makes the EsqueletoLenteja two parents up hide and
                    // returns; a Bumerongo breaks, receiving this transform, and the flow falls
                    // through to the car handling.
                    ChocolateMano miChoco = other.GetComponent<ChocolateMano>();
                    if (miChoco)
                    {
                        miChoco.transform.parent.parent.GetComponent<EsqueletoLenteja>().HacerloEsconder();
                        return;
                    }

                    Bumerongo miBumerongo = other.GetComponent<Bumerongo>();

                    if (miBumerongo)
                    {
                        miBumerongo.Romperme(transform);
                    }

                }
                break;
            // These martillo variants only handle pollo objects specially; anything else goes to
            // the car handling.
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
                if (other.CompareTag(polloSt)) // pollo destruible
                {
                    Transform tDireccion = other.transform.Find("at-at_caminar");
                    if (tDireccion)
                    {
                        tDireccion.GetComponent<AtAt>().Romperse();

                        ColisionesCoche miColisionCoche = transform.root.GetComponent<ColisionesCoche>();
                        if (miColisionCoche && miColisionCoche.configKart.soyJugador)
                        {
                            GameManager.instance.misionHeRotoATAT = true;
                        }
                    }
                    return;
                }
                break;
           case Powerup.TipoPowerup.martilloBazoka:

                // Any collider whose root is on the car layer, other than this object's own root,
                // gets AplicarSoyLaBomba with the launcher's transform. There is no return, so the
                // car handling below also runs.
                if (other.transform.root.gameObject.layer == GameManager.instance.numLayerCoche && other.transform.root != transform.root)
                {
                    ColisionesCoche miCC = other.transform.root.GetComponent<ColisionesCoche>();

                    if (miCC)
                    {
                        miCC.AplicarSoyLaBomba(cochePhotonDelLanzador.transform);
                    }
                }
                else if (other.CompareTag(polloSt)) // pollo destruible
                {
                    Transform tDireccion = other.transform.Find("at-at_caminar");
                    if (tDireccion)
                    {
                        tDireccion.GetComponent<AtAt>().Romperse();

                        ColisionesCoche miColisionCoche = transform.root.GetComponent<ColisionesCoche>();
                        if (miColisionCoche && miColisionCoche.configKart.soyJugador)
                        {
                            GameManager.instance.misionHeRotoATAT = true;
                        }
                    }
                    return;
                }
                break;
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
                // A missile struck by a martillo is aimed back at its current launcher, and the
                // martillo's owner then becomes the launcher. The target must be set before
                // cochePhotonDelLanzador is replaced.
                if (other.CompareTag(colliderTriggerMartilloSt))
                {
                    if (cochePhotonDelLanzador != null)
                    {
                        GetComponent<AimMisiles>().target = cochePhotonDelLanzador.transform;

                        idPhotonLanzador = other.transform.parent.parent.parent.GetComponent<ColliderAtaquePowerup>()
                            .idPhotonLanzador;

                        PhotonView mijajajajaCochePhotonView = PartidaSync.instance.DameCochePhotonView(idPhotonLanzador);
                        cochePhotonDelLanzador = mijajajajaCochePhotonView.GetComponent<CochePhoton>();

                        // The incoming-missile alert is turned off when the new launcher is the
                        // local player.
                        if (mijajajajaCochePhotonView != null && cochePhotonDelLanzador.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.jugador)
                        {
                            GameManager.instance.indicadores.MostrarAlertaMisiles(false);
                        }
                    }
                    return;
                }
                // bazokaHielo explodes and destroys the missile regardless of what Explotar
                // returns. Other kinds stop here when Explotar returns false. On success,
                // yaLeDiAAlguien is set and the car handling below runs.
                if (other.gameObject.layer == GameManager.instance.numLayerCoche)
                {
                    if (tipo == Powerup.TipoPowerup.bazokaHielo)
                    {
                        GetComponent<AimMisiles>().Explotar(other.gameObject);
                        GetComponent<AimMisiles>().DestruirMisil();
                    }
                    else if (!GetComponent<AimMisiles>().Explotar(other.gameObject))
                        return;


                    yaLeDiAAlguien = true;
                }
                else if (other.CompareTag(polloSt))
                {
                    Transform tDireccion = other.transform.Find("at-at_caminar");
                    if (tDireccion)
                    {
                        tDireccion.GetComponent<AtAt>().Romperse();

                        if (colisionesCocheDelLanzador.configKart.soyJugador)
                            GameManager.instance.misionHeRotoATAT = true;
                    }
                    return;
                }
                else if (other.CompareTag(zepelinSt))
                {
                    // The zepelin root is two parents above the hit collider. It breaks at the
                    // point of that collider closest to the missile, and the missile explodes
                    // without a target.
                    Transform tRootZeppeling = other.transform.parent.parent;

                    if (tRootZeppeling)
                    {
                        Vector3 puntoMasCercanto = other.ClosestPoint(transform.position);

                        tRootZeppeling.GetComponent<Zepelin>().Romperse(puntoMasCercanto);

                        if (colisionesCocheDelLanzador)
                        {
                            if (colisionesCocheDelLanzador.configKart.soyJugador)
                            {
                                GameManager.instance.misionHeRotoZepelin = true;
                            }
                        }

                        GetComponent<AimMisiles>().Explotar();
                    }
                    return;
                }
                else if (other.gameObject.layer == GameManager.instance.numLayerColliderFantasmaOnline)
                {
                    // On a ghost collider, bazokaHielo skips Explotar through short-circuit
                    // evaluation; other kinds need Explotar to return true before the flag is set
                    // and the sound plays.
                    if (tipo != Powerup.TipoPowerup.bazokaHielo && !GetComponent<AimMisiles>().Explotar(other.gameObject))
                        return;

                    yaLeDiAAlguien = true;

                    string miSonido;
                    if (ManagerSonidos.instance.randomSonido == -1)
                    {
                        // Same naming as the martillo loop: a random suffix 01 to 03, or the index
                        // forced by randomSonido.
                        miSonido = "ExplosionMisil0" + UnityEngine.Random.Range(1, 4);
                    }
                    else
                    {
                        miSonido = "ExplosionMisil0" + ManagerSonidos.instance.randomSonido;
                    }
                    AudioSource miAudioSource = ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(
                        miSonido,
                        transform.position, 1, 0, false, false);

                    if (miAudioSource)
                    {
                        // Explosion audio is heard at full volume up to 50 units and fades
                        // linearly to silence at 150, with no Doppler shift and a 180° spread.
                        miAudioSource.dopplerLevel = 0f;
                        miAudioSource.spread = 180f;
                        miAudioSource.rolloffMode = AudioRolloffMode.Linear;
                        miAudioSource.minDistance = 50f;
                        miAudioSource.maxDistance = 150f;
                    }
                }
                else if (!other.isTrigger) // Explotar con la bazoka
                {
                    string miSonido;
                    if (ManagerSonidos.instance.randomSonido == -1)
                    {
                        miSonido = "ExplosionMisil0" + UnityEngine.Random.Range(1, 4);
                    }
                    else
                    {
                        miSonido = "ExplosionMisil0" + ManagerSonidos.instance.randomSonido;
                    }
                    AudioSource miAudioSource = ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(
                        miSonido,
                        transform.position, 1, 0, false, false);

                    if (miAudioSource)
                    {
                        miAudioSource.dopplerLevel = 0f;
                        miAudioSource.spread = 180f;
                        miAudioSource.rolloffMode = AudioRolloffMode.Linear;
                        miAudioSource.minDistance = 50f;
                        miAudioSource.maxDistance = 150f;
                    }

                    GetComponent<AimMisiles>().Explotar(other.gameObject);
                }
                break;
            // Same flow as the other bazokas, but martillo strikes are not redirected, and
            // missiles explode on the ground layer instead of on any non-trigger collider.
            case Powerup.TipoPowerup.bazokaEscudo:
                if (other.gameObject.layer == GameManager.instance.numLayerCoche)
                {
                    if (!GetComponent<AimMisiles>().Explotar(other.gameObject))
                        return;

                    yaLeDiAAlguien = true;
                }
                else if (other.CompareTag(polloSt))
                {
                    Transform tDireccion = other.transform.Find("at-at_caminar");
                    if (tDireccion)
                    {
                        tDireccion.GetComponent<AtAt>().Romperse();

                        if (colisionesCocheDelLanzador.configKart.soyJugador)
                            GameManager.instance.misionHeRotoATAT = true;
                    }
                    return;
                }
                else if (other.CompareTag(zepelinSt))
                {
                    Transform tRootZeppeling = other.transform.parent.parent;

                    if (tRootZeppeling)
                    {
                        Vector3 puntoMasCercanto = other.ClosestPoint(transform.position);

                        tRootZeppeling.GetComponent<Zepelin>().Romperse(puntoMasCercanto);

                        if (colisionesCocheDelLanzador)
                        {
                            if (colisionesCocheDelLanzador.configKart.soyJugador)
                            {
                                GameManager.instance.misionHeRotoZepelin = true;
                            }
                        }

                        GetComponent<AimMisiles>().Explotar();
                    }
                    return;
                }
                else if (other.gameObject.layer == GameManager.instance.numLayerColliderFantasmaOnline)
                {
                    if (!GetComponent<AimMisiles>().Explotar(other.gameObject))
                        return;

                    yaLeDiAAlguien = true;

                    string miSonido;
                    if (ManagerSonidos.instance.randomSonido == -1)
                    {
                        miSonido = "ExplosionMisil0" + UnityEngine.Random.Range(1, 4);
                    }
                    else
                    {
                        miSonido = "ExplosionMisil0" + ManagerSonidos.instance.randomSonido;
                    }
                    AudioSource miAudioSource = ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(
                        miSonido,
                        transform.position, 1, 0, false, false);

                    if (miAudioSource)
                    {
                        miAudioSource.dopplerLevel = 0f;
                        miAudioSource.spread = 180f;
                        miAudioSource.rolloffMode = AudioRolloffMode.Linear;
                        miAudioSource.minDistance = 50f;
                        miAudioSource.maxDistance = 150f;
                    }
                }
                else if (other.gameObject.layer == GameManager.instance.numLayerSuelo) // Explotar con la bazoka
                {
                    string miSonido;
                    if (ManagerSonidos.instance.randomSonido == -1)
                    {
                        miSonido = "ExplosionMisil0" + UnityEngine.Random.Range(1, 4);
                    }
                    else
                    {
                        miSonido = "ExplosionMisil0" + ManagerSonidos.instance.randomSonido;
                    }
                    AudioSource miAudioSource = ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(
                        miSonido,
                        transform.position, 1, 0, false, false);

                    if (miAudioSource)
                    {
                        miAudioSource.dopplerLevel = 0f;
                        miAudioSource.spread = 180f;
                        miAudioSource.rolloffMode = AudioRolloffMode.Linear;
                        miAudioSource.minDistance = 50f;
                        miAudioSource.maxDistance = 150f;
                    }

                    GetComponent<AimMisiles>().Explotar(other.gameObject);
                }
                break;

        }

        // gestionar los efectos del powerup sobre los coches que entran en colision con el powerup!!
        if (other.gameObject.layer == GameManager.instance.numLayerCoche || other.gameObject.layer == GameManager.instance.numLayerColliderFantasmaOnline)
        {
            // The launcher's own car is never affected; the state checks here run before
            // HacerEfectoSobreColisionesCoches repeats similar checks on ColisionesCoche.
            CochePhoton cp = other.transform.root.GetComponent<CochePhoton>();

            if (cp == cochePhotonDelLanzador)
                return;

            if (cp == null || cp.estadoCocheActual == ColisionesCoche.EstadoVehiculo.amartillado || cp.estadoCocheActual == ColisionesCoche.EstadoVehiculo.invencible ||
                cp.estadoCocheActual == ColisionesCoche.EstadoVehiculo.congelado || cp.estadoCocheActual == ColisionesCoche.EstadoVehiculo.respawn)
                return;
            else
            {
                // The effect is applied locally first. The check is sent to PartidaSync with both
                // view ids and the kind as an int, only when the launcher is known.
                HacerEfectoSobreColisionesCoches(cp.tipoDeCocheOnline, other);

                if (cochePhotonDelLanzador)
                    PartidaSync.instance.EnviarComprobarAfectarPowerup(cochePhotonDelLanzador.photonView.viewID, cp.photonView.viewID, (int)tipo);
            }
        }
    }

    /// <summary>
    /// Unity calls this for each collider entering the trigger. Platano-tagged colliders are
    /// ignored, and repeat hits are filtered before the work is handed to EventoTriggerDelPadre.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag(stPlatano))
        {
            return;
        }

        // After the first hit only gallina and martillo kinds and hieloPocionmaxi keep reacting;
        // all other kinds ignore further colliders.
        if (yaLeDiAAlguien && !Powerup.PowerupDelTipoGallina(tipo) && !Powerup.PowerupDelTipoMartillo(tipo) &&
            tipo != Powerup.TipoPowerup.hieloPocionmaxi)
        {
            return;
        }

        if (tipo == Powerup.TipoPowerup.hieloPocionmaxi)
        {
            // Cars entering hieloPocionmaxi are excluded from its two collision colliders, so they
            // pass through physically while still being frozen by the trigger logic.
            if (other.gameObject.layer == GameManager.instance.numLayerCoche || other.gameObject.layer == GameManager.instance.numLayerCarBodies)
            {
                Physics.IgnoreCollision(colliderColision1, other);

                if (colliderColision2)
                    Physics.IgnoreCollision(colliderColision2, other);
            }
        }


        EventoTriggerDelPadre(other);

    }

}
