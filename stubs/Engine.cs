// Stand-in for the Unity engine's services (not Unity's code): time, input, logging, the
// application, physics, camera, audio, rendering holders and scenes, with only the members the
// game's scripts call.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            unscaledTime += seconds;
        }

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        internal static readonly List<GameObject> pointerQueue = new List<GameObject>();
        static Vector3 previousMouse;
        static GameObject pressedObject, hoveredObject;
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X": return mousePosition.x - previousMouse.x;
                case "Mouse Y": return mousePosition.y - previousMouse.y;
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }
        static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        internal static void SetMouseButton(int button, bool isDown)
        {
            if (mouseHeld[button] == isDown) return;
            mouseHeld[button] = isDown;
            (isDown ? mouseDown : mouseUp)[button] = true;
        }

        // Pointer messages: queued presses, the release of the pressed object, and hover changes.
        internal static void DeliverPointer()
        {
            foreach (var g in pointerQueue.ToList())
            {
                if (!g || !g.activeInHierarchy) continue;
                SetMouseButton(0, true);
                var data = new EventSystems.PointerEventData { pointerPress = g, position = mousePosition };
                foreach (var h in g.GetComponents<EventSystems.IPointerDownHandler>()) h.OnPointerDown(data);
                Message(g, "OnMouseDown");
                pressedObject = g;
            }
            pointerQueue.Clear();
            if (mouseUp[0] && pressedObject) { Message(pressedObject, "OnMouseUp"); pressedObject = null; }
            var cam = Camera.main;
            GameObject hover = null;
            if (cam)
            {
                var ray = cam.ScreenPointToRay(mousePosition);
                if (Physics.Raycast(ray.origin, ray.direction, out var hit, float.PositiveInfinity, ~4)) hover = hit.collider.gameObject;
            }
            if (hover == hoveredObject) return;
            if (hoveredObject) Message(hoveredObject, "OnMouseExit");
            hoveredObject = hover;
            if (hover) Message(hover, "OnMouseEnter");
        }

        static void Message(GameObject g, string name)
        {
            foreach (var b in g.GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled)) Runtime.Call(b, name);
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            System.Array.Clear(mouseDown, 0, 3); System.Array.Clear(mouseUp, 0, 3);
            previousMouse = mousePosition;
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pointerQueue.Clear();
            System.Array.Clear(mouseHeld, 0, 3);
            EndFrame();
            pressedObject = hoveredObject = null;
            mousePosition = previousMouse = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace = "")
        {
            System.Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
            Application.RaiseLog(message, stackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogException(System.Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string m, string s, LogType t) => logMessageReceived?.Invoke(m, s, t);
        internal static bool quitRequested;

        public static bool isPlaying => true;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static string persistentDataPath
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".unity-standin");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D texture;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values()
        {
            if (values != null && loadedFrom == FilePath) return values;
            loadedFrom = FilePath;
            values = File.Exists(loadedFrom)
                ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                : new Dictionary<string, string>();
            return values;
        }
        public static string GetString(string key, string defaultValue = "") => Values().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(values));
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity += transform.rotation * torque * Time.fixedDeltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        internal bool Active => enabled && !destroyed && gameObject.activeInHierarchy;
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }
    public class BoxCollider : Collider { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders() =>
            Runtime.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled);

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Mathf.Abs(d.x) < e.x - 1e-4f && Mathf.Abs(d.y) < e.y - 1e-4f && Mathf.Abs(d.z) < e.z - 1e-4f;
        }

        // After each FixedUpdate: trigger enter/stay/exit and collision enter for overlapping boxes.
        internal static void Step()
        {
            var all = Colliders().Select(c => (c, b: c.bounds)).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if (all[i].c.gameObject != all[j].c.gameObject && Overlap(all[i].b, all[j].b))
                        now.Add((all[i].c, all[j].c));
            foreach (var (a, b) in now)
            {
                if (!a.Active || !b.Active) continue;
                bool trigger = a.isTrigger || b.isTrigger, stay = contacts.Contains((a, b));
                if (trigger) Send(a, b, stay ? "OnTriggerStay" : "OnTriggerEnter");
                else if (!stay) { Send(a, b, "OnCollisionEnter", new Collision { collider = b }, new Collision { collider = a }); }
            }
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && a.Active && b.Active) Send(a, b, "OnTriggerExit");
            contacts = now;
        }

        static void Send(Collider a, Collider b, string message, object toA = null, object toB = null)
        {
            foreach (var m in a.GetComponents<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy)) Runtime.Call(m, message, toA ?? b);
            foreach (var m in b.GetComponents<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy)) Runtime.Call(m, message, toB ?? a);
        }

        internal static void Reset() => contacts.Clear();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 min = c.bounds.min, max = c.bounds.max;
                float near = 0, far = maxDistance;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z, d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z, hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Mathf.Abs(d) < 1e-8f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit && (!hitInfo.collider || near < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = near };
            }
            return hitInfo.collider;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;
        public static Camera main => Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect, (2f * position.y / Screen.height - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        float position;
        public bool isPlaying => playing.Contains(this);

        public void Play()
        {
            Stop();
            if (!clip) return;
            position = 0;
            playing.Add(this);
        }
        public void Stop() => playing.Remove(this);

        // Playback advances in unscaled time at the source's pitch; a pitch of 0 holds it.
        internal static void Tick()
        {
            foreach (var s in playing.ToList())
            {
                s.position += Time.unscaledDeltaTime * Mathf.Abs(s.pitch);
                if (!s || !s.clip || s.position >= s.clip.length) playing.Remove(s);
            }
        }
        internal static void Reset() => playing.Clear();
    }

    public class Shader : Object
    {
        internal static readonly HashSet<string> registered = new HashSet<string>();
        static readonly List<string> propertyNames = new List<string>();
        public static Shader Find(string name) => registered.Contains(name) ? new Shader { name = name } : null;
        public static int PropertyToID(string name)
        {
            if (!propertyNames.Contains(name)) propertyNames.Add(name);
            return propertyNames.IndexOf(name);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public Shader shader { get; }
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => floats.TryGetValue(Shader.PropertyToID(name), out var v) ? v : 0f;
    }

    public class Renderer : Component { public Material material; }
    public class MeshRenderer : Renderer { }
    public class Texture2D : Object { }
    public class RenderTexture : Object { }
    public class Font : Object { }
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }
        public void Emit(int count) => particleCount += count;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int frame = Time.frameCount;
        internal System.Action complete;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null && SceneManager.loaded.Contains(name);
    }

    public static class SceneManager
    {
        internal static readonly List<string> buildScenes = new List<string>(), loaded = new List<string>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

        public static Scene GetSceneByName(string name) => new Scene { name = loaded.Contains(name) ? name : null };
        public static Scene GetSceneByBuildIndex(int buildIndex) =>
            GetSceneByName(buildIndex >= 0 && buildIndex < buildScenes.Count ? buildScenes[buildIndex] : null);
        public static Scene[] GetAllScenes() => loaded.Select(n => new Scene { name = n }).ToArray();
        public static bool SetActiveScene(Scene scene) => scene.isLoaded;

        static bool InBuild(string name)
        {
            if (buildScenes.Contains(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) loaded.Clear();
            loaded.Add(name);
            Debug.Log("Loaded scene " + name);
        }

        // The load completes on a later frame, after the operations already queued.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (InBuild(sceneName)) Queue(() => Load(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            InBuild(sceneName) ? Queue(() => Load(sceneName, mode)) : null;
        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            buildIndex >= 0 && buildIndex < buildScenes.Count ? LoadSceneAsync(buildScenes[buildIndex], mode) : null;

        public static AsyncOperation UnloadSceneAsync(string sceneName) =>
            loaded.Contains(sceneName) ? Queue(() => { loaded.Remove(sceneName); Debug.Log("Unloaded scene " + sceneName); }) : null;
        public static AsyncOperation UnloadSceneAsync(int buildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(buildIndex).name);

        static AsyncOperation Queue(System.Action complete)
        {
            var op = new AsyncOperation { complete = complete };
            operations.Add(op);
            return op;
        }

        internal static void Tick()
        {
            foreach (var op in operations.Where(o => o.frame < Time.frameCount).ToList())
            {
                op.complete();
                op.isDone = true;
                operations.Remove(op);
            }
        }

        internal static void Reset()
        {
            loaded.Clear(); operations.Clear();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerPress;
        public Vector2 position;
    }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
}

namespace UnityEngine.PostProcessing
{
    // Stand-in for the post-processing package's helper that MaterialFactory calls.
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj) => Object.Destroy(obj);
    }
}
