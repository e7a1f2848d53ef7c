using UnityEngine;

public class CheatDinero : MonoBehaviour
{
    BotonBase m_boton;

    bool puedoCheat = true;
    // Start is called before the first frame update
    void Start()
    {
        m_boton = GetComponent<BotonBase>();
    }

    // Update is called once per frame
    void Update()
    {
        if (AccionesJugador.instance.cheat && m_boton.enFocus)
        {
            // One grant per press: puedoCheat resets only once the cheat input or focus is
            // released.
            if (puedoCheat)
            {
                puedoCheat = false;
                Progreso.PlayerProgreso.instance.monedas += 5000;
            }
        }
        else
        {
            puedoCheat = true;
        }
    }
}
