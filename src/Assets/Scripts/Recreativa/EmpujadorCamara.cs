using UnityEngine;

public class EmpujadorCamara : MonoBehaviour
{

    public Vector3 direccionDeDesvio;

    // Start is called before the first frame update
    void Start()
    {

    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        // Draws the deflection vector from this object, only while it is selected.
        Gizmos.DrawRay(transform.position, direccionDeDesvio);


    }
}
