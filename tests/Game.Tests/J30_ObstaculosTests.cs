using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J30: the player's kart against obstacles that are not karts, and the body damage a hit leaves.
    public class J30_ObstaculosTests : PruebaKarts
    {
        // The player's kart at the start of a straight that turns right (the race's racing line), registered in the race's data.
        ColisionesCoche Jugador()
        {
            var jugador = PiezasCarrera.Kart("jugador", Vector3.zero, true);
            int id = jugador.GetComponent<PhotonView>().viewID;
            PartidaSync.instance.datosCoches[id] = new PartidaSync.DatosOnlineKart(1, 1, PhotonNetwork.player.ID, 0, id, 0, 0, 0);
            gm.waypointsTotales = new Transform[20];
            for (int i = 0; i < 20; i++) { gm.waypointsTotales[i] = new GameObject("wp" + i).transform; gm.waypointsTotales[i].position = new Vector3(i * 3, 0, 6); }
            Engine.RunFrames(2);
            return jugador;
        }

        static GameObject Muro(string nombre, float z)
        {
            var muro = new GameObject(nombre);
            muro.AddComponent<BoxCollider>().size = new Vector3(10, 4, 1);
            muro.transform.position = new Vector3(0, 1, z);
            return muro;
        }

        [Fact]
        public void Chocar_contra_un_muro_endereza_el_kart_hacia_la_pista_y_cuenta_el_choque()
        {
            var jugador = Jugador();
            Muro("muro", 8);
            jugador.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 12);
            Engine.RunSeconds(0.45f);
            Assert.True(jugador.m_cochePhoton.sufriendoRecolocarPorGolpe);
            Engine.RunSeconds(0.3f);
            Assert.False(jugador.m_cochePhoton.sufriendoRecolocarPorGolpe);
            Assert.Equal(Vector3.zero, jugador.m_cochePhoton.forwardAPuntoRecolocarTrasGolpe);
            // turned toward the racing line (to +x), as far as the hit's strength carries it: 12/4.2 per second until 0.6 of the way
            Assert.InRange(jugador.transform.eulerAngles.y, 50f, 60f);
            Assert.True(gm.misionChoqueConObstaculo);
            Assert.False(gm.sinChocarEnVuelta);
        }

        [Fact]
        public void Tras_rozar_un_muro_muy_despacio_el_siguiente_choque_fuerte_tambien_endereza_el_kart()
        {
            var jugador = Jugador();
            Muro("muro de atras", -2.7f);
            var rb = jugador.GetComponent<Rigidbody>();
            rb.velocity = new Vector3(0, 0, -0.8f);
            Engine.RunSeconds(0.5f);
            Muro("muro", 8);
            rb.velocity = new Vector3(0, 0, 12);
            Engine.RunSeconds(0.9f);
            Assert.InRange(jugador.transform.eulerAngles.y, 50f, 60f);
        }

        [Fact]
        public void Un_obstaculo_de_la_capa_obstacle_cuenta_el_choque_sin_enderezar_y_en_la_salida_no_hay_choques()
        {
            var jugador = Jugador();
            Muro("cono", 8).layer = LayerMask.NameToLayer("obstacle");
            jugador.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 12);
            Engine.RunSeconds(0.8f);
            Assert.True(gm.misionChoqueConObstaculo);
            Assert.Equal(0f, jugador.transform.eulerAngles.y, 3);

            gm.misionChoqueConObstaculo = false;
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.IniciandoCarrera;
            var otro = PiezasCarrera.Kart("otro", new Vector3(20, 0, 0), true);
            Engine.RunFrames(2);
            Muro("muro", 8).transform.position = new Vector3(20, 1, 8);
            otro.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 12);
            Engine.RunSeconds(0.8f);
            Assert.False(gm.misionChoqueConObstaculo);
            Assert.Equal(0f, otro.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void IRDSCarDamage_abolla_la_carroceria_donde_golpea_y_la_repara()
        {
            var coche = new GameObject("coche");
            coche.SetActive(false);
            var rb = coche.AddComponent<Rigidbody>(); rb.useGravity = false;
            coche.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
            var carroceria = new GameObject("carroceria");
            carroceria.transform.SetParent(coche.transform, false);
            var malla = new Mesh { vertices = new[] { new Vector3(0, 0, 2), new Vector3(0, 0, -2) } };
            carroceria.AddComponent<MeshFilter>().sharedMesh = malla;
            var danno = coche.AddComponent<IRDSCarDamage>();
            danno.optionalTransformList = new Transform[0];
            coche.SetActive(true);
            Muro("muro", 5);
            Engine.RunFrames(1);
            rb.velocity = new Vector3(0, 0, 10);
            Engine.RunSeconds(0.3f);
            var v = carroceria.GetComponent<MeshFilter>().mesh.vertices;
            Assert.True(danno.totalDamage > 0.5f);
            Assert.InRange(v[0].z, 0.9f, 1.2f); // the front dented by its maximum, back toward the car
            Assert.Equal(new Vector3(0, 0, -2), v[1]);
            danno.repair = true;
            Engine.RunSeconds(3f);
            Assert.False(danno.repair);
            Assert.Equal(0f, danno.totalDamage);
            Assert.Equal(new Vector3(0, 0, 2), carroceria.GetComponent<MeshFilter>().mesh.vertices[0]);
        }
    }
}
