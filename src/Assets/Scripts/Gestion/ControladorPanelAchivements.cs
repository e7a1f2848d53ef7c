/*
 * Drives the power-up fusion table panel. When it opens, it sets each table button's state from
 * the player's fusion progress. When new fusions were unlocked, it also plays a celebration on
 * each new one, marks its achievement and awards coins with a popup. Inicializar must run first,
 * because it resolves the child UI references and initializes every button. The selected button,
 * btnActual, feeds AccionBotonComprarFusion, which stores it in pwIntentaComprar and opens a buy
 * or info popup; AccionComprarFusion then handles the popup's answer. AbrirPanel shares
 * tengoQuePonermeEnBotonX and monedasTotalesGanadas with the coroutines that finish the
 * celebration and restore the top bar's close button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class ControladorPanelAchivements : MonoBehaviour {

    /// <summary>
    /// Holds the images of the fusion formula shown at the top: two ingredient icons, the operator
    /// signs between them, and the resulting power-up.
    /// </summary>
    struct SumadorFusiones
    {
        public GameObject gameObject;
        public Image producto1;
        public Image producto2;
        public Image resultado;
        public GameObject operadores;

        /// <summary>
        /// Looks up the children by exact name, so renaming Producto1, Producto2, Resultado or
        /// Operadores in the hierarchy makes this throw during Inicializar.
        /// </summary>
        public SumadorFusiones(GameObject go)
        {
            gameObject = go;
            producto1 = go.transform.Find("Producto1").GetComponent<Image>();
            producto2 = go.transform.Find("Producto2").GetComponent<Image>();
            resultado = go.transform.Find("Resultado").GetComponent<Image>();
            operadores = go.transform.Find("Operadores").gameObject;
        }
    }

    // MonoBehaviors
    TextMeshProUGUI nombrePwUp;
    TextMeshProUGUI descripcionPwUp;

    /// <summary>
    /// Table buttons assigned in the inspector; every loop in this class walks this array and
    /// indexes fusionesHechas by each button's power-up type.
    /// </summary>
    [SerializeField]
    BotonPowerUpTablaPeriodica[] botonesPwUps;
    TextMeshProUGUI textoAchievementsConseguidos;
    TextMeshProUGUI textoCartaMonedas;
    Animator animatorMonedas;

    ControladorMenu m_ControladorMenu;
    ControladorMenuConBotones m_ControladorMenuBotones;
    PantallaBotones m_PantallaBotones;
    SumadorFusiones sumadorFusiones;
    /// <summary>
    /// Currently selected button, read by AccionBotonComprarFusion and reset by
    /// AccionComprarFusion.
    /// </summary>
    public BotonPowerUpTablaPeriodica btnActual;

    public ControladorBarraSuperior controladorBarraSuperior;
    public ControladorMenuConBotones controladorMenuBotones;
    /// <summary>
    /// Set when AbrirPanel starts the new-fusion celebration. ForzarBarraSuperiorOn and
    /// CorotinaSonidoCarta both check it, and the first to run with it set restores the close
    /// button, re-enables going back and clears it, so the other skips that step.
    /// </summary>
    bool tengoQuePonermeEnBotonX = false;

    /// <summary>
    /// Coins collected for newly shown fusions: 100 each in Demo monetization and 200 otherwise.
    /// ActualizarMonedasYHacerAnimacion credits the total to the player and resets it to zero.
    /// </summary>
    int monedasTotalesGanadas = 0;

    /// <summary>
    /// Button whose popup is open. AccionBotonComprarFusion sets it, and AccionComprarFusion clears
    /// it on a successful purchase or a cancel.
    /// </summary>
    public BotonPowerUpTablaPeriodica pwIntentaComprar;
    /// <summary>
    /// On iOS, the button that must be pressed a second time before its popup opens.
    /// </summary>
    public BotonPowerUpTablaPeriodica botonAnterior;
    /// <summary>
    /// Set once a popup has been opened on iOS with pointer input. While it is set, cancelling the
    /// popup does not move key selection back to the button.
    /// </summary>
    private bool esIosPuntero = false;

    // Use this for initialization
    public void Inicializar () {
        // The other methods use the references resolved here, so call this before AbrirPanel.
        // Every lookup goes by path, so the child names must match.
        sumadorFusiones = new SumadorFusiones(transform.Find("TextosSuperior/SumaFusion").gameObject);
        nombrePwUp = transform.Find("TextosSuperior/Txt_NombreFusion").GetComponent<TextMeshProUGUI>();
        descripcionPwUp = transform.Find("TextosInferior/Txt_Descripcion").GetComponent<TextMeshProUGUI>();

        m_ControladorMenu = transform.root.GetComponent<ControladorMenu>();
        m_ControladorMenuBotones = transform.root.GetComponent<ControladorMenuConBotones>();
        m_PantallaBotones = transform.GetComponent<PantallaBotones>();

        animatorMonedas = transform.Find("PopUpMonedas").GetComponent<Animator>();
        textoAchievementsConseguidos = animatorMonedas.transform.Find("TextoAchievements").GetComponent<TextMeshProUGUI>();
        textoCartaMonedas = animatorMonedas.transform.Find("Image/Txt_DineroConseguido").GetComponent<TextMeshProUGUI>();

        // Each button sets itself up before AbrirPanel reads its type and state.
        for (int i = 0; i < botonesPwUps.Length; i++)
        {
            botonesPwUps[i].Inicializar();
        }

        // On iOS the second child is scaled to 90% and the first child of the third child is moved
        // to y = 27.
        if (Config.plataforma == GameManager.PlataformaJuego.Ios){
            transform.GetChild(1).localScale = new Vector3(0.9f, 0.9f, 0.9f);
            transform.GetChild(2).GetChild(0).localPosition = new Vector3(0,27,0);
        }
    }

    /// <summary>
    /// With fusionesNuevasQueMostrar true, buttons whose type is in pwUpsNuevos are collected for
    /// the celebration and earn coins, while every other button is refreshed at once; the collected
    /// buttons are refreshed only after their animation. With false, every button is refreshed and
    /// no coins are awarded.
    /// </summary>
    public void AbrirPanel(bool fusionesNuevasQueMostrar, List<Powerup.TipoPowerup> pwUpsNuevos)
    {
        if (fusionesNuevasQueMostrar)
        {
            // Sized to the list but filled only with matching buttons, so trailing slots stay null
            // when a listed type has no button; the coroutine skips null entries. Example: three
            // listed types with two matching buttons give two buttons and one null.
            BotonPowerUpTablaPeriodica[] pwUpQueEnsenenArray = new BotonPowerUpTablaPeriodica[pwUpsNuevos.Count];
            int j = 0;

            bool listaNoVacia = false;
            for (int i = 0; i < botonesPwUps.Length; i++)
            {
                // The loop runs over buttons, not over the list, so a type listed twice still
                // counts once per matching button.
                if (pwUpsNuevos.Contains(botonesPwUps[i].m_TipoPwUp)) {
                    pwUpQueEnsenenArray[j] = botonesPwUps[i];
                    j++;
                    if ( Config.monetizacion == Config.Monetizacion.Demo) {
                        monedasTotalesGanadas += 100;
                    } else {
                        monedasTotalesGanadas += 200;
                    }

                    listaNoVacia = true;
                } else {
                    // Any fusion done at least once marks the button as used before its visual
                    // state is applied.
                    if (Progreso.PlayerProgreso.instance.fusionesHechas[(int)botonesPwUps[i].m_TipoPwUp] > 0)
                    {
                        botonesPwUps[i].estadoActualBoton = BotonPowerUpTablaPeriodica.EstadosBotonPwUp.Usado;
                    }
                    // Exceptions are swallowed so that a failure on one button does not stop the
                    // rest of the table from refreshing.
                    try{
                        PonEstadoDeBoton(botonesPwUps[i]);
                    }catch{
                    }
                }
            }

            // Only when at least one button matched: the top bar is emptied and going back is
            // blocked until the celebration ends.
            if ( pwUpQueEnsenenArray.Length != 0 & listaNoVacia) {
                controladorBarraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);
                controladorMenuBotones.estaPermitidoVolverAtras = false;
                StartCoroutine(AnimacionNuevasFusiones(pwUpQueEnsenenArray));
            }

            // Selection moves to the first top-bar button whether or not anything matched.
            controladorMenuBotones.SetIndexBotonArribaActual(0);
            controladorMenuBotones.prevBoton = controladorMenuBotones.GetBotonActual();
            controladorMenuBotones.SubirBarraSuperior();

            // Lets ForzarBarraSuperiorOn or CorotinaSonidoCarta restore the close button later.
            tengoQuePonermeEnBotonX = true;
        }
        else
        {
            for (int i = 0; i < botonesPwUps.Length; i++)
            {
                if (Progreso.PlayerProgreso.instance.fusionesHechas[(int)botonesPwUps[i].m_TipoPwUp] > 0)
                {
                    botonesPwUps[i].estadoActualBoton = BotonPowerUpTablaPeriodica.EstadosBotonPwUp.Usado;
                }
                try{
                    PonEstadoDeBoton(botonesPwUps[i]);
                }catch{
                }
            }

            // No celebration is pending, so neither coroutine will change the top bar's selection.
            tengoQuePonermeEnBotonX = false;
        }
    }

    /// <summary>
    /// Waits until the loading camera reaches Esperando. Then, for each collected button, it marks
    /// the achievement and plays the celebration, half a second apart. Next it refreshes the whole
    /// table and finally shows the coin popup. Example: three buttons take about 1.5 seconds before
    /// the coins appear.
    /// </summary>
    IEnumerator AnimacionNuevasFusiones(BotonPowerUpTablaPeriodica[] botonesQueHaranAnimacion)
    {

        while (LoadingCamera.instance.estadoActual != LoadingCamera.EstadosCamaraLoading.Esperando)
        {
            yield return null;
        }
        // Fallback that restores the close button after 10 seconds if the coin popup coroutine has
        // not done so yet.
        StartCoroutine(ForzarBarraSuperiorOn());

        for (int i = 0; i < botonesQueHaranAnimacion.Length; i++)
        {

            try{
                // When DameNombreAchivement returns an empty name, no achievement is marked.
                if (LogrosRecords.instance && botonesQueHaranAnimacion[i] != null) {
                    string nombreLogro = LogrosRecords.instance.DameNombreAchivement(botonesQueHaranAnimacion[i].m_TipoPwUp, false);
                    if (nombreLogro != ""){
                        LogrosRecords.instance.MarcarLogroCompletado(nombreLogro);
                    }
                }
            }catch{
            }

            if (botonesQueHaranAnimacion[i] != null)
                botonesQueHaranAnimacion[i].CelebracionUsado();

            yield return new WaitForSeconds(0.5f);
        }

        // Same refresh as in AbrirPanel, now also covering the buttons that were just animated.
        for (int i = 0; i < botonesPwUps.Length; i++)
        {
            if (Progreso.PlayerProgreso.instance.fusionesHechas[(int)botonesPwUps[i].m_TipoPwUp] > 0)
            {
                botonesPwUps[i].estadoActualBoton = BotonPowerUpTablaPeriodica.EstadosBotonPwUp.Usado;
            }

            try{
                PonEstadoDeBoton(botonesPwUps[i]);
            }catch{
            }
        }

        // Runs even when every entry was null, and shows whatever coin total was collected.
        ActualizarMonedasYHacerAnimacion();
    }

    /// <summary>
    /// Fallback timer started by AnimacionNuevasFusiones. It changes nothing if CorotinaSonidoCarta
    /// has already cleared tengoQuePonermeEnBotonX.
    /// </summary>
    IEnumerator ForzarBarraSuperiorOn()
    {
        yield return WaitsForCorutines.dameEspera(10f);

        if (tengoQuePonermeEnBotonX)
        {
            controladorBarraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
            controladorMenuBotones.SetIndexBotonArribaActual(0);
            controladorMenuBotones.SubirBarraSuperior();
            tengoQuePonermeEnBotonX = false;
            controladorMenuBotones.estaPermitidoVolverAtras = true;
        }
    }

    /// <summary>
    /// Picks the visual state from progress. A simple button is Usado if its fusion was done and
    /// NoUsado otherwise. A fused button is NoComprado while its fusion is locked, and otherwise
    /// Usado or NoUsado by the same rule. Reaching Usado also requests the matching achievement, on
    /// every call.
    /// </summary>
    void PonEstadoDeBoton(BotonPowerUpTablaPeriodica btn)
    {
        if (btn.soySimple)
        {
            if (Progreso.PlayerProgreso.instance.fusionesHechas[(int)btn.m_TipoPwUp] > 0)
            {
                btn.SetEstadoBoton(BotonPowerUpTablaPeriodica.EstadosBotonPwUp.Usado);

                try{
                    if (LogrosRecords.instance && btn != null) {
                        string nombreLogro = LogrosRecords.instance.DameNombreAchivement(btn.m_TipoPwUp, false);
                        if (nombreLogro != ""){
                            LogrosRecords.instance.MarcarLogroCompletado(nombreLogro);
                        }
                    }
                }catch{
                }
            }
            else
            {
                btn.SetEstadoBoton(BotonPowerUpTablaPeriodica.EstadosBotonPwUp.NoUsado);
            }
        }
        else
        {
            if (Progreso.PlayerProgreso.instance.TengoDesbloqueadaLaFusionDeEStePowerup(btn.m_TipoPwUp))
            {
                if (Progreso.PlayerProgreso.instance.fusionesHechas[(int)btn.m_TipoPwUp] > 0)
                {
                    btn.SetEstadoBoton(BotonPowerUpTablaPeriodica.EstadosBotonPwUp.Usado);
                    try{
                        if (LogrosRecords.instance && btn != null) {
                            string nombreLogro = LogrosRecords.instance.DameNombreAchivement(btn.m_TipoPwUp, false);
                            if (nombreLogro != ""){
                                LogrosRecords.instance.MarcarLogroCompletado(nombreLogro);
                            }
                        }
                    }catch{
                    }
                }
                else
                {
                    btn.SetEstadoBoton(BotonPowerUpTablaPeriodica.EstadosBotonPwUp.NoUsado);
                }
            }
            else
            {
                btn.SetEstadoBoton(BotonPowerUpTablaPeriodica.EstadosBotonPwUp.NoComprado);
            }
        }
    }

    /// <summary>
    /// Handles the answer of the popup opened by AccionBotonComprarFusion, and returns at once if
    /// no button is pending.
    /// </summary>
    public void AccionComprarFusion(bool comprar)
    {
        if (pwIntentaComprar == null)
            return;

        if (comprar)
        {
            // On a successful purchase the button becomes NoUsado, the popup closes, key
            // navigation returns to the button and its purchase particles play. pwIntentaComprar
            // is cleared, so a repeat call does nothing.
            if (Progreso.PlayerProgreso.instance.ComprarFusionDeEstePowerup(pwIntentaComprar.m_TipoPwUp))
            {
                pwIntentaComprar.SetEstadoBoton(BotonPowerUpTablaPeriodica.EstadosBotonPwUp.NoUsado);
                m_ControladorMenu.CerrarPopUp();
                btnActual = pwIntentaComprar;
                if (Config.inputMenu == Config.InputEnMenu.Teclas)
                {
                    m_ControladorMenuBotones.SetBotonActivo(btnActual, true);
                    m_ControladorMenuBotones.pantallaActual = m_PantallaBotones;
                }
                pwIntentaComprar.particulasComprar.Play();
                pwIntentaComprar = null;
            }
            else
            {
                // On a failed purchase the out-of-money popup is shown and told which button and
                // screen to return to; pwIntentaComprar stays set.
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SinDinero, "", -1);
                m_ControladorMenu.mensajePopUp.botonAnteriorAEntrar = pwIntentaComprar;
                m_ControladorMenu.mensajePopUp.pantallaAnterior = m_PantallaBotones;
            }
        }
        else
        {
            // Cancel path: close the popup and, for key input unless the iOS pointer flag is set,
            // put the selection back on the button.
            m_ControladorMenu.CerrarPopUp();
            btnActual = pwIntentaComprar;
            if (Config.inputMenu == Config.InputEnMenu.Teclas && !esIosPuntero)
            {
                m_ControladorMenuBotones.SetBotonActivo(btnActual, true);
                m_ControladorMenuBotones.pantallaActual = m_PantallaBotones;
            }

            pwIntentaComprar = null;
        }
    }

    /// <summary>
    /// Opens a popup for the selected button: a buy offer for a locked fusion, otherwise an info
    /// text that depends on whether the fusion has been used. Ignored while going back is blocked,
    /// which AbrirPanel does during the celebration.
    /// </summary>
    public void AccionBotonComprarFusion()
    {
        if (!controladorMenuBotones.estaPermitidoVolverAtras)
            return;

        // On iOS the first press on a button only records it, and a second press on the same
        // button opens the popup. Example: tapping A, then B, then B opens B's popup on the third
        // tap.
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            if (botonAnterior == null)
            {
                botonAnterior = btnActual;
                return;
            }

            if (botonAnterior != btnActual)
            {
                botonAnterior = btnActual;
                return;
            }
        }

        if (btnActual != null) {
            if (!Progreso.PlayerProgreso.instance.TengoDesbloqueadaLaFusionDeEStePowerup(btnActual.m_TipoPwUp)) {
                // The buy offer opens only when fusionesDesbloqueadas is not empty; otherwise a
                // locked button opens nothing.
                if (Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Count > 0) {
                    pwIntentaComprar = btnActual;
                    m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ComprarFusiones, nombrePwUp.text, -1);
                }
            } else if (btnActual.estadoActualBoton == BotonPowerUpTablaPeriodica.EstadosBotonPwUp.NoUsado) {
                pwIntentaComprar = btnActual;
                m_ControladorMenu.MostrarPopUp( ControladorMensajePopUp.TiposMensaje.InfoFusion, LanguageManager.instance.DameTexto("#PwUpNoUsado"), -1);
            } else {
                pwIntentaComprar = btnActual;
                m_ControladorMenu.MostrarPopUp( ControladorMensajePopUp.TiposMensaje.InfoFusion, LanguageManager.instance.DameTexto("#PwUpUsado"), -1);
            }

            // Remembered so that the cancel path of AccionComprarFusion leaves the selection
            // alone; nothing in this class resets it.
            if (Config.plataforma == GameManager.PlataformaJuego.Ios && Config.inputMenu == Config.InputEnMenu.Puntero)
            {
                esIosPuntero = true;
            }
        }
    }


    /// <summary>
    /// Shows the display name and translated description for a type. ninguno clears both, and a
    /// type not listed in the switch keeps the initial fallback values.
    /// </summary>
    public void ActualizarNombreYDescripcionDelPowerupActual(Powerup.TipoPowerup miTipoPwUp)
    {
        if (miTipoPwUp == Powerup.TipoPowerup.ninguno)
        {
            nombrePwUp.text = "";
            descripcionPwUp.text = "";
            return;
        }

        string nombre = "BananaZooka";
        string desc = "A bananized way to enjoy explosions";

        switch (miTipoPwUp)
        {
            case Powerup.TipoPowerup.bazoka:
                nombre = "Bazooka";
                desc = "#DescripcionBazooka";
                break;
            case Powerup.TipoPowerup.bazokaEscudo:
                nombre = "Ghostly Bazooka";
                desc = "#DescripcionBazookaFantasma";
                break;
            case Powerup.TipoPowerup.bazokaHielo:
                nombre = "Frozen Bazooka";
                desc = "#DescripcionBazookaHielo";
                break;
            case Powerup.TipoPowerup.bazokaPlatano:
                nombre = "BananaZooka";
                desc = "#DescripcionBazookaPlatano";
                break;
            case Powerup.TipoPowerup.bazokaPocionmaxi:
                nombre = "Bazooka XL";
                desc = "#DescripcionBazookaMaxi";
                break;
            case Powerup.TipoPowerup.bazokaPocionmini:
                nombre = "Triple Bazooka";
                desc = "#DescripcionPocionMini";
                break;
            case Powerup.TipoPowerup.bazokaBrirero:
                nombre = "Red Bazooka";
                desc = "#DescripcionBazookaBrirero";
                break;
            case Powerup.TipoPowerup.escudo:
                nombre = "Shield";
                desc = "#DescripcionEscudo";
                break;
            case Powerup.TipoPowerup.escudoHieloPocionmini:
                nombre = "Ice Area Drink";
                desc = "#DescripcionHieloArea";
                break;
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
                nombre = "Monkey Hammer";
                desc = "#DescripcionMartilloMini";
                break;
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
                nombre = "Banana Area Drink";
                desc = "#DescripcionPlatanoMini";
                break;
            case Powerup.TipoPowerup.escudoPocionmaxi:
                nombre = "Shield Cola XL";
                desc = "#DescripcionEscudoMaxi";
                break;
            case Powerup.TipoPowerup.escudoPocionmini:
                nombre = "Mini-Bomb Area Drink";
                desc = "#DescripcionEscudoMini";
                break;
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
                nombre = "Big UFO";
                desc = "#DescripcionMaxiMini";
                break;
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                nombre = "UFO Area Drink";
                desc = "#DescripcionBrireroMini";
                break;
            case Powerup.TipoPowerup.gallina:
                nombre = "Chicken";
                desc = "#DescripcionGallina";
                break;
            case Powerup.TipoPowerup.gallinaBazoka:
                nombre = "Warrior Chicken";
                desc = "#DescripcionGallinaBazooka";
                break;
            case Powerup.TipoPowerup.gallinaEscudo:
                nombre = "Ghostly Chicken";
                desc = "#DescripcionGallinaEscudo";
                break;
            case Powerup.TipoPowerup.gallinaHielo:
                nombre = "Frozen Chicken";
                desc = "#DescripcionGallinaHielo";
                break;
            case Powerup.TipoPowerup.gallinaMartillo:
                nombre = "Chicken Hammer";
                desc = "#DescripcionGallinaMartillo";
                break;
            case Powerup.TipoPowerup.gallinaPlatano:
                nombre = "Yellow Chicken";
                desc = "#DescripcionGallinaPlatano";
                break;
            case Powerup.TipoPowerup.gallinaPocionmaxi:
                nombre = "Chicken XL";
                desc = "#DescripcionGallinaMaxi";
                break;
            case Powerup.TipoPowerup.gallinaPocionmini:
                nombre = "Triple Chicken";
                desc = "#DescripcionGallinaMini";
                break;
            case Powerup.TipoPowerup.gallinaBrirero:
                nombre = "Red Chicken";
                desc = "#DescripcionGallinaBrirero";
                break;
            case Powerup.TipoPowerup.hielo:
                nombre = "Ice Cube";
                desc = "#DescripcionHielo";
                break;
            case Powerup.TipoPowerup.hieloPocionmaxi:
                nombre = "Big Ice Cube";
                desc = "#DescripcionHieloMaxi";
                break;
            case Powerup.TipoPowerup.hieloBrirero:
                nombre = "Red Ice Cube";
                desc = "#DescripcionHieloBrirero";
                break;
            case Powerup.TipoPowerup.hieloEscudo:
                nombre = "Ghost Ice Cube";
                desc = "#DescripcionTocho";
                break;
            case Powerup.TipoPowerup.martillo:
                nombre = "Hammer";
                desc = "#DescripcionMartillo";
                break;
            case Powerup.TipoPowerup.martilloBazoka:
                nombre = "Explosive Hammer";
                desc = "#DescripcionMartilloBazoka";
                break;
            case Powerup.TipoPowerup.martilloEscudo:
                nombre = "Ghost Hammer";
                desc = "#DescripcionMartilloEscudo";
                break;
            case Powerup.TipoPowerup.martilloHielo:
                nombre = "Frozen Hammer";
                desc = "#DescripcionMartilloHielo";
                break;
            case Powerup.TipoPowerup.martilloPocionmaxi:
                nombre = "Hammer XL";
                desc = "#DescripcionMartilloMaxi";
                break;
            case Powerup.TipoPowerup.martilloBrirero:
                nombre = "Hammer God";
                desc = "#DescripcionMartilloRojo";
                break;
            case Powerup.TipoPowerup.platano:
                nombre = "Banana";
                desc = "#DescripcionPlatano";
                break;
            case Powerup.TipoPowerup.platanoEscudo:
                nombre = "Monkey Bananas";
                desc = "#DescripcionPlatanoEscudo";
                break;
            case Powerup.TipoPowerup.platanoHielo:
                nombre = "Hipnotic Monkey";
                desc = "#DescripcionPlatanoHielo";
                break;
            case Powerup.TipoPowerup.platanoMartillo:
                nombre = "Hammer Monkey";
                desc = "#DescripcionPlatanoMartillo";
                break;
            case Powerup.TipoPowerup.platanoPocionmaxi:
                nombre = "Banana XL";
                desc = "#DescripcionPlatanoMaxi";
                break;
            case Powerup.TipoPowerup.platanoBrirero:
                nombre = "Red Banana";
                desc = "#DescripcionPlatanoBrirero";
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                nombre = "Maxi Cola";
                desc = "#DescripcionMaxi";
                break;
            case Powerup.TipoPowerup.pocionmini:
                nombre = "Mini Bomb";
                desc = "#DescripcionBombaMini";
                break;
            case Powerup.TipoPowerup.brirero:
                nombre = "Turbo Cola";
                desc = "#DescripcionBrireRo";
                break;
            case Powerup.TipoPowerup.brireroEscudo:
                nombre = "Ghostly Turbo";
                desc = "#DescripcionBrireRoEscudo";
                break;
            case Powerup.TipoPowerup.brireropocionmaxi:
                nombre = "Turbo Cola XL";
                desc = "#DescripcionBrireRoMaxi";
                break;
            case Powerup.TipoPowerup.tocho:
                nombre = "Brick";
                desc = "#DescripcionTocho";
                break;
        }

        nombrePwUp.text = nombre;
        // The name is written as is, while the description goes through LanguageManager using the
        // key chosen above.
        descripcionPwUp.text = LanguageManager.instance.DameTexto(desc, descripcionPwUp);
    }


    /// <summary>
    /// Shows a simple button as a single icon in the Producto2 slot, and a fused one as ingredient
    /// plus ingredient equals result. m_boton may be omitted only with ninguno, because every other
    /// type reads it.
    /// </summary>
    public void MostrarSumaDeEstaFusion(Powerup.TipoPowerup miTipoPwUp, BotonPowerUpTablaPeriodica m_boton = null)
    {
        if (miTipoPwUp == Powerup.TipoPowerup.ninguno)
        {
            sumadorFusiones.producto2.gameObject.SetActive(false);
            sumadorFusiones.operadores.SetActive(false);
            sumadorFusiones.producto1.gameObject.SetActive(false);
            sumadorFusiones.resultado.gameObject.SetActive(false);
        }
        else
        {
            sumadorFusiones.producto2.gameObject.SetActive(true);
            if (m_boton.soySimple)
            {
                sumadorFusiones.operadores.SetActive(false);
                sumadorFusiones.producto1.gameObject.SetActive(false);
                sumadorFusiones.resultado.gameObject.SetActive(false);
                sumadorFusiones.producto2.sprite = m_boton.m_Sprite;
            }
            else
            {
                sumadorFusiones.operadores.SetActive(true);
                sumadorFusiones.producto1.gameObject.SetActive(true);
                sumadorFusiones.resultado.gameObject.SetActive(true);
                sumadorFusiones.producto1.sprite = m_boton.spriteFusion1;
                sumadorFusiones.producto2.sprite = m_boton.spriteFusion2;
                sumadorFusiones.resultado.sprite = m_boton.m_Sprite;
            }
        }
    }

    /// <summary>
    /// Writes the coin total and the achievement count into the popup, credits the coins and resets
    /// the counter. The count divides by the same per-fusion reward used in AbrirPanel: for
    /// example, 600 coins outside Demo gives 3, which replaces N in the translated text.
    /// </summary>
    public void ActualizarMonedasYHacerAnimacion()
    {
        textoCartaMonedas.text = monedasTotalesGanadas + "$";
        textoAchievementsConseguidos.text = LanguageManager.instance.DameTexto("#AchievementsUnlocked", textoAchievementsConseguidos);
        int cantAchv = 0;
        if (Config.monetizacion == Config.Monetizacion.Demo) {
            cantAchv = monedasTotalesGanadas / 100;
        } else {
            cantAchv = monedasTotalesGanadas / 200;
        }
        textoAchievementsConseguidos.text = textoAchievementsConseguidos.text.Replace("N", cantAchv.ToString());
        animatorMonedas.gameObject.SetActive(true);
        animatorMonedas.SetTrigger("Sacar");
        // Coins are credited here, once per call, before the popup animation runs.
        Progreso.PlayerProgreso.instance.monedas += monedasTotalesGanadas;
        monedasTotalesGanadas = 0;
        StartCoroutine(CorotinaSonidoCarta());
    }

    /// <summary>
    /// Plays the card sound half a second after the popup appears, keeps the popup visible three
    /// more seconds, then restores the close button and hides the popup.
    /// </summary>
    public IEnumerator CorotinaSonidoCarta()
    {
        yield return new WaitForSeconds(0.5f);
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoAchievementCartaMonedas", 1f, 0f, true);
        yield return new WaitForSeconds(3f);

        // The bar is set to close-only even when no celebration is pending.
        controladorBarraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);

        if (tengoQuePonermeEnBotonX)
        {
            controladorMenuBotones.SetIndexBotonArribaActual(0);
            controladorMenuBotones.SubirBarraSuperior();
            tengoQuePonermeEnBotonX = false;
            controladorMenuBotones.estaPermitidoVolverAtras = true;
        }
        animatorMonedas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each time the panel is shown, the top bar is put in close-only mode and made active. With
    /// pointer input, the name, description and formula are cleared because nothing is hovered yet.
    /// </summary>
    private void OnEnable()
    {
        controladorBarraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);

        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            ActualizarNombreYDescripcionDelPowerupActual(Powerup.TipoPowerup.ninguno);
            MostrarSumaDeEstaFusion(Powerup.TipoPowerup.ninguno);
        }

        transform.root.GetComponent<ControladorMenu>().barraSuperior.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        controladorBarraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
    }
}
