using StandIn;
using UnityEngine;
using Xunit;
using static Game.Tests.PiezasEfectos;

namespace Game.Tests
{
    // J43: the hammer the fused chicken carries squashes the karts it touches, not its thrower, for the chicken's life.
    public class J43_MartilloGallinaTests : PruebaImpactos
    {
        [Fact]
        public void Martillo_de_la_gallina_aplasta_al_kart_que_toca_pero_no_al_lanzador_y_se_va_con_la_gallina()
        {
            var lanzador = PiezasPowerups.Kart("lanzador", new Vector3(-20, 0, 0));
            var kart = PiezasPowerups.Kart("kart", Vector3.zero);
            PartidaSync.instance.cochesEnPista.Add(lanzador.GetComponent<PhotonView>());
            Engine.RunSeconds(0.5f);
            var gallina = new GameObject("gallina");
            gallina.SetActive(false);
            gallina.transform.position = new Vector3(0, 0, 15);
            gallina.AddComponent<Rigidbody>().isKinematic = true;
            Hijo(gallina.transform, "model").AddComponent<Animator>();
            var trigger = Hijo(gallina.transform, "collider-trigger");
            trigger.AddComponent<CapsuleCollider>().isTrigger = true;
            var ataque = trigger.AddComponent<ColliderAtaquePowerup>();
            ataque.tipo = Powerup.TipoPowerup.gallinaMartillo;
            ataque.idPhotonLanzador = lanzador.GetComponent<PhotonView>().viewID;
            ataque.miRoot = gallina.transform;
            var martillo = Hijo(gallina.transform, "martillo");
            var golpe = martillo.AddComponent<BoxCollider>();
            golpe.isTrigger = true;
            golpe.size = new Vector3(2, 2, 2);
            martillo.AddComponent<MartilloGallina>().colliderAtaquePowerup = ataque;
            gallina.SetActive(true);
            Engine.RunFrames(2);
            martillo.transform.position = lanzador.transform.position + Vector3.up;
            Engine.RunFrames(2);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, lanzador.EstadoActualVehiculo);
            martillo.transform.position = kart.transform.position + Vector3.up;
            Engine.RunFrames(2);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.amartillado, kart.EstadoActualVehiculo);
            Assert.Equal(0.1f, kart.transform.localScale.y, 3);
            Engine.RunSeconds(9.3f);
            Assert.True(martillo != null);
            Engine.RunSeconds(0.6f);
            Assert.True(gallina == null);
        }
    }

    // J45: what a thrown power-up does to the kart it hits, and what the thrower's missions count.
    public class J45_ImpactosTests : PruebaImpactos
    {
        // A thrown power-up lying where it landed: its body and, under it, its attack trigger from this thrower.
        static GameObject Lanzado(Powerup.TipoPowerup tipo, ColisionesCoche lanzador, Vector3 pos)
        {
            var raiz = new GameObject(tipo.ToString());
            raiz.SetActive(false);
            raiz.transform.position = pos;
            raiz.AddComponent<Rigidbody>().isKinematic = true;
            var trigger = Hijo(raiz.transform, "collider-trigger");
            trigger.AddComponent<SphereCollider>().isTrigger = true;
            var ataque = trigger.AddComponent<ColliderAtaquePowerup>();
            ataque.tipo = tipo;
            ataque.colisionesCocheDelLanzador = lanzador;
            ataque.idPhotonLanzador = lanzador.GetComponent<PhotonView>().viewID;
            raiz.SetActive(true);
            return raiz;
        }

        // The player's kart, in the race as its own.
        ColisionesCoche Jugador()
        {
            var rayo = Resources.Load<EfectoRayoBuff>("RayoBuff");
            rayo.textMesh = rayo.gameObject.AddComponent<TextMesh>();
            gm.prefabRayoBuff = rayo.gameObject;
            var jugador = PiezasCarrera.Kart("jugador", new Vector3(-30, 0, 0), true);
            PartidaSync.instance.cochesEnPista.Add(jugador.GetComponent<PhotonView>());
            return jugador;
        }

        [Fact]
        public void Platano_del_jugador_hace_trompear_al_kart_que_lo_pisa_y_cuenta_para_su_mision_salvo_si_esta_protegido()
        {
            var jugador = Jugador();
            var ia = PiezasPowerups.Kart("ia", Vector3.zero);
            var protegido = PiezasPowerups.Kart("protegido", new Vector3(30, 0, 0));
            Engine.RunSeconds(0.5f);
            protegido.SufrirImpactoPowerup(Powerup.TipoPowerup.escudo);
            var p1 = Lanzado(Powerup.TipoPowerup.platano, jugador, protegido.transform.position + Vector3.up);
            var p2 = Lanzado(Powerup.TipoPowerup.platano, jugador, ia.transform.position + Vector3.up);
            Engine.RunFrames(3);
            Assert.Equal(0f, ia.m_VehicelCtl.tireFriction);
            Assert.NotEqual(0f, protegido.m_VehicelCtl.tireFriction);
            Assert.Equal(1, gm.misionContadorPlatanosExitosos);
            Assert.True(p2 == null);
            Assert.True(p1 != null);
        }
        [Fact]
        public void Tocho_que_cae_junto_a_un_kart_lo_lanza_lejos_de_el_y_desaparece()
        {
            var jugador = Jugador();
            var ia = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            var tocho = Lanzado(Powerup.TipoPowerup.tocho, jugador, new Vector3(-1.5f, 1, 0));
            Engine.RunFrames(2);
            var v = ia.GetComponent<Rigidbody>().velocity;
            Assert.True(v.x > 1f);
            Assert.True(tocho == null);
        }
    }

    // J45: a mini potion fused with a shield, drunk by an AI driver, shrinks the karts around it.
    public class J45_EfectoAreaTests : PruebaEnemigos
    {
        [Fact]
        public void Escudo_pocion_mini_encoge_a_los_karts_de_alrededor_salvo_a_los_protegidos_y_lejanos()
        {
            var ia = KartEnSuelo("ia", Vector3.zero, 1);
            var cerca = KartEnSuelo("cerca", new Vector3(0, 0, 20), 2);
            var protegido = KartEnSuelo("protegido", new Vector3(20, 0, 0), 3);
            var lejos = KartEnSuelo("lejos", new Vector3(0, 0, -40), 4);
            protegido.SufrirImpactoPowerup(Powerup.TipoPowerup.escudo);
            ia.configKart.tEscudoMano = Hijo(ia.transform, "escudo en la mano").transform;
            ia.CogerIAPowerupEnMano(Powerup.TipoPowerup.escudoPocionmini);
            ia.configKart.piloto.animacionesPiloto.FinBeber();
            Engine.RunSeconds(0.3f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.mini, cerca.EstadoActualVehiculo);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.invencible, protegido.EstadoActualVehiculo);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, lejos.EstadoActualVehiculo);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, ia.EstadoActualVehiculo);
            Assert.Equal(Powerup.TipoPowerup.ninguno, ia.powerupIAActualMano);
        }
    }
}
