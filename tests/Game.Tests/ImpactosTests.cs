using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Race scene for the hit jobs: offline (master), the circuit ready, the race's sync object.
    public abstract class PruebaImpactos : PruebaPowerups
    {
        protected readonly GameManager gm;

        protected PruebaImpactos()
        {
            gm = PiezasPowerups.Juego();
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("carrera");
            gm.inicializacionCircuitoOK = true;
            gm.movimientoManos = new GameObject("manos").AddComponent<MovimientoManos>();
            gm.escenaCircuito = "23_FirstDrive";
            gm.particulasPowerUps = new[] { Resources.Load<GameObject>("PegatinaChafado") };
            Engine.CreateSceneObject("trampas", typeof(TrampasPistas));
            Engine.CreateSceneObject("partida-sync", typeof(PartidaSync));
            PiezasPowerups.PrefabPilotoIA();
            Engine.RunFrames(1);
            ManagerSonidos.instance.PrepararAudioSources();
        }

        protected explosionv2 Explosion(Vector3 pos)
        {
            var ex = new GameObject("explosion");
            ex.SetActive(false);
            ex.transform.position = pos;
            PiezasPowerups.Explosion(ex);
            ex.SetActive(true);
            return ex.GetComponent<explosionv2>();
        }
    }

    // J45: an explosion or a thrown power-up hitting a kart.
    public class J45_ExplosionesTests : PruebaImpactos
    {
        [Fact]
        public void Explosion_alcanza_al_kart_al_terminar_de_crecer_y_luego_se_destruye()
        {
            var kart = PiezasPowerups.Kart("kart ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            var ex = Explosion(new Vector3(3, 0, 0)).gameObject;
            Engine.RunSeconds(0.2f);
            Assert.False(kart.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(0.1f);
            Assert.True(kart.m_cochePhoton.sufriendoExplosionBomba);
            Assert.True(kart.GetComponent<Rigidbody>().isKinematic);
            Engine.RunSeconds(2.5f);
            Assert.True(ex == null);
        }

        [Fact]
        public void Explosion_no_alcanza_al_kart_que_esta_fuera_de_su_radio()
        {
            var kart = PiezasPowerups.Kart("kart ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            Explosion(new Vector3(20, 0, 0));
            Engine.RunSeconds(0.5f);
            Assert.False(kart.m_cochePhoton.sufriendoExplosionBomba);
        }

        [Fact]
        public void Kart_invencible_o_congelado_no_sufre_el_impacto()
        {
            var kart = PiezasPowerups.Kart("kart ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            kart.m_VehicelCtl.tireFriction = 1;
            Poner(kart, "estadoActualVehiculo", ColisionesCoche.EstadoVehiculo.invencible);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.platano);
            Assert.Equal(1f, kart.m_VehicelCtl.tireFriction);
            Poner(kart, "estadoActualVehiculo", ColisionesCoche.EstadoVehiculo.congelado);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.platano);
            Assert.Equal(1f, kart.m_VehicelCtl.tireFriction);
        }
    }

    // J44: a banana makes the kart slide for its time and then gives its grip back.
    public class J44_PlatanoEnKartTests : PruebaImpactos
    {
        [Fact]
        public void Platano_quita_el_agarre_y_lo_devuelve_pasado_su_tiempo()
        {
            var kart = PiezasPowerups.Kart("kart ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            float agarre = kart.m_VehicelCtl.tireFriction;
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.platano);
            Assert.Equal(0f, kart.m_VehicelCtl.tireFriction);
            Assert.True(kart.configKart.piloto.platanosCabeza.activeSelf);
            Engine.RunSeconds(2.4f);
            Assert.Equal(0f, kart.m_VehicelCtl.tireFriction);
            Engine.RunSeconds(0.2f);
            Assert.Equal(agarre, kart.m_VehicelCtl.tireFriction);
            Assert.False(kart.configKart.piloto.platanosCabeza.activeSelf);
        }

        [Fact]
        public void Escudo_hace_invencible_al_kart_su_tiempo_y_luego_lo_devuelve_a_normal()
        {
            var kart = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            var chasis = kart.configKart.colliderDelChasis.gameObject;
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.escudo);
            Engine.RunFrames(1);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.invencible, kart.EstadoActualVehiculo);
            Assert.Equal(gm.numLayerCocheInvisible, chasis.layer);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.platano);
            Assert.NotEqual(0f, kart.m_VehicelCtl.tireFriction);
            Engine.RunSeconds(6f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.invencible, kart.EstadoActualVehiculo);
            Engine.RunSeconds(0.3f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, kart.EstadoActualVehiculo);
            Assert.Equal(gm.numLayerCoche, chasis.layer);
        }

        [Fact]
        public void Pocion_maxi_agranda_y_hace_pesado_al_kart_y_pasado_su_tiempo_vuelve_a_su_tamano()
        {
            var kart = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            var rb = kart.GetComponent<Rigidbody>();
            float masa = rb.mass;
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.pocionmaxi);
            Engine.RunSeconds(0.2f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.maxi, kart.EstadoActualVehiculo);
            Assert.Equal(2 * masa, rb.mass, 3);
            Assert.True(kart.transform.localScale.x > 1.2f);
            Engine.RunSeconds(4.2f);
            Assert.Equal(masa, rb.mass, 3);
            Assert.Equal(1f, kart.transform.localScale.x, 3);
        }
    }
}

namespace Game.Tests
{
    // J43: Thor's hammer shields its thrower, then after its time bombs the karts around it.
    public class J43_MartilloThorTests : PruebaImpactos
    {
        [Fact]
        public void Martillo_de_Thor_protege_al_que_lo_lleva_y_luego_revienta_a_los_cercanos()
        {
            var lanzador = PiezasPowerups.Kart("lanzador", Vector3.zero);
            var cerca = PiezasPowerups.Kart("cerca", new Vector3(10, 0, 0));
            var lejos = PiezasPowerups.Kart("lejos", new Vector3(60, 0, 0));
            foreach (var k in new[] { lanzador, cerca, lejos }) PartidaSync.instance.cochesEnPista.Add(k.GetComponent<PhotonView>());
            Engine.RunSeconds(0.5f);
            var thor = new GameObject("martillo thor");
            thor.SetActive(false);
            thor.transform.SetParent(lanzador.transform, false);
            var trigger = new GameObject("collider-trigger");
            trigger.transform.SetParent(thor.transform, false);
            var ataque = trigger.AddComponent<ColliderAtaquePowerup>();
            ataque.colisionesCocheDelLanzador = lanzador;
            ataque.idPhotonLanzador = lanzador.GetComponent<PhotonView>().viewID;
            ataque.tipo = Powerup.TipoPowerup.martilloBrirero;
            var explosion = new GameObject("explosion");
            explosion.SetActive(false);
            explosion.transform.SetParent(thor.transform, false);
            explosion.AddComponent<SphereCollider>();
            new GameObject("malla").transform.SetParent(explosion.transform, false);
            explosion.AddComponent<Bomba>();
            var martillo = thor.AddComponent<MartilloThor>();
            martillo.explosion = explosion;
            martillo.miColliderAtaque = ataque;
            Engine.FillPlaceholders(martillo);
            thor.SetActive(true);
            Engine.RunFrames(1);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.invencible, lanzador.EstadoActualVehiculo);
            Engine.RunSeconds(1.8f);
            Assert.False(explosion.activeSelf);
            Assert.False(cerca.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(0.3f);
            Assert.True(explosion.activeSelf);
            Assert.True(cerca.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(lejos.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(lanzador.m_cochePhoton.sufriendoExplosionBomba);
        }
    }
}

namespace Game.Tests
{
    // J48: hazards that squash the karts that run into them.
    public class J48_AplastarTests : PruebaImpactos
    {
        static T Obstaculo<T>(Vector3 pos) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = pos;
            go.AddComponent<BoxCollider>().size = new Vector3(4, 4, 2);
            return go.AddComponent<T>();
        }

        [Fact]
        public void Martillo_de_roca_para_y_aplasta_al_kart_que_lo_toca()
        {
            var kart = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            Obstaculo<MArtilloRocaColisiones>(new Vector3(0, 1, 4));
            var rb = kart.GetComponent<Rigidbody>();
            rb.velocity = new Vector3(0, 0, 10);
            Engine.RunSeconds(0.1f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.amartillado, kart.EstadoActualVehiculo);
            Assert.Equal(0f, rb.velocity.z, 3);
            Assert.Equal(0.1f, kart.transform.localScale.y, 3);
            Engine.RunSeconds(Config.kSegundosMartillado + 0.2f);
            Assert.NotEqual(ColisionesCoche.EstadoVehiculo.amartillado, kart.EstadoActualVehiculo);
        }

        [Fact]
        public void Tentaculo_no_aplasta_en_los_dos_segundos_despues_de_un_martillazo()
        {
            var kart = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            var punch = Obstaculo<PunchColisiones>(new Vector3(0, 1, 4));
            punch.AvisarParaEsconderse();
            kart.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
            Engine.RunSeconds(0.1f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, kart.EstadoActualVehiculo);
            Engine.RunSeconds(2f);
            kart.transform.position = Vector3.zero;
            Engine.RunFrames(2);
            kart.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
            Engine.RunSeconds(0.1f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.amartillado, kart.EstadoActualVehiculo);
        }
    }
}

namespace Game.Tests
{
    // J47: the road-breaking monkey throws its bombs at the broken pieces of road and they blow up the karts there.
    public class J47_AtaqueTests : PruebaImpactos
    {
        [Fact]
        public void Mono_destrozador_lanza_su_bomba_al_tramo_roto_y_revienta_al_kart_que_pasa()
        {
            PiezasPowerups.Explosion(Resources.Load<GameObject>("Explosion_V2"));
            var kart = PiezasPowerups.Kart("ia", new Vector3(40, 0, 0));
            var mono = new GameObject("mono destrozador");
            new GameObject("malla").transform.SetParent(mono.transform);
            new GameObject("cuerpo").AddComponent<Animator>().transform.SetParent(mono.transform);
            var roto = new GameObject("tramo roto").transform;
            roto.position = new Vector3(40, -4, 0);
            var bomba = new GameObject("barril");
            bomba.SetActive(false);
            var barril = bomba.AddComponent<BombaRompeCarreteras>();
            var carga = new GameObject("carga");
            carga.transform.SetParent(bomba.transform, false);
            carga.AddComponent<Rigidbody>().isKinematic = true;
            carga.AddComponent<Bomba>().esPorDisparo = true;
            var destrozar = mono.AddComponent<DestrozarCarretera>();
            destrozar.rotos = new[] { roto };
            destrozar.bombas = new[] { barril };
            destrozar.activador = Object.FindObjectOfType<TrampasPistas>();
            Engine.RunSeconds(0.5f);
            destrozar.Activar();
            var anim = mono.GetComponentInChildren<Animator>();
            Engine.RunSeconds(5f);
            Assert.True(anim.GetBool("Lanzar"));
            destrozar.AplicarLanzamiento();
            Assert.True(bomba.activeSelf);
            Assert.False(anim.GetBool("Lanzar"));
            Engine.RunSeconds(0.4f);
            Assert.False(kart.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(0.6f);
            Assert.True(carga == null);
            Assert.True(kart.m_cochePhoton.sufriendoExplosionBomba);
        }
    }
}
