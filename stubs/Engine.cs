// Stand-in for the Unity engine (UnityEngine): objects, components, messages, coroutines, scenes and the frame loop that
// Unity would run, so the battle scripts run outside Unity. Engine is the host's own part: it runs frames and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int nextID;
        private readonly int instanceID = ++nextID;
        internal bool destroyed;

        public string name { get; set; }

        public int GetInstanceID() => instanceID;

        // As in Unity, a destroyed object compares equal to null and converts to false.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Destroys the object at the end of the frame in which t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.destroys.Add((obj, Time.time + t));

        /// <summary>Clones the hierarchy with its serialized (public) fields, references inside it pointing at the copies.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject clone = Clone(original, null, copies);
            foreach (KeyValuePair<object, object> pair in copies.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, copies);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.Wake();
            return clone;
        }

        private static GameObject Clone(GameObject original, Transform parent, Dictionary<object, object> copies)
        {
            GameObject clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            clone.activeSelf = original.activeSelf;
            clone.transform.SetParent(parent);
            copies[original] = clone;
            copies[original.transform] = clone.transform;
            foreach (Component component in original.components.Skip(1))
                copies[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (Transform child in original.transform)
                Clone(child.gameObject, clone.transform, copies);
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> copies)
        {
            // Unity also copies private fields marked SerializeField; this stub copies public
            // instance fields only.
            foreach (FieldInfo field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(target, Copy(field.GetValue(source), copies));
        }

        private static object Copy(object value, Dictionary<object, object> copies)
        {
            if (value is Object o)
                return copies.TryGetValue(o, out object copy) ? copy : o;
            if (value is Array array)
            {
                Array result = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) result.SetValue(Copy(array.GetValue(i), copies), i);
                return result;
            }
            if (value is IList list)
            {
                IList result = (IList)Activator.CreateInstance(list.GetType());
                foreach (object item in list) result.Add(Copy(item, copies));
                return result;
            }
            if (value != null && IsSerializable(value.GetType()))
            {
                object result = RuntimeHelpers.GetUninitializedObject(value.GetType());
                CopyFields(value, result, copies);
                return result;
            }
            return value;
        }

        private static bool IsSerializable(Type type) => type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>As Unity's serializer does, leaves no public list, array or [Serializable] field null.</summary>
        internal static void FillSerializedFields(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null) continue;
                if (type.IsArray) field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(type)) field.SetValue(component, Activator.CreateInstance(type));
                else if (IsSerializable(type)) field.SetValue(component, RuntimeHelpers.GetUninitializedObject(type));
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;

        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !transform.root.gameObject.asset;

        /// <summary>
        /// Unlike Unity, this stub sends no OnEnable or OnDisable and leaves the object's
        /// coroutines running when it is deactivated; it only sends Awake once the object is
        /// active.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
            FillSerializedFields(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Unity's GetComponentInChildren skips inactive children by default, but this stub
        /// searches them as well.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found == null && !(transform.parent is null) ? transform.parent.gameObject.GetComponentInParent<T>() : found;
        }

        /// <summary>
        /// This stub gives null for a tag that is not defined, where Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(o => o.tag == tag);

        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(o => o.name == name);

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>Sends Awake, once, to the behaviours of this hierarchy that are in the scene and active.</summary>
        internal void Wake()
        {
            if (!InScene || !activeInHierarchy) return;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            foreach (Transform child in transform.Cast<Transform>().ToList()) child.gameObject.Wake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Here enabled is a plain field. In Unity it is a property whose change sends OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        /// <summary>
        /// Unity's StartCoroutine returns a Coroutine handle; this one returns nothing, so a single
        /// routine cannot be stopped by handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Routine started = new Routine { owner = this, steps = routine };
            Engine.routines.Add(started);
            started.Step();
        }

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);

        /// <summary>Calls the message method of that name, private or not, as Unity does.</summary>
        internal void Send(string message, params object[] args)
        {
            (Type, string) key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public Transform root => parentTransform is null ? this : parentTransform.root;

        /// <summary>
        /// Unlike Unity, position and rotation here ignore localScale, so a scaled parent does not
        /// stretch its children's offsets.
        /// </summary>
        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>Moves the transform under a new parent, keeping its place in the world.</summary>
        public void SetParent(Transform parent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    internal class Routine
    {
        internal MonoBehaviour owner;
        internal IEnumerator steps;
        internal float resumeAt;

        internal void Step()
        {
            if (!steps.MoveNext()) Engine.routines.Remove(this);
            else resumeAt = Time.time + (steps.Current is WaitForSeconds wait ? wait.seconds : 0f);
        }
    }

    public static class Time
    {
        /// <summary>
        /// This stub fixes deltaTime at 0.02 s per frame, where Unity measures each frame's real
        /// duration.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);
        /// <summary>
        /// Unity's float Range can return maxInclusive. NextDouble stays below 1, so this stub
        /// never returns the maximum.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>The host's part: scene builders by build index, and the frame loop.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int activeScene = -1, sceneToLoad = -1;

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>A root object kept out of the scene, as a prefab asset is: it gets no messages and is only cloned.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        internal static IEnumerable<GameObject> Live() => objects.Where(o => o.InScene && o.activeInHierarchy).ToList();

        private static IEnumerable<MonoBehaviour> Behaviours() => Live().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>One frame: Start for new behaviours, physics, Update, coroutines, LateUpdate, destroys, scene load.</summary>
        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
                if (behaviour.enabled) { behaviour.started = true; behaviour.Send("Start"); }
            Physics.Step();
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.started && behaviour.enabled) behaviour.Send("Update");
            foreach (Routine routine in routines.ToList())
                if (routines.Contains(routine) && Time.time >= routine.resumeAt) routine.Step();
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.started && behaviour.enabled) behaviour.Send("LateUpdate");
            Input.pressed = false;

            foreach ((Object target, float time) due in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(due);
                Remove(due.target);
            }
            if (sceneToLoad >= 0) Load();
            Time.time += Time.deltaTime;
        }

        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end;) Frame();
        }

        /// <summary>Presses the left mouse button at a screen point for one frame.</summary>
        public static void Press(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.pressed = true;
            Frame();
        }

        private static void Remove(Object target)
        {
            if (!target) return;
            target.destroyed = true;
            if (target is GameObject gameObject)
            {
                objects.Remove(gameObject);
                gameObject.transform.SetParent(null);
                foreach (Transform child in gameObject.transform.Cast<Transform>().ToList()) Remove(child.gameObject);
                gameObject.components.ForEach(c => c.destroyed = true);
                routines.RemoveAll(r => r.owner.gameObject == gameObject);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                routines.RemoveAll(r => r.owner == component);
            }
        }

        /// <summary>Loading destroys every object and builds the scene of that build index.</summary>
        private static void Load()
        {
            objects.Where(o => o.transform.parent is null).ToList().ForEach(Remove);
            destroys.Clear();
            activeScene = sceneToLoad;
            sceneToLoad = -1;
            scenes[activeScene]();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
    }
}
