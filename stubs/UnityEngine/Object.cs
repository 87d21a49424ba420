// Stand-in for Unity: objects, game objects and components, with Unity's null for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>Like Unity, what reaches into the engine for a destroyed object throws.</summary>
        internal void ThrowIfDestroyed()
        {
            if (destroyed)
                throw new MissingReferenceException("The object of type " + GetType().Name + " has been destroyed but you are still trying to access it.");
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Unity's ToString gives the name followed by the type in brackets, while this stub
            // returns the bare name.
            return name;
        }

        public static Object Instantiate(Object original)
        {
            return Host.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Host.Clone(original);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                Host.destroyQueue.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (!go.IsLive)
                    continue;
                T found = go.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rect;
        internal bool active = true;
        /// <summary>A prefab asset: it and its children are outside the scene and get no lifecycle.</summary>
        internal bool asset;

        public GameObject(string name)
        {
            this.name = name;
            // Unity's new GameObject(name) gets a plain Transform, and a RectTransform only on UI
            // objects. This stub gives every game object a RectTransform, so
            // Graphic.rectTransform's cast succeeds on any object.
            rect = new RectTransform();
            Attach(rect);
            Host.objects.Add(this);
        }

        public Transform transform
        {
            get { return rect; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (rect.parentT == null || rect.parentT.gameObject.activeInHierarchy); }
        }

        internal bool IsLive
        {
            get { return !destroyed && activeInHierarchy && !rect.root.gameObject.asset; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Host.Sync(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T found)
                    return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Host.Sync(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b)
                Host.behaviours.Add(b);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            // Unity throws MissingReferenceException when gameObject is read from a destroyed
            // component, while this stub skips that check and still returns the owner.
            get { return go; }
        }

        public Transform transform
        {
            get
            {
                ThrowIfDestroyed();
                return go.transform;
            }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Active objects only, in hierarchy order.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (go.activeInHierarchy)
                Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            foreach (Component c in t.gameObject.components)
            {
                if (!c.destroyed && c is T item)
                    found.Add(item);
            }
            foreach (Transform child in t.children)
            {
                if (child.gameObject.active)
                    Collect(child, found);
            }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                Host.Sync(go);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return !destroyed && m_Enabled && go.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield, then resumes it each frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because " + name + " is inactive");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Tick();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Host.FindMethod(GetType(), methodName).Invoke(this, null));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines)
                c.done = true;
            coroutines.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object waitFor;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>Resumes the routine once what it waits for is over.</summary>
        internal void Tick()
        {
            if (done || Time.time < resumeAt)
                return;
            if (waitFor is Coroutine c && !c.done)
                return;
            if (waitFor is CustomYieldInstruction y && y.keepWaiting)
                return;
            waitFor = null;
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            switch (routine.Current)
            {
                case WaitForSeconds w:
                    resumeAt = Time.time + w.seconds;
                    break;
                case Coroutine _:
                case CustomYieldInstruction _:
                    waitFor = routine.Current;
                    break;
                case IEnumerator nested:
                    waitFor = owner.StartCoroutine(nested);
                    break;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
