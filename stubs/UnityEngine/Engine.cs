// Stand-in for the Unity engine core: objects, components, messages, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Takes effect at once, so the object is flagged, unlisted and stripped of components
        /// before the call returns, whereas Unity defers destruction until the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                Engine.objects.Remove(go);
                foreach (Component c in go.comps.ToArray()) Destroy(c);
            }
            if (obj is Component comp)
            {
                comp.gameObject.comps.Remove(comp);
                if (comp is MonoBehaviour b && b.awoken) Engine.Send(b, "OnDestroy");
            }
            Engine.coroutines.RemoveAll(r => r.owner == null);
        }

        /// <summary>
        /// Also finds components on inactive objects, whereas Unity's FindAnyObjectByType skips
        /// inactive objects by default.
        /// </summary>
        public static T FindAnyObjectByType<T>() where T : Object =>
            Engine.objects.SelectMany(o => o.comps).OfType<T>().FirstOrDefault();

        public static bool operator ==(Object x, Object y) =>
            x is null || x.destroyed ? y is null || y.destroyed : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
    }

    public class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!comps.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            comps.Add(c);
            if (activeSelf) Engine.Enable(c);
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            foreach (Component c in comps.ToArray())
                if (value) Engine.Enable(c); else Engine.Send(c, "OnDisable");
            if (!value) Engine.coroutines.RemoveAll(r => r.owner.gameObject == this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// Empty body: parenting is not kept, whereas Unity moves the transform under the given
        /// parent.
        /// </summary>
        public void SetParent(Transform parent) { }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class HideInInspector : Attribute { }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Task task;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        object wait;
        float until;
        int frame;

        internal bool Ready(bool endOfFrame) => endOfFrame ? wait is WaitForEndOfFrame
            : wait is WaitForSeconds ? Engine.time >= until
            : wait is AsyncOperation op ? op.task.IsCompleted
            : wait == null && frame < Engine.frame;

        internal void Step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.Log(e); more = false; }
            if (!more) { Engine.coroutines.Remove(this); return; }
            wait = routine.Current;
            frame = Engine.frame;
            if (wait is WaitForSeconds w) until = Engine.time + w.seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static float time;
        internal static int frame;

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.comps.OfType<MonoBehaviour>()).ToList();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frame++;
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in Behaviours())
                if (b != null && b.gameObject.activeSelf) Send(b, "Update");
            foreach (bool endOfFrame in new[] { false, true })
                foreach (Coroutine c in coroutines.ToArray())
                    if (coroutines.Contains(c) && c.Ready(endOfFrame)) c.Step();
        }

        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationPause", pause);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void Enable(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            Send(b, "OnEnable");
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }
    }
}
