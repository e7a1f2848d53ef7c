/*
 * Applies a per-level volumetric fog profile to the player's head camera and to the iRDS camera,
 * or strips the fog components off when the quality setting turns fog off. The single-argument
 * overload finds or adds the VolumetricFog components itself. The three-argument overload works on
 * a fog component supplied by the caller and stores it according to the VR mode.
 * CambiarNieblaSegunCamara then enables one of the two stored fogs and disables the other,
 * provided both exist.
 */
using UnityEngine;
using VolumetricFogAndMist;
public class ControladorNiebla : MonoBehaviour
{
    public VolumetricFog fogCamaraVR;
    public VolumetricFog fogCamaraNOVRTrasera;
    public VolumetricFog fogCamaraIRDS;
    public VolumetricFogProfile[] profilesSegunNiveles;
    public VolumetricFogProfile[] profilesSegunNivelesRecreativa;

    /// <summary>
    /// The level name must start with a two-digit number: "03..." selects profile index 2. A name
    /// shorter than two characters makes Substring throw, a non-numeric prefix makes int.Parse
    /// throw, and "00" would index -1.
    /// </summary>
    public void PonerNieblaSegunNivel(string nivel)
    {
        if (ManagerCalidad.Instance.niebla)
        {
            int id = int.Parse(nivel.Substring(0, 2));
            VolumetricFogProfile profileRecreativa = profilesSegunNiveles[id - 1];
            VolumetricFogProfile profileVR;
            if (Config.juegoSinVR)
            {
                profileVR = profilesSegunNiveles[id - 1];
            }
            else
            {
                profileVR = profilesSegunNiveles[id - 1];
            }
            fogCamaraVR = GameManager.instance.playerGenerico.tCabeza.gameObject.GetComponent<VolumetricFog>();
            fogCamaraIRDS = GameManager.instance.camaraiRDS.gameObject.GetComponent<VolumetricFog>();
            // A missing fog is added together with a VolumetricFogPosT component; an existing fog
            // is reused as it is.
            if (!fogCamaraVR)
            {
                fogCamaraVR = GameManager.instance.playerGenerico.tCabeza.gameObject.AddComponent<VolumetricFog>();
                GameManager.instance.playerGenerico.tCabeza.gameObject.AddComponent<VolumetricFogPosT>();
            }
            if (!fogCamaraIRDS)
            {
                fogCamaraIRDS = GameManager.instance.camaraiRDS.gameObject.AddComponent<VolumetricFog>();
                GameManager.instance.camaraiRDS.gameObject.AddComponent<VolumetricFogPosT>();
            }
            // Screen-space sun rays are forced off on the iRDS camera only.
            fogCamaraIRDS._spsrBehaviour = SPSR_BEHAVIOUR.ForcedOff;
            fogCamaraVR.profile = profileVR;
            fogCamaraIRDS.profile = profileRecreativa;

            fogCamaraIRDS.sun = TelevisionManager.instance.luzSol;
            fogCamaraVR.sun = TelevisionManager.instance.luzSol;
        }
        else
        {
            // With fog off, the post-processing and fog components are removed from both cameras.
            VolumetricFogPosT volFogPosT = GameManager.instance.playerGenerico.tCabeza.gameObject.GetComponent<VolumetricFogPosT>();
            if (volFogPosT)
            {
                Destroy(volFogPosT);
            }
            Destroy(GameManager.instance.playerGenerico.tCabeza.gameObject.GetComponent<VolumetricFog>());
            volFogPosT = GameManager.instance.camaraiRDS.gameObject.GetComponent<VolumetricFogPosT>();
            if (volFogPosT)
            {
                Destroy(volFogPosT);
            }
            Destroy(GameManager.instance.camaraiRDS.gameObject.GetComponent<VolumetricFog>());
        }
    }

    /// <summary>
    /// Selects the profile the same way as the other overload. When volFog is null, it adds a fresh
    /// fog pair to the player's head.
    /// </summary>
    public void PonerNieblaSegunNivel(string nivel, VolumetricFog volFog, VolumetricFogPosT volFogPosT)
    {
        if (ManagerCalidad.Instance.niebla)
        {
            int id = int.Parse(nivel.Substring(0, 2));
            VolumetricFogProfile profileRecreativa = profilesSegunNiveles[id - 1];
            VolumetricFogProfile profileVR;
            if (Config.juegoSinVR)
            {
                profileVR = profilesSegunNiveles[id - 1];
            }
            else
            {
                profileVR = profilesSegunNiveles[id - 1];
            }

            if (Config.juegoSinVR)
            {
                fogCamaraNOVRTrasera = volFog;
                if (!fogCamaraNOVRTrasera)
                {
                    fogCamaraNOVRTrasera = GameManager.instance.playerGenerico.tCabeza.gameObject.AddComponent<VolumetricFog>();
                    GameManager.instance.playerGenerico.tCabeza.gameObject.AddComponent<VolumetricFogPosT>();
                }
                fogCamaraNOVRTrasera.profile = profileVR;
                fogCamaraNOVRTrasera.sun = TelevisionManager.instance.luzSol;
            }
            else
            {
                fogCamaraVR = volFog;
                if (!fogCamaraVR)
                {
                    fogCamaraVR = GameManager.instance.playerGenerico.tCabeza.gameObject.AddComponent<VolumetricFog>();
                    GameManager.instance.playerGenerico.tCabeza.gameObject.AddComponent<VolumetricFogPosT>();
                }
                fogCamaraVR.profile = profileVR;
                fogCamaraVR.sun = TelevisionManager.instance.luzSol;
            }
        }
        else
        {
            // With fog off, the supplied components are destroyed instead of being looked up.
            VolumetricFogPosT volFogPosTL = volFogPosT;
            if (volFogPosTL)
            {
                Destroy(volFogPosTL);
            }
            Destroy(volFog);
        }
    }

    public void CambiarNieblaSegunCamara(bool modoRecreativa)
    {
        // If either fog is missing, which includes destroyed components because Unity's == null
        // reports those too, both states stay unchanged.
        if (fogCamaraVR == null || fogCamaraIRDS == null)
        {
            return;
        }
        if (modoRecreativa)
        {
            fogCamaraVR.enabled = false;
            fogCamaraIRDS.enabled = true;
        }
        else
        {
            fogCamaraVR.enabled = true;
            fogCamaraIRDS.enabled = false;
        }
    }
}
