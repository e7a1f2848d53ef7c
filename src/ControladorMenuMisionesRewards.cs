/*
 * Runs the missions-and-rewards menu screen. It shows the experience bar and the two mission
 * texts, animates the bar from the last experience shown to the current one, and lights a gift
 * machine once the experience target is reached and a mission is completed but not collected.
 * Inicializar caches every child reference by hierarchy path, and the other methods use those
 * references. Collecting goes AccionBotonRecogerPremio → RecogerRegalos → one card coroutine → the
 * card panel buttons, which either reveal the pending second card through RecogerSiguienteRegalo
 * or reset through TerminarRecogerRegalos. The lock flags and corrutinaMonedas make button
 * handlers ignore input while an animation runs, and the "AntiguaXP" key persists where the bar
 * starts next time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControladorMenuMisionesRewards : ControladorPantallaMenuBase
{
    /// <summary>
    /// One reward card: its GameObject, the child images and texts it toggles, and the reward type
    /// and id it currently shows. Because this is a struct held in the fields carta1 and carta2,
    /// method calls on those fields change them in place; a copy in a local variable would be
    /// changed instead of the field.
    /// </summary>
    struct CartaDeMaquina
    {
        /// <summary>
        /// Transform values captured at construction so RetornarAPosicionInicial can put the card
        /// back after it has been shown.
        /// </summary>
        public GameObject gameObject;
        public Vector3 posicionInicial;
        public Quaternion rotacionInicial;
        public Vector3 escalaInicial;
        TextMeshProUGUI textoMonedasRegalo;
        Image iconoRango;
        Image cartaReverso;
        Image cartaFrente;
        GameObject regaloFusion;
        Image fusionResultado;
        Image powerUp1;
        Image powerUp2;
        /// <summary>
        /// Played by the reveal coroutines, which poll isPlaying to know when the card has finished
        /// appearing.
        /// </summary>
        public Animation m_animation;
        /// <summary>
        /// Back reference used to reach the sprite tables and the rank icons of the owning
        /// controller.
        /// </summary>
        ControladorMenuMisionesRewards m_controlador;

        /// <summary>
        /// Type and id of the loaded reward; the constructor sets Nada and -1 to mean no reward
        /// loaded yet.
        /// </summary>
        public Progreso.Regalo.TipoRegalo m_tipoRegalo;
        public int m_idRegalo;
        /// <summary>
        /// Extra border that SetEstadoCarta shows only for circuit rewards.
        /// </summary>
        GameObject bordeParaCircuito;

        /// <summary>
        /// Looks up children by exact name; Transform.Find returns null for a missing child, so a
        /// renamed child makes the chained GetComponent call throw here.
        /// </summary>
        public CartaDeMaquina(GameObject go, ControladorMenuMisionesRewards m_controlador)
        {
            gameObject = go;
            posicionInicial = go.transform.localPosition;
            escalaInicial = go.transform.localScale;
            rotacionInicial = go.transform.localRotation;
            textoMonedasRegalo = gameObject.transform.Find("Txt_MonedasRegalo").GetComponent<TextMeshProUGUI>();
            iconoRango = gameObject.transform.Find("IconoRango").GetComponent<Image>();
            cartaReverso = gameObject.transform.Find("RegaloBack").GetComponent<Image>();
            cartaFrente = gameObject.transform.Find("RegaloFront").GetComponent<Image>();
            regaloFusion = gameObject.transform.Find("CartaFusion").gameObject;
            fusionResultado = regaloFusion.transform.Find("Fusion").GetComponent<Image>();
            powerUp1 = regaloFusion.transform.Find("PwUp1").GetComponent<Image>();
            powerUp2 = regaloFusion.transform.Find("PwUp2").GetComponent<Image>();
            bordeParaCircuito = go.transform.Find("BordeCircuito").gameObject;
            m_animation = gameObject.GetComponent<Animation>();
            m_tipoRegalo = Progreso.Regalo.TipoRegalo.Nada;
            m_idRegalo = -1;
            this.m_controlador = m_controlador;
        }

        /// <summary>
        /// Picks the back sprite by the enum value minus one, so the type with integer value 1 uses
        /// the first sprite; a type whose value is 0 would fall outside the table.
        /// </summary>
        public void SetReversoCarta(Progreso.Regalo.TipoRegalo m_tipoRegalo)
        {
            cartaReverso.sprite = m_controlador.spritesCartas.tiposRegalo[((int)m_tipoRegalo) - 1];
        }

        /// <summary>
        /// Stores the reward and sets up the face for its type. The border is switched off first so
        /// only the Circuito case turns it back on. The coin text and rank icon are hidden for
        /// every type except Monedas and Rango, and an unlisted type keeps whatever visibility the
        /// previous call left.
        /// </summary>
        public void SetEstadoCarta(Progreso.Regalo.TipoRegalo m_tipoRegalo, int idRegalo)
        {
            m_idRegalo = idRegalo;
            this.m_tipoRegalo = m_tipoRegalo;
            bordeParaCircuito.SetActive(false);
            switch (m_tipoRegalo)
            {
                default:
                    break;
                case Progreso.Regalo.TipoRegalo.Accesorio:
                    textoMonedasRegalo.gameObject.SetActive(false);
                    iconoRango.gameObject.SetActive(false);
                    regaloFusion.SetActive(false);
                    cartaFrente.sprite = m_controlador.spritesCartas.GetSpriteAccesorio(idRegalo);
                    break;
                case Progreso.Regalo.TipoRegalo.Circuito:
                    bordeParaCircuito.SetActive(true);
                    textoMonedasRegalo.gameObject.SetActive(false);
                    iconoRango.gameObject.SetActive(false);
                    regaloFusion.SetActive(false);
                    cartaFrente.sprite = m_controlador.spritesCartas.GetSpriteCircuito(idRegalo);
                    break;
                case Progreso.Regalo.TipoRegalo.Claxon:
                    textoMonedasRegalo.gameObject.SetActive(false);
                    iconoRango.gameObject.SetActive(false);
                    regaloFusion.SetActive(false);
                    // Horn sprites are indexed by id minus two, so id 2 maps to the first sprite;
                    // the drift case below uses the same offset.
                    cartaFrente.sprite = m_controlador.spritesCartas.claxons[idRegalo - 2];
                    break;
                case Progreso.Regalo.TipoRegalo.Coche:
                    textoMonedasRegalo.gameObject.SetActive(false);
                    iconoRango.gameObject.SetActive(false);
                    regaloFusion.SetActive(false);
                    cartaFrente.sprite = m_controlador.spritesCartas.GetSpriteCoche(idRegalo);
                    break;
                case Progreso.Regalo.TipoRegalo.Derrape:
                    textoMonedasRegalo.gameObject.SetActive(false);
                    iconoRango.gameObject.SetActive(false);
                    regaloFusion.SetActive(false);
                    cartaFrente.sprite = m_controlador.spritesCartas.derrapes[idRegalo - 2];
                    break;
                case Progreso.Regalo.TipoRegalo.Monedas:
                    textoMonedasRegalo.gameObject.SetActive(true);
                    iconoRango.gameObject.SetActive(false);
                    // The id is the coin amount, e.g. 500 shows as "500$".
                    textoMonedasRegalo.text = idRegalo + "$";
                    regaloFusion.SetActive(false);
                    cartaFrente.sprite = m_controlador.spritesCartas.monedas;
                    break;
                case Progreso.Regalo.TipoRegalo.Fusion:
                    textoMonedasRegalo.gameObject.SetActive(false);
                    iconoRango.gameObject.SetActive(false);

                    regaloFusion.SetActive(true);
                    cartaFrente.sprite = m_controlador.spritesCartas.fusion;

                    // The returned array must hold at least three sprites: the fusion result
                    // first, then the two power-ups being combined.
                    Sprite[] spritesFusion = m_controlador.spritesCartas.DameSpritesCartaFusion(idRegalo);
                    fusionResultado.sprite = spritesFusion[0];
                    powerUp1.sprite = spritesFusion[1];
                    powerUp2.sprite = spritesFusion[2];


                    break;
                case Progreso.Regalo.TipoRegalo.Rango:
                    textoMonedasRegalo.gameObject.SetActive(true);
                    iconoRango.gameObject.SetActive(true);
                    // The rank icon depends on the id: 200 or more picks the third icon, 100 to
                    // 199 the second, anything lower the first.
                    if (idRegalo >= 200)
                    {
                        iconoRango.sprite = m_controlador.m_ControladorMenu.imagenesRangos[2];
                    }
                    else if (idRegalo >= 100)
                    {
                        iconoRango.sprite = m_controlador.m_ControladorMenu.imagenesRangos[1];
                    }
                    else
                    {
                        iconoRango.sprite = m_controlador.m_ControladorMenu.imagenesRangos[0];
                    }
	
					// Builds the number shown on the rank card. Ids below 10 get a leading zero (7
					// → "07"). Ids with three or more digits have their first digit's hundreds
					// removed (215 → first digit 2 → 215 − 200 = 15 → "15").
					textoMonedasRegalo.text = "";

					if (idRegalo < 10) {
						textoMonedasRegalo.text += '0';
					}

					if (idRegalo.ToString().Length > 2) {
						int centenas = 0;
						int.TryParse(idRegalo.ToString().Substring(0, 1), out centenas);
						idRegalo -= centenas * 100;             
					}

					textoMonedasRegalo.text += idRegalo.ToString();
                    regaloFusion.SetActive(false);
                    cartaFrente.sprite = m_controlador.spritesCartas.rango;
                    break;
            }
        }

        /// <summary>
        /// Restores the captured transform and reactivates the card; TerminarRecogerRegalos calls
        /// this for both cards.
        /// </summary>
        public void RetornarAPosicionInicial()
        {
            gameObject.transform.localScale = escalaInicial;
            gameObject.transform.localPosition = posicionInicial;
            gameObject.transform.localRotation = rotacionInicial;
            gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// Menu controller found on the parent in Inicializar; holds the shared menu data
    /// (infoParaMenu), the top bar and the pending-gift flag.
    /// </summary>
    private ControladorMenu m_ControladorMenu;

    private CartaDeMaquina carta1;
    private CartaDeMaquina carta2;
    /// <summary>
    /// Reward ids returned by PlayerProgreso.RecogerRegalos for card 1 and card 2; -1 means no
    /// reward for that card, and each is set back to -1 once its card has been revealed.
    /// </summary>
    int regalo1PorRecoger = -1;
    int regalo2PorRecoger = -1;
    /// <summary>
    /// Card currently shown on the reward panel (1 or 2), or -1 when none; AccionBotonUsarRegalo
    /// refuses anything below 1.
    /// </summary>
    int cartaAcualPorRecoger = -1;
    /// <summary>
    /// Card still waiting to be revealed when both missions paid out at once;
    /// RecogerSiguienteRegalo consumes it and sets it back to -1.
    /// </summary>
    int cartaQueQuedaPorRecoger = -1;
    /// <summary>
    /// Experience the bar starts from, loaded from and saved to "AntiguaXP"; experienciaActual is
    /// the value it animates towards.
    /// </summary>
    private int experienciaAntigua;
    private int experienciaActual;

    [SerializeField]
    private Material materialMaquinaEncendida;
    /// <summary>
    /// Taken from the first machine renderer's sharedMaterial in Inicializar, before any swap, so
    /// it holds the unlit look.
    /// </summary>
    Material materialMaquinaApagada;

    /// <summary>
    /// Mission states copied from infoParaMenu at the start of RecogerRegalos so the branching
    /// there uses the values from before the rewards were collected.
    /// </summary>
    private Progreso.MisionActual.EstadoMision estadoMisionFacil;
    private Progreso.MisionActual.EstadoMision estadoMisionDificil;

    /// <summary>
    /// True while the experience bar animates; AccionBotonRecogerPremio and the close action ignore
    /// input meanwhile.
    /// </summary>
    private bool bloqueadoPorAnimacionBarra;
	/// <summary>
	/// True while a reward card is being revealed or collected; the close and card buttons ignore
	/// input while it is set.
	/// </summary>
	public bool bloqueadoPorAnimacionCarta;

	private GameObject panelMisiones;
	/// <summary>
	/// Shown instead of the missions panel by OnEnable in demo builds from rank 3.
	/// </summary>
	private GameObject panelRank5Demo;
	private TextMeshProUGUI textoAlcanzaExperiencia;
    private TextMeshProUGUI textoExperienciaActual;
    private TextMeshProUGUI textoMision1;
    private TextMeshProUGUI textoMision2;
    private Image fillBarraExperiencia;
    private GameObject monedaMision1;
    private Animation animacionMonedaMision1;
    private GameObject monedaMision2;
    private Animation animacionMonedaMision2;
    private GameObject botonInfoMision1;
    private GameObject botonInfoMision2;

    [SerializeField]
    private GameObject maquinaRegalos;
    private GameObject panelCartasRegalo;
    private TextMeshProUGUI textoInfoNuevoRegalo;
	private TextMeshProUGUI textoInfoNuevoRegaloFusion;

	private TextMeshProUGUI textoUsarRegalo;
	ReferenciasSprites spritesCartas;

    private Animator animator_maquinaRegalos;
    /// <summary>
    /// The four machine parts whose material switches between lit and unlit.
    /// </summary>
    private MeshRenderer[] rendererMaquinaParaEncender;
    private BotonBase botonRecogerPremio;
    private ParticleSystem particulasNuevoRegalo;
    /// <summary>
    /// Set when both missions are uncollected and experience is full, so the close action does
    /// nothing until the rewards are taken; OnDisable clears it.
    /// </summary>
    public bool noDejarAvanzarHastaRecogerElPremio = false;
    /// <summary>
    /// Public reference, separate from m_ControladorMenu, used only to reach pantallasMenu[4] when
    /// leaving the reward panel.
    /// </summary>
    public ControladorMenu controladorMenu;

    /// <summary>
    /// Non-null while a reward coroutine runs; the collect and info buttons return early meanwhile,
    /// and each coroutine clears it when it ends.
    /// </summary>
    private Coroutine corrutinaMonedas;
    /// <summary>
    /// Whether the card just revealed is a fusion; AccionBotonNoUsarRegalo reads it to decide
    /// whether to open the fusion tutorial.
    /// </summary>
    private bool esFusion;
    public GameObject fondoComun;

    /// <summary>
    /// Caches every child by hierarchy path; a renamed or moved child makes Find return null and
    /// the chained call throw. Then it loads the stored experience and fills the panel once.
    /// </summary>
    public override void Inicializar()
    {
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();
        spritesCartas = m_ControladorMenu.GetComponent<ReferenciasSprites>();
        panelMisiones = transform.Find("Panel/PanelMisiones").gameObject;
        panelRank5Demo = transform.Find("MisionesParaCarrera").gameObject;
        textoAlcanzaExperiencia = transform.Find("Panel/PanelMisiones/InfoExperiencia/Paso1/Txt_AlcanzaExperiencia").GetComponent<TextMeshProUGUI>();
        textoExperienciaActual = transform.Find("Panel/PanelMisiones/InfoExperiencia/BarraDeExperiencia/FillBarraExperiencia/Txt_ExperienciaBarra").GetComponent<TextMeshProUGUI>();
        textoMision1 = transform.Find("Panel/PanelMisiones/InfoMisiones/Mision1/Txt_Mision").GetComponent<TextMeshProUGUI>();
        textoMision2 = transform.Find("Panel/PanelMisiones/InfoMisiones/Mision2/Txt_Mision").GetComponent<TextMeshProUGUI>();

        fillBarraExperiencia = transform.Find("Panel/PanelMisiones/InfoExperiencia/BarraDeExperiencia/FillBarraExperiencia").GetComponent<Image>();
        botonRecogerPremio = transform.Find("Panel/PanelMisiones/Btn_RecogerPremio").GetComponent<BotonBase>();
        monedaMision1 = transform.Find("Panel/PanelMisiones/InfoMisiones/Mision1/MonedaMision1").gameObject;
        animacionMonedaMision1 = monedaMision1.GetComponent<Animation>();
        monedaMision2 = transform.Find("Panel/PanelMisiones/InfoMisiones/Mision2/MonedaMision2").gameObject;
        animacionMonedaMision2 = monedaMision2.GetComponent<Animation>();
        botonInfoMision1 = transform.Find("Panel/PanelMisiones/InfoMisiones/Mision1/Btn_AyudaMision").gameObject;
        botonInfoMision2 = transform.Find("Panel/PanelMisiones/InfoMisiones/Mision2/Btn_AyudaMision").gameObject;

        animator_maquinaRegalos = maquinaRegalos.GetComponent<Animator>();
        panelCartasRegalo = transform.Find("Panel/PanelCartasRegalo/FondoFelicidades").gameObject;
        particulasNuevoRegalo = panelCartasRegalo.transform.Find("ParticulasNuevoRegalo").GetComponent<ParticleSystem>();
        textoInfoNuevoRegalo = panelCartasRegalo.transform.Find("Txt_NuevoRegalo").GetComponent<TextMeshProUGUI>();
		textoInfoNuevoRegaloFusion = panelCartasRegalo.transform.Find("Txt_NuevoRegaloFusion").GetComponent<TextMeshProUGUI>();
		textoUsarRegalo = panelCartasRegalo.transform.Find("Btn_UsarRegalo/Textos/Txt_UsarRegalo").GetComponent<TextMeshProUGUI>();

		textoInfoNuevoRegaloFusion.gameObject.SetActive(false);

		// Cards are built after the sprite table is cached because SetEstadoCarta and
		// SetReversoCarta read spritesCartas through the controller.
		carta1 = new CartaDeMaquina(transform.Find("Panel/PanelCartasRegalo/Carta1").gameObject, this);
        carta2 = new CartaDeMaquina(transform.Find("Panel/PanelCartasRegalo/Carta2").gameObject, this);
        rendererMaquinaParaEncender = new MeshRenderer[4];
        rendererMaquinaParaEncender[0] = maquinaRegalos.transform.Find("Piston1").GetComponent<MeshRenderer>();
        rendererMaquinaParaEncender[1] = maquinaRegalos.transform.Find("Piston2").GetComponent<MeshRenderer>();
        rendererMaquinaParaEncender[2] = maquinaRegalos.transform.Find("BombillaVerde").GetComponent<MeshRenderer>();
        rendererMaquinaParaEncender[3] = maquinaRegalos.transform.Find("Parte2base/PivoteVerd2").GetComponent<MeshRenderer>();
        // Must run before any call to EncenderApagarAnimacionMaquina, or the lit material would be
        // captured as the unlit one.
        materialMaquinaApagada = rendererMaquinaParaEncender[0].sharedMaterial;

		// Defaults to 0 when nothing has been saved, so the first opening animates the bar from
		// empty up to the current experience.
		experienciaAntigua = PersistentDataManager.GetInt("AntiguaXP", 0);
		experienciaActual = m_ControladorMenu.infoParaMenu.experienciaActual;
		ActualizarPanelMisiones();

        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            // On iOS the whole first child is scaled to 85% on every axis.
            transform.GetChild(0).localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }
        
    }

    /// <summary>
    /// Prepares the screen each time it opens. Demo builds from rank 3 only offer a close button
    /// back to the main menu. A pending second gift resumes the reveal. Otherwise the bar animates
    /// if experience grew, the machine lights when a reward is ready, and leaving is blocked when
    /// both missions wait to be collected.
    /// </summary>
    public override void AbrirPantalla()
    {
        if (m_ControladorMenu.infoParaMenu.rangoActual >= 3 && Config.monetizacion == Config.Monetizacion.Demo)
        {
            m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(CerrarPanelMaquina);
            m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
            return;
        }

		bloqueadoPorAnimacionCarta = false;

        // Set by RecogerRegalos when both missions paid at once; the flag is cleared before the
        // reveal starts so that reopening the screen does not repeat it.
        if (m_ControladorMenu.meQuedaRegaloPorRecoger)
        {
            m_ControladorMenu.meQuedaRegaloPorRecoger = false;
            RecogerSiguienteRegalo();
        }
        else
        {
			if (Config.inputMenu == Config.InputEnMenu.Teclas)
			{
				m_ControladorMenu.GetComponent<ControladorMenuConBotones>().SetBotonActivo(botonRecogerPremio, true);
				m_ControladorMenu.GetComponent<ControladorMenuConBotones>().SubirBarraSuperior();
			}

			// The machine is lit here only when no bar animation runs; AnimacionLlenadoDeBarra
			// lights it itself once the fill finishes.
			if (experienciaActual > experienciaAntigua)
			{
				StartCoroutine(AnimacionLlenadoDeBarra());
			}
			else if (experienciaActual >= m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel)
			{
				if (m_ControladorMenu.infoParaMenu.estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar ||
					m_ControladorMenu.infoParaMenu.estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar)
				{
					EncenderApagarAnimacionMaquina(true);
				}
			}

			// Runs after the possible start of the coroutine, which waits a second before it first
			// changes the bar, so this refresh shows the old experience first.
			ActualizarPanelMisiones();

			m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaRewards);

			// Both missions uncollected and experience at least the target: the top bar is hidden
			// and the close action is blocked.
			if (m_ControladorMenu.infoParaMenu.estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar &&
				m_ControladorMenu.infoParaMenu.estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar &&
				m_ControladorMenu.infoParaMenu.experienciaActual >= m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel)
			{
				noDejarAvanzarHastaRecogerElPremio = true;
				m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);
			}
		}
	}

	/// <summary>
	/// Saves the current experience as the bar's next starting point; after TerminarRecogerRegalos
	/// this value is 0.
	/// </summary>
	public override void CerrarPantalla()
	{
		bloqueadoPorAnimacionCarta = false;
		PersistentDataManager.SetInt("AntiguaXP", experienciaActual);
	}

	/// <summary>
	/// The machine is turned off on disable because OnEnable turns it on; the null check also
	/// covers a destroyed object.
	/// </summary>
	private void OnDisable()
    {
		if (maquinaRegalos)
		{
			maquinaRegalos.SetActive(false);
		}
		noDejarAvanzarHastaRecogerElPremio = false;
		PersistentDataManager.SetInt("AntiguaXP", experienciaActual);
	}

	/// <summary>
	/// Runs whenever the screen becomes active; in demo builds from rank 3 it swaps the missions
	/// panel's parent for the demo panel and skips showing the machine.
	/// </summary>
	private void OnEnable()
    {
        if (m_ControladorMenu.infoParaMenu.rangoActual >= 3 && Config.monetizacion == Config.Monetizacion.Demo)
        {
            m_ControladorMenu.tengoQueMostrarMisiones = false;
            panelMisiones.transform.parent.gameObject.SetActive(false);
            panelRank5Demo.SetActive(true);
            return;
        }
        maquinaRegalos.SetActive(true);
        fondoComun.SetActive(true);
        m_ControladorMenu.tengoQueMostrarMisiones = false;
        m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
    }

    /// <summary>
    /// The collect button: it starts RecogerRegalos only when experience is full and at least one
    /// mission is uncollected. Otherwise it shows the experience help if experience is short, or
    /// the mission help when experience is full but no mission is waiting.
    /// </summary>
    public void AccionBotonRecogerPremio()
    {
        if (corrutinaMonedas != null) return;

        if(bloqueadoPorAnimacionBarra) return;

        if (experienciaActual >= m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel)
        {
            if(m_ControladorMenu.infoParaMenu.estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar ||
                m_ControladorMenu.infoParaMenu.estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar)
            {
                RecogerRegalos();
                return;
            }
        }

        if(experienciaActual < m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel)
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MasExperiencia, "#AyudaXP");
        }
        else
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.AyudaMision, "#AyudaMisiones");
        }
    }

    /// <summary>
    /// Goes back to the previous menu state, except from the player info screen, where it goes to
    /// the last mode played.
    /// </summary>
    public void AccionBotonCerrarPantallaRewards()
    {
        if (noDejarAvanzarHastaRecogerElPremio) return;
        if (bloqueadoPorAnimacionBarra || bloqueadoPorAnimacionCarta) return;

        if (m_ControladorMenu.estadoAnteriorMenu == ControladorMenu.EstadosMenu.InfoJugador)
        {
            m_ControladorMenu.CambiarEstadoMenu(Progreso.PlayerProgreso.instance.ultimoModoJugado);
        }
        else
        {
			m_ControladorMenu.CambiarEstadoMenu(m_ControladorMenu.estadoAnteriorMenu);
		}
    }

    void CerrarPanelMaquina()
    {
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MenuPrincipal);
    }

	/// <summary>
	/// Closes the revealed card without using it. For the first fusion reward, while the tutorial
	/// key is still 0, it sets the forcing flag and opens the fusion tutorial instead, leaving the
	/// card panel open. Otherwise it reveals the pending card or resets the screen and leaves.
	/// </summary>
	public void AccionBotonNoUsarRegalo()
	{
		if (bloqueadoPorAnimacionCarta) return;

		if (esFusion == true && PersistentDataManager.GetInt("PantallaTutorialEnMenuFusiones", 0) == 0)
        {
            PersistentDataManager.SetInt("hayQueForzarLaFusionGallinaBrirero", 1);
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialFusiones);
            return;
        }

		if (m_ControladorMenu.meQuedaRegaloPorRecoger)
		{
			RecogerSiguienteRegalo();
		}
		else
		{
			TerminarRecogerRegalos();

            
			//Donde volver a el menu?
			if(m_ControladorMenu.estadoAnteriorMenu==ControladorMenu.EstadosMenu.ModoOffline)
			{
			  m_ControladorMenu.CambiarEstadoMenu(m_ControladorMenu.estadoAnteriorMenu);
			  //Volvemos al estado anterior (modo offline)
			}
			else
			{  //Volvemos a la main lobby
			  // Clears heIdoARecogerRegalos on the screen at index 4 of pantallasMenu, but only
			  // when that screen has a ControladorMenuProgresoOffline component.
			  ControladorMenuProgresoOffline miMain=controladorMenu.pantallasMenu[4].GetComponent<ControladorMenuProgresoOffline>();
			  if(miMain)
			  {
			  	miMain.heIdoARecogerRegalos=false;
			  }
				m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MenuPrincipal);
			}
		}
    }

	/// <summary>
	/// Uses the revealed card. Customisable types hand over to CambiarMenuParaRecibirRegalo; coins,
	/// fusions and ranks behave like not using.
	/// </summary>
	public void AccionBotonUsarRegalo()
	{
		if (bloqueadoPorAnimacionCarta) return;

		if (cartaAcualPorRecoger <= 0) { Debug.LogError("No puede llegar aqui!!!"); return; }
		int idRegalo = -1;

		Progreso.Regalo.TipoRegalo tipo = Progreso.Regalo.TipoRegalo.Nada;

		if (cartaAcualPorRecoger == 1)
		{
			tipo = carta1.m_tipoRegalo;
			idRegalo = carta1.m_idRegalo;
		}
		if (cartaAcualPorRecoger == 2)
		{
			tipo = carta2.m_tipoRegalo;
			idRegalo = carta2.m_idRegalo;
		}

		switch (tipo)
		{
			case Progreso.Regalo.TipoRegalo.Accesorio:
			case Progreso.Regalo.TipoRegalo.Coche:
			case Progreso.Regalo.TipoRegalo.Circuito:
			case Progreso.Regalo.TipoRegalo.Derrape:
			case Progreso.Regalo.TipoRegalo.Claxon:
				// The flag is true only while card 1's reward has been fetched but not yet
				// revealed, meaning card 2 was shown first and card 1 is still pending.
				m_ControladorMenu.CambiarMenuParaRecibirRegalo(tipo, idRegalo, regalo1PorRecoger == -1 ? false : true);
				break;
			case Progreso.Regalo.TipoRegalo.Monedas:
			case Progreso.Regalo.TipoRegalo.Fusion:
			case Progreso.Regalo.TipoRegalo.Rango:
				//como el usar te envia a personalizar, solo para coches, circuitos y accesorios
				//para monedas, fusiones y rangos se sigue el mismo procedimiento que al no usar
				AccionBotonNoUsarRegalo();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Opens a help popup: 0 gives the experience help, 1 and 2 build a key from the mission's help
	/// text, e.g. "Win Races" → "#WinRaces". Any other value passes an empty text.
	/// </summary>
	public void AccionBotonInfo(int info)
	{
        if (corrutinaMonedas != null) return;

        string texto = "";
        switch (info)
        {
            case 0:
                texto = "#AyudaXP";
                break;
            case 1:
                texto = m_ControladorMenu.infoParaMenu.ayudaMisionFacil;
                texto = '#' + texto.Replace(" ", "");
                break;
            case 2:
                texto = m_ControladorMenu.infoParaMenu.ayudaMisionDificil;
                texto = '#' + texto.Replace(" ", "");
                break;
            default:
                break;
        }

        m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.AyudaMision, texto);
    }

    public void AccionBotonMasInformacion()
    {
        m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.MasInformacion);
    }

    /// <summary>
    /// Reveals the card left over from a double payout. It shows the machine and missions again,
    /// lights the machine, shows only the pending card and starts its coroutine. Both branches play
    /// the first mission's coin animation. The pending markers are cleared straight away.
    /// </summary>
    void RecogerSiguienteRegalo()
    {
		bloqueadoPorAnimacionCarta = true;

		animacionMonedaMision1.Rewind();
        panelCartasRegalo.SetActive(false);
        SetActiveMaquinaMisiones(true);
        EncenderApagarAnimacionMaquina(true);

        if (cartaQueQuedaPorRecoger == 1)
        {
            carta2.gameObject.SetActive(false);
            carta1.gameObject.SetActive(true);
            
            corrutinaMonedas = StartCoroutine(AnimacionRecogerPremioCarta1(animacionMonedaMision1));
        }
        else if (cartaQueQuedaPorRecoger == 2)
        {
            carta2.gameObject.SetActive(true);
            carta1.gameObject.SetActive(false);

			corrutinaMonedas = StartCoroutine(AnimacionRecogerPremioCarta2(animacionMonedaMision1));
		}
        cartaQueQuedaPorRecoger = -1;
        m_ControladorMenu.meQuedaRegaloPorRecoger = false;
	}

	/// <summary>
	/// Puts the screen back to its idle state after rewards: it hides the card panel, restores both
	/// cards, turns the machine off and resets both coins. Experience is zeroed here, so
	/// CerrarPantalla and OnDisable then save 0 as the bar's start.
	/// </summary>
	public void TerminarRecogerRegalos()
	{
		panelCartasRegalo.SetActive(false);
        SetActiveMaquinaMisiones(true);
        animacionMonedaMision1.Rewind();
        animacionMonedaMision2.Rewind();

        carta1.RetornarAPosicionInicial();
        carta2.RetornarAPosicionInicial();

        experienciaActual = 0;
        experienciaAntigua = 0;

        EncenderApagarAnimacionMaquina(false);

        cartaAcualPorRecoger = -1;
        cartaQueQuedaPorRecoger = -1;

        // Both coins go back to the same fixed local position with no rotation.
        Vector3 posicionMonedas = new Vector3(-412f, 13f, -70f);

        monedaMision1.SetActive(false);
        animacionMonedaMision1.Rewind();
        monedaMision1.transform.localPosition = posicionMonedas;
        monedaMision1.transform.localRotation = Quaternion.identity;

        monedaMision2.SetActive(false);
        animacionMonedaMision2.Rewind();
        monedaMision2.transform.localPosition = posicionMonedas;
        monedaMision2.transform.localRotation = Quaternion.identity;

        ActualizarPanelMisiones();
    }

    void SetActiveMaquinaMisiones(bool encender)
    {
        maquinaRegalos.SetActive(encender);
        panelMisiones.SetActive(encender);
    }

    /// <summary>
    /// Drives the machine's "MaquinaEncendida" animator bool and its sound child, and swaps the
    /// shared material on all four renderers. With key input, lighting also passes false to
    /// SetBotonActivo for the collect button.
    /// </summary>
    void EncenderApagarAnimacionMaquina(bool encender)
    {
        animator_maquinaRegalos.SetBool("MaquinaEncendida", encender);
        animator_maquinaRegalos.transform.Find("SonidoMaquinaEncendida").gameObject.SetActive(encender);
        if (encender)
        {
            if (Config.inputMenu == Config.InputEnMenu.Teclas)
            {
                m_ControladorMenu.GetComponent<ControladorMenuConBotones>().SetBotonActivo(botonRecogerPremio, false);
            }

            for (int i = 0; i < rendererMaquinaParaEncender.Length; i++)
            {
                rendererMaquinaParaEncender[i].sharedMaterial = materialMaquinaEncendida;
            }
        }
        else
        {
            for (int i = 0; i < rendererMaquinaParaEncender.Length; i++)
            {
                rendererMaquinaParaEncender[i].sharedMaterial = materialMaquinaApagada;
            }

        }
    }

    /// <summary>
    /// Refreshes the mission panel. The bar shows experienciaAntigua, not the current value, so
    /// AnimacionLlenadoDeBarra can fill from there. With a target of 0 the float division gives NaN
    /// or infinity rather than throwing.
    /// </summary>
    void ActualizarPanelMisiones()
    {
        int experienciaAntigua = this.experienciaAntigua;
        int experienciaParaSiguienteNivel = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
        string texto = LanguageManager.instance.DameTexto("#Reach", textoAlcanzaExperiencia);
        // Only " N " with spaces on both sides is replaced, e.g. a target of 300 turns "Reach N
        // XP" into "Reach 300 XP".
        texto = texto.Replace(" N ", " "+experienciaParaSiguienteNivel.ToString() + " ");
        textoAlcanzaExperiencia.text = texto;
        textoExperienciaActual.text = experienciaAntigua + "/" + experienciaParaSiguienteNivel;
        fillBarraExperiencia.fillAmount = (float)experienciaAntigua / (float)experienciaParaSiguienteNivel;


        string mision = m_ControladorMenu.infoParaMenu.misionFacil;
        mision = mision.Replace(" ", "");
        mision = LanguageManager.instance.DameTexto("#" + mision, textoMision1, false, true);
        // Replace swaps every uppercase N in the translated text for the mission parameter, so
        // translations must use N only as the placeholder.
        mision = mision.Replace("N", Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.parametroN.ToString());
        textoMision1.text = mision;
        

        mision = m_ControladorMenu.infoParaMenu.misionDificil;
        mision = mision.Replace(" ", "");
        mision = LanguageManager.instance.DameTexto("#" + mision, textoMision2, false, true);
        mision = mision.Replace("N", Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.parametroN.ToString());
        textoMision2.text = mision;

        botonInfoMision1.SetActive(m_ControladorMenu.infoParaMenu.ayudaMisionFacil.Length > 0);
        botonInfoMision2.SetActive(m_ControladorMenu.infoParaMenu.ayudaMisionDificil.Length > 0);
        // A coin appears beside each mission that is completed but not yet collected.
        monedaMision1.SetActive(m_ControladorMenu.infoParaMenu.estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar);
        monedaMision2.SetActive(m_ControladorMenu.infoParaMenu.estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar);

        carta1.SetReversoCarta(Progreso.PlayerProgreso.instance.TipoRegaloMision(1));
        carta2.SetReversoCarta(Progreso.PlayerProgreso.instance.TipoRegaloMision(2));
    }

    /// <summary>
    /// Forces a full experience bar and an uncollected easy mission, then refreshes and reopens the
    /// screen so the reward flow can be run.
    /// </summary>
    void FakeMisionesCompletadas()
    {
        experienciaAntigua = 0;
        experienciaActual = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
        Progreso.PlayerProgreso.instance.puntosXp = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
        Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision = Progreso.MisionActual.EstadoMision.completadaSinCobrar;
        ActualizarPanelMisiones();
        AbrirPantalla();
    }
	 
	/// <summary>
	/// Same state change as FakeMisionesCompletadas: full experience, easy mission uncollected,
	/// then a refresh and reopen.
	/// </summary>
	void FakeMisionesUnaCompletadas()
	{
		experienciaAntigua = 0;
		experienciaActual = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
		Progreso.PlayerProgreso.instance.puntosXp = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
		Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision = Progreso.MisionActual.EstadoMision.completadaSinCobrar;
		ActualizarPanelMisiones();
		AbrirPantalla();
	}

    /// <summary>
    /// Maps fusion numbers 1 to 36 to their translated descriptions; any other number returns the
    /// fixed default text unchanged.
    /// </summary>
    string DameDescripcionDeFusion(int numeroFusion)
    {
        string textoNuevoRegalo = "Esta fusion es de lo mejorcito del mercado";

		switch (numeroFusion)
        {
            case 1:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaBrirero", textoInfoNuevoRegalo);
                break;
            case 2:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaPlatano", textoInfoNuevoRegalo);
                break;
            case 3:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaMini", textoInfoNuevoRegalo);
                break;
            case 4:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaMaxi", textoInfoNuevoRegalo);
                break;
            case 5:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaMartillo", textoInfoNuevoRegalo);
                break;
            case 6:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaBazooka", textoInfoNuevoRegalo);
                break;
            case 7:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaHielo", textoInfoNuevoRegalo);
                break;
            case 8:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionGallinaEscudo", textoInfoNuevoRegalo);
                break;
            case 9:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionPlatanoBrirero", textoInfoNuevoRegalo);
                break;
            case 10:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionPlatanoMaxi", textoInfoNuevoRegalo);
                break;
            case 11:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionPlatanoEscudo", textoInfoNuevoRegalo);
                break;
            case 12:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionPlatanoMartillo", textoInfoNuevoRegalo);
                break;
            case 13:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionPlatanoHielo", textoInfoNuevoRegalo);
                break;
            case 14:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBrireRoMaxi", textoInfoNuevoRegalo);
                break;
            case 15:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBrireRoEscudo", textoInfoNuevoRegalo);
                break;
            case 16:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionMartilloRojo", textoInfoNuevoRegalo);
                break;
            case 17:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionMartilloMaxi", textoInfoNuevoRegalo);
                break;
            case 18:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionMartilloHielo", textoInfoNuevoRegalo);
                break;
            case 19:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionMartilloEscudo", textoInfoNuevoRegalo);
                break;
            case 20:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionMartilloBazoka", textoInfoNuevoRegalo);
                break;
            case 21:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionPocionMini", textoInfoNuevoRegalo);
                break;
            case 22:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBazookaMaxi", textoInfoNuevoRegalo);
                break;
            case 23:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBazookaPlatano", textoInfoNuevoRegalo);
                break;
            case 24:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBazookaBrirero", textoInfoNuevoRegalo);
                break;
            case 25:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBazookaHielo", textoInfoNuevoRegalo);
                break;
            case 26:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBazookaFantasma", textoInfoNuevoRegalo);
                break;
            case 27:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionHieloBrirero", textoInfoNuevoRegalo);
                break;
            case 28:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionHieloMaxi", textoInfoNuevoRegalo);
                break;
            case 29:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionEscudoMaxi", textoInfoNuevoRegalo);
                break;
            case 30:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionEscudoMini", textoInfoNuevoRegalo);
                break;
            case 31:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionPlatanoMini", textoInfoNuevoRegalo);
                break;
            case 32:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionHieloArea", textoInfoNuevoRegalo);
                break;
            case 33:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionMaxiMini", textoInfoNuevoRegalo);
                break;
            case 34:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionMartilloMini", textoInfoNuevoRegalo);
                break;
            case 35:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionBrireroMini", textoInfoNuevoRegalo);
                break;
            case 36:
				textoNuevoRegalo = LanguageManager.instance.DameTexto("#DescripcionTocho", textoInfoNuevoRegalo);
                break;
        }

        return textoNuevoRegalo;
    }

    /// <summary>
    /// Returns a translation key for most types. For Fusion it instead returns the
    /// already-translated description and switches on the extra fusion label. Unlisted types give
    /// an empty string.
    /// </summary>
    string DameTextoNuevoRegalo(Progreso.Regalo.TipoRegalo tipo, int numeroFusion = 0)
    {
        string texto = "";
        switch (tipo)
        {
            case Progreso.Regalo.TipoRegalo.Accesorio:
                texto = "#infoCartaAccesorio";
                break;
            case Progreso.Regalo.TipoRegalo.Circuito:
                texto = "#infoCartaCircuito";
                break;
            case Progreso.Regalo.TipoRegalo.Claxon:
                texto = "#infoCartaClaxon";
                break;
            case Progreso.Regalo.TipoRegalo.Coche:
                texto = "#infoCartaCoche";
                break;
            case Progreso.Regalo.TipoRegalo.Derrape:
                texto = "#infoCartaDerrape";
                break;
            case Progreso.Regalo.TipoRegalo.Monedas:
                texto = "#infoCartaMonedas";
                break;
            case Progreso.Regalo.TipoRegalo.Fusion:
                // The caller passes this result through DameTexto again, so a fusion description
                // goes through translation twice.
                texto = DameDescripcionDeFusion(numeroFusion);
                textoInfoNuevoRegaloFusion.gameObject.SetActive(true);
                break;
            case Progreso.Regalo.TipoRegalo.Rango:
                texto = "#infoCartaRango";
                break;
            default:
                break;
        }

        return texto;
    }

    /// <summary>
    /// Button label key for the card panel: equip for accessories, horns and drifts; use for
    /// circuits and cars; accept for coins, fusions and ranks.
    /// </summary>
    string DameTextoUsarRegalo(Progreso.Regalo.TipoRegalo tipo)
    {
        string texto = "";
        switch (tipo)
        {
            case Progreso.Regalo.TipoRegalo.Accesorio:
                texto = "#Equipar";
                break;
            case Progreso.Regalo.TipoRegalo.Circuito:
                texto = "#Usar";
                break;
            case Progreso.Regalo.TipoRegalo.Claxon:
                texto = "#Equipar";
                break;
            case Progreso.Regalo.TipoRegalo.Coche:
                texto = "#Usar";
                break;
            case Progreso.Regalo.TipoRegalo.Derrape:
                texto = "#Equipar";
                break;
            case Progreso.Regalo.TipoRegalo.Monedas:
                texto = "#Aceptar";
                break;
            case Progreso.Regalo.TipoRegalo.Fusion:
                texto = "#Aceptar";
                break;
            case Progreso.Regalo.TipoRegalo.Rango:
                texto = "#Aceptar";
                break;
            default:
                break;
        }

        return texto;
    }

    /// <summary>
    /// Collects the mission rewards and starts the reveal. Types and mission states are captured
    /// before PlayerProgreso.RecogerRegalos returns the ids. With both missions uncollected, one
    /// card is revealed and the other is marked pending. If neither mission was uncollected, the
    /// lock is released and nothing plays.
    /// </summary>
    void RecogerRegalos()
    {
		bloqueadoPorAnimacionCarta = true;

		experienciaAntigua = 0; //El tema de animaciones casca si no!
		PersistentDataManager.SetInt("AntiguaXP", 0);

		Progreso.Regalo.TipoRegalo regalo1 = Progreso.Regalo.TipoRegalo.Nada;
        Progreso.Regalo.TipoRegalo regalo2 = Progreso.Regalo.TipoRegalo.Nada;
        
            regalo1 = Progreso.PlayerProgreso.instance.TipoRegaloMision(1);
            regalo2 = Progreso.PlayerProgreso.instance.TipoRegaloMision(2);

            estadoMisionFacil = m_ControladorMenu.infoParaMenu.estadoMisionFacil;
            estadoMisionDificil = m_ControladorMenu.infoParaMenu.estadoMisionDificil;

        // Each card is filled only when its id is not -1.
        Progreso.PlayerProgreso.instance.RecogerRegalos(out regalo1PorRecoger, out regalo2PorRecoger);

        if (regalo1PorRecoger != -1)
        {
            carta1.SetEstadoCarta(regalo1, regalo1PorRecoger);
        }
        if (regalo2PorRecoger != -1)
        {
            carta2.SetEstadoCarta(regalo2, regalo2PorRecoger);
        }

        // Hard mission uncollected: if the easy one is too, the pending-gift flag is raised so the
        // second card is revealed later.
        if (estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar) //Dificil finalmente completada
        {
            if (estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar) //las 2 misiones estaban completadas
            {
                m_ControladorMenu.meQuedaRegaloPorRecoger = true;
            }

            estadoMisionDificil = Progreso.MisionActual.EstadoMision.sinCompletar;

            // With both missions paid and a hard reward that is not a circuit, card 2 is revealed
            // first and card 1 waits. In any other case card 1 is revealed first, still using the
            // second mission's coin, and card 2 waits if the easy mission was also uncollected.
            if (regalo2 != Progreso.Regalo.TipoRegalo.Circuito && m_ControladorMenu.meQuedaRegaloPorRecoger)
            {
                if (estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar)
                {
                    cartaQueQuedaPorRecoger = 1;
                }

				corrutinaMonedas = StartCoroutine(AnimacionRecogerPremioCarta2(animacionMonedaMision2));
			}
            else
            {
                if (estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar)
                {
                    cartaQueQuedaPorRecoger = 2;
                }

				corrutinaMonedas = StartCoroutine(AnimacionRecogerPremioCarta1(animacionMonedaMision2));
			}
        }
        else if (estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar) //Facil finalmente completada
        {
            estadoMisionFacil = Progreso.MisionActual.EstadoMision.sinCompletar;
			// Only the easy mission was uncollected: card 1 is revealed with the first mission's
			// coin.
			corrutinaMonedas = StartCoroutine(AnimacionRecogerPremioCarta1(animacionMonedaMision1));
        }
        else //Error!
        {
			bloqueadoPorAnimacionCarta = false;
		}
    }

    void Update()
    {
    }

    /// <summary>
    /// Animates the bar after a one-second pause. t grows by 1.5 per second, so the fill takes
    /// about 0.67 s. Example: 100 to 250 with a target of 300 moves the fill from 0.333 to 0.833,
    /// and halfway the text reads 175/300. At the end it saves the new start, may light the
    /// machine, and releases the lock.
    /// </summary>
    IEnumerator AnimacionLlenadoDeBarra()
    {
        bloqueadoPorAnimacionBarra = true;

        yield return new WaitForSeconds(1f);

        float t = 0;
        float valorInicial = (float)experienciaAntigua / (float)m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
        float valorFinal = (float)experienciaActual / (float)m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
        while (t < 1)
        {
            t += Time.deltaTime * 1.5f;
            if (t > 1)
            {
                t = 1;
            }
            fillBarraExperiencia.fillAmount = Mathf.Lerp(valorInicial, valorFinal, t);
            textoExperienciaActual.text = ((int)Mathf.Lerp(experienciaAntigua, experienciaActual, t)).ToString() +
                                          "/" + m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;

            yield return null;
        }

        experienciaAntigua = experienciaActual;

        if (experienciaActual >= m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel)
        {
            if (m_ControladorMenu.infoParaMenu.estadoMisionFacil == Progreso.MisionActual.EstadoMision.completadaSinCobrar ||
                m_ControladorMenu.infoParaMenu.estadoMisionDificil == Progreso.MisionActual.EstadoMision.completadaSinCobrar)
            {
                EncenderApagarAnimacionMaquina(true);
            }
        }

        bloqueadoPorAnimacionBarra = false;

    }

    /// <summary>
    /// Reveals card 1: it hides the top bar, plays the given coin, hides the machine and card 2,
    /// and plays the card animation. When that ends it fills the panel texts, marks card 1 as
    /// current and offers only the close button, wired to AccionBotonNoUsarRegalo. Unlike the card
    /// 2 version it does not set the lock itself; its callers set it.
    /// </summary>
    IEnumerator AnimacionRecogerPremioCarta1(Animation monedaAEntrar)
    {
		m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);
		monedaAEntrar.Play();
        while (monedaAEntrar.isPlaying)
        {
            yield return null;
        }

		ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("sonidoMeter1MonedaEnMaquina");

		SetActiveMaquinaMisiones(false);

        carta2.gameObject.SetActive(false);
        carta1.m_animation.Play();

		if (carta1.m_tipoRegalo == Progreso.Regalo.TipoRegalo.Fusion)
		{
			esFusion = true;
		}
		else
		{
			esFusion = false;
		}

		while (carta1.m_animation.isPlaying)
        {
            yield return null;
        }

		// Switched off before DameTextoNuevoRegalo runs, so for a fusion the call that follows
		// leaves the fusion label on.
		textoInfoNuevoRegaloFusion.gameObject.SetActive(false);
		textoInfoNuevoRegalo.text = LanguageManager.instance.DameTexto(DameTextoNuevoRegalo(carta1.m_tipoRegalo, regalo1PorRecoger), textoInfoNuevoRegalo);
		textoUsarRegalo.text = LanguageManager.instance.DameTexto(DameTextoUsarRegalo(carta1.m_tipoRegalo),textoUsarRegalo);
		panelCartasRegalo.SetActive(true);
        particulasNuevoRegalo.Play();
		ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoAchievementUnlocked");
		// Clearing the id here makes AccionBotonUsarRegalo's flag false once card 1 has been
		// shown.
		regalo1PorRecoger = -1;

		cartaAcualPorRecoger = 1;


		m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonNoUsarRegalo);
        m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
        
        corrutinaMonedas = null;

		bloqueadoPorAnimacionCarta = false;
	}

    /// <summary>
    /// Card 2 version of the reveal: it sets the lock itself, and it switches the fusion label off
    /// before waiting for the card animation, so DameTextoNuevoRegalo can switch it back on
    /// afterwards.
    /// </summary>
    IEnumerator AnimacionRecogerPremioCarta2(Animation monedaAEntrar)
    {
		bloqueadoPorAnimacionCarta = true;

		m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);
		monedaAEntrar.Play();
		while (monedaAEntrar.isPlaying)
		{
			yield return null;
		}

		ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("sonidoMeter1MonedaEnMaquina");

		SetActiveMaquinaMisiones(false);

		carta1.gameObject.SetActive(false);
		carta2.m_animation.Play();
		textoInfoNuevoRegaloFusion.gameObject.SetActive(false);
		if (carta2.m_tipoRegalo == Progreso.Regalo.TipoRegalo.Fusion)
		{
			esFusion = true;
		}
		else
		{
			esFusion = false;
		}

		while (carta2.m_animation.isPlaying)
		{
			yield return null;
		}
		textoInfoNuevoRegalo.text = LanguageManager.instance.DameTexto(DameTextoNuevoRegalo(carta2.m_tipoRegalo, regalo2PorRecoger), textoInfoNuevoRegalo);
		textoUsarRegalo.text = LanguageManager.instance.DameTexto(DameTextoUsarRegalo(carta2.m_tipoRegalo), textoUsarRegalo);
		panelCartasRegalo.SetActive(true);
		particulasNuevoRegalo.Play();
		ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoAchievementUnlocked");
		regalo2PorRecoger = -1;
		cartaAcualPorRecoger = 2;

		m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonNoUsarRegalo);
        m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
        
        corrutinaMonedas = null;

		bloqueadoPorAnimacionCarta = false;
	}
}
