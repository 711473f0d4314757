using System;
using System.Linq;
using GeneralMenus;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using Xunit;

public class WalletTests : TestHost
{
    /// <summary>
    /// ShopMenu must match the "Shop" MenuInfo name, so being short of gold opens that menu.
    /// </summary>
    static Account MakeAccount() { return MakeUi<Account>(a => a.ShopMenu = "Shop"); }

    static PurchaseSpecialPower MakePurchase(int price, CurrencyType currency)
    {
        return MakeUi<PurchaseSpecialPower>(p =>
        {
            p.SpecialType = SpecialType.Airstrike;
            p.PowerUpAmount = 2;
            p.currencyType = currency;
            p.Price = price;
        });
    }

    static int AdCalls() { return AndroidJavaObject.Calls.Count(c => c.Method == "ADShowNative"); }

    [Fact]
    public void PurchaseSpendsCashAddsChargesAndANewAccountReadsThemBack()
    {
        SecurePlayerPrefs.SetInt("SoftCurrency", 500);
        SecurePlayerPrefs.SetInt("Airstrike", 1);
        var account = MakeAccount();
        var cash = MakeUi<Text>();
        MakeUi<CurrencyUI>(u => { u.Currency = CurrencyType.SoftCurrency; u.CurrencyText = cash; });
        var charges = MakeUi<Text>();
        var note = MakeUi<SpecialPowerNotification>(n => { n.SpecialType = SpecialType.Airstrike; n.NotificationText = charges; });
        var buy = MakePurchase(200, CurrencyType.SoftCurrency);
        // Advances the loop once so the freshly made components have started before the click.
        EngineLoop.Step(0.1f);

        Click(buy);

        // 500 - 200 = 300 cash, and 1 + 2 = 3 Airstrike charges, since the purchase grants
        // PowerUpAmount 2.
        Assert.Equal(300, account.SoftCurrency);
        Assert.Equal(3, account.SpecialPowerAmounts[SpecialType.Airstrike]);
        // The purchase saves to the prefs at once, without a later step.
        Assert.Equal(300, ZPlayerPrefs.GetInt("SoftCurrency"));
        Assert.Equal(3, ZPlayerPrefs.GetInt("Airstrike"));
        Assert.Equal(WelbeVel.Utility.UtilityFunctions.ConvertToMoney(300), cash.text);
        Assert.Equal("3", charges.text);
        Assert.Equal(note.NormalColor, charges.color);

        // Destroy is deferred in Unity, so the step below lets it complete before the next Account
        // is created.
        UnityEngine.Object.Destroy(account.gameObject);
        EngineLoop.Step(0.1f);
        var next = MakeAccount();

        // The new Account replaces the destroyed one as the instance and reads back the saved 300
        // and 3.
        Assert.Same(next, Account.Instance);
        Assert.Equal(300, next.SoftCurrency);
        Assert.Equal(3, next.SpecialPowerAmounts[SpecialType.Airstrike]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ShortOfCashShowsAMessageAndShortOfGoldOpensTheShopOnItsFirstTab()
    {
        SecurePlayerPrefs.SetInt("SoftCurrency", 100);
        SecurePlayerPrefs.SetInt("HardCurrency", 10);
        var account = MakeAccount();
        var tabs = new[] { new GameObject("Tab0", typeof(RectTransform)), new GameObject("Tab1", typeof(RectTransform)) };
        var shop = new GameObject("Shop", typeof(RectTransform));
        // Shop and message box start hidden, so the activeSelf checks show what each click opened.
        shop.SetActive(false);
        var switcher = shop.AddComponent<UISwitchMenu>();
        switcher.Menus = tabs.Select(t => (RectTransform)t.transform).ToArray();
        // Starting on tab 1 makes the later check for index 0 prove that opening the shop resets
        // the tab.
        SetField(switcher, "selectedIndex", 1);
        var box = new GameObject("MessageBox", typeof(RectTransform));
        box.SetActive(false);
        Text title = MakeUi<Text>(), message = MakeUi<Text>();
        var menus = MakeUi<MenuManager>(m =>
        {
            m.Menus.Add(new MenuInfo { Name = "Shop", MenuRect = (RectTransform)shop.transform });
            m.Menus.Add(new MenuInfo { Name = "MessageBox", MenuRect = (RectTransform)box.transform });
            m.MessageBoxTitle = title;
            m.MessageBoxText = message;
        });
        var buyWithCash = MakePurchase(200, CurrencyType.SoftCurrency);
        var buyWithGold = MakePurchase(20, CurrencyType.HardCurrency);
        EngineLoop.Step(0.1f);

        LanguageManager.mLanguage = Language.English;
        Click(buyWithCash);

        // Each purchase click makes one native ad call, failed ones included; three clicks give 3
        // below.
        Assert.Equal(1, AdCalls());
        Assert.True(box.activeSelf);
        Assert.Equal("You don't have enough Cash for this purchase.", message.text);
        Assert.Equal("Insufficient Funds", title.text);
        Assert.False(shop.activeSelf);

        // The message text follows the language current at click time.
        LanguageManager.mLanguage = Language.Chinese;
        Click(buyWithCash);
        Assert.Equal("金币不足,无法购买", message.text);
        Assert.Equal("存款不足", title.text);

        Click(buyWithGold);

        Assert.Equal(3, AdCalls());
        Assert.True(shop.activeSelf);
        Assert.Equal(0, switcher.SelectedIndex);
        Assert.True(tabs[0].activeSelf);
        Assert.False(tabs[1].activeSelf);
        // Failed purchases leave the balances and charges unchanged.
        Assert.Equal(100, account.SoftCurrency);
        Assert.Equal(10, account.HardCurrency);
        Assert.Equal(0, account.SpecialPowerAmounts[SpecialType.Airstrike]);
        Assert.Equal(100, ZPlayerPrefs.GetInt("SoftCurrency"));
        Assert.Equal(0, ZPlayerPrefs.GetInt("Airstrike"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FirstRunGivesTheDefaults()
    {
        var account = MakeAccount();

        Assert.Equal(0, account.HardCurrency);
        Assert.Equal(0, account.SoftCurrency);
        Assert.True(account.AutoAim);
        Assert.Equal(ControlType.Touch, account.RotateControls);
        Assert.Equal(ThrottleType.Neutral, account.MovementControls);
        Assert.Equal(0.5f, account.RotateSensitivity);
        Assert.Equal("Default", account.CurrentFlag);
        foreach (SpecialType type in Enum.GetValues(typeof(SpecialType)))
            Assert.Equal(0, account.SpecialPowerAmounts[type]);
        // First run also writes the defaults to plain PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("RotateControls"));
        Assert.Equal(1, PlayerPrefs.GetInt("AutoAim"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("RotateSensitivity"));
        Assert.Equal(1, PlayerPrefs.GetInt("MovementControls"));
    }

    [Fact]
    public void PickupsAndTheFreeMoneyClickAddAndSaveAtOnce()
    {
        var account = MakeAccount();
        var free = MakeUi<FreeMoneyButton>(f => { f.Type = CurrencyType.HardCurrency; f.Amount = 5; });

        // A pickup of 2.9 gold is saved as 2, so the fraction is dropped.
        EventManager.Pickup(PickupType.Gold, 2.9f);
        Assert.Equal(2, ZPlayerPrefs.GetInt("HardCurrency"));
        EventManager.Pickup(PickupType.Cash, 40f);
        Assert.Equal(40, ZPlayerPrefs.GetInt("SoftCurrency"));
        Click(free);

        // 2 from the pickup plus the free 5 gives 7.
        Assert.Equal(7, account.HardCurrency);
        Assert.Equal(7, ZPlayerPrefs.GetInt("HardCurrency"));
        Assert.Equal(40, account.SoftCurrency);
    }

    [Fact]
    public void GoldPriceIsChargedInGold()
    {
        SecurePlayerPrefs.SetInt("HardCurrency", 50);
        SecurePlayerPrefs.SetInt("SoftCurrency", 1000);
        var account = MakeAccount();

        Click(MakePurchase(20, CurrencyType.HardCurrency));

        // 50 - 20 = 30 gold, cash stays at 1000, and 0 + 2 = 2 charges.
        Assert.Equal(30, account.HardCurrency);
        Assert.Equal(1000, account.SoftCurrency);
        Assert.Equal(2, account.SpecialPowerAmounts[SpecialType.Airstrike]);
    }

    [Fact]
    public void PlainPrefsValueIsReadAndCopiedIntoSecurePrefs()
    {
        // Only plain PlayerPrefs is seeded here. The Account reads that value and copies it into
        // the secure prefs.
        PlayerPrefs.SetInt("SoftCurrency", 700);

        Assert.Equal(700, MakeAccount().SoftCurrency);
        Assert.True(ZPlayerPrefs.HasKey("SoftCurrency"));
        Assert.Equal(700, ZPlayerPrefs.GetInt("SoftCurrency"));
    }

    [Fact]
    public void UnlockedCommandorIsKeptForTheNextAccount()
    {
        var account = MakeAccount();
        account.UnlockCommandor(3);
        UnityEngine.Object.Destroy(account.gameObject);
        EngineLoop.Step(0.1f);

        var next = MakeAccount();

        Assert.True(next.ContainsCommandor(3));
        Assert.False(next.ContainsCommandor(2));
    }
}
