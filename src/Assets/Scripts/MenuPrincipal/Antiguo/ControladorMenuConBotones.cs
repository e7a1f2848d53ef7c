/*
 * Moves keyboard or gamepad focus between menu buttons. Each frame, when input mode is keys and no
 * menu animation runs, Update reads the UI stick through GetInputs with a repeat delay, turning it
 * into one pending direction or an accept or back press. The pending direction then invokes the
 * focused button's own action for that direction. SiguienteBoton and the top-bar and bottom-bar
 * methods are public entry points that move focus, mostly through SetBotonActivo, which also
 * records the previous button. A watchdog refocuses a starting button of the visible screen when
 * the focused one stays inactive too long.
 */
using UnityEngine;

public class ControladorMenuConBotones : MonoBehaviour
{

    /// <summary>
    /// Pending move set by GetInputs and consumed once in Update, which resets it to ninguna after
    /// invoking the matching button action.
    /// </summary>
    public Direcciones direccionMovimiento;
    [SerializeField]
    BotonBase botonActual;
    [SerializeField]
    BotonBase botonAnterior;

    public PantallaBotones PantallaActual;
    public PantallaBotones PantallaAnterior;

    public PantallaBotones pantallaActual
    {
        get
        {
            return PantallaActual;
        }
        set
        {
            // The old current screen always ends up in PantallaAnterior, so setting the same
            // screen twice leaves current and previous equal; writing the public fields directly
            // skips this history.
            if (PantallaAnterior != pantallaActual)
                PantallaAnterior = pantallaActual;

            PantallaActual = value;
        }
    }
    public PantallaBotones pantallaAnterior
    {
        get
        {
            return PantallaAnterior;
        }
        set
        {
            PantallaAnterior = value;
        }
    }


    /// <summary>
    /// Button that was focused before the last SetBotonActivo call; BajarBarraSuperior returns to
    /// it.
    /// </summary>
    public BotonBase prevBoton;
    [Space(5f)]
    [SerializeField]
    BotonBase[] botonesBarraSuperior;
	[SerializeField]
    BotonBase[] botonesBarraInferior;
	[SerializeField]
	int indexUltimoBotonArriba;
	[SerializeField]
	ControladorBarraSuperior controladorBarraSuperior;

    ControladorMenu m_ControladorMenu;


    /// <summary>
    /// Consecutive frames in which the focused button has been inactive in the hierarchy; Update
    /// resets it whenever the button is active or null.
    /// </summary>
    int ticksSinFocus;

    /// <summary>
    /// While any of these six screens is current, the back input runs that screen's botonInicial
    /// action instead of the top bar's back action.
    /// </summary>
    public PantallaBotones pantallaPopUpCursores1;
    public PantallaBotones pantallaPopUpCursores2;
    public PantallaBotones pantallaPopUpCursores3;
    public PantallaBotones pantallaPopUpCursores4;
    public PantallaBotones pantallaPopUpCursores5;
    public PantallaBotones pantallaPopUpCursores6;

    /// <summary>
    /// Extra gate on the back input in GetInputs, settable from code but hidden in the inspector.
    /// </summary>
    [HideInInspector] public bool estaPermitidoVolverAtras = true;

    /// <summary>
    /// The int is cast to Direcciones, so 0 is arriba, 1 abajo, 2 derecha, 3 izquierda. When the
    /// current button has no neighbour that way, only an upward move does anything: it jumps to the
    /// top bar. Other dead ends keep focus where it is.
    /// </summary>
    public void SiguienteBoton(int direccionSiguienteBoton)
    {
        BotonBase botonSiguiente;
        botonSiguiente = botonActual.DameSiguienteBoton((Direcciones)direccionSiguienteBoton);
        if (botonSiguiente == null)
        {
            if (direccionSiguienteBoton == (int)Direcciones.arriba)
            {
                SubirBarraSuperior();
            }
        }
        else
        {
            // Swaps focus directly rather than through SetBotonActivo, so prevBoton is not updated
            // by this move.
            botonActual.SetFocus(false);
            botonActual = botonSiguiente;
            botonActual.SetFocus(true);

        }
    }

    public BotonBase GetBotonActual()
    {
        return botonActual;
    }

    public void SetBotonActual(BotonBase boton)
    {
        botonActual = boton;
    }

    public void SetIndexBotonArribaActual(int value)
    {
        indexUltimoBotonArriba = value;
    }

    public void SetBotonActivo(BotonBase botonNuevo, bool deInicio = false)
    {
        // Unity's overloaded bool test also treats a destroyed button as absent here.
        if (botonActual)
        {
            botonActual.SetFocus(false);
        }

        // Records whatever was focused, even null or the same button, so calling this with the
        // current button makes prevBoton point to itself.
        prevBoton = botonActual;
        botonActual = botonNuevo;

        if (botonActual != null)
        {
            // A null button is accepted and simply leaves nothing focused.
            botonActual.SetFocus(true, deInicio);
        }
    }

    public void SubirBarraSuperior()
	{
        // Picks the entry button by the bar's layout: index 4 when every button is shown, 0 for
        // close-only or money-and-close. OpcionesCerrar and Nada leave focus unchanged. The
        // indices assume the serialized array is ordered to match and holds at least five buttons.
        switch (controladorBarraSuperior.estadoBarraSuperior)
        {
            case ControladorBarraSuperior.EstadosBarraSuperior.TodosLosBotones:
                indexUltimoBotonArriba = 4;
                SetBotonActivo(botonesBarraSuperior[indexUltimoBotonArriba]);
                break;
            case ControladorBarraSuperior.EstadosBarraSuperior.OpcionesCerrar:
                break;
            case ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar:
                indexUltimoBotonArriba = 0;
                SetBotonActivo(botonesBarraSuperior[indexUltimoBotonArriba]);
                break;
            case ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar:
                indexUltimoBotonArriba = 0;
                SetBotonActivo(botonesBarraSuperior[indexUltimoBotonArriba]);
                break;
            case ControladorBarraSuperior.EstadosBarraSuperior.Nada:
                break;
            default:
                break;
        }
	}

	public void BajarABarraInfo()
    {
        // Focus goes to the bottom bar only if the tab at idexUltimaPestana is active; otherwise
        // nothing changes.
        if (botonesBarraInferior[idexUltimaPestana].gameObject.activeInHierarchy)
        {
            SetBotonActivo(botonesBarraInferior[idexUltimaPestana]);
        }
	}

    public int idexUltimaPestana = 0;
	/// <summary>
	/// With derecha false the index rises, capped at 4; with derecha true it falls, floored at 0.
	/// Example with every button shown: index 2 and derecha false gives 3. Nada, close-only, and
	/// money-and-close at index 1 block the rising move.
	/// </summary>
	public void MovmientoBarraSuperior(bool derecha)
	{
        if (!derecha)
        {
            if (controladorBarraSuperior.estadoBarraSuperior == ControladorBarraSuperior.EstadosBarraSuperior.Nada) //no hay nada que mover
            {
                return;
            }
            else if (controladorBarraSuperior.estadoBarraSuperior == ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar && indexUltimoBotonArriba == 1)//solo hay dinero y cerrar, no dejamos ir a dinero
            {
                return;
            }
            else if (controladorBarraSuperior.estadoBarraSuperior == ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar)//solo cerrar, no dejamos mover a otro boton
            {
                return;
            }

            // Under OpcionesCerrar the result is forced to 4 whatever the previous index was.
            indexUltimoBotonArriba = Mathf.Min(indexUltimoBotonArriba + 1, 4);
            if (controladorBarraSuperior.estadoBarraSuperior == ControladorBarraSuperior.EstadosBarraSuperior.OpcionesCerrar)
            {
                indexUltimoBotonArriba = 0;
                if (indexUltimoBotonArriba == 0)
                    indexUltimoBotonArriba = 4;
                if (indexUltimoBotonArriba == 4)
                    indexUltimoBotonArriba = 4;
            }
        }
        else
        {
            indexUltimoBotonArriba = Mathf.Max(indexUltimoBotonArriba - 1, 0);
            // An inactive button at the new index sends focus to index 1; e.g. index 1 moving with
            // derecha true gives 0, and an inactive button 0 bounces it back to 1.
            if (!botonesBarraSuperior[indexUltimoBotonArriba].gameObject.activeSelf)
            {
                indexUltimoBotonArriba = 1;
            }


            // Under OpcionesCerrar the falling move always lands on index 0.
            if (controladorBarraSuperior.estadoBarraSuperior == ControladorBarraSuperior.EstadosBarraSuperior.OpcionesCerrar)
            {
                indexUltimoBotonArriba = 0;
                if (indexUltimoBotonArriba == 0)
                    indexUltimoBotonArriba = 0;
                if (indexUltimoBotonArriba == 4)
                    indexUltimoBotonArriba = 0;
            }
        }

        SetBotonActivo(botonesBarraSuperior[indexUltimoBotonArriba]);
	}

	public void BajarBarraSuperior()
    {
        // Returns to prevBoton when the screen asks for it or offers no entry button at all.
        // Because each bar move through SetBotonActivo overwrites prevBoton, after sideways moves
        // in the bar it holds a bar button.
        if (pantallaActual.prevButtonAlBajarDeBarraSuperior ||
            (pantallaActual.botonBajadaDeBarraSuperior == null &&
            pantallaActual.botonInicial == null))
        {
            if (prevBoton == null)
            {
                return;
            }
            else
            {
                SetBotonActivo(prevBoton);
            }
        }
        else
        {
            BotonBase tBotonPorDondeBajar;
            // Prefers the screen's dedicated descent button if it exists and is active in the
            // hierarchy, else falls back to botonInicial; a null fallback leaves focus unchanged.
            if (pantallaActual.botonBajadaDeBarraSuperior != null && pantallaActual.botonBajadaDeBarraSuperior.gameObject.activeInHierarchy)
                tBotonPorDondeBajar = pantallaActual.botonBajadaDeBarraSuperior;
            else
                tBotonPorDondeBajar = pantallaActual.botonInicial;

            if (tBotonPorDondeBajar)
            {
                SetBotonActivo(tBotonPorDondeBajar);
            }
        }
    }

    void Start()
    {
        if(Config.plataforma == GameManager.PlataformaJuego.PS4)
        {
            // On PS4 the top-bar index starts at 1 instead of the serialized value.
            indexUltimoBotonArriba = 1;

        }

        // Update, GetInputs and BuscarBotonPerdido read this component, so it must sit on the same
        // GameObject.
        m_ControladorMenu = GetComponent<ControladorMenu>();

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            // Requires botonActual to be assigned in the inspector; the later SetBotonActivo call
            // refocuses the same button and makes prevBoton point to it.
            botonActual.SetFocus(true, true);
            SetBotonActivo(botonActual, true);
        }
    }

    /// <summary>
    /// Unscaled seconds since the last accepted input; it keeps running while Time.timeScale is 0.
    /// </summary>
    float tiempo = 0;
    /// <summary>
    /// Delay before stick or button input is read again: 0.3 s normally.
    /// </summary>
    float tiempoespera = 0.3f;
    /// <summary>
    /// True after a stick move was accepted, until the stick falls back into the dead zone.
    /// </summary>
    bool movimientoContinuo = false;

    void Update () 
	{
        // While the menu animates, no input is read and no direction is applied.
        if (ManagerMenu.instance.haciendoAnimacion)
            return;

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            GetInputs();
        }
        else
        {
            return;
        }


        // Only one direction per frame reaches the button, through the action it exposes for that
        // direction; a null button or action makes it a no-op.
        switch (direccionMovimiento) {
		case Direcciones.arriba:
			if(botonActual != null && botonActual.accionBotonArriba != null)
			{
				botonActual.accionBotonArriba.Invoke();
			}
			break;
		case Direcciones.abajo:
			if(botonActual != null && botonActual.accionBotonAbajo != null)
			{
				botonActual.accionBotonAbajo.Invoke();
			}
			break;
		case Direcciones.derecha:
			if(botonActual != null && botonActual.accionBotonDerecha != null)
			{
				botonActual.accionBotonDerecha.Invoke();
			}
			break;
		case Direcciones.izquierda:
			if(botonActual != null && botonActual.accionBotonIzquierda != null)
			{
				botonActual.accionBotonIzquierda.Invoke();
			}
			break;
		}
		direccionMovimiento = Direcciones.ninguna;

        if(botonActual != null)
        {
            if (botonActual.gameObject.activeInHierarchy == false)
            {
                ticksSinFocus++;
                // After 500 consecutive frames on an inactive button, focus is searched again and
                // the error is logged with the button's name.
                if (ticksSinFocus >= 500)
                {
                    ticksSinFocus = 0;
                    BuscarBotonPerdido();
                    Debug.LogError("Boton sin focus " + botonActual.name);
                }
            }
            else
            {
                ticksSinFocus = 0;
            }
        }
        else
        {
            ticksSinFocus = 0;
        }
    }

    private void BuscarBotonPerdido()
    {
        // No search while the pop-up message is shown, so focus can stay on a pop-up button.
        if(!m_ControladorMenu.mensajePopUp.gameObject.activeInHierarchy)
        {
            BotonBase tBotonCochecillo = null;
            PantallaBotones tPantalla = null;

            switch (m_ControladorMenu.estadoActualMenu)
            {
                case ControladorMenu.EstadosMenu.MenuPrincipal:
                case ControladorMenu.EstadosMenu.Opciones:
                case ControladorMenu.EstadosMenu.MisionesRewards:
                case ControladorMenu.EstadosMenu.Taller:
                    // For these states the menu screen object indexed by the state's enum value is
                    // itself the button screen, so the pantallasMenu order must follow
                    // EstadosMenu.
                    tPantalla = m_ControladorMenu.pantallasMenu[(int)m_ControladorMenu.estadoActualMenu].GetComponent<PantallaBotones>();
                    break;
                case ControladorMenu.EstadosMenu.InfoJugador:
                case ControladorMenu.EstadosMenu.ModoOffline:
                case ControladorMenu.EstadosMenu.ModoOnline:
                case ControladorMenu.EstadosMenu.CarreraRapida:
                    // For these states the first active PantallaBotones found under the state's
                    // screen, including the screen itself, is taken. States not listed leave
                    // tPantalla null and nothing changes.
                    PantallaBotones[] t_pantallasHijas = m_ControladorMenu.pantallasMenu[(int)m_ControladorMenu.estadoActualMenu].transform.GetComponentsInChildren<PantallaBotones>();
                    for (int i = 0; i < t_pantallasHijas.Length; i++)
                    {
                        if(t_pantallasHijas[i].gameObject.activeInHierarchy)
                        {
                            tPantalla = t_pantallasHijas[i].GetComponent<PantallaBotones>();
                            break;
                        }
                    }
                    break;
            }
            if (tPantalla)
            {
                if (tPantalla.botonInicial != null)
                {
                    tBotonCochecillo = tPantalla.botonInicial;
                }
                else
                {
                    // Falls back to the descent button, which may also be null and then clears
                    // focus.
                    tBotonCochecillo = tPantalla.botonBajadaDeBarraSuperior;
                }
            }
            if (tPantalla)
            {
                pantallaActual = tPantalla;
                // Both current and previous end up as the found screen, because the setter first
                // copies the old current and this line then overwrites it.
                pantallaAnterior = pantallaActual;
                SetBotonActivo(tBotonCochecillo);
            }
        }
    }

    private void  GetInputs()
    {
        // The stick counts as released only when both axes are inside ±0.7. On that frame the
        // delay drops to 0.05 s, so accept or back can register sooner; every other frame uses 0.3
        // s.
        if (movimientoContinuo)
        {
            if (AccionesJugador.instance.movimientoEnUI.x < 0.7f && AccionesJugador.instance.movimientoEnUI.x > -0.7f && AccionesJugador.instance.movimientoEnUI.y < 0.7f && AccionesJugador.instance.movimientoEnUI.y > -0.7f)
            {
                movimientoContinuo = false;
                tiempoespera = 0.05f;
            }
            else
            {
                tiempoespera = 0.3f;
            }
        }
        else
            tiempoespera = 0.3f;

        // All input, including accept and back, is read only once the delay has passed. Example:
        // holding right moves once, resets tiempo, and moves again after another 0.3 s.
        if (tiempo > tiempoespera)
        {
            // Horizontal wins over vertical, and right over left, when several axes pass 0.7 at
            // once.
            if (AccionesJugador.instance.movimientoEnUI.x > 0.7f)
            {
                direccionMovimiento = Direcciones.derecha;
                movimientoContinuo = true;
                tiempo = 0;
            }
            else if (AccionesJugador.instance.movimientoEnUI.x < -0.7f)
            {
                direccionMovimiento = Direcciones.izquierda;
                movimientoContinuo = true;
                tiempo = 0;
            }
            else if (AccionesJugador.instance.movimientoEnUI.y > 0.7f)
            {
                direccionMovimiento = Direcciones.arriba;
                movimientoContinuo = true;
                tiempo = 0;
            }
            else if (AccionesJugador.instance.movimientoEnUI.y < -0.7f)
            {
                direccionMovimiento = Direcciones.abajo;
                movimientoContinuo = true;
                tiempo = 0;
            }
            else
            {
                direccionMovimiento = Direcciones.ninguna;
            }

            // Accept also resets the delay, so a held accept repeats every 0.3 s.
            if (AccionesJugador.instance.aceptar && botonActual && !m_ControladorMenu.bloquearBotones)
            {
                botonActual.EjecutarAccion();
                tiempo = 0;
            }
            // Back is ignored on a frame where accept is also pressed.
            if (!AccionesJugador.instance.aceptar && AccionesJugador.instance.atras && botonActual && estaPermitidoVolverAtras && !m_ControladorMenu.bloquearBotones)
            {
                // The top-bar back action needs a non-pop-up screen, an unlocked button and the
                // loading camera waiting; otherwise the current screen's botonInicial action runs
                // instead.
                if (pantallaActual != pantallaPopUpCursores1 && pantallaActual != pantallaPopUpCursores2 && pantallaActual != pantallaPopUpCursores3 && pantallaActual != pantallaPopUpCursores4 && pantallaActual != pantallaPopUpCursores5 && pantallaActual != pantallaPopUpCursores6 && !botonActual.bloqueado && LoadingCamera.instance.estadoActual == LoadingCamera.EstadosCamaraLoading.Esperando)
                {
                    controladorBarraSuperior.AccionBotonAtras();
                }
                else
                {
                    pantallaActual.botonInicial.EjecutarAccion();
                }

                tiempo = 0;
            }
        }
        // Added after the checks, so this frame's delta counts only from the next frame on.
        tiempo += Time.unscaledDeltaTime;
    }



    /// <summary>
    /// The declared order gives the int values SiguienteBoton receives; ninguna means no pending
    /// move.
    /// </summary>
    public enum Direcciones
    {
        arriba, abajo, derecha, izquierda, ninguna
    }
}
