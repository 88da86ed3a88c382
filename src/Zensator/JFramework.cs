using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zensator
{
    public enum eWindowID { None }
    public enum eMessageBoxButton { OK, YES, NO }
    public enum eMessageBoxType { OK, YESNO }
    public enum eHudType { Overlay2D, World3D }
    public enum eHudBillboardType { None, Mirror, RotationY }
    public enum eLogColor { RED, GREEN }

    /// <summary>
    /// Base of list items and windows.
    /// </summary>
    public class JObject : MonoBehaviour
    {
        public virtual void Awake() { }

        public virtual void OnEnable() { }

        public virtual void Destroy()
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Instance is the one in the scene, looked up on first use and again once it is destroyed.
    /// </summary>
    public class JSingleton<T> : MonoBehaviour where T : JSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (null == _instance)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }

    [Serializable]
    public class JNetData
    {
    }

    public static class JLogger
    {
        public static void Write(string text) => Debug.Log(text);

        public static void WriteError(string text) => Debug.LogError(text);

        public static void ColorWrite(eLogColor color, string text) => Debug.Log($"<color={color.ToString().ToLower()}>{text}</color>");
    }

    /// <summary>
    /// Events by name. A listener is called when its parameter takes the executed argument.
    /// </summary>
    public static class JEventHandler
    {
        private static Dictionary<string, List<Delegate>> _events = new Dictionary<string, List<Delegate>>();

        private static void Add(string name, Delegate listener)
        {
            if (!_events.ContainsKey(name))
                _events.Add(name, new List<Delegate>());
            _events[name].Add(listener);
        }

        private static Delegate[] Listeners(string name)
        {
            return _events.TryGetValue(name, out var list) ? list.ToArray() : new Delegate[0];
        }

        public static void RegisterEvent(string name, Action listener) => Add(name, listener);

        public static void RegisterEvent<T>(string name, Action<T> listener) => Add(name, listener);

        public static void UnregisterEvent(string name, Action listener) => _events.GetValueOrDefault(name)?.Remove(listener);

        public static void UnregisterEvent<T>(string name, Action<T> listener) => _events.GetValueOrDefault(name)?.Remove(listener);

        public static void ExecuteEvent(string name)
        {
            foreach (var listener in Listeners(name))
                (listener as Action)?.Invoke();
        }

        public static void ExecuteEvent<T>(string name, T arg)
        {
            foreach (var listener in Listeners(name))
                (listener as Action<T>)?.Invoke(arg);
        }

        /// <summary>
        /// Calls the method of that name on the target's components; a target without one is skipped.
        /// </summary>
        public static void ExecuteEvent(Component target, string name) => ExecuteEvent(target.gameObject, name);

        public static void ExecuteEvent(GameObject target, string name) => target.SendMessage(name, null, SendMessageOptions.DontRequireReceiver);

        public static void ExecuteEvent<T>(GameObject target, string name, T arg) => target.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
    }

    public static class JUtil
    {
        private static long _unique_id;

        public static long CreateUniqueId() => Interlocked.Increment(ref _unique_id);

        public static void DestroyAllChildren(Transform parentTM)
        {
            foreach (Transform child in parentTM)
                GameObject.Destroy(child.gameObject);
        }

        /// <summary>
        /// max is exclusive: RandomRange(0, 4) gives 0 to 3.
        /// </summary>
        public static int RandomRange(int min, int max) => UnityEngine.Random.Range(min, max);

        /// <summary>
        /// Puts the child at the parent's origin, unturned, keeping its local scale.
        /// </summary>
        public static void SetParent(Transform parent, Transform child)
        {
            child.SetParent(parent, false);
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Bounds of every renderer under go, centred in go's own space (world size); an empty box at its origin when it has none.
        /// </summary>
        public static Bounds FindBoundingBox(GameObject go)
        {
            var renderers = go.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return new Bounds(Vector3.zero, Vector3.zero);

            var bounds = renderers[0].bounds;
            foreach (var r in renderers.Skip(1))
                bounds.Encapsulate(r.bounds);
            bounds.center = go.transform.InverseTransformPoint(bounds.center);
            return bounds;
        }

        public static bool IsPointerOverUIObject(Vector3 screenPos)
        {
            if (null == EventSystem.current)
                return false;

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = screenPos }, results);
            return results.Count > 0;
        }
    }

    public static class JInputSystem
    {
        public static bool IsActive { get; set; } = true;

        public static Vector3 MouseMovement => new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0f);

        public static float MouseScroll => Input.GetAxis("Mouse ScrollWheel");
    }

    public static class JAssetManager
    {
        /// <summary>
        /// Loads the prefab at address and instantiates it; null when nothing is there. No asset handles are kept here,
        /// so trackHandle changes nothing.
        /// </summary>
        public static async Task<GameObject> InstantiateAsync(string address, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            var prefab = await ResourceManager.LoadAsyncGameObject(address);
            if (null == prefab)
                return null;
            return GameObject.Instantiate(prefab, position, rotation, parent);
        }
    }

    public static class JExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            var comp = go.GetComponent<T>();
            return comp != null ? comp : go.AddComponent<T>();
        }

        public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key) => dic.Remove(key);
    }

    /// <summary>
    /// Plays the effect clips by name.
    /// </summary>
    public class JSoundManager : JSingleton<JSoundManager>
    {
        public AudioClip[] Effects;

        private AudioSource _audio;

        public void Awake()
        {
            _audio = gameObject.GetOrAddComponent<AudioSource>();
        }

        public void PlayEffect2(string name) => PlayEffect2(name, 1f, 128);

        public void PlayEffect2(string name, float volume, int priority)
        {
            var clip = Effects.FirstOrDefault(c => c.name == name);
            if (null == clip)
            {
                JLogger.WriteError("[Sound] not found : " + name);
                return;
            }
            _audio.priority = priority;
            _audio.PlayOneShot(clip, volume);
        }
    }
}
