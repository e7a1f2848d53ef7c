/*
 * A persistent singleton that plays named audio clips through pooled AudioSources routed to audio
 * mixer groups. Awake keeps one instance alive across scenes, preloads the clips under
 * Resources/Sonidos into a name-keyed cache, and adds five disabled AudioSource components as a
 * round-robin pool. PrepararAudioSources builds a second pool of ten standalone GameObjects for
 * sounds placed in the world. Public play methods funnel into playAudio, which picks the caller's
 * source, a component slot or a GameObject slot; DispararSonido then fetches the clip through
 * GetClip and starts it. Coroutines hand pooled sources back by disabling them once clip length
 * plus delay has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class ManagerSonidos : MonoBehaviour
{
    public static ManagerSonidos instance;
    /// <summary>
    /// Pool of standalone GameObjects used when no AudioSource is given; its entries stay null
    /// until PrepararAudioSources runs.
    /// </summary>
    private AudioSource[] audioSourcesLibres = new AudioSource[MAX_AUDIOSOURCESPOOL];
    /// <summary>
    /// Pool of AudioSource components on this object, used for 2D sounds and when a caller's source
    /// is busy and may not be overwritten.
    /// </summary>
    private AudioSource[] audioSourcesComponentsLibres = new AudioSource[MAX_AUDIOSOURCESCOMPONENTPOOL];

    /// <summary>
    /// Round-robin cursors into the two pools; after the last slot they wrap to 0, so a slot is
    /// reused even if its sound is still playing.
    /// </summary>
    private int indexAudioSourceLibre;
    private int indexAudioSourceComponentLibre;
    private const int MAX_AUDIOSOURCESPOOL = 10;
    private const int MAX_AUDIOSOURCESCOMPONENTPOOL = 5;
    private Dictionary<string, AudioClip> DiccionarioSonidos = new Dictionary<string, AudioClip>();
    public string reproduciendoCancion = "";
    /// <summary>
    /// Count of clips found by the preload, only reported in the missing-clip error log.
    /// </summary>
    private int cantidadDeAudios = 0;
    public AudioClip[] sonidosTurbo;
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so Awake stores 1, 2 or 3 here.
    /// </summary>
    public int randomSonido = 1;
    /// <summary>
    /// Also used by DispararSonido as the minimum volume.
    /// </summary>
    private const float kEsperaExtraDestruir = 0.1f;
    private GameObject prefabSonido3D;
    private AudioMixer audioMixer;

    IEnumerator PrecargarSonidosDeResources()
    {
        // Loads every clip under Resources/Sonidos; a repeated name keeps the last clip loaded.
        // The yield delays filling the cache by one frame, during which GetClip loads clips one by
        // one.
        UnityEngine.Object[] audios = Resources.LoadAll("Sonidos", typeof(AudioClip));
        yield return null;
        for (int i = 0; i < audios.Length; i++)
        {
            if (!DiccionarioSonidos.ContainsKey(audios[i].name))
            {
                DiccionarioSonidos.Add(audios[i].name, audios[i] as AudioClip);
            }
            else
            {
                DiccionarioSonidos[audios[i].name] = audios[i] as AudioClip;
            }
        }

        cantidadDeAudios = audios.Length;
    }

    private void Awake()
    {
        // DontDestroyOnLoad only works on root objects, so the object is detached first.
        transform.SetParent(null);

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A second instance from a reloaded scene destroys itself and skips all setup, so the
            // pools are built once.
            Destroy(gameObject);
            return;
        }

        randomSonido = UnityEngine.Random.Range(1, 4);
        DontDestroyOnLoad(gameObject);
        StartCoroutine(PrecargarSonidosDeResources());
        // Fills all five component slots, disabled until a play call claims one.
        for (int i = 0; i < 5; i++)
        {
            audioSourcesComponentsLibres[i] = gameObject.AddComponent<AudioSource>();
            audioSourcesComponentsLibres[i].enabled = false;
        }
        indexAudioSourceComponentLibre = 0;
    }

    private void Start()
    {
        // GameManager's mixer wins over ManagerMenu's; if neither exists audioMixer stays null and
        // later play calls retry the lookup.
        if (GameManager.instance && GameManager.instance.audioMixer)
        {
            audioMixer = GameManager.instance.audioMixer;
        }
        else
        {
            if (ManagerMenu.instance && ManagerMenu.instance.audioMixer)
            {
                audioMixer = ManagerMenu.instance.audioMixer;
            }
            else
            {
                if (Debugs.logs) Debug.Log("NO HAY audioMixer");
            }

        }
    }

    /// <summary>
    /// Must run after audioMixer is set, since it reads the FX group from it, and before any play
    /// call with a null source, because playAudio takes those sources from this pool.
    /// </summary>
    public void PrepararAudioSources()
    {
        for (int i = 0; i < MAX_AUDIOSOURCESPOOL; i++)
        {
            GameObject helper = new GameObject();
            helper.name = "AudioSourceLibre" + i;
            audioSourcesLibres[i] = helper.AddComponent<AudioSource>();
            helper.SetActive(false);
            audioSourcesLibres[i].spatialBlend = 0f;
            audioSourcesLibres[i].outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
            audioSourcesLibres[i].rolloffMode = AudioRolloffMode.Linear;
            audioSourcesLibres[i].minDistance = 10f;
            audioSourcesLibres[i].maxDistance = 20f;
            audioSourcesLibres[i].spread = 0f;
            audioSourcesLibres[i].dopplerLevel = 1f;
        }

        indexAudioSourceLibre = 0;
    }

    public AudioClip GetClip(string nombre)
    {
        // Loads on demand when the name is missing or cached as null; a failed load is stored as
        // null, so the next call tries Resources again.
        if (!DiccionarioSonidos.ContainsKey(nombre) || DiccionarioSonidos[nombre] == null)
        {
            AudioClip newAudioClip = Resources.Load("Sonidos/" + nombre) as AudioClip;
            if (!DiccionarioSonidos.ContainsKey(nombre))
            {
                DiccionarioSonidos.Add(nombre, newAudioClip);
            }
            else
            {
                DiccionarioSonidos[nombre] = newAudioClip;
            }
        }

        return DiccionarioSonidos[nombre];
    }

    public void reproduceMusica(AudioSource audioSource, string nombreMusica, float volumen = 1f, float miDelay = 0f)
    {
        // Nothing happens when the same song is already playing, so calling this every scene or
        // frame does not restart the music.
        if (!audioSource.isPlaying || nombreMusica != reproduciendoCancion)
        {
            audioSource.Play();
            audioSource.loop = true;
            audioSource.spatialBlend = 0;
            if (nombreMusica == "MusicaLluviaONublado")
            {
                StartCoroutine(ReproducirMusicaDeLluvia(audioSource, volumen, miDelay));
            }
            else
            {
                // Reuses the caller's source (overwrite allowed), as 2D with no fade-in.
                playAudio(nombreMusica, new Vector3(0f, 0f, 0f), volumen, miDelay, audioSource, true, false, kEsperaExtraDestruir, true, -1, -1);
            }
            reproduciendoCancion = nombreMusica;
        }
    }

    /// <summary>
    /// Mutes the music source and plays the intro on GameManager's fusion player routed to the
    /// Musica group. After 6 s the loop starts with a fade-in of 0.3 volume per second, reaching 1
    /// after about 3.3 s; 5 s later the intro player is stopped and sent back to FX.
    /// </summary>
    IEnumerator ReproducirMusicaDeLluvia(AudioSource audioSource, float volumen, float miDelay)
    {
        audioSource.volume = 0;

        GameManager.instance.reproductorSonidosFusiones.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Musica")[0];
        playAudio("MusicaLluviaIntro", new Vector3(0f, 0f, 0f), volumen, miDelay, GameManager.instance.reproductorSonidosFusiones, true, false, kEsperaExtraDestruir, true, -1, -1);
        yield return WaitsForCorutines.dameEspera(6f);
        audioSource.volume = 1;
        audioSource.loop = true;
        playAudio("MusicaLluvia", new Vector3(0f, 0f, 0f), volumen, miDelay, audioSource, true, true, 0.3f, true, -1, -1);
        yield return WaitsForCorutines.dameEspera(5f);
        GameManager.instance.reproductorSonidosFusiones.Stop();
        GameManager.instance.reproductorSonidosFusiones.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
    }

    public AudioSource reproduceSonidoEnAudioSource(AudioSource audioSource, string nombreSonido, float volumen = 1f, float miDelay = 0f, bool puedeSobreEscribir = false, bool es2D = false)
    {
        if (audioSource == null)
        {
            Debug.LogWarning("*** Debes indicar el canal de audio nombreSonido=" + nombreSonido);
            return null;
        }

        // The mixer group is switched only when the spatial blend has to change, so a source
        // already set up for 2D or 3D keeps its own routing.
        if (!es2D)
        {
            if (audioSource.spatialBlend == 0)
            {
                audioSource.spatialBlend = 1;
                audioSource.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("FX")[0];
            }
        }
        else
        {
            if (audioSource.spatialBlend != 0)
            {
                audioSource.spatialBlend = 0;
                audioSource.outputAudioMixerGroup = audioMixer.FindMatchingGroups("AccionesJugadorFX")[0];
            }
        }

        return playAudio(nombreSonido, new Vector3(0f, 0f, 0f), volumen, miDelay, audioSource, puedeSobreEscribir);
    }

    public void reproduceSonido2DEnNuevoAudioSource(string nombreSonido, float volumen = 1f, float miDelay = 0f, bool enFX = true)
    {
        // Unity's overloaded equality makes this true for a destroyed manager, so calls during
        // teardown return quietly.
        if (!this || !gameObject)
            return;

        if (!audioMixer)
        {
            if (GameManager.instance && GameManager.instance.audioMixer)
            {
                audioMixer = GameManager.instance.audioMixer;
            }
            else
            {
                if (ManagerMenu.instance && ManagerMenu.instance.audioMixer)
                {
                    audioMixer = ManagerMenu.instance.audioMixer;
                }
                else
                {
                    if (Debugs.logs) Debug.Log("NO HAY audioMixer");
                    return;
                }
            }
        }

        // Takes the next of the five component slots; the sixth call reuses the first slot and
        // replaces whatever it was playing.
        AudioSource audioSource = audioSourcesComponentsLibres[indexAudioSourceComponentLibre];
        audioSource.enabled = true;
        indexAudioSourceComponentLibre++;
        if (indexAudioSourceComponentLibre >= MAX_AUDIOSOURCESCOMPONENTPOOL)
        {
            indexAudioSourceComponentLibre = 0;
        }

        if (!audioSource)
        {
            if (Debugs.logs) Debug.Log("NO HAY SONIDO");
            return;
        }

        audioSource.spatialBlend = 0f;

        // enFX false sends the sound to the Master group instead of FX.
        if (enFX)
        {
            audioSource.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
        }
        else
        {
            audioSource.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Master")[0];
        }

        DispararSonido(nombreSonido, volumen, miDelay, audioSource);
        // The slot is disabled after clip length plus delay plus 0.1 s.
        StartCoroutine(DestruirComponenteAudioSourceAlFinalizar(audioSource, miDelay));
    }

    public AudioSource reproduceSonido3DEnNuevoAudioSource(string nombreSonido, Vector3 donde, float volumen = 1f, float miDelay = 0f, bool puedeSobreEscribir = false, bool es2D = false, float distMin = -1f, float distMax = -1f)
    {
        // A null source makes playAudio take a GameObject from the ten-slot pool and place it at
        // donde.
        return playAudio(nombreSonido, donde, volumen, miDelay, null, puedeSobreEscribir, false, kEsperaExtraDestruir, es2D, distMin, distMax);
    }

    /// <summary>
    /// Restarts from 0 and adds velocity times frame time each frame until the target is reached or
    /// the source is destroyed; for example velocity 0.3 to volume 1 takes about 3.3 s.
    /// </summary>
    IEnumerator FadeInAudio(AudioSource audioSource, float volume, float velocity)
    {
        audioSource.volume = 0;
        float audio2Volume = audioSource.volume;
        while (audioSource && audioSource.volume < volume)
        {
            audio2Volume += velocity * Time.deltaTime;
            audioSource.volume = audio2Volume;

            yield return null;
        }
    }

    /// <summary>
    /// Chooses among three sources: a busy caller's source that may not be overwritten is replaced
    /// by a component slot; a null source takes a positioned GameObject slot; otherwise the
    /// caller's source is used. A distance of -1 means default, which is 10 and 20 for pooled
    /// sources and unchanged for a caller's source.
    /// </summary>
    private AudioSource playAudio(string nombreSonido, Vector3 donde, float volumen, float miDelay, AudioSource audioSource, bool puedeSobreEscribir, bool fadeIn = false, float velocity = 0.1f, bool es2D = false, float distMin = -1f, float distMax = -1f)
    {
        AudioSource miSonido = audioSource;

        if (audioMixer == null)
            audioMixer = GameManager.instance.audioMixer;

        bool audioSourceNull = audioSource == null;
        bool isPlaying = !audioSourceNull && audioSource.isPlaying;
        bool sacarAudioSourceLibre = isPlaying && !puedeSobreEscribir;
        if (sacarAudioSourceLibre)
        {
            miSonido = audioSourcesComponentsLibres[indexAudioSourceComponentLibre];
            miSonido.enabled = true;
            indexAudioSourceComponentLibre++;

            if (indexAudioSourceComponentLibre >= MAX_AUDIOSOURCESCOMPONENTPOOL)
            {
                indexAudioSourceComponentLibre = 0;
            }

            if (es2D)
            {
                miSonido.spatialBlend = 0f;
                miSonido.outputAudioMixerGroup = audioMixer.FindMatchingGroups("AccionesJugadorFX")[0];
            }
            else
            {
                miSonido.spatialBlend = 1f;
                miSonido.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
                miSonido.rolloffMode = AudioRolloffMode.Linear;
                if (distMin != -1f)
                    miSonido.minDistance = distMin;
                else miSonido.minDistance = 10f;
                if (distMax != -1f)
                    miSonido.maxDistance = distMax;
                else miSonido.maxDistance = 20f;
                miSonido.spread = 40f;
                miSonido.dopplerLevel = 1f;
                miSonido.loop = false;
            }
        }
        else if (audioSourceNull)
        {
            if (audioSourcesLibres == null)
                return null;

            audioSourcesLibres[indexAudioSourceLibre].gameObject.SetActive(true);
            audioSourcesLibres[indexAudioSourceLibre].transform.position = donde;
            miSonido = audioSourcesLibres[indexAudioSourceLibre];

            indexAudioSourceLibre++;

            if (distMin != -1f)
                miSonido.minDistance = distMin;
            else miSonido.minDistance = 10f;
            if (distMax != -1f)
                miSonido.maxDistance = distMax;
            else miSonido.maxDistance = 20f;

            if (indexAudioSourceLibre >= MAX_AUDIOSOURCESPOOL)
            {
                indexAudioSourceLibre = 0;
            }
        }
        else
        {
            if (distMin != -1f)
                miSonido.minDistance = distMin;
            if (distMax != -1f)
                miSonido.maxDistance = distMax;
        }

        if (es2D)
        {
            miSonido.spatialBlend = 0f;
        }
        else
        {
            miSonido.spatialBlend = 1f;
            miSonido.spread = 0f;
            miSonido.dopplerLevel = 1f;
        }

        DispararSonido(nombreSonido, volumen, miDelay, miSonido);

        if (fadeIn)
        {
            StartCoroutine(FadeInAudio(audioSource, volumen, velocity));
        }

        // Only pooled sources are scheduled for release; a caller's own source is never disabled
        // here.
        if (audioSourceNull)
        {
            float tiempoTotalEnSegundos = 0;
            if (miSonido.clip != null)
                tiempoTotalEnSegundos = miSonido.clip.length;
            // The GameObject slot is deactivated after clip length plus delay plus 0.1 s; a clip
            // of 1.5 s with 0.5 s delay frees it after 2.1 s.
            StartCoroutine(DestruirprefabSonido3DAlFinalizar(miSonido, null, tiempoTotalEnSegundos + miDelay));
        }
        else if (sacarAudioSourceLibre)
        {
            float tiempoTotalEnSegundos = 0;
            if (miSonido.clip != null)
                tiempoTotalEnSegundos = miSonido.clip.length;
            StartCoroutine(DestruirprefabSonido3DAlFinalizar(null, miSonido, tiempoTotalEnSegundos + miDelay));
        }

        return miSonido;
    }

    private void DispararSonido(string nombreSonido, float volumen, float miDelay, AudioSource miSonido)
    {
        // Volume is kept between 0.1 and 1: 0 becomes 0.1 and 1.5 becomes 1.
        volumen = Mathf.Clamp(volumen, kEsperaExtraDestruir, 1f);
        AudioClip miAudio = null;

        miAudio = GetClip(nombreSonido);

        // With no clip the source is not started and keeps whatever clip it already had.
        if (miAudio == null)
        {
            if (Debugs.logs) Debug.LogError("Audio no encontrado! nombre: " + nombreSonido + ". CantidadDeAudiosActual: " + DiccionarioSonidos.Count + ". Total: " + cantidadDeAudios);
            return;
        }

        miSonido.clip = miAudio;
        miSonido.volume = volumen;

        // PlayDelayed is used only for a positive delay; zero or negative delays play at once.
        if (miDelay > 0f)
            miSonido.PlayDelayed(miDelay);
        else miSonido.Play();
    }

    public string DimeCancionEnFuncionDelCircuito()
    {
        string cancion = null;

        // Maps the level number to a music key; any number not listed, such as 0 or 24, falls back
        // to MusicaDia.
        switch (GameManager.instance.DimeElNumerDelNivel())
        {
            case 1:
            case 3:
            case 5:
            case 6:
            case 10:
            case 12:
            case 16:
            case 17:
            case 21:
            case 23:
                cancion = "MusicaDia";
                break;
            case 8:
            case 13:
            case 14:
            case 18:
                cancion = "MusicaNoche";
                break;
            case 2:
            case 9:
            case 11:
            case 19:
            case 22:
                cancion = "MusicaLluviaONublado";
                break;
            case 7:
            case 15:
                cancion = "MusicaAtardecer";
                break;
            case 4:
            case 20:
                cancion = "MusicaDesierto";
                break;
        }

        if (cancion == null)
            cancion = "MusicaDia";

        return cancion;
    }

    /// <summary>
    /// Corutina que desactiva los audio sources indicados cuando ha pasado el tiempo especificado
    /// </summary>
    /// <param name="objetoSonido3D"></param>
    /// <param name="audioSourceAuxiliar"></param>
    /// <param name="timeToDestroy"></param>
    /// <returns></returns>
    IEnumerator DestruirprefabSonido3DAlFinalizar(AudioSource objetoSonido3D, AudioSource audioSourceAuxiliar, float timeToDestroy)
    {
        // Waits the given time plus 0.1 s, then disables a component slot or deactivates a
        // GameObject slot, which returns it to use; Unity's null check skips destroyed sources.
        yield return new WaitForSeconds(timeToDestroy + kEsperaExtraDestruir);
        if (audioSourceAuxiliar)
        {
            audioSourceAuxiliar.enabled = false;
        }
        if (objetoSonido3D)
            objetoSonido3D.gameObject.SetActive(false);
    }

    IEnumerator DestruirComponenteAudioSourceAlFinalizar(AudioSource objetoSonido, float miDelay)
    {
        if (objetoSonido == null)
        {
            yield break;
        }

        // StartCoroutine runs this part at once, so it reads the clip just assigned by
        // DispararSonido; a 2 s clip with 0.5 s delay is disabled after 2.6 s.
        float tiempoTotalEnSegundos = 0;
        if (objetoSonido.clip != null)
            tiempoTotalEnSegundos = objetoSonido.clip.length;

        float tiempoFinal = tiempoTotalEnSegundos + miDelay;
        yield return new WaitForSeconds(tiempoFinal + kEsperaExtraDestruir);
        objetoSonido.enabled = false;
    }
}
