/*
 * Exercises UI panel components, each in a scene set up by Build, with simulated time from
 * Host.Run and Host.Step and input from Host.Click, Host.PressKey and the mouse calls. Most tests
 * check state at two moments, one before and one after a tween or coroutine should end, so each
 * run length is picked to straddle that end. The tests share static singletons such as Timers and
 * AndroidInputManager, and PlayerPrefs, so parallel runs are turned off for the assembly. Private
 * members are read through Get with their names as strings, so renaming such a member in a
 * component breaks these tests only when they run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AlvoRo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program;
using static Scene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its own scene and drives it through Host; none of them depends on another test
/// having run.
/// </summary>
public class PanelTests
{
    [Fact]
    public void AutoDestroy_RemovesTheObjectAfterItsTimeNotBefore()
    {
        Build();
        // The component is added to a new GameObject. Destroying that object is what makes the
        // reference compare equal to null later.
        var bomb = new GameObject("Bomb").AddComponent<AutoDestroy>();
        bomb.time = 1;
        // The timer is 1 s. At 0.9 s the object must still exist, so a timer that fired early
        // would fail here.
        Host.Run(0.9f);
        // Assert.True uses UnityEngine.Object's bool conversion, which is false once the object
        // has been destroyed.
        Assert.True(bomb);
        // This brings the total to 1.1 s, past the 1 s timer, so the object must be gone by now.
        Host.Run(0.2f);
        Assert.True(bomb == null);
    }

    [Fact]
    public void DSPopup_AppearsOnTheCanvasSizedToItsMessage_AndYesRunsItsCallbacksThenCloses()
    {
        Scene scene = Build();
        string called = "";
        // The last argument is false, which makes this a normal popup. The later test shows that
        // true gives an urgent one that the back key cannot close.
        DSPopup popup = DSPopup.Create("Leave?", "The loot stays.\nLeave anyway?", "Yes", "No", false);
        popup.YesCallback = () => called += "yes ";
        popup.NoCallback = () => called += "no ";
        popup.AnyCallback = () => called += "any";
        Host.Run(0.1f);
        // The appear tweens start from the collapsed scale hideAll leaves, not from the prefab's.
        float growing = Get<RectTransform>(popup, "fg").localScale.x;
        Assert.InRange(growing, 0.01f, 0.99f);
        // The total is now 1.0 s, so the appear tweens should have finished.
        Host.Run(0.9f);
        Assert.Same(scene.Canvas.transform, popup.transform.parent);
        Assert.Equal(1, Get<RectTransform>(popup, "fg").localScale.x, 3);
        // The expected height is written as 2 * 14 + 5 + 40. The message above spans two lines,
        // split by its '\n'.
        Assert.Equal(2 * 14 + 5 + 40, Get<RectTransform>(popup, "popupTransform").sizeDelta.y);

        // Clicking Yes must run YesCallback and then AnyCallback, and must not run NoCallback. The
        // expected string checks both the order and that No was left out.
        Host.Click(Get<RectTransform>(popup, "yesButton").gameObject);
        Assert.Equal("yes any", called);
        // The close animation is still running 0.6 s after the click. It must remove the popup
        // before 0.8 s.
        Host.Run(0.6f);
        Assert.True(popup);
        Host.Run(0.2f);
        Assert.True(popup == null);
    }

    [Fact]
    public void BackKey_ClosesTheLatestNormalPopupOnly_AndAnUrgentPopupBlocksItUntilGone()
    {
        Build();
        // This test checks which popup the back key closes: the latest normal popup is closed,
        // while an urgent popup ignores the key and blocks it.
        DSPopup first = DSPopup.Create("A", "first", "Yes", "No", false);
        Host.Step();
        DSPopup second = DSPopup.Create("B", "second", "Yes", "No", false);
        Host.Run(1);
        // With two normal popups open, Escape closes only the later one, 'second'.
        Host.PressKey(KeyCode.Escape);
        Host.Run(1);
        Assert.True(first);
        Assert.True(second == null);

        DSPopup urgent = DSPopup.Create("C", "urgent", "Yes", "No", true);
        Host.Run(1);
        // Escape is pressed while the urgent popup is open. Both the urgent popup and 'first' must
        // survive.
        Host.PressKey(KeyCode.Escape);
        Host.Run(1);
        Assert.True(first);
        Assert.True(urgent);
        Host.Click(Get<RectTransform>(urgent, "noButton").gameObject);
        Host.Run(1);
        // Once the urgent popup is dismissed, blockedManager must be null or destroyed. Only then
        // can the next Escape reach 'first'.
        Assert.False(AndroidInputManager.blockedManager);
        Host.PressKey(KeyCode.Escape);
        Host.Run(1);
        Assert.True(first == null);
    }

    [Fact]
    public void DSPopup_CreateAndCreateSystemShowAnOkPopup_AndWordWidthSumsAdvances()
    {
        Build();
        // The last argument is true, so the system popup is urgent. The asserts below also show
        // that it gets a single "ok" button text.
        DSPopup.CreateSystem("No connection", "Check the network.", true);
        Host.Run(1);
        DSPopup popup = UnityEngine.Object.FindObjectOfType<DSPopup>();
        Assert.Equal("No connection", popup.titleText.text);
        Assert.Equal("ok", popup.yesText.text);
        Assert.True(popup.urgent);
        // The expected 4 * 7 means each of the four glyphs in "Raid" advances 7 units in the font
        // the test scene gives messageText.
        Assert.Equal(4 * 7, DSPopup.GetWidthOfWord(popup.messageText, "Raid"));
    }

    [Fact]
    public void SharedPanel_ShowsAndHidesMoneyBarsAndArsenalButton()
    {
        SharedPanel panel = Build().SharedPanel;
        CanvasGroup bars = panel.GetMoneyBars().GetComponent<CanvasGroup>();
        // A shown money bar must end fully opaque, interactable and active. A hidden one must end
        // transparent, non-interactable and inactive.
        panel.setVisibleForMoneyBars(true, true, 0, true);
        Host.Run(0.5f);
        Assert.Equal((1f, true, true), (bars.alpha, bars.interactable, bars.gameObject.activeSelf));
        panel.setVisibleForMoneyBars(false);
        Host.Run(0.5f);
        Assert.Equal((0f, false, false), (bars.alpha, bars.interactable, bars.gameObject.activeSelf));

        panel.setVisibleForArsenalButton(true);
        Host.Run(0.2f);
        Assert.True(panel.getVisibleForArsenalButton());
        Assert.True(panel.GetArsenalButton().GetComponent<CanvasGroup>().interactable);
        // Both icon positions share the -3.5 x term and y = 220.
        Assert.Equal(new Vector2(-80 - 3.5f, 220), panel.GetCreditsIconScreenPosition());
        Assert.Equal(new Vector2(40 - 3.5f, 220), panel.GetDnaIconScreenPosition());
    }

    [Fact]
    public void SharedPanel_SkipsOnlyWhenNothingWouldChange()
    {
        SharedPanel panel = Build().SharedPanel;
        CanvasGroup bars = panel.GetMoneyBars().GetComponent<CanvasGroup>();
        CanvasGroup arsenal = panel.GetArsenalButton().GetComponent<CanvasGroup>();
        // Start's hide runs although alpha is already 0: the invisible button takes no tap.
        Host.Run(0.1f);
        // Host.Click returns false when no control took the tap.
        Assert.False(Host.Click(panel.GetArsenalButton().gameObject));
        Assert.False(arsenal.interactable);
        // This shows the bars without making them interactable. The next call differs only in its
        // fourth argument, and it must still run and turn interactable on.
        panel.setVisibleForMoneyBars(true, false);
        Host.Run(0.5f);
        Assert.False(bars.interactable);
        panel.setVisibleForMoneyBars(true, false, 0, true);
        Host.Run(0.5f);
        Assert.True(bars.interactable);
        // A hide that finds the button hidden but interactable still runs.
        arsenal.gameObject.SetActive(true);
        arsenal.interactable = true;
        panel.setVisibleForArsenalButton(false, false, 0, .05f, true);
        Host.Run(0.1f);
        Assert.False(arsenal.gameObject.activeSelf);
    }

    [Fact]
    public void SharedPanel_DnaBarEffectsEndAtTheBarsPlace_AndSpendPlaysItsSound()
    {
        SharedPanel panel = Build().SharedPanel;
        RectTransform bar = panel.GetDnaBar().GetComponent<RectTransform>();
        Vector2 place = bar.anchoredPosition;
        // The second ShakeDnaBar starts while the first is still running. After both, the bar must
        // settle exactly on its starting anchoredPosition and not drift.
        panel.ShakeDnaBar();
        Host.Run(0.2f);
        Assert.NotEqual(place, bar.anchoredPosition);
        panel.ShakeDnaBar();
        Host.Run(0.6f);
        Assert.Equal(place, bar.anchoredPosition);
        // Logged returns the log text written while the action runs, so the sound name can be
        // checked.
        string log = Logged(() =>
        {
            panel.SpendDnaEffect();
            Host.Run(0.25f);
            // Midway through the spend effect the bar is raised above its place. It comes back
            // down by 0.65 s.
            Assert.True(bar.anchoredPosition.y > place.y);
            Host.Run(0.4f);
        });
        Assert.Equal(place, bar.anchoredPosition);
        Assert.Contains("Sound UI/dna_spend", log);
    }

    [Fact]
    public void SharedPanel_SpeedUpCheckRunsEachFrameWhileTimeIsLeft_ThenStops()
    {
        SharedPanel panel = Build().SharedPanel;
        // The end time is stored as DateTime ticks in string form, 1.5 s after the real clock.
        // Thread.Sleep below advances that real clock, which Host.Run does not.
        PlayerPrefs.SetString("SpeedUpEnd", DateTime.Now.AddSeconds(1.5).Ticks.ToString());
        panel.StartCoroutine(panel.checkSpeedUpTimer());
        // The coroutine's first pass runs inside StartCoroutine, so speedTimeLeft is already set
        // here. With 1.5 s left it reads 1, which means whole seconds are dropped.
        Assert.Equal(1, Timers.Instance.speedTimeLeft);
        Thread.Sleep(700);
        Host.Run(0.1f);
        // After about 0.7 s roughly 0.8 s is left, and that reads 0.
        Assert.Equal(0, Timers.Instance.speedTimeLeft);
        // After this sleep the end time has passed, so the check loop has ended. Writing a new end
        // afterwards must not restart it.
        Thread.Sleep(1000);
        PlayerPrefs.SetString("SpeedUpEnd", DateTime.Now.AddSeconds(3.5).Ticks.ToString());
        Host.Run(0.1f);
        // Nothing refreshes the cached time any more: it is a second old.
        Assert.True(Timers.Instance.speedTimeLeft >= 4);
    }

    [Fact]
    public void NotificationLabel_ShowsACountAndHidesForZero()
    {
        NotificationLabel label = Build().Add(Make<NotificationLabel>("Label"));
        label.SetValue(3);
        // SetValue writes the count as plain text and keeps the label active for a nonzero count.
        // For 0 it deactivates the label.
        Assert.Equal("3", Get<Text>(label, "notificationValue").text);
        Assert.True(label.gameObject.activeSelf);
        label.SetValue(0);
        Assert.False(label.gameObject.activeSelf);
    }

    [Fact]
    public void RaidStatPanel_FillsFromCountsAnimatesFromTo_AndHoldsTheExtraBarToWhatIsLeft()
    {
        RaidStatPanel bar = Build().Add(RaidStatPanelPrefab());
        Image fill = Get<Image>(bar, "filledBar");
        bar.InitBar(3, 4);
        Assert.Equal(("3/4", 0.75f), (Get<Text>(bar, "barValue").text, fill.fillAmount));
        // With zero of zero the bar shows full (1), not empty.
        bar.InitBar(0, 0);
        Assert.Equal(1, fill.fillAmount);
        // initBarFromTo puts the fill at the 'from' value straight away and tweens to 'to' within
        // 0.6 s.
        bar.initBarFromTo("7/10", 0.2f, 0.7f);
        Assert.Equal(0.2f, fill.fillAmount);
        Host.Run(0.6f);
        Assert.Equal(0.7f, fill.fillAmount, 3);
        // The extra bars are driven by public fields, with no call made. Here extraRight is 0.8,
        // which is above percent 0.5: the right bar settles at 0.5, and the left bar settles at
        // its own 0.3.
        bar.extraEnabled = true;
        bar.percent = 0.5f;
        bar.extraLeft = 0.3f;
        bar.extraRight = 0.8f;
        Host.Run(0.6f);
        Assert.Equal(0.3f, bar.extraBarLeft.fillAmount, 3);
        Assert.Equal(0.5f, bar.extraBarRight.fillAmount, 3);
    }

    [Fact]
    public void StatPanel_ShowsEachStatistic_AndLeavesTheTextForAnUnknownOne()
    {
        Scene scene = Build();
        PlayerProgressManager.Instance.CurrentRaidId = 12;
        StatManager.Instance.TotalKills = 340;
        StatManager.Instance.TotalQuests = 17;
        StatManager.Instance.TotalRoomsExplored = 96;
        StatManager.Instance.TotalCasesOpened = 8;
        var expected = new Dictionary<string, string>()
        {
            { "levels", "12" }, { "monsters", "340" }, { "quests", "17" }, { "rooms", "96" }, { "cases", "8" }, { "kills", "-" }
        };
        // A new StatPanel is made for each statType. "kills" is not handled, so its preset "-"
        // must survive UpdateState.
        foreach (KeyValuePair<string, string> stat in expected)
        {
            StatPanel panel = scene.Add(Make<StatPanel>("Stat", null, ("statType", stat.Key)));
            // This preset lets the test tell "left unchanged" apart from "written".
            Get<Text>(panel, "barValue").text = "-";
            panel.UpdateState();
            Assert.Equal(stat.Value, Get<Text>(panel, "barValue").text);
        }
    }

    [Fact]
    public void DragGoldbox_ReportsDragsThatStartInside_AndEndsOnlyOnRelease()
    {
        DragGoldbox box = Build().Add(DragGoldboxPrefab());
        box.IsEnabled = true;
        var deltas = new List<Vector2>();
        int ended = 0;
        box.OnDrag += (position, delta) => deltas.Add(delta);
        box.OnDragEnded += () => ended++;
        // The drag starts inside the box at (5,5) and then moves to (15,5) and (15,25). The deltas
        // between those points are (10,0) and (0,20).
        Drag(new Vector2(5, 5), new Vector2(15, 5), new Vector2(15, 25));
        Assert.Equal(new[] { new Vector2(10, 0), new Vector2(0, 20) }, deltas);
        Assert.Equal(1, ended);
        // This drag starts outside the box at (100,100), so it must add no deltas and leave
        // IsSwiping false.
        Drag(new Vector2(100, 100), new Vector2(10, 0), new Vector2(12, 0));
        Assert.Equal(2, deltas.Count);
        Assert.False(box.IsSwiping);

        Host.MouseDown(new Vector2(0, 0));
        Host.Run(0.1f);
        // Turning IsEnabled off during a press means the release must not fire OnDragEnded, so
        // 'ended' stays at 1.
        box.IsEnabled = false;
        Host.Run(0.1f);
        Host.MouseUp();
        Host.Run(0.1f);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void GoldboxShaker_ShakesTheBoxBackToItsPlace_IgnoringAShakeMeanwhile()
    {
        GoldboxShaker shaker = Build().Add(Make<GoldboxShaker>("Shaker"));
        Transform box = Get<Transform>(shaker, "goldbox");
        shaker.Shake();
        Host.Run(0.2f);
        Assert.NotEqual(Vector3.zero, box.localPosition);
        // The second Shake comes mid-shake and must be ignored. 0.6 s after the first, the box is
        // back at its zero local position.
        shaker.Shake();
        Host.Run(0.4f);
        Assert.Equal(Vector3.zero, box.localPosition);
    }
}
