/*
 * Drives one accessory card in the car selection menu: a locked card flips to show its accessory
 * and previews it on the current platform car while focused, then flips back when focus leaves.
 * Each flip request takes a ticket from orden and runs as an Animacion coroutine that waits until
 * ordenActual reaches that ticket and no other flip is playing, so rapid focus changes play in
 * order. BuscarReferencias must run before SetFocus or SetEstadoCarta, since both use the child
 * references it caches. A click pulses the card's scale and then invokes accionBoton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Progreso;
using System.Collections.Generic;
using static ControladorPlataformaSeleccionCoche;

public class BotonCartaAccesorio : BotonBase
{
    /// <summary>
    /// One-based position of the card: every lookup into infoAccesorios and every ColocarAccesorio
    /// call uses numCarta - 1, so the default -1 must be replaced before the card is focused or
    /// disabled mid-flip.
    /// </summary>
    public int numCarta = -1;

    GameObject bordeEnFocus;
    GameObject luzEquipado;
    TextMeshProUGUI textoPrecio;
    /// <summary>
    /// Taken from the Fondo image's starting sprite in BuscarReferencias and used as the locked
    /// card face.
    /// </summary>
    Sprite spriteSinComprar;
    Image imagenCarta;

    Sprite spriteSeleccionSinComprar;

    [SerializeField]
    Sprite spriteSeleccionComprado;

    Image imagenSeleccion;

    /// <summary>
    /// Stays false until BuscarReferencias runs; SetFocus does nothing before then.
    /// </summary>
    bool referenciasEncontradas = false;

    [SerializeField]
    AnimationCurve acClick;

    [SerializeField]
    EstadosCartasAccesorios estadoCarta;

    bool mouseOver = false;

    ControladorSeleccionCoches controladorSeleccionCoches;

    Animation anim;
    /// <summary>
    /// Sprite the current flip will reveal; CambiarImagen copies it onto imagenCarta.
    /// </summary>
    Sprite imagenGiro;
    Coroutine AbrirCor;
    Coroutine CerrarCor;
    /// <summary>
    /// Next ticket handed to a flip request; ordenActual is the ticket allowed to play now, and
    /// numIntentos counts frames spent waiting so that a stalled ticket can be skipped.
    /// </summary>
    int orden;
    /// <summary>
    /// Raised while an opening flip (this flag) or a closing flip (the next one) is playing its
    /// clip, and checked by every waiting flip.
    /// </summary>
    bool bloqueadoPorAbrir;
    bool bloqueadoPorCerrar;
    int ordenActual;
    int numIntentos;
    /// <summary>
    /// On iOS, set by the first tap on a locked card so that only the second tap runs the action;
    /// cleared whenever focus is lost.
    /// </summary>
    bool dobleClickIos;

    void Start()
    {
        controladorSeleccionCoches = GameObject.Find("Plataformas").GetComponent<ControladorSeleccionCoches>();
        anim = GetComponent<Animation>();
    }

    private void OnEnable()
    {
        // OnEnable can run before Start, so the Animation component may not be cached yet.
        if (!anim)
            anim = GetComponent<Animation>();

        anim.Stop();
        anim["CartaAccesorio"].time = 0;

        bloqueadoPorAbrir = false;
        bloqueadoPorCerrar = false;
    }

    private void OnDisable()
    {
        if (AbrirCor != null)
            StopCoroutine(AbrirCor);

        if (CerrarCor != null)
            StopCoroutine(CerrarCor);

        anim["CartaAccesorio"].time = 0;
        anim.Stop();

        // If the card was disabled mid-flip, it is put back into its locked look, with the price
        // shown, no equipped light and rotation reset to zero.
        if (bloqueadoPorAbrir || bloqueadoPorCerrar)
        {
            InfoAccesorios infoActual = controladorSeleccionCoches.plataformaActual.infoAccesorios[numCarta - 1];
            imagenGiro = spriteSinComprar;
            anim.Play();
            textoPrecio.text = PlayerProgreso.instance.PrecioDelAccesorio(infoActual.idAccesorio) + "$";
            textoPrecio.gameObject.SetActive(true);
            imagenSeleccion.sprite = spriteSeleccionSinComprar;
            luzEquipado.SetActive(false);
            bloqueado = false;
            imagenCarta.transform.localEulerAngles = Vector3.zero;
        }

        // Ticket counters restart from zero, so a later enable does not wait on tickets held by
        // the coroutines stopped above.
        orden = 0;
        ordenActual = 0;
        numIntentos = 0;
        bloqueadoPorAbrir = false;
        bloqueadoPorCerrar = false;
    }

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        if (!referenciasEncontradas)
            return;

        this.enFocus = enFocus;

        bordeEnFocus.SetActive(enFocus);

        // deInicio suppresses the change sound for the first focus.
        if (enFocus && !deInicio)
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");

        // Only locked cards flip; bought cards just toggle the focus border.
        if (enFocus && estadoCarta == EstadosCartasAccesorios.bloqueada)
            SeleccionarCartaBloqueada(true);
        else if (!enFocus && estadoCarta == EstadosCartasAccesorios.bloqueada)
            SeleccionarCartaBloqueada(false);


        if (!enFocus)
            dobleClickIos = false;
    }

    /// <summary>
    /// Efecto del giro de la carta, para desbloqueados no se usa
    /// </summary>
    void SeleccionarCartaBloqueada(bool focus)
    {
        if(focus)
        {
            // A newer opening request replaces an unfinished one; clearing bloqueadoPorAbrir lets
            // the replacement run instead of waiting on a flag the stopped coroutine would never
            // clear.
            if (AbrirCor != null)
            {
                StopCoroutine(AbrirCor);
                bloqueadoPorAbrir = false;
            }

            // Coroutines cannot start on an inactive object, so in that case no flip or preview is
            // started.
            if (!gameObject.activeInHierarchy)
                return;

            // The accessory goes onto the platform car at once while the flip waits its turn; the
            // volanteDios car, if present, gets the same accessory index.
            AbrirCor = StartCoroutine(Animacion(focus, orden));
            controladorSeleccionCoches.plataformaActual.ColocarAccesorio(numCarta - 1, true, true);

            if (ManagerMenu.instance.volanteDios)
                ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(ManagerMenu.instance.volanteDios.cocheEnMenuActual, true, false, numCarta - 1);
        }
        else
        {
            if (CerrarCor != null)
            {
                StopCoroutine(CerrarCor);
                bloqueadoPorCerrar = false;
            }

            // When inactive, the accessory is removed without animation and the volanteDios car is
            // given -1 in place of an index.
            if (!gameObject.activeInHierarchy)
            {
                controladorSeleccionCoches.plataformaActual.ColocarAccesorioInstantaneamente(numCarta - 1, false);
                if (ManagerMenu.instance.volanteDios)
                    ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(ManagerMenu.instance.volanteDios.cocheEnMenuActual, true, false, -1);

                return;
            }

            CerrarCor = StartCoroutine(Animacion(focus, orden));
            controladorSeleccionCoches.plataformaActual.ColocarAccesorioInstantaneamente(numCarta - 1, false);

            if (ManagerMenu.instance.volanteDios)
                ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(ManagerMenu.instance.volanteDios.cocheEnMenuActual, true, false, -1);
        }

        // Each started request, opening or closing, takes the next ticket; the early returns above
        // skip this, so a request that never started issues no ticket.
        orden++;
    }

    /// <summary>
    /// Animacion de la carta
    /// </summary>
    IEnumerator Animacion(bool focus, int ordenEntrada)
    {
        //Animacion y coche en espera hasta que primer boton del menu haya hecho su animacion
        while (anim.isPlaying || bloqueadoPorAbrir || bloqueadoPorCerrar || (ordenEntrada > ordenActual || ordenEntrada < ordenActual))
        {
            // A ticket already passed means a later request has taken its turn, so this one is
            // dropped.
            if (ordenEntrada < ordenActual)
                yield break;

            if(!bloqueadoPorAbrir && !bloqueadoPorCerrar)
            {
                // When the wait is not caused by a running flip, after about a dozen idle frames
                // ordenActual moves on one ticket; -1 plus the increment below brings the counter
                // back to 0. Example: ticket 3 waits while ordenActual is 2 and ticket 2's
                // coroutine was stopped; once numIntentos passes 10, ordenActual becomes 3 and
                // ticket 3 plays.
                if (numIntentos > 10)
                {
                    ordenActual++;
                    numIntentos = -1;
                }

                numIntentos++;
            }

            yield return null;
        }

        // The flag is raised before the clip starts so that other waiting flips hold off.
        if(focus)
            bloqueadoPorAbrir = true;
        else
            bloqueadoPorCerrar = true;

        InfoAccesorios infoActual = controladorSeleccionCoches.plataformaActual.infoAccesorios[numCarta - 1];

        // Both branches set the same price text and unbought selection frame; they differ only in
        // the sprite the flip will reveal.
        if (focus)
        {
            imagenGiro = infoActual.spriteCartaAccesorio;
            anim.Play();
            textoPrecio.text = PlayerProgreso.instance.PrecioDelAccesorio(infoActual.idAccesorio) + "$";
            textoPrecio.gameObject.SetActive(true);
            imagenSeleccion.sprite = spriteSeleccionSinComprar;
            luzEquipado.SetActive(false);
        }
        else
        {
            imagenGiro = spriteSinComprar;
            anim.Play();
            textoPrecio.text = PlayerProgreso.instance.PrecioDelAccesorio(infoActual.idAccesorio) + "$";
            textoPrecio.gameObject.SetActive(true);
            imagenSeleccion.sprite = spriteSeleccionSinComprar;
            luzEquipado.SetActive(false);
        }

        // After one clip length, the turn passes to the next ticket, and this flip's flag and
        // coroutine handle are released.
        yield return WaitsForCorutines.dameEspera(anim.clip.length);
        ordenActual++;

        if (focus)
        {
            bloqueadoPorAbrir = false;
            AbrirCor = null;
        }
        else
        {
            bloqueadoPorCerrar = false;
            CerrarCor = null;
        }
    }

    /// <summary>
    /// Funcion que llama la animacion en el momento justo, en este caso haciendo que la carta cambie su sprite
    /// </summary>
    public void CambiarImagen()
    {
        imagenCarta.sprite = imagenGiro;
    }

    public override void EjecutarAccion()
    {
        if (!haciendoAnimacionClick)
        {
            haciendoAnimacionClick = true;

            // On iOS, a first tap on a locked card only plays the sound and arms dobleClickIos;
            // the next tap, while the card is still focused, runs the pulse and the action.
            if (Config.plataforma == GameManager.PlataformaJuego.Ios && estadoCarta == EstadosCartasAccesorios.bloqueada && !dobleClickIos)
            {
                dobleClickIos = true;
                haciendoAnimacionClick = false;
                ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal");
                return;
            }

            dobleClickIos = false;

            StartCoroutine(AnimacionClick());            
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal");
        }
    }

    public override void PunteroEncima()
    {
        mouseOver = true;
        if (!enFocus)
            SetFocus(true);
    }

    public override void PunteroOut()
    {
        mouseOver = false;
        // While the click pulse runs, losing the pointer does not remove focus.
        if (enFocus && !haciendoAnimacionClick)
            SetFocus(false);
    }

    void OnMouseOver()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
            PunteroEncima();
    }

    void OnMouseExit()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
            PunteroOut();
    }

    void OnMouseDown()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
            EjecutarAccion();
    }

    IEnumerator AnimacionClick()
    {
        float t = 0;
        Vector3 escalaTemp = Vector3.one;

        while (t < 1)
        {
            // t rises by five per second, so the pulse lasts about 0.2 s; acClick maps t to a
            // blend between scale 1 and 1.14.
            t += Time.deltaTime * 5;

            if (t > 1)
                t = 1;

            escalaTemp = Vector3.Lerp(Vector3.one, Vector3.one * 1.14f , acClick.Evaluate(t));

            transform.localScale = escalaTemp;

            yield return null;
        }

        // With pointer input, focus is dropped before the action runs, which for a locked card
        // starts the closing flip.
        haciendoAnimacionClick = false;
        if(enFocus && Config.inputMenu == Config.InputEnMenu.Puntero)
            SetFocus(false);

        accionBoton.Invoke();
    }

    /// <summary>
    /// Sets the card's look from its state: spriteAccesorio is shown for both bought states, while
    /// idAccesorio is used only to price a locked card.
    /// </summary>
    public void SetEstadoCarta(EstadosCartasAccesorios estadoCarta, Sprite spriteAccesorio, int idAccesorio)
    {
        this.estadoCarta = estadoCarta;

        switch(estadoCarta)
        {
            case EstadosCartasAccesorios.bloqueada:
                imagenCarta.sprite = spriteSinComprar;
                textoPrecio.text = PlayerProgreso.instance.PrecioDelAccesorio(idAccesorio) + "$";
                textoPrecio.gameObject.SetActive(true);
                imagenSeleccion.sprite = spriteSeleccionSinComprar;
                luzEquipado.SetActive(false);
                break;
            // escogida and sinEscoger differ only in the equipped light.
            case EstadosCartasAccesorios.escogida:
                imagenCarta.sprite = spriteAccesorio;
                textoPrecio.gameObject.SetActive(false);
                imagenSeleccion.sprite = spriteSeleccionComprado;
                luzEquipado.SetActive(true);
                break;
            case EstadosCartasAccesorios.sinEscoger:
                imagenCarta.sprite = spriteAccesorio;
                textoPrecio.gameObject.SetActive(false);
                imagenSeleccion.sprite = spriteSeleccionComprado;
                luzEquipado.SetActive(false);
                break;
        }
    }

    public void BuscarReferencias()
    {
        bordeEnFocus = transform.Find("ConFocus").gameObject;
        luzEquipado = transform.Find("AccesorioEquipado").gameObject;
        textoPrecio = transform.Find("Txt_PrecioAccesorio").GetComponent<TextMeshProUGUI>();
        imagenCarta = transform.Find("Fondo").GetComponent<Image>();
        // The starting sprites of Fondo and of the ConFocus image are kept as the locked face and
        // the unbought selection frame, so this must run before any state change overwrites them.
        spriteSinComprar = imagenCarta.sprite;

        imagenSeleccion = bordeEnFocus.GetComponent<Image>();
        spriteSeleccionSinComprar = imagenSeleccion.sprite;

        referenciasEncontradas = true;
    }
}
