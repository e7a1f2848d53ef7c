using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J39: a floating power-up box draws its power-up and comes back after its time.
    public class J39_CogerPowerupTests : PruebaPowerups
    {
        [Fact]
        public void Caja_saca_un_powerup_de_la_carrera_y_reaparece_pasado_su_tiempo()
        {
            PiezasPowerups.Juego();
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.hielo, Powerup.TipoPowerup.bazoka };
            Random.InitState(3);
            var p = PiezasPowerups.Caja();
            Engine.RunFrames(1);
            Assert.Contains(p.tipoPowerup, Config.powerupsEnCarrera[0]);
            p.Respawn();
            Assert.False(p.miCollider.enabled);
            Engine.RunSeconds(1.5f);
            Assert.False(p.miCollider.enabled);
            Engine.RunSeconds(0.6f);
            Assert.True(p.miCollider.enabled);
            Assert.True(p.boxCollider.enabled);
        }
    }

    // J40: the box shows the fusion the held power-up would make, caged while locked.
    public class J40_FusionEnCajaTests : PruebaPowerups
    {
        PonerFusionCorrectaEnCajaPwrup Muestra(Powerup.TipoPowerup enCaja)
        {
            var go = new GameObject("powerupsDeCajaPowerup");
            var m = go.AddComponent<PonerFusionCorrectaEnCajaPwrup>();
            Engine.FillPlaceholders(m);
            m.caja = new GameObject("caja").AddComponent<Powerup>();
            Poner(m.caja, "m_tipoPowerUp", enCaja);
            return m;
        }

        [Fact]
        public void Caja_muestra_la_fusion_con_lo_que_llevas_y_la_enjaula_si_no_esta_desbloqueada()
        {
            var gm = PiezasPowerups.Juego();
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.gallina, Powerup.TipoPowerup.brirero };
            Config.carreraConFusiones[0] = true;
            gm.movimientoManos = new GameObject("manos").AddComponent<MovimientoManos>();
            gm.movimientoManos.PowerupActualEnMano = Powerup.TipoPowerup.gallina;
            var m = Muestra(Powerup.TipoPowerup.brirero);
            m.MirarQuePowerupMostrar(m.caja);
            Assert.True(m.lata.activeSelf);
            Assert.True(m.jaula.activeSelf);
            Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Add(Progreso.PlayerProgreso.instance.numeroDeFusionDeEstePowerup(Powerup.TipoPowerup.gallinaBrirero));
            m.MirarQuePowerupMostrar(m.caja);
            Assert.True(m.lata.activeSelf);
            Assert.False(m.jaula.activeSelf);
        }

        [Fact]
        public void Caja_igual_a_lo_que_llevas_cambia_a_otro_powerup_de_la_carrera()
        {
            var gm = PiezasPowerups.Juego();
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.gallina, Powerup.TipoPowerup.martillo, Powerup.TipoPowerup.hielo };
            gm.movimientoManos = new GameObject("manos").AddComponent<MovimientoManos>();
            gm.movimientoManos.PowerupActualEnMano = Powerup.TipoPowerup.martillo;
            var m = Muestra(Powerup.TipoPowerup.martillo);
            m.MirarQuePowerupMostrar(m.caja);
            Assert.NotEqual(Powerup.TipoPowerup.martillo, m.caja.tipoPowerup);
            Assert.Contains(m.caja.tipoPowerup, Config.powerupsEnCarrera[0]);
            Assert.True(m.jaula.activeSelf); // the fusion with the box's new power-up is locked
        }

        [Fact]
        public void Con_mano_vacia_o_doble_se_muestra_el_interrogante()
        {
            var gm = PiezasPowerups.Juego();
            gm.movimientoManos = new GameObject("manos").AddComponent<MovimientoManos>();
            gm.movimientoManos.PowerupActualEnMano = Powerup.TipoPowerup.ninguno;
            var m = Muestra(Powerup.TipoPowerup.hielo);
            m.MirarQuePowerupMostrar(m.caja);
            Assert.True(m.interrogante.activeSelf);
            Assert.False(m.hielo.activeSelf);
            gm.movimientoManos.PowerupActualEnMano = Powerup.TipoPowerup.tocho;
            m.MirarQuePowerupMostrar(m.caja);
            Assert.True(m.interrogante.activeSelf);
        }
    }

    // J47: the special enemy of each lap is drawn at the race start and comes out for the leader.
    public class J47_SorteoEnemigosTests : PruebaPowerups
    {
        [Fact]
        public void Enemigo_de_la_vuelta_se_sortea_y_sale_pasado_su_tiempo()
        {
            PiezasPowerups.Juego();
            PhotonNetwork.offlineMode = true;
            Config.numeroVueltas[0] = 3;
            Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;
            var mono = new GameObject("mono destrozador");
            new GameObject("malla").transform.SetParent(mono.transform);
            var destrozar = mono.AddComponent<DestrozarCarretera>();
            var tp = new GameObject("trampas").AddComponent<TrampasPistas>();
            tp.destrozar = destrozar;
            tp.tiempoSalidaMonoDestrozador = 2;
            var ps = Engine.CreateSceneObject("partida-sync", typeof(PartidaSync)).GetComponent<PartidaSync>();
            Engine.RunFrames(1);
            Assert.Equal(3, ps.randomsBichosRarosVueltas.Length);
            Assert.Equal(TrampasPistas.Especiales.Destrozado, ps.randomsBichosRarosVueltas[0]);
            tp.SacaSiguienteBichoRaro();
            Engine.RunSeconds(1.9f);
            Assert.False(destrozar.activo);
            Engine.RunSeconds(0.2f);
            Assert.True(destrozar.activo);
            Assert.True(tp.hayUnoActivo);
            Assert.True(mono.transform.GetChild(0).gameObject.activeSelf);
        }
    }
}
