using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J7: texts in the saved language; changing language saves it and every translated text follows.
    public class J07_IdiomaTests : PruebaMotor
    {
        [Fact]
        public void CambiarIdioma_en_opciones_pasa_al_siguiente_lo_guarda_y_traduce_los_textos()
        {
            PersistentDataManager.SetString("Language", "English");
            EscenaMenu.Persistentes();
            var ui = EscenaMenu.MenuCursores();
            var config = (ManagerPantallaConfig)ui.pantallaConfig;
            Poner(config, "botonIdiomas", EscenaMenu.BotonCursor("Idiomas", config.transform));
            var go = new GameObject("Si");
            go.SetActive(false);
            go.transform.SetParent(config.transform, false);
            go.AddComponent<TextMeshProUGUI>().text = "#yes";
            go.AddComponent<TraducirEsteTexto>();
            go.SetActive(true);
            Engine.RunSeconds(1);
            ui.IrConfig();
            Engine.Step();
            Assert.Equal("Yes", go.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("English", config.textoIdioma.text);

            config.CambiarIdioma();
            Engine.Step();
            Assert.Equal("Spanish", LanguageManager.instance.idiomaActual);
            Assert.Equal("Spanish", PersistentDataManager.GetString("Language", ""));
            Assert.Equal("Sí", go.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Español", config.textoIdioma.text);
        }

        [Fact]
        public void Idioma_desconocido_pasa_a_ingles_y_el_ciclo_carga_cada_fichero_y_vuelve_al_primero()
        {
            PersistentDataManager.SetString("Language", "Klingon");
            var idioma = LanguageManager.instance;
            Assert.Equal("English", idioma.idiomaActual);
            Assert.Equal("English", PersistentDataManager.GetString("Language", ""));
            Assert.Equal("#NoExiste", idioma.DameTexto("#NoExiste"));
            var vistos = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 11; i++)
            {
                Assert.NotEqual("#yes", idioma.DameTexto("#yes"));
                Assert.NotEqual("#XPNecesaria", idioma.DameTexto("#XPNecesaria"));
                vistos.Add(idioma.DameTexto(idioma.idiomaActual));
                idioma.CambiarIdioma();
            }
            Assert.Equal("English", idioma.idiomaActual);
            Assert.Equal(11, new System.Collections.Generic.HashSet<string>(vistos).Count);
            Assert.Equal("はい", DameEn(idioma, "Japanese", "#yes"));
        }

        static string DameEn(LanguageManager idioma, string lengua, string clave)
        {
            while (idioma.idiomaActual != lengua) idioma.CambiarIdioma();
            return idioma.DameTexto(clave);
        }

        // Each language holds every text of the English file, in its own words, and keeps the marks the code fills in
        // (a capital N, M, X, the digit 1, %, & where a value goes; a missing key shows the raw key to the player).
        [Fact]
        public void Cada_idioma_tiene_todos_los_textos_traducidos_con_las_marcas_de_los_valores()
        {
            PersistentDataManager.SetString("Language", "English");
            var idioma = LanguageManager.instance;
            var claves = new System.Collections.Generic.List<string>();
            foreach (var linea in Resources.Load<TextAsset>("Language/English").text.Split('\n'))
                if (linea.StartsWith("\"#")) claves.Add(linea.Split('"')[1]);
            string salirEnIngles = idioma.DameTexto("#DeseaSalir");
            var misiones = EscenaMenu.Objeto<Progreso.DataController>().LoadTiposMisionesData();
            var marcas = new System.Collections.Generic.Dictionary<string, string>
            {
                { "#ConfirmarCompraClaxon", "1" }, { "#Reach", " N " }, { "#MensajeCascosPorRango", " N " }, { "#RangoObtenido", "N" },
                { "#AchievementsUnlocked", "N" }, { "#TutorialDerrapeBoton", "X" }, { "#CompraFusiones", "%" }, { "#mensajeDemoEventoTituloNumVictorias", "&" }
            };
            foreach (var m in misiones) marcas["#" + m.descripcion.Replace(" ", "")] = m.parametro;
            for (int i = 0; i < 11; i++)
            {
                string lengua = idioma.idiomaActual;
                for (int k = 0; k < claves.Count; k++)
                    Assert.True(idioma.DameTexto(claves[k]) != claves[k], lengua + " " + claves[k]);
                foreach (var marca in marcas)
                {
                    // a mission with no number must hold no capital N either: the code replaces every one
                    string texto = idioma.DameTexto(marca.Key), senal = marca.Value == "" ? "N" : marca.Value;
                    int veces = (texto.Length - texto.Replace(senal, "").Length) / senal.Length;
                    Assert.True(veces == (marca.Value == "" ? 0 : 1), lengua + " " + marca.Key + ": " + texto);
                }
                Assert.Equal(2, idioma.DameTexto("#XPNecesaria").Split('&').Length - 1);
                if (lengua != "English") Assert.NotEqual(salirEnIngles, idioma.DameTexto("#DeseaSalir"));
                idioma.CambiarIdioma();
            }
        }
    }
}
