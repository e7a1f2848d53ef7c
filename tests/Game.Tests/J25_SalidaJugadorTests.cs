using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J25: the player's standing start: throttle held during the countdown revs the kart; at the start the right rev gives the turbo, too much stalls it.
    public class J25_SalidaJugadorTests : PruebaCarrera
    {
        CochePhoton jugador;
        TelevisionManager tv;

        // The player's kart on the grid with the hands' driving controller (head-only controls: steering and pedals come from the player's actions).
        void Parrilla()
        {
            var kart = Kart("jugador", 5, true);
            IRDSStatistics.SetCurrentCar(kart);
            kart.gameObject.AddComponent<EVP.VehicleAudio>().engineExtras.turboAudioSource = kart.gameObject.AddComponent<AudioSource>(); // the prefab's engine sound
            jugador = kart.GetComponent<CochePhoton>();
            gm.configKartJugador.startTerminado = true; // its set-up done (the test kart lacks the prefab's standard input that its Start removes)
            gm.playerGenerico = PiezasCarrera.Apagado<PlayerSteamSimulado>("Player");
            gm.playerGenerico.tipoControlesVR = PlayerGenerico.TipoControlesVR.soloCabeza;
            gm.playerGenerico.tOrejas = new GameObject("Orejas").transform;
            gm.tManoDchaVisible = new GameObject("ManoDcha").transform;
            gm.tManoIzdaVisible = new GameObject("ManoIzda").transform;
            gm.manoRaymanDcha = PiezasCarrera.Apagado<ManoRayman>();
            gm.manoRaymanIzda = PiezasCarrera.Apagado<ManoRayman>();
            var manos = PiezasCarrera.Apagado<MovimientoManos>();
            manos.tVolanteReferencia = PiezasCarrera.Apagado<ConstelacionPuntos>("volanteReferencia").transform;
            manos.tVolanteVisualDios = new GameObject("Volante").transform;
            gm.movimientoManos = manos;
            manos.gameObject.SetActive(true);
            tv = Television();
            Engine.RunFrames(2);
            tv.IniciarCarrera();
        }

        void HastaLaSalida() { for (int i = 0; i < 500 && !tv.cuentaAtrasFinalizada; i++) Engine.RunFrames(1); }

        ParticleSystem Particulas(string nombre) => jugador.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Particulas/" + nombre).GetComponent<ParticleSystem>();

        [Fact]
        public void Acelerar_un_segundo_antes_de_la_salida_revoluciona_el_kart_y_sale_con_turbo()
        {
            Parrilla();
            Engine.RunSeconds(7f);
            Assert.Equal(GameManager.estadosDelJuego.IniciandoCarrera, gm.estadoActualDelJuego);
            AccionesJugador.instance.gas = 1f;
            Engine.RunSeconds(0.5f);
            Assert.InRange(jugador.acumulacionParaTurboSalida, 0.7f, 0.9f);
            Assert.True(jugador.m_controladorCoche.estoyHaciendoEfectoTurbo);
            Assert.True(Particulas("ParticulasRuedaDerecha").isPlaying);
            Assert.True(Particulas("ParticulasEscapeDerecho").isPlaying);
            Assert.Equal(1f, jugador.m_controladorCoche.handbrakeInput);
            HastaLaSalida();
            Assert.Equal(GameManager.estadosDelJuego.EnCarrera, gm.estadoActualDelJuego);
            Assert.True(gm.configKartJugador.miColisionesCoche.estoyEnTurbo);
            Engine.RunSeconds(0.2f);
            Assert.Equal(0f, jugador.acumulacionParaTurboSalida);
            Assert.False(jugador.m_controladorCoche.estoyHaciendoEfectoTurbo);
            Assert.False(Particulas("ParticulasRuedaDerecha").isEmitting);
        }

        [Fact]
        public void Acelerar_desde_el_principio_de_la_cuenta_atras_cala_el_kart_dos_segundos_sin_turbo()
        {
            Parrilla();
            var col = gm.configKartJugador.miColisionesCoche;
            AccionesJugador.instance.gas = 1f;
            Engine.RunSeconds(5f);
            Assert.True(jugador.acumulacionParaTurboSalida > 0.9f);
            Assert.True(Particulas("ParticulasMotor").isPlaying);
            float maxima = col.velocidadMaximaBase;
            HastaLaSalida();
            Engine.RunFrames(2);
            Assert.False(col.estoyEnTurbo);
            Assert.Equal(maxima / 10f, col.velocidadMaximaBase, 3);
            Engine.RunSeconds(2.2f);
            Assert.Equal(maxima, col.velocidadMaximaBase, 3);
        }
    }
}
