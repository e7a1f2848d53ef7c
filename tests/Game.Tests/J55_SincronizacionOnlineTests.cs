using System;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The race's singletons put back after each test.
    public abstract class PruebaOnline : PruebaPlataforma, IDisposable
    {
        public new void Dispose()
        {
            base.Dispose();
            GameManager.instance = null; PartidaSync.instance = null; Progreso.PlayerProgreso.instance = null;
            PhotonNetwork.offlineMode = false;
            Debugs.kForzarEnemigo = default;
        }
    }

    // J55: kart data written by one client's objects in the Photon stream is read and applied by another client's copies.
    public class J55_SincronizacionTests : PruebaOnline
    {
        GameManager Juego()
        {
            HelperCustomTypesPhoton.RegistrarTipos();
            var gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            return gm;
        }

        static object[] Enviar(Action<PhotonStream, PhotonMessageInfo> escribir)
        {
            var s = new PhotonStream(true, null);
            escribir(s, default);
            return s.ToArray();
        }

        [Fact]
        public void La_tabla_de_karts_del_master_llega_entera_a_otro_cliente()
        {
            Juego();
            var master = new GameObject("partida-sync").AddComponent<PartidaSync>();
            master.enabled = false;
            master.datosCoches.Add(1001, new PartidaSync.DatosOnlineKart(2, 1, 1, 0, 1001, 14, 0, 0, 250));
            master.datosCoches.Add(2001, new PartidaSync.DatosOnlineKart(1, 2, 2, 1, 2001, 3, 1, 2));
            var datos = Enviar(master.OnPhotonSerializeView);

            var cliente = new GameObject("partida-sync (cliente)").AddComponent<PartidaSync>();
            cliente.enabled = false;
            cliente.OnPhotonSerializeView(new PhotonStream(false, datos), default);
            Assert.Equal(new[] { 1001, 2001 }, cliente.datosCoches.Keys);
            var k = cliente.datosCoches[2001];
            Assert.Equal((1, 2, 2, 1, 2001, 3, 1, 2, 1000), (k.posicion, k.vueltaActual, k.ownerId, k.touringkartsId, k.idPhoton, k.waypointActual, k.esDeIA, k.campoAuxiliar, k.derrape));
            Assert.Equal(250, cliente.datosCoches[1001].derrape);
        }

        // A kart's network copy: body, visual wheels, engine sound, physics; owned by another player.
        static CochePhoton Kart(string nombre, int vista)
        {
            var go = new GameObject(nombre);
            go.SetActive(false);
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<PhotonView>().viewID = vista;
            var cp = go.AddComponent<CochePhoton>();
            cp.enabled = false;
            Poner(cp, "sonidoMotor", go.AddComponent<AudioSource>());
            Poner(cp, "miRigidBody", go.GetComponent<Rigidbody>());
            foreach (var r in new[] { "FR", "FL", "RR", "RL" })
            {
                var t = new GameObject("Rueda" + r).transform;
                t.SetParent(go.transform, false);
                Poner(cp, "tRuedaVisual" + r, t);
                if (r[0] == 'R') Poner(cp, "tPivotRuedaVisual" + r, t);
            }
            go.SetActive(true);
            return cp;
        }

        [Fact]
        public void La_copia_de_un_kart_remoto_se_pone_donde_lo_manda_su_dueno()
        {
            Juego();
            var mio = Kart("Kart", 1001);
            mio.transform.position = new Vector3(12f, 0.5f, -40f);
            mio.transform.rotation = Quaternion.Euler(0f, 75f, 0f);
            mio.transform.Find("RuedaFR").localRotation = Quaternion.Euler(0f, 20f, 0f);
            Poner(mio, "acumulacionParaTurboSalida", 0f);
            var datos = Enviar(mio.OnPhotonSerializeView);

            var copia = Kart("Kart (remoto)", 2001);
            Assert.False(copia.photonView.isMine);
            copia.OnPhotonSerializeView(new PhotonStream(false, datos), default);
            copia.FixedUpdate(); // the engine's fixed step on the remote copy
            Assert.Equal(mio.transform.position, copia.transform.position);
            Assert.Equal(mio.transform.rotation, copia.transform.rotation);
            Assert.Equal(Quaternion.Euler(0f, 20f, 0f), copia.transform.Find("RuedaFR").localRotation);
        }

        [Fact]
        public void El_aviso_de_que_otro_coge_una_caja_la_lleva_a_la_mano_de_su_piloto()
        {
            PiezasPowerups.Juego().enabled = false;
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("offline");
            new GameObject("partida-sync").AddComponent<PartidaSync>().enabled = false;
            var rival = Kart("Rival", 2001);
            var piloto = new GameObject("Piloto");
            piloto.SetActive(false);
            rival.piloto = piloto.AddComponent<Piloto>();
            rival.piloto.tHuesoManoDcha = new GameObject("mano-dcha").transform;
            rival.piloto.tHuesoManoDcha.position = new Vector3(3f, 1f, 10f);
            PartidaSync.instance.cochesEnPista.Add(rival.photonView);
            var caja = PiezasPowerups.Caja();
            caja.gameObject.AddComponent<PhotonView>().viewID = 5;
            var sync = caja.gameObject.AddComponent<SyncEstadoOnlinePowerup>();
            sync.pwUp = caja;
            Engine.RunFrames(1);

            // What the other client's AvisarDeRespawnPorRPC delivers here.
            sync.photonView.RPC("EventoAlguienCogeEstePowerup", PhotonTargets.All, (int)MovimientoManos.ManoQueAgarraPowerup.derecha, 2001);
            Assert.True(rival.yendoPowerup);
            var globo = caja.transform.parent.parent;
            var antes = Vector3.Distance(globo.position, rival.piloto.tHuesoManoDcha.position);
            Engine.RunSeconds(0.3f);
            Assert.True(Vector3.Distance(globo.position, rival.piloto.tHuesoManoDcha.position) < antes);
        }
    }

    // J55: an event another client announces by RPC (the lap's special enemy) is queued by EventosEspecialesManager and played here.
    public class J55_EventosTests : PruebaOnline
    {
        [Fact]
        public void El_aviso_del_enemigo_especial_por_RPC_lo_saca_en_este_cliente()
        {
            var gm = PiezasPowerups.Juego();
            gm.enabled = false;
            Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno; // as the server info sets it at boot
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("offline");
            gm.movimientoManos = new GameObject("MovimientoManos").AddComponent<MovimientoManos>();
            gm.movimientoManos.enabled = false;
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            var sync = new GameObject("partida-sync").AddComponent<PartidaSync>();
            sync.enabled = false;
            sync.randomsBichosRarosVueltas = new[] { TrampasPistas.Especiales.Destrozado };
            var mono = new GameObject("mono destrozador");
            new GameObject("malla").transform.SetParent(mono.transform);
            var destrozar = mono.AddComponent<DestrozarCarretera>();
            var tp = new GameObject("trampas").AddComponent<TrampasPistas>();
            tp.destrozar = destrozar;
            tp.tiempoSalidaMonoDestrozador = 1;
            gm.trampasPistasActual = tp;
            var kart = new GameObject("Kart");
            kart.AddComponent<PhotonView>().viewID = 1001;
            var cp = kart.AddComponent<CochePhoton>();
            cp.enabled = false;
            Engine.RunFrames(1);

            cp.EnviarEventoActivarTriggerBichoRaro();
            Assert.False(destrozar.activo);
            Engine.RunSeconds(1.5f);
            Assert.True(destrozar.activo);
            Assert.True(tp.hayUnoActivo);
        }
    }

    // J55: the master leaving the race, as PUN reports it to the client that becomes the new master.
    public class J55_MasterTests : PruebaOnline
    {
        [Fact]
        public void Si_el_master_se_va_sin_pasar_la_partida_el_nuevo_master_vuelve_por_la_escena_de_desconexion()
        {
            Engine.CreateSceneObject("PlayerProgreso", typeof(Progreso.PlayerProgreso));
            Engine.CreateSceneObject("LoadingCamera", typeof(LoadingCamera));
            var gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            var sync = new GameObject("partida-sync").AddComponent<PartidaSync>();
            sync.enabled = false;
            Poner(sync, "soyElMasterClient", false); // this client joined another's room
            PhotonNetwork.offlineMode = true;          // the one local player left is now the master

            sync.OnPhotonPlayerDisconnected(new PhotonPlayer(false, 7, "Master"));
            Assert.True(gm.seHaIdoElMasterYNoSeHaPodidoSetearBienELJuegoEnElNuevo);
            Engine.RunSeconds(4.5f);
            Assert.NotEqual("EscenaDesconexionDelOnline", Engine.LoadedSceneName);
            Engine.RunSeconds(3f);
            Assert.Equal("EscenaDesconexionDelOnline", Engine.LoadedSceneName);
            Assert.Equal("#MASTERDISCONNECTED", gm.infoDesconexion);
        }
    }
}

namespace Game.Tests
{
    // J55: on the master, a player who leaves during the race has his kart taken off the track and out of the race tables.
    public class J55_AbandonoTests : PruebaCarrera
    {
        [Fact]
        public void Un_jugador_que_se_va_en_carrera_pierde_su_kart()
        {
            var jugador = Kart("jugador", 5, true);
            IRDS.Game.IRDSStatistics.SetCurrentCar(jugador);
            var rival = Kart("rival", 10, false);
            var sync = PartidaSync.instance;
            int vista = rival.GetComponent<PhotonView>().viewID;
            var d = sync.datosCoches[vista];
            d.ownerId = 7; d.esDeIA = 0;
            sync.datosCoches[vista] = d;
            if (!sync.cochesEnPista.Contains(rival.GetComponent<PhotonView>())) sync.cochesEnPista.Add(rival.GetComponent<PhotonView>());
            gm.datosClientes.Add(7, PartidaSync.EstadoCliente.esperandoCoche);
            Engine.RunFrames(2);
            gm.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
            sync.Abandonos.Clear();

            sync.OnPhotonPlayerDisconnected(new PhotonPlayer(false, 7, "Rival"));
            Engine.RunFrames(1);
            Assert.False(sync.datosCoches.ContainsKey(vista));
            Assert.False(gm.datosClientes.ContainsKey(7));
            Assert.True(sync.datosCoches.ContainsKey(jugador.GetComponent<PhotonView>().viewID));
            Assert.DoesNotContain(rival.GetComponent<PhotonView>(), sync.cochesEnPista);
            Assert.Single(sync.Abandonos); // shown in the results as having left
        }
    }
}
