// Runs each job of the game's UI scripts as the rest of the game would call them, with made-up inputs, and
// prints one line per step with what came back from the objects. What the engine logs goes to stderr.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AlvoRo;
using NSGame.AdsPlugin;
using Plugins.AlneVex.ScriptTools;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

public static class Program
{
    /// <summary>
    /// Shorthand for the trooper type, which most jobs pass to Mercenaries, Timers and the raid
    /// data.
    /// </summary>
    static readonly Mercenarie.MercType Trooper = Mercenarie.MercType.Trooper;

    public static void Main()
    {
        // The jobs run in this order and each calls Build first, which resets the host and makes a
        // fresh scene. Reordering or adding a job only changes the numbers in the headings.
        var jobs = new Action[]
        {
            AutoDestroyJob, DSPopupJob, SharedPanelJob, UpdateScreenJob, DragGoldboxJob, GoldboxShakerJob,
            IngameMercIconJob, LevelCompleteSlotJob, MapViewerJob, MercIconJob, MercenarieCardBackJob,
            NotificationLabelJob, PerkIconJob, PerkLineJob, QuestPanelJob, RaidStatPanelJob, ReversedCardJob,
            StatPanelJob, WeaponPanelJob
        };
        for (int i = 0; i < jobs.Length; i++)
        {
            Console.WriteLine();
            // The heading number counts from 1, and the name comes from the delegate's method with
            // every "Job" removed, so DSPopupJob prints "== 2. DSPopup". Renaming a job method
            // changes its heading.
            Console.WriteLine("== " + (i + 1) + ". " + jobs[i].Method.Name.Replace("Job", ""));
            jobs[i]();
        }
    }

    /// <summary>
    /// Indents each result line by three spaces under its heading, so results stand apart from the
    /// engine's stderr output.
    /// </summary>
    static void Say(string line)
    {
        Console.WriteLine("   " + line);
    }

    /// <summary>What the engine logged while the action ran: sounds and analytics among it.</summary>
    public static string Logged(Action action)
    {
        // The real stderr is kept so the finally block can restore it even if the action throws.
        // Without that restore, every later engine line would keep going into the discarded
        // StringWriter.
        TextWriter stderr = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(stderr);
        }
        // Only what went to stderr is returned. Say inside the action still prints to stdout as
        // usual.
        return log.ToString();
    }

    static string Sounds(string log)
    {
        // Keeps the log lines that start with "Sound " and takes the second space-separated word
        // of each. A log of "Sound click\nOther" gives "click", and a log with no sound lines
        // gives an empty string.
        return string.Join(", ", log.Split('\n').Where(l => l.StartsWith("Sound ")).Select(l => l.Split(' ')[1]));
    }

    static void AutoDestroyJob()
    {
        // Host.Run adds up, so 0.9 s and then 0.2 s put the clock at 1.1 s, one check on each side
        // of the one-second time. (bool) on a Unity object is false once it has been destroyed.
        Build();
        var bomb = new GameObject("Bomb").AddComponent<AutoDestroy>();
        bomb.time = 1;
        Host.Run(0.9f);
        Say("after 0.9 s the object is there: " + (bool)bomb);
        Host.Run(0.2f);
        Say("after 1.1 s the object is there: " + (bool)bomb);
    }

    static void DSPopupJob()
    {
        Build();
        string called = "";
        // The message holds one "\n", so it is two lines. The callbacks are attached after Create
        // but before any tap, and each appends to called, so its final text shows which callbacks
        // ran and in what order.
        DSPopup popup = DSPopup.Create("Leave the raid?", "The loot stays here.\nLeave anyway?", "Yes", "No", false);
        popup.YesCallback = () => called += "yes ";
        popup.AnyCallback = () => called += "any";
        Host.Run(1);
        // The prefab makes popupTransform 60 high, so the printed height shows what the popup set
        // for a two-line message.
        Say("on " + popup.transform.parent.name + ", message of 2 lines, popup height " + Get<RectTransform>(popup, "popupTransform").sizeDelta.y);
        // The prefab wired this button's onClick to onPopUpCallBack with "yes", so the click goes
        // through the same path as a real tap.
        Host.Click(Get<RectTransform>(popup, "yesButton").gameObject);
        Say("yes tapped: callbacks ran: " + called);
        // Checks at 0.6 s and 0.8 s after the tap bracket the moment the popup is gone.
        Host.Run(0.6f);
        Say("0.6 s later the popup is there: " + (bool)popup);
        Host.Run(0.2f);
        Say("0.8 s later the popup is there: " + (bool)popup);

        DSPopup.Create("Tip", "Tap a room to explore it.");
        Host.Run(1);
        // Create's return value is not kept here, so the popup is looked up in the scene. This
        // relies on the earlier popup already being destroyed, or FindObjectOfType could return
        // that one.
        popup = UnityEngine.Object.FindObjectOfType<DSPopup>();
        Host.PressKey(KeyCode.Escape);
        Host.Run(1);
        Say("a normal popup and the back key: popup there: " + (bool)popup);

        // The same back-key test with true as the third argument. The print shows whether Escape
        // closed it and what blockedManager holds.
        DSPopup.Create("Update", "A new version is out.", true);
        Host.Run(1);
        popup = UnityEngine.Object.FindObjectOfType<DSPopup>();
        Host.PressKey(KeyCode.Escape);
        Host.Run(1);
        Say("an urgent popup and the back key: popup there: " + (bool)popup + ", back key blocked: " + AndroidInputManager.blockedManager);
        // The urgent popup is then closed with its no button, and blockedManager is printed again
        // to show whether it changed.
        Host.Click(Get<RectTransform>(popup, "noButton").gameObject);
        Host.Run(1);
        Say("its no tapped: popup there: " + (bool)popup + ", back key blocked: " + AndroidInputManager.blockedManager);

        DSPopup.CreateSystem("No connection", "Check the network.");
        Host.Run(1);
        popup = UnityEngine.Object.FindObjectOfType<DSPopup>();
        // CreateSystem is given no button labels, so the texts printed are the ones it chose
        // itself.
        Say("CreateSystem shows \"" + popup.titleText.text + "\" with " + popup.yesText.text + "/" + popup.noText.text + ", urgent: " + popup.urgent);
        // The width is measured with the popup's own message Text, at that Text's font size.
        Say("width of \"Raid\" at font size " + popup.messageText.fontSize + ": " + DSPopup.GetWidthOfWord(popup.messageText, "Raid"));
    }

    static void SharedPanelJob()
    {
        SharedPanel panel = Build().SharedPanel;
        // Both CanvasGroups were added by SharedPanelPrefab. Without them GetComponent returns
        // null and the alpha reads below throw.
        CanvasGroup bars = panel.GetMoneyBars().GetComponent<CanvasGroup>();
        CanvasGroup arsenal = panel.GetArsenalButton().GetComponent<CanvasGroup>();
        // Half a second of frames lets any fade finish before alpha, interactable and active are
        // read. The hide call below is checked the same way.
        panel.setVisibleForMoneyBars(true, true, 0, true);
        Host.Run(0.5f);
        Say("money bars shown: alpha " + bars.alpha + ", interactable " + bars.interactable + ", active " + bars.gameObject.activeSelf);
        panel.setVisibleForMoneyBars(false);
        Host.Run(0.5f);
        Say("money bars hidden: alpha " + bars.alpha + ", interactable " + bars.interactable + ", active " + bars.gameObject.activeSelf);
        panel.setVisibleForArsenalButton(true);
        Host.Run(0.2f);
        Say("arsenal button shown: visible " + panel.getVisibleForArsenalButton() + ", interactable " + arsenal.interactable);
        // The prefab puts each bar's Icon child 20 to the left of bars at (-60, 220) and (60,
        // 220), which fixes where these screen positions start from.
        Say("credits icon at " + panel.GetCreditsIconScreenPosition() + ", DNA icon at " + panel.GetDnaIconScreenPosition());
        RectTransform dnaBar = panel.GetDnaBar().GetComponent<RectTransform>();
        // Positions are sampled 0.2 s in, while the shake runs, and 0.6 s in, after it.
        panel.ShakeDnaBar();
        Host.Run(0.2f);
        Say("DNA bar shaking at " + dnaBar.anchoredPosition);
        Host.Run(0.4f);
        Say("DNA bar after the shake at " + dnaBar.anchoredPosition);
        // The frames run inside Logged so that sounds played during the jump are captured, not
        // only those from the call itself.
        string log = Logged(() =>
        {
            panel.SpendDnaEffect();
            Host.Run(0.25f);
            Say("DNA bar jumping at " + dnaBar.anchoredPosition);
            Host.Run(0.4f);
        });
        Say("DNA bar after the jump at " + dnaBar.anchoredPosition + ", sound " + Sounds(log));

        // The end time is stored as DateTime ticks, 1.5 s of wall-clock time ahead. StartCoroutine
        // runs the coroutine up to its first yield at once, so the first print already shows the
        // time it read.
        PlayerPrefs.SetString("SpeedUpEnd", DateTime.Now.AddSeconds(1.5).Ticks.ToString());
        panel.StartCoroutine(panel.checkSpeedUpTimer());
        Say("speed-up check started: " + Timers.Instance.speedTimeLeft + " s left");
        // DateTime.Now moves only with real time, so Thread.Sleep is needed as well as Host.Run.
        // After 0.7 s about 0.8 s should remain, and after a further second the end time has
        // passed.
        Thread.Sleep(700);
        Host.Run(0.1f);
        Say("0.7 s later the running check has seen " + Timers.Instance.speedTimeLeft + " s left, and stops");
        Thread.Sleep(1000);
        Host.Run(0.1f);
        // A new end 3 s ahead. The printed value shows whether anything read the key again once
        // the check had stopped.
        PlayerPrefs.SetString("SpeedUpEnd", DateTime.Now.AddSeconds(3).Ticks.ToString());
        Host.Run(0.1f);
        Say("a new 3 s speed-up a second later reads " + Timers.Instance.speedTimeLeft + " s: no check refreshes the time now");
    }

    static void UpdateScreenJob()
    {
        Scene scene = Build();
        // With the watched flag set to 1, Show runs with a single frame, and the print shows
        // whether a screen opened at all.
        PlayerPrefs.SetInt("UpdateInfoWatched", 1);
        UpdateScreen.Show();
        Host.Step();
        Say("nothing pending: an open update screen: " + (scene.MenuManager.GetOpenedMenu<UpdateScreen>() != null));

        // A save from before the update: perk levels bought, the trooper at level 2, the info not yet watched.
        PlayerPrefs.SetInt("UpdateInfoWatched", 0);
        // Perk levels use keys of the form MercPerk_<type>_<perk>, here level 2 of WeaponBonus for
        // the trooper.
        PlayerPrefs.SetInt("MercPerk_Trooper_WeaponBonus", 2);
        Mercenaries.Instance.SetLevelForMercType(Trooper, 2);
        UpdateScreen.Show();
        Host.Run(0.5f);
        UpdateScreen screen = scene.MenuManager.GetOpenedMenu<UpdateScreen>();
        // The tutorial screen is a private serialized field, and its Description text is printed
        // after each step.
        TutorialScreen tutorial = Get<TutorialScreen>(screen, "tutorialScreen");
        Say("opened, perks " + screen.perks + ": \"" + tutorial.Description.text + "\"");
        // Three taps on the tutorial object, each printing the text it moved to.
        for (int i = 0; i < 3; i++)
        {
            Host.Click(tutorial.gameObject);
            Say("tap: \"" + tutorial.Description.text + "\"");
        }
        Say("reward window shown: " + screen.GetWindow.gameObject.activeSelf + ", reward " + Get<Text>(screen, "RewardText").text);
        // MenuManagerPrefab wired BackButton to UpdateScreen.Next. Tapping it twice with a frame
        // between shows whether the reward is paid once or twice, by the credits and the number of
        // flying icons.
        Button take = Get<Button>(screen, "BackButton");
        Host.Click(take.gameObject);
        Host.Step();
        Host.Click(take.gameObject);
        Say("taken twice: credits " + Credits.Instance.Value + ", credits flying " + Flying());
        // The 0.6 s lets the flying icons and the screen's next step finish before the text, DNA
        // and flags are read.
        Host.Run(0.6f);
        Say("no endless energy, no DNA step: \"" + tutorial.Description.text + "\", DNA " + DNAs.Instance.Value);
        // PlayerPrefs.GetInt returns 0 for a missing key, so 0 can mean unset as well as cleared.
        Say("flags saved: watched " + PlayerPrefs.GetInt("UpdateInfoWatched") + ", gold " + PlayerPrefs.GetInt("UpdateGoldRewarded") + ", dna " + PlayerPrefs.GetInt("UpdateDnaRewarded"));
        Host.Click(tutorial.gameObject);
        Host.Step();
        Say("tap: update screen open: " + (scene.MenuManager.GetOpenedMenu<UpdateScreen>() != null));
        // Show is called again after the screen closed, to see whether the saved flags stop it
        // reopening.
        UpdateScreen.Show();
        Say("Show again: update screen open: " + (scene.MenuManager.GetOpenedMenu<UpdateScreen>() != null));
    }

    static void DragGoldboxJob()
    {
        Scene scene = Build();
        // The prefab makes the box 40 by 40. Positions and deltas are cast to Vector2, which drops
        // any z.
        DragGoldbox box = scene.Add(DragGoldboxPrefab());
        box.IsEnabled = true;
        box.OnDrag += (position, delta) => Say("drag at " + (Vector2)position + " by " + (Vector2)delta);
        box.OnDragEnded += () => Say("drag ended");
        Say("press inside at (5, 5), move to (15, 5), to (15, 25) and release:");
        // The first drag starts inside the box. The second press, at (100, 100), is well outside a
        // 40-by-40 rect, so its handlers should stay silent.
        Drag(new Vector2(5, 5), new Vector2(15, 5), new Vector2(15, 25));
        Say("press outside at (100, 100), move to (10, 0) and release:");
        Drag(new Vector2(100, 100), new Vector2(10, 0));
    }

    /// <summary>A press at the first point, a frame at each next one, released on the last.</summary>
    public static void Drag(params Vector2[] points)
    {
        // Each later point gets a frame before its move, so every move lands in its own frame.
        // Three points give two steps and two moves, and one point gives a bare press and release.
        // The last 0.1 s lets the release handlers run.
        Host.MouseDown(points[0]);
        for (int i = 1; i < points.Length; i++)
        {
            Host.Step();
            Host.MouseMove(points[i]);
        }
        Host.MouseUp();
        Host.Run(0.1f);
    }

    static void GoldboxShakerJob()
    {
        GoldboxShaker shaker = Build().Add(Make<GoldboxShaker>("GoldboxShaker"));
        // The goldbox is the child Make created for the empty serialized field.
        Transform box = Get<Transform>(shaker, "goldbox");
        shaker.Shake();
        Host.Run(0.2f);
        Say("shaking: the box is at " + box.localPosition);
        // The second Shake comes 0.2 s into the first, and the box is read 0.6 s after the first.
        shaker.Shake();
        Host.Run(0.4f);
        Say("shaken again meanwhile, 0.6 s after the first: the box is at " + box.localPosition);
    }

    static void IngameMercIconJob()
    {
        Scene scene = Build();
        IngameMercIcon icon = scene.Add(IngameMercIconPrefab());
        Image portrait = Get<Image>(icon, "mercIcon");
        GameObject armour = Get<Image>(icon, "exoskeletonIcon").gameObject;
        // unit_trooper2 is one of the names UnitNames put in the icon's holder. The y offset is
        // printed with armour on and off to compare.
        icon.Init("unit_trooper2", true);
        Say("with armour: " + portrait.sprite.name + ", armour shown " + armour.activeSelf + ", offset " + portrait.transform.localPosition.y);
        icon.Init("unit_trooper2", false);
        Say("without armour: armour shown " + armour.activeSelf + ", offset " + portrait.transform.localPosition.y);
        // The corpse sprites in the holder are corpse_trooper and corpse_sniper.
        icon.MakeCorpse();
        Say("corpse: " + portrait.sprite.name + ", armour shown " + armour.activeSelf);
        // The icon needs a mercenary before a tap can open anything. There are two taps 0.6 s
        // apart, and cards[0] assumes at least one card was opened under the shared panel.
        icon.mercenarie = Mercenaries.Instance.getCurrentMercenarieByType(Trooper);
        Host.Click(icon.gameObject);
        Host.Run(0.6f);
        Host.Click(icon.gameObject);
        Host.Run(0.1f);
        MercenarieCard[] cards = scene.SharedPanel.GetComponentsInChildren<MercenarieCard>();
        Say("tapped twice: cards " + cards.Length + ", perk lines " + cards[0].GetComponentsInChildren<PerkLine>().Length
            + ", upgrade button shown " + Get<UpgradeButton>(cards[0].GetComponent<MercenarieCardBack>(), "button").gameObject.activeSelf);
        // One frame after Escape, the cards are counted again.
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Say("back key: cards " + scene.SharedPanel.GetComponentsInChildren<MercenarieCard>().Length);
    }

    static void LevelCompleteSlotJob()
    {
        LevelCompleteSlot slot = Build().Add(LevelCompleteSlotPrefab());
        Image icon1 = Get<Image>(slot, "icon1"), icon2 = Get<Image>(slot, "icon2");
        var shown = new HashSet<string>();
        // The coroutine runs for 90 single frames. After each frame both icons' sprite names go
        // into a set, so every sprite shown is listed once, however often it appears.
        slot.StartCoroutine(slot.ProcessRotateIcons(1, IngameItem.ItType.RifleAmmo, new[] { "item_medkit" }));
        for (int i = 0; i < 90; i++)
        {
            Host.Step();
            shown.Add(icon1.sprite.name);
            shown.Add(icon2.sprite.name);
        }
        // The icon resting at local y 0 is taken as the centre one. If neither is at exactly 0,
        // icon2 is picked.
        Image centre = icon1.transform.localPosition.y == 0 ? icon1 : icon2;
        // The names are sorted because a HashSet has no set order.
        Say("spun for a second: ends on " + centre.sprite.name + "; shown " + string.Join(", ", shown.OrderBy(n => n)));
        slot.StartCoroutine(slot.ProcessSelectReward(IngameItem.ItType.Medkit));
        Host.Run(0.5f);
        Say("reward selected: " + icon1.sprite.name);
        slot.StartCoroutine(slot.ProcessRollSlot());
        Host.Run(0.5f);
        Say("rolled: " + icon1.sprite.name);
        int clicks = 0;
        // Three taps: one idle, one with IsAnimationActive true, and one after HideSlot. The
        // counter shows how many reached OnSlotClicked.
        slot.OnSlotClicked += s => clicks++;
        GameObject button = Get<Button>(slot, "button").gameObject;
        Host.Click(button);
        slot.IsAnimationActive = true;
        Host.Click(button);
        slot.IsAnimationActive = false;
        slot.HideSlot();
        Host.Click(button);
        Say("tapped once idle, once animating, once hidden: " + clicks + " click reported");
    }

    static void MapViewerJob()
    {
        Scene scene = Build();
        // The viewer is opened through the menu manager first, then given a fresh splitter, a
        // fresh content manager and a raid with one Brute.
        MapViewer viewer = scene.MenuManager.OpenMenu<MapViewer>();
        var splitter = new DetailSplitter();
        var content = new ContentManager();
        var raid = new RaidData(Mercenaries.Instance.getCurrentMercenarieByType(Trooper), 1, MapEvent.None, new List<Monster>() { new Monster(Monster.MnType.Brute) });
        viewer.Init(splitter, content, raid);
        // Eight rooms at x 0, 4, 8, up to 28 on row 0, plus a hall, an inner room, a junction and
        // a corridor, make 12 objects in all. The ids CreateMapObject returns are kept to index
        // the viewer's list later.
        int[] rooms = Enumerable.Range(0, 8).Select(i => splitter.CreateMapObject(ExplorableType.Room, new Pair<int, int>(i * 4, 0), null)).ToArray();
        int hall = splitter.CreateMapObject(ExplorableType.Hall, new Pair<int, int>(0, 5), null);
        int inner = splitter.CreateMapObject(ExplorableType.InnerRoom, new Pair<int, int>(1, 6), null);
        int junction = splitter.CreateMapObject(ExplorableType.JunctionHoriz, new Pair<int, int>(2, 0), null);
        int corridor = splitter.CreateMapObject(ExplorableType.WideSmallCorridorHoriz, new Pair<int, int>(6, 5), null);
        splitter.FinishLayout();
        Host.Run(0.2f);
        Say("laid out " + (rooms.Length + 4) + " map objects: content size " + Get<RectTransform>(viewer, "roomParent").sizeDelta
            + ", offset " + Get<RectTransform>(viewer, "offset").localPosition);
        Say("arsenal button shows the " + GlobalInventory.Instance.GetActualWeaponNew(raid.CurrentMerc).Type);

        // Each content type goes in its own room, and the ambush room gets a count of 3 monsters.
        content.AddContent(rooms[0], Content.CnType.Start, "");
        content.AddContent(rooms[1], Content.CnType.Box, "box_small");
        content.AddContent(hall, Content.CnType.Finish, "");
        content.AddContent(rooms[2], Content.CnType.Ambush, "spider");
        content.SetMonsterCount(rooms[2], 3, true);
        content.AddContent(rooms[3], Content.CnType.Item, "RifleAmmo");
        content.AddContent(rooms[4], Content.CnType.Corpse, "corpse_sniper");
        content.AddContent(rooms[5], Content.CnType.AmmoTerminal, "");
        content.AddContent(rooms[6], Content.CnType.HealTerminal, "");
        // DisplayedObjects is indexed with the ids CreateMapObject returned, which assumes they
        // are list positions. Take(7) covers rooms 0 to 6 because the rooms were created first. A
        // room without a content sprite prints "-".
        List<Room> shown = Get<List<Room>>(viewer, "DisplayedObjects");
        Say("room icons: " + string.Join(", ", shown.Take(7).Select(r => r.contentIcon.sprite == null ? "-" : r.contentIcon.sprite.name))
            + "; item room " + Get<FxAnimatedItem>(shown[rooms[3]], "animatedItemInst").itemIcon.sprite.name + "; hall " + shown[hall].contentIcon.sprite.name + "; ambush label " + Get<Image>(Get<RoomLabel>(shown[rooms[2]], "label"), "bg").sprite.name);

        Say("before exploring, room 1 shown: " + shown[rooms[1]].gameObject.activeSelf);
        // Explores room 1, room 4, the corridor and the hall through the state keeper, so the
        // visibility printed before and after can be compared.
        foreach (int id in new[] { rooms[1], rooms[4], corridor, hall })
            splitter.stateKeeper.Explore(id);
        Say("explored: room 1 shown " + shown[rooms[1]].gameObject.activeSelf + ", its icon shown " + shown[rooms[1]].icon.gameObject.activeSelf);
        viewer.OnRoomPressed += id => Say("room " + id + " pressed");
        // Taps room 1's icon and then the corridor's. A press prints only if OnRoomPressed fires.
        Host.Click(shown[rooms[1]].icon.gameObject);
        Say("tapped the corridor:");
        Host.Click(shown[corridor].icon.gameObject);

        // Rifle ammo, then medkit after StopFlying and a frame, so the two counts of flying icons
        // don't mix.
        viewer.OnItemGained(rooms[3], IngameItem.ItType.RifleAmmo);
        Say("rifle ammo gained: icons flying " + Flying());
        viewer.StopFlying();
        Host.Step();
        viewer.OnItemGained(rooms[3], IngameItem.ItType.Medkit);
        Say("medkit gained: icons flying " + Flying());
        // The prefab makes both bars 46 wide, so the printed widths show how the viewer scaled
        // them for 30 of 60 health and 15 of 60 poison.
        viewer.OnPlayerHealthUpdated(30, 60);
        viewer.OnPlayerPoisonLevelChanged(15, 60);
        Say("health 30/60, poison 15: health bar " + Get<Image>(viewer, "heroHealthBar").rectTransform.sizeDelta.x + ", poison bar "
            + Get<Image>(viewer, "heroPoisonBar").rectTransform.sizeDelta.x + ", number " + Get<Text>(viewer, "nymericHeroHealth").text);

        viewer.OnTerminalClosed += used => Say("terminal closed, used: " + used);
        viewer.OpenAmmoTerminal(IngameItem.ItType.RifleAmmo);
        // The menu manager holds a single TerminalMenu, so this reference still points at the same
        // menu when the heal terminal opens.
        TerminalMenu terminal = scene.MenuManager.GetOpenedMenu<TerminalMenu>();
        Say("ammo terminal open, offers " + Get<Image>(terminal, "icon").sprite.name);
        Host.Click(Get<Button>(terminal, "useButton").gameObject);
        viewer.OpenHealTerminal();
        Say("heal terminal open, offers " + Get<Image>(terminal, "icon").sprite.name);
        Host.Click(Get<Button>(terminal, "closeButton").gameObject);
        Say("terminal open: " + (scene.MenuManager.GetOpenedMenu<TerminalMenu>() != null));

        // The boss splash is read as the hall's first label child. The particle systems' isPlaying
        // flags show whether the corpse search and the box hit started them.
        viewer.ShowBossAnimation(hall);
        viewer.OnCorpseSearched(rooms[4]);
        viewer.OnBoxAttacked(rooms[1], "box_big");
        Say("boss splash: " + shown[hall].labelsParent.GetChild(0).name + "; blood " + Get<ParticleSystem>(viewer, "bloodParticleSystem").isPlaying
            + ", box hit " + Get<ParticleSystem>(viewer, "boxParticleSystem").isPlaying + ", box now " + shown[rooms[1]].contentIcon.sprite.name);
        // After Empty and a frame, (bool) on contentIcon is false if the icon was destroyed rather
        // than hidden.
        content.ChangeContent(rooms[1], Content.CnType.Empty, "");
        Host.Step();
        Say("box room emptied: content icon there " + (bool)shown[rooms[1]].contentIcon + ", icon " + shown[rooms[1]].icon.name);
    }

    public static int Flying()
    {
        // Counts the active Image components under the manager, its own included. Inactive pooled
        // icons are not counted, because GetComponentsInChildren skips them by default.
        return FlyingObjsManager.Instance.GetComponentsInChildren<Image>().Length;
    }

    static void MercIconJob()
    {
        Scene scene = Build();
        Mercenarie trooper = Mercenaries.Instance.getCurrentMercenarieByType(Trooper);
        Mercenarie sniper = Mercenaries.Instance.getCurrentMercenarieByType(Mercenarie.MercType.Sniper);
        // The trooper is initialised with false, and the sniper with its own IsUnlocked value.
        MercIcon trooperIcon = scene.Add(MercIconPrefab()), sniperIcon = scene.Add(MercIconPrefab());
        trooperIcon.Init(trooper, false);
        sniperIcon.Init(sniper, sniper.IsUnlocked);
        Host.Step();
        Image portrait = Get<Image>(trooperIcon, "icon"), label = Get<Image>(trooperIcon, "label");
        Say("trooper " + portrait.sprite.name + ", sniper " + Get<Image>(sniperIcon, "icon").sprite.name);
        // isAlive is set to true again after the experience changes, and the label is read each
        // time, once at no experience and once at full.
        trooperIcon.isAlive = true;
        Say("level 1, no experience: label " + label.sprite.name + " shown " + label.gameObject.activeSelf);
        Mercenaries.Instance.SetExpCurrentForMercType(Trooper, trooper.ExpToUpgrade);
        trooperIcon.isAlive = true;
        Say("full experience: label " + label.sprite.name);

        // Dating the death RespawnTime minus 65.5 s ago leaves 65.5 s to respawn. With a
        // RespawnTime of 300, the death is set 234.5 s ago.
        Timers.Instance.setLastDeathTime(Trooper, DateTime.Now.AddSeconds(65.5 - trooper.RespawnTime));
        trooperIcon.isAlive = false;
        // Find returns null unless the icon made a child named "capsule", so this line needs the
        // dead state to have created it.
        Text timer = trooperIcon.transform.Find("capsule").GetComponentInChildren<Text>();
        Say("dead: capsule \"" + timer.text + "\", portrait alpha " + portrait.color.a.ToString("0.00"));
        Host.Run(0.5f);
        Say("half a second on: \"" + timer.text + "\"");
        // Now the death is RespawnTime plus 1 s ago, so respawn is a second overdue, and 0.6 s of
        // frames lets the icon notice.
        Timers.Instance.setLastDeathTime(Trooper, DateTime.Now.AddSeconds(-trooper.RespawnTime - 1));
        Host.Run(0.6f);
        Say("respawn time passed: alive " + trooperIcon.isAlive + ", capsule there " + (trooperIcon.transform.Find("capsule") != null) + ", alpha " + portrait.color.a);
    }

    static void MercenarieCardBackJob()
    {
        Scene scene = Build();
        // Loads the card that Build registered under Prefabs/MercenarieCard. The trooper gets 1000
        // credits, 120 experience and a death 100 s ago.
        var prefab = ((GameObject)Resources.Load("Prefabs/MercenarieCard")).GetComponent<MercenarieCard>();
        Credits.Instance.Value = 1000;
        Mercenaries.Instance.SetExpCurrentForMercType(Trooper, 120);
        Timers.Instance.setLastDeathTime(Trooper, DateTime.Now.AddSeconds(-100));
        MercenarieCard card = scene.Add(prefab);
        card.Init(Mercenaries.Instance.getCurrentMercenarieByType(Trooper), false);
        Host.Run(0.6f);
        Say("card: " + Stats(card));
        GameObject button = Get<UpgradeButton>(card.GetComponent<MercenarieCardBack>(), "button").gameObject;
        // The first tap only changes the button text, and the second tap runs inside Logged. The
        // death time is read before it so the difference shows how far it moved back.
        Host.Click(button);
        Say("first tap: the button reads " + button.GetComponent<UpgradeButton>().getText());
        DateTime died = Timers.Instance.getLastDeathTime(Trooper);
        string log = Logged(() => Host.Click(button));
        Host.Run(0.2f);
        Mercenarie now = Mercenaries.Instance.getCurrentMercenarieByType(Trooper);
        Say("second tap: level " + now.Level + ", experience " + now.ExpCurrent + ", credits " + Credits.Instance.Value + ", death time moved back "
            + (died - Timers.Instance.getLastDeathTime(Trooper)).TotalSeconds + " s, upgrades counted " + PlayerPrefs.GetInt("MercUpgrades"));
        // First throws if no logged line contains Upgrade_Mercenarie.
        Say("logged: " + log.Split('\n').First(l => l.Contains("Upgrade_Mercenarie")) + "; sound " + Sounds(log));
        Say("card: " + Stats(card));

        // Second case: 250 experience and 100 credits, two taps on a fresh card, then a check for
        // an open ShopMenu and for the level.
        Mercenaries.Instance.SetExpCurrentForMercType(Trooper, 250);
        Credits.Instance.Value = 100;
        card = scene.Add(prefab);
        card.Init(Mercenaries.Instance.getCurrentMercenarieByType(Trooper), false);
        button = Get<UpgradeButton>(card.GetComponent<MercenarieCardBack>(), "button").gameObject;
        Host.Click(button);
        Host.Click(button);
        Host.Run(0.5f);
        Say("100 credits for a price of 400: shop open " + (UnityEngine.Object.FindObjectOfType<ShopMenu>() != null) + ", level " + Mercenaries.Instance.getCurrentMercenarieByType(Trooper).Level);
        // Taps the card back's cover and checks whether the card itself was destroyed.
        Host.Click(Get<Image>(card.GetComponent<MercenarieCardBack>(), "cover").gameObject);
        Host.Run(0.3f);
        Say("card tapped: the card is there " + (bool)card);
    }

    /// <summary>Each stat line of the card: current, then next.</summary>
    public static string Stats(MercenarieCard card)
    {
        // Covers every active TitleDoubleValue under the card in hierarchy order, printed as
        // title, current > next and joined with "; ".
        return string.Join("; ", card.GetComponentsInChildren<TitleDoubleValue>().Select(l =>
            Get<Text>(l, "title").text + " " + Get<Text>(l, "current").text + " > " + Get<Text>(l, "next").text));
    }

    static void NotificationLabelJob()
    {
        NotificationLabel label = Build().Add(Make<NotificationLabel>("NotificationLabel"));
        // 3 and then 0, to see the text and whether the label hides at zero.
        label.SetValue(3);
        Say("3: shown " + label.gameObject.activeSelf + ", \"" + Get<Text>(label, "notificationValue").text + "\"");
        label.SetValue(0);
        Say("0: shown " + label.gameObject.activeSelf);
    }

    static void PerkIconJob()
    {
        PerkIcon icon = Build().Add(PerkIconPrefab());
        // The sniper gets SkillCooldown at level 2, with a frame before it is read. WeaponBonus is
        // left at its default, so the two Init calls can differ.
        PlayerPrefs.SetInt("MercPerk_Sniper_SkillCooldown", 2);
        Host.Step();
        Mercenarie sniper = Mercenaries.Instance.getCurrentMercenarieByType(Mercenarie.MercType.Sniper);
        icon.OnPerkPressed += perk => Say(perk + " pressed");
        foreach (Perks.PerkType perk in new[] { Perks.PerkType.WeaponBonus, Perks.PerkType.SkillCooldown })
        {
            icon.Init(perk, sniper);
            Say(perk + ": " + Get<Image>(icon, "icon").sprite.name + ", level label shown " + Get<GameObject>(icon, "label").activeSelf + " \"" + Get<Text>(icon, "labelText").text + "\"");
            Host.Click(Get<Button>(icon, "button").gameObject);
        }
        // IsBlocked is read at 0.2 s, during the fade, and at 0.4 s, after it.
        icon.WhiteFeedback();
        Host.Run(0.2f);
        Say("white feedback: blocked " + icon.IsBlocked);
        Host.Run(0.2f);
        Say("its fade over: blocked " + icon.IsBlocked);
    }

    static void PerkLineJob()
    {
        // perk_sniper2 is one of the four names Build put in the line's sprite holder.
        PerkLine line = Build().Add(((GameObject)Resources.Load("Prefabs/PerkLine")).GetComponent<PerkLine>());
        line.setSpriteName("perk_sniper2");
        line.setDesc(LocalizationManager.Instance.Get("perk.sniper2.desc"));
        Say("icon " + Get<Image>(line, "icon").sprite.name + ", \"" + Get<Text>(line, "desc").text + "\"");
    }

    static void QuestPanelJob()
    {
        QuestPanel panel = Build().Add(QuestPanelPrefab());
        Host.Step();
        // The kill quest starts at progress 2. Later it is raised to 4 and Init is called again on
        // the same panel, to see whether the text updates.
        var kill = new Quest(Quest.QtType.KillMonster, (int)Monster.MnType.Spider, 5, 100) { CurrentProgress = 2 };
        Say("\"" + QuestPanel.GetQuestDescription(kill) + "\", \"" + QuestPanel.GetQuestDescription(new Quest(Quest.QtType.DestroyBox, 0, 3, 50)) + "\"");
        panel.Init(kill);
        Image fill = Get<Image>(panel, "progressFilled"), reward = Get<Image>(panel, "rewardIcon");
        // The fill is read at 0.5 s and at 1.1 s, to see whether it is still animating toward its
        // value.
        Host.Run(0.5f);
        Say("in progress: " + Get<Text>(panel, "progressText").text + ", icon " + reward.sprite.name + ", fill " + fill.fillAmount.ToString("0.00"));
        Host.Run(0.6f);
        Say("a second on: fill " + fill.fillAmount.ToString("0.00"));
        kill.CurrentProgress = 4;
        panel.Init(kill);
        Say("the same quest again: " + Get<Text>(panel, "progressText").text);

        var done = new Quest(Quest.QtType.GatherCredits, 0, 3, 150) { CurrentProgress = 3 };
        panel.Init(done);
        Say("completed: reward " + Get<Text>(panel, "rewardValue").text + ", icon " + reward.sprite.name + ", animated " + (reward.GetComponentInChildren<FxAnimatedItem>() != null));
        // The same completed DestroyBox quest with -1 as its last argument, checked for its icon
        // and whether the value text shows.
        panel.Init(new Quest(Quest.QtType.DestroyBox, 0, 3, -1) { CurrentProgress = 3 });
        Say("completed with a gold box: icon " + reward.sprite.name + ", value shown " + Get<Text>(panel, "rewardValue").gameObject.activeSelf);
        // The collectable quest is put back before the handler is added and the button tapped.
        panel.Init(done);
        panel.OnRewardGained += q => Say("reward gained: " + q.Type);
        Host.Click(Get<Button>(panel, "button").gameObject);
        Host.Step();
        Say("collected: credits flying " + Flying());
        Host.Run(0.5f);

        // Slot 0 of the active quests is set to this quest object. The reference compare then
        // shows whether Quests swapped it out.
        var old = new Quest(Quest.QtType.SendSpaceship, 0, 2, 300);
        Quests.Instance.ActiveQuests[0] = old;
        panel.Init(old);
        Host.Run(0.5f);
        Say("a quest without a text reads \"" + QuestPanel.GetQuestDescription(old) + "\": replaced in Quests " + (Quests.Instance.ActiveQuests[0] != old));
    }

    static void RaidStatPanelJob()
    {
        RaidStatPanel bar = Build().Add(RaidStatPanelPrefab());
        Image fill = Get<Image>(bar, "filledBar");
        // Cases 3 of 4 and then 0 of 0. The second one shows what a zero total does to the fill.
        bar.InitBar(3, 4);
        Say("3 of 4: \"" + Get<Text>(bar, "barValue").text + "\", fill " + fill.fillAmount);
        bar.InitBar(0, 0);
        Say("0 of 0: fill " + fill.fillAmount);
        bar.initBarFromTo("7/10", 0.2f, 0.7f);
        Say("from 0.2 to 0.7: fill " + fill.fillAmount);
        Host.Run(0.6f);
        Say("0.6 s on: fill " + fill.fillAmount.ToString("0.00"));
        // The extra fields are set by hand and given 0.6 s, so both extra bars can settle before
        // being read.
        bar.extraEnabled = true;
        bar.percent = 0.5f;
        bar.extraLeft = 0.3f;
        bar.extraRight = 0.8f;
        Host.Run(0.6f);
        Say("extra bars at 0.5: left " + bar.extraBarLeft.fillAmount.ToString("0.00") + ", right held to " + bar.extraBarRight.fillAmount.ToString("0.00"));
    }

    static void ReversedCardJob()
    {
        Scene scene = Build();
        Card card = scene.Add(Make<Card>("Card"));
        // The card starts with x scale 0. The back's goToUnscale field is preset to this card so
        // the flip has a target.
        card.transform.localScale = new Vector3(0, 1, 1);
        ReversedCard back = scene.Add(Make<ReversedCard>("ReversedCard", null, ("goToUnscale", card)));
        back.cardRarity = Card.Rarity.Gold;
        scene.SharedPanel.setVisibleForMoneyBars(true, false);
        Host.Step();
        GameObject button = Get<Button>(back, "button").gameObject;
        // The tap runs inside Logged to capture its sound, and a frame later the money bars are
        // read.
        string log = Logged(() => Host.Click(button));
        Host.Step();
        Say("gold card tapped: sound " + Sounds(log) + ", money bars shown " + scene.SharedPanel.GetMoneyBars().gameObject.activeSelf);
        Host.Run(0.5f);
        Say("flipped: back shown " + back.gameObject.activeSelf + ", card scale " + card.transform.localScale.x + ", arsenal button shown " + scene.SharedPanel.getVisibleForArsenalButton());
        // Host.Click returns whether the click hit anything, so this shows whether the flipped
        // back still takes taps.
        Say("tapped again: hit " + Host.Click(button));
    }

    static void StatPanelJob()
    {
        Scene scene = Build();
        // Each stat has a distinct value, so each panel's output shows which one it read.
        PlayerProgressManager.Instance.CurrentRaidId = 12;
        StatManager.Instance.TotalKills = 340;
        StatManager.Instance.TotalQuests = 17;
        StatManager.Instance.TotalRoomsExplored = 96;
        StatManager.Instance.TotalCasesOpened = 8;
        foreach (string stat in new[] { "levels", "monsters", "quests", "rooms", "cases", "unknown" })
        {
            StatPanel panel = scene.Add(Make<StatPanel>("StatPanel", null, ("statType", stat)));
            // The text is preset to "-", so a panel whose UpdateState writes nothing, as with
            // "unknown", still prints "-".
            Get<Text>(panel, "barValue").text = "-";
            panel.UpdateState();
            Say(stat + ": " + Get<Text>(panel, "barValue").text);
        }
    }

    static void WeaponPanelJob()
    {
        Scene scene = Build();
        // 20 rifle rounds are kept in reserve. InitAds comes before Init, with a fresh AdsManager.
        PlayerPrefs.SetInt("Ammo_Rifle", 20);
        var raid = new RaidData(Mercenaries.Instance.getCurrentMercenarieByType(Trooper), 1, MapEvent.None);
        WeaponPanel panel = scene.Add(WeaponPanelPrefab());
        var ads = new AdsManager();
        panel.InitAds(ads, false);
        panel.Init(raid);
        // The handler writes the chosen weapon back into the avatar, so later shots use whatever
        // weapon the panel has selected.
        panel.OnWeaponChanged += w => raid.CurrentAvatar.CurrentWeapon = w;
        panel.OnTryToReload += () => Say("reload asked for");
        panel.OnReloadVideoAdsViewed += () => Say("reload video watched");
        Host.Run(0.2f);
        Image weapon = Get<Image>(panel, "weaponIcon");
        Say("weapon " + weapon.sprite.name + ", ammo " + Get<Text>(panel, "ammoCount").text + ", clip fill " + Get<Image>(panel, "reloadBg").fillAmount);
        GameObject swap = Get<Button>(panel, "normalStateButton").gameObject, reload = Get<Button>(panel, "reloadButton").gameObject;
        Host.Click(swap);
        Say("tap: weapon " + weapon.sprite.name + ", ammo " + Get<Text>(panel, "ammoCount").text);
        Host.Click(swap);
        Say("tap: weapon " + weapon.sprite.name);
        Host.Click(reload);
        // Thirty shots are meant to empty the clip, so that the reload offer shows with reserve
        // still left.
        for (int i = 0; i < 30; i++)
            raid.CurrentAvatar.Shoot();
        Say("clip emptied with 20 rounds in reserve: reload offered " + Get<GameObject>(panel, "reloadGO").activeSelf);
        Host.Click(reload);

        // One round in the clip and none in reserve. The death time is set to a fixed date so the
        // ad's effect on it shows in the output.
        raid.CurrentAmmo[Weapon.WpType.Rifle] = 1;
        PlayerPrefs.SetInt("Ammo_Rifle", 0);
        Timers.Instance.setLastDeathTime(Trooper, new DateTime(2026, 1, 1));
        raid.CurrentAvatar.Shoot();
        GameObject adButton = Get<Button>(panel, "reloadVideoAdsButton").gameObject;
        Say("last round shot, none in reserve: ad reload offered " + adButton.activeSelf + " (network up: " + InternetChecker.InternetIsON + ")");
        // The ad button is tapped only if it is active, which the output ties to InternetChecker.
        if (adButton.activeSelf)
        {
            Host.Click(adButton);
            Say("ad watched: free video left " + ads.FreeVideoAvailable(VideoAdType.FreeAmmoVideo) + ", death time back " + Timers.Instance.getLastDeathTime(Trooper).ToShortDateString());
        }
        raid.FrozenWeapon.Add(Weapon.WpType.Rifle);
        panel.UpdateFreezeState();
        Say("rifle frozen: frozen background " + Get<Image>(panel, "frozenWeaponBg").gameObject.activeSelf);

        // A new raid with the SuperArmor event, and a new panel that gets no InitAds, tapped once
        // to see which weapon it shows.
        raid = new RaidData(raid.CurrentMerc, 1, MapEvent.SuperArmor);
        panel = scene.Add(WeaponPanelPrefab());
        panel.Init(raid);
        weapon = Get<Image>(panel, "weaponIcon");
        Host.Click(Get<Button>(panel, "normalStateButton").gameObject);
        Say("SuperArmor: weapon " + weapon.sprite.name + " after a tap");
    }
}
