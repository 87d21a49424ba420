using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// A reward card.
    /// </summary>
    public class Card : MonoBehaviour
    {
        public enum Rarity
        {
            Common,
            Gold
        }

        /// <summary>
        /// The reward may have changed the arsenal: the button shows it again.
        /// </summary>
        public void refreshArsenalButton()
        {
            ArsenalButton.Instance.UpdateInfo(null);
            SharedPanel.Instance.setVisibleForArsenalButton(true);
        }
    }
}
