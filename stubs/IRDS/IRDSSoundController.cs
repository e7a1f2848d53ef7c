// Stand-in for iRDS's IRDSSoundController: a car's sound state (current car, race position, overtaking/avoiding cues, race end) and its one-shot crash and backfire sounds and the scratch loop.
using UnityEngine;

public class IRDSSoundController : MonoBehaviour
{
    public AudioClip crashSound, backFireSound, scratchSound;
    public float crashVolume = 1f, backFireVolume = 0.5f;
    public float scratchVolume;
    public bool currentCar;
    public int racePosition;
    public bool overtaking, overtakingLeft, overtakingRight, avoiding, avoidingLeft, avoidingRight;
    public bool raceEnded;

    AudioSource oneShots, scratch;

    public void Crash(float speed)
    {
        if (crashSound != null) Source(ref oneShots, null, false).PlayOneShot(crashSound, Mathf.Clamp01(speed / 30f) * crashVolume);
    }

    public void BackFire()
    {
        if (backFireSound != null) Source(ref oneShots, null, false).PlayOneShot(backFireSound, backFireVolume);
    }

    void Update()
    {
        scratchVolume = Mathf.Clamp01(scratchVolume);
        if (scratchSound == null) return;
        var s = Source(ref scratch, scratchSound, true);
        s.volume = scratchVolume;
        if (scratchVolume > 0f && !s.isPlaying) s.Play();
        else if (scratchVolume <= 0f && s.isPlaying) s.Stop();
    }

    AudioSource Source(ref AudioSource source, AudioClip clip, bool loop)
    {
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.spatialBlend = 1f;
            source.clip = clip;
            source.loop = loop;
        }
        return source;
    }
}
