using System;
using IRDS.AI;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J31: the player's kart that stays upside down, or falls off the world, comes back on the circuit with its state reset.
    public class J31_RespawnJugadorTests : PruebaMotor, IDisposable
    {
        readonly J33_PausaTests carrera;
        readonly IRDSCarControllerAI kart;
        readonly ColisionesCoche col;
        readonly int wp;

        // The race under way with the player's first-person rig (the pause tests'), the vanishing smoke the respawn shows; the player's "respawn when stuck" option off, so only the rule under test moves the kart.
        public J31_RespawnJugadorTests()
        {
            carrera = new J33_PausaTests();
            Resources.Load<GameObject>("ParticulasDesaparicionPiloto").AddComponent<ParticleSystem>();
            carrera.CarreraConPausa();
            Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.No;
            Engine.RunSeconds(3f);
            col = GameManager.instance.configKartJugador.miColisionesCoche;
            kart = col.GetComponent<IRDSCarControllerAI>();
            wp = kart.NavigateTWaypoints.currentWaypointLaps;
        }

        public new void Dispose()
        {
            carrera.Dispose();
            base.Dispose();
        }

        // Back on the circuit three waypoints on from where it was, invincible for a while.
        void DeVueltaEnLaPista()
        {
            var destino = GameObject.Find("iRDS").transform.Find("IRDSManager/Waypoints").GetChild(wp + 3).position;
            Assert.Equal(ColisionesCoche.EstadoVehiculo.invencible, col.EstadoActualVehiculo);
            Assert.Equal(destino.x, kart.transform.position.x, 2);
            Assert.Equal(destino.z, kart.transform.position.z, 2);
            Assert.InRange(kart.transform.position.y, -1f, 1f);
        }

        [Fact]
        public void Volcado_mas_de_un_segundo_vuelve_tres_waypoints_adelante_derecho_e_invencible()
        {
            kart.transform.rotation = Quaternion.Euler(0, 0, 180) * kart.transform.rotation;
            Engine.RunSeconds(0.9f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, col.EstadoActualVehiculo);
            Assert.Equal(180f, kart.transform.eulerAngles.z, 1);
            Engine.RunSeconds(0.3f);
            DeVueltaEnLaPista();
            Assert.True(Vector3.Angle(Vector3.up, kart.transform.up) < 1f);
        }

        [Fact]
        public void Caer_fuera_del_mundo_lo_devuelve_a_la_pista()
        {
            var sitio = kart.transform.position;
            kart.transform.position = sitio + Vector3.down * 140;
            Engine.RunSeconds(0.5f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, col.EstadoActualVehiculo);
            kart.transform.position = sitio + Vector3.down * 160;
            Engine.RunSeconds(0.3f);
            DeVueltaEnLaPista();
        }

        // A request refused in the race's first two seconds does not leave the kart in respawn, so a later request brings it back.
        [Fact]
        public void Un_respawn_rechazado_al_empezar_no_impide_el_siguiente()
        {
            GameManager.instance.tiempoCarrera = 1f;
            col.RespawnPlayer(0f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, col.EstadoActualVehiculo);
            Engine.RunSeconds(0.2f);
            GameManager.instance.tiempoCarrera = 20f;
            kart.transform.rotation = Quaternion.Euler(0, 0, 180) * kart.transform.rotation;
            Engine.RunSeconds(1.2f);
            DeVueltaEnLaPista();
        }
    }
}
