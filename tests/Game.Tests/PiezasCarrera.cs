using System;
using System.Collections.Generic;
using IRDS;
using IRDS.AI;
using IRDS.Game;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    // Config's statics and the render settings put back after each test.
    public abstract class PruebaAjustesCarrera : PruebaMotor, IDisposable
    {
        readonly Dictionary<FieldInfo, object> configAntes = new Dictionary<FieldInfo, object>();

        protected PruebaAjustesCarrera()
        {
            foreach (var f in typeof(Config).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                if (!f.IsLiteral && !f.IsInitOnly) configAntes[f] = f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null);
        }

        public new void Dispose()
        {
            base.Dispose();
            foreach (var kv in configAntes) kv.Key.SetValue(null, kv.Value);
            RenderSettings.skybox = null;
            IRDS.Game.IRDSStatistics.canRace = false;
            PhotonNetwork.offlineMode = false;
            GameManager.instance = null; ManagerSonidos.instance = null; PartidaSync.instance = null; InputManager.instance = null;
            Progreso.PlayerProgreso.instance = null; Progreso.DataController.instance = null; AssetsBundlesManager.instance = null;
            RenderSettings.sun = null;
        }
    }

    // The race pieces the driving, camera and feedback jobs read, built as a race scene holds them.
    public static class PiezasCarrera
    {
        // The race's GameManager as the scene holds it; disabled so its own race start-up stays out of the job under test.
        public static GameManager Juego()
        {
            var gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            Engine.AddMixerGroups(gm.audioMixer, "FX", "AccionesJugadorFX", "Musica", "Locucion");
            gm.camaraManager = Apagado<CamaraManager>();
            gm.miCochePhoton = Apagado<CochePhoton>();
            gm.movimientoManos = Apagado<MovimientoManos>();
            gm.movimientoManos.camaraManager = gm.camaraManager;
            Apagado<InputManager>().gameObject.SetActive(true);
            return gm;
        }

        // A kart as the race spawns it, without its iRDS driver: body, wheels, physics, photon car, set-up and collisions, a body collider on layer "coche".
        public static ColisionesCoche Kart(string nombre, Vector3 pos, bool jugador = false, Action<GameObject> antes = null, bool conRuedas = false)
        {
            var go = new GameObject(nombre);
            go.SetActive(false);
            go.transform.position = pos;
            foreach (var ruta in new[] { "RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo", "RotadorParaAnimacionesCarroceria/Retrovisores", "helper-rebufo", "helper-conduccion", "colider/Box02",
                "WheelColliders/WheelFL", "WheelColliders/WheelFR", "WheelColliders/WheelRL", "WheelColliders/WheelRR", "volante/aro" })
            {
                var t = go.transform;
                foreach (var n in ruta.Split('/')) { var h = t.Find(n); if (h == null) { h = new GameObject(n).transform; h.SetParent(t, false); } t = h; }
            }
            var chasis = go.transform.Find("colider/Box02").gameObject;
            chasis.layer = LayerMask.NameToLayer("coche");
            var caja = chasis.AddComponent<BoxCollider>();
            caja.size = new Vector3(2, 2, 4);
            caja.center = new Vector3(0, 1, 0);
            foreach (var w in go.transform.Find("WheelColliders").GetComponentsInChildren<Transform>(true))
                if (conRuedas && w.name.StartsWith("Wheel") && w.name != "WheelColliders") w.gameObject.AddComponent<WheelCollider>();
            var rb = go.AddComponent<Rigidbody>(); rb.useGravity = false; rb.mass = 400;
            go.AddComponent<PhotonView>();
            var cfg = go.AddComponent<ConfiguracionKart>();
            cfg.soyJugador = jugador;
            foreach (var t in new System.Type[] { typeof(EVP.VehicleAudio), typeof(EVP.VehicleController), typeof(CochePhoton), typeof(ColisionesCoche) }) go.AddComponent(t);
            go.GetComponent<EVP.VehicleAudio>().engineExtras.turboAudioSource = go.AddComponent<AudioSource>();
            var ruedas = go.GetComponentsInChildren<WheelCollider>(true);
            go.GetComponent<EVP.VehicleController>().wheels = Array.ConvertAll(ruedas, w => new EVP.Wheel { wheelCollider = w, steer = w.name.StartsWith("WheelF"), drive = w.name.StartsWith("WheelR"), brake = true, handbrake = w.name.StartsWith("WheelR") });
            antes?.Invoke(go);
            foreach (var c in go.GetComponents<MonoBehaviour>()) if (!(c is IRDSCarControllInputEdys)) Engine.FillPlaceholders(c);
            cfg.tVolante = go.transform.Find("volante");
            cfg.renderersCarroceria = new MeshRenderer[] { go.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria").gameObject.AddComponent<MeshRenderer>() };
            go.GetComponent<CochePhoton>().soyJugador = jugador;
            go.SetActive(true);
            return go.GetComponent<ColisionesCoche>();
        }

        public static T Apagado<T>(string nombre = null) where T : Component
        {
            var go = new GameObject(nombre ?? typeof(T).Name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }
    }
}

namespace Game.Tests
{
    // A race scene for the kart jobs: offline (master), the circuit ready, the race's managers and sync object, a floor.
    public abstract class PruebaKarts : PruebaAjustesCarrera
    {
        protected readonly GameManager gm;

        protected PruebaKarts()
        {
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("carrera");
            foreach (var t in new[] { typeof(Progreso.PlayerProgreso), typeof(ManagerSonidos), typeof(Progreso.DataController), typeof(AssetsBundlesManager) })
                Engine.CreateSceneObject(t.Name, t);
            gm = PiezasCarrera.Juego();
            gm.inicializacionCircuitoOK = true;
            gm.tiempoCarrera = 10;
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Crear<AccionesJugador>();
            Engine.CreateSceneObject("partida-sync", typeof(PartidaSync));
            foreach (var prefab in new[] { "pivotPiloto_v3", "pivotPiloto_IA" })
            {
                var piloto = Resources.Load<Piloto>(prefab);
                piloto.animacionesPiloto = Resources.Load<AnimacionesPiloto>(prefab);
                piloto.animacionesPiloto.miPiloto = piloto;
                piloto.miAnimator = Resources.Load<Animator>(prefab);
                piloto.grupoLodPiloto = new GameObject("lod");
                piloto.grupoLodPiloto.transform.SetParent(piloto.transform, false);
            }
            var suelo = new GameObject("suelo");
            suelo.layer = LayerMask.NameToLayer("suelo");
            suelo.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
            suelo.transform.position = new Vector3(0, -0.5f, 0);
            Engine.RunFrames(1);
            ManagerSonidos.instance.PrepararAudioSources();
        }
    }


    // The smallest circuit the race code needs (iRDS with a loop of waypoints on a flat floor), and karts built as the kart prefab holds them.
    public abstract class PruebaCircuitoPlano : PruebaKarts
    {
        protected const float Radio = 60f;
        protected const int Puntos = 48;
        protected IRDSPlaceCars parrilla;
        protected Transform waypoints;
        GameObject iRDS;

        // The scene links a component's empty references to the iRDS managers (the stand-in's placeholders would be new managers).
        void Enlazar(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(MonoBehaviour) && f.GetValue(c) as UnityEngine.Object == null && iRDS.GetComponent(f.FieldType) is Component m) f.SetValue(c, m);
        }

        protected PruebaCircuitoPlano()
        {
            var irds = new GameObject("iRDS");
            var mgr = new GameObject("IRDSManager"); mgr.SetActive(false); mgr.transform.SetParent(irds.transform);
            waypoints = new GameObject("Waypoints").transform; waypoints.SetParent(mgr.transform);
            for (int i = 0; i < Puntos; i++) { var t = new GameObject("wp" + i).transform; t.SetParent(waypoints); t.position = PuntoCircuito(i * 360f / Puntos); }
            var grid = new GameObject("GridPositions").transform; grid.SetParent(mgr.transform);
            for (int i = 0; i < 8; i++) { var g = new GameObject("grid" + i).transform; g.SetParent(grid); g.position = PuntoCircuito(-3 - 2 * i); }
            var nivel = mgr.AddComponent<IRDSLevelLoadVariables>();
            nivel.instantiateCarsManually = true; nivel.driverSettings = new[] { new DriversSettings() };
            foreach (var t in new[] { typeof(IRDSWPManager), typeof(IRDSManager), typeof(IRDSStatistics) }) mgr.AddComponent(t);
            mgr.GetComponent<IRDSManager>().waypointsManager = mgr.GetComponent<IRDSWPManager>();
            var colocador = new GameObject("IRDSPlaceCars"); colocador.transform.SetParent(mgr.transform);
            colocador.AddComponent<IRDSPlaceCars>().gridPositionsCars = grid;
            iRDS = mgr;
            foreach (var c in mgr.GetComponentsInChildren<MonoBehaviour>(true)) { Enlazar(c); Engine.FillPlaceholders(c); }
            mgr.SetActive(true);
            parrilla = colocador.GetComponent<IRDSPlaceCars>();
        }

        // The circuit runs anticlockwise seen from above, starting at (Radio, 0, 0).
        protected static Vector3 PuntoCircuito(float grados)
        {
            float a = grados * Mathf.Deg2Rad;
            return new Vector3(Mathf.Cos(a) * Radio, 0, Mathf.Sin(a) * Radio);
        }

        // A kart as its prefab holds it, with its iRDS driver, waypoint navigation and EVP adapter, on the circuit at this angle.
        protected IRDSCarControllerAI Kart(string nombre, float grados, bool jugador, bool enlazar = true)
        {
            var p = PuntoCircuito(grados);
            var ia = PiezasCarrera.Kart(nombre, p, jugador, go =>
            {
                go.transform.rotation = Quaternion.LookRotation(PuntoCircuito(grados + 1) - p);
                go.AddComponent<IRDSCarControllInput>().body = go.GetComponent<Rigidbody>();
                go.AddComponent<IRDSNavigateTWaypoints>();
                go.AddComponent<IRDSCarControllerAI>();
                go.AddComponent<IRDSCarControllInputEdys>().frontWheels = new[] { go.transform.Find("WheelColliders/WheelFL"), go.transform.Find("WheelColliders/WheelFR") };
                if (enlazar) foreach (var c in go.GetComponents<MonoBehaviour>()) Enlazar(c);
                go.GetComponent<Rigidbody>().isKinematic = true;
            }, true).GetComponent<IRDSCarControllerAI>();
            if (jugador) parrilla.AddNewPlayerCar(ia, new IRDSPlayerSettings(), nombre); else parrilla.AddNewAICar(ia, Color.white, nombre, IRDSLevelLoadVariables.Instance.driverSettings);
            return ia;
        }
    }
}
