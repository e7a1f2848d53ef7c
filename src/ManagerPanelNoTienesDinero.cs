/*
 * Sets the player's noMover flag while this panel is enabled and clears it when disabled, if a
 * player is assigned.
 */
using UnityEngine;

public class ManagerPanelNoTienesDinero : MonoBehaviour {

    public JugadorEscogerCoche jugadorEscoge;

    private void OnEnable()
    {
        if(jugadorEscoge)
            jugadorEscoge.noMover = true;
    }
    private void OnDisable()
    {
        if (jugadorEscoge)
            jugadorEscoge.noMover = false;
    }
}
