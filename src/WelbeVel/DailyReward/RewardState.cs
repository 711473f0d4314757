/*
 * Display state of one daily reward slot, chosen per day in DailyRewardsUI.SetButtons.
 */
namespace WelbeVel.DailyReward
{
    public enum RewardState
    {
        None,
        Locked,
        UnLocked,
        Collected
    }
}
