/*
 * Drives the whole game through boot, start, pause, game over, restart and quit. It also drives a
 * lone SceneController through additive loads, unloads and saved scene lists. After counted frames
 * it checks the state, logs, raised events and loaded scenes. The shared heard list collects
 * GameEvent names from an Ear and the controller's load and unload notices, so each expected
 * sequence holds only what that case registered. Started and Scenes are the two setup paths, and
 * Press holds a key for exactly one frame.
 */
using System.Collections.Generic;
using System.Linq;
using Solretor;
using Solretor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameFlowTests : EngineTest
{
    const LoadSceneMode Add = LoadSceneMode.Additive;
    /// <summary>
    /// Ear and the handlers added in Scenes both fill this list, and it is compared in order.
    /// Registering before or after BuildGame therefore decides whether the Title event raised at
    /// boot is recorded.
    /// </summary>
    readonly List<string> heard = new List<string>();

    class Ear : EventListener<GameEvent>
    {
        public List<string> To;
        public void OnEvent(GameEvent e) => To.Add(e.type.ToString());
    }

    static GameManager GM => GameManager.Instance;
    static string[] Loaded => EngineHost.LoadedScenes;
    static string Saved => PlayerPrefs.GetString("SceneInfo");
    static PlayerData Data => Find<PlayerDataBehaviour>("Player").data;

    /// <summary>
    /// The key is down for exactly one frame and released before the next one, so a key press is
    /// seen once. PauseAndResume relies on this: two presses of Escape pause and then resume.
    /// </summary>
    static void Press(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        Frames(1);
        EngineHost.SetKey(key, false);
    }

    /// <summary>
    /// The Ear is registered after BuildGame, so the boot-time Title event is missed and heard
    /// starts with Play.
    /// </summary>
    Player Started()
    {
        BuildGame();
        new Ear { To = heard }.EventStartListening();
        Frames(70);
        Find<GameManagerBehaviour>("Start Button").StartGame();
        return Find<Player>("Player");
    }

    /// <summary>
    /// The build list gives A index 1, B index 2 and Scene 1 index 3. The single frame lets the
    /// controller wake and start before the handlers are attached.
    /// </summary>
    SceneController Scenes()
    {
        EngineHost.LoadScene(() =>
        {
            EngineHost.SetBuildScenes("Persistent", "A", "B", "Scene 1");
            SceneManager.LoadScene("Persistent");
            GameScene.Make("SceneController", null, typeof(SceneController));
        });
        Frames(1);
        var sc = Find<SceneController>("SceneController");
        sc.NextSceneLoaded += (s, e) => heard.Add("loaded");
        sc.PreviousSceneUnloaded += (s, e) => heard.Add("unloaded");
        return sc;
    }

    [Fact]
    public void Boot_MakesNewDataRaisesTitleAndLoadsLevel()
    {
        new Ear { To = heard }.EventStartListening();
        BuildGame();
        Assert.Equal(new[] { "Title" }, heard);
        Assert.Equal(GameManager.State.Title, GameManager.state);
        Assert.Contains("No previous data. Create new.", Logs);
        Assert.NotNull(GameData.current);
        Assert.Equal(new[] { "Persistent", "lvl_1" }, Loaded);
    }

    [Fact]
    public void StartGame_HidesMenusFocusesConsolesAndBeginsWaves()
    {
        Started();
        Assert.Equal(new[] { "Play" }, heard);
        Assert.Equal(GameManager.State.isPlaying, GameManager.state);
        Assert.Null(GameScene.Find("Start Menu"));
        Assert.Null(GameScene.Find("Game Over Menu"));
        Frames(60);
        // GameTime reads 1 after 60 frames from StartGame, so each frame advances game time by
        // 1/60 s. The other frame counts read against this step.
        Assert.Equal(1f, GM.GameTime, 2);
        Assert.InRange(GameScene.Find("Consoles").transform.position.z, 8.5f, 8.6f);
        Assert.DoesNotContain("Wave: 1", Logs);
        // Wave 1 is logged after 185 frames (about 3.1 s) but not after 60.
        Frames(125);
        Assert.Contains("Wave: 1", Logs);
    }

    [Fact]
    public void PauseAndResume_EscapeEasesTimeToZeroAndBack()
    {
        Started();
        // Escape eases timeScale toward zero. After 5 frames it is part-way, and after 35 frames
        // it is 0 and the state is paused.
        Press(KeyCode.Escape);
        Frames(5);
        Assert.InRange(Time.timeScale, 0.1f, 0.9f);
        Frames(30);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(GameManager.State.isPaused, GameManager.state);
        Assert.Equal(1f, Find<CanvasGroup>("Pause Menu").alpha);
        Press(KeyCode.Escape);
        Frames(60);
        Assert.Equal(1f, Time.timeScale, 3);
        Assert.Null(GameScene.Find("Pause Menu"));
        Assert.Equal(new[] { "Play", "Pause", "Unpause" }, heard);
    }

    [Fact]
    public void GameOver_BoundaryClearsPlayfieldAndShowsScore()
    {
        var player = Started();
        Press(KeyCode.E);
        player.AddBlock(new Vector2(0, -1), player.ArmorPrefab);
        var enemy = Generator.CreateEnemy(new Vector2(5, 5), Vector2.zero, Vector2.zero);
        enemy.InitBlocks();
        var bullet = Generator.CreateBullet(new Vector2(-5, 5), Vector2.zero, Vector2.zero);
        Frames(1);
        // This is set before the boundary crossing, so the Score text can be compared with it at
        // the end.
        Data.highScore = 40;
        // Putting the player at x = -15 ends the game within two frames. The asserts that follow
        // check that the player, its armour, the enemy blocks and the bullet were all cleared.
        player.transform.position = new Vector3(-15, 0, 0);
        Frames(2);
        Assert.Equal(GameManager.State.isGameOver, GameManager.state);
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.DoesNotContain(player.GetComponentsInChildren<Transform>(), t => t.tag == "PlayerArmorBlock");
        Assert.All(enemy.GetComponentsInChildren<EnemyBlock>(true), b => Assert.False(b.gameObject.activeSelf));
        Assert.False(bullet.gameObject.activeSelf);
        var sources = GameScene.Find("AudioManager").GetComponents<AudioSource>();
        Assert.Contains(sources[1].clip, AudioManager.Instance.BGMList);
        Assert.Contains(Object.FindObjectsOfType(typeof(AudioNode)), n => ((AudioNode)n).audioClip.name == "Death");
        var screen = GameScene.Find("ArduboyConntroller4Elnoren").transform.GetChild(0);
        // The first three frames are exempt, so the screen child may be displaced briefly. From
        // the fourth frame on it must sit at its local origin.
        for (int i = 0; i < 200; i++)
        {
            Frames(1);
            if (i > 2) Assert.Equal(Vector3.zero, screen.localPosition);
        }
        Assert.Equal(1f, Find<CanvasGroup>("Game Over Menu").alpha);
        Assert.Equal(Data.highScore.ToString(), Find<TMPro.TextMeshProUGUI>("Score").text);
        // No wave starts after game over, even though more than the 185 frames that bring wave 1
        // after StartGame have passed.
        Assert.DoesNotContain("Wave: 1", Logs);
    }

    [Fact]
    public void Restart_ResetsScoreAndLetsPlayerMoveAgain()
    {
        var player = Started();
        // RightArrow stays held throughout. For 10 frames after GameOver the player does not move.
        // In the 30 frames after RestartGame it moves 5 units, which is 10 units per second at
        // 1/60 s per frame.
        EngineHost.SetKey(KeyCode.RightArrow, true);
        GM.GameOver();
        Data.highScore = 9;
        Frames(10);
        Assert.Equal(0f, player.transform.position.x);
        Find<GameManagerBehaviour>("Retry Button").RestartGame();
        Assert.Equal("Restart", heard.Last());
        // RestartGame resets the score at once, before any frame runs.
        Assert.Equal(0, GameData.current.playerData.highScore);
        Frames(30);
        Assert.Equal(5f, player.transform.position.x, 1);
    }

    [Fact]
    public void QuitGame_QuitsAndSavesDataTheNextBootLoads()
    {
        BuildGame();
        Data.highScore = 12;
        // QuitGame requests the quit and also writes the save. DataFolder outlives Reboot, so the
        // second boot loads highScore 12.
        GM.QuitGame();
        Assert.True(EngineHost.QuitRequested);
        Reboot();
        BuildGame();
        Assert.Contains("loaded previous data.", Logs);
        Assert.Equal(12, GameData.current.playerData.highScore);
    }

    [Fact]
    public void Quit_QuitApplicationWaitsForItsDelay()
    {
        BuildGame();
        // With a 1 s delay at 1/60 s per frame, 50 frames are too few and 70 are enough.
        Find<GameManagerBehaviour>("Start Button").QuitApplication(1f);
        Frames(50);
        Assert.False(EngineHost.QuitRequested);
        Frames(20);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void Scenes_LoadUnloadRaiseEventsAndSavedListLoadsBack()
    {
        var sc = Scenes();
        int called = 0;
        // A waits 0.5 s (30 frames) while B loads without delay. So after 20 frames only B is
        // loaded, and after 40 frames A follows and its callback has run once.
        sc.LoadSceneAsync("A", Add, () => called++, 0.5f);
        sc.LoadScene("B", Add);
        Frames(20);
        Assert.Equal(new[] { "Persistent", "B" }, Loaded);
        Frames(20);
        Assert.Equal(new[] { "Persistent", "B", "A" }, Loaded);
        Assert.Equal(1, called);
        Assert.Equal(new[] { "loaded", "loaded" }, heard);
        // The saved string joins the loaded non-persistent scenes with '|'. GetScenceInfo loads
        // this list back after Reboot.
        Assert.Equal("A|B", Saved);
        Reboot();
        heard.Clear();
        sc = Scenes();
        sc.GetScenceInfo();
        Frames(2);
        Assert.Equal(new[] { "Persistent", "A", "B" }, Loaded);
        sc.UnloadSceneAsync("A");
        // Index 2 is B both in the build list and in the current load order. Both remaining scenes
        // therefore unload within the same two frames.
        sc.UnloadSceneAsync(2);
        Frames(2);
        Assert.Equal(new[] { "Persistent" }, Loaded);
        Assert.Equal(new[] { "loaded", "loaded", "unloaded", "unloaded" }, heard);
        // With only Persistent left, the saved list is empty.
        Assert.Equal("", Saved);
    }

    [Fact]
    public void Scenes_ReloadBranch_UnloadsFirstThenLoadsAgainKeepingNames()
    {
        var sc = Scenes();
        sc.LoadSceneAsync("A", Add);
        Frames(2);
        Assert.Equal(("Scene 1", "A"), (sc.LastSceneName, sc.CurrentSceneName));
        // Loading a scene that is already loaded unloads it first and then loads it again, as the
        // log sequence shows. The single-mode LoadScene("A") then leaves only A, dropping
        // Persistent.
        sc.LoadSceneAsync("A", Add);
        Frames(2);
        sc.LoadScene("A");
        Frames(2);
        Assert.Equal(new[] { "Loaded scene A", "Unloaded scene A", "Loaded scene A", "Unloaded scene A", "Loaded scene A" },
            Logs.Where(l => l.EndsWith("scene A")));
        Assert.Equal(new[] { "A" }, Loaded);
        sc.UnloadSceneAsync("A");
        Frames(2);
        // Unloading and reloading A keeps the names recorded by the first load, and the saved list
        // holds just A.
        sc.LoadSceneAsync("A", Add);
        Frames(2);
        Assert.Equal(new[] { "A" }, Loaded);
        Assert.Equal(("Scene 1", "A"), (sc.LastSceneName, sc.CurrentSceneName));
        Assert.Equal("A", Saved);
    }

    [Fact]
    public void Scenes_UnloadOfMissingSceneDoesNothing_UnloadAllKeepsPersistent()
    {
        var sc = Scenes();
        sc.LoadSceneAsync("A", Add);
        sc.LoadSceneAsync("B", Add);
        Frames(2);
        // Scene 1 was never loaded, and index 3 is Scene 1 in the build list. Neither call unloads
        // anything or raises an event.
        sc.UnloadSceneAsync("Scene 1");
        sc.UnloadSceneAsync(3);
        Frames(2);
        Assert.Equal(new[] { "Persistent", "A", "B" }, Loaded);
        Assert.Equal(new[] { "loaded", "loaded" }, heard);
        // OnLog prefixes non-Log messages with their type and ": ", so this checks that no warning
        // or error was logged.
        Assert.DoesNotContain(Logs, l => l.Contains(": "));
        // UnLoadAllScenes unloads A and B, raising two unloaded notices, and keeps Persistent.
        sc.UnLoadAllScenes();
        Frames(2);
        Assert.Equal(new[] { "Persistent" }, Loaded);
        Assert.Equal("", Saved);
        Assert.Equal(2, heard.Count(h => h == "unloaded"));
    }

    [Fact]
    public void GameData_PlayerDataBehaviourHandsItsDataOrTakesLoadedOne()
    {
        BuildGame();
        // Without a save, the behaviour's own PlayerData becomes the current data. Once a file
        // exists, the loaded data replaces the behaviour's data instead.
        Assert.Same(Data, GameData.current.playerData);
        Reboot();
        SaveManager.Save(new GameData { playerData = new PlayerData("ada", 7) }, "gameData.gd", "SaveManager");
        BuildGame();
        Assert.Equal("ada", Data.name);
        Assert.Same(GameData.current.playerData, Data);
    }
}
