using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J55: an online race on the master (PruebaCarrera's circuit, the cars from their network prefabs): other clients join and leave its Photon room.
    public class J55_SalaOnlineTests : PruebaCarrera
    {
        ManagerPantallaPause pausa;

        // The online room this client created (the master), and the race set up in it from the bundle prefabs.
        void CarreraOnline()
        {
            PhotonNetwork.offlineMode = false;
            PhotonNetwork.ConnectUsingSettings("1.9_1");
            PhotonNetwork.CreateRoom("sala");
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
            Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraRapidaOnline;
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.platano };
            PrefabsDinamicas.Manos();
            PrefabsDinamicas.Jugador<PlayerSteamVR>("PlayerSteam");
            gm.prefabVolanteDios = PrefabsDinamicas.VolanteDios();
            PrefabsDinamicas.Indicadores("indicadores");
            for (int i = 0; i < System.Enum.GetNames(typeof(Coches)).Length - 1; i++) PrefabsDinamicas.Coche((Coches)i);
            PartesDelMini();
            gm.gestorMejoras = gm.gameObject.AddComponent<GestorMejorasTaller>();
            Engine.FillPlaceholders(gm.gestorMejoras);
            foreach (var n in new[] { "ParticulasDesaparicionPiloto", "ParticulasHumoInfinitas" }) Resources.Load<GameObject>(n).AddComponent<ParticleSystem>();
            gm.particulasPowerUps = new[] { "aplastar", "suspension", "buff", "explosion" }.Select(n => Resources.Load<GameObject>(n)).ToArray();
            Television();
            pausa = PantallaPausa();
            PrefabsDinamicas.CartelesBoxes();
            Engine.RunFrames(1);
            gm.StartCoroutine("CorutinaInicializarPartida");
            for (int i = 0; i < 100 && gm.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera; i++) Engine.RunSeconds(0.2f); // the countdown
        }

        // What the Mini's prefab holds beyond the race parts (accessories, painter, engine sound, water particles, boost trail), and the bundle's
        // area-effect particles and name-over-the-head billboard its CochePhoton.Start takes.
        static void PartesDelMini()
        {
            var p = PrefabsDinamicas.Coche(Coches.Mini).transform;
            foreach (var n in new[] { "Accesorio1", "Accesorio2", "Accesorio3", "Accesorio4", "AleronBase" }) PrefabsDinamicas.En<Transform>(p, "RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/" + n);
            p.gameObject.AddComponent<PintorDeCoche>().miTipoDeCoche = Coches.Mini;
            PrefabsDinamicas.En<AudioSource>(p, "Audio/Engine");
            PrefabsDinamicas.En<ParticleSystem>(p, "ParticulasAgua");
            PrefabsDinamicas.En<Transform>(p, "TrailTurboDePuntos");
            PrefabsDinamicas.ParticulasEfectoEnArea();
            var info = Resources.Load<GameObject>("nombreEnCabezaJugadorFantasma").AddComponent<InfoJugadorFantasmaEnLaCabeza>();
            info.canvas = PrefabsDinamicas.En<CanvasGroup>(info.transform, "Canvas");
            info.textoNombre = PrefabsDinamicas.En<UnityEngine.UI.Text>(info.canvas.transform, "Nombre");
            info.textoRango = PrefabsDinamicas.En<UnityEngine.UI.Text>(info.canvas.transform, "Rango");
            info.textoRangoCoche = PrefabsDinamicas.En<UnityEngine.UI.Text>(info.canvas.transform, "RangoCoche");
            info.imgRango = PrefabsDinamicas.En<UnityEngine.UI.Image>(info.canvas.transform, "IconoRango");
            info.tipoCocheSp = PrefabsDinamicas.En<UnityEngine.UI.Image>(info.canvas.transform, "IconoCoche");
            info.altavoz = PrefabsDinamicas.En<UnityEngine.UI.Image>(info.canvas.transform, "Altavoz");
            info.rangos = new[] { "bronce", "plata", "oro" }.Select(n => Resources.Load<Sprite>("rango-" + n)).ToArray();
            info.tiposCocheSp = new[] { "normal", "raro", "epico" }.Select(n => Resources.Load<Sprite>("coche-" + n)).ToArray();
        }

        // Another client joins the room and sends the master its driver's data, as its GameManager.InicializarPartida does.
        static PhotonPlayer Entra()
        {
            var otro = PhotonRoom.Join("Otro");
            PartidaSync.instance.photonView.RPC("EventoConocerDatosDeLosCochesRivales", PhotonTargets.MasterClient, otro.ID, (int)Coches.Mini, 12, 3, "Ana", "ANA-123", "flags_team_3", 0, 1);
            Engine.RunSeconds(2);
            return otro;
        }

        static CochePhoton KartDe(string nombre) => Object.FindObjectsOfType<CochePhoton>().SingleOrDefault(c => c.name == nombre);

        [Fact]
        public void Un_jugador_que_entra_en_la_sala_pone_su_kart_en_lugar_de_la_ultima_IA()
        {
            CarreraOnline();
            var sync = PartidaSync.instance;
            int ultimaIA = gm.EncontrarUltimoCocheIA(), karts = sync.datosCoches.Count;
            var otro = Entra();
            var suyo = KartDe("Mini_RivalOnline");
            Assert.Equal("Ana", suyo.datosPiloto.nombre);
            Assert.Equal(karts, sync.datosCoches.Count);
            Assert.False(sync.datosCoches.ContainsKey(ultimaIA));
            Assert.True(PhotonView.Find(ultimaIA) == null);
            Assert.Equal(otro.ID, sync.datosCoches[suyo.photonView.viewID].ownerId);
            // Over the kart, the player's name, rank and car level.
            var cartel = suyo.GetComponentInChildren<InfoJugadorFantasmaEnLaCabeza>();
            Assert.Equal(("Ana", "12", "03"), (cartel.textoNombre.text, cartel.textoRango.text, cartel.textoRangoCoche.text));
        }

        [Fact]
        public void Si_un_jugador_se_va_en_la_carrera_de_espera_una_IA_ocupa_su_puesto()
        {
            CarreraOnline();
            var otro = Entra();
            var suyo = KartDe("Mini_RivalOnline");
            int puesto = suyo.posSalida, karts = PartidaSync.instance.datosCoches.Count, vista = suyo.photonView.viewID;
            gm.CambiarDeEstado(GameManager.estadosDelJuego.EnCarreraDeEspera); // the warm-up race while players gather

            PhotonRoom.Leave(otro);
            Engine.RunFrames(2);
            Assert.True(suyo == null);
            var ia = Object.FindObjectsOfType<CochePhoton>().Single(c => c.posSalida == puesto);
            Assert.EndsWith("_IA", ia.name);
            Assert.Equal(1, PartidaSync.instance.datosCoches[ia.photonView.viewID].esDeIA);
            Assert.Equal(karts, PartidaSync.instance.datosCoches.Count);
            Assert.False(gm.cochesEnCircuito.ContainsKey(vista)); // the race's car table drops the leaver's kart
            Assert.Equal(karts, gm.cochesEnCircuito.Count);
        }

        [Fact]
        public void El_master_que_sale_de_la_carrera_pasa_la_partida_al_otro_jugador()
        {
            CarreraOnline();
            var otro = Entra();
            var claves = PartidaSync.instance.datosCoches.Keys.ToArray();
            pausa.AccionBoton((int)ManagerPantallaPause.BotonesPausa.salir);
            Engine.RunSeconds(1.5f);
            var paso = PhotonRoom.Sent.Single(r => r.method == "EventoDarTodosLosDatosAlNuevoMasterAlDesconectarseElViejoMaster");
            Assert.Same(otro, paso.to);
            Assert.Equal(claves, (int[])paso.args[4]);
            // The AI karts go to the new master, the players' karts stay with their owners.
            var duenos = (int[])paso.args[7];
            var ia = (int[])paso.args[11];
            for (int i = 0; i < claves.Length; i++)
                Assert.Equal(ia[i] == 1 ? otro.ID : PartidaSync.instance.datosCoches[claves[i]].ownerId, duenos[i]);
            Assert.Contains(1, ia);
        }

        [Fact]
        public void La_mano_de_un_rival_online_enseña_el_powerup_que_lleva()
        {
            PantallaPausa(); // the circuit scene, with the "powerups" props prefab
            var piloto = new GameObject("pivotPiloto_v3");
            piloto.SetActive(false);
            var p = piloto.AddComponent<Piloto>();
            p.limbCabeza = piloto.AddComponent<RootMotion.FinalIK.LimbIK>(); // a player's driver, not the AI's
            var go = new GameObject("mano-izda");
            go.SetActive(false);
            var mano = go.AddComponent<ManoOnline>();
            mano.piloto = p;
            go.SetActive(true);
            Engine.RunFrames(2);
            Assert.Equal(go.transform, mano.tPocimaMaxi.parent);
            Assert.False(mano.tPocimaMaxi.gameObject.activeSelf);

            mano.EncenderObjetoPowerupQueToque(Powerup.TipoPowerup.pocionmaxi); // as the driver's Update does when the network says so
            Assert.True(mano.tPocimaMaxi.gameObject.activeSelf);
            Assert.Equal(new Vector3(0.008f, -0.189f, -0.05f), mano.tPocimaMaxi.localPosition);
            Assert.Single(new[] { mano.tLata, mano.tEscudo, mano.tPocimaMini, mano.tPocimaMaxi, mano.tGallina, mano.tPlatano, mano.tBazoka, mano.tTocho, mano.tHielo }, t => t.gameObject.activeSelf);
        }
    }
}
