/*
 * Builds the end-of-mission payout screen. One of the two Show methods reads the difficulty label
 * and this run's totals from GameStats, and SetEndScreenResult picks a payout by FailType. It
 * credits the Account singleton at once and hands each figure to SetBarStats, which counts that
 * row up with DOTween after a growing delay. PulseEffect then swaps the balance text from the old
 * total to the new one with a punch. Show pauses the game with Time.timeScale = 0, and every tween
 * here is set to unscaled time so it still plays.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class MissionFinishUI : MonoBehaviour
{
	/// <summary>
	/// Chooses the payout in SetEndScreenResult; FailRepair has no case there, so it credits
	/// nothing and only saves. Fail is another name for Failed (value 0).
	/// </summary>
	public enum eFailType
	{
		Failed,
		Complete,
		FailRepair,
		Fail = Failed
	}

	/// <summary>
	/// One row of the screen. Each count-up tween starts from the two Current counts and writes
	/// every step back into them, so a second SetBarStats on the same row animates from the last
	/// value shown.
	/// </summary>
	[Serializable]
	public class StatsBar
	{
		public Text CashText;

		public Transform CashObject;

		public Text GoldText;

		public Transform GoldObject;

		public CanvasGroup CanvasGroup;

		[HideInInspector]
		public float CurrentCashCount;

		[HideInInspector]
		public float CurrentGoldCount;
	}

	/// <summary>
	/// Looked up directly by LoadInScenes.Difficulty, so Difficultys needs an entry for every
	/// difficulty the game can set.
	/// </summary>
	[Serializable]
	public class DifficultyInfo
	{
		public string Difficulty;
		public string LocalisedID;
		public Color Color;
	}

	public Transform menuBtn;

	public Transform nextBtn;

	public Transform ReplayBTN;

	public Transform UpgradesBTN;

	[Space]
	public eFailType FailType;

	public DifficultyInfo[] Difficultys;

	public Text DifficultyText;

	public Text CurrentEpisodeText;

	public Text CurrentMissionText;

	[Space]
	public StatsBar MissionRewardBar;

	public StatsBar GoldenShipBonus;

	public StatsBar UnitsDestroyedBar;

	public StatsBar ItemDropsBar;

	public StatsBar RepairBar;

	public StatsBar TotalBar;

	[Space]
	public WelbeVel.UI.UIButton RewardVideo;

	public StatsBar CurrentCurrency;

	/// <summary>
	/// Only set on a Complete result; RewardVideoComplete reads it first and falls back to the
	/// special-mission reward when it is null.
	/// </summary>
	protected Mission.MissionReward _missionReward;

	protected SpecialMission.MissionReward _specialMissionReward;

	protected Mission.MissionData _missionData;

	protected SpecialMission.MissionData _specialMissionData;

	/// <summary>
	/// Only the ship multiplier's extra share of the reward; RewardVideoComplete reuses it when it
	/// rebuilds the total.
	/// </summary>
	protected int softBonus;

	protected int hardBonus;

	protected List<Tween> _tweenPool = new List<Tween>();

	/// <summary>
	/// Both the length of each count-up in seconds and the step between rows' start delays: with
	/// Speed 1, a failed result starts its rows at 0, 1, 2 and 3 s and pulses the balance at 4 s.
	/// </summary>
	public float Speed = 1f;

	public int GoldReward = 2;

	/// <summary>
	/// Defaults only; each Show method overwrites these four from GameStats before the payout is
	/// worked out.
	/// </summary>
	protected int _unitsDestroyed = 500;

	protected int _itemDropsMoney = 100;

	protected int _itemDropsGold = 14;

	protected int _repairCost = 500;

	protected void Awake()
	{
		if (RewardVideo != null)
		{
			RewardVideo.onClick.AddListener(OnClick);
		}
	}

	public void ShowMissionFinishScreen(Mission.MissionData missionData)
	{
		if (RewardVideo != null)
		{
			RewardVideo.Interactable = true;
		}
		_missionData = missionData;
		if (CurrentEpisodeText != null)
		{
			CurrentEpisodeText.text = WelbeVel.Singleton<LoadInScenes>.Instance.CurrentCampaign.ToString();
		}
		if (CurrentMissionText != null)
		{
			CurrentMissionText.text = WelbeVel.Singleton<LoadInScenes>.Instance.CurrentMission.ToString();
		}
		// Falls back to difficulty 0 without a LoadInScenes instance, and the plain Difficulty
		// text is shown when the entry has no LocalisedID.
		int difficulty = (WelbeVel.Singleton<LoadInScenes>.Instance != null) ? WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty : 0;
		DifficultyText.text = (string.IsNullOrEmpty(Difficultys[difficulty].LocalisedID) ? Difficultys[difficulty].Difficulty : I2.Loc.ScriptLocalization.Get(Difficultys[difficulty].LocalisedID));
		DifficultyText.color = Difficultys[difficulty].Color;
		_unitsDestroyed = GameStats.Instance.UnitsDestroyed;
		// Pickup totals are floats and are rounded to whole coins, e.g. 99.6 becomes 100.
		_itemDropsMoney = Mathf.RoundToInt(GameStats.Instance.TotalPickedUpCash);
		_itemDropsGold = Mathf.RoundToInt(GameStats.Instance.TotalPickedUpGold);
		_repairCost = GameStats.Instance.DamageCost;
		SetEndScreenResult();
		Time.timeScale = 0f;
	}

	/// <summary>
	/// Same steps as ShowMissionFinishScreen, but it stores special-mission data and shows the
	/// special mission number; while _missionData is unset, a Complete result reads this data's
	/// reward.
	/// </summary>
	public void ShowSpecialMissionFinishScreen(SpecialMission.MissionData missionData)
	{
		if (RewardVideo != null)
		{
			RewardVideo.Interactable = true;
		}
		_specialMissionData = missionData;
		if (CurrentEpisodeText != null)
		{
			CurrentEpisodeText.text = WelbeVel.Singleton<LoadInScenes>.Instance.CurrentCampaign.ToString();
		}
		if (CurrentMissionText != null)
		{
			CurrentMissionText.text = WelbeVel.Singleton<LoadInScenes>.Instance.CurrentSpecialMission.ToString();
		}
		int difficulty = (WelbeVel.Singleton<LoadInScenes>.Instance != null) ? WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty : 0;
		DifficultyText.text = (string.IsNullOrEmpty(Difficultys[difficulty].LocalisedID) ? Difficultys[difficulty].Difficulty : I2.Loc.ScriptLocalization.Get(Difficultys[difficulty].LocalisedID));
		DifficultyText.color = Difficultys[difficulty].Color;
		_unitsDestroyed = GameStats.Instance.UnitsDestroyed;
		_itemDropsMoney = Mathf.RoundToInt(GameStats.Instance.TotalPickedUpCash);
		_itemDropsGold = Mathf.RoundToInt(GameStats.Instance.TotalPickedUpGold);
		_repairCost = GameStats.Instance.DamageCost;
		SetEndScreenResult();
		Time.timeScale = 0f;
	}

	protected virtual void SetEndScreenResult()
	{
		int difficulty = (WelbeVel.Singleton<LoadInScenes>.Instance != null) ? WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty : 0;
		switch (FailType)
		{
		case eFailType.Failed:
			// A failed run pays only pickups and kills less repairs, e.g. 100 pickup cash - 500
			// repair + 500 kills = 100. The sum can go below zero, and then it lowers the balance.
			SetBarStats(UnitsDestroyedBar, 0f, _unitsDestroyed);
			SetBarStats(ItemDropsBar, Speed, _itemDropsMoney, _itemDropsGold);
			SetBarStats(RepairBar, Speed * 2f, _repairCost, 0f, true);
			int failCash = _itemDropsMoney - _repairCost + _unitsDestroyed;
			int failGold = _itemDropsGold;
			SetBarStats(TotalBar, Speed * 3f, failCash, failGold);
			// The old balance is stored before the credit below, so PulseEffect sees a change and
			// can show the old value and then the new one.
			CurrentCurrency.CurrentCashCount = WelbeVel.Singleton<Account>.Instance.SoftCurrency;
			CurrentCurrency.CurrentGoldCount = WelbeVel.Singleton<Account>.Instance.HardCurrency;
			CurrentCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
			CurrentCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();
			WelbeVel.Singleton<Account>.Instance.HardCurrency += failGold;
			WelbeVel.Singleton<Account>.Instance.SoftCurrency += failCash;
			PulseEffect(CurrentCurrency, WelbeVel.Singleton<Account>.Instance.SoftCurrency, WelbeVel.Singleton<Account>.Instance.HardCurrency, Speed * 4f);
			break;
		case eFailType.Complete:
		{
			int softReward;
			int hardReward;
			// Needs data from one of the Show methods; the campaign mission wins when both are
			// set.
			if (_missionData != null)
			{
				_missionReward = _missionData.GetDifficultyReward(difficulty);
				softReward = _missionReward.SoftCurrencyReward;
				hardReward = _missionReward.HardCurrencyReward;
			}
			else
			{
				_specialMissionReward = _specialMissionData.GetDifficultyReward(difficulty);
				softReward = _specialMissionReward.SoftCurrencyReward;
				hardReward = _specialMissionReward.HardCurrencyReward;
			}
			// Daily missions double cash and record that daily slot 1 or 2 is done. They also move
			// Menu into the Upgrades slot and Upgrades into the Replay slot, and hide Replay and
			// Next.
			if (WelbeVel.Singleton<LoadInScenes>.Instance.isDailyMission)
			{
				softReward *= 2;
				if (WelbeVel.Singleton<LoadInScenes>.Instance.dailyMissionNumber == 1)
				{
					SecurePlayerPrefs.SetInt("dailyMission1Completed", 1);
				}
				else if (WelbeVel.Singleton<LoadInScenes>.Instance.dailyMissionNumber == 2)
				{
					SecurePlayerPrefs.SetInt("dailyMission2Completed", 1);
				}
				menuBtn.position = UpgradesBTN.position;
				UpgradesBTN.position = ReplayBTN.position;
				ReplayBTN.gameObject.SetActive(false);
				nextBtn.gameObject.SetActive(false);
			}
			else if (LevelManager.IsLevelCompleted(-1, -1) && !LevelManager.Instance.DidJustComplete())
			{
				softReward /= 2;
				hardReward = 0;
			}
			CurrentCurrency.CashText.text = WelbeVel.Singleton<Account>.Instance.SoftCurrency.ToString();
			CurrentCurrency.GoldText.text = WelbeVel.Singleton<Account>.Instance.HardCurrency.ToString();
			PlayerShipData tankData = WelbeVel.Singleton<Database>.Instance.GetTankData(WelbeVel.Singleton<Account>.Instance.CurrentShipIndex);
			// The extra part of the ship's RewardMultiplier, truncated toward zero: 200 cash at
			// 1.5 gives 100, and at 1.0 gives 0.
			softBonus = (int)(softReward * tankData.RewardMultiplier - softReward);
			hardBonus = (int)(hardReward * tankData.RewardMultiplier - hardReward);
			SetBarStats(MissionRewardBar, 0f, softReward, hardReward);
			SetBarStats(GoldenShipBonus, Speed, softBonus, hardBonus);
			SetBarStats(UnitsDestroyedBar, Speed * 2f, _unitsDestroyed);
			SetBarStats(ItemDropsBar, Speed * 3f, _itemDropsMoney, _itemDropsGold);
			SetBarStats(RepairBar, Speed * 4f, _repairCost, 0f, true);
			// Example: 200 reward + 100 bonus + 50 pickups - 80 repair + 30 kills = 300 cash.
			int totalCash = softReward + softBonus + _itemDropsMoney - _repairCost + _unitsDestroyed;
			int totalGold = hardReward + hardBonus + _itemDropsGold;
			SetBarStats(TotalBar, Speed * 5f, totalCash, totalGold);
			CurrentCurrency.CurrentCashCount = WelbeVel.Singleton<Account>.Instance.SoftCurrency;
			CurrentCurrency.CurrentGoldCount = WelbeVel.Singleton<Account>.Instance.HardCurrency;
			WelbeVel.Singleton<Account>.Instance.HardCurrency += totalGold;
			WelbeVel.Singleton<Account>.Instance.SoftCurrency += totalCash;
			PulseEffect(CurrentCurrency, WelbeVel.Singleton<Account>.Instance.SoftCurrency, WelbeVel.Singleton<Account>.Instance.HardCurrency, Speed * 5f);
			break;
		}
		}
		WelbeVel.Singleton<Account>.Instance.SaveSpecials();
	}

	private bool isReplay(int curMission)
	{
		return true;
	}

	/// <summary>
	/// Counts the cash and gold text from the stored count to the target over Speed seconds after
	/// delay. A missing text skips its tween. invert only changes the cash prefix to "- "; gold
	/// always shows "+ ". With fade, the CanvasGroup is made transparent at once and faded in over
	/// 0.5 s after the same delay.
	/// </summary>
	protected void SetBarStats(StatsBar statsBar, float delay, float cash = 0f, float gold = 0f, bool invert = false, bool fade = true)
	{
		if (statsBar.CashText != null)
		{
			Tween cashTween = DOVirtual.Float(statsBar.CurrentCashCount, cash, Speed, delegate(float a)
			{
				statsBar.CurrentCashCount = a;
				statsBar.CashText.text = (invert ? "- " : "+ ") + Mathf.Round(a);
			});
			_tweenPool.Add(cashTween);
			cashTween.SetUpdate(true);
			cashTween.SetDelay(delay);
		}
		if (statsBar.GoldText != null)
		{
			Tween goldTween = DOVirtual.Float(statsBar.CurrentGoldCount, gold, Speed, delegate(float a)
			{
				statsBar.CurrentGoldCount = a;
				statsBar.GoldText.text = "+ " + Mathf.Round(a);
			});
			goldTween.SetUpdate(true);
			goldTween.SetDelay(delay);
			_tweenPool.Add(goldTween);
		}
		if (statsBar.CanvasGroup != null && fade)
		{
			statsBar.CanvasGroup.alpha = 0f;
			// This fade is not added to _tweenPool, so KillAllTweens leaves it running.
			statsBar.CanvasGroup.DOFade(1f, 0.5f).SetDelay(delay).SetUpdate(true);
		}
	}

	/// <summary>
	/// Punches the icon only when the new balance differs from the stored count. The text shows the
	/// stored value until the punch starts after delay, then switches to the new value. The stored
	/// counts are not changed here, so callers set them to the old balance first.
	/// </summary>
	protected void PulseEffect(StatsBar CurrentCurrency, int newCashCurrency, int newGoldCurrency, float delay)
	{
		if (CurrentCurrency.CashObject != null && newCashCurrency != CurrentCurrency.CurrentCashCount)
		{
			if (CurrentCurrency.CashText != null)
			{
				CurrentCurrency.CashText.text = CurrentCurrency.CurrentCashCount.ToString();
			}
			Tween cashTween = CurrentCurrency.CashObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5).SetDelay(delay).SetUpdate(true)
				.OnStart(delegate
				{
					if (CurrentCurrency.CashText != null)
					{
						CurrentCurrency.CashText.text = newCashCurrency.ToString();
					}
				});
			_tweenPool.Add(cashTween);
		}
		if (CurrentCurrency.GoldObject != null && newGoldCurrency != CurrentCurrency.CurrentGoldCount)
		{
			if (CurrentCurrency.GoldText != null)
			{
				CurrentCurrency.GoldText.text = CurrentCurrency.CurrentGoldCount.ToString();
			}
			Tween goldTween = CurrentCurrency.GoldObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5).SetDelay(delay).SetUpdate(true)
				.OnStart(delegate
				{
					if (CurrentCurrency.GoldText != null)
					{
						CurrentCurrency.GoldText.text = newGoldCurrency.ToString();
					}
				});
			_tweenPool.Add(goldTween);
		}
	}

	protected void OnClick()
	{
		AdvertisingSystem.ADShowAward("4");
	}

	/// <summary>
	/// Kills every pooled count-up and pulse tween and empties the pool; each text keeps the last
	/// value it showed.
	/// </summary>
	public void KillAllTweens()
	{
		foreach (Tween tween in _tweenPool)
		{
			if (tween != null)
			{
				tween.Kill();
			}
		}
		_tweenPool.Clear();
	}

	protected virtual void RewardVideoComplete()
	{
		switch (FailType)
		{
		case eFailType.Failed:
			// A failed result grants GoldReward gold; the pulse compares it against the gold count
			// stored at payout time.
			WelbeVel.Singleton<Account>.Instance.HardCurrency += GoldReward;
			PulseEffect(CurrentCurrency, WelbeVel.Singleton<Account>.Instance.SoftCurrency, WelbeVel.Singleton<Account>.Instance.HardCurrency, 0.2f);
			RewardVideo.Interactable = false;
			break;
		case eFailType.Complete:
			// Resets the stored balance to the current one, so the pulse shows only what the video
			// adds.
			CurrentCurrency.CurrentCashCount = WelbeVel.Singleton<Account>.Instance.SoftCurrency;
			CurrentCurrency.CurrentGoldCount = WelbeVel.Singleton<Account>.Instance.HardCurrency;
			int softReward;
			int hardReward;
			if (_missionReward != null)
			{
				softReward = _missionReward.SoftCurrencyReward;
				hardReward = _missionReward.HardCurrencyReward;
			}
			else
			{
				softReward = _specialMissionReward.SoftCurrencyReward;
				hardReward = _specialMissionReward.HardCurrencyReward;
			}
			// Applies the same daily doubling or replay halving as the first payout, so the video
			// pays the base reward already paid.
			if (WelbeVel.Singleton<LoadInScenes>.Instance.isDailyMission)
			{
				softReward *= 2;
			}
			else if (LevelManager.IsLevelCompleted(-1, -1) && !LevelManager.Instance.DidJustComplete())
			{
				softReward /= 2;
				hardReward = 0;
			}
			// Pays the base reward again and animates the reward row from its shown value to
			// double, e.g. 200 shown becomes 400 while the account gets 200 more. The bonus keeps
			// its single-reward value in the total.
			WelbeVel.Singleton<Account>.Instance.HardCurrency += hardReward;
			WelbeVel.Singleton<Account>.Instance.SoftCurrency += softReward;
			SetBarStats(MissionRewardBar, 0.2f, softReward * 2, hardReward * 2);
			int totalCash = softReward * 2 + softBonus + _itemDropsMoney - _repairCost + _unitsDestroyed;
			int totalGold = hardReward * 2 + hardBonus + _itemDropsGold;
			SetBarStats(TotalBar, Speed, totalCash, totalGold);
			PulseEffect(CurrentCurrency, WelbeVel.Singleton<Account>.Instance.SoftCurrency, WelbeVel.Singleton<Account>.Instance.HardCurrency, Speed * 2f);
			// Turns interaction off so the video reward is not offered twice on this screen.
			RewardVideo.Interactable = false;
			break;
		}
	}
}
