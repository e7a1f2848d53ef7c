using Rewired;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J35: force feedback, motion seat and pad vibration.
    public class J35_ForceFeedbackTests : PruebaAjustesCarrera
    {
        GameManager gm;
        ForcesController fuerzas;
        PlayerSteamVR player;

        void Montar()
        {
            Config.juegoSinVR = true;
            Engine.SetJoystickNames("Wireless Controller");
            gm = PiezasCarrera.Juego();
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Crear<AccionesJugador>();
            player = PiezasCarrera.Apagado<PlayerSteamVR>("[CameraRig]");
            player.tCabeza = new GameObject("cabeza", typeof(Camera), typeof(FlareLayer)).transform;
            new GameObject("Camera (head)").transform.SetParent(player.transform);
            player.Constant = AnimationCurve.Constant(0, 1, 1);
            player.gameObject.SetActive(true);
            gm.playerGenerico = player;
            fuerzas = Engine.CreateSceneObject("ForcesController", typeof(ForcesController)).GetComponent<ForcesController>();
            fuerzas.vibracionActivada = true;
            InputManager.instance.forceController = fuerzas;
            Engine.RunSeconds(2.1f);
        }

        [Fact]
        public void GolpeFuerte_balancea_el_asiento_y_vibra_el_mando()
        {
            Montar();
            gm.ForceFeedback(GameManager.ForceFeedbackCase.GolpeFuerte);
            Assert.Equal("7", QuPlaySimtools.LastTelemetry[0]);
            Assert.Equal("1", QuPlaySimtools.LastTelemetry[7]);
            Assert.Equal(1f, ReInput.players.GetPlayer(0).controllers.Joysticks[0].GetVibration(0));
            Engine.RunSeconds(0.2f);
            Assert.Equal("-7", QuPlaySimtools.LastTelemetry[0]);
            Engine.RunSeconds(0.5f);
            Assert.False(fuerzas.golpeFuerte);
            Assert.Equal(0f, fuerzas.Vibration);
        }

        [Fact]
        public void En_pausa_solo_pasan_pausa_y_fin_y_al_acabar_la_carrera_se_resetea_una_vez()
        {
            Montar();
            gm.ForceFeedback(GameManager.ForceFeedbackCase.pausa, 1f);
            Assert.True(fuerzas.pausa);
            int enviados = QuPlaySimtools.TelemetrySent;
            gm.ForceFeedback(GameManager.ForceFeedbackCase.GolpeFuerte);
            Assert.False(fuerzas.golpeFuerte);
            Assert.Equal(enviados, QuPlaySimtools.TelemetrySent);
            gm.ForceFeedback(GameManager.ForceFeedbackCase.pausa, 0f);
            Assert.False(fuerzas.pausa);

            gm.estadoActualDelJuego = GameManager.estadosDelJuego.FinDeCarrera;
            gm.ForceFeedback(GameManager.ForceFeedbackCase.Turbo);
            Assert.True(fuerzas.finalDeCarrera);
            Assert.False(fuerzas.turbo);
            fuerzas.finalDeCarrera = false;
            gm.ForceFeedback(GameManager.ForceFeedbackCase.finalizarCarrera, 1f);
            Assert.False(fuerzas.finalDeCarrera);
        }
    }
}
