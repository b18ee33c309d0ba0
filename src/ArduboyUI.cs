/*
 * Drives the menu canvases by name. Awake gathers every CanvasGroupComponent under MenuParent,
 * inactive ones included, keyed by GameObject name. FadeIn and FadeOut look canvases up there and
 * pass on durations and delays. On game events, GAME_OVER shows the game over menu, STOP_START
 * hides it and the start menu at once, and PAUSE and RESUME fade the pause menu. menuState follows
 * these fades and decides IsCameraLock, and Pause and Resume also call GameManager and soften or
 * restore the music.
 */
using System.Collections.Generic;
using Solretor.Events;
using UnityEngine;
using UnityEngine.UI;

public class ArduboyUI : MonoBehaviour, EventListener<GameEvent>
{
    public delegate void ChangeSceneDelegate();
    /// <summary>
    /// startMenu is set only by Awake; fading in a pause canvas sets pauseMenu, and any successful
    /// fade-out sets none.
    /// </summary>
    public enum MENU_STATE {
        startMenu,
        none,
        MAIN_MENU,
        pauseMenu
    }

    public static bool USE_SP_ROTATE = true;

    public Canvas worldspaceCanvas;
    [Header("Menus")]
    public UIComponent MenuParent;
    public UIComponent[] CanvasComponents;

    [Header("Buttons")]
    public UIComponent MenuButton;

    [Header("Settings")]
    public Font TextFont;
    public float GlobalDelay;
    public float DefaultFadeInTime = 0.25f;
    public float DefaultFadeOutTime = 0.25f;
    bool paused = false;

    const string MORE_GAMES = "http://www.baidu.com";

    private Dictionary<string, CanvasGroupComponent> canvasGroupCollection;
    [SerializeField] private MENU_STATE menuState;

    void OnEnable()
    {
        // if in a level
        if (GameManager.state == GameManager.State.isPlaying || GameManager.state == GameManager.State.isPaused)
        {
            // A zero duration and delay hide the menus instantly to match GameManager.state; other
            // states leave the menus as they are.
            FadeOut("Start Menu", 0f, 0f);
            FadeOut("Game Over Menu", 0f, 0f);
            FadeOut("Pause Menu", 0f, 0f);
        }
        else if (GameManager.state == GameManager.State.isGameOver)
        {
            FadeOut("Start Menu", 0f, 0f);
            FadeOut("Pause Menu", 0f, 0f);
            // After game over, only the game over menu stays visible.
            FadeIn("Game Over Menu", 0f, 0f);
        }
    }

    void Awake()
    {
        menuState = MENU_STATE.startMenu;
        canvasGroupCollection = new Dictionary<string, CanvasGroupComponent>();

        if (MenuParent)
        {
            // Passing true includes inactive children, so hidden menus are found too.
            var canvasGroups = MenuParent.transform.GetComponentsInChildren<CanvasGroupComponent>(true);

            for (int i = 0; i < canvasGroups.Length; i++)
            {
                // Keys are GameObject names such as the "Pause Menu" used in OnEvent; two children
                // with the same name make Add throw ArgumentException.
                canvasGroupCollection.Add(canvasGroups[i].transform.name, canvasGroups[i]);
            }
        }
        else
        {
            Debug.LogWarning("Please assign a parent canvas to UIManager");
        }

        this.EventStartListening();
    }

    void OnDestroy()
    {
        this.EventStopListening();
    }

    /// <summary>
    /// open the more games page
    /// </summary>
    public void GotoMoreGames()
    {
        // Opens the MORE_GAMES address through Application.OpenURL.
        Application.OpenURL(MORE_GAMES);
    }

    /// <summary>
    /// stops the camera from rotating down the medline
    /// </summary>
    public bool IsCameraLock()
    {
        bool rv;

        // Only startMenu locks the camera, so the first successful FadeOut unlocks it for good.
        switch (menuState)
        {
            case MENU_STATE.startMenu:
                rv = true;
                break;

            default:
                rv = false;
                break;
        }
        return rv;
    }

    /// <summary>
    /// pause game and visual effects
    /// </summary>
    public void Pause()
    {
        Singleton<GameManager>.Instance.PauseGame();
        // Music is slowed and quietened only when it is on, to pitch 0.1 and volume 0.2, which
        // Resume sets back to 1.
        if(Singleton<AudioManager>.Instance.isMusicOn)
        {
            Singleton<AudioManager>.Instance.SetPitch(0.1f);
            Singleton<AudioManager>.Instance.SetVolume(0.2f);

        }
        switch (menuState)
        {
            case MENU_STATE.startMenu:

                break;

            case MENU_STATE.none:
                break;

            case MENU_STATE.MAIN_MENU:
                break;
        }
    }

    /// <summary>
    /// resume game and other visual effects
    /// </summary>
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

    public void FadeIn(string canvasName)
    {
        FadeIn(canvasName, DefaultFadeInTime, 0f);
    }

    public void FadeOut(string canvasName)
    {
        FadeOut(canvasName, DefaultFadeOutTime, 0f);
    }

    public void FadeIn(string canvasName, float duration, float delay = 0f)
    {
        Debug.Log("Fade in: " + canvasName);
        CanvasGroupComponent c;
        if (canvasGroupCollection.TryGetValue(canvasName, out c))
        {
            // Any name containing "Pause" marks the pause state, and this is checked only when the
            // canvas exists.
            if (canvasName.Contains("Pause"))
            {
                menuState = MENU_STATE.pauseMenu;
            }
            c.FadeIn(duration, delay);
        }
        else
        {
            Debug.LogWarning("Cannot find canvas of name \"" + canvasName + "\"");
        }
    }

    public void FadeOut(string canvasName, float duration, float delay = 0f)
    {
        CanvasGroupComponent c;
        if (canvasGroupCollection.TryGetValue(canvasName, out c))
        {
            // Any fade-out resets the state, whichever canvas it hides.
            menuState = MENU_STATE.none;
            Debug.Log("fade out " + canvasName);
            c.FadeOut(duration, delay, null);
        }
        else
        {
            Debug.LogWarning("Cannot find canvas of name \"" + canvasName + "\"");
        }
    }

    public void FadeInAndOut(string canvasName)
    {
        // With the default times the total is 0.5 seconds.
        FadeInAndOut(canvasName, DefaultFadeInTime + DefaultFadeOutTime);
    }

    public void FadeInAndOut(string canvasName, float duration)
    {
        // The fade-out is queued at once with a delay of half the duration, so it starts when the
        // fade-in ends; e.g. 0.5 gives 0.25 s in, then 0.25 s out. Because FadeOut runs right
        // after FadeIn, a pause canvas leaves menuState at none.
        FadeIn(canvasName, duration / 2f, 0f);
        FadeOut(canvasName, duration / 2f, duration / 2f);
    }

    public void testFadein()
    {
        // Fades FadeScreen in over 10 seconds after a 1 second delay.
        FadeIn("FadeScreen", 10f, 1f);
    }

    private void showGameOverMenu()
    {
        FadeIn("Game Over Menu");
    }

    public void OnEvent(GameEvent e)
    {
        if (e.type == GameEvent.Type.GAME_OVER)
        {
            showGameOverMenu();
        }

        else if (e.type == GameEvent.Type.STOP_START)
        {
            Debug.Log("Game Started, fADE OUTSTART");
            // Zero times hide both menus at once when play starts.
            FadeOut("Game Over Menu", 0f, 0f);
            FadeOut("Start Menu", 0f, 0f);
        }

        else if (e.type == GameEvent.Type.PAUSE)
        {
            // Uses DefaultFadeInTime; RESUME fades the pause menu out with DefaultFadeOutTime.
            FadeIn("Pause Menu");

        }

        else if (e.type == GameEvent.Type.RESUME)
        {
            FadeOut("Pause Menu");

        }
    }
}
