using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J50: keys, pad, wheel and VR controllers become AccionesJugador actions.
    public class J50_InputTests : PruebaPlataforma
    {
        public J50_InputTests() { Config.juegoSinVR = true; Config.configInput = Config.ConfigsInput.teclado; }

        // The flat-screen player with its head camera, as the race scene holds it.
        static AccionesJugador NuevoJugadorSinVR()
        {
            var acciones = Crear<AccionesJugador>();
            var im = Crear<InputManager>();
            im.dispositivo.jugandoConInput = Config.configInput;
            PruebaPlataforma.Jugador<PlayerSteamVR>("[CameraRig]");
            return acciones;
        }

        [Fact]
        public void Teclado_por_Rewired_da_gas_giro_y_claxon()
        {
            var a = NuevoJugadorSinVR();
            Engine.HoldKey(KeyCode.UpArrow);
            Engine.HoldKey(KeyCode.LeftArrow);
            Engine.RunFrames(3);
            Assert.Equal(1f, a.gas);
            Assert.Equal(-1f, a.inputHorizontal);
            Assert.InRange(a.giroHorizontal, -0.99f, -0.1f);
            Assert.False(a.frenoDeMano);
            Engine.HoldKey(KeyCode.Space);
            Engine.HoldKey(KeyCode.H);
            Engine.RunFrames(1);
            Assert.True(a.frenoDeMano);
            Assert.False(a.claxon);
            Engine.ReleaseKey(KeyCode.H);
            Engine.RunFrames(1);
            Assert.True(a.claxon);
            Engine.RunFrames(1);
            Assert.False(a.claxon);
        }

        [Fact]
        public void Con_mando_gas_y_freno_a_fondo_son_freno_de_mano()
        {
            Config.configInput = Config.ConfigsInput.Mando;
            Engine.SetJoystickNames("Controller (Xbox One For Windows)");
            var a = NuevoJugadorSinVR();
            Engine.SetAxis("Mando_TriggerDerecho_J1", 1f);
            Engine.RunFrames(2);
            Assert.Equal(1f, a.gas);
            Assert.False(a.frenoDeMano);
            Engine.SetAxis("Mando_TriggerIzquierdo_J1", 0.8f);
            Engine.RunFrames(1);
            Assert.Equal(0.8f, a.freno, 3);
            Assert.True(a.frenoDeMano);
        }

        [Fact]
        public void Un_rudder_no_conectado_se_quita()
        {
            var go = new GameObject("RudderController");
            go.AddComponent<Controller3dRudder>();
            go.AddComponent<ControladorRudder>();
            Engine.RunFrames(2);
            Assert.True(go == null);
        }
    }
}
