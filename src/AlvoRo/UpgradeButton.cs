using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// The card's upgrade button: its sprite, its label, and the credits icon shown beside a price.
    /// </summary>
    public class UpgradeButton : MonoBehaviour
    {
        [SerializeField] Image icon;
        [SerializeField] Text text;

        public void enableIcon(bool value)
        {
            icon.gameObject.SetActive(value);
        }

        public void setSprite(Sprite sprite)
        {
            GetComponent<Image>().sprite = sprite;
        }

        public string getText()
        {
            return text.text;
        }

        public void setText(string value)
        {
            text.text = value;
        }
    }
}
