/*
 * Exercises the WelbeVel UI widgets. It covers tab menus and toggle groups driven by UIButton
 * clicks, the info-screen manager and its overlays, a slider that snaps on release, drag and drop
 * between UIDraggable and UIDroppable, a mesh-backed graphic, and ScrollRect.ScrollToMax. Most
 * components go onto objects that Inactive makes, are configured, and are then activated, so their
 * start-up code sees the filled-in fields. The engine loop is stepped wherever a component acts in
 * its update or in a coroutine.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.InfoScreens.Impl;
using WelbeVel.UI;
using Xunit;

public class MenusTests : TestHost
{
    /// <summary>
    /// The RectTransform is added at creation so the object can hold UI components. The object
    /// starts inactive so fields can be set before activation.
    /// </summary>
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    [Fact]
    public void TabButtonsSwitchMenusPagesAndSelection()
    {
        var buttons = new[] { MakeUi<UIButton>("bt0"), MakeUi<UIButton>("bt1"), MakeUi<UIButton>("bt2") };
        var next = MakeUi<UIButton>("next");
        var prev = MakeUi<UIButton>("prev");
        // Three pages, whose names fill the {CurrentName} placeholder.
        var menus = new[] { "Armor", "Guns", "Speed" }.Select(n => new GameObject(n, typeof(RectTransform)).GetComponent<RectTransform>()).ToArray();
        var page = MakeUi<Text>("page");

        var go = Inactive("switch");
        var menu = go.AddComponent<UISwitchMenu>();
        menu.UIButtons = buttons;
        menu.NextButton = next;
        menu.PreviousButton = prev;
        // With looping off, Previous is disabled on the first page and Next on the last.
        menu.CanLoop = false;
        menu.Menus = menus;
        // {Current} is shown one-based, so index 0 of three pages named Armor gives "1/3 Armor".
        menu.PageExpressions = new[] { new PageExpressionInfo { PageText = page, PageExpression = "{Current}/{Total} {CurrentName}" } };
        var indices = new List<int>();
        // The listener is added before activation, so the initial selection of index 0 is
        // recorded. That is why the list reads 0 then 1 after the click.
        menu.OnIndexChanged.AddListener(indices.Add);
        go.SetActive(true);

        Assert.Equal(new[] { true, false, false }, menus.Select(m => m.gameObject.activeSelf));
        Assert.Equal("1/3 Armor", page.text);
        Assert.False(prev.Interactable);
        Assert.True(buttons[0].Selected);

        Click(buttons[1]);
        Assert.Equal(new[] { false, true, false }, menus.Select(m => m.gameObject.activeSelf));
        Assert.Equal(new[] { 0, 1 }, indices);
        Assert.Equal("2/3 Guns", page.text);
        Assert.Equal(new[] { false, true, false }, buttons.Select(b => b.Selected));
        Assert.True(prev.Interactable);

        // Next from index 1 reaches the last page, which disables Next because looping is off.
        Click(next);
        Assert.Equal("3/3 Speed", page.text);
        Assert.False(next.Interactable);
        Assert.True(buttons[2].Selected);

        // GoldMineManager: two tabs over two buttons.
        var btMine = MakeUi<UIButton>("btMine");
        var btReward = MakeUi<UIButton>("btReward");
        var tabMine = new GameObject("tabMine");
        var tabReward = new GameObject("tabReward");
        var mineGo = Inactive("mine");
        var mine = mineGo.AddComponent<GoldMineManager>();
        // The manager's buttons and tabs are set by reflection, by name, before its object
        // activates.
        SetField(mine, "btMine", btMine);
        SetField(mine, "btReward", btReward);
        SetField(mine, "tabMine", tabMine);
        SetField(mine, "tabReward", tabReward);
        mineGo.SetActive(true);
        // On start the mine tab shows and the reward tab is hidden, and the reward button swaps
        // them.
        Assert.True(tabMine.activeSelf && !tabReward.activeSelf);
        Click(btReward);
        Assert.True(!tabMine.activeSelf && tabReward.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void InverseActiveStateMarksEveryButtonButTheChosenOne()
    {
        var buttons = new[] { MakeUi<UIButton>("bt0"), MakeUi<UIButton>("bt1"), MakeUi<UIButton>("bt2") };
        var go = Inactive("group");
        var group = go.AddComponent<UIToggleGroup>();
        group.UIButtons = buttons;
        group.ButtonActiveState = ButtonState.DisableButton;
        // After clicking the third button, the first two stay interactable and the chosen one does
        // not.
        group.InvertButtonActiveState = true;
        go.SetActive(true);

        Click(buttons[2]);
        Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.Interactable));

        // HideButton with false deactivates every button's object.
        group.SetButtonStateToAll(ButtonState.HideButton, false);
        Assert.All(buttons, b => Assert.False(b.gameObject.activeSelf));
    }

    [Fact]
    public void ManagerTogglesTheRegisteredOverlayAndASecondManagerYields()
    {
        var manager = MakeUi<InfoScreenManager>("manager");
        // The first manager becomes Instance. After one step the second has destroyed itself, and
        // Unity's == then reports it as null.
        var second = MakeUi<InfoScreenManager>("manager2");
        var screenGo = Inactive("screen");
        var screen = screenGo.AddComponent<InfoScreen>();
        var overlayGo = Inactive("overlay");
        overlayGo.AddComponent<InfoOverlay>().Screen = screen;
        // Activating the overlay links it to the screen. Each Toggle call on the manager then
        // flips that screen on, off and on.
        overlayGo.SetActive(true);

        Assert.Same(manager, InfoScreenManager.Instance);
        EngineLoop.Step(0.02f);
        Assert.True(second == null);
        Assert.Same(manager, InfoScreenManager.Instance);
        EngineLoop.Step(0.02f);

        var seen = new List<bool>();
        for (int i = 0; i < 3; i++)
        {
            InfoScreenManager.Instance.Toggle();
            seen.Add(screenGo.activeSelf);
        }
        Assert.Equal(new[] { true, false, true }, seen);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MultipleScreensStayInBoundsAndHideTogether()
    {
        var manager = MakeUi<InfoScreenManager>("manager");
        var overlay = Inactive("overlayScreen").AddComponent<InfoScreen>();
        var screens = new[] { "s0", "s1", "s2" }.Select(n => Inactive(n).AddComponent<InfoScreen>()).ToArray();
        var go = Inactive("multi");
        var multi = go.AddComponent<InfoOverlayMultipleScreens>();
        multi.OverlayScreen = overlay;
        multi.Screens = screens;
        go.SetActive(true);

        // Show during the first 0.4 seconds does not show the overlay. After 0.6 seconds in total,
        // Show brings up the overlay together with the first screen.
        EngineLoop.RunFor(0.4f, 0.1f);
        manager.Show();
        Assert.False(overlay.IsShowing);
        EngineLoop.RunFor(0.2f, 0.1f);
        manager.Show();
        Assert.True(overlay.gameObject.activeSelf && screens[0].gameObject.activeSelf);

        // Three Next calls from the first of three screens stop at the last screen instead of
        // wrapping. One Prev then returns to the middle screen.
        for (int i = 0; i < 3; i++) multi.Next();
        Assert.Equal(new[] { false, false, true }, screens.Select(s => s.gameObject.activeSelf));
        multi.Prev();
        Assert.Equal(new[] { false, true, false }, screens.Select(s => s.gameObject.activeSelf));

        // Hide deactivates the current screen and the overlay together.
        manager.Hide();
        Assert.False(screens[1].gameObject.activeSelf);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SliderSnapsOnReleaseWithOneCallback()
    {
        var go = Inactive("slider");
        var slider = go.AddComponent<UISlider>();
        slider.maxValue = 5f;
        var values = new List<float>();
        slider.onValueChanged.AddListener(values.Add);
        go.SetActive(true);

        // During the drag the value follows the pointer unsnapped, 2.6 here, and no change is
        // reported yet.
        slider.OnDrag(new PointerEventData { position = new Vector2(2f, 0f) });
        Assert.Equal(2.6f, slider.value, 3);
        Assert.Empty(values);

        // Release snaps 2.6 to the nearest whole value, 3, and reports it exactly once.
        slider.OnEndDrag(new PointerEventData());
        Assert.Equal(3f, slider.value);
        Assert.Equal(new[] { 3f }, values);

        // A click on the track, with no drag, reports the new value at once.
        slider.OnPointerDown(new PointerEventData { position = new Vector2(2f, 0f) });
        // The click value is rounded to three places before comparing, because the float from the
        // pointer position need not equal 2.6 exactly.
        Assert.Equal(new[] { 3f, 2.6f }, values.Select(v => (float)System.Math.Round(v, 3)));
    }

    [Fact]
    public void DraggableFollowsThePointerUntilReleasedAndLandsOnADroppable()
    {
        var drag = MakeUi<UIDraggable>("drag");
        // The pointer presses 20 right of and 10 above the object, and that offset is kept while
        // dragging. Moving the pointer to (300, 200) puts the object at (280, 190).
        drag.transform.position = new Vector3(80, 90, 0);
        var pointer = new PointerEventData { position = new Vector2(100, 100) };
        drag.OnPointerDown(pointer);

        pointer.position = new Vector2(300, 200);
        EngineLoop.Step(0.02f);
        Assert.Equal(new Vector3(280, 190, 0), drag.transform.position);

        // After release, a later pointer move to (500, 500) leaves the object where it was.
        drag.OnPointerUp(pointer);
        EngineLoop.Step(0.02f);
        pointer.position = new Vector2(500, 500);
        EngineLoop.Step(0.02f);
        Assert.Equal(new Vector3(280, 190, 0), drag.transform.position);

        var drop = MakeUi<UIDroppable>("drop");
        // Passing the draggable's collider to the trigger callback makes the droppable hold that
        // draggable.
        drop.OnTriggerEnter2D(drag.myColl);
        Assert.Same(drag, drop.curDragable);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void NonInteractableButtonRunsNoClickListener()
    {
        var button = MakeUi<UIButton>("button");
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        // The click listener runs only while Interactable is true, so the count goes from 0 to 1
        // only after it is re-enabled.
        button.Interactable = false;
        Click(button);
        Assert.Equal(0, clicks);
        button.Interactable = true;
        Click(button);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void MeshGraphicBuildsItsTrianglesAndScrollToMaxReachesTheEnd()
    {
        // Two triangles over four vertices make six indices.
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right, Vector3.one }, normals = new Vector3[4], uv = new Vector2[4] };
        mesh.triangles = new[] { 0, 1, 2, 2, 1, 3 };
        var graphic = MakeUi<MeshCanvasRender>(g => { g.mesh = mesh; g.hoi = 6; });
        var vh = new VertexHelper();
        // What the canvas runs on a rebuild.
        typeof(MeshCanvasRender).GetMethod("OnPopulateMesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(graphic, new object[] { vh });
        // The rebuild writes all six indices into the vertex helper.
        Assert.Equal(6, vh.currentIndexCount);

        var scroll = MakeUi<ScrollRect>(s => s.horizontal = false);
        // ScrollToMax is run for the enabled direction only. First the vertical position reaches
        // 1, then, with only horizontal enabled, the horizontal position reaches 1.
        scroll.ScrollToMax();
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        scroll.vertical = false;
        scroll.horizontal = true;
        scroll.ScrollToMax();
        Assert.Equal(1f, scroll.horizontalNormalizedPosition);
    }

    [Fact]
    public void DraggableSnapsToThePointerAndAReleaseAfterDisablingEndsTheDrag()
    {
        // With SnapToCursor the object sits on the pointer itself, with no offset: (300, 200)
        // rather than (280, 190).
        var drag = MakeUi<UIDraggable>("drag", d => d.SnapToCursor = true);
        drag.transform.position = new Vector3(80, 90, 0);
        var pointer = new PointerEventData { position = new Vector2(100, 100) };
        drag.OnPointerDown(pointer);
        pointer.position = new Vector2(300, 200);
        EngineLoop.Step(0.02f);
        Assert.Equal(new Vector3(300, 200, 0), drag.transform.position);

        // The draggable is disabled before the release, yet the release must still clear
        // pointerDown. Later pointer moves then leave the object at (300, 200).
        drag.Interactable = false;
        drag.OnPointerUp(pointer);
        EngineLoop.Step(0.02f);
        pointer.position = new Vector2(500, 500);
        EngineLoop.Step(0.02f);
        Assert.False(drag.pointerDown);
        Assert.Equal(new Vector3(300, 200, 0), drag.transform.position);
    }

    [Fact]
    public void DroppableMovesATargetAcrossAPixelCanvasWithinASecond()
    {
        var drop = MakeUi<UIDroppable>("drop");
        drop.transform.position = new Vector3(300, 0, 0);
        var item = new GameObject("item", typeof(RectTransform)).transform;
        // The coroutine runs on the droppable for one second in 0.05-second steps. By then the
        // item sits at the droppable's position, (300, 0, 0), and is its child.
        drop.StartCoroutine(drop.MoveToPosition(item));
        EngineLoop.RunFor(1f, 0.05f);
        Assert.Equal(new Vector3(300, 0, 0), item.position);
        Assert.Same(drop.transform, item.parent);
    }
}
