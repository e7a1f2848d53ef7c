using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J6: the graphics quality chosen in the options is what the quality-driven objects of the next scene follow.
    public class J06_CalidadTests : PruebaMotor
    {
        [Fact]
        public void Los_objetos_segun_calidad_siguen_la_calidad_aplicada()
        {
            var calidad = Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad)).GetComponent<ManagerCalidad>();
            foreach (var nivel in new[] { ManagerCalidad.Calidades.baja, ManagerCalidad.Calidades.alta })
            {
                calidad.calidadActual = nivel;
                calidad.AplicarCalidad();
                var alto = new GameObject("alto");
                var bajo = new GameObject("bajo");
                var celula = new GameObject("celula").AddComponent<MeshRenderer>();
                var materialLow = new Material(Shader.Find("Standard"));
                var objetos = Crear<ManagerObjetosEnFuncionCalidad>("gallina");
                objetos.objetosHIGH = new[] { alto };
                objetos.objetosLOW = new[] { bajo };
                objetos.rendererACambiarMaterial = celula;
                objetos.materialLow = materialLow;
                Engine.RunFrames(1);
                bool esBaja = nivel == ManagerCalidad.Calidades.baja;
                Assert.Equal(esBaja, QualitySettings.GetQualityLevel() == 0);
                Assert.Equal(!esBaja, alto.activeSelf);
                Assert.Equal(esBaja, bajo.activeSelf);
                Assert.Equal(esBaja, celula.sharedMaterial == materialLow);
            }
        }
    }
}
