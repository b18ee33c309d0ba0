// Stand-in for the Unity engine's object model (not Unity's code): Object, GameObject, Component,
// Transform, Behaviour and MonoBehaviour, with only the members the game's scripts call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SysType = System.Type;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }

    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags;

        public static implicit operator bool(Object o) => !IsNull(o);
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Prints the short type name, as in "Cube (GameObject)"; Unity prints the
        /// namespace-qualified name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);
        public static void Destroy(Object obj) { if (obj) Runtime.QueueDestroy(obj); }
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the target alive when a new scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static Object FindObjectOfType(SysType type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(SysType type) =>
            Runtime.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).ToArray<Object>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params SysType[] types)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Runtime.Objects.Add(this);
            foreach (var t in types) AddComponent(t);
        }

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            var tree = Subtree().ToList();
            var before = tree.Select(g => g.activeInHierarchy).ToList();
            selfActive = value;
            var changed = tree.Where((g, i) => g.activeInHierarchy != before[i]);
            foreach (var b in changed.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                if (value) Runtime.Wake(b); else Runtime.Sleep(b);
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (var c in transform.children.ToList())
                foreach (var g in c.gameObject.Subtree()) yield return g;
        }

        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(SysType type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) is null) AddComponent(r.type);
            var c = (Component)System.Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serializer.FillNulls(c);
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Runtime.Wake(mb);
            return c;
        }

        public Component GetComponent(SysType type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null) => Runtime.SendMessage(this, methodName, value);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken)
                    Runtime.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }
        public void StopAllCoroutines() => Coroutine.StopAll(this);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Runtime.Invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            var ps = newParent is null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : System.Attribute
    {
        public readonly SysType type;
        /// <summary>
        /// Takes one type only; Unity also has constructors for two and three required types.
        /// </summary>
        public RequireComponent(SysType type) { this.type = type; }
    }
    public class SerializeFieldAttribute : System.Attribute { }
    public class HideInInspectorAttribute : System.Attribute { }
    /// <summary>
    /// These attributes drop their arguments here, whereas Unity's keep them in public fields
    /// (header, tooltip, min and max).
    /// </summary>
    public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : System.Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : System.Attribute { public RangeAttribute(float min, float max) { } }
}
