using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J21: quick race set-up in the menu.
    public class J21_CarreraRapidaTests : PruebaManagersCarrera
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

        // The flat menu's quick-race screen with what the scene holds under it (circuit, difficulty, power-up and car panels), set up by the game.
        static ControladorMenuCarreraRapida PantallaMenuCarreraRapida(ControladorMenu menu)
        {
            var rapida = menu.pantallasMenu[6].GetComponent<ControladorMenuCarreraRapida>();
            var t = rapida.transform;
            EscenaMenu.Objeto<ControladorSeleccionCoches>().name = "Plataformas";
            EscenaMenu.Ruta(t.parent, "CanvasLeaderboards").AddComponent<ControladorTablaLeaderboards>();
            EscenaMenu.Ruta(t, "SeleccionCircuito").AddComponent<PantallaBotones>();
            EscenaMenu.Ruta(t, "SeleccionCircuito/Botones/CambiarCircuito/Txt_NombreCircuito").AddComponent<TMPro.TextMeshProUGUI>();
            EscenaMenu.Ruta(t, "SeleccionCircuito/Botones/ImagenCircuito").AddComponent<Image>();
            EscenaMenu.Ruta(t, "SeleccionCircuito/Botones/Circuitos/SeleccionCircuito");
            EscenaMenu.Ruta(t, "SeleccionDificultad").AddComponent<PantallaBotones>();
            EscenaMenu.Ruta(t, "SeleccionDificultad/Botones/Circuitos/Btn_SinAmigos/Btn_DificultadNormal").AddComponent<BotonOvaloGenerico>();
            EscenaMenu.Ruta(t, "SeleccionDificultad/Botones/Circuitos/Btn_ConAmigos/Btn_DificultadSinBots").AddComponent<BotonOvaloGenerico>();
            EscenaMenu.Ruta(t, "SeleccionPowerUp/WarningRecords");
            for (int i = 0; i < 9; i++)
            {
                var b = EscenaMenu.Ruta(t, "SeleccionPowerUp/PanelPWUps/PwUp" + i);
                foreach (var n in new[] { "ConFocus", "SinFocus" }) EscenaMenu.Ruta(b.transform, n);
                EscenaMenu.Ruta(b.transform, "ImagenPwUp").AddComponent<Image>();
                b.AddComponent<BotonPwUpCarreraRapida>().m_tipoPwUp = (Powerup.TipoPowerup)i;
            }
            EscenaMenu.Ruta(t, "SeleccionPowerUp/Btn_FusionesOnOff/Img_Check").AddComponent<Image>();
            var ir = EscenaMenu.Ruta(t, "SeleccionPowerUp/Btn_IrACarrera").AddComponent<BotonOvaloGenerico>();
            EscenaMenu.Ruta(t, "SeleccionCoche");
            menu.infoCircuitos = new[] { Ficha(0, "Aleatorio"), Ficha(3, "05_Catalunya_MD") };
            foreach (var c in t.GetComponentsInChildren<MonoBehaviour>(true)) Engine.FillPlaceholders(c);
            menu.controladorMenuConBotones.SetBotonActual(ir);
            rapida.gameObject.SetActive(true);
            return rapida;
        }

        // The quick race is raced with the quick-race car at its own level, not with the career car's.
        [Fact]
        public void La_carrera_rapida_se_corre_con_el_nivel_del_coche_elegido_para_ella()
        {
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<LoadingCamera>();
            var p = Progreso.PlayerProgreso.instance;
            PersistentDataManager.SetInt("CochePersonal", (int)Coches.Mini);
            PersistentDataManager.SetInt("CochePersonalCarreraRapida", (int)Coches.Bugatti);
            PersistentDataManager.SetInt("mejoraCoche_" + p.NumeroDeCocheConEsteNombre(Coches.Bugatti.ToString()), 20);
            var rapida = PantallaMenuCarreraRapida(EscenaMenu.MenuPlano());
            rapida.circuitos = new System.Collections.Generic.List<int> { 1 };
            rapida.AccionBotonEmpezarCarrera();
            Engine.RunSeconds(3);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
            Assert.Equal("05_Catalunya_MD", Config.circuito[0]);
            Assert.Equal(20, Config.porcentajeMejoraDeCochePlayer);
        }
    }
}
