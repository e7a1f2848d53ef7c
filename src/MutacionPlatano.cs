/*
 * Manages the platano powerup object and what happens when a second powerup is combined with it.
 * MutarCon either hands off through CambiarPowerupBase and MutarPorTrigger, or keeps the banana,
 * records a combined type such as platanoEscudo and calls CambiarAspecto. CambiarAspecto tints the
 * mesh red, replaces the banana with a cloud that receives tipo, or doubles the scale. On
 * objetoLanzable objects, Start applies the look for the combined type and LerpEscala grows the
 * object; on the others, OnEnable replays tipo and OnDisable undoes every change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MutacionPlatano : Mutacion
{
    
    /// <summary>
    /// Baseline scale, captured in Start and again in OnEnable; the maxi potion look doubles it.
    /// </summary>
    Vector3 scale;
    Color colorNormal = new Color(156, 156, 156, 255);

    [HideInInspector]
    public Vector3 vectorLanzamiento;
    [HideInInspector]
    public float fuerza;

    /// <summary>
    /// Captured in OnEnable and restored in OnDisable, before posInicial is written over it.
    /// </summary>
    Vector3 normalPos;
    public Collider[] colisiones;
    /// <summary>
    /// Material put back on mesh in OnDisable, undoing the red tint.
    /// </summary>
    public Material oldMat;

    public Material fantasmal;
    public MeshRenderer mesh;
    public GameObject nube;
    public Transform platanoModel;

    /// <summary>
    /// Positions used with the doubled scale when objetoLanzable is not set, chosen by esJugador.
    /// </summary>
    Vector3 posGrande = new Vector3(0.091f, -0.222f, -0.123f);
    Vector3 posGrandeIA = new Vector3(-0.0055f, 0.0334f, 0.0213f);
    Vector3 posInicial;

    public gestorNubePowerup gestorNube;

    public GameObject electricidad;
    public Material matRojo;

    void Start()
    {
        normalPos = transform.localPosition;
        scale = transform.localScale;
        posInicial = transform.localPosition;
        // mesh is fetched here from platanoModel, replacing any inspector value, so platanoModel
        // must be assigned.
        mesh = platanoModel.GetComponent<MeshRenderer>();
        if (objetoLanzable)
        {
            // The combined type is read from the ColliderAtaquePowerup on the child named
            // collider-trigger.
            tipo = transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>().tipo;
            switch (tipo)
            {
                case Powerup.TipoPowerup.platanoPocionmaxi:
                    // Removes the Recoger child, which must exist, then grows to fifteen times the
                    // scale, or five times inside a powerup box.
                    Destroy(transform.Find("Recoger").gameObject);
                    StartCoroutine(LerpEscala(15));
                    break;
                case Powerup.TipoPowerup.platanoEscudo:
                // These combinations need no extra setup on an objetoLanzable object.
                case Powerup.TipoPowerup.platanoMartillo:
                case Powerup.TipoPowerup.platanoHielo:
                    break;

                case Powerup.TipoPowerup.platanoBrirero:
                    TrailRenderer trail = transform.Find("Trail").GetComponent<TrailRenderer>();
                    trail.startColor = Color.red;
                    trail.endColor = Color.red;
                    // Trigger sphere radius is set to 0.75 for this combination only.
                    transform.Find("collider-trigger").GetComponent<SphereCollider>().radius = 0.75f;
                    Destroy(transform.Find("Recoger").gameObject);
                    electricidad.SetActive(true);
                    mesh.sharedMaterial = matRojo;
                    // Grows to 2.8 times, for example scale 1 to 2.8, unless enCajaPowerup forces
                    // five.
                    StartCoroutine(LerpEscala(2.8f));

                    for (int i = 0; i < platanoModel.childCount; i++)
                    {
                        mesh.sharedMaterial = matRojo;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// brirero, escudo, pocionmaxi, martillo and hielo keep the banana with a combined platano
    /// type. gallina and bazoka hand off with MutarPorTrigger(platano), pocionmini hands off as
    /// escudo with escudoPlatanoPocionmini, and a second platano gives tocho. The ref argument is
    /// overwritten only in the hand-off and tocho branches, and CambiarAspecto receives the raw
    /// second type.
    /// </summary>
    public override void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart)
    {
        switch (powerupConElQueMuto)
        {
            case Powerup.TipoPowerup.gallina:
                CambiarPowerupBase(Powerup.TipoPowerup.gallina, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.platano);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.platano);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.platano;

                break;
            case Powerup.TipoPowerup.brirero:

                // tipo changes only when esJugador is set; the brirero look just tints the mesh
                // and leaves tipo alone.
                if (esJugador)
                {

                    tipo = Powerup.TipoPowerup.platanoBrirero;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.platanoBrirero);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.platanoBrirero;
                }
                CambiarAspecto(powerupConElQueMuto);
                break;
            case Powerup.TipoPowerup.escudo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.platanoEscudo;
                }

                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.platanoEscudo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.platanoEscudo;
                }
                // For escudo, martillo and hielo, CambiarAspecto also sets tipo itself, regardless
                // of esJugador, because the cloud needs the combined type.
                CambiarAspecto(powerupConElQueMuto);


                break;
            case Powerup.TipoPowerup.platano:
                // Two bananas give tocho, written straight into the slot.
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
            case Powerup.TipoPowerup.pocionmini:
                CambiarPowerupBase(Powerup.TipoPowerup.escudo, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.escudoPlatanoPocionmini);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.escudoPlatanoPocionmini);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.escudoPlatanoPocionmini;

                break;
            case Powerup.TipoPowerup.pocionmaxi:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.platanoPocionmaxi;
                }
                // The pocionmaxi look sets tipo to platanoPocionmaxi whatever esJugador is.
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.platanoPocionmaxi);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.platanoPocionmaxi;
                }

                break;
            case Powerup.TipoPowerup.martillo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.platanoMartillo;
                }
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.platanoMartillo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.platanoMartillo;
                }

                break;
            case Powerup.TipoPowerup.bazoka:
                CambiarPowerupBase(Powerup.TipoPowerup.bazoka, movimientoManos, configuracionKart);
                if (movimientoManos)
                {
                    movimientoManos.MutarPorTrigger(Powerup.TipoPowerup.platano);
                }
                else
                {
                    configuracionKart.MutarPorTrigger(Powerup.TipoPowerup.platano);
                }
                powerupConElQueMuto = Powerup.TipoPowerup.platano;

                break;
            case Powerup.TipoPowerup.hielo:
                if (esJugador)
                {
                    tipo = Powerup.TipoPowerup.platanoHielo;
                }
                CambiarAspecto(powerupConElQueMuto);
                if (movimientoManos)
                {
                    movimientoManos.SetPowerupActual(Powerup.TipoPowerup.platanoHielo);
                }
                else
                {
                    configuracionKart.miColisionesCoche.powerupIAActualMano = Powerup.TipoPowerup.platanoHielo;
                }

                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Accepts the raw second type or the combined platano type, so MutarCon and OnEnable reach the
    /// same branch. Other types leave the object unchanged.
    /// </summary>
    public override void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto)
    {
        switch (powerupConElQueMuto)
        {
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.platanoBrirero:
                mesh.sharedMaterial = matRojo;
                break;
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.platanoEscudo:
            case Powerup.TipoPowerup.martillo:
            case Powerup.TipoPowerup.platanoMartillo:
            case Powerup.TipoPowerup.hielo:
            case Powerup.TipoPowerup.platanoHielo:
                // Raw types are mapped to their combined tipo. A combined input such as
                // platanoHielo matches none of these tests, so tipo must already hold it, as when
                // OnEnable replays tipo.
                if (powerupConElQueMuto == Powerup.TipoPowerup.escudo)
                {
                    tipo = Powerup.TipoPowerup.platanoEscudo;
                }
                else if (powerupConElQueMuto == Powerup.TipoPowerup.martillo)
                {
                    tipo = Powerup.TipoPowerup.platanoMartillo;
                }
                else if (powerupConElQueMuto == Powerup.TipoPowerup.hielo)
                {
                    tipo = Powerup.TipoPowerup.platanoHielo;
                }

                gestorNubePowerup gestorNubePowerup = nube.GetComponent<gestorNubePowerup>();
                // Copied after the mapping, so a raw escudo reaches the cloud as platanoEscudo.
                gestorNubePowerup.tipo = tipo;

                nube.SetActive(true);

                platanoModel.gameObject.SetActive(false);


                // The hand animators switch from Platano to Nube only when the cloud's cochePhoton
                // exists, is soyJugador and Config.tipoControl is soloCabeza. The local and remote
                // right hands are set alike.
                if (gestorNubePowerup.cochePhoton && gestorNubePowerup.cochePhoton.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
                {
                    GameManager.instance.movimientoManos.manoRaymanDcha.miAnimator.SetBool("Nube", true);
                    GameManager.instance.movimientoManos.manoRaymanDcha.miAnimator.SetBool("Platano", false);
                    GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.miAnimator.SetBool("Nube", true);
                    GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.miAnimator.SetBool("Platano", false);

                }
                break;
            case Powerup.TipoPowerup.pocionmaxi:
            case Powerup.TipoPowerup.platanoPocionmaxi:
                // objetoLanzable objects keep their position and only get the doubled scale.
                if (!objetoLanzable)
                {
                    if (esJugador)
                    {
                        transform.localPosition = posGrande;
                    }
                    else
                    {
                        transform.localPosition = posGrandeIA;
                    }
                }
                // Doubled from the baseline, so repeated calls keep the same size.
                transform.localScale = scale * 2;
                tipo = Powerup.TipoPowerup.platanoPocionmaxi;
                break;
            default:
                break;
        }
    }

    void OnEnable()
    {
        if (!objetoLanzable)
        {

            normalPos = transform.localPosition;
            scale = transform.localScale;
            // Position and scale are captured before tipo is replayed, so the doubled scale comes
            // from the undoubled value.
            CambiarAspecto(tipo);
        }
    }

    void OnDisable()
    {
        if (!objetoLanzable)
        {
            // Undoes each CambiarAspecto branch and resets tipo to plain platano, which matches no
            // look branch on the next OnEnable.
            nube.SetActive(false);
            platanoModel.gameObject.SetActive(true);
            // Checked for null because mesh is only fetched in Start.
            if (mesh != null)
                mesh.sharedMaterial = oldMat;
            transform.localPosition = normalPos;
            transform.localScale = scale;
            tipo = Powerup.TipoPowerup.platano;
        }
        // Runs for every object; when objetoLanzable is not set, it replaces the normalPos written
        // above with the position from Start.
        transform.localPosition = posInicial;
    }

    /// <summary>
    /// Scales from the current size to multiplicador times it. With enCajaPowerup set, the target
    /// is five times and the object is raised 0.35 once before the loop.
    /// </summary>
    IEnumerator LerpEscala(float multiplicador = 1)
    {
        float t = 0;
        Vector3 escalaInicial = transform.localScale;
        Vector3 escalaFinal = transform.localScale * multiplicador;
        if (enCajaPowerup)
        {
            escalaFinal = transform.localScale * 5;
            transform.localPosition += new Vector3(00f, 0.35f, 0f);
        }

        while (t < 1)
        {
            // Adding twice deltaTime per frame takes about half a second to pass 1, and
            // Vector3.Lerp clamps t so the last frame hits the target exactly.
            t += Time.deltaTime * 2f;
            if (t > 2)
            {
                t = 1;
            }
            transform.localScale = Vector3.Lerp(escalaInicial, escalaFinal, t);
            yield return null;
        }

    }
}
