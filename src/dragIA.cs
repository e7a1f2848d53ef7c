using UnityEngine;
using UnityEngine.UI;


public class dragIA : MonoBehaviour
{
    public ModificadorIA modificadorIA;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Driving modifier picked in the inspector. This class only stores it.
    /// </summary>
    public enum ModificadorIA
    {
        Drift,
        SinFrenos,
        Normal
    }
}
