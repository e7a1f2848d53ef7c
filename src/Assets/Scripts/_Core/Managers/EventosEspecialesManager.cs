using UnityEngine;
using System.Collections.Generic;

//Clase para guardar un "Evento Especial": 
//cuando un coche no local realiza una acción que hay que mostrar en todos los clientes.
//cuando se mete en la cola de esta clase, hay un update que gestiona una serie de acciones. 
//Gestionar lo meto aquí para no sobrecargar las clases propias del juego.
public class EventosEspecialesManager : MonoBehaviour
{
    /// <summary>
    /// One queued event. It is a value type, so the queue holds copies. Which fields matter depends
    /// on tipo and tipoDeCocheOnlineLanzador.
    /// </summary>
    public struct EventoEspecial
    {
        public TipoEvento tipo;
        public Powerup.TipoPowerup tipoPowerup;

        //idphoton del coche que realiza el evento. Se utiliza para saber que cocheView es en cada cliente y con eso materializar el evento lanzado por otro cliente.
        public int idPhotonPilotoCocheLanzador;
        public int idPhotonCocheLanzador;
        ////Para eventos que necesiten target, reutilizo el idPhotonCoche.
        public int idPhotonObjetivo;
        public Vector3 vectorFuerza;
        public Vector3 posicionLanzamiento;
        public Quaternion rotacionLanzamiento;
        public Collider colliderDelChasisCocheLanzador;        
        public Vector3 velocityRigidBodyCocheLanzador;
        public CochePhoton.TipoDeCocheOnline tipoDeCocheOnlineLanzador;
        public MovimientoManos.ManoQueAgarraPowerup manoQueAgarraPowerup;
        public ConfiguracionKart configKartLanzador;

        public CochePhoton.TipoEventoMartillo tipoEventoMartillo;


    }

    public enum TipoEvento
    {
        bichoRaro,
        powerupLanzar,
        powerupMartillo,
        powerupMisil,
        powerupMonoNube,
        soyLaBomba
    }

    public static EventosEspecialesManager instance;
    List<EventoEspecial> eventosEspeciales = new List<EventoEspecial>();

    //Prefabs
    string misilSt = "Misil";
    string misilPlatanoSt = "MisilPlatano";
    string monoPlatanoEscudoSt = "MonoPlatanoEscudo";
    string monoMartilloEscudoSt = "MonoMartilloEscudo";
    string monoHieloEscudoSt = "MonoHieloEscudo";
    string monoPlatilloEscudoSt = "MonoPlatilloEscudo";
    string monoPlatilloEscudoConPhotonSt = "MonoPlatilloEscudoConPhoton";
    string MonoNubeSaleDeManoSt = "MonoNubeSaleDeMano";
    string BombaSoyLaBombaSt = "BombaSoyLaBomba";
    string martilloSt = "martillo";
    string gallinaSt = "gallina";

	private void Awake ()
	{
        //Guardo la instancia del manager y me aseguro que solo hay uno, y que está en todas las escenas.
        transform.SetParent(null);

        // A second instance destroys its own GameObject and returns before DontDestroyOnLoad, so
        // only the first survives scene loads.
        if (instance == null)
		{
			//If not, set instance to this
			instance = this;
		}
		//If instance already exists and it's not this:
		else if (instance != this)
		{
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
			Destroy(gameObject);
			return;
		}

		
		//Sets this to not be destroyed when reloading scene.
		DontDestroyOnLoad(gameObject);
	}

    /// <summary>
    /// Events are appended in arrival order and taken one at a time from the front in Update.
    /// </summary>
    public void NuevoEvento(EventoEspecial evento)
    {
        eventosEspeciales.Add(evento);
    }
	const int framesQueMeSalto = 0;
	int frameActual = 0;
	// Update is called once per frame
	void Update () {
		// frameActual counts skipped frames, so an event is handled once every framesQueMeSalto +
		// 1 frames.
		if (frameActual < framesQueMeSalto) {
			frameActual++;
			return;
		}
		frameActual = 0;
        if (eventosEspeciales.Count < 1)
            return;

        // The event leaves the queue before the checks below, so one rejected by them is dropped,
        // not retried.
        EventoEspecial eventoActual = eventosEspeciales[0];
        eventosEspeciales.RemoveAt(0);

        // In an online race, a client that is neither master nor has a car assigned discards
        // events.
        if(!GameManager.instance.tengoCocheAsignado && Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && !PhotonNetwork.isMasterClient)
            return;

        if (!GameManager.instance.movimientoManos)
            return;

        switch(eventoActual.tipo)
        {
            case TipoEvento.bichoRaro:
                GameManager.instance.trampasPistasActual.SacaSiguienteBichoRaro();
                break;
            case TipoEvento.powerupMisil:
                ProcesarEventoTipoMisil(eventoActual);
                break;
            case TipoEvento.powerupMonoNube:
                ProcesarEventoTipoMonoNube(eventoActual);
                break;
            case TipoEvento.soyLaBomba:
                ProcesarEventoTipoSoyLaBomba(eventoActual);
                break;
            case TipoEvento.powerupMartillo:
                ProcesarEventoTipoMartillo(eventoActual);
                break;
            case TipoEvento.powerupLanzar:
                ProcesarEventoTipoLanzar(eventoActual);
                break;
            default:
                break;

        }
    }

    //Por si hace falta implementarlo en algún otro prefab.
    void ProcesarEventoTipoMisil(EventoEspecial evento)
    {
        GameObject g;
        //Si es el platanAzo...
        if (evento.tipoPowerup == Powerup.TipoPowerup.bazokaPlatano)
            g = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, misilPlatanoSt);
        else
            g = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, misilSt);

        g.transform.position = evento.posicionLanzamiento;
        g.transform.rotation = evento.rotacionLanzamiento;
        AimMisiles aim = g.GetComponent<AimMisiles>();
        ColliderAtaquePowerup ataque = g.GetComponent<ColliderAtaquePowerup>();
        ataque.idPhotonLanzador = evento.idPhotonCocheLanzador;

        aim.miTipoActual = evento.tipoPowerup;

        

        // idPhotonObjetivo is read as a code: -10 aims at the zepelin, -1 leaves no target, -11
        // sets haciaAdelanteIA, and anything else is a car's Photon id. An id that finds no view
        // also leaves the missile without a target.
        if (evento.idPhotonObjetivo == -10)
        {
            aim.target = GameManager.instance.zepelin;
        }
        else if (evento.idPhotonObjetivo != -1)
        {
            if(evento.idPhotonObjetivo == -11)
            {
                aim.haciaAdelanteIA = true;
            }
            else
            {
                PhotonView cocheView = PartidaSync.instance.DameCochePhotonView(evento.idPhotonObjetivo);
                if (cocheView != null)
                {
                    aim.target = cocheView.transform;

                }
            }
        }

    }
    void ProcesarEventoTipoMonoNube(EventoEspecial evento)
    {
        // Power-up types not matched below spawn the banana shield monkey.
        string sIntanciar = monoPlatanoEscudoSt;
        //Otra es cualquier tipo escudo...
        if (evento.tipoPowerup == Powerup.TipoPowerup.platanoEscudo)
        {
            sIntanciar = monoPlatanoEscudoSt;
        }
        else if (evento.tipoPowerup == Powerup.TipoPowerup.platanoHielo || evento.tipoPowerup == Powerup.TipoPowerup.hielo)
        {
            sIntanciar = monoHieloEscudoSt;

        }        
        else if (evento.tipoPowerup == Powerup.TipoPowerup.platanoMartillo || evento.tipoPowerup == Powerup.TipoPowerup.martillo)
        {
            sIntanciar = monoMartilloEscudoSt;
        }
        else if (evento.tipoPowerup == Powerup.TipoPowerup.escudoBrireroPocionmini)
        {
            sIntanciar = monoPlatilloEscudoConPhotonSt;
        }
        else if(evento.tipoPowerup == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
        {
            sIntanciar = monoPlatilloEscudoSt;

        }


        // This type ignores sIntanciar and the event's target. The monkey follows the launcher's
        // own car, and any monkey that car already has is destroyed first, so a car keeps at most
        // one.
        if (evento.tipoPowerup == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
        {

            //Para cuando lanza el ferrari con escudo, el implemento es el mismo que para los como mono, pero en lugar de "iniciar" con un target...
            //El target ya lo tengo porque es el propio coche de quien lanza el ataque.
            //Además, cuando sacaba el mono desde un plataforma, había que destruir primero el mono que tenía...
            //De todas formas, en el escudo tiene un "destruyeteenXtiempo" para cuando se cambia entre escudo de platano y escudo de platillo vuelto por brirero.

            CochePhoton cochePhoton = PartidaSync.instance.DameCochePhotonView(evento.idPhotonCocheLanzador).GetComponent<CochePhoton>();
            
            if (cochePhoton.mono)
            {
                Destroy(cochePhoton.mono.gameObject);
            }

            GameObject g = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, "MonoPlatilloEscudo");
            // Spawned 20 units above the launcher's car.
            g.transform.position = cochePhoton.transform.position + Vector3.up * 20;
            g.transform.rotation = Quaternion.identity;
            MonoLanzadorPlatanos mlp = g.GetComponent<MonoLanzadorPlatanos>();

            mlp.target = cochePhoton.transform;
            mlp.tipo = Powerup.TipoPowerup.escudoPocionMaxiPocionMini;
            mlp.idLanzador = evento.idPhotonCocheLanzador;
            cochePhoton.mono = mlp;

            mlp.colisionesCocheLanzador = null;
            mlp.cocheLanzador = cochePhoton.transform;
            return;
        }


        GameObject g1 = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, sIntanciar);
        g1.transform.position = evento.posicionLanzamiento;
        g1.transform.parent = null;
        MonoLanzadorPlatanos mlp1 = g1.GetComponent<MonoLanzadorPlatanos>();

        // Both the target and the launcher ids must resolve to a car view here, because the
        // results are used directly.
        mlp1.target = PartidaSync.instance.DameCochePhotonView(evento.idPhotonObjetivo).transform;
        mlp1.tipo = evento.tipoPowerup;
        mlp1.idLanzador = evento.idPhotonCocheLanzador;
        mlp1.colisionesCocheLanzador = PartidaSync.instance.DameCochePhotonView(evento.idPhotonCocheLanzador).GetComponent<ColisionesCoche>();
        mlp1.cocheLanzador = PartidaSync.instance.DameCochePhotonView(evento.idPhotonCocheLanzador).transform;


        CochePhoton cochePhoton1 = PartidaSync.instance.DameCochePhotonView(evento.idPhotonCocheLanzador).GetComponent<CochePhoton>();

        // The target car keeps a reference to the monkey sent at it.
        if (mlp1.target)
        {
            mlp1.target.GetComponent<CochePhoton>().mono = mlp1;
        }

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhoton1.canalDefault, MonoNubeSaleDeManoSt, 1, 0, false, cochePhoton1.soyJugador);

    }

    void ProcesarEventoTipoSoyLaBomba(EventoEspecial evento)
    {
        // Only ghost launchers spawn the bomb. Every other launcher type produces nothing.
        switch (evento.tipoDeCocheOnlineLanzador)
        {
            case CochePhoton.TipoDeCocheOnline.fantasmaJugador:
            case CochePhoton.TipoDeCocheOnline.fantasmaIA:
                {

                    // The bomb is parented to the target car at local (0, 3.3, 1.5), which is 3.3
                    // up and 1.5 forward.
                    Transform parent = PartidaSync.instance.DameCochePhotonView(evento.idPhotonObjetivo).transform;

                    GameObject bombaOn = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, BombaSoyLaBombaSt);
                    bombaOn.transform.SetParent(parent);
                    Vector3 position = Vector3.zero;
                    position.y += 3.3f;
                    position.z += 1.5f;
                    bombaOn.transform.localPosition = position;
                    bombaOn.transform.localEulerAngles = new Vector3(0, 0, 0);

                    SoyLaBomba slbomba = bombaOn.GetComponent<SoyLaBomba>();
                    slbomba.online = true;
                }
                break;
            default:
                break;
        }
    }


    //DE FORMA GENERICA (o sea, sin propiedades muy definidas) ESTO ES PARA CUANDO UN BICHO RARO(IA EN ESE CASO) O UN JUGADOR LANZAN UN MONOPLATANO O MONOPLATILLO A OTRO SITIO.
    void ProcesarEventoTipoMartillo(EventoEspecial evento)
    {
        PhotonView cocheView;
        switch (evento.tipoDeCocheOnlineLanzador)
        {
            //Caso IA. IA siempre está en master client.
            //Cubro el caso de cuando ataca porque coge el martillo y cuando coge el player dcha/izda estático.
            case CochePhoton.TipoDeCocheOnline.IA:
                {
                    // The IA branch reads configKartLanzador, so IA events must carry it.
                    ColisionesCoche coleLanzador = evento.configKartLanzador.miColisionesCoche;

                    if (Powerup.PowerupDelTipoMartillo(coleLanzador.powerupIAActualMano))
                    {
                        // Each IA car's hammer is created once and then reused for later events.
                        if (coleLanzador.martillicoIA == null)
                            coleLanzador.martillicoIA = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, martilloSt);

                        coleLanzador.martillicoIA.transform.parent = evento.configKartLanzador.piloto.manoQueRepresentaPowerupAgarradoDcha.transform;
                        ColliderAtaquePowerup cap = coleLanzador.martillicoIA.GetComponentInChildren<ColliderAtaquePowerup>();

                        cap.colisionesCocheDelLanzador = coleLanzador;
                        cap.idPhotonLanzador = evento.idPhotonCocheLanzador;
                        	

						coleLanzador.martillicoIA.transform.localPosition = GameManager.instance.tOffsetManoDchaIAMartilloIAMasterClient.localPosition;	
						coleLanzador.martillicoIA.transform.localRotation = GameManager.instance.tOffsetManoDchaIAMartilloIAMasterClient.localRotation;	
						coleLanzador.martillicoIA.transform.localScale = GameManager.instance.tOffsetManoDchaIAMartilloIAMasterClient.localScale;	
                        
                                        

                        // Mutacion and the attack collider get the same power-up type, so the look
                        // and the hit agree.
                        Mutacion mu = coleLanzador.martillicoIA.GetComponent<Mutacion>();
                        mu.tipo = coleLanzador.powerupIAActualMano;
                        cap.tipo = coleLanzador.powerupIAActualMano;

                        MutacionMartillo mumartillo = coleLanzador.martillicoIA.GetComponentInChildren<MutacionMartillo>();
                        mumartillo.CambiarAspecto(evento.configKartLanzador.miColisionesCoche.powerupIAActualMano);
                        mumartillo.esDeIA = true;
                        					
                        //Esas animaciones...solo quiero sacar animaciones de todos los pilotos siempre y cuando el que usa el pw sea el piloto principal(visible online por todos los clientes).
                        //*************************MAS MANCHURRONES DE ANIMACIONES
                        coleLanzador.configKart.piloto.animacionesPiloto.OnOffAnimacionPoseMartillo(true);
                        coleLanzador.configKart.piloto.animacionesPiloto.OnOffAnimacionCogerarriba(false);                       
                        coleLanzador.estadoMartilloIA = ColisionesCoche.EstadoMartilloIA.atacando;
                        // martilloBrirero plays an upward strike animation instead of the
                        // directional attack.
                        if (coleLanzador.powerupIAActualMano != Powerup.TipoPowerup.martilloBrirero)
                        {
                            coleLanzador.AtacarConMartilloEnDireccionCorrecta();
                        }
                        else
                        {
                            coleLanzador.configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.arriba);
                        }


                    }

                    break;
                }
            case CochePhoton.TipoDeCocheOnline.fantasmaJugador:
            case CochePhoton.TipoDeCocheOnline.fantasmaIA:
                {
                    // Ghost cars are found by the pilot's Photon id, not the car's.
                    cocheView = PhotonView.Find(evento.idPhotonPilotoCocheLanzador);
                    if (cocheView != null)
                    {
                        Piloto p = cocheView.GetComponent<Piloto>();
                        // The previous event hammer is destroyed first, so each pilot holds at
                        // most one.
                        if (p.martilloPorEventoOnline != null)
                        {
                            Destroy(p.martilloPorEventoOnline);
                        }

                        p.martilloPorEventoOnline = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, martilloSt);
                        //Si es mano dcha... manoNegraParaRivalOnlineDcha
                        if (evento.manoQueAgarraPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
                        {
                            if (p.manoNegraParaRivalOnlineDcha)
                                p.martilloPorEventoOnline.transform.parent = p.manoNegraParaRivalOnlineDcha.transform;
                            else
                                p.martilloPorEventoOnline.transform.parent = p.tHuesoManoDcha;
                        }
                        else if (p.manoNegraParaRivalOnlineDcha)
                            p.martilloPorEventoOnline.transform.parent = p.manoNegraParaRivalOnlineIzda.transform;
                        else
                            p.martilloPorEventoOnline.transform.parent = p.tHuesoManoIzda;


                        ColliderAtaquePowerup ataqueMartillo = p.martilloPorEventoOnline.GetComponentInChildren<ColliderAtaquePowerup>();
                        ataqueMartillo.idPhotonLanzador = evento.idPhotonCocheLanzador;

                        
                        // MartilloCrece is disabled so this copy keeps the scale set below.
                        p.martilloPorEventoOnline.GetComponent<MartilloCrece>().enabled = false;
                        p.martilloPorEventoOnline.GetComponent<Mutacion>().tipo = evento.tipoPowerup;
                        p.martilloPorEventoOnline.GetComponent<Mutacion>().soyDeFantasma = true;
                        switch (evento.tipoEventoMartillo)
                        {

                            // Manual VR grip uses fixed offsets per hand. Both hands take their
                            // scale from the right-hand manual offset transform.
                            case CochePhoton.TipoEventoMartillo.jugadorAgarraConVR:
                            {
                                if (evento.manoQueAgarraPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
                                {
                                        p.martilloPorEventoOnline.transform.localPosition = new Vector3(0.026f, 0.063f, -0.211f);
                                        p.martilloPorEventoOnline.transform.localEulerAngles = new Vector3(24.58f, 2.32f, 73.057f);
                                        p.martilloPorEventoOnline.transform.localScale = GameManager.instance.tOffsetManoDchaJugOnlineMartilloJugadorManual.localScale;
                                }
                                    else
                                {
                                        p.martilloPorEventoOnline.transform.localPosition = new Vector3(-0.007f, 0.051f, -0.217f);
                                        p.martilloPorEventoOnline.transform.localEulerAngles = new Vector3(4.667f, -186.85f, -109.12f);
                                        p.martilloPorEventoOnline.transform.localScale = GameManager.instance.tOffsetManoDchaJugOnlineMartilloJugadorManual.localScale;
                                }

                                break;
                            }
                            case CochePhoton.TipoEventoMartillo.jugadorUsaConBotonAuto:
                                {
                                    p.martilloPorEventoOnline.transform.localPosition = new Vector3(0.105f, -0.087f, 0.197f);
                                    p.martilloPorEventoOnline.transform.localEulerAngles = new Vector3(43.805f, 3.142f, -292.3f);
                                    p.martilloPorEventoOnline.transform.localScale = GameManager.instance.tOffsetManoDchaJugOnlineMartilloJugadorAuto.localScale;
                                    break;
                                }
                            // An IA-driven hammer copies the whole offset transform for IA on a
                            // client.
                            case CochePhoton.TipoEventoMartillo.IA:
                                p.martilloPorEventoOnline.transform.localPosition = GameManager.instance.tOffsetManoDchaJugOnlineMartilloIAClient.localPosition;
                                p.martilloPorEventoOnline.transform.localRotation = GameManager.instance.tOffsetManoDchaJugOnlineMartilloIAClient.localRotation;
                                p.martilloPorEventoOnline.transform.localScale = GameManager.instance.tOffsetManoDchaJugOnlineMartilloIAClient.localScale;
                                break;
                        }

                    }
                    break;
                }
        }
    }

    void ProcesarEventoTipoLanzar(EventoEspecial evento)
    {
        
        // IA and ghost launchers share this path. Other launcher types are ignored.
        switch(evento.tipoDeCocheOnlineLanzador)
        {
            case CochePhoton.TipoDeCocheOnline.IA:                
            case CochePhoton.TipoDeCocheOnline.fantasmaJugador:
            case CochePhoton.TipoDeCocheOnline.fantasmaIA:
            {
                    //Caso particular de la gallinaLoca, un compo distinto.
                if (evento.tipoPowerup == Powerup.TipoPowerup.gallina || (evento.tipoPowerup >= Powerup.TipoPowerup.gallinaBrirero && evento.tipoPowerup <= Powerup.TipoPowerup.gallinaEscudo))
                {
                    GameObject picoTasty = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, gallinaSt);
                    picoTasty.transform.position = evento.posicionLanzamiento;
                    picoTasty.transform.rotation = evento.rotacionLanzamiento;
                    //Y es multijugador...                    
                    ColliderAtaquePowerup co = picoTasty.GetComponentInChildren<ColliderAtaquePowerup>();
                    co.idPhotonLanzador = evento.idPhotonCocheLanzador;
                    co.tipo = evento.tipoPowerup;

                    GallinaLoca gallinaLoca = picoTasty.GetComponent<GallinaLoca>();
                    gallinaLoca.direccionAtaque = evento.vectorFuerza;
                    gallinaLoca.colliderDelLanzador = evento.colliderDelChasisCocheLanzador;
                    gallinaLoca.Atacar();
                    picoTasty.GetComponent<MutacionGallina>().transformCocheQueLanza = PartidaSync.instance.DameCochePhotonView(evento.idPhotonCocheLanzador).transform;
                    return;
                }

                //Voy a instanciar un powerup agarrado y sus propiedades en cuánto a trayectoria...
                if (GameManager.instance.movimientoManos == null || GameManager.instance.movimientoManos.PrefabParaTipoDePowerup(evento.tipoPowerup) == null)
                    return;

                GameObject g = AssetsBundlesManager.instance.ObtenerPrefab(AssetsBundlesManager.kNombreBundleDinamicas, GameManager.instance.movimientoManos.PrefabParaTipoDePowerup(evento.tipoPowerup).name);
                g.transform.position = evento.posicionLanzamiento;
                g.transform.rotation = Quaternion.identity;
                ColliderAtaquePowerup ataqueCollider = g.GetComponentInChildren<ColliderAtaquePowerup>();
                ataqueCollider.idPhotonLanzador = evento.idPhotonCocheLanzador;

				// An id of 0 is only logged. The throw still goes ahead with that id.
				if (evento.idPhotonCocheLanzador == 0) {
					Debug.LogError ("NO IDLANZADOR!!!");	
				}

                ataqueCollider.tipo = evento.tipoPowerup;
                // Without a chassis collider the launcher comes from cochesInstanciadosPorPhoton,
                // so its id must be a key there. Otherwise it is the root of that collider.
                if (evento.colliderDelChasisCocheLanzador == null)
                {
                    ataqueCollider.tLanzador = PartidaSync.instance.cochesInstanciadosPorPhoton[evento.idPhotonCocheLanzador].transform;
                }
                else
                {
                    ataqueCollider.tLanzador = evento.colliderDelChasisCocheLanzador.transform.root;
                }

                if (evento.configKartLanzador != null)
                {
                    ataqueCollider.colisionesCocheDelLanzador = evento.configKartLanzador.miColisionesCoche;
                }

                // The prefab must contain a direct child named "collider-PhysX", or Find returns
                // null and this line throws.
                Collider colliPowerup = g.transform.Find("collider-PhysX").GetComponent<Collider>();
                //Lo intento ignorar para que no colisione con su propio coche...
                if (evento.colliderDelChasisCocheLanzador != null)
                {
                    // Stops the thrown object from hitting its launcher's chassis straight away.
                    Physics.IgnoreCollision(colliPowerup, evento.colliderDelChasisCocheLanzador);


                }



                //Y hago temporalmente g más grande...
                g.transform.root.localScale *= 3;

                Rigidbody rb = g.GetComponentInChildren<Rigidbody>();

                //pongo esto, en lugar de recalcular el vector fuerza":
                //pues se consigue mejor simulación imprimiéndole la misma velocidad que el coche del que sale y añadiéndole una fuerza de retardo.
                rb.velocity = evento.velocityRigidBodyCocheLanzador;

                //sumo al vector fuerza para normalizar los distintos tipos de físicas con los que el jugador ha de elegir un objetivo:
                Vector3 fuerzaAplicada = evento.vectorFuerza;
                // The impulse depends on the type. A force of (0, 0, 10) becomes (0, 0, 40) for a
                // tocho and (0, 0, 15) for hieloEscudo, and stays the same for other types.
                if (Powerup.PowerupDelTipoTocho(evento.tipoPowerup))//Los tochos siempre los dejo a mano izda.
                {
                    fuerzaAplicada *= 4;
                }
                else if (evento.tipoPowerup == Powerup.TipoPowerup.hieloEscudo)//Los escudos los lanzo más lejos.
                {
                    fuerzaAplicada *= 1.5f;
                }

                //Lo impulso en su dirección acordada.
                rb.AddForce(fuerzaAplicada, ForceMode.Impulse);
                //Le añado además torque

                rb.AddTorque(g.transform.right * 20, ForceMode.Impulse);



                
                // Grabbable types are marked as thrown and given their type. hieloPocionmaxi is
                // left out of the ice group.
                if (Powerup.PowerupDelTipoPlatano(evento.tipoPowerup)
             || Powerup.PowerupDelTipoPocionMaxi(evento.tipoPowerup)
             || Powerup.PowerupDelTipoPocionMini(evento.tipoPowerup)
             || Powerup.PowerupDelTipoBrirero(evento.tipoPowerup)
             || Powerup.PowerupDelTipoEscudo(evento.tipoPowerup)
             || Powerup.PowerupDelTipoTocho(evento.tipoPowerup)
             || (Powerup.PowerupDelTipoHielo(evento.tipoPowerup) && evento.tipoPowerup != Powerup.TipoPowerup.hieloPocionmaxi)//bicho encima hielo normal
         )
                    {
                        AgarrarPowerupSuelo agarro = g.GetComponentInChildren<AgarrarPowerupSuelo>();
                        if (agarro)
                        {
                            agarro.SetHaSidoLanzado();
                            agarro.tipoPowerup = evento.tipoPowerup;
                        }
                    }
                break;
                }       

        }
    }

}
