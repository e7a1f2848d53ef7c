/*
 * Manages one floating power-up box in a race: it holds the box's power-up type, bobs and tilts
 * the box, and hands the power-up to the local player's hand when that hand comes close. A set of
 * static helpers combines two power-up types into a fusion, sorts any type into its base family
 * and says which types are consumable. Update watches the hand distance and calls IrAMano, which
 * starts IrHaciaManoYApagar. That coroutine flies the box into the hand, grants the power-up, and
 * then calls Respawn. Respawn hides the box and starts CorutinaRespawn, which starts LerpGlobo to
 * grow it back and turn its colliders on again. The flags yendoAMano, irAlJugador and respawneando
 * are shared across these steps, and the car's yendoPowerup flag stops a second box from being
 * grabbed at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class Powerup : MonoBehaviour
{
    /// <summary>
    /// The first nine values (gallina through escudo, 0 to 8) are the base power-ups. Other code
    /// here relies on that order, as with (TipoPowerup)i for i below 9 and Random.Range(0, 9). The
    /// values after escudo are either special values or fusions of two or three base types.
    /// </summary>
    public enum TipoPowerup
    {
        gallina,
        brirero,
        platano,
        pocionmini,
        pocionmaxi,
        martillo,
        bazoka,
        hielo,
        escudo,
        /// <summary>
        /// Value 9. TipoBasePowerup returns it for any value outside the known families, and Update
        /// treats it as an empty hand.
        /// </summary>
        ninguno,
        random,
        /// <summary>
        /// Value 11. SaberLaFusionQueDa returns it when both inputs are the same base type, or when
        /// either input is not a base type.
        /// </summary>
        tocho,

        /// <summary>
        /// Two-part fusions. Only one name order exists for each pair, and SaberLaFusionQueDa
        /// returns that same value whichever order its two arguments come in.
        /// </summary>
        gallinaBrirero,
        gallinaPlatano,
        gallinaPocionmini,
        gallinaPocionmaxi,
        gallinaMartillo,
        gallinaBazoka,
        gallinaHielo,
        gallinaEscudo,

        platanoBrirero,
        platanoPocionmaxi,
        platanoEscudo,
        platanoMartillo,
        platanoHielo,

        brireropocionmaxi,
        brireroEscudo,

        martilloBrirero,
        martilloPocionmaxi,
        martilloHielo,
        martilloEscudo,
        martilloBazoka,

        bazokaPocionmini,
        bazokaPocionmaxi,
        bazokaPlatano,
        bazokaBrirero,
        bazokaHielo,
        bazokaEscudo,

        hieloBrirero,
        hieloPocionmaxi,

        escudoPocionmaxi,
        escudoPocionmini,
        /// <summary>
        /// Three-part values that start with escudo. SaberLaFusionQueDa returns these when
        /// pocionmini is fused with brirero, platano, pocionmaxi, martillo or hielo.
        /// </summary>
        escudoPlatanoPocionmini,
        escudoHieloPocionmini,
        escudoPocionMaxiPocionMini,
        escudoMartilloPocionmini,
        escudoBrireroPocionmini,
        hieloEscudo
    }

    /// <summary>
    /// Looks up the fusion of two base types with a nested switch on both arguments. The table
    /// gives the same result for either argument order, so (hielo, pocionmini) and (pocionmini,
    /// hielo) both give escudoHieloPocionmini. Equal types give tocho. Any argument outside the
    /// nine base types reaches a default branch and also gives tocho, for example (gallina,
    /// ninguno).
    /// </summary>
    public static TipoPowerup SaberLaFusionQueDa(TipoPowerup tipo, TipoPowerup tipo2)
    {
        switch (tipo)
        {
            case TipoPowerup.gallina:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.tocho;
                    case TipoPowerup.brirero:
                        return TipoPowerup.gallinaBrirero;
                    case TipoPowerup.platano:
                        return TipoPowerup.gallinaPlatano;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.gallinaPocionmini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.gallinaPocionmaxi;
                    case TipoPowerup.martillo:
                        return TipoPowerup.gallinaMartillo;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.gallinaBazoka;
                    case TipoPowerup.hielo:
                        return TipoPowerup.gallinaHielo;
                    case TipoPowerup.escudo:
                        return TipoPowerup.gallinaEscudo;
                    default:
                        return TipoPowerup.tocho;
                }
            case TipoPowerup.brirero:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaBrirero;
                    case TipoPowerup.brirero:
                        return TipoPowerup.tocho;
                    case TipoPowerup.platano:
                        return TipoPowerup.platanoBrirero;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.escudoBrireroPocionmini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.brireropocionmaxi;
                    case TipoPowerup.martillo:
                        return TipoPowerup.martilloBrirero;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.bazokaBrirero;
                    case TipoPowerup.hielo:
                        return TipoPowerup.hieloBrirero;
                    case TipoPowerup.escudo:
                        return TipoPowerup.brireroEscudo;
                    default:
                        return TipoPowerup.tocho;
                }
            case TipoPowerup.platano:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaPlatano;
                    case TipoPowerup.brirero:
                        return TipoPowerup.platanoBrirero;
                    case TipoPowerup.platano:
                        return TipoPowerup.tocho;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.escudoPlatanoPocionmini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.platanoPocionmaxi;
                    case TipoPowerup.martillo:
                        return TipoPowerup.platanoMartillo;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.bazokaPlatano;
                    case TipoPowerup.hielo:
                        return TipoPowerup.platanoHielo;
                    case TipoPowerup.escudo:
                        return TipoPowerup.platanoEscudo;
                    default:
                        return TipoPowerup.tocho;
                }
            case TipoPowerup.pocionmini:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaPocionmini;
                    case TipoPowerup.brirero:
                        return TipoPowerup.escudoBrireroPocionmini;
                    case TipoPowerup.platano:
                        return TipoPowerup.escudoPlatanoPocionmini;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.tocho;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.escudoPocionMaxiPocionMini;
                    case TipoPowerup.martillo:
                        return TipoPowerup.escudoMartilloPocionmini;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.bazokaPocionmini;
                    case TipoPowerup.hielo:
                        return TipoPowerup.escudoHieloPocionmini;
                    case TipoPowerup.escudo:
                        return TipoPowerup.escudoPocionmini;
                    default:
                        return TipoPowerup.tocho;
                }
            case TipoPowerup.pocionmaxi:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaPocionmaxi;
                    case TipoPowerup.brirero:
                        return TipoPowerup.brireropocionmaxi;
                    case TipoPowerup.platano:
                        return TipoPowerup.platanoPocionmaxi;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.escudoPocionMaxiPocionMini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.tocho;
                    case TipoPowerup.martillo:
                        return TipoPowerup.martilloPocionmaxi;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.bazokaPocionmaxi;
                    case TipoPowerup.hielo:
                        return TipoPowerup.hieloPocionmaxi;
                    case TipoPowerup.escudo:
                        return TipoPowerup.escudoPocionmaxi;
                    default:
                        return TipoPowerup.tocho;
                }
            case TipoPowerup.martillo:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaMartillo;
                    case TipoPowerup.brirero:
                        return TipoPowerup.martilloBrirero;
                    case TipoPowerup.platano:
                        return TipoPowerup.platanoMartillo;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.escudoMartilloPocionmini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.martilloPocionmaxi;
                    case TipoPowerup.martillo:
                        return TipoPowerup.tocho;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.martilloBazoka;
                    case TipoPowerup.hielo:
                        return TipoPowerup.martilloHielo;
                    case TipoPowerup.escudo:
                        return TipoPowerup.martilloEscudo;
                    default:
                        return TipoPowerup.tocho;
                }
            case TipoPowerup.bazoka:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaBazoka;
                    case TipoPowerup.brirero:
                        return TipoPowerup.bazokaBrirero;
                    case TipoPowerup.platano:
                        return TipoPowerup.bazokaPlatano;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.bazokaPocionmini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.bazokaPocionmaxi;
                    case TipoPowerup.martillo:
                        return TipoPowerup.martilloBazoka;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.tocho;
                    case TipoPowerup.hielo:
                        return TipoPowerup.bazokaHielo;
                    case TipoPowerup.escudo:
                        return TipoPowerup.bazokaEscudo;
                    default:
                        return TipoPowerup.tocho;
                }
            case TipoPowerup.hielo:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaHielo;
                    case TipoPowerup.brirero:
                        return TipoPowerup.hieloBrirero;
                    case TipoPowerup.platano:
                        return TipoPowerup.platanoHielo;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.escudoHieloPocionmini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.hieloPocionmaxi;
                    case TipoPowerup.martillo:
                        return TipoPowerup.martilloHielo;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.bazokaHielo;
                    case TipoPowerup.hielo:
                        return TipoPowerup.tocho;
                    case TipoPowerup.escudo:
                        return TipoPowerup.hieloEscudo;
                    default:
                        return TipoPowerup.tocho;
                }

            case TipoPowerup.escudo:
                switch (tipo2)
                {
                    case TipoPowerup.gallina:
                        return TipoPowerup.gallinaEscudo;
                    case TipoPowerup.brirero:
                        return TipoPowerup.brireroEscudo;
                    case TipoPowerup.platano:
                        return TipoPowerup.platanoEscudo;
                    case TipoPowerup.pocionmini:
                        return TipoPowerup.escudoPocionmini;
                    case TipoPowerup.pocionmaxi:
                        return TipoPowerup.escudoPocionmaxi;
                    case TipoPowerup.martillo:
                        return TipoPowerup.martilloEscudo;
                    case TipoPowerup.bazoka:
                        return TipoPowerup.bazokaEscudo;
                    case TipoPowerup.hielo:
                        return TipoPowerup.hieloEscudo;
                    case TipoPowerup.escudo:
                        return TipoPowerup.tocho;
                    default:
                        return TipoPowerup.tocho;
                }
            default:
                return TipoPowerup.tocho;
        }

    }

    /// <summary>
    /// True for gallina and for every fusion whose name starts with gallina. The other
    /// PowerupDelTipo checks below follow the same rule, so a fusion counts only for its leading
    /// family: bazokaPlatano is a bazoka, not a platano.
    /// </summary>
    public static bool PowerupDelTipoGallina(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.gallina:
            case TipoPowerup.gallinaBazoka:
            case TipoPowerup.gallinaMartillo:
            case TipoPowerup.gallinaPlatano:
            case TipoPowerup.gallinaPocionmaxi:
            case TipoPowerup.gallinaPocionmini:
            case TipoPowerup.gallinaBrirero:
            case TipoPowerup.gallinaHielo:
            case TipoPowerup.gallinaEscudo:
                return true;
            default:
                return false;
        }
    }
    public static bool PowerupDelTipoBrirero(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.brirero:
            case TipoPowerup.brireropocionmaxi:
            case TipoPowerup.brireroEscudo:
                return true;
            default:
                return false;
        }
    }
    public static bool PowerupDelTipoEscudo(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.escudo:
            case TipoPowerup.escudoPocionmaxi:
            case TipoPowerup.escudoPocionmini:
            case TipoPowerup.escudoHieloPocionmini:
            case TipoPowerup.escudoPlatanoPocionmini:
            case TipoPowerup.escudoPocionMaxiPocionMini:
            case TipoPowerup.escudoBrireroPocionmini:
            case TipoPowerup.escudoMartilloPocionmini:
                return true;
            default:
                return false;
        }
    }
    public static bool PowerupDelTipoPlatano(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.platano:
            case TipoPowerup.platanoPocionmaxi:
            case TipoPowerup.platanoBrirero:
            case TipoPowerup.platanoEscudo:
            case TipoPowerup.platanoMartillo:
            case TipoPowerup.platanoHielo:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Only the plain potion matches. Potion fusions belong to the family of their leading type,
    /// such as escudo, bazoka or gallina.
    /// </summary>
    public static bool PowerupDelTipoPocionMini(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.pocionmini:
                return true;
            default:
                return false;
        }
    }
    public static bool PowerupDelTipoPocionMaxi(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.pocionmaxi:
                return true;
            default:
                return false;
        }
    }
    public static bool PowerupDelTipoMartillo(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.martillo:
            case TipoPowerup.martilloPocionmaxi:
            case TipoPowerup.martilloBrirero:
            case TipoPowerup.martilloHielo:
            case TipoPowerup.martilloBazoka:
            case TipoPowerup.martilloEscudo:
                return true;
            default:
                return false;
        }
    }
    public static bool PowerupDelTipoBazoka(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.bazoka:
            case TipoPowerup.bazokaPlatano:
            case TipoPowerup.bazokaPocionmaxi:
            case TipoPowerup.bazokaPocionmini:
            case TipoPowerup.bazokaBrirero:
            case TipoPowerup.bazokaHielo:
            case TipoPowerup.bazokaEscudo:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Only the tocho value itself matches.
    /// </summary>
    public static bool PowerupDelTipoTocho(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.tocho:
                return true;
            default:
                return false;
        }
    }

    public static bool PowerupDelTipoHielo(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.hielo:
            case TipoPowerup.hieloPocionmaxi:
            case TipoPowerup.hieloBrirero:
            case TipoPowerup.hieloEscudo:
                return true;
            default:
                return false;
        }
    }



    /// <summary>
    /// True for the whole escudo family and for the two plain potions. A fusion counts only through
    /// its leading type, so escudoPocionmaxi is consumable but bazokaPocionmini is not.
    /// </summary>
    public static bool EsConsumible(TipoPowerup tipo)
    {
        return PowerupDelTipoEscudo(tipo) || PowerupDelTipoPocionMini(tipo) || PowerupDelTipoPocionMaxi(tipo);
    }
    /// <summary>
    /// Maps any type to the base of its family, using the same grouping as the PowerupDelTipo
    /// checks. For example, martilloHielo gives martillo and tocho gives tocho. Only ninguno and
    /// random fall through to the default, which returns ninguno.
    /// </summary>
    public static TipoPowerup TipoBasePowerup(TipoPowerup tipo)
    {
        switch (tipo)
        {
            case TipoPowerup.gallina:
            case TipoPowerup.gallinaBazoka:
            case TipoPowerup.gallinaMartillo:
            case TipoPowerup.gallinaPlatano:
            case TipoPowerup.gallinaPocionmaxi:
            case TipoPowerup.gallinaPocionmini:
            case TipoPowerup.gallinaBrirero:
            case TipoPowerup.gallinaHielo:
            case TipoPowerup.gallinaEscudo:
                return TipoPowerup.gallina;
            case TipoPowerup.brirero:
            case TipoPowerup.brireropocionmaxi:
            case TipoPowerup.brireroEscudo:
                return TipoPowerup.brirero;
            case TipoPowerup.escudo:
            case TipoPowerup.escudoPocionmaxi:
            case TipoPowerup.escudoPocionmini:
            case TipoPowerup.escudoHieloPocionmini:
            case TipoPowerup.escudoPlatanoPocionmini:
            case TipoPowerup.escudoPocionMaxiPocionMini:
            case TipoPowerup.escudoBrireroPocionmini:
            case TipoPowerup.escudoMartilloPocionmini:
                return TipoPowerup.escudo;
            case TipoPowerup.platano:
            case TipoPowerup.platanoPocionmaxi:
            case TipoPowerup.platanoBrirero:
            case TipoPowerup.platanoEscudo:
            case TipoPowerup.platanoMartillo:
            case TipoPowerup.platanoHielo:
                return TipoPowerup.platano;
            case TipoPowerup.pocionmini:
                return TipoPowerup.pocionmini;
            case TipoPowerup.pocionmaxi:
                return TipoPowerup.pocionmaxi;
            case TipoPowerup.martillo:
            case TipoPowerup.martilloBazoka:
            case TipoPowerup.martilloPocionmaxi:
            case TipoPowerup.martilloBrirero:
            case TipoPowerup.martilloHielo:
            case TipoPowerup.martilloEscudo:
                return TipoPowerup.martillo;
            case TipoPowerup.bazoka:
            case TipoPowerup.bazokaPlatano:
            case TipoPowerup.bazokaPocionmaxi:
            case TipoPowerup.bazokaPocionmini:
            case TipoPowerup.bazokaBrirero:
            case TipoPowerup.bazokaHielo:
            case TipoPowerup.bazokaEscudo:
                return TipoPowerup.bazoka;
            case TipoPowerup.tocho:
                return TipoPowerup.tocho;
            case TipoPowerup.hielo:
            case TipoPowerup.hieloPocionmaxi:
            case TipoPowerup.hieloBrirero:
            case TipoPowerup.hieloEscudo:
                return TipoPowerup.hielo;
            default:
                return TipoPowerup.ninguno;
        }
    }

    /// <summary>
    /// Checks only for equality, so it agrees with SaberLaFusionQueDa for base types. For other
    /// pairs it can differ: gallina with ninguno gives false here, but the table returns tocho.
    /// </summary>
    public static bool FusionDaTocho(TipoPowerup tipo1, TipoPowerup tipo2)
    {
        return tipo1 == tipo2;
    }
    /// <summary>
    /// Config.numeroActualDeCarrera is 1-based, hence the -1 when indexing the per-race list.
    /// </summary>
    public TipoPowerup tipoPowerup //con este setter cogeremos de la lista de powerups habilitados los que nos toca y si no, en caso de estar vacia, cogemos el que nos dicen desde el inspector
    {
        get { return m_tipoPowerUp; }
        set
        {
            // A missing list for this race is filled with the nine base types, so it has length 9
            // and the check below then keeps the value passed in.
            if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] == null)
            {
                Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new TipoPowerup[9];
                for (int i = 0; i < Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length; i++)
                {
                    Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][i] = (TipoPowerup)i;
                }
            }
            // With a list of 1 to 8 entries, the incoming value is ignored and a random entry is
            // taken instead; Random.Range with integers excludes its upper bound. For example, a
            // list {platano, hielo} always yields one of those two. An empty list, or one with 9
            // or more entries, keeps the value passed in.
            if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length > 0 && Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length < 9)
            {
                m_tipoPowerUp = Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][Random.Range(0, Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length)];
            }
            else
            {
                m_tipoPowerUp = value;
            }
        }
    }



    Vector3 pos1;
    Vector3 pos2;

    /// <summary>
    /// Tilt limits in degrees, picked at random in Start. The 1-to-2 limits apply to the positive
    /// side of Euler angles; the 358-to-359 limits apply to the side just below 360, which is a
    /// small negative tilt.
    /// </summary>
    public float rot1x;
    public float rot2x;
    public float rot1z;
    public float rot2z;
    /// <summary>
    /// Scale of the moving node read in Start; LerpGlobo grows the box back up to it after a
    /// respawn.
    /// </summary>
    Vector3 escalaNormal;
    public bool NoCambiarPowerup;






    public int aRot1x = 1; // la 1, 2, 4 y 5 son negativas o positivas, mientra que la 0 y la 3 son ambas al mismo tiempo.
    public int aRot1z = 1;
    public ParticleSystem particulasExplosion;
    public GameObject modeloHelice;
    /// <summary>
    /// Transforms the box flies toward while irAlJugador is set. Only the first entry is used, and
    /// Respawn clears the list.
    /// </summary>
    public List<Transform> jugadoresCercanos;
    /// <summary>
    /// Position of the anchor above the moving node, read before Start adjusts the height.
    /// </summary>
    Vector3 posicionInicialTotal;
    /// <summary>
    /// World position of the moving node after Start's height adjustment. It is the centre of the
    /// vertical bob, and Respawn returns the box here in the default mode.
    /// </summary>
    [HideInInspector] public Vector3 posicionInicialGlobo;
    public float desplazamientoY = 0.8f;
    [HideInInspector] public CochePhoton cocheTarget;

    public float speed = 1f;
    float speedRotx = 0.2f;
    float speedRotz = 0.2f;
    /// <summary>
    /// Local height to return to in noMoverEnY mode. Update refreshes it while the box is not
    /// respawning.
    /// </summary>
    float ultimaYGuay = 8;

    [SerializeField] TipoPowerup m_tipoPowerUp;

    public AudioSource soniditoSrc;

    public Collider miCollider;
    public Collider boxCollider;

    public SyncEstadoOnlinePowerup syncEstadoOnline;
    public PonerFusionCorrectaEnCajaPwrup ponerFusionCorrecta;

    [HideInInspector] public bool irAlJugador;

    /// <summary>
    /// Wait built once here and reused on every respawn, so CorutinaRespawn does not create a new
    /// wait object each time.
    /// </summary>
    WaitForSeconds esperaRespawn = WaitsForCorutines.dameEspera(1.5f);
    bool subirHelice;
    Vector3 posHeliceInicial;

    [HideInInspector] public Vector3 posicionInicialGloboInclinado;

    [SerializeField] bool conMovimiento;

    bool respawneando;
    Coroutine respawneandoCoroutine;

    /// <summary>
    /// The grandparent transform. This is the node that Update moves and tilts, IrHaciaManoYApagar
    /// flies into the hand, and LerpGlobo scales.
    /// </summary>
    Transform elPadreDeMiPadre;
    float timeCounter;

    [HideInInspector]
    public bool noMoverEnY;

    /// <summary>
    /// Time the collider has been enabled while Update reached the grab check. A grab needs more
    /// than 0.5 of it, and the value resets to 0 while the collider is off and after each grab.
    /// </summary>
    float tiempoEsperaParaResetearmeBien;
    float kDistancia;

    bool pausarMov;

    /// <summary>
    /// The car of the last hand flight, kept so OnDisable can clear its yendoPowerup flag.
    /// </summary>
    CochePhoton ultimoCoche;
    /// <summary>
    /// Handle of the running IrHaciaManoYApagar. A non-null value blocks new calls to IrAMano, and
    /// the coroutine sets it back to null when it ends.
    /// </summary>
    public Coroutine IrAlJugador;
    [HideInInspector] public bool yendoAMano;
    WaitForEndOfFrame esperarFrame;


    /// <summary>
    /// Chooses one of three reset positions. conMovimiento puts the box at local height 8.
    /// Otherwise the default mode returns it to posicionInicialGlobo, and noMoverEnY returns it to
    /// the last recorded local height with no tilt.
    /// </summary>
    public void Respawn()
    {
        if (conMovimiento)
        {
            transform.parent.parent.localPosition = new Vector3(0, 8, 0);
        }
        else if (!noMoverEnY)
        {
            transform.parent.parent.position = posicionInicialGlobo;
        }
        else
        {
            transform.parent.parent.localPosition = new Vector3(0, ultimaYGuay, 0);
            transform.parent.parent.localEulerAngles = Vector3.zero;
        }

        // Hides the box and turns off its colliders. No grab or touch can happen until LerpGlobo
        // turns the colliders back on, and the helix starts rising in Update.
        jugadoresCercanos.Clear();
        particulasExplosion.Play();
        subirHelice = true;
        miCollider.enabled = false;
        boxCollider.enabled = false;
        irAlJugador = false;
        // Releases the car this box was heading to and clears its display. The other boxes are
        // told to refresh their fusion preview only when that car is the local player.
        if (cocheTarget)
        {
            ponerFusionCorrecta.ApagarPowerups();
            cocheTarget.powerupVaHaciaEl = false;
            if (cocheTarget.soyJugador)
                AvisarAlRestoDePowerupsSobreCambio();
        }
        timeCounter = 0f;

        transform.parent.parent.localEulerAngles = Vector3.zero;
        // The handle is kept and set back to null in LerpGlobo once the respawn finishes.
        respawneandoCoroutine = StartCoroutine(CorutinaRespawn());
    }

    IEnumerator CorutinaRespawn()
    {
        // While this wait runs, Update keeps moving the helix upward at 50 units per second. The
        // helix is then put back at its starting local position.
        yield return esperaRespawn;
        subirHelice = false;
        modeloHelice.transform.localPosition = posHeliceInicial;
        StartCoroutine(LerpGlobo());
    }

    /// <summary>
    /// t grows by twice the frame time, so the box grows from 1/50 of its normal scale to full size
    /// in about 0.5 seconds. Colliders come back only at the end, and clearing respawneando lets
    /// Update record ultimaYGuay again.
    /// </summary>
    IEnumerator LerpGlobo()
    {
        float t = 0;
        Vector3 escalaInicial = Vector3.one / 50;
        ponerFusionCorrecta.MirarQuePowerupMostrar(null);
        while (t < 1)
        {
            t += Time.deltaTime * 2;
            if (t > 2)
            {
                t = 1;
            }
            transform.parent.parent.localScale = Vector3.Lerp(escalaInicial, escalaNormal, t);
            yield return null;
        }
        miCollider.enabled = true;
        boxCollider.enabled = true;
        respawneandoCoroutine = null;
        respawneando = false;
    }

    private void Start()
    {
        // Expected hierarchy: this object, its parent, the moving node (grandparent), and an
        // anchor above it whose position is the resting point.
        elPadreDeMiPadre = transform.parent.parent;
        escalaNormal = elPadreDeMiPadre.localScale;


        jugadoresCercanos = new List<Transform>();
        posicionInicialTotal = elPadreDeMiPadre.parent.position;
        posHeliceInicial = modeloHelice.transform.localPosition;

        // Picks a random type from this race's list, or from the nine base types if the list is
        // empty. The assignment goes through the setter, which may pick again from the list.
        if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length > 0)
        {
            tipoPowerup = Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][Random.Range(0, Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length)];
        }
        else
        {
            tipoPowerup = (TipoPowerup)Random.Range(0, 9);
        }

        RaycastHit hit;
        // Casts straight down onto the "suelo" layer and moves the anchor so the box ends up 3
        // units above the ground. For example, a hit 5 units below gives 3 - 5 = -2, so the anchor
        // drops by 2.
        if (Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("suelo")))
        {
            float distanciaSuelo = 3 - hit.distance;

            Vector3 posicionPadrePadre = elPadreDeMiPadre.parent.position;
            posicionPadrePadre.y = posicionPadrePadre.y + distanciaSuelo;
            elPadreDeMiPadre.parent.position = posicionPadrePadre;
        }

        // Read after the height adjustment, so the bob in Update is centred on the corrected
        // height.
        posicionInicialGlobo = elPadreDeMiPadre.position;

        pos1 = elPadreDeMiPadre.position;
        pos2 = elPadreDeMiPadre.position;
        pos1.y = pos1.y + desplazamientoY;
        pos2.y = pos2.y - desplazamientoY;

        // Random sway speeds and tilt limits, so boxes next to each other do not move in step. The
        // roll below can then flip the sign of some limits; the existing comment on aRot1x
        // describes the six cases.
        speedRotx = Random.Range(0.02f, 0.12f);
        speedRotz = Random.Range(0.02f, 0.12f);
        rot1x = Random.Range(1f, 2f);
        rot2x = Random.Range(358f, 359f);
        rot1z = Random.Range(1f, 2f);
        rot2z = Random.Range(358f, 359f);
        int i = Random.Range(0, 6);

        switch (i)
        {
            case 1:
                rot1x = rot1x * -1;
                rot1z = rot1z * -1;
                break;
            case 2:
                rot1x = rot1x * -1;
                rot2x = rot2x * -1;
                break;
            case 3:
                rot1x = rot1x * -1;
                rot2x = rot2x * -1;
                rot1z = rot1z * -1;
                rot2z = rot2z * -1;
                break;
            case 4:
                rot1z = rot1z * -1;
                rot2z = rot2z * -1;
                break;
            case 5:
                rot2x = rot2x * -1;
                rot2z = rot2z * -1;
                break;
        }

        // Found by child name under the moving node. The call throws if that child or its
        // component is missing.
        ponerFusionCorrecta = elPadreDeMiPadre.Find("powerupsDeCajaPowerup").GetComponent<PonerFusionCorrectaEnCajaPwrup>();
    }

    // Update is called once per frame
    void Update()
    {
        // Stops all motion and grab checks while the game is paused or the app has lost focus.
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause || pausarMov)
        {
            return;
        }
        timeCounter += Time.deltaTime;
        // Fly mode: the box chases the first nearby transform while staying 1.5 units below its
        // resting height. Lerping by deltaTime times 20 each frame closes most of the gap within a
        // few frames.
        if (irAlJugador && !yendoAMano)
        {
            if (jugadoresCercanos.Count == 0)
                return;

            Transform koche = jugadoresCercanos[0];

            Vector3 posKoche = koche.position;
            posKoche.y = posicionInicialGlobo.y-1.5f; 

            elPadreDeMiPadre.position = Vector3.Lerp(elPadreDeMiPadre.position, posKoche, Time.deltaTime * 20f);
        }
        else if (!yendoAMano)
        {

            // Despite its name, this holds a sine. It drives the vertical bob of 0.35 units around
            // posicionInicialGlobo.y, with a period of about 9 seconds (2π divided by 0.7).
            float cos = Mathf.Sin(timeCounter * 0.7f);


            // Euler angles read back in the range 0 to 360. Past the positive limit (above rot1x
            // but under 180) the tilt direction turns negative; past the negative limit (above 180
            // but under rot2x) it turns positive again. This keeps the sway within a few degrees
            // of level.
            if (elPadreDeMiPadre.eulerAngles.x > rot1x && elPadreDeMiPadre.eulerAngles.x < 180)
            {
                aRot1x = -1;
            }
            else if (elPadreDeMiPadre.eulerAngles.x < rot2x && elPadreDeMiPadre.eulerAngles.x > 180)
            {
                aRot1x = 1;
            }
            float addX = Mathf.Cos(timeCounter * rot1x * aRot1x) * speedRotx;
            elPadreDeMiPadre.eulerAngles = elPadreDeMiPadre.eulerAngles + new Vector3(addX, 0, 0);


            if (elPadreDeMiPadre.eulerAngles.z > rot1z && elPadreDeMiPadre.eulerAngles.z < 180)
            {
                aRot1z = -1;
            }
            else if (elPadreDeMiPadre.eulerAngles.z < rot2z && elPadreDeMiPadre.eulerAngles.z > 180)
            {
                aRot1z = 1;
            }
            float addZ = Mathf.Sin(timeCounter * rot1z * aRot1z) * speedRotz;
            elPadreDeMiPadre.eulerAngles = elPadreDeMiPadre.eulerAngles + new Vector3(0, 0, addZ);
            // In noMoverEnY mode the height is not driven here. Instead the current local height
            // is remembered for Respawn, but not during a grab or respawn, so a shrinking or
            // flying box is not recorded.
            if (!noMoverEnY)
                elPadreDeMiPadre.position = new Vector3(elPadreDeMiPadre.position.x, posicionInicialGlobo.y + cos * 0.35f, elPadreDeMiPadre.position.z);
            else if (!respawneando)
            {
                ultimaYGuay = transform.parent.parent.localPosition.y;
            }
        }

        // Set during the respawn wait, so the helix rises about 75 units (50 per second for 1.5
        // seconds).
        if (subirHelice)
        {
            modeloHelice.transform.position += modeloHelice.transform.up * Time.deltaTime * 50;
        }

        // The grab check below is skipped when tracker hands are attached to the wheel.
        if (InputManager.instance && InputManager.instance.dispositivo.tipoDeSensor == InputManager.TipoSensores.tracker && GameManager.instance.movimientoManos.atachadoAVolante)
        {
            return;
        }

        // No grab while the player's car holds a level-2 power-up or launched one less than a
        // second ago, when control is by head only, while a box is already flying to the hand, or
        // once the race has ended.
        if (GameManager.instance.configKartJugador && (GameManager.instance.configKartJugador.miColisionesCoche.m_cochePhoton.tienePowerUpNivel2 || GameManager.instance.configKartJugador.miColisionesCoche.m_cochePhoton.tiempoUltimoLanzamiento + 1 > Time.time) || Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza || yendoAMano || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.FinDeCarrera)
        {
            return;
        }

        // Grab radius is kDistancia / 1.5: about 2.67 units normally, and about 5.33 on the
        // "23_FirstDrive" circuit, where kDistancia is doubled.
        kDistancia = 4f;
        if(GameManager.instance.escenaCircuito == "23_FirstDrive")
        {
            kDistancia = kDistancia*2;
        }

        tiempoEsperaParaResetearmeBien += Time.deltaTime;
        if (miCollider.enabled && tiempoEsperaParaResetearmeBien > 0.5f)
        {
            MovimientoManos.ManoQueAgarraPowerup mano = MovimientoManos.ManoQueAgarraPowerup.ninguna;
            // Every visible and remote hand reference must exist before any distance is measured.
            if (GameManager.instance.tManoDchaVisible && GameManager.instance.tManoIzdaVisible && GameManager.instance.configKartJugador && GameManager.instance.configKartJugador.piloto
                && GameManager.instance.configKartJugador.piloto.tManoRemotaDcha && GameManager.instance.configKartJugador.piloto.tManoRemotaIzda)
            {
                Transform tManoEnCuestion;
                // Only one hand is checked: the left in left-handed mode, otherwise the right.
                // First-person camera uses the visible hand; any other camera uses the pilot's
                // remote hand.
                if (Config.modoZurdo)
                {
                    if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
                    {
                        tManoEnCuestion = GameManager.instance.tManoIzdaVisible;
                    }
                    else
                    {
                        tManoEnCuestion = GameManager.instance.configKartJugador.piloto.tManoRemotaIzda;
                    }
                }
                else
                {
                    if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
                    {
                        tManoEnCuestion = GameManager.instance.tManoDchaVisible;
                    }
                    else
                    {
                        tManoEnCuestion = GameManager.instance.configKartJugador.piloto.tManoRemotaDcha;
                    }
                }
                // Bone that the box flies to. It stays null unless the hand is in range, and in
                // that case mano also stays ninguna, so no flight starts.
                Transform tHuesoManoParaMoverMano = null;


                if (Vector3.Distance(transform.position, tManoEnCuestion.position) <= kDistancia / 1.5f)
                {
                    if (Config.modoZurdo)
                    {
                        mano = MovimientoManos.ManoQueAgarraPowerup.izda;
                        tHuesoManoParaMoverMano = GameManager.instance.configKartJugador.piloto.tHuesoManoIzda;
                    }
                    else
                    {
                        mano = MovimientoManos.ManoQueAgarraPowerup.derecha;
                        tHuesoManoParaMoverMano = GameManager.instance.configKartJugador.piloto.tHuesoManoDcha;
                    }
                }

                if (mano != MovimientoManos.ManoQueAgarraPowerup.ninguna)
                {
                    // When the hand already holds something, the grab is allowed only if this race
                    // allows fusions, the car has no level-2 power-up, and the fusion of the held
                    // type with this box's type is unlocked. Otherwise Update returns and the box
                    // stays put.
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano != TipoPowerup.ninguno)
                    {
                        if (!Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] || GameManager.instance.miCochePhoton.tienePowerUpNivel2 || !Progreso.PlayerProgreso.instance.TengoDesbloqueadaLaFusionDeEStePowerup(SaberLaFusionQueDa(GameManager.instance.movimientoManos.PowerupActualEnMano, tipoPowerup)))
                        {
                            return;
                        }
                    }
                    if (!GameManager.instance.movimientoManos.jugadorHaVistoElPowerupPorLoQueLoForzamos)
                    {
                        // Replaces the box's type before granting it. This goes through the
                        // setter, so a race list of 1 to 8 entries can still override the result.
                        tipoPowerup = GameManager.instance.movimientoManos.PowerupInteligenteSegunPartida();
                    }

                    cocheTarget = GameManager.instance.miCochePhoton;
                    tiempoEsperaParaResetearmeBien = 0;
                    // Starts the flight locally and then sends the grab by RPC with the hand and
                    // the player's view ID, so other clients can show it.
                    IrAMano(GameManager.instance.configKartJugador.miColisionesCoche.m_cochePhoton, mano, tHuesoManoParaMoverMano, true);
                    syncEstadoOnline.AvisarDeRespawnPorRPC(mano, GameManager.instance.miCochePhoton.photonView.viewID);
                }
            }
        }
        else if (!miCollider.enabled)
            tiempoEsperaParaResetearmeBien = 0;
    }

    /// <summary>
    /// Freezes the sway and grab checks while the application is unfocused.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        pausarMov = !hasFocus;
    }

    /// <summary>
    /// Unity stops a behaviour's coroutines when it is disabled, so IrHaciaManoYApagar would never
    /// reach the end that clears the car's flag. It is cleared here so that car can still grab
    /// other boxes.
    /// </summary>
    void OnDisable()
    {
        if(IrAlJugador != null)
        {
            if (ultimoCoche && ultimoCoche.yendoPowerup)
            {
                ultimoCoche.yendoPowerup = false;
            }
        }
    }

    /// <summary>
    /// Refuses to start if this box is already flying, the car is already heading to a box, or the
    /// car has finished. StartCoroutine needs an active object; if the object is inactive,
    /// yendoAMano is set back so Update resumes its normal motion.
    /// </summary>
    public void IrAMano(CochePhoton coche, MovimientoManos.ManoQueAgarraPowerup tempMano, Transform mano, bool cogerPowerup = false, bool porRPC = false)
    {
        if (IrAlJugador!=null || coche.yendoPowerup || coche.finCarrera)
        {
            return;
        }
        yendoAMano = true;
        irAlJugador = false;
        ultimoCoche = coche;
        if (IrAlJugador == null && gameObject.activeInHierarchy)
        {
            IrAlJugador = StartCoroutine(IrHaciaManoYApagar(coche, tempMano, mano, cogerPowerup, porRPC));
        }
        else
        {
            yendoAMano = false;
        }
    }

    /// <summary>
    /// Setting respawneando stops Update from recording ultimaYGuay. The car's yendoPowerup flag
    /// blocks grabs of other boxes until the end of this coroutine.
    /// </summary>
    IEnumerator IrHaciaManoYApagar(CochePhoton coche, MovimientoManos.ManoQueAgarraPowerup tempMano, Transform mano, bool cogerPowerup, bool porRPC = false)
    {
        respawneando = true;
        coche.yendoPowerup = true;
        Vector3 inicial = elPadreDeMiPadre.position;
        Vector3 escalaFinal = Vector3.one / 10;
        Vector3 escalaInicial = elPadreDeMiPadre.localScale;
        // Offset along the node's up direction, taken once at the start so the box's pivot lands
        // slightly off the hand bone.
        Vector3 correccionPivote = elPadreDeMiPadre.up;
        float cont = 0;
        // cont grows by 8.5 times the frame time, so the flight and the shrink to 1/10 scale take
        // about 0.12 seconds. The loop exits early if the car's flag or yendoAMano is cleared
        // elsewhere.
        while (cont < 1 && coche.yendoPowerup && yendoAMano)
        {
            elPadreDeMiPadre.position = Vector3.Lerp(inicial,  mano.transform.position+ correccionPivote, cont);
            elPadreDeMiPadre.localScale = Vector3.Lerp(escalaInicial, escalaFinal, cont);
            cont += Time.deltaTime * 8.5f;
            yield return null;
        }

        // Plays the pickup sound from a shared pool, cycling the index through 0 to 4. The index
        // wraps to 0 on reaching 5.
        if (GameManager.instance.sonidosCajas != null)
        {
            GameManager.instance.sonidosCajas[GameManager.instance.sonidoCajaActual].transform.position = transform.position;
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(GameManager.instance.sonidosCajas[GameManager.instance.sonidoCajaActual], "powerupRecogido", 1, 0, false, coche.soyJugador);
            GameManager.instance.sonidoCajaActual = GameManager.instance.sonidoCajaActual + 1;
            if (GameManager.instance.sonidoCajaActual >= 5)
                GameManager.instance.sonidoCajaActual = 0;
        }

        if (!cocheTarget)
        {
            cocheTarget = coche;
        }
        // The power-up is granted only for the local player's own grab, with the flight not cut
        // short, no release in progress, and the car not in the amartillado state. The granted
        // value is written back through the setter.
        if (coche.yendoPowerup && yendoAMano && cogerPowerup && cocheTarget.soyJugador && !GameManager.instance.movimientoManos.soltandoPowerup && cocheTarget.estadoCocheActual != ColisionesCoche.EstadoVehiculo.amartillado)
        {
            tipoPowerup = GameManager.instance.movimientoManos.JugadorCogePowerupEnManoDirectamente(tipoPowerup, tempMano);
            cocheTarget = GameManager.instance.miCochePhoton;
        }
        yendoAMano = false;
        // One frame passes before Respawn. The scale is restored after Respawn, and the box stays
        // hidden until LerpGlobo shrinks it to 1/50 and grows it back.
        yield return null;
        Respawn();
        elPadreDeMiPadre.localScale = escalaInicial;
        // The car's flag and the coroutine handle are cleared 0.5 seconds after the respawn
        // starts. Only after that can this box or another one be grabbed by the same car.
        yield return new WaitForSeconds(0.5f);
        coche.yendoPowerup = false;
        IrAlJugador = null;
    }

    /// <summary>
    /// Every other box in the scene refreshes its fusion preview, because the hand's contents may
    /// have changed which fusion it would give. Each box passes itself to its own display.
    /// </summary>
    void AvisarAlRestoDePowerupsSobreCambio()
    {
        foreach(Powerup powerup in GameManager.instance.powerUps)
        {
            if (powerup != this)
                powerup.ponerFusionCorrecta.MirarQuePowerupMostrar(powerup);
        }
    }
}
