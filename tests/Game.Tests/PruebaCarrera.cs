using IRDS;
using IRDS.AI;
using IRDS.Game;
using StandIn;
using UnityEngine;
using System.Linq;

namespace Game.Tests
{
    // The smallest circuit the race code needs (iRDS with a loop of waypoints), its race managers, and karts built as the kart prefab holds them.
    public abstract class PruebaCarrera : PruebaManagersCarrera
    {
        protected const float Radio = 50f;
        protected const int Puntos = 40;
        protected GameManager gm;
        protected IRDSStatistics estadisticas;
        protected IRDSPlaceCars parrilla;
        int vistas = 1000;

        protected PruebaCarrera()
        {
            Config.circuito[0] = "05_Catalunya_MD";
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("offline");
            Managers("AccionesJugador", "ForcesController", "InputManager");
            JuegoGameManager();
            Engine.CreateSceneObject("partida-sync", typeof(PartidaSync));
            Resources.Load<GameObject>("ParticulasPolvo").AddComponent<ParticleSystem>();
            foreach (var n in new[] { "pivotPiloto_v3", "pivotPiloto_IA" }) Hijo(Resources.Load<Piloto>(n).transform, "MeshCuerpo"); // the drivers' body, which their Start looks for
            gm = GameManager.instance;
            gm.escenaCircuito = Config.circuito[0];
            gm.inicializacionCircuitoOK = true;
            var irds = new GameObject("iRDS");
            var mgr = new GameObject("IRDSManager"); mgr.SetActive(false); mgr.transform.SetParent(irds.transform);
            var wps = new GameObject("Waypoints").transform; wps.SetParent(mgr.transform);
            for (int i = 0; i < Puntos; i++) new GameObject("wp" + i).transform.SetParent(wps);
            for (int i = 0; i < Puntos; i++) { var t = wps.GetChild(i); t.position = PuntoCircuito(i * 360f / Puntos); }
            var grid = new GameObject("GridPositions").transform; grid.SetParent(mgr.transform);
            for (int i = 0; i < 8; i++) { var g = new GameObject("grid" + i).transform; g.SetParent(grid); g.position = PuntoCircuito(-3 - 2 * i); }
            var nivel = mgr.AddComponent<IRDSLevelLoadVariables>();
            nivel.instantiateCarsManually = true; nivel.driverSettings = new[] { new DriversSettings() };
            var manager = mgr.AddComponent<IRDSManager>();
            manager.waypointsManager = mgr.AddComponent<IRDSWPManager>();
            mgr.AddComponent<IRDSStatistics>().manager = manager;
            var colocador = new GameObject("IRDSPlaceCars"); colocador.transform.SetParent(mgr.transform);
            colocador.AddComponent<IRDSPlaceCars>().gridPositionsCars = grid;
            foreach (var c in mgr.GetComponentsInChildren<MonoBehaviour>(true)) Engine.FillPlaceholders(c);
            mgr.SetActive(true);
            estadisticas = mgr.GetComponent<IRDSStatistics>();
            gm.indicadores = EnEscena<Indicadores>(i =>
            {
                i.canvasMisiones = new GameObject("CanvasMisiones", typeof(Canvas)).GetComponent<Canvas>();
                i.wrongWayGO = new GameObject("WrongWay"); i.wrongWayGO.SetActive(false);
                for (int n = 0; n < 8; n++) new GameObject("m" + n).transform.SetParent(i.canvasMisiones.transform);
            });
            Engine.RunFrames(1);
            parrilla = colocador.GetComponent<IRDSPlaceCars>();
        }

        // The GameManager prefab: its offsets and the fusion indicators it finds by name.
        static void JuegoGameManager()
        {
            var go = new GameObject("GameManager");
            go.SetActive(false);
            foreach (var n in new[] { "offset-ik-manovolante-izda", "offset-ik-manovolante-dcha", "puntoCamaraiRDS-Maxi", "puntoCamaraiRDS-Normal", "helper-conduccion",
                "helper-rebufo", "helper-volantedios", "helper-offsetindicador", "helper-offsetVolanteDiosEnPuntoAnclajeKart" })
                new GameObject(n).transform.SetParent(EnsureChild(go.transform, "offsets"));
            var fusiones = new GameObject("IndicadoresFusiones").AddComponent<ControladorIndicadorDeFusiones>();
            fusiones.transform.SetParent(go.transform);
            var indicador = new GameObject("indicadorFusion");
            new GameObject("IconoFusion", typeof(SpriteRenderer)).transform.SetParent(indicador.transform);
            Poner(fusiones, "indicadorFusionPrefab", indicador);
            Engine.FillPlaceholders(go.AddComponent<ControladorNiebla>());
            Engine.FillPlaceholders(go.AddComponent<GameManager>());
            go.SetActive(true);
            Engine.AddMixerGroups(GameManager.instance.audioMixer, "FX", "Musica", "Locucion");
        }

        static Transform EnsureChild(Transform t, string n) { var h = t.Find(n); if (h == null) { h = new GameObject(n).transform; h.SetParent(t, false); } return h; }

        // The circuit runs anticlockwise seen from above, starting at (Radio, 0, 0).
        protected static Vector3 PuntoCircuito(float grados)
        {
            float a = grados * Mathf.Deg2Rad;
            return new Vector3(Mathf.Cos(a) * Radio, 0, Mathf.Sin(a) * Radio);
        }

        protected static void Poner(IRDSCarControllerAI kart, float grados, bool haciaAtras = false)
        {
            var p = PuntoCircuito(grados);
            var adelante = PuntoCircuito(grados + 1) - p;
            kart.transform.position = p;
            kart.transform.rotation = Quaternion.LookRotation(haciaAtras ? -adelante : adelante);
        }

        // A kart as its prefab holds it: body and physics, photon car, set-up, collisions, iRDS driver and waypoint navigation.
        protected IRDSCarControllerAI Kart(string nombre, float grados, bool jugador)
        {
            var go = new GameObject(nombre);
            go.SetActive(false);
            foreach (var ruta in new[] { "RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo", "RotadorParaAnimacionesCarroceria/Retrovisores", "colider/Box02", "volante", "RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD0/Carroceria",
                "RotadorParaAnimacionesCarroceria/LODsCarroceria/Particulas", "Ruedas/SCTire_RR", "Ruedas/SCTire_RL", "Audio/Tire Skid", "Audio/ExplosionEscape", "helper-rebufo", "helper-conduccion",
                "WheelColliders/WheelFL", "WheelColliders/WheelFR", "WheelColliders/WheelRL", "WheelColliders/WheelRR" })
            {
                var t = go.transform;
                foreach (var n in ruta.Split('/')) { var h = t.Find(n); if (h == null) { h = new GameObject(n).transform; h.SetParent(t, false); } t = h; }
            }
            go.transform.Find("colider/Box02").gameObject.AddComponent<BoxCollider>();
            foreach (Transform a in go.transform.Find("Audio")) a.gameObject.AddComponent<AudioSource>();
            foreach (var n in new[] { "ParticulasRuedaDerecha", "ParticulasRuedaIzquierda", "ParticulasEscapeDerecho", "ParticulasEscapeIzquierdo", "ParticulasMotor" })
                new GameObject(n, typeof(ParticleSystem)).transform.SetParent(go.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Particulas"), false);
            var rb = go.AddComponent<Rigidbody>(); rb.useGravity = false; rb.isKinematic = true;
            go.AddComponent<PhotonView>();
            var entradas = go.AddComponent<IRDSCarControllInput>();
            var vc = go.AddComponent<EVP.VehicleController>();
            vc.wheels = System.Array.ConvertAll(go.transform.Find("WheelColliders").GetComponentsInChildren<Transform>(true), t => t).Where(t => t.name.StartsWith("Wheel") && t.name != "WheelColliders")
                .Select(t => new EVP.Wheel { wheelCollider = t.gameObject.AddComponent<WheelCollider>(), steer = t.name.Contains("F"), drive = true, brake = true }).ToArray();
            var cp = go.AddComponent<CochePhoton>();
            var cfg = go.AddComponent<ConfiguracionKart>();
            var col = go.AddComponent<ColisionesCoche>();
            var nav = go.AddComponent<IRDSNavigateTWaypoints>();
            var ia = go.AddComponent<IRDSCarControllerAI>();
            var edys = go.AddComponent<IRDSCarControllInputEdys>();
            edys.carAI = ia; edys.carInputs = entradas; edys.frontWheels = new Transform[0];
            ia.cochePhoton = cp; ia.isExternalCarPhysics = true; entradas.body = rb;
            var carroceria = go.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD0/Carroceria").gameObject.AddComponent<MeshRenderer>();
            carroceria.sharedMaterial = new Material(Shader.Find("Standard"));
            cfg.renderersCarroceria = new[] { carroceria };
            cp.renderersCarroceria = new MeshRenderer[3];
            go.GetComponent<PhotonView>().viewID = ++vistas;
            cp.soyJugador = jugador; cfg.soyJugador = jugador; col.bEsUnCocheDeLaIA = !jugador;
            foreach (var c in new Component[] { entradas, vc, cp, cfg, col, nav, ia, edys }) Engine.FillPlaceholders(c);
            Poner(ia, grados);
            go.SetActive(true);
            var sync = PartidaSync.instance;
            sync.datosCoches.Add(cp.photonView.viewID, new PartidaSync.DatosOnlineKart(0, 1, PhotonNetwork.player.ID, sync.GettouringKartId(), cp.photonView.viewID, 0, jugador ? 0 : 1, 0));
            if (jugador) { gm.miCochePhoton = cp; gm.configKartJugador = cfg; gm.tJugador = go.transform; sync.miPhotonViewID = cp.photonView.viewID; }
            cfg.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheMasterClientOwned);
            if (jugador) parrilla.AddNewPlayerCar(ia, new IRDSPlayerSettings(), nombre); else parrilla.AddNewAICar(ia, Color.white, nombre, IRDSLevelLoadVariables.Instance.driverSettings);
            return ia;
        }

        // The circuit's TV screen with its countdown, the sun light it looks for and a video to show.
        protected static TelevisionManager Television()
        {
            var luces = new GameObject("LucesCircuito");
            new GameObject("Sol", typeof(Light)).transform.SetParent(luces.transform);
            return EnEscena<TelevisionManager>(t =>
            {
                t.videos = new[] { Resources.Load<UnityEngine.Video.VideoClip>("video") };
                t.videoPlayer_GO = new GameObject("video", typeof(UnityEngine.Video.VideoPlayer));
            });
        }

        protected static GameObject Hijo(Transform padre, string nombre) { var g = new GameObject(nombre); g.transform.SetParent(padre, false); return g; }

        // What a driver prefab holds that the race reads: its animator, its animations wired to it, the remote hands the others see.
        protected static void PartesPiloto(Piloto p)
        {
            p.miAnimator = p.gameObject.AddComponent<Animator>();
            p.animacionesPiloto = Hijo(p.transform, "Modelo").AddComponent<AnimacionesPiloto>();
            p.animacionesPiloto.miPiloto = p;
            p.raymanManoRemotaDcha = EnEscena<ManoRayman>(m => m.miAnimator = m.gameObject.AddComponent<Animator>(), p.transform);
            p.raymanManoRemotaIzda = EnEscena<ManoRayman>(m => m.miAnimator = m.gameObject.AddComponent<Animator>(), p.transform);
            p.tManoRemotaDcha = p.raymanManoRemotaDcha.transform; p.tManoRemotaIzda = p.raymanManoRemotaIzda.transform;
        }

        // The race's pause and results screen as the circuit scene holds it, with what it reaches through the GameManager once the race is set up:
        // the player's head camera, play area, wheel, hands (with the "powerups" props prefab they take), the iRDS camera and the camera manager.
        protected ManagerPantallaPause PantallaPausa()
        {
            gm.tCabeza = new GameObject("Camera (eye)", typeof(Camera)).transform;
            gm.tZonaDeJuego = new GameObject("zonaDeJuego").transform;
            gm.playerGenerico = EnEscena<PlayerSteamVR>();
            gm.camaraiRDS = new GameObject("Main_Camera", typeof(Camera)).GetComponent<Camera>();
            gm.scriptCamaraiRDS = EnEscena<IRDS.Camara.IRDSCarCamera>();
            gm.tHelperPosicionCabeza = new GameObject("helperPosicionCabeza").transform;
            gm.tVolante = new GameObject("VolanteMovible").transform;
            gm.scriptVolanteDiosParaReferenciasRecreativa = EnEscena<VolanteDios>(v => { EnEscena<PilotoEnRecreativa>(null, v.transform); v.posicionCabeza = Hijo(v.transform, "posicionCabeza").transform; });
            gm.pilotoRecreativa = gm.scriptVolanteDiosParaReferenciasRecreativa.GetComponentInChildren<PilotoEnRecreativa>();
            new GameObject("RacingLine").transform.SetParent(GameObject.Find("iRDS").transform.Find("IRDSManager"));
            var pw = Resources.Load<GameObject>("powerups");
            if (pw.transform.childCount == 0)
            {
                foreach (var (n, t) in new[] { ("Lata", typeof(MutacionBrirero)), ("Escudo", typeof(MutacionEscudo)), ("Pocima-mini", typeof(MutacionPocionMini)), ("Pocima-maxi", typeof(MutacionPocionMaxi)),
                    ("gallina", typeof(MutacionGallina)), ("platano", typeof(MutacionPlatano)), ("Bazoka", typeof(MutacionBazoka)), ("Tocho", null), ("Hielo", typeof(MutacionHielo)) })
                { var h = Hijo(pw.transform, n); if (t != null) h.AddComponent(t); }
                pw.transform.Find("platano").GetComponent<MutacionPlatano>().gestorNube = Hijo(pw.transform.Find("platano"), "nube").AddComponent<gestorNubePowerup>();
                Hijo(pw.transform.Find("Bazoka"), "bazoka").AddComponent<Bazoka>();
            }
            gm.manoRaymanDcha = EnEscena<ManoRayman>(m => m.miAnimator = m.gameObject.AddComponent<Animator>());
            gm.manoRaymanIzda = EnEscena<ManoRayman>(m => m.miAnimator = m.gameObject.AddComponent<Animator>());
            gm.movimientoManos = EnEscena<MovimientoManos>(m => { m.manoRaymanDcha = gm.manoRaymanDcha; m.manoRaymanIzda = gm.manoRaymanIzda; });
            EnEscena<CamaraManager>();
            return EnEscena<ManagerPantallaPause>(p =>
            {
                var info = new GameObject("PantallaPausa").transform;
                p.pantallaInfo = Hijo(info, "Info");
                var apagar = Hijo(info, "ApagarParaInfo").transform;
                Hijo(apagar, "TutoLevantarMano"); Hijo(apagar, "TutoLevantarManoNoVR");
                p.indicadoresBotones = new GameObject[17];
                var botones = new GameObject("Botones").transform;
                for (int i = 0; i < 17; i++)
                {
                    p.indicadoresBotones[i] = Hijo(botones, "boton" + i);
                    p.indicadoresBotones[i].AddComponent<UnityEngine.UI.Image>(); p.indicadoresBotones[i].AddComponent<DummyAnimacionBoton>();
                }
                p.infoJugadores = new ManagerPantallaPause.infoJugador[8];
                p.packRangos = new ManagerPantallaPause.Rangos[8];
                for (int i = 0; i < 8; i++)
                {
                    var fila = new GameObject("fila" + i).transform;
                    p.infoJugadores[i].nombre = Hijo(fila, "nombre").AddComponent<UnityEngine.UI.Text>();
                    p.packRangos[i].icono = Hijo(fila, "icono").AddComponent<UnityEngine.UI.Image>();
                }
            });
        }
    }
}
