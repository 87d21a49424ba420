/*
 * Controls one map tile of a raid: its room or corridor art, what it contains, press feedback and
 * visibility. InitVisual picks the base sprites from the explorable type. One content initializer
 * then sets the content icon and records roomType, which later decides the press sound and whether
 * the flash image is kept. HideRoom and ShowRoom switch the tile and its partsToHide list
 * together. OnDestroy removes the child images, whichever of them are still alive.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class Room : MonoBehaviour
    {
        /// <summary>
        /// Objects switched along with the tile. The content icon is taken out for junctions,
        /// corridors, start rooms and empty rooms, so the loops never toggle it. For an empty room
        /// that icon is destroyed.
        /// </summary>
        [SerializeField] List<GameObject> partsToHide;

        public Image icon;
        public Image blick;
        public Image contentIcon;
        public Transform labelsParent;

        [SerializeField] RoomLabel labelPref;
        [SerializeField] Sprite finishRoomIconSprite;
        [SerializeField] Sprite healTerminalSprite;
        [SerializeField] Sprite ammoTerminalSprite;

        [SerializeField] SpriteHolder roomSpHolder;
        [SerializeField] SpriteHolder monsterSpHolder;
        [SerializeField] SpriteHolder itemSpHolder;
        [SerializeField] SpriteHolder corpseSpHolder;
        [SerializeField] SpriteHolder mapObjectsSpHolder;

        [SerializeField] FxAnimatedItem fxAnimatedItem;
        [SerializeField] FxRoomLight fxRoomLight;
        [SerializeField] FxArrow fxStartRoomArrow;

        public bool IsWideCorridor { get; set; }
        public bool IsJunction { get; set; }
        public ExplorableType Type { get; set; }
        public int RoomId { get; set; }

        Content.CnType roomType;
        Tweener blickTweener;
        RoomLabel label;
        bool isInner;
        FxAnimatedItem animatedItemInst;
        FxArrow startRoomArrow;
        GameObject splashGO;

        #region Init

        /// <summary>
        /// The enum name itself, such as "Hall", is the sprite key in the room holder. Types not
        /// listed are left with their existing art.
        /// </summary>
        public void InitVisual(ExplorableType roomType, Color lightColor)
        {
            string iconName = roomType.ToString();

            switch (roomType)
            {
                case ExplorableType.Room:
                case ExplorableType.InnerRoom:
                    InitRoom(roomType, iconName);
                    break;
                case ExplorableType.Hall:
                case ExplorableType.RombHall:
                case ExplorableType.CenterHall:
                case ExplorableType.SemiHall:
                    InitHall(roomType, iconName, lightColor);
                    break;
                case ExplorableType.JunctionHoriz:
                case ExplorableType.JunctionVert:
                    InitJunction(roomType, iconName);
                    break;
                case ExplorableType.WideLittleCorridorHoriz:
                case ExplorableType.WideSmallCorridorHoriz:
                case ExplorableType.WideLargeCorridorHoriz:
                case ExplorableType.WideLittleCorridorVert:
                case ExplorableType.WideSmallCorridorVert:
                case ExplorableType.WideLargeCorridorVert:
                    InitCorridor(roomType, iconName);
                    break;
                default:
                    break;
            }
        }

        private void InitRoom(ExplorableType roomType, string iconName)
        {
            switch (roomType)
            {
                case ExplorableType.Room:
                    InitIcons(iconName);
                    break;
                // An inner room hides its base icon and uses a shared feedback sprite for the
                // flash. isInner makes ExploreFeedback skip it.
                case ExplorableType.InnerRoom:
                    isInner = true;
                    icon.color = new Color(1f, 1f, 1f, 0f);
                    SetSprite(blick, "Room_feedback", roomSpHolder);
                    break;
            }
        }

        private void InitHall(ExplorableType roomType, string iconName, Color lightColor)
        {
            switch (roomType)
            {
                // These hall types also get a light overlay tinted with lightColor, using the
                // sprite named after the hall plus "_light". SemiHall gets no light.
                case ExplorableType.Hall:
                case ExplorableType.RombHall:
                case ExplorableType.CenterHall:
                    InitIcons(iconName);
                    InitLight(iconName, lightColor);
                    break;

                case ExplorableType.SemiHall:
                    InitIcons(iconName);
                    break;
            }
        }

        private void InitJunction(ExplorableType roomType, string iconName)
        {
            // IsJunction makes PressFeedbackCompleted destroy the flash image after the first
            // flash.
            IsJunction = true;

            icon.name = "corridorIcon";
            partsToHide.Remove(contentIcon.gameObject);

            InitIcons(iconName);
        }

        private void InitCorridor(ExplorableType roomType, string iconName)
        {
            IsWideCorridor = true;

            partsToHide.Remove(contentIcon.gameObject);

            InitIcons(iconName);
        }

        public void InitStartRoom()
        {
            partsToHide.Remove(contentIcon.gameObject);
            InitArrow();
            roomType = Content.CnType.Start;
        }

        public void InitAmbush(string monsterName)
        {
            // The label created here is the one SetAmbushMonstersCount styles, so that call needs
            // this one to have run first.
            label = Instantiate(labelPref);
            label.transform.SetParent(labelsParent, false);
            label.transform.localPosition = new Vector3(0, 0.5f, 0);

            SetSprite(contentIcon, "unit_" + monsterName, monsterSpHolder);

            roomType = Content.CnType.Ambush;
        }

        public void SetAmbushMonstersCount(int monsters, bool hasQuestMonsters)
        {
            // The background key joins a gold marker and the count. For example, 3 monsters with
            // quest monsters gives "room_label_ambush_gold3", and without them gives
            // "room_label_ambush3".
            label.SetBg("room_label_ambush" + (hasQuestMonsters ? "_gold" : string.Empty) + monsters);
        }

        public void InitEmpty()
        {
            icon.name = "emptyIcon";

            // Clears whatever an earlier initializer created before destroying the content icon
            // and labels parent. Because Unity destroys objects at the end of the frame, later
            // null checks on these references read them as gone.
            if (label != null)
            {
                Destroy(label.gameObject);
            }

            if (animatedItemInst != null)
            {
                Destroy(animatedItemInst.gameObject);
            }

            if (startRoomArrow)
            {
                Destroy(startRoomArrow.gameObject);
            }

            partsToHide.Remove(contentIcon.gameObject);
            Destroy(contentIcon.gameObject);
            Destroy(labelsParent.gameObject);

            roomType = Content.CnType.Empty;
        }

        public void InitItem(string itemName)
        {
            var animatedItem = Instantiate(fxAnimatedItem);
            animatedItem.transform.SetParent(contentIcon.transform, false);
            // The content icon becomes transparent, so only the animated item under it shows.
            contentIcon.color = new Color(0, 0, 0, 0);
            SetSprite(animatedItem.itemIcon, "item_" + itemName.ToLower(), itemSpHolder);

            animatedItemInst = animatedItem;

            animatedItem.Animate();

            roomType = Content.CnType.Item;
        }

        public void InitCorpse(string corpseName)
        {
            SetSprite(contentIcon, corpseName, corpseSpHolder);

            roomType = Content.CnType.Corpse;
        }

        public void InitTerminal(Content.CnType terminalType)
        {
            // Any terminal type other than HealTerminal gets the ammo sprite.
            SetSprite(contentIcon, terminalType == Content.CnType.HealTerminal ? healTerminalSprite : ammoTerminalSprite);

            roomType = terminalType;
        }

        public void InitBox(string boxName)
        {
            SetSprite(contentIcon, boxName, mapObjectsSpHolder);

            roomType = Content.CnType.Box;
        }

        public void InitFinish(List<Monster> bosses = null)
        {
            InitArrow();

            // A non-null list must hold at least one boss, and only the first boss's sprite is
            // shown. Without bosses, the generic finish sprite is used.
            if (bosses != null)
            {
                var boss = bosses[0];
                var bossSp = monsterSpHolder.GetSprite("unit_" + boss.Type.ToString().ToLower());
                SetSprite(contentIcon, bossSp);
            }
            else
            {
                SetSprite(contentIcon, finishRoomIconSprite);
            }

            roomType = Content.CnType.Finish;
        }

        #endregion

        #region Feedback

        public void ExploreFeedback()
        {
            if (!isInner)
            {
                PressFeedback();
            }
        }

        /// <summary>
        /// The content icon gets a short scale punch, then the flash image goes from opaque to 0.3
        /// alpha in 0.15 s and is cleared on completion.
        /// </summary>
        public void PressFeedback()
        {
            // An empty room has no content icon left to punch.
            if (contentIcon != null)
            {
                contentIcon.rectTransform
                    .DOPunchScale(Vector3.one * 0.1f, 0.25f, 1, 1f);
            }

            // Junctions and empty rooms lost their flash image after the first flash.
            if (blick == null)
            {
                return;
            }

            // A running flash is killed so that rapid presses restart from full brightness. OnKill
            // clears the field, so a finished tween is never killed twice.
            if (blickTweener != null)
            {
                blickTweener.Kill();
            }

            blick.color = new Color(1, 1, 1, 1);
            blickTweener = blick.DOColor(new Color(1, 1, 1, 0.3f), 0.15f)
                .OnComplete(PressFeedbackCompleted).OnKill(() => blickTweener = null).SetTarget(gameObject);
        }

        private void PressFeedbackCompleted()
        {
            blick.color = new Color(1, 1, 1, 0);

            // Junctions and empty rooms flash once and then give up their flash image.
            if (IsJunction || roomType == Content.CnType.Empty)
            {
                Destroy(blick.gameObject);
            }
        }

        public void SoundPressFeedback()
        {
            // Boxes play an attack sound and corpses a search sound. The listed content types play
            // a button click, and any other value stays silent.
            switch (roomType)
            {
                case Content.CnType.Box:
                    SoundManager.Instance.BoxAttack();
                    break;
                case Content.CnType.Empty:
                case Content.CnType.Start:
                case Content.CnType.Finish:
                case Content.CnType.Ambush:
                case Content.CnType.Item:
                case Content.CnType.AmmoTerminal:
                case Content.CnType.HealTerminal:
                    SoundManager.Instance.ButtonClick();
                    break;
                case Content.CnType.Corpse:
                    SoundManager.Instance.SearchItem();
                    break;
            }
        }

        #endregion

        public void HideRoom()
        {
            gameObject.SetActive(false);

            foreach (var part in partsToHide)
            {
                part.SetActive(false);
            }
        }

        public void ShowRoom()
        {
            gameObject.SetActive(true);

            foreach (var part in partsToHide)
            {
                part.SetActive(true);
            }
        }

        /// <summary>
        /// Raycasts on the flash image are switched off. The roar effect is loaded once and cached,
        /// so later calls add nothing. It goes behind the labels, 16 units above centre.
        /// </summary>
        public void Splash()
        {
            blick.raycastTarget = false;

            if (splashGO == null)
            {
                splashGO = Instantiate(Resources.Load("Prefabs/FxRoarAnimation") as GameObject);
                splashGO.transform.SetParent(labelsParent.transform);
                splashGO.transform.SetSiblingIndex(0);
                splashGO.transform.localScale = Vector3.one;
                splashGO.transform.localPosition = Vector3.zero;

                var rt = splashGO.GetComponent<RectTransform>();
                rt.anchoredPosition = Vector2.up * 16f;
            }
        }

        #region Internals

        private void InitArrow()
        {
            // The arrow floats 24 units above the tile, under the labels parent, which InitEmpty
            // later destroys with it.
            startRoomArrow = Instantiate(fxStartRoomArrow);
            startRoomArrow.transform.SetParent(labelsParent.transform, false);
            startRoomArrow.transform.localPosition = new Vector3(0, 24, 0);
        }

        private void InitLight(string lightIconName, Color lightColor)
        {
            var roomLight = Instantiate(fxRoomLight);
            roomLight.roomLight.color = lightColor;
            roomLight.transform.SetParent(icon.transform, false);

            SetSprite(roomLight.roomLight, lightIconName + "_light", roomSpHolder);
        }

        private void InitIcons(string roomIcon)
        {
            SetSprite(icon, roomIcon, roomSpHolder);
            SetSprite(blick, roomIcon + "_feedback", roomSpHolder);
        }

        private void InitIcons(string roomIcon, string feedbackIcon)
        {
            SetSprite(icon, roomIcon, roomSpHolder);
            SetSprite(blick, feedbackIcon, roomSpHolder);
        }

        /// <summary>
        /// SetNativeSize resizes the image to the sprite's own pixel size, so tiles take their
        /// dimensions from their art.
        /// </summary>
        static void SetSprite(Image img, string spName, SpriteHolder spHolder)
        {
            img.sprite = spHolder.GetSprite(spName);
            img.SetNativeSize();
        }

        static void SetSprite(Image img, Sprite sp)
        {
            img.sprite = sp;
            img.SetNativeSize();
        }

        #endregion

        /// <summary>
        /// The child images may live outside this GameObject's hierarchy, so they are destroyed
        /// here. The flash, content icon and labels parent are checked first, because feedback or
        /// InitEmpty may already have destroyed them.
        /// </summary>
        private void OnDestroy()
        {
            if (blickTweener != null)
            {
                blickTweener.Kill();
            }

            Destroy(icon.gameObject);

            if (blick != null)
            {
                Destroy(blick.gameObject);
            }

            if (contentIcon != null)
            {
                Destroy(contentIcon.gameObject);
            }

            if (labelsParent != null)
            {
                Destroy(labelsParent.gameObject);
            }

            DOTween.Kill(this.gameObject);
        }
    }
}
