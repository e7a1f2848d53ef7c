using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J8: the player profile: name and plate on the keyboards, flag, stats.
    public class J08_PerfilTests : PruebaMotor
    {
        UIManager ui;
        ManagerPantallaRango rango;

        ManagerPantallaRango AbrirPerfil()
        {
            EscenaMenu.Persistentes();
            ui = EscenaMenu.MenuCursores();
            rango = (ManagerPantallaRango)ui.pantallaRango;
            foreach (var campo in new[] { "botonMayusEnTeclado", "botonMinusEnTeclado", "botonNombre", "botonMatricula" })
                Poner(rango, campo, EscenaMenu.BotonCursor(campo, rango.transform));
            rango.botonMayus = new[] { EscenaMenu.BotonCursor("Mayus", rango.transform).gameObject, EscenaMenu.BotonCursor("Minus", rango.transform).gameObject };
            Engine.RunSeconds(1);
            ui.IrRango();
            Engine.Step();
            return rango;
        }

        // A key of the on-screen keyboard: its click writes its letter.
        BotonUICursores Tecla(string letra)
        {
            var b = EscenaMenu.BotonCursor("Tecla" + letra, rango.panelTeclado.transform);
            b.GetComponent<BotonUI>().EnClick.AddListener(() => rango.PonerLetra(letra));
            return b;
        }

        [Fact]
        public void Perfil_escribe_el_nombre_con_teclas_en_pantalla_y_teclado_y_al_aceptar_lo_guarda()
        {
            PersistentDataManager.SetString("NombreJugador", "Jo");
            AbrirPerfil();
            rango.AbrirTecladoNombre();
            Assert.True(rango.panelTeclado.activeSelf);
            Assert.Equal("Jo", rango.textoTemporal.text);
            rango.Borrar();
            rango.Borrar();
            Tecla("A").CkickEnBoton();
            Engine.PressKey(KeyCode.N);
            Engine.Step();
            Tecla("x").CkickEnBoton();
            rango.Borrar();
            Engine.PressKey(KeyCode.A);
            Engine.Step();
            Assert.Equal("Ana", rango.textoTemporal.text);
            rango.Ok();
            Assert.False(rango.panelTeclado.activeSelf);
            Assert.Equal("Ana", PersistentDataManager.GetString("NombreJugador", ""));
            Assert.EndsWith(": Ana", rango.textoNombreJugador.text);
        }

        // An on-screen key: its background image and label, writing to the panel; a key with no character runs its action.
        static BotonTeclado TeclaPanel(ControladorPanelTeclado panel, string letra, UnityEngine.Events.UnityAction accion = null)
        {
            var go = new GameObject("Tecla" + letra);
            go.SetActive(false);
            go.transform.SetParent(panel.transform, false);
            go.AddComponent<UnityEngine.UI.Image>();
            var etiqueta = new GameObject("Texto");
            etiqueta.transform.SetParent(go.transform, false);
            etiqueta.AddComponent<TMPro.TextMeshProUGUI>().text = letra;
            var tecla = go.AddComponent<BotonTeclado>();
            Engine.FillPlaceholders(tecla);
            Poner(tecla, "m_Controlador", panel);
            Poner(tecla, "teclaNoCaracter", accion != null);
            if (accion != null) tecla.accionBoton.AddListener(accion);
            go.SetActive(true);
            return tecla;
        }

        // The on-screen keyboard panel of the player-info screen, set up as that screen does on opening.
        static ControladorPanelTeclado PanelTeclado(out ControladorMenuPlayerInfo info)
        {
            info = EscenaMenu.Objeto<ControladorMenuPlayerInfo>("PantallaInfoJugador");
            var panelGo = new GameObject("PanelTeclado");
            panelGo.transform.SetParent(info.transform, false);
            EscenaMenu.Ruta(panelGo.transform, "InputArea").AddComponent<RectTransform>();
            EscenaMenu.Ruta(panelGo.transform, "InputArea/Txt_Input").AddComponent<TMPro.TextMeshProUGUI>();
            var panel = panelGo.AddComponent<ControladorPanelTeclado>();
            panel.Inicializar();
            return panel;
        }

        static void Pulsar(BotonTeclado tecla)
        {
            tecla.EjecutarAccion();
            Engine.RunSeconds(0.3f);
        }

        [Fact]
        public void PanelTeclado_escribe_la_matricula_tecla_a_tecla_con_mayusculas_borrar_y_limite_y_la_guarda()
        {
            EscenaMenu.Persistentes();
            var panel = PanelTeclado(out var info);
            var panelGo = panel.gameObject;
            info.matriculaJugador = "";
            panel.AbrirTeclado(1);
            var a = TeclaPanel(panel, "a");
            var b = TeclaPanel(panel, "b");
            var mayus = TeclaPanel(panel, "Shift", panel.AccionBotonMayusculas);
            var borrar = TeclaPanel(panel, "Del", panel.AccionBotonBorrar);
            var ok = TeclaPanel(panel, "Ok", panel.AccionBotonAceptarTexto);
            var texto = panelGo.transform.Find("InputArea/Txt_Input").GetComponent<TMPro.TextMeshProUGUI>();
            Pulsar(a); Pulsar(mayus); Pulsar(b); Pulsar(a);
            Assert.Equal("aBA", texto.text);
            Assert.Equal("B", b.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text);
            Pulsar(borrar);
            Pulsar(b); Pulsar(b); Pulsar(b); Pulsar(b);
            Assert.Equal("aBBBB", texto.text);
            Pulsar(ok);
            Assert.Equal("aBBBB", info.txt_MatriculaJugador.text);
            Assert.Equal("aBBBB", Progreso.PlayerProgreso.instance.GetMatriculaDelJugador());
        }

        [Fact]
        public void Perfil_muestra_las_estadisticas_guardadas_y_guarda_la_bandera_elegida()
        {
            PersistentDataManager.SetInt("PartidasOfflineJugadas", 7);
            PersistentDataManager.SetInt("PartidasRapidasJugadas", 3);
            AbrirPerfil();
            var progreso = Progreso.PlayerProgreso.instance;
            progreso.cochesDesbloqueados = new System.Collections.Generic.List<int> { 1, 2 };
            progreso.accesoriosDesbloqueados = new System.Collections.Generic.List<int> { 1 };
            progreso.claxonsDesbloqueados = new System.Collections.Generic.List<int>();
            progreso.particulasDerrapesDesbloqueados = new System.Collections.Generic.List<int>();
            rango.ActualizarEstadisticas();
            Assert.EndsWith(": 7", rango.textoPartidasProgresoOfflineJugadas.text);
            Assert.EndsWith(": 3", rango.textoPartidasCarreraRapidaJugadas.text);
            Assert.EndsWith(": 0%", rango.textoPorcentajeTrofeos.text);
            Assert.Equal((2 * 10 + 1 * 2) * 100 / 820, ui.DimePorcentajeTaller());

            rango.CambiarMiBandera("flag_es");
            Assert.Equal("flag_es", PersistentDataManager.GetString("MiPais", ""));
            Assert.Equal("flag_es", rango.miBandera.sprite.name);
        }

        [Fact]
        public void PanelTeclado_nombre_vacio_da_un_nombre_de_jugador_y_un_codigo_promocional_no_da_nada()
        {
            GameServer.Start();
            try
            {
                EscenaMenu.Persistentes();
                var panel = PanelTeclado(out var info);
                var cis = EscenaMenu.Objeto<ControlInfoServidor>();
                cis.onPromocodeComprobado = cis.onPromocodeComprobado ?? new UnityEngine.Events.UnityEvent();
                info.m_ControladorMenu.controlInfoServidor = cis;
                var texto = panel.transform.Find("InputArea/Txt_Input").GetComponent<TMPro.TextMeshProUGUI>();
                var ok = TeclaPanel(panel, "Ok", panel.AccionBotonAceptarTexto);
                info.nombreJugador = "";
                panel.AbrirTeclado(0);
                Pulsar(ok);
                Assert.Matches("^Player [0-9]{5}$", PersistentDataManager.GetString("NombreJugador", ""));
                Assert.Equal(PersistentDataManager.GetString("NombreJugador", ""), info.txt_NombreJugador.text);

                var progreso = Progreso.PlayerProgreso.instance;
                int monedas = progreso.monedas;
                panel.AbrirTeclado(0);
                texto.text = "M12345678";
                Pulsar(ok);
                Engine.RunSeconds(1);
                Assert.Equal(monedas, progreso.monedas);
                Assert.Equal("M12345678", PersistentDataManager.GetString("NombreJugador", ""));
                Assert.Equal(Config.Monetizacion.Premium, Config.monetizacion);
            }
            finally { GameServer.Stop(); }
        }

        [Fact]
        public void PanelTeclado_id_de_amigos_vacio_se_acepta_sin_cambiar_la_sala()
        {
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<ManagerMenu>();
            var panel = PanelTeclado(out _);
            panel.AbrirTeclado(2);
            panel.AccionBotonAceptarTexto();
            Assert.Equal(-1, ManagerMenu.instance.idOnlineConAmigos);
        }
    }
}
