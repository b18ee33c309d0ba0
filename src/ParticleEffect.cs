/*
 * Emits particles whenever the effect plays: defaultEmissionRate particles from OnPlay, or a
 * chosen count through Play(int).
 */
using UnityEngine;

public class ParticleEffect : Effect
{
    public ParticleSystem particleSystem;
    [SerializeField] private int defaultEmissionRate = 5;

    private void Start() {
        if (!particleSystem) {
            // If no system was assigned in the Inspector, the one on the same GameObject is used;
            // if there is none, emitting is skipped.
            particleSystem = GetComponent<ParticleSystem>();
        }
    }

    public override void OnPlay() {
        base.OnPlay();
        if (particleSystem) {
            particleSystem.Emit(defaultEmissionRate);
        }
    }

    public void Play(int emissionAmount) {
        Play();
        if (particleSystem) {
            // This burst is separate from any particles that Play() itself leads to.
            particleSystem.Emit(emissionAmount);
        }
    }
}
