using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J5: pop-up messages in the current language and what their buttons do.
    public class J05_PopUpTests : PruebaMotor
    {
        [Fact]
        public void PopUp_salir_pregunta_en_el_idioma_actual_y_su_boton_cierra_el_juego()
        {
            PersistentDataManager.SetString("Language", "English");
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<LoadingCamera>();
            var menu = EscenaMenu.MenuPlano();
            menu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Salir);
            var popUp = menu.mensajePopUp.transform;
            Assert.True(popUp.gameObject.activeSelf);
            Assert.Equal("Do you want to quit the game?", popUp.Find("Fondo/FondoBlanco/Txt_WarningPlayer").GetComponent<TextMeshProUGUI>().text);
            Assert.True(popUp.Find("BotonesSalir").gameObject.activeSelf);
            Assert.False(popUp.Find("BotonesStandard").gameObject.activeSelf);
            Assert.False(Engine.QuitRequested);
            menu.mensajePopUp.AccionBotonSalir();
            Engine.RunSeconds(3);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void Comprar_un_circuito_que_cuesta_mas_que_las_monedas_abre_el_panel_sin_dinero()
        {
            EscenaMenu.Persistentes();
            var ui = EscenaMenu.MenuCursores();
            ui.botonCerrarNoMoney = EscenaMenu.BotonCursor("CerrarNoMoney", ui.transform);
            var offline = (ManagerPantallaProgresoOffline)ui.pantallaProgresoOffline;
            var ficha = ScriptableObject.CreateInstance<FichaCircuito>();
            ficha.nombreDeMiEscena = "05_Catalunya_MD";
            offline.circuitos = new[] { ficha };
            Engine.RunSeconds(1);
            var progreso = Progreso.PlayerProgreso.instance;
            progreso.monedas = 100;
            var antes = ui.controladorCursores.botonAcual;
            offline.ComprarCircuito();
            Assert.True(ui.popUpNotienesDinero.activeSelf);
            Assert.Same(ui.botonCerrarNoMoney, ui.controladorCursores.botonAcual);
            Assert.Equal(100, progreso.monedas);
            Assert.DoesNotContain(2, progreso.circuitosDesbloqueados);
            ui.CerrarPopUpNoTienesDinero();
            Assert.False(ui.popUpNotienesDinero.activeSelf);
            Assert.Same(antes, ui.controladorCursores.botonAcual);
        }

        [Fact]
        public void PopUp_de_experiencia_compone_el_texto_con_los_puntos_y_cerrar_lo_oculta()
        {
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<LoadingCamera>();
            var menu = EscenaMenu.MenuPlano();
            Progreso.PlayerProgreso.instance.puntosXp = 120;
            int necesarios = menu.infoParaMenu.experienciaParaSiguienteNivel;
            menu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MasExperiencia);
            var texto = menu.mensajePopUp.transform.Find("Fondo/FondoBlanco/Txt_WarningPlayer").GetComponent<TextMeshProUGUI>().text;
            Assert.Equal("Complete missions to earn XP. With enough XP you reach the next level and open its rewards. XP needed: " + necesarios + ", you have 120.", texto);
            Assert.True(menu.mensajePopUp.transform.Find("BotonesStandard").gameObject.activeSelf);
            menu.mensajePopUp.Cerrar();
            Engine.RunSeconds(1);
            Assert.False(menu.mensajePopUp.gameObject.activeSelf);
            Assert.False(menu.mensajePopUp.transform.Find("BotonesStandard").gameObject.activeSelf);
        }

        [Fact]
        public void Los_mensajes_ponen_el_precio_el_rango_y_los_niveles_donde_va_cada_valor()
        {
            PersistentDataManager.SetString("Language", "English");
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<LoadingCamera>();
            var menu = EscenaMenu.MenuPlano();
            var texto = menu.mensajePopUp.transform.Find("Fondo/FondoBlanco/Txt_WarningPlayer").GetComponent<TextMeshProUGUI>();
            menu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmacionDeCompra, "350", 2);
            Assert.Equal("Do you want to buy this horn for 350$?", texto.text);
            menu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.RangoNecesarioCascos, "", 12);
            Assert.Equal("This helmet unlocks at rank 12 or higher. Keep racing!", texto.text);
            menu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.UpgradeCoche, "10");
            Assert.Equal("For this difficulty your car should be at level 10. It is at level 1 now. Upgrade it in the garage!", texto.text);
        }
    }
}
