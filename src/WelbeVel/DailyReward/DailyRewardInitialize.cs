/*
 * Opens the daily reward menu once per run of the game: the first Awake that finds a
 * DailyRewardsUI whose CheckRewardsState is true sets a static flag and opens the menu after
 * DelayTime. Reset cancels a pending open, clears the flag and closes the menu.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.DailyReward
{
    public class DailyRewardInitialize : MonoBehaviour
    {
        public DailyRewardsUI DailyRewardsUI;
        public float DelayTime = 1f;

        protected Tween _openMenuDelay;

        /// <summary>
        /// Static, so it is shared by every instance and survives scene changes until Reset clears
        /// it.
        /// </summary>
        public static bool _showOnlyOnes = false;

        /// <summary>
        /// Unity also calls Reset in the editor when the component is added or reset.
        /// </summary>
        public virtual void Reset()
        {
            if(_openMenuDelay != null)
            {
                _openMenuDelay.Kill();
            }
            DailyRewardInitialize._showOnlyOnes = false;
            MenuManager.Instance.CloseMenu(DailyRewardsUI.DailyRewardMenuName);
        }

        protected virtual void Awake()
        {
            if (DailyRewardsUI == null)
            {
                DailyRewardsUI = FindObjectOfType<DailyRewardsUI>();
            }
            if (DailyRewardsUI == null)
            {
                return;
            }

            if (DailyRewardInitialize._showOnlyOnes == false)
            {
                if(DailyRewardsUI.CheckRewardsState() == true)
                {
                    // The flag is set before the delay runs, so another Awake during the delay
                    // cannot schedule a second open.
                    _showOnlyOnes = true;
                    // The delay runs DelayTime seconds of unscaled time.
                    _openMenuDelay = DOVirtual.DelayedCall(DelayTime, () =>
                     {
                         // The menu manager is checked when the delay ends, not when it starts.
                         if (MenuManager.Instance != null)
                         {
                             MenuManager.Instance.OpenMenu(DailyRewardsUI.DailyRewardMenuName, true, false);

                         }
                     }).SetUpdate(true);
                }
            }
        }

    }
}
