/*
 * Drives one tab of a lower tab bar. When the tab gains focus, it moves a shared marker onto
 * itself and recolors it. It also tells the ControladorInfoScroll on its grandparent which tab is
 * active and starts an endless pulse on the focus icon. Each tab holds an array of tabs that it
 * resets to the unfocused color before coloring itself. A click shrinks the icon and any optional
 * extra transforms, then fires accionBoton. Mouse callbacks only act in pointer input mode, and
 * disabling the tab or moving the cursor off it drops focus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotonBarraInferor : BotonBase {

	[SerializeField] private GameObject conFocus;
	[SerializeField] private Transform marcador;
	[SerializeField] private Image pestana;
	[SerializeField] private Image barra;
	[SerializeField] private Transform extraParaEscalarConClick, extra2ParaEscalarConClick;
	[SerializeField] private AnimationCurve acClick;
	[SerializeField] private AnimationCurve curvaAnimacionIcono;
	[SerializeField] private Color colorFocus;
	public ControladorInfoScroll cInfoScroll;
	[SerializeField] public int num;
	[SerializeField] private Color colorSinFocus;
	/// <summary>
	/// Every tab in this array is reset by ActivarPestana before this tab's own colors are applied.
	/// </summary>
	[SerializeField] private BotonBarraInferor[] botones;
	Color colorlinea;
	bool mouseOver;
	/// <summary>
	/// Guards SetFocus so repeated focus or unfocus calls don't restart the pulse or recolor the
	/// marker; resetearColorPestana also clears it.
	/// </summary>
	bool estoyEnFoco;
	Coroutine focusICono;
	/// <summary>
	/// On iOS, each finished click animation toggles this, so accionBoton only runs on every second
	/// click.
	/// </summary>
	bool botonIOS=false;

	void OnEnable()
	{
		// Looked up two levels up on each enable; ActivarPestana returns early if it is missing,
		// but SetFocus writes to it directly.
		cInfoScroll = this.transform.parent.parent.GetComponent<ControladorInfoScroll>();
	}
	void Start ()
	{

		haciendoAnimacionClick = false;
	}


	public override void SetFocus(bool enFocus, bool deInicio = false)
	{
		if(focusICono!=null)
		{
			StopCoroutine(focusICono);
		}
		if (enFocus == true)
		{
			if (estoyEnFoco == false)
			{
				// Runs before the pulse starts because ActivarPestana stops focusICono and clears
				// estoyEnFoco through the listed tabs; the white marker color it sets is
				// overwritten just below.
				ActivarPestana();
				if (focusICono != null)
				{
					StopCoroutine(focusICono);
				}
				focusICono = StartCoroutine(PalpitoIcono(conFocus.transform));

				// Marks the controller as focused on a tab; unfocusing clears it again.
				cInfoScroll.estoyEnPestana = true;
				ColorUtility.TryParseHtmlString("#FFF100", out colorlinea);
				marcador.GetComponent<Image>().color = colorlinea;
				marcador.GetChild(0).GetComponent<Image>().color = colorlinea;
				marcador.GetChild(1).GetComponent<Image>().color = colorlinea;


				estoyEnFoco = true;
			}
		}
		else
		{
			if (estoyEnFoco == true)
			{
				if (focusICono != null)
				{
					StopCoroutine(focusICono);
				}
				ColorUtility.TryParseHtmlString("#FFFFFF", out colorlinea);
				marcador.GetComponent<Image>().color = colorlinea;
				cInfoScroll.estoyEnPestana = false;
				marcador.GetChild(0).GetComponent<Image>().color = colorlinea;
				marcador.GetChild(1).GetComponent<Image>().color = colorlinea;
				estoyEnFoco = false;
			}
		}

	}

	public void ActivarPestana()
	{
		if (!cInfoScroll)
		{
			return;
		}
		for (int i = 0; i < botones.Length; i++)
		{
			botones[i].resetearColorPestana();
		}
		if (marcador.position != this.transform.position)
		{
			marcador.position = this.transform.position;
		}
		cInfoScroll.marcarPestanaActiva(num);
		cInfoScroll.CerrarImagen(-1);
		pestana.color = colorFocus;
		barra.color = colorFocus;
		if (Config.plataforma == GameManager.PlataformaJuego.Ios)
		{
			cInfoScroll.imagenSegundoHijo.color = colorFocus;
		}

		if (focusICono != null)
		{
			StopCoroutine(focusICono);
		}

		ColorUtility.TryParseHtmlString("#FFFFFF", out colorlinea);
		marcador.GetComponent<Image>().color = colorlinea;
		marcador.GetChild(0).GetComponent<Image>().color = colorlinea;
		marcador.GetChild(1).GetComponent<Image>().color = colorlinea;
	}

	public void resetearColorPestana()
	{
		pestana.color = colorSinFocus;
		barra.color = colorSinFocus;
		estoyEnFoco = false;
		if (focusICono != null)
		{
			StopCoroutine(focusICono);
		}
	}

	/// <summary>
	/// Runs until stopped. t rises by 2 per second and wraps past 1, so each pulse between full and
	/// 95% scale lasts about half a second, shaped by curvaAnimacionIcono.
	/// </summary>
	private IEnumerator PalpitoIcono(Transform tIcono)
	{
		float t = 0;
		while (true)
		{
			if (t > 1)
			{
				t = 0;
			}

			tIcono.localScale = Vector3.Lerp(Vector3.one, Vector3.one * .95f, curvaAnimacionIcono.Evaluate(t));
			t += Time.deltaTime * 2;
			yield return null;
		}
	}
	private IEnumerator AnimacionClick()
	{
		// If a click animation is already running, a second start just yields once and ends.
		if (haciendoAnimacionClick == true)
		{
			yield return null;
		}
		else
		{
			haciendoAnimacionClick = true;
			float t = 0;
			Vector3 escala = Vector3.one;
			Vector3 escalaInicial = conFocus.transform.localScale;
			Vector3 escalaFinal = escalaInicial * .85f;
			Vector3 escalaInicial2 = Vector3.zero;
			Vector3 escalaFinal2 = Vector3.zero;
			if (extraParaEscalarConClick != null)
			{
				escalaInicial2 = extraParaEscalarConClick.transform.localScale;
				escalaFinal2 = escalaInicial * .85f;
			}
			Vector3 escalaInicial3 = Vector3.zero;
			Vector3 escalaFinal3 = Vector3.zero;
			if (extra2ParaEscalarConClick != null)
			{
				escalaInicial3 = extra2ParaEscalarConClick.transform.localScale;
				escalaFinal3 = escalaInicial * .85f;
			}
			while (t < 1f)
			{
				// At 60 fps t grows by about 0.083 per frame, so the shrink ends in roughly 12
				// frames (0.2 s); clamping to 1 makes the last frame land on the curve's end
				// value.
				t += Time.deltaTime * 5;
				if (t > 1)
				{
					t = 1;
				}
				escala = Vector3.Lerp(escalaInicial, escalaFinal, acClick.Evaluate(t));
				conFocus.transform.localScale = escala;
				if (extraParaEscalarConClick != null)
				{
					extraParaEscalarConClick.localScale = Vector3.Lerp(escalaInicial2, escalaFinal2, acClick.Evaluate(t));
				}
				if (extra2ParaEscalarConClick != null)
				{
					extra2ParaEscalarConClick.localScale = Vector3.Lerp(escalaInicial3, escalaFinal3, acClick.Evaluate(t));
				}



				yield return null;
			}
			haciendoAnimacionClick = false;
			// With keyboard or pad input the tab keeps focus after a click; with a pointer it
			// keeps focus only while the cursor is still over it.
			if (Config.inputMenu == Config.InputEnMenu.Puntero && !mouseOver)
			{
				SetFocus(false);
			}

			// On iOS the first completed click stops here with botonIOS set; the next click clears
			// the flag and reaches accionBoton, so the action needs two taps.
			if (Config.plataforma == GameManager.PlataformaJuego.Ios)
			{
				if (!botonIOS)
				{
					botonIOS = true;
					yield break;
				}
				else
				{
					botonIOS = false;
				}
			}
			accionBoton.Invoke();
		}
	}



	private void OnMouseOver()
	{
		if(Config.inputMenu == Config.InputEnMenu.Puntero)
		{
			PunteroEncima();
		}
	}

	private void OnMouseExit()
	{
		if(Config.inputMenu == Config.InputEnMenu.Puntero)
		{
			PunteroOut();
		}
		// Runs in every input mode, so the cursor leaving always drops the focus look even when
		// PunteroOut is skipped.
		SetFocus(false);
	}

	private void OnMouseDown()
	{
		if(Config.inputMenu == Config.InputEnMenu.Puntero)
		{
			EjecutarAccion();
		}
	}




	private void OnDisable()
	{
		// Restores the marker color and clears estoyEnPestana so a hidden tab doesn't leave the
		// controller marked as focused.
		SetFocus(false);
	}

	public override void EjecutarAccion()
	{
		// Unity can't start a coroutine on an inactive object, so an inactive tab ignores the
		// action.
		if (haciendoAnimacionClick == false && this.gameObject.activeInHierarchy)
		{
			StartCoroutine(AnimacionClick());
		}
	}
	public override void PunteroEncima()
	{
		mouseOver = true;
		// A blocked tab never takes focus from the pointer.
		if ((enFocus == false) && (bloqueado == false))
		{
			SetFocus(true);
		}
	}

	public override void PunteroOut()
	{
		mouseOver = false;
		if (enFocus == true && !haciendoAnimacionClick && bloqueado == false)
		{
			SetFocus(false);
		}

	}
}
