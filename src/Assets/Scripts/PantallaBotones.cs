/*
 * Moves menu button focus to this screen while it is enabled. On enable it stores the controller's
 * current button, selects botonInicial and registers itself as the current screen. On disable it
 * reselects that stored button and makes pantallaActualAlHacerDisable current again. On iOS with
 * no controller connected, or when menu input is not Teclas, the component turns itself off.
 */
using UnityEngine;



public class PantallaBotones : MonoBehaviour
{
    [HideInInspector]
    public ControladorMenuConBotones m_Controlador;
    public BotonBase botonInicial;
    public BotonBase botonBajadaDeBarraSuperior;
    BotonBase botonAnterior;

    public PantallaBotones pantallaActualAlHacerDisable;

    public bool prevButtonAlBajarDeBarraSuperior;

    private void OnEnable()
    {
        if(Config.plataforma == GameManager.PlataformaJuego.Ios && !Progreso.PlayerProgreso.instance.mandoConectado)
        {
            this.enabled = false;
            return;
        }

        if(Config.inputMenu != Config.InputEnMenu.Teclas)
        {
            this.enabled = false;
            return;
        }

        if (!m_Controlador)
        {
            m_Controlador = transform.root.GetComponent<ControladorMenuConBotones>();
        }

        botonAnterior = m_Controlador.GetBotonActual();

        if(botonInicial)
        { 
            m_Controlador.SetBotonActivo(botonInicial, true);
        }

        m_Controlador.pantallaActual = this;
    }

    private void OnDisable()
    {
        // With no screen to hand control back to, nothing is restored.
        if(!pantallaActualAlHacerDisable)
        {
            return;
        }

        if (!m_Controlador)
        {
            m_Controlador = transform.root.GetComponent<ControladorMenuConBotones>();
        }

        if(botonAnterior)
        {
            m_Controlador.SetBotonActivo(botonAnterior, true);
        }

        m_Controlador.pantallaActual = pantallaActualAlHacerDisable;
    }
}
