using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J43: hammers.
    public class J43_MartillosTests : PruebaPowerups
    {
        [Fact]
        public void MartilloCrece_crece_hasta_su_escala_en_medio_segundo()
        {
            PiezasPowerups.Juego();
            var m = new GameObject("martillo");
            m.SetActive(false);
            var mutacion = m.AddComponent<MutacionMartillo>();
            mutacion.objetoLanzable = false;
            Engine.FillPlaceholders(mutacion);
            var crece = m.AddComponent<MartilloCrece>();
            m.SetActive(true);
            Engine.RunSeconds(0.25f);
            Assert.InRange(m.transform.localScale.x, 9f, 12f);
            Engine.RunSeconds(0.5f);
            Assert.Equal(20f, m.transform.localScale.x, 3);
        }
    }

    // J44: bananas.
    public class J44_PlatanosTests : PruebaPowerups
    {
        [Fact]
        public void Platano_crece_al_soltarse_y_frena_al_tocar_algo()
        {
            var p = new GameObject("platano");
            p.SetActive(false);
            p.AddComponent<MutacionPlatano>().tipo = Powerup.TipoPowerup.platano;
            var rb = p.AddComponent<Rigidbody>();
            rb.useGravity = false;
            p.AddComponent<BoxCollider>();
            p.AddComponent<FrenarseComoPlatano>();
            p.SetActive(true);
            Engine.RunSeconds(0.3f);
            Assert.Equal(5f, p.transform.localScale.x, 3);
            rb.velocity = new Vector3(10, 0, 0);
            var suelo = new GameObject("suelo").AddComponent<BoxCollider>();
            suelo.transform.position = p.transform.position;
            suelo.size = new Vector3(50, 50, 50);
            Engine.RunFrames(1);
            Assert.True(rb.velocity.magnitude < 1f);
        }
    }

    // J48: ambient hazards.
    public class J48_PeligrosPistaTests : PruebaPowerups
    {
        [Fact]
        public void Catapulta_carga_tras_la_cuenta_atras_dispara_y_lanza_el_proyectil()
        {
            PiezasPowerups.Juego();
            var tele = Engine.CreateSceneObject("tele", typeof(TelevisionManager)).GetComponent<TelevisionManager>();
            var prefab = new GameObject("proyectil");
            prefab.AddComponent<Rigidbody>().isKinematic = true;
            var sel = prefab.AddComponent<SeleccionarHijo>();
            var hijo = new GameObject("h0"); hijo.transform.SetParent(prefab.transform);
            Poner(sel, "hijos", new[] { hijo });
            var cat = new GameObject("catapulta");
            cat.SetActive(false);
            var anim = cat.AddComponent<Animator>();
            var c = cat.AddComponent<Catapulta>();
            var punto = new GameObject("punto").transform;
            punto.SetParent(cat.transform);
            Poner(c, "proyectilPrefab", prefab);
            Poner(c, "posicionRespawnProyectil", punto);
            Engine.FillPlaceholders(c);
            cat.SetActive(true);
            Engine.RunFrames(1);
            Assert.Equal(1, punto.childCount);
            var proyectil = punto.GetChild(0).GetComponent<Rigidbody>();
            Assert.True(proyectil.isKinematic);
            Engine.RunSeconds(7);
            Assert.False(anim.GetBool("Lanzar"));
            tele.cuentaAtrasFinalizada = true;
            Engine.RunSeconds(6.1f);
            Assert.True(anim.GetBool("Lanzar"));
            c.Lanzar();
            Engine.RunFrames(1);
            Assert.Null(proyectil.transform.parent);
            Assert.False(proyectil.isKinematic);
            Assert.True(proyectil.velocity.y > 0);
        }
    }

    // J49: moving track.
    public class J49_PistaMovilTests : PruebaPowerups
    {
        [Fact]
        public void InclinarPista_sube_la_pista_apaga_colliders_y_la_baja_pasado_su_tiempo()
        {
            var gm = PiezasPowerups.Juego();
            var inclinado = new GameObject("circuito inclinado");
            var animPista = inclinado.AddComponent<Animator>();
            inclinado.SetActive(false);
            var go = new GameObject("pista");
            go.SetActive(false);
            var animModelos = go.AddComponent<Animator>();
            var ip = go.AddComponent<InclinarPista>();
            var col = new GameObject("tramo").AddComponent<BoxCollider>();
            Poner(ip, "circuitoInclinado", inclinado);
            ip.collidersPistaAApagar = new Collider[] { col };
            Engine.FillPlaceholders(ip);
            go.SetActive(true);
            Engine.RunFrames(1);
            ip.ActivarPista(30);
            Engine.RunFrames(1);
            Assert.True(inclinado.activeSelf);
            Assert.True(gm.yaHeActivadoPista);
            Assert.True(animPista.GetBool("InclinarPista"));
            Assert.True(animModelos.GetBool("InclinarModelos"));
            Assert.False(col.enabled);
            Engine.RunSeconds(25.1f);
            Assert.False(animPista.GetBool("InclinarPista"));
            Assert.True(col.enabled);
        }
    }
}

namespace Game.Tests
{
    // J49: a track section that rises and falls on its own, taking its waypoints and power-ups with it.
    public class J49_ObjetosEspecialesTests : PruebaPowerups
    {
        [Fact]
        public void Activador_sube_y_baja_el_tramo_y_los_waypoints_y_powerups_van_con_el()
        {
            PiezasPowerups.Juego();
            Config.powerupsEnCarrera[0] = new[] { Powerup.TipoPowerup.hielo };
            var irds = new GameObject("iRDS");
            var ruta = new GameObject("ruta"); ruta.transform.SetParent(irds.transform);
            var waypoints = new GameObject("Waypoints").transform; waypoints.SetParent(ruta.transform);
            for (int i = 0; i < 5; i++)
            {
                var w = new GameObject("w" + i).transform;
                w.SetParent(waypoints);
                w.position = new Vector3(0, 0, i * 10);
            }
            var caja = PiezasPowerups.Caja();
            var rampa = new GameObject("rampa").transform;
            var go = new GameObject("activador");
            go.SetActive(false);
            var anim = go.AddComponent<Animator>();
            var act = go.AddComponent<ActivadorObjetosEspecialesCircuito>();
            act.animator = anim;
            act.objetoEspecial = rampa;
            act.waypointInicial = 1;
            act.waypointFinal = 3;
            act.powerups = new[] { caja };
            Engine.FillPlaceholders(act);
            go.SetActive(true);
            Engine.RunFrames(1);
            var w2 = waypoints.GetChild(2);
            act.Activar();
            Engine.RunFrames(3);
            Assert.True(anim.GetBool("Up"));
            Assert.Equal(2, waypoints.childCount);
            Assert.True(w2.IsChildOf(rampa));
            Assert.True(caja.transform.IsChildOf(rampa));
            rampa.position = new Vector3(0, 5, 0);
            Assert.Equal(5f, w2.position.y, 3);
            Engine.RunSeconds(25.1f);
            Assert.False(anim.GetBool("Up"));
            Engine.RunSeconds(15.1f);
            Assert.True(anim.GetBool("Up"));
            act.HacerCambioPuntosIRDS();
            Assert.Equal(5, waypoints.childCount);
            Assert.Same(w2, waypoints.GetChild(2));
            Assert.False(caja.transform.IsChildOf(rampa));
        }
    }
}

namespace Game.Tests
{
    // J49: secondary ramps swap from the lap the circuit says.
    public class J49_RampasTests : PruebaPowerups
    {
        [Fact]
        public void Rampas_secundarias_se_esconden_y_salen_las_otras_desde_su_vuelta()
        {
            var gm = PiezasPowerups.Juego();
            var tele = Engine.CreateSceneObject("tele", typeof(TelevisionManager)).GetComponent<TelevisionManager>();
            var vieja = new GameObject("rampa vieja").AddComponent<Animation>();
            vieja.playAutomatically = false;
            vieja.clip = new AnimationClip { name = "esconder", legacy = true };
            vieja.clip.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0, 0, 1, -5));
            var nueva = new GameObject("rampa nueva");
            nueva.SetActive(false);
            var rampas = new GameObject("rampas");
            rampas.SetActive(false);
            var r = rampas.AddComponent<RampasSecundarias>();
            Poner(r, "rampasPorOcultar", new[] { vieja });
            Poner(r, "rampasPorMostrar", new[] { nueva });
            rampas.SetActive(true);
            tele.cuentaAtrasFinalizada = true;
            gm.numeroDeVueltaActual = 1;
            Engine.RunSeconds(1f);
            Assert.False(vieja.isPlaying);
            gm.numeroDeVueltaActual = 2;
            Engine.RunFrames(2);
            Assert.True(vieja.isPlaying);
            Assert.False(nueva.activeSelf);
            Engine.RunSeconds(2.1f);
            Assert.True(nueva.activeSelf);
            Assert.True(r == null);
        }
    }
}
