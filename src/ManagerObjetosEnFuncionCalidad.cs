/*
 * At quality 0 it swaps in the low material, shows the LOW objects instead of the HIGH ones and,
 * except on the object named gallina, moves lights and a banner to cheaper materials. Any other
 * quality shows only the HIGH objects.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ManagerObjetosEnFuncionCalidad : MonoBehaviour {
    public GameObject[] objetosHIGH;
    public GameObject[] objetosLOW;

    //Célula
    public MeshRenderer rendererACambiarMaterial;
    public Material materialLow;

    // Use this for initialization
    void Start () {

        if (ManagerCalidad.Instance.calidadActual == 0) {
            if (rendererACambiarMaterial != null)
            {
                rendererACambiarMaterial.sharedMaterial = materialLow;
            }

            for (int i = 0; i < objetosHIGH.Length; i++)
            {
                objetosHIGH[i].SetActive(false);
            }

                for (int i = 0; i < objetosLOW.Length; i++) {
                    objetosLOW[i].SetActive(true);
                }

            if (gameObject.name == "gallina")
                return;




                // Lights under this path get the low glow material, and each child of LUCES gets
                // the low metal material in slot 0 and low glow in slot 1. LUCES is only looked up
                // when this path exists.
                Transform a = transform.Find("ARQUITECTURA/Boxes/Pirstop_8u/Luces");
                if (a) {

                    MeshRenderer[] rendes =
                        a.GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < rendes.Length; i++) {
                       rendes[i].material = GameManager.instance.glowLOW;
                    }

                    a = transform.Find("LUCES");
                    for (int i = 0; i < a.childCount; i++)
                    {
                        // Each child must have at least two material slots.
                        Material[] mats = a.GetChild(i).GetComponent<MeshRenderer>().materials;
                        mats[0] = GameManager.instance.simpleTownMetalicMatLow;
                        mats[1] = GameManager.instance.glowLOW;
                        a.GetChild(i).GetComponent<MeshRenderer>().sharedMaterials = mats;
                    }


                }

                    // Carteles solo textura
                    a = transform.Find("ARQUITECTURA/Gradas/Gradas/Carteles/Cartel1");
                if (!a) {
                    a = transform.Find("ARQUITECTURA/gradaschinas/GradaChina/Gradas/Carteles/Cartel1");
                }

                if (a)
                {
                    Shader unlit = Shader.Find("Unlit/Texture");
                    // Changing the shader on the shared material affects every renderer that uses
                    // that material asset.
                    a.GetComponent<MeshRenderer>().sharedMaterial.shader = unlit;
                }

        } else {
            for (int i = 0; i < objetosLOW.Length; i++) {
                objetosLOW[i].SetActive(false);
            }

                for (int i = 0; i < objetosHIGH.Length; i++)
                {
                    objetosHIGH[i].SetActive(true);
                }


        }
    }



}
