/*
 * Common base for a menu screen: it keeps its buttons, takes the UIManager from its parent at
 * Start, and clears botonClickado once it has been set for just over one second of frame time.
 */
using UnityEngine;

public class ManagerPantallaBase : MonoBehaviour
{
    public BotonUI[] botones;
    public UIManager managerUI;
    private float tiempoDeClick;
    public bool botonClickado;

    private void Start()
    {
        managerUI = transform.parent.GetComponent<UIManager>();
    }

    private void Update()
    {
        if (botonClickado)
        {
            tiempoDeClick += Time.deltaTime;
        }

        // The timer only advances while the flag is set, and it resets together with the flag, so
        // each click starts a fresh second.
        if (tiempoDeClick > 1)
        {
            botonClickado = false;
            tiempoDeClick = 0;
        }
    }
}
