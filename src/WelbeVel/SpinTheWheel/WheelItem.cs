using I2.Loc;
using UnityEngine;

namespace WelbeVel.SpinTheWheel
{
    /// <summary>
    /// One prize on the wheel: an amount of cash or gold credited to the account.
    /// </summary>
    public class WheelItem : MonoBehaviour
    {
        public string ItemName;
        public CurrencyType Currency = CurrencyType.SoftCurrency;
        public int Amount;
        public GameObject WinningEffect;

        /// <summary>
        /// "+500 Cash", with the localized reward label.
        /// </summary>
        public string PopupMessage
        {
            get
            {
                string label = ScriptLocalization.Get((Currency == CurrencyType.HardCurrency) ? "Daily Spins/Gold Reward" : "Daily Spins/Cash Reward");
                if (string.IsNullOrEmpty(label))
                {
                    label = ItemName;
                }
                return "+" + Amount + " " + label;
            }
        }

        /// <summary>
        /// Restarts the winning effect.
        /// </summary>
        public void PlayWinningEffect()
        {
            if (WinningEffect != null)
            {
                WinningEffect.SetActive(false);
                WinningEffect.SetActive(true);
            }
        }

        public void GetReward()
        {
            if (Currency == CurrencyType.HardCurrency)
            {
                Singleton<Account>.Instance.HardCurrency += Amount;
            }
            else
            {
                Singleton<Account>.Instance.SoftCurrency += Amount;
            }
        }
    }
}
