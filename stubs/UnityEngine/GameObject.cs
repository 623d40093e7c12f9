// Stand-in for UnityEngine.GameObject, PrimitiveType and SendMessageOptions (Unity 4): components, activation, messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        readonly Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool active)
        {
            _name = name;
            _activeSelf = active;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be assigned here, whereas Unity throws when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return !_destroyed && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        public void SetActiveRecursively(bool state)
        {
            SetActiveSelfInTree(this, state);
            Engine.RefreshTree(this);
        }

        static void SetActiveSelfInTree(GameObject go, bool state)
        {
            go._activeSelf = state;
            foreach (Transform child in go._transform._children)
            {
                SetActiveSelfInTree(child.gameObject, state);
            }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public Component AddComponent(string className)
        {
            Type type = Engine.FindComponentType(className);
            if (type == null)
            {
                Debug.LogError("Can't add component because class '" + className + "' doesn't exist!");
                return null;
            }
            return AddComponent(type);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
            {
                for (Type t = c.GetType(); t != null && !c._destroyed; t = t.BaseType)
                {
                    if (t.Name == type)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            return (Component[])Collect(type, false, false);
        }

        public T[] GetComponents<T>() where T : Component
        {
            return (T[])Collect(typeof(T), false, false);
        }

        public Component GetComponentInChildren(Type type)
        {
            Array found = Collect(type, true, false);
            return found.Length > 0 ? (Component)found.GetValue(0) : null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return (T)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return (Component[])Collect(type, true, includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return (T[])Collect(typeof(T), true, includeInactive);
        }

        Array Collect(Type type, bool children, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(this, type, children, includeInactive, found);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return result;
        }

        static void Collect(GameObject go, Type type, bool children, bool includeInactive, List<Component> found)
        {
            if (children && !includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            if (children)
            {
                foreach (Transform child in go._transform._children)
                {
                    Collect(child.gameObject, type, true, includeInactive, found);
                }
            }
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Deliver("SendMessage", methodName, options, Engine.Send(this, methodName, value));
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Deliver("BroadcastMessage", methodName, options, Broadcast(this, methodName, value));
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = _transform; t != null; t = t._parent)
            {
                received |= Engine.Send(t.gameObject, methodName, value);
            }
            Deliver("SendMessageUpwards", methodName, options, received);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        static bool Broadcast(GameObject go, string methodName, object value)
        {
            bool received = Engine.Send(go, methodName, value);
            foreach (Transform child in go._transform._children.ToArray())
            {
                received |= Broadcast(child.gameObject, methodName, value);
            }
            return received;
        }

        static void Deliver(string kind, string methodName, SendMessageOptions options, bool received)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(kind + " " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.name != parts[0] || (rootOnly && go._transform._parent != null))
                {
                    continue;
                }
                Transform found = rest.Length == 0 ? go._transform : go._transform.Find(rest);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // The mesh carries only a name and bounds, with no vertices or triangles, unlike
            // Unity's built-in primitive meshes.
            Mesh mesh = new Mesh();
            mesh.name = type.ToString();
            switch (type)
            {
                case PrimitiveType.Plane: mesh.bounds = new Bounds(Vector3.zero, new Vector3(10f, 0f, 10f)); break;
                case PrimitiveType.Quad: mesh.bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: mesh.bounds = new Bounds(Vector3.zero, new Vector3(1f, 2f, 1f)); break;
                default: mesh.bounds = new Bounds(Vector3.zero, Vector3.one); break;
            }
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>(); break;
            }
            go.AddComponent<MeshRenderer>().sharedMaterial = Engine.defaultMaterial;
            return go;
        }
    }
}
