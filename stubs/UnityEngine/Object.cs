// Stand-in for the Unity 4 engine (UnityEngine), which cannot be had here: the object model.
// Plain replacement written from the project's calls: objects, game objects, components and
// the message dispatch by name that the engine does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Models engine objects as plain C# objects, where == and the bool conversion treat a
    /// destroyed object as null. A GameObject owns its component list and its Transform. Lookups,
    /// activation, message sending and destruction walk that list or the transform tree and hand
    /// their events to Engine.
    /// </summary>
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName = string.Empty;
        internal bool isDestroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && isDestroyed); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float delay)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, delay);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        /// <summary>
        /// This does nothing in this stub, unlike Unity, which keeps the object alive when a new
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        internal virtual void DestroyNow() { isDestroyed = true; }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.AllObjects(type, false).FirstOrDefault();
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.AllObjects(type, false).ToList();
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            // Anything other than a game object or component comes back as the same object here,
            // unlike Unity, which clones any Object.
            if (go == null) return original;
            GameObject copy = Engine.Clone(go, go.transform.parent);
            if (original is Component) return copy.GetComponent(original.GetType());
            return copy;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
            return copy;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeFlag = true;
        public int layer;
        public string tag = "Untagged";
        internal bool isPrefab;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            Engine.roots.Add(transform);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeFlag || isPrefab) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool before = activeInHierarchy;
            activeFlag = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.ActivationChanged(this, after);
        }
        public void SetActiveRecursively(bool value)
        {
            foreach (Transform t in transform.Descendants()) t.gameObject.active = value;
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Engine.SerializedDefaults(c);
            if (c is Transform) transform = (Transform)c;
            components.Add(c);
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent r = (RequireComponent)a;
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            }
            Engine.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className)
        {
            Type t = Engine.FindType(className);
            return t == null ? null : AddComponent(t);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { Type t = Engine.FindType(type); return t == null ? null : GetComponent(t); }
        public Component[] GetComponents(Type type) { return Engine.Typed<Component>(components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)), type); }
        public T[] GetComponents<T>() { return components.Where(c => !c.isDestroyed && c is T).Cast<T>().ToArray(); }

        public Component GetComponentInChildren(Type type)
        {
            foreach (Transform t in transform.Descendants())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return Engine.Typed<Component>(transform.Descendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components)
                .Where(c => !c.isDestroyed && type.IsInstanceOfType(c)), type);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>Calls the method of that name on every script of the object; an inactive
        /// object gets no message.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.isDestroyed) received |= Engine.Invoke(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored and every object gets DontRequireReceiver, so
            // nothing is logged when no one receives the message, unlike Unity with
            // RequireReceiver.
            for (Transform t = transform; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            // As in SendMessageUpwards, options is ignored here, so RequireReceiver never logs a
            // missing receiver, unlike Unity.
            foreach (Transform t in transform.Descendants().ToList())
                if (t.gameObject.activeInHierarchy)
                    t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// A tag that is not defined is simply compared here, unlike Unity, which reports an error
        /// for it.
        /// </summary>
        public bool CompareTag(string value) { return tag == value; }

        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public static GameObject Find(string path) { return Engine.Find(path); }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return Engine.AllGameObjects(false).FirstOrDefault(g => g.tag == tag); }

        internal override void DestroyNow()
        {
            if (isDestroyed) return;
            foreach (Transform child in transform.Children().ToList()) child.gameObject.DestroyNow();
            if (activeInHierarchy) Engine.ActivationChanged(this, false);
            foreach (Component c in components.ToList()) Engine.ComponentDestroyed(c);
            if (transform.parent != null) transform.parent.children.Remove(transform);
            Engine.roots.Remove(transform);
            isDestroyed = true;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }
        public bool CompareTag(string value) { return owner.CompareTag(value); }

        public Collider collider { get { return owner.collider; } }
        public Camera camera { get { return owner.camera; } }
        public AudioSource audio { get { return owner.audio; } }
        public Renderer renderer { get { return owner.renderer; } }

        internal override void DestroyNow()
        {
            if (isDestroyed) return;
            // Destroying a Transform destroys its whole game object here, unlike Unity, which
            // refuses to destroy a Transform and logs an error.
            if (this is Transform) { owner.DestroyNow(); return; }
            Engine.ComponentDestroyed(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The min and max arguments are dropped, unlike Unity's RangeAttribute, which keeps them in
    /// public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    /// <summary>
    /// The tooltip text is dropped, unlike Unity's TooltipAttribute, which keeps it in a public
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
