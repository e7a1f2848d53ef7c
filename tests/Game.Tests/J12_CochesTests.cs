using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J12: the garage's cars: focus, buy, select.
    public class J12_CochesTests : PruebaProgreso
    {
        static ControladorMensajePopUp.TiposMensaje Mensaje(EscenaGaraje g) => Leer<ControladorMensajePopUp.TiposMensaje>(g.popUp, "mensajeActual");

        [Fact]
        public void Comprar_un_coche_bloqueado_cobra_su_precio_lo_desbloquea_lo_elige_y_se_guarda()
        {
            var p = ArrancarProgreso();
            var g = new EscenaGaraje(p, Coches.Bmw, Coches.Mini);
            Assert.False(g.selector.plataformaActual.cocheComprado);
            p.monedas = 5000;
            g.taller.AccionBotonSeleccionarComprarCocheActual();
            Assert.Equal(5000 - 2500, p.monedas);
            Assert.True(g.selector.plataformaActual.cocheComprado);
            Assert.Equal((int)Coches.Bmw, PersistentDataManager.GetInt("CochePersonal", -1));
            p = Reiniciar();
            Assert.Contains(p.NumeroDeCocheConEsteNombre("Bmw"), p.cochesDesbloqueados);
        }

        [Fact]
        public void Al_enfocar_un_coche_sube_su_plataforma_y_se_ve_su_precio_o_su_nivel()
        {
            var p = ArrancarProgreso();
            var propio = p.TipoDeCocheConEsteCodigo(p.cochesDesbloqueados[0]);
            var g = new EscenaGaraje(p, propio, Coches.Bmw);
            var textos = g.taller.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
            TMPro.TextMeshProUGUI Texto(string n) => System.Array.Find(textos, x => x.name == n);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosPlataforma.arriba, g.plataformas[0].estadoActualPlataforma);
            Assert.True(g.taller.transform.Find("CocheDesbloqueado").gameObject.activeSelf);
            Assert.Equal("1/20", Texto("Txt_NivelBarraProgreso").text);

            g.selector.PonerCoche(Coches.Bmw, true);
            Engine.RunSeconds(0.5f);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosPlataforma.arriba, g.plataformas[1].estadoActualPlataforma);
            Assert.True(g.taller.transform.Find("CocheBloqueado").gameObject.activeSelf);
            Assert.Equal("2500$", Texto("Txt_PrecioCoche").text);
        }

        [Fact]
        public void Sin_monedas_suficientes_se_abre_el_aviso_y_nada_cambia()
        {
            var p = ArrancarProgreso();
            var g = new EscenaGaraje(p, Coches.Bmw);
            p.monedas = 2499;
            g.taller.AccionBotonSeleccionarComprarCocheActual();
            Assert.True(g.popUp.gameObject.activeSelf);
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.SinDinero, Mensaje(g));
            Assert.Equal(2499, p.monedas);
            Assert.False(g.selector.plataformaActual.cocheComprado);
            Assert.DoesNotContain(p.NumeroDeCocheConEsteNombre("Bmw"), p.cochesDesbloqueados);
        }

        [Fact]
        public void La_Demo_no_vende_formulas_y_lo_dice_pero_si_coches_de_calle()
        {
            Config.monetizacion = Config.Monetizacion.Demo;
            var p = ArrancarProgreso();
            var g = new EscenaGaraje(p, Coches.F1_Camel, Coches.Furgo);
            p.monedas = 50000;
            g.taller.AccionBotonSeleccionarComprarCocheActual();
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.MensajeDemo, Mensaje(g));
            Assert.Equal(50000, p.monedas);
            Assert.False(g.plataformas[0].cocheComprado);

            g.selector.PonerCoche(Coches.Furgo, true);
            g.taller.AccionBotonSeleccionarComprarCocheActual();
            Assert.Equal(50000 - 3000, p.monedas);
            Assert.True(g.plataformas[1].cocheComprado);
        }
    }
}
