/*
 * Forwards clip playback to the AudioManager singleton, so a component on any object can trigger
 * pooled sound effects.
 */
using UnityEngine;


public class AudioManagerBehaviour:MonoBehaviour

{
	public void PlayClip(AudioClip audioClip)
	{
        Singleton<AudioManager>.Instance.PlayClip(audioClip); 
	}
    public void PlayClip(AudioClip audioClip,float pitch)
    {
        Singleton<AudioManager>.Instance.PlayClip(audioClip,pitch); 
    }
}
