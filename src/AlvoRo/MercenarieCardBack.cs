/*
 * Shows the back of a mercenary card: its stats, the next level's stats when an upgrade is
 * available, two perk rows and an upgrade button. Start plays the appear animation, which later
 * builds the perk rows. Init fills the texts from a Mercenarie. The button works in two steps. The
 * first press shows the price. The second press pays if credits suffice, then updates timers,
 * experience, quests and saves, and re-runs Init with the next level. Any click on the card, or
 * the Android back event, runs close, which animates out and destroys the object.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using AlvoRo.Analytics;

namespace AlvoRo
{
	public class MercenarieCardBack : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
	{
		[SerializeField] Image cover;
		[SerializeField] Image bg;
		[SerializeField] Text caption;
		[SerializeField] Text currentRankText;
		[SerializeField] TitleDoubleValue rankTitle;
		[SerializeField] TitleDoubleValue healthTitle;
		[SerializeField] TitleDoubleValue weaponTitle;
		[SerializeField] TitleDoubleValue axeTitle;
		[SerializeField] TitleDoubleValue abilityTitle;
		[SerializeField] TitleDoubleValue respawnTitle;
		[SerializeField] SpriteHolder ranksHolder;
		[SerializeField] SpriteHolder spriteHolder;
		[SerializeField] Image currentRankImage;
		[SerializeField] Image nextRankImage;
		[SerializeField] RectTransform decor1;
		[SerializeField] RectTransform decor2;
		[SerializeField] RectTransform holder;
		[SerializeField] UpgradeButton button;
		TitleDoubleValue[] lines;
		List<PerkLine> perkLines;
		/// <summary>
		/// Button label saved on the first press and restored after paying.
		/// </summary>
		private string beforeUpgradeText = string.Empty;

		public Action<Mercenarie> upgraded;
		Mercenarie currentMercenarie;
		Mercenarie nextLevelMercenarie;

		public int index;
		RectTransform rectT;

		public System.Action clickAction, closeAction;

		RectTransform coverRect;

		void Start()
		{
			animate(true, ArsenalCard.rotationTime);
			button.enableIcon(false);
			SharedPanel.Instance.setVisibleForMoneyBars(true, true);
			coverRect = cover.GetComponent<RectTransform>();
			coverRect.anchoredPosition = Vector2.up * 20;
		}

		/// <summary>
		/// All tweens on this object are killed first so appear and disappear never run together.
		/// Appearing sets the background alpha to 0, fades it to 1 and scales the cover from zero
		/// width up to extendedSize. Disappearing scales the cover's width to 0 and shrinks active
		/// perk rows. The 0.3 s and 0.4 s delayed calls count from this call, not from the given
		/// delay.
		/// </summary>
		void animate(bool toAppear, float delay = 0)
		{
			DOTween.Kill(gameObject);
			if (coverRect == null)
				coverRect = cover.GetComponent<RectTransform>();
			bg.color += new Color(0, 0, 0, toAppear ? -bg.color.a : 1);
			if (toAppear)
			{
				coverRect.localScale = new Vector3(0, ArsenalCard.extendedSize, 1);
			}
			bg.DOFade(toAppear ? 1 : 0, ArsenalCard.rotationTime).SetDelay(delay).SetTarget(gameObject);
			coverRect.DOScaleX(toAppear ? ArsenalCard.extendedSize : 0, ArsenalCard.rotationTime).SetDelay(delay).SetTarget(gameObject);
			coverRect.DOScaleY(toAppear ? ArsenalCard.extendedSize : 1, ArsenalCard.rotationTime).SetDelay(delay).SetTarget(gameObject);
			if (!toAppear)
			{
				if (perkLines != null)
				{
					foreach (var perkLine in perkLines)
					{
						if (perkLine.isActiveAndEnabled)
						{
							perkLine.transform.DOScale(Vector3.zero, .25f).SetTarget(gameObject);
						}
					}
				}
			}
			else
			{
				DOVirtual.DelayedCall(.3f, () => { PreHeat(); }).SetTarget(gameObject);
				DOVirtual.DelayedCall(.4f, () => { addPerkLines(); }).SetTarget(gameObject);
			}
		}

		/// <summary>
		/// Button state: info sprite outside upgrade mode, red when credits are below the cost,
		/// upgrade sprite otherwise.
		/// </summary>
		void updateButton()	
		{
			if (currentMercenarie == null)
				return;
			if (!upgradeMode)
			{
				button.setSprite(spriteHolder.GetSprite("information_pay_button"));
				return;
			}
			if (Credits.Instance.Value < currentMercenarie.UpgradeCost)
			{
				button.setSprite(spriteHolder.GetSprite("red_wide_button"));
				return;
			}
			button.setSprite(spriteHolder.GetSprite("upgrade_button"));
		}

		public void Init(Mercenarie mercenarie)
		{
			if (rectT == null)
				rectT = GetComponent<RectTransform>();
			
			currentMercenarie = mercenarie;

			currentRankImage.sprite = ranksHolder.GetSprite("ch_"+ mercenarie.Level);
			currentRankText.text = LocalizationManager.Instance.Get("ui.card.rank" + mercenarie.Level);

			caption.text = LocalizationManager.Instance.Get("class." + currentMercenarie.Type.ToString().ToLower());

			// Children are taken in hierarchy order, so at least six TitleDoubleValue children are
			// needed, in the order rank, health, weapon bonus, axe damage, ability cooldown and
			// respawn.
			lines = transform.GetComponentsInChildren<TitleDoubleValue>();

			string dots = ":";

			lines[0].setTitle = LocalizationManager.Instance.Get("ui.card.rank")+dots;
			lines[1].setTitle = LocalizationManager.Instance.Get("ui.card.health")+dots;
			lines[2].setTitle = LocalizationManager.Instance.Get("ui.card.wbonus")+dots;
			lines[3].setTitle = LocalizationManager.Instance.Get("ui.card.axedmg")+dots;
			lines[4].setTitle = LocalizationManager.Instance.Get("ui.card.abilrest")+dots;
			lines[5].setTitle = LocalizationManager.Instance.Get("ui.card.respawn")+dots;

			lines[0].setCurrent = mercenarie.Level.ToString();
			lines[1].setCurrent = mercenarie.Health.ToString();
			lines[2].setCurrent = mercenarie.BonusDamage.ToString();
			lines[3].setCurrent = mercenarie.AxeDamage.ToString();
			lines[4].setCurrent = mercenarie.SkillCooldown.ToString();
			// RespawnTime is used as whole seconds, so this is truncated minutes: 150 gives 2.
			var value = mercenarie.RespawnTime / 60;

			lines[5].setCurrent = value+"<size=5>"+ LocalizationManager.Instance.Get("ui.card.minute") + "</size>";

			bool shouldUpgrade = false;

			nextLevelMercenarie = null;

			// An upgrade is offered only below MaxLevel with enough experience. Only then is
			// nextLevelMercenarie set. It stays null otherwise.
			if (currentMercenarie.Level < Mercenarie.MaxLevel && currentMercenarie.ExpCurrent >= currentMercenarie.ExpToUpgrade)
			{
				shouldUpgrade = true;
				
				nextLevelMercenarie = Mercenaries.Instance.GetMercenarieByTypeAndLevel(
					currentMercenarie.Type, currentMercenarie.Level + 1);

				lines[0].setNext = LocalizationManager.Instance.Get("ui.card.nextrank");
				lines[1].setNext = nextLevelMercenarie.Health.ToString();
				lines[2].setNext = nextLevelMercenarie.BonusDamage.ToString();
				lines[3].setNext = nextLevelMercenarie.AxeDamage.ToString();
				lines[4].setNext = nextLevelMercenarie.SkillCooldown.ToString();
				var nextValue = nextLevelMercenarie.RespawnTime / 60;
				lines[5].setNext = nextValue + "<size=5>" + LocalizationManager.Instance.Get("ui.card.minute") + "</size>";

				nextRankImage.sprite = ranksHolder.GetSprite("ch_" + nextLevelMercenarie.Level);
			}
			else
			{
				foreach (var item in lines)
				{
					item.setNext = string.Empty;
				}
			}

			nextRankImage.gameObject.SetActive(shouldUpgrade);
			// Without an upgrade, the holder shifts 10 right, the second decor hides and decor1's
			// x is zeroed to fill the space of the missing next column.
			holder.anchoredPosition = Vector2.zero + Vector2.right * 10 * (shouldUpgrade ? 0 : 1);
			decor2.gameObject.SetActive(shouldUpgrade);
			decor1.anchoredPosition = new Vector2(decor1.anchoredPosition.x * (shouldUpgrade ? 1 : 0),
				decor1.anchoredPosition.y);
			if (!shouldUpgrade)
				lines[5].extendCurrent();
			button.setSprite(spriteHolder.GetSprite(shouldUpgrade ? "upgrade_button" : "inactive_button"));
			// The button can be pressed only when an upgrade is available.
			button.GetComponent<Button>().interactable = shouldUpgrade;
		}


		/// <summary>
		/// Toggles whether the cover image catches raycasts, which controls whether clicks reach
		/// OnPointerClick and close the card.
		/// </summary>
		public bool touchable
		{
			set
			{
				cover.raycastTarget = value;
			}
		}

		/// <summary>
		/// Shared by every card and loaded once, on first use.
		/// </summary>
		public static UnityEngine.Object prefab;

		void PreHeat()
		{
			if (prefab == null)
			{
				prefab = Resources.Load("Prefabs/PerkLine");
			}
		}


		/// <summary>
		/// Destroys any earlier perk rows and builds two rows for perks 1 and 2. Row i rests 55 +
		/// 30·i below the anchor: 85 for the first row and 115 for the second. Each row starts 140
		/// lower and slides up in 0.25 s, with 0.1 s of stagger per row.
		/// </summary>
		public void addPerkLines()
		{
			PreHeat();
			if (perkLines != null)
			{
				foreach (var item in perkLines)
				{
					Destroy(item.gameObject);
				}
			}

			perkLines = new List<PerkLine>();

			var coverT = cover.GetComponent<RectTransform>();

			for (int i = 1; i <= 2; i++)
			{
				GameObject perkLineObject = GameObject.Instantiate(prefab) as GameObject;
				perkLineObject.transform.SetParent(transform);
				var perkLine = perkLineObject.GetComponent<PerkLine>();
				perkLines.Add(perkLine);
				var rt = perkLineObject.GetComponent<RectTransform>();
				rt.localScale = Vector3.one;
				var anchor = Vector2.down * (55 + i * 30);
				rt.anchoredPosition = anchor + Vector2.down * 140;
				rt.DOLocalMove(anchor, .25f).SetDelay(i * .1f).SetTarget(gameObject);
				perkLine.setSpriteName("perk_"+currentMercenarie.Type.ToString().ToLower()+i);
				perkLine.setDesc(LocalizationManager.Instance.Get("perk."+currentMercenarie.Type.ToString().ToLower()+i+".desc"));
			}

			// Snaps the cover's final y to 20, the offset Start also sets.
			coverT.DOAnchorPosY(20f, ArsenalCard.rotationTime, true).SetTarget(gameObject);
		}

		public void OnPointerDown(PointerEventData data)
		{
		}
		
		public void OnPointerUp(PointerEventData data)
		{
		}

		/// <summary>
		/// A click anywhere that reaches this card closes it.
		/// </summary>
		public void OnPointerClick(PointerEventData data)
		{
			close();
		}

		/// <summary>
		/// False: the next press shows the price. True: the next press tries to pay.
		/// </summary>
		bool upgradeMode;

		public void UpgradeButtonPressed()
		{
			if (!upgradeMode)
			{
				upgradeMode = true;
				beforeUpgradeText = button.getText();
				button.setText(currentMercenarie.UpgradeCost.ToString());
				button.setSprite(spriteHolder.GetSprite("information_pay_button"));
				button.enableIcon(true);
				// Runs right away so the sprite turns red if credits are already short.
				updateButton();
			}
			else
			{
				if (Credits.Instance.Value >= currentMercenarie.UpgradeCost)
				{
					upgradeMode = false;
					button.setSprite(spriteHolder.GetSprite("upgrade_button"));
					button.setText(beforeUpgradeText);
					button.enableIcon(false);

					// Init runs 0.1 s later and reads nextLevelMercenarie when it fires, so it
					// sees the ExpCurrent set below.
					DOVirtual.DelayedCall(.1f, () => { Init(nextLevelMercenarie); }).SetTarget(gameObject);

					// For a dead mercenary, a span of the respawn-time difference goes to
					// Timers.DateWithTimeSpan with the last death time. For example, 600 s down to
					// 480 s gives 120 s. A living mercenary's death time is set to
					// DateTime.MinValue.
					if (!Timers.Instance.isMercAlive(currentMercenarie.Type))
					{
						var ld = Timers.Instance.lastDeathTime(currentMercenarie.Type).Value;
						var ts = new TimeSpan(
							0, 0, currentMercenarie.RespawnTime - nextLevelMercenarie.RespawnTime);
						ld = Timers.DateWithTimeSpan(ld, ts);
						Timers.Instance.setLastDeathTime(currentMercenarie.Type, ld);
					}
					else
					{
						Timers.Instance.setLastDeathTime(currentMercenarie.Type, DateTime.MinValue);
					}
					
					Quests.Instance.RegisterEvent(Quest.QtType.UpgradeMercenarie, 1);
					AchievManager.Instance.RegisterMercUpgrade();
					Mercenaries.Instance.SetLevelForMercType(nextLevelMercenarie.Type, nextLevelMercenarie.Level);

					// Surplus experience carries over: 130 current with 100 needed leaves 30 at
					// the new level.
					Mercenaries.Instance.SetExpCurrentForMercType(currentMercenarie.Type,
						currentMercenarie.ExpCurrent - currentMercenarie.ExpToUpgrade);
					nextLevelMercenarie.ExpCurrent = currentMercenarie.ExpCurrent - currentMercenarie.ExpToUpgrade;
					Mercenaries.Instance.Save();

					Credits.Instance.SpendCredits(currentMercenarie.UpgradeCost, "UpgradeMercenarie", false);

					AnalyticsWrapper.Instance.LogEvent("Upgrade_Mercenarie", new Dictionary<string, object>()
					{
						{"mercenarie_type", currentMercenarie.Type}, {
							"mercenarie_level",
							nextLevelMercenarie.Level
						},
						{ "level", PlayerProgressManager.Instance.CurrentRaidId}
					});

					SoundManager.Instance.Upgrade();
					if (upgraded != null)
						upgraded(nextLevelMercenarie);
					CloudSaver.Instance.Save();
				}
				else
				{
					button.setSprite(spriteHolder.GetSprite("red_wide_button"));
					// With too little credit, the button turns red and the shop opens.
					ShopMenu.CreateFrom("MercenarieCardUpgrade", null, 1f)
						.OnClose = () => { };
				}
			}
		}

		void OnEnable()
		{
			// Registers close with AndroidInputManager. OnDisable and close unregister it.
			AndroidInputManager.addEvent(close);
			updateButton();
		}

		void OnDisable()
		{
			AndroidInputManager.removeEvent(close);
		}

		/// <summary>
		/// Both callbacks run right away, before the 0-scale animation ends. Destruction waits
		/// rotationTime so the disappear tweens can finish.
		/// </summary>
		void close()
		{
			if (clickAction != null)
				clickAction();
			DOTween.Kill(gameObject);
			AndroidInputManager.removeEvent(close);
			animate(false);
			DOVirtual.DelayedCall(ArsenalCard.rotationTime, () => { Destroy(gameObject); }).SetTarget(gameObject);
			if (closeAction != null)
				closeAction();
		}

		void OnDestroy()
		{
			DOTween.Kill(gameObject);
		}
	}
}
