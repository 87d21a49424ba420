using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// A stat row of a card: its title, the current value and the next rank's value.
    /// </summary>
    public class TitleDoubleValue : MonoBehaviour
    {
        [SerializeField] Text title;
        [SerializeField] Text current;
        [SerializeField] Text next;

        public string setTitle
        {
            set { title.text = value; }
        }

        public string setCurrent
        {
            set { current.text = value; }
        }

        public string setNext
        {
            set { next.text = value; }
        }

        /// <summary>
        /// Without a next value the current one takes the next column's room too.
        /// </summary>
        public void extendCurrent()
        {
            if (!next.gameObject.activeSelf)
                return;
            next.gameObject.SetActive(false);
            current.rectTransform.sizeDelta += new Vector2(next.rectTransform.sizeDelta.x, 0);
        }
    }
}
