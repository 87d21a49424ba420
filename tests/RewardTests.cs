/*
 * Tests the quest panel's display and reward collection, the Quests registry, the level-complete
 * slot's spin and the card-reveal flip. One Scene per test comes from the field initialiser, and
 * NewQuestPanel adds a panel and steps one frame before the test calls Init. Reward collection is
 * asynchronous: a tap starts a flight and the reward event fires only when that ends, so the tests
 * run time between the tap and checking the event. Quests.Instance.ActiveQuests is shared state
 * that the tests overwrite by slot index.
 */
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program;
using static Scene;

public class RewardTests
{
    readonly Scene scene = Build();

    QuestPanel NewQuestPanel()
    {
        QuestPanel panel = scene.Add(QuestPanelPrefab());
        // Init is called only after this first frame.
        Host.Step();
        return panel;
    }

    [Fact]
    public void QuestPanel_ShowsAQuestInProgress_AndCollectsACompletedOnesCredits()
    {
        QuestPanel panel = NewQuestPanel();
        // The quest has progress 2 of 5. The bar tweens to 2 / 5 = 0.4 within 1.1 s.
        var kill = new Quest(Quest.QtType.KillMonster, (int)Monster.MnType.Spider, 5, 100) { CurrentProgress = 2 };
        Assert.Equal("Kill 5 spiders", QuestPanel.GetQuestDescription(kill));
        Assert.Equal("Destroy 3 boxes", QuestPanel.GetQuestDescription(new Quest(Quest.QtType.DestroyBox, 0, 3, 50)));
        panel.Init(kill);
        Image fill = Get<Image>(panel, "progressFilled"), reward = Get<Image>(panel, "rewardIcon");
        Assert.Equal(("Kill 5 spiders", "2/5", "unit_spider"), (Get<Text>(panel, "questDesc").text, Get<Text>(panel, "progressText").text, reward.sprite.name));
        // The collect button stays disabled while the quest is unfinished.
        Assert.False(Get<Button>(panel, "button").enabled);
        Host.Run(1.1f);
        Assert.Equal(0.4f, fill.fillAmount, 3);

        var done = new Quest(Quest.QtType.GatherCredits, 0, 3, 150) { CurrentProgress = 3 };
        panel.Init(done);
        Assert.Equal(("150", "creditsSprite", "completedQuestPanelSprite"), (Get<Text>(panel, "rewardValue").text, reward.sprite.name, Get<Image>(panel, "panelBodyImage").sprite.name));
        Assert.Equal("creditsSprite", reward.GetComponentInChildren<FxAnimatedItem>().itemIcon.sprite.name);
        // Init on a completed quest sets IsComplAnimAdded on the quest itself and adds an animated
        // credits item.
        Assert.True(done.IsComplAnimAdded);
        Assert.False(Get<GameObject>(panel, "progress").activeSelf);
        var gained = new List<Quest>();
        panel.OnRewardGained += gained.Add;
        Host.Click(Get<Button>(panel, "button").gameObject);
        // The second tap must not start a second reward, so exactly one object flies.
        Host.Click(Get<Button>(panel, "button").gameObject);
        Assert.Equal(1, Flying());
        // The reward event waits for the flight. It is empty right after the taps and holds the
        // quest once 0.5 s have passed.
        Assert.Empty(gained);
        Host.Run(0.5f);
        Assert.Equal(new[] { done }, gained);
        Assert.Null(reward.GetComponentInChildren<FxAnimatedItem>());
        Assert.Equal(0, Get<Transform>(panel, "panelBody").localPosition.x, 3);
    }

    [Fact]
    public void QuestPanel_SkipsTheSameQuest_GivesNoCreditsForAGoldBox_AndResetsAQuestWithoutAText()
    {
        QuestPanel panel = NewQuestPanel();
        var ammo = new Quest(Quest.QtType.GatherAmmo, (int)IngameItem.AmmoType.Sniper, 4, 100) { CurrentProgress = 1 };
        panel.Init(ammo);
        Assert.Equal("item_sniperammo", Get<Image>(panel, "rewardIcon").sprite.name);
        ammo.CurrentProgress = 3;
        // Init with the same quest object is skipped, so the new progress of 3 is not shown and
        // the text stays "1/4".
        panel.Init(ammo);
        Assert.Equal("1/4", Get<Text>(panel, "progressText").text);

        // A reward of -1 gives a gold box instead of credits. No value text shows, the icon has no
        // y offset, and nothing flies on collection.
        var box = new Quest(Quest.QtType.SearchCorpse, 0, 2, -1) { CurrentProgress = 2 };
        panel.Init(box);
        Image reward = Get<Image>(panel, "rewardIcon");
        Assert.Equal(("goldboxSprite", false, 0f), (reward.sprite.name, Get<Text>(panel, "rewardValue").gameObject.activeSelf, reward.transform.localPosition.y));
        var gained = new List<Quest>();
        panel.OnRewardGained += gained.Add;
        Host.Click(Get<Button>(panel, "button").gameObject);
        Host.Run(0.5f);
        Assert.Equal(0, Flying());
        Assert.Equal(new[] { box }, gained);

        var old = new Quest(Quest.QtType.UpgradeSpaceship, 0, 2, 300);
        Quests.Instance.ActiveQuests[1] = old;
        // A quest type with no description shows "?". Init then replaces it in its ActiveQuests
        // slot with a new quest that has a description, and reports the old one as gained after
        // 0.5 s.
        panel.Init(old);
        Assert.Equal("?", Get<Text>(panel, "questDesc").text);
        Assert.NotSame(old, Quests.Instance.ActiveQuests[1]);
        Assert.NotEqual("?", QuestPanel.GetQuestDescription(Quests.Instance.ActiveQuests[1]));
        Host.Run(0.5f);
        Assert.Equal(new[] { box, old }, gained);
    }

    [Fact]
    public void Quests_RegisterProgressOnTheirTypeOnly_UpToTheirMaximum()
    {
        var kill = new Quest(Quest.QtType.KillMonster, 0, 5, 100) { CurrentProgress = 3 };
        var boxes = new Quest(Quest.QtType.DestroyBox, 0, 3, 100);
        Quests.Instance.ActiveQuests[0] = kill;
        Quests.Instance.ActiveQuests[1] = boxes;
        // Registering 4 kills on progress 3 of 5 caps at 5 rather than 7 and completes the quest.
        // The DestroyBox quest is left untouched.
        Quests.Instance.RegisterEvent(Quest.QtType.KillMonster, 4);
        Assert.Equal((5, true, 0), (kill.CurrentProgress, kill.IsCompleted, boxes.CurrentProgress));
    }

    [Fact]
    public void LevelCompleteSlot_SpinsToTheFinalItemWithoutTheExcludedOnes_RevealsRolls_AndReportsIdleClicksOnly()
    {
        LevelCompleteSlot slot = scene.Add(LevelCompleteSlotPrefab());
        Image icon1 = Get<Image>(slot, "icon1"), icon2 = Get<Image>(slot, "icon2");
        var shown = new HashSet<string>();
        // The spin excludes the medkit and chaingun-ammo sprites. Over 90 frames only rifle and
        // sniper ammo may appear, and the icon resting at y = 0 must show the final item.
        slot.StartCoroutine(slot.ProcessRotateIcons(1, IngameItem.ItType.SniperAmmo, new[] { "item_medkit", "item_chaingunammo" }));
        for (int i = 0; i < 90; i++)
        {
            Host.Step();
            shown.Add(icon1.sprite.name);
            shown.Add(icon2.sprite.name);
        }
        Image centre = icon1.transform.localPosition.y == 0 ? icon1 : icon2;
        Assert.Equal("item_sniperammo", centre.sprite.name);
        Assert.Equal(new[] { "item_rifleammo", "item_sniperammo" }, shown.OrderBy(n => n));
        slot.StartCoroutine(slot.ProcessSelectReward(IngameItem.ItType.Medkit));
        Host.Run(0.1f);
        // The reward is still hidden at 0.1 s and shown by 0.4 s, with the slot back at scale 1.
        Assert.NotEqual("item_medkit", icon1.sprite.name);
        Host.Run(0.3f);
        Assert.Equal(("item_medkit", 1f), (icon1.sprite.name, slot.transform.localScale.x));
        slot.StartCoroutine(slot.ProcessRollSlot());
        Host.Run(0.4f);
        Assert.Equal("questionSprite", icon1.sprite.name);

        var clicked = new List<LevelCompleteSlot>();
        slot.OnSlotClicked += clicked.Add;
        GameObject button = Get<Button>(slot, "button").gameObject;
        // Only this first click counts. Clicks while IsAnimationActive is set, or after HideSlot,
        // are ignored.
        Host.Click(button);
        slot.IsAnimationActive = true;
        Host.Click(button);
        slot.IsAnimationActive = false;
        slot.HideSlot();
        Host.Click(button);
        Host.Step();
        Assert.Equal(new[] { slot }, clicked);
        // HideSlot also removes the button's ButtonFeedback component.
        Assert.Null(button.GetComponent<ButtonFeedback>());
    }

    [Fact]
    public void ReversedCard_PlaysItsRaritysSound_FlipsToRevealTheCard_AndTakesOneTap()
    {
        // The same flow is run for a gold and a common card, to check the sound each rarity plays.
        foreach (Card.Rarity rarity in new[] { Card.Rarity.Gold, Card.Rarity.Common })
        {
            Card card = scene.Add(Make<Card>("Card"));
            // The card starts squashed to x = 0. The flip must bring it to scale 1 through
            // goToUnscale.
            card.transform.localScale = new Vector3(0, 1, 1);
            ReversedCard back = scene.Add(Make<ReversedCard>("ReversedCard", null, ("goToUnscale", card)));
            back.cardRarity = rarity;
            scene.SharedPanel.setVisibleForMoneyBars(true, false);
            scene.SharedPanel.setVisibleForArsenalButton(true, false);
            Host.Step();
            GameObject button = Get<Button>(back, "button").gameObject;
            string log = Logged(() => Host.Click(button));
            Assert.Contains(rarity == Card.Rarity.Gold ? "Sound UI/goldcard_touched" : "Sound UI/card_touched", log);
            Host.Step();
            // One step after the tap, the money bars and arsenal button have been hidden.
            Assert.False(scene.SharedPanel.GetMoneyBars().gameObject.activeSelf);
            Assert.False(scene.SharedPanel.getVisibleForArsenalButton());
            // A second tap during the flip plays no sound.
            Assert.DoesNotContain("Sound", Logged(() => Host.Click(button)));
            Host.Run(0.5f);
            Assert.False(back.gameObject.activeSelf);
            Assert.Equal(1, card.transform.localScale.x);
            // When the flip ends, the card back is inactive and the arsenal button is visible
            // again.
            Assert.True(scene.SharedPanel.getVisibleForArsenalButton());
        }
    }
}
