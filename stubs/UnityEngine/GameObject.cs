// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), tags,
// layers, scenes, Find and name-based SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        bool changingActive;
        int sceneHandle;
        string objectTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManager.CurrentSceneHandle;
            All.Add(this);
            bool rect = components.Contains(typeof(RectTransform));
            var tr = rect ? new RectTransform() : new Transform();
            tr.gameObject = this;
            this.components.Add(tr);
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        // Made by Instantiate: a copy without messages yet.
        GameObject(bool _) { }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept in this stub; Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored here, unlike Unity, which throws when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get { return objectTag; } set { objectTag = value; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }
        public bool isStatic { get; set; }
        public Scene scene { get { return SceneManager.SceneByHandle(transform.root.gameObject.sceneHandle); } }

        internal void MoveToScene(int handle) { sceneHandle = handle; }
        internal int SceneHandle { get { return transform.root.gameObject.sceneHandle; } }
        internal void SetSceneHandleFromRoot(int handle) { sceneHandle = handle; }

        public bool CompareTag(string tag) { return objectTag == tag; }

        internal Component[] ComponentsSnapshot() { return components.ToArray(); }

        // ---- activation ----
        // Unity refuses a SetActive on an object from within its own activation or deactivation.
        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            if (changingActive)
            {
                Debug.LogError("GameObject is already being activated or deactivated.");
                return;
            }
            var subtree = Subtree().ToList();
            var before = subtree.Select(g => g.activeInHierarchy).ToList();
            active = value;
            changingActive = true;
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].activeInHierarchy;
                if (now == before[i]) continue;
                if (now) subtree[i].OnBecameActive();
                else subtree[i].OnBecameInactive();
            }
            changingActive = false;
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.Subtree()) yield return g;
        }

        internal void OnBecameActive()
        {
            foreach (var c in ComponentsSnapshot()) c.Activate();
        }

        internal void OnBecameInactive()
        {
            foreach (var c in ComponentsSnapshot()) c.Deactivate();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform existing) return existing;
                var rect = new RectTransform();
                rect.AdoptFrom(transform);
                rect.gameObject = this;
                components[0] = rect;
                return rect;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in req.Types)
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null && typeof(Component).IsAssignableFrom(needed)) AddComponent(needed);
            var c = (Component)CreateInstance(type);
            InitSerializedDefaults(c);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        internal Component AddClonedComponent(Type type)
        {
            var c = (Component)CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (!components.Contains(c)) return;
            c.Deactivate();
            c.DestroyMessage();
            components.Remove(c);
            c.destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Subtree())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                var c = g.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }
        public Component GetComponentInChildren(Type type)
        {
            foreach (var g in Subtree()) { if (!g.activeInHierarchy) continue; var c = g.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        /// <summary>
        /// Inactive parents are searched here too, whereas Unity's overload without includeInactive
        /// returns components only from active game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }
        /// <summary>
        /// Inactive objects in the parent chain are included here, unlike Unity's overload without
        /// includeInactive, which leaves them out.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in ComponentsSnapshot())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= mb.CallMessage(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        /// <summary>
        /// The options argument is ignored, so nothing is logged when no component receives the
        /// message, while Unity logs an error under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (var g in Subtree().ToList())
                if (g.activeInHierarchy) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// Options are ignored here as well, so a missing receiver is never reported, while Unity
        /// logs an error under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            foreach (var go in All.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return All.FirstOrDefault(g => g.activeInHierarchy && g.objectTag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return All.Where(g => g.activeInHierarchy && g.objectTag == tag).ToArray(); }

        /// <summary>
        /// Only an empty object named after the type is made here; Unity also adds a mesh filter, a
        /// mesh renderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        // ---- cloning and destruction ----
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(false);
            clone.name = source.name;
            clone.active = source.active;
            clone.layer = source.layer;
            clone.objectTag = source.objectTag;
            clone.sceneHandle = SceneManager.CurrentSceneHandle;
            All.Add(clone);
            map[source] = clone;
            var tr = source.transform is RectTransform ? new RectTransform() : new Transform();
            tr.gameObject = clone;
            tr.CopyFrom(source.transform);
            clone.components.Add(tr);
            map[source.transform] = tr;
            foreach (var c in source.components.Skip(1))
                if (!c.destroyed) map[c] = clone.AddClonedComponent(c.GetType());
            foreach (var child in source.transform.children.ToArray())
            {
                var cc = CloneHierarchy(child.gameObject, map);
                cc.transform.AttachTo(tr);
            }
            return clone;
        }

        internal void ActivateAfterClone()
        {
            foreach (var g in Subtree().ToList())
                if (g.activeInHierarchy) g.OnBecameActive();
        }

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            var subtree = Subtree().ToList();
            foreach (var g in subtree) if (g.activeInHierarchy) g.OnBecameInactive();
            foreach (var g in subtree)
            {
                foreach (var c in g.ComponentsSnapshot()) { c.DestroyMessage(); c.destroyed = true; }
                g.destroyed = true;
                All.Remove(g);
            }
            transform.DetachFromParent();
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
