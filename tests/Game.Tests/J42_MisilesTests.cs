using StandIn;
using UnityEngine;
using Xunit;
using static Game.Tests.PiezasEfectos;

namespace Game.Tests
{
    // J42: the bazooka fusions: the triple at the three nearest karts, the homing one at the leader with its marker, and the alert of the targeted player.
    public class J42_MisilesTests : PruebaEnemigos
    {
        public J42_MisilesTests()
        {
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            Crear<AccionesJugador>();
            J42_BazokaTests.PrefabMisil();
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Debugs.kDebugDeshabilitarRespawnIAPorQuieto = true;
        }

        protected override void Limpiar()
        {
            base.Limpiar();
            AccionesJugador.instance = null;
        }

        // The bazooka the AI pilot holds, as the hand prefab has it: the fusion models and, under "Mirilla", the bazooka with its muzzle and sights.
        static Bazoka BazokaEnMano(ColisionesCoche kart)
        {
            var raiz = new GameObject("bazoka");
            raiz.SetActive(false);
            raiz.transform.SetParent(kart.transform, false);
            var mutacion = raiz.AddComponent<MutacionBazoka>();
            mutacion.objetoLanzable = false;
            mutacion.modelos = new GameObject[5];
            for (int i = 0; i < 5; i++) mutacion.modelos[i] = Hijo(raiz.transform, "modelo" + i);
            mutacion.meshes = new MeshRenderer[0];
            var bazoka = Hijo(raiz.transform, "Mirilla").AddComponent<Bazoka>();
            bazoka.colisionesCoche = kart;
            bazoka.misilPos = Hijo(bazoka.transform, "boca").transform;
            bazoka.misilPos.localPosition = new Vector3(0, 2, 3);
            bazoka.indicadores = new[] { Hijo(bazoka.transform, "i0").AddComponent<SpriteRenderer>(), Hijo(bazoka.transform, "i1").AddComponent<SpriteRenderer>(), Hijo(bazoka.transform, "i2").AddComponent<SpriteRenderer>() };
            Engine.FillPlaceholders(mutacion);
            Engine.FillPlaceholders(bazoka);
            kart.GetComponent<ConfiguracionKart>().tBazokaMano = raiz.transform;
            return bazoka;
        }

        // The AI driver gets a bazooka, fuses it with this power-up, its AI tick aims, and its throwing animation fires.
        static void IADispara(ColisionesCoche ia, Powerup.TipoPowerup fusion)
        {
            BazokaEnMano(ia);
            ia.CogerIAPowerupEnMano(Powerup.TipoPowerup.bazoka);
            ia.configKart.MutarPorTrigger(fusion);
            Assert.Equal(Powerup.SaberLaFusionQueDa(Powerup.TipoPowerup.bazoka, fusion), ia.powerupIAActualMano);
            var anim = ia.configKart.piloto.miAnimator;
            for (int i = 0; i < 800 && !anim.GetBool("DispararArriba"); i++) Engine.Step();
            Assert.True(anim.GetBool("DispararArriba"));
            ia.configKart.piloto.animacionesPiloto.DispararBazoka();
        }

        [Fact]
        public void IA_con_bazoka_triple_dispara_un_misil_a_cada_uno_de_los_tres_mas_cercanos_y_los_revienta()
        {
            var ia = KartEnSuelo("ia", Vector3.zero, 4);
            var cercanos = new[] { KartEnSuelo("a", new Vector3(-15, 0, 30), 1), KartEnSuelo("b", new Vector3(0, 0, 35), 2), KartEnSuelo("c", new Vector3(15, 0, 30), 3) };
            var lejos = KartEnSuelo("lejos", new Vector3(0, 0, -200), 5);
            IADispara(ia, Powerup.TipoPowerup.pocionmini);
            Engine.RunFrames(14);
            var misiles = Object.FindObjectsOfType<AimMisiles>();
            Assert.Equal(3, misiles.Length);
            foreach (var k in cercanos) Assert.Contains(misiles, m => m.target == k.transform);
            Engine.RunSeconds(1.2f);
            foreach (var k in cercanos) Assert.True(k.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(lejos.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(ia.m_cochePhoton.sufriendoExplosionBomba);
            ia.configKart.piloto.animacionesPiloto.FinDisparar();
            Engine.RunSeconds(0.3f);
            Assert.Equal(Powerup.TipoPowerup.ninguno, ia.powerupIAActualMano);
        }

        [Fact]
        public void IA_con_bazoka_turbo_dispara_al_primero_y_el_misil_atraviesa_al_de_en_medio()
        {
            var ia = KartEnSuelo("ia", Vector3.zero, 3);
            var segundo = KartEnSuelo("segundo", new Vector3(0, 0, 6), 2);
            var lider = KartEnSuelo("lider", new Vector3(0, 0, 70), 1);
            IADispara(ia, Powerup.TipoPowerup.brirero);
            Engine.RunFrames(4);
            var misil = Object.FindObjectOfType<AimMisiles>();
            Assert.Same(lider.transform, misil.target);
            Engine.RunSeconds(0.3f);
            Assert.True(misil != null);
            Assert.False(segundo.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(1.2f);
            Assert.True(misil == null);
            Assert.True(lider.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(segundo.m_cochePhoton.sufriendoExplosionBomba);
        }

        [Fact]
        public void Bazoka_turbo_del_jugador_marca_al_primero_mirando_al_jugador_y_dispara_tras_su_cuenta_atras()
        {
            Resources.Load<IndicadorCocheMisil>("MarcadorBazoka");
            var lider = KartEnSuelo("lider", new Vector3(0, 0, 80), 1);
            var jugador = PiezasCarrera.Kart("jugador", Vector3.zero, true);
            var pv = jugador.GetComponent<PhotonView>();
            PartidaSync.instance.datosCoches[pv.viewID] = new PartidaSync.DatosOnlineKart(2, 1, 1, 0, pv.viewID, 0, 1, 0);
            PartidaSync.instance.cochesEnPista.Add(pv);
            gm.tJugador = Hijo(jugador.transform, "cabeza").transform;
            gm.tJugador.localPosition = new Vector3(0, 1.5f, 0);
            gm.playerGenerico = PruebaPlataforma.Jugador<PlayerSteamSimulado>("player");
            gm.configKartJugador = jugador.GetComponent<ConfiguracionKart>();
            var bazoka = BazokaEnMano(jugador);
            bazoka.deJugador = bazoka.enLaMano = true;
            bazoka.transform.parent.GetComponent<Mutacion>().tipo = Powerup.TipoPowerup.bazokaBrirero;
            bazoka.transform.parent.gameObject.SetActive(true);
            Engine.RunSeconds(1.6f);
            var marcador = lider.transform.Find("MarcadorBazoka(Clone)");
            Assert.True(marcador.gameObject.activeSelf);
            Assert.Same(gm.tJugador, marcador.GetComponent<IndicadorCocheMisil>().dueño);
            Assert.True(Vector3.Angle(marcador.forward, gm.tJugador.position - marcador.position) < 1f);
            Engine.RunSeconds(4f);
            Assert.Equal("1", bazoka.indicadorCuentaAtras.text);
            Assert.Null(Object.FindObjectOfType<AimMisiles>());
            Engine.RunSeconds(0.6f);
            var misil = Object.FindObjectOfType<AimMisiles>();
            Assert.Same(lider.transform, misil.target);
            Assert.False(marcador.gameObject.activeSelf);
        }

        [Fact]
        public void Misil_que_va_a_por_el_jugador_le_enciende_la_alerta_hasta_que_revienta()
        {
            var ia = KartEnSuelo("ia", Vector3.zero, 2);
            var jugador = PiezasCarrera.Kart("jugador", new Vector3(0, 0, 60), true);
            var pv = jugador.GetComponent<PhotonView>();
            PartidaSync.instance.cochesEnPista.Add(pv);
            gm.indicadores = PiezasCarrera.Apagado<Indicadores>();
            gm.indicadores.alertaMisilGO = new GameObject("alerta misil");
            gm.indicadores.alertaMisilGO.SetActive(false);
            ia.m_cochePhoton.EnviarEventoMisil(pv.viewID, Powerup.TipoPowerup.bazoka, new Vector3(0, 2, 3), Quaternion.identity);
            Engine.RunFrames(4);
            Assert.False(gm.indicadores.alertaMisilGO.activeSelf);
            Engine.RunSeconds(0.2f);
            Assert.True(gm.indicadores.alertaMisilGO.activeSelf);
            Engine.RunSeconds(1f);
            Assert.Null(Object.FindObjectOfType<AimMisiles>());
            Assert.False(gm.indicadores.alertaMisilGO.activeSelf);
        }
    }
}
