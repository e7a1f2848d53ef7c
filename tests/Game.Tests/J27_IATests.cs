using IRDS.AI;
using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J27: AI drivers on the racing line hand their pedals to the kart.
    public class J27_IATests : PruebaCircuitoPlano
    {
        [Fact]
        public void La_IA_frena_en_parrilla_y_al_darse_la_salida_acelera_el_kart_por_su_linea()
        {
            var ia = Kart("rival", 30, false);
            Engine.RunFrames(5);
            var kart = ia.GetComponent<EVP.VehicleController>();
            Assert.Equal(1f, kart.brakeInput);
            Assert.Equal(0f, kart.throttleInput);
            Assert.Equal(1, ia.GetComponent<IRDSCarControllInput>().targetGearExtarnelPhysics);
            IRDSStatistics.SetCanRace(true);
            Engine.RunFrames(5);
            Assert.Equal(1f, kart.throttleInput);
            Assert.Equal(0f, kart.brakeInput);
            Assert.Equal(2, ia.GetComponent<IRDSCarControllInput>().targetGearExtarnelPhysics);
        }
    }
}
