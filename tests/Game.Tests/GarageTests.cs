/*
 * Builds a garage scene in code and runs it through the engine loop to check ship browsing, the
 * stats display, buying and selecting a ship in the shop. GarageScene creates the database,
 * account, menus and audio, and registers tank prefabs under an inactive holder. Tests then save
 * per-ship stats, register IAP products and call Garage last, which makes one GaragePlayer per
 * shop tank and the Shop menu that fills them. A GaragePlayer reads saved stats when it spawns, so
 * saves come before Garage or Player, or are picked up later through ShipStatsChanged. UI
 * components under test are made afterwards and pointed at the same GarageMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleShip.IAP;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.Serialize;
using WelbeVel.UI;
using Xunit;
using static TestHost;

/// <summary>
/// The garage scene as the editor holds it: catalogue, account, IAP products, menus, one
/// GaragePlayer per ship and the "Shop" GarageMenu. Prefabs sit under an inactive holder.
/// </summary>
public class GarageScene
{
    /// <summary>
    /// Holder for every prefab the scene builds; it is deactivated in the constructor before
    /// anything is parented to it, so those prefabs stay inactive in the hierarchy.
    /// </summary>
    public readonly GameObject Assets = new GameObject("Assets");
    public Database Db;
    public Account Account;
    public MenuManager Menus;
    public GarageMenu Menu;
    public List<GaragePlayer> Players = new List<GaragePlayer>();
    public GameObject FlagPrefab;

    public GarageScene()
    {
        Assets.SetActive(false);
        // Each singleton is made through MakeUi, so later components in the same test can find
        // these exact instances.
        Db = MakeUi<Database>("Database");
        Account = MakeUi<Account>("Account", a => a.ShopMenu = "ShopMenu");
        Menus = MakeUi<MenuManager>("Menus");
        MakeUi<WelbeVel.Audio.AudioManager>("Audio");
    }

    /// <summary>
    /// Each call makes a new 1x1 sprite, so Assert.Same on a flag proves the UI shows the sprite
    /// given to that ship and not some other one.
    /// </summary>
    public static Sprite Sprite() { return UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); }

    /// <summary>
    /// armorMin and armorMax bound the armor slider. The expected fills in the tests line up as min
    /// + level × (max − min) / 5, for example 0.2 + 2 × 0.1 = 0.4.
    /// </summary>
    public static PlayerShipData Data(string name, string ui, bool locked, float armorMin, float armorMax)
    {
        var d = ScriptableObject.CreateInstance<PlayerShipData>();
        d.name = name;
        d.UIFriendlyName = ui;
        d.UIFlag = Sprite();
        d.Locked = locked;
        d.ArmorLvlMin = armorMin;
        d.ArmorLvlMax = armorMax;
        return d;
    }

    public static void SaveStats(string shipId, bool unlocked, int armorLevel)
    {
        // Convenience overload that only sets the lock flag and the Armor upgrade level, leaving
        // every other default in place.
        SaveStats(shipId, s => { s.Unlocked = unlocked; s.GetUpgrade(UpgradeSlotType.Armor).Level = armorLevel; });
    }

    public static void SaveStats(string shipId, Action<ShipStats> edit)
    {
        // Starts from the default stats so that upgrades the edit does not touch keep their
        // default levels.
        ShipStats stats = CharacterShip.CreateDefaultShipsStats(true);
        edit(stats);
        // Stored as XML under "<shipId>_Stats". A GaragePlayer made after this call reads the
        // stored value, while one that already exists needs ShipStatsChanged.
        SecurePlayerPrefs.SetString(shipId + "_Stats", stats.XmlSerializeToString());
    }

    /// <summary>A shop tank entry whose prefab has a hull (ShipInfo), a gun mount per slot and a flag spawner.</summary>
    public GameObject Tank(string id, PlayerShipData data, params SlotType[] guns)
    {
        var root = Child(Assets.transform, id);
        var shipObject = root.AddComponent<ShipObject>();
        shipObject.ShipData = data;
        var hull = Child(root.transform, "Hull");
        var info = hull.AddComponent<ShipInfo>();
        info.MeshRenderer = hull.AddComponent<MeshRenderer>();
        // A named shader lets tests tell the hull material apart from track and highlight
        // materials.
        info.MeshRenderer.sharedMaterial = new Material(Shader.Find("Hull"));
        foreach (var slot in guns)
        {
            // Every slot offers one upgrade gun named "Gun", so the database needs a Gun entry
            // with that ID before the ship spawns. Build adds one.
            shipObject.GunSlots.Add(new GunSlot { SlotType = slot, Controllable = true, UpgradeGunNames = { "Gun" } });
            // A child transform named after the slot's enum value.
            Child(root.transform, slot.ToString());
        }
        // FlagPrefab is read here, so it must be set before Tank is called. Otherwise the prefab
        // gets no flag pole.
        if (FlagPrefab != null)
        {
            Child(root.transform, "FlagPole").AddComponent<FlagSpawner>().FlagPrefab = FlagPrefab;
        }
        // Marked ShopItem, so Garage counts this tank. Entries added straight to Db.Tanks without
        // the flag, like the Hulk, are left out.
        Db.Tanks.Add(new Database.Tank { ID = id, Prefab = root, ShopItem = true });
        return root;
    }

    public GaragePlayer Player(string id)
    {
        // Spawns one ship directly, without a menu. Used to check what a player loads from the
        // save on its own.
        var p = MakeUi<GaragePlayer>("Garage" + id);
        p.SpawnShip(id);
        return p;
    }

    /// <summary>One empty GaragePlayer per shop tank, then the "Shop" menu over them (it spawns their ships).</summary>
    public void Garage()
    {
        // One player per ShopItem tank, in Db.Tanks order. The players start empty and the menu
        // spawns their ships.
        foreach (var tank in Db.Tanks.FindAll(t => t.ShopItem))
            Players.Add(MakeUi<GaragePlayer>("Garage"));
        // Items are added in the same order as Players, so Players[i] is the i-th shop ship.
        Menu = MakeUi<GarageMenu>("Shop", m => { m.ID = "Shop"; m.Items.AddRange(Players); });
    }

    public RectTransform MenuRect(string name)
    {
        // Created inactive and registered by name with the MenuManager, so activeSelf shows
        // whether a click opened this menu.
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        Menus.Menus.Add(new MenuInfo { Name = name, MenuRect = (RectTransform)go.transform });
        return (RectTransform)go.transform;
    }

    public static ShipProduct Product(string id, string ship)
    {
        var p = ScriptableObject.CreateInstance<ShipProduct>();
        p.ID = id;
        // ShipName ties the store product to a tank ID, and ID matches a ship data's IAPId.
        p.ShipName = ship;
        return p;
    }

    public void Iap(params IAPProduct[] products)
    {
        var info = ScriptableObject.CreateInstance<IAPInfo>();
        info.IAPProducts = products;
        // The product list is registered under the IAPInfo resource path first, and only then is
        // the IAPManager created.
        Resources.Register("WelbeVel/" + IAPInfo.FileName, info);
        MakeUi<IAPManager>("IAP");
    }
}

public class GarageTests : TestHost
{
    GarageScene scene;
    PlayerShipData dataA, dataB, dataC;

    /// <summary>
    /// armorLevelA is ShipA's saved Armor level and armorMaxA the top of its armor range. These are
    /// the two inputs the stats tests vary.
    /// </summary>
    void Build(int armorLevelA, float armorMaxA)
    {
        scene = new GarageScene();
        var commander = ScriptableObject.CreateInstance<CommanderDataObject>();
        // A commander Armor of 2 adds 2 × 5 = 10 to the shown armor value, as the expected bar
        // values assume.
        commander.Armor = 2;
        scene.Db.Commanders.Add(commander);

        dataA = GarageScene.Data("Frigate_d2", "Frigate", false, 0.2f, armorMaxA);
        // HardCurrency 30 is the price the Gold price label is expected to show for ShipA.
        dataA.HardCurrency = 30;
        dataA.IAPId = "shipa";
        dataB = GarageScene.Data("Cruiser", "Cruiser", true, 0.3f, 0.8f);
        // NoTurret is what disables the Turret customisation tab when ShipB is shown.
        dataB.NoTurret = true;
        dataB.IAPId = "shipb";
        var gun = Child(scene.Assets.transform, "FrigateGun");
        gun.AddComponent<Gun>();
        // The "Gun" ID matches the upgrade gun name Tank gives every slot.
        scene.Db.Guns.Add(new Database.Gun { ID = "Gun", Prefab = gun });
        scene.Tank("ShipA", dataA, SlotType.MainGunsA1);
        // Non-shop entry with no prefab. It keeps Db.Tanks indexes apart from shop indexes: ShipB
        // sits at database index 2 but shop index 1.
        scene.Db.Tanks.Add(new Database.Tank { ID = "Hulk" });
        scene.Tank("ShipB", dataB);
        dataC = GarageScene.Data("Raider", "Raider", true, 0f, 1f);
        scene.Tank("ShipC", dataC);
        // Only ShipA gets a save, so ShipB and ShipC start from their data's Locked flag.
        GarageScene.SaveStats("ShipA", true, armorLevelA);

        scene.Iap(GarageScene.Product("shipa", "ShipA"), GarageScene.Product("shipb", "ShipB"));
        // Called last, after every tank and the IAP products exist.
        scene.Garage();
    }

    ShipStatsUI ArmorStats(RectTransform upgrades)
    {
        // Armor stats widget whose button opens the named upgrades menu and which tracks the
        // test's GarageMenu.
        return MakeUi<ShipStatsUI>(s =>
        {
            s.SlotType = UpgradeSlotType.Armor;
            s.Button = MakeUi<UIButton>("Button");
            s.Level = MakeUi<Text>();
            s.BarValue = MakeUi<Text>();
            s.Captain = MakeUi<Image>();
            s.LevelSliderCurrent = MakeUi<Image>();
            s.UpgradeMenu = upgrades.name;
            s.GarageMenu = scene.Menu;
        });
    }

    [Fact]
    public void BrowseBuyAndSelectAShip()
    {
        Build(2, 0.7f);
        var upgrades = scene.MenuRect("Upgrades");
        var price = MakeUi<ItemPriceUI>(p => { p.Currency = CurrencyType.Gold; p.CurrencyText = MakeUi<Text>(); p.GarageMenu = scene.Menu; });
        var name = MakeUi<CurrentShipUI>(c => { c.NameTexts = new[] { MakeUi<Text>() }; c.Flags = new[] { MakeUi<Image>() }; });
        var stats = ArmorStats(upgrades);
        var tabs = MakeUi<UISwitchMenu>(m => m.UIButtons = new[] { MakeUi<UIButton>("Turret"), MakeUi<UIButton>("Skins") });
        MakeUi<CostumizationButtonsUI>(c => { c.GarageMenu = scene.Menu; c.buttonMenu = tabs; });
        var iap = MakeUi<IAPShopButton>(b => b.GarageMenu = scene.Menu);
        // 0.6 s in 0.1 s steps gives the menu time to spawn the ships and push the current item to
        // every widget.
        EngineLoop.RunFor(0.6f, 0.1f);

        // The menu spawned the shop tanks (not the Hulk) into its items, in order.
        Assert.Equal(new[] { "ShipA", "ShipB", "ShipC" }, scene.Players.Select(p => p.ShipID));
        Assert.Equal(new[] { dataA, dataB, dataC }, scene.Players.Select(p => p.GetComponentInChildren<ShipObject>(true).ShipData));
        // ShipA: the account's ship, unlocked, Armor level 2 plus a commander bonus of 2 * 5.
        GaragePlayer shipA = scene.Players[0], shipB = scene.Players[1];
        Assert.Same(shipA, scene.Menu.CurrentItem);
        Assert.Equal("30", price.CurrencyText.text);
        Assert.Equal("Frigate", name.NameTexts[0].text);
        Assert.Same(dataA.UIFlag, name.Flags[0].sprite);
        // Expected values trace as follows: slider 0.2 + 2 × (0.7 − 0.2) / 5 = 0.4, bar 40 + 10 =
        // 50, captain fill 0.4 + 0.1 = 0.5.
        Assert.Equal("LVL\n<Size=30>2</size>", stats.Level.text);
        Assert.Equal("50", stats.BarValue.text);
        Assert.Equal(0.4f, stats.LevelSliderCurrent.fillAmount, 3);
        Assert.Equal(0.5f, stats.Captain.fillAmount, 3);
        // The slot takes its upgrade gun, locked in its display pose.
        Assert.True(shipA.Fireables[0].Guns.Single().LockRotation);
        // ShipA is unlocked, so its stats button opens the Upgrades menu. The menu is closed again
        // so the locked-ship check starts from closed.
        stats.Button.OnPointerClick(null);
        Assert.True(upgrades.gameObject.activeSelf);
        scene.Menus.CloseMenu("Upgrades");

        // ShipB: locked, no save, no turret.
        scene.Menu.Next();
        EngineLoop.RunFor(0.6f, 0.1f);
        Assert.False(shipB.ShipStats.Unlocked);
        Assert.Equal("LVL\n<Size=30>0</size>", stats.Level.text);
        // ShipB at level 0 shows slider 0.3 (its minimum), and 30 + 10 = 40 on the bar.
        Assert.Equal("40", stats.BarValue.text);
        Assert.Equal(0.3f, stats.LevelSliderCurrent.fillAmount, 3);
        Assert.False(tabs.UIButtons[0].Interactable);
        // With the Turret tab disabled, the switch is expected on index 1, Skins.
        Assert.Equal(1, tabs.SelectedIndex);
        // A locked ship is shown but not selected, so the account keeps ShipA's index 0.
        Assert.Equal(0, scene.Account.CurrentShipIndex);
        stats.Button.OnPointerClick(null);
        Assert.False(upgrades.gameObject.activeSelf);

        // A click only asks Java for the rewarded ad; the purchase comes back through BuyTank_CallBack.
        iap.OnPointerClick(null);
        // AndroidJavaObject.Calls records each Java call as method and arguments. Exactly one call
        // is expected.
        Assert.Equal("ADShowAward(2)", string.Join(";", AndroidJavaObject.Calls.Select(c => c.Method + "(" + string.Join(",", c.Arguments) + ")")));
        Assert.False(shipB.ShipStats.Unlocked);
        iap.BuyTank_CallBack();
        EngineLoop.RunFor(0.6f, 0.1f);
        Assert.True(shipB.ShipStats.Unlocked);
        Assert.Same(shipB, scene.Menu.CurrentItem);
        // 2 is ShipB's position in Db.Tanks, where the Hulk takes index 1, and not its position in
        // the shop.
        Assert.Equal(2, scene.Account.CurrentShipIndex);
        stats.Button.OnPointerClick(null);
        Assert.True(upgrades.gameObject.activeSelf);

        scene.Account.SaveShipIndex();
        // A fresh Account reads the saved index back, proving SaveShipIndex persisted it.
        Assert.Equal(2, MakeUi<Account>("NextRun").CurrentShipIndex);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ABuyButtonHidingOnPurchaseHasItsNestedSetActiveRefused()
    {
        Build(2, 0.7f);
        // DisableObject makes the button hide itself once its product counts as bought.
        var iap = MakeUi<IAPShopButton>(b => { b.GarageMenu = scene.Menu; b.ProductPurchaseState = WelbeVel.IAP.UI.IAPButton.ButtonState.DisableObject; });
        EngineLoop.Step(0.1f);
        scene.Menu.Next();
        // ShipB is locked and not bought, so the buy button is still shown.
        Assert.True(iap.gameObject.activeSelf);

        // The purchase reselects ShipB while its product is not yet marked bought: the button's
        // OnEnable hides it again, which is refused; the purchase event then hides it.
        var errors = new System.IO.StringWriter();
        var stderr = Console.Error;
        // Console.Error is swapped so the refused SetActive message can be checked. The finally
        // restores it even if the callback throws.
        Console.SetError(errors);
        try { iap.BuyTank_CallBack(); }
        finally { Console.SetError(stderr); }
        EngineLoop.Step(0.1f);
        Assert.Contains("GameObject is already being activated or deactivated.", errors.ToString());
        Assert.False(iap.gameObject.activeSelf);
        Assert.True(scene.Players[1].ShipStats.Unlocked);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LateEnabledStatsWaitForAnItemAndStopAtHundred()
    {
        // Level 5 with max 0.95 gives slider 0.2 + 5 × 0.15 = 0.95 and bar 95 + 10 = 105, which
        // the widget caps at 100.
        Build(5, 0.95f);
        // One step lets the garage pick its item before the stats widget exists.
        EngineLoop.Step(0.1f);
        // Enabled after the garage has its item: nothing to draw until the next item change.
        var stats = ArmorStats(scene.MenuRect("Upgrades"));
        Assert.Equal("", stats.BarValue.text);
        // Setting the item again is the change the late widget waits for.
        scene.Menu.SetItem(0);
        EngineLoop.RunFor(0.6f, 0.1f);
        Assert.Equal("100", stats.BarValue.text);
        Assert.Equal(0.95f, stats.LevelSliderCurrent.fillAmount, 3);
        // 0.95 + 0.1 would pass 1, so the captain fill stops at 1.
        Assert.Equal(1f, stats.Captain.fillAmount, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StatsFollowTheSaveAndDefaultToTheDataLock()
    {
        scene = new GarageScene();
        scene.Tank("ShipA", GarageScene.Data("A", "A", false, 0f, 1f));
        scene.Tank("ShipB", GarageScene.Data("B", "B", true, 0f, 1f));
        var shipA = scene.Player("ShipA");
        var shipB = scene.Player("ShipB");
        // No saves were made in this test, so the lock comes from each ship's data.
        Assert.True(shipA.ShipStats.Unlocked);
        Assert.False(shipB.ShipStats.Unlocked);
        // The default stats carry four upgrades, all at level 0.
        Assert.Equal(4, shipA.ShipStats.Upgrades.Count);
        Assert.All(shipA.ShipStats.Upgrades, u => Assert.Equal(0, u.Level));

        int changed = 0;
        shipA.OnShipStatsChanged += () => changed++;
        shipA.ShipStats.GetUpgrade(UpgradeSlotType.Weapon).Level = 3;
        shipA.ShipStats.SkinId = "Camo";
        shipA.Save();
        var again = scene.Player("ShipA");
        // The level was written through Weapon and read back through PrimairyGun. The test expects
        // both to reach the same upgrade.
        Assert.Equal(3, again.ShipStats.GetUpgrade(UpgradeSlotType.PrimairyGun).Level);
        Assert.Equal("Camo", again.ShipStats.SkinId);

        // Stats written elsewhere (a purchase) are read again on ShipStatsChanged.
        GarageScene.SaveStats("ShipB", true, 4);
        // ShipB's stats were written behind its back, so ShipStatsChanged is needed to reload
        // them.
        shipB.ShipStatsChanged();
        Assert.True(shipB.ShipStats.Unlocked);
        Assert.Equal(4, shipB.ShipStats.GetUpgrade(UpgradeSlotType.Armor).Level);
        Assert.Equal(1, changed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void WeaponLevelPicksTheGunSpeedHighlightsTheTracksAndAHulllessModelSpawns()
    {
        scene = new GarageScene();
        foreach (var id in new[] { "Light", "Heavy" })
            scene.Db.Guns.Add(new Database.Gun { ID = id, Prefab = Child<Gun>(scene.Assets.transform, id).gameObject });
        // Only Heavy gets RotationSpeed 7, so that value shows which gun was picked.
        scene.Db.Guns[1].Prefab.GetComponent<Gun>().RotationSpeed = 7;
        var tank = scene.Tank("ShipA", GarageScene.Data("Light", "A", false, 0f, 1f), SlotType.MainGunsA1);
        tank.GetComponent<ShipObject>().GunSlots[0].UpgradeGunNames = new List<string> { "Light", "Heavy" };
        var track = Child<MeshRenderer>(tank.transform, "Track");
        track.sharedMaterial = new Material(Shader.Find("Track"));
        tank.GetComponentInChildren<ShipInfo>(true).Tracks = new Renderer[] { track };
        // Weapon level 5 is expected to choose the second name, Heavy.
        GarageScene.SaveStats("ShipA", s => s.GetUpgrade(UpgradeSlotType.Weapon).Level = 5);
        // selectedShader is the shader swapped onto highlighted parts.
        var ship = MakeUi<GaragePlayer>("Garage", g => g.selectedShader = Shader.Find("Selected"));
        ship.SpawnShip("ShipA");
        Assert.Equal(7, ship.Fireables[0].Guns.Single().RotationSpeed);

        var info = ship.GetComponentInChildren<ShipInfo>();
        Material hull = info.MeshRenderer.sharedMaterial, tracks = info.Tracks[0].sharedMaterial;
        // Highlighting Speed swaps only the tracks to the selected shader and leaves the hull
        // material as it is.
        ship.CreateNewSet(UpgradeSlotType.Speed, 0, true);
        Assert.Same(hull, info.MeshRenderer.sharedMaterial);
        Assert.Equal("Selected", info.Tracks[0].sharedMaterial.shader.name);
        // Turning the highlight off puts back the exact original track material.
        ship.CreateNewSet(UpgradeSlotType.Speed, 0, false);
        Assert.Same(tracks, info.Tracks[0].sharedMaterial);

        // Prefab with no hull child and no ShipInfo. Spawning it must still work.
        var bare = Child(scene.Assets.transform, "Bare").AddComponent<ShipObject>();
        bare.ShipData = GarageScene.Data("B", "B", false, 0f, 1f);
        scene.Db.Tanks.Add(new Database.Tank { ID = "Bare", Prefab = bare.gameObject });
        Assert.Equal("Bare", scene.Player("Bare").ShipID);
    }
}
