/*
 * A Unity component that equips race cars in the workshop. It builds a catalogue of named wheel
 * setups and attaches wheel prefabs to car transforms. It maps each car to a team, then picks that
 * team's pilot material or helmet. It spawns drift particles, switches accessory meshes on and
 * off, and turns a difficulty value into the car's physics stats. Start must run first: it fills
 * the wheel list, creates the stats manager and loads the special helmet names. Stats flow in this
 * order: ActualizarIndiceMejorasParaEstaDificultad sets the shared base and index fields and
 * writes the totals into the car controller. ActualizarStats then copies those totals into the
 * fields that drive the physics.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/*
	GESTOR DE MEJORAS DEL TALLER:
	- GESTIONA LAS SELECCIONES DE RUEDAS
	- GESTIONA LAS SELECCIONES DE ACCESORIOS
	- GESTIONA LOS MATERIALES Y CASCOS DE LOS PILOTOS
*/

public class GestorMejorasTaller : MonoBehaviour
{

	#region  PUBLICS

	/// <summary>
	/// Searched by PonmeLasParticulasDeDerrape. Only each entry's tipoParticulaDerrape is read, to
	/// check that a type is configured; the prefab itself is loaded by the type's name.
	/// </summary>
	public ParticulasDerrape[] particulasDeDerrape = new ParticulasDerrape[0];

	/// <summary>
	/// Scanned by team in DameMaterialDeMiEquipo and DameMiCasco. Both loops read indices up to one
	/// fewer than the number of Equipos names, so the array needs at least that many entries or an
	/// index error is thrown.
	/// </summary>
	public Equipo[] equipos = new Equipo[0];

	/// <summary>
	/// Replaced by CargarCascosEspeciales in Start, so values set in the inspector do not survive.
	/// Entry i is the helmet for idCasco i + 2.
	/// </summary>
	public string[] cascosEspeciales = new string[11];

	#endregion

	#region PRIVATES
	/// <summary>
	/// Created in Start. CambiarStatsBase reads it through GameManager.instance.gestorMejoras
	/// rather than through this reference.
	/// </summary>
	private ManagerStatsCoches statsManager;

	public int numeroCocheActual;

	public GameObject prefabRueda;

	/// <summary>
	/// Filled by CrearTiposDeRueda. PonmeMiRueda looks entries up by the nombre field.
	/// </summary>
	public List<ConfiguradorLlanta.Rueda> ruedas = new List<ConfiguradorLlanta.Rueda>();

	/// <summary>
	/// Current rim type for each car whose wheel can be swapped. CambiarRuedasDeAccesorios sets
	/// these, and CrearTiposDeRueda reads them when it builds the list.
	/// </summary>
	private ConfiguradorLlanta.tipoDeLlanta llantaBMW = ConfiguradorLlanta.tipoDeLlanta.bmw;
	private ConfiguradorLlanta.tipoDeLlanta llantaAlfaRomeo = ConfiguradorLlanta.tipoDeLlanta.alfaRomeo;
	private ConfiguradorLlanta.tipoDeLlanta llantaBugatti = ConfiguradorLlanta.tipoDeLlanta.estrella;
	private ConfiguradorLlanta.tipoDeLlanta llantaCitroen2Caballos = ConfiguradorLlanta.tipoDeLlanta.retroRayaNegra;
	private ConfiguradorLlanta.tipoDeLlanta llantaCompeticion = ConfiguradorLlanta.tipoDeLlanta.estrella;
	private ConfiguradorLlanta.tipoDeLlanta llantaEscarabajo = ConfiguradorLlanta.tipoDeLlanta.retroRayaNegra;
	private ConfiguradorLlanta.tipoDeLlanta llantaFurgo = ConfiguradorLlanta.tipoDeLlanta.retro;
	private ConfiguradorLlanta.tipoDeLlanta llantaGullwing = ConfiguradorLlanta.tipoDeLlanta.retro;
	private ConfiguradorLlanta.tipoDeLlanta llantaJaguar = ConfiguradorLlanta.tipoDeLlanta.estrella;
	private ConfiguradorLlanta.tipoDeLlanta llantaMercedes = ConfiguradorLlanta.tipoDeLlanta.estrella;
	private ConfiguradorLlanta.tipoDeLlanta llantaMini = ConfiguradorLlanta.tipoDeLlanta.estrella;




	private ConfiguradorLlanta.tipoDeLlanta llantaF1_Caballino = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_Camel = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_Eagle = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_Gallus = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_German = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_GrandToro = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_McAlien = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_MiniToro = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_Olive = ConfiguradorLlanta.tipoDeLlanta.F1;
	private ConfiguradorLlanta.tipoDeLlanta llantaF1_Snake = ConfiguradorLlanta.tipoDeLlanta.F1;

	/// <summary>
	/// Has no initializer, so it holds the enum's zero value until CambiarRuedasDeAccesorios is
	/// called for Coches.McLaren.
	/// </summary>
	private ConfiguradorLlanta.tipoDeLlanta llantaMcLaren;

	/// <summary>
	/// Filled by CambiarStatsBase from the car's base data. velocidadBase and motorBase already
	/// carry a 1.5 multiplier.
	/// </summary>
	private float velocidadBase;
	private float motorBase;
	private float frenosBase;
	private float pesoBase;
	private float neumaticosBase;

	/// <summary>
	/// Each index is the adjusted difficulty minus a fixed offset: 20 for speed, motor and weight,
	/// 25 for brakes and tires. The Actualizar* methods turn these into percentage-like
	/// adjustments.
	/// </summary>
	private float indiceMejoraVelocidad;
	private float indiceMejoraMotor;
	private float indiceMejoraPeso;
	private float indiceMejoraFrenos;
	private float indiceMejoraNeumaticos;

	/// <summary>
	/// Rebuilds the catalogue from scratch. Clearing first keeps repeated calls from adding
	/// duplicates. The names must match exactly what callers pass to PonmeMiRueda.
	/// </summary>
	public void CrearTiposDeRueda()
	{
		ruedas.Clear();
		// Entries built from the llanta fields take the value those fields hold right now, since
		// an enum is copied by value. A later accessory swap only shows up after this method runs
		// again.
		ruedas.Add(new ConfiguradorLlanta.Rueda("AlfaRomeo", ConfiguradorLlanta.colores.azulClaro, llantaAlfaRomeo));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Bmw", ConfiguradorLlanta.colores.azulClaro, llantaBMW));
		// Cars added with a literal rim type cannot be changed by CambiarRuedasDeAccesorios.
		ruedas.Add(new ConfiguradorLlanta.Rueda("Kart", ConfiguradorLlanta.colores.ninguno, ConfiguradorLlanta.tipoDeLlanta.kart));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Mustang", ConfiguradorLlanta.colores.azulOscuro, ConfiguradorLlanta.tipoDeLlanta.estrella));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Delorean", ConfiguradorLlanta.colores.ninguno, ConfiguradorLlanta.tipoDeLlanta.ninguno));
		ruedas.Add(new ConfiguradorLlanta.Rueda("McLaren", ConfiguradorLlanta.colores.naranja, llantaMcLaren));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Competicion", ConfiguradorLlanta.colores.amarillo, llantaCompeticion));
		ruedas.Add(new ConfiguradorLlanta.Rueda("RenaultCopaTurbo", ConfiguradorLlanta.colores.amarillo, ConfiguradorLlanta.tipoDeLlanta.estrella));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Bugatti", ConfiguradorLlanta.colores.verde, llantaBugatti));
		ruedas.Add(new ConfiguradorLlanta.Rueda("JaguarCoupe", ConfiguradorLlanta.colores.verde, llantaJaguar));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Citroen2Caballos", ConfiguradorLlanta.colores.azulClaro, llantaCitroen2Caballos));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Mini", ConfiguradorLlanta.colores.azulClaro, llantaMini));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Escarabajo", ConfiguradorLlanta.colores.azulClaro, llantaEscarabajo));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Furgo", ConfiguradorLlanta.colores.azulClaro, llantaFurgo));
		ruedas.Add(new ConfiguradorLlanta.Rueda("KITT", ConfiguradorLlanta.colores.azulOscuro, ConfiguradorLlanta.tipoDeLlanta.kitt));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Lambito", ConfiguradorLlanta.colores.azulOscuro, ConfiguradorLlanta.tipoDeLlanta.estrella));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Gullwing", ConfiguradorLlanta.colores.plata, llantaGullwing));
		ruedas.Add(new ConfiguradorLlanta.Rueda("MercedesAMG", ConfiguradorLlanta.colores.plata, llantaMercedes));
		ruedas.Add(new ConfiguradorLlanta.Rueda("Ferrari", ConfiguradorLlanta.colores.rojo, ConfiguradorLlanta.tipoDeLlanta.ferrari));
		ruedas.Add(new ConfiguradorLlanta.Rueda("TestaRossa", ConfiguradorLlanta.colores.rojo, ConfiguradorLlanta.tipoDeLlanta.ferrari));

		// F1 cars use F1-specific colours. Their rim fields switch between F1 and F1_extra.
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_Caballino", ConfiguradorLlanta.colores.rojoF1, llantaF1_Caballino));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_Camel", ConfiguradorLlanta.colores.amarillaF1, llantaF1_Camel));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_Eagle", ConfiguradorLlanta.colores.naranjaF1, llantaF1_Eagle));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_Gallus", ConfiguradorLlanta.colores.azulOscuroF1, llantaF1_Gallus));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_German", ConfiguradorLlanta.colores.azulClaroF1, llantaF1_German));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_GrandToro", ConfiguradorLlanta.colores.grisF1, llantaF1_GrandToro));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_McAlien", ConfiguradorLlanta.colores.grisF1, llantaF1_McAlien));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_MiniToro", ConfiguradorLlanta.colores.azulOscuroF1, llantaF1_MiniToro));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_Olive", ConfiguradorLlanta.colores.azulOscuroF1, llantaF1_Olive));
		ruedas.Add(new ConfiguradorLlanta.Rueda("F1_Snake", ConfiguradorLlanta.colores.azulOscuroF1, llantaF1_Snake));

		ruedas.Add(new ConfiguradorLlanta.Rueda("SpinnerAzulOscuro", ConfiguradorLlanta.colores.ninguno, ConfiguradorLlanta.tipoDeLlanta.spinnerAzul));
	}

	/// <summary>
	/// Spawns and parents the wheel mesh for one wheel slot. padre must have a parent and a
	/// grandparent, because the scale check reads padre.parent.parent.name. When soyjugador is
	/// false, padre must also have LOD0 and LOD1 children.
	/// </summary>
	public void PonmeMiRueda(string nombreRueda, bool derecha, Transform padre, bool soyjugador, bool soyFormula)
	{
		// Builds the list on demand when this runs before Start has filled it. It does not rebuild
		// a non-empty list, so accessory swaps made since the last build are not picked up here.
		if (ruedas.Count == 0)
		{
			CrearTiposDeRueda();
		}

		// The slot is scaled up: 1.4 for formula cars, 1.3 otherwise. The scale is left alone when
		// the grandparent is named "Kart(Clone)". The wheel is later reset to unit local scale, so
		// it ends up at the slot's scale.
		if (soyFormula)
			padre.localScale = Vector3.one * 1.4f;
		else if (padre.parent.parent.name !=  "Kart(Clone)")
			padre.localScale = Vector3.one * 1.3f;
		// The loop does not stop at the first match. Every entry with this name gets a wheel, but
		// the names in CrearTiposDeRueda are unique, so only one matches.
		foreach (ConfiguradorLlanta.Rueda miRueda in ruedas)
		{
			if (miRueda.nombre == nombreRueda)
			{


				GameObject miRueda3D = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "RuedaPrefab");
				miRueda3D.GetComponent<ConfiguradorLlanta>().SetRueda(miRueda);
				// The player's wheel hangs straight under the slot. Other cars put the detailed
				// mesh under LOD0 so it follows their level-of-detail setup.
				if (soyjugador)
					miRueda3D.transform.SetParent(padre);
				else 
					miRueda3D.transform.SetParent(padre.transform.Find("LOD0"));


				// Left-side wheels are turned 180 degrees around the vertical axis so they face
				// outward, mirroring the right side.
				if (!derecha)
				{
					miRueda3D.transform.localEulerAngles = Vector3.up * 180;
				}
				else
				{
					miRueda3D.transform.localEulerAngles = Vector3.zero;
				}
				// SetParent keeps the world pose by default. These resets are what snap the wheel
				// onto the slot's origin, facing and scale.
				miRueda3D.transform.localPosition = Vector3.zero;
				miRueda3D.transform.localScale = Vector3.one;
				// The player keeps only the detailed mesh, so its low-detail copy is destroyed.
				// Other cars move the low-detail mesh under LOD1 to act as their distant version.
				if (soyjugador)
					Destroy(miRueda3D.GetComponent<ConfiguradorLlanta>().ruedaLow);
				else
					miRueda3D.GetComponent<ConfiguradorLlanta>().ruedaLow.transform.SetParent(padre.transform.Find("LOD1"));
			}
		}
	}

	#endregion

	#region PUBLICS


	/// <summary>
	/// Maps a car to its team. The debug override is applied before the switch, so it only survives
	/// for cars that fall to the default branch. Example: Coches.Mustang always returns EagleTeam,
	/// even with an override set. Unlisted cars get GallusTeam unless the override is set.
	/// </summary>
	public Equipos DimeMiEquipo(Coches miCoche)
	{
		Equipos equipo = Equipos.GallusTeam;
		if (Debugs.kForzarEquipoParaPiloto != Equipos.NONE) equipo = Debugs.kForzarEquipoParaPiloto;

		// Each team gets two road cars plus the F1 car of the same name. KartDeRecreativa joins
		// the Kart and Mustang in EagleTeam.
		switch (miCoche)
		{
			case Coches.AlfaRomeo:
				equipo = Equipos.SnakeTeam;
				break;
			case Coches.Bmw:
				equipo = Equipos.SnakeTeam;
				break;
			case Coches.Bugatti:
				equipo = Equipos.OliveTeam;
				break;
			case Coches.JaguarCoupe:
				equipo = Equipos.OliveTeam;
				break;
			case Coches.KITT:
				equipo = Equipos.GrandToro;
				break;
			case Coches.Lambito:
				equipo = Equipos.GrandToro;
				break;
			case Coches.Escarabajo:
				equipo = Equipos.MiniToro;
				break;
			case Coches.Furgo:
				equipo = Equipos.MiniToro;
				break;
			case Coches.Competicion:
				equipo = Equipos.GallusTeam;
				break;
			case Coches.RenaultCopaTurbo:
				equipo = Equipos.GallusTeam;
				break;
			case Coches.Delorean:
				equipo = Equipos.MCAlien;
				break;
			case Coches.McLaren:
				equipo = Equipos.MCAlien;
				break;
			case Coches.Ferrari:
				equipo = Equipos.CaballinoTeam;
				break;
			case Coches.TestaRossa:
				equipo = Equipos.CaballinoTeam;
				break;
			case Coches.Gullwing:
				equipo = Equipos.GermanTeam;
				break;
			case Coches.MercedesAMG:
				equipo = Equipos.GermanTeam;
				break;
			case Coches.Kart:
				equipo = Equipos.EagleTeam;
				break;
			case Coches.Mustang:
				equipo = Equipos.EagleTeam;
				break;
			case Coches.KartDeRecreativa:
				equipo = Equipos.EagleTeam;
				break;
			case Coches.Mini:
				equipo = Equipos.CamelTeam;
				break;
			case Coches.Citroen2Caballos:
				equipo = Equipos.CamelTeam;
				break;
			case Coches.F1_Snake:
				equipo = Equipos.SnakeTeam;
				break;
			case Coches.F1_Olive:
				equipo = Equipos.OliveTeam;
				break;
			case Coches.F1_GrandToro:
				equipo = Equipos.GrandToro;
				break;
			case Coches.F1_MiniToro:
				equipo = Equipos.MiniToro;
				break;
			case Coches.F1_Gallus:
				equipo = Equipos.GallusTeam;
				break;
			case Coches.F1_McAlien:
				equipo = Equipos.MCAlien;
				break;
			case Coches.F1_Caballino:
				equipo = Equipos.CaballinoTeam;
				break;
			case Coches.F1_German:
				equipo = Equipos.GermanTeam;
				break;
			case Coches.F1_Eagle:
				equipo = Equipos.EagleTeam;
				break;
			case Coches.F1_Camel:
				equipo = Equipos.CamelTeam;
				break;
			default:
				break;
		}

		return equipo;
	}
	/// <summary>
	/// Returns the pilot material for the first matching team. On low quality it returns the LOW
	/// material when one is assigned, and the normal material otherwise. Returns null when no
	/// scanned entry has that team.
	/// </summary>
	public Material DameMaterialDeMiEquipo(Equipos miEquipo)
	{
		// The bound is one fewer than the number of Equipos names. If the enum declared 11 names,
		// only entries 0 to 9 would be checked.
		for (int i = 0; i < (Enum.GetNames(typeof(Equipos)).Length - 1); i++)
		{
			if (equipos[i].tipoEquipo == miEquipo)
			{
				if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja && equipos[i].materialPilotoLOW != null)
				{
					return equipos[i].materialPilotoLOW;
				}
				else
				{
					return equipos[i].materialPiloto;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// An idCasco of 1 selects the team helmet at the given quality. Any other value loads a
	/// special helmet by name, and calidadDelCasco is then ignored. Example: idCasco 2 loads
	/// cascosEspeciales[0], and idCasco 12 loads cascosEspeciales[10]. Values of 0, negative values
	/// or 13 and above fall outside the array and throw.
	/// </summary>
	public GameObject DameMiCasco(Equipos miEquipo, int calidadDelCasco, int idCasco)
	{
		int idDelCasco = idCasco;
		if (idDelCasco != 1)
		{

			GameObject casco = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", cascosEspeciales[idCasco - 2]);
			MeshRenderer[] lasMeshs = casco.transform.GetComponentsInChildren <MeshRenderer>();
			
			// Renderer.material gives each renderer its own material instance. Brightening the
			// emission here therefore leaves the shared asset untouched.
			foreach(MeshRenderer mesh in lasMeshs)
			{
				Color colorAnterior = mesh.material.GetColor("_EmissionColor");
				// A linear value of 4 converted to gamma space gives a factor above 1. Multiplying
				// by it brightens each helmet's existing emission colour, and a black emission
				// stays black.
				colorAnterior = colorAnterior * (Mathf.LinearToGammaSpace(4.0f));
			
				mesh.material.SetColor("_EmissionColor", colorAnterior);
				
			}
			return casco;
		}

		for (int i = 0; i < (Enum.GetNames(typeof(Equipos)).Length - 1); i++)
		{
			if (equipos[i].tipoEquipo == miEquipo)
			{
				// The team helmet is cloned with Instantiate. The special path uses what
				// ObtenerPrefab returns directly.
				return Instantiate((GameObject)equipos[i].DarCasco(calidadDelCasco));
			}
		}
		return null;
	}

	/// <summary>
	/// Attaches drift particles of the requested type to a car and returns their controller.
	/// Returns null when the type is not present in particulasDeDerrape.
	/// </summary>
	public ControladorParticulasDerrape PonmeLasParticulasDeDerrape(GameObject coche, ControladorParticulasDerrape.TipoParticula tipoParticulaDerrape)
	{
		// COUNT marks the end of the enum rather than a real particle type, so it falls back to
		// standard.
		if (tipoParticulaDerrape == ControladorParticulasDerrape.TipoParticula.COUNT)
		{
			tipoParticulaDerrape = ControladorParticulasDerrape.TipoParticula.standard;
		}
		for (int i = 0; i < particulasDeDerrape.Length; i++)
		{
			if (particulasDeDerrape[i].tipoParticulaDerrape == tipoParticulaDerrape)
			{
				// The prefab name is the enum member's name. A bundle asset must exist under each
				// configured type name.
				GameObject miPantalla = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", tipoParticulaDerrape.ToString());
				// Setting transform.parent keeps the world pose, so the local position and
				// rotation are reset right after to centre the effect on the car.
				miPantalla.transform.parent = coche.transform;
				miPantalla.transform.localPosition = Vector3.zero;
				miPantalla.transform.localEulerAngles = Vector3.zero;

				ControladorParticulasDerrape miControlador=miPantalla.GetComponent<ControladorParticulasDerrape>();
				
				
				// The controller positions its own emitters relative to the car, so this call must
				// come after the parenting.
				miControlador.ColocarParticulasEnSuSitio(coche);

				return miControlador;
			}
		}
		return null;
	}
	#endregion


	#region PRIVADOS
	/// <summary>
	/// The wheel list, the stats manager and the special helmet names must all exist before other
	/// scripts call in. CambiarStatsBase also depends on statsManager having been created here.
	/// </summary>
	void Start()
	{
		CrearTiposDeRueda();
		statsManager = new ManagerStatsCoches();
		CargarCascosEspeciales();
	}
	#endregion

	#region IMPORTANTE

	#region ACTUALIZAR STATS
	/// <summary>
	/// Turns a difficulty value into the car's total stats and writes them into
	/// configKart.m_VehicelCtl. A null or destroyed configKart makes it return at once. This
	/// changes shared fields of this component, so calls for different cars must not be
	/// interleaved.
	/// </summary>
	public void ActualizarIndiceMejorasParaEstaDificultad(Coches coche, float dificultad, ConfiguracionKart configKart)
	{
		if (!configKart)
		{
			return;
		}
		// Seven of the F1 cars get +3 difficulty and the other three get +5. This lifts F1 stats
		// above road cars at the same setting.
		if (coche == Coches.F1_Camel ||
			coche == Coches.F1_Eagle ||
			coche == Coches.F1_Gallus ||
			coche == Coches.F1_McAlien ||
			coche == Coches.F1_MiniToro ||
			coche == Coches.F1_Olive ||
			coche == Coches.F1_Snake
			)
		{
			dificultad += 3;
		}
		if (coche == Coches.F1_German || coche == Coches.F1_Caballino || coche == Coches.F1_GrandToro)
		{
			dificultad += 5;
		}
		// AI opponents lose between 15 and 19 difficulty until the tutorial flag reaches 1;
		// Random.Range with integers excludes the upper bound. This happens before the clamp, so a
		// large drop can be raised back to -5.
		if (configKart.soyJugador == false && PersistentDataManager.GetInt("haHechoTutorial", 0) < 1)
		{
			dificultad -= UnityEngine.Random.Range(15, 20);
		}
		// Only AI cars are clamped to -5 through 30; player values are not bounded. The turbo
		// modifier runs linearly from 0.5 at -5 to 1.5 at 30. Example: difficulty 12.5 gives (17.5
		// / 35) + 0.5 = 1.0.
		if(!configKart.soyJugador)
		{
			dificultad = Mathf.Clamp(dificultad, -5, 30);
			configKart.modificadorStatsTurboSegunDificultad = ((dificultad + 5) / 35) + 0.5f;


        }
		// Example: at difficulty 20, the speed, motor and weight indices are 0 and the brake and
		// tire indices are -5. Values above 20 improve the car and values below worsen it.
		indiceMejoraVelocidad  = dificultad - 20;
		indiceMejoraMotor      = dificultad - 20;
		indiceMejoraFrenos     = dificultad - 25;
		indiceMejoraNeumaticos = dificultad - 25;
		indiceMejoraPeso       = dificultad - 20;


		// Base stats must be loaded before the Actualizar* calls, because each of them reads the
		// base fields set here.
		CambiarStatsBase(coche);
		ActualizarPeso(configKart);
		ActualizarVelocidad(configKart);
		ActualizarMotor(configKart);
		ActualizarNeumaticos(configKart);
		ActualizarFrenos(configKart);
		if (configKart)
		{
			// Weight, speed, motor and brakes are rounded to whole numbers. Tire friction keeps
			// its fraction.
			configKart.m_VehicelCtl.pesoTotal = Mathf.RoundToInt(configKart.m_VehicelCtl.pesoTotal);
			configKart.m_VehicelCtl.velocidadTotal = Mathf.RoundToInt(configKart.m_VehicelCtl.velocidadTotal);
			configKart.m_VehicelCtl.motorTotal = Mathf.RoundToInt(configKart.m_VehicelCtl.motorTotal);
			configKart.m_VehicelCtl.frenosTotal = Mathf.RoundToInt(configKart.m_VehicelCtl.frenosTotal);
		}
	}

	/// <summary>
	/// Copies the computed totals into the fields that drive the car's physics. It must run after
	/// ActualizarIndiceMejorasParaEstaDificultad, or it applies stale totals. The speed and power
	/// stored here become the car's base values. Brake force is half of frenosTotal, and the
	/// Rigidbody mass is the total weight.
	/// </summary>
	public void ActualizarStats(ColisionesCoche colisionesCoche)
	{
		colisionesCoche.m_VehicelCtl.maxSpeedForward = colisionesCoche.m_VehicelCtl.velocidadTotal;
		colisionesCoche.m_VehicelCtl.maxDriveForce = colisionesCoche.m_VehicelCtl.motorTotal;
		colisionesCoche.m_VehicelCtl.maxBrakeForce = colisionesCoche.m_VehicelCtl.frenosTotal * .5f;
		colisionesCoche.m_VehicelCtl.tireFriction = colisionesCoche.m_VehicelCtl.neumaticosTotal;
		colisionesCoche.m_VehicelCtl.GetComponent<Rigidbody>().mass = colisionesCoche.m_VehicelCtl.pesoTotal;
		colisionesCoche.velocidadMaximaBase = colisionesCoche.m_VehicelCtl.maxSpeedForward;
		colisionesCoche.potenciaBase = colisionesCoche.m_VehicelCtl.maxDriveForce;
	}

	#region DIME QUE PESAN TUS MEJORAS
	/// <summary>
	/// Each index point is worth 1/180 of the base. Example: a base of 150 (data 100 × 1.5) with
	/// index 10 gives 150 + 1500 / 180 ≈ 158.3, which rounds to 158.
	/// </summary>
	public void ActualizarVelocidad(ConfiguracionKart configKart)
	{
		configKart.m_VehicelCtl.velocidadTotal = velocidadBase + ((indiceMejoraVelocidad * velocidadBase) / 180);
	}

	/// <summary>
	/// Starts from 80 % of the base and adds index/180 of it. Example: a base of 150 with index 0
	/// gives 120.
	/// </summary>
	public void ActualizarMotor(ConfiguracionKart configKart)
	{
		
		configKart.m_VehicelCtl.motorTotal = (motorBase*.8f) + ((indiceMejoraMotor * motorBase) / 180);
	}

	/// <summary>
	/// Each index point is worth 1 % of the base. Example: a base of 40 with index -5 gives 38, and
	/// ActualizarStats later halves that to a brake force of 19.
	/// </summary>
	public void ActualizarFrenos(ConfiguracionKart configKart)
	{
		configKart.m_VehicelCtl.frenosTotal = frenosBase + ((indiceMejoraFrenos * frenosBase) / 100);
	}

	/// <summary>
	/// Same 1 %-per-point rule as the brakes. The result is used as tire friction and is not
	/// rounded.
	/// </summary>
	public void ActualizarNeumaticos(ConfiguracionKart configKart)
	{
		configKart.m_VehicelCtl.neumaticosTotal = neumaticosBase + ((indiceMejoraNeumaticos * neumaticosBase) / 100);
	}

	/// <summary>
	/// Starts from 120 % of the base and subtracts index/250 of it, so a higher index makes the car
	/// lighter. Example: a base of 100 with index 10 gives 120 - 4 = 116.
	/// </summary>
	public void ActualizarPeso(ConfiguracionKart configKart)
	{
		configKart.m_VehicelCtl.pesoTotal = (pesoBase*1.2f) - ((indiceMejoraPeso * pesoBase) / 250);
	}
	#endregion
	/// <summary>
	/// Loads the car's base stats through the GameManager's component instance. That component's
	/// Start must have run, or its statsManager is still unset. Speed and motor are scaled by 1.5
	/// here, before any index is applied.
	/// </summary>
	public void CambiarStatsBase(Coches coche)
	{
		ManagerStatsCoches.DatosBaseCoche datosCocheActual = GameManager.instance.gestorMejoras.statsManager.DimeDatosBaseDeCoche(coche);
		velocidadBase = datosCocheActual.velocidad * 1.5f;
		pesoBase = datosCocheActual.peso;
		motorBase = datosCocheActual.motor * 1.5f;
		frenosBase = datosCocheActual.freno;
		neumaticosBase = datosCocheActual.neumaticos;
	}
	#endregion

	#region ACCESORIOS
	/// <summary>
	/// Checks membership in a fixed set of 22 accessory ids that count as wheels. Every other id,
	/// including 0 and negatives, returns false.
	/// </summary>
	public bool DimeSiEsteAccesorioEsUnaRueda(int numeroAccesorio)
	{
		if (numeroAccesorio == 20905) return true; //EL MACARRON
		if (numeroAccesorio == 20705) return true; //LA FORMULA
		if (numeroAccesorio == 304) return true; //EL MOSTACHO
		if (numeroAccesorio == 20405) return true; //LA DEPORTIVA
		if (numeroAccesorio == 204) return true; //EL AUTO DE COCHES
		if (numeroAccesorio == 105) return true; //EL 3 50
		if (numeroAccesorio == 10505) return true; //LA RUEDA DE RENAULT
		if (numeroAccesorio == 20605) return true; //LA V
		if (numeroAccesorio == 20803) return true; //LA KARRACK
		if (numeroAccesorio == 20105) return true; //LA BIGLIA
		if (numeroAccesorio == 405) return true; //EL SPINNER AZUL
		if (numeroAccesorio == 10305) return true; //EL SPINNER ROJO
		if (numeroAccesorio == 10705) return true; //LA RUEDA DEL COCHE FANTASTICO KITT
		if (numeroAccesorio == 10805) return true; //LA RUEDA DE ROBOCOP O DE PRISONBREAK
		if (numeroAccesorio == 10905) return true; //LA RUEDA MUELLE
		if (numeroAccesorio == 11005) return true; //EL SAMUS
		if (numeroAccesorio == 11105) return true; //EL PIXIE
		if (numeroAccesorio == 11205) return true; //EL DOOM
		if (numeroAccesorio == 11305) return true; //EL COD
		if (numeroAccesorio == 21005) return true; //EL RUEDON
		if (numeroAccesorio == 21105) return true; //PLEGABLE
		if (numeroAccesorio == 21205) return true; //MOLINOS
		return false;
	}

	/// <summary>
	/// Switches a car's rim between its default and its alternative by setting the matching field.
	/// Cars without a case keep the fixed type given in CrearTiposDeRueda. The ruedas list only
	/// reflects the change after CrearTiposDeRueda runs again.
	/// </summary>
	public void CambiarRuedasDeAccesorios(Coches miCoche, bool ruedaAlternativa)
	{
		switch (miCoche)
		{
			case Coches.Bmw:
				if (!ruedaAlternativa) llantaBMW = ConfiguradorLlanta.tipoDeLlanta.bmw;
				else llantaBMW = ConfiguradorLlanta.tipoDeLlanta.bicolor;
				break;
			case Coches.AlfaRomeo:
				if (!ruedaAlternativa) llantaAlfaRomeo = ConfiguradorLlanta.tipoDeLlanta.alfaRomeo;
				else llantaAlfaRomeo = ConfiguradorLlanta.tipoDeLlanta.llantaX;
				break;
			case Coches.Bugatti:
				if (!ruedaAlternativa) llantaBugatti = ConfiguradorLlanta.tipoDeLlanta.estrella;
				else llantaBugatti = ConfiguradorLlanta.tipoDeLlanta.llantaV;
				break;
			case Coches.Citroen2Caballos:
				if (!ruedaAlternativa) llantaCitroen2Caballos = ConfiguradorLlanta.tipoDeLlanta.retroRayaNegra;
				else llantaCitroen2Caballos = ConfiguradorLlanta.tipoDeLlanta.kitt;
				break;
			case Coches.Competicion:
				if (!ruedaAlternativa) llantaCompeticion = ConfiguradorLlanta.tipoDeLlanta.estrella;
				else llantaCompeticion = ConfiguradorLlanta.tipoDeLlanta.robusta;
				break;
			case Coches.Escarabajo:
				if (!ruedaAlternativa) llantaEscarabajo = ConfiguradorLlanta.tipoDeLlanta.retroRayaNegra;
				else llantaEscarabajo = ConfiguradorLlanta.tipoDeLlanta.llantaV;
				break;
			case Coches.Furgo:
				if (!ruedaAlternativa) llantaFurgo = ConfiguradorLlanta.tipoDeLlanta.retro;
				else llantaFurgo = ConfiguradorLlanta.tipoDeLlanta.spinnerAzul;
				break;
			case Coches.Gullwing:
				if (!ruedaAlternativa) llantaGullwing = ConfiguradorLlanta.tipoDeLlanta.retro;
				else llantaGullwing = ConfiguradorLlanta.tipoDeLlanta.robusta;
				break;
			case Coches.JaguarCoupe:
				if (!ruedaAlternativa) llantaJaguar = ConfiguradorLlanta.tipoDeLlanta.estrella;
				else llantaJaguar = ConfiguradorLlanta.tipoDeLlanta.llantaV;
				break;
			case Coches.McLaren:
				if (!ruedaAlternativa) llantaMcLaren = ConfiguradorLlanta.tipoDeLlanta.kitt;
				else llantaMcLaren = ConfiguradorLlanta.tipoDeLlanta.bicolor;
				break;
			case Coches.MercedesAMG:
				if (!ruedaAlternativa) llantaMercedes = ConfiguradorLlanta.tipoDeLlanta.estrella;
				else llantaMercedes = ConfiguradorLlanta.tipoDeLlanta.robusta;
				break;
			case Coches.Mini:
				if (!ruedaAlternativa) llantaMini = ConfiguradorLlanta.tipoDeLlanta.estrella;
				else llantaMini = ConfiguradorLlanta.tipoDeLlanta.llantaV;
				break;

			case Coches.F1_Caballino:
				if (!ruedaAlternativa) llantaF1_Caballino = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_Caballino = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_Camel:
				if (!ruedaAlternativa) llantaF1_Camel= ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_Camel = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_Eagle:
				if (!ruedaAlternativa) llantaF1_Eagle = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_Eagle = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_Gallus:
				if (!ruedaAlternativa) llantaF1_Gallus = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_Gallus = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_German:
				if (!ruedaAlternativa) llantaF1_German = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_German = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_GrandToro:
				if (!ruedaAlternativa) llantaF1_GrandToro = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_GrandToro = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_McAlien:
				if (!ruedaAlternativa) llantaF1_McAlien = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_McAlien = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_MiniToro:
				if (!ruedaAlternativa) llantaF1_MiniToro = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_MiniToro = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_Olive:
				if (!ruedaAlternativa) llantaF1_Olive = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_Olive = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			case Coches.F1_Snake:
				if (!ruedaAlternativa) llantaF1_Snake = ConfiguradorLlanta.tipoDeLlanta.F1;
				else llantaF1_Snake = ConfiguradorLlanta.tipoDeLlanta.F1_extra;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Shows or hides accessory meshes under a fixed child path chosen by the car's name prefix.
	/// Names that match no branch are left untouched. Each child named in a branch must exist,
	/// since Transform.Find returns null and the call on it then throws.
	/// </summary>
	public void personalizarAccesoriosCoche(GameObject miCoche, bool acc1, bool acc2, bool acc3, bool acc4, bool acc5, bool deRecreativa=false)
	{
		string mallaObjeto = "RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios/";
		// Arcade cars keep their accessories under a different hierarchy.
		if (deRecreativa)
			mallaObjeto = "Offset/Carroceria/Accesorios/";
		// Branches are tested in order with a prefix match. A name such as "KartDeRecreativa"
		// matches the "Kart" branch, and the match is case-sensitive, so "KITT" does not.
		if (miCoche.name.StartsWith("Lambito"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
			// When an accessory replaces the stock spoiler, AleronBase takes the opposite state so
			// only one spoiler shows. Which flag drives it differs per car: acc5 here, acc1 for
			// Bmw, acc4 for Ferrari.
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc5);
		}
		else if (miCoche.name.StartsWith("AlfaRomeo"))
		{
			// A car only reads the flags for accessories its model has. AlfaRomeo ignores acc5,
			// Escarabajo ignores acc4 and McLaren ignores acc3.
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
		}
		else if (miCoche.name.StartsWith("Bmw"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
		}
		else if (miCoche.name.StartsWith("Bugatti"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
		}
		else if (miCoche.name.StartsWith("Citroen2Caballos"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
		}
		else if (miCoche.name.StartsWith("Competicion"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
		}
		else if (miCoche.name.StartsWith("Delorean"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
		}
		else if (miCoche.name.StartsWith("Escarabajo"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
		}
		else if (miCoche.name.StartsWith("Ferrari"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
		}
		else if (miCoche.name.StartsWith("Furgo"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc4);
		}
		else if (miCoche.name.StartsWith("Gullwing"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
		}
		else if (miCoche.name.StartsWith("JaguarCoupe"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc4);
		}
		else if (miCoche.name.StartsWith("Kart"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);

		}
		else if (miCoche.name.StartsWith("KITT"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc5);
		}
		else if (miCoche.name.StartsWith("McLaren"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);

		}
		else if (miCoche.name.StartsWith("MercedesAMG"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc4);
		}
		else if (miCoche.name.StartsWith("Mini"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
		}
		else if (miCoche.name.StartsWith("Mustang"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
			miCoche.transform.Find(mallaObjeto + "AleronBase").gameObject.SetActive(!acc5);



		}
		else if (miCoche.name.StartsWith("RenaultCopaTurbo"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);
		}
		else if (miCoche.name.StartsWith("TestaRossa"))
		{
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);
			miCoche.transform.Find(mallaObjeto + "Accesorio2").gameObject.SetActive(acc2);
			miCoche.transform.Find(mallaObjeto + "Accesorio3").gameObject.SetActive(acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);
			miCoche.transform.Find(mallaObjeto + "Accesorio5").gameObject.SetActive(acc5);

		}
		else if (miCoche.name.StartsWith("F1"))
		{
			// F1 cars swap front and rear wings between base and alternative versions through acc3
			// and acc2. acc5 is not used for them.
			miCoche.transform.Find(mallaObjeto + "Accesorio1").gameObject.SetActive(acc1);//motor
			miCoche.transform.Find(mallaObjeto + "AleronTraseroAlternativo").gameObject.SetActive(acc2);//alerontrasero
			miCoche.transform.Find(mallaObjeto + "AleronTraseroBase").gameObject.SetActive(!acc2);
			miCoche.transform.Find(mallaObjeto + "AleronDelanteroAlternativo").gameObject.SetActive(acc3);//alerondel
			miCoche.transform.Find(mallaObjeto + "AleronDelanteroBase").gameObject.SetActive(!acc3);
			miCoche.transform.Find(mallaObjeto + "Accesorio4").gameObject.SetActive(acc4);//pins
		}
	}
	#endregion

	/// <summary>
	/// Allocates a fresh 11-entry array, replacing any earlier contents. DameMiCasco reads entry
	/// idCasco - 2, so index 0 is helmet id 2 and index 10 is helmet id 12.
	/// </summary>
	public void CargarCascosEspeciales()
    {
		cascosEspeciales = new string[11];
		cascosEspeciales[0] = "CascoKlown";
		cascosEspeciales[1] = "CascoHalloween";
		cascosEspeciales[2] = "CascoAchilles";
		cascosEspeciales[3] = "CascoCat";
		cascosEspeciales[4] = "CascoSnow";
		cascosEspeciales[5] = "CascoPirata";
		cascosEspeciales[6] = "CascoBoba";
		cascosEspeciales[7] = "CascoCACA";
		cascosEspeciales[8] = "CascoXeno";
		cascosEspeciales[9] = "Cascosamus";
		cascosEspeciales[10] = "CascoHalo";
	}
}
#endregion
