/*
 * Reads the controller every frame into public fields for steering, throttle, brake and two
 * buttons.
 */
using UnityEngine;

public class DetectorDeBotones : MonoBehaviour
{
    public float gas;
    public float horizontal;

    public float freno;

    public bool triangulo;
    public bool cuadrado;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        horizontal = Input.GetAxis("Horizontal");
        // Maps the gas axis from -1..1 to 1..0 (for example -1 gives 1 and 1 gives 0); a raw
        // reading of exactly 0 is forced to 0 below rather than left at 0.5.
        gas = -((Input.GetAxis("Thrust_Gas") * 0.5f) - 0.5f);
        freno = (Input.GetAxis("Vertical") * 0.5f) + 0.5f;
        if (Input.GetAxis("Thrust_Gas") == 0)
        {
            gas = 0;
        }
        if (Input.GetAxis("Vertical") == 0)
        {
            freno = 0;
        }
        triangulo = Input.GetButton("Thrust_Triangulo");
        cuadrado = Input.GetButton("Thrust_Cuadrado");
    }
}
