using StandIn;
using UnityEngine;
using VolumetricFogAndMist;
using Xunit;

namespace Game.Tests
{
    // J38: fog and rain per level and camera.
    public class J38_NieblaLluviaTests : PruebaAjustesCarrera
    {
        [Fact]
        public void Niebla_pone_el_perfil_del_nivel_en_ambas_camaras_y_sigue_a_la_camara_activa()
        {
            Crear<ManagerCalidad>();
            var gm = PiezasCarrera.Juego();
            var player = PiezasCarrera.Apagado<PlayerSteamSimulado>();
            player.tCabeza = new GameObject("cabeza").transform;
            gm.playerGenerico = player;
            gm.camaraiRDS = Crear<Camera>("Main_Camera");
            var tv = PiezasCarrera.Apagado<TelevisionManager>();
            tv.luzSol = new GameObject("sol");
            tv.gameObject.SetActive(true);
            var niebla = Crear<ControladorNiebla>();
            niebla.profilesSegunNiveles = new[] { ScriptableObject.CreateInstance<VolumetricFogProfile>(), ScriptableObject.CreateInstance<VolumetricFogProfile>(), ScriptableObject.CreateInstance<VolumetricFogProfile>() };

            niebla.PonerNieblaSegunNivel("02_Circuito");
            var fogVR = player.tCabeza.GetComponent<VolumetricFog>();
            var fogIRDS = gm.camaraiRDS.GetComponent<VolumetricFog>();
            Assert.Same(niebla.profilesSegunNiveles[1], fogVR.profile);
            Assert.Same(niebla.profilesSegunNiveles[1], fogIRDS.profile);
            Assert.Same(tv.luzSol, fogVR.sun);
            Assert.NotNull(player.tCabeza.GetComponent<VolumetricFogPosT>());
            niebla.CambiarNieblaSegunCamara(true);
            Assert.True(fogIRDS.enabled);
            Assert.False(fogVR.enabled);
            niebla.CambiarNieblaSegunCamara(false);
            Assert.True(fogVR.enabled);
            Assert.False(fogIRDS.enabled);
        }

        [Fact]
        public void Niebla_con_calidad_baja_quita_la_niebla_de_las_camaras()
        {
            Crear<ManagerCalidad>().calidadActual = ManagerCalidad.Calidades.baja;
            ManagerCalidad.Instance.AplicarCalidad();
            var gm = PiezasCarrera.Juego();
            var player = PiezasCarrera.Apagado<PlayerSteamSimulado>();
            player.tCabeza = new GameObject("cabeza").transform;
            player.tCabeza.gameObject.AddComponent<VolumetricFog>();
            gm.playerGenerico = player;
            gm.camaraiRDS = Crear<Camera>("Main_Camera");
            gm.camaraiRDS.gameObject.AddComponent<VolumetricFog>();
            Crear<ControladorNiebla>().PonerNieblaSegunNivel("02_Circuito");
            Engine.RunFrames(1);
            Assert.Null(player.tCabeza.GetComponent<VolumetricFog>());
            Assert.Null(gm.camaraiRDS.GetComponent<VolumetricFog>());
        }

        [Fact]
        public void Lluvia_hace_rayos_que_iluminan_y_vuelven_a_la_luz_inicial()
        {
            Random.InitState(3);
            Crear<ManagerCalidad>();
            PiezasCarrera.Juego().estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            Crear<ManagerSonidos>();
            var sol = Crear<Light>("sol");
            sol.intensity = 1f;
            RenderSettings.sun = sol;
            var cielo = new Material(Shader.Find("Skybox/Procedural"));
            cielo.SetFloat("_Exposure", 1f);
            RenderSettings.skybox = cielo;
            var lluvia = PiezasCarrera.Apagado<ControladorLluvia>("lluvia");
            lluvia.gameObject.AddComponent<ParticleSystem>();
            lluvia.gameObject.AddComponent<AudioSource>();
            lluvia.clipsLuvia = new[] { AudioClip.Create("lluvia", 100, 1, 100, false) };
            new GameObject("rayo").AddComponent<ParticleSystem>().transform.SetParent(lluvia.transform);
            lluvia.gameObject.SetActive(true);

            Engine.RunFrames(2);
            Assert.True(lluvia.GetComponent<AudioSource>().isPlaying);
            Assert.InRange(sol.intensity, 2f, 4f);
            Assert.InRange(cielo.GetFloat("_Exposure"), 1f, 2f);
            Engine.RunFrames(20);
            Assert.Equal(1f, sol.intensity, 4);
            Assert.Equal(1f, cielo.GetFloat("_Exposure"), 4);
        }
    }
}
