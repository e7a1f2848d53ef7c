using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J23: the online menu.
    public class J23_MenuOnlineTests : PruebaManagersCarrera
    {
        [Fact]
        public void Carrera_rapida_online_pone_Config_online_y_version_PUN_y_carga_Inicio()
        {
            var rapida = PantallaCarreraRapida();
            var online = EnEscena<ManagerPantallaProgresoOnlin>(o => { o.pantallaCarreraRapida = rapida; o.managerUI = rapida.managerUI; });
            Engine.RunFrames(1);
            PhotonNetwork.ConnectUsingSettings("v");
            online.IrCarreraRapidaOnline();
            Engine.RunSeconds(4);
            Assert.Equal(Config.ModosDeJuego.carreraOnline, Config.modoDeJuego);
            Assert.EndsWith("_1", PhotonNetwork.gameVersion);
            Assert.Equal(9, Config.powerupsEnCarrera[0].Length);
            Assert.Equal(new[] { -1, -1, -1, -1 }, Config.numeroVueltas);
            Assert.Contains(Config.circuito[0], new[] { "05_Catalunya_MD", "01_Melbourne_MD", "06_Monaco_OK" });
            Assert.Equal(rapida.nivelIANormal, Config.dificultadIA);
            Assert.False(PhotonNetwork.connected);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
        }
    }
}
