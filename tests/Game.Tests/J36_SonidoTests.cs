using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J36: race commentary, sounds, music and crowd.
    public class J36_SonidoTests : PruebaAjustesCarrera
    {
        static AudioClip Clip(string nombre, float segundos) => AudioClip.Create(nombre, (int)(segundos * 1000), 1, 1000, false);

        [Fact]
        public void ManagerSonidos_reproduce_por_nombre_en_2D_y_en_3D()
        {
            var gm = PiezasCarrera.Juego();
            Engine.AddResource("Sonidos/Explosion", Clip("Explosion", 1));
            Engine.AddResource("Sonidos/Claxon", Clip("Claxon", 0.1f));
            var sonidos = Crear<ManagerSonidos>();
            Engine.RunFrames(2);
            sonidos.PrepararAudioSources();

            var en3D = sonidos.reproduceSonido3DEnNuevoAudioSource("Explosion", new Vector3(5, 0, 3));
            Assert.Equal("Explosion", en3D.clip.name);
            Assert.True(en3D.isPlaying);
            Assert.Equal(new Vector3(5, 0, 3), en3D.transform.position);
            Assert.Equal(1f, en3D.spatialBlend);
            Assert.Equal(20f, en3D.maxDistance);

            sonidos.reproduceSonido2DEnNuevoAudioSource("Claxon", 0.5f);
            var en2D = System.Array.Find(sonidos.GetComponents<AudioSource>(), s => s.enabled);
            Assert.Equal("Claxon", en2D.clip.name);
            Assert.True(en2D.isPlaying);
            Assert.Equal(0f, en2D.spatialBlend);
            Assert.Equal(0.5f, en2D.volume);
            Assert.Equal("FX", en2D.outputAudioMixerGroup.name);
            Engine.RunSeconds(0.2f);
            Assert.False(en2D.enabled);
        }

        [Fact]
        public void Radio_prioritaria_habla_ya_o_espera_a_que_acabe_la_locucion()
        {
            Config.volumenRadio = 1f;
            var gm = PiezasCarrera.Juego();
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            var radio = Crear<RadioManager>();
            radio.cambioLider = new[] { Clip("lider0", 1), Clip("lider1", 1) };
            radio.ultimaVuelta = new[] { Clip("vuelta0", 1), Clip("vuelta1", 1) };
            Engine.RunFrames(1);
            var contadas = Leer<int[]>(radio, "ultimaRadios");

            radio.radioPrioritaria(RadioManager.EventoRadio.CambioLider);
            Assert.True(gm.audioSourceRadio.isPlaying);
            Assert.Equal(1, contadas[(int)RadioManager.EventoRadio.CambioLider]);
            radio.radioPrioritaria(RadioManager.EventoRadio.UltimaVuelta);
            Assert.Equal(0, contadas[(int)RadioManager.EventoRadio.UltimaVuelta]);
            Engine.RunSeconds(0.9f);
            Assert.Equal(0, contadas[(int)RadioManager.EventoRadio.UltimaVuelta]);
            Engine.RunSeconds(1.2f);
            Assert.Equal(1, contadas[(int)RadioManager.EventoRadio.UltimaVuelta]);
        }

        [Fact]
        public void Radio_fuera_de_carrera_solo_da_salida_final_y_parrilla_y_no_prioritaria_solo_si_estas_cerca()
        {
            Config.volumenRadio = 1f;
            var gm = PiezasCarrera.Juego();
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.IniciandoCarrera;
            gm.configKartJugador = PiezasCarrera.Apagado<ConfiguracionKart>("kart");
            var radio = Crear<RadioManager>();
            radio.cambioLider = new[] { Clip("lider0", 1), Clip("lider1", 1) };
            radio.inicioCarrera = new[] { Clip("salida0", 1), Clip("salida1", 1) };
            Engine.RunFrames(1);
            var contadas = Leer<int[]>(radio, "ultimaRadios");

            radio.radioPrioritaria(RadioManager.EventoRadio.CambioLider);
            Assert.False(gm.audioSourceRadio.isPlaying);
            radio.radioPrioritaria(RadioManager.EventoRadio.InicioCarrera);
            Assert.Equal(1, contadas[(int)RadioManager.EventoRadio.InicioCarrera]);

            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Engine.RunSeconds(1.1f);
            radio.radioNoPrioritaria(RadioManager.EventoRadio.CambioLider, new Vector3(0, 0, 100));
            Engine.RunSeconds(1.1f);
            Assert.Equal(0, contadas[(int)RadioManager.EventoRadio.CambioLider]);
            radio.radioNoPrioritaria(RadioManager.EventoRadio.CambioLider, new Vector3(0, 0, 5));
            Engine.RunSeconds(1.1f);
            Assert.Equal(1, contadas[(int)RadioManager.EventoRadio.CambioLider]);
        }

        [Fact]
        public void Musica_del_circuito_y_publico_en_3D_suenan_en_bucle_o_en_su_sitio()
        {
            var gm = PiezasCarrera.Juego();
            gm.escenaCircuito = "08_Noche";
            Engine.AddResource("Sonidos/Publico2", Clip("Publico2", 30));
            Engine.AddResource("Sonidos/MusicaNoche", Clip("MusicaNoche", 120));
            var sonidos = Crear<ManagerSonidos>();
            var gradas = PiezasCarrera.Apagado<SonidoPublico>("gradas");
            var fuente = gradas.gameObject.AddComponent<AudioSource>();
            gradas.tipoPublicoActual = SonidoPublico.tipoPublico.publico2;
            gradas.gameObject.SetActive(true);
            Engine.RunFrames(2);
            Assert.Equal("Publico2", fuente.clip.name);
            Assert.True(fuente.isPlaying);
            Assert.Equal(1f, fuente.spatialBlend);
            Assert.Equal(50f, fuente.maxDistance);

            var musica = new GameObject("musica").AddComponent<AudioSource>();
            sonidos.reproduceMusica(musica, sonidos.DimeCancionEnFuncionDelCircuito());
            Assert.Equal("MusicaNoche", musica.clip.name);
            Assert.True(musica.isPlaying && musica.loop);
            Assert.Equal("MusicaNoche", sonidos.reproduciendoCancion);
        }
    }
}
