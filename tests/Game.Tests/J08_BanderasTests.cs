using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J8: choosing the flag on the flags panel (ControladorPanelBanderas) by clicking a flag button (BotonBandera).
    public class J08_BanderasTests : PruebaMotor
    {
        // The flags panel as its prefab holds it, under the menu root that carries the button navigation.
        static ControladorPanelBanderas Panel(out Image actual)
        {
            var raiz = new GameObject("Menu");
            raiz.AddComponent<ControladorMenuConBotones>();
            var go = EscenaMenu.Ruta(raiz.transform, "Banderas");
            actual = EscenaMenu.Ruta(go.transform, "FondoBanderaAcutal/BanderaActual").AddComponent<Image>();
            Engine.FillPlaceholders(EscenaMenu.Ruta(go.transform, "Btn_Aceptar").AddComponent<BotonOvaloGenerico>());
            for (int i = 1; i <= 8; i++) EscenaMenu.Ruta(go.transform, "PanelBanderas/Pagina" + i);
            return go.AddComponent<ControladorPanelBanderas>();
        }

        [Fact]
        public void Banderas_las_paginas_no_pasan_de_la_primera_ni_de_la_ultima_y_solo_se_ve_la_actual()
        {
            Config.inputMenu = Config.InputEnMenu.Puntero;
            var panel = Panel(out _);
            Engine.Step();
            var paginas = panel.transform.Find("PanelBanderas");
            panel.SiguienteAnteriorPagina(false);
            Assert.True(paginas.GetChild(0).gameObject.activeSelf);
            Assert.False(paginas.GetChild(1).gameObject.activeSelf);
            for (int i = 0; i < 10; i++) panel.SiguienteAnteriorPagina(true);
            Assert.True(paginas.GetChild(7).gameObject.activeSelf);
            Assert.False(paginas.GetChild(0).gameObject.activeSelf);
            panel.SiguienteAnteriorPagina(false);
            Assert.True(paginas.GetChild(6).gameObject.activeSelf);
            Assert.False(paginas.GetChild(7).gameObject.activeSelf);
        }

        [Fact]
        public void Banderas_muestran_la_guardada_el_click_en_una_la_elige_y_al_volver_se_guarda_MiPais()
        {
            EscenaMenu.Persistentes();
            PersistentDataManager.SetString("MiPais", "flags_team_3");
            var panel = Panel(out var actual);
            var bgo = EscenaMenu.Ruta(panel.transform, "PanelBanderas/Pagina1/flag_es");
            bgo.SetActive(false);
            bgo.AddComponent<Image>().sprite = Resources.Load<Sprite>("Flags320/flag_es");
            var boton = bgo.AddComponent<BotonBandera>();
            Engine.FillPlaceholders(boton);
            Poner(boton, "m_Controlador", panel);
            bgo.SetActive(true);
            Engine.Step();
            Assert.Equal("flags_team_3", actual.sprite.name);

            boton.EjecutarAccion();
            Engine.RunSeconds(1);
            Assert.Equal("flag_es", actual.sprite.name);
            Assert.Equal("flags_team_3", PersistentDataManager.GetString("MiPais", ""));
            Assert.Equal("flag_es", panel.GuardarBanderaSeleccionada().name);
            Assert.Equal("flag_es", PersistentDataManager.GetString("MiPais", ""));
        }
    }
}
