using UnityEngine;

public class BailePowerup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Passing gameObject as context lets the console highlight this object when the log is
        // clicked.
        Debug.LogError("QUEDA UNO AQUI", gameObject);
    }

   
}
