/*
 * Plays the death clip through the shared AudioManager when a GameOver event arrives, if a clip is
 * assigned, listening from Start until destruction.
 */
using UnityEngine;
using Solretor.Events;

public class PlayerAudio : MonoBehaviour, EventListener<GameEvent> {

    [Header("Audio Clips")]
	[SerializeField] private AudioClip deathClip;

    void Start()
    {
        this.EventStartListening();
    }
    void OnDestroy()
    {
        this.EventStopListening();
    }
    public void OnEvent(GameEvent e){
        if (e.type == GameEvent.Type.GameOver){
            if (deathClip) Singleton<AudioManager>.Instance.PlayClip(deathClip);
        }
    }
}
