using System;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J59: the controller-problem report (H in the first scene) opens a mail to support with the detected devices.
    public class J59_InformeMandosTests : PruebaArranque
    {
        static GameObject Mensaje(string nombre)
        {
            var m = J02_EleccionMandoTests.Oculto(nombre);
            new GameObject("Pedir").transform.SetParent(m.transform);
            var enviado = new GameObject("Enviado");
            enviado.transform.SetParent(m.transform);
            enviado.SetActive(false);
            return m;
        }

        [Fact]
        public void H_envia_el_informe_por_correo_con_los_mandos_detectados_una_sola_vez()
        {
            Escena<IGSteamManager>();
            var sofa = J02_EleccionMandoTests.Sofa(s => s.mensajeMailNoVR = Mensaje("mailNoVR"));
            Engine.RunSeconds(3.1f);
            Assert.True(sofa.mensajeMailNoVR.activeSelf);
            string salida = Salida(() => { Engine.PressKey(KeyCode.H); Engine.RunFrames(2); Engine.PressKey(KeyCode.H); Engine.RunFrames(2); });
            var partes = salida.Split("[StandIn] OpenURL mailto:soporte@kartsgame.example?subject=Error%20Selection%20Controller&body=");
            Assert.Equal(2, partes.Length);
            string cuerpo = Uri.UnescapeDataString(partes[1].Split('\n')[0]);
            Assert.StartsWith("NEW!", cuerpo);
            Assert.Contains("Nombre: Player", cuerpo);
            Assert.Equal(2, cuerpo.Split(Config.versionString()).Length);
            Assert.Contains("Teclado : Detectado", cuerpo);
            Assert.Contains("Mando : No Detectado", cuerpo);
            Assert.True(sofa.mensajeMailNoVR.transform.GetChild(1).gameObject.activeSelf);
            Assert.False(sofa.mensajeMailNoVR.transform.GetChild(0).gameObject.activeSelf);
        }
    }
}
