/*
 * Concrete, empty subclasses of Behavior and ExternalBehavior. BehaviorTree also appears in the
 * Add Component menu.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime
{
    [AddComponentMenu("Behavior Designer/Behavior Tree")]
    public class BehaviorTree : Behavior
    {
    }

    [System.Serializable]
    public class ExternalBehaviorTree : ExternalBehavior
    {
    }
}
