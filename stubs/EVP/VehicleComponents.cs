// Stand-in for EVP's VehicleTireEffects, VehicleDamage, VehicleViewConfig and TireMarksRenderer: components the game only finds, lists and removes.
using UnityEngine;

namespace EVP
{
    public class VehicleTireEffects : MonoBehaviour { }

    public class VehicleDamage : MonoBehaviour { }

    public class VehicleViewConfig : MonoBehaviour { }

    public class TireMarksRenderer : MonoBehaviour { }
}
