/*
 * Represents one power-up cell in a periodic-table style achievements panel. Inicializar must run
 * first. It finds the owning ControladorPanelAchivements three parents up, caches child objects by
 * name, and clones the focus border as a tinted border for recently obtained power-ups.
 * SetEstadoBoton toggles the images and price for the purchase state. SetFocus pushes the focused
 * power-up's name, description and fusion sum to the controller. A pointer click fires only after
 * a press and release that was not part of a swipe; the press animation scales the whole button,
 * then invokes accionBoton.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BotonPowerUpTablaPeriodica : BotonBase
{
    private GameObject bordeEnFocus;
    private GameObject bordeRecienConseguido;
    private GameObject precio;

    [SerializeField]
    public ParticleSystem particulasComprar;
    private ParticleSystem particulasUsado;
    private GameObject imagenUsado;
    private GameObject imagenNoUsado;
    private GameObject imagenNoComprado;

    private ControladorPanelAchivements m_Controlador;

    [SerializeField]
    private AnimationCurve acClick;

    public EstadosBotonPwUp estadoActualBoton;

    private bool mouseOver;
    private bool recienConseguido;

    [HideInInspector]
    public Sprite m_Sprite;

    public Sprite spriteFusion1;
    public Sprite spriteFusion2;

    public bool soySimple;

    public Powerup.TipoPowerup m_TipoPwUp;
    private bool estoySeleccionado;

    public void Inicializar()
    {
        // This relies on a fixed hierarchy: the controller sits exactly three parents above this
        // button.
        m_Controlador = transform.parent.parent.parent.GetComponent<ControladorPanelAchivements>();

        bordeEnFocus = transform.Find("EnFocus").gameObject;
        // The copy is moved to first sibling so it draws behind the other children. It is tinted
        // light blue to set it apart from the focus border.
        bordeRecienConseguido = Instantiate(bordeEnFocus, transform);
        bordeRecienConseguido.transform.SetAsFirstSibling();
        bordeRecienConseguido.GetComponent<Image>().color = new Color(.45f, .75f, 1f);

        precio = transform.Find("Precio").gameObject;

        imagenUsado = transform.Find("ImagenUsado").gameObject;
        imagenNoUsado = transform.Find("ImagenNoUsado").gameObject;
        imagenNoComprado = transform.Find("ImagenNoComprado").gameObject;

        particulasComprar = transform.Find("ParticulasComprar").GetComponent<ParticleSystem>();
        particulasUsado = transform.Find("ParticulasUsado").GetComponent<ParticleSystem>();

        // The used image's sprite is exposed through m_Sprite.
        m_Sprite = imagenUsado.GetComponent<Image>().sprite;
    }

    public void SetEstadoBoton(EstadosBotonPwUp nuevoEstado)
    {
        estadoActualBoton = nuevoEstado;

        switch (nuevoEstado)
        {
            // NoComprado and NoUsado show the same image set; only the price visibility below
            // differs between them.
            case (EstadosBotonPwUp.NoComprado):
                {
                    imagenUsado.SetActive(false);
                    imagenNoComprado.SetActive(false);
                    imagenNoUsado.SetActive(true);
                }
                break;
            case (EstadosBotonPwUp.NoUsado):
                {
                    imagenUsado.SetActive(false);
                    imagenNoComprado.SetActive(false);
                    imagenNoUsado.SetActive(true);
                }
                break;
            case (EstadosBotonPwUp.Usado):
                {
                    imagenUsado.SetActive(true);
                    imagenNoComprado.SetActive(false);
                    imagenNoUsado.SetActive(false);
                }
                break;
        }

        // The price shows only for an unbought power-up that has focus, and only when at least one
        // fusion is unlocked; with an empty fusionesDesbloqueadas list it stays hidden.
        precio.SetActive(estadoActualBoton == EstadosBotonPwUp.NoComprado && enFocus && Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Count > 0);
    }

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        this.enFocus = enFocus;

        precio.SetActive(estadoActualBoton == EstadosBotonPwUp.NoComprado && enFocus && Progreso.PlayerProgreso.instance.fusionesDesbloqueadas.Count > 0);
        bordeEnFocus.SetActive(enFocus);

        if (enFocus)
        {
            m_Controlador.ActualizarNombreYDescripcionDelPowerupActual(m_TipoPwUp);
            m_Controlador.MostrarSumaDeEstaFusion(m_TipoPwUp, this);
            m_Controlador.btnActual = this;

            if (!deInicio)
            {
                ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1);
            }
        }
        else
        {
            // Details are cleared only when this button is still btnActual. This keeps a newer
            // button's details from being wiped if its focus arrives before this one loses it.
            if (m_Controlador.btnActual == this)
            {
                m_Controlador.ActualizarNombreYDescripcionDelPowerupActual(Powerup.TipoPowerup.ninguno);
                m_Controlador.MostrarSumaDeEstaFusion(Powerup.TipoPowerup.ninguno, null);
                m_Controlador.btnActual = null;
            }
        }
    }

    /// <summary>
    /// Plays the purchase particles and the unlock sound, switches to Usado, and shows the recently
    /// obtained border.
    /// </summary>
    public void CelebracionUsado()
    {
        particulasComprar.Play();
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoAchievementUnlocked", 1f, 0, true);

        SetEstadoBoton(EstadosBotonPwUp.Usado);
        MarcarPowerUpsRecienConsegidos();
    }

    public void MarcarPowerUpsRecienConsegidos()
    {
        bordeRecienConseguido.SetActive(true);
        recienConseguido = true;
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
        // Leaving the cell cancels a pending click, so releasing elsewhere does nothing.
        estoySeleccionado = false;

        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            PunteroOut();
        }
    }

    private void OnMouseDown()
    {
        estoySeleccionado = true;
    }

    private void OnMouseDrag()
    {
        // A drag that turns into a swipe cancels the pending click, so the panel can scroll
        // without triggering the cell.
        if (Progreso.PlayerProgreso.instance.enSwipe)
        {
            estoySeleccionado = false;
        }
    }

    private void OnMouseUp()
    {
        // The action runs on release, not on press, and only if no exit or swipe has cleared the
        // flag since OnMouseDown.
        if (estoySeleccionado)
        {
            if (Config.inputMenu == Config.InputEnMenu.Puntero)
            {
                EjecutarAccion();
            }
        }
    }

    #endregion Puntero

    private IEnumerator AnimacionClick()
    {
        float t = 0;

        Vector3 s = Vector3.one;

        while (t < 1)
        {
            t += Time.deltaTime * 5;
            if (t > 1) t = 1;
            // Scales the whole button from 1 toward 0.85 over about 0.2 seconds. It always starts
            // from Vector3.one, not from the current scale.
            s = Vector3.Lerp(Vector3.one, Vector3.one * 0.85f, acClick.Evaluate(t));
            transform.localScale = s;
            yield return null;
        }

        haciendoAnimacionClick = false;

        // Focus held during the press is released once it ends if the pointer has left.
        if (enFocus && mouseOver == false && Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            SetFocus(false);
        }

        accionBoton.Invoke();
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
        // Hover is ignored during a swipe, so cells passing under the pointer do not grab focus or
        // rewrite the panel text.
        if (Progreso.PlayerProgreso.instance.enSwipe)
        {
            return;
        }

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

    public enum EstadosBotonPwUp
    {
        NoComprado,
        NoUsado,
        Usado
    }
}
