/*
 * Shakes this object by moving its local x and y to random offsets every frame for a set time,
 * then puts it back where it started. Vibrate restarts any shake in progress, and Stop ends the
 * current shake on its next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Vibrator : MonoBehaviour
{

    [Tooltip("The duration of the shake")]
    public float Duration;
    [Tooltip("The magnitude of the shake")]
    public float Magnitude;

    private bool isShaking = false;
    /// <summary>
    /// Where the running shake started; isAway is set until that shake puts the object back.
    /// </summary>
    private Vector3 originalPos;
    private bool isAway = false;

    public void Vibrate()
    {
        Vibrate(Duration, Magnitude);
    }

    public void Vibrate(float duration, float magnitude)
    {
        if (gameObject.activeInHierarchy)
        {
            // Any earlier shake is stopped here, and its object put back, before the new one begins.
            StopAllCoroutines();
            if (isAway) transform.localPosition = originalPos;
            isShaking = true;
            StartCoroutine(vibrate(duration, magnitude));
        }
    }

    public virtual void Stop()
    {
        isShaking = false;
    }
    IEnumerator vibrate(float duration, float magnitude)
    {
        isShaking = true;

        originalPos = transform.localPosition;
        isAway = true;

        float elapsed = 0.0f;

        while (elapsed < duration && isShaking)
        {
            // Offsets lie in [-magnitude, magnitude] and replace x and y outright rather than
            // adding to the start position; only z is kept.
            float x = Random.Range(-1f, 1f) * magnitude;
            float y = Random.Range(-1f, 1f) * magnitude;

            transform.localPosition = new Vector3(x, y, originalPos.z);

            // This uses scaled time, so the shake does not count down while Time.timeScale is 0
            // and runs until Stop.
            elapsed += Time.deltaTime;

            yield return null;
        }

        // Also reached after Stop, since the loop checks isShaking every frame.
        transform.localPosition = originalPos;
        isAway = false;
    }

}
