/*
 * Menu button that shows focus by swapping between two sprites. A click slides the sprite along
 * direccionMoviemiento, then drops focus and fires accionBoton. Its mouse callbacks only act when
 * the menu is in pointer input mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotonCambioSpriteAnimacionMovimiento : BotonBase
{
    [SerializeField] private Image m_Sprite;
    [SerializeField] private Sprite spriteSinFocus;
    [SerializeField] private Sprite spriteConFocus;
    [SerializeField] private Vector3 direccionMoviemiento;
    [SerializeField] private AnimationCurve acClick;

    public override void SetFocus(bool enFocus, bool deInicio = false)
	{
		this.enFocus = enFocus;
		if (enFocus == false)
		{
			
				m_Sprite.sprite = spriteSinFocus;
				
		}
		else
		{
				m_Sprite.sprite = spriteConFocus;
			
			// Passing deInicio as true sets focus without the sound.
			if (!deInicio)
			{
				ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1, 0);
			}
		}
	}

	//Funcion para cuando el raton entra en contacto con el boton
	private void OnMouseOver()
	{
		if((int)Config.inputMenu == (int)Config.InputEnMenu.Puntero)
		{
		PunteroEncima();
		}
	}

	private void OnMouseExit()
	{
		if((int)Config.inputMenu == (int)Config.InputEnMenu.Puntero)
		{
		PunteroOut();
		}
	}

	private void OnMouseDown()
	{
		if((int)Config.inputMenu == (int)Config.InputEnMenu.Puntero)
		{
		EjecutarAccion();
		}
	}


   

    private IEnumerator AnimacionClick()
    {
        float t = 0;
        Vector3 posInicial = m_Sprite.rectTransform.localPosition;
        // The target is the current position plus the offset. acClick sets how far along that path
        // the sprite sits each frame, so the final position follows the curve's value at t = 1.
        Vector3 posFinal = m_Sprite.rectTransform.localPosition + direccionMoviemiento;
        while (t < 1f)
        {
            // t reaches 1 after about 0.2 seconds at any frame rate, e.g. about 12 frames at 60
            // fps.
            t += Time.deltaTime * 5;
            if (t > 1)
            {
                t = 1;
            }
            m_Sprite.rectTransform.localPosition = Vector3.Lerp(posInicial, posFinal, acClick.Evaluate(t));
            yield return null;

        }
        haciendoAnimacionClick = false;
        // Focus is cleared before the action, so the button shows its unfocused sprite by the time
        // accionBoton runs.
        if (enFocus)
        {
            SetFocus(false);
        }
        accionBoton.Invoke();
    }

	public override void EjecutarAccion()
	{
		
			if (haciendoAnimacionClick == false)
			{
				ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1, 0);
				// Set before the coroutine starts, so a repeated click during the slide is ignored
				// and PunteroOut keeps focus until the slide ends.
				haciendoAnimacionClick = true;
				StartCoroutine(AnimacionClick());

			}
	}

	public override void PunteroEncima()
	{
			if (enFocus == false)
			{
				SetFocus(true);
			}
	}

	public override void PunteroOut()
	{
			if (enFocus == true && !haciendoAnimacionClick)
			{
				SetFocus(false);
			}

	}

}
