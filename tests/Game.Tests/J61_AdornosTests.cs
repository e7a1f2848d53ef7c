using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // J61: decorations and effects that run on their own once in a scene.
    public class J61_AdornosTests : PruebaMotor
    {
        [Fact]
        public void RotarObjeto_gira_su_velocidad_por_el_tiempo_del_frame()
        {
            var r = Crear<RotarObjeto>();
            Engine.RunFrames(10);
            Assert.Equal(40f * 0.2f, r.transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void CochesGirando_gira_en_y()
        {
            var c = Crear<CochesGirando>();
            Engine.RunFrames(10);
            Assert.Equal(10f, c.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void CascosGirandoMenuTaller_cambia_de_sentido_cada_tramo()
        {
            var c = Crear<CascosGirandoMenuTaller>();
            Engine.RunFrames(100);
            Assert.Equal(100f, c.transform.eulerAngles.y, 1);
            Engine.RunFrames(100);
            Assert.InRange(c.transform.eulerAngles.y, 148f, 152f);
        }

        [Fact]
        public void GiroPlataforma_gira_en_z()
        {
            var g = Crear<GiroPlataforma>();
            Engine.RunFrames(10);
            Assert.Equal(10f, g.transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void BlinkGameObject_enciende_y_apaga_su_objetivo_hasta_que_se_desactiva()
        {
            var objetivo = new GameObject("luz");
            objetivo.SetActive(false);
            var b = Crear<BlinkGameObject>();
            b.target = objetivo;
            Engine.RunFrames(1);
            Assert.True(objetivo.activeSelf);
            Engine.RunFrames(20);
            Assert.True(objetivo.activeSelf);
            Engine.RunFrames(10);
            Assert.False(objetivo.activeSelf);
            b.enabled = false;
            Engine.RunSeconds(2);
            Assert.False(objetivo.activeSelf);
        }

        [Fact]
        public void DestroyObjectAtTime_encoge_y_destruye_pasado_su_tiempo()
        {
            var d = Crear<DestroyObjectAtTime>();
            d.destruirEnSegundos = 1;
            var go = d.gameObject;
            Engine.RunSeconds(0.9f);
            Assert.True(go != null);
            Assert.Equal(1f, go.transform.localScale.x);
            Engine.RunSeconds(0.2f);
            Assert.True(go != null);
            Assert.InRange(go.transform.localScale.x, 0.01f, 0.99f);
            Engine.RunSeconds(0.2f);
            Assert.True(go == null);
        }

        [Fact]
        public void DestruirObjetosPorTiempo_destruye_pasado_su_tiempo_y_no_antes()
        {
            var d = Crear<DestruirObjetosPorTiempo>();
            d.tiempo = 0.5f;
            var go = d.gameObject;
            Engine.RunSeconds(0.4f);
            Assert.True(go != null);
            Engine.RunSeconds(0.2f);
            Assert.True(go == null);
        }

        [Fact]
        public void DestruirParticulas_deja_de_emitir_y_luego_destruye()
        {
            var go = new GameObject("humo");
            var ps = go.AddComponent<ParticleSystem>();
            ps.Play();
            go.AddComponent<DestruirParticulas>().destruirEnSegundos = 2;
            Engine.RunSeconds(0.9f);
            Assert.True(ps.isEmitting);
            Engine.RunSeconds(0.2f);
            Assert.False(ps.isEmitting);
            Assert.True(go != null);
            Engine.RunSeconds(3f);
            Assert.True(go == null);
        }

        [Fact]
        public void MovimientoAgua_desplaza_la_textura_y_la_devuelve_al_apagarse()
        {
            var go = new GameObject("agua");
            var mat = new Material(Shader.Find("Standard"));
            mat.mainTexture = new Texture2D(2, 2);
            go.AddComponent<MeshRenderer>().sharedMaterial = mat;
            go.AddComponent<MovimientoAgua>().scrollSpeed = new Vector2(1f, 0.5f);
            Engine.RunFrames(10);
            Assert.Equal(-0.2f, mat.GetTextureOffset("_MainTex").x, 4);
            Assert.Equal(-0.1f, mat.GetTextureOffset("_MainTex").y, 4);
            go.SetActive(false);
            Assert.Equal(Vector2.zero, mat.GetTextureOffset("_MainTex"));
        }

        [Fact]
        public void EfectoRespirar_oscila_entre_min_y_max()
        {
            var e = Crear<EfectoRespirar>();
            e.transform.localScale = Vector3.one * 0.006f;
            Engine.RunFrames(2);
            Assert.Equal(0.0052f, e.transform.localScale.x, 5);
            Engine.RunFrames(1);
            Assert.Equal(0.0056f, e.transform.localScale.x, 5);
            for (int i = 0; i < 50; i++)
            {
                Engine.RunFrames(1);
                Assert.InRange(e.transform.localScale.x, 0.0051f, 0.0069f);
            }
        }

        [Fact]
        public void ControladorNaveAdorno_saca_la_nave_tras_su_espera_y_la_lleva_a_su_destino()
        {
            Random.InitState(7);
            var area = Crear<ControladorNaveAdorno>("area");
            var nave = new GameObject("nave").transform;
            var destino = new GameObject("destino").transform;
            nave.SetParent(area.transform);
            destino.SetParent(area.transform);
            Poner(area, "areaSize", new Vector3(100, 20, 100));
            Poner(area, "naves", new[] { new ControladorNaveAdorno.Nave { tNave = nave, posicionDestino = destino, velocidadNave = 50, frecuenciaDeSalida = 2 } });
            Engine.RunFrames(1);
            Assert.False(nave.gameObject.activeSelf);
            Assert.Equal(50f, Mathf.Abs(nave.localPosition.x), 3);
            Assert.Equal(-Mathf.Sign(nave.localPosition.x) * 50f, destino.localPosition.x, 3);
            Engine.RunSeconds(1.1f);
            Assert.True(nave.gameObject.activeSelf);
            var antes = nave.localPosition;
            Engine.RunFrames(1);
            var paso = nave.localPosition - antes;
            Assert.Equal(50f * 0.02f, paso.magnitude, 3);
            Assert.True(Vector3.Dot(paso, destino.localPosition - antes) > 0);
        }

        [Fact]
        public void AnimacionIconoMicro_late_la_escala_del_padre_y_la_restaura()
        {
            var padre = new GameObject("micro");
            var icono = new GameObject("icono");
            icono.transform.SetParent(padre.transform);
            icono.AddComponent<AnimacionIconoMicro>();
            Engine.RunFrames(25);
            Assert.Equal(1f + Mathf.Abs(Mathf.Sin(0.5f)) * 0.3f, padre.transform.localScale.x, 3);
            icono.SetActive(false);
            Assert.Equal(1f, padre.transform.localScale.x, 5);
        }

        [Fact]
        public void MovimientoBoton_escala_segun_su_curva_ida_y_vuelta()
        {
            var m = Crear<MovimientoBoton>();
            m.curva = AnimationCurve.Linear(0, 0, 1, 1);
            Engine.RunFrames(5);
            Assert.Equal(0.76f, m.transform.localScale.x, 3);
            Engine.RunSeconds(0.6f);
            float enEspera = m.transform.localScale.x;
            Engine.RunFrames(2);
            Assert.Equal(enEspera, m.transform.localScale.x);
            Engine.RunSeconds(0.3f);
            Assert.True(m.transform.localScale.x < enEspera - 0.1f);
        }

        [Fact]
        public void EfectoFusion_emite_mientras_fusiona_y_estalla_al_terminar()
        {
            var f = Crear<EfectoFusion>();
            f.particulasMientrasFusiona = new GameObject("mientras").AddComponent<ParticleSystem>();
            f.particulasAlFusionar = new GameObject("al fusionar").AddComponent<ParticleSystem>();
            f.progreso = 0.5f;
            Engine.RunFrames(1);
            Assert.True(f.particulasMientrasFusiona.isEmitting);
            Assert.Equal(19f, f.particulasMientrasFusiona.emission.rateOverTimeMultiplier, 3);
            f.progreso = 1f;
            Engine.RunFrames(1);
            Assert.True(f.fusionado);
            Assert.True(f.particulasAlFusionar.isPlaying);
            Assert.False(f.particulasMientrasFusiona.isEmitting);
            f.Restablecer();
            Assert.False(f.fusionado);
            Assert.Equal(0f, f.progreso);
        }

        [Fact]
        public void VidaEterna_sobrevive_al_cambio_de_escena()
        {
            var eterno = Crear<VidaEterna>().gameObject;
            var normal = new GameObject("normal");
            SceneManager.LoadScene("Menu_TouringKarts 1");
            Engine.RunFrames(1);
            Assert.True(eterno != null);
            Assert.True(normal == null);
        }
    }
}
