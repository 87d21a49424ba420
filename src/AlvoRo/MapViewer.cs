/*
 * Draws the raid map as a UI screen and keeps it in step with the game model through events. Init
 * stores the splitter, content manager and raid data, then subscribes handlers. The splitter
 * reports each map object, which becomes a hidden Room placed on a 16-unit grid; once all objects
 * exist, the collected bounds size the scroll area. Content and exploration events then update the
 * matching Room, looked up by id in DisplayedObjects. Public methods let the game trigger effects,
 * health bars and terminal menus, and OnRoomPressed reports taps back.
 */
using AlvoRo.Analytics;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class MapViewer : CommonScreen
    {
        /// <summary>
        /// Fades to 75% alpha with the location's room colour once all map objects exist.
        /// </summary>
        [SerializeField] private Image mapBackground;
        [SerializeField] private IngameMercIcon ingameMercIcon;
        [SerializeField] private Image heroHealthBar;
        [SerializeField] private Image heroPoisonBar;
        [SerializeField] private Text nymericHeroHealth;

        [SerializeField] private Room roomPrefab;
        [SerializeField] private RectTransform roomParent;
        /// <summary>
        /// Moved in OnAllMapObjectsCreated to shift the map inside the scroll area;
        /// CenterScrollOnRoom also reads its position.
        /// </summary>
        [SerializeField] private RectTransform offset;
        [SerializeField] private RectTransform backgrounds;
        /// <summary>
        /// Separate layers that take every room's background icon, highlight, content icon and
        /// labels, so each kind is grouped across all rooms instead of staying inside its own room.
        /// </summary>
        [SerializeField] private Transform bgIconParent, blickParent, contentIconParent, labelParent;

        [SerializeField] private ScrollMap scrollMap;

        [SerializeField] private ParticleSystem bloodParticleSystem, boxParticleSystem;

        /// <summary>
        /// Both arrays are indexed by location Id minus one, so location 1 uses element 0.
        /// </summary>
        [SerializeField] private Color[] lightColors, roomColors;

        private ContentManager contentManager;

        /// <summary>
        /// Default empty handlers let the events be raised without a null check.
        /// </summary>
        public event Action<bool> OnTerminalClosed = a => { };
        public event Action<int> OnRoomPressed = a => { };

        private DetailSplitter Splitter;
        /// <summary>
        /// Every Room built by OnMapObjectCreated; handlers assume room ids are unique within it.
        /// </summary>
        private List<Room> DisplayedObjects;
        private RaidData raidData;

        /// <summary>
        /// Map bounds in roomParent local units; left and bottom start at 10000 so the first room's
        /// Min replaces them.
        /// </summary>
        private int leftCorner = 10000, rightCorner, topCorner, bottomCorner = 10000;

        public void StopFlying(){
			FlyingObjsManager.Instance.delAllFlying();
		}
		
        /// <summary>
        /// Must run before any splitter or content event, because the handlers rely on the fields
        /// set here. The merc sprite key joins "unit_", the lowercase merc type and its sprite
        /// index, e.g. index 2 gives a key ending in "2".
        /// </summary>
        public void Init(DetailSplitter splitter, ContentManager nContentManager, RaidData data)
        {
			SharedPanel.Instance.setVisibleForArsenalButton(true, true, 0.6f, 0.35f, true);
			SharedPanel.Instance.setVisibleForMoneyBars(true, true, 1f, false);
			
            Splitter = splitter;
            contentManager = nContentManager;
            raidData = data;
            DisplayedObjects = new List<Room>();

            scrollMap.Tapped += OnScrollTapped;

            Splitter.OnMapObjectCreated += OnMapObjectCreated;
            Splitter.stateKeeper.OnMapObjectExplored += OnMapObjectExplored;
            Splitter.OnAllMapObjectsCreated += OnAllMapObjectsCreated;
            contentManager.OnContentAdded += OnContentAdded;
            contentManager.OnContentChanged += OnContentChanged;
            contentManager.OnRoomMonsterCountChanged += OnRoomMonsterCountChanged;

            ingameMercIcon.Init("unit_" + data.CurrentMerc.Type.ToString().ToLower() + data.CurrentMerc.spriteIndex,
                raidData.CurrentMapEvent == MapEvent.SuperArmor);
            ingameMercIcon.mercenarie = raidData.CurrentMerc;
            // The level-start analytics event is sent 0.1 seconds later rather than immediately.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                SingletonMonoBehaviour<AnalyticsManager>.Instance.LevelStartEvent(raidData);
            });
        }
        
        /// <summary>
        /// Flies the gained item from the pointer position to its target. First throws if no item
        /// in Items has the given type.
        /// </summary>
        public void OnItemGained(int roomId, IngameItem.ItType itType)
        {
            IngameItem item = Items.Instance.GetAll().First(i => i.Type == itType);
            IngameItem.ItKind kind = IngameItem.GetItemKind(itType);

            Canvas canvas = SharedPanel.Canvas;
            Vector3 screenPos = Input.mousePosition;
            Vector2 localPos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), screenPos,
                canvas.worldCamera, out localPos);
            Vector2 mercPos = Vector2.zero;
            // Only medkits get a target, the merc icon 5 pixels lower on screen; other kinds keep
            // the target at zero.
            if (kind == IngameItem.ItKind.Medkit)
            {
                Vector2 mercPosWorld =
                    (Vector2)canvas.worldCamera.WorldToScreenPoint(ingameMercIcon.transform.position) + Vector2.down * 5f;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(),
                    mercPosWorld, canvas.worldCamera, out mercPos);
            }

            // Under SuperArmor the arsenal button is left alone, because it then shows a fixed
            // weapon.
            if (kind == IngameItem.ItKind.Ammo && raidData.CurrentMapEvent != MapEvent.SuperArmor)
            {
                ArsenalButton.Instance.UpdateInfo(null);
            }

            FlyingObjsManager.Instance.SpawnInGame(kind, item.Type, localPos, mercPos);

            // Extra ammo counters fly only when the item's ammo type matches the merc's current
            // weapon.
            if (kind == IngameItem.ItKind.Ammo &&
                GlobalInventory.Instance.GetActualWeaponNew(raidData.CurrentMerc).AmmoType == item.GetAmmoType())
            {
                FlyingObjsManager.Instance.SpawnAmmos(Items.Instance.GetAmmoValue(item.Type),
                    localPos, mercPos, item.GetAmmoType());
            }
        }

        /// <summary>
        /// Moves the shared blood effect to the room's content icon and restarts it; assumes the
        /// room id exists.
        /// </summary>
        public void OnCorpseSearched(int roomId)
        {
            Room room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);

            bloodParticleSystem.transform.localPosition = room.contentIcon.transform.localPosition;
            bloodParticleSystem.Clear();
            bloodParticleSystem.Play();
        }

        /// <summary>
        /// Refreshes the box with its new id, then replays the box effect at the content icon.
        /// </summary>
        public void OnBoxAttacked(int roomId, string boxId)
        {
            Room room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
            room.InitBox(boxId);

            boxParticleSystem.transform.localPosition = room.contentIcon.transform.localPosition;
            boxParticleSystem.Clear();
            boxParticleSystem.Play();
        }
        
        /// <summary>
        /// Width scales with the health ratio, 46 units when full: 30 of 60 health gives 23.
        /// </summary>
        public void OnPlayerHealthUpdated(int currentHealth, int maxHealth)
        {
            nymericHeroHealth.text = currentHealth.ToString();

            heroHealthBar.rectTransform.sizeDelta = new Vector2(46f * ((float)currentHealth / maxHealth),
                heroHealthBar.rectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Divided by max health, so the poison bar is on the same scale as the health bar.
        /// </summary>
        public void OnPlayerPoisonLevelChanged(int poisonLevel, int maxHealth)
        {
            heroPoisonBar.rectTransform.sizeDelta = new Vector2(46f * ((float) poisonLevel / maxHealth),
                heroPoisonBar.rectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Subscribes for the close event; TerminalClosed removes it again, so reopening does not
        /// stack handlers.
        /// </summary>
        public void OpenAmmoTerminal(IngameItem.ItType ammoType)
        {
            TerminalMenu menu = menuManager.OpenMenu<TerminalMenu>() as TerminalMenu;
            menu.InitAmmo(ammoType);
            menu.OnTerminalClosed += TerminalClosed;
        }

        public void OpenHealTerminal()
        {
            TerminalMenu menu = menuManager.OpenMenu<TerminalMenu>() as TerminalMenu;
            menu.InitHeal();
            menu.OnTerminalClosed += TerminalClosed;
        }

        private void Start()
        {
        }

        /// <summary>
        /// The arsenal button is set up from a coroutine so raid data has a moment to arrive.
        /// </summary>
        private void OnEnable()
        {
			StartCoroutine(updateArsenalButton());
        }

        /// <summary>
        /// Waits up to two 0.01-second delays for Init to set raidData, and gives up if it is still
        /// null.
        /// </summary>
        private IEnumerator updateArsenalButton()
        {
			
			Debug.Log("updateArsenalButton");
			yield return new WaitForSeconds(0.01f);
			if (raidData == null) {
				yield return new WaitForSeconds(0.01f);
			}
			if (raidData == null) yield break;
			
			
			Weapon w = null;
			
			// SuperArmor forces the cyborg chaingun, makes the button untouchable and ends without
			// UpdateInfo.
			if (raidData.CurrentMapEvent == MapEvent.SuperArmor)
			{
				w = WeaponsNew.Instance.Get(Weapon.WpType.CyborgChaingun);
				ArsenalButton.Instance.Init(w, raidData.CurrentMerc, menuManager, false);
				ArsenalButton.Instance.touchable = false;
				yield break;
			}
			else
			{
				w = GlobalInventory.Instance.GetActualWeaponNew(raidData.CurrentMerc);
				Debug.Log("актуальное оружие "+w.Type);
				ArsenalButton.Instance.Init(w, raidData.CurrentMerc, menuManager, false);
			}
			// The button's info is refreshed one short delay after Init.
			yield return new WaitForSeconds(0.01f);
			ArsenalButton.Instance.UpdateInfo(w);
		}
		
        /// <summary>
        /// Forwards the result first, then unsubscribes from the open TerminalMenu and closes it.
        /// </summary>
        private void TerminalClosed(bool isTerminalUsed)
        {
            OnTerminalClosed(isTerminalUsed);

            TerminalMenu menu = menuManager.GetOpenedMenu<TerminalMenu>() as TerminalMenu;
            menu.OnTerminalClosed -= TerminalClosed;
            menuManager.CloseMenu<TerminalMenu>();
        }

        /// <summary>
        /// Only active rooms that are neither wide corridors nor junctions react, and only the
        /// first room whose background icon is the tapped object.
        /// </summary>
        private void OnScrollTapped(GameObject tappedRoom)
        {
            foreach (Room r in DisplayedObjects)
            {
                if (r.gameObject.activeSelf && !r.IsWideCorridor && !r.IsJunction && r.icon.gameObject == tappedRoom)
                {
                    r.PressFeedback();
                    r.SoundPressFeedback();
                    OnRoomPressed(r.RoomId);
					return;
                }
            }
        }

        /// <summary>
        /// Grid position maps to local units at 16 per cell, with Y flipped by 100 - Y. Example: a
        /// Hall at (3, 10) has offset (16, 16), giving (64, 1456).
        /// </summary>
        private void OnMapObjectCreated(int id, ExplorableType type, Pair<int, int> position, Pair<int, int> size)
        {
            Room room = Instantiate(roomPrefab);
            Pair<float, float> offset = GetRoomOffset(type);

            room.RoomId = id;
            room.Type = type;
            room.icon.color = roomColors[raidData.CurrentLocation.Id - 1];
            room.transform.SetParent(roomParent, false);
            room.InitVisual(type, lightColors[raidData.CurrentLocation.Id - 1]);
            room.transform.localPosition = new Vector3((position.X * 16) + offset.X, ((100 - position.Y) * 16) + offset.Y, 0);

            // SetParent with false keeps the local position, so the saved world position is
            // applied again to leave the icon where the room placed it.
            Vector3 worldPos = room.icon.transform.position;
            room.icon.transform.SetParent(bgIconParent, false);
            room.icon.transform.position = worldPos;
            room.contentIcon.transform.SetParent(contentIconParent);
            room.labelsParent.transform.SetParent(labelParent);
            room.blick.transform.SetParent(blickParent);

            // Inner rooms do not extend the map bounds; every other type widens them by its icon's
            // half size around its centre.
            if (type != ExplorableType.InnerRoom)
            {
                RectTransform roomOffset = (RectTransform) room.icon.transform;

                leftCorner = Mathf.Min(leftCorner,
                    (int) (roomOffset.localPosition.x - (roomOffset.sizeDelta.x / 2)));
                rightCorner = Mathf.Max(rightCorner,
                    (int) (roomOffset.localPosition.x + (roomOffset.sizeDelta.x / 2)));
                topCorner = Mathf.Max(topCorner,
                    (int) (roomOffset.localPosition.y + (roomOffset.sizeDelta.y / 2)));
                bottomCorner = Mathf.Min(bottomCorner,
                    (int) (roomOffset.localPosition.y - (roomOffset.sizeDelta.y / 2)));
            }

            // Rooms start hidden; OnMapObjectExplored shows them.
            room.HideRoom();
            DisplayedObjects.Add(room);
        }

        /// <summary>
        /// Sets up a room's content by type; other content types leave the room unchanged. A Start
        /// room also centres the scroll on it.
        /// </summary>
        private void OnContentAdded(int roomId, Content.CnType type, string contentId)
        {
            Room room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);

            switch (type)
            {
                case Content.CnType.Start:
                    CenterScrollOnRoom(room.icon.transform);
                    room.InitStartRoom();
                    break;
                case Content.CnType.Box:
                    room.InitBox(contentId);
                    break;
                case Content.CnType.Finish:
                    room.InitFinish(raidData.Bosses);
                    break;
                case Content.CnType.Ambush:
                    room.InitAmbush(contentId);
                    break;
                case Content.CnType.Item:
                    room.InitItem(contentId);
                    break;
                case Content.CnType.Corpse:
                    room.InitCorpse(contentId);
                    break;
                case Content.CnType.AmmoTerminal:
                case Content.CnType.HealTerminal:
                    room.InitTerminal(type);
                    break;
            }
        }

        /// <summary>
        /// Box, corpse and ambush content is cleared to empty when it changes, and items are
        /// re-initialised; other types are ignored.
        /// </summary>
        private void OnContentChanged(int roomId, Content.CnType type, string contentId)
        {
            Room room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
            
            switch (type)
            {
                case Content.CnType.Empty:
                case Content.CnType.Ambush:
                case Content.CnType.Corpse:
                case Content.CnType.Box:
                    room.InitEmpty();
                    break;
                case Content.CnType.Item:
                    room.InitItem(contentId);
                    break;
            }
        }
        
        private void OnRoomMonsterCountChanged(int roomId, int monstersCount, bool hasQuestMonsters)
        {
            Room room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
            room.SetAmbushMonstersCount(monstersCount, hasQuestMonsters);
        }

        /// <summary>
        /// Junction icons move to the end of their parent so they draw over the other room
        /// backgrounds.
        /// </summary>
        private void OnAllMapObjectsCreated()
        {
            foreach (Room r in DisplayedObjects)
            {
                if (r.Type == ExplorableType.JunctionHoriz || r.Type == ExplorableType.JunctionVert)
                {
                    r.icon.transform.SetAsLastSibling();
                }
            }


            // Adds a 48-unit margin on each side: bounds left 32, right 432, top 1600, bottom 1200
            // give 496 by 496 and an offset of (16, -1648).
            int width = rightCorner - leftCorner + (3 * 16 * 2);
            int height = topCorner - bottomCorner + (3 * 16 * 2);

            roomParent.sizeDelta = new Vector2(width, height);
            offset.transform.localPosition = new Vector3((-leftCorner + (3 * 16)), (-topCorner - (3 * 16)), 0);
            mapBackground.color = roomColors[raidData.CurrentLocation.Id - 1];
            mapBackground.color = new Color(mapBackground.color.r, mapBackground.color.g, mapBackground.color.b, 0.75f);
        }

        /// <summary>
        /// Uses Single, so an unknown or repeated id throws instead of returning null.
        /// </summary>
        private void OnMapObjectExplored(int roomId)
        {
            Room room = DisplayedObjects.Single(r => r.RoomId == roomId);
            room.ShowRoom();
            room.ExploreFeedback();
        }

        /// <summary>
        /// Moves roomParent so the given room lines up with the current offset. The result depends
        /// on where offset was last placed.
        /// </summary>
        private void CenterScrollOnRoom(Transform room)
        {
            float yOffset = (Mathf.Abs(offset.transform.localPosition.y) - room.localPosition.y);
            float xOffset = (Mathf.Abs(offset.transform.localPosition.x) - room.localPosition.x);

            roomParent.transform.localPosition = new Vector3(xOffset, yOffset);
        }

        /// <summary>
        /// Local shift for each room type so its icon sits correctly against the grid. Types not
        /// listed get no shift.
        /// </summary>
        private Pair<float, float> GetRoomOffset(ExplorableType roomType)
        {
            switch (roomType)
            {
                case ExplorableType.SemiHall:
                    return new Pair<float, float>(8, 8);
                case ExplorableType.Hall:
                case ExplorableType.RombHall:
                case ExplorableType.CenterHall:
                    return new Pair<float, float>(16, 16);
                case ExplorableType.JunctionHoriz:
                    return new Pair<float, float>(-8, 0);
                case ExplorableType.JunctionVert:
                    return new Pair<float, float>(0, -8);
                case ExplorableType.WideLittleCorridorHoriz:
                    return new Pair<float, float>(16, 0);
                case ExplorableType.WideLittleCorridorVert:
                    return new Pair<float, float>(0, 16);
                case ExplorableType.WideSmallCorridorHoriz:
                    return new Pair<float, float>(32, 0);
                case ExplorableType.WideSmallCorridorVert:
                    return new Pair<float, float>(0, 32);
                case ExplorableType.WideLargeCorridorHoriz:
                    return new Pair<float, float>(48, 0);
                case ExplorableType.WideLargeCorridorVert:
                    return new Pair<float, float>(0, 48);
                default:
                    return new Pair<float, float>(0, 0);
            }
        }

        /// <summary>
        /// Plays the room's splash animation; assumes the room id exists.
        /// </summary>
        public void ShowBossAnimation(int roomId)
        {
            Room room = DisplayedObjects.SingleOrDefault(r => r.RoomId == roomId);
            room.Splash();
        }
    }
}
