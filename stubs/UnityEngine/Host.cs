// Stand-in for Unity: the host's side. It runs frames and the lifecycle, clones prefabs, delivers input and
// resets everything between runs. A real build has the engine in its place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly object notSerialized = new object();

        /// <summary>One frame: Start for new scripts, Update, coroutines, then the destroys asked for.</summary>
        public static void Step()
        {
            // Unlike Unity, a frame here has no FixedUpdate or LateUpdate, and every frame lasts
            // exactly FrameTime.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.onEnabled && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.onEnabled && b.started)
                    Call(b, "Update");
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                foreach (Coroutine c in b.coroutines.ToArray())
                    c.Tick();
                b.coroutines.RemoveAll(c => c.done);
            }
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Input.keysDown.Clear();
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - FrameTime / 2;
            while (Time.time < end)
                Step();
        }

        /// <summary>A prefab asset: outside the scene, no lifecycle; children built under it belong to it.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { asset = true };
        }

        /// <summary>Makes the prefab loadable with Resources.Load(path).</summary>
        public static void Register(string path, Object prefab)
        {
            Resources.registered[path] = prefab;
        }

        public static void MouseDown(Vector2 position)
        {
            Input.mousePosition = position;
            Input.mouseHeld = true;
        }

        public static void MouseMove(Vector2 position)
        {
            Input.mousePosition = position;
        }

        public static void MouseUp()
        {
            Input.mouseHeld = false;
        }

        /// <summary>Holds the key down for one frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
            Step();
        }

        /// <summary>
        /// A tap on the object, as the event system delivers it: down, up and click, each to the nearest object
        /// up the hierarchy that handles it. An inactive object, a graphic that is no raycast target or a group
        /// that blocks no raycasts takes no tap. Returns whether the tap hit.
        /// </summary>
        public static bool Click(GameObject target)
        {
            Graphic graphic = target.GetComponent<Graphic>();
            if (!target.IsLive || (graphic != null && !graphic.raycastTarget))
                return false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                    return false;
            }
            // No raycast picks the object on top: the given object takes the tap even where
            // another covers it, which Unity's event system would not allow.
            var data = new PointerEventData { pointerEnter = target, position = target.transform.position };
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            return true;
        }

        static void Execute<T>(GameObject target, Action<T> handle)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.components.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
                if (handlers.Length == 0)
                    continue;
                foreach (T h in handlers)
                    handle(h);
                return;
            }
        }

        /// <summary>Destroys the scene and the prefabs, and clears time, player prefs, input and resources.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                    DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            Time.time = 0;
            PlayerPrefs.values.Clear();
            Input.keysDown.Clear();
            Input.mouseHeld = false;
            Input.mousePosition = Vector3.zero;
            Resources.registered.Clear();
            Random.InitState(0);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null)
                return;
            try
            {
                object result = m.Invoke(b, null);
                // Any lifecycle method that returns an enumerator is run as a coroutine here;
                // Unity does this for Start, but not for Awake or Update.
                if (result is IEnumerator routine)
                    b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Brings every script under the object in line with its state: Awake, OnEnable, OnDisable.</summary>
        internal static void Sync(GameObject root)
        {
            foreach (MonoBehaviour b in Scripts(Tree(root)))
            {
                if (b.destroyed)
                    continue;
                bool live = b.gameObject.IsLive;
                if (live && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                bool on = live && b.enabled;
                if (on && !b.onEnabled)
                {
                    b.onEnabled = true;
                    Call(b, "OnEnable");
                }
                else if (!on && b.onEnabled)
                {
                    b.onEnabled = false;
                    Call(b, "OnDisable");
                }
                if (!live)
                    b.StopAllCoroutines();
            }
        }

        /// <summary>The object and all below it, parents first.</summary>
        static List<GameObject> Tree(GameObject root)
        {
            var tree = new List<GameObject> { root };
            for (int i = 0; i < tree.Count; i++)
                tree.InsertRange(i + 1, tree[i].transform.children.Select(c => c.gameObject));
            return tree;
        }

        static List<MonoBehaviour> Scripts(List<GameObject> tree)
        {
            return tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>OnDisable, then OnDestroy for scripts that woke, then the objects are gone.</summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            List<GameObject> tree = o is GameObject go ? Tree(go) : new List<GameObject>();
            List<MonoBehaviour> scripts = Scripts(tree);
            if (o is MonoBehaviour script)
                scripts.Add(script);
            foreach (MonoBehaviour b in scripts.Where(b => b.onEnabled))
            {
                b.onEnabled = false;
                Call(b, "OnDisable");
            }
            foreach (MonoBehaviour b in scripts.Where(b => b.awoken))
                Call(b, "OnDestroy");
            foreach (MonoBehaviour b in scripts)
            {
                b.StopAllCoroutines();
                behaviours.Remove(b);
            }
            if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component part in g.components)
                    part.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            tree[0].transform.parentT?.children.Remove(tree[0].transform);
        }

        /// <summary>
        /// Clones the original's whole hierarchy. Fields that are public or [SerializeField] are copied, and
        /// references to objects inside the hierarchy, in lists and arrays too, point at the clones.
        /// </summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(source, null, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
                CopyFields(from, to, map);
            Sync(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var clone = new GameObject(source.name) { active = source.active };
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is RectTransform ? clone.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (copy != clone.transform)
                    clone.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            if (parent != null)
            {
                clone.transform.parentT = parent;
                parent.children.Add(clone.transform);
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, clone.transform, map, pairs);
            return clone;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A public field marked NonSerialized is still copied here, where Unity's
                    // Instantiate leaves it at the value its constructor gives.
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        continue;
                    object value = CloneValue(f.GetValue(from), map);
                    if (value != notSerialized)
                        f.SetValue(to, value);
                }
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null list, array or serializable class value stays null in the clone; Unity's
                // serializer gives an empty list or array, or a new instance, instead.
                case null:
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Delegate _:
                    return notSerialized;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return arrayCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType)
                return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    listCopy.Add(CloneValue(item, map));
                return listCopy;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false))
                return notSerialized;
            object copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
