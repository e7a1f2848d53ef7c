/*
 * Drives an in-game control remapping panel for Rewired player 0, editing a keyboard, gamepad or
 * wheel layout chosen from Config.configInput. Every OnGUI pass runs DrawPage, which settles on
 * the player, queues the controller assignment, selects the keyboard or the active joystick, finds
 * the map in a fixed map category and rebuilds the slot labels and the elementoRepo slot table
 * from that map's bindings. A UI slot button calls CambiarInput with a slot index, which starts
 * the InputMapper. The mapper's started and stopped events switch the listening visuals and turn
 * the UI map off and on again. Bindings are saved through ReInput.userDataStore on close, reset,
 * conflict and controller disconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired;
using UnityEngine.UI;

[AddComponentMenu("")]
public class RemapingControles : MonoBehaviour
{
    [Serializable]
	public struct ReferenciaInputBoton
    {
		public int accion;
		public int elemento;
    }

	/// <summary>
	/// Groups one layout's root object with its label array. The index into botones is the slot
	/// index also used by elementoRepo, relacionAccionElemento and CambiarInput, so the label order
	/// set in the Inspector must follow the slot layout in DrawCategoryActions.
	/// </summary>
	[Serializable]
	public struct BotonesControles
    {
		public GameObject Contenedor;
		public TextMeshProUGUI[] botones;
    }
	/// <summary>
	/// Seconds the InputMapper listens for an input before it stops on its own; applied to the
	/// mapper in Awake.
	/// </summary>
	private const float assignmentTimeout = 5f;

	private InputMapper.ConflictFoundEventData conflictFoundEventData;

	private struct WindowProperties
	{
		public int windowId;

		public Rect rect;

		public Action<string, string> windowDrawDelegate;

		public string title;

		public string message;
	}
	/// <summary>
	/// Layout the panel edits. Teclado and TecladoMano share the teclado labels and one slot
	/// layout, while Mando and Volante share mandoVolante and the active joystick.
	/// </summary>
	public enum TipoControl
    {
		Teclado,
		Mando,
		Volante,
		TecladoMano,
		VolanteMano
    }
	/// <summary>
	/// Remembers the selected controller id and type, plus the values each property held before its
	/// last assignment. An id of -1 means nothing is selected, which hasSelection reports, and
	/// DrawMapCategories stops early in that case.
	/// </summary>
	private class ControllerSelection
	{
		private int _id;

		private int _idPrev;

		private ControllerType _type;

		private ControllerType _typePrev;

		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				// Store the outgoing id before replacing it, so idPrev lags one assignment behind:
				// Set(3, Joystick) after Set(1, Joystick) leaves id 3 and idPrev 1.
				this._idPrev = this._id;
				this._id = value;
			}
		}

		public ControllerType type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._typePrev = this._type;
				this._type = value;
			}
		}

		public int idPrev
		{
			get
			{
				return this._idPrev;
			}
		}

		public ControllerType typePrev
		{
			get
			{
				return this._typePrev;
			}
		}

		public bool hasSelection
		{
			get
			{
				return this._id >= 0;
			}
		}

		/// <summary>
		/// Starts with no selection, id -1, by going through Clear.
		/// </summary>
		public ControllerSelection()
		{
			this.Clear();
		}

		public void Set(int id, ControllerType type)
		{
			this.id = id;
			this.type = type;
		}

		/// <summary>
		/// Writes the backing fields directly, so clearing does not push the old values into idPrev
		/// and typePrev; current and previous both become -1 and Joystick.
		/// </summary>
		public void Clear()
		{
			this._id = -1;
			this._idPrev = -1;
			this._type = ControllerType.Joystick;
			this._typePrev = ControllerType.Joystick;
		}
	}
	private bool guiState;

	/// <summary>
	/// Set by EnqueueAction and cleared at the end of each OnGUI pass that draws the page.
	/// </summary>
	private bool busy;

	private bool pageGUIState;

	private Player selectedPlayer;

	private int selectedMapCategoryId;

	private ControllerSelection selectedController;

	private ControllerMap selectedMap;

	/// <summary>
	/// HandleMenuControl sets this at the start of every OnGUI pass. It is false only for the rest
	/// of a pass in which Pause closed the menu, or after ResetAll.
	/// </summary>
	private bool showMenu;


	private bool startListening;

	private Vector2 actionScrollPos;

	private Vector2 calibrateScrollPos;

	/// <summary>
	/// Pending QueueEntry objects. They are created in Initialize before ResetAll, because
	/// ClearWorkingVars clears this queue.
	/// </summary>
	private Queue<QueueEntry> actionQueue;

	/// <summary>
	/// One mapper serves every slot, so CambiarInput stops any running capture before it starts a
	/// new one.
	/// </summary>
	private InputMapper inputMapper = new InputMapper();

	private bool setupFinished;

	/// <summary>
	/// OnGUI draws nothing until Initialize sets this.
	/// </summary>
	[NonSerialized]
	private bool initialized;

	private bool isCompiling;

	private GUIStyle style_wordWrap;

	private GUIStyle style_centeredBox;

	/// <summary>
	/// Overwritten from Config.configInput in Initialize and OnEnable; the Sensores case leaves it
	/// unchanged.
	/// </summary>
	public TipoControl tipoControl = TipoControl.Mando;

	private enum QueueActionType
	{
		None,
		JoystickAssignment,
		ElementAssignment,
		FallbackJoystickIdentification,
		Calibrate
	}

	private enum ElementAssignmentChangeType
	{
		Add,
		Replace,
		Remove,
		ReassignOrRemove,
		ConflictCheck
	}

	public enum UserResponse
	{
		Confirm,
		
		Cancel,
		
		Custom1,
		
		Custom2
	}

	public int[] idJoystick;
	public int idJoy;
	private Player player;

	private ControladorMenu m_ControladorMenu;
	private ControladorBarraSuperior controladorBarraSuperior;
	public Image imagenFondo;
	public GameObject texto;
	public GameObject texto2;
	public GameObject panel;
	public int joistic;
	/// <summary>
	/// Joystick being edited in Mando and Volante modes. It is null when no joystick is connected,
	/// and DrawPage then skips drawing.
	/// </summary>
	private Joystick joystickActivo;
	/// <summary>
	/// Index into ReInput.controllers.GetJoysticks(), not a joystick id.
	/// </summary>
	private int joystickActual;
	public TextMeshProUGUI textoBotonCambiarJoystick;
	private bool add;
	private GameObject listeningFondo;
	private GameObject focusFondo;
	/// <summary>
	/// True while the mapper listens. DrawCategoryActions skips its label rebuild while it is set,
	/// so the listening text stays on the button.
	/// </summary>
	private bool listening;

	/// <summary>
	/// Runs before OnEnable, so player and the mapper handlers exist by the time OnEnable enables
	/// the UI map and subscribes.
	/// </summary>
	void Awake()
    {
		pB = new PantallaBotones();

		player = ReInput.players.GetPlayer(0);
		// Every map is enabled first. OnEnable and Initialize later enable only the categories
		// they name and leave the others as they are.
		player.controllers.maps.SetAllMapsEnabled(true);
		// Listen for events that tell us if the mapping is started/stopped
		inputMapper.options.timeout = assignmentTimeout;
		// Ignore mouse X and Y axes to prevent gimbal lock
		// Prevents accidental input from mouse movement
		// This may or may not be the behavior you prefer
		inputMapper.options.ignoreMouseXAxis = true;
		inputMapper.options.ignoreMouseYAxis = true;
		// Subscribe removes these two handlers with RemoveAllEventListeners and adds them again,
		// so each stays attached only once.
		inputMapper.StartedEvent += IniciamosListening;  
		inputMapper.StoppedEvent += ParamosListening;  
		// Initialize must run after player is set, because its switch enables maps on player.
		Initialize();
	}
	/// <summary>
	/// Runs each time the panel opens. It enables UI navigation, makes the top bar close button
	/// call CerrarPanel, resubscribes the mapper events, range-checks the joystick index without
	/// advancing it, picks the text variant by language and enables the map category for the
	/// configured input.
	/// </summary>
	private void OnEnable()
	{
		player.controllers.maps.SetMapsEnabled(true, "UI");
		m_ControladorMenu = transform.root.GetComponent<ControladorMenu>();
		// Listeners are removed first, so enabling the panel again does not stack CerrarPanel
		// listeners; OnDisable gives the button back to cmo.
		m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
		m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(()=>CerrarPanel());
		Subscribe();
		CambiarDeJoystick(true);
		// Only English and Spanish show imagenFondo with texto; every other language shows texto2
		// with no background image.
		if (LanguageManager.instance.idiomaActual == "English" || LanguageManager.instance.idiomaActual == "Spanish")
        {
			imagenFondo.enabled = true;
			texto.SetActive(true);
			texto2.SetActive(false);
		}
        else
        {
			imagenFondo.enabled = false;
			texto.SetActive(false);
			texto2.SetActive(true);
		}

		// Sensores has no effect here, so tipoControl keeps its previous value and no category is
		// enabled.
		switch (Config.configInput)
		{
			case Config.ConfigsInput.teclado:
				tipoControl = TipoControl.Teclado;
				player.controllers.maps.SetMapsEnabled(true, "Teclado");
				break;
			case Config.ConfigsInput.Volante:
				tipoControl = TipoControl.Volante;
				player.controllers.maps.SetMapsEnabled(true, "MandosGenericos");
				break;
			case Config.ConfigsInput.VolanteSensor:
				tipoControl = TipoControl.Volante;
				player.controllers.maps.SetMapsEnabled(true, "MandosGenericos");
				break;
			case Config.ConfigsInput.SensorTeclado:
				tipoControl = TipoControl.TecladoMano;
				player.controllers.maps.SetMapsEnabled(true, "TecladoMano");
				break;
			case Config.ConfigsInput.Mando:
				tipoControl = TipoControl.Mando;
				player.controllers.maps.SetMapsEnabled(true, "MandosGenericos");
				break;
			case Config.ConfigsInput.Sensores:
				break;
        }
	}

	/// <summary>
	/// Saves the bindings, then either leaves for the tutorial scene or hides the active layout
	/// container and returns to the screen that fits the configured input.
	/// </summary>
	public void CerrarPanel()
    {
		ReInput.userDataStore.Save();
		// When the stored count is exactly 4, it becomes 5 and the tutorial scene loads, and the
		// early return skips hiding the containers and the panel. Any other value, including the
		// default 0, takes the normal close path.
		if(PersistentDataManager.GetInt("mensajesVolanteMostrados", 0) == 4)
        {
			PersistentDataManager.SetInt("mensajesVolanteMostrados", 5);
			LoadingCamera.instance.CargarEscena("EscenaTutorial", false);
            return;
        }


		if (tipoControl == TipoControl.Teclado)
		{
			teclado.Contenedor.SetActive(false);
		}
        else if (tipoControl == TipoControl.TecladoMano)
		{
			teclado.Contenedor.SetActive(false);
		}
		else if (tipoControl == TipoControl.Mando)
		{
			mandoVolante.Contenedor.SetActive(false);
		}
        else if (tipoControl == TipoControl.Volante)
		{
			mandoVolante.Contenedor.SetActive(false);
		}
        Debug.Log(Config.configInput);
        // Wheel configurations go back to the force screen; every other configuration reactivates
        // the button screen.
        if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
        {
			cmo.AbrirPantallaFuerzas();
		}
        else
        {
			cPC.ReactivarPantallaBotones();
		}
		panel.SetActive(false);
	}

	/// <summary>
	/// Mirror of OnEnable: it detaches the mapper handlers and hands the close button back to cmo,
	/// using the same wheel check as CerrarPanel. m_ControladorMenu is assigned in OnEnable, which
	/// Unity runs before any matching OnDisable.
	/// </summary>
	private void OnDisable()
	{
		Unsubscribe();
		m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
		if (Config.configInput == Config.ConfigsInput.Volante || Config.configInput == Config.ConfigsInput.VolanteSensor)
		{
			m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(cmo.CerrarPantallaFuerzas);
		}
		else
		{
			m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(cmo.AccionBotonCerrar);
		}
	}

	/// <summary>
	/// Order matters here. The queue and the selection must exist before ResetAll, whose
	/// ClearWorkingVars clears both, and initialized must be set after ResetAll because ResetAll
	/// sets it to false.
	/// </summary>
	private void Initialize()
	{
        this.actionQueue = new Queue<RemapingControles.QueueEntry>();
		this.selectedController = new RemapingControles.ControllerSelection();
		// Hot-plug handlers load and save per-controller data; they are registered only here, once
		// per Awake.
		ReInput.ControllerConnectedEvent += this.JoystickConnected;
		ReInput.ControllerPreDisconnectEvent += this.JoystickPreDisconnect;
		ReInput.ControllerDisconnectedEvent += this.JoystickDisconnected;
		this.ResetAll();
		this.initialized = true;
		// Loads the saved mappings before the panel reads any map.
		ReInput.userDataStore.Load();
		// When Rewired reports that joysticks need manual identification, one identification entry
		// is queued per connected joystick.
		if (ReInput.unityJoystickIdentificationRequired)
		{
			this.IdentifyAllJoysticks();
		}

		// Makes the same choice as OnEnable, but with its own category names for wheel and
		// gamepad.
		switch (Config.configInput)
		{
			case Config.ConfigsInput.teclado:
				tipoControl = TipoControl.Teclado;
				player.controllers.maps.SetMapsEnabled(true, "Teclado");
				break;
			case Config.ConfigsInput.Volante:
				tipoControl = TipoControl.Volante;
				player.controllers.maps.SetMapsEnabled(true, "Volante");
				break;
			case Config.ConfigsInput.VolanteSensor:
				tipoControl = TipoControl.Volante;
				player.controllers.maps.SetMapsEnabled(true, "Volante");
				break;
			case Config.ConfigsInput.SensorTeclado:
				tipoControl = TipoControl.TecladoMano;
				player.controllers.maps.SetMapsEnabled(true, "TecladoMano");
				break;
			case Config.ConfigsInput.Mando:
				tipoControl = TipoControl.Mando;
				player.controllers.maps.SetMapsEnabled(true, "MandoGenerico");
				break;
			case Config.ConfigsInput.Sensores:
				break;
		}

	}

	/// <summary>
	/// Builds the IMGUI styles only once. It is called from OnGUI because GUI.skin can only be read
	/// inside a GUI pass, and setupFinished stops later passes from allocating new styles.
	/// </summary>
	private void Setup()
	{
		if (this.setupFinished)
		{
			return;
		}
		this.style_wordWrap = new GUIStyle(GUI.skin.label);
		this.style_wordWrap.wordWrap = true;
		this.style_centeredBox = new GUIStyle(GUI.skin.box);
		this.style_centeredBox.alignment = TextAnchor.MiddleCenter;
		this.setupFinished = true;
	}


	/// <summary>
	/// Calling Unsubscribe first makes repeated calls harmless: enabling the panel again does not
	/// attach the conflict, started or stopped handlers twice.
	/// </summary>
	private void Subscribe()
	{
		this.Unsubscribe();      
		this.inputMapper.ConflictFoundEvent += this.OnInputConflict;
		this.inputMapper.StartedEvent += IniciamosListening;     
		this.inputMapper.StoppedEvent += ParamosListening;
	}

	private void Unsubscribe()
	{
		// Removes every handler on the mapper, including the ones attached in Awake.
		this.inputMapper.RemoveAllEventListeners();
	}



	/// <summary>
	/// The T key moves to the next connected joystick and wraps to the first.
	/// </summary>
	public void Update()
    {
		if (Input.GetKeyDown(KeyCode.T))
        {
			CambiarDeJoystick(false);
		}
    }

	/// <summary>
	/// Unity calls this for every IMGUI event, several times per frame, so all of DrawPage repeats
	/// per event. Each pass queues another assignment entry and rebuilds the labels, and busy is
	/// cleared only when the page was drawn.
	/// </summary>
	public void OnGUI()
	{
		if (!this.initialized)
		{
			return;
		}
		this.Setup();
		this.HandleMenuControl();
		if (!this.showMenu)
		{
			this.DrawInitialScreen();
			return;
		}
		this.DrawPage();
		this.busy = false;
	}

	public void Save()
    {
		ReInput.userDataStore.Save();
	}
	/// <summary>
	/// Open runs first, so showMenu is always true when the Pause check starts. Pause is read only
	/// during Layout, so one press is handled once per frame rather than once per GUI event. The
	/// press saves and closes the menu for the rest of this pass only.
	/// </summary>
	private void HandleMenuControl()
	{
		this.Open();
		if (Event.current.type == EventType.Layout)
		{
			if (((player.GetButtonDown("Pause"))))
			{
				if (this.showMenu)
				{
					ReInput.userDataStore.Save();
					this.Close();
					return;
				}
				this.Open();
			}
		}
	}

	/// <summary>
	/// Clears the selections, the queue and any running capture before hiding.
	/// </summary>
	private void Close()
	{
		this.ClearWorkingVars();
		this.showMenu = false;
	}

	private void Open()
	{
		this.showMenu = true;
	}


	/// <summary>
	/// Looks up the first element bound to Pause for player 0 and discards the result; nothing is
	/// drawn.
	/// </summary>
	private void DrawInitialScreen()
	{
		ReInput.players.GetPlayer(0).controllers.maps.GetFirstElementMapWithAction("Pause", true);
	}

	/// <summary>
	/// The draw steps feed each other in this order. The player step sets selectedPlayer, and the
	/// controller step sets selectedController and clears the map. The category step then picks the
	/// category and map, and the action step reads that map to fill the labels.
	/// </summary>
	private void DrawPage()
	{
		// Joystick layouts need a joystick, so one is picked now; the whole page is skipped while
		// none is connected.
		if ((tipoControl == TipoControl.Mando || tipoControl == TipoControl.Volante) && joystickActivo == null)
		{
			CambiarDeJoystick(true);
			if (joystickActivo == null)
				return;
		}
		this.DrawPlayerSelector();
		this.DrawJoystickSelector();
		this.DrawControllerSelector();
		this.DrawMapCategories();
		this.DrawCategoryActions();
	}

	/// <summary>
	/// When any player exists, this settles on player 0. If the cached player differs, the
	/// controller and category selection are cleared so they are built again for it.
	/// </summary>
	private void DrawPlayerSelector()
	{
		if (ReInput.players.allPlayerCount == 0)
			return;

		this.selectedPlayer = ReInput.players.GetPlayer(0);
		if (this.selectedPlayer == null) this.selectedPlayer = this.player;
		
		bool oldValue = (this.player == this.selectedPlayer);
		bool newValue = true;
		if (newValue != oldValue)
		{
			if (newValue)
			{
				this.selectedPlayer = this.player;
				this.selectedController.Clear();
				this.selectedMapCategoryId = -1;
			}
		}
	}
	/// <summary>
	/// When set, the next DrawJoystickSelector pass removes every joystick from the player, clears
	/// the map selection and resets this flag.
	/// </summary>
	private bool cambioDeJoystick;
    /// <summary>
    /// With inicio true the index is only range-checked; with false it first goes up by one.
    /// Example: with two joysticks and index 1, pressing T gives 2, which wraps to 0. With no
    /// joysticks the index stays 0 and joystickActivo becomes null.
    /// </summary>
    public void CambiarDeJoystick(bool inicio)
    {
		if (!inicio)
		{
			joystickActual++;
		}
		if (joystickActual >= ReInput.controllers.GetJoysticks().Length)
		{
			joystickActual = 0;
		}
		Joystick[] joysticksConectados = ReInput.controllers.GetJoysticks();
		joystickActivo = joystickActual < joysticksConectados.Length ? joysticksConectados[joystickActual] : null;
		
	}
	/// <summary>
	/// IMGUI toggles for joystick assignment. The None toggle shows as on while the player has no
	/// joysticks, and flipping it removes all of them; a joystick toggle queues an assign or
	/// unassign change when its state flips.
	/// </summary>
	private void DrawJoystick5Selector()
	{
		bool oldValue = (this.selectedPlayer != null ? this.selectedPlayer.controllers.joystickCount : 0) == 0; // get the old value before drawing
		bool newValue = GUILayout.Toggle(oldValue, "None", "Button", new GUILayoutOption[]
		{
			GUILayout.ExpandWidth(false)
		});

		if (newValue != oldValue)
		{
			this.selectedPlayer.controllers.ClearControllersOfType(ControllerType.Joystick);
			this.ControllerSelectionChanged();
		}

		if (this.selectedPlayer != null)
		{
			foreach (Joystick joystick in ReInput.controllers.Joysticks)
			{
				oldValue = this.selectedPlayer.controllers.ContainsController(joystick);
				newValue = GUILayout.Toggle(oldValue, joystick.name, "Button", new GUILayoutOption[]
				{
					GUILayout.ExpandWidth(false)
				});

				if (newValue != oldValue)
				{
					this.EnqueueAction(new RemapingControles.JoystickAssignmentChange(this.selectedPlayer.id, joystick.id, newValue));
				}
			}
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Puts the active joystick's name on the switch button and queues an assignment of the edited
	/// controller to the player. Keyboard layouts use the keyboard and the others use the active
	/// joystick, and a new entry is queued on every GUI event.
	/// </summary>
	private void DrawJoystickSelector()
    {
		if (tipoControl != TipoControl.Teclado && tipoControl != TipoControl.TecladoMano)
		{
			textoBotonCambiarJoystick.text = joystickActivo.name;
			Joystick[] joysticks = ReInput.controllers.GetJoysticks();
			// idJoy is wrapped to 0 when it points past the connected joysticks; it does not
			// choose joystickActivo.
			if (idJoy >= joysticks.Length)
			{
				idJoy = 0;
			}
        }

		bool newValue = true;
        if (cambioDeJoystick)
		{
			this.selectedPlayer.controllers.ClearControllersOfType(ControllerType.Joystick);
			this.ControllerSelectionChanged();
			cambioDeJoystick = false;
		}
        switch (tipoControl)
        {
			case TipoControl.Teclado:
				this.EnqueueAction(new RemapingControles.JoystickAssignmentChange(this.selectedPlayer.id, ReInput.controllers.Keyboard.id, newValue));
				break;

			case TipoControl.TecladoMano:
				this.EnqueueAction(new RemapingControles.JoystickAssignmentChange(this.selectedPlayer.id, ReInput.controllers.Keyboard.id, newValue));
				break;
			case TipoControl.Mando:
				this.EnqueueAction(new RemapingControles.JoystickAssignmentChange(this.selectedPlayer.id, joystickActivo.id, newValue));
				break;
			case TipoControl.Volante:
				this.EnqueueAction(new RemapingControles.JoystickAssignmentChange(this.selectedPlayer.id, joystickActivo.id, newValue));
				break;

		}
    }

    /// <summary>
    /// Looks for the connected joystick whose id equals numero. On a match it queues that
    /// joystick's assignment to the selected player and makes it the selected controller; with no
    /// match nothing changes.
    /// </summary>
    public void ActivarJoystick(int numero)
    {
		Joystick[] joysticks = ReInput.controllers.GetJoysticks();
		for (int i = 0; i < joysticks.Length; i++)
		{
			if (joysticks[i].id == numero)
			{
				this.EnqueueAction(new RemapingControles.JoystickAssignmentChange(this.selectedPlayer.id, ReInput.controllers.Joysticks[numero].id, true));


				this.selectedController.Set(joysticks[i].id, ControllerType.Joystick);
			}
		}
	}


	/// <summary>
	/// Shows the container for the current mode and selects its controller: the Keyboard type with
	/// id 0 for both keyboard modes, and the active joystick for gamepad and wheel.
	/// </summary>
	private void DrawControllerSelector()
	{
        if (this.selectedPlayer == null)
		{
			return;
		}
		ReInput.controllers.GetJoysticks();
        switch (tipoControl)
        {
            case TipoControl.Teclado:
				teclado.Contenedor.SetActive(true);
				// Without VR the look-back entry is shown instead of the camera reset entry, and
				// with VR the reverse. Both children are found by path, so Textos/ResetCamera and
				// Textos/MirarAtras must exist under each container.
				if (Config.juegoSinVR)
				{
					teclado.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(false);
					teclado.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(true);
				}
                else
                {
					teclado.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(true);
					teclado.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(false);
				}
				this.selectedController.Set(0, ControllerType.Keyboard);
				// This clears the map selection, so DrawMapCategories must run after it in the
				// same pass to set selectedMap again.
				this.ControllerSelectionChanged();

				break;

			case TipoControl.TecladoMano:
				teclado.Contenedor.SetActive(true);
				if (Config.juegoSinVR)
				{
					teclado.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(false);
					teclado.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(true);
				}
				else
				{
					teclado.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(true);
					teclado.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(false);
				}
				this.selectedController.Set(0, ControllerType.Keyboard);
				this.ControllerSelectionChanged();

				break;

			case TipoControl.Mando:
				mandoVolante.Contenedor.SetActive(true);
				if (Config.juegoSinVR)
				{
					mandoVolante.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(false);
					mandoVolante.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(true);
				}
				else
				{
					mandoVolante.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(true);
					mandoVolante.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(false);
				}
				this.selectedController.Set(joystickActivo.id, ControllerType.Joystick);
				ControllerSelectionChanged();
				break;
			case TipoControl.Volante:
				mandoVolante.Contenedor.SetActive(true);
				if (Config.juegoSinVR)
				{
					mandoVolante.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(false);
					mandoVolante.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(true);
				}
                else
                {
					mandoVolante.Contenedor.transform.Find("Textos/ResetCamera").gameObject.SetActive(true);
					mandoVolante.Contenedor.transform.Find("Textos/MirarAtras").gameObject.SetActive(false);
				}
				this.selectedController.Set(joystickActivo.id, ControllerType.Joystick);
				ControllerSelectionChanged();
				break;

		}
	}
	public bool listadoInputs;
	/// <summary>
	/// Chooses the edited map by position among the user-assignable map categories, in the order
	/// Rewired lists them: index 2 for Teclado, 3 for TecladoMano and 1 for Mando and Volante. The
	/// list must fit the five slots of vectorMapa and reach the chosen index.
	/// </summary>
	private void DrawMapCategories()
	{
		if (this.selectedPlayer == null)
            return;
		if (!this.selectedController.hasSelection)
            return;

		InputMapCategory[] vectorMapa = new InputMapCategory[5];
		int numeroMap = 0; 
		foreach (InputMapCategory mapCategory in ReInput.mapping.UserAssignableMapCategories)
        {
			vectorMapa[numeroMap] = mapCategory;
			numeroMap++;
        }

        switch (tipoControl)
		{
			case TipoControl.Teclado:
				selectedMapCategoryId = vectorMapa[2].id;
				break;

			case TipoControl.TecladoMano:
				selectedMapCategoryId = vectorMapa[3].id;
				break;
			case TipoControl.Mando:
				int vidaMap = vectorMapa[1].id;
				this.selectedMapCategoryId = vidaMap;
				break;
			case TipoControl.Volante:
				selectedMapCategoryId = vectorMapa[1].id;
				break;
		}
		
		
		// First map of that category for the selected controller. When there is none,
		// DrawCategoryActions returns early.
		this.selectedMap = this.selectedPlayer.controllers.maps.GetFirstMapInCategory(this.selectedController.type, this.selectedController.id, this.selectedMapCategoryId);
	}

	/// <summary>
	/// Actions of the Default action category in listing order, capped at 19. Slots past the number
	/// found keep their earlier contents.
	/// </summary>
	public InputAction[] accion = new InputAction[19];
	/// <summary>
	/// Bindings of selectedMap, grouped in the order of accion and rebuilt on each pass.
	/// </summary>
	public ActionElementMap[] elemento = new ActionElementMap[25];
	/// <summary>
	/// Binding shown in each UI slot, indexed like botones. Empty slots hold a marker with actionId
	/// -1, which CambiarInput reads to choose between replacing and adding.
	/// </summary>
	public ActionElementMap[] elementoRepo = new ActionElementMap[14];

	public RemapingControles.BotonesControles mandoVolante;
	public RemapingControles.BotonesControles teclado;
	/// <summary>
	/// Action id each UI slot binds when it is empty; filled by RelacionarAccionBoton.
	/// </summary>
	public int[] relacionAccionElemento = new int[21];
	public Dictionary<int, int> inputMandoVolante = new Dictionary<int, int>();
    /// <summary>
    /// Rebuilds the slot table and labels from selectedMap. It gathers the actions, maps slots to
    /// actions and collects the map's bindings in action order. Unless a capture is running, it
    /// then blanks every slot and places each binding by its action id.
    /// </summary>
    private void DrawCategoryActions()
    {
		if (this.selectedPlayer == null)
            return;
		if (this.selectedMapCategoryId < 0)
            return;
		if (this.selectedMap == null)
            return;
		InputMapCategory inputMapCategory = ReInput.mapping.GetMapCategory(this.selectedMapCategoryId);
		if (inputMapCategory == null)
			return;
		// Actions come from the action category named Default; if it is missing, the pass ends
		// with no labels changed.
		InputCategory inputCategory = ReInput.mapping.GetActionCategory("Default");
		if (inputCategory == null)
			return;

		int contador = 0;
		foreach (InputAction accionMap in ReInput.mapping.ActionsInCategory(inputCategory.id))
		{
			if (contador < accion.Length)
			{
				accion[contador] = accionMap;
				contador++;
			}
		}
		RelacionarAccionBoton();
		// New objects are created on every pass, so bindings from an earlier map or pass do not
		// linger.
		for (int i = 0; i < elemento.Length; i++)
		{
			elemento[i] = new ActionElementMap();
		}
		int v = 0;
		for (int i = 0; i < accion.Length; i++)
		{
			InputAction act = accion[i];
			// An action with several bindings fills several consecutive entries.
			foreach (ActionElementMap actionMap in selectedMap.AllMaps)
			{
				if(actionMap.actionId == act.id && v <= 25)
				{
					elemento[v] = actionMap;
					v++;
				}
			}
			
		}
		// While listening, the label shows the text set in DrawActionAssignmentButton; a rebuild
		// here would overwrite it on the next GUI event.
		if (!listening)
		{
			// One shared marker with actionId -1 stands for an empty slot in every position of
			// elementoRepo.
			ActionElementMap actionElementMepRepo = new ActionElementMap();
			actionElementMepRepo.actionId = -1;
			for (int i = 0; i < mandoVolante.botones.Length; i++)
            {
				mandoVolante.botones[i].text = "";
				elementoRepo[i] = actionElementMepRepo;
			}
			for (int i = 0; i < teclado.botones.Length; i++)
			{
				teclado.botones[i].text = "";
				elementoRepo[i] = actionElementMepRepo;
			}
			// Gamepad and wheel layout, one slot per action. Actions 0, 2, 4, 6, 7 and 8 take
			// slots 0 to 5, 16 takes slot 6, 18 slot 7 and 17 slot 8, while actions 1, 3 and 5 get
			// no slot. A later binding of the same action overwrites an earlier one in its slot.
			if (tipoControl != TipoControl.Teclado && tipoControl != TipoControl.TecladoMano)
            {
				for (int i = 0; i < elemento.Length; i++)
				{
					switch (elemento[i].actionId)
					{
						case 0:
							elementoRepo[0] = elemento[i];
							mandoVolante.botones[0].text = elemento[i].elementIdentifierName;
							continue;
						case 1:
							continue;
						case 2:
							elementoRepo[1] = elemento[i];
							mandoVolante.botones[1].text = elemento[i].elementIdentifierName;
							continue;
						case 3:
							continue;
						case 4:
							elementoRepo[2] = elemento[i];
							mandoVolante.botones[2].text = elemento[i].elementIdentifierName;
							continue;
						case 5:
							continue;
						case 6:
							elementoRepo[3] = elemento[i];
							mandoVolante.botones[3].text = elemento[i].elementIdentifierName;
							continue;
						case 7:
							elementoRepo[4] = elemento[i];
							mandoVolante.botones[4].text = elemento[i].elementIdentifierName;
							continue;
						case 8:
							elementoRepo[5] = elemento[i];
							mandoVolante.botones[5].text = elemento[i].elementIdentifierName;
							continue;
						case 16:
							elementoRepo[6] = elemento[i];
							mandoVolante.botones[6].text = elemento[i].elementIdentifierName;
							continue;
						case 17:
							elementoRepo[8] = elemento[i];
							mandoVolante.botones[8].text = elemento[i].elementIdentifierName; 
							continue;
						case 18:
							elementoRepo[7] = elemento[i];
							mandoVolante.botones[7].text = elemento[i].elementIdentifierName;
							continue;
					}
				}
			}
            else if (tipoControl == TipoControl.Teclado)
            {

				// Keyboard layout: actions 0, 17 and 18 take two slots each, told apart by the
				// binding's descriptive name. For example, a binding of action 18 named Direccion
				// Lanzamiento X - goes to slot 8 and any other binding of it to slot 9. Action 5
				// gets slot 12.
				for (int i = 0; i < elemento.Length; i++)
				{
					switch (elemento[i].actionId)
					{
						case 0:
							if (elemento[i].actionDescriptiveName == "Giro Volante Izquierda")
							{
								elementoRepo[0] = elemento[i];
								teclado.botones[0].text = elemento[i].elementIdentifierName;
							}
							else
                            {
								elementoRepo[1] = elemento[i];
								teclado.botones[1].text = elemento[i].elementIdentifierName;
							}
							continue;
						case 1:
							continue;
						case 2:
							elementoRepo[2] = elemento[i];
							teclado.botones[2].text = elemento[i].elementIdentifierName;
							continue;
						case 3:
							continue;
						case 4:
							elementoRepo[3] = elemento[i];
							teclado.botones[3].text = elemento[i].elementIdentifierName;
							continue;
						case 5:
							elementoRepo[12] = elemento[i];
							teclado.botones[12].text = elemento[i].elementIdentifierName;
							continue;
						case 6:
							elementoRepo[4] = elemento[i];
							teclado.botones[4].text = elemento[i].elementIdentifierName;
							continue;
						case 7:
							elementoRepo[5] = elemento[i];
							teclado.botones[5].text = elemento[i].elementIdentifierName;
							continue;
						case 8:
							elementoRepo[6] = elemento[i];
							teclado.botones[6].text = elemento[i].elementIdentifierName;
							continue;
						case 16:
							elementoRepo[7] = elemento[i];
							teclado.botones[7].text = elemento[i].elementIdentifierName;
							continue;
						case 17:
							if (elemento[i].actionDescriptiveName == "Direccion Lanzamiento Y -")
							{
								elementoRepo[10] = elemento[i];
								teclado.botones[10].text = elemento[i].elementIdentifierName;
							}
							else
							{
								elementoRepo[11] = elemento[i];
								teclado.botones[11].text = elemento[i].elementIdentifierName;
							}
							continue;
						case 18:
							if (elemento[i].actionDescriptiveName == "Direccion Lanzamiento X -")
							{
								elementoRepo[8] = elemento[i];
								teclado.botones[8].text = elemento[i].elementIdentifierName;
							}
							else
							{
								elementoRepo[9] = elemento[i];
								teclado.botones[9].text = elemento[i].elementIdentifierName;
							}
							continue;
					}
				}
			}
            else if (tipoControl == TipoControl.TecladoMano)
            {

				// TecladoMano uses exactly the same slot layout as Teclado.
				for (int i = 0; i < elemento.Length; i++)
				{
					switch (elemento[i].actionId)
					{
						case 0:
							if (elemento[i].actionDescriptiveName == "Giro Volante Izquierda")
							{
								elementoRepo[0] = elemento[i];
								teclado.botones[0].text = elemento[i].elementIdentifierName;
							}
							else
							{
								elementoRepo[1] = elemento[i];
								teclado.botones[1].text = elemento[i].elementIdentifierName;
							}
							continue;
						case 1:
							continue;
						case 2:
							elementoRepo[2] = elemento[i];
							teclado.botones[2].text = elemento[i].elementIdentifierName;
							continue;
						case 3:
							continue;
						case 4:
							elementoRepo[3] = elemento[i];
							teclado.botones[3].text = elemento[i].elementIdentifierName;
							continue;
						case 5:
							elementoRepo[12] = elemento[i];
							teclado.botones[12].text = elemento[i].elementIdentifierName;
							continue;
						case 6:
							elementoRepo[4] = elemento[i];
							teclado.botones[4].text = elemento[i].elementIdentifierName;
							continue;
						case 7:
							elementoRepo[5] = elemento[i];
							teclado.botones[5].text = elemento[i].elementIdentifierName;
							continue;
						case 8:
							elementoRepo[6] = elemento[i];
							teclado.botones[6].text = elemento[i].elementIdentifierName;
							continue;
						case 16:
							elementoRepo[7] = elemento[i];
							teclado.botones[7].text = elemento[i].elementIdentifierName;
							continue;
						case 17:
							if (elemento[i].actionDescriptiveName == "Direccion Lanzamiento Y -")
							{
								elementoRepo[10] = elemento[i];
								teclado.botones[10].text = elemento[i].elementIdentifierName;
							}
							else
							{
								elementoRepo[11] = elemento[i];
								teclado.botones[11].text = elemento[i].elementIdentifierName;
							}
							continue;
						case 18:
							if (elemento[i].actionDescriptiveName == "Direccion Lanzamiento X -")
							{
								elementoRepo[8] = elemento[i];
								teclado.botones[8].text = elemento[i].elementIdentifierName;
							}
							else
							{
								elementoRepo[9] = elemento[i];
								teclado.botones[9].text = elemento[i].elementIdentifierName;
							}
							continue;
					}
				}
			}

		}

	}
	/// <summary>
	/// Builds the slot-to-action table for the current layout with the same slot positions that
	/// DrawCategoryActions uses for labels, so an empty slot still knows which action it binds.
	/// </summary>
	private void RelacionarAccionBoton()
    {
		if (tipoControl != TipoControl.Teclado && tipoControl != TipoControl.TecladoMano)
        {
			for (int i = 0; i < accion.Length; i++)
			{
				switch (accion[i].id)
				{
					case 0:
						relacionAccionElemento[0] = accion[i].id;
						continue;
					case 1:
						continue;
					case 2:
						relacionAccionElemento[1] = accion[i].id;
						continue;
					case 3:
						continue;
					case 4:
						relacionAccionElemento[2] = accion[i].id;
						continue;
					case 5:
						continue;
					case 6:
						relacionAccionElemento[3] = accion[i].id;
						continue;
					case 7:
						relacionAccionElemento[4] = accion[i].id;
						continue;
					case 8:
						relacionAccionElemento[5] = accion[i].id;
						continue;
					case 16:
						relacionAccionElemento[6] = accion[i].id;
						continue;
					case 17:
						relacionAccionElemento[8] = accion[i].id;
						continue;
					case 18:
						relacionAccionElemento[7] = accion[i].id;
						continue;
				}
			}
		}

        else
        {
			// Keyboard: the slot pairs 0 and 1, 8 and 9, and 10 and 11 each share one action.
			// CambiarInput gives slots 0, 8 and 10 the negative range and their partners the
			// positive one.
			for (int i = 0; i < accion.Length; i++)
			{
				switch (accion[i].id)
				{
					case 0:
						relacionAccionElemento[0] = accion[0].id;
						relacionAccionElemento[1] = accion[0].id;
						continue;
					case 1:
						continue;
					case 2:
						relacionAccionElemento[2] = accion[i].id;
						continue;
					case 3:
						continue;
					case 4:
						relacionAccionElemento[3] = accion[i].id;
						continue;
					case 5:
						continue;
					case 6:
						relacionAccionElemento[4] = accion[i].id;
						continue;
					case 7:
						relacionAccionElemento[5] = accion[i].id;
						continue;
					case 8:
						relacionAccionElemento[6] = accion[i].id;
						continue;
					case 16:
						relacionAccionElemento[7] = accion[i].id;
						continue;
					case 17:
						relacionAccionElemento[10] = accion[i].id;
						relacionAccionElemento[11] = accion[i].id;
						continue;
					case 18:
						relacionAccionElemento[8] = accion[i].id;
						relacionAccionElemento[9] = accion[i].id;
						continue;
				}
			}
		}
	}

	/// <summary>
	/// Entry point for a slot button. It stops any capture in progress and starts a new one for
	/// slot id: an existing binding is replaced, and an empty slot gets a new binding for the
	/// action in relacionAccionElemento.
	/// </summary>
	public void CambiarInput(int id)
	{
		CancelBinding();
		ActionElementMap aem = elementoRepo[id];
		add = false;
		bool donoInputRepetido = true;
		// An empty slot takes its action id from the slot table and switches to adding. The marker
		// is created again on the next rebuild.
		if (aem.actionId == -1)
        {
			aem.actionId = relacionAccionElemento[id];
			donoInputRepetido = false;
			add = true;
		}

		AxisRange actionRange;
		// Gamepad and wheel bind the full axis for actions 0, 17 and 18 and only the positive side
		// for the rest. On keyboard the range depends on the slot, so slot 8 binds the negative
		// side of its action and slot 9 the positive side.
		if (tipoControl != TipoControl.Teclado && tipoControl != TipoControl.TecladoMano)
		{
			if ((aem.actionId == 0) || (aem.actionId == 17) || (aem.actionId == 18))
			{
				actionRange = AxisRange.Full;
			}
			else
			{
				actionRange = AxisRange.Positive;
			}
		}
		else
        {
			if ((id == 0 || id == 8 || id == 10))
			{
				actionRange = AxisRange.Negative;
			}
			else
            {
				actionRange = AxisRange.Positive;
			}
		}

		// Passing the existing binding makes the mapper replace it; passing null adds a new one.
		if (donoInputRepetido)
		{
			this.DrawActionAssignmentButton(aem.actionId, aem, this.selectedMap, actionRange, id);
		}
		else
		{
			this.DrawActionAssignmentButton(aem.actionId, null, this.selectedMap, actionRange, id);
		}
	}

	private PantallaBotones pB;
	public ControladorPanelControles cPC;
	public ControladorMenuOpciones cmo;

	/// <summary>
	/// Restores the default maps for the controller type of the current layout and saves at once.
	/// Keyboard and joystick maps are loaded separately, so resetting one leaves the other as it
	/// was.
	/// </summary>
	public void ResetBindings()
    {
        switch (tipoControl)
        {
			case TipoControl.Teclado:
				this.player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
				break;

			case TipoControl.TecladoMano:
				this.player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
				break;
			case TipoControl.Mando:
				this.player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
				break;
			case TipoControl.Volante:
				this.player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
				break;

		}
		ReInput.userDataStore.Save();
	}

	/// <summary>
	/// Aborts a capture in progress; CambiarInput calls this first so only one capture runs at a
	/// time.
	/// </summary>
	public void CancelBinding()
	{
		this.inputMapper.Stop();
	}

	/// <summary>
	/// Raised when the captured input is already bound elsewhere. A protected binding is never
	/// taken and the capture is canceled; otherwise the old binding is replaced. Either way the
	/// capture stops and the data is saved.
	/// </summary>
	private void OnInputConflict(InputMapper.ConflictFoundEventData data)
	{
		if (data.isProtected)
		{
			data.responseCallback(InputMapper.ConflictResponse.Cancel);
			this.inputMapper.Stop();
		}
		else
		{
			data.responseCallback(InputMapper.ConflictResponse.Replace);
		}
		ActivarUIMap();
		this.inputMapper.Stop();
		ReInput.userDataStore.Save();
	}

    /// <summary>
    /// Shows the listening text on the slot's label, remembers the two background objects beside it
    /// and starts the mapper on the selected map.
    /// </summary>
    private void DrawActionAssignmentButton(int actionid, ActionElementMap aem, ControllerMap controllerMap, AxisRange actionRange, int id)
	{
        if (tipoControl != TipoControl.Teclado && tipoControl != TipoControl.TecladoMano)
        {
			mandoVolante.botones[id].text = LanguageManager.instance.DameTexto("#Listening") + " " + joystickActivo.name;
			// Both backgrounds are found by position: under the first child of the label's
			// grandparent, child 1 is the focus background and child 2 the listening one. The
			// button prefab must keep that order.
			listeningFondo = mandoVolante.botones[id].transform.parent.parent.GetChild(0).GetChild(2).gameObject;
			focusFondo = mandoVolante.botones[id].transform.parent.parent.GetChild(0).GetChild(1).gameObject;
		}
		else
        {
			teclado.botones[id].text = LanguageManager.instance.DameTexto("#Listening");
			listeningFondo = teclado.botones[id].transform.parent.parent.GetChild(0).GetChild(2).gameObject;
			focusFondo = teclado.botones[id].transform.parent.parent.GetChild(0).GetChild(1).gameObject;
		}

		InputMapper.Context context = new InputMapper.Context();
		context.actionId = actionid;
		context.controllerMap = controllerMap;
		context.actionRange = actionRange;
		// Null here means a new binding is added; otherwise this binding is replaced.
		context.actionElementMapToReplace = aem;

		// Start listening
		this.inputMapper.Start(context);
		this.startListening = true;
	}
	/// <summary>
	/// Runs when the mapper starts. It swaps to the listening background, pauses the label rebuild
	/// and turns off the UI map so the input being captured does not also move through the menu.
	/// </summary>
	private void IniciamosListening(InputMapper.StartedEventData data)
	{
		Debug.Log("Entro en iniciar listening.");
		listeningFondo.SetActive(true);
		focusFondo.SetActive(false);
		listening = true;
		player.controllers.maps.SetMapsEnabled(false, "UI");
	}
	/// <summary>
	/// Runs whenever the mapper reports that it stopped, and restores the visuals through
	/// ActivarUIMap.
	/// </summary>
	private void ParamosListening(InputMapper.StoppedEventData data)
	{
		inputMapper.Stop();
		StartCoroutine(ActivarUIMap());
	}

	/// <summary>
	/// The UI map comes back 0.3 seconds after the visuals, so the press that was just captured is
	/// not also read as a menu action.
	/// </summary>
	private IEnumerator ActivarUIMap()
    {
		listeningFondo.SetActive(false);
		focusFondo.SetActive(true);
		listening = false;
		yield return new WaitForSeconds(0.3f);
		player.controllers.maps.SetMapsEnabled(true, "UI");
	}

	/// <summary>
	/// Coroutine that polls for up to about five seconds of summed frame time. A button from the
	/// edited controller stops the capture and saves the data, and setting i to 5 ends the loop.
	/// That controller is the active joystick for joystick input, otherwise the one whose id equals
	/// joystickActual. The UI map is then restored.
	/// </summary>
	private IEnumerator EfectoListening()
	{
		listeningFondo.SetActive(true);
		focusFondo.SetActive(false);
		listening = true;
		yield return new WaitForSeconds(0.1f);
		for(float i = 0; i < 5f; i = i + Time.deltaTime)
        {
			if (player.GetAnyButton())
			{
				Controller controller = player.controllers.GetLastActiveController();
				if (controller.id == (joystickActivo != null && controller.type == ControllerType.Joystick ? joystickActivo.id : joystickActual))
				{
					inputMapper.Stop();
					ReInput.userDataStore.Save();
					i = 5f;
				}
			}
			yield return null;
		}
		inputMapper.Stop();
		StartCoroutine(ActivarUIMap());
	}
    /// <summary>
    /// IMGUI Add button that queues an Add change for the action and range instead of starting the
    /// mapper directly.
    /// </summary>
    private void DrawAddActionMapButton(int playerId, InputAction action, AxisRange actionRange, ControllerSelection controller, ControllerMap controllerMap)
    {
        if (GUILayout.Button("Add...", new GUILayoutOption[]
		{
			GUILayout.ExpandWidth(false)
		}))
        {

            InputMapper.Context context = new InputMapper.Context();
            context.actionId = action.id;
            context.actionRange = actionRange;
            context.controllerMap = controllerMap;
            this.EnqueueAction(new RemapingControles.ElementAssignmentChange(RemapingControles.ElementAssignmentChangeType.Add, context));
            this.startListening = true;
        }
        GUILayout.Space(10f);
    }

    /// <summary>
    /// Marks the queued entry with this id as confirmed with the response, or as canceled when the
    /// response is Cancel. An unknown id changes nothing, and ids are unique, so at most one entry
    /// changes.
    /// </summary>
    private void DialogResultCallback(int queueActionId, RemapingControles.UserResponse response)
	{
		foreach (RemapingControles.QueueEntry entrada in this.actionQueue)
		{
			if (entrada.id == queueActionId)
			{
				if (response != RemapingControles.UserResponse.Cancel)
				{
					entrada.Confirm(response);
				}
				else
				{
					entrada.Cancel();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Rect of the given size centered on the screen: for 1920x1080 and 400x200 it starts at 760,
	/// 440.
	/// </summary>
	private Rect GetScreenCenteredRect(float width, float height)
	{
		return new Rect((float)Screen.width * 0.5f - width * 0.5f, (float)Screen.height * 0.5f - height * 0.5f, width, height);
	}

	/// <summary>
	/// Null entries are ignored. Setting GUI.enabled to false greys out every IMGUI control drawn
	/// later in the current pass.
	/// </summary>
	private void EnqueueAction(RemapingControles.QueueEntry entry)
	{
		if (entry == null)
		{
			return;
		}
		this.busy = true;
		GUI.enabled = false;
		this.actionQueue.Enqueue(entry);
	}

	/// <summary>
	/// A new controller makes the chosen category and map stale.
	/// </summary>
	private void ControllerSelectionChanged()
	{
		this.ClearMapSelection();
	}

	private void ClearControllerSelection()
	{
		this.selectedController.Clear();
		this.ClearMapSelection();
	}

	private void ClearMapSelection()
	{
		this.selectedMapCategoryId = -1;
		this.selectedMap = null;
	}

	/// <summary>
	/// Leaves initialized false; Initialize sets it true right after calling this.
	/// </summary>
	private void ResetAll()
	{
		this.ClearWorkingVars();
		this.initialized = false;
		this.showMenu = false;
	}

	/// <summary>
	/// Needs actionQueue and selectedController to exist. Stopping the mapper also drops any
	/// capture in progress.
	/// </summary>
	private void ClearWorkingVars()
	{
		this.selectedPlayer = null;
		this.ClearMapSelection();
		this.selectedController.Clear();
		this.actionScrollPos = default(Vector2);
		this.actionQueue.Clear();
		this.busy = false;
		this.startListening = false;
		this.conflictFoundEventData = null;

		this.inputMapper.Stop();
	}

    /// <summary>
    /// Loads saved data for a newly connected controller: per player for each player holding it,
    /// otherwise as unassigned controller data.
    /// </summary>
    private void JoystickConnected(ControllerStatusChangedEventArgs args)
    {
        if (ReInput.controllers.IsControllerAssigned(args.controllerType, args.controllerId))
        {
            foreach (Player jugador in ReInput.players.AllPlayers)
            {
                if (jugador.controllers.ContainsController(args.controllerType, args.controllerId))
                {
                    ReInput.userDataStore.LoadControllerData(jugador.id, args.controllerType, args.controllerId);
                }
            }
        }
        else
        {
            ReInput.userDataStore.LoadControllerData(args.controllerType, args.controllerId);
        }
        if (ReInput.unityJoystickIdentificationRequired)
        {
            this.IdentifyAllJoysticks();
        }
    }

    /// <summary>
    /// Runs while the controller is still present, so its data can be saved before it goes. A
    /// selected controller that disconnects clears the selection, and data is saved only while
    /// showMenu is true.
    /// </summary>
    private void JoystickPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        if (this.selectedController.hasSelection && args.controllerType == this.selectedController.type && args.controllerId == this.selectedController.id)
        {
            this.ClearControllerSelection();
        }
        if (this.showMenu)
        {
            if (ReInput.controllers.IsControllerAssigned(args.controllerType, args.controllerId))
            {
                foreach (Player jugador in ReInput.players.AllPlayers)
                {
                    if (jugador.controllers.ContainsController(args.controllerType, args.controllerId))
                    {
                        ReInput.userDataStore.SaveControllerData(jugador.id, args.controllerType, args.controllerId);
                    }
                }
            }
            else
            {
                ReInput.userDataStore.SaveControllerData(args.controllerType, args.controllerId);
            }
        }
    }

    /// <summary>
    /// After removal, working state is reset while the menu is shown, and joysticks are identified
    /// again when Rewired needs it.
    /// </summary>
    private void JoystickDisconnected(ControllerStatusChangedEventArgs args)
    {
        if (this.showMenu)
        {
            this.ClearWorkingVars();
        }
        if (ReInput.unityJoystickIdentificationRequired)
        {
            this.IdentifyAllJoysticks();
        }
    }

    /// <summary>
    /// Drops the stored conflict data once a capture ends.
    /// </summary>
    private void OnStopped(InputMapper.StoppedEventData data)
    {
        this.conflictFoundEventData = null;
    }

    /// <summary>
    /// Does nothing without joysticks. Otherwise it resets working state, opens the menu and queues
    /// one FallbackJoystickIdentification per connected joystick.
    /// </summary>
    public void IdentifyAllJoysticks()
    {
        if (ReInput.controllers.joystickCount == 0)
        {
            return;
        }
        this.ClearWorkingVars();
        this.Open();
        foreach (Joystick joystick in ReInput.controllers.Joysticks)
        {
            this.actionQueue.Enqueue(new RemapingControles.FallbackJoystickIdentification(joystick.id, joystick.name));
        }
    }

    protected void CheckRecompile()
    {
    }

    private void RecompileWindow(int windowId)
    {
    }

    /// <summary>
    /// Base for queued work. Each entry gets a unique id and stays in state Waiting, the enum's
    /// first value, until Confirm or Cancel changes it.
    /// </summary>
    private abstract class QueueEntry
    {
        /// <summary>
        /// Static, so one counter serves every entry type and keeps counting across all entries.
        /// </summary>
        private static int uidCounter;

        public int id
        {
            get;
            protected set;
        }

        public RemapingControles.QueueActionType queueActionType
        {
            get;
            protected set;
        }

        public RemapingControles.QueueEntry.State state
        {
            get;
            protected set;
        }

        public RemapingControles.UserResponse response
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns the counter and then increments it: the first entry gets 0, the next 1.
        /// </summary>
        protected static int nextId
        {
            get
            {
                int idActual = RemapingControles.QueueEntry.uidCounter;
                RemapingControles.QueueEntry.uidCounter = idActual + 1;
                return idActual;
            }
        }

        public QueueEntry(RemapingControles.QueueActionType queueActionType)
        {
            this.id = RemapingControles.QueueEntry.nextId;
            this.queueActionType = queueActionType;
        }

        public void Confirm(RemapingControles.UserResponse response)
        {
            this.state = RemapingControles.QueueEntry.State.Confirmed;
            this.response = response;
        }

        public void Cancel()
        {
            this.state = RemapingControles.QueueEntry.State.Canceled;
        }

        public enum State
        {
            Waiting,
            Confirmed,
            Canceled
        }
    }
    private class JoystickAssignmentChange : RemapingControles.QueueEntry
    {
        public int playerId
        {
            get;
            private set;
        }

        public int joystickId
        {
            get;
            private set;
        }

        public bool assign
        {
            get;
            private set;
        }

        public JoystickAssignmentChange(int newPlayerId, int joystickId, bool assign) : base(RemapingControles.QueueActionType.JoystickAssignment)
        {
            this.playerId = newPlayerId;
            this.joystickId = joystickId;
            this.assign = assign;
        }
    }

    private class ElementAssignmentChange : RemapingControles.QueueEntry
    {
        public RemapingControles.ElementAssignmentChangeType changeType
        {
            get;
            set;
        }

        public InputMapper.Context context
        {
            get;
            private set;
        }

        public ElementAssignmentChange(RemapingControles.ElementAssignmentChangeType changeType, InputMapper.Context context) : base(RemapingControles.QueueActionType.ElementAssignment)
        {
            this.changeType = changeType;
            this.context = context;
        }

        public ElementAssignmentChange(RemapingControles.ElementAssignmentChange other) : this(other.changeType, other.context.Clone())
        {
        }
    }

    /// <summary>
    /// Queued by IdentifyAllJoysticks for each connected joystick and carries that joystick's id
    /// and name.
    /// </summary>
    private class FallbackJoystickIdentification : RemapingControles.QueueEntry
    {
        public int joystickId
        {
            get;
            private set;
        }

        public string joystickName
        {
            get;
            private set;
        }

        public FallbackJoystickIdentification(int joystickId, string joystickName) : base(RemapingControles.QueueActionType.FallbackJoystickIdentification)
        {
            this.joystickId = joystickId;
            this.joystickName = joystickName;
        }
    }

    /// <summary>
    /// Calibration job for one joystick; selectedElementIdentifierId -1 means no element has been
    /// chosen yet.
    /// </summary>
    private class Calibration : RemapingControles.QueueEntry
    {
        public Player player
        {
            get;
            private set;
        }

        public ControllerType controllerType
        {
            get;
            private set;
        }

        public Joystick joystick
        {
            get;
            private set;
        }

        public CalibrationMap calibrationMap
        {
            get;
            private set;
        }

        public int selectedElementIdentifierId;

        public bool recording;

        public Calibration(Player player, Joystick joystick, CalibrationMap calibrationMap) : base(RemapingControles.QueueActionType.Calibrate)
        {
            this.player = player;
            this.joystick = joystick;
            this.calibrationMap = calibrationMap;
            this.selectedElementIdentifierId = -1;
        }
    }
}
