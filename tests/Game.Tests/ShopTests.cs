/*
 * Drives the in-app purchase shop through the test engine loop. Each fact builds an IAPInfo from
 * product and special-offer assets and registers it at the resource path the shop loads. It then
 * creates Account, MenuManager and IAPManager, steps the loop, and checks what the buttons show
 * and what a purchase grants. Purchases are completed by calling a button's BuyTank_CallBack or
 * IAPManager.BuyProduct directly, and grants are read back from SecurePlayerPrefs, PlayerPrefs and
 * Account. Daily-offer facts either let the offer start fresh on today's weekday or first seed its
 * saved index and data with SavedOffer, always before Shop runs, and several read offer state
 * right after Shop without stepping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BattleShip.IAP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;
using WelbeVel.IAP.SpecialOffers.UI;
using WelbeVel.IAP.UI;
using WelbeVel.Serialize;
using WelbeVel.TimeHelper;
using WelbeVel.UI;
using Xunit;

public class ShopTests : TestHost
{
    /// <summary>
    /// Set by every Shop call to the message box's title and text, where purchase results and store
    /// errors are written.
    /// </summary>
    Text boxTitle, boxText;

    /// <summary>
    /// The product's title is its ID and its group is empty, and the 1x1 sprite gives listed
    /// buttons an image. With showUI false the product stays out of the auto-built list: the first
    /// fact lists cash and gold, but not noads or ship_b.
    /// </summary>
    static T Product<T>(string id, float price = 0f, bool showUI = true) where T : DefaultProduct
    {
        var p = ScriptableObject.CreateInstance<T>();
        p.ID = id;
        p.ProductGroup = "";
        p.Titel = id;
        p.Price = price;
        p.ShowUI = showUI;
        p.Sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        return p;
    }

    // The shop scene: Account, the menus' message box, and IAPManager (+ IAPMessage) over the
    // IAPInfo registered at Resources "WelbeVel/IAP".
    IAPManager Shop(params ScriptableObject[] items)
    {
        // Products and offers are split by type out of the one argument list, so a single call can
        // hold both; anything that is neither is dropped.
        var info = ScriptableObject.CreateInstance<IAPInfo>();
        info.IAPProducts = items.OfType<IAPProduct>().ToArray();
        info.SpecialOffers = items.OfType<SpecialOfferBase>().ToArray();
        // Registered before IAPManager is created.
        Resources.Register("WelbeVel/IAP", info);
        Make<Account>("Account");
        Make<MenuManager>("Menus", m =>
        {
            // The fields are assigned in the same lambda, so later asserts read the box this shop
            // writes to.
            m.MessageBoxTitle = boxTitle = Child<Text>(m.transform, "Title");
            m.MessageBoxText = boxText = Child<Text>(m.transform, "Text");
        });
        return Make<IAPManager>("IAP", m => m.gameObject.AddComponent<IAPMessage>());
    }

    // A prefab: active itself, kept under an inactive holder so it never wakes.
    static GameObject ButtonPrefab(IAPButton.ButtonState state)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var root = new GameObject("ShopButton", typeof(RectTransform));
        root.transform.SetParent(holder.transform);
        var button = root.AddComponent<IAPButtonDefault>();
        button.TitleText = Child<Text>(root.transform, "Title");
        button.PriceText = Child<Text>(root.transform, "Price");
        button.Image = Child<Image>(root.transform, "Image");
        button.ProductPurchaseState = state;
        return root;
    }

    // DailyOffer reads DateTime.Now: keep out of the day's last minute, where it waits a day.
    static DateTime Today()
    {
        // Example: a call at 23:59:30 sleeps until just after midnight, so the weekday, now and
        // the two-hour end all fall on one day for the rest of the fact.
        while (DateTime.Now.Hour == 23 && DateTime.Now.Minute == 59)
            Thread.Sleep(1000);
        return DateTime.Now;
    }

    /// <summary>
    /// An offer for one weekday with a fixed two-hour countdown, no delay before the next offer,
    /// and products taken in Step order from the listed IDs.
    /// </summary>
    static DailyOfferInfo Offer(DayOfWeek week, params string[] ids)
    {
        return new DailyOfferInfo
        {
            Week = week, CustomTime = true, CountDownTime = new TimeInfo { Hours = 2 }, NextOfferDelay = new TimeInfo(),
            ProductOrder = ProductOrder.Step, ProductIds = ids.ToList()
        };
    }

    [Fact]
    public void ShopListsProductsAndGrantsTheClickedOneWhenJavaCallsBack()
    {
        // Soft currency worth 5000 at price 6; SoftCurrency is set to 200 below, so the first
        // grant shows up as 5200.
        var cash = Product<SoftCurrencyProduct>("cash", 6);
        cash.Amount = 5000;
        var ship = Product<ShipProduct>("ship_b", 50, showUI: false);
        ship.ShipName = "Cruiser";
        Shop(Product<HardCurrencyProduct>("gold", 30), Product<NoAdsProduct>("noads", 1, showUI: false), cash, ship);
        Account.Instance.SoftCurrency = 200;
        // With empty Types and a None-state prefab, the list makes one child per product with
        // ShowUI set, named by product ID; the asserts expect the order cash, gold rather than the
        // order passed to Shop.
        var list = Make<IAPLoadUIPrefabs>("List", l => { l.Types = new string[0]; l.Prefab = ButtonPrefab(IAPButton.ButtonState.None); });
        var restore = Make<IAPButtonRestorePurchases>("Restore");
        // A hand-placed button for the hidden ship; the DisableObject state makes it deactivate
        // once the ship is bought, as asserted at the end.
        var shipButton = Make<IAPButtonDefault>("ShipButton", b => { b.ProductId = "ship_b"; b.ProductPurchaseState = IAPButton.ButtonState.DisableObject; });
        EngineLoop.Step(0.02f);

        var buttons = Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).GetComponent<IAPButtonDefault>()).ToList();
        Assert.Equal(new[] { "cash", "gold" }, buttons.Select(b => b.name));
        Assert.Equal(new[] { "6", "30" }, buttons.Select(b => b.PriceText.text));
        Assert.Equal("gold", buttons[1].TitleText.text);
        Assert.False(restore.gameObject.activeSelf);

        // A click does not grant by itself: it makes exactly one Java call, ADShowAward with
        // argument "2", and currency stays at 200 until the callback.
        buttons[0].OnPointerClick(new PointerEventData());
        var call = Assert.Single(AndroidJavaObject.Calls);
        Assert.Equal("ADShowAward", call.Method);
        Assert.Equal(new object[] { "2" }, call.Arguments);
        Assert.Equal(200, Account.Instance.SoftCurrency);

        // The callback grants 5000, saves it, writes the success text to the message box and
        // clears CanShowAd.
        buttons[0].BuyTank_CallBack();
        Assert.Equal(5200, SecurePlayerPrefs.GetInt("SoftCurrency"));
        Assert.Equal("Successfully purchased product ", boxText.text);
        Assert.Equal("新坦克", boxTitle.text);
        Assert.False(Account.Instance.CanShowAd);
        // Currency is not locked after one purchase: a second callback grants again, 5200 + 5000 =
        // 10200.
        buttons[0].BuyTank_CallBack();
        Assert.Equal(10200, Account.Instance.SoftCurrency);

        // Buying a ship unlocks the named ship in its serialized stats, stores IAPProduct_ship_b
        // as 1 in plain PlayerPrefs and deactivates the DisableObject button.
        shipButton.BuyTank_CallBack();
        Assert.True(SecurePlayerPrefs.GetString("Cruiser_Stats").XmlDeserializeFromString<ShipStats>().Unlocked);
        Assert.Equal(1, PlayerPrefs.GetInt("IAPProduct_ship_b"));
        Assert.False(shipButton.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DailyOfferCountsDownOnTheSteppedProductAndTheButtonShowsIt()
    {
        // Taken once and used both for the offer's weekday and as the reference for the end-time
        // check.
        var now = Today();
        var daily = ScriptableObject.CreateInstance<DailyOffer>();
        daily.ID = "daily";
        // Today's offer over two ships; after the first step the current product is expected to be
        // the second one, ship_b.
        daily.Offers.Add(Offer(now.DayOfWeek, "ship_a", "ship_b"));
        Shop(Product<ShipProduct>("ship_a"), Product<ShipProduct>("ship_b"), daily);
        var button = Make<IAPButtonCurrentSpecialOffer>("Offer", b =>
        {
            b.ProductId = "daily";
            b.ProductPurchaseState = IAPButton.ButtonState.DisableObject;
            b.SpecialOfferGameObject = new GameObject("Badge");
            b.SpecialOfferGameObject.SetActive(false);
            b.DiscountText = Child<Text>(b.transform, "Discount");
            b.TimerText = Child<Text>(b.transform, "Timer");
        });
        EngineLoop.Step(0.02f);

        Assert.True(daily.IsSpecialOffer);
        Assert.Equal("ship_b", daily.GetProduct().ID);
        // The end is now plus the two-hour countdown, with one second of slack for the time
        // between Today and the offer's start.
        Assert.InRange(daily.GetEndTime() - now, TimeSpan.FromHours(2), TimeSpan.FromHours(2) + TimeSpan.FromSeconds(1));
        Assert.True(button.SpecialOfferGameObject.activeSelf);
        Assert.Equal("50%", button.DiscountText.text);
        var left = daily.GetEndTime() - DateTime.Now;
        // The timer text must parse as a TimeSpan no later than the time left and at most one
        // second earlier.
        Assert.InRange(TimeSpan.Parse(button.TimerText.text), left - TimeSpan.FromSeconds(1), left);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SavedOfferResumesAndASavedIndexPastTheListStartsAfresh()
    {
        var now = Today();
        // Tomorrow's weekday; the modulo wraps Saturday (6) to Sunday (0).
        var other = (DayOfWeek)(((int)now.DayOfWeek + 1) % 7);
        var daily = ScriptableObject.CreateInstance<DailyOffer>();
        daily.ID = "daily";
        // Index 0 is for another day, so today's live offer sits at index 1, and that index is
        // what gets saved.
        daily.Offers = new List<DailyOfferInfo> { Offer(other, "ship_a"), Offer(now.DayOfWeek, "ship_a", "ship_b") };
        Shop(Product<ShipProduct>("ship_a"), Product<ShipProduct>("ship_b"), daily);
        // The first shop starts the offer and saves its state; end is the value the resumed
        // instance must reproduce.
        var end = daily.GetEndTime();

        // A second asset with the same ID and offers calls Initialize directly and reads the saved
        // state instead of starting over: same end time, same product.
        var resumed = ScriptableObject.CreateInstance<DailyOffer>();
        resumed.ID = "daily";
        resumed.Offers = daily.Offers;
        resumed.IAPInfo = daily.IAPInfo;
        resumed.Initialize();
        Assert.True(resumed.IsSpecialOffer);
        Assert.Equal(end, resumed.GetEndTime());
        Assert.Equal("ship_b", resumed.GetProduct().ID);

        // The saved index 1 is past a list that now holds one offer.
        var shorter = ScriptableObject.CreateInstance<DailyOffer>();
        shorter.ID = "daily";
        // The list keeps only today's offer, so the saved index 1 no longer points at an entry;
        // the offer still runs and again lands on ship_b.
        shorter.Offers = new List<DailyOfferInfo> { daily.Offers[1] };
        shorter.IAPInfo = daily.IAPInfo;
        shorter.Initialize();
        Assert.True(shorter.IsSpecialOffer);
        Assert.Equal("ship_b", shorter.GetProduct().ID);
    }

    [Fact]
    public void UnknownProductGrantsNothingAndShowsTheStoreError()
    {
        var cash = Product<SoftCurrencyProduct>("cash", 6);
        cash.Amount = 5000;
        var iap = Shop(cash);
        EngineLoop.Step(0.02f);

        // An ID that the IAPInfo lacks grants nothing, shows the store error under IAP Error, and
        // leaves CanShowAd true.
        iap.BuyProduct("nope");

        Assert.Equal(0, Account.Instance.SoftCurrency);
        Assert.Equal("ProcessPurchase: FAIL. Unrecognized product name: nope", boxText.text);
        Assert.Equal("IAP Error", boxTitle.text);
        Assert.True(Account.Instance.CanShowAd);
    }

    [Fact]
    public void StarterPackWithoutAccountListenersGrantsAndSaves()
    {
        var pack = Product<StarterPackProduct>("starter", 5);
        pack.HardCurrency = 10;
        pack.SoftCurrency = 300;
        // Both items are Missile, so their amounts are summed into one saved count: 2 + 1 = 3.
        pack.SpecialPowerItems = new[]
        {
            new SpecialPowerItem { SpecialType = SpecialType.Missile, Amount = 2 },
            new SpecialPowerItem { SpecialType = SpecialType.Missile, Amount = 1 },
        };
        var iap = Shop(pack);

        // Bought straight after Shop with no step in between, and all three grants are still
        // saved.
        iap.BuyProduct("starter");

        Assert.Equal(10, SecurePlayerPrefs.GetInt("HardCurrency"));
        Assert.Equal(300, SecurePlayerPrefs.GetInt("SoftCurrency"));
        Assert.Equal(3, SecurePlayerPrefs.GetInt("Missile"));
        Assert.True(pack.IsPurchased);
    }

    // Save data of the "daily" offer as an earlier session left it.
    static void SavedOffer(int index, DailyOfferData data)
    {
        // Both keys end in the offer ID, so only an offer whose ID is daily reads them; the data
        // list is stored as XML with one entry.
        SecurePlayerPrefs.SetInt("DailyOffer_Index_daily", index);
        SecurePlayerPrefs.SetString("DailyOffer_OffersDataList_daily", new List<DailyOfferData> { data }.XmlSerializeToString());
    }

    static DailyOffer Daily(params DailyOfferInfo[] offers)
    {
        var daily = ScriptableObject.CreateInstance<DailyOffer>();
        daily.ID = "daily";
        daily.Offers = offers.ToList();
        return daily;
    }

    [Fact]
    public void OfferAddedAfterTheSaveLetsTheSavedOneRun()
    {
        var now = Today();
        // A saved index of -1 with empty data: the offer is expected to start on today's first
        // entry, ship_a.
        SavedOffer(-1, new DailyOfferData());
        var daily = Daily(Offer(now.DayOfWeek, "ship_a"), Offer(now.DayOfWeek, "ship_b"));
        Shop(Product<ShipProduct>("ship_a"), Product<ShipProduct>("ship_b"), daily);

        Assert.True(daily.IsSpecialOffer);
        Assert.Equal("ship_a", daily.GetProduct().ID);
    }

    [Fact]
    public void OfferListingAProductTheShopNoLongerSellsShowsTheOtherOne()
    {
        // The first listed ID is not sold by the shop; the offer is expected to land on ship_a
        // without an exception.
        var daily = Daily(Offer(Today().DayOfWeek, "ship_gone", "ship_a"));
        Shop(Product<ShipProduct>("ship_a"), daily);

        Assert.True(daily.IsSpecialOffer);
        Assert.Equal("ship_a", daily.GetProduct().ID);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LiveOfferOnAProductTheShopNoLongerSellsHidesItsBadge()
    {
        var now = Today();
        // Seeds a running offer: index 0, current product 1 (ship_gone) and an hour left on the
        // countdown.
        SavedOffer(0, new DailyOfferData { CurrentProduct = 1, CountDownTime = now.AddHours(1).Ticks });
        var daily = Daily(Offer(now.DayOfWeek, "ship_a", "ship_gone"));
        Shop(Product<ShipProduct>("ship_a"), daily);
        var button = Make<IAPButtonCurrentSpecialOffer>("Offer", b =>
        {
            b.ProductId = "daily";
            b.ProductPurchaseState = IAPButton.ButtonState.DisableObject;
            // The badge starts active; the button is expected to hide it because the saved product
            // is not in the shop.
            b.SpecialOfferGameObject = new GameObject("Badge");
        });

        Assert.True(daily.IsSpecialOffer);
        Assert.False(button.SpecialOfferGameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OfferButtonsKeepTheirListenersAcrossReEnablesAndAnEndedOfferGivesTheProductBack()
    {
        var now = Today();
        var end = now.AddSeconds(1.5);
        // The seeded offer ends 1.5 s from now and the next one is an hour away, so the fact can
        // watch this one end.
        SavedOffer(0, new DailyOfferData { CurrentProduct = 0, CountDownTime = end.Ticks, NextOfferDelay = now.AddHours(1).Ticks });
        var daily = Daily(Offer(now.DayOfWeek, "ship_offer"));
        ShipProduct own = Product<ShipProduct>("ship_a"), offer = Product<ShipProduct>("ship_offer");
        // The shared ProductGroup is what lets the group button show the offered ship in place of
        // ship_a while the offer runs.
        own.ProductGroup = offer.ProductGroup = "ships";
        var iap = Shop(own, offer, daily);
        var current = Make<IAPButtonCurrentSpecialOffer>("Offer", b => { b.ProductId = "daily"; b.SpecialOfferGameObject = new GameObject("Badge"); });
        var group = Make<IAPButtonSpecialOffer>("Group", b => b.ProductId = "ship_a");
        Assert.Same(offer, group.IAPProduct);

        var counts = new List<int>();
        // Three off/on cycles; the listener counts after the second and third must match, so
        // further re-enables add no listeners.
        for (int i = 0; i < 3; i++)
        {
            current.gameObject.SetActive(false);
            group.gameObject.SetActive(false);
            current.gameObject.SetActive(true);
            group.gameObject.SetActive(true);
            counts.Add(iap.OnPurchase.GetListenerCount());
        }
        Assert.Equal(counts[1], counts[2]);
        // onNewOffer is private and read by reflection; exactly two delegates are expected after
        // the cycles.
        Assert.Equal(2, ((Delegate)GetField(daily, "onNewOffer")).GetInvocationList().Length);

        // The offer reads DateTime.Now, so the fact waits on the wall clock, then one step lets
        // the offer see that it has ended and the group button return to ship_a.
        while (DateTime.Now <= end)
            Thread.Sleep(50);
        EngineLoop.Step(0.02f);
        Assert.False(daily.IsSpecialOffer);
        Assert.Same(own, group.IAPProduct);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
