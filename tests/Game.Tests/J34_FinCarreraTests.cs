using IRDS.AI;
using IRDS.Game;
using Progreso;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J34: crossing the line on the last lap ends the race: results, coins, XP, record; then the podium and on to the next race, a rematch or the menu.
    public class J34_FinCarreraTests : PruebaCarrera
    {
        IRDSCarControllerAI jugador, rival1, rival2;
        ManagerPantallaPause pausa;

        // A qualifying race (all nine power-ups, fusions, the circuit's laps) with the player and two AI drivers under way, as the race set-up leaves it:
        // the pilot prefabs (animator, animations, body, remote hands), the player's kart with its input and wheel hands, the pause and results screen,
        // the HUD's online rows, the wheel's arcade screen and grid girl, the hands' wheel references and the podium.
        void Carrera()
        {
            Config.cantidadDeIAs = 2;
            int c = Config.numeroActualDeCarrera - 1;
            Config.powerupsEnCarrera[c] = new Powerup.TipoPowerup[9];
            for (int i = 0; i < 9; i++) Config.powerupsEnCarrera[c][i] = (Powerup.TipoPowerup)i;
            Config.numeroVueltas[c] = SeleccionArcade.DameNumeroDeVueltasSegunCircuito(PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[c]) - 1);
            PersistentDataManager.SetInt("haHechoTutorial", 2);
            foreach (var n in new[] { "pivotPiloto_v3", "pivotPiloto_IA" })
            {
                var p = Resources.Load<Piloto>(n);
                PartesPiloto(p);
                Engine.FillPlaceholders(p);
            }
            jugador = Kart("jugador", 5, true); rival1 = Kart("rival1", 10, false); rival2 = Kart("rival2", 0, false);
            jugador.gameObject.AddComponent<EVP.VehicleStandardInput>();
            Hijo(jugador.transform.Find("RotadorParaAnimacionesCarroceria"), "helper-conduccion");
            var manos = Hijo(Hijo(jugador.cochePhoton.tVolanteQueIndicaConfigKart, "VolanteHyperLowPoly").transform, "Manos").transform;
            Hijo(manos, "ManoDcha"); Hijo(manos, "ManoIzda");
            IRDSStatistics.SetCurrentCar(jugador);
            // as the race set-up registers and wires them: the player's finish to the GameManager, each AI's to its car
            jugador.onRaceEnd += gm.FinDeCarrera;
            foreach (var r in new[] { rival1, rival2 }) r.onRaceEnd += r.GetComponent<EVP.VehicleController>().TerminarCarrera;
            foreach (var k in new[] { jugador, rival1, rival2 }) { k.cochePhoton.datosPiloto.nombre = k.name; gm.cochesEnCircuito.Add(k.cochePhoton.photonView.viewID, k); }
            Television();
            FilasOnline(gm.indicadores);
            pausa = PantallaPausa();
            TablaResultados(pausa);
            gm.scriptCamaraiRDS.gameObject.AddComponent<Camera>();
            var volante = gm.scriptVolanteDiosParaReferenciasRecreativa;
            volante.chica.AddComponent<ManagerAnimacionesChica>();
            volante.pausaManager = pausa;
            gm.tVolanteDios = volante.transform;
            Hijo(Hijo(volante.transform, "Pantalla").transform, "PantallaRecreativa");
            // the player's hands and controllers, and the race set-up handing the player's wheel (its visual wheel and the reference wheel with its points) to the hands
            gm.tManoDchaVisible = new GameObject("ManoDcha").transform; gm.tManoIzdaVisible = new GameObject("ManoIzda").transform;
            gm.tHelperPosicionAlternativaCamara = new GameObject("helperPosicionAlternativaCamara").transform;
            gm.tSensorCorregidoManoDcha = Hijo(new GameObject("Controller (right)").transform, "Sensor").transform;
            gm.tSensorCorregidoManoIzda = Hijo(new GameObject("Controller (left)").transform, "Sensor").transform;
            var pivot = Hijo(gm.tVolante, "pivot").transform;
            Hijo(pivot, "Volante");
            Engine.FillPlaceholders(Hijo(pivot, "volanteReferencia").AddComponent<ConstelacionPuntos>());
            typeof(GameManager).GetMethod("ColocarOrejasYActualizarReferenciasVolante", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(gm, null);
            Podio();
            Engine.RunFrames(3);
            gm.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
        }

        // What the podium needs from the circuit and the bundles: the pits' team signs (one per team in each pit; the podium faces their row), the teams' helmets, and the
        // "Podio" prefab with its eight mannequins (animator, hands of both qualities, helmet holder), the three cups and the camera target.
        void Podio()
        {
            var boxes = new GameObject("Boxes").transform;
            var carteles = Hijo(Hijo(boxes, "Pits").transform, "Carteles");
            for (int i = 0; i < 5; i++) { var pit = Hijo(carteles.transform, "pit" + i).transform; for (int j = 0; j < 5; j++) Hijo(pit, "cartel" + j); }
            carteles.AddComponent<EleccionCartelEnBoxes>();
            gm.gestorMejoras.equipos = System.Array.ConvertAll((Equipos[])System.Enum.GetValues(typeof(Equipos)), e =>
            {
                var casco = new GameObject("Casco" + e); Hijo(casco.transform, "calidad1");
                return new Equipo { tipoEquipo = e, PrefabCasco = casco };
            });
            var podio = Resources.Load<GameObject>("Podio");
            var pf = podio.AddComponent<PodioFinalCarrera>();
            pf.pilotosEnPodio = new Transform[8];
            for (int i = 0; i < 8; i++)
            {
                var m = Hijo(podio.transform, "maniqui" + i);
                m.AddComponent<Animator>();
                var pe = m.AddComponent<PilotoEnPodio>();
                pe.posicionDeEstePiloto = i + 1; pe.casco = Hijo(m.transform, "casco").transform;
                pe.manosLow = new[] { Hijo(m.transform, "manoLowD"), Hijo(m.transform, "manoLowI") };
                pe.manosHigh = new[] { Hijo(m.transform, "manoHighD"), Hijo(m.transform, "manoHighI") };
                pe.meshesParaCambiarLaTextura = new[] { pe.manosHigh[0], pe.manosHigh[1], Hijo(m.transform, "cuerpo") };
                pf.pilotosEnPodio[i] = m.transform;
            }
            pf.copas = new Transform[3];
            for (int i = 0; i < 3; i++) { var c = Hijo(podio.transform, "copa" + (i + 1)).AddComponent<Copas>(); c.copa = i + 1; pf.copas[i] = c.transform; }
            pf.targetCamera = Hijo(podio.transform, "targetCamera").transform;
            Engine.FillPlaceholders(pf);
        }

        // The HUD's online players panel: eight rows (a rank badge holding its icon, the name, the rank and the mic).
        internal static void FilasOnline(Indicadores ind)
        {
            var n = new Text[8]; var r = new Text[8]; var m = new Image[8];
            for (int i = 0; i < 8; i++)
            {
                var fila = new GameObject("online" + i, typeof(Image)).transform;
                Hijo(fila, "icono");
                n[i] = Hijo(fila, "nombre").AddComponent<Text>(); r[i] = Hijo(fila, "rango").AddComponent<Text>(); m[i] = Hijo(fila, "mic").AddComponent<Image>();
            }
            Poner(ind, "JugadoresOnline_nombre", n); Poner(ind, "JugadoresOnline_rango", r); Poner(ind, "JugadoresOnline_mic", m);
        }

        // The rest of each results row (time, position, XP, flag, rank, coin icon), the player's marker with its record badge, and the team and rank icons.
        static void TablaResultados(ManagerPantallaPause p)
        {
            for (int i = 0; i < 8; i++)
            {
                var f = p.infoJugadores[i].nombre.transform.parent;
                p.infoJugadores[i].tiempo = Hijo(f, "tiempo").AddComponent<Text>(); p.infoJugadores[i].pos = Hijo(f, "pos").AddComponent<Text>();
                p.infoJugadores[i].xp = Hijo(f, "xp").AddComponent<Text>(); p.infoJugadores[i].bandera = Hijo(f, "bandera").AddComponent<Image>();
                p.infoJugadores[i].rango = Hijo(f, "rango").AddComponent<TMPro.TextMeshProUGUI>(); p.infoJugadores[i].iconoMoneda = Hijo(f, "moneda");
                p.infoJugadores[i].icono = Hijo(f, "equipo").AddComponent<Image>();
            }
            p.posIndicadorJugador = new GameObject("indicadorJugador").AddComponent<RectTransform>();
            Hijo(p.posIndicadorJugador, "record").SetActive(false);
            p.Iconos = new Sprite[13];
        }

        int MonedasAntes, XpAntes;

        // Puts the player and the first rival (just ahead) on their last lap and drives them round it and over the line.
        void UltimaVuelta(bool jugadorCruza = true)
        {
            MonedasAntes = PlayerProgreso.instance.monedas; XpAntes = PlayerProgreso.instance.puntosXp;
            jugador.NavigateTWaypoints.Lap = rival1.NavigateTWaypoints.Lap = IRDSStatistics.totalLaps;
            for (float g = 5; g <= 370; g += 5) { if (jugadorCruza) Poner(jugador, g); Poner(rival1, g + 5); Engine.RunFrames(2); }
        }

        // The AI tournament's race n of two circuits (this one and Melbourne).
        void Torneo(int n)
        {
            Config.modoDeJuego = Config.ModosDeJuego.torneoIA;
            Config.circuito[n - 1] = gm.escenaCircuito; Config.circuito[2 - n] = "01_Melbourne_MD";
            Config.numeroActualDeCarrera = n;
        }

        [Fact]
        public void Cruzar_la_meta_en_la_ultima_vuelta_acaba_la_carrera_con_su_puesto_monedas_xp_y_record()
        {
            Carrera();
            UltimaVuelta();
            Engine.RunSeconds(0.5f);
            Assert.Equal(GameManager.estadosDelJuego.FinDeCarrera, gm.estadoActualDelJuego);
            Assert.True(jugador.GetComponent<EVP.VehicleController>().carreraFinalizada);
            Assert.Equal(new[] { "rival1", "jugador" }, new[] { pausa.infoJugadores[0].nombre.text, pausa.infoJugadores[1].nombre.text });
            Assert.Equal(2, jugador.cochePhoton.posicion);
            Assert.False(jugador.cochePhoton.descalificado);
            Assert.Equal(MonedasAntes + 200, PlayerProgreso.instance.monedas);
            Assert.Equal("+260", pausa.infoJugadores[1].xp.text);
            Assert.Equal(System.Math.Min(XpAntes + 260, PlayerProgreso.instance.misionDificilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual()), PlayerProgreso.instance.puntosXp);
            Assert.True(Config.nuevoRecordConseguido);
            Assert.InRange(PersistentDataManager.GetFloat("T_" + Config.circuito[0], 999f), 0.1f, gm.tiempoCarrera);
        }

        [Fact]
        public void Al_acabar_todos_el_podio_pone_al_jugador_en_su_puesto_con_su_copa_y_vuelve_al_menu_con_el_progreso_guardado()
        {
            Carrera();
            UltimaVuelta();
            Engine.RunSeconds(16);
            var podio = Object.FindObjectOfType<PodioFinalCarrera>();
            Assert.True(gm.enPodio);
            Assert.NotNull(podio);
            var piloto = gm.configKartJugador.piloto;
            Assert.Equal("pilotoPodioPlayer", podio.pilotosEnPodio[1].name);
            Assert.Same(piloto.tHuesoManoDcha, podio.copas[1].parent);
            Assert.Same(piloto, podio.copas[1].GetComponent<Copas>().piloto);
            Assert.Equal(1, podio.pilotosEnPodio[0].GetComponent<Animator>().GetInteger("Animacion"));
            Assert.False(rival1.gameObject.activeSelf);
            Assert.Equal(2, PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[0]), PlayerProgreso.instance.dificultadActual));
            Engine.RunSeconds(15);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
            Assert.Equal(MonedasAntes + 200, PersistentDataManager.GetInt("_monedas", 0));
        }

        [Fact]
        public void La_primera_vez_sin_tutorial_hecho_tras_el_podio_se_carga_el_tutorial_y_no_el_menu()
        {
            Carrera();
            PersistentDataManager.SetInt("haHechoTutorial", 0);
            UltimaVuelta();
            Engine.RunSeconds(31);
            Assert.Equal("EscenaTutorial", Engine.LoadedSceneName);
            Assert.Equal(1, PersistentDataManager.GetInt("haHechoTutorial", 0));
        }

        [Fact]
        public void En_un_torneo_tras_el_podio_se_sigue_con_la_siguiente_carrera()
        {
            Torneo(1);
            Carrera();
            UltimaVuelta();
            Engine.RunSeconds(31);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
            Assert.Equal(2, Config.numeroActualDeCarrera);
            Assert.False(PlayerProgreso.instance.heAcabadoTorneo);
        }

        [Fact]
        public void Tras_el_podio_de_la_ultima_carrera_del_torneo_se_vuelve_al_menu_con_el_torneo_acabado()
        {
            Torneo(2);
            Carrera();
            UltimaVuelta();
            Engine.RunSeconds(31);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
            Assert.True(PlayerProgreso.instance.heAcabadoTorneo);
        }

        [Fact]
        public void Quien_no_cruza_la_meta_a_tiempo_tras_el_primero_queda_descalificado_sin_xp_ni_record()
        {
            Carrera();
            UltimaVuelta(jugadorCruza: false);
            Engine.RunSeconds(11);
            Assert.Equal(GameManager.estadosDelJuego.FinDeCarrera, gm.estadoActualDelJuego);
            Assert.True(jugador.cochePhoton.descalificado);
            Assert.False(rival1.cochePhoton.descalificado);
            int fila = jugador.cochePhoton.posicion - 1;
            Assert.Equal("jugador", pausa.infoJugadores[fila].nombre.text);
            Assert.Equal("Not in time", pausa.infoJugadores[fila].tiempo.text);
            Assert.Equal("+0", pausa.infoJugadores[fila].xp.text);
            Assert.Equal(XpAntes, PlayerProgreso.instance.puntosXp);
            Assert.Equal(999f, PersistentDataManager.GetFloat("T_" + Config.circuito[0], 999f));
        }

        [Fact]
        public void Un_tiempo_peor_que_el_record_guardado_no_lo_cambia()
        {
            PersistentDataManager.SetFloat("T_" + Config.circuito[0], 1f);
            Carrera();
            UltimaVuelta();
            Engine.RunSeconds(0.5f);
            Assert.Equal(2, jugador.cochePhoton.posicion);
            Assert.False(Config.nuevoRecordConseguido);
            Assert.Equal(1f, PersistentDataManager.GetFloat("T_" + Config.circuito[0], 999f));
        }

        [Fact]
        public void En_una_carrera_con_amigos_tras_el_podio_se_juega_la_revancha()
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
            Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraConAmigosOnline;
            Config.circuito[1] = "01_Melbourne_MD";
            Carrera();
            UltimaVuelta();
            Engine.RunSeconds(31);
            Assert.Equal("Inicio", Engine.LoadedSceneName);
            Assert.Equal(2, Config.numeroActualDeCarrera);
            Assert.Equal(20, Config.tiempoMaxEsperaOnline);
        }
    }
}
