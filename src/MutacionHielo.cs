/*
 * Manages the ice powerup's look and state as it combines with other powerups, both while held and
 * after it is thrown. MutarCon decides the result of a combination. It either hands the other
 * powerup to the base through CambiarPowerupBase and re-triggers ice, or it turns the ice into a
 * combined type. It reports the result to the player's hands or, failing that, to the kart
 * configuration. CambiarAspecto applies the visual side of the combined type and records it in
 * tipo. For held ice, OnEnable reapplies that look and OnDisable undoes it. LerpEscala animates
 * the growth used by the pocionmaxi combination.
 */
using System.Collections;
using UnityEngine;

public class MutacionHielo : Mutacion
{
    /// <summary>
    /// Tint of the model's first material, cached in Awake. OnDisable writes it back to undo the
    /// red brirero tint, and the red tint copies its alpha.
    /// </summary>
    private Color colorNormal1;

    /// <summary>
    /// Scratch color reused for the red tint; only r, g, b and a are ever written to it.
    /// </summary>
    private Color tempColor;

    public GameObject[] hielitos;

    [HideInInspector]
    public float fuerza;

    [HideInInspector]
    public Vector3 vectorLanzamiento;

    /// <summary>
    /// Reference scale copied from GameManager's tOffsetHieloDcha. It is the value OnDisable
    /// restores and the starting point of every LerpEscala run, whatever the object's current scale
    /// is.
    /// </summary>
    private Vector3 escalaInicio;

    /// <summary>
    /// Filled in Start only when a GameManager exists; otherwise these stay at zero, and that is
    /// what OnDisable writes back.
    /// </summary>
    private Vector3 posIni;

    private Vector3 rotIni;

    /// <summary>
    /// Held pose for the pocionmaxi look. The non-IA pair is used when esJugador is true and the IA
    /// pair otherwise; the two rotations are identical, so only the positions differ.
    /// </summary>
    private Vector3 posGrande = new Vector3(-0.201f, 0.027f, 0.026f);

    private Vector3 rotGrande = new Vector3(26.29f, -47.078f, -124.117f);

    private Vector3 posGrandeIA = new Vector3(-0.04f, -0.066f, 0.113f);

    private Vector3 rotGrandeIA = new Vector3(26.29f, -47.078f, -124.117f);

    /// <summary>
    /// When false, the pocionmaxi look neither moves nor grows the ice, in Start and in
    /// CambiarAspecto alike, but tipo is still set.
    /// </summary>
    public bool hacerLerp = true;

    public Transform hieloModel;

    public Material fantasmal;

    public Material oldMat;

    /// <summary>
    /// Renderers that get the fantasmal material for the escudo combination and get oldMat back in
    /// OnDisable.
    /// </summary>
    public MeshRenderer[] meshes;

    private void Awake()
    {
        // Reading materials gives this renderer its own material instances, so later tints affect
        // only this object. Awake runs before OnEnable, so the original color is cached before any
        // tint is applied.
        colorNormal1 = hieloModel.GetComponent<MeshRenderer>().materials[0].color;
    }

    private void Start()
    {
        // Without a GameManager nothing is set up: pose and scale are not captured and a thrown
        // copy keeps its default look.
        if (!(bool)GameManager.instance)
        {
            return;
        }
        posIni = base.transform.localPosition;
        rotIni = base.transform.localEulerAngles;
        escalaInicio = GameManager.instance.tOffsetHieloDcha.localScale;
        // A thrown copy does not use its own tipo; it reads the type from the attack collider on
        // its "collider-trigger" child and styles itself to match.
        if (objetoLanzable)
        {
            ColliderAtaquePowerup colliderAtaquePowerup = base.transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>();
            tipo = colliderAtaquePowerup.tipo;
            switch (tipo)
            {
                // Red tint that keeps the original alpha, so a translucent model stays
                // translucent.
                case Powerup.TipoPowerup.hieloBrirero:
                    tempColor.r = 1f;
                    tempColor.g = 0f;
                    tempColor.b = 0f;
                    tempColor.a = colorNormal1.a;
                    hieloModel.GetComponent<MeshRenderer>().materials[0].color = tempColor;
                    break;
                // Grows toward a flat 16 on each axis (LerpEscala with lanzable true) and starts
                // the collider's DestruirObjeto coroutine with 12f.
                case Powerup.TipoPowerup.hieloPocionmaxi:
                    if (hacerLerp)
                    {
                        StartCoroutine(LerpEscala(true));
                    }
                    StartCoroutine(colliderAtaquePowerup.DestruirObjeto(12f));
                    break;
                // Ghost material, plus a move of the whole hierarchy to the "SueloYCoches" layer,
                // which changes what the thrown ice collides with.
                case Powerup.TipoPowerup.hieloEscudo:
                    {
                        for (int i = 0; i < meshes.Length; i++)
                        {
                            meshes[i].sharedMaterial = fantasmal;
                        }
                        Utils.SetLayerRecursively(base.gameObject, LayerMask.NameToLayer("SueloYCoches"));
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Combines the held ice with the powerup in powerupConElQueMuto. Every branch reports to
    /// movimientoManos when it is present (the Unity bool check also rejects a destroyed object)
    /// and otherwise to configuracionKart, which must then be non-null. Some branches rewrite the
    /// ref argument so the caller learns the resulting type; values not listed do nothing.
    /// </summary>
    public override void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart)
    {
        switch (powerupConElQueMuto)
        {
            // The other powerup replaces the base through CambiarPowerupBase, ice is triggered
            // again, and the caller receives hielo. Platano, martillo (passed to the base as
            // martilloHielo) and bazoka follow the same pattern.
            case Powerup.TipoPowerup.gallina:
                CambiarPowerupBase(Powerup.TipoPowerup.gallina, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.hielo;
                break;
            // Combined types (brirero, escudo, pocionmaxi) keep the ref argument unchanged. tipo
            // is updated only when esJugador is true, but CambiarAspecto below sets tipo from the
            // argument anyway.
            case Powerup.TipoPowerup.brirero:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.hieloBrirero;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.hieloBrirero);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.hieloBrirero;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.escudo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.hieloEscudo;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.hieloEscudo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.hieloEscudo;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.platano:
                CambiarPowerupBase(Powerup.TipoPowerup.platano, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.hielo;
                break;
            // Pocionmini gives an escudo base and triggers the escudoHieloPocionmini variant,
            // which is also returned to the caller.
            case Powerup.TipoPowerup.pocionmini:
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoHieloPocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoHieloPocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoHieloPocionmini;
                break;
            case Powerup.TipoPowerup.pocionmaxi:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.hieloPocionmaxi;
                }
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.hieloPocionmaxi);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.hieloPocionmaxi;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.martillo:
                CambiarPowerupBase(Powerup.TipoPowerup.martilloHielo, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.hielo;
                break;
            case Powerup.TipoPowerup.bazoka:
                CambiarPowerupBase(Powerup.TipoPowerup.bazoka, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.hielo);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.hielo;
                break;
            // Ice plus ice becomes tocho, both in the base and in the hand, and is returned as
            // tocho.
            case Powerup.TipoPowerup.hielo:
                CambiarPowerupBase(Powerup.TipoPowerup.tocho, movimientoManos, configuracionKart);
                if ((bool)movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.tocho);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.tocho;
                }
                powerupConElQueMuto = Powerup.TipoPowerup.tocho;
                break;
        }
    }

    /// <summary>
    /// Accepts either the plain powerup or the already combined type, so MutarCon (plain) and
    /// OnEnable (stored tipo) can share it. For each handled case it ends by storing the combined
    /// type in tipo.
    /// </summary>
    public override void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto)
    {
        switch (powerupConElQueMuto)
        {
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.hieloBrirero:
                tempColor.r = 1f;
                tempColor.g = 0f;
                tempColor.b = 0f;
                tempColor.a = colorNormal1.a;
                hieloModel.GetComponent<MeshRenderer>().materials[0].color = tempColor;
                tipo = Powerup.TipoPowerup.hieloBrirero;
                break;
            case Powerup.TipoPowerup.pocionmaxi:
            case Powerup.TipoPowerup.hieloPocionmaxi:
                // activeSelf only checks this object's own flag. The inner activeInHierarchy check
                // is also needed because Unity cannot start a coroutine on an object inside an
                // inactive parent.
                if (base.transform.gameObject.activeSelf && hacerLerp)
                {
                    if (esJugador)
                    {
                        base.transform.localPosition = posGrande;
                        base.transform.localEulerAngles = rotGrande;
                    }
                    else
                    {
                        base.transform.localPosition = posGrandeIA;
                        base.transform.localEulerAngles = rotGrandeIA;
                    }
                    // The pose is applied even when the parent is inactive; only the growth is
                    // skipped.
                    if (base.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(LerpEscala(false));
                    }
                }
                tipo = Powerup.TipoPowerup.hieloPocionmaxi;
                break;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.hieloEscudo:
                {
                    for (int i = 0; i < meshes.Length; i++)
                    {
                        meshes[i].sharedMaterial = fantasmal;
                    }
                    tipo = Powerup.TipoPowerup.hieloEscudo;
                    break;
                }
        }
    }

    /// <summary>
    /// For held ice, this restores the reference scale and then replays the look stored in tipo.
    /// For example, a pocionmaxi ice that is re-enabled grows again from escalaInicio to 1.7 times
    /// that scale.
    /// </summary>
    private void OnEnable()
    {
        if (!objetoLanzable && (bool)GameManager.instance)
        {
            escalaInicio = GameManager.instance.tOffsetHieloDcha.localScale;
            base.transform.localScale = escalaInicio;
            CambiarAspecto(tipo);
        }
    }

    /// <summary>
    /// Held ice goes back to plain hielo with its cached color, scale and pose, so it can be
    /// reused. The material reset below also runs for thrown copies.
    /// </summary>
    private void OnDisable()
    {
        if (!objetoLanzable)
        {
            hieloModel.GetComponent<MeshRenderer>().materials[0].color = colorNormal1;
            base.transform.localScale = escalaInicio;
            base.transform.localPosition = posIni;
            base.transform.localEulerAngles = rotIni;
            tipo = Powerup.TipoPowerup.hielo;
        }
        for (int i = 0; i < meshes.Length; i++)
        {
            meshes[i].sharedMaterial = oldMat;
        }
    }

    /// <summary>
    /// Scales from escalaInicio to either 1.7 times it (held) or 16 on each axis (thrown). It stops
    /// early if the object becomes inactive in the hierarchy.
    /// </summary>
    private IEnumerator LerpEscala(bool lanzable)
    {
        if (!base.gameObject.activeInHierarchy)
        {
            yield break;
        }
        float t = 0f;
        Vector3 escalaInicial = escalaInicio;
        // With escalaInicio (1,1,1), the held target is (1.7,1.7,1.7) and the thrown target is
        // (16,16,16), which does not depend on the starting scale.
        Vector3 escalaFinal = ((!lanzable) ? (escalaInicio * 1.7f) : (Vector3.one * 16f));
        while (t < 1f)
        {
            if (!base.gameObject.activeInHierarchy)
            {
                yield break;
            }
            // t advances at twice real time, so the growth takes about half a second. At 60 fps
            // that is about 0.033 per frame, or roughly 30 frames.
            t += Time.deltaTime * 2f;
            if (t > 2f)
            {
                t = 1f;
            }
            // On the last frame t may slightly exceed 1; Vector3.Lerp clamps t, so the final scale
            // is exactly escalaFinal.
            base.transform.localScale = Vector3.Lerp(escalaInicial, escalaFinal, t);
            yield return null;
        }
    }
}
