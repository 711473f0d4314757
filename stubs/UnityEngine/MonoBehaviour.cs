// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: Unity messages found by
// reflection whatever their access, coroutines and Invoke by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string tag) { return go.CompareTag(tag); }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

        // Engine hooks for built-in components (colliders, rigidbodies...).
        internal virtual void Activate() { awoken = true; }
        internal virtual void Deactivate() { }
        internal virtual void DestroyMessage() { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool isEnabled = true;
        internal bool enableCalled;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go == null || !go.activeInHierarchy || !awoken || destroyed) return;
                if (value) DoEnable(); else DoDisable();
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }

        internal override void Activate()
        {
            if (!awoken) { awoken = true; OnAwake(); }
            if (isEnabled && !destroyed && go.activeInHierarchy) DoEnable();
        }
        internal override void Deactivate() { if (enableCalled) DoDisable(); }

        internal void DoEnable() { if (enableCalled) return; enableCalled = true; OnEnabled(); }
        internal void DoDisable() { if (!enableCalled) return; enableCalled = false; OnDisabled(); }

        internal virtual void OnAwake() { }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        /// <summary>
        /// This stub only stores the value and nothing reads it, while in Unity clearing it skips
        /// the GUI layout pass before OnGUI.
        /// </summary>
        public bool useGUILayout { get; set; }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount = 0)
        {
            var key = (type, name + "/" + argCount);
            if (messageCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
            messageCache[key] = found;
            return found;
        }

        // Calls a Unity message; a returned IEnumerator runs as a coroutine. Exceptions are logged, as Unity does.
        internal bool CallMessage(string name, object arg = null)
        {
            MethodInfo m = arg != null ? FindMethod(GetType(), name, 1) : null;
            object[] args = null;
            if (m != null) args = new[] { arg };
            else
            {
                m = FindMethod(GetType(), name, 0);
                if (m == null && arg == null)
                {
                    m = FindMethod(GetType(), name, 1);
                    if (m != null) args = new object[] { null };
                }
            }
            if (m == null) return false;
            try
            {
                object result = m.Invoke(this, args);
                if (result is IEnumerator routine && !destroyed) StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        internal override void OnAwake() { CallMessage("Awake"); }
        internal override void OnEnabled() { CallMessage("OnEnable"); }
        internal override void OnDisabled() { CallMessage("OnDisable"); }
        internal override void Deactivate()
        {
            base.Deactivate();
            EngineLoop.StopCoroutines(this, null);
        }
        internal override void DestroyMessage()
        {
            if (awoken) CallMessage("OnDestroy");
            EngineLoop.StopCoroutines(this, null);
            EngineLoop.CancelInvokes(this, null);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutineNamed(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = value != null ? FindMethod(GetType(), methodName, 1) : FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value != null ? new[] { value } : null);
            return StartCoroutineNamed(routine, methodName);
        }
        Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, methodName); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, null); }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

        public static void print(object message) { Debug.Log(message); }
    }
}
