using System.Collections.Generic;
using Oculus.Platform;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J57: Game Center (IosSocialManager) and Oculus Platform (OculusNetworkManager) achievements and leaderboards.
    public class J57_OculusIosTests : PruebaPlataforma
    {
        [Fact]
        public void IosSocialManager_sube_records_y_los_lee_de_la_tabla_del_circuito()
        {
            var m = Crear<IosSocialManager>();
            Assert.Same(m, LogrosRecords.instance);
            Engine.RunFrames(1);
            Assert.True(m.Authenticated());
            Assert.Equal("Player", m.DameMiNombre());
            List<LogrosRecords.Resultado> leidos = null;
            string tablaLeida = null;
            m.ResultadosObtenidos += (s, r, dos, t) => { leidos = r; tablaLeida = t; };

            m.SubirRecord("01_Melbourne_MD", 83250);
            m.SubirRecord("01_Melbourne_MD", 90100);
            m.ObtenerResultadosAlrededorMioConTop("01_Melbourne_MD", 5, false);
            Assert.Equal("Australia5", tablaLeida);
            Assert.Equal(2, leidos.Count);
            Assert.Equal(new[] { 0, 1 }, leidos.ConvertAll(r => r.posicion));
        }

        [Fact]
        public void OculusNetworkManager_sin_licencia_no_marca_logros_ni_sube_ni_lee_records()
        {
            Config.plataforma = GameManager.PlataformaJuego.Oculus;
            Engine.CreateSceneObject("ControlPirateo", typeof(ControlPirateoOculus));
            var m = Crear<OculusNetworkManager>();
            bool leido = false, subido = false;
            m.ResultadosObtenidos += (s, r, dos, t) => leido = true;
            m.RecordSubido += (s, r, t) => subido = true;
            Engine.RunFrames(2);
            Assert.False(OculusNetworkManager.loginCorrecto);

            m.MarcarLogroCompletado("LOGRO_PRIMERA_CARRERA");
            m.SubirRecord("01_Melbourne_MD", 83250);
            m.ObtenerResultadosAlrededorMioConTop("01_Melbourne_MD", 5, false);
            Engine.RunSeconds(3f);
            Assert.False(subido);
            Assert.False(leido);
            Assert.Equal("Player", m.DameMiNombre());
            int logros = -1;
            Achievements.GetAllProgress().OnComplete(msg => logros = msg.Data.Count);
            Engine.RunFrames(2);
            Assert.Equal(0, logros);
        }

        [Fact]
        public void OculusNetworkManager_fuera_de_Oculus_se_quita()
        {
            Config.plataforma = GameManager.PlataformaJuego.SteamVR;
            var m = Crear<OculusNetworkManager>();
            Engine.RunFrames(2);
            Assert.True(m == null);
        }
    }
}
