/*
 * Keeps one InputManager alive across scene loads and defines the data types that describe the
 * connected input devices. Awake keeps the first instance in the static field and destroys any
 * later copy. A Dispositivo value bundles the active input configuration, two JoyInput entries,
 * four axis indexes, six axis name strings and a sensor kind. The two enums list the device roles
 * and sensor families that these structs use.
 */
using UnityEngine;

public class InputManager : MonoBehaviour 
{
	public static InputManager instance;

	public ForcesController forceController;
	public Dispositivo dispositivo;

	public TipoSensores tipoDeSensoresProvisionales = TipoSensores.ninguno;

	void Awake()
	{
		// A second copy destroys its whole GameObject and returns before touching instance, so the
		// first instance and its references stay in place.
		if(instance != null && instance != this) 
		{
			Destroy(gameObject);
			return;
		}

		instance = this;

		DontDestroyOnLoad(this);

		// Set on every surviving Awake, so any value assigned in the inspector is overwritten.
		tipoDeSensoresProvisionales = TipoSensores.ninguno;
	}

	public struct JoyInput
	{
		public bool existe;
		public string name;
		public int joyNumber;

		public DispositivosPosibles soyTipo;
		public TipoSensores tipoSensor;

		public JoyInput(bool _existe, string nombre, int num, DispositivosPosibles tipo, TipoSensores tipoDeSensor)
		{
			existe = _existe;
			name = nombre;
			joyNumber = num;
			soyTipo = tipo;
			tipoSensor = tipoDeSensor;
		}
	}

	public struct Dispositivo
	{
		public Config.ConfigsInput jugandoConInput;

		public JoyInput dis1;
		public JoyInput dis2;
		
		public int indexMovHorizontal;
		public int indexMovVertical;
		public int indexJoyDerHorizontal;
		public int indexJoyDerVertical;

		public string inputHorIzqStr;
		public string inputVerIzqStr;
		public string inputGasStr;
		public string inputFrenoStr;
		public string inputHorDerStr;
		public string inputVerDerStr;

		public TipoSensores tipoDeSensor;

		/// <summary>
		/// Assigns every field directly; the parameter named verIzq fills inputVerDerStr.
		/// </summary>
		public Dispositivo(Config.ConfigsInput jugandoConInput_, int indexMovHorizontal_ ,int indexMovVertical_, int indexJoyDerHorizontal_, int indexJoyDerVertical_, JoyInput dis1_, JoyInput dis2_, string hor, string ver, string gas, string freno, string horDer, string verIzq, TipoSensores tipoSensor)
		{
			jugandoConInput = jugandoConInput_;

			indexMovHorizontal = indexMovHorizontal_;
			indexMovVertical = indexMovVertical_;
			indexJoyDerHorizontal = indexJoyDerHorizontal_;
			indexJoyDerVertical = indexJoyDerVertical_;

			dis2 = dis2_;
			dis1 = dis1_;

			inputHorIzqStr = hor;
			inputVerIzqStr = ver;
			inputGasStr = gas;
			inputFrenoStr = freno;

			inputHorDerStr = horDer;
			inputVerDerStr = verIzq;
			tipoDeSensor = tipoSensor;
		}
	}

	public enum DispositivosPosibles
	{ 
		volante,
		SensorDerecho,
		SensorIzquierdo,
		mando,
		rudder,
		teclado,
		tracker
	}

	public enum TipoSensores
	{
		vive,
		oculus,
		index,
		cosmos,
		wmr,
		ninguno,
		mandoXbox,
		mandoSwitch,
		mandoSteam,
		tracker
	}
}
