/*
 * Swings, scales or shifts an object back and forth around the pose it has when played. OnPlay
 * records a from/to range on each side of the current local values, and OnPlaying interpolates
 * across it by GetTime()/Duration. Only the channels whose flag is set are written.
 */
using UnityEngine;

/// <summary>
/// 振荡器
/// </summary>
public class Oscillator : Effect
{
    [SerializeField] private bool oscillateAngle = false;
    [SerializeField] private Vector3 rotateAngle;
    private Vector3 fromAngle;
    private Vector3 toAngle;

    [SerializeField] private bool oscillateScale = false;
    [SerializeField] private Vector3 scale;
    private Vector3 fromScale;
    private Vector3 toScale;

    [SerializeField] private bool oscillatePosition = false;
    [SerializeField] private Vector3 position;
    private Vector3 fromPosition;
    private Vector3 toPosition;

    public override void OnPlay() {
        base.OnPlay();
        // The range is centred on the current pose. With rotateAngle (0,30,0) and a y of 10, the
        // angle sweeps from -20 to 40.
        fromAngle = transform.localEulerAngles - rotateAngle;
        toAngle = transform.localEulerAngles + rotateAngle;
        fromScale = transform.localScale - scale;
        toScale = transform.localScale + scale;
        fromPosition = transform.localPosition - position;
        toPosition = transform.localPosition + position;
    }

    public override void OnPlaying() {
        base.OnPlaying();
        if (oscillateAngle) {
            // Vector3.Lerp clamps t to 0..1, so once GetTime() passes Duration the value stays at
            // the far end.
            transform.localEulerAngles = Vector3.Lerp(fromAngle, toAngle, GetTime() / Duration);
        }

        if (oscillateScale) {
            transform.localScale = Vector3.Lerp(fromScale, toScale, GetTime() / Duration);
        }

        if (oscillatePosition) {
            transform.localPosition = Vector3.Lerp(fromPosition, toPosition, GetTime() / Duration);
        }
    }
}
