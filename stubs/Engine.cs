// Host side of the Unity stand-in, not a Unity API: what the Unity player does and no script calls.
// It holds the loaded scene's objects, builds scenes with the builders that the host registers (there
// are no scene files), runs one frame at a time with the host's input, sends the messages by
// reflection, finds box-trigger contacts (axis-aligned bounds), and copies and destroys objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The loaded scene's GameObjects, prefabs too, in creation order.</summary>
        public static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>Axes held this frame and buttons pressed this frame: the host sets them before Step.</summary>
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> pressed = new HashSet<string>();

        public static string scene { get; private set; }

        internal static string sceneToLoad;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static double time;

        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The scene's active objects, prefabs left out.</summary>
        public static IEnumerable<GameObject> Live
        {
            get { return objects.Where(g => !IsPrefab(g) && g.activeInHierarchy); }
        }

        public static void AddScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Keeps the object and its children out of the frames until a copy is instantiated.</summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.prefab = true;
            return gameObject;
        }

        /// <summary>Sets a serialized field by name, as a scene file would.</summary>
        public static void Set(Object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, Declared);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        /// <summary>One frame: a scene asked for is loaded, new behaviours start, triggers are sent,
        /// then Update; at the end the objects due are destroyed and an asked-for scene is loaded.</summary>
        public static void Step(float deltaTime)
        {
            if (sceneToLoad != null) Load();
            Time.deltaTime = deltaTime;
            time += deltaTime;
            List<GameObject> frame = Live.ToList();
            foreach (MonoBehaviour behaviour in Running(frame))
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            Triggers(frame);
            foreach (MonoBehaviour behaviour in Running(frame))
                if (behaviour.started)
                    Send(behaviour, "Update");
            pressed.Clear();
            foreach (var due in doomed.Where(d => d.Value <= time + 1e-4).ToList())
            {
                doomed.Remove(due);
                Kill(due.Key);
            }
            if (sceneToLoad != null) Load();
        }

        static IEnumerable<MonoBehaviour> Running(List<GameObject> frame)
        {
            foreach (GameObject gameObject in frame)
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (behaviour.enabled && !behaviour.destroyed && gameObject.activeInHierarchy)
                        yield return behaviour;
        }

        static void Load()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject gameObject in objects.ToList()) Kill(gameObject);
            objects.Clear();
            doomed.Clear();
            touching.Clear();
            scene = name;
            scenes[name]();
            foreach (GameObject gameObject in objects.ToList()) Wake(gameObject);
        }

        /// <summary>
        /// Awake goes to every non-prefab component whatever its activeSelf, where Unity waits
        /// until the object is active.
        /// </summary>
        static void Wake(GameObject gameObject)
        {
            if (IsPrefab(gameObject)) return;
            foreach (Component component in gameObject.components.ToList())
                if (!component.awoken)
                {
                    component.awoken = true;
                    if (component is MonoBehaviour behaviour) Send(behaviour, "Awake");
                }
        }

        static bool IsPrefab(GameObject gameObject)
        {
            Transform root = gameObject.transform;
            while (!(root.parent is null)) root = root.parent;
            return root.gameObject.prefab;
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            Type type = behaviour.GetType();
            MethodInfo method;
            if (!messages.TryGetValue(type.FullName + "." + message, out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, Declared);
                messages[type.FullName + "." + message] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        static void Triggers(List<GameObject> frame)
        {
            // Any overlapping pair of enabled BoxColliders on different objects gets
            // OnTriggerEnter and OnTriggerExit; Unity sends these only when one collider is a
            // trigger and one object has a Rigidbody, and the stub BoxCollider has no isTrigger.
            var boxes = frame.SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled)
                .Select(c => (collider: c, centre: c.transform.position + c.transform.rotation * c.center, extents: Extents(c)))
                .ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Vector3 d = boxes[i].centre - boxes[j].centre, e = boxes[i].extents + boxes[j].extents;
                    if (boxes[i].collider.gameObject != boxes[j].collider.gameObject
                        && Math.Abs(d.x) < e.x && Math.Abs(d.y) < e.y && Math.Abs(d.z) < e.z)
                        now.Add((boxes[i].collider, boxes[j].collider));
                }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
                Contact(pair, "OnTriggerEnter");
            // A collider that was disabled, deactivated or destroyed leaves without an exit.
            foreach (var pair in touching.Where(p => !now.Contains(p) && Touchable(p.Item1) && Touchable(p.Item2)).ToList())
                Contact(pair, "OnTriggerExit");
            touching = now;
        }

        /// <summary>
        /// Bounds of the turned box along the world axes, so turned boxes touch more than in Unity,
        /// which tests the oriented shape: size (2, 1, 2) turned 45° about y gets x and z extents
        /// of about 1.41 instead of 1.
        /// </summary>
        static Vector3 Extents(BoxCollider box)
        {
            Quaternion r = box.transform.rotation;
            Vector3 h = box.size * 0.5f;
            Vector3 x = r * new Vector3(h.x, 0, 0), y = r * new Vector3(0, h.y, 0), z = r * new Vector3(0, 0, h.z);
            return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
        }

        static bool Touchable(Collider collider)
        {
            return !collider.destroyed && collider.enabled && !collider.gameObject.destroyed && collider.gameObject.activeInHierarchy;
        }

        static void Contact((Collider, Collider) pair, string message)
        {
            foreach (MonoBehaviour behaviour in pair.Item1.gameObject.components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, pair.Item2);
            foreach (MonoBehaviour behaviour in pair.Item2.gameObject.components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, pair.Item1);
        }

        /// <summary>Copies the whole object with its children, then wakes the copy.</summary>
        internal static T Copy<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            List<GameObject> sources = source.transform.Hierarchy().Select(t => t.gameObject).ToList();
            foreach (GameObject gameObject in sources)
            {
                // The copy keeps the source's name; Unity names the instantiated root name(Clone).
                var copy = new GameObject(gameObject.name) { tag = gameObject.tag };
                copy.SetActive(gameObject.activeSelf);
                map[gameObject] = copy;
                map[gameObject.transform] = copy.transform;
                foreach (Component component in gameObject.components.Skip(1))
                {
                    var added = (Component)Activator.CreateInstance(component.GetType());
                    added.gameObject = copy;
                    copy.components.Add(added);
                    map[component] = added;
                }
            }
            // Every instance field not marked NonSerialized is copied, private ones without
            // SerializeField too, and delegate fields keep what the new instance's constructor
            // set; Unity's Instantiate copies only serialized fields.
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(Declared))
                        if (!field.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                            field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            Transform root = ((GameObject)map[source]).transform;
            if (position.HasValue) root.position = position.Value;
            if (rotation.HasValue) root.rotation = rotation.Value;
            foreach (GameObject gameObject in sources) Wake((GameObject)map[gameObject]);
            return (T)map[original];
        }

        /// <summary>References into the copied hierarchy point at the copies; lists are copied.</summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object copy;
            if (value is Object reference && map.TryGetValue(reference, out copy)) return copy;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copied = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copied.Add(Remap(item, map));
                return copied;
            }
            return value;
        }

        internal static void Destroy(Object obj, float delay)
        {
            doomed.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        static void Kill(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToList()) Kill(child.gameObject);
                foreach (Component component in gameObject.components.ToList()) Kill(component);
                gameObject.transform.parent = null;
                objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                if (component.awoken && component is MonoBehaviour behaviour) Send(behaviour, "OnDestroy");
                component.gameObject.components.Remove(component);
            }
        }
    }
}
