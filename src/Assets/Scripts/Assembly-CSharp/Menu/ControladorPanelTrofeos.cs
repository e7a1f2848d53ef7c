/*
 * Drives a menu panel that shows one cup per difficulty for each of 22 tracks, in either an
 * offline or an online set, and animates newly won cups. LlenarListaPistas must run first: it
 * picks the mode and caches every UI reference, including the two 22-entry track arrays, by child
 * index and path. ActualizarPanelTrofeos then paints each cup sprite from the player's star
 * counts. When the menu flags pending trophies, it also starts AnimacionTrofeoNuevo, which locks
 * navigation, plays the pop-up and may award coins. That coroutine then either loops back into
 * ActualizarPanelTrofeos for the next online trophy or restores navigation. A one-time all-gold
 * congratulation is raised through hayQueMostrarFelicitacionPorTodoOros and closed by
 * AccionBotonAceptar.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ControladorPanelTrofeos : MonoBehaviour
{
	/// <summary>
	/// Must run before any other public method, since every cached reference and both track arrays
	/// are set only here. Running it again, as AccionBotonCambiarCopas does, rebuilds the arrays
	/// from scratch, so the offline Achilles cups are hidden again unless achillesActivado is
	/// already true.
	/// </summary>
	public void LlenarListaPistas(ControladorPanelTrofeos.ModoCopas modo)
	{
		this.modoDeLasCopas = modo;
		// The menu controller comes from the hierarchy root; later methods read its trophy sprite
		// table, top bar and pending-trophy flag.
		this.m_ControladorMenu = base.transform.root.GetComponent<ControladorMenu>();
		// References come from fixed child indices, so reordering the panel's children in the
		// scene breaks these lookups.
		this.textoTituloBoton = base.transform.GetChild(0).GetChild(3).GetComponent<TextMeshProUGUI>();
		this.flechaAlante = base.transform.GetChild(0).GetChild(1).GetComponent<BotonOvaloGenerico>();
		this.flechaAtras = base.transform.GetChild(0).GetChild(2).GetComponent<BotonOvaloGenerico>();
		this.panelOffline = base.transform.GetChild(1).gameObject;
		this.panelOnline = base.transform.GetChild(2).gameObject;
		if (this.modoDeLasCopas == ControladorPanelTrofeos.ModoCopas.offline)
		{
			this.textoTituloBoton.text = LanguageManager.instance.DameTexto("SINGLEPLAYER CUPS");
			this.panelOffline.SetActive(true);
			this.panelOnline.SetActive(false);
		}
		else
		{
			this.textoTituloBoton.text = LanguageManager.instance.DameTexto("MULTIPLAYER CUPS");
			this.panelOffline.SetActive(false);
			this.panelOnline.SetActive(true);
		}
		this.particulasNuevoTrofeoOffline = this.panelOffline.transform.Find("Trofeos/ParticulasDesbloqueo").GetComponent<ParticleSystem>();
		this.particulasNuevoTrofeoOnline = this.panelOnline.transform.Find("Trofeos/ParticulasDesbloqueo").GetComponent<ParticleSystem>();
		// Both sets have 22 tracks; entry i holds circuit id i + 1.
		this.pistasTrofeosOffline = new ControladorPanelTrofeos.PistaPanelTrofeos[22];
		this.pistasTrofeosOnline = new ControladorPanelTrofeos.PistaPanelTrofeos[22];
		Transform trofeosOffline = this.panelOffline.transform.Find("Trofeos");
		Transform trofeosOnline = this.panelOnline.transform.Find("Trofeos");
		this.popUpMonedas = base.transform.Find("PopUpMonedas").GetComponent<Animator>();
		this.txt_PremioDinero = base.transform.Find("PopUpMonedas/Image/TextoDinero").GetComponent<TextMeshProUGUI>();
		this.popUpTodoOros = base.transform.Find("PopUpTodoOros").GetComponent<Animator>();
		this.popUpNuevoTrofeo = base.transform.Find("PopUpNuevoTrofeo").gameObject;
		this.trofeoAnimacion = this.popUpNuevoTrofeo.transform.Find("TrofeoAnimacion").GetComponent<RectTransform>();
		this.fondoTrofeoNuevo = this.popUpNuevoTrofeo.transform.Find("Fondo").GetComponent<Image>();
		this.txt_NuevoTrofeo = this.popUpNuevoTrofeo.transform.Find("TextoNuevoTrofeo").GetComponent<TextMeshProUGUI>();
		this.ca = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		// Child 0 of each Trofeos container is skipped: track i reads child i + 1.
		for (int i = 0; i < 22; i++)
		{
			this.pistasTrofeosOffline[i].idCircuito = i + 1;
			this.pistasTrofeosOffline[i].trofeoFacil = trofeosOffline.GetChild(i + 1).Find("TrofeoFacil").GetComponent<Image>();
			this.pistasTrofeosOffline[i].trofeoNormal = trofeosOffline.GetChild(i + 1).Find("TrofeoNormal").GetComponent<Image>();
			this.pistasTrofeosOffline[i].trofeoDificil = trofeosOffline.GetChild(i + 1).Find("TrofeoHard").GetComponent<Image>();
			this.pistasTrofeosOffline[i].trofeoAchilles = trofeosOffline.GetChild(i + 1).Find("TrofeoAchilles").GetComponent<Image>();
			// Only the offline Achilles cups are hidden here; the online ones keep whatever active
			// state they have in the scene.
			if (!this.achillesActivado)
			{
				this.pistasTrofeosOffline[i].trofeoAchilles.gameObject.SetActive(false);
			}
			this.pistasTrofeosOnline[i].idCircuito = i + 1;
			this.pistasTrofeosOnline[i].trofeoFacil = trofeosOnline.GetChild(i + 1).Find("TrofeoFacil").GetComponent<Image>();
			this.pistasTrofeosOnline[i].trofeoNormal = trofeosOnline.GetChild(i + 1).Find("TrofeoNormal").GetComponent<Image>();
			this.pistasTrofeosOnline[i].trofeoDificil = trofeosOnline.GetChild(i + 1).Find("TrofeoHard").GetComponent<Image>();
			this.pistasTrofeosOnline[i].trofeoAchilles = trofeosOnline.GetChild(i + 1).Find("TrofeoAchilles").GetComponent<Image>();
		}
		this.fondoTrofeosAchillesOffline = this.panelOffline.transform.GetChild(0).GetChild(1).gameObject;
		this.fondoTrofeosAchillesOnline = this.panelOnline.transform.GetChild(0).GetChild(1).gameObject;
	}

	/// <summary>
	/// Reveals the offline Achilles cups and their background, and sets achillesActivado so later
	/// rebuilds by LlenarListaPistas leave them visible. Needs the arrays built by
	/// LlenarListaPistas.
	/// </summary>
	public void ActivarTrofeosAchilles()
	{
		for (int i = 0; i < 22; i++)
		{
			this.pistasTrofeosOffline[i].trofeoAchilles.gameObject.SetActive(true);
		}
		this.fondoTrofeosAchillesOffline.SetActive(true);
		if (!this.achillesActivado)
		{
			this.achillesActivado = true;
		}
	}

	private void OnEnable()
	{
		ControladorMenu component = base.transform.root.GetComponent<ControladorMenu>();
		component.barraSuperior.gameObject.SetActive(true);
		// When the main menu reports diecinueveNovenos, the header is shrunk to 0.85 and both cup
		// panels to 0.9.
		if (component.pantallasMenu[0].GetComponent<ControladorMenuPrincipal>().diecinueveNovenos)
		{
			base.transform.GetChild(0).localScale = new Vector3(0.85f, 0.85f, 1f);
			base.transform.GetChild(1).localScale = new Vector3(0.9f, 0.9f, 1f);
			base.transform.GetChild(2).localScale = new Vector3(0.9f, 0.9f, 1f);
		}
	}

	private void OnDisable()
	{
		// Resets the switch state, so the next opening is not treated as caused by the switch
		// button and the top bar is raised again.
		this.cambioCopas = null;
		this.cambioCopasPorAccion = false;
	}

	/// <summary>
	/// Shows the current mode's panel, starts the new-trophy animation when the menu has pending
	/// trophies, and repaints every cup sprite. AnimacionTrofeoNuevo also calls it after each
	/// online trophy, so pending online trophies are worked through one per call.
	/// </summary>
	public void ActualizarPanelTrofeos()
	{
		if (this.modoDeLasCopas == ControladorPanelTrofeos.ModoCopas.offline)
		{
			this.textoTituloBoton.text = LanguageManager.instance.DameTexto("#SingeplayerCups");
			this.panelOffline.SetActive(true);
			this.panelOnline.SetActive(false);
		}
		else
		{
			this.textoTituloBoton.text = LanguageManager.instance.DameTexto("#MultiCups");
			this.panelOffline.SetActive(false);
			this.panelOnline.SetActive(true);
		}
		// Offline only slot 0 is used; online the slot at posicionTrofeoActual is filled, so that
		// index must stay below 3.
		int[] circuitoTrofeo = new int[3];
		circuitoTrofeo[0] = -1;
		int[] dificultadTrofeo = new int[3];
		dificultadTrofeo[0] = -1;
		if (this.modoDeLasCopas == ControladorPanelTrofeos.ModoCopas.offline)
		{
			if (this.m_ControladorMenu.tengoQueMostrarTrofeos)
			{
				this.m_ControladorMenu.tengoQueMostrarTrofeos = false;
				// The stored circuit is used directly as an array index but passed as circuit + 1
				// to the star lookup, so it is zero-based; difficulty is 1 to 4. Example: circuit
				// 4, difficulty 2 puts the particles on the normal cup of track id 5.
				circuitoTrofeo[0] = PersistentDataManager.GetInt("UltimoCircuitoJugado", -1);
				dificultadTrofeo[0] = PersistentDataManager.GetInt("UltimaDificultadJugada", -1);
				// A difficulty outside 1 to 4 leaves the particles where they were.
				switch (dificultadTrofeo[0])
				{
				case 1:
					this.particulasNuevoTrofeoOffline.transform.position = this.pistasTrofeosOffline[circuitoTrofeo[0]].trofeoFacil.transform.position;
					break;
				case 2:
					this.particulasNuevoTrofeoOffline.transform.position = this.pistasTrofeosOffline[circuitoTrofeo[0]].trofeoNormal.transform.position;
					break;
				case 3:
					this.particulasNuevoTrofeoOffline.transform.position = this.pistasTrofeosOffline[circuitoTrofeo[0]].trofeoDificil.transform.position;
					break;
				case 4:
					this.particulasNuevoTrofeoOffline.transform.position = this.pistasTrofeosOffline[circuitoTrofeo[0]].trofeoAchilles.transform.position;
					break;
				}
				this.flechaAlante.bloqueado = true;
				this.flechaAtras.bloqueado = true;
				// The arrows stay locked until AnimacionTrofeoNuevo finishes; the star count for
				// that circuit and difficulty is passed as the cup quality.
				base.StartCoroutine(this.AnimacionTrofeoNuevo(Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(circuitoTrofeo[0] + 1, dificultadTrofeo[0])));
			}
			// The all-gold check starts true unless the congratulation was already shown. Any
			// track whose easy, normal and hard star counts sum below 9 clears it, and Achilles is
			// ignored. Example: 3 + 3 + 3 passes, 3 + 3 + 2 fails.
			bool todoOros = true;
			if (PersistentDataManager.GetInt("heMostradoFelicitacionPorTodoOros", 0) > 0)
			{
				todoOros = false;
			}
			for (int j = 0; j < 22; j++)
			{
				int estrellasFacil = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(j + 1, 1);
				int estrellasNormal = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(j + 1, 2);
				int estrellasDificil = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(j + 1, 3);
				int estrellasAchilles = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(j + 1, 4);
				// The star count indexes the menu's trophy sprite table directly, so it must lie
				// within that array.
				this.pistasTrofeosOffline[j].trofeoFacil.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasFacil];
				this.pistasTrofeosOffline[j].trofeoNormal.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasNormal];
				this.pistasTrofeosOffline[j].trofeoDificil.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasDificil];
				this.pistasTrofeosOffline[j].trofeoAchilles.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasAchilles];
				if (estrellasFacil + estrellasNormal + estrellasDificil < 9)
				{
					todoOros = false;
				}
			}
			// This only raises the flag; the congratulation is started at the end of
			// AnimacionTrofeoNuevo, not here.
			if (todoOros)
			{
				this.hayQueMostrarFelicitacionPorTodoOros = true;
				return;
			}
			return;
		}
		else
		{
			// Online trophies come from PlayerProgreso's per-cup lists. numeroTrofeosOnline counts
			// the ones still to show, and AnimacionTrofeoNuevo decrements it before calling back
			// here.
			if (this.m_ControladorMenu.tengoQueMostrarTrofeos && Progreso.PlayerProgreso.instance.numeroTrofeosOnline > 0)
			{
				// Online circuits are one-based, hence the - 1 index, and the stored position is 0
				// to 3, shifted by one to reuse the 1 to 4 cases. Example: circuit 5, position 0
				// puts the particles on the easy cup of array entry 4.
				circuitoTrofeo[this.posicionTrofeoActual] = Progreso.PlayerProgreso.instance.circuitoDeLaCopa[this.posicionTrofeoActual];
				dificultadTrofeo[this.posicionTrofeoActual] = Progreso.PlayerProgreso.instance.posicionDeLaCopa[this.posicionTrofeoActual];
				switch (dificultadTrofeo[this.posicionTrofeoActual] + 1)
				{
				case 1:
					this.particulasNuevoTrofeoOnline.transform.position = this.pistasTrofeosOnline[circuitoTrofeo[this.posicionTrofeoActual] - 1].trofeoFacil.transform.position;
					break;
				case 2:
					this.particulasNuevoTrofeoOnline.transform.position = this.pistasTrofeosOnline[circuitoTrofeo[this.posicionTrofeoActual] - 1].trofeoNormal.transform.position;
					break;
				case 3:
					this.particulasNuevoTrofeoOnline.transform.position = this.pistasTrofeosOnline[circuitoTrofeo[this.posicionTrofeoActual] - 1].trofeoDificil.transform.position;
					break;
				case 4:
					this.particulasNuevoTrofeoOnline.transform.position = this.pistasTrofeosOnline[circuitoTrofeo[this.posicionTrofeoActual] - 1].trofeoAchilles.transform.position;
					break;
				}
				this.flechaAlante.bloqueado = true;
				this.flechaAtras.bloqueado = true;
				base.StartCoroutine(this.AnimacionTrofeoNuevo(Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(circuitoTrofeo[this.posicionTrofeoActual], dificultadTrofeo[this.posicionTrofeoActual])));
				// Advances to the next stored cup for the following pass.
				this.posicionTrofeoActual++;
			}
			else
			{
				// With no trophy left to show, navigation is restored here, the same way the end
				// of AnimacionTrofeoNuevo does it.
				this.flechaAlante.bloqueado = false;
				this.flechaAtras.bloqueado = false;
				this.m_ControladorMenu.tengoQueMostrarTrofeos = false;
				this.m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
				// The bar is raised only when the panel was not reached through the switch button.
				if (!this.cambioCopasPorAccion)
				{
					this.m_ControladorMenu.GetComponent<ControladorMenuConBotones>().SubirBarraSuperior();
				}
				// controladorMenuConBotones is set only by AnimacionTrofeoNuevo, so it is null if
				// no animation has run yet.
				if (this.controladorMenuConBotones)
				{
					this.controladorMenuConBotones.estaPermitidoVolverAtras = true;
				}
			}
			bool todoOros = true;
			if (PersistentDataManager.GetInt("heMostradoFelicitacionPorTodoOros", 0) > 0)
			{
				todoOros = false;
			}
			for (int k = 0; k < 22; k++)
			{
				// Online difficulties are queried as 0 to 3, while the offline pass queries 1 to
				// 4.
				int estrellasFacil = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(k + 1, 0);
				int estrellasNormal = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(k + 1, 1);
				int estrellasDificil = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(k + 1, 2);
				int estrellasAchilles = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(k + 1, 3);
				this.pistasTrofeosOnline[k].trofeoFacil.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasFacil];
				this.pistasTrofeosOnline[k].trofeoNormal.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasNormal];
				this.pistasTrofeosOnline[k].trofeoDificil.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasDificil];
				this.pistasTrofeosOnline[k].trofeoAchilles.sprite = this.m_ControladorMenu.spriteTrofeos[estrellasAchilles];
				if (estrellasFacil + estrellasNormal + estrellasDificil < 9)
				{
					todoOros = false;
				}
			}
			if (todoOros)
			{
				this.hayQueMostrarFelicitacionPorTodoOros = true;
				return;
			}
			return;
		}
	}

	/// <summary>
	/// Persists the shown flag, which makes both all-gold checks start false from then on, so this
	/// runs once per save. The pop-up stays up until AccionBotonAceptar restores the button saved
	/// here.
	/// </summary>
	private IEnumerator MostrarFelicitacionPorTenerTodoOros()
	{
		ControladorMenuConBotones controladorMenuConBotones = this.m_ControladorMenu.gameObject.GetComponent<ControladorMenuConBotones>();
		if (controladorMenuConBotones)
		{
			this.anteriorBoton = controladorMenuConBotones.GetBotonActual();
		}
		yield return new WaitForSeconds(0.5f);
		this.popUpTodoOros.gameObject.SetActive(true);
		this.m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);
		PersistentDataManager.SetInt("heMostradoFelicitacionPorTodoOros", 1);
		this.hayQueMostrarFelicitacionPorTodoOros = false;
		// Also unlocks Achilles in the workshop screen.
		this.m_ControladorMenu.pantallasMenu[(int)ControladorMenu.EstadosMenu.Taller].GetComponent<ControladorMenuTaller>().ActivarAchilles(true);
		yield break;
	}

	/// <summary>
	/// Plays the pop-up in two phases. First the cup shrinks from scale 25 to 10 while the
	/// background fades to half alpha, and the caption shows for one second. Then the cup shrinks
	/// from 12 to 1 while flying to the particle spot placed by ActualizarPanelTrofeos.
	/// </summary>
	private IEnumerator AnimacionPopUpNuevoTrofeo(int calidadTrofeo)
	{
		float t = 0f;
		this.popUpNuevoTrofeo.SetActive(true);
		this.trofeoAnimacion.GetComponent<Image>().sprite = this.m_ControladorMenu.spriteTrofeos[calidadTrofeo];
		// Quality 1, 2 and 3 pick the bronze, silver and gold captions; any other value keeps the
		// previous text.
		if (calidadTrofeo != 1)
		{
			if (calidadTrofeo != 2)
			{
				if (calidadTrofeo == 3)
				{
					this.txt_NuevoTrofeo.text = LanguageManager.instance.DameTexto("#CopaDeOroConseguida", this.txt_NuevoTrofeo, false, false);
				}
			}
			else
			{
				this.txt_NuevoTrofeo.text = LanguageManager.instance.DameTexto("#CopaDePlataConseguida", this.txt_NuevoTrofeo, false, false);
			}
		}
		else
		{
			this.txt_NuevoTrofeo.text = LanguageManager.instance.DameTexto("#CopaDeBronceConseguida", this.txt_NuevoTrofeo, false, false);
		}
		this.trofeoAnimacion.localPosition = Vector3.zero;
		this.trofeoAnimacion.gameObject.SetActive(true);
		this.txt_NuevoTrofeo.gameObject.SetActive(false);
		this.fondoTrofeoNuevo.gameObject.SetActive(true);
		Vector3 escalaInicial = Vector3.one * 25f;
		Vector3 escalaFinal = Vector3.one * 10f;
		Color colorFondoInicial = this.fondoTrofeoNuevo.color;
		colorFondoInicial.a = 0f;
		Color colorFondoFinal = this.fondoTrofeoNuevo.color;
		colorFondoFinal.a = 0.5f;
		while (t < 1f)
		{
			if (t > 1f)
			{
				t = 1f;
			}
			// At 3 per second the first phase lasts about a third of a second; the eased curve
			// shapes both the scale and the fade.
			t += Time.deltaTime * 3f;
			this.trofeoAnimacion.localScale = Vector3.Lerp(escalaInicial, escalaFinal, this.ca.Evaluate(t));
			this.fondoTrofeoNuevo.color = Color.Lerp(colorFondoInicial, colorFondoFinal, this.ca.Evaluate(t));
			yield return null;
		}
		this.txt_NuevoTrofeo.gameObject.SetActive(true);
		yield return new WaitForSeconds(1f);
		this.txt_NuevoTrofeo.gameObject.SetActive(false);
		this.fondoTrofeoNuevo.gameObject.SetActive(false);
		t = 0f;
		escalaInicial = Vector3.one * 12f;
		escalaFinal = Vector3.one;
		Vector3 posicionInicial = this.trofeoAnimacion.position;
		Vector3 posicionFinal;
		if (this.modoDeLasCopas == ControladorPanelTrofeos.ModoCopas.offline)
		{
			posicionFinal = this.particulasNuevoTrofeoOffline.transform.position;
		}
		else
		{
			posicionFinal = this.particulasNuevoTrofeoOnline.transform.position;
		}
		while (t < 1f)
		{
			if (t > 1f)
			{
				t = 1f;
			}
			// At 2 per second the flight takes about half a second.
			t += Time.deltaTime * 2f;
			this.trofeoAnimacion.localScale = Vector3.Lerp(escalaInicial, escalaFinal, this.ca.Evaluate(t));
			this.trofeoAnimacion.position = Vector3.Lerp(posicionInicial, posicionFinal, this.ca.Evaluate(t));
			yield return null;
		}
		ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoAchievementCartaMonedas", 1f, 0f, true);
		this.trofeoAnimacion.gameObject.SetActive(false);
		this.popUpNuevoTrofeo.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Waits for the loading camera to reach Esperando, then locks the current menu button, hides
	/// the top bar and blocks going back before the pop-up. Quality 3 also pays coins. Online,
	/// while pending trophies remain, it decrements the count and re-enters ActualizarPanelTrofeos,
	/// which starts the next run, so the unlocking at the end only happens on the last pass.
	/// </summary>
	public IEnumerator AnimacionTrofeoNuevo(int calidadTrofeo)
	{
		bool esCopaDeOro = calidadTrofeo == 3;
		while (LoadingCamera.instance.estadoActual != LoadingCamera.EstadosCamaraLoading.Esperando)
		{
			yield return null;
		}
		this.controladorMenuConBotones = this.m_ControladorMenu.gameObject.GetComponent<ControladorMenuConBotones>();
		if (this.controladorMenuConBotones)
		{
			this.anteriorBoton = this.controladorMenuConBotones.GetBotonActual();
		}
		if (this.anteriorBoton)
		{
			this.anteriorBoton.bloqueado = true;
		}
		this.m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.Nada);
		// This uses the controller fetched just above, so the menu root must carry a
		// ControladorMenuConBotones.
		this.controladorMenuConBotones.estaPermitidoVolverAtras = false;
		yield return new WaitForSeconds(1f);
		yield return this.AnimacionPopUpNuevoTrofeo(calidadTrofeo);
		if (this.modoDeLasCopas == ControladorPanelTrofeos.ModoCopas.offline)
		{
			this.particulasNuevoTrofeoOffline.Play();
		}
		else
		{
			this.particulasNuevoTrofeoOnline.Play();
		}
		if (esCopaDeOro)
		{
			yield return new WaitForSeconds(0.5f);
			this.popUpMonedas.gameObject.SetActive(true);
			this.popUpMonedas.SetTrigger("Sacar");
			// The gold-cup reward depends on the build: 200 on iOS, 150 with Demo monetization,
			// 300 otherwise. It is saved at once.
			if (Config.plataforma == GameManager.PlataformaJuego.Ios)
			{
				Progreso.PlayerProgreso.instance.monedas += 200;
				this.txt_PremioDinero.text = "200$";
			}
			else if (Config.monetizacion == Config.Monetizacion.Demo)
			{
				Progreso.PlayerProgreso.instance.monedas += 150;
				this.txt_PremioDinero.text = "150$";
			}
			else
			{
				Progreso.PlayerProgreso.instance.monedas += 300;
				this.txt_PremioDinero.text = "300$";
			}
			Progreso.PlayerProgreso.instance.GuardarSettings();
			yield return new WaitForSeconds(3f);
			this.popUpMonedas.gameObject.SetActive(false);
		}
		yield return new WaitForSeconds(0.5f);
		if (this.modoDeLasCopas == ControladorPanelTrofeos.ModoCopas.online && Progreso.PlayerProgreso.instance.numeroTrofeosOnline > 0)
		{
			Progreso.PlayerProgreso.instance.numeroTrofeosOnline--;
			this.ActualizarPanelTrofeos();
			// Ends without unlocking, since the next pass, or the no-trophy branch of
			// ActualizarPanelTrofeos, restores navigation.
			yield break;
		}
		// When the all-gold flag is set, the previous button stays locked for the congratulation
		// pop-up, and AccionBotonAceptar later unlocks it. The pop-up only starts when ManagerMenu
		// reports exactly 198 trophies.
		if (this.hayQueMostrarFelicitacionPorTodoOros)
		{
			if (ManagerMenu.instance.DimeCuantosTrofeosTengo() == 198)
			{
				base.StartCoroutine(this.MostrarFelicitacionPorTenerTodoOros());
			}
		}
		else if (this.anteriorBoton)
		{
			this.anteriorBoton.bloqueado = false;
		}
		this.flechaAlante.bloqueado = false;
		this.flechaAtras.bloqueado = false;
		this.m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
		if (!this.cambioCopasPorAccion)
		{
			this.m_ControladorMenu.GetComponent<ControladorMenuConBotones>().SubirBarraSuperior();
		}
		this.controladorMenuConBotones.estaPermitidoVolverAtras = true;
		yield break;
	}

	/// <summary>
	/// Closes the all-gold pop-up and makes the button saved before it active again, with this
	/// panel as the current button screen.
	/// </summary>
	public void AccionBotonAceptar()
	{
		ControladorMenuConBotones controladorMenuConBotones = this.m_ControladorMenu.gameObject.GetComponent<ControladorMenuConBotones>();
		if (controladorMenuConBotones && this.anteriorBoton)
		{
			this.anteriorBoton.bloqueado = false;
			controladorMenuConBotones.SetBotonActivo(this.anteriorBoton, false);
			controladorMenuConBotones.prevBoton = null;
			controladorMenuConBotones.pantallaActual = base.GetComponent<PantallaBotones>();
		}
		this.popUpTodoOros.gameObject.SetActive(false);
		this.m_ControladorMenu.barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
		if (!this.cambioCopasPorAccion)
		{
			this.m_ControladorMenu.GetComponent<ControladorMenuConBotones>().SubirBarraSuperior();
		}
	}

	/// <summary>
	/// Flips between offline and online by rebuilding the references for the other mode and
	/// repainting. cambioCopasPorAccion stays true until OnDisable, so the top bar is not raised
	/// again while the panel stays open.
	/// </summary>
	public void AccionBotonCambiarCopas()
	{
		this.cambioCopasPorAccion = true;
		if (this.modoDeLasCopas == ControladorPanelTrofeos.ModoCopas.offline)
		{
			this.LlenarListaPistas(ControladorPanelTrofeos.ModoCopas.online);
		}
		else
		{
			this.LlenarListaPistas(ControladorPanelTrofeos.ModoCopas.offline);
		}
		this.ActualizarPanelTrofeos();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Switches modes at once and clears cambioCopas after half a second.
	/// </summary>
	private IEnumerator CambiarPorAccionJugador()
	{
		this.AccionBotonCambiarCopas();
		yield return new WaitForSeconds(0.5f);
		this.cambioCopas = null;
		yield break;
	}

	public ControladorPanelTrofeos.ModoCopas modoDeLasCopas;

	/// <summary>
	/// Built by LlenarListaPistas; entry i is track id i + 1.
	/// </summary>
	private ControladorPanelTrofeos.PistaPanelTrofeos[] pistasTrofeosOffline;

	private ControladorPanelTrofeos.PistaPanelTrofeos[] pistasTrofeosOnline;

	private GameObject panelOffline;

	private GameObject panelOnline;

	private ControladorMenu m_ControladorMenu;

	private ParticleSystem particulasNuevoTrofeoOffline;

	private ParticleSystem particulasNuevoTrofeoOnline;

	private Animator popUpMonedas;

	private Animator popUpTodoOros;

	private GameObject fondoTrofeosAchillesOffline;

	private GameObject fondoTrofeosAchillesOnline;

	private TextMeshProUGUI textoTituloBoton;

	private BotonOvaloGenerico flechaAlante;

	private BotonOvaloGenerico flechaAtras;

	/// <summary>
	/// Once true, LlenarListaPistas no longer hides the offline Achilles cups.
	/// </summary>
	private bool achillesActivado;

	private GameObject popUpNuevoTrofeo;

	private Image fondoTrofeoNuevo;

	private TextMeshProUGUI txt_NuevoTrofeo;

	private TextMeshProUGUI txt_PremioDinero;

	private RectTransform trofeoAnimacion;

	/// <summary>
	/// Ease-in-out curve from 0 to 1, used by both pop-up phases.
	/// </summary>
	private AnimationCurve ca;

	/// <summary>
	/// Set by ActualizarPanelTrofeos when every track is gold and the congratulation was never
	/// shown; cleared once it is shown.
	/// </summary>
	private bool hayQueMostrarFelicitacionPorTodoOros;

	/// <summary>
	/// Index of the next online cup in PlayerProgreso's cup lists; it goes up by one for each
	/// trophy shown.
	/// </summary>
	private int posicionTrofeoActual;

	/// <summary>
	/// Menu button that was active before a pop-up; it is locked during the pop-up and restored
	/// afterwards.
	/// </summary>
	private BotonBase anteriorBoton;

	private ControladorMenuConBotones controladorMenuConBotones;

	/// <summary>
	/// True after the player switched modes with the button; while true, the top bar is not raised.
	/// </summary>
	private bool cambioCopasPorAccion;

	private Coroutine cambioCopas;

	public enum ModoCopas
	{
		offline,
		online
	}

	/// <summary>
	/// One track's row: its circuit id and four cup images, one per difficulty.
	/// </summary>
	private struct PistaPanelTrofeos
	{
		public int idCircuito;

		public Image trofeoFacil;

		public Image trofeoNormal;

		public Image trofeoDificil;

		public Image trofeoAchilles;
	}
}
