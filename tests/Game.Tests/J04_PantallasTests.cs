using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J04_PantallasTests : PruebaMotor
    {
        [Fact]
        public void UIManager_abre_opciones_vuelve_al_menu_y_desde_el_menu_sale()
        {
            EscenaMenu.Persistentes();
            var ui = EscenaMenu.MenuCursores();
            Engine.RunSeconds(1);
            Progreso.PlayerProgreso.instance.monedas = 1234;
            ui.IrConfig();
            Assert.Equal("1234$", ui.textoDinero.text);
            Assert.StartsWith("RANK 0", ui.numeroRango.text);
            Assert.True(ui.pantallaConfig.gameObject.activeSelf);
            Assert.False(ui.pantallaMainMenu.gameObject.activeSelf);
            ui.SalirDeMenuActual();
            Assert.True(ui.pantallaMainMenu.gameObject.activeSelf);
            Assert.False(ui.pantallaConfig.gameObject.activeSelf);
            Assert.False(Engine.QuitRequested);
            ui.SalirDeMenuActual();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void Cursores_el_pad_cambia_de_boton_y_aceptar_hace_clic_en_el_enfocado()
        {
            EscenaMenu.Persistentes();
            var ui = EscenaMenu.MenuCursores();
            var cursores = ui.controladorCursores;
            var a = ui.pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla;
            var b = EscenaMenu.BotonCursor("Opciones", ui.pantallaMainMenu.transform);
            a.siguienteBotonDerecha = b; b.siguienteBotonIzquierda = a;
            int clics = 0;
            b.GetComponent<BotonUI>().EnClick.AddListener(() => clics++);
            Engine.RunSeconds(1);
            Assert.Same(a, cursores.botonAcual);
            AccionesJugador.instance.movimientoEnUI = new Vector2(1, 0);
            Engine.Step();
            AccionesJugador.instance.movimientoEnUI = Vector2.zero;
            Assert.Same(b, cursores.botonAcual);
            Assert.True(b.enFoco);
            AccionesJugador.instance.aceptar = true;
            Engine.Step();
            AccionesJugador.instance.aceptar = false;
            Engine.RunSeconds(0.3f);
            Assert.Equal(0, clics);
            Engine.RunSeconds(0.5f);
            Assert.Equal(1, clics);
        }
    }
}
