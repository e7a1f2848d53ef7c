/*
 * Shows on a power-up box which item would combine with the one the player is holding.
 * MirarQuePowerupMostrar first clears every icon through ApagarPowerups. It then reads the held
 * type from GameManager, the per-race fusion flag and item list from Config, and the unlock state
 * from PlayerProgreso. It may rewrite caja.tipoPowerup so the box differs from the held item,
 * enables the matching model and moves tuboRetractil to a height set per item. A question mark
 * takes the item's place when nothing is held, the race has fusions off, or the held type has no
 * fusion.
 */
using Progreso;
using UnityEngine;

public class PonerFusionCorrectaEnCajaPwrup : MonoBehaviour
{
    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.5f);
    public Powerup caja;
    public Transform tuboRetractil;
    public GameObject pocimaMaxi;
    public GameObject gallina;
    public GameObject lata;
    public GameObject pocimaMini;
    public GameObject platano;
    public GameObject martillo;
    public GameObject bazoka;
    public GameObject hielo;
    public GameObject escudo;
    public GameObject interrogante;
    public GameObject jaula;

    /// <summary>
    /// Does nothing while GameManager has no movimientoManos object, so the icons already shown
    /// stay as they are.
    /// </summary>
    public void MirarQuePowerupMostrar(Powerup powerup = null)
    {
        if (GameManager.instance.movimientoManos)
        {           
            // Clearing first leaves at most one item model plus the cage visible after this call,
            // or the question mark alone.
            ApagarPowerups();

            // Config.numeroActualDeCarrera is one-based, hence the -1 when indexing the per-race
            // arrays.
            if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno && Config.carreraConFusiones[Config.numeroActualDeCarrera - 1])
            {
                // Casting the enum compares its underlying value. These types return early with
                // only the question mark shown and the tube at the default height.
                if ((int)GameManager.instance.movimientoManos.PowerupActualEnMano >= 9) // a partir de este numero son los x2 y los x3 y no tienen fusion
                {
                    tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                    interrogante.SetActive(true);
                    return;
                }

                // When the box holds the same type as the hand, another type is picked from the
                // race list so the pair is two distinct items. With a single-entry list the box
                // keeps the same type.
                if (GameManager.instance.movimientoManos.PowerupActualEnMano == caja.tipoPowerup)
                {
                    if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length > 1) // si hay mas de uno en la carrera, pues elijo otro
                    {
                        // Random.Range with int arguments excludes the upper bound, so the start
                        // index runs from 0 to Length - 2.
                        int i = Random.Range(0, Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length - 1);
                        caja.tipoPowerup = Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][i];

                        // Walks forward from i, wrapping to 0 after the last entry, until an entry
                        // differs from the held type. Example: with list {platano, hielo, escudo},
                        // hand platano and i = 0, the first pick is platano, so i becomes 1 and
                        // the box gets hielo.
                        while (caja.tipoPowerup == GameManager.instance.movimientoManos.PowerupActualEnMano)
                        {
                            if (i < Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length - 1)
                            {
                                i++;
                            }
                            else
                            {
                                i = 0;
                            }

                            caja.tipoPowerup = Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][i];
                        }
                    }
                }

                // The cage is shown on top of the item model, not in place of it, while the fusion
                // of the held and box types is still locked for the player.
                if (!PlayerProgreso.instance.TengoDesbloqueadaLaFusionDeEStePowerup(Powerup.SaberLaFusionQueDa(GameManager.instance.movimientoManos.PowerupActualEnMano, caja.tipoPowerup)))
                {
                    jaula.SetActive(true);
                }

                // Each case enables one model and sets the tube's local Y. pocionmini, martillo
                // and hielo use their own heights, and the rest use -1.85. A type with no case
                // leaves only the cage, if it was shown, and leaves the tube where it was.
                switch (caja.tipoPowerup)
                {
                    case Powerup.TipoPowerup.pocionmaxi:
                        pocimaMaxi.SetActive(true);
                        tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                        break;

                    case Powerup.TipoPowerup.gallina:
                        gallina.SetActive(true);
                        tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                        break;

                    case Powerup.TipoPowerup.brirero:
                        tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                        lata.SetActive(true);
                        break;

                    case Powerup.TipoPowerup.pocionmini:
                        tuboRetractil.localPosition = new Vector3(0.025f, -1.58f, -0.001f);
                        pocimaMini.SetActive(true);
                        break;

                    case Powerup.TipoPowerup.platano:
                        tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                        platano.SetActive(true);
                        break;

                    case Powerup.TipoPowerup.martillo:
                        tuboRetractil.localPosition = new Vector3(0.025f, -0.4f, -0.001f);
                        martillo.SetActive(true);
                        break;

                    case Powerup.TipoPowerup.bazoka:
                        tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                        bazoka.SetActive(true);
                        break;

                    case Powerup.TipoPowerup.hielo:
                        tuboRetractil.localPosition = new Vector3(0.025f, -0.75f, -0.001f);
                        hielo.SetActive(true);
                        break;

                    case Powerup.TipoPowerup.escudo:
                        tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                        escudo.SetActive(true);
                        break;
                }
            }
            else
            {
                // Reached when nothing is held or the current race has fusions disabled.
                tuboRetractil.localPosition = new Vector3(0.025f, -1.85f, -0.001f);
                interrogante.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides all eleven icon objects, including the cage and the question mark, and is called at
    /// the start of MirarQuePowerupMostrar.
    /// </summary>
    public void ApagarPowerups()
    {
        escudo.SetActive(false);
        hielo.SetActive(false);
        bazoka.SetActive(false);
        martillo.SetActive(false);
        platano.SetActive(false);
        pocimaMini.SetActive(false);
        lata.SetActive(false);
        gallina.SetActive(false);
        pocimaMaxi.SetActive(false);
        jaula.SetActive(false);
        interrogante.SetActive(false);
    }
}
