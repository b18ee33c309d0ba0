/*
 * Singleton that drives the game's state machine and time scale. Public methods such as StartGame
 * or PauseGame set the static state and broadcast a GameEvent. This manager also listens to those
 * events, so stopping and resuming the clock and recording the start time happen in OnEvent when
 * the event comes back. Awake registers the listener before loadGame, which raises Title, loads
 * the first level additively and loads or creates the save data.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Solretor.Events;
using Solretor;

public class GameManager : Singleton<GameManager>, EventListener<GameEvent>
{
    public enum State
    {
        Title,
        isPlaying,
        isPaused,
        isGameOver
    }

    public bool UpdateTimescale;
    public float DesiredTimescale = 1f;
    public bool IsGamePaused = true;
    [Range(1, 10)] public float RewindSpeed = 1f;
    private float timeScaleLerpSpeed = 10f;
    private bool isGameStarted;
    private float rewindTime;
    private float gameStartTime;

    public float GameTime
    {
        // Seconds since the Play event, in scaled time, so it stops advancing while paused; before
        // any Play it equals Time.time because gameStartTime is 0.
        get => Time.time - gameStartTime;
    }

    public static bool isPlaying { get; private set; }

    public static State state { get; private set; }

    private void Awake()
    {
        EventRegister.EventStartListening<GameEvent>(this);
        loadGame();
    }

    new void OnDestroy()
    {
        base.OnDestroy();
        EventRegister.EventStopListening<GameEvent>(this);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Keydown");
            // Escape only toggles between playing and paused; on the title or game over screens it
            // does nothing.
            if (state == State.isPlaying)
            {
                PauseGame();
                Debug.Log("lets pause");
            }
            else if (state == State.isPaused)
            {
                ResumeGame();
                Debug.Log("lets resume");
            }
        }

        updateTimeScale();
    }

    private void stopTime()
    {
        SetTimeScale(0f);
    }

    private void resumeTime()
    {
        SetTimeScale(1f);
    }

    public void SetTimeScale(float timescale)
    {
        DesiredTimescale = timescale;
    }

    private void loadGame()
    {
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.Title));
        state = State.Title;
        SceneController.Instance.LoadSceneAsync("lvl_1", LoadSceneMode.Additive, null, 0f);
        GameData gameData = (GameData) SaveManager.Load("gameData.gd", "SaveManager");
        // A null result means no save was loaded, and a fresh GameData becomes current.
        if (gameData != null)
        {
            Debug.Log("loaded previous data.");
            GameData.current = gameData;
        }
        else
        {
            Debug.Log("No previous data. Create new.");
            GameData.current = new GameData();
        }
    }


    public void StartGame()
    {
        state = State.isPlaying;
        isPlaying = true;
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.Play));
    }

    public void RestartGame()
    {
        state = State.isPlaying;
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.Restart));
    }

    public void PauseGame()
    {
        state = State.isPaused;
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.Pause));
    }

    public void ResumeGame()
    {
        state = State.isPlaying;
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.Unpause));
    }

    public void GameOver()
    {
        state = State.isGameOver;
        isPlaying = false;
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.GameOver));
    }


    public void QuitGame()
    {
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.Quit));
        // The save runs after the Quit event has gone out, including to this manager's own
        // handler, which calls Application.Quit.
        SaveManager.Save(GameData.current, "gameData.gd", "SaveManager");
    }

    public void QuitApplication(float delay)
    {
        // WaitForSeconds counts scaled time, so while the time scale is 0 the quit waits until
        // time resumes.
        StartCoroutine(delayedQuitApplication(delay));
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    public bool IsCameraLock()
    {
        return UIManager.Instance.IsCameraLock();
    }

    private void updateTimeScale()
    {
        // Lerp only approaches its target, so a falling scale is snapped to 0 once it reaches
        // 0.05. Example: scale 1, target 0 and an unscaled frame of 0.016 s give t 0.16 and a new
        // scale of 0.84. Unscaled time keeps the easing going as the scale nears 0, and because
        // Lerp clamps t, a frame of 0.1 s or longer jumps straight to the target.
        if ((Time.timeScale) <= 0.05f && DesiredTimescale < Time.timeScale)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = Mathf.Lerp(Time.timeScale, DesiredTimescale, Time.unscaledDeltaTime * timeScaleLerpSpeed);
        }
    }

    private void startRecordingTime()
    {
        gameStartTime = Time.time;
    }

    private IEnumerator delayedQuitApplication(float delay)
    {
        yield return new WaitForSeconds(delay);
        QuitApplication();
    }

    public void OnEvent(GameEvent e)
    {
        switch (e.type)
        {
            case GameEvent.Type.Title:
                break;
            case GameEvent.Type.Play:
                startRecordingTime();
                break;
            case GameEvent.Type.GameOver:
                break;
            case GameEvent.Type.Pause:
                stopTime();
                break;
            case GameEvent.Type.Restart:
                break;
            case GameEvent.Type.Unpause:
                resumeTime();
                break;
            case GameEvent.Type.Quit:
                QuitApplication();
                break;
            default:
                break;
        }
    }
}
