// Unity's part: the scene and the prefabs the scripts expect, with their serialized fields set as the editor
// would. Sprites are blank placeholders with names. The tests build on the same scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlvoRo;
using AlvoRo.Analytics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the canvas, shared panel and menu manager of the scene Build makes. Every job gets its own
/// Scene.
/// </summary>
public class Scene
{
    /// <summary>
    /// Given to every Text that Make creates.
    /// </summary>
    public static readonly Font Font = new Font("Arial");

    /// <summary>References the game sets at run time, not the editor.</summary>
    static readonly string[] runtimeFields = { "parent", "menuManager" };

    /// <summary>
    /// Sizes for the blank sprites named after map object shapes. Any other name is 16 by 16, so
    /// Sprite("Hall") is 80 by 80 while Sprite("Hall_light") is 16 by 16.
    /// </summary>
    static readonly Dictionary<string, Vector2> spriteSizes = new Dictionary<string, Vector2>()
    {
        { "Room", new Vector2(48, 48) }, { "InnerRoom", new Vector2(32, 32) }, { "Hall", new Vector2(80, 80) },
        { "JunctionHoriz", new Vector2(16, 8) }, { "WideSmallCorridorHoriz", new Vector2(64, 16) }
    };

    public Canvas Canvas;
    public SharedPanel SharedPanel;
    public MenuManager MenuManager;

    /// <summary>Resets the host and builds the scene: camera, canvas, shared panel, menus, input and flying icons.</summary>
    public static Scene Build()
    {
        // Reset comes before any object is made, so everything below lands in the fresh host.
        Host.Reset();
        var scene = new Scene();
        scene.Canvas = new GameObject("Canvas").AddComponent<Canvas>();
        scene.Canvas.worldCamera = new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("AndroidInputManager").AddComponent<AndroidInputManager>();
        new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
        // The shared panel gets the canvas preset because a scene reference can't be made up by
        // Fill.
        scene.SharedPanel = scene.Add(SharedPanelPrefab(scene.Canvas));
        scene.MenuManager = scene.Add(MenuManagerPrefab());
        // The flying prefab is a bare Image. Its holder gets credits, dna and lower-case item_ and
        // ammo_ names for every enum member.
        FlyingObjsManager flying = Make<FlyingObjsManager>("FlyingObjsManager", null, ("flyingPrefab", Make<Image>("FlyingIcon")));
        Sprites(flying, "spHolder", new[] { "credits", "dna" }.Concat(Names("item_", typeof(IngameItem.ItType))).Concat(Names("ammo_", typeof(IngameItem.AmmoType))));
        scene.Add(flying);

        // These paths are what Resources.Load finds later, as with Prefabs/MercenarieCard in the
        // card job.
        Host.Register("Prefabs/DSPopup", DSPopupPrefab().gameObject);
        Host.Register("Prefabs/MercenarieCard", MercenarieCardPrefab().gameObject);
        PerkLine perkLine = Make<PerkLine>("PerkLine");
        Sprites(perkLine, "spriteHolder", new[] { "perk_trooper1", "perk_trooper2", "perk_sniper1", "perk_sniper2" });
        Host.Register("Prefabs/PerkLine", perkLine.gameObject);
        Animator capsule = Make<Animator>("Capsule");
        Make<Text>("timer", capsule.transform);
        Host.Register("Prefabs/Capsule", capsule.gameObject);
        Host.Register("Prefabs/FxRoarAnimation", Make<Image>("FxRoarAnimation").gameObject);
        ShopMenu shop = Make<ShopMenu>("ShopMenu");
        // A persistent listener keeps the close wiring on instances copied from the prefab.
        Make<Button>("close", shop.transform).onClick.AddPersistentListener(shop.Close);
        Host.Register("Prefabs/ShopMenu", shop.gameObject);
        // One frame, so the new components have started before a job uses them.
        Host.Step();
        return scene;
    }

    /// <summary>An instance of the prefab on the canvas, as if placed in the scene.</summary>
    public T Add<T>(T prefab) where T : Component
    {
        // SetParent with false keeps the prefab's local position and size rather than its world
        // placement.
        T instance = UnityEngine.Object.Instantiate(prefab);
        instance.transform.SetParent(Canvas.transform, false);
        return instance;
    }

    /// <summary>
    /// A T on a new object, a prefab when it has no parent. The preset fields are set first; every other
    /// serialized reference still empty gets a child of its own, built the same way, and a sprite field a
    /// placeholder named after it.
    /// </summary>
    public static T Make<T>(string name, Transform parent = null, params (string field, object value)[] preset) where T : Component
    {
        return (T)Make(typeof(T), name, parent, preset);
    }

    static Component Make(Type type, string name, Transform parent, (string field, object value)[] preset)
    {
        // Without a parent the object is a prefab from Host.Prefab. With one it is a plain child
        // object.
        GameObject go = parent == null ? Host.Prefab(name) : new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        // Transform or RectTransform means the object's own transform, not an added component.
        Component c = type == typeof(RectTransform) || type == typeof(Transform) ? go.transform : go.AddComponent(type);
        if (c is Text text)
            text.font = Font;
        // Presets go in before Fill, and Fill skips fields that are already set, so presets are
        // never overwritten.
        foreach ((string field, object value) in preset)
            Set(c, field, value);
        Fill(c);
        return c;
    }

    static void Fill(Component c)
    {
        foreach (FieldInfo f in Fields(c.GetType()))
        {
            // Follows the inspector's rule: only public or [SerializeField] fields, skipping any
            // already set and the names in runtimeFields. Component fields get a child named after
            // the field, built and filled the same way. GameObject fields get a RectTransform
            // child, and Sprite fields a blank sprite. Fields of other types are left as they are.
            if (f.GetValue(c) != null || runtimeFields.Contains(f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                continue;
            if (typeof(Component).IsAssignableFrom(f.FieldType))
                f.SetValue(c, Make(f.FieldType, f.Name, c.transform, new (string, object)[0]));
            else if (f.FieldType == typeof(GameObject))
                f.SetValue(c, Make<RectTransform>(f.Name, c.transform).gameObject);
            else if (f.FieldType == typeof(Sprite))
                f.SetValue(c, Sprite(f.Name));
        }
    }

    /// <summary>The game's fields, not the engine's.</summary>
    static IEnumerable<FieldInfo> Fields(Type type)
    {
        // Walks up the base types until it reaches MonoBehaviour's assembly. DeclaredOnly yields
        // each field once, and private fields of base classes are included.
        for (Type t = type; t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                yield return f;
        }
    }

    /// <summary>A serialized field, as the inspector shows it.</summary>
    public static T Get<T>(object target, string field)
    {
        // First throws if no field has that name, and the cast throws if the type differs. The
        // most derived class's field is found first.
        return (T)Fields(target.GetType()).First(f => f.Name == field).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        Fields(target.GetType()).First(f => f.Name == field).SetValue(target, value);
    }

    public static Sprite Sprite(string name)
    {
        Vector2 size;
        // The size comes from spriteSizes, or is 16 by 16 for any other name.
        return UnityEngine.Sprite.Create(name, spriteSizes.TryGetValue(name, out size) ? size : new Vector2(16, 16));
    }

    /// <summary>Fills the sprite holder in the field with placeholders of these names.</summary>
    public static void Sprites(Component owner, string holderField, IEnumerable<string> names)
    {
        // Replaces the holder's sprites list, keeping the order of the names. The holder must
        // already exist, as Fill makes it.
        Set(Get<SpriteHolder>(owner, holderField), "sprites", names.Select(Sprite).ToList());
    }

    public static IEnumerable<string> Names(string prefix, Type enumType, string suffix = "")
    {
        // Enum names are lowercased, so Names("item_", typeof(IngameItem.ItType)) gives
        // "item_rifleammo" for RifleAmmo.
        return Enum.GetNames(enumType).Select(n => prefix + n.ToLower() + suffix);
    }

    static IEnumerable<string> UnitNames(bool withLocked)
    {
        // For each mercenary type, levels 1 to 3 and optionally a locked variant: Trooper gives
        // unit_trooper1 to unit_trooper3, then unit_trooper_locked.
        foreach (string type in Names("unit_", typeof(Mercenarie.MercType)))
        {
            for (int i = 1; i <= 3; i++)
                yield return type + i;
            if (withLocked)
                yield return type + "_locked";
        }
    }

    static SharedPanel SharedPanelPrefab(Canvas canvas)
    {
        SharedPanel panel = Make<SharedPanel>("SharedPanel", null, ("canvas", canvas));
        RectTransform bars = Get<RectTransform>(panel, "moneyBars");
        // SharedPanelJob reads the CanvasGroups added here on the bars and the arsenal button.
        bars.gameObject.AddComponent<CanvasGroup>();
        Make<RectTransform>("Icon", Make<CreditsBar>("MoneyBar", bars).transform).anchoredPosition = new Vector2(-20, 0);
        Make<RectTransform>("Icon", Make<DnasBar>("DnaBar", bars).transform).anchoredPosition = new Vector2(-20, 0);
        // With the bars at (-60, 220) and (60, 220) and each Icon child 20 to the left, the icon
        // positions are predictable.
        bars.Find("MoneyBar").localPosition = new Vector2(-60, 220);
        bars.Find("DnaBar").localPosition = new Vector2(60, 220);
        // Gives the touch zone's Button a graphic to receive raycasts.
        Get<Button>(panel, "moneyBardTouchZone").gameObject.AddComponent<Image>();
        ArsenalButton arsenal = Get<ArsenalButton>(panel, "arsenalButton");
        arsenal.gameObject.AddComponent<CanvasGroup>();
        Sprites(arsenal, "weaponSpHolder", Names("", typeof(Weapon.WpType)));
        return panel;
    }

    static MenuManager MenuManagerPrefab()
    {
        MenuManager manager = Make<MenuManager>("MenuManager");
        // The menus are built under the manager. UpdateScreen's BackButton is wired persistently
        // to Next so copies keep the wiring.
        UpdateScreen update = Make<UpdateScreen>("UpdateScreen", manager.transform);
        Get<Button>(update, "BackButton").onClick.AddPersistentListener(update.Next);
        TerminalMenu terminal = Make<TerminalMenu>("TerminalMenu", manager.transform);
        Sprites(terminal, "itemSpHolder", Names("item_", typeof(IngameItem.ItType)));
        var menus = new List<CommonMenu>() { update, MapViewerPrefab(manager.transform), terminal };
        Set(manager, "menus", menus);
        // Every menu starts inactive, so none is open until OpenMenu or Show.
        menus.ForEach(m => m.gameObject.SetActive(false));
        return manager;
    }

    static MapViewer MapViewerPrefab(Transform parent)
    {
        var colors = new[] { new Color(0.2f, 0.3f, 0.4f), new Color(0.5f, 0.2f, 0.2f) };
        // The same two colours serve both lightColors and roomColors.
        MapViewer viewer = Make<MapViewer>("MapViewer", parent, ("roomPrefab", RoomPrefab()), ("lightColors", colors), ("roomColors", colors));
        // The scroll's content holds the offset, which holds the layers the rooms' parts move to.
        Transform scroll = Get<ScrollMap>(viewer, "scrollMap").transform, content = Get<RectTransform>(viewer, "roomParent");
        Transform offset = Get<RectTransform>(viewer, "offset"), backgrounds = Get<RectTransform>(viewer, "backgrounds");
        // The order matters: each SetParent builds the chain scroll, content, offset, backgrounds,
        // then bgIconParent, and the three layers go under offset.
        content.SetParent(scroll, false);
        offset.SetParent(content, false);
        backgrounds.SetParent(offset, false);
        Get<Transform>(viewer, "bgIconParent").SetParent(backgrounds, false);
        foreach (string layer in new[] { "blickParent", "contentIconParent", "labelParent" })
            Get<Transform>(viewer, layer).SetParent(offset, false);
        foreach (string bar in new[] { "heroHealthBar", "heroPoisonBar" })
            Get<Image>(viewer, bar).rectTransform.sizeDelta = new Vector2(46, 4);
        IngameMercIconSprites(Get<IngameMercIcon>(viewer, "ingameMercIcon"));
        return viewer;
    }

    static Room RoomPrefab()
    {
        RoomLabel label = Make<RoomLabel>("RoomLabel");
        Sprites(label, "spHolder", Enumerable.Range(1, 5).SelectMany(n => new[] { "room_label_ambush" + n, "room_label_ambush_gold" + n }));
        // The room's own prefab fields are preset. Fill then makes its icon, blick, content icon
        // and labels parent, which partsToHide lists.
        Room room = Make<Room>("Room", null, ("labelPref", label), ("fxAnimatedItem", Make<FxAnimatedItem>("FxAnimatedItem")),
            ("fxRoomLight", Make<FxRoomLight>("FxRoomLight")), ("fxStartRoomArrow", Make<FxArrow>("FxArrow")));
        Set(room, "partsToHide", new List<GameObject>() { room.icon.gameObject, room.blick.gameObject, room.contentIcon.gameObject, room.labelsParent.gameObject });
        string[] shapes = Enum.GetNames(typeof(ExplorableType));
        // Every shape gets a plain sprite, a _feedback one and a _light one, plus an extra
        // Room_feedback at the end.
        Sprites(room, "roomSpHolder", shapes.Concat(shapes.Select(s => s + "_feedback")).Concat(shapes.Select(s => s + "_light")).Append("Room_feedback"));
        Sprites(room, "monsterSpHolder", Names("unit_", typeof(Monster.MnType)));
        Sprites(room, "itemSpHolder", Names("item_", typeof(IngameItem.ItType)));
        Sprites(room, "corpseSpHolder", new[] { "corpse_trooper", "corpse_sniper" });
        Sprites(room, "mapObjectsSpHolder", new[] { "box_small", "box_big" });
        return room;
    }

    public static IngameMercIcon IngameMercIconPrefab()
    {
        IngameMercIcon icon = Make<IngameMercIcon>("IngameMercIcon");
        IngameMercIconSprites(icon);
        return icon;
    }

    static void IngameMercIconSprites(IngameMercIcon icon)
    {
        Sprites(icon, "mercSpHolder", UnitNames(false));
        Sprites(icon, "corpseSpriteHolder", new[] { "corpse_trooper", "corpse_sniper" });
    }

    static DSPopup DSPopupPrefab()
    {
        DSPopup popup = Make<DSPopup>("DSPopup");
        // The popup is sized 200 by 60, with a 180 by 20 message.
        Get<RectTransform>(popup, "popupTransform").sizeDelta = new Vector2(200, 60);
        popup.messageText.rectTransform.sizeDelta = new Vector2(180, 20);
        popup.messageText.gameObject.AddComponent<CanvasGroup>();
        foreach (string answer in new[] { "yes", "no" })
        {
            GameObject button = Get<RectTransform>(popup, answer + "Button").gameObject;
            button.AddComponent<Image>();
            // Each answer button gets an Image and a Button whose onClick persistently calls
            // onPopUpCallBack with "yes" or "no".
            button.AddComponent<Button>().onClick.AddPersistentListener(popup.onPopUpCallBack, answer);
        }
        return popup;
    }

    static MercenarieCard MercenarieCardPrefab()
    {
        // Built by hand so the back and the card share one root. cardBack and upgradeButton are
        // set before the card's Fill.
        GameObject root = Host.Prefab("MercenarieCard");
        MercenarieCardBack back = root.AddComponent<MercenarieCardBack>();
        Fill(back);
        // The rank sprites run from ch_1 to ch_ followed by MaxLevel.
        Sprites(back, "ranksHolder", Enumerable.Range(1, Mercenarie.MaxLevel).Select(n => "ch_" + n));
        Sprites(back, "spriteHolder", new[] { "information_pay_button", "red_wide_button", "upgrade_button", "inactive_button" });
        UpgradeButton upgrade = Get<UpgradeButton>(back, "button");
        upgrade.gameObject.AddComponent<Image>();
        upgrade.gameObject.AddComponent<Button>().onClick.AddPersistentListener(back.UpgradeButtonPressed);
        upgrade.setText("Upgrade");
        MercenarieCard card = root.AddComponent<MercenarieCard>();
        Set(card, "cardBack", back);
        Set(card, "upgradeButton", upgrade.gameObject);
        Fill(card);
        // The first sibling is drawn first, so the fade sits behind the card's other children.
        Get<Image>(card, "fade").transform.SetAsFirstSibling();
        return card;
    }

    public static MercIcon MercIconPrefab()
    {
        MercIcon icon = Make<MercIcon>("MercIcon");
        Sprites(icon, "unitSpriteHolder", UnitNames(true));
        return icon;
    }

    public static DragGoldbox DragGoldboxPrefab()
    {
        DragGoldbox box = Make<DragGoldbox>("Goldbox");
        ((RectTransform)box.transform).sizeDelta = new Vector2(40, 40);
        return box;
    }

    public static RaidStatPanel RaidStatPanelPrefab()
    {
        RaidStatPanel panel = Make<RaidStatPanel>("RaidStatPanel");
        // The filled bar is 100 by 10.
        Get<Image>(panel, "filledBar").rectTransform.sizeDelta = new Vector2(100, 10);
        return panel;
    }

    public static PerkIcon PerkIconPrefab()
    {
        PerkIcon icon = Make<PerkIcon>("PerkIcon");
        Sprites(icon, "spHolder", new[] { "perk_trooper1", "perk_trooper2", "perk_sniper1", "perk_sniper2" });
        return icon;
    }

    public static QuestPanel QuestPanelPrefab()
    {
        // The animated item effect is preset, since Fill would only make an empty child for it.
        QuestPanel panel = Make<QuestPanel>("QuestPanel", null, ("fxAnimatedItem", Make<FxAnimatedItem>("FxAnimatedItem")));
        Sprites(panel, "monsterSpHolder", Names("unit_", typeof(Monster.MnType)));
        Sprites(panel, "itemSpHolder", Names("item_", typeof(IngameItem.ItType)));
        return panel;
    }

    public static LevelCompleteSlot LevelCompleteSlotPrefab()
    {
        LevelCompleteSlot slot = Make<LevelCompleteSlot>("LevelCompleteSlot");
        Sprites(slot, "itemSpriteHolder", Names("item_", typeof(IngameItem.ItType)));
        // The slot's button gets a ButtonFeedback.
        Get<Button>(slot, "button").gameObject.AddComponent<ButtonFeedback>();
        return slot;
    }

    public static WeaponPanel WeaponPanelPrefab()
    {
        WeaponPanel panel = Make<WeaponPanel>("WeaponPanel");
        Sprites(panel, "weaponSpHolder", Names("", typeof(Weapon.WpType)));
        // The ammo type sprites get an extra ammo_endless after the enum names.
        Sprites(panel, "ammoTypeSpriteHolder", Names("ammo_", typeof(IngameItem.AmmoType)).Append("ammo_endless"));
        Sprites(panel, "ammoSpriteHolder", Names("reloadammo_", typeof(IngameItem.AmmoType)));
        return panel;
    }
}
