/*
 * Tests the raid map viewer, the in-raid mercenary icon and the weapon panel. xUnit makes a new
 * RaidTests object for each test, so each test gets its own Scene, DetailSplitter and
 * ContentManager from the field initialisers. OpenMap opens a MapViewer on them and lays out five
 * map objects; the tests then change the splitter's state and the content manager, and check what
 * the viewer shows without calling the viewer directly. So changes to content and exploration must
 * reach the viewer by themselves. Indexes into 'rooms' follow creation order, as the OpenMap
 * summary lists.
 */
using System;
using System.Collections.Generic;
using AlvoRo;
using NSGame.AdsPlugin;
using Plugins.AlneVex.ScriptTools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program;
using static Scene;

public class RaidTests
{
    const Mercenarie.MercType Trooper = Mercenarie.MercType.Trooper;

    /// <summary>
    /// This runs once per test, because xUnit creates a new instance for each test.
    /// </summary>
    readonly Scene scene = Build();
    readonly DetailSplitter splitter = new DetailSplitter();
    readonly ContentManager content = new ContentManager();
    MapViewer viewer;
    List<Room> rooms;

    static RaidData NewRaid(MapEvent mapEvent = MapEvent.None)
    {
        // The raid uses the current Trooper with a single Brute monster. The Brute appears below
        // as the finish room's icon.
        return new RaidData(Mercenaries.Instance.getCurrentMercenarieByType(Trooper), 1, mapEvent, new List<Monster>() { new Monster(Monster.MnType.Brute) });
    }

    /// <summary>A room (0), a hall (1), an inner room (2), a junction (3) and a corridor (4).</summary>
    void OpenMap()
    {
        viewer = scene.MenuManager.OpenMenu<MapViewer>();
        viewer.Init(splitter, content, NewRaid());
        // The null third argument is used for every object here.
        splitter.CreateMapObject(ExplorableType.Room, new Pair<int, int>(0, 0), null);
        splitter.CreateMapObject(ExplorableType.Hall, new Pair<int, int>(4, 0), null);
        splitter.CreateMapObject(ExplorableType.InnerRoom, new Pair<int, int>(20, 20), null);
        splitter.CreateMapObject(ExplorableType.JunctionHoriz, new Pair<int, int>(2, 0), null);
        splitter.CreateMapObject(ExplorableType.WideSmallCorridorHoriz, new Pair<int, int>(0, 3), null);
        // FinishLayout comes after all five objects are created. The viewer's DisplayedObjects
        // list is read only after that.
        splitter.FinishLayout();
        rooms = Get<List<Room>>(viewer, "DisplayedObjects");
        Host.Run(0.1f);
    }

    [Fact]
    public void MapViewer_LaysOutRoomsAtTheirOffsets_AndSizesItsContentFromTheOuterRoomsBounds()
    {
        OpenMap();
        Assert.Equal(new Vector3(80, 1616, 0), rooms[1].transform.localPosition);
        Assert.Equal(new Vector3(24, 1600, 0), rooms[3].transform.localPosition);
        Assert.Equal(new Vector3(32, 1552, 0), rooms[4].transform.localPosition);
        // Left -24 (room), right 120 (hall), top 1656 (hall), bottom 1544 (corridor); the inner room is left out.
        Assert.Equal(new Vector2(144 + 96, 112 + 96), Get<RectTransform>(viewer, "roomParent").sizeDelta);
        // x is 24 + 48, the negated left edge plus half of the 96 padding. y is -1656 - 48, the
        // negated top less the same 48.
        Assert.Equal(new Vector3(24 + 48, -1656 - 48, 0), Get<RectTransform>(viewer, "offset").localPosition);
        Transform icons = Get<Transform>(viewer, "bgIconParent");
        // The junction's icon must be the last child of bgIconParent.
        Assert.Same(rooms[3].icon.transform, icons.GetChild(icons.childCount - 1));
        Assert.Equal(0.75f, Get<Image>(viewer, "mapBackground").color.a);
        // The inner room's icon is fully transparent. This matches its exclusion from the bounds
        // above.
        Assert.Equal(0f, rooms[2].icon.color.a);
        // No room is explored yet, so every room object starts inactive.
        Assert.All(rooms, r => Assert.False(r.gameObject.activeSelf));
        // The trooper's weapon sets the arsenal icon to "rifle" when the map opens.
        Assert.Equal("rifle", Get<Image>(ArsenalButton.Instance, "weaponIcon").sprite.name);
    }

    [Fact]
    public void MapViewer_ShowsRoomContent_ShowsExploredRooms_AndReportsTapsOnExploredRoomsOnly()
    {
        OpenMap();
        content.AddContent(0, Content.CnType.Start, "");
        content.AddContent(1, Content.CnType.Finish, "");
        content.AddContent(2, Content.CnType.Ambush, "spider");
        content.SetMonsterCount(2, 3, true);
        // Content is added after layout, yet the room already shows it, with no viewer call in
        // between.
        Assert.NotNull(Get<FxArrow>(rooms[0], "startRoomArrow"));
        Assert.Equal(new Vector3(72 - 0, 1704 - 1600, 0), Get<RectTransform>(viewer, "roomParent").localPosition);
        // The finish room shows the raid's only monster, a Brute, as its icon.
        Assert.Equal("unit_brute", rooms[1].contentIcon.sprite.name);
        Assert.Equal("unit_spider", rooms[2].contentIcon.sprite.name);
        // SetMonsterCount(2, 3, true) is reflected in room 2's label, and the 3 appears in the
        // sprite name.
        Assert.Equal("room_label_ambush_gold3", Get<Image>(Get<RoomLabel>(rooms[2], "label"), "bg").sprite.name);
        content.AddContent(1, Content.CnType.Item, "SniperAmmo");
        Assert.Equal("item_sniperammo", Get<FxAnimatedItem>(rooms[1], "animatedItemInst").itemIcon.sprite.name);
        // Once an item is placed in room 1, an animated item shows it and the room's content icon
        // is made transparent.
        Assert.Equal(0f, rooms[1].contentIcon.color.a);

        var pressed = new List<int>();
        viewer.OnRoomPressed += pressed.Add;
        // Room 0 is not explored yet, so its icon takes no click.
        Assert.False(Host.Click(rooms[0].icon.gameObject));
        foreach (int id in new[] { 0, 3, 4 })
            splitter.stateKeeper.Explore(id);
        Assert.True(rooms[0].gameObject.activeSelf && rooms[0].icon.gameObject.activeSelf && rooms[0].labelsParent.gameObject.activeSelf);
        foreach (int id in new[] { 0, 3, 4 })
            Host.Click(rooms[id].icon.gameObject);
        Assert.Equal(new[] { 0 }, pressed);

        content.ChangeContent(0, Content.CnType.Empty, "");
        // One frame step is needed before the old content icon and label parent compare equal to
        // null.
        Host.Step();
        Assert.True(rooms[0].contentIcon == null && rooms[0].labelsParent == null);
        Assert.Equal("emptyIcon", rooms[0].icon.name);
        Host.Click(rooms[0].icon.gameObject);
        Host.Run(0.3f);
        Host.Click(rooms[0].icon.gameObject);
        // Two clicks on the emptied room, 0.3 s apart, each report, giving three presses in all.
        Assert.Equal(new[] { 0, 0, 0 }, pressed);
    }

    [Fact]
    public void MapViewer_FliesGainedItems_TheAmmoOnlyWhenItFitsTheWeapon_AndAMedkitToTheHero()
    {
        OpenMap();
        viewer.OnItemGained(0, IngameItem.ItType.RifleAmmo);
        // Rifle ammo fits the trooper's rifle. It flies 1 + 10 objects, compared with 1 for sniper
        // ammo.
        Assert.Equal(1 + 10, Flying());
        // StopFlying and a step clear the flying objects, so each Flying() count starts from none.
        viewer.StopFlying();
        Host.Step();
        viewer.OnItemGained(0, IngameItem.ItType.SniperAmmo);
        Assert.Equal(1, Flying());
        viewer.StopFlying();
        Host.Step();
        Get<IngameMercIcon>(viewer, "ingameMercIcon").transform.localPosition = new Vector3(100, 50, 0);
        Host.MouseMove(new Vector2(100, 45));
        viewer.OnItemGained(0, IngameItem.ItType.Medkit);
        Host.Run(0.3f);
        // The medkit's image ends at the pointer position (100, 45), not at the (100, 50) where
        // the hero icon was placed.
        Assert.Equal(new Vector2(100, 45), FlyingObjsManager.Instance.GetComponentInChildren<Image>().rectTransform.anchoredPosition);
    }

    [Fact]
    public void MapViewer_ShowsHealthAndPoison_OpensTerminals_ShowsTheBoss_AndPlaysParticles()
    {
        OpenMap();
        viewer.OnPlayerHealthUpdated(30, 60);
        viewer.OnPlayerPoisonLevelChanged(15, 60);
        // 30 of 60 health gives width 23 and 15 of 60 poison gives 11.5. Both are fractions of the
        // same full width, 46.
        Assert.Equal(23, Get<Image>(viewer, "heroHealthBar").rectTransform.sizeDelta.x);
        Assert.Equal(11.5f, Get<Image>(viewer, "heroPoisonBar").rectTransform.sizeDelta.x);
        Assert.Equal("30", Get<Text>(viewer, "nymericHeroHealth").text);

        var closed = new List<bool>();
        viewer.OnTerminalClosed += closed.Add;
        viewer.OpenAmmoTerminal(IngameItem.ItType.RifleAmmo);
        TerminalMenu terminal = scene.MenuManager.GetOpenedMenu<TerminalMenu>();
        // GetOpenedMenu finds the terminal while it is open. After it closes, the test keeps this
        // reference and reads the reopened heal terminal's icon through it.
        Assert.Equal("item_rifleammo", Get<Image>(terminal, "icon").sprite.name);
        Host.Click(Get<Button>(terminal, "useButton").gameObject);
        Assert.Null(scene.MenuManager.GetOpenedMenu<TerminalMenu>());
        viewer.OpenHealTerminal();
        Assert.Equal("item_medkit", Get<Image>(terminal, "icon").sprite.name);
        Host.Click(Get<Button>(terminal, "closeButton").gameObject);
        // Using the terminal reports true and closing it reports false, in the order they
        // happened.
        Assert.Equal(new[] { true, false }, closed);

        viewer.ShowBossAnimation(1);
        // A second call for the same room must not add a second boss label.
        viewer.ShowBossAnimation(1);
        Assert.Equal(1, rooms[1].labelsParent.childCount);
        Assert.Equal(new Vector2(0, 16), ((RectTransform)rooms[1].labelsParent.GetChild(0)).anchoredPosition);
        content.AddContent(0, Content.CnType.Corpse, "corpse_sniper");
        viewer.OnCorpseSearched(0);
        ParticleSystem blood = Get<ParticleSystem>(viewer, "bloodParticleSystem");
        Assert.True(blood.isPlaying);
        // The blood particles are moved to the corpse's content icon before they play.
        Assert.Equal(rooms[0].contentIcon.transform.localPosition, blood.transform.localPosition);
        viewer.OnBoxAttacked(0, "box_big");
        Assert.True(Get<ParticleSystem>(viewer, "boxParticleSystem").isPlaying);
        // OnBoxAttacked also swaps the room's content icon to the sprite name it is given.
        Assert.Equal("box_big", rooms[0].contentIcon.sprite.name);
    }

    [Fact]
    public void IngameMercIcon_ShowsArmourAndCorpse_OpensOneCardOnATap_AndTheBackKeyClosesIt()
    {
        IngameMercIcon icon = scene.Add(IngameMercIconPrefab());
        Image portrait = Get<Image>(icon, "mercIcon");
        icon.Init("unit_sniper3", true);
        // With the exoskeleton flag the portrait sits at y = 4.5 and the exoskeleton icon shows.
        // Without it the portrait is at y = 0 and the icon is hidden.
        Assert.Equal(("unit_sniper3", 4.5f, true), (portrait.sprite.name, portrait.transform.localPosition.y, Get<Image>(icon, "exoskeletonIcon").gameObject.activeSelf));
        icon.Init("unit_sniper3", false);
        Assert.Equal((0f, false), (portrait.transform.localPosition.y, Get<Image>(icon, "exoskeletonIcon").gameObject.activeSelf));
        icon.Init("unit_sniper3", true);
        // MakeCorpse swaps to a "corpse_" sprite and clears the exoskeleton offset and icon, even
        // though Init set them just before.
        icon.MakeCorpse();
        Assert.StartsWith("corpse_", portrait.sprite.name);
        Assert.Equal((0f, false), (portrait.transform.localPosition.y, Get<Image>(icon, "exoskeletonIcon").gameObject.activeSelf));

        // With no mercenarie assigned, a tap opens no card.
        Host.Click(icon.gameObject);
        Assert.Empty(scene.SharedPanel.GetComponentsInChildren<MercenarieCard>());
        icon.mercenarie = Mercenaries.Instance.getCurrentMercenarieByType(Trooper);
        Host.Click(icon.gameObject);
        Host.Run(0.5f);
        // A second tap while the card is open must not open another one.
        Host.Click(icon.gameObject);
        MercenarieCard card = Assert.Single(scene.SharedPanel.GetComponentsInChildren<MercenarieCard>());
        Assert.Equal(2, card.GetComponentsInChildren<PerkLine>().Length);
        // The card's cover takes no tap.
        Assert.False(Host.Click(Get<Image>(card.GetComponent<MercenarieCardBack>(), "cover").gameObject));
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Assert.True(card == null);
    }

    [Fact]
    public void WeaponPanel_SwapsToTheAxeAndBack_AndOffersTheReloadThatFitsTheAmmoLeft()
    {
        // The stored stock of 20 rifle rounds is what the ammo counter shows at the start.
        PlayerPrefs.SetInt("Ammo_Rifle", 20);
        RaidData raid = NewRaid();
        WeaponPanel panel = scene.Add(WeaponPanelPrefab());
        var ads = new AdsManager();
        panel.InitAds(ads, false);
        panel.Init(raid);
        var events = new List<string>();
        // The panel only raises OnWeaponChanged. The test itself applies the weapon to the avatar,
        // so later shots and swaps see it.
        panel.OnWeaponChanged += w => { raid.CurrentAvatar.CurrentWeapon = w; events.Add(w.Type.ToString()); };
        panel.OnTryToReload += () => events.Add("reload");
        panel.OnReloadVideoAdsViewed += () => events.Add("video");
        Host.Run(0.2f);
        Image weapon = Get<Image>(panel, "weaponIcon");
        Assert.Equal(("rifle", "20", "ammo_rifle", 1f), (weapon.sprite.name, Get<Text>(panel, "ammoCount").text, Get<Image>(panel, "ammoTypeIcon").sprite.name, Get<Image>(panel, "reloadBg").fillAmount));
        GameObject swap = Get<Button>(panel, "normalStateButton").gameObject, reload = Get<Button>(panel, "reloadButton").gameObject;
        Host.Click(swap);
        Assert.Equal(("axe", "999", "ammo_endless"), (weapon.sprite.name, Get<Text>(panel, "ammoCount").text, Get<Image>(panel, "ammoTypeIcon").sprite.name));
        Host.Click(swap);
        // This reload tap, made with ammo to spare, raises nothing. The only "reload" event comes
        // from the tap after the 30 shots.
        Host.Click(reload);
        for (int i = 0; i < 30; i++)
            raid.CurrentAvatar.Shoot();
        Assert.True(Get<GameObject>(panel, "reloadGO").activeSelf);
        Assert.Equal("reloadammo_rifle", Get<Image>(panel, "reloadAmmo").sprite.name);
        Host.Click(reload);
        Assert.Equal(new[] { "Axe", "Rifle", "reload" }, events);

        GameObject adButton = Get<Button>(panel, "reloadVideoAdsButton").gameObject;
        // With no stock left, emptying the loaded ammo decides whether the video-ad reload is
        // offered. It is not offered once one has been used in this raid.
        PlayerPrefs.SetInt("Ammo_Rifle", 0);
        raid.UsedVideoAdsReload = true;
        raid.CurrentAmmo[Weapon.WpType.Rifle] = 1;
        raid.CurrentAvatar.Shoot();
        Assert.False(adButton.activeSelf);
        raid.UsedVideoAdsReload = false;
        raid.CurrentAmmo[Weapon.WpType.Rifle] = 1;
        raid.CurrentAvatar.Shoot();
        // The ad button appears only when there is internet, so the block below runs only when
        // online.
        Assert.Equal(InternetChecker.InternetIsON, adButton.activeSelf);
        if (adButton.activeSelf)
        {
            var died = new DateTime(2026, 1, 1);
            Timers.Instance.setLastDeathTime(Trooper, died);
            Host.Click(adButton);
            Assert.Equal("video", events[events.Count - 1]);
            Assert.False(ads.FreeVideoAvailable(VideoAdType.FreeAmmoVideo));
            // The video reload must leave the mercenary's death time unchanged and use up the free
            // ammo video.
            Assert.Equal(died, Timers.Instance.getLastDeathTime(Trooper));
        }
        raid.FrozenWeapon.Add(Weapon.WpType.Rifle);
        // FrozenWeapon is read only when UpdateFreezeState is called.
        panel.UpdateFreezeState();
        Assert.True(Get<Image>(panel, "frozenWeaponBg").gameObject.activeSelf);
    }

    [Fact]
    public void WeaponPanel_KeepsTheChaingunUnderSuperArmor()
    {
        WeaponPanel panel = scene.Add(WeaponPanelPrefab());
        panel.Init(NewRaid(MapEvent.SuperArmor));
        int changes = 0;
        panel.OnWeaponChanged += w => changes++;
        // Under SuperArmor the swap button keeps the chaingun and raises no OnWeaponChanged.
        Host.Click(Get<Button>(panel, "normalStateButton").gameObject);
        Assert.Equal(("cyborgchaingun", 0), (Get<Image>(panel, "weaponIcon").sprite.name, changes));
    }
}
