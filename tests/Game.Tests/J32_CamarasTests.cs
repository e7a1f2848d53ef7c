using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J32: cameras: rear view without VR and the chase camera.
    public class J32_CamarasTests : PruebaAjustesCarrera
    {
        [Fact]
        public void Mirar_atras_enciende_la_camara_trasera_y_apaga_la_de_persecucion_hasta_soltar()
        {
            var gm = PiezasCarrera.Juego();
            gm.tipoCamara = GameManager.TipoCamara.recreativa;
            gm.camaraiRDS = Crear<Camera>("Main_Camera");
            var acciones = Crear<AccionesJugador>();
            var manager = Crear<CamaraManager>();
            manager.enabled = false;
            var trasera = PiezasCarrera.Apagado<CamaraTraseraNoVR>("CamaraVistaAtrasNoVRContenedor");
            new GameObject("CamaraVistaAtrasNoVR", typeof(Camera)).transform.SetParent(trasera.transform);
            trasera.camaraManager = manager;
            trasera.gameObject.SetActive(true);
            Engine.RunFrames(1);
            Assert.Same(trasera, manager.camaraTraseraNoVR);
            Assert.False(trasera.camara.gameObject.activeSelf);

            acciones.vistaTraseraNoVr = true;
            Engine.RunFrames(1);
            Assert.True(trasera.camara.enabled && trasera.camara.gameObject.activeSelf);
            Assert.False(gm.camaraiRDS.enabled);
            Assert.True(trasera.camara.GetComponent<VolumetricFogAndMist.VolumetricFog>().enabled);

            acciones.vistaTraseraNoVr = false;
            Engine.RunFrames(1);
            Assert.False(trasera.camara.gameObject.activeSelf);
            Assert.True(gm.camaraiRDS.enabled);
        }

        [Fact]
        public void La_camara_de_persecucion_se_queda_detras_del_kart_a_su_distancia_mirandolo()
        {
            var kart = Crear<Rigidbody>("kart");
            kart.useGravity = false;
            kart.transform.position = new Vector3(10, 0, 0);
            var camara = Crear<CamaraiRDSLite>("camara");
            camara.target = kart.transform;
            camara.targetRigidbody = kart;
            camara.distance = 6;
            camara.height = 2;
            camara.currentDampingSpeedMultiplier = 1;
            camara.overrideCollisionCorrection = true;
            for (int i = 0; i < 100; i++) Engine.RunFrames(1);
            Assert.Equal(new Vector3(10, 0, -6).x, camara.transform.position.x, 2);
            Assert.Equal(-6f, camara.transform.position.z, 2);
            Assert.Equal(2f, camara.transform.position.y, 1);
            Assert.True(Vector3.Angle(camara.transform.forward, kart.transform.position - camara.transform.position) < 1f);

            kart.velocity = new Vector3(0, 0, 10);
            Engine.RunSeconds(1);
            Assert.Equal(kart.transform.position.z - 6f, camara.transform.position.z, 1);
        }
    }
}
