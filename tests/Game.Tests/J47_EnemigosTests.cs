using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J47: the lap's special enemy comes out for the leader and attacks.
    public class J47_EnemigosTests : PruebaEnemigos
    {
        static TrampasPistas trampas => TrampasPistas.instace;

        // The leader has reached the lap's trigger: the enemy comes out after its time.
        static void SaleElEnemigo(float segundos)
        {
            Engine.RunFrames(1);
            trampas.SacaSiguienteBichoRaro();
            Engine.RunSeconds(segundos);
        }

        // The enemies drawn for the race's laps, as the master synced them; nothing forced (as the menus leave it before a race).
        static void EnemigosDeLasVueltas(params TrampasPistas.Especiales[] enemigos)
        {
            Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;
            PartidaSync.instance.randomsBichosRarosVueltas = enemigos;
        }

        // A dynamic asset-bundle prefab as the project holds it: a body and a solid collider.
        static GameObject PrefabDinamico(string nombre)
        {
            var p = Resources.Load<GameObject>(nombre);
            if (p.GetComponent<Rigidbody>() == null) { p.AddComponent<Rigidbody>().isKinematic = true; p.AddComponent<BoxCollider>(); }
            return p;
        }

        [Fact]
        public void KingKong_sale_para_el_lider_lanza_sus_barriles_y_vuelve_a_esconderse()
        {
            EnemigosDeLasVueltas(TrampasPistas.Especiales.KongBarriles);
            PrefabDinamico("BarrelGO");
            var go = new GameObject("kong");
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            var modelo = new GameObject("mono");
            modelo.transform.SetParent(go.transform);
            var anim = modelo.AddComponent<Animator>();
            var kong = go.AddComponent<KingKong>();
            Engine.FillPlaceholders(kong);
            go.SetActive(true);
            trampas.kong = kong;
            trampas.tiempoSalidaKong = 1;
            SaleElEnemigo(2.1f);
            Assert.True(kong.activo && trampas.hayUnoActivo);
            Assert.Equal(Vector3.zero, go.transform.localPosition);
            Assert.True(anim.GetBool("LanzandoBarriles"));
            var eventos = modelo.AddComponent<LanzadorBarril>();
            eventos.king = kong;
            eventos.AccionLanzar();
            Engine.RunSeconds(0.6f);
            var barril = kong.barriles[0].GetComponent<Rigidbody>();
            Assert.True(barril.gameObject.activeSelf);
            Assert.False(barril.isKinematic);
            Assert.True(Vector3.Dot(barril.velocity, kong.limiteLanzamientoDerecha.forward) > 1000);
            kong.objetosLanzados = kong.objetosLanzadosTotales;
            eventos.ComprobarBarriles();
            Engine.RunSeconds(3.6f);
            Assert.False(kong.activo || trampas.hayUnoActivo);
            Assert.False(modelo.activeSelf);
        }

        [Fact]
        public void Cosaco_sale_lanza_una_pieza_de_tetris_y_al_caer_hace_saltar_a_los_karts_cercanos()
        {
            EnemigosDeLasVueltas(TrampasPistas.Especiales.Ruso);
            var kart = KartEnSuelo("lider", new Vector3(10, 0, 0));
            PrefabDinamico("TetrisPieza_I").AddComponent<PiezasTetris>();
            new GameObject("pieza").transform.SetParent(Resources.Load<GameObject>("TetrisPieza_I").transform);
            var go = new GameObject("cosaco");
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            var modelo = new GameObject("modelo");
            modelo.transform.SetParent(go.transform);
            modelo.AddComponent<Animation>().AddClip(new AnimationClip { name = "MonoLanzaPiezaTetris" }, "MonoLanzaPiezaTetris");
            var ruso = go.AddComponent<CosacoTetris>();
            ruso.piezaTetrisPrefab = new GameObject[1];
            var mano = new GameObject("mano").transform;
            ruso.posicionInstanciaPieza = new GameObject("punto").transform;
            ruso.posicionInstanciaPieza.SetParent(mano);
            mano.SetParent(go.transform);
            Engine.FillPlaceholders(ruso);
            ruso.transform.position = new Vector3(0, 10, 0);
            ruso.m_collider.transform.position = new Vector3(0, 0.4f, 0);
            go.SetActive(true);
            trampas.ruso = ruso;
            SaleElEnemigo(4.7f);
            Assert.True(ruso.activo && trampas.hayUnoActivo);
            var eventos = modelo.AddComponent<LanzadorBarril>();
            eventos.ruso = ruso;
            eventos.AccionLanzarRuso();
            Assert.Equal(0f, kart.GetComponent<Rigidbody>().velocity.y, 1);
            Assert.True(SaltoMaximo(kart, 0.7f) > 1);
            Assert.Equal(1, ruso.piezasLanzadas);
        }

        [Fact]
        public void AtAt_sale_sus_pisadas_hacen_saltar_y_sus_patas_aplastan_al_kart()
        {
            EnemigosDeLasVueltas(TrampasPistas.Especiales.Atat);
            var cerca = KartEnSuelo("cerca", new Vector3(20, 0, 0));
            var pisado = KartEnSuelo("pisado", new Vector3(-20, 0, 0));
            var padre = new GameObject("atat-grupo");
            var pivote = new GameObject("atat-pivote");
            pivote.transform.SetParent(padre.transform);
            var go = new GameObject("atat");
            go.SetActive(false);
            go.transform.SetParent(pivote.transform);
            go.AddComponent<AudioSource>();
            go.AddComponent<Animator>();
            var tuercas = new GameObject("GeneradorTuercas");
            tuercas.transform.SetParent(go.transform);
            tuercas.AddComponent<GeneradorTuercasATAT>();
            var pata = new GameObject("pata");
            pata.transform.SetParent(go.transform);
            pata.transform.position = new Vector3(-20, 1, 0);
            pata.AddComponent<BoxCollider>().size = new Vector3(3, 3, 3);
            pata.AddComponent<AtAtColisiones>().miRodilla = new GameObject("rodilla").transform;
            var atat = go.AddComponent<AtAt>();
            Engine.FillPlaceholders(atat);
            var polvo = new GameObject("polvo").AddComponent<ParticleSystem>();
            atat.particulasPatas1 = new[] { polvo, polvo };
            go.SetActive(true);
            trampas.atat = atat;
            trampas.tiempoSalidaAtat = 1;
            SaleElEnemigo(1.1f);
            Assert.True(atat.activo && trampas.hayUnoActivo);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.amartillado, pisado.EstadoActualVehiculo);
            atat.ReproduciarParticulasPatas(0);
            Engine.RunFrames(1);
            Assert.True(cerca.GetComponent<Rigidbody>().velocity.y > 1);
            Assert.True(polvo.isPlaying);
        }

        [Fact]
        public void Nave_llega_baja_y_sus_disparos_revientan_al_kart_donde_caen()
        {
            EnemigosDeLasVueltas(TrampasPistas.Especiales.Nave);
            PiezasPowerups.Explosion(Resources.Load<GameObject>("Explosion_V2"));
            var kart = KartEnSuelo("lider", new Vector3(0, 0, 0));
            var go = new GameObject("nave");
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            new GameObject("modelo").transform.SetParent(go.transform);
            new GameObject("MonoModel").transform.SetParent(go.transform);
            var nave = go.AddComponent<NaveXwing>();
            nave.proyectiles = new GameObject("proyectiles").transform;
            GameObject primero = null;
            for (int i = 0; i < 8; i++)
            {
                var p = new GameObject("disparo" + i);
                p.SetActive(false);
                p.transform.SetParent(nave.proyectiles);
                p.AddComponent<Rigidbody>().isKinematic = true;
                p.AddComponent<BoxCollider>().isTrigger = true;
                var ex = new GameObject("explosion");
                ex.SetActive(false);
                ex.transform.SetParent(p.transform);
                p.AddComponent<ProyectilNave>().explosion = PiezasPowerups.Explosion(ex).GetComponent<explosionv2>();
                primero = primero ?? p;
            }
            nave.puntosDisparo = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                nave.puntosDisparo[i] = new GameObject("cañon" + i).transform;
                nave.puntosDisparo[i].position = new Vector3(0, 8, 0);
                nave.puntosDisparo[i].eulerAngles = new Vector3(0, 0, -90);
            }
            nave.speedRotation = 200;
            Engine.FillPlaceholders(nave);
            go.SetActive(true);
            trampas.nave = nave;
            trampas.tiempoSalidaNave = 1;
            SaleElEnemigo(1.5f);
            Assert.True(nave.activo && trampas.hayUnoActivo);
            Assert.True(primero.activeSelf);
            Assert.Null(primero.transform.parent);
            Assert.False(kart.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(1.5f);
            Assert.True(kart.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(2);
            Assert.False(trampas.hayUnoActivo);
        }

        [Fact]
        public void Meteoritos_tiñen_el_cielo_y_caen_sobre_el_kart_aplastandolo_y_rompiendo_la_pista()
        {
            EnemigosDeLasVueltas(TrampasPistas.Especiales.Meteoritos);
            Engine.CreateSceneObject("calidad", typeof(ManagerCalidad));
            RenderSettings.skybox = new Material(Shader.Find("Skybox/Procedural"));
            RenderSettings.skybox.SetColor("_Tint", Color.gray);
            var kart = KartEnSuelo("lider", new Vector3(0, 0, 0));
            var go = new GameObject("meteoritos");
            var lluvia = go.AddComponent<Meteoritos>();
            lluvia.circuitoRoto = new GameObject("circuito roto").transform;
            lluvia.meteoritoPadre = new GameObject("meteoritos").transform;
            var roto = new GameObject("roto");
            roto.transform.SetParent(lluvia.circuitoRoto);
            var entero = new GameObject("trozo");
            entero.transform.SetParent(roto.transform);
            var cayendo = new GameObject("trozo cayendo");
            cayendo.transform.SetParent(roto.transform);
            var trozo = entero.AddComponent<DetrozarPista>();
            trozo.trozoHomonimo = cayendo.AddComponent<DetrozarPista>();
            var m = new GameObject("meteorito");
            m.SetActive(false);
            m.transform.SetParent(lluvia.meteoritoPadre);
            m.AddComponent<AudioSource>();
            m.AddComponent<SphereCollider>().radius = 2;
            new GameObject("Roca").transform.SetParent(m.transform);
            var meteorito = m.AddComponent<Meteorito>();
            meteorito.explosion = new GameObject("explosion");
            meteorito.explosion.SetActive(false);
            new GameObject("ParticulasRocas").transform.SetParent(meteorito.explosion.transform);
            trampas.meteoritos = lluvia;
            trampas.tiempoSalidaMeteoritos = 1;
            SaleElEnemigo(3.5f);
            Assert.True(lluvia.activo && trampas.hayUnoActivo);
            Assert.NotEqual(Color.gray, RenderSettings.skybox.GetColor("_Tint"));
            Assert.False(m.activeSelf);
            Engine.RunSeconds(3);
            Assert.True(m.activeSelf);
            Assert.True(RenderSettings.skybox.GetColor("_Tint").g < 0.1f);
            Engine.RunSeconds(1.5f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.amartillado, kart.EstadoActualVehiculo);
            Assert.True(meteorito.explosion.activeSelf);
            Assert.False(entero.activeSelf);
            Assert.True(cayendo.transform.position.y < 0);
            Engine.RunSeconds(6);
            Assert.False(trampas.hayUnoActivo);
        }

        [Fact]
        public void MonoZepelin_elige_un_kart_a_su_derecha_y_le_suelta_una_bomba_que_lo_revienta()
        {
            PiezasPowerups.Explosion(Resources.Load<GameObject>("Explosion_V2"));
            var destino = new Vector3(-8.7f, 0, -49.2f);
            var kart = KartEnSuelo("lider", destino);
            kart.transform.rotation = Quaternion.LookRotation(-destino);
            gm.ArrayCochesCircuitoParaNonMasterClients = new[] { kart.gameObject };
            gm.waypointsTotales = new Transform[151];
            gm.waypointsTotales[150] = new GameObject("wp150").transform;
            gm.waypointsTotales[150].position = destino;
            var go = new GameObject("zepelin");
            go.SetActive(false);
            var mono = new GameObject("mono");
            mono.transform.SetParent(go.transform);
            var anim = mono.AddComponent<Animator>();
            var evento = mono.AddComponent<MonoZepelinLanzarAnim>();
            var zepelin = go.AddComponent<MonoZepelin>();
            zepelin.speed = 100;
            zepelin.bombaPadre = new GameObject("bombas").transform;
            zepelin.puntoLanzamiento = new GameObject("trampilla").transform;
            zepelin.puntoLanzamiento.position = destino + Vector3.up * 6;
            var b = new GameObject("bomba");
            b.SetActive(false);
            b.transform.SetParent(zepelin.bombaPadre);
            b.AddComponent<Rigidbody>().isKinematic = true;
            b.AddComponent<SphereCollider>().isTrigger = true;
            new GameObject("misil").transform.SetParent(b.transform);
            var bomba = b.AddComponent<Bomba>();
            go.SetActive(true);
            Engine.RunSeconds(14);
            Assert.Equal(2, anim.GetInteger("Estado"));
            evento.Lanzado();
            Assert.True(b.activeSelf && bomba.lanzadoPorZepelin);
            Assert.Null(b.transform.parent);
            Engine.RunSeconds(0.8f);
            Assert.False(b.activeSelf);
            Assert.True(kart.m_cochePhoton.sufriendoExplosionBomba);
        }

        [Fact]
        public void MatrioskaGigante_salta_tras_la_cuenta_atras_y_su_golpe_hace_saltar_a_los_karts_cercanos()
        {
            CuentaAtrasAcabada();
            var cerca = KartEnSuelo("cerca", new Vector3(10, 0, 0));
            var lejos = KartEnSuelo("lejos", new Vector3(60, 0, 0));
            var go = new GameObject("matrioska");
            go.SetActive(false);
            var anim = go.AddComponent<Animator>();
            var m = go.AddComponent<MatrioskaGigante>();
            Poner(m, "angulosRotacion", new[] { 20f });
            Poner(m, "duracionIdle", 1f);
            m.zonaDeGolpeo = 30;
            Engine.FillPlaceholders(m);
            go.SetActive(true);
            Engine.RunSeconds(1.5f);
            Assert.Equal(20f, go.transform.eulerAngles.y, 1);
            Assert.True(anim.GetBool("Saltar"));
            go.SendMessage("EfectoAplastar");
            Engine.RunFrames(1);
            Assert.True(cerca.GetComponent<Rigidbody>().velocity.y > 1);
            Assert.Equal(0f, lejos.GetComponent<Rigidbody>().velocity.y, 1);
        }

        [Fact]
        public void Halo_del_mono_gigante_levanta_sin_gravedad_a_los_karts_rivales_que_entran()
        {
            var dueño = KartEnSuelo("dueño", new Vector3(0, 0, 0));
            var rival = KartEnSuelo("rival", new Vector3(30, 0, 0));
            var go = new GameObject("halo");
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.GetComponent<SphereCollider>().radius = 6;
            go.AddComponent<HaloMonoGigante>().cocheMio = dueño.m_cochePhoton;
            Engine.RunFrames(2);
            rival.transform.position = new Vector3(3, 0.65f, 0);
            Engine.RunFrames(2);
            var rb = rival.GetComponent<Rigidbody>();
            Assert.False(rb.useGravity);
            Assert.True(rb.velocity.y > 1);
            Assert.True(dueño.GetComponent<Rigidbody>().useGravity);
        }

        [Fact]
        public void Solo_el_lider_que_no_esta_en_la_ultima_vuelta_saca_al_enemigo_al_cruzar_el_trigger()
        {
            EnemigosDeLasVueltas(TrampasPistas.Especiales.Destrozado, TrampasPistas.Especiales.Destrozado);
            Config.numeroVueltas[Config.numeroActualDeCarrera - 1] = 3;
            Engine.CreateSceneObject("eventos", typeof(EventosEspecialesManager));
            gm.trampasPistasActual = trampas;
            var mono = new GameObject("mono destrozador");
            new GameObject("malla").transform.SetParent(mono.transform);
            trampas.destrozar = mono.AddComponent<DestrozarCarretera>();
            trampas.tiempoSalidaMonoDestrozador = 0;
            var meta = trampas.gameObject.AddComponent<BoxCollider>();
            meta.isTrigger = true;
            meta.size = new Vector3(20, 10, 2);
            trampas.transform.position = new Vector3(0, 0, 50);
            var segundo = KartEnSuelo("segundo", Vector3.zero, posicion: 2, vuelta: 1);
            var lider = KartEnSuelo("lider", new Vector3(10, 0, 0), posicion: 1, vuelta: 3);
            var id = lider.m_cochePhoton.photonView.viewID;
            foreach (var (k, vuelta) in new[] { (lider, 3), (segundo, 1), (lider, 1) })
            {
                Assert.False(trampas.destrozar.activo);
                PartidaSync.instance.datosCoches[id] = new PartidaSync.DatosOnlineKart(1, vuelta, 1, 0, id, 0, 1, 0);
                k.transform.position = new Vector3(0, 0.65f, 50);
                Engine.RunFrames(3);
                k.transform.position = new Vector3(0, 0.65f, 0);
                Engine.RunFrames(3);
            }
            Assert.True(trampas.destrozar.activo && trampas.hayUnoActivo);
        }
    }
}
