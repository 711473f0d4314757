/*
 * Sells extra wheel spins through in-app purchases and spins the wheel on that purchased count,
 * which is kept in secure prefs under its own key. BuySpins maps a pack size to a product name and
 * records the amount. Purchase subscribes to the IAP manager's events and starts the buy.
 * OnPurchase credits the recorded amount, unsubscribes and saves. OnDisable removes the same two
 * listeners, so a pending purchase stops listening once this component is disabled. After each
 * spin, OnSpinWheelComplete grants the reward, notifies listeners, saves and signals the change.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;

public class PaidSpin : WelbeVel.SpinTheWheel.DailySpin
{
    public PaidSpin()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SpinEffect.SetActive(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        WelbeVel.Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnPurchase);
        WelbeVel.Singleton<IAPManager>.Instance.OnInitializeFail.RemoveListener(OnPurchaseFailed);
    }

    public override void Save(bool doSaveSpin = true)
    {
        // Passes false for doSaveSpin, then writes the purchased count itself through SaveSpin.
        base.Save(false);
        SaveSpin();
    }

    public override void Load(bool doLoadSpin = true)
    {
        base.Load(false);
        LoadSpin();
    }

    public override void SaveSpin()
    {
        SecurePlayerPrefs.SetInt("SpinTheWheel_IAPSpins", _spinCount);
    }

    public override void LoadSpin()
    {
        // Defaults to 0 when nothing has been saved yet.
        _spinCount = SecurePlayerPrefs.GetInt("SpinTheWheel_IAPSpins", 0);
    }

    public override void SpinWheel()
    {
        SpinEffect.SetActive(true);
        base.SpinWheel();
    }

    protected override void OnSpinWheelComplete()
    {

        WheelItems[CurrentItem].PlayWinningEffect();

        if (WheelItems[CurrentItem].ItemName != "Treasure Chest")
        {
            WheelItems[CurrentItem].GetReward();
        }
        else
        {
            // The chest reward is granted 1.5 seconds later. The final true and SetUpdate(true)
            // keep the delay running even while the time scale is 0.
            DOVirtual.DelayedCall(1.5f, () => { WheelItems[CurrentItem].GetReward(); }, true).SetUpdate(true);
        }

        if (TextShakeEffect != null)
        {
            TextShakeEffect.gameObject.SetActive(true);
            TextShakeEffect.SetTextValue(WheelItems[CurrentItem].PopupMessage);
        }

        TweenWheelToMidPoint();

        ItemClaimed(CurrentItem);

        if (SpinWheelComplete != null)
        {
            SpinWheelComplete();
        }

        if (OnSpinComplete != null)
        {
            OnSpinComplete(this);
        }

        Save();

        SpinChanged();
    }

    public void BuySpins(int BuyAmount)
    {
        string ItemName = string.Empty;

        // Stored before the switch, so an amount the switch does not handle still overwrites it
        // even though no purchase starts.
        IAPspinBuyAmount = BuyAmount;

        switch (BuyAmount)
        {
            case 1:
                ItemName = "IAPSpinPack1";
                break;

            case 3:
                ItemName = "IAPSpinPack2";
                break;

            case 5:
                ItemName = "IAPSpinPack3";
                break;

            default:
                break;
        }

        if (ItemName != string.Empty)
        {
            SpinEffect.SetActive(false);
            Purchase(ItemName);
        }
    }

    public void Purchase(string ProductName)
    {
        IAPProduct product = WelbeVel.Singleton<IAPManager>.Instance.GetProduct(ProductName);

        // The product must be an IAPCurrencyProduct; any other type makes this explicit cast
        // throw.
        productToBuy = (BattleShip.IAP.IAPCurrencyProduct)product;

        WelbeVel.Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnPurchase);
        WelbeVel.Singleton<IAPManager>.Instance.OnInitializeFail.AddListener(OnPurchaseFailed);
        WelbeVel.Singleton<IAPManager>.Instance.BuyProduct(product.ID);
    }

    public void OnPurchase(IAPProduct obj)
    {
        // Credits the amount recorded by the latest BuySpins call, for example 3 after
        // IAPSpinPack2.
        SpinCount += IAPspinBuyAmount;

        WelbeVel.Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnPurchase);
        WelbeVel.Singleton<IAPManager>.Instance.OnInitializeFail.RemoveListener(OnPurchaseFailed);

        Save();
    }

    public void OnPurchaseFailed(string PurchaseFailureReason)
    {
        WelbeVel.Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnPurchase);
        WelbeVel.Singleton<IAPManager>.Instance.OnInitializeFail.RemoveListener(OnPurchaseFailed);
    }
}
