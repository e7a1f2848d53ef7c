/*
 * Watchdog for the menu scene. After a start-up wait, it repeatedly checks that some known panel
 * is active and, in keyboard mode, that the button controller has a current button. Counters of
 * consecutive failed checks trigger recovery through the ControladorMenu and
 * ControladorMenuConBotones components on the same GameObject. Recovery is either a full menu
 * reload or refocusing the active panel's initial button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComprobadorMenuCorrecto : MonoBehaviour
{
    public GameObject panelTaller;
    public GameObject panelMenuPrincipal;
    public GameObject panelOpciones;
    public GameObject panelPlayerInfo;
    public GameObject panelMisiones;
    public GameObject panelOffline;
    public GameObject panelOnline;
    public GameObject panelCarreraRapida;
    public GameObject panelPopUps;
    public GameObject panelLeaderboards;

    /// <summary>
    /// The first active panel found in the latest check, in the order tested below; null when none
    /// is active.
    /// </summary>
    private GameObject panelActivo;

    private ControladorMenu m_controladorMenu;
    private ControladorMenuConBotones m_controladorMenuBotones;

    /// <summary>
    /// These count consecutive checks with no active panel and, in keyboard mode, with no current
    /// button. Any passing check resets its counter.
    /// </summary>
    private int vecesSinPanelesActivos;
    private int vecesConBotonSinFoco;

    void Start()
    {
        m_controladorMenu = GetComponent<ControladorMenu>();
        m_controladorMenuBotones = GetComponent<ControladorMenuConBotones>();

        StartCoroutine(ComprobarSiElMenuNoEstaRoto());
    }

    IEnumerator ComprobarSiElMenuNoEstaRoto()
    {
        yield return WaitsForCorutines.dameEspera(5);

        while (true)
        {
            // Panels are tested in a fixed priority order, so if several are active the first in
            // this chain wins.
            if (panelTaller.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelTaller;
            }
            else if (panelMenuPrincipal.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelMenuPrincipal;
            }
            else if (panelOpciones.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelOpciones;
            }
            else if(panelPlayerInfo.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelPlayerInfo;
            }
            else if(panelMisiones.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelMisiones;
            }
            else if(panelOffline.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelOffline;
            }
            else if(panelOnline.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelOnline;
            }
            else if(panelCarreraRapida.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelCarreraRapida;
            }
            else if(panelPopUps.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo= panelPopUps;
            }
            else if(panelLeaderboards.activeInHierarchy)
            {
                vecesSinPanelesActivos = 0;
                panelActivo = panelLeaderboards;
            }
            else
            {
                vecesSinPanelesActivos++;
                panelActivo = null;
            }

            // comprobaremos que haya boton actual
            if (Config.inputMenu == Config.InputEnMenu.Teclas)
            {
                // si el boton actual es nulo es que el menú no está correctamente configurado
                if (m_controladorMenuBotones.GetBotonActual() == null)
                {
                    vecesConBotonSinFoco++;
                }
                else
                {
                    vecesConBotonSinFoco = 0;
                }
            }
            else
            {
                vecesConBotonSinFoco = 0;
            }


            // Six failed checks in a row reload the menu and end this watchdog for good, so no
            // checks run after that reload.
            if (vecesSinPanelesActivos >= 6)
            {
                Debug.Log(vecesSinPanelesActivos);

                vecesSinPanelesActivos = 0;
                m_controladorMenu.RecargarMenu();
                yield break;
            }

            if (Config.inputMenu == Config.InputEnMenu.Teclas)
            {
                if (vecesConBotonSinFoco >= 10)
                {
                    Debug.Log(vecesConBotonSinFoco);
                    // The six-check rule above would already have reloaded, so a nonzero count
                    // here is 1 to 5. With no panel there is no initial button to focus, so the
                    // menu is reloaded and checking continues.
                    if (vecesSinPanelesActivos != 0)
                    {
                        vecesSinPanelesActivos = 0;
                        vecesConBotonSinFoco = 0;

                        m_controladorMenu.RecargarMenu();
                    }
                    else
                    {
                        // With a panel active, panelActivo is the panel found in this pass, and it
                        // must carry a PantallaBotones. For example, after ten keyboard checks
                        // with the main menu active but no button, its botonInicial is focused
                        // here and the counter resets.
                        m_controladorMenuBotones.SetBotonActual(panelActivo.GetComponent<PantallaBotones>().botonInicial);
                        m_controladorMenuBotones.GetBotonActual().SetFocus(true);
                        vecesConBotonSinFoco = 0;
                    }
                }
            }
            else
            {
                // In pointer mode having no current button is normal, so the counter never builds
                // up.
                vecesConBotonSinFoco = 0;
            }

            yield return WaitsForCorutines.dameEspera(.5f);
        }
    }
}
