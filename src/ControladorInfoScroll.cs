/*
 * Drives the scrolling news strip at the bottom of the main menu: a row of tabs (news, support,
 * several social networks, videos), a text line that scrolls sideways, and a card image per tab
 * that opens and closes with a curve animation. Inicializar must run first; it caches child
 * objects and subscribes to ControlInfoServidor so that GuardarNoticias parses the server's news
 * string into noticias and CargarFotos/FotoCargada fill each entry's texture one at a time.
 * AnimacionTexto picks the text for pestanaActual through CambiarTexto and the Mensaje* builders,
 * sizes its display time with CalcularTiempoPorLongitud and starts a timed cycle. Update advances
 * that cycle (scroll, stop, close card, next text) and, when the user is not on a tab, rotates
 * through the tabs that have server news.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class ControladorInfoScroll : MonoBehaviour
{
    /// <summary>
    /// Tab kinds; the numeric value of each member is also the index passed to ActivarPestana,
    /// botones and imagen (noticias 0, support 1, facebook 2, instagram 3, twitter 4, discord 5, yt
    /// 6).
    /// </summary>
    private enum TipoPestana
    {
        noticias,support,facebook,instagram,twitter,discord,yt
    }

    /// <summary>
    /// pestanaAnterior is compared with pestanaActual in marcarPestanaActiva to decide between
    /// restarting the text and just resetting its timer.
    /// </summary>
    private TipoPestana pestanaActual;
    private TipoPestana pestanaAnterior;
    /// <summary>
    /// Kind of message the news tab shows; AccionPestana(0) reads it to choose what a click on that
    /// tab does.
    /// </summary>
    private enum TipoMensajeNoticias
    {
        support,torneoHoy,top3TorneoHoy,top3Ciruito,noticiaEx
    }
    private TipoMensajeNoticias tipoMensaje;
    /// <summary>
    /// Maps normalized time 0..1 to the card's vertical scale in AnimCarta, used forwards to open
    /// and backwards to close.
    /// </summary>
    [SerializeField] private AnimationCurve curvaAnimacionIcono;

    private Coroutine corutinaAnimIcono;
    public TextMeshProUGUI texto_info;
    public Animator animacionEntrada;

    /// <summary>
    /// Local position the text is put back to before each new message and after a click, so
    /// sideways scrolling always starts from the same point.
    /// </summary>
    Vector3 posicionTextoInicial;
    public ControlInfoServidor cIS;
    ControladorMenuPrincipal cMP;
    /// <summary>
    /// Set only when the daily event text is built; CerrarImagen starts no close animation while it
    /// is false.
    /// </summary>
    private bool mostrarImagen;
    private bool animEntrada;
    /// <summary>
    /// Becomes true once GuardarNoticias has parsed a non-empty news string; until then
    /// AnimacionTexto retries the parse whenever server data is ready.
    /// </summary>
    private bool noticiasGargadas;

    public bool estoyEnPestana;
    /// <summary>
    /// Card images indexed by tab number; each image's grandparent is the card object that
    /// AnimCarta scales and shows or hides.
    /// </summary>
    public Image[] imagen;
    /// <summary>
    /// Keeps AnimacionLateralTexto looping; PararTexto clears it, and CalcularTiempoPorLongitud
    /// sets it only for messages longer than 100 characters.
    /// </summary>
    public bool animMovimiento;
    /// <summary>
    /// Seconds a message stays on screen before it stops and its card closes; rewritten by
    /// CalcularTiempoPorLongitud and reset to 10 by ResetearTiempo.
    /// </summary>
    public float tiempoMovimientoTexto = 10;
    RectTransform rec;
    private Coroutine AnimacionCarta;

    /// <summary>
    /// One parsed entry of the server news string: tab name, text, image file name, link, and the
    /// texture loaded for that image.
    /// </summary>
    [System.Serializable]
    public struct Noticias
    {
        public string pestana;
        public string noticia;
        public string imagen;
        public string link;
        public Texture textura;
    }


    /// <summary>
    /// Filled in order by GuardarNoticias; CargarFotos and FotoCargada walk the first three slots.
    /// </summary>
    public Noticias[] noticias = new Noticias[3];
    /// <summary>
    /// Index in noticias of the entry for each tab, or -1 when the server sent none; Update,
    /// AccionPestana and the Mensaje* builders branch on the -1 value.
    /// </summary>
    public int posFacebook = -1;
    public int posInstagram = -1;
    public int posTwitter = -1;
    public int posNoticia = -1;
    public int posDiscord = -1;
    public int posYT = -1;

    /// <summary>
    /// Target opened by AccionPestana for each tab; the Mensaje* builders and MensajeNoticias
    /// overwrite them with the link of the server entry for that tab.
    /// </summary>
    private string AccionNoticias = "mailto:support@studio.example?Subject=TouringKarts";
    private string AccionFacebook = "https://facebook.example/TouringKarts";
    private string AccionInstagram = "https://instagram.example/touring_karts/";
    private string AccionTwitter = "https://twitter.example/touringkarts";
    private string AccionDiscord = "https://discord.example/invite";
    private string AccionYT = "https://video.example/playlist";
    private Coroutine corutinaPedirMensajeNoticias;
    /// <summary>
    /// These three flags gate the one-shot steps of the Update cycle: start scrolling once, stop
    /// and close the card once, and show the first tab chosen by the news once.
    /// </summary>
    private bool pararTextoYCerrarCarta = true;
    private bool esperarParaMoverTexto = true;
    private Coroutine corutianaAniomacionLateral;
    private bool primeraNoticia = true;
    private Coroutine AnimeEntradaDuracion;
    private int contadorNoticias;
    /// <summary>
    /// Alternation flag for MensajeNoticias: it flips on each call so the news tab switches between
    /// the extended server news and the daily event text; Inicializar starts it at true.
    /// </summary>
    private bool noticiaOnline;
    /// <summary>
    /// Set by GuardarNoticias when the server string contains an entry for that tab; CambiarTexto
    /// then shows the server text instead of the localized default.
    /// </summary>
    private bool noticiaFacebook;
    private bool noticiaInstagram;
    private bool noticiaTwitter;
    private bool noticiaNoticia;
    private bool noticiaDiscord;
    private bool noticiaYT;

    public BotonBarraInferor[] botones;
    private RectTransform marcadorPestana;
    private Image[] coloresPestanas;
    private RectTransform[] tPestanas;
    private TMPro.TextMeshProUGUI txt_Info;
    ControladorMenuConBotones m_ControladorMenuConBotones;

    /// <summary>
    /// Seconds since the last automatic tab change; only grows while the user is not on a tab.
    /// </summary>
    float tiempoParaPasarASiguientePestana = 0;
    /// <summary>
    /// Seconds since the current message appeared; Update compares it with tiempoMovimientoTexto to
    /// drive each step of the text cycle.
    /// </summary>
    public float tiempoParaPasarASiguienteNoticia = 0;
    /// <summary>
    /// Next step (0..5) of the automatic tab rotation in Update.
    /// </summary>
    int contadorPestanaParaActivarla = 0;
    bool controladorMenuPrincipalCargado = false;
    /// <summary>
    /// True while a message cycle is running; AnimacionTexto sets it and Update clears it when it
    /// moves on to the next message.
    /// </summary>
    public bool esperandoTiempoCambiarTexto = false;
    public UnityEvent onBotonesCargados;
    public bool Iniciado;
    public RectTransform recSegundoHijo;
    public Image imagenSegundoHijo;
    private Coroutine mostrarImagenes;
    private bool cogerSpirteInicial;
    private Sprite SpriteInicialNoticias;
    public bool enProcesoCN;
    private bool noticiasCargadas;

    // Update is called once per frame
    public void Update()
    {
        // The main menu controller is looked up on the first frame only; in 4:3 mode the strip is
        // shrunk to 70% and it and two of its children are moved to fit the narrower screen.
        if (!controladorMenuPrincipalCargado)
        {
            cMP = GameObject.Find("CanvasMenuPrincipal").GetComponent<ControladorMenuPrincipal>();
            controladorMenuPrincipalCargado = true;
            if (cMP.cuatroTercios)
            {
                transform.localScale = new Vector3(0.7f,0.7f,1);
                transform.localPosition = new Vector3(42,transform.localPosition.y,transform.localPosition.z);
                transform.GetChild(1).localPosition = new Vector3(-1102, transform.GetChild(1).localPosition.y, transform.GetChild(0).localPosition.z);
                transform.GetChild(2).localPosition = new Vector3(-1102, transform.GetChild(2).localPosition.y, transform.GetChild(0).localPosition.z);
            }
        }
        // Automatic tab rotation runs only after the first tab has been chosen by the news and
        // only while the user is not on a tab; otherwise the rotation timer is held at zero.
        if (!estoyEnPestana && !primeraNoticia)
        {
            if (posFacebook != -1 || posInstagram != -1 || posTwitter != -1 || posDiscord != -1)
            {
                // A tab change happens tiempoMovimientoTexto + 3 seconds after the last one, for
                // example 13 s with the default 10.
                if (tiempoParaPasarASiguientePestana > tiempoMovimientoTexto + 3)
                {
                    if (contadorPestanaParaActivarla >= 6)
                    {
                        contadorPestanaParaActivarla = 0;
                    }
                    // Steps 1 to 5 activate a tab only if the server sent news for it, and only
                    // then reset the timer. When a step is skipped the timer stays above the
                    // threshold, so the next frame tries the next step at once; for example, with
                    // only Instagram news, steps 1 and 2 are skipped over two frames and step 3
                    // runs.
                    switch (contadorPestanaParaActivarla)
                    {
                        case 0:
                                ActivarPestana(contadorPestanaParaActivarla);

                                tiempoParaPasarASiguientePestana = 0;
                               
                            break;
                        case 1:
                            if (posDiscord != -1)
                            {
                                ActivarPestana(5);
                                tiempoParaPasarASiguientePestana = 0;
                            }

                            break;
                        case 2:
                            if (posFacebook != -1)
                            {
                                ActivarPestana(contadorPestanaParaActivarla);
                                tiempoParaPasarASiguientePestana = 0;
                            }

                            break;
                        case 3:
                            if (posInstagram != -1)
                            {
                                ActivarPestana(contadorPestanaParaActivarla);
                                tiempoParaPasarASiguientePestana = 0;
                            }

                            break;
                        case 4:
                            if (posTwitter != -1)
                            {
                                ActivarPestana(contadorPestanaParaActivarla);
                                tiempoParaPasarASiguientePestana = 0;
                            }

                            break;
                        case 5:
                            if (posYT != -1)
                            {
                                // Step 5 maps to tab 6 (videos), just as step 1 maps to tab 5
                                // (Discord).
                                ActivarPestana(contadorPestanaParaActivarla + 1);
                                tiempoParaPasarASiguientePestana = 0;
                            }

                            break;
                    }
                    contadorPestanaParaActivarla++;
                }
                else
                {
                    tiempoParaPasarASiguientePestana += Time.deltaTime;
                }
            }

        }
        else
        {
            tiempoParaPasarASiguientePestana = 0;
        }


        // Timed message cycle. With tiempoMovimientoTexto = 10 the text starts scrolling after 4
        // s, stops and its card closes after 10 s, and the next message appears after 14 s.
        if (esperandoTiempoCambiarTexto)
        {
            if (tiempoParaPasarASiguienteNoticia > 4 && esperarParaMoverTexto)
            {
                if (corutianaAniomacionLateral != null)
                {
                    StopCoroutine(corutianaAniomacionLateral);
                }
                if (this.gameObject && this.gameObject.activeInHierarchy)
                {
                    // A coroutine is started only on an active object; if the object is inactive,
                    // esperarParaMoverTexto stays true and the start is tried again on the next
                    // frame.
                    corutianaAniomacionLateral = StartCoroutine(AnimacionLateralTexto());
                    esperarParaMoverTexto = false;
                }
                
            }

            if (tiempoParaPasarASiguienteNoticia > tiempoMovimientoTexto && pararTextoYCerrarCarta)
            {
                PararTexto();
                CerrarImagen(1, true);
                // The early return skips the timer update at the end, so time is added here to
                // keep the cycle moving.
                tiempoParaPasarASiguienteNoticia+= Time.deltaTime;
                pararTextoYCerrarCarta = false;
                return;
            }

            if (tiempoParaPasarASiguienteNoticia > tiempoMovimientoTexto + 4)
            {
                // tipoMensaje is reset before AnimacionTexto builds the next text; this reset lets
                // MensajeNoticias alternate between its two kinds of news.
                SeleccionarMensajeNoticias();
                tiempoParaPasarASiguienteNoticia = 0;
                pararTextoYCerrarCarta = true;
                esperandoTiempoCambiarTexto = false;
                esperarParaMoverTexto = true;
                AnimacionTexto();
            }
            else
            {
                tiempoParaPasarASiguienteNoticia += Time.deltaTime;
            }
            return;
            

        }
        else
        {

            
            // With no cycle running, the cycle state is held at its starting values so a later
            // AnimacionTexto begins cleanly.
            tiempoParaPasarASiguienteNoticia = 0;
            pararTextoYCerrarCarta = true;
            esperarParaMoverTexto = true;
        }
    }

    private void OnEnable()
    {
        // The onBotonesCargados event runs AnimacionTexto; it does nothing until Inicializar has
        // set Iniciado.
        onBotonesCargados.AddListener(AnimacionTexto);
    }

    /// <summary>
    /// Must run before the other public methods, which return early while Iniciado is false. Caches
    /// the tab marker, the tabs and the text objects, stores the text's start position (50 units
    /// further right on iOS), and finds ControlInfoServidor and the menu controller two levels up.
    /// It also subscribes GuardarNoticias and FotoCargada to the server's info and image events.
    /// </summary>
    public void Inicializar()
    {
        Iniciado = true;
        pestanaActual = TipoPestana.noticias;
        marcadorPestana = transform.Find("GrupoPestanas/MarcadorPestanas").GetComponent<RectTransform>();

        coloresPestanas = new Image[3];
        coloresPestanas[0] = marcadorPestana.GetComponent<Image>();
        coloresPestanas[1] = marcadorPestana.GetChild(0).GetComponent<Image>();
        // Slots 1 and 2 both take the Image on the marker's first child.
        coloresPestanas[2] = marcadorPestana.GetChild(0).GetComponent<Image>();
        

        txt_Info = transform.Find("InfoNoticias/Txt_Info").GetComponent<TMPro.TextMeshProUGUI>();

        tPestanas = new RectTransform[5];

        for (int i = 0; i < 5; i++)
        {
            tPestanas[i] = transform.Find("GrupoPestanas").GetChild(i).GetComponent<RectTransform>();
        }

        rec = texto_info.GetComponent<RectTransform>();
        posicionTextoInicial = rec.localPosition;

        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            posicionTextoInicial.x += 50f;
        }


        cIS = GameObject.Find("ControladorMenu").GetComponent<ControlInfoServidor>();

        m_ControladorMenuConBotones = transform.parent.parent.GetComponent<ControladorMenuConBotones>();
        
        // noticiaOnline starts at true so the first MensajeNoticias call tries the extended server
        // news before the daily event text.
        noticiaOnline = true;
        primeraNoticia = true;
        tipoMensaje = TipoMensajeNoticias.torneoHoy;
        // Y por ultimo cargar las noticias extendibles
        cIS.onInfoConseguida.AddListener(GuardarNoticias);
        cIS.onImagenCargada.AddListener(FotoCargada);
        // On iOS a new child is built as a copy of the first child's rect and color, and the
        // layout is shifted upward.
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            RectTransform rH1 = transform.GetChild(0).GetComponent<RectTransform>();
            Transform tH3 = transform.GetChild(1);
            GameObject h3 = new GameObject("hijo3");
            h3.transform.parent = transform;
            recSegundoHijo = h3.AddComponent<RectTransform>();
            recSegundoHijo.localPosition = rH1.localPosition;
            recSegundoHijo.sizeDelta = rH1.sizeDelta;
            recSegundoHijo.anchorMax = rH1.anchorMax;
            recSegundoHijo.anchorMin = rH1.anchorMin;
            recSegundoHijo.pivot = rH1.pivot;
            recSegundoHijo.localScale = rH1.localScale;
            imagenSegundoHijo = h3.AddComponent<Image>();
            imagenSegundoHijo.color = rH1.GetComponent<Image>().color;

            // Re-parenting makes the first child the last sibling, so the UI draws it after (on
            // top of) the copy just created.
            rH1.parent = null;
            rH1.parent = transform;

            tH3.localPosition += new Vector3(0, 30,0);
            rH1.localPosition += new Vector3(0, 30, 0);
            recSegundoHijo.localPosition -= new Vector3(0, 10,0);
            rH1.localScale = new Vector3(1, 1, 1);

            transform.parent.GetChild(0).GetChild(1).localPosition += new Vector3(0, 30, 0);
        }
    }

    /// <summary>
    /// Comienza el codigo para que pase E/exlpicacion/exp/descripcion/en un texto. 
    /// </summary>
    public void AnimacionTexto()
    {
		if (!Iniciado)
		{
			return;
		}
        // News arriving before this call is parsed here instead of waiting for the server event.
        if(!noticiasGargadas && cIS.datosObtenidosOk)
        {
            GuardarNoticias();
        }

        // The first message picks its tab from the first server entry; ActivarPestana may reach
        // marcarPestanaActiva, which can re-enter this method.
        if (primeraNoticia)
        {
            SeleccionarPestanaPorNoticia();
        }
        // The order matters: the old scroll is stopped, the new text is set, the text returns to
        // its start position, and the display time is computed from the new text before the timers
        // are reset.
        PararTexto();
        CambiarTexto(pestanaActual);
        rec.localPosition = posicionTextoInicial;
        CalcularTiempoPorLongitud(texto_info.text);
        animacionEntrada.SetTrigger("Entrar");
        tiempoParaPasarASiguienteNoticia = 0;
        pararTextoYCerrarCarta = true;
        esperarParaMoverTexto = true;
        esperandoTiempoCambiarTexto = true;
    }

    /// <summary>
    /// Animacion para el mover el texto
    /// </summary>
    /// <returns></returns>
    IEnumerator AnimacionLateralTexto()
    {
        
        // Moves the text left by 10 world units per second until PararTexto clears animMovimiento.
        while (animMovimiento)
        {
                rec.position += new Vector3(-Time.deltaTime * 10, 0, 0);
                yield return null;
        }
    }

    /// <summary>
    /// Clears primeraNoticia and activates the tab named by the first parsed entry: Facebook 2,
    /// Instagram 3, Twitter 4, Noticia 0, Discord 5, Videos 6. Any other name activates nothing.
    /// </summary>
    private void SeleccionarPestanaPorNoticia()
    {
        primeraNoticia = false;
        if (noticias[0].pestana == "Facebook")
        {
            ActivarPestana(2);
        }
        if (noticias[0].pestana == "Instagram")
        {
            ActivarPestana(3);
        }
        if (noticias[0].pestana == "Twitter")
        {
            ActivarPestana(4);
        }
        if (noticias[0].pestana == "Noticia")
        {
            ActivarPestana(0);
        }
        if (noticias[0].pestana == "Discord")
        {
            ActivarPestana(5);
        }
        if (noticias[0].pestana == "Videos")
        {
            ActivarPestana(6);
        }
    }

    /// <summary>
    /// Sets texto_info for the given tab. Social tabs show the server entry's text when one was
    /// parsed and a localized default otherwise. The Discord default also loads a bundled texture
    /// and opens card 5 with it.
    /// </summary>
    void CambiarTexto(TipoPestana pestanaDestino)
    {
        texto_info.text = "";
        switch (pestanaDestino)
        {
            case TipoPestana.noticias:
                
                texto_info.text = MensajeNoticias();
                break;
            case TipoPestana.support:
                texto_info.text = LanguageManager.instance.DameTexto("#Contact");
                break;
            case TipoPestana.facebook:
                if (noticiaFacebook)
                {
                    texto_info.text = MensajeFacebook();
                }
                else
                {
                    texto_info.text = LanguageManager.instance.DameTexto("#MsgFacebook");
                }
                break;
            case TipoPestana.instagram:
				if (noticiaInstagram)
				{
					texto_info.text = MensajeInstagram();
				}
				else
				{
					texto_info.text = LanguageManager.instance.DameTexto("#MsgInsta");
				}
				break;
            case TipoPestana.twitter:
				if (noticiaTwitter)
				{
					texto_info.text = MensajeTwitter();
				}
				else
				{
					texto_info.text = LanguageManager.instance.DameTexto("#MsgTwitter");
				}
				break;
            case TipoPestana.discord:
                if (noticiaDiscord)
                {
                    texto_info.text = MensajeDiscord();
                }
                else
                {

                    texto_info.text = LanguageManager.instance.DameTexto("#MsgDiscord");
                    Texture textura = (Texture)Resources.Load("ImagenesBarraInferior/discord");
                    if (textura != null)
                    {
                        Sprite spriteD = Sprite.Create((Texture2D)textura, new Rect(0.0f, 0.0f, textura.width, textura.height), Vector2.zero);
                        if (this.gameObject && this.gameObject.activeInHierarchy)
                        {
                            StartCoroutine(AnimCarta(imagen[5].transform.parent.parent, true, 5));
                        }
                        // The sprite is swapped at once, while the card only opens after
                        // AnimCarta's 1.5 s delay, and only if tab 5 is still current.
                        imagen[5].sprite = spriteD;
                    }
                }
                break;                
            case TipoPestana.yt:
                if (noticiaYT)
                {
                    texto_info.text = MensajeYT();
                }
                else { 
					texto_info.text = LanguageManager.instance.DameTexto("#MsgYT");
				}
				break;
        }
    }
    
    /// <summary>
    /// metodo para el codigo de al pulsar la pestaña
    /// </summary>
    /// <param name="num"> el numero de la pestaña que sera abierta en el navegador</param>
    public void AccionPestana(int num)
    {
        // Handles a click on tab num. Tab 0 opens the support mail, opens the online progress
        // screen or opens the extended news link, depending on tipoMensaje, and does nothing until
        // server data is ready. Social tabs that have a server entry open its link only when that
        // link is non-empty; tabs without one open the default target. Every path plays the click
        // sound and returns the text to its start.
        string texto = "The link has been opened in your browser";
        switch (num)
        {
            case 0:
                if (cIS.datosObtenidosOk)
                {
                    switch (tipoMensaje)
                    {
                        case TipoMensajeNoticias.support:
                            
                            Application.OpenURL("mailto:support@studio.example?Subject=TouringKarts");
                            texto_info.text = texto;
                            break;
                        case TipoMensajeNoticias.torneoHoy:
                                                // For the daily event message the click goes to the
                                                // main menu's online progress action instead of a
                                                // link.
                                                cMP.AccionBotonProgresoOnline();
                            break;
                        case TipoMensajeNoticias.noticiaEx:
                            if (posNoticia != -1)
                            {
                                if (noticias[posNoticia].link != "")
                                {
                                    Application.OpenURL(AccionNoticias);
                                    texto_info.text = texto;
                                }
                            }

                            break;

                    }



                }


                break;
            case 1:
                Application.OpenURL("mailto:support@studio.example?Subject=TouringKarts");
                texto_info.text = texto;
                break;
            case 2:
                if (posFacebook != -1)
                {
                    if (noticias[posFacebook].link != "")
                    {
                        Application.OpenURL(AccionFacebook);
                        texto_info.text = texto;
                    }
                }
                else
                {
                    Application.OpenURL(AccionFacebook);
                }
                break;
            case 3:
                if (posInstagram != -1)
                {
                    if (noticias[posInstagram].link != "")
                    {
                        Application.OpenURL(AccionInstagram);
                        texto_info.text = texto;
                    }
                }
                else
                {
                    Application.OpenURL(AccionInstagram);
                }
                break;
            case 4:
                if (posTwitter != -1)
                {
                    if (noticias[posTwitter].link != "")
                    {
                        Application.OpenURL(AccionTwitter);
                        texto_info.text = texto;
                    }
                }
                else
                {
                    Application.OpenURL(AccionTwitter);
                }
                break;
            case 5:
                Application.OpenURL(AccionDiscord);

                break;
            case 6:
                if (posYT != -1)
                {
                    if (noticias[posYT].link != "")
                    {
                        Application.OpenURL(AccionYT);
                        texto_info.text = texto;
                    }
                }
                else
                {
                    Application.OpenURL(AccionYT);
                }

                break;
        }
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1f, 0, true);
        PararTexto();
        rec.localPosition = posicionTextoInicial;

    }

    /// <summary>
    /// Called when tab num becomes active: stops the scroll, records the index on
    /// ControladorMenuConBotones, and updates pestanaActual. A new tab restarts the message through
    /// AnimacionTexto, while reselecting the same tab only resets the timers. Tab 0 also resets
    /// tipoMensaje first.
    /// </summary>
    public void marcarPestanaActiva(int num)
    {
        if (!Iniciado)
        {
            return;
        }
        PararTexto();
        m_ControladorMenuConBotones.idexUltimaPestana = num;
        switch (num)
        {
            case 0:
                pestanaAnterior = pestanaActual;
                pestanaActual = TipoPestana.noticias;
                SeleccionarMensajeNoticias();
                break;
            case 1:
                pestanaAnterior = pestanaActual;
                pestanaActual = TipoPestana.support;
                break;
            case 2:
                pestanaAnterior = pestanaActual;
                pestanaActual = TipoPestana.facebook;
                break;
            case 3:
                pestanaAnterior = pestanaActual;
                pestanaActual = TipoPestana.instagram;
                break;
            case 4:
                pestanaAnterior = pestanaActual;
                pestanaActual = TipoPestana.twitter;
                break;
            case 5:
                pestanaAnterior = pestanaActual;
                pestanaActual = TipoPestana.discord;
                break;
            case 6:
                pestanaAnterior = pestanaActual;
                pestanaActual = TipoPestana.yt;
                break;
        }
        if (pestanaAnterior != pestanaActual)
        {
            AnimacionTexto();
        }
        else
        {
            ResetearTiempo();
        }
    }

    /// <summary>
    /// Only the timers are reset; the scroll stopped by marcarPestanaActiva is not restarted.
    /// </summary>
    void ResetearTiempo()
    {
        tiempoMovimientoTexto = 10;
        tiempoParaPasarASiguienteNoticia = 0;
    }

    /// <summary>
    /// The switch is on the constant 0, so only case 0 runs, and every case sets torneoHoy anyway;
    /// tipoMensaje always ends up as torneoHoy.
    /// </summary>
    void SeleccionarMensajeNoticias()
    {
        switch (0)
        {
            case 1:

                tipoMensaje = TipoMensajeNoticias.torneoHoy;
                break;
            case 0:

                tipoMensaje = TipoMensajeNoticias.torneoHoy;

                break;
            case 2:

                tipoMensaje = TipoMensajeNoticias.torneoHoy;

                break;
            case 3:
                tipoMensaje = TipoMensajeNoticias.torneoHoy;

                break;
        }
    }
    /// <summary>
    /// Builds the news tab text. A stored promo code longer than two characters, on the promo
    /// platform, is shown first. Otherwise calls alternate: when noticiaOnline is true it is
    /// cleared and the extended server news is shown if one exists. When it is false and
    /// tipoMensaje is not noticiaEx, the daily event text is built and noticiaOnline is set again.
    /// Without extended news the method calls itself and so falls through to the event text.
    /// </summary>
    string MensajeNoticias()
    {
        string mensaje ="";

        if (Progreso.PlayerProgreso.instance.promocionDiciembreRachaVictoriasSalidaDemo && Config.plataforma == GameManager.PlataformaJuego.SteamVR && PlayerPrefs.GetString("PromoCodePromocionDemo", "").Length > 2)
        {
            mensaje = "Your Steam key: "+ PlayerPrefs.GetString("PromoCodePromocionDemo", "");
            return mensaje;
        }

        // primero cargo el Sprite anterior que hay

        if (!cogerSpirteInicial)
        {
            // Remembers the card's original sprite once; CorrutinaMostrarImagenes shows it briefly
            // before setting a news picture.
            SpriteInicialNoticias = imagen[0].sprite;
            cogerSpirteInicial = true;
        }
        if (!noticiaOnline && tipoMensaje!=TipoMensajeNoticias.noticiaEx)
        {
            mensaje = LanguageManager.instance.DameTexto("#Contact");
            string textoInfo = "";
            Sprite spriteI = Sprite.Create((Texture2D)cIS.imagenDeServer[0], new Rect(0.0f, 0.0f, cIS.imagenDeServer[0].width, cIS.imagenDeServer[0].height), Vector2.zero);
            if (cIS.datosObtenidosOk && cIS.infoServidor.eventosActuales[2].nombreEvento != null)
            {
                // The part of the localized description after its first '!' is kept and followed
                // by the three event names, each cut at its first '~'. For example, names
                // "Sprint~a", "Drift" and "Cup~b" give "<description tail>Sprint, Drift <And>
                // Cup".
                string datosProcesor = LanguageManager.instance.DameTexto("#DailyEventDescription").Split('!')[1];
                textoInfo = datosProcesor.TrimStart() + cIS.infoServidor.eventosActuales[0].nombreEvento.Split('~')[0] + ", " + cIS.infoServidor.eventosActuales[1].nombreEvento.Split('~')[0] + " " + LanguageManager.instance.DameTexto("#And") + " " + cIS.infoServidor.eventosActuales[2].nombreEvento.Split('~')[0];
                mostrarImagen = true;
                // An event id with '~' uses the image downloaded by ControlInfoServidor; other ids
                // load the bundled texture named by the id from ImagenesEventos.
                if (cIS.infoServidor.eventosActuales[0].idEvento.Contains("~"))
                {
                    spriteI = Sprite.Create((Texture2D)cIS.imagenDeServer[0], new Rect(0.0f, 0.0f, cIS.imagenDeServer[0].width, cIS.imagenDeServer[0].height), Vector2.zero);
                }
                else
                {
                    Texture textura = (Texture)Resources.Load("ImagenesEventos/" + cIS.infoServidor.eventosActuales[0].idEvento);
                    spriteI = Sprite.Create((Texture2D)textura, new Rect(0.0f, 0.0f, textura.width, textura.height), Vector2.zero);
                }
            }
            switch (tipoMensaje)
            {
                case TipoMensajeNoticias.support:
                    mensaje = LanguageManager.instance.DameTexto("#Contact");
                    break;

                case TipoMensajeNoticias.torneoHoy:
                    
                    if (cIS.datosObtenidosOk)
                    {
                        // If the third event name was null, textoInfo is still empty here and an
                        // empty message is shown.
                        mensaje = textoInfo;
                        if (mostrarImagen)
                        {
                            if (this.gameObject && this.gameObject.activeInHierarchy)
                            {
                                StartCoroutine(AnimCarta(imagen[0].transform.parent.parent, true, 0));
                            }
                            imagen[0].sprite = spriteI;
                        }                        
                    }
                    else
                    {
                        mensaje = LanguageManager.instance.DameTexto("#Contact");
                    }

                    break;

                case TipoMensajeNoticias.top3TorneoHoy:
                    if (cIS.datosObtenidosOk)
                    {
                        mensaje = textoInfo;
                        if (mostrarImagen)
                        {
                            if (this.gameObject && this.gameObject.activeInHierarchy)
                            {
                                StartCoroutine(AnimCarta(imagen[0].transform.parent.parent, true, 0));
                            }
                            imagen[0].sprite = spriteI;
                        }
                        
                    }
                    else
                    {
                        mensaje = LanguageManager.instance.DameTexto("#Contact");
                        
                    }
                    break;

                case TipoMensajeNoticias.top3Ciruito:

                    if (cIS.datosObtenidosOk)
                    {
                        mensaje = textoInfo;
                        if (mostrarImagen)
                        {
                            if (this.gameObject && this.gameObject.activeInHierarchy)
                            {
                                StartCoroutine(AnimCarta(imagen[0].transform.parent.parent, true, 0));
                            }
                            imagen[0].sprite = spriteI;
                        }
                    }
                    else
                    {
                        mensaje = LanguageManager.instance.DameTexto("#Contact");
                    }

                    break;


            }
            noticiaOnline = true;
            return mensaje;
        }

        noticiaOnline = false;
        if (noticiaNoticia)
        {
            MostrarImagenes(posNoticia, 0);
            // Marks the text as extended news so AccionPestana(0) opens this entry's link and the
            // next call skips the event branch until tipoMensaje is reset.
            tipoMensaje = TipoMensajeNoticias.noticiaEx;
            AccionNoticias = noticias[posNoticia].link;
            mensaje = noticias[posNoticia].noticia;
            return mensaje;
        }

        return MensajeNoticias();
    }


    /// <summary>
    /// Only one picture reveal is pending at a time; a call made while one is waiting is dropped.
    /// </summary>
    void MostrarImagenes(int noticia, int numimage)
    {
        if (mostrarImagenes == null)
        {
            mostrarImagenes = StartCoroutine(CorrutinaMostrarImagenes(noticia, numimage));
        }
    }

    /// <summary>
    /// After WaitsForCorutines.dameEspera(1), shows the entry's texture in card numimage, if it has
    /// one. The original sprite is set first, the open animation is started, and the news sprite
    /// replaces it. The handle is then cleared so MostrarImagenes accepts the next call.
    /// </summary>
    IEnumerator CorrutinaMostrarImagenes(int noticia, int numimage)
    {
        yield return WaitsForCorutines.dameEspera(1);
        if (noticias[noticia].textura != null)
        {
            Sprite spriteI = Sprite.Create((Texture2D)noticias[noticia].textura, new Rect(0.0f, 0.0f, noticias[noticia].textura.width, noticias[noticia].textura.height), Vector2.zero);
            imagen[numimage].sprite = SpriteInicialNoticias;
            if (this.gameObject && this.gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimCarta(imagen[numimage].transform.parent.parent, true, numimage));
            }
            imagen[numimage].sprite = spriteI;
        }
        mostrarImagenes = null;
        yield return null;
    }

    /// <summary>
    /// Returns the Twitter entry's text; once server data is ready it also queues that entry's
    /// picture for card 4 and uses its link as the Twitter target.
    /// </summary>
    string MensajeTwitter()
    {

        string mensaje = noticias[posTwitter].noticia;
        if (cIS.datosObtenidosOk)
        {
            Sprite spriteI = Sprite.Create((Texture2D)cIS.imagenDeServer[0], new Rect(0.0f, 0.0f, cIS.imagenDeServer[0].width, cIS.imagenDeServer[0].height), Vector2.zero);
            MostrarImagenes(posTwitter, 4);

            if (noticias[posTwitter].link != null)
            {
                AccionTwitter = noticias[posTwitter].link;
            }
        }

        return mensaje;
    }

    /// <summary>
    /// Same pattern as MensajeTwitter for the Instagram entry and card 3.
    /// </summary>
    string MensajeInstagram()
    {
        string mensaje = noticias[posInstagram].noticia;
        if (cIS.datosObtenidosOk)
        {
            Sprite spriteI = Sprite.Create((Texture2D)cIS.imagenDeServer[0], new Rect(0.0f, 0.0f, cIS.imagenDeServer[0].width, cIS.imagenDeServer[0].height), Vector2.zero);
            MostrarImagenes(posInstagram, 3);

            if (noticias[posInstagram].link != null)
            {
                AccionInstagram = noticias[posInstagram].link;
            }
        }

        return mensaje;
	}

    /// <summary>
    /// Same pattern for the Facebook entry and card 2.
    /// </summary>
    string MensajeFacebook()
    {
        string mensaje = noticias[posFacebook].noticia;
        if (cIS.datosObtenidosOk)
        {
            Sprite spriteI = Sprite.Create((Texture2D)cIS.imagenDeServer[0], new Rect(0.0f, 0.0f, cIS.imagenDeServer[0].width, cIS.imagenDeServer[0].height), Vector2.zero);
            MostrarImagenes(posFacebook, 2);
            if (noticias[posFacebook].link != null)
            {
                AccionFacebook = noticias[posFacebook].link;
            }
        }

        return mensaje;
    }

    /// <summary>
    /// Same pattern for the Discord entry and card 5.
    /// </summary>
    string MensajeDiscord()
    {
        string mensaje = noticias[posDiscord].noticia;
        if (cIS.datosObtenidosOk)
        {
            Sprite spriteI = Sprite.Create((Texture2D)cIS.imagenDeServer[0], new Rect(0.0f, 0.0f, cIS.imagenDeServer[0].width, cIS.imagenDeServer[0].height), Vector2.zero);
            MostrarImagenes(posDiscord, 5);
            if (noticias[posDiscord].link != null)
            {
                AccionDiscord = noticias[posDiscord].link;
            }
        }

        return mensaje;
    }

    /// <summary>
    /// Same pattern for the videos entry and card 6.
    /// </summary>
    string MensajeYT()
    {
        string mensaje = noticias[posYT].noticia;
        if (cIS.datosObtenidosOk)
        {
            Sprite spriteI = Sprite.Create((Texture2D)cIS.imagenDeServer[0], new Rect(0.0f, 0.0f, cIS.imagenDeServer[0].width, cIS.imagenDeServer[0].height), Vector2.zero);
            MostrarImagenes(posYT, 6);
            if (noticias[posYT].link != null)
            {
                AccionYT = noticias[posYT].link;
            }
        }

        return mensaje;
    }

    ///<summary>
    ///pregunta parra agregar mas tiempo al tiempo del texto del scroll inferior depependiendo de su longitud
    ///</summary>
    ///<param name="mensaje"> texto ue se usara</param>
    void CalcularTiempoPorLongitud(string mensaje)
    {
        // Integer arithmetic, so results truncate. For example, 350 characters give 42 s, 250 give
        // 25 s, 150 give 12 s, and 101 give 8 s (808 / 100). Messages of 100 characters or fewer
        // get the default 10 s with no scrolling.
        if (mensaje.Length > 100)
        {
            if(mensaje.Length > 300)
            {
                tiempoMovimientoTexto = ((mensaje.Length * 12) / 100);
                animMovimiento = true;
            }
            else
            {
                if(mensaje.Length > 200)
                {
                    tiempoMovimientoTexto = ((mensaje.Length * 10) / 100);
                    animMovimiento = true;
                }
                else
                {
                    tiempoMovimientoTexto = ((mensaje.Length * 8) / 100);
                    animMovimiento = true;
                }
                
            }

        }
        else
        {
            tiempoMovimientoTexto = 10;
            animMovimiento = false;
        }
    }
    /// <summary>
    /// Parses the server news string. Entries are separated by '$', and the part after the last '$'
    /// is ignored. Each entry has the form "tab~image|text~link", and both '~' parts are optional.
    /// For example, "Discord~d.png|Hi~L$" gives tab Discord, image d.png, text Hi and link L. When
    /// two entries name the same tab, the later index is kept. Parsing ends by starting the picture
    /// load.
    /// </summary>
    private void GuardarNoticias()
    {
        // An empty string leaves noticiasGargadas false, so AnimacionTexto will try again.
        if (cIS.infoServidor.noticiaInferior == "")
        {
            return;
        }
        string[] gorupoNoticias = cIS.infoServidor.noticiaInferior.Split('$');
        for (int i = 0; i < gorupoNoticias.Length - 1; i++)
        {
            noticias[i].pestana = gorupoNoticias[i].Split('|')[0].Split('~')[0];
            if(noticias[i].pestana == "Facebook")
            {
                noticiaFacebook = true;
                posFacebook = i;
            }
            if (noticias[i].pestana == "Instagram")
            {
                noticiaInstagram = true;
                posInstagram = i;
            }
            if (noticias[i].pestana == "Twitter")
            {
                noticiaTwitter = true;
                posTwitter = i;
            }
            if (noticias[i].pestana == "Noticia")
            {
                noticiaNoticia = true;
                posNoticia = i;
            }
            if (noticias[i].pestana == "Discord")
            {
                noticiaDiscord = true;
                posDiscord = i;
            }
            if (noticias[i].pestana == "Videos")
            {
                noticiaYT = true;
                posYT = i;
            }            

            if (gorupoNoticias[i].Split('|')[0].Contains("~"))
            {
                noticias[i].imagen = gorupoNoticias[i].Split('|')[0].Split('~')[1];
            }
            noticias[i].noticia = gorupoNoticias[i].Split('|')[1].Split('~')[0];
            if (gorupoNoticias[i].Split('|')[1].Contains("~"))
            {
                noticias[i].link = gorupoNoticias[i].Split('|')[1].Split('~')[1];
            }
        }
        noticiasGargadas = true;
        CargarFotos();
    }
    private int contadorFoto = 0;
    Texture fotoNoticia;
    /// <summary>
    /// Loads pictures one slot at a time, with contadorFoto as the cursor. A bundled resource
    /// completes at once through FotoCargada. A download is requested from ControlInfoServidor,
    /// whose onImagenCargada event calls FotoCargada back. Slots without an image name are skipped,
    /// and after the third slot the cursor returns to 0.
    /// </summary>
    private void CargarFotos()
    {
        if (noticias[contadorFoto].imagen != null)
        {
            if (!BuscarFotoReource(noticias[contadorFoto].imagen))
            {
                cIS.DescargarImagen(noticias[contadorFoto].imagen);
            }
            else
            {
                FotoCargada();
            }
        }
        else
        {
            contadorFoto++;
            if (contadorFoto < 3)
            {
                CargarFotos();
            }
            else
            {
                contadorFoto = 0;
            }
        }
    }

    /// <summary>
    /// Looks for a bundled copy under ImagenesBarraInferior, using the name up to its first '.'
    /// ("news.jpg" becomes "ImagenesBarraInferior/news"). The result stays in fotoNoticia for
    /// FotoCargada, and any exception counts as not found.
    /// </summary>
    private bool BuscarFotoReource(string nombre)
    {
        try
        {
            fotoNoticia = (Texture)Resources.Load("ImagenesBarraInferior/" + nombre.Split('.')[0]);
            if (fotoNoticia != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (System.Exception)
        {
            return false;
        }

    }

    /// <summary>
    /// Stores the picture for the slot under the cursor: the bundled texture if one was found,
    /// otherwise the downloaded one, which is also written to disk. With neither, or on an
    /// exception, the slot's image name and texture are cleared. Then the next slot is loaded.
    /// </summary>
    private void FotoCargada()
    {
        if (contadorFoto < 3)
        {
            try
            {
                if(fotoNoticia != null)
                {
                    noticias[contadorFoto].textura = fotoNoticia;
                }
                else if(cIS.imagenDeServerNoticia != null)
                {
                    noticias[contadorFoto].textura = cIS.imagenDeServerNoticia;
                    if (noticias[contadorFoto].textura != null)
                    {
                        GuardarFoto(noticias[contadorFoto].imagen);
                    }
                }
                else
                {
                    noticias[contadorFoto].imagen = null;
                    noticias[contadorFoto].textura = null;
                }
            }
            catch
            {
                noticias[contadorFoto].imagen = null;
                noticias[contadorFoto].textura = null;
            }            
            contadorFoto++;
            if (contadorFoto < 3)
            {
                CargarFotos();
            }
            else
            {
                contadorFoto = 0;
                return;
            }
        }
    }

    /// <summary>
    /// Writes the current slot's texture as JPG under the game's Resources data folder. A name that
    /// resolves outside that folder, such as "../x.jpg", is rejected. Any exception leaves the file
    /// unwritten with no report.
    /// </summary>
    void GuardarFoto(string nombre)
    {
        try
        {
            string carpetaBase = System.IO.Path.GetFullPath("Touring Karts_Data/Resources/");
            string txtNombre = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpetaBase, noticias[contadorFoto].imagen));
            if (!txtNombre.StartsWith(carpetaBase, System.StringComparison.Ordinal))
            {
                return;
            }
            byte[] bytes = ((Texture2D)noticias[contadorFoto].textura).EncodeToJPG();
            System.IO.File.WriteAllBytes(txtNombre, bytes);
        }
        catch
        {

        }        
    }

    /// <summary>
    /// Closes card images: im -1 closes every card except the current tab's, im -2 closes all of
    /// them, and any other value closes card im. cerrarActual closes the current tab's card
    /// whatever im is. No animation starts while mostrarImagen is false or the object is inactive.
    /// </summary>
    public void CerrarImagen(int im, bool cerrarActual = false)
    {
		if (!Iniciado)
		{
			return;
		}

        if (!cerrarActual)
        {
            if (im == -1)
            {
                for (int i = 0; i < imagen.Length; i++)
                {
                    if (i != (int)pestanaActual)
                    {
                        if (this.gameObject && this.gameObject.activeInHierarchy && mostrarImagen)
                        {
                            StartCoroutine(AnimCarta(imagen[i].transform.parent.parent, false, i));
                        }
                    }
                }
                return;
            }

            if (im == -2)
            {
                for (int i = 0; i < imagen.Length; i++)
                {
                    if (this.gameObject && this.gameObject.activeInHierarchy && mostrarImagen)
                    {
                        StartCoroutine(AnimCarta(imagen[i].transform.parent.parent, false, i));
                    }
                }
                return;
            }

            if (this.gameObject && this.gameObject.activeInHierarchy && mostrarImagen)
            {
                StartCoroutine(AnimCarta(imagen[im].transform.parent.parent, false, im));
            }
        }
        else
        {
            if (this.gameObject && this.gameObject.activeInHierarchy && mostrarImagen)
            {
                StartCoroutine(AnimCarta(imagen[(int)pestanaActual].transform.parent.parent, false, (int)pestanaActual));
            }
        }
    }
    /// <summary>
    /// Forwards to the tab button at index num, which uses the same numbering as TipoPestana.
    /// </summary>
    void ActivarPestana(int num)
    {
        botones[num].ActivarPestana();
    }

    void PararTexto()
    {
        animMovimiento = false;
    }

    /// <summary>
    /// Corutina para animar la carta dde informacion
    /// </summary>
    /// <param name="tIcono">par1</param>
    /// <param name="estado">par2</param>
    /// <param name="im">par3</param>
    /// <returns>un IEnumerator</returns>
    IEnumerator AnimCarta(Transform tIcono, bool estado, int im)
    {
        float tiempoAnim = 0;
        if (estado)
        {

            yield return new WaitForSeconds(1.5f);            
            if (im == (int)pestanaActual)
            {                
                imagen[im].transform.parent.parent.gameObject.SetActive(true);
                tiempoAnim = 0;

                while (tiempoAnim < 1)
                {
                    if (tiempoAnim >= 1)
                    {
                        tiempoAnim = 1;

                    }
                    tIcono.localScale = new Vector3(1, curvaAnimacionIcono.Evaluate(tiempoAnim), 1);
                    yield return null;
                    tiempoAnim += Time.deltaTime * 2;
                }
            }
        }
        else
        {
            tiempoAnim = 1f;
            while (tiempoAnim > 0)
            {
                if (tiempoAnim <= 0)
                {
                    tiempoAnim = 0;
                }
                tIcono.localScale = new Vector3(1, curvaAnimacionIcono.Evaluate(tiempoAnim), 1);
                yield return null;
                tiempoAnim -= Time.deltaTime * 2;
            }
            imagen[im].transform.parent.parent.gameObject.SetActive(false);
        }
    }
}
