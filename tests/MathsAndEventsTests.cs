/*
 * Checks small helpers on their own: angle and vector conversions, the area test, tetromino
 * offsets and block types, and quicksort. It also checks that the event bus delivers each
 * triggered GameEvent to every registered listener in order. Finally, SaveManager must write
 * GameData under the temporary data folder and read it back.
 */
using System.Collections.Generic;
using System.Linq;
using Solretor;
using Solretor.Events;
using UnityEngine;
using Xunit;

public class MathsAndEventsTests : EngineTest
{
    class Recorder : EventListener<GameEvent>
    {
        public readonly List<string> Heard = new List<string>();
        readonly string name;
        public Recorder(string name) { this.name = name; }
        public void OnEvent(GameEvent e) => Heard.Add(name + ":" + e.type);
    }

    [Fact]
    public void Maths_Coord2_Tetromino_Quicksort()
    {
        Assert.Equal(90f, Coord2.AngleTo(Vector2.zero, Vector2.up), 3);
        // The y component plays no part here. (0, 5, -1) is read in the x–z plane as (0, -1), a
        // heading of -90 degrees, which To360 maps to 270.
        Assert.Equal(270f, Coord2.To360(Coord2.AngleOf(new Vector3(0, 5, -1))), 3);
        Assert.Equal(new Vector2(3, 4), new Vector3(3, 9, 4).ToVec2());
        // x = 20.5 is out while (20, 25) is in, so the x limit lies between 20 and 20.5 and y
        // reaches at least 25.
        Assert.True(Coord2.IsOut(new Vector2(20.5f, 0)) && !Coord2.IsOut(new Vector2(20, 25)));
        var t = Tetromino.Create((int)Tetromino.Shape.T, true);
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1) }, t.Keys);
        Assert.All(t.Values, v => Assert.Equal(Tetromino.BlockType.Core, v));
        Assert.All(Tetromino.Create(14, false).Values, v => Assert.Equal(Tetromino.BlockType.Enemy, v));
        // Duplicates are kept, so both 3s appear in the result.
        Assert.Equal(new[] { 1, 2, 3, 3, 5, 9 }, Sorting.Quicksort(new List<int> { 3, 9, 1, 5, 3, 2 }));
    }

    [Fact]
    public void EventBus_DeliversEachEventToEveryListenerInOrder()
    {
        var first = new Recorder("a");
        var second = new Recorder("b");
        first.EventStartListening();
        // The extension method and EventRegister register in the same way, and each listener hears
        // the events in the order they were triggered.
        EventRegister.EventStartListening(second);
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.Pause));
        // An event built from GameRetry is recorded under the name Restart.
        EventManager.TriggerEvent(new GameEvent(GameEvent.Type.GameRetry));
        Assert.Equal(new[] { "a:Pause", "a:Restart" }, first.Heard);
        Assert.Equal(new[] { "b:Pause", "b:Restart" }, second.Heard);
    }

    [Fact]
    public void SaveManager_SavesAndLoadsGameData_NullWithoutFile()
    {
        // Load returns null while no file exists. The file lands under DataFolder because
        // EngineTest points PERSISTENT_DATA_PATH there.
        Assert.Null(SaveManager.Load("gameData.gd", "SaveManager"));
        SaveManager.Save(new GameData { playerData = new PlayerData("ada", 42) }, "gameData.gd", "SaveManager");
        var loaded = (GameData)SaveManager.Load("gameData.gd", "SaveManager");
        Assert.Equal("ada", loaded.playerData.name);
        Assert.Equal(42, loaded.playerData.bestScore);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataFolder, "SaveManager", "gameData.gd")));
    }
}
