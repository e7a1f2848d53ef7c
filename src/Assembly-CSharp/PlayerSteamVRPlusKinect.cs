/*
 * A player variant that accepts vibration requests and does nothing with them.
 */
using UnityEngine;

public class PlayerSteamVRPlusKinect : PlayerGenerico
{
    public override void Vibra(TipoVibracion tipoVibracion)
    {
    }
}
