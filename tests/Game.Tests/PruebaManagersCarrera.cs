using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    // The race's persistent managers as the first scene holds them, and the race's static state put back after each test.
    public abstract class PruebaManagersCarrera : PruebaMotor, IDisposable
    {
        public new void Dispose()
        {
            base.Dispose();
            PhotonNetwork.offlineMode = false;
            Time.timeScale = 1;
            // The race's static state: who listens to the game state, whether the race may run and the followed car.
            typeof(GameManager).GetField("OnCambioDeEstado", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
            IRDS.Game.IRDSStatistics.SetCanRace(false);
            IRDS.Game.IRDSStatistics.SetCurrentCar(null);
        }

        // The persistent managers of the first scene (what the start creates), run until they are up.
        protected static void Managers(params string[] extra)
        {
            var juego = typeof(WaitsForCorutines).Assembly;
            foreach (var n in new[] { "ManagerCalidad", "LoadingCamera", "Progreso.DataController", "ManagerSonidos", "AssetsBundlesManager", "Progreso.PlayerProgreso" })
                Engine.CreateSceneObject(n, juego.GetType(n));
            foreach (var n in extra) Engine.CreateSceneObject(n, juego.GetType(n));
            Engine.RunFrames(2);
            var mezclador = Leer<UnityEngine.Audio.AudioMixer>(ManagerSonidos.instance, "audioMixer");
            if (mezclador) Engine.AddMixerGroups(mezclador, "FX", "Musica", "Locucion");
        }

        // A scene object whose references the test sets first; the rest filled as a scene would, then Awake/OnEnable.
        protected static T EnEscena<T>(Action<T> poner = null, Transform padre = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            if (padre) go.transform.SetParent(padre);
            var c = go.AddComponent<T>();
            poner?.Invoke(c);
            Engine.FillPlaceholders(c);
            go.SetActive(true);
            return c;
        }

        // The quick-race screen of the menu with the car selector, its platforms and cursor buttons a menu scene holds.
        protected static FichaCircuito Ficha(int numero, string escena)
        {
            var f = ScriptableObject.CreateInstance<FichaCircuito>();
            f.numeroDeEscenaEnProyecto = numero; f.nombreDeMiEscena = escena; f.nombreCircuito = "#" + escena;
            return f;
        }

        protected static BotonUICursores Boton(string nombre)
            => new GameObject(nombre, typeof(RectTransform), typeof(Image), typeof(DummyAnimacionBoton)).AddComponent<BotonUICursores>();

        protected static UIManager MenuUI()
        {
            Managers("GameManager", "InputManager", "AccionesJugador", "ManagerMenu");
            var padre = new GameObject("Plataformas").transform;
            foreach (var c in new[] { Coches.Lambito, Coches.Bugatti })
            {
                var pl = new GameObject(c.ToString()); pl.SetActive(false); pl.transform.SetParent(padre);
                pl.AddComponent<PlataformaMenu>().tipoDeCoche = c; pl.SetActive(true);
            }
            var camara = new GameObject("Camara", typeof(Camera));
            var jugador = Resources.Load<GameObject>(Config.plataforma == GameManager.PlataformaJuego.Oculus ? "PlayerOpenVR" : "PlayerSteam");
            new GameObject("Camera (eye)", typeof(Camera), typeof(VolumetricFogAndMist.VolumetricFog)).transform.SetParent(jugador.transform);
            var volante = EnEscena<VolanteDios>(v => EnEscena<PilotoEnRecreativa>(null, v.transform));
            var selector = EnEscena<JugadorEscogerCoche>(s => { s.camaraGO = camara; s.plataformaPadre = padre; s.volanteDios = volante; });
            return EnEscena<UIManager>(u =>
            {
                u.selectorCoche = selector;
                var cursores = u.gameObject.AddComponent<ControladorUICursores>();
                cursores.botonAcual = Boton("Actual");
                Engine.FillPlaceholders(cursores);
            });
        }

        protected static ManagerPantallaCarreraRapida PantallaCarreraRapida()
        {
            var ui = MenuUI();
            var go = new GameObject("CarreraRapida");
            go.SetActive(false);
            go.transform.SetParent(ui.transform);
            var p = go.AddComponent<ManagerPantallaCarreraRapida>();
            p.circuitos = new[] { Ficha(2, "05_Catalunya_MD"), Ficha(4, "01_Melbourne_MD"), Ficha(7, "06_Monaco_OK") };
            p.mascaraPowerUps = new Toggle[9];
            for (int i = 0; i < 9; i++) p.mascaraPowerUps[i] = new GameObject("pw" + i).AddComponent<Toggle>();
            p.botonRace = Boton("Race"); p.botonOpciones = Boton("Opciones"); p.botonEscogerCoche = Boton("EscogerCoche");
            p.controladorcursores = ui.controladorCursores;
            Engine.FillPlaceholders(p);
            p.managerUI = ui;
            go.SetActive(true);
            Engine.RunFrames(2);
            return p;
        }

    }
}
