using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J41: throwing a power-up.
    public class J41_LanzarTests : PruebaImpactos
    {
        // A thrown-banana prefab as the project holds it: physics body, its solid collider and its attack trigger.
        static GameObject PrefabPlatano()
        {
            var cuerpo = Resources.Load<Rigidbody>("platano");
            cuerpo.useGravity = false;
            var raiz = cuerpo.gameObject;
            if (raiz.transform.Find("collider-PhysX") != null) return raiz;
            var fisico = new GameObject("collider-PhysX");
            fisico.transform.SetParent(raiz.transform, false);
            fisico.AddComponent<SphereCollider>().radius = 0.3f;
            var ataque = new GameObject("ataque");
            ataque.transform.SetParent(raiz.transform, false);
            ataque.AddComponent<SphereCollider>().isTrigger = true;
            ataque.AddComponent<ColliderAtaquePowerup>();
            return raiz;
        }

        [Fact]
        public void Mano_sin_mando_lanza_un_platano_en_la_direccion_en_que_se_movia()
        {
            PrefabPlatano();
            var mano = new GameObject("mano").AddComponent<LanzadorSinMando>();
            Engine.RunFrames(1);
            for (int i = 0; i < 5; i++)
            {
                mano.transform.position += new Vector3(0.1f, 0, 0);
                Engine.RunFrames(1);
            }
            Assert.Null(Object.FindObjectOfType<Rigidbody>());
            Engine.RunFrames(1);
            var platano = Object.FindObjectOfType<Rigidbody>();
            Assert.NotNull(platano);
            Assert.Equal(mano.transform.position, platano.transform.position);
            Engine.RunFrames(1);
            Assert.True(platano.velocity.x > 100f);
            Assert.Equal(0f, platano.velocity.z, 3);
        }

        [Fact]
        public void IA_apunta_al_coche_que_tiene_delante_y_le_lanza_el_platano()
        {
            gm.movimientoManos.prefabPlatano = PrefabPlatano();
            gm.tJugador = new GameObject("jugador").transform;
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            var ia = PiezasPowerups.Kart("ia", Vector3.zero);
            var delante = PiezasPowerups.Kart("delante", new Vector3(0, 0, 20));
            PartidaSync.instance.cochesEnPista.Add(ia.GetComponent<PhotonView>());
            Engine.RunSeconds(0.5f);
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            ia.powerupIAActualMano = Powerup.TipoPowerup.platano;
            Engine.RunSeconds(9.5f);
            Assert.True(ia.configKart.piloto.miAnimator.GetBool("LanzarAdelante"));
            ia.configKart.piloto.animacionesPiloto.MomentoDeLanzamiento();
            Assert.Equal(Powerup.TipoPowerup.ninguno, ia.powerupIAActualMano);
            Engine.RunFrames(3);
            var ataque = Object.FindObjectOfType<ColliderAtaquePowerup>();
            Assert.NotNull(ataque);
            Assert.Equal(Powerup.TipoPowerup.platano, ataque.tipo);
            Assert.Same(ia.transform, ataque.tLanzador);
            var platano = ataque.transform.root.GetComponent<Rigidbody>();
            Assert.True(platano.velocity.z > 10f);
            Assert.Equal(0f, platano.velocity.x, 2);
        }
    }
}
