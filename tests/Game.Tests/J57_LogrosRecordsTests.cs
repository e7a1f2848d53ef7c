using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // What the game prints (Application.OpenURL, Steam overlay, logs) while an action runs.
    static class Consola
    {
        public static string Capturar(Action accion)
        {
            var antes = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { accion(); }
            finally { Console.SetOut(antes); }
            return sw.ToString();
        }
    }

    // J57: achievements and leaderboards through IGSteamManager and the Steamworks stand-in.
    public class J57_LogrosRecordsTests : PruebaPlataforma
    {
        [Fact]
        public void IGSteamManager_sube_un_record_y_lee_la_tabla_alrededor_del_jugador()
        {
            var m = Crear<IGSteamManager>();
            Assert.Same(m, LogrosRecords.instance);
            Engine.RunFrames(1);
            var encontradas = new List<string>();
            int subido = -1;
            List<LogrosRecords.Resultado> leidos = null;
            m.TablaEncontrada += (s, t) => encontradas.Add(t);
            m.RecordSubido += (s, r, t) => subido = r;
            m.ResultadosObtenidos += (s, r, dos, t) => leidos = r;

            m.InicializarTablas(new List<LogrosRecords.InfoTabla> { new LogrosRecords.InfoTabla { nombre = "Australia5", orden = LogrosRecords.OrdenTabla.ascendente } });
            Engine.RunSeconds(1.5f);
            Assert.Equal(new[] { "Australia5" }, encontradas);

            m.SubirRecord("01_Melbourne_MD", 83250);
            Engine.RunSeconds(1.5f);
            // record * 10 + team (default car Lambito: GrandToro), * 1000 + flag (default flags_team_11: 81)
            Assert.Equal((83250 * 10 + (int)Equipos.GrandToro) * 1000 + 81, subido);

            m.ObtenerResultadosAlrededorMioConTop("01_Melbourne_MD", 5, false);
            Engine.RunSeconds(1.5f);
            Assert.NotNull(leidos);
            Assert.Single(leidos);
            Assert.Equal("Player", leidos[0].usuario);
            Assert.Equal(1, leidos[0].posicion);
            Assert.Equal(subido, leidos[0].record);
        }

        [Fact]
        public void Una_tabla_desconocida_no_sube_ni_pide_nada()
        {
            var m = Crear<IGSteamManager>();
            Engine.RunFrames(1);
            bool algo = false;
            m.RecordSubido += (s, r, t) => algo = true;
            m.ResultadosObtenidos += (s, r, dos, t) => algo = true;
            m.SubirRecord("02_Sepang_MD", 1000);
            m.ObtenerResultadosAlrededorMioConTop("02_Sepang_MD", 5, false);
            Engine.RunSeconds(3f);
            Assert.False(algo);
        }

        [Fact]
        public void Los_logros_se_marcan_y_solo_se_guardan_tras_leer_las_estadisticas()
        {
            var m = Crear<IGSteamManager>();
            Engine.RunFrames(1);
            m.MarcarLogroCompletado(m.DameNombreAchivement(Powerup.TipoPowerup.escudo));
            Steamworks.SteamUserStats.GetAchievement("TK2", out bool hecho);
            Assert.True(hecho);

            string sinLeer = Consola.Capturar(() => { m.GuardarLogros(); Engine.RunSeconds(3f); });
            Assert.DoesNotContain("UserStatsStored", sinLeer);

            m.InicializarLogros();
            Engine.RunSeconds(1.5f);
            string guardado = Consola.Capturar(() => { m.GuardarLogros(); Engine.RunSeconds(1.5f); });
            Assert.Contains("UserStatsStored", guardado);
            Assert.Contains("UserAchievementStored", guardado);
            Assert.Contains("TK2", guardado);
        }

        [Fact]
        public void El_logro_platino_se_da_una_sola_vez()
        {
            var m = Crear<IGSteamManager>();
            Engine.RunFrames(1);
            m.MarcarLogroCompletado("TK1");
            m.ComprobarYDarLogroPlatino();
            Steamworks.SteamUserStats.GetAchievement("TK0", out bool platino);
            Assert.True(platino);
            Assert.Equal(1, PersistentDataManager.GetInt("HeDadoLogroPlatino", 0));
            Engine.Reset();
            var otro = Crear<IGSteamManager>();
            Engine.RunFrames(1);
            otro.ComprobarYDarLogroPlatino();
            Steamworks.SteamUserStats.GetAchievement("TK0", out platino);
            Assert.False(platino);
        }

        [Fact]
        public void Fuera_de_Steam_el_gestor_se_quita()
        {
            Config.plataforma = GameManager.PlataformaJuego.Oculus;
            var m = Crear<IGSteamManager>();
            Engine.RunFrames(2);
            Assert.True(m == null);
            Assert.Null(LogrosRecords.instance);
        }
    }

    // J60: buy the full game opens the store page; demo ads only in the Demo edition.
    public class J60_TiendaTests : PruebaPlataforma
    {
        [Fact]
        public void MostrarTienda_abre_la_tienda_de_Steam_en_el_overlay()
        {
            var m = Crear<IGSteamManager>();
            Engine.RunFrames(1);
            string salida = Consola.Capturar(() => m.MostrarTienda());
            Assert.Contains("store page of app 1020390", salida);
        }

        [Fact]
        public void Fuera_de_la_Demo_los_carteles_de_Anzu_se_quitan()
        {
            var go = new GameObject("Grada");
            go.SetActive(false);
            var g = go.AddComponent<ManagerGrada>();
            var anzu = new GameObject("CartelesAnzu");
            g.cartelesAnzu = anzu;
            go.SetActive(true);
            Engine.RunFrames(1);
            Assert.True(anzu == null);
        }
    }
}
