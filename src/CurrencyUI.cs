/*
 * Keeps a text showing one account currency up to date by subscribing to Account.OnChanged while
 * enabled and refreshing once on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Utility;

public class CurrencyUI : MonoBehaviour
{
    public CurrencyType Currency;
    public Text CurrencyText;

    protected void OnEnable()
    {
        Account account = Account.Instance;
        account.OnChanged += OnChanged;
        OnChanged();
    }

    protected void OnDisable()
    {
        Account account = Account.Instance;
        account.OnChanged -= OnChanged;
    }

    protected void OnChanged()
    {
        if (CurrencyText != null)
        {
            CurrencyText.text = GetCurrency(Currency);
        }
    }

    protected string GetCurrency(CurrencyType currency)
    {
        if (currency == CurrencyType.HardCurrency)
        {
            return Account.Instance.HardCurrency.ToString();
        }
        else if(currency == CurrencyType.SoftCurrency)
        {
            // Soft currency goes through the money formatter, while hard currency is shown as a
            // plain integer string.
            return UtilityFunctions.ConvertToMoney(Account.Instance.SoftCurrency);
        }

        // Any other currency type shows "0".
        return 0.ToString();
    }
}
