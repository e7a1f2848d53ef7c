/*
 * Overrides the player's vibration, doing nothing even when vibracionPermitida is set.
 */
using UnityEngine;

public class ControladorPlayerPS4 : PlayerGenerico
{
    public override void Vibra(TipoVibracion tipoVibracion)
    {
        if (vibracionPermitida)
        {
        }
    }

}
