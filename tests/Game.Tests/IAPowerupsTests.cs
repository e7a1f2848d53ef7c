using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J46: AI karts use the power-up they hold when their AI tick decides.
    public class J46_IATests : PruebaImpactos
    {
        [Fact]
        public void IA_con_pocion_maxi_la_bebe_a_su_tiempo_y_se_hace_grande()
        {
            var kart = PiezasPowerups.Kart("kart ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Random.InitState(5);
            kart.powerupIAActualMano = Powerup.TipoPowerup.pocionmaxi;
            var animator = kart.configKart.piloto.miAnimator;
            Engine.RunSeconds(8.5f);
            Assert.False(animator.GetBool("Beber"));
            Engine.RunSeconds(1f);
            Assert.True(animator.GetBool("Beber"));
            kart.configKart.piloto.animacionesPiloto.FinBeber();
            Assert.Equal(ColisionesCoche.EstadoVehiculo.maxi, kart.EstadoActualVehiculo);
            Assert.Equal(Powerup.TipoPowerup.ninguno, kart.powerupIAActualMano);
        }
    }
}

namespace Game.Tests
{
    // J39: an AI kart driving past a power-up lying on the track picks it up.
    public class J39_SueloTests : PruebaImpactos
    {
        AgarrarPowerupSuelo PlatanoEnElSuelo(Vector3 pos)
        {
            var raiz = new GameObject("platano en el suelo");
            raiz.transform.position = pos;
            raiz.AddComponent<Rigidbody>().isKinematic = true;
            var recoger = new GameObject("Recoger");
            recoger.transform.SetParent(raiz.transform, false);
            recoger.AddComponent<SphereCollider>().radius = 1.5f;
            recoger.GetComponent<SphereCollider>().isTrigger = true;
            var a = recoger.AddComponent<AgarrarPowerupSuelo>();
            a.tipoPowerup = Powerup.TipoPowerup.platano;
            return a;
        }

        [Fact]
        public void IA_profesional_coge_el_platano_que_tiene_al_lado_y_lo_lleva_en_la_mano()
        {
            gm.configKartJugador = PiezasPowerups.Kart("jugador", new Vector3(0, 0, -100)).GetComponent<ConfiguracionKart>();
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            Random.InitState(1);
            var suelo = PlatanoEnElSuelo(new Vector3(50, 0, 0));
            var ia = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            suelo.SetHaSidoLanzado();
            Engine.RunSeconds(0.6f);
            Assert.True(suelo.haSidoLanzado);
            suelo.transform.root.position = new Vector3(2, 0, 0);
            Engine.RunSeconds(0.2f);
            Assert.Equal(Powerup.TipoPowerup.ninguno, ia.powerupIAActualMano);
            Engine.RunSeconds(0.2f);
            Assert.Equal(Powerup.TipoPowerup.platano, ia.powerupIAActualMano);
            Assert.True(suelo == null);
        }

        [Fact]
        public void IA_no_coge_el_platano_que_tiene_delante()
        {
            gm.configKartJugador = PiezasPowerups.Kart("jugador", new Vector3(0, 0, -100)).GetComponent<ConfiguracionKart>();
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            var suelo = PlatanoEnElSuelo(new Vector3(0, 0, 2));
            var ia = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            suelo.SetHaSidoLanzado();
            Engine.RunSeconds(2f);
            Assert.Equal(Powerup.TipoPowerup.ninguno, ia.powerupIAActualMano);
            Assert.True(suelo != null);
        }
    }
}
