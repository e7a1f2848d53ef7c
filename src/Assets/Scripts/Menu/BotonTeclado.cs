/*
 * On-screen keyboard key used by both a regular and an arcade keyboard panel. Focus swaps the
 * background sprite and starts a looping pulse coroutine; losing focus stops it and resets the
 * scale. A press runs a shrink animation. Then non-character keys invoke accionBoton, and
 * character keys send their character to whichever controller menuArcade selects. Character keys
 * subscribe in Awake to that controller's caps event, which rewrites both the stored character and
 * the label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class BotonTeclado : BotonBase
{
    [SerializeField]
    private AnimationCurve acEnFocus;

    [SerializeField]
    private ControladorPanelTeclado m_Controlador;
    [SerializeField]
    private ControladorPanelTecladoArcade m_ControladorArcade;
    private Image fondo;
    [SerializeField]
    private Sprite spriteEnFocus;
    /// <summary>
    /// Captured from the Image in Awake, so the sprite assigned in the scene serves as the
    /// unfocused look.
    /// </summary>
    private Sprite spriteSinFocus;

    [SerializeField]
    private bool teclaNoCaracter;

    [SerializeField]
    private bool teclaOk;

    private TextMeshProUGUI m_texto;

    private string m_Char;

    private bool mouseOver;

    public bool menuArcade;

    private Coroutine corEnFocus;

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        this.enFocus = enFocus;

        if (!enFocus)
        {
            fondo.sprite = spriteSinFocus;
            if (corEnFocus != null)
            {
                StopCoroutine(corEnFocus);
                // Stopping the pulse mid-cycle would leave the key enlarged, so the scale is reset
                // to 1.
                transform.localScale = Vector3.one;
            }
        }
        else
        {
            fondo.sprite = spriteEnFocus;
            corEnFocus = StartCoroutine(AnimacionEnFocus());

            if (!deInicio)
            {
                ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1);
            }
        }
    }

    public override void EjecutarAccion()
    {
        if (!haciendoAnimacionClick)
        {
            haciendoAnimacionClick = true;
            StartCoroutine(AnimacionClick());

            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1f);
        }
    }

    public override void PunteroEncima()
    {
        mouseOver = true;
        if (!enFocus)
        {
            SetFocus(true);
        }
    }

    public override void PunteroOut()
    {
        mouseOver = false;
        if (enFocus && !haciendoAnimacionClick)
        {
            SetFocus(false);
        }
    }

    private void Awake()
    {
        fondo = GetComponent<Image>();
        spriteSinFocus = fondo.sprite;

        if (!teclaNoCaracter)
        {
            m_texto = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            // The first child's label text is the character this key types. menuArcade must
            // already be set when Awake runs, because it picks which controller to subscribe to.
            m_Char = m_texto.text;

            if(!menuArcade)
            {
                m_Controlador.eventoCambioMayusculas.AddListener(CambiarMayusculas);
            }
            else
            {
                m_ControladorArcade.eventoCambioMayusculas.AddListener(CambiarMayusculas);
            }
        }
    }

    #region Puntero

    private void OnMouseOver()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            PunteroEncima();
        }
    }

    private void OnMouseExit()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            PunteroOut();
        }
    }

    private void OnMouseDown()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            EjecutarAccion();
        }
    }

    #endregion

    private IEnumerator AnimacionEnFocus()
    {
        float t = 0;

        while (true)
        {
            // t grows two units per second and wraps to 0 after passing 1, so each pulse toward
            // 1.05 scale lasts about half a second. The loop only ends when SetFocus stops it.
            if (t > 1)
            {
                t = 0;
            }

            // The pulse yields to the press animation so the two do not fight over the scale.
            if(!haciendoAnimacionClick)
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.05f, acEnFocus.Evaluate(t));
            t += Time.deltaTime * 2;
            yield return null;
        }
    }

    private IEnumerator AnimacionClick()
    {
        float t = 0;

        Vector3 s = Vector3.one;

        // Starts from the current, possibly pulsed, scale and shrinks to 85% of it using the focus
        // curve.
        Vector3 escalaInicial = transform.localScale;

        while (t < 1)
        {
            t += Time.deltaTime * 5;
            if (t > 1) t = 1;
            s = Vector3.Lerp(escalaInicial, escalaInicial* 0.85f, acEnFocus.Evaluate(t));
            transform.localScale = s;
            yield return null;
        }

        haciendoAnimacionClick = false;

        // The OK key always drops focus after a press. Other keys drop it only when the pointer
        // has left and input is not keyboard.
        if ((mouseOver == false && Config.inputMenu != Config.InputEnMenu.Teclas) || teclaOk)
        {
            SetFocus(false);
        }

        if (teclaNoCaracter)
        {
            accionBoton.Invoke();
        }
        else
        {
            if (!menuArcade)
            {
                m_Controlador.AccionBotonTeclaEscribe(m_Char);
            }
            else
            {
                m_ControladorArcade.AccionBotonTeclaEscribe(m_Char);
            }
        }      
        haciendoAnimacionClick = false;
    }

    private void CambiarMayusculas(bool mayusculas)
    {
        if (mayusculas)
        {
            m_Char = m_Char.ToUpper();
        }
        else
        {
            m_Char = m_Char.ToLower();
        }

        m_texto.text = m_Char;
    }
}
