using Rewired;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // J2: the first scene, ControladorSofaPc: the devices are detected, one is chosen, applied and the next scene loads.
    public class J02_EleccionMandoTests : PruebaArranque
    {
        // The first scene as the code finds it: the managers, the camera under its rig, the pilots, the hidden panels.
        internal static ControladorSofaPc Sofa(System.Action<ControladorSofaPc> ademas = null)
        {
            SceneManager.LoadScene("EscenaSofa_Pc");
            if (!LoadingCamera.instance) Escena<LoadingCamera>();
            if (!InputManager.instance) Escena<InputManager>();
            var escena = new GameObject("EscenaSofa");
            new GameObject("Pilotos").transform.SetParent(escena.transform);
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(escena.transform);
            var sofa = Escena<ControladorSofaPc>(s =>
            {
                s.canvasSeleccionJoystick = Oculto("canvasSeleccionJoystick");
                s.canvasSeleccionRotacion = Oculto("canvasSeleccionRotacion");
                s.panelesVolante = Oculto("panelesVolante");
                s.mensajeAlertaMandos = Oculto("mensajeAlertaMandos");
                ademas?.Invoke(s);
            });
            sofa.controlesJugadorSofa = null;
            return sofa;
        }

        internal static GameObject Oculto(string nombre)
        {
            var go = new GameObject(nombre);
            go.SetActive(false);
            return go;
        }

        [Fact]
        public void Con_el_teclado_y_Return_se_aplica_el_teclado_y_se_carga_el_tutorial()
        {
            var sofa = Sofa();
            Engine.RunSeconds(3.1f);
            Assert.True(sofa.imgVolanteDES.activeSelf);
            Assert.True(sofa.imgMandoDES.activeSelf);
            Assert.False(sofa.imgTecladoDes.activeSelf);
            string salida = Salida(() => { Engine.PressKey(KeyCode.Return); Engine.RunSeconds(2); });
            Assert.DoesNotContain("OpenURL", salida); // choosing sends no controller report
            Assert.Equal(Config.ConfigsInput.teclado, Config.configInput);
            Assert.Equal(Config.InputEnMenu.Teclas, Config.inputMenu);
            Assert.Equal(Config.ConfigsInput.teclado, InputManager.instance.dispositivo.jugandoConInput);
            Assert.Equal("Mando_TriggerDerecho_Teclado", InputManager.instance.dispositivo.inputGasStr);
            Assert.Equal("Teclado", ReInput.mapping.GetMapCategory(sofa.player.controllers.maps.GetFirstElementMapWithAction("Acelerar", true).controllerMap.categoryId).name);
            Assert.Equal("EscenaTutorial", Engine.LoadedSceneName);
        }

        [Fact]
        public void Return_antes_de_terminar_la_carga_no_elige_nada()
        {
            var sofa = Sofa();
            Engine.RunSeconds(1);
            Engine.PressKey(KeyCode.Return);
            Engine.RunSeconds(2);
            Assert.Equal(Config.ConfigsInput.ninguno, InputManager.instance.dispositivo.jugandoConInput);
            Assert.NotEqual("EscenaTutorial", Engine.LoadedSceneName);
        }

        [Fact]
        public void Con_un_mando_conectado_su_boton_elige_el_mando_y_tras_el_tutorial_va_al_menu()
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            Engine.SetJoystickNames("Xbox Wireless Controller");
            var sofa = Sofa();
            Engine.RunSeconds(3.1f);
            Assert.False(sofa.imgMandoDES.activeSelf);
            Engine.HoldKey(KeyCode.Joystick1Button3);
            Engine.RunSeconds(2);
            Assert.Equal(Config.ConfigsInput.Mando, Config.configInput);
            Assert.Equal(InputManager.TipoSensores.mandoXbox, InputManager.instance.dispositivo.tipoDeSensor);
            Assert.Equal("Mando_TriggerDerecho_J1", InputManager.instance.dispositivo.inputGasStr);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
        }

        [Fact]
        public void Un_volante_desconocido_pregunta_volante_o_mando_y_muestra_sus_paneles_antes_de_empezar()
        {
            Engine.SetJoystickNames("FANATEC CSL Elite Wheel Base");
            var sofa = Sofa();
            Engine.RunSeconds(3.1f);
            Assert.Equal(2, sofa.cantControlesDesconocidos);
            Engine.HoldKey(KeyCode.Joystick1Button0);
            Engine.RunFrames(2);
            Engine.ReleaseKey(KeyCode.Joystick1Button0);
            Engine.RunFrames(2);
            Assert.True(sofa.canvasSeleccionJoystick.activeSelf);
            sofa.SeleccionarConMenuJoystick(true);
            Assert.True(sofa.panelesVolante.activeSelf);
            sofa.IniciarJuego();
            Engine.RunSeconds(2);
            Assert.Equal(Config.ConfigsInput.Volante, Config.configInput);
            Assert.Equal("Thrust_Gas_J1", InputManager.instance.dispositivo.inputGasStr);
            Assert.Equal("EscenaTutorial", Engine.LoadedSceneName);
        }

        [Fact]
        public void Con_mas_de_nueve_mandos_sin_nombre_reinicia_y_con_nombre_avisa()
        {
            var nombres = new string[10];
            for (int i = 0; i < 10; i++) nombres[i] = i < 9 ? "Pad " + i : "";
            Engine.SetJoystickNames(nombres);
            Sofa();
            Engine.RunSeconds(3.1f);
            Assert.True(Engine.QuitRequested);

            Engine.Reset();
            for (int i = 0; i < 10; i++) nombres[i] = "Pad " + i;
            Engine.SetJoystickNames(nombres);
            var sofa = Sofa();
            Engine.RunSeconds(3.1f);
            Assert.True(sofa.mensajeAlertaMandos.activeSelf);
            Assert.False(Engine.QuitRequested);
        }
    }
}
