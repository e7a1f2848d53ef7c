using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J32 (rest): switching the camera mode in a race, and the mirrors that follow it.
    public class J32_ModoCamaraTests : PruebaMotor
    {
        // The race of J33_PausaTests (the player's first-person kart with pilot IK, hands, wheel, mirrors and the camera manager), with the helper for
        // the alternative cameras that the race set-up creates, and without the player's VR rig input: its controllers are not in that rig, so its Start
        // stops and its Update would overwrite the player's actions every frame.
        static GameManager Carrera(J33_PausaTests carrera)
        {
            carrera.CarreraConPausa();
            var gm = GameManager.instance;
            gm.tHelperPosicionAlternativaCamara = new GameObject("helperPosicionAlternativaCamara").transform;
            gm.playerGenerico.enabled = false;
            Engine.RunSeconds(1);
            return gm;
        }

        static void CambiarVista()
        {
            AccionesJugador.instance.cambiarVistaUp = true;
            Engine.RunFrames(1);
            AccionesJugador.instance.cambiarVistaUp = false;
        }

        [Fact]
        public void Cambiar_vista_pasa_de_primera_persona_a_camara_3d_y_a_recreativa_y_guarda_tipoCamara()
        {
            using var carrera = new J33_PausaTests();
            var gm = Carrera(carrera);
            Assert.Equal(GameManager.TipoCamara.primeraPersona, gm.tipoCamara);
            Assert.False(gm.camaraiRDS.enabled);
            Assert.Same(gm.tJugador, gm.movimientoManos.transform.parent);
            var kart = gm.configKartJugador; // good quality: mirrors with their cameras and the mirror texture
            Assert.True(kart.transform.Find("RotadorParaAnimacionesCarroceria/Retrovisores").gameObject.activeSelf);
            Assert.Same(gm.mRetrovisorDchoLow, kart.rendererRetrovisorDerecho.sharedMaterial);

            CambiarVista();
            Assert.Equal(GameManager.TipoCamara.camara3d, gm.tipoCamara);
            Assert.Equal(1, PersistentDataManager.GetInt("tipoCamara"));
            Assert.False(gm.camaraiRDS.enabled);
            Assert.Same(gm.camaraiRDS.transform, gm.movimientoManos.transform.parent);
            CambiarVista(); // within the half-second cooldown: no change
            Assert.Equal(GameManager.TipoCamara.camara3d, gm.tipoCamara);

            Engine.RunSeconds(0.6f);
            CambiarVista();
            Assert.Equal(GameManager.TipoCamara.recreativa, gm.tipoCamara);
            Assert.Equal(2, PersistentDataManager.GetInt("tipoCamara"));
            Assert.True(gm.camaraiRDS.enabled);
        }

        [Fact]
        public void Con_calidad_baja_el_kart_del_jugador_lleva_retrovisores_simples_sin_camaras()
        {
            using var carrera = new J33_PausaTests();
            ManagerCalidad.Instance.calidadActual = ManagerCalidad.Calidades.baja;
            ManagerCalidad.Instance.AplicarCalidad();
            var gm = Carrera(carrera);
            var kart = gm.configKartJugador;
            Assert.False(kart.transform.Find("RotadorParaAnimacionesCarroceria/Retrovisores").gameObject.activeSelf);
            Assert.Same(gm.mRetrovisorSimple, kart.rendererRetrovisorDerecho.sharedMaterial);
            Assert.Same(gm.mRetrovisorSimple, kart.rendererRetrovisorIzquierdo.sharedMaterial);
        }
    }

    // J32 (rest): the kart's mirror cameras (RotacionRetrovisoresSegunCabeza on the kart's "Retrovisores" group).
    public class J32_RetrovisoresTests : PruebaAjustesCarrera
    {
        [Fact]
        public void La_camara_de_los_retrovisores_se_enciende_tras_una_decima_con_su_distancia_de_dibujo()
        {
            PiezasCarrera.Juego();
            var retrovisores = new GameObject("Retrovisores");
            retrovisores.SetActive(false);
            var camara = new GameObject("Camera").AddComponent<Camera>();
            camara.transform.SetParent(new GameObject("low").transform);
            camara.transform.parent.SetParent(retrovisores.transform);
            retrovisores.AddComponent<RotacionRetrovisoresSegunCabeza>();
            retrovisores.SetActive(true);
            Engine.RunFrames(1);
            Assert.False(camara.enabled);
            Assert.Equal(60f, camara.farClipPlane);
            Engine.RunSeconds(0.12f);
            Assert.True(camara.enabled);
        }
    }

    // J32 (rest): the camera shake of a hit on a flat screen (CamaraManager.AplicarEfectoTemblorACamaraNoVR through GameManager.ForceFeedback).
    public class J32_TemblorTests : PruebaKarts
    {
        [Fact]
        public void Sin_VR_un_golpe_fuerte_hace_temblar_la_camara_de_persecucion_un_instante_y_otro_golpe_seguido_no()
        {
            Config.juegoSinVR = true;
            gm.inicializacionCircuitoOK = false; // the camera manager's own set-up waits; its frame work runs
            gm.tipoCamara = GameManager.TipoCamara.recreativa; // the flat screen's chase camera
            var kart = PiezasCarrera.Kart("kart", Vector3.zero);
            gm.configKartJugador = kart.GetComponent<ConfiguracionKart>();
            gm.miCochePhoton = kart.GetComponent<CochePhoton>();
            gm.camaraiRDS = Crear<Camera>("Main_Camera");
            gm.scriptCamaraiRDS = PiezasCarrera.Apagado<IRDS.Camara.IRDSCarCamera>();
            gm.tCabeza = new GameObject("Camera (eye)").transform;
            gm.playerGenerico = PiezasCarrera.Apagado<PlayerSteamVR>("[CameraRig]");
            InputManager.instance.forceController = Engine.CreateSceneObject("ForcesController", typeof(ForcesController)).GetComponent<ForcesController>();
            Progreso.PlayerProgreso.instance.rotacionCamaraConDriftActivado = true;
            gm.camaraManager.gameObject.SetActive(true);
            Engine.RunSeconds(1.1f); // a second without drifting

            gm.ForceFeedback(GameManager.ForceFeedbackCase.GolpeFuerte);
            Engine.RunFrames(1);
            Assert.True(gm.scriptCamaraiRDS.desactivarRotacion);
            Assert.InRange(Mathf.DeltaAngle(0, gm.camaraiRDS.transform.localEulerAngles.z), 1.5f, 2.3f); // 3 degrees at 80/s, times 0.75 in third person
            Engine.RunSeconds(0.1f);
            Assert.False(gm.scriptCamaraiRDS.desactivarRotacion);

            gm.ForceFeedback(GameManager.ForceFeedbackCase.GolpeLeve); // within a second of the last: no shake
            Engine.RunFrames(1);
            Assert.False(gm.scriptCamaraiRDS.desactivarRotacion);
        }
    }
}
