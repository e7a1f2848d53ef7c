/*
 * Lets the player pick a country flag from eight pages of flag buttons and saves the choice. Start
 * finds the pages by child name and loads the flag stored under the key MiPais. AccionBotonBandera
 * changes only the preview; GuardarBanderaSeleccionada writes the sprite's name back. Paging is
 * clamped to the first and last page, and with key input it also moves the selection onto the new
 * page and briefly lights the arrow for that direction.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Esta clase controla el panel de las banderas, las selecciona y cambia de página
/// </summary>
public class ControladorPanelBanderas : MonoBehaviour {

    private Image imagenBanderaActual;
    private Sprite banderaActual;

    /// <summary>
    /// One page object and every Image under it, gathered with GetComponentsInChildren, which also
    /// includes an Image on the page itself.
    /// </summary>
    struct PaginaBanderas
    {
        public GameObject gameObject;
        public Image[] banderasEnPagina;
    }
    PaginaBanderas[] paginasBanderas;
    int indexPaginaActual = 0;
    const int CANT_PAGINAS = 8;

    ControladorMenuConBotones m_ControladorConBotones;
    BotonBase botonAceptar;

    public Image spriteFlechaCircuitoDer;
    public Image spriteFlechaCircuitoIzq;
    public Sprite flechaOn;
    public Sprite flechaOff;

    Coroutine corutinaCambioPagina;

    /// <summary>
    /// Direction of the last page change, used to decide whether the arrow animation can keep
    /// running or must switch sides.
    /// </summary>
    bool antiguaFlecha;
    /// <summary>
    /// Timer for the arrow animation; each page change resets it to zero.
    /// </summary>
    float tiempo = 0f;

    Coroutine animacioncorCircuito;

    /// <summary>
    /// Page last shown by SetPagina, read by SubirABotonAceptar.
    /// </summary>
    int paginaActual;

    // Use this for initialization
    void Start () {

        imagenBanderaActual = transform.Find("FondoBanderaAcutal/BanderaActual").GetComponent<Image>();
        m_ControladorConBotones = transform.root.GetComponent<ControladorMenuConBotones>();
        botonAceptar = transform.Find("Btn_Aceptar").GetComponent<BotonBase>();

        paginasBanderas = new PaginaBanderas[CANT_PAGINAS];

        for (int i = 0; i < CANT_PAGINAS; i++)
        {
            paginasBanderas[i].gameObject = transform.Find("PanelBanderas/Pagina" + (i + 1)).gameObject;
            paginasBanderas[i].banderasEnPagina = transform.Find("PanelBanderas/Pagina" + (i + 1)).GetComponentsInChildren<Image>();
        }
        // Without a saved value, a default flag name is used; the sprite is loaded from
        // Resources/Flags320 by that name.
        string banderaActualStr = PersistentDataManager.GetString("MiPais", "flags_team_11");
        imagenBanderaActual.sprite = Resources.Load<Sprite>("Flags320/" + banderaActualStr);
        banderaActual = imagenBanderaActual.sprite;
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Changes the page, then clears corutinaCambioPagina after 0.3 seconds.
    /// </summary>
    IEnumerator CambioPagina(bool tipo)
    {
        SiguienteAnteriorPagina(tipo);

        yield return WaitsForCorutines.dameEspera(0.3f);

        corutinaCambioPagina = null;
    }

    public void AccionBotonBandera(Sprite nuevaBandera)
    {
        banderaActual = nuevaBandera;
        imagenBanderaActual.sprite = banderaActual;
    }

    /// <summary>
    /// Stores the sprite's name, which must match a file in Flags320 for Start to load it next
    /// time.
    /// </summary>
    public Sprite GuardarBanderaSeleccionada()
    {
        PersistentDataManager.SetString("MiPais", banderaActual.name);
        return banderaActual;
    }

    public void SiguienteAnteriorPagina(bool siguiente)
    {
        if (siguiente)
        {
            // Clamped, so "next" on the last page (index 7) stays at 7, and "previous" on page 0
            // stays at 0.
            indexPaginaActual = Mathf.Min(indexPaginaActual + 1, CANT_PAGINAS - 1);
        }
        else
        {
            indexPaginaActual = Mathf.Max(indexPaginaActual - 1, 0);
        }

        SetPagina(indexPaginaActual);

        int pagina = siguiente ? 0 : CANT_PAGINAS;

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            m_ControladorConBotones.SetBotonActivo(paginasBanderas[indexPaginaActual].banderasEnPagina[pagina].GetComponent<BotonBase>(), false);
        }

        if (Config.inputMenu != Config.InputEnMenu.Teclas)
        {
            return;
        }

        // Same direction: restart the timer, and start the arrow only if none is lit. Other
        // direction: stop the running animation, turn both arrows off and light the new side.
        if (antiguaFlecha == siguiente)
        {
            tiempo = 0;
            if (animacioncorCircuito == null)
                animacioncorCircuito = StartCoroutine(AnimacionFlecha((siguiente) ? spriteFlechaCircuitoDer : spriteFlechaCircuitoIzq ));
        }
        else
        {
            tiempo = 0;
            if (animacioncorCircuito != null)
            {
                StopCoroutine(animacioncorCircuito);
                spriteFlechaCircuitoDer.sprite = flechaOff;
                spriteFlechaCircuitoIzq.sprite = flechaOff;
            }
            animacioncorCircuito = StartCoroutine(AnimacionFlecha((siguiente) ? spriteFlechaCircuitoDer : spriteFlechaCircuitoIzq));
        }
        antiguaFlecha = siguiente;
    }

    IEnumerator AnimacionFlecha(Image flecha)
    {
        flecha.sprite = flechaOn;
        while (tiempo < 0.2f)
        {
            // Each pass adds at least 0.3, so from zero the loop runs once and the arrow stays lit
            // for about 0.3 seconds, unless a page change resets the timer in the meantime.
            tiempo += Time.deltaTime + 0.3f;
            yield return WaitsForCorutines.dameEspera(0.3f);
        }
        flecha.sprite = flechaOff;
        tiempo = 0f;
        animacioncorCircuito = null;
    }




    /// <summary>
    /// Moves key selection to the accept button and links its down direction to the flag at
    /// indexBoton on the page last shown.
    /// </summary>
    public void SubirABotonAceptar(int indexBoton)
    {
        m_ControladorConBotones.SetBotonActivo(botonAceptar, false);
        botonAceptar.botonAbajo = paginasBanderas[paginaActual].banderasEnPagina[indexBoton].GetComponent<BotonBase>();
    }

    void SetPagina(int pagina)
    {
        paginaActual = pagina;
        for (int i = 0; i < 8; i++)
        {
            paginasBanderas[i].gameObject.SetActive(i == pagina);
        }
    }
}
