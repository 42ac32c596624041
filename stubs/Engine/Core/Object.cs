// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        internal bool _destroyed;
        internal int _id = ++_nextId;
        internal static int NextId() { return ++_nextId; }
        string _name;

        public virtual string name { get { return _name ?? ""; } set { _name = value; } }
        public int GetInstanceID() { return _id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && _destroyed); }
        public override int GetHashCode() { return _id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a)) return IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) PlayerLoop.Delay(t, () => PlayerLoop.MarkDestroy(obj));
            else PlayerLoop.MarkDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        /// <summary>
        /// The rotation argument is ignored here, so the clone keeps the rotation copied from the
        /// original, whereas Unity applies the given rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position); }
        /// <summary>
        /// Rotation is ignored here too, unlike Unity; only the position is applied after
        /// parenting.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        /// <summary>
        /// Rotation is ignored here as well, unlike Unity.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position); }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var go = original as GameObject ?? comp?.gameObject;
            if (go == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy._destroyed = false;
                copy._id = NextId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var clone = SceneRule.CloneGameObject(go, parent, worldStays);
            clone.name = go.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            clone.ActivateTree(true);
            if (comp == null) return clone;
            return clone.GetComponent(comp.GetType());
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject))
                return PlayerLoop.Objects.Where(g => g.activeInHierarchy && !g._isAsset).ToArray();
            return PlayerLoop.Objects.Where(g => g.activeInHierarchy && !g._isAsset)
                .SelectMany(g => g._components).Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _keepOnLoad, _isAsset, _placeholder;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform as its transform, where Unity gives a new
            // GameObject a plain Transform.
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (register) PlayerLoop.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || _isAsset || !_activeSelf) return false;
                var p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public bool CompareTag(string t) { return tag == t; }
        public UnityEngine.SceneManagement.Scene scene { get { return _isAsset ? default(UnityEngine.SceneManagement.Scene) : UnityEngine.SceneManagement.SceneManager.GetActiveScene(); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) ActivateTree(now);
        }

        // Runs Awake/OnEnable or OnDisable over this object and the children that follow its state.
        internal void ActivateTree(bool active)
        {
            if (active && !activeInHierarchy) return;
            foreach (var c in _components.ToArray())
            {
                var mb = c as Behaviour;
                if (mb == null || mb._destroyed) continue;
                if (active) mb.Activate(); else mb.Deactivate();
            }
            foreach (var child in _transform._children.ToArray())
                if (child.gameObject._activeSelf) child.gameObject.ActivateTree(active);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return _transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            c.name = name;
            _components.Add(c);
            SceneRule.Fill(c);
            if (c is Behaviour b && activeInHierarchy) b.Activate();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            // On an object flagged as a placeholder, asking for a missing concrete component type
            // adds one and returns it; Unity's GetComponent returns null when the component is
            // absent.
            if (_placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                return AddComponent(type);
            return null;
        }
        public Component GetComponent(string type)
        {
            return _components.FirstOrDefault(c => !c._destroyed && c.GetType().Name == type);
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return _components.Where(c => !c._destroyed).OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren<Component>(false).FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(this, includeInactive, result); }
        public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy && !go._isAsset) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go._transform._children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // No active check is made on the way up, so components on inactive objects are found;
            // Unity's GetComponentInParent skips inactive objects by default.
            for (var t = _transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponents<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            // Receivers are called whether or not the object is active; Unity does not send
            // messages to inactive objects.
            foreach (var c in _components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                var m = Reflect.FindMethod(c.GetType(), methodName, value == null ? 0 : 1);
                if (m == null) continue;
                found = true;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // Each level sends with DontRequireReceiver, and the options argument is only passed
            // down, so no missing-receiver error is ever logged; Unity logs one under
            // RequireReceiver when nothing in the hierarchy receives the message.
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (var child in _transform._children.ToArray()) child.gameObject.BroadcastMessage(methodName, value, options);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var first = name.TrimStart('/').Split('/')[0];
                foreach (var root in PlayerLoop.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == first))
                {
                    var rest = name.TrimStart('/').Substring(first.Length).TrimStart('/');
                    var t = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return PlayerLoop.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g._isAsset);
        }
        public static GameObject FindWithTag(string tag) { return PlayerLoop.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy && !g._isAsset); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject?.transform; } }
        public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return _gameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { _gameObject.GetComponentsInChildren(includeInactive, result); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null) { _gameObject.BroadcastMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool _awoken, _enabledCalled, _started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject == null || !_gameObject.activeInHierarchy) return;
                if (value) Activate(); else Deactivate();
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }

        internal void Activate()
        {
            if (_destroyed) return;
            if (!_awoken)
            {
                _awoken = true;
                PlayerLoop.Call(this, "Awake");
                if (_destroyed || !_gameObject.activeInHierarchy) return;
            }
            if (_enabled && !_enabledCalled)
            {
                _enabledCalled = true;
                PlayerLoop.Call(this, "OnEnable");
            }
        }
        internal void Deactivate()
        {
            if (_enabledCalled)
            {
                _enabledCalled = false;
                PlayerLoop.Call(this, "OnDisable");
            }
            if (!_gameObject.activeInHierarchy && this is MonoBehaviour mb) mb.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<PlayerLoop.Routine> _routines = new List<PlayerLoop.Routine>();

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!isActiveAndEnabled && !(_gameObject != null && _gameObject.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.Start(this, routine);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            // A missing method leaves m null, and the Invoke below throws a
            // NullReferenceException, where Unity logs an error that the coroutine couldn't be
            // started.
            var m = Reflect.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var c = StartCoroutine(r);
            if (c != null) c._methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine._stopped = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var r in _routines.ToArray()) if (r.Root == routine) r.Handle._stopped = true; }
        public void StopCoroutine(string methodName) { foreach (var r in _routines.ToArray()) if (r.Handle._methodName == methodName) r.Handle._stopped = true; }
        public void StopAllCoroutines() { foreach (var r in _routines.ToArray()) r.Handle._stopped = true; _routines.Clear(); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SceneRule.Fill(so);
            PlayerLoop.Call(so, "Awake");
            PlayerLoop.Call(so, "OnEnable");
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text
        {
            get
            {
                var s = System.Text.Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }

    static class Reflect
    {
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            for (; t != null; t = t.BaseType)
            {
                var ms = t.GetMethods(All | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
                var m = ms.FirstOrDefault(x => x.GetParameters().Length == args) ?? ms.FirstOrDefault(x => x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
            return null;
        }
    }
}
