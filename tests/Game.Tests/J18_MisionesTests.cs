using System.Linq;
using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J18: missions loaded from StreamingAssets, checked against a race's events when it ends.
    public class J18_MisionesTests : PruebaProgreso
    {
        // A race in progress: the GameManager that counts the mission events (awake, its race start not this job's) and the player's car.
        static GameManager Carrera(int posicion)
        {
            var gm = EscenaGaraje.Parado<GameManager>(new GameObject("GameManager"));
            var coche = new GameObject("cochePhoton");
            coche.SetActive(false);
            gm.miCochePhoton = coche.AddComponent<CochePhoton>();
            gm.miCochePhoton.posicion = posicion;
            return gm;
        }

        [Fact]
        public void Al_acabar_la_carrera_se_completan_las_misiones_cumplidas()
        {
            var p = ArrancarProgreso();
            Assert.Equal(1, p.misionFacilQueMeTocaHacer.tipoMisionDatos.tipo);
            var gm = Carrera(2);
            gm.misionSinSalirseDeLaPistaDuranteLaCarrera = false;
            p.ComprobarMisionesCarreraAlFinalizar();
            Assert.Equal(MisionActual.EstadoMision.completadaSinCobrar, p.misionFacilQueMeTocaHacer.estadoMision);
            Assert.Equal(MisionActual.EstadoMision.sinCompletar, p.misionDificilQueMeTocaHacer.estadoMision);
        }
    

        [Fact]
        public void Los_datos_de_misiones_traen_una_mision_por_tipo_y_un_regalo_de_cada_clase()
        {
            var p = ArrancarProgreso();
            Assert.Equal(Enumerable.Range(1, 54), p.tiposMisionesList.Select(t => t.tipo));
            Assert.Equal(Enumerable.Range(1, 54), p.misionesList.Select(m => m.tipoFacil));
            Assert.All(p.misionesList, m => Assert.True(m.nFacil > 0 && m.nDificil > 0));
            Assert.Equal(System.Enum.GetValues(typeof(Regalo.TipoRegalo)).Cast<Regalo.TipoRegalo>().Where(t => t != Regalo.TipoRegalo.Nada).OrderBy(t => t),
                p.regalosList.Select(r => r.tipo).OrderBy(t => t));
            Assert.Equal("Finish in position 3 or better", p.misionFacilQueMeTocaHacer.descripcionLegible());
        }

        [Fact]
        public void En_el_podio_solo_cuentan_las_misiones_de_podio_y_la_XP_pedida_crece_con_las_superadas()
        {
            var p = ArrancarProgreso();
            var gm = Carrera(1);
            gm.misionSinSalirseDeLaPistaDuranteLaCarrera = true;
            p.ComprobarMisionesCarreraAlFinalizar(true);
            Assert.Equal(MisionActual.EstadoMision.sinCompletar, p.misionFacilQueMeTocaHacer.estadoMision);
            Assert.Equal(MisionActual.EstadoMision.sinCompletar, p.misionDificilQueMeTocaHacer.estadoMision);
            p.ComprobarMisionesCarreraAlFinalizar();
            Assert.Equal(MisionActual.EstadoMision.completadaSinCobrar, p.misionDificilQueMeTocaHacer.estadoMision);

            Assert.Equal(60, p.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual());
            p.numMisionesSuperadas = 10;
            Assert.Equal(160, p.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual());
            p.numMisionesSuperadas = 500;
            Assert.Equal(1500, p.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual());
        }

        // The progress on overtaking mission n (of type n) with neither of its missions done, and the data of a race of eight cars.
        PlayerProgreso MisionEnCarreraDeOcho(int n)
        {
            PersistentDataManager.SetInt("_numeroMisionActual", n);
            PersistentDataManager.SetString("_estadoMisionFacilActual", "sinCompletar");
            PersistentDataManager.SetString("_estadoMisionDificilActual", "sinCompletar");
            var p = ArrancarProgreso();
            Assert.Equal(n, p.misionFacilQueMeTocaHacer.tipoMisionDatos.tipo);
            var sync = new GameObject("PartidaSync").AddComponent<PartidaSync>();
            for (int i = 0; i < 8; i++) sync.datosCoches.Add(i, new PartidaSync.DatosOnlineKart());
            return p;
        }

        [Fact]
        public void Adelantar_4_coches_en_menos_de_4_segundos_cumple_su_mision_y_mas_despacio_no()
        {
            var p = MisionEnCarreraDeOcho(40);
            foreach (var segundos in new[] { 1.5f, 0.5f })
            {
                var gm = Carrera(8);
                gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
                foreach (var posicion in new[] { 7, 6, 5, 4 })
                {
                    gm.ComprobarMisionesDeAdelantamiento(posicion);
                    Engine.RunSeconds(segundos);
                }
                Assert.Equal(segundos < 1.3f, gm.misionPasaA4CochesEn4Segundos);
                p.ComprobarMisionesCarreraAlFinalizar();
                Assert.Equal(segundos < 1.3f, p.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar);
                Object.DestroyImmediate(gm.gameObject);
            }
        }

        [Fact]
        public void Pasar_de_ultimo_a_primero_en_menos_de_N_segundos_cumple_su_mision()
        {
            var p = MisionEnCarreraDeOcho(42);
            var gm = Carrera(1);
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Engine.RunSeconds(3);
            // the player drops to last, then overtakes all seven within the mission's N (1 s)
            for (int posicion = 8; posicion >= 1; posicion--) { gm.ComprobarMisionesDeAdelantamiento(posicion); Engine.RunSeconds(0.1f); }
            Assert.True(gm.misionPasaDeSerUltimoAPrimeroEnNSegundos);
            p.ComprobarMisionesCarreraAlFinalizar();
            Assert.Equal(MisionActual.EstadoMision.completadaSinCobrar, p.misionFacilQueMeTocaHacer.estadoMision);
        }
    }
}
