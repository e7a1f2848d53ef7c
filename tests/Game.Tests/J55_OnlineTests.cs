using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J55: a disconnection from the online race goes back to the menu through the disconnection scene.
    public class J55_OnlineTests : PruebaPlataforma
    {
        [Fact]
        public void Una_desconexion_pasa_por_la_escena_de_aviso_y_vuelve_al_menu()
        {
            Config.juegoSinVR = true;
            Engine.CreateSceneObject("PlayerProgreso", typeof(Progreso.PlayerProgreso));
            Engine.CreateSceneObject("LoadingCamera", typeof(LoadingCamera));
            var gm = Engine.CreateSceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gm.enabled = false;
            var go = gm.gameObject;

            gm.DisconnectedOnline("unknown");
            Engine.RunSeconds(3f);
            Assert.Equal("EscenaDesconexionDelOnline", Engine.LoadedSceneName);
            Assert.Equal("#MASTERDISCONNECTED", gm.infoDesconexion);

            // The disconnection scene's objects.
            var d = Engine.CreateSceneObject("Desconexion", typeof(DesconexionOnline)).GetComponent<DesconexionOnline>();
            Engine.RunFrames(2);
            Assert.Equal(LanguageManager.instance.DameTexto("#MASTERDISCONNECTED"), d.info.text);
            Assert.True(go == null);
            Engine.RunSeconds(4.5f);
            Assert.Equal("EscenaDesconexionDelOnline", Engine.LoadedSceneName);
            Engine.RunSeconds(3f);
            Assert.Equal("Menu_TouringKarts 1", Engine.LoadedSceneName);
        }
    }
}
