using System;
using IRDS.AI;
using UnityEngine;

namespace Game.Tests
{
    // The "dinamicas" bundle prefabs the race set-up instantiates (AssetsBundlesManager finds them through Resources),
    // each built on the prefab asset Resources hands out, holding what the race code finds in it. Nothing on them runs until instantiated.
    public static class PrefabsDinamicas
    {
        // A child at this path under the root, made if missing, with a T on its end.
        public static T En<T>(Transform raiz, string ruta) where T : Component => EscenaGaraje.En<T>(raiz, ruta);

        static GameObject Prefab(string nombre, out bool hecho)
        {
            var p = Resources.Load<GameObject>(nombre);
            hecho = p.transform.childCount > 0;
            return p;
        }

        // The rest of the prefab's serialized references, as the prefab file holds them.
        static GameObject Relleno(GameObject p)
        {
            foreach (var c in p.GetComponentsInChildren<MonoBehaviour>(true)) StandIn.Engine.FillPlaceholders(c);
            return p;
        }

        // "Manos": the hands, each with its Rayman hand model under its pivot.
        public static GameObject Manos()
        {
            var p = Prefab("Manos", out bool hecho);
            if (hecho) return p;
            var mm = p.AddComponent<MovimientoManos>();
            foreach (var lado in new[] { "manoDcha", "manoIzda" })
            {
                En<Transform>(p.transform, lado + "/pivotManoRayman_v2/ManoRayman");
                var mano = En<ManoRayman>(p.transform, lado + "/pivotManoRayman_v2");
                mano.miAnimator = mano.gameObject.AddComponent<Animator>();
            }
            mm.manoRaymanDcha = p.transform.Find("manoDcha/pivotManoRayman_v2").GetComponent<ManoRayman>();
            mm.manoRaymanIzda = p.transform.Find("manoIzda/pivotManoRayman_v2").GetComponent<ManoRayman>();
            return Relleno(p);
        }

        // The player rig of a platform ("PlayerSteam", "PlayerOpenVR", ...): head camera, IK head helper, play area, corrected hand sensors, ears.
        public static T Jugador<T>(string nombre) where T : PlayerGenerico
        {
            var p = Prefab(nombre, out bool hecho);
            if (hecho) return p.GetComponent<T>();
            var j = p.AddComponent<T>();
            j.tZonaDeJuego = En<Transform>(p.transform, "zonaDeJuego");
            j.tCabeza = En<Camera>(p.transform, "zonaDeJuego/Camera (eye)").transform;
            j.tHelperIKCabeza = En<Transform>(j.tCabeza, "helperIKCabeza");
            j.tOrejas = En<AudioListener>(j.tCabeza, "Orejas").transform;
            j.tSensorDerechoCorregido = En<Transform>(j.tZonaDeJuego, "Controller (right)/corregido");
            j.tSensorIzquierdoCorregido = En<Transform>(j.tZonaDeJuego, "Controller (left)/corregido");
            foreach (var m in new[] { "Controller (right)", "Controller (left)", "Controller (Tracker)" }) En<SteamVR_TrackedObject>(p.transform, m);
            return Relleno(p).GetComponent<T>();
        }

        // GameManager.prefabVolanteDios: the god wheel with its arcade driver first, the movable wheel and its reference.
        public static GameObject VolanteDios()
        {
            var p = Prefab("VolanteDios", out bool hecho);
            if (hecho) return p;
            En<PilotoEnRecreativa>(p.transform, "PilotoRecreativa").miAnimator = En<Animator>(p.transform, "PilotoRecreativa");
            var detalle = En<PonerDetalleAlVolante>(p.transform, "VolanteMovible/pivot/Volante/VolanteMeshHigh");
            detalle.detalles = En<Transform>(detalle.transform, "detalles");
            for (int j = 0; j < (int)Equipos.NONE; j++) En<Transform>(detalle.detalles, ((Equipos)j).ToString());
            var referencia = En<ConstelacionPuntos>(p.transform, "VolanteMovible/pivot/volanteReferencia");
            referencia.tPuntosReferenciaVolante = En<Transform>(referencia.transform, "puntos");
            var v = p.AddComponent<VolanteDios>();
            v.posicionCabeza = En<Transform>(p.transform, "posicionCabeza");
            v.posicionCoche = En<Transform>(p.transform, "posicionCoche");
            return Relleno(p);
        }

        // The accessory models a car body holds, each car using some of them.
        static void Accesorios(Transform coche, string ruta)
        {
            foreach (var a in new[] { "Accesorio1", "Accesorio2", "Accesorio3", "Accesorio4", "Accesorio5", "AleronBase", "AleronDelanteroAlternativo", "AleronDelanteroBase", "AleronTraseroAlternativo", "AleronTraseroBase" })
                En<Transform>(coche, ruta + a);
        }

        // "<car>-VolanteDios": the car model the god wheel shows, with its driving helper and wheels.
        public static GameObject CocheVolanteDios(Coches tipo)
        {
            var p = Prefab(tipo + "-VolanteDios", out bool hecho);
            if (hecho) return p;
            foreach (var r in new[] { "helper-conduccion", "Ruedas/SCTire_RL", "Ruedas/SCTire_RR", "Ruedas/SCTire_FL", "Ruedas/SCTire_FR" }) En<Transform>(p.transform, "Offset/" + r);
            foreach (var r in new[] { "RetrovisorDerecho", "RetrovisorIzquierdo" }) En<MeshRenderer>(p.transform, "Offset/Carroceria/" + r);
            Accesorios(p.transform, "Offset/Carroceria/Accesorios/");
            p.AddComponent<PintorDeCoche>().miTipoDeCoche = tipo;
            return Relleno(p);
        }

        // The HUD: "indicadores" (on the wheel, VR) or "CanvasNoVR" (flat screen).
        public static Indicadores Indicadores(string nombre)
        {
            var p = Prefab(nombre, out bool hecho);
            if (hecho) return p.GetComponent<Indicadores>();
            var i = p.AddComponent<Indicadores>();
            i.canvasMisiones = En<Canvas>(p.transform, "CanvasMisiones");
            for (int n = 0; n < 8; n++) En<Transform>(i.canvasMisiones.transform, "m" + n);
            i.wrongWayGO = En<Transform>(p.transform, "WrongWay").gameObject;
            i.wrongWayGO.SetActive(false);
            Relleno(p);
            return i;
        }

        // "PariculasEfectoEnArea": the area-effect particles a car puts on itself, the wave first.
        public static GameObject ParticulasEfectoEnArea()
        {
            var p = Prefab("PariculasEfectoEnArea", out bool hecho);
            if (!hecho) En<ParticleSystem>(p.transform, "OndaMini");
            return p;
        }

        // "pivotPiloto_v3": the player's driver: body mesh, head bone, the remote head and hands the others see.
        public static Piloto PilotoJugador()
        {
            var p = Prefab("pivotPiloto_v3", out bool hecho);
            if (hecho) return p.GetComponent<Piloto>();
            var piloto = p.GetComponent<Piloto>() ?? p.AddComponent<Piloto>();
            En<Transform>(p.transform, "MeshCuerpo");
            piloto.huesoCabeza = En<Transform>(p.transform, "Cabeza");
            piloto.miAnimator = p.AddComponent<Animator>();
            piloto.tCabezaRemota = En<Transform>(p.transform, "CabezaRemota");
            piloto.tManoRemotaDcha = En<ManoRayman>(p.transform, "ManoRemotaDcha").transform;
            piloto.tManoRemotaIzda = En<ManoRayman>(p.transform, "ManoRemotaIzda").transform;
            Relleno(p);
            return piloto;
        }

        // "RuedaPrefab": a visible wheel with its rims, rim colours, tyre and low-detail models.
        public static GameObject Rueda()
        {
            var p = Prefab("RuedaPrefab", out bool hecho);
            if (hecho) return p;
            var r = p.AddComponent<ConfiguradorLlanta>();
            r.llantas = new GameObject[16]; r.coloresLlantas = new GameObject[15];
            for (int i = 0; i < 16; i++) r.llantas[i] = En<Transform>(p.transform, "Llanta" + i).gameObject;
            for (int i = 0; i < 15; i++) r.coloresLlantas[i] = En<Transform>(p.transform, "Color" + i).gameObject;
            r.neumatico = En<MeshRenderer>(p.transform, "Neumatico").gameObject; r.low = En<Transform>(p.transform, "Low").gameObject;
            r.lowKart = En<Transform>(p.transform, "LowKart").gameObject; r.ruedaLow = En<Transform>(p.transform, "RuedaLow").gameObject;
            return p;
        }

        // What the circuit scene holds under iRDS/IRDSManager besides the waypoints: the racing line and the chase camera.
        public static IRDS.Camara.IRDSCarCamera CamaraCircuito(Transform irdsManager)
        {
            En<Transform>(irdsManager, "RacingLine");
            var go = new GameObject("Main_Camera");
            go.SetActive(false);
            go.transform.SetParent(irdsManager, false);
            go.AddComponent<Camera>(); go.AddComponent<AudioListener>(); go.AddComponent<MK.Glow.Legacy.MKGlow>();
            var c = go.AddComponent<IRDS.Camara.IRDSCarCamera>();
            StandIn.Engine.FillPlaceholders(c);
            go.SetActive(true);
            return c;
        }

        // The circuit's track traps (a scene object, "Enemigos/Cube"), here with none of the special ones.
        public static TrampasPistas Trampas() => En<TrampasPistas>(new GameObject("Enemigos").transform, "Cube");

        // The circuit's pit boards (a scene object): a pit per grid slot, each with a board per team, as EleccionCartelEnBoxes finds them.
        public static EleccionCartelEnBoxes CartelesBoxes()
        {
            var go = new GameObject("CartelesBoxes");
            for (int i = 0; i < 8; i++)
                for (int j = 0; j < (int)Equipos.NONE; j++) En<Transform>(go.transform, "pit" + i + "/" + (Equipos)j);
            return go.AddComponent<EleccionCartelEnBoxes>();
        }

        // A car as its network prefab holds it (Resources, by the car's name): body, wheels, physics, photon car, set-up, collisions, iRDS driver.
        public static GameObject Coche(Coches tipo)
        {
            var p = Prefab(tipo.ToString(), out bool hecho);
            if (hecho) return p;
            foreach (var ruta in new[] { "RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo", "RotadorParaAnimacionesCarroceria/Retrovisores", "volante/aro/Box001", "helper-rebufo", "helper-conduccion",
                "Audio/Tire Skid", "Audio/ExplosionEscape", "Audio/Turbo", "Audio/Engine",
                "CameraViews/FrontBumper", "TrailTurboDePuntos", "RotadorParaAnimacionesCarroceria/Volante/helper-manoDcha", "RotadorParaAnimacionesCarroceria/Volante/helper-manoIzda" })
                En<Transform>(p.transform, ruta);
            Accesorios(p.transform, "RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/");
            En<BoxCollider>(p.transform, "colider/Box02");
            foreach (Transform a in p.transform.Find("Audio")) a.gameObject.AddComponent<AudioSource>();
            foreach (var n in new[] { "ParticulasRuedaDerecha", "ParticulasRuedaIzquierda", "ParticulasEscapeDerecho", "ParticulasEscapeIzquierdo", "ParticulasMotor" })
                En<ParticleSystem>(p.transform, "RotadorParaAnimacionesCarroceria/LODsCarroceria/Particulas/" + n);
            En<TextMesh>(p.transform, "RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD0/Matricula/Texto");
            foreach (var r in new[] { "LOD0/RetrovisorDerecho", "LOD0/RetrovisorIzquierdo", "LOD1/RetrovisorDerecho", "LOD1/RetrovisorIzquierdo" })
                En<MeshRenderer>(p.transform, "RotadorParaAnimacionesCarroceria/LODsCarroceria/" + r);
            En<Camera>(p.transform, "RotadorParaAnimacionesCarroceria/Retrovisores/low/camara");
            En<ParticleSystem>(p.transform, "ParticulasAgua");
            foreach (var r in new[] { "RR", "RL", "FR", "FL" }) En<MeshRenderer>(p.transform, "Ruedas/SCTire_" + r + "/LOD0");
            p.AddComponent<LODGroup>();
            var carroceria = En<MeshRenderer>(p.transform, "RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD0/Carroceria");
            carroceria.sharedMaterial = new Material(Shader.Find("Standard"));
            var rb = p.AddComponent<Rigidbody>(); rb.useGravity = false; rb.isKinematic = true; rb.mass = 800;
            p.AddComponent<PhotonView>();
            var entradas = p.AddComponent<IRDSCarControllInput>();
            var vc = p.AddComponent<EVP.VehicleController>();
            vc.maxSpeedForward = 30; vc.maxDriveForce = 2000; vc.maxBrakeForce = 3000; vc.tireFriction = 1;
            vc.wheels = Array.ConvertAll(new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" },
                n => new EVP.Wheel { wheelCollider = En<WheelCollider>(p.transform, "WheelColliders/" + n), steer = n.Contains("F"), drive = true, brake = true });
            foreach (var t in new[] { typeof(EVP.VehicleStandardInput), typeof(EVP.VehicleVisualEffects), typeof(EVP.VehicleTireEffects), typeof(EVP.RigidbodyPause) }) p.AddComponent(t);
            p.AddComponent<EVP.VehicleAudio>().engineExtras.turboAudioSource = p.transform.Find("Audio/Turbo").GetComponent<AudioSource>();
            var cp = p.AddComponent<CochePhoton>();
            cp.miTipoDeCoche = tipo;
            cp.renderersCarroceria = new MeshRenderer[3];
            var cfg = p.AddComponent<ConfiguracionKart>();
            cfg.renderersCarroceria = new[] { carroceria };
            cfg.tVolante = p.transform.Find("volante");
            cfg.meshes = p.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria");
            p.AddComponent<ColisionesCoche>();
            p.AddComponent<IRDSNavigateTWaypoints>();
            var ia = p.AddComponent<IRDSCarControllerAI>();
            var edys = p.AddComponent<IRDSCarControllInputEdys>();
            edys.carAI = ia; edys.carInputs = entradas; edys.frontWheels = new Transform[0];
            ia.cochePhoton = cp; ia.isExternalCarPhysics = true; entradas.body = rb;
            p.AddComponent<PintorDeCoche>().miTipoDeCoche = tipo;
            return p;
        }
    }
}
