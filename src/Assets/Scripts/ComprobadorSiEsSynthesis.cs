/*
 * Keeps its GameObject only in the ArcadeVR monetization when the matching Config flag is set, and
 * then switches on its first child; in every other case the object is destroyed in Awake.
 */
using UnityEngine;

public class ComprobadorSiEsSynthesis : MonoBehaviour
{
    /// <summary>
    /// Chooses the gating flag: Config.qualavan when true, Config.synthesisvr when false.
    /// </summary>
    public bool isQualavan;
    void Awake()
    {
        if (isQualavan)
        {
            if (Config.monetizacion != Config.Monetizacion.ArcadeVR || Config.qualavan != true)
            {
                Destroy(this.gameObject);
            }
            else
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
        }

        else
        {
            if (Config.monetizacion != Config.Monetizacion.ArcadeVR || Config.synthesisvr != true)
            {
                Destroy(this.gameObject);
            }
            else
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }

}
