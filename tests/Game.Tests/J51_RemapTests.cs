using Rewired;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J51: RemapingControles rebinds an action to a new key, reset restores the defaults, the bindings are saved.
    public class J51_RemapTests : PruebaPlataforma
    {
        public J51_RemapTests() { Config.configInput = Config.ConfigsInput.teclado; }

        // A row of the controls panel: backgrounds (normal, focus, listening) and the button's text.
        static TextMeshProUGUI Fila(Transform padre, int i)
        {
            var fila = new GameObject("Fila" + i).transform;
            fila.SetParent(padre);
            var fondos = new GameObject("Fondos").transform;
            fondos.SetParent(fila);
            for (int f = 0; f < 3; f++) new GameObject("Fondo" + f).transform.SetParent(fondos);
            var boton = new GameObject("Boton").transform;
            boton.SetParent(fila);
            var texto = new GameObject("Texto").AddComponent<TextMeshProUGUI>();
            texto.transform.SetParent(boton);
            return texto;
        }

        static RemapingControles.BotonesControles Panel(Transform padre, string nombre, int filas)
        {
            var c = new GameObject(nombre);
            c.transform.SetParent(padre);
            var textos = new GameObject("Textos").transform;
            textos.SetParent(c.transform);
            new GameObject("ResetCamera").transform.SetParent(textos);
            new GameObject("MirarAtras").transform.SetParent(textos);
            var b = new RemapingControles.BotonesControles { Contenedor = c, botones = new TextMeshProUGUI[filas] };
            for (int i = 0; i < filas; i++) b.botones[i] = Fila(c.transform, i);
            return b;
        }

        static RemapingControles PantallaRemap()
        {
            var raiz = new GameObject("Menu");
            raiz.SetActive(false);
            var menu = raiz.AddComponent<ControladorMenu>();
            menu.enabled = false;
            menu.barraSuperior = new GameObject("BarraSuperior").AddComponent<ControladorBarraSuperior>();
            menu.barraSuperior.accionBotonCerrar = new UnityEvent();
            var r = raiz.AddComponent<RemapingControles>();
            r.imagenFondo = new GameObject("Fondo").AddComponent<Image>();
            r.texto = new GameObject("Texto");
            r.texto2 = new GameObject("Texto2");
            r.teclado = Panel(raiz.transform, "Teclado", 13);
            r.mandoVolante = Panel(raiz.transform, "MandoVolante", 9);
            raiz.SetActive(true);
            return r;
        }

        static float Acelerar(KeyCode tecla)
        {
            Engine.HoldKey(tecla);
            Engine.RunFrames(1);
            float v = ReInput.players.GetPlayer(0).GetAxis("Acelerar");
            Engine.ReleaseKey(tecla);
            Engine.RunFrames(1);
            return v;
        }

        [Fact]
        public void Cambiar_la_tecla_de_acelerar_y_guardarla()
        {
            var r = PantallaRemap();
            Engine.RunFrames(1);
            string antes = r.teclado.botones[2].text;
            Assert.False(string.IsNullOrEmpty(antes));
            r.CambiarInput(2);
            Assert.True(r.teclado.botones[2].transform.parent.parent.GetChild(0).GetChild(2).gameObject.activeSelf);
            Engine.RunFrames(1);
            Engine.PressKey(KeyCode.G);
            Engine.RunFrames(2);
            Assert.NotEqual(antes, r.teclado.botones[2].text);
            Assert.Equal(1f, Acelerar(KeyCode.G));
            Assert.Equal(0f, Acelerar(KeyCode.UpArrow));
            r.Save();

            Engine.Reset();
            Engine.ReloadPlayerPrefs();
            Assert.Equal(1f, Acelerar(KeyCode.G));
        }

        [Fact]
        public void Resetear_vuelve_a_las_teclas_por_defecto()
        {
            var r = PantallaRemap();
            Engine.RunFrames(1);
            r.CambiarInput(2);
            Engine.RunFrames(1);
            Engine.PressKey(KeyCode.G);
            Engine.RunFrames(2);
            r.ResetBindings();
            Engine.RunFrames(1);
            Assert.Equal(1f, Acelerar(KeyCode.UpArrow));
            Assert.Equal(0f, Acelerar(KeyCode.G));
            Engine.Reset();
            Engine.ReloadPlayerPrefs();
            Assert.Equal(1f, Acelerar(KeyCode.UpArrow));
        }

        [Fact]
        public void Una_tecla_ya_usada_se_quita_de_su_accion_anterior()
        {
            var r = PantallaRemap();
            Engine.RunFrames(1);
            r.CambiarInput(2);
            Engine.RunFrames(1);
            Engine.PressKey(KeyCode.W);
            Engine.RunFrames(2);
            Engine.HoldKey(KeyCode.W);
            Engine.RunFrames(1);
            var p = ReInput.players.GetPlayer(0);
            Assert.Equal(1f, p.GetAxis("Acelerar"));
            Assert.Equal(0f, p.GetAxis("DireccionLanzamiento_Y"));
        }
    }
}
