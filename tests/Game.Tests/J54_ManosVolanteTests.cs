using System.Reflection;
using EVP;
using RootMotion.FinalIK;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J54: with both VR hands, a hand that grabs the wheel ring and moves along it turns the wheel: steering, then throttle and brake.
    public class J54_ManosVolanteTests : PruebaPlataforma
    {
        GameManager gm;
        MovimientoManos manos;
        Transform sensorDcha, sensorIzda, volanteRef;

        // The race scene as GameManager's race start leaves it for the player's hands: kart, god-wheel with its point ring, sensors, hands.
        void Escena(GameManager.estadosDelJuego estado = GameManager.estadosDelJuego.EnCarrera)
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.dosManos;
            Crear<AccionesJugador>();
            gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            gm.estadoActualDelJuego = estado;
            var player = new GameObject("Player"); player.SetActive(false);
            gm.playerGenerico = player.AddComponent<PlayerSteamSimulado>();
            gm.playerGenerico.tipoControlesVR = PlayerGenerico.TipoControlesVR.dosManos;
            gm.playerGenerico.tOrejas = new GameObject("Orejas").transform;

            var kart = new GameObject("Kart"); kart.SetActive(false);
            new GameObject("helper-conduccion").transform.SetParent(kart.transform, false);
            kart.AddComponent<Rigidbody>().useGravity = false;
            kart.AddComponent<VehicleController>().enabled = false;
            kart.AddComponent<CochePhoton>().enabled = false;
            var cfg = kart.AddComponent<ConfiguracionKart>(); cfg.enabled = false;
            cfg.startTerminado = true;
            cfg.miColisionesCoche = kart.AddComponent<ColisionesCoche>(); cfg.miColisionesCoche.enabled = false;
            var piloto = new GameObject("Piloto"); piloto.SetActive(false);
            cfg.piloto = piloto.AddComponent<Piloto>();
            cfg.piloto.limbManoDcha = piloto.AddComponent<LimbIK>();
            kart.SetActive(true);
            gm.tJugador = kart.transform;
            gm.miCochePhoton = kart.GetComponent<CochePhoton>();

            // The god-wheel: pivot/volanteReferencia holds the point ring around its centre (radius 0.2), pivot/Volante the visual wheel.
            var volante = new GameObject("VolanteDios").transform;
            volante.position = new Vector3(0f, 1f, 0.5f);
            var pivot = Hijo(volante, "pivot");
            volanteRef = Hijo(pivot, "volanteReferencia");
            var c = volanteRef.gameObject.AddComponent<ConstelacionPuntos>();
            c.tCentro = Hijo(volanteRef, "centro");
            c.tNorte = Hijo(volanteRef, "norte"); c.tNorte.localPosition = new Vector3(0f, 0.2f, 0f);
            c.tPuntosReferenciaVolante = Hijo(volanteRef, "puntos");
            var visual = Hijo(pivot, "Volante");
            Hijo(visual, "helper-manoDcha"); Hijo(visual, "helper-manoIzda");
            gm.tVolante = volante;

            sensorDcha = gm.tSensorCorregidoManoDcha = new GameObject("SensorDcha").transform;
            sensorIzda = gm.tSensorCorregidoManoIzda = new GameObject("SensorIzda").transform;
            sensorDcha.position = sensorIzda.position = new Vector3(0f, 3f, 0f);
            gm.tManoDchaVisible = new GameObject("ManoDcha").transform;
            gm.tManoIzdaVisible = new GameObject("ManoIzda").transform;
            gm.manoRaymanDcha = Mano("ManoRaymanDcha");
            gm.manoRaymanIzda = Mano("ManoRaymanIzda");

            var mm = new GameObject("MovimientoManos"); mm.SetActive(false);
            manos = gm.movimientoManos = mm.AddComponent<MovimientoManos>();
            typeof(GameManager).GetMethod("ColocarOrejasYActualizarReferenciasVolante", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gm, null);
            gm.inicializacionCircuitoOK = true;
            mm.SetActive(true);
            Engine.RunFrames(3);
        }

        static Transform Hijo(Transform padre, string nombre) { var t = new GameObject(nombre).transform; t.SetParent(padre, false); return t; }

        static ManoRayman Mano(string nombre)
        {
            var go = new GameObject(nombre); go.SetActive(false);
            var m = go.AddComponent<ManoRayman>();
            m.miAnimator = go.AddComponent<Animator>();
            return m;
        }

        Vector3 Punto(int i) => manos.arrayPuntosVolante[i].position;

        [Fact]
        public void Agarrar_el_volante_y_girarlo_con_la_mano_gira_el_kart()
        {
            Escena();
            var coche = gm.tJugador.GetComponent<VehicleController>();
            Assert.Equal(36, manos.arrayPuntosVolante.Length);
            sensorDcha.position = Punto(0);
            Engine.RunFrames(1);
            Assert.True(manos.manoDchaAnclada);
            Assert.Equal(0f, coche.steerInput, 3);
            for (int i = 1; i <= 4; i++) { sensorDcha.position = Punto(i); Engine.RunFrames(1); }
            var giro = coche.steerInput;
            Assert.NotEqual(0f, giro);
            for (int i = 3; i >= 0; i--) { sensorDcha.position = Punto(i); Engine.RunFrames(1); }
            for (int i = 35; i >= 32; i--) { sensorDcha.position = Punto(i); Engine.RunFrames(1); }
            Assert.Equal(-giro, coche.steerInput, 2);

            sensorDcha.position = new Vector3(0f, 3f, 0f);
            Engine.RunFrames(1);
            Assert.False(manos.manoDchaAnclada);
            Assert.Equal(0f, coche.steerInput, 3);

            AccionesJugador.instance.gas = 1f;
            Engine.RunFrames(1);
            Assert.Equal(1f, coche.throttleInput);
            AccionesJugador.instance.gas = 0f; AccionesJugador.instance.freno = 1f;
            Engine.RunFrames(1);
            Assert.Equal(-1f, coche.throttleInput);
        }

        [Fact]
        public void El_volante_no_pasa_de_su_giro_maximo_y_en_la_salida_se_frena_y_carga_el_turbo()
        {
            Escena(GameManager.estadosDelJuego.IniciandoCarrera);
            var coche = gm.tJugador.GetComponent<VehicleController>();
            sensorIzda.position = Punto(0);
            Engine.RunFrames(1);
            for (int i = 1; i <= 15; i++) { sensorIzda.position = Punto(i); Engine.RunFrames(1); }
            Assert.Equal(0.5f, Mathf.Abs(coche.steerInput), 2);
            Assert.Equal(1f, coche.handbrakeInput);
            AccionesJugador.instance.gas = 1f;
            Engine.RunSeconds(0.2f);
            Assert.InRange(gm.miCochePhoton.acumulacionParaTurboSalida, 0.3f, 0.7f);
            AccionesJugador.instance.gas = 0f;
            Engine.RunSeconds(0.2f);
            Assert.Equal(0f, gm.miCochePhoton.acumulacionParaTurboSalida);
        }
    }
}
