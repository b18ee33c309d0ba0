/*
 * Drives the menu layer. On Start it indexes every CanvasGroupComponent under MenuParent by object
 * name, and the Additive methods fade a panel in or out by that name with default or given
 * timings. Pause and Resume forward to GameManager and, while music is on, slow and quiet the
 * AudioManager music or restore it. menuState is set only in Start, to startMenu, which is also
 * the one state in which IsCameraLock returns true.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{

    public enum MENU_STATE
    {
        startMenu,
        none,
        MAIN_MENU,
        pauseMenu
    }

    public delegate void ChangeSceneDelegate();

    public static bool USE_SP_ROTATE = true;

    public Canvas worldspaceCanvas;

    [Header("Menus")]
    public UIComponent MenuParent;
    public UIComponent[] CanvasComponents;

    [Header("Buttons")]
    public UIComponent MenuButton;

    [Header("Settings")]
    public Font TextFont;
    public float DefaultDelay;

    public float DefaultFadeInDuration = 1f;
    public float DefaultFadeOutDuration = 1f;

    bool paused = false;

    const string MORE_GAMES = "http://www.baidu.com";

    Dictionary<string, CanvasGroupComponent> canvasGroupCollection;

    MENU_STATE menuState;

    // Use this for initialization
    void Start()
    {
        menuState = MENU_STATE.startMenu;

        canvasGroupCollection = new Dictionary<string, CanvasGroupComponent>();

        if (MenuParent)
        {
            // Passing true includes inactive children, so hidden panels can be found and faded in
            // later.
            CanvasGroupComponent[] canvases = MenuParent.transform.GetComponentsInChildren<CanvasGroupComponent>(true);

            for (int i = 0; i < canvases.Length; ++i)
            {
                // Keys are object names. Two panels with the same name make Add throw, and Start
                // stops there.
                canvasGroupCollection.Add(canvases[i].transform.name, canvases[i]);
            }
        }
        else
        {
            Debug.LogWarning("Please assign a parent canvas to UIManager");
        }
    }

    public void GotoMoreGames()
    {
        Application.OpenURL(MORE_GAMES);
    }

    public bool IsCameraLock()
    {
        return menuState == MENU_STATE.startMenu;
    }

    public void Pause()
    {
        Singleton<GameManager>.Instance.PauseGame();

        if (Singleton<AudioManager>.Instance.isMusicOn)
        {
            // Pitch 0.1 and volume 0.2 while paused. Resume sets both back to 1, so any other
            // levels set before pausing are not restored.
            Singleton<AudioManager>.Instance.SetPitch(0.1f);
            Singleton<AudioManager>.Instance.SetVolume(0.2f);
        }

        switch (Singleton<UIManager>.Instance.menuState)
        {
            case MENU_STATE.startMenu:


                break;
            case MENU_STATE.none:
                break;
            case MENU_STATE.MAIN_MENU:
                break;
        }
    }

    public void Resume()
    {
        Singleton<GameManager>.Instance.ResumeGame();

        if (Singleton<AudioManager>.Instance.isMusicOn)
        {
            Singleton<AudioManager>.Instance.SetVolume(1f);
            Singleton<AudioManager>.Instance.SetPitch(1f);
        }

        switch (menuState)
        {
            case MENU_STATE.startMenu:
                break;
            case MENU_STATE.none:
                break;

        }
    }

    public void AdditiveFadeIn(string canvasName)
    {
        Additive(canvasName, DefaultFadeInDuration, 0f);
    }

    public void AdditiveFadeOut(string canvasName)
    {
        AdditiveFadeOut(canvasName, DefaultFadeOutDuration, 0f);
    }

    public void Additive(string canvasName, float duration, float delay = 0f)
    {
        CanvasGroupComponent cgc;
        // An unknown name logs a warning and does nothing else.
        if (canvasGroupCollection.TryGetValue(canvasName, out cgc))
            cgc.FadeIn(duration, delay);
        else
            Debug.LogWarning("Cannot find canvas of name \"" + canvasName + "\"");
    }

    public void AdditiveFadeOut(string canvasName, float duration, float delay = 0f)
    {
        CanvasGroupComponent cgc;
        if (canvasGroupCollection.TryGetValue(canvasName, out cgc))
            cgc.FadeOut(duration, delay);
        else
            Debug.LogWarning("Cannot find canvas of name \"" + canvasName + "\"");
    }


    public void AdditiveFadeInAndOut(string canvasName)
    {
        // With the defaults of 1 and 1 this passes 2, giving one second in and one second out.
        AdditiveFadeInAndOut(canvasName, DefaultFadeInDuration + DefaultFadeOutDuration);
    }

    public void AdditiveFadeInAndOut(string canvasName, float duration)
    {
        // The fade-out is delayed by half the duration, so it starts as the fade-in ends; both
        // coroutines run on the same component while it waits.
        Additive(canvasName, duration / 2f, 0f);
        AdditiveFadeOut(canvasName, duration / 2f, duration / 2f);
    }

    public void testFadein ()
    {
        // Fades in the panel named FadeScreen over 10 seconds, after a 1 second delay.
        Additive("FadeScreen", 10f, 1f);


    }


}
