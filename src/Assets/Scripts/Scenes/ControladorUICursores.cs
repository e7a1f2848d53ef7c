/*
 * Drives head-only menu navigation: it acts only when Config.tipoControl is soloCabeza, reading
 * AccionesJugador.instance each frame to move focus between linked BotonUICursores buttons or to
 * click the focused one. Update turns stick input above 0.5 on an axis into moves to the matching
 * siguienteBoton neighbour, with special handling for page-edge flags, arrow buttons, the top bar
 * and the workshop screen. Every real focus move goes through CambiarBotonActual, which stores the
 * new botonAcual and starts a cooldown that Update clears later. Clicks run through a coroutine
 * that blocks repeat clicks and, for non-selector buttons, blocks navigation for a while.
 */
using UnityEngine;
using System.Collections;

public class ControladorUICursores : MonoBehaviour
{
    //los valores de direccion tienen que ser de valor igual a su posicion en la lista de botones
    public enum Direcciones { arriba, abajo, derecha, izquierda, ninguna };

    //variables botones
    public BotonUICursores botonAcual;
    /// <summary>
    /// Time.time of the last focus move or arrow click; Update compares it with
    /// cooldownCambiarDeBoton to re-enable movement.
    /// </summary>
    float ultimaVezQueCambie;
    /// <summary>
    /// True while CorotinaClickBoton runs, so accept presses during a click are ignored by
    /// ClickBotonActual.
    /// </summary>
    bool botonApretado;
    /// <summary>
    /// Top-bar button focused when going up with no upper neighbour; it becomes the last top-bar
    /// button on leaving down, botonMisiones when leaving ProgresoOfflineButton, and botonX after
    /// every click.
    /// </summary>
    [SerializeField]
    BotonUICursores botonBarraSuperior;
    /// <summary>
    /// Value botonBarraSuperior is reset to on each click, so after a click the next trip up lands
    /// here.
    /// </summary>
    public BotonUICursores botonX;
    /// <summary>
    /// Remembered on entering the top bar so pressing down returns to it; cleared to null on
    /// leaving.
    /// </summary>
    public BotonUICursores botonAntesDeSubirABarraSuperior;

    //para cambiar de boton
    float cooldownCambiarDeBoton = 0.4f;
    /// <summary>
    /// While false, Update skips all direction handling and only runs the cooldown check.
    /// </summary>
    public bool puedoCambiar = true;

    //si estoy en la barra superior no cambio offset
    public bool enBarraSuperior;
    //bool para el truco de cabeza
    public bool laserEstaDetectandoBoton;
    /// <summary>
    /// Makes the laser unfocus and refocus run once per change instead of every frame;
    /// CambiarBotonActual also sets it, so the next laser-free frame calls AnimacionFocus(false,
    /// false) on the new button.
    /// </summary>
    bool heHechoUnfocus = false;

    /// <summary>
    /// Blocks navigation and laser handling but not accept, which is checked first.
    /// </summary>
    [HideInInspector]
    public bool noActualizar = false;

    //importante abajo
    public JugadorEscogerCoche jugEscoger;
    /// <summary>
    /// While this workshop screen is active, each direction branch ends by letting jugEscoger move
    /// and jumping to botonComprar when the current button is an arrow button, otherwise stopping
    /// jugEscoger from moving.
    /// </summary>
    public ManagerNuevaPantallaTaller pantallaTaller;
    public BotonUICursores botonComprar;

    public UIManager managerUi;
    /// <summary>
    /// Stops accept from clicking in Update.
    /// </summary>
    [HideInInspector]
    public bool noAceptar = false;

    /// <summary>
    /// Top-bar target used instead of botonBarraSuperior when going up from the button named
    /// ProgresoOfflineButton.
    /// </summary>
    public BotonUICursores botonMisiones;

    void Start()
    {
        // Other control modes leave the starting button alone, and Update returns at once for
        // them.
        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            botonAcual.Cambiarfoco(false);
        }
    }

    /// <summary>
    /// Waits one frame, then checks the current button by its name and moves focus off it if it is
    /// hidden or locked. Locked or hidden difficulty buttons move up and restart the check, so it
    /// walks upward until a usable button is found; for example DificultadProfesional with
    /// bloqueoProfesional active goes to siguienteBotonArriba, and next frame that button is
    /// tested.
    /// </summary>
    IEnumerator ComprobarSiEstaActivadoElBotonDificultad()
    {
        // One frame delay so activation changes made by the click or arrow are visible before
        // testing activeInHierarchy.
        yield return null;
        if ((botonAcual.name == "BotonComprarCircuito" || botonAcual.name == "DificultadNormal") && !botonAcual.gameObject.activeInHierarchy)
        {
            // The BotonUICursores on bloqueoDificil is the fallback target here;
            // Direcciones.ninguna makes CambiarBotonActual focus it directly, without skipping
            // over inactive buttons.
            CambiarBotonActual(botonAcual.bloqueoDificil.GetComponent<BotonUICursores>(), Direcciones.ninguna);
        }
        else if (botonAcual.name == "DificultadDificil" && (botonAcual.bloqueoDificil && botonAcual.bloqueoDificil.activeInHierarchy))
        {
            CambiarBotonActual(botonAcual.siguienteBotonArriba, Direcciones.ninguna);
            StartCoroutine(ComprobarSiEstaActivadoElBotonDificultad());
        }
        else if ((botonAcual.name == "DificultadDificil" && !botonAcual.gameObject.activeInHierarchy))
        {
            CambiarBotonActual(botonAcual.siguienteBotonArriba, Direcciones.ninguna);
            StartCoroutine(ComprobarSiEstaActivadoElBotonDificultad());
        }
        else if (botonAcual.name == "DificultadProfesional" && (botonAcual.bloqueoProfesional && botonAcual.bloqueoProfesional.activeInHierarchy))
        {
            CambiarBotonActual(botonAcual.siguienteBotonArriba, Direcciones.ninguna);
            StartCoroutine(ComprobarSiEstaActivadoElBotonDificultad());
        }
        else if ((botonAcual.name == "DificultadProfesional" && !botonAcual.gameObject.activeInHierarchy))
        {
            CambiarBotonActual(botonAcual.siguienteBotonArriba, Direcciones.ninguna);
            StartCoroutine(ComprobarSiEstaActivadoElBotonDificultad());
        }
        else if (botonAcual.name == "PosicionMundial" && !botonAcual.gameObject.activeInHierarchy)
        {
            CambiarBotonActual(botonAcual.bloqueoDificil.GetComponent<BotonUICursores>(), Direcciones.ninguna);
        }
    }

    /// <summary>
    /// Order matters: accept first, then noActualizar, then the laser, then the four directions,
    /// each of which can stop the frame early.
    /// </summary>
    void Update()
    {
        if (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            return;
        }

        //lo voy a poner bien aqui este comprueba que yo no este actualizando los botones
        if (AccionesJugador.instance.aceptar && !noAceptar)
        {
            // Returning here means accept and a direction in the same frame only click.
            ClickBotonActual();
            return;
        }

        if (noActualizar) return;

        //necesario para la camara que no cambio offset si el rayo me señala un boton
        if (laserEstaDetectandoBoton)
        {

            // While the laser points at a button, the cursor button is unfocused once and all
            // navigation is paused.
            if (!heHechoUnfocus)
            {
                botonAcual.m_animacion.AnimacionUnfocus();
            }

            heHechoUnfocus = true;
            return;
        }
        else
        {
            if (heHechoUnfocus)
            {
                // Laser left the buttons: restore focus on the current button once.
                botonAcual.m_animacion.AnimacionFocus(false, false);
                heHechoUnfocus = false;
            }
        }

        if (puedoCambiar)
        {
            //cambio de boton
            if (AccionesJugador.instance.movimientoEnUI.x > 0.5f)
            {
                //derecha

                if (botonAcual.soyBanderaDerecha)
                {
                    // Flags at a page edge hand the move to the ManagerPantallaRango three parents
                    // up, which changes page; focus is not moved here.
                    botonAcual.transform.parent.parent.parent.GetComponent<ManagerPantallaRango>().CambiarABanderaSiguientePagina(botonAcual.siguienteBotonDerecha, true);
                }
                else
                {
                    // A neighbour counts only if set and active; otherwise an arrow button takes
                    // the input as a click.
                    if (botonAcual.siguienteBotonDerecha && botonAcual.siguienteBotonDerecha.gameObject.activeInHierarchy)
                    {
                        CambiarBotonActual(botonAcual.siguienteBotonDerecha, Direcciones.derecha);

                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                    }
                    else if (botonAcual.botonFlechas)
                    {
                        // This path may not call CambiarBotonActual, so it starts the cooldown
                        // itself.
                        ultimaVezQueCambie = Time.time;
                        puedoCambiar = false;
                        // In the workshop focus moves onto botonFlechasUI first, so the following
                        // click goes to that arrow button; elsewhere the arrow is recoloured (true
                        // for right) and the difficulty check runs next frame.
                        if (botonAcual.noSoyFlecha)
                        {
                            if (!managerUi.pantallaTaller.gameObject.activeInHierarchy)
                            {
                                botonAcual.botonFlechasUI.GetComponent<DummyAnimacionBoton>().FlechaColor(true);
                                StartCoroutine(ComprobarSiEstaActivadoElBotonDificultad());
                            }
                            else
                            {
                                CambiarBotonActual(botonAcual.botonFlechasUI, Direcciones.arriba);
                            }
                        }
                        botonAcual.ClickEnBotonDerecha();
                    }

                    // Runs after any move above, so it tests the new current button.
                    if (pantallaTaller && pantallaTaller.gameObject.activeInHierarchy)
                    {
                        if (botonAcual.botonFlechas)
                        {
                            jugEscoger.PuedoMoverme();
                            CambiarBotonActual(botonComprar, Direcciones.ninguna); //cambio botoncomprar
                        }
                        else
                        {
                            jugEscoger.NoPuedoMoverme();
                        }
                    }
                }
            }
            
            // Mirrors the right branch; differences are false for the arrow colour and the derecha
            // argument.
            if (AccionesJugador.instance.movimientoEnUI.x < -0.5f)
            {
                //izquierda

                if (botonAcual.soyBanderaIzquierda)
                {
                    botonAcual.transform.parent.parent.parent.GetComponent<ManagerPantallaRango>().CambiarABanderaSiguientePagina(botonAcual.siguienteBotonIzquierda, false);
                }
                else
                {
                    if (botonAcual.siguienteBotonIzquierda && botonAcual.siguienteBotonIzquierda.gameObject.activeInHierarchy)
                    {
                        CambiarBotonActual(botonAcual.siguienteBotonIzquierda, Direcciones.izquierda);

                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                    }
                    else if (botonAcual.botonFlechas)
                    {
                        ultimaVezQueCambie = Time.time;
                        puedoCambiar = false;
                        if (botonAcual.noSoyFlecha)
                        {
                            if (!managerUi.pantallaTaller.gameObject.activeInHierarchy)
                            {
                                botonAcual.botonFlechasUI.GetComponent<DummyAnimacionBoton>().FlechaColor(false);
                                StartCoroutine(ComprobarSiEstaActivadoElBotonDificultad());
                            }
                            else
                            {
                                // derecha false is passed on to Cambiarfoco and FlechaColor for
                                // the arrow.
                                CambiarBotonActual(botonAcual.botonFlechasUI, Direcciones.ninguna, false);
                            }
                        }
                        botonAcual.ClickEnBotonIzquierda();
                    }

                    if (pantallaTaller && pantallaTaller.gameObject.activeInHierarchy)
                    {
                        if (botonAcual.botonFlechas)
                        {
                            jugEscoger.PuedoMoverme();
                            CambiarBotonActual(botonComprar, Direcciones.ninguna, false); //cambio botoncomprar
                        }
                        else
                        {
                            jugEscoger.NoPuedoMoverme();
                        }
                    }
                }
            }

            if (AccionesJugador.instance.movimientoEnUI.y > 0.5f)
            {
                //arriba
                //si estoy en el taller, soy el coche y me muevo con los lados que no me bajen de posicion
                if (pantallaTaller && pantallaTaller.gameObject.activeInHierarchy && !managerUi.selectorCoche.platafomaArriba)
                {
                    // In the workshop with the platform down, up is ignored and the rest of the
                    // frame, including down, is skipped.
                    return;
                }

                //igual que antes soy los demas botones, no me tengo que mover diagonal
                if (botonAcual.siguienteBotonArriba)
                {
                    // Direcciones.arriba lets CambiarBotonActual skip hidden buttons upward and
                    // fall through to the top bar.
                    CambiarBotonActual(botonAcual.siguienteBotonArriba, Direcciones.arriba);
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                }
                else if (!enBarraSuperior && !botonAcual.botonNoMoney)
                {
                    enBarraSuperior = true;
                    botonAntesDeSubirABarraSuperior = botonAcual;
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                    if(botonAcual.name == "ProgresoOfflineButton")
                    {
                        botonBarraSuperior = botonMisiones;
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                    }
                    // Direcciones.ninguna focuses the top-bar button even if hidden.
                    CambiarBotonActual(botonBarraSuperior, Direcciones.ninguna);
                }

                if (pantallaTaller && pantallaTaller.gameObject.activeInHierarchy)
                {
                    if (botonAcual.botonFlechas)
                    {
                        jugEscoger.PuedoMoverme();
                        CambiarBotonActual(botonComprar, Direcciones.ninguna); //cambio botoncomprar
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                    }
                    else
                    {
                        jugEscoger.NoPuedoMoverme();
                    }
                }
            }

            if (AccionesJugador.instance.movimientoEnUI.y < -0.5f)
            {
                //abajo

                //si estoy en la barra superior vuelvo a mi boton donde estaba
                //let no puedo salirme de la barra superior si soy un boton no money (el boton que tiene el dinero xd)
                if (enBarraSuperior)
                {
                    //esto es el boton que tiene el dinero
                    if (botonAcual.botonNoMoney) return;

                    enBarraSuperior = false;
                    // Saved so the next trip up returns to the same top-bar button.
                    botonBarraSuperior = botonAcual;
                    CambiarBotonActual(botonAntesDeSubirABarraSuperior, Direcciones.ninguna);
                    botonAntesDeSubirABarraSuperior = null;
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                }
                else
                {
                    if (botonAcual.siguienteBotonAbajo)
                    {
                        CambiarBotonActual(botonAcual.siguienteBotonAbajo, Direcciones.abajo);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1.0f, 0.0f);
                    }
                }

                if (pantallaTaller && pantallaTaller.gameObject.activeInHierarchy)
                {
                    if (botonAcual.botonFlechas)
                    {
                        jugEscoger.PuedoMoverme();
                        // noUsarFlecha true keeps the arrow colour unchanged when dropping to
                        // botonComprar.
                        CambiarBotonActual(botonComprar, Direcciones.ninguna, true, true); //cambio botoncomprar
                    }
                    else
                    {
                        jugEscoger.NoPuedoMoverme();
                    }
                }
            }
        }
        else
        {
            // Movement resumes after 0.4 s or as soon as the stick is near centre; holding right
            // from a move at t=10.0 allows the next move on the first frame past 10.4, while
            // releasing allows one at once.
            if (Time.time - ultimaVezQueCambie > cooldownCambiarDeBoton || AccionesJugador.instance.movimientoEnUI.magnitude < 0.1f)
            {
                puedoCambiar = true;
            }
        }
    }

    /// <summary>
    /// Moves focus to botonSiguiente, which must not be null. A hidden target with a direction
    /// recurses along that direction to skip it, e.g. down to hidden B whose siguienteBotonAbajo C
    /// is active focuses C; if the chain ends, nothing changes except going up, which can enter the
    /// top bar.
    /// </summary>
    public void CambiarBotonActual(BotonUICursores botonSiguiente, Direcciones direccion = Direcciones.ninguna, bool derecha = true, bool noUsarFlecha = false)
    {
        if (botonSiguiente.GetComponent<DummyAnimacionBoton>())
        {
            botonSiguiente.GetComponent<DummyAnimacionBoton>().heReproducidoSonido = true;
        }

        //si el boton está desactivado cojo el boton debajoo del desactivado
        if (!botonSiguiente.gameObject.activeInHierarchy && direccion != Direcciones.ninguna)
        {

            if (direccion == Direcciones.abajo)
            {
                if (botonSiguiente.siguienteBotonAbajo)
                {
                    CambiarBotonActual(botonSiguiente.siguienteBotonAbajo, Direcciones.abajo);
                }
            }
            else if (direccion == Direcciones.arriba)
            {
                if (botonSiguiente.siguienteBotonArriba)
                {
                    CambiarBotonActual(botonSiguiente.siguienteBotonArriba, Direcciones.arriba);
                }
                else if (!enBarraSuperior && !botonAcual.botonNoMoney)
                {
                    enBarraSuperior = true;
                    botonAntesDeSubirABarraSuperior = botonAcual;
                    if (botonAcual.name == "ProgresoOfflineButton")
                    {
                        botonBarraSuperior = botonMisiones;
                    }
                    CambiarBotonActual(botonBarraSuperior, Direcciones.ninguna);
                }
            }
            else if (direccion == Direcciones.derecha)
            {
                if (botonSiguiente.siguienteBotonDerecha)
                {
                    CambiarBotonActual(botonSiguiente.siguienteBotonDerecha, Direcciones.derecha);
                }
            }
            else if (direccion == Direcciones.izquierda)
            {
                if (botonSiguiente.siguienteBotonIzquierda)
                {
                    CambiarBotonActual(botonSiguiente.siguienteBotonIzquierda, Direcciones.izquierda);
                }
            }
            // Skipping ends here without starting the cooldown; the recursive call does that if it
            // moves.
            return;
        }

        //necesario porque cambio de boton mas rapido de lo que me tardo en cambiar foco de boton hago que espere a cambiar un poco
        ultimaVezQueCambie = Time.time;
        // Cooldown so focus animations can keep up with input.
        puedoCambiar = false;

        // A button whose m_animacion.caso is 6 is not unfocused when left, and leaving it for a
        // caso 8 button recolours its arrow unless noUsarFlecha.
        if (botonAcual.m_animacion.caso != 6) botonAcual.Cambiarfoco(false);
        botonSiguiente.Cambiarfoco(derecha);

        if (botonAcual.m_animacion.caso == 6 && botonSiguiente.m_animacion.caso == 8 && !noUsarFlecha)
        {
            botonAcual.m_animacion.FlechaColor(derecha);
        }

        // Unlike the guarded check above, this requires a DummyAnimacionBoton on the target.
        botonSiguiente.GetComponent<DummyAnimacionBoton>().heReproducidoSonido = true;

        botonAcual = botonSiguiente;
        heHechoUnfocus = true;
    }

    /// <summary>
    /// Plays the click animation, then for non-selector buttons waits 0.5 s before the click and
    /// 0.7 s after it with navigation blocked; selectors click at once.
    /// </summary>
    IEnumerator CorotinaClickBoton()
    {
        StartCoroutine(botonAcual.m_animacion.AnimacionClick());
        botonApretado = true;
        if (!botonAcual.soySelector)
        {
            puedoCambiar = false;
            yield return new WaitForSeconds(0.5f);
        }

        botonBarraSuperior = botonX;
        
        // botonAcual is read again after the wait.
        botonAcual.CkickEnBoton();
        
        if (!botonAcual.soySelector)
        {
            yield return new WaitForSeconds(0.7f);
        }
        puedoCambiar = true;
        botonApretado = false;
    }

    void ClickBotonActual()
    {
        if (!botonApretado)
        {
            // Only one click coroutine runs at a time.
            StartCoroutine(CorotinaClickBoton());
        }
    }
}
