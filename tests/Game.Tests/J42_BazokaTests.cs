using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J42: the bazooka picks its target, the missile homes in on it and its explosion hits it.
    public class J42_BazokaTests : PruebaImpactos
    {
        // The "Misil" prefab as the project holds it: the homing missile with its attack trigger and its explosion inside.
        internal static AimMisiles PrefabMisil()
        {
            var misil = Resources.Load<AimMisiles>("Misil");
            if (misil.explosion != null) return misil;
            misil.m_colliderAtaquePowerup = misil.gameObject.AddComponent<ColliderAtaquePowerup>();
            var trigger = misil.gameObject.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            var ex = PiezasPowerups.Explosion();
            ex.SetActive(false);
            ex.transform.SetParent(misil.transform, false);
            misil.explosion = ex;
            return misil;
        }

        [Fact]
        public void Bazoka_de_la_IA_dispara_al_coche_elegido_y_el_misil_lo_alcanza()
        {
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            PrefabMisil();
            var lanzador = PiezasPowerups.Kart("lanzador", Vector3.zero);
            var objetivo = PiezasPowerups.Kart("objetivo", new Vector3(0, 0, 30));
            PartidaSync.instance.cochesEnPista.Add(lanzador.GetComponent<PhotonView>());
            PartidaSync.instance.cochesEnPista.Add(objetivo.GetComponent<PhotonView>());
            var go = new GameObject("bazoka");
            go.SetActive(false);
            go.transform.SetParent(lanzador.transform, false);
            var bazoka = go.AddComponent<Bazoka>();
            bazoka.colisionesCoche = lanzador;
            bazoka.misilPos = new GameObject("boca").transform;
            bazoka.misilPos.SetParent(go.transform, false);
            bazoka.misilPos.localPosition = new Vector3(0, 2, 2);
            bazoka.cocheTarget = new[] { objetivo.gameObject };
            Engine.FillPlaceholders(bazoka);
            go.SetActive(true);
            Engine.RunSeconds(0.5f);
            bazoka.DispararIA();
            Engine.RunFrames(3);
            var misil = Object.FindObjectOfType<AimMisiles>();
            Assert.NotNull(misil);
            Assert.Same(objetivo.transform, misil.target);
            Assert.False(objetivo.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(1f);
            Assert.True(misil == null);
            Assert.True(objetivo.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(lanzador.m_cochePhoton.sufriendoExplosionBomba);
        }
    }
}
