using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J52: the mobile canvas, ControladorMobile with its own start-up, drives PlayerIos every frame: gas, drift, respawn, swipe to throw.
    public class J52_ControladorMobileTests : PruebaOnline
    {
        GameManager gm;
        ControladorMobile cm;

        static Transform Ruta(Transform raiz, string ruta)
        {
            var t = raiz;
            foreach (var n in ruta.Split('/'))
            {
                var h = t.Find(n);
                if (h == null) { h = new GameObject(n, typeof(RectTransform)).transform; h.SetParent(t, false); }
                t = h;
            }
            return t;
        }

        static GameObject Hijos(string nombre, int n)
        {
            var go = new GameObject(nombre, typeof(RectTransform));
            for (int i = 0; i < n; i++) Ruta(go.transform, "h" + i).gameObject.AddComponent<Image>();
            return go;
        }

        // The race's mobile canvas prefab (buttons found by path, panels by reference), the race state and the player's kart, then the iOS player.
        void Escena()
        {
            Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad));
            Engine.CreateSceneObject("DataController", typeof(Progreso.DataController));
            Engine.CreateSceneObject("PlayerProgreso", typeof(Progreso.PlayerProgreso));
            var hud = new GameObject("CanvasNoVR(Clone)"); // the race's flat-screen HUD
            hud.SetActive(false);
            Engine.FillPlaceholders(hud.AddComponent<Indicadores>());
            hud.GetComponent<Indicadores>().enabled = false;
            hud.SetActive(true);
            Engine.CreateSceneObject("InputManager", typeof(InputManager));
            var a = new GameObject("AccionesJugador").AddComponent<AccionesJugador>();
            gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            gm.estadoActualDelJuego = GameManager.estadosDelJuego.EnCarrera;
            gm.movimientoManos = new GameObject("MovimientoManos").AddComponent<MovimientoManos>();
            gm.movimientoManos.enabled = false;
            gm.movimientoManos.camaraManager = new GameObject("CamaraManager").AddComponent<CamaraManager>();
            gm.movimientoManos.camaraManager.enabled = false;
            var tv = new GameObject("Television");
            tv.SetActive(false);
            var tele = tv.AddComponent<TelevisionManager>();
            tele.luzSol = new GameObject("Sol", typeof(Light));
            tele.enabled = false;
            Engine.FillPlaceholders(tele);
            tv.SetActive(true);
            var kart = new GameObject("Kart");
            kart.SetActive(false);
            gm.configKartJugador = kart.AddComponent<ConfiguracionKart>();
            gm.configKartJugador.m_VehicelCtl = kart.AddComponent<EVP.VehicleController>();
            Poner(gm.configKartJugador.m_VehicelCtl, "m_speed", 20f);
            gm.controladorIndicadorFusiones.imgsPowerups = new Sprite[System.Enum.GetValues(typeof(Powerup.TipoPowerup)).Length];

            var canvas = new GameObject("CanvasIOs", typeof(RectTransform));
            canvas.SetActive(false);
            var r = canvas.transform;
            foreach (var n in new[] { "Juego/BotonPausa", "Juego/BotonRespawn", "Pausa", "BotonFin" }) Ruta(r, n);
            foreach (var n in new[] { "Juego/BotonesGiro/GirarIzquierda/GirarIzquierdaImgConFoco", "Juego/BotonesGiro/GirarDerecha/GirarDerechaImgConFoco",
                "Juego/BotonesAccelerar/Accelerar/AcelerarImgConFoco", "Juego/BotonesAccelerar/Frenar/FrenarImgConFoco", "Juego/BotonesTanke/GirarDerecha/GirarDerechaImgConFoco",
                "Juego/BotonesTanke/GirarIzquierda/GirarIzquierdaImgConFoco", "Juego/BotonSalidaPerfecta/Accelerar/AcelerarImgConFoco",
                "Juego/BotonesPowerUp/BotonPowerUpCenter/BotonLanzarImg", "Juego/BotonesPowerUp/BotonPowerUpLeft/BotonLanzarImg" })
                Ruta(r, n).gameObject.AddComponent<Image>();
            foreach (var n in new[] { "Juego/BotonesAccelerar/Derrape", "Juego/BotonesAutomaticos/DerrapeAutomatico", "Juego/BotonesTanke/BotonClaxon" }) Ruta(r, n);
            for (int i = 0; i < 4; i++) for (int k = 0; k < 4; k++) Ruta(r, "Pausa/PanelControl/PanelBotones/b" + i + "/h" + k);
            for (int i = 0; i < 2; i++) Ruta(r, "Pausa/PanelCamara/PanelBotones/b" + i).gameObject.AddComponent<Button>();
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<SwipeManager>();
            cm = canvas.AddComponent<ControladorMobile>();
            cm.bNoAutomaticos = Hijos("NoAutomaticos", 3);
            cm.imagenesAplhaPower = Hijos("AlphaPower", 2).GetComponentsInChildren<Image>();
            cm.imagenesAplhaPowerText = new[] { new GameObject("t0").AddComponent<Text>(), new GameObject("t1").AddComponent<Text>() };
            foreach (var n in new[] { "textoCamaraPrimera", "textoCamaraTercera" })
            {
                var panel = Hijos("PanelCamara_" + n, 4);
                var t = Ruta(panel.transform, "boton/" + n).gameObject.AddComponent<TMPro.TextMeshProUGUI>();
                Poner(cm, n, t);
            }
            Engine.FillPlaceholders(cm);
            Engine.FillPlaceholders(canvas.GetComponent<SwipeManager>());
            canvas.SetActive(true);

            var p = PruebaPlataforma.Jugador<PlayerIos>("PlayerIos");
            Engine.RunFrames(3);
        }

        [Fact]
        public void En_carrera_el_canvas_da_gas_solo_y_sus_botones_derrapan_y_recolocan()
        {
            Escena();
            var a = AccionesJugador.instance;
            Assert.NotNull(cm.playerIos);
            Assert.Equal(1f, a.gas);

            cm.BotonDerrape(true);
            Assert.True(a.frenoDeMano);
            cm.BotonDerrape(false);
            Assert.False(a.frenoDeMano);

            cm.BotonRespawn();
            Engine.RunFrames(1);
            Assert.True(a.respawn);
            Engine.RunFrames(1);
            Assert.False(a.respawn);
        }

        [Fact]
        public void Despacio_el_boton_de_derrape_no_derrapa()
        {
            Escena();
            Poner(gm.configKartJugador.m_VehicelCtl, "m_speed", 5f);
            cm.BotonDerrape(true);
            Assert.False(AccionesJugador.instance.frenoDeMano);
        }

        [Fact]
        public void Deslizar_el_dedo_lanza_el_powerup_en_mano_en_esa_direccion()
        {
            Escena();
            var swipe = cm.GetComponent<SwipeManager>();
            var lanzado = Vector2.zero;
            swipe.onSwipeCompletado.AddListener(() => lanzado = AccionesJugador.instance.botonesLanzamiento.direccionStick);
            Deslizar();
            Assert.Equal(Vector2.zero, lanzado);

            gm.movimientoManos.PowerupActualEnMano = Powerup.TipoPowerup.gallina;
            Engine.RunFrames(1);
            Deslizar();
            Assert.Equal(swipe.direccion, lanzado);
            Assert.True(lanzado.y > 0f);
        }

        static void Deslizar()
        {
            Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = new Vector2(800, 100) });
            Engine.RunFrames(1);
            Engine.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = new Vector2(810, 100 + Screen.height * 0.5f) });
            Engine.RunFrames(1);
            Engine.SetTouches();
        }
    }
}
