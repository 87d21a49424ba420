/*
 * A face-down card that flips on its first click. It plays the gold or normal touch sound and
 * hides the money bars and arsenal button. Then it squashes its scalable part to zero width in
 * 0.15 s. Once that ends, it expands goToUnscale to full width in 0.2 s, deactivates itself and
 * refreshes the arsenal button. The click listener is removed on click, so each enable allows one
 * flip.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace AlvoRo
{
    public class ReversedCard : MonoBehaviour
    {
        [SerializeField] private GameObject scalablePart;
        [SerializeField] private Button button;
        public Card goToUnscale;
        public Card.Rarity cardRarity;
        public bool nado = false;

        private void OnEnable()
        {
            // Resets the scale a previous flip left at zero width.
            scalablePart.transform.localScale = new Vector3(1, 1, 1);
            button.onClick.AddListener(OnButtonClicked);
            button.interactable = true;
        }

        private void OnButtonClicked()
        {
            button.onClick.RemoveListener(OnButtonClicked);
            button.interactable = false;
            if (cardRarity == Card.Rarity.Gold)
            {
                SoundManager.Instance.GoldcardTouched();
            }
            else
            {
                SoundManager.Instance.CardTouched();
            }
            
            SharedPanel.Instance.setVisibleForMoneyBars(false, false, 0f, false);
            SharedPanel.Instance.setVisibleForArsenalButton(false, false, 0f, .05f, true);
            scalablePart.transform.DOScaleX(0f, 0.15f).OnComplete(() =>
            {
                goToUnscale.transform.DOScaleX(1f, 0.2f);
                gameObject.SetActive(false);
                goToUnscale.refreshArsenalButton();
            }).SetTarget(gameObject);
        }

        private void OnDisable()
        {
            DOTween.Kill(gameObject);
            // Removing the listener here keeps the next OnEnable from adding it twice.
            button.onClick.RemoveListener(OnButtonClicked);
        }

        private void OnDestroy()
        {
            DOTween.Kill(gameObject);
        }
    }
}
