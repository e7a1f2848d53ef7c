using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J19: collecting the gifts of completed missions.
    public class J19_RegalosTests : PruebaProgreso
    {
        [Fact]
        public void Recoger_premios_en_la_pantalla_de_misiones_da_el_regalo_una_vez()
        {
            var p = ArrancarProgreso();
            p.puntosXp = p.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual();
            p.CompletarMisionFacil();
            int monedas = p.monedas;
            var ui = EscenaGaraje.Parado<UIManager>(new GameObject("UIManager"));
            Engine.FillPlaceholders(ui);
            var go = new GameObject("PantallaMisiones");
            go.transform.SetParent(ui.transform);
            go.SetActive(false);
            var pantalla = go.AddComponent<ManagerPantallaMisiones>();
            Engine.FillPlaceholders(pantalla);
            go.SetActive(true);
            pantalla.RecogerPremios();
            Assert.Equal(monedas + 200, p.monedas);
            Assert.Equal(2, p.misionFacilQueMeTocaHacer.numeroMisionActual);
            Assert.Equal(0, p.puntosXp);
            pantalla.RecogerPremios();
            Assert.Equal(monedas + 200, p.monedas);
        }
    

        static void CumplirMisiones(PlayerProgreso p, bool las2)
        {
            p.puntosXp = p.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual();
            p.CompletarMisionFacil();
            if (las2) p.CompletarMisionDificil();
        }

        [Fact]
        public void La_maquina_de_regalos_tras_la_carrera_da_los_regalos_una_vez()
        {
            var p = ArrancarProgreso();
            Engine.CreateSceneObject("ManagerSonidos", typeof(ManagerSonidos));
            CumplirMisiones(p, true);
            int monedas = p.monedas, coches = p.cochesDesbloqueados.Count;
            var ui = EscenaGaraje.Parado<UIManager>(new GameObject("UIManager"));
            ui.playerProgreso = p;
            Engine.FillPlaceholders(ui);
            var go = new GameObject("PantallaFinalCarrera");
            go.SetActive(false);
            go.transform.SetParent(ui.transform);
            var maquina = go.AddComponent<ManagerPantallaFinalCarrera>();
            Engine.FillPlaceholders(maquina);
            maquina.managerUI = ui;
            go.SetActive(true);
            Engine.RunFrames(2);
            maquina.BotonRecogerRegalos();
            Engine.RunSeconds(1f);
            Assert.Equal(monedas + 200, p.monedas);
            Assert.Equal(coches + 1, p.cochesDesbloqueados.Count);
            Assert.Equal(2, p.misionFacilQueMeTocaHacer.numeroMisionActual);
            maquina.BotonRecogerRegalos();
            Engine.RunSeconds(1f);
            Assert.Equal(monedas + 200, p.monedas);
            Assert.Equal(coches + 1, p.cochesDesbloqueados.Count);
        }

        [Fact]
        public void Cada_regalo_de_la_lista_se_aplica_y_las_fusiones_no_se_regalan()
        {
            var p = ArrancarProgreso();
            int monedas = p.monedas, coches = p.cochesDesbloqueados.Count, claxons = p.claxonsDesbloqueados.Count;
            int derrapes = p.particulasDerrapesDesbloqueados.Count, circuitos = p.circuitosDesbloqueados.Count;
            CumplirMisiones(p, true);
            Assert.True(p.RecogerRegalos(out int r1, out int r2) >= 0);
            Assert.Equal(200, r1);
            Assert.Equal(monedas + 200, p.monedas);
            Assert.Equal(coches + 1, p.cochesDesbloqueados.Count);
            Assert.Contains(r2, p.cochesDesbloqueados);
            CumplirMisiones(p, true);
            p.RecogerRegalos(out r1, out r2);
            Assert.Contains(r1, p.accesoriosDesbloqueados);
            Assert.Contains(p.TipoDeCocheConEsteCodigo(r1 / 100), new[] { p.TipoDeCocheConEsteCodigo(p.cochesDesbloqueados[0]), p.TipoDeCocheConEsteCodigo(p.cochesDesbloqueados[1]) });
            Assert.Equal(claxons + 1, p.claxonsDesbloqueados.Count);
            Assert.Contains(r2, p.claxonsDesbloqueados);
            CumplirMisiones(p, true);
            p.RecogerRegalos(out r1, out r2);
            Assert.Equal(derrapes + 1, p.particulasDerrapesDesbloqueados.Count);
            Assert.Contains(r1, p.particulasDerrapesDesbloqueados);
            Assert.Equal(circuitos + 1, p.circuitosDesbloqueados.Count);
            Assert.Contains(r2, p.circuitosDesbloqueados);
            CumplirMisiones(p, false);
            p.RecogerRegalos(out r1, out r2);
            Assert.Equal(1, p.GetRango());
            Assert.Equal(-1, r2);
            CumplirMisiones(p, false);
            monedas = p.monedas;
            p.RecogerRegalos(out r1, out _);
            Assert.Equal(200, r1);
            Assert.Equal(monedas + 200, p.monedas);
            Assert.Empty(p.fusionesDesbloqueadas);
        }

        [Fact]
        public void Sin_la_XP_de_la_mision_o_sin_mision_cumplida_no_se_cobra_nada()
        {
            var p = ArrancarProgreso();
            int monedas = p.monedas;
            p.CompletarMisionFacil();
            Assert.Equal(-1, p.RecogerRegalos(out _, out _));
            p.misionFacilQueMeTocaHacer.estadoMision = MisionActual.EstadoMision.sinCompletar;
            p.puntosXp = 60;
            Assert.Equal(-2, p.RecogerRegalos(out _, out _));
            Assert.Equal(monedas, p.monedas);
            Assert.Equal(1, p.misionFacilQueMeTocaHacer.numeroMisionActual);
        }
    }
}
