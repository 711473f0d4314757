/*
 * Adds a fixed amount of the chosen currency to the account each time the attached UIButton is
 * clicked.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel;
using UnityEngine.UI;


[RequireComponent(typeof(UIButton))]
public class FreeMoneyButton : MonoBehaviour 
{
	public CurrencyType Type;

	protected UIButton _button;

	public int Amount = 5;


	protected void Awake()
	{
		_button = GetComponent<UIButton>();
		_button.onClick.AddListener(Onclick);
	}

	protected void Onclick()
	{
		AddFreeMoney();
	}

	protected void AddFreeMoney()
	{
		// Nothing is added if no Account instance exists, or if Type is neither hard nor soft
		// currency.
		if (Singleton<Account>.Instance != null)
		{
			switch (Type)
			{
				case CurrencyType.HardCurrency:
					Singleton<Account>.Instance.HardCurrency += Amount;
					break;
				case CurrencyType.SoftCurrency:
					Singleton<Account>.Instance.SoftCurrency += Amount;
					break;
			}
		}
	}
}
