// Stand-in for the Unity engine (not the engine itself): objects, components, the hierarchy and
// the cloning of prefabs, as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public enum Space { World, Self }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";
        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, (position, rotation));

        // Destroyed at the end of the frame.
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        /// <summary>
        /// This stub walks up to the root and marks that root, so a child target keeps its whole
        /// tree, whereas Unity acts only on root objects or their components and only warns for any
        /// other.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            Transform t = go.transform;
            while (t.parent) t = t.parent;
            t.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>().ToArray();

        public static Object FindObjectOfType(Type type) => Engine.Live<Component>().Find(type.IsInstanceOfType);

        static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? place) where T : Object
        {
            // Only a GameObject or a Component can be cloned here: any other Object, such as a
            // Material, gives null here and the next line throws, whereas Unity clones such assets
            // too.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            if (parent) copy.transform.Attach(parent);
            if (place.HasValue)
            {
                copy.transform.position = place.Value.Item1;
                copy.transform.rotation = place.Value.Item2;
            }
            Engine.Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes, false);
            copy.tag = source.tag;
            copy.SetActiveQuiet(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        // Copies what Unity serializes: public and [SerializeField] fields of serializable types,
        // with references into the cloned hierarchy pointed at their copies.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !Serializable(f.FieldType)) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                || t.IsValueType && t.Assembly == typeof(Object).Assembly;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // An instance of a [Serializable] class, alone or inside an array or list, is handed
            // back as is, so the clone shares it with the original, whereas Unity's cloning gives
            // the copy its own instance.
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, keep;
        bool _active = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] types) : this(name, types, true) { }

        internal GameObject(string name, Type[] types, bool addTypes)
        {
            this.name = name;
            Attach(Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            Engine.Register(this);
            if (addTypes)
                foreach (Type t in types)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void SetActiveQuiet(bool value) { _active = value; }

        public void SetActive(bool value)
        {
            if (value == _active) return;
            bool was = activeInHierarchy;
            _active = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t) found.Add(t);
            foreach (Transform child in go.transform) Collect(child.gameObject, found);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                bool present = components.Exists(c => need.type.IsInstanceOfType(c));
                if (!present && !need.type.IsAbstract) AddComponent(need.type);
            }
            Component added = Attach((Component)Activator.CreateInstance(type, true));
            if (activeInHierarchy) Engine.Activate(added);
            return added;
        }

        /// <summary>
        /// A name with '/' in it is compared whole against each object's name here, whereas Unity
        /// reads it as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform => _gameObject.transform;
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        // Called by the engine each time the object becomes active (and once for a new component).
        internal virtual void Activate() { }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            bool was = gameObject.activeInHierarchy;
            Attach(parent);
            // Only position and rotation are restored: localScale is left as it was, so the world
            // scale changes under a scaled parent, whereas Unity also adjusts the scale to keep
            // it.
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
            if (!was && gameObject.activeInHierarchy) Engine.Activate(gameObject);
        }

        internal void Attach(Transform parent)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }

        internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        internal Vector3 TransformPoint(Vector3 local) => position + rotation * Vector3.Scale(lossyScale, local);

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 s = _parent.lossyScale;
                Vector3 v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// This stub matches only the name of a direct child, whereas Unity also takes a path with
        /// '/' to reach deeper children.
        /// </summary>
        public Transform Find(string name) => children.Find(c => c.name == name);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(x, y, z);
            else rotation = Quaternion.Euler(x, y, z) * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect = new Rect(0, 0, 100, 100);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        /// <summary>
        /// The setter only stores the flag: it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public virtual bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        internal override void Activate()
        {
            if (awoken) return;
            awoken = true;
            Engine.Send(this, "Awake");
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }
}
