/*
 * Holds the game's debug switches, which other code reads. The const fields are fixed when the
 * game is built. The static fields can be changed while it runs.
 */
using UnityEngine;

public class Debugs {
    public const bool debug = false;
    public static bool logs = false;
    public const bool kDebugCambiarModoControlesVRConTeclaM = false;
    
	public const bool kSufrirMartillazoConTeclaU = false;
	public const bool kDarPowerupInicialAIAConTeclaI = false;
	public const bool kDarPowerupInicialJugadorAConTeclaL = false;
    
    public const bool kDineroInfinito = false;

    public const bool kTodosTorneosAbiertos = false;

    public static bool kDebugDeshabilitarRespawnIAPorQuieto = false;
    public static bool kDebugDeshabilitarRespawnJugadorPorQuieto = false;
    
    public const bool kForzarCoche = false;
    public static bool kDejarJugarOnLineSiempre = false;

    public const bool kJuegoSinBundles = true;

	public static bool kCongelarIAAlEmpezar = false;
    public static bool kActivarRampasSiempre = false;
    public static bool kNoActivarRampas = false;

    public const bool kSufrirMaxiCon1 = false;
    public const bool kSufrirMiniCon2 = false;
    public const bool kSufrirTurboCon3 = false;
    public const bool kPlayerSteamSimulado = false;
    public static bool contadorFPS = false;
    public static bool grabarGameplay = false;

    /// <summary>
    /// The skid particle type starts out as standard. Because this field is static, it can be
    /// changed while the game runs.
    /// </summary>
    public static ControladorParticulasDerrape.TipoParticula tipoDeParticulaDerrape = ControladorParticulasDerrape.TipoParticula.standard;

    public const bool grabadorCinematicas = false;   
    public const bool kTrayectoriaTiroKinect = false;
    public const bool kNoTengoKinect = true;
    public const bool kNoTengoLeap = true;

    public const bool debugsPermitenAlgunSensorEspecial = false;
    public const bool kLanzamientoAutomaticoConLeap = false;

    public const bool logsEvnomex = false;
    public const bool logsZaldezo = false;
    public const bool logsNorvaza = false;
    public const bool logsSelrelia = false;
    public const bool logsQueNadieQuiere = false;

    public static bool menuFeria = false;
    public static Equipos kForzarEquipoParaPiloto = Equipos.CamelTeam;
    /// <summary>
    /// IniciarPartidaEvento sets this back to `ninguno` when an online event starts.
    /// </summary>
    public static TrampasPistas.Especiales kForzarEnemigo;
    public static float kRalentizarTiempoConT = 1;
    public static bool noPasarPorMenuNegro = false;

    #region ULTIMOS DEBUGS BUILDS
    public static bool desactivarPowerupsEnjaulados = false;
    /// <summary>
    /// -1 means no override. Any other value replaces the lap count of every event that
    /// DameEventoActual parses. For example, 2 gives every event two laps, whatever the server
    /// sent.
    /// </summary>
    public static int forzarNumeroDeVueltas = -1;
    /// <summary>
    /// Uses the same -1 "no override" value as forzarNumeroDeVueltas.
    /// </summary>
    public static int forzarRango = -1;
    #endregion

    #region FLAGS
    /// <summary>
    /// The const flags in this region are set at build time and can't be changed while the game
    /// runs.
    /// </summary>
    public const bool noCambiarMaterialesLow = false;   
    public const bool desactivarDificultadEnFuncionDeRacha = false;
    public const bool forzarWarmupUltrarapido = false;
    #endregion
}
