using System;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Audio;
using Xunit;

public class AdsTests : TestHost
{
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        // The component is added when the object is created, so it exists before the object is
        // parented; the caller gets it back through GetComponent.
        var go = new GameObject(name, typeof(T));
        go.transform.SetParent(parent.transform);
        return go.GetComponent<T>();
    }

    static void Click(Button button)
    {
        // Only a left-button event is built, with no position or event system, which is enough for
        // the button's own click handling.
        button.OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Left });
    }

    static string[] JavaCalls()
    {
        // Reduces the recorded Java calls to their method names in call order, so tests can
        // compare them as a plain array.
        return AndroidJavaObject.Calls.Select(c => c.Method).ToArray();
    }

    // The persistent interstitial popup: PopMananager with its PopComponent, three images, a bar and Continue.
    static PopComponent BuildPopup()
    {
        var go = new GameObject("PopMananager");
        // Kept inactive while the fields are assigned, so the popup components first wake at the
        // SetActive(true) below with popImages, bar and Continue already set.
        go.SetActive(false);
        var pop = go.AddComponent<PopComponent>();
        go.AddComponent<PopMananager>();
        pop.popImages = new[] { Child<Image>(go, "Ad1"), Child<Image>(go, "Ad2"), Child<Image>(go, "Ad3") };
        pop.bar = Child<Image>(go, "Bar");
        pop.Continue = Child<Button>(go, "Continue");
        go.SetActive(true);
        return pop;
    }

    // Database with one shell type, audio, scene context and the projectile pool a gun needs.
    static void BuildBattle()
    {
        var shell = new GameObject("Shell");
        shell.SetActive(false);
        shell.AddComponent<Projectile>();
        var db = new GameObject("Database");
        db.SetActive(false);
        // A single FlakCannon entry whose shell is the inactive Shell object; BuildShip gives
        // every ship the same projectile type so its gun can look this entry up.
        db.AddComponent<Database>().Projectiles.Add(new Database.Projectile { Type = ProjectileType.FlakCannon, Shell = shell });
        db.SetActive(true);
        new GameObject("Audio").AddComponent<AudioManager>();
        new GameObject("LoadInScenes").AddComponent<LoadInScenes>();
        var spawner = new GameObject("SpawnManager");
        spawner.SetActive(false);
        // Both pools go on one inactive object, named Projectiles and Ships, before SpawnManager
        // is added and the object is activated.
        spawner.AddComponent<SpawnPool>().poolName = "Projectiles";
        spawner.AddComponent<SpawnPool>().poolName = "Ships";
        spawner.AddComponent<SpawnManager>();
        spawner.SetActive(true);
    }

    static T BuildShip<T>(bool controllable) where T : Fireable
    {
        var ship = new GameObject("Ship");
        ship.SetActive(false);
        var gun = Child<Gun>(ship, "Gun");
        // One fire position per gun, so each shot is expected to add exactly one Projectile, which
        // is what Shells counts.
        gun.FirePositions = new[] { new GameObject("Muzzle").transform };
        // The ship is returned still inactive; each test activates it after any extra setup, such
        // as the enemy's behavior listener.
        var fireable = ship.AddComponent<T>();
        fireable.Guns.Add(gun);
        fireable.ProjectileType = ProjectileType.FlakCannon;
        fireable.Controllable = controllable;
        return fireable;
    }

    static int Shells()
    {
        return UnityEngine.Object.FindObjectsOfType<Projectile>().Length;
    }

    [Fact]
    public void SixthPlayerShotOpensThePopupWhoseContinueAppearsAfterTwoSeconds()
    {
        var pop = BuildPopup();
        BuildBattle();
        var fireable = BuildShip<PlayerFireable>(true);
        fireable.gameObject.SetActive(true);
        // One 0.1 s step runs the loop before any input arrives.
        EngineLoop.Step(0.1f);
        EventManager.TargetChanged(new GameObject("Target").transform);

        // The first five shots each add a shell while the player counter stays at 0 and time runs
        // normally.
        for (int i = 0; i < 5; i++) EventManager.FireInput();
        Assert.Equal(5, Shells());
        Assert.Equal(0, PlayerFireable.fireCount);
        Assert.Equal(1f, Time.timeScale);

        // The sixth input adds no shell; instead the counter reads 5, time stops, the native ad is
        // requested once, exactly one of the three images shows and Continue stays hidden.
        EventManager.FireInput();
        Assert.Equal(5, Shells());
        Assert.Equal(5, PlayerFireable.fireCount);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new[] { "ADShowNative" }, JavaCalls());
        Assert.Single(pop.popImages, image => image.gameObject.activeSelf);
        Assert.False(pop.Continue.gameObject.activeSelf);

        // The bar is checked after each 0.5 s step: 0.25 at 0.5 s, 0.5 at 1 s, 0.75 at 1.5 s, so
        // it fills over 2 s even though Time.timeScale is 0.
        foreach (float fill in new[] { 0.25f, 0.5f, 0.75f })
        {
            EngineLoop.Step(0.5f);
            Assert.Equal(fill, pop.bar.fillAmount, 3);
            Assert.False(pop.Continue.gameObject.activeSelf);
        }
        // At 2 s the bar is full, and only then does Continue appear.
        EngineLoop.Step(0.5f);
        Assert.Equal(1f, pop.bar.fillAmount, 3);
        Assert.True(pop.Continue.gameObject.activeSelf);

        // Continue hides all images and itself and restores timeScale to 1.
        Click(pop.Continue);
        Assert.DoesNotContain(pop.popImages, image => image.gameObject.activeSelf);
        Assert.False(pop.Continue.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EnemyShotsDoNotCountTowardThePopup()
    {
        BuildPopup();
        BuildBattle();
        var enemy = BuildShip<EnemyFireable>(false);
        var agent = Child<BehaviorEventListener>(enemy.gameObject, "Tree");
        enemy.gameObject.SetActive(true);
        EngineLoop.Step(0.1f);
        // The counter is static, so it is cleared after setup; only the enemy shot below could
        // then change it.
        PlayerFireable.fireCount = 0;

        var target = new GameObject("Target");
        target.transform.position = new Vector3(0, 0, 50);
        // The enemy fires through its behavior listener at a target 50 units ahead: one shell
        // appears, but the player counter and timeScale are untouched.
        agent.ShipAttack(target.transform);
        Assert.Equal(1, Shells());
        Assert.Equal(0, PlayerFireable.fireCount);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void NativeCallbackAndPopOutContinueLeadIntoThePopupAndOffAndroidTheCallerGoesOn()
    {
        var pop = BuildPopup();
        var outGo = new GameObject("PopOut");
        // Inactive while its fields are assigned, as with the popup.
        outGo.SetActive(false);
        var popOut = outGo.AddComponent<PopOutManager>();
        var panel = new GameObject("Panel");
        panel.transform.SetParent(outGo.transform);
        // The panel starts hidden; ShowPopImage is expected to show it together with the given
        // text.
        panel.SetActive(false);
        popOut.Continue = Child<Button>(panel, "Continue");
        popOut.OutText = Child<Text>(outGo, "Text");
        outGo.SetActive(true);

        popOut.ShowPopImage("Low fuel");
        Assert.Equal("Low fuel", popOut.OutText.text);
        Assert.True(panel.activeSelf);
        // Continue on the pop-out hides its panel and opens the interstitial popup: time stops,
        // one image shows and its Continue waits.
        Click(popOut.Continue);
        Assert.False(panel.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Single(pop.popImages, image => image.gameObject.activeSelf);
        Assert.False(pop.Continue.gameObject.activeSelf);

        // Native_CallBack shows the popup's Continue at once, without waiting out the two-second
        // bar.
        pop.Native_CallBack();
        Assert.True(pop.Continue.gameObject.activeSelf);
        Click(pop.Continue);

        // With the platform set to WindowsPlayer, ShowPopImage still shows one image and stops
        // time, but the Java call list still holds only the earlier ADShowNative, so no further
        // native ad is requested.
        Application.platform = RuntimePlatform.WindowsPlayer;
        pop.ShowPopImage();
        Assert.Equal(new[] { "ADShowNative" }, JavaCalls());
        Assert.Single(pop.popImages, image => image.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void MobileTypeCallbackShowsChannelButtonsOnlyForOppo()
    {
        // The static remembered mobile type is cleared, so the first component below starts
        // without one.
        MobileComponent.Mobile = "";
        MobileComponent Build()
        {
            // Both buttons are created hidden in the setup callback passed to Make.
            return Make<MobileComponent>("Mobile", mobile =>
            {
                mobile.MoreExciting = Child<Button>(mobile.gameObject, "More");
                mobile.Privacy = Child<Button>(mobile.gameObject, "Privacy");
                mobile.MoreExciting.gameObject.SetActive(false);
                mobile.Privacy.gameObject.SetActive(false);
            });
        }

        var first = Build();
        // Creating the component asks Java for the mobile type.
        Assert.Equal(new[] { "ADShowMobileType" }, JavaCalls());
        // An Oppo answer shows both channel buttons, and each one then makes its own Java call.
        first.MobileType_CallBack("Oppo");
        Assert.True(first.Privacy.gameObject.activeSelf);
        Assert.True(first.MoreExciting.gameObject.activeSelf);
        Click(first.Privacy);
        Click(first.MoreExciting);
        Assert.Equal(new[] { "ADShowMobileType", "ADShowPrivacy", "ADShowMoreExciting" }, JavaCalls());

        // The second component makes no new Java call and shows both buttons without any callback,
        // so the earlier Oppo answer carries over between instances.
        var second = Build();
        Assert.Equal(3, AndroidJavaObject.Calls.Count);
        Assert.True(second.Privacy.gameObject.activeSelf);
        Assert.True(second.MoreExciting.gameObject.activeSelf);

        // A Vivo answer hides both buttons again, even on a component that had shown them.
        second.MobileType_CallBack("Vivo");
        Assert.False(second.Privacy.gameObject.activeSelf);
        Assert.False(second.MoreExciting.gameObject.activeSelf);
    }

    [Fact]
    public void RatePromptShowsFromThreeAsksAndRateOrNotNowCloseIt()
    {
        vg_interstitial.GBundleId = "com.example.naval";
        RateScreen Build()
        {
            return Make<RateScreen>("Rate", rate =>
            {
                rate.Screen = new GameObject("Screen");
                rate.Screen.SetActive(false);
            });
        }

        // With AskToRate at 3 the screen shows on start; NotNow hides it, resets AskToRate to 0
        // and sets ShowRateButton to 1.
        PlayerPrefs.SetInt("AskToRate", 3);
        var rate = Build();
        Assert.True(rate.Screen.activeSelf);
        rate.NotNow();
        Assert.False(rate.Screen.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("AskToRate"));
        Assert.Equal(1, PlayerPrefs.GetInt("ShowRateButton"));

        // At 2 asks the screen stays hidden.
        PlayerPrefs.SetInt("AskToRate", 2);
        Assert.False(Build().Screen.activeSelf);

        PlayerPrefs.SetInt("AskToRate", 3);
        rate = Build();
        // Rate opens the market URL built from the bundle id, sets NoRate to 1 and hides the
        // screen; with NoRate set, a further build shows nothing.
        rate.Rate();
        Assert.Equal(new[] { "market://details?id=com.example.naval" }, Application.OpenedURLs);
        Assert.Equal(1, PlayerPrefs.GetInt("NoRate"));
        Assert.False(rate.Screen.activeSelf);
        Assert.False(Build().Screen.activeSelf);
    }

    const string Server = "https://houseads.example/loadbanneringame.php?";
    // A 2x1 RGB PNG.
    static readonly byte[] BannerPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAADUlEQVR4nGP4zwAE/wEHAAH/4iOeWQAAAABJRU5ErkJggg==");

    static vg_interstitialingame BuildHouseAd(string bannerXml)
    {
        vg_interstitial.GBundleId = "com.example.naval";
        // The stub WWW matches a reply only on the exact URL, so this must equal the request the
        // ad builds from the bundle id and device id; any other https URL gets a connection error.
        WWW.RegisterReply(Server + "load=0&bid=com.example.naval&deviceid=" + SystemInfo.deviceUniqueIdentifier, bannerXml);
        // The image URL named in the served XML gets the PNG bytes.
        WWW.RegisterReply("http://houseads.example/banner.png", BannerPng);
        var canvas = new GameObject("InstCanvas", typeof(CanvasScaler));
        return Make<vg_interstitialingame>("HouseAd", ad =>
        {
            ad.instcanvas = canvas;
            ad.instImage = Child<Image>(canvas, "Banner");
        });
    }

    static int Now()
    {
        // Current Unix time in whole seconds.
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    [Fact]
    public void HouseAdShowsTheServedBannerAndClosesAfterItsClick()
    {
        var ad = BuildHouseAd("<banner><packed>1</packed><image>http://houseads.example/banner.png</image><spotid>7</spotid>"
            + "<adid>42</adid><link>IAP:gold</link><showtimeout>30</showtimeout></banner>");
        int before = Now();
        // Runs the loop so that the ad's XML and image requests, which the stub WWW answers at
        // once, are handled.
        EngineLoop.Run(2, 0.1f);

        Assert.True(ad.instcanvas.activeSelf);
        // A width of 2 matches the 2x1 PNG, so the served image was decoded into the banner's
        // sprite.
        Assert.Equal(2, ad.instImage.sprite.texture.width);
        Assert.Equal(0f, Time.timeScale);
        // The XML's showtimeout of 30 becomes a stored time 1800 s (30 × 60) ahead; the range
        // allows for the clock between the reading before the run and now.
        Assert.InRange(PlayerPrefs.GetInt("vginstshowtimeoutpromo"), before + 1800, Now() + 1800);
        // The impression report carries the spotid 7 and adid 42 from the XML.
        Assert.Contains(WWW.Requests, url => url.StartsWith(Server + "impressieok=1&spotid=7&adid=42&"));

        ad.clicked();
        Assert.Contains(WWW.Requests, url => url.StartsWith(Server + "clicked=1&spotid=7&adid=42&"));
        // The first 0.03 s step restores timeScale while the canvas still shows; the second hides
        // the canvas and destroys the component, which then compares equal to null.
        EngineLoop.Step(0.03f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ad.instcanvas.activeSelf);
        EngineLoop.Step(0.03f);
        Assert.False(ad.instcanvas.activeSelf);
        Assert.True(ad == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void HouseAdPackedZeroShowsNothing()
    {
        // A packed value of "zero" shows no banner.
        var ad = BuildHouseAd("<banner><packed>zero</packed></banner>");
        EngineLoop.Run(2, 0.1f);

        Assert.False(ad.instcanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Only the XML request is made, with no image or impression request, and no timeout is
        // stored.
        Assert.Single(WWW.Requests);
        Assert.Equal(0, PlayerPrefs.GetInt("vginstshowtimeoutpromo"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheRKeyLeavesTheSavesAlone()
    {
        // With the popup in the scene, one step with R held must leave the saved Gold value at 5.
        BuildPopup();
        PlayerPrefs.SetInt("Gold", 5);
        Input.SetKey(KeyCode.R, true);
        EngineLoop.Step(0.02f);
        Assert.Equal(5, PlayerPrefs.GetInt("Gold"));
    }
}
