using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J28: standings as the karts go round the circuit.
    public class J28_ClasificacionTests : PruebaCarrera
    {
        [Fact]
        public void Vueltas_y_posiciones_siguen_el_progreso_por_los_waypoints()
        {
            var jugador = Kart("jugador", 5, true);
            var rival = Kart("rival", 10, false);
            IRDSStatistics.SetCurrentCar(jugador);
            Engine.RunFrames(5);
            Assert.Equal(2, jugador.racePosition);
            Assert.Equal(1, rival.racePosition);
            for (float g = 5; g <= 380; g += 5) { Poner(jugador, g); Engine.RunFrames(2); }
            Assert.Equal(2, jugador.NavigateTWaypoints.Lap);
            Assert.Equal(1, jugador.racePosition);
            Assert.Equal(2, rival.racePosition);
        }

        [Fact]
        public void En_un_atajo_la_posicion_cuenta_lo_recorrido_de_la_vuelta()
        {
            var atajo = new GameObject("Atajo"); // a sub-track inside the circuit, from the waypoint at 90 degrees to the one at 180
            atajo.SetActive(false);
            var wps = new GameObject("Waypoints").transform; wps.SetParent(atajo.transform);
            for (int i = 0; i <= 10; i++) { var t = new GameObject("wp" + i).transform; t.SetParent(wps); t.position = PuntoCircuito(90 + 9 * i) * 0.9f; }
            var sub = atajo.AddComponent<IRDSWPManager>();
            sub.subTrack = true; sub.AutoClose = false;
            atajo.SetActive(true);
            var jugador = Kart("jugador", 80, true);
            var rival = Kart("rival", 80, false);
            IRDSStatistics.SetCurrentCar(jugador);
            for (float g = 80; g <= 120; g += 5) { Poner(rival, g); if (g <= 90) Poner(jugador, g); Engine.RunFrames(2); }
            jugador.NavigateTWaypoints.SwitchTrack(1, false, -1);
            for (int i = 1; i <= 8; i++)
            {
                jugador.transform.SetPositionAndRotation(wps.GetChild(i).position, Quaternion.LookRotation(wps.GetChild(i + 1).position - wps.GetChild(i).position));
                Engine.RunFrames(2);
            }
            Assert.Equal(1, jugador.NavigateTWaypoints.currentTrack);
            Assert.Equal(1, jugador.racePosition);
        }

        [Fact]
        public void Acelerando_en_sentido_contrario_avisa_de_direccion_equivocada_y_al_girarse_lo_quita()
        {
            var jugador = Kart("jugador", 20, true);
            IRDSStatistics.SetCurrentCar(jugador);
            gm.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
            Poner(jugador, 20, true);
            AccionesJugador.instance.gas = 1f;
            Engine.RunSeconds(1);
            Assert.True(jugador.GetWrongWay());
            Assert.False(gm.indicadores.wrongWayGO.activeSelf);
            Engine.RunSeconds(2);
            Assert.True(gm.indicadores.wrongWayGO.activeSelf);
            Poner(jugador, 20);
            Engine.RunSeconds(0.5f);
            Assert.False(jugador.GetWrongWay());
            Assert.False(gm.indicadores.wrongWayGO.activeSelf);
        }
    }
}
