using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Uses managerUI, botones and botonClickado from ManagerPantallaBase; managerUI is the hub through
/// which it reaches the car selector, the player's progress, the cursor controller and the other
/// screens.
/// </summary>
public class ManagerNuevaPantallaTaller : ManagerPantallaBase
{
    /// <summary>
    /// The three states an accessory card can be in. Starting at 1 only shifts the underlying
    /// integers; the code compares these values by name and never casts them.
    /// </summary>
    private enum EstadosCartasAccesorios
    {
        /// <summary>
        /// Not bought yet: the card shows accesorioNoComprado with an unlit border and its price
        /// tag visible.
        /// </summary>
        bloqueada = 1,
        /// <summary>
        /// Bought but not mounted: the card shows the car's own accessory sprite with an unlit
        /// border and no price.
        /// </summary>
        sinEscoger,
        /// <summary>
        /// Bought and mounted: same sprite as sinEscoger but with the lit border.
        /// </summary>
        escogida
    }

    /// <summary>
    /// Cached state of slots 1 to 5 for the car currently shown. They start as bloqueada and are
    /// only correct after ActualizarEstadoAccesorios has run for the current car, so BotonAccesorio
    /// relies on Actualizar having been called after every car change.
    /// </summary>
    EstadosCartasAccesorios estadoAcc1 = EstadosCartasAccesorios.bloqueada;
    EstadosCartasAccesorios estadoAcc2 = EstadosCartasAccesorios.bloqueada;
    EstadosCartasAccesorios estadoAcc3 = EstadosCartasAccesorios.bloqueada;
    EstadosCartasAccesorios estadoAcc4 = EstadosCartasAccesorios.bloqueada;
    EstadosCartasAccesorios estadoAcc5 = EstadosCartasAccesorios.bloqueada;
    /// <summary>
    /// Per-car card sprites. DameImagenCartaAccesorio indexes them with the slot minus one, and
    /// ActualizarImagenDelCoche reads slot 6, so every array a car can select must hold at least
    /// six entries: five accessory cards then the car picture at index 5.
    /// </summary>
    public Sprite[] imagenesAccesoriosAlfaRomeo;
    public Sprite[] imagenesAccesoriosBmw;
    public Sprite[] imagenesAccesoriosBugatti;
    public Sprite[] imagenesAccesoriosCitroen;
    public Sprite[] imagenesAccesoriosCompeticion;
    public Sprite[] imagenesAccesoriosDelorean;
    public Sprite[] imagenesAccesoriosEscarabajo;
    public Sprite[] imagenesAccesoriosFerrari;
    public Sprite[] imagenesAccesoriosFurgo;
    public Sprite[] imagenesAccesoriosGullwing;
    public Sprite[] imagenesAccesoriosJaguar;
    public Sprite[] imagenesAccesoriosKart;
    public Sprite[] imagenesAccesoriosKitt;
    public Sprite[] imagenesAccesoriosLambito;
    public Sprite[] imagenesAccesoriosMcLaren;
    public Sprite[] imagenesAccesoriosMercedes;
    public Sprite[] imagenesAccesoriosMini;
    public Sprite[] imagenesAccesoriosMustang;
    public Sprite[] imagenesAccesoriosRenault;
    public Sprite[] imagenesAccesoriosTestaRossa;

    /// <summary>
    /// Same six-entry layout as the arrays above, chosen for the prefab names that start with F1_.
    /// </summary>
    public Sprite[] imagenesAccesoriosF1_Caballino;
    public Sprite[] imagenesAccesoriosF1_Camel;
    public Sprite[] imagenesAccesoriosF1_Eagle;
    public Sprite[] imagenesAccesoriosF1_Gallus;
    public Sprite[] imagenesAccesoriosF1_German;
    public Sprite[] imagenesAccesoriosF1_GrandToro;
    public Sprite[] imagenesAccesoriosF1_McAlien;
    public Sprite[] imagenesAccesoriosF1_MiniToro;
    public Sprite[] imagenesAccesoriosF1_Olive;
    public Sprite[] imagenesAccesoriosF1_Snake;
    /// <summary>
    /// Border sprites shared by accessory, horn and drift cards; BordeEncendido marks the single
    /// mounted horn, the single mounted drift and every mounted accessory.
    /// </summary>
    public Sprite BordeApagado;
    public Sprite BordeEncendido;
    /// <summary>
    /// Border images for accessory slots 1 to 5, paired by slot with imagenAccesorio1 to
    /// imagenAccesorio5 in ActualizarCartasAccesorios.
    /// </summary>
    public Image bordeAcc1;
    public Image bordeAcc2;
    public Image bordeAcc3;
    public Image bordeAcc4;
    public Image bordeAcc5;
    /// <summary>
    /// True from the start of a left or right car switch until CorotinaCambioDeCoche finishes, so a
    /// second arrow press cannot queue another switch while the platform is still changing.
    /// </summary>
    bool cambiandoDeCoche = false;
    public Image imagenEquipo;
    public Image imagenCartaDerrapes;
    public Image imagenCartaClaxon;
    public Image imagenAccesorio1;
    public Image imagenAccesorio2;
    public Image imagenAccesorio3;
    public Image imagenAccesorio4;
    public Image imagenAccesorio5;
    /// <summary>
    /// Placeholder shown on any accessory card whose state is bloqueada, whatever car is selected.
    /// </summary>
    public Sprite accesorioNoComprado;
    /// <summary>
    /// Car instance standing on the current platform. Its name, including the "(Clone)" suffix,
    /// selects the sprite array in DameImagenCartaAccesorio, and its child paths are searched for
    /// wheels, accessories and the drift preview, so it must be re-read whenever plataformaActual
    /// changes.
    /// </summary>
    public GameObject miCoche;

    /// <summary>
    /// Level bar text, written as "level / max" by ActualizarBarraDeExperiencia.
    /// </summary>
    public TextMeshProUGUI textoBarraProgreso;
    /// <summary>
    /// Level of the shown car, cached by ActualizarBarraDeExperiencia and read by
    /// ActualizarTextoPrecioMejora and MejorarCoche; it is stale until the bar has been refreshed
    /// for the current car.
    /// </summary>
    float nivelDelCoche;
    /// <summary>
    /// Top level. It divides the level to fill the bar and is compared exactly with nivelDelCoche
    /// to show "MAX" and to refuse further upgrades.
    /// </summary>
    float nivelMaximoDelCoche = 20;
    float porcentajeDeBarraDeNivel;
    public Image barraDeProgresoDelCoche;
    public GameObject panelBase;
    public GameObject panelClaxon;
    public GameObject panelDerrape;
    public TextMeshProUGUI textoMejoraPrecio;
    public UnityEngine.UI.Image imagenCoche;

    public TextMeshProUGUI textoPrecioAccesorio1;
    public TextMeshProUGUI textoPrecioAccesorio2;
    public TextMeshProUGUI textoPrecioAccesorio3;
    public TextMeshProUGUI textoPrecioAccesorio4;
    public TextMeshProUGUI textoPrecioAccesorio5;

    public UnityEngine.UI.Image[] imagenesClaxons;
    public TextMeshProUGUI[] textosPreciosClaxons;
    public Sprite claxonBloqueado;
    public Sprite[] spritesClaxons;
    public UnityEngine.UI.Image[] equipadosClaxons;

    public UnityEngine.UI.Image[] imagenesDerrapes;
    public TextMeshProUGUI[] textosPreciosDerrapes;
    public Sprite DerrapesBloqueado;
    public Sprite[] spritesDerrapes;
    public UnityEngine.UI.Image[] equipadosDerrapes;

    public GameObject bloqueoDeCoche;
    public TextMeshProUGUI textoPrecioCoche;
    public UnityEngine.UI.Image imagenLogoEquipo;
    public Sprite logoCaballino;
    public Sprite logoGallus;
    public Sprite logoCamel;
    public Sprite logoGerman;
    public Sprite logoMcAlien;
    public Sprite logoGrandToro;
    public Sprite logoMiniToro;
    public Sprite logoSnake;
    public Sprite logoOlive;
    public Sprite logoEagle;
    public float ultimaXDelUltimoCocheComprado;

    public AudioSource audioSourceDerrapes;
    public AudioClip[] sonidosClaxons;
    public AudioSource audioSourceClaxons;

    /// <summary>
    /// Turns the platform's prefab name into a car number, reads that car's level and fills the
    /// bar. Example: level 5 gives fillAmount 5 / 20 = 0.25 and the text "5 / 20"; at level 20 the
    /// bar is full.
    /// </summary>
    void ActualizarBarraDeExperiencia()
    {
        nivelDelCoche = managerUI.playerProgreso.NivelDelCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name));
        porcentajeDeBarraDeNivel = nivelDelCoche / nivelMaximoDelCoche;
        barraDeProgresoDelCoche.fillAmount = porcentajeDeBarraDeNivel;
        textoBarraProgreso.text = nivelDelCoche.ToString() + " / "+ nivelMaximoDelCoche.ToString();
    }

    /// <summary>
    /// Panels swapped by CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado; exactly one of them is
    /// active after each call.
    /// </summary>
    public GameObject panelCochebloqueado;
    public GameObject panelCocheDesbloqueado;
    /// <summary>
    /// Scratch values written every frame by the two camera coroutines before they are applied to
    /// the camera transform.
    /// </summary>
    float zCamara;
    float yCamara;
    float yCamaraRotacion;
    float zCamaraRotacion;
    float xCamaraRotacion;
    /// <summary>
    /// Which framing the camera is in. Camera moves start only when this flag differs from the new
    /// lock state, so refreshing the same car twice does not restart the animation;
    /// corotinaOnEnable sets it to true so the first unlocked car always animates to the workshop
    /// framing.
    /// </summary>
    bool ultimoCocheEstabaBloqueado;
    public AnimationCurve curvaABlock;
    public AnimationCurve curvaADesBlock;

    /// <summary>
    /// Moves the camera toward transformCamaraTaller in about half a second, since t grows by twice
    /// deltaTime per frame. Height, depth, pitch and roll are lerped from the camera's current
    /// values, so each frame's step builds on the last and the target is reached exactly only where
    /// curvaADesBlock returns 1. Yaw instead goes between the fixed angles 0 and -20: with a curve
    /// value of 0.5 the yaw is -10 degrees.
    /// </summary>
    IEnumerator CorotinaMoverCamaraADesbloquedo()
    {
        float t = 0;
        while (t<1)
        {
            t += Time.deltaTime * 2;
            // Clamping t makes the final frame evaluate the curve at exactly 1 and then ends the
            // loop.
            if (t > 1) t = 1;
            float rotacionYini = 0;
            float rotacionYFi = -20;
            yCamara = Mathf.Lerp(managerUI.selectorCoche.camaraGO.transform.localPosition.y, managerUI.transformCamaraTaller.localPosition.y, curvaADesBlock.Evaluate(t));
            zCamara = Mathf.Lerp(managerUI.selectorCoche.camaraGO.transform.localPosition.z, managerUI.transformCamaraTaller.localPosition.z, curvaADesBlock.Evaluate(t));
            xCamaraRotacion = Mathf.Lerp(managerUI.selectorCoche.camaraGO.transform.localEulerAngles.x, managerUI.transformCamaraTaller.localEulerAngles.x, curvaADesBlock.Evaluate(t));
            yCamaraRotacion = Mathf.Lerp(rotacionYini, rotacionYFi, curvaADesBlock.Evaluate(t));
            zCamaraRotacion = Mathf.Lerp(managerUI.selectorCoche.camaraGO.transform.localEulerAngles.z, managerUI.transformCamaraTaller.localEulerAngles.z, curvaADesBlock.Evaluate(t));

            // Only y and z are replaced; x is kept because the car switching code owns the
            // camera's horizontal position.
            managerUI.selectorCoche.camaraGO.transform.localPosition = new Vector3(managerUI.selectorCoche.camaraGO.transform.localPosition.x, yCamara, zCamara);
            managerUI.selectorCoche.camaraGO.transform.localEulerAngles = new Vector3(xCamaraRotacion, yCamaraRotacion, zCamaraRotacion);
            yield return null;
        }
    }

    /// <summary>
    /// Opposite move, toward transformCamaraCarreraRapida, also about half a second long and with
    /// yaw going from -20 back to 0. Pitch and roll start from the fixed workshop angles rather
    /// than the camera's current ones, while height and depth still start from the current
    /// position.
    /// </summary>
    IEnumerator CorotinaMoverCamaraABloquedo()
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * 2;
            if (t > 1) t = 1;
            float rotacionYini = -20;
            float rotacionYFi = 0;
            yCamara = Mathf.Lerp(managerUI.selectorCoche.camaraGO.transform.localPosition.y, managerUI.transformCamaraCarreraRapida.localPosition.y, curvaABlock.Evaluate(t));
            zCamara = Mathf.Lerp(managerUI.selectorCoche.camaraGO.transform.localPosition.z, managerUI.transformCamaraCarreraRapida.localPosition.z, curvaABlock.Evaluate(t));
            xCamaraRotacion = Mathf.Lerp(managerUI.transformCamaraTaller.localEulerAngles.x, managerUI.transformCamaraCarreraRapida.localEulerAngles.x, curvaABlock.Evaluate(t));
            yCamaraRotacion = Mathf.Lerp(rotacionYini, rotacionYFi, curvaABlock.Evaluate(t));
            zCamaraRotacion = Mathf.Lerp(managerUI.transformCamaraTaller.localEulerAngles.z, managerUI.transformCamaraCarreraRapida.localEulerAngles.z, curvaABlock.Evaluate(t));

            managerUI.selectorCoche.camaraGO.transform.localPosition = new Vector3(managerUI.selectorCoche.camaraGO.transform.localPosition.x, yCamara, zCamara);
            managerUI.selectorCoche.camaraGO.transform.localEulerAngles = new Vector3(xCamaraRotacion, yCamaraRotacion, zCamaraRotacion);
            yield return null;
        }
    }

    /// <summary>
    /// Applies the locked or unlocked look for the current car. An unlocked car gets the unlocked
    /// panel and the "#EquiparCoche" button label; a locked car gets the locked panel, its price in
    /// textoQuieresComprarEsteCoche and the "#BuyThisCar" label. The camera moves only when the
    /// lock state differs from ultimoCocheEstabaBloqueado.
    /// </summary>
    public void CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(bool loTengoDesbloqueado)
    {
        if(loTengoDesbloqueado)
        {
            if(ultimoCocheEstabaBloqueado)
            {
                StartCoroutine(CorotinaMoverCamaraADesbloquedo());
                ultimoCocheEstabaBloqueado = false;
            }
            panelCochebloqueado.SetActive(false);
            panelCocheDesbloqueado.SetActive(true);
            CambiarContenidoBotonComprar("#EquiparCoche");
        }
        else
        {
            if(ultimoCocheEstabaBloqueado==false)
            {
                StartCoroutine(CorotinaMoverCamaraABloquedo());
                ultimoCocheEstabaBloqueado = true;
            }                    
            panelCochebloqueado.SetActive(true);
            panelCocheDesbloqueado.SetActive(false);
            // Price is looked up through the car number derived from the platform's prefab name
            // and shown with a "$" suffix.
            textoQuieresComprarEsteCoche.text = managerUI.playerProgreso.PrecioDelCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name)) + "$";
            CambiarContenidoBotonComprar("#BuyThisCar");
        }
    }

    /// <summary>
    /// Horn numbers are 1-based: horn 1 plays sonidosClaxons[0]. The clip on the shared source is
    /// replaced before Play, so a new press cuts off any horn still sounding.
    /// </summary>
    void ReproducirSonidoClaxon(int numeroClaxon)
    {
        audioSourceClaxons.clip = sonidosClaxons[numeroClaxon - 1];
        audioSourceClaxons.Play();
    }

    public GameObject popUpNoTienesDineroParaEsteCoche;
    public TextMeshProUGUI textoQuieresComprarEsteCoche;

   

    public GameObject popUpNoTienesDinero;

    /// <summary>
    /// Jumps back to the player's own car: snaps the camera x to that car's platform, makes that
    /// platform current and raises it. If no platform in plataformasTaller matches,
    /// DameXCamaraEnFuncionDelCoche returns -1 and the camera goes to x = -1.
    /// </summary>
    public void VolverAlUltimoCocheDesbloqueado()
    {
        ultimaXDelUltimoCocheComprado = DameXCamaraEnFuncionDelCoche(GameManager.instance.DimeMiCoche());
        managerUI.selectorCoche.camaraGO.transform.position = new Vector3(ultimaXDelUltimoCocheComprado, managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
        managerUI.selectorCoche.plataformaActual = managerUI.selectorCoche.EncontrarPlataforma(GameManager.instance.DimeMiCoche());
        // The selector is put in Moviendose before SubirUnaPlataforma, the same state the arrow
        // buttons set before a switch.
        managerUI.selectorCoche.estadoActual = global::JugadorEscogerCoche.Estado.Moviendose;
        managerUI.selectorCoche.SubirUnaPlataforma();
    }

    #region Regalos
    /// <summary>
    /// Opens the workshop on a gift. Accessory and car gifts reload the screen for car number coche
    /// through corotinaOnEnable; horn and drift gifts open their sub-panel instead. The cursor is
    /// moved to a button in botones at an offset from numAccesorio: accessory 2 selects botones[6],
    /// horn 1 selects botones[12], drift 3 selects botones[30].
    /// </summary>
    public void VerRegalo(ManagerPantallaFinalCarrera.EstadoBotonCarta tipoRegalo, int coche, int numAccesorio)
    {
        switch (tipoRegalo)
        {
            case ManagerPantallaFinalCarrera.EstadoBotonCarta.Accesorio:
                {
                    // corotinaOnEnable waits 0.1 s before it changes the car, so the cursor below
                    // moves before the reload has finished.
                    StartCoroutine(corotinaOnEnable(coche));                    
                    managerUI.controladorCursores.CambiarBotonActual(botones[numAccesorio + 4].GetComponent<BotonUICursores>(), ControladorUICursores.Direcciones.ninguna, true, false);
                    break;
                }
            case ManagerPantallaFinalCarrera.EstadoBotonCarta.Coche:
                {
                    StartCoroutine(corotinaOnEnable(coche));
                    break;
                }
            case ManagerPantallaFinalCarrera.EstadoBotonCarta.Claxon:
                {                    
                    AbrirMenuClaxon();
                    managerUI.controladorCursores.CambiarBotonActual(botones[numAccesorio + 11].GetComponent<BotonUICursores>(), ControladorUICursores.Direcciones.ninguna, true, false);
                    break;
                }
            case ManagerPantallaFinalCarrera.EstadoBotonCarta.Derrape:
                {
                    AbrirMenuDerrapes();
                    managerUI.controladorCursores.CambiarBotonActual(botones[numAccesorio + 27].GetComponent<BotonUICursores>(), ControladorUICursores.Direcciones.ninguna, true, false);
                    // Drift gifts also play the particle preview for that drift on miCoche.
                    StartCoroutine(ActualizarDerrape(numAccesorio));
                    break;
                }
        }
    }
    #endregion

    /// <summary>
    /// Sets the team logo from the team that gestorMejoras reports for the platform's car type; a
    /// team not listed here leaves the previous logo in place.
    /// </summary>
    void CambiaLogoDeMiEscuderiaEnFuncionDeMiCoche()
    {
        switch (GameManager.instance.gestorMejoras.DimeMiEquipo(managerUI.selectorCoche.plataformaActual.tipoDeCoche))
        {
            case Equipos.CaballinoTeam:
                {
                    imagenLogoEquipo.sprite = logoCaballino;
                    break;
                }
            case Equipos.GrandToro:
                {
                    imagenLogoEquipo.sprite = logoGrandToro;
                    break;
                }
            case Equipos.CamelTeam:
                {
                    imagenLogoEquipo.sprite = logoCamel;
                    break;
                }
            case Equipos.MCAlien:
                {
                    imagenLogoEquipo.sprite = logoMcAlien;
                    break;
                }
            case Equipos.GermanTeam:
                {
                    imagenLogoEquipo.sprite = logoGerman;
                    break;
                }
            case Equipos.OliveTeam:
                {
                    imagenLogoEquipo.sprite = logoOlive;
                    break;
                }
            case Equipos.SnakeTeam:
                {
                    imagenLogoEquipo.sprite = logoSnake;
                    break;
                }
            case Equipos.GallusTeam:
                {
                    imagenLogoEquipo.sprite = logoGallus;
                    break;
                }
            case Equipos.MiniToro:
                {
                    imagenLogoEquipo.sprite = logoMiniToro;
                    break;
                }
            case Equipos.EagleTeam:
                {
                    imagenLogoEquipo.sprite = logoEagle;
                    break;
                }
        }
    }

    /// <summary>
    /// Chooses the locked or unlocked view for the current car. For a locked car the price is also
    /// written into textoPrecioCoche, so both price texts show the same value.
    /// </summary>
    public void ActualizarCocheDesbloqueado()
    {
        if (managerUI.playerProgreso.TengoDesbloqueadoElCocheLlamado(managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name))
        {
            CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(true);
        }
        else
        {
            CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(false);
            int numeroCoche = managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name);
            textoPrecioCoche.text = managerUI.playerProgreso.PrecioDelCoche(numeroCoche).ToString() + "$";
        }
    }

    /// <summary>
    /// Called only from BotonComprarCoche after its coin check. playerProgreso.ComprarCoche reports
    /// success; on success the screen switches to the unlocked view before the bar, the upgrade
    /// price and the celebration effects are refreshed.
    /// </summary>
    void ComprarCoche()
    {
        int numeroCoche = managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name);
        bool compraRealizada = managerUI.playerProgreso.ComprarCoche(numeroCoche);
        if (compraRealizada)
        {
            ActualizarCocheDesbloqueado();
            managerUI.ActualizarBarraSuperior();
            confeti.Play();
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMenu");
            ActualizarTextoPrecioMejora();
            ActualizarBarraDeExperiencia();
            StartCoroutine(CorotinaChicaAplaude());
        }
        else
        {
            // When the purchase is refused the car is selected anyway through its enum value and
            // the screen returns to the main menu.
            Progreso.PlayerProgreso.instance.SetCocheElegidoPorNumDeEnumerador((int)managerUI.playerProgreso.TipoDeCocheConEsteCodigo(numeroCoche));
            VolverAlMenuPrincipal();
        }
    }

    /// <summary>
    /// Repaints the seven drift cards; index i shows drift i+1. Owned drifts show their sprite and
    /// hide the price tag, and the mounted one also gets the lit border; drifts not owned show
    /// DerrapesBloqueado, their price and the unlit border. Example: if drift 3 is owned and
    /// mounted, index 2 gets BordeEncendido and spritesDerrapes[2].
    /// </summary>
    void ActualizarPreciosDerrapes()
    {
        for (int i = 0; i < 7; i++)
        {
            if (managerUI.playerProgreso.particulasDerrapesDesbloqueados.Contains(i + 1))
            {
                if (Progreso.DataController.instance.GetUltimoDerrapeMontado() == i + 1) //Si el derrape está montado
                {
                    equipadosDerrapes[i].sprite = BordeEncendido;
                    imagenesDerrapes[i].sprite = spritesDerrapes[i];
                    // The price text's parent is the price tag and its grandparent carries
                    // DummyAnimacionBoton; every card must follow that hierarchy.
                    // CompraCarta(true) marks the card as bought.
                    textosPreciosDerrapes[i].transform.parent.gameObject.SetActive(false);
                    textosPreciosDerrapes[i].transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);
                }
                else
                {
                    equipadosDerrapes[i].sprite = BordeApagado;
                    imagenesDerrapes[i].sprite = spritesDerrapes[i];
                    textosPreciosDerrapes[i].transform.parent.gameObject.SetActive(false);
                    textosPreciosDerrapes[i].transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);
                }
            }
            else
            {
                equipadosDerrapes[i].sprite = BordeApagado;
                imagenesDerrapes[i].sprite = DerrapesBloqueado;
                textosPreciosDerrapes[i].transform.parent.gameObject.SetActive(true);
                textosPreciosDerrapes[i].transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(false);
                textosPreciosDerrapes[i].text = managerUI.playerProgreso.PrecioDelDerrape(i + 1).ToString() + "$";
            }
        }
    }
    /// <summary>
    /// Same repaint for the fifteen horn cards, with index i showing horn i+1 and
    /// GetUltimoClaxonMontado choosing the single lit border.
    /// </summary>
    void ActualizarPreciosClaxon()
    {
        for(int i = 0;i<15;i++)
        {
            if(managerUI.playerProgreso.claxonsDesbloqueados.Contains(i+1))
            {
                if(Progreso.DataController.instance.GetUltimoClaxonMontado()==i+1) //Si el claxon está montado
                {
                    equipadosClaxons[i].sprite = BordeEncendido;
                    imagenesClaxons[i].sprite = spritesClaxons[i];
                    textosPreciosClaxons[i].transform.parent.gameObject.SetActive(false);
                    textosPreciosClaxons[i].transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);
                }
                else
                {
                    equipadosClaxons[i].sprite = BordeApagado;
                    imagenesClaxons[i].sprite = spritesClaxons[i];
                    textosPreciosClaxons[i].transform.parent.gameObject.SetActive(false);
                    textosPreciosClaxons[i].transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);
                }
            }
            else
            {
                equipadosClaxons[i].sprite = BordeApagado;
                imagenesClaxons[i].sprite = claxonBloqueado;
                textosPreciosClaxons[i].transform.parent.gameObject.SetActive(true);
                textosPreciosClaxons[i].transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(false);
                textosPreciosClaxons[i].text = managerUI.playerProgreso.PrecioDelClaxon(i + 1).ToString() + "$";
            }
        }
    }
    /// <summary>
    /// Shows the price tag of accessory slot 1 to 5 and marks its card as not bought; any other
    /// slot number does nothing. Relies on the same text, tag and card hierarchy as the horn and
    /// drift cards.
    /// </summary>
    void EncenderPrecioAccesorio(int casilla)
    {
        switch (casilla)
        {
            case 1:
                textoPrecioAccesorio1.transform.parent.gameObject.SetActive(true);
                textoPrecioAccesorio1.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(false);
                break;
            case 2:
                textoPrecioAccesorio2.transform.parent.gameObject.SetActive(true);
                textoPrecioAccesorio2.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(false);
                break;
            case 3:
                textoPrecioAccesorio3.transform.parent.gameObject.SetActive(true);
                textoPrecioAccesorio3.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(false);
                break;
            case 4:
                textoPrecioAccesorio4.transform.parent.gameObject.SetActive(true);
                textoPrecioAccesorio4.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(false);
                break;
            case 5:
                textoPrecioAccesorio5.transform.parent.gameObject.SetActive(true);
                textoPrecioAccesorio5.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(false);
                break;
        }
    }
    /// <summary>
    /// Hides the price tag of slot 1 to 5 and marks its card as bought; any other slot number does
    /// nothing.
    /// </summary>
    void ApagarPrecioAccesorio(int casilla)
    {
        switch (casilla)
        {
            case 1:
                textoPrecioAccesorio1.transform.parent.gameObject.SetActive(false);
                textoPrecioAccesorio1.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);
                break;
            case 2:
                textoPrecioAccesorio2.transform.parent.gameObject.SetActive(false);
                textoPrecioAccesorio2.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);

                break;
            case 3:
                textoPrecioAccesorio3.transform.parent.gameObject.SetActive(false);
                textoPrecioAccesorio3.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);

                break;
            case 4:
                textoPrecioAccesorio4.transform.parent.gameObject.SetActive(false);
                textoPrecioAccesorio4.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);

                break;
            case 5:
                textoPrecioAccesorio5.transform.parent.gameObject.SetActive(false);
                textoPrecioAccesorio5.transform.parent.parent.GetComponent<DummyAnimacionBoton>().CompraCarta(true);

                break;
        }
    }

    /// <summary>
    /// Writes the price for all five slots, owned or not; owned cards simply keep the tag hidden
    /// through ApagarPrecioAccesorio. Prices are looked up by the accessory number built from the
    /// current car and the slot.
    /// </summary>
    void ActualizarPreciosAccesorios()
    {
        textoPrecioAccesorio1.text = managerUI.playerProgreso.PrecioDelAccesorio(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(1)).ToString() + "$";
        textoPrecioAccesorio2.text = managerUI.playerProgreso.PrecioDelAccesorio(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(2)).ToString() + "$";
        textoPrecioAccesorio3.text = managerUI.playerProgreso.PrecioDelAccesorio(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(3)).ToString() + "$";
        textoPrecioAccesorio4.text = managerUI.playerProgreso.PrecioDelAccesorio(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(4)).ToString() + "$";
        textoPrecioAccesorio5.text = managerUI.playerProgreso.PrecioDelAccesorio(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(5)).ToString() + "$";

    }

    /// <summary>
    /// Slot 6 of the per-car sprite array holds the car picture, which is why every such array
    /// needs six entries.
    /// </summary>
    void ActualizarImagenDelCoche()
    {
        imagenCoche.sprite = DameImagenCartaAccesorio(6);            
    }

    /// <summary>
    /// Needs nivelDelCoche refreshed for the current car first, so callers run
    /// ActualizarBarraDeExperiencia before it. At the top level the text is "MAX", otherwise the
    /// next upgrade price with "$".
    /// </summary>
    void ActualizarTextoPrecioMejora()
    {
        int numCoche = managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name);
        if (nivelDelCoche == nivelMaximoDelCoche)
        {
            textoMejoraPrecio.text = "MAX";
        }
        else
        {
            textoMejoraPrecio.text = managerUI.playerProgreso.PrecioMejoraCoche(numCoche).ToString() + "$";
        }
    }

    /// <summary>
    /// Destroys the four current wheel instances and builds new ones from the platform's prefab
    /// name; the destroyed objects disappear at the end of the frame, after the new ones are added.
    /// </summary>
    void ActualizarRuedas()
    {
        EliminarRuedas();
        CrearRuedasNuevas(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name);
    }

    /// <summary>
    /// Time.time of the last successful upgrade; it starts at 0, so the first upgrade is accepted
    /// once 1.5 s of play time have passed.
    /// </summary>
    float tiempoEsperaMejora = 0;
    /// <summary>
    /// Upgrades the shown car when it is below the top level, the 1.5 s cooldown has passed and the
    /// player has the coins. Example: after an upgrade at Time.time 10 the next one is accepted
    /// only after 11.5. Presses at the top level or during the cooldown do nothing, not even the
    /// no-money popup.
    /// </summary>
    public void MejorarCoche()
    {
        if(nivelDelCoche !=nivelMaximoDelCoche)
        {
            if(tiempoEsperaMejora+1.5f < Time.time)
            {
                if (managerUI.playerProgreso.monedas >= managerUI.playerProgreso.PrecioMejoraCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name)))
                {
                    managerUI.playerProgreso.MejorarCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name));
                    // The bar is refreshed before the price text so the "MAX" check sees the new
                    // level.
                    ActualizarBarraDeExperiencia();
                    ActualizarTextoPrecioMejora();
                    managerUI.ActualizarBarraSuperior();
                    confeti.Play();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMenu");
                    StartCoroutine(CorotinaChicaAplaude());
                    // The cooldown restarts only on success; a refusal for lack of coins leaves it
                    // as it was.
                    tiempoEsperaMejora = Time.time;
                }
                else
                {
                    AbrirMenuNoTienesDinero();
                }
            }
        }        
    }

    /// <summary>
    /// Pushes the saved mounted flag of slots 1 to 5 of the current car onto the 3D model, then has
    /// the selector refresh through ActualizarAccesoriosVolanteDios.
    /// </summary>
    public void ActualizarAccesoriosCoche()
    {
        bool[] accesoriosMontados = new bool[5];
        for (int i = 0; i < 5; i++)
        {
            accesoriosMontados[i] = Progreso.DataController.instance.AccesorioMontadoPorDefecto(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(i + 1));
        }
        managerUI.mejorasTaller.personalizarAccesoriosCoche(miCoche, accesoriosMontados[0], accesoriosMontados[1], accesoriosMontados[2], accesoriosMontados[3], accesoriosMontados[4], false);
        managerUI.selectorCoche.ActualizarAccesoriosVolanteDios();
    }

    /// <summary>
    /// Recomputes the five cached card states from saved data. Ownership is checked first, so an
    /// accessory flagged as mounted but not owned still reads as bloqueada; owned and mounted gives
    /// escogida, owned only gives sinEscoger.
    /// </summary>
    void ActualizarEstadoAccesorios()
    {
        EstadosCartasAccesorios EstadoDeLaCasilla(int casilla)
        {
            int numeroAccesorio = DimeNumeroDeAccesorioEnFuncionDeLaCasilla(casilla);
            if (!managerUI.playerProgreso.accesoriosDesbloqueados.Contains(numeroAccesorio))
                return EstadosCartasAccesorios.bloqueada;
            if (Progreso.DataController.instance.AccesorioMontadoPorDefecto(numeroAccesorio))
                return EstadosCartasAccesorios.escogida;
            return EstadosCartasAccesorios.sinEscoger;
        }

        estadoAcc1 = EstadoDeLaCasilla(1);
        estadoAcc2 = EstadoDeLaCasilla(2);
        estadoAcc3 = EstadoDeLaCasilla(3);
        estadoAcc4 = EstadoDeLaCasilla(4);
        estadoAcc5 = EstadoDeLaCasilla(5);
    }

    /// <summary>
    /// Returns the card sprite for slot numeroAccesorio (1-based) from the array chosen by
    /// miCoche's instance name, which includes "(Clone)". An unmatched name falls back to one fixed
    /// sprite, index 1 of a single array, whatever slot was asked for.
    /// </summary>
    Sprite DameImagenCartaAccesorio(int numeroAccesorio)
    {
        Sprite[] imagenes = null;
        switch (miCoche.name)
        {
            case "Lambito(Clone)": imagenes = imagenesAccesoriosLambito; break;
            case "AlfaRomeo(Clone)": imagenes = imagenesAccesoriosAlfaRomeo; break;
            case "Bmw(Clone)": imagenes = imagenesAccesoriosBmw; break;
            case "Bugatti(Clone)": imagenes = imagenesAccesoriosBugatti; break;
            case "Citroen2Caballos(Clone)": imagenes = imagenesAccesoriosCitroen; break;
            case "Competicion(Clone)": imagenes = imagenesAccesoriosCompeticion; break;
            case "Delorean(Clone)": imagenes = imagenesAccesoriosDelorean; break;
            case "Escarabajo(Clone)": imagenes = imagenesAccesoriosEscarabajo; break;
            case "Ferrari(Clone)": imagenes = imagenesAccesoriosFerrari; break;
            case "Furgo(Clone)": imagenes = imagenesAccesoriosFurgo; break;
            case "Gullwing(Clone)": imagenes = imagenesAccesoriosGullwing; break;
            case "JaguarCoupe(Clone)": imagenes = imagenesAccesoriosJaguar; break;
            case "Kart(Clone)": imagenes = imagenesAccesoriosKart; break;
            case "KITT(Clone)": imagenes = imagenesAccesoriosKitt; break;
            case "McLaren(Clone)": imagenes = imagenesAccesoriosMcLaren; break;
            case "MercedesAMG(Clone)": imagenes = imagenesAccesoriosMercedes; break;
            case "Mini(Clone)": imagenes = imagenesAccesoriosMini; break;
            case "Mustang(Clone)": imagenes = imagenesAccesoriosMustang; break;
            case "RenaultCopaTurbo(Clone)": imagenes = imagenesAccesoriosRenault; break;
            case "TestaRossa(Clone)": imagenes = imagenesAccesoriosTestaRossa; break;
            case "F1_Caballino(Clone)": imagenes = imagenesAccesoriosF1_Caballino; break;
            case "F1_Camel(Clone)": imagenes = imagenesAccesoriosF1_Camel; break;
            case "F1_Eagle(Clone)": imagenes = imagenesAccesoriosF1_Eagle; break;
            case "F1_Gallus(Clone)": imagenes = imagenesAccesoriosF1_Gallus; break;
            case "F1_German(Clone)": imagenes = imagenesAccesoriosF1_German; break;
            case "F1_GrandToro(Clone)": imagenes = imagenesAccesoriosF1_GrandToro; break;
            case "F1_McAlien(Clone)": imagenes = imagenesAccesoriosF1_McAlien; break;
            case "F1_MiniToro(Clone)": imagenes = imagenesAccesoriosF1_MiniToro; break;
            case "F1_Olive(Clone)": imagenes = imagenesAccesoriosF1_Olive; break;
            case "F1_Snake(Clone)": imagenes = imagenesAccesoriosF1_Snake; break;
        }
        if (imagenes == null)
            return imagenesAccesoriosBmw[1];
        return imagenes[numeroAccesorio - 1];
    }

    /// <summary>
    /// Paints the five accessory cards from the cached states, so ActualizarEstadoAccesorios must
    /// run first, as Actualizar and BotonAccesorio do.
    /// </summary>
    void ActualizarCartasAccesorios()
    {
        // Sets border, image and price tag of one card; the slot number picks both the sprite and
        // the price tag to switch.
        void ActualizarCarta(EstadosCartasAccesorios estado, Image borde, Image imagen, int casilla)
        {
            switch (estado)
            {
                case EstadosCartasAccesorios.bloqueada:
                    borde.sprite = BordeApagado;
                    imagen.sprite = accesorioNoComprado;
                    EncenderPrecioAccesorio(casilla);
                    break;
                case EstadosCartasAccesorios.sinEscoger:
                    borde.sprite = BordeApagado;
                    imagen.sprite = DameImagenCartaAccesorio(casilla);
                    ApagarPrecioAccesorio(casilla);
                    break;
                case EstadosCartasAccesorios.escogida:
                    borde.sprite = BordeEncendido;
                    imagen.sprite = DameImagenCartaAccesorio(casilla);
                    ApagarPrecioAccesorio(casilla);
                    break;
            }
        }

        ActualizarCarta(estadoAcc1, bordeAcc1, imagenAccesorio1, 1);
        ActualizarCarta(estadoAcc2, bordeAcc2, imagenAccesorio2, 2);
        ActualizarCarta(estadoAcc3, bordeAcc3, imagenAccesorio3, 3);
        ActualizarCarta(estadoAcc4, bordeAcc4, imagenAccesorio4, 4);
        ActualizarCarta(estadoAcc5, bordeAcc5, imagenAccesorio5, 5);
    }

    /// <summary>
    /// Builds the accessory number as the car number, a "0" and the slot, joined as text and
    /// parsed. Example: car 12, slot 3 gives "1203", which is 1203; car 0, slot 1 gives "001",
    /// which parses to 1. Returns 0 while no platform is selected.
    /// </summary>
    public int DimeNumeroDeAccesorioEnFuncionDeLaCasilla(int casilla)
    {
        int numeroAccesorio = 0;
        if (managerUI.selectorCoche.plataformaActual == null)
            return numeroAccesorio;
        int numeroCoche = managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheAInstanciar.name);
        numeroAccesorio = int.Parse(numeroCoche.ToString() + "0" + casilla.ToString());
        return numeroAccesorio;
    }

    /// <summary>
    /// Buys the accessory of slot 1 to 5 of the current car if its price does not exceed the
    /// player's coins, marks the slot escogida and saves it as mounted, then plays the celebration.
    /// Without enough coins it opens the no-money popup; a slot outside 1 to 5 buys nothing. The
    /// top bar is refreshed in every case.
    /// </summary>
    void ComprarAccesorio(int casillaAccesorio)
    {
        int numeroAccesorio = DimeNumeroDeAccesorioEnFuncionDeLaCasilla(casillaAccesorio);
        if (casillaAccesorio >= 1 && casillaAccesorio <= 5)
        {
            if (managerUI.playerProgreso.PrecioDelAccesorio(numeroAccesorio) <= managerUI.playerProgreso.monedas)
            {
                managerUI.playerProgreso.ComprarAccesorio(numeroAccesorio);
                switch (casillaAccesorio)
                {
                    case 1: estadoAcc1 = EstadosCartasAccesorios.escogida; break;
                    case 2: estadoAcc2 = EstadosCartasAccesorios.escogida; break;
                    case 3: estadoAcc3 = EstadosCartasAccesorios.escogida; break;
                    case 4: estadoAcc4 = EstadosCartasAccesorios.escogida; break;
                    case 5: estadoAcc5 = EstadosCartasAccesorios.escogida; break;
                }
                Progreso.DataController.instance.HeMontadoEsteAccesorioPorDefecto(numeroAccesorio, true);
                confeti.Play();
                ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMenu");
                StartCoroutine(CorotinaChicaAplaude());
            }
            else
            {
                AbrirMenuNoTienesDinero();
            }
        }
        managerUI.ActualizarBarraSuperior();
    }

    /// <summary>
    /// True when the accessory number is in the player's unlocked list.
    /// </summary>
    bool TengoCompradoEsteAccesorio(int numeroAccesorio)
    {
        return managerUI.playerProgreso.accesoriosDesbloqueados.Contains(numeroAccesorio);
    }

    /// <summary>
    /// Looks up the platform rotation that puts a given accessory slot in view. The car name is the
    /// prefab name without "(Clone)", as ParaRotacionDePlataformaYRotalaParaAccesorio passes it. An
    /// unknown name or a slot outside 1 to 5 gives 0.
    /// </summary>
    public float DameRotacionDeLaPlataformaParaEsteAccesorio(string nombreCoche, int numeroAccesorio)
    {
        float rotacionNecesaria = 0;
        switch (nombreCoche)
        {
            case "Lambito":
                {
                    rotacionNecesaria = numeroAccesorio switch
                    {
                        1 => 288,
                        2 => 277.3f,
                        3 => 280.46f,
                        4 => 106.82f,
                        5 => 106.82f,
                        _ => 0,
                    };
                    break;
                }
            case "Bugatti":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 217.6f,
                        2 => 180,
                        3 => 58.5f,
                        4 => 72.6f,
                        5 => 117f,
                        _ => 0,
                    });
                    break;
                }
            case "Competicion":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 357,
                        2 => 65.5f,
                        3 => 96.3f,
                        4 => 182.2f,
                        5 => 97.1f,
                        _ => 0,
                    });
                    break;
                }
            case "Delorean":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 291.1f,
                        2 => 156.6f,
                        3 => 75.29f,
                        4 => 258,
                        5 => 349.09f,
                        _ => 0,
                    });
                    break;
                }
            case "Ferrari":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 345.7f,
                        2 => 289.5f,
                        3 => 253.9f,
                        4 => 116.7f,
                        5 => 295.9f,
                        _ => 0,
                    });
                    break;
                }
            case "Furgo":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 12.8f,
                        2 => 95.7f,
                        3 => 154.1f,
                        4 => 190.4f,
                        5 => 134.83f,
                        _ => 0,
                    });
                    break;
                }
            case "Kart":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 67.7f,
                        2 => 117.2f,
                        3 => 13.2f,
                        4 => 103.86f,
                        5 => 84.63f,
                        _ => 0,
                    });
                    break;
                }
            case "Mini":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 13.3f,
                        2 => 5,
                        3 => 183.1f,
                        4 => 81,
                        5 => 116.4f,
                        _ => 0,
                    });
                    break;
                }
            case "Mustang":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 339.8f,
                        2 => 277.3f,
                        3 => 246.2f,
                        4 => 279.3f,
                        5 => 97.6f,
                        _ => 0,
                    });
                    break;
                }
            case "Bmw":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 180.8f,
                        2 => 72.4f,
                        3 => 355.3f,
                        4 => 188.3f,
                        5 => 100.95f,
                        _ => 0,
                    });
                    break;
                }
            case "Escarabajo":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 11.6f,
                        2 => 184.4f,
                        3 => 287.8f,
                        4 => 212.6f,
                        5 => 190.7f,
                        _ => 0,
                    });
                    break;
                }
            case "JaguarCoupe":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 100.3f,
                        2 => 278.9f,
                        3 => 199.9f,
                        4 => 90.9f,
                        5 => 214,
                        _ => 0,
                    });
                    break;
                }
            case "TestaRossa":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 189.5f,
                        2 => 63.4f,
                        3 => 161.2f,
                        4 => 192.7f,
                        5 => 10.4f,
                        _ => 0,
                    });
                    break;
                }
            case "MercedesAMG":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 300f,
                        2 => 290.4f,
                        3 => 264.7f,
                        4 => 157.5f,
                        5 => 201.06f,
                        _ => 0,
                    });
                    break;
                }
            case "Citroen2Caballos":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 179.6f,
                        2 => 271.1f,
                        3 => 88.8f,
                        4 => 235.9f,
                        5 => 293.2f,
                        _ => 0,
                    });
                    break;
                }
            case "KITT":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 69.21f,
                        2 => 76.2f,
                        3 => 2.8f,
                        4 => 75.5f,
                        5 => 177.6f,
                        _ => 0,
                    });
                    break;
                }
            case "RenaultCopaTurbo":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 272.1f,
                        2 => 298f,
                        3 => 283.6f,
                        4 => 103.2f,
                        5 => 107.59f,
                        _ => 0,
                    });
                    break;
                }
            case "McLaren":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 179,
                        2 => 110.3f,
                        3 => 98,
                        4 => 239.9f,
                        5 => 14.7f,
                        _ => 0,
                    });
                    break;
                }
            case "Gullwing":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 18.5f,
                        2 => 13.3f,
                        3 => 83.6f,
                        4 => 194.5f,
                        5 => 125.8f,
                        _ => 0,
                    });
                    break;
                }
            case "AlfaRomeo":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 261.6f,
                        2 => 169.5f,
                        3 => 154.1f,
                        4 => 279.1f,
                        5 => 244.7f,
                        _ => 0,
                    });
                    break;
                }               
            // Every F1_ car shares the values for slots 2 to 5 (102.9, 351.82, 193, 100.3); they
            // differ only in slot 1.
            case "F1_Camel":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 25.43f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_Eagle":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 =>193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_Gallus":
                {
                    rotacionNecesaria =  (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_McAlien":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_MiniToro":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_Olive":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 84.3f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_Snake":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_GrandToro":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_Caballino":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
            case "F1_German":
                {
                    rotacionNecesaria = (numeroAccesorio switch
                    {
                        1 => 0f,
                        2 => 102.9f,
                        3 => 351.82f,
                        4 => 193,
                        5 => 100.3f,
                        _ => 0,
                    });
                    break;
                }
        }

        // Stays 0 when neither the name nor the slot matched.
        return rotacionNecesaria;
    }

    /// <summary>
    /// Scratch values shared by both accessory animations. Each coroutine writes and applies them
    /// in the same step, so overlapping animations do not read each other's values.
    /// </summary>
    float alturaAccesorio;
    float escalaAccesorio;
    public AnimationCurve curvaAccesorio;
    public ParticleSystem particulasAccesorio;
    /// <summary>
    /// Drops an accessory into place in about one second: scale goes from ten times its starting
    /// scale down to the starting scale and height from 3 units above down to the starting height,
    /// both following curvaAccesorio. Example: starting scale 1 and height 0 give scale 10 and
    /// height 3 where the curve is 0, and scale 1 and height 0 where it is 1. The starting values
    /// are read when the coroutine starts.
    /// </summary>
    public IEnumerator AnimacionAccesorio(GameObject accesorio)
    {
        float tAccesorio = 0;
        float alturaBaseAccesorio = accesorio.transform.position.y;
        float escalaBaseAccesorio = accesorio.transform.localScale.x;
        while (tAccesorio < 1)
        {
            // Multiplying by 1 keeps the run at one second of game time; the factor is where the
            // speed would change.
            tAccesorio += Time.deltaTime*1;
            if (tAccesorio > 1) tAccesorio = 1;
            escalaAccesorio = Mathf.Lerp(escalaBaseAccesorio*10, escalaBaseAccesorio, curvaAccesorio.Evaluate(tAccesorio));
            accesorio.transform.localScale = new Vector3(escalaAccesorio, escalaAccesorio, escalaAccesorio);

            alturaAccesorio = Mathf.Lerp(alturaBaseAccesorio + 3, alturaBaseAccesorio, curvaAccesorio.Evaluate(tAccesorio));
            accesorio.transform.position = new Vector3(accesorio.transform.position.x, alturaAccesorio, accesorio.transform.position.z);
            yield return null;
        }
    }

    /// <summary>
    /// Reverse of AnimacionAccesorio: the accessory grows to ten times its scale and rises 3 units
    /// over about one second, then is put back to its starting scale and height.
    /// </summary>
    public IEnumerator AnimacionAccesorioInversa(GameObject accesorio)
    {
        float tAccesorio = 0;
        float alturaBaseAccesorio = accesorio.transform.position.y;
        float escalaBaseAccesorio = accesorio.transform.localScale.x;
        while (tAccesorio < 1)
        {
            tAccesorio += Time.deltaTime * 1;
            if (tAccesorio > 1)
            {
                accesorio.transform.localScale = new Vector3(escalaBaseAccesorio, escalaBaseAccesorio, escalaBaseAccesorio);
                tAccesorio = 1;
            }
            escalaAccesorio = Mathf.Lerp(escalaBaseAccesorio, escalaBaseAccesorio * 10, curvaAccesorio.Evaluate(tAccesorio));
            accesorio.transform.localScale = new Vector3(escalaAccesorio, escalaAccesorio, escalaAccesorio);

            alturaAccesorio = Mathf.Lerp(alturaBaseAccesorio, alturaBaseAccesorio + 3, curvaAccesorio.Evaluate(tAccesorio));
            accesorio.transform.position = new Vector3(accesorio.transform.position.x, alturaAccesorio, accesorio.transform.position.z);
            yield return null;
        }
        // Restoring the starting transform leaves the object ready for the next time
        // AnimacionAccesorio drops it in.
        accesorio.transform.localScale = new Vector3(escalaBaseAccesorio, escalaBaseAccesorio, escalaBaseAccesorio);
        accesorio.transform.position = new Vector3(accesorio.transform.position.x, alturaBaseAccesorio, accesorio.transform.position.z);
    }
    
    /// <summary>
    /// Looks up the localized text for key through LanguageManager and writes it onto the buy
    /// button label.
    /// </summary>
    public void CambiarContenidoBotonComprar(string key)
    {
        botonComprar.text = LanguageManager.instance.DameTexto(key, botonComprar);
    }

    /// <summary>
    /// Rotates the current platform to the angle given by
    /// DameRotacionDeLaPlataformaParaEsteAccesorio. The rotation coroutine is started on this
    /// component, so Unity stops it if this screen's object is deactivated mid-turn.
    /// </summary>
    public void ParaRotacionDePlataformaYRotalaParaAccesorio(int numeroAccesorio)
    {
        float rotacion = DameRotacionDeLaPlataformaParaEsteAccesorio(managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name, numeroAccesorio);
        StartCoroutine(managerUI.selectorCoche.plataformaActual.RotarPlataformaParaAccesorio(rotacion));
    }

    /// <summary>
    /// Celebration particles played after every successful purchase or upgrade.
    /// </summary>
    public ParticleSystem confeti;
    /// <summary>
    /// Current drift preview object on miCoche; ActualizarDerrape destroys it and stores the
    /// replacement here.
    /// </summary>
    public GameObject instanciaDeLasParticulas;

    public TextMeshProUGUI botonComprar;
    /// <summary>
    /// Previews drift numeroDerrape on miCoche. The number picks the prefab name in bundle
    /// "dinamicas" (1 "standard" through 7 "flores", any other number keeps "Municion"). The old
    /// preview is destroyed, the new one is attached to the car at zero local position and rotation
    /// and put in menu mode, then the drift starts, lasts esperaDerrape (2 s) and ends.
    /// </summary>
    public IEnumerator ActualizarDerrape(int numeroDerrape)
    {
        string nombreTurbo = "Municion";
        switch (numeroDerrape)
        {
            case 1: nombreTurbo = "standard"; break;
            case 2: nombreTurbo = "money"; break;
            case 3: nombreTurbo = "bullets"; break;
            case 4: nombreTurbo = "confeti"; break;
            case 5: nombreTurbo = "burbujas"; break;
            case 6: nombreTurbo = "estrellas"; break;
            case 7: nombreTurbo = "flores"; break;
        }

        
        Destroy(instanciaDeLasParticulas);
        instanciaDeLasParticulas = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombreTurbo);
        // Parenting to miCoche makes the preview follow the car and be destroyed with it when the
        // car instance goes.
        instanciaDeLasParticulas.transform.parent = miCoche.transform;
        instanciaDeLasParticulas.transform.localPosition = Vector3.zero;
        instanciaDeLasParticulas.transform.localEulerAngles = Vector3.zero;
        ControladorParticulasDerrape controlador = instanciaDeLasParticulas.GetComponent<ControladorParticulasDerrape>();
        controlador.estoyEnMenu = true;

        // One prefab name gets its own flag on the controller; every other car gets it cleared so
        // a reused controller does not keep a stale value.
        if (miCoche.name== "Delorean(Clone)")
        {
            controlador.soyDeloreanMenu = true;
        }
        else
        {
            controlador.soyDeloreanMenu = false;
        }

        controlador.ColocarParticulasEnSuSitio(miCoche);
        controlador.InicioDerrape(true);
        yield return esperaDerrape;        
        controlador.FinDerrape(true, false);
    }

    /// <summary>
    /// Cached waits reused by every run: 3 s of applause and 2 s of drift preview.
    /// </summary>
    public WaitForSeconds esperaChica = new WaitForSeconds(3);
    public WaitForSeconds esperaDerrape = new WaitForSeconds(2);
    /// <summary>
    /// Plays the applause on animacionesChica for 3 s, then returns it to Idle. Each purchase
    /// starts its own run, and each run sets Idle when its own wait ends.
    /// </summary>
    public IEnumerator CorotinaChicaAplaude()
    {
        managerUI.animacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Aplaudiendo);
        yield return esperaChica;
        managerUI.animacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
    }

    public void AbrirMenuNoTienesDinero()
    {
        managerUI.ActivarPanelSinDinero();
    }

    public void CerrarMenuNoTienesDinero()
    {
        managerUI.CerrarPopUpNoTienesDinero();
    }

    /// <summary>
    /// Builds the sound key from the particle type and a random suffix; Random.Range with int
    /// bounds excludes the maximum, so the suffix is 1 or 2, as in "turboDerrapeMoney02". A type
    /// without a case here leaves the key empty. Looping is turned off before the key is played on
    /// audioSourceDerrapes.
    /// </summary>
    void SonidoDerrapes(ControladorParticulasDerrape.TipoParticula miTipoDeParticula)
    {
        string sonido = "";
        switch (miTipoDeParticula)
        {
            case ControladorParticulasDerrape.TipoParticula.standard:
                {
                    sonido = "turboDerrapeEstandard0" + Random.Range(1, 3).ToString();
                    break;
                }
            case ControladorParticulasDerrape.TipoParticula.money:
                {
                    sonido = "turboDerrapeMoney0" + Random.Range(1, 3).ToString();
                    break;
                }
            case ControladorParticulasDerrape.TipoParticula.bullets:
                {
                    sonido = "turboDerrapeBullets0" + Random.Range(1, 3).ToString();
                    break;
                }
            case ControladorParticulasDerrape.TipoParticula.confeti:
                {
                    sonido = "turboDerrapeConfeti0" + Random.Range(1, 3).ToString();
                    break;
                }
            case ControladorParticulasDerrape.TipoParticula.burbujas:
                {
                    sonido = "turboDerrapeBurbujas0" + Random.Range(1, 3).ToString();
                    break;
                }
            case ControladorParticulasDerrape.TipoParticula.estrellas:
                {
                    sonido = "turboDerrapeEstrellas0" + Random.Range(1, 3).ToString();
                    break;
                }
        }
        audioSourceDerrapes.loop = false;
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSourceDerrapes, sonido);        
    }

    /// <summary>
    /// Maps drift numbers 1 to 7 to particle types for SonidoDerrapes; any other number gives
    /// standard.
    /// </summary>
    ControladorParticulasDerrape.TipoParticula GetTipoParticula(int num)
    {
        switch(num)
        {
            case 1:
                {
                    return ControladorParticulasDerrape.TipoParticula.standard;
                }
            case 2:
                {
                    return ControladorParticulasDerrape.TipoParticula.money;
                }
            case 3:
                {
                    return ControladorParticulasDerrape.TipoParticula.bullets;
                }
            case 4:
                {
                    return ControladorParticulasDerrape.TipoParticula.burbujas;
                }
            case 5:
                {
                    return ControladorParticulasDerrape.TipoParticula.flores;
                }
            case 6:
                {
                    return ControladorParticulasDerrape.TipoParticula.estrellas;
                }
            case 7:
                {
                    return ControladorParticulasDerrape.TipoParticula.confeti;
                }
        }
        return ControladorParticulasDerrape.TipoParticula.standard;
    }

    /// <summary>
    /// Set by BotonAccesorio: true when the press unmounted an accessory, so the model refresh
    /// waits for the reverse animation instead of running at once.
    /// </summary>
    public bool espera;

    #region Clickado
    /// <summary>
    /// Owned and not mounted: saves it as mounted, repaints the cards, plays its sound and previews
    /// it. Owned and already mounted: nothing happens. Not owned: ComprarDerrape buys it and
    /// repaints, and the preview and sound play only if the purchase succeeded.
    /// </summary>
    public void BotonDerrape(int numeroDerrape)
    {
        if (managerUI.playerProgreso.particulasDerrapesDesbloqueados.Contains(numeroDerrape))
        {
            if (Progreso.DataController.instance.GetUltimoDerrapeMontado() != numeroDerrape) //Si no está montado el derrape ---> acutalizar el derrape
            {
                Progreso.DataController.instance.SetUltimoDerrapeMontado(numeroDerrape);
                ActualizarPreciosDerrapes();
                SonidoDerrapes(GetTipoParticula(numeroDerrape));
                StartCoroutine(ActualizarDerrape(numeroDerrape));
            }
        }
        else //Comprar y actualizar derrape
        {
            if(ComprarDerrape(numeroDerrape))
            {
                StartCoroutine(ActualizarDerrape(numeroDerrape));
                SonidoDerrapes(GetTipoParticula(numeroDerrape));
            }
        }
    }
    /// <summary>
    /// Owned and not mounted: saves it as mounted, repaints the cards and plays it. Owned horns
    /// keep reproducirSonido true, so the final check plays the horn again whether or not it was
    /// just mounted. An unowned horn is bought through ComprarClaxon and is heard only if the
    /// purchase succeeded.
    /// </summary>
    public void BotonClaxon(int numeroClaxon)
    {

        bool reproducirSonido = true;
        if (managerUI.playerProgreso.claxonsDesbloqueados.Contains(numeroClaxon))
        {
            if (Progreso.DataController.instance.GetUltimoClaxonMontado() != numeroClaxon) //Si no está montado el claxon ---> acutalizar el claxon
            {
                Progreso.DataController.instance.SetUltimoClaxonMontado(numeroClaxon);
                ActualizarPreciosClaxon();
                ReproducirSonidoClaxon(numeroClaxon);
            }
        }
        else //Comprar y actualizar claxon
        {
            reproducirSonido = ComprarClaxon(numeroClaxon);
        }
        if (reproducirSonido)
            ReproducirSonidoClaxon(numeroClaxon);
    }
    /// <summary>
    /// Handles a click on accessory slot 1 to 5 by its cached state: bloqueada buys then equips,
    /// sinEscoger equips, escogida starts the unmount and clears comprado. Afterwards states and
    /// cards are recomputed from saved data, the model is refreshed at once or one second later
    /// when unmounting, and wheel accessories also swap the wheels. A slot outside 1 to 5 matches
    /// no case, leaves espera at its previous value and comprado true.
    /// </summary>
    public void BotonAccesorio(int casilla)
    {
        bool comprado = true;
        switch (casilla)
        {
            case 1:
                {
                    if (estadoAcc1 == EstadosCartasAccesorios.bloqueada)
                    {
                        ComprarAccesorio(casilla);
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else if (estadoAcc1 == EstadosCartasAccesorios.sinEscoger)
                    {
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else
                    {
                        espera = true;
                        StartCoroutine(DesEquiparAccesorio(casilla));
                        comprado = false;
                    }
                    break;
                }
            case 2:
                {
                    if (estadoAcc2 == EstadosCartasAccesorios.bloqueada)
                    {
                        ComprarAccesorio(casilla);
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else if (estadoAcc2 == EstadosCartasAccesorios.sinEscoger)
                    {
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else
                    {
                        espera = true;

                        StartCoroutine(DesEquiparAccesorio(casilla));
                        comprado = false;
                    }
                    break;
                }
            case 3:
                {
                    if (estadoAcc3 == EstadosCartasAccesorios.bloqueada)
                    {
                        ComprarAccesorio(casilla);
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else if (estadoAcc3 == EstadosCartasAccesorios.sinEscoger)
                    {
                        EquiparAccesorio(casilla);
                        espera = false;

                    }
                    else
                    {
                        espera = true;
                        StartCoroutine(DesEquiparAccesorio(casilla));
                        comprado = false;

                    }
                    break;
                }
            case 4:
                {
                    if (estadoAcc4 == EstadosCartasAccesorios.bloqueada)
                    {
                        ComprarAccesorio(casilla);
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else if (estadoAcc4 == EstadosCartasAccesorios.sinEscoger)
                    {
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else
                    {
                        espera = true;
                        StartCoroutine(DesEquiparAccesorio(casilla));
                        comprado = false;
                    }
                    break;
                }
            case 5:
                {
                    if (estadoAcc5 == EstadosCartasAccesorios.bloqueada)
                    {
                        ComprarAccesorio(casilla);
                        EquiparAccesorio(casilla);
                        espera = false;
                    }
                    else if (estadoAcc5 == EstadosCartasAccesorios.sinEscoger)
                    {
                        EquiparAccesorio(casilla);
                        espera = false;

                    }
                    else
                    {
                        espera = true;
                        StartCoroutine(DesEquiparAccesorio(casilla));
                        comprado = false;

                    }
                    break;
                }
        }
        // Recomputing from saved data here replaces whatever ComprarAccesorio wrote into the
        // cache, so the cards show only what was actually bought and mounted.
        ActualizarEstadoAccesorios();
        ActualizarCartasAccesorios();
        if (espera)
            StartCoroutine(CorotinaCambioAccesorios());
        else
            ActualizarAccesoriosCoche();
        // Wheel accessories are swapped on the platform's car type with comprado telling whether
        // they were put on or taken off; the wheel meshes are rebuilt half a second later in
        // corotinaRueda.
        if (managerUI.mejorasTaller.DimeSiEsteAccesorioEsUnaRueda(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(casilla)))
        {
            managerUI.mejorasTaller.CambiarRuedasDeAccesorios(managerUI.selectorCoche.plataformaActual.tipoDeCoche, comprado);
            StartCoroutine(corotinaRueda());
        }
    }
    /// <summary>
    /// After 0.5 s regenerates the wheel types, then destroys and recreates the four wheels of
    /// miCoche.
    /// </summary>
    IEnumerator corotinaRueda()
    {
        yield return new WaitForSeconds(.5f);
        managerUI.mejorasTaller.CrearTiposDeRueda();
        ActualizarRuedas();
    }

    /// <summary>
    /// One second after an unmount, pushes the saved accessory flags to the model so the reverse
    /// animation can play first.
    /// </summary>
    IEnumerator CorotinaCambioAccesorios()
    {
        yield return new WaitForSeconds(1);
        ActualizarAccesoriosCoche();
    }
    /// <summary>
    /// Moves to the next platform unless the current one has index 19 or higher or a switch is
    /// running. The camera slides 5 units right through the selector's own camera animation while
    /// CorotinaCambioDeCoche lowers the platform and refreshes the screen; botonClickado stays true
    /// until that coroutine ends.
    /// </summary>
    public void CambiarCocheDerecha()
    {
        if (botonClickado == false)
        {
            if (managerUI.selectorCoche.plataformaActual.indexPlataforma < 19 && cambiandoDeCoche == false)
            {
                botonClickado = true;
                managerUI.selectorCoche.estadoActual = global::JugadorEscogerCoche.Estado.Moviendose;
                StartCoroutine(managerUI.selectorCoche.AnimacionMovimientoCamara(managerUI.selectorCoche.camaraGO.transform.position.x, managerUI.selectorCoche.camaraGO.transform.position.x + 5));
                cambiandoDeCoche = true;
                StartCoroutine(CorotinaCambioDeCoche());
            }
        }
    }

    /// <summary>
    /// Slides only the camera x from numeroInicial to numeroFinal linearly in about a third of a
    /// second, since t grows by three times deltaTime; y and z are read back every frame and left
    /// unchanged.
    /// </summary>
    public IEnumerator AnimacionMovimientoCamara(float numeroInicial, float numeroFinal)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * 3;
            if (t > 1) t = 1;
            managerUI.selectorCoche.camaraGO.transform.position = new Vector3(Mathf.Lerp(numeroInicial, numeroFinal, t), managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
            yield return null;
        }
    }

    /// <summary>
    /// Completes a car switch in about one second. botonClickado is set before the first yield, so
    /// it is already true when StartCoroutine returns. After 0.4 s the platform is lowered; after
    /// another 0.6 s miCoche is re-read from plataformaActual, which must point at the new platform
    /// by then, and Actualizar refreshes the whole screen before the buttons are released.
    /// </summary>
    IEnumerator CorotinaCambioDeCoche()
    {


        botonClickado = true;
        CerrarMenuNoTengoDineroParaComprarEsteCoche();
        yield return new WaitForSeconds(.4f);
        // For this one prefab name the selector is put in Moviendose again just before the
        // platform is lowered.
        if (managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name == "MercedesAMG")
        {
            managerUI.selectorCoche.estadoActual = global::JugadorEscogerCoche.Estado.Moviendose;
        }
        managerUI.selectorCoche.BajarUnaPlataforma();
        yield return new WaitForSeconds(.6f);
        miCoche = managerUI.selectorCoche.plataformaActual.cocheInstanciado;
        cambiandoDeCoche = false;
        Actualizar();
        botonClickado = false;
    }

    /// <summary>
    /// Refreshes everything for the current platform. Order matters: miCoche first, since sprites
    /// and model changes use its name and children; states before cards; the level bar before the
    /// upgrade price, which reads nivelDelCoche.
    /// </summary>
    public void Actualizar()
    {
        miCoche = managerUI.selectorCoche.plataformaActual.cocheInstanciado;
        ActualizarEstadoAccesorios();
        ActualizarCartasAccesorios();
        ActualizarAccesoriosCoche();
        ActualizarBarraDeExperiencia();
        ActualizarTextoPrecioMejora();
        ActualizarImagenDelCoche();
        ActualizarPreciosAccesorios();
        ActualizarCocheDesbloqueado();
        CambiaLogoDeMiEscuderiaEnFuncionDeMiCoche();
    }

    /// <summary>
    /// Moves to the previous platform unless the current one has index 0 or a switch is running.
    /// The camera slides 4 units left, or 6 when leaving platform 19, through this class's
    /// AnimacionMovimientoCamara. botonClickado is set by CorotinaCambioDeCoche on its first step
    /// rather than here.
    /// </summary>
    public void CambiarCocheIzquierda()
    {
        if (botonClickado == false)
        {
            if (managerUI.selectorCoche.plataformaActual.indexPlataforma > 0 && cambiandoDeCoche == false)
            {
                float moverCamara = 4;
                if (managerUI.selectorCoche.plataformaActual.indexPlataforma == 19)
                    moverCamara = 6;
                managerUI.selectorCoche.estadoActual = global::JugadorEscogerCoche.Estado.Moviendose;

                StartCoroutine(AnimacionMovimientoCamara(managerUI.selectorCoche.camaraGO.transform.position.x, managerUI.selectorCoche.camaraGO.transform.position.x - moverCamara));
                cambiandoDeCoche = true;
                StartCoroutine(CorotinaCambioDeCoche());
            }
        }
    }

    /// <summary>
    /// Leaves the workshop unless a car switch holds botonClickado. The platform is lowered and any
    /// open sub-panel closed before all screens are switched off; the gift flag then decides
    /// whether the mission screen or the main menu is shown. botonClickado is set afterwards so
    /// repeat presses are ignored until OnEnable clears it.
    /// </summary>
    public void VolverAlMenuPrincipal()
    {
        if (botonClickado == false)
        {
            managerUI.selectorCoche.BajarUnaPlataforma();
            if (enMenuDerrapes)
                CerrarMenuDerrapes();
            if (enMenuClaxons)
                CerrarMenuClaxon();
            managerUI.ApagarTodasLasPantallas();
            if (managerUI.estoyEnTallerPorqueMeHanRegaladoAlgo == true)
            {
                managerUI.estoyEnTallerPorqueMeHanRegaladoAlgo = false;
                // Set before the screen is activated because Unity calls OnEnable inside
                // SetActive(true).
                managerUI.pantallaMisiones.GetComponent<ManagerPantallaFinalCarrera>().noHacerEnable = true;
                managerUI.mano.managerPantallaActual = managerUI.pantallaMisiones;
                managerUI.fondoTK.SetActive(true);
                managerUI.pantallaMisiones.gameObject.SetActive(true);
            }
            else
            {
                managerUI.mano.managerPantallaActual = managerUI.pantallaMainMenu;
                managerUI.pantallaMainMenu.gameObject.SetActive(true);
                managerUI.ApagarObjetosBarraSuperior(true);
            }


            botonClickado = true;
        }
    }

    /// <summary>
    /// Closes whichever of the drift and horn sub-panels is open and puts the base panel back.
    /// </summary>
    public void CerrarMenus()
    {
        if (enMenuDerrapes)
            CerrarMenuDerrapes();
        if (enMenuClaxons)
            CerrarMenuClaxon();
    }

    /// <summary>
    /// Cursor controller used when the sub-panels open and close; the first two buttons below get
    /// focus when a sub-panel opens, the last two when it closes.
    /// </summary>
    public ControladorUICursores coltroladorUIcontroles;
    public BotonUICursores botonClaxonPrincipal;
    public BotonUICursores botonDerrapesPrincipal;
    public BotonUICursores botonPrincipalClaxon;
    public BotonUICursores botonPrincipalDerrape;
    /// <summary>
    /// True while the drift sub-panel is open; VolverAlMenuPrincipal and CerrarMenus close the
    /// panel only while it is set.
    /// </summary>
    [HideInInspector]
    public bool enMenuDerrapes;
    /// <summary>
    /// Opens the drift sub-panel: hides the buy button's parent and the "FlechasSeleccion" sibling
    /// of panelCochebloqueado so the car cannot be changed, shows only panelDerrape, repaints the
    /// drift cards and moves the cursor to the first drift button.
    /// </summary>
    public void AbrirMenuDerrapes()
    {
        enMenuDerrapes = true;
        botonComprar.transform.parent.gameObject.SetActive(false);
        panelCochebloqueado.transform.parent.Find("FlechasSeleccion").gameObject.SetActive(false);
        panelClaxon.SetActive(false);
        panelBase.SetActive(false);
        panelDerrape.SetActive(true);
        ActualizarPreciosDerrapes();
        coltroladorUIcontroles.CambiarBotonActual(botonDerrapesPrincipal, ControladorUICursores.Direcciones.ninguna, true, false);
    }
    /// <summary>
    /// True while the horn sub-panel is open; read the same way as enMenuDerrapes.
    /// </summary>
    [HideInInspector]
    public bool enMenuClaxons;

    /// <summary>
    /// Reverse of AbrirMenuDerrapes: shows panelBase, the buy button and the arrows again and moves
    /// the cursor to botonPrincipalDerrape.
    /// </summary>
    public void CerrarMenuDerrapes()
    {
        panelClaxon.SetActive(false);
        panelDerrape.SetActive(false);
        panelBase.SetActive(true);
        botonComprar.transform.parent.gameObject.SetActive(true);
        panelCochebloqueado.transform.parent.Find("FlechasSeleccion").gameObject.SetActive(true);
        coltroladorUIcontroles.CambiarBotonActual(botonPrincipalDerrape, ControladorUICursores.Direcciones.ninguna, true, false);
        enMenuDerrapes = false;
    }

    /// <summary>
    /// Expects each of the four tire nodes under "Ruedas" to hold a child named
    /// "RuedaPrefab(Clone)"; Find returns null for a missing one and reading gameObject from it
    /// would then throw.
    /// </summary>
    void EliminarRuedas()
    {
        Destroy(miCoche.transform.Find("Ruedas/SCTire_FL/RuedaPrefab(Clone)").gameObject);
        Destroy(miCoche.transform.Find("Ruedas/SCTire_FR/RuedaPrefab(Clone)").gameObject);
        Destroy(miCoche.transform.Find("Ruedas/SCTire_RL/RuedaPrefab(Clone)").gameObject);
        Destroy(miCoche.transform.Find("Ruedas/SCTire_RR/RuedaPrefab(Clone)").gameObject);
    }
    /// <summary>
    /// Adds a wheel to each of the four tire nodes, with true as the second argument on the right
    /// side and false on the left. The last argument is true when the platform's car type has an
    /// enum value above 19: type 20 gives true, type 19 gives false.
    /// </summary>
    void CrearRuedasNuevas(string nombreRueda)
    {
        int forma = (int)managerUI.selectorCoche.plataformaActual.tipoDeCoche;
        managerUI.mejorasTaller.PonmeMiRueda(nombreRueda, true, miCoche.transform.Find("Ruedas/SCTire_RR"), true, (forma > 19));
        managerUI.mejorasTaller.PonmeMiRueda(nombreRueda, false, miCoche.transform.Find("Ruedas/SCTire_RL"), true, (forma > 19));
        managerUI.mejorasTaller.PonmeMiRueda(nombreRueda, false, miCoche.transform.Find("Ruedas/SCTire_FL"), true, (forma > 19));
        managerUI.mejorasTaller.PonmeMiRueda(nombreRueda, true, miCoche.transform.Find("Ruedas/SCTire_FR"), true, (forma > 19));
    }

    /// <summary>
    /// Saves the slot's accessory as mounted, turns the platform to show it and drops its model in
    /// with AnimacionAccesorio when the car has an "AccesorioN" child. On prefab names starting
    /// with "F1", slot 2 also animates "AleronTraseroAlternativo" and slot 3
    /// "AleronDelanteroAlternativo", and those two children must exist.
    /// </summary>
    void EquiparAccesorio(int casilla)
    {
        Progreso.DataController.instance.HeMontadoEsteAccesorioPorDefecto(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(casilla), true);
        // The slot number itself is the key into the rotation table, which is indexed 1 to 5.
        ParaRotacionDePlataformaYRotalaParaAccesorio(casilla);

        if (miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/Accesorio" + casilla.ToString()) != null)
        {
            StartCoroutine(AnimacionAccesorio(miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/Accesorio" + casilla.ToString()).gameObject));
        }
        if (managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name.StartsWith("F1"))
        {
            if (casilla == 2)
                StartCoroutine(AnimacionAccesorio(miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/AleronTraseroAlternativo").gameObject));
            if (casilla == 3)
                StartCoroutine(AnimacionAccesorio(miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/AleronDelanteroAlternativo").gameObject));
        }
    }
    /// <summary>
    /// Turns the platform and saves the accessory as not mounted at once, waits 0.3 s and then
    /// plays the reverse animation on the same children EquiparAccesorio uses. The model change
    /// itself comes from CorotinaCambioAccesorios one second after BotonAccesorio.
    /// </summary>
    IEnumerator DesEquiparAccesorio(int casilla)
    {
        ParaRotacionDePlataformaYRotalaParaAccesorio(casilla);
        Progreso.DataController.instance.HeMontadoEsteAccesorioPorDefecto(DimeNumeroDeAccesorioEnFuncionDeLaCasilla(casilla), false);

        yield return new WaitForSeconds(.3f);

        if (miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/Accesorio" + casilla.ToString()) != null)
        {
            StartCoroutine(AnimacionAccesorioInversa(miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/Accesorio" + casilla.ToString()).gameObject));
        }
        if (managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name.StartsWith("F1"))
        {
            if (casilla == 2)
                StartCoroutine(AnimacionAccesorioInversa(miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/AleronTraseroAlternativo").gameObject));
            if (casilla == 3)
                StartCoroutine(AnimacionAccesorioInversa(miCoche.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/AleronDelanteroAlternativo").gameObject));
        }
    }

    /// <summary>
    /// With enough coins, buys the drift, repaints the drift cards and top bar, plays the
    /// celebration and returns true; otherwise opens the no-money popup and returns false. Buying
    /// does not mount the drift here.
    /// </summary>
    bool ComprarDerrape(int numeroDerrape)
    {
        if (managerUI.playerProgreso.monedas >= managerUI.playerProgreso.PrecioDelDerrape(1))
        {
            managerUI.playerProgreso.ComprarDerrape(numeroDerrape);
            ActualizarPreciosDerrapes();
            managerUI.ActualizarBarraSuperior();
            confeti.Play();
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMenu");
            StartCoroutine(CorotinaChicaAplaude());
            return true;
        }
        else
        {
            AbrirMenuNoTienesDinero();
            return false;
        }
    }

    /// <summary>
    /// Same flow for horns: buys, repaints the horn cards and top bar and celebrates, or opens the
    /// no-money popup; the result decides whether BotonClaxon plays the horn.
    /// </summary>
    bool ComprarClaxon(int numeroClaxon)
    {
        if (managerUI.playerProgreso.monedas >= managerUI.playerProgreso.PrecioDelClaxon(1))
        {
            managerUI.playerProgreso.ComprarClaxon(numeroClaxon);
            ActualizarPreciosClaxon();
            managerUI.ActualizarBarraSuperior();
            confeti.Play();
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMenu");
            StartCoroutine(CorotinaChicaAplaude());
            return true;
        }
        else
        {
            AbrirMenuNoTienesDinero();
            return false;
        }
    }
    /// <summary>
    /// Opens the horn sub-panel with the same hiding of the buy button and arrows as the drift
    /// panel, repaints the fifteen horn cards and moves the cursor to the first horn button.
    /// </summary>
    public void AbrirMenuClaxon()
    {
        enMenuClaxons = true;
        botonComprar.transform.parent.gameObject.SetActive(false);
        panelCochebloqueado.transform.parent.Find("FlechasSeleccion").gameObject.SetActive(false);
        panelDerrape.SetActive(false);
        panelClaxon.SetActive(true);
        panelBase.SetActive(false);
        ActualizarPreciosClaxon();
        coltroladorUIcontroles.CambiarBotonActual(botonClaxonPrincipal, ControladorUICursores.Direcciones.ninguna, true, false);
    }

    /// <summary>
    /// Reverse of AbrirMenuClaxon; the cursor returns to botonPrincipalClaxon.
    /// </summary>
    public void CerrarMenuClaxon()
    {
        botonComprar.transform.parent.gameObject.SetActive(true);
        panelCochebloqueado.transform.parent.Find("FlechasSeleccion").gameObject.SetActive(true);
        panelDerrape.SetActive(false);
        panelClaxon.SetActive(false);
        panelBase.SetActive(true);
        enMenuClaxons = false;
        coltroladorUIcontroles.CambiarBotonActual(botonPrincipalClaxon, ControladorUICursores.Direcciones.ninguna, true, false);
    }

    /// <summary>
    /// Hides the car price popup; CorotinaCambioDeCoche calls it so the popup does not stay open
    /// over the next car.
    /// </summary>
    public void CerrarMenuNoTengoDineroParaComprarEsteCoche()
    {
        popUpNoTienesDineroParaEsteCoche.SetActive(false);
    }

    /// <summary>
    /// Acts only while the selector is resting on a car, not during a switch. Clears
    /// AccionesJugador.instance.aceptar, then for an owned car selects it by the enum value of the
    /// platform's type and leaves; for a locked car buys it when the coins cover its price, or
    /// opens the no-money panel.
    /// </summary>
    public void BotonComprarCoche()
    {
        if (managerUI.selectorCoche.estadoActual != JugadorEscogerCoche.Estado.EnUnCoche)
            return;
        AccionesJugador.instance.aceptar = false;
        if (managerUI.playerProgreso.TengoDesbloqueadoElCocheLlamado(managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name))
        {
            int numCoche = (int)managerUI.selectorCoche.plataformaActual.tipoDeCoche;
            Progreso.PlayerProgreso.instance.SetCocheElegidoPorNumDeEnumerador(numCoche);
            VolverAlMenuPrincipal();
        }
        else
        {
            if (managerUI.playerProgreso.monedas >= managerUI.playerProgreso.PrecioDelCoche(managerUI.playerProgreso.NumeroDeCocheConEsteNombre(managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name)))
                ComprarCoche();
            else
                managerUI.ActivarPanelSinDinero();
        }
    }
    #endregion

    /// <summary>
    /// Loads the screen for a car after a 0.1 s wait. forzarCoche -1 means the saved
    /// "CochePersonal" value (0 when missing); any other value forces that car number. The platform
    /// and miCoche follow that car, but the camera x comes from the platform of
    /// GameManager.instance.DimeMiCoche(), which can differ when a car is forced.
    /// </summary>
    IEnumerator corotinaOnEnable(int forzarCoche = -1)
    {
        enCorutinaEnable = true;
        yield return new WaitForSeconds(.1f);
        Coches cocheAUsar;
        if(forzarCoche != -1)
        {
            cocheAUsar = (Coches)forzarCoche;
            managerUI.selectorCoche.numeroCoche = forzarCoche;            
        }
        else
        {
            cocheAUsar = (Coches)PersistentDataManager.GetInt("CochePersonal", 0);
            managerUI.selectorCoche.numeroCoche = (int)cocheAUsar;
        }
        managerUI.selectorCoche.plataformaActual = managerUI.selectorCoche.EncontrarPlataforma(cocheAUsar);
        miCoche = managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheInstanciado;
        ultimaXDelUltimoCocheComprado = DameXCamaraEnFuncionDelCoche(GameManager.instance.DimeMiCoche());
        managerUI.selectorCoche.fovAcercado = false;
        managerUI.selectorCoche.camaraGO.transform.position = new Vector3(ultimaXDelUltimoCocheComprado, managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
        // Forcing the locked framing here makes the first unlocked car animate to the workshop
        // framing.
        ultimoCocheEstabaBloqueado = true;
        Actualizar();
        CambiaLogoDeMiEscuderiaEnFuncionDeMiCoche();
        managerUI.selectorCoche.cocheCambiado = false;
        managerUI.selectorCoche.ActualizaCoche();
        // After one frame the selector is set to EnUnCoche and the platform raised, so
        // BotonComprarCoche accepts presses from then on.
        yield return null;
        managerUI.selectorCoche.estadoActual = global::JugadorEscogerCoche.Estado.EnUnCoche;
        managerUI.selectorCoche.SubirUnaPlataforma();
        ActualizarBarraDeExperiencia();
        ActualizarCocheDesbloqueado();
        // For a forced car the unlocked view is applied regardless of ownership, after
        // ActualizarCocheDesbloqueado has already picked the view by ownership.
        if (forzarCoche!=-1)
        {
            managerUI.selectorCoche.cocheCambiado = false;
            managerUI.selectorCoche.ActualizaCoche();
            CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(true);
        }
        enCorutinaEnable = false;
    }

    /// <summary>
    /// True while corotinaOnEnable is running; only written here and public for other components to
    /// read.
    /// </summary>
    public bool enCorutinaEnable = false;
    /// <summary>
    /// When set, the next OnEnable only raises the platform and keeps the current car; OnDisable
    /// clears it so later openings do a full load.
    /// </summary>
    public bool noHacerEnable = false;
    /// <summary>
    /// Clears botonClickado left set by VolverAlMenuPrincipal, switches the selector's camera and
    /// selection mode on, lets it move and puts the cursor on the buy button, then either just
    /// raises the platform or starts the full load.
    /// </summary>
    private void OnEnable()
    {
        botonClickado = false;
        managerUI.selectorCoche.EncenderApagarCamara(true);
        managerUI.selectorCoche.enPantallaDeSeleccionDeCoche = true;
        managerUI.selectorCoche.PuedoMoverme();
        managerUI.controladorCursores.CambiarBotonActual(managerUI.controladorCursores.botonComprar, ControladorUICursores.Direcciones.ninguna, true, false);
        if (noHacerEnable)
        {
            managerUI.selectorCoche.SubirUnaPlataforma();
        }
        else
        {
            StartCoroutine(corotinaOnEnable());
        }
        
    }

    /// <summary>
    /// As a coroutine, Start polls once per frame until the selector has a current platform, then
    /// caches the car standing on it.
    /// </summary>
    IEnumerator Start()
    {
        while (managerUI.selectorCoche.plataformaActual == null) yield return null;
        miCoche = managerUI.selectorCoche.plataformaActual.GetComponent<PlataformaMenu>().cocheInstanciado;
    }

    /// <summary>
    /// Returns the selector to the saved "CochePersonal" car, turns off its camera, shows fondoTK,
    /// leaves selection mode, lowers the platform and clears noHacerEnable.
    /// </summary>
    private void OnDisable()
    {
        managerUI.selectorCoche.ForzarCoche((Coches)PersistentDataManager.GetInt("CochePersonal", 0));
        managerUI.selectorCoche.EncenderApagarCamara(false);
        managerUI.fondoTK.SetActive(true);
        managerUI.selectorCoche.enPantallaDeSeleccionDeCoche = false;
        managerUI.selectorCoche.BajarUnaPlataforma();
        noHacerEnable = false;
    }

    public PlataformaMenu[] plataformasTaller;
    /// <summary>
    /// Returns the x position of the first platform in plataformasTaller whose car type matches, or
    /// -1 when none does; the callers use the result directly as the camera x.
    /// </summary>
    float DameXCamaraEnFuncionDelCoche(Coches tipoDeCoche)
    {
        foreach (PlataformaMenu plataforma in plataformasTaller)
        {
            if (tipoDeCoche == plataforma.tipoDeCoche)
            {
                return plataforma.transform.position.x;
            }
        }
        return -1;
    }
}
