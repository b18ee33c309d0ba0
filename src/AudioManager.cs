/*
 * Plays background music on two AudioSources and cross-fades between them, and plays one-shot
 * sound effects through pooled AudioNode objects. ChangeMusic swaps which source is active, starts
 * the new clip on it and stamps the change time. Every frame, Update ramps the active source's
 * volume up and the other one's down from that stamp, and eases the primary source's pitch toward
 * a target pitch, which the secondary source follows. A GameOver or PlayerDead event switches to a
 * random track from BGMList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solretor.Events;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>, EventListener<GameEvent>
{
    public AudioClip BackgroundMusic;
    public List<AudioClip> BGMList;
    public bool PlayOnAwake = true;

    /// <summary>
    /// The primary source starts with BackgroundMusic and is the source whose pitch updatePitch
    /// eases; the secondary source takes the same pitch.
    /// </summary>
    AudioSource primaryAudioSource;
    AudioSource secondaryAudioSource;
    /// <summary>
    /// Points at whichever of the two sources last received a clip; updateVolume fades this one in
    /// and the other one out.
    /// </summary>
    AudioSource activeAudioSource;

    // fading 
    private const float fadeDuration = 2f;
    /// <summary>
    /// Time.time when the last ChangeMusic ran; it stays 0 until the first change, so by two
    /// seconds into play the primary source is at full volume and the secondary is silent.
    /// </summary>
    private float timeSinceMusicChanged;

    // properties
    public bool isMusicOn { get; private set; }
    // pitch adjustment 
    private float desiredPitch = 1f;
    private float desiredVolume = 1f;

    void Start()
    {
        EventRegister.EventStartListening(this);
        isMusicOn = true;
        // Reuses the first two AudioSource components on this object if they exist and adds new
        // ones for any that are missing, so both references are always set before Update runs.
        AudioSource[] sources = GetComponents<AudioSource>();
        primaryAudioSource = sources.Length > 0 && sources[0] ? sources[0] : gameObject.AddComponent<AudioSource>();
        secondaryAudioSource = sources.Length > 1 && sources[1] ? sources[1] : gameObject.AddComponent<AudioSource>();

        primaryAudioSource.clip = BackgroundMusic;

        activeAudioSource = primaryAudioSource;

        if (PlayOnAwake)
        {
            primaryAudioSource.Play();
        }

    }

    new void OnDestroy()
    {
        base.OnDestroy();
        EventRegister.EventStopListening(this);
    }

    void Update()
    {
        updatePitch();
        updateVolume();
    }

    public void ToggleMusic()
    {
        // Turning music off sets the target pitch to 0 instead of stopping playback, so
        // updatePitch eases the music down and later back up.
        isMusicOn = !isMusicOn;
        if (isMusicOn)
        {
            SetPitch(1);
        }
        else
        {
            SetPitch(0);
        }
    }

    public void SetPitch(float pitch)
    {
        desiredPitch = pitch;
    }

    public void SetVolume(float volume)
    {
        desiredVolume = volume;
    }

    public void ChangeMusic(int clipIndex)
    {
        // An index at or past the end of BGMList logs and returns without touching either source
        // or the fade timer.
        if (clipIndex >= BGMList.Count)
        {
            Debug.Log("soundIndex is not exist, use soundIndex"+clipIndex);
            return;
        }
        timeSinceMusicChanged = Time.time;
        // Flipping the active source leaves the previous clip playing on the other source, where
        // updateVolume fades it out over fadeDuration.
        activeAudioSource = activeAudioSource == primaryAudioSource ? secondaryAudioSource : primaryAudioSource;
        activeAudioSource.clip = BGMList[clipIndex];
        activeAudioSource.Play();
    }

    public void ChangeMusic(string name)
    {
        // Takes the first clip whose name matches; if nothing matches, the music and fade state
        // stay as they are.
        var clip = BGMList.FirstOrDefault(s => s.name == name);
        if (clip != null)
        {
            timeSinceMusicChanged = Time.time;
            activeAudioSource = activeAudioSource == primaryAudioSource ? secondaryAudioSource : primaryAudioSource;
            activeAudioSource.clip = clip;
            activeAudioSource.Play();
        }
    }

    public void ChangeMusicRandom()
    {
        // Random.Range with int arguments excludes the maximum, so this picks 0 to Count-1; an
        // empty list gives 0, which the index guard rejects.
        ChangeMusic(Random.Range(0, BGMList.Count));
    }

    public void FadeOut()
    {
        // The active source is swapped for the silent one, so updateVolume fades the music out
        // over fadeDuration; the next ChangeMusic plays again.
        timeSinceMusicChanged = Time.time;
        activeAudioSource = activeAudioSource == primaryAudioSource ? secondaryAudioSource : primaryAudioSource;
        activeAudioSource.Stop();
    }

    public void PlayClip(AudioClip clip)
    {
        // The pooled object is filled in before it is activated because AudioNode.OnEnable reads
        // audioClip and starts playback at activation.
        GameObject audioNode = Singleton<ObjectPoolManager>.Instance.GetPooledObjectByName("AudioNode", false);
        AudioNode node = audioNode.GetComponent<AudioNode>();
        node.audioClip = clip;
        node.audioSource.pitch = 1;
        audioNode.SetActive(true);
    }

    public void PlayClip(AudioClip clip, float pitch)
    {
        GameObject audioNode = Singleton<ObjectPoolManager>.Instance.GetPooledObjectByName("AudioNode", false);
        AudioNode node = audioNode.GetComponent<AudioNode>();
        node.audioClip = clip;
        node.audioSource.pitch = pitch;
        audioNode.SetActive(true);
    }

    IEnumerator fadeIn(float duration)
    {
        float startTime = Time.time;
        float initialVolume = primaryAudioSource.volume;
        while (Time.time - startTime <= duration)
        {
            primaryAudioSource.volume = Mathf.Lerp(initialVolume, 1, Mathf.Clamp01((Time.time - startTime) / duration));
            yield return null;
        }
    }

    void fadeOut(float duration)
    {

    }

    void updateVolume()
    {
        // Both volumes come from the same elapsed fraction: one second after a change, (1 / 2)
        // gives 0.5, so the active source is at 0.5 and the other at 0.5; after two seconds they
        // are at 1 and 0. Both are then scaled by desiredVolume.
        activeAudioSource.volume = Mathf.Lerp(0f, 1f, Mathf.Clamp01((Time.time - timeSinceMusicChanged) / fadeDuration)) * desiredVolume;
        AudioSource fadeoutAudioSource = activeAudioSource == primaryAudioSource ? secondaryAudioSource : primaryAudioSource ;
        fadeoutAudioSource.volume = Mathf.Lerp(1f, 0f, Mathf.Clamp01((Time.time - timeSinceMusicChanged) / fadeDuration)) * desiredVolume;
    }

    // This is used to simulate bullet time
    void updatePitch()
    {
        // interpolation slows down at its end, so immediately set pitch to 0 when close to 0
        if (primaryAudioSource.pitch <= 0.05f && desiredPitch < primaryAudioSource.pitch)
        {
            primaryAudioSource.pitch = 0;
        }
        else
        {
            // The blend factor is unscaledDeltaTime * 2, so the pitch keeps moving while the
            // game's time scale is changed; at 60 fps each frame closes about 3.3% of the
            // remaining gap, which is why the snap to 0 above is needed to finish a fade-out.
            primaryAudioSource.pitch = Mathf.Lerp(primaryAudioSource.pitch, desiredPitch, Time.unscaledDeltaTime * 2);
        }
        secondaryAudioSource.pitch = primaryAudioSource.pitch;
    }

    public void OnEvent(GameEvent e)
    {
        // Both end-of-life events switch to a new random track, cross-faded like any other change.
        if (e.type == GameEvent.Type.GameOver || e.type == GameEvent.Type.PlayerDead)
        {
            ChangeMusicRandom();
        }
    }
}
