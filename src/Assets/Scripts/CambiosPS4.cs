using UnityEngine;

public class CambiosPS4 : MonoBehaviour
{

    /// <summary>
    /// Multiline makes the Inspector show this text as a multi-line box.
    /// </summary>
    [Multiline]
    public string cambios;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
