/*
 * Gives UI buttons their focus, unfocus and click feedback, with the integer caso choosing which
 * of many visual variants a button uses. Awake finds named child objects for the variants that
 * need them, and AnimacionFocus records image scale, button scale and position on its first run so
 * AnimacionUnfocus can restore them. Focus and unfocus mostly swap between the Cheched and
 * Uncheched sprites and rescale elements. Several variants set sacarFlechas, which Update reads
 * each frame to run the pulsing in AnimacionFlechas. AnimacionClick shrinks the button along a
 * curve, and FlechaColor briefly lights one arrow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//******************* ESTE SCRIPT CONTROLA LOS EFECTOS GRAFICOS DE LOS BOTONES EN LA UI ****

public class DummyAnimacionBoton : AnimacionBoton
{
    /// <summary>
    /// Read only by variant 14 in Update, where the power-up mask entry at this button's BotonUI
    /// index decides how dibujosPwUps are drawn.
    /// </summary>
    public ManagerPantallaCarreraRapida pantallaCarreraRapida;
    /// <summary>
    /// Filled in Awake for variant 18 from a component on this same object; focus reports this
    /// button to it, and its desbloqueado flag decides whether the price is shown.
    /// </summary>
    public BotonTablaPeriodica miBotonTP;
    public bool soyBotonAtras;
    /// <summary>
    /// Price object shown while focused: variant 18 finds the child named Precio in Awake and shows
    /// it only while desbloqueado is false, while variant 19 expects it assigned.
    /// </summary>
    public GameObject precioGO;
    /// <summary>
    /// Main image whose sprite or visibility changes with focus; if unassigned, Awake and both
    /// focus methods fall back to the Image on this object.
    /// </summary>
    public Image m_Imagen;
    public Image m_Imagen2; //Es por si tengo un elemento de imagen mas en el boton
    [Header("checked / unchecked")]
    public Sprite Cheched, Uncheched;// sprite
    public TextMeshProUGUI textCircuito;
    /// <summary>
    /// Variant 8 calls Cambiarfoco(false) on it whenever this button gains focus.
    /// </summary>
    public BotonUICursores auxiliarAnimacion;
    public TextMeshProUGUI precio;
    /// <summary>
    /// Card variant 9 copies the visible price text here on focus and clears it on unfocus or after
    /// CompraCarta(true).
    /// </summary>
    public TextMeshProUGUI precioCSeleccionada;


    /// <summary>
    /// These three are captured on focus while they still equal the zero vector, so a zero value
    /// means not yet recorded; unfocus restores from them.
    /// </summary>
    Vector3 escala; //escala del componente imagen
    Vector3 escalaMia; //escala del boton
    Vector3 posicionMia; //posicion del boton
    GameObject flechasLados;
    Image flechasMejora;
    Image flechaDerecha;
    Image flechaIzquierda;
    /// <summary>
    /// Current arrow scale, arrow position or button scale, read each frame in AnimacionFlechas to
    /// decide when to reverse direction.
    /// </summary>
    float parametroFlechas;
    /// <summary>
    /// Signed per-frame step applied in AnimacionFlechas; it uses unscaled time when the game is
    /// paused.
    /// </summary>
    public float parametroFinal;
    /// <summary>
    /// Set by focus and cleared by unfocus for the pulsing variants; Update runs AnimacionFlechas
    /// only while it is true.
    /// </summary>
    bool sacarFlechas;

    /// <summary>
    /// Card variant 9 multiplies its recorded scale by escalaCartas and raises itself by posCartas
    /// on focus.
    /// </summary>
    public float escalaCartas = 1.25f;
    public float posCartas = 12.5f;

    /// <summary>
    /// Replaced in Start from the UIManager when the game is in the Menu state; AnimacionClick
    /// reads its current button and may block cursor changes.
    /// </summary>
    public ControladorUICursores controladorCursores;

    public JugadorEscogerCoche escogerCoche;

    //cosas para los extras
    GameObject bordeX;

    /// <summary>
    /// Power-up icons that variant 14 tints and rescales every frame from the on or off state of
    /// its mask entry.
    /// </summary>
    public Image[] dibujosPwUps;
    public Color colorPowerUpEncendido;
    public Color colorPowerUpApagado;

    /// <summary>
    /// Direction of the pulse: 1 grows or moves up and -1 shrinks or moves down, flipped at each
    /// variant's bounds in AnimacionFlechas.
    /// </summary>
    int direccionX=1;
    /// <summary>
    /// The button's x scale at Start; used as the uniform resting scale after a click and as the
    /// lower pulse bound for variants 15 and 16.
    /// </summary>
    public float miEscalaBase;
    /// <summary>
    /// Set when the click coroutine starts and cleared when it ends or on any unfocus.
    /// </summary>
    public bool heReproducidoSonido;

    //BOTONES DE CONFIGURACION
    public Sprite imagenMusicaConfig;
    /// <summary>
    /// Normal-size symbols restored on unfocus for config variant 17, with their BIG counterparts
    /// shown on focus.
    /// </summary>
    public Sprite imagenFXConfig;
    public Sprite imagenComentaristaConfig;
    public Sprite imagenSensibilidadConfig;
    public Sprite imagenMusicaConfigBIG;
    public Sprite imagenFXConfigBIG;
    public Sprite imagenComentaristaConfigBIG;
    public Sprite imagenSensibilidadConfigBIG;
    /// <summary>
    /// The first true flag in the order music, FX, commentator, sensitivity picks the symbol pair;
    /// with none set, the symbol sprite is left unchanged.
    /// </summary>
    public bool soyMusicaConfig;
    public bool soyFXConfig;
    public bool soyComentaristaConfig;
    public bool soySensibilidadConfig;
    /// <summary>
    /// Variant 17 finds these in Awake: the Fondo sibling, its Simbolo child (stored as m_Imagen2)
    /// and this button's Borde child.
    /// </summary>
    public Image fondoConfig;
    public Sprite fondoActivo;
    public Sprite fondoApagado;
    public GameObject bordeConfig;
    /// <summary>
    /// Guards card variant 9: a second focus would find the price panel already hidden and would
    /// overwrite estabaActivado with false.
    /// </summary>
    bool enFoco;

    //---------------------------

    public AnimationCurve curva;
    /// <summary>
    /// Progress from 0 to 1 of the click animation; it advances four units per second of game time,
    /// so the shrink lasts about 0.25 s, and it is reset to 0 when it finishes.
    /// </summary>
    float t;

    /// <summary>
    /// Current click-animation scale on each axis.
    /// </summary>
    public float transformX;
    public float transformY;
    public float transformZ;

    /// <summary>
    /// Scale taken at Start, used as the unshrunk end of the click animation.
    /// </summary>
    float localScaleX;
    float localScaleY;
    float localScaleZ;

    /// <summary>
    /// Cached 0.2 s wait reused by each arrow flash.
    /// </summary>
    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.2f);

    /// <summary>
    /// Looks up child objects by fixed names for the variants that need them, so each variant
    /// expects those named children to exist in its hierarchy.
    /// </summary>
    void Awake()
    {
        //--------------- ESTO ES PARA LA PANTALLA DE EXTRAS
        if (caso == 13)
        {
            bordeX = gameObject.transform.Find("Borde").gameObject;
            m_Imagen2 = GetComponent<Image>();
        }

        //--------------- ESTO ES PARA LOS BOTONES CON FLECHAS
        if (caso == 1 || caso == 8)
        {
            // Arrow variants 1 and 8 need the Flechas child with FlechaDerecha and FlechaIzquierda
            // images, which AnimacionFlechas pulses.
            flechasLados = gameObject.transform.Find("Flechas").gameObject;
            flechaDerecha = flechasLados.transform.Find("FlechaDerecha").GetComponent<Image>();
            flechaIzquierda = flechasLados.transform.Find("FlechaIzquierda").GetComponent<Image>();
        }

        //----------- ESTO ES PARA LA PANTALLA DE MEJORAS
        if (caso == 12)
        {
            // Variant 12 moves the whole Flechas image up and down, so it keeps both the Image and
            // its GameObject.
            flechasMejora = gameObject.transform.Find("Flechas").GetComponent<Image>();
            flechasLados = gameObject.transform.Find("Flechas").gameObject;
        }

        //--- ESTE ES EL BOTON DE COMPLETISTA
        if (caso == 11)
        {
            // For variant 11 the secondary image is this button's own Image.
            m_Imagen2 = GetComponent<Image>();

        }


        //------------CONFIGURACION
        if(caso==17)
        {
            // The background and its symbol hang under the parent, beside this button rather than
            // under it.
            fondoConfig = transform.parent.Find("Fondo").GetComponent<Image>();
            m_Imagen2 = fondoConfig.transform.Find("Simbolo").GetComponent<Image>();
            bordeConfig = gameObject.transform.Find("Borde").gameObject;

        }
        //------------TABLA PERIODICA
        if (caso == 18)
        {
            miBotonTP = GetComponent<BotonTablaPeriodica>();
            precioGO = gameObject.transform.Find("Precio").gameObject;
        }

        // Fallback used when no main image was assigned.
        if (m_Imagen == null)
        {
            m_Imagen = GetComponent<Image>();
        }
    }

    void Start()
    {
        // Records the resting scale before any animation changes it.
        miEscalaBase = transform.localScale.x;

        // The cursor controller and car selector come from the scene's UIManager only in the menu;
        // elsewhere the assigned values stay.
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.Menu)
        {
            UIManager uI = FindObjectOfType<UIManager>();
            controladorCursores = uI.GetComponent<ControladorUICursores>();
            escogerCoche = uI.selectorCoche;
        }

        localScaleX = transform.localScale.x;
        localScaleY = transform.localScale.y;
        localScaleZ = transform.localScale.z;

        // A card whose price is not shown at start also hides its secondary image.
        if (caso == 9)
        {
            if (m_Imagen2 && precio)
            {
                if (!precio.gameObject.activeInHierarchy)
                {
                    m_Imagen2.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Plays the back or the normal click sound, then shrinks the button from its Start scale
    /// toward 1/1.2 of it as shaped by curva, while blocking cursor changes if the current button
    /// is a selector. At 60 fps t rises about 0.067 per frame and reaches 1 after about 15 frames.
    /// </summary>
    public override IEnumerator AnimacionClick()
    {
        heReproducidoSonido = true;
        if (soyBotonAtras)
        {
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonAtras");
        }
        else
        {
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal");
        }
        while (t < 1f)
        {
            if (controladorCursores.botonAcual.soySelector)
            {
                controladorCursores.puedoCambiar = false;
            }
            t += Time.deltaTime*4;
            // Clamping makes the last frame evaluate the curve exactly at 1.
            if (t > 1f)
            {
                t=1f;
            }

            // Example: with a start scale of 1 and a curve value of 1, the result is 1/1.2 ≈
            // 0.833.
            transformX = Mathf.Lerp(localScaleX, localScaleX/1.2f, curva.Evaluate(t));
            transformY = Mathf.Lerp(localScaleY, localScaleY/1.2f, curva.Evaluate(t));
            transformZ = Mathf.Lerp(localScaleZ, localScaleZ/1.2f, curva.Evaluate(t));

            transform.localScale = new Vector3(transformX, transformY, transformZ);

            yield return null;
        }

        // True once the loop ends; resetting t lets the next click start from 0.
        if (t >= 1f)
        {
            if(caso==9)
            {
                // Card variant 9 returns to its enlarged focus size rather than to the base scale.
                transform.localScale = escalaMia * escalaCartas;
            } else
            {
                transform.localScale = Vector3.one * miEscalaBase;
            }
            t = 0f;
            heReproducidoSonido = false;
            yield return null;
        }
    }


    /// <summary>
    /// Variant 14 starts with its highlight image hidden; variant 18 binds flechasLados to its
    /// Circulo child each time the object is enabled.
    /// </summary>
    void OnEnable()
    {
        if (caso == 14)
        {

            m_Imagen.enabled = false;
        }

        if (caso == 18)
        {
            flechasLados = gameObject.transform.Find("Circulo").gameObject;
        }
    }

    //ESTA ES LA FUNCION QUE LLAMAMOS PARA COMENZAR LA ANIMACION DE FOCUS EN EL BOTON DE INICIAR JUEGO
    public override void AnimacionFocus(bool esRayo = false, bool esFlechaDerecha = false)
    {
        // The resting image scale, button scale and position are captured here before any focus
        // scaling, so unfocus can restore the true resting values.
        if (m_Imagen == null)
        {

            m_Imagen = GetComponent<Image>();
        }

        if (escala == Vector3.zero)
        {
            escala = m_Imagen.rectTransform.localScale;
        }

        if (escalaMia == Vector3.zero)
        {
            escalaMia = transform.localScale;
        }

        if (posicionMia == Vector3.zero)
        {
            posicionMia = transform.localPosition;
        }

        if (caso == 0)
        {
            m_Imagen.color = Color.white;
        }

        // Arrow variants turn on sacarFlechas so Update shows and pulses the arrows.
        if (caso == 1)
        {
            sacarFlechas = true;
            m_Imagen.sprite = Cheched;
        }
        if (caso == 2)
        {
            m_Imagen.sprite = Cheched;
            m_Imagen.rectTransform.localScale = escala * 1.05f;
        }
        if (caso == 3)
        {
            if (textCircuito)
            {
                textCircuito.color = Color.yellow;
            }

            // Variant 3 lights an arrow only when esRayo is set, choosing the right arrow
            // (m_Imagen) or the left (m_Imagen2) by esFlechaDerecha.
            if (esRayo)
            {
                if (esFlechaDerecha)
                {
                    m_Imagen.sprite = Cheched;
                }
                else
                {
                    m_Imagen2.sprite = Cheched;
                }
            }
        }
        if (caso == 4)
        {
            m_Imagen.sprite = Cheched;
            m_Imagen.rectTransform.localScale = escala * 1.05f;
        }
        if (caso == 5)
        {
            m_Imagen.sprite = Cheched;
            m_Imagen.rectTransform.localScale = escala * 1.05f;
        }
        if (caso == 6)
        {
            if (esFlechaDerecha)
            {
                m_Imagen.sprite = Cheched;
            }
            else
            {
                m_Imagen2.sprite = Cheched;
            }
        }
        if (caso == 7)
        {
            if (esFlechaDerecha)
            {
                m_Imagen.sprite = Cheched;
            }
            else
            {
                m_Imagen2.sprite = Cheched;
            }
        }

        if (caso == 8)
        {
            sacarFlechas = true;
            m_Imagen.sprite = Cheched;
            m_Imagen.rectTransform.localScale = escala * 1.2f;
            auxiliarAnimacion.Cambiarfoco(false);

        }

        //ESTO ES PARA CARTAS

        if (caso == 9)
        {
            if (enFoco)
            {
                return;
            }
              // Example: escalaMia 1 and escalaCartas 1.25 give scale 1.25, raised by 12.5 units;
              // the highlight image is matched to the same scale and world position.
              transform.localScale = escalaMia *escalaCartas;
            transform.localPosition = posicionMia + new Vector3(0f, posCartas, 0f);
            m_Imagen.transform.localScale = escalaMia * escalaCartas;
            m_Imagen.transform.position = transform.position;
            m_Imagen.enabled = true;
            // If the price is showing, its text moves into precioCSeleccionada, its own panel is
            // hidden, and estabaActivado records that it must show again on unfocus; priced cards
            // get the Uncheched highlight and the rest get Cheched.
            if (precio)
            {
                if (precio.gameObject.activeInHierarchy)
                {
                    precioCSeleccionada.text = precio.text;
                    precio.transform.parent.gameObject.SetActive(false);
                    estabaActivado = true;
                    m_Imagen.sprite = Uncheched;
                    if (m_Imagen2)
                    {
                        m_Imagen2.enabled = false;
                    }
                }
                else
                {
                    precioCSeleccionada.text = "";
                    estabaActivado = false;
                    m_Imagen.sprite = Cheched;
                }
            }
            else
            {
                precioCSeleccionada.text = "";
                estabaActivado = false;
                m_Imagen.sprite = Cheched;
            }
            enFoco = true;
        }

        //ESTO ES PARA KARTADRIVER

        if (caso == 10)
        {
            m_Imagen.sprite = Cheched;
            m_Imagen2.enabled = false;
        }

        //ESTE ES EL BOTON DE COMPLETISTAS

        if (caso == 11)
        {

            m_Imagen.enabled = true;
            m_Imagen2.sprite = Cheched;

        }

        //pantalla mejoras
        if (caso == 12)
        {
            sacarFlechas = true;
            m_Imagen.sprite = Cheched;
            m_Imagen.rectTransform.localScale = escala * 1.2f;
        }
        //EXTRAS
        if (caso == 13)
        {
            bordeX.SetActive(true);
            m_Imagen.enabled = true;
            m_Imagen2.sprite = Cheched;
        }

        //EXTRAS CARRERA RAPIDA
        if (caso == 14)
        {
            sacarFlechas = true;
            m_Imagen.enabled = true;
        }

        //BORDES TRANSPARENTES
        if (caso == 15 || caso == 16)
        {
            sacarFlechas = true;
            if (caso == 15)
            {
                m_Imagen.sprite = Cheched;
            }
        }

        //CONFIGURACION

        if (caso == 17)
        {
            m_Imagen.sprite = Cheched;
            // Focus enlarges the config background to 1.3 and swaps in its active sprite; unfocus
            // sets the scale back to 1.
            fondoConfig.transform.localScale = Vector3.one * 1.3f;
            fondoConfig.sprite = fondoActivo;
            if (soyMusicaConfig)
            {
                m_Imagen2.sprite = imagenMusicaConfigBIG;
            }
            else if (soyFXConfig)
            {
                m_Imagen2.sprite = imagenFXConfigBIG;
            }
            else if (soyComentaristaConfig)
            {
                m_Imagen2.sprite = imagenComentaristaConfigBIG;
            }
            else if (soySensibilidadConfig)
            {
                m_Imagen2.sprite = imagenSensibilidadConfigBIG;
            }
            bordeConfig.SetActive(true);
        }

        // Variant 18 tells its BotonTablaPeriodica it is the current button, shows the Circulo
        // ring bound in OnEnable, and shows the price only while desbloqueado is false.
        if (caso == 18)
        {
            miBotonTP.AvisarAManagerQueSoyElBotonActual();
            flechasLados.SetActive(true);
         if(!miBotonTP.desbloqueado)
            {
                precioGO.SetActive(true);
            }
            
        }


        if(caso==19)
        {
            precioGO.SetActive(true);
        }


    }

    //ESTA ES LA FUNCION QUE LLAMAMOS PARA DEJAR DE HACER FOCUS EN EL BOTON DE INICIAR JUEGO
    public override void AnimacionUnfocus()
    {
        // Variants 0 to 16 form one if/else-if chain, so only one of them runs; variants 17, 18
        // and 19 are separate checks after it. Unlike focus, this method never records scales and
        // relies on values captured earlier.
        if (m_Imagen == null)
        {

            m_Imagen = GetComponent<Image>();
        }

        if (caso == 0)
        {
            m_Imagen.color = Color.white;
        }
        else if (caso == 1)
        {
            // Variant 1 skips unfocus until a first focus has recorded escala; otherwise the image
            // would be set to zero scale.
            if (escala == Vector3.zero)
            {
                return;
            }
            sacarFlechas = false;
            m_Imagen.sprite = Uncheched;
            m_Imagen.rectTransform.localScale = escala;

        }
        else if (caso == 2)
        {
            m_Imagen.sprite = Uncheched;
            m_Imagen.rectTransform.localScale = escala;
        }
        else if (caso == 3)
        {
            if (textCircuito)
            {
                textCircuito.color = Color.white;
            }
            m_Imagen.sprite = Uncheched;
            m_Imagen2.sprite = Uncheched;
        }
        else if (caso == 4)
        {

            m_Imagen.sprite = Uncheched;
            m_Imagen.rectTransform.localScale = escala;
        }
        else if (caso == 5)
        {
            m_Imagen.sprite = Uncheched;
            m_Imagen.rectTransform.localScale = escala;
        }
        else if (caso == 6)
        {

            m_Imagen.sprite = Uncheched;
            m_Imagen2.sprite = Uncheched;
        }
        else if (caso == 7)
        {
            m_Imagen.sprite = Uncheched;
            m_Imagen2.sprite = Uncheched;
        }
        else if (caso == 8)
        {
            sacarFlechas = false;
            m_Imagen.sprite = Uncheched;
            m_Imagen.rectTransform.localScale = escala;
        }

        //CARTAS

        else if (caso == 9)
        {
            // Restores the recorded scale and position, then shows the price panel and secondary
            // image again only if estabaActivado says they were visible.
            transform.localScale = escalaMia;
            transform.localPosition = posicionMia;
            m_Imagen.enabled = false;
            if (precio)
            {
                precio.transform.parent.gameObject.SetActive(estabaActivado);
                if (m_Imagen2)
                {
                    m_Imagen2.enabled = estabaActivado;
                }
            }
            precioCSeleccionada.text = "";
            enFoco = false;
        }

        //KARTA DRIVER        
        else if (caso == 10)
        {
            m_Imagen.sprite = Uncheched;
        }


        //BOTON COMP
        else if (caso == 11)
        {
            m_Imagen.enabled = false;
            m_Imagen2.sprite = Uncheched;

        }
        //pantalla mejoras
        else if (caso == 12)
        {
            sacarFlechas = false;
            m_Imagen.sprite = Uncheched;
            m_Imagen.rectTransform.localScale = escala;
        }
        //EXTRAS
        else if (caso == 13)
        {
            bordeX.SetActive(false);
            m_Imagen.enabled = false;
            m_Imagen2.sprite = Uncheched;
        }
        //EXTRAS CARRERA RAPIDA
        else if (caso == 14)
        {
            sacarFlechas = false;
            m_Imagen.enabled = false;
            // Variants 14 and 15 reset to scale 1 rather than miEscalaBase, which ends any pulse.
            transform.localScale = Vector3.one;
        }

        //BORDES TRANSPARENTES
        else if (caso == 15)
        {
            sacarFlechas = false;
            m_Imagen.sprite = Uncheched;
            transform.localScale = Vector3.one;
        }

        else if (caso == 16)
        {
            sacarFlechas = false;
            // Variant 16 returns to its Start scale, the lower bound of its pulse.
            transform.localScale = Vector3.one * miEscalaBase;
        }
        //CONFIGURACION

        if (caso == 17)
        {
            fondoConfig.transform.localScale = Vector3.one * 1f;
            m_Imagen.sprite = Uncheched;
            fondoConfig.sprite = fondoApagado;
            if (soyMusicaConfig)
            {
                m_Imagen2.sprite = imagenMusicaConfig;
            }
            else if (soyFXConfig)
            {
                m_Imagen2.sprite = imagenFXConfig;
            }
            else if (soyComentaristaConfig)
            {
                m_Imagen2.sprite = imagenComentaristaConfig;
            }
            else if (soySensibilidadConfig)
            {
                m_Imagen2.sprite = imagenSensibilidadConfig;
            }
            bordeConfig.SetActive(false);
        }

        //TABLA
        if (caso == 18)
        {
            flechasLados.SetActive(false);
            transform.localScale = Vector3.one;
            if(!miBotonTP.desbloqueado)
            {
                precioGO.SetActive(false);
            }
            sacarFlechas = false;
        }

        //COMPRAR
        if (caso == 19)
        {
             precioGO.SetActive(false);
        }

        // Cleared for every variant.
        heReproducidoSonido = false;
    }

    /// <summary>
    /// Whether the card's price panel was visible before focus took it over; unfocus restores the
    /// panel from it.
    /// </summary>
    bool estabaActivado;
    /// <summary>
    /// Passing true clears the remembered state and the copied price, so unfocus leaves the price
    /// hidden; passing false makes unfocus show the price panel again.
    /// </summary>
    public void CompraCarta(bool estado)
    {
        if (estado)
        {
            estabaActivado = false;
            precioCSeleccionada.text = "";
        }
        else
        {
            estabaActivado = true;
        }
    }


    /// <summary>
    /// The running arrow flash, kept so a new flash can stop the previous one before its 0.2 s
    /// turn-off.
    /// </summary>
    Coroutine flechas;
    public override void FlechaColor(bool Derecha)
    {
        // Stopping the old flash first leaves only the newest arrow lit; the start is skipped on
        // an inactive object because Unity cannot run coroutines there.
        if (flechas != null)
        {
            StopCoroutine(flechas);
        }
        if (gameObject.activeInHierarchy)
        {
            flechas = StartCoroutine(EncenderApagarFlecha(Derecha));
        }
    }

    /// <summary>
    /// Lights the chosen arrow (right uses m_Imagen, left uses m_Imagen2), turns the other off if
    /// it was lit, waits 0.2 s, then turns the chosen one off again.
    /// </summary>
    IEnumerator EncenderApagarFlecha(bool Derecha)
    {
        if (Derecha)
        {
            m_Imagen.sprite = Cheched;
            if (m_Imagen2.sprite == Cheched)
            {
                m_Imagen2.sprite = Uncheched;
            }
        } else
        {
            m_Imagen2.sprite = Cheched;
            if (m_Imagen.sprite == Cheched)
            {
                m_Imagen.sprite = Uncheched;
            }

        }
        yield return espera;
        if (Derecha)
        {
            m_Imagen.sprite = Uncheched;
        }
        else
        {
            m_Imagen2.sprite = Uncheched;

        }
        flechas = null;
    }

    /// <summary>
    /// Each frame, variants 1, 8 and 12 show or hide their arrows and pulse them while sacarFlechas
    /// is set; variants 15, 16 and 18 only pulse; variant 14 refreshes its power-up icons and
    /// pulses while focused.
    /// </summary>
    private void Update()
    {
        if (caso==1||caso==8||caso==12)
        {
            if (sacarFlechas)
            {
                AnimacionFlechas();
                flechasLados.SetActive(true);
            }
            else
            {
                flechasLados.SetActive(false);
            }
        }

        if(caso==16||caso==15||caso==18)
        {
            if(sacarFlechas)
            {
                AnimacionFlechas();
            }
        }

        //CARRERA RAPIDA EXTRA
        if(caso==14)
        {
            // When the mask entry is on, the icons take the on colour at full size; when it is
            // off, they take the off colour at 0.7 scale.
            if (pantallaCarreraRapida.mascaraPowerUps[GetComponent<BotonUI>().indice].isOn)
            {
                for (int i = 0; i < dibujosPwUps.Length; i++)
                {
                    dibujosPwUps[i].color = colorPowerUpEncendido;
                    dibujosPwUps[i].transform.localScale = Vector3.one * 1f;
                }
            }
            else
            {
                for (int i = 0; i < dibujosPwUps.Length; i++)
                {
                    dibujosPwUps[i].color = colorPowerUpApagado;
                    dibujosPwUps[i].transform.localScale = Vector3.one * 0.7f;
                }
            }

            if (sacarFlechas)
            {
                AnimacionFlechas();
               
            }
        }
    }


    /// <summary>
    /// Bounces a value between two bounds: at or below the lower bound the direction becomes 1, at
    /// or above the upper bound it becomes -1, and in between it keeps its previous direction. Most
    /// variants step with unscaled time when timeScale is below 0.1, so the pulse keeps running
    /// while gameplay is paused.
    /// </summary>
    public void AnimacionFlechas()
    {
        if (caso == 1||caso==8)
        {
            // Example: a left-arrow y scale of 0.8 sets direction 1; at 60 fps each frame adds
            // about 0.017, so the scale reaches 1 after about 12 frames and then shrinks back.
            parametroFlechas = flechaIzquierda.rectTransform.localScale.y;
            if (parametroFlechas <= 0.8f)
            {
                direccionX = 1;
            }
            else if (parametroFlechas >= 1f)
            {
                direccionX = -1;
            }

            if (Time.timeScale < 0.1f)
            {
                parametroFinal = direccionX * Time.unscaledDeltaTime * 1f;
            }
            else
            {
                parametroFinal = direccionX * Time.deltaTime * 1f;
            }
            flechaIzquierda.rectTransform.localScale = new Vector3(flechaIzquierda.rectTransform.localScale.x + parametroFinal, flechaIzquierda.rectTransform.localScale.y + parametroFinal, flechaIzquierda.rectTransform.localScale.z + parametroFinal);
            // The right arrow's x scale moves opposite to the left arrow's, while its y and z
            // follow the same step.
            flechaDerecha.rectTransform.localScale = new Vector3(flechaDerecha.rectTransform.localScale.x - parametroFinal, flechaDerecha.rectTransform.localScale.y + parametroFinal, flechaDerecha.rectTransform.localScale.z + parametroFinal);
        }
        else if (caso == 12)
        {
            // Variant 12 moves the arrows between local y 34 and 51.8 at 120 units per second of
            // game time only, so it stops when timeScale is 0.
            parametroFlechas = flechasMejora.rectTransform.localPosition.y;
            if (parametroFlechas <= 34f)
            {
                direccionX = 1;
            }

            else if (parametroFlechas >= 51.8)
            {
                direccionX = -1;
            }
            flechasMejora.rectTransform.localPosition = new Vector3(flechasMejora.rectTransform.localPosition.x, direccionX * Time.deltaTime * 120 + flechasMejora.rectTransform.localPosition.y, flechasMejora.rectTransform.localPosition.z);
        }
        else if (caso == 14)
        {
            // Variant 14 pulses the whole button uniformly between scale 1 and 1.2.
            parametroFlechas = transform.localScale.x;
            if (parametroFlechas <= 1f)
            {
                direccionX = 1;
            }
            else if (parametroFlechas >= 1.2f)
            {
                direccionX = -1;
            }
            if (Time.timeScale < 0.1f)
            {
                parametroFinal = direccionX * Time.unscaledDeltaTime * 1f;
            }
            else
            {
                parametroFinal = direccionX * Time.deltaTime * 1f;
            }

            transform.localScale += Vector3.one * parametroFinal;
        }
        else if (caso == 16 || caso == 15)
        {           
            // Variants 15 and 16 pulse between miEscalaBase and 1.2 times it; for example, a base
            // of 0.9 gives bounds of 0.9 and 1.08.
            parametroFlechas = transform.localScale.x;
            if (parametroFlechas <= miEscalaBase)
            {
                direccionX = 1;
            }
            else if (parametroFlechas >= miEscalaBase*1.2f)
            {
                direccionX = -1;
            }
            if (Time.timeScale < 0.1f)
            {
                parametroFinal = direccionX * Time.unscaledDeltaTime * 1f;
            }
            else
            {
                parametroFinal = direccionX * Time.deltaTime * 1f;
            }

            transform.localScale += Vector3.one * parametroFinal;
        } else if(caso==18)
        {
            // Variant 18 pulses uniformly between scale 1 and 1.2, matching the scale of 1 that
            // its unfocus restores.
            parametroFlechas = transform.localScale.x;
            if (parametroFlechas <= 1f)
            {
                direccionX = 1;
            }
            else if (parametroFlechas >= 1.2f)
            {
                direccionX = -1;
            }
            if (Time.timeScale < 0.1f)
            {
                parametroFinal = direccionX * Time.unscaledDeltaTime * 1f;
            }
            else
            {
                parametroFinal = direccionX * Time.deltaTime * 1f;
            }

            transform.localScale += Vector3.one * parametroFinal;
        }
    }

    /// <summary>
    /// Plays the button-change sound only when the sound manager instance exists.
    /// </summary>
    public void ReproducirSonidoCambioBoton()
    {
        if (ManagerSonidos.instance)
        {
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
        }
    }
}
