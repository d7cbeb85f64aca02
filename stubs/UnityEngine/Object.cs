// Stand-in for the Unity engine: objects, game objects, components and their messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name;
        public virtual string name { get => _name; set => _name = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object obj) => Engine.Root(obj).kept = true;
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, position, rotation);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true, kept;
        internal Transform _transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            _transform = new Transform { gameObject = this };
            components.Add(_transform);
            Engine.objects.Add(this);
        }

        public Transform transform => _transform;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;
        public SceneManagement.Scene scene => new SceneManagement.Scene { isLoaded = !Engine.unloading };

        public void SetActive(bool value)
        {
            active = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is RectTransform rt)
            {
                // A RectTransform takes the place of the plain Transform.
                rt.localPosition = _transform.localPosition;
                rt.rotation = _transform.rotation;
                rt._parent = _transform._parent;
                rt.children.AddRange(_transform.children);
                foreach (var child in rt.children) child._parent = rt;
                if (rt._parent != null) rt._parent.children[rt._parent.children.IndexOf(_transform)] = rt;
                components[components.IndexOf(_transform)] = rt;
                _transform = rt;
            }
            else components.Add(c);
            Engine.SyncComponent(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
                if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in go._transform.children) Collect(child.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// A tag that matches no active object gives null here, and so does a tag that was never
        /// defined, which Unity rejects by throwing instead.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.objects)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal bool awoken, running, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        // A child keeps its offset from its parent; rotations are not inherited.
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Transform parent => _parent;

        public void SetParent(Transform p)
        {
            var world = position;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            position = world;
            Engine.Sync(gameObject);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; Engine.SyncComponent(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            Engine.coroutines.Add(co);
            Engine.Resume(co);
            return co;
        }

        public void StopCoroutine(Coroutine co)
        {
            if (co != null) co.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.now + time));
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal Coroutine waitFor;
        internal double resumeAt;
        internal int resumeFrame;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// These three attributes drop their arguments, while Unity's keep them as public fields
    /// (header, tooltip, and min and max).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public static class Time
    {
        public static float time => (float)Engine.now;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Messages go to standard output with a text prefix, whereas Unity sends them to its
        /// Console with a log type.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// Both sizes are fixed at 1920 by 1080, while Unity reports the real window or screen
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}
