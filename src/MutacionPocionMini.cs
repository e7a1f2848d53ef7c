/*
 * Decides what the pocionmini powerup becomes when a second powerup is added. Each listed case
 * calls the base helper CambiarPowerupBase, then MutarPorTrigger through MovimientoManos when one
 * is given or through configuracionKart otherwise, and writes the resulting type back into the ref
 * argument. A second pocionmini instead sets tocho directly in the slot. Most combinations pair
 * escudo with a mixed type named after the other powerup, while gallina, escudo and bazoka keep
 * pocionmini itself.
 */
using UnityEngine;

public class MutacionPocionMini : Mutacion
{
    /// <summary>
    /// Incoming types without a case leave the slot, the object and the ref unchanged.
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
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmini;

                break;
            case Powerup.TipoPowerup.brirero:
                // Example: adding brirero calls the base helper with escudo and sends
                // escudoBrireroPocionmini, which the ref then carries back. MutacionBrirero yields
                // the same type when pocionmini is added to it.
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
            case Powerup.TipoPowerup.escudo:
                // escudo is passed to the base helper, but the result stays pocionmini, unlike the
                // mixed escudo types.
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmini;

                break;
            case Powerup.TipoPowerup.platano:
                // This is the same pair MutacionPlatano produces when pocionmini is added to a
                // banana.
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoPlatanoPocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoPlatanoPocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoPlatanoPocionmini;

                break;
            case Powerup.TipoPowerup.pocionmini:
                // Two mini potions give tocho, set through SetPowerupActual or powerupIAActualMano
                // instead of MutarPorTrigger.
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
            case Powerup.TipoPowerup.pocionmaxi:
                // This is the same result MutacionPocionMaxi sends when pocionmini is added to it.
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
            case Powerup.TipoPowerup.martillo:
                // martillo gets escudo with its own mixed type, as hielo does below.
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoMartilloPocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoMartilloPocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoMartilloPocionmini;

                break;
            case Powerup.TipoPowerup.bazoka:
                // bazoka, like gallina, is passed as itself and keeps pocionmini as the result.
                CambiarPowerupBase(Powerup.TipoPowerup.bazoka, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.pocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.pocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.pocionmini;

                break;
            case Powerup.TipoPowerup.hielo:
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoHieloPocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoHieloPocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoHieloPocionmini;

                break;
            default:
                break;
        }
    }
}
