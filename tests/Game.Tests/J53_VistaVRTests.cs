using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J53: recentring moves the view to the rest pose; taking the headset off pauses the race.
    public class J53_VistaVRTests : PruebaPlataforma
    {
        static PlayerOpenVR JugadorVR()
        {
            Config.juegoSinVR = false;
            var go = new GameObject("OVRCameraRig");
            go.SetActive(false);
            var p = go.AddComponent<PlayerOpenVR>();
            p.vignette = new GameObject("Vignette");
            go.SetActive(true);
            return p;
        }

        // The input-choice scene's sofa (its own start-up left out) with the rig and the rest pose of the head.
        static Transform Sofa(out Transform cabeza)
        {
            var sofa = new GameObject("Sofa").AddComponent<ControladorSofaPc>();
            sofa.enabled = false;
            var rig = new GameObject("Rig").transform;
            cabeza = new GameObject("Camera (head)").transform;
            cabeza.SetParent(rig);
            cabeza.localPosition = new Vector3(0.3f, 1.7f, -0.2f);
            sofa.camera = cabeza;
            sofa.posCabeza = new GameObject("PosCabeza").transform;
            sofa.posCabeza.position = new Vector3(2f, 1.2f, 5f);
            return sofa.posCabeza;
        }

        [Fact]
        public void Al_ponerse_el_casco_la_vista_vuelve_a_la_pose_de_reposo()
        {
            JugadorVR();
            var reposo = Sofa(out var cabeza);
            Engine.RunFrames(1);
            Lanzar(null, typeof(OVRManager), "HMDMounted");
            Assert.Equal(reposo.position, cabeza.position);

            cabeza.localPosition += new Vector3(1f, 0f, 1f);
            Lanzar(OVRManager.display, typeof(OVRDisplay), "RecenteredPose");
            Assert.NotEqual(reposo.position, cabeza.position);
            Engine.RunFrames(2);
            Assert.Equal(reposo.position, cabeza.position);
        }

        [Fact]
        public void Quitarse_el_casco_en_carrera_pide_la_pausa_y_en_pausa_no()
        {
            var a = Crear<AccionesJugador>();
            var gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            JugadorVR();
            Engine.RunFrames(1);
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Lanzar(null, typeof(OVRManager), "VrFocusLost");
            Assert.True(a.pausaPorQuitarseLasGafas);
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnPause;
            Lanzar(null, typeof(OVRManager), "VrFocusLost");
            Assert.False(a.pausaPorQuitarseLasGafas);
            Lanzar(null, typeof(OVRManager), "HMDMounted");
            Assert.True(a.recolocarCabezaAlPonerseLasGafas);
        }

        [Fact]
        public void El_overlay_de_Stove_para_el_tiempo_y_lo_devuelve()
        {
            Crear<Qualavan>();
            Engine.RunFrames(1);
            Assert.Equal("TouringKarts", StoveVRSDK.instance.AppId);
            StoveVRSDK.instance.OverlayBeforeShow();
            Assert.Equal(0f, Time.timeScale);
            StoveVRSDK.instance.OverlayAfterHide();
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
