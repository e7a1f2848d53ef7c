using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Karts on four sprung wheels on the race floor, driven through their EVP controller's inputs and the player's actions.
    public abstract class PruebaConduccion : PruebaKarts, System.IDisposable
    {
        protected PruebaConduccion()
        {
            Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.No;
            Engine.CreateSceneObject("ManagerCalidad", typeof(ManagerCalidad));
            // The layers the race's GameManager caches when it starts, and the dust and area-effect prefabs each kart takes.
            gm.numLayerCoche = LayerMask.NameToLayer("coche"); gm.numLayerCocheInvisible = LayerMask.NameToLayer("cocheInvisible"); gm.numLayerColliderFantasmaOnline = LayerMask.NameToLayer("ColliderFantasmaOnline");
            Resources.Load<GameObject>("ParticulasPolvo").AddComponent<ParticleSystem>();
            PrefabsDinamicas.ParticulasEfectoEnArea();
            // The drift-effect prefab the garage set-up hands to each kart ("dinamicas/standard").
            var derrape = Resources.Load<ControladorParticulasDerrape>("standard");
            ParticleSystem Particulas(string n)
            {
                var ps = new GameObject(n, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                ps.transform.SetParent(derrape.transform, false);
                var main = ps.main; main.playOnAwake = false; ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                return ps;
            }
            derrape.gameObject.AddComponent<AudioSource>();
            new GameObject("DireccionParticulas", typeof(WindZone)).transform.SetParent(derrape.transform, false);
            derrape.particulasPrincipales = new[] { Particulas("principalD"), Particulas("principalI") };
            derrape.particulasSecundarias = new[] { Particulas("secundariaD"), Particulas("secundariaI") };
            derrape.particulasBoostDelante = Particulas("boostDelante");
            derrape.particulasBoostDetras = Particulas("boostDetras");
            gm.gestorMejoras.particulasDeDerrape = new[] { new ParticulasDerrape { tipoParticulaDerrape = ControladorParticulasDerrape.TipoParticula.standard } };
        }

        // The quality manager and the race-state listeners the karts' photon cars leave are not the next test's.
        public new void Dispose()
        {
            base.Dispose();
            ManagerCalidad.Instance = null;
            typeof(GameManager).GetField("OnCambioDeEstado", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        // The player's kart as its prefab holds it, set up for the race: wheels at its corners, gravity, top speed and power, its drift effect; in the race's sync data.
        protected ColisionesCoche Kart()
        {
            var kart = PiezasCarrera.Kart("jugador", new Vector3(0, 0.3f, 0), true, go =>
            {
                go.GetComponent<Rigidbody>().useGravity = true;
                new GameObject("helper-turboDelante").transform.SetParent(go.transform, false);
                foreach (var w in go.GetComponentsInChildren<WheelCollider>(true))
                    w.transform.localPosition = new Vector3(w.name.EndsWith("L") ? -0.7f : 0.7f, 0.5f, w.name.StartsWith("WheelF") ? 1.2f : -1.2f);
                var vc = go.GetComponent<EVP.VehicleController>(); vc.maxSpeedForward = vc.velocidadTotal = 25; vc.maxDriveForce = vc.motorTotal = 3000;
            }, true);
            kart.particulasDerrape = gm.gestorMejoras.PonmeLasParticulasDeDerrape(kart.gameObject, ControladorParticulasDerrape.TipoParticula.standard);
            var pv = kart.GetComponent<PhotonView>();
            PartidaSync.instance.datosCoches[pv.viewID] = new PartidaSync.DatosOnlineKart(0, 1, PhotonNetwork.player.ID, 0, pv.viewID, 0, 0, 0);
            Engine.RunSeconds(0.5f);
            return kart;
        }

        // Full throttle for a second, then steer right holding the drift button for the given time, as the player's input and hands rig leave them.
        protected static EVP.VehicleController Derrapar(ColisionesCoche kart, float segundos)
        {
            var vc = kart.GetComponent<EVP.VehicleController>();
            var acciones = AccionesJugador.instance;
            vc.throttleInput = acciones.gas = 1;
            Engine.RunSeconds(1);
            vc.steerInput = acciones.giroHorizontal = 1;
            acciones.frenoDeMano = true;
            Engine.RunSeconds(segundos);
            return vc;
        }
    }

    // J26: drive the kart: throttle, steering, brake, drift with mini-turbo, slipstream.
    public class J26_ConduccionTests : PruebaConduccion
    {
        [Fact]
        public void Con_gas_gana_velocidad_al_girar_tuerce_y_al_frenar_la_pierde()
        {
            var kart = Kart();
            var vc = kart.GetComponent<EVP.VehicleController>();
            vc.throttleInput = 1;
            Engine.RunSeconds(1);
            float v1 = vc.speed;
            Engine.RunSeconds(1);
            Assert.InRange(v1, 4f, 8f);
            Assert.InRange(vc.speed, v1 + 4, 25f);
            Assert.All(vc.wheelsGrounded, Assert.True);
            Assert.InRange(kart.transform.position.y, 0.2f, 0.35f);
            vc.steerInput = 1;
            Engine.RunSeconds(0.5f);
            Assert.InRange(kart.transform.eulerAngles.y, 20f, 90f);
            vc.steerInput = 0; vc.throttleInput = 0; vc.brakeInput = 1;
            float v2 = vc.speed;
            Engine.RunSeconds(1);
            Assert.InRange(vc.speed, 0f, v2 - 5);
        }

        [Fact]
        public void Derrapar_y_soltar_a_tiempo_da_el_miniturbo()
        {
            var kart = Kart();
            Derrapar(kart, 1);
            var efecto = kart.particulasDerrape;
            Assert.True(kart.derrapeActivado);
            Assert.True(efecto.particulasPrincipales[0].isPlaying);
            Assert.False(kart.estoyEnTurbo);

            AccionesJugador.instance.frenoDeMano = false;
            Engine.RunFrames(1);
            Assert.False(kart.derrapeActivado);
            Assert.True(kart.estoyEnTurbo);
            Assert.False(efecto.particulasPrincipales[0].isEmitting);
            Assert.True(efecto.particulasBoostDelante.isPlaying);
            Assert.Equal(1000, kart.GetComponent<CochePhoton>().derrape);
            Assert.Equal(1, gm.misionDriftsEnCarrera);
            Engine.RunSeconds(1);
            Assert.False(kart.estoyEnTurbo);
        }

        [Fact]
        public void Soltar_el_derrape_antes_de_tiempo_no_da_turbo()
        {
            var kart = Kart();
            Derrapar(kart, 0.25f);
            Assert.True(kart.derrapeActivado);
            AccionesJugador.instance.frenoDeMano = false;
            Engine.RunFrames(1);
            Assert.False(kart.derrapeActivado);
            Assert.False(kart.estoyEnTurbo);
            Assert.False(kart.particulasDerrape.particulasBoostDelante.isPlaying);
            Assert.Equal(-1000, kart.GetComponent<CochePhoton>().derrape);
        }

        [Fact]
        public void Un_derrape_de_mas_de_dos_segundos_da_el_turbo_mas_largo_y_no_mas()
        {
            var kart = Kart();
            Derrapar(kart, 3);
            AccionesJugador.instance.frenoDeMano = false;
            Engine.RunSeconds(1.5f);
            Assert.True(kart.estoyEnTurbo);
            Engine.RunSeconds(0.2f);
            Assert.False(kart.estoyEnTurbo);
        }

        [Fact]
        public void Ir_detras_de_otro_coche_llena_el_rebufo_y_sube_la_velocidad_maxima()
        {
            var kart = Kart();
            var delante = new GameObject("coche de delante") { layer = LayerMask.NameToLayer("coche") };
            delante.AddComponent<BoxCollider>().size = new Vector3(2, 2, 4);
            delante.transform.position = new Vector3(0, 1.3f, 30);
            var vc = kart.GetComponent<EVP.VehicleController>();
            vc.throttleInput = 1;
            Engine.RunSeconds(1.5f);
            float sinRebufo = vc.maxSpeedForward;
            Assert.Equal(0f, kart.bonusRebufoNormalizado);
            Engine.RunSeconds(1);
            Assert.InRange(kart.bonusRebufoNormalizado, 0.1f, 0.2f);
            Assert.True(vc.maxSpeedForward > sinRebufo);
        }
    }
}
