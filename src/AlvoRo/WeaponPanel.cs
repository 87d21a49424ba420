/*
 * Drives the in-raid weapon widget. Init builds a two-slot list of a main weapon and the
 * mercenary's axe, and InitWeapons redraws icons, ammo and reload prompts for the slot at
 * currentIndex. Ammo-spend events from the avatar, button clicks and rewarded-ad results all lead
 * back into OnAmmoSpend or are raised as public events for listeners to reload or switch weapons.
 * canUseVideoAds reads adsManager, which only InitAds sets. A reused panel needs PrepareForNextUse
 * before the next Init so the ammo handler is not added twice.
 */
using System;
using System.Collections.Generic;
using AlvoRo.Analytics;
using Plugins.AlneVex.ScriptTools;
using UnityEngine;
using DG.Tweening;
using NSGame.AdsPlugin;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WeaponPanel : MonoBehaviour
    {
        /// <summary>
        /// Not used.
        /// </summary>
        private const float DistanceBetweenElements = 18;

        [SerializeField] Image weaponIcon;
        [SerializeField] SpriteHolder weaponSpHolder, ammoTypeSpriteHolder, ammoSpriteHolder;
        [SerializeField] Text ammoCount;
        [SerializeField] Image ammoTypeIcon;

        [SerializeField] GameObject reloadGO;
        [SerializeField] Image reloadAmmo;
        [SerializeField] Button normalStateButton, reloadButton, reloadVideoAdsButton;

        [SerializeField] Image frozenWeaponBg, reloadBg;

        private AdsManager adsManager;
        private RaidData raidData;

        /// <summary>
        /// Weapon slots cycled by the main button; index 0 is the main weapon and index 1 the axe.
        /// </summary>
        private List<Weapon> elements;
        private int currentIndex;

        /// <summary>
        /// Events start with empty handlers so raising them needs no null check.
        /// </summary>
        public event Action OnTryToReload = () => { };
        public event Action OnReloadVideoAdsViewed = () => { };

        public event Action<Weapon> OnWeaponChanged = (Weapon a) => { };

        public void Init(RaidData data)
        {
            // Init resets to the first slot, so a reused panel always starts on the main weapon.
            currentIndex = 0;
            raidData = data;
            elements = new List<Weapon>();

            Weapon currentWeapon = GlobalInventory.Instance.GetActualWeaponNew(data.CurrentMerc);
            Weapon.WpType axeType = Mercenaries.Instance.getAxeForMercenarieType(data.CurrentMerc.Type);
            Weapon axe = WeaponsNew.Instance.getWeaponCheckingLevel(axeType);

            // During the SuperArmor map event the main slot is the chaingun and the avatar's ammo
            // event is not subscribed, so the panel refreshes only through Init and direct calls.
            if (raidData.CurrentMapEvent == MapEvent.SuperArmor)
            {
                elements.Add(WeaponsNew.Instance.getWeaponCheckingLevel(Weapon.WpType.CyborgChaingun));
                elements.Add(axe);
            }
            else
            {
                elements.Add(currentWeapon);
                elements.Add(axe);
                raidData.CurrentAvatar.OnAmmoSpend += OnAmmoSpend;
            }

            InitWeapons();
        }

        public void InitAds(AdsManager adsManager, bool usedVideoAds)
        {
            this.adsManager = adsManager;
            this.adsManager.OnRewardedVideoEnded += OnRewardedVideoEnded;
        }

        /// <summary>
        /// The reload-ad offer needs all three: no ad reload used in this raid, a free ammo video
        /// available, and an internet connection.
        /// </summary>
        bool canUseVideoAds { get
            {
                return !raidData.UsedVideoAdsReload &&
                    adsManager.FreeVideoAvailable(VideoAdType.FreeAmmoVideo) &&
                    InternetChecker.InternetIsON;
            }
        }

        /// <summary>
        /// Detaches the handler added by Init; after a SuperArmor Init, where none was added, the
        /// removal has no effect.
        /// </summary>
        public void PrepareForNextUse()
        {
            raidData.CurrentAvatar.OnAmmoSpend -= OnAmmoSpend;
        }

        public void UpdateAmmo()
        {
            // Endless weapons show an empty reload bar and a fixed count of 999.
            if (elements[currentIndex].EndlessAmmo)
            {
                reloadBg.fillAmount = 0;
                ammoCount.text = "999";
            }
            else
            {
                Weapon.WpType currentWeaponType = elements[currentIndex].Type;

                if (raidData.CurrentAmmo.ContainsKey(currentWeaponType))
                {
                    // Fill is the loaded share of the clip: 6 rounds with a capacity of 30 gives
                    // 0.2, eased over 0.1 seconds. The 1f factor keeps the integer division from
                    // truncating to 0.
                    float amountFill = 1f * raidData.CurrentAmmo[elements[currentIndex].Type] / raidData.CurrentAvatar.CurrentWeapon.AmmoCapacity;
                    reloadBg.DOFillAmount(amountFill, 0.1f).SetEase(Ease.OutBack);

                    // The text shows the reserve held in the global inventory for this ammo type,
                    // not the rounds loaded.
                    ammoCount.text = GlobalInventory.Instance.GetAmmo(elements[currentIndex].AmmoType).ToString();
                }
                else
                {
                    Debug.LogWarning("не подготовлено Ammo для" + currentWeaponType);
                    // Without an ammo entry for this weapon type the bar and count stay unchanged
                    // and the raid data is asked to rebuild its weapons.
                    raidData.UpdateWeapons();
                }
            }
        }

        void Awake()
        {
            reloadButton.onClick.AddListener(OnReloadButtonClicked);
            normalStateButton.onClick.AddListener(OnClick);
            reloadVideoAdsButton.onClick.AddListener(OnReloadVideoAdsButtonClicked);
        }

        private void OnDestroy()
        {
            if (adsManager != null)
            {
                adsManager.OnRewardedVideoEnded -= OnRewardedVideoEnded;
            }
            reloadVideoAdsButton.onClick.RemoveAllListeners();
        }

        void OnClick()
        {
            // The chaingun slot locks switching.
            if (elements[currentIndex].Type == Weapon.WpType.CyborgChaingun)
                return;

            SoundManager.Instance.SwapWeapon();

            // Cycles through the slots and wraps: with two slots the index goes 0, 1, 0.
            currentIndex += 1;
            if (currentIndex == elements.Count)
                currentIndex = 0;

            // Listeners learn of the new weapon before the panel redraws it.
            OnWeaponChanged(elements[currentIndex]);
            InitWeapons();
        }

        void OnAmmoSpend()
        {
                UpdateAmmo();


            // Loaded rounds or endless ammo hide both reload prompts. With an empty clip, an
            // avatar missing ammo gets the ad button when allowed, otherwise an avatar with spare
            // ammo gets the reload prompt with its ammo-type sprite; if neither holds, the prompts
            // stay as they were.
            if (elements[currentIndex].EndlessAmmo || raidData.CurrentAmmo[elements[currentIndex].Type] > 0)
            {
                reloadGO.SetActive(false);
                reloadVideoAdsButton.gameObject.SetActive(false);
            }
            else if (raidData.CurrentAvatar.IsMissingAmmo())
            {
                reloadVideoAdsButton.gameObject.SetActive(canUseVideoAds);
            }
            else if (raidData.CurrentAvatar.HasAmmoForReloadWeapon())
            {
                reloadGO.SetActive(true);
                reloadAmmo.sprite = ammoSpriteHolder.GetSprite("reloadammo_" + raidData.CurrentAvatar.CurrentWeapon.AmmoType.ToString().ToLower());
                reloadAmmo.SetNativeSize();
            }
        }

        void OnReloadButtonClicked()
        {
            // Reload is requested only for a finite-ammo weapon whose clip is empty.
            if (!elements[currentIndex].EndlessAmmo && raidData.CurrentAmmo[elements[currentIndex].Type] == 0)
            {
                OnTryToReload();
            }
        }

        void OnReloadVideoAdsButtonClicked()
        {
            reloadVideoAdsButton.gameObject.SetActive(false);

            
            // The mercenary's last death time is stored and cleared to DateTime.MinValue while the
            // ad plays, then restored in OnRewardedVideoEnded whether or not the ad succeeded.
            cachedDateTime = Timers.Instance.getLastDeathTime(raidData.CurrentMerc.Type);
            Timers.Instance.setLastDeathTime(raidData.CurrentMerc.Type, DateTime.MinValue);

            adsManager.ShowVideoAds(1);
        }

        DateTime cachedDateTime;
        void OnRewardedVideoEnded(bool isSuccess)
        {
            // Only a completed ad consumes the free video, raises the reload event and logs the
            // analytics event.
            if (isSuccess)
            {
                adsManager.PurchaseFreeVideo(VideoAdType.FreeAmmoVideo);
                OnReloadVideoAdsViewed();
                AnalyticsWrapper.Instance.LogEvent("Ad_Ammo");
            }

            Timers.Instance.setLastDeathTime(raidData.CurrentMerc.Type, cachedDateTime);
            // The arsenal button is faded out quickly after any ad result.
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0, .05f, true);
        }

        public void UpdateFreezeState()
        {
            // The frozen overlay shows when the current weapon type is in the raid's frozen list;
            // call it after switching or when that list changes.
            frozenWeaponBg.gameObject.SetActive(raidData.FrozenWeapon.Contains(elements[currentIndex].Type));
        }

        void InitWeapons()
        {
            ammoTypeIcon.sprite = ammoTypeSpriteHolder.GetSprite(ArsenalCard.ammoIconPathForWeapon(elements[currentIndex], false));
            // Refreshes the ammo bar and reload prompts for the new slot.
            OnAmmoSpend();

            // Weapon sprites are looked up by the lowercase weapon type name.
            weaponIcon.sprite = weaponSpHolder.GetSprite(elements[currentIndex].Type.ToString().ToLower());
            weaponIcon.SetNativeSize();
            UpdateFreezeState();
        }

    }
}
