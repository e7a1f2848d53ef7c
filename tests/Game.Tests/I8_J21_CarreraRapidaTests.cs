using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J21: quick race set-up in the menu.
    public class I8_J21_CarreraRapidaTests : I8_Prueba
    {
        [Fact]
        public void Circuito_dificultad_coche_y_powerups_llenan_Config_y_cargan_Inicio()
        {
            var p = PantallaCarreraRapida();
            p.SiguienteCircuito();
            p.JugarDificultadDificil();
            p.AbrirPanelOpciones();
            p.BotonPowerUp(3);
            p.ComenzarCarreraRapida();
            Engine.RunSeconds(4);
            Assert.Equal("01_Melbourne_MD", Config.circuito[0]);
            Assert.Equal(15, Config.dificultadIA);
            Assert.Equal(Config.ModosDeJuego.carreraRapida, Config.modoDeJuego);
            Assert.Equal(8, Config.powerupsEnCarrera[0].Length);
            Assert.DoesNotContain((Powerup.TipoPowerup)3, Config.powerupsEnCarrera[0]);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
        }

        [Fact]
        public void Anterior_desde_el_primero_da_la_vuelta_y_sin_fusiones_la_carrera_va_sin_ellas()
        {
            var p = PantallaCarreraRapida();
            p.AnteriorCircuito();
            Assert.Equal(2, p.indexCircuito);
            Assert.Equal("06_Monaco_OK", Config.circuito[0]);
            p.JugarDificultadProfesional();
            Assert.Equal(30, Config.dificultadIA);
            p.AbrirPanelOpciones();
            p.BotonOpcionFusiones();
            p.ComenzarCarreraRapida();
            Assert.False(Config.carreraConFusiones[0]);
            Assert.Equal(0, PersistentDataManager.GetInt("QuieroFusiones", 1));
            Assert.Equal(9, Config.powerupsEnCarrera[0].Length);
        }
    }
}
