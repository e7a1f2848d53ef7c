/*
 * Drives the in-race HUD: position, lap, speed, slipstream bar and LED, power-up icon, mission
 * lights, wrong-way and missile alerts, and the online waiting panel with player names, ranks and
 * talking markers. Start lays the HUD out once, branching on desktop versus VR
 * (Config.juegoSinVR), game mode, monetization and whether this is an online waiting race. After
 * that, other components push values through the public Actualizar*, Mostrar* and Poner* methods,
 * and most of them only touch the UI when the value or state has actually changed. The
 * idsPhotonPlayersOnline table links panel slots to Photon ids between ActualizarJugadoresOnline
 * and PonerQuitarHablando, and coroutine handles keep at most one show or hide animation running
 * per message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class Indicadores : MonoBehaviour {
    /// <summary>
    /// Declares two values, principal and misiones, but no member in this class refers to it.
    /// </summary>
    enum Modo
    {
        principal,
        misiones
    }

    //ZONA INDICADORES PRINCIPAL
    public Text textoPosicion;
    public Text textoVuelta;
    public Text textoVueltasTot;
    public Text textoVelocidad2digitos;
    public Text textoVelocidad2digitosIOS;
    public Text textoVelocidad3digitos;
    public Text textoPUNOnline;

    //indicador rebufo
    public Image barraRebufo;


    public Image luzRebufo;
    public Image imgMisionFacilC;
    public Image imgMisionFacilF;
    public Image imgMisionDificilC;
    public Image imgMisionDificilF;
    public Image imgPowerup;

    //rebufo
    public int buffPorAcertarPowerUps = 0;

    /// <summary>
    /// Slipstream bonus segments. ActualizarBuffAciertoPoweUps indexes this array up to 13, so it
    /// needs at least 14 entries.
    /// </summary>
    public Image[] rayos;

    public GameObject wrongWayGO;
    public GameObject alertaMisilGO;

    public Sprite sprLuzEncendida;
    /// <summary>
    /// Filled in Start from luzRebufo's starting sprite, so the LED can be switched back to exactly
    /// that look later.
    /// </summary>
    Sprite sprLuzApagada;

    /// <summary>
    /// Lets ActualizarLEDRebufo ignore repeated calls that ask for the state the LED already has.
    /// </summary>
    bool ledRebufoEncendido = false;
    
    /// <summary>
    /// Indexed by the integer value of Powerup.TipoPowerup, so the sprite order must follow that
    /// enum.
    /// </summary>
    public Sprite[] imgsPowerups;

    //ESTO PUEDE QUE SEA EXTRAÑO, PERO POR AHORA AL ESTAR EN LA DUD SI ME TOCA VERLO EN MONITOR O EN VR Y PUEDE QUE CAMBIE EN TIEMPO DE EJECUCION TENGO ESTO PARA EDITAR LAS DOS COSAS AL MISMO TIEMPO
    //ESTO SOLO ES PARA EDITAR AMBOS CANVAS DE FORMA ALTERNATIVA YA QUE NO SE QUE SE ESTA VIENDO EN PANTALLA Y EN VR SIMULTANEAMENTE
    public Canvas canvasPrincipal;
    public Canvas canvasMisiones;




    //ZONA INDICADORES ONLINE
    [SerializeField]
    Text[] JugadoresOnline_nombre;
    [SerializeField]
    Text[] JugadoresOnline_rango;
    [SerializeField]
    Image[] JugadoresOnline_mic;
    /// <summary>
    /// Eight slots matching the online panel rows. -1 marks an empty slot.
    /// </summary>
    int[] idsPhotonPlayersOnline;  //guardamos si está habalndo por id, no por posisciuón

    public GameObject fondo;   //panel del texto twarmup y jugadores online en carrera

    public GameObject apagarCuandoWarmUP;   //indicador playerinfo y powerup (jugadores online no, el panel)

    public GameObject textoWarmUp;

    public Text textJugadoreNuevo;
    public Text textJugadoresOnline;
    public Text textTotalJugadoresOnline;
    public Text textTiempoEsperaOnline;



    public Text misionFacil;
    public Text misionDificil;
    public Image misionFacilIndicador;
    public Image misionDificilIndicador;

    Animator m_Animator = null;
    Animation animacionCuentaAtras;

    public GameObject VelocimetroNoVR;
    public GameObject PowerUp;
    public GameObject VelocimetroIos;
    public GameObject ImagenArcade;

    public GameObject fondoOffline;
    public GameObject fondoOnline;
    public GameObject jugadoresOnlineGO;

    /// <summary>
    /// Fills every slot with -1 before any other method runs, so PonerQuitarHablando cannot match a
    /// slot that was never assigned.
    /// </summary>
    void Awake(){
        idsPhotonPlayersOnline = new int[8];
        for (int i = 0; i < 8; i++)
        {
            idsPhotonPlayersOnline[i] = -1;
        }
    }


    void Start(){

        // This must come before any ActualizarLEDRebufo call that turns the LED off in VR, because
        // that call restores this sprite.
        sprLuzApagada = luzRebufo.sprite;
        // Converts the stored mission state to 0 when the easy mission is no longer sinCompletar
        // and to 1 otherwise, then casts it to EstadoMisionEnCarrera. deInicio=true stops the
        // completion sound from playing when a mission was already done before the race.
        ActualizarMisiones(true, (Progreso.PlayerProgreso.EstadoMisionEnCarrera)((Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.sinCompletar) ? 0 : 1), true);
        ActualizarMisiones(false, (Progreso.PlayerProgreso.EstadoMisionEnCarrera)((Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.sinCompletar) ? 0 : 1), true);

        //indicadores jugadores online
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            jugadoresOnlineGO.SetActive(true);

            if (fondoOnline)
            {
                fondoOnline.SetActive(true);
            }
            if (fondoOffline)
            {
                fondoOffline.SetActive(false);
            }

            // VR with online racing only: moves and resizes the wait timer, the speed texts, the
            // slipstream bar and the bonus segments to fit the online panel. The numbers are
            // local-space layout values for that canvas.
            if (!Config.juegoSinVR)
            {
                //remarcamos panel
                textTiempoEsperaOnline.rectTransform.localPosition = new Vector3(-30, -23.2f, textTiempoEsperaOnline.rectTransform.localPosition.z);

                textoVelocidad2digitos.rectTransform.localPosition = new Vector3(0.0622f, 0.0346f, -0.0013f);
                textoVelocidad2digitos.rectTransform.sizeDelta = new Vector2(13.323f, 9.834f);
                textoVelocidad2digitos.fontSize = 9;

                if (textoVelocidad3digitos)
                {
                    textoVelocidad3digitos.rectTransform.localPosition = new Vector3(0.0622f, 0.0345f, 0.0021f);
                    textoVelocidad3digitos.rectTransform.sizeDelta = new Vector2(12.937f, 10.302f);
                    textoVelocidad3digitos.fontSize = 9;
                }

                barraRebufo.rectTransform.sizeDelta = new Vector2(64.41f, 4.151f);

                //rayos rebufo
                rayos[0].transform.parent.localPosition = new Vector3(-0.051f, 0.028f, -0.0007f);
                rayos[0].transform.parent.localScale = new Vector3(0.0016f, 0.0016f, 0.0016f);
            }
        }
        //quitamos indicadores no necesarios
         if (Config.monetizacion == Config.Monetizacion.ArcadeVR && !Config.juegoSinVR)
            {
                // In the arcade VR build, hides every child of the missions canvas and then shows
                // only child 7. This assumes the canvas has at least eight children.
                for (int i = 0; i < canvasMisiones.transform.childCount; i++)    //NOTA: esto es chapucero pero estamos cortos de tiempo
                {
                    canvasMisiones.transform.GetChild(i).gameObject.SetActive(false);
                }
                canvasMisiones.transform.GetChild(7).gameObject.SetActive(true);    //imagen arcade
            }
         else if (!Config.juegoSinVR)    //caso normal
            {
                canvasMisiones.transform.GetChild(7).gameObject.SetActive(false);    //imagen arcade
            }

            //ponemos indicadores
            if (GameManager.instance.carreraDeEspera || (!PhotonNetwork.isMasterClient && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera))  //si estamos en lobby online, el master puede saltar esta comprobación si despsués ponemos un CarreraDeEspera
            {
                if (fondo)
                {
                    fondo.SetActive(true);
                }
                if (Config.juegoSinVR)
                {
                    apagarCuandoWarmUP.transform.parent.Find("InfoWarmUp").gameObject.SetActive(true);
                }

                // Hides the player info and power-up block while waiting. In desktop mode the
                // InfoWarmUp sibling is shown in its place first.
                apagarCuandoWarmUP.SetActive(false);
                if (Config.modoAmigoOnline)
                {
                    textoPUNOnline.text = PhotonNetwork.versionPUNModo.ToString();
                    if (Config.juegoSinVR)
                    {
                        textoPUNOnline.transform.parent.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        textoPUNOnline.gameObject.SetActive(true);
                    }
                }
                textJugadoresOnline.gameObject.SetActive(true);
                textTotalJugadoresOnline.gameObject.SetActive(true);
                textTiempoEsperaOnline.gameObject.SetActive(true);

                // Fills the timer and player count right away, so the panel does not show empty
                // labels before the first external update.
                ActualizarTiempoEspera();
                ActualizarJugOnline();

                //ponemos el powerUp en su sitio
                if (!Config.juegoSinVR)
                {
                    imgPowerup.rectTransform.position = new Vector3(39.26f, -4.55f, -0.68f);
                }
            }

            //ponemos el numero de vueltas
            string vueltasTot = Config.numeroVueltas[Config.numeroActualDeCarrera - 1].ToString();
            if (Config.numeroVueltas[Config.numeroActualDeCarrera - 1] < 1)
            {
                vueltasTot = "∞";
            }




            if (Config.juegoSinVR)
            {
                // The countdown and the Animator are fetched only in desktop mode.
                // IniciarAnimacionCuentaAtrasNoVR and SacarGuardarCanvasNoVR rely on them, so
                // those methods only work when juegoSinVR is true.
                animacionCuentaAtras = transform.Find("Contador").GetComponent<Animation>();
                animacionCuentaAtras.gameObject.SetActive(false);

                m_Animator = GetComponent<Animator>();
                m_Animator.updateMode = AnimatorUpdateMode.UnscaledTime;

                // Desktop shows the total as "/3" next to the current lap. VR shows "3" by itself.
                vueltasTot = "/" + vueltasTot;
            }

            textoVueltasTot.text = vueltasTot;

            //empezamos con el numero en 2 digitos
            texto2Digitos = true;
            textoVelocidad2digitos.enabled = true;
            if (textoVelocidad3digitos)
            {
                textoVelocidad3digitos.enabled = false;
            }



            //Ponemos el canvas que toca
            if (!Config.juegoSinVR)
            {
                // In VR, a quick race goes straight to the main canvas. Other modes show the
                // missions canvas first, and EmpezarCarrera later switches back to the main
                // canvas.
                if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
                {
                    canvasPrincipal.gameObject.SetActive(true);
                    canvasMisiones.gameObject.SetActive(false);
                }
                else
                {
                    PonerMisiones();
                    canvasPrincipal.gameObject.SetActive(false);
                    canvasMisiones.gameObject.SetActive(true);
                }
            }

    }

    /// <summary>
    /// Swaps the VR missions canvas for the main race canvas. Does nothing in desktop mode.
    /// </summary>
    public void EmpezarCarrera()
    {
        if (!Config.juegoSinVR)
        {
            canvasPrincipal.gameObject.SetActive(true);
            canvasMisiones.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// On iOS, destroys the default speedometer and power-up objects and points
    /// textoVelocidad2digitos at the iOS text, so later ActualizarVelocidad calls write there. It
    /// also moves both lower-left panels 300 units to the left. On other platforms only the iOS
    /// speedometer is destroyed.
    /// </summary>
    public void ModificarCanvasIOS()
    {
        if (Config.plataforma == GameManager.PlataformaJuego.Ios)      //el plataforma si tiene valor porque el manh sistema se inicializa aunque este en pocha
        {
            VelocimetroIos.SetActive(true);
            VelocimetroNoVR.SetActive(false);
            PowerUp.SetActive(false);
            Destroy(VelocimetroNoVR);
            Destroy(PowerUp);
            textoVelocidad2digitos = textoVelocidad2digitosIOS;

            //compenamos con todo el TextoOnlinePlayersBox movidito a la vez
            apagarCuandoWarmUP.transform.parent.localPosition -= new Vector3(300, 0, 0);    //movemos el fondo de lo de abajo a la izquierda
            apagarCuandoWarmUP.transform.parent.parent.GetChild(1).localPosition -= new Vector3(300, 0, 0); //mpvemos txtJugadores y Txt tiempoespera
        }
        else
        {
            Destroy(VelocimetroIos);
        }
    }

    /// <summary>
    /// Builds each mission label by removing the spaces from the description, adding "#" in front,
    /// translating it with LanguageManager.DameTexto, and then replacing each "N" in the result
    /// with the mission's parametroN. A mission that is no longer sinCompletar gets the lit sprite.
    /// The indicator is never set back to unlit here.
    /// </summary>
    public void PonerMisiones()
    {
        string texto = Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.descripcion;
        texto = texto.Replace(" ", "");
        texto = LanguageManager.instance.DameTexto("#"+texto, misionFacil, false);
        texto = texto.Replace("N", Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.parametroN.ToString());
        misionFacil.text = texto;

        texto = Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.descripcion;
        texto = texto.Replace(" ", "");
        texto = LanguageManager.instance.DameTexto("#" + texto, misionDificil, false);
        texto = texto.Replace("N", Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.parametroN.ToString());
        misionDificil.text = texto;

        if (Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.sinCompletar)
        {
            misionFacilIndicador.sprite = sprLuzEncendida;
        }


        if (Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.sinCompletar)
        {
            misionDificilIndicador.sprite = sprLuzEncendida;
        }
    }

    public void MostrarAlertaMisiles(bool mostrar)
    {
        alertaMisilGO.SetActive(mostrar);
    }

    /// <summary>
    /// Set when a wrong-way condition starts timing, and cleared either when the alert appears or
    /// when the condition ends.
    /// </summary>
    bool preparadoParaMostrarWrong = false;
    float cuandoEntreEnWrong;
    //El movmiento con el mando also le baja el gas con lo que es dificil incluir que gas > 0 xa mostrar por eso ponemos ese floadaco de cuandoentreEnWrong
    public void MostrarWrongWay(bool wrongWay)
    {
        // Needs repeated calls to work. The first qualifying call records Time.time, and the alert
        // appears on the first call more than 2 seconds later. For example, entering at t=10 and
        // calling again at t=12.1 shows the alert. The 0.1 gas threshold filters out short braking
        // spikes.
        if (wrongWay && AccionesJugador.instance.gas > 0.1f)       //le ponmos el 0.1f para qye se eviten esos picos de frenada en marcha atrás que bugean esto
        {
            if (!preparadoParaMostrarWrong)     //solo ponemos la marca de tiempo la primera vez
            {
                preparadoParaMostrarWrong = true;
                cuandoEntreEnWrong = Time.time;
            }
        }
        else
        {
            // Any call that does not qualify resets the timer and hides the alert, so the player
            // needs another full 2 seconds going the wrong way to see it again.
            if (preparadoParaMostrarWrong)
            {
                preparadoParaMostrarWrong = false;
            }
            if (wrongWayGO.activeSelf)
            {
                wrongWayGO.SetActive(false);
            }
        }

        //si llevamos mas de 2 segundos en reversa mostramos el wrong
        if (preparadoParaMostrarWrong && (Time.time - cuandoEntreEnWrong) > 2)
        {
            // Clearing the flag here means the next qualifying call starts a new timestamp. The
            // alert still stays visible until a call that does not qualify.
            preparadoParaMostrarWrong = false;
            if (!wrongWayGO.activeSelf)
            {
                wrongWayGO.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Keeps buffPorAcertarPowerUps between 0 and 14, and the segment at index count-1 always
    /// matches the newest change. For example, going up from 3 makes the count 4 and turns rayos[3]
    /// fully white. Going down from 4 dims rayos[3] to 0.2 alpha and makes the count 3. Calls past
    /// either limit do nothing.
    /// </summary>
    public void ActualizarBuffAciertoPoweUps(bool incremento)
    {
        if (incremento)
        {
            if(buffPorAcertarPowerUps < 14)
            {
                buffPorAcertarPowerUps++;
                rayos[buffPorAcertarPowerUps - 1].color = Color.white;
            }
        }
        else
        {
            if(buffPorAcertarPowerUps > 0)
            {
                rayos[buffPorAcertarPowerUps - 1].color = new Color(1f,1f,1f, 0.2f);
                buffPorAcertarPowerUps--;
            }
        }
    }


    //no cambiamso x UpdateIndicadores xq este solo queremos que se haga al pulsar nitro y no todos los frames (optimizacion)
    public void ActualizarLEDRebufo(bool incrementoRebufo)
    {
        // These two guards make repeated calls with the same state do nothing, so the sprite or
        // object only changes when the state flips.
        if (incrementoRebufo && ledRebufoEncendido)     //para no sobreejecutar
            return;
        if (!incrementoRebufo && !(ledRebufoEncendido))
            return;
        if (incrementoRebufo)   //se ha añadido un punto
        {
            ledRebufoEncendido = true;
            // Desktop shows and hides the light object. VR keeps the object and swaps between the
            // lit sprite and the sprite saved in Start.
            if (Config.juegoSinVR)
            {
                luzRebufo.gameObject.SetActive(true);
            }
            else
            {
                luzRebufo.sprite = sprLuzEncendida;
            }
        }
        else    //se ha quitado un punto
        {
            ledRebufoEncendido = false;

            if (Config.juegoSinVR)
            {
                luzRebufo.gameObject.SetActive(false);
            }
            else
            {
                luzRebufo.sprite = sprLuzApagada;
            }
        }
    }

    //indicador velocidad
    bool texto2Digitos = true;
    public void ActualizarVelocidad(float kmh)
    {
        // Takes the absolute value first so reversing still shows a positive number, then scales
        // it by 2.5. For example, -44 becomes 110, which in VR goes to the 3-digit text as "110".
        // An input of 30 becomes 75 and goes to the 2-digit text as "75".
        kmh = Mathf.Abs(kmh);
        kmh *= 2.5f;   //tool extrañro (siguiendo velocidad relativa)

        //si pasamos de 99, pintamos 3 digitos
        if (kmh > 100 && !Config.juegoSinVR)
        {
            if (texto2Digitos)
            {
                textoVelocidad2digitos.enabled = false;
                textoVelocidad3digitos.enabled = true;
                texto2Digitos = false;
            }

            textoVelocidad3digitos.text = kmh.ToString("000");
        }
        else
        {
            if (!texto2Digitos)
            {
                textoVelocidad2digitos.enabled = true;
                textoVelocidad3digitos.enabled = false;
                texto2Digitos = true;
            }

            string a = kmh.ToString("00");
            textoVelocidad2digitos.text = a;
        }
    }

    /// <summary>
    /// Starts at -1 so the first real position is always written.
    /// </summary>
    int posicionAnterior = -1;
    public void ActualizarPosicion(int posicion)
    {
        // Skips repeated positions. posicionAnterior is only updated on the desktop path, so in VR
        // this guard never skips a call.
        if (posicionAnterior == posicion)
            return;

        textoPosicion.text = posicion.ToString();
        if (textoPosicionCentral)   //solo aparece en modo escritorio
        {
            if (Config.juegoSinVR)
            {
                // During a race, a position change either starts the show animation (if the
                // central number is hidden) or restarts the hide timer (if it is already visible),
                // so the number stays up for another full wait after each change.
                if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera)
                {
                    textoPosicionCentral.text = textoPosicion.text;
                    textoPosicionCentral.gameObject.SetActive(true);
                    if (!indicadorPosicionCentralMostrado)
                    {
                        if (mostrarPosicion == null)
                        {
                            mostrarPosicion = StartCoroutine(mostrarPosicionCentral());
                        }

                        if (ocultarPosicion != null)
                        {
                            // Stopping the hide coroutine partway could leave the text faded, so
                            // the alpha is put back to fully opaque.
                            StopCoroutine(ocultarPosicion);
                            //devolvemos el color negro a la posicion por si llevaba tiempo muerto el no
                            textoPosicionCentral.color = new Color(textoPosicionCentral.color.r, textoPosicionCentral.color.g, textoPosicionCentral.color.b, 1);
                        }
                    }
                    else
                    {
                        if (ocultarPosicion != null)
                        {
                            StopCoroutine(ocultarPosicion);
                            ocultarPosicion = null;
                        }
                        if (ocultarPosicion == null)
                        {
                            ocultarPosicion = StartCoroutine(ocultarPosicionCentral());
                        }
                    }
                }
                posicionAnterior = posicion;
            }
        }
    }

    public TMPro.TextMeshProUGUI textoPosicionCentral;
    Coroutine mostrarPosicion;
    Coroutine ocultarPosicion;
    bool indicadorPosicionCentralMostrado = false;

    /// <summary>
    /// Fades the central position in while shrinking it, one step per frame: alpha goes 0, 0.3,
    /// 0.6, 0.9 and scale goes 1.825, 1.65, 1.475, 1.3 over four frames. Then alpha is set to 1 and
    /// the hide coroutine is chained, replacing any hide already running.
    /// </summary>
    IEnumerator mostrarPosicionCentral()
    {
        indicadorPosicionCentralMostrado = true;
        textoPosicionCentral.color = new Color(textoPosicionCentral.color.r, textoPosicionCentral.color.g, textoPosicionCentral.color.b, 0);
        textoPosicionCentral.transform.localScale = new Vector3(2, 2, 2);
        float scala = 2;
        for (float i = 0; i < 1; i += 0.3f)
        {
            textoPosicionCentral.color = new Color(textoPosicionCentral.color.r, textoPosicionCentral.color.g, textoPosicionCentral.color.b, i);
            scala -= 0.175f;
            textoPosicionCentral.transform.localScale = new Vector3(scala, scala, scala);
            yield return null;
        }
        textoPosicionCentral.color = new Color(textoPosicionCentral.color.r, textoPosicionCentral.color.g, textoPosicionCentral.color.b, 1);

        // Clearing the handle lets the next position change start a new show animation.
        mostrarPosicion = null;

        if (ocultarPosicion != null)
        {
            StopCoroutine(ocultarPosicion);
            ocultarPosicion = null;
        }
        ocultarPosicion = StartCoroutine(ocultarPosicionCentral());
    }

    /// <summary>
    /// After the dameEspera(1) wait, clears the shown flag and fades the number out in two frames:
    /// alpha 1 then 0.5, scale 1.5 then 1.25. It then sets alpha to 0 and clears its own handle.
    /// </summary>
    IEnumerator ocultarPosicionCentral()
    {
        yield return WaitsForCorutines.dameEspera(1);
        indicadorPosicionCentralMostrado = false;
        textoPosicionCentral.color = new Color(textoPosicionCentral.color.r, textoPosicionCentral.color.g, textoPosicionCentral.color.b, 1);

        textoPosicionCentral.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        float scala = 1.5f;
        for (float i = 1; i > 0; i -= 0.5f)
        {
            textoPosicionCentral.color = new Color(textoPosicionCentral.color.r, textoPosicionCentral.color.g, textoPosicionCentral.color.b, i);
            textoPosicionCentral.transform.localScale = new Vector3(scala, scala, scala);
            scala -= 0.25f;
            yield return null;
        }

        textoPosicionCentral.color = new Color(textoPosicionCentral.color.r, textoPosicionCentral.color.g, textoPosicionCentral.color.b, 0);

        ocultarPosicion = null;
    }


    //metodo antiguo
    public void ActualizarJugOnline()
    {
        // Shows the current Photon player count against the configured number of players needed to
        // start, with "/" in front of the target on desktop.
        textJugadoresOnline.text = PhotonNetwork.playerList.Length.ToString();
        textTotalJugadoresOnline.text = Config.kJugadoresParaComenzarPartida.ToString();
        if (Config.juegoSinVR)
        {
            textTotalJugadoresOnline.text = "/" + textTotalJugadoresOnline.text;
        }
    }
    public void ActualizarTiempoEspera()
    {
        // The int cast drops fractions before the split, so negative values below -1 print
        // "0'00\"" and values from -1 to 0 round to zero. For example, 150 gives 2.5 minutes,
        // which prints 2'30", and 30 prints 0'30". Seconds below 10 get a leading zero after the
        // apostrophe.
        float f = (int)GameManager.instance.tiempoEsperaOnline;
        if (f < 0)
        {
            textTiempoEsperaOnline.text = "0'00\"";
        }
        else
        {
            f = f / 60;
            int minutos = (int)f;
            f -= minutos;
            int segundos = (int)(f * 60);

            string a = (minutos == 0 ? "0" : minutos.ToString()) + (segundos < 10 ? "'0" : "'") + segundos + "\"";
            textTiempoEsperaOnline.text = a;
        }

    }


    public void ActualizarVuelta(int vuelta)
    {
        //evitamos ir por mal encaminados
        if (Config.numeroVueltas[Config.numeroActualDeCarrera - 1] >= 1 && vuelta > Config.numeroVueltas[Config.numeroActualDeCarrera - 1])
        {
            vuelta = Config.numeroVueltas[Config.numeroActualDeCarrera - 1];
        }
        textoVuelta.text = vuelta.ToString();
    }

    /// <summary>
    /// ninguno hides the icon. Desktop just swaps the sprite. VR also places and scales the icon
    /// based on the base type returned by Powerup.TipoBasePowerup, then uses the exact type to pick
    /// the sprite.
    /// </summary>
    public void ActualizarPowerup(Powerup.TipoPowerup tipo)
    {
        if (tipo == Powerup.TipoPowerup.ninguno)
        {
            imgPowerup.gameObject.SetActive(false);
        }
        else
        {
            imgPowerup.gameObject.SetActive(true);
            if (Config.juegoSinVR)
            {
                imgPowerup.sprite = imgsPowerups[(int)tipo];
            }
            else
            {
                //ponemos el padding del powerup
                Powerup.TipoPowerup tipoAColocar = Powerup.TipoBasePowerup(tipo);
                // Default layout for base types that have no case below.
                Vector3 posicion = new Vector3(39.26f, 3.4f, -0.7f);
                Vector3 escala = new Vector3(1.08f, 1.08f, 1.08f);
                switch (tipoAColocar)
                {
                    case Powerup.TipoPowerup.bazoka:
                        posicion = new Vector3(39f, 3.4f, -0.7f);
                        escala = new Vector3(1.39f, 1.39f, 1.39f);
                        break;
                    case Powerup.TipoPowerup.gallina:
                        posicion = new Vector3(39f, 3.4f, -0.7f);
                        escala = new Vector3(1.1f, 1.1f, 1.1f);
                        break;
                    case Powerup.TipoPowerup.hielo:
                        posicion = new Vector3(39f, 3.4f, -0.7f);
                        escala = new Vector3(1.05f, 1.05f, 1.05f);
                        break;
                    case Powerup.TipoPowerup.martillo:
                        posicion = new Vector3(38.2f, 4.1f, -0.7f);
                        escala = new Vector3(1.18f, 1.18f, 1.18f);
                        break;
                    case Powerup.TipoPowerup.platano:
                        // Banana combinations use a lower and larger layout than the plain banana.
                        if (tipo == Powerup.TipoPowerup.platanoEscudo || tipo == Powerup.TipoPowerup.platanoMartillo || tipo == Powerup.TipoPowerup.platanoHielo)
                        {
                            posicion = new Vector3(39f, 2.7f, -0.7f);
                            escala = new Vector3(1.33f, 1.33f, 1.33f);
                        }
                        else
                        {
                            posicion = new Vector3(40.25f, 3.64f, -0.7f);
                            escala = new Vector3(1.14f, 1.14f, 1.14f);
                        }
                        break;
                    case Powerup.TipoPowerup.pocionmini:
                        posicion = new Vector3(37.2f, 6.8f, -0.7f);
                        escala = new Vector3(1.15f, 1.15f, 1.15f);
                        break;
                    case Powerup.TipoPowerup.tocho:
                        posicion = new Vector3(39f, 3.4f, -0.7f);
                        escala = new Vector3(1.07f, 1.07f, 1.07f);
                        break;
                }

                imgPowerup.rectTransform.localPosition = posicion;
                imgPowerup.rectTransform.localScale = escala;
                // During the waiting race the lower indicators sit further down, so the icon is
                // lowered by 8.3.
                if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
                {
                    //bajamos la pos en 8.3 x estar bajos los indicadores
                    imgPowerup.rectTransform.localPosition = new Vector3(imgPowerup.rectTransform.localPosition.x, imgPowerup.rectTransform.localPosition.y - 8.3f, imgPowerup.rectTransform.localPosition.z);
                }
                imgPowerup.sprite = imgsPowerups[(int)tipo];
            }
        }
    }

    bool facilYaCompletada = false;
    bool dificilYaCompletada = false;
    /// <summary>
    /// Updates either the easy or the hard mission marker, depending on actualizarMisionFacil. The
    /// arcade build hides all four markers. The completed marker and its sound happen only the
    /// first time for each mission in this component's lifetime, so repeated completed calls do
    /// nothing. A fallada call shows the failed marker, and any other state hides both markers.
    /// </summary>
    public void ActualizarMisiones(bool actualizarMisionFacil, Progreso.PlayerProgreso.EstadoMisionEnCarrera valor, bool deInicio = false)
    {
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            imgMisionFacilC.gameObject.SetActive(false);
            imgMisionFacilF.gameObject.SetActive(false);
            imgMisionDificilC.gameObject.SetActive(false);
            imgMisionDificilF.gameObject.SetActive(false);
        }
        else
        {
            Image imMisionC = imgMisionFacilC;
            Image imMisionF = imgMisionFacilF;
            if (!actualizarMisionFacil)
            {
                imMisionC = imgMisionDificilC;
                imMisionF = imgMisionDificilF;
            }
            if (valor == Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada)
            {
                //si es la primera vez que se pone a verde... hacemos la animacion bonita
                if (actualizarMisionFacil && !facilYaCompletada)
                {
                    imMisionC.gameObject.SetActive(true);
                    imMisionF.gameObject.SetActive(false);
                    if (!deInicio)
                    {
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("MisionCompletada", 1, 0,true);
                    }

                    facilYaCompletada = true;
                }
                else if (!actualizarMisionFacil && !dificilYaCompletada)
                {
                    imMisionC.gameObject.SetActive(true);
                    imMisionF.gameObject.SetActive(false);
                    if (!deInicio)
                    {
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("MisionCompletada", 1, 0, true);
                    }

                    dificilYaCompletada = true;
                }
            }
            else
            {
                if (valor == Progreso.PlayerProgreso.EstadoMisionEnCarrera.fallada)
                {
                    imMisionC.gameObject.SetActive(false);
                    imMisionF.gameObject.SetActive(true);
                }
                else
                {
                    imMisionC.gameObject.SetActive(false);
                    imMisionF.gameObject.SetActive(false);
                }
            }
        }
    }

    public void ActualizarRebufo(float rebufoNormalizado)
    {
        // rebufoNormalizado is the fill fraction from 0 to 1. The colour moves from yellow at 0 to
        // green at 1, so 0.5 gives the colour halfway between them.
        barraRebufo.fillAmount = rebufoNormalizado;
        barraRebufo.color = Color.Lerp(Color.yellow, Color.green, rebufoNormalizado);
    }

    public void SacarGuardarCanvasNoVR(bool sacar) //true sacar, false guardar
    {
        if (sacar)
        {
            // These trigger names must exist in the Animator fetched in Start.
            m_Animator.SetTrigger("Salir");

        }
        else
        {
            m_Animator.SetTrigger("Guardar");
        }
    }

    public void IniciarAnimacionCuentaAtrasNoVR()
    {
        animacionCuentaAtras.gameObject.SetActive(true);
        animacionCuentaAtras.Play();
    }

    Coroutine esperaCor;
    /// <summary>
    /// An empty name is shown as "Player". The message replaces the warm-up text, and any earlier
    /// hide coroutine is stopped first, so only the latest message runs the full dameEspera(2) wait
    /// before the warm-up text comes back.
    /// </summary>
    public void MostrarJugadorNuevoJugadorQueSeVa(string nombreJugador, bool nuevo)   //si esta todo a false apagamos el texto
    {
        if(nombreJugador.Length < 1)
        {
            nombreJugador = "Player";
        }

        if (nuevo)
        {
            textJugadoreNuevo.text = nombreJugador + " joined!";
        }
        else
        {
            textJugadoreNuevo.text = nombreJugador + " leaved!";
        }
        textJugadoreNuevo.gameObject.SetActive(true);
        textoWarmUp.SetActive(false);
        if (esperaCor != null)  //si no paramos la corutina anterior sigue corriendo y apaga todo
        {
            StopCoroutine(esperaCor);
        }
        esperaCor = StartCoroutine(ApagarAlRato());
    }

    IEnumerator ApagarAlRato()
    {
        yield return WaitsForCorutines.dameEspera(2);
        textJugadoreNuevo.gameObject.SetActive(false);
        textoWarmUp.SetActive(true);
    }

    //metodo nuevo (el de arriba tiene que llamarse lo mismo porque se lo pasamos al GameManager
    public void ActualizarJugadoresOnline(int posicion,int idPhoton, string nombre, Sprite sprRango,Sprite mic, string rango, bool activado = true)
    {
        JugadoresOnline_nombre[posicion].text = nombre;
        JugadoresOnline_rango[posicion].text = rango;
        JugadoresOnline_rango[posicion].gameObject.SetActive(activado);
        JugadoresOnline_rango[posicion].transform.parent.GetChild(0).gameObject.SetActive(!activado);
        JugadoresOnline_rango[posicion].transform.parent.GetComponent<Image>().sprite = sprRango;
        idsPhotonPlayersOnline[posicion] = idPhoton;
        if (activado)
            JugadoresOnline_mic[posicion].sprite = mic;
    }

    /// <summary>
    /// Only replaces the mic sprite for the row. The mutear argument is not read.
    /// </summary>
    public void MutearDesmutearJugadorOnline(int posicion, Sprite mic, bool mutear)
    {
        JugadoresOnline_mic[posicion].sprite = mic;
    }

    /// <summary>
    /// Searches the eight slots for the first one that matches the Photon id. Ids with no slot,
    /// including the -1 value set in Awake, are ignored. A matching row gets its mic marker shown
    /// or hidden.
    /// </summary>
    public void PonerQuitarHablando(int idPhoton, bool hablando)
    {
        //necesitamos saber a quien la posicion de nuestro array esta en una posicion de  los datos de indicadores
        int posEnIndicadores = -1;
        for (int i = 0; i < 8; i++)
        {
            if (idsPhotonPlayersOnline[i] == idPhoton)
            {
                posEnIndicadores = i;
                break;
            }
        }
        if (posEnIndicadores == -1)
            return;

        JugadoresOnline_mic[posEnIndicadores].gameObject.SetActive(hablando);
    }


}
