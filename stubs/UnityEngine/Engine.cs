// Engine internals of the stand-in (not a Unity name): the live world, messages by reflection, frame phases, coroutines, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> _pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<string, Type> _componentTypes = new Dictionary<string, Type>();
        static Material _defaultMaterial;
        static GameObject _mouseOver, _mousePressed;
        internal static int mainThread = Thread.CurrentThread.ManagedThreadId;

        internal static Material defaultMaterial
        {
            get
            {
                if (_defaultMaterial == null)
                {
                    _defaultMaterial = new Material(Shader.Find("Diffuse"));
                    _defaultMaterial.name = "Default-Diffuse";
                }
                return _defaultMaterial;
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go._destroyed = true;
                foreach (Component c in go._components)
                {
                    c._destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            _coroutines.Clear();
            _pendingDestroys.Clear();
            _defaultMaterial = null;
            _mouseOver = _mousePressed = null;
            mainThread = Thread.CurrentThread.ManagedThreadId;
        }

        // Messages

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo[] Methods(Type type, string name)
        {
            (Type, string) key = (type, name);
            lock (_methods)
            {
                MethodInfo[] found;
                if (!_methods.TryGetValue(key, out found))
                {
                    List<MethodInfo> list = new List<MethodInfo>();
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(AnyInstance))
                        {
                            if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                                && !list.Any(other => other.GetBaseDefinition() == m.GetBaseDefinition()))
                            {
                                list.Add(m);
                            }
                        }
                    }
                    found = list.ToArray();
                    _methods[key] = found;
                }
                return found;
            }
        }

        internal static MethodInfo PickMethod(Type type, string name, object value)
        {
            MethodInfo[] methods = Methods(type, name);
            if (value != null)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 1 && p[0].ParameterType.IsInstanceOfType(value))
                    {
                        return m;
                    }
                }
            }
            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            if (value == null)
            {
                foreach (MethodInfo m in methods)
                {
                    if (!m.GetParameters()[0].ParameterType.IsValueType)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        internal static bool Call(Component target, string name, object value = null)
        {
            MethodInfo method = PickMethod(target.GetType(), name, value);
            if (method == null)
            {
                return false;
            }
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
                IEnumerator routine = result as IEnumerator;
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Update and the other per-frame messages included, whereas Unity allows this only
                // for some messages such as Start.
                if (routine != null && target is MonoBehaviour)
                {
                    StartCoroutine((MonoBehaviour)target, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour && !c._destroyed)
                {
                    received |= Call(c, name, value);
                }
            }
            return received;
        }

        // Components and activation

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + type.Name);
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Component c = CreateComponent(go, type);
            c.OnAttach();
            if (c is Behaviour)
            {
                Refresh((Behaviour)c);
            }
            return c;
        }

        static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            if (c is Behaviour)
            {
                behaviours.Add((Behaviour)c);
            }
            return c;
        }

        internal static Type FindComponentType(string name)
        {
            Type found;
            if (_componentTypes.TryGetValue(name, out found))
            {
                return found;
            }
            Assembly engine = typeof(Component).Assembly;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != engine && !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
                        && (found == null || a == engine))
                    {
                        found = t;
                    }
                }
            }
            if (found != null)
            {
                _componentTypes[name] = found;
            }
            return found;
        }

        internal static void Refresh(Behaviour b)
        {
            if (b._destroyed)
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Call(b, "Awake");
                active = !b._destroyed && b.gameObject.activeInHierarchy;
            }
            bool wanted = active && b._enabled;
            if (wanted && !b._enabledState)
            {
                b._enabledState = true;
                Call(b, "OnEnable");
            }
            else if (!wanted && b._enabledState)
            {
                b._enabledState = false;
                Call(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)b, null, null);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is Behaviour)
                {
                    Refresh((Behaviour)c);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        // Instantiate

        internal static GameObject Instantiate(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject root = CloneTree(original, null, map);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            root._activeSelf = original._activeSelf;
            RefreshTree(root);
            return root;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, parent != null && original._activeSelf);
            copy.layer = original.layer;
            copy.tag = original.tag;
            map[original] = copy;
            map[original.transform] = copy.transform;
            Transform t = copy.transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            t.localPosition = original.transform.localPosition;
            t.localRotation = original.transform.localRotation;
            t.localScale = original.transform.localScale;
            foreach (Component c in original._components)
            {
                if (!(c is Transform) && !c._destroyed)
                {
                    map[c] = CreateComponent(copy, c.GetType());
                }
            }
            foreach (Transform child in original.transform._children)
            {
                CloneTree(child.gameObject, t, map);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                {
                    // Every instance field down to MonoBehaviour is copied, including private
                    // fields without SerializeField and auto-property backing fields; Unity's
                    // Instantiate copies only serialized fields and leaves the rest at the values
                    // the new instance's initializers give.
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
            if (from is Behaviour)
            {
                ((Behaviour)to)._enabled = ((Behaviour)from)._enabled;
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length && copy.Rank == 1; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Values that are not a UnityEngine.Object, an array or a List are returned as they
            // are, so the clone shares such class instances with the original, whereas Unity
            // serializes [Serializable] classes into separate copies.
            return value;
        }

        // Destroy

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj != null)
            {
                _pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time._time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject)
            {
                GameObject go = (GameObject)obj;
                DestroyTree(go);
                Transform parent = go.transform._parent;
                if (parent != null)
                {
                    parent._children.Remove(go.transform);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                DestroyComponent(c);
                c.gameObject._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go._destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                if (b._enabledState)
                {
                    b._enabledState = false;
                    Call(b, "OnDisable");
                }
                if (b._awoken)
                {
                    Call(b, "OnDestroy");
                }
                behaviours.Remove(b);
                if (b is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)b, null, null);
                }
            }
            c._destroyed = true;
        }

        static void DestroyPending()
        {
            List<KeyValuePair<Object, double>> due = _pendingDestroys.Where(p => p.Value <= Time._time + 1e-6).ToList();
            _pendingDestroys.RemoveAll(p => p.Value <= Time._time + 1e-6);
            foreach (KeyValuePair<Object, double> pending in due)
            {
                DestroyNow(pending.Key);
            }
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName) && (routine == null || co.routine == routine))
                {
                    co.done = true;
                    _coroutines.Remove(co);
                }
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    co.stack.Push((IEnumerator)current);
                    continue;
                }
                co.waitFor = current;
                co.waitFrame = Time.frameCount;
                WaitForSeconds wait = current as WaitForSeconds;
                co.waitUntil = wait == null ? 0 : Time._time + wait.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            _coroutines.Remove(co);
            foreach (Coroutine waiting in _coroutines.ToArray())
            {
                if (waiting.waitFor == co && !waiting.done)
                {
                    Step(waiting);
                }
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done || co.owner._destroyed)
                {
                    continue;
                }
                object wait = co.waitFor;
                bool ready;
                if (wait is WaitForEndOfFrame)
                {
                    ready = endOfFrame;
                }
                else if (endOfFrame || Time.frameCount <= co.waitFrame)
                {
                    ready = false;
                }
                else if (wait is WaitForSeconds)
                {
                    ready = Time._time + 1e-6 >= co.waitUntil;
                }
                else if (wait is WWW)
                {
                    ready = ((WWW)wait).isDone;
                }
                else if (wait is Coroutine)
                {
                    ready = ((Coroutine)wait).done;
                }
                else
                {
                    ready = true;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        // Frame

        static bool Running(Behaviour b)
        {
            return !b._destroyed && b._enabledState;
        }

        static void Start(Behaviour b)
        {
            b._started = true;
            Call(b, "Start");
        }

        internal static void Frame()
        {
            mainThread = Thread.CurrentThread.ManagedThreadId;
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (Running(b) && !b._started)
                {
                    Start(b);
                }
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (Running(b) && b._started)
                {
                    // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or
                    // more times per frame to keep a fixed timestep.
                    Call(b, "FixedUpdate");
                }
            }
            MouseMessages();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (Running(b) && !b._started)
                {
                    Start(b);
                }
                if (Running(b))
                {
                    Call(b, "Update");
                }
            }
            ResumeCoroutines(false);
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (Running(b) && b._started)
                {
                    Call(b, "LateUpdate");
                }
            }
            Host._gui.Clear();
            // OnGUI gets a single Repaint event per frame here, whereas Unity also calls it for
            // layout and for each input event.
            Event.current = new Event { type = EventType.Repaint };
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (Running(b) && b is MonoBehaviour)
                {
                    Call(b, "OnGUI");
                }
            }
            ResumeCoroutines(true);
            DestroyPending();
            Time.Advance();
            Input.EndFrame();
        }

        static void MouseMessages()
        {
            Camera cam = Camera.main;
            GameObject hit = null;
            RaycastHit info;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out info, Mathf.Infinity, cam.cullingMask & Physics.DefaultRaycastLayers))
            {
                hit = info.collider.gameObject;
            }
            if (_mouseOver != hit)
            {
                Send(_mouseOver, "OnMouseExit", null);
                _mouseOver = hit;
                Send(hit, "OnMouseEnter", null);
            }
            Send(hit, "OnMouseOver", null);
            if (Input.GetMouseButtonDown(0))
            {
                _mousePressed = hit;
                Send(hit, "OnMouseDown", null);
            }
            else if (Input.GetMouseButton(0))
            {
                Send(_mousePressed, "OnMouseDrag", null);
            }
            if (Input.GetMouseButtonUp(0) && _mousePressed != null)
            {
                Send(_mousePressed, "OnMouseUp", null);
                if (_mousePressed == hit)
                {
                    Send(hit, "OnMouseUpAsButton", null);
                }
                _mousePressed = null;
            }
        }

        // Geometry shared by renderers and colliders

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 min = local.min, max = local.max;
            Bounds world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                world.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            }
            return world;
        }
    }
}
