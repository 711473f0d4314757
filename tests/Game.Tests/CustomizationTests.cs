/*
 * Exercises the garage shop screens for skins, flags and special weapons, plus the current-weapon
 * and current-commander indicators, on a per-test GarageScene. Shop builds a slot template
 * carrying a SlotProbe, then creates the shop UI with its paging and buy controls, and the shop
 * spawns its slots under SpawnParent. Tests click UIButtons directly and read slot button
 * visibility, ship materials, currency and the XML unlock lists saved in secure prefs. OneShip
 * must run before a shop opens, so that there is a garage player to preview and equip on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralMenus;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Customization;
using WelbeVel.Serialize;
using WelbeVel.UI;
using Xunit;

/// <summary>
/// Listens to a shop slot's events as the prefab's persistent listeners would, keeping the last value.
/// </summary>
public class SlotProbe : MonoBehaviour
{
    /// <summary>
    /// Both stay null until the slot raises the event, so a test can tell "never raised" from
    /// false.
    /// </summary>
    public bool? Selected, Unlocked;

    /// <summary>
    /// Awake also runs on every spawned copy of the template, so each slot gets listeners bound to
    /// its own probe. It relies on SkinItem having been added before SlotProbe; otherwise
    /// GetComponent would return null here.
    /// </summary>
    void Awake()
    {
        var item = GetComponent<SkinItem>();
        item.Selected.AddListener(v => Selected = v);
        item.Unlocked.AddListener(v => Unlocked = v);
    }
}

public class CustomizationTests : TestHost
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets a fresh GarageScene.
    /// </summary>
    readonly GarageScene scene;

    public CustomizationTests() { scene = new GarageScene(); }

    /// <summary>
    /// Builds the slot template under scene.Assets. SlotProbe is added last because its Awake needs
    /// the SkinItem already present.
    /// </summary>
    SkinItem SlotPrefab()
    {
        var go = Child(scene.Assets.transform, "Slot", typeof(RectTransform));
        var item = go.AddComponent<SkinItem>();
        item.SkinImage = go.AddComponent<Image>();
        item.EquipButton = Child(go.transform, "Equip").AddComponent<UIButton>();
        item.PreviewButton = Child(go.transform, "Preview").AddComponent<UIButton>();
        item.SelectedButton = Child(go.transform, "Selected").AddComponent<UIButton>();
        item.SkinImageButton = Child(go.transform, "Icon").AddComponent<UIButton>();
        go.AddComponent<SlotProbe>();
        return item;
    }

    /// <summary>
    /// The slots count becomes TotalItems, which is also the page size, so 12 flags with 6 slots
    /// make two pages. Setup runs after the defaults, so it can add or replace fields.
    /// </summary>
    T Shop<T>(Action<T> setup = null, int slots = 6) where T : CustomizationUI
    {
        var prefab = SlotPrefab();
        return MakeUi<T>(ui =>
        {
            ui.TotalItems = slots;
            ui.SpawnParent = new GameObject("Slots", typeof(RectTransform)).transform;
            ui.SkinItemPrefab = prefab;
            ui.PageCountText = MakeUi<Text>();
            ui.NextButton = MakeUi<UIButton>("Next");
            ui.PreviewButton = MakeUi<UIButton>("Prev");
            ui.BuyButton = MakeUi<UIButton>("Buy", b => b.Text = MakeUi<Text>());
            setup?.Invoke(ui);
        });
    }

    /// <summary>
    /// Index i assumes the shop spawns its slots as SpawnParent's children in order.
    /// </summary>
    static SkinItem Slot(CustomizationUI ui, int i) { return ui.SpawnParent.GetChild(i).GetComponent<SkinItem>(); }
    static SlotProbe Probe(CustomizationUI ui, int i) { return ui.SpawnParent.GetChild(i).GetComponent<SlotProbe>(); }

    /// <summary>Which of its buttons each slot shows, "-" for a hidden slot.</summary>
    static string States(CustomizationUI ui)
    {
        // Precedence is hidden, then Equip, then Preview. A visible slot showing neither button is
        // reported as Selected.
        return string.Join(" ", Enumerable.Range(0, ui.TotalItems).Select(i => Slot(ui, i)).Select(s =>
            !s.gameObject.activeSelf ? "-" : s.EquipButton.gameObject.activeSelf ? "Equip" : s.PreviewButton.gameObject.activeSelf ? "Preview" : "Selected"));
    }

    /// <summary>
    /// Unlock lists live as XML-serialized List&lt;string&gt; strings under secure prefs keys.
    /// </summary>
    static List<string> Unlocked(string key) { return SecurePlayerPrefs.GetString(key).XmlDeserializeFromString<List<string>>(); }

    static void Click(UIButton button) { button.OnPointerClick(null); }

    /// <summary>
    /// Registers one ship and opens the garage. A single 0.1 s step lets the garage spawn its
    /// player before the first one is returned.
    /// </summary>
    GaragePlayer OneShip(PlayerShipData data)
    {
        scene.Tank("ShipA", data);
        scene.Garage();
        EngineLoop.Step(0.1f);
        return scene.Players[0];
    }

    /// <summary>
    /// Every weapon built here is priced in soft currency (Cash), unlike the skins and flags below.
    /// </summary>
    static SpecialGun Weapon(string id, int price, string spritePath = "")
    {
        var gun = ScriptableObject.CreateInstance<SpecialGun>();
        gun.ID = id;
        gun.CurrencyType = CurrencyType.SoftCurrency;
        gun.Price = price;
        gun.Sprite.Path = spritePath;
        return gun;
    }

    [Fact]
    public void BuyAndEquipASkinThenCloseBackToIt()
    {
        // Two distinct materials let the asserts tell preview from equip by reference alone.
        Material plain = new Material(Shader.Find("Plain")), camo = new Material(Shader.Find("Camo"));
        var data = GarageScene.Data("A", "A", false, 0f, 1f);
        data.Skins = new[]
        {
            new Skin { Id = "Default", SkinMaterial = plain, Sprite = new ResourceSprite() },
            new Skin { Id = "Camo", Cost = 50, SkinMaterial = camo, Sprite = new ResourceSprite() }
        };
        var ship = OneShip(data);
        var hull = ship.ShipInfo.MeshRenderer;
        // The skin costs 50 and the account holds 120 gold, so the 70 left after buying shows the
        // skin is paid in hard currency.
        scene.Account.HardCurrency = 120;

        var ui = Shop<SkinUI>();
        Assert.Equal("PAGE 1/1", ui.PageCountText.text);
        // Only two skins exist, so slots 3 to 6 are hidden. Default is the equipped one, and Camo
        // offers Preview.
        Assert.Equal("Selected Preview - - - -", States(ui));
        Assert.True(Probe(ui, 1).Unlocked);

        // Preview swaps the hull material without buying, and the buy button shows the skin's
        // cost.
        Click(Slot(ui, 1).PreviewButton);
        Assert.Same(camo, hull.sharedMaterial);
        Assert.True(ui.BuyButton.gameObject.activeSelf);
        Assert.Equal("50", ui.BuyButton.Text.text);

        Click(ui.BuyButton);
        Assert.Equal(70, scene.Account.HardCurrency);
        Assert.Equal(new[] { "Camo" }, Unlocked("UnlockedSkins"));
        Assert.Equal("Camo", scene.Player("ShipA").ShipStats.SkinId);
        // After the purchase Camo is equipped, so its slot is Selected and Default now offers
        // Equip.
        Assert.Equal("Equip Selected - - - -", States(ui));
        ui.gameObject.SetActive(false);

        var again = Shop<SkinUI>(slots: 2);
        Assert.Equal("PAGE 1/1", again.PageCountText.text);
        // The Unlocked event carried true for Camo before the purchase and false after it, and the
        // test reads it that way.
        Assert.False(Probe(again, 1).Unlocked);
        // Clicking Default's icon previews the plain material; closing the shop restores the
        // equipped Camo.
        Click(Slot(again, 0).SkinImageButton);
        Assert.Same(plain, hull.sharedMaterial);
        again.gameObject.SetActive(false);
        Assert.Same(camo, hull.sharedMaterial);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FlagsPageSelectPreviewAndRefuseWithoutGold()
    {
        var flagPrefab = Child(scene.Assets.transform, "Flag");
        flagPrefab.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Cloth"));
        flagPrefab.AddComponent<Cloth>();
        flagPrefab.AddComponent<Flag>().Default = new Texture2D(1, 1);
        scene.FlagPrefab = flagPrefab;
        // Twelve flags give two pages of six. Index 8 gets the distinct ID "Dragon" so that its
        // locked preview can be told apart.
        for (int i = 0; i < 12; i++)
            scene.Db.Flags.Add(new Database.Flag { ID = i == 8 ? "Dragon" : "F" + i, Icon = GarageScene.Sprite(), Texture = new Texture2D(1, 1) });
        var flags = scene.Db.Flags;
        // Only F7 starts unlocked, and it sits on page 2 in slot 1.
        SecurePlayerPrefs.SetString("UnlockedFlags", new List<string> { "F7" }.XmlSerializeToString());
        var shopTabs = scene.MenuRect("ShopMenu").gameObject.AddComponent<UISwitchMenu>();
        // Starting on tab 1 lets the test see a failed purchase switch the shop tabs back to index
        // 0.
        shopTabs.SelectedIndex = 1;
        var cloth = OneShip(GarageScene.Data("A", "A", false, 0f, 1f)).GetComponentInChildren<Flag>().GetComponent<SkinnedMeshRenderer>().material;
        // Ten gold is too little for the Dragon flag, so the buy below must be refused.
        scene.Account.HardCurrency = 10;

        var ui = Shop<FlagsUI>();
        Assert.Equal("PAGE 1/2", ui.PageCountText.text);
        Click(ui.NextButton);
        Assert.Equal("PAGE 2/2", ui.PageCountText.text);
        Assert.False(ui.NextButton.Interactable);
        // Page 2 shows flags 6 to 11, so slot 1 is F7 and slot 2 is Dragon.
        Assert.Equal(flags.Skip(6).Select(f => f.Icon), Enumerable.Range(0, 6).Select(i => Slot(ui, i).SkinImage.sprite));

        Click(Slot(ui, 1).EquipButton);
        Assert.Equal("F7", scene.Players[0].ShipStats.FlagId);
        Assert.True(Probe(ui, 1).Selected);
        // F7 is now Selected, and every other slot, all of them locked, offers only Preview.
        Assert.Equal("Preview Selected Preview Preview Preview Preview", States(ui));
        Assert.Same(flags[7].Texture, cloth.mainTexture);

        Click(Slot(ui, 2).PreviewButton);
        Assert.Same(flags[8].Texture, cloth.mainTexture);
        // The refused buy leaves the gold and the unlock list unchanged, records the Android call,
        // and moves the tabs to index 0.
        Click(ui.BuyButton);
        Assert.Equal(10, scene.Account.HardCurrency);
        Assert.Contains(AndroidJavaObject.Calls, c => c.Method == "ADShowNative");
        Assert.True(shopTabs.gameObject.activeSelf);
        Assert.Equal(0, shopTabs.SelectedIndex);
        Assert.Equal(new[] { "F7" }, Unlocked("UnlockedFlags"));

        // Closing the shop drops the Dragon preview and puts back the equipped F7 texture.
        ui.gameObject.SetActive(false);
        Assert.Same(flags[7].Texture, cloth.mainTexture);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void WeaponPreviewFillsWhilePausedThenBuyInCashAndRefuseWhenShort()
    {
        var model = Child(scene.Assets.transform, "A1Model");
        // The model is registered under the same path as a1.Prefab, so previewing the weapon can
        // load it and mount a clone of it.
        Resources.Register("Guns/SpecialA1", model);
        var a1 = Weapon("SpecialA1", 1000);
        a1.Duration = 10;
        a1.CoolDown = 30;
        // DamageUI is the value the damage bar is expected to fill to (0.8).
        a1.DamageUI = 0.8f;
        a1.Prefab.Path = "Guns/SpecialA1";
        // The special gun's turret, mounted in the hangar too.
        model.AddComponent<PlayerTurretAI>();
        model.AddComponent<SpecialTurret>().SpecialGun = a1;
        scene.Db.SpecialGuns.AddRange(new[] { a1, Weapon("SpecialB1", 1000) });
        var box = scene.MenuRect("MessageBox");
        scene.Menus.MessageBoxTitle = MakeUi<Text>();
        scene.Menus.MessageBoxText = MakeUi<Text>();
        var ship = OneShip(GarageScene.Data("A", "A", false, 0f, 1f));
        // Both weapons cost 1000 Cash: the first buy leaves 500 and the second must be refused.
        scene.Account.SoftCurrency = 1500;

        // Two slots hold both weapons on one page. The setup adds the stat fields that only
        // WeaponsUI has.
        var ui = Shop<WeaponsUI>(w => { w.DurationText = MakeUi<Text>(); w.CoolDown = MakeUi<Text>(); w.Damage = MakeUi<Image>(); }, 2);
        Assert.Equal("PAGE 1/1", ui.PageCountText.text);
        // The bar still reaches 0.8 after 1.1 s of steps with timeScale 0, so its fill does not
        // use scaled time.
        Time.timeScale = 0f;
        Click(Slot(ui, 0).PreviewButton);
        Assert.Equal("10 sec", ui.DurationText.text);
        Assert.Equal("30 sec", ui.CoolDown.text);
        EngineLoop.RunFor(1.1f, 0.1f);
        Assert.Equal(0.8f, ui.Damage.fillAmount, 3);
        Assert.Contains(ship.ShipObject.GetComponentsInChildren<Transform>(), t => t.name == "A1Model(Clone)");
        // timeScale is restored before buying, so the rest of the test runs at normal speed.
        Time.timeScale = 1f;

        Click(ui.BuyButton);
        Assert.Equal(500, scene.Account.SoftCurrency);
        Assert.Equal(new[] { "SpecialA1" }, Unlocked("UnlockedWeapons"));
        Assert.Equal("SpecialA1", scene.Player("ShipA").ShipStats.SpecialGunId);

        Click(Slot(ui, 1).PreviewButton);
        // English is set only for the refused purchase, so the message box text can be compared
        // with the English strings. The finally block puts back Chinese even if the click throws.
        LanguageManager.mLanguage = Language.English;
        try
        {
            Click(ui.BuyButton);
        }
        finally
        {
            LanguageManager.mLanguage = Language.Chinese;
        }
        Assert.Equal(500, scene.Account.SoftCurrency);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("You don't have enough Cash for this purchase.", scene.Menus.MessageBoxText.text);
        Assert.Equal("Insufficient Funds", scene.Menus.MessageBoxTitle.text);
        Assert.Equal(new[] { "SpecialA1" }, Unlocked("UnlockedWeapons"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CurrentWeaponShowsEquippedBuiltInOrNothing()
    {
        // Ship A has SpecialA1 saved. Ship B has a built-in turret and nothing saved, yet is
        // expected to show SpecialC2's icon. Ship C's saved ID "Gone" matches no weapon in the
        // database.
        Sprite a1 = GarageScene.Sprite(), c2 = GarageScene.Sprite();
        Resources.Register("Icons/A1", a1);
        Resources.Register("Icons/C2", c2);
        scene.Db.SpecialGuns.AddRange(new[] { Weapon("SpecialA1", 1, "Icons/A1"), Weapon("SpecialC2", 1, "Icons/C2") });
        var turret = GarageScene.Data("B", "B", false, 0f, 1f);
        turret.BuildInTurret = true;
        scene.Tank("ShipA", GarageScene.Data("A", "A", false, 0f, 1f));
        scene.Tank("ShipB", turret);
        scene.Tank("ShipC", GarageScene.Data("C", "C", false, 0f, 1f));
        GarageScene.SaveStats("ShipA", s => s.SpecialGunId = "SpecialA1");
        GarageScene.SaveStats("ShipC", s => s.SpecialGunId = "Gone");
        scene.Garage();
        var ui = MakeUi<CurrentWeaponUI>(w => { w.Image = MakeUi<Image>(); w.Glow = MakeUi<Image>(); w.GarageMenu = scene.Menu; });
        EngineLoop.Step(0.1f);
        // The indicator draws ship A's weapon after a single step.
        Assert.Same(a1, ui.Image.sprite);

        scene.Menu.Next();
        Assert.Same(c2, ui.Image.sprite);

        scene.Menu.Next();
        // For a weapon ID missing from the database, both the icon and its glow are hidden.
        Assert.False(ui.Image.gameObject.activeSelf);
        Assert.False(ui.Glow.gameObject.activeSelf);

        // Equipping on the current ship redraws at once.
        scene.Players[2].ShipStats.SpecialGunId = "SpecialA1";
        scene.Players[2].Save();
        Assert.True(ui.Image.gameObject.activeSelf);
        Assert.Same(a1, ui.Image.sprite);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LockedCommanderShowsLockedUntilUnlocked()
    {
        var free = ScriptableObject.CreateInstance<CommanderDataObject>();
        var locked = ScriptableObject.CreateInstance<CommanderDataObject>();
        locked.Locked = true;
        // Commander 0 is free and commander 1 is locked.
        scene.Db.Commanders.AddRange(new[] { free, locked });
        var lockIcon = new GameObject("Lock");
        MakeUi<CurrentCommanderUI>(c => c.LockedObject = lockIcon);
        Assert.False(lockIcon.activeSelf);

        // Changing the current index updates the lock icon immediately, with no step.
        scene.Account.CurrentCommandorIndex = 1;
        Assert.True(lockIcon.activeSelf);
        scene.Account.UnlockCommandor(1);
        Assert.False(lockIcon.activeSelf);
        // A fresh Account still sees commander 1 unlocked, so the unlock is saved rather than held
        // only in memory.
        Assert.True(MakeUi<Account>("NextRun").ContainsCommandor(1));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FlagsAdRewardUnlocksAndEquipsTheHighlightedFlag()
    {
        for (int i = 0; i < 3; i++)
            scene.Db.Flags.Add(new Database.Flag { ID = "F" + i, Icon = GarageScene.Sprite(), Texture = new Texture2D(1, 1) });
        var ship = OneShip(GarageScene.Data("A", "A", false, 0f, 1f));
        var ui = Shop<FlagsUI>(f => f.VideoAdButton = MakeUi<UIButton>("Video"));

        Click(Slot(ui, 2).PreviewButton);
        // The video button's onClick is invoked directly, and the ad reward is expected to apply
        // at once.
        ui.VideoAdButton.onClick.Invoke();
        Assert.Equal(new[] { "F2" }, Unlocked("UnlockedFlags"));
        Assert.Equal("F2", ship.ShipStats.FlagId);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
