// Stand-in for UnityEngine.Object: names, Unity's null semantics (a destroyed object equals null),
// Instantiate as a deep copy of a GameObject with its components, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName ?? ""; } set { objectName = value; } }

        public int GetInstanceID() { return instanceId; }

        /// <summary>
        /// Unity writes the full type name, as in "Cube (UnityEngine.GameObject)", while this stub
        /// writes only the short name, as in "Cube (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return CompareObjects(this, other as Object); }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        static bool CompareObjects(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an && bn) return true;
            if (an || bn) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) { return CompareObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareObjects(a, b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- creation ----
        public static Object Instantiate(Object original) { return CloneObject(original, null, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)CloneObject(original, parent, null, null); }
        /// <summary>
        /// worldPositionStays is ignored and the clone always keeps its local transform under the
        /// parent, while Unity keeps the world position and rotation when it is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneObject(original, parent, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, null, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneObject(original, parent, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneObject(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneObject(original, parent, position, rotation); }

        static Object CloneObject(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)CreateInstance(original.GetType());
                var map = new Dictionary<Object, Object> { { original, copy } };
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var mapping = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CloneHierarchy(sourceGo, mapping);
            clone.name = sourceGo.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            foreach (var pair in mapping)
                if (pair.Key is Component src && !(src is Transform))
                    CopyFields(src, pair.Value, mapping);
            clone.ActivateAfterClone();
            return original is GameObject ? (Object)clone : mapping[original];
        }

        internal static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in AllFields(src.GetType()))
            {
                if (!IsSerializedField(f)) continue;
                if (f.DeclaringType.Assembly == typeof(Object).Assembly && f.DeclaringType.Namespace == "UnityEngine" && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
            }
        }

        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (t.IsArray)
            {
                var arr = (Array)value;
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)value;
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, t.GetGenericArguments()[0], map));
                return copy;
            }
            if (t.IsValueType)
            {
                if (t.Namespace == "UnityEngine" || !t.IsDefined(typeof(SerializableAttribute), false)) return value;
                object boxed = value;
                foreach (var f in AllFields(t)) if (!f.IsStatic) f.SetValue(boxed, CopyValue(f.GetValue(value), f.FieldType, map));
                return boxed;
            }
            if (t.IsDefined(typeof(SerializableAttribute), true) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = CreateInstance(t);
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other reference, such as a Dictionary, is shared with the original, while
            // Unity's serializer does not carry such a field over to the clone.
            return value;
        }

        // What Unity's serializer does for a new component or asset: serialized fields of serializable
        // class types, strings, arrays and lists are never null.
        internal static void InitSerializedDefaults(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in AllFields(obj.GetType()))
            {
                if (!IsSerializedField(f) || f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                         && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object value = CreateInstance(t);
                    InitSerializedDefaults(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        // ---- destruction ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineLoop.DestroyLater(obj, t);
            else EngineLoop.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset unless it
        /// is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Transform tr) tr.gameObject.DestroyHierarchy();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object moves its whole root hierarchy here, while Unity only warns and keeps
            // nothing, since DontDestroyOnLoad works only on root GameObjects and their
            // components.
            if (go != null) go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        // ---- finding ----
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T), false).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = FindAll(type, false).ToArray();
            var typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in GameObject.All.ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                // When type is Object itself, GameObjects are skipped and only components are
                // yielded, while Unity's search returns the GameObjects too.
                if (type.IsAssignableFrom(typeof(GameObject)) && type != typeof(Object)) { yield return go; continue; }
                foreach (var c in go.ComponentsSnapshot())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        public static void print(object message) { Debug.Log(message); }
    }
}
