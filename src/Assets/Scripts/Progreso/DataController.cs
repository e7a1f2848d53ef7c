/*
 * Loads the fixed game tables (gifts, missions and mission types) from JSON files in the streaming
 * assets folder, and saves and restores the player's progress through PersistentDataManager. The
 * DataController singleton reads and writes fields of PlayerProgreso.instance directly, so that
 * object and its misionesList and tiposMisionesList must be filled before progress is loaded. On
 * load, a missing "_numeroMisionActual" key is treated as a first run: the first easy and hard
 * missions are built from misionesList[0] and saved at once. Unlock lists are stored as
 * comma-joined strings such as "3,5,8" and parsed back with Split and int.Parse. Small helpers
 * remember the last mounted horn, helmet, drift effect and default accessories, and the mission
 * classes hold mission data and the XP target.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Rewired;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using System;

namespace Progreso
{
	public class DataController : MonoBehaviour
	{
		public static DataController instance;

		/// <summary>
		/// Detaches to the scene root first because DontDestroyOnLoad only keeps root objects alive
		/// across scenes. A later copy destroys its whole GameObject, so the first DataController
		/// stays the one in instance.
		/// </summary>
		private void Awake()
		{
			transform.SetParent(null);
			if (instance != null && instance != this)
			{
				Destroy(gameObject);
			}
			else
			{
				instance = this;
				DontDestroyOnLoad(this);
			}
		}

         /// <summary>
         /// File names relative to Application.streamingAssetsPath, joined with Path.Combine in the
         /// loaders.
         /// </summary>
         private string gameDataRegalos= "regalos.json";
         private string gameDataMisiones = "misiones.json";
         private string gameDataTiposMisiones = "tiposMisiones.json";

        /// <summary>
        /// JsonUtility can't read a top-level JSON array, so each file must be an object with one
        /// field named like the list here (regalos, misiones, tiposMisiones) holding the array.
        /// </summary>
        [System.Serializable]
        public class RegalosList
        {
            public List<Regalo> regalos= new List<Regalo>();
        }

        [System.Serializable]
        public class MisionesList
        {
            public List<Mision> misiones = new List<Mision>();
        }

        [System.Serializable]
        public class TiposMisionesList
        {
            public List<TipoMision> tiposMisiones = new List<TipoMision>();
        }

        /// <summary>
        /// Returns the parsed list, or null after logging an error when the file doesn't exist, so
        /// callers must handle null.
        /// </summary>
        public List<Regalo> LoadRegalosData()
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, gameDataRegalos);

            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);
               
                RegalosList regalosData = JsonUtility.FromJson<RegalosList>(dataAsJson);

                return regalosData.regalos;
            }
            else
            {
                Debug.LogError("Cannot load game data regalos!");
                return null;
            }
          
        }


        /// <summary>
        /// Same pattern as LoadRegalosData, for the mission table whose rows are Mision objects.
        /// </summary>
        public  List<Mision> LoadMisionesData()
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, gameDataMisiones);

            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);

                MisionesList misionesData = JsonUtility.FromJson<MisionesList>(dataAsJson);

                return misionesData.misiones;
            }
            else
            {
                Debug.LogError("Cannot load game data misiones!");
                return null;
            }
           
        }

        /// <summary>
        /// Same pattern again, for the mission type table used by BuscarIndiceTipoMisionNumero.
        /// </summary>
        public List<TipoMision> LoadTiposMisionesData()
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, gameDataTiposMisiones);

            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);

                TiposMisionesList tiposMisionesData = JsonUtility.FromJson<TiposMisionesList>(dataAsJson);

                return tiposMisionesData.tiposMisiones;
            }
            else
            {
                Debug.LogError("Cannot load game data misiones!");
                return null;
            }
           
        }

        /// <summary>
        /// Only one mission number is written, taken from the easy mission; loading reuses it for
        /// both easy and hard. Mission states are saved as enum names. For example
        /// completadaSinCobrar is written as "completadaSinCobrar". The call at the end asks
        /// PlayerProgreso for a backup after writing.
        /// </summary>
        public void GrabarPlayerProgresoEnPlayerPrefs()
        {
            PersistentDataManager.SetInt("_numeroMisionActual", PlayerProgreso.instance.misionFacilQueMeTocaHacer.numeroMisionActual);
            PersistentDataManager.SetString("_estadoMisionFacilActual", PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision.ToString());
            PersistentDataManager.SetString("_estadoMisionDificilActual", PlayerProgreso.instance.misionDificilQueMeTocaHacer.estadoMision.ToString());
            PersistentDataManager.SetInt("_numMisionesSuperadas", PlayerProgreso.instance.numMisionesSuperadas);
            PersistentDataManager.SetInt("_monedas", PlayerProgreso.instance.monedas);
            PersistentDataManager.SetInt("_puntosXp", PlayerProgreso.instance.puntosXp);
            PersistentDataManager.SetInt("_siguienteRegaloObtenidoGratis", PlayerProgreso.instance.siguienteRegaloObtenidoGratis);
            PersistentDataManager.SetInt("_rango", PlayerProgreso.instance.GetRango());
            PersistentDataManager.SetInt("_experienciaRango", PlayerProgreso.instance.GetExperienciaRango());
            PersistentDataManager.SetInt("_ultimoCocheUsado", PlayerProgreso.instance.ultimoCocheUsado);

            // Empty lists are skipped, so the previously stored string stays as it was. Writing ""
            // would break loading, because "".Split(',') gives one empty item and int.Parse on it
            // throws.
            if (PlayerProgreso.instance.cochesDesbloqueados.Count > 0)
            {
                PersistentDataManager.SetString("_cochesDesbloqueados", separadoPorComas(PlayerProgreso.instance.cochesDesbloqueados));
            }

            if (PlayerProgreso.instance.circuitosDesbloqueados.Count > 0)
            {
                PersistentDataManager.SetString("_circuitosDesbloqueados", separadoPorComas(PlayerProgreso.instance.circuitosDesbloqueados));
            }

            if (PlayerProgreso.instance.fusionesDesbloqueadas.Count > 0)
            {
                PersistentDataManager.SetString("_fusionesDesbloqueadas", separadoPorComas(PlayerProgreso.instance.fusionesDesbloqueadas));
            }

            if (PlayerProgreso.instance.claxonsDesbloqueados.Count > 0)
            {
                PersistentDataManager.SetString("_claxonsDesbloqueados", separadoPorComas(PlayerProgreso.instance.claxonsDesbloqueados));
            }

            if (PlayerProgreso.instance.cascosDesbloqueados.Count > 0)
            {
                PersistentDataManager.SetString("_cascosDesbloqueados", separadoPorComas(PlayerProgreso.instance.cascosDesbloqueados));
            }

            if (PlayerProgreso.instance.accesoriosDesbloqueados.Count > 0)
            {
                PersistentDataManager.SetString("_accesoriosDesbloqueados", separadoPorComas(PlayerProgreso.instance.accesoriosDesbloqueados));
            }

            if (PlayerProgreso.instance.particulasDerrapesDesbloqueados.Count > 0)
            {
                PersistentDataManager.SetString("_particulasDerrapesDesbloqueados", separadoPorComas(PlayerProgreso.instance.particulasDerrapesDesbloqueados));
            }
            PlayerProgreso.instance.LlamarAGuardarBackupEnUnTiempo();
        }     

        /// <summary>
        /// Builds a starting mission from misionesList[0]. The easy type and N are used for "facil"
        /// and the hard ones for any other string. Description, help text and parameter are then
        /// filled from the tiposMisionesList entry whose tipo matches.
        /// </summary>
        private MisionActual CreaPrimeraMision(string strMisionFacilODificil)
        {
            MisionActual primeraMision = new MisionActual();
            primeraMision.tipoMisionDatos = new TipoMision();

            primeraMision.numeroMisionActual = PlayerProgreso.instance.misionesList[0].num;
           
            primeraMision.estadoMision = MisionActual.EstadoMision.sinCompletar;

            if (strMisionFacilODificil.Equals("facil")){
                primeraMision.tipoMisionDatos.tipo = PlayerProgreso.instance.misionesList[0].tipoFacil;
                primeraMision.parametroN = PlayerProgreso.instance.misionesList[0].nFacil;
            }
            else
            {
                primeraMision.tipoMisionDatos.tipo = PlayerProgreso.instance.misionesList[0].tipoDificil;
                primeraMision.parametroN = PlayerProgreso.instance.misionesList[0].nDificil;
            }

            // The lookup matches on the tipo value, not the position, so mission types can be
            // listed in any order in the JSON.
            int miIndice = BuscarIndiceTipoMisionNumero(primeraMision.tipoMisionDatos.tipo);
            
               
            primeraMision.tipoMisionDatos.descripcion = PlayerProgreso.instance.tiposMisionesList[miIndice].descripcion;
            primeraMision.tipoMisionDatos.ayuda = PlayerProgreso.instance.tiposMisionesList[miIndice].ayuda;
            primeraMision.tipoMisionDatos.parametro = PlayerProgreso.instance.tiposMisionesList[miIndice].parametro;       

            return primeraMision;
        }


        /// <summary>
        /// Joins the values with commas and no spaces: [3,5,8] gives "3,5,8", [7] gives "7", and an
        /// empty list gives "". Testing for "" marks the first item, and that works because an
        /// int's ToString is never empty.
        /// </summary>
        public string separadoPorComas(List<int> lista)
        {
            string strSalida = "";
            foreach (int i in lista)
            {
                if (strSalida== "")
                {
                    strSalida =i.ToString();
                }
                else
                {
                    strSalida = strSalida + "," + i.ToString();
                }
            }
            return strSalida;
        }


        /// <summary>
        /// Order matters: the missions are set first, then the counters, rank and car, then each
        /// unlock list, with defaults filled in where a key is missing.
        /// </summary>
        public void CargarPlayerProgresoDePlayerPrefs()
        {
            if (PersistentDataManager.HasKey("_numeroMisionActual")){
                int numeroMisionActual = PersistentDataManager.GetInt("_numeroMisionActual", 0);
                string estadoMisionFacilActual = PersistentDataManager.GetString("_estadoMisionFacilActual", "");
                string estadoMisionDificilActual = PersistentDataManager.GetString("_estadoMisionDificilActual", "");

                // Both missions get the same stored number; only their saved states differ.
                MisionActual misionFacilQueMeTocaHacer =  PlayerProgreso.instance.CreaMision(numeroMisionActual, estadoMisionFacilActual, "facil");
                MisionActual misionDificilQueMeTocaHacer = PlayerProgreso.instance.CreaMision(numeroMisionActual, estadoMisionDificilActual, "dificil");

                PlayerProgreso.instance.misionFacilQueMeTocaHacer = misionFacilQueMeTocaHacer;
                PlayerProgreso.instance.misionDificilQueMeTocaHacer = misionDificilQueMeTocaHacer;
            }
            else
            {
                //esto será la primera ejecución

                //y si no se le ha asignado una misión, se le da la primera
                MisionActual primeraMisionFacil = CreaPrimeraMision("facil");
                MisionActual primeraMisionDificil = CreaPrimeraMision("dificil");
                PlayerProgreso.instance.misionFacilQueMeTocaHacer = primeraMisionFacil;
                PlayerProgreso.instance.misionDificilQueMeTocaHacer = primeraMisionDificil;
                // This save writes the new missions plus PlayerProgreso's current values, so the
                // reads below find keys holding those same values.
                GrabarPlayerProgresoEnPlayerPrefs();
            }


            PlayerProgreso.instance.numMisionesSuperadas = PersistentDataManager.GetInt("_numMisionesSuperadas", 0);
            PlayerProgreso.instance.monedas = PersistentDataManager.GetInt("_monedas", 0);
            PlayerProgreso.instance.puntosXp = PersistentDataManager.GetInt("_puntosXp", 0);
            PlayerProgreso.instance.siguienteRegaloObtenidoGratis = PersistentDataManager.GetInt("_siguienteRegaloObtenidoGratis", 0);
            // A stored rank above 99 resets both rank and rank experience to 0. For example, 120
            // becomes rank 0 with 0 experience.
            int miRango= PersistentDataManager.GetInt("_rango", 0);
            if (miRango> 99)
            {
                miRango = 0;
                PersistentDataManager.SetInt("_experienciaRango", 0);
            }
            PlayerProgreso.instance.SetRango(miRango);
            // The default is the current in-memory experience, so a missing key leaves it
            // unchanged.
            PlayerProgreso.instance.SetExperienciaRango(PersistentDataManager.GetInt("_experienciaRango", PlayerProgreso.instance.GetExperienciaRango()));

            // -1 means no car has been used yet.
            PlayerProgreso.instance.ultimoCocheUsado= PersistentDataManager.GetInt("_ultimoCocheUsado", -1);
            // A missing key reads as 1, so camera rotation while drifting starts turned on.
            PlayerProgreso.instance.rotacionCamaraConDriftActivado = (PersistentDataManager.GetInt("_rotacionCamaraConDriftActivado", 1)==1?true:false);

            if (PersistentDataManager.HasKey("_cochesDesbloqueados"))
            {
                string cochesDesbloqueados = PersistentDataManager.GetString("_cochesDesbloqueados");
                string[] strArrayCochesDesbloqueados = cochesDesbloqueados.Split(',');
                PlayerProgreso.instance.cochesDesbloqueados= strArrayCochesDesbloqueados.Select(int.Parse).ToList();
            }            
            else
            {
                // With no saved cars, Viveport, Demo and Pro builds get a car of category 2 and
                // every other build one of category 1. The list is saved right away, and the first
                // entry becomes the selected car, which relies on RegalarCocheCategoria having
                // added at least one car.
                if (Config.monetizacion == Config.Monetizacion.Viveport || Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
                {
                    PlayerProgreso.instance.RegalarCocheCategoria(2, true, true);
                }
                else
                {
                    PlayerProgreso.instance.RegalarCocheCategoria(1, true, false);
                }

                PersistentDataManager.SetString("_cochesDesbloqueados", separadoPorComas(PlayerProgreso.instance.cochesDesbloqueados));

                PlayerProgreso.instance.SetCocheElegidoPorNumDeCodigo(PlayerProgreso.instance.cochesDesbloqueados[0], true, false);
            }



            // Fusions have no default: without the key the list keeps whatever PlayerProgreso
            // already holds.
            if (PersistentDataManager.HasKey("_fusionesDesbloqueadas"))
            {
                string fusionesDesbloqueadas = PersistentDataManager.GetString("_fusionesDesbloqueadas");
                string[] strArrayfusionesDesbloqueadas = fusionesDesbloqueadas.Split(',');
                PlayerProgreso.instance.fusionesDesbloqueadas = strArrayfusionesDesbloqueadas.Select(int.Parse).ToList();
            }



            if (PersistentDataManager.HasKey("_claxonsDesbloqueados"))
            {
                string claxonsDesbloqueados = PersistentDataManager.GetString("_claxonsDesbloqueados");
                string[] strArrayclaxonsDesbloqueados = claxonsDesbloqueados.Split(',');
                PlayerProgreso.instance.claxonsDesbloqueados = strArrayclaxonsDesbloqueados.Select(int.Parse).ToList();
            }
            else
            {
                // Horns, helmets, circuits and drift particles fall back to item 1. These defaults
                // are only held in memory until the next GrabarPlayerProgresoEnPlayerPrefs writes
                // them.
                PlayerProgreso.instance.claxonsDesbloqueados.Add(1);
            }

            if (PersistentDataManager.HasKey("_cascosDesbloqueados"))
            {
                string cascosDesbloqueados = PersistentDataManager.GetString("_cascosDesbloqueados");
                string[] strArraycascosDesbloqueados = cascosDesbloqueados.Split(',');
                PlayerProgreso.instance.cascosDesbloqueados = strArraycascosDesbloqueados.Select(int.Parse).ToList();
            }
            else
            {
                PlayerProgreso.instance.cascosDesbloqueados.Add(1);
            }

            if (PersistentDataManager.HasKey("_circuitosDesbloqueados"))
            {
                // The "1" fallback is never used here, because this branch only runs when the key
                // exists.
                string circuitosDesbloqueados = PersistentDataManager.GetString("_circuitosDesbloqueados", "1");
                string[] strArraycircuitosDesbloqueados = circuitosDesbloqueados.Split(',');
                PlayerProgreso.instance.circuitosDesbloqueados = strArraycircuitosDesbloqueados.Select(int.Parse).ToList();
            }
            else
            {
                PlayerProgreso.instance.circuitosDesbloqueados.Add(1);
            }

            // Accessories, like fusions, get no default item.
            if (PersistentDataManager.HasKey("_accesoriosDesbloqueados"))
            {
                string accesoriosDesbloqueados = PersistentDataManager.GetString("_accesoriosDesbloqueados");
                string[] strArrayaccesoriosDesbloqueados = accesoriosDesbloqueados.Split(',');
                PlayerProgreso.instance.accesoriosDesbloqueados = strArrayaccesoriosDesbloqueados.Select(int.Parse).ToList();
            }

            if (PersistentDataManager.HasKey("_particulasDerrapesDesbloqueados"))
            {
                string particulasDerrapesDesbloqueados = PersistentDataManager.GetString("_particulasDerrapesDesbloqueados");
                string[] strArrayparticulasDerrapesDesbloqueados = particulasDerrapesDesbloqueados.Split(',');
                PlayerProgreso.instance.particulasDerrapesDesbloqueados = strArrayparticulasDerrapesDesbloqueados.Select(int.Parse).ToList();
            }
            else
            {
                PlayerProgreso.instance.particulasDerrapesDesbloqueados.Add(1);
            }
        }



        /// <summary>
        /// Linear search by tipo that returns the first matching index. If no entry matches, i runs
        /// past the end and the indexing throws.
        /// </summary>
        private int BuscarIndiceTipoMisionNumero(int tipoMisionNumero)
        {
            int i = 0;

            while (tipoMisionNumero != PlayerProgreso.instance.tiposMisionesList[i].tipo)
            {
                i ++;
            }

            return i;
        }




        /// <summary>
        /// True only when the per-accessory key exists and holds 1. Accessory 3 uses the key
        /// "_AccesorioMontadoPorDefecto3".
        /// </summary>
        public bool AccesorioMontadoPorDefecto(int numAccesorio)
        {
            if (
                PersistentDataManager.HasKey("_AccesorioMontadoPorDefecto" + numAccesorio.ToString())
                && PersistentDataManager.GetInt("_AccesorioMontadoPorDefecto" + numAccesorio.ToString(), 0) == 1
               )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Stores 1 for true and 0 for false under the same per-accessory key that
        /// AccesorioMontadoPorDefecto reads.
        /// </summary>
        public void HeMontadoEsteAccesorioPorDefecto(int numAccesorio, bool SiONo)
        {
            PersistentDataManager.SetInt("_AccesorioMontadoPorDefecto" + numAccesorio.ToString(), (SiONo ? 1 : 0));
        }


        /// <summary>
        /// Returns 1 when nothing is stored. Stored values above 7 also fall back to 1, so a stored
        /// 9 returns 1, while values up to 7 pass through unchanged.
        /// </summary>
        public int GetUltimoDerrapeMontado()
        {
            if (PersistentDataManager.HasKey("ultimoDerrapeMontado"))
            {
               int derrapeMontado= PersistentDataManager.GetInt("ultimoDerrapeMontado", 1);
                if(derrapeMontado>7){
                    derrapeMontado = 1;
                }

                return derrapeMontado;
            }
            else
            {
                return 1;
            }

        }

        public void SetUltimoDerrapeMontado(int derrape)
        {
            PersistentDataManager.SetInt("ultimoDerrapeMontado", derrape);
        }





        /// <summary>
        /// Returns 1, the standard horn, when nothing has been stored yet.
        /// </summary>
        public int GetUltimoClaxonMontado()
        {
            if (PersistentDataManager.HasKey("ultimoClaxonMontado"))
            {
                return PersistentDataManager.GetInt("ultimoClaxonMontado", 1);


            }
            else
            {
                return 1;
            }

        }

        public void SetUltimoClaxonMontado(int claxon)
        {
            PersistentDataManager.SetInt("ultimoClaxonMontado", claxon);
        }

        /// <summary>
        /// Maps a horn number to its sound name. The default -1 means to use the last mounted horn
        /// from GetUltimoClaxonMontado instead of the argument.
        /// </summary>
        public string SaberNombreClaxonMontado(int numeroDelClaxon = -1)
        {
            int ultimoClaxonSeleccionado = 1;

            if (numeroDelClaxon != -1)
            {
                ultimoClaxonSeleccionado = numeroDelClaxon;
            }
            else
            {
                ultimoClaxonSeleccionado = GetUltimoClaxonMontado();
            }
            

            switch (ultimoClaxonSeleccionado)
            {
                case 1:
                    return ("claxon_estandar");

                case 2:
                    return ("claxon_cow");

                case 3:
                    return ("claxon_alien");

                case 4:
                    return ("claxon_boat");

                case 5:
                    return ("claxon_cucaracha");

                case 6:
                    return ("claxon_gallus");

                case 7:
                    return ("claxon_caballo");

                case 8:
                    return ("claxon_party");

                case 9:
                    return ("claxon_pretty");

                case 10:
                    return ("claxon_soccer");

                case 11:
                    return ("claxon_wolf");

                case 12:
                    return ("claxon_Camion");

                case 13:
                    return ("claxon_oso");

                case 14:
                    return ("claxon_cartoon");

                case 15:
                    return ("claxon_flor");

            };

            // Any number outside 1 to 15 ends here and gets the standard horn.
            return ("claxon_estandar");
        }
        

        /// <summary>
        /// Returns 1 when no helmet has been stored yet, matching the default item 1 added to
        /// cascosDesbloqueados on load.
        /// </summary>
        public int GetUltimoCascoMontado()
        {
            if (PersistentDataManager.HasKey("ultimoCascoMontado"))
            {
                return PersistentDataManager.GetInt("ultimoCascoMontado", 1);
            }
            else
            {
                return 1;
            }

        }

        public void SetUltimoCascoMontado(int casco)
        {
            PersistentDataManager.SetInt("ultimoCascoMontado", casco);
        }


    }

    /// <summary>
    /// One row of misiones.json: the mission number plus a type and an N value for each of the easy
    /// and hard variants. Field names must match the JSON keys for JsonUtility to fill them.
    /// </summary>
    [System.Serializable]
    public class Mision
    {
        public int num;
        public int tipoFacil;
        public float nFacil;
        public int tipoDificil;
        public float nDificil;

    }

    /// <summary>
    /// The mission the player is working on. It is built in code rather than read from JSON, and
    /// DataController saves only its number and state.
    /// </summary>
    public class MisionActual
    {
        public int numeroMisionActual;
        /// <summary>
        /// sinCompletar, then completadaSinCobrar, then cobrada. The names themselves are what gets
        /// saved.
        /// </summary>
        public enum EstadoMision { sinCompletar, completadaSinCobrar, cobrada };
        public EstadoMision estadoMision;
        public TipoMision tipoMisionDatos;
        public float parametroN;

        /// <summary>
        /// 60 points plus 10 per mission passed, capped at 1500. For example, 0 passed gives 60 and
        /// 10 passed gives 160, and the cap is reached at 144 passed (60 + 1440).
        /// </summary>
        public int PuntosXpRequeridosParaLaMisionActual()
        {
            int puntosRequeridos = 60 + 10 * PlayerProgreso.instance.numMisionesSuperadas;

            if (puntosRequeridos > 1500)
            {
                puntosRequeridos = 1500;
            }

            return puntosRequeridos;
        }


        public string descripcionLegible()
        {
            // Replaces every capital N in the description with parametroN. For example, "Win N
            // races" with 3 gives "Win 3 races". Any other capital N in the text is replaced too,
            // and ToString uses the current culture's number format.
            return tipoMisionDatos.descripcion.Replace("N", parametroN.ToString());
        }
    }
}
