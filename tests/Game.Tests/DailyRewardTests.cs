/*
 * Tests the daily reward flow: a delayed initializer opens the hidden reward menu, slots move
 * between Locked, UnLocked and Collected, and a claim pays the day's reward into the saved
 * currency. BuildMenuScene puts together an Account, a MenuManager holding the menu with two
 * slots, the DailyRewardsUI and the initializer. Rebuilding after EngineLoop.Reset stands for a
 * new session, while the saved prefs and ProtectedTime's clock carry over between sessions.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.DailyReward;
using WelbeVel.TimeTools;
using WelbeVel.UI;
using Xunit;

public class DailyRewardTests : TestHost
{
    static readonly DateTime Day1 = new DateTime(2026, 3, 10, 12, 0, 0, DateTimeKind.Utc);

    RectTransform menu;
    DailyRewardsUI ui;
    DailyRewardCollectButton[] slots;

    public DailyRewardTests()
    {
        // The once-per-session flag is static and outlives each test, so it is cleared before
        // every test.
        DailyRewardInitialize._showOnlyOnes = false;
        ProtectedTime.CurrentUTCTime = Day1;
    }

    /// <summary>
    /// Every slot part gets a RectTransform, parented under the given object.
    /// </summary>
    static GameObject Child(GameObject parent, string name) { return Child(parent.transform, name, typeof(RectTransform)); }

    /// <summary>
    /// The slot is built inactive, so its startup runs only after every field is assigned.
    /// </summary>
    static DailyRewardCollectButton Slot(GameObject parent)
    {
        var go = Child(parent, "slot");
        go.SetActive(false);
        var slot = go.AddComponent<DailyRewardCollectButton>();
        slot.close = Child(go, "close");
        slot.open = Child(go, "open");
        slot.done = Child(go, "done");
        slot.Glow = Child(go, "glow").AddComponent<Image>();
        slot.Cross = Child(go, "cross").AddComponent<Image>();
        slot.ClaimButton = Child(go, "claim");
        slot.DayText = Child(go, "day").AddComponent<Text>();
        slot.Icons = new[] { Child(go, "icon").AddComponent<Image>() };
        slot.Buttons = new[] { Child(go, "button").AddComponent<UIButton>() };
        slot.Animator = go.AddComponent<Animator>();
        go.SetActive(true);
        return slot;
    }

    // The menu scene: an Account, a MenuManager holding the hidden reward menu with two day slots,
    // the DailyRewardsUI, and last the DailyRewardInitialize (its DailyRewardsUI left to be found).
    DailyRewardInitialize BuildMenuScene(int softCurrency = 100)
    {
        Make<Account>("account");
        Account.Instance.SoftCurrency = softCurrency;

        menu = new GameObject("DailyRewardMenu", typeof(RectTransform)).GetComponent<RectTransform>();
        // The menu starts hidden, so a later active state shows the initializer opened it.
        menu.gameObject.SetActive(false);
        slots = new[] { Slot(menu.gameObject), Slot(menu.gameObject) };
        // The menu's name matches DailyRewardMenuName, which is how the UI finds this menu.
        Make<MenuManager>("menus", m => m.Menus.Add(new MenuInfo { Name = "DailyReward", MenuRect = menu }));

        ui = Make<DailyRewardsUI>("rewards", u =>
        {
            u.DailyRewardMenuName = "DailyReward";
            u.UnlockDelay = 0.4f;
            u.Rewards = new[]
            {
                new DailyRewardsUI.Reward { Name = "Cash", Amount = 500 },
                new DailyRewardsUI.Reward { Name = "Gold", Amount = 5, Currency = CurrencyType.HardCurrency },
            };
            u.Buttons = slots;
        });

        return Initializer();
    }

    static DailyRewardInitialize Initializer()
    {
        // The 2 s delay is when the menu is expected to open.
        return Make<DailyRewardInitialize>("init", i => i.DelayTime = 2f);
    }

    static void Click(DailyRewardCollectButton slot)
    {
        slot.Buttons[0].OnPointerClick(new PointerEventData());
    }

    [Fact]
    public void DayOneIsOfferedCollectedOnceAndDayTwoFollowsTheNextDay()
    {
        BuildMenuScene();
        // With timeScale 0, the menu still opens at 2 s, so the delay counts unscaled time: it is
        // closed at 1.9 s and open at 2.0 s.
        Time.timeScale = 0f;
        EngineLoop.Step(1.9f);
        Assert.False(menu.gameObject.activeSelf);
        EngineLoop.Step(0.1f);
        Assert.True(menu.gameObject.activeSelf);
        Assert.Equal(RewardState.UnLocked, slots[0].CurrentState);
        Assert.Equal(RewardState.Locked, slots[1].CurrentState);

        Click(slots[0]);
        Assert.True(slots[0].Animator.GetBool("Claim"));
        EngineLoop.Step(0.1f);
        // The glow fades from 0.7 after 0.1 s to 0 after 0.85 s, and is then hidden.
        Assert.Equal(0.7f, slots[0].Glow.color.a, 3);
        EngineLoop.Step(0.75f);
        Assert.Equal(0f, slots[0].Glow.color.a, 3);
        Assert.False(slots[0].Glow.gameObject.activeSelf);

        // 100 + 500 = 600, and the same total is saved in prefs.
        Assert.Equal(600, Account.Instance.SoftCurrency);
        Assert.Equal(600, SecurePlayerPrefs.GetInt("SoftCurrency"));
        Assert.Equal(RewardState.Collected, slots[0].CurrentState);
        Assert.True(slots[0].done.activeSelf && slots[0].Cross.gameObject.activeSelf);
        Assert.False(slots[0].ClaimButton.activeSelf || slots[0].open.activeSelf);
        // Eleven hours later on the same day, no reward is due.
        ProtectedTime.CurrentUTCTime = Day1.AddHours(11);
        Assert.False(ui.CheckRewardsState());

        // A new session later that day: nothing offered.
        EngineLoop.Reset();
        DailyRewardInitialize._showOnlyOnes = false;
        BuildMenuScene(600);
        Assert.False(ui.CheckRewardsState());
        EngineLoop.RunFor(3f, 0.5f);
        Assert.False(menu.gameObject.activeSelf);

        // The next day: day 2 waits, day 1 stays collected.
        EngineLoop.Reset();
        DailyRewardInitialize._showOnlyOnes = false;
        // A day later, slot 2 becomes the one offered and slot 1 stays collected.
        ProtectedTime.CurrentUTCTime = Day1.AddDays(1);
        BuildMenuScene(600);
        EngineLoop.RunFor(2f, 0.5f);
        Assert.True(menu.gameObject.activeSelf);
        Assert.Equal(RewardState.Collected, slots[0].CurrentState);
        Assert.Equal(RewardState.UnLocked, slots[1].CurrentState);
        Click(slots[1]);
        // Day 2 pays 5 gold in hard currency.
        Assert.Equal(5, Account.Instance.HardCurrency);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ClicksOnLockedOrCollectedSlotsOrWithoutHandlerDoNothing()
    {
        BuildMenuScene();
        menu.gameObject.SetActive(true);

        // With OnClick cleared, a click on the unlocked slot does nothing. Slot 1 is still locked
        // and ignores its click.
        Action handler = slots[0].OnClick;
        slots[0].OnClick = null;
        Click(slots[0]);
        slots[0].OnClick = handler;
        Click(slots[1]);
        Assert.All(slots, s => Assert.False(s.Glow.gameObject.activeSelf || s.Animator.GetBool("Claim")));
        Assert.Equal(100, Account.Instance.SoftCurrency);

        Click(slots[0]);
        EngineLoop.RunFor(1f, 0.1f);
        // The trigger is cleared, so a second click on the collected slot can be seen not to claim
        // again; the cash stays 600.
        slots[0].Animator.ResetTrigger("Claim");
        Click(slots[0]);
        Assert.False(slots[0].Glow.gameObject.activeSelf || slots[0].Animator.GetBool("Claim"));
        Assert.Equal(600, Account.Instance.SoftCurrency);
    }

    [Fact]
    public void SlotPlaysUnlockAfterItsDelayOnceAndANewerStateCancelsIt()
    {
        LocalizationManager.AddTerm("English", "Daily Rewards/Day Button", "Day");
        var slot = Slot(new GameObject("panel"));
        slot.ButtonIndex = 3;
        slot.UnlockDelay = 0.4f;
        // SetDay writes the localized "Day" term followed by the day number.
        slot.SetDay(3);
        Assert.Equal("Day 3", slot.DayText.text);

        slot.Setstate(RewardState.UnLocked);
        Assert.True(slot.open.activeSelf && !slot.close.activeSelf && !slot.done.activeSelf);
        Assert.True(slot.ClaimButton.activeSelf && !slot.Cross.gameObject.activeSelf);
        // The test expects an AnimOffset of 0.6 for button index 3.
        Assert.Equal(0.6f, slot.Animator.GetFloat("AnimOffset"), 5);
        Assert.True(slot.Animator.GetCurrentAnimatorStateInfo(0).IsName("LockedButtonAnim"));

        EngineLoop.Step(0.3f);
        // The 0.4 s delay runs from the first UnLocked: a repeat at 0.3 s does not restart it, so
        // Unlock plays at 0.4 s.
        slot.Setstate(RewardState.UnLocked);
        Assert.True(slot.Animator.GetCurrentAnimatorStateInfo(0).IsName("LockedButtonAnim"));
        EngineLoop.Step(0.1f);
        Assert.True(slot.Animator.GetCurrentAnimatorStateInfo(0).IsName("Unlock"));

        // A later Locked cancels a pending unlock, so the slot stays on the locked animation.
        slot.Setstate(RewardState.Locked);
        slot.Setstate(RewardState.UnLocked);
        slot.Setstate(RewardState.Locked);
        EngineLoop.RunFor(1f, 0.1f);
        Assert.True(slot.Animator.GetCurrentAnimatorStateInfo(0).IsName("LockedButtonAnim"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MenuOpensOncePerSessionAndResetCancelsAndClears()
    {
        var first = BuildMenuScene();
        EngineLoop.Step(1f);
        // A second initializer made while the first is pending does not open the menu. The first's
        // Reset cancels its own open and clears the static flag.
        Initializer();
        first.Reset();
        Assert.False(DailyRewardInitialize._showOnlyOnes);
        EngineLoop.RunFor(3f, 0.5f);
        Assert.False(menu.gameObject.activeSelf);

        // With the flag cleared, a new initializer opens the menu after its delay, and its Reset
        // closes the menu again.
        var again = Initializer();
        EngineLoop.RunFor(2f, 0.5f);
        Assert.True(menu.gameObject.activeSelf);
        again.Reset();
        Assert.False(menu.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
