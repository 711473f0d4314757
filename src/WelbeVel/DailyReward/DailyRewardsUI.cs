using System;
using UnityEngine;
using WelbeVel.TimeTools;
using WelbeVel.UI;

namespace WelbeVel.DailyReward
{
    /// <summary>
    /// The daily reward panel, one slot per day of a streak. Today's slot can be collected once a
    /// (UTC) day; the next day unlocks the following slot. A missed day, or a new day after the
    /// last slot, starts again at day 1.
    /// </summary>
    public class DailyRewardsUI : MonoBehaviour
    {
        private const string DayKey = "DailyReward_Day";
        private const string CollectedDayKey = "DailyReward_CollectedDay";

        [Serializable]
        public class Reward
        {
            public string Name;
            public Sprite Icon;
            public CurrencyType Currency = CurrencyType.SoftCurrency;
            public int Amount;
        }

        [MenuName]
        public string DailyRewardMenuName;

        /// <summary>
        /// Reward i is shown by Buttons[i].
        /// </summary>
        public Reward[] Rewards;
        public DailyRewardCollectButton[] Buttons;

        /// <summary>
        /// Seconds between the locked and the unlock animation of today's slot.
        /// </summary>
        public float UnlockDelay = 0.5f;

        /// <summary>
        /// The index of the day to collect next.
        /// </summary>
        protected int _day;
        protected bool _canCollect;

        protected virtual void OnEnable()
        {
            CheckRewardsState();
        }

        /// <summary>
        /// Reads the streak, fills the slots and tells whether today's reward waits.
        /// </summary>
        public bool CheckRewardsState()
        {
            DateTime today = ProtectedTime.GetUTCTime().Date;
            int savedDay = SecurePlayerPrefs.GetInt(DayKey, 0);
            long collectedDay;

            if (!long.TryParse(SecurePlayerPrefs.GetString(CollectedDayKey, string.Empty), out collectedDay))
            {
                _canCollect = true;
                _day = 0;
            }
            else if (DateTime.FromBinary(collectedDay) == today)
            {
                _canCollect = false;
                _day = savedDay;
            }
            else if (DateTime.FromBinary(collectedDay) == today.AddDays(-1))
            {
                _canCollect = true;
                _day = savedDay;
            }
            else
            {
                _canCollect = true;
                _day = 0;
            }

            int days = (Rewards == null) ? 0 : Rewards.Length;
            if (_canCollect && _day >= days)
            {
                _day = 0;
            }
            _canCollect = _canCollect && days > 0;

            SetButtons();
            return _canCollect;
        }

        protected void SetButtons()
        {
            if (Buttons == null)
                return;

            for (int i = 0; i < Buttons.Length; i++)
            {
                DailyRewardCollectButton button = Buttons[i];
                if (button == null)
                    continue;

                int index = i;
                button.ButtonIndex = i;
                button.UnlockDelay = UnlockDelay;
                button.SetDay(i + 1);

                if (Rewards != null && i < Rewards.Length)
                {
                    Reward reward = Rewards[i];
                    button.SetName(reward.Name);
                    button.SetItemAmountText(reward.Amount.ToString());
                    button.SetIcon(reward.Icon);
                }

                button.OnClick = () => Collect(index);

                if (i < _day)
                    button.Setstate(RewardState.Collected);
                else if (i == _day && _canCollect)
                    button.Setstate(RewardState.UnLocked);
                else
                    button.Setstate(RewardState.Locked);
            }
        }

        /// <summary>
        /// Pays today's reward and saves the day it was collected.
        /// </summary>
        protected void Collect(int index)
        {
            if (!_canCollect || index != _day || Rewards == null || index >= Rewards.Length)
                return;

            Reward reward = Rewards[index];
            if (reward.Currency == CurrencyType.HardCurrency)
            {
                Singleton<Account>.Instance.HardCurrency += reward.Amount;
            }
            else
            {
                Singleton<Account>.Instance.SoftCurrency += reward.Amount;
            }

            _canCollect = false;
            _day = index + 1;
            SecurePlayerPrefs.SetInt(DayKey, _day);
            SecurePlayerPrefs.SetString(CollectedDayKey, ProtectedTime.GetUTCTime().Date.ToBinary().ToString());

            if (Buttons != null && index < Buttons.Length && Buttons[index] != null)
            {
                Buttons[index].Setstate(RewardState.Collected);
            }
        }
    }
}
