using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J25: countdown and start.
    public class J25_SalidaTests : PruebaCarrera
    {
        [Fact]
        public void Cuenta_atras_pasa_a_en_carrera_y_la_IA_que_acelera_a_tiempo_sale_con_turbo()
        {
            Random.InitState(3);
            var jugador = Kart("jugador", 5, true);
            var ia = Kart("ia", 10, false);
            IRDSStatistics.SetCurrentCar(jugador);
            var tv = Television();
            Engine.RunFrames(2);
            tv.IniciarCarrera();
            Engine.RunFrames(1);
            Assert.Equal(GameManager.estadosDelJuego.IniciandoCarrera, gm.estadoActualDelJuego);
            Engine.RunSeconds(7.5f);
            Assert.Equal(GameManager.estadosDelJuego.IniciandoCarrera, gm.estadoActualDelJuego);
            Assert.False(tv.cuentaAtrasFinalizada);
            for (int i = 0; i < 100 && !tv.cuentaAtrasFinalizada; i++) Engine.RunFrames(1);
            Assert.InRange(Time.time, 7.9f, 8.2f);
            Assert.Equal(GameManager.estadosDelJuego.EnCarrera, gm.estadoActualDelJuego);
            Assert.True(IRDSStatistics.GetCanRace());
            Assert.True(ia.GetComponent<ColisionesCoche>().estoyEnTurbo);
        }

        [Fact]
        public void La_IA_que_acelera_tarde_sale_sin_turbo()
        {
            Random.InitState(2);
            IRDSStatistics.SetCurrentCar(Kart("jugador", 5, true));
            var ia = Kart("ia", 10, false);
            var tv = Television();
            Engine.RunFrames(2);
            tv.IniciarCarrera();
            Engine.RunSeconds(7.5f);
            for (int i = 0; i < 100 && !tv.cuentaAtrasFinalizada; i++) Engine.RunFrames(1);
            Assert.Equal(GameManager.estadosDelJuego.EnCarrera, gm.estadoActualDelJuego);
            Assert.False(ia.GetComponent<ColisionesCoche>().estoyEnTurbo);
        }
    }
}
