// Stand-in for the game engine's API (the engine is a host these machines lack): scene objects,
// components and the frame loop, only as far as the game's scripts, the example and the tests call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Copies the object with its children and components; a copied component's field that
        /// pointed into the original points at the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = original.Copy(map, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(Engine.Any | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped))
                            f.SetValue(c, mapped);
            return copy;
        }

        /// <summary>Removes the object and its children at the end of the frame, t seconds of game time from now.</summary>
        public static void Destroy(GameObject obj, float t = 0f) => Engine.doomed.Add((obj, Time.timeAsDouble + t));

        public static void DestroyImmediate(GameObject obj) => Engine.objects.RemoveAll(o => o.IsUnder(obj));

        /// <summary>The components of type T on the scene's active objects (and inactive ones if asked), oldest first.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) =>
            Engine.objects.Where(o => o.live || includeInactive && !o.Root().prefab).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        /// <summary>Stand-in only: a template that only Instantiate uses; it and its children get no calls and are not found.</summary>
        public bool prefab;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public void SetActive(bool value) => active = value;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => activeInHierarchy && !Root().prefab && Engine.objects.Contains(this);
        internal GameObject Root() => transform.parent == null ? this : transform.parent.gameObject.Root();
        internal bool IsUnder(GameObject other) => this == other || transform.parent != null && transform.parent.gameObject.IsUnder(other);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.live);

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.live);

        /// <summary>Calls the named method, private ones included, on each script that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (components.OfType<MonoBehaviour>().ToList().Count(c => Engine.Call(c, methodName, value)) == 0)
                throw new MissingMethodException($"{name} has no method {methodName}");
        }

        internal GameObject Copy(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(parent == null ? name + "(Clone)" : name) { tag = tag, active = active };
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (var c in components.Skip(1))
            {
                var k = c.Clone();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (var child in Engine.objects.Where(o => o.transform.parent == transform).ToList())
                child.Copy(map, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the named method's coroutine up to its first yield, then each frame after Update.</summary>
        public void StartCoroutine(string methodName)
        {
            var r = new Engine.Routine { owner = this, name = methodName, it = (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null) };
            Engine.routines.Add(r);
            Engine.Step(r);
        }

        public void StopCoroutine(string methodName) => Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;
        public Vector3 forward => rotation * Vector3.forward;
        /// <summary>Moves along the object's own facing.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    /// <summary>
    /// Stand-in only: the frame loop that the host drives. Per frame: Start once before an active
    /// behaviour's first Update, Update, coroutines, LateUpdate, then destroys and scene loads.
    /// </summary>
    public static class Engine
    {
        public static float step = 1f / 60f;
        internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(GameObject obj, double at)> doomed = new List<(GameObject, double)>();
        internal static string nextScene;
        static int frame;

        internal class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator it;
            public object wait;
            public int since;
        }

        /// <summary>Runs frames for the given seconds of real time at the fixed step.</summary>
        public static void Run(float seconds)
        {
            for (var n = (int)Math.Round(seconds / step); n > 0; n--) Frame();
        }

        public static void Frame()
        {
            frame++;
            Time.deltaTime = step * Time.timeScale;
            Time.timeAsDouble += Time.deltaTime;
            Time.unscaledTimeAsDouble += step;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in behaviours.Where(b => !b.started && b.gameObject.live))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.gameObject.live)) Call(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (!objects.Contains(r.owner.gameObject)) routines.Remove(r);
                else if (routines.Contains(r) && r.owner.gameObject.live && (r.wait is IWait w ? w.done : r.since < frame)) Step(r);
            }
            foreach (var b in behaviours.Where(b => b.gameObject.live)) Call(b, "LateUpdate");
            Input.down.Clear();
            foreach (var d in doomed.Where(d => d.at <= Time.timeAsDouble).ToList())
            {
                doomed.Remove(d);
                Object.DestroyImmediate(d.obj);
            }
            if (nextScene != null) SceneManager.LoadScene(nextScene);
        }

        internal static void Clear()
        {
            objects.Clear();
            routines.Clear();
            doomed.Clear();
            nextScene = null;
        }

        internal static void Step(Routine r)
        {
            r.since = frame;
            if (r.it.MoveNext()) r.wait = r.it.Current;
            else routines.Remove(r);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, Any | BindingFlags.DeclaredOnly);
                if (m != null) return m;
            }
            return null;
        }

        internal static bool Call(MonoBehaviour c, string name, object arg = null)
        {
            var m = Method(c.GetType(), name);
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
            return m != null;
        }
    }
}
