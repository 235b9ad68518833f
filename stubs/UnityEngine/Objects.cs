// Stand-in for the Unity engine (not Unity's code): objects, components, transforms and messages,
// written from what the game's scripts call, so that they run outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public class HideInInspector : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        public virtual string name { get; set; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (Dead(a) && Dead(b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).keep = true;

        public static T[] FindObjectsOfType<T>() => GameObject.Active<T>().ToArray();

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Clone(original);
            copy.transform.parent = parent;
            Engine.WakeAll(copy);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Clone(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.WakeAll(copy);
            return copy;
        }

        // Copies the object, its children and the serialized fields of their components; references into
        // the copied hierarchy point at the copies, lists are copied, private fields of scripts are not.
        static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Copy(original, null, map);
            copy.name = original.name + "(Clone)";
            // A private field of a game script is left at its default in the copy, even if it is
            // marked [SerializeField], which Unity would copy.
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (f.IsPublic || t.Assembly == typeof(Object).Assembly))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            return copy;
        }

        static GameObject Copy(GameObject g, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(g.name) { layer = g.layer, active = g.active };
            map[g] = copy;
            map[g.transform] = copy.transform;
            copy.transform.parent = parent;
            foreach (var c in g.components.Skip(1))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in g.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value != null && map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        // Counts the changes to what exists and what is active, so that a cache can tell it is stale.
        internal static int version;
        static readonly Dictionary<Type, (int, IList)> found = new Dictionary<Type, (int, IList)>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            all.Add(this);
            version++;
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            version++;
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            T c = Attach((T)Activator.CreateInstance(typeof(T), true));
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null) continue;
                if (t == typeof(string)) f.SetValue(c, string.Empty);
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            }
            if (activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // The components of type T on active objects, found again once anything has changed.
        internal static List<T> Active<T>()
        {
            if (!found.TryGetValue(typeof(T), out var f) || f.Item1 != version)
                found[typeof(T)] = f = (version, all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList());
            return (List<T>)f.Item2;
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            version++;
            // Deactivating here stops the object's coroutines but calls no OnDisable, whereas
            // Unity calls OnDisable on each enabled script.
            if (activeInHierarchy) Engine.WakeAll(this);
            else Engine.StopInactive();
        }

        /// <summary>
        /// This matches the whole name, so a path such as "a/b" finds nothing here, whereas Unity's
        /// Find walks a path through children.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string method) => Send(method, new object[0], SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Send(method, new[] { value }, options);

        void Send(string method, object[] args, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                MethodInfo m = Engine.Method(c.GetType(), method, args.Length);
                if (m == null) continue;
                received = true;
                Engine.Call(c, m, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver on " + name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void SendMessage(string method) => gameObject.SendMessage(method);
        public void SendMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObject.SendMessage(method, value, options);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, so switching it runs no OnEnable or OnDisable, whereas Unity
        /// calls those when a script is enabled or disabled.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Transform _parent;
        /// <summary>
        /// This is a plain field, not tied to the parent, so moving a parent leaves its children's
        /// positions as they were, whereas Unity moves them with it.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// This is kept apart from rotation, so setting one leaves the other unchanged, whereas in
        /// Unity each follows from the other and from the parent's.
        /// </summary>
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                GameObject.version++;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public void Rotate(float x, float y, float z) => rotation = rotation * Quaternion.Euler(x, y, z);
    }
}
