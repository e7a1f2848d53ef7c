/*
 * Decides what the pocionmaxi powerup becomes when a second powerup is added. Every listed case
 * except a second pocionmaxi hands the slot off: CambiarPowerupBase receives the incoming type, or
 * escudo for pocionmini. MutarPorTrigger then receives the result through MovimientoManos when one
 * is given, or through configuracionKart otherwise. The ref argument is overwritten with that
 * result so the caller learns the final type. The class overrides no look, so this object itself
 * is not changed.
 */
using UnityEngine;

public class MutacionPocionMaxi : Mutacion
{
    /// <summary>
    /// Incoming types without a case, tocho among them, leave the slot, the object and the ref
    /// unchanged.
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
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmaxi;


                break;
            case Powerup.TipoPowerup.brirero:
                // Example: adding brirero calls the base helper with brirero, then
                // MutarPorTrigger(pocionmaxi), and the ref becomes pocionmaxi. MutacionBrirero, by
                // contrast, keeps its object for the reverse order.
                CambiarPowerupBase(Powerup.TipoPowerup.brirero, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmaxi;


                break;
            case Powerup.TipoPowerup.escudo:
                // escudo is passed as itself and still leaves pocionmaxi as the result.
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmaxi;


                break;
            case Powerup.TipoPowerup.platano:
                // platano is passed as itself as well, whereas MutacionPlatano keeps the banana
                // when pocionmaxi is added to it.
                CambiarPowerupBase(Powerup.TipoPowerup.platano, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmaxi;


                break;
            case Powerup.TipoPowerup.pocionmini:
                // Only pocionmini swaps in escudo for the base helper. Its result,
                // escudoPocionMaxiPocionMini, is the same one MutacionPocionMini sends when
                // pocionmaxi is added to it.
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoPocionMaxiPocionMini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoPocionMaxiPocionMini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoPocionMaxiPocionMini;


                break;
            case Powerup.TipoPowerup.pocionmaxi:
                // Two maxi potions give tocho, written straight into the slot through
                // SetPowerupActual or powerupIAActualMano instead of MutarPorTrigger.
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
            case Powerup.TipoPowerup.martillo:
                CambiarPowerupBase(Powerup.TipoPowerup.martillo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmaxi;


                break;
            case Powerup.TipoPowerup.bazoka:
                CambiarPowerupBase(Powerup.TipoPowerup.bazoka, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmaxi;


                break;
            case Powerup.TipoPowerup.hielo:
                // hielo, like martillo and bazoka above, hands off with pocionmaxi as the result.
                CambiarPowerupBase(Powerup.TipoPowerup.hielo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmaxi);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmaxi;


                break;
            default:
                break;
        }
    }
}
