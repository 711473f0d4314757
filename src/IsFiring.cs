/*
 * Behavior-tree condition that succeeds while the agent's IFireLoad reports firing and fails
 * otherwise. The component is looked up once, on awake.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Weaponry")]
	public class IsFiring : Conditional
	{
		IFireLoad fl;
		public override void OnAwake()
		{	
			fl = gameObject.GetComponent<IFireLoad>();
		}

		public override TaskStatus OnUpdate()
		{
            return fl.IsFiring ? TaskStatus.Success : TaskStatus.Failure;
        }
}
