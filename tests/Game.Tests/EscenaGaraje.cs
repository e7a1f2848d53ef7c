using System;
using System.Collections.Generic;
using System.Reflection;
using Progreso;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    // The saved progress as the first scene brings it up (DataController, PlayerProgreso loaded from PlayerPrefs).
    public abstract class PruebaProgreso : PruebaMotor
    {
        protected static PlayerProgreso ArrancarProgreso()
        {
            Engine.CreateSceneObject("DataController", typeof(DataController));
            var p = Engine.CreateSceneObject("PlayerProgreso", typeof(PlayerProgreso)).GetComponent<PlayerProgreso>();
            Engine.RunFrames(1);
            return p;
        }

        // A restart: objects gone, PlayerPrefs read again from their file, the progress loaded anew.
        protected static PlayerProgreso Reiniciar()
        {
            PersistentDataManager.SaveData(false);
            Engine.Reset();
            Engine.ReloadPlayerPrefs();
            return ArrancarProgreso();
        }
    }

    // The garage screen of the menu scene (flat screen) as the scene holds it: the menu with its pop-up, the garage canvas
    // with its panels and cards, and the car platforms. A platform's car is a prefab whose art is not shipped, so each
    // platform holds what InicializarPlataforma leaves on it (its car, id, level, lift and driver) without the car model.
    public class EscenaGaraje
    {
        public ControladorMenu menu;
        public ControladorMensajePopUp popUp;
        public ControladorMenuTaller taller;
        public ControladorSeleccionCoches selector;
        public readonly List<ControladorPlataformaSeleccionCoche> plataformas = new List<ControladorPlataformaSeleccionCoche>();

        // A child at this path under the root, made if missing, with a T on its end.
        public static T En<T>(Transform raiz, string ruta) where T : Component
        {
            foreach (var nombre in ruta.Split('/'))
            {
                var hijo = raiz.Find(nombre);
                if (!hijo) { hijo = new GameObject(nombre).transform; hijo.SetParent(raiz, false); }
                raiz = hijo;
            }
            return raiz.GetComponent<T>() ?? raiz.gameObject.AddComponent<T>();
        }

        // A component the scene holds whose own messages are not this job's: present, but switched off.
        public static T Parado<T>(GameObject go) where T : Behaviour
        {
            bool activo = go.activeSelf;
            go.SetActive(false);
            var c = go.AddComponent<T>();
            c.enabled = false;
            go.SetActive(activo);
            return c;
        }

        // The car prefabs with the stats their VehicleController and Rigidbody carry (ManagerStatsCoches reads them).
        public static void PrefabsDeCoches()
        {
            for (int i = 0; i < Enum.GetNames(typeof(Coches)).Length - 1; i++)
            {
                var prefab = Resources.Load<GameObject>(((Coches)i).ToString());
                if (prefab.GetComponent<EVP.VehicleController>()) continue;
                var vc = prefab.AddComponent<EVP.VehicleController>();
                vc.maxSpeedForward = 30; vc.maxDriveForce = 2000; vc.maxBrakeForce = 3000; vc.tireFriction = 1;
                (prefab.GetComponent<Rigidbody>() ?? prefab.AddComponent<Rigidbody>()).mass = 800;
            }
        }

        // The garage with a platform for each car, the first one focused.
        public EscenaGaraje(PlayerProgreso p, params Coches[] coches)
        {
            Config.juegoSinVR = true;
            Config.videoPermitido = false;
            PrefabsDeCoches();
            var mm = new GameObject("ManagerMenu");
            mm.SetActive(false);
            var gestor = mm.AddComponent<GestorMejorasTaller>();
            var manager = mm.AddComponent<ManagerMenu>();
            Engine.FillPlaceholders(manager);
            var recreativa = new GameObject("Recreativa");
            recreativa.SetActive(false);
            manager.volanteDios = En<VolanteDios>(recreativa.transform, "VolanteDios");
            Engine.CreateSceneObject("AssetsBundlesManager", typeof(AssetsBundlesManager));
            mm.SetActive(true);
            Poner(manager, "gestorMejorasTaller", gestor);

            // The menu: its controllers stay still (their own work is other jobs'), its pop-up answers.
            var menuGo = new GameObject("Menu");
            menuGo.SetActive(false);
            menu = Parado<ControladorMenu>(menuGo);
            var botones = Parado<ControladorMenuConBotones>(menuGo);
            var audio = menuGo.AddComponent<AudioSource>();
            Poner(menu, "audioSourceSonidosMenu", audio);
            var popGo = new GameObject("PopUp");
            popGo.transform.SetParent(menuGo.transform, false);
            foreach (var r in new[] { "Txt_WarningPlayer", "Txt_Titulo", "Txt_Demo", "Txt_TituloDemo", "Txt_Info", "Txt_TituloInfo" })
                En<TextMeshProUGUI>(popGo.transform, "Fondo/FondoBlanco/" + r);
            foreach (var r in new[] { "BotonInfoOnline", "BotonesResetProgreso", "BotonesConfirmarCompra", "BotonesRevancha", "BotonesStandard",
                "BotoneAceptarPromo", "BotonesRedireccionarOnline", "BotonesVersion", "SpritesChica/Feliz", "SpritesChica/Triste",
                "SpritesChica/Saludo", "SpritesChica/Drift", "SpritesChica/Fusiones", "Fondo/TutoLevantarMano", "Fondo/TutoLevantarManoNoVR",
                "BotonesSalir", "BotonesComprarFusion", "BotonInfoFusion", "BotonesComprarJuego", "BotonesMasInfo", "BotonesMultiYInfo",
                "Fondo/PantallaInformacion", "BotonesAceptarMicro", "BotonesDobleMobile", "BotonesProbarCoche", "BotonesSerPro", "Fondo/SerPro" })
                En<Transform>(popGo.transform, r);
            En<TextMeshProUGUI>(popGo.transform, "BotonesNoticia/Btn_URL/Textos/Txt_OpenUrl");
            En<Image>(popGo.transform, "Fondo/CochePrueba/Image");
            popGo.SetActive(false);
            popUp = popGo.AddComponent<ControladorMensajePopUp>();
            Engine.FillPlaceholders(popUp);
            menu.mensajePopUp = popUp;
            Engine.FillPlaceholders(menu);
            Engine.FillPlaceholders(botones);
            menu.barraSuperior = Parado<ControladorBarraSuperior>(En<Transform>(menuGo.transform, "CanvasBarraSuperior").gameObject);
            Engine.FillPlaceholders(menu.barraSuperior);
            menu.pantallasMenu = new GameObject[8];
            for (int i = 0; i < 7; i++) { menu.pantallasMenu[i] = new GameObject("Pantalla" + i); menu.pantallasMenu[i].SetActive(false); }
            Parado<ControladorMenuPrincipal>(menu.pantallasMenu[0]);

            // The garage canvas with the paths its Inicializar reads.
            var t = new GameObject("CanvasTaller");
            t.SetActive(false);
            t.transform.SetParent(menuGo.transform, false);
            menu.pantallasMenu[7] = t;
            En<ParticleSystem>(t.transform, "ParticulasComprarCoche");
            En<TextMeshProUGUI>(t.transform, "CocheBloqueado/Txt_PrecioCoche");
            const string principal = "CocheDesbloqueado/PanelPrincipal/";
            En<Image>(t.transform, principal + "PanelCustomCoche/CromoDeCoche");
            En<Image>(t.transform, principal + "PanelCustomCoche/ImagenEquipo");
            for (int i = 1; i <= 5; i++)
            {
                var anim = En<Animation>(t.transform, principal + "PanelCustomCoche/Btn_Accesorio" + i);
                anim.AddClip(new AnimationClip(), "CartaAccesorio");
                var carta = anim.transform;
                En<Image>(carta, "ConFocus"); En<Transform>(carta, "AccesorioEquipado");
                En<TextMeshProUGUI>(carta, "Txt_PrecioAccesorio"); En<Image>(carta, "Fondo");
                Engine.FillPlaceholders(carta.gameObject.AddComponent<BotonCartaAccesorio>());
            }
            En<TextMeshProUGUI>(t.transform, principal + "PanelUpgradeCoches/Btn_MejorarCoche/Txt_PrecioMejora");
            En<TextMeshProUGUI>(t.transform, principal + "PanelUpgradeCoches/BarraDeExperienciaBase/Txt_NivelBarraProgreso");
            En<Image>(t.transform, principal + "PanelUpgradeCoches/BarraDeExperienciaBase/BarraDeExperiencia");
            Cartas(t.transform, "PanelDerrapes", 7, c => c.soyDerrape = true);
            Cartas(t.transform, "PanelClaxons", 15, c => { });
            Cartas(t.transform, "PanelCascos", 12, c => c.soyCasco = true);
            En<TextMeshProUGUI>(t.transform, "Btn_ComprarSeleccionar/Textos/Txt_ComprarSeleccionar");
            En<Transform>(t.transform, "FlechasSeleccion");
            taller = Parado<ControladorMenuTaller>(t);
            Engine.FillPlaceholders(taller);
            var fondos = En<Transform>(menuGo.transform, "Fondos");
            En<Transform>(fondos, "Video");
            taller.fondoComun = En<Transform>(fondos, "FondoComun").gameObject;
            taller.m_ControladorBotones = botones;

            // The platforms, lift and driver as InicializarPlataforma leaves them; the selector waits still.
            var sel = new GameObject("Plataformas");
            selector = Parado<ControladorSeleccionCoches>(sel);
            Engine.FillPlaceholders(selector);
            Poner(selector, "spritesNombresEquipos", Array.ConvertAll(Enum.GetNames(typeof(Equipos)), n => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)));
            selector.gestorMejoras = gestor;
            selector.controladorMenuTaller = taller;
            selector.CascosEspeciales = new GameObject[11];
            for (int i = 0; i < 11; i++) { selector.CascosEspeciales[i] = new GameObject("Casco" + (i + 2)); selector.CascosEspeciales[i].SetActive(false); }
            for (int i = 0; i < coches.Length; i++)
            {
                var go = new GameObject("Plataforma_" + coches[i]);
                go.SetActive(false);
                go.transform.SetParent(sel.transform, false);
                go.transform.position = Vector3.right * 5 * i;
                var objetos = new GameObject("ObjetosPlataforma").transform;
                objetos.SetParent(go.transform, false);
                new GameObject("Base").transform.SetParent(objetos, false);
                var idle = new GameObject("Idle");
                idle.transform.SetParent(objetos, false);
                idle.AddComponent<Rigidbody>();
                Engine.FillPlaceholders(idle.AddComponent<ScriptAnimacionesPersonajes>());
                var cabeza = new GameObject("Cabeza").transform;
                cabeza.SetParent(idle.transform, false);
                new GameObject("CascoOriginal").transform.SetParent(cabeza, false);
                var coche = new GameObject(coches[i].ToString());
                coche.transform.SetParent(objetos, false);
                var pintor = coche.AddComponent<PintorDeCoche>();
                pintor.miTipoDeCoche = coches[i];
                Engine.FillPlaceholders(pintor);
                var carroceria = new GameObject("RotadorParaAnimacionesCarroceria").transform;
                carroceria.SetParent(coche.transform, false);
                var pl = go.AddComponent<ControladorPlataformaSeleccionCoche>();
                Engine.FillPlaceholders(pl);
                pl.m_tipoCoche = coches[i];
                pl.idCoche = p.NumeroDeCocheConEsteNombre(coches[i].ToString());
                pl.nivelCoche = p.NivelDelCoche(pl.idCoche);
                pl.cocheEnPlataforma = coche;
                Poner(pl, "m_controlador", selector);
                Poner(pl, "tPlataforma", objetos);
                Poner(pl, "curvaAnimacion", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
                Poner(pl, "personajeAnim", idle.GetComponent<ScriptAnimacionesPersonajes>());
                Poner(pl, "rigid_Coche", coche.AddComponent<Rigidbody>());
                Poner(pl, "posicionCabeza", cabeza);
                Poner(pl, "carroceriaCoche", carroceria);
                for (int j = 0; j < 5; j++)
                    pl.infoAccesorios[j].tAccesorio = En<Transform>(carroceria, "LODsCarroceria/Accesorios/Accesorio" + (j + 1));
                go.SetActive(true);
                plataformas.Add(pl);
            }
            selector.plataformasCoches = plataformas.ToArray();
            selector.plataformaActual = plataformas[0];

            // The menu initialises its screens, then opens the garage.
            t.SetActive(true);
            menuGo.SetActive(true);
            taller.Inicializar();
            taller.enabled = true;
            taller.AbrirPantalla();
            selector.PonerCoche(coches[0], true);
            Engine.RunSeconds(0.5f);
        }

        // A panel of horn, drift or helmet cards, each with the paths its BuscarReferencias reads.
        static void Cartas(Transform taller, string panel, int cuantas, Action<BotonCartaClaxonDerrape> tipo)
        {
            for (int i = 1; i <= cuantas; i++)
            {
                var carta = En<Transform>(taller, "CocheDesbloqueado/" + panel + "/Carta" + i);
                En<Image>(carta, "ConFocus"); En<Image>(carta, "SinFocus");
                En<Transform>(carta, "SinFocus/FondoPrecio"); En<Transform>(carta, "SinFocus/DerrapeEquipado");
                En<Transform>(carta, "ConFocus/DerrapeEquipado"); En<Transform>(carta, "ConFocus/ImagenSeleccionadoNoComprado");
                En<Transform>(carta, "ConFocus/ImagenSeleccionadoComprado");
                var c = carta.gameObject.AddComponent<BotonCartaClaxonDerrape>();
                Engine.FillPlaceholders(c);
                c.idClaxonDerrape = i;
                tipo(c);
            }
        }

        public static void Poner(object destino, string campo, object valor)
        {
            FieldInfo f = null;
            for (var t = destino.GetType(); f == null && t != null; t = t.BaseType)
                f = t.GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            f.SetValue(destino, valor);
        }
    }
}
