/*
 * Displays a mercenary, or its corpse, as an in-game icon, and opens a MercenarieCard popup for it
 * when clicked. Init or MakeCorpse set the visuals. OnPointerClick uses the public mercenarie
 * field to build the card through addMercenarieCard, which keeps at most one card open. closeCard
 * destroys the card and unregisters itself from AndroidInputManager.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public class IngameMercIcon : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
    {
        [SerializeField] private Image mercIcon;

        [SerializeField] private Image exoskeletonIcon;

        [SerializeField] private SpriteHolder mercSpHolder;

        [SerializeField] private SpriteHolder corpseSpriteHolder;

        [SerializeField] private UnityEngine.Object mercenarieCardPrefab;

        private MercenarieCard mercenarieCard;
        public bool touchable;
        public Mercenarie mercenarie;

        public void Init(string mercIconName, bool useArmor)
        {
            mercIcon.sprite = mercSpHolder.GetSprite(mercIconName);
            mercIcon.SetNativeSize();
            exoskeletonIcon.gameObject.SetActive(useArmor);
            // With armor, the figure is lifted 4.5 units; without it the offset goes back to zero,
            // so re-initialising a reused icon clears an earlier lift.
            mercIcon.transform.localPosition = useArmor ? new Vector3(0, 4.5f, 0) : new Vector3(0, 0, 0);
        }

        public void MakeCorpse()
        {
            mercIcon.sprite = corpseSpriteHolder.GetRandomSprite();
            mercIcon.SetNativeSize();
            mercIcon.transform.localPosition = new Vector3(0, 0, 0);
            exoskeletonIcon.gameObject.SetActive(false);
        }

        private void addMercenarieCard(Mercenarie merc)
        {
            // Only one card per icon: clicks while a card is open do nothing.
            if (mercenarieCard != null) return;

            if (mercenarieCardPrefab == null)
            {
                mercenarieCardPrefab = Resources.Load("Prefabs/MercenarieCard");
            }

            GameObject go = Instantiate(mercenarieCardPrefab as GameObject);
            go.transform.SetParent(SharedPanel.Instance.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.up * 20;

            mercenarieCard = go.GetComponent<MercenarieCard>();
            mercenarieCard.hasOwnFade = true;
            mercenarieCard.touchable = false;
            mercenarieCard.Init(merc, true);

            // Registering closeCard lets AndroidInputManager close the card; closeCard removes the
            // same delegate again.
            AndroidInputManager.addEvent(closeCard);

            // Perk lines are added 0.1 s after Init. The delayed call targets the card object, so
            // DOTween.Kill in closeCard cancels it if the card closes first.
            DOVirtual.DelayedCall(0.1f, () => { mercenarieCard.addPerkLines(); }).SetTarget(mercenarieCard.gameObject);
        }

        private void closeCard()
        {
            if (mercenarieCard != null)
            {
                DOTween.Kill(mercenarieCard.gameObject);
                Destroy(mercenarieCard.gameObject);
                mercenarieCard = null;

                AndroidInputManager.removeEvent(closeCard);
            }
        }

        public void OnPointerDown(PointerEventData data)
        {
        }

        public void OnPointerUp(PointerEventData data)
        {
        }

        public void OnPointerClick(PointerEventData data)
        {
            if (mercenarie == null) return;
            addMercenarieCard(mercenarie);
        }
    }
}
