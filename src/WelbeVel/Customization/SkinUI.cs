/*
 * Skin shop over the current ship's skin array, where each skin has its own Cost in hard currency
 * and unlocks are stored under their own key. Slots follow the same rules as the flag shop:
 * preview applies the skin without saving, equip saves SkinId and applies it, and buy unlocks and
 * then equips. The video ad reward uses the base UnLockFreeItem, which already works on the ship's
 * skins. Without ship data the catalogue counts as empty, so every slot is hidden.
 */
using DG.Tweening; 
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.UI; 
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.Customization
{
    public class SkinUI : CustomizationUI
    {
        protected override string unLockSaveId
        {
            get { return "UnlockedSkins"; }
        }

        protected override string analyticsId
        {
            get { return "SkinShop"; }
        }

        /// <summary>
        /// The restore and listener removal here repeat what base.OnDisable has already done, with
        /// the same saved skin id.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (_garageMenu != null && _garageMenu.CurrentItem != null)
            {
                _garageMenu.CurrentItem.SetSkin(_garageMenu.CurrentItem.ShipStats.SkinId);
            }
            if (VideoAdButton != null)
            {
                VideoAdButton.onClick.RemoveListener(OnClickVideoAd);
            }
        }

        protected override void UpdateItems(int index, bool resetSelection = false)
        {
            base.UpdateItems(index);
            // Zero when no ship was found in OnEnable, which hides every slot below.
            int totalSkins = (_playerShipData == null ? 0 : _playerShipData.Skins.Length);
            for (int i = 0; i < ListItems.Length; i++)
            {
                int arrayIndex = GetIndex(i, index);
                SkinItem skinItem = ListItems[i];

                if (arrayIndex < totalSkins)
                {
                    skinItem.gameObject.SetActive(true);
                    Skin skin = _playerShipData.Skins[arrayIndex];

                    bool unlocked = ItemUnlocked(skin.Id);
                    bool selected = _currentItemIndex == i;
                    // A ship with no stored skin id matches the default skin through SkinId.
                    bool equipped = skin.Id == SkinId(_garagePlayer.ShipStats.SkinId);

                    skinItem.SetIcon(skin.Sprite.Value);
                    skinItem.SetPrice(skin.Cost);
                    // A reset redraw highlights the equipped skin; otherwise the current slot
                    // keeps the highlight.
                    skinItem.Selected.Invoke(resetSelection == false ? selected : equipped);
                    skinItem.Equipped.Invoke(equipped);

                    skinItem.Unlocked.Invoke(!unlocked);

                    // The equipped skin shows Selected, other unlocked skins show Equip and locked
                    // ones show Preview.
                    if (equipped)
                    {
                        skinItem.SetState(SkinItem.ButtonLocked.Selected);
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
        }

        protected override void OnEquipClick(int index)
        {
            base.OnEquipClick(index);
            int arrayIndex = GetIndex(index);
            Skin skin = _playerShipData.Skins[arrayIndex];

            // The id is stored and saved before it is applied, so the ship shows what OnDisable
            // will restore.
            _garagePlayer.ShipStats.SkinId = skin.Id;
            _garagePlayer.Save();
            _garagePlayer.SetSkin(skin.Id);

            UpdateItems(_currentPageIndex);
        }

        protected override void OnPreviewClick(int index)
        {
            base.OnPreviewClick(index);
            int arrayIndex = GetIndex(index);
            Skin skin = _playerShipData.Skins[arrayIndex];

            // Shown only for viewing; OnDisable reapplies the saved skin.
            _garagePlayer.SetSkin(skin.Id);
            if (BuyButton != null)
            {
                // Offered only for locked skins, labelled with the skin's cost.
                BuyButton.gameObject.SetActive(!ItemUnlocked(skin.Id));
                BuyButton.Text.text = skin.Cost.ToString();
            }
        }

        protected override void OnBuyClick(int index)
        {
            base.OnBuyClick(index);
            int arrayIndex = GetIndex(index);
            Skin skin = _playerShipData.Skins[arrayIndex];

            // On a failed purchase nothing is unlocked or equipped.
            if (Singleton<Account>.Instance.PurchaseItem(skin.Cost, CurrencyType.HardCurrency))
            {
                UnlockItem(skin.Id);
                OnEquipClick(index);
            }
        }

        /// <summary>
        /// Integer division truncates before CeilToInt, so the ceiling changes nothing; with no
        /// skins, -1 / slots gives 0 and one page shows.
        /// </summary>
        protected override int CalcMaxPages()
        {
            int totalSkins = (_playerShipData == null ? 0 : _playerShipData.Skins.Length);
            // The last page index, (count - 1) / slots. Example: 7 or 12 skins over 6 slots give
            // 1, which means two pages.
            return Mathf.CeilToInt((totalSkins - 1) / ListItems.Length);
        }
    }
}
