/*
 * Swaps in low-quality materials, once in Start, when ManagerCalidad reports the low quality
 * level. Asfalto objects get the wet or dry low circuit material, objects tagged "Rampa" get the
 * ramp material on every child renderer, and an object named "Puente" gets the circuit material;
 * later quality changes leave the renderer as it is.
 */
using UnityEngine;

public class CambiarMaterialLow : MonoBehaviour
{

    public bool cocheRecreativa;

    public bool delorean;
    public bool Asfalto;

    public int numMaterial;

    private void Start()
    {
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            if (Asfalto)
            {
                MeshRenderer myRendAsfalto = transform.GetComponent<MeshRenderer>();
                // sharedMaterials returns a copy of the array, so the slot is edited and the whole
                // array is assigned back; editing only the copy would not reach the renderer.
                Material[] mats = myRendAsfalto.sharedMaterials;
                // Only the exact circuit type string "LLuvia" selects the wet material; any other
                // value falls back to the dry one.
                mats[this.numMaterial] = GameManager.instance.DimeTipoDelCircuito() == "LLuvia" ? GameManager.instance.circuitoMojadoMatLow : GameManager.instance.circuitoMatLow;
                myRendAsfalto.sharedMaterials = mats;
            }
            else
            {
                if (transform.tag == "Rampa")
                {
                    foreach (MeshRenderer m in transform.GetComponentsInChildren<MeshRenderer>())
                    {
                        m.sharedMaterial = GameManager.instance.rampaPropulsoraMatLow;
                    }
                }
                else if (transform.name == "Puente")
                {
                    Material[] mats = GetComponent<MeshRenderer>().sharedMaterials;
                    // Always writes slot 1, so the bridge renderer needs at least two materials.
                    mats[1] = GameManager.instance.circuitoMatLow;
                    GetComponent<MeshRenderer>().sharedMaterials = mats;
                }
            }
        }
    }
}
