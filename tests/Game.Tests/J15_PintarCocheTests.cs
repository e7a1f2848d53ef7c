using System.Linq;
using Es.InkPainter;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J15: a car painted from its team and number: race numbers, rims and helmets.
    public class J15_PintarCocheTests : PruebaProgreso
    {
        // The painter's copy of a car (CarPainterCoches/<car>_CP): its painted body and a number point on each side.
        static Material CocheParaPintar(string coche, int accesorioQueTapaLaDerecha = 0)
        {
            var cp = Resources.Load<GameObject>("CarPainterCoches/" + coche + "_CP");
            var material = new Material(Shader.Find("Standard")) { name = "Pintura" + coche };
            cp.AddComponent<MeshRenderer>().sharedMaterial = material;
            cp.AddComponent<BoxCollider>().size = Vector3.one;
            cp.AddComponent<InkCanvas>();
            foreach (var (lado, x, derecha) in new[] { ("Derecha", 2f, true), ("Izquierda", -2f, false) })
            {
                var punto = EscenaGaraje.En<HelperPainter>(cp.transform, "Numeros/" + lado);
                punto.transform.localPosition = new Vector3(x, 0, 0);
                punto.transform.LookAt(cp.transform.position);
                EscenaGaraje.Poner(punto, "brush", new Brush());
                EscenaGaraje.Poner(punto, "derecha", derecha);
                if (derecha) punto.accesorioQueMeBloquea = accesorioQueTapaLaDerecha;
            }
            return material;
        }

        [Fact]
        public void El_coche_se_pinta_con_el_numero_de_su_piloto_en_los_colores_de_su_equipo()
        {
            Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad));
            Engine.CreateSceneObject("CarPainter", typeof(CarPainter));
            var pintura = CocheParaPintar("Bmw");
            var derecha = Resources.Load<Texture>("NumerosCoches/SnakeTeam/Derecha/7");
            var izquierda = Resources.Load<Texture>("NumerosCoches/SnakeTeam/Izquierda/3");
            var coche = new GameObject("Bmw");
            coche.SetActive(false);
            var carroceria = coche.AddComponent<MeshRenderer>();
            var pintor = coche.AddComponent<PintorDeCoche>();
            pintor.miTipoDeCoche = Coches.Bmw;
            EscenaGaraje.Poner(pintor, "renderersCarroceria", new[] { carroceria });
            coche.SetActive(true);

            pintor.PonerMaterialConNumero(new bool[5], 37);
            Engine.RunFrames(3);
            Assert.Same(pintura, carroceria.sharedMaterial);
            var lienzo = Object.FindObjectsOfType<InkCanvas>(true).Single(c => c.name == "Bmw");
            Assert.Equal(new[] { derecha, izquierda }, lienzo.Strokes.Select(s => s.BrushTexture).OrderBy(t => t == izquierda));
            Assert.Equal(0, CarPainter.intance.procesandoCoches);
        }
    

        [Fact]
        public void Un_accesorio_montado_tapa_el_numero_de_su_lado()
        {
            Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad));
            Engine.CreateSceneObject("CarPainter", typeof(CarPainter));
            CocheParaPintar("Mini", 2);
            var izquierda = Resources.Load<Texture>("NumerosCoches/CamelTeam/Izquierda/1");
            var coche = new GameObject("Mini");
            coche.SetActive(false);
            var pintor = coche.AddComponent<PintorDeCoche>();
            pintor.miTipoDeCoche = Coches.Mini;
            EscenaGaraje.Poner(pintor, "renderersCarroceria", new[] { coche.AddComponent<MeshRenderer>() });
            coche.SetActive(true);

            pintor.PonerMaterialConNumero(new[] { false, true, false, false, false }, 12);
            Engine.RunFrames(3);
            var lienzo = Object.FindObjectsOfType<InkCanvas>(true).Single(c => c.name == "Mini");
            Assert.Equal(new[] { izquierda }, lienzo.Strokes.Select(s => s.BrushTexture));
        }

        [Fact]
        public void Las_llantas_y_los_cascos_llevan_el_modelo_y_el_color_de_su_coche_y_equipo()
        {
            Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad));
            Engine.CreateSceneObject("AssetsBundlesManager", typeof(AssetsBundlesManager));
            var prefab = Resources.Load<GameObject>("RuedaPrefab");
            var llanta = prefab.AddComponent<ConfiguradorLlanta>();
            GameObject Hijo(string n) { var h = new GameObject(n); h.transform.SetParent(prefab.transform); return h; }
            llanta.llantas = Enumerable.Range(0, 16).Select(i => Hijo("Llanta" + (ConfiguradorLlanta.tipoDeLlanta)i)).ToArray();
            llanta.coloresLlantas = Enumerable.Range(0, 15).Select(i => Hijo("Color" + (ConfiguradorLlanta.colores)i)).ToArray();
            llanta.neumatico = Hijo("Neumatico"); llanta.low = Hijo("Low"); llanta.lowKart = Hijo("LowKart");
            EscenaGaraje.PrefabsDeCoches();
            var gestor = Crear<GestorMejorasTaller>();
            var equipos = System.Enum.GetValues(typeof(Equipos)).Cast<Equipos>().ToArray();
            gestor.equipos = equipos.Select(e =>
            {
                var casco = new GameObject("Casco" + e);
                for (int c = 1; c <= 3; c++) EscenaGaraje.En<MeshRenderer>(casco.transform, "Calidad" + c + "/Malla");
                return new Equipo { tipoEquipo = e, materialPiloto = new Material(Shader.Find("Standard")) { name = "Piloto" + e }, PrefabCasco = casco };
            }).ToArray();
            Engine.RunFrames(1);

            var rueda = EscenaGaraje.En<Transform>(new GameObject("Bmw(Clone)").transform, "Ruedas/SCTire_FL");
            gestor.PonmeMiRueda("Bmw", false, rueda, true, false);
            Engine.RunFrames(1);
            var montada = rueda.GetChild(0);
            Assert.Equal(new[] { "Llantabmw", "ColorazulClaro", "Neumatico" }, Enumerable.Range(0, montada.childCount).Select(i => montada.GetChild(i).name));
            Assert.Equal(180f, montada.localEulerAngles.y, 3);
            Assert.Equal(1.3f, rueda.localScale.x, 3);

            var equipo = gestor.DimeMiEquipo(Coches.Bmw);
            Assert.Equal(Equipos.SnakeTeam, equipo);
            var cascoPiloto = gestor.DameMiCasco(equipo, 2, 1);
            Assert.Equal("PilotoSnakeTeam", cascoPiloto.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
            Assert.Same(gestor.DameMaterialDeMiEquipo(equipo), cascoPiloto.GetComponentInChildren<MeshRenderer>().sharedMaterial);
        }
    }
}
