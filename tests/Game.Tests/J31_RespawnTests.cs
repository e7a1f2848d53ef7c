using IRDS.AI;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J31: respawn when stuck, upside down, off track, in water or on request.
    public class J31_RespawnTests : PruebaCircuitoPlano
    {
        static void EnElWaypoint(IRDSCarControllerAI kart, int wp)
        {
            var p = PuntoCircuito(wp * 360f / Puntos);
            Assert.Equal(p.x, kart.transform.position.x, 2);
            Assert.Equal(p.z, kart.transform.position.z, 2);
        }

        [Fact]
        public void A_peticion_vuelve_tres_waypoints_mas_adelante_invencible_y_sin_volcar()
        {
            var ia = Kart("rival", 30, false);
            Engine.RunFrames(5);
            Assert.Equal(4, ia.NavigateTWaypoints.currentWaypointLaps);
            var col = ia.GetComponent<ColisionesCoche>();
            col.RespawnPlayer(0);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.respawn, col.EstadoActualVehiculo);
            Engine.RunFrames(5);
            EnElWaypoint(ia, 7);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.invencible, col.EstadoActualVehiculo);
            Assert.True(ia.GetComponent<Rigidbody>().constraints.HasFlag(RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX));
        }

        [Fact]
        public void Un_cubo_de_ayuda_hace_que_el_respawn_salte_sus_puntos_y_al_salir_deja_de_hacerlo()
        {
            var ia = Kart("rival", 30, false);
            var cubo = new GameObject("cubo").AddComponent<CuboHelperRespawnScript>();
            var caja = cubo.gameObject.AddComponent<BoxCollider>();
            caja.isTrigger = true;
            caja.size = Vector3.one * 4;
            cubo.transform.position = ia.transform.position;
            Engine.RunFrames(5);
            var col = ia.GetComponent<ColisionesCoche>();
            Assert.Equal(20, col.hacerRespawnMasAdelante);
            col.RespawnPlayer(0);
            Engine.RunFrames(5);
            EnElWaypoint(ia, 27);
            Assert.Equal(0, col.hacerRespawnMasAdelante);
        }

        [Fact]
        public void Sin_respawn_al_empezar_la_carrera_ni_si_ya_lo_esta_haciendo()
        {
            var ia = Kart("rival", 30, false);
            Engine.RunFrames(5);
            var col = ia.GetComponent<ColisionesCoche>();
            gm.tiempoCarrera = 1;
            col.RespawnPlayer(0);
            Engine.RunFrames(5);
            EnElWaypoint(ia, 4);
            gm.tiempoCarrera = 10;
            Poner(col, "estadoActualVehiculo", ColisionesCoche.EstadoVehiculo.amartillado);
            col.RespawnPlayer(0);
            Engine.RunFrames(5);
            EnElWaypoint(ia, 4);
            col.RespawnPlayer(0, 10, true);
            Engine.RunFrames(5);
            EnElWaypoint(ia, 10);
        }

        [Fact]
        public void Una_IA_atascada_sin_avanzar_de_waypoint_vuelve_sola_a_la_pista()
        {
            var ia = Kart("rival", 30, false);
            var col = ia.GetComponent<ColisionesCoche>();
            Engine.RunSeconds(1);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, col.EstadoActualVehiculo);
            for (int i = 0; i < 40 && col.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.normal; i++) Engine.RunSeconds(0.5f);
            Engine.RunFrames(5);
            EnElWaypoint(ia, 7);
        }
    }
}
