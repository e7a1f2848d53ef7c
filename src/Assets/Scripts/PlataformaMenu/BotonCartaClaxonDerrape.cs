/*
 * Drives one card in the workshop menu that stands for a drift effect, a helmet or, when neither
 * soyDerrape nor soyCasco is set, a horn, identified by idClaxonDerrape. BuscarReferencias finds
 * the controllers up the hierarchy and the card's children, then ActualizarEstadoCarta reads the
 * player's unlocked lists and the last mounted item to set the bought and equipped looks. Focus
 * swaps the ConFocus and SinFocus children, at once for bought cards and through entry and exit
 * clips for unbought ones, and previews the item. A click pulses the scale and then invokes
 * accionBoton.
 */
using Progreso;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BotonCartaClaxonDerrape : BotonBase
{
    GameObject conFocus;
    GameObject sinFocus;
    GameObject imagenPrecio;
    GameObject[] indicadoresEquipado;
    GameObject seleccionComprado;
    GameObject seleccionSinComprar;
    /// <summary>
    /// Index 0 is the ConFocus image and index 1 the SinFocus image.
    /// </summary>
    Image[] imagenesCartaDerrape;

    /// <summary>
    /// Taken from the ConFocus image's starting sprite in BuscarReferencias, so that image must
    /// show the bought face in the scene.
    /// </summary>
    Sprite spriteComprado;
    [SerializeField]
    Sprite spriteSinComprar;

    [SerializeField]
    AnimationCurve acClick;

    bool mouseOver = false;

    ControladorSeleccionCoches selectorDeCoches;
    ControladorMenuTaller m_controladorTaller;
    ControladorMenuConBotones controladorMenuConBotones;

    public AudioClip sonidoClaxonDerrape;

    public bool soyDerrape;
    public bool soyCasco;
    public int idClaxonDerrape;
    public bool comprado;
    public bool equipado;

    /// <summary>
    /// When set, imagenNumeroRango is shown on unbought cards, except under ArcadeVR monetization.
    /// </summary>
    public bool restriccionDeRango;
    public int numeroRango;
    public GameObject imagenNumeroRango;

    bool dobleClickIos;

    public void BuscarReferencias()
    {
        // Depends on a fixed hierarchy: the taller controller sits three parents up and the menu
        // controller four up.
        m_controladorTaller = transform.parent.parent.parent.GetComponent<ControladorMenuTaller>();
        controladorMenuConBotones = transform.parent.parent.parent.parent.GetComponent<ControladorMenuConBotones>();
        selectorDeCoches = m_controladorTaller.selectorDeCoches;

        conFocus = transform.Find("ConFocus").gameObject;
        sinFocus = transform.Find("SinFocus").gameObject;

        imagenPrecio = sinFocus.transform.Find("FondoPrecio").gameObject;

        indicadoresEquipado = new GameObject[2];
        indicadoresEquipado[0] = sinFocus.transform.Find("DerrapeEquipado").gameObject;
        indicadoresEquipado[1] = conFocus.transform.Find("DerrapeEquipado").gameObject;
        // Moved to the end of its siblings so that it draws over ConFocus's other children.
        indicadoresEquipado[1].transform.SetAsLastSibling();

        seleccionSinComprar = conFocus.transform.Find("ImagenSeleccionadoNoComprado").gameObject;
        seleccionComprado = conFocus.transform.Find("ImagenSeleccionadoComprado").gameObject;

        imagenesCartaDerrape = new Image[2];
        imagenesCartaDerrape[0] = conFocus.GetComponent<Image>();
        imagenesCartaDerrape[1] = sinFocus.GetComponent<Image>();

        spriteComprado = imagenesCartaDerrape[0].sprite;

        // State is read straight away, so the card shows its bought and equipped status as soon as
        // its references exist.
        ActualizarEstadoCarta();
    }

    public void SetEquipado(bool equipar)
    {
        equipado = equipar;
        indicadoresEquipado[0].SetActive(equipar);
        indicadoresEquipado[1].SetActive(equipar);
    }

    public void SetComprado(bool comprar)
    {
        comprado = comprar;
        // An unbought card shows the price and the unbought selection frame, and both card images
        // take the same sprite.
        imagenPrecio.SetActive(!comprar);
        seleccionSinComprar.SetActive(!comprar);
        seleccionComprado.SetActive(comprar);
        imagenesCartaDerrape[0].sprite = comprar ? spriteComprado : spriteSinComprar;
        imagenesCartaDerrape[1].sprite = comprar ? spriteComprado : spriteSinComprar;

        // ArcadeVR hides the rank number even on unbought cards.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            if (restriccionDeRango)
                imagenNumeroRango.SetActive(false);
        }
        else if (restriccionDeRango && !comprar)
            imagenNumeroRango.SetActive(true);
        else if (restriccionDeRango & comprar)
            imagenNumeroRango.SetActive(false);

        conFocus.transform.localEulerAngles = Vector3.zero;
        sinFocus.transform.localEulerAngles = Vector3.zero;
    }

    public void ActualizarEstadoCarta()
    {
        // Each branch checks its own unlocked list; an item is shown as equipped only when it is
        // also the last one mounted, and a locked item is never shown as equipped.
        if (soyDerrape)
        {
            if (PlayerProgreso.instance.particulasDerrapesDesbloqueados.Contains(idClaxonDerrape))
            {
                SetComprado(true);

                if (DataController.instance.GetUltimoDerrapeMontado() == idClaxonDerrape)
                    SetEquipado(true);
                else
                    SetEquipado(false);

                return;
            }

            SetEquipado(false);
            SetComprado(false);
            return;
        }
        else if(soyCasco)
        {
            if (PlayerProgreso.instance.cascosDesbloqueados.Contains(idClaxonDerrape))
            {
                SetComprado(true);

                if (DataController.instance.GetUltimoCascoMontado() == idClaxonDerrape)
                    SetEquipado(true);
                else
                    SetEquipado(false);

                return;
            }

            SetEquipado(false);
            SetComprado(false);
            return;
        }
        else
        {
            if (PlayerProgreso.instance.claxonsDesbloqueados.Contains(idClaxonDerrape))
            {
                SetComprado(true);

                if (DataController.instance.GetUltimoClaxonMontado() == idClaxonDerrape)
                    SetEquipado(true);
                else
                    SetEquipado(false);

                return;
            }

            SetEquipado(false);
            SetComprado(false); 
        }
    }

    void Start()
    {
        anim = GetComponent<Animation>();
    }

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        this.enFocus = enFocus;

        if(enFocus && !deInicio)
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");

        // A helmet is put on the platform car whenever its card gains focus, whether it is bought
        // or not.
        if (enFocus && soyCasco)
        {
            m_controladorTaller.selectorDeCoches.plataformaActual.CambiarCasco(idClaxonDerrape);
        }

        if(comprado)
        {
            conFocus.SetActive(enFocus);
            sinFocus.SetActive(!enFocus);
            conFocus.transform.localPosition = Vector3.zero;
            sinFocus.transform.localPosition = Vector3.zero;
        }
        else
        {
            // deInicio swaps the children without animation; otherwise an active unbought card
            // plays the entry or exit clip in place of the swap.
            if (deInicio)
            {
                conFocus.SetActive(enFocus);
                sinFocus.SetActive(!enFocus);
                conFocus.transform.localPosition = Vector3.zero;
                sinFocus.transform.localPosition = Vector3.zero;
            }
            else
            {
                if(gameObject.activeInHierarchy)
                    AnimacionCarta(enFocus);
            }
        }

        // Started on every focus change, including loss of focus; the coroutine checks enFocus
        // itself.
        if (gameObject.activeInHierarchy)
            StartCoroutine(EsperaParaMostrarDerrape());

        if (!enFocus)
            dobleClickIos = false;
    }

    IEnumerator EsperaParaMostrarDerrape()
    {
        // A horn plays at once if the taller allows it, while a drift waits 0.5 s and is played
        // and placed only if the card is still focused at that point.
        if(!soyDerrape && enFocus && m_controladorTaller && m_controladorTaller.poderReproducirClaxon)
            m_controladorTaller.m_ControladorMenu.ReproducemeEste(sonidoClaxonDerrape);

        yield return WaitsForCorutines.dameEspera(0.5f);

        if (soyDerrape && enFocus)
        {
            m_controladorTaller.m_ControladorMenu.ReproducemeEste(sonidoClaxonDerrape);
            selectorDeCoches.plataformaActual.ColocarDerrape(idClaxonDerrape);
        }
    }

    public AnimationClip animacionEntrada;
    public AnimationClip animacionSalida;

    Animation anim;

    void AnimacionCarta(bool focus)
    {
        if(focus)
            anim.clip = animacionEntrada;
        else
        {
            // Fetches anim if Start has not cached it yet.
            if (!anim)
                anim = GetComponent<Animation>();

            anim.clip = animacionSalida;
        }

        anim.Play();
    }

    /// <summary>
    /// Shows the bought face on the ConFocus image, even on an unbought card.
    /// </summary>
    public void CambiarImagenCartaSeleccionadaBloqueadaEntrada()
    {
        imagenesCartaDerrape[0].sprite = spriteComprado;
    }

    public void CambiarImagenCartaSeleccionadaBloqueadaSalida()
    {
        // Restores the unbought face only while the card is still unbought; a bought card keeps
        // its face.
        if(!comprado)
            imagenesCartaDerrape[0].sprite = spriteSinComprar;
    }

    void OnMouseOver()
    {
        if(Config.inputMenu == Config.InputEnMenu.Puntero)
            PunteroEncima();
    }

    void OnMouseExit()
    {
        if(Config.inputMenu == Config.InputEnMenu.Puntero)
            PunteroOut();
    }

    void OnMouseDown()
    {
        if(Config.inputMenu == Config.InputEnMenu.Puntero)
            EjecutarAccion();
    }

    IEnumerator AnimacionClick()
    {
        float t = 0;
        Vector3 escalaTemp = Vector3.one;

        // The pulse runs from whatever scale the card has when clicked up to 1.14 times that
        // scale, over about 0.2 s.
        Vector3 escalaInicial = transform.localScale;

        while (t < 1)
        {
            t += Time.deltaTime * 5;

            if (t > 1)
                t = 1;

            escalaTemp = Vector3.Lerp(escalaInicial, escalaInicial * 1.14f, acClick.Evaluate(t));

            transform.localScale = escalaTemp;

            yield return null;
        }

        haciendoAnimacionClick = false;
        // Focus is dropped after the pulse only if the pointer has left.
        if (!mouseOver && Config.inputMenu == Config.InputEnMenu.Puntero)
            SetFocus(false);

        // On iOS, the first finished click on an unbought card only arms dobleClickIos, and the
        // next click, before focus is lost, runs the action; the pulse and sound play on both
        // clicks.
        if(Config.plataforma ==  GameManager.PlataformaJuego.Ios && !comprado)
        {
            if (!dobleClickIos)
            {
                dobleClickIos = true;
                yield break;
            }
        }

        accionBoton.Invoke();
        dobleClickIos = false;
    }

    public override void EjecutarAccion()
    {
        // Clicks that arrive while a pulse is running are ignored.
        if (!haciendoAnimacionClick)
        {
            haciendoAnimacionClick = true;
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
        if (enFocus && !haciendoAnimacionClick)
            SetFocus(false);
    }
}
