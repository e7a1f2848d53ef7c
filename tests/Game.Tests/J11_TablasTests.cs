using System.Collections.Generic;
using Progreso;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J11: the leaderboard table from the Steam leaderboards (stand-in) and the tournament table.
    public class J11_TablasTests : PruebaMotor
    {
        // The leaderboard window as the menu prefab holds it: three tables of rows under the flat menu.
        static ControladorTablaLeaderboards Tabla()
        {
            var menu = EscenaMenu.MenuPlano();
            var go = new GameObject("Leaderboards");
            go.SetActive(false);
            go.transform.SetParent(menu.transform, false);
            foreach (var (tabla, filas) in new[] { ("Tabla9Primeros", 9), ("TablaTorrneo", 8), ("TablaNo9Primeros", 10) })
                for (int i = 0; i < filas; i++)
                {
                    var fila = EscenaMenu.Ruta(go.transform, "PanelLeaderboards/" + tabla + "/Fila" + i).transform;
                    foreach (var t in new[] { "Pos", "Nombre", "Tiempo" }) EscenaMenu.Ruta(fila, t).AddComponent<Text>();
                    foreach (var t in new[] { "Escuderia", "Bandera" }) EscenaMenu.Ruta(fila, t).AddComponent<Image>();
                    EscenaMenu.Ruta(fila, "rango").AddComponent<TextMeshProUGUI>();
                }
            var t9 = go.AddComponent<ControladorTablaLeaderboards>();
            Engine.FillPlaceholders(t9);
            var logos = new Sprite[20];
            for (int i = 0; i < logos.Length; i++) logos[i] = Resources.Load<Sprite>("Logos/Equipo" + i);
            Poner(t9, "logosEquipos", logos);
            go.SetActive(true);
            return t9;
        }

        static Text Celda(ControladorTablaLeaderboards t, string tabla, int fila, string celda)
            => t.transform.Find("PanelLeaderboards/" + tabla + "/Fila" + fila + "/" + celda).GetComponent<Text>();

        // Steam signed in and the circuit boards found or made, as the menu does on opening.
        static void TablasSteam()
        {
            Config.plataforma = GameManager.PlataformaJuego.SteamVR;
            EscenaMenu.Persistentes();
            var steam = new GameObject("IGSteamManager");
            steam.SetActive(false);
            steam.AddComponent<IGSteamManager>().m_Plataforma = GameManager.PlataformaJuego.SteamVR;
            steam.SetActive(true);
            EscenaMenu.Objeto<CargarLeaderboardsSteam>();
            Engine.RunSeconds(60);
        }

        // The Catalunya board opened after the player's 01:23:456 went up to Steam.
        static ControladorTablaLeaderboards TablaConRecord()
        {
            TablasSteam();
            LogrosRecords.instance.SubirRecord("05_Catalunya_MD", 83456);
            Engine.RunSeconds(3);
            var tabla = Tabla();
            Engine.Step();
            tabla.AbrirTabla("05_Catalunya_MD", "");
            Engine.RunSeconds(3);
            return tabla;
        }

        [Fact]
        public void Leaderboard_muestra_el_record_subido_a_steam_y_marca_la_fila_del_jugador()
        {
            var tabla = TablaConRecord();
            Assert.True(tabla.tablas.activeSelf);
            Assert.False(tabla.loading.activeSelf);
            Assert.Equal("1", Celda(tabla, "Tabla9Primeros", 0, "Pos").text);
            Assert.Equal("Player", Celda(tabla, "Tabla9Primeros", 0, "Nombre").text);
            Assert.Equal("01:23:456", Celda(tabla, "Tabla9Primeros", 0, "Tiempo").text);
            Assert.False(Celda(tabla, "Tabla9Primeros", 1, "Pos").transform.parent.gameObject.activeSelf);
            Assert.True(tabla.seleccion.gameObject.activeSelf);
            Assert.Equal(Celda(tabla, "Tabla9Primeros", 0, "Pos").transform.parent.position, tabla.seleccion.position);
        }

        [Fact]
        public void Leaderboard_abierta_se_actualiza_al_subir_un_record_mejor_y_sin_tabla_muestra_error()
        {
            var tabla = TablaConRecord();
            LogrosRecords.instance.SubirRecord("05_Catalunya_MD", 80000);
            Engine.RunSeconds(4);
            Assert.Equal("01:20:000", Celda(tabla, "Tabla9Primeros", 0, "Tiempo").text);

            tabla.AbrirTabla("NoExiste", "");
            Engine.RunSeconds(6);
            Assert.True(tabla.errorConexion.activeSelf);
            Assert.False(tabla.tablas.activeSelf);
        }

        [Fact]
        public void Torneo_ordena_a_los_participantes_por_puntos_y_marca_al_jugador()
        {
            PersistentDataManager.SetString("NombreJugador", "Ana");
            EscenaMenu.Persistentes();
            var progreso = PlayerProgreso.instance;
            progreso.participantesTorneo.Add(new PlayerProgreso.ParticipantesTorneo("Ana", 18, 5, "flag_es", 2, false));
            progreso.participantesTorneoIA.Add(new PlayerProgreso.ParticipantesTorneo("General Zorg", 25, 10, "flag_fr", 1, true));
            progreso.participantesTorneoIA.Add(new PlayerProgreso.ParticipantesTorneo("Clint Fastwood", 9, 10, "flag_us", 3, true));
            var tabla = Tabla();
            Engine.Step();
            tabla.AccionAbrirLeaderboardTorneo();
            Assert.True(tabla.imagenTablaTorneo.activeSelf);
            Assert.Equal("General Zorg", Celda(tabla, "TablaTorrneo", 0, "Nombre").text);
            Assert.Equal("25", Celda(tabla, "TablaTorrneo", 0, "Tiempo").text);
            Assert.Equal("Ana", Celda(tabla, "TablaTorrneo", 1, "Nombre").text);
            Assert.Equal("18", Celda(tabla, "TablaTorrneo", 1, "Tiempo").text);
            Assert.Equal("2", Celda(tabla, "TablaTorrneo", 1, "Pos").text);
            Assert.Equal("9", Celda(tabla, "TablaTorrneo", 2, "Tiempo").text);
            Assert.True(tabla.seleccion.gameObject.activeSelf);
            // opened again, the player is not added to the AI drivers a second time
            tabla.AccionCerrarLeaderboardTorneo();
            tabla.AccionAbrirLeaderboardTorneo();
            Assert.Equal("Clint Fastwood", Celda(tabla, "TablaTorrneo", 2, "Nombre").text);
        }
    }
}
