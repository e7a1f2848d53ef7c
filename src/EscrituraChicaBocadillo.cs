/*
 * Types a string into a UI Text two characters per frame after a 0.5 s pause, playing a random
 * clip from audios until the text is complete. Escribir stops any earlier typing before it starts,
 * and DejarDeEscribir stops the typing and clears the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EscrituraChicaBocadillo : MonoBehaviour
{
    Text textMesh;

    AudioSource m_audioSource;
    public AudioClip[] audios;

    Coroutine escribiendo;
    string textoPintado = "";
    private WaitForSeconds espera = WaitsForCorutines.dameEspera(.5f);

    private void Awake()
    {
        textMesh = GetComponent<Text>();
        m_audioSource = GetComponent<AudioSource>();
    }


    public void Escribir(string st)
    {
        textoPintado = "";
        textMesh.text = textoPintado;
        // audios needs at least one clip, or indexing it fails.
        m_audioSource.clip = audios[Random.Range(0, audios.Length)];
        m_audioSource.Play();
        if (escribiendo != null)
        {
            StopCoroutine(escribiendo);
        }
        escribiendo = StartCoroutine(EscribirPalabra(st));
    }

    private IEnumerator EscribirPalabra(string st)
    {
        int cont = 0;
        yield return espera;
        // For example, "Hola!" shows "Ho", "Hola" and "Hola!" over three frames, and an empty
        // string skips the loop and just stops the audio.
        while (cont < st.Length)
        {
            textoPintado += st[cont].ToString();
            cont++;
            if (cont < st.Length)
            {
                textoPintado += st[cont].ToString();
                cont++;
            }
            textMesh.text = textoPintado;
            yield return null;
        }
        m_audioSource.Stop();
    }

    public void DejarDeEscribir()
    {
        if (escribiendo != null)
        {
            StopCoroutine(escribiendo);
        }
        textoPintado = "";
        textMesh.text = textoPintado;
        m_audioSource.Stop();
    }
}
