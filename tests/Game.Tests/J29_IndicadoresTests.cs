using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J29: the race HUD follows the race state.
    public class J29_IndicadoresTests : PruebaCarrera
    {
        [Fact]
        public void Muestra_posicion_vuelta_y_velocidad_de_la_carrera()
        {
            Config.numeroVueltas[0] = 3;
            var jugador = Kart("jugador", 5, true);
            Kart("rival", 10, false);
            IRDSStatistics.SetCurrentCar(jugador);
            gm.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
            var hud = gm.indicadores;
            Engine.RunSeconds(1);
            Assert.Equal("2", hud.textoPosicion.text);
            for (float g = 5; g <= 380; g += 5) { Poner(jugador, g); Engine.RunFrames(2); }
            Assert.Equal("1", hud.textoPosicion.text);
            Assert.Equal("2", hud.textoVuelta.text);
            var rb = jugador.GetComponent<Rigidbody>();
            rb.isKinematic = false;
            rb.velocity = jugador.transform.forward * 10f;
            Engine.RunSeconds(0.3f);
            Assert.Equal("25", hud.textoVelocidad2digitos.text);
        }

        [Fact]
        public void Las_misiones_del_casco_salen_en_el_idioma_del_jugador_con_su_numero()
        {
            PersistentDataManager.SetString("Language", "Spanish");
            EscenaMenu.IdiomaNuevo();
            var hud = gm.indicadores;
            hud.PonerMisiones();
            Assert.Equal("Termina en la posición 3 o mejor", hud.misionFacil.text);
            Assert.Equal("Termina sin salirte del circuito", hud.misionDificil.text);
        }
    }
}
