using System.Collections.Generic;
using Progreso;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The VR menu root (ControladorMenu, ControladorMenuConBotones, still) with its top bar as the scene holds it; left inactive.
    public static class MenuVR
    {
        public static ControladorMenu Raiz()
        {
            Engine.CreateSceneObject("LoadingCamera", typeof(LoadingCamera));
            Engine.CreateSceneObject("ManagerSonidos", typeof(ManagerSonidos));
            var root = new GameObject("Menu");
            root.SetActive(false);
            var menu = EscenaGaraje.Parado<ControladorMenu>(root);
            var botones = EscenaGaraje.Parado<ControladorMenuConBotones>(root);
            Engine.FillPlaceholders(menu);
            Engine.FillPlaceholders(botones);
            menu.imagenesRangos = new Sprite[3];
            var barra = EscenaGaraje.En<Transform>(root.transform, "CanvasBarraSuperior");
            foreach (var h in new[] { "Btn_Cerrar", "Btn_Opciones" }) EscenaGaraje.En<Transform>(barra, "BarraSuperior/" + h);
            foreach (var h in new[] { "Btn_Dinero/Txt_Dinero", "Btn_Misiones/BarraExperiencia/Txt_Experiencia", "Btn_Rango/Txt_Rango_rango", "Btn_Rango/Txt_Rango_nombre", "Btn_Rango/BarraExperiencia/Txt_Experiencia" })
                EscenaGaraje.En<TextMeshProUGUI>(barra, "BarraSuperior/" + h);
            foreach (var h in new[] { "Btn_Misiones/BarraExperiencia/FillBarra", "Btn_Misiones/CartasMaquina/Cromo1Bloqueo", "Btn_Misiones/CartasMaquina/Cromo2Bloqueo", "Btn_Rango/BarraExperiencia/FillBarra", "Btn_Rango/FondoRango" })
                EscenaGaraje.En<Image>(barra, "BarraSuperior/" + h);
            barra.gameObject.AddComponent<CanvasScaler>();
            menu.barraSuperior = EscenaGaraje.Parado<ControladorBarraSuperior>(barra.gameObject);
            menu.barraSuperior.Inicializar();
            EscenaGaraje.Poner(botones, "controladorBarraSuperior", menu.barraSuperior);
            EscenaGaraje.Poner(botones, "botonesBarraSuperior", System.Array.ConvertAll(new[] { "Btn_Cerrar", "Btn_Dinero", "Btn_Misiones", "Btn_Rango", "Btn_Opciones" },
                h => (BotonBase)EscenaGaraje.Parado<BotonOvaloGenerico>(EscenaGaraje.En<Transform>(barra, "BarraSuperior/" + h).gameObject)));
            menu.controladorMenuConBotones = botones;
            return menu;
        }
    }

    // J16 (player-info screen): the fusion table panel pays coins for the fusions newly made in the race.
    public class J16_PanelAchivementsTests : PruebaProgreso
    {
        // The menu root with the panel as its prefab holds it: texts, coin pop-up and a cell per power-up at Tabla/Fila/<cell>.
        static ControladorPanelAchivements Panel(params Powerup.TipoPowerup[] tipos)
        {
            var menu = MenuVR.Raiz();
            var root = menu.gameObject;
            var botones = menu.controladorMenuConBotones;
            var go = new GameObject("Achivements");
            go.SetActive(false);
            go.transform.SetParent(root.transform, false);
            foreach (var h in new[] { "Producto1", "Producto2", "Resultado" }) EscenaGaraje.En<Image>(go.transform, "TextosSuperior/SumaFusion/" + h);
            EscenaGaraje.En<Transform>(go.transform, "TextosSuperior/SumaFusion/Operadores");
            EscenaGaraje.En<TextMeshProUGUI>(go.transform, "TextosSuperior/Txt_NombreFusion");
            EscenaGaraje.En<TextMeshProUGUI>(go.transform, "TextosInferior/Txt_Descripcion");
            EscenaGaraje.En<TextMeshProUGUI>(go.transform, "PopUpMonedas/TextoAchievements");
            EscenaGaraje.En<TextMeshProUGUI>(go.transform, "PopUpMonedas/Image/Txt_DineroConseguido");
            EscenaGaraje.En<Animator>(go.transform, "PopUpMonedas").gameObject.SetActive(false);
            var celdas = new List<BotonPowerUpTablaPeriodica>();
            foreach (var t in tipos)
            {
                var b = EscenaGaraje.En<BotonPowerUpTablaPeriodica>(go.transform, "Tabla/Fila/" + t);
                foreach (var h in new[] { "EnFocus", "ImagenUsado", "ImagenNoUsado", "ImagenNoComprado" }) EscenaGaraje.En<Image>(b.transform, h);
                EscenaGaraje.En<Transform>(b.transform, "Precio");
                EscenaGaraje.En<ParticleSystem>(b.transform, "ParticulasComprar");
                EscenaGaraje.En<ParticleSystem>(b.transform, "ParticulasUsado");
                b.m_TipoPwUp = t;
                b.soySimple = t == Powerup.TipoPowerup.martillo;
                celdas.Add(b);
            }
            var panel = go.AddComponent<ControladorPanelAchivements>();
            Poner(panel, "botonesPwUps", celdas.ToArray());
            panel.controladorBarraSuperior = menu.barraSuperior;
            panel.controladorMenuBotones = botones;
            root.SetActive(true);
            panel.Inicializar();
            return panel;
        }

        [Fact]
        public void Abrir_el_panel_con_fusiones_nuevas_paga_200_cada_una_una_sola_vez()
        {
            var p = ArrancarProgreso();
            var panel = Panel(Powerup.TipoPowerup.gallinaPlatano, Powerup.TipoPowerup.martillo, Powerup.TipoPowerup.gallinaBrirero);
            p.AñadirFusion(Powerup.TipoPowerup.gallinaPlatano);
            p.AñadirFusion(Powerup.TipoPowerup.martillo);
            int monedas = p.monedas;
            var nuevas = new List<Powerup.TipoPowerup> { Powerup.TipoPowerup.gallinaPlatano, Powerup.TipoPowerup.martillo };
            panel.gameObject.SetActive(true);
            panel.AbrirPanel(true, nuevas);
            Engine.RunSeconds(5f);
            Assert.Equal(monedas + 400, p.monedas);
            panel.AbrirPanel(false, nuevas);
            Engine.RunSeconds(5f);
            Assert.Equal(monedas + 400, p.monedas);
        }

        [Fact]
        public void En_la_edicion_Demo_cada_fusion_nueva_paga_100()
        {
            Config.monetizacion = Config.Monetizacion.Demo;
            var p = ArrancarProgreso();
            var panel = Panel(Powerup.TipoPowerup.gallinaPlatano, Powerup.TipoPowerup.martillo);
            p.AñadirFusion(Powerup.TipoPowerup.martillo);
            int monedas = p.monedas;
            panel.gameObject.SetActive(true);
            panel.AbrirPanel(true, new List<Powerup.TipoPowerup> { Powerup.TipoPowerup.martillo });
            Engine.RunSeconds(5f);
            Assert.Equal(monedas + 100, p.monedas);
        }
    }
}
