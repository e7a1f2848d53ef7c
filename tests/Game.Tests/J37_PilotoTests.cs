using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J37: the driver's avatar and its online pose.
    public class J37_PilotoTests : PruebaAjustesCarrera
    {
        static LimbIK Limb(string nombre, Vector3 objetivo, Quaternion giro)
        {
            var limb = new GameObject(nombre).AddComponent<LimbIK>();
            limb.solver.target = new GameObject(nombre + "-target").transform;
            limb.solver.target.SetPositionAndRotation(objetivo, giro);
            return limb;
        }

        static Piloto Piloto(bool conLimbs)
        {
            var p = PiezasCarrera.Apagado<Piloto>();
            p.cochePhotonAsociado = PiezasCarrera.Apagado<CochePhoton>("kart");
            p.cochePhotonAsociado.transform.position = new Vector3(10, 0, 0);
            if (conLimbs)
            {
                p.limbCabeza = Limb("cabeza", new Vector3(10, 2, 0), Quaternion.Euler(10, 0, 0));
                p.limbManoDcha = Limb("manoD", new Vector3(11, 1, 1), Quaternion.Euler(0, 30, 0));
                p.limbManoIzda = Limb("manoI", new Vector3(9, 1, 1), Quaternion.Euler(0, -30, 0));
                p.huesoCabeza = new GameObject("hueso").transform;
                p.huesoCabeza.position = new Vector3(10, 2.5f, 0.5f);
            }
            return p;
        }

        static PhotonStream Enviar(Piloto p)
        {
            var w = new PhotonStream(true, null);
            p.OnPhotonSerializeView(w, default);
            return new PhotonStream(false, w.ToArray());
        }

        [Fact]
        public void La_pose_del_piloto_y_sus_IK_escrita_se_lee_igual_en_el_otro_lado()
        {
            PiezasCarrera.Juego().tipoCamara = GameManager.TipoCamara.recreativa;
            var dueno = Piloto(true);
            dueno.transform.position = new Vector3(10, 1, 0.5f);
            dueno.transform.localRotation = Quaternion.Euler(0, 90, 0);
            dueno.idPhotonViewCocheAsociadoQueSabeOwner = 1001;
            dueno.estadoPilotoParaOwner = global::Piloto.EstadoPiloto.mini;
            dueno.flagActivarLimbsDerParaOwner = true;
            dueno.powerupActualManoParaOwner = Powerup.TipoPowerup.gallina;
            dueno.manoQueAgarraPowerupParaOwner = MovimientoManos.ManoQueAgarraPowerup.derecha;

            var remoto = Piloto(true);
            remoto.OnPhotonSerializeView(Enviar(dueno), default);
            Assert.Equal(1001, remoto.idPhotonVIewCocheAsociadoSegunRed);
            Assert.Equal(new Vector3(0, 1, 0.5f), Leer<Vector3>(remoto, "posicionPilotoCorrecta"));
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), Leer<Quaternion>(remoto, "rotacionPilotoCorrecta")) < 0.01f);
            Assert.Equal(global::Piloto.EstadoPiloto.mini, remoto.estadoPilotoSegunRed);
            Assert.Equal(new Vector3(0, 1.5f, 0), Leer<Vector3>(remoto, "posicionTargetLimbIKCabezaCorrecta"));
            Assert.Equal(new Vector3(1, 0, 0.5f), Leer<Vector3>(remoto, "posicionTargetLimbIKManoDchaCorrecta"));
            Assert.Equal(new Vector3(-1, 0, 0.5f), Leer<Vector3>(remoto, "posicionTargetLimbIKManoIzdaCorrecta"));
            Assert.True(Quaternion.Angle(Quaternion.Euler(10, 0, 0), Leer<Quaternion>(remoto, "rotacionTargetLimbIKCabezaCorrecta")) < 0.01f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 30, 0), Leer<Quaternion>(remoto, "rotacionTargetLimbIKManoDchaCorrecta")) < 0.01f);
            Assert.Equal(Powerup.TipoPowerup.gallina, Leer<Powerup.TipoPowerup>(remoto, "powerupActualManoSegunRed"));
            Assert.Equal(MovimientoManos.ManoQueAgarraPowerup.derecha, Leer<MovimientoManos.ManoQueAgarraPowerup>(remoto, "manoQueAgarraPowerupSegunRed"));
        }

        [Fact]
        public void Piloto_de_IA_manda_solo_su_pose_y_al_final_de_carrera_la_del_mundo()
        {
            var ia = Piloto(false);
            ia.transform.position = new Vector3(12, 1, 0);
            ia.finalCarrera = true;
            var llegada = Enviar(ia);
            Assert.Equal(6, llegada.Count);
            var remoto = Piloto(false);
            remoto.OnPhotonSerializeView(llegada, default);
            Assert.Equal(new Vector3(12, 1, 0), Leer<Vector3>(remoto, "posicionPilotoCorrecta"));
        }
    }
}
