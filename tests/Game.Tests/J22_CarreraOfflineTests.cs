using StandIn;
using UnityEngine;
using Xunit;
using Progreso;

namespace Game.Tests
{
    // J22: the offline career screen.
    public class J22_CarreraOfflineTests : PruebaManagersCarrera
    {
        ManagerPantallaProgresoOffline Pantalla(UIManager ui)
        {
            return EnEscena<ManagerPantallaProgresoOffline>(p =>
            {
                p.managerUI = ui;
                p.circuitos = new[] { Ficha(1, "23_FirstDrive"), Ficha(3, "05_Catalunya_MD") };
                foreach (var n in new[] { "botonFlechas", "botonComprarCircuito", "botonDificultadNormal", "botonDificultadDificil", "botonDificultadPro", "botonPosicionMundial" })
                    Poner(p, n, Boton(n));
            }, ui.transform);
        }

        [Fact]
        public void Siguiente_circuito_bloqueado_se_compra_con_monedas_y_la_dificultad_lleva_a_las_misiones()
        {
            var ui = MenuUI();
            var pp = PlayerProgreso.instance;
            ui.playerProgreso = pp;
            ui.pantallaMisionesAlEmpezar = EnEscena<ManagerPantallaMisionesAlEmpezar>(null, ui.transform);
            ui.pantallaMisionesAlEmpezar.gameObject.SetActive(false);
            pp.circuitosDesbloqueados = new System.Collections.Generic.List<int> { 1 };
            pp.monedas = pp.PrecioDelCircuito(2) + 5;
            var p = Pantalla(ui);
            Engine.RunFrames(1);

            p.SiguienteCircuito();
            Assert.Equal("05_Catalunya_MD", Config.circuito[0]);
            Assert.True(p.bloqueoDeCircuito.activeSelf);
            Assert.False(p.botonesDificultad.activeSelf);

            p.ComprarCircuito();
            Assert.Contains(2, pp.circuitosDesbloqueados);
            Assert.Equal(5, pp.monedas);
            Assert.False(p.bloqueoDeCircuito.activeSelf);

            p.JugarDificultadNormal();
            Assert.Equal(-10, Config.dificultadIA);
            Assert.Equal(3, Config.numeroVueltas[0]);
            Assert.Equal(1, pp.dificultadActual);
            Assert.Equal(Config.ModosDeJuego.carreraOffline, Config.modoDeJuego);
            Engine.RunSeconds(0.6f);
            Assert.True(ui.pantallaMisionesAlEmpezar.gameObject.activeSelf);
        }

        [Fact]
        public void Sin_monedas_suficientes_no_compra_y_abre_el_aviso_de_dinero()
        {
            var ui = MenuUI();
            var pp = PlayerProgreso.instance;
            ui.playerProgreso = pp;
            ui.botonCerrarNoMoney = Boton("CerrarNoMoney");
            ui.popUpNotienesDinero.SetActive(false);
            pp.circuitosDesbloqueados = new System.Collections.Generic.List<int> { 1 };
            pp.monedas = pp.PrecioDelCircuito(2) - 1;
            var p = Pantalla(ui);
            Engine.RunFrames(1);
            p.SiguienteCircuito();
            p.ComprarCircuito();
            Assert.DoesNotContain(2, pp.circuitosDesbloqueados);
            Assert.Equal(pp.PrecioDelCircuito(2) - 1, pp.monedas);
            Assert.True(ui.popUpNotienesDinero.activeSelf);
            Assert.True(p.bloqueoDeCircuito.activeSelf);
        }
    }
}
