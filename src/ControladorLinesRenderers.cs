/*
 * Draws a two-point LineRenderer from this object to destino, updating both ends every frame. For
 * arcade objects outside the menu it sets the width multiplier to 0.11.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControladorLinesRenderers : MonoBehaviour
{
    LineRenderer m_line;
    public Transform destino;
    [SerializeField]
    bool soyDeRecreativa;

    /// <summary>
    /// The two-second wait delays the width change, which is also why OnEnable repeats it.
    /// </summary>
    IEnumerator Start()
    {
        m_line = GetComponent<LineRenderer>();

        yield return WaitsForCorutines.dameEspera(2.0f);

        if (GameManager.instance)
        {
            if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.Menu)
            {
                if (soyDeRecreativa)
                {
                    m_line.widthMultiplier = 0.11f;
                }
            }
        }
    }

    private void OnEnable()
    {
        if (GameManager.instance)
        {
            if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.Menu)
            {
                if (soyDeRecreativa)
                {
                    // On the first enable this check fails because Start has not yet fetched
                    // m_line, so only later re-enables apply the width here.
                    if (m_line)
                    {
                        m_line.widthMultiplier = 0.11f;
                    }           
                }
            }
        }
    }

    private void Update()
    {
        if (m_line)
        {
            m_line.SetPosition(0, transform.position);
            m_line.SetPosition(1, destino.position);
        }
    }
}
