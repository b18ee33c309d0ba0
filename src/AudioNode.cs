/*
 * Plays its assigned clip each time the object is activated and deactivates itself once playback
 * ends, which returns it to the pool for reuse.
 */
using UnityEngine;

[System.Serializable]
public class AudioNode : MonoBehaviour
{
    public AudioClip audioClip;
    private AudioSource _audioSource;
    public float realVolume = 1f;
    public float durationTime = 3f;

    public AudioSource audioSource
    {
        get
        {
            // Looks up the AudioSource on first use and caches it, so the lookup cost is paid
            // once.
            if (!_audioSource)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            return _audioSource;
        }
    }

    public string Name
    {
        get
        {
            return audioClip.name;
        }
    }

    void OnEnable()
    {
        if (audioClip)
        {
            audioSource.clip = audioClip;
            audioSource.Play();
        } else
        {
            Debug.LogWarning("you are trying to play an audio but you haven't assigned anything");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A finished clip means isPlaying is false; deactivating then lets the next PlayClip reuse
        // this node.
        if (audioSource && !audioSource.isPlaying)
        {
            gameObject.SetActive(false);
        }
    }
}
