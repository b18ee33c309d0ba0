// Stand-in for the Unity engine's run time (not Unity's code): the frame loop, script messages,
// coroutines, Invoke, Destroy and the copying that Instantiate does.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SysType = System.Type;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Object> DestroyQueue = new List<Object>();
        internal static readonly List<InvokeCall> Invokes = new List<InvokeCall>();
        internal static bool Loading;
        static double fixedAccumulator;
        static readonly Dictionary<(SysType, string), MethodInfo> methods = new Dictionary<(SysType, string), MethodInfo>();

        internal class InvokeCall { public MonoBehaviour owner; public string method; public float due, repeat; }

        internal static void Reset()
        {
            foreach (var g in Objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            Objects.Clear(); DestroyQueue.Clear(); Invokes.Clear(); Coroutine.All.Clear();
            fixedAccumulator = 0;
            Loading = false;
        }

        static MethodInfo Find(SysType type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsAbstract);
            return methods[(type, name)] = m;
        }

        internal static bool Call(MonoBehaviour b, string name, object arg = null)
        {
            var m = Find(b.GetType(), name);
            if (m == null) return false;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (Loading || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Sleep(MonoBehaviour b)
        {
            if (b.awoken && b.enabled) Call(b, "OnDisable");
            Coroutine.StopAll(b);
        }

        internal static void WakeAll()
        {
            foreach (var b in Behaviours()) Wake(b);
        }

        internal static List<MonoBehaviour> Behaviours() =>
            Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours())
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.started) Call(b, message);
        }

        internal static void SendMessage(GameObject g, string name, object value)
        {
            bool received = false;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
            {
                var candidates = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && m.GetParameters().Length == (value == null ? 0 : 1)).ToList();
                var method = candidates.FirstOrDefault(m => value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                             ?? candidates.FirstOrDefault(m => value is System.IConvertible && m.GetParameters()[0].ParameterType.IsPrimitive);
                if (method == null) continue;
                var args = value == null ? null : new[] { method.GetParameters()[0].ParameterType.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, method.GetParameters()[0].ParameterType) };
                try { method.Invoke(b, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                received = true;
            }
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            Invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + time, repeat = repeat });

        internal static void QueueDestroy(Object o)
        {
            if (!DestroyQueue.Contains(o)) DestroyQueue.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var x in g.Subtree().ToList())
                {
                    foreach (var b in x.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (x.activeInHierarchy) Sleep(b);
                        if (b.awoken) Call(b, "OnDestroy");
                    }
                }
                foreach (var x in g.Subtree().ToList())
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                    Objects.Remove(x);
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.gameObject.activeInHierarchy) Sleep(b);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        internal static void Step(float seconds)
        {
            Time.BeginFrame(seconds);
            AudioSource.Tick();
            SceneManagement.SceneManager.Tick();
            // Behaviours woken by a Start start in the same pass.
            List<MonoBehaviour> pending;
            while ((pending = Behaviours().Where(b => !b.started && b.enabled).ToList()).Count > 0)
                foreach (var b in pending)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = frameDelta;
            Input.DeliverPointer();
            Broadcast("Update");
            foreach (var i in Invokes.Where(i => i.due <= Time.time).ToList())
            {
                if (!i.owner || !i.owner.gameObject.activeInHierarchy) continue;
                if (i.repeat > 0) i.due += System.Math.Max(i.repeat, Time.deltaTime); else Invokes.Remove(i);
                Call(i.owner, i.method);
            }
            Coroutine.Tick();
            Broadcast("LateUpdate");
            while (DestroyQueue.Count > 0)
            {
                var batch = DestroyQueue.ToList();
                DestroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            Input.EndFrame();
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// Unity derives this from CustomYieldInstruction with a keepWaiting property; here it is a
    /// plain marker that Coroutine.Advance turns into an unscaled-time wait.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// Also a CustomYieldInstruction in Unity; here only Coroutine.Advance reads its predicate.
    /// </summary>
    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly System.Func<bool> predicate;
        public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> All = new List<Coroutine>();
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        MonoBehaviour owner;
        internal bool done;
        int waitFrame = -1;
        float waitTime = float.MinValue;
        System.Func<bool> waitUntil;
        Coroutine waitFor;
        AsyncOperation waitOperation;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            All.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in All.Where(c => c.owner == (object)owner)) c.done = true;
        }

        internal static void Tick()
        {
            foreach (var c in All.ToList())
                if (!c.done && c.Ready()) c.Advance();
            All.RemoveAll(c => c.done);
        }

        bool Ready() =>
            Time.frameCount > waitFrame && Time.time >= waitTime && (waitUntil == null || waitUntil()) &&
            (waitFor == null || waitFor.done) && (waitOperation == null || waitOperation.isDone);

        void Advance()
        {
            waitFrame = -1; waitTime = float.MinValue; waitUntil = null; waitFor = null; waitOperation = null;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: waitTime = Time.time + w.seconds; return;
                    case WaitForSecondsRealtime r: float until = Time.unscaledTime + r.seconds; waitUntil = () => Time.unscaledTime >= until; return;
                    case WaitUntil u: waitUntil = u.predicate; return;
                    case Coroutine c: waitFor = c; return;
                    case AsyncOperation op: waitOperation = op; return;
                    default: waitFrame = Time.frameCount; return;
                }
            }
            done = true;
        }
    }

    internal static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static IEnumerable<FieldInfo> SerializedFields(SysType type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute), true)) && IsSerializable(f.FieldType))
                        yield return f;
        }

        static bool IsSerializable(SysType t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(AnimationCurve) ||
                   (t.Namespace == "UnityEngine" && t.IsValueType) || IsPlainSerializable(t);
        }

        static bool IsPlainSerializable(SysType t) => t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.Namespace != "System";

        static object NewValue(SysType t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return System.Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType) return System.Activator.CreateInstance(t);
            if (t.IsClass && IsPlainSerializable(t))
            {
                var o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, SysType.EmptyTypes, null) != null
                    ? System.Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                FillNulls(o);
                return o;
            }
            return null;
        }

        // The serializer never leaves a string, array, List or [Serializable] class field null.
        internal static void FillNulls(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(o.GetType()))
                if (!f.FieldType.IsValueType && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(AnimationCurve))
                    f.SetValue(o, NewValue(f.FieldType));
        }

        internal static object Copy(object value, SysType type, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return type.IsValueType ? null : NewValue(type);
                case Object u: return u && map.TryGetValue(u, out var mapped) ? mapped : u;
                case System.Array a:
                    var arr = System.Array.CreateInstance(type.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), type.GetElementType(), map), i);
                    return arr;
                case IList l:
                    var list = (IList)System.Activator.CreateInstance(type);
                    foreach (var x in l) list.Add(Copy(x, type.GetGenericArguments()[0], map));
                    return list;
                // The clone shares the source's AnimationCurve object here; Unity serializes
                // curves by value, so an instantiated copy gets its own curve.
                case AnimationCurve curve: return curve;
            }
            if (type.IsValueType || type == typeof(string)) return value;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in SerializedFields(type)) f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map));
            return copy;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            if (original is Component c) return Instantiate(c.gameObject) is GameObject g ? g.components[c.gameObject.components.IndexOf(c)] : null;
            // Anything that is neither a GameObject nor a Component comes back as the same object
            // in this stub; Unity's Instantiate returns a new copy of it, for example of a
            // ScriptableObject or Material.
            if (!(original is GameObject source)) return original;
            var map = new Dictionary<Object, Object>();
            bool loading = Runtime.Loading;
            Runtime.Loading = true;
            var clone = CloneTree(source, null, map);
            clone.name = source.name + " (Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (var f in Serializer.SerializedFields(pair.Key.GetType()))
                    f.SetValue(pair.Value, Serializer.Copy(f.GetValue(pair.Key), f.FieldType, map));
            Runtime.Loading = loading;
            if (clone.activeInHierarchy)
                foreach (var b in clone.GetComponentsInChildren<MonoBehaviour>()) Runtime.Wake(b);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) g.SetActive(false);
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.SetParent(parent, false);
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(x => !(x is Transform)))
            {
                var copy = (Component)System.Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, g.transform, map);
            return g;
        }
    }
}
