using System.IO;
using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J17_GuardarCargarTests : PruebaProgreso
    {
        [Fact]
        public void El_progreso_guardado_sobrevive_a_un_reinicio()
        {
            var p = ArrancarProgreso();
            Assert.Equal(54, p.misionesList.Count);
            p.monedas = 5000;
            Assert.True(p.ComprarClaxon(3));
            Config.volumenMusica = 0.25f;
            p.GuardarSettings();
            Config.volumenMusica = 1f;
            p.SetRachaVictoriasDerrotas(true); p.SetRachaVictoriasDerrotas(true); p.SetRachaVictoriasDerrotas(false);
            p = Reiniciar();
            Assert.Equal(5000 - 750, p.monedas);
            Assert.Contains(3, p.claxonsDesbloqueados);
            Assert.Equal((0, 1), (p.rachaDeVictorias, p.rachaDeVictoriasAcumulado));
            p.CargarSettings();
            Assert.Equal(0.25f, Config.volumenMusica);
        }

        [Fact]
        public void Si_se_pierden_los_datos_guardados_el_backup_los_devuelve()
        {
            var p = ArrancarProgreso();
            p.monedas = 4321;
            p.cascosDesbloqueados.Add(7);
            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
            Engine.RunSeconds(0.5f);
            PersistentDataManager.SaveData(false);
            Engine.Reset();
            File.Delete(Path.Combine(carpetaDatos, "PlayerPrefs.json"));
            Engine.ReloadPlayerPrefs();
            PersistentDataManager.LoadData();
            p = ArrancarProgreso();
            Assert.Equal(4321, p.monedas);
            Assert.Contains(7, p.cascosDesbloqueados);
        }

        [Fact]
        public void El_backup_no_pisa_los_datos_que_hay_y_un_rango_imposible_vuelve_a_0()
        {
            var p = ArrancarProgreso();
            p.monedas = 100;
            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
            Engine.RunSeconds(0.5f);
            p.monedas = 900;
            PersistentDataManager.SetInt("_rango", 150);
            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
            PersistentDataManager.SetInt("_rango", 150);
            PersistentDataManager.LoadData();
            p = Reiniciar();
            Assert.Equal(900, p.monedas);
            Assert.Equal(0, p.GetRango());
        }

        [Fact]
        public void Los_ajustes_fuera_de_rango_se_corrigen_al_cargar()
        {
            var p = ArrancarProgreso();
            PersistentDataManager.SetFloat("ConfigMusica", 5f);
            PersistentDataManager.SetFloat("ConfigFX", 3f);
            PersistentDataManager.SetFloat("SensibilidadVolanteConfig", 2f);
            p.CargarSettings();
            Assert.Equal(1f, Config.volumenMusica);
            Assert.Equal(0.7f, Config.volumenSFX);
            Assert.Equal(0.5f, Config.sensibilidadVolante);
            Assert.Equal(1f, PersistentDataManager.GetFloat("ConfigMusica"));
        }
    }
}
