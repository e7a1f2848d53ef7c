using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J37: a rival's driver in an online race follows its kart, takes its size and shows the power-up it holds, as the network says.
    public class J37_PilotoRivalTests : PruebaCarrera
    {
        [Fact]
        public void El_piloto_de_un_rival_sigue_a_su_kart_con_su_tamanno_y_su_powerup_en_la_mano()
        {
            PhotonNetwork.offlineMode = false;
            PhotonNetwork.ConnectUsingSettings("1.9_1");
            PhotonNetwork.CreateRoom("sala");
            var otro = PhotonRoom.Join("Otro");
            PantallaPausa(); // the circuit scene, with the "powerups" props prefab the hands take
            // what the GameManager prefab holds beyond the race tests': the AI hand's power-up offsets and a helmet per team
            foreach (var f in typeof(GameManager).GetFields())
                if (f.Name.StartsWith("tOffsetManoDchaIA")) f.SetValue(gm, new GameObject(f.Name).transform);
            var casco = new GameObject("Casco");
            Hijo(casco.transform, "calidad1");
            gm.gestorMejoras.equipos = System.Array.ConvertAll((Equipos[])System.Enum.GetValues(typeof(Equipos)), e => new Equipo { tipoEquipo = e, PrefabCasco = casco });
            var kart = PiezasCarrera.Apagado<CochePhoton>("kart rival").gameObject.AddComponent<PhotonView>();
            kart.viewID = otro.ID * PhotonNetwork.MAX_VIEW_IDS + 1;
            kart.transform.SetPositionAndRotation(new Vector3(10, 0, 5), Quaternion.Euler(0, 90, 0));
            PartidaSync.instance.cochesEnPista.Add(kart);
            PartidaSync.instance.datosCoches[kart.viewID] = new PartidaSync.DatosOnlineKart(2, 1, otro.ID, 0, kart.viewID, 0, 1, 0);

            // the rival's driver as its prefab holds it (an AI driver: no head IK), with the hand that shows its power-up
            var go = new GameObject("pivotPiloto_IA");
            go.SetActive(false);
            go.AddComponent<PhotonView>().viewID = otro.ID * PhotonNetwork.MAX_VIEW_IDS + 2;
            Hijo(go.transform, "MeshCuerpo");
            var p = go.AddComponent<Piloto>();
            p.huesoCabeza = Hijo(go.transform, "cabeza").transform;
            p.rendererDeManoQueAgarraPowerUpDerecha = Hijo(go.transform, "manoPwD").AddComponent<MeshRenderer>();
            p.rendererDeManoQueAgarraPowerUpIzquierda = Hijo(go.transform, "manoPwI").AddComponent<MeshRenderer>();
            var mano = Hijo(go.transform, "manoOnline").AddComponent<ManoOnline>();
            mano.piloto = p;
            p.manoQueRepresentaPowerupAgarradoDcha = mano;
            go.SetActive(true);

            // what the rival's client sends: its kart and pose, then that it is mini and holds a chicken in its right hand
            p.idPhotonVIewCocheAsociadoSegunRed = kart.viewID;
            Poner(p, "posicionPilotoCorrecta", new Vector3(0, 0.5f, 0));
            Poner(p, "rotacionPilotoCorrecta", Quaternion.Euler(0, 30, 0));
            Engine.RunSeconds(0.5f);
            p.estadoPilotoSegunRed = Piloto.EstadoPiloto.mini;
            Poner(p, "powerupActualManoSegunRed", Powerup.TipoPowerup.gallina);
            Poner(p, "manoQueAgarraPowerupSegunRed", MovimientoManos.ManoQueAgarraPowerup.derecha);
            Engine.RunFrames(2);
            Assert.Same(p, kart.GetComponent<CochePhoton>().piloto);
            Assert.Equal(new Vector3(10, 0.5f, 5), p.transform.position);
            Assert.Equal(1.158f * 0.5f, p.transform.localScale.x, 4);
            Assert.Equal(1, p.huesoCabeza.childCount); // its team's helmet
            Assert.True(mano.tGallina.gameObject.activeSelf);
            Assert.False(mano.tLata.gameObject.activeSelf);

            kart.transform.position = new Vector3(20, 0, 5);
            p.estadoPilotoSegunRed = Piloto.EstadoPiloto.maxi;
            Poner(p, "powerupActualManoSegunRed", Powerup.TipoPowerup.ninguno);
            Engine.RunSeconds(1.2f);
            Assert.Equal(new Vector3(20, 0.5f, 5), p.transform.position);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 120, 0), p.transform.rotation) < 0.1f);
            Assert.Equal(1.158f * 2f, p.transform.localScale.x, 4);
            Assert.False(mano.tGallina.gameObject.activeSelf);
        }
    }
}
