using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J6: the options screen raises and lowers settings within their bounds, cycles the quality and saves.
    public class J06_OpcionesTests : PruebaMotor
    {
        ManagerPantallaConfig AbrirConfig()
        {
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<ManagerCalidad>();
            var ui = EscenaMenu.MenuCursores();
            var config = (ManagerPantallaConfig)ui.pantallaConfig;
            foreach (var campo in new[] { "botonResetProgress", "botonXReset", "botonIdiomas", "botonMenosAQuality" })
                Poner(config, campo, EscenaMenu.BotonCursor(campo, config.transform));
            Engine.RunSeconds(1);
            ui.IrConfig();
            Engine.Step();
            return config;
        }

        [Fact]
        public void Config_sube_y_baja_volumenes_guarda_al_cerrar_y_cicla_la_calidad()
        {
            var config = AbrirConfig();
            Config.volumenMusica = 0.5f;
            config.SubirNivelSonidoMusica();
            Assert.Equal(0.6f, Config.volumenMusica, 3);
            Assert.Equal(0.6f * 170f, config.nivelSonidoMusica.transform.localPosition.x, 2);
            config.BajarNivelSonidoMusica();
            config.BajarNivelSonidoMusica();
            Assert.Equal(0.4f, Config.volumenMusica, 3);
            config.managerUI.SalirDeMenuActual();
            Assert.Equal(0.4f, PersistentDataManager.GetFloat("ConfigMusica", -1), 3);

            config.gameObject.SetActive(true);
            Engine.Step();
            Assert.Equal("High", config.textoCalidad.text);
            config.CambiarCalidad();
            Assert.Equal("Low", config.textoCalidad.text);
            Assert.Equal(ManagerCalidad.Calidades.baja, ManagerCalidad.Instance.calidadActual);
            Assert.False(ManagerCalidad.Instance.particulasBuff);
            Assert.Equal(0, PersistentDataManager.GetInt("valorInicialCalidades", -1));
            config.CambiarCalidad();
            Assert.Equal("Normal", config.textoCalidad.text);
            Assert.Equal(ManagerCalidad.Calidades.media, ManagerCalidad.Instance.calidadActual);
            Assert.True(ManagerCalidad.Instance.particulasBuff);
            Assert.False(ManagerCalidad.Instance.niebla);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void Config_resetea_el_progreso_solo_tras_confirmar()
        {
            var config = AbrirConfig();
            EscenaMenu.Objeto<LoadingCamera>();
            var progreso = Progreso.PlayerProgreso.instance;
            progreso.monedas = 500;
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            config.ResetearProgreso();
            Assert.True(config.seguroResetPanel.activeSelf);
            config.NoReset();
            Assert.False(config.seguroResetPanel.activeSelf);
            Assert.Equal(500, progreso.monedas);
            Assert.Equal(1, PersistentDataManager.GetInt("haHechoTutorial", -1));

            config.ResetearProgreso();
            config.YesReset();
            Assert.False(config.seguroResetPanel.activeSelf);
            Assert.Equal(0, progreso.monedas);
            Assert.Equal(0, PersistentDataManager.GetInt("haHechoTutorial", -1));
            Engine.RunSeconds(5);
            Assert.Equal("EscenaTutorial", Engine.LoadedSceneName);
        }

        [Fact]
        public void Config_no_pasa_de_los_limites_de_volumen_ni_de_sensibilidad()
        {
            var config = AbrirConfig();
            Config.volumenMusica = 1f;
            Config.volumenSFX = 0.04f;
            Config.sensibilidadVolante = 0f;
            config.SubirNivelSonidoMusica();
            config.BajarNivelSonidoFX();
            config.BajarSensibilidad();
            Assert.Equal(1f, Config.volumenMusica);
            Assert.Equal(0.04f, Config.volumenSFX);
            Assert.Equal(0f, Config.sensibilidadVolante);
            Assert.Equal(170f, config.nivelSonidoMusica.transform.localPosition.x, 2);
            for (int i = 0; i < 15; i++) config.SubirSensibilidad();
            Assert.InRange(Config.sensibilidadVolante, 0.99f, 1.01f);
        }
    }
}
