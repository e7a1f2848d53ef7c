using Progreso;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J14: focusing a locked accessory card shows the accessory on the car model of the platform, without buying it.
    public class J14_VistaPreviaAccesorioTests : PruebaProgreso
    {
        [Fact]
        public void Al_enfocar_un_accesorio_bloqueado_se_ve_montado_en_el_coche_y_al_quitar_el_foco_se_quita()
        {
            var p = ArrancarProgreso();
            Engine.CreateSceneObject("AccionesJugador", typeof(AccionesJugador));
            int furgoneta = p.NumeroDeCocheConEsteNombre("Furgo"); // a player who owns the van
            if (!p.cochesDesbloqueados.Contains(furgoneta)) p.cochesDesbloqueados.Add(furgoneta);
            PersistentDataManager.SetInt("CochePersonal", (int)Coches.Furgo);
            var g = J12_NavegarCochesTests.Garaje(p, Coches.Furgo);
            Engine.AddMixerGroups(ManagerMenu.instance.audioMixer, "FX");
            Engine.CreateSceneObject("ManagerSonidos", typeof(ManagerSonidos));
            Engine.RunFrames(1);
            var furgo = g.plataformas[0];
            Assert.True(furgo.cocheComprado);
            var accesorios = furgo.cocheEnPlataforma.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios");
            var aleron = accesorios.Find("Accesorio4").gameObject; var aleronBase = accesorios.Find("AleronBase").gameObject;
            Assert.False(aleron.activeSelf);
            Assert.True(aleronBase.activeSelf);
            var carta = g.taller.GetComponentsInChildren<BotonCartaAccesorio>(true)[3];
            carta.numCarta = 4; // as the scene sets it, with its flip clip
            carta.GetComponent<Animation>().clip = carta.GetComponent<Animation>()["CartaAccesorio"].clip;

            carta.SetFocus(true);
            Engine.RunSeconds(3f);
            Assert.True(aleron.activeSelf);
            Assert.False(aleronBase.activeSelf);
            Assert.Equal(ControladorPlataformaSeleccionCoche.EstadosCartasAccesorios.bloqueada, furgo.infoAccesorios[3].estadoDelAccesorio);
            Assert.DoesNotContain(furgo.idCoche * 100 + 4, p.accesoriosDesbloqueados);

            carta.SetFocus(false);
            Engine.RunSeconds(1f);
            Assert.False(aleron.activeSelf);
            Assert.True(aleronBase.activeSelf);
        }
    }
}
