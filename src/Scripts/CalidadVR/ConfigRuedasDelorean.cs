using UnityEngine;

public class ConfigRuedasDelorean : MonoBehaviour
{
    public Material materialLow;
    public MeshRenderer mesh;
    // Start is called before the first frame update
    void Start()
    {
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            mesh.sharedMaterial = materialLow;
        }
        // Removes only this component once the material is set. The mesh and GameObject stay.
        Destroy(this);
    }

    
}
