using Progreso;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J20: stars per circuit and difficulty, the trophy road, the gold cup's coins, rank thresholds.
    public class J20_TrofeosRangoTests : PruebaProgreso
    {
        // A trophy of the trophy road for a circuit and difficulty, inside the menu UI (UIManager and the rank screen).
        static TrofeoTrophyRoad Trofeo(PlayerProgreso p, int circuito, int dificultad)
        {
            var ui = EscenaGaraje.Parado<UIManager>(new GameObject("UIManager"));
            ui.playerProgreso = p;
            var rangoGo = new GameObject("PantallaRango");
            rangoGo.SetActive(false);
            var rango = rangoGo.AddComponent<ManagerPantallaRango>();
            rango.managerUI = ui;
            rango.animatorCartaMonedas = new GameObject("CartaMonedas").AddComponent<Animator>();
            ui.pantallaRango = rango;
            var go = new GameObject("Trofeo");
            go.SetActive(false);
            new GameObject("ParticulasDesbloqueo").AddComponent<ParticleSystem>().transform.SetParent(go.transform);
            var t = go.AddComponent<TrofeoTrophyRoad>();
            Engine.FillPlaceholders(t);
            t.managerUI = ui;
            t.miCircuito = circuito;
            t.miDificultad = dificultad;
            return t;
        }

        [Fact]
        public void Una_copa_de_oro_se_muestra_en_la_carretera_de_trofeos_y_paga_sus_monedas_una_vez()
        {
            var p = ArrancarProgreso();
            int monedas = p.monedas;
            PersistentDataManager.SetInt("UltimoCircuitoJugado", 4);
            p.GuardarEstrellasGanadasEnCircuito(4, 3, 2);
            var t = Trofeo(p, 4, 2);
            t.gameObject.SetActive(true);
            Engine.RunSeconds(0.5f);
            Assert.Same(t.trofeoOro, t.miImagen.sprite);
            Assert.Equal(monedas + 200, p.monedas);
            t.gameObject.SetActive(false);
            t.gameObject.SetActive(true);
            Engine.RunSeconds(0.5f);
            Assert.Equal(monedas + 200, p.monedas);
        }
    

        [Fact]
        public void Una_copa_de_plata_se_muestra_sin_pagar_y_repetir_un_resultado_no_es_trofeo_nuevo()
        {
            var p = ArrancarProgreso();
            int monedas = p.monedas;
            PersistentDataManager.SetInt("UltimoCircuitoJugado", 2);
            p.GuardarEstrellasGanadasEnCircuito(2, 2, 1);
            Assert.Equal(1, PersistentDataManager.GetInt("HeConseguidoNuevoTrofeo"));
            var t = Trofeo(p, 2, 1);
            t.gameObject.SetActive(true);
            Engine.RunSeconds(0.5f);
            Assert.Same(t.trofeoPlata, t.miImagen.sprite);
            Assert.Equal(monedas, p.monedas);
            p.GuardarEstrellasGanadasEnCircuito(2, 2, 1);
            Assert.Equal(0, PersistentDataManager.GetInt("HeConseguidoNuevoTrofeo"));
            Assert.Equal(2, p.DimeEstrellasGanadasEnCircuito(2, 1));
            Assert.Equal(0, p.DimeEstrellasGanadasEnCircuito(2, 2));
        }

        [Fact]
        public void Volver_al_menu_sube_el_rango_cuando_la_XP_llega_a_su_umbral()
        {
            var p = ArrancarProgreso();
            Engine.CreateSceneObject("LoadingCamera", typeof(LoadingCamera));
            var menu = EscenaGaraje.Parado<ControladorMenu>(new GameObject("Menu"));
            Assert.Equal(1000, p.GetExperienciaMaximaParaSiguienteRango(0));
            Assert.Equal(1200, p.GetExperienciaMaximaParaSiguienteRango(1));
            Assert.Equal(1800, p.GetExperienciaMaximaParaSiguienteRango(2));
            p.SetExperienciaRango(999);
            menu.RecargarMenu();
            Assert.Equal(0, p.GetRango());
            p.SetExperienciaRango(1000);
            menu.RecargarMenu();
            Assert.Equal(1, p.GetRango());
            Assert.False(p.TengoQueSubirRango());
            Engine.RunSeconds(3f);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
        }
    }
}
