/*
 * Gives a shield powerup its mutations and matching looks when another powerup is combined with
 * it. MutarCon picks one of three outcomes for the incoming powerup. A plain combat powerup makes
 * the held item that powerup and mutates it with escudo. A second escudo turns the item into
 * tocho. A potion or a ready-made shield combination stores the combined type and calls
 * CambiarAspecto. CambiarAspecto swaps the visible model, tints the aura particles or enlarges the
 * transform. OnEnable must run before CambiarAspecto, because it captures the transform that later
 * scaling and OnDisable depend on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MutacionEscudo : Mutacion
{
    /// <summary>
    /// Alternative shield models. Only one should be visible at a time: ResetearModelos shows
    /// modeloNormal, and each CambiarAspecto case hides modeloNormal and shows its own variant.
    /// </summary>
    public GameObject modeloNormal;
    public GameObject modeloHielo;
    public GameObject modeloMartillo;
    public GameObject modeloMini;
    public GameObject modeloOvni;
    public GameObject modeloPlatano;
    public GameObject modeloOvniGigante;
    /// <summary>
    /// Particle aura that CambiarAspecto recolours and starts for every combination that changes
    /// the model. OnDisable stops it.
    /// </summary>
    public ParticleSystem aura;
    /// <summary>
    /// Local pose for the enlarged shield held by the player. The IA pair below is used when
    /// esJugador is false.
    /// </summary>
    private Vector3 posGrande = new Vector3(-0.103f, -0.0047f, 0.141f);
    private Vector3 rotGrande = new Vector3(-23.1f, 103.14f, 23.54f);
    private Vector3 posGrandeIA = new Vector3(-0.0191f, -0.0331f, 0.0055f);
    private Vector3 rotGrandeIA = new Vector3(-29.89f, 144.468f, 84.816f);

    Powerup.TipoPowerup ultimoTipo;

    /// <summary>
    /// Local pose captured in OnEnable and written back in OnDisable, so that enlarging for
    /// pocionmaxi does not carry over to the next activation.
    /// </summary>
    private Vector3 posIni;
    private Vector3 rotIni;

    /// <summary>
    /// Base local scale captured in OnEnable. The pocionmaxi look doubles this value rather than
    /// the current scale, so applying it twice still gives 2x and not 4x.
    /// </summary>
    Vector3 scale;

    /// <summary>
    /// Restores the default look: normal model on, every variant off. CambiarAspecto only turns
    /// models on, so this reset is what prevents two variants from showing together.
    /// </summary>
    private void ResetearModelos()
    {
        modeloNormal.SetActive(true);
        modeloHielo.SetActive(false);
        modeloMartillo.SetActive(false);
        modeloMini.SetActive(false);
        modeloOvni.SetActive(false);
        modeloPlatano.SetActive(false);
        modeloOvniGigante.SetActive(false);
    }

    /// <summary>
    /// Resolves escudo plus another powerup. powerupConElQueMuto is passed by ref, so the caller
    /// sees the powerup the item ended up as (escudo or tocho) in the cases that hand off. A null
    /// movimientoManos means the holder is an AI kart, and configuracionKart is used instead.
    /// Unity's bool test on an Object is false for null or destroyed objects.
    /// </summary>
    public override void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart)
    {
        // Incoming powerups not listed here, such as tocho or another shield combination, fall
        // through and leave the shield unchanged.
        switch (powerupConElQueMuto)
        {
            // Hand-off pattern, repeated for brirero, platano, martillo, bazoka and hielo. The
            // held powerup becomes the incoming one, then MutarPorTrigger(escudo) asks it to
            // mutate with escudo. The combination is therefore built by that powerup's own
            // mutation code, not here.
            case Powerup.TipoPowerup.gallina:
                CambiarPowerupBase(Powerup.TipoPowerup.gallina, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                // Reports escudo back to the caller, because escudo is the powerup that was
                // applied in the hand-off.
                powerupConElQueMuto = Powerup.TipoPowerup.escudo;
                break;
            case Powerup.TipoPowerup.brirero:
                CambiarPowerupBase(Powerup.TipoPowerup.brirero, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudo;
                break;
            // Two shields do not combine into a shield variant. The item becomes tocho, set
            // directly instead of through MutarPorTrigger.
            case Powerup.TipoPowerup.escudo:
                CambiarPowerupBase(Powerup.TipoPowerup.tocho, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.tocho);
                }
                else
                {
                    // The AI holder has no hand controller, so its current powerup is written
                    // straight into its collision component.
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.tocho;
                }
                powerupConElQueMuto = Powerup.TipoPowerup.tocho;
                break;
            case Powerup.TipoPowerup.platano:
                CambiarPowerupBase(Powerup.TipoPowerup.platano, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudo;
                break;
            // Potion and ready-made shield combinations stay shields: the combined type is stored
            // and only the look changes. The ref argument is left as the incoming value.
            case Powerup.TipoPowerup.pocionmini:
                // tipo is written only for the player. For AI the combined type lives only in
                // powerupIAActualMano.
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.escudoPocionmini;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.escudoPocionmini);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.escudoPocionmini;
                }
                // Passes the incoming value, not the combined type. CambiarAspecto has cases for
                // both pocionmini and escudoPocionmini, so either gives the same look.
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.escudoPocionmaxi;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.escudoPocionmaxi);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.escudoPocionmaxi;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.martillo:
                CambiarPowerupBase(Powerup.TipoPowerup.martillo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudo;
                break;
            case Powerup.TipoPowerup.bazoka:
                CambiarPowerupBase(Powerup.TipoPowerup.bazoka, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudo;
                break;
            case Powerup.TipoPowerup.hielo:
                CambiarPowerupBase(Powerup.TipoPowerup.hielo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudo;
                break;
            // Already-combined shield types are re-applied as they are, for example when an item
            // is handed over already mutated.
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.escudoBrireroPocionmini;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.escudoBrireroPocionmini);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.escudoBrireroPocionmini;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.escudoHieloPocionmini:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.escudoHieloPocionmini;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.escudoHieloPocionmini);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.escudoHieloPocionmini;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.escudoPlatanoPocionmini;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.escudoPlatanoPocionmini);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.escudoPlatanoPocionmini;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.escudoPocionMaxiPocionMini;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.escudoPocionMaxiPocionMini);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.escudoPocionMaxiPocionMini;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.escudoMartilloPocionmini;
                }
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.escudoMartilloPocionmini);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.escudoMartilloPocionmini;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
        }

    }

    /// <summary>
    /// Applies the visuals for a combination. Raw potions and combined shield types map to the same
    /// look. Each model case hides modeloNormal, shows one variant and gives the aura a constant
    /// colour whose alpha fades from 1 to 0 over each particle's lifetime. For pocionmaxi no model
    /// changes; only the transform grows. Other values do nothing.
    /// </summary>
    public override void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto)
    {
        // Particle module properties are structs that write through to the particle system, so
        // assigning col.color and main.startColor below changes the aura itself without
        // reassigning the modules.
        var col = aura.colorOverLifetime;
        var grad = new Gradient();
        var colorTemp = Color.white;
        var main = aura.main;
        switch (powerupConElQueMuto)
        {
            // Relies on scale having been captured by OnEnable. With scale still zero the shield
            // would shrink to nothing.
            case Powerup.TipoPowerup.pocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmaxi:
                if (esJugador)
                {
                    transform.localPosition = posGrande;
                    transform.localEulerAngles = rotGrande;
                    // Player and AI hold the item in different hand rigs, so only pose and
                    // rotation differ; both double the base scale, for example (1,1,1) becomes
                    // (2,2,2).
                    transform.localScale = scale * 2;
                }
                else
                {
                    transform.localPosition = posGrandeIA;
                    transform.localEulerAngles = rotGrandeIA;
                    transform.localScale = scale * 2;
                }
                break;
            // Model and aura cases differ only in the variant shown and the colours. Hielo uses
            // cyan particles that start white.
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
                modeloNormal.SetActive(false);
                modeloHielo.SetActive(true);
                main.startColor = Color.white;
                colorTemp = Color.cyan;
                col.enabled = true;
                // Two colour keys of the same colour give a constant tint. The alpha keys fade it
                // from opaque at birth to invisible at death.
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(colorTemp, 0.0f), new GradientColorKey(colorTemp, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
                col.color = grad;
                aura.Play();
                break;
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
                modeloNormal.SetActive(false);
                modeloPlatano.SetActive(true);
                main.startColor = Color.white;
                colorTemp = new Color(0.45f, 0.18f, 0f);
                col.enabled = true;
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(colorTemp, 0.0f), new GradientColorKey(colorTemp, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
                col.color = grad;
                aura.Play();
                break;
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
                modeloNormal.SetActive(false);
                modeloOvni.SetActive(true);
                main.startColor = Color.white;
                colorTemp = new Color(0.29f, 1.0f, 0.34f);
                col.enabled = true;
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(colorTemp, 0.0f), new GradientColorKey(colorTemp, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
                col.color = grad;
                aura.Play();
                break;
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
                modeloNormal.SetActive(false);
                modeloMartillo.SetActive(true);
                // Martillo is the only case that also changes the start colour, to a strong red,
                // under a light pink lifetime tint.
                main.startColor = new Color(1f, 0.015f, 0f);
                colorTemp = new Color(1.0f, 0.75f, 0.75f);
                col.enabled = true;
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(colorTemp, 0.0f), new GradientColorKey(colorTemp, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
                col.color = grad;
                aura.Play();
                break;
            // Mini potion shows the small model with a purple aura.
            case Powerup.TipoPowerup.pocionmini:
            case Powerup.TipoPowerup.escudoPocionmini:
                modeloNormal.SetActive(false);
                modeloMini.SetActive(true);
                main.startColor = Color.white;
                colorTemp = new Color(0.5f, 0f, 0.5f);
                col.enabled = true;
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(colorTemp, 0.0f), new GradientColorKey(colorTemp, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
                col.color = grad;
                aura.Play();
                break;
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                modeloNormal.SetActive(false);
                modeloOvniGigante.SetActive(true);
                main.startColor = Color.white;
                colorTemp = new Color(0f, 1f, 0f);
                col.enabled = true;
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(colorTemp, 0.0f), new GradientColorKey(colorTemp, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
                col.color = grad;
                aura.Play();
                break;

        }
    }

    /// <summary>
    /// Held shields start each activation from the default look, record the pose to restore later,
    /// then reapply tipo. Thrown copies (objetoLanzable) are left as they are.
    /// </summary>
    private void OnEnable()
    {
        if (!objetoLanzable)
        {
            ResetearModelos();
            posIni = transform.localPosition;
            rotIni = transform.localEulerAngles;
            // Must run before CambiarAspecto so that the pocionmaxi case doubles the real base
            // scale.
            scale = transform.localScale;
            // Plain escudo, or a tipo with no case, leaves just the normal model visible.
            CambiarAspecto(tipo);
        }

    }



    /// <summary>
    /// Undoes the transform changes of pocionmaxi and stops the aura. Model visibility is reset in
    /// the next OnEnable instead.
    /// </summary>
    private void OnDisable()
    {
        if (!objetoLanzable)
        {
            transform.localPosition = posIni;
            transform.localEulerAngles = rotIni;
            transform.localScale = scale;
            aura.Stop();
        }
    }

    /// <summary>
    /// Coroutine that grows the scale to seven times its starting value, one step per frame.
    /// </summary>
    private IEnumerator LerpEscala()
    {
        float t = 0;
        var escalaInicial = transform.localScale;
        var escalaFinal = transform.localScale * 7;
        while (t < 1.0f)
        {
            // Doubling deltaTime makes the lerp finish in about half a second. For example, at 60
            // fps t rises by about 0.033 per frame and reaches 1 after roughly 30 frames.
            t += Time.deltaTime * 2;
            if (t > 2)
            {
                t = 1;
            }
            // Lerp clamps t to [0,1], so an overshooting last step still lands exactly on the 7x
            // scale.
            transform.localScale = Vector3.Lerp(escalaInicial, escalaFinal, t);
            yield return null;
        }
    }
}
