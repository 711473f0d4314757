// Stand-in for the Behavior Designer asset (BehaviorDesigner.Runtime.Tasks): the task base classes
// a behaviour tree runs (Action, Conditional), their status and the designer attributes.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Failure, Success, Running }

    /// <summary>A step of a behaviour tree, bound to the GameObject of the tree that runs it.</summary>
    public abstract class Task
    {
        internal Behavior owner;

        public GameObject gameObject { get { return owner != null ? owner.gameObject : null; } }
        public Transform transform { get { return owner != null ? owner.transform : null; } }

        /// <summary>Once, when the tree binds the task.</summary>
        public virtual void OnAwake() { }
        /// <summary>Once, before the task's first update.</summary>
        public virtual void OnStart() { }
        /// <summary>Each frame the tree reaches the task.</summary>
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }

        internal Task Copy() { return (Task)MemberwiseClone(); }
    }

    /// <summary>A task that does something.</summary>
    public abstract class Action : Task
    {
    }

    /// <summary>A task that checks something.</summary>
    public abstract class Conditional : Task
    {
    }

    /// <summary>The task's folder in the designer's task list.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskCategoryAttribute : Attribute
    {
        public readonly string category;
        public TaskCategoryAttribute(string category) { this.category = category; }
    }

    /// <summary>The path of the task's icon in the designer.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskIconAttribute : Attribute
    {
        public readonly string iconPath;
        public TaskIconAttribute(string iconPath) { this.iconPath = iconPath; }
    }
}
