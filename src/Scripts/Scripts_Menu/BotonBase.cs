/*
 * Shared base for menu buttons. It holds the focus, blocked and click-animation flags, the
 * accionBoton event and links to neighbouring buttons, while subclasses implement the focus,
 * pointer and action behavior. DameSiguienteBoton walks these links to pick the next button when
 * navigating.
 */
using UnityEngine;
using UnityEngine.Events;


public abstract class BotonBase : MonoBehaviour
{
	public bool enFocus;
	public bool bloqueado;
    /// <summary>
    /// Subclasses set this while a click animation runs, and their PunteroOut checks it so focus
    /// isn't dropped mid-click.
    /// </summary>
    public bool haciendoAnimacionClick;
	public UnityEvent accionBoton;

	public BotonBase botonArriba;
	public UnityEvent accionBotonArriba;
	public BotonBase botonAbajo;
	public UnityEvent accionBotonAbajo;
	public BotonBase botonDerecha;
	public UnityEvent accionBotonDerecha;
	public BotonBase botonIzquierda;
	public UnityEvent accionBotonIzquierda;

	public abstract void SetFocus(bool enFocus, bool deInicio = false);
	public abstract void EjecutarAccion();
	public abstract void PunteroEncima();
	public abstract void PunteroOut();

	//Si el boton de arriba no esta activo, sigue subiendo hasta que encuentre uno activo. idem para direccion abajo
	public BotonBase DameSiguienteBoton(ControladorMenuConBotones.Direcciones direccionSiguiente)
		{
			// Example: C's botonArriba is B, which is blocked, and B's botonArriba is A; asking C
			// for arriba recurses into B and returns A. Going down, a blocked or inactive
			// neighbour without a botonArriba link is returned as it is, and derecha and izquierda
			// never skip.
			switch(direccionSiguiente)
			{
			case ControladorMenuConBotones.Direcciones.arriba:
				if(!botonArriba)
				{
						return null;
				}
					if(botonArriba.bloqueado || botonArriba.gameObject.activeInHierarchy == false)
					{
						if(botonArriba.botonArriba)
						{
							return botonArriba.DameSiguienteBoton(ControladorMenuConBotones.Direcciones.arriba);
						}
						else
						{
							return null;
						}
					}
					
					return botonArriba;
			case ControladorMenuConBotones.Direcciones.abajo:
				if(!botonAbajo)
				{
						return null;
				}
					if(botonAbajo.bloqueado || botonAbajo.gameObject.activeInHierarchy == false)
					{
						if(botonAbajo.botonArriba)
						{
							return botonAbajo.DameSiguienteBoton(ControladorMenuConBotones.Direcciones.abajo);
						}
					}
					return botonAbajo;
			case ControladorMenuConBotones.Direcciones.derecha:
					return botonDerecha;
			case ControladorMenuConBotones.Direcciones.izquierda:
					return botonIzquierda;
			}
			return null;
		}


}
