/*
 * Flag shop over the database's flag list, where every flag costs FlagPrice in hard currency and
 * unlocks are stored under their own key. Previewing shows a flag on the ship without saving,
 * equipping stores its id in the ship stats and saves, and buying or an ad reward unlocks and then
 * equips. On disable the base class restores the skin and this class then restores the saved flag,
 * undoing any preview.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.Utility;

namespace WelbeVel.Customization
{
    public class FlagsUI : CustomizationUI
    {
        /// <summary>
        /// One price for every flag, shown on each slot and on the buy button and charged by
        /// OnBuyClick.
        /// </summary>
        public int FlagPrice = 20;

        protected override string unLockSaveId
        {
            get { return "UnlockedFlags"; }
        }

        protected override string analyticsId
        {
            get { return "FlagsShop"; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Runs after base.Awake has loaded unlocks and built the slots, passing the database
            // its own flag list.
            Singleton<Database>.Instance.InitFlag(Singleton<Database>.Instance.Flags);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_garagePlayer != null)
            {
                _garagePlayer.SetFlag(_garagePlayer.ShipStats.FlagId);
            }
        }

        protected override void UpdateItems(int index, bool resetSelection = false)
        {
            // base.UpdateItems only redraws the page label and arrows, so dropping resetSelection
            // there has no effect; it is used below.
            base.UpdateItems(index);
            int count = Singleton<Database>.Instance.Flags.Count;
            for (int i = 0; i < ListItems.Length; i++)
            {
                int arrayIndex = GetIndex(i, index);
                SkinItem skinItem = ListItems[i];

                // Slots past the end of the list are hidden, so the last page can be partly
                // filled.
                if (arrayIndex < count)
                {
                    skinItem.gameObject.SetActive(true);
                    Database.Flag flag = Singleton<Database>.Instance.Flags[arrayIndex];

                    bool unlocked = ItemUnlocked(flag.ID);
                    bool selected = _currentItemIndex == i;
                    bool equipped = flag.ID == SkinId(_garagePlayer.ShipStats.FlagId);

                    skinItem.SetIcon(flag.Icon);
                    skinItem.SetPrice(FlagPrice);

                    // A normal redraw keeps the highlight on the current slot; a reset redraw
                    // highlights the equipped flag instead.
                    skinItem.Selected.Invoke(resetSelection == false ? selected : equipped);
                    skinItem.Equipped.Invoke(equipped);

                    // The event receives true when the flag is still locked.
                    skinItem.Unlocked.Invoke(!unlocked);

                    // The equipped flag shows the Selected state, other unlocked flags show Equip
                    // and locked ones show Preview.
                    if (equipped)
                    {
                        skinItem.SetState(SkinItem.ButtonLocked.Selected);
                        if (resetSelection)
                        {
                            // Only on a reset redraw; if the equipped flag is on another page, the
                            // highlight is left where it was.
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
        }

        protected override void OnBuyClick(int index)
        {
            base.OnBuyClick(index);
            // Nothing is unlocked or equipped unless the purchase returns true.
            if (Singleton<Account>.Instance.PurchaseItem(FlagPrice, CurrencyType.HardCurrency))
            {
                int arrayIndex = GetIndex(index);
                Database.Flag flag = Singleton<Database>.Instance.Flags[arrayIndex];

                UnlockItem(flag.ID);
                OnEquipClick(index);
            }
        }

        protected override void OnEquipClick(int index)
        {
            base.OnEquipClick(index);
            int arrayIndex = GetIndex(index);
            Database.Flag flag = Singleton<Database>.Instance.Flags[arrayIndex];

            // Stores and saves the flag id; the redraw that follows then marks this slot as
            // equipped.
            _garagePlayer.ShipStats.FlagId = flag.ID;
            _garagePlayer.Save();

            UpdateItems(_currentPageIndex);
        }

        protected override void OnPreviewClick(int index)
        {
            base.OnPreviewClick(index);
            int arrayIndex = GetIndex(index);
            Database.Flag flag = Singleton<Database>.Instance.Flags[arrayIndex];

            // Applies the flag to the ship for viewing only; OnDisable reverts it to the saved id.
            _garagePlayer.SetFlag(flag.ID);
            if (BuyButton != null)
            {
                // Buying is offered only for locked flags.
                BuyButton.gameObject.SetActive(!ItemUnlocked(flag.ID));
                BuyButton.Text.text = FlagPrice.ToString();
            }
        }

        /// <summary>
        /// Ad reward: unlocks and equips the highlighted flag, not a ship skin.
        /// </summary>
        protected override void UnLockFreeItem()
        {
            UnlockItem(Singleton<Database>.Instance.Flags[GetIndex(_currentItemIndex)].ID);
            OnEquipClick(_currentItemIndex);
        }

        /// <summary>
        /// The division is between integers, so it truncates before CeilToInt sees it; with no
        /// flags, -1 / slots truncates to 0 and one page shows.
        /// </summary>
        protected override int CalcMaxPages()
        {
            // The last page index, (count - 1) / slots. Example: 12 flags over 6 slots gives 1,
            // which means two pages, and 13 flags gives 2.
            return Mathf.CeilToInt((Singleton<Database>.Instance.Flags.Count - 1) / ListItems.Length);
        }
    }
}
