/*
 * Base for UI elements that fade in and out. FadeIn and FadeOut make sure the object is active,
 * then run a coroutine that moves the alpha field between 0 and 1 over a duration and reports each
 * value through three virtual hooks that subclasses override to apply it. A fade waits out its
 * delay, calls onFadeBegin with the alpha it starts from, then onFading each frame. At the end it
 * sets the final alpha, runs the callback and calls onFadeEnd. Fades use unscaled time, so they
 * still run while Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UIComponent : MonoBehaviour
{
    public enum ExitAction
    {
        None,
        Disable
    }

    public delegate void FadeCallback();

    public ExitAction OnExit;

    /// <summary>
    /// The last value handed to the hooks; it starts at 1, so the first fade-in's onFadeBegin sees
    /// 1, not 0.
    /// </summary>
    protected float alpha = 1f;

    protected virtual void onFadeBegin(float alpha)
    {

    }
    protected virtual void onFading(float alpha)
    {

    }
    protected virtual void onFadeEnd(float alpha)
    {

    }

    public virtual void SetColor(Color color)
    {
        // Stops every running fade on this component, leaving alpha at whatever value it had
        // reached.
        StopAllCoroutines();
    }

    public void FadeIn(float duration, float delay, FadeCallback callback)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            this.gameObject.SetActive(true);
        }

        // This is still false when a parent is inactive, and then no fade starts.
        if (this.gameObject.activeInHierarchy)
        {
            // Earlier fades are not stopped, so a delayed fade-out can be queued while a fade-in
            // runs, as UIManager does.
            StartCoroutine(fadeIn(duration, delay, callback));
        }
    }
    public void FadeIn(float duration)
    {
        FadeIn(duration, 0f, null);
    }
    public void FadeIn(float duration, float delay)
    {
        FadeIn(duration, delay, null);
    }
    public void FadeIn(float duration, FadeCallback callback)
    {
        FadeIn(duration, 0f, callback);
    }


    public void FadeOut(float duration, float delay, FadeCallback callback = null)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            this.gameObject.SetActive(true);
        }

        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(fadeOut(duration, delay, callback));
        }
        else
        {
            Debug.Log("You are trying to fade out a UI component that is not active");
        }
    }
    public void FadeOut(float duration)
    {
        FadeOut(duration, 0f, null);
    }

    public void FadeOut(float duration, FadeCallback callback)
    {
        FadeOut(duration, 0f, callback);
    }

    IEnumerator fadeIn(float duration, float delay = 0f, FadeCallback callback = null)
    {
        if (delay != 0f)
            yield return new WaitForSecondsRealtime(delay);

        onFadeBegin(alpha);

        gameObject.SetActive(true);

        if (duration == 0f)
        {
            alpha = 1f;
            onFading(alpha);
        }
        else
        {
            float totalTime = 0f;
            while (totalTime < duration)
            {
                totalTime += Time.unscaledDeltaTime;
                // Lerp clamps its factor, so a last frame that passes the duration still gives
                // exactly 1; with a duration of 1 and frames of 0.3 s, alpha goes 0.3, 0.6, 0.9,
                // 1.
                alpha = Mathf.Lerp(0f, 1f, totalTime / duration);
                onFading(alpha);

                yield return 0;
            }
        }

        alpha = 1f;

        if (callback != null)
            callback();

        onFadeEnd(alpha);
    }


    IEnumerator fadeOut(float duration, float delay = 0f, FadeCallback callback = null)
    {
        if (delay != 0f)
            yield return new WaitForSecondsRealtime(delay);

        onFadeBegin(alpha);

        float totalTime = 0f;
        if (duration == 0f)
        {
            alpha = 0f;
            onFading(alpha);
        }
        else
        {
            while (totalTime < duration)
            {
                totalTime += Time.unscaledDeltaTime;
                alpha = Mathf.Lerp(1f, 0f, totalTime / duration);
                onFading(alpha);

                yield return 0;
            }
        }
        alpha = 0f;

        if (callback != null)
            callback();

        onFadeEnd(alpha);

        // Disabling comes last, after the callback and onFadeEnd, and happens only after a
        // fade-out.
        if (OnExit == ExitAction.Disable)
            gameObject.SetActive(false);
    }
}
