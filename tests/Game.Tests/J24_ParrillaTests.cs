using System.Linq;
using IRDS.AI;
using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J24: GameManager.CorutinaInicializarPartida sets up an offline race from the bundle prefabs (hands, player rig, god wheel, HUD),
    // then InstanciarCoches puts the player and the AI cars on the grid of the circuit (PruebaCarrera's loop), each in its role.
    public class J24_ParrillaTests : PruebaCarrera, System.IDisposable
    {
        public new void Dispose()
        {
            base.Dispose();
            CarPainter.intance = null; TrampasPistas.instace = null; TelevisionManager.instance = null;
        }

        // What the "dinamicas" bundle, Resources and the circuit scene hold for the set-up; the GameManager prefab's upgrade manager.
        void Prefabs(string hud)
        {
            PrefabsDinamicas.Manos();
            PrefabsDinamicas.Jugador<PlayerSteamVR>("PlayerSteam");
            gm.prefabVolanteDios = PrefabsDinamicas.VolanteDios();
            PrefabsDinamicas.Indicadores(hud);
            for (int i = 0; i < System.Enum.GetNames(typeof(Coches)).Length - 1; i++) PrefabsDinamicas.Coche((Coches)i);
            gm.particulasPowerUps = new[] { "buff0", "buffSin", "buffCon" }.Select(n => Resources.Load<ParticleSystem>(n).gameObject).ToArray();
            PiezasPowerups.PrefabPilotoIA();
            PrefabsDinamicas.PilotoJugador();
            PrefabsDinamicas.ParticulasEfectoEnArea();
            PrefabsDinamicas.Rueda();
            PrefabsDinamicas.CartelesBoxes();
            PrefabsDinamicas.Trampas();
            Television();
            PrefabsDinamicas.CamaraCircuito(GameObject.Find("iRDS").transform.Find("IRDSManager"));
            PrefabsDinamicas.CocheVolanteDios(gm.DimeMiCoche());
            Engine.CreateSceneObject("CarPainter", typeof(CarPainter));
            gm.GetComponent<ControladorNiebla>().profilesSegunNiveles = Enumerable.Range(0, 23).Select(_ => ScriptableObject.CreateInstance<VolumetricFogAndMist.VolumetricFogProfile>()).ToArray();
            gm.gestorMejoras = gm.gameObject.AddComponent<GestorMejorasTaller>();
            Engine.FillPlaceholders(gm.gestorMejoras);
            Engine.RunSeconds(1);
        }

        ConfiguracionKart[] Montar(Config.ModosDeJuego modo, string hud = "indicadores")
        {
            Config.modoDeJuego = modo;
            Prefabs(hud);
            gm.StartCoroutine("CorutinaInicializarPartida");
            Engine.RunSeconds(2);
            return Object.FindObjectsOfType<ConfiguracionKart>();
        }

        static Transform Hueco(int i) => IRDSPlaceCars.Instance.gridPositions[i];

        [Fact]
        public void Carrera_rapida_pone_jugador_e_IAs_en_la_parrilla_con_sus_papeles_y_nombres()
        {
            Config.dificultadIA = 15;
            var coches = Montar(Config.ModosDeJuego.carreraRapida);
            Assert.Equal(Config.cantidadDeIAs + 1, coches.Length);
            var jugador = coches.Single(c => c.soyJugador);
            Assert.Same(gm.configKartJugador, jugador);
            Assert.Same(jugador.GetComponent<IRDSCarControllerAI>(), IRDSStatistics.GetCurrentCar());
            Assert.Equal(Hueco(Config.cantidadDeIAs + 1).position, jugador.transform.position);
            Assert.Equal(ConfiguracionKart.EstadoKart.ConduceJugadorConMandoEnKart, Leer<ConfiguracionKart.EstadoKart>(jugador, "estadoKart"));
            var ias = coches.Where(c => !c.soyJugador).ToArray();
            for (int i = 0; i < ias.Length; i++)
            {
                var ia = ias.Single(c => c.transform.position == Hueco(i + 1).position);
                Assert.Equal(ConfiguracionKart.EstadoKart.ConduceIA, Leer<ConfiguracionKart.EstadoKart>(ia, "estadoKart"));
                Assert.Equal(Progreso.PlayerProgreso.instance.nombresPilotosIAEnTorneo[i], ia.GetComponent<CochePhoton>().datosPiloto.nombre);
            }
            Assert.Same(gm.tVolante, gm.tIndicadores.parent);
            Assert.True(gm.haEmpezado);
        }

        // Career, tutorial not done: the rivals are formulas, none with the player's car, each driver named after his own car.
        [Fact]
        public void Carrera_offline_sin_tutorial_formulas_sin_el_coche_del_jugador_y_pilotos_de_su_coche()
        {
            PersistentDataManager.SetInt("CochePersonal", (int)Coches.F1_Eagle);
            var ias = Montar(Config.ModosDeJuego.carreraOffline).Where(c => !c.soyJugador).Select(c => c.GetComponent<CochePhoton>()).ToArray();
            Assert.Equal(Config.cantidadDeIAs, ias.Length);
            Assert.All(ias, c => Assert.InRange((int)c.miTipoDeCoche, 20, 29));
            Assert.DoesNotContain(ias, c => c.miTipoDeCoche == Coches.F1_Eagle);
            Assert.All(ias, c => Assert.Equal(gm.pilotoDelCoche(c.miTipoDeCoche), c.datosPiloto.nombre));
        }

        // Tutorial done, difficulty 2: the rivals are street cars, without the five slow ones.
        [Fact]
        public void Con_tutorial_hecho_en_dificultad_2_los_rivales_son_de_calle_sin_los_lentos()
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            Progreso.PlayerProgreso.instance.dificultadActual = 2;
            var ias = Montar(Config.ModosDeJuego.carreraOffline).Where(c => !c.soyJugador).Select(c => c.GetComponent<CochePhoton>().miTipoDeCoche).ToArray();
            Assert.Equal(Config.cantidadDeIAs, ias.Length);
            Assert.All(ias, c => Assert.InRange((int)c, 0, 19));
            Assert.Empty(ias.Intersect(new[] { Coches.Mini, Coches.Furgo, Coches.Escarabajo, Coches.Citroen2Caballos, Coches.Kart }));
        }

        // Hard difficulty: each rival's rank is the hard step (15) over his grid-based base (3 give or take 3) and 4.
        [Fact]
        public void En_dificil_los_rivales_llevan_el_rango_de_dificil()
        {
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
            var ias = Montar(Config.ModosDeJuego.carreraOffline).Where(c => !c.soyJugador).ToArray();
            Assert.All(ias, c => Assert.InRange(c.GetComponent<CochePhoton>().datosPiloto.rango, 19, 25));
        }

        // Flat screen on Oculus: the Oculus player rig and the flat-screen HUD, which stays off the wheel; the arcade driver is not looked for.
        [Fact]
        public void Sin_VR_en_Oculus_monta_su_jugador_y_el_HUD_de_pantalla_fuera_del_volante()
        {
            Config.juegoSinVR = true;
            Config.plataforma = GameManager.PlataformaJuego.Oculus;
            PrefabsDinamicas.Jugador<PlayerOpenVR>("PlayerOpenVR");
            Montar(Config.ModosDeJuego.carreraRapida, "CanvasNoVR");
            Assert.IsType<PlayerOpenVR>(gm.playerGenerico);
            Assert.Equal("CanvasNoVR(Clone)", gm.indicadores.name);
            Assert.Null(gm.tIndicadores.parent);
            Assert.Null(gm.pilotoRecreativa);
        }
    }
}
