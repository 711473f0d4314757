/*
 * Behavior-tree action that sets an aircraft's throttle. It fails without a target. Otherwise it
 * decelerates inside DistanceToDeAccelerate of the target and accelerates outside it, unless
 * ForceThrottle holds it on acceleration. It never succeeds and stays Running.
 */
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("WarShip/AirCraft/Movement")]
public class Throttle : Action
{
	public SharedTransform Target;
	public float DistanceToDeAccelerate;
	public SharedBool ForceThrottle;

        private AirCraftController craft;

        public override void OnAwake()
        {
                craft = gameObject.GetComponent<AirCraftController>();
        }

        public override TaskStatus OnUpdate()
        {
                if (Target.Value == null)
                {
                        return TaskStatus.Failure;
                }

                Vector3 differenceToTarget = Target.Value.position - transform.position;

                // Squared distances avoid a square root: a 20-unit radius compares against 400.
                if (!ForceThrottle.Value && differenceToTarget.sqrMagnitude < DistanceToDeAccelerate * DistanceToDeAccelerate)
                {
                        craft.DeAccelerate();
                }
                else
                {
                        craft.Accelerate();
                }

                return TaskStatus.Running;
        }
}
