/*
 * Sets up a power-up display at startup: if an Animator is present, desactivarPowerUpsCircuitoMod
 * enables or disables it, and when it is enabled and a replacement clip is assigned, clips whose
 * names contain "Up" or "Down" are swapped through an AnimatorOverrideController. It then hides
 * one of its first two children based on the shared PartidaSync.instance.randomOnlineEntre0y1,
 * waiting in a coroutine while that value is still -1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class escogerpowerups : MonoBehaviour
{
    public AnimationClip animacionSubirPowerup;
    public AnimationClip animacionBajarPowerup;

    public bool desactivarPowerUpsCircuitoMod;

    void Start()
    {
        Animator anim = GetComponent<Animator>();

        if (anim != null)
        {

            if (desactivarPowerUpsCircuitoMod)
            {
                GetComponent<Animator>().enabled = false;
            }
            else
            {
                GetComponent<Animator>().enabled = true;
            }


            if (animacionSubirPowerup && !desactivarPowerUpsCircuitoMod)
            {
                // The override controller wraps the original one, and the swap only takes effect
                // once it is assigned back to the Animator.
                AnimatorOverrideController animatorOverrideController = new AnimatorOverrideController(anim.runtimeAnimatorController);





                var clipOverrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();

                foreach (var c in animatorOverrideController.animationClips)
                {

                    if (c.name.Contains("Up"))
                    {
                        clipOverrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, animacionSubirPowerup));
                    }

                    if (c.name.Contains("Down"))

                    {
                        clipOverrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, animacionBajarPowerup));
                    }
                }
                animatorOverrideController.ApplyOverrides(clipOverrides);

                anim.runtimeAnimatorController = animatorOverrideController;
            }
        }


        //por mensaje sincronizo la obtencion del mismo powerup para todos los usuarios


        if (PartidaSync.instance.randomOnlineEntre0y1 == -1)
        {
            // -1 means the shared value has not arrived yet; the coroutine checks it again every
            // frame until it has.
            StartCoroutine(EsperarAApagar());
        }
        else
        {

            // A positive value hides child 0; zero or any other value except -1 hides child 1.
            if (PartidaSync.instance.randomOnlineEntre0y1 > 0)
            {
                //apago la moto

                transform.GetChild(0).gameObject.SetActive(false);

            }
            else
            {
                //apago el globo

                transform.GetChild(1).gameObject.SetActive(false);

            }

        }

    }

    IEnumerator EsperarAApagar()
    {
        while (PartidaSync.instance.randomOnlineEntre0y1 == -1)
        {
            yield return null;
        }

        if (PartidaSync.instance.randomOnlineEntre0y1 > 0)
        {
            //apago la moto

            transform.GetChild(0).gameObject.SetActive(false);

        }
        else
        {
            //apago el globo

            transform.GetChild(1).gameObject.SetActive(false);

        }

    }

    public void SetPosInicialGloboRotado()
    {
        // Forwards the call to InclinarPista on the object named "Modelos", which GameObject.Find
        // looks up among active objects on every call.
        GameObject.Find("Modelos").GetComponent<InclinarPista>().SetPosInicialGloboRotado();

    }



}
