/*
 * Base for a paged shop grid of SkinItem slots. Awake reads the saved list of unlocked ids, builds
 * TotalItems slots under SpawnParent and wires each slot's buttons to handlers that receive the
 * slot's position on the page; GetIndex turns that position plus the page into a catalogue index.
 * OnEnable takes the ship shown in the "Shop" garage menu and redraws with the selection reset,
 * and OnDisable puts the ship's saved skin back. The save key, the page count and what each slot
 * shows come from the derived classes. A purchase or video ad ends in UnlockItem, which appends
 * the id and writes the whole list back as XML.
 */
using DG.Tweening; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.Serialize;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.Customization
{
    public abstract class CustomizationUI : MonoBehaviour
    {
        public Text PageCountText;
        public UIButton NextButton;
        public UIButton PreviewButton;
        public UIButton BuyButton;
        public UIButton VideoAdButton;
        public Image CurrentCurrency;
        [Space]
        public int TotalItems;
        public Transform SpawnParent;
        public SkinItem SkinItemPrefab;
        [Space]
        public Sprite HardCurrencyIcon;
        public Sprite SoftCurrencyIcon;

        protected SkinItem[] ListItems;
        protected GarageMenu _garageMenu;
        protected GaragePlayer _garagePlayer;
        protected PlayerShipData _playerShipData;
        /// <summary>
        /// Ids unlocked in this shop, loaded in Awake and saved on every new unlock; the default
        /// skin id counts as unlocked without being stored here.
        /// </summary>
        protected List<string> _unlockedItems;
        /// <summary>
        /// Zero based page being shown.
        /// </summary>
        protected int _currentPageIndex;
        /// <summary>
        /// Highlighted slot on the current page, from 0 to TotalItems - 1, not a catalogue index;
        /// it is not cleared when the page changes.
        /// </summary>
        protected int _currentItemIndex;

        protected const string defaultSkinId = "Default";

        protected virtual string unLockSaveId
        {
            get { return string.Empty; }
        }

        protected virtual string analyticsId
        {
            get { return string.Empty; }
        }

        protected virtual void Awake()
        {
            // Falls back to an empty list when the stored string yields null, so later Contains
            // and Add calls need no null checks.
            _unlockedItems = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(unLockSaveId, string.Empty)) ?? new List<string>();
            // Slots and their listeners are built once here, before the first OnEnable redraws
            // them.
            CreateButtons();
            if (BuyButton != null)
            {
                BuyButton.gameObject.SetActive(false);
            }
        }

        protected virtual void OnEnable()
        {
            // When the menu is not a GarageMenu or shows no ship, the ship fields keep their
            // earlier values and no redraw happens.
            _garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
            if (_garageMenu != null && _garageMenu.CurrentItem != null)
            {
                _garagePlayer = _garageMenu.CurrentItem;
                _playerShipData = _garagePlayer.PlayerShipData;

                // Passing true makes the redraw move the highlight to the equipped item if it is
                // on this page.
                UpdateItems(_currentPageIndex, true);
            }
            if (VideoAdButton != null)
            {
                // Added on each enable and removed in OnDisable, so listeners do not stack.
                VideoAdButton.onClick.AddListener(OnClickVideoAd);
                VideoAdButton.gameObject.SetActive(false);
            }
        }

        protected virtual void OnDisable()
        {
            if (_garageMenu != null && _garageMenu.CurrentItem != null)
            {
                // Undoes any preview by reapplying the skin id stored in the ship stats.
                _garageMenu.CurrentItem.SetSkin(_garageMenu.CurrentItem.ShipStats.SkinId);
            }
            if (VideoAdButton != null)
            {
                VideoAdButton.onClick.RemoveListener(OnClickVideoAd);
            }
        }

        /// <summary>
        /// Returns null for any currency type other than hard or soft.
        /// </summary>
        protected Sprite GetCurrencyIcon(CurrencyType currencyType)
        {
            switch (currencyType)
            {
                case CurrencyType.HardCurrency:
                    return HardCurrencyIcon;
                case CurrencyType.SoftCurrency:
                    return SoftCurrencyIcon;
                default:
                    return null;
            }
        }

        protected virtual void CreateButtons()
        {
            if (NextButton != null)
            {
                NextButton.onClick.AddListener(OnNextClick);
            }
            if (PreviewButton != null)
            {
                PreviewButton.onClick.AddListener(OnPreviousClick);
            }
            // A prefab copy without a SkinItem is still created, but it leaves a null entry here
            // and gets no listeners.
            ListItems = new SkinItem[TotalItems];
            for (int i = 0; i < TotalItems; i++)
            {
                GameObject item = Instantiate(SkinItemPrefab.gameObject, SpawnParent);
                ((RectTransform)item.transform).ResetLocalRectTransform();

                SkinItem skinItem = item.GetComponent<SkinItem>();
       
                if (skinItem == null)
                    continue;
          
                ListItems[i] = skinItem;
                // A per-iteration copy, so each lambda keeps its own slot number instead of
                // sharing the loop variable, which ends at TotalItems.
                int tempIndex = i;
                if (skinItem.EquipButton)
                {
                    skinItem.EquipButton.onClick.AddListener(() =>
                    {
                        OnEquipClick(tempIndex);
                        Test (tempIndex);
                    }
                    );
                }
                if (skinItem.PreviewButton)
                {
                    skinItem.PreviewButton.onClick.AddListener(() =>
                    {
                        OnPreviewClick(tempIndex);
                    });

                }
                if (skinItem.SkinImageButton)
                {
                    skinItem.SkinImageButton.onClick.AddListener(() =>
                    {
                        OnPreviewClick(tempIndex);
                    });
                }
            }

            if (BuyButton != null)
            {
                BuyButton.onClick.AddListener(() => { OnBuyClick(); });
            }
        }
        void Test(int value)
        {

        }

        /// <summary>
        /// Refreshes only the page label and the arrow buttons; index and resetSelection are unused
        /// here, and overrides fill the slots.
        /// </summary>
        protected virtual void UpdateItems(int index, bool resetSelection = false)
        {
            SetPageText();
            UpdateButtons();
        }

        /// <summary>
        /// Maps a slot on the current page to a catalogue index. Example: with 6 slots, slot 2 on
        /// page 1 gives 2 + 6 * 1 = 8.
        /// </summary>
        protected virtual int GetIndex(int index)
        {
            return index + ListItems.Length * _currentPageIndex;
        }

        protected virtual int GetIndex(int index, int pageIndex)
        {
            return index + ListItems.Length * pageIndex;
        }

        /// <summary>
        /// Moves the highlight: the old slot gets Selected(false) before _currentItemIndex changes,
        /// then the new slot gets Selected(true). Both indices are page slots.
        /// </summary>
        protected virtual void OnEquipClick(int index)
        {
            SkinItem skinItem = ListItems[_currentItemIndex];
            skinItem.Selected.Invoke(false);

            _currentItemIndex = index;

            skinItem = ListItems[_currentItemIndex];
            skinItem.Selected.Invoke(true);
        }

        protected virtual void OnPreviewClick(int index)
        {
            SkinItem skinItem = ListItems[_currentItemIndex];
            skinItem.Selected.Invoke(false);

            _currentItemIndex = index;

            skinItem = ListItems[_currentItemIndex];
            skinItem.Selected.Invoke(true);
        }

        /// <summary>
        /// Acts on the highlighted slot, so a buy applies to whatever was last previewed or
        /// equipped on this page.
        /// </summary>
        protected virtual void OnBuyClick()
        {
            OnBuyClick(_currentItemIndex);
        }

        protected virtual void OnBuyClick(int index)
        {
        }

        /// <summary>
        /// Returns the last page index, zero based, so 0 means one page; overrides compute it from
        /// their catalogue size.
        /// </summary>
        protected virtual int CalcMaxPages()
        {
            return 0;
        }

        protected void UpdateButtons()
        {
            if (NextButton != null)
            {
                // Next stays enabled while a later page exists. Example: on page 0 with a last
                // index of 1, 0 + 1 <= 1 is true.
                NextButton.Interactable = (_currentPageIndex + 1 <= CalcMaxPages());
            }
            if (PreviewButton != null)
            {
                PreviewButton.Interactable = (_currentPageIndex > 0);
            }
        }

        protected virtual void OnNextClick()
        {
            int maxPages = CalcMaxPages();
            // Moves forward only when a later page exists, then sets Next from the new page;
            // Preview is enabled because any page after the first has an earlier one.
            if (_currentPageIndex + 1 <= maxPages)
            {
                _currentPageIndex++;
                UpdateItems(_currentPageIndex);
                PreviewButton.Interactable = true;
            }
            NextButton.Interactable = (_currentPageIndex < maxPages);
        }

        protected virtual void OnPreviousClick()
        {
            // At page 0 nothing changes except disabling Preview.
            if (_currentPageIndex - 1 >= 0)
            {
                _currentPageIndex--;
                UpdateItems(_currentPageIndex);
                NextButton.Interactable = true;
            }
            else
            {
                PreviewButton.Interactable = false;
            }
        }

        protected virtual void SetPageText()
        {
            if (PageCountText != null)
            {
                // Shows one based numbers: page 0 with a last index of 1 reads "PAGE 1/2".
                PageCountText.text = "PAGE " + (_currentPageIndex + 1) + "/" + (CalcMaxPages() + 1);
            }
        }

        protected virtual bool ItemUnlocked (string id)
        {
            // The default skin id is treated as unlocked even when absent from the saved list.
            return (id == defaultSkinId || _unlockedItems.Contains(id));
        }

        protected string SkinId (string id)
        {
            // A null or empty id means the default skin, which lets a ship with no stored id match
            // the default item.
            return (string.IsNullOrEmpty (id) ? defaultSkinId : id);
        }

        /// <summary>
        /// Takes a catalogue index into the ship's skins, not a slot; indices past the end and null
        /// skins are ignored.
        /// </summary>
        protected virtual void UnlockItem (int index)
        {
            if (index >= _playerShipData.Skins.Length)
                return;

            Skin skin = _playerShipData.Skins[index];
            if (skin == null)
                return;

            UnlockItem(skin.Id);
        }

        protected virtual void UnlockItem (string id)
        {
            // The buy and ad buttons are hidden first, so they go away even when the id was
            // already unlocked.
            if (BuyButton != null)
            {
                BuyButton.gameObject.SetActive(false);
            }
            if (VideoAdButton != null)
            {
                VideoAdButton.gameObject.SetActive(false);
            }

            // Duplicates are not added, and storage is written only when the list grows, always as
            // the full serialized list.
            if (!_unlockedItems.Contains(id))
            {
                _unlockedItems.Add(id);
                SecurePlayerPrefs.SetString(unLockSaveId, SerializeToString.XmlSerializeToString(_unlockedItems));
            }
        }

        protected virtual void OnClickVideoAd()
        {
            UnLockFreeItem();
        }

        /// <summary>
        /// Converts the highlighted slot to a skin index on the current page, unlocks that skin and
        /// equips it, which also refreshes the highlight.
        /// </summary>
        protected virtual void UnLockFreeItem ()
        {
            int index = GetIndex(_currentItemIndex);
            Skin skin = _playerShipData.Skins[index];
            UnlockItem(skin.Id);
            OnEquipClick(_currentItemIndex);
        }
    }
}
