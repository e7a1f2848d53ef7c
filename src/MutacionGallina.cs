/*
 * Drives the chicken powerup both while it is held and after it is thrown. While held, MutarCon
 * turns an incoming powerup into a combined chicken type, and CambiarAspecto dresses it with
 * accessories, materials or a new size. After being thrown, Start reads the type from the trigger
 * collider child and configures the GallinaLoca behaviour. That setup covers speed scaled by the
 * launcher's velocity, items it drops, and extra chickens for the mini potion. OnEnable records
 * the held pose that OnDisable restores. OnDisable strips every accessory and resets tipo to plain
 * gallina.
 */
using UnityEngine;

public class MutacionGallina : Mutacion
{
    Color colorInicial;
    public GameObject casco;
    public GameObject cinturon;
    public GameObject puro;
    public GameObject gorro;
    public GameObject bufanda;
    public GameObject bazoka;
    public GameObject martillo;

    /// <summary>
    /// Enlarged pose for a pocionmaxi chicken held by the player or thrown. The IA pair is used
    /// only when held by an AI.
    /// </summary>
    private Vector3 posGrande = new Vector3(0.232f, -0.515f, -0.34f);
    private Vector3 rotGrande = new Vector3(5.56f, 53.41f, 10.84f);
    private Vector3 posGrandeIA = new Vector3(-0.082f, -0.049f, -0.015f);
    private Vector3 rotGrandeIA = new Vector3(14.129f, 150.68f, 82.71f);
    /// <summary>
    /// Small pose for a mini chicken held by an AI. Other holders use a fixed position inside
    /// CambiarAspecto.
    /// </summary>
    private Vector3 posPequeñaIA = new Vector3(-0.0149f, 0.0312f, 0.01f);
    private Vector3 rotPequeñaIA = new Vector3(140.4f, -27.71f, -87.88f);

    /// <summary>
    /// Launching kart, whose rigidbody speed sets the thrown chicken's speed factor in Start. When
    /// it is null a default speed is used.
    /// </summary>
    [HideInInspector]
    public Transform transformCocheQueLanza;

    /// <summary>
    /// Held pose captured in OnEnable. CambiarAspecto scales from escalaInicio, so the maxi and
    /// mini sizes are relative to the base scale and not cumulative.
    /// </summary>
    Vector3 escalaInicio;
    Vector3 posInicio;
    Vector3 rotInicial;

    /// <summary>
    /// Optional pair of extra chickens shown only for the mini potion look. Both are checked
    /// through animGallina1 alone, so they must be assigned together.
    /// </summary>
    public Animator animGallina1;
    public Animator animGallina2;

    /// <summary>
    /// Materials swapped onto mesh: fantasmal for escudo, the others for brirero and platano.
    /// materialNormal is restored in OnDisable.
    /// </summary>
    public Material fantasmal;
    public Material materialNormal;
    public Material materialBrirero;
    public Material materialPlatano;

    public SkinnedMeshRenderer mesh;

    /// <summary>
    /// Setup of a thrown chicken. The powerup type comes from the ColliderAtaquePowerup on the
    /// child named "collider-trigger". The transform lookup returns null if that child is missing,
    /// and the lines below then fail.
    /// </summary>
    void Start()
    {
        if (objetoLanzable)
        {
            var buscadorGallina = transform.Find("collider-trigger");
            tipo = buscadorGallina.GetComponent<ColliderAtaquePowerup>().tipo;
            var col = buscadorGallina.GetComponent<ColliderAtaquePowerup>();
            var gallinaLoca = GetComponent<GallinaLoca>();

            // The launcher speed becomes a speed factor. See the clamp below.
            float velocidadCoche = 0;
            if (transformCocheQueLanza != null)
            {
                velocidadCoche = transformCocheQueLanza.GetComponent<Rigidbody>().velocity.magnitude;
            }
            else
            {
                // Without a launcher, 1.5 is below the 15 threshold, so the factor is clamped up
                // to 1.
                velocidadCoche = 1.5f;
            }

            // Speeds above 15 add 0.025 per unit, clamped to [1, 1.5]. For example, 25 gives 1 +
            // 10*0.5/20 = 1.25, 35 or more gives 1.5, and 15 or less gives 1.
            var factor = Mathf.Clamp(1 + ((velocidadCoche - 15f) * 0.5f / 20f), 1f, 1.5f);

            gallinaLoca.FactorVelocidadDelCoche = factor;

            // Combined types configure the thrown chicken's behaviour. A plain gallina matches no
            // case and keeps the defaults.
            switch (tipo)
            {
                case Powerup.TipoPowerup.gallinaBazoka:
                    CambiarAspecto(Powerup.TipoPowerup.gallinaBazoka);
                    gallinaLoca.instanciarObjetosPorMutacion = true;
                    gallinaLoca.objetoAInstanciar = GallinaLoca.ObjetoAInstanciar.bombas;
                    break;
                // Martillo enables the hammer and its running animation directly, without
                // CambiarAspecto.
                case Powerup.TipoPowerup.gallinaMartillo:
                    martillo.SetActive(true);
                    gallinaLoca.animacionMartillo = true;
                    gallinaLoca.AnimacionCorrerConMartillo();
                    break;
                case Powerup.TipoPowerup.gallinaPlatano:
                    CambiarAspecto(Powerup.TipoPowerup.gallinaPlatano);
                    gallinaLoca.instanciarObjetosPorMutacion = true;
                    gallinaLoca.objetoAInstanciar = GallinaLoca.ObjetoAInstanciar.platanos;
                    break;
                case Powerup.TipoPowerup.gallinaHielo:
                    CambiarAspecto(Powerup.TipoPowerup.gallinaHielo);
                    gallinaLoca.instanciarObjetosPorMutacion = true;
                    gallinaLoca.objetoAInstanciar = GallinaLoca.ObjetoAInstanciar.hielos;
                    break;
                // Mini potion splits into three small chickens: this one plus two fetched from the
                // asset bundle, aimed 5 degrees left and right of the attack direction.
                case Powerup.TipoPowerup.gallinaPocionmini:
                    for (int i = 0; i < 2; i++)
                    {
                        int gradosOffset;
                        if (i == 0)
                        {
                            gradosOffset = 5;
                        }
                        else
                        {
                            gradosOffset = -5;
                        }
                        // Rotates the attack direction about the world up axis. For example, +5
                        // and -5 degrees fan the pair out around the original path.
                        var direccionMutada = Quaternion.AngleAxis(gradosOffset, Vector3.up) * gallinaLoca.direccionAtaque;

                        // The fetched prefab is placed at this chicken's position and inherits the
                        // launcher's collision component and Photon id.
                        var a = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "gallina");
                        a.transform.position = transform.position;
                        var gallinaNueva = a.GetComponent<GallinaLoca>();
                        gallinaNueva.direccionAtaque = direccionMutada;
                        var buscadorGallinaNueva = a.transform.Find("collider-trigger");
                        var colGallinaNueva = buscadorGallinaNueva.GetComponent<ColliderAtaquePowerup>();
                        colGallinaNueva.colisionesCocheDelLanzador = col.colisionesCocheDelLanzador;
                        colGallinaNueva.idPhotonLanzador = col.idPhotonLanzador;
                        // The copies are typed as plain gallina, so their own Start matches no
                        // case and they do not split again.
                        colGallinaNueva.tipo = Powerup.TipoPowerup.gallina;
                        gallinaNueva.multiplicadorVelocidadMutacion = 1.2f;
                        gallinaNueva.FactorVelocidadDelCoche = factor;
                        gallinaNueva.multiplicadorEscalaMutacion = 0.2f;
                    }
                    // The original stays small but runs slower (0.9) than the two copies (1.2).
                    gallinaLoca.multiplicadorEscalaMutacion = 0.2f;
                    gallinaLoca.multiplicadorVelocidadMutacion = 0.9f;
                    break;
                // Maxi potion changes only size (3x) and speed (0.8x). Its look is not applied
                // through CambiarAspecto here.
                case Powerup.TipoPowerup.gallinaPocionmaxi:
                    gallinaLoca.multiplicadorVelocidadMutacion = 0.8f;
                    gallinaLoca.multiplicadorEscalaMutacion = 3f;
                    break;
                case Powerup.TipoPowerup.gallinaBrirero:
                    CambiarAspecto(Powerup.TipoPowerup.gallinaBrirero);
                    gallinaLoca.multiplicadorVelocidadMutacion = 3;
                    gallinaLoca.multiplicadorEscalaMutacion = 2f;
                    break;
                case Powerup.TipoPowerup.gallinaEscudo:
                    CambiarAspecto(Powerup.TipoPowerup.gallinaEscudo);
                    break;

            }
        }
    }

    /// <summary>
    /// Resolves chicken plus another powerup for a held item. A second gallina becomes tocho and
    /// the ref argument reports it. Every other listed powerup keeps the chicken and stores a
    /// combined type in the holder's hand controller, or in the AI collision component when
    /// movimientoManos is null. Unlisted powerups change nothing.
    /// </summary>
    public override void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart)
    {
        switch (powerupConElQueMuto)
        {
            // Same collapse as two shields in MutacionEscudo: gallina twice gives tocho.
            case Powerup.TipoPowerup.gallina:
                CambiarPowerupBase(Powerup.TipoPowerup.tocho, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.tocho);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.tocho;
                }
                powerupConElQueMuto = Powerup.TipoPowerup.tocho;
                break;
            // Only the player's tipo is written here, but CambiarAspecto also writes tipo. So
            // after the call tipo holds the combined value for AI holders too.
            case Powerup.TipoPowerup.brirero:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.gallinaBrirero;
                }
                // Passes the raw powerup. CambiarAspecto's case for brirero also covers
                // gallinaBrirero.
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaBrirero);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaBrirero;
                }
                break;
            case Powerup.TipoPowerup.escudo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.gallinaEscudo;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaEscudo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaEscudo;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.platano:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.gallinaPlatano;
                }
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaPlatano);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaPlatano;
                }

                break;
            // Pocionmini sets tipo without the esJugador test the other cases use.
            case Powerup.TipoPowerup.pocionmini:
                tipo = Powerup.TipoPowerup.gallinaPocionmini;
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaPocionmini);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaPocionmini;
                }
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.gallinaPocionmaxi;
                }
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaPocionmaxi);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaPocionmaxi;
                }
                break;
            case Powerup.TipoPowerup.martillo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.gallinaMartillo;
                }
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaMartillo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaMartillo;
                }

                break;
            case Powerup.TipoPowerup.bazoka:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.gallinaBazoka;
                }
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaBazoka);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaBazoka;
                }
                break;
            case Powerup.TipoPowerup.hielo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.gallinaHielo;
                }
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.gallinaHielo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.gallinaHielo;
                }
                break;
        }
    }

    /// <summary>
    /// Applies the look for a combination. Each case accepts the raw powerup and the combined type,
    /// so MutarCon, Start and OnEnable can all use it. Each matched case also writes the combined
    /// type into tipo. Accessories are only switched on here; OnDisable switches them all off.
    /// </summary>
    public override void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto)
    {
        switch (powerupConElQueMuto)
        {
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.gallinaEscudo:
                // sharedMaterial replaces the renderer's material reference without creating a
                // per-renderer copy.
                mesh.sharedMaterial = fantasmal;
                tipo = Powerup.TipoPowerup.gallinaEscudo;
                break;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.gallinaBrirero:
                var brirero = transform.Find("model").GetChild(0);
                mesh.sharedMaterial = materialBrirero;
                tipo = Powerup.TipoPowerup.gallinaBrirero;
                break;
            case Powerup.TipoPowerup.platano:
            case Powerup.TipoPowerup.gallinaPlatano:
                var platano = transform.Find("model").GetChild(0);

                mesh.sharedMaterial = materialPlatano;
                tipo = Powerup.TipoPowerup.gallinaPlatano;
                break;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.gallinaHielo:
                gorro.SetActive(true);
                bufanda.SetActive(true);
                tipo = Powerup.TipoPowerup.gallinaHielo;
                break;
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.gallinaBazoka:
                casco.SetActive(true);
                cinturon.SetActive(true);
                puro.SetActive(true);
                bazoka.SetActive(true);
                tipo = Powerup.TipoPowerup.gallinaBazoka;
                break;
            // Maxi size doubles the base scale. A thrown chicken or the player's chicken uses
            // posGrande. Only a chicken held by an AI uses the IA pose.
            case Powerup.TipoPowerup.pocionmaxi:
            case Powerup.TipoPowerup.gallinaPocionmaxi:
                var posicionTemp = posGrande;
                var rotTemp = rotGrande;
                // The IA pose is chosen only for a held item (not objetoLanzable) whose holder is
                // not the player.
                if (!objetoLanzable && !esJugador)
                {
                    posicionTemp = posGrandeIA;
                    rotTemp = rotGrandeIA;
                }
                transform.localPosition = posicionTemp;
                transform.localEulerAngles = rotTemp;
                // escalaInicio comes from OnEnable. For example, a base scale of (1,1,1) becomes
                // (2,2,2).
                transform.localScale = escalaInicio * 2;
                tipo = Powerup.TipoPowerup.gallinaPocionmaxi;
                break;
            // Mini size halves the base scale and, when the animators are assigned, shows the two
            // extra chickens running their "Coger" animation.
            case Powerup.TipoPowerup.pocionmini:
            case Powerup.TipoPowerup.gallinaPocionmini:
                // Default held position for the player. The rotation is left as it is unless the
                // holder is an AI.
                Vector3 posicionNormal = new Vector3(-0.0624f, -0.0525f, -0.0631f);
                Vector3 rotNormal = transform.localEulerAngles;
                if (!objetoLanzable && !esJugador)
                {
                    posicionNormal = posPequeñaIA;
                    rotNormal = rotPequeñaIA;
                }
                if (animGallina1)
                {
                    animGallina1.gameObject.SetActive(true);
                    animGallina2.gameObject.SetActive(true);
                    animGallina1.SetBool("Coger", true);
                    animGallina2.SetBool("Coger", true);
                }
                transform.localScale = escalaInicio * 0.5f;
                // Inside a powerup box the chicken is lowered by 0.3 on y and keeps its rotation.
                if (enCajaPowerup)
                {
                    transform.localPosition = new Vector3(-0.0624f, -0.3525f, -0.0631f);
                }
                else
                {
                    transform.localPosition = posicionNormal;
                    transform.localEulerAngles = rotNormal;
                }

                tipo = Powerup.TipoPowerup.gallinaPocionmini;
                break;
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.gallinaMartillo:
                martillo.SetActive(true);
                tipo = Powerup.TipoPowerup.gallinaMartillo;
                break;
        }
    }

    /// <summary>
    /// Records the held pose before applying tipo, so that CambiarAspecto scales from the real base
    /// and OnDisable has something to restore.
    /// </summary>
    private void OnEnable()
    {
        var fantasma = transform.Find("model").GetChild(0);

        if (!objetoLanzable)
        {
            escalaInicio = transform.localScale;
            posInicio = transform.localPosition;
            rotInicial = transform.localEulerAngles;

            // OnDisable resets tipo to gallina, so this shows a combined look only if tipo was set
            // after the last disable.
            CambiarAspecto(tipo);
        }

    }

    /// <summary>
    /// Clears every change CambiarAspecto can make (accessories, hammer, material, extra chickens,
    /// transform), so a reused object starts as a plain chicken.
    /// </summary>
    private void OnDisable()
    {
        var g = transform.Find("model").GetChild(0);
        casco.SetActive(false);
        gorro.SetActive(false);
        bufanda.SetActive(false);
        cinturon.SetActive(false);
        puro.SetActive(false);
        bazoka.SetActive(false);
        // Writes back the pose captured in OnEnable. It undoes the maxi and mini scaling.
        transform.localScale = escalaInicio;
        transform.localPosition = posInicio;
        transform.localEulerAngles = rotInicial;
        martillo.SetActive(false);
        mesh.sharedMaterial = materialNormal;
        if (animGallina1)
        {
            animGallina1.gameObject.SetActive(false);
        }

        if (animGallina2)
        {
            animGallina2.gameObject.SetActive(false);
        }
        // Resets the type, so the next OnEnable applies no combined look unless tipo is set again
        // first.
        tipo = Powerup.TipoPowerup.gallina;
    }
}
