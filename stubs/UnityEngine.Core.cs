// Stand-in for the UnityEngine runtime (objects, components, messages, coroutines, time, input):
// the members the game's scripts call, run by EngineLoop instead of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>Only prefabs loaded from Resources are instantiated by the scripts.</summary>
        public static Object Instantiate(Object original)
        {
            // Unity clones any Object together with its child hierarchy; this stub casts to
            // GameObject, so any other argument throws, and builds a new object only from the
            // prefab's stored component list, without children.
            var prefab = (GameObject)original;
            var go = new GameObject(prefab.name + "(Clone)");
            go.SetActive(false);
            foreach (var entry in prefab.prefabSpec)
            {
                var component = go.AddComponent(World.FindType(entry.Key));
                JsonUtility.FromJsonOverwrite(entry.Value.ToString(), component);
            }
            go.SetActive(true);
            return go;
        }

        public static void Destroy(Object obj)
        {
            // Unity defers destruction to the end of the current frame and sends OnDestroy; this
            // stub destroys at once and sends no OnDestroy.
            if (obj is GameObject go) World.DestroyTree(go);
            else if (obj is Component c && !c.destroyed)
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity keeps only root objects and warns for a child; this stub climbs to the root
            // and keeps the whole tree.
            var t = (target as GameObject ?? ((Component)target).gameObject).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) { return World.LiveComponents().FirstOrDefault(type.IsInstanceOfType); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return World.LiveComponents().OfType<T>().ToArray(); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Dictionary<string, Newtonsoft.Json.Linq.JToken> prefabSpec;
        internal bool keepOnLoad;
        private bool active = true;

        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            if (live) World.Objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // Unity sends OnEnable and OnDisable when activity changes; this stub sends neither,
            // only Awake on first activation.
            if (active == value) return;
            active = value;
            foreach (var go in World.Tree(this))
            {
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (value && go.activeInHierarchy) World.Awaken(mb);
                    if (!value) mb.StopAllCoroutines();
                }
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour mb) World.Awaken(mb);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        /// <summary>
        /// Unity's default search skips inactive children; this stub also returns components found
        /// under inactive ones.
        /// </summary>
        public T GetComponentInChildren<T>() { return World.Tree(this).SelectMany(go => go.components).OfType<T>().FirstOrDefault(); }

        public void SendMessage(string methodName)
        {
            // Unity logs an error when no component has the method; this stub does nothing.
            foreach (var c in components.ToArray()) World.Call(c, methodName);
        }

        /// <summary>
        /// Unity also accepts a slash-separated path; this stub matches only the exact name.
        /// </summary>
        public static GameObject Find(string name) { return World.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Vector3 position
        {
            // Unity also applies the parents' rotation and scale; this stub only adds the parents'
            // positions.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// Unity keeps the world position by default; this stub keeps localPosition, so the world
        /// position changes with the new parent.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Transform Find(string n) { return children.FirstOrDefault(t => t.gameObject.name == n); }
    }

    public class RectTransform : Transform
    {
        /// <summary>The size of the rectangle; width and height of <see cref="rect"/>.</summary>
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// The rect is always centred, as with a middle pivot, whatever the anchors, unlike Unity.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            // Unity refuses to start a coroutine on an inactive object; this stub starts it
            // anyway.
            World.Coroutines.Add(co);
            World.StepCoroutine(co);
            return co;
        }

        public void StopAllCoroutines() { World.Coroutines.RemoveAll(co => co.owner == (object)this); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frameLength)
        {
            frameCount++;
            unscaledTime += frameLength;
            deltaTime = frameLength * timeScale;
            time += deltaTime;
        }

        internal static void Reset() { timeScale = 1f; deltaTime = time = unscaledTime = 0f; frameCount = 0; }
    }

    public static class Input
    {
        internal static bool mouseHeld;
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
    }

    public static class Random
    {
        internal static System.Random generator = new System.Random();
        /// <summary>An int from min (inclusive) to max (exclusive).</summary>
        public static int Range(int min, int max) { return generator.Next(min, max); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Unity reports the real connection through a read-only property; here it is a writable
        /// field reset to local network.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Texture lastTexture;
        public static void DrawTexture(Rect position, Texture image) { lastTexture = image; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InspectorNameAttribute : Attribute
    {
        public readonly string displayName;
        public InspectorNameAttribute(string displayName) { this.displayName = displayName; }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float k) { return new Vector3(a.x * k, a.y * k, a.z * k); }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0f, 0f, 0f); } }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>Objects, messages and coroutines of the running game.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToArray())
                foreach (var go in Tree(child.gameObject)) yield return go;
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return Objects.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.components.ToArray()).Where(c => !c.destroyed);
        }

        internal static void DestroyTree(GameObject root)
        {
            if (root.destroyed) return;
            foreach (var go in Tree(root).ToArray())
            {
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
                Objects.Remove(go);
            }
            root.transform.SetParent(null);
            Coroutines.RemoveAll(co => co.owner.destroyed);
        }

        /// <summary>The game's scripts, as Unity compiles them.</summary>
        internal static Assembly GameAssembly { get { return Assembly.Load("Assembly-CSharp"); } }

        internal static Type FindType(string name)
        {
            return GameAssembly.GetTypes().Concat(typeof(World).Assembly.GetTypes())
                .First(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.awakened || mb.destroyed) return;
            mb.awakened = true;
            Call(mb, "Awake");
        }

        /// <summary>Calls a message method, public or not, as Unity does; a throw is logged.</summary>
        internal static void Call(object target, string methodName)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, methodName), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, methodName)] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void StepCoroutine(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) { Coroutines.Remove(co); return; }
            co.resumeFrame = Time.frameCount + 1;
            // In Unity, yielding a Coroutine or IEnumerator waits until it finishes; this stub
            // treats any value other than WaitForSeconds as a one-frame wait.
            co.resumeTime = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        /// <summary>One frame; input runs after the frame's Start messages, before Update, as the event system does.</summary>
        internal static void Frame(float frameLength, Action input)
        {
            Time.Advance(frameLength);
            Func<MonoBehaviour, bool> running = mb => !mb.destroyed && mb.awakened && mb.enabled && mb.gameObject.activeInHierarchy;
            foreach (var mb in LiveComponents().OfType<MonoBehaviour>().Where(mb => !mb.started).ToArray())
            {
                if (!running(mb)) continue;
                mb.started = true;
                Call(mb, "Start");
            }
            try { input?.Invoke(); }
            catch (Exception e) { Debug.LogError(e); }
            foreach (var mb in LiveComponents().OfType<MonoBehaviour>().ToArray())
                if (mb.started && running(mb)) Call(mb, "Update");
            foreach (var co in Coroutines.ToArray())
                if (Coroutines.Contains(co) && Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime) StepCoroutine(co);
            foreach (var mb in LiveComponents().OfType<MonoBehaviour>().ToArray())
                if (mb.started && running(mb)) Call(mb, "OnGUI");
            Input.mouseHeld = false;
            SceneManagement.SceneManager.LoadPending();
        }

        internal static void Reset()
        {
            foreach (var go in Objects.ToArray()) DestroyTree(go);
            Coroutines.Clear();
            Time.Reset();
            Input.mouseHeld = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    /// <summary>
    /// The host's entry into the stand-in (the Unity player's part): boot the game, step frames,
    /// hold the mouse button. The example and the tests drive the game through it.
    /// </summary>
    public static class EngineLoop
    {
        public const float FrameLength = 1f / 30f;

        /// <summary>Clears the running game, runs every BeforeSceneLoad method, then loads the scene.</summary>
        public static void Boot(string scene)
        {
            World.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            Purchasing.UnityPurchasing.TestApproves = false;
            foreach (var method in World.GameAssembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                if (attribute != null && attribute.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) method.Invoke(null, null);
            }
            SceneManagement.SceneManager.LoadScene(scene);
            SceneManagement.SceneManager.LoadPending();
        }

        public static void Step(Action input = null) { World.Frame(FrameLength, input); }

        public static void Wait(float seconds)
        {
            for (var i = 0; i < Math.Ceiling(seconds / FrameLength - 1e-4); i++) Step();
        }

        /// <summary>Holds mouse button 0 down for one frame.</summary>
        public static void Touch()
        {
            Input.mouseHeld = true;
            Step();
        }

        /// <summary>Every live object, for a host that shows or finds them.</summary>
        public static IEnumerable<GameObject> Objects { get { return World.Objects.ToArray(); } }
    }
}
