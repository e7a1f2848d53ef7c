using IRDS.AI;
using IRDS.Game;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J33: the pause screen: pausing stops the race, continue resumes it, restart reloads it, quit goes back to the menu.
    public class J33_PausaTests : PruebaCarrera
    {
        static Transform Ruta(Transform t, string ruta)
        {
            foreach (var n in ruta.Split('/')) t = t.Find(n) ?? Hijo(t, n).transform;
            return t;
        }

        // The player's kart with what its prefab holds beyond the race builder: its visual effects, the pilot prefab's head and hand LimbIK components, animator,
        // animations and remote hands; the steering wheel under the body rotator with the wheel model and the hands gripping it; the mirrors
        // (which the kart finds itself) with their camera group, and the arcade cabinet's mirrors.
        IRDSCarControllerAI KartJugador()
        {
            var p = Resources.Load<Piloto>("pivotPiloto_v3");
            if (!p.limbCabeza)
            {
                p.limbCabeza = Hijo(p.transform, "Cabeza").AddComponent<RootMotion.FinalIK.LimbIK>();
                p.limbManoDcha = Hijo(p.transform, "ManoDcha").AddComponent<RootMotion.FinalIK.LimbIK>();
                p.limbManoIzda = Hijo(p.transform, "ManoIzda").AddComponent<RootMotion.FinalIK.LimbIK>();
                PartesPiloto(p);
                Engine.FillPlaceholders(p);
            }
            var kart = Kart("jugador", 5, true);
            var cfg = kart.GetComponent<ConfiguracionKart>();
            cfg.efectosVisuales = kart.gameObject.AddComponent<EVP.VehicleVisualEffects>();
            cfg.tVolante.SetParent(kart.transform.Find("RotadorParaAnimacionesCarroceria"), false);
            var manos = Ruta(kart.cochePhoton.tVolanteQueIndicaConfigKart, "VolanteHyperLowPoly/Manos");
            foreach (var m in new[] { "ManoDcha", "ManoIzda" }) for (int i = 0; i < 2; i++) Ruta(manos, m + "/malla" + i).gameObject.AddComponent<MeshRenderer>();
            Ruta(kart.transform, "RotadorParaAnimacionesCarroceria/Retrovisores/low/camara").gameObject.AddComponent<Camera>();
            cfg.rendererRetrovisorDerecho = cfg.rendererRetrovisorIzquierdo = null;
            foreach (var r in new[] { "RetrovisorDerecho", "RetrovisorIzquierdo" }) Ruta(cfg.meshes, "LOD0/" + r).gameObject.AddComponent<MeshRenderer>();
            return kart;
        }

        // A race under way with the pause screen, for a player who has done the tutorial.
        internal ManagerPantallaPause CarreraConPausa()
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            IRDSStatistics.SetCurrentCar(KartJugador());
            Television();
            var pausa = PantallaPausa();
            var recreativa = gm.scriptVolanteDiosParaReferenciasRecreativa.posicionCoche;
            if (recreativa) foreach (var r in new[] { "RetrovisorDerecho", "RetrovisorIzquierdo" }) Ruta(recreativa, "coche/Offset/Carroceria/" + r).gameObject.AddComponent<MeshRenderer>();
            // the race set-up hands the player's wheel (its god wheel with the hand helpers) to the hands
            foreach (var n in new[] { "pivot/Volante/helper-manoIzda", "pivot/Volante/helper-manoDcha", "pivot/volanteReferencia" }) Ruta(gm.tVolante, n);
            typeof(GameManager).GetMethod("ColocarOrejasYActualizarReferenciasVolante", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(gm, null);
            Engine.RunFrames(2);
            gm.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
            return pausa;
        }

        [Fact]
        public void Pausa_para_la_carrera_continuar_la_reanuda_y_salir_vuelve_al_menu()
        {
            var pausa = CarreraConPausa();
            pausa.ActivarPause();
            Engine.RunSeconds(0.5f);
            Assert.Equal(GameManager.estadosDelJuego.EnPause, gm.estadoActualDelJuego);
            Assert.Equal(0, Time.timeScale);
            Assert.True(pausa.pausado);
            pausa.AccionBoton((int)ManagerPantallaPause.BotonesPausa.continuar);
            Assert.Equal(GameManager.estadosDelJuego.EnCarrera, gm.estadoActualDelJuego);
            Assert.Equal(1, Time.timeScale);
            Assert.False(pausa.pausado);
            pausa.ActivarPause();
            Engine.RunSeconds(0.5f);
            pausa.AccionBoton((int)ManagerPantallaPause.BotonesPausa.salir);
            Engine.RunSeconds(3f);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void Reiniciar_en_pausa_recarga_la_carrera_desde_el_inicio_con_el_tiempo_en_marcha()
        {
            var pausa = CarreraConPausa();
            pausa.ActivarPause();
            Engine.RunSeconds(0.5f);
            pausa.AccionBoton((int)ManagerPantallaPause.BotonesPausa.reiniciarCarrera);
            Engine.RunSeconds(3f);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
            Assert.Equal(1, Time.timeScale);
            Assert.True(gm == null);
        }

        [Fact]
        public void La_pausa_muestra_las_misiones_del_jugador_con_su_numero()
        {
            J34_FinCarreraTests.FilasOnline(gm.indicadores);
            var pausa = CarreraConPausa();
            Assert.Equal("Finish in position 3 or better", pausa.textoMisionFacil.text);
            Assert.Equal("Finish without leaving the track", pausa.textoMisionDificil.text);
        }
    }
}
