/*
 * Vibrates every interval seconds from Start, and stops for good when a PlayerDead event arrives.
 */
using Solretor;
using Solretor.Events;
using UnityEngine;

public class AutoVibrator : Vibrator, EventListener<GameEvent>
{
    [SerializeField]
    private float interval;

    void Start()
    {
        EventRegister.EventStartListening(this);
        InvokeRepeating("Vibrate", 0f, interval);
    }

    void OnDestroy()
    {
        EventRegister.EventStopListening(this);
    }

    public override void Stop()
    {
        base.Stop();
        // Without this cancel, the repeating Vibrate call would go on after the base Stop.
        CancelInvoke("Vibrate");
    }

    public void OnEvent(GameEvent e)
    {
        if (e.type == GameEvent.Type.PlayerDead)
        {
            Stop();
        }
    }
}
