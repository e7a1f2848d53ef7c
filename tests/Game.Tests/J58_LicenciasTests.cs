using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J58: the licence checks stay in force: the Oculus entitlement is refused, a "CODEX" Steam name turns the edition to Demo.
    public class J58_LicenciasTests : PruebaArranque
    {
        [Fact]
        public void En_Oculus_la_licencia_rechazada_muestra_el_aviso_para_las_cargas_y_cierra_el_juego()
        {
            Config.plataforma = GameManager.PlataformaJuego.Oculus;
            var carga = Escena<LoadingCamera>(l => l.negroCamaraGO = J02_EleccionMandoTests.Oculto("negro"));
            var control = Escena<ControlPirateoOculus>(c => c.canvasParaPirata = J02_EleccionMandoTests.Oculto("pirata"));
            Engine.RunFrames(3);
            Assert.True(control.canvasParaPirata.activeSelf);
            Assert.True(carga.negroCamaraGO.activeSelf);
            carga.CargarEscena("Menu_TouringKarts 1");
            Engine.RunSeconds(3.9f);
            Assert.NotEqual("Menu_TouringKarts 1", Engine.LoadedSceneName);
            Assert.False(Engine.QuitRequested);
            Engine.RunSeconds(0.2f);
            Assert.True(Engine.QuitRequested);
            Assert.False(OculusNetworkManager.loginCorrecto);
        }

        [Fact]
        public void Fuera_de_Oculus_el_control_se_retira_sin_avisar()
        {
            var control = Escena<ControlPirateoOculus>(c => c.canvasParaPirata = J02_EleccionMandoTests.Oculto("pirata"));
            var aviso = control.canvasParaPirata;
            Engine.RunSeconds(5);
            Assert.True(control == null);
            Assert.False(aviso.activeSelf);
            Assert.False(Engine.QuitRequested);
        }

        [Fact]
        public void En_Steam_el_nombre_CODEX_pasa_la_edicion_a_Demo_al_abrir_la_primera_escena()
        {
            Steam.SetPersonaName("CODEX");
            Escena<IGSteamManager>();
            J02_EleccionMandoTests.Sofa();
            Engine.RunFrames(1);
            Assert.Equal(Config.Monetizacion.Demo, Config.monetizacion);
        }

        [Fact]
        public void Otro_nombre_de_Steam_o_otra_plataforma_no_tocan_la_edicion()
        {
            Escena<IGSteamManager>();
            var sofa = J02_EleccionMandoTests.Sofa();
            Engine.RunFrames(1);
            Assert.Equal(Config.Monetizacion.Premium, Config.monetizacion);
            Steam.SetPersonaName("CODEX");
            Config.plataforma = GameManager.PlataformaJuego.Oculus;
            sofa.CerrarJuegoSiEsCODEX();
            Assert.Equal(Config.Monetizacion.Premium, Config.monetizacion);
        }
    }
}
