using System.Collections.Generic;
using Progreso;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J16: the power-up fusion table of the cursor menu: cells, buying a fusion, coins for new fusions.
    public class J16_TablaFusionesTests : PruebaProgreso
    {
        ManagerPantallaAchievements pantalla;
        readonly Dictionary<Powerup.TipoPowerup, BotonTablaPeriodica> celdas = new Dictionary<Powerup.TipoPowerup, BotonTablaPeriodica>();

        // The menu UI with the table screen (closed) and a cell for each power-up.
        PlayerProgreso Tabla(params Powerup.TipoPowerup[] hechasEnCarrera)
        {
            var p = ArrancarProgreso();
            Engine.CreateSceneObject("ManagerSonidos", typeof(ManagerSonidos));
            Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;
            foreach (var t in hechasEnCarrera) p.AñadirFusion(t);
            var ui = EscenaGaraje.Parado<UIManager>(new GameObject("UIManager"));
            ui.playerProgreso = p;
            Engine.FillPlaceholders(ui);
            ui.controladorCursores = EscenaGaraje.Parado<ControladorUICursores>(ui.gameObject);
            ui.RellenarListaPWUPS();
            var go = new GameObject("PantallaAchievements");
            go.SetActive(false);
            go.transform.SetParent(ui.transform);
            pantalla = go.AddComponent<ManagerPantallaAchievements>();
            Engine.FillPlaceholders(pantalla);
            pantalla.managerUI = ui;
            foreach (var t in new[] { Powerup.TipoPowerup.gallinaPlatano, Powerup.TipoPowerup.gallinaBrirero, Powerup.TipoPowerup.martillo })
            {
                var celda = EscenaGaraje.En<Image>(go.transform, "Celda" + t).gameObject;
                foreach (var h in new[] { "Candado", "Borde", "Precio" }) EscenaGaraje.En<Transform>(celda.transform, h);
                EscenaGaraje.En<Image>(celda.transform, "Imagen");
                EscenaGaraje.En<ParticleSystem>(celda.transform, "Confeti");
                EscenaGaraje.En<ParticleSystem>(celda.transform, "ParticulasDesbloqueo");
                var b = celda.AddComponent<BotonTablaPeriodica>();
                b.miTipoPwUp = t;
                b.soyPowerUpSimple = t == Powerup.TipoPowerup.martillo;
                b.manager = pantalla;
                celdas[t] = b;
            }
            pantalla.botonActual = celdas[Powerup.TipoPowerup.gallinaPlatano];
            return p;
        }

        [Fact]
        public void Las_fusiones_nuevas_de_la_carrera_pagan_200_una_sola_vez()
        {
            var p = Tabla(Powerup.TipoPowerup.gallinaPlatano, Powerup.TipoPowerup.martillo);
            int monedas = p.monedas;
            pantalla.gameObject.SetActive(true);
            Engine.RunSeconds(5f);
            Assert.Equal(monedas + 400, p.monedas);
            Assert.False(celdas[Powerup.TipoPowerup.martillo].bloqueado);
            Assert.True(celdas[Powerup.TipoPowerup.gallinaBrirero].bloqueado);
            Assert.True(celdas[Powerup.TipoPowerup.gallinaPlatano].candado.activeSelf);
            Assert.False(celdas[Powerup.TipoPowerup.martillo].candado.activeSelf);

            pantalla.gameObject.SetActive(false);
            pantalla.gameObject.SetActive(true);
            Engine.RunSeconds(5f);
            Assert.Equal(monedas + 400, p.monedas);
        }

        [Fact]
        public void Comprar_una_fusion_cobra_su_precio_y_la_desbloquea_y_sin_monedas_no()
        {
            var p = Tabla();
            pantalla.gameObject.SetActive(true);
            Engine.RunFrames(2);
            p.monedas = 749;
            pantalla.BotonComprarFusion();
            Engine.RunFrames(2);
            Assert.Equal(749, p.monedas);
            Assert.True(pantalla.managerUI.popUpNotienesDinero.activeSelf);
            Assert.False(p.TengoDesbloqueadaLaFusionDeEStePowerup(Powerup.TipoPowerup.gallinaPlatano));

            p.monedas = 1000;
            pantalla.BotonComprarFusion();
            Engine.RunFrames(2);
            Assert.Equal(250, p.monedas);
            Assert.True(p.TengoDesbloqueadaLaFusionDeEStePowerup(Powerup.TipoPowerup.gallinaPlatano));
            Assert.True(celdas[Powerup.TipoPowerup.gallinaPlatano].desbloqueado);
            Assert.False(celdas[Powerup.TipoPowerup.gallinaPlatano].candado.activeSelf);
            Assert.False(celdas[Powerup.TipoPowerup.gallinaPlatano].transform.Find("Precio").gameObject.activeSelf);
        }
    }
}
