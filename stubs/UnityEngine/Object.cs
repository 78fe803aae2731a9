// A stand-in for the Unity engine, not the engine: objects, components, their life cycle,
// coroutines and the frame loop, with only the members that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    /// <summary>
    /// Unity's Object overloads == so that a destroyed object compares equal to null; this stub
    /// does not, so a destroyed reference stays non-null.
    /// </summary>
    public class Object
    {
        public string name { get; set; }

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

        // Takes effect at the end of the frame; the object's coroutines stop at once.
        public static void Destroy(Object obj)
        {
            // Only GameObjects can be destroyed here: passing a component makes the cast throw,
            // where Unity removes just that component. No OnDestroy is called, unlike Unity.
            var g = (GameObject)obj;
            foreach (GameObject d in g.transform.Tree())
            {
                d.destroyed = true;
                foreach (MonoBehaviour b in d.components.OfType<MonoBehaviour>()) b.routines.Clear();
            }
            Engine.doomed.Add(g);
        }

        internal object Copy() => MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool destroyed;
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag that is not defined in the
        /// project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            List<GameObject> tree = transform.Tree();
            bool[] was = tree.Select(g => g.activeInHierarchy).ToArray();
            activeSelf = value;
            Engine.Changed(tree, was);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) Engine.Wake(new List<MonoBehaviour> { b });
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Calls the method, private or public, on each of the object's scripts.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            // When no script has the method, nothing happens; Unity's SendMessage by default
            // reports an error when it finds no receiver.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal List<Routine> routines = new List<Routine>();

        // Runs the routine to its first yield at once.
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { e = routine };
            routines.Add(r);
            Advance(r);
        }

        public void StopAllCoroutines() => routines.Clear();

        void Advance(Routine r)
        {
            if (!r.e.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.frame = Engine.frame;
            r.at = Time.time + ((r.e.Current as WaitForSeconds)?.seconds ?? 0);
        }

        internal void RunCoroutines()
        {
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && Engine.frame > r.frame && Time.time >= r.at) Advance(r);
        }

        internal void Call(string method, object arg = null)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }
    }

    class Routine
    {
        public IEnumerator e;
        public int frame;
        public float at;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    /// <summary>
    /// What the host (the start, the tests) calls to run the scene: one frame at a time, or empty it.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static int frame;

        public static IEnumerable<GameObject> Objects => objects;

        public static void Clear()
        {
            objects.Clear();
            doomed.Clear();
            frame = 0;
            Time.time = 0;
            Time.timeScale = 1;
        }

        public static void Step(float dt)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live)
                if (!b.started && !b.gameObject.destroyed)
                {
                    b.started = true;
                    b.Call("Start");
                }
            foreach (MonoBehaviour b in live)
                if (b.gameObject.activeInHierarchy && !b.gameObject.destroyed) b.Call("Update");
            foreach (MonoBehaviour b in Live()) b.RunCoroutines();
            foreach (GameObject g in objects.Where(g => g.activeInHierarchy).ToList())
                foreach (Rigidbody r in g.components.OfType<Rigidbody>()) r.Move(Time.deltaTime);
            foreach (GameObject g in doomed)
            {
                g.transform.parent?.children.Remove(g.transform);
                foreach (GameObject d in g.transform.Tree()) objects.Remove(d);
            }
            doomed.Clear();
        }

        static List<MonoBehaviour> Live() =>
            objects.Where(g => g.activeInHierarchy && !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        // Wakes the scripts whose objects became active in the hierarchy, and puts to sleep those
        // whose objects stopped being active.
        internal static void Changed(List<GameObject> tree, bool[] was)
        {
            var on = new List<MonoBehaviour>();
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now == was[i]) continue;
                foreach (MonoBehaviour b in tree[i].components.OfType<MonoBehaviour>())
                {
                    if (now)
                    {
                        on.Add(b);
                        continue;
                    }
                    b.routines.Clear();
                    b.Call("OnDisable");
                }
            }
            Wake(on);
        }

        internal static void Wake(List<MonoBehaviour> scripts)
        {
            foreach (MonoBehaviour b in scripts.Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (MonoBehaviour b in scripts) b.Call("OnEnable");
        }

        // Clones the whole hierarchy as a root; a field that points into the original's hierarchy
        // points at the matching clone.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> tree = original.transform.Tree();
            foreach (GameObject g in tree)
            {
                // MemberwiseClone keeps every field and the name as they are. Unity's Instantiate
                // copies only serialized fields, so non-serialized ones start fresh, and it adds
                // (Clone) to the name.
                map[g] = g.Copy();
                foreach (Component c in g.components) map[c] = c.Copy();
            }
            foreach (object o in map.Values)
                for (Type t = o.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(o, Remap(f.GetValue(o), map));
            var clones = tree.Select(g => (GameObject)map[g]).ToList();
            foreach (MonoBehaviour b in clones.SelectMany(g => g.components.OfType<MonoBehaviour>()))
            {
                b.awoken = b.started = false;
                b.routines = new List<Routine>();
            }
            Transform root = clones[0].transform;
            root.parentField = null;
            root.position = position;
            root.rotation = rotation;
            objects.AddRange(clones);
            Changed(clones, new bool[clones.Count]);
            return clones[0];
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v != null && map.TryGetValue(v, out object m)) return m;
            if (!(v is IList l) || v is Array) return v;
            var copy = (IList)Activator.CreateInstance(v.GetType());
            foreach (object e in l) copy.Add(Remap(e, map));
            return copy;
        }
    }
}
