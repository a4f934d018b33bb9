// Stand-in for the Unity engine (UnityEngine): not the engine, only the members that the game's
// scripts and its start call, each doing its plain real work. PlayerLoop.Step runs one frame.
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
        internal static readonly List<Object> doomed = new List<Object>();
        internal bool destroyed;

        public virtual string name { get; set; }

        // Tests true while the object exists, as Unity's objects do.
        public static implicit operator bool(Object o)
        {
            return o is not null && !o.destroyed;
        }

        // Copies the whole object: its children, its components and their fields. Fields that point
        // inside the copied object are pointed at the copy.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = (original as GameObject ?? (original as Component).gameObject).Copy(map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object n))
                            f.SetValue(c, n);
                    }
                }
            }
            // Rotation is ignored, where Unity applies it, and the copy's behaviours get Awake
            // only in the frame loop's next Awake pass, where Unity calls it inside Instantiate.
            copy.transform.position = position;
            return (T)map[original];
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object o)
        {
            doomed.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            if (!o)
                return;
            o.destroyed = true;
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)o;
            g.transform.SetParent(null);
            foreach (GameObject part in g.Tree().ToList())
            {
                part.destroyed = true;
                part.components.ForEach(k => k.destroyed = true);
                GameObject.all.Remove(part);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Live<T>().FirstOrDefault();
        }

        // The components of the active objects in the scene, prefabs left out.
        internal static List<T> Live<T>()
        {
            return GameObject.all.Where(g => g.live).SelectMany(g => g.components.OfType<T>()).ToList();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public string tag = "Untagged";
        public bool isPrefab;   // an asset that the scene hands to Instantiate: outside the scene

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool live => activeInHierarchy && !destroyed && !transform.root.gameObject.isPrefab;

        public static GameObject Find(string name)
        {
            return all.FirstOrDefault(g => g.live && g.name == name);
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            // As with Instantiate, Awake waits for the frame loop's next Awake pass instead of
            // running inside this call as in Unity.
            T c = Activator.CreateInstance<T>();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        internal IEnumerable<GameObject> Tree()
        {
            return transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            // The copy keeps the exact name, so Find sees copies under the prefab's name; Unity
            // appends "(Clone)" to a copy's name.
            var go = new GameObject(name) { tag = tag, active = active };
            map[this] = go;
            map[transform] = go.transform;
            go.transform.position = transform.position;
            go.transform.localScale = transform.localScale;
            foreach (Component c in components.Skip(1))
            {
                Component k = c.Clone();
                go.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(map).transform.SetParent(go.transform);
            return go;
        }
    }

    public class Component : Object
    {
        public bool enabled = true;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Clone()
        {
            // Fields are copied shallowly, private ones too, so arrays and lists stay shared with
            // the original; Unity copies only serialized fields, making arrays and lists anew.
            var k = (Component)MemberwiseClone();
            if (k is MonoBehaviour m)
                m.started = false;
            return k;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.Run(this, routine);
        }

        // Unity's messages reach private methods too.
        internal void Send(string message, params object[] args)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Transform : Component
    {
        private Vector3 pos;
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale = new Vector3(1, 1, 1);

        // Children move with their parent.
        public Vector3 position
        {
            get => pos;
            set
            {
                Vector3 delta = value - pos;
                pos = value;
                foreach (Transform c in children)
                    c.position += delta;
            }
        }

        internal Transform root => parent == null ? this : parent.root;

        public void Translate(Vector3 translation)
        {
            position += translation;
        }

        // Keeps the world position.
        public void SetParent(Transform newParent)
        {
            // Scale is not inherited: a child's localScale is its whole size, where Unity would
            // make a scale-1 child of a scale-4 parent 4 wide.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    // One frame: Awake and Start for new behaviours, physics, Update, coroutines, LateUpdate, destroys.
    public static class PlayerLoop
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resume;

            public bool Next()
            {
                if (!steps.MoveNext())
                    return false;
                resume = Time.time + ((steps.Current as WaitForSeconds)?.seconds ?? 0);
                return true;
            }
        }

        private static readonly List<Routine> routines = new List<Routine>();

        internal static void Run(MonoBehaviour owner, IEnumerator steps)
        {
            var r = new Routine { owner = owner, steps = steps };
            if (r.Next())
                routines.Add(r);
        }

        public static void Step()
        {
            SceneManager.LoadPending();
            Time.frameCount++;
            for (List<MonoBehaviour> fresh; (fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0; )
            {
                // Only enabled behaviours get Awake; Unity calls it for a disabled script too when
                // its object is active.
                fresh.ForEach(b => b.Send("Awake"));
                foreach (MonoBehaviour b in fresh.Where(b => b && !b.started))
                {
                    b.started = true;
                    b.Send("Start");
                }
            }
            Object.Live<Rigidbody2D>().ForEach(body => body.Simulate());
            Send("Update");
            foreach (Routine r in routines.ToList())
            {
                // An inactive object's routine keeps running, though Unity stops it; and one begun
                // earlier in this Step resumes now after yielding null, where Unity waits a frame.
                if (!r.owner || Time.time >= r.resume && !r.Next())
                    routines.Remove(r);
            }
            Send("LateUpdate");
            Object.doomed.ToList().ForEach(Object.DestroyImmediate);
            Object.doomed.Clear();
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Object.Live<MonoBehaviour>().Where(b => b.enabled);
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                if (b)
                    b.Send(message);
            }
        }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static int frameCount;
        public static float deltaTime => 0.02f;    // Unity's fixed step: one frame
        /// <summary>
        /// Time counts frames, 0.02 s each, so frame 50 is 1.0 s; Unity's follows the clock through
        /// a varying deltaTime.
        /// </summary>
        public static float time => frameCount * deltaTime;
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public Vector2 velocity;
        private List<Collider2D> touching = new List<Collider2D>();

        // At mass 1, over one step.
        public void AddForce(Vector2 force)
        {
            velocity += force * Time.deltaTime;
        }

        // Falls under gravity and rests on top of what it lands on; a new contact is reported.
        internal void Simulate()
        {
            if (bodyType != RigidbodyType2D.Dynamic)
                return;
            velocity.y -= 9.81f * Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
            Bounds own = GetComponent<Collider2D>().bounds;
            List<Collider2D> now = Object.Live<Collider2D>()
                .Where(c => c.enabled && c.gameObject != gameObject && c.bounds.Intersects(own)).ToList();
            if (now.Count > 0 && velocity.y <= 0)
            {
                Vector3 p = transform.position;
                // While not rising, the body is lifted onto the highest top it overlaps, even
                // after a side hit; Unity's solver pushes sideways too. A 0.5-high ball on a top
                // at y 0.2 rests at 0.45.
                transform.position = new Vector3(p.x, now.Max(c => c.bounds.max.y) + own.extents.y, p.z);
                velocity.y = 0;
            }
            List<Collider2D> begun = now.Except(touching).ToList();
            touching = now;
            foreach (Collider2D c in begun)
            {
                // Only the moving body's scripts hear the contact; Unity also tells the other
                // collider's object.
                foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
                    b.Send("OnCollisionEnter2D", new Collision2D { gameObject = c.gameObject });
            }
        }
    }

    public class Collider2D : Component
    {
        /// <summary>
        /// Any collider is a box of the object's localScale around its position; Unity's bounds
        /// follow the collider's shape, size and offset.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.localScale);
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Intersects(Bounds other)
        {
            // Touching edges do not count and z is ignored; Unity's Bounds.Intersects counts
            // touching edges and checks z.
            return min.x < other.max.x && max.x > other.min.x && min.y < other.max.y && max.y > other.min.y;
        }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;
        public float aspect = 1;

        public static Camera main => Object.Live<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    public enum KeyCode { Escape = 27 }

    // Set by the start for one frame.
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            float h = Range(hueMin, hueMax), s = Range(saturationMin, saturationMax), v = Range(valueMin, valueMax);
            float Channel(float n)
            {
                float k = (n + h * 6) % 6;
                return v - v * s * Math.Max(0, Math.Min(Math.Min(k, 4 - k), 1));
            }
            return new Color(Channel(5), Channel(3), Channel(1));
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        /// <summary>
        /// Values live in memory for this run only; Unity saves them to disk.
        /// </summary>
        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;  // the game's target
        public static bool isEditor;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public class Material
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume;
        public float pitch;
        public bool loop;

        public void Play()
        {
            Console.WriteLine("Sound: " + clip.name);
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }
}
