using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// A mercenary's card: the card back with the stats, and a fade of its own behind it.
    /// </summary>
    public class MercenarieCard : MonoBehaviour
    {
        [SerializeField] MercenarieCardBack cardBack;
        [SerializeField] Image fade;
        [SerializeField] GameObject upgradeButton;

        public bool hasOwnFade
        {
            set { fade.gameObject.SetActive(value); }
        }

        public bool touchable
        {
            set { cardBack.touchable = value; }
        }

        /// <summary>
        /// In a raid the card is read-only: it has no upgrade button.
        /// </summary>
        public void Init(Mercenarie merc, bool inRaid)
        {
            cardBack.Init(merc);
            upgradeButton.SetActive(!inRaid);
        }

        public void addPerkLines()
        {
            cardBack.addPerkLines();
        }

        /// <summary>
        /// "4:05", or "1:04:05" with hours.
        /// </summary>
        public static string getTimeStringBySeconds(int seconds, string separator, bool withHours)
        {
            if (withHours)
                return seconds / 3600 + separator + (seconds / 60 % 60).ToString("00") + separator + (seconds % 60).ToString("00");
            return seconds / 60 + separator + (seconds % 60).ToString("00");
        }
    }
}
