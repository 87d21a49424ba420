/*
 * Shows one quest as a UI card: its localized description, an animated progress fill and a reward
 * icon that depends on whether the quest is done. Init fills the card from a Quest and skips work
 * when the same quest is passed again. A completed quest enables the button, and a click runs a
 * coroutine that flashes a white overlay, raises OnRewardGained while the card is covered, then
 * slides the card back in and drains the fill. Every tween is targeted at the panel's GameObject
 * so that OnDestroy can kill them all with one call.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;

namespace AlvoRo
{
    public class QuestPanel : MonoBehaviour
    {
        [SerializeField] Transform panelBody;
        [SerializeField] Button button;
        [SerializeField] Text questDesc;
        [SerializeField] Text progressText;
        [SerializeField] Text completedText;
        [SerializeField] Text rewardValue;
        [SerializeField] GameObject progress;
        [SerializeField] Image panelBodyImage;
        [SerializeField] Image rewardIcon;
        [SerializeField] Image whitefade;
        [SerializeField] Image progressFilled;

        [SerializeField] FxAnimatedItem fxAnimatedItem;

        [SerializeField] Sprite completedQuestPanelSprite;
        [SerializeField] Sprite notCompletedQuestPanelSprite;

        [SerializeField] Sprite goldboxSprite;
        [SerializeField] Sprite creditsSprite;
        [SerializeField] Sprite boxSprite;
        [SerializeField] Sprite upgradeSprite;
        [SerializeField] Sprite passSectorSprite;
        [SerializeField] Sprite sendSpaceshipSprite;
        [SerializeField] Sprite corpseSprite;
        [SerializeField] Sprite useSpecialPerkSprite;
        [SerializeField] Sprite sellWeaponsSprite;
        [SerializeField] Sprite upgradeSpaceshipSprite;

        [SerializeField] SpriteHolder monsterSpHolder;
        [SerializeField] SpriteHolder itemSpHolder;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check even when nothing
        /// is subscribed.
        /// </summary>
        public event Action<Quest> OnRewardGained = (Quest a) => { };

        /// <summary>
        /// The quest on screen. Init compares the incoming quest with it to decide whether to
        /// rebuild, and the collect coroutine reads its reward.
        /// </summary>
        private Quest currentQuest;
        /// <summary>
        /// A copy of the reward icon that plays an animation. It is destroyed when the reward is
        /// collected or when a quest that is not completed is shown.
        /// </summary>
        private FxAnimatedItem animatedItemInst;
        private bool once;

        /// <summary>
        /// Builds the key from the lowercased quest type, such as "quest.killmonster". MaxProgress
        /// fills {0}, and for kill quests the localized monster name fills {1}. That name is looked
        /// up by casting TargetType to a monster type.
        /// </summary>
        public static string GetQuestDescription(Quest quest)
        {
            if (quest.Type == Quest.QtType.KillMonster)
            {
                string monsterName = LocalizationManager.Instance.Get("monster." + ((Monster.MnType)quest.TargetType).ToString().ToLower());
                return string.Format(LocalizationManager.Instance.Get("quest." + quest.Type.ToString().ToLower()), quest.MaxProgress, monsterName);
            }
            else
            {
                return string.Format(LocalizationManager.Instance.Get("quest." + quest.Type.ToString().ToLower()), quest.MaxProgress);
            }
        }

        private void Start()
        {
            button.onClick.AddListener(() => { OnButtonClicked(); });
        }

        public void Init(Quest quest, bool fromStart = false)
        {
            // Re-initialising with the quest already shown would reset the fill to zero and replay
            // its animation, so it returns early.
            if (currentQuest == quest)
            {
                return;
            }

            currentQuest = quest;
            questDesc.text = QuestPanel.GetQuestDescription(quest);
            progress.gameObject.SetActive(!quest.IsCompleted);
            progressText.text = quest.CurrentProgress + "/" + quest.MaxProgress;

            // The fill restarts from empty. Its duration equals the target fraction and its delay
            // is one minus it, so every card's fill ends one second after Init. For example, 3 of
            // 4 gives a 0.25 s delay and a 0.75 s tween.
            progressFilled.fillAmount = 0f;
            var targetFill = (float)quest.CurrentProgress / quest.MaxProgress;
            progressFilled.DOFillAmount(targetFill, 1f * targetFill).SetEase(Ease.OutSine).SetDelay(1f - targetFill).SetTarget(gameObject);

            completedText.gameObject.SetActive(quest.IsCompleted);
            // Only a completed quest can be collected by clicking.
            button.enabled = quest.IsCompleted;

            if (quest.IsCompleted)
            {
                // IsComplAnimAdded is stored on the quest, so the reward animation is built once
                // per quest. A later refresh builds it again only when fromStart is true.
                if ((fromStart || !quest.IsComplAnimAdded))
                {
                    panelBodyImage.sprite = completedQuestPanelSprite;

                    // A reward of -1 shows a gold box with no number and centred at y 0. Any other
                    // value shows the credits icon raised to y 3 above its amount.
                    if (quest.Reward == -1)
                    {
                        rewardIcon.sprite = goldboxSprite;
                        rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x, 0, 0);
                        rewardValue.gameObject.SetActive(false);
                    }
                    else
                    {
                        rewardIcon.sprite = creditsSprite;
                        rewardValue.gameObject.SetActive(true);
                        rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x, 3, 0);
                        rewardValue.text = quest.Reward.ToString();
                    }

                    // The animated copy is placed as the first child of the reward icon and takes
                    // its sprite. The real icon is then made fully transparent, so only the moving
                    // copy is seen.
                    animatedItemInst = Instantiate(fxAnimatedItem);
                    animatedItemInst.transform.SetParent(rewardIcon.transform, false);
                    animatedItemInst.transform.SetAsFirstSibling();
                    animatedItemInst.itemIcon.sprite = rewardIcon.sprite;

                    animatedItemInst.Animate();

                    quest.IsComplAnimAdded = true;

                    rewardIcon.color = new Color(0, 0, 0, 0);
                }
            }
            else
            {
                // Leaves no animated reward behind from a quest this panel showed earlier.
                if (animatedItemInst != null)
                {
                    Destroy(animatedItemInst.gameObject);
                }

                rewardIcon.color = new Color(1, 1, 1, 1);
                rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x, 0, 0);
                rewardValue.gameObject.SetActive(false);

                // The icon shows the quest's goal rather than its reward. Monster and ammo sprites
                // come from holders keyed by lowercased type names. A quest type not listed here
                // keeps whatever sprite the icon already had.
                switch (quest.Type)
                {
                    case Quest.QtType.KillMonster:
                        rewardIcon.sprite = monsterSpHolder.GetSprite("unit_" + ((Monster.MnType)quest.TargetType).ToString().ToLower());
                        break;
                    case Quest.QtType.UseSpecialPerk:
                        rewardIcon.sprite = useSpecialPerkSprite;
                        break;
                    case Quest.QtType.GatherCredits:
                        rewardIcon.sprite = creditsSprite;
                        break;
                    case Quest.QtType.GatherAmmo:
                        rewardIcon.sprite = itemSpHolder.GetSprite("item_" + Singleton<Items>.Instance.GetItemByAmmoType((IngameItem.AmmoType)quest.TargetType).Type.ToString().ToLower()); ;
                        break;
                    case Quest.QtType.DestroyBox:
                        rewardIcon.sprite = boxSprite;
                        break;
                    case Quest.QtType.UpgradeMercenarie:
                        rewardIcon.sprite = upgradeSprite;
                        break;
                    case Quest.QtType.PassSector:
                        rewardIcon.sprite = passSectorSprite;
                        break;
                    case Quest.QtType.SearchCorpse:
                        rewardIcon.sprite = corpseSprite;
                        break;
                    case Quest.QtType.UpgradeSpaceship:
                        rewardIcon.sprite = upgradeSpaceshipSprite;
                        break;
                    case Quest.QtType.SendSpaceship:
                        rewardIcon.sprite = sendSpaceshipSprite;
                        break;
                }
            }

            rewardIcon.SetNativeSize();

            // When the description comes out as exactly "?", the quest is reset through Quests and
            // the collect sequence runs at once, without a click.
            if (questDesc.text.Equals("?"))
            {
                Singleton<Quests>.Instance.resetQuestAtPosition(currentQuest);
                OnButtonClicked();
            }
        }

        private void OnButtonClicked()
        {
            // One collect per quest: the next Init turns the button back on for a new completed quest.
            button.enabled = false;
            // The collect sequence is timed by tweens, so it runs as a coroutine.
            StartCoroutine(ProcessAnimateNewQuest());
        }

        private IEnumerator ProcessAnimateNewQuest()
        {
            if (currentQuest.Reward != -1)
            {
                // Only credit rewards send flying credits, starting from the pointer position.
                FlyingObjsManager.Instance.SpawnCredits(Input.mousePosition, Vector2.zero);
            }

            // The overlay turns opaque in 0.08 s. The card is changed only after that, so the swap
            // is hidden.
            var whitefadeTweener = whitefade.DOFade(1, 0.08f).SetTarget(gameObject);

            yield return whitefadeTweener.WaitForCompletion();

            if (animatedItemInst != null)
            {
                Destroy(animatedItemInst.gameObject);
            }

            // The card body is moved 160 units to the left while covered, then slid back to x 0
            // below.
            panelBody.localPosition = new Vector3(-160, 0, 0);
            panelBodyImage.sprite = notCompletedQuestPanelSprite;

            // Subscribers get the quest whose reward was just collected.
            OnRewardGained(currentQuest);

            // The overlay is squashed vertically to reveal the card, instead of being faded out.
            whitefadeTweener = whitefade.transform.DOScaleY(0, 0.1f).SetTarget(gameObject);

            yield return whitefadeTweener.WaitForCompletion();

            panelBody.DOLocalMoveX(0, 0.3f, false).SetTarget(gameObject);

            progressFilled.DOFillAmount(0, 1).SetEase(Ease.OutSine).SetTarget(gameObject);

            // The overlay gets back a near-invisible alpha and full scale for the next collect.
            // This happens while the slide and fill tweens are still running.
            whitefade.color = new Color(1, 1, 1, (1f / 255f));
            whitefade.transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Kills every tween that was targeted at this GameObject, including any left by an
        /// unfinished collect coroutine.
        /// </summary>
        private void OnDestroy()
        {
            DOTween.Kill(this.gameObject);
        }
    }
}
