using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J30: collisions with karts, water and obstacles.
    public class J30_ColisionesTests : PruebaKarts
    {
        [Fact]
        public void El_jugador_que_embiste_a_un_kart_de_la_IA_lo_empuja_y_le_hace_danno()
        {
            var jugador = PiezasCarrera.Kart("jugador", new Vector3(0, 0, 0), true);
            var rival = PiezasCarrera.Kart("rival", new Vector3(0, 0, 5));
            Engine.RunFrames(2);
            jugador.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 12);
            Engine.RunFrames(6);
            Assert.InRange(rival.dañosPorChoque, 0.7f, 0.75f); // the hit, less one step of wearing off
            Assert.Equal(new Vector3(0, 0, 12 * 20 * 10 / 400f), rival.GetComponent<Rigidbody>().velocity);
            Assert.True(gm.misionChoqueConCoche);
            Assert.False(gm.sinChocarEnVuelta);
        }

        [Fact]
        public void Un_golpe_lento_o_de_lado_no_empuja_y_la_IA_contra_la_IA_hace_menos_danno()
        {
            var lento = PiezasCarrera.Kart("lento", new Vector3(0, 0, 0), true);
            var rival = PiezasCarrera.Kart("rival", new Vector3(0, 0, 5));
            Engine.RunFrames(2);
            lento.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 4);
            Engine.RunFrames(20);
            Assert.Equal(0f, rival.dañosPorChoque);
            Assert.Equal(Vector3.zero, rival.GetComponent<Rigidbody>().velocity);

            var ia = PiezasCarrera.Kart("ia", new Vector3(20, 0, 0));
            var otra = PiezasCarrera.Kart("otra ia", new Vector3(20, 0, 5));
            Engine.RunFrames(2);
            ia.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 12);
            Engine.RunFrames(6);
            Assert.InRange(otra.dañosPorChoque, 0.1f, 0.15f);
        }

        [Fact]
        public void Caer_al_agua_salpica_lo_cuenta_y_pide_el_respawn()
        {
            var jugador = PiezasCarrera.Kart("jugador", new Vector3(0, 0, 0), true);
            var agua = new GameObject("lago");
            agua.tag = "agua";
            agua.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
            agua.transform.position = new Vector3(0, 0, 20);
            Engine.RunFrames(2);
            jugador.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 12);
            Engine.RunSeconds(1.2f);
            Assert.True(jugador.particulasSplashAgua.isPlaying);
            Assert.Equal(1, gm.misionHaCaidoAlAgua);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.respawn, jugador.EstadoActualVehiculo);
        }
    }
}
