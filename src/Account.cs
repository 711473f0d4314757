/*
 * Holds the player's persistent account: hard and soft currency, control settings, the selected
 * ship, faction and commander, unlocked commanders, the flag and the stock of special powers.
 * Awake loads everything from SecurePlayerPrefs and PlayerPrefs, and the control getters call Load
 * themselves if it has not run yet. Most setters persist their value at once and raise OnChanged,
 * while Save rewrites all fields together unless IgnoreSave is set. While enabled, the class
 * answers EventManager requests for control setups and special-power stock, and applies pickups
 * and special-power use to its own state.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;
using WelbeVel;
using WelbeVel.Serialize;

public class Account : Singleton<Account> {
    [Header("Menus")]
    [MenuName]
    public string ShopMenu;

    protected bool _loaded;

    [SerializeField]
    protected int _hardCurrency;
    [SerializeField]
    protected int _softCurrency;
    [SerializeField]
	protected ControlType _rotateControls = ControlType.Touch;
    [SerializeField]
    protected bool _autoaim = true;
    [SerializeField]
    protected float _rotateSensitivity = 0.5f;
    [SerializeField]
	protected ThrottleType _movementControls = ThrottleType.Joystick;

	public const int MaxUpgradeLevel = 5;
	public System.Action OnChanged;

	
	protected int _currentShipIndex = 0;
	public int HardCurrency {
		get { return _hardCurrency; }
		// Every change, including additions from pickups, is written to SecurePlayerPrefs at once
		// and raises OnChanged.
		set { _hardCurrency = value; SecurePlayerPrefs.SetInt("HardCurrency", _hardCurrency); AccountChanged(); }
	}

	public int SoftCurrency {
		get { return _softCurrency; }
		set { _softCurrency = value; SecurePlayerPrefs.SetInt("SoftCurrency", _softCurrency); AccountChanged(); }
	}

	public bool CanShowAd
    {
		// A missing key reads as 1, so ads are allowed until something sets this to false.
		get { return SecurePlayerPrefs.GetInt("CanShowAd",1) == 1; }
		set { SecurePlayerPrefs.SetInt("CanShowAd", value ?1:0); }
    }

	public bool IgnoreSave { get; set; }

	/// <summary>
	/// Can the player turn using the buttons?
	/// </summary>
	public ControlType RotateControls {
		// Reading any control setting before Load has run triggers Load first.
		get { if (!_loaded) Load(); return _rotateControls; }
		set { _rotateControls = value; PlayerPrefs.SetInt("RotateControls", (int)_rotateControls); AccountChanged(); }
	}

    /// <summary>
    /// is the ai being used
    /// </summary>
    public bool AutoAim {
        get { if (!_loaded) Load(); return _autoaim; }
        set { _autoaim = value; PlayerPrefs.SetInt("AutoAim", _autoaim ? 1 : 0); AccountChanged(); }
    }

    /// <summary>
    /// The sensitivity of the input for joysticks
    /// </summary>
    public float RotateSensitivity {
        get { if (!_loaded) Load(); return _rotateSensitivity; }
        set { _rotateSensitivity = value; print("Sensitivity saved: " + _rotateSensitivity); PlayerPrefs.SetFloat("RotateSensitivity", _rotateSensitivity); AccountChanged(); }
    }

	/// <summary>
	/// How should the player control speed?
	/// </summary>
	public ThrottleType MovementControls {
		get { if (!_loaded) Load(); return _movementControls; }
		set { _movementControls = value; PlayerPrefs.SetInt("MovementControls", (int)_movementControls); AccountChanged(); }
	}
	
	/// <summary>
	/// The setter only raises OnChanged. The index reaches storage through SaveShipIndex or Save.
	/// </summary>
	public int CurrentShipIndex
	{
		get { return _currentShipIndex; }
		set { _currentShipIndex = value; AccountChanged(); }
	}

    protected override void Awake()
    {
        base.Awake();
		IgnoreSave = false;
		Load();
    }
    protected int _currentFactionIndex = 0;
    /// <summary>
    /// Persisted by its own setter and read back in Load. It is not written by Save and is not
    /// announced through OnChanged.
    /// </summary>
    public int CurrentFactionIndex
    {
        get { return _currentFactionIndex; }
        set { _currentFactionIndex = value; PlayerPrefs.SetInt("CurrentFactionIndex", _currentFactionIndex);  }
	}
	protected int _currentCommandorIndex = 0;

	public int CurrentCommandorIndex {
        get { return _currentCommandorIndex; }

        // Only a different value is stored and announced, so assigning the current index does
        // nothing.
        set { if (_currentCommandorIndex != value)
            {
                _currentCommandorIndex = value; SecurePlayerPrefs.SetInt("CurrentCommandorIndex", _currentCommandorIndex);
                AccountChanged();
            }
        }
    }

    protected List<int> _unlockedCommandors = new List<int>();

    protected string _currentFlag;

    /// <summary>
    /// Kept in memory only. Save writes it, and Load restores it with "Default" when nothing was
    /// stored.
    /// </summary>
    public string CurrentFlag {
        get { return _currentFlag; }
        set {
            if (_currentFlag != value)
            {
                _currentFlag = value;
            }
        }
    }

    /// <summary>
    /// These subscriptions are mirrored exactly in OnDisable, so a disabled Account stops reacting
    /// to pickups, special-power use and control requests.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnMovementControlSetup += EventManager_OnRequestMovementControls;
        EventManager.OnMovementSetupChanged += EventManager_OnMovementControlsChanged;
        EventManager.OnRequestRotateControlSetup += EventManager_OnRequestRotateControlSetup;
        EventManager.OnRotateControlSetupChanged += EventManager_OnRotateControlSetupChanged;
        EventManager.OnPickup += EventManager_OnPickup;
        EventManager.OnSpecialClick += EventManager_OnSpecialClicked;
        EventManager.OnRequestSpecialAmount += EventManager_OnRequestSpecialAmount;

    }

    private void OnDisable()
    {
        EventManager.OnMovementControlSetup -= EventManager_OnRequestMovementControls;
        EventManager.OnMovementSetupChanged -= EventManager_OnMovementControlsChanged;
        EventManager.OnRequestRotateControlSetup -= EventManager_OnRequestRotateControlSetup;
        EventManager.OnRotateControlSetupChanged -= EventManager_OnRotateControlSetupChanged;
        EventManager.OnPickup -= EventManager_OnPickup;
        EventManager.OnSpecialClick -= EventManager_OnSpecialClicked;
        EventManager.OnRequestSpecialAmount -= EventManager_OnRequestSpecialAmount;
    }
    /// <summary>
    /// Attempt to purchase an item for a specific value and currency.
    /// If wallet contains enough to cover the cost if will return a true.
    /// If it does return true it will deduct the amount from the wallet.
    /// </summary>
    public virtual bool PurchaseItem(int value, CurrencyType currencyType)
    {
		// Funds are read through Account.Instance. Example: 100 funds and a cost of 150 give -50,
		// so the purchase fails. A cost of 30 goes through the currency setter and leaves 70,
		// which is saved and raises OnChanged.
		int funds = (currencyType == CurrencyType.Hard) ? Account.Instance.HardCurrency : Account.Instance.SoftCurrency;

		// Not enough money!
		if ((funds - value) < 0)
		{
            //广告
            AdvertisingSystem.ADShowNative();
            // After requesting a native ad on failure, hard currency opens the shop menu and
            // selects index 0 on its UISwitchMenu. Soft currency instead shows an OK message box
            // in Chinese or English, chosen by LanguageManager.
            Debug.Log("无法购买");

            if (currencyType == CurrencyType.Hard)
			{
				var shopMenu = MenuManager.Instance.OpenMenu(ShopMenu, false, true);

				if (shopMenu.MenuRect != null)
				{
					var menu = shopMenu.MenuRect.GetComponent<UISwitchMenu>();
					menu.SetSelection(0);
				}
			}
            else
            {
                string Message = LanguageManager.mLanguage == LanguageType.Chinese ? "金币不足,无法购买" : "You don't have enough Cash for this purchase.";
                string Title = LanguageManager.mLanguage == LanguageType.Chinese ? "存款不足"  : "Insufficient Funds";

                MenuManager.Instance.MessageBox(Message, Title,
						type: MessageType.Okay);
            }

            return false;
		}
		else
		{
			if (currencyType == CurrencyType.Hard)
				HardCurrency = Mathf.Max(Account.Instance.HardCurrency - value, 0);
			else
				SoftCurrency = Mathf.Max(Account.Instance.SoftCurrency - value, 0);

			return true;
		}
	}

	public void UnlockCommandor(int index)
	{
		// Duplicate indices are ignored, but OnChanged and Save run either way.
		if (!_unlockedCommandors.Contains(index))
			_unlockedCommandors.Add(index);

        AccountChanged();
        Save();
    }

	public bool ContainsCommandor(int index)
	{
		return _unlockedCommandors.Contains(index);
	}

	#region EventBindings
    private void EventManager_OnPickup(PickupType pickup, float amount)
    {
		// The int cast truncates toward zero, so a pickup of 2.9 adds 2.
		if (pickup == PickupType.Gold)
			HardCurrency += (int)amount;

		if (pickup == PickupType.Cash)
			SoftCurrency += (int)amount;
    }

    /// <summary>
    /// Load fills this with one entry per SpecialType value. The handlers index it directly, so a
    /// missing key throws KeyNotFoundException.
    /// </summary>
    public Dictionary<SpecialType, int> SpecialPowerAmounts = new Dictionary<SpecialType, int>();

    private void EventManager_OnRequestSpecialAmount(System.Action<SpecialType, int> cb)
    {
        // Reports each special power's stock to the callback, one call per enum value. Casting the
        // loop index assumes SpecialType values run from 0 upward without gaps.
        for (int i = 0; i < System.Enum.GetValues(typeof(SpecialType)).Length; i++)
        {
            cb((SpecialType)i, SpecialPowerAmounts[(SpecialType)i]);
        }
    }

    private void EventManager_OnSpecialClicked(SpecialType special, int amount)
    {
        // The Flamethrower on the tank whose ID is UK_Crocodile is announced as used without
        // spending any stock.
        if(special == SpecialType.Flamethrower && Database.Instance.Tanks[CurrentShipIndex].ID == "UK_Crocodile")
        {
            EventManager.SpecialUsed(special, amount);
            return;
        }

        // Otherwise stock is spent only for a positive amount while some remains. Example: stock 2
        // and amount 3 leave 0, and SpecialUsed still reports 3.
        if (amount > 0 && SpecialPowerAmounts[special] > 0)
        {
            SpecialPowerAmounts[special] = System.Math.Max(SpecialPowerAmounts[special]-amount, 0);
            EventManager.SpecialUsed(special, amount);
            AccountChanged();
        }
    }

    private void EventManager_OnRequestMovementControls(System.Action<int> cb)
    {
		cb((int)_movementControls);
    }

    /// <summary>
    /// Writes the field directly, bypassing the property setter, then persists everything through
    /// Save.
    /// </summary>
    private void EventManager_OnMovementControlsChanged(int controls)
    {
		_movementControls = (ThrottleType)controls;
        Save();
    }

    private void EventManager_OnRequestRotateControlSetup(System.Action<int> cb)
    {
        cb((int)RotateControls);
    }

    private void EventManager_OnRotateControlSetupChanged(int controls)
    {
		// The property setter already stores the value and raises OnChanged before Save rewrites
		// all settings.
		RotateControls = (ControlType)controls;
        Save();
    }

    #endregion

	/// <summary>
	/// Writes only the special-power stock, one SecurePlayerPrefs int per SpecialType keyed by its
	/// name. Unlike Save, it does not check IgnoreSave.
	/// </summary>
	public void SaveSpecials()
	{
		for (int i = 0; i < System.Enum.GetValues(typeof(SpecialType)).Length; i++)
		{
			SecurePlayerPrefs.SetInt(((SpecialType)i).ToString(), SpecialPowerAmounts[(SpecialType)i]);
		}
	}

    public void Save()
    {
		// When IgnoreSave is true nothing is written, including the special-power stock.
		if (IgnoreSave)
			return;

        PlayerPrefs.SetInt("RotateControls", (int)RotateControls);
        PlayerPrefs.SetInt("AutoAim", _autoaim ? 1 : 0);
        PlayerPrefs.SetFloat("RotateSensitivity", RotateSensitivity);
        PlayerPrefs.SetInt("MovementControls", (int)MovementControls);
        SecurePlayerPrefs.SetInt("HardCurrency", _hardCurrency);
        SecurePlayerPrefs.SetInt("SoftCurrency", _softCurrency);
        SecurePlayerPrefs.SetInt("CurrentShipIndex", CurrentShipIndex);
        SecurePlayerPrefs.SetInt("CurrentCommandorIndex", _currentCommandorIndex);
        // Unlocked commanders are stored as an XML string and rebuilt the same way in Load.
        SecurePlayerPrefs.SetString("UnlockedCommandors", _unlockedCommandors.XmlSerializeToString());
        SecurePlayerPrefs.SetString("CurrentFlag", _currentFlag);

        for (int i = 0; i < System.Enum.GetValues(typeof(SpecialType)).Length; i++)
        {
            SecurePlayerPrefs.SetInt(((SpecialType)i).ToString(), SpecialPowerAmounts[(SpecialType)i]);
        }

        ZPlayerPrefs.Save();
    }

    public void Load()
    {
		// Set first so that the control getters, which call Load while this flag is false, do not
		// load again.
		_loaded = true;
        // Control settings go through their property setters, so loading also writes them back to
        // PlayerPrefs and raises OnChanged four times.
        RotateControls = (ControlType)PlayerPrefs.GetInt("RotateControls", (int)ControlType.Touch);
        AutoAim = PlayerPrefs.GetInt("AutoAim", 1) == 1 ? true : false;
        RotateSensitivity = PlayerPrefs.GetFloat("RotateSensitivity", 0.5f);
		MovementControls = (ThrottleType)PlayerPrefs.GetInt("MovementControls", (int)ThrottleType.Neutral);
        _hardCurrency = SecurePlayerPrefs.GetInt("HardCurrency", 0);
        _softCurrency = SecurePlayerPrefs.GetInt("SoftCurrency", 0);
        _currentShipIndex = SecurePlayerPrefs.GetInt("CurrentShipIndex", 0);
        _currentCommandorIndex = SecurePlayerPrefs.GetInt("CurrentCommandorIndex", 0);
        // If deserialization returns null, an empty list is used instead.
        _unlockedCommandors = SecurePlayerPrefs.GetString("UnlockedCommandors", string.Empty).XmlDeserializeFromString<List<int>>() ?? new List<int>();
        _currentFactionIndex = PlayerPrefs.GetInt("CurrentFactionIndex", 0);
		_currentFlag = SecurePlayerPrefs.GetString("CurrentFlag", "Default");

        for (int i = 0; i < System.Enum.GetValues(typeof(SpecialType)).Length; i++)
        {
            // Add throws on an existing key, so this loop expects the dictionary to hold no
            // SpecialType entries yet.
            SpecialPowerAmounts.Add((SpecialType)i, SecurePlayerPrefs.GetInt(((SpecialType)i).ToString(), 0));
        }
    }

    /// <summary>
    /// Persists only the ship index, which its property setter does not store.
    /// </summary>
    public void SaveShipIndex()
    {
		SecurePlayerPrefs.SetInt("CurrentShipIndex", _currentShipIndex);
	}

	/// <summary>
	/// Raises OnChanged if anything is subscribed. The setters, purchases, unlocks and
	/// special-power handlers all route through here.
	/// </summary>
	public void AccountChanged()
	{
		if (OnChanged != null)
			OnChanged();
	}
}
