using System.Collections.Generic;
using System.Linq;
using BattleShip.IAP;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.SpinTheWheel;
using Xunit;

public class SpinTests : TestHost
{
    /// <summary>
    /// Keys under which the free and bought spin counts are stored.
    /// </summary>
    const string FreeKey = "SpinTheWheel_SpinCount", BoughtKey = "SpinTheWheel_IAPSpins";

    // The wheel screen's store: Account and IAPManager over an IAPInfo listing the three spin packs.
    static IAPManager Store()
    {
        var info = ScriptableObject.CreateInstance<IAPInfo>();
        info.IAPProducts = new[] { "IAPSpinPack1", "IAPSpinPack2", "IAPSpinPack3" }.Select(id =>
        {
            var p = ScriptableObject.CreateInstance<IAPCurrencyProduct>();
            p.ID = id;
            p.ProductGroup = "";
            return (IAPProduct)p;
        }).ToArray();
        // Registered before the managers are made so the product list is in place when they start.
        Resources.Register("WelbeVel/IAP", info);
        Make<Account>("Account");
        return Make<IAPManager>("IAP");
    }

    static T Wheel<T>(string prize, int amount, int items = 4) where T : DailySpin
    {
        return Make<T>("Wheel", w =>
        {
            w.Wheel = new GameObject("Disc").transform;
            w.WheelItems = Enumerable.Range(0, items).Select(i =>
            {
                var item = Child<WheelItem>(w.transform, "Item" + i);
                item.ItemName = prize;
                item.Amount = amount;
                item.WinningEffect = new GameObject("Win");
                // Starts hidden so the test can see the winning item's effect switch on.
                item.WinningEffect.SetActive(false);
                return item;
            }).ToArray();
            w.SpinEffect = new GameObject("SpinEffect");
            var shake = new GameObject("Popup");
            // The popup starts hidden and shows when the prize is paid.
            shake.SetActive(false);
            w.TextShakeEffect = shake.AddComponent<TextShakeEffect>();
            w.TextShakeEffect.Text = Child<Text>(shake.transform, "Text");
        });
    }

    [Fact]
    public void BoughtSpinTurnsTheWheelAndPaysThePrize()
    {
        Store();
        Account.Instance.SoftCurrency = 100;
        var wheel = Wheel<PaidSpin>("Cash", 500);
        int completed = 0;
        var completedBy = new List<DailySpin>();
        wheel.SpinWheelComplete = () => completed++;
        wheel.OnSpinComplete = w => completedBy.Add(w);

        // A successful pack purchase turns the spin effect off.
        wheel.BuySpins(3);
        Assert.False(wheel.SpinEffect.activeSelf);
        Assert.Equal(3, SecurePlayerPrefs.GetInt(BoughtKey));

        wheel.SpinWheel();
        Assert.True(wheel.SpinEffect.activeSelf);
        // Stops 0.1s before the spin ends, so no prize is paid yet.
        EngineLoop.RunFor(wheel.SpinDuration - 0.1f, 0.02f);
        Assert.Equal(100, Account.Instance.SoftCurrency);
        EngineLoop.RunFor(0.2f, 0.02f);

        var item = wheel.WheelItems[wheel.CurrentItem];
        Assert.True(item.WinningEffect.activeSelf);
        // The payout is stored: 100 starting currency + 500 prize = 600.
        Assert.Equal(600, SecurePlayerPrefs.GetInt("SoftCurrency"));
        Assert.True(wheel.TextShakeEffect.gameObject.activeSelf);
        Assert.Equal(item.PopupMessage, wheel.TextShakeEffect.Text.text);
        Assert.Equal(1, completed);
        Assert.Equal(new DailySpin[] { wheel }, completedBy);
        // One bought spin is used: 3 - 1 = 2.
        Assert.Equal(2, SecurePlayerPrefs.GetInt(BoughtKey));
        wheel.gameObject.SetActive(false);
        // A fresh wheel reads the stored count, so the 2 remaining spins carry over.
        Assert.Equal(2, Wheel<PaidSpin>("Cash", 500).SpinCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OnlyPacksOfOneThreeOrFiveAddSpinsAndEachPurchaseAddsOnce()
    {
        var iap = Store();
        var wheel = Wheel<PaidSpin>("Cash", 500);
        var bought = new List<string>();
        iap.OnPurchase.AddListener(p => bought.Add(p.ID));

        // Two is not a pack size: nothing is bought, no spins are added and the spin effect stays
        // on.
        wheel.BuySpins(2);
        Assert.Equal(0, wheel.SpinCount);
        Assert.DoesNotContain(iap.GetAllProducts(), p => p.IsPurchased);
        Assert.True(wheel.SpinEffect.activeSelf);

        wheel.BuySpins(3);
        // A pack bought straight through the store adds no wheel spins, so the count stays 3.
        iap.BuyProduct("IAPSpinPack1");
        Assert.Equal(3, SecurePlayerPrefs.GetInt(BoughtKey));
        Assert.Equal(new[] { "IAPSpinPack2", "IAPSpinPack1" }, bought);

        // The same pack can be bought again: 3 + 3 = 6.
        wheel.BuySpins(3);
        Assert.Equal(6, SecurePlayerPrefs.GetInt(BoughtKey));
    }

    [Fact]
    public void SpinWithoutSpinsIsRefused()
    {
        Store();
        var wheel = Wheel<PaidSpin>("Cash", 500);
        int completed = 0;
        wheel.SpinWheelComplete = () => completed++;

        // With no bought spins the spin is refused: no completion callback, no payout and the
        // count stays 0.
        wheel.SpinWheel();
        EngineLoop.RunFor(wheel.SpinDuration + 1f, 0.1f);

        Assert.Equal(0, completed);
        Assert.Equal(0, Account.Instance.SoftCurrency);
        Assert.Equal(0, SecurePlayerPrefs.GetInt(BoughtKey));
    }

    [Fact]
    public void TreasureChestPaysOneAndAHalfSecondsAfterTheWheelStopsEvenWithTimeStopped()
    {
        Store();
        SecurePlayerPrefs.SetInt(BoughtKey, 1);
        var wheel = Wheel<PaidSpin>("Treasure Chest", 500, items: 1);
        // With time stopped, the spin and the prize delay still run.
        Time.timeScale = 0f;

        wheel.SpinWheel();
        EngineLoop.RunFor(wheel.SpinDuration + 0.1f, 0.02f);
        Assert.True(wheel.TextShakeEffect.gameObject.activeSelf);
        // 1.4s after the stop the chest has not paid. The next 0.2s passes 1.5s and the chest
        // pays.
        EngineLoop.RunFor(1.3f, 0.02f);
        Assert.Equal(0, Account.Instance.SoftCurrency);
        EngineLoop.RunFor(0.2f, 0.02f);
        Assert.Equal(500, Account.Instance.SoftCurrency);
    }

    [Fact]
    public void FreeAndBoughtSpinsKeepTheirOwnCounts()
    {
        Store();
        var free = Wheel<DailySpin>("Cash", 500);
        // With nothing stored, the free wheel starts with 2 spins.
        Assert.Equal(2, free.SpinCount);
        free.SpinWheel();
        Assert.Equal(1, SecurePlayerPrefs.GetInt(FreeKey));
        // A free spin never creates the bought-spin key.
        Assert.False(ZPlayerPrefs.HasKey(BoughtKey));

        SecurePlayerPrefs.SetInt(BoughtKey, 3);
        var paid = Wheel<PaidSpin>("Cash", 500);
        paid.SpinWheel();
        Assert.Equal(2, SecurePlayerPrefs.GetInt(BoughtKey));
        Assert.Equal(1, SecurePlayerPrefs.GetInt(FreeKey));
    }

    [Fact]
    public void MenuGlowShowsWhileFreeOrBoughtSpinsRemain()
    {
        bool Glow()
        {
            // A fresh glow each time, which reads the counts on its first step.
            var glow = Make<DailySpinGlow>("WheelButton", g => g.Glow = new GameObject("Glow"));
            EngineLoop.Step(0.02f);
            return glow.Glow.activeSelf;
        }

        Assert.True(Glow());
        SecurePlayerPrefs.SetInt(FreeKey, 0);
        SecurePlayerPrefs.SetInt(BoughtKey, 0);
        Assert.False(Glow());
        SecurePlayerPrefs.SetInt(BoughtKey, 1);
        Assert.True(Glow());
    }
}
