// Stand-in for the Unity engine's core: objects, the GameObject hierarchy, components and their messages,
// cloning, coroutines and the frame loop (class Engine, driven by the host). Own code written from the game's
// calls; it runs the scripts as the engine would, within what the game uses.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// RequireComponent is only a marker here, and adding a component adds none of the types it
    /// names; Unity adds a missing required component along with it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        private string _name;
        public virtual string name { get => _name; set => _name = value; }

        /// <summary>A component made with `new`, outside any object, is not alive either, as in the engine.</summary>
        internal static bool Alive(Object o) => (object)o != null && !o._destroyed && !(o is Component c && c._gameObject is null);
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && _destroyed);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives just the name, where Unity also appends the type in brackets, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Clone(go, null, false, null);
            if (original is Component c) return (T)(Object)CloneComponent(c, null, false, null);
            // An object that is neither a GameObject nor a Component is copied only if its type
            // has a constructor taking the original; otherwise Activator throws. Unity can clone
            // any such asset.
            var copy = (T)Activator.CreateInstance(original.GetType(), original);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            original is GameObject go ? (T)(Object)Clone(go, parent, false, null) : (T)(Object)CloneComponent((Component)(Object)original, parent, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            original is GameObject go ? (T)(Object)Clone(go, parent, true, (position, rotation)) : (T)(Object)CloneComponent((Component)(Object)original, parent, true, (position, rotation));

        private static Component CloneComponent(Component c, Transform parent, bool world, (Vector3, Quaternion)? pose)
        {
            var go = Clone(c.gameObject, parent, world, pose);
            return go.GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
        }

        /// <summary>Copies the hierarchy and its components; references into the original point at the copy.</summary>
        private static GameObject Clone(GameObject original, Transform parent, bool world, (Vector3, Quaternion)? pose)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(original, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.name = original.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            if (pose.HasValue) { root.transform.position = pose.Value.Item1; root.transform.rotation = pose.Value.Item2; }
            else if (parent == null) { root.transform.position = original.transform.position; root.transform.rotation = original.transform.rotation; }
            root._suspended = false;
            if (root.activeInHierarchy) Engine.Activate(root);
            return root;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go._suspended = true;
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            foreach (var c in src._components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (Transform child in src.transform)
            {
                var copy = CloneTree(child.gameObject, map, pairs);
                copy.transform.SetParent(go.transform, false);
                copy._suspended = false;
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (t == typeof(Transform) && f.Name == "_parent" || f.Name == "_children") continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        private static object MapValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            // A UnityEvent in a copied component starts empty, so listeners set up on a prefab are
            // lost. Unity keeps persistent listeners on the copy and drops only runtime ones.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(MapValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(MapValue(e, map));
                return copy;
            }
            // Any other reference, including an instance of a plain [Serializable] class, is
            // shared between the original and the copy. Unity's serialisation gives the copy its
            // own instance.
            return v;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine._objects.Where(g => Alive(g) && g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        public static T FindObjectOfType<T>() where T : Object =>
            Engine._objects.Where(g => Alive(g) && g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true, _suspended, _isAsset;
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine._objects.Add(this);
            foreach (var t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy =>
            _activeSelf && !_suspended && !_destroyed && (transform._parent == null ? !_isAsset : transform._parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour mb) Engine._behaviours.Add(mb);
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            if (before && !activeInHierarchy) Engine.Deactivate(this);
            else if (!before && activeInHierarchy) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy && c is MonoBehaviour mb) Engine.Awaken(mb);
            return c;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, result);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var m = Engine.FindMethod(mb.GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(mb.GetType(), methodName, 0);
                if (m == null) continue;
                received = true;
                Engine.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb._awoken && gameObject.activeInHierarchy)
                    Engine.Message(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal MonoBehaviour _owner;
        internal Func<bool> _wait;
        internal bool _done;
        internal int _frame;
    }
    public class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Only handlers already subscribed hear the completion; Unity calls a handler added after
        /// completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine._done = true;
        }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    /// <summary>The host side of the engine: the frame loop, its synchronization context and the object registry.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        private static readonly LoopContext _context = new LoopContext();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Raised each frame after Update and the coroutines, before LateUpdate.</summary>
        public static event Action OnFrame;
        /// <summary>Raised by Reset, so that other stand-ins drop their state too.</summary>
        public static event Action OnReset;
        public static bool QuitRequested { get; internal set; }

        private class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        static Engine() => SynchronizationContext.SetSynchronizationContext(_context);

        public static void Post(Action action) => _posted.Enqueue(action);

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            Time.time += FrameTime;
            Time.frameCount++;
            int n = _posted.Count;
            for (int i = 0; i < n && _posted.TryDequeue(out var a); i++) Run(a);
            var live = _behaviours.ToArray();
            foreach (var mb in live)
                if (!mb._started && mb.isActiveAndEnabled && mb._awoken) { mb._started = true; Message(mb, "Start"); }
            foreach (var mb in live)
                if (mb._started && mb.isActiveAndEnabled) Message(mb, "Update");
            foreach (var c in _coroutines.ToArray())
                if (!c._done && c._frame < Time.frameCount && (c._wait == null || c._wait())) Advance(c);
            _coroutines.RemoveAll(c => c._done);
            Run(() => OnFrame?.Invoke());
            foreach (var mb in live)
                if (mb._started && mb.isActiveAndEnabled) Message(mb, "LateUpdate");
            Input.EndFrame();
            foreach (var o in _toDestroy.ToArray()) DestroyNow(o);
            _toDestroy.Clear();
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void Reset()
        {
            foreach (var go in _objects.Where(g => g.transform._parent == null).ToArray()) DestroyNow(go);
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _toDestroy.Clear();
            while (_posted.TryDequeue(out _)) { }
            Time.time = 0;
            Time.frameCount = 0;
            QuitRequested = false;
            Input.Reset();
            Resources.Reset();
            OnReset?.Invoke();
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        internal static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (_methods.TryGetValue((type, name, parameters), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return _methods[(type, name, parameters)] = m;
        }

        internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && m.Name == "Start") mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m != null) Invoke(mb, m, null);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb._awoken) { mb._awoken = true; Message(mb, "Awake"); }
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb._destroyed) Message(mb, "OnEnable");
        }

        /// <summary>Awake (first time) and OnEnable down the hierarchy that just became active.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (go.activeInHierarchy) Awaken(mb);
            foreach (var child in go.transform.Children())
                if (go.activeInHierarchy && child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                StopCoroutines(mb);
                if (mb._awoken && mb.enabled) Message(mb, "OnDisable");
            }
            foreach (var child in go.transform.Children())
                if (child.gameObject._activeSelf) Deactivate(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (Object.Alive(obj) && !_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                go.transform.SetParent(null, false);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
                {
                    StopCoroutines(mb);
                    if (mb._awoken && mb.enabled) Message(mb, "OnDisable");
                }
                DestroyComponent(c);
                c.gameObject._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.Children()) DestroyTree(child.gameObject);
            foreach (var c in go._components.ToArray()) DestroyComponent(c);
            go._destroyed = true;
            _objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb._awoken) Message(mb, "OnDestroy");
                _behaviours.Remove(mb);
            }
            c._destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _owner = owner };
            c._stack.Push(routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs an owner-less coroutine that waits on `instruction` and then calls `done` (used by awaiters).</summary>
        public static void WaitThen(object instruction, Action done)
        {
            IEnumerator Wait() { yield return instruction; done(); }
            StartCoroutine(null, Wait());
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines) if (c._owner == (object)owner) c._done = true;
        }

        private static void Advance(Coroutine c)
        {
            c._wait = null;
            c._frame = Time.frameCount;
            while (!c._done)
            {
                var top = c._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c._done = true; return; }
                if (!more)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0) { c._done = true; return; }
                    continue;
                }
                var y = top.Current;
                switch (y)
                {
                    // WaitForSecondsRealtime also lands in this case, so it counts the fixed frame
                    // time of Time.time, whereas Unity counts unscaled real time for it.
                    case WaitForSeconds w:
                        float until = Time.time + w._seconds;
                        c._wait = () => Time.time >= until - 1e-4f;
                        return;
                    case Coroutine other:
                        c._wait = () => other._done;
                        return;
                    case AsyncOperation op:
                        c._wait = () => op.isDone;
                        return;
                    case CustomYieldInstruction custom:
                        c._wait = () => !custom.keepWaiting;
                        return;
                    case IEnumerator nested:
                        c._stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Every frame lasts exactly 1/60 s, however long a Step really takes, unlike Unity's
        /// measured frame time. Tweens and timed waits therefore advance per Step, not per second
        /// of wall-clock time.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception e) => Console.WriteLine("[Exception] " + e);
    }

    public static class Application
    {
        public static event Action lowMemory;
        /// <summary>Ends the host's loop.</summary>
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>Host side: the operating system reports low memory.</summary>
        public static void RaiseLowMemory() => lowMemory?.Invoke();
    }

    /// <summary>Kept in a JSON file, so that a restart keeps them.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        private static Dictionary<string, string> Read() => System.IO.File.Exists(FilePath)
            ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(FilePath))
            : new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each SetString rereads and rewrites the whole file at once, where Unity keeps changes in
        /// memory until PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            var all = Read();
            all[key] = value;
            System.IO.File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(all));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>TextAssets come from the files of Resources/ beside the program; other assets from what the host registered.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Host side: makes an asset loadable at path. A GameObject becomes a prefab: it never wakes or updates.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) go._isAsset = true;
            if (asset.name == null) asset.name = path.Substring(path.LastIndexOf('/') + 1);
            _assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (_assets.TryGetValue(path, out var a)) return a as T;
            if (typeof(T) != typeof(TextAsset)) return null;
            var full = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = System.IO.Path.GetDirectoryName(full);
            var file = System.IO.Directory.Exists(dir)
                ? System.IO.Directory.GetFiles(dir, System.IO.Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            return file == null ? null : (T)(Object)new TextAsset(System.IO.File.ReadAllText(file)) { name = System.IO.Path.GetFileName(full) };
        }

        /// <summary>
        /// Does nothing, whereas Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        /// <summary>
        /// Frees nothing: the operation only completes among the next Step's posted actions,
        /// whereas Unity unloads the assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.Post(op.Complete);
            return op;
        }

        internal static void Reset() => _assets.Clear();
    }
}

namespace UnityEngine.SceneManagement
{
    internal static class SceneManagementNamespace { }
}

namespace UnityEngine.AI
{
    internal static class AINamespace { }
}
