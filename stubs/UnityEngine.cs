// Stand-in for the Unity engine, not Unity itself: only the members that the scripts under src/
// call, written from those calls. Nothing is rendered, there is no animation, no sound and no
// physics beyond box triggers; no editor and no scene files. Engine.cs is the host's side: it runs
// the frames and sends the messages (Awake, Start, Update, OnDestroy, OnTriggerEnter/Exit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
#pragma warning disable 660, 661 // equality stays by reference; == also sees destroyed objects as null
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>
        /// Gives the bare name; Unity's Object.ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Copy(original, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Copy(original, position, rotation);
        }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
    }
#pragma warning restore 660, 661

    public sealed class GameObject : Object
    {
        [NonSerialized] internal bool prefab;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// Any string is accepted; Unity throws when a tag not defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, as Unity would.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public bool CompareTag(string value) { return tag == value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// No Awake is sent here; Unity calls Awake at once on a component added to an active
        /// object, while in this stub only Engine.Load and Engine.Copy send it, so a component
        /// added later gets only Start.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in require.types)
                    if (!components.Any(needed.IsInstanceOfType))
                        AddComponent(needed);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        /// <summary>
        /// Inactive objects are included; Unity's parameterless GetComponentsInChildren leaves them
        /// out.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return transform.Hierarchy().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public bool CompareTag(string value) { return gameObject.CompareTag(value); }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour { }

    /// <summary>A child keeps its local position and rotation when its parent moves or turns.</summary>
    public class Transform : Component
    {
        /// <summary>
        /// There is no scale: world position is parent position plus parent rotation times local
        /// position, where Unity also applies the parent's scale.
        /// </summary>
        internal Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return _parent; }
            // Local position and rotation are kept, so the world pose moves with the new parent;
            // Unity's parent setter keeps the world pose instead.
            set
            {
                if (!(_parent is null)) _parent.children.Remove(this);
                _parent = value;
                if (!(value is null)) value.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent is null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        internal IEnumerable<Transform> Hierarchy()
        {
            yield return this;
            foreach (Transform child in children)
                foreach (Transform t in child.Hierarchy())
                    yield return t;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    /// <summary>There is no animation here: the parameters go nowhere.</summary>
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component
    {
        [NonSerialized] Material _material;
        public Material material { get { return _material ?? (_material = new Material()); } }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Unity returns the first enabled Camera tagged MainCamera; this stub does not check
            // enabled.
            get { return Engine.Live.Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    /// <summary>A blank placeholder: there is no art here, only a name.</summary>
    public class Sprite : Object { }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        /// <summary>
        /// Only colour keys are read and alpha comes from them; Unity's Gradient blends alpha keys
        /// as well.
        /// </summary>
        public Color Evaluate(float time)
        {
            GradientColorKey[] keys = colorKeys.OrderBy(k => k.time).ToArray();
            if (keys.Length == 0) return Color.white;
            for (int i = 0; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return i == 0 ? keys[0].color
                        : Color.Lerp(keys[i - 1].color, keys[i].color, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].color;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1); } }

        internal static Color Lerp(Color x, Color y, float t)
        {
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : new Vector3(); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }

        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
        {
            return vector.sqrMagnitude > maxLength * maxLength ? vector.normalized * maxLength : vector;
        }

        public override string ToString() { return FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})"); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>Degrees; turns about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return About(new Vector3(0, 1, 0), y) * About(new Vector3(1, 0, 0), x) * About(new Vector3(0, 0, 1), z);
        }

        static Quaternion About(Vector3 axis, float degrees)
        {
            double half = degrees * Math.PI / 360;
            Vector3 v = axis * (float)Math.Sin(half);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        /// <summary>Looks along forward with y up: a pitch, then a yaw.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward.sqrMagnitude < 1e-10f) return identity;
            Vector3 f = forward.normalized;
            return Euler((float)(Math.Asin(-f.y) * 180 / Math.PI), (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI), 0);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float dot = from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w;
            double half = Math.Acos(Math.Min(Math.Abs(dot), 1f));
            double degrees = half * 360 / Math.PI;
            if (degrees <= maxDegreesDelta) return to;
            double t = maxDegreesDelta / degrees;
            float a = (float)(Math.Sin((1 - t) * half) / Math.Sin(half));
            float b = (float)(Math.Sin(t * half) / Math.Sin(half)) * Math.Sign(dot);
            return new Quaternion(a * from.x + b * to.x, a * from.y + b * to.y, a * from.z + b * to.z, a * from.w + b * to.w);
        }

        internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
    }

    /// <summary>Only named by House.cs's using alias; no script draws a random number.</summary>
    public static class Random { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Reads what the host set for this frame in Engine.axes and Engine.pressed.</summary>
    public static class Input
    {
        /// <summary>
        /// Returns the host's value as is, and 0 for an unknown name; Unity smooths keyboard axes
        /// and throws ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return Engine.axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// An unknown button gives false; Unity throws ArgumentException.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return Engine.pressed.Contains(buttonName); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Convert.ToString(message, CultureInfo.InvariantCulture)); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;

        public RequireComponent(params Type[] types) { this.types = types; }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAs : System.Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is changed at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.sceneToLoad = sceneName; }
    }
}

namespace UnityEngine.UI
{
    using System;
    using System.Collections.Generic;

    public class Image : Behaviour
    {
        public Sprite sprite;
        /// <summary>
        /// Not clamped; Unity's Image clamps fillAmount to 0 to 1 when set.
        /// </summary>
        public float fillAmount = 1f;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) { listeners.Add(call); }

            /// <summary>What a click does; the host calls it.</summary>
            public void Invoke() { foreach (Action call in listeners.ToArray()) call(); }
        }
    }
}
