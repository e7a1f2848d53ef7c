using Progreso;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J20 (player-info screen): the trophy panel shows each circuit's cups from the saved stars.
    public class J20_PanelTrofeosTests : PruebaProgreso
    {
        ControladorMenu menu;

        // The panel as its prefab holds it under the menu root: header (arrows, title), offline and online panels with
        // their 22 circuits' cups, and the pop-ups; filled as the player-info screen's Inicializar does.
        ControladorPanelTrofeos Panel()
        {
            menu = MenuVR.Raiz();
            menu.spriteTrofeos = System.Array.ConvertAll(new int[4], i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
            var go = new GameObject("Trofeos");
            go.transform.SetParent(menu.transform, false);
            var cabecera = EscenaGaraje.En<Transform>(go.transform, "Cabecera");
            EscenaGaraje.En<Transform>(cabecera, "Fondo");
            EscenaGaraje.Parado<BotonOvaloGenerico>(EscenaGaraje.En<Transform>(cabecera, "FlechaAlante").gameObject);
            EscenaGaraje.Parado<BotonOvaloGenerico>(EscenaGaraje.En<Transform>(cabecera, "FlechaAtras").gameObject);
            EscenaGaraje.En<TextMeshProUGUI>(cabecera, "Titulo");
            foreach (var modo in new[] { "Offline", "Online" })
            {
                var panel = EscenaGaraje.En<Transform>(go.transform, "Panel" + modo);
                EscenaGaraje.En<Transform>(panel, "Fondo/Normal");
                EscenaGaraje.En<Transform>(panel, "Fondo/Achilles");
                EscenaGaraje.En<ParticleSystem>(panel, "Trofeos/ParticulasDesbloqueo");
                for (int i = 1; i <= 22; i++)
                    foreach (var t in new[] { "TrofeoFacil", "TrofeoNormal", "TrofeoHard", "TrofeoAchilles" })
                        EscenaGaraje.En<Image>(panel, "Trofeos/Pista" + i + "/" + t);
            }
            EscenaGaraje.En<Animator>(go.transform, "PopUpMonedas");
            EscenaGaraje.En<TextMeshProUGUI>(go.transform, "PopUpMonedas/Image/TextoDinero");
            EscenaGaraje.En<Animator>(go.transform, "PopUpTodoOros");
            EscenaGaraje.En<RectTransform>(go.transform, "PopUpNuevoTrofeo/TrofeoAnimacion");
            EscenaGaraje.En<Image>(go.transform, "PopUpNuevoTrofeo/Fondo");
            EscenaGaraje.En<TextMeshProUGUI>(go.transform, "PopUpNuevoTrofeo/TextoNuevoTrofeo");
            var trofeos = go.AddComponent<ControladorPanelTrofeos>();
            trofeos.LlenarListaPistas(ControladorPanelTrofeos.ModoCopas.offline);
            return trofeos;
        }

        static Sprite Copa(ControladorPanelTrofeos t, int circuito, string dificultad)
            => t.transform.Find("PanelOffline/Trofeos/Pista" + circuito + "/" + dificultad).GetComponent<Image>().sprite;

        [Fact]
        public void El_panel_muestra_la_copa_de_cada_circuito_y_dificultad_segun_las_estrellas_guardadas()
        {
            var p = ArrancarProgreso();
            p.GuardarEstrellasGanadasEnCircuito(4, 3, 2);
            p.GuardarEstrellasGanadasEnCircuito(22, 1, 3);
            var t = Panel();
            menu.gameObject.SetActive(true);
            t.ActualizarPanelTrofeos();
            Assert.Same(menu.spriteTrofeos[3], Copa(t, 4, "TrofeoNormal"));
            Assert.Same(menu.spriteTrofeos[0], Copa(t, 4, "TrofeoFacil"));
            Assert.Same(menu.spriteTrofeos[1], Copa(t, 22, "TrofeoHard"));
            Assert.Same(menu.spriteTrofeos[0], Copa(t, 1, "TrofeoNormal"));
        }

        [Fact]
        public void Una_copa_de_oro_nueva_tras_la_carrera_se_anima_y_paga_300_una_vez()
        {
            var p = ArrancarProgreso();
            PersistentDataManager.SetInt("UltimoCircuitoJugado", 3);
            p.GuardarEstrellasGanadasEnCircuito(4, 3, 2);
            int monedas = p.monedas;
            var t = Panel();
            menu.gameObject.SetActive(true);
            menu.tengoQueMostrarTrofeos = true;
            t.ActualizarPanelTrofeos();
            Engine.RunSeconds(10f);
            Assert.Equal(monedas + 300, p.monedas);
            Assert.False(menu.tengoQueMostrarTrofeos);
            t.ActualizarPanelTrofeos();
            Engine.RunSeconds(10f);
            Assert.Equal(monedas + 300, p.monedas);
        }
    }
}
