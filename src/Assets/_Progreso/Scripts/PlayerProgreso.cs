/*
 * Keeps the player's saved progress in one component that survives scene loads: coins, rank and
 * rank experience, unlocked cars, circuits, horns, helmets, fusions, drift particles and
 * accessories, mission state, the gift queue and win streaks. Awake keeps a single instance. Start
 * loads counters and fusion counts from PersistentDataManager and the lists from DataController,
 * and other code reaches all of it through PlayerProgreso.instance. Purchases and gifts work on
 * the same unlock lists and the monedas property, then save through
 * DataController.GrabarPlayerProgresoEnPlayerPrefs or PersistentDataManager keys. During a race
 * GameManager fills the mission counters: ComprobarEstadoMision shows them live, ComprobarMision
 * judges them at the end, and RecogerRegalos then pays gifts from regalosList and moves both
 * missions on.
 */
using LIV.SDK.Unity;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Progreso
{
    public class PlayerProgreso : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run. Any later copy destroys its own GameObject, so this
        /// reference keeps pointing at the original across scene loads, and every caller shares one
        /// set of progress fields.
        /// </summary>
        public static PlayerProgreso instance;

        public bool primeraEjecucion = true;

        /// <summary>
        /// Raised by the monedas setter on every assignment, including the subtractions made by
        /// purchases and upgrades and the credit and refund steps in DarTodasLasCopas, so listeners
        /// can see several events for one logical change.
        /// </summary>
        [HideInInspector]
        public UnityEvent onCambioDeMonedas;

        /// <summary>
        /// Raw rank. Read it through GetRango so the debug override Debugs.forzarRango applies, and
        /// change it through SetRango so the experience floor is recalculated before the new value
        /// is stored.
        /// </summary>
        public int rango;
        /// <summary>
        /// Accumulated experience. GetExperienciaRango raises it to the minimum for the current
        /// rank before returning it, so the stored value can sit below what callers are shown until
        /// that call happens.
        /// </summary>
        private int experienciaRango;
        /// <summary>
        /// Backing field of the monedas property. Writing it directly skips the onCambioDeMonedas
        /// notification, so coin displays would not refresh.
        /// </summary>
        private int Monedas;
        /// <summary>
        /// Index into regalosList of the next gift to hand out. Only RecogerRegalos moves it, by
        /// copying siguienteRegaloObtenidoGratisSiEntregoLosRegalos once gifts are actually
        /// delivered.
        /// </summary>
        public int siguienteRegaloObtenidoGratis;
        /// <summary>
        /// Candidate value for siguienteRegaloObtenidoGratis. TipoRegaloMision writes it as one
        /// past the last list entry it picked, even on preview calls. It takes effect only when
        /// RecogerRegalos copies it across.
        /// </summary>
        public int siguienteRegaloObtenidoGratisSiEntregoLosRegalos;

        [HideInInspector]
        public bool heEntradoEnUnaCarreraOnline;

        public int ultimoCocheUsado;
        public int puntosXp;
        public int numMisionesSuperadas;

        /// <summary>
        /// The easy and hard missions always come from the same misionesList entry. CreaMision
        /// builds both, and RecogerRegalos replaces both together with the next mission number.
        /// </summary>
        public MisionActual misionFacilQueMeTocaHacer;
        public MisionActual misionDificilQueMeTocaHacer;

        /// <summary>
        /// Current streak. A positive value counts consecutive wins and a negative one consecutive
        /// losses. The first result of the other kind resets it to zero, not to plus or minus one.
        /// </summary>
        public int rachaDeVictorias;
        /// <summary>
        /// Running total of wins minus losses. It never resets when the result changes.
        /// GetDificultadCircuito clamps it to -6..1 before weighting it by 3.
        /// </summary>
        public int rachaDeVictoriasAcumulado;

        public int dificultadActual;
        /// <summary>
        /// Total minutes played. GuardarTiempoDeJuego reloads it from storage before adding the
        /// elapsed minutes, so the in-memory copy is refreshed on each save.
        /// </summary>
        public int MinutosDeJuegoTotales;
        public int carrerasOnlineTotales;
        public int carrerasOfflineTotales;
        public int partidasRapidasTotales;

        /// <summary>
        /// Holds car codes, not Coches enum values: 1-5, 101-113 and 201-212, the numbers
        /// NumeroDeCocheConEsteNombre produces. Buying, upgrading and gifting all look cars up by
        /// these codes.
        /// </summary>
        public List<int> cochesDesbloqueados = new List<int>();
        /// <summary>
        /// Circuit numbers in menu order, 1 to 22, as NumeroDeCircuitoConEsteNombre returns them.
        /// They are not the numeric prefixes of the scene names.
        /// </summary>
        public List<int> circuitosDesbloqueados = new List<int>();
        public List<int> claxonsDesbloqueados = new List<int>();
        public List<int> cascosDesbloqueados = new List<int>();
        /// <summary>
        /// Fusion numbers 1 to 36 from numeroDeFusionDeEstePowerup. A powerup whose fusion number
        /// is 0 is treated as always available and is never looked up here.
        /// </summary>
        public List<int> fusionesDesbloqueadas = new List<int>();
        public List<int> particulasDerrapesDesbloqueados = new List<int>();
        /// <summary>
        /// Accessory codes are car code * 100 + slot, with slots 1 to 5. For example, car 103 slot
        /// 2 is 10302. PrecioDelAccesorio and the gift code depend on this layout.
        /// </summary>
        public List<int> accesoriosDesbloqueados = new List<int>();

        /// <summary>
        /// Ordered gift schedule. TipoRegaloMision walks it from siguienteRegaloObtenidoGratis and
        /// steps over entries whose type can no longer be given. Past the end, coins are given
        /// instead.
        /// </summary>
        public List<Regalo> regalosList = new List<Regalo>();
        /// <summary>
        /// Indexed by mission number minus one. Each entry carries the easy and hard mission types
        /// and their N parameters, which CreaMision copies into a MisionActual.
        /// </summary>
        public List<Mision> misionesList = new List<Mision>();
        /// <summary>
        /// Descriptions, help texts and parameters for each mission type.
        /// BuscarIndiceTipoMisionNumero finds an entry by a linear search on its tipo field.
        /// </summary>
        public List<TipoMision> tiposMisionesList = new List<TipoMision>();

        public bool RecogiendoRegalos;
        public Vector2 resolucionPantalla = Vector2.one;

        /// <summary>
        /// Seconds of unscaled play since the last save. It is -1 until Start or OnEnable sets it
        /// to zero. Update adds frame time to it, and GuardarTiempoDeJuego converts it to minutes
        /// and clears it.
        /// </summary>
        private float tiempoUltimaVezguardado = -1f;

        /// <summary>
        /// The network version actually in use. Start sets it to the stored arcade value under
        /// ArcadeVR when one exists, and otherwise to versionPunPropia.
        /// </summary>
        public int versionPun = 1;

        /// <summary>
        /// Generated by PhotonNetwork.GenerarVersionPUN in Start and used as the default for
        /// versionPun.
        /// </summary>
        public int versionPunPropia = 1;
        /// <summary>
        /// Read from the punArcade PlayerPrefs key in Start. -1 means no arcade version is stored.
        /// </summary>
        public int versionPunArcade = -1;
        public bool versionPunArcadeCliente;

        public string
            nombreIDDeCarreraRevanchaOnline =
                ""; //guardaré aquí el id del evento, si no estoy en la selección de circuito online y me salgo del juego, es para poder volver a entrar a esta partida online

        public int numeroDeCircuitos = 22; //por defecto 22

        [HideInInspector]
        public string fusionesHechasAnterior = ""; //aqui guardo el string de las fusiones hechas antes de cada carrera

        /// <summary>
        /// 48 counters indexed by (int)Powerup.TipoPowerup. AñadirFusion increments them during
        /// qualifying races, and they are saved as a 480-character string of ten-digit fields.
        /// </summary>
        [HideInInspector]
        public int[] fusionesHechas; //aqui guardo las fusiones hechas durante la carrera

        /// <summary>
        /// Snapshot of fusionesHechas taken at load and refreshed after each comparison. A slot
        /// that is zero here but positive in fusionesHechas marks a fusion made for the first time
        /// since the snapshot.
        /// </summary>
        [HideInInspector]
        public int[]
            fusionesHechasAntesDeCarrera; //aqui guardo las fusiones hechas antes de cada carrera para ir comparando las que haga nuevas y mostrar la ventana especial cuando descubra una nueva

        public ControladorMenu.EstadosMenu
            ultimoModoJugado; //lo usaré para comprobar en el menu de monetizacion si estaba presente el modo carrera, para mostrarle el menu al volver de carrera

        [HideInInspector]
        public bool leaderBoardsPermitidos = true;

        [HideInInspector]
        public bool ugmRestriction;

        [HideInInspector]
        public bool tieneChatRestriction;

        [HideInInspector]
        public bool datosPs4Obtenidos;

        [HideInInspector]
        public bool onlineBloqueadoPorPsn;

        [HideInInspector]
        public bool onlineBloqueadoPorNuevoParche;

        [HideInInspector]
        public bool onlineBloqueadoPorPsnPlus;

        [HideInInspector]
        public bool onlineBloqueadoPorNoInternet;


        [HideInInspector]
        public float intensidadGlowIRDS = -1f;

        [HideInInspector]
        public float intensidadGlowEye = -1f;


        [HideInInspector]
        public float
            cabezaPosExtraX =
                .5f; //despues del ajuste de la cabeza 4/7/18 ahora el jugador tiene la cabeza mucho mas cerca del coche, le pongo más desplazamiento

        [HideInInspector]
        public float
            cabezaPosExtraZ =
                1f; //despues del ajuste de la cabeza 4/7/18 ahora el jugador tiene la cabeza mucho mas cerca del coche, le pongo más desplazamiento


        [HideInInspector]
        public int numeroDePuntosEnElTorneo; //los puntos q tenemos en el torneo sin sumar estos ultimos obtenidos

        [HideInInspector]
        public bool heAcabadoTorneo; //ultimo partido del torneo acabado, para que el menu nos enseñe el cuadro con el podio

        [HideInInspector]
        public List<ParticipantesTorneo> participantesTorneo = new List<ParticipantesTorneo>();

        [HideInInspector]
        public List<ParticipantesTorneo> participantesTorneoIA = new List<ParticipantesTorneo>();

        [HideInInspector]
        public string[] nombresPilotosIAEnTorneo = new string[7]
        {
            "Wolfgang Hunddog",
            "Marco Pastafiori",
            "Clint Fastwood",
            "Luc Les Oeufs",
            "Xenomporh Rodríguez",
            "General Zorg",
            "Johnny Hornyman"
        };

        [HideInInspector]
        public string[] nicksPilotosIAEnTorneo =
            new string[7] { "IA1", "IA2", "IA3", "IA4", "IA5", "IA6", "IA7" };

        [HideInInspector]
        public int
            tenemosQueAvisarAServidorQueNosHemosSalidoEnWarmup; //salirme en el warmup viene sin coche, asi q el servidor no pilla al coche, entonces aviso al servidor y luego desconecto. El server me buscará en la sala warmup

        /// <summary>
        /// Maps a duration in seconds to a WaitForSeconds instance.
        /// </summary>
        [HideInInspector]
        public Dictionary<float, WaitForSeconds> esperasCorrutinas = new Dictionary<float, WaitForSeconds>();

        public enum EstadoRampasDinamicas : int
        {
            ApagadasSiempre,
            EncendidasSiempre,
            Moviendose
        }

        /// <summary>
        /// Starts as Moviendose. Awake also sets it back to that value on every launch, so an
        /// inspector value does not carry over.
        /// </summary>
        [HideInInspector]
        public EstadoRampasDinamicas rampaDinamicas = EstadoRampasDinamicas.Moviendose;

        public enum NombresDeCircuitos : int //numero del circuito en el menu, el de NumeroDeCircuitoConEsteNombre
        {
            mexico = 20
        }

        public enum Resoluciones : int //divisor de la resolucion de pantalla en movil, 0 es la resolucion completa
        {
            _2 = 1,
            _4,
            _8
        }

        /// <summary>
        /// Also read by NivelDelCoche: under ArcadeVR, a value of exactly 2 makes every car report
        /// level 65 whatever its upgrades.
        /// </summary>
        [HideInInspector]
        public float escalaCircuito = 1f; //cuanto más pequeño es el número, más pequeño es el coche y las monedas

        /// <summary>
        /// Plain count of screens. Nothing in this class reads it.
        /// </summary>
        [HideInInspector]
        public int numPantallas = 1; //posibles valores: 1 o 2

        [HideInInspector]
        public bool lanzandoElJuegoDesdeElMenuEspecialDeArcades;

        [HideInInspector]
        public bool ForzarAnzuTelesOff;

        [HideInInspector]
        public bool ForzarAnzuCartelesOff;

        [HideInInspector]
        public bool servidorPrivado;

        [HideInInspector]
        public string ipServidorPrivado = "192.168.1.40";

        [HideInInspector]
        public int puertoServidorPrivado = 5055;

        [HideInInspector]
        public bool derrapeAutomaticoMovil = true;

        [HideInInspector]
        public int volanteThrusmaster = -1;

        [HideInInspector]
        public bool rotacionCamaraConDriftActivado;

        [HideInInspector]
        public bool tengoLIVActivado;

        [HideInInspector]
        public LIV.SDK.Unity.LIV liv;

        [HideInInspector]
        public bool mensajeLIVMostrado = false;

        public bool promocionDiciembreRachaVictoriasSalidaDemo = false;

        public bool mensajeExplicacionPromocionRachaVictoriaInicioMostrado;

        [HideInInspector]
        public bool mostrarProgresoPorqueVengoDeCarrera;

        [HideInInspector]
        public bool vuelvoDeCarrera;

        [HideInInspector]
        public float tiempoFinalCarrera;

        [HideInInspector]
        public bool partidaConAmigosSinBots;

        [HideInInspector]
        public bool EsVersionDeRevision;

        [HideInInspector]
        public bool verticalMobile;

        [HideInInspector]
        public bool ejecutandoOperacionSonyManager;

        [HideInInspector]
        public int cocheEnPruebaActual;

        [HideInInspector]
        public int cocheEnPruebaAntes;

        /// <summary>
        /// One record per online trophy won in the session. GuardarEstrellasGanadasEnCircuitoOnline
        /// fills these three arrays in parallel at index numeroTrofeosOnline, so that index has to
        /// stay below 3.
        /// </summary>
        [HideInInspector]
        public int[] circuitoDeLaCopa = new int[3]; //usado para alguna misioncilla def100

        [HideInInspector]
        public int[] posicionDeLaCopa = new int[3]; //usado para alguna misioncilla def100

        [HideInInspector]
        public int[] calidadDeLaCopa = new int[3]; //usado para alguna misioncilla def100

        /// <summary>
        /// Also the next free slot in the three copa arrays.
        /// GuardarEstrellasGanadasEnCircuitoOnline increments it after every write, and it decides
        /// whether the new-trophy flag may be cleared.
        /// </summary>
        [HideInInspector]
        public int numeroTrofeosOnline; //se usa para lo de copas y medallas de la carrera online

        [HideInInspector]
        public bool probandoCoche;

        [HideInInspector]
        public bool derrotaEnCarreraDemo;

        [HideInInspector]
        public bool mandoConectado;
        public bool enSwipe;

        [HideInInspector]
        public bool primeroRequest;

        /// <summary>
        /// Value record for one tournament entrant. Because it is a struct, an element read from a
        /// List is a copy, so a changed score must be stored back into the list to last.
        /// </summary>
        public struct ParticipantesTorneo
        {
            public string nombre;
            public int puntuacion;
            public int rango;
            public string bandera;
            public int escuderia;
            public bool deIA;

            /// <summary>
            /// Stores the six values unchanged. The flag says whether the entrant is AI-controlled,
            /// which keeps it apart from the human entrants that share the list type.
            /// </summary>
            public ParticipantesTorneo(string name, int punt, int rank, string flag, int car, bool esIA)
            {
                this.nombre = name;
                this.puntuacion = punt;
                this.rango = rank;
                this.bandera = flag;
                this.escuderia = car;
                this.deIA = esIA;
            }

            public void SetPuntuacion(int p)
            {
                this.puntuacion = p;
            }
        }

        /// <summary>
        /// The verdict ComprobarEstadoMision hands back through its out parameter alongside the
        /// display text. completada and fallada are final for that race, and progreso means still
        /// undecided.
        /// </summary>
        public enum EstadoMisionEnCarrera : int
        {
            completada,
            progreso,
            fallada
        }

        /// <summary>
        /// Every coin change in this class goes through this setter, so onCambioDeMonedas fires
        /// once per assignment. Reading returns the backing field unchanged.
        /// </summary>
        public int monedas
        {
            get { return Monedas; }
            set
            {
                Monedas = value;
                onCambioDeMonedas.Invoke();
            }
        }

        private void Awake()
        {
            // These resets run on every Awake, including on a duplicate that is about to destroy
            // itself, so the surviving instance's values are left as they were.
            ejecutandoOperacionSonyManager = false;
            volanteThrusmaster = -1;

            promocionDiciembreRachaVictoriasSalidaDemo = false;

            heEntradoEnUnaCarreraOnline = false;
            escalaCircuito = 1f;
            rampaDinamicas = EstadoRampasDinamicas.Moviendose;
            lanzandoElJuegoDesdeElMenuEspecialDeArcades = false;
            ForzarAnzuTelesOff = false;
            ForzarAnzuCartelesOff = false;
            servidorPrivado = false;
            vuelvoDeCarrera = false;

            // DontDestroyOnLoad only keeps root GameObjects, so the object is detached from any
            // parent first.
            transform.SetParent(null);

            // A second copy arriving with a new scene destroys its whole GameObject and returns,
            // so only the original instance keeps the progress data.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                instance = this;
                // Passing the component makes Unity keep its whole GameObject across scene loads.
                DontDestroyOnLoad(this);
            }

            // Platform restriction and online-block flags start permissive. They are reset only on
            // the surviving instance, and other code sets them afterwards.
            leaderBoardsPermitidos = true;
            ugmRestriction = false;
            tieneChatRestriction = false;
            datosPs4Obtenidos = false;
            onlineBloqueadoPorPsn = false;
            onlineBloqueadoPorNuevoParche = false;
            onlineBloqueadoPorPsnPlus = false;
            onlineBloqueadoPorNoInternet = false;
        }

        private void Start()
        {
            // Rebuilt on every Start, so values edited in the inspector are replaced with these
            // seven fixed entries, and a call from ResetearPlayerProgreso repeats the same result.
            nombresPilotosIAEnTorneo = new string[7];
            nombresPilotosIAEnTorneo[0] = "Wolfgang Hunddog";
            nombresPilotosIAEnTorneo[1] = "Marco Pastafiori";
            nombresPilotosIAEnTorneo[2] = "Clint Fastwood";
            nombresPilotosIAEnTorneo[3] = "Luc Les Oeufs";
            nombresPilotosIAEnTorneo[4] = "Xenomporh Rodríguez";
            nombresPilotosIAEnTorneo[5] = "General Zorg";
            nombresPilotosIAEnTorneo[6] = "Johnny Hornyman";
            nombreIDDeCarreraRevanchaOnline = "";
            leaderBoardsPermitidos = true; //vuelvo a ponerlo a true al cargar el juego, para que ya se puedan postear a lederboards los records del jugador
            // Reads the key directly. versionPunArcade stays -1 when nothing was stored.
            versionPunArcade = PlayerPrefs.GetInt("punArcade", -1);
            versionPunPropia = PhotonNetwork.GenerarVersionPUN();

            // For example, ArcadeVR with punArcade stored as 7 uses 7. ArcadeVR without the key,
            // or any other monetization, uses the generated own version.
            if (Config.monetizacion == Config.Monetizacion.ArcadeVR && PlayerPrefs.GetInt("punArcade", -1) != -1)
            {
                versionPun = PlayerPrefs.GetInt("punArcade", -1);
            }
            else
            {
                versionPun = versionPunPropia; //por defecto la version del juego común
            }

            // Restores normal time in case an earlier scene left the game paused or slowed,
            // because coroutine waits and scaled physics depend on it.
            Time.timeScale = 1;
            // Both arrays hold 48 slots, one per TipoPowerup index, matching the 48 ten-digit
            // fields of the saved fusion string.
            fusionesHechas = new int[48];
            fusionesHechasAntesDeCarrera = new int[48];
            rachaDeVictorias = PersistentDataManager.GetInt("RachaDeVictorias", 0);
            rachaDeVictoriasAcumulado = PersistentDataManager.GetInt("rachaDeVictoriasAcumulado", 0);
            // The gift schedule is always replaced. Missions and mission types are replaced only
            // when DataController returns a list, so the current lists survive a null.
            regalosList = DataController.instance.LoadRegalosData();

            if (DataController.instance.LoadMisionesData() != null)
            {
                misionesList = DataController.instance.LoadMisionesData(); //cargo la lista de misiones de data controller
            }

            if (DataController.instance.LoadTiposMisionesData() != null)
            {
                tiposMisionesList = DataController.instance.LoadTiposMisionesData();
            }

            MinutosDeJuegoTotales = PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0);

            // Time counting restarts at zero on load. Earlier play time is already in
            // MinutosDeJuegoTotales.
            tiempoUltimaVezguardado = 0f;
            carrerasOnlineTotales = PersistentDataManager.GetInt("carrerasOnlineTotales", 0);
            carrerasOfflineTotales = PersistentDataManager.GetInt("carrerasOfflineTotales", 0);
            partidasRapidasTotales = PersistentDataManager.GetInt("partidasRapidasTotales", 0);
            // The saved monetization name overrides Config's current value, and the current value
            // is used only when nothing is saved. Enum.Parse throws if the saved text is not a
            // member name of Config.Monetizacion.
            string monetizacionString = PlayerPrefs.GetString("monetizacion",
                Config.monetizacion.ToString()); //no lo he probado, pero así a saber ...
            Config.monetizacion = (Config.Monetizacion)Enum.Parse(typeof(Config.Monetizacion), monetizacionString);

            //leo las fusiones realizadas y las guardo anteriormente porque me ha pasado que he obetenido un bonus nuevo y no me salia la imagen de que lo habia conseguido en el menu, porque me cambiaba el numero del último powerup recogido de la caja en el menu principal
            string StartFusionesRealizadas = "";
            // The default is 480 zeros, 48 fields of ten digits, so a new player decodes to every
            // fusion count being zero.
            for (int a = 0; a < 48; a++)
            {
                StartFusionesRealizadas += "0000000000";
            }

            fusionesHechasAnterior = PersistentDataManager.GetString("fusionesRealizadas", StartFusionesRealizadas);

            // Decodes the fixed-width fields: field i holds characters i*10 to i*10+9. For
            // example, 0000000003 in field 5 gives 3 fusions of type 5. The stored string must be
            // at least 480 characters or Substring throws.
            for (int i = 0; i < 48; i++)
            {
                int cantidadFusiones = 0;
                string numStr = "";
                int indice = i * 10;
                numStr = fusionesHechasAnterior.Substring(indice, 10); //coger el numero en formato string
                cantidadFusiones = ConvertirSTRINGaINT(numStr); //convertir ese formato string a int
                fusionesHechas[i] = cantidadFusiones;
                fusionesHechasAntesDeCarrera[i]
                    = cantidadFusiones; //inicialmente lo igualo, luego en carrera iré cambiando este valor para ir comparando después de cada carrera
            }

            DataController.instance
                .CargarPlayerProgresoDePlayerPrefs(); //evento especial 29.5.2018, porque el player refs usa la cantidad de fusiones realizadas en carrera, y luego le toca a xp, tb si las consigue aunque no haya realizado la primera carrera online
            // Only a partial set is completed. An empty list stays empty, and a list that already
            // holds 36 or more entries is left as it is.
            if (fusionesDesbloqueadas.Count > 0 && fusionesDesbloqueadas.Count < 36)
            {
                DarTodasLasFusiones(); //recalculo si he alcanzado las 36 fusiones en un acumulado
            }

            // Runs only when LogrosRecords exists and the monetization is Viveport.
            if (LogrosRecords.instance && Config.monetizacion == Config.Monetizacion.Viveport)
            {
                LogrosRecords.instance.ComprobarYDarLogroPlatino();
            }
        }

        /// <summary>
        /// Maps a mission type to the powerup the player needs to complete it. Types that need no
        /// powerup, including gaps such as 19, 23 and 24, return ninguno.
        /// </summary>
        public Powerup.TipoPowerup PowerupQueTienesQueUsarLaMisionTipo(int tipoMisionNumero)
        {
            switch (tipoMisionNumero)
            {
                case 7:
                    return Powerup.TipoPowerup.martillo;
                case 8:
                    return Powerup.TipoPowerup.gallina;
                case 9:
                    return Powerup.TipoPowerup.gallina;
                case 10:
                    return Powerup.TipoPowerup.martillo;
                case 11:
                    return Powerup.TipoPowerup.hielo;
                case 12:
                    return Powerup.TipoPowerup.hielo;
                case 13:
                    return Powerup.TipoPowerup.pocionmaxi;
                case 14:
                    // Random.Range with int arguments excludes its upper bound, so it returns 1 or
                    // 2 and each branch has an even chance. Types 20 and 21 use the same coin
                    // flip.
                    if (UnityEngine.Random.Range(1, 3) == 1)
                    {
                        return Powerup.TipoPowerup.brirero;
                    }
                    else
                    {
                        return Powerup.TipoPowerup.ninguno;
                    }
                case 15:
                    return Powerup.TipoPowerup.platano;
                case 16:
                    return Powerup.TipoPowerup.platano;
                case 17:
                    return Powerup.TipoPowerup.pocionmini;
                case 18:
                    return Powerup.TipoPowerup.pocionmini;
                case 20:
                    if (UnityEngine.Random.Range(1, 3) == 1)
                    {
                        return Powerup.TipoPowerup.bazoka;
                    }
                    else
                    {
                        return Powerup.TipoPowerup.platano;
                    }
                case 21:
                    if (UnityEngine.Random.Range(1, 3) == 1)
                    {
                        return Powerup.TipoPowerup.martillo;
                    }
                    else
                    {
                        return Powerup.TipoPowerup.ninguno;
                    }
                case 22:
                    return Powerup.TipoPowerup.bazoka;
                case 25:
                    return Powerup.TipoPowerup.martillo;
                case 33:
                    return Powerup.TipoPowerup.bazoka;
                case 34:
                    return Powerup.TipoPowerup.bazoka;
                default:
                    return Powerup.TipoPowerup.ninguno;
            }
        }

        /// <summary>
        /// Adds only the fusion numbers 1 to 36 that are missing and never duplicates one. The loop
        /// body runs at most once per number, because the first Add makes Contains true.
        /// </summary>
        public void DarTodasLasFusiones()
        {
            for (int f = 1; f <= 36; f++)
            {
                while (!fusionesDesbloqueadas.Contains(f)) fusionesDesbloqueadas.Add(f);
            }
        }

        public void LlamarAGuardarBackupEnUnTiempo()
        {
            // Starts the coroutine on this component. Deactivating or destroying its GameObject
            // before the delay ends stops it, and the backup is then not written.
            StartCoroutine(LlamarAGuardarBackupEnUnTiempoCorutine());
        }

        private IEnumerator LlamarAGuardarBackupEnUnTiempoCorutine()
        {
            // Waits 0.2 seconds using the wait helper before the backup is written.
            yield return WaitsForCorutines.dameEspera(.2f);
            PersistentDataManager.GuardarArchivoDeBackup();
        }

        public void ResetearPlayerProgreso()
        {
            // SetRango recalculates the experience floor against the old rank before storing zero.
            // The next line then sets experience to zero anyway.
            SetRango(0);
            SetExperienciaRango(0);
            // Assigning through the property raises onCambioDeMonedas so coin displays refresh to
            // zero.
            monedas = 0;
            puntosXp = 0;
            numMisionesSuperadas = 0;
            // Each unlock list gets a new instance, so any outside code still holding the old list
            // no longer sees this object's data.
            cochesDesbloqueados = new List<int>();
            circuitosDesbloqueados = new List<int>();
            claxonsDesbloqueados = new List<int>();
            cascosDesbloqueados = new List<int>();
            fusionesDesbloqueadas = new List<int>();
            particulasDerrapesDesbloqueados = new List<int>();
            accesoriosDesbloqueados = new List<int>();

            regalosList = new List<Regalo>();
            misionesList = new List<Mision>();
            tiposMisionesList = new List<TipoMision>();

            rachaDeVictorias = 0;
            rachaDeVictoriasAcumulado = 0;
            dificultadActual = 0;
            MinutosDeJuegoTotales = 0;
            // Put back to -1, but the Start call below immediately sets it to zero again.
            tiempoUltimaVezguardado = -1f;
            carrerasOnlineTotales = 0;
            carrerasOfflineTotales = 0;
            partidasRapidasTotales = 0;

            RecogiendoRegalos = false;

            fusionesHechasAnterior = "";
            siguienteRegaloObtenidoGratis = 0;

            // Start reloads the streaks, counters, gift list, missions and fusion counts from
            // storage and DataController, so the final state depends on what storage holds at this
            // moment, not only on the zeros set above.
            Start();
        }

        public void DesconectarDelOnline()
        {
            // Disconnects half a second later on a coroutine. Like the backup delay, this needs
            // the GameObject to stay active.
            StartCoroutine(DesconectarseAlCaboDeUnTiempo());
        }

        private IEnumerator DesconectarseAlCaboDeUnTiempo()
        {
            yield return WaitsForCorutines.dameEspera(.5f);
            PhotonNetwork.Disconect();
        }

        /// <summary>
        /// Left-pads the decimal text with zeros to ten characters, so 42 becomes 0000000042. A
        /// value that already has ten digits is returned as it is. This is the encoding of the
        /// saved fusion string.
        /// </summary>
        public string ConvertirINTaSTRING10(int num)
        {
            string StrFinal = "";
            string StrNum = num.ToString();
            for (int f = 0; f < 10 - StrNum.Length; f++) //lo relleno de 0 por delante para qeu siempre tenga 10 caractéres
            {
                StrFinal += "0";
            }

            StrFinal += StrNum;
            return StrFinal;
        }

        /// <summary>
        /// Reverses ConvertirINTaSTRING10 for one ten-character field read back from the saved
        /// fusion string.
        /// </summary>
        public int ConvertirSTRINGaINT(string num)
        {
            int numero = 0;

            //recorro los caracteres por si hay alguno a 0
            int i;
            // Counts leading zeros but stops one character short of the end. 0000000042 removes 8
            // characters and parses 42, while 0000000000 keeps a single 0 and parses 0.
            for (i = 0; i < num.Length - 1; i++) //-1 ,porque quiero qeu al menos se quede con algo (0 o 1 digitos)
            {
                if (num[i] != '0')
                {
                    break;
                }
            }

            //ahora coloco el resultado en el string
            num = num.Remove(0, i); //eliminando las X primeras cifras
            // On a parse failure or an empty string, TryParse sets numero to 0, so bad input
            // decodes as zero instead of throwing.
            int.TryParse(num, out numero); //paso de string a int

            return numero;
        }

        public void AñadirFusion(Powerup.TipoPowerup tipo)
        {
            // && binds more tightly than ||, so fusions count in any offline career race, or in
            // online career races that are not friend games.
            if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline ||
                Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && !Config.modoAmigoOnline)
            {
                // (int)tipo indexes the 48-slot array directly, so the enum value must be below
                // 48.
                fusionesHechas[(int)tipo]++;
            }
        }

        //este metodo compara las fusiones realizadas antes de la carera, con las de despues, para saber las nuevas que ha hecho y se las dice a game manager para recogerla en el menu
        public List<Powerup.TipoPowerup> CompararFusionesRealizadasEnCarrera()
        {
            List<Powerup.TipoPowerup> devolver = new List<Powerup.TipoPowerup>();
            string fusionesHastaLaFecha = "";
            // Each pass writes count i into the string to be saved, compares it with the snapshot,
            // and then refreshes the snapshot. Calling twice in a row therefore returns an empty
            // list the second time.
            for (int i = 0; i < fusionesHechas.Length; i++)
            {
                fusionesHastaLaFecha += ConvertirINTaSTRING10(fusionesHechas[i]);
                // Only a first-ever fusion is reported: a type going from 0 to 1 is listed, while
                // one going from 3 to 5 is not.
                if (fusionesHechas[i] > 0 && fusionesHechasAntesDeCarrera[i] == 0) //ha habido un cambio
                {
                    devolver.Add((Powerup.TipoPowerup)i);
                }

                fusionesHechasAntesDeCarrera[i] = fusionesHechas[i]; //igualo ahora para seguir comparando despues
            }

            // Afterwards the saved string, fusionesHechasAnterior and the snapshot all equal the
            // current counts.
            GuardarFusionesHechas(fusionesHastaLaFecha);
            return devolver;
        }

        public void GuardarFusionesHechas(string st)
        {
            // Written under the same fusionesRealizadas key that Start decodes, and in the same
            // ten-digit layout.
            PersistentDataManager.SetString("fusionesRealizadas", st);
            fusionesHechasAnterior = st;
        }

        private void OnEnable()
        {
            // Counting restarts whenever the component is re-enabled, so time spent disabled is
            // never added.
            tiempoUltimaVezguardado = 0f;
        }

        private void OnDisable()
        {
            // Disabling, which also happens on quit or destruction, saves the elapsed minutes to
            // storage.
            GuardarTiempoDeJuego();
        }

        private void Update()
        {
            // Unscaled delta keeps counting while Time.timeScale is 0 or slowed, so paused menus
            // still add play time.
            tiempoUltimaVezguardado += Time.unscaledDeltaTime;
        }

        /// <summary>
        /// Guadar el tiempo que se ha estado jugando desde la última vez que se he guardado (al salirse del juego o al guardar los settings)
        /// </summary>
        public void GuardarTiempoDeJuego()
        {
            // Reloads the stored total first, so minutes saved elsewhere are not overwritten by an
            // older value held in memory.
            MinutosDeJuegoTotales = PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0);
            float difenMinutos = tiempoUltimaVezguardado / 60f;
            // Rounds to the nearest minute with halves rounding down. 150 seconds is 2.5 minutes
            // and stays 2, while 155 seconds is about 2.58, becomes 3.58 and truncates to 3.
            if (difenMinutos - (int)difenMinutos > .5f)
            {
                difenMinutos++;
            }

            MinutosDeJuegoTotales = MinutosDeJuegoTotales + (int)difenMinutos;
            PersistentDataManager.SetInt("MinutosDeJuegoTotales", MinutosDeJuegoTotales);
            // Clearing the counter keeps the same seconds from being added again by a later save.
            tiempoUltimaVezguardado = 0f;
        }

        public string GetNombreDelJugador()
        {
            if (LogrosRecords.instance)
            {
                // The platform name is only the default. A stored NombreJugador always wins over
                // it.
                string nombre = PersistentDataManager.GetString("NombreJugador",
                    LogrosRecords.instance.DameMiNombre()); //provisional
                if (nombre == "")
                {
                    // Random.Range with ints returns 10000 to 99998, giving names such as Player
                    // 12345. The name is saved so the same one comes back on later calls.
                    nombre = "Player " + UnityEngine.Random.Range(10000, 99999);
                    SetNombreDelJugador(nombre);
                }

                return nombre;
            }
            else
            {
                // Without LogrosRecords the random default is written back on every call, so the
                // first generated name becomes the stored one and stays fixed.
                string nombre = PersistentDataManager.GetString("NombreJugador",
                    "Player " + UnityEngine.Random.Range(10000, 99999)); //provisional
                SetNombreDelJugador(nombre);
                if (nombre == "")
                {
                    nombre = "Player " + UnityEngine.Random.Range(10000, 99999);
                    SetNombreDelJugador(nombre);
                }

                return nombre;
            }
        }

        public void SetNombreDelJugador(string nombre)
        {
            PersistentDataManager.SetString("NombreJugador", nombre);
        }

        public string GetMatriculaDelJugador()
        {
            string matricula = "";

            // Starts from the platform plate when LogrosRecords exists, and otherwise from an
            // empty string.
            if (LogrosRecords.instance)
            {
                matricula = LogrosRecords.instance.DameMiMatricula();
            }

            // With ugmRestriction the stored MiMatricula is ignored. If there is no platform
            // plate, the plate becomes the first five characters of the player name, so Player
            // 12345 gives Playe. Only the exact name Player maps to TK.
            if (ugmRestriction)
            {
                // Any exception while building the plate falls back to TK.
                try
                {
                    if (matricula == "")
                    {
                        matricula = this.GetNombreDelJugador();
                        if (matricula == "Player")
                        {
                            matricula = "TK";
                        }
                        else
                        {
                            matricula = matricula.Substring(0, (matricula.Length > 5 ? 5 : matricula.Length));
                        }
                    }
                }
                catch
                {
                    matricula = "TK";
                }
            }
            else
            {
                // Without the restriction, a stored MiMatricula always wins, with the platform
                // plate or TK as the default when nothing is stored.
                if (matricula == "")
                {
                    matricula = PersistentDataManager.GetString("MiMatricula", "TK");
                }
                else
                {
                    matricula = PersistentDataManager.GetString("MiMatricula", matricula);
                }
            }

            // Final guard: an empty plate from any path becomes TK.
            if (matricula == "")
            {
                matricula = "TK"; //provisional
            }

            return matricula;
        }

        public void SetMatriculaDelJugador(string matricula)
        {
            // Under ugmRestriction the argument is discarded and replaced by the value built from
            // the player name, so the plate passed in is never stored.
            if (ugmRestriction)
            {
                //lo fuerzo a partir del primer nombre
                try
                {
                    matricula = this.GetNombreDelJugador();
                    if (matricula == "Player")
                    {
                        matricula = "TK";
                    }
                    else
                    {
                        matricula = matricula.Substring(0, (matricula.Length > 5 ? 5 : matricula.Length));
                    }
                }
                catch
                {
                    matricula = "TK";
                }
            }

            if (matricula == "")
            {
                matricula = "TK"; //provisional
            }

            PersistentDataManager.SetString("MiMatricula", matricula);
        }

        /// <summary>
        /// Comprueba si tengo desbloqueado algo de una posible lista, por ejemplo si ya no se pueden desbloquear más accesorios
        ///devuelve false si ya no desbloqueo más de un tipo, true en caso contrario de tipo Powerup.TipoPowerup
        /// </summary>
        /// <param name="nombreDelPowerup"></param>
        /// <returns></returns>
        private bool PuedoRegalarUnRegaloDeTipo(Regalo.TipoRegalo esteTipo)
        {
            // Nada and Monedas are always allowed, and Fusion never is. Other types are allowed
            // while their unlock list is below its cap, and any type not listed falls through to
            // false.
            if (esteTipo == Regalo.TipoRegalo.Nada)
            {
                return true;
            }
            else if (esteTipo == Regalo.TipoRegalo.Accesorio) //accesorio, 150 máximo
            {
                if (accesoriosDesbloqueados.Count < 150)
                {
                    return true;
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Circuito) //circuitos, hay 22 máximo
            {
                // The circuit cap depends on monetization: none are given under Pro, fewer than 3
                // must be owned under Demo, fewer than 2 under Viveport, and fewer than 22
                // otherwise.
                if (Config.monetizacion == Config.Monetizacion.Pro) //como en la pro ya lo tienes todo, no puedes regalar más circuitos, así pues no pueden tocar otros regalos
                {
                    return false;
                }
                else if (Config.monetizacion == Config.Monetizacion.Demo) //circuitos, hay 3 máximo
                {
                    if (circuitosDesbloqueados.Count < 3)
                    {
                        return true;
                    }
                }
                else if (Config.monetizacion == Config.Monetizacion.Viveport) //circuitos, hay 2 máximo
                {
                    if (circuitosDesbloqueados.Count < 2)
                    {
                        return true;
                    }
                }
                else //circuitos, hay 22 máximo
                {
                    if (circuitosDesbloqueados.Count < 22)
                    {
                        return true;
                    }
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Coche) //coches, hay 30 máximo
            {
                if (cochesDesbloqueados.Count < 30)
                {
                    return true;
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Claxon) //claxons, hay 15 máximo
            {
                if (claxonsDesbloqueados.Count < 15)
                {
                    return true;
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Fusion) //las fusiones no se regalan
            {
                return false;
            }
            else if (esteTipo == Regalo.TipoRegalo.Derrape) //derrapes, hay 7 máximo
            {
                if (particulasDerrapesDesbloqueados.Count < 7)
                {
                    return true;
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Monedas) //monedas, se puede dar siempre
            {
                return true;
            }
            else if (esteTipo == Regalo.TipoRegalo.Rango) //rango, hasta el 99
            {
                // Uses GetRango, so a debug-forced rank also decides whether rank gifts remain.
                if (GetRango() < 99)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The name strings must match the Coches enum member names exactly, because GetRangoCoche
        /// and mission 44 pass an enum's ToString here. Codes are grouped in hundreds: 1-5, 101-113
        /// and 201-212.
        /// </summary>
        public int NumeroDeCocheConEsteNombre(string nombre)
        {
            if (nombre == "Furgo")
            {
                return 1;
            }
            else if (nombre == "Escarabajo")
            {
                return 2;
            }
            else if (nombre == "Citroen2Caballos")
            {
                return 3;
            }
            else if (nombre == "Mini")
            {
                return 4;
            }
            else if (nombre == "Kart")
            {
                return 5;
            }
            else if (nombre == "Delorean")
            {
                return 101;
            }
            else if (nombre == "KITT")
            {
                return 102;
            }
            else if (nombre == "Bmw")
            {
                return 103;
            }
            else if (nombre == "Mustang")
            {
                return 104;
            }
            else if (nombre == "Gullwing")
            {
                return 105;
            }
            else if (nombre == "RenaultCopaTurbo")
            {
                return 106;
            }
            else if (nombre == "F1_Camel")
            {
                return 107;
            }
            else if (nombre == "F1_Eagle")
            {
                return 108;
            }
            else if (nombre == "F1_Gallus")
            {
                return 109;
            }
            else if (nombre == "F1_McAlien")
            {
                return 110;
            }
            else if (nombre == "F1_MiniToro")
            {
                return 111;
            }
            else if (nombre == "F1_Olive")
            {
                return 112;
            }
            else if (nombre == "F1_Snake")
            {
                return 113;
            }
            else if (nombre == "MercedesAMG")
            {
                return 201;
            }
            else if (nombre == "TestaRossa")
            {
                return 202;
            }
            else if (nombre == "Ferrari")
            {
                return 203;
            }
            else if (nombre == "Competicion")
            {
                return 204;
            }
            else if (nombre == "Lambito")
            {
                return 205;
            }
            else if (nombre == "JaguarCoupe")
            {
                return 206;
            }
            else if (nombre == "Bugatti")
            {
                return 207;
            }
            else if (nombre == "McLaren")
            {
                return 208;
            }
            else if (nombre == "AlfaRomeo")
            {
                return 209;
            }
            else if (nombre == "F1_GrandToro")
            {
                return 210;
            }
            else if (nombre == "F1_Caballino")
            {
                return 211;
            }
            else if (nombre == "F1_German")
            {
                return 212;
            }

            return 0; //nunca debería entrar aqui, siempre debería venir con un nombre válido
        }

        /// <summary>
        /// Inverse of NumeroDeCocheConEsteNombre, from code to enum value. Any unknown code,
        /// including 0, gives KartDeRecreativa instead of failing.
        /// </summary>
        public Coches TipoDeCocheConEsteCodigo(int numero)
        {
            if (numero == 1)
            {
                return Coches.Furgo;
            }
            else if (numero == 2)
            {
                return Coches.Escarabajo;
            }
            else if (numero == 3)
            {
                return Coches.Citroen2Caballos;
            }
            else if (numero == 4)
            {
                return Coches.Mini;
            }
            else if (numero == 5)
            {
                return Coches.Kart;
            }
            else if (numero == 101)
            {
                return Coches.Delorean;
            }
            else if (numero == 102)
            {
                return Coches.KITT;
            }
            else if (numero == 103)
            {
                return Coches.Bmw;
            }
            else if (numero == 104)
            {
                return Coches.Mustang;
            }
            else if (numero == 105)
            {
                return Coches.Gullwing;
            }
            else if (numero == 106)
            {
                return Coches.RenaultCopaTurbo;
            }
            else if (numero == 107)
            {
                return Coches.F1_Camel;
            }
            else if (numero == 108)
            {
                return Coches.F1_Eagle;
            }
            else if (numero == 109)
            {
                return Coches.F1_Gallus;
            }
            else if (numero == 110)
            {
                return Coches.F1_McAlien;
            }
            else if (numero == 111)
            {
                return Coches.F1_MiniToro;
            }
            else if (numero == 112)
            {
                return Coches.F1_Olive;
            }
            else if (numero == 113)
            {
                return Coches.F1_Snake;
            }
            else if (numero == 201)
            {
                return Coches.MercedesAMG;
            }
            else if (numero == 202)
            {
                return Coches.TestaRossa;
            }
            else if (numero == 203)
            {
                return Coches.Ferrari;
            }
            else if (numero == 204)
            {
                return Coches.Competicion;
            }
            else if (numero == 205)
            {
                return Coches.Lambito;
            }
            else if (numero == 206)
            {
                return Coches.JaguarCoupe;
            }
            else if (numero == 207)
            {
                return Coches.Bugatti;
            }
            else if (numero == 208)
            {
                return Coches.McLaren;
            }
            else if (numero == 209)
            {
                return Coches.AlfaRomeo;
            }
            else if (numero == 210)
            {
                return Coches.F1_GrandToro;
            }
            else if (numero == 211)
            {
                return Coches.F1_Caballino;
            }
            else if (numero == 212)
            {
                return Coches.F1_German;
            }

            return Coches.KartDeRecreativa;
        }

        /// <summary>
        /// Menu numbers differ from the numeric prefixes of the scene names: 23_FirstDrive is menu
        /// circuit 1, and 01_Melbourne_MD is menu circuit 4.
        /// </summary>
        public int NumeroDeCircuitoConEsteNombre(string nombre)
        {
            //devuelve el office del circuito en el menú, en en office de la fecha real

            if (nombre == "23_FirstDrive")
            {
                return 1;
            }
            else if (nombre == "05_Catalunya_MD")
            {
                return 2;
            }
            else if (nombre == "20_YasMarina_NOCHE")
            {
                return 3;
            }
            else if (nombre == "01_Melbourne_MD")
            {
                return 4;
            }
            else if (nombre == "04_Sakhir_MD")
            {
                return 5;
            }
            else if (nombre == "16_Sochi_MD")
            {
                return 6;
            }
            else if (nombre == "02_Sepang_MD")
            {
                return 7;
            }
            else if (nombre == "03_Shanghai_MD")
            {
                return 8;
            }
            else if (nombre == "06_Monaco_OK")
            {
                return 9;
            }
            else if (nombre == "21_Baku_MD")
            {
                return 10;
            }
            else if (nombre == "08_Spielberg_MD")
            {
                return 11;
            }
            else if (nombre == "09_Silverstone_MD")
            {
                return 12;
            }
            else if (nombre == "10_Hockenheim_MD")
            {
                return 13;
            }
            else if (nombre == "11_Budapest_MD")
            {
                return 14;
            }
            else if (nombre == "12_Spa_MD")
            {
                return 15;
            }
            else if (nombre == "13_Monza_MD")
            {
                return 16;
            }
            else if (nombre == "14_Singapore_NOCHE")
            {
                return 17;
            }
            else if (nombre == "15_Suzuka_MD")
            {
                return 18;
            }
            else if (nombre == "17_Austin_MD")
            {
                return 19;
            }
            else if (nombre == "18_Mexico_MD")
            {
                return 20;
            }
            else if (nombre == "19_SaoPaulo_MD")
            {
                return 21;
            }
            else if (nombre == "07_Gillesvilleneuve_MD")
            {
                return 22;
            }

            return 0; //nunca debería entrar aquí, el nombre no está escrito
        }

        /// <summary>
        /// Inverse of NumeroDeCircuitoConEsteNombre. Numbers outside 1 to 22 give an empty string.
        /// </summary>
        public string NombreDelCircuitoConEsteNumero(int numCircuito)
        {
            //devuelve el nombe del circuito que le pasas según el office del menú, en en office de la fecha real
            if (numCircuito == 1)
            {
                return "23_FirstDrive";
            }
            else if (numCircuito == 2)
            {
                return "05_Catalunya_MD";
            }
            else if (numCircuito == 3)
            {
                return "20_YasMarina_NOCHE";
            }
            else if (numCircuito == 4)
            {
                return "01_Melbourne_MD";
            }
            else if (numCircuito == 5)
            {
                return "04_Sakhir_MD";
            }
            else if (numCircuito == 6)
            {
                return "16_Sochi_MD";
            }
            else if (numCircuito == 7)
            {
                return "02_Sepang_MD";
            }
            else if (numCircuito == 8)
            {
                return "03_Shanghai_MD";
            }
            else if (numCircuito == 9)
            {
                return "06_Monaco_OK";
            }
            else if (numCircuito == 10)
            {
                return "21_Baku_MD";
            }
            else if (numCircuito == 11)
            {
                return "08_Spielberg_MD";
            }
            else if (numCircuito == 12)
            {
                return "09_Silverstone_MD";
            }
            else if (numCircuito == 13)
            {
                return "10_Hockenheim_MD";
            }
            else if (numCircuito == 14)
            {
                return "11_Budapest_MD";
            }
            else if (numCircuito == 15)
            {
                return "12_Spa_MD";
            }
            else if (numCircuito == 16)
            {
                return "13_Monza_MD";
            }
            else if (numCircuito == 17)
            {
                return "14_Singapore_NOCHE";
            }
            else if (numCircuito == 18)
            {
                return "15_Suzuka_MD";
            }
            else if (numCircuito == 19)
            {
                return "17_Austin_MD";
            }
            else if (numCircuito == 20)
            {
                return "18_Mexico_MD";
            }
            else if (numCircuito == 21)
            {
                return "19_SaoPaulo_MD";
            }
            else if (numCircuito == 22)
            {
                return "07_Gillesvilleneuve_MD";
            }

            return ""; //nunca debería entrar aquí, el nombre no está escrito
        }

        /// <summary>
        /// Devuelve true si el coche que me pasas ya lo tengo desbloqueado
        /// </summary>
        /// <param name="nombreCoche"></param>
        /// <returns></returns>
        public bool TengoDesbloqueadoElCocheLlamado(string nombreCoche)
        {
            // Goes through NumeroDeCocheConEsteNombre, so the name must be a Coches member name.
            // An unknown name becomes code 0 before the list lookup.
            return cochesDesbloqueados.Contains(NumeroDeCocheConEsteNombre(nombreCoche));
        }

        /// <summary>
        /// Devuelve true si la fusion que me pasas ya lo tengo desbloqueada
        /// </summary>
        /// <param name="nombreCoche"></param>
        /// <returns></returns>
        public bool TengoDesbloqueadaLaFusion(int numFusion)
        {
            // Takes a fusion number 1 to 36 directly, unlike the powerup-based check further down.
            return fusionesDesbloqueadas.Contains(numFusion);
        }

        /// <summary>
        /// Numbers the 36 fusion powerups 1 to 36 in this fixed order. Plain powerups and anything
        /// else return 0, which callers treat as needing no unlock.
        /// </summary>
        public int numeroDeFusionDeEstePowerup(Powerup.TipoPowerup A)
        {
            if (
                A == Powerup.TipoPowerup.gallinaBrirero)
            {
                return 1;
            }
            else if (
                A == Powerup.TipoPowerup.gallinaPlatano)
            {
                return 2;
            }
            else if (
                A == Powerup.TipoPowerup.gallinaPocionmini)
            {
                return 3;
            }
            else if (
                A == Powerup.TipoPowerup.gallinaPocionmaxi)
            {
                return 4;
            }
            else if (
                A == Powerup.TipoPowerup.gallinaMartillo)
            {
                return 5;
            }
            else if (
                A == Powerup.TipoPowerup.gallinaBazoka)
            {
                return 6;
            }
            else if (
                A == Powerup.TipoPowerup.gallinaHielo)
            {
                return 7;
            }
            else if (
                A == Powerup.TipoPowerup.gallinaEscudo)
            {
                return 8;
            }
            else if (
                A == Powerup.TipoPowerup.platanoBrirero)
            {
                return 9;
            }
            else if (
                A == Powerup.TipoPowerup.platanoPocionmaxi)
            {
                return 10;
            }
            else if (
                A == Powerup.TipoPowerup.platanoEscudo)
            {
                return 11;
            }
            else if (
                A == Powerup.TipoPowerup.platanoMartillo)
            {
                return 12;
            }
            else if (
                A == Powerup.TipoPowerup.platanoHielo)
            {
                return 13;
            }
            else if (
                A == Powerup.TipoPowerup.brireropocionmaxi)
            {
                return 14;
            }
            else if (
                A == Powerup.TipoPowerup.brireroEscudo)
            {
                return 15;
            }
            else if (
                A == Powerup.TipoPowerup.martilloBrirero)
            {
                return 16;
            }
            else if (
                A == Powerup.TipoPowerup.martilloPocionmaxi)
            {
                return 17;
            }
            else if (
                A == Powerup.TipoPowerup.martilloHielo)
            {
                return 18;
            }
            else if (
                A == Powerup.TipoPowerup.martilloEscudo)
            {
                return 19;
            }
            else if (
                A == Powerup.TipoPowerup.martilloBazoka)
            {
                return 20;
            }
            else if (
                A == Powerup.TipoPowerup.bazokaPocionmini)
            {
                return 21;
            }
            else if (
                A == Powerup.TipoPowerup.bazokaPocionmaxi)
            {
                return 22;
            }
            else if (
                A == Powerup.TipoPowerup.bazokaPlatano)
            {
                return 23;
            }
            else if (
                A == Powerup.TipoPowerup.bazokaBrirero)
            {
                return 24;
            }
            else if (
                A == Powerup.TipoPowerup.bazokaHielo)
            {
                return 25;
            }
            else if (
                A == Powerup.TipoPowerup.bazokaEscudo)
            {
                return 26;
            }
            else if (
                A == Powerup.TipoPowerup.hieloBrirero)
            {
                return 27;
            }
            else if (
                A == Powerup.TipoPowerup.hieloPocionmaxi)
            {
                return 28;
            }

            else if (
                A == Powerup.TipoPowerup.escudoPocionmaxi)
            {
                return 29;
            }
            else if (
                A == Powerup.TipoPowerup.escudoPocionmini)
            {
                return 30;
            }
            else if (
                A == Powerup.TipoPowerup.escudoPlatanoPocionmini)
            {
                return 31;
            }
            else if (
                A == Powerup.TipoPowerup.escudoHieloPocionmini)
            {
                return 32;
            }
            else if (
                A == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
            {
                return 33;
            }
            else if (
                A == Powerup.TipoPowerup.escudoMartilloPocionmini)
            {
                return 34;
            }
            else if (
                A == Powerup.TipoPowerup.escudoBrireroPocionmini)
            {
                return 35;
            }
            else if (
                A == Powerup.TipoPowerup.hieloEscudo)
            {
                return 36;
            }

            return 0;
        }

        /// <summary>
        /// Devuelve true si el Powerup que me pasas ya lo tengo desbloqueado, no puedo usar el de maraca o escudo nunca, así que
        /// devuelve true directamente, el resto se hace comprobando su fusión correspondiente
        /// </summary>
        /// <param name="A"></param>
        /// <returns></returns>
        public bool TengoDesbloqueadaLaFusionDeEStePowerup(Powerup.TipoPowerup A)
        {
            // The debug switch makes every powerup available whatever has been unlocked.
            if (Debugs.desactivarPowerupsEnjaulados)
            {
                return true;
            }

            int numeroDeLaFusion = numeroDeFusionDeEstePowerup(A);

            // A zero fusion number means a plain powerup, which is always usable.
            if (numeroDeLaFusion == 0)
            {
                return true;
            }

            return fusionesDesbloqueadas.Contains(numeroDeLaFusion);
        }

        /// <summary>
        /// Quality tier: 1 for the cars with codes 1-5, 2 for the road and sports cars, and 3 for
        /// the F1 cars. Cars not listed, such as KartDeRecreativa, count as 2.
        /// </summary>
        public int CalidadDelCoche(Coches coche)
        {
            switch (coche)
            {
                case Coches.Furgo: return 1;
                case Coches.Kart: return 1;
                case Coches.Mini: return 1;
                case Coches.Escarabajo: return 1;
                case Coches.Citroen2Caballos: return 1;

                case Coches.Lambito: return 2;
                case Coches.Bugatti: return 2;
                case Coches.Competicion: return 2;
                case Coches.Delorean: return 2;
                case Coches.Ferrari: return 2;
                case Coches.Mustang: return 2;
                case Coches.Bmw: return 2;
                case Coches.JaguarCoupe: return 2;
                case Coches.TestaRossa: return 2;
                case Coches.MercedesAMG: return 2;
                case Coches.KITT: return 2;
                case Coches.RenaultCopaTurbo: return 2;
                case Coches.McLaren: return 2;
                case Coches.Gullwing: return 2;
                case Coches.AlfaRomeo: return 2;
                case Coches.F1_GrandToro: return 3;
                case Coches.F1_Caballino: return 3;
                case Coches.F1_German: return 3;

                case Coches.F1_Camel: return 3;
                case Coches.F1_Eagle: return 3;
                case Coches.F1_Gallus: return 3;
                case Coches.F1_McAlien: return 3;
                case Coches.F1_MiniToro: return 3;
                case Coches.F1_Olive: return 3;
                case Coches.F1_Snake: return 3;

                default: return 2;
            }
        }

        /// <summary>
        /// Prices by code band: below 100, 100 to 106, 107 to 209, and 210 and up. Demo and Pro
        /// double each band. For example, code 108 costs 3500 normally and 7000 in Demo, and code
        /// 211 costs 7000 normally.
        /// </summary>
        public int PrecioDelCoche(int numCoche)
        {
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                if (numCoche < 100)
                {
                    return 3000;
                }
                else if (numCoche < 107)
                {
                    return 5000;
                }
                else if (numCoche >= 210)
                {
                    return 14000;
                }
                else
                {
                    return 7000;
                }
            }
            else
            {
                if (numCoche < 100)
                {
                    return 1500;
                }
                else if (numCoche < 107)
                {
                    return 2500;
                }
                else if (numCoche >= 210)
                {
                    return 7000;
                }
                else
                {
                    return 3500;
                }
            }
        }

        /// <summary>
        /// Starting level by code band: 1 below 100, 5 for 100 to 106, and 10 for 107 and above.
        /// MejorarCoche counts its upgrade cap from this value.
        /// </summary>
        public int NivelDelCocheBase(int numCoche)
        {
            if (numCoche < 100)
            {
                return 1;
            }
            else if (numCoche < 107)
            {
                return 5;
            }
            else
            {
                return 10;
            }
        }

        public int NivelDelCoche(int numCoche)
        {
            // ArcadeVR with escalaCircuito at 2 skips the clamp and returns a fixed 65.
            if (Config.monetizacion == Config.Monetizacion.ArcadeVR && PlayerProgreso.instance.escalaCircuito == 2f)
            {
                return 65;
            }

            // Level is the base plus stored upgrades under the key mejoraCoche_ followed by the
            // code, clamped to 1..20. For example, code 103 with 3 upgrades is 5 + 3 = 8.
            return Mathf.Clamp(NivelDelCocheBase(numCoche) + PersistentDataManager.GetInt("mejoraCoche_" + numCoche, 0), 1,
                20);
        }

        public int PrecioMejoraCoche(int numCoche)
        {
            int nivel = NivelDelCocheBase(numCoche);
            // Cost grows with the current level: (upgrades + base) * 20. The band then multiplies
            // it by 1, 2 or 3, and Demo and Pro double that.
            int precioBase = (PersistentDataManager.GetInt("mejoraCoche_" + numCoche, 0) + nivel) * 20;

            // For example, code 103 with 2 upgrades is (2 + 5) * 20 = 140, times 2 for its band
            // gives 280, or 560 in Demo.
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                if (numCoche < 100)
                {
                    return precioBase * 2;
                }
                else if (numCoche < 107)
                {
                    return precioBase * 2 * 2;
                }
                else
                {
                    return precioBase * 3 * 2;
                }
            }
            else
            {
                if (numCoche < 100)
                {
                    return precioBase;
                }
                else if (numCoche < 107)
                {
                    return precioBase * 2;
                }
                else
                {
                    return precioBase * 3;
                }
            }
        }

        public int MejorarCoche(int numCoche)
        {
            // Returns 1 on success, -1 when coins are short, -2 at the level cap and -3 when the
            // car is not owned. Ownership is checked first, so an unowned car at the cap still
            // returns -3.
            if (!cochesDesbloqueados.Contains(numCoche))
            {
                return -3; //no puedes mejorar un coche que no tienes desbloqueado
            }

            int nivel = NivelDelCocheBase(numCoche);
            int nivelExtraActual = PersistentDataManager.GetInt("mejoraCoche_" + numCoche, 0);
            // Stops at a total of 20, so base-10 cars take up to 10 upgrades and base-1 cars up to
            // 19.
            if (nivelExtraActual + nivel < 20) //así no se puede aumentar de 20 a 21
            {
                if (monedas < PrecioMejoraCoche(numCoche))
                {
                    return -1;
                }

                // The price is read again after the check. It is unchanged, because the stored
                // upgrade count has not moved yet.
                monedas -= PrecioMejoraCoche(numCoche);
                nivelExtraActual++;
                // The upgrade count is saved immediately under the car's key, through
                // PersistentDataManager rather than DataController.
                PersistentDataManager.SetInt("mejoraCoche_" + numCoche, nivelExtraActual);
                return 1;
            }
            else
            {
                return -2; //return -2 que la versión antigua indica que no se puede aumentar de nivel tal y como está
            }
        }

        public int MejorarCocheCartas(int numCoche, int precio)
        {
            // Same result codes and cap as MejorarCoche, but it charges the price the caller
            // passes instead of PrecioMejoraCoche.
            if (!cochesDesbloqueados.Contains(numCoche))
            {
                return -3; //no puedes mejorar un coche que no tienes desbloqueado
            }

            int nivel = NivelDelCocheBase(numCoche);
            int nivelExtraActual = PersistentDataManager.GetInt("mejoraCoche_" + numCoche, 0);
            if (nivelExtraActual + nivel < 20) //así no se puede aumentar de 20 a 21
            {
                if (monedas < precio)
                {
                    return -1;
                }

                monedas -= precio;
                nivelExtraActual++;
                PersistentDataManager.SetInt("mejoraCoche_" + numCoche, nivelExtraActual);
                return 1;
            }
            else
            {
                return -2; //return -2 que la versión antigua indica que no se puede aumentar de nivel tal y como está
            }
        }

        public int PrecioDelCircuito(int numCircuito)
        {
            // The circuit number is ignored: 4800 in Demo and Pro, 1200 otherwise. The flat price
            // lets DarTodasLasCopas credit and refund exact amounts.
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                return 4800;
            }
            else
            {
                return 1200;
            }
        }

        public int PrecioDelDerrape(int numDerrape)
        {
            // Flat price whatever the particle number, doubled in Demo and Pro like the other shop
            // items.
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                return 4000;
            }
            else
            {
                return 2000;
            }
        }

        public int PrecioDelAccesorio(int numAccesorio)
        {
            // Bands follow the accessory code layout car code * 100 + slot. Below 10000 belongs to
            // a car coded under 100, below 20000 to a 1xx car, and the rest to 2xx cars. For
            // example, 10302 costs 1200 normally and 2400 in Demo.
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                if (numAccesorio < 10000)
                {
                    return 1800;
                }
                else if (numAccesorio < 20000)
                {
                    return 2400;
                }
                else
                {
                    return 2800;
                }
            }
            else
            {
                if (numAccesorio < 10000)
                {
                    return 900;
                }
                else if (numAccesorio < 20000)
                {
                    return 1200;
                }
                else
                {
                    return 1400;
                }
            }
        }

        public int PrecioDelClaxon(int numClaxon)
        {
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                return 1500;
            }
            else
            {
                return 750;
            }
        }

        public int PrecioDelCasco(int numCasco)
        {
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                return 3000;
            }
            else
            {
                return 1500;
            }
        }

        public int PrecioDeLaFusion(int numFusion)
        {
            if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Pro)
            {
                return 1500;
            }
            else
            {
                return 750;
            }
        }

        //esta es la compra estandard, excepto la de los circuitos que tiene algunos extras, esta función devuelve false si no hay
        //pasta para comprar o si el codigo está en la lista de desbloqueados
        //true devuelve q ha realizado la compra

        private bool CompraEstandard(int codigo, int precio, List<int> lista)
        {
            // Coins are checked before ownership, so an owned item the player cannot afford also
            // returns false with nothing changed.
            if (precio > monedas)
            {
                return false;
            }

            if (!lista.Contains(codigo))
            {
                // The deduction goes through the monedas setter. The code is then added and all
                // progress is saved through DataController, so a purchase is stored at once.
                monedas -= precio;
                lista.Add(codigo);
                DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
                return true;
            }

            // Already owned: no charge, and false is returned.
            return false;
        }

        //esta es la compra estandard, excepto la de los circuitos que tiene algunos extras, esta función devuelve false si no hay
        //pasta para comprar o si el codigo está en la lista de desbloqueados
        //true devuelve q ha realizado la compra
        private bool PuedoComprarEstandard(int codigo, int precio, List<int> lista)
        {
            // Same two checks as CompraEstandard with no side effects, so true here means the
            // matching purchase would succeed if coins and the list do not change in between.
            if (precio > monedas)
            {
                return false;
            }

            if (!lista.Contains(codigo)) //evitar que me faccione dos veces el mismo aún teniendome que cobrarme
            {
                return true;
            }

            return false;
        }

        public bool ComprarClaxon(int numClaxon)
        {
            return CompraEstandard(numClaxon, PrecioDelClaxon(numClaxon), claxonsDesbloqueados);
        }

        public bool PuedoComprarClaxon(int numClaxon)
        {
            return PuedoComprarEstandard(numClaxon, PrecioDelClaxon(numClaxon), claxonsDesbloqueados);
        }

        public bool ComprarCasco(int numCasco)
        {
            return CompraEstandard(numCasco, PrecioDelCasco(numCasco), cascosDesbloqueados);
        }

        public bool PuedoComprarCasco(int numCasco)
        {
            return PuedoComprarEstandard(numCasco, PrecioDelCasco(numCasco), cascosDesbloqueados);
        }

        public bool ComprarFusion(int numFusion)
        {
            return CompraEstandard(numFusion, PrecioDeLaFusion(numFusion), fusionesDesbloqueadas);
        }

        public bool ComprarFusionDeEstePowerup(Powerup.TipoPowerup powerup)
        {
            // Powerups with fusion number 0 need no unlock, so this reports success without
            // charging anything.
            int numeroDeLaFusion = numeroDeFusionDeEstePowerup(powerup);

            if (numeroDeLaFusion == 0)
            {
                return true;
            }

            return CompraEstandard(numeroDeLaFusion, PrecioDeLaFusion(numeroDeLaFusion), fusionesDesbloqueadas);
        }

        public bool ComprarCoche(int numCoche)
        {
            // Takes a car code, not an enum value. The price comes from the code band in
            // PrecioDelCoche.
            return CompraEstandard(numCoche, PrecioDelCoche(numCoche), cochesDesbloqueados);
        }

        public bool ComprarDerrape(int numDerrape)
        {
            return CompraEstandard(numDerrape, PrecioDelDerrape(numDerrape), particulasDerrapesDesbloqueados);
        }

        public bool PuedoComprarDerrape(int numDerrape)
        {
            return PuedoComprarEstandard(numDerrape, PrecioDelDerrape(numDerrape), particulasDerrapesDesbloqueados);
        }

        public bool ComprarCircuito(int numCircuito)
        {
            // Circuits use the same generic purchase with menu numbers 1 to 22. DarTodasLasCopas
            // calls this once per circuit.
            return CompraEstandard(numCircuito, PrecioDelCircuito(numCircuito), circuitosDesbloqueados);
        }

        public bool ComprarAccesorio(int numAccesorio)
        {
            return CompraEstandard(numAccesorio, PrecioDelAccesorio(numAccesorio), accesoriosDesbloqueados);
        }

        public bool PuedoComprarAccesorio(int numAccesorio)
        {
            return PuedoComprarEstandard(numAccesorio, PrecioDelAccesorio(numAccesorio), accesoriosDesbloqueados);
        }

        /// <summary>
        /// Inverse of NumeroDeCocheConEsteNombre, from code to name. Unknown codes give an empty
        /// string.
        /// </summary>
        public string NombreDelCocheConEsteNumero(int numero)
        {
            if (numero == 1)
            {
                return "Furgo";
            }
            else if (numero == 2)
            {
                return "Escarabajo";
            }
            else if (numero == 3)
            {
                return "Citroen2Caballos";
            }
            else if (numero == 4)
            {
                return "Mini";
            }
            else if (numero == 5)
            {
                return "Kart";
            }
            else if (numero == 101)
            {
                return "Delorean";
            }
            else if (numero == 102)
            {
                return "KITT";
            }
            else if (numero == 103)
            {
                return "Bmw";
            }
            else if (numero == 104)
            {
                return "Mustang";
            }
            else if (numero == 105)
            {
                return "Gullwing";
            }
            else if (numero == 106)
            {
                return "RenaultCopaTurbo";
            }
            else if (numero == 201)
            {
                return "MercedesAMG";
            }
            else if (numero == 202)
            {
                return "TestaRossa";
            }
            else if (numero == 203)
            {
                return "Ferrari";
            }
            else if (numero == 204)
            {
                return "Competicion";
            }
            else if (numero == 205)
            {
                return "Lambito";
            }
            else if (numero == 206)
            {
                return "JaguarCoupe";
            }
            else if (numero == 207)
            {
                return "Bugatti";
            }
            else if (numero == 208)
            {
                return "McLaren";
            }
            else if (numero == 209)
            {
                return "AlfaRomeo";
            }
            else if (numero == 107)
            {
                return "F1_Camel";
            }
            else if (numero == 108)
            {
                return "F1_Eagle";
            }
            else if (numero == 109)
            {
                return "F1_Gallus";
            }
            else if (numero == 110)
            {
                return "F1_McAlien";
            }
            else if (numero == 111)
            {
                return "F1_MiniToro";
            }
            else if (numero == 112)
            {
                return "F1_Olive";
            }
            else if (numero == 113)
            {
                return "F1_Snake";
            }
            else if (numero == 210)
            {
                return "F1_GrandToro";
            }
            else if (numero == 211)
            {
                return "F1_Caballino";
            }
            else if (numero == 212)
            {
                return "F1_German";
            }

            return "";
        }

        /// <summary>
        /// Turns a dense car index from 1 to 30 into a code: 1-5 stay the same, 6-18 become
        /// 101-113, and 19-30 become 201-212. For example, 6 gives 101 and 19 gives 19 - 12 - 6 +
        /// 200 = 201.
        /// </summary>
        public int codigoDelcocheConEsteNum(int numero)
        {
            if (numero < 6)
            {
                return numero;
            }
            else if (numero < 19)
            {
                return numero - 5 + 100;
            }
            else
            {
                return numero - 12 - 6 + 200; //-12 porque antes de ese numero habian 12 coches de categoria 2, y resto 6 despues porque hay 12 coches de categoria 3
            }
        }

        //----------------REGALOS-------------------------
        //devuelve que tipo de la lista de regalos es el que toca, a partir de siguienteRegaloObtenidoGratis; si se acaba la lista devuelve monedas
        public Regalo.TipoRegalo TipoRegaloMision(int numRegalos = 1) //el primer regalo es el g rande, el segundo es el pequeño
        {
            int j = siguienteRegaloObtenidoGratis;
            // Steps over entries whose type PuedoRegalarUnRegaloDeTipo rejects, such as circuits
            // once all are owned. When a gift is later delivered, the committed pointer moves past
            // them too.
            while (j < regalosList.Count && !PuedoRegalarUnRegaloDeTipo(regalosList[j].tipo)) //si no me puedo regalar el regalo, paso al siguiente
            {
                j++;
            }

            // Running off the end gives coins and leaves the candidate pointer as it was.
            if (j >= regalosList.Count)
            {
                return Regalo.TipoRegalo.Monedas;
            }

            // Asking for one gift records the slot after the first match. Any other count returns
            // the next giftable entry after that one.
            if (numRegalos == 1)
            {
                siguienteRegaloObtenidoGratisSiEntregoLosRegalos = j + 1;
                return regalosList[j].tipo;
            }

            // For example, with the pointer at 4 and entries 4 and 5 giftable, numRegalos 1
            // returns entry 4 and records 5, while numRegalos 2 returns entry 5 and records 6.
            j++;
            while (j < regalosList.Count && !PuedoRegalarUnRegaloDeTipo(regalosList[j].tipo)) //si no me puedo regalar el regalo, paso al siguiente
            {
                j++;
            }

            if (j >= regalosList.Count)
            {
                return Regalo.TipoRegalo.Monedas;
            }

            siguienteRegaloObtenidoGratisSiEntregoLosRegalos = j + 1;
            return regalosList[j].tipo;
        }

        public void CompletarMisionFacil()
        {
            // Marks the easy mission ready to collect and saves at once. RecogerRegalos later
            // turns it into gifts and a new mission.
            misionFacilQueMeTocaHacer.estadoMision = MisionActual.EstadoMision.completadaSinCobrar;
            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
        }

        public void CompletarMisionDificil()
        {
            // Same as the easy version, for the hard mission of the same entry.
            misionDificilQueMeTocaHacer.estadoMision = MisionActual.EstadoMision.completadaSinCobrar;
            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
        }

        //usado para desbloquear un accesorio, si no esá trocado, le desbloqueará uno del primer coche no trocado que se encuentre en la lista
        //si está completo todo, devuelve False, para regalar unas monedas
        private bool TengoTodosLosAccesoriosDeEsteCoche(int coche)
        {
            //recorro los accesorios de ese coche
            for (int i = 1; i <= 5; i++) //cada coche tiene 5 accesorios, si añado accesorios hay que aumentar este número
            {
                // Checks codes coche*100+1 to coche*100+5. For example, car 205 needs 20501 to
                // 20505, and the first missing one returns false.
                int accesorioConcreto = coche * 100 + i;
                if (!accesoriosDesbloqueados.Contains(accesorioConcreto)) //si me falta alguno, paro la busqueda, ese coche nunca llegará a estar trocado del todo
                {
                    return false;
                }
            }

            return true; //si no he salido antes, devuelve true diciéndome que el coche está con todos los accesorios desbloqueados
        }

        //comprueba si tengo desbloqueados todos los coches de catregoria según mejornivel y recursos extra
        //ejemplo, si entro en esta funcion con el coche inicial, devolverá falso uqe me falten
        //entro con el nivel medio, ni los coches fantastics_unlocked ni los F1 extra están desbloqueados, así que me faltan

        private bool TengoTodosLosCochesDeCategoria(int categoria)
        {
            int maxCochesCategoria = 5;
            if (categoria == 2)
            {
                maxCochesCategoria = 13;
            }

            if (categoria == 3)
            {
                maxCochesCategoria = 12;
            }

            // Category c covers codes (c-1)*100 + 1 up to its count: 1-5, 101-113 and 201-212. Any
            // gap returns false.
            for (int i = 1; i <= maxCochesCategoria; i++)
            {
                int codigo = (categoria - 1) * 100 + i;
                if (!cochesDesbloqueados.Contains(codigo))
                {
                    return false;
                }
            }

            return true;
        }

        private int codigoCocheDeEsteNumCoche(int numCoche)
        {
            // Same mapping as codigoDelcocheConEsteNum: 19 gives 19 - 11 - 7 + 200 = 201, 30 gives
            // 212, and 6 gives 101.
            if (numCoche > 18)
            {
                return numCoche - 11 - 7 + 200; //-11 + -7 porque antes de ese numero habian 11 coches de categoria 2, y resto 7 despues porque hay 12 coches de categoria 3
            }
            else if (numCoche > 5)
            {
                return numCoche - 5 + 100;
            }
            else
            {
                return numCoche;
            }
        }

        private int DimeUnCocheDesbloqueadoConAccesoriosSinDesbloquear()
        {
            //normalmente estas funciones se usan para regalar accesorios, así pues si ya los tengo todos, devolverá un -1 para que se regale monedas
            int semilla = UnityEngine.Random.Range(1, 20);
            int contador = semilla;
            // Walks dense indices up from the seed, wrapping from 30 back to 1, until it finds an
            // owned car that still misses a slot. Returning to the seed after a full lap gives -1.
            while (!cochesDesbloqueados.Contains(codigoCocheDeEsteNumCoche(contador)) ||
                   TengoTodosLosAccesoriosDeEsteCoche(codigoCocheDeEsteNumCoche(contador)))
            {
                //si entro aquí es porque no tengo ese coche desbloqueado, o si lo tengo ya lo tengo con todos los accesorios sin desbloquear
                contador++;
                if (contador > 30) //number_of_locked_cars
                {
                    contador = 1;
                }

                if (contador == semilla) //significa que les tengo a todos desbloqueados
                {
                    return -1;
                }
            }

            // Returns the car code, not the dense index, so callers can build accessory codes from
            // it.
            return codigoCocheDeEsteNumCoche(contador);
        }

        /// <summary>
        /// Regala un coche segun su categoria, ej 1 standart, 2 rapidos, 3 elites
        /// </summary>
        /// <param name="categoria">categoria de los coches</param>
        /// <param name="entregaloDeVerdad">Os avrientar si es un preview o no del coche</param>
        /// <param name="cocheRegaloSoloEntrarAlJuego">especial para empezar pista con coche mindeninda</param>
        /// <returns></returns>
        public int RegalarCocheCategoria(int categoria, bool entregaloDeVerdad, bool cocheRegaloSoloEntrarAlJuego = false)
        {
            int maxCochesCategoria = 5;
            if (categoria == 2)
            {
                maxCochesCategoria = 13;
            }
            if (categoria == 3)
            {
                maxCochesCategoria = 12;
            }

            // Random.Range excludes its upper bound, so the seed is 1 to max-1. The highest number
            // in a category is reached only by the forward walk.
            int semilla = UnityEngine.Random.Range(1, maxCochesCategoria);
            int contador = semilla;
            int codigo = (categoria - 1) * 100 + semilla;

            // The starter-gift path skips the ownership walk. Codes 107 to 113 are swapped for the
            // cars named in the comments, and any other code is given as drawn.
            if (cocheRegaloSoloEntrarAlJuego)
            {
                //si es el coche para entrar al juego, este es distinto a los normales, así que le doy el que me toque
                if (codigo == 107)
                {
                    codigo = 2; //escarabajo
                }
                if (codigo == 108)
                {
                    codigo = 3; //citroen 2 caballos
                }
                if (codigo == 109)
                {
                    codigo = 4; //mini
                }
                if (codigo == 110)
                {
                    codigo = 5; //Kart
                }
                if (codigo == 111)
                {
                    codigo = 103; //BMW
                }
                if (codigo == 112)
                {
                    codigo = 104; //Mustand
                }
                if (codigo == 113)
                {
                    codigo = 106; //Copa renault turbo
                }
            }
            else
            {
                // Walks forward, wrapping from max to 1. For example, in category 2 with seed 12
                // and 112 and 113 owned, 113 is owned, 14 wraps to 1, and 101 is returned if free.
                // Reaching the seed again returns -1.
                while (cochesDesbloqueados.Contains(codigo)) //si no me puedo regalar el coche, repite
                {
                    contador++;
                    if (contador > maxCochesCategoria)
                    {
                        contador = 1;
                    }

                    codigo = (categoria - 1) * 100 + contador;

                    if (contador == semilla) //no le quedan coches por regalarme
                    {
                        return -1;
                    }
                }
            }

            // Preview calls return a code without touching the unlock list. Because the draw is
            // random, a preview and a later real gift can differ.
            if (entregaloDeVerdad)
            {
                cochesDesbloqueados.Add(codigo);
            }

            return codigo;
        }

        /// <summary>
        /// Usado para el jugador, pasandole el num del enumerador de los coches (los antiguos primeros)
        ///y eso se guardará con el valor de persistentDataManager y lo recogerá DimeMiCoche
        /// </summary>
        /// <param name="numCocheSegunEnumerador"></param>
        public void SetCocheElegidoPorNumDeEnumerador(int numCocheSegunEnumerador, bool paraCarreraNormal = false,
            bool paraCarreraRapida = false)
        {
            // Both flags can be set to write both keys, and with neither set nothing is saved.
            // DimeMiCoche reads these keys back as Coches values.
            if (paraCarreraNormal)
            {
                PersistentDataManager.SetInt("CochePersonal", numCocheSegunEnumerador);
            }

            if (paraCarreraRapida)
            {
                PersistentDataManager.SetInt("CochePersonalCarreraRapida", numCocheSegunEnumerador);
            }
        }

        /// <summary>
        /// Usado para el jugador, pasandole el num del nombre de los coches (El 3 sera el Citroen2Caballos)
        ///y eso se guardará con el valor de persistentDataManager y lo recogerá DimeMiCoche
        /// </summary>
        /// <param name="numCocheSegunCodigo"></param>
        public void SetCocheElegidoPorNumDeCodigo(int numCocheSegunCodigo, bool paraCarreraNormal = false,
            bool paraCarreraRapida = false)
        {
            // Converts the code to its enum value before saving, so the stored number is the enum
            // integer. An unknown code is saved as KartDeRecreativa.
            Coches cocheElegido = TipoDeCocheConEsteCodigo(numCocheSegunCodigo);
            int numCocheElegido = (int)cocheElegido;

            if (paraCarreraNormal)
            {
                PersistentDataManager.SetInt("CochePersonal", numCocheElegido);
            }

            if (paraCarreraRapida)
            {
                PersistentDataManager.SetInt("CochePersonalCarreraRapida", numCocheElegido);
            }
        }

        /// <summary>
        /// A third numbering, 0 to 29, separate from both the enum values and the codes. Cars not
        /// listed give -1.
        /// </summary>
        public int SaberNumeroDelCocheSegunEnumeradorCoches(Coches coche)
        {
            switch (coche)
            {
                case Coches.AlfaRomeo:
                    return 19;
                case Coches.Lambito:
                    return 0;
                case Coches.Bugatti:
                    return 1;
                case Coches.Competicion:
                    return 2;
                case Coches.Delorean:
                    return 3;
                case Coches.Ferrari:
                    return 4;
                case Coches.Furgo:
                    return 5;
                case Coches.Kart:
                    return 6;
                case Coches.Mini:
                    return 7;
                case Coches.Mustang:
                    return 8;
                case Coches.Bmw:
                    return 9;
                case Coches.Escarabajo:
                    return 10;
                case Coches.JaguarCoupe:
                    return 11;
                case Coches.TestaRossa:
                    return 12;
                case Coches.MercedesAMG:
                    return 13;
                case Coches.Citroen2Caballos:
                    return 14;
                case Coches.KITT:
                    return 15;
                case Coches.RenaultCopaTurbo:
                    return 16;
                case Coches.McLaren:
                    return 17;
                case Coches.Gullwing:
                    return 18;

                //3ª
                case Coches.F1_Camel:
                    return 20;
                case Coches.F1_Gallus:
                    return 22;
                case Coches.F1_Eagle:
                    return 21;
                case Coches.F1_McAlien:
                    return 23;
                case Coches.F1_MiniToro:
                    return 24;
                case Coches.F1_Olive:
                    return 25;
                case Coches.F1_Snake:
                    return 26;
                case Coches.F1_GrandToro:
                    return 27;
                case Coches.F1_Caballino:
                    return 28;
                case Coches.F1_German:
                    return 29;
            }

            return -1;
        }

        /// <summary>
        /// Da un regalo del tipo especificado por el string estregalo, devuelve el número identificador de ese premio concedido
        /// </summary>
        /// <param name="numero"></param>
        /// <returns></returns>
        private int RegalarEsteTipo(Regalo.TipoRegalo esteTipo, bool entregaloDeVerdad)
        {
            if (esteTipo == Regalo.TipoRegalo.Accesorio)
            {
                // The helper only returns an owned car that misses at least one slot, and that is
                // what lets the slot walk below find a free one.
                int semillaCoche = DimeUnCocheDesbloqueadoConAccesoriosSinDesbloquear();
                if (semillaCoche != -1) //me quedan accesorios por dar
                {
                    // The starting slot is 1 to 4. Slot 5 is reached only by stepping forward from
                    // a taken slot.
                    int semilla = UnityEngine.Random.Range(1, 5);
                    int codigo = semillaCoche * 100 +
                                 semilla; //cada coche tiene 5 accesorios, por eso es el 100, además le sumo la semilla que me indica que accesorio del coche me toca

                    // For example, car 103 with 10302 and 10303 owned and seed 2 steps to 10304,
                    // which is returned.
                    while (
                        accesoriosDesbloqueados.Contains(codigo)) //si no me puedo regalar el coche, semuevo de accesorio
                    {
                        semilla++;
                        if (semilla > 5) //siempre hay 5 accesorios, si ahy 6, entonces se cambiaria a 7
                        {
                            semilla = 1;
                        }

                        codigo = semillaCoche * 100 + semilla;
                    }

                    if (entregaloDeVerdad)
                    {
                        accesoriosDesbloqueados.Add(codigo);
                    }

                    // When every owned car is complete the helper returns -1, execution falls
                    // through to the final return, and no accessory is given.
                    return codigo;
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Circuito)
            {
                // The circuit gift is the lowest number not yet owned, starting at 1, so circuits
                // are given in menu order.
                int semilla = 1;

                //reviso los circuitos en busca de alguno no desbloquedo
                while (circuitosDesbloqueados.Contains(semilla))
                {
                    semilla++;
                }

                //devuelvo el premio, si quiero que de verdad lo desbloquee, me los apunto aqui
                if (entregaloDeVerdad)
                {
                    circuitosDesbloqueados.Add(semilla);
                }

                return semilla;
            }
            else if (esteTipo == Regalo.TipoRegalo.Fusion)
            {
                //desbloqueo todas las fusiones para el modo carrera
                if (entregaloDeVerdad)
                {
                    // A real fusion gift unlocks all 36 at once and returns 1. A preview computes
                    // nothing and returns -1 from the end of the method.
                    for (int i = 1; i <= 36; i++) //36 combos hasta la fecha
                    {
                        while (!fusionesDesbloqueadas.Contains(i)) fusionesDesbloqueadas.Add(i);
                    }

                    return 1;
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Claxon)
            {
                // Starts at 1 to 14 and walks forward, wrapping after 15.
                // PuedoRegalarUnRegaloDeTipo allows horn gifts only while fewer than 15 are owned.
                int semilla = UnityEngine.Random.Range(1, 15); //hay un total de 15 claxons
                while (claxonsDesbloqueados.Contains(semilla)) //si no me puedo regalar el claxon, repite
                {
                    semilla++;
                    if (semilla > 15)
                    {
                        semilla = 1;
                    }
                }

                if (entregaloDeVerdad)
                {
                    claxonsDesbloqueados.Add(semilla);
                }

                return semilla;
            }
            else if (esteTipo == Regalo.TipoRegalo.Coche)
            {
                //si tengo todos lso coches de categoria 1, me toca categoria 2, si tengo todos los de categoria 2, me toca categoria 3
                if (TengoTodosLosCochesDeCategoria(1))
                {
                    if (TengoTodosLosCochesDeCategoria(2))
                    {
                        return RegalarCocheCategoria(3, entregaloDeVerdad);
                    }
                    else
                    {
                        return RegalarCocheCategoria(2, entregaloDeVerdad);
                    }
                }
                else
                {
                    return RegalarCocheCategoria(1, entregaloDeVerdad);
                }
            }
            else if (esteTipo == Regalo.TipoRegalo.Derrape)
            {
                // The range 2 to 7, with 8 excluded, and the wrap back to 2 keep particle 1 out of
                // gifts.
                int semilla = UnityEngine.Random.Range(2, 8); //hay un total de 7 derrapes, pero el primero no me vale, es el default
                while (particulasDerrapesDesbloqueados.Contains(semilla)) //si no me puedo regalar el derrape, repite
                {
                    semilla++;
                    if (semilla > 7)
                    {
                        semilla = 2;
                    }
                }

                if (entregaloDeVerdad)
                {
                    particulasDerrapesDesbloqueados.Add(semilla);
                }

                return semilla;
            }
            else if (esteTipo == Regalo.TipoRegalo.Monedas)
            {
                //un premio de 200 monedas
                if (entregaloDeVerdad)
                {
                    // Real coin gifts go through the setter, so coin listeners fire. A preview
                    // only reports the amount.
                    monedas = monedas + 200;
                }

                return 200;
            }
            else if (esteTipo == Regalo.TipoRegalo.Rango)
            {
                //quiero un rango
                if (entregaloDeVerdad)
                {
                    // A rank gift adds one rank. When the VR menu wheel exists it refreshes the
                    // menu car's accessories, and then it redraws the displayed number.
                    SetRango(GetRango() + 1);

                    if (ManagerMenu.instance)
                    {
                        if (!Config.juegoSinVR && ManagerMenu.instance.volanteDios)
                        {
                            ManagerMenu.instance.volanteDios.ColocarAccesoriosDelCocheEnRecreativa(
                                ManagerMenu.instance.volanteDios.cocheEnMenuActual, true, true, -1
                            );
                        }

                        ManagerMenu.instance.RepintarElNumero();
                    }

                    return GetRango(); //para saber en el regalo (la bolsita), que rango debe mostrar
                }
                else
                {
                    return GetRango() + 1; //nada más, para que me diga el rango que toca
                }
            }

            // Also returned for Nada, for a fusion preview, and when no accessory is left to give.
            return -1;
        }

        /// <summary>
        /// Balancea los regalos que toquen y los de props, le pasas un if para saber si son consecuencia de una carrera o le pasas un false para el test
        /// ambos valores pueden ir a true y enotnces cogeriá loss e la carrera
        /// </summary>
        /// <param name="numeroRegalo1">Regalo principal, normalmente el mas codiciado, le pasas el num you get</param>
        /// <param name="numeroRegalo2">El regalo secundario, normalmente dos monedad, le pasas el num you get</param>
        /// <returns></returns>
        public int RecogerRegalos(out int numeroRegalo1, out int numeroRegalo2)
        {
            numeroRegalo1 = -1;
            numeroRegalo2 = -1;

            // Returns -1 when XP is short of the easy mission's requirement, -2 when neither
            // mission is completed, and 1 after delivering. On the early exits both out values
            // stay -1.
            if (misionFacilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual() > puntosXp)
            {
                Debug.Log("no dejamos cobrar el regalo si no tiene los puntos de XP");
                return -1;
            }

            if (misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.sinCompletar &&
                misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.sinCompletar)
            {
                Debug.Log("no dejamos cobrar el regalo sino tiene alguna misión cumplida");
                return -2;
            }

            Regalo.TipoRegalo nombre1 = Regalo.TipoRegalo.Nada;
            Regalo.TipoRegalo nombre2 = Regalo.TipoRegalo.Nada;

            int posicionEnLaLista = 1;
            //CALCULAMOS los regalos que toca
            if (misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar ||
                misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
            {
                nombre1 = TipoRegaloMision(posicionEnLaLista);
                posicionEnLaLista++;
            }

            if (misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar &&
                misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.completadaSinCobrar)
            {
                nombre2 = TipoRegaloMision(posicionEnLaLista);
                posicionEnLaLista++;
            }

            //REGALAMOS LOS REGALOS CALCULADOS, estos llegan cambiados en lso cous con los que lllaman
            if (nombre1 != Regalo.TipoRegalo.Nada)
            {
                // Gifts are delivered for real here. A -1 result leaves that out value at -1 for
                // the caller.
                numeroRegalo1 = RegalarEsteTipo(nombre1, true);
            }

            if (nombre2 != Regalo.TipoRegalo.Nada)
            {
                numeroRegalo2 = RegalarEsteTipo(nombre2, true);
            }
            //hasta aquí, si los regalos valen a "-1" no hay cambio, etonces ContolarRegalos le pondrá los regalos aleatorios

            siguienteRegaloObtenidoGratis = siguienteRegaloObtenidoGratisSiEntregoLosRegalos;

            //miro a ver si me doy una nueva mision
            int nuevaMision = misionFacilQueMeTocaHacer.numeroMisionActual; //antes de comprobar si estan hechas o no
            // The next mission number wraps to 1 after the last misionesList entry, so with 40
            // missions, number 40 is followed by 1. The gift pointer has already been committed
            // just above.
            nuevaMision++;
            if (nuevaMision > misionesList.Count)
            {
                nuevaMision = 1;
            }

            // XP resets to zero on each collection, so the next mission's XP requirement counts
            // from nothing.
            numMisionesSuperadas++;
            puntosXp = 0;
            // Both new missions start as sinCompletar, and the whole state is then saved together
            // with the gifts just added.
            misionFacilQueMeTocaHacer = CreaMision(nuevaMision, "sinCompletar", "facil");
            misionDificilQueMeTocaHacer = CreaMision(nuevaMision, "sinCompletar", "dificil");

            DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();

            return 1;
        }

        /// <summary>
        /// Me devuelve el código de un regalo en concreto
        /// cuando te llegan los regalos de la misión le has pasado el nombre (string) del regalo, con ese string/nombre llamas a esta función
        /// con el num de ese regalo/misión para que te devuel el num que toca
        /// </summary>
        /// <param name="estregalo"></param>
        /// <returns></returns>
        public int dimeElRegaloConcreto(int numeroDeRegalo)
        {
            // Preview only: works out which gift slot numeroDeRegalo would pay and what it would
            // hold, without unlocking anything. It still updates
            // siguienteRegaloObtenidoGratisSiEntregoLosRegalos, which RecogerRegalos recomputes
            // before using it.
            Regalo.TipoRegalo nom = TipoRegaloMision(numeroDeRegalo);
            return RegalarEsteTipo(nom, false);
        }

        //devuelve el indice del la lista de datos tipos misiones que tiene el tipo de mision que le pasas, el index es el 0,1,2,3, etc.
        private int BuscarIndiceTipoMisionNumero(int tipoMisionNumero)
        {
            int mirandollaListaTipo = 0;
            // The type must be present in tiposMisionesList. Otherwise the index runs past the end
            // and the List indexer throws ArgumentOutOfRangeException.
            while (tipoMisionNumero != tiposMisionesList[mirandollaListaTipo].tipo)
            {
                mirandollaListaTipo++;
            }

            return mirandollaListaTipo;
        }

        public MisionActual CreaMision(int numeroMisionActual, string estadoMisionActual,
            string strMisionFacilODificil)
        {
            //struct misionActual q marca la mision de la interface
            MisionActual mision = new MisionActual();
            mision.numeroMisionActual = numeroMisionActual;
            // Enum.Parse needs the exact member name, such as sinCompletar, and throws otherwise.
            mision.estadoMision =
                (MisionActual.EstadoMision)Enum.Parse(typeof(MisionActual.EstadoMision), estadoMisionActual); //la igualo

            mision.tipoMisionDatos = new TipoMision();

            //aqui busco la mision actual, que toca, primero la facil o la dificil
            if (strMisionFacilODificil.Equals("facil"))
            {
                mision.tipoMisionDatos.tipo = misionesList[numeroMisionActual - 1].tipoFacil; //lo igualo
                mision.parametroN = misionesList[numeroMisionActual - 1].nFacil;
            }
            else
            {
                mision.tipoMisionDatos.tipo = misionesList[numeroMisionActual - 1].tipoDificil;
                mision.parametroN = misionesList[numeroMisionActual - 1].nDificil;
            }

            int mirandollaListaTipo = BuscarIndiceTipoMisionNumero(mision.tipoMisionDatos.tipo);

            //compruebo los extras para marcar esa en la agenda y para mostrar en las cajitas de la mision
            mision.tipoMisionDatos.descripcion = tiposMisionesList[mirandollaListaTipo].descripcion;
            mision.tipoMisionDatos.ayuda = tiposMisionesList[mirandollaListaTipo].ayuda;
            mision.tipoMisionDatos.parametro = tiposMisionesList[mirandollaListaTipo].parametro;

            return mision;
        }

        public void ComprobarMisionesCarreraAlFinalizar(bool enPodio = false)
        {
            // With enPodio false both missions are judged. With true, only missions whose type
            // ComprobarSiMisionEnPodio lists are judged, so podium time and race end each settle
            // their own types.
            bool comprobarMisionFacil = (!enPodio || (enPodio && ComprobarSiMisionEnPodio(misionFacilQueMeTocaHacer.tipoMisionDatos.tipo)));
            bool comprobarMisionDificil = (!enPodio ||
                       (enPodio && ComprobarSiMisionEnPodio(misionDificilQueMeTocaHacer.tipoMisionDatos.tipo)));

            // Success only ever raises a mission to completadaSinCobrar. A failed check never
            // lowers a mission completed earlier.
            if (comprobarMisionFacil && ComprobarMision(misionFacilQueMeTocaHacer.tipoMisionDatos.tipo,
                    misionFacilQueMeTocaHacer.parametroN)) //es un boolean que me dice si he cumplido la mision
            {
                //no pongas un else, que puede modificar el ya completada, poner ya solo esto
                misionFacilQueMeTocaHacer.estadoMision =
                    MisionActual.EstadoMision.completadaSinCobrar; //lo cambio a modo completada, y en el scrip LlamarAlPanelMisiones, le pondré el cartelito de que la he completado
            }

            if (comprobarMisionDificil && ComprobarMision(misionDificilQueMeTocaHacer.tipoMisionDatos.tipo,
                    misionDificilQueMeTocaHacer.parametroN)) //es un boolean que me dice si he cumplido la mision
            {
                misionDificilQueMeTocaHacer.estadoMision =
                    MisionActual.EstadoMision.completadaSinCobrar; //lo cambio a modo completada, y en el scrip LlamarAlPanelMisiones, le pondré el cartelito de que la he completado
            }
        }

        public bool ComprobarSiMisionEnPodio(int numeroMision)
        {
            // Table of mission types judged at podium time. Types outside 1 to 54 give false.
            switch (numeroMision)
            {
                case 1: return false;
                case 2: return false;
                case 3: return false;
                case 4: return false;
                case 5: return true;
                case 6: return false;
                case 7: return true;
                case 8: return true;
                case 9: return true;
                case 10: return true;
                case 11: return true;
                case 12: return true;
                case 13: return true;
                case 14: return true;
                case 15: return true;
                case 16: return true;
                case 17: return true;
                case 18: return true;
                case 19: return true;
                case 20: return true;
                case 21: return true;
                case 22: return true;
                case 23: return true;
                case 24: return true;
                case 25: return true;
                case 26: return false;
                case 27: return false;
                case 28: return false;
                case 29: return true;
                case 30: return false;
                case 31: return false;
                case 32: return false;
                case 33: return true;
                case 34: return true;
                case 35: return true;
                case 36: return false;
                case 37: return false;
                case 38: return false;
                case 39: return false;
                case 40: return false;
                case 41: return false;
                case 42: return false;
                case 43: return false;
                case 44: return false;
                case 45: return false;
                case 46: return true;
                case 47: return false;
                case 48: return true;
                case 49: return false;
                case 50: return false;
                case 51: return false;
                case 52: return false;
                case 53: return false;
                case 54: return false;
            }

            return false;
        }

        public bool ComprobarMision(int numeroMision, float opcional1)
        {
            // Judges one mission type against GameManager's race counters, with opcional1 as the
            // mission's N parameter. Unknown types return false.
            switch (numeroMision)
            {
                // Positions count from 1, so N = 3 passes for first to third unless disqualified.
                // Type 6 uses a strict less-than instead.
                case 1: return (GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                !GameManager.instance.miCochePhoton.descalificado);
                case 2: return GameManager.instance.misionSinSalirseDeLaPistaDuranteLaCarrera;
                case 3:
                    return GameManager.instance.misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera >= opcional1;
                case 4: return GameManager.instance.misionRebufoAlCompleto;
                case 5: return GameManager.instance.misionContadorPowerupsUsados >= opcional1;
                case 6: return (GameManager.instance.misionSinSalirseDeLaPistaDuranteLaCarrera &&
                                GameManager.instance.miCochePhoton.posicion < opcional1 && !GameManager.instance.miCochePhoton.descalificado);
                case 7: return GameManager.instance.misionContadorchafadosPorMartillo > 0;
                case 8: return GameManager.instance.misionContadorChafadosPorGallina > 0;
                case 9: return GameManager.instance.misionContadorChafadosPorGallina >= opcional1;
                case 10: return GameManager.instance.misionContadorchafadosPorMartillo >= opcional1;

                case 11: return GameManager.instance.misionContadorCongelados > 0;
                case 12: return GameManager.instance.misionContadorCongelados >= opcional1;
                case 13: return GameManager.instance.misionEmpujoPorSerGrande;
                case 14: return GameManager.instance.misionContadorDeTurbos >= opcional1;
                case 15: return GameManager.instance.misionContadorPlatanosExitosos > 0;
                case 16: return GameManager.instance.misionContadorPlatanosExitosos >= opcional1;
                case 17: return GameManager.instance.misionContadorJugadoresEnpequeñecidos > 0;
                case 18: return GameManager.instance.misionContadorJugadoresEnpequeñecidos >= opcional1;

                case 19: return GameManager.instance.misionContadorFusionesRealizadas >= opcional1;

                case 20: return GameManager.instance.misionHeDañadoConBazokaPlatano;
                case 21: return GameManager.instance.misionHeRotoATAT;
                case 22: return GameManager.instance.misionHeRotoZepelin;
                case 23: return GameManager.instance.misionExitoConGallinaRoja;
                case 24: return GameManager.instance.misionContadorMaxRayosAmarillos >= opcional1;
                case 25: return GameManager.instance.misionExitoRebotandoGallinaConMartillo;

                case 26: return GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                !GameManager.instance.miCochePhoton.descalificado &&
                                GameManager.instance.misionHeEntradoAMetaDeCulo;
                case 27: return GameManager.instance.misionVueltaCompletadaMarchaAtras;
                // Passes when the car led at some point and finished at a position not below the
                // car count in PartidaSync, for example 8th of 8.
                case 28: return GameManager.instance.misionHeSidoAlgunaVezPrimero &&
                                !(GameManager.instance.miCochePhoton.posicion < PartidaSync.instance.datosCoches.Count);
                case 29: return GameManager.instance.misionContadorDerrapesConFuegoAlMaximo >= opcional1;

                case 30: return GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                !GameManager.instance.miCochePhoton.descalificado &&
                                GameManager.instance.misionDriftsEnCarrera == 0;
                case 31: return GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                !GameManager.instance.miCochePhoton.descalificado &&
                                GameManager.instance.misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera == 0;
                case 32: return GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                !GameManager.instance.miCochePhoton.descalificado &&
                                GameManager.instance.misionContadorPowerupsUsados == 0;

                case 33: return GameManager.instance.misionContadorMisilesAlcanzados > 0;
                case 34: return GameManager.instance.misionContadorMisilesAlcanzados >= opcional1;

                case 35: return GameManager.instance.misionHaLanzadoUnPowerupRecogidoDelSuelo;

                case 36: return GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                !GameManager.instance.miCochePhoton.descalificado &&
                                GameManager.instance.misionHaCaidoAlAgua > 0;
                case 37: return GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                !GameManager.instance.miCochePhoton.descalificado &&
                                GameManager.instance.misionHaCaidoAlAgua > 1;

                case 38: return (GameManager.instance.miCochePhoton.posicion == 1 &&
                                 !GameManager.instance.miCochePhoton.descalificado &&
                                 GameManager.instance.misionHaCaidoAlAgua > 0);

                // Rounds flight time to one decimal through its text form in the current culture.
                // For example, 1.46 seconds gives 1.5 and meets N = 1.5. If parsing fails, the raw
                // time is used.
                case 39:
                {
                    float miVuelo;
                    if (!float.TryParse(GameManager.instance.misionTiempoMaximoDeVuelo.ToString("#0.0"), out miVuelo))
                    {
                        miVuelo = GameManager.instance.misionTiempoMaximoDeVuelo;
                    }

                    return miVuelo >= opcional1;
                }
                case 40: return GameManager.instance.misionPasaA4CochesEn4Segundos;
                case 41: return GameManager.instance.misionPasaA5CochesEn5Segundos;
                case 42: return GameManager.instance.misionPasaDeSerUltimoAPrimeroEnNSegundos;

                case 43: return GameManager.instance.miCochePhoton.posicion == GameManager.instance.miCochePhoton.posSalida;

                case 44:
                {
                    int numAccesorios = 0;
                    // Turns the current car's enum name into its code and counts the accessories
                    // mounted by default in slots 1 to 5. It needs N of them plus first place
                    // without disqualification.
                    int codigoCoche = NumeroDeCocheConEsteNombre(GameManager.instance.miCochePhoton.miTipoDeCoche.ToString());
                    for (int i = 1; i < 6; i++)
                    {
                        int accesorio = codigoCoche * 100 + i;
                        if (DataController.instance.AccesorioMontadoPorDefecto(accesorio))
                        {
                            numAccesorios++;
                        }
                    }

                    return (numAccesorios >= opcional1 &&
                            GameManager.instance.miCochePhoton.posicion == 1 &&
                            !GameManager.instance.miCochePhoton.descalificado);
                }

                // Needs a horn index above 1 and the player honking while crossing the line.
                case 45: return (DataController.instance.GetUltimoClaxonMontado() > 1 &&
                                 GameManager.instance.misionPasaPorMetaPitando);

                // Needs a drift particle other than standard and at least N drifts.
                case 46: return (GameManager.instance.configKartJugador.miColisionesCoche.particulasDerrape
                                     .miTipoDeParticula !=
                                 ControladorParticulasDerrape.TipoParticula.standard &&
                                 GameManager.instance.misionDriftsEnCarrera >= opcional1);

                case 47:
                {
                    float miVueloB;
                    if (!float.TryParse(GameManager.instance.misionTiempoMaximoDeVuelo.ToString("#0.0"), out miVueloB))
                    {
                        miVueloB = GameManager.instance.misionTiempoMaximoDeVuelo;
                    }

                    // Same one-decimal rounding as type 39, with the comparison made strict.
                    return (miVueloB > opcional1); //en este caso, miro si el vuelo es estrictamente mayor
                }
                case 48: return (GameManager.instance.misionContadorSegundosMaximosDerrapados > opcional1);

                case 49: return (GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                 !GameManager.instance.miCochePhoton.descalificado &&
                                 !GameManager.instance.misionChoqueConCoche);
                case 50: return (GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                 !GameManager.instance.miCochePhoton.descalificado &&
                                 !GameManager.instance.misionChoqueConCoche &&
                                 !GameManager.instance.misionChoqueConObstaculo);
                case 51: return (GameManager.instance.misionSinSalirmeNiChocarmeEnUnaVuelta);

                case 52: return (GameManager.instance.miCochePhoton.posicion <= opcional1 &&
                                 !GameManager.instance.miCochePhoton.descalificado &&
                                 GameManager.instance.misionDriftsEnCarrera == 0);
                case 53: return GameManager.instance.misionMetrosRecorridosMarchaAtrasSinChocarse > opcional1;

                case 54: return GameManager.instance.misionSinChocarmeEnUnaVuelta;
            }

            return false;
        }

        public void GuardarEstrellasGanadasEnCircuito(int numeroCircuito, int numeroEstrellas, int dificultad)
        {
            // Flags a new trophy whenever the star count differs from the stored one for that
            // circuit and difficulty, and records the difficulty and stars. The new count is then
            // stored either way.
            if (PersistentDataManager.GetInt("EstrellasCircuito-" + numeroCircuito + "-dificultad-" + dificultad, 0) !=
                numeroEstrellas)
            {
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 1);
                PersistentDataManager.SetInt("UltimaDificultadJugada", dificultad);
                PersistentDataManager.SetInt("UltimoTrofeoConseguido", numeroEstrellas);
            }
            else
            {
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);
            }

            PersistentDataManager.SetInt("EstrellasCircuito-" + numeroCircuito + "-dificultad-" + dificultad,
                numeroEstrellas);
        }

        public void GuardarEstrellasGanadasEnCircuitoOnline(int numeroCircuito, int numeroEstrellas, int posicion)
        {
            if (PersistentDataManager.GetInt("EstrellasCircuitoOnline-" + numeroCircuito + "-posicion-" + posicion, 0) !=
                numeroEstrellas)
            {
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 1);
                PersistentDataManager.SetInt("PosicionDeLaCopa", posicion);
                PersistentDataManager.SetInt("UltimoTrofeoConseguido", numeroEstrellas);
            }
            else if (numeroTrofeosOnline < 1)
            {
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);
            }

            //aqui guardas los trofeos conseguidos durante la carrera, porque si ganas la red race, no se actualiza el menu y no sale el único trofeo que te has sacado
            circuitoDeLaCopa[numeroTrofeosOnline]
                =
                    numeroCircuito; //quiero tener los circuitos seguidos, para compararlos con la escuderia que paso en el menu
            // Every call takes the next of the three slots, even when the stars are unchanged, so
            // a fourth call in a session would index past the arrays.
            posicionDeLaCopa[numeroTrofeosOnline] = posicion;
            calidadDeLaCopa[numeroTrofeosOnline] = numeroEstrellas;
            numeroTrofeosOnline++; //pasarmelo a uno, acumulando los anteriores


            // Written last, after the comparison above has read the old value.
            PersistentDataManager.SetInt("EstrellasCircuitoOnline-" + numeroCircuito + "-posicion-" + posicion,
                numeroEstrellas);
        }

        public void DarTodasLasCopasOnline()
        {
            //hay 22 circuitos
            for (int i = 0; i < 22; i++)
            {
                // Unlocks each circuit with no net coin cost: it credits the price, buys, and
                // takes the credit back when the purchase fails because the circuit was already
                // owned. Each successful purchase also saves through DataController.
                monedas = monedas + PrecioDelCircuito(i + 1);
                if (!ComprarCircuito(i + 1))
                {
                    monedas = monedas - PrecioDelCircuito(i + 1);
                }

                // Writes 3 stars for positions 0 to 3, the same key pattern
                // GuardarEstrellasGanadasEnCircuitoOnline and DimeEstrellasGanadasEnCircuitoOnline
                // use.
                PersistentDataManager.SetInt("EstrellasCircuitoOnline-" + (i + 1) + "-posicion-" + 0, 3);
                PersistentDataManager.SetInt("EstrellasCircuitoOnline-" + (i + 1) + "-posicion-" + 1, 3);
                PersistentDataManager.SetInt("EstrellasCircuitoOnline-" + (i + 1) + "-posicion-" + 2, 3);
                PersistentDataManager.SetInt("EstrellasCircuitoOnline-" + (i + 1) + "-posicion-" + 3, 3);
            }
        }

        public int DimeEstrellasGanadasEnCircuito(int numeroCircuito, int dificultad)
        {
            // Combinations never recorded read as 0 stars.
            return PersistentDataManager.GetInt("EstrellasCircuito-" + numeroCircuito + "-dificultad-" + dificultad, 0);
        }

        public int DimeEstrellasGanadasEnCircuitoOnline(int numeroCircuito, int posicion)
        {
            return PersistentDataManager.GetInt(
                "EstrellasCircuitoOnline-" + numeroCircuito + "-posicion-" + posicion, 0);
        }

        public void DarTodasLasCopas()
        {
            //hay 22 circuitos
            for (int i = 0; i < 22; i++)
            {
                // Same credit, buy and refund cycle as the online version, followed by 3 stars for
                // difficulties 1 to 3.
                monedas = monedas + PrecioDelCircuito(i + 1);
                if (!ComprarCircuito(i + 1))
                {
                    monedas = monedas - PrecioDelCircuito(i + 1);
                }

                PersistentDataManager.SetInt("EstrellasCircuito-" + (i + 1) + "-dificultad-" + 1, 3);
                PersistentDataManager.SetInt("EstrellasCircuito-" + (i + 1) + "-dificultad-" + 2, 3);
                PersistentDataManager.SetInt("EstrellasCircuito-" + (i + 1) + "-dificultad-" + 3, 3);
            }
        }

        //función usada para calcular la dificultad durante la carrera y tb para posicionar a los coches en el comienzo de la carrera online
        public int GetDificultadCircuito()
        {
            // For example, a streak of 3 gives 6, an accumulated 5 clamps to 1 and adds 3, and
            // Suzuka adds 10, so the result is 10 + 9 - 6 = 13.
            int rachita = rachaDeVictorias *
                          2; // 2 veces el valor en cuestion, ya que tomamos el valor con la dificultad extra del circuito

            // The streak term stays within -8..8. In a losing example, streak -5 gives -8,
            // accumulated -10 clamps to -6 for -18, and Hockenheim adds -5, so the result is -37.
            rachita = Mathf.Clamp(rachita, -8, 8);

            //añadimos lo de la rachita acumulada (o si son derrotas acumuladas)
            rachita = rachita + (Mathf.Clamp(rachaDeVictoriasAcumulado, -6, 1)) * 3;

            // Config.numeroActualDeCarrera is 1-based. Circuit names not in the table add 0.
            return dificultadExtraDelCircuito(Config.circuito[Config.numeroActualDeCarrera - 1]) + rachita - 6;
        }

        //empezamos a 0, si se postea un valor positivo, es una victoria, que aumentará la dificultad, la proxima, si se vuele a postear -1, significa
        //que has tenido derrota despues de una victoria, así pues, empiezas de nuevo a 0
        public void SetRachaVictoriasDerrotas(bool victoria)
        {
            // For example, a streak of -3 followed by a win gives 0, and a second win gives 1. A
            // streak of 2 followed by a loss gives 0, and then -1. The accumulated total moves by
            // one on every call.
            if (victoria)
            {
                //antes de añadir, veo como está la situación
                if (rachaDeVictorias < 0) //estaba en derrotas, así pues lo inicio a 0 y le suma
                {
                    rachaDeVictorias = 0;
                }
                else //estaba en victorias, pues le añado una más
                {
                    rachaDeVictorias++;
                }

                rachaDeVictoriasAcumulado++;
            }
            else
            {
                //antes de restar, veo como está la situación
                if (rachaDeVictorias > 0) //estaba en victorias, así pues lo inicio a 0 y le resta
                {
                    rachaDeVictorias = 0;
                }
                else //estaba en derrotas, pues le quito una más
                {
                    rachaDeVictorias--;
                }

                rachaDeVictoriasAcumulado--;
            }

            //lo guardo en data
            PersistentDataManager.SetInt("RachaDeVictorias", rachaDeVictorias);
            // Both values are saved on each call under the keys Start reads at load.
            PersistentDataManager.SetInt("rachaDeVictoriasAcumulado", rachaDeVictoriasAcumulado);
        }

        /// <summary>
        /// Valores de los circuitos, de -10 a 10 les doy el valor de dificultad, pero en los circuitos largos me paso de 10
        /// </summary>
        /// <param name="circuito"></param>
        /// <returns></returns>
        public int dificultadExtraDelCircuito(string circuito)
        {
            // Keys are the scene names NombreDelCircuitoConEsteNumero returns. Values range from
            // -7 to 10, and names not listed give 0.
            if (circuito == "01_Melbourne_MD")
            {
                return (5);
            }
            else if (circuito == "02_Sepang_MD")
            {
                return (4);
            }
            else if (circuito == "03_Shanghai_MD")
            {
                return (6);
            }
            else if (circuito == "04_Sakhir_MD")
            {
                return (6);
            }
            else if (circuito == "05_Catalunya_MD")
            {
                return (6);
            }
            else if (circuito == "06_Monaco_OK")
            {
                return (0);
            }
            else if (circuito == "07_Gillesvilleneuve_MD")
            {
                return (2);
            }
            else if (circuito == "08_Spielberg_MD")
            {
                return (6);
            }
            else if (circuito == "09_Silverstone_MD")
            {
                return (6);
            }
            else if (circuito == "10_Hockenheim_MD")
            {
                return (-5);
            }
            else if (circuito == "11_Budapest_MD")
            {
                return (2);
            }
            else if (circuito == "12_Spa_MD")
            {
                return (6);
            }
            else if (circuito == "13_Monza_MD")
            {
                return (5);
            }
            else if (circuito == "14_Singapore_NOCHE")
            {
                return (7);
            }
            else if (circuito == "15_Suzuka_MD")
            {
                return (10);
            }
            else if (circuito == "16_Sochi_MD")
            {
                return (1);
            }
            else if (circuito == "17_Austin_MD")
            {
                return (10);
            }
            else if (circuito == "18_Mexico_MD")
            {
                return (2);
            }
            else if (circuito == "19_SaoPaulo_MD")
            {
                return (0);
            }
            else if (circuito == "20_YasMarina_NOCHE")
            {
                return (2);
            }
            else if (circuito == "21_Baku_MD")
            {
                return (-2);
            }
            else if (circuito == "22_CircuitoPruebas_TK") //no se usa, solo es la plantilla vacia de construción de carreras
            {
                return (-7);
            }

            return (0);
        }

        public void GuardarSettings()
        {
            // Saves the three volumes and the wheel sensitivity. The teleport and vignette
            // settings are not written here.
            PersistentDataManager.SetFloat("ConfigMusica", Config.volumenMusica);
            PersistentDataManager.SetFloat("ConfigRadio", Config.volumenRadio);
            PersistentDataManager.SetFloat("ConfigFX", Config.volumenSFX);
            PersistentDataManager.SetFloat("SensibilidadVolanteConfig", Config.sensibilidadVolante);
        }

        public void CargarSettings()
        {
            // Defaults when nothing is stored: music 1, radio 0, effects 0.7 and sensitivity 0.5.
            Config.volumenMusica = PersistentDataManager.GetFloat("ConfigMusica", 1f);
            Config.volumenRadio = PersistentDataManager.GetFloat("ConfigRadio", 0f);
            Config.volumenSFX = PersistentDataManager.GetFloat("ConfigFX", .7f);

            Config.efectoTeleport = PersistentDataManager.GetInt("EfectoTeleport", 0) == 1;
            Config.sensibilidadVolante = PersistentDataManager.GetFloat("SensibilidadVolanteConfig", .5f);

            //nuevo anti petada
            if (Config.volumenMusica > 1)
            {
                // Values above 1 are replaced and saved back: music is capped at 1, while radio,
                // effects and sensitivity return to their defaults. Values below 0 pass through
                // unchanged.
                Config.volumenMusica = 1;
                PersistentDataManager.SetFloat("ConfigMusica", 1f);
            }

            if (Config.volumenRadio > 1)
            {
                Config.volumenRadio = 0;
                PersistentDataManager.SetFloat("ConfigRadio", 0f);
            }

            if (Config.volumenSFX > 1)
            {
                Config.volumenSFX = .7f;
                PersistentDataManager.SetFloat("ConfigFX", .7f);
            }

            if (Config.sensibilidadVolante > 1)
            {
                Config.sensibilidadVolante = .5f;
                PersistentDataManager.SetFloat("SensibilidadVolanteConfig", .5f);
            }

            // The vignette defaults to on under ArcadeVR and off otherwise, but a stored value
            // always wins.
            int valorVignette = 0; //el valor del default en caso de que no exista
            if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
            {
                valorVignette = 1;
            }

            Config.efectoVignette = PersistentDataManager.GetInt("EfectoVignette", valorVignette) == 1;
            // The mixer is updated only when a GameManager exists. Otherwise the values only sit
            // in Config until something applies them.
            if (GameManager.instance)
            {
                GameManager.instance.ActualizarAudioMixer("Musica_Volumen", Config.volumenMusica);
                GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX);
                GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio);
            }
        }

        public string ComprobarEstadoMision(int numeroMision, float opcional1, TextMeshProUGUI texto,
            out EstadoMisionEnCarrera estado, bool fuenteSinBorde = false)
        {
            string aQuedevolver = "";
            // The three labels are localized through LanguageManager for the given text component,
            // and every branch below builds its result from them.
            string completado = LanguageManager.instance.DameTexto("#TextoCompletado", texto, false, fuenteSinBorde);
            string noCompletado =
                LanguageManager.instance.DameTexto("#TextoNoCompletado", texto, false, fuenteSinBorde);
            string enProgreso = LanguageManager.instance.DameTexto("#TextoEnProgreso", texto, false, fuenteSinBorde);

            string espacio = "  ";
            // The shown text is a label, two spaces, the current count, a slash and N. For
            // example, 2 of 3 powerups used gives the in-progress label followed by 2/3.
            string paraPoner = "/" + opcional1;

            switch (numeroMision)
            {
                // Types decided only by the final result always report progress here. The same
                // holds for 26, 28, 36 to 38 and 43.
                case 1:
                    aQuedevolver = enProgreso;
                    estado = EstadoMisionEnCarrera.progreso;
                    return aQuedevolver;
                case 2:
                    if (GameManager.instance.misionSinSalirseDeLaPistaDuranteLaCarrera)
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }
                    else
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }

                    return aQuedevolver;
                case 3:
                    if (GameManager.instance.misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera >=
                        opcional1) //es un boolean que me dice si he usado la rampa necesaria
                    {
                        aQuedevolver = completado + espacio +
                                       GameManager.instance
                                           .misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera + paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio +
                                       GameManager.instance
                                           .misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera + paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 4:
                    if (GameManager.instance.misionRebufoAlCompleto)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 5:
                    if (GameManager.instance.misionContadorPowerupsUsados >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorPowerupsUsados +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorPowerupsUsados +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                // Failure-type missions report fallada as soon as the forbidden event happens,
                // because ComprobarMision also requires it never to happen. The same pattern
                // serves 2, 30 to 32, 44 to 46, 49, 50 and 52.
                case 6:
                    if (!GameManager.instance.misionSinSalirseDeLaPistaDuranteLaCarrera)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 7:
                    if (GameManager.instance.misionContadorchafadosPorMartillo > 0)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 8:
                    if (GameManager.instance.misionContadorChafadosPorGallina > 0)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 9:
                    if (GameManager.instance.misionContadorChafadosPorGallina >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorChafadosPorGallina +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorChafadosPorGallina +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 10:
                    if (GameManager.instance.misionContadorchafadosPorMartillo >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorchafadosPorMartillo +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorchafadosPorMartillo +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 11:
                    if (GameManager.instance.misionContadorCongelados > 0)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 12:
                    if (GameManager.instance.misionContadorCongelados >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorCongelados + paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorCongelados + paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 13:
                    if (GameManager.instance.misionEmpujoPorSerGrande)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 14:
                    if (GameManager.instance.misionContadorDeTurbos >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorDeTurbos + paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorDeTurbos +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 15:
                    if (GameManager.instance.misionContadorPlatanosExitosos > 0)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 16:
                    if (GameManager.instance.misionContadorPlatanosExitosos >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorPlatanosExitosos +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorPlatanosExitosos +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 17:
                    if (GameManager.instance.misionContadorJugadoresEnpequeñecidos > 0)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 18:
                    if (GameManager.instance.misionContadorJugadoresEnpequeñecidos >= opcional1)
                    {
                        aQuedevolver = completado + espacio +
                                       GameManager.instance.misionContadorJugadoresEnpequeñecidos + paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio +
                                       GameManager.instance.misionContadorJugadoresEnpequeñecidos + paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 19:
                    if (GameManager.instance.misionContadorFusionesRealizadas >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorFusionesRealizadas +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorFusionesRealizadas +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 20:
                    if (GameManager.instance.misionHeDañadoConBazokaPlatano)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 21:
                    if (GameManager.instance.misionHeRotoATAT)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 22:
                    if (GameManager.instance.misionHeRotoZepelin)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 23:
                    if (GameManager.instance.misionExitoConGallinaRoja)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;

                case 24:
                    if (GameManager.instance.misionContadorMaxRayosAmarillos >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorMaxRayosAmarillos +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorMaxRayosAmarillos +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 25:
                    if (GameManager.instance.misionExitoRebotandoGallinaConMartillo)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 26:
                    aQuedevolver = enProgreso;
                    estado = EstadoMisionEnCarrera.progreso;
                    return aQuedevolver;
                // Type 27 fails once any forward driving is recorded and completes when a lap in
                // reverse is finished.
                case 27:
                    if (GameManager.instance.misionVueltaCompletadaMarchaAtras)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else if (GameManager.instance.haHechoMarchaAdelante)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 28:
                    estado = EstadoMisionEnCarrera.progreso;
                    return enProgreso;
                case 29:
                    if (GameManager.instance.misionContadorDerrapesConFuegoAlMaximo >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorDerrapesConFuegoAlMaximo +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorDerrapesConFuegoAlMaximo +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;

                case 30:
                    if (GameManager.instance.misionDriftsEnCarrera > 0)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 31:
                    if (GameManager.instance.misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera != 0)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 32:
                    if (GameManager.instance.misionContadorPowerupsUsados > 0)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 33:
                    if (GameManager.instance.misionContadorMisilesAlcanzados > 0)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 34:
                    if (GameManager.instance.misionContadorMisilesAlcanzados >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionContadorMisilesAlcanzados +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionContadorMisilesAlcanzados +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 35:
                    if (GameManager.instance.misionHaLanzadoUnPowerupRecogidoDelSuelo)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 36:
                    estado = EstadoMisionEnCarrera.progreso;
                    aQuedevolver = enProgreso;
                    return aQuedevolver;
                case 37:
                    estado = EstadoMisionEnCarrera.progreso;
                    aQuedevolver = enProgreso;
                    return aQuedevolver;
                case 38:
                    estado = EstadoMisionEnCarrera.progreso;
                    aQuedevolver = enProgreso;
                    return aQuedevolver;
                case 39:
                    float miVueloStr;
                    // Completion uses the rounded value, matching ComprobarMision type 39.
                    if (!float.TryParse(GameManager.instance.misionTiempoMaximoDeVuelo.ToString("#0.0"), out miVueloStr))
                    {
                        miVueloStr = GameManager.instance.misionTiempoMaximoDeVuelo;
                    }

                    if (miVueloStr >= opcional1)
                    {
                        aQuedevolver = completado + espacio + (GameManager.instance.misionTiempoMaximoDeVuelo.ToString("#0.0")) +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        //me aseguro de que el número presentado tenga solo un decimal, sin redondeos, ye sto para que si ya te ha volado casi 1.5, no te ponga el 1.6, sino que te ponga el 1.5
                        float dosDigitos = Mathf.Floor(GameManager.instance.misionTiempoMaximoDeVuelo * 10);
                        // Floors to one decimal so progress never shows more than was achieved:
                        // 1.49 seconds gives floor(14.9) = 14, shown as 1.4, where rounding would
                        // show 1.5.
                        dosDigitos /= 10;

                        aQuedevolver = enProgreso + espacio + (dosDigitos).ToString("#0.0") + paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 40:
                    if (GameManager.instance.misionPasaA4CochesEn4Segundos)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 41:
                    if (GameManager.instance.misionPasaA5CochesEn5Segundos)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 42:
                    if (GameManager.instance.misionPasaDeSerUltimoAPrimeroEnNSegundos)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 43:
                    // Shows the current position and the starting position side by side, for
                    // example 3-5, because only the end of the race decides the result.
                    aQuedevolver = enProgreso +
                                   espacio + GameManager.instance.miCochePhoton.posicion + "-" +
                                   GameManager.instance.miCochePhoton.posSalida;
                    estado = EstadoMisionEnCarrera.progreso;
                    return aQuedevolver;

                case 44:
                    int numAccesorios = 0;
                    int codigoCoche = NumeroDeCocheConEsteNombre(GameManager.instance.miCochePhoton.miTipoDeCoche.ToString());
                    for (int m = 1; m < 6; m++)
                    {
                        int accesorio = codigoCoche * 100 + m;
                        if (DataController.instance.AccesorioMontadoPorDefecto(accesorio))
                        {
                            numAccesorios++;
                        }
                    }

                    // Fails immediately when fewer than N default accessories are mounted.
                    // Otherwise it stays in progress until first place is judged at the end.
                    if (numAccesorios < opcional1)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 45:
                    if (DataController.instance.GetUltimoClaxonMontado() <= 1)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 46:
                    if ((GameManager.instance.configKartJugador.miColisionesCoche.particulasDerrape
                         .miTipoDeParticula == ControladorParticulasDerrape.TipoParticula.standard))
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else if (GameManager.instance.misionDriftsEnCarrera >= opcional1)
                    {
                        aQuedevolver = completado + espacio + GameManager.instance.misionDriftsEnCarrera + paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio + GameManager.instance.misionDriftsEnCarrera + paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 47:
                    float miVueloStrB;
                    if (!float.TryParse(GameManager.instance.misionTiempoMaximoDeVuelo.ToString("#0.0"),
                            out miVueloStrB))
                    {
                        miVueloStrB = GameManager.instance.misionTiempoMaximoDeVuelo;
                    }

                    // Here completion uses at least N, while ComprobarMision type 47 needs
                    // strictly more than N.
                    if (miVueloStrB >= opcional1)
                    {
                        aQuedevolver = completado + espacio +
                                       (GameManager.instance.misionTiempoMaximoDeVuelo.ToString("#0.0")) + paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio +
                                       (GameManager.instance.misionTiempoMaximoDeVuelo.ToString("#0.0")) + paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 48:
                    if (GameManager.instance.misionContadorSegundosMaximosDerrapados >= opcional1)
                    {
                        aQuedevolver = completado + espacio + (
                            GameManager.instance.misionContadorSegundosMaximosDerrapados.ToString("#0.0")) + paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        // Same one-decimal floor as type 39, applied to the longest drift in
                        // seconds.
                        float dosDigitos = Mathf.Floor(GameManager.instance.misionContadorSegundosMaximosDerrapados * 10);
                        dosDigitos /= 10;

                        aQuedevolver = enProgreso + espacio + (dosDigitos).ToString("#0.0") + paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 49:
                    if (GameManager.instance.misionChoqueConCoche)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 50:
                    if (GameManager.instance.misionChoqueConCoche || GameManager.instance.misionChoqueConObstaculo)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 51:
                    if (GameManager.instance.misionSinSalirmeNiChocarmeEnUnaVuelta)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else if (!GameManager.instance.sinSalirmeDeCarretera || !GameManager.instance.sinChocarEnVuelta)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 52:
                    if (GameManager.instance.misionDriftsEnCarrera > 0)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 53:
                    if (GameManager.instance.misionMetrosRecorridosMarchaAtrasSinChocarse > opcional1)
                    {
                        // Metres driven in reverse are shown truncated to whole numbers.
                        aQuedevolver = completado + espacio +
                                       (int)GameManager.instance.misionMetrosRecorridosMarchaAtrasSinChocarse +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso + espacio +
                                       (int)GameManager.instance.misionMetrosRecorridosMarchaAtrasSinChocarse +
                                       paraPoner;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
                case 54:
                    if (GameManager.instance.misionSinChocarmeEnUnaVuelta)
                    {
                        aQuedevolver = completado;
                        estado = EstadoMisionEnCarrera.completada;
                    }
                    else if (!GameManager.instance.sinChocarEnVuelta)
                    {
                        aQuedevolver = noCompletado;
                        estado = EstadoMisionEnCarrera.fallada;
                    }
                    else
                    {
                        aQuedevolver = enProgreso;
                        estado = EstadoMisionEnCarrera.progreso;
                    }

                    return aQuedevolver;
            }

            //si no ha entrado en el switch, es que se ha ido de rango numMision, hay que quitar mision
            estado = EstadoMisionEnCarrera.progreso;
            // Types outside 1 to 54 return empty text with estado set to progreso.
            return "";
        }

        //me dice el nivel del coche que llevo
        public int GetRangoCoche()
        {
            // Chains DimeMiCoche's enum value, its name, the code from NumeroDeCocheConEsteNombre,
            // and then NivelDelCoche. A name missing from the table gets code 0 and base level 1.
            return NivelDelCoche(instance.NumeroDeCocheConEsteNombre(DimeMiCoche().ToString()));
        }

        public int GetRango()
        {
            // A Debugs.forzarRango value other than -1 overrides the saved rank wherever GetRango
            // is used.
            if (Debugs.forzarRango != -1)
            {
                return Debugs.forzarRango;
            }
            else
            {
                return this.rango;
            }
        }

        public void SetRango(int valor)
        {
            // The experience floor is raised for the rank held before this call, and then the new
            // rank is stored. The floor for the new rank is applied by the next
            // GetExperienciaRango.
            RecalcularExperienciaRango();
            this.rango = valor;
        }

        public int GetExperienciaRango()
        {
            //esta funcion llama a la de RecalcularExperienciaRango para asegurar el minimo de xp del rango actual
            RecalcularExperienciaRango();
            return this.experienciaRango;
        }

        public void SetExperienciaRango(int valor)
        {
            this.experienciaRango = valor;
        }

        /// <summary>
        /// The threshold to leave rank rang is 1000 plus rang times a per-rank sum: 200 for each of
        /// the first ten ranks, 150 up to 20, 100 up to 50, 50 up to 100, then 20. For example,
        /// rang 0 gives 1000, rang 1 gives 1200, and rang 2 gives 1000 + 400 * 2 = 1800.
        /// </summary>
        public int GetExperienciaMaximaParaSiguienteRango(int rang = -1)
        {
            if (rang == -1)
            {
                rang = GetRango();
            }
            int exp = 0;
            int pasos = rang;
            while (pasos > 0)
            {
                pasos--;

                if (pasos < 10)
                {
                    exp += 200;
                }
                else if (pasos < 20)
                {
                    exp += 150;
                }
                else if (pasos < 50)
                {
                    exp += 100;
                }
                else if (pasos < 100)
                {
                    exp += 50;
                }
                else
                {
                    exp += 20;
                }
            }

            return 1000 + Mathf.RoundToInt(exp * rang);
        }

        public int GetExperienciaMinimaDelRango()
        {
            // The floor for the current raw rank is the previous rank's threshold: rank 0 starts
            // at 0, rank 1 at 1000 and rank 2 at 1200. It uses the raw field, not the debug
            // override.
            if (rango == 0)
            {
                return 0;
            }

            return GetExperienciaMaximaParaSiguienteRango(rango - 1);
        }

        public void RecalcularExperienciaRango()
        {
            int expMinima = GetExperienciaMinimaDelRango();
            if (experienciaRango < expMinima)
            {
                experienciaRango = expMinima;
            }
        }

        public bool TengoQueSubirRango()
        {
            // Compares floored experience with the threshold of the effective rank, including any
            // debug override.
            return (GetExperienciaRango() >= GetExperienciaMaximaParaSiguienteRango(GetRango()));
        }

        public Coches DimeMiCoche()
        {
            int numCocheGuardado = 0;
            Coches loquedevuelvo = Coches.Bmw;

            // Online events force the car listed for the current race, using a 1-based race index,
            // and ignore the stored choice.
            if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoEventoOnline)
            {
                loquedevuelvo = (Coches)Config.cocheEvento[Config.numeroActualDeCarrera - 1];
                return loquedevuelvo;
            }
            else if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
            {
                // Quick races default to enum value 28 when no choice is stored.
                numCocheGuardado = PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28);
            }
            else
            {
                // -1 means no stored choice and keeps the Bmw fallback. Any other stored integer
                // is cast to Coches as it is.
                numCocheGuardado = PersistentDataManager.GetInt("CochePersonal", -1);
            }

            if (numCocheGuardado != -1)
            {
                loquedevuelvo = (Coches)numCocheGuardado;
            }

            return loquedevuelvo;
        }
    }
}
