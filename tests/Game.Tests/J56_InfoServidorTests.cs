using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J56: server info through the stand-in game server.
    public class J56_InfoServidorTests : PruebaPlataforma
    {
        ControlInfoServidor NuevoControl()
        {
            GameServer.Start();
            GameServer.Reset();
            var c = Engine.CreateSceneObject("ControlInfoServidor", typeof(ControlInfoServidor)).GetComponent<ControlInfoServidor>();
            c.imagenDeServer = new Texture[3];
            return c;
        }

        [Fact]
        public void PedirInfoServidor_lee_eventos_noticia_estado_y_versiones()
        {
            var c = NuevoControl();
            bool avisado = false;
            c.onInfoConseguida.AddListener(() => avisado = true);
            c.PedirInfoServidor();
            Engine.RunFrames(10);
            Assert.True(avisado);
            Assert.True(c.datosObtenidosOk);
            var e = c.infoServidor.eventosActuales;
            Assert.Equal("Street Cup", e[0].nombreEvento);
            Assert.Equal("01_Melbourne_MD", e[0].circuito);
            Assert.Equal(new[] { Powerup.TipoPowerup.platano, Powerup.TipoPowerup.bazoka, Powerup.TipoPowerup.escudo }, e[0].powerUpsPermitidos);
            Assert.Equal(3, e[0].numeroVueltas);
            Assert.Equal(100, e[0].monedasRegalo);
            Assert.Equal("09_Silverstone_MD", e[1].circuito);
            Assert.False(e[1].fusionesPermitidas);
            Assert.Empty(e[1].powerUpsPermitidos);
            Assert.NotNull(c.imagenDeServer[0]);
            Assert.Null(c.imagenDeServer[2]);
            Assert.Equal(1, c.infoServidor.idNoticia);
            Assert.Equal("Welcome to the new racing season!", c.infoServidor.noticia);
            Assert.Equal(ControlInfoServidor.InfoServidor.EstatusOnlineServer.Online, c.infoServidor.estatusOnlineServer);
            Assert.Equal(ControlInfoServidor.EstadoVersion.Actualizado, c.DimeEstadoDeMiVersion());
            Assert.Equal(ControladorMenu.EstadoOnline.Activo, c.DameEstadoOnline());
        }

        [Fact]
        public void Version_obligatoria_mas_nueva_y_servidor_OFF_cambian_el_estado_online()
        {
            var c = NuevoControl();
            GameServer.State.RequiredVersion = 95002;
            c.PedirInfoServidor();
            Engine.RunFrames(10);
            Assert.Equal(ControlInfoServidor.EstadoVersion.ActualizacionObligatoria, c.DimeEstadoDeMiVersion());
            Assert.Equal(ControladorMenu.EstadoOnline.ActualizacionNecesaria, c.DameEstadoOnline());

            GameServer.State.Online = false;
            GameServer.State.OnlineInfo = "Mantenimiento";
            c.PedirInfoServidor();
            Engine.RunFrames(10);
            Assert.Equal("Mantenimiento", c.infoServidor.infoStatusOnline);
            Assert.Equal(ControladorMenu.EstadoOnline.ServerOff, c.DameEstadoOnline());
        }

        [Fact]
        public void Sin_eventos_el_servidor_manda_menos_uno_y_no_hay_circuitos()
        {
            var c = NuevoControl();
            GameServer.State.Events.Clear();
            c.PedirInfoServidor();
            Engine.RunFrames(10);
            Assert.True(c.datosObtenidosOk);
            Assert.Equal("-1", c.infoServidor.eventosActuales[0].idEvento);
            Assert.Null(c.infoServidor.eventosActuales[0].circuito);
        }

        [Fact]
        public void Servidor_inalcanzable_toma_el_camino_offline()
        {
            var c = NuevoControl();
            GameServer.Stop();
            try
            {
                bool avisado = false;
                c.onInfoConseguida.AddListener(() => avisado = true);
                c.PedirInfoServidor();
                Engine.RunSeconds(2.5f);
                Assert.False(c.datosObtenidosOk);
                Assert.True(avisado);
                Assert.Equal(ControladorMenu.EstadoOnline.ServerOff, c.DameEstadoOnline());
            }
            finally { GameServer.Start(); }
        }

        [Fact]
        public void Jugadores_esperando_suben_al_entrar_en_carrera_rapida_y_evento()
        {
            var c = NuevoControl();
            c.JugadorEntrandoEnCarreraRapida();
            c.JugadorEntrandoEnCarreraRapida();
            c.JugadorEntrandoEnEventoDiario();
            Engine.RunFrames(1);
            bool avisado = false;
            c.onInfoJugadoresOnlineConseguida.AddListener(() => avisado = true);
            c.PedirNumeroJugadoresOnline();
            Engine.RunFrames(5);
            Assert.True(avisado);
            Assert.Equal(new[] { "2", "1" }, c.datosJugadoresOnline);
        }

        [Fact]
        public void Un_promocode_siempre_se_rechaza()
        {
            var c = NuevoControl();
            bool avisado = false;
            c.onPromocodeComprobado.AddListener(() => avisado = true);
            c.PreguntarSiPromoCodeEsValido("FULLGAME-2024");
            Engine.RunFrames(5);
            Assert.True(avisado);
            Assert.Equal("NO", c.infoPromoCode);
        }
    }
}
