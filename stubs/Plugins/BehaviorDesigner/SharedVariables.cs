// Stand-in for the Behavior Designer asset (BehaviorDesigner.Runtime): shared variables, named
// values that a behaviour tree, its tasks and the global variables hold and pass around.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public abstract class SharedVariable
    {
        // The name it is kept under in a tree or in the global variables.
        [SerializeField] string variableName;

        internal string Name { get { return variableName; } set { variableName = value; } }

        public abstract object GetValue();
        public abstract void SetValue(object value);

        internal abstract Type ValueType { get; }

        internal SharedVariable Copy() { return (SharedVariable)MemberwiseClone(); }

        /// <summary>A GameObject given where a variable is expected becomes a SharedGameObject.</summary>
        public static implicit operator SharedVariable(GameObject value) { return new SharedGameObject { Value = value }; }

        /// <summary>A new variable of the Shared type that holds the value's type, set to it; null when there is none.</summary>
        internal static SharedVariable ForValue(object value)
        {
            switch (value)
            {
                case GameObject go: return new SharedGameObject { Value = go };
                case Transform t: return new SharedTransform { Value = t };
                case bool b: return new SharedBool { Value = b };
                case float f: return new SharedFloat { Value = f };
                case string s: return new SharedString { Value = s };
                case List<GameObject> gos: return new SharedGameObjectList { Value = gos };
                case List<Transform> ts: return new SharedTransformList { Value = ts };
                default: return null;
            }
        }
    }

    /// <summary>A shared variable holding a value of type T.</summary>
    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] T mValue;

        public T Value { get { return mValue; } set { mValue = value; } }

        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = value == null ? default(T) : (T)value; }
        internal override Type ValueType { get { return typeof(T); } }

        public override string ToString() { return mValue == null ? "null" : mValue.ToString(); }
    }

    [Serializable]
    public class SharedTransform : SharedVariable<Transform>
    {
        public static implicit operator SharedTransform(Transform value) { return new SharedTransform { Value = value }; }
    }

    [Serializable]
    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { Value = value }; }
    }

    [Serializable]
    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value) { return new SharedBool { Value = value }; }
    }

    [Serializable]
    public class SharedFloat : SharedVariable<float>
    {
    }

    [Serializable]
    public class SharedString : SharedVariable<string>
    {
    }

    /// <summary>Holds a list of GameObjects; a new one starts with an empty list.</summary>
    [Serializable]
    public class SharedGameObjectList : SharedVariable<List<GameObject>>
    {
        public SharedGameObjectList() { Value = new List<GameObject>(); }

        public static implicit operator SharedGameObjectList(List<GameObject> value) { return new SharedGameObjectList { Value = value }; }
    }

    /// <summary>Holds a list of Transforms; a new one starts with an empty list.</summary>
    [Serializable]
    public class SharedTransformList : SharedVariable<List<Transform>>
    {
        public SharedTransformList() { Value = new List<Transform>(); }

        public static implicit operator SharedTransformList(List<Transform> value) { return new SharedTransformList { Value = value }; }
    }

    /// <summary>Variables every tree can reach, by name.</summary>
    public class GlobalVariables
    {
        static GlobalVariables instance;

        readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();

        public static GlobalVariables Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GlobalVariables();
                    EngineLoop.OnReset(() => instance = null);
                }
                return instance;
            }
        }

        /// <summary>The variable named name, or null when there is none.</summary>
        public SharedVariable GetVariable(string name)
        {
            variables.TryGetValue(name, out var variable);
            return variable;
        }

        /// <summary>
        /// Sets the variable named name: an existing one of the same type takes the value (so those
        /// holding it see the change); otherwise the given variable is kept under that name.
        /// </summary>
        public void SetVariable(string name, SharedVariable value)
        {
            VariableTable.Set(variables, name, value);
        }
    }

    internal static class VariableTable
    {
        // Returns true when the given variable object was stored (rather than its value copied).
        internal static bool Set(Dictionary<string, SharedVariable> table, string name, SharedVariable value)
        {
            if (value == null) { table.Remove(name); return true; }
            if (table.TryGetValue(name, out var existing) && !ReferenceEquals(existing, value) && existing.GetType() == value.GetType())
            {
                existing.SetValue(value.GetValue());
                return false;
            }
            value.Name = name;
            table[name] = value;
            return true;
        }
    }
}
