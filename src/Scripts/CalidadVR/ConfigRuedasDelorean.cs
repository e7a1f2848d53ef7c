using UnityEngine;

public class ConfigRuedasDelorean : MonoBehaviour
{
    public Material materialLow;
    public MeshRenderer mesh;
    // Start is called before the first frame update
    void Start()
    {
        if (ManagerCalidad.Instance.calidadActual == Calidad.Low)
        {
            mesh.sharedMaterial = materialLow;
        }
        Destroy(this);
    }

    
}
