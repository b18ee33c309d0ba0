/*
 * Drives a CanvasGroup from the fade callbacks of UIComponent: onFading writes the alpha, and the
 * begin and end callbacks switch raycast blocking and interactivity. In AutoHide mode, Update
 * starts a one-second fade-out once Duration seconds have passed since the last SetColor or fade
 * start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasGroupComponent : UIComponent
{
    public enum Mode
    {
        Manual,
        AutoHide
    }

    CanvasGroup canvasGroup;
    public Mode mode;
    [HideInInspector]
    [Tooltip("After this amount of time the component will auto hide")]
    public float Duration;
    float latestActivationTime;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        if (mode == Mode.AutoHide)
        {
            // Once the timeout passes, FadeOut is called again on every frame until something
            // resets latestActivationTime.
            if (Time.time - latestActivationTime >= Duration)
            {
                FadeOut(1f);
            }
        }
    }

    public override void SetColor(Color color)
    {
        base.SetColor(color);
        latestActivationTime = Time.time;
        canvasGroup.alpha = color.a;
    }
    /// <summary>
    /// Event that occurs right before the start of fading
    /// </summary>
    /// <param name="alpha">Current alpha of the component in question</param>
    protected override void onFadeBegin(float alpha)
    {
        base.onFadeBegin(alpha);
        // A fade from 0 enables input at once, and a fade from 1 disables it at once, so a panel
        // that is fading out cannot be clicked.
        if (alpha == 0)
        {
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
        }
        else if (alpha == 1)
        {
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }
        latestActivationTime = Time.time;
    }
    protected override void onFading(float alpha)
    {
        canvasGroup.alpha = alpha;
    }

    protected override void onFadeEnd(float alpha)
    {
        base.onFadeEnd(alpha);
        // At the end, a hidden panel blocks nothing and a fully shown one takes input; other final
        // alphas leave the flags as they were.
        if (alpha == 0)
        {
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }
        else if (alpha == 1)
        {
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
        }
    }
}
