// Stand-in for the Unity engine (UnityEngine), which can't be had here: objects, components and
// their messages, as the game's scripts use them. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.localPosition, original.transform.rotation, null);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Instantiate(original, original.transform.localPosition, original.transform.rotation, null);
            copy.transform.SetParent(parent, false);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        // Copies the object with its children and components, field values included; references
        // that point inside the copied object point at the copy.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = original.CopyTree(copies);
            copy.name = original.name + "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object inside))
                        {
                            field.SetValue(component, inside);
                        }
                    }
                }
            }
            copy.transform.SetParent(parent, false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.AwakeTree();
            return copy;
        }

        // The object goes at the end of the frame, its children with it.
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.doomed.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.Root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        // Components of live objects that are active in the hierarchy, in the order they were made.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.components.OfType<T>().Where(c => (c as Component).gameObject.Live && (c as Component).gameObject.activeInHierarchy).ToArray();
        }
    }

    public class GameObject : Object
    {
        public int layer;
        internal bool prefab;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // Prefabs are templates: not live, never found, sent no messages.
        internal bool Live
        {
            get { return !destroyed && !transform.Root.gameObject.prefab; }
        }

        /// <summary>
        /// Unlike Unity, no OnEnable or OnDisable is sent either way; switching on only runs Awake
        /// on scripts in the tree that have not had it yet.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
            {
                AwakeTree();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (!Engine.building)
            {
                (component as MonoBehaviour)?.TryAwake();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// The name is compared whole, so a '/' in it is not read as a hierarchy path as it is in
        /// Unity.
        /// </summary>
        public static GameObject Find(string name)
        {
            return FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
        }

        // Calls the method of that name, at any visibility, on each script of a live, active object.
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no script has is skipped silently, whereas Unity's default
            // SendMessage option logs an error for a message with no receiver.
            if (Live && activeInHierarchy)
            {
                foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                {
                    script.Call(methodName, value);
                }
            }
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
        }

        internal GameObject CopyTree(Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                Component twin = component.Copy();
                copy.Attach(twin);
                copies[component] = twin;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CopyTree(copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal void AwakeTree()
        {
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                script.TryAwake();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.AwakeTree();
            }
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            transform.SetParent(null, false);
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }

        /// <summary>
        /// World position is the parent's position plus the local offset, without the parent
        /// rotation and scale that Unity would apply; rotation is stored as given and never
        /// combined with the parent's.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        internal Transform Root
        {
            get { return parent == null ? this : parent.Root; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Only direct children are searched and a path such as a/b is not followed, unlike Unity's
        /// Transform.Find.
        /// </summary>
        public Transform Find(string name)
        {
            return children.FirstOrDefault(child => child.gameObject.name == name);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: setting it sends no OnEnable or OnDisable as Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine
        {
            public IEnumerator body;
            public float wakeAt;
            public int frame;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        List<Routine> routines = new List<Routine>();
        bool awoken;
        internal bool started;

        internal bool Running
        {
            get { return awoken && enabled && !destroyed && gameObject.activeInHierarchy; }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // Runs to the first yield; resumes next frame on null or 0, or after a WaitForSeconds.
        public void StartCoroutine(IEnumerator routine)
        {
            // A yielded IEnumerator or any value other than WaitForSeconds only waits one frame,
            // where Unity would run a yielded enumerator to its end first; nothing is returned to
            // stop the routine with, unlike Unity's Coroutine handle.
            Routine added = new Routine { body = routine };
            routines.Add(added);
            Advance(added);
        }

        internal void RunCoroutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.frame < Engine.frame && Time.time >= routine.wakeAt - 0.0001f)
                {
                    Advance(routine);
                }
            }
        }

        void Advance(Routine routine)
        {
            routine.frame = Engine.frame;
            bool more = false;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            routine.wakeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal void TryAwake()
        {
            if (!awoken && gameObject.Live && gameObject.activeInHierarchy)
            {
                awoken = true;
                Call("Awake", null);
            }
        }

        // Finds the method by name at any visibility, base classes included; as Unity does, an
        // exception in a script is logged and the frame goes on.
        internal void Call(string name, object value)
        {
            Type type = GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
                }
                methods[(type, name)] = method;
            }
            try
            {
                method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.routines = new List<Routine>();
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored: AddComponent adds nothing because of it, whereas Unity adds the
        /// required component alongside.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}
