/*
 * Tests mercenary icons, the mercenary card's upgrade flow, perk icons and lines, and the update
 * screen. The static helpers look up the current mercenary of a type, load a MercenarieCard prefab
 * and initialise it, and reach the card back's upgrade button. The upgrade takes two taps: the
 * first shows the price and the second pays. The tests check the global state an upgrade touches,
 * such as Credits, Timers, Quests, PlayerPrefs and the log. The update-screen tests move through
 * localized steps, and Key maps each shown text back to its key so the expected order can be
 * written as keys.
 */
using System;
using System.Collections.Generic;
using AlvoRo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program;
using static Scene;

public class SquadTests
{
    const Mercenarie.MercType Trooper = Mercenarie.MercType.Trooper;
    const Mercenarie.MercType Sniper = Mercenarie.MercType.Sniper;

    static Mercenarie Current(Mercenarie.MercType type)
    {
        return Mercenaries.Instance.getCurrentMercenarieByType(type);
    }

    static MercenarieCard NewCard(Scene scene, Mercenarie.MercType type)
    {
        // The card prefab is loaded from Resources and initialised with false as its second
        // argument.
        MercenarieCard card = scene.Add(((GameObject)Resources.Load("Prefabs/MercenarieCard")).GetComponent<MercenarieCard>());
        card.Init(Current(type), false);
        return card;
    }

    static GameObject UpgradeButtonOf(MercenarieCard card)
    {
        return Get<UpgradeButton>(card.GetComponent<MercenarieCardBack>(), "button").gameObject;
    }

    [Fact]
    public void MercIcon_ShowsPortraitsAndLabels_AndADeadCapsuleCountingDownUntilTheRespawn()
    {
        Scene scene = Build();
        Mercenarie trooper = Current(Trooper), sniper = Current(Sniper);
        MercIcon icon = scene.Add(MercIconPrefab()), locked = scene.Add(MercIconPrefab());
        icon.Init(trooper, false);
        locked.Init(sniper, sniper.IsUnlocked);
        Host.Step();
        Image portrait = Get<Image>(icon, "icon"), label = Get<Image>(icon, "label");
        Assert.Equal("unit_trooper1", portrait.sprite.name);
        Assert.Equal("unit_sniper_locked", Get<Image>(locked, "icon").sprite.name);
        // Setting isAlive, even to the value it already has, refreshes the label from the current
        // experience. So each new experience is set before isAlive is set again.
        icon.isAlive = true;
        Assert.Equal("labelNewSprite", label.sprite.name);
        // Experience equal to ExpToUpgrade turns the label into level-up. At 10 the label hides.
        Mercenaries.Instance.SetExpCurrentForMercType(Trooper, trooper.ExpToUpgrade);
        icon.isAlive = true;
        Assert.Equal("labelLevelUpSprite", label.sprite.name);
        Mercenaries.Instance.SetExpCurrentForMercType(Trooper, 10);
        icon.isAlive = true;
        Assert.False(label.gameObject.activeSelf);

        // The death time is set so that 65.5 s of respawn time remain.
        Timers.Instance.setLastDeathTime(Trooper, DateTime.Now.AddSeconds(65.5 - trooper.RespawnTime));
        icon.isAlive = false;
        Text timer = icon.transform.Find("capsule").GetComponentInChildren<Text>();
        Assert.Equal("1 05", timer.text);
        // The portrait alpha follows the respawn progress: 1 - 65 / (RespawnTime + 1).
        Assert.Equal(1 - 65f / (trooper.RespawnTime + 1), portrait.color.a, 3);
        Host.Run(0.5f);
        // 0.5 s later the timer shows one minute and four or five seconds, depending on rounding
        // near the boundary.
        Assert.Matches("^1:0[45]$", timer.text);
        // The death time is moved to just past the respawn time, so the next update revives the
        // icon, removes the capsule and restores full alpha.
        Timers.Instance.setLastDeathTime(Trooper, DateTime.Now.AddSeconds(-trooper.RespawnTime - 1));
        Host.Run(0.6f);
        Assert.True(icon.isAlive);
        Assert.Null(icon.transform.Find("capsule"));
        Assert.Equal(1, portrait.color.a);
    }

    [Fact]
    public void MercenarieCardBack_TwoTapUpgradePaysSavesAndMovesADeadMercenarysDeathTimeBack()
    {
        Scene scene = Build();
        Credits.Instance.Value = 1000;
        Mercenaries.Instance.SetExpCurrentForMercType(Trooper, 120);
        DateTime died = DateTime.Now.AddSeconds(-100);
        Timers.Instance.setLastDeathTime(Trooper, died);
        Quests.Instance.ActiveQuests[0] = new Quest(Quest.QtType.UpgradeMercenarie, 0, 3, 100);
        MercenarieCard card = NewCard(scene, Trooper);
        Host.Run(0.6f);
        // The stats text gives each line as current value > next rank's value.
        Assert.Equal("Rank: 1 > Next rank; Health: 100 > 120; Weapon bonus: 0 > 5; Axe damage: 10 > 12; Ability rest: 30 > 28; "
            + "Respawn: 5<size=5>min</size> > 4<size=5>min</size>", Stats(card));
        Assert.Equal(2, card.GetComponentsInChildren<PerkLine>().Length);

        GameObject button = UpgradeButtonOf(card);
        // The first tap only shows the price, 200, and charges nothing.
        Host.Click(button);
        Assert.Equal("200", button.GetComponent<UpgradeButton>().getText());
        Assert.Equal(1000, Credits.Instance.Value);
        string log = Logged(() => Host.Click(button));
        Host.Run(0.2f);
        Mercenarie upgraded = Current(Trooper);
        // The second tap pays: credits go from 1000 to 800, the level goes to 2, and experience
        // drops by 100, from 120 to 20.
        Assert.Equal((2, 20, 800), (upgraded.Level, upgraded.ExpCurrent, Credits.Instance.Value));
        // The respawn time shrinks from 5 to 4 minutes, so a dead mercenary's death time moves
        // back by the 60 s difference.
        Assert.Equal(died.AddSeconds(-60), Timers.Instance.getLastDeathTime(Trooper));
        Assert.Equal(1, Quests.Instance.ActiveQuests[0].CurrentProgress);
        Assert.Equal(1, PlayerPrefs.GetInt("MercUpgrades"));
        Assert.Contains("Upgrade_Mercenarie mercenarie_type=Trooper, mercenarie_level=2, level=1", log);
        Assert.Contains("Sound UI/upgrade", log);
        // After the upgrade the card refreshes to rank 2, and the button text resets to "Upgrade",
        // ready for a new two-tap cycle.
        Assert.StartsWith("Rank: 2 > ; Health: 120 > ;", Stats(card));
        Assert.Equal("Upgrade", button.GetComponent<UpgradeButton>().getText());
    }

    [Fact]
    public void MercenarieCardBack_ShortCreditsOpenTheShop_AnAliveMercenaryStaysAlive_TheCapHasNoNextRank_AndATapCloses()
    {
        Scene scene = Build();
        Credits.Instance.Value = 300;
        Mercenaries.Instance.SetLevelForMercType(Trooper, 2);
        Mercenaries.Instance.SetExpCurrentForMercType(Trooper, 250);
        MercenarieCard card = NewCard(scene, Trooper);
        GameObject button = UpgradeButtonOf(card);
        Host.Click(button);
        // 300 credits are too few, so the confirming tap opens the shop and changes nothing.
        Host.Click(button);
        Host.Run(0.5f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ShopMenu>());
        Assert.Equal((2, 300), (Current(Trooper).Level, Credits.Instance.Value));

        Credits.Instance.Value = 400;
        // After the failed attempt one tap is enough: the button is still armed.
        Host.Click(button);
        Host.Run(0.2f);
        Assert.Equal(3, Current(Trooper).Level);
        Assert.True(Timers.Instance.isMercAlive(Trooper));
        // An alive mercenary keeps DateTime.MinValue as its death time, rather than having it
        // moved back.
        Assert.Equal(DateTime.MinValue, Timers.Instance.getLastDeathTime(Trooper));

        Mercenaries.Instance.SetLevelForMercType(Trooper, Mercenarie.MaxLevel);
        // At MaxLevel the card disables the upgrade button, hides the next-rank image and leaves
        // every next value empty.
        card.Init(Current(Trooper), false);
        Assert.False(button.GetComponent<Button>().interactable);
        Assert.False(Get<Image>(card.GetComponent<MercenarieCardBack>(), "nextRankImage").gameObject.activeSelf);
        Assert.EndsWith("Respawn: 2<size=5>min</size> > ", Stats(card));

        Host.Click(Get<Image>(card.GetComponent<MercenarieCardBack>(), "cover").gameObject);
        Host.Run(0.3f);
        Assert.True(card == null);
    }

    [Fact]
    public void PerkIcon_ShowsThePerkAndItsLevel_ReportsAClick_AndBlocksDuringItsWhiteFeedback()
    {
        PerkIcon icon = Build().Add(PerkIconPrefab());
        // The stored level of 2 is what the SkillCooldown perk's label shows. WeaponBonus has no
        // stored level, so its label stays hidden.
        PlayerPrefs.SetInt("MercPerk_Sniper_SkillCooldown", 2);
        Host.Step();
        var pressed = new List<Perks.PerkType>();
        icon.OnPerkPressed += pressed.Add;
        icon.Init(Perks.PerkType.WeaponBonus, Current(Sniper));
        Assert.Equal("perk_sniper1", Get<Image>(icon, "icon").sprite.name);
        Assert.False(Get<GameObject>(icon, "label").activeSelf);
        icon.Init(Perks.PerkType.SkillCooldown, Current(Sniper));
        Assert.Equal("perk_sniper2", Get<Image>(icon, "icon").sprite.name);
        Assert.True(Get<GameObject>(icon, "label").activeSelf);
        Assert.Equal("2", Get<Text>(icon, "labelText").text);
        Host.Click(Get<Button>(icon, "button").gameObject);
        Assert.Equal(new[] { Perks.PerkType.SkillCooldown }, pressed);
        icon.WhiteFeedback();
        // WhiteFeedback blocks the icon for a span ending between 0.2 s and 0.4 s.
        Host.Run(0.2f);
        Assert.True(icon.IsBlocked);
        Host.Run(0.2f);
        Assert.False(icon.IsBlocked);
    }

    [Fact]
    public void PerkLine_ShowsItsSpriteAndDescription()
    {
        PerkLine line = Build().Add(((GameObject)Resources.Load("Prefabs/PerkLine")).GetComponent<PerkLine>());
        line.setSpriteName("perk_trooper2");
        line.setDesc(LocalizationManager.Instance.Get("perk.trooper2.desc"));
        Assert.Equal("perk_trooper2", Get<Image>(line, "icon").sprite.name);
        Assert.Equal("The ability recovers faster", Get<Text>(line, "desc").text);
    }

    [Fact]
    public void UpdateScreen_WalksTheStepsPaysTheGoldRefundOnce_SavesItsFlags_AndClosesForGood()
    {
        Scene scene = Build();
        PlayerPrefs.SetInt("UpdateInfoWatched", 1);
        // With UpdateInfoWatched already set, Show opens nothing.
        UpdateScreen.Show();
        Assert.Null(scene.MenuManager.GetOpenedMenu<UpdateScreen>());

        PlayerPrefs.SetInt("UpdateInfoWatched", 0);
        // A trooper perk level and rank 2 give the screen something to report, so the rank and
        // gold steps are included. Here the refund is 300 credits.
        PlayerPrefs.SetInt("MercPerk_Trooper_WeaponBonus", 2);
        Mercenaries.Instance.SetLevelForMercType(Trooper, 2);
        UpdateScreen.Show();
        Host.Run(0.5f);
        UpdateScreen screen = scene.MenuManager.GetOpenedMenu<UpdateScreen>();
        TutorialScreen tutorial = Get<TutorialScreen>(screen, "tutorialScreen");
        var texts = new List<string>() { tutorial.Description.text };
        for (int i = 0; i < 3; i++)
        {
            Host.Click(tutorial.gameObject);
            texts.Add(tutorial.Description.text);
        }
        Assert.Equal(new[] { "upgrade.msg1", "upgrade.msg2", "upgrade.msg3", "upgrade.msg4" }, texts.ConvertAll(t => Key(t)));
        Assert.Equal("300", Get<Text>(screen, "RewardText").text);
        // Reaching the reward step pays nothing. Credits arrive only through the take button
        // below.
        Host.Click(tutorial.gameObject);
        Assert.Equal(0, Credits.Instance.Value);
        GameObject take = Get<Button>(screen, "BackButton").gameObject;
        Host.Click(take);
        // The second take tap must pay nothing more: credits stay at 300 with one flight.
        Host.Click(take);
        Assert.Equal(300, Credits.Instance.Value);
        Assert.Equal(1, Flying());
        Host.Run(0.6f);
        Assert.Equal("upgrade.msg6", Key(tutorial.Description.text));
        // Once the screen is done, the watched and gold-reward flags are saved and the DNA flag is
        // left at 0.
        Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("UpdateInfoWatched"), PlayerPrefs.GetInt("UpdateGoldRewarded"), PlayerPrefs.GetInt("UpdateDnaRewarded")));
        Host.Click(tutorial.gameObject);
        Assert.Null(scene.MenuManager.GetOpenedMenu<UpdateScreen>());
        // The saved watched flag keeps the screen from opening again.
        UpdateScreen.Show();
        Assert.Null(scene.MenuManager.GetOpenedMenu<UpdateScreen>());
    }

    [Fact]
    public void UpdateScreen_PaysDnaOnlyForEndlessEnergy_AndSkipsTheRankAndGoldStepsWithNothingToTell()
    {
        Scene scene = Build();
        // With nothing to report about rank or gold, two taps reach msg5, the DNA step, which
        // appears only because of EndlessEnergy.
        PlayerProfile.EndlessEnergy = true;
        UpdateScreen.Show();
        UpdateScreen screen = scene.MenuManager.GetOpenedMenu<UpdateScreen>();
        TutorialScreen tutorial = Get<TutorialScreen>(screen, "tutorialScreen");
        Host.Click(tutorial.gameObject);
        Host.Click(tutorial.gameObject);
        Assert.Equal("upgrade.msg5", Key(tutorial.Description.text));
        Assert.Equal("dnaBoxSprite", Get<Image>(screen, "RewardImage").sprite.name);
        GameObject take = Get<Button>(screen, "BackButton").gameObject;
        Host.Click(take);
        Host.Click(take);
        Assert.Equal(300, DNAs.Instance.Value);
        // The DNA reward is 300 and starts three flying objects, against one for the gold refund.
        Assert.Equal(3, Flying());
        Host.Run(0.6f);
        Assert.Equal("upgrade.msg6", Key(tutorial.Description.text));
        Assert.Equal(1, PlayerPrefs.GetInt("UpdateDnaRewarded"));
    }

    /// <summary>The localization key of a text shown.</summary>
    static string Key(string text)
    {
        // Each of the six keys is checked in order, and the first whose localized text matches
        // exactly is returned.
        for (int i = 1; i <= 6; i++)
        {
            if (LocalizationManager.Instance.Get("upgrade.msg" + i) == text)
                return "upgrade.msg" + i;
        }
        // Text that matches no key is returned as it is, so a failed assert prints the raw text.
        return text;
    }
}
