using Progreso;
using StandIn;
using Xunit;

namespace Game.Tests
{
    // J18: the missions screen before a career race shows the two missions and the XP to reach, with their numbers.
    public class J18_PantallaMisionesTests : PruebaManagersCarrera
    {
        [Fact]
        public void Antes_de_la_carrera_se_ven_las_misiones_y_la_XP_que_hay_que_alcanzar()
        {
            var ui = MenuUI();
            ui.playerProgreso = PlayerProgreso.instance;
            var pantalla = EnEscena<ManagerPantallaMisionesAlEmpezar>(null, ui.transform);
            Engine.RunFrames(1);
            Assert.Equal("Finish in position 3 or better", pantalla.textoMisionFacil.text);
            Assert.Equal("Finish without leaving the track", pantalla.textoMisionDificil.text);
            Assert.Equal("Reach 60 XP", pantalla.textoReach.text);
        }
    }
}
