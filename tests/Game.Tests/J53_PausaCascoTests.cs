using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J53: in the race, taking the headset off pauses it through the god-wheel (VolanteDios) and its pause screen.
    public class J53_PausaCascoTests : PruebaCarrera
    {
        // The race scene with the god-wheel wired to the pause screen, the player's rig, the iRDS camera and the pilot prefab's parts.
        ManagerPantallaPause Carrera(GameManager.estadosDelJuego estado)
        {
            IRDSStatistics.SetCurrentCar(Kart("jugador", 5, true));
            Television();
            var pausa = PantallaPausa();
            gm.scriptVolanteDiosParaReferenciasRecreativa.pausaManager = pausa;
            gm.tHelperPosicionAlternativaCamara = new GameObject("helperPosicionAlternativaCamara").transform;
            gm.camaraiRDS = new GameObject("Main_Camera", typeof(Camera)).GetComponent<Camera>();
            gm.playerGenerico = new GameObject("OVRCameraRig").AddComponent<PlayerSteamSimulado>();
            Engine.RunSeconds(0.5f);
            Engine.FillPlaceholders(gm.configKartJugador.piloto);
            gm.CambiarDeEstado(estado);
            return pausa;
        }

        [Fact]
        public void Quitarse_el_casco_en_carrera_pausa_la_carrera()
        {
            var pausa = Carrera(GameManager.estadosDelJuego.EnCarrera);
            AccionesJugador.instance.pausaPorQuitarseLasGafas = true;
            Engine.RunFrames(1);
            Assert.Equal(GameManager.estadosDelJuego.EnPause, gm.estadoActualDelJuego);
            Assert.True(pausa.pausado);
            Assert.False(AccionesJugador.instance.pausaPorQuitarseLasGafas);
        }

        [Fact]
        public void Antes_de_la_carrera_quitarse_el_casco_no_pausa()
        {
            var pausa = Carrera(GameManager.estadosDelJuego.IniciandoCarrera);
            AccionesJugador.instance.pausaPorQuitarseLasGafas = true;
            Engine.RunFrames(1);
            Assert.False(pausa.pausado);
            Assert.Equal(GameManager.estadosDelJuego.IniciandoCarrera, gm.estadoActualDelJuego);
        }
    }
}
