// Stand-in for the Behavior Designer asset (BehaviorDesigner.Runtime): a behaviour tree component
// that runs its tasks (its own or those of an ExternalBehavior asset) as a plain sequence each
// frame, holds named shared variables bound to the tasks' fields of the same name, and sends
// events; the BehaviorManager lists the enabled trees.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    /// <summary>A behaviour tree asset: the tasks a Behavior runs when it is given this asset.</summary>
    public class ExternalBehavior : ScriptableObject
    {
        public List<Task> tasks = new List<Task>();
    }

    /// <summary>
    /// A behaviour tree on a GameObject. When it wakes (and again when ExternalBehavior is set) it
    /// copies the tasks, binds each task's shared-variable fields to the tree variables of the same
    /// name (a field with no such variable adds its own to the tree) and calls OnAwake; while
    /// enabled it calls OnStart once, then each frame runs the tasks in order, stopping at the first
    /// that does not return Success.
    /// </summary>
    public class Behavior : MonoBehaviour
    {
        /// <summary>The tree's own tasks, used when no ExternalBehavior is set.</summary>
        public List<Task> tasks = new List<Task>();

        [SerializeField] ExternalBehavior externalBehavior;
        [SerializeField] List<SharedVariable> variables = new List<SharedVariable>();

        List<Task> running;
        bool tasksStarted;
        bool awake;
        readonly Dictionary<string, System.Action> events = new Dictionary<string, System.Action>();

        public ExternalBehavior ExternalBehavior
        {
            get { return externalBehavior; }
            set
            {
                externalBehavior = value;
                if (awake) BuildTree();
            }
        }

        void Awake()
        {
            awake = true;
            BuildTree();
        }

        void OnEnable() { BehaviorManager.instance.Add(this); }
        void OnDisable() { BehaviorManager.instance.Remove(this); }

        void Update()
        {
            if (running == null) return;
            var current = running;
            if (!tasksStarted)
            {
                tasksStarted = true;
                foreach (var task in current) task.OnStart();
            }
            foreach (var task in current)
            {
                if (current != running) return;
                if (task.OnUpdate() != TaskStatus.Success) return;
            }
        }

        void BuildTree()
        {
            var source = externalBehavior != null ? externalBehavior.tasks : tasks;
            running = source.Where(t => t != null).Select(t => t.Copy()).ToList();
            tasksStarted = false;
            foreach (var task in running)
            {
                task.owner = this;
                BindTask(task, true);
            }
            foreach (var task in running) task.OnAwake();
        }

        static IEnumerable<FieldInfo> SharedFields(Task task)
        {
            for (Type t = task.GetType(); t != null && t != typeof(Task); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(SharedVariable).IsAssignableFrom(f.FieldType) && !f.IsInitOnly) yield return f;
        }

        // Points each shared-variable field at the tree variable of its name; on the first binding a
        // field without one gets its own copy (or a new variable) and adds it to the tree.
        void BindTask(Task task, bool first)
        {
            foreach (var f in SharedFields(task))
            {
                SharedVariable treeVar = Find(f.Name);
                if (treeVar != null && f.FieldType.IsInstanceOfType(treeVar))
                {
                    f.SetValue(task, treeVar);
                }
                else if (first)
                {
                    var own = (SharedVariable)f.GetValue(task);
                    own = own != null ? own.Copy() : (f.FieldType.IsAbstract ? null : (SharedVariable)Activator.CreateInstance(f.FieldType));
                    f.SetValue(task, own);
                    if (own != null && treeVar == null) { own.Name = f.Name; variables.Add(own); }
                }
            }
        }

        SharedVariable Find(string name)
        {
            foreach (var v in variables) if (v != null && v.Name == name) return v;
            return null;
        }

        /// <summary>The tree variable named name, or null.</summary>
        public SharedVariable GetVariable(string name) { return Find(name); }

        /// <summary>
        /// Sets the tree variable named name: an existing one of the same type takes the value;
        /// otherwise the given variable replaces it and the tasks are bound to it.
        /// </summary>
        public void SetVariable(string name, SharedVariable item)
        {
            SharedVariable existing = Find(name);
            if (item == null) { variables.Remove(existing); return; }
            if (existing != null && !ReferenceEquals(existing, item) && existing.GetType() == item.GetType())
            {
                existing.SetValue(item.GetValue());
                return;
            }
            if (existing != null) variables.Remove(existing);
            item.Name = name;
            variables.Add(item);
            if (running != null) foreach (var task in running) BindTask(task, false);
        }

        /// <summary>Sets the value of the tree variable named name, creating a variable of the value's Shared type if there is none.</summary>
        public void SetVariableValue(string name, object value)
        {
            SharedVariable existing = Find(name);
            if (existing != null)
            {
                existing.SetValue(value);
                return;
            }
            SharedVariable created = SharedVariable.ForValue(value);
            if (created == null)
            {
                Debug.LogWarning("Behavior " + name + ": no variable named \"" + name + "\" and no shared type for the value " + (value ?? "null") + ".");
                return;
            }
            SetVariable(name, created);
        }

        /// <summary>Calls the handlers registered for eventName.</summary>
        public void SendEvent(string eventName)
        {
            if (events.TryGetValue(eventName, out var handler) && handler != null) handler();
        }

        /// <summary>Calls handler whenever eventName is sent to this tree.</summary>
        public void RegisterEvent(string eventName, System.Action handler)
        {
            events.TryGetValue(eventName, out var existing);
            events[eventName] = existing + handler;
        }

        public void UnregisterEvent(string eventName, System.Action handler)
        {
            if (events.TryGetValue(eventName, out var existing)) events[eventName] = existing - handler;
        }
    }

    /// <summary>Lists the behaviour trees that are enabled.</summary>
    public class BehaviorManager
    {
        /// <summary>An enabled tree as the manager lists it.</summary>
        public class BehaviorTree
        {
            public Behavior behavior;
        }

        static BehaviorManager current;
        readonly List<BehaviorTree> trees = new List<BehaviorTree>();

        public static BehaviorManager instance
        {
            get
            {
                if (current == null)
                {
                    current = new BehaviorManager();
                    EngineLoop.OnReset(() => current = null);
                }
                return current;
            }
        }

        /// <summary>The enabled trees at the time of the call.</summary>
        public List<BehaviorTree> BehaviorTrees { get { return trees.ToList(); } }

        internal void Add(Behavior behavior)
        {
            if (!trees.Any(t => ReferenceEquals(t.behavior, behavior))) trees.Add(new BehaviorTree { behavior = behavior });
        }

        internal void Remove(Behavior behavior)
        {
            trees.RemoveAll(t => ReferenceEquals(t.behavior, behavior));
        }
    }
}
