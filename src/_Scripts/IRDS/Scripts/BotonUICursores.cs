/*
 * Button for cursor-driven menu navigation, with neighbour links in each direction. Focus changes
 * play the AnimacionBoton focus or unfocus animation, and the click methods invoke a BotonUI's
 * EnClick. Arrow buttons forward clicks to left or right BotonUI targets and tint their arrow
 * through DummyAnimacionBoton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BotonUICursores : MonoBehaviour
{
	public bool soySelector;

	public BotonUICursores siguienteBotonDerecha;

	public BotonUICursores siguienteBotonIzquierda;

	public BotonUICursores siguienteBotonArriba;

	public BotonUICursores siguienteBotonAbajo;

	public BotonUICursores botonFlechasUI;

	public GameObject bloqueoDificil;

	public GameObject bloqueoProfesional;

	public bool enFoco;

	[SerializeField]
	private BotonUI botonUIDerecha;

	[SerializeField]
	private BotonUI botonUIIzquierda;

	[HideInInspector]
	public AnimacionBoton m_animacion;

	public bool botonFlechas;

	public bool botonNoMoney;

	public bool noSoyFlecha;

	public bool soyBanderaDerecha;

	public bool soyBanderaIzquierda;

	private void Awake()
	{
		this.m_animacion = base.GetComponent<AnimacionBoton>();
		// When no right target is assigned, it defaults to this object's own BotonUI.
		if (this.botonUIDerecha == null)
		{
			this.botonUIDerecha = base.GetComponent<BotonUI>();
		}
	}

	public void Cambiarfoco(bool derecha = false, int forzarApagarFoco = 0)
	{
		if (this.m_animacion == null)
		{
			this.m_animacion = base.GetComponent<AnimacionBoton>();
		}
		// forzarApagarFoco 1 forces focus on, -1 forces it off, and any other value toggles it.
		if (forzarApagarFoco == 1)
		{
			this.enFoco = true;
		}
		else if (forzarApagarFoco == -1)
		{
			this.enFoco = false;
		}
		else
		{
			this.enFoco = !this.enFoco;
		}
		if (this.enFoco)
		{
			if (this.m_animacion != null)
			{
				this.m_animacion.AnimacionFocus(false, derecha);
			}
		}
		else if (this.m_animacion != null)
		{
			this.m_animacion.AnimacionUnfocus();
		}
	}

	public void CkickEnBoton()
	{
		// Arrow buttons click their right target; every other button, including arrows flagged
		// noSoyFlecha, clicks this object's own BotonUI.
		if (this.botonFlechas && !this.noSoyFlecha)
		{
			this.botonUIDerecha.EnClick.Invoke();
		}
		else
		{
			base.GetComponent<BotonUI>().EnClick.Invoke();
		}
	}

	public void ClickEnBotonDerecha()
	{
		this.botonUIDerecha.EnClick.Invoke();
		if (!this.noSoyFlecha)
		{
			// Requires a DummyAnimacionBoton on this object; true tints the right arrow and false
			// the left.
			base.GetComponent<DummyAnimacionBoton>().FlechaColor(true);
		}
	}

	public void ClickEnBotonIzquierda()
	{
		this.botonUIIzquierda.EnClick.Invoke();
		if (!this.noSoyFlecha)
		{
			base.GetComponent<DummyAnimacionBoton>().FlechaColor(false);
		}
	}
}
