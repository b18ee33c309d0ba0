// The stand-in engine's host surface (its own, not Unity's API): what the engine's player loop,
// input devices and editor would do, for the example and the tests to drive.
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Builds a scene: every object made inside is in place before any of them wakes.</summary>
        public static void LoadScene(System.Action build)
        {
            Runtime.Loading = true;
            try { build(); }
            finally { Runtime.Loading = false; }
            Runtime.WakeAll();
        }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float seconds = 1f / 60f) => Runtime.Step(seconds);

        public static void Frames(int count, float seconds = 1f / 60f)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Step(seconds);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down == Input.held.Contains(key)) return;
            if (down) { Input.held.Add(key); Input.down.Add(key); }
            else { Input.held.Remove(key); Input.up.Add(key); }
        }

        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
        public static void SetMouseButton(int button, bool down) => Input.SetMouseButton(button, down);

        /// <summary>Queues a pointer down on the object for the next frame; the left button goes down with it.</summary>
        public static void PointerDown(GameObject target) => Input.pointerQueue.Add(target);

        public static void SetBuildScenes(params string[] names)
        {
            SceneManagement.SceneManager.buildScenes.Clear();
            SceneManagement.SceneManager.buildScenes.AddRange(names);
        }

        public static void RegisterShader(string name) => Shader.registered.Add(name);

        public static bool QuitRequested => Application.quitRequested;
        public static Texture2D CursorTexture => Cursor.texture;
        public static string[] LoadedScenes => SceneManagement.SceneManager.loaded.ToArray();

        /// <summary>For tests: forgets every object, scene, input and time without sending messages.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            Input.Reset();
            Physics.Reset();
            AudioSource.Reset();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Application.quitRequested = false;
            Cursor.texture = null;
        }
    }
}
