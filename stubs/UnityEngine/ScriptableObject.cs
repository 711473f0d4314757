// Stand-in for UnityEngine.ScriptableObject: a data asset made with CreateInstance.
using System;

namespace UnityEngine
{
    [Serializable]
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Object.CreateInstance(type);
            InitSerializedDefaults(so);
            MonoBehaviour.FindMethod(type, "Awake")?.Invoke(so, null);
            MonoBehaviour.FindMethod(type, "OnEnable")?.Invoke(so, null);
            return so;
        }
    }
}
