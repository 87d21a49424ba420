/*
 * Shows one perk of a mercenary as a button with a level badge, and raises OnPerkPressed with the
 * perk type when clicked. Init must come before Refresh, because Refresh reads merc.PerkLevels for
 * the stored perk. WhiteFeedback flashes the icon and keeps IsBlocked set until the flash ends.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class PerkIcon : MonoBehaviour
    {
        public event Action<Perks.PerkType> OnPerkPressed = (a) => { };

        [SerializeField] private Button button;

        [SerializeField] private Image icon;

        [SerializeField] private Image whitefade;

        [SerializeField] private Image activeBorder;

        [SerializeField] private SpriteHolder spHolder;

        [SerializeField] private GameObject label;

        [SerializeField] private Text labelText;

        private Perks.PerkType perk;

        private Mercenarie merc;

        public bool IsBlocked { get; private set; }

        private void Start()
        {
            button.onClick.AddListener(OnButtonClick);
        }

        /// <summary>
        /// Inits concrete perk icon
        /// </summary>
        /// <param name="perkType">what type of perk is it</param>
        /// <param name="mercenarie">that merc</param>
        public void Init(Perks.PerkType perkType, Mercenarie mercenarie)
        {
            perk = perkType;
            merc = mercenarie;

            // Only WeaponBonus and SkillCooldown pick a sprite, 'perk_<type>1' or 'perk_<type>2';
            // any other perk keeps the current sprite.
            if (perk == Perks.PerkType.WeaponBonus)
            {
                icon.sprite = spHolder.GetSprite("perk_" + mercenarie.Type.ToString().ToLower() + "1");
            }

            if (perk == Perks.PerkType.SkillCooldown)
            {
                icon.sprite = spHolder.GetSprite("perk_" + mercenarie.Type.ToString().ToLower() + "2");
            }

            Refresh();
        }

        public void Refresh()
        {
            // The badge shows only for levels above 0. Level 0 hides it, though its text is still
            // set to '0'.
            label.gameObject.SetActive(merc.PerkLevels[perk] > 0);
            labelText.text = merc.PerkLevels[perk].ToString();
        }

        public void SetBorder(bool show)
        {
            activeBorder.gameObject.SetActive(show);
        }

        public void WhiteFeedback()
        {
            IsBlocked = true;
            // Fades to opaque and back in two 0.15 s yoyo loops (0.3 s in total); IsBlocked is
            // cleared only when the tween completes.
            whitefade.DOFade(1f, 0.15f).SetLoops(2, LoopType.Yoyo).OnComplete(() => { IsBlocked = false; }).SetTarget(gameObject);
        }

        private void OnButtonClick()
        {
            OnPerkPressed(perk);
        }

        private void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
