using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The player's side of picking, fusing and throwing power-ups, on the first-person race rig of the J33 tests (J33_PausaTests.CarreraConPausa).
    public abstract class PruebaManosPowerup : PruebaMotor, System.IDisposable
    {
        readonly J33_PausaTests carrera;
        protected readonly GameManager gm;
        protected readonly MovimientoManos manos;

        protected PruebaManosPowerup()
        {
            carrera = new J33_PausaTests();
            Config.tipoControl = PlayerGenerico.TipoControlesVR.dosManos;
            carrera.CarreraConPausa();
            gm = GameManager.instance;
            var piloto = gm.configKartJugador.piloto;
            // the hands as the race's "Manos" prefab holds them: manoDcha/manoIzda over their rayman hands, the right ones marked as such
            gm.manoRaymanDcha.soyManoDerecha = gm.configKartJugador.piloto.raymanManoRemotaDcha.soyManoDerecha = true;
            gm.tManoDchaVisible = new GameObject("manoDcha").transform;
            gm.tManoIzdaVisible = new GameObject("manoIzda").transform;
            gm.manoRaymanDcha.transform.SetParent(gm.tManoDchaVisible, false);
            gm.manoRaymanIzda.transform.SetParent(gm.tManoIzdaVisible, false);
            gm.tSensorCorregidoManoDcha = gm.playerGenerico.tSensorDerechoCorregido; // the tracked controllers, as the race start takes them
            gm.tSensorCorregidoManoIzda = gm.playerGenerico.tSensorIzquierdoCorregido;
            // the player sits in the kart: head up, hands down at the wheel's sides
            gm.tCabeza.position = gm.tJugador.position + Vector3.up * 1.2f;
            gm.tSensorCorregidoManoDcha.position = gm.tJugador.TransformPoint(new Vector3(0.4f, 0.5f, 0.4f));
            gm.tSensorCorregidoManoIzda.position = gm.tJugador.TransformPoint(new Vector3(-0.4f, 0.5f, 0.4f));
            // the god wheel's reference holds its point ring, which the hands' mover reads when it starts
            Engine.FillPlaceholders(gm.tVolante.Find("pivot/volanteReferencia").gameObject.AddComponent<ConstelacionPuntos>());
            Object.DestroyImmediate(gm.movimientoManos.gameObject);
            var go = new GameObject("MovimientoManos");
            go.SetActive(false);
            manos = gm.movimientoManos = go.AddComponent<MovimientoManos>();
            manos.manoRaymanDcha = gm.manoRaymanDcha; manos.manoRaymanIzda = gm.manoRaymanIzda;
            Engine.FillPlaceholders(manos);
            typeof(GameManager).GetMethod("ColocarOrejasYActualizarReferenciasVolante", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gm, null);
            go.SetActive(true);
            // the GameManager prefab's hand offsets for the power-ups held here, which it reads by path
            var offsets = gm.transform.Find("offsets");
            foreach (var n in new[] { "powerups/lata-dcha", "powerups/tocho-dcha", "powerups/pocimaMini-dcha", "powerups/gallina-dcha" }) EscenaMenu.Ruta(offsets, n);
            typeof(GameManager).GetMethod("LeerOffsetsPowerups", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gm, null);
            gm.indicadores.imgsPowerups = gm.controladorIndicadorFusiones.imgsPowerups = new Sprite[System.Enum.GetValues(typeof(Powerup.TipoPowerup)).Length]; // the icon of each power-up
            piloto.animacionesPiloto.gameObject.AddComponent<PhotonView>(); // the pilot's animation events come to its network view
            gm.sonidosCajas = null; // as the race start leaves it with the effects volume off
            gm.configKartJugador.startTerminado = true; // the kart's set-up is done
            // the circuit's racing line runs along its waypoints; the GameManager looks for it again as the race starts
            var irds = GameObject.Find("iRDS").transform.GetChild(0);
            foreach (Transform w in irds.Find("Waypoints")) new GameObject(w.name).transform.SetParent(irds.Find("RacingLine"), false);
            foreach (Transform w in irds.Find("RacingLine")) w.position = irds.Find("Waypoints/" + w.name).position;
            gm.StartCoroutine((System.Collections.IEnumerator)typeof(GameManager).GetMethod("BuscarWaypoints", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gm, null));
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            // the chicken the hands hold, with its animated model and skin as the "powerups" prefab has it
            foreach (var m in new[] { gm.manoRaymanDcha, piloto.raymanManoRemotaDcha })
            {
                EscenaMenu.Ruta(m.tGallina, "model").AddComponent<Animator>();
                m.tGallina.GetComponent<MutacionGallina>().mesh = EscenaMenu.Ruta(m.tGallina, "model/malla").AddComponent<SkinnedMeshRenderer>();
            }
            Engine.AddMixerGroups(gm.audioMixer, "AccionesJugadorFX"); // the group the player's own sounds play in
            Engine.RunSeconds(1f);
        }

        // A floating box under the circuit's power-up manager, with its online sync as the circuit holds it.
        protected static Powerup Caja(Vector3 pos)
        {
            var p = PiezasPowerups.Caja();
            p.gameObject.AddComponent<PhotonView>();
            p.syncEstadoOnline = p.gameObject.AddComponent<SyncEstadoOnlinePowerup>();
            p.syncEstadoOnline.pwUp = p;
            p.transform.root.position = pos;
            p.transform.root.SetParent(new GameObject("Powerups").AddComponent<ManagerPowerupsCircuito>().transform);
            return p;
        }

        // A box floating beside the kart (kart's local point), and the player's right hand reaching out to it.
        protected Powerup CajaAlAlcance(Vector3 local)
        {
            var p = Caja(gm.tJugador.TransformPoint(local));
            Engine.RunFrames(1);
            gm.tSensorCorregidoManoDcha.position = p.transform.position;
            return p;
        }

        // A small potion lying on the track beside the kart as a thrown one lands (body, attack trigger, pick-up sphere), ready to be picked,
        // and the player's hand, with its "Mano" collider, reaching down to it.
        protected AgarrarPowerupSuelo PocimaEnElSueloYManoQueLaToca()
        {
            var kart = gm.tJugador;
            var pista = new GameObject("pista").AddComponent<BoxCollider>();
            pista.size = new Vector3(100, 1, 100);
            pista.transform.position = kart.position - Vector3.up * 0.6f;
            var raiz = new GameObject("pocima en el suelo");
            raiz.transform.position = kart.position + kart.right * 2.5f;
            raiz.AddComponent<Rigidbody>().isKinematic = true;
            EscenaMenu.Ruta(raiz.transform, "collider-trigger").AddComponent<ColliderAtaquePowerup>().tipo = Powerup.TipoPowerup.pocionmini;
            var esfera = EscenaMenu.Ruta(raiz.transform, "Recoger").AddComponent<SphereCollider>();
            esfera.radius = 1.5f; esfera.isTrigger = true;
            var suelo = esfera.gameObject.AddComponent<AgarrarPowerupSuelo>();
            suelo.tipoPowerup = Powerup.TipoPowerup.pocionmini;
            Engine.RunFrames(1);
            suelo.SetHaSidoLanzado();
            Engine.RunSeconds(0.6f);
            gm.tManoDchaVisible.tag = "Mano";
            gm.tManoDchaVisible.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
            gm.tSensorCorregidoManoDcha.position = raiz.transform.position + Vector3.up * 0.5f;
            Engine.RunFrames(3);
            return suelo;
        }

        void System.IDisposable.Dispose()
        {
            carrera.Dispose();
            Dispose();
        }
    }

    // J39: picking a power-up.
    public class J39_CogerTests : PruebaManosPowerup
    {
        [Fact]
        public void Mano_que_toca_un_powerup_del_suelo_al_lado_del_kart_lo_coge()
        {
            var suelo = PocimaEnElSueloYManoQueLaToca();
            Assert.Equal(Powerup.TipoPowerup.pocionmini, manos.PowerupActualEnMano);
            Assert.True(manos.llevoPowerupRecogidoDelSuelo);
            Assert.True(suelo == null);
        }

        [Fact]
        public void Caja_cerca_de_la_mano_va_a_ella_y_la_mano_lleva_su_powerup()
        {
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.brirero };
            var caja = CajaAlAlcance(new Vector3(2, 1, 0));
            Engine.RunSeconds(1f);
            Assert.Equal(Powerup.TipoPowerup.brirero, manos.PowerupActualEnMano);
            Assert.Equal(ManoRayman.EstadoMano.pwup, gm.manoRaymanDcha.estadoMano);
            Assert.True(gm.manoRaymanDcha.tLata.gameObject.activeSelf);
            Assert.False(caja.miCollider.enabled);
        }
    }

    // J40: a second power-up while holding one fuses them.
    public class J40_FusionTests : PruebaManosPowerup
    {
        int fusiones => Progreso.PlayerProgreso.instance.fusionesHechas[(int)Powerup.TipoPowerup.gallinaBrirero];

        void ConLataYCajaDeGallina(out Powerup caja)
        {
            Config.carreraConFusiones[0] = true;
            Config.modoDeJuego = Config.ModosDeJuego.carreraOffline;
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.brirero };
            CajaAlAlcance(new Vector3(2, 1, 0));
            Engine.RunSeconds(1f);
            Assert.Equal(Powerup.TipoPowerup.brirero, manos.PowerupActualEnMano);
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.gallina };
            caja = CajaAlAlcance(new Vector3(2, 1, 4));
        }

        [Fact]
        public void Segunda_caja_se_fusiona_con_la_lata_y_la_fusion_queda_descubierta()
        {
            var progreso = Progreso.PlayerProgreso.instance;
            progreso.fusionesDesbloqueadas.Add(progreso.numeroDeFusionDeEstePowerup(Powerup.TipoPowerup.gallinaBrirero));
            ConLataYCajaDeGallina(out _);
            Engine.RunSeconds(1.5f);
            Assert.Equal(Powerup.TipoPowerup.gallinaBrirero, manos.PowerupActualEnMano);
            Assert.Equal(1, fusiones);
            Assert.True(gm.miCochePhoton.tienePowerUpNivel2);
            Assert.Contains(Powerup.TipoPowerup.gallinaBrirero, progreso.CompararFusionesRealizadasEnCarrera());
            Assert.NotEqual("", PersistentDataManager.GetString("fusionesRealizadas", ""));
            // with two in the hand a third box stays where it is
            var tercera = CajaAlAlcance(new Vector3(2, 1, -4));
            Engine.RunSeconds(1.5f);
            Assert.True(tercera.miCollider.enabled);
            Assert.Equal(Powerup.TipoPowerup.gallinaBrirero, manos.PowerupActualEnMano);
        }

        [Fact]
        public void Fusion_bloqueada_no_coge_la_caja_ni_se_cuenta()
        {
            ConLataYCajaDeGallina(out var caja);
            Engine.RunSeconds(1.5f);
            Assert.True(caja.miCollider.enabled);
            Assert.Equal(Powerup.TipoPowerup.brirero, manos.PowerupActualEnMano);
            Assert.Equal(0, fusiones);
        }
    }

    // J41: throwing what the hand holds.
    public class J41_LanzarConLaManoTests : PruebaManosPowerup
    {
        // The small potion the hands throw, as the project's prefab holds it: body, solid collider and attack trigger.
        GameObject Pocima()
        {
            var raiz = Resources.Load<GameObject>("pocimaMini");
            raiz.AddComponent<Rigidbody>().useGravity = false;
            EscenaMenu.Ruta(raiz.transform, "collider-PhysX").AddComponent<SphereCollider>().radius = 0.3f;
            var ataque = EscenaMenu.Ruta(raiz.transform, "collider-trigger");
            ataque.AddComponent<SphereCollider>().isTrigger = true;
            ataque.AddComponent<ColliderAtaquePowerup>();
            return manos.prefabPocionMini = raiz;
        }

        [Fact]
        public void Mano_que_se_mueve_rapido_lanza_la_pocima_en_su_direccion_y_queda_vacia()
        {
            Pocima();
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.pocionmini };
            manos.JugadorCogePowerupEnManoDirectamente(Powerup.TipoPowerup.pocionmini, MovimientoManos.ManoQueAgarraPowerup.derecha);
            Engine.RunFrames(1);
            gm.tSensorCorregidoManoDcha.position = gm.tJugador.position + gm.tJugador.right;
            AccionesJugador.instance.velocidadActualManoDerecha = new Vector3(5, 0, 0);
            Engine.RunFrames(1);
            Assert.Equal(Powerup.TipoPowerup.ninguno, manos.PowerupActualEnMano);
            Assert.Equal(ManoRayman.EstadoMano.libre, gm.manoRaymanDcha.estadoMano);
            var pocima = Object.FindObjectOfType<ColliderAtaquePowerup>().transform.root.GetComponent<Rigidbody>();
            Assert.Null(pocima.transform.parent);
            Assert.Equal(gm.tSensorCorregidoManoDcha.position, pocima.position);
            Engine.RunFrames(1);
            Assert.True(pocima.velocity.x > 10f);
            Assert.Equal(0f, pocima.velocity.z, 1);
        }

        [Fact]
        public void Boton_hacia_delante_lanza_la_pocima_cogida_del_suelo_y_la_mano_queda_vacia()
        {
            Pocima();
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
            PocimaEnElSueloYManoQueLaToca();
            Assert.Equal(Powerup.TipoPowerup.pocionmini, manos.PowerupActualEnMano);
            var piloto = gm.configKartJugador.piloto;
            for (int i = 0; i < 2; i++)
            {
                AccionesJugador.instance.botonesLanzamiento.direccionStick = new Vector2(1, 0);
                Engine.RunFrames(1);
            }
            Assert.True(piloto.miAnimator.GetBool("LanzarAdelante"));
            piloto.animacionesPiloto.MomentoDeLanzamiento();
            Engine.RunFrames(2);
            var pocima = Object.FindObjectOfType<ColliderAtaquePowerup>().transform.root.GetComponent<Rigidbody>();
            Assert.True(Vector3.Dot(pocima.velocity, gm.tJugador.forward) > 10f);
            piloto.animacionesPiloto.FinLanzar();
            Assert.Equal(Powerup.TipoPowerup.ninguno, manos.PowerupActualEnMano);
        }
    }
}
