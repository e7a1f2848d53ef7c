/*
 * Runs the post-race reward screen. On enable it shows the XP bar starting from the last XP value
 * saved to persistent storage, fills in the two mission texts, and turns the reward machine on
 * once XP reaches the requirement of the easy mission. When the player collects, RecogerRegalos
 * finds which missions are completed but not yet collected, plays the coin animations, gets two
 * reward numbers from the progress object and reveals one card at a time through MostrarCartas and
 * MostrarCarta, with CerrarRecogidaDeCarta chaining to the next pending card. The flags
 * hayQueMostrarCarta1/2, noHacerEnable and noHacerDisable carry pending cards across a
 * disable/enable cycle when the player leaves for the workshop to equip a reward. The persisted
 * keys AntiguaXP and AntiguoEstadoMision1/2 remember what was already shown, so bar growth and
 * confetti only replay for new progress. Accessory reward numbers pack a car number and an
 * accessory index as car*100+accessory.
 */
using System.Collections;
using System.Collections.Generic;
using Progreso;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// managerUI and botonClickado are used here but not declared here, so they come from
/// ManagerPantallaBase. Every screen switch, cursor move and progress query in this class goes
/// through managerUI.
/// </summary>
public class ManagerPantallaFinalCarrera : ManagerPantallaBase
{
    /// <summary>
    /// Start resolves this from managerUI.pantallaTaller. Later code reads the per-car accessory
    /// sprite arrays from it, and BotonEquiparCarta uses it to switch the workshop camera.
    /// </summary>
    public ManagerNuevaPantallaTaller taller;
    /// <summary>
    /// A cached 1.5 second wait that MostrarCarta yields before raising a card. Reusing one
    /// WaitForSeconds instance avoids allocating a new one on every reveal.
    /// </summary>
    public WaitForSeconds esperaRecogerPremios = new WaitForSeconds(1.5f);
    /// <summary>
    /// A one-second wait shared by both halves of the insert-coin blink loop, which gives a
    /// two-second blink cycle.
    /// </summary>
    WaitForSeconds espera1sec = new WaitForSeconds(1f);
    public BotonUICursores botonInfoXP;

    /// <summary>
    /// The font given to a card's text depends on the reward: fuenteMonedas for money amounts,
    /// fuenteRango for rank numbers and fuenteBase for rewards whose card text is empty.
    /// </summary>
    public TMP_FontAsset fuenteMonedas;
    public TMP_FontAsset fuenteRango;
    public TMP_FontAsset fuenteBase;

    public Animator _animCartas;
    public Animator _animMonedas;

    public RotarObjeto rotarMoneda1;
    public RotarObjeto rotarMoneda2;

    /// <summary>
    /// Mission texts from the last refresh that ran outside Start. Until the first such refresh
    /// they hold the placeholder "Mision". OnEnable, the resume branch and BotonEquiparCarta write
    /// them back, so the screen can show the missions as they were before collecting changed them.
    /// </summary>
    string misionAntigua1 = "Mision";
    string misionAntigua2 = "Mision";
    /// <summary>
    /// Localized help texts filled by ActualizarAyudasMisiones. AbrirMenuInfo shows them for the
    /// keys "MisionFacil" and "MisionDificil". When a mission has no help, the previous text is
    /// kept.
    /// </summary>
    string ayudaMision1 = "";
    string ayudaMision2 = "";

    /// <summary>
    /// When both cards are pending, true reveals card 1 first. RecogerRegalos sets it from
    /// EncontrarCartaPrioritaria only in the case where both missions are uncollected.
    /// </summary>
    bool primeroLaFacil = true;

    public Sprite[] spritesCircuitos;
    public Sprite[] spritesClaxons;
    public Sprite[] spritesDerrapes;
    public Sprite spriteRango;
    public Sprite spriteMonedas;
    public Sprite spriteFusion;

    public ParticleSystem confetiMoneda1;
    public ParticleSystem confetiMoneda2;

    public int miExperienciaAnterior = 0;

    // Cartas
    public Image carta1Frente;
    public Image carta1Dorso;
    public Image carta2Frente;
    public Image carta2Dorso;

    public GameObject insertCoinEncendido;
    public GameObject insertCoinapagado;

    public Animator animMaquina;

    /// <summary>
    /// ActualizarPivotes swaps every renderer in this array between materialEncendido and
    /// materialApagado, so the machine looks lit only while XP meets the requirement.
    /// </summary>
    public MeshRenderer[] renderersEncendidoApagado;
    public Material materialEncendido;
    public Material materialApagado;
    public GameObject particulasHumo;

    public GameObject panel;

    /// <summary>
    /// The XP bar fill is value divided by the required XP. antiguaXP is where the bar animation
    /// starts; it is loaded from "AntiguaXP" and overwritten as soon as an animation begins. curva
    /// shapes the 0..1 progress of the animation.
    /// </summary>
    public Image imagenBarraExperiencia;
    public int antiguaXP = 0;
    public int experienciaQueTengoAhora = 0;
    public AnimationCurve curva;
    float numeroACambiar;

    public TextMeshProUGUI textoPanelAyuda;

    public Image imagenDificilCompletado;
    public Image imagenFacilCompletado;

    // los tipos de cromo:
    public Sprite tipoCromoAccesorio;
    public Sprite tipoCromoCircuito;
    public Sprite tipoCromoCoche;
    public Sprite tipoCromoClaxon;
    public Sprite tipoCromoDerrape;
    public Sprite tipoCromoRango;
    public Sprite tipoCromoMonedas;
    public Sprite tipoCromoFusion;

    public GameObject botonAyuda1;
    public GameObject botonAyuda2;
    public GameObject barraSuperior;

    public float numero = 0f;
    /// <summary>
    /// True after a collect press opened the help panel instead of cards. CerrarMenuInfo reads it
    /// to choose where the cursor goes and then clears it.
    /// </summary>
    bool deRecogida = false;
    /// <summary>
    /// Pending reveals. RecogerRegalos sets these, MostrarCartas clears the one it shows, and
    /// CerrarRecogidaDeCarta keeps calling MostrarCartas while either is still true. OnDisable
    /// clears both unless noHacerDisable is set.
    /// </summary>
    bool hayQueMostrarCarta1 = false;
    bool hayQueMostrarCarta2 = false;
    /// <summary>
    /// True only when a collection covers both missions. MostrarCarta uses it to skip the 1.5
    /// second wait before the second card.
    /// </summary>
    bool mostrandoLas2Cartas = false;

    public ParticleSystem confetiRecogerPremios;
    public GameObject confetiConstante;

    public GameObject panelApagar;

    public TextMeshProUGUI textoCarta1;
    public TextMeshProUGUI textoCarta2;
    public TextMeshProUGUI textoReach;
    public TextMeshProUGUI textoBarraXP;

    /// <summary>
    /// Flips on each help close that came from a collect press. On the first close the cursor
    /// returns to the previous button; on the second it jumps to managerUI.botonX and the flag
    /// resets.
    /// </summary>
    bool heEntradoEnNoTengoXPoMisionesAcabadas = false;

    public GameObject menuInfo;

    public AudioSource _aSConfeti;

    public GameObject sonidoMaquina;
    public GameObject loopCelebracion;

    public GameObject botonCarta1;
    public GameObject botonCarta2;
    public GameObject infoCarta2GO;
    public GameObject infoCarta1GO;

    public Image spriteFusionEnCarta1;
    public Image spritePwUp1EnCarta1;
    public Image spritePwUp2EnCarta1;

    public Image spriteFusionEnCarta2;
    public Image spritePwUp1EnCarta2;
    public Image spritePwUp2EnCarta2;
    public GameObject fusionesCarta1;
    public GameObject fusionesCarta2;

    public Sprite[] spritesPowerUpsBase;
    public Sprite[] spritesFusiones;

    /// <summary>
    /// The kind of reward held by each card. It selects the button label, the action of the card
    /// buttons, the reveal order and the first argument passed to managerUI.IrATallerParaVerRegalo.
    /// Values start at 1 and are set explicitly.
    /// </summary>
    public enum EstadoBotonCarta
    {
        Coche = 1,
        Accesorio = 2,
        Claxon = 3,
        Derrape = 4,
        Circuito = 5,
        Rango = 6,
        Dinero = 7,
        Fusion = 8
    }

    public TextMeshProUGUI textoBotonCarta1;
    public TextMeshProUGUI textoBotonCarta2;

    /// <summary>
    /// Set by CambiarEstadoBoton from the progress object's reward type. Both are read later by
    /// EncontrarCartaPrioritaria and ActualizaCartasRegalo, so they must be set before either runs.
    /// </summary>
    public EstadoBotonCarta estadoBotonCarta1;
    public EstadoBotonCarta estadoBotonCarta2;

    /// <summary>
    /// Filled through the out parameters of playerProgreso.RecogerRegalos. -1 makes
    /// ActualizaCartasRegalo leave that card untouched. Accessory values pack car and accessory,
    /// for example 20503 is car 205 and accessory 3.
    /// </summary>
    public int numeroRegalo1;
    public int numeroRegalo2;


    /// <summary>
    /// Handle of the blink coroutine, kept so Start can stop an earlier loop before starting a new
    /// one and OnDestroy can stop it.
    /// </summary>
    Coroutine insertCounCor;

    public TextMeshProUGUI infoCarta1;
    public TextMeshProUGUI infoCarta2;

    public BotonUICursores botonAceptarMenuInfo;
    public TextMeshProUGUI textoMision1;
    public TextMeshProUGUI textoMision2;
    public ControladorUICursores controladorCursores;

    public BotonUICursores XBarraSuperior;
    /// <summary>
    /// The button that had the cursor when the help panel opened. CerrarMenuInfo sends the cursor
    /// back to it.
    /// </summary>
    BotonUICursores botonAnterior;

    /// <summary>
    /// When true, OnEnable takes the resume branch instead of rebuilding the screen. OnDisable sets
    /// it back to false.
    /// </summary>
    public bool noHacerEnable = false;

    /// <summary>
    /// Set by BotonEquiparCarta so that leaving for the workshop does not reset the screen or drop
    /// pending cards in OnDisable. It is cleared again on enable, when the last card closes, and in
    /// the circuit case.
    /// </summary>
    bool noHacerDisable = false;

    private void Start()
    {
        taller = managerUI.pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>();

        // Stopping any earlier loop first prevents two blink loops from toggling the same objects
        // out of step.
        if(insertCounCor != null)
            StopCoroutine(insertCounCor);
        insertCounCor = StartCoroutine(AnimacionInsertCoin());

        // CorotinaStart does the delayed first refresh after the panel has been hidden for a
        // moment.
        StartCoroutine(CorotinaStart());
    }

    private void Update()
    {
    }

    /// <summary>
    /// Unity calls OnEnable before Start on the first activation, so the first visit is refreshed
    /// here and again by CorotinaStart. Later visits rely only on this method.
    /// </summary>
    private void OnEnable()
    {
        // Reading the saved XP lets the bar start where it was last shown; for example 40 saved
        // against 100 required shows "40/100" at once.
        antiguaXP = PersistentDataManager.GetInt("AntiguaXP", 0);
        textoBarraXP.text = (antiguaXP + "/" + managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual());

        // Reopens the one-click guard used by VolverAlMenuAnterior and VolveralMenu for this
        // visit, and clears the workshop-trip flag.
        botonClickado = false;
        noHacerDisable = false;

        textoMision1.text = misionAntigua2;
        textoMision2.text = misionAntigua1;

        // Coin 1 is hidden here; ActualizarMisionesEnPantalla shows the coins again when their
        // mission is completed but not collected.
        rotarMoneda1.gameObject.SetActive(false);
        rotarMoneda1.gameObject.SetActive(false);

        experienciaQueTengoAhora = managerUI.playerProgreso.puntosXp;

        // This method animates the bar only when current XP exactly equals the requirement, for
        // example 100 of 100 grows from antiguaXP to 100. With 60 of 100 the text keeps showing
        // antiguaXP until a later call animates it.
        if (experienciaQueTengoAhora == managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual())
            StartCoroutine(AnimacionBarrita(antiguaXP, experienciaQueTengoAhora));


        // The normal path rebuilds card backs, machine state, mission texts and help buttons. The
        // else path resumes a collection that was interrupted by a workshop trip.
        if (!noHacerEnable && !hayQueMostrarCarta1 && !hayQueMostrarCarta2)
        {
            ActualizarFrontalesCartasMisiones();
            StartCoroutine(ActualizarEstadoEnFuncionDeExperiencia(false));
            StartCoroutine(ActualizarMisionesEnPantalla(false));
            ActualizarAyudasMisiones();
        }
        else
        {
            // Resuming restores the stored mission texts and replays the bar. It parks the cursor
            // on the top-bar X with card 2 as the button below it, then CerrarRecogidaDeCarta
            // reveals the next pending card or leaves the screen. The return skips the cursor
            // rules below.
            StartCoroutine(ActualizarMisionesEnPantalla(false, true));
            managerUI.controladorCursores.CambiarBotonActual(XBarraSuperior, ControladorUICursores.Direcciones.ninguna, true);
            managerUI.controladorCursores.botonAntesDeSubirABarraSuperior = botonCarta2.GetComponent<BotonUICursores>();
            managerUI.controladorCursores.enBarraSuperior = true;
            CerrarRecogidaDeCarta();
            return;
        }

        // Cursor placement: when XP meets the requirement and a coin from either mission is
        // already on display, the cursor is left where it is. In every other case it goes to the
        // top-bar X with botonInfoXP as the button to return down to.
        if (experienciaQueTengoAhora >= managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual())
        {
            if (PersistentDataManager.GetInt("AntiguoEstadoMision1", 0) != 1 && PersistentDataManager.GetInt("AntiguoEstadoMision2", 0) != 1)
            {
                managerUI.controladorCursores.CambiarBotonActual(XBarraSuperior, ControladorUICursores.Direcciones.ninguna, true);
                managerUI.controladorCursores.botonAntesDeSubirABarraSuperior = botonInfoXP;
                managerUI.controladorCursores.enBarraSuperior = true;
            }
        }
        else
        {
            managerUI.controladorCursores.CambiarBotonActual(XBarraSuperior, ControladorUICursores.Direcciones.ninguna, true);
            managerUI.controladorCursores.botonAntesDeSubirABarraSuperior = botonInfoXP;
            managerUI.controladorCursores.enBarraSuperior = true;
        }
    }

    private void OnDisable()
    {
        // Skipped while noHacerDisable is set, so a workshop trip keeps the card state. Otherwise
        // the cards are lowered, the next bar animation starts from the current XP and pending
        // reveals are dropped.
        if (!noHacerDisable)
        {
            ResetearPantalla();
            antiguaXP = managerUI.playerProgreso.puntosXp;
            experienciaQueTengoAhora = managerUI.playerProgreso.puntosXp;
            loopCelebracion.SetActive(false);
            hayQueMostrarCarta1 = false;
            hayQueMostrarCarta2 = false;
        }
        // MostrarCartas blocks accept input while a card rises; clearing it here keeps input from
        // staying blocked if the screen closes mid-animation.
        managerUI.controladorCursores.noAceptar = false;
        noHacerEnable = false;
        
        // Lowers the cards on every disable, including workshop trips, so the machine never
        // reappears with a card raised.
        AnimacionCartas(0);
    }

    private void OnDestroy()
    {
        if(insertCounCor != null)
            StopCoroutine(insertCounCor);
    }

    /// <summary>
    /// Hides the panel for a moment, updates the card backs while it is hidden, and then shows it.
    /// After that it registers this screen with managerUI.mano, animates the bar and refreshes the
    /// missions in Start mode.
    /// </summary>
    public IEnumerator CorotinaStart()
    {
        panel.SetActive(false);

        yield return new WaitForSeconds(0.01f);
        ActualizarFrontalesCartasMisiones();

        panel.SetActive(true);

        experienciaQueTengoAhora = managerUI.playerProgreso.puntosXp;
        ActualizarAyudasMisiones();

        managerUI.mano.managerPantallaActual = managerUI.pantallaFinPartida;

        // The animation starts from antiguaXP as OnEnable loaded it and ends at the current XP;
        // AnimacionBarrita then saves that XP as the new starting point.
        StartCoroutine(AnimacionBarrita(antiguaXP, experienciaQueTengoAhora));

        // Start mode keeps misionAntigua1/2 unchanged and waits 1.5 seconds before deciding
        // whether to light the machine.
        StartCoroutine(ActualizarMisionesEnPantalla(true));
    }

    /// <summary>
    /// Alternates the lit and unlit insert-coin objects every second until the coroutine is stopped
    /// in Start or OnDestroy.
    /// </summary>
    public IEnumerator AnimacionInsertCoin()
    {
        while(true) 
        {
            insertCoinEncendido.SetActive(false);
            insertCoinapagado.SetActive(true);

            yield return espera1sec;

            insertCoinEncendido.SetActive(true);
            insertCoinapagado.SetActive(false);

            yield return espera1sec;
        }
    }

    /// <summary>
    /// Turns the pivots and the machine on or off depending on whether XP has reached the easy
    /// mission's requirement, for example 120 of 100 turns them on and 80 of 100 turns them off.
    /// Passing true delays the decision by 2 seconds.
    /// </summary>
    public IEnumerator ActualizarEstadoEnFuncionDeExperiencia(bool esperar)
    {
        if (esperar)
            yield return new WaitForSeconds(2);

        if (managerUI.playerProgreso.puntosXp >= managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual())
        {
            ActualizarPivotes(true);
            ActualizarMaquina(true);
        }
        else
        {
            ActualizarPivotes(false);
            ActualizarMaquina(false);
        }
    }

    public IEnumerator AnimacionCheck(int numeroInicial, int numeroFinal)
    {
        yield return new WaitForSeconds(0.5f);

        float t = 0f;

        while (t < 1)
        {
            t += Time.deltaTime * 1;
            if (t > 1)
                t = 1;

            float numeroACambiar = Mathf.Lerp(numeroInicial, numeroFinal, curva.Evaluate(t));
        }
    } 

    /// <summary>
    /// Collect button flow. It needs XP at or above the requirement and at least one mission
    /// completed but not collected. In that case it labels both card buttons, plays the coin
    /// animation, takes the rewards and starts the reveal. Otherwise it opens a help text and marks
    /// deRecogida.
    /// </summary>
    public IEnumerator RecogerRegalos()
    {
        if (managerUI.playerProgreso.puntosXp >= managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual())
        {
            if (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar || managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
            {
                // Both button states are set before the branch below because
                // EncontrarCartaPrioritaria and ActualizaCartasRegalo read estadoBotonCarta1/2.
                CambiarEstadoBoton(1);
                CambiarEstadoBoton(2);

                yield return new WaitForSeconds(0.1f);
                // When both missions are uncollected, both cards are flagged and the reveal order
                // comes from the card types, for example Claxon on card 1 and Dinero on card 2
                // shows card 2 first.
                if (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar && managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
                {
                    hayQueMostrarCarta1 = true;
                    hayQueMostrarCarta2 = true;
                    mostrandoLas2Cartas = true;

                    primeroLaFacil = EncontrarCartaPrioritaria();
                    _animMonedas.SetTrigger("2Monedas");
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("sonidoMeter2MonedasEnMaquina", 1, 0, true);
                }
                else if (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar || managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
                {
                    hayQueMostrarCarta1 = true;
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("sonidoMeter1MonedaEnMaquina", 1, 0, true);
                    if(managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
                        _animMonedas.SetTrigger("Moneda1");
                    else
                        _animMonedas.SetTrigger("Moneda2");

                    mostrandoLas2Cartas = false;
                }
                else if (managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
                {
                    hayQueMostrarCarta2 = true;
                    _animMonedas.SetTrigger("Moneda2");
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("sonidoMeter1MonedaEnMaquina", 1, 0, true);
                    mostrandoLas2Cartas = false;
                }
                // Updates the card backs, then the out parameters fill numeroRegalo1/2. The fronts
                // are built from those numbers and the two button states. MostrarCartas reveals
                // the first card and CerrarRecogidaDeCarta chains to the second.
                ActualizarFrontalesCartasMisiones();
                managerUI.playerProgreso.RecogerRegalos(out numeroRegalo1, out numeroRegalo2);
                ActualizaCartasRegalo();
                PlayerProgreso.instance.RecogiendoRegalos = true;
                MostrarCartas();
                yield break;
            }
        }

        // The help text depends on XP: at or below the requirement it shows the XP help, above it
        // the missions help. Exactly 100 of 100 with nothing to collect therefore shows
        // "#AyudaXP".
        if (managerUI.playerProgreso.puntosXp <= managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual())
        {
            AbrirMenuInfo("#AyudaXP");
            deRecogida = true;
        }
        else
        {
            AbrirMenuInfo("#AyudaMisiones");
            deRecogida = true;
        }
    }

    /// <summary>
    /// Waits one frame and then fills both mission texts. In Start mode it lights the machine after
    /// 1.5 seconds. It then updates coin 2 and, 0.3 seconds later, coin 1 from each mission's
    /// state, playing confetti once per newly completed mission.
    /// </summary>
    IEnumerator ActualizarMisionesEnPantalla(bool estoyStart, bool vuelvoASeguirRecogiendo = false)
    {
        yield return null;
        // A persisted 1 means the coin was already celebrated, so its spin resumes without new
        // confetti.
        if(PersistentDataManager.GetInt("AntiguoEstadoMision1", 0) == 1)
            rotarMoneda1.enabled = true;
        
        if(PersistentDataManager.GetInt("AntiguoEstadoMision2", 0) == 1)
            rotarMoneda2.enabled = true;

        string textoMision2ARellenar, textoMision1ARellenar;
        if (!vuelvoASeguirRecogiendo)
        {
            // Mission text: the description with its spaces removed becomes a key with a '#'
            // prefix, which is localized. Every capital N in the result is then replaced, for
            // example "Win N races" with parametroN 3 becomes "Win 3 races".
            textoMision2ARellenar = managerUI.playerProgreso.misionDificilQueMeTocaHacer.tipoMisionDatos.descripcion;
            textoMision2ARellenar = textoMision2ARellenar.Replace(" ", "");
            textoMision2ARellenar = LanguageManager.instance.DameTexto("#" + textoMision2ARellenar, textoMision2);
            textoMision2ARellenar = textoMision2ARellenar.Replace("N", managerUI.playerProgreso.misionDificilQueMeTocaHacer.parametroN.ToString());

            textoMision1ARellenar = managerUI.playerProgreso.misionFacilQueMeTocaHacer.tipoMisionDatos.descripcion;
            textoMision1ARellenar = textoMision1ARellenar.Replace(" ", "");
            textoMision1ARellenar = LanguageManager.instance.DameTexto("#" + textoMision1ARellenar, textoMision1);
            textoMision1ARellenar = textoMision1ARellenar.Replace("N", managerUI.playerProgreso.misionFacilQueMeTocaHacer.parametroN.ToString());
            // Only refreshes outside Start store these texts; the resume path and
            // BotonEquiparCarta replay them after collecting has moved the missions on.
            if (!estoyStart)
            {
                misionAntigua2 = textoMision2ARellenar;
                misionAntigua1 = textoMision1ARellenar;
            }
        }
        else
        {
            // The resume path replays the bar from antiguaXP and reuses the stored texts instead
            // of building them from the current missions.
            experienciaQueTengoAhora = managerUI.playerProgreso.puntosXp;
            StartCoroutine(AnimacionBarrita(antiguaXP, experienciaQueTengoAhora));
            textoMision1ARellenar = misionAntigua1;
            textoMision2ARellenar = misionAntigua2;
        }

        textoMision1.text = textoMision1ARellenar;
        textoMision2.text = textoMision2ARellenar;

        // Waiting 1.5 seconds lets the bar animation begin first. By then AnimacionBarrita has
        // already set antiguaXP to the current XP, so the check compares current XP with the
        // requirement.
        if(estoyStart)
            yield return new WaitForSeconds(1.5f);
        if (antiguaXP >= managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual() & estoyStart)
        {
            ActualizarPivotes(true);
            ActualizarMaquina(true);
        }

        // Handles sinCompletar and completadaSinCobrar; any other state leaves coin 2 and its flag
        // unchanged. sinCompletar resets the persisted flag so the next completion celebrates
        // again, and completadaSinCobrar plays confetti only while the flag is still 0.
        switch (managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision)
        {
            case MisionActual.EstadoMision.sinCompletar:
                rotarMoneda2.enabled = false;
                rotarMoneda2.gameObject.SetActive(false);
                PersistentDataManager.SetInt("AntiguoEstadoMision2", 0);
                break;
            case MisionActual.EstadoMision.completadaSinCobrar:
                rotarMoneda2.enabled = true;
                rotarMoneda2.gameObject.SetActive(true);
                if(PersistentDataManager.GetInt("AntiguoEstadoMision2", 0) == 0)
                {
                    confetiMoneda2.Play();
                    ManagerSonidos.instance.reproduceSonidoEnAudioSource(_aSConfeti, "SonidoConfetiMenu");
                    PersistentDataManager.SetInt("AntiguoEstadoMision2", 1);
                }
                break;
        }

        // A 0.3 second stagger so the two coins appear one after the other.
        yield return new WaitForSeconds(0.3f);

        switch (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision)
        {
            case MisionActual.EstadoMision.sinCompletar:
                rotarMoneda1.enabled = false;
                rotarMoneda1.gameObject.SetActive(false);
                PersistentDataManager.SetInt("AntiguoEstadoMision1", 0);
                break;
            case MisionActual.EstadoMision.completadaSinCobrar:
                rotarMoneda1.enabled = true;
                rotarMoneda1.gameObject.SetActive(true);
                if (PersistentDataManager.GetInt("AntiguoEstadoMision1", 0) == 0)
                {
                    confetiMoneda1.Play();
                    ManagerSonidos.instance.reproduceSonidoEnAudioSource(_aSConfeti, "SonidoConfetiMenu");
                    PersistentDataManager.SetInt("AntiguoEstadoMision1", 1);
                }
                break;
        }
    }

    /// <summary>
    /// Waits one frame and writes the "#Reach" text. It saves current XP as the next starting
    /// point, then after 0.5 seconds grows the bar and text over about one second. For example, 40
    /// to 100 with 200 required: at a curve value of 0.5 it shows "70/200" with a fill of 0.35.
    /// </summary>
    IEnumerator AnimacionBarrita(float numeroInicial, float numeroFinal) 
    {
        yield return null;
        string textoReachString = LanguageManager.instance.DameTexto("#Reach", textoReach);
        // Only " N " with surrounding spaces is replaced, so the translation must contain the
        // placeholder as a separate word.
        textoReachString = textoReachString.Replace(" N ", " " + managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual().ToString() + " ");
        textoReach.text = textoReachString;

        // Saving before the animation means the next visit starts from the current XP even if this
        // animation is cut short. The start and end values were copied into the parameters, so
        // changing antiguaXP does not affect this run.
        PersistentDataManager.SetInt("AntiguaXP", managerUI.playerProgreso.puntosXp);
        antiguaXP = managerUI.playerProgreso.puntosXp;

        yield return new WaitForSeconds(0.5f);
        float t = 0f;

        while (t < 1)
        {
            // t grows by the frame time, so the animation lasts about one second whatever the
            // frame rate, and it is clamped so the last frame lands exactly on numeroFinal.
            t += Time.deltaTime * 1;
            if (t > 1)
                t = 1;

            numeroACambiar = Mathf.Lerp(numeroInicial, numeroFinal, curva.Evaluate(t));
            textoBarraXP.text = ((int)numeroACambiar + "/" + managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual());
            imagenBarraExperiencia.fillAmount = numeroACambiar / managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual();
            yield return null;
        }
    }

    /// <summary>
    /// Hides buttons and info while a card rises, waits if required, turns off panelApagar and
    /// raises the chosen card. AnimacionesAlMostrarCarta then brings everything back.
    /// </summary>
    IEnumerator MostrarCarta(bool esLaFacil)
    {
        botonCarta1.SetActive(false);
        botonCarta2.SetActive(false);
        infoCarta1GO.SetActive(false);
        infoCarta2GO.SetActive(false);

        // StartCoroutine runs this body up to its first yield before MostrarCartas clears the
        // flag. The first card of a pair therefore sees both flags set and waits 1.5 seconds; the
        // second sees one cleared and skips the wait; a single card always waits.
        if (!mostrandoLas2Cartas || (hayQueMostrarCarta1 && hayQueMostrarCarta2))
            yield return esperaRecogerPremios;

        panelApagar.SetActive(false);

        if (esLaFacil)
            AnimacionCartas(1);
        else
            AnimacionCartas(2);


        StartCoroutine(AnimacionesAlMostrarCarta());
    }

    /// <summary>
    /// The girl applauds. After one second the card buttons return and the celebration, confetti
    /// and sound start. Accept input is re-enabled 0.5 seconds later, so a press during the rise
    /// cannot skip the card.
    /// </summary>
    IEnumerator AnimacionesAlMostrarCarta()
    {
        managerUI.animacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Aplaudiendo);
        yield return new WaitForSeconds(1f);
        botonCarta1.SetActive(true);
        botonCarta2.SetActive(true);
        infoCarta1GO.SetActive(true);
        infoCarta2GO.SetActive(true);

        loopCelebracion.SetActive(true);
        confetiRecogerPremios.Play();
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(_aSConfeti, "SonidoConfetiMenu");
        confetiConstante.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        managerUI.controladorCursores.noAceptar = false;
    }

    /// <summary>
    /// Returns to the screen stored in managerUI.ultimaPantallaVisitada: 0 or 1 main menu, 2
    /// offline progress, 3 online progress, 4 quick race, 5 workshop. Any other value only resets
    /// the girl and the celebration loop. botonClickado allows a single switch per visit.
    /// </summary>
    public void VolverAlMenuAnterior()
    {
        managerUI.animacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
        loopCelebracion.SetActive(false);
        switch (managerUI.ultimaPantallaVisitada)
        {
            case 0:
            case 1:
                if (!botonClickado)
                {
                    botonClickado = true;
                    managerUI.ApagarTodasLasPantallas();
                    managerUI.pantallaMainMenu.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaMainMenu;
                    // Only the main menu case places the cursor on that screen's opening button;
                    // the other cases leave cursor placement to their screens.
                    managerUI.controladorCursores.CambiarBotonActual(managerUI.pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
                    managerUI.ApagarObjetosBarraSuperior(true);
                    managerUI.ActualizarBarraSuperior();
                }
                break;
            case 2:
                if (!botonClickado)
                {
                    botonClickado = true;
                    managerUI.ApagarTodasLasPantallas();
                    managerUI.pantallaProgresoOffline.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOffline;
                    managerUI.ApagarObjetosBarraSuperior(true);
                    managerUI.ActualizarBarraSuperior();
                }
                break;
            case 3:
                if (!botonClickado)
                {
                    botonClickado = true;
                    managerUI.ApagarTodasLasPantallas();
                    managerUI.pantallaProgresoOnline.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOnline;
                    managerUI.ApagarObjetosBarraSuperior(true);
                    managerUI.ActualizarBarraSuperior();
                }
                break;
            case 4:
                if (!botonClickado)
                {
                    botonClickado = true;
                    managerUI.ApagarTodasLasPantallas();
                    managerUI.pantallaCarreraRapida.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaCarreraRapida;
                    managerUI.ApagarObjetosBarraSuperior(true);
                    managerUI.ActualizarBarraSuperior();
                }
                break;
            case 5:
                if (!botonClickado)
                {
                    botonClickado = true;
                    managerUI.ApagarTodasLasPantallas();
                    managerUI.pantallaTaller.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaTaller;
                    managerUI.ApagarObjetosBarraSuperior(true);
                    managerUI.ActualizarBarraSuperior();
                    managerUI.fondoTK.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Hides the help panel, turns panelApagar back on, lowers the cards, sends the coins back and
    /// stops the constant confetti.
    /// </summary>
    public void ResetearPantalla()
    {
        menuInfo.SetActive(false);
        panelApagar.SetActive(true);

        AnimacionCartas(0);

        _animMonedas.SetTrigger("Volver");
        confetiConstante.SetActive(false);
    }

    /// <summary>
    /// Guarded by botonClickado. It returns to the race screen for the current Config.modoDeJuego
    /// when managerUI.heDeVolverAPantallaCarrera is set, otherwise to the main menu. For a mode
    /// outside the three listed, all screens are turned off and none is turned back on.
    /// </summary>
    public void VolveralMenu()
    {
        if (!botonClickado)
        {
            botonClickado = true;

            managerUI.ApagarTodasLasPantallas();
            if (managerUI.heDeVolverAPantallaCarrera)
            {
                if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline)
                {
                    managerUI.pantallaProgresoOffline.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOffline;
                }
                else if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
                {
                    managerUI.pantallaProgresoOnline.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOnline;
                }
                else if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
                {
                    managerUI.pantallaCarreraRapida.gameObject.SetActive(true);
                    managerUI.mano.managerPantallaActual = managerUI.pantallaCarreraRapida;
                }
            }
            else
            {
                managerUI.pantallaMainMenu.gameObject.SetActive(true);
                managerUI.mano.managerPantallaActual = managerUI.pantallaMainMenu;
                managerUI.controladorCursores.CambiarBotonActual(managerUI.pantallaMainMenu.GetComponent<PantallaUICursores>().botonAlAbrirPantalla, ControladorUICursores.Direcciones.ninguna, true);
            }

            managerUI.ApagarObjetosBarraSuperior(true);
            managerUI.ActualizarBarraSuperior();
        }
    }

    /// <summary>
    /// The key rules, checked in order: an empty key shows a fixed message, a key starting with '#'
    /// is localized, and "MisionFacil" or "MisionDificil" show the stored mission help. Any other
    /// string keeps the previous text. The current cursor button is saved before the cursor moves
    /// to the accept button.
    /// </summary>
    public void AbrirMenuInfo(string caso)
    {
        if (caso == "")
            textoPanelAyuda.text = "No hay key asignada";
        else if (caso[0] == '#')
            textoPanelAyuda.text = LanguageManager.instance.DameTexto(caso);
        else if (caso == "MisionFacil")
            textoPanelAyuda.text = ayudaMision1;
        else if (caso == "MisionDificil")
            textoPanelAyuda.text = ayudaMision2;
        

        menuInfo.SetActive(true);
        botonAnterior = managerUI.controladorCursores.botonAcual;
        managerUI.controladorCursores.CambiarBotonActual(botonAceptarMenuInfo, ControladorUICursores.Direcciones.ninguna, true);
    }

    /// <summary>
    /// Example: on the first help close after a collect press the cursor returns to botonAnterior
    /// and the flag turns on; on the second it goes to managerUI.botonX and the flag resets. A
    /// close from a help button uses botonAnterior and leaves the flag alone.
    /// </summary>
    public void CerrarMenuInfo()
    {
        menuInfo.SetActive(false);

        if (heEntradoEnNoTengoXPoMisionesAcabadas && deRecogida)
        {
            heEntradoEnNoTengoXPoMisionesAcabadas = false;
            managerUI.controladorCursores.CambiarBotonActual(managerUI.botonX, ControladorUICursores.Direcciones.ninguna, true);
        }
        else
        {
            managerUI.controladorCursores.CambiarBotonActual(botonAnterior, ControladorUICursores.Direcciones.ninguna, true);
            if (deRecogida)
                heEntradoEnNoTengoXPoMisionesAcabadas = true;
        }
        deRecogida = false;
    }

    /// <summary>
    /// Blocks accept input and reveals one card. Card 1 is chosen when it has priority and is
    /// pending, or when card 2 is not pending; otherwise card 2. The cursor moves onto that card's
    /// button, the button is linked up and down with the top-bar X, and its pending flag is
    /// cleared.
    /// </summary>
    void MostrarCartas()
    {
        managerUI.controladorCursores.noAceptar = true;
        panelApagar.SetActive(true);
        // Example: with both pending and primeroLaFacil false, card 2 is shown first. On the next
        // call card 2 is no longer pending, so card 1 follows.
        if ((primeroLaFacil && hayQueMostrarCarta1) || !hayQueMostrarCarta2)
        {
            StartCoroutine(MostrarCarta(true));
            controladorCursores.CambiarBotonActual(botonCarta1.GetComponent<BotonUICursores>(), ControladorUICursores.Direcciones.ninguna, true);
            managerUI.controladorCursores.botonAcual.siguienteBotonArriba = XBarraSuperior;
            XBarraSuperior.siguienteBotonAbajo = botonCarta1.GetComponent<BotonUICursores>();
            hayQueMostrarCarta1 = false;
        }
        else
        {
            StartCoroutine(MostrarCarta(false));

            controladorCursores.CambiarBotonActual(botonCarta2.GetComponent<BotonUICursores>(), ControladorUICursores.Direcciones.ninguna, true);
            managerUI.controladorCursores.botonAcual.siguienteBotonArriba = XBarraSuperior;
            XBarraSuperior.siguienteBotonAbajo = botonCarta2.GetComponent<BotonUICursores>();
            hayQueMostrarCarta2 = false;
        }
    }

    public void CerrarCartas()
    {
        CerrarRecogidaDeCarta();
    }

    /// <summary>
    /// Lowers the cards and stops the celebration. If a card is still pending it is revealed;
    /// otherwise the girl goes idle, RecogiendoRegalos and noHacerDisable are cleared so the next
    /// exit resets the screen, and the menu is left.
    /// </summary>
    void CerrarRecogidaDeCarta()
    {
        managerUI.controladorCursores.noAceptar = false;
        AnimacionCartas(0);
        loopCelebracion.SetActive(false);
        confetiRecogerPremios.Stop();
        confetiConstante.SetActive(false);
        if (hayQueMostrarCarta2 || hayQueMostrarCarta1)
        {
            MostrarCartas();
        }
        else 
        {
            managerUI.animacionesChica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
            PlayerProgreso.instance.RecogiendoRegalos = false;
            noHacerDisable = false;
            managerUI.SalirDeMenuActual();
        }
    }

    /// <summary>
    /// Returns the camera X position for a car number, with 10 added to every result. For example
    /// car 1 gives -23.59 + 10 = -13.59, and a car number not listed gives 0 + 10 = 10.
    /// </summary>
    float DameXCamaraEnFuncionDelCoche(int numeroCoche)
    {
        float devolver = 0;
        switch (numeroCoche)
        {
            case 205:
                devolver = -39.21f;
                break;
            case 207:
                devolver = -13.12f;
                break;
            case 204:
                devolver = -54.99f;
                break;
            case 101:
                devolver = -70.65f;
                break;
            case 203:
                devolver = -60.35f;
                break;
            case 1:
                devolver = -23.59f;
                break;
            case 5:
                devolver = -34.13f;
                break;
            case 4:
                devolver = -86.41f;
                break;
            case 104:
                devolver = -28.89f;
                break;
            case 103:
                devolver = -96.75f;
                break;
            case 2:
                devolver = -18.35f;
                break;
            case 206:
                devolver = -7.880002f;
                break;
            case 202:
                devolver = -65.59f;
                break;
            case 201:
                devolver = 2.73f;
                break;
            case 3:
                devolver = -81.17f;
                break;
            case 102:
                devolver = -44.45f;
                break;
            case 106:
                devolver = -49.75f;
                break;
            case 208:
                devolver = -75.89f;
                break;
            case 105:
                devolver = -2.509998f;
                break;
            case 209:
                devolver = -91.51f;
                break;
        }

        return devolver += 10;
    }

    /// <summary>
    /// Maps fusion numbers 1 to 36 to localized description keys. Any other number returns the
    /// fixed default sentence set above.
    /// </summary>
    public string DameDescripcionDeFusion(int numeroFusion)
    {
        string devolver = "Esta fusion es de lo mejorcito del mercado";
        switch (numeroFusion)
        {
            case 1:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaBrirero", textoPanelAyuda);
                break;
            case 2:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaPlatano", textoPanelAyuda);
                break;
            case 3:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaMini", textoPanelAyuda);
                break;
            case 4:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaMaxi", textoPanelAyuda);
                break;
            case 5:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaMartillo", textoPanelAyuda);
                break;
            case 6:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaBazooka", textoPanelAyuda);
                break;
            case 7:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaHielo", textoPanelAyuda);
                break;
            case 8:
                devolver = LanguageManager.instance.DameTexto("#DescripcionGallinaEscudo", textoPanelAyuda);
                break;
            case 9:
                devolver = LanguageManager.instance.DameTexto("#DescripcionPlatanoBrirero", textoPanelAyuda);
                break;
            case 10:
                devolver = LanguageManager.instance.DameTexto("#DescripcionPlatanoMaxi", textoPanelAyuda);
                break;
            case 11:
                devolver = LanguageManager.instance.DameTexto("#DescripcionPlatanoEscudo", textoPanelAyuda);
                break;
            case 12:
                devolver = LanguageManager.instance.DameTexto("#DescripcionPlatanoMartillo", textoPanelAyuda);
                break;
            case 13:
                devolver = LanguageManager.instance.DameTexto("#DescripcionPlatanoHielo", textoPanelAyuda);
                break;
            case 14:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBrireRoMaxi", textoPanelAyuda);
                break;
            case 15:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBrireRoEscudo", textoPanelAyuda);
                break;
            case 16:
                devolver = LanguageManager.instance.DameTexto("#DescripcionMartilloRojo", textoPanelAyuda);
                break;
            case 17:
                devolver = LanguageManager.instance.DameTexto("#DescripcionMartilloMaxi", textoPanelAyuda);
                break;
            case 18:
                devolver = LanguageManager.instance.DameTexto("#DescripcionMartilloHielo", textoPanelAyuda);
                break;
            case 19:
                devolver = LanguageManager.instance.DameTexto("#DescripcionMartilloEscudo", textoPanelAyuda);
                break;
            case 20:
                devolver = LanguageManager.instance.DameTexto("#DescripcionMartilloBazoka", textoPanelAyuda);
                break;
            case 21:
                devolver = LanguageManager.instance.DameTexto("#DescripcionPocionMini", textoPanelAyuda);
                break;
            case 22:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBazookaMaxi", textoPanelAyuda);
                break;
            case 23:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBazookaPlatano", textoPanelAyuda);
                break;
            case 24:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBazookaBrirero", textoPanelAyuda);
                break;
            case 25:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBazookaHielo", textoPanelAyuda);
                break;
            case 26:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBazookaFantasma", textoPanelAyuda);
                break;
            case 27:
                devolver = LanguageManager.instance.DameTexto("#DescripcionHieloBrirero", textoPanelAyuda);
                break;
            case 28:
                devolver = LanguageManager.instance.DameTexto("#DescripcionHieloMaxi", textoPanelAyuda);
                break;
            case 29:
                devolver = LanguageManager.instance.DameTexto("#DescripcionEscudoMaxi", textoPanelAyuda);
                break;
            case 30:
                devolver = LanguageManager.instance.DameTexto("#DescripcionEscudoMini", textoPanelAyuda);
                break;
            case 31:
                devolver = LanguageManager.instance.DameTexto("#DescripcionPlatanoMini", textoPanelAyuda);
                break;
            case 32:
                devolver = LanguageManager.instance.DameTexto("#DescripcionHieloArea", textoPanelAyuda);
                break;
            case 33:
                devolver = LanguageManager.instance.DameTexto("#DescripcionMaxiMini", textoPanelAyuda);
                break;
            case 34:
                devolver = LanguageManager.instance.DameTexto("#DescripcionMartilloMini", textoPanelAyuda);
                break;
            case 35:
                devolver = LanguageManager.instance.DameTexto("#DescripcionBrireroMini", textoPanelAyuda);
                break;
            case 36:
                devolver = LanguageManager.instance.DameTexto("#DescripcionTocho", textoPanelAyuda);
                break;
        }

        return devolver;
    }

    /// <summary>
    /// Picks the workshop's sprite array for the car and indexes it with numeroAccesorio - 1, so
    /// accessory numbers start at 1. Car cards pass 6 and read index 5. A car number not listed
    /// falls back to element 1 of one of the arrays.
    /// </summary>
    Sprite DameImagenCartaAccesorio(int numeroAccesorio, int numeroCoche)
    {
        Sprite devolver = taller.imagenesAccesoriosBmw[1];

        switch (numeroCoche)
        {
            case 205:
                devolver = taller.imagenesAccesoriosLambito[numeroAccesorio - 1];
                break;
            case 209:
                devolver = taller.imagenesAccesoriosAlfaRomeo[numeroAccesorio - 1];
                break;
            case 103:
                devolver = taller.imagenesAccesoriosBmw[numeroAccesorio - 1];
                break;
            case 207:
                devolver = taller.imagenesAccesoriosBugatti[numeroAccesorio - 1];
                break;
            case 3:
                devolver = taller.imagenesAccesoriosCitroen[numeroAccesorio - 1];
                break;
            case 204:
                devolver = taller.imagenesAccesoriosCompeticion[numeroAccesorio - 1];
                break;
            case 101:
                devolver = taller.imagenesAccesoriosDelorean[numeroAccesorio - 1];
                break;
            case 2:
                devolver = taller.imagenesAccesoriosEscarabajo[numeroAccesorio - 1];
                break;
            case 203:
                devolver = taller.imagenesAccesoriosFerrari[numeroAccesorio - 1];
                break;
            case 1:
                devolver = taller.imagenesAccesoriosFurgo[numeroAccesorio - 1];
                break;
            case 105:
                devolver = taller.imagenesAccesoriosGullwing[numeroAccesorio - 1];
                break;
            case 206:
                devolver = taller.imagenesAccesoriosJaguar[numeroAccesorio - 1];
                break;
            case 5:
                devolver = taller.imagenesAccesoriosKart[numeroAccesorio - 1];
                break;
            case 102:
                devolver = taller.imagenesAccesoriosKitt[numeroAccesorio - 1];
                break;
            case 208:
                devolver = taller.imagenesAccesoriosMcLaren[numeroAccesorio - 1];
                break;
            case 201:
                devolver = taller.imagenesAccesoriosMercedes[numeroAccesorio - 1];
                break;
            case 4:
                devolver = taller.imagenesAccesoriosMini[numeroAccesorio - 1];
                break;
            case 104:
                devolver = taller.imagenesAccesoriosMustang[numeroAccesorio - 1];
                break;
            case 106:
                devolver = taller.imagenesAccesoriosRenault[numeroAccesorio - 1];
                break;
            case 202:
                devolver = taller.imagenesAccesoriosTestaRossa[numeroAccesorio - 1];
                break;
        }

        return devolver;
    }

    /// <summary>
    /// Converts a car number to the Coches value passed to IrATallerParaVerRegalo. A number not
    /// listed gives the same value as car 202.
    /// </summary>
    Coches DameCocheEnFuncionDelNumeroDeCoche(int numeroCoche)
    {
        switch (numeroCoche)
        {
            case 205:
                return Coches.Lambito;
            case 209:
                return Coches.AlfaRomeo;
            case 103:
                return Coches.Bmw;
            case 207:
                return Coches.Bugatti;
            case 3:
                return Coches.Citroen2Caballos;
            case 204:
                return Coches.Competicion;
            case 101:
                return Coches.Delorean;
            case 2:
                return Coches.Escarabajo;
            case 203:
                return Coches.Ferrari;
            case 1:
                return Coches.Furgo;
            case 105:
                return Coches.Gullwing;
            case 206:
                return Coches.JaguarCoupe;
            case 5:
                return Coches.Kart;
            case 102:
                return Coches.KITT;
            case 208:
                return Coches.McLaren;
            case 201:
                return Coches.MercedesAMG;
            case 4:
                return Coches.Mini;
            case 104:
                return Coches.Mustang;
            case 106:
                return Coches.RenaultCopaTurbo;
            case 202:
                return Coches.TestaRossa;
            case 107:
                return Coches.F1_Camel;
            case 108:
                return Coches.F1_Eagle;
            case 109:
                return Coches.F1_Gallus;
            case 110:
                return Coches.F1_Camel;
            case 111:
                return Coches.F1_MiniToro;
            case 112:
                return Coches.F1_Olive;
            case 113:
                return Coches.F1_Snake;
            case 210:
                return Coches.F1_GrandToro;
            case 211:
                return Coches.F1_Caballino;
            case 212:
                return Coches.F1_German;
        }

        return Coches.TestaRossa;
    }

    /// <summary>
    /// Sets card 1 or card 2's front straight from the progress object's reward type and concrete
    /// value. Circuit values start at 1; claxon and drift values start at 2, so value 2 reads
    /// sprite 0. Money shows the amount followed by "$". The fusion case leaves the font as it was.
    /// </summary>
    public void DameCartaRegalo(int numeroRegalo)
    {
        if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Accesorio)
        {
            int numeroEnteroConCosasDentro = managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo);
            //sacar numero de coche a partir de numeroconcreto es la division entera entre 100
            int numeroCoche = (int)((float)numeroEnteroConCosasDentro / 100f);
            // Truncating the float quotient matches integer division for positive values; for
            // example 20503 gives car 205 and accessory 20503 - 20500 = 3.
            int numeroAccesorio = numeroEnteroConCosasDentro - (numeroCoche * 100);
            if (numeroRegalo == 1)
            {
                carta1Frente.sprite = DameImagenCartaAccesorio(numeroAccesorio, numeroCoche);
                fusionesCarta1.SetActive(false);
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else
            {
                carta2Frente.sprite = DameImagenCartaAccesorio(numeroAccesorio, numeroCoche);
                textoCarta2.font = fuenteBase;
                textoCarta2.text = "";
                fusionesCarta2.SetActive(false);
            }
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Coche)
        {
            if (numeroRegalo == 1)
            {
                fusionesCarta1.SetActive(false);
                carta1Frente.sprite = DameImagenCartaAccesorio(6, managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo));
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else
            {
                carta2Frente.sprite = DameImagenCartaAccesorio(6, managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo));
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
                fusionesCarta2.SetActive(false);
            }
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Circuito)
        {
            if (numeroRegalo == 1)
            {
                fusionesCarta1.SetActive(false);
                carta1Frente.sprite = managerUI.pantallaProgresoOffline.GetComponent<ManagerPantallaProgresoOffline>()
                    .circuitos[managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo) - 1].imagenCircuito;
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else
            {
                carta2Frente.sprite = managerUI.pantallaProgresoOffline.GetComponent<ManagerPantallaProgresoOffline>()
                    .circuitos[managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo) - 1].imagenCircuito;
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
                fusionesCarta2.SetActive(false);
            }
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Claxon)
        {
            if (numeroRegalo == 1)
            {
                fusionesCarta1.SetActive(false);
                carta1Frente.sprite = spritesClaxons[managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo) - 2];
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else
            {
                carta2Frente.sprite = spritesClaxons[managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo) - 2];
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
                fusionesCarta2.SetActive(false);
            }
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Derrape)
        {
            if (numeroRegalo == 1)
            {
                fusionesCarta1.SetActive(false);
                carta1Frente.sprite = spritesDerrapes[managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo) - 2];
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else
            {
                carta2Frente.sprite = spritesDerrapes[managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo) - 2];
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
                fusionesCarta2.SetActive(false);
            }
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Monedas)
        {
            if (numeroRegalo == 1)
            {
                fusionesCarta1.SetActive(false);
                carta1Frente.sprite = spriteMonedas;
                textoCarta1.text = managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo).ToString() + "$";
                textoCarta1.font = fuenteMonedas;
            }
            else
            {
                carta2Frente.sprite = spriteMonedas;
                textoCarta2.text = managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo).ToString() + "$";
                textoCarta2.font = fuenteMonedas;
                fusionesCarta2.SetActive(false);
            }
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Rango)
        {
            if (numeroRegalo == 1)
            {
                fusionesCarta1.SetActive(false);
                carta1Frente.sprite = spriteRango;
                textoCarta1.text = managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo).ToString();
                textoCarta1.font = fuenteRango;
            }
            else
            {
                carta2Frente.sprite = spriteRango;
                textoCarta2.text = managerUI.playerProgreso.dimeElRegaloConcreto(numeroRegalo).ToString();
                textoCarta2.font = fuenteRango;
                fusionesCarta2.SetActive(false);
            }
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(numeroRegalo) == Regalo.TipoRegalo.Fusion)
        {
            if (numeroRegalo == 1)
            {
                carta1Frente.sprite = spriteFusion;
                textoCarta1.text = "";
                fusionesCarta1.SetActive(true);
            }
            else
            {
                carta2Frente.sprite = spriteFusion;
                textoCarta2.text = "";
                fusionesCarta2.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Returns the fusion icon and its two base power-up sprites in that order. Fusion n uses
    /// spritesFusiones[n - 1]; for example fusion 9 gives spritesFusiones[8],
    /// spritesPowerUpsBase[1] and spritesPowerUpsBase[5]. Any other number gets the default triple
    /// built first.
    /// </summary>
    public Sprite[] DameSpritesCartaFusion(int numeroFusion)
    {
        Sprite[] devolver = new Sprite[3] { spritesFusiones[0], spritesPowerUpsBase[0], spritesPowerUpsBase[1] };

        switch (numeroFusion)
        {
            case 1:
                devolver = new Sprite[3] { spritesFusiones[0], spritesPowerUpsBase[0], spritesPowerUpsBase[5] };
                break;
            case 2:
                devolver = new Sprite[3] { spritesFusiones[1], spritesPowerUpsBase[0], spritesPowerUpsBase[1] };
                break;
            case 3:
                devolver = new Sprite[3] { spritesFusiones[2], spritesPowerUpsBase[0], spritesPowerUpsBase[4] };
                break;
            case 4:
                devolver = new Sprite[3] { spritesFusiones[3], spritesPowerUpsBase[0], spritesPowerUpsBase[7] };
                break;
            case 5:
                devolver = new Sprite[3] { spritesFusiones[4], spritesPowerUpsBase[0], spritesPowerUpsBase[2] };
                break;
            case 6:
                devolver = new Sprite[3] { spritesFusiones[5], spritesPowerUpsBase[0], spritesPowerUpsBase[3] };
                break;
            case 7:
                devolver = new Sprite[3] { spritesFusiones[6], spritesPowerUpsBase[0], spritesPowerUpsBase[6] };
                break;
            case 8:
                devolver = new Sprite[3] { spritesFusiones[7], spritesPowerUpsBase[0], spritesPowerUpsBase[8] };
                break;
            case 9:
                devolver = new Sprite[3] { spritesFusiones[8], spritesPowerUpsBase[1], spritesPowerUpsBase[5] };
                break;
            case 10:
                devolver = new Sprite[3] { spritesFusiones[9], spritesPowerUpsBase[1], spritesPowerUpsBase[7] };
                break;
            case 11:
                devolver = new Sprite[3] { spritesFusiones[10], spritesPowerUpsBase[1], spritesPowerUpsBase[8] };
                break;
            case 12:
                devolver = new Sprite[3] { spritesFusiones[11], spritesPowerUpsBase[1], spritesPowerUpsBase[2] };
                break;
            case 13:
                devolver = new Sprite[3] { spritesFusiones[12], spritesPowerUpsBase[1], spritesPowerUpsBase[6] };
                break;
            case 14:
                devolver = new Sprite[3] { spritesFusiones[13], spritesPowerUpsBase[5], spritesPowerUpsBase[7] };
                break;
            case 15:
                devolver = new Sprite[3] { spritesFusiones[14], spritesPowerUpsBase[5], spritesPowerUpsBase[8] };
                break;
            case 16:
                devolver = new Sprite[3] { spritesFusiones[15], spritesPowerUpsBase[2], spritesPowerUpsBase[5] };
                break;
            case 17:
                devolver = new Sprite[3] { spritesFusiones[16], spritesPowerUpsBase[2], spritesPowerUpsBase[7] };
                break;
            case 18:
                devolver = new Sprite[3] { spritesFusiones[17], spritesPowerUpsBase[2], spritesPowerUpsBase[6] };
                break;
            case 19:
                devolver = new Sprite[3] { spritesFusiones[18], spritesPowerUpsBase[2], spritesPowerUpsBase[8] };
                break;
            case 20:
                devolver = new Sprite[3] { spritesFusiones[19], spritesPowerUpsBase[2], spritesPowerUpsBase[3] };
                break;
            case 21:
                devolver = new Sprite[3] { spritesFusiones[20], spritesPowerUpsBase[3], spritesPowerUpsBase[4] };
                break;
            case 22:
                devolver = new Sprite[3] { spritesFusiones[21], spritesPowerUpsBase[3], spritesPowerUpsBase[7] };
                break;
            case 23:
                devolver = new Sprite[3] { spritesFusiones[22], spritesPowerUpsBase[3], spritesPowerUpsBase[1] };
                break;
            case 24:
                devolver = new Sprite[3] { spritesFusiones[23], spritesPowerUpsBase[3], spritesPowerUpsBase[5] };
                break;
            case 25:
                devolver = new Sprite[3] { spritesFusiones[24], spritesPowerUpsBase[3], spritesPowerUpsBase[6] };
                break;
            case 26:
                devolver = new Sprite[3] { spritesFusiones[25], spritesPowerUpsBase[3], spritesPowerUpsBase[8] };
                break;
            case 27:
                devolver = new Sprite[3] { spritesFusiones[26], spritesPowerUpsBase[6], spritesPowerUpsBase[5] };
                break;
            case 28:
                devolver = new Sprite[3] { spritesFusiones[27], spritesPowerUpsBase[6], spritesPowerUpsBase[7] };
                break;
            case 29:
                devolver = new Sprite[3] { spritesFusiones[28], spritesPowerUpsBase[8], spritesPowerUpsBase[7] };
                break;
            case 30:
                devolver = new Sprite[3] { spritesFusiones[29], spritesPowerUpsBase[8], spritesPowerUpsBase[4] };
                break;
            case 31:
                devolver = new Sprite[3] { spritesFusiones[30], spritesPowerUpsBase[1], spritesPowerUpsBase[4] };
                break;
            case 32:
                devolver = new Sprite[3] { spritesFusiones[31], spritesPowerUpsBase[6], spritesPowerUpsBase[4] };
                break;
            case 33:
                devolver = new Sprite[3] { spritesFusiones[32], spritesPowerUpsBase[7], spritesPowerUpsBase[4] };
                break;
            case 34:
                devolver = new Sprite[3] { spritesFusiones[33], spritesPowerUpsBase[2], spritesPowerUpsBase[4] };
                break;
            case 35:
                devolver = new Sprite[3] { spritesFusiones[34], spritesPowerUpsBase[5], spritesPowerUpsBase[4] };
                break;
            case 36:
                devolver = new Sprite[3] { spritesFusiones[35], spritesPowerUpsBase[6], spritesPowerUpsBase[8] };
                break;
        }


        return devolver;
    }

    /// <summary>
    /// True reveals card 1 first. Rank, money or fusion on card 1 goes first. Circuit on card 1
    /// goes first only if card 2 is also a circuit. Car on card 1 goes first if card 2 is a circuit
    /// or a car. Accessory, claxon or drift on card 1 gives way only to rank or money on card 2.
    /// </summary>
    bool EncontrarCartaPrioritaria()
    {
        switch (estadoBotonCarta1)
        {
            case EstadoBotonCarta.Rango:
            case EstadoBotonCarta.Dinero:
            case EstadoBotonCarta.Fusion:
                return true;
            case EstadoBotonCarta.Circuito:
                if (estadoBotonCarta2 == EstadoBotonCarta.Circuito)
                    return true;
                else
                    return false;
            case EstadoBotonCarta.Coche:
                if (estadoBotonCarta2 == EstadoBotonCarta.Circuito || estadoBotonCarta2 == EstadoBotonCarta.Coche)
                    return true;
                else
                    return false;
            case EstadoBotonCarta.Accesorio:
            case EstadoBotonCarta.Claxon:
            case EstadoBotonCarta.Derrape:
                if (estadoBotonCarta2 == EstadoBotonCarta.Rango || estadoBotonCarta2 == EstadoBotonCarta.Dinero)
                    return false;
                else
                    return true;
        }

        return true;
    }

    /// <summary>
    /// Rebuilds both reward numbers from the last entry of the matching unlocked list, the current
    /// rank, or a fixed 200 for money. The matching list must not be empty. Two cards of the same
    /// kind both get that same last entry.
    /// </summary>
    public void ActualizaNumeroRegalosRecienRecibidos()
    {
        if (estadoBotonCarta1 == EstadoBotonCarta.Accesorio)
            numeroRegalo1 = managerUI.playerProgreso.accesoriosDesbloqueados[managerUI.playerProgreso.accesoriosDesbloqueados.Count - 1];
        else if (estadoBotonCarta1 == EstadoBotonCarta.Coche)
            numeroRegalo1 = managerUI.playerProgreso.cochesDesbloqueados[managerUI.playerProgreso.cochesDesbloqueados.Count - 1];
        else if (estadoBotonCarta1 == EstadoBotonCarta.Derrape)
            numeroRegalo1 = managerUI.playerProgreso.particulasDerrapesDesbloqueados[managerUI.playerProgreso.particulasDerrapesDesbloqueados.Count - 1];
        else if (estadoBotonCarta1 == EstadoBotonCarta.Claxon)
            numeroRegalo1 = managerUI.playerProgreso.claxonsDesbloqueados[managerUI.playerProgreso.claxonsDesbloqueados.Count - 1];
        else if (estadoBotonCarta1 == EstadoBotonCarta.Circuito)
            numeroRegalo1 = managerUI.playerProgreso.circuitosDesbloqueados[managerUI.playerProgreso.circuitosDesbloqueados.Count - 1];
        else if (estadoBotonCarta1 == EstadoBotonCarta.Rango)
            numeroRegalo1 = managerUI.playerProgreso.GetRango();
        else if (estadoBotonCarta1 == EstadoBotonCarta.Dinero)
            numeroRegalo1 = 200;
        else if (estadoBotonCarta1 == EstadoBotonCarta.Fusion)
            numeroRegalo1 = managerUI.playerProgreso.fusionesDesbloqueadas[managerUI.playerProgreso.fusionesDesbloqueadas.Count - 1];


        if (estadoBotonCarta2 == EstadoBotonCarta.Accesorio)
            numeroRegalo2 = managerUI.playerProgreso.accesoriosDesbloqueados[managerUI.playerProgreso.accesoriosDesbloqueados.Count - 1];
        else if (estadoBotonCarta2 == EstadoBotonCarta.Coche)
            numeroRegalo2 = managerUI.playerProgreso.cochesDesbloqueados[managerUI.playerProgreso.cochesDesbloqueados.Count - 1];
        else if (estadoBotonCarta2 == EstadoBotonCarta.Derrape)
            numeroRegalo2 = managerUI.playerProgreso.particulasDerrapesDesbloqueados[managerUI.playerProgreso.particulasDerrapesDesbloqueados.Count - 1];
        else if (estadoBotonCarta2 == EstadoBotonCarta.Claxon)
            numeroRegalo2 = managerUI.playerProgreso.claxonsDesbloqueados[managerUI.playerProgreso.claxonsDesbloqueados.Count - 1];
        else if (estadoBotonCarta2 == EstadoBotonCarta.Circuito)
            numeroRegalo2 = managerUI.playerProgreso.circuitosDesbloqueados[managerUI.playerProgreso.circuitosDesbloqueados.Count - 1];
        else if (estadoBotonCarta2 == EstadoBotonCarta.Rango)
            numeroRegalo2 = managerUI.playerProgreso.GetRango();
        else if (estadoBotonCarta2 == EstadoBotonCarta.Dinero)
            numeroRegalo2 = 200;
        else if (estadoBotonCarta2 == EstadoBotonCarta.Fusion)
            numeroRegalo2 = managerUI.playerProgreso.fusionesDesbloqueadas[managerUI.playerProgreso.fusionesDesbloqueadas.Count - 1];
    }

    /// <summary>
    /// Sets each card's back sprite and info text from the reward type reported by the progress
    /// object, and shows the fusion overlay only for fusion rewards. The fusion description uses
    /// whatever numeroRegalo1/2 hold when this runs.
    /// </summary>
    public void ActualizarFrontalesCartasMisiones()
    {
        if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Accesorio)
        {
            carta1Dorso.sprite = tipoCromoAccesorio;
            fusionesCarta1.SetActive(false);
            infoCarta1.text = LanguageManager.instance.DameTexto("#infoCartaAccesorio", infoCarta1);
        }
        else if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Circuito)
        {
            fusionesCarta1.SetActive(false);
            carta1Dorso.sprite = tipoCromoCircuito;
            infoCarta1.text = LanguageManager.instance.DameTexto("#infoCartaCircuito", infoCarta1);
        }
        else if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Claxon)
        {
            carta1Dorso.sprite = tipoCromoClaxon;
            fusionesCarta1.SetActive(false);
            infoCarta1.text = LanguageManager.instance.DameTexto("#infoCartaClaxon", infoCarta1);
        }
        else if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Coche)
        {
            carta1Dorso.sprite = tipoCromoCoche;
            fusionesCarta1.SetActive (false);
            infoCarta1.text = LanguageManager.instance.DameTexto("#infoCartaCoche", infoCarta1);
        }
        else if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Monedas)
        {
            carta1Dorso.sprite = tipoCromoMonedas;
            fusionesCarta1.SetActive (false);
            infoCarta1.text = LanguageManager.instance.DameTexto("#infoCartaMonedas", infoCarta1);
        }
        else if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Rango)
        {
            carta1Dorso.sprite = tipoCromoRango;
            fusionesCarta1.SetActive (false);
            infoCarta1.text = LanguageManager.instance.DameTexto("#infoCartaRango", infoCarta1);
        }
        else if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Derrape)
        {
            carta1Dorso.sprite = tipoCromoDerrape;
            fusionesCarta1.SetActive (false);
            infoCarta1.text = LanguageManager.instance.DameTexto("#infoCartaDerrape", infoCarta1);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Fusion)
        {
            carta1Dorso.sprite = tipoCromoFusion;
            fusionesCarta1.SetActive(true);
            infoCarta1.text = DameDescripcionDeFusion(numeroRegalo1);
        }



        if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Accesorio)
        {
            carta2Dorso.sprite = tipoCromoAccesorio;
            fusionesCarta2.SetActive(false);
            infoCarta2.text = LanguageManager.instance.DameTexto("#infoCartaAccesorio", infoCarta2);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Circuito)
        {
            carta2Dorso.sprite = tipoCromoCircuito;
            fusionesCarta2.SetActive(false);
            infoCarta2.text = LanguageManager.instance.DameTexto("#infoCartaCircuito", infoCarta2);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Claxon)
        {
            carta2Dorso.sprite = tipoCromoClaxon;
            fusionesCarta2.SetActive(false);
            infoCarta2.text = LanguageManager.instance.DameTexto("#infoCartaClaxon", infoCarta2);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Coche)
        {
            carta2Dorso.sprite = tipoCromoCoche;
            fusionesCarta2.SetActive(false);
            infoCarta2.text = LanguageManager.instance.DameTexto("#infoCartaCoche", infoCarta2);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Monedas)
        {
            carta2Dorso.sprite = tipoCromoMonedas;
            fusionesCarta2.SetActive(false);
            infoCarta2.text = LanguageManager.instance.DameTexto("#infoCartaMonedas", infoCarta2);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Rango)
        {
            carta2Dorso.sprite = tipoCromoRango;
            fusionesCarta2.SetActive(false);
            infoCarta2.text = LanguageManager.instance.DameTexto("#infoCartaRango", infoCarta2);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Derrape)
        {
            carta2Dorso.sprite = tipoCromoDerrape;
            fusionesCarta2.SetActive(false);
            infoCarta2.text = LanguageManager.instance.DameTexto("#infoCartaDerrape", infoCarta2);
        }
        else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Fusion)
        {
            carta2Dorso.sprite = tipoCromoFusion;
            fusionesCarta2.SetActive(true);
            infoCarta2.text = DameDescripcionDeFusion(numeroRegalo2);
        }
    }

    /// <summary>
    /// Builds both card fronts from estadoBotonCarta and numeroRegalo, using the same index rules
    /// as DameCartaRegalo. A card whose number is -1 keeps its previous front. Fusion cards also
    /// fill their three overlay images from DameSpritesCartaFusion.
    /// </summary>
    public void ActualizaCartasRegalo()
    {
        if (numeroRegalo1 != -1)
        {
            if(estadoBotonCarta1 == EstadoBotonCarta.Accesorio)
            {
                int numero = numeroRegalo1;
                int numeroCoche = (int)((float)numero / 100f);
                int numeroAccesorio = numero - (numeroCoche * 100);

                carta1Frente.sprite = DameImagenCartaAccesorio(numeroAccesorio, numeroCoche);
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else if(estadoBotonCarta1 == EstadoBotonCarta.Coche)
            {
                carta1Frente.sprite = DameImagenCartaAccesorio(6, numeroRegalo1);
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else if (estadoBotonCarta1 == EstadoBotonCarta.Circuito)
            {
                carta1Frente.sprite = managerUI.pantallaProgresoOffline.GetComponent<ManagerPantallaProgresoOffline>().circuitos[numeroRegalo1 - 1].imagenCircuito;
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else if (estadoBotonCarta1 == EstadoBotonCarta.Claxon)
            {
                carta1Frente.sprite = spritesClaxons[numeroRegalo1 - 2];
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else if (estadoBotonCarta1 == EstadoBotonCarta.Derrape)
            {
                carta1Frente.sprite = spritesDerrapes[numeroRegalo1 - 2];
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;
            }
            else if (estadoBotonCarta1 == EstadoBotonCarta.Dinero)
            {
                carta1Frente.sprite = spriteMonedas;
                textoCarta1.text = numeroRegalo1.ToString() + "$";
                textoCarta1.font = fuenteMonedas;
            }
            else if(estadoBotonCarta1 == EstadoBotonCarta.Rango)
            {
                carta1Frente.sprite = spriteRango;
                textoCarta1.text = numeroRegalo1.ToString();
                textoCarta1.font = fuenteRango;
            }
            else if(estadoBotonCarta1 == EstadoBotonCarta.Fusion)
            {
                carta1Frente.sprite = spriteFusion;
                textoCarta1.text = "";
                textoCarta1.font = fuenteBase;

                Sprite[] spritesQueNecesito = DameSpritesCartaFusion(numeroRegalo1);
                spriteFusionEnCarta1.sprite = spritesQueNecesito[0];
                spritePwUp1EnCarta1.sprite = spritesQueNecesito[1];
                spritePwUp2EnCarta1.sprite = spritesQueNecesito[2];
            }
        }
        if (numeroRegalo2 != -1)
        {
            if (estadoBotonCarta2 == EstadoBotonCarta.Accesorio)
            {
                int numero = numeroRegalo2;
                int numeroCoche = (int)((float)numero / 100f);
                int numeroAccesorio = numero - (numeroCoche * 100);

                carta2Frente.sprite = DameImagenCartaAccesorio(numeroAccesorio, numeroCoche);
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
            }
            else if (estadoBotonCarta2 == EstadoBotonCarta.Coche)
            {
                carta2Frente.sprite = DameImagenCartaAccesorio(6, numeroRegalo2);
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
            }
            else if (estadoBotonCarta2 == EstadoBotonCarta.Circuito)
            {
                carta2Frente.sprite = managerUI.pantallaProgresoOffline.GetComponent<ManagerPantallaProgresoOffline>().circuitos[numeroRegalo2 - 1].imagenCircuito;
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
            }
            else if (estadoBotonCarta2 == EstadoBotonCarta.Claxon)
            {
                carta2Frente.sprite = spritesClaxons[numeroRegalo2 - 2];
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
            }
            else if (estadoBotonCarta2 == EstadoBotonCarta.Derrape)
            {
                carta2Frente.sprite = spritesDerrapes[numeroRegalo2 - 2];
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;
            }
            else if (estadoBotonCarta2 == EstadoBotonCarta.Dinero)
            {
                carta2Frente.sprite = spriteMonedas;
                textoCarta2.text = numeroRegalo2.ToString() + "$";
                textoCarta2.font = fuenteMonedas;
            }
            else if (estadoBotonCarta2 == EstadoBotonCarta.Rango)
            {
                carta2Frente.sprite = spriteRango;
                textoCarta2.text = numeroRegalo2.ToString();
                textoCarta2.font = fuenteRango;
            }
            else if (estadoBotonCarta2 == EstadoBotonCarta.Fusion)
            {
                carta2Frente.sprite = spriteFusion;
                textoCarta2.text = "";
                textoCarta2.font = fuenteBase;

                Sprite[] spritesQueNecesito = DameSpritesCartaFusion(numeroRegalo2);
                spriteFusionEnCarta2.sprite = spritesQueNecesito[0];
                spritePwUp1EnCarta2.sprite = spritesQueNecesito[1];
                spritePwUp2EnCarta2.sprite = spritesQueNecesito[2];
            }
        }
    }

    /// <summary>
    /// Assigning sharedMaterial swaps the material asset on each renderer without creating
    /// per-renderer copies.
    /// </summary>
    public void ActualizarPivotes(bool encendidos)
    {
        if (encendidos)
        {
            for (int i = 0; i < renderersEncendidoApagado.Length; i++)
            {
                renderersEncendidoApagado[i].sharedMaterial = materialEncendido;
            }
        }
        else
        {
            for (int i = 0; i < renderersEncendidoApagado.Length; i++)
            {
                renderersEncendidoApagado[i].sharedMaterial = materialApagado;
            }
        }
    }

    /// <summary>
    /// Turns the smoke, the "MaquinaEncendida" animator bool and the machine sound on or off
    /// together.
    /// </summary>
    public void ActualizarMaquina(bool encendida)
    {
        if (encendida)
        {
            particulasHumo.SetActive(true);
            animMaquina.SetBool("MaquinaEncendida", true);
            sonidoMaquina.SetActive(true);
        }
        else
        {
            particulasHumo.SetActive(false);
            animMaquina.SetBool("MaquinaEncendida", false);
            sonidoMaquina.SetActive(false);
        }
    }

    /// <summary>
    /// A mission with empty help hides its help button and keeps the old help text. Otherwise the
    /// help text, with spaces removed and a '#' prefix, is localized and stored for AbrirMenuInfo.
    /// </summary>
    public void ActualizarAyudasMisiones()
    {
        if (managerUI.playerProgreso.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda == "")
            botonAyuda1.SetActive(false);
        else
        {
            botonAyuda1.SetActive(true);
            ayudaMision1 = managerUI.playerProgreso.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda;
            ayudaMision1 = ayudaMision1.Replace(" ", "");
            ayudaMision1 = LanguageManager.instance.DameTexto("#" + ayudaMision1);

        }

        if (managerUI.playerProgreso.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda == "")
            botonAyuda2.SetActive(false);
        else
        {
            botonAyuda2.SetActive(true);
            ayudaMision2 = managerUI.playerProgreso.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda;
            ayudaMision2 = ayudaMision2.Replace(" ", "");
            ayudaMision2 = LanguageManager.instance.DameTexto("#" + ayudaMision2);
        }
    }

    /// <summary>
    /// Sets the card's reward kind and its button label: "#Usar" for cars, "#Equipar" for
    /// accessories, claxons and drifts, "#Correr" for circuits, and "#Accept" for money, rank and
    /// fusion. It also shows the button and info. Numbers other than 1 or 2 do nothing.
    /// </summary>
    public void CambiarEstadoBoton(int numeroBoton)
    {
        if(numeroBoton == 1)
        {
            if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Coche)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Coche;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Usar", textoBotonCarta1);
                botonCarta1.SetActive(true);
                infoCarta1GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Accesorio)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Accesorio;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Equipar", textoBotonCarta1);
                botonCarta1.SetActive(true);
                infoCarta1GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Claxon)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Claxon;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Equipar", textoBotonCarta1);
                botonCarta1.SetActive(true);
                infoCarta1GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Derrape)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Derrape;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Equipar", textoBotonCarta1);
                botonCarta1.SetActive(true);
                infoCarta1GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Circuito)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Circuito;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Correr", textoBotonCarta1);
                botonCarta1.SetActive(true);
                infoCarta1GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Monedas)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Dinero;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Accept", textoBotonCarta1);
                infoCarta1GO.SetActive(true);
                botonCarta1.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Rango)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Rango;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Accept", textoBotonCarta1);
                botonCarta1.SetActive(true);
                infoCarta1GO.SetActive(true);
            }
            else if(managerUI.playerProgreso.TipoRegaloMision(1) == Regalo.TipoRegalo.Fusion)
            {
                estadoBotonCarta1 = EstadoBotonCarta.Fusion;
                textoBotonCarta1.text = LanguageManager.instance.DameTexto("#Accept", textoBotonCarta1);
                botonCarta1.SetActive(true);
                infoCarta1GO.SetActive(true);
            }
        }
        else if(numeroBoton == 2)
        {
            if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Coche)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Coche;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Usar", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Accesorio)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Accesorio;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Equipar", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Claxon)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Claxon;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Equipar", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Derrape)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Derrape;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Equipar", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Circuito)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Circuito;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Correr", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Monedas)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Dinero;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Accept", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Rango)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Rango;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Accept", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
            else if (managerUI.playerProgreso.TipoRegaloMision(2) == Regalo.TipoRegalo.Fusion)
            {
                estadoBotonCarta2 = EstadoBotonCarta.Fusion;
                textoBotonCarta2.text = LanguageManager.instance.DameTexto("#Accept", textoBotonCarta2);
                botonCarta2.SetActive(true);
                infoCarta2GO.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Acts on card 1 without leaving this screen. A car brings its platform up and moves the
    /// camera to it. An accessory is mounted and its car brought up if another car is on display.
    /// Claxon and drift are stored as mounted. A circuit is saved with a zero-based index and the
    /// offline screen opens. Rank, money and fusion do nothing.
    /// </summary>
    public void BotonCarta1()
    {
        switch (estadoBotonCarta1)
        {
            case EstadoBotonCarta.Coche:
                if (managerUI.selectorCoche.plataformaActual != null)
                {
                    managerUI.selectorCoche.BajarUnaPlataforma();
                }
                managerUI.selectorCoche.camaraGO.transform.position = new Vector3(DameXCamaraEnFuncionDelCoche(numeroRegalo1), managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
                managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
                managerUI.selectorCoche.SubirUnaPlataforma();
                break;
            case EstadoBotonCarta.Accesorio:
                {
                    int datoConcreto = numeroRegalo1;
                    int numeroCoche = (int)((float)datoConcreto / 100f);
                    Progreso.DataController.instance.HeMontadoEsteAccesorioPorDefecto(datoConcreto, true);

                    if (managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name != managerUI.playerProgreso.NombreDelCocheConEsteNumero(numeroCoche))
                    {
                        managerUI.selectorCoche.BajarUnaPlataforma();
                        managerUI.selectorCoche.camaraGO.transform.position = new Vector3(DameXCamaraEnFuncionDelCoche(numeroCoche), managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
                        managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
                        managerUI.selectorCoche.SubirUnaPlataforma();
                    }
                    // The workshop is enabled just long enough to refresh the accessories on the
                    // displayed car, then disabled again.
                    managerUI.pantallaTaller.gameObject.SetActive(true);
                    managerUI.pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>().ActualizarAccesoriosCoche();
                    managerUI.pantallaTaller.gameObject.SetActive(false);
                }
                break;
            case EstadoBotonCarta.Claxon:
                Progreso.DataController.instance.SetUltimoClaxonMontado(numeroRegalo1);
                break;
            case EstadoBotonCarta.Derrape:
                Progreso.DataController.instance.SetUltimoDerrapeMontado(numeroRegalo1);
                break;
            case EstadoBotonCarta.Circuito:
                PersistentDataManager.SetInt("UltimoCircuitoJugado", numeroRegalo1 - 1);
                managerUI.ApagarTodasLasPantallas();
                managerUI.pantallaProgresoOffline.gameObject.SetActive(true);
                managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOffline;
                managerUI.ApagarObjetosBarraSuperior(true);
                managerUI.pantallaProgresoOffline.GetComponent<ManagerPantallaProgresoOffline>().PlayConfeti();
                break;
        }
    }

    /// <summary>
    /// Does the same for card 2, except that the circuit case stops once the offline screen is
    /// active.
    /// </summary>
    public void BotonCarta2()
    {
        switch (estadoBotonCarta2)
        {
            case EstadoBotonCarta.Coche:
                if (managerUI.selectorCoche.plataformaActual != null)
                {
                    managerUI.selectorCoche.BajarUnaPlataforma();
                }
                managerUI.selectorCoche.camaraGO.transform.position = new Vector3(DameXCamaraEnFuncionDelCoche(numeroRegalo2), managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
                managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
                managerUI.selectorCoche.SubirUnaPlataforma();
                break;
            case EstadoBotonCarta.Accesorio:
                {
                    int datoConcreto = numeroRegalo2;
                    int numeroCoche = (int)((float)datoConcreto / 100f);
                    Progreso.DataController.instance.HeMontadoEsteAccesorioPorDefecto(datoConcreto, true);

                    if (managerUI.selectorCoche.plataformaActual.cocheAInstanciar.name != managerUI.playerProgreso.NombreDelCocheConEsteNumero(numeroCoche))
                    {
                        managerUI.selectorCoche.BajarUnaPlataforma();
                        managerUI.selectorCoche.camaraGO.transform.position = new Vector3(DameXCamaraEnFuncionDelCoche(numeroCoche), managerUI.selectorCoche.camaraGO.transform.position.y, managerUI.selectorCoche.camaraGO.transform.position.z);
                        managerUI.selectorCoche.estadoActual = JugadorEscogerCoche.Estado.Moviendose;
                        managerUI.selectorCoche.SubirUnaPlataforma();
                    }
                    managerUI.pantallaTaller.gameObject.SetActive(true);
                    managerUI.pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>().ActualizarAccesoriosCoche();
                    managerUI.pantallaTaller.gameObject.SetActive(false);
                }
                break;
            case EstadoBotonCarta.Claxon:
                Progreso.DataController.instance.SetUltimoClaxonMontado(numeroRegalo2);
                break;
            case EstadoBotonCarta.Derrape:
                Progreso.DataController.instance.SetUltimoDerrapeMontado(numeroRegalo2);
                break;
            case EstadoBotonCarta.Circuito:
                PersistentDataManager.SetInt("UltimoCircuitoJugado", numeroRegalo2 - 1);
                managerUI.ApagarTodasLasPantallas();
                managerUI.pantallaProgresoOffline.gameObject.SetActive(true);
                managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOffline;
                break;
        }
    }

    /// <summary>
    /// Plays a one-shot 2D sound on a new audio source.
    /// </summary>
    public void ReproducirSonidoConfeti()
    {
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoConfetiMaquinaDeRegalos", 1, 0, true);
    }

    public void ReproducirSonidoMonedas()
    {
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMonedasEntranAMaquinaDeRegalos", 1, 0, true);
    }

    /// <summary>
    /// Collects rewards without revealing cards. If XP still meets the requirement and a mission is
    /// still uncollected afterwards, it refreshes the top bar, missions, help and XP bar.
    /// </summary>
    public void RecogerRecompensas()
    {
        managerUI.playerProgreso.RecogerRegalos(out numeroRegalo1, out numeroRegalo2);
        if (managerUI.playerProgreso.puntosXp >= managerUI.playerProgreso.misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual())
        {
            if (managerUI.playerProgreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar || managerUI.playerProgreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
            {
                managerUI.ActualizarBarraSuperior();
                StartCoroutine(ActualizarMisionesEnPantalla(false));
                ActualizarAyudasMisiones();
                experienciaQueTengoAhora = managerUI.playerProgreso.puntosXp;
                StartCoroutine(AnimacionBarrita(antiguaXP, experienciaQueTengoAhora));
            }
        }
    }

    /// <summary>
    /// 0 lowers both cards and 1 or 2 raises that card; exactly one of the three animator bools
    /// ends up true. Other values change nothing.
    /// </summary>
    private void AnimacionCartas(int caso)
    {
        switch (caso)
        {
            case 0:
                _animCartas.SetBool("Volver", true);
                _animCartas.SetBool("SubirCarta1", false);
                _animCartas.SetBool("SubirCarta2", false);
                break;
            case 1:
                _animCartas.SetBool("Volver", false);
                _animCartas.SetBool("SubirCarta1", true);
                _animCartas.SetBool("SubirCarta2", false);
                break;
            case 2:
                _animCartas.SetBool("Volver", false);
                _animCartas.SetBool("SubirCarta1", false);
                _animCartas.SetBool("SubirCarta2", true);
                break;
        }
    }

    /// <summary>
    /// Equips or uses the reward of card 1 or card 2. noHacerDisable is set first so the trip to
    /// the workshop keeps the pending cards for the resume branch of OnEnable. Calls to the
    /// workshop pass -1 where no car or no item applies.
    /// </summary>
    public void BotonEquiparCarta(int numCarta)
    {
        noHacerDisable = true;
        EstadoBotonCarta estadoBotonDeLaCartaQueToca = estadoBotonCarta1;
        int numeroRegaloQueTocaPonerEnElTaller = numeroRegalo1;
        if (numCarta == 2)
        {
            estadoBotonDeLaCartaQueToca = estadoBotonCarta2;
            numeroRegaloQueTocaPonerEnElTaller = numeroRegalo2;
        } 
        
        switch (estadoBotonDeLaCartaQueToca)
        {
            case EstadoBotonCarta.Coche:
                taller.CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(true);
                managerUI.IrATallerParaVerRegalo(EstadoBotonCarta.Coche, (int)DameCocheEnFuncionDelNumeroDeCoche(numeroRegaloQueTocaPonerEnElTaller), -1);
                break;
            case EstadoBotonCarta.Accesorio:
                {
                    int datoConcreto = numeroRegaloQueTocaPonerEnElTaller;
                    int numeroCoche = (int)((float)datoConcreto / 100f);
                    int numeroAccesorio = datoConcreto - (numeroCoche * 100);
                    Progreso.DataController.instance.HeMontadoEsteAccesorioPorDefecto(datoConcreto, true);
                    taller.CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(true);
                    managerUI.IrATallerParaVerRegalo(EstadoBotonCarta.Accesorio, (int)DameCocheEnFuncionDelNumeroDeCoche(numeroCoche), numeroAccesorio);
                }
                break;
            case EstadoBotonCarta.Claxon:
                Progreso.DataController.instance.SetUltimoClaxonMontado(numeroRegaloQueTocaPonerEnElTaller);
                taller.CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(true);
                managerUI.IrATallerParaVerRegalo(EstadoBotonCarta.Claxon, -1, numeroRegaloQueTocaPonerEnElTaller);
                break;
            case EstadoBotonCarta.Derrape:
                Progreso.DataController.instance.SetUltimoDerrapeMontado(numeroRegaloQueTocaPonerEnElTaller);
                taller.CambiarCamaraEnFuncionDeSiTengoElCocheDesbloqueado(true);
                managerUI.IrATallerParaVerRegalo(EstadoBotonCarta.Derrape, -1, numeroRegaloQueTocaPonerEnElTaller);
                break;
            case EstadoBotonCarta.Circuito:
                PersistentDataManager.SetInt("UltimoCircuitoJugado", numeroRegaloQueTocaPonerEnElTaller - 1);
                // The circuit case leaves this screen for good, so the disable is allowed to reset
                // it.
                noHacerDisable = false;
                managerUI.ApagarTodasLasPantallas();
                managerUI.pantallaProgresoOffline.gameObject.SetActive(true);
                managerUI.mano.managerPantallaActual = managerUI.pantallaProgresoOffline;
                managerUI.ApagarObjetosBarraSuperior(true);
                managerUI.pantallaProgresoOffline.GetComponent<ManagerPantallaProgresoOffline>().PlayConfeti();
                break;
            // Rewards with nothing to equip only leave the menu and refresh the workshop's car
            // accessories.
            case EstadoBotonCarta.Rango:
            case EstadoBotonCarta.Dinero:
            case EstadoBotonCarta.Fusion:
                managerUI.SalirDeMenuActual();
                managerUI.pantallaTaller.GetComponent<ManagerNuevaPantallaTaller>().ActualizarAccesoriosCoche();
                break;
        }

        experienciaQueTengoAhora = managerUI.playerProgreso.puntosXp;

        // StartCoroutine cannot run on an inactive object, so the bar only replays while this
        // screen is still active after the switch above.
        if (gameObject.activeSelf)
        {
            StartCoroutine(AnimacionBarrita(antiguaXP, experienciaQueTengoAhora));
        }
        textoMision1.text = misionAntigua2;
        textoMision2.text = misionAntigua1;
    }

    /// <summary>
    /// Collect button entry point; RecogerRegalos decides between revealing cards and opening help.
    /// </summary>
    public void BotonRecogerRegalos()
    {
        StartCoroutine(RecogerRegalos());
    }
}
