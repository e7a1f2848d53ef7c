using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J14: accessories, horns, drift effects and helmets bought through the confirmation pop-up, equipped and saved.
    public class J14_AccesoriosTests : PruebaProgreso
    {
        static ControladorMensajePopUp.TiposMensaje Mensaje(EscenaGaraje g) => Leer<ControladorMensajePopUp.TiposMensaje>(g.popUp, "mensajeActual");

        static EscenaGaraje GarajeConMiCoche(PlayerProgreso p, out int id)
        {
            id = p.cochesDesbloqueados[0];
            return new EscenaGaraje(p, p.TipoDeCocheConEsteCodigo(id));
        }

        [Fact]
        public void Un_accesorio_se_compra_al_confirmar_se_monta_y_se_guarda()
        {
            var p = ArrancarProgreso();
            var g = GarajeConMiCoche(p, out int id);
            p.monedas = 2000;
            g.taller.AccionBotonSeleccionarComprarAccesorio(2);
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.ConfirmacionDeCompra, Mensaje(g));
            Assert.Equal(2000, p.monedas);
            g.popUp.AccionBotonConfirmarCompra(true);
            Assert.Equal(2000 - 900, p.monedas);
            Assert.Contains(id * 100 + 2, p.accesoriosDesbloqueados);
            Engine.RunSeconds(2f);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.escogida, g.plataformas[0].infoAccesorios[1].estadoDelAccesorio);

            g.taller.AccionBotonSeleccionarComprarAccesorio(2);
            Engine.RunSeconds(2f);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.sinEscoger, g.plataformas[0].infoAccesorios[1].estadoDelAccesorio);
            Assert.False(DataController.instance.AccesorioMontadoPorDefecto(id * 100 + 2));
            g.taller.AccionBotonSeleccionarComprarAccesorio(2);
            p = Reiniciar();
            Assert.Contains(id * 100 + 2, p.accesoriosDesbloqueados);
            Assert.True(DataController.instance.AccesorioMontadoPorDefecto(id * 100 + 2));
            Assert.Equal(1100, p.monedas);
        }

        [Fact]
        public void Un_claxon_y_un_derrape_se_compran_al_confirmar_y_quedan_equipados()
        {
            var p = ArrancarProgreso();
            var g = GarajeConMiCoche(p, out _);
            p.monedas = 3000;
            g.taller.AccionBotonSeleccionarComprarClaxon(3);
            g.popUp.AccionBotonConfirmarCompra(true);
            Assert.Equal(3000 - 750, p.monedas);
            Assert.Contains(3, p.claxonsDesbloqueados);
            Assert.Equal(3, DataController.instance.GetUltimoClaxonMontado());
            g.taller.AccionBotonSeleccionarComprarClaxon(1);
            Assert.Equal(1, DataController.instance.GetUltimoClaxonMontado());
            Assert.Equal(3000 - 750, p.monedas);

            g.taller.AccionBotonSeleccionarComprarDerrape(5);
            g.popUp.AccionBotonConfirmarCompra(true);
            Assert.Equal(3000 - 750 - 2000, p.monedas);
            Assert.Contains(5, p.particulasDerrapesDesbloqueados);
            Assert.Equal(5, DataController.instance.GetUltimoDerrapeMontado());
            g.taller.AccionBotonSeleccionarComprarDerrape(6);
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.SinDinero, Mensaje(g));
            Assert.DoesNotContain(6, p.particulasDerrapesDesbloqueados);
        }

        [Fact]
        public void Los_cascos_piden_su_rango_y_el_de_Achilles_se_gana_con_el_rango_99()
        {
            var p = ArrancarProgreso();
            var g = GarajeConMiCoche(p, out _);
            p.monedas = 10000;
            var casco = g.taller.GetComponentsInChildren<BotonCartaClaxonDerrape>(true)[7 + 15 + 5 - 1];
            casco.restriccionDeRango = true;
            casco.numeroRango = 10;
            g.taller.AccionBotonSeleccionarComprarCasco(5);
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.RangoNecesarioCascos, Mensaje(g));
            g.taller.AccionBotonSeleccionarComprarCasco(4);
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.MensajeAchilles, Mensaje(g));
            Assert.Equal(10000, p.monedas);
            Assert.DoesNotContain(4, p.cascosDesbloqueados);

            p.SetRango(99);
            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
            p = Reiniciar();
            g = GarajeConMiCoche(p, out _);
            Assert.Contains(4, p.cascosDesbloqueados);
            Assert.Equal(4, DataController.instance.GetUltimoCascoMontado());
        }

        [Fact]
        public void La_Demo_no_vende_accesorios_y_lo_dice()
        {
            Config.monetizacion = Config.Monetizacion.Demo;
            var p = ArrancarProgreso();
            var g = GarajeConMiCoche(p, out int id);
            p.monedas = 10000;
            g.taller.AccionBotonSeleccionarComprarAccesorio(1);
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.MensajeDemo, Mensaje(g));
            g.taller.AccionBotonSeleccionarComprarClaxon(2);
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.MensajeDemo, Mensaje(g));
            Assert.Equal(10000, p.monedas);
            Assert.DoesNotContain(id * 100 + 1, p.accesoriosDesbloqueados);
        }
    }
}
