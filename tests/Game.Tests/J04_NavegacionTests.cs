using StandIn;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    // J4: moving between menu screens and buttons, by keys or pad, cursor and laser; back and quit.
    public class J04_NavegacionTests : PruebaMotor
    {
        static BotonOvaloGenerico Boton(string nombre)
        {
            var go = Engine.CreateSceneObject(nombre, typeof(BotonOvaloGenerico));
            return go.GetComponent<BotonOvaloGenerico>();
        }

        [Fact]
        public void ConBotones_el_pad_mueve_el_foco_y_aceptar_ejecuta_el_boton()
        {
            Engine.CreateSceneObject("ManagerMenu", typeof(ManagerMenu));
            var acciones = Crear<AccionesJugador>();
            var a = Boton("a"); var b = Boton("b");
            a.botonDerecha = b; b.botonIzquierda = a;
            var menu = Engine.CreateSceneObject("Menu", typeof(ControladorMenu), typeof(ControladorMenuConBotones)).GetComponent<ControladorMenuConBotones>();
            Poner(menu, "botonActual", a);
            a.accionBotonDerecha.AddListener(() => menu.SiguienteBoton((int)ControladorMenuConBotones.Direcciones.derecha));
            int clics = 0;
            b.accionBoton.AddListener(() => clics++);
            Engine.RunSeconds(0.5f);
            acciones.movimientoEnUI = new Vector2(1, 0);
            Engine.RunSeconds(0.4f);
            acciones.movimientoEnUI = Vector2.zero;
            Assert.Same(b, menu.GetBotonActual());
            Assert.True(b.enFocus);
            Assert.False(a.enFocus);
            Engine.RunSeconds(0.4f);
            acciones.aceptar = true;
            Engine.Step();
            acciones.aceptar = false;
            Engine.RunSeconds(1f);
            Assert.Equal(1, clics);
        }

        [Fact]
        public void ConBotones_al_subir_se_salta_los_botones_bloqueados_o_apagados()
        {
            Engine.CreateSceneObject("ManagerMenu", typeof(ManagerMenu));
            var a = Boton("a"); var b = Boton("b"); var c = Boton("c"); var d = Boton("d");
            a.botonArriba = b; b.botonArriba = c; c.botonArriba = d;
            b.bloqueado = true;
            c.gameObject.SetActive(false);
            var menu = Engine.CreateSceneObject("Menu", typeof(ControladorMenu), typeof(ControladorMenuConBotones)).GetComponent<ControladorMenuConBotones>();
            Poner(menu, "botonActual", a);
            menu.SiguienteBoton((int)ControladorMenuConBotones.Direcciones.arriba);
            Assert.Same(d, menu.GetBotonActual());
            Assert.True(d.enFocus);
            Assert.False(a.enFocus);
            menu.SiguienteBoton((int)ControladorMenuConBotones.Direcciones.derecha);
            Assert.Same(d, menu.GetBotonActual());
        }

        [Fact]
        public void Laser_de_la_mano_enfoca_el_boton_al_que_apunta_y_el_clic_lo_ejecuta()
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;
            Crear<AccionesJugador>();
            var boton = Boton("Jugar");
            boton.gameObject.tag = "botoncito";
            boton.gameObject.AddComponent<BoxCollider>();
            boton.transform.position = new Vector3(0, 1, 5);
            int clics = 0;
            boton.accionBoton.AddListener(() => clics++);
            var jugador = new GameObject("Player");
            jugador.transform.localPosition = new Vector3(0, 1, 0);
            var mano = EscenaMenu.Ruta(jugador.transform, "Controller (right)/Modelo/Mano");
            mano.SetActive(false);
            Engine.FillPlaceholders(mano.AddComponent<EjemploManoRayo>());
            mano.SetActive(true);
            Engine.RunSeconds(0.2f);
            Assert.True(boton.enFocus);
            AccionesJugador.instance.clickEnUIUp = true;
            Engine.Step();
            AccionesJugador.instance.clickEnUIUp = false;
            Engine.RunSeconds(1);
            Assert.Equal(1, clics);
            mano.transform.localEulerAngles = new Vector3(0, 90, 0);
            Engine.RunSeconds(0.5f);
            Assert.False(boton.enFocus);
        }
    }
}
