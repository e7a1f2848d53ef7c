using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J52: the mobile canvas (ControladorMobile, SwipeManager) drives PlayerIos: gas, steering modes, horn, throw.
    public class J52_MovilTests : PruebaPlataforma
    {
        // The race's mobile canvas (its own start-up left out), the flat-screen player and the race state.
        static (PlayerIos, ControladorMobile, AccionesJugador) Movil(GameManager.estadosDelJuego estado)
        {
            var a = Crear<AccionesJugador>();
            var gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            gm.estadoActualDelJuego = estado;
            var canvas = Engine.CreateSceneObject("CanvasIOs", typeof(SwipeManager), typeof(ControladorMobile));
            var cm = canvas.GetComponent<ControladorMobile>();
            cm.enabled = false;
            var p = PruebaPlataforma.Jugador<PlayerIos>("PlayerIos");
            return (p, cm, a);
        }

        [Fact]
        public void El_jugador_movil_se_engancha_al_canvas_y_gira_con_los_botones()
        {
            var (p, cm, a) = Movil(GameManager.estadosDelJuego.EnCarrera);
            bool cargado = false;
            cm.onPlayerIosCargado.AddListener(() => cargado = true);
            Engine.RunFrames(2);
            Assert.Same(p, cm.playerIos);
            Assert.True(cargado);
            Assert.Equal(1f, a.gas);

            p.BotonVolanteApretado((int)PlayerIos.direccionGiro.derecha, 1f);
            Engine.RunFrames(10);
            Assert.InRange(a.giroHorizontal, 0.5f, 1f);
            p.BotonVolanteSoltado();
            Engine.RunFrames(30);
            Assert.InRange(a.giroHorizontal, 0f, 0.05f);

            p.BotonAccelerarApretado(false);
            Assert.Equal(1f, a.freno);
            Assert.Equal(0f, a.gas);
        }

        [Fact]
        public void Fuera_de_carrera_no_hay_gas_automatico()
        {
            var (_, _, a) = Movil(GameManager.estadosDelJuego.Menu);
            Engine.RunFrames(2);
            Assert.Equal(0f, a.gas);
        }

        [Fact]
        public void Con_giroscopio_la_inclinacion_es_el_giro_con_zona_muerta()
        {
            var (p, _, a) = Movil(GameManager.estadosDelJuego.EnCarrera);
            Engine.RunFrames(2);
            p.actuandoAccelerometro = true;
            Engine.SetAcceleration(new Vector3(-0.4f, 0f, 0f));
            p.Accelerometro();
            Assert.Equal(-0.4f, a.giroHorizontal, 3);
            Engine.SetAcceleration(new Vector3(0.03f, 0f, 0f));
            p.Accelerometro();
            Assert.Equal(0f, a.giroHorizontal);
            Engine.RunFrames(5);
            Assert.Equal(0f, a.giroHorizontal);
        }

        [Fact]
        public void El_claxon_suena_un_momento_y_espera_antes_de_volver_a_sonar()
        {
            var (_, cm, a) = Movil(GameManager.estadosDelJuego.EnCarrera);
            Engine.RunFrames(2);
            cm.BotonClaxon();
            Assert.True(a.claxon);
            Engine.RunSeconds(0.2f);
            Assert.False(a.claxon);
            cm.BotonClaxon();
            Assert.False(a.claxon);
            Engine.RunSeconds(2f);
            cm.BotonClaxon();
            Assert.True(a.claxon);
        }

        [Fact]
        public void Un_deslizamiento_largo_avisa_con_su_direccion_y_uno_corto_no()
        {
            var (_, cm, _) = Movil(GameManager.estadosDelJuego.EnCarrera);
            var swipe = cm.GetComponent<SwipeManager>();
            int avisos = 0;
            swipe.onSwipeCompletado.AddListener(() => avisos++);
            Engine.RunFrames(1);
            Toque(TouchPhase.Began, new Vector2(800, 100));
            Toque(TouchPhase.Ended, new Vector2(810, 100 + Screen.height * 0.5f));
            Assert.Equal(1, avisos);
            Assert.Equal(SwipeManager.Swipes.Up, swipe.direction);
            Toque(TouchPhase.Began, new Vector2(800, 100));
            Toque(TouchPhase.Ended, new Vector2(805, 110));
            Assert.Equal(1, avisos);
        }

        static void Toque(TouchPhase fase, Vector2 pos)
        {
            Engine.SetTouches(new Touch { fingerId = 0, phase = fase, position = pos });
            Engine.RunFrames(1);
            Engine.SetTouches();
        }
    }
}
