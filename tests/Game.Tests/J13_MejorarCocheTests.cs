using EVP;
using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J13: raising a car's level in the garage, and the stats that follow the level.
    public class J13_MejorarCocheTests : PruebaProgreso
    {
        static EscenaGaraje GarajeConMiCoche(PlayerProgreso p, out int id)
        {
            id = p.cochesDesbloqueados[0];
            return new EscenaGaraje(p, p.TipoDeCocheConEsteCodigo(id));
        }

        static string Texto(EscenaGaraje g, string nombre)
            => System.Array.Find(g.taller.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true), x => x.name == nombre).text;

        [Fact]
        public void Subir_de_nivel_cobra_el_precio_del_nivel_y_sube_el_coche()
        {
            var p = ArrancarProgreso();
            var g = GarajeConMiCoche(p, out int id);
            p.monedas = 1000;
            g.taller.AccionBotonSubirNivelCocheActual();
            Assert.Equal(1000 - 20, p.monedas);
            Assert.Equal(2, p.NivelDelCoche(id));
            Assert.Equal("2/20", Texto(g, "Txt_NivelBarraProgreso"));
            Assert.Equal("40$", Texto(g, "Txt_PrecioMejora"));
            Engine.RunSeconds(0.6f);
            g.taller.AccionBotonSubirNivelCocheActual();
            Assert.Equal(1000 - 20 - 40, p.monedas);
            Assert.Equal(3, p.NivelDelCoche(id));
        }

        [Fact]
        public void Subir_de_nivel_no_pasa_de_20_ni_se_hace_sin_monedas_ni_dos_veces_de_un_golpe()
        {
            var p = ArrancarProgreso();
            var g = GarajeConMiCoche(p, out int id);
            p.monedas = 30;
            g.taller.AccionBotonSubirNivelCocheActual();
            g.taller.AccionBotonSubirNivelCocheActual();
            Assert.Equal(10, p.monedas);
            Assert.Equal(2, p.NivelDelCoche(id));
            Engine.RunSeconds(0.6f);
            g.taller.AccionBotonSubirNivelCocheActual();
            Assert.Equal(ControladorMensajePopUp.TiposMensaje.SinDinero, Leer<ControladorMensajePopUp.TiposMensaje>(g.popUp, "mensajeActual"));
            Assert.Equal(2, p.NivelDelCoche(id));

            PersistentDataManager.SetInt("mejoraCoche_" + id, 19);
            p.monedas = 100000;
            Engine.RunSeconds(0.6f);
            g.taller.AccionBotonSubirNivelCocheActual();
            Assert.Equal(100000, p.monedas);
            Assert.Equal(20, p.NivelDelCoche(id));
            Assert.Equal(-2, p.MejorarCoche(id));
            Assert.Equal(-3, p.MejorarCoche(p.NumeroDeCocheConEsteNombre("F1_Camel")));
        }

        [Fact]
        public void Las_estadisticas_del_coche_siguen_a_su_nivel()
        {
            var p = ArrancarProgreso();
            EscenaGaraje.PrefabsDeCoches();
            var gestor = Crear<GestorMejorasTaller>();
            Engine.RunFrames(1);
            var gmGo = new GameObject("GameManager");
            gmGo.SetActive(false);
            var gm = gmGo.AddComponent<GameManager>();
            gm.gestorMejoras = gestor;
            gmGo.SetActive(true);
            var kartGo = new GameObject("Kart");
            kartGo.SetActive(false);
            var kart = kartGo.AddComponent<ConfiguracionKart>();
            kart.soyJugador = true;
            kart.m_VehicelCtl = kartGo.AddComponent<VehicleController>();

            gestor.ActualizarIndiceMejorasParaEstaDificultad(Coches.Bmw, p.NivelDelCoche(p.NumeroDeCocheConEsteNombre("Bmw")), kart);
            Assert.Equal(5, p.NivelDelCoche(p.NumeroDeCocheConEsteNombre("Bmw")));
            Assert.Equal(41, kart.m_VehicelCtl.velocidadTotal);
            Assert.Equal(2150, kart.m_VehicelCtl.motorTotal);
            Assert.Equal(1008, kart.m_VehicelCtl.pesoTotal);
            gestor.ActualizarIndiceMejorasParaEstaDificultad(Coches.Bmw, 20, kart);
            Assert.Equal(45, kart.m_VehicelCtl.velocidadTotal);
            Assert.Equal(2400, kart.m_VehicelCtl.motorTotal);
            Assert.Equal(960, kart.m_VehicelCtl.pesoTotal);
        }
    }
}
