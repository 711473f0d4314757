/*
 * Special gun shop over the database's gun list, where each gun has its own price and currency and
 * unlocks are stored under their own key. Besides the slot grid it fills an info panel with a
 * gun's name, description, duration and cooldown, and it animates two fill bars to the gun's
 * damage and fire rate values. A redraw ends by showing the equipped gun's info, a preview shows
 * the previewed gun and fits it to the ship, and equip saves SpecialGunId. On disable the saved
 * gun is put back instead of the skin.
 */
using DG.Tweening; 
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI; 

namespace WelbeVel.Customization
{
    public class WeaponsUI : CustomizationUI
    {
        [Header("Weapon info")]
        public Text NameText;
        public Text DescriptionText;
        public Text DurationText;
        public Text CoolDown;
        public Image Damage;
        public Image FireRate;

        /// <summary>
        /// Slot 0 holds the damage bar tween and slot 1 the fire rate tween, kept so both can be
        /// killed before new ones start.
        /// </summary>
        protected Tween[] _tweens = new Tween[2];

        protected override string unLockSaveId
        {
            get { return "UnlockedWeapons"; }
        }

        protected override string analyticsId
        {
            get { return "WeaponsShop"; }
        }

        protected override void UpdateItems(int index, bool resetSelection = false)
        {
            base.UpdateItems(index);
            int count = Singleton<Database>.Instance.SpecialGuns.Count;
            // Catalogue index whose info is shown after the loop; it stays 0, the first gun, when
            // the equipped gun is not on this page.
            int lastSelect = 0;
            for (int i = 0; i < ListItems.Length; i++)
            {
                int arrayIndex = GetIndex(i, index);
                SkinItem skinItem = ListItems[i];

                if (arrayIndex < count)
                {
                    skinItem.gameObject.SetActive(true);
                    SpecialGun specialGun = Singleton<Database>.Instance.SpecialGuns[arrayIndex];

                    bool unlocked = ItemUnlocked(specialGun.ID);
                    bool selected = _currentItemIndex == i;
                    // A ship with no stored gun id matches the default id through SkinId.
                    bool equipped = (specialGun.ID == SkinId(_garagePlayer.ShipStats.SpecialGunId));

                    // Each slot shows the icon of the gun's own currency, or null for a type
                    // GetCurrencyIcon does not handle.
                    skinItem.SetCurrencyIcon (GetCurrencyIcon(specialGun.CurrencyType));
                    skinItem.SetIcon(specialGun.Sprite.Value);
                    skinItem.SetPrice(specialGun.Price);
                    skinItem.Equipped.Invoke(equipped);
                    // A reset redraw highlights the equipped gun; otherwise the current slot keeps
                    // the highlight.
                    skinItem.Selected.Invoke(resetSelection == false ? selected : equipped);
                    skinItem.Unlocked.Invoke(!unlocked);
                    if (equipped)
                    {
                        skinItem.SetState(SkinItem.ButtonLocked.Selected);
                        // Remembers the equipped gun's catalogue index for the info panel.
                        lastSelect = arrayIndex;
                        if (resetSelection)
                        {
                            _currentItemIndex = i;
                        }
                    }
                    else
                    {
                        if (unlocked)
                        {
                            skinItem.SetState(SkinItem.ButtonLocked.Equip);
                        }
                        else
                        {
                            skinItem.SetState(SkinItem.ButtonLocked.Preview);
                        }
                    }
                }
                else
                {
                    skinItem.gameObject.SetActive(false);
                }
            }
            // Replaces whatever info the last preview showed with the equipped gun's info, or the
            // first gun's.
            SetWeaponStats(Singleton<Database>.Instance.SpecialGuns[lastSelect]);
        }

        /// <summary>
        /// Does not call base.OnDisable. The skin restore is skipped, so the video ad listener is
        /// removed here.
        /// </summary>
        protected override void OnDisable()
        {
            if (_garageMenu != null && _garageMenu.CurrentItem != null)
            {
                // Reapplies the saved gun id, undoing any preview.
                _garageMenu.CurrentItem.SetSpecialGun(_garageMenu.CurrentItem.ShipStats.SpecialGunId);
            }
            if (VideoAdButton != null)
            {
                VideoAdButton.onClick.RemoveListener(OnClickVideoAd);
            }
        }

        protected override void OnEquipClick(int index)
        {
            base.OnEquipClick(index);
            int arrayIndex = GetIndex(index);
            SpecialGun specialGun = Singleton<Database>.Instance.SpecialGuns[arrayIndex];

            // The id is stored and saved before it is applied to the ship, so the ship matches
            // what OnDisable restores.
            _garagePlayer.ShipStats.SpecialGunId = specialGun.ID;
            _garagePlayer.Save();
            _garagePlayer.SetSpecialGun(specialGun.ID);
            // UpdateItems below calls SetWeaponStats again for the equipped gun, which kills the
            // fill tweens started here and starts them again.
            SetWeaponStats(specialGun);
            UpdateItems(_currentPageIndex);
        }

        protected override void OnPreviewClick(int index)
        {
            base.OnPreviewClick(index);
            KillTweans();
            int arrayIndex = GetIndex(index);
            SpecialGun specialGun = Singleton<Database>.Instance.SpecialGuns[arrayIndex];
            SetWeaponStats(specialGun);
            // Previewing tolerates a missing ship, unlike equipping.
            if (_garagePlayer != null)
            {
                _garagePlayer.SetSpecialGun(specialGun.ID);
            }

            if (BuyButton != null)
            {
                // Offered only for locked guns, with the gun's price and currency icon.
                BuyButton.gameObject.SetActive(!ItemUnlocked(specialGun.ID));
                BuyButton.Text.text = specialGun.Price.ToString();
                if (CurrentCurrency != null)
                {
                    CurrentCurrency.sprite = GetCurrencyIcon(specialGun.CurrencyType);
                }
            }
        }

        /// <summary>
        /// Text fields are optional and skipped when unassigned. The bars tween from their current
        /// fill to the gun's values over one second with InOutQuart easing; SetUpdate(true) runs
        /// them on unscaled time, so they animate even when Time.timeScale is 0.
        /// </summary>
        protected virtual void SetWeaponStats (SpecialGun gun)
        {
            // Stops the previous bar tweens first, so a new bar starts from wherever the old tween
            // left the fill.
            KillTweans();
            if (NameText != null)
            {
                NameText.text = gun.Name;
            }
            if (DescriptionText != null)
            {
                DescriptionText.text = gun.Description;
            }
            if (DurationText != null)
            {
                // Durations are shown as the raw number followed by " sec".
                DurationText.text = gun.Duration.ToString() + " sec";
            }
            if (CoolDown != null)
            {
                CoolDown.text = gun.CoolDown.ToString() + " sec";
            }
            if (Damage != null)
            {
                _tweens[0] = Damage.DOFillAmount(gun.DamageUI, 1).SetEase(Ease.InOutQuart).SetUpdate(true);
            }
            if (FireRate != null)
            {
                _tweens[1] = FireRate.DOFillAmount(gun.FireRateUI, 1).SetEase(Ease.InOutQuart).SetUpdate(true);
            }
        }

        protected override void OnBuyClick(int index)
        {
            base.OnBuyClick(index);
            int arrayIndex = GetIndex(index);
            SpecialGun specialGun = Singleton<Database>.Instance.SpecialGuns[arrayIndex];

            // Charged in the gun's own currency, whereas flags and skins always use hard currency;
            // a failed purchase changes nothing.
            if (Singleton<Account>.Instance.PurchaseItem(specialGun.Price, specialGun.CurrencyType))
            {
                UnlockItem(specialGun.ID);
                OnEquipClick(index);
            }
        }

        /// <summary>
        /// Ad reward: unlocks and equips the highlighted gun, not a ship skin.
        /// </summary>
        protected override void UnLockFreeItem()
        {
            // Converts the highlighted slot to a gun on the current page, unlocks it and equips
            // it.
            UnlockItem(Singleton<Database>.Instance.SpecialGuns[GetIndex(_currentItemIndex)].ID);
            OnEquipClick(_currentItemIndex);
        }

        /// <summary>
        /// With no guns, the integer expression -1 / slots truncates to 0, so one page shows.
        /// </summary>
        protected override int CalcMaxPages()
        {
            // (count - 1) / slots gives the last page index, matching the zero based rule in the
            // base class.
            return Mathf.CeilToInt((Singleton<Database>.Instance.SpecialGuns.Count - 1) / ListItems.Length);
        }

        /// <summary>
        /// Kills each stored tween; empty entries, left by bars never animated or by unassigned
        /// images, are skipped.
        /// </summary>
        protected void KillTweans ()
        {
            foreach (Tween t in _tweens)
            {
                if (t != null)
                {
                    t.Kill();
                }
            }
        }
    }
}
