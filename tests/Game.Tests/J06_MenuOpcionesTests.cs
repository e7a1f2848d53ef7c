using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J6 through the flat menu's options screen (ControladorMenuOpciones): volumes and wheel settings, graphics quality, saving.
    public class J06_MenuOpcionesTests : PruebaMotor
    {
        // The options screen of the flat menu with the children its prefab holds, initialised and opened as the menu does.
        static ControladorMenuOpciones AbrirOpciones()
        {
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<ManagerCalidad>();
            EscenaMenu.Objeto<InputManager>();
            var menu = EscenaMenu.MenuPlano();
            var opc = menu.pantallasMenu[1].GetComponent<ControladorMenuOpciones>();
            var t = opc.transform;
            const string fuerza = "Controles/PanelesControlesTutorial/Fuerza/Sliders/";
            foreach (var r in new[] { "Botones/Slider_Musica", "Botones/Slider_Fx", "Botones/Slider_VoiceFx", "Botones/Slider_Sensibilidad",
                fuerza + "Fuerzas/Slider_FFB", fuerza + "Fuerzas/Slider_MotionSystem", fuerza + "Volante/Slider_FFB", fuerza + "Volante/Slider_MotionSystem" })
                EscenaMenu.Ruta(t, r + "/Slider/Slider_Level").AddComponent<RectTransform>();
            foreach (var r in new[] { "Botones/Btn_Idioma", "Botones/Btn_InfoPlayer" })
                Engine.FillPlaceholders(EscenaMenu.Ruta(t, r).AddComponent<BotonOvaloGenerico>());
            foreach (var r in new[] { "Botones/Btn_Idioma/Textos/Txt_IdiomaActual", "Botones/Btn_CalidadGrafica/Textos/Txt_CalidadGraficaActual",
                "Botones/Btn_PermitirVideos/Textos/Txt_PermitirVideos", "Botones/Btn_EfectoCamara/Textos/Txt_EfectoCamara" })
                EscenaMenu.Ruta(t, r).AddComponent<TMPro.TextMeshProUGUI>();
            foreach (var p in new[] { "PanelMando_xbox", "PanelMando_Steam", "PanelMandoPs4_Normal", "PanelMandoPs4_Movimiento", "PanelMando_Switch",
                "PanelVolantePs4_Move", "PanelDobleMovePS4", "PanelRudderPs4_Move" })
                EscenaMenu.Ruta(t, "Controles/PanelesControlesTutorial/" + p + "/Vibracion/Textos/Txt_CalidadGraficaActual").AddComponent<TMPro.TextMeshProUGUI>();
            foreach (var r in new[] { "Botones/Btn_TeleportGolpe/Fondos/X", "Botones/Btn_TeleportGolpe/Fondos/V", "Botones/Btn_Vignette/Fondos/X", "Botones/Btn_Vignette/Fondos/V" })
                EscenaMenu.Ruta(t, r);
            Engine.AddMixerGroups(GameManager.instance.audioMixer, "Musica", "FX", "Locucion");
            Poner(opc, "audioMixer", GameManager.instance.audioMixer);
            Engine.FillPlaceholders(opc);
            Engine.FillPlaceholders(opc.controladorPanelControles);
            foreach (var f in typeof(ControladorPanelControles).GetFields())
                if (f.GetValue(opc.controladorPanelControles) is GameObject panel) EscenaMenu.Ruta(panel.transform, "Fondo").AddComponent<UnityEngine.UI.Image>();
            opc.Inicializar();
            opc.gameObject.SetActive(true);
            opc.AbrirPantalla();
            return opc;
        }

        [Fact]
        public void Opciones_suben_y_bajan_volumen_y_volante_en_sus_limites_ciclan_la_calidad_y_guardan_al_cerrar()
        {
            Config.configInput = Config.ConfigsInput.Volante;
            Config.juegoSinVR = false;
            Config.volumenMusica = 0.95f;
            PersistentDataManager.SetFloat("PosicionVerticalVolante", 0.05f);
            var opc = AbrirOpciones();
            var calidad = ManagerCalidad.Instance.calidadActual;
            opc.AccionBotonSubirValorSlider(0);
            opc.AccionBotonSubirValorSlider(0);
            opc.AccionBotonBajarValorSlider(6);
            opc.AccionBotonBajarValorSlider(6);
            opc.AccionBotonBajarValorSlider(4);
            Assert.Equal(0f, PersistentDataManager.GetFloat("PosicionVerticalVolante", -1));
            Assert.Equal(0.9f, PersistentDataManager.GetFloat("FuerzaFFB", -1), 3);
            Assert.Equal(180f, opc.transform.Find("Botones/Slider_Musica/Slider/Slider_Level").localPosition.x, 2);
            opc.AccionBotonCalidadGrafica();
            var texto = opc.transform.Find("Botones/Btn_CalidadGrafica/Textos/Txt_CalidadGraficaActual").GetComponent<TMPro.TextMeshProUGUI>().text;
            opc.CerrarPantalla();
            Assert.Equal(1f, Config.volumenMusica);
            Assert.NotEqual(calidad, ManagerCalidad.Instance.calidadActual);
            Assert.Equal((int)ManagerCalidad.Instance.calidadActual, PersistentDataManager.GetInt("valorInicialCalidades", -1));
            Assert.Contains(ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja ? "Low" : "Very", texto);
        }
    
        [Fact]
        public void Opciones_la_calidad_vuelve_de_muy_alta_a_baja_y_un_video_que_fallo_solo_se_permite_al_elegir_alta()
        {
            PersistentDataManager.SetInt("errorEnVideo", 1);
            var opc = AbrirOpciones();
            ManagerCalidad.Instance.calidadActual = ManagerCalidad.Calidades.muyAlta;
            Config.videoPermitido = false;
            opc.CargarValores();
            Assert.False(Config.videoPermitido);
            opc.AccionBotonCalidadGrafica();
            Assert.False(Config.videoPermitido);
            opc.AccionBotonCalidadGrafica();
            Assert.False(Config.videoPermitido);
            opc.AccionBotonCalidadGrafica();
            Assert.True(Config.videoPermitido);
            Assert.Equal(0, PersistentDataManager.GetInt("errorEnVideo", -1));
            opc.CerrarPantalla();
            Assert.Equal(ManagerCalidad.Calidades.alta, ManagerCalidad.Instance.calidadActual);
        }
    }
}
