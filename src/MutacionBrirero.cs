/*
 * Manages the brirero powerup object, whether or not objetoLanzable is set, when a second powerup
 * is combined with it. MutarCon either hands off through the base helper CambiarPowerupBase and
 * MutarPorTrigger, or keeps this object, records a combined type in the hand slot and calls
 * CambiarAspecto to change its look. OnEnable and OnDisable bracket those look changes when
 * objetoLanzable is not set, while Start applies the look once to objetoLanzable objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MutacionBrirero : Mutacion
{
    /// <summary>
    /// Baseline scale from OnEnable. CambiarAspecto doubles this value rather than the current
    /// scale, so reapplying the look does not compound: a baseline of 1 gives 2 every time.
    /// </summary>
    Vector3 scale;
    public GameObject modeloNormal;
    public GameObject modeloHiperVelocidad;
    /// <summary>
    /// Pose captured in OnEnable and written back in OnDisable.
    /// </summary>
    Vector3 posicionNormal;
    Vector3 rotacionNormal;

    /// <summary>
    /// Pose used with the doubled scale when esJugador is set; the IA pair below is used otherwise.
    /// </summary>
    Vector3 posicionGrande = new Vector3(-0.069f, -0.226f, 0.045f);
    Vector3 rotacionGrande = new Vector3(-41.39f, -68.31f, 208.88f);

    Vector3 posicionGrandeIA = new Vector3(-0.042f, 0.061f, 0.003f);
    Vector3 rotacionGrandeIA = new Vector3(-184.272f, 202.8f, -57.07f);
    void Start()
    {

        // Only objetoLanzable objects act here. The type comes from the ColliderAtaquePowerup on
        // the child named collider-trigger, which must exist.
        if (objetoLanzable)
        {
            tipo = transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>().tipo;
            switch (tipo)
            {
                case Powerup.TipoPowerup.brireropocionmaxi:
                    // Grows to seven times the current scale over about half a second.
                    StartCoroutine(LerpEscala());
                    break;
                case Powerup.TipoPowerup.brireroEscudo:
                    CambiarAspecto(tipo);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// gallina, platano, martillo, bazoka and hielo hand off with MutarPorTrigger(brirero), and
    /// pocionmini hands off as escudo with escudoBrireroPocionmini; escudo and pocionmaxi keep this
    /// object. The ref argument is overwritten only in the hand-off and brirero branches, so after
    /// a combine the caller still sees escudo or pocionmaxi. Unlisted types change nothing.
    /// </summary>
    public override void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart)
    {
        switch (powerupConElQueMuto)
        {
            case Powerup.TipoPowerup.gallina:
                CambiarPowerupBase(Powerup.TipoPowerup.gallina, movimientoManos, configuracionKart);
                // A non-null MovimientoManos takes precedence; otherwise configuracionKart must be
                // set.
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.brirero;

                break;
            case Powerup.TipoPowerup.brirero:

                // Two brireros give tocho, written straight into the slot instead of through
                // MutarPorTrigger.
                CambiarPowerupBase(Powerup.TipoPowerup.tocho, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.tocho);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.tocho;
                }
                powerupConElQueMuto = Powerup.TipoPowerup.tocho;
                break;
            case Powerup.TipoPowerup.escudo:
                // tipo changes only when esJugador is set, but the slot type below is set in
                // either case.
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.brireroEscudo;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.brireroEscudo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.brireroEscudo;
                }
                // escudo is handled like brireroEscudo: modeloNormal is hidden and
                // modeloHiperVelocidad is shown.
                CambiarAspecto(Powerup.TipoPowerup.escudo);


                break;
            case Powerup.TipoPowerup.platano:
                CambiarPowerupBase(Powerup.TipoPowerup.platano, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.brirero;


                break;
            case Powerup.TipoPowerup.pocionmini:
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoBrireroPocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoBrireroPocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoBrireroPocionmini;

                break;
            case Powerup.TipoPowerup.pocionmaxi:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.brireropocionmaxi;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.brireropocionmaxi);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.brireropocionmaxi;
                }
                CambiarAspecto(Powerup.TipoPowerup.pocionmaxi);


                break;
            case Powerup.TipoPowerup.martillo:
                CambiarPowerupBase(Powerup.TipoPowerup.martillo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.brirero;


                break;
            case Powerup.TipoPowerup.bazoka:
                CambiarPowerupBase(Powerup.TipoPowerup.bazoka, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.brirero;

                break;
            case Powerup.TipoPowerup.hielo:
                CambiarPowerupBase(Powerup.TipoPowerup.hielo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.brirero);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.brirero;

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Accepts the raw second powerup or the combined type, so MutarCon and OnEnable replaying tipo
    /// reach the same branch. Other types leave the transform and models alone.
    /// </summary>
    public override void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto)
    {
        switch (powerupConElQueMuto)
        {
            case Powerup.TipoPowerup.pocionmaxi:
            case Powerup.TipoPowerup.brireropocionmaxi:
                transform.localScale = scale * 2;
                if (esJugador)
                {
                    transform.localPosition = posicionGrande;
                    transform.localEulerAngles = rotacionGrande;
                }
                else
                {
                    transform.localPosition = posicionGrandeIA;
                    transform.localEulerAngles = rotacionGrandeIA;
                }
                break;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.brireroEscudo:
                modeloNormal.SetActive(false);
                modeloHiperVelocidad.SetActive(true);
                break;
            default:
                break;
        }
    }

    void OnEnable()
    {
        if (!objetoLanzable)
        {
            // Pose, scale and model flags are reset to a baseline before CambiarAspecto(tipo)
            // reapplies a combination, so the doubled scale is computed from the undoubled value.
            posicionNormal = transform.localPosition;
            rotacionNormal = transform.localEulerAngles;
            modeloNormal.SetActive(true);
            modeloHiperVelocidad.SetActive(false);
            scale = transform.localScale;
            CambiarAspecto(tipo);
        }
    }

    /// <summary>
    /// Restores pose and scale only; the model toggles are reset by the next OnEnable.
    /// </summary>
    void OnDisable()
    {
        if (!objetoLanzable)
        {
            transform.localPosition = posicionNormal;
            transform.localEulerAngles = rotacionNormal;
            transform.localScale = scale;
        }
    }

    /// <summary>
    /// t gains twice deltaTime per frame, about 0.033 at 60 frames per second, so it passes 1 after
    /// roughly 30 frames. Vector3.Lerp clamps t to 1, so the last frame lands exactly on seven
    /// times the start scale.
    /// </summary>
    IEnumerator LerpEscala()
    {
        float t = 0;
        Vector3 escalaInicial = transform.localScale;
        Vector3 escalaFinal = transform.localScale * 7;
        while (t < 1)
        {
            t += Time.deltaTime * 2f;
            if (t > 2)
            {
                t = 1;
            }
            transform.localScale = Vector3.Lerp(escalaInicial, escalaFinal, t);
            yield return null;
        }
    }
}
