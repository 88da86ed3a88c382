// Stand-in for the Unity engine's scene parts: Transform and RectTransform, Camera (perspective over a 1920x1080
// screen), Physics raycasts against box colliders, Grid, renderers, materials, sprites, animator, particles,
// audio (a sound played is printed), Canvas and mouse Input set by the host. Own code written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        internal Transform[] Children() => _children.ToArray();
        public IEnumerator GetEnumerator() => Children().GetEnumerator();
        public void SetAsLastSibling()
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Add(this);
        }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space space)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (space == Space.Self) _localRotation = _localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space space = Space.Self)
        {
            var q = Quaternion.Euler(x, y, z);
            if (space == Space.Self) _localRotation = _localRotation * q;
            else rotation = q * rotation;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (_parent == newParent) return;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            bool before = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                _localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            bool after = gameObject.activeInHierarchy;
            if (before && !after) Engine.Deactivate(gameObject);
            else if (!before && after) Engine.Activate(gameObject);
        }

        /// <summary>AddComponent&lt;RectTransform&gt; replaces the plain transform, as in the engine.</summary>
        internal void BecomeRect()
        {
            var rect = new RectTransform { _parent = _parent, _children = _children, _localPosition = _localPosition, _localRotation = _localRotation, _localScale = _localScale };
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = rect;
            foreach (var child in _children) child._parent = rect;
            rect._gameObject = gameObject;
            gameObject._components[0] = rect;
            _destroyed = true;
        }
    }

    /// <summary>Anchors and pivot stay at the centre: anchoredPosition is the local x,y and the rect is sizeDelta.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * 0.5f;
            set { var d = value - offsetMin; sizeDelta = sizeDelta - d; anchoredPosition = anchoredPosition + d * 0.5f; }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * 0.5f;
            set { var d = value - offsetMax; sizeDelta = sizeDelta + d; anchoredPosition = anchoredPosition + d * 0.5f; }
        }
        /// <summary>The screen rectangle of a screen-space element: centred on its position, sized by sizeDelta.</summary>
        public bool Contains(Vector2 screenPoint)
        {
            var s = lossyScale;
            var p = position;
            return Math.Abs(screenPoint.x - p.x) <= Math.Abs(sizeDelta.x * s.x) / 2 && Math.Abs(screenPoint.y - p.y) <= Math.Abs(sizeDelta.y * s.y) / 2;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1920 by 1080 here, whereas Unity reports the real size of the
        /// game window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main => Engine._objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        private float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        private float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 screen)
        {
            float x = (screen.x / Screen.width * 2f - 1f) * TanHalf * Aspect;
            float y = (screen.y / Screen.height * 2f - 1f) * TanHalf;
            // The ray starts at the camera's own position here, whereas Unity starts it on the
            // camera's near clip plane.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            var v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3((v.x / (v.z * TanHalf * Aspect) + 1f) / 2f, (v.y / (v.z * TanHalf) + 1f) / 2f, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var v = WorldToViewportPoint(world);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Distance along the ray to the box, in the box's own space; -1 when missed.</summary>
        internal float Intersect(Ray ray)
        {
            var o = transform.InverseTransformPoint(ray.origin) - center;
            var e = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float tMin = 0f, tMax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2f;
                if (Math.Abs(e[i]) < 1e-8f)
                {
                    if (o[i] < -half || o[i] > half) return -1f;
                    continue;
                }
                float t1 = (-half - o[i]) / e[i], t2 = (half - o[i]) / e[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return -1f;
            }
            // A ray that starts inside the box hits it at distance 0 here, whereas Unity's
            // raycasts do not detect a collider the ray starts inside.
            return tMin;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.MaxValue, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            float best = maxDistance;
            // Only enabled BoxColliders are tested here, so an object with any other kind of
            // collider is never hit, unlike Unity, where every collider type takes part.
            foreach (var go in Engine._objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).ToArray())
                foreach (var box in go.GetComponents<BoxCollider>().Where(b => b.enabled))
                {
                    float t = box.Intersect(ray);
                    if (t < 0 || t > best) continue;
                    best = t;
                    hit = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = box };
                }
            return hit.collider != null;
        }
    }

    public static class LayerMask
    {
        private static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Grid" };
        public static int NameToLayer(string name) => Array.IndexOf(_layers, name);
    }

    /// <summary>A floor grid: world x,z map to cell x,y by the cell size, from the grid's position.</summary>
    public class Grid : Behaviour
    {
        public Vector3 cellSize = Vector3.one;
        public Vector3Int WorldToCell(Vector3 world)
        {
            var d = world - transform.position;
            // The mapping is fixed here: world x goes to cell x, world z to cell y, and cell z is
            // always 0, with no rotation, scale or swizzle applied. In Unity's Grid, the mapping
            // follows the grid's cellSwizzle setting.
            return new Vector3Int(Mathf.FloorToInt(d.x / cellSize.x), Mathf.FloorToInt(d.z / cellSize.y), 0);
        }
    }

    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        public Vector2 mainTextureScale = Vector2.one;
        public Material() { }
        public Material(Material source) { name = source.name; mainTextureScale = source.mainTextureScale; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material { name = "Default-Material" };
        /// <summary>
        /// The getter returns the shared material itself, so editing it changes every renderer that
        /// shares it. Unity's material getter makes a copy for this renderer on first use.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        /// <summary>A unit cube mesh: the bounds follow the position and scale.</summary>
        public Bounds bounds => new Bounds(transform.position, Abs(transform.lossyScale));
        private static Vector3 Abs(Vector3 s) => new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
    }

    public class MeshRenderer : Renderer { }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public bool IsName(string name) => _name == name;
    }

    /// <summary>No animation clips here: a trigger moves straight to the state of the same name.</summary>
    public class Animator : Behaviour
    {
        private string _state = "Idle";
        public void SetTrigger(string name) => _state = name;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { _name = _state };
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Once Play sets isPlaying, it stays true here, unlike Unity, where it turns false when
        /// the system stops or finishes.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"[Particle] {name} at {transform.position}");
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public int priority = 128;
        /// <summary>
        /// volumeScale is ignored here.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Console.WriteLine($"[Sound] {clip.name}");
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>Mouse state set by the host between frames; the pressed and released flags last one frame.</summary>
    public static class Input
    {
        private static readonly bool[] _held = new bool[3], _down = new bool[3], _up = new bool[3];
        private static Vector3 _prevPosition;
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static bool GetMouseButton(int button) => _held[button];
        public static bool GetMouseButtonDown(int button) => _down[button];
        public static bool GetMouseButtonUp(int button) => _up[button];
        /// <summary>
        /// Any axis name other than these three gives 0 here, whereas Unity throws for an axis that
        /// is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse X" ? (mousePosition.x - _prevPosition.x) * 0.1f
            : axis == "Mouse Y" ? (mousePosition.y - _prevPosition.y) * 0.1f : axis == "Mouse ScrollWheel" ? mouseScrollDelta.y * 0.1f : 0f;

        /// <summary>Host side: press (true) or release (false) a mouse button before the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (_held[button] == pressed) return;
            _held[button] = pressed;
            if (pressed) _down[button] = true; else _up[button] = true;
        }

        internal static void EndFrame()
        {
            Array.Clear(_down, 0, 3);
            Array.Clear(_up, 0, 3);
            _prevPosition = mousePosition;
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(_held, 0, 3);
            mousePosition = _prevPosition = Vector3.zero;
        }
    }
}
