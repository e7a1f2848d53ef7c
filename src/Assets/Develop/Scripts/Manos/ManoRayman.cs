/*
 * Drives one VR hand: its animator flags, its state (free, steering or holding a powerup) and the
 * powerup objects it holds. Awake picks the starting state from handedness and control type. Start
 * fetches a powerups prefab, moves each named child directly under this hand, hides them all and
 * subscribes to camera changes. JugadorAgarraPowerup poses and shows the object for the grabbed
 * type, sets state pwup and writes shared references into GameManager.instance.movimientoManos.
 * EncenderApagarPowerupQueToca toggles that object afterwards, and JugadorPierdePowerup,
 * JugadorConsumePowerup and JugadorLanzaPowerup hide everything and return to libre. Update feeds
 * the trigger to the animator only while free, and JugadorCambiaCamara swaps the player and puppet
 * hammer or bazooka when the camera changes.
 */
using UnityEngine;

public class ManoRayman : MonoBehaviour
{
    /// <summary>
    /// Animator this hand writes: bools Agarrar, ApretarBoton, Martillo, Lata, Gallina, Nube,
    /// Platano, Pocion and Tocho, and the float Trigger.
    /// </summary>
    public Animator miAnimator;
    public Transform tHelperIK;
    /// <summary>
    /// Inspector values are replaced in Start by children found in the powerups prefab, which are
    /// then reparented directly under this hand; every grab overwrites their local pose from the
    /// GameManager offsets.
    /// </summary>
    public Transform tLata, tEscudo, tPocimaMini, tPocimaMaxi, tGallina, tPlatano, tBazoka;
    /// <summary>
    /// Filled in Start from tBazoka or its children; the bazooka grab sets its enLaMano, deJugador,
    /// deRecreativa and colisionesCoche flags.
    /// </summary>
    public Bazoka scriptBazoka;
    [HideInInspector]
    public gestorNubePowerup gestorNubePlatano;
    /// <summary>
    /// Also replaced in Start by prefab children named Tocho and Hielo.
    /// </summary>
    public Transform tTocho, tHielo;
    
    /// <summary>
    /// Cached in Start from the powerup objects; ResetMutaciones writes their base type back, so
    /// Start must have run before any lose call. The hammer has no cached entry because a new one
    /// is fetched on every grab.
    /// </summary>
    MutacionBazoka MBazoka; MutacionEscudo MEscudo; MutacionGallina MGallina; MutacionHielo MHielo; MutacionPlatano MPlatano; MutacionPocionMaxi MPMaxi; 
    MutacionPocionMini MPMini; MutacionBrirero MPBrirero;
    public Transform dedoIndice;
    /// <summary>
    /// Physical side of this hand. Combined with Config.modoZurdo it gives the main hand: right
    /// when not left-handed, left when left-handed.
    /// </summary>
    public bool soyManoDerecha;
    /// <summary>
    /// Marks the puppet hand: ManoConduce and ManoLibre leave its state alone, its hammer and
    /// bazooka are stored as the Marioneta references, and its objects are shown only in the
    /// arcade-style layouts.
    /// </summary>
    public bool soyManoRemota;

    /// <summary>
    /// Only pwup lets the lose, consume and launch methods hide the objects, and only libre lets
    /// Update drive the Trigger float.
    /// </summary>
    public enum EstadoMano { libre, conduce, pwup };
    public EstadoMano estadoMano;
    
    /// <summary>
    /// Set to the held object only in the remote hand branches (the hammer case leaves it alone)
    /// and cleared whenever one of the exit methods leaves the pwup state.
    /// </summary>
    Transform tObjetoPowerupActivo;

    /// <summary>
    /// Only the main hand gets a starting state: conduce under head-only control, otherwise libre.
    /// The other hand keeps its serialized value. Example: left-handed mode, left hand,
    /// soyManoDerecha false, so esMiMano becomes true.
    /// </summary>
    private void Awake()
    {
        bool esMiMano = soyManoDerecha;
        if (Config.modoZurdo)
            esMiMano = !soyManoDerecha;
                       
        // The else belongs to the inner tipoControl check, so a hand that is not the main hand is
        // left untouched.
        if(esMiMano)
            if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
                estadoMano = EstadoMano.conduce;
            else
                estadoMano = EstadoMano.libre;
    }
    /// <summary>
    /// Kinect arcade builds return before touching the animator. A remote hand only plays the grip
    /// animation. A local hand is set to conduce even if it was in pwup.
    /// </summary>
    public void ManoConduce()
    {
        if (GameManager.instance.versionRecreativaConKinect) return;

        if (!soyManoRemota) estadoMano = EstadoMano.conduce;
        miAnimator.SetBool("Agarrar", true);
    }
    /// <summary>
    /// Same guards as ManoConduce, but it releases the grip and sets a local hand to libre from
    /// whatever state it had.
    /// </summary>
    public void ManoLibre()
    {
        if (GameManager.instance.versionRecreativaConKinect) return;

        if (!soyManoRemota) estadoMano = EstadoMano.libre;
        miAnimator.SetBool("Agarrar", false);
    }
    /// <summary>
    /// Only the ApretarBoton flag changes; estadoMano is untouched and the Kinect arcade build
    /// skips it.
    /// </summary>
    public void ManoApretaBoton(bool apreta)
    {
        if (GameManager.instance.versionRecreativaConKinect) return;

        miAnimator.SetBool("ApretarBoton", apreta);
    }
    /// <summary>
    /// Only the hand whose physical side matches mano does anything, so callers can send the same
    /// call to both hands. alCambiarCamara marks a re-grab during a camera change, which keeps the
    /// running hammer timer coroutine.
    /// </summary>
    public void JugadorAgarraPowerup(Powerup.TipoPowerup tipoPwUp, MovimientoManos.ManoQueAgarraPowerup mano, bool alCambiarCamara = false)
    {
        // Decides whether a remote hand shows its object: true for the arcade or 3D camera, or
        // when the pilot is launched with buttons.
        bool recreativaClasica = (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa
                                  || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d
                                  || GameManager.instance.movimientoManos.pilotoLanzadoConBotones);

        // The match uses soyManoDerecha directly, without Config.modoZurdo, so derecha always
        // means the physical right hand.
        if ((mano == MovimientoManos.ManoQueAgarraPowerup.derecha && soyManoDerecha)
         || (mano == MovimientoManos.ManoQueAgarraPowerup.izda && !soyManoDerecha))
        {   
            // State is set first, and every grab flag is cleared, so only the flag of the new type
            // ends up on. For ninguno the hand stays in pwup with every flag off.
            estadoMano = EstadoMano.pwup;
            miAnimator.SetBool("Agarrar", false);
            ApagarAnimacionesAgarrePwups();
            // Same main-hand rule as Awake; here it drives the PS4 pose offset and the choice of
            // hammer offset.
            bool esMiMano = soyManoDerecha;
            if (Config.modoZurdo)
                esMiMano = !soyManoDerecha;
                       
            switch (tipoPwUp)
            {
                case Powerup.TipoPowerup.ninguno: break;
                // The hammer family uses a new object fetched from the asset bundles on each grab
                // instead of a prefab child of this hand.
                case Powerup.TipoPowerup.martillo:
                case Powerup.TipoPowerup.martilloBrirero:
                case Powerup.TipoPowerup.martilloPocionmaxi:
                case Powerup.TipoPowerup.martilloHielo:
                case Powerup.TipoPowerup.martilloEscudo:
                case Powerup.TipoPowerup.martilloBazoka:
                    
                    //Offset por colisiones del Open VR en la PSVR, sólo la mano de arriba
                    if (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4
                        && !soyManoRemota && esMiMano)
                    {
                        // Fixed local pose for the main local hand on PS4. JugadorConsumePowerup
                        // sets this transform back to zero.
                        transform.localEulerAngles = new Vector3(19.57f, -30.9f, 25.17f);
                        transform.localPosition = new Vector3(0.301f, 0.223f, 0.162f);
                    }
                    if (!GameManager.instance.versionRecreativaConKinect)
                    {
                        // The martilloBrirero combination uses the Platano animator flag; every
                        // other hammer type uses Martillo.
                        if (tipoPwUp == Powerup.TipoPowerup.martilloBrirero)
                        {
                            miAnimator.SetBool("Platano", true);
                        }
                        else
                        {
                            miAnimator.SetBool("Martillo", true);
                        }
                    }
                    if (Debugs.logs)
                        Debug.Log("*** Mano rayman agarra martillo!");

                    // Stops the shared hammer timer before a fresh grab and clears the reference
                    // so later code sees no timer running. A camera-change re-grab skips this so
                    // the timer keeps counting.
                    if (GameManager.instance.movimientoManos.corutinaTiempoMartillo != null && !alCambiarCamara)
                    {
                        StopCoroutine(GameManager.instance.movimientoManos.corutinaTiempoMartillo);
                        GameManager.instance.movimientoManos.corutinaTiempoMartillo = null;
                    }

                    // The hammer is first placed at the hand's world pose. The branches below then
                    // overwrite its local pose with an offset transform.
                    GameObject MarticoBueno = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "martillo");

                    MarticoBueno.transform.parent = transform;
                    MarticoBueno.transform.position = transform.position;
                    MarticoBueno.transform.rotation = transform.rotation;
                    MarticoBueno.GetComponentInChildren<ColliderAtaquePowerup>().tipo = tipoPwUp;

                    // Unlike the other types, the offset is picked by main hand rather than by
                    // mano: the main hand uses the Dcha offset (or the original one with button
                    // launch) and the other hand the Izda offset.
                    if (esMiMano)
                    {
                        if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                        {
                            //Cogemos los valores de la mano cuando es instanciada por primera vez
                            //y evitamos que se produzca el error en el que el martillo se vuelve muy raro al ser hijo de la mano
                            //que está cogiendo pasos raros de animaciones para seleccionar(el zoom del trigger ese).
                            MarticoBueno.transform.localPosition = GameManager.instance.tOffsetMartilloHijoManoOriginal
                                                                                                        .localPosition;
                            MarticoBueno.transform.localRotation = GameManager.instance.tOffsetMartilloHijoManoOriginal
                                                                                                        .localRotation;
                        }
                        else
                        {
                            MarticoBueno.transform.localPosition = GameManager.instance.tOffsetMartilloDcha.localPosition;
                            MarticoBueno.transform.localRotation = GameManager.instance.tOffsetMartilloDcha.localRotation;
                        }
                    }
                    else
                    {
                        MarticoBueno.transform.localPosition = GameManager.instance.tOffsetMartilloIzda.localPosition;
                        MarticoBueno.transform.localRotation = GameManager.instance.tOffsetMartilloIzda.localRotation;
                    }

                    // Fills in the launcher data the attack collider uses: the player's kart
                    // collisions, the kart's Photon view id and whether the hammer belongs to the
                    // puppet hand.
                    ColliderAtaquePowerup script = MarticoBueno.GetComponentInChildren<ColliderAtaquePowerup>();
                    script.tipo = tipoPwUp;
                    script.colisionesCocheDelLanzador = GameManager.instance.configKartJugador.miColisionesCoche;
                    script.idPhotonLanzador = GameManager.instance.configKartJugador.GetComponent<PhotonView>().viewID;
                    script.soyDeManoRemota = soyManoRemota;
                    script.soyDeJugador = true;
                    // Only one puppet hammer and one player hammer exist at a time; the previous
                    // one is destroyed before the new one is stored. Both start inactive and are
                    // shown later by EncenderApagarPowerupQueToca or JugadorCambiaCamara.
                    if(soyManoRemota)
                    {
                        if (GameManager.instance.movimientoManos.martilloMarioneta)
                            Destroy(GameManager.instance.movimientoManos.martilloMarioneta);
                        GameManager.instance.movimientoManos.martilloMarioneta = MarticoBueno;
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(false);
                    }
                    else
                    {
                        if (GameManager.instance.movimientoManos.martilloJugador)
                            Destroy(GameManager.instance.movimientoManos.martilloJugador);
                        GameManager.instance.movimientoManos.martilloJugador = MarticoBueno;
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                        // Only the local hand registers its object as the main hand's active
                        // powerup.
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = MarticoBueno.transform;
                    }
                    
                    // Mutation data on the hammer root is given the combined type and marked as
                    // the player's.
                    MutacionMartillo MPwUpMarticoPlayer = MarticoBueno.GetComponent<MutacionMartillo>();
                    MPwUpMarticoPlayer.tipo = tipoPwUp;
                    MPwUpMarticoPlayer.esJugador = true;

                    break;
                // The banana family reuses the prefab child tPlatano and only re-poses and shows
                // it.
                case Powerup.TipoPowerup.platano:
                case Powerup.TipoPowerup.platanoBrirero:
                case Powerup.TipoPowerup.platanoPocionmaxi:
                case Powerup.TipoPowerup.platanoEscudo:
                case Powerup.TipoPowerup.platanoMartillo:
                case Powerup.TipoPowerup.platanoHielo:

                    // Without braces the else belongs to the inner type check, so the Kinect build
                    // skips both flags. Example: platanoHielo sets Nube, platanoBrirero sets
                    // Platano.
                    if (!GameManager.instance.versionRecreativaConKinect)
                        if (tipoPwUp == Powerup.TipoPowerup.platanoEscudo
                            || tipoPwUp == Powerup.TipoPowerup.platanoMartillo
                            || tipoPwUp == Powerup.TipoPowerup.platanoHielo)
                        {
                            miAnimator.SetBool("Nube", true);
                        }
                        else
                        {
                            miAnimator.SetBool("Platano", true);
                        }

                    // The car reference is written to three cloud managers: the one on the nube
                    // object, the cached gestorNubePlatano and the MutacionPlatano.gestorNube
                    // field.
                    MutacionPlatano MPwUpPlatano = tPlatano.GetComponent<MutacionPlatano>();
                    MPwUpPlatano.tipo = tipoPwUp;

                    MPwUpPlatano.nube.GetComponent<gestorNubePowerup>().cochePhoton = GameManager.instance.miCochePhoton;

                    gestorNubePlatano.cochePhoton = GameManager.instance.miCochePhoton;                    

                    MPwUpPlatano.gestorNube.cochePhoton = GameManager.instance.miCochePhoton;

                    // Logs an error when GameManager.instance.miCochePhoton was null, because the
                    // line above copies it.
                    if (!gestorNubePlatano.cochePhoton)
                        Debug.LogError("1");

                    // Pose is picked by the grabbing side (mano), not by main hand, so a
                    // left-handed player grabbing with the right hand still uses the Dcha offset.
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tPlatano.localRotation = GameManager.instance.tOffsetPlatanoDcha.localRotation;
                        tPlatano.localPosition = GameManager.instance.tOffsetPlatanoDcha.localPosition;
                        tPlatano.localScale = GameManager.instance.tOffsetPlatanoDcha.localScale;
                    }
                    else
                    {
                        tPlatano.localRotation = GameManager.instance.tOffsetPlatanoIzda.localRotation;
                        tPlatano.localPosition = GameManager.instance.tOffsetPlatanoIzda.localPosition;
                        tPlatano.localScale = GameManager.instance.tOffsetPlatanoIzda.localScale;
                    }

                    // Visibility rule shared by most types: a remote hand shows the object only
                    // when recreativaClasica is true, and a local hand only in the first-person or
                    // arcade camera. Example: camara3d leaves the local banana hidden and shows
                    // the remote one.
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tPlatano;
                        if (recreativaClasica)
                            tPlatano.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tPlatano;
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                            || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                            tPlatano.gameObject.SetActive(true);
                    }

                    break;
                // The chicken family also adjusts pose for left-handed mode and starts the chicken
                // model's own Coger animation.
                case Powerup.TipoPowerup.gallina:
                case Powerup.TipoPowerup.gallinaBrirero:
                case Powerup.TipoPowerup.gallinaPlatano:
                case Powerup.TipoPowerup.gallinaPocionmini:
                case Powerup.TipoPowerup.gallinaPocionmaxi:
                case Powerup.TipoPowerup.gallinaMartillo:
                case Powerup.TipoPowerup.gallinaBazoka:
                case Powerup.TipoPowerup.gallinaHielo:
                case Powerup.TipoPowerup.gallinaEscudo:
                    if (!GameManager.instance.versionRecreativaConKinect)
                    {
                        miAnimator.SetBool("Gallina", true);
                    }
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        // In left-handed mode a right-hand grab uses the Izda offset, so both
                        // sides use Izda there; only a right-handed right-hand grab uses Dcha.
                        if (Config.modoZurdo)
                        {
                            tGallina.localRotation = GameManager.instance.tOffsetGallinaIzda.localRotation;
                            tGallina.localPosition = GameManager.instance.tOffsetGallinaIzda.localPosition;
                            tGallina.localScale = GameManager.instance.tOffsetGallinaIzda.localScale;
                        }
                        else
                        {
                            tGallina.localRotation = GameManager.instance.tOffsetGallinaDcha.localRotation;
                            tGallina.localPosition = GameManager.instance.tOffsetGallinaDcha.localPosition;
                            tGallina.localScale = GameManager.instance.tOffsetGallinaDcha.localScale;
                        }
                    }
                    else
                    {
                        tGallina.localRotation = GameManager.instance.tOffsetGallinaIzda.localRotation;
                        tGallina.localPosition = GameManager.instance.tOffsetGallinaIzda.localPosition;
                        tGallina.localScale = GameManager.instance.tOffsetGallinaIzda.localScale;
                    }

                    // A remote chicken starts its Coger animation only when shown, while a local
                    // one starts it even if it stays hidden. Both need a child named model with an
                    // Animator.
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tGallina;
                        if (recreativaClasica)
                        {
                            tGallina.gameObject.SetActive(true);
                            tGallina.transform.Find("model").GetComponent<Animator>().SetBool("Coger", true);
                        }
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tGallina;
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona ||
                            GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                        {
                            tGallina.gameObject.SetActive(true);
                        }
                        tGallina.transform.Find("model").GetComponent<Animator>().SetBool("Coger", true);
                    }
                    // The combined type is set after visibility, so it is written even when the
                    // chicken stays hidden.
                    MutacionGallina MPwUpGallina = tGallina.GetComponent<MutacionGallina>();
                    MPwUpGallina.tipo = tipoPwUp;
                    break;
                // The can family sets its Lata flag even in the Kinect build, since it has no
                // Kinect check.
                case Powerup.TipoPowerup.brirero:
                case Powerup.TipoPowerup.brireropocionmaxi:
                case Powerup.TipoPowerup.brireroEscudo:
                    miAnimator.SetBool("Lata", true);
                    MutacionBrirero MPwUpBrirero = tLata.GetComponent<MutacionBrirero>();
                    MPwUpBrirero.tipo = tipoPwUp;
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tLata.localRotation = GameManager.instance.tOffsetLataDcha.localRotation;
                        tLata.localPosition = GameManager.instance.tOffsetLataDcha.localPosition;
                        tLata.localScale = GameManager.instance.tOffsetLataDcha.localScale;
                    }
                    else
                    {
                        tLata.localRotation = GameManager.instance.tOffsetLataIzda.localRotation;
                        tLata.localPosition = GameManager.instance.tOffsetLataIzda.localPosition;
                        tLata.localScale = GameManager.instance.tOffsetLataIzda.localScale;
                    }
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tLata;
                        if (recreativaClasica)
                            tLata.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tLata;
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                            || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                            tLata.gameObject.SetActive(true);
                    }
                    break;
                // The shield family shares the Lata animator flag with the can and also sets it
                // without a Kinect check.
                case Powerup.TipoPowerup.escudo:
                case Powerup.TipoPowerup.escudoPocionmaxi:
                case Powerup.TipoPowerup.escudoPocionmini:
                case Powerup.TipoPowerup.escudoPlatanoPocionmini:
                case Powerup.TipoPowerup.escudoHieloPocionmini:
                case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
                case Powerup.TipoPowerup.escudoMartilloPocionmini:
                case Powerup.TipoPowerup.escudoBrireroPocionmini:
                    miAnimator.SetBool("Lata", true);
                    MutacionEscudo MPwUpEscudo = tEscudo.GetComponent<MutacionEscudo>();
                    MPwUpEscudo.tipo = tipoPwUp;
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tEscudo.localRotation = GameManager.instance.tOffsetEscudoDcha.localRotation;
                        tEscudo.localPosition = GameManager.instance.tOffsetEscudoDcha.localPosition;
                        tEscudo.localScale = GameManager.instance.tOffsetEscudoDcha.localScale;
                    }
                    else
                    {
                        tEscudo.localRotation = GameManager.instance.tOffsetEscudoIzda.localRotation;
                        tEscudo.localPosition = GameManager.instance.tOffsetEscudoIzda.localPosition;
                        tEscudo.localScale = GameManager.instance.tOffsetEscudoIzda.localScale;
                    }

                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tEscudo;
                        if (recreativaClasica)
                            tEscudo.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tEscudo;
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                            || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                            tEscudo.gameObject.SetActive(true);
                    }
                    break;
                // The big potion also uses the Lata flag and takes only its single base type.
                case Powerup.TipoPowerup.pocionmaxi:
                    if (!GameManager.instance.versionRecreativaConKinect)
                    {
                        miAnimator.SetBool("Lata", true);
                    }
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tPocimaMaxi.localRotation = GameManager.instance.tOffsetPocimaMaxiDcha.localRotation;
                        tPocimaMaxi.localPosition = GameManager.instance.tOffsetPocimaMaxiDcha.localPosition;
                        tPocimaMaxi.localScale = GameManager.instance.tOffsetPocimaMaxiDcha.localScale;
                    }
                    else
                    {
                        tPocimaMaxi.localRotation = GameManager.instance.tOffsetPocimaMaxiIzda.localRotation;
                        tPocimaMaxi.localPosition = GameManager.instance.tOffsetPocimaMaxiIzda.localPosition;
                        tPocimaMaxi.localScale = GameManager.instance.tOffsetPocimaMaxiIzda.localScale;
                    }
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tPocimaMaxi;
                        if (recreativaClasica)
                            tPocimaMaxi.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tPocimaMaxi;
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                            || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                            tPocimaMaxi.gameObject.SetActive(true);
                    }
                    MutacionPocionMaxi MPwUpPocionMaxi = tPocimaMaxi.GetComponent<MutacionPocionMaxi>();
                    MPwUpPocionMaxi.tipo = tipoPwUp;
                    break;
                // The small potion is the only type that uses the Pocion flag.
                case Powerup.TipoPowerup.pocionmini:
                    if (!GameManager.instance.versionRecreativaConKinect)
                    {
                        miAnimator.SetBool("Pocion", true);
                    }
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tPocimaMini.localRotation = GameManager.instance.tOffsetPocimaMiniDcha.localRotation;
                        tPocimaMini.localPosition = GameManager.instance.tOffsetPocimaMiniDcha.localPosition;
                        tPocimaMini.localScale = GameManager.instance.tOffsetPocimaMiniDcha.localScale;
                    }
                    else
                    {
                        tPocimaMini.localRotation = GameManager.instance.tOffsetPocimaMiniIzda.localRotation;
                        tPocimaMini.localPosition = GameManager.instance.tOffsetPocimaMiniIzda.localPosition;
                        tPocimaMini.localScale = GameManager.instance.tOffsetPocimaMiniIzda.localScale;
                    }
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tPocimaMini;
                        if (recreativaClasica)
                            tPocimaMini.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tPocimaMini;
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                            || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                            tPocimaMini.gameObject.SetActive(true);
                    }
                    MutacionPocionMini MPwUpPocionMini = tPocimaMini.GetComponent<MutacionPocionMini>();
                    MPwUpPocionMini.tipo = tipoPwUp;
                    break;

                // The bazooka registers its object and script as shared Jugador or Marioneta
                // references so JugadorCambiaCamara can swap them later. Unlike the other types,
                // the local bazooka is shown in every camera.
                case Powerup.TipoPowerup.bazoka:
                case Powerup.TipoPowerup.bazokaPocionmini:
                case Powerup.TipoPowerup.bazokaPocionmaxi:
                case Powerup.TipoPowerup.bazokaPlatano:
                case Powerup.TipoPowerup.bazokaBrirero:
                case Powerup.TipoPowerup.bazokaHielo:
                case Powerup.TipoPowerup.bazokaEscudo:
                    if (!GameManager.instance.versionRecreativaConKinect)
                    {
                        miAnimator.SetBool("Lata", true);
                    }
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tBazoka.localRotation = GameManager.instance.tOffsetBazokaDcha.localRotation;
                        tBazoka.localPosition = GameManager.instance.tOffsetBazokaDcha.localPosition;
                        tBazoka.localScale = GameManager.instance.tOffsetBazokaDcha.localScale;
                        scriptBazoka.colisionesCoche = GameManager.instance.configKartJugador.miColisionesCoche;
                    }
                    else
                    {
                        tBazoka.localRotation = GameManager.instance.tOffsetBazokaIzda.localRotation;
                        tBazoka.localPosition = GameManager.instance.tOffsetBazokaIzda.localPosition;
                        tBazoka.localScale = GameManager.instance.tOffsetBazokaIzda.localScale;
                        scriptBazoka.colisionesCoche = GameManager.instance.configKartJugador.miColisionesCoche;
                    }
                    scriptBazoka.colisionesCoche = GameManager.instance.configKartJugador.miColisionesCoche;

                    // A remote bazooka always becomes the puppet. When shown with button launch it
                    // also becomes the player bazooka, so both references point to this one
                    // object.
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tBazoka;
                        GameManager.instance.movimientoManos.BazokaMarioneta = tBazoka.gameObject;
                        GameManager.instance.movimientoManos.ScriptBazokaMarioneta = scriptBazoka;

                        scriptBazoka.enLaMano = true;
                        scriptBazoka.deJugador = true;

                        if (recreativaClasica)
                        {
                            tBazoka.GetComponent<MutacionBazoka>().tipo = tipoPwUp;
                            tBazoka.gameObject.SetActive(true);
                            if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                            {
                                GameManager.instance.movimientoManos.BazokaJugador = tBazoka.gameObject;
                                GameManager.instance.movimientoManos.ScriptBazokaJugador = scriptBazoka;
                            }
                        }
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tBazoka;
                        GameManager.instance.movimientoManos.BazokaJugador = tBazoka.gameObject;
                        GameManager.instance.movimientoManos.ScriptBazokaJugador = scriptBazoka;

                        // Turning the object off and on again, after the flags and type are set,
                        // gives its components a fresh enable with the new values already in
                        // place.
                        tBazoka.gameObject.SetActive(false);
                        scriptBazoka.enLaMano = true;
                        scriptBazoka.deJugador = true;
                        // deRecreativa is only ever set true here; JugadorCambiaCamara sets it
                        // back to false when switching to first person.
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa
                            || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
                            scriptBazoka.deRecreativa = true;

                        tBazoka.GetComponent<MutacionBazoka>().tipo = tipoPwUp;
                        tBazoka.gameObject.SetActive(true);
                    }
                    // Collision data and type are written once more after both branches, for
                    // either hand.
                    scriptBazoka.colisionesCoche = GameManager.instance.configKartJugador.miColisionesCoche;
                    MutacionBazoka MPwUpBazoka = tBazoka.GetComponent<MutacionBazoka>();
                    MPwUpBazoka.tipo = tipoPwUp;
                    break;
                // The big block has no mutation component here, so only its pose and visibility
                // change.
                case Powerup.TipoPowerup.tocho:
                    if (!GameManager.instance.versionRecreativaConKinect)
                    {
                        miAnimator.SetBool("Tocho", true);
                    }
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tTocho.localRotation = GameManager.instance.tOffsetTochoDcha.localRotation;
                        tTocho.localPosition = GameManager.instance.tOffsetTochoDcha.localPosition;
                        tTocho.localScale = GameManager.instance.tOffsetTochoDcha.localScale;
                    }
                    else
                    {
                        tTocho.localRotation = GameManager.instance.tOffsetTochoIzda.localRotation;
                        tTocho.localPosition = GameManager.instance.tOffsetTochoIzda.localPosition;
                        tTocho.localScale = GameManager.instance.tOffsetTochoIzda.localScale;
                    }
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tTocho;
                        if (recreativaClasica)
                            tTocho.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tTocho;
                        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                            || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                            tTocho.gameObject.SetActive(true);
                    }
                    break;
                // Ice turns Agarrar back on (it was cleared above) and has no Kinect check.
                case Powerup.TipoPowerup.hielo:
                case Powerup.TipoPowerup.hieloBrirero:
                case Powerup.TipoPowerup.hieloPocionmaxi:
                case Powerup.TipoPowerup.hieloEscudo:
                    miAnimator.SetBool("Agarrar", true);
                    MutacionHielo MPwUpHielo = tHielo.GetComponent<MutacionHielo>();
                    MPwUpHielo.tipo = tipoPwUp;
                    if (mano == MovimientoManos.ManoQueAgarraPowerup.derecha)
                    {
                        tHielo.localRotation = GameManager.instance.tOffsetHieloDcha.localRotation;
                        tHielo.localPosition = GameManager.instance.tOffsetHieloDcha.localPosition;
                        tHielo.localScale = GameManager.instance.tOffsetHieloDcha.localScale;
                    }
                    else
                    {
                        tHielo.localRotation = GameManager.instance.tOffsetHieloIzda.localRotation;
                        tHielo.localPosition = GameManager.instance.tOffsetHieloIzda.localPosition;
                        tHielo.localScale = GameManager.instance.tOffsetHieloIzda.localScale;
                    }
                    // Unlike the other types, a local hand registers ice as its active powerup
                    // only when the camera shows it; under camara3d it is neither shown nor
                    // registered.
                    if (soyManoRemota)
                    {
                        tObjetoPowerupActivo = tHielo;
                        if (recreativaClasica)
                            tHielo.gameObject.SetActive(true);
                    }
                    else if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona
                        || GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
                    {
                        tHielo.gameObject.SetActive(true);
                        GameManager.instance.movimientoManos.tPowerupActivoManoPrincipal = tHielo;
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Shows or hides the held object for tipoPwUp without checking which hand or which state this
    /// is. Where the object has a Mutacion, its type is updated first. Types not listed, such as
    /// ninguno, do nothing.
    /// </summary>
    public void EncenderApagarPowerupQueToca(Powerup.TipoPowerup tipoPwUp, bool encender)
    {
        // Base mutation component, reused by each case to write the combined type if the object
        // has one.
        Mutacion Mpwup;

        switch (tipoPwUp)
        {
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.martilloBrirero:
            case Powerup.TipoPowerup.martilloPocionmaxi:
            case Powerup.TipoPowerup.martilloHielo:
            case Powerup.TipoPowerup.martilloEscudo:
            case Powerup.TipoPowerup.martilloBazoka:
                // The hammer lives in the shared references, so each hand toggles its own copy:
                // the remote hand the puppet and the local hand the player hammer. If no hammer
                // exists yet, nothing happens.
                if (soyManoRemota)
                {
                    if (GameManager.instance.movimientoManos.martilloMarioneta)
                    {
                        Mpwup = GameManager.instance.movimientoManos.martilloMarioneta.GetComponent<Mutacion>();
                        if (Mpwup)
                            Mpwup.tipo = tipoPwUp;
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(encender);
                    }
                }
                else
                {
                    if (GameManager.instance.movimientoManos.martilloJugador)
                    {
                        Mpwup = GameManager.instance.movimientoManos.martilloJugador.GetComponent<Mutacion>();
                        if (Mpwup)
                            Mpwup.tipo = tipoPwUp;
                        // Under the arcade camera the player hammer is always hidden, even when
                        // encender is true, leaving the puppet hammer to be seen.
                        if (GameManager.instance.tipoCamara != GameManager.TipoCamara.recreativa)
                            GameManager.instance.movimientoManos.martilloJugador.SetActive(encender);
                        else
                            GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                    }
                }
                break;
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.platanoBrirero:
            case Powerup.TipoPowerup.platanoPocionmaxi:
            case Powerup.TipoPowerup.platanoEscudo:
            case Powerup.TipoPowerup.platanoMartillo:
            case Powerup.TipoPowerup.platanoHielo:                              
                         
                Mpwup = tPlatano.GetComponent<Mutacion>();

                if (Mpwup)
                {
                    Mpwup.tipo = tipoPwUp;
                    // Refreshes the cloud manager's car reference whenever the banana has a
                    // mutation component.
                    tPlatano.GetComponent<MutacionPlatano>().gestorNube.cochePhoton = GameManager.instance.miCochePhoton;
                }              

                tPlatano.gameObject.SetActive(encender);
                break;
            case Powerup.TipoPowerup.gallina:
            case Powerup.TipoPowerup.gallinaBrirero:
            case Powerup.TipoPowerup.gallinaPlatano:
            case Powerup.TipoPowerup.gallinaPocionmini:
            case Powerup.TipoPowerup.gallinaPocionmaxi:
            case Powerup.TipoPowerup.gallinaMartillo:
            case Powerup.TipoPowerup.gallinaBazoka:
            case Powerup.TipoPowerup.gallinaHielo:
            case Powerup.TipoPowerup.gallinaEscudo:

                Mpwup = tGallina.GetComponent<Mutacion>();
                if (Mpwup)
                {
                    Mpwup.tipo = tipoPwUp;
                }                
                tGallina.gameObject.SetActive(encender);
                // Coger is set true on the chicken model even when hiding it.
                tGallina.transform.Find("model").GetComponent<Animator>().SetBool("Coger", true);
 
                break;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
            case Powerup.TipoPowerup.brireroEscudo:
                 Mpwup = tLata.GetComponent<Mutacion>();
                if (Mpwup)
                {
                    Mpwup.tipo = tipoPwUp;
                }                
                tLata.gameObject.SetActive(encender);
               
                break;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoPlatanoPocionmini:
            case Powerup.TipoPowerup.escudoHieloPocionmini:
            case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
            case Powerup.TipoPowerup.escudoMartilloPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                 Mpwup = tEscudo.GetComponent<Mutacion>();
                if (Mpwup)
                {
                    Mpwup.tipo = tipoPwUp;
                }
                          
                tEscudo.gameObject.SetActive(encender);
                
                break;
            // The potions and the block have no type update here; they are only shown or hidden.
            case Powerup.TipoPowerup.pocionmaxi:
                tPocimaMaxi.gameObject.SetActive(encender);
              
                break;
            case Powerup.TipoPowerup.pocionmini:
                tPocimaMini.gameObject.SetActive(encender);
                
                break;
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.bazokaPocionmini:
            case Powerup.TipoPowerup.bazokaPocionmaxi:
            case Powerup.TipoPowerup.bazokaPlatano:
            case Powerup.TipoPowerup.bazokaBrirero:
            case Powerup.TipoPowerup.bazokaHielo:
            case Powerup.TipoPowerup.bazokaEscudo:
                Mpwup = tBazoka.GetComponent<Mutacion>();
                if (Mpwup)
                {
                    Mpwup.tipo = tipoPwUp;
                }
               
                tBazoka.gameObject.SetActive(encender);
              
                break;
            case Powerup.TipoPowerup.tocho:
                tTocho.gameObject.SetActive(encender);
                
                break;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.hieloBrirero:
            case Powerup.TipoPowerup.hieloPocionmaxi:
            case Powerup.TipoPowerup.hieloEscudo:
                Mpwup = tHielo.GetComponent<Mutacion>();
                if (Mpwup)
                {
                    Mpwup.tipo = tipoPwUp;
                }                
                tHielo.gameObject.SetActive(encender);
               
                break;
        }        
    }
    /// <summary>
    /// Hides all nine prefab objects and this hand's hammer. It is also called from Start before
    /// any hammer exists, hence the checks on movimientoManos.
    /// </summary>
    public void ApagarObjetitosPowerups()
    {
        tLata.gameObject.SetActive(false);
        tEscudo.gameObject.SetActive(false);
        tPocimaMini.gameObject.SetActive(false);
        tPocimaMaxi.gameObject.SetActive(false);
        tGallina.gameObject.SetActive(false);
        tPlatano.gameObject.SetActive(false);
        // The puppet hammer is hidden only when a player hammer also exists. The local hand hides
        // only the player hammer and the remote hand only the puppet.
        if (GameManager.instance.movimientoManos && GameManager.instance.movimientoManos.martilloJugador)
        {
            if (!soyManoRemota) GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
            else if (GameManager.instance.movimientoManos.martilloMarioneta)
                GameManager.instance.movimientoManos.martilloMarioneta.SetActive(false);
        }
        tBazoka.gameObject.SetActive(false);
        tTocho.gameObject.SetActive(false);
        tHielo.gameObject.SetActive(false);
    }
    /// <summary>
    /// Restores every cached mutation to its base type and refreshes the banana cloud's car
    /// reference. It needs the components cached in Start; the hammer is not covered.
    /// </summary>
    void ResetMutaciones()
    {
        MBazoka.tipo = Powerup.TipoPowerup.bazoka;
        MEscudo.tipo = Powerup.TipoPowerup.escudo;
        MGallina.tipo = Powerup.TipoPowerup.gallina;
        MHielo.tipo = Powerup.TipoPowerup.hielo;
        MPlatano.tipo = Powerup.TipoPowerup.platano;
        MPlatano.gestorNube.cochePhoton = GameManager.instance.miCochePhoton;
        MPMaxi.tipo = Powerup.TipoPowerup.pocionmaxi;
        MPMini.tipo = Powerup.TipoPowerup.pocionmini;
        MPBrirero.tipo = Powerup.TipoPowerup.brirero;
    }
    /// <summary>
    /// Mutations are reset on every call, but objects, state and animator flags change only when
    /// the hand is holding something.
    /// </summary>
    public void JugadorPierdePowerup()
    {
        ResetMutaciones();
        if (estadoMano == EstadoMano.pwup)
        {
            tObjetoPowerupActivo = null;
            ApagarObjetitosPowerups();
            estadoMano = EstadoMano.libre;
            ApagarAnimacionesAgarrePwups();
        }
    }
    /// <summary>
    /// Runs the PS4 pose reset before the state check, so the main local hand's local transform is
    /// zeroed on every call, holding or not. Mutation types are not reset here.
    /// </summary>
    public void JugadorConsumePowerup()
    {

        bool esMiMano = soyManoDerecha;
        if (Config.modoZurdo)
            esMiMano = !soyManoDerecha;
        //Offset por colisiones del Open VR en la PSVR, sólo la mano de arriba
        if (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4
            && !soyManoRemota && esMiMano)
        {
            transform.localEulerAngles = Vector3.zero;
            transform.localPosition = Vector3.zero;
        }

        if (estadoMano == EstadoMano.pwup)
        {
            tObjetoPowerupActivo = null;
            ApagarObjetitosPowerups();
            estadoMano = EstadoMano.libre;
            ApagarAnimacionesAgarrePwups();
        }
    }
    /// <summary>
    /// Clears every grab flag and Agarrar but leaves ApretarBoton and the Trigger float as they
    /// are.
    /// </summary>
    public void ApagarAnimacionesAgarrePwups()
    {
        miAnimator.SetBool("Martillo", false);
        miAnimator.SetBool("Lata", false);
        miAnimator.SetBool("Gallina", false);
        miAnimator.SetBool("Nube", false);
        miAnimator.SetBool("Platano", false);
        miAnimator.SetBool("Pocion", false);
        miAnimator.SetBool("Tocho", false);
        miAnimator.SetBool("Agarrar", false);
    }
    /// <summary>
    /// Same cleanup as consume, but also clears the car's level-two powerup flag and stamps the
    /// launch time with Time.time. Calls made while not in pwup do nothing.
    /// </summary>
    public void JugadorLanzaPowerup()
    {
        if (estadoMano == EstadoMano.pwup)
        {
            tObjetoPowerupActivo = null;
            ApagarObjetitosPowerups();
            GameManager.instance.miCochePhoton.tienePowerUpNivel2 = false;
            GameManager.instance.miCochePhoton.tiempoUltimoLanzamiento = Time.time;
            estadoMano = EstadoMano.libre;
            ApagarAnimacionesAgarrePwups();
            MovimientoManos movimientoManos = GameManager.instance.movimientoManos;

            // With button launch, a successful throw is also recorded on the hand controller.
            if (GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
                movimientoManos.heLanzadoAlgunPwUpBien = true;
        }
    }
    /// <summary>
    /// Root of the fetched powerups prefab. It stays a child of this hand after Start moves its
    /// named children out.
    /// </summary>
    GameObject goPwUps;
    public SkinnedMeshRenderer MiRenderer;
    /// <summary>
    /// Lower-case property that reads and writes the public MiRenderer field.
    /// </summary>
    public SkinnedMeshRenderer miRenderer { 
		get{ return MiRenderer; } 
		set{ MiRenderer = value; } }
    /// <summary>
    /// Order matters: each child is found under goPwUps before SetParent moves it, because Find
    /// with a plain name searches only direct children. After reparenting, every object is hidden
    /// and this hand listens for camera changes.
    /// </summary>
    void Start()
    {
        // The root is placed at the world origin, and SetParent below keeps world poses; grabs
        // later overwrite the local poses.
        goPwUps = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "powerups");
        goPwUps.transform.parent = this.transform;
        goPwUps.transform.position = Vector3.zero;
        goPwUps.name = "powerups-para-agarrar";

        tLata = goPwUps.transform.Find("Lata");
        tEscudo = goPwUps.transform.Find("Escudo");
        tPocimaMini = goPwUps.transform.Find("Pocima-mini");
        tPocimaMaxi = goPwUps.transform.Find("Pocima-maxi");
        tGallina = goPwUps.transform.Find("gallina");
        tPlatano = goPwUps.transform.Find("platano");
        // The banana's cloud manager is cached and linked to the player's car before any grab.
        gestorNubePlatano = tPlatano.transform.GetComponent<MutacionPlatano>().gestorNube;
        gestorNubePlatano.cochePhoton = GameManager.instance.miCochePhoton;

        tBazoka = goPwUps.transform.Find("Bazoka");
        // The Bazoka script may sit on the bazooka root or any child.
        scriptBazoka = tBazoka.transform.GetComponentInChildren<Bazoka>();
        tTocho = goPwUps.transform.Find("Tocho");
        tHielo = goPwUps.transform.Find("Hielo");

        MBazoka = tBazoka.GetComponent<MutacionBazoka>();
        MEscudo = tEscudo.GetComponent<MutacionEscudo>();
        MGallina = tGallina.GetComponent<MutacionGallina>();
        MHielo = tHielo.GetComponent<MutacionHielo>();
        MPlatano = tPlatano.GetComponent<MutacionPlatano>();
        MPMaxi = tPocimaMaxi.GetComponent<MutacionPocionMaxi>();
        MPMini = tPocimaMini.GetComponent<MutacionPocionMini>();
        MPBrirero = tLata.GetComponent<MutacionBrirero>();
        // All eight cached mutations are marked as the player's from the start.
        MBazoka.esJugador = true;
        MEscudo.esJugador = true;
        MGallina.esJugador = true;
        MHielo.esJugador = true;
        MPlatano.esJugador = true;
        MPMaxi.esJugador = true;
        MPMini.esJugador = true;
        MPBrirero.esJugador = true;

        tLata.SetParent(transform);
        tEscudo.SetParent(transform);
        tPocimaMini.SetParent(transform);
        tPocimaMaxi.SetParent(transform);
        tGallina.SetParent(transform);
        tPlatano.SetParent(transform);
        tBazoka.SetParent(transform);
        tTocho.SetParent(transform);
        tHielo.SetParent(transform);

        ApagarObjetitosPowerups();

        GameManager.instance.eventoCambioCamara.AddListener(JugadorCambiaCamara);
    }

    /// <summary>
    /// Runs for every hand instance on each camera change event. The hammer part runs whenever a
    /// player hammer exists; the bazooka part also needs this hand to be holding something.
    /// Head-only control skips the hammer swap.
    /// </summary>
    void JugadorCambiaCamara() // Al cambiar de camara, el martillo se remapea con la nueva mano
    {
        if (!GameManager.instance || !GameManager.instance.movimientoManos)
            return;

        if (GameManager.instance.movimientoManos.martilloJugador != null)
        {

            switch (GameManager.instance.tipoCamara)
            {
                // First person shows the player hammer with the current type and hides the puppet.
                // If the hammer or its Mutacion is missing, the method returns and skips the
                // bazooka part too.
                case GameManager.TipoCamara.primeraPersona:
                    if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
                        break;

                    GameObject machaco = GameManager.instance.movimientoManos.martilloJugador;
                    if (!machaco)
                        return;
                    Mutacion pwUpDelMachaco = machaco.GetComponent<Mutacion>();
                    if (!pwUpDelMachaco)
                        return;
                    
                    pwUpDelMachaco.tipo = GameManager.instance.movimientoManos.PowerupActualEnMano;
                    if (GameManager.instance.movimientoManos.martilloMarioneta)
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(false);

                    if (GameManager.instance.movimientoManos.martilloJugador)
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(true);              

                    break;
                // 3D and arcade cameras show the puppet hammer with the current type and hide the
                // player hammer.
                case GameManager.TipoCamara.camara3d:
                    if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
                        break;

                    if (GameManager.instance.movimientoManos.martilloMarioneta)
                    {
                        GameManager.instance.movimientoManos.martilloMarioneta
                                                    .GetComponent<Mutacion>().tipo = GameManager.instance.movimientoManos.PowerupActualEnMano;
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                    }

                    if (GameManager.instance.movimientoManos.martilloJugador)
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);
                    break;
                case GameManager.TipoCamara.recreativa:
                    if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
                        break;

                    if (GameManager.instance.movimientoManos.martilloMarioneta)
                    {
                        GameManager.instance.movimientoManos.martilloMarioneta
                                .GetComponent<Mutacion>().tipo = GameManager.instance.movimientoManos.PowerupActualEnMano;
                        GameManager.instance.movimientoManos.martilloMarioneta.SetActive(true);
                    }

                    if (GameManager.instance.movimientoManos.martilloJugador)
                        GameManager.instance.movimientoManos.martilloJugador.SetActive(false);

                    break;
            }
        }

        // The bazooka swap runs only while this hand is in pwup, so a hand that already threw
        // leaves both bazookas as they are.
        if (GameManager.instance.movimientoManos.BazokaJugador != null
            && estadoMano == EstadoMano.pwup)
        {
            switch (GameManager.instance.tipoCamara)
            {
                // First person shows the player bazooka, moves the indicator over from the
                // puppet's Bazoka script, and clears deRecreativa.
                case GameManager.TipoCamara.primeraPersona:
                    if (GameManager.instance.movimientoManos.BazokaJugador)
                        GameManager.instance.movimientoManos.BazokaJugador
                            .GetComponent<Mutacion>().tipo = GameManager.instance.movimientoManos.PowerupActualEnMano;
                    if (GameManager.instance.movimientoManos.BazokaJugador)
                        GameManager.instance.movimientoManos.BazokaJugador.SetActive(true);
                    if (GameManager.instance.movimientoManos.ScriptBazokaJugador)
                    {
                        if (GameManager.instance.movimientoManos.BazokaMarioneta)
                            GameManager.instance.movimientoManos.ScriptBazokaJugador.
                                TranspasarIndicadorEntreBazokas(GameManager.instance.movimientoManos.BazokaMarioneta
                                                                .GetComponentInChildren<Bazoka>());
                        GameManager.instance.movimientoManos.ScriptBazokaJugador.deRecreativa = false;
                    }
                    break;
                // The arcade-style cameras show both bazookas with the current type, mark the
                // player's script as arcade, and move the indicator from the player bazooka to the
                // puppet.
                case GameManager.TipoCamara.camara3d:
                case GameManager.TipoCamara.recreativa:
                    if (GameManager.instance.movimientoManos.BazokaJugador)
                        GameManager.instance.movimientoManos.BazokaJugador
                            .GetComponent<Mutacion>().tipo = GameManager.instance.movimientoManos.PowerupActualEnMano;
                    if (GameManager.instance.movimientoManos.BazokaJugador)
                        GameManager.instance.movimientoManos.BazokaJugador.SetActive(true);
                    if (GameManager.instance.movimientoManos.BazokaMarioneta)
                        GameManager.instance.movimientoManos.BazokaMarioneta
                            .GetComponent<Mutacion>().tipo = GameManager.instance.movimientoManos.PowerupActualEnMano;
                    if (GameManager.instance.movimientoManos.BazokaMarioneta)
                        GameManager.instance.movimientoManos.BazokaMarioneta.SetActive(true);
                    Bazoka bazoquita = GameManager.instance.movimientoManos.BazokaJugador ? GameManager.instance.movimientoManos.BazokaJugador
                                                                                                          .GetComponentInChildren<Bazoka>() : null;
                    if (bazoquita)
                    {
                        bazoquita.deRecreativa = true;
                        if (GameManager.instance.movimientoManos.ScriptBazokaMarioneta)
                        GameManager.instance.movimientoManos.ScriptBazokaMarioneta
                            .TranspasarIndicadorEntreBazokas(GameManager.instance.movimientoManos.BazokaJugador
                                                            .GetComponentInChildren<Bazoka>());
                    }
                    break;
            }

        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only a free hand follows the trigger; grabbing or steering leaves the last Trigger value
        // in place.
        if (estadoMano == EstadoMano.libre)
        {
			// The trigger read follows the main-hand rule: the main hand reads triggerDcho and the
			// other hand triggerIzdo. Example: left-handed mode, left hand reads triggerDcho.
			if (Config.giroDetectadoPorRotacionDelMando) {
				if (soyManoDerecha) {
					if (!Config.modoZurdo)
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerDcho);
					else {
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerIzdo);
					}
				} else {
					if (Config.modoZurdo)
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerDcho);
					else {
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerIzdo);
					}
				}
			}	else {
				if (soyManoDerecha) {
					if (!Config.modoZurdo)
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerDcho);
					else {
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerIzdo);
					}
				} else {
					if (Config.modoZurdo)
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerDcho);
					else {
						miAnimator.SetFloat ("Trigger", AccionesJugador.instance.triggerIzdo);
					}
				}
			}
        }
    }
}
