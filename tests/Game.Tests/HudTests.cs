/*
 * Checks the HUD radar and the objective markers by registering units through EventManager and
 * stepping the engine loop. Radar builds an inactive 150x150 radar frame with a Map child holding
 * inactive blip prefabs and only then activates it. Blips lists the active children of the map,
 * which are the radar's copies. Hud sets up a 1000x500 screen, a main camera and a canvas holding
 * a HudObjective. Icon makes one ObjectiveIcon, and the tests read its labels, screen position and
 * arrow after each step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Hud;
using Xunit;

public class HudTests : TestHost
{
    /// <summary>
    /// Frame time passed to every engine step.
    /// </summary>
    const float Dt = 0.02f;

    // ---- Radar ----

    RectTransform map;
    Image targetSprite;

    GameRadar Radar(float zoom = 1f)
    {
        // The radar object stays inactive until every field is assigned and is activated at the
        // end.
        var go = new GameObject("Radar", typeof(RectTransform));
        go.SetActive(false);
        var frame = (RectTransform)go.transform;
        frame.sizeDelta = new Vector2(150, 150);
        map = (RectTransform)Child(frame, "Map", typeof(RectTransform)).transform;

        var radar = go.AddComponent<GameRadar>();
        radar.thisRadar = frame;
        radar.Map = map;
        radar.Zoom = zoom;
        // The blip prefabs are parented under map, so map must be assigned before these calls.
        radar.EnemyPrefab = BlipPrefab("Enemy");
        radar.AllyPrefab = BlipPrefab("Ally");
        radar.DestinationPrefab = BlipPrefab("Destination");
        targetSprite = new GameObject("Target").AddComponent<Image>();
        targetSprite.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        targetSprite.rectTransform.sizeDelta = new Vector2(40, 40);
        radar.TargetSprite = targetSprite;
        go.SetActive(true);
        return radar;
    }

    Image BlipPrefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(map, false);
        var image = go.AddComponent<Image>();
        // Prefabs are red, while copies are expected white, so the colour check proves the radar
        // sets the colour itself.
        image.color = Color.red;
        return image;
    }

    Image[] Blips()
    {
        // The prefabs are inactive, so only the radar's live copies are counted, in sibling order.
        return Enumerable.Range(0, map.childCount).Select(i => map.GetChild(i).gameObject)
            .Where(g => g.activeSelf).Select(g => g.GetComponent<Image>()).ToArray();
    }

    static Transform Unit(float x, float z, float yaw = 0f)
    {
        var t = new GameObject("Unit").transform;
        t.position = new Vector3(x, 0, z);
        // The yaw goes on the y axis, which the radar shows as a z rotation of the blip.
        t.eulerAngles = new Vector3(0, yaw, 0);
        return t;
    }

    [Fact]
    public void RadarShowsABlipPerUnitAroundThePlayerAndRemovesItWhenTheUnitGoes()
    {
        var radar = Radar();
        EventManager.RegisterPlayer(Unit(0, 0));
        var enemy = Unit(30, 40, yaw: 90);
        var ally = Unit(-10, 0);
        var destination = Unit(0, 20);
        var prefab = radar.EnemyPrefab.rectTransform;
        // The prefab gets an unusual size, anchors, pivot and an Icon child, so the test can check
        // that copies keep that layout.
        prefab.sizeDelta = new Vector2(24, 18);
        prefab.anchorMin = prefab.anchorMax = Vector2.zero;
        prefab.pivot = new Vector2(0, 1);
        ((RectTransform)Child(prefab, "Icon", typeof(RectTransform)).transform).sizeDelta = new Vector2(8, 6);
        EventManager.RegisterEnemy(enemy);
        EventManager.RegisterAlly(ally);
        EventManager.RegisterDestination(destination);
        // A camera yaw of 45 is expected to turn the whole radar frame to z = 45.
        EventManager.CameraYawChanged(45);

        var blips = Blips();
        Assert.Equal(3, blips.Length);
        Assert.All(blips, b => Assert.Equal(Color.white, b.color));
        var copy = blips[0].rectTransform;
        Assert.Equal((new Vector2(24, 18), Vector2.zero, Vector2.zero, new Vector2(0, 1)), (copy.sizeDelta, copy.anchorMin, copy.anchorMax, copy.pivot));
        Assert.Equal(new Vector2(8, 6), ((RectTransform)copy.GetChild(0)).sizeDelta);
        EngineLoop.Step(Dt);
        // At zoom 1, a unit at (30, 40) maps to blip (30, 40), and the enemy's yaw of 90 shows as
        // −90.
        AssertNear(new Vector3(30, 40, 0), blips[0].transform.localPosition);
        Assert.Equal(0f, Mathf.DeltaAngle(blips[0].transform.localEulerAngles.z, -90f), 3);
        AssertNear(new Vector3(-10, 0, 0), blips[1].transform.localPosition);
        Assert.Equal(45f, radar.thisRadar.localEulerAngles.z, 3);

        EventManager.RegisterTargetEnemy(enemy);
        // Targeting an enemy swaps its blip to the target sprite and size without adding a blip.
        Assert.Same(targetSprite.sprite, blips[0].sprite);
        Assert.Equal(new Vector2(40, 40), blips[0].rectTransform.sizeDelta);
        Assert.Equal(3, Blips().Length);

        // The GameObjects are kept because the blips are expected to be destroyed, and a destroyed
        // object only compares equal to null.
        var objects = blips.Select(b => b.gameObject).ToArray();
        EventManager.EnemyKilled(enemy);
        EventManager.AllyKilled(ally);
        EventManager.UnregisterDestination(destination);
        EngineLoop.Step(Dt);
        Assert.All(objects, o => Assert.True(o == null));
        Assert.Empty(Blips());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DestroyTargetsObjectiveMarksItsTargetsOnTheRadarWhenItBegins()
    {
        Radar();
        EventManager.RegisterPlayer(Unit(0, 0));
        var guns = new[] { Unit(30, 40), Unit(-30, 40) };
        var other = Unit(0, 50);
        foreach (var unit in guns.Append(other)) EventManager.RegisterEnemy(unit);
        var group = Make<MissionDestructibles>(d => d.DestructibleItems = guns);
        // Both guns must be destroyed, and the third enemy is outside the group.
        var condition = new ObjectiveConditionData { ConditionType = ConditionType.DestroyTargets, Destructibles = new[] { group }, RequiredTargets = 2 };
        Make<Mission>(m =>
        {
            // SetField fills the mission's Data and Objectives fields before the mission starts.
            SetField(m, "Data", ScriptableObject.CreateInstance<MissionDataObject>());
            SetField(m, "Objectives", new List<MissionObjective> { new MissionObjective { ObjectiveConditionData = new List<ObjectiveConditionData> { condition } } });
        });
        int completed = 0;
        MissionEvents.OnMissionComplete += () => completed++;

        EngineLoop.Step(Dt);
        var blips = Blips();
        Assert.Equal(3, blips.Length);
        Assert.Same(targetSprite.sprite, blips[0].sprite);
        Assert.Same(targetSprite.sprite, blips[1].sprite);
        // The blips follow registration order, so the two guns come first and the other enemy
        // keeps no sprite.
        Assert.Null(blips[2].sprite);

        EventManager.EnemyKilled(guns[0]);
        EngineLoop.Step(Dt);
        Assert.True(blips[0].gameObject == null);
        Assert.Equal(2, Blips().Length);
        Assert.Equal(0, completed);
        EventManager.EnemyKilled(guns[1]);
        // Completion is counted with no step in between, so the second kill completes the
        // objective right away.
        Assert.Equal(1, completed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(1f, 300f, 400f, 40f, 53.333f)]
    [InlineData(2f, 30f, 40f, 15f, 20f)]
    public void RadarClampsFarUnitsToTwoThirdsOfItsRadiusAndDividesByZoom(float zoom, float x, float z, float blipX, float blipY)
    {
        Radar(zoom);
        EventManager.RegisterPlayer(Unit(0, 0));
        EventManager.RegisterEnemy(Unit(x, z));
        EngineLoop.Step(Dt);
        AssertNear(new Vector3(blipX, blipY, 0), Blips()[0].transform.localPosition);
    }

    [Fact]
    public void RadarIdlesBeforeAPlayerAndDropsBlipsOfUnitsDestroyedSilently()
    {
        Radar();
        var enemy = Unit(30, 40);
        EventManager.RegisterEnemy(enemy);
        var blip = Blips()[0];
        // With no player registered, three steps leave the blip at the origin and throw nothing.
        EngineLoop.Run(3, Dt);
        Assert.Equal(Vector3.zero, blip.transform.localPosition);
        Assert.Empty(EngineLoop.Exceptions);

        EventManager.RegisterPlayer(Unit(0, 0));
        EngineLoop.Step(Dt);
        AssertNear(new Vector3(30, 40, 0), blip.transform.localPosition);

        // The unit is destroyed without a kill event, and its blip must still go within two steps.
        Object.Destroy(enemy.gameObject);
        EngineLoop.Run(2, Dt);
        Assert.True(blip.gameObject == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- Objective markers ----

    HudObjective hud;

    void Hud()
    {
        // Fixes the screen at 1000x500, which is the 2:1 screen the position maths assumes.
        Screen.width = 1000;
        Screen.height = 500;
        new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<CanvasScaler>();
        // UnitType is the suffix on distance labels, as in "50 M".
        hud = MakeUi<HudObjective>("Hud", h => h.UnitType = "M", canvas.transform);
    }

    static ObjectiveIcon Icon(Vector3 position, ObjectiveIcon.HideType hide = ObjectiveIcon.HideType.None)
    {
        var go = new GameObject("Objective");
        // Kept inactive while its fields are set, and activated last.
        go.SetActive(false);
        go.transform.position = position;
        var prefab = new GameObject("IconPrefab");
        prefab.SetActive(false);
        var icon = go.AddComponent<ObjectiveIcon>();
        icon.UIIconPrefab = prefab.AddComponent<Image>();
        // The 20 px offset keeps clamped icons 20 px inside the screen edge, at x = 20 or x = 980
        // on a 1000 px screen.
        icon.ScreenOffset = new Vector2(20, 20);
        icon.TextLeft = Child<Text>(go.transform, "Label");
        icon.TextRight = Child<Text>(go.transform, "Label");
        icon.TextTop = Child<Text>(go.transform, "Label");
        icon.TextBottem = Child<Text>(go.transform, "Label");
        icon.Arrow = new GameObject("Arrow").AddComponent<Image>();
        // The expected arrow angles are 10 past ±90, at 100 and −80.
        icon.AngleOffset = 10;
        icon.HideIcon = hide;
        go.SetActive(true);
        return icon;
    }

    static string[] Shown(ObjectiveIcon icon)
    {
        // Returns the text of each label that is currently shown.
        return new[] { icon.TextLeft, icon.TextRight, icon.TextTop, icon.TextBottem }
            .Where(t => t.gameObject.activeSelf).Select(t => t.text).ToArray();
    }

    static void AssertScreen(float x, float y, ObjectiveIcon icon)
    {
        Assert.Equal(x, icon.UIIcon.transform.position.x, 2);
        Assert.Equal(y, icon.UIIcon.transform.position.y, 2);
    }

    [Fact]
    public void MarkerShowsTheDistanceAheadAndSitsOnTheEdgeWithAnArrowOffScreen()
    {
        Hud();
        var icon = Icon(new Vector3(0, 0, 50));
        var far = Icon(new Vector3(0, 0, 200));
        EngineLoop.Step(Dt);

        Assert.False(icon.Arrow.gameObject.activeSelf);
        Assert.Equal(new[] { "50 M" }, Shown(icon));
        Assert.True(icon.TextTop.gameObject.activeSelf);
        // An icon straight ahead sits at the screen centre, (500, 250).
        AssertScreen(500, 250, icon);
        Assert.Equal(0, far.UIIcon.transform.GetSiblingIndex());
        // The nearer icon gets the higher sibling index, so it is drawn over the farther one.
        Assert.Equal(1, icon.UIIcon.transform.GetSiblingIndex());

        // Viewport x 1.4 at 50 ahead with a 60 degree view on a 2:1 screen.
        icon.transform.position = new Vector3(0.9f * 2 * 50 * Mathf.Tan(30 * Mathf.Deg2Rad) * 2, 0, 50);
        EngineLoop.Step(Dt);
        // x is 0.9 × 2 × 50 × tan 30° × 2 ≈ 103.9, which lies off screen, so the icon is clamped
        // to 1000 − 20.
        AssertScreen(980, 250, icon);
        Assert.True(icon.TextLeft.gameObject.activeSelf);
        // The distance is √(103.9² + 50²) ≈ 115.3, shown as "115 M".
        Assert.Equal(new[] { "115 M" }, Shown(icon));
        Assert.True(icon.Arrow.gameObject.activeSelf);
        Assert.Equal(100f, icon.Arrow.transform.eulerAngles.z, 2);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MarkerBehindTheCameraGoesToTheEdgeOppositeItsReflection()
    {
        Hud();
        var icon = Icon(new Vector3(0, 0, -50));
        EngineLoop.Step(Dt);

        // The target is behind the camera, so the icon is placed on the left edge at the offset of
        // 20 and uses the right label.
        AssertScreen(20, 250, icon);
        Assert.True(icon.TextRight.gameObject.activeSelf);
        Assert.Equal(new[] { "50 M" }, Shown(icon));
        Assert.True(icon.Arrow.gameObject.activeSelf);
        Assert.Equal(0f, Mathf.DeltaAngle(icon.Arrow.transform.eulerAngles.z, -80f), 2);
    }

    [Fact]
    public void MarkerWithHideIconHidesWithinTheHideDistance()
    {
        Hud();
        // At 15 away the icon is expected hidden, and at 25 shown.
        var icon = Icon(new Vector3(0, 0, 15), ObjectiveIcon.HideType.HideIcon);
        EngineLoop.Step(Dt);
        Assert.False(icon.UIIcon.gameObject.activeSelf);

        icon.transform.position = new Vector3(0, 0, 25);
        EngineLoop.Step(Dt);
        Assert.True(icon.UIIcon.gameObject.activeSelf);
    }

    [Fact]
    public void MarkerIsListedOnceAndNothingMovesWithoutAMainCamera()
    {
        Hud();
        var icon = Icon(new Vector3(0, 0, 50));
        EngineLoop.Step(Dt);
        // Registered by OnEnable and again by Start: once disabled it must no longer be updated.
        icon.gameObject.SetActive(false);
        icon.transform.position = new Vector3(0, 0, 30);
        EngineLoop.Step(Dt);
        Assert.Equal("50 M", icon.TextTop.text);
        Assert.False(icon.UIIcon.gameObject.activeSelf);

        icon.gameObject.SetActive(true);
        // With no main camera, two steps must neither move the icon nor throw.
        Camera.main.gameObject.SetActive(false);
        EngineLoop.Run(2, Dt);
        Assert.Equal("50 M", icon.TextTop.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ResetRadarTakesItsBlipsOff()
    {
        var radar = Radar();
        EventManager.RegisterPlayer(Unit(0, 0));
        EventManager.RegisterEnemy(Unit(30, 40));
        EventManager.RegisterAlly(Unit(-10, 0));
        Assert.Equal(2, Blips().Length);
        // After a reset, the next step leaves no active blips.
        radar.ResetRadar();
        EngineLoop.Step(Dt);
        Assert.Empty(Blips());
    }
}
