using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The scene pieces the power-up and track-event jobs read (managers, prefab contents, karts), built as a scene would hold them.
    public static class PiezasPowerups
    {
        public static GameManager Juego()
        {
            Engine.CreateSceneObject("PlayerProgreso", typeof(Progreso.PlayerProgreso));
            Engine.CreateSceneObject("ManagerSonidos", typeof(ManagerSonidos));
            Engine.CreateSceneObject("DataController", typeof(Progreso.DataController));
            Engine.CreateSceneObject("AssetsBundlesManager", typeof(AssetsBundlesManager));
            var gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            Engine.AddMixerGroups(gm.audioMixer, "FX", "AccionesJugadorFX");
            return gm;
        }

        // A floating power-up box as the circuit holds it: holder, globe, box, the box's fusion preview and the Powerup.
        public static Powerup Caja()
        {
            var padre = new GameObject("powerup-pista");
            var globo = new GameObject("globo"); globo.transform.SetParent(padre.transform);
            var caja = new GameObject("caja"); caja.transform.SetParent(globo.transform);
            var muestra = new GameObject("powerupsDeCajaPowerup"); muestra.transform.SetParent(globo.transform);
            muestra.SetActive(false);
            Engine.FillPlaceholders(muestra.AddComponent<PonerFusionCorrectaEnCajaPwrup>());
            muestra.SetActive(true);
            var go = new GameObject("powerup"); go.SetActive(false);
            go.transform.SetParent(caja.transform);
            var p = go.AddComponent<Powerup>();
            Engine.FillPlaceholders(p);
            go.SetActive(true);
            return p;
        }

        // An explosion as the project's prefabs hold it: growing sphere trigger, its curve and its particles.
        public static GameObject Explosion(GameObject ex = null)
        {
            ex = ex ?? new GameObject("explosion");
            var e = ex.AddComponent<explosionv2>();
            var esfera = ex.AddComponent<SphereCollider>();
            esfera.radius = 5;
            esfera.isTrigger = true;
            esfera.enabled = false;
            e.m_collider = esfera;
            e.speed = 4;
            e.anim1 = AnimationCurve.Linear(0, 0, 1, 1);
            e.particulasBomba = new GameObject("particulas");
            e.particulasBomba.transform.SetParent(ex.transform, false);
            e.explosion = new GameObject("bola").transform;
            e.explosion.SetParent(ex.transform, false);
            return ex;
        }

        // The AI driver prefab (Resources "pivotPiloto_IA") as the project holds it: a Piloto with its bananas-on-the-head prop.
        public static Piloto PrefabPilotoIA()
        {
            var piloto = Resources.Load<Piloto>("pivotPiloto_IA");
            if (piloto.platanosCabeza != null) return piloto;
            piloto.platanosCabeza = new GameObject("platanosCabeza");
            piloto.platanosCabeza.transform.SetParent(piloto.transform, false);
            piloto.platanosCabeza.SetActive(false);
            var anim = new GameObject("platanos");
            anim.transform.SetParent(piloto.platanosCabeza.transform, false);
            anim.AddComponent<Animation>();
            new GameObject("MeshCuerpo").transform.SetParent(piloto.transform, false);
            piloto.tHuesoManoDcha = new GameObject("mano dcha").transform;
            piloto.tHuesoManoDcha.SetParent(piloto.transform, false);
            piloto.tHuesoManoDcha.localPosition = new Vector3(0.4f, 1.2f, 0.3f);
            var animaciones = Resources.Load<AnimacionesPiloto>("pivotPiloto_IA");
            piloto.animacionesPiloto = animaciones;
            animaciones.miPiloto = piloto;
            piloto.miAnimator = Resources.Load<Animator>("pivotPiloto_IA");
            return piloto;
        }

        // A kart as the race spawns it (body, physics, photon car, set-up and collisions, a body collider on layer "coche") and sets it up offline as the race does.
        public static ColisionesCoche Kart(string nombre, Vector3 pos)
        {
            var go = new GameObject(nombre);
            go.SetActive(false);
            go.transform.position = pos;
            foreach (var ruta in new[] { "RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo", "RotadorParaAnimacionesCarroceria/Retrovisores", "helper-rebufo", "helper-conduccion", "colider/Box02",
                "WheelColliders/WheelFL", "WheelColliders/WheelFR", "WheelColliders/WheelRL", "WheelColliders/WheelRR", "volante/aro", "detectorColisiones(Clone)" })
            {
                var t = go.transform;
                foreach (var n in ruta.Split('/'))
                {
                    var h = t.Find(n);
                    if (h == null) { h = new GameObject(n).transform; h.SetParent(t, false); }
                    t = h;
                }
            }
            var chasis = go.transform.Find("colider/Box02").gameObject;
            chasis.layer = go.layer = LayerMask.NameToLayer("coche");
            var caja = chasis.AddComponent<BoxCollider>();
            caja.size = new Vector3(2, 2, 4);
            caja.center = new Vector3(0, 1, 0);
            foreach (var w in go.transform.Find("WheelColliders").GetComponentsInChildren<Transform>(true))
                if (w.name.StartsWith("Wheel") && w.name != "WheelColliders") w.gameObject.AddComponent<WheelCollider>();
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<PhotonView>();
            foreach (var t in new[] { typeof(EVP.VehicleAudio), typeof(EVP.VehicleController), typeof(CochePhoton), typeof(ConfiguracionKart), typeof(ColisionesCoche),
                typeof(IRDS.AI.IRDSNavigateTWaypoints), typeof(IRDS.AI.IRDSCarControllerAI) })
                Engine.FillPlaceholders(go.AddComponent(t));
            var config = go.GetComponent<ConfiguracionKart>();
            config.tVolante = go.transform.Find("volante");
            var platanoMano = new GameObject("platano mano");
            platanoMano.SetActive(false);
            platanoMano.transform.SetParent(go.transform, false);
            platanoMano.AddComponent<MutacionPlatano>();
            config.tPlatanoMano = platanoMano.transform;
            config.renderersCarroceria = new MeshRenderer[] { go.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria").gameObject.AddComponent<MeshRenderer>() };
            go.SetActive(true);
            config.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheOffline);
            // the test's karts stand where it puts them: an AI one doesn't respawn for standing still (bloquearRespawnIA, the game's own switch)
            go.GetComponent<ColisionesCoche>().bloquearRespawnIA = true;
            return go.GetComponent<ColisionesCoche>();
        }
    }

    // Puts back the singletons the power-up tests change.
    public abstract class PruebaPowerups : PruebaMotor, System.IDisposable
    {
        void System.IDisposable.Dispose() => Limpiar();

        protected virtual void Limpiar()
        {
            PhotonNetwork.offlineMode = false;
            Dispose();
            GameManager.instance = null;
            Progreso.PlayerProgreso.instance = null;
            ManagerSonidos.instance = null;
            PartidaSync.instance = null;
            EventosEspecialesManager.instance = null;
            AssetsBundlesManager.instance = null;
            Progreso.DataController.instance = null;
            typeof(GameManager).GetField("OnCambioDeEstado", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }
    }
}
