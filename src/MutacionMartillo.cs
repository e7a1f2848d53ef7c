/*
 * Manages the hammer powerup, which shows exactly one of four child models (normal, Thor, ice,
 * bomb) for each recognised type. MutarCon resolves a combination with another powerup: it either
 * hands that powerup to the base through CambiarPowerupBase and re-triggers the hammer, or it
 * turns the hammer into a combined type. It reports the result to the hands or the kart
 * configuration. CambiarAspecto hides every model and then shows and positions the one matching
 * the type. Thrown hammers style themselves once in Start and push their tipo into the attack
 * collider. Held hammers reapply tipo in OnEnable, and both kinds get their materials restored in
 * OnDisable.
 */
using UnityEngine;

public class MutacionMartillo : Mutacion
{
    /// <summary>
    /// Player pose for a thrown pocionmaxi hammer; only Start uses it, and the held pocionmaxi look
    /// in CambiarAspecto leaves the player's pose unchanged.
    /// </summary>
    private Vector3 posGrande = new Vector3(-0.07f, 0.2f, -0.19f);

    private Vector3 rotGrande = new Vector3(3.5f, 115.5f, 169.7f);

    private Vector3 posJugadorOffline = new Vector3(-0.288f, -0.107f, -0.083f);

    private Vector3 rotJugadorOffline = new Vector3(5.455f, 98.135f, 161.33f);

    /// <summary>
    /// Alternative models; CambiarAspecto hides all four before enabling the one for the current
    /// type.
    /// </summary>
    public GameObject martilloNormal;

    public GameObject martilloThor;

    public GameObject martilloHielo;

    public GameObject martilloBomba;

    /// <summary>
    /// Enabled, and given esDeIA, only for the brirero (Thor) combination.
    /// </summary>
    public MartilloThor martilloThorScript;

    public bool esDeIA;

    public Material oldMat;

    public Material fantasmal;

    public MeshRenderer[] meshes;

    /// <summary>
    /// First scale seen by the doubled pocionmaxi look. escalaGuardada keeps later calls from
    /// doubling an already doubled scale.
    /// </summary>
    private Vector3 escalaOriginal;

    private bool escalaGuardada;

    private void Start()
    {
        // Start begins with every model hidden; a type not handled below leaves the thrown hammer
        // invisible.
        martilloNormal.SetActive(false);
        martilloThor.SetActive(false);
        martilloHielo.SetActive(false);
        martilloBomba.SetActive(false);
        if (objetoLanzable)
        {
            // The reverse of the ice powerup: here the hammer's tipo is copied into the attack
            // collider, not read from it.
            ColliderAtaquePowerup component = base.transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>();
            component.tipo = tipo;
            switch (tipo)
            {
                case Powerup.TipoPowerup.martillo:
                    martilloNormal.SetActive(true);
                    break;
                case Powerup.TipoPowerup.martilloBrirero:
                    martilloThor.SetActive(true);
                    martilloThorScript.enabled = true;
                    martilloThorScript.esDeIA = esDeIA;
                    // Growth is only disabled here; CambiarAspecto destroys MartilloCrece instead.
                    GetComponent<MartilloCrece>().enabled = false;
                    // The IA Thor offset is the default pose; the ghost, left-handed and
                    // right-handed branches below replace it, and the IA branch keeps it and only
                    // sets the scale.
                    base.transform.localPosition = GameManager.instance.tOffsetMartilloDchaThorIA.localPosition;
                    base.transform.localEulerAngles = GameManager.instance.tOffsetMartilloDchaThorIA.localEulerAngles;
                    if (soyDeFantasma)
                    {
                        base.transform.localPosition = new Vector3(-0.00485f, -0.00357f, 0.00106f);
                        base.transform.localEulerAngles = new Vector3(-59.821f, -180.988f, 84.302f);
                        base.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                    }
                    else if (esDeIA)
                    {
                        base.transform.localScale = new Vector3(2f, 2f, 2f);
                    }
                    else if (Config.modoZurdo)
                    {
                        base.transform.localPosition = GameManager.instance.tOffsetMartilloIzdaThor.localPosition;
                        base.transform.localEulerAngles = GameManager.instance.tOffsetMartilloIzdaThor.localEulerAngles;
                        base.transform.localScale = GameManager.instance.tOffsetMartilloIzdaThor.localScale;
                    }
                    else
                    {
                        base.transform.localPosition = GameManager.instance.tOffsetMartilloDchaThor.localPosition;
                        base.transform.localEulerAngles = GameManager.instance.tOffsetMartilloDchaThor.localEulerAngles;
                        base.transform.localScale = GameManager.instance.tOffsetMartilloDchaThor.localScale;
                    }
                    break;
                case Powerup.TipoPowerup.martilloPocionmaxi:
                    martilloNormal.SetActive(true);
                    if (esDeIA)
                    {
                        base.transform.localPosition = new Vector3(-0.015f, 0.075f, -0.056f);
                        base.transform.localEulerAngles = new Vector3(72.95f, -76.59f, 0.27f);
                    }
                    else if (!esJugador)
                    {
                        base.transform.localPosition = new Vector3(0.3f, -0.09f, -0.14f);
                        base.transform.localEulerAngles = new Vector3(28.852f, 4.575f, 161.741f);
                    }
                    else
                    {
                        base.transform.localPosition = posGrande;
                        base.transform.localEulerAngles = rotGrande;
                    }
                    // Growth is handled by MartilloCrece with a doubled multiplier rather than by
                    // scaling the transform directly.
                    GetComponent<MartilloCrece>().multiplicador = 2f;
                    break;
                case Powerup.TipoPowerup.martilloHielo:
                    martilloHielo.SetActive(true);
                    break;
                case Powerup.TipoPowerup.martilloBazoka:
                    martilloBomba.SetActive(true);
                    break;
                case Powerup.TipoPowerup.martilloEscudo:
                    {
                        martilloNormal.SetActive(true);
                        // CambiarAspecto supplies the ghost material. The thrower's shield is
                        // applied only when the collider knows the thrower's CollisionesCoche.
                        CambiarAspecto(tipo);
                        if ((bool)component.colisionesCocheDelLanzador)
                        {
                            component.colisionesCocheDelLanzador.AplicarEscudo(true, Powerup.TipoPowerup.martilloEscudo);
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Resolves a combination with the held hammer. Each branch reports to movimientoManos if
    /// present, otherwise to configuracionKart. Unlike the ice version, the combined-type branches
    /// also call CambiarPowerupBase with the combined type; values not listed do nothing.
    /// </summary>
    public override void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart)
    {
        switch (powerupConElQueMuto)
        {
            // The other powerup becomes the base, the hammer is triggered again, and the caller
            // receives martillo; platano follows the same pattern.
            case Powerup.TipoPowerup.gallina:
                CambiarPowerupBase(Powerup.TipoPowerup.gallina, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.martillo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.martillo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.martillo;
                break;
            // Pocionmini gives an escudo base and triggers the escudoMartilloPocionmini variant,
            // which is returned to the caller.
            case Powerup.TipoPowerup.pocionmini:
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoMartilloPocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoMartilloPocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoMartilloPocionmini;
                break;
            // This case and pocionmaxi do not call CambiarAspecto, so the visible model is not
            // changed by MutarCon here; brirero, bazoka and hielo do refresh it. tipo changes only
            // when esJugador is true.
            case Powerup.TipoPowerup.escudo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.martilloEscudo;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.martilloEscudo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.martilloEscudo;
                }
                CambiarPowerupBase(Powerup.TipoPowerup.martilloEscudo, movimientoManos, configuracionKart);
                break;
            case Powerup.TipoPowerup.platano:
                CambiarPowerupBase(Powerup.TipoPowerup.platano, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.martillo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.martillo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.martillo;
                break;
            case Powerup.TipoPowerup.brirero:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.martilloBrirero;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.martilloBrirero);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.martilloBrirero;
                }
                CambiarPowerupBase(Powerup.TipoPowerup.martilloBrirero, movimientoManos, configuracionKart);
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.martilloPocionmaxi;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.martilloPocionmaxi);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.martilloPocionmaxi;
                }
                CambiarPowerupBase(Powerup.TipoPowerup.martilloPocionmaxi, movimientoManos, configuracionKart);
                break;
            // Hammer plus hammer becomes tocho in the base and the hand, but the ref argument is
            // not rewritten, so the caller's value stays martillo.
            case Powerup.TipoPowerup.martillo:
                CambiarPowerupBase(Powerup.TipoPowerup.tocho, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.tocho);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.tocho;
                }
                break;
            case Powerup.TipoPowerup.bazoka:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.martilloBazoka;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.martilloBazoka);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.martilloBazoka;
                }
                CambiarPowerupBase(Powerup.TipoPowerup.martilloBazoka, movimientoManos, configuracionKart);
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.hielo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.martilloHielo;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.martilloHielo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.martilloHielo;
                }
                CambiarPowerupBase(Powerup.TipoPowerup.martilloHielo, movimientoManos, configuracionKart);
                CambiarAspecto(powerupConElQueMuto);
                break;
        }
    }

    /// <summary>
    /// Accepts the plain or the combined type. Hiding all models first means each call leaves at
    /// most one visible. Unlike the ice version, it does not write tipo.
    /// </summary>
    public override void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto)
    {
        martilloNormal.SetActive(false);
        martilloThor.SetActive(false);
        martilloHielo.SetActive(false);
        martilloBomba.SetActive(false);
        switch (powerupConElQueMuto)
        {
            case Powerup.TipoPowerup.martillo:
                martilloNormal.SetActive(true);
                break;
            case Powerup.TipoPowerup.pocionmaxi:
            case Powerup.TipoPowerup.martilloPocionmaxi:
                martilloNormal.SetActive(true);
                // A held hammer grows through MartilloCrece. A ghost copy or one in a powerup box
                // is scaled directly instead. For example, with an original scale of 0.5 each call
                // sets 1.0, because the saved scale is reused.
                if (!soyDeFantasma && !enCajaPowerup)
                {
                    GetComponent<MartilloCrece>().multiplicador = 2f;
                }
                else
                {
                    if (!escalaGuardada)
                    {
                        escalaOriginal = base.transform.localScale;
                        escalaGuardada = true;
                    }
                    base.transform.localScale = escalaOriginal * 2f;
                }
                // IA and non-player hammers get fixed poses; a player's held hammer keeps its
                // current pose.
                if (esDeIA)
                {
                    base.transform.localPosition = new Vector3(-0.015f, 0.075f, -0.056f);
                    base.transform.localEulerAngles = new Vector3(72.95f, -76.59f, 0.27f);
                }
                else if (!esJugador)
                {
                    base.transform.localPosition = new Vector3(0.3f, -0.09f, -0.14f);
                    base.transform.localEulerAngles = new Vector3(28.852f, 4.575f, 161.741f);
                }
                break;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.martilloBrirero:
                martilloThor.SetActive(true);
                if ((bool)martilloThorScript)
                {
                    martilloThorScript.enabled = true;
                    martilloThorScript.esDeIA = esDeIA;
                }
                // Object.Destroy takes effect at the end of the frame, and the component is gone
                // for later calls on this object.
                if ((bool)GetComponent<MartilloCrece>())
                {
                    Object.Destroy(GetComponent<MartilloCrece>());
                }
                // A hammer in a powerup box keeps its box pose and scale, unless it belongs to a
                // ghost or an IA.
                if (!enCajaPowerup)
                {
                    base.transform.localPosition = GameManager.instance.tOffsetMartilloDchaThorIA.localPosition;
                    base.transform.localEulerAngles = GameManager.instance.tOffsetMartilloDchaThorIA.localEulerAngles;
                }
                // The ghost pose and scale take priority. An IA hammer keeps the IA Thor offset
                // set above and only has its scale set to 2.
                if (soyDeFantasma)
                {
                    base.transform.localPosition = new Vector3(-0.00485f, -0.00357f, 0.00106f);
                    base.transform.localEulerAngles = new Vector3(-59.821f, -180.988f, 84.302f);
                    base.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                }
                else if (esDeIA)
                {
                    base.transform.localScale = new Vector3(2f, 2f, 2f);
                }
                else if (!enCajaPowerup)
                {
                    if (Config.modoZurdo)
                    {
                        base.transform.localPosition = GameManager.instance.tOffsetMartilloIzdaThor.localPosition;
                        base.transform.localEulerAngles = GameManager.instance.tOffsetMartilloIzdaThor.localEulerAngles;
                        base.transform.localScale = GameManager.instance.tOffsetMartilloIzdaThor.localScale;
                    }
                    else
                    {
                        base.transform.localPosition = GameManager.instance.tOffsetMartilloDchaThor.localPosition;
                        base.transform.localEulerAngles = GameManager.instance.tOffsetMartilloDchaThor.localEulerAngles;
                        base.transform.localScale = GameManager.instance.tOffsetMartilloDchaThor.localScale;
                    }
                }
                break;
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.martilloHielo:
                martilloHielo.SetActive(true);
                break;
            // The ghost material is never reverted by a later CambiarAspecto call; only OnDisable
            // puts oldMat back.
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.martilloEscudo:
                {
                    martilloNormal.SetActive(true);
                    for (int i = 0; i < meshes.Length; i++)
                    {
                        meshes[i].sharedMaterial = fantasmal;
                    }
                    break;
                }
            case Powerup.TipoPowerup.bazoka:
            case Powerup.TipoPowerup.martilloBazoka:
                martilloBomba.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Only held hammers replay their stored tipo; thrown ones were styled once in Start.
    /// </summary>
    private void OnEnable()
    {
        if (!objetoLanzable)
        {
            CambiarAspecto(tipo);
        }
    }

    /// <summary>
    /// Runs for held and thrown hammers alike, undoing the ghost material from the escudo
    /// combination.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].sharedMaterial = oldMat;
        }
    }
}
