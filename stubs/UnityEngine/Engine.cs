// Stand-in for the Unity engine: the host's part. Scenes registered by name and loaded, prefabs,
// the serializer that stands in for scene files, the object lifecycle, the frame, physics, and the
// keyboard and screen read from text (`N Axis=value Button`, `dump`, `inspect NAME`).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags k_declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        private static readonly List<Collider> s_colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        private static readonly List<Object> s_toDestroy = new List<Object>();
        private static Dictionary<(int, int), (Collider, Collider)> s_contacts = new Dictionary<(int, int), (Collider, Collider)>();
        private static bool s_building;
        private static bool s_unloading;
        private static bool s_inFrame;
        private static string s_pendingScene;
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        internal static HashSet<string> s_buttons = new HashSet<string>();
        internal static HashSet<string> s_previousButtons = new HashSet<string>();
        internal static bool s_quit;

        public static TextWriter Out { get; set; } = Console.Out;
        public static int frameCount { get; private set; }

        // Build Settings: a scene is its name and the code that builds it.
        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        // Marks a built object and its children as a prefab: an asset outside the scene.
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.m_isPrefab = true;
            foreach (Transform child in gameObject.transform.m_children)
            {
                Prefab(child.gameObject);
            }
            return gameObject;
        }

        // The serializer: sets the named serialized fields of a script or asset, as a scene file does.
        public static void Set(object target, object values)
        {
            foreach (PropertyInfo property in values.GetType().GetProperties())
            {
                FieldInfo field = SerializedFields(target.GetType()).Find(f => f.Name == property.Name);
                if (field == null)
                {
                    throw new ArgumentException(target.GetType().Name + " has no serialized field " + property.Name);
                }
                field.SetValue(target, Convert(property.GetValue(values), field.FieldType));
            }
        }

        // Reads commands until the input ends or Application.Quit; every button starts up.
        public static void Run(TextReader input)
        {
            s_quit = false;
            s_buttons = s_previousButtons = new HashSet<string>();
            string line;
            while (!s_quit && (line = input.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "dump")
                {
                    Dump();
                }
                else if (words[0] == "inspect" && words.Length > 1)
                {
                    Inspect(line.Trim().Substring(7).Trim());
                }
                else if (int.TryParse(words[0], out int frames))
                {
                    s_axes.Clear();
                    s_buttons = new HashSet<string>();
                    for (int i = 1; i < words.Length; i++)
                    {
                        string[] axis = words[i].Split('=');
                        if (axis.Length == 2)
                        {
                            s_axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            s_buttons.Add(words[i]);
                        }
                    }
                    for (int i = 0; i < frames && !s_quit; i++)
                    {
                        Frame();
                    }
                }
                else
                {
                    Out.WriteLine("unknown command: " + line);
                }
            }
        }

        // Start, Update, physics, the deferred destroys, then a pending scene load.
        private static void Frame()
        {
            frameCount++;
            s_inFrame = true;
            bool started;
            do
            {
                started = false;
                foreach (Behaviour b in s_behaviours.ToArray())
                {
                    if (b.m_on && !b.m_started)
                    {
                        b.m_started = true;
                        Send(b, "Start");
                        started = true;
                    }
                }
            }
            while (started);
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.m_on && b.m_started)
                {
                    Send(b, "Update");
                }
            }
            StepPhysics();
            FlushDestroys();
            s_inFrame = false;
            s_previousButtons = s_buttons;
            if (s_pendingScene != null)
            {
                string scene = s_pendingScene;
                s_pendingScene = null;
                LoadScene(scene);
            }
        }

        internal static void LoadScene(string name)
        {
            if (s_inFrame)
            {
                s_pendingScene = name;
                return;
            }
            // An unknown name throws KeyNotFoundException here, before Unload, so the current
            // scene stays. Unity's LoadScene logs an error instead of throwing.
            Action build = s_scenes[name];
            Unload();
            s_building = true;
            build();
            s_building = false;
            Out.WriteLine("Scene " + name + " loaded");
            // The scene is read whole before Awake.
            foreach (GameObject go in s_objects.ToArray())
            {
                Activate(go, false);
            }
        }

        private static void Unload()
        {
            s_unloading = true;
            GameObject[] objects = s_objects.ToArray();
            Retire(new List<Behaviour>(s_behaviours));
            foreach (GameObject go in objects)
            {
                MarkDestroyed(go);
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_colliders.Clear();
            s_bodies.Clear();
            s_contacts.Clear();
            s_toDestroy.Clear();
            s_unloading = false;
        }

        internal static void Register(GameObject gameObject)
        {
            s_objects.Add(gameObject);
        }

        internal static void Attach(GameObject gameObject, Component component)
        {
            component.m_gameObject = gameObject;
            gameObject.m_components.Add(component);
            if (component is Behaviour b)
            {
                s_behaviours.Add(b);
            }
            else if (component is Collider c)
            {
                s_colliders.Add(c);
            }
            else if (component is Rigidbody r)
            {
                s_bodies.Add(r);
            }
        }

        internal static Component AddComponent(GameObject gameObject, Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(gameObject, component);
            if (component is Behaviour b)
            {
                Wake(b);
            }
            return component;
        }

        internal static void InitLists(object target)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) == null && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(target, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        // Awake on the first activation, then OnEnable/OnDisable as enabled and active change.
        private static void Wake(Behaviour b)
        {
            if (s_building || s_unloading || b.m_destroyed || b.gameObject.m_isPrefab || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Send(b, "Awake");
            }
            Refresh(b);
        }

        internal static void Refresh(Behaviour b)
        {
            bool on = b.m_awoken && b.enabled && !b.m_destroyed && !s_unloading && b.gameObject.activeInHierarchy;
            if (on != b.m_on)
            {
                b.m_on = on;
                Send(b, on ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Activate(GameObject gameObject, bool children = true)
        {
            foreach (Component c in gameObject.m_components.ToArray())
            {
                if (c is Behaviour b)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        Wake(b);
                    }
                    else
                    {
                        Refresh(b);
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in gameObject.transform.m_children.ToArray())
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void SetActive(GameObject gameObject, bool value)
        {
            if (gameObject.m_activeSelf != value)
            {
                gameObject.m_activeSelf = value;
                Activate(gameObject);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !s_toDestroy.Exists(o => ReferenceEquals(o, obj)))
            {
                s_toDestroy.Add(obj);
            }
        }

        // OnDisable, then OnDestroy, for the whole subtree; the object leaves its parent.
        private static void FlushDestroys()
        {
            while (s_toDestroy.Count > 0)
            {
                Object obj = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                if (obj.m_destroyed)
                {
                    continue;
                }
                List<Behaviour> behaviours = new List<Behaviour>();
                if (obj is GameObject go)
                {
                    Collect(go, behaviours);
                }
                else if (obj is Behaviour behaviour)
                {
                    behaviours.Add(behaviour);
                }
                Retire(behaviours);
                if (obj is GameObject dead)
                {
                    dead.transform.m_parent?.m_children.Remove(dead.transform);
                    dead.transform.m_parent = null;
                    MarkDestroyed(dead);
                }
                else if (obj is Component component)
                {
                    component.gameObject.m_components.Remove(component);
                }
                obj.m_destroyed = true;
            }
            s_objects.RemoveAll(o => o.m_destroyed);
            s_behaviours.RemoveAll(o => o.m_destroyed);
            s_colliders.RemoveAll(o => o.m_destroyed);
            s_bodies.RemoveAll(o => o.m_destroyed);
        }

        // OnDisable for those that are on, then OnDestroy for those that woke.
        private static void Retire(List<Behaviour> behaviours)
        {
            foreach (Behaviour b in behaviours)
            {
                if (b.m_on)
                {
                    b.m_on = false;
                    Send(b, "OnDisable");
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.m_awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
        }

        private static void Collect(GameObject gameObject, List<Behaviour> behaviours)
        {
            foreach (Component c in gameObject.m_components)
            {
                if (c is Behaviour b)
                {
                    behaviours.Add(b);
                }
            }
            foreach (Transform child in gameObject.transform.m_children)
            {
                Collect(child.gameObject, behaviours);
            }
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.m_destroyed = true;
            foreach (Component c in gameObject.m_components)
            {
                c.m_destroyed = true;
            }
            foreach (Transform child in gameObject.transform.m_children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // Clones the whole hierarchy; references into it point to the clone, others stay.
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            if (parent == null)
            {
                clone.transform.localPosition = source.transform.position;
                clone.transform.localRotation = source.transform.rotation;
            }
            else
            {
                clone.transform.SetParent(parent, false);
            }
            Activate(clone);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.m_activeSelf = source.m_activeSelf;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.m_components)
            {
                if (!(c is Transform))
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType());
                    Attach(clone, copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform.m_children)
            {
                Transform childClone = CloneTree(child.gameObject, map).transform;
                childClone.m_parent = clone.transform;
                clone.transform.m_children.Add(childClone);
            }
            return clone;
        }

        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(k_declared))
                {
                    bool engine = t.Assembly == typeof(Engine).Assembly;
                    if (engine ? !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly : IsSerialized(field))
                    {
                        // Values that are neither Objects nor generic lists pass through MapValue
                        // unchanged. An array or a [Serializable] class instance therefore ends up
                        // shared by the original and the clone, whereas Unity gives the clone its
                        // own copy.
                        field.SetValue(copy, MapValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(MapValue(item, map));
                }
                return copy;
            }
            return value;
        }

        private static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly
                && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField)));
        }

        // The serialized fields of a script, asset or serializable class, base classes first.
        private static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                fields.InsertRange(0, Array.FindAll(t.GetFields(k_declared), IsSerialized));
            }
            return fields;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is IEnumerable items && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(Convert(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // Finds a message on the class or a base class, at any access level, most-derived first.
        private static void Send(Component target, string message, object argument = null)
        {
            if (!s_messages.TryGetValue((target.GetType(), message), out MethodInfo method))
            {
                for (Type t = target.GetType(); method == null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                {
                    method = t.GetMethod(message, k_declared);
                }
                s_messages[(target.GetType(), message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // Not destroyed, not part of a prefab, and active in the scene.
        private static bool InScene(Component c)
        {
            return !c.m_destroyed && !c.gameObject.m_isPrefab && c.gameObject.activeInHierarchy;
        }

        private static bool IsLive(Collider c)
        {
            return c.enabled && InScene(c);
        }

        // Gravity, then trigger messages for overlapping pairs with at least one trigger.
        private static void StepPhysics()
        {
            foreach (Rigidbody body in s_bodies.ToArray())
            {
                if (InScene(body) && body.useGravity && !body.isKinematic)
                {
                    // Bodies only fall, and nothing stops them, unlike Unity, where a non-trigger
                    // collider blocks a Rigidbody. With deltaTime 0.02, each frame adds -0.1962 to
                    // velocity.y.
                    body.velocity += new Vector3(0f, -9.81f, 0f) * Time.deltaTime;
                    body.transform.position += body.velocity * Time.deltaTime;
                }
            }
            List<Collider> live = s_colliders.FindAll(IsLive);
            Vector3[] min = new Vector3[live.Count];
            Vector3[] max = new Vector3[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                live[i].GetBounds(out min[i], out max[i]);
            }
            Dictionary<(int, int), (Collider, Collider)> contacts = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    // Any overlapping pair with a trigger gets messages even when neither object
                    // has a Rigidbody, which Unity requires for trigger messages. Pairs of two
                    // non-triggers get no OnCollision messages here either.
                    if ((live[i].isTrigger || live[j].isTrigger)
                        && min[i].x < max[j].x && min[j].x < max[i].x
                        && min[i].y < max[j].y && min[j].y < max[i].y
                        && min[i].z < max[j].z && min[j].z < max[i].z)
                    {
                        contacts[(live[i].m_id, live[j].m_id)] = (live[i], live[j]);
                    }
                }
            }
            foreach (KeyValuePair<(int, int), (Collider, Collider)> pair in contacts)
            {
                Touch(pair.Value, s_contacts.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (KeyValuePair<(int, int), (Collider, Collider)> pair in s_contacts)
            {
                if (!contacts.ContainsKey(pair.Key))
                {
                    Touch(pair.Value, "OnTriggerExit");
                }
            }
            s_contacts = contacts;
        }

        private static void Touch((Collider a, Collider b) pair, string message)
        {
            foreach ((Collider receiver, Collider other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                foreach (Component c in receiver.gameObject.m_components.ToArray())
                {
                    // A pair whose collider went away is dropped without a message.
                    if (c is MonoBehaviour && !c.m_destroyed && IsLive(receiver) && IsLive(other))
                    {
                        Send(c, message, other);
                    }
                }
            }
        }

        // A non-trigger collider within maxDistance along the ray; one holding the origin is not hit.
        internal static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            foreach (Collider c in s_colliders)
            {
                // Triggers are never hit here, while by default in Unity rays do hit triggers.
                if (!IsLive(c) || c.isTrigger)
                {
                    continue;
                }
                c.GetBounds(out Vector3 min, out Vector3 max);
                float[] o = { origin.x, origin.y, origin.z };
                float[] d = { direction.x, direction.y, direction.z };
                float[] lo = { min.x, min.y, min.z };
                float[] hi = { max.x, max.y, max.z };
                bool inside = true;
                float near = 0f;
                float far = maxDistance;
                for (int axis = 0; axis < 3; axis++)
                {
                    inside &= o[axis] > lo[axis] && o[axis] < hi[axis];
                    if (Math.Abs(d[axis]) < 1e-8f)
                    {
                        if (o[axis] < lo[axis] || o[axis] > hi[axis])
                        {
                            far = -1f;
                        }
                        continue;
                    }
                    float t1 = (lo[axis] - o[axis]) / d[axis];
                    float t2 = (hi[axis] - o[axis]) / d[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!inside && near <= far)
                {
                    return true;
                }
            }
            return false;
        }

        internal static Camera MainCamera()
        {
            foreach (Behaviour b in s_behaviours)
            {
                if (b is Camera camera && camera.enabled && InScene(camera) && camera.tag == "MainCamera")
                {
                    return camera;
                }
            }
            return null;
        }

        // The screen stand-in: every active object under its parent, with its visible state.
        private static void Dump()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.transform.parent == null && !go.m_isPrefab && go.activeSelf)
                {
                    Dump(go, "");
                }
            }
        }

        private static void Dump(GameObject go, string indent)
        {
            StringBuilder line = new StringBuilder(indent + go.name + " " + go.transform.position);
            Vector3 scale = go.transform.localScale;
            if (scale.x != 1f || scale.y != 1f || scale.z != 1f)
            {
                line.Append(" scale " + scale);
            }
            foreach (Component c in go.m_components)
            {
                string state = c is MonoBehaviour m ? (m.enabled ? null : m.GetType().Name + " disabled") : c.Describe();
                if (state != null)
                {
                    line.Append(" | " + state);
                }
            }
            Out.WriteLine(line);
            foreach (Transform child in go.transform.m_children)
            {
                if (child.gameObject.activeSelf)
                {
                    Dump(child.gameObject, indent + "  ");
                }
            }
        }

        // The Inspector stand-in: the serialized fields of the scripts on the first active object.
        private static void Inspect(string name)
        {
            GameObject found = s_objects.Find(go => !go.m_isPrefab && go.activeInHierarchy && go.name == name);
            if (found == null)
            {
                Out.WriteLine("no active object " + name);
                return;
            }
            foreach (Component c in found.m_components)
            {
                if (c is MonoBehaviour)
                {
                    foreach (FieldInfo field in SerializedFields(c.GetType()))
                    {
                        Out.WriteLine(c.GetType().Name + "." + field.Name + " = " + Format(field.GetValue(c)));
                    }
                }
            }
        }

        internal static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case Object o:
                    return o == null ? "null" : o.name;
                case string s:
                    return "\"" + s + "\"";
                case float f:
                    return f.ToString("0.###", CultureInfo.InvariantCulture);
                case IList list:
                    List<string> items = new List<string>();
                    foreach (object item in list)
                    {
                        items.Add(Format(item));
                    }
                    return "[" + string.Join(", ", items) + "]";
            }
            Type type = value.GetType();
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(Engine).Assembly && type.Assembly != typeof(object).Assembly)
            {
                return "{" + string.Join(", ", SerializedFields(type).ConvertAll(f => f.Name + "=" + Format(f.GetValue(value)))) + "}";
            }
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }
}
