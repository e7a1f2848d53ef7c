using IRDS;
using IRDS.AI;
using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J27 (rest): the AI's steering toward its waypoint, braking for what its obstacle sensor reports, and its pace by the player's distance and the race position.
    public class J27_IAConduccionTests : PruebaCircuitoPlano
    {
        // A kart on the circuit at this angle, held still (kinematic), with only the references its prefab holds: PruebaCircuitoPlano.Kart's Enlazar also hands
        // every empty private Transform (e.g. the waypoint navigator's target marker) the iRDS manager's own transform, so the AI would drag the circuit along.
        IRDSCarControllerAI KartIA(string nombre, float grados, bool jugador = false)
        {
            var ia = Kart(nombre, grados, jugador, enlazar: false);
            ia.copCurrentTarget = null; // no police chase in the prefab
            return ia;
        }

        [Fact]
        public void La_IA_gira_hacia_su_siguiente_waypoint_aunque_el_kart_apunte_a_un_lado()
        {
            var ia = KartIA("rival", 30);
            var kart = ia.GetComponent<EVP.VehicleController>();
            Engine.RunFrames(2);
            IRDSStatistics.SetCanRace(true);
            Engine.RunFrames(2);
            Assert.InRange(kart.steerInput, -0.2f, 0f); // along the line: a little left, as the circuit turns left
            var recto = ia.transform.rotation;
            ia.transform.rotation = recto * Quaternion.Euler(0, 40, 0);
            Engine.RunFrames(2);
            Assert.True(kart.steerInput < -0.5f, "steer " + kart.steerInput);
            ia.transform.rotation = recto * Quaternion.Euler(0, -40, 0);
            Engine.RunFrames(2);
            Assert.True(kart.steerInput > 0.5f, "steer " + kart.steerInput);
        }

        [Fact]
        public void La_IA_frena_ante_el_obstaculo_que_le_da_su_sensor_y_lo_olvida_cuando_sale_de_el()
        {
            var ia = KartIA("rival", 30);
            var sensor = new GameObject("Sensor");
            sensor.transform.SetParent(ia.transform, false);
            var zona = sensor.AddComponent<BoxCollider>();
            zona.isTrigger = true; zona.size = new Vector3(6, 2, 30); zona.center = new Vector3(0, 1.5f, 15);
            sensor.AddComponent<IRDSObstacleSensor>().obstacleSensor = zona;
            var kart = ia.GetComponent<EVP.VehicleController>();
            Engine.RunSeconds(0.5f);
            IRDSStatistics.SetCanRace(true);
            ia.GetComponent<Rigidbody>().velocity = ia.transform.forward * 15;
            Engine.RunFrames(3);
            Assert.Equal(0f, kart.brakeInput);
            Assert.Equal(1f, kart.throttleInput);

            var caja = new GameObject("caja");
            caja.tag = "obstacle";
            caja.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1, 1.5f);
            caja.transform.position = ia.transform.position + ia.transform.forward * 9;
            caja.AddComponent<IRDSObstacle>();
            Engine.RunFrames(4);
            Assert.Single(ia.obstacleVars);
            Assert.True(kart.brakeInput > 0.2f, "brake " + kart.brakeInput);
            Assert.True(kart.throttleInput < 0.2f, "throttle " + kart.throttleInput);

            caja.transform.position += Vector3.up * 50;
            Engine.RunSeconds(1.2f);
            Assert.Empty(ia.obstacleVars);
            Assert.Equal(0f, kart.brakeInput);
            Assert.Equal(1f, kart.throttleInput);
        }

        [Fact]
        public void Con_DAC_la_IA_lejos_tras_el_jugador_corre_mas_en_curva_y_usa_nitro_y_la_de_delante_no()
        {
            IRDSLevelLoadVariables.Instance.enableDAC = true;
            KartIA("jugador", 45, true);
            var detras = KartIA("detras", 15);
            var delante = KartIA("delante", 80);
            Engine.RunSeconds(0.5f);
            IRDSStatistics.SetCanRace(true);
            Engine.RunFrames(2);
            Assert.True(detras.enableDAC && delante.enableDAC);
            Assert.InRange(detras.CorneringSpeedFactorDAC, 1.5f, 2f);
            Assert.True(detras.AggressivenessOnBrake < 1f);
            Assert.Equal(1f, delante.CorneringSpeedFactorDAC);
            Assert.Equal(1f, delante.AggressivenessOnBrake);
            Assert.True(detras.GetComponent<IRDSCarControllInput>().activateNitro);
            Assert.Equal(1, delante.racePosition);
            Assert.False(delante.GetComponent<IRDSCarControllInput>().activateNitro);
        }
    }
}
