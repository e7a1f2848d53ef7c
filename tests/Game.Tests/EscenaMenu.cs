using System;
using System.Reflection;
using Progreso;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    // The persistent managers the menu scenes find when they open, created as the first scene leaves them.
    public static class EscenaMenu
    {
        public static T Objeto<T>(string nombre = null) where T : Component
            => Engine.CreateSceneObject(nombre ?? typeof(T).Name, typeof(T)).GetComponent<T>();

        public static void Persistentes()
        {
            Engine.AddMixerGroups(Objeto<GameManager>().audioMixer, "FX");
            Objeto<DataController>();
            Objeto<PlayerProgreso>();
            Objeto<AccionesJugador>();
            Objeto<ManagerSonidos>();
            Engine.RunFrames(2);
        }

        // A cursor-menu button as the scene holds it: its focus animation and the click event.
        public static BotonUICursores BotonCursor(string nombre, Transform padre = null)
        {
            var go = new GameObject(nombre);
            go.SetActive(false);
            if (padre) go.transform.SetParent(padre, false);
            Engine.FillPlaceholders(go.AddComponent<DummyAnimacionBoton>());
            Engine.FillPlaceholders(go.AddComponent<BotonUI>());
            go.AddComponent<BotonUICursores>();
            go.SetActive(true);
            return go.GetComponent<BotonUICursores>();
        }

        // The cursor menu (UIManager) with each of its screens as a child holding the button focused on opening it;
        // only the main menu is open.
        public static UIManager MenuCursores()
        {
            var go = new GameObject("UIManager");
            go.SetActive(false);
            var cursores = go.AddComponent<ControladorUICursores>();
            var ui = go.AddComponent<UIManager>();
            cursores.botonAcual = BotonCursor("BotonInicial", go.transform);
            cursores.managerUi = ui;
            foreach (var f in typeof(UIManager).GetFields())
            {
                if (f.FieldType != typeof(ManagerPantallaBase)) continue;
                var pantalla = new GameObject(f.Name);
                pantalla.SetActive(false);
                pantalla.transform.SetParent(go.transform, false);
                var m = f.Name == "pantallaTaller" ? pantalla.AddComponent<ManagerNuevaPantallaTaller>()
                    : f.Name == "pantallaConfig" ? pantalla.AddComponent<ManagerPantallaConfig>()
                    : f.Name == "pantallaProgresoOffline" ? pantalla.AddComponent<ManagerPantallaProgresoOffline>()
                    : f.Name == "pantallaRango" ? pantalla.AddComponent<ManagerPantallaRango>() : pantalla.AddComponent<ManagerPantallaBase>();
                m.managerUI = ui;
                Engine.FillPlaceholders(m);
                pantalla.AddComponent<PantallaUICursores>().botonAlAbrirPantalla = BotonCursor("Boton_" + f.Name, pantalla.transform);
                f.SetValue(ui, m);
            }
            Engine.FillPlaceholders(ui);
            Engine.FillPlaceholders(cursores);
            ui.pantallaMainMenu.gameObject.SetActive(true);
            go.SetActive(true);
            return ui;
        }

        // The child at this path under raiz, made along the way as the prefab holds it.
        public static GameObject Ruta(Transform raiz, string ruta)
        {
            foreach (var parte in ruta.Split('/'))
            {
                var hijo = raiz.Find(parte);
                if (hijo == null) { hijo = new GameObject(parte).transform; hijo.SetParent(raiz, false); }
                raiz = hijo;
            }
            return raiz.gameObject;
        }

        // The flat-screen menu (ControladorMenu) with its eight screens closed and the pop-up window the scene holds.
        public static ControladorMenu MenuPlano()
        {
            if (!ManagerMenu.instance) Objeto<ManagerMenu>();
            var go = new GameObject("Menu");
            go.SetActive(false);
            var menu = go.AddComponent<ControladorMenu>();
            menu.controladorMenuConBotones = go.AddComponent<ControladorMenuConBotones>();
            var tipos = new[] { typeof(ControladorMenuPrincipal), typeof(ControladorMenuOpciones), typeof(ControladorMenuPlayerInfo), typeof(ControladorMenuMisionesRewards),
                typeof(ControladorMenuProgresoOffline), typeof(ControladorMenuProgresoOnline), typeof(ControladorMenuCarreraRapida), typeof(ControladorMenuTaller) };
            menu.pantallasMenu = Array.ConvertAll(tipos, t => { var p = new GameObject(t.Name); p.SetActive(false); p.transform.SetParent(go.transform, false); p.AddComponent(t); return p; });
            var popUp = new GameObject("MensajePopUp");
            popUp.SetActive(false);
            popUp.transform.SetParent(go.transform, false);
            foreach (var t in new[] { "Txt_WarningPlayer", "Txt_Titulo", "Txt_Demo", "Txt_TituloDemo", "Txt_Info", "Txt_TituloInfo" })
                Ruta(popUp.transform, "Fondo/FondoBlanco/" + t).AddComponent<TMPro.TextMeshProUGUI>();
            Ruta(popUp.transform, "BotonesNoticia/Btn_URL/Textos/Txt_OpenUrl").AddComponent<TMPro.TextMeshProUGUI>();
            Ruta(popUp.transform, "Fondo/CochePrueba/Image").AddComponent<UnityEngine.UI.Image>();
            foreach (var r in new[] { "BotonInfoOnline", "BotonesResetProgreso", "BotonesConfirmarCompra", "BotonesRevancha", "BotonesStandard", "BotoneAceptarPromo",
                "BotonesRedireccionarOnline", "BotonesVersion", "SpritesChica/Feliz", "SpritesChica/Triste", "SpritesChica/Saludo", "SpritesChica/Drift",
                "SpritesChica/Fusiones", "Fondo/TutoLevantarMano", "Fondo/TutoLevantarManoNoVR", "BotonesSalir", "BotonesComprarFusion", "BotonInfoFusion",
                "BotonesComprarJuego", "BotonesMasInfo", "BotonesMultiYInfo", "Fondo/PantallaInformacion", "BotonesAceptarMicro", "BotonesDobleMobile",
                "BotonesProbarCoche", "BotonesSerPro", "Fondo/SerPro" })
                Ruta(popUp.transform, r);
            menu.barraSuperior = Ruta(go.transform, "BarraSuperior").AddComponent<ControladorBarraSuperior>();
            menu.barraSuperior.accionBotonCerrar = new UnityEngine.Events.UnityEvent();
            menu.mensajePopUp = popUp.AddComponent<ControladorMensajePopUp>();
            Engine.FillPlaceholders(menu.mensajePopUp);
            Engine.FillPlaceholders(menu.controladorMenuConBotones);
            Engine.FillPlaceholders(menu);
            go.SetActive(true);
            popUp.SetActive(true);
            popUp.SetActive(false);
            return menu;
        }

        // LanguageManager is a plain singleton read once: a new start (or test) reads the saved language again.
        public static void IdiomaNuevo()
            => typeof(LanguageManager).GetField("sharedinstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }
}
