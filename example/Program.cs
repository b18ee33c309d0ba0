// The host's part: builds the game's scene, then reads one command a line from standard input
// until its end or Application.Quit (see README.md for the commands).
using System.Globalization;
using Solretor.Events;
using TMPro;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Random.InitState(7);
        new EventLog().EventStartListening();
        GameScene.Build();
        string line;
        while (!EngineHost.QuitRequested && (line = System.Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 4, System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            System.Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "frames": EngineHost.Frames(int.Parse(words[1])); break;
                case "key": EngineHost.SetKey(Key(words[1]), true); EngineHost.Step(); EngineHost.SetKey(Key(words[1]), false); break;
                case "hold": EngineHost.SetKey(Key(words[1]), true); break;
                case "release": EngineHost.SetKey(Key(words[1]), false); break;
                case "mouse": EngineHost.SetMousePosition(new Vector3(Number(words[1]), Number(words[2]), 0)); break;
                case "down": EngineHost.SetMouseButton(0, true); break;
                case "up": EngineHost.SetMouseButton(0, false); break;
                case "click": Target(words[1], t => EngineHost.PointerDown(t)); break;
                case "call": Target(words[1], t => t.SendMessage(words[2], words.Length > 3 ? Argument(words[3]) : null)); break;
                case "show":
                    foreach (Transform t in Object.FindObjectsOfType(typeof(Transform)))
                        System.Console.WriteLine(t.name + " [" + t.gameObject.tag + "] " + t.position + (t.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text ? " \"" + text.text + "\"" : ""));
                    break;
                default: System.Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
    }

    /// <summary>Prints each game event as it is raised.</summary>
    class EventLog : EventListener<GameEvent>
    {
        public void OnEvent(GameEvent e) => System.Console.WriteLine("event: " + e.type);
    }

    static KeyCode Key(string name) => (KeyCode)System.Enum.Parse(typeof(KeyCode), name, true);
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static object Argument(string text)
    {
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return f;
        return text;
    }

    static void Target(string name, System.Action<GameObject> action)
    {
        var target = GameScene.Find(name) ?? GameScene.Find(name.Replace('_', ' '));
        if (target) action(target);
        else System.Console.WriteLine("no active object named " + name);
    }
}
