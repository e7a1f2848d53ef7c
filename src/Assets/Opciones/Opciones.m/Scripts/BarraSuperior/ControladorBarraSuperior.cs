using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Event = UnityEngine.Event;

/// <summary>
/// Top bar shown over the menu screens. Which buttons are visible depends on estadoBarraSuperior.
/// Texts come from m_ControladorMenu.infoParaMenu and Progreso.PlayerProgreso.instance.
/// </summary>
public class ControladorBarraSuperior : ControladorPantallaMenuBase
{
    #region Variables
    private ControladorMenu m_ControladorMenu; //Referencia al controlador principal del menú

    public GameObject btn_Cerrar; //Boton para cerrar la barra superior
    private GameObject btn_Dinero; //Boton de la barra que muestra la cantidad de dinero actual
    private GameObject btn_Misiones; //Boton de la barra que muestra información en relación con las misiones
    private GameObject btn_Rango; //Boton de la barra que muestra la información en relación con el rango actual
    public GameObject btn_Opciones; //Boton para ir al apartado de opciones

    private TextMeshProUGUI txt_Dinero; //Texto que muestra la información sobre el dinero actual
    private TextMeshProUGUI txt_Experiencia; //Texto que muestra la información sobre la experiencia
    private Image fillBarraExperiencia; //Barra de la experiencia
    private Image imagenCheckMisionFacil; //Icono para mostrar si está completa la misión fácil
    private Image imagenCheckMisionDificl; //Icono para mostrar si está completa la misión difícil
    private TextMeshProUGUI txt_Rango_Rango; //Texto en el que se muestra el número de rango actual
    private TextMeshProUGUI txt_Rango_Nombre; //Texto en el que se muestra el nombre del jugador
    private TextMeshProUGUI txt_Rango_XP; //Texto con la experiencia del rango
    private Image barraXPRango; //Barra de experiencia para llegar al siguiente rango
    private Image iconoRango; //Icono del rango actual

    public EstadosBarraSuperior estadoBarraSuperior; //Estado actual de la barra superior
    [HideInInspector]
    public UnityEngine.Events.UnityEvent accionBotonCerrar; //Variable para guardar las acciones que se ejecutarán al pulsar sobre el boton de cerrar
    private Sprite spriteCheckOn; //Sprite para los iconos de las misiones cuando están completadas
    private Sprite spriteCheckOff; //Sprite para los iconos de las misiones cuando NO están completadas

    public enum EstadosBarraSuperior
    {
        TodosLosBotones, DineroCerrar, SoloBotonCerrar, OpcionesCerrar, Nada
    }
    #endregion

    #region Metodos
    //Método que inicializa la pantalla
    public override void Inicializar()
    {
        // A new event is created on every Inicializar, so close actions registered before this
        // call are lost.
        accionBotonCerrar = new UnityEngine.Events.UnityEvent();

        // Requires a ControladorMenu on the direct parent. All the lookups below must finish
        // before SetEstadoBarraSuperior, which touches every button and text.
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();

        btn_Cerrar = transform.Find("BarraSuperior/Btn_Cerrar").gameObject;

        btn_Dinero = transform.Find("BarraSuperior/Btn_Dinero").gameObject;
        txt_Dinero = btn_Dinero.transform.Find("Txt_Dinero").GetComponent<TextMeshProUGUI>();
        txt_Dinero.text = m_ControladorMenu.infoParaMenu.dineroActual.ToString() + "$";
        // The money text is repainted from the coin change event, not every frame.
        Progreso.PlayerProgreso.instance.onCambioDeMonedas.AddListener(ActualizarDinero);

        btn_Misiones = transform.Find("BarraSuperior/Btn_Misiones").gameObject;
        txt_Experiencia = btn_Misiones.transform.Find("BarraExperiencia/Txt_Experiencia").GetComponent<TextMeshProUGUI>();
        fillBarraExperiencia = btn_Misiones.transform.Find("BarraExperiencia/FillBarra").GetComponent<Image>();
        imagenCheckMisionFacil = btn_Misiones.transform.Find("CartasMaquina/Cromo1Bloqueo").GetComponent<Image>();
        imagenCheckMisionDificl = btn_Misiones.transform.Find("CartasMaquina/Cromo2Bloqueo").GetComponent<Image>();
        // The on and off sprites are read from the two icons as placed in the scene. The first
        // icon must start with the completed sprite and the second with the pending one. They are
        // read before ActualizarEstadoInfoMisiones overwrites them.
        spriteCheckOn = imagenCheckMisionFacil.sprite;
        spriteCheckOff = imagenCheckMisionDificl.sprite;

        btn_Rango = transform.Find("BarraSuperior/Btn_Rango").gameObject;
        btn_Opciones = transform.Find("BarraSuperior/Btn_Opciones").gameObject;
        txt_Rango_Rango = transform.Find("BarraSuperior/Btn_Rango/Txt_Rango_rango").GetComponent<TextMeshProUGUI>();
        txt_Rango_Nombre = transform.Find("BarraSuperior/Btn_Rango/Txt_Rango_nombre").GetComponent<TextMeshProUGUI>();
        txt_Rango_XP = transform.Find("BarraSuperior/Btn_Rango/BarraExperiencia/Txt_Experiencia").GetComponent<TextMeshProUGUI>();
        barraXPRango = transform.Find("BarraSuperior/Btn_Rango/BarraExperiencia/FillBarra").GetComponent<Image>();
        iconoRango = transform.Find("BarraSuperior/Btn_Rango/FondoRango").GetComponent<Image>();
        // The ArcadeVR build only ever starts with options and close.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            SetEstadoBarraSuperior(EstadosBarraSuperior.OpcionesCerrar);
        }
        else
        {
            SetEstadoBarraSuperior(EstadosBarraSuperior.TodosLosBotones);
        }

        // When the game runs with VR, the canvas keeps a constant pixel size instead of the scaler
        // mode set on the component.
        if (!Config.juegoSinVR)
            GetComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
    }

    public override void AbrirPantalla()
    {

    }

    public override void CerrarPantalla()
    {

    }

    #region Metodos de los estados de la barra
    //Método que establece que botones se muestran y cuales no, en la barra superior
    public void SetEstadoBarraSuperior(EstadosBarraSuperior estadoDestino)
    {
        // The state is stored before both refresh methods run, and they run on every state change,
        // even Nada.
        estadoBarraSuperior = estadoDestino;

        ActualizarEstadoInfoMisiones();
        AcualizarEstadoBotonRango();

        switch (estadoDestino)
        {
            case EstadosBarraSuperior.SoloBotonCerrar:
                btn_Cerrar.SetActive(true);
                btn_Dinero.SetActive(false);
                btn_Misiones.SetActive(false);
                btn_Rango.SetActive(false);
                btn_Opciones.SetActive(false);
                break;
            case EstadosBarraSuperior.DineroCerrar:
                btn_Cerrar.SetActive(true);
                btn_Dinero.SetActive(true);
                btn_Misiones.SetActive(false);
                btn_Rango.SetActive(false);
                btn_Opciones.SetActive(false);
                break;
            case EstadosBarraSuperior.TodosLosBotones:
                btn_Cerrar.SetActive(true);
                btn_Dinero.SetActive(true);
                btn_Misiones.SetActive(true);
                btn_Rango.SetActive(true);
                btn_Opciones.SetActive(true);
                break;
            case EstadosBarraSuperior.OpcionesCerrar:
                btn_Cerrar.SetActive(true);
                btn_Dinero.SetActive(false);
                btn_Misiones.SetActive(false);
                btn_Rango.SetActive(false);
                btn_Opciones.SetActive(true);
                break;
            // Nada also hides the close button, so AccionBotonAtras cannot be reached from the
            // bar.
            case EstadosBarraSuperior.Nada:
                btn_Cerrar.SetActive(false);
                btn_Dinero.SetActive(false);
                btn_Misiones.SetActive(false);
                btn_Rango.SetActive(false);
                btn_Opciones.SetActive(false);
                break;
            default:
                break;
        }
    }

    //Método que añade un nuevo evento al botón de cerrar la barra superior
    public void SetAccionBotonCerrar(UnityEngine.Events.UnityAction action)
    {
        // Only one close action at a time: each call replaces the previous one.
        accionBotonCerrar.RemoveAllListeners();
        accionBotonCerrar.AddListener(action);
    }

    //Evento asociado al onclick del botón de opciones
    public void AccionBotonOpciones()
    {
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.Opciones);  
    }

    //Evento asociado al onclick del botón de información del jugador
    public void AccionBotonInfoPlayer()
    {
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.InfoJugador);
    }

    //Evento asociado al onclick del botón de misiones y recompensas
    public void AccionBotonMisionesRewards()
    {
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MisionesRewards);
    }


    //Evento asociado al onclick del botón de dinero
    public void AccionBotonDinero()
    {

    }

    //Evento asociado al onclick del botón que cierra la barra superior
    public void AccionBotonAtras()
    {
        // While the menu blocks buttons, a close press is dropped, not queued.
        if(!m_ControladorMenu.bloquearBotones)
        {
            accionBotonCerrar.Invoke();
        }
    }

    //Método para actualizar el dinero que se imprime por pantalla
    void ActualizarDinero()
    {
        txt_Dinero.text = m_ControladorMenu.infoParaMenu.dineroActual.ToString() + "$";
    }

    //Método para actualizar el estado de información de las misiones
    void ActualizarEstadoInfoMisiones()
    {
        // In Demo builds from rank 3 upward, the box shows "DEMO", an empty bar and both missions
        // checked, whatever the real progress.
        if (m_ControladorMenu.infoParaMenu.rangoActual >= 3 && Config.monetizacion == Config.Monetizacion.Demo)
        {
            txt_Experiencia.text = "DEMO";
            fillBarraExperiencia.fillAmount = 0;
            imagenCheckMisionFacil.sprite = spriteCheckOn;
            imagenCheckMisionDificl.sprite = spriteCheckOn;
        }
        else
        {
            txt_Experiencia.text = m_ControladorMenu.infoParaMenu.experienciaActual + "/" + m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel + "XP";
            // The float casts avoid integer division: 30 of 120 gives 0.25 instead of 0. If
            // experienciaParaSiguienteNivel is 0 the result is Infinity or NaN, not an exception.
            fillBarraExperiencia.fillAmount = (float)m_ControladorMenu.infoParaMenu.experienciaActual / (float)m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
            // Any state other than the enum's default (zero) value counts as completed.
            imagenCheckMisionFacil.sprite = m_ControladorMenu.infoParaMenu.estadoMisionFacil != default(Progreso.MisionActual.EstadoMision) ? spriteCheckOn : spriteCheckOff;
            imagenCheckMisionDificl.sprite = m_ControladorMenu.infoParaMenu.estadoMisionDificil != default(Progreso.MisionActual.EstadoMision) ? spriteCheckOn : spriteCheckOff;
        }
    }

    //Método para actualizar el estado del botón de rango
    public void AcualizarEstadoBotonRango()
    {
        txt_Rango_Nombre.text = Progreso.PlayerProgreso.instance.GetNombreDelJugador();

        int rango = Progreso.PlayerProgreso.instance.GetRango();

        // Icon by rank: 0-99 uses imagenesRangos[0], 100-199 uses [1], 200 and up uses [2]. The
        // array needs at least three sprites.
        if(rango >= 200)
        {
            iconoRango.sprite = m_ControladorMenu.imagenesRangos[2];
        }
        else if(rango >= 100)
        {
            iconoRango.sprite = m_ControladorMenu.imagenesRangos[1];
        }
        else
        {
            iconoRango.sprite = m_ControladorMenu.imagenesRangos[0];
        }

        string textoRango = "";

        int prestigio = 0;
        // For ranks of three digits, the first digit becomes prestigio and its hundreds are
        // removed. For example, 157 gives prestigio 1 and shows "57", and 205 shows "05".
        if (rango.ToString().Length > 2)
        {
            int.TryParse(rango.ToString().Substring(0, 1), out prestigio); 
            rango = rango - (prestigio * 100);
        }
        // Pads to two digits, so 7 shows as "07".
        if (rango < 10)
        {
            textoRango = textoRango + "0";
        }
        textoRango = textoRango + rango;

        txt_Rango_Rango.text = textoRango;

        // The text shows the raw rank XP, not the offset used for the bar.
        txt_Rango_XP.text = Progreso.PlayerProgreso.instance.GetExperienciaRango().ToString();

        float xpMinimaDelRango = Progreso.PlayerProgreso.instance.GetExperienciaMinimaDelRango();
        float xpMaximaParaSiguienteRango = Progreso.PlayerProgreso.instance.GetExperienciaMaximaParaSiguienteRango();
        float xpObtenidaEnRango = Progreso.PlayerProgreso.instance.GetExperienciaRango();

        // The bar shows progress within the current rank. With min 1000, max 1500 and current 1200
        // the fill is 200/500 = 0.4. If max equals min the division gives NaN or Infinity.
        xpObtenidaEnRango -= xpMinimaDelRango;
        xpMaximaParaSiguienteRango -= xpMinimaDelRango;

        barraXPRango.fillAmount = xpObtenidaEnRango / xpMaximaParaSiguienteRango;
    }
    #endregion
    #endregion
}
