/*
 * Serves sprite lookups for other menu code. Accessory and car card images come from the car
 * platforms of the ControladorSeleccionCoches on the "Plataformas" object, and circuit images come
 * from ControladorMenu. Fusion cards draw on arrays assigned in the inspector. Awake caches both
 * controllers, so no lookup may be called before this component has awoken, and both objects must
 * exist in the scene by then.
 */
using UnityEngine;

public class ReferenciasSprites : MonoBehaviour
{
    #region EVENTS

    private void Awake()
    {
        // GameObject.Find matches the name exactly and searches only active objects, so the
        // "Plataformas" object must be active when this runs.
        selectorCoches = GameObject.Find("Plataformas").GetComponent<ControladorSeleccionCoches>();
        controladorMenu = GetComponent<ControladorMenu>();
    }
    #endregion
    #region PUBLIC FUNC

    /// <summary>
    /// Splits the id into a car and a level, then returns that level's card from the first platform
    /// whose idCoche matches. It returns null when no platform matches.
    /// </summary>
    public Sprite GetSpriteAccesorio(int idAccesorio)
    {
        // Example: 305 gives car 3 and level 5, read from infoAccesorios[4]. For 312 the tens
        // digit is dropped, giving car 3 and level 2. A last digit of 0 makes the index -1, which
        // throws.
        int idCoche = idAccesorio / 100;
        int idNivel = idAccesorio % 10;
        for (int i = 0; i < selectorCoches.plataformasCoches.Length; i++)
        {
            if (selectorCoches.plataformasCoches[i].idCoche == idCoche)
            {
                return selectorCoches.plataformasCoches[i].infoAccesorios[idNivel - 1].spriteCartaAccesorio;
            }
        }
        return null;
    }

    /// <summary>
    /// Circuit ids start at 1, so id 1 reads infoCircuitos[0]. An id of 0 or one beyond the array's
    /// length throws.
    /// </summary>
    public Sprite GetSpriteCircuito(int idCircuito)
    {
        return controladorMenu.infoCircuitos[idCircuito - 1].imagenCircuito;
    }

    /// <summary>
    /// Linear search that returns the card of the first platform with a matching idCoche, or null
    /// when none match.
    /// </summary>
    public Sprite GetSpriteCoche(int idCoche)
    {
        for (int i = 0; i < selectorCoches.plataformasCoches.Length; i++)
        {
            if (selectorCoches.plataformasCoches[i].idCoche == idCoche)
            {
                return selectorCoches.plataformasCoches[i].spriteCartaCoche;
            }
        }
        return null;
    }

    /// <summary>
    /// 0: SPRITE DE "Fusión"
    /// 1: FONDO
    /// 2: POWERUP UTILIZACIÓN
    /// </summary>
    public Sprite[] DameSpritesCartaFusion(int numeroFusion)
    {
        // A new array is built on each call, so callers may change it without affecting later
        // results.
        Sprite[] listaSprites = new Sprite[3];
        // These defaults are returned for any number outside 1 to 36, including zero and negative
        // values.
        listaSprites[0] = spritesFusiones[0];
        listaSprites[1] = spritesPowerUpsBase[0];
        listaSprites[2] = spritesPowerUpsBase[1];

        // Case n always uses spritesFusiones[n - 1] for slot 0, and takes slots 1 and 2 from fixed
        // indices in spritesPowerUpsBase. Example: 14 gives spritesFusiones[13],
        // spritesPowerUpsBase[5] and spritesPowerUpsBase[7]. Reaching every case needs at least 36
        // fusion sprites and 9 base sprites.
        switch (numeroFusion)
        {
            case 1:
                listaSprites[0] = spritesFusiones[0];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[5];
                break;
            case 2:
                listaSprites[0] = spritesFusiones[1];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[1];
                break;
            case 3:
                listaSprites[0] = spritesFusiones[2];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 4:
                listaSprites[0] = spritesFusiones[3];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[7];
                break;
            case 5:
                listaSprites[0] = spritesFusiones[4];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[2];
                break;
            case 6:
                listaSprites[0] = spritesFusiones[5];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[3];
                break;
            case 7:
                listaSprites[0] = spritesFusiones[6];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[6];
                break;
            case 8:
                listaSprites[0] = spritesFusiones[7];
                listaSprites[1] = spritesPowerUpsBase[0];
                listaSprites[2] = spritesPowerUpsBase[8];
                break;
            case 9:
                listaSprites[0] = spritesFusiones[8];
                listaSprites[1] = spritesPowerUpsBase[1];
                listaSprites[2] = spritesPowerUpsBase[5];
                break;
            case 10:
                listaSprites[0] = spritesFusiones[9];
                listaSprites[1] = spritesPowerUpsBase[1];
                listaSprites[2] = spritesPowerUpsBase[7];
                break;
            case 11:
                listaSprites[0] = spritesFusiones[10];
                listaSprites[1] = spritesPowerUpsBase[1];
                listaSprites[2] = spritesPowerUpsBase[8];
                break;
            case 12:
                listaSprites[0] = spritesFusiones[11];
                listaSprites[1] = spritesPowerUpsBase[1];
                listaSprites[2] = spritesPowerUpsBase[2];
                break;
            case 13:
                listaSprites[0] = spritesFusiones[12];
                listaSprites[1] = spritesPowerUpsBase[1];
                listaSprites[2] = spritesPowerUpsBase[6];
                break;
            case 14:
                listaSprites[0] = spritesFusiones[13];
                listaSprites[1] = spritesPowerUpsBase[5];
                listaSprites[2] = spritesPowerUpsBase[7];
                break;
            case 15:
                listaSprites[0] = spritesFusiones[14];
                listaSprites[1] = spritesPowerUpsBase[5];
                listaSprites[2] = spritesPowerUpsBase[8];
                break;
            case 16:
                listaSprites[0] = spritesFusiones[15];
                listaSprites[1] = spritesPowerUpsBase[2];
                listaSprites[2] = spritesPowerUpsBase[5];
                break;
            case 17:
                listaSprites[0] = spritesFusiones[16];
                listaSprites[1] = spritesPowerUpsBase[2];
                listaSprites[2] = spritesPowerUpsBase[7];
                break;
            case 18:
                listaSprites[0] = spritesFusiones[17];
                listaSprites[1] = spritesPowerUpsBase[2];
                listaSprites[2] = spritesPowerUpsBase[6];
                break;
            case 19:
                listaSprites[0] = spritesFusiones[18];
                listaSprites[1] = spritesPowerUpsBase[2];
                listaSprites[2] = spritesPowerUpsBase[8];
                break;
            case 20:
                listaSprites[0] = spritesFusiones[19];
                listaSprites[1] = spritesPowerUpsBase[2];
                listaSprites[2] = spritesPowerUpsBase[3];
                break;
            case 21:
                listaSprites[0] = spritesFusiones[20];
                listaSprites[1] = spritesPowerUpsBase[3];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 22:
                listaSprites[0] = spritesFusiones[21];
                listaSprites[1] = spritesPowerUpsBase[3];
                listaSprites[2] = spritesPowerUpsBase[7];
                break;
            case 23:
                listaSprites[0] = spritesFusiones[22];
                listaSprites[1] = spritesPowerUpsBase[3];
                listaSprites[2] = spritesPowerUpsBase[1];
                break;
            case 24:
                listaSprites[0] = spritesFusiones[23];
                listaSprites[1] = spritesPowerUpsBase[3];
                listaSprites[2] = spritesPowerUpsBase[5];
                break;
            case 25:
                listaSprites[0] = spritesFusiones[24];
                listaSprites[1] = spritesPowerUpsBase[3];
                listaSprites[2] = spritesPowerUpsBase[6];
                break;
            case 26:
                listaSprites[0] = spritesFusiones[25];
                listaSprites[1] = spritesPowerUpsBase[3];
                listaSprites[2] = spritesPowerUpsBase[8];
                break;
            case 27:
                listaSprites[0] = spritesFusiones[26];
                listaSprites[1] = spritesPowerUpsBase[6];
                listaSprites[2] = spritesPowerUpsBase[5];
                break;
            case 28:
                listaSprites[0] = spritesFusiones[27];
                listaSprites[1] = spritesPowerUpsBase[6];
                listaSprites[2] = spritesPowerUpsBase[7];
                break;
            case 29:
                listaSprites[0] = spritesFusiones[28];
                listaSprites[1] = spritesPowerUpsBase[8];
                listaSprites[2] = spritesPowerUpsBase[7];
                break;
            case 30:
                listaSprites[0] = spritesFusiones[29];
                listaSprites[1] = spritesPowerUpsBase[8];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 31:
                listaSprites[0] = spritesFusiones[30];
                listaSprites[1] = spritesPowerUpsBase[1];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 32:
                listaSprites[0] = spritesFusiones[31];
                listaSprites[1] = spritesPowerUpsBase[6];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 33:
                listaSprites[0] = spritesFusiones[32];
                listaSprites[1] = spritesPowerUpsBase[7];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 34:
                listaSprites[0] = spritesFusiones[33];
                listaSprites[1] = spritesPowerUpsBase[2];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 35:
                listaSprites[0] = spritesFusiones[34];
                listaSprites[1] = spritesPowerUpsBase[5];
                listaSprites[2] = spritesPowerUpsBase[4];
                break;
            case 36:
                listaSprites[0] = spritesFusiones[35];
                listaSprites[1] = spritesPowerUpsBase[6];
                listaSprites[2] = spritesPowerUpsBase[8];
                break;
        }
        return listaSprites;
    }


    /// <summary>
    /// Cached in Awake, and read by GetSpriteAccesorio and GetSpriteCoche.
    /// </summary>
    private ControladorSeleccionCoches selectorCoches;
    /// <summary>
    /// Cached in Awake from the same GameObject. GetSpriteCircuito reads infoCircuitos from it.
    /// </summary>
    private ControladorMenu controladorMenu;

    #endregion
    #region PUBLIC MEMBERS

    public Sprite[] tiposRegalo;
    public Sprite[] derrapes;
    public Sprite[] claxons;
    /// <summary>
    /// Indexed by fusion number minus one in DameSpritesCartaFusion.
    /// </summary>
    public Sprite[] spritesFusiones;
    /// <summary>
    /// DameSpritesCartaFusion reads indices 0 to 8 of this array for the two lower card slots.
    /// </summary>
    public Sprite[] spritesPowerUpsBase;
    public Sprite monedas;
    public Sprite rango;
    public Sprite fusion;

    #endregion
}
