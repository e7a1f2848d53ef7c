using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J12: browsing the garage's cars with next/previous: the selector's Start builds each platform's car from its prefab,
    // its Update carries the camera to the next platform, which rises with its car on it.
    public class J12_NavegarCochesTests : PruebaProgreso
    {
        // The parts of a car prefab the menu reads (as the prefab holds them), on the prefab Resources.Load hands out.
        internal static void PrefabDeCoche(Coches tipo)
        {
            var prefab = Resources.Load<GameObject>(tipo.ToString());
            if (prefab.GetComponent<CochePhoton>()) return;
            prefab.AddComponent<CochePhoton>().miTipoDeCoche = tipo;
            prefab.AddComponent<Animator>();
            prefab.AddComponent<ConfiguracionKart>();
            prefab.AddComponent<PintorDeCoche>().miTipoDeCoche = tipo;
            foreach (var r in new[] { "SCTire_RL", "SCTire_RR", "SCTire_FL", "SCTire_FR" }) EscenaGaraje.En<Transform>(prefab.transform, "Ruedas/" + r);
            const string lods = "RotadorParaAnimacionesCarroceria/LODsCarroceria/";
            for (int i = 1; i <= 5; i++) EscenaGaraje.En<Transform>(prefab.transform, lods + "Accesorios/Accesorio" + i);
            EscenaGaraje.En<Transform>(prefab.transform, lods + "Accesorios/AleronBase");
            EscenaGaraje.En<TextMesh>(prefab.transform, lods + "LOD0/Matricula/Texto");
            foreach (var r in new[] { "RotadorParaAnimacionesCarroceria/Retrovisores", "ParticulasAgua", "CameraViews", "Audio", "TrailTurboDePuntos",
                "RotadorParaAnimacionesCarroceria/Volante/VolanteHyperLowPoly/Manos" }) EscenaGaraje.En<Transform>(prefab.transform, r);
        }

        // The garage whose selector starts as the scene starts it: each platform with its spawn point and its driver's head bone.
        internal static EscenaGaraje Garaje(PlayerProgreso p, params Coches[] coches)
        {
            foreach (var c in coches) PrefabDeCoche(c);
            Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad));
            var rueda = Resources.Load<GameObject>("RuedaPrefab");
            var llanta = rueda.AddComponent<ConfiguradorLlanta>();
            GameObject Hijo(string n) => EscenaGaraje.En<Transform>(rueda.transform, n).gameObject;
            llanta.llantas = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 16), i => Hijo("Llanta" + i)));
            llanta.coloresLlantas = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 15), i => Hijo("Color" + i)));
            llanta.neumatico = Hijo("Neumatico"); llanta.low = Hijo("Low"); llanta.lowKart = Hijo("LowKart");
            var g = new EscenaGaraje(p, coches);
            g.menu.infoParaMenu.matriculaJugador = p.GetMatriculaDelJugador(); // as the menu's Start leaves it
            g.menu.infoParaMenu.eventoCambioMatricula = new UnityEngine.Events.UnityEvent();
            foreach (var pl in g.plataformas)
            {
                EscenaGaraje.En<Transform>(pl.transform, "PuntoSpawn");
                var hueso = pl.transform.Find("ObjetosPlataforma/Idle").GetChild(0);
                foreach (int indice in new[] { 1, 2, 0, 0, 0 })
                {
                    while (hueso.childCount <= indice) new GameObject("Hueso").transform.SetParent(hueso, false);
                    hueso = hueso.GetChild(indice);
                }
                new GameObject("CascoOriginal").transform.SetParent(hueso, false);
                Object.Destroy(pl.cocheEnPlataforma);
            }
            g.selector.enabled = true;
            Engine.RunSeconds(0.2f);
            g.taller.gameObject.SetActive(false); // the menu leaves the garage and comes back to it
            g.taller.gameObject.SetActive(true);
            g.taller.AbrirPantalla();
            Engine.RunSeconds(1f);
            return g;
        }

        // The garage with the Bmw and the Mini, with the player's actions and the menu's sounds.
        static EscenaGaraje GarajeBmwMini()
        {
            var p = ArrancarProgreso();
            Engine.CreateSceneObject("AccionesJugador", typeof(AccionesJugador));
            var g = Garaje(p, Coches.Bmw, Coches.Mini);
            Engine.AddMixerGroups(ManagerMenu.instance.audioMixer, "FX");
            Engine.CreateSceneObject("ManagerSonidos", typeof(ManagerSonidos));
            Engine.RunFrames(1);
            return g;
        }

        [Fact]
        public void Siguiente_y_anterior_llevan_a_la_plataforma_de_cada_coche_con_su_coche_encima()
        {
            var g = GarajeBmwMini();
            var bmw = g.plataformas[0]; var mini = g.plataformas[1];
            Assert.Same(bmw, g.selector.plataformaActual);
            Assert.Equal("Bmw(Clone)", bmw.cocheEnPlataforma.name);
            Assert.Same(bmw.transform.Find("ObjetosPlataforma"), bmw.cocheEnPlataforma.transform.parent);

            g.taller.AccionBotonSiguienteAnteriorCoche(true);
            Engine.RunSeconds(1.5f);
            Assert.Same(mini, g.selector.plataformaActual);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosPlataforma.arriba, mini.estadoActualPlataforma);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosPlataforma.abajo, bmw.estadoActualPlataforma);
            Assert.Equal("Mini(Clone)", mini.cocheEnPlataforma.name);
            Assert.Same(mini.transform.Find("ObjetosPlataforma"), mini.cocheEnPlataforma.transform.parent);

            g.taller.AccionBotonSiguienteAnteriorCoche(false);
            Engine.RunSeconds(1.5f);
            Assert.Same(bmw, g.selector.plataformaActual);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosPlataforma.arriba, bmw.estadoActualPlataforma);
        }

        [Fact]
        public void Anterior_en_el_primer_coche_y_siguiente_en_el_ultimo_no_salen_de_la_fila()
        {
            var g = GarajeBmwMini();

            g.taller.AccionBotonSiguienteAnteriorCoche(false);
            Engine.RunSeconds(1.5f);
            Assert.Same(g.plataformas[0], g.selector.plataformaActual);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosPlataforma.arriba, g.plataformas[0].estadoActualPlataforma);

            g.selector.PonerCoche(Coches.Mini, true);
            g.taller.AccionBotonSiguienteAnteriorCoche(true);
            Engine.RunSeconds(1.5f);
            Assert.Same(g.plataformas[1], g.selector.plataformaActual);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosPlataforma.arriba, g.plataformas[1].estadoActualPlataforma);
        }
    }
}