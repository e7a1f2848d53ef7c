using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J48: ambient hazards and what they do to the karts that touch them.
    public class J48_PeligrosTests : PruebaEnemigos
    {
        [Fact]
        public void Bumper_hace_saltar_cada_segundo_a_los_karts_de_su_zona()
        {
            var cerca = KartEnSuelo("cerca", new Vector3(3, 0, 0));
            var lejos = KartEnSuelo("lejos", new Vector3(30, 0, 0));
            new GameObject("bumper").AddComponent<Bumper>();
            Engine.RunFrames(2);
            Assert.True(cerca.GetComponent<Rigidbody>().velocity.y > 1);
            Assert.Equal(0f, lejos.GetComponent<Rigidbody>().velocity.y, 1);
        }

        [Fact]
        public void El_temblor_empuja_menos_cuanto_mas_lejos_y_no_a_los_invencibles()
        {
            var centro = KartEnSuelo("centro", new Vector3(5, 0, 0));
            var anillo = KartEnSuelo("anillo", new Vector3(0, 0, 20));
            var borde = KartEnSuelo("borde", new Vector3(-35, 0, 0));
            var invencible = KartEnSuelo("invencible", new Vector3(0, 0, -5));
            Poner(invencible, "estadoActualVehiculo", ColisionesCoche.EstadoVehiculo.invencible);
            new GameObject("bumper").AddComponent<Bumper>().areaDeEfecto = 40;
            Engine.RunFrames(2);
            float v(ColisionesCoche k) => k.GetComponent<Rigidbody>().velocity.y;
            Assert.True(v(centro) > v(anillo) && v(anillo) > v(borde) && v(borde) > 1);
            Assert.Equal(0f, v(invencible), 1);
        }

        // A thrown piece of a hazard's pool as the scene holds it: body, collider, and its return to its holder.
        static GameObject Pieza(Transform soporte)
        {
            var go = new GameObject("pieza");
            go.SetActive(false);
            go.transform.SetParent(soporte, false);
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<BoxCollider>();
            go.AddComponent<CapsuleCollider>().enabled = false;
            Engine.FillPlaceholders(go.AddComponent<VolverAlPadreEnUnTiempo>());
            Poner(go.GetComponent<VolverAlPadreEnUnTiempo>(), "tiempo", 2f);
            return go;
        }

        static T Lanzador<T>(out Animator anim, out GameObject pieza, string pool) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            anim = go.AddComponent<Animator>();
            var l = go.AddComponent<T>();
            pieza = Pieza(go.transform);
            Poner(l, pool, new[] { pieza });
            Engine.FillPlaceholders(l);
            go.SetActive(true);
            return l;
        }

        [Fact]
        public void Bomba_que_tocan_dos_karts_a_la_vez_explota_una_sola_vez()
        {
            PiezasPowerups.Explosion(Resources.Load<GameObject>("Explosion_V2"));
            KartEnSuelo("izquierda", new Vector3(-1.5f, 0, 0));
            KartEnSuelo("derecha", new Vector3(1.5f, 0, 0));
            var go = new GameObject("bomba");
            go.transform.position = new Vector3(0, 1, 0);
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<SphereCollider>().isTrigger = true;
            var modelo = new GameObject("modelo");
            modelo.transform.SetParent(go.transform, false);
            modelo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            go.AddComponent<Bomba>();
            Engine.RunFrames(2);
            Assert.True(go == null);
            Assert.Single(Object.FindObjectsOfType<explosionv2>());
        }

        [Fact]
        public void Chocolate_gira_tras_la_cuenta_atras_y_lanza_su_trozo_hacia_su_derecha()
        {
            CuentaAtrasAcabada();
            var choco = Lanzador<Chocolate>(out var anim, out var trozo, "pullChocolate");
            Poner(choco, "angulosRotacion", new[] { -10f });
            Poner(choco, "tiempoIdle", 1f);
            Engine.RunSeconds(1.3f);
            Assert.Equal(350f, choco.transform.eulerAngles.y, 1);
            Assert.True(anim.GetBool("Lanzar"));
            choco.SendMessage("CargarTrozoChocolate");
            Assert.True(trozo.activeSelf);
            choco.SendMessage("LanzarTrozoChocolate");
            Engine.RunFrames(1);
            Assert.Null(trozo.transform.parent);
            Assert.Equal(40f, Vector3.Dot(trozo.GetComponent<Rigidbody>().velocity, trozo.transform.right), 1);
        }

        [Fact]
        public void Lenteja_de_chocolate_se_esconde_sin_lanzar_si_un_kart_le_golpea_la_mano()
        {
            CuentaAtrasAcabada();
            var lenteja = Lanzador<ChocolateLenteja>(out var anim, out var trozo, "pullChocolate");
            Poner(lenteja, "tiempoEscondida", 1f);
            var mano = new GameObject("mano");
            mano.transform.SetParent(lenteja.transform);
            mano.transform.position = new Vector3(0, 1, 20);
            mano.AddComponent<CapsuleCollider>();
            mano.AddComponent<ChocolateMano>();
            Poner(lenteja, "mano", mano);
            var turbo = Leer<GameObject>(lenteja, "turboTrigger").AddComponent<SphereCollider>();
            Engine.RunFrames(2);
            Assert.True(anim.GetBool("Escondida") && turbo.enabled);
            Engine.RunSeconds(1);
            Assert.False(anim.GetBool("Escondida") || turbo.enabled);
            var kart = KartEnSuelo("kart", new Vector3(0, 0, 20));
            Assert.True(lenteja.colision);
            Engine.RunSeconds(0.1f);
            Assert.True(anim.GetBool("Escondida"));
            Assert.False(anim.GetBool("Lanzar"));
        }

        [Fact]
        public void Pizza_lanza_sin_esperar_cuenta_atras_y_su_lenteja_tira_la_oliva_si_nadie_la_golpea()
        {
            var pizza = Lanzador<Pizza>(out var anim, out var trozo, "pullChocolate");
            Poner(pizza, "angulosRotacion", new[] { 0f });
            Poner(pizza, "tiempoIdle", 1f);
            Engine.RunSeconds(2.9f);
            Assert.False(anim.GetBool("Lanzar"));
            Engine.RunSeconds(0.2f);
            Assert.True(anim.GetBool("Lanzar"));
            pizza.SendMessage("CargarTrozoChocolate");
            pizza.SendMessage("LanzarTrozoChocolate");
            Engine.RunFrames(1);
            Assert.Equal(40f, Vector3.Dot(trozo.GetComponent<Rigidbody>().velocity, trozo.transform.right), 1);

            CuentaAtrasAcabada();
            var lenteja = Lanzador<PizzaLenteja>(out var animL, out var oliva, "pullOliva");
            Poner(lenteja, "tiempoEscondida", 1f);
            Poner(lenteja, "tiempoIdle", 1f);
            Leer<GameObject>(lenteja, "turboTrigger").AddComponent<SphereCollider>();
            Engine.RunSeconds(2.1f);
            Assert.True(animL.GetBool("Lanzar"));
            lenteja.Cargar();
            Assert.True(oliva.GetComponent<Rigidbody>().isKinematic);
            lenteja.Lanzar();
            Engine.RunFrames(1);
            Assert.True(oliva.GetComponent<CapsuleCollider>().enabled);
            Assert.Equal(20f, Vector3.Dot(oliva.GetComponent<Rigidbody>().velocity, oliva.transform.forward), 1);
        }

        [Fact]
        public void Esqueleto_lanza_su_hueso_y_su_lenteja_vuelve_a_esconderse_cuando_se_lo_piden()
        {
            var esqueleto = Lanzador<Esqueleto>(out var anim, out var hueso, "pullHueso");
            Poner(esqueleto, "angulosRotacion", new[] { 0f });
            Poner(esqueleto, "tiempoIdle", 1f);
            Engine.RunSeconds(1.1f);
            Assert.True(anim.GetBool("Lanzar"));
            esqueleto.Cargar();
            esqueleto.Lanzar();
            Engine.RunFrames(1);
            Assert.Null(hueso.transform.parent);
            Assert.Equal(40f, Vector3.Dot(hueso.GetComponent<Rigidbody>().velocity, hueso.transform.right), 1);

            CuentaAtrasAcabada();
            var lenteja = Lanzador<EsqueletoLenteja>(out var animL, out _, "pullHueso");
            Poner(lenteja, "tiempoEscondida", 1f);
            var turbo = Leer<GameObject>(lenteja, "turboTrigger").AddComponent<SphereCollider>();
            Engine.RunSeconds(1.1f);
            Assert.False(animL.GetBool("Escondida") || turbo.enabled);
            lenteja.HacerloEsconder();
            Engine.RunFrames(1);
            Assert.True(animL.GetBool("Escondida") && turbo.enabled);
        }

        [Fact]
        public void Canguro_gira_golpea_y_hace_saltar_a_los_karts_cercanos()
        {
            CuentaAtrasAcabada();
            var cerca = KartEnSuelo("cerca", new Vector3(20, 0, 0));
            var lejos = KartEnSuelo("lejos", new Vector3(100, 0, 0));
            var go = new GameObject("canguro");
            go.SetActive(false);
            var cuerpo = new GameObject("cuerpo");
            var anim = cuerpo.AddComponent<Animator>();
            var c = go.AddComponent<Canguro>();
            Poner(c, "cuerpoCanguro", cuerpo);
            Poner(c, "angulosRotacion", new[] { 5f });
            Engine.FillPlaceholders(c);
            go.SetActive(true);
            Engine.RunSeconds(0.2f);
            Assert.True(anim.GetBool("Hit"));
            Assert.Equal(0f, cerca.GetComponent<Rigidbody>().velocity.y, 1);
            Assert.True(SaltoMaximo(cerca, 0.8f) > 1);
            Assert.Equal(0f, lejos.GetComponent<Rigidbody>().velocity.y, 1);
        }

        [Fact]
        public void Toro_ataca_tras_su_espera_y_su_pisotón_hace_saltar_a_los_karts_cercanos()
        {
            CuentaAtrasAcabada();
            var kart = KartEnSuelo("cerca", new Vector3(20, 0, 0));
            var go = new GameObject("toro");
            go.SetActive(false);
            var anim = go.AddComponent<Animator>();
            var toro = go.AddComponent<ToroEstatua>();
            Poner(toro, "angulosRotacion", new[] { 0f });
            Poner(toro, "duracionIdle", 1f);
            Engine.FillPlaceholders(toro);
            go.SetActive(true);
            Engine.RunSeconds(0.9f);
            Assert.False(anim.GetBool("Atacar"));
            Engine.RunSeconds(0.2f);
            Assert.True(anim.GetBool("Atacar"));
            toro.EfectoImpacto();
            Engine.RunFrames(1);
            Assert.True(kart.GetComponent<Rigidbody>().velocity.y > 1);
        }

        [Fact]
        public void Bumerongo_sale_de_su_agujero_y_al_chocar_un_kart_sale_despedido_en_pedazos()
        {
            var kart = KartEnSuelo("kart", Vector3.zero);
            var go = new GameObject("lenteja");
            go.SetActive(false);
            var bum = new GameObject("bumerongo");
            bum.transform.SetParent(go.transform);
            bum.transform.position = new Vector3(0, 1, 10);
            var capsula = bum.AddComponent<CapsuleCollider>();
            capsula.enabled = false;
            var anim = bum.AddComponent<Animator>();
            anim.enabled = false;
            var lenteja = go.AddComponent<LentejaAgujero>();
            bum.AddComponent<Bumerongo>();
            Poner(bum.GetComponent<Bumerongo>(), "lentejaAgujero", lenteja);
            var trozos = new GameObject[5];
            for (int i = 0; i < 5; i++) { trozos[i] = new GameObject("trozo" + i); trozos[i].transform.SetParent(bum.transform, false); trozos[i].AddComponent<Rigidbody>().useGravity = false; }
            trozos[4].SetActive(false);
            var siguiente = new GameObject("siguiente");
            siguiente.SetActive(false);
            Poner(lenteja, "bumerongo", bum);
            Poner(lenteja, "boomerangs", trozos);
            Poner(lenteja, "tiempoAparicion", 1f);
            Poner(lenteja, "nextLenteja", siguiente);
            Engine.FillPlaceholders(lenteja);
            go.SetActive(true);
            Assert.True(capsula.enabled);
            Engine.RunSeconds(1.1f);
            Assert.True(anim.enabled && anim.GetBool("Aparecer"));
            kart.transform.position = new Vector3(0, 0.65f, 8);
            Engine.RunSeconds(0.2f);
            Assert.False(capsula.enabled || anim.enabled || trozos[0].activeSelf);
            Assert.True(trozos[4].activeSelf);
            Assert.True(trozos[4].GetComponent<Rigidbody>().velocity.z > 30);
            Engine.RunSeconds(1);
            Assert.True(siguiente.activeSelf);
            Engine.RunSeconds(2.1f);
            Assert.True(go == null);
        }

        [Fact]
        public void Barril_rodando_aplasta_al_kart_y_parado_solo_lo_frena()
        {
            var aplastado = KartEnSuelo("aplastado", Vector3.zero);
            var frenado = KartEnSuelo("frenado", new Vector3(30, 0, 0));
            var barril = new GameObject("barril");
            barril.transform.position = new Vector3(0, 1, 0);
            var rb = barril.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.velocity = new Vector3(0, 0, 3);
            var zona = new GameObject("zona");
            zona.transform.SetParent(barril.transform, false);
            zona.AddComponent<BoxCollider>().isTrigger = true;
            var b = zona.AddComponent<BarrilQueTeAplasta>();
            Engine.RunFrames(2);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.amartillado, aplastado.EstadoActualVehiculo);
            rb.velocity = Vector3.zero;
            barril.transform.position = new Vector3(15, 1, 0);
            Engine.RunFrames(2);
            Assert.True(b.heFrenado);
            var rf = frenado.GetComponent<Rigidbody>();
            frenado.transform.position = new Vector3(15, 0.65f, 0);
            rf.velocity = new Vector3(0, 0, 10);
            Engine.RunFrames(1);
            Assert.Equal(3f, rf.velocity.z, 0);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, frenado.EstadoActualVehiculo);
        }

        [Fact]
        public void Palmera_enemigo_especial_acelera_y_dispara_sus_cocos()
        {
            Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;
            PartidaSync.instance.randomsBichosRarosVueltas = new[] { TrampasPistas.Especiales.especial };
            var go = new GameObject("palmera");
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            var palmera = go.AddComponent<PalmeraComportamiento>();
            var hueco = new GameObject("hueco").transform;
            hueco.SetParent(go.transform);
            var coco = new GameObject("coco");
            coco.transform.SetParent(hueco);
            coco.AddComponent<Rigidbody>().isKinematic = true;
            new GameObject("estela").AddComponent<TrailRenderer>().transform.SetParent(coco.transform);
            palmera.fasesCocos = new[] { new PalmeraComportamiento.FaseCocos { posicionCocos = new[] { hueco }, cocos = new GameObject[1], trailsCocos = new TrailRenderer[1] } };
            palmera.velocidad = 10;
            palmera.maxVelocidad = 90;
            palmera.velocidadIncremeno = 100;
            go.SetActive(true);
            TrampasPistas.instace.enemigoEspecial = palmera;
            TrampasPistas.instace.SacaSiguienteBichoRaro();
            Engine.RunFrames(1);
            Assert.True(palmera.iniciarAtaque);
            Engine.RunSeconds(0.15f);
            Assert.True(coco.GetComponent<Rigidbody>().isKinematic);
            Engine.RunSeconds(0.1f);
            var rb = coco.GetComponent<Rigidbody>();
            Assert.False(rb.isKinematic);
            Assert.Null(coco.transform.parent);
            Assert.Equal(-10f, coco.transform.InverseTransformDirection(rb.velocity).z, 0);
        }

        [Fact]
        public void Nube_gigante_avanza_tras_la_cuenta_atras_y_su_rayo_aplasta_al_kart()
        {
            var kart = KartEnSuelo("kart", new Vector3(10, 0, 0));
            var go = new GameObject("nube");
            go.SetActive(false);
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = new Vector3(2, 6, 2);
            new GameObject("cuerpo").transform.SetParent(go.transform);
            var nube = go.AddComponent<NubeGigante>();
            nube.rayo = new GameObject("rayo").transform;
            nube.puntoFinal = new Vector3(100, 0, 0);
            nube.velocidad = 0.1f;
            var tele = CuentaAtrasAcabada();
            tele.cuentaAtrasFinalizada = false;
            go.SetActive(true);
            Engine.RunSeconds(0.5f);
            Assert.Equal(Vector3.zero, go.transform.position);
            tele.cuentaAtrasFinalizada = true;
            Engine.RunSeconds(0.8f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, kart.EstadoActualVehiculo);
            Engine.RunSeconds(0.2f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.amartillado, kart.EstadoActualVehiculo);
        }

        [Fact]
        public void Noria_arranca_su_animacion_y_su_sonido_al_acabar_la_cuenta_atras()
        {
            var tele = CuentaAtrasAcabada();
            tele.cuentaAtrasFinalizada = false;
            var go = new GameObject("noria");
            var anim = go.AddComponent<Animator>();
            anim.enabled = false;
            var sonido = go.AddComponent<AudioSource>();
            sonido.clip = AudioClip.Create("noria", 441000, 1, 44100, false);
            go.AddComponent<Noria>();
            Engine.RunSeconds(0.5f);
            Assert.False(anim.enabled || sonido.isPlaying);
            tele.cuentaAtrasFinalizada = true;
            Engine.RunFrames(2);
            Assert.True(anim.enabled && sonido.isPlaying);
        }

        [Fact]
        public void Matrioska_que_choca_con_un_kart_sale_despedida_hacia_donde_va_el_kart_y_se_destruye()
        {
            Resources.Load<GameObject>("ParticulasHumo").AddComponent<ParticleSystem>();
            var kart = KartEnSuelo("kart", Vector3.zero);
            var grupo = new GameObject("matrioskas");
            var go = new GameObject("matrioska");
            go.SetActive(false);
            go.transform.SetParent(grupo.transform);
            go.transform.position = new Vector3(0, 1, 4);
            var anim = go.AddComponent<Animator>();
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<BoxCollider>();
            var destruir = go.AddComponent<DestruirObjeto>();
            destruir.enabled = false;
            destruir.tiempo = 5;
            var m = go.AddComponent<Matrioska>();
            Poner(m, "destuirObjeto", destruir);
            Engine.FillPlaceholders(m);
            go.SetActive(true);
            Engine.RunFrames(2);
            Assert.True(anim.GetBool("Caminar"));
            kart.transform.position = new Vector3(0, 0.65f, 2);
            Engine.RunFrames(2);
            Assert.Null(go.transform.parent);
            Assert.False(anim.enabled);
            Assert.True(destruir.enabled);
            Assert.Equal(8f, go.GetComponent<Rigidbody>().velocity.z, 0);
        }

        [Fact]
        public void Tramo_de_pista_destrozado_cae_y_vuelve_a_su_sitio_pasado_su_tiempo()
        {
            Engine.CreateSceneObject("calidad", typeof(ManagerCalidad));
            var roto = new GameObject("roto").transform;
            roto.SetParent(new GameObject("circuito roto").transform);
            var entero = new GameObject("trozo");
            entero.transform.SetParent(roto);
            var cayendo = new GameObject("trozo cayendo");
            cayendo.SetActive(false);
            cayendo.transform.SetParent(roto);
            var trozo = entero.AddComponent<DetrozarPista>();
            trozo.trozoHomonimo = cayendo.AddComponent<DetrozarPista>();
            Engine.RunFrames(1);
            trozo.DestruirObjeto();
            Assert.False(entero.activeSelf);
            Engine.RunSeconds(2.6f);
            Assert.Equal(-2.5f, cayendo.transform.position.y, 1);
            Engine.RunSeconds(7.6f);
            Assert.True(entero.activeSelf);
            Assert.False(cayendo.activeSelf);
            Assert.Equal(0f, cayendo.transform.position.y, 3);
        }

        [Fact]
        public void Generador_de_tuercas_las_suelta_cada_poco_mientras_esta_activo()
        {
            PrefabTuerca();
            var g = new GameObject("GeneradorTuercas").AddComponent<GeneradorTuercasATAT>();
            g.transform.position = new Vector3(0, 10, 0);
            Engine.RunFrames(1);
            g.Activar();
            Engine.RunSeconds(0.25f);
            Assert.Empty(Tuercas());
            Engine.RunSeconds(0.1f);
            var primera = Assert.Single(Tuercas());
            Assert.Equal(new Vector3(0, -1, -12), primera.velocity);
            Engine.RunSeconds(0.6f);
            Assert.Equal(3, Tuercas().Length);
            g.Desactivar();
            Engine.RunSeconds(1);
            Assert.Equal(3, Tuercas().Length);
        }

        static void PrefabTuerca()
        {
            var p = Resources.Load<GameObject>("tuerca");
            if (p.GetComponent<Rigidbody>() == null) p.AddComponent<Rigidbody>().useGravity = false;
        }

        static Rigidbody[] Tuercas() => System.Array.FindAll(Object.FindObjectsOfType<Rigidbody>(), r => r.name.StartsWith("tuerca"));

        [Fact]
        public void Farolas_chinas_sueltan_una_sola_farola_al_pasar_el_primer_kart()
        {
            var kart = KartEnSuelo("kart", Vector3.zero);
            var zona = new GameObject("zona");
            var lamparas = new GameObject("Lamparas").transform;
            var gradas = new GameObject("Gradas").transform;
            gradas.SetParent(zona.transform);
            lamparas.SetParent(gradas);
            var farolas = new Rigidbody[2];
            for (int i = 0; i < 2; i++) { farolas[i] = new GameObject("farola" + i).AddComponent<Rigidbody>(); farolas[i].isKinematic = true; farolas[i].useGravity = false; farolas[i].transform.SetParent(lamparas); }
            var lanzador = new GameObject("lanzador");
            lanzador.transform.SetParent(zona.transform);
            lanzador.transform.position = new Vector3(0, 0, 30);
            lanzador.AddComponent<BoxCollider>().isTrigger = true;
            lanzador.GetComponent<BoxCollider>().size = new Vector3(10, 10, 1);
            lanzador.AddComponent<LanzadorFarolasChinas>();
            Engine.RunFrames(1);
            kart.transform.position = new Vector3(0, 0.65f, 30);
            Engine.RunFrames(2);
            Assert.False(farolas[0].isKinematic);
            Assert.True(farolas[0].angularVelocity.magnitude > 0);
            Assert.True(farolas[1].isKinematic);
        }

        [Fact]
        public void Roca_con_gravedad_multiplicada_cae_y_al_golpear_hace_saltar_a_los_karts_cercanos()
        {
            Resources.Load<GameObject>("ParticulasHumo").AddComponent<ParticleSystem>();
            var kart = KartEnSuelo("kart", new Vector3(20, 0, 0));
            var roca = new GameObject("roca");
            roca.SetActive(false);
            roca.transform.position = new Vector3(0, 4, 0);
            roca.AddComponent<Rigidbody>().useGravity = false;
            roca.AddComponent<BoxCollider>();
            roca.AddComponent<AudioSource>();
            var destruir = roca.AddComponent<DestruirObjeto>();
            destruir.enabled = false;
            Engine.FillPlaceholders(roca.AddComponent<MultiplicadorGravedad>());
            roca.SetActive(true);
            Engine.RunFrames(1);
            Assert.Equal(-0.1f, roca.GetComponent<Rigidbody>().velocity.y, 3);
            Assert.True(SaltoMaximo(kart, 1.5f) > 1);
            Assert.True(destruir.enabled);
        }

        [Fact]
        public void ZigZag_mueve_los_powerups_de_lado_a_lado_tras_la_cuenta_atras()
        {
            var tele = CuentaAtrasAcabada();
            tele.cuentaAtrasFinalizada = false;
            var go = new GameObject("powerups");
            go.transform.position = new Vector3(5, 0, 0);
            go.AddComponent<ZigZagPowerUps>();
            Engine.RunSeconds(0.5f);
            Assert.Equal(5f, go.transform.position.x, 3);
            tele.cuentaAtrasFinalizada = true;
            Engine.RunSeconds(2.02f);
            Assert.Equal(1f, go.transform.position.x, 1);
            Engine.RunSeconds(2f);
            Assert.Equal(9f, go.transform.position.x, 1);
        }

        [Fact]
        public void Pieza_lanzada_vuelve_a_su_soporte_pasado_su_tiempo()
        {
            var soporte = new GameObject("soporte").transform;
            soporte.position = new Vector3(3, 2, 1);
            var pieza = Pieza(soporte);
            pieza.SetActive(true);
            var volver = pieza.GetComponent<VolverAlPadreEnUnTiempo>();
            Engine.RunFrames(1);
            volver.Activar();
            Assert.Null(pieza.transform.parent);
            pieza.transform.position = new Vector3(50, 0, 0);
            Engine.RunSeconds(1.9f);
            Assert.Null(pieza.transform.parent);
            Engine.RunSeconds(0.2f);
            Assert.Equal(soporte, pieza.transform.parent);
            Assert.Equal(soporte.position, pieza.transform.position);
        }
    }
}
