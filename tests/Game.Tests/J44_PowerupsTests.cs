using StandIn;
using UnityEngine;
using Xunit;
using static Game.Tests.PiezasEfectos;

namespace Game.Tests
{
    // Building pieces the J44 prefabs share.
    public static class PiezasEfectos
    {
        // A new child of this object, as a prefab holds it.
        public static GameObject Hijo(Transform padre, string nombre)
        {
            var h = new GameObject(nombre);
            h.transform.SetParent(padre, false);
            return h;
        }
    }

    // J44: the power-ups that act on a kart for their time and then give it back as it was.
    public class J44_EfectosTests : PruebaImpactos
    {
        // An AI kart on its wheels (so its vehicle controller starts and takes its engine sounds), set up offline as the race does.
        static ColisionesCoche KartConRuedas(string nombre, Vector3 pos)
        {
            var kart = PiezasCarrera.Kart(nombre, pos, false, go => { go.AddComponent<IRDS.AI.IRDSNavigateTWaypoints>(); go.AddComponent<IRDS.AI.IRDSCarControllerAI>(); }, true);
            kart.GetComponent<ConfiguracionKart>().DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheOffline);
            return kart;
        }

        [Fact]
        public void Turbo_sube_la_velocidad_maxima_con_su_sonido_y_la_devuelve_pasado_su_tiempo()
        {
            gm.clipsTurbo = new[] { AudioClip.Create("turbo", 1000, 1, 1000, false) };
            var kart = KartConRuedas("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            float maxima = Leer<float>(kart, "velocidadMaximaBase");
            var sonido = kart.m_VehicelCtl.vehicleAudio.engineExtras.turboAudioSource;
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.brirero);
            Engine.RunFrames(2);
            Assert.True(kart.estoyEnTurbo);
            Assert.True(kart.m_VehicelCtl.maxSpeedForward > maxima * 2);
            Assert.True(sonido.isPlaying);
            Engine.RunSeconds(3.3f);
            Assert.True(kart.estoyEnTurbo);
            Engine.RunSeconds(1.5f);
            Assert.False(kart.estoyEnTurbo);
            Assert.Equal(maxima, kart.m_VehicelCtl.maxSpeedForward, 3);
            Assert.False(sonido.isPlaying);
        }

        [Fact]
        public void Pocion_mini_encoge_y_frena_al_kart_y_pasado_su_tiempo_vuelve_a_su_tamano()
        {
            var kart = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            float maxima = Leer<float>(kart, "velocidadMaximaBase");
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.pocionmini);
            Engine.RunSeconds(0.2f);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.mini, kart.EstadoActualVehiculo);
            Assert.Equal(0.5f, kart.transform.localScale.x, 3);
            Assert.True(kart.m_VehicelCtl.maxSpeedForward < maxima * 0.1f);
            Engine.RunSeconds(4.3f);
            Assert.Equal(1f, kart.transform.localScale.x, 3);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, kart.EstadoActualVehiculo);
            Engine.RunSeconds(1f);
            Assert.Equal(maxima, kart.m_VehicelCtl.maxSpeedForward, 3);
        }

        [Fact]
        public void Turbo_que_acaba_con_la_pocion_mini_aun_activa_no_le_quita_la_pocion_al_kart()
        {
            var kart = KartConRuedas("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            float maxima = Leer<float>(kart, "velocidadMaximaBase");
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.pocionmini);
            Engine.RunFrames(2);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.brirero);
            Engine.RunSeconds(4.05f);
            Assert.False(kart.estoyEnTurbo);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.mini, kart.EstadoActualVehiculo);
            Assert.True(kart.m_VehicelCtl.maxSpeedForward < maxima * 0.6f);
        }

        [Fact]
        public void Hielo_congela_al_kart_en_su_cubo_y_pasado_su_tiempo_lo_descongela()
        {
            var cubo = Resources.Load<GameObject>("iceCube");
            cubo.AddComponent<BoxCollider>().enabled = false;
            cubo.AddComponent<AudioSource>();
            var desaparecer = cubo.AddComponent<EfectoDesaparecer>();
            desaparecer.enabled = false;
            desaparecer.renderers = new Renderer[] { cubo.AddComponent<MeshRenderer>() };
            desaparecer.objetosQueApagarDirectamente = new GameObject[0];
            var kart = PiezasPowerups.Kart("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            var rb = kart.GetComponent<Rigidbody>();
            float masa = rb.mass, agarre = kart.m_VehicelCtl.tireFriction;
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.hielo);
            var hielo = kart.transform.Find("iceCube");
            Assert.NotNull(hielo);
            Assert.True(hielo.GetComponent<BoxCollider>().enabled);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.congelado, kart.EstadoActualVehiculo);
            Assert.True(kart.m_VehicelCtl.congelado);
            Assert.Equal(0f, kart.m_VehicelCtl.tireFriction);
            Assert.Equal(1.5f * masa, rb.mass, 3);
            Engine.RunSeconds(2f);
            Assert.True(kart.m_VehicelCtl.congelado);
            Engine.RunSeconds(0.5f);
            Assert.False(kart.m_VehicelCtl.congelado);
            Assert.Equal(ColisionesCoche.EstadoVehiculo.normal, kart.EstadoActualVehiculo);
            Assert.Equal(agarre, kart.m_VehicelCtl.tireFriction);
            Assert.Equal(masa, rb.mass, 3);
            Engine.RunSeconds(0.3f);
            Assert.True(hielo == null);
        }


        // The head bomb ("BombaSoyLaBomba", blinking over the kart) and its blast ("ExplosionSoyLaBomba", a sphere trigger) as the project holds them.
        static MeshRenderer PrefabsBomba()
        {
            var cabeza = Resources.Load<SoyLaBomba>("BombaSoyLaBomba");
            cabeza.bombaVisualCabeza = true;
            var malla = new GameObject("malla").AddComponent<MeshRenderer>();
            malla.sharedMaterial = new Material(Shader.Find("Standard"));
            malla.transform.SetParent(cabeza.transform, false);
            var onda = Resources.Load<SoyLaBomba>("ExplosionSoyLaBomba");
            var esfera = onda.gameObject.AddComponent<SphereCollider>();
            esfera.isTrigger = true;
            esfera.radius = 10;
            return malla;
        }

        [Fact]
        public void Bomba_del_martillo_bazoka_explota_a_los_cinco_segundos_y_revienta_al_portador_y_a_los_de_al_lado()
        {
            var malla = PrefabsBomba();
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            var portador = PiezasPowerups.Kart("portador", Vector3.zero);
            var cerca = PiezasPowerups.Kart("cerca", new Vector3(6, 0, 0));
            var lejos = PiezasPowerups.Kart("lejos", new Vector3(40, 0, 0));
            var atacante = PiezasPowerups.Kart("atacante", new Vector3(-6, 0, 0));
            portador.GetComponent<ConfiguracionKart>().renderersCarroceria[0].sharedMaterial = malla.sharedMaterial;
            Engine.RunSeconds(0.5f);
            portador.SufrirImpactoPowerup(Powerup.TipoPowerup.martilloBazoka, null, true, atacante.transform);
            var bomba = portador.GetComponentInChildren<SoyLaBomba>();
            Assert.True(bomba.bombaVisualCabeza);
            Engine.RunSeconds(4.9f);
            Assert.True(bomba != null);
            Assert.False(cerca.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(0.2f);
            Assert.True(bomba == null);
            Assert.True(portador.m_cochePhoton.sufriendoExplosionBomba);
            Assert.True(cerca.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(lejos.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(atacante.m_cochePhoton.sufriendoExplosionBomba);
            Engine.RunSeconds(1.5f);
            Assert.Null(portador.GetComponentInChildren<SoyLaBomba>());
            Assert.False(portador.m_cochePhoton.sufriendoExplosionBomba);
            Assert.False(portador.GetComponent<Rigidbody>().isKinematic);
        }

        [Fact]
        public void Escudo_quita_la_bomba_de_encima_y_el_kart_ya_no_explota()
        {
            var malla = PrefabsBomba();
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            var portador = PiezasPowerups.Kart("portador", Vector3.zero);
            var atacante = PiezasPowerups.Kart("atacante", new Vector3(-30, 0, 0));
            portador.GetComponent<ConfiguracionKart>().renderersCarroceria[0].sharedMaterial = malla.sharedMaterial;
            Engine.RunSeconds(0.5f);
            portador.SufrirImpactoPowerup(Powerup.TipoPowerup.martilloBazoka, null, true, atacante.transform);
            Engine.RunSeconds(1f);
            portador.SufrirImpactoPowerup(Powerup.TipoPowerup.escudo);
            Engine.RunFrames(2);
            Assert.Null(portador.GetComponentInChildren<SoyLaBomba>());
            Engine.RunSeconds(4.2f);
            Assert.Null(Object.FindObjectOfType<SoyLaBomba>());
            Assert.False(portador.m_cochePhoton.sufriendoExplosionBomba);
        }

        [Fact]
        public void Platano_corta_el_turbo_y_mientras_resbala_no_se_puede_volver_a_acelerar()
        {
            gm.clipsTurbo = new[] { AudioClip.Create("turbo", 1000, 1, 1000, false) };
            var kart = KartConRuedas("ia", Vector3.zero);
            Engine.RunSeconds(0.5f);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.brirero);
            Engine.RunFrames(2);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.platano);
            Assert.False(kart.estoyEnTurbo);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.brirero);
            Assert.False(kart.estoyEnTurbo);
            Engine.RunSeconds(2.6f);
            kart.SufrirImpactoPowerup(Powerup.TipoPowerup.brirero);
            Assert.True(kart.estoyEnTurbo);
        }
    }
}

namespace Game.Tests
{
    // J44: the crazy chicken and the banana tree.
    public class J44_GallinaTests : PruebaImpactos
    {
        // The thrown-chicken prefab ("gallina") as the project holds it: body and collider, model, attack trigger, feathers and splash.
        static GameObject PrefabGallina()
        {
            var raiz = Resources.Load<GameObject>("gallina");
            raiz.SetActive(false);
            Hijo(Hijo(raiz.transform, "model").transform, "gallina_mesh");
            var trigger = Hijo(raiz.transform, "collider-trigger");
            trigger.AddComponent<CapsuleCollider>().isTrigger = true;
            trigger.AddComponent<ColliderAtaquePowerup>();
            Hijo(raiz.transform, "ParticulasAgua").AddComponent<ParticleSystem>();
            var loca = raiz.AddComponent<GallinaLoca>();
            loca.rb = raiz.AddComponent<Rigidbody>();
            loca.miCollider = raiz.AddComponent<BoxCollider>();
            loca.miAnimator = raiz.AddComponent<Animator>();
            loca.particulasPlumas = Hijo(raiz.transform, "plumas").AddComponent<ParticleSystem>();
            var mutacion = raiz.AddComponent<MutacionGallina>();
            mutacion.objetoLanzable = true;
            Engine.FillPlaceholders(mutacion);
            mutacion.mesh = raiz.AddComponent<SkinnedMeshRenderer>();
            raiz.SetActive(true);
            return raiz;
        }

        // What the chicken drops, as the project's prefabs hold them: a body, its attack trigger and the "Recoger" pick-up zone.
        static void PrefabSoltable(string nombre)
        {
            var raiz = Resources.Load<GameObject>(nombre);
            raiz.AddComponent<Rigidbody>().useGravity = false;
            raiz.AddComponent<BoxCollider>();
            var trigger = Hijo(raiz.transform, "collider-trigger");
            trigger.AddComponent<SphereCollider>().isTrigger = true;
            trigger.AddComponent<CapsuleCollider>().isTrigger = true;
            trigger.AddComponent<ColliderAtaquePowerup>();
            Hijo(raiz.transform, "Recoger");
        }

        [Fact]
        public void Gallina_platano_corre_creciendo_y_suelta_doce_platanos_del_lanzador_y_desaparece_a_los_diez_segundos()
        {
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            PrefabGallina();
            PrefabSoltable("platano");
            var ia = PiezasPowerups.Kart("ia", Vector3.zero);
            var pv = ia.GetComponent<PhotonView>();
            PartidaSync.instance.cochesEnPista.Add(pv);
            Engine.RunSeconds(0.5f);
            ia.m_cochePhoton.EnviarEventoLanzarPowerup(Powerup.TipoPowerup.gallinaPlatano, Vector3.forward, new Vector3(0, 0, 3), Quaternion.identity);
            Engine.RunFrames(3);
            var gallina = Object.FindObjectOfType<GallinaLoca>();
            Assert.NotNull(gallina);
            Assert.Null(gallina.GetComponent<Rigidbody>());
            Engine.RunSeconds(0.5f);
            Assert.True(gallina.transform.position.z > 20f);
            Assert.Equal(18f, gallina.transform.localScale.x, 3);
            Assert.Equal(2, Object.FindObjectsOfType<ColliderAtaquePowerup>().Length - 1);
            Engine.RunSeconds(3.6f);
            var ataques = Object.FindObjectsOfType<ColliderAtaquePowerup>();
            Assert.Equal(13, ataques.Length);
            foreach (var a in ataques)
            {
                Assert.Equal(pv.viewID, a.idPhotonLanzador);
                if (a.transform.parent != gallina.transform) Assert.Null(a.transform.parent.Find("Recoger"));
            }
            Engine.RunSeconds(1f);
            Assert.Equal(13, Object.FindObjectsOfType<ColliderAtaquePowerup>().Length);
            Engine.RunSeconds(5f);
            Assert.True(gallina == null);
        }

        // The AI kart that throws, registered in the race.
        static ColisionesCoche Lanzador()
        {
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            PrefabGallina();
            var ia = PiezasPowerups.Kart("ia", Vector3.zero);
            PartidaSync.instance.cochesEnPista.Add(ia.GetComponent<PhotonView>());
            Engine.RunSeconds(0.5f);
            return ia;
        }

        [Fact]
        public void Gallina_bazoka_suelta_ocho_bombas_y_gallina_hielo_doce_bloques_pesados_que_no_frenan()
        {
            PrefabSoltable("Hielo");
            var hieloPrefab = Resources.Load<GameObject>("Hielo");
            hieloPrefab.AddComponent<FrenarseComoPlatano>().enabled = false;
            Resources.Load<GameObject>("Bomba").AddComponent<BoxCollider>();
            var ia = Lanzador();
            ia.m_cochePhoton.EnviarEventoLanzarPowerup(Powerup.TipoPowerup.gallinaBazoka, Vector3.right, new Vector3(0, 0, 3), Quaternion.identity);
            ia.m_cochePhoton.EnviarEventoLanzarPowerup(Powerup.TipoPowerup.gallinaHielo, Vector3.left, new Vector3(0, 0, 3), Quaternion.identity);
            Engine.RunSeconds(4.7f);
            var bombas = System.Array.FindAll(Object.FindObjectsOfType<BoxCollider>(), c => c.name.StartsWith("Bomba"));
            Assert.Equal(8, bombas.Length);
            Assert.All(bombas, b => Assert.Equal(2f, b.transform.localScale.x, 3));
            var hielos = System.Array.FindAll(Object.FindObjectsOfType<Rigidbody>(), r => r.name.StartsWith("Hielo"));
            Assert.Equal(12, hielos.Length);
            Assert.All(hielos, h => Assert.Equal(1000f, h.mass));
            Assert.All(hielos, h => Assert.Null(h.GetComponent<FrenarseComoPlatano>()));
        }

        [Fact]
        public void Gallina_que_se_sale_del_suelo_explota_salvo_la_fantasma()
        {
            foreach (var z in new[] { 28f, -28f })
            {
                var suelo = new GameObject("suelo");
                suelo.layer = LayerMask.NameToLayer("suelo");
                suelo.AddComponent<BoxCollider>().size = new Vector3(100, 1, 50);
                suelo.transform.position = new Vector3(0, -0.5f, z);
            }
            var ia = Lanzador();
            ia.m_cochePhoton.EnviarEventoLanzarPowerup(Powerup.TipoPowerup.gallina, Vector3.forward, new Vector3(0, 0, 3), Quaternion.identity);
            ia.m_cochePhoton.EnviarEventoLanzarPowerup(Powerup.TipoPowerup.gallinaEscudo, Vector3.back, new Vector3(0, 0, -3), Quaternion.identity);
            Engine.RunFrames(3);
            var gallinas = Object.FindObjectsOfType<GallinaLoca>();
            var normal = System.Array.Find(gallinas, g => g.GetComponentInChildren<ColliderAtaquePowerup>().tipo == Powerup.TipoPowerup.gallina);
            var fantasma = System.Array.Find(gallinas, g => g != normal);
            Engine.RunSeconds(1.5f);
            Assert.True(normal != null);
            Assert.True(normal.transform.position.z > 53f);
            Assert.True(normal.transform.position.y < -10f);
            Assert.Equal(0f, fantasma.transform.position.y, 3);
            Engine.RunSeconds(2.2f);
            Assert.True(normal == null);
            Assert.True(fantasma != null);
            Assert.True(fantasma.transform.position.z < -150f);
            Assert.Equal(0f, fantasma.transform.position.y, 3);
        }

        [Fact]
        public void Arbol_suelta_sus_platanos_donde_estan_y_desaparece()
        {
            var arbol = new GameObject("arbol");
            var anim = arbol.AddComponent<Animation>();
            var platanos = new[] { Hijo(arbol.transform, "p1").transform, Hijo(arbol.transform, "p2").transform };
            platanos[0].localPosition = new Vector3(1, 5, 0);
            arbol.transform.position = new Vector3(10, 0, 0);
            var soltar = arbol.AddComponent<SoltarPlatanos>();
            soltar.platanos = platanos;
            soltar.SoltarPlatanitos();
            Engine.RunFrames(1);
            Assert.True(arbol == null);
            Assert.Null(platanos[0].parent);
            Assert.Equal(new Vector3(11, 5, 0), platanos[0].position);
            Assert.True(platanos[1] != null);
        }
    }
}

namespace Game.Tests
{
    // J44: the monkey cloud, a banana fused with ice held by an AI driver, sends its monkeys at the leaders.
    public class J44_NubeMonosTests : PruebaImpactos
    {
        // The hypnotising monkey's prefab ("MonoHieloEscudo") as the project holds it: its animator, models, effects and hit sphere.
        static void PrefabMonoHielo()
        {
            var mono = Resources.Load<MonoLanzadorPlatanos>("MonoHieloEscudo");
            mono.anim = mono.gameObject.AddComponent<Animator>();
            mono.sphere = mono.gameObject.AddComponent<SphereCollider>();
            mono.sphere.isTrigger = true;
            mono.particulaAparicion = Hijo(mono.transform, "aparicion").AddComponent<ParticleSystem>();
            mono.modeloMono = mono.MonoModelo = Hijo(mono.transform, "mono");
            mono.hipnosis = Hijo(mono.transform, "nube hipnosis");
            mono.efectoHipnosis = Hijo(mono.transform, "espiral");
            mono.efectoHipnosis.SetActive(false);
            mono.platanosDer = mono.platanosIzq = mono.martillos = new GameObject[0];
        }

        static ColisionesCoche KartEnPosicion(string nombre, float z, int posicion)
        {
            var kart = PiezasPowerups.Kart(nombre, new Vector3(0, 0, z));
            var pv = kart.GetComponent<PhotonView>();
            PartidaSync.instance.cochesEnPista.Add(pv);
            PartidaSync.instance.datosCoches[pv.viewID] = new PartidaSync.DatosOnlineKart(posicion, 1, 1, 0, pv.viewID, 0, 1, 0);
            return kart;
        }

        static bool Hipnotizado(ColisionesCoche kart) => Leer<Coroutine>(kart, "hipnosisCorrutina") != null;

        [Fact]
        public void Nube_de_monos_hipnotiza_cuatro_segundos_a_los_tres_primeros_con_un_mono_cada_segundo()
        {
            Engine.CreateSceneObject("EventosEspeciales", typeof(EventosEspecialesManager));
            PrefabMonoHielo();
            var ia = KartEnPosicion("ia", 0, 4);
            var primeros = new[] { KartEnPosicion("primero", 60, 1), KartEnPosicion("segundo", 40, 2), KartEnPosicion("tercero", 20, 3) };
            Engine.RunSeconds(0.5f);
            var piloto = ia.configKart.piloto;
            piloto.manoQueRepresentaPowerupAgarradoDcha = PiezasCarrera.Apagado<ManoOnline>();
            var platano = Hijo(piloto.tHuesoManoDcha, "platano").AddComponent<MutacionPlatano>();
            platano.objetoLanzable = false;
            Engine.FillPlaceholders(platano);
            platano.nube = Hijo(platano.transform, "nube");
            platano.nube.SetActive(false);
            var nube = platano.nube.AddComponent<gestorNubePowerup>();
            foreach (var n in new[] { "platanos", "martillos", "hipnosis" })
            {
                var grupo = Hijo(nube.transform, n).transform;
                for (int i = 0; i < 3; i++) Hijo(grupo, n + i);
            }
            nube.platanos = nube.transform.Find("platanos");
            nube.martillos = nube.transform.Find("martillos");
            nube.hipnosis = nube.transform.Find("hipnosis");
            ia.powerupIAActualMano = Powerup.TipoPowerup.platanoHielo;
            platano.CambiarAspecto(Powerup.TipoPowerup.hielo);
            nube.cochePhoton = ia.m_cochePhoton; // handed on once the cloud is shown: it waits a tenth for its car
            Engine.RunSeconds(2.0f);
            Assert.True(nube.hipnosis.gameObject.activeSelf);
            Assert.False(nube.platanos.gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<MonoLanzadorPlatanos>());
            Engine.RunSeconds(2.2f);
            var monos = Object.FindObjectsOfType<MonoLanzadorPlatanos>();
            Assert.Equal(3, monos.Length);
            foreach (var k in primeros) Assert.Contains(monos, m => m.target == k.transform);
            Assert.False(nube.hipnosis.GetChild(2).gameObject.activeSelf);
            Assert.False(Hipnotizado(primeros[0]));
            Engine.RunSeconds(1.4f);
            Assert.Equal(Powerup.TipoPowerup.ninguno, ia.powerupIAActualMano);
            Assert.True(Hipnotizado(primeros[0]));
            Assert.True(primeros[0].m_cochePhoton.mono.efectoHipnosis.activeSelf);
            Assert.False(Hipnotizado(ia));
            Assert.True(Leer<int>(ia, "buffPorAcertarPWUp") > 0);
            Engine.RunSeconds(1.5f);
            Assert.True(Hipnotizado(primeros[2]));
            Engine.RunSeconds(2.5f);
            Assert.False(Hipnotizado(primeros[0]));
            Assert.False(primeros[0].m_cochePhoton.mono.efectoHipnosis.activeSelf);
        }
    }
}
