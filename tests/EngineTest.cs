using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Solretor.Events;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, no event listeners, its own data folder and a fixed
/// random seed; Logs collects what the game logs.
/// </summary>
public abstract class EngineTest : System.IDisposable
{
    protected readonly List<string> Logs = new List<string>();
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "enginetest-" + System.Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Reboot();
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataFolder);
        Random.InitState(1);
        Application.logMessageReceived += OnLog;
    }

    /// <summary>Forgets every object and event listener, as a new run of the game starts.</summary>
    protected static void Reboot()
    {
        EngineHost.Reset();
        ((System.Collections.IDictionary)typeof(EventManager).GetField("listeners", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }

    void OnLog(string message, string stackTrace, LogType type) => Logs.Add(type == LogType.Log ? message : type + ": " + message);

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineHost.Reset();
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
    }

    protected static void Frames(int count) => EngineHost.Frames(count);

    /// <summary>The example's whole scene, woken and started.</summary>
    protected static void BuildGame()
    {
        GameScene.Build();
        Frames(1);
    }

    protected static T Find<T>(string name) => GameScene.Find(name).GetComponent<T>();
}
