using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J3: the developer launcher (SelectorCoche) and the arcade launcher (SeleccionArcade) fill Config, save the choices and start a race.
    public class J03_LanzadoresTests : PruebaArranque
    {
        static void Managers()
        {
            Escena<LoadingCamera>();
            Escena<InputManager>();
            Escena<ManagerCalidad>();
            Escena<Progreso.DataController>();
            Escena<Progreso.PlayerProgreso>();
        }

        static Dropdown Numeros(string nombre, int hasta)
        {
            var d = new GameObject(nombre).AddComponent<Dropdown>();
            d.captionText = new GameObject("Label").AddComponent<Text>();
            var l = new List<string>();
            for (int i = 0; i <= hasta; i++) l.Add(i.ToString());
            d.AddOptions(l);
            return d;
        }

        static SelectorCoche Selector()
        {
            Managers();
            var toggles = new Toggle[9];
            for (int i = 0; i < 9; i++) toggles[i] = new GameObject("pw" + i).AddComponent<Toggle>();
            var s = Escena<SelectorCoche>(x =>
            {
                x.dropCantIAs = Numeros("IAs", 7);
                x.dropCantJugOnline = Numeros("JugOnline", 4);
                x.mascaraPowerUps = toggles;
            });
            Engine.RunFrames(2);
            return s;
        }

        [Fact]
        public void SelectorCoche_con_Return_llena_Config_guarda_lo_elegido_y_carga_el_circuito()
        {
            var s = Selector();
            s.dropEscenas.value = 1;
            s.dropCircuitos.value = 4;
            s.dropCoches.value = 3;
            s.dropCantIAs.value = 5;
            s.mascaraPowerUps[2].isOn = false;
            s.sliderNumeroVueltas.maxValue = 5;
            s.sliderNumeroVueltas.value = 3;
            s.vr.isOn = false;
            Engine.PressKey(KeyCode.Return);
            Engine.RunSeconds(1.5f);
            Assert.Equal("05_Catalunya_MD", Config.circuito[0]);
            Assert.Equal(5, Config.cantidadDeIAs);
            Assert.Equal(3, Config.numeroVueltas[0]);
            Assert.Equal(8, Config.powerupsEnCarrera[0].Length);
            Assert.DoesNotContain((Powerup.TipoPowerup)2, Config.powerupsEnCarrera[0]);
            Assert.Equal(Config.ConfigsInput.teclado, Config.configInput);
            Assert.True(Config.juegoSinVR);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
            Engine.ReloadPlayerPrefs();
            PersistentDataManager.LoadData();
            Assert.Equal(4, PersistentDataManager.GetInt("valorInicialCircuitos"));
            Assert.Equal(3, PersistentDataManager.GetInt("CochePersonal"));
            Assert.Equal("110111111", PersistentDataManager.GetString("valorInicialMascaraPowerUps"));
        }

        [Fact]
        public void SelectorCoche_sin_vueltas_elegidas_deja_las_del_circuito_y_no_empieza_dos_veces()
        {
            var s = Selector();
            s.dropEscenas.value = 1;
            s.Empezar();
            Assert.Equal(-1, Config.numeroVueltas[0]);
            s.dropCircuitos.value = 6;
            s.Empezar();
            Assert.Equal("01_Melbourne_MD", Config.circuito[0]);
        }

        [Fact]
        public void SelectorCoche_hacia_el_menu_no_toca_coche_ni_circuito_y_deja_el_progreso_para_el_menu()
        {
            var s = Selector();
            s.dropCircuitos.value = 6;
            s.Empezar();
            Engine.RunSeconds(1.5f);
            Assert.Equal("", Config.circuito[0]);
            Assert.Equal(12, PersistentDataManager.GetInt("valorInicialEnemigos"));
            Assert.True(Progreso.PlayerProgreso.instance == null);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
        }

        // The arcade launcher as its panel holds it: under the arcade canvas, with its power-up, circuit, team and panel buttons.
        static SeleccionArcade Arcade()
        {
            Managers();
            J02_EleccionMandoTests.Sofa();
            var panel = new GameObject("PanelArcade");
            panel.transform.SetParent(new GameObject("CanvasArcade").transform);
            var go = new GameObject("SeleccionArcade");
            go.SetActive(false);
            go.transform.SetParent(panel.transform);
            var a = go.AddComponent<SeleccionArcade>();
            a.powerups = new BotonPwUpCarreraRapida[9];
            for (int i = 0; i < 9; i++)
            {
                var b = a.powerups[i] = Escena<BotonPwUpCarreraRapida>(x => x.m_tipoPwUp = (Powerup.TipoPowerup)i);
                foreach (var hijo in new[] { "ConFocus", "SinFocus", "ImagenPwUp" }) new GameObject(hijo, typeof(Image)).transform.SetParent(b.transform);
            }
            a.circuitos = new BotonMenuArcade[22];
            for (int i = 0; i < 22; i++) a.circuitos[i] = Escena<BotonMenuArcade>();
            a.escuderias = new GameObject[10];
            for (int i = 0; i < 10; i++) a.escuderias[i] = new GameObject("escuderia" + i, typeof(Image));
            a.m_controladorTeclado = Escena<ControladorPanelTecladoArcade>();
            var area = new GameObject("InputArea", typeof(RectTransform));
            area.transform.SetParent(a.m_controladorTeclado.transform);
            new GameObject("Txt_Input", typeof(TMPro.TextMeshProUGUI)).transform.SetParent(area.transform);
            a.inputIp = Hondo("PanelIp/Fila/Campo/Txt_Ip", go.transform);
            a.text_EfectoVignette = Hondo("FilaVignette/Boton/Txt_Vignette", go.transform);
            a.paneles = new[] { new GameObject("coches"), new GameObject("opciones"), new GameObject("partida") };
            Engine.FillPlaceholders(a);
            go.SetActive(true);
            Engine.RunFrames(1);
            return a;
        }

        // A text deep in the panel, where the code reaches its row or panel through its parents.
        static TMPro.TextMeshProUGUI Hondo(string ruta, Transform padre)
        {
            foreach (var nombre in ruta.Split('/')) { var t = new GameObject(nombre).transform; t.SetParent(padre); padre = t; }
            return padre.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        }

        [Fact]
        public void SeleccionArcade_coche_circuito_y_powerups_elegidos_y_Empezar_llenan_Config_guardan_y_cargan_la_carrera()
        {
            var a = Arcade();
            a.IniciarPorMenuArcade();
            a.ElegirCoche(5);
            a.AccionBotonVR();
            a.AbrirPanelPartida(0);
            a.AgregarQuitarCircuito(1);
            a.AgregarQuitarPowerUps(3);
            a.Empezar();
            Assert.Equal("05_Catalunya_MD", Config.circuito[0]);
            Assert.Equal("", Config.circuito[1]);
            Assert.Equal(Config.ModosDeJuego.carreraRapida, Config.modoDeJuego);
            Assert.Equal(7, Config.cantidadDeIAs);
            Assert.Equal(8, Config.powerupsEnCarrera[0].Length);
            Assert.DoesNotContain((Powerup.TipoPowerup)3, Config.powerupsEnCarrera[0]);
            Assert.Equal("1", PersistentDataManager.GetString("CircuitosSeleccionadosCarreraRapida"));
            Assert.Equal("111011111", PersistentDataManager.GetString("powerUpsCarreraRapida"));
            Assert.Equal(5, PersistentDataManager.GetInt("CochePersonalCarreraRapida"));
            Assert.True(Config.juegoSinVR);
            Assert.Equal(0, PersistentDataManager.GetInt("valorInicialVr"));
            Engine.RunSeconds(19);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
        }

        [Fact]
        public void SeleccionArcade_sin_circuitos_elegidos_corre_un_torneo_de_tres_al_azar()
        {
            var a = Arcade();
            a.IniciarPorMenuArcade();
            a.AbrirPanelPartida(0);
            a.Empezar();
            Assert.NotEqual("", Config.circuito[2]);
            Assert.Equal("", Config.circuito[3]);
            Assert.Equal(3, new HashSet<string>(Config.circuito).Count - 1);
            Assert.Equal(3, PersistentDataManager.GetString("CircuitosSeleccionadosCarreraRapida").Split(',').Length);
        }

        [Fact]
        public void SeleccionArcade_al_volver_a_entrar_no_duplica_powerups_y_respeta_las_fusiones_apagadas()
        {
            PersistentDataManager.SetInt("QuieroFusiones", 0);
            var a = Arcade();
            a.IniciarPorMenuArcade();
            a.CerrarMenuArcadeYVovlerAlPanelInicio();
            a.IniciarPorMenuArcade();
            a.AbrirPanelPartida(0);
            a.Empezar();
            Assert.Equal(9, Config.powerupsEnCarrera[0].Length);
            Assert.False(Config.carreraConFusiones[0]);
        }
    }
}
