using System;
using System.IO;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J10: the news ticker fed by the game's server (stand-in), its links, and the moving menu backgrounds.
    public class J10_NoticiasTests : PruebaMotor
    {
        [Fact]
        public void Ticker_muestra_la_noticia_del_servidor_y_su_pestana_abre_el_enlace()
        {
            GameServer.Start();
            GameServer.Reset();
            try { Ticker(); }
            finally { GameServer.Stop(); }
        }

        void Ticker()
        {
            EscenaMenu.Persistentes();
            var raiz = new GameObject("ControladorMenu");
            var cis = raiz.AddComponent<ControlInfoServidor>();
            Engine.FillPlaceholders(cis);
            cis.imagenDeServer = new Texture[3];
            var canvas = new GameObject("CanvasMenuPrincipal");
            canvas.SetActive(false);
            canvas.AddComponent<ControladorMenuPrincipal>().enabled = false;
            canvas.SetActive(true);
            raiz.AddComponent<ControladorMenuConBotones>().enabled = false;
            var go = EscenaMenu.Ruta(raiz.transform, "BarraInferior/InfoScroll");
            go.SetActive(false);
            var marcador = EscenaMenu.Ruta(go.transform, "GrupoPestanas/MarcadorPestanas");
            marcador.AddComponent<Image>();
            EscenaMenu.Ruta(marcador.transform, "Color").AddComponent<Image>();
            EscenaMenu.Ruta(marcador.transform, "Linea").AddComponent<Image>();
            var pestanas = new BotonBarraInferor[7];
            for (int i = 0; i < 7; i++)
            {
                pestanas[i] = EscenaMenu.Ruta(go.transform, "GrupoPestanas/Pestana" + i).AddComponent<BotonBarraInferor>();
                Engine.FillPlaceholders(pestanas[i]);
                pestanas[i].num = i;
                Poner(pestanas[i], "marcador", marcador.transform);
                Poner(pestanas[i], "botones", pestanas);
            }
            EscenaMenu.Ruta(go.transform, "InfoNoticias/Txt_Info").AddComponent<TextMeshProUGUI>();
            var scroll = go.AddComponent<ControladorInfoScroll>();
            Engine.FillPlaceholders(scroll);
            scroll.botones = pestanas;
            scroll.imagen = new[] { EscenaMenu.Ruta(go.transform, "Cartas/Carta0/Icono").AddComponent<Image>() };
            go.SetActive(true);
            scroll.Inicializar();
            cis.PedirInfoServidor();
            for (int i = 0; i < 100 && !cis.datosObtenidosOk; i++) Engine.Step();
            Assert.True(cis.datosObtenidosOk);
            scroll.AnimacionTexto();
            Assert.Equal("Daily events are back", scroll.texto_info.text);

            var consola = Console.Out;
            var salida = new StringWriter();
            Console.SetOut(salida);
            try { scroll.AccionPestana(0); }
            finally { Console.SetOut(consola); }
            Assert.Contains("OpenURL https://www.kartsgame.example/news", salida.ToString());
            Assert.Equal("The link has been opened in your browser", scroll.texto_info.text);
        }

        [Fact]
        public void Fondos_el_de_textura_se_desplaza_y_vuelve_al_origen_y_el_de_imagenes_cambia_y_late()
        {
            var go = new GameObject("Fondo");
            var img = go.AddComponent<RawImage>();
            var mov = go.AddComponent<MovimientoFondo>();
            mov.scrollSpeed = new Vector2(0.5f, 0.25f);
            Engine.RunSeconds(1);
            Assert.InRange(img.uvRect.x, -0.51f, -0.49f);
            Assert.InRange(img.uvRect.y, -0.26f, -0.24f);
            mov.enabled = false;
            Assert.Equal(0f, img.uvRect.x);

            var fondos = new GameObject("Fondos");
            fondos.SetActive(false);
            var cambio = fondos.AddComponent<MovimientoFondoImg>();
            cambio.fondoImg = fondos.AddComponent<RawImage>();
            cambio.fondos = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2) };
            fondos.SetActive(true);
            Assert.Same(cambio.fondos[0], cambio.fondoImg.texture);
            Engine.RunSeconds(1);
            float alfa = cambio.fondoImg.color.a;
            Assert.InRange(alfa, 0.2f, 0.8f);
            Engine.RunSeconds(1);
            Assert.True(cambio.fondoImg.color.a > alfa);
            fondos.SetActive(false);
            fondos.SetActive(true);
            Assert.Same(cambio.fondos[1], cambio.fondoImg.texture);
        }
    }
}
