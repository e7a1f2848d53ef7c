// Stand-in for EVP's GroundMaterialManager: the scene's list of ground materials and the lookup from a collider's PhysicMaterial to its GroundMaterial.
using UnityEngine;

namespace EVP
{
    public class GroundMaterialManager : MonoBehaviour
    {
        public GroundMaterial[] groundMaterials = new GroundMaterial[0];

        // The entry for this PhysicMaterial (same asset, else same name); otherwise the entry without a PhysicMaterial; otherwise null.
        public GroundMaterial GetGroundMaterial(PhysicMaterial physicMaterial)
        {
            GroundMaterial fallback = null;
            GroundMaterial byName = null;
            if (groundMaterials == null) return null;
            foreach (var gm in groundMaterials)
            {
                if (gm == null) continue;
                if (gm.physicMaterial == null)
                {
                    if (fallback == null) fallback = gm;
                    continue;
                }
                if (physicMaterial == null) continue;
                if (ReferenceEquals(gm.physicMaterial, physicMaterial)) return gm;
                if (byName == null && !string.IsNullOrEmpty(physicMaterial.name) && gm.physicMaterial.name == physicMaterial.name) byName = gm;
            }
            return byName ?? fallback;
        }
    }
}
