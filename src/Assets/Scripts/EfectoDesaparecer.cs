/*
 * Runs a disappearing effect each time the component is enabled. With an explosion particle system
 * set, it detaches and plays the particles and destroys the object. Otherwise it gathers the
 * renderers' materials, switches off the listed objects, moves the materials to GameManager's
 * dissolve shader and raises _SliceAmount from 0 toward 1 over several frames before destroying
 * the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EfectoDesaparecer : MonoBehaviour
{
    Texture texturaSlice;

    public float velocidadDesaparecer = 4f;

    public Renderer[] renderers;

    public GameObject[] objetosQueApagarDirectamente;


    [HideInInspector]
    public bool hacerEfectoVerde;


    [HideInInspector]
    public bool efectoEnSala;

    public bool autoGetRender;

    public bool soyPlatanoOLata;

    public ParticleSystem particulasExplosion;

    private void OnEnable()
    {
        if (particulasExplosion != null)
        {
            // Unparenting keeps the particles playing after this GameObject is destroyed; the
            // particle component itself is destroyed 2 seconds later.
            particulasExplosion.transform.SetParent(null);
            particulasExplosion.Play();
            Destroy(particulasExplosion, 2f);
            Destroy(gameObject);
        }
        else
        {
            if (autoGetRender)
            {

                renderers = GetComponents<MeshRenderer>();
            }

            // An empty renderer list schedules destruction, but execution continues, so the
            // coroutine still starts with no materials.
            if (renderers.Length == 0)
            {
                Destroy(gameObject);
            }

            foreach(Renderer r in renderers)
            {
                if(r == null)
                {
                    continue;
                }
                // Renderer.materials returns per-renderer material instances, so the shader swap
                // below changes only this object.
                foreach (Material m in r.materials)
                {
                    materiales.Add(m);
                }
            }
            StartCoroutine(EfectoYDestruirObjeto());
        }
    }
    IEnumerator EfectoYDestruirObjeto()
    {
        foreach (GameObject o in objetosQueApagarDirectamente)
        {
            o.SetActive(false);
        }
        Shader shaderDesaparecer = GameManager.instance.shaderDesaparecer;
        texturaSlice = GameManager.instance.texturaSliceDefault;
        for (int i = 0; i < materiales.Count; i++)
        {
            materiales[i].shader = shaderDesaparecer;
            materiales[i].SetTexture("_SliceGuide", texturaSlice);
            materiales[i].SetFloat("_SliceAmount", 0.1f);
            if (soyPlatanoOLata)
            {
                materiales[i].SetTextureScale("_SliceGuide", Vector2.one * 50f);
            }

        }

        float counter = 0f;

        while (counter < 1.0f)
        {
            for (int i = 0; i < materiales.Count; i++)
            {
                materiales[i].SetFloat("_SliceAmount", counter);
            }
            // Example: with velocidadDesaparecer at 4 and 60 fps, each frame adds about 0.067, so
            // the dissolve lasts about 0.25 s.
            counter += Time.deltaTime * velocidadDesaparecer;

            yield return null;
        }
        Destroy(this.gameObject);

    }

    List<Material> materiales = new List<Material>();
}
