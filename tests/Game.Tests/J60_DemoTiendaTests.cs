using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J60: in the Demo edition the stands show two Anzu ad signboards among their own; the full editions show none.
    public class J60_AnzuTests : PruebaPlataforma
    {
        GameObject anzu, nuestros;

        // A circuit's stand as the scene holds it: crowds, two flag poles with their flag sets, and four signboards of each kind.
        ManagerGrada Grada()
        {
            Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad));
            Engine.CreateSceneObject("PlayerProgreso", typeof(Progreso.PlayerProgreso));
            Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>().enabled = false;
            var go = new GameObject("Grada");
            go.SetActive(false);
            foreach (var n in new[] { "Publico", "PublicoLOW", "Carteles" }) Hijo(go.transform, n);
            var banderas = Hijo(go.transform, "Banderas");
            for (int i = 0; i < 2; i++)
            {
                var mastil = Hijo(Hijo(banderas, "Bandera" + i), "Mastil");
                foreach (var juego in new[] { "Anzu", "Altas" })
                {
                    var j = Hijo(mastil, juego);
                    for (int k = 0; k < 2; k++) Hijo(j, "b" + k).gameObject.AddComponent<MeshRenderer>();
                }
            }
            anzu = Carteles("CartelesAnzu");
            nuestros = Carteles("CartelesNuestros");
            var g = go.AddComponent<ManagerGrada>();
            g.cartelesAnzu = anzu;
            g.cartelesNuestros = nuestros;
            go.SetActive(true);
            return g;
        }

        static GameObject Carteles(string nombre)
        {
            var c = new GameObject(nombre);
            for (int k = 0; k < 4; k++) Hijo(c.transform, "cartel" + k).gameObject.AddComponent<MeshRenderer>();
            return c;
        }

        static Transform Hijo(Transform padre, string nombre) { var t = new GameObject(nombre).transform; t.SetParent(padre, false); return t; }

        [Fact]
        public void En_la_Demo_quedan_dos_carteles_de_Anzu_y_dos_propios()
        {
            Config.monetizacion = Config.Monetizacion.Demo;
            Grada();
            Engine.RunSeconds(4f);
            Assert.Equal(4, anzu.transform.childCount);
            Engine.RunSeconds(1.5f);
            Assert.Equal(2, anzu.transform.childCount);
            Assert.Equal(2, nuestros.transform.childCount);
        }

        [Fact]
        public void En_la_Demo_con_los_anuncios_forzados_fuera_no_hay_carteles_de_Anzu()
        {
            Config.monetizacion = Config.Monetizacion.Demo;
            Grada();
            Progreso.PlayerProgreso.instance.ForzarAnzuCartelesOff = true;
            Engine.RunSeconds(6f);
            Assert.True(anzu == null);
            Assert.Equal(4, nuestros.transform.childCount);
        }

        [Fact]
        public void En_la_edicion_completa_no_hay_carteles_de_Anzu()
        {
            Grada();
            Engine.RunSeconds(6f);
            Assert.True(anzu == null);
            Assert.Equal(4, nuestros.transform.childCount);
        }
    }

    // J60: the pop-up's "buy the game" button opens the store page.
    public class J60_ComprarJuegoTests : PruebaMotor
    {
        [Fact]
        public void Comprar_el_juego_abre_la_pagina_de_la_tienda_y_cierra_el_aviso()
        {
            Config.juegoSinVR = true;
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<LoadingCamera>();
            var menu = EscenaMenu.MenuPlano();
            menu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#NoMoneyDemo");
            Assert.True(menu.mensajePopUp.gameObject.activeSelf);
            string salida = Consola.Capturar(() => menu.mensajePopUp.AccionBotonComprarJuego());
            Assert.Contains("https://store.steampowered.com/app/1088950/Touring_Karts/", salida);
            Engine.RunSeconds(1);
            Assert.False(menu.mensajePopUp.gameObject.activeSelf);
        }

        [Fact]
        public void En_VR_la_tienda_se_abre_en_el_overlay_de_Steam()
        {
            Config.juegoSinVR = false;
            EscenaMenu.Persistentes();
            EscenaMenu.Objeto<LoadingCamera>();
            var menu = EscenaMenu.MenuPlano();
            menu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#NoMoneyDemo");
            string salida = Consola.Capturar(() => menu.mensajePopUp.AccionBotonComprarJuego());
            Assert.Contains("overlay", salida, System.StringComparison.OrdinalIgnoreCase);
            Assert.Contains("store.steampowered.com/app/1088950", salida);
        }
    }
}
