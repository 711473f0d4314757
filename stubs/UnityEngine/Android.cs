// Stand-in for UnityEngine's Android Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java
// here; every Call/CallStatic is recorded in AndroidJavaObject.Calls and answers default values. A static
// field read as an AndroidJavaObject (UnityPlayer.currentActivity) gives an object named "<class>.<field>".
// Off Android (Application.platform set to another player) there is no bridge: creating one throws.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Stand-in: one recorded Java call.</summary>
    public sealed class AndroidJavaCall
    {
        public string ClassName { get; }
        public string Method { get; }
        public object[] Arguments { get; }

        internal AndroidJavaCall(string className, string method, object[] args)
        {
            ClassName = className;
            Method = method;
            Arguments = args ?? new object[0];
        }

        public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Arguments) + ")"; }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Stand-in: every Call and CallStatic made, in order.</summary>
        public static readonly List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();

        static AndroidJavaObject() { EngineLoop.OnReset(Calls.Clear); }

        internal readonly string javaName;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (Application.platform != RuntimePlatform.Android)
                throw new UnityException("AndroidJavaObject is only available on Android: " + className);
            javaName = className;
        }

        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(javaName + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(javaName + "." + methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(javaName + "." + fieldName); }

        void Record(string methodName, object[] args) { Calls.Add(new AndroidJavaCall(javaName, methodName, args)); }

        static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
