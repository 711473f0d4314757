/*
 * Shows one upgrade slot's level for the ship chosen in a garage menu, as a tweened bar, a level
 * label, a percentage and a captain bar that adds the current commander's bonus. When the menu's
 * item changes, OnItemChanged moves the stats-changed subscription to the new item and calls
 * UpdateSlider. UpdateSlider stores that ship's stats in _currentStats and refreshes every
 * display. Account changes refresh only the percentage and the captain bar, reusing _currentStats,
 * and the click handler reads it to decide whether the upgrade menu may open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.UI;

public class ShipStatsUI : MonoBehaviour {
	[SpaceAttribute]
	[MenuName]
	public string UpgradeMenu;

	public Text Level;

	public Text BarValue;

	public Image Captain;
	public Image LevelSliderCurrent;
	public Image LevelSliderUpgrade;

	public UpgradeSlotType SlotType;
	public Ease Ease;

	public GarageMenu GarageMenu;

	public UIButton Button;
	protected ShipStats _currentStats;

	public float FillDuration = 0.5f;

	protected Tweener _currentBarTween;
	protected Tweener _upgradeBarTween;

	protected GaragePlayer _oldgaragePlayer;

	public void Awake() {
		if (LevelSliderCurrent != null) {
			LevelSliderCurrent.fillAmount = 0f;
		}

		if (LevelSliderUpgrade != null) {
			LevelSliderUpgrade.fillAmount = 0f;
		}

		if (GarageMenu != null) {
			GarageMenu.OnItemChanged += OnItemChanged;
		}

		if (Button != null) {
			Button.onClick.AddListener(OnClick);
		}
	}

	protected void OnClick() {
		// Before any item has been shown _currentStats is null, so clicks do nothing, and a locked
		// ship doesn't open the menu either.
		if (_currentStats != null && _currentStats.Unlocked)
			MenuManager.Instance.OpenMenu(UpgradeMenu, false, true);
	}

	protected void OnEnable() {
		Account.Instance.OnChanged += OnAccountChanged;
		OnAccountChanged();
	}

	protected void OnDisable() {
		Account.Instance.OnChanged -= OnAccountChanged;
	}

	public void OnAccountChanged() {
		SetCaptainSlider();
	}

	public void SetCurrentLevelSlider(float value) {
		if (_currentBarTween != null) {
			// Killing without completing leaves the bar at its partial fill, and the new tween
			// starts from there, so a quick second change doesn't fight the first.
			_currentBarTween.Kill(false);
		}

		_currentBarTween = LevelSliderCurrent.DOFillAmount(value, FillDuration).SetEase(Ease);
	}

	public void SetCurrentLevelText(float value) {
		float commanderLevel = GetcommanderLevel();
		float roundValue = Mathf.Clamp(Mathf.Round(value * 100 + commanderLevel), 0, 100);
		if (BarValue != null) {
			BarValue.text = roundValue.ToString();
		}
	}

	public void SetUpgradeLevel(float max, float min, int upgradeLevel) {
		float value = GetUpgradeLevel(max, min, upgradeLevel);

		if (_upgradeBarTween != null) {
			_upgradeBarTween.Kill(false);
		}

		_upgradeBarTween = LevelSliderUpgrade.DOFillAmount(value, 0.7f).SetDelay(0.2f).SetEase(Ease);
	}

	public void OnItemChanged() {
		// The handler is moved only on a real item change, so the same item never gets
		// UpdateSlider twice and the old item stops driving this bar.
		if (_oldgaragePlayer != GarageMenu.CurrentItem) {
			GarageMenu.CurrentItem.OnShipStatsChanged += UpdateSlider;
			if (_oldgaragePlayer != null) {
				_oldgaragePlayer.OnShipStatsChanged -= UpdateSlider;
			}
		}

		UpdateSlider();

		_oldgaragePlayer = GarageMenu.CurrentItem;
	}

	protected void UpdateSlider() {
		PlayerShipData playerShipData = GarageMenu.CurrentItem.PlayerShipData;
		_currentStats = GarageMenu.CurrentItem.ShipStats;
		float value = GetUpgradeLevel(playerShipData.GetUpgradeLevel(SlotType, true),
			playerShipData.GetUpgradeLevel(SlotType, false), _currentStats.GetUpgrade(SlotType).Level);
		SetCurrentLevelSlider(value);

		if (Level != null) {
			Level.text = "LVL\n<Size=30>" + _currentStats.GetUpgrade(SlotType).Level + "</size>";
		}

		SetCaptainSlider();
	}

	protected float GetUpgradeLevel(float max, float min, float upgradeLevel) {
		// Mathf.Lerp clamps t to 0..1, so level 5 or above gives max. For example, min 0.2, max 1
		// and level 2 give 0.2 + 0.8 × 0.4 = 0.52.
		return Mathf.Lerp(min, max, upgradeLevel / 5f);
	}

	/// <summary>
	/// Uses _currentStats from the last UpdateSlider; before the first one there is nothing to show.
	/// </summary>
	protected void SetCaptainSlider() {
		if (GarageMenu.CurrentItem != null) {
			PlayerShipData playerShipData = GarageMenu.CurrentItem.PlayerShipData;
			if (playerShipData != null && _currentStats != null) {
				float value = GetUpgradeLevel(playerShipData.GetUpgradeLevel(SlotType, true),
					playerShipData.GetUpgradeLevel(SlotType, false), _currentStats.GetUpgrade(SlotType).Level);
				float commanderLevel = GetcommanderLevel();
				SetCurrentLevelText(value);
				if (Captain != null) {
					// With value 0.52 and a commander value of 2 (commanderLevel 10), the bar
					// fills to 0.62, matching the 62 that SetCurrentLevelText shows.
					Captain.DOFillAmount(value + commanderLevel / 100, FillDuration).SetEase(Ease);
				}
			}
		}
	}

	protected float GetcommanderLevel() {
		PlayerShipData playerShipData = GarageMenu.CurrentItem.PlayerShipData;
		if (playerShipData != null) {
			CommanderDataObject commanderDataObject =
				Database.Instance.Commanders[Account.Instance.CurrentCommandorIndex];
			if (commanderDataObject != null) {
				// Scaled by 5 into percentage points: callers add it to value × 100 for the text
				// and divide it by 100 for the captain bar.
				return commanderDataObject.GetCommanderValue(SlotType) * 5;
			}
		}

		return 0;
	}
}
