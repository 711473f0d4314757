/// <summary>
/// Wraps another condition: Begin hooks this condition's success and fail handlers to the wrapped
/// condition's global events before the base Begin, and Stop unhooks them before the base Stop.
/// </summary>
public class GlobalCondition : ObjectiveCondition
{
    private readonly ObjectiveCondition globalCondition;

    public GlobalCondition(ObjectiveCondition _globalCondition)
    {
        globalCondition = _globalCondition;
    }

    public override void Begin()
    {
        globalCondition.GlobalConditionSuccess += ConditionSuccess;
        globalCondition.GlobalConditionFail += ConditionFail;

        base.Begin();
    }

    public override void Stop()
    {
        globalCondition.GlobalConditionSuccess -= ConditionSuccess;
        globalCondition.GlobalConditionFail -= ConditionFail;

        base.Stop();
    }
}
