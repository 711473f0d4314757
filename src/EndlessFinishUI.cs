/*
 * Fills the end-of-wave screen in endless mode. On enable it picks which stats to show from
 * EndlessManager: whole-run totals after a failure, or the just-finished wave after a clear. It
 * then freezes time and lets SetEndScreenResult lay out the reward bars and, for a clear, pay the
 * wave reward into the account. Account changes keep the currency labels current while the screen
 * is open. The reward video can pay the clear reward a second time, and the repair button raises a
 * repair special once per opening.
 */
using UnityEngine;
using WelbeVel.UI;
using UnityEngine.UI;

public class EndlessFinishUI : MissionFinishUI
{
    /// <summary>
    /// Set in OnEnable before SetEndScreenResult reads it; which object it holds depends on
    /// FailType.
    /// </summary>
    private EndlessManager.WaveStats stats;

    public UIButton RepairVideo;
    public GameObject RepairPulse;

    public MissionFinishUI.StatsBar SpecialWeaponShopCurrency;

    private void OnEnable()
    {
        Account account = WelbeVel.Singleton<Account>.Instance;
        // Paired with the removal in OnDisable so reopening the screen never stacks handlers; the
        // repair click listener is paired the same way.
        account.OnChanged += OnAccountChanged;

        if(RewardVideo != null)
        {
            RewardVideo.Interactable = true;
        }

        if(RepairVideo != null)
        {
            RepairVideo.Interactable = true;
            RepairVideo.onClick.AddListener(OnRepairClick);
            RepairPulse.SetActive(true);
        }

        if(CurrentEpisodeText != null)
        {
            CurrentEpisodeText.text = EndlessManager.Instance.CurrentWave.ToString();
        }

        // Only Fail fetches the repair cost, which the fail layout later subtracts. FailRepair
        // uses the run totals without it, and Complete moves the player back to the spawn point
        // for the next wave.
        switch(FailType)
        {
            case eFailType.Fail:
                stats = EndlessManager.Instance.TotalWaveStats;
                _repairCost = GameStats.Instance.DamageCost;
            break;

            case eFailType.FailRepair:
                stats = EndlessManager.Instance.TotalWaveStats;
                break;

            case eFailType.Complete:
                stats = EndlessManager.Instance.CurrentWaveStats;
                SpecialWeaponShopCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
                SpecialWeaponShopCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();

                EndlessManager.Instance.ResetPlayer();
            break;
        }

        _unitsDestroyed = stats.KillRewards;
        // Picked-up money is tracked as a float and rounded to whole coins here; for example, 40.5
        // becomes 40 under Unity's round-half-to-even.
        _itemDropsMoney = Mathf.RoundToInt(stats.ItemDropsSoft);
        _itemDropsGold = Mathf.RoundToInt(stats.ItemDropsHard);

        CurrentCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
        CurrentCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();

        SetEndScreenResult();
        
        // Gameplay stays paused until EndlessManager.LoadNextWave sets the time scale back to 1.
        Time.timeScale = 0;
        WelbeVel.Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
    }

    private void OnDisable()
    {
        Account account = WelbeVel.Singleton<Account>.Instance;
        account.OnChanged -= OnAccountChanged;

        if(RepairVideo != null)
        {
            RepairVideo.onClick.RemoveListener(OnRepairClick);
        }
    }

    /// <summary>
    /// The shop currency labels are touched only for Complete, matching OnEnable, which fills them
    /// only in that case.
    /// </summary>
    protected void OnAccountChanged()
    {
        if (FailType == eFailType.Complete)
        {
            SpecialWeaponShopCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
            SpecialWeaponShopCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();
        }
       CurrentCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
       CurrentCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();

    }

    protected override void SetEndScreenResult()
    {
        PlayerShipData shipData = null;
        switch (FailType)
        {
            // In the fail layout this method pays nothing into the account; it only fills the
            // bars.
            case eFailType.Fail:
                //Show current currency
                CurrentCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
                CurrentCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();

                //Set Stats
                int totalSoft = stats.WaveRewardsSoft + stats.KillRewards;
                int totalHard = stats.WaveRewardsHard;

                //Golden Ship Bonus
                if (shipData == null)
                {
                    shipData = WelbeVel.Singleton<Database>.Instance.GetTankData(WelbeVel.Singleton<Account>.Instance.CurrentShipIndex);
                }

                // The bonus is only the extra the multiplier adds, truncated toward zero: 300 at
                // 1.25 gives 375 - 300 = 75, and a multiplier of 1 gives 0.
                softBonus = (int)((totalSoft * shipData.RewardMultiplier) - totalSoft);
                hardBonus = (int)((totalHard * shipData.RewardMultiplier) - totalHard);

                //Payout
                SetBarStats(MissionRewardBar, 0f, totalSoft, totalHard, false, true);
                // The second argument rises by one Speed step per bar, from 0 for the reward bar
                // up to five steps for the total.
                SetBarStats(GoldenShipBonus, Speed, softBonus, hardBonus, false, true);

                SetBarStats(UnitsDestroyedBar, Speed * 2, _unitsDestroyed, 0, false, true);
                SetBarStats(ItemDropsBar, Speed * 3, _itemDropsMoney, _itemDropsGold, false, true);

                SetBarStats(RepairBar, Speed * 4, _repairCost, 0, true, true);

                // totalSoft already holds the kill rewards that the units bar shows. Example: 300
                // base + 75 bonus + 40 drops - 50 repair gives 365.
                int finalSoft = totalSoft + softBonus + _itemDropsMoney - _repairCost;
                int finalHard = totalHard + hardBonus + _itemDropsGold;
                SetBarStats(TotalBar, Speed * 5, finalSoft, finalHard, false, true);
            break;

            // Uses the same reward sum as the fail layout, but over this wave's stats only; for
            // example, wave 3 gives 125 + 75 = 200 soft plus that wave's kill rewards.
            case eFailType.Complete:
                //Payout
                int softReward = stats.WaveRewardsSoft + stats.KillRewards;
                int hardReward = stats.WaveRewardsHard;

                //Golden Ship Bonus
                if (shipData == null)
                {
                    shipData = WelbeVel.Singleton<Database>.Instance.GetTankData(WelbeVel.Singleton<Account>.Instance.CurrentShipIndex);
                }

                softBonus = (int)((softReward * shipData.RewardMultiplier) - softReward);
                hardBonus = (int)((hardReward * shipData.RewardMultiplier) - hardReward);

                //Payout
                SetBarStats(MissionRewardBar, 0f, softReward, hardReward, false, true);
                SetBarStats(GoldenShipBonus, Speed, softBonus, hardBonus, false, true);

                //Total
                SetBarStats(TotalBar, Speed * 2, softReward, hardReward, false, true);

                // Labels get the balances from before the payout below, while PulseEffect receives
                // the balances after it. The golden ship bonus is shown but not added, and the
                // total bar shows the reward without it.
                CurrentCurrency.CashText.text = SpecialWeaponShopCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
                CurrentCurrency.GoldText.text = SpecialWeaponShopCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();

                WelbeVel.Singleton<Account>.Instance.SoftCurrency += softReward;
                WelbeVel.Singleton<Account>.Instance.HardCurrency += hardReward;

                PulseEffect(CurrentCurrency, WelbeVel.Singleton<Account>.Instance.SoftCurrency, WelbeVel.Singleton<Account>.Instance.HardCurrency, Speed * 3);
            break;
        }

        // Runs for every FailType, including FailRepair, which sets no bars here.
        WelbeVel.Singleton<Account>.Instance.SaveSpecials();
    }

    #region Video

    /// <summary>
    /// Only a clear pays anything. The base reward is added to the account a second time, so 200
    /// soft already paid becomes 400 in all, which the reward bar shows doubled. The button is then
    /// switched off so the video can't be claimed again during this opening.
    /// </summary>
    protected override void RewardVideoComplete()
    {
        switch (FailType)
        {
            case eFailType.Fail:
              
                break;

            case eFailType.FailRepair:
                
                break;

            case eFailType.Complete:
                //Show current currency
                CurrentCurrency.CashText.text = SpecialWeaponShopCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
                CurrentCurrency.GoldText.text = SpecialWeaponShopCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();

                //Payout
                int softRewardCounted = stats.WaveRewardsSoft + stats.KillRewards;
                int hardRewardCounted = stats.WaveRewardsHard;

                //Double Reward
                WelbeVel.Singleton<Account>.Instance.HardCurrency += hardRewardCounted;
                WelbeVel.Singleton<Account>.Instance.SoftCurrency += softRewardCounted;

                SetBarStats(MissionRewardBar, 0.2f, softRewardCounted * 2, hardRewardCounted * 2, false, true);
                SetBarStats(TotalBar, Speed, softRewardCounted, hardRewardCounted, false, true);

                PulseEffect(CurrentCurrency, WelbeVel.Singleton<Account>.Instance.SoftCurrency, WelbeVel.Singleton<Account>.Instance.HardCurrency, Speed * 2);

                RewardVideo.Interactable = false;
                break;
        }
    }

    /// <summary>
    /// The click goes straight to the repair payout; OnEnable turns the button back on each time
    /// the screen opens.
    /// </summary>
    protected void OnRepairClick()
    {
        RepairVideoComplete();
    }

    protected void RepairVideoComplete()
    {
        // Raises a repair special for one use and retires the button and its pulse until the next
        // opening.
        EventManager.SpecialUsed(SpecialType.Repair, 1);
        RepairVideo.Interactable = false;
        RepairPulse.SetActive(false);
    }

    #endregion
}
