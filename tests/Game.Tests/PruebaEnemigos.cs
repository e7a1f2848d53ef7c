using StandIn;
using UnityEngine;

namespace Game.Tests
{
    // A race scene with a floor under the karts, for the special enemies and ambient hazards (J47, J48).
    public abstract class PruebaEnemigos : PruebaImpactos
    {
        protected override void Limpiar()
        {
            base.Limpiar();
            ManagerCalidad.Instance = null;
            TelevisionManager.instance = null;
            RenderSettings.skybox = null;
        }

        protected PruebaEnemigos()
        {
            var suelo = new GameObject("suelo");
            suelo.layer = LayerMask.NameToLayer("suelo");
            suelo.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
            suelo.transform.position = new Vector3(0, -0.5f, 0);
        }

        // A kart standing on the floor, settled on its wheels, in the race's data at this position and lap (as the race spawns it).
        protected static ColisionesCoche KartEnSuelo(string nombre, Vector3 pos, int posicion = 1, int vuelta = 1)
        {
            var k = PiezasPowerups.Kart(nombre, pos);
            var rb = k.GetComponent<Rigidbody>();
            rb.mass = 400;
            rb.useGravity = true;
            var pv = k.GetComponent<PhotonView>();
            PartidaSync.instance.datosCoches[pv.viewID] = new PartidaSync.DatosOnlineKart(posicion, vuelta, 1, 0, pv.viewID, 0, 1, 0);
            PartidaSync.instance.cochesEnPista.Add(pv);
            Engine.RunSeconds(1.5f);
            rb.velocity = Vector3.zero;
            return k;
        }

        // Runs the game for these seconds and gives the fastest the kart went up meanwhile.
        protected static float SaltoMaximo(ColisionesCoche kart, float segundos)
        {
            float max = 0;
            for (float t = 0; t < segundos; t += Engine.FrameStep) { Engine.Step(); max = Mathf.Max(max, kart.GetComponent<Rigidbody>().velocity.y); }
            return max;
        }

        // The countdown is over, as the race's television says.
        protected static TelevisionManager CuentaAtrasAcabada()
        {
            var tele = Engine.CreateSceneObject("tele", typeof(TelevisionManager)).GetComponent<TelevisionManager>();
            tele.cuentaAtrasFinalizada = true;
            return tele;
        }
    }
}
