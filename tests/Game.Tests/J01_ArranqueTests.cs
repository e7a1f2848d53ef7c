using System;
using ExitGames.Client.Photon;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J1: the boot scene's Inicio seeds the random generator, registers the Photon types, loads the two bundles, picks the mode and goes on.
    public class J01_ArranqueTests : PruebaArranque
    {
        static void Managers()
        {
            Escena<LoadingCamera>();
            Escena<InputManager>();
            Escena<AssetsBundlesManager>();
        }

        [Fact]
        public void Inicio_siembra_registra_tipos_carga_los_bundles_y_pasa_a_la_siguiente_escena()
        {
            Managers();
            long ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Escena<Inicio>();
            Engine.RunSeconds(3);
            Assert.InRange(Inicio.semilla, ahora - 5, ahora + 5);
            Assert.True(AssetsBundlesManager.instance.bundlesActuales.ContainsKey("dinamicas"));
            Assert.True(AssetsBundlesManager.instance.bundlesActuales.ContainsKey("comunescircuitos"));
            Assert.True(PhotonNetwork.offlineMode);
            Assert.Equal("Circuito-Launcher", Engine.LoadedSceneName);
            var datos = new PartidaSync.DatosOnlineKart(3, 2, 1, 7, 1001, 55, 1, -9, 4);
            Assert.Equal(datos, (PartidaSync.DatosOnlineKart)Protocol.Deserialize(Protocol.Serialize(datos)));
        }

        [Fact]
        public void Inicio_en_carrera_online_deja_photon_en_linea()
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
            Managers();
            Escena<Inicio>();
            Engine.RunSeconds(3);
            Assert.False(PhotonNetwork.offlineMode);
            Assert.Equal("Circuito-Launcher", Engine.LoadedSceneName);
        }

        [Fact]
        public void Un_segundo_gestor_de_bundles_se_destruye_y_el_primero_guarda_sus_bundles()
        {
            Managers();
            var segundo = Escena<AssetsBundlesManager>();
            Escena<Inicio>();
            Engine.RunSeconds(3);
            Assert.True(segundo == null);
            Assert.Equal(2, AssetsBundlesManager.instance.bundlesActuales.Count);
        }
    }
}
