/*
 * Behaviour tree action that tells the aircraft controller to head forward and succeeds on the
 * same tick.
 */
using BehaviorDesigner.Runtime.Tasks;

[TaskCategoryAttribute("WarShip/AirCraft/Movement")]
public class ReleaseTurn : Action
{
    private AirCraftController craft;

    public override void OnAwake()
    {
        // The controller is fetched once when the task wakes, so the agent must already have one.
        craft = gameObject.GetComponent<AirCraftController>();
    }

    public override TaskStatus OnUpdate()
    {
        craft.HeadForward();
        return TaskStatus.Success;
    }
}
