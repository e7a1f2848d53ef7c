using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J9: the tutorial on the first run, remembered once done, and the controls help for the device in use.
    public class J09_TutorialTests : PruebaMotor
    {
        ManagerTutorial Tutorial()
        {
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<LoadingCamera>();
            EscenaMenu.Objeto<ManagerCalidad>();
            GameManager.instance.gestorMejoras.equipos = System.Array.ConvertAll((Equipos[])System.Enum.GetValues(typeof(Equipos)),
                e => new Equipo { tipoEquipo = e, materialPiloto = Resources.Load<Material>("Materiales/Piloto" + e) });
            var chica = new GameObject("Bocadillo");
            chica.SetActive(false);
            chica.AddComponent<UnityEngine.UI.Text>();
            chica.AddComponent<AudioSource>();
            chica.AddComponent<EscrituraChicaBocadillo>().audios = new[] { Object.Instantiate(Resources.Load<AudioClip>("Sonidos/Chica")) };
            chica.SetActive(true);
            var t = Engine.CreateSceneObject("Tutorial", typeof(ManagerAnimacionesChica), typeof(ManagerTutorial)).GetComponent<ManagerTutorial>();
            t.pantallas = new GameObject[16];
            for (int i = 0; i < t.pantallas.Length; i++) { t.pantallas[i] = new GameObject("Pantalla" + i); t.pantallas[i].SetActive(false); }
            t.textoAvanzar = EscenaMenu.Ruta(new GameObject("PanelAvanzar").transform, "Texto").AddComponent<TMPro.TextMeshProUGUI>();
            var escoger = new GameObject("JugadorEscogerCoche");
            escoger.SetActive(false);
            t.escogerCoche = escoger.AddComponent<JugadorEscogerCoche>();
            Engine.FillPlaceholders(t.escogerCoche);
            t.escogerCoche.esPantallaTutorial = true;
            return t;
        }

        static void Aceptar()
        {
            AccionesJugador.instance.aceptar = true;
            Engine.Step();
            AccionesJugador.instance.aceptar = false;
        }

        [Fact]
        public void Tutorial_al_volver_de_la_carrera_felicita_avanza_con_aceptar_y_al_acabar_queda_hecho_y_va_al_menu()
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            var t = Tutorial();
            Engine.RunSeconds(2);
            Assert.True(t.pantallas[11].activeSelf);
            Assert.Equal("Congratulations! You have finished your first race.", t.chicaEscritura.GetComponent<UnityEngine.UI.Text>().text);
            for (int i = 0; i < 4; i++) { Aceptar(); Engine.RunSeconds(6); }
            Assert.Equal(2, PersistentDataManager.GetInt("haHechoTutorial", -1));
            Engine.RunSeconds(3);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
        }

        [Fact]
        public void Tutorial_la_primera_vez_cuenta_la_visita_y_acaba_en_la_carrera_de_prueba()
        {
            var t = Tutorial();
            Assert.Equal(1, PersistentDataManager.GetInt("vecesQueHaPasadoPorElTutoSinHacerlo", 0));
            for (int i = 0; i < 12 && Engine.LoadedSceneName != "Inicio"; i++) { Engine.RunSeconds(3); Aceptar(); }
            Assert.Equal("Inicio", Engine.LoadedSceneName);
            Assert.Equal("23_FirstDrive", Config.circuito[0]);
            Assert.Equal(Config.ModosDeJuego.carreraRapida, Config.modoDeJuego);
            Assert.Equal(0, PersistentDataManager.GetInt("haHechoTutorial", 0));
        }

        [Fact]
        public void Tutorial_saltado_dos_veces_sin_hacerlo_va_directo_al_menu()
        {
            PersistentDataManager.SetInt("vecesQueHaPasadoPorElTutoSinHacerlo", 1);
            Tutorial();
            Engine.RunSeconds(3);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
            Assert.Equal(2, PersistentDataManager.GetInt("haHechoTutorial", 0));
        }

        [Fact]
        public void Ayuda_de_controles_muestra_el_panel_del_mando_en_uso()
        {
            var im = EscenaMenu.Objeto<InputManager>();
            var d = im.dispositivo;
            d.tipoDeSensor = InputManager.TipoSensores.mandoSwitch;
            im.dispositivo = d;
            Config.configInput = Config.ConfigsInput.Mando;
            Config.juegoSinVR = true;
            var go = new GameObject("TutorialControles");
            go.SetActive(false);
            var ayuda = go.AddComponent<TutorialControles>();
            Engine.FillPlaceholders(ayuda);
            foreach (var f in typeof(TutorialControles).GetFields())
                if (f.GetValue(ayuda) is GameObject panel) panel.SetActive(false);
            var reset = EscenaMenu.Ruta(ayuda.panelMando_Switch.transform, "ResetCamera");
            var atras = EscenaMenu.Ruta(ayuda.panelMando_Switch.transform, "MirarAtras");
            atras.SetActive(false);
            go.SetActive(true);
            Engine.Step();
            Assert.True(ayuda.panelMando_Switch.activeSelf);
            Assert.False(ayuda.panelMando_Xbox.activeSelf);
            Assert.False(ayuda.panelTeclado.activeSelf);
            Assert.True(atras.activeSelf);
            Assert.False(reset.activeSelf);
        }
    }
}
