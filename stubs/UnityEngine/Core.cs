// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): objects that compare equal to null once destroyed, components found by type or
// interface, hierarchy clones with their references pointed at the clone, messages found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public class Object
    {
        static int count;
        internal readonly int id = ++count;
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives the name alone here. Unity adds the type in brackets, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original)) { throw new ArgumentException("The Object you want to instantiate is null."); }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Any other Object, such as an asset, is refused here; Unity can clone any Object.
            if (source == null) { throw new ArgumentException("Only GameObjects and components can be instantiated."); }
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Engine.Defer()) {
                clone = source.CloneHierarchy(map, null);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList()) {
                    if (pair.Key is Component c) { c.CopyFieldsTo((Component)pair.Value, map); }
                }
            }
            return original is GameObject ? clone as T : (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone;
            using (Engine.Defer()) {
                clone = Instantiate(original);
                Transform t = clone is GameObject g ? g.transform : (clone as Component).transform;
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) { Engine.pendingDestroys.Add(Tuple.Create(obj, Time.time + t)); } }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            // The target's root is moved here even when the target is a child. Unity acts only on
            // root objects and logs a warning for others.
            g.Root.scene = Engine.keepScene;
            Engine.Awaken(g.Root);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Engine.SceneData scene;
        bool active = true;

        /// <summary>
        /// Any string may be assigned here; Unity refuses a tag that is not defined in the tag
        /// manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = Engine.building ?? (Engine.makingPrefabs ? null : Engine.activeScene);
            Engine.objects.Add(this);
            using (Engine.Defer()) {
                AddComponent(typeof(Transform));
                foreach (var t in components) { AddComponent(t); }
            }
        }

        internal GameObject Root { get { Transform t = transform; while (t.parent != null) { t = t.parent; } return t.gameObject; } }
        internal bool Live { get { return !destroyed && Root.scene != null; } }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) { return; }
            bool was = activeInHierarchy;
            if (was && Live) { foreach (var b in Behaviours(this)) { b.Disable(); } }
            active = value;
            if (!was && activeInHierarchy) { Engine.Awaken(this, true); }
        }

        internal static IEnumerable<Behaviour> Behaviours(GameObject g)
        {
            return g.Hierarchy().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToList();
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform c in transform.children.ToList()) { foreach (var g in c.gameObject.Hierarchy()) { yield return g; } }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) && components.Count > 0) { return transform; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (type == typeof(RectTransform) && components.Count > 0) { components[0] = c; } else { components.Add(c); }
            Engine.Awaken(this);
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return Hierarchy().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) { return c; } }
            return default(T);
        }

        /// <summary>
        /// A name containing "/" is matched whole here, not walked as a hierarchy path as Unity
        /// does.
        /// </summary>
        public static GameObject Find(string name) { return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map, Transform parent)
        {
            var g = new GameObject(name) { tag = tag, layer = layer, active = active };
            map[this] = g;
            for (int i = 0; i < components.Count; i++) {
                Component c = i == 0 ? g.transform : g.AddComponent(components[i].GetType());
                if (i == 0 && transform is RectTransform) { c = g.AddComponent(typeof(RectTransform)); }
                map[components[i]] = c;
            }
            if (parent != null) { g.transform.SetParent(parent, false); }
            foreach (Transform child in transform.children) { child.gameObject.CloneHierarchy(map, g.transform); }
            return g;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public bool CompareTag(string t) { return owner.tag == t; }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        // Inspector values travel with a clone: every field of engine components, and the public or
        // [SerializeField] fields of scripts; references into the cloned hierarchy point at the clone.
        internal void CopyFieldsTo(Component clone, Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType) {
                bool engine = t.Assembly == typeof(Component).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.Name.Contains("<") && !engine) { continue; }
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) { continue; }
                    // Values are assigned as they are. A plain serializable object, or the
                    // non-Object items of a list, is shared with the clone, whereas Unity's
                    // serializer gives the clone its own copy. Fields of types Unity does not
                    // serialize, such as a Dictionary, are copied here too.
                    f.SetValue(clone, Remap(f.GetValue(this), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) { return mapped; }
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) { copy.SetValue(Remap(copy.GetValue(i), map), i); }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) { copy.Add(Remap(item, map)); }
                return copy;
            }
            return value;
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, enabledNow;
        bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) { return; }
                isEnabled = value;
                if (!awoken || !owner.activeInHierarchy || !owner.Live) { return; }
                if (value) { Enable(); } else { Disable(); }
            }
        }

        internal void Enable() { if (!enabledNow && isEnabled) { enabledNow = true; Engine.Send(this, "OnEnable"); } }
        internal void Disable() { if (enabledNow) { enabledNow = false; Engine.Send(this, "OnDisable"); } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
        }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
    }
}
