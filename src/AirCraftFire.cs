/*
 * Behavior Designer action that fires the IFireLoad on its GameObject at the shared Target on
 * every tick. It succeeds when that component exists and fails otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Weaponry")]
public class AirCraftFire : Action
{
    IFireLoad fl;
    public SharedTransform Target;

    public override void OnAwake()
    {
        this.fl = this.gameObject.GetComponent<IFireLoad>();
    }

    public override TaskStatus OnUpdate()
    {

        if (fl != null)
        {
            fl.Use(this.Target.Value);
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;

    }



}
