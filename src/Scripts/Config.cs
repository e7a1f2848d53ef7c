/*
 * Holds game-wide settings as static members, so every script reads and writes the same values
 * through the class name without an instance. Mutable statics carry the current platform,
 * monetization, region, race mode, input, difficulty and audio choices and can change at runtime.
 * The const values are tuning numbers fixed at compile time. versionString builds the shown
 * version label from the monetization, the platform and the two version constants.
 */
using UnityEngine;

public class Config
{
    /// <summary>
    /// Its enum name's first letter becomes the version prefix for Premium and Pro builds in
    /// versionString.
    /// </summary>
    public static GameManager.PlataformaJuego plataforma = GameManager.PlataformaJuego.SteamVR;
    public static Region region = Region.Europa;
    /// <summary>
    /// Selects the versionString prefix; ComprobadorSiEsSynthesis destroys its object unless this
    /// is ArcadeVR and its chosen flag below is also true.
    /// </summary>
    public static Monetizacion monetizacion = Monetizacion.Premium;
    public static bool synthesisvr = false;
    public static bool qualavan = false;


    public enum Region { America, Europa }
    public enum Monetizacion { Premium, Viveport, Demo, Pro, ArcadeVR }

    /// <summary>
    /// Set once by the static initializer, which runs after region's because static fields
    /// initialize in textual order: Europa gives 3, America 13. Assigning region later does not
    /// recompute it.
    /// </summary>
    public static int edadMinima = (region == Region.Europa) ? 3 : 13;

    /// <summary>
    /// numeroVersion and numeroSubVersion form the number in versionString, e.g. 95 and 1 give
    /// 95.1.
    /// </summary>
    public const int numeroVersion = 95;
    public const int numeroSubVersion = 1;
    /// <summary>
    /// Static, so these flags keep their value across scene loads for the rest of the run.
    /// </summary>
    public static bool mensajeAcualizacionMostrado = false;
    public static bool mensajeNoticiaMostrado = false;
    public static bool infoServidorObtenida = false;

    //Interfaz Menu
    public static float kSegundosMartillado = 1;
    public static int kJugadoresParaComenzarPartida = 8; 
    public static bool modoAR = false;

    public enum InputEnMenu { Puntero, Teclas }
    /// <summary>
    /// Menu input starts on keys; the Puntero value is the other choice.
    /// </summary>
    public static InputEnMenu inputMenu = InputEnMenu.Teclas;

    //Sensores
    public const float kSensoresVelocidadMaximaParaLanzamiento = 2;
    public const float kSensoresVelocidadMinimaParaLanzamiento = 0.7f;
    public const int kSensoresFramesSinCalculoDeVelocidadPorCambioDeSensores = 0;
    public const float kSensoresVelocidadLerp = 20;
    public const float kSensoresFactorEspecialDistanciaAnclado = 1.9f;
    public const float kSensoresFactorEspecialDistanciaDesanclado = 2.5f;
    public const float kSensoresOffsetDesanclarKinect = 0.1f;
    public const float kSensoresDistanciaCajasPowerupsRespectoSuelo = 3f;
    public const float kMultiplicadorFakeVelocidad = 2.5f;

    public const float kScaleZonaDeJuegoEnDios = 5;
    public const float kScaleJuegadorEnPrimeraPersona = 1.5f;
    public const float kScaleMovimientoManosAsDios = 3.3333333f;

    //Kart
    public const float velocidadLerpGas = 19;
    public const float velocidadLerpVolante = 10;
    public const float velocidadMinimaParaQueCamaraSalteWaypointsDeFrente = 10;
    public const float distanciaParaCambiarACamaraAlternativa = 12f;

    public const float tRespawnPorAgua = 2;
    public const float tRespawnManual = 4;
    public const float tRespawnIAParadoEnMismoWaypoint = 15;
    public const float tRespawnPorVolcar = 1f;

    public const float tEsperaRespawn = 3;
    public const float tEsperaRespawnPorEventosEspeciales = 8;
    public const int puntosQueMeSaltoParaConsiderarElRespawn = 55;

    //Rebufo
    public const float kDistanciaRebufo = 17;
    public const float kDistanciaParaTenerBonusMaximoPorDistancia = 6;
    public const float kBonusMaximoVelocidad = 0.2f;
    public const float kBonusMaximoPotencia = 0.15f;
    public const float kPremioPorTick = 0.02f;
    public const float kPerdidaPorTick = 0.02f;

    //Powerups
    public const int kTicksCasiQuietoParaComermePowerupMalo = 10;
    public const int kTicksCasiQuietoParaComermePowerupBueno = 3;
    public const float kMagnitudeMinimaParaConsiderarManoQuietaEnPowerupBueno = 0.1f;
    public const float kMagnitudeMinimaParaConsiderarManoQuietaEnPowerupMalo = 0.05f;
    public const float kDistanciaParaTragarsePwUpEnDios = 0.46f;
    public const float kMagnitudeMinimaParaMarcarDireccion = 0.5f;

    public const float kFuerzaTorque = 20;
    public const float kFuerzaLanzamientoIA = 15;
    public const float kFuerzaLanzamientoEnKart = 12;
    public const float kFuerzaLanzamientoEnRecreativa = 18;
    public const float kVidaObjetoLanzado = 5;
    public const float kTiempoRespawnPowerups = 1.5f;
    public const float kVelocidadLanzarPwUpSinSensor = 3;

    public const float kScalePowerupLanzadoDeKart = 3;
    public const float kScalePowerupLanzadoDios = 3.5f;

    public const float kSegundosQueMiPowerupNoMeDa = 0.5f;

    public const float kDuracionPocion = 4;

    public const float kTiempoMaximoParaSoltarPowerupEnKinect = 0.5f;

    
    public const float kDistanciaParaAgarrarPowerUpArriba = 4;

    //Datos carreras
    public const float kTiempoEsperaAMostrarRanking = 2;
    public const float kTiempoEsperaMinimoSalirDElRanking = 3;
    public const float kTiempoMaximoEntreCochesQueAcabanCarrera = 10;
    public const float kAnguloParaDestruirZepelinConMisilUsandoCoche = 30;
    public const float kAnguloParaDestruirZepelinConMisilUsandoCabeza = 15;
    public const float kAnguloParaDestruirZepelinConMisilUsandoBazoka = 8;
    public const float kTamañoVolanteEnPrimeraPersona = 1.65f;
    public const float kTiempoVolverAComprobarProbabilidadLanzarAJugador = 1;
    public const float kProbabilidadAtaqueIAAlCuarto = 80;
    public const float kProbabilidadAtaqueIAAlQuinto = 60;
    public const float kProbabilidadAtaqueIAAlSexto = 40;
    public const float kProbabilidadAtaqueIAAlSeptimo = 20;
    public const float kDistanciaQueIAConsideraSeguraParaTurbo = 20;
    public const float kDistanciaQueIAMiraParaLanzarPwUp = 40;

    //Efectos
    public const float kDuracionTurbo = 3.5f;
    public const float kIncrementoPotenciaTurbo = 4;
    public const float kMultiplicadorPotenciaTurboFusionadoConPocionMini = 1.25f;
    public const float kMultiplicadorPotenciaTurboFusionadoConPocionMaxi = 1.25f;
    public const float kMultiplicadorPotenciaTurboInicioCarrera = 0.16f;
    public const float kNumeroPuntosHyperTurbo = 40;

    public const float kEscalaMaxi = 2;
    public const float kIncrementoPotenciaMaxi = 0.5f;
    public const float kIncrementoPesoMaxi = 2;
    public const float kFuerzaEmpujeMaxi = 20000;

    public const float kEscalaMini = 0.5f;
    /// <summary>
    /// Holds a negative value while the Maxi counterpart is positive, so keep the sign when
    /// retuning it.
    /// </summary>
    public const float kDecrementoPotenciaMini = -0.95f;
    public const float kDecrementoPesoMini = 0.5f;
    public const float kTiempoPocionMiniEnPista = 25;

    public const float kFuerzaTorquePlatano = 2;
    public const float kFuerzaTorquePlatanoBrirero = 5;
    public const float kDuracionEfectoPlatano = 2.5f;
    public const float kDuracionEfectoPlatanoBrirero = 4.5f;
    public const float kTiempoPlatanoEnPista = 25;

    public const float kDuracionEscudo = 6;
    public const float kDuracionEscudoEnTurboDePuntos = 10;
    public const float kDuracionEscudoConPocionMaxi = 10;
    public const float kDuracionEscudoConMartilloThor = 7;

    public const float kTiempoHieloEnPista = 15;
    public const float kFuerzaHielo = 0;
    public const float kDuracionEfectoResvalarHielo = 2.5f;
    public const float kFuerzaHieloBrirero = 2;
    public const float kMultiplicadorMasaHielo = 1.5f;
    public const float kDuracionEfectoHieloBrirero = 4;
    public const float kDuracionHieloGrande = 12;

    //Martillo
    public const float kVelocidadSensorParaRuidoMaximo = 1.5f;
    public const float kDuracionMartillo = 8;
    public const float kScaleMartillo = 20;
    public const float kScaleMartilloIA = 6.57f;
    public const float kDistanciaIAAtacaConMartillo = 10;
    public const float kDistanciaAtaqueMartilloThor = 25;
    public const float kFuerzaMonoDandoMartillazosAlSuelo = 5000;

    //Gallina
    public const float kDuracionGallinaLoca = 10;
    public const float kVelocidadGallinaLoca = 50;
    public const float kScaleGallinaLoca = 18f;

    //Dispara
    public const float kMaxDistanciaIADispara = 150;
    public const float kMaxAngleIADispara = 70;

    //Bomba
    public const float kDuracionBomba = 1;

    //MisilGigante
    public const float kEscalaMisilGigante = 5;

    //Tocho
    public const float kDistanciaIAAtacaConTocho = 25;
    public const float kFuerzaTocho = 200000;
    public const float kTiempoTochoEnPista = 15;

    //Efecto Area
    public const float kDistanciaEfectoArea = 30;

    //Bloqueos
    public static bool efectoTeleport = false;
    public static bool efectoVignette = false;

    //Configuración
    public static TipoRespawn hacerRespawnsALaMinimaQueFalle = TipoRespawn.Max;
    public static bool videoPermitido = true;
    public static bool modoFormulaTK = false;
    public static bool modoZurdo = false;

    //Historias
    public static string[] circuito = { "", "", "", "" };
    public static bool nuevoRecordConseguido = false;

    //Online
    public static ModosDeJuego modoDeJuego = ModosDeJuego.carreraOffline;
    public static TipoDeCarreraOnline modoDeCarreraOnline = TipoDeCarreraOnline.NoOnline;
    public static bool modoEventoOnline = false;
    /// <summary>
    /// Online event data uses three slots, as does numeroVueltasOnline; cocheEvento starts at 1 in
    /// each slot.
    /// </summary>
    public static string[] nombreEventoOnline = { "", "", "" };
    public static int[] cocheEvento = { 1, 1, 1 };
    public const string kGameVersion = "1.0_1.90"; //Numero de version en Photon
    public const float kEsperaPartidaSync = 1;
    public const int kTotalValoresRandomZepelin = 30;


    public enum TipoRespawn { No, Low, High, Max }

    public enum ModosDeJuego { carreraRapida, carreraOffline, carreraOnline, menu, torneoIA, carreraContrarreloj }
    public enum TipoDeCarreraOnline { EventoOnline, CarreraRapidaOnline, CarreraConAmigosOnline, NoOnline }

    public const float lerpOnlinePosicion = 2.0f;
    public const float lerpOnlineRotacion = 4.0f;
    public const float lerpOnlineManosYCabeza = 10.0f;

    //Controles
    public enum ConfigsInput
    {
        /// <summary>
        /// teclado is pinned to 0 and the others follow in order, so ninguno is 8; inserting a
        /// value renumbers every later one wherever these are stored or cast as integers.
        /// </summary>
        teclado = 0,
        Volante,
        VolanteSensor,
        Sensores,
        SensorTeclado,
        Mando,
        MandoSixasis,
        Rudder,
        ninguno
    }
    /// <summary>
    /// Starts on head-only controls, the mode that ColocarMaterialMano checks when it shows or
    /// hides the hand gloves.
    /// </summary>
    public static PlayerGenerico.TipoControlesVR tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;

    public static int cantidadDeIAs = 7;
    public static int dificultadIA = 0;
    /// <summary>
    /// The three difficulty presets are static ints, not constants, so they can be reassigned at
    /// runtime; dificultadIA starts at 0, which matches none of -10, 5 or 15.
    /// </summary>
    public static int DIFICULTAD_NORMAl = -10;
    public static int DIFICULTAD_DIFICIL = 5;
    public static int DIFICULTAD_PROFESIONAL = 15;

    public const float kVelocidadAumentoTurboInicial = 2f;
    public const float kVelocidadDecrementoTurboInicial = 10f;

    public const int kCantidadDePuntosQueAdelantoConElTurboDePuntos = 150;
    
    public const float kTiempoEntreSaltosEnTurboDePuntos = 20;

    public const float kTiempoEsperaParaAparecerDesdeInicioDeCarrera = 15;

    /// <summary>
    /// Only the outer array of four is created; each inner array stays null until assigned, so
    /// reading powerupsEnCarrera[i].Length before that throws a NullReferenceException.
    /// </summary>
    public static Powerup.TipoPowerup[][] powerupsEnCarrera = new Powerup.TipoPowerup[4][];

    public static bool juegoSinVR = false;

    /// <summary>
    /// Each slot starts at -1.
    /// </summary>
    public static int[] numeroVueltas = { -1, -1, -1, -1 };

    public static int[] numeroVueltasOnline = { -1, -1, -1 };

    public static int porcentajeMejoraDeCochePlayer = 0;

    public static int dificultadCircuito = 1;

    public static ConfigsInput configInput = ConfigsInput.teclado;


    public static float tiempoMaxEsperaOnline = 25;

    /// <summary>
    /// Every slot starts true.
    /// </summary>
    public static bool[] carreraConFusiones = { true, true, true, true };

    public static float sensibilidadVolante = 0;

    /// <summary>
    /// Each slot starts as an empty array rather than null, so Length and loops work before
    /// anything is assigned.
    /// </summary>
    public static string[][] cochesPermitidos = { new string[0], new string[0], new string[0], new string[0] };

    public static bool modoAmigoOnline = false;

    /// <summary>
    /// Starts at -1, and hayTracker below starts false.
    /// </summary>
    public static int indexViveTracker = -1;

    public static  bool mostrarTutorialLanzarAlVolverDeCarrera = false;

    public static bool hayTracker = false;

    public static bool circuitoRandom = false;

    public static bool giroDetectadoPorRotacionDelMando = false;

    /// <summary>
    /// A const bool, so a branch testing it is decided at compile time.
    /// </summary>
    public const bool usarFixedUpdate = true;

    public static int numeroActualDeCarrera = 1;

    public const int limitarFixedUpdateIRDSNaviaTWaypoints = 1;
    public const int limitarFixedUpdateIRDSCarControllerAI = 1;

    public const float puntodeCambioDeEstadisticaIaSegunPosicionJugador = 7;

    /// <summary>
    /// Picks a one-letter prefix: V for Viveport, D for Demo, A for ArcadeVR; Premium and Pro fall
    /// through to the platform branch, where SteamVR gives "Version S95.1".
    /// </summary>
    public static string versionString() 
    {
        if (monetizacion == Monetizacion.Viveport)
        {
            return "Version V" + numeroVersion + "." + numeroSubVersion;
        }
        else if (monetizacion == Monetizacion.Demo)
        {
            return "Version D" + numeroVersion + "." + numeroSubVersion;
        }
        else if (monetizacion == Monetizacion.ArcadeVR)
        {
            return "Version A" + numeroVersion + "." + numeroSubVersion;
        }
        else
        {
            return "Version " + plataforma.ToString()[0] + numeroVersion + "." + numeroSubVersion;
        }
    }


    /// <summary>
    /// Starting audio levels; the radio begins muted at 0.
    /// </summary>
    public static float volumenMusica = 0.3f;
    public static float volumenSFX = 1f;
    public static float volumenRadio = 0;

    public const float kTiempoMaximoParaAgarrarUnPwUpAlLanzarlo = 1f;
}
